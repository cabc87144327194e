namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    partial class CustomVariablesListBox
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomVariablesListBox));
            this.m_ListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // m_ListBox
            // 
            resources.ApplyResources(this.m_ListBox, "m_ListBox");
            this.m_ListBox.FormattingEnabled = true;
            this.m_ListBox.Name = "m_ListBox";
            this.m_ListBox.Sorted = true;
            this.m_ListBox.SelectedIndexChanged += new System.EventHandler(this.m_ListBox_SelectedIndexChanged);
            // 
            // CustomVariablesListBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ListBox);
            this.Name = "CustomVariablesListBox";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListBox m_ListBox;
    }
}
