using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using System.Media;
using System.IO;
using System.Reflection;

namespace YAUTT
{
    /// <summary>
    /// Static state shared by every form and class in the game: device, window size, tuning values,
    /// score and level counters, and the music player.
    /// </summary>
    public static class Common
    {
        #region variables
        /// <summary>
        /// Main device of the application
        /// </summary>
        public static Device Device;

        /// <summary>
        /// Far viewplane
        /// </summary>
        public static byte FarViewPlane = 100;

        /// <summary>
        /// Size of window to be rendered in
        /// </summary>
        public static short WindowWidth = 800;
        /// <summary>
        /// Used both for the form size and the back buffer size, so the rendered image maps one to
        /// one onto the window.
        /// </summary>
        public static short WindowHeight = 600;

        /// <summary>
        /// Screen rotation, used to map the arrow keys
        /// </summary>
        public static float Rotation = 0f;

        /// <summary>
        /// Movespeed of user input
        /// </summary>
        public static float KeyboardMoveSpeed = 0.08f;

        /// <summary>
        /// How fast a logical operation is executed
        /// </summary>
        public static byte LogicCallMS = 20;

        /// <summary>
        /// Maximum number of targets that can be in the game at any time
        /// </summary>
        public static byte MaxTargets = 50;

        /// <summary>
        /// Speed of movement through the tunnel.
        /// </summary>
        public static float MoveSpeed = 0.01f;

        /// <summary>
        /// Select if space ship is to invert up and down or not
        /// </summary>
        public static bool InvertY = false;

        /// <summary>
        /// PI in single type
        /// </summary>
        public static float PI = Convert.ToSingle(Math.PI);

        /// <summary>
        /// Angle within which a target counts as being on the player's line.
        /// </summary>
        public static double CollisionAngle = 0.6422811514181078d;

        /// <summary>
        /// Short, so the running score can go negative from shots, missed levels and traps.
        /// </summary>
        public static short Score = 0;

        /// <summary>
        /// Counts only rings, not traps; the level advances only once this reaches zero or below.
        /// </summary>
        public static short TargetsLeft = 0;

        /// <summary>
        /// Level 0 is the intro flight; play starts at level 1.
        /// </summary>
        public static byte Level = 0;

        /// <summary>
        /// For easy changing of where the end to the tunnel is.
        /// </summary>
        public static ushort LevelLengthHalf = 50;

        /// <summary>
        /// Boolean to describe if the game has been set to run in a fullscreen resolution
        /// </summary>
        public static bool Fullscreen = false;

        /// <summary>
        /// Loaded from the "data" file at start and written back on close; it is only raised, never
        /// lowered.
        /// </summary>
        public static short HighScore = 0;

        /// <summary>
        /// Play backgroundmusic loop
        /// </summary>
        public static SoundPlayer BackgroundMusic;

        #endregion
        /// <summary>
        /// Initializes Direct3D device etc.
        /// </summary>
        /// <param name="o3DForm">Form on which to run the device</param>
        public static void InitializeDevice(Form o3DForm)
        {
            //present params class
            PresentParameters oParams = new PresentParameters();
            // Always windowed; the Fullscreen flag is not read here.
            oParams.Windowed = true;
            oParams.SwapEffect = SwapEffect.Discard;
            oParams.BackBufferWidth = WindowWidth;
            oParams.BackBufferHeight = WindowHeight;
            // A 16-bit back buffer, paired with the 16-bit depth buffer below.
            oParams.BackBufferFormat = Format.R5G6B5;
            oParams.AutoDepthStencilFormat = DepthFormat.D16;
            oParams.EnableAutoDepthStencil = true;

            // The music must be loaded before the device is created, because Program starts
            // playing it right after setup.
            BackgroundMusic = new SoundPlayer(GetFullPath(@"Sounds\loop.wav"));
            BackgroundMusic.Load();
            // Busy-waits until the whole wave file is in memory, so PlayLooping later starts
            // without a delay.
            do { } while (!BackgroundMusic.IsLoadCompleted);

            //create actual device
            Device = new Device(0, DeviceType.Hardware, o3DForm, CreateFlags.SoftwareVertexProcessing, oParams);

            //turn lighting on
            Device.RenderState.Lighting = true;
            // Wireframe fill with clockwise culling draws only the faces turned toward the camera,
            // so the tube reads as a see-through grid.
            Device.RenderState.CullMode = Cull.Clockwise;
            Device.RenderState.FillMode = FillMode.WireFrame;
            Device.RenderState.ZBufferEnable = true;
            Device.RenderState.Ambient = System.Drawing.Color.White;

            // Lighting is on but no lights are added, so the white material shows whatever colour
            // RenderState.Ambient holds at draw time.
            Material mat = new Material();
            mat.Diffuse = System.Drawing.Color.White;
            mat.Ambient = System.Drawing.Color.White;
            Device.Material = mat;

            // A missing or unreadable score file, or text that is not a short integer, leaves
            // HighScore at 0. The file is closed before the text is converted, so bad text does not
            // keep it open against the write on close.
            try
            {
                TextReader tr = new StreamReader(GetFullPath("data"));
                string sLine = tr.ReadLine();
                tr.Close();
                HighScore = Convert.ToInt16(sLine);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Gets a full path from a relative path.
        /// </summary>
        /// <param name="fileName">A relative path.</param>
        /// <returns>An absolute path.</returns>
        public static string GetFullPath(string fileName)
        {
            // CodeBase is a file URI; Uri.LocalPath turns it into a normal file system path before
            // the file name is combined with its folder.
            string sBasePath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            return Path.Combine(sBasePath, fileName);
        }
    }
}
