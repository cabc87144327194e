/*
 * Modal dialog that asks what to do with an item whose signature check failed: remove the
 * signature, skip it, or cancel the import. The caller sets ItemName before showing the form, and
 * OnLoad puts that name into the localized message. Each button stores its choice in
 * SignatureResult and closes the form. The caller then reads SignatureResult and ApplyForAll.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.BackupRestore.Engine;

namespace Mivotor.BackupRestore.UI
{
    /// <summary>
    /// Summary description for Chromeleon6SignatureVerificationFailedForm.
    /// </summary>
    public class Chromeleon6SignatureVerificationFailedForm : Form
    {
        private IContainer components;
        private Button btnRemoveSignature;
        private Button btnSkip;
        private Button btnCancel;
        private CheckBox chkBoxApplyToAll;
        private Label messageLabel;

        public Chromeleon6SignatureVerificationFailedForm()
        {
            InitializeComponent();
        }

        public string ItemName { get; set; }
        /// <summary>
        /// Reads the checkbox live, so it is only meaningful while the form's controls still exist,
        /// normally right after the dialog closes.
        /// </summary>
        public bool ApplyForAll
        {
            get { return chkBoxApplyToAll.Checked; }
        }
        /// <summary>
        /// If the window is closed without any of the three buttons, this keeps the enum's default
        /// value.
        /// </summary>
        public FailedSignatureResult SignatureResult { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            var resources = new System.Resources.ResourceManager(typeof(Chromeleon6SignatureVerificationFailedForm));
            // The resource entry must exist and hold a {0} placeholder; a null template from
            // GetString would make string.Format throw here.
            messageLabel.Text = string.Format(resources.GetString("messageLabel.Text"), ItemName);
            // The text is set before base.OnLoad, so Load subscribers already see the formatted
            // message.
            base.OnLoad(e);
        }

        private void OnBtnRemoveSignatureClick(object sender, EventArgs e)
        {
            // Each handler sets the result before calling Close, so the value is in place by the
            // time ShowDialog returns.
            SignatureResult = FailedSignatureResult.RemoveSignature;
            Close();
        }

        private void OnBtnSkipClick(object sender, EventArgs e)
        {
            SignatureResult = FailedSignatureResult.SkipSequence;
            Close();
        }

        private void OnBtnCancelClick(object sender, EventArgs e)
        {
            SignatureResult = FailedSignatureResult.CancelImport;
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Chromeleon6SignatureVerificationFailedForm));
            this.btnRemoveSignature = new System.Windows.Forms.Button();
            this.btnSkip = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkBoxApplyToAll = new System.Windows.Forms.CheckBox();
            this.messageLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnRemoveSignature
            // 
            resources.ApplyResources(this.btnRemoveSignature, "btnRemoveSignature");
            this.btnRemoveSignature.Name = "btnRemoveSignature";
            this.btnRemoveSignature.UseVisualStyleBackColor = true;
            this.btnRemoveSignature.Click += new System.EventHandler(this.OnBtnRemoveSignatureClick);
            // 
            // btnSkip
            // 
            resources.ApplyResources(this.btnSkip, "btnSkip");
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.UseVisualStyleBackColor = true;
            this.btnSkip.Click += new System.EventHandler(this.OnBtnSkipClick);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnBtnCancelClick);
            // 
            // chkBoxApplyToAll
            // 
            resources.ApplyResources(this.chkBoxApplyToAll, "chkBoxApplyToAll");
            this.chkBoxApplyToAll.Name = "chkBoxApplyToAll";
            this.chkBoxApplyToAll.UseVisualStyleBackColor = true;
            // 
            // messageLabel
            // 
            resources.ApplyResources(this.messageLabel, "messageLabel");
            this.messageLabel.Name = "messageLabel";
            // 
            // Chromeleon6SignatureVerificationFailedForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.chkBoxApplyToAll);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSkip);
            this.Controls.Add(this.btnRemoveSignature);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Chromeleon6SignatureVerificationFailedForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
