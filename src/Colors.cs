using System.Drawing;

namespace YAUTT
{
    /// <summary>
    /// Colours of the scene and the text, set once at start by Initialize.
    /// </summary>
    public static class Colors
    {
        public static Color Background;
        public static Color Pipe;
        public static Color Bullet;
        public static Color Player;
        public static Color ScoreText;
        public static Color TargetNormal;
        public static Color TargetHighlight;
        public static Color TargetHit;

        /// <summary>
        /// Sets every colour; it must run before the first frame is drawn.
        /// </summary>
        public static void Initialize()
        {
            Background = Color.Black;
            Pipe = Color.DarkGreen;
            Bullet = Color.Yellow;
            Player = Color.White;
            ScoreText = Color.LightGray;
            TargetNormal = Color.DodgerBlue;
            TargetHighlight = Color.Orange;
            TargetHit = Color.Red;
        }
    }
}
