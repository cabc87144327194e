/*
 * Asks, in a small modal form built on the spot, whether an existing export file may be
 * overwritten, and turns the answer into an OverwriteFileResult. Each button sets a DialogResult,
 * so ShowDialog returns the user's choice. The first argument is true for Yes and Yes to All. The
 * second is true for Yes to All and No to All, the answers meant to hold for the files that
 * follow.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Mivotor.Common.Controls.ProgressControls
{
    /// <summary>
    /// The progress window of an export: a <see cref="WindowsProgressDialog"/> that also asks whether an existing file
    /// is overwritten (yes or no, for this file or for all the files that follow).
    /// </summary>
    public class WindowsExportFileProgressDialog : WindowsProgressDialog, IExportFileProgressDialog
    {
        public OverwriteFileResult AskForOverwritingFile(string fileName)
        {
            using (Form question = new Form())
            {
                question.Text = Title;
                question.FormBorderStyle = FormBorderStyle.FixedDialog;
                question.MinimizeBox = false;
                question.MaximizeBox = false;
                question.ShowInTaskbar = false;
                question.StartPosition = FormStartPosition.CenterScreen;
                question.ClientSize = new Size(400, 90);
                Label text = new Label
                {
                    Location = new Point(12, 12),
                    Size = new Size(376, 36),
                    AutoEllipsis = true,
                    Text = string.Format(CultureInfo.CurrentCulture, "The file {0} exists already. Overwrite it?", fileName)
                };
                question.Controls.Add(text);
                string[] answers = { "Yes", "Yes to All", "No", "No to All" };
                // Retry and Ignore stand for the two "to All" answers. Their order matches the
                // answers array.
                DialogResult[] results = { DialogResult.Yes, DialogResult.Retry, DialogResult.No, DialogResult.Ignore };
                for (int i = 0; i < answers.Length; i++)
                {
                    question.Controls.Add(new Button
                    {
                        Location = new Point(12 + i * 95, 56),
                        Size = new Size(85, 25),
                        Text = answers[i],
                        DialogResult = results[i]
                    });
                }
                // Closing the form without a button gives DialogResult.Cancel, which means no
                // overwrite and not for all.
                DialogResult answer = question.ShowDialog();
                return new OverwriteFileResult(answer == DialogResult.Yes || answer == DialogResult.Retry,
                                               answer == DialogResult.Retry || answer == DialogResult.Ignore);
            }
        }
    }
}
