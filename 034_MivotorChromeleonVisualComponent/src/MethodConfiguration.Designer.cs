namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	partial class MethodConfiguration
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
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MethodConfiguration));
			this.m_InstrumentMethods = new System.Windows.Forms.TextBox();
			this.m_RunInstrumentMethodWizard = new System.Windows.Forms.Button();
			this.m_InstrumentMethodLabel = new System.Windows.Forms.Label();
			this.m_ProcessingMethodLabel = new System.Windows.Forms.Label();
			this.m_RunProcessingMethodWizard = new System.Windows.Forms.Button();
			this.m_ProcessingMethods = new System.Windows.Forms.TextBox();
			this.m_ReportDefinitionLabel = new System.Windows.Forms.Label();
			this.m_ReportDefinitions = new System.Windows.Forms.TextBox();
			this.m_DataPresentationLayoutLabel = new System.Windows.Forms.Label();
			this.m_DataPresentationLayouts = new System.Windows.Forms.TextBox();
			this.m_BrowseDataPresentationLayout = new Mivotor.Common.Controls.SplitButton();
			this.m_BrowseContextMenuStrip = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
			this.components.Add(this.m_BrowseContextMenuStrip);
			this.m_ClearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_BrowseProcessingMethod = new Mivotor.Common.Controls.SplitButton();
			this.m_BrowseReportDefinition = new Mivotor.Common.Controls.SplitButton();
			this.m_BrowseInstrumentMethod = new Mivotor.Common.Controls.SplitButton();
			this.m_RunSequenceAfterCreation = new System.Windows.Forms.CheckBox();
			this.formBackgroundPanel1 = new Mivotor.Common.Controls.SimpleBackgroundPanel();
			this.m_LayoutPanel = new Mivotor.Common.Controls.CustomTableLayoutPanel();
			this.m_InstrumentMethodPanel = new Mivotor.Common.Controls.CustomTableLayoutPanel();
			this.m_RunPanel = new Mivotor.Common.Controls.CustomTableLayoutPanel();
			this.m_ViewSettingsPanel = new Mivotor.Common.Controls.CustomTableLayoutPanel();
			this.m_ReportTemplatePanel = new Mivotor.Common.Controls.CustomTableLayoutPanel();
			this.m_ProcessingMethodPanel = new Mivotor.Common.Controls.CustomTableLayoutPanel();
			this.m_ToolTip = new Syncfusion.Windows.Forms.Tools.SuperToolTip(((System.Windows.Forms.Control)(null)));
			this.m_PreferredReportLinkCtrl = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.m_PreferredPresentationLayoutLinkCtrl = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.m_BrowseContextMenuStrip.SuspendLayout();
			this.formBackgroundPanel1.SuspendLayout();
			this.m_LayoutPanel.SuspendLayout();
			this.m_InstrumentMethodPanel.SuspendLayout();
			this.m_RunPanel.SuspendLayout();
			this.m_ViewSettingsPanel.SuspendLayout();
			this.m_ReportTemplatePanel.SuspendLayout();
			this.m_ProcessingMethodPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_PreferredReportLinkCtrl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_PreferredPresentationLayoutLinkCtrl)).BeginInit();
			this.SuspendLayout();
			// m_InstrumentMethods
			resources.ApplyResources(this.m_InstrumentMethods, "m_InstrumentMethods");
			this.m_InstrumentMethods.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
			this.m_InstrumentMethods.Name = "m_InstrumentMethods";
			this.m_InstrumentMethods.ReadOnly = true;
			// m_RunInstrumentMethodWizard
			resources.ApplyResources(this.m_RunInstrumentMethodWizard, "m_RunInstrumentMethodWizard");
			this.m_RunInstrumentMethodWizard.Name = "m_RunInstrumentMethodWizard";
			this.m_RunInstrumentMethodWizard.UseVisualStyleBackColor = true;
			this.m_RunInstrumentMethodWizard.Click += new System.EventHandler(this.OnRunInstrumentMethodWizardClick);
			// m_InstrumentMethodLabel
			resources.ApplyResources(this.m_InstrumentMethodLabel, "m_InstrumentMethodLabel");
			this.m_InstrumentMethodPanel.SetColumnSpan(this.m_InstrumentMethodLabel, 3);
			this.m_InstrumentMethodLabel.Name = "m_InstrumentMethodLabel";
			// m_ProcessingMethodLabel
			resources.ApplyResources(this.m_ProcessingMethodLabel, "m_ProcessingMethodLabel");
			this.m_ProcessingMethodPanel.SetColumnSpan(this.m_ProcessingMethodLabel, 3);
			this.m_ProcessingMethodLabel.Name = "m_ProcessingMethodLabel";
			// m_RunProcessingMethodWizard
			resources.ApplyResources(this.m_RunProcessingMethodWizard, "m_RunProcessingMethodWizard");
			this.m_RunProcessingMethodWizard.Name = "m_RunProcessingMethodWizard";
			this.m_RunProcessingMethodWizard.UseVisualStyleBackColor = true;
			this.m_RunProcessingMethodWizard.Click += new System.EventHandler(this.OnRunProcessingMethodWizardClick);
			// m_ProcessingMethods
			resources.ApplyResources(this.m_ProcessingMethods, "m_ProcessingMethods");
			this.m_ProcessingMethods.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
			this.m_ProcessingMethods.Name = "m_ProcessingMethods";
			this.m_ProcessingMethods.ReadOnly = true;
			// m_ReportDefinitionLabel
			resources.ApplyResources(this.m_ReportDefinitionLabel, "m_ReportDefinitionLabel");
			this.m_ReportTemplatePanel.SetColumnSpan(this.m_ReportDefinitionLabel, 2);
			this.m_ReportDefinitionLabel.Name = "m_ReportDefinitionLabel";
			// m_ReportDefinitions
			resources.ApplyResources(this.m_ReportDefinitions, "m_ReportDefinitions");
			this.m_ReportDefinitions.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
			this.m_ReportDefinitions.Name = "m_ReportDefinitions";
			this.m_ReportDefinitions.ReadOnly = true;
			// m_DataPresentationLayoutLabel
			resources.ApplyResources(this.m_DataPresentationLayoutLabel, "m_DataPresentationLayoutLabel");
			this.m_ViewSettingsPanel.SetColumnSpan(this.m_DataPresentationLayoutLabel, 2);
			this.m_DataPresentationLayoutLabel.Name = "m_DataPresentationLayoutLabel";
			// m_DataPresentationLayouts
			resources.ApplyResources(this.m_DataPresentationLayouts, "m_DataPresentationLayouts");
			this.m_DataPresentationLayouts.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
			this.m_DataPresentationLayouts.Name = "m_DataPresentationLayouts";
			this.m_DataPresentationLayouts.ReadOnly = true;
			// m_BrowseDataPresentationLayout
			resources.ApplyResources(this.m_BrowseDataPresentationLayout, "m_BrowseDataPresentationLayout");
			this.m_BrowseDataPresentationLayout.ContextMenuStrip = this.m_BrowseContextMenuStrip;
			this.m_BrowseDataPresentationLayout.Name = "m_BrowseDataPresentationLayout";
			this.m_BrowseDataPresentationLayout.Click += new System.EventHandler(this.OnBrowseDataPresentationLayoutClick);
			// m_BrowseContextMenuStrip
			this.m_BrowseContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.m_ClearToolStripMenuItem});
			this.m_BrowseContextMenuStrip.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
			this.m_BrowseContextMenuStrip.Name = "contextMenuStripEx1";
			resources.ApplyResources(this.m_BrowseContextMenuStrip, "m_BrowseContextMenuStrip");
			this.m_BrowseContextMenuStrip.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Default;
			this.m_BrowseContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuStripOpening);
			// m_ClearToolStripMenuItem
			this.m_ClearToolStripMenuItem.Image = Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Clear_16x16;
			this.m_ClearToolStripMenuItem.Name = "m_ClearToolStripMenuItem";
			resources.ApplyResources(this.m_ClearToolStripMenuItem, "m_ClearToolStripMenuItem");
			this.m_ClearToolStripMenuItem.Click += new System.EventHandler(this.OnToolStripMenuItemClearClick);
			// m_BrowseProcessingMethod
			resources.ApplyResources(this.m_BrowseProcessingMethod, "m_BrowseProcessingMethod");
			this.m_BrowseProcessingMethod.ContextMenuStrip = this.m_BrowseContextMenuStrip;
			this.m_BrowseProcessingMethod.Name = "m_BrowseProcessingMethod";
			this.m_BrowseProcessingMethod.Click += new System.EventHandler(this.OnBrowseProcessingMethodClick);
			// m_BrowseReportDefinition
			resources.ApplyResources(this.m_BrowseReportDefinition, "m_BrowseReportDefinition");
			this.m_BrowseReportDefinition.ContextMenuStrip = this.m_BrowseContextMenuStrip;
			this.m_BrowseReportDefinition.Name = "m_BrowseReportDefinition";
			this.m_BrowseReportDefinition.Click += new System.EventHandler(this.OnBrowseReportDefinitionClick);
			// m_BrowseInstrumentMethod
			resources.ApplyResources(this.m_BrowseInstrumentMethod, "m_BrowseInstrumentMethod");
			this.m_BrowseInstrumentMethod.ContextMenuStrip = this.m_BrowseContextMenuStrip;
			this.m_BrowseInstrumentMethod.Name = "m_BrowseInstrumentMethod";
			this.m_BrowseInstrumentMethod.Click += new System.EventHandler(this.OnBrowseInstrumentMethodClick);
			// m_RunSequenceAfterCreation
			resources.ApplyResources(this.m_RunSequenceAfterCreation, "m_RunSequenceAfterCreation");
			this.m_RunSequenceAfterCreation.BackColor = System.Drawing.Color.Transparent;
			this.m_RunSequenceAfterCreation.Name = "m_RunSequenceAfterCreation";
			this.m_RunSequenceAfterCreation.UseVisualStyleBackColor = false;
			this.m_RunSequenceAfterCreation.CheckedChanged += new System.EventHandler(this.OnRunSequenceAfterCreationCheckedChanged);
			// formBackgroundPanel1
			this.formBackgroundPanel1.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
			this.formBackgroundPanel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.formBackgroundPanel1.Controls.Add(this.m_LayoutPanel);
			resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
			this.formBackgroundPanel1.Name = "formBackgroundPanel1";
			this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			// m_LayoutPanel
			resources.ApplyResources(this.m_LayoutPanel, "m_LayoutPanel");
			this.m_LayoutPanel.Controls.Add(this.m_InstrumentMethodPanel, 1, 1);
			this.m_LayoutPanel.Controls.Add(this.m_RunPanel, 1, 5);
			this.m_LayoutPanel.Controls.Add(this.m_ViewSettingsPanel, 1, 4);
			this.m_LayoutPanel.Controls.Add(this.m_ReportTemplatePanel, 1, 3);
			this.m_LayoutPanel.Controls.Add(this.m_ProcessingMethodPanel, 1, 2);
			this.m_LayoutPanel.Name = "m_LayoutPanel";
			// m_InstrumentMethodPanel
			resources.ApplyResources(this.m_InstrumentMethodPanel, "m_InstrumentMethodPanel");
			this.m_InstrumentMethodPanel.Controls.Add(this.m_BrowseInstrumentMethod, 3, 1);
			this.m_InstrumentMethodPanel.Controls.Add(this.m_InstrumentMethodLabel, 1, 0);
			this.m_InstrumentMethodPanel.Controls.Add(this.m_RunInstrumentMethodWizard, 2, 1);
			this.m_InstrumentMethodPanel.Controls.Add(this.m_InstrumentMethods, 1, 1);
			this.m_InstrumentMethodPanel.Name = "m_InstrumentMethodPanel";
			// m_RunPanel
			resources.ApplyResources(this.m_RunPanel, "m_RunPanel");
			this.m_RunPanel.Controls.Add(this.m_RunSequenceAfterCreation, 1, 0);
			this.m_RunPanel.Name = "m_RunPanel";
			// m_ViewSettingsPanel
			resources.ApplyResources(this.m_ViewSettingsPanel, "m_ViewSettingsPanel");
			this.m_ViewSettingsPanel.Controls.Add(this.m_DataPresentationLayoutLabel, 1, 0);
			this.m_ViewSettingsPanel.Controls.Add(this.m_DataPresentationLayouts, 1, 1);
			this.m_ViewSettingsPanel.Controls.Add(this.m_BrowseDataPresentationLayout, 2, 1);
			this.m_ViewSettingsPanel.Controls.Add(this.m_PreferredPresentationLayoutLinkCtrl, 1, 2);
			this.m_ViewSettingsPanel.Name = "m_ViewSettingsPanel";
			// m_ReportTemplatePanel
			resources.ApplyResources(this.m_ReportTemplatePanel, "m_ReportTemplatePanel");
			this.m_ReportTemplatePanel.Controls.Add(this.m_ReportDefinitions, 1, 1);
			this.m_ReportTemplatePanel.Controls.Add(this.m_BrowseReportDefinition, 2, 1);
			this.m_ReportTemplatePanel.Controls.Add(this.m_ReportDefinitionLabel, 1, 0);
			this.m_ReportTemplatePanel.Controls.Add(this.m_PreferredReportLinkCtrl, 1, 2);
			this.m_ReportTemplatePanel.Name = "m_ReportTemplatePanel";
			// m_ProcessingMethodPanel
			resources.ApplyResources(this.m_ProcessingMethodPanel, "m_ProcessingMethodPanel");
			this.m_ProcessingMethodPanel.Controls.Add(this.m_BrowseProcessingMethod, 3, 1);
			this.m_ProcessingMethodPanel.Controls.Add(this.m_ProcessingMethods, 1, 1);
			this.m_ProcessingMethodPanel.Controls.Add(this.m_RunProcessingMethodWizard, 2, 1);
			this.m_ProcessingMethodPanel.Controls.Add(this.m_ProcessingMethodLabel, 1, 0);
			this.m_ProcessingMethodPanel.Name = "m_ProcessingMethodPanel";
			// m_PreferredReportLinkCtrl
			resources.ApplyResources(this.m_PreferredReportLinkCtrl, "m_PreferredReportLinkCtrl");
			this.m_PreferredReportLinkCtrl.MetroColor = System.Drawing.Color.Empty;
			this.m_PreferredReportLinkCtrl.Name = "m_PreferredReportLinkCtrl";
			this.m_PreferredReportLinkCtrl.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_PreferredReportLinkCtrl.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.m_PreferredReportLinkCtrl.ThemesEnabled = true;
			this.m_PreferredReportLinkCtrl.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnLinkReportTemplateCheckedChanged);
			// m_PreferredPresentationLayoutLinkCtrl
			resources.ApplyResources(this.m_PreferredPresentationLayoutLinkCtrl, "m_PreferredPresentationLayoutLinkCtrl");
			this.m_PreferredPresentationLayoutLinkCtrl.MetroColor = System.Drawing.Color.Empty;
			this.m_PreferredPresentationLayoutLinkCtrl.Name = "m_PreferredPresentationLayoutLinkCtrl";
			this.m_PreferredPresentationLayoutLinkCtrl.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_PreferredPresentationLayoutLinkCtrl.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
			this.m_PreferredPresentationLayoutLinkCtrl.ThemesEnabled = true;
			this.m_PreferredPresentationLayoutLinkCtrl.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnLinkDataPresentationCheckedChanged);
			// MethodConfiguration
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.formBackgroundPanel1);
			this.DoubleBuffered = true;
			this.Name = "MethodConfiguration";
			this.m_BrowseContextMenuStrip.ResumeLayout(false);
			this.formBackgroundPanel1.ResumeLayout(false);
			this.m_LayoutPanel.ResumeLayout(false);
			this.m_LayoutPanel.PerformLayout();
			this.m_InstrumentMethodPanel.ResumeLayout(false);
			this.m_InstrumentMethodPanel.PerformLayout();
			this.m_RunPanel.ResumeLayout(false);
			this.m_RunPanel.PerformLayout();
			this.m_ViewSettingsPanel.ResumeLayout(false);
			this.m_ViewSettingsPanel.PerformLayout();
			this.m_ReportTemplatePanel.ResumeLayout(false);
			this.m_ReportTemplatePanel.PerformLayout();
			this.m_ProcessingMethodPanel.ResumeLayout(false);
			this.m_ProcessingMethodPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_PreferredReportLinkCtrl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_PreferredPresentationLayoutLinkCtrl)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TextBox m_InstrumentMethods;
		private System.Windows.Forms.Button m_RunInstrumentMethodWizard;
		private System.Windows.Forms.Label m_InstrumentMethodLabel;
		private System.Windows.Forms.Label m_ProcessingMethodLabel;
		private System.Windows.Forms.Button m_RunProcessingMethodWizard;
		private System.Windows.Forms.TextBox m_ProcessingMethods;
		private System.Windows.Forms.Label m_ReportDefinitionLabel;
		private System.Windows.Forms.TextBox m_ReportDefinitions;
		private System.Windows.Forms.Label m_DataPresentationLayoutLabel;
		private System.Windows.Forms.TextBox m_DataPresentationLayouts;
		private Mivotor.Common.Controls.SimpleBackgroundPanel formBackgroundPanel1;
		private System.Windows.Forms.CheckBox m_RunSequenceAfterCreation;
		private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_BrowseContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem m_ClearToolStripMenuItem;
		private Mivotor.Common.Controls.SplitButton m_BrowseDataPresentationLayout;
		private Mivotor.Common.Controls.SplitButton m_BrowseProcessingMethod;
		private Mivotor.Common.Controls.SplitButton m_BrowseReportDefinition;
		private Mivotor.Common.Controls.SplitButton m_BrowseInstrumentMethod;
		private Syncfusion.Windows.Forms.Tools.SuperToolTip m_ToolTip;
		private Mivotor.Common.Controls.CustomTableLayoutPanel m_ProcessingMethodPanel;
		private Mivotor.Common.Controls.CustomTableLayoutPanel m_ReportTemplatePanel;
		private Mivotor.Common.Controls.CustomTableLayoutPanel m_ViewSettingsPanel;
		private Mivotor.Common.Controls.CustomTableLayoutPanel m_RunPanel;
		private Mivotor.Common.Controls.CustomTableLayoutPanel m_LayoutPanel;
		private Mivotor.Common.Controls.CustomTableLayoutPanel m_InstrumentMethodPanel;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_PreferredReportLinkCtrl;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_PreferredPresentationLayoutLinkCtrl;
	}
}
