// Written from its caller in 005 (ShellForm's Help > About): the product, its version and its licence summary.
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Shell.Properties;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.AboutForm
{
    /// <summary>Shows the product's logo, name, version and rights; the licence summary opens from it.</summary>
    internal class AboutForm : Form
    {
        /// <summary>
        /// Builds the dialog in code with fixed pixel bounds inside a 420 by 230 client area: the
        /// logo across the top, three text lines under it, and the buttons along the bottom.
        /// </summary>
        public AboutForm()
        {
            Text = Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // This chained assignment turns off the minimize box, the maximize box and the taskbar
            // button together, as suits a fixed dialog.
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 230);

            var logo = new PictureBox { Image = Resources.Chromeleon7Logo, SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(12, 12, 396, 80) };
            var product = new Label { Text = Resources.ChromatographyDataSystem, Bounds = new Rectangle(12, 100, 396, 20) };
            var version = new Label { Text = Resources.ProductVersion, Bounds = new Rectangle(12, 124, 396, 20) };
            var rights = new Label { Text = Resources.AllRightsReserved, Bounds = new Rectangle(12, 148, 396, 20) };
            var licenses = new Button { Text = Resources.LicenseState, Bounds = new Rectangle(12, 192, 140, 26) };
            licenses.Click += OnLicenses;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(313, 192, 95, 26) };
            Controls.AddRange(new Control[] { logo, product, version, rights, licenses, ok });
            // OK is both the accept and the cancel button, so Enter and Escape both close the
            // dialog with DialogResult.OK.
            AcceptButton = CancelButton = ok;
        }

        /// <summary>
        /// Opens the licence summary modally, owned by this dialog; the using block disposes it
        /// once it closes.
        /// </summary>
        private void OnLicenses(object sender, EventArgs e)
        {
            using (var dialog = new LicenseInfoDialog())
            {
                dialog.ShowDialog(this);
            }
        }
    }
}
