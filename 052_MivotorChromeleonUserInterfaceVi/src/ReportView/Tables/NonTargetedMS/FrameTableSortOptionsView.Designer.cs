namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    partial class FrameTableSortOptionsView
    {
        #region Component Designer generated code

        /// <summary>
        ///   Required method for Designer support - do not modify
        ///   the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrameTableSortOptionsView));
            this.m_CheckBoxSortByFormula = new System.Windows.Forms.CheckBox();
            this.m_TextBoxSortFormula = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_LabelTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_CheckBoxSortByFormula
            // 
            resources.ApplyResources(this.m_CheckBoxSortByFormula, "m_CheckBoxSortByFormula");
            this.m_CheckBoxSortByFormula.Name = "m_CheckBoxSortByFormula";
            this.m_CheckBoxSortByFormula.UseVisualStyleBackColor = true;
            this.m_CheckBoxSortByFormula.CheckedChanged += new System.EventHandler(this.OnSortByFormulaChanged);
            // 
            // m_TextBoxSortFormula
            // 
            resources.ApplyResources(this.m_TextBoxSortFormula, "m_TextBoxSortFormula");
            this.m_TextBoxSortFormula.BackColor = System.Drawing.Color.Transparent;
            this.m_TextBoxSortFormula.Name = "m_TextBoxSortFormula";
            this.m_TextBoxSortFormula.OpenDialogButtonVisible = true;
            // 
            // m_LabelTitle
            // 
            resources.ApplyResources(this.m_LabelTitle, "m_LabelTitle");
            this.m_LabelTitle.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelTitle.Name = "m_LabelTitle";
            // 
            // FrameTableSortOptionsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_CheckBoxSortByFormula);
            this.Controls.Add(this.m_TextBoxSortFormula);
            this.Controls.Add(this.m_LabelTitle);
            this.Name = "FrameTableSortOptionsView";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
