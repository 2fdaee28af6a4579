/*
 * Drives the game through its real forms in two ways. GameTests either runs Program.Main with a
 * timer that answers whichever form is open, or builds a TestForm that steps single frames by
 * calling OnPaint and feeds keys and clicks straight to the form's handlers. TestForm.Start resets
 * the shared statics in Common, Keyboard and GameForm, sets the form up and plays the intro until
 * level 1, so each game test starts from the same place. RuleTests checks Target, LoadTargets, the
 * key mapping and the high-score file on their own. Tests run one at a time because they share
 * those statics, the data file and the screen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Xunit;
using YAUTT;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The real game form, joined as Program joins it; the test drives its frames, keys and clicks.
/// </summary>
class TestForm : GameForm
{
    public int IntroFrames = 0;

    /// <summary>
    /// Sets the form up in Program's order and flies the intro, so play starts at level 1 with the
    /// frame rate measured.
    /// </summary>
    public static TestForm Start()
    {
        // The statics outlive each form, so every value an earlier test may have changed is set
        // back here. Level 0 makes the form fly its intro first.
        Common.Score = 0;
        Common.HighScore = 0;
        Common.Level = 0;
        Common.MoveSpeed = 0.01f;
        GameForm.LevelLoaded = true;
        GameForm.AllowMovingToNextLevel = true;
        Keyboard.Left = Keyboard.Right = Keyboard.Fire = Keyboard.Esc = false;
        Keyboard.Initialize();
        Colors.Initialize();
        Explosion.Initialize();
        // The calls below keep Program's order: the font and the meshes are built on the device,
        // so InitializeDevice must come before them.
        TestForm oForm = new TestForm();
        oForm.InitializeComponent();
        Common.InitializeDevice(oForm);
        oForm.InitializeFont();
        oForm.LoadMeshes();
        oForm.LoadTargets();
        oForm.SetUpCamera();
        oForm.Show();
        // The intro ends when the form raises Common.Level to 1, so the loop stops with play about
        // to begin.
        while (Common.Level == 0)
        {
            oForm.Frame();
            oForm.IntroFrames++;
        }
        return oForm;
    }

    public void Frame()
    {
        // The game's frame runs in its paint handler, so calling it directly with null arguments
        // steps one frame without waiting for a window message.
        OnPaint(null);
    }

    /// <summary>
    /// Runs frames while the condition holds, at most a minute of them.
    /// </summary>
    public void FramesWhile(Func<bool> fCondition)
    {
        // The condition is checked before each frame, so a condition that is already false runs no
        // frame at all. 3600 frames at the 16 ms pace that Present keeps is about a minute, which
        // ends a test whose condition never turns false.
        for (int i = 0; i < 3600 && fCondition(); i++)
        {
            Frame();
        }
    }

    public void Press(Keys eKey)
    {
        OnKeyDown(new KeyEventArgs(eKey));
    }

    public void Release(Keys eKey)
    {
        OnKeyUp(new KeyEventArgs(eKey));
    }

    /// <summary>
    /// A short press of Space: fires unless a bullet is already out.
    /// </summary>
    public void Fire()
    {
        // The key is held for just one frame before it is released.
        Press(Keys.Space);
        Frame();
        Release(Keys.Space);
    }

    public Target AddTrap(double dRotation, int iZ)
    {
        // The trap goes straight into the live target list, so the running level meets it.
        // TargetsLeft is not raised for it.
        Target oTrap = new Target(dRotation, iZ);
        oTrap.IsTrap = true;
        Targets.Add(oTrap);
        return oTrap;
    }

    public void PressMouse()
    {
        OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
    }

    public List<Target> Targets
    {
        get
        {
            // The private Targets field is read by reflection. The list returned is the form's
            // own, so changes made through it reach the game. If the field is renamed, GetField
            // gives null and this line throws.
            return (List<Target>)typeof(GameForm).GetField("Targets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }
    }

    /// <summary>
    /// True when the window shows anything but the background inside the rectangle.
    /// </summary>
    public bool Shows(Rectangle oArea)
    {
        // The window is copied from the screen, not from the back buffer, so the form must be
        // visible and uncovered. A zero width or height makes the Bitmap constructor throw.
        using (Bitmap oShot = new Bitmap(oArea.Width, oArea.Height))
        {
            using (Graphics oGraphics = Graphics.FromImage(oShot))
            {
                oGraphics.CopyFromScreen(PointToScreen(oArea.Location), Point.Empty, oArea.Size);
            }
            for (int x = 0; x < oArea.Width; x++)
            {
                for (int y = 0; y < oArea.Height; y++)
                {
                    // Colours are compared as ARGB values, and the first pixel that differs from
                    // the background answers true.
                    if (oShot.GetPixel(x, y).ToArgb() != Colors.Background.ToArgb())
                        return true;
                }
            }
        }
        return false;
    }
}

/// <summary>
/// One test for each thing a player does, played through the real game form.
/// </summary>
public class GameTests
{
    // Level 0's ring i lies at angle CollisionAngle * i and level depth 8 * i - 50; ring 1 is met
    // at a depth of 45.77 to 46.

    static void Press(Control oControl, Keys eKey)
    {
        // OnKeyDown is protected on Control, so reflection is needed to send a key to a form that
        // Program created.
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oControl, new object[] { new KeyEventArgs(eKey) });
    }

    static void RunProgram(Action<Form> oPlayer)
    {
        // A Windows Forms timer ticks on the UI thread inside Program's own message loop, so the
        // callback can touch the forms directly. It acts on the first open form every 200 ms, so a
        // callback may run several times for the same form.
        Timer oTimer = new Timer();
        oTimer.Interval = 200;
        oTimer.Tick += delegate
        {
            foreach (Form oForm in Application.OpenForms)
            {
                oPlayer(oForm);
                break;
            }
        };
        oTimer.Start();
        // Main is private and static and runs synchronously, so the test waits here until the
        // program ends. The timer is then stopped.
        typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        oTimer.Stop();
    }

    static void Answer(Form oResolution, int iSize, DialogResult eAnswer)
    {
        // The size is set in a separate pass before any button is clicked, so OK_Click reads the
        // new selection whatever the order of the controls.
        foreach (Control oControl in oResolution.Controls)
        {
            if (oControl is ComboBox)
                ((ComboBox)oControl).SelectedIndex = iSize;
        }
        foreach (Control oControl in oResolution.Controls)
        {
            // PerformClick raises Click, so OK runs OK_Click, and the button's DialogResult then
            // closes the dialog.
            if (oControl is Button && ((Button)oControl).DialogResult == eAnswer)
                ((Button)oControl).PerformClick();
        }
    }

    [Fact]
    public void StartUp_ChosenSizeTitleGameAndEscSavesHighScore()
    {
        // Device is cleared first so that the final null check reflects only this run.
        Common.Device = null;
        Size oGameSize = Size.Empty;
        bool bMusicLoaded = false;
        string sShown = "";
        RunProgram(delegate(Form oForm)
        {
            // The callback repeats on every tick, so a form name is added only when it differs
            // from the last one recorded.
            if (!sShown.EndsWith(oForm.GetType().Name))
                sShown += " " + oForm.GetType().Name;
            // Index 2 picks 1024x768, the size checked on the game window below.
            if (oForm is Resolution)
                Answer(oForm, 2, DialogResult.OK);
            else if (oForm is Title)
                Press(oForm, Keys.Space);
            else if (Common.Level == 1)
            {
                oGameSize = oForm.Size;
                bMusicLoaded = Common.BackgroundMusic.IsLoadCompleted;
                // This high score is what closing through Esc must write to the data file.
                Common.HighScore = 12;
                Press(oForm, Keys.Escape);
            }
        });
        // Keyboard.Esc is static and would stay set for the next test.
        Keyboard.Esc = false;

        Assert.Equal(" Resolution Title GameForm", sShown);
        Assert.Equal(new Size(1024, 768), oGameSize);
        Assert.True(bMusicLoaded);
        Assert.Null(Common.Device);
        Assert.Equal("12", File.ReadAllText(Common.GetFullPath("data")).Trim());
    }

    [Fact]
    public void StartUp_CancelEndsWithoutDevice()
    {
        Common.Device = null;
        string sShown = "";
        RunProgram(delegate(Form oForm)
        {
            sShown += " " + oForm.GetType().Name;
            // Cancel skips OK_Click, so the 640x480 choice at index 0 is never stored, and the
            // program ends before any game form or device exists.
            Answer(oForm, 0, DialogResult.Cancel);
        });

        Assert.Equal(" Resolution", sShown);
        Assert.Null(Common.Device);
        Assert.Equal(800, Common.WindowWidth);
    }

    [Fact]
    public void Intro_SpinsBackToTubeStartThenLevel1WithNineRings()
    {
        using (TestForm oGame = TestForm.Start())
        {
            Assert.InRange(oGame.IntroFrames, 200, 220);
            Assert.Equal(1, Common.Level);
            Assert.Equal(-Common.LevelLengthHalf, oGame.Depth);
            Assert.Equal(0f, GameForm.IntroRotate);
            Assert.Equal(9, Common.TargetsLeft);
        }
    }

    [Fact]
    public void Steering_ArrowsTurnTheBallAndAngleWraps()
    {
        using (TestForm oGame = TestForm.Start())
        {
            // Left held for one frame adds KeyboardMoveSpeed. Right held for two frames then takes
            // off two steps, leaving 1 - KeyboardMoveSpeed.
            oGame.Angle = 1f;
            oGame.Press(Keys.Left);
            oGame.Frame();
            Assert.Equal(1 + Common.KeyboardMoveSpeed, oGame.Angle, 4);
            oGame.Release(Keys.Left);
            oGame.Press(Keys.Right);
            oGame.Frame();
            oGame.Frame();
            Assert.Equal(1 - Common.KeyboardMoveSpeed, oGame.Angle, 4);

            // One step right from 0.05 must give exactly 2π, and one step left from 2π exactly 0.
            // The asserts therefore need the wrap to set the bound itself rather than keep a
            // remainder.
            oGame.Angle = 0.05f;
            oGame.Frame();
            Assert.Equal(Common.PI * 2, oGame.Angle);
            oGame.Release(Keys.Right);
            oGame.Press(Keys.Left);
            oGame.Frame();
            Assert.Equal(0f, oGame.Angle);
        }
    }

    [Fact]
    public void Firing_OneBulletCollectsRingsHitsTrapsAndIsDropped()
    {
        using (TestForm oGame = TestForm.Start())
        {
            // Space held for two frames still costs only 1, because a second bullet is not fired
            // while one is out.
            oGame.Angle = 0.5f;
            oGame.Depth = 40;
            oGame.Press(Keys.Space);
            oGame.Frame();
            oGame.Frame();
            oGame.Release(Keys.Space);
            Assert.Equal(-1, Common.Score);
            // Ring 1 lies on the line at angle 0.5, and the ball meets it at depth 45.77 to 46. A
            // lower depth when the ring is collected shows the bullet got there first, and the
            // ring's +1 brings the score back to 0.
            oGame.FramesWhile(() => Common.TargetsLeft == 9);
            Assert.True(oGame.Depth < 45.77f);
            Assert.Equal(8, Common.TargetsLeft);
            Assert.Equal(0, Common.Score);

            // A trap at level depth -38 is met by the ball at 41.77 to 42, four less than ring 1
            // at -42.
            Target oTrap = oGame.AddTrap(3.0, -38);
            oGame.Angle = 3f;
            oGame.Depth = 34;
            oGame.Fire();
            oGame.FramesWhile(() => !oTrap.Collected);
            Assert.True(oGame.Depth < 41.77f);
            // The expected 4 is made of the shot's cost of 1, the 5 that Collides takes for a trap
            // (as RuleTests shows) and 10 more.
            Assert.Equal(-1 - 5 + 10, Common.Score);

            // Past the last ring the bullet meets nothing; once dropped, the next shot goes.
            oGame.Depth = 50;
            oGame.Fire();
            // Depth drops to -LevelLengthHalf once the ball passes the level's end. With rings
            // still left that costs 10, so the score is read only afterwards.
            oGame.FramesWhile(() => oGame.Depth > 0);
            oGame.Frame();
            short iScore = Common.Score;
            oGame.Fire();
            Assert.Equal(iScore - 1, Common.Score);
        }
    }

    [Fact]
    public void Explosions_ShotTargetLeavesCubeAtItsPlaceUntilNextLevelLoads()
    {
        using (TestForm oGame = TestForm.Start())
        {
            Target oRing = oGame.Targets[0];
            oGame.Angle = 0.5f;
            oGame.Depth = 40;
            oGame.Fire();
            oGame.FramesWhile(() => !oRing.Collected);
            Assert.Single(Explosion.Explosions);
            CustomVertex.PositionOnly[] aLines = Explosion.GetLines();
            // Each of the 36 vertices lies 0.1 from the ring's centre on every axis, so the
            // explosion is a cube of side 0.2 centred where the ring was.
            Assert.Equal(36, aLines.Length);
            foreach (CustomVertex.PositionOnly oVertex in aLines)
            {
                Assert.Equal(0.1, Math.Abs(oVertex.X - oRing.X), 4);
                Assert.Equal(0.1, Math.Abs(oVertex.Y - oRing.Y), 4);
                Assert.Equal(0.1, Math.Abs(oVertex.Z - oRing.Z), 4);
            }

            // Emptying TargetsLeft and jumping past the level's end loads level 2. The wait covers
            // the frames until the load has finished and moving on is allowed again.
            Common.TargetsLeft = 0;
            oGame.Depth = Common.LevelLengthHalf + 4;
            oGame.FramesWhile(() => !GameForm.LevelLoaded || !GameForm.AllowMovingToNextLevel || Common.Level == 1);
            Assert.Empty(Explosion.Explosions);
        }
    }

    [Fact]
    public void Collecting_RingOnTheLineScoresRingOffItNotTrapCosts()
    {
        using (TestForm oGame = TestForm.Start())
        {
            // Ring 2, met at 37.77 to 38, is off the line at angle 3, so crossing depth 36 to 40
            // collects nothing.
            oGame.Angle = 3f;
            oGame.Depth = 36;
            oGame.FramesWhile(() => oGame.Depth < 40);
            Assert.Equal(9, Common.TargetsLeft);

            oGame.Angle = 0.5f;
            // At angle 0.5 ring 1 is on the line and is met at 45.77 to 46, which gives +1.
            oGame.FramesWhile(() => oGame.Depth < 47);
            Assert.Equal(8, Common.TargetsLeft);
            Assert.Equal(1, Common.Score);

            // The trap at -46 is met at 49.77 to 50 on angle 3. It costs 5 and leaves TargetsLeft
            // at 8.
            oGame.AddTrap(3.0, -46);
            oGame.Angle = 3f;
            oGame.Depth = 48;
            oGame.FramesWhile(() => oGame.Depth < 51);
            Assert.Equal(1 - 5, Common.Score);
            Assert.Equal(8, Common.TargetsLeft);
        }
    }

    [Fact]
    public void Levels_EndWithRingsLeftCostsTenEndWithNoneLoadsNextLevel()
    {
        using (TestForm oGame = TestForm.Start())
        {
            // LevelLengthHalf + 4 is past the level's end. With rings left, the level is replayed
            // from its start at a cost of 10.
            oGame.Depth = Common.LevelLengthHalf + 4;
            oGame.Frame();
            Assert.Equal(-10, Common.Score);
            Assert.Equal(1, Common.Level);
            Assert.Equal(-Common.LevelLengthHalf, oGame.Depth);

            // With no rings left, the same jump raises the level at once. AllowMovingToNextLevel
            // stays false until level 2's 17 rings are loaded, and finishing a level costs
            // nothing.
            Common.TargetsLeft = 0;
            oGame.Depth = Common.LevelLengthHalf + 4;
            oGame.Frame();
            Assert.Equal(2, Common.Level);
            Assert.False(GameForm.AllowMovingToNextLevel);
            oGame.FramesWhile(() => !GameForm.AllowMovingToNextLevel);
            Assert.Equal(17, Common.TargetsLeft);
            Assert.Equal(-Common.LevelLengthHalf, oGame.Depth);
            Assert.Equal(-10, Common.Score);
        }
    }

    [Fact]
    public void Pause_MouseButtonStopsPlayAndShowsPause()
    {
        using (TestForm oGame = TestForm.Start())
        {
            // A mouse button toggles pause. While paused, the depth stays put and something is
            // drawn near the top centre; a second press resumes play and that area shows only
            // background again.
            oGame.PressMouse();
            oGame.Frame();
            float fDepth = oGame.Depth;
            oGame.Frame();
            Assert.Equal(fDepth, oGame.Depth);
            Assert.True(oGame.Shows(new Rectangle(oGame.Width / 2 - 40, 10, 80, 50)));

            oGame.PressMouse();
            oGame.Frame();
            Assert.True(oGame.Depth > fDepth);
            Assert.False(oGame.Shows(new Rectangle(oGame.Width / 2 - 40, 10, 80, 50)));
        }
    }

    [Fact]
    public void Hud_LevelScoreAndHighscoreWrittenEachPlayFrame()
    {
        using (TestForm oGame = TestForm.Start())
        {
            // One play frame writes text in the top-left corner and near the top-right corner.
            oGame.Frame();
            Assert.True(oGame.Shows(new Rectangle(10, 10, 60, 40)));
            Assert.True(oGame.Shows(new Rectangle(oGame.Width - 110, 10, 100, 20)));
        }
    }

    [Fact]
    public void HighScore_ReadAtSetUpRaisedWithScoreWrittenOnClose()
    {
        // The data file holds the high score as text. Start reads 5 from it, a score of 6 raises
        // it on the next frame, and closing writes 6 back.
        File.WriteAllText(Common.GetFullPath("data"), "5\n");
        using (TestForm oGame = TestForm.Start())
        {
            Assert.Equal(5, Common.HighScore);
            Common.Score = 6;
            oGame.Frame();
            Assert.Equal(6, Common.HighScore);
            oGame.PerformClose();
        }
        Assert.Equal("6", File.ReadAllText(Common.GetFullPath("data")).Trim());
    }
}

/// <summary>
/// The rules that play rests on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void Target_AngleAndDepthWindowsAndWhatCollidesCounts()
    {
        // This is a ring at rotation 1 and level depth 10. IsOnLine accepts 0.4 and 1.6 but not
        // 0.35 or 1.65, so the angle window reaches between 0.6 and 0.65 to either side.
        Target oRing = new Target(1.0, 10);
        Assert.True(oRing.IsOnLine(1.6f));
        Assert.False(oRing.IsOnLine(1.65f));
        Assert.True(oRing.IsOnLine(0.4f));
        Assert.False(oRing.IsOnLine(0.35f));

        Common.Score = 0;
        Common.TargetsLeft = 1;
        // Collides takes the ball's depth, and for Z 10 the ring is met at -6.23 to -6. So -5.95
        // and -6.28 miss, while -6.1 collects, adding 1 to Score and taking 1 from TargetsLeft.
        Assert.False(oRing.Collides(-5.95f));
        Assert.False(oRing.Collides(-6.28f));
        Assert.False(oRing.Collected);
        Assert.True(oRing.Collides(-6.1f));
        Assert.True(oRing.Collected);
        Assert.Equal(1, Common.Score);
        Assert.Equal(0, Common.TargetsLeft);

        Target oTrap = new Target(1.0, 10);
        oTrap.IsTrap = true;
        // A trap costs 5 and leaves TargetsLeft unchanged.
        Assert.True(oTrap.Collides(-6.1f));
        Assert.Equal(1 - 5, Common.Score);
        Assert.Equal(0, Common.TargetsLeft);
    }

    [Fact]
    public void LoadTargets_SpiralAtStartCloserRingsAsLevelsRiseTrapsFromLevel4()
    {
        TestForm oForm = new TestForm();
        // The list is read once. The checks after each reload hold only because LoadTargets
        // refills this same list object.
        List<Target> oTargets = oForm.Targets;

        Common.Level = 0;
        oForm.LoadTargets();
        Assert.Equal(9, Common.TargetsLeft);
        for (int i = 0; i < 9; i++)
        {
            // Level 0 lays the nine rings 8 apart starting from -42, each turned one
            // CollisionAngle further than the last.
            Assert.Equal(8 * i - 42, oTargets[i].Z);
            Assert.Equal((float)(Common.CollisionAngle * (i + 1)), oTargets[i].Rotation);
        }

        // Ring counts rise with the level, and traps appear from level 4. Every rotation stays
        // within 0.34 to 5.87, and every target starts uncollected.
        byte[] aLevels = { 2, 3, 4, 10 };
        int[] aRings = { 17, 20, 25, 100 };
        int[] aTraps = { 0, 0, 10, 10 };
        for (int i = 0; i < aLevels.Length; i++)
        {
            Common.Level = aLevels[i];
            oForm.LoadTargets();
            Assert.Equal(aRings[i], Common.TargetsLeft);
            Assert.Equal(aTraps[i], oTargets.FindAll(t => t.IsTrap).Count);
            Assert.True(oTargets.TrueForAll(t => t.Rotation >= 0.34f && t.Rotation <= 5.87f && !t.Collected));
        }
        // Level is static, so it is set back for the tests that follow.
        Common.Level = 0;
    }

    [Fact]
    public void Keyboard_RotationTurnsArrowKeysAndInvertYSwapsUpAndDown()
    {
        // A quarter turn with InvertY remaps the arrows so that Down acts as Left.
        // Keyboard.Initialize must run again after either setting changes, as the reset below
        // does.
        Common.Rotation = (float)Math.PI / 2;
        Common.InvertY = true;
        Keyboard.Initialize();
        Assert.Equal(Keys.Down, Keyboard.KeyLeft);
        Assert.Equal(Keys.Up, Keyboard.KeyRight);
        Assert.Equal(Keys.Right, Keyboard.KeyUp);
        Assert.Equal(Keys.Left, Keyboard.KeyDown);
        Keyboard.GameForm_KeyDown(null, new KeyEventArgs(Keys.Down));
        Assert.True(Keyboard.Left);
        Keyboard.GameForm_KeyUp(null, new KeyEventArgs(Keys.Down));
        Assert.False(Keyboard.Left);

        Common.Rotation = 0;
        Common.InvertY = false;
        Keyboard.Initialize();
    }

    [Fact]
    public void HighScore_MissingOrBadDataLeavesZeroAndTheFileFreeForTheWrite()
    {
        // Each pass starts either from a missing file or from text that is not a number, and in
        // both cases HighScore stays 0. The write of 3 on close then succeeds, which it could not
        // do if reading had left the file open.
        string sData = Common.GetFullPath("data");
        foreach (string sText in new string[] { null, "lots\n" })
        {
            File.Delete(sData);
            if (sText != null)
                File.WriteAllText(sData, sText);
            Common.HighScore = 0;
            GameForm oForm = new GameForm();
            Common.InitializeDevice(oForm);
            Assert.Equal(0, Common.HighScore);
            Common.HighScore = 3;
            oForm.PerformClose();
            Assert.Equal("3", File.ReadAllText(sData).Trim());
        }
    }
}
