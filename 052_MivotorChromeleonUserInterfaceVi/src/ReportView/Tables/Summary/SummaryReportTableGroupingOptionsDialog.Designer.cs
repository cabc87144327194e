namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    partial class SummaryReportTableGroupingOptionsDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            this.components = new System.ComponentModel.Container ();
            System.Windows.Forms.Label label2;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (SummaryReportTableGroupingOptionsDialog));
            this.checkBoxIgnoreCaseComparingTextResults = new System.Windows.Forms.CheckBox ();
            this.checkBoxReportOnlyLastRowOfGroup = new System.Windows.Forms.CheckBox ();
            this.radioButtonSortByFormula = new System.Windows.Forms.RadioButton ();
            this.radioButtonSortByInjectionNumber = new System.Windows.Forms.RadioButton ();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel (this.components);
            this.formulaTextBoxSortFormula = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox ();
            this.checkBoxCm6SortOrder = new System.Windows.Forms.CheckBox ();
            this.labelTitle = new System.Windows.Forms.Label ();
            label2 = new System.Windows.Forms.Label ();
            ((System.ComponentModel.ISupportInitialize) (this.formBackgroundPanel1)).BeginInit ();
            this.formBackgroundPanel1.SuspendLayout ();
            this.SuspendLayout ();
            // 
            // label2
            // 
            resources.ApplyResources (label2, "label2");
            label2.BackColor = System.Drawing.Color.Transparent;
            label2.Name = "label2";
            // 
            // checkBoxIgnoreCaseComparingTextResults
            // 
            resources.ApplyResources (this.checkBoxIgnoreCaseComparingTextResults, "checkBoxIgnoreCaseComparingTextResults");
            this.checkBoxIgnoreCaseComparingTextResults.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxIgnoreCaseComparingTextResults.Name = "checkBoxIgnoreCaseComparingTextResults";
            this.checkBoxIgnoreCaseComparingTextResults.UseVisualStyleBackColor = false;
            this.checkBoxIgnoreCaseComparingTextResults.CheckedChanged += new System.EventHandler (this.checkBoxIgnoreCaseComparingTextResults_CheckedChanged);
            // 
            // checkBoxReportOnlyLastRowOfGroup
            // 
            resources.ApplyResources (this.checkBoxReportOnlyLastRowOfGroup, "checkBoxReportOnlyLastRowOfGroup");
            this.checkBoxReportOnlyLastRowOfGroup.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxReportOnlyLastRowOfGroup.Name = "checkBoxReportOnlyLastRowOfGroup";
            this.checkBoxReportOnlyLastRowOfGroup.UseVisualStyleBackColor = false;
            this.checkBoxReportOnlyLastRowOfGroup.CheckedChanged += new System.EventHandler (this.checkBoxReportOnlyLastRowOfGroup_CheckedChanged);
            // 
            // radioButtonSortByFormula
            // 
            resources.ApplyResources (this.radioButtonSortByFormula, "radioButtonSortByFormula");
            this.radioButtonSortByFormula.BackColor = System.Drawing.Color.Transparent;
            this.radioButtonSortByFormula.Name = "radioButtonSortByFormula";
            this.radioButtonSortByFormula.UseVisualStyleBackColor = false;
            this.radioButtonSortByFormula.CheckedChanged += new System.EventHandler (this.radioButtonSortByFormula_CheckedChanged);
            // 
            // radioButtonSortByInjectionNumber
            // 
            resources.ApplyResources (this.radioButtonSortByInjectionNumber, "radioButtonSortByInjectionNumber");
            this.radioButtonSortByInjectionNumber.BackColor = System.Drawing.Color.Transparent;
            this.radioButtonSortByInjectionNumber.Checked = true;
            this.radioButtonSortByInjectionNumber.Name = "radioButtonSortByInjectionNumber";
            this.radioButtonSortByInjectionNumber.TabStop = true;
            this.radioButtonSortByInjectionNumber.UseVisualStyleBackColor = false;
            this.radioButtonSortByInjectionNumber.CheckedChanged += new System.EventHandler (this.radioButtonSortByInjectionNumber_CheckedChanged);
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo (Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb (231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add (this.formulaTextBoxSortFormula);
            this.formBackgroundPanel1.Controls.Add (this.checkBoxCm6SortOrder);
            this.formBackgroundPanel1.Controls.Add (this.labelTitle);
            this.formBackgroundPanel1.Controls.Add (this.checkBoxIgnoreCaseComparingTextResults);
            this.formBackgroundPanel1.Controls.Add (this.checkBoxReportOnlyLastRowOfGroup);
            this.formBackgroundPanel1.Controls.Add (this.radioButtonSortByFormula);
            this.formBackgroundPanel1.Controls.Add (this.radioButtonSortByInjectionNumber);
            this.formBackgroundPanel1.Controls.Add (label2);
            resources.ApplyResources (this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            // 
            // formulaTextBoxSortFormula
            // 
            resources.ApplyResources (this.formulaTextBoxSortFormula, "formulaTextBoxSortFormula");
            this.formulaTextBoxSortFormula.BackColor = System.Drawing.Color.FromArgb (255, 255, 255);
            this.formulaTextBoxSortFormula.MaximumSize = new System.Drawing.Size (1024, 23);
            this.formulaTextBoxSortFormula.MinimumSize = new System.Drawing.Size (30, 23);
            this.formulaTextBoxSortFormula.Name = "formulaTextBoxSortFormula";
            this.formulaTextBoxSortFormula.OpenDialogButtonVisible = true;
            // 
            // checkBoxCm6SortOrder
            // 
            resources.ApplyResources (this.checkBoxCm6SortOrder, "checkBoxCm6SortOrder");
            this.checkBoxCm6SortOrder.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxCm6SortOrder.Name = "checkBoxCm6SortOrder";
            this.checkBoxCm6SortOrder.UseVisualStyleBackColor = false;
            this.checkBoxCm6SortOrder.CheckedChanged += new System.EventHandler (this.checkBoxCm6SortOrder_CheckedChanged);
            // 
            // labelTitle
            // 
            resources.ApplyResources (this.labelTitle, "labelTitle");
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Name = "labelTitle";
            // 
            // SummaryReportTableGroupingOptionsDialog
            // 
            resources.ApplyResources (this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add (this.formBackgroundPanel1);
            this.Name = "SummaryReportTableGroupingOptionsDialog";
            ((System.ComponentModel.ISupportInitialize) (this.formBackgroundPanel1)).EndInit ();
            this.formBackgroundPanel1.ResumeLayout (false);
            this.formBackgroundPanel1.PerformLayout ();
            this.ResumeLayout (false);
        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxIgnoreCaseComparingTextResults;
        private System.Windows.Forms.CheckBox checkBoxReportOnlyLastRowOfGroup;
        private System.Windows.Forms.RadioButton radioButtonSortByFormula;
        private System.Windows.Forms.RadioButton radioButtonSortByInjectionNumber;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.CheckBox checkBoxCm6SortOrder;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox formulaTextBoxSortFormula;
    }
}
