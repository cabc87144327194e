namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Signature {
    partial class SignatureFlagsPolicyControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignatureFlagsPolicyControl));
            this.checkBoxUndoPassword = new System.Windows.Forms.CheckBox();
            this.checkBoxReviewerApprover = new System.Windows.Forms.CheckBox();
            this.checkBoxSubmitterApprover = new System.Windows.Forms.CheckBox();
            this.checkBoxSubmitterReviewer = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxUndoPassword
            // 
            resources.ApplyResources(this.checkBoxUndoPassword, "checkBoxUndoPassword");
            this.checkBoxUndoPassword.Name = "checkBoxUndoPassword";
            this.checkBoxUndoPassword.UseVisualStyleBackColor = true;
            this.checkBoxUndoPassword.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxReviewerApprover
            // 
            resources.ApplyResources(this.checkBoxReviewerApprover, "checkBoxReviewerApprover");
            this.checkBoxReviewerApprover.Name = "checkBoxReviewerApprover";
            this.checkBoxReviewerApprover.UseVisualStyleBackColor = true;
            this.checkBoxReviewerApprover.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxSubmitterApprover
            // 
            resources.ApplyResources(this.checkBoxSubmitterApprover, "checkBoxSubmitterApprover");
            this.checkBoxSubmitterApprover.Name = "checkBoxSubmitterApprover";
            this.checkBoxSubmitterApprover.UseVisualStyleBackColor = true;
            this.checkBoxSubmitterApprover.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // checkBoxSubmitterReviewer
            // 
            resources.ApplyResources(this.checkBoxSubmitterReviewer, "checkBoxSubmitterReviewer");
            this.checkBoxSubmitterReviewer.Name = "checkBoxSubmitterReviewer";
            this.checkBoxSubmitterReviewer.UseVisualStyleBackColor = true;
            this.checkBoxSubmitterReviewer.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxUndoPassword);
            this.Controls.Add(this.checkBoxReviewerApprover);
            this.Controls.Add(this.checkBoxSubmitterApprover);
            this.Controls.Add(this.checkBoxSubmitterReviewer);
            this.Name = "SignatureFlagsPolicyControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxUndoPassword;
        private System.Windows.Forms.CheckBox checkBoxReviewerApprover;
        private System.Windows.Forms.CheckBox checkBoxSubmitterApprover;
        private System.Windows.Forms.CheckBox checkBoxSubmitterReviewer;
    }
}
