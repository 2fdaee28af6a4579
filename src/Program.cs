/*
 * Starts the game. It sets the window size and the rotation that Keyboard.Initialize reads,
 * readies the static key, colour and explosion tables, and shows the Resolution dialog. Only an OK
 * result goes on to the title screen and the game form.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace YAUTT
{
    public class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Common.WindowWidth = 800;
            Common.WindowHeight = 600;
            Common.Rotation = 0;

            Keyboard.Initialize();
            Colors.Initialize();
            Explosion.Initialize();

            if (new Resolution().ShowDialog() == DialogResult.OK)
            {
                new Title().ShowDialog();
                // Create the game form
                GameForm GameForm = new GameForm();
                GameForm.InitializeComponent();
                // The device needs the form, and the font, meshes and camera need the device, so
                // these calls must stay in this order.
                Common.InitializeDevice(GameForm);
                GameForm.InitializeFont();
                GameForm.LoadMeshes();
                GameForm.LoadTargets();
                GameForm.SetUpCamera();
                //start backgroundmusic.
                Common.BackgroundMusic.PlayLooping();
                GameForm.Select();
                GameForm.ShowDialog();
                // Saves the high score again once the dialog closes, then stops the looping music.
                GameForm.PerformClose();
                Common.BackgroundMusic.Stop();
            }
        }
    }
}
