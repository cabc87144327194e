namespace Mivotor.AdminConsole.UserManager.Policies.Global.Security {
    partial class InjectionLockingPolicyControl {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InjectionLockingPolicyControl));
            this.checkBoxEnableInjectionLocking = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxEnableInjectionLocking
            // 
            resources.ApplyResources(this.checkBoxEnableInjectionLocking, "checkBoxEnableInjectionLocking");
            this.checkBoxEnableInjectionLocking.Name = "checkBoxEnableInjectionLocking";
            this.checkBoxEnableInjectionLocking.UseVisualStyleBackColor = true;
            this.checkBoxEnableInjectionLocking.CheckedChanged += new System.EventHandler(this.checkBoxEnableInjectionLocking_CheckedChanged);
            // 
            // InjectionLockingPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxEnableInjectionLocking);
            this.Name = "InjectionLockingPolicyInfoControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.CheckBox checkBoxEnableInjectionLocking;
    }
}
