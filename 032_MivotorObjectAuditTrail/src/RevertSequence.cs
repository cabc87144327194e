/*
 * Builds the same dialog layout as RevertDataItem but asks about a sequence and offers two radio
 * buttons. The first, checked by default, restores the whole sequence; the second, kept in a
 * field, restores only its injections. After OK the caller reads InjectionsOnly, and the buttons
 * come from RevertDataItem.CreateButtons.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.ObjectAuditTrail.Properties;

namespace Mivotor.ObjectAuditTrail
{
    /// <summary>
    /// Asks whether a sequence is restored to one of its older versions, whole or only its injections
    /// (<see cref="InjectionsOnly"/>); OK restores it.
    /// </summary>
    internal class RevertSequence : Form
    {
        private readonly RadioButton m_InjectionsOnly;

        public RevertSequence(string displayName, int versionNumber)
        {
            Text = Resources.Restore_Sequence;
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
                Text = string.Format(CultureInfo.CurrentCulture, "Restore the sequence '{0}' to version {1}:", displayName, versionNumber)
            });
            // Radio buttons in one container exclude each other, so this default makes
            // InjectionsOnly false. It needs no field because only the other button is read.
            layout.Controls.Add(new RadioButton { AutoSize = true, Checked = true, Text = "The sequence and its injections" });
            // The bottom margin of 12 separates the choices from the button row.
            m_InjectionsOnly = new RadioButton { AutoSize = true, Margin = new Padding(3, 3, 3, 12), Text = "The injections only" };
            layout.Controls.Add(m_InjectionsOnly);
            layout.Controls.Add(RevertDataItem.CreateButtons(this));
            Controls.Add(layout);
        }

        /// <summary>True where only the injections are restored.</summary>
        public bool InjectionsOnly
        {
            get { return m_InjectionsOnly.Checked; }
        }
    }
}
