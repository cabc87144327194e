namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    partial class CustomVariableParameterEditorControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomVariableParameterEditorControl));
            this.label1 = new System.Windows.Forms.Label();
            this.m_CustomVariablesListBox = new CustomVariablesListBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_CustomVariablesListBox
            // 
            resources.ApplyResources(this.m_CustomVariablesListBox, "m_CustomVaraiblesListBox");
            this.m_CustomVariablesListBox.Name = "m_CustomVaraiblesListBox";
            this.m_CustomVariablesListBox.SelectedItem = null;
            this.m_CustomVariablesListBox.SelectedItemChanged += new System.EventHandler(this.m_CustomVariablesListBox_SelectedItemChanged);
            // 
            // CustomVariableParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_CustomVariablesListBox);
            this.Name = "CustomVariableParameterEditorControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private CustomVariablesListBox m_CustomVariablesListBox;
        private System.Windows.Forms.Label label1;
    }
}
