using System.Windows.Forms;
using Mivotor.ObjectAuditTrail.Properties;

namespace Mivotor.ObjectAuditTrail
{
    /// <summary>
    /// Asks how the audit trail report is made: with the detailed changes of each entry or without
    /// (<see cref="IncludeDetailedChanges"/>); Cancel makes none.
    /// </summary>
    internal class AuditTrailReportOptionsForm : Form
    {
        private readonly CheckBox m_IncludeDetailedChanges;

        public AuditTrailReportOptionsForm()
        {
            Text = Resources.ReportProgress_Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill };
            m_IncludeDetailedChanges = new CheckBox { AutoSize = true, Margin = new Padding(3, 3, 3, 12), Text = "Include the detailed changes of each entry" };
            layout.Controls.Add(m_IncludeDetailedChanges);
            layout.Controls.Add(RevertDataItem.CreateButtons(this));
            Controls.Add(layout);
        }

        /// <summary>True where each entry's detailed changes are reported.</summary>
        public bool IncludeDetailedChanges
        {
            get { return m_IncludeDetailedChanges.Checked; }
        }
    }
}
