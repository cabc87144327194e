using System;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;
using System.Globalization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
	public partial class InjectionFilterRibbonToolStrip : RibbonToolStrip
	{
		public InjectionFilterRibbonToolStrip()
		{
			InitializeComponent();

			// Initialize reference to resources
			toolStripExTableProperties.CollapsedDropDownButtonText = Resources.CollapsedDropDownButtonText_RibbonGroup_InjectionFilter;
			// Set after InitializeComponent so the localized sample type name replaces whatever
			// text the resources applied.
			toolStripButtonIncludeValidation.Text = SampleTypeExtensions.ToLocalizedString(SampleType.Validation);
			// The tooltip format string takes the localized sample type name as its only argument.
			toolStripButtonIncludeValidation.ToolTipText = string.Format(CultureInfo.CurrentCulture, Resources.IncludeValidationToolTipText, SampleType.Validation.ToLocalizedString());
		}

		#region Private Members And Properties

		/// <summary>
		/// The command dispatcher for the summary report
		/// </summary>
		private IInjectionTypesViewModel CommandInterface { get { return ViewModel as IInjectionTypesViewModel; } }

		#endregion
		#region RibbonToolStrip Overided Members

		/// <summary>
		/// This is the main control user interface
		/// </summary>
		public override ToolStripEx ToolStrip
		{
			get { return toolStripExTableProperties; }
		}

		/// <summary>
		/// Create the accelerator keys
		/// </summary>
		/// <param name="accelerator"></param>
		public override void InitAcceleratorKeys(SuperAccelerator accelerator)
		{
			// Init shortcuts for commands that are supported at the VM level
			base.InitAcceleratorKeys(accelerator);

			//  Here is where we set any command shortcuts
			accelerator.SetAccelerator(toolStripButtonIncludeUnknown, "IU");
			accelerator.SetAccelerator(toolStripButtonIncludeStandard, "IS");
			// Accelerator strings are passed exactly as written; Validation uses "IC", not a
			// letter from its name.
			accelerator.SetAccelerator(toolStripButtonIncludeValidation, "IC");
			accelerator.SetAccelerator(toolStripButtonIncludeUnspiked, "IN");
			accelerator.SetAccelerator(toolStripButtonIncludeBlank, "IB");
			accelerator.SetAccelerator(toolStripButtonIncludeSpiked, "IK");
            accelerator.SetAccelerator(toolStripButtonIncludeMatrixBlank, "IM");
		}

		/// <summary>
		/// Initialize the status of all the controls
		/// </summary>
		protected override void UpdateAllControls()
		{
			// CommandInterface is an "as" cast of ViewModel, so this throws if the view model does
			// not implement IInjectionTypesViewModel.
			toolStripButtonIncludeUnknown.Checked = CommandInterface.GetFilterInjectionTypes(SampleType.Unknown);
			toolStripButtonIncludeStandard.Checked = CommandInterface.GetFilterInjectionTypes(SampleType.Standard);
			toolStripButtonIncludeValidation.Checked = CommandInterface.GetFilterInjectionTypes(SampleType.Validation);
            toolStripButtonIncludeMatrixBlank.Checked = CommandInterface.GetFilterInjectionTypes(SampleType.MatrixBlank);
			toolStripButtonIncludeBlank.Checked = CommandInterface.GetFilterInjectionTypes(SampleType.Blank);
			toolStripButtonIncludeSpiked.Checked = CommandInterface.GetFilterInjectionTypes(SampleType.Spiked);
			toolStripButtonIncludeUnspiked.Checked = CommandInterface.GetFilterInjectionTypes(SampleType.Unspiked);
		}

		/// <summary>
		/// Only these two status ids refresh the buttons; any other status is ignored, so filter
		/// changes must be reported as "TableProperties" for the buttons to redraw.
		/// </summary>
		protected override void UpdateControls(String statusId)
		{
			// update command states if table has been updated
			if (statusId == "TableProperties" || statusId == "CommandTargetListChanged")
				UpdateAllControls();
		}

		#endregion
		#region Event Handlers

        /// <summary>
        /// Handles the Click event of the toolStripButtonIncludeUnknown control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void toolStripButtonIncludeUnknown_Click(object sender, EventArgs e)
		{
			// Checked is never toggled by the button itself; it only changes when
			// UpdateAllControls reads it back from the view model. Negating it here therefore asks
			// the view model for the opposite of the currently shown filter state.
			CommandInterface.SetFilterInjectionTypes(SampleType.Unknown, !toolStripButtonIncludeUnknown.Checked);
		}

        /// <summary>
        /// Handles the Click event of the toolStripButtonIncludeStandard control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void toolStripButtonIncludeStandard_Click(object sender, EventArgs e)
		{
			CommandInterface.SetFilterInjectionTypes(SampleType.Standard, !toolStripButtonIncludeStandard.Checked);
		}

        /// <summary>
        /// Handles the Click event of the toolStripButtonIncludeValidation control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void toolStripButtonIncludeValidation_Click(object sender, EventArgs e)
		{
			CommandInterface.SetFilterInjectionTypes(SampleType.Validation, !toolStripButtonIncludeValidation.Checked);
		}

        /// <summary>
        /// Handles the Click event of the toolStripButtonIncludeUnspiked control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void toolStripButtonIncludeUnspiked_Click(object sender, EventArgs e)
		{
			CommandInterface.SetFilterInjectionTypes(SampleType.Unspiked, !toolStripButtonIncludeUnspiked.Checked);
		}

        /// <summary>
        /// Handles the Click event of the toolStripButtonIncludeSpiked control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void toolStripButtonIncludeSpiked_Click(object sender, EventArgs e)
		{
			CommandInterface.SetFilterInjectionTypes(SampleType.Spiked, !toolStripButtonIncludeSpiked.Checked);
		}

        /// <summary>
        /// Handles the Click event of the toolStripButtonIncludeBlank control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void toolStripButtonIncludeBlank_Click(object sender, EventArgs e)
		{
			CommandInterface.SetFilterInjectionTypes(SampleType.Blank, !toolStripButtonIncludeBlank.Checked);
		}

        /// <summary>
        /// Handles the Click event of the toolStripButtonIncludeMatrixBlank control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void toolStripButtonIncludeMatrixBlank_Click(object sender, EventArgs e)
        {
            CommandInterface.SetFilterInjectionTypes(SampleType.MatrixBlank, !toolStripButtonIncludeMatrixBlank.Checked);
        }

        /// <summary>
        /// Handles the LauncherClick event of the toolStripExTableProperties control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void toolStripExTableProperties_LauncherClick(object sender, EventArgs e)
        {
            // The dialog type tells the command target which table properties page to open.
            CommandInterface.ChangeCommandTarget.ShowTableProperties(typeof(SummaryReportTableInjectionFilterDialog));
        }

		#endregion
	}
}
