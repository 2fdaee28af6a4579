/*
 * Holds which keys are down as static flags. The form's KeyDown and KeyUp handlers set them, and
 * the game polls them each frame. Initialize picks which physical keys act as up, down, left,
 * right and fire, so it runs before the handlers are attached. The two handlers test the same keys
 * in the same order and return on the first match.
 */
using System.Windows.Forms;

namespace YAUTT
{
    public static class Keyboard
    {
        /// <summary>
        /// A flag is true from its key's KeyDown to its KeyUp. The game form reads Left, Right,
        /// Fire, Esc and Alt.
        /// </summary>
        public static bool Up = false;
        public static bool Down = false;
        public static bool Left = false;
        public static bool Right = false;
        public static bool Fire = false;
        public static bool Esc = false;
        public static bool Alt = false;
        public static bool W = false;
        public static bool S = false;
        public static bool A = false;
        public static bool D = false;
        public static bool T = false;
        public static bool F = false;
        public static bool G = false;
        public static bool H = false;
        /// <summary>
        /// The physical keys bound to the four direction roles and to fire, chosen by Initialize.
        /// </summary>
        public static Keys KeyUp;
        public static Keys KeyDown;
        public static Keys KeyLeft;
        public static Keys KeyRight;
        public static Keys KeyFire;


        public static void Initialize()
        {
            KeyFire = Keys.Space;

            // Rotation 0 keeps the arrows as they are. π/2 turns them a quarter, so the Left arrow
            // acts as up and the Up arrow as right. Any other Rotation leaves the four direction
            // keys at their default, Keys.None.
            if (Common.Rotation == 0)
            {
                KeyUp = Keys.Up;
                KeyDown = Keys.Down;
                KeyLeft = Keys.Left;
                KeyRight = Keys.Right;
            }
            else
                if (Common.Rotation == Common.PI / 2)
                {
                    KeyUp = Keys.Left;
                    KeyDown = Keys.Right;
                    KeyLeft = Keys.Down;
                    KeyRight = Keys.Up;
                }
            // The swap runs after the rotation mapping, so it exchanges whichever keys that
            // mapping chose.
            if (Common.InvertY)
            {
                Keys oTmpKeys = KeyUp;
                KeyUp = KeyDown;
                KeyDown = oTmpKeys;
            }
        }


        /// <summary>
        /// The mapped keys are tested before the fixed ones and each match returns, so a key bound
        /// to a role clears only that role. For example, with Rotation π/2, releasing the Up arrow
        /// clears Right.
        /// </summary>
        public static void GameForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyUp)
            { Up = false; return; }
            if (e.KeyCode == KeyDown)
            { Down = false; return; }
            if (e.KeyCode == KeyLeft)
            { Left = false; return; }
            if (e.KeyCode == KeyRight)
            { Right = false; return; }
            if (e.KeyCode == KeyFire)
            { Fire = false; return; }
            if (e.KeyCode == Keys.Escape)
            { Esc = false; return; }
            // The Alt key's code is Menu; Keys.Alt is only its modifier flag.
            if (e.KeyCode == Keys.Menu)
            { Alt = false; return; }
            if (e.KeyCode == Keys.W)
            { W = false; return; }
            if (e.KeyCode == Keys.A)
            { A = false; return; }
            if (e.KeyCode == Keys.S)
            { S = false; return; }
            if (e.KeyCode == Keys.D)
            { D = false; return; }
            if (e.KeyCode == Keys.T)
            { T = false; return; }
            if (e.KeyCode == Keys.F)
            { F = false; return; }
            if (e.KeyCode == Keys.G)
            { G = false; return; }
            if (e.KeyCode == Keys.H)
            { H = false; return; }
        }
        /// <summary>
        /// Mirrors GameForm_KeyUp, setting each flag that the matching release clears.
        /// </summary>
        public static void GameForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == KeyUp)
            { Up = true; return; }
            if (e.KeyCode == KeyDown)
            { Down = true; return; }
            if (e.KeyCode == KeyLeft)
            { Left = true; return; }
            if (e.KeyCode == KeyRight)
            { Right = true; return; }
            if (e.KeyCode == KeyFire)
            { Fire = true; return; }
            if (e.KeyCode == Keys.Escape)
            { Esc = true; return; }
            // Alt, like Esc, closes the game.
            if (e.KeyCode == Keys.Menu)
            { Alt = true; return; }
            if (e.KeyCode == Keys.W)
            { W = true; return; }
            if (e.KeyCode == Keys.A)
            { A = true; return; }
            if (e.KeyCode == Keys.S)
            { S = true; return; }
            if (e.KeyCode == Keys.D)
            { D = true; return; }
            if (e.KeyCode == Keys.T)
            { T = true; return; }
            if (e.KeyCode == Keys.F)
            { F = true; return; }
            if (e.KeyCode == Keys.G)
            { G = true; return; }
            if (e.KeyCode == Keys.H)
            { H = true; return; }
        }

    }
}
