/*
 * Shows why the license check failed and lets the user either retry or exit. The constructor fills
 * the state label from a license query that does not force an update. Retry runs a forced query
 * and closes with OK if it succeeds, or refreshes the label if it fails. Exit closes with Abort.
 */
namespace Mivotor.Chromeleon.Shell
{
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.LicenseManagement;
    using LicenseException = Mivotor.Chromeleon.Common.LicenseManagement.LicenseException;
    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class InvalidLicenseForm : Form
    {
        /// <summary>
        /// Filled on first use of LicenseClient and cleared in Dispose.
        /// </summary>
        private ILicenseClient m_LicenseClient;

        private IContainer components;
        private Button m_ButtonRetry;
        private Button m_ButtonExit;
        private PictureBox pictureBox1;
        private Label label1;
        private Label m_LicenseState;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel1;

        /// <summary>
        /// If the locator returns null, the field stays null and the next access asks the locator
        /// again.
        /// </summary>
        private ILicenseClient LicenseClient
        {
            get
            {
                if (m_LicenseClient == null)
                    m_LicenseClient = ServiceLocator.GetService<ILicenseClient>();
                return m_LicenseClient;
            }
        }

        /// <summary>
        /// Forces an update and counts only LicenseError.None as valid. A LicenseException counts
        /// as invalid instead of propagating.
        /// </summary>
        private bool IsLicenseValid
        {
            get
            {
                try
                {
                    ILicenseInfo license = LicenseClient.GetLicense(LogonData.LicenseUserIdentification,
                        new FeatureSet(LogonData.RequestedLicenses), true);
                    return license.LicenseError == LicenseError.None;
                }
                catch (LicenseException)
                {
                    return false;
                }
            }
        }

        public InvalidLicenseForm()
        {
            InitializeComponent();

            // Update licensing info (without forcing an update), so that the information is already displayed
            // if the user does not hit retry
            UpdateLicenseState(false);
        }

        private void OnRetry(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // If the license is still invalid, a second forced query refreshes the label with
                // the current error.
                if (IsLicenseValid)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                    UpdateLicenseState(true);
            }
            finally
            {
                // Runs in finally, so the wait cursor is removed even if the query throws.
                Cursor = DefaultCursor;
            }
        }

        private void OnExit(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            Close();
        }

        /// <summary>
        /// Shows the localized description of the license error, or the exception message if the
        /// query throws.
        /// </summary>
        private void UpdateLicenseState(bool forceUpdate)
        {
            try
            {
                ILicenseInfo license = LicenseClient.GetLicense(LogonData.LicenseUserIdentification,
                    new FeatureSet(LogonData.RequestedLicenses), forceUpdate);
                m_LicenseState.Text = license.LicenseError.GetLocalizedDescription();
            }
            catch (LicenseException ex)
            {
                m_LicenseState.Text = ex.Message;
            }
        }

        /// <summary>
        /// Only the reference is dropped, because the client came from the locator and was not
        /// created here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_LicenseClient = null;

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(InvalidLicenseForm));
            this.m_ButtonRetry = new System.Windows.Forms.Button();
            this.m_ButtonExit = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_LicenseState = new System.Windows.Forms.Label();
            this.customTableLayoutPanel1 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.customTableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ButtonRetry
            // 
            resources.ApplyResources(this.m_ButtonRetry, "m_ButtonRetry");
            this.m_ButtonRetry.Name = "m_ButtonRetry";
            this.m_ButtonRetry.UseVisualStyleBackColor = true;
            this.m_ButtonRetry.Click += new System.EventHandler(this.OnRetry);
            // 
            // m_ButtonExit
            // 
            resources.ApplyResources(this.m_ButtonExit, "m_ButtonExit");
            this.m_ButtonExit.Name = "m_ButtonExit";
            this.m_ButtonExit.UseVisualStyleBackColor = true;
            this.m_ButtonExit.Click += new System.EventHandler(this.OnExit);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackgroundImage = global::Mivotor.Chromeleon.Shell.Properties.Resources.Warning_32x32;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.customTableLayoutPanel1.SetColumnSpan(this.label1, 2);
            this.label1.Name = "label1";
            // 
            // m_LicenseState
            // 
            resources.ApplyResources(this.m_LicenseState, "m_LicenseState");
            this.m_LicenseState.AutoEllipsis = true;
            this.customTableLayoutPanel1.SetColumnSpan(this.m_LicenseState, 2);
            this.m_LicenseState.Name = "m_LicenseState";
            // 
            // customTableLayoutPanel1
            // 
            resources.ApplyResources(this.customTableLayoutPanel1, "customTableLayoutPanel1");
            this.customTableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 0);
            this.customTableLayoutPanel1.Controls.Add(this.m_ButtonExit, 2, 4);
            this.customTableLayoutPanel1.Controls.Add(this.label1, 1, 2);
            this.customTableLayoutPanel1.Controls.Add(this.m_ButtonRetry, 1, 4);
            this.customTableLayoutPanel1.Controls.Add(this.m_LicenseState, 1, 0);
            this.customTableLayoutPanel1.Name = "customTableLayoutPanel1";
            // 
            // InvalidLicenseForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.customTableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InvalidLicenseForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.customTableLayoutPanel1.ResumeLayout(false);
            this.customTableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
