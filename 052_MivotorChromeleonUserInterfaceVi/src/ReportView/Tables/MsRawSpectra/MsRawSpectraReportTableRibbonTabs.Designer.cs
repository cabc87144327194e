namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra
{
	partial class MsRawSpectraReportTableRibbonTabs
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsRawSpectraReportTableRibbonTabs));
			this.ribbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
			this.toolStripExSelectMassSpectrum = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.m_ComboBoxSpectrumSelection = new Syncfusion.Windows.Forms.Tools.ToolStripComboBoxEx();
			this.m_TextBoxSpectrumSelection = new Mivotor.Common.Controls.ToolStripTextBoxExt();
			this.m_ToolStripBaselineCorrection = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.m_RadioButtonNoBaselineCorrection = new Syncfusion.Windows.Forms.Tools.ToolStripRadioButton();
			this.m_RadioButtonApplyBaselineCorrection = new Syncfusion.Windows.Forms.Tools.ToolStripRadioButton();
			this.m_ToolStripExNoiseReduction = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.m_ToolStripPanelNoiseReductionFromProcMeth = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.m_CheckBoxNoiseReductionFromProcMeth = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.m_ToolStripPanelOwnNoiseReduction = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.m_RadioButton_NoiseReduction_None = new Syncfusion.Windows.Forms.Tools.ToolStripRadioButton();
			this.m_RadioButton_NoiseReduction_Relative = new Syncfusion.Windows.Forms.Tools.ToolStripRadioButton();
			this.m_RadioButton_NoiseReduction_Fixed = new Syncfusion.Windows.Forms.Tools.ToolStripRadioButton();
			this.LayoutBouncer = new System.Windows.Forms.ToolStripLabel();
			this.m_NumericUpDown_NoiseReduction_Relative = new Mivotor.Common.Controls.ToolStripNumericUpDownExt();
			this.m_NumericUpDown_NoiseReduction_Fixed = new Mivotor.Common.Controls.ToolStripNumericUpDownExt();
			this.popupMenuPrinterLayout = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
			this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
			this.printerLayoutReportTablePropertiesMenuItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.ribbonPanelMergeContainer.SuspendLayout();
			this.toolStripExSelectMassSpectrum.SuspendLayout();
			this.m_ToolStripBaselineCorrection.SuspendLayout();
			this.m_ToolStripExNoiseReduction.SuspendLayout();
			this.SuspendLayout();
			// 
			// ribbonPanelMergeContainer
			// 
			this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExSelectMassSpectrum);
			this.ribbonPanelMergeContainer.Controls.Add(this.m_ToolStripBaselineCorrection);
			this.ribbonPanelMergeContainer.Controls.Add(this.m_ToolStripExNoiseReduction);
			resources.ApplyResources(this.ribbonPanelMergeContainer, "ribbonPanelMergeContainer");
			this.ribbonPanelMergeContainer.Name = "ribbonPanelMergeContainer";
			this.ribbonPanelMergeContainer.ScrollPosition = 0;
			// 
			// toolStripExSelectMassSpectrum
			// 
			this.toolStripExSelectMassSpectrum.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
			resources.ApplyResources(this.toolStripExSelectMassSpectrum, "toolStripExSelectMassSpectrum");
			this.toolStripExSelectMassSpectrum.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExSelectMassSpectrum.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripExSelectMassSpectrum.Image = null;
			this.toolStripExSelectMassSpectrum.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.m_ComboBoxSpectrumSelection,
			this.m_TextBoxSpectrumSelection});
			this.toolStripExSelectMassSpectrum.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
			this.toolStripExSelectMassSpectrum.Name = "toolStripExSelectMassSpectrum";
			this.toolStripExSelectMassSpectrum.LauncherClick += new System.EventHandler(this.OnSpectraOptions_LauncherClick);
			// 
			// m_ComboBoxSpectrumSelection
			// 
			resources.ApplyResources(this.m_ComboBoxSpectrumSelection, "m_ComboBoxSpectrumSelection");
			this.m_ComboBoxSpectrumSelection.Margin = new System.Windows.Forms.Padding(0, 1, 0, 2);
			this.m_ComboBoxSpectrumSelection.Name = "m_ComboBoxSpectrumSelection";
			this.m_ComboBoxSpectrumSelection.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxSpectrumSelection_SelectedIndexChanged);
			// 
			// m_TextBoxSpectrumSelection
			// 
			resources.ApplyResources(this.m_TextBoxSpectrumSelection, "m_TextBoxSpectrumSelection");
			this.m_TextBoxSpectrumSelection.BorderColor = System.Drawing.Color.Black;
			this.m_TextBoxSpectrumSelection.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_TextBoxSpectrumSelection.FarImage = null;
			this.m_TextBoxSpectrumSelection.Margin = new System.Windows.Forms.Padding(0, 1, 0, 20);
			this.m_TextBoxSpectrumSelection.Name = "m_TextBoxSpectrumSelection";
			this.m_TextBoxSpectrumSelection.NearImage = null;
			this.m_TextBoxSpectrumSelection.Validating += new System.ComponentModel.CancelEventHandler(this.OnTextBoxSpectrumSelection_Validating);
			// 
			// m_ToolStripBaselineCorrection
			// 
			this.m_ToolStripBaselineCorrection.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
			resources.ApplyResources(this.m_ToolStripBaselineCorrection, "m_ToolStripBaselineCorrection");
			this.m_ToolStripBaselineCorrection.ForeColor = System.Drawing.Color.MidnightBlue;
			this.m_ToolStripBaselineCorrection.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.m_ToolStripBaselineCorrection.Image = null;
			this.m_ToolStripBaselineCorrection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.m_RadioButtonNoBaselineCorrection,
			this.m_RadioButtonApplyBaselineCorrection});
			this.m_ToolStripBaselineCorrection.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
			this.m_ToolStripBaselineCorrection.Name = "m_ToolStripBaselineCorrection";
			this.m_ToolStripBaselineCorrection.LauncherClick += new System.EventHandler(this.OnToolStripBaselineCorrection_LauncherClick);
			// 
			// m_RadioButtonNoBaselineCorrection
			// 
			this.m_RadioButtonNoBaselineCorrection.Checked = true;
			this.m_RadioButtonNoBaselineCorrection.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_RadioButtonNoBaselineCorrection.Name = "m_RadioButtonNoBaselineCorrection";
			resources.ApplyResources(this.m_RadioButtonNoBaselineCorrection, "m_RadioButtonNoBaselineCorrection");
			// 
			// m_RadioButtonApplyBaselineCorrection
			// 
			this.m_RadioButtonApplyBaselineCorrection.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.m_RadioButtonApplyBaselineCorrection.Name = "m_RadioButtonApplyBaselineCorrection";
			resources.ApplyResources(this.m_RadioButtonApplyBaselineCorrection, "m_RadioButtonApplyBaselineCorrection");
			this.m_RadioButtonApplyBaselineCorrection.CheckedChanged += new System.EventHandler(this.OnRadioButtonApplyBaselineCorrection_CheckedChanged);
			// 
			// m_ToolStripExNoiseReduction
			// 
			this.m_ToolStripExNoiseReduction.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
			resources.ApplyResources(this.m_ToolStripExNoiseReduction, "m_ToolStripExNoiseReduction");
			this.m_ToolStripExNoiseReduction.ForeColor = System.Drawing.Color.MidnightBlue;
			this.m_ToolStripExNoiseReduction.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.m_ToolStripExNoiseReduction.Image = null;
			this.m_ToolStripExNoiseReduction.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.m_ToolStripPanelNoiseReductionFromProcMeth,
			this.toolStripSeparator1,
			this.m_ToolStripPanelOwnNoiseReduction});
			this.m_ToolStripExNoiseReduction.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.m_ToolStripExNoiseReduction.Name = "m_ToolStripExNoiseReduction";
			this.m_ToolStripExNoiseReduction.LauncherClick += new System.EventHandler(this.OnNoiseReductionOptions_LauncherClick);
			// 
			// m_ToolStripPanelNoiseReductionFromProcMeth
			// 
			this.m_ToolStripPanelNoiseReductionFromProcMeth.CausesValidation = false;
			this.m_ToolStripPanelNoiseReductionFromProcMeth.ForeColor = System.Drawing.Color.MidnightBlue;
			this.m_ToolStripPanelNoiseReductionFromProcMeth.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.m_CheckBoxNoiseReductionFromProcMeth});
			this.m_ToolStripPanelNoiseReductionFromProcMeth.Margin = new System.Windows.Forms.Padding(0);
			this.m_ToolStripPanelNoiseReductionFromProcMeth.Name = "m_ToolStripPanelNoiseReductionFromProcMeth";
			this.m_ToolStripPanelNoiseReductionFromProcMeth.Padding = new System.Windows.Forms.Padding(0);
			resources.ApplyResources(this.m_ToolStripPanelNoiseReductionFromProcMeth, "m_ToolStripPanelNoiseReductionFromProcMeth");
			this.m_ToolStripPanelNoiseReductionFromProcMeth.Transparent = true;
			// 
			// m_CheckBoxNoiseReductionFromProcMeth
			// 
			this.m_CheckBoxNoiseReductionFromProcMeth.Margin = new System.Windows.Forms.Padding(0, 0, 0, 2);
			this.m_CheckBoxNoiseReductionFromProcMeth.Name = "m_CheckBoxNoiseReductionFromProcMeth";
			this.m_CheckBoxNoiseReductionFromProcMeth.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
			resources.ApplyResources(this.m_CheckBoxNoiseReductionFromProcMeth, "m_CheckBoxNoiseReductionFromProcMeth");
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// m_ToolStripPanelOwnNoiseReduction
			// 
			this.m_ToolStripPanelOwnNoiseReduction.CausesValidation = false;
			this.m_ToolStripPanelOwnNoiseReduction.ForeColor = System.Drawing.Color.MidnightBlue;
			this.m_ToolStripPanelOwnNoiseReduction.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.m_RadioButton_NoiseReduction_None,
			this.m_RadioButton_NoiseReduction_Relative,
			this.m_RadioButton_NoiseReduction_Fixed,
			this.LayoutBouncer,
			this.m_NumericUpDown_NoiseReduction_Relative,
			this.m_NumericUpDown_NoiseReduction_Fixed});
			this.m_ToolStripPanelOwnNoiseReduction.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.m_ToolStripPanelOwnNoiseReduction.Name = "m_ToolStripPanelOwnNoiseReduction";
			this.m_ToolStripPanelOwnNoiseReduction.Padding = new System.Windows.Forms.Padding(0);
			resources.ApplyResources(this.m_ToolStripPanelOwnNoiseReduction, "m_ToolStripPanelOwnNoiseReduction");
			this.m_ToolStripPanelOwnNoiseReduction.Transparent = true;
			// 
			// m_RadioButton_NoiseReduction_None
			// 
			this.m_RadioButton_NoiseReduction_None.Checked = true;
			this.m_RadioButton_NoiseReduction_None.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_RadioButton_NoiseReduction_None.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
			this.m_RadioButton_NoiseReduction_None.Name = "m_RadioButton_NoiseReduction_None";
			resources.ApplyResources(this.m_RadioButton_NoiseReduction_None, "m_RadioButton_NoiseReduction_None");
			// 
			// m_RadioButton_NoiseReduction_Relative
			// 
			this.m_RadioButton_NoiseReduction_Relative.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.m_RadioButton_NoiseReduction_Relative.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
			this.m_RadioButton_NoiseReduction_Relative.Name = "m_RadioButton_NoiseReduction_Relative";
			resources.ApplyResources(this.m_RadioButton_NoiseReduction_Relative, "m_RadioButton_NoiseReduction_Relative");
			// 
			// m_RadioButton_NoiseReduction_Fixed
			// 
			this.m_RadioButton_NoiseReduction_Fixed.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.m_RadioButton_NoiseReduction_Fixed.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
			this.m_RadioButton_NoiseReduction_Fixed.Name = "m_RadioButton_NoiseReduction_Fixed";
			resources.ApplyResources(this.m_RadioButton_NoiseReduction_Fixed, "m_RadioButton_NoiseReduction_Fixed");
			// 
			// LayoutBouncer
			// 
			this.LayoutBouncer.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.LayoutBouncer.Name = "LayoutBouncer";
			resources.ApplyResources(this.LayoutBouncer, "LayoutBouncer");
			// 
			// m_NumericUpDown_NoiseReduction_Relative
			// 
			this.m_NumericUpDown_NoiseReduction_Relative.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.m_NumericUpDown_NoiseReduction_Relative.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
			this.m_NumericUpDown_NoiseReduction_Relative.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.m_NumericUpDown_NoiseReduction_Relative.Name = "m_NumericUpDown_NoiseReduction_Relative";
			resources.ApplyResources(this.m_NumericUpDown_NoiseReduction_Relative, "m_NumericUpDown_NoiseReduction_Relative");
			// 
			// m_NumericUpDown_NoiseReduction_Fixed
			// 
			this.m_NumericUpDown_NoiseReduction_Fixed.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.m_NumericUpDown_NoiseReduction_Fixed.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
			this.m_NumericUpDown_NoiseReduction_Fixed.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.m_NumericUpDown_NoiseReduction_Fixed.Name = "m_NumericUpDown_NoiseReduction_Fixed";
			resources.ApplyResources(this.m_NumericUpDown_NoiseReduction_Fixed, "m_NumericUpDown_NoiseReduction_Fixed");
			// 
			// popupMenuPrinterLayout
			// 
			this.popupMenuPrinterLayout.ParentBarItem = this.parentBarItem1;
			// 
			// parentBarItem1
			// 
			this.parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
			this.printerLayoutReportTablePropertiesMenuItem});
			this.parentBarItem1.MetroColor = System.Drawing.Color.LightSkyBlue;
			this.parentBarItem1.ShowToolTipInPopUp = false;
			// 
			// printerLayoutReportTablePropertiesMenuItem
			// 
			this.printerLayoutReportTablePropertiesMenuItem.ID = "printerLayoutReportTablePropertiesMenuItem";
			this.printerLayoutReportTablePropertiesMenuItem.ShowToolTipInPopUp = false;
			resources.ApplyResources(this.printerLayoutReportTablePropertiesMenuItem, "printerLayoutReportTablePropertiesMenuItem");
			this.printerLayoutReportTablePropertiesMenuItem.Click += new System.EventHandler(this.OnTablePropertiesItemClick);
			// 
			// MsRawSpectraReportTableRibbonTabs
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ribbonPanelMergeContainer);
			this.Name = "MsRawSpectraReportTableRibbonTabs";
			this.Click += new System.EventHandler(this.OnPrinterLayoutReportTablePropertiesMenuItem_Click);
			this.ribbonPanelMergeContainer.ResumeLayout(false);
			this.ribbonPanelMergeContainer.PerformLayout();
			this.toolStripExSelectMassSpectrum.ResumeLayout(false);
			this.toolStripExSelectMassSpectrum.PerformLayout();
			this.m_ToolStripBaselineCorrection.ResumeLayout(false);
			this.m_ToolStripBaselineCorrection.PerformLayout();
			this.m_ToolStripExNoiseReduction.ResumeLayout(false);
			this.m_ToolStripExNoiseReduction.PerformLayout();
			this.ResumeLayout(false);
		}

		private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer;
		private Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu popupMenuPrinterLayout;
		private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItem1;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem printerLayoutReportTablePropertiesMenuItem;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExSelectMassSpectrum;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripExNoiseReduction;
		private Syncfusion.Windows.Forms.Tools.ToolStripComboBoxEx m_ComboBoxSpectrumSelection;
		private Mivotor.Common.Controls.ToolStripTextBoxExt m_TextBoxSpectrumSelection;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_ToolStripPanelNoiseReductionFromProcMeth;
		private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox m_CheckBoxNoiseReductionFromProcMeth;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_ToolStripPanelOwnNoiseReduction;
		private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton m_RadioButton_NoiseReduction_None;
		private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton m_RadioButton_NoiseReduction_Relative;
		private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton m_RadioButton_NoiseReduction_Fixed;
		private Mivotor.Common.Controls.ToolStripNumericUpDownExt m_NumericUpDown_NoiseReduction_Relative;
		private Mivotor.Common.Controls.ToolStripNumericUpDownExt m_NumericUpDown_NoiseReduction_Fixed;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripBaselineCorrection;
		private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton m_RadioButtonNoBaselineCorrection;
		private Syncfusion.Windows.Forms.Tools.ToolStripRadioButton m_RadioButtonApplyBaselineCorrection;
		private System.Windows.Forms.ToolStripLabel LayoutBouncer;
	}
}
