using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.ComponentTable
{
    partial class CompTableRprtTableSortOptionsDialog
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

        #region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompTableRprtTableSortOptionsDialog));
            this.checkBoxIgnoreCaseComparingTextResults = new System.Windows.Forms.CheckBox();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.formulaTextBoxSortFormula = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.labelTitle = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.BackColor = System.Drawing.Color.Transparent;
            label2.Name = "label2";
            // 
            // checkBoxIgnoreCaseComparingTextResults
            // 
            resources.ApplyResources(this.checkBoxIgnoreCaseComparingTextResults, "checkBoxIgnoreCaseComparingTextResults");
            this.checkBoxIgnoreCaseComparingTextResults.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxIgnoreCaseComparingTextResults.Name = "checkBoxIgnoreCaseComparingTextResults";
            this.checkBoxIgnoreCaseComparingTextResults.UseVisualStyleBackColor = false;
            this.checkBoxIgnoreCaseComparingTextResults.CheckedChanged += new System.EventHandler(this.checkBoxIgnoreCaseComparingTextResults_CheckedChanged);
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.formulaTextBoxSortFormula);
            this.formBackgroundPanel1.Controls.Add(this.labelTitle);
            this.formBackgroundPanel1.Controls.Add(this.checkBoxIgnoreCaseComparingTextResults);
            this.formBackgroundPanel1.Controls.Add(label2);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // formulaTextBoxSortFormula
            // 
            resources.ApplyResources(this.formulaTextBoxSortFormula, "formulaTextBoxSortFormula");
            this.formulaTextBoxSortFormula.BackColor = System.Drawing.Color.Transparent;
            this.formulaTextBoxSortFormula.Name = "formulaTextBoxSortFormula";
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Name = "labelTitle";
            // 
            // CompTableRprtTableSortOptionsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.Name = "CompTableRprtTableSortOptionsDialog";
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private CheckBox checkBoxIgnoreCaseComparingTextResults; 
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox formulaTextBoxSortFormula;
        private Label labelTitle;
    }
}
