namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
    partial class SortAndGroupRibbonToolStrip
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SortAndGroupRibbonToolStrip));
            this.toolStripExSortAndGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem4 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonSortByFormula = new System.Windows.Forms.ToolStripButton();
            this.toolStripFormulaTextBoxSortFormula = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox();
            this.toolStripPanelItem3 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonIgnoreCaseComparingText = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRenderLastGroupRowsOnly = new System.Windows.Forms.ToolStripButton();
            this.m_RibbonPanelMergeContainer.SuspendLayout();
            this.toolStripExSortAndGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RibbonPanelMergeContainer
            // 
            this.m_RibbonPanelMergeContainer.Controls.Add(this.toolStripExSortAndGroup);
            resources.ApplyResources(this.m_RibbonPanelMergeContainer, "m_RibbonPanelMergeContainer");
            // 
            // toolStripExSortAndGroup
            // 
            this.toolStripExSortAndGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Top;
            resources.ApplyResources(this.toolStripExSortAndGroup, "toolStripExSortAndGroup");
            this.toolStripExSortAndGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExSortAndGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExSortAndGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableSortByFormula_16x16;
            this.toolStripExSortAndGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem4,
            this.toolStripPanelItem3});
            this.toolStripExSortAndGroup.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.toolStripExSortAndGroup.Name = "toolStripExSortAndGroup";
            this.toolStripExSortAndGroup.LauncherClick += new System.EventHandler(this.toolStripExSortAndGroup_LauncherClick);
            // 
            // toolStripPanelItem4
            // 
            this.toolStripPanelItem4.CausesValidation = false;
            this.toolStripPanelItem4.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSortByFormula,
            this.toolStripFormulaTextBoxSortFormula});
            this.toolStripPanelItem4.Name = "toolStripPanelItem4";
            this.toolStripPanelItem4.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.toolStripPanelItem4.RowCount = 1;
            resources.ApplyResources(this.toolStripPanelItem4, "toolStripPanelItem4");
            this.toolStripPanelItem4.Transparent = true;
            this.toolStripPanelItem4.UseStandardLayout = true;
            // 
            // toolStripButtonSortByFormula
            // 
            this.toolStripButtonSortByFormula.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableSortByFormula_16x16;
            resources.ApplyResources(this.toolStripButtonSortByFormula, "toolStripButtonSortByFormula");
            this.toolStripButtonSortByFormula.Name = "toolStripButtonSortByFormula";
            this.toolStripButtonSortByFormula.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.toolStripButtonSortByFormula.Click += new System.EventHandler(this.toolStripButtonSortByFormula_Click);
            // 
            // toolStripFormulaTextBoxSortFormula
            // 
            this.toolStripFormulaTextBoxSortFormula.BackColor = System.Drawing.Color.Transparent;
            this.toolStripFormulaTextBoxSortFormula.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
            this.toolStripFormulaTextBoxSortFormula.Name = "toolStripFormulaTextBoxSortFormula";
            resources.ApplyResources(this.toolStripFormulaTextBoxSortFormula, "toolStripFormulaTextBoxSortFormula");
            this.toolStripFormulaTextBoxSortFormula.TextColor = System.Drawing.SystemColors.WindowText;
            this.toolStripFormulaTextBoxSortFormula.FormulaChanged += new System.EventHandler(this.toolStripFormulaEditLineSortFormula_FormulaChanged);
            // 
            // toolStripPanelItem3
            // 
            this.toolStripPanelItem3.CausesValidation = false;
            this.toolStripPanelItem3.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonIgnoreCaseComparingText,
            this.toolStripButtonRenderLastGroupRowsOnly});
            this.toolStripPanelItem3.Name = "toolStripPanelItem3";
            this.toolStripPanelItem3.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.toolStripPanelItem3.RowCount = 2;
            resources.ApplyResources(this.toolStripPanelItem3, "toolStripPanelItem3");
            this.toolStripPanelItem3.Transparent = true;
            // 
            // toolStripButtonIgnoreCaseComparingText
            // 
            this.toolStripButtonIgnoreCaseComparingText.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableIgnoreCaseComparingResults_16x16;
            resources.ApplyResources(this.toolStripButtonIgnoreCaseComparingText, "toolStripButtonIgnoreCaseComparingText");
            this.toolStripButtonIgnoreCaseComparingText.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.toolStripButtonIgnoreCaseComparingText.Name = "toolStripButtonIgnoreCaseComparingText";
            this.toolStripButtonIgnoreCaseComparingText.Click += new System.EventHandler(this.toolStripButtonIgnoreCaseComparingText_Click);
            // 
            // toolStripButtonRenderLastGroupRowsOnly
            // 
            this.toolStripButtonRenderLastGroupRowsOnly.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableReportOnlyLastGroupRow_16x16;
            resources.ApplyResources(this.toolStripButtonRenderLastGroupRowsOnly, "toolStripButtonRenderLastGroupRowsOnly");
            this.toolStripButtonRenderLastGroupRowsOnly.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.toolStripButtonRenderLastGroupRowsOnly.Name = "toolStripButtonRenderLastGroupRowsOnly";
            this.toolStripButtonRenderLastGroupRowsOnly.Click += new System.EventHandler(this.toolStripButtonRenderLastGroupRowsOnly_Click);
            // 
            // SortAndGroupRibbonToolStrip
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "SortAndGroupRibbonToolStrip";
            resources.ApplyResources(this, "$this");
            this.m_RibbonPanelMergeContainer.ResumeLayout(false);
            this.m_RibbonPanelMergeContainer.PerformLayout();
            this.toolStripExSortAndGroup.ResumeLayout(false);
            this.toolStripExSortAndGroup.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExSortAndGroup;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem4;
        private System.Windows.Forms.ToolStripButton toolStripButtonSortByFormula;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem3;
        private System.Windows.Forms.ToolStripButton toolStripButtonIgnoreCaseComparingText;
        private System.Windows.Forms.ToolStripButton toolStripButtonRenderLastGroupRowsOnly;
        private UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox toolStripFormulaTextBoxSortFormula;
    }
}
