/*
 * Edits the peak selection of an autorepeat area: whether identified and unidentified peaks are
 * included, whether peaks are rejected by a query condition, and whether they are rejected by a
 * legacy text formula. Initialize copies values from the description's peak settings into the
 * controls once, then marks the control initialized. After that, the event handlers write each
 * control change straight back into the same settings object. Initialize must run before
 * CheckSupportAutorepeating or any handler, because they use the fields it fills. The legacy
 * formula controls are shown only if the legacy rejection flag is already set when Initialize
 * runs.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	public partial class AutorepeatPeakSettings : UserControl
	{
		#region Private variables

		/// <summary>
		/// This is the settings object every handler writes into. It is taken from the area
		/// description in Initialize.
		/// </summary>
		IAutoRepeatPeakSettings m_AutoRepeatPeakSettings;
		IAutoRepeatAreaDescription m_AutoRepeatAreaDescription;
		IDataPresentationEnvironment m_Environment;
		/// <summary>
		/// This flag guards the checkbox handler so that loading values does not count as user
		/// edits.
		/// </summary>
		private bool m_IsInitialized = false;

		#endregion

		#region Constructor

		public AutorepeatPeakSettings()
		{
			InitializeComponent();

			// Set the rule type of the query control to PeakQuery.
			this.customConditionsControl.DefaultRuleType = Mivotor.Chromeleon.Common.InjectionQuery.RuleType.Result;
		}

		#endregion

		#region Public members

		public bool IsInitialized
		{
			get { return m_IsInitialized; }
		}

		public void Initialize(IAutoRepeatAreaDescription autoRepeatAreaDescription)
		{
			// Later calls are ignored, even with a different description, so the first description
			// binds the control for good.
			if (this.IsInitialized) return;

			m_AutoRepeatPeakSettings = autoRepeatAreaDescription.AutoRepeatPeakSettings;
			m_AutoRepeatAreaDescription = autoRepeatAreaDescription;
			m_Environment = autoRepeatAreaDescription.SheetDescription.Environment;

			// Set initial values
			this.checkBoxIdentifiedPeaks.Checked = m_AutoRepeatPeakSettings.IncludeIdentifiedPeaks;
			this.checkBoxUnidentifiedPeaks.Checked = m_AutoRepeatPeakSettings.IncludeUnidentifiedPeaks;

			// Legacy condiiton
			this.checkBoxRejectPeaksByCustomConditions.Checked = m_AutoRepeatPeakSettings.RejectPeaksByCustomConditions;
			this.checkBoxRejectPeaksByCustomCM6Conditions.Checked = m_AutoRepeatPeakSettings.RejectPeaksByCustomCM6Conditions;

			// Custom condition
			this.customConditionsControl.Enabled = m_AutoRepeatPeakSettings.RejectPeaksByCustomConditions;
			// The stored result query is given to the query control as its model, with formula
			// values allowed and the current injection list's support query as data source.
			this.customConditionsControl.QueryModel = (Common.InjectionQuery.IQueryDataModel)m_AutoRepeatPeakSettings.CustomCondition.ResultQuery;
			this.customConditionsControl.QueryModel.AllowFormulaValues = true;
			this.customConditionsControl.QueryModel.QueryDataSource = m_Environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList();

			// Legacy condition
			Mivotor.Common.ReportFormula.ReportFormula reportFormula = new Mivotor.Common.ReportFormula.ReportFormula(Mivotor.Common.ReportFormula.ReportFormula.CreateCurrentThreadParserLocalization());

			// The formula is stored in invariant form and shown in the current thread's
			// localization. OnCustomLegacyConditionValidated does the reverse conversion.
			reportFormula.InvariantFormula = m_AutoRepeatPeakSettings.CustomCM6ConditionFormula;
			this.textBoxCM6CustomConditions.Text = reportFormula.Formula;

			// Showing/Hiding the legacy condition controls
			if (m_AutoRepeatPeakSettings.RejectPeaksByCustomCM6Conditions)
			{
				this.checkBoxRejectPeaksByCustomCM6Conditions.Checked = true;
				this.checkBoxRejectPeaksByCustomCM6Conditions.Visible = true;
				this.textBoxCM6CustomConditions.Visible = true;
			}
			else
			{
				this.checkBoxRejectPeaksByCustomCM6Conditions.Visible = false;
				this.textBoxCM6CustomConditions.Visible = false;
				// This branch runs when the legacy formula controls are hidden at initialization.
				this.customConditionsControl.Height = 214;
			}

			// Check if we have possible autorepeat settings
			this.CheckSupportAutorepeating();

			m_IsInitialized = true;
		}

		/// <summary>
		/// The info box is visible exactly when CheckAutorepeatSettings returns false, so its text
		/// always explains a current failure.
		/// </summary>
		public void CheckSupportAutorepeating()
		{
			// Show the info box if the settings are not supported
			this.autorepeatInfoBox.Visible = !this.autorepeatInfoBox.CheckAutorepeatSettings(m_AutoRepeatAreaDescription);
		}

		#endregion

		#region Event Handling

		private void OnCheckedChanged(object sender, Syncfusion.Windows.Forms.Tools.CheckedChangedEventArgs e)
		{
			// Setting Checked in Initialize can raise this event. The guard stops those loaded
			// values from being written back while they are still being loaded.
			if (!this.IsInitialized) return;

			// We can ignore the passed in check states because each checkbox has its own
			// state and we can just store the state of each one individually

			if (sender == this.checkBoxIdentifiedPeaks)
			{
				m_AutoRepeatPeakSettings.IncludeIdentifiedPeaks = this.checkBoxIdentifiedPeaks.Checked;
			}
			else if (sender == this.checkBoxUnidentifiedPeaks)
			{
				m_AutoRepeatPeakSettings.IncludeUnidentifiedPeaks = this.checkBoxUnidentifiedPeaks.Checked;
			}
			else if (sender == this.checkBoxRejectPeaksByCustomConditions)
			{
				// After one reject flag changes, the other checkbox and its editor are read back
				// from the settings rather than left alone. This keeps the screen matching
				// whatever the settings report for both flags.
				m_AutoRepeatPeakSettings.RejectPeaksByCustomConditions = checkBoxRejectPeaksByCustomConditions.Checked;
				this.customConditionsControl.Enabled = checkBoxRejectPeaksByCustomConditions.Checked;
				this.textBoxCM6CustomConditions.Enabled = m_AutoRepeatPeakSettings.RejectPeaksByCustomCM6Conditions;
				this.checkBoxRejectPeaksByCustomCM6Conditions.Checked = m_AutoRepeatPeakSettings.RejectPeaksByCustomCM6Conditions;
			}
			else if (sender == this.checkBoxRejectPeaksByCustomCM6Conditions)
			{
				m_AutoRepeatPeakSettings.RejectPeaksByCustomCM6Conditions = checkBoxRejectPeaksByCustomCM6Conditions.Checked;
				this.textBoxCM6CustomConditions.Enabled = m_AutoRepeatPeakSettings.RejectPeaksByCustomCM6Conditions;
				this.customConditionsControl.Enabled = m_AutoRepeatPeakSettings.RejectPeaksByCustomConditions;
				this.checkBoxRejectPeaksByCustomConditions.Checked = m_AutoRepeatPeakSettings.RejectPeaksByCustomConditions;
			}
		}

		private void OnCustomConditionChanged(object sender, EventArgs e)
		{
			// The as cast yields null when the model does not implement IInjectionQueryDataModel,
			// and that null is what gets wrapped. This handler has no initialization guard.
			m_AutoRepeatPeakSettings.CustomCondition = new ResultQueryCondition((object)this.customConditionsControl.QueryModel as Common.InjectionQuery.IInjectionQueryDataModel);
		}

		private void OnCustomLegacyConditionValidated(object sender, EventArgs e)
		{
			// The text is parsed in the current thread's localization, and only its invariant form
			// is stored. This runs on Validated, so typing alone changes nothing until focus
			// leaves the box.
			ReportFormula reportFormula = new ReportFormula(ReportFormula.CreateCurrentThreadParserLocalization(), this.textBoxCM6CustomConditions.Text);

			m_AutoRepeatPeakSettings.CustomCM6ConditionFormula = reportFormula.InvariantFormula;
		}

		#endregion
	}
}
