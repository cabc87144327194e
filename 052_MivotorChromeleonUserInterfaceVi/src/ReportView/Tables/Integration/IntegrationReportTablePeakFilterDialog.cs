/*
 * Binds a filter panel for an integration report table to a peak-criteria view model. Three check
 * boxes choose which kinds of peaks appear, and a query control holds optional custom conditions.
 * Control values are read from TableProperties, and user edits are written back through
 * CommandInterface. Two flags stop this round trip from looping: refreshing the controls raises
 * CheckedChanged events that must not write back, and writing to the view model raises
 * StatusChanged events that must not refresh the controls mid-change.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.UserInterface.DataTypeControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal partial class IntegrationReportTablePeakFilterDialog : IntegrationReportTablePropertiesDialog
	{
		#region Construction

		public IntegrationReportTablePeakFilterDialog()
		{
			InitializeComponent();
			m_QueryControl.DefaultRuleType = RuleType.Result;
		}
		#endregion
		#region	Fields

		/// <summary>
		/// True while UpdateControls pushes stored values into the controls; UpdateTableProperties
		/// ignores control events during that time.
		/// </summary>
		private bool m_UpdatingControls;
		/// <summary>
		/// True while a control edit is being written to the view model; UpdateControls does
		/// nothing during that time.
		/// </summary>
		private bool m_UpdatingTableProperties;
		private IPeakCriteriaViewModel m_CommandInterface;
		#endregion
		#region	Properties

		internal IPeakCriteriaViewModel CommandInterface
		{
			get
			{
				return m_CommandInterface;
			}
			// Moves the StatusChanged subscription from the old view model to the new one.
			// Assigning the same instance does nothing, and the controls are refreshed only when a
			// non-null model arrives.
			set
			{
				if(m_CommandInterface != value)
				{
					if(m_CommandInterface != null)
					{
						m_CommandInterface.StatusChanged -= CommandInterface_StatusChanged;
					}
					m_CommandInterface = value;
					if(m_CommandInterface != null)
					{
						m_CommandInterface.StatusChanged += CommandInterface_StatusChanged;
						UpdateControls();
					}
				}
			}
		}
		#endregion
		#region	Methods

		private void UpdateControls()
		{
			if(!m_UpdatingTableProperties)
			{
				try
				{
					m_UpdatingControls = true;
					UpdatePeakTypeFilter();
					UpdateCustomConditions();
				}
				finally
				{
					m_UpdatingControls = false;
				}
			}
		}
		private void UpdatePeakTypeFilter()
		{
			if(TableProperties != null)
			{
				m_IdentifiedPeaksCheckBox.Checked = TableProperties.IncludeIdentifiedPeaks;
				m_UnidentifiedPeaksCheckBox.Checked = TableProperties.IncludeUnidentifiedPeaks;
				m_UndetectedComponentsCheckBox.Checked = TableProperties.IncludeComponentTable;
			}
		}
		/// <summary>
		/// The query control is enabled only while custom conditions are on. Its model is rebuilt
		/// with CustomConditionsHelper.Clone from the stored conditions and the current injection
		/// list's query support, which is null when no environment is reachable.
		/// </summary>
		private void UpdateCustomConditions()
		{
			if(TableProperties != null)
			{
				bool useCustomConditions = TableProperties.UseCustomConditions;
				m_CustomConditionsCheckBox.Checked = useCustomConditions;
				ISupportDataBaseQuery supportDataBaseQuery = TryGetSupportDataBaseQuery();
				m_QueryControl.Enabled = useCustomConditions;
                m_QueryControl.QueryModel = CustomConditionsHelper.Clone(supportDataBaseQuery, TableProperties.CustomConditions);
			}
		}
        private ISupportDataBaseQuery TryGetSupportDataBaseQuery()
        {
            var environment = TryGetEnvironment();
            return environment == null ? null : environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList();
        }
		/// <summary>
		/// Only these two status ids trigger a refresh; any other status change from the view model
		/// is ignored.
		/// </summary>
		private void CommandInterface_StatusChanged(object sender, StatusChangedEventArgs e)
		{
            if (e.StatusId == "TableProperties" || e.StatusId == "CommandTargetListChanged")
			{
				UpdateControls();
			}
		}
		/// <summary>
		/// Passes the new target on to the view model before refreshing, so CommandInterface has to
		/// be set before the command target changes.
		/// </summary>
		protected override void OnCommandTargetChanged()
		{
			base.OnCommandTargetChanged();
			CommandInterface.ChangeCommandTarget = ChangeCommandTarget;
			UpdateControls();
		}
		#endregion
		#region	Control event handlers

		private void IdentifiedPeaksCheckBox_CheckedChanged(object sender, Syncfusion.Windows.Forms.Tools.CheckedChangedEventArgs e)
		{
			UpdateTableProperties(ci => ci.IncludeIdentifiedPeaks = m_IdentifiedPeaksCheckBox.Checked);
		}
		private void UnidentifiedPeaksCheckBox_CheckedChanged(object sender, Syncfusion.Windows.Forms.Tools.CheckedChangedEventArgs e)
		{
			UpdateTableProperties(ci => ci.IncludeUnidentifiedPeaks = m_UnidentifiedPeaksCheckBox.Checked);
		}
		private void UndetectedComponentsCheckBox_CheckedChanged(object sender, Syncfusion.Windows.Forms.Tools.CheckedChangedEventArgs e)
		{
			UpdateTableProperties(ci => ci.IncludeComponentTable = m_UndetectedComponentsCheckBox.Checked);
		}
		private void CustomConditionsCheckBox_CheckedChanged(object sender, Syncfusion.Windows.Forms.Tools.CheckedChangedEventArgs e)
		{
			UpdateTableProperties(ci => EnableCustomConditions(ci, m_CustomConditionsCheckBox.Enabled));
		}
		/// <summary>
		/// Only a validated query is serialized into CustomConditions, so partial or invalid edits
		/// never reach the view model.
		/// </summary>
		private void QueryControl_QueryChanged(object sender, EventArgs e)
		{
			if (m_QueryControl.IsValidated)
			{
				UpdateTableProperties(ci => ci.CustomConditions = CustomConditionsHelper.Serialize(m_QueryControl.QueryModel));
			}
		}
		/// <summary>
		/// When enabling, the control's query model first gets the database query source. After
		/// that, the stored flag and the control's enabled state both follow the check box.
		/// </summary>
		private void EnableCustomConditions(IPeakCriteriaViewModel model, bool enabled)
		{
            if (enabled)
            {
                InitializeQueryModelOfControl();
            }
			model.UseCustomConditions = m_CustomConditionsCheckBox.Checked;
			m_QueryControl.Enabled = m_CustomConditionsCheckBox.Checked;
            var control = m_QueryControl.QueryModel;
            control.AllowFormulaValues = true;
		}
        private void InitializeQueryModelOfControl()
        {
            var control = m_QueryControl.QueryModel;
            if (control != null)
            {
                var database = TryGetSupportDataBaseQuery();
                control.QueryDataSource = database;
                control.AllowFormulaValues = true;
            }
		}
		/// <summary>
		/// This is the single write path for control edits. It is skipped while the controls are
		/// being refreshed, while another write is in progress, or when there is no view model. The
		/// flag is cleared in finally, so an exception from the action does not block later edits.
		/// </summary>
		private void UpdateTableProperties(Action<IPeakCriteriaViewModel> action)
		{
			if(!m_UpdatingControls && !m_UpdatingTableProperties && CommandInterface != null)
			{
				try
				{
					m_UpdatingTableProperties = true;
					action.Invoke(CommandInterface);
				}
				finally
				{
					m_UpdatingTableProperties = false;
				}
			}
		}
		#endregion
	}
}
