/*
 * Builds a small fixed-size modal form on each call, with a prompt label, a text box and OK and
 * Cancel buttons placed at set pixel positions. The form is shown owned by the caller, and the
 * result of the closing button is returned. The text box content is read after the form closes but
 * before the using blocks dispose the controls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// Asks for one line of text.
    /// </summary>
    internal static class BasicInputDialog
    {
        /// <summary>Shows the prompt with the text given; the text entered is handed back whatever the answer.</summary>
        public static DialogResult Show(IWin32Window owner, string prompt, string caption, string text, out string enteredText)
        {
            using (var form = new Form())
            using (var label = new Label())
            using (var textBox = new TextBox())
            using (var ok = new Button())
            using (var cancel = new Button())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new Size(360, 92);
                label.Text = prompt;
                label.SetBounds(8, 8, 344, 18);
                textBox.Text = text;
                textBox.SetBounds(8, 30, 344, 20);
                ok.Text = "OK";
                // Giving a button a DialogResult closes the modal form with that result when it is
                // clicked, and AcceptButton and CancelButton map the Enter and Esc keys to the
                // same buttons.
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(196, 60, 75, 23);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(277, 60, 75, 23);
                form.Controls.AddRange(new Control[] { label, textBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                DialogResult result = form.ShowDialog(owner);
                // The text is handed back even on Cancel, so callers must check the returned
                // result before using it.
                enteredText = textBox.Text;
                return result;
            }
        }
    }
}
