namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.DataAuditTrail
{
    partial class TableRibbon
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableRibbon));
            this.ribbonPanelMergeContainer1 = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.toolStripExObject = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonCurrentSequence = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCurrentInjection = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCurrentChromatogram = new System.Windows.Forms.ToolStripButton();
            this.toolStripPanelItem6 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonCurrentProcessingMethod = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCurrentInstrumentMethod = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCurrentReportTemplate = new System.Windows.Forms.ToolStripButton();
            this.toolStripExSort = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem3 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripLabelSortSecond = new System.Windows.Forms.ToolStripLabel();
            this.toolStripPanelItem2 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonSortByTimeAscending = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSortByTimeDescending = new System.Windows.Forms.ToolStripButton();
            this.toolStripExColumn = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem4 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonInsertColumn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonAppendColumn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDeleteColumn = new System.Windows.Forms.ToolStripButton();
            this.toolStripExColumnProperties = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem5 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripLabelFormula = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabelHeader = new System.Windows.Forms.ToolStripLabel();
            this.toolStripFormulaTextBoxFormula = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox();
            this.toolStripFormulaTextBoxHeader = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox();
            this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
            this.ribbonPanelMergeContainer1.SuspendLayout();
            this.toolStripExObject.SuspendLayout();
            this.toolStripExSort.SuspendLayout();
            this.toolStripExColumn.SuspendLayout();
            this.toolStripExColumnProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainer1
            // 
            resources.ApplyResources(this.ribbonPanelMergeContainer1, "ribbonPanelMergeContainer1");
            this.ribbonPanelMergeContainer1.Controls.Add(this.toolStripExObject);
            this.ribbonPanelMergeContainer1.Controls.Add(this.toolStripExSort);
            this.ribbonPanelMergeContainer1.Controls.Add(this.toolStripExColumn);
            this.ribbonPanelMergeContainer1.Controls.Add(this.toolStripExColumnProperties);
            this.ribbonPanelMergeContainer1.Name = "ribbonPanelMergeContainer1";
            this.ribbonPanelMergeContainer1.ScrollPosition = 0;
            // 
            // toolStripExObject
            // 
            this.toolStripExObject.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExObject, "toolStripExObject");
            this.toolStripExObject.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExObject.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExObject.Image = null;
            this.toolStripExObject.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem1,
            this.toolStripPanelItem6});
            this.toolStripExObject.Name = "toolStripExObject";
            this.toolStripExObject.ShowItemToolTips = true;
            this.toolStripExObject.LauncherClick += new System.EventHandler(this.toolStripExObject_LauncherClick);
            // 
            // toolStripPanelItem1
            // 
            this.toolStripPanelItem1.CausesValidation = false;
            this.toolStripPanelItem1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonCurrentSequence,
            this.toolStripButtonCurrentInjection,
            this.toolStripButtonCurrentChromatogram});
            this.toolStripPanelItem1.Name = "toolStripPanelItem1";
            this.toolStripPanelItem1.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem1, "toolStripPanelItem1");
            this.toolStripPanelItem1.Transparent = true;
            // 
            // toolStripButtonCurrentSequence
            // 
            this.toolStripButtonCurrentSequence.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Sequence_16x16;
            resources.ApplyResources(this.toolStripButtonCurrentSequence, "toolStripButtonCurrentSequence");
            this.toolStripButtonCurrentSequence.Name = "toolStripButtonCurrentSequence";
            this.toolStripButtonCurrentSequence.Click += new System.EventHandler(this.toolStripButtonCurrentSequence_Click);
            // 
            // toolStripButtonCurrentInjection
            // 
            this.toolStripButtonCurrentInjection.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Injection_32x32;
            resources.ApplyResources(this.toolStripButtonCurrentInjection, "toolStripButtonCurrentInjection");
            this.toolStripButtonCurrentInjection.Name = "toolStripButtonCurrentInjection";
            this.toolStripButtonCurrentInjection.Click += new System.EventHandler(this.toolStripButtonCurrentInjection_Click);
            // 
            // toolStripButtonCurrentChromatogram
            // 
            this.toolStripButtonCurrentChromatogram.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Chromatogram_16x16;
            resources.ApplyResources(this.toolStripButtonCurrentChromatogram, "toolStripButtonCurrentChromatogram");
            this.toolStripButtonCurrentChromatogram.Name = "toolStripButtonCurrentChromatogram";
            this.toolStripButtonCurrentChromatogram.Click += new System.EventHandler(this.toolStripButtonCurrentChromatogram_Click);
            // 
            // toolStripPanelItem6
            // 
            this.toolStripPanelItem6.CausesValidation = false;
            this.toolStripPanelItem6.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem6.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonCurrentProcessingMethod,
            this.toolStripButtonCurrentInstrumentMethod,
            this.toolStripButtonCurrentReportTemplate});
            this.toolStripPanelItem6.Name = "toolStripPanelItem6";
            this.toolStripPanelItem6.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem6, "toolStripPanelItem6");
            this.toolStripPanelItem6.Transparent = true;
            // 
            // toolStripButtonCurrentProcessingMethod
            // 
            this.toolStripButtonCurrentProcessingMethod.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ProcessingMethod_16x16;
            resources.ApplyResources(this.toolStripButtonCurrentProcessingMethod, "toolStripButtonCurrentProcessingMethod");
            this.toolStripButtonCurrentProcessingMethod.Name = "toolStripButtonCurrentProcessingMethod";
            this.toolStripButtonCurrentProcessingMethod.Click += new System.EventHandler(this.toolStripButtonCurrentProcessingMethod_Click);
            // 
            // toolStripButtonCurrentInstrumentMethod
            // 
            this.toolStripButtonCurrentInstrumentMethod.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InstrumentMethod_16x16;
            resources.ApplyResources(this.toolStripButtonCurrentInstrumentMethod, "toolStripButtonCurrentInstrumentMethod");
            this.toolStripButtonCurrentInstrumentMethod.Name = "toolStripButtonCurrentInstrumentMethod";
            this.toolStripButtonCurrentInstrumentMethod.Click += new System.EventHandler(this.toolStripButtonCurrentInstrumentMethod_Click);
            // 
            // toolStripButtonCurrentReportTemplate
            // 
            this.toolStripButtonCurrentReportTemplate.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ReportDefinition_16x16;
            resources.ApplyResources(this.toolStripButtonCurrentReportTemplate, "toolStripButtonCurrentReportTemplate");
            this.toolStripButtonCurrentReportTemplate.Name = "toolStripButtonCurrentReportTemplate";
            this.toolStripButtonCurrentReportTemplate.Click += new System.EventHandler(this.toolStripButtonCurrentReportTemplate_Click);
            // 
            // toolStripExSort
            // 
            this.toolStripExSort.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExSort, "toolStripExSort");
            this.toolStripExSort.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExSort.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExSort.Image = null;
            this.toolStripExSort.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem3,
            this.toolStripPanelItem2});
            this.toolStripExSort.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.toolStripExSort.Name = "toolStripExSort";
            this.toolStripExSort.ShowItemToolTips = true;
            this.toolStripExSort.LauncherClick += new System.EventHandler(this.toolStripExSort_LauncherClick);
            // 
            // toolStripPanelItem3
            // 
            this.toolStripPanelItem3.CausesValidation = false;
            this.toolStripPanelItem3.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelSortSecond});
            this.toolStripPanelItem3.Name = "toolStripPanelItem3";
            this.toolStripPanelItem3.Padding = new System.Windows.Forms.Padding(2, 6, 2, 2);
            this.toolStripPanelItem3.RowCount = 2;
            resources.ApplyResources(this.toolStripPanelItem3, "toolStripPanelItem3");
            this.toolStripPanelItem3.Transparent = true;
            // 
            // toolStripLabelSortSecond
            // 
            this.toolStripLabelSortSecond.Margin = new System.Windows.Forms.Padding(0, 5, 0, 2);
            this.toolStripLabelSortSecond.Name = "toolStripLabelSortSecond";
            resources.ApplyResources(this.toolStripLabelSortSecond, "toolStripLabelSortSecond");
            // 
            // toolStripPanelItem2
            // 
            this.toolStripPanelItem2.CausesValidation = false;
            this.toolStripPanelItem2.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSortByTimeAscending,
            this.toolStripButtonSortByTimeDescending});
            this.toolStripPanelItem2.Name = "toolStripPanelItem2";
            this.toolStripPanelItem2.RowCount = 1;
            this.toolStripPanelItem2.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem2, "toolStripPanelItem2");
            this.toolStripPanelItem2.Transparent = true;
            // 
            // toolStripButtonSortByTimeAscending
            // 
            this.toolStripButtonSortByTimeAscending.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSortByTimeAscending.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.SortDown_16x16;
            resources.ApplyResources(this.toolStripButtonSortByTimeAscending, "toolStripButtonSortByTimeAscending");
            this.toolStripButtonSortByTimeAscending.Name = "toolStripButtonSortByTimeAscending";
            this.toolStripButtonSortByTimeAscending.Click += new System.EventHandler(this.toolStripButtonSortByTimeAscending_Click);
            // 
            // toolStripButtonSortByTimeDescending
            // 
            this.toolStripButtonSortByTimeDescending.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonSortByTimeDescending.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.SortUp_16x16;
            resources.ApplyResources(this.toolStripButtonSortByTimeDescending, "toolStripButtonSortByTimeDescending");
            this.toolStripButtonSortByTimeDescending.Name = "toolStripButtonSortByTimeDescending";
            this.toolStripButtonSortByTimeDescending.Click += new System.EventHandler(this.toolStripButtonSortByTimeDescending_Click);
            // 
            // toolStripExColumn
            // 
            this.toolStripExColumn.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExColumn, "toolStripExColumn");
            this.toolStripExColumn.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExColumn.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExColumn.Image = null;
            this.toolStripExColumn.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem4});
            this.toolStripExColumn.Name = "toolStripExColumn";
            this.toolStripExColumn.ShowItemToolTips = true;
            this.toolStripExColumn.ShowLauncher = false;
            this.toolStripExColumn.LauncherClick += new System.EventHandler(this.toolStripExColumn_LauncherClick);
            // 
            // toolStripPanelItem4
            // 
            this.toolStripPanelItem4.CausesValidation = false;
            this.toolStripPanelItem4.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonInsertColumn,
            this.toolStripButtonAppendColumn,
            this.toolStripButtonDeleteColumn});
            this.toolStripPanelItem4.Name = "toolStripPanelItem4";
            this.toolStripPanelItem4.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem4, "toolStripPanelItem4");
            this.toolStripPanelItem4.Transparent = true;
            // 
            // toolStripButtonInsertColumn
            // 
            this.toolStripButtonInsertColumn.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InsertColumn_16x16;
            resources.ApplyResources(this.toolStripButtonInsertColumn, "toolStripButtonInsertColumn");
            this.toolStripButtonInsertColumn.Name = "toolStripButtonInsertColumn";
            this.toolStripButtonInsertColumn.Click += new System.EventHandler(this.toolStripButtonInsertColumn_Click);
            // 
            // toolStripButtonAppendColumn
            // 
            this.toolStripButtonAppendColumn.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AddColumn_16x16;
            resources.ApplyResources(this.toolStripButtonAppendColumn, "toolStripButtonAppendColumn");
            this.toolStripButtonAppendColumn.Name = "toolStripButtonAppendColumn";
            this.toolStripButtonAppendColumn.Click += new System.EventHandler(this.toolStripButtonAppendColumn_Click);
            // 
            // toolStripButtonDeleteColumn
            // 
            this.toolStripButtonDeleteColumn.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.DeleteColumn_16x16;
            resources.ApplyResources(this.toolStripButtonDeleteColumn, "toolStripButtonDeleteColumn");
            this.toolStripButtonDeleteColumn.Name = "toolStripButtonDeleteColumn";
            this.toolStripButtonDeleteColumn.Click += new System.EventHandler(this.toolStripButtonDeleteColumn_Click);
            // 
            // toolStripExColumnProperties
            // 
            this.toolStripExColumnProperties.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExColumnProperties, "toolStripExColumnProperties");
            this.toolStripExColumnProperties.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExColumnProperties.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExColumnProperties.Image = null;
            this.toolStripExColumnProperties.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem5});
            this.toolStripExColumnProperties.Name = "toolStripExColumnProperties";
            this.toolStripExColumnProperties.ShowItemToolTips = true;
            this.toolStripExColumnProperties.LauncherClick += new System.EventHandler(this.toolStripExColumnProperties_LauncherClick);
            // 
            // toolStripPanelItem5
            // 
            this.toolStripPanelItem5.CausesValidation = false;
            this.toolStripPanelItem5.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem5.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelFormula,
            this.toolStripLabelHeader,
            this.toolStripFormulaTextBoxFormula,
            this.toolStripFormulaTextBoxHeader});
            this.toolStripPanelItem5.Name = "toolStripPanelItem5";
            this.toolStripPanelItem5.RowCount = 2;
            this.toolStripPanelItem5.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem5, "toolStripPanelItem5");
            this.toolStripPanelItem5.Transparent = true;
            // 
            // toolStripLabelFormula
            // 
            this.toolStripLabelFormula.Margin = new System.Windows.Forms.Padding(0, 8, 0, 2);
            this.toolStripLabelFormula.Name = "toolStripLabelFormula";
            resources.ApplyResources(this.toolStripLabelFormula, "toolStripLabelFormula");
            // 
            // toolStripLabelHeader
            // 
            this.toolStripLabelHeader.Margin = new System.Windows.Forms.Padding(0, 5, 0, 2);
            this.toolStripLabelHeader.Name = "toolStripLabelHeader";
            resources.ApplyResources(this.toolStripLabelHeader, "toolStripLabelHeader");
            // 
            // toolStripFormulaTextBoxFormula
            // 
            this.toolStripFormulaTextBoxFormula.BackColor = System.Drawing.Color.Transparent;
            this.toolStripFormulaTextBoxFormula.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.toolStripFormulaTextBoxFormula.Name = "toolStripFormulaTextBoxFormula";
            this.toolStripFormulaTextBoxFormula.OpenDialogButtonVisible = true;
            resources.ApplyResources(this.toolStripFormulaTextBoxFormula, "toolStripFormulaTextBoxFormula");
            this.toolStripFormulaTextBoxFormula.TextColor = System.Drawing.SystemColors.WindowText;
            // 
            // toolStripFormulaTextBoxHeader
            // 
            this.toolStripFormulaTextBoxHeader.BackColor = System.Drawing.Color.Transparent;
            this.toolStripFormulaTextBoxHeader.Margin = new System.Windows.Forms.Padding(3);
            this.toolStripFormulaTextBoxHeader.Name = "toolStripFormulaTextBoxHeader";
            this.toolStripFormulaTextBoxHeader.OpenDialogButtonVisible = true;
            resources.ApplyResources(this.toolStripFormulaTextBoxHeader, "toolStripFormulaTextBoxHeader");
            this.toolStripFormulaTextBoxHeader.TextColor = System.Drawing.SystemColors.WindowText;
            // 
            // parentBarItem1
            // 
            this.parentBarItem1.MetroColor = System.Drawing.Color.LightSkyBlue;
            this.parentBarItem1.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.parentBarItem1.ShowToolTipInPopUp = false;
            this.parentBarItem1.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // TableRibbon
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainer1);
            this.Name = "TableRibbon";
            this.ribbonPanelMergeContainer1.ResumeLayout(false);
            this.ribbonPanelMergeContainer1.PerformLayout();
            this.toolStripExObject.ResumeLayout(false);
            this.toolStripExObject.PerformLayout();
            this.toolStripExSort.ResumeLayout(false);
            this.toolStripExSort.PerformLayout();
            this.toolStripExColumn.ResumeLayout(false);
            this.toolStripExColumn.PerformLayout();
            this.toolStripExColumnProperties.ResumeLayout(false);
            this.toolStripExColumnProperties.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer1;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExObject;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem1;
        private System.Windows.Forms.ToolStripButton toolStripButtonCurrentSequence;
        private System.Windows.Forms.ToolStripButton toolStripButtonCurrentInjection;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExSort;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem3;
        private System.Windows.Forms.ToolStripLabel toolStripLabelSortSecond;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExColumn;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem4;
        private System.Windows.Forms.ToolStripButton toolStripButtonInsertColumn;
        private System.Windows.Forms.ToolStripButton toolStripButtonAppendColumn;
        private System.Windows.Forms.ToolStripButton toolStripButtonDeleteColumn;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExColumnProperties;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem5;
        private System.Windows.Forms.ToolStripLabel toolStripLabelFormula;
        private System.Windows.Forms.ToolStripLabel toolStripLabelHeader;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox toolStripFormulaTextBoxFormula;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox toolStripFormulaTextBoxHeader;
        private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItem1;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem2;
        private System.Windows.Forms.ToolStripButton toolStripButtonSortByTimeAscending;
        private System.Windows.Forms.ToolStripButton toolStripButtonSortByTimeDescending;
        private System.Windows.Forms.ToolStripButton toolStripButtonCurrentChromatogram;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem6;
        private System.Windows.Forms.ToolStripButton toolStripButtonCurrentProcessingMethod;
        private System.Windows.Forms.ToolStripButton toolStripButtonCurrentInstrumentMethod;
        private System.Windows.Forms.ToolStripButton toolStripButtonCurrentReportTemplate;
    }
}
