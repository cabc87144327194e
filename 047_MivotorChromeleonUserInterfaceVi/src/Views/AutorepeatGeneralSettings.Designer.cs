namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    partial class AutorepeatGeneralSettings
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label labelInsertNewLines;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt numericUpDownNumberOfNewLines;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvInsertNewLines;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvInsertPageBreak;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvChannels;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvInjections;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvComponents;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvPeaks;
        private Mivotor.Common.Controls.SeparatorLine separatorLine;
        private Mivotor.Common.Controls.SeparatorLine separatorLine1;
        private System.Windows.Forms.Label labelItemsPerGroup;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt numericUpDownItemsPerGroup;
        private CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox sortFormulaTextBox;
        private System.Windows.Forms.Label labelSortBy;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvGrouping;
        private System.Windows.Forms.Panel panelSortingGrouping;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvNone;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvCombineWithChannelRepeating;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelGroupItemType;
        private AutorepeatInfoBox autorepeatInfoBox;
        private System.Windows.Forms.Button buttonFormulaEditor;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvAvoidSplitTables;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutorepeatGeneralSettings));
            this.labelInsertNewLines = new System.Windows.Forms.Label();
            this.numericUpDownNumberOfNewLines = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.checkBoxAdvInsertNewLines = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.checkBoxAdvInsertPageBreak = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.radioButtonAdvChannels = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonAdvInjections = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonAdvComponents = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.radioButtonAdvPeaks = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.separatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
            this.panelSortingGrouping = new System.Windows.Forms.Panel();
            this.buttonFormulaEditor = new System.Windows.Forms.Button();
            this.labelGroupItemType = new System.Windows.Forms.Label();
            this.sortFormulaTextBox = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.labelItemsPerGroup = new System.Windows.Forms.Label();
            this.numericUpDownItemsPerGroup = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.labelSortBy = new System.Windows.Forms.Label();
            this.checkBoxAdvGrouping = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.radioButtonAdvNone = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.checkBoxAdvCombineWithChannelRepeating = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.labelTitle = new System.Windows.Forms.Label();
            this.checkBoxAdvAvoidSplitTables = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.autorepeatInfoBox = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatInfoBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumberOfNewLines)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvInsertNewLines)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvInsertPageBreak)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvChannels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvInjections)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvComponents)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvPeaks)).BeginInit();
            this.panelSortingGrouping.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownItemsPerGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvGrouping)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvNone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvCombineWithChannelRepeating)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvAvoidSplitTables)).BeginInit();
            this.SuspendLayout();
            // 
            // labelInsertNewLines
            // 
            resources.ApplyResources(this.labelInsertNewLines, "labelInsertNewLines");
            this.labelInsertNewLines.Name = "labelInsertNewLines";
            // 
            // numericUpDownNumberOfNewLines
            // 
            this.numericUpDownNumberOfNewLines.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.numericUpDownNumberOfNewLines.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.numericUpDownNumberOfNewLines.ColorScheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            resources.ApplyResources(this.numericUpDownNumberOfNewLines, "numericUpDownNumberOfNewLines");
            this.numericUpDownNumberOfNewLines.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.numericUpDownNumberOfNewLines.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownNumberOfNewLines.Name = "numericUpDownNumberOfNewLines";
            this.numericUpDownNumberOfNewLines.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownNumberOfNewLines.VisualStyle = (Syncfusion.Windows.Forms.VisualStyle)4;
            this.numericUpDownNumberOfNewLines.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // checkBoxAdvInsertNewLines
            // 
            this.checkBoxAdvInsertNewLines.AutoHeight = true;
            resources.ApplyResources(this.checkBoxAdvInsertNewLines, "checkBoxAdvInsertNewLines");
            this.checkBoxAdvInsertNewLines.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxAdvInsertNewLines.Name = "checkBoxAdvInsertNewLines";
            this.checkBoxAdvInsertNewLines.Office2007ColorScheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            this.checkBoxAdvInsertNewLines.Style = (Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle)1;
            this.checkBoxAdvInsertNewLines.ThemesEnabled = false;
            this.checkBoxAdvInsertNewLines.CheckStateChanged += new System.EventHandler(this.OnCheckStateChanged);
            // 
            // checkBoxAdvInsertPageBreak
            // 
            resources.ApplyResources(this.checkBoxAdvInsertPageBreak, "checkBoxAdvInsertPageBreak");
            this.checkBoxAdvInsertPageBreak.AutoHeight = true;
            this.checkBoxAdvInsertPageBreak.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxAdvInsertPageBreak.Name = "checkBoxAdvInsertPageBreak";
            this.checkBoxAdvInsertPageBreak.Office2007ColorScheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            this.checkBoxAdvInsertPageBreak.Style = (Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle)1;
            this.checkBoxAdvInsertPageBreak.ThemesEnabled = false;
            this.checkBoxAdvInsertPageBreak.CheckStateChanged += new System.EventHandler(this.OnCheckStateChanged);
            // 
            // radioButtonAdvChannels
            // 
            resources.ApplyResources(this.radioButtonAdvChannels, "radioButtonAdvChannels");
            this.radioButtonAdvChannels.AutoHeight = true;
            this.radioButtonAdvChannels.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonAdvChannels.Name = "radioButtonAdvChannels";
            this.radioButtonAdvChannels.Style = (Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle)1;
            this.radioButtonAdvChannels.ThemesEnabled = false;
            this.radioButtonAdvChannels.CheckChanged += new System.EventHandler(this.OnRadioButtonCheckChanged);
            // 
            // radioButtonAdvInjections
            // 
            resources.ApplyResources(this.radioButtonAdvInjections, "radioButtonAdvInjections");
            this.radioButtonAdvInjections.AutoHeight = true;
            this.radioButtonAdvInjections.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonAdvInjections.Name = "radioButtonAdvInjections";
            this.radioButtonAdvInjections.Style = (Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle)1;
            this.radioButtonAdvInjections.ThemesEnabled = false;
            this.radioButtonAdvInjections.CheckChanged += new System.EventHandler(this.OnRadioButtonCheckChanged);
            // 
            // radioButtonAdvComponents
            // 
            resources.ApplyResources(this.radioButtonAdvComponents, "radioButtonAdvComponents");
            this.radioButtonAdvComponents.AutoHeight = true;
            this.radioButtonAdvComponents.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonAdvComponents.Name = "radioButtonAdvComponents";
            this.radioButtonAdvComponents.Style = (Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle)1;
            this.radioButtonAdvComponents.ThemesEnabled = false;
            this.radioButtonAdvComponents.CheckChanged += new System.EventHandler(this.OnRadioButtonCheckChanged);
            // 
            // radioButtonAdvPeaks
            // 
            resources.ApplyResources(this.radioButtonAdvPeaks, "radioButtonAdvPeaks");
            this.radioButtonAdvPeaks.AutoHeight = true;
            this.radioButtonAdvPeaks.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonAdvPeaks.Name = "radioButtonAdvPeaks";
            this.radioButtonAdvPeaks.Style = (Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle)1;
            this.radioButtonAdvPeaks.ThemesEnabled = false;
            this.radioButtonAdvPeaks.CheckChanged += new System.EventHandler(this.OnRadioButtonCheckChanged);
            // 
            // separatorLine
            // 
            resources.ApplyResources(this.separatorLine, "separatorLine");
            this.separatorLine.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine.Image = null;
            this.separatorLine.LineColor = System.Drawing.Color.DimGray;
            this.separatorLine.Name = "separatorLine";
            this.separatorLine.TabStop = false;
            // 
            // separatorLine1
            // 
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.Image = null;
            this.separatorLine1.LineColor = System.Drawing.Color.DimGray;
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // panelSortingGrouping
            // 
            resources.ApplyResources(this.panelSortingGrouping, "panelSortingGrouping");
            this.panelSortingGrouping.Controls.Add(this.buttonFormulaEditor);
            this.panelSortingGrouping.Controls.Add(this.labelGroupItemType);
            this.panelSortingGrouping.Controls.Add(this.sortFormulaTextBox);
            this.panelSortingGrouping.Controls.Add(this.labelItemsPerGroup);
            this.panelSortingGrouping.Controls.Add(this.numericUpDownItemsPerGroup);
            this.panelSortingGrouping.Controls.Add(this.labelSortBy);
            this.panelSortingGrouping.Name = "panelSortingGrouping";
            // 
            // buttonFormulaEditor
            // 
            resources.ApplyResources(this.buttonFormulaEditor, "buttonFormulaEditor");
            this.buttonFormulaEditor.Name = "buttonFormulaEditor";
            this.buttonFormulaEditor.UseVisualStyleBackColor = true;
            this.buttonFormulaEditor.Click += new System.EventHandler(this.buttonFormulaEditor_Click);
            // 
            // labelGroupItemType
            // 
            resources.ApplyResources(this.labelGroupItemType, "labelGroupItemType");
            this.labelGroupItemType.Name = "labelGroupItemType";
            // 
            // sortFormulaTextBox
            // 
            resources.ApplyResources(this.sortFormulaTextBox, "sortFormulaTextBox");
            this.sortFormulaTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.sortFormulaTextBox.Name = "sortFormulaTextBox";
            this.sortFormulaTextBox.OpenDialogButtonVisible = true;
            // 
            // labelItemsPerGroup
            // 
            resources.ApplyResources(this.labelItemsPerGroup, "labelItemsPerGroup");
            this.labelItemsPerGroup.Name = "labelItemsPerGroup";
            // 
            // numericUpDownItemsPerGroup
            // 
            this.numericUpDownItemsPerGroup.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.numericUpDownItemsPerGroup.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.numericUpDownItemsPerGroup.ColorScheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            resources.ApplyResources(this.numericUpDownItemsPerGroup, "numericUpDownItemsPerGroup");
            this.numericUpDownItemsPerGroup.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.numericUpDownItemsPerGroup.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownItemsPerGroup.Name = "numericUpDownItemsPerGroup";
            this.numericUpDownItemsPerGroup.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownItemsPerGroup.VisualStyle = (Syncfusion.Windows.Forms.VisualStyle)4;
            this.numericUpDownItemsPerGroup.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // labelSortBy
            // 
            resources.ApplyResources(this.labelSortBy, "labelSortBy");
            this.labelSortBy.Name = "labelSortBy";
            // 
            // checkBoxAdvGrouping
            // 
            resources.ApplyResources(this.checkBoxAdvGrouping, "checkBoxAdvGrouping");
            this.checkBoxAdvGrouping.AutoHeight = true;
            this.checkBoxAdvGrouping.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxAdvGrouping.Name = "checkBoxAdvGrouping";
            this.checkBoxAdvGrouping.Office2007ColorScheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            this.checkBoxAdvGrouping.Style = (Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle)1;
            this.checkBoxAdvGrouping.ThemesEnabled = false;
            this.checkBoxAdvGrouping.CheckStateChanged += new System.EventHandler(this.OnCheckStateChanged);
            // 
            // radioButtonAdvNone
            // 
            resources.ApplyResources(this.radioButtonAdvNone, "radioButtonAdvNone");
            this.radioButtonAdvNone.AutoHeight = true;
            this.radioButtonAdvNone.MetroColor = System.Drawing.Color.Empty;
            this.radioButtonAdvNone.Name = "radioButtonAdvNone";
            this.radioButtonAdvNone.Style = (Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle)1;
            this.radioButtonAdvNone.ThemesEnabled = false;
            this.radioButtonAdvNone.CheckChanged += new System.EventHandler(this.OnRadioButtonCheckChanged);
            // 
            // checkBoxAdvCombineWithChannelRepeating
            // 
            resources.ApplyResources(this.checkBoxAdvCombineWithChannelRepeating, "checkBoxAdvCombineWithChannelRepeating");
            this.checkBoxAdvCombineWithChannelRepeating.AutoHeight = true;
            this.checkBoxAdvCombineWithChannelRepeating.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxAdvCombineWithChannelRepeating.Name = "checkBoxAdvCombineWithChannelRepeating";
            this.checkBoxAdvCombineWithChannelRepeating.Office2007ColorScheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            this.checkBoxAdvCombineWithChannelRepeating.Style = (Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle)1;
            this.checkBoxAdvCombineWithChannelRepeating.ThemesEnabled = false;
            this.checkBoxAdvCombineWithChannelRepeating.CheckStateChanged += new System.EventHandler(this.OnCheckStateChanged);
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // checkBoxAdvAvoidSplitTables
            // 
            resources.ApplyResources(this.checkBoxAdvAvoidSplitTables, "checkBoxAdvAvoidSplitTables");
            this.checkBoxAdvAvoidSplitTables.AutoHeight = true;
            this.checkBoxAdvAvoidSplitTables.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxAdvAvoidSplitTables.Name = "checkBoxAdvAvoidSplitTables";
            this.checkBoxAdvAvoidSplitTables.Office2007ColorScheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            this.checkBoxAdvAvoidSplitTables.Style = (Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle)1;
            this.checkBoxAdvAvoidSplitTables.ThemesEnabled = false;
            this.checkBoxAdvAvoidSplitTables.CheckStateChanged += new System.EventHandler(this.OnCheckStateChanged);
            // 
            // autorepeatInfoBox
            // 
            resources.ApplyResources(this.autorepeatInfoBox, "autorepeatInfoBox");
            this.autorepeatInfoBox.Name = "autorepeatInfoBox";
            // 
            // AutorepeatGeneralSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.checkBoxAdvAvoidSplitTables);
            this.Controls.Add(this.autorepeatInfoBox);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.checkBoxAdvCombineWithChannelRepeating);
            this.Controls.Add(this.radioButtonAdvNone);
            this.Controls.Add(this.panelSortingGrouping);
            this.Controls.Add(this.checkBoxAdvGrouping);
            this.Controls.Add(this.checkBoxAdvInsertPageBreak);
            this.Controls.Add(this.separatorLine);
            this.Controls.Add(this.radioButtonAdvPeaks);
            this.Controls.Add(this.radioButtonAdvComponents);
            this.Controls.Add(this.checkBoxAdvInsertNewLines);
            this.Controls.Add(this.labelInsertNewLines);
            this.Controls.Add(this.radioButtonAdvChannels);
            this.Controls.Add(this.radioButtonAdvInjections);
            this.Controls.Add(this.numericUpDownNumberOfNewLines);
            this.Controls.Add(this.separatorLine1);
            this.Name = "AutorepeatGeneralSettings";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumberOfNewLines)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvInsertNewLines)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvInsertPageBreak)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvChannels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvInjections)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvComponents)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvPeaks)).EndInit();
            this.panelSortingGrouping.ResumeLayout(false);
            this.panelSortingGrouping.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownItemsPerGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvGrouping)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvNone)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvCombineWithChannelRepeating)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvAvoidSplitTables)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
