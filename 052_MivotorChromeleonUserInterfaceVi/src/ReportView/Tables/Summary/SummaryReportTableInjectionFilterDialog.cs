/*
 * Keeps a user control's injection filter in step with an IInjectionFilterViewModel in both
 * directions. When the view model reports a relevant status change, UpdateStatus copies the stored
 * sample-type flags into the checkbox control and the stored custom-condition XML into the query
 * control. When the user edits either control, the handlers write the change back through the view
 * model. Two flags stop each direction from echoing into the other. CommandInterface must be
 * assigned before ChangeCommandTarget is read or set, because both accessors dereference it.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    internal partial class SummaryReportTableInjectionFilterDialog : UserControl, IObjectWithChangeCommandTarget
    {
        /// <summary>
        /// View model that holds the filter state; setting it moves the StatusChanged subscription
        /// to the new instance.
        /// </summary>
        private IInjectionFilterViewModel m_CommandInterface;
        /// <summary>
        /// True while this control writes into the view model, so the StatusChanged raised by that
        /// write does not reload the controls.
        /// </summary>
        private bool m_UpdatingTableProperties;
        /// <summary>
        /// True while model values are pushed into the child controls, so their change events are
        /// not written back.
        /// </summary>
        private bool m_UpdatingControls;
  
        #region Public Members
        internal IInjectionFilterViewModel CommandInterface
        {
            get
            {
                return m_CommandInterface;
            }
            set
            {
                if (m_CommandInterface != value)
                {
                    // Unsubscribing the old instance stops it from still driving this control
                    // after replacement.
                    if (m_CommandInterface != null)
                        m_CommandInterface.StatusChanged -= CommandInterface_StatusChanged;
                    m_CommandInterface = value;
                    if (m_CommandInterface != null)
                        m_CommandInterface.StatusChanged += CommandInterface_StatusChanged;
                }
            }
        }
        #endregion

        #region IObjectWithChangeCommandTarget Members

        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return CommandInterface.ChangeCommandTarget;
            }
            set
            {
                CommandInterface.ChangeCommandTarget = value;
                // A new target may carry different filter settings, so the controls are reloaded.
                UpdateStatus();
            }
        }
        #endregion

        public SummaryReportTableInjectionFilterDialog()
        {
            InitializeComponent();
        }

        private void UpdateStatus()
        {
            // Skips the reload when the change came from this control's own write.
            if (m_UpdatingTableProperties)
                return;
            try
            {
                m_UpdatingControls = true;

                UpdateInjectionTypeFilterControl();
                UpdateCustomInjectionFilterControl();
            }
            finally
            {
                // Resetting in finally keeps later user edits from being ignored if an update
                // throws.
                m_UpdatingControls = false;
            }
        }

        #region Injection Filter Management

        /// <summary>
        /// Each checkbox shows whether the view model's filter currently includes that sample type.
        /// </summary>
        private void UpdateInjectionTypeFilterControl()
        {
            // The checkbox names do not all match the sample types: MatrixBlank maps to Matrix,
            // BlankRun to Blank.
            injectionTypeFilterControl.TypeUnknownChecked = CommandInterface.GetFilterInjectionTypes(SampleType.Unknown);
            injectionTypeFilterControl.TypeStandardChecked = CommandInterface.GetFilterInjectionTypes(SampleType.Standard);
            injectionTypeFilterControl.TypeValidationChecked = CommandInterface.GetFilterInjectionTypes(SampleType.Validation);
            injectionTypeFilterControl.TypeMatrixBlankChecked = CommandInterface.GetFilterInjectionTypes(SampleType.Matrix);
            injectionTypeFilterControl.TypeBlankRunChecked = CommandInterface.GetFilterInjectionTypes(SampleType.Blank);
            injectionTypeFilterControl.TypeSpikedChecked = CommandInterface.GetFilterInjectionTypes(SampleType.Spiked);
            injectionTypeFilterControl.TypeUnspikedChecked = CommandInterface.GetFilterInjectionTypes(SampleType.Unspiked);
        }
        #endregion

        #region CustomConditions
        private void UpdateCustomInjectionFilterControl()
        {
            // Stored XML is turned back into a query model bound to the query for the current
            // injection list.
            IInjectionQueryDataModel queryDataModel =
                CustomConditionsHelper.Deserialize(CommandInterface.GetOrCreateSupportDataBaseQueryForCurrentInjectionList(),
                CommandInterface.CustomConditionsXml);


            // A null result means no custom conditions are active, so the control is disabled but
            // keeps its current model.
            if (queryDataModel == null)
            {
                customInjectionFilterControl.CustomConditionsEnabled = false;
                if (customInjectionFilterControl.QueryModel != null)
                    customInjectionFilterControl.QueryModel.AllowFormulaValues = true;
            }
            else
            {
                customInjectionFilterControl.CustomConditionsEnabled = true;
                customInjectionFilterControl.QueryModel = queryDataModel;
            }
            // The data source is refreshed on every update, whether the model is the existing one
            // or a newly deserialized one.
            if (customInjectionFilterControl.QueryModel != null)
            {
                customInjectionFilterControl.QueryModel.QueryDataSource = CommandInterface.GetOrCreateSupportDataBaseQueryForCurrentInjectionList();
                ForceRebuildOfCustomConditionsBinding();
            }
        }

        /// <summary>
        /// Assigning null first makes the final assignment a real change, even though the same
        /// instance is set again.
        /// </summary>
        private void ForceRebuildOfCustomConditionsBinding()
        {
            var model = customInjectionFilterControl.QueryModel;
            customInjectionFilterControl.QueryModel = null;
            customInjectionFilterControl.QueryModel = model;
        }
        #endregion

        #region Event Handling

        private void CommandInterface_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Only these two status ids trigger a reload; all other ids are ignored.
            if (e.StatusId == "TableProperties" || e.StatusId == "CommandTargetListChanged")
                UpdateStatus();
        }

        private void OnInjectionTypeCheckBoxChanged(object sender, InjectionTypeFilterControl.InjectionTypeChangedEventArgs e)
        {
            if (m_UpdatingControls)
                return;

            EnableFilterInjectionType(e.InjectionType, e.Value);
        }

        private void OnCustomConditionsQueryChanged(object sender, EventArgs e)
        {
            if (m_UpdatingControls)
                return;

            // Only a validated query is written back, so invalid intermediate edits are not
            // stored.
            if (this.customInjectionFilterControl.IsValidated)
                SetCustomConditions();
        }

        private void OnCustomConditionEnableChanged(object sender, EventArgs e)
        {
            if (m_UpdatingControls)
            {
                return;
            }
            // Toggling enablement writes back without the validation check, which lets the
            // conditions be cleared.
            SetCustomConditions();
        }

        #endregion

        #region Property Modification
        /// <summary>
        /// Disabled conditions are stored as null XML; UpdateCustomInjectionFilterControl reads
        /// that back as a null model.
        /// </summary>
        private void SetCustomConditions()
        {
            try
            {
                m_UpdatingTableProperties = true;
                if (customInjectionFilterControl.CustomConditionsEnabled)
                {
                    CommandInterface.CustomConditionsXml = CustomConditionsHelper.Serialize(customInjectionFilterControl.QueryModel);
                }
                else
                {
                    CommandInterface.CustomConditionsXml = null;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported rather than rethrown, and the finally block still clears the
                // flag.
                ChromeleonExceptionHandler.ReportError(ex);
            }
            finally
            {
                m_UpdatingTableProperties = false;
            }
        }

        private void EnableFilterInjectionType(SampleType sampleType, bool value)
        {
            try
            {
                m_UpdatingTableProperties = true;
                CommandInterface.SetFilterInjectionTypes(sampleType, value);
            }
            finally
            {
                m_UpdatingTableProperties = false;
            }
        }

        #endregion
    }
}
