/*
 * Shows a fixed-size modal dialog that offers three window sizes in a drop-down list and
 * preselects the middle one. OK's Click handler turns the chosen text into Common.WindowWidth and
 * Common.WindowHeight. Cancel closes the dialog without touching them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace YAUTT
{
    /// <summary>
    /// The first dialog: the player picks the window size, which OK stores in Common.WindowWidth
    /// and Common.WindowHeight.
    /// </summary>
    public class Resolution : Form
    {
        private ComboBox _oSizes = new ComboBox();

        public Resolution()
        {
            this.Text = "Resolution";
            this.ClientSize = new Size(220, 80);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;

            _oSizes.DropDownStyle = ComboBoxStyle.DropDownList;
            _oSizes.Items.AddRange(new object[] { "640x480", "800x600", "1024x768" });
            // Index 1 makes 800x600 the size chosen when the player just presses Enter.
            _oSizes.SelectedIndex = 1;
            _oSizes.SetBounds(10, 10, 200, 20);

            Button oOK = new Button();
            oOK.Text = "OK";
            oOK.DialogResult = DialogResult.OK;
            oOK.SetBounds(10, 45, 95, 25);
            oOK.Click += new EventHandler(OK_Click);

            Button oCancel = new Button();
            oCancel.Text = "Cancel";
            oCancel.DialogResult = DialogResult.Cancel;
            oCancel.SetBounds(115, 45, 95, 25);

            this.Controls.AddRange(new Control[] { _oSizes, oOK, oCancel });
            // AcceptButton and CancelButton let Enter and Esc act as OK and Cancel.
            this.AcceptButton = oOK;
            this.CancelButton = oCancel;
        }

        /// <summary>
        /// Stores the chosen size, written as width x height.
        /// </summary>
        void OK_Click(object sender, EventArgs e)
        {
            // The item text is split at the x, so 1024x768 gives 1024 and 768. All three sizes fit
            // the Int16 range.
            string[] aSize = ((string)_oSizes.SelectedItem).Split('x');
            Common.WindowWidth = Convert.ToInt16(aSize[0]);
            Common.WindowHeight = Convert.ToInt16(aSize[1]);
        }
    }
}
