namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    partial class SignatureProperties
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignatureProperties));
            this.m_SignatureStatesControl = new Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureStatesControl();
            this.SuspendLayout();
            // 
            // m_SignatureStatesControl
            // 
            resources.ApplyResources(this.m_SignatureStatesControl, "m_SignatureStatesControl");
            this.m_SignatureStatesControl.BackColor = System.Drawing.Color.Transparent;
            this.m_SignatureStatesControl.Name = "m_SignatureStatesControl";
            // 
            // SignatureProperties
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_SignatureStatesControl);
            this.Name = "SignatureProperties";
            this.ResumeLayout(false);
        }

        private Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureStatesControl m_SignatureStatesControl;
    }
}
