namespace Mivotor.AdminConsole.UserManager.Policies.Global.UICustomizations
{
    partial class UICustomizationsPolicyControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UICustomizationsPolicyControl));
            this.m_CheckBoxDisplayQCSample = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_CheckBoxDisplayQCSample
            // 
            resources.ApplyResources(this.m_CheckBoxDisplayQCSample, "m_CheckBoxDisplayQCSample");
            this.m_CheckBoxDisplayQCSample.Name = "m_CheckBoxDisplayQCSample";
            this.m_CheckBoxDisplayQCSample.UseVisualStyleBackColor = true;
            this.m_CheckBoxDisplayQCSample.CheckedChanged += new System.EventHandler(this.OnDisplayQCSample);
            // 
            // UICustomizationsPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_CheckBoxDisplayQCSample);
            this.Name = "UICustomizationsPolicyControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox m_CheckBoxDisplayQCSample;

    }
}
