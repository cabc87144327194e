namespace Mivotor.AdminConsole.UserManager.Policies.Global.Security {
    partial class MultiUserLogonPolicyControl {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiUserLogonPolicyControl));
            this.checkBoxLockOtherSessions = new System.Windows.Forms.CheckBox();
            this.checkBoxAllowMultiUserLogon = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxLockOtherSessions
            // 
            resources.ApplyResources(this.checkBoxLockOtherSessions, "checkBoxLockOtherSessions");
            this.checkBoxLockOtherSessions.Name = "checkBoxLockOtherSessions";
            this.checkBoxLockOtherSessions.UseVisualStyleBackColor = true;
            this.checkBoxLockOtherSessions.CheckedChanged += new System.EventHandler(this.checkBoxLockOtherSessions_CheckedChanged);
            // 
            // checkBoxAllowMultiUserLogon
            // 
            resources.ApplyResources(this.checkBoxAllowMultiUserLogon, "checkBoxAllowMultiUserLogon");
            this.checkBoxAllowMultiUserLogon.Name = "checkBoxAllowMultiUserLogon";
            this.checkBoxAllowMultiUserLogon.UseVisualStyleBackColor = true;
            this.checkBoxAllowMultiUserLogon.CheckedChanged += new System.EventHandler(this.checkBoxAllowMultiUserLogon_CheckedChanged);
            // 
            // MultiUserLogonPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxLockOtherSessions);
            this.Controls.Add(this.checkBoxAllowMultiUserLogon);
            this.Name = "MultiUserLogonPolicyControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxLockOtherSessions;
        private System.Windows.Forms.CheckBox checkBoxAllowMultiUserLogon;
    }
}
