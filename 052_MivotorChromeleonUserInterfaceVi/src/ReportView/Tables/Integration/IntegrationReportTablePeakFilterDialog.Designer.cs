namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	partial class IntegrationReportTablePeakFilterDialog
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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.Label labelTitle;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntegrationReportTablePeakFilterDialog));
			this.formBackgroundPanel = new global::Mivotor.Common.Controls.FormBackgroundPanel(this.components);
			this.m_QueryControl = new global::Mivotor.Chromeleon.UserInterface.DataTypeControls.InjectionQueryControl();
			this.m_CustomConditionsCheckBox = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.m_CustomConditionsSeparatorLine = new global::Mivotor.Common.Controls.SeparatorLine();
			this.m_PeakTypeSeparatorLine = new global::Mivotor.Common.Controls.SeparatorLine();
			this.m_UndetectedComponentsCheckBox = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.m_UnidentifiedPeaksCheckBox = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.m_IdentifiedPeaksCheckBox = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			labelTitle = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).BeginInit();
			this.formBackgroundPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_CustomConditionsCheckBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_UndetectedComponentsCheckBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_UnidentifiedPeaksCheckBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_IdentifiedPeaksCheckBox)).BeginInit();
			this.SuspendLayout();
			// 
			// labelTitle
			// 
			labelTitle.AccessibleDescription = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.String1;
			resources.ApplyResources(labelTitle, "labelTitle");
			labelTitle.BackColor = System.Drawing.Color.Transparent;
			labelTitle.Name = "labelTitle";
			// 
			// formBackgroundPanel
			// 
			this.formBackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
			this.formBackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.formBackgroundPanel.Controls.Add(this.m_QueryControl);
			this.formBackgroundPanel.Controls.Add(this.m_CustomConditionsCheckBox);
			this.formBackgroundPanel.Controls.Add(this.m_CustomConditionsSeparatorLine);
			this.formBackgroundPanel.Controls.Add(this.m_PeakTypeSeparatorLine);
			this.formBackgroundPanel.Controls.Add(labelTitle);
			this.formBackgroundPanel.Controls.Add(this.m_UndetectedComponentsCheckBox);
			this.formBackgroundPanel.Controls.Add(this.m_UnidentifiedPeaksCheckBox);
			this.formBackgroundPanel.Controls.Add(this.m_IdentifiedPeaksCheckBox);
			resources.ApplyResources(this.formBackgroundPanel, "formBackgroundPanel");
			this.formBackgroundPanel.Name = "formBackgroundPanel";
			this.formBackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			// 
			// m_QueryControl
			// 
			resources.ApplyResources(this.m_QueryControl, "m_QueryControl");
			this.m_QueryControl.BackColor = System.Drawing.Color.Transparent;
			this.m_QueryControl.HideRuleType = false;
			this.m_QueryControl.Name = "m_QueryControl";
			this.m_QueryControl.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_QueryControl.QueryChanged += new System.EventHandler(this.QueryControl_QueryChanged);
			// 
			// m_CustomConditionsCheckBox
			// 
			this.m_CustomConditionsCheckBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_CustomConditionsCheckBox, "m_CustomConditionsCheckBox");
			this.m_CustomConditionsCheckBox.MetroColor = System.Drawing.Color.Empty;
			this.m_CustomConditionsCheckBox.Name = "m_CustomConditionsCheckBox";
			this.m_CustomConditionsCheckBox.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_CustomConditionsCheckBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.m_CustomConditionsCheckBox.ThemesEnabled = false;
			this.m_CustomConditionsCheckBox.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.CustomConditionsCheckBox_CheckedChanged);
			// 
			// m_CustomConditionsSeparatorLine
			// 
			resources.ApplyResources(this.m_CustomConditionsSeparatorLine, "m_CustomConditionsSeparatorLine");
			this.m_CustomConditionsSeparatorLine.BackColor = System.Drawing.Color.Transparent;
			this.m_CustomConditionsSeparatorLine.Image = null;
			this.m_CustomConditionsSeparatorLine.LineColor = System.Drawing.Color.LightGray;
			this.m_CustomConditionsSeparatorLine.Name = "m_CustomConditionsSeparatorLine";
			this.m_CustomConditionsSeparatorLine.TabStop = false;
			// 
			// m_PeakTypeSeparatorLine
			// 
			resources.ApplyResources(this.m_PeakTypeSeparatorLine, "m_PeakTypeSeparatorLine");
			this.m_PeakTypeSeparatorLine.BackColor = System.Drawing.Color.Transparent;
			this.m_PeakTypeSeparatorLine.Image = null;
			this.m_PeakTypeSeparatorLine.LineColor = System.Drawing.Color.LightGray;
			this.m_PeakTypeSeparatorLine.Name = "m_PeakTypeSeparatorLine";
			this.m_PeakTypeSeparatorLine.TabStop = false;
			// 
			// m_UndetectedComponentsCheckBox
			// 
			this.m_UndetectedComponentsCheckBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_UndetectedComponentsCheckBox, "m_UndetectedComponentsCheckBox");
			this.m_UndetectedComponentsCheckBox.MetroColor = System.Drawing.Color.Empty;
			this.m_UndetectedComponentsCheckBox.Name = "m_UndetectedComponentsCheckBox";
			this.m_UndetectedComponentsCheckBox.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_UndetectedComponentsCheckBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.m_UndetectedComponentsCheckBox.ThemesEnabled = false;
			this.m_UndetectedComponentsCheckBox.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.UndetectedComponentsCheckBox_CheckedChanged);
			// 
			// m_UnidentifiedPeaksCheckBox
			// 
			this.m_UnidentifiedPeaksCheckBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_UnidentifiedPeaksCheckBox, "m_UnidentifiedPeaksCheckBox");
			this.m_UnidentifiedPeaksCheckBox.MetroColor = System.Drawing.Color.Empty;
			this.m_UnidentifiedPeaksCheckBox.Name = "m_UnidentifiedPeaksCheckBox";
			this.m_UnidentifiedPeaksCheckBox.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_UnidentifiedPeaksCheckBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.m_UnidentifiedPeaksCheckBox.ThemesEnabled = false;
			this.m_UnidentifiedPeaksCheckBox.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.UnidentifiedPeaksCheckBox_CheckedChanged);
			// 
			// m_IdentifiedPeaksCheckBox
			// 
			this.m_IdentifiedPeaksCheckBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_IdentifiedPeaksCheckBox, "m_IdentifiedPeaksCheckBox");
			this.m_IdentifiedPeaksCheckBox.MetroColor = System.Drawing.Color.Empty;
			this.m_IdentifiedPeaksCheckBox.Name = "m_IdentifiedPeaksCheckBox";
			this.m_IdentifiedPeaksCheckBox.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_IdentifiedPeaksCheckBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.m_IdentifiedPeaksCheckBox.ThemesEnabled = false;
			this.m_IdentifiedPeaksCheckBox.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.IdentifiedPeaksCheckBox_CheckedChanged);
			// 
			// IntegrationReportTablePeakFilterDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.formBackgroundPanel);
			this.Name = "IntegrationReportTablePeakFilterDialog";
			((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).EndInit();
			this.formBackgroundPanel.ResumeLayout(false);
			this.formBackgroundPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_CustomConditionsCheckBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_UndetectedComponentsCheckBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_UnidentifiedPeaksCheckBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_IdentifiedPeaksCheckBox)).EndInit();
			this.ResumeLayout(false);
		}

		private global::Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_UndetectedComponentsCheckBox;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_UnidentifiedPeaksCheckBox;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_IdentifiedPeaksCheckBox;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CustomConditionsCheckBox;
		private global::Mivotor.Common.Controls.SeparatorLine m_CustomConditionsSeparatorLine;
		private global::Mivotor.Common.Controls.SeparatorLine m_PeakTypeSeparatorLine;
		private global::Mivotor.Chromeleon.UserInterface.DataTypeControls.InjectionQueryControl m_QueryControl;
	}
}
