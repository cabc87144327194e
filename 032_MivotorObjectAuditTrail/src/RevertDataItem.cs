/*
 * Builds in code a fixed-border, auto-sizing dialog that asks whether to restore a named item of a
 * given type to a version number. Content is stacked top-down: the question, any extra controls a
 * subclass adds through AddContent, then the OK/Cancel row. The choice comes back as the form's
 * DialogResult. CreateButtons is shared with RevertSequence, which builds the same layout.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.ObjectAuditTrail.Properties;

namespace Mivotor.ObjectAuditTrail
{
    /// <summary>
    /// Asks whether an item is restored to one of its older versions (OK restores it).
    /// </summary>
    internal class RevertDataItem : Form
    {
        public RevertDataItem(string displayName, int versionNumber, string displayType)
        {
            Text = Resources.Restore_DataItem;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill };
            layout.Controls.Add(new Label
            {
                AutoSize = true,
                MaximumSize = new Size(400, 0),
                Margin = new Padding(0, 0, 0, 12),
                Text = string.Format(CultureInfo.CurrentCulture, "Restore the {0} '{1}' to version {2}?", displayType, displayName, versionNumber)
            });
            // A virtual call from the constructor, so an override runs before the derived
            // constructor's body and must not rely on fields that body sets.
            AddContent(layout);
            layout.Controls.Add(CreateButtons(this));
            Controls.Add(layout);
        }

        /// <summary>Adds what a dialog asks beyond the question.</summary>
        protected virtual void AddContent(FlowLayoutPanel layout)
        {
        }

        /// <summary>The OK and Cancel buttons of a dialog, at its bottom right.</summary>
        internal static Control CreateButtons(Form form)
        {
            // When shown modally, clicking a button that has a DialogResult closes the form with
            // that result, so no click handlers are needed.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // In a right-to-left flow the first control added (Cancel) sits rightmost, with OK to
            // its left.
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Anchor = AnchorStyles.Right };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // Enter clicks OK and Esc clicks Cancel.
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            return buttons;
        }
    }
}
