namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    partial class FrameTableFilterPropertiesView
    {
        #region Base Class Overrides
        #region Component Designer generated code
        #region Initialization and cleanup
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

        #endregion

        #region Control member fields
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label m_LabelTitle;

        private FrameTableFilterView m_FrameTableFilterView;

        #endregion

        #region Designer InitializeComponent
        #pragma warning disable 1591

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrameTableFilterPropertiesView));
            this.m_LabelTitle = new System.Windows.Forms.Label();
            this.m_FrameTableFilterView = new FrameTableFilterView();
            this.SuspendLayout();
            // 
            // m_LabelTitle
            // 
            resources.ApplyResources(this.m_LabelTitle, "m_LabelTitle");
            this.m_LabelTitle.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelTitle.Name = "m_LabelTitle";
            // 
            // m_FrameTableFilterView
            // 
            resources.ApplyResources(this.m_FrameTableFilterView, "m_FrameTableFilterView");
            this.m_FrameTableFilterView.Name = "m_FrameTableFilterView";
            // 
            // FrameTableFilterPropertiesView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_FrameTableFilterView);
            this.Controls.Add(this.m_LabelTitle);
            this.Name = "FrameTableFilterPropertiesView";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #pragma warning restore 1591
        #endregion
        #endregion
        #endregion
    }
}
