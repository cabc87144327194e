/*
 * Wraps a data vault status control and shows a message label while the vault is connecting, is
 * planned to be down or is not available. Setting DataVault or calling CheckStatus hands the vault
 * to the inner control, and CheckStatus also starts an asynchronous check. When the inner control
 * reports a finished check or an error change, the label is recomputed and DataVaultStatusChanged
 * is raised. Subscriptions to DataVaultStatusCheckStarted pass straight through to the inner
 * control.
 */
namespace Mivotor.Chromeleon.Shell
{
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
    using Mivotor.Common.Utilities;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Status monitor control indicating whether the data vault is available
    /// </summary>
    public class VaultStatusView : UserControl
    {
        #region Fields

        /// <summary>
        /// Holds the DataVaultStatusChanged subscribers, so they are raised from
        /// OnDataVaultStatusChanged only after the label has been updated.
        /// </summary>
        private readonly DataEventManager<Uri> m_DataVaultStatusChanged = new DataEventManager<Uri>();

        #endregion

        #region Public Interface

        /// <summary>
        /// The data vault monitored by the control
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDataSource DataVault
        {
            get { return m_DataVaultStatusControl.DataVault; }
            set
            {
                m_DataVaultStatusControl.DataVault = value;
                // Refreshes the label at once, so it matches the new vault without waiting for a
                // status event.
                UpdateStatusLabel();
            }
        }

        /// <summary>
        /// Event, which is raised, when the data vault status changes
        /// </summary>
        public event EventHandler<DataEventArgs<Uri>> DataVaultStatusChanged
        {
            add { m_DataVaultStatusChanged.Add(value); }
            remove { m_DataVaultStatusChanged.Remove(value); }
        }

        /// <summary>
        /// Event, which is raised, when check for data vault status has started.
        /// </summary>
        public event EventHandler<DataEventArgs<Uri>> DataVaultStatusCheckStarted
        {
            // Handlers attach directly to the inner control's event instead of being relayed like
            // DataVaultStatusChanged.
            add { m_DataVaultStatusControl.StatusCheckStarted += value; }
            remove { m_DataVaultStatusControl.StatusCheckStarted -= value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public VaultStatusView()
        {
            InitializeComponent();

            // A finished check and an error change share one handler, so subscribers get
            // DataVaultStatusChanged for either.
            m_DataVaultStatusControl.StatusCheckCompleted += OnDataVaultStatusChanged;
            m_DataVaultStatusControl.DataVaultErrorChanged += OnDataVaultStatusChanged;
        }

        /// <summary>
        /// Checks the status of the data vault
        /// </summary>
        /// <param name="dataVault">Data source for data vault</param>
        public void CheckStatus(IDataSource dataVault)
        {
            // Null is rejected here, while the DataVault setter accepts it.
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");

            m_DataVaultStatusControl.DataVault = dataVault;
            // Returns before the check finishes; the outcome is handled in
            // OnDataVaultStatusChanged when StatusCheckCompleted is raised.
            m_DataVaultStatusControl.CheckStatusAsync();
        }

        #endregion

        #region Overrides

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Recomputes the label whenever the view becomes visible, using the status manager's
            // current flags.
            if (Visible)
                UpdateStatusLabel();
        }

        #endregion

        #region Event Handlers

        private void OnDataVaultStatusChanged(object sender, DataEventArgs<Uri> e)
        {
            // The label is updated before subscribers are notified, so their handlers see the new
            // text.
            UpdateStatusLabel();
            m_DataVaultStatusChanged.RaiseEvent(e, this);
        }

        #endregion // Event Handlers

        #region Methods

        /// <summary>
        /// Sets the text of the information label.
        /// </summary>
        private void UpdateStatusLabel()
        {
            // The first matching condition wins. For example, if the vault is accessed, no check
            // is running and IsVaultNotPlannedToBeDown is false, the planned-down text is shown
            // even when IsVaultAccessible is also false.
            IDataVaultStatusManager statusManager = m_DataVaultStatusControl.DataVaultStatusManager;

            if (statusManager != null)
            {
                if (!statusManager.IsVaultAccessed || statusManager.IsCheckingStatus)
                    m_LabelVaultNotAvailable.Text = Properties.Resources.DataVaultConnecting;
                else if (!statusManager.IsVaultNotPlannedToBeDown)
                    m_LabelVaultNotAvailable.Text = Properties.Resources.DataVaultPlannedToBeDown;
                else if (!statusManager.IsVaultAccessible)
                    m_LabelVaultNotAvailable.Text = Properties.Resources.DataVaultNotAvailable;
                else
                    m_LabelVaultNotAvailable.Text = String.Empty;

                // When every check passes, the text is empty and the label is hidden.
                m_LabelVaultNotAvailable.Visible = !String.IsNullOrEmpty(m_LabelVaultNotAvailable.Text);
            }
            else
            {
                // Without a status manager the label is hidden, and its previous text stays
                // unchanged.
                m_LabelVaultNotAvailable.Visible = false;
            }
        }

        #endregion

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // release data vault
                m_DataVaultStatusControl.DataVault = null; 

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The icon, the message label and the inner status control are added directly to the view;
        /// their sizes and positions come from the resources.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(VaultStatusView));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_LabelVaultNotAvailable = new System.Windows.Forms.Label();
            this.m_DataVaultStatusControl = new Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.DataVaultStatusControl();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.info_48x48;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // m_LabelVaultNotAvailable
            // 
            resources.ApplyResources(this.m_LabelVaultNotAvailable, "m_LabelVaultNotAvailable");
            this.m_LabelVaultNotAvailable.Name = "m_LabelVaultNotAvailable";
            // 
            // m_DataVaultStatusControl
            // 
            resources.ApplyResources(this.m_DataVaultStatusControl, "m_DataVaultStatusControl");
            this.m_DataVaultStatusControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_DataVaultStatusControl.Name = "m_DataVaultStatusControl";
            // 
            // VaultStatusView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_DataVaultStatusControl);
            this.Controls.Add(this.m_LabelVaultNotAvailable);
            this.Controls.Add(this.pictureBox1);
            this.Name = "VaultStatusView";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label m_LabelVaultNotAvailable;
        private DataVaultStatusControl m_DataVaultStatusControl;
        #endregion
    }
}
