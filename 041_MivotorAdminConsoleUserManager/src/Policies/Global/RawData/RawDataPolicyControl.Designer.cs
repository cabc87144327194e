namespace Mivotor.AdminConsole.UserManager.Policies.Global.RawData
{
    partial class RawDataPolicyControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RawDataPolicyControl));
            this.checkBoxEnableRawDataVerification = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxEnableRawDataVerification
            // 
            resources.ApplyResources(this.checkBoxEnableRawDataVerification, "checkBoxEnableRawDataVerification");
            this.checkBoxEnableRawDataVerification.Name = "checkBoxEnableRawDataVerification";
            this.checkBoxEnableRawDataVerification.UseVisualStyleBackColor = true;
            this.checkBoxEnableRawDataVerification.CheckedChanged += new System.EventHandler(this.checkBoxEnableRawDataVerification_CheckedChanged);
            // 
            // RawDataPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxEnableRawDataVerification);
            this.Name = "RawDataPolicyControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.CheckBox checkBoxEnableRawDataVerification;

    }
}
