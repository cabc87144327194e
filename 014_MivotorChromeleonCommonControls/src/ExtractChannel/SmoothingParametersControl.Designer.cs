namespace Mivotor.Chromeleon.CommonControls.ExtractChannel
{
    partial class SmoothingParametersControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmoothingParametersControl));
            this.m_LabelFilter = new System.Windows.Forms.Label();
            this.m_ComboBoxFilter = new System.Windows.Forms.ComboBox();
            this.m_LabelPoints = new System.Windows.Forms.Label();
            this.m_ComboBoxPoints = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // m_LabelFilter
            // 
            resources.ApplyResources(this.m_LabelFilter, "m_LabelFilter");
            this.m_LabelFilter.Name = "m_LabelFilter";
            // 
            // m_ComboBoxFilter
            // 
            resources.ApplyResources(this.m_ComboBoxFilter, "m_ComboBoxFilter");
            this.m_ComboBoxFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxFilter.Name = "m_ComboBoxFilter";
            this.m_ComboBoxFilter.SelectedIndexChanged += new System.EventHandler(this.OnSelectionChanged);
            // 
            // m_LabelPoints
            // 
            resources.ApplyResources(this.m_LabelPoints, "m_LabelPoints");
            this.m_LabelPoints.Name = "m_LabelPoints";
            // 
            // m_ComboBoxPoints
            // 
            resources.ApplyResources(this.m_ComboBoxPoints, "m_ComboBoxPoints");
            this.m_ComboBoxPoints.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxPoints.Name = "m_ComboBoxPoints";
            this.m_ComboBoxPoints.SelectedIndexChanged += new System.EventHandler(this.OnSelectionChanged);
            // 
            // SmoothingParametersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ComboBoxPoints);
            this.Controls.Add(this.m_LabelPoints);
            this.Controls.Add(this.m_ComboBoxFilter);
            this.Controls.Add(this.m_LabelFilter);
            this.Name = "SmoothingParametersControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label m_LabelFilter;
        private System.Windows.Forms.ComboBox m_ComboBoxFilter;
        private System.Windows.Forms.Label m_LabelPoints;
        private System.Windows.Forms.ComboBox m_ComboBoxPoints;
    }
}
