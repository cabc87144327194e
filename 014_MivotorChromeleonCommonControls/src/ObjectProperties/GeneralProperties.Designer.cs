namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    partial class GeneralProperties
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralProperties));
            this.m_PictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.m_LabelNameValue = new System.Windows.Forms.Label();
            this.m_LabelType = new System.Windows.Forms.Label();
            this.m_LabelTypeValue = new System.Windows.Forms.Label();
            this.m_LabelLocation = new System.Windows.Forms.Label();
            this.m_LabelLocationValue = new System.Windows.Forms.Label();
            this.m_LabelCreated = new System.Windows.Forms.Label();
            this.m_LabelCreatedValue = new System.Windows.Forms.Label();
            this.m_LabelModified = new System.Windows.Forms.Label();
            this.m_LabelModifiedValue = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // m_PictureBoxIcon
            // 
            resources.ApplyResources(this.m_PictureBoxIcon, "m_PictureBoxIcon");
            this.m_PictureBoxIcon.Name = "m_PictureBoxIcon";
            this.m_PictureBoxIcon.TabStop = false;
            // 
            // m_LabelNameValue
            // 
            resources.ApplyResources(this.m_LabelNameValue, "m_LabelNameValue");
            this.m_LabelNameValue.AutoEllipsis = true;
            this.m_LabelNameValue.Name = "m_LabelNameValue";
            // 
            // m_LabelType
            // 
            resources.ApplyResources(this.m_LabelType, "m_LabelType");
            this.m_LabelType.Name = "m_LabelType";
            // 
            // m_LabelTypeValue
            // 
            resources.ApplyResources(this.m_LabelTypeValue, "m_LabelTypeValue");
            this.m_LabelTypeValue.AutoEllipsis = true;
            this.m_LabelTypeValue.Name = "m_LabelTypeValue";
            // 
            // m_LabelLocation
            // 
            resources.ApplyResources(this.m_LabelLocation, "m_LabelLocation");
            this.m_LabelLocation.Name = "m_LabelLocation";
            // 
            // m_LabelLocationValue
            // 
            resources.ApplyResources(this.m_LabelLocationValue, "m_LabelLocationValue");
            this.m_LabelLocationValue.AutoEllipsis = true;
            this.m_LabelLocationValue.Name = "m_LabelLocationValue";
            // 
            // m_LabelCreated
            // 
            resources.ApplyResources(this.m_LabelCreated, "m_LabelCreated");
            this.m_LabelCreated.Name = "m_LabelCreated";
            // 
            // m_LabelCreatedValue
            // 
            resources.ApplyResources(this.m_LabelCreatedValue, "m_LabelCreatedValue");
            this.m_LabelCreatedValue.AutoEllipsis = true;
            this.m_LabelCreatedValue.Name = "m_LabelCreatedValue";
            // 
            // m_LabelModified
            // 
            resources.ApplyResources(this.m_LabelModified, "m_LabelModified");
            this.m_LabelModified.Name = "m_LabelModified";
            // 
            // m_LabelModifiedValue
            // 
            resources.ApplyResources(this.m_LabelModifiedValue, "m_LabelModifiedValue");
            this.m_LabelModifiedValue.AutoEllipsis = true;
            this.m_LabelModifiedValue.Name = "m_LabelModifiedValue";
            // 
            // GeneralProperties
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_LabelModifiedValue);
            this.Controls.Add(this.m_LabelModified);
            this.Controls.Add(this.m_LabelCreatedValue);
            this.Controls.Add(this.m_LabelCreated);
            this.Controls.Add(this.m_LabelLocationValue);
            this.Controls.Add(this.m_LabelLocation);
            this.Controls.Add(this.m_LabelTypeValue);
            this.Controls.Add(this.m_LabelType);
            this.Controls.Add(this.m_LabelNameValue);
            this.Controls.Add(this.m_PictureBoxIcon);
            this.Name = "GeneralProperties";
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox m_PictureBoxIcon;
        private System.Windows.Forms.Label m_LabelNameValue;
        private System.Windows.Forms.Label m_LabelType;
        private System.Windows.Forms.Label m_LabelTypeValue;
        private System.Windows.Forms.Label m_LabelLocation;
        private System.Windows.Forms.Label m_LabelLocationValue;
        private System.Windows.Forms.Label m_LabelCreated;
        private System.Windows.Forms.Label m_LabelCreatedValue;
        private System.Windows.Forms.Label m_LabelModified;
        private System.Windows.Forms.Label m_LabelModifiedValue;
    }
}
