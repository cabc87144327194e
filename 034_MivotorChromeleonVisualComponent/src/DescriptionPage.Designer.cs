namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    partial class DescriptionPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label m_LabelDescription;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DescriptionPage));
            this.m_LabelDescription = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_LabelDescription
            // 
            this.m_LabelDescription.AutoEllipsis = true;
            this.m_LabelDescription.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_LabelDescription, "m_LabelDescription");
            this.m_LabelDescription.Name = "m_LabelDescription";
            this.m_LabelDescription.UseMnemonic = false;
            // 
            // DescriptionPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_LabelDescription);
            this.Name = "DescriptionPage";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
