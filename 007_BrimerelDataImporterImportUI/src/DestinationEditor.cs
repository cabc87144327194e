/*
 * Serves as a property grid editor for a destination value. Because the edit style is Modal, the
 * grid offers a button that calls EditValue. That method turns the current value into text through
 * DestinationTypeConverter and shows it in a small dialog. On OK the converter parses the edited
 * text back into a new value. If the user cancels, or the parse throws a FormatException, the
 * original value is returned and the property stays as it was.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// Edits a destination in a dialog: the URL of the data vault folder the items are imported to.
    /// </summary>
    internal class DestinationEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var converter = new DestinationTypeConverter();
            using (var form = new Form())
            using (var textBox = new TextBox())
            using (var ok = new Button())
            using (var cancel = new Button())
            {
                form.Text = ImportFormKeyedTreeNodeAdv.DisplayNameDestination;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ClientSize = new Size(420, 70);
                textBox.SetBounds(8, 8, 404, 20);
                // A null value shows an empty box; otherwise the text comes from the same
                // converter that parses the result, so both directions stay consistent.
                textBox.Text = value == null ? string.Empty : (string)converter.ConvertTo(value, typeof(string));
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(256, 38, 75, 23);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(337, 38, 75, 23);
                form.Controls.AddRange(new Control[] { textBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                // The editor service shows the dialog parented to the hosting grid; if there is no
                // provider or the service is unavailable, the form is shown as a plain modal
                // dialog instead.
                var service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                DialogResult result = service != null ? service.ShowDialog(form) : form.ShowDialog();
                if (result != DialogResult.OK)
                {
                    // Returning the unchanged value tells the grid nothing was edited.
                    return value;
                }
                try
                {
                    // Only a FormatException is caught here, so any other exception from the
                    // converter reaches the caller.
                    return converter.ConvertFrom(textBox.Text);
                }
                catch (FormatException e)
                {
                    // The error is reported with the dialog's caption, and the old value is kept,
                    // so the user must reopen the editor to try again.
                    MessageBox.Show(e.Message, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return value;
                }
            }
        }
    }
}
