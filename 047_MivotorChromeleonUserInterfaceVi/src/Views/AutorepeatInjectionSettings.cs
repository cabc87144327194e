/*
 * Edits a report area's autorepeat injection settings in place. Initialize copies the repeat
 * limit, the injection-type flags and the custom query from the settings object into the child
 * controls. After that, each change event writes the edited value straight back to that same
 * settings object. Every handler ignores events until Initialize has finished, so the values
 * loaded during initialization are not written back, and no edit is stored before Initialize is
 * called.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class AutorepeatInjectionSettings : UserControl
    {
        /// <summary>
        /// Settings object that every handler writes into; it is taken from the area description in
        /// Initialize and is null until then.
        /// </summary>
        private IAutoRepeatInjectionSettings m_AutoRepeatInjectionSettings;
        /// <summary>
        /// Kept so CheckSupportAutorepeating can check the area description again after
        /// initialization.
        /// </summary>
        private IAutoRepeatAreaDescription m_AutoRepeatAreaDescription;
        private DataPresentation.Frame.IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Set only as the last step of Initialize; every event handler returns early while it is
        /// false.
        /// </summary>
        private bool m_IsInitialized;

        #region Instance Lifecycle

        public AutorepeatInjectionSettings()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public bool IsInitialized
        {
            get
            {
                return m_IsInitialized;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Runs only once, because a second call returns at once, so the control cannot be bound to
        /// another area description later. Setting the child controls below raises their change
        /// events, and the handlers ignore those events because m_IsInitialized is still false.
        /// </summary>
        public void Initialize(IAutoRepeatAreaDescription autoRepeatAreaDescription)
        {
            if (this.IsInitialized)
            {
                return;
            }

            this.m_AutoRepeatInjectionSettings = autoRepeatAreaDescription.AutoRepeatInjectionSettings;
            this.m_AutoRepeatAreaDescription = autoRepeatAreaDescription;
            this.m_Environment = autoRepeatAreaDescription.SheetDescription.Environment;

            this.checkBoxAdvLimitNumberOfRepeats.Checked = m_AutoRepeatInjectionSettings.LimitNumberOfRepeats;
            // The designer limits this control to the range 1 to 9999.
            this.numericUpDownMaxRepeats.Value = m_AutoRepeatInjectionSettings.MaximumNumberOfRepeats;

            this.injectionTypeFilterControl.TypeBlankRunChecked = m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeBlankRunInjections;
            this.injectionTypeFilterControl.TypeMatrixBlankChecked = m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeMatrixBlankInjections;
            this.injectionTypeFilterControl.TypeSpikedChecked = m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeSpikedInjections;
            this.injectionTypeFilterControl.TypeStandardChecked = m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeStandardInjections;
            this.injectionTypeFilterControl.TypeUnknownChecked = m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeUnknownInjections;
            this.injectionTypeFilterControl.TypeUnspikedChecked = m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeUnspikedInjections;
            this.injectionTypeFilterControl.TypeValidationChecked = m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeValidationInjections;

            this.customInjectionFilterControl.CustomConditionsEnabled = m_AutoRepeatInjectionSettings.CustomCondition.Enabled;
            // The query model is assigned first, so that formula values and the data source are
            // then set on the model the control now holds.
            this.customInjectionFilterControl.QueryModel = m_AutoRepeatInjectionSettings.CustomCondition.InjectionQuery;
            customInjectionFilterControl.QueryModel.AllowFormulaValues = true;
            // Gives the custom query the data source for the current injection list, taken from
            // the environment.
            customInjectionFilterControl.QueryModel.QueryDataSource = m_Environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList();

            // The info box is refreshed before the flag is set, so it reflects the freshly loaded
            // settings.
            this.CheckSupportAutorepeating();
            m_IsInitialized = true;
        }

        /// <summary>
        /// Shows the info box only when CheckAutorepeatSettings returns false for the area
        /// description; being public, it can be called again to refresh the box.
        /// </summary>
        public void CheckSupportAutorepeating()
        {
            this.autorepeatInfoBox.Visible = !autorepeatInfoBox.CheckAutorepeatSettings(m_AutoRepeatAreaDescription);
        }

        #endregion

        #region Event Handling

        private void OnCheckStateChanged(object sender, EventArgs e)
        {
            if (!this.IsInitialized)
            {
                return;
            }
            
            if (sender == this.checkBoxAdvLimitNumberOfRepeats)
            {
                m_AutoRepeatInjectionSettings.LimitNumberOfRepeats = this.checkBoxAdvLimitNumberOfRepeats.Checked;
                // The repeat count and its label can be edited only while the limit is on.
                // MaximumNumberOfRepeats itself is not touched here, so it keeps its last value
                // when the box is unchecked.
                this.numericUpDownMaxRepeats.Enabled = this.checkBoxAdvLimitNumberOfRepeats.Checked;
                this.labelLimitNumberOfRepeats.Enabled = this.checkBoxAdvLimitNumberOfRepeats.Checked;
            }
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            if (!this.IsInitialized)
            {
                return;
            }

            if (sender == this.numericUpDownMaxRepeats)
            {
                // Convert.ToInt32 rounds the decimal to the nearest integer; within the designer
                // range of 1 to 9999 it cannot overflow.
                m_AutoRepeatInjectionSettings.MaximumNumberOfRepeats = Convert.ToInt32(this.numericUpDownMaxRepeats.Value);
            }
        }

        private void OnInjectionTypeCheckBoxChanged(object sender, InjectionTypeFilterControl.InjectionTypeChangedEventArgs e)
        {
            if (!this.IsInitialized)
            {
                return;
            }

            // Each of the seven listed sample types maps to one include flag; any other SampleType
            // value matches no case and changes nothing.
            switch (e.InjectionType)
            { 
                case SampleType.Blank:
                    m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeBlankRunInjections = e.Value;
                    break;
                case SampleType.MatrixBlank:
                    m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeMatrixBlankInjections = e.Value;
                    break;
                case SampleType.Spiked:
                    m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeSpikedInjections = e.Value;
                    break;
                case SampleType.Standard:
                    m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeStandardInjections = e.Value;
                    break;
                case SampleType.Unknown:
                    m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeUnknownInjections = e.Value;
                    break;
                case SampleType.Unspiked:
                    m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeUnspikedInjections = e.Value;
                    break;
                case SampleType.Validation:
                    m_AutoRepeatInjectionSettings.InjectionTypeCondition.IncludeValidationInjections = e.Value;
                    break;
            }
        }

        private void OnCustomConditionChanged(object sender, EventArgs e)
        {
            if (!this.IsInitialized)
            {
                return;
            }

            // Both the query-changed and the enabled-changed events come here, and each builds a
            // new condition from the current enabled flag and query, replacing the whole
            // CustomCondition.
            m_AutoRepeatInjectionSettings.CustomCondition = new InjectionQueryCondition(
                this.customInjectionFilterControl.CustomConditionsEnabled,
                this.customInjectionFilterControl.QueryModel);
        }

        #endregion

    }
}
