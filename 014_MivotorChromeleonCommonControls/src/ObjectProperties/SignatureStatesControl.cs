/*
 * A WinForms user control that shows the electronic signature state of one signable item as a
 * status label plus up to three signature panels for submit, review and approve. Assigning
 * SignableDataItem hooks the item's Committed and PropertyChanged events and fills the display at
 * once. A commit refreshes the label and all panels, while a change to DesignatedSignatureStates
 * only recomputes which panels are visible and which table row each sits in. Dispose unhooks both
 * handlers.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    public class SignatureStatesControl : UserControl
    {
        /// <summary>
        /// The item whose signature is shown; the control holds event subscriptions on it for as
        /// long as it is assigned.
        /// </summary>
        private ISignableItem m_SignableDataItem;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureControl signatureControlSubmit;
        private Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureControl signatureControlReview;
        private Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureControl signatureControlApprove;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelStatusValue;

        public SignatureStatesControl()
        {
            InitializeComponent();

            // These run after InitializeComponent, so the resource headers replace the literal
            // headers set there.
            signatureControlSubmit.Header = Resources.SignatureStateHeader_Submit;
            signatureControlReview.Header = Resources.SignatureStateHeader_Review;
            signatureControlApprove.Header = Resources.SignatureStateHeader_Approve;
        }

        public ISignableItem SignableDataItem
        {
            get { return m_SignableDataItem; }
            set
            {
                // Assigning the same reference again does nothing, so handlers are never attached
                // twice to one item.
                if (value != m_SignableDataItem)
                {
                    // The old item is unhooked before the field changes so it stops driving this
                    // control.
                    if (m_SignableDataItem != null)
                    {
                        m_SignableDataItem.Committed -= OnSignableDataItem_Committed;
                        m_SignableDataItem.PropertyChanged -= OnSignableDataItem_PropertyChanged;
                    }

                    m_SignableDataItem = value;

                    // Assigning null only drops the subscriptions; the label and panels keep
                    // whatever they last showed.
                    if (m_SignableDataItem != null)
                    {
                        m_SignableDataItem.Committed += OnSignableDataItem_Committed;
                        m_SignableDataItem.PropertyChanged += OnSignableDataItem_PropertyChanged;
                        Initialize();
                    }
                }
            }
        }

        /// <summary>
        /// Fills the status label and all three panels from the item's signature, then sets
        /// visibility. It requires a non-null item.
        /// </summary>
        private void Initialize()
        {
            // There is no default case, so a status not listed here leaves the label text
            // unchanged. SubmittedApproved and SubmittedReviewedApproved both show the approved
            // text.
            switch (m_SignableDataItem.ElectronicSignature.Status)
            {
                case SignatureStatus.NotSigned:
                    labelStatusValue.Text = Resources.SignatureState_None;
                    break;
                case SignatureStatus.Submitted:
                    labelStatusValue.Text = Resources.SignatureState_Submitted;
                    break;
                case SignatureStatus.Reviewed:
                    labelStatusValue.Text = Resources.SignatureState_Reviewed;
                    break;
                case SignatureStatus.SubmittedApproved:
                case SignatureStatus.SubmittedReviewedApproved:
                    labelStatusValue.Text = Resources.SignatureState_Approved;
                    break;
            }

            signatureControlSubmit.Initialize(m_SignableDataItem.ElectronicSignature.SubmitLogEntry);
            signatureControlReview.Initialize(m_SignableDataItem.ElectronicSignature.ReviewLogEntry);
            signatureControlApprove.Initialize(m_SignableDataItem.ElectronicSignature.ApproveLogEntry);

            InitializeDesignatedSignatureStatus();
        }

        /// <summary>
        /// Shows only the panels the status calls for and moves visible panels up so no empty row
        /// is left between them. For example, SubmittedApproved puts Approve at row 1, directly
        /// under Submit at row 0.
        /// </summary>
        private void InitializeDesignatedSignatureStatus()
        {
            switch (m_SignableDataItem.ElectronicSignature.Status)
            {
                case SignatureStatus.Submitted:
                    signatureControlSubmit.Visible = true;
                    signatureControlReview.Visible = false;
                    signatureControlApprove.Visible = false;
                    break;
                case SignatureStatus.SubmittedApproved:
                    signatureControlSubmit.Visible = true;
                    signatureControlReview.Visible = false;
                    signatureControlApprove.Visible = true;
                    tableLayoutPanel.SetCellPosition(signatureControlApprove, new TableLayoutPanelCellPosition(0, 1));
                    break;
                case SignatureStatus.Reviewed:
                    signatureControlSubmit.Visible = true;
                    signatureControlReview.Visible = true;
                    signatureControlApprove.Visible = false;
                    tableLayoutPanel.SetCellPosition(signatureControlReview, new TableLayoutPanelCellPosition(0, 1));
                    break;
                case SignatureStatus.SubmittedReviewedApproved:
                    signatureControlSubmit.Visible = true;
                    signatureControlReview.Visible = true;
                    signatureControlApprove.Visible = true;
                    tableLayoutPanel.SetCellPosition(signatureControlReview, new TableLayoutPanelCellPosition(0, 1));
                    tableLayoutPanel.SetCellPosition(signatureControlApprove, new TableLayoutPanelCellPosition(0, 2));
                    break;
                // NotSigned and any unlisted status hide all three panels.
                default:
                    signatureControlSubmit.Visible = false;
                    signatureControlReview.Visible = false;
                    signatureControlApprove.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// A commit can change the status and the log entries, so the whole display is rebuilt.
        /// </summary>
        private void OnSignableDataItem_Committed(object sender, DataItemCommittedEventArgs e)
        {
            Initialize();
        }

        private void OnSignableDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this property is handled, and it updates panel layout without touching the
            // status label.
            if (e.PropertyName == "DesignatedSignatureStates")
                InitializeDesignatedSignatureStatus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The handlers are removed whether or not disposing is true, so the item does not keep
            // calling into a disposed control.
            if (m_SignableDataItem != null)
            {
                m_SignableDataItem.Committed -= OnSignableDataItem_Committed;
                m_SignableDataItem.PropertyChanged -= OnSignableDataItem_PropertyChanged;
            }

            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignatureStatesControl));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelStatusValue = new System.Windows.Forms.Label();
            this.signatureControlSubmit = new Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureControl();
            this.signatureControlReview = new Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureControl();
            this.signatureControlApprove = new Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureControl();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.signatureControlSubmit, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.signatureControlReview, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.signatureControlApprove, 0, 2);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // labelStatus
            // 
            resources.ApplyResources(this.labelStatus, "labelStatus");
            this.labelStatus.Name = "labelStatus";
            // 
            // labelStatusValue
            // 
            resources.ApplyResources(this.labelStatusValue, "labelStatusValue");
            this.labelStatusValue.Name = "labelStatusValue";
            // 
            // signatureControlSubmit
            // 
            resources.ApplyResources(this.signatureControlSubmit, "signatureControlSubmit");
            this.signatureControlSubmit.Header = "Submit";
            this.signatureControlSubmit.Name = "signatureControlSubmit";
            // 
            // signatureControlReview
            // 
            resources.ApplyResources(this.signatureControlReview, "signatureControlReview");
            this.signatureControlReview.Header = "Review";
            this.signatureControlReview.Name = "signatureControlReview";
            // 
            // signatureControlApprove
            // 
            resources.ApplyResources(this.signatureControlApprove, "signatureControlApprove");
            this.signatureControlApprove.Header = "Approve";
            this.signatureControlApprove.Name = "signatureControlApprove";
            // 
            // SignatureStatesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelStatusValue);
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.labelStatus);
            this.Name = "SignatureStatesControl";
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
