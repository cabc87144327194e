using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;

namespace Mivotor.DiffModule.UI.Report
{
    /// <summary>Asks what a report of records holds: the records alone, or with the details of what changed.</summary>
    public class ReportOptionsForm : Form
    {
        private readonly CheckBox m_CheckBoxDetails = new CheckBox();
        private readonly Button m_ButtonOK = new Button();
        private readonly Button m_ButtonCancel = new Button();

        public ReportOptionsForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 80);
            m_CheckBoxDetails.Text = "Include the details of the changes";
            m_CheckBoxDetails.SetBounds(12, 12, 296, 20);
            m_ButtonOK.Text = "OK";
            m_ButtonOK.DialogResult = DialogResult.OK;
            m_ButtonOK.SetBounds(152, 44, 75, 24);
            m_ButtonCancel.Text = "Cancel";
            m_ButtonCancel.DialogResult = DialogResult.Cancel;
            m_ButtonCancel.SetBounds(233, 44, 75, 24);
            Controls.AddRange(new Control[] { m_CheckBoxDetails, m_ButtonOK, m_ButtonCancel });
            AcceptButton = m_ButtonOK;
            CancelButton = m_ButtonCancel;
        }

        /// <summary>True when the report is to hold the details of the changes.</summary>
        public bool IncludeComparisonDetails
        {
            get { return m_CheckBoxDetails.Checked; }
            set { m_CheckBoxDetails.Checked = value; }
        }

        /// <summary>The color scheme of the form (the plain form keeps the system's colors).</summary>
        public Office2007Theme ColorScheme { get; private set; }

        public void SetColorScheme(Office2007Theme colorScheme)
        {
            ColorScheme = colorScheme;
        }
    }
}
