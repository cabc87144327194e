using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// The signature page of a sequence's properties: its sign-off status and who submitted,
    /// reviewed and approved it.
    /// </summary>
    public partial class SignatureProperties : UserControl
    {
        private ISequence m_Sequence;

        /// <summary>The signing steps designated for the sequences an eWorkflow makes (shown while no sequence is).</summary>
        private readonly FlowLayoutPanel m_DesignatedStates;
        private readonly CheckBox m_Submit;
        private readonly CheckBox m_Review;
        private readonly CheckBox m_Approve;
        private SignatureStatus m_Status;

        public SignatureProperties()
        {
            InitializeComponent();
            m_Submit = new CheckBox { Text = Properties.Resources.SignatureStateHeader_Submit, AutoSize = true };
            m_Review = new CheckBox { Text = Properties.Resources.SignatureStateHeader_Review, AutoSize = true };
            m_Approve = new CheckBox { Text = Properties.Resources.SignatureStateHeader_Approve, AutoSize = true };
            m_DesignatedStates = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false, BackColor = System.Drawing.Color.Transparent };
            m_DesignatedStates.Controls.AddRange(new Control[] { m_Submit, m_Review, m_Approve });
            Controls.Add(m_DesignatedStates);
            m_SignatureStatesControl.Visible = false;
            m_Submit.CheckedChanged += OnDesignatedStepChanged;
            m_Review.CheckedChanged += OnDesignatedStepChanged;
            m_Approve.CheckedChanged += OnDesignatedStepChanged;
        }

        /// <summary>Raised when the user changes the designated signing steps (<see cref="Status"/>).</summary>
        public event System.EventHandler StatusChanged;

        /// <summary>The designated signing steps: submit, and review and approve after it.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SignatureStatus Status
        {
            get { return m_Status; }
            set
            {
                m_Status = value;
                m_Submit.Checked = ((int)value & (int)SignatureStatus.Submitted) != 0;
                m_Review.Checked = ((int)value & ((int)SignatureStatus.SubmittedReviewed & ~(int)SignatureStatus.Submitted)) != 0;
                m_Approve.Checked = ((int)value & ((int)SignatureStatus.SubmittedApproved & ~(int)SignatureStatus.Submitted)) != 0;
            }
        }

        /// <summary>A review or an approval needs a submit: checking one checks submit, unchecking submit unchecks them.</summary>
        private void OnDesignatedStepChanged(object sender, System.EventArgs e)
        {
            if (sender != m_Submit && ((CheckBox)sender).Checked)
            {
                m_Submit.Checked = true;
            }
            else if (sender == m_Submit && !m_Submit.Checked)
            {
                m_Review.Checked = false;
                m_Approve.Checked = false;
            }
            int status = (m_Submit.Checked ? (int)SignatureStatus.Submitted : 0)
                         | (m_Review.Checked ? (int)SignatureStatus.SubmittedReviewed : 0)
                         | (m_Approve.Checked ? (int)SignatureStatus.SubmittedApproved : 0);
            if (status != (int)m_Status)
            {
                m_Status = (SignatureStatus)status;
                StatusChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        /// <summary>The sequence whose signatures are shown.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISequence Sequence
        {
            get { return m_Sequence; }
            set
            {
                m_Sequence = value;
                m_SignatureStatesControl.SignableDataItem = value;
                // A sequence shows its signatures; without one the designated steps are chosen.
                m_SignatureStatesControl.Visible = value != null;
                m_DesignatedStates.Visible = value == null;
            }
        }
    }
}
