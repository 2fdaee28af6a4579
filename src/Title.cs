using System;
using System.Drawing;
using System.Windows.Forms;

namespace YAUTT
{
    /// <summary>
    /// The title screen: the game's name and its keys; any key or click goes on to the game.
    /// </summary>
    public class Title : Form
    {
        public Title()
        {
            this.Text = "Yet Another Unnamed 3D Test";
            this.ClientSize = new Size(400, 200);
            this.StartPosition = FormStartPosition.CenterScreen;

            Label oText = new Label();
            oText.Dock = DockStyle.Fill;
            oText.TextAlign = ContentAlignment.MiddleCenter;
            oText.Text = this.Text + "\n\nLeft and Right steer\nSpace fires\nA mouse button pauses\nEsc quits\n\nPress a key or click to start";
            oText.Click += new EventHandler(Title_Close);
            this.Controls.Add(oText);

            this.KeyPreview = true;
            this.KeyDown += new KeyEventHandler(Title_Close);
            this.Click += new EventHandler(Title_Close);
        }

        void Title_Close(object sender, EventArgs e)
        {
            Close();
        }
    }
}
