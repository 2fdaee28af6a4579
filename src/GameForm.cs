/*
 * Runs the game loop inside a borderless form. OnPaint draws one Direct3D frame and ends with
 * Invalidate, so each paint queues the next. Common.Level picks the mode: level 0 plays the Intro
 * spin. Later levels move the tunnel by changing Depth, test targets against the player's Angle
 * and the bullet, and draw the score. When a pass ends with no targets left, MoveForward starts
 * LoadTargets on a worker thread, and the LoadingLevel fly-through runs until LevelLoaded and
 * AllowMovingToNextLevel are both true again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using Microsoft.DirectX;
using System.Threading;

namespace YAUTT
{
    public class GameForm : Form
    {
        private System.ComponentModel.Container components = null;
        private Microsoft.DirectX.Direct3D.Font text = null;
        public static float IntroRotate = 0f;
        /// <summary>
        /// Z translation applied to the tunnel and every target. During play it stays between
        /// -LevelLengthHalf and LevelLengthHalf + 4, and a target at level depth Z is drawn at
        /// Depth + Z.
        /// </summary>
        public float Depth = 50.0f;
        /// <summary>
        /// Cleared by MoveForward and set again as the last step of LoadTargets, which runs on the
        /// loader thread. It is static so that thread and the paint loop share it.
        /// </summary>
        public static bool LevelLoaded = true;
        /// <summary>
        /// The player's position around the tube in radians, kept in (0, 2π] by ReadUserInput. The
        /// player and a newly fired bullet sit at radius 0.3 on this angle.
        /// </summary>
        public float Angle;
        /// <summary>
        /// Cleared when a level ends and set once the LoadingLevel fly-through reaches the tunnel
        /// end. Play resumes only when this flag and LevelLoaded are both true.
        /// </summary>
        public static bool AllowMovingToNextLevel = true;
        public Vector3 PlayerPosition = new Vector3(0.3f, 0.3f, 3);
        List<Target> Targets = new List<Target>();
        /// <summary>
        /// BulletX and BulletY lie on the 0.3 ring at the firing angle. BulletDepth is an offset
        /// that is added to Depth when the bullet is drawn.
        /// </summary>
        private float BulletX, BulletY, BulletDepth;
        private float BulletAngle;
        private bool BulletAlive = false;
        public Mesh _oCylinder;
        public Mesh _oTorus;
        public Mesh _oBox;
        public Mesh _oPlayer;
        private Thread LevelLoaderThread;
        private bool _bPaused = false;
        private Rectangle HighscorePosition;
        /// <summary>
        /// _iFPScounter counts frames since _oFPSsecondBegin and is copied to _iCurrentFPS once a
        /// second. _iCurrentFPS starts at 1 and cannot become 0, because the counter is incremented
        /// before it is copied, so it serves as the divisor for per-frame steps.
        /// </summary>
        private int _iFPScounter = 0;
        private DateTime _oFPSsecondBegin = DateTime.Now;
        private int _iCurrentFPS = 1;

        public GameForm()
        {
        }

        /// <summary>
        /// Sizes the form from Common.WindowWidth and WindowHeight; SetUpCamera later takes its
        /// aspect ratio from this size. It also wires keys to the static Keyboard handlers and
        /// mouse clicks to pause. Opaque and AllPaintingInWmPaint, together with the empty
        /// OnPaintBackground, keep Windows from erasing the form over the Direct3D frame.
        /// </summary>
        public void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            //create the form
            this.Size = new Size(Common.WindowWidth, Common.WindowHeight);
            this.Text = "Yet Another Unnamed 3D Test";
            System.IO.Stream oIconStream = new System.IO.FileStream(Common.GetFullPath("Icon.ico"), System.IO.FileMode.Open);
            this.Icon = new Icon(oIconStream);
            oIconStream.Close();
            HighscorePosition = new Rectangle(0, 10, Width - 10, 20);

            this.KeyDown += new KeyEventHandler(Keyboard.GameForm_KeyDown);
            this.KeyUp += new KeyEventHandler(Keyboard.GameForm_KeyUp);
            this.MouseDown += new MouseEventHandler(GameForm_MouseDown);
            this.SetStyle(ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        void GameForm_MouseDown(object sender, MouseEventArgs e)
        {
            // Any mouse button toggles pause. While paused, OnPaint only draws the pause text, so
            // Depth, the bullet and the score stand still.
            _bPaused = !_bPaused;
        }
        /// <summary>
        /// Needs Common.Device, so it runs after Common.InitializeDevice.
        /// </summary>
        public void InitializeFont()
        {
            System.Drawing.Font farial = new System.Drawing.Font("Arial", 12.0f, FontStyle.Regular);
            text = new Microsoft.DirectX.Direct3D.Font(Common.Device, farial);
        }

        /// <summary>
        /// Left and Right turn Angle by speed radians each frame. The game calls this during play
        /// and during the fly-through, but not in the intro.
        /// </summary>
        private void ReadUserInput(float speed)
        {
            if (Keyboard.Left)
            {
                Angle += 1.0f * speed;
            }
            if (Keyboard.Right)
            {
                Angle -= 1.0f * speed;
            }

            // The wrap snaps to the far end instead of carrying the remainder: Angle 0.05 turned
            // right by 0.08 gives -0.03, which becomes exactly 2π. Since Angle starts at 0, the
            // first call sets it to 2π.
            if (Angle <= 0)
            {
                Angle = Common.PI * 2;
            }
            else
                if (Angle > Common.PI * 2)
                {
                    Angle = 0;
                }

            // Each shot costs one point. The bullet starts 4 units ahead of the current depth,
            // which lines it up with the Collides window. No shot goes while a level loads, as the
            // fly-through neither moves nor draws a bullet.
            if (Keyboard.Fire && !BulletAlive && LevelLoaded && AllowMovingToNextLevel)
            {
                Common.Score--;
                BulletAlive = true;
                BulletAngle = Angle;
                BulletX = (0.3f * Convert.ToSingle(Math.Cos(Angle)));
                BulletY = (0.3f * Convert.ToSingle(Math.Sin(Angle)));
                BulletDepth = -Depth + 4.0f;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The high score is tracked every frame so that PerformClose can save the best value.
            if (Common.Score > Common.HighScore)
            {
                Common.HighScore = Common.Score;
            }
            // Esc or Alt disposes the form and returns before BeginScene, so nothing is drawn with
            // the device that Dispose releases.
            if (Keyboard.Esc || Keyboard.Alt)
            {
                PerformClose();
                return;
            }
            Common.Device.BeginScene();
            Common.Device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Colors.Background, 1.0f, 0);
            Common.Device.RenderState.Ambient = Colors.Pipe;

            _iFPScounter++;
            // At 60 frames a second, _iCurrentFPS becomes 60 after the first full second. Until
            // then it stays 1, so each step of the first second is as large as a whole second's
            // movement.
            if ((DateTime.Now - _oFPSsecondBegin).TotalMilliseconds >= 1000)
            {
                _iCurrentFPS = _iFPScounter;
                _iFPScounter = 0;
                _oFPSsecondBegin = DateTime.Now;
            }

            if (!_bPaused)
            {
                if (Common.Level == 0)
                {
                    Intro();
                }
                else
                {
                    
                    // Either flag being false means a level change is under way. LoadingLevel
                    // keeps drawing the fly-through until both the loader thread and the
                    // fly-through have finished.
                    if (!LevelLoaded || !AllowMovingToNextLevel)
                    {
                        LoadingLevel();
                    }
                    else
                    {
                        if (AllowMovingToNextLevel)
                        {
                            ReadUserInput(Common.KeyboardMoveSpeed);
                            MoveForward();
                            // MoveForward may just have ended the level and cleared this flag.
                            // Skipping the rest of the frame then means Targets is not iterated
                            // while the new loader thread clears and refills it.
                            if (AllowMovingToNextLevel)
                            {
                                Common.Device.RenderState.Ambient = Colors.Pipe;
                                Common.Device.Transform.World = Matrix.Translation(0, 0, Depth);
                                _oCylinder.DrawSubset(0);


                                if (BulletAlive)
                                {
                                    Common.Device.RenderState.Ambient = Colors.Bullet;
                                    Common.Device.Transform.World = Matrix.Translation(BulletX, BulletY, Depth + BulletDepth);
                                    _oPlayer.DrawSubset(0);

                                    // The bullet steps back twice MoveSpeed while Depth steps
                                    // forward once, so its drawn z falls by MoveSpeed each frame.
                                    BulletDepth -= Common.MoveSpeed * 2;

                                    // Rearranged, this ends the bullet once its drawn z, Depth +
                                    // BulletDepth, drops below -6, which is ten units past its
                                    // starting z of 4.
                                    if (-BulletDepth > Depth + 6)
                                    {
                                        BulletAlive = false;
                                    }
                                }

                                DrawTargetsAndTraps();

                                // Explosions hold level depths, so they take the tube's transform.
                                if (Explosion.Explosions.Count > 0)
                                {
                                    Common.Device.RenderState.Ambient = Colors.TargetHit;
                                    Common.Device.Transform.World = Matrix.Translation(0, 0, Depth);
                                    Common.Device.VertexFormat = CustomVertex.PositionOnly.Format;
                                    // Each explosion has 36 vertices, which make 18 lines.
                                    Common.Device.DrawUserPrimitives(PrimitiveType.LineList, Explosion.Explosions.Count * 18, Explosion.GetLines());
                                }

                                Common.Device.RenderState.Ambient = Colors.Player;

                                // The player sphere sits at z 3.89, 1.11 units in front of the
                                // camera at z 5. A target's Collides window is where its drawn z
                                // lies between 3.77 and 4, around this plane.
                                Common.Device.Transform.World = Matrix.Translation(0.3f * Convert.ToSingle(Math.Cos(Angle)), 0.3f * Convert.ToSingle(Math.Sin(Angle)), 3.89f);
                                _oPlayer.DrawSubset(0);
                                DrawText();
                            }
                        }
                        else
                        {
                            LevelLoaded = true;
                            AllowMovingToNextLevel = true;
                        }
                    }
                }
            }
            else
            {
                // The pause font is created and disposed on every paused frame.
                System.Drawing.Font oPauseFont = new System.Drawing.Font("Tahoma", 36f, FontStyle.Regular);
                Microsoft.DirectX.Direct3D.Font oPauseText = new Microsoft.DirectX.Direct3D.Font(Common.Device, oPauseFont);
                oPauseText.DrawText(null, "Pause", new Rectangle(0, 10, Width, Height), DrawTextFormat.Center, Colors.ScoreText);
                oPauseText.Dispose();
                oPauseFont.Dispose();
            }

            Common.Device.EndScene();
            Common.Device.Present();
            // Queues the next paint, which keeps the loop running.
            Invalidate();
        }

        /// <summary>
        /// Fly-through between levels: the player can steer but not fire, and no targets are drawn.
        /// Depth advances 50 units a second (50 / _iCurrentFPS per frame), so the 104 units from
        /// -50 to past 54 take about two seconds. Crossing LevelLengthHalf + 4 wraps Depth and sets
        /// AllowMovingToNextLevel, but play still waits for LevelLoaded.
        /// </summary>
        private void LoadingLevel()
        {
            ReadUserInput(Common.KeyboardMoveSpeed);
            Common.Device.Transform.World = Matrix.Translation(0, 0, Depth);
            _oCylinder.DrawSubset(0);

            Common.Device.RenderState.Ambient = Colors.Player;

            Common.Device.Transform.World = Matrix.Translation(0.3f * Convert.ToSingle(Math.Cos(Angle)), 0.3f * Convert.ToSingle(Math.Sin(Angle)), 3.89f);
            _oPlayer.DrawSubset(0);

            Depth += (50.0f / _iCurrentFPS);
            if (Depth > Common.LevelLengthHalf + 4)
            {
                Depth = -Common.LevelLengthHalf;
                AllowMovingToNextLevel = true;
            }
        }

        private void DrawText()
        {
            text.DrawText(null, String.Format("Level {0}", Common.Level.ToString()), new Point(10, 10), Colors.ScoreText);
            text.DrawText(null, String.Format("Score {0}", Common.Score.ToString()), new Point(10, 30), Colors.ScoreText);
            text.DrawText(null, String.Format("Highscore {0}", Common.HighScore.ToString()), HighscorePosition, DrawTextFormat.Right, Colors.ScoreText);
        }
        /// <summary>
        /// Handles only targets that are not yet collected and whose drawn z, Depth + Z, lies
        /// between -5 and 5; the -Depth test is that range rearranged. For each such target it
        /// tests the bullet, then the player, then picks a colour and draws a box for a trap or a
        /// torus otherwise.
        /// </summary>
        private void DrawTargetsAndTraps()
        {
            byte iTargetCount = 0;
            foreach (Target oTarget in Targets)
            {
                if (-Depth > oTarget.Z - 5 && -Depth < oTarget.Z + 5 && !oTarget.Collected)
                {
                    iTargetCount++;
                    if (BulletAlive)
                    {
                        if (oTarget.IsOnLine(BulletAngle))
                        {
                            // -(BulletDepth - 4) turns the bullet offset into the depth Collides
                            // expects. A hit therefore needs BulletDepth between Z and Z + 0.23,
                            // with the bullet drawn up to 0.23 in front of the target. Collides
                            // has already scored the hit: a trap costs 5 there and gains 10 here,
                            // for a net +5. A normal target gains 1, which cancels the cost of the
                            // shot.
                            if (oTarget.Collides(-(BulletDepth - 4.0f)))
                            {
                                BulletAlive = false;
                                Explosion.AddExplosion(oTarget);
                                if (oTarget.IsTrap)
                                    Common.Score += 10;
                            }
                        }
                    }
                    if (oTarget.IsOnLine(Angle))
                    {
                        if (oTarget.IsTrap)
                        {
                            // Collides is also what picks the colour here, and a true result
                            // collects and scores the target. Running into a target on the
                            // player's line therefore earns 1 point, or loses 5 for a trap.
                            if (oTarget.Collides(Depth))
                                Common.Device.RenderState.Ambient = Colors.TargetHighlight;
                            else
                                Common.Device.RenderState.Ambient = Colors.TargetHit;
                        }
                        else
                        {
                            if (oTarget.Collides(Depth))
                                Common.Device.RenderState.Ambient = Colors.TargetHit;
                            else
                                Common.Device.RenderState.Ambient = Colors.TargetHighlight;
                        }
                    }
                    else
                    {
                        Common.Device.RenderState.Ambient = Colors.TargetNormal;
                    }
                    Common.Device.Transform.World = Matrix.Translation(oTarget.X, oTarget.Y, Depth + oTarget.Z);

                    if (oTarget.IsTrap)
                    {
                        _oBox.DrawSubset(0);
                    }
                    else
                    {
                        _oTorus.DrawSubset(0);
                    }
                }
            }
            // MoveSpeed feeds the next frame's MoveForward, which has already run this frame. With
            // nothing in view the tunnel moves 50 units a second, otherwise 5; at 50 fps that is 1
            // or 0.1 per frame.
            if (iTargetCount == 0)
            {
                Common.MoveSpeed = 50f / _iCurrentFPS;
            }
            else
            {
                Common.MoveSpeed = 5f / _iCurrentFPS;
            }
        }

        /// <summary>
        /// A pass ends when Depth goes past LevelLengthHalf + 4. The level advances only if every
        /// normal target was collected. Otherwise 10 points are lost and the same targets come
        /// round again, with collected ones still skipped. Either way Depth restarts at
        /// -LevelLengthHalf. Advancing clears both flags and ends the bullet before starting the
        /// loader, so the next frame goes to LoadingLevel.
        /// </summary>
        private void MoveForward()
        {
            Depth += Common.MoveSpeed;
            if (Depth > Common.LevelLengthHalf + 4)
            {
                if (Common.TargetsLeft <= 0)
                {
                    Common.Level++;
                    LevelLoaded = false;
                    AllowMovingToNextLevel = false;
                    BulletAlive = false;
                    LevelLoaderThread = new Thread(new ThreadStart(LoadTargets));
                    LevelLoaderThread.Start();
                }
                else { Common.Score -= 10; }
                Depth = -Common.LevelLengthHalf;
            }
        }

        /// <summary>
        /// Spins the tunnel and the player about all three axes while moving the tunnel from Depth
        /// 50 back to -LevelLengthHalf. IntroRotate rises 0.03 a frame and passes 2π after about
        /// 210 frames; Depth falls 0.5 a frame and reaches -50 after 200. Setting Level to 1 starts
        /// play with the targets LoadTargets built while Level was still 0.
        /// </summary>
        private void Intro()
        {
            Common.Device.Transform.World = Matrix.Translation(0, 0, Depth) * Matrix.RotationYawPitchRoll(IntroRotate, IntroRotate, IntroRotate);
            _oCylinder.DrawSubset(0);

            Common.Device.RenderState.Ambient = Colors.Player;
            Common.Device.Transform.World = Matrix.Translation(0.3f * Convert.ToSingle(Math.Cos(Angle)), 0.3f * Convert.ToSingle(Math.Sin(Angle)), 3.89f) * Matrix.RotationYawPitchRoll(IntroRotate, IntroRotate, IntroRotate);
            _oPlayer.DrawSubset(0);



            if (IntroRotate <= Math.PI * 2)
            {
                IntroRotate += 0.03f;
            }
            if (Depth > -Common.LevelLengthHalf)
            {
                Depth -= 0.5f;
            }
            if (IntroRotate >= Math.PI * 2)
            {
                if (Depth <= -Common.LevelLengthHalf)
                {
                    IntroRotate = 0.0f;
                    Depth = -Common.LevelLengthHalf;
                    Common.Level = 1;
                }
            }
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        /// <summary>
        /// Writes HighScore as one line to the data file that InitializeDevice reads, replacing its
        /// contents. Write errors are ignored so that closing still goes ahead. Program also calls
        /// this after ShowDialog returns.
        /// </summary>
        public void PerformClose()
        {
            try
            {
                System.IO.TextWriter tr = new System.IO.StreamWriter(Common.GetFullPath("data"), false);
                tr.WriteLine(Common.HighScore.ToString());
                tr.Flush();
                tr.Close();

            }
            catch
            { }
            this.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The form's Dispose also releases the shared Common.Device and clears the field.
                if (Common.Device != null)
                {
                    Common.Device.Dispose();
                    Common.Device = null;
                }
                if (text != null)
                {
                    text.Dispose();
                    text = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public void LoadMeshes()
        {
            // The cylinder has radius 1 and length LevelLengthHalf * 2 (100), so it spans the
            // whole level. The 0.2-wide box matches the ±0.1 corners of the explosion cube. The
            // player and the bullet share the 0.1 sphere.
            _oCylinder = Mesh.Cylinder(Common.Device, 1f, 1f, Common.LevelLengthHalf * 2, 10, 47);
            _oTorus = Mesh.Torus(Common.Device, 0.01f, 0.10f, 3, 6);
            _oBox = Mesh.Box(Common.Device, 0.2f, 0.2f, 0.2f);
            _oPlayer = Mesh.Sphere(Common.Device, 0.10f, 8, 8);
        }

        public void SetUpCamera()
        {
            // Places the camera at z 5, looking toward the origin with y up. The depth range is
            // 0.1 to 20 and the aspect ratio comes from the form's size, so this runs after
            // InitializeComponent.
            Common.Device.Transform.View = Matrix.LookAtLH(new Vector3(0f, 0.0f, 5f), new Vector3(0f, 0f, 0f), new Vector3(0.0f, 1.0f, 0.0f));
            Common.Device.Transform.Projection = Matrix.PerspectiveFovLH(Common.PI / 4, (float)Width / Height, 0.1f, 20f);
        }
        /// <summary>
        /// Rebuilds Targets for Common.Level and sets TargetsLeft to the number of normal targets.
        /// Traps are added afterwards and are not counted. Program calls this on its own thread,
        /// and LevelLoaderThread calls it between levels; LevelLoaded is set last.
        /// </summary>
        public void LoadTargets()
        {
            Targets.Clear();
            Explosion.Explosions.Clear();
            if (Common.Level == 0)
            {
                // The level 0 set has nine targets at angles CollisionAngle * i, placed eight
                // apart at depths -42, -34, up to 22.
                int iCurrentTunnelZ = -50;
                for (int i = 1; i < 10; i++)
                {
                    Targets.Add(new Target((Common.CollisionAngle * i), iCurrentTunnelZ = iCurrentTunnelZ + 8));
                }
                Common.TargetsLeft = Convert.ToByte(Targets.Count);
            }
            else
            {
                // Spacing falls as the level rises: 6 at level 2, 5 at level 3, 4 at level 4, 3 at
                // levels 5 and 6, and 2 at levels 7 to 9. Level 1 and every level above 9 take the
                // last branch, with spacing 1. Traps appear from level 4 on, and in that last
                // branch.
                bool bTrap = false;
                int iTargetDistance = 6;
                if (Common.Level == 2)
                {
                    iTargetDistance = 6;
                    bTrap = false;
                }
                else
                    if (Common.Level == 3)
                    {
                        iTargetDistance = 5;
                        bTrap = false;
                    }
                    else
                        if (Common.Level == 4)
                        {
                            iTargetDistance = 4;
                            bTrap = true;
                        }
                        else
                            if (Common.Level == 5)
                            {
                                iTargetDistance = 3;
                                bTrap = true;
                            }
                            else
                                if (Common.Level == 6)
                                {
                                    iTargetDistance = 3;
                                    bTrap = true;
                                }
                                else
                                    if (Common.Level == 7)
                                    {
                                        iTargetDistance = 2;
                                        bTrap = true;
                                    }
                                    else
                                        if (Common.Level == 8)
                                        {
                                            iTargetDistance = 2;
                                            bTrap = true;
                                        }
                                        else
                                            if (Common.Level == 9)
                                            {
                                                iTargetDistance = 2;
                                                bTrap = true;
                                            }
                                            else
                                            {
                                                iTargetDistance = 1;
                                                bTrap = true;
                                            }

                Random r = new Random();
                // Places one target every iTargetDistance steps across depths -50 to 49. For
                // example, spacing 6 gives i = 0, 6, up to 96, which is 17 targets. Angles are
                // multiples of 4 degrees from 20 to 336, because Next(5, 85) never returns 85.
                for (int i = 0; i < Common.LevelLengthHalf * 2; i++)
                {
                    if (i % iTargetDistance == 0)
                    {
                        double dRotation = ((Math.PI / 180) * 4) * r.Next(5, 85);
                        Targets.Add(new Target(dRotation, i - Common.LevelLengthHalf));
                    }
                }
                Common.TargetsLeft = Convert.ToByte(Targets.Count);

                if (bTrap)
                {
                    // Adds ten traps at random angles and random depths from -50 to 49. A trap may
                    // share its depth with a normal target.
                    for (int i = 0; i < 10; i++)
                    {
                        double dRotation = ((Math.PI / 180) * 4) * r.Next(5, 85);
                        int iZ = r.Next(Common.LevelLengthHalf * 2) - Common.LevelLengthHalf;
                        Target oTarget = new Target(dRotation, iZ);
                        oTarget.IsTrap = true;
                        Targets.Add(oTarget);
                    }
                }
            }
            LevelLoaded = true;
        }
    }
}
