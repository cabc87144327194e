namespace Mivotor.AdminConsole.UserManager.Policies.Global.Data
{
    partial class RemoteDataVaultsPolicyControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoteDataVaultsPolicyControl));
            this.checkBoxShowRemoteLocalDataVaults = new System.Windows.Forms.CheckBox();
            this.labelNotSupported = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // checkBoxShowRemoteLocalDataVaults
            // 
            resources.ApplyResources(this.checkBoxShowRemoteLocalDataVaults, "checkBoxShowRemoteLocalDataVaults");
            this.checkBoxShowRemoteLocalDataVaults.Name = "checkBoxShowRemoteLocalDataVaults";
            this.checkBoxShowRemoteLocalDataVaults.UseVisualStyleBackColor = true;
            this.checkBoxShowRemoteLocalDataVaults.CheckedChanged += new System.EventHandler(this.checkBoxShowRemoteLocalDataVaults_CheckedChanged);
            // 
            // labelNotSupported
            // 
            resources.ApplyResources(this.labelNotSupported, "labelNotSupported");
            this.labelNotSupported.BackColor = System.Drawing.SystemColors.Info;
            this.labelNotSupported.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelNotSupported.ForeColor = System.Drawing.SystemColors.InfoText;
            this.labelNotSupported.Name = "labelNotSupported";
            // 
            // RemoteDataVaultsPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelNotSupported);
            this.Controls.Add(this.checkBoxShowRemoteLocalDataVaults);
            this.Name = "RemoteDataVaultsPolicyControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxShowRemoteLocalDataVaults;
        private System.Windows.Forms.Label labelNotSupported;

    }
}
