using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// Asks the user for a computer of the network. The network browser of the operating system
    /// is not available here; the dialog takes the computer's name as typed.
    /// </summary>
    public class ComputerBrowserComponent : Component
    {
        /// <summary>The computer chosen in the last dialog that was left with OK.</summary>
        public string ComputerName { get; private set; }

        /// <summary>Shows the dialog with <paramref name="title"/> as its caption.</summary>
        public DialogResult Show(IWin32Window owner, string title)
        {
            using (var form = new Form())
            using (var textBox = new TextBox())
            using (var ok = new Button())
            using (var cancel = new Button())
            {
                form.Text = title;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new System.Drawing.Size(320, 72);
                textBox.SetBounds(8, 8, 304, 20);
                textBox.Text = ComputerName;
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(156, 40, 75, 24);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(237, 40, 75, 24);
                form.Controls.AddRange(new Control[] { textBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                var result = form.ShowDialog(owner);
                if (result == DialogResult.OK)
                {
                    if (string.IsNullOrWhiteSpace(textBox.Text))
                        return DialogResult.Cancel;
                    ComputerName = textBox.Text.Trim();
                }
                return result;
            }
        }
    }
}
