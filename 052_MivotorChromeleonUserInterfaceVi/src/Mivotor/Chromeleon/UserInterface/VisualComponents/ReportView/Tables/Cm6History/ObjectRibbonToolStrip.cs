/*
 * Ribbon tool strip that picks which object's history feeds a history report table, using five
 * buttons that each map to one HistorySourceType. A click goes through ChangeHistorySourceType to
 * the Commands object. That object is built around the view model's ChangeCommandTarget and
 * rebuilt whenever the target changes. Button state flows the other way: UpdateControls calls
 * UpdateAllControls for the table-properties and target-list status ids, which enables the buttons
 * when properties exist and checks the one matching the current source type. The group's launcher
 * opens the table properties for the same target.
 */
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
	public class ObjectRibbonToolStrip : Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.RibbonToolStrip
	{
		/// <summary>
		/// Cached command wrapper; read it only through Commands, which replaces it when the
		/// command target changes.
		/// </summary>
		Cm6HistoryReportTableCommands m_Commands;

		System.ComponentModel.IContainer components;
		Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExFilter;
		Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem1;
		Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem2;
		ToolStripButton toolStripButtonSequence;
		ToolStripButton toolStripButtonInjection;
		ToolStripButton toolStripButtonReportTemplate;
		ToolStripButton toolStripButtonSequenceIncludingQuantification;
		ToolStripButton toolStripButtonInjectionIncludingQuantification;

		/// <summary>
		/// Button click handlers are attached here, after InitializeComponent has created the
		/// buttons; only the launcher handler is attached inside InitializeComponent.
		/// </summary>
		public ObjectRibbonToolStrip()
		{
			InitializeComponent();

			this.toolStripButtonInjection.Click += this.toolStripButtonInjection_Click;
			this.toolStripButtonSequence.Click += this.toolStripButtonSequence_Click;
			this.toolStripButtonReportTemplate.Click += this.toolStripButtonReportTemplate_Click;

			this.toolStripButtonInjectionIncludingQuantification.Click += this.toolStripButtonInjectionIncludingQuantification_Click;
			this.toolStripButtonSequenceIncludingQuantification.Click += this.toolStripButtonSequenceIncludingQuantification_Click;
		}

		public override Syncfusion.Windows.Forms.Tools.ToolStripEx ToolStrip
		{
			get
			{
				return this.toolStripExFilter;
			}
		}

		/// <summary>
		/// Null when no view model is attached, which disables every button and turns clicks into
		/// no-ops.
		/// </summary>
		public Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget ChangeCommandTarget
		{
			get
			{
				return this.ViewModel == null ? null : this.ViewModel.ChangeCommandTarget;
			}
		}

		/// <summary>
		/// Builds Cm6HistoryReportTableCommands lazily and rebuilds it when the target reference
		/// differs from the one the cached instance was built for, so clicks never go to an earlier
		/// target; returns null while there is no target.
		/// </summary>
		Cm6HistoryReportTableCommands Commands
		{
			get
			{
				if ( this.ChangeCommandTarget == null )
				{
					return null;
				}
				if ( this.m_Commands == null || this.m_Commands.ChangeCommandTarget != this.ChangeCommandTarget )
				{
					this.m_Commands = new Cm6HistoryReportTableCommands(this.ChangeCommandTarget);
				}
				return this.m_Commands;
			}
		}

		Cm6HistoryReportTableProperties Properties
		{
			get
			{
				return this.Commands == null ? null : this.Commands.Properties;
			}
		}

		/// <summary>
		/// All five buttons share one enabled state; the Checked flags are set only when properties
		/// exist, so without them each button keeps its last Checked value while disabled.
		/// </summary>
		protected override void UpdateAllControls()
		{
			base.UpdateAllControls();

			Cm6HistoryReportTableProperties properties = this.Properties;
			bool isPropertiesAvailable = properties != null;

			this.toolStripButtonSequence.Enabled = isPropertiesAvailable;
			this.toolStripButtonInjection.Enabled = isPropertiesAvailable;
			this.toolStripButtonReportTemplate.Enabled = isPropertiesAvailable;

			this.toolStripButtonInjectionIncludingQuantification.Enabled = isPropertiesAvailable;
			this.toolStripButtonSequenceIncludingQuantification.Enabled = isPropertiesAvailable;

			if ( !isPropertiesAvailable )
			{
				return;
			}

			this.toolStripButtonSequence.Checked = (properties.SourceObject.SourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequence);
			this.toolStripButtonInjection.Checked = (properties.SourceObject.SourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjection);
			this.toolStripButtonReportTemplate.Checked = (properties.SourceObject.SourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentReportTemplate);

			this.toolStripButtonSequenceIncludingQuantification.Checked = (properties.SourceObject.SourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequenceIncludingQuantification);
			this.toolStripButtonInjectionIncludingQuantification.Checked = (properties.SourceObject.SourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjectionIncludingQuantification);
		}

		protected override void UpdateControls(string statusId)
		{
			base.UpdateControls(statusId);

			// Only these two status ids trigger a full refresh; other ids are handled by the base
			// class alone.
			if ( statusId == "Cm6HistoryTableProperties" || statusId == "CommandTargetListChanged" )
			{
				UpdateAllControls();
			}
		}

		/// <summary>
		/// Sends a fresh HistorySource holding just the chosen type; it does not touch the buttons'
		/// Checked state, which is set only in UpdateAllControls.
		/// </summary>
		void ChangeHistorySourceType(Cm6HistoryReportTableProperties.HistorySourceType type)
		{
			if ( this.Commands == null )
			{
				return;
			}
			Cm6HistoryReportTableProperties.HistorySource newSource = new Cm6HistoryReportTableProperties.HistorySource(type);
			Commands.SetHistorySource(newSource);
		}

		/// <summary>
		/// Assigns two-letter key tips to the five source buttons after the base class has set up
		/// its own.
		/// </summary>
		public override void InitAcceleratorKeys(Syncfusion.Windows.Forms.Tools.SuperAccelerator accelerator)
		{
			base.InitAcceleratorKeys(accelerator);
			accelerator.SetAccelerator(this.toolStripButtonInjection, "IN");
			accelerator.SetAccelerator(this.toolStripButtonSequence, "SE");
			accelerator.SetAccelerator(this.toolStripButtonReportTemplate, "RT");
			accelerator.SetAccelerator(this.toolStripButtonInjectionIncludingQuantification, "IQ");
			accelerator.SetAccelerator(this.toolStripButtonSequenceIncludingQuantification, "SQ");
		}

		void toolStripButtonSequenceIncludingQuantification_Click(object sender, EventArgs e)
		{
			this.ChangeHistorySourceType(Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequenceIncludingQuantification);
		}

		void toolStripButtonInjectionIncludingQuantification_Click(object sender, EventArgs e)
		{
			this.ChangeHistorySourceType(Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjectionIncludingQuantification);
		}

		void toolStripButtonReportTemplate_Click(object sender, EventArgs e)
		{
			this.ChangeHistorySourceType(Cm6HistoryReportTableProperties.HistorySourceType.CurrentReportTemplate);
		}

		void toolStripButtonSequence_Click(object sender, EventArgs e)
		{
			this.ChangeHistorySourceType(Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequence);
		}

		void toolStripButtonInjection_Click(object sender, EventArgs e)
		{
			this.ChangeHistorySourceType(Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjection);
		}

		/// <summary>
		/// Opens the table properties for the current target with PropertiesObject as the type
		/// argument; ignored while no target exists.
		/// </summary>
		void toolStripExFilter_LauncherClick(object sender, EventArgs e)
		{
			if ( this.Commands != null )
			{
				Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.ReportTableExtensions.ShowTableProperties(this.Commands.ChangeCommandTarget, typeof(PropertiesObject));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing && this.components != null )
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the strip: toolStripExFilter sits in the base class's merge container and holds
		/// toolStripPanelItem1, which contains toolStripPanelItem2 (a one-row panel with the
		/// sequence, injection and report template buttons) followed by the two quantification
		/// buttons. Texts and sizes come from the class's resources, and layout stays suspended
		/// until every item is configured.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectRibbonToolStrip));
			this.toolStripExFilter = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.toolStripPanelItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripPanelItem2 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripButtonSequence = new ToolStripButton();
			this.toolStripButtonInjection = new ToolStripButton();
			this.toolStripButtonReportTemplate = new ToolStripButton();
			this.toolStripButtonSequenceIncludingQuantification = new ToolStripButton();
			this.toolStripButtonInjectionIncludingQuantification = new ToolStripButton();
			this.m_RibbonPanelMergeContainer.SuspendLayout();
			this.toolStripExFilter.SuspendLayout();
			this.SuspendLayout();

			this.m_RibbonPanelMergeContainer.Controls.Add(this.toolStripExFilter);
			resources.ApplyResources(this.m_RibbonPanelMergeContainer, "m_RibbonPanelMergeContainer");

			this.toolStripExFilter.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Far;
			resources.ApplyResources(this.toolStripExFilter, "toolStripExFilter");
			this.toolStripExFilter.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExFilter.GripStyle = ToolStripGripStyle.Hidden;
			this.toolStripExFilter.Image = null;
			this.toolStripExFilter.Items.AddRange(new ToolStripItem[] { this.toolStripPanelItem1 });
			this.toolStripExFilter.Name = "toolStripExFilter";
			this.toolStripExFilter.LauncherClick += this.toolStripExFilter_LauncherClick;

			this.toolStripPanelItem1.CausesValidation = false;
			this.toolStripPanelItem1.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem1.Items.AddRange(new ToolStripItem[] { this.toolStripPanelItem2, this.toolStripButtonSequenceIncludingQuantification, this.toolStripButtonInjectionIncludingQuantification });
			this.toolStripPanelItem1.Name = "toolStripPanelItem1";
			this.toolStripPanelItem1.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem1, "toolStripPanelItem1");
			this.toolStripPanelItem1.Transparent = true;

			this.toolStripPanelItem2.CausesValidation = false;
			this.toolStripPanelItem2.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem2.Items.AddRange(new ToolStripItem[] { this.toolStripButtonSequence, this.toolStripButtonInjection, this.toolStripButtonReportTemplate });
			this.toolStripPanelItem2.Name = "toolStripPanelItem2";
			this.toolStripPanelItem2.Padding = new Padding(0);
			this.toolStripPanelItem2.RowCount = 1;
			this.toolStripPanelItem2.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem2, "toolStripPanelItem2");
			this.toolStripPanelItem2.Transparent = true;

			this.toolStripButtonSequence.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Sequence_16x16;
			resources.ApplyResources(this.toolStripButtonSequence, "toolStripButtonSequence");
			this.toolStripButtonSequence.Name = "toolStripButtonSequence";

			this.toolStripButtonInjection.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Injection_32x32;
			resources.ApplyResources(this.toolStripButtonInjection, "toolStripButtonInjection");
			this.toolStripButtonInjection.Name = "toolStripButtonInjection";

			this.toolStripButtonReportTemplate.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ReportDefinition_16x16;
			resources.ApplyResources(this.toolStripButtonReportTemplate, "toolStripButtonReportTemplate");
			this.toolStripButtonReportTemplate.Name = "toolStripButtonReportTemplate";

			this.toolStripButtonSequenceIncludingQuantification.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Sequence_16x16;
			resources.ApplyResources(this.toolStripButtonSequenceIncludingQuantification, "toolStripButtonSequenceIncludingQuantification");
			this.toolStripButtonSequenceIncludingQuantification.Name = "toolStripButtonSequenceIncludingQuantification";

			this.toolStripButtonInjectionIncludingQuantification.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionStandard_16x16;
			resources.ApplyResources(this.toolStripButtonInjectionIncludingQuantification, "toolStripButtonInjectionIncludingQuantification");
			this.toolStripButtonInjectionIncludingQuantification.Name = "toolStripButtonInjectionIncludingQuantification";

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Name = "ObjectRibbonToolStrip";
			this.m_RibbonPanelMergeContainer.ResumeLayout(false);
			this.m_RibbonPanelMergeContainer.PerformLayout();
			this.toolStripExFilter.ResumeLayout(false);
			this.toolStripExFilter.PerformLayout();
			this.ResumeLayout(false);
		}
	}
} 
