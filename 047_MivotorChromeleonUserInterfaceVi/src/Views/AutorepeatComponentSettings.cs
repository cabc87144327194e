/*
 * Edits an auto-repeat area's component settings in place. Initialize takes the settings object
 * from the area description, fills the checked list with the available component names, checks the
 * radio button for the stored repeat type, binds the query control to the stored custom condition,
 * and shows the CM6 formula in the current thread's localized form. After that, each control's
 * event handler writes straight back to that same settings object. A radio change sets RepeatType
 * and enables only the matching input. Checking items replaces SelectedComponents, query edits
 * build a new condition, and the text box writes its formula back in invariant form once
 * validated. The handlers rely on the fields that Initialize assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class AutorepeatComponentSettings : UserControl
    {
        /// <summary>
        /// Shared by every event handler, which assign its properties directly, so each edit
        /// reaches the settings as soon as its event fires.
        /// </summary>
        private IAutoRepeatComponentSettings m_AutoRepeatComponentSettings;
        private IAutoRepeatAreaDescription m_AutoRepeatAreaDescription;
        private IDataPresentationEnvironment m_Environment;

        /// <summary>
        /// Set only as the last step of Initialize, so a later call leaves the first description in
        /// place.
        /// </summary>
        private bool m_IsInitialized;

        #region Class functions

        /// <summary>
        /// Constructor
        /// </summary>
        public AutorepeatComponentSettings()
        {
            InitializeComponent();

            // Rules newly added in the query control start with the Sequence rule type.
            customConditionsControl.DefaultRuleType = RuleType.Sequence;
        }
        #endregion
        #region  Public methods
        public bool IsInitialized
        {
            get { return m_IsInitialized; }
        }

        public void Initialize(IAutoRepeatAreaDescription autoRepeatAreaDescription)
        {
            // A repeated call returns before any field or control is touched.
            if (IsInitialized)
            {
                //ignore another initialization
                return;
            }
            m_AutoRepeatComponentSettings = autoRepeatAreaDescription.AutoRepeatComponentSettings;
            m_AutoRepeatAreaDescription = autoRepeatAreaDescription;
            m_Environment = autoRepeatAreaDescription.SheetDescription.Environment;

            InitializeComponentList(m_AutoRepeatComponentSettings);
            // This call only sets Checked and Visible; the Enabled state of the three inputs is
            // set by OnRadioCheckChanged, which uses the fields assigned above.
            InitializeRepeatType(m_AutoRepeatComponentSettings.RepeatType);

            // A direct cast, so it throws InvalidCastException if ResultQuery is not an
            // IQueryDataModel.
            customConditionsControl.QueryModel = (IQueryDataModel)m_AutoRepeatComponentSettings.CustomCondition.ResultQuery;
            customConditionsControl.QueryModel.AllowFormulaValues = true;
            customConditionsControl.QueryModel.QueryDataSource = m_Environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList();

            // The formula is stored in invariant form but shown in the current thread's localized
            // form; OnCustomLegacyConditionValidated converts it back.
            ReportFormula reportFormula = new ReportFormula(ReportFormula.CreateCurrentThreadParserLocalization());
            reportFormula.InvariantFormula = m_AutoRepeatComponentSettings.CustomCM6ConditionFormula;
            textBoxCM6CustomConditions.Text = reportFormula.Formula;

            // The info box is shown when CheckAutorepeatSettings returns false for this area.
            CheckSupportAutorepeating();
            m_IsInitialized = true;
        }

        #endregion
        #region  Private methods
        private void InitializeComponentList(IAutoRepeatComponentSettings autoRepeatComponentSettings)
        {
            checkedListBoxComponents.Items.Clear();
            IList<IComponent> IcomponentsList = autoRepeatComponentSettings.GetAvailableComponents();
            // Names are compared as strings, and only the first occurrence of each is added.
            // Example: available components A, A, B with SelectedComponents [B] yields the items A
            // unchecked and B checked.
            foreach (IComponent component in IcomponentsList)
            {
                string componentName = component.Name.ToString();
                if (!checkedListBoxComponents.Items.Contains(componentName))
                {
                    //in cm6 one section can has some ICromatograms with the same component
                    if (autoRepeatComponentSettings.SelectedComponents.Contains(componentName))
                    {
                        checkedListBoxComponents.Items.Add(componentName, true);
                    }
                    else
                    {
                        checkedListBoxComponents.Items.Add(componentName, false);
                    }
                }
            }
        }

        private void InitializeRepeatType(ComponentRepeatType componentRepeatType)
        {
            // The first switch covers three repeat types. The CM6 type is handled apart below
            // because its radio and text box also change visibility.
            switch (componentRepeatType)
            {
                case ComponentRepeatType.RepeatAllComponents:
                    radioButtonAdvRepeatAllComponents.Checked = true;
                    break;

                case ComponentRepeatType.RepeatSelectedComponents:
                    radioButtonAdvRepeatSelectedComponents.Checked = true;
                    break;

                case ComponentRepeatType.RepeatComponentUnderCertainConditions:
                    radioButtonAdvRepeatUnderCertainConditions.Checked = true;
                    break;
            }

            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (componentRepeatType)
            {
                // The CM6 radio and its text box become visible only when that type is already
                // stored, so it cannot be newly chosen for another type.
                case ComponentRepeatType.RepeatComponentUnderCertainCM6Conditions:
                    radioButtonAdvRepeatUnderCertainCM6CustomConditions.Checked = true;
                    radioButtonAdvRepeatUnderCertainCM6CustomConditions.Visible = true;
                    textBoxCM6CustomConditions.Visible = true;
                    break;
                default:
                    radioButtonAdvRepeatUnderCertainCM6CustomConditions.Visible = false;
                    textBoxCM6CustomConditions.Visible = false;
                    // The query control's height is set to 147 whenever the CM6 inputs are hidden.
                    customConditionsControl.Height = 147;
                    break;
            }
        }

        /// <summary>
        /// Builds a new list in checked-item order on each read, so the settings never keep a
        /// reference to the list box's own collection.
        /// </summary>
        private IList<string> SelectedComponents
        {
            get
            {
                IList<string> list = new List<string>();
                foreach (string componentName in checkedListBoxComponents.CheckedItems)
                {
                    list.Add(componentName);
                }
                return list;
            }
        }

        public void CheckSupportAutorepeating()
        {
            // Called again after every radio change, so the info box follows the current repeat
            // type.
            autorepeatInfoBox.Visible = !autorepeatInfoBox.CheckAutorepeatSettings(m_AutoRepeatAreaDescription);
        }

        #endregion
        #region Events
        private void OnRadioCheckChanged(object sender, EventArgs e)
        {
            // Each branch also requires the sender to be checked. When the previously selected
            // radio raises its unchecking event, no branch matches and only
            // CheckSupportAutorepeating runs.
            if ((sender == radioButtonAdvRepeatAllComponents) && radioButtonAdvRepeatAllComponents.Checked)
            {
                m_AutoRepeatComponentSettings.RepeatType = ComponentRepeatType.RepeatAllComponents;
                textBoxCM6CustomConditions.Enabled = false;
                checkedListBoxComponents.Enabled = false;
                customConditionsControl.Enabled = false;
            }
            else if ((sender == radioButtonAdvRepeatSelectedComponents) && radioButtonAdvRepeatSelectedComponents.Checked)
            {
                m_AutoRepeatComponentSettings.RepeatType = ComponentRepeatType.RepeatSelectedComponents;
                textBoxCM6CustomConditions.Enabled = false;
                checkedListBoxComponents.Enabled = true;
                customConditionsControl.Enabled = false;
            }
            else if ((sender == radioButtonAdvRepeatUnderCertainConditions) && radioButtonAdvRepeatUnderCertainConditions.Checked)
            {
                m_AutoRepeatComponentSettings.RepeatType = ComponentRepeatType.RepeatComponentUnderCertainConditions;
                textBoxCM6CustomConditions.Enabled = false;
                checkedListBoxComponents.Enabled = false;
                customConditionsControl.Enabled = true;
            }
            else if ((sender == radioButtonAdvRepeatUnderCertainCM6CustomConditions) && radioButtonAdvRepeatUnderCertainCM6CustomConditions.Checked)
            {
                m_AutoRepeatComponentSettings.RepeatType = ComponentRepeatType.RepeatComponentUnderCertainCM6Conditions;
                textBoxCM6CustomConditions.Enabled = true;
                checkedListBoxComponents.Enabled = false;
                customConditionsControl.Enabled = false;
            }
            CheckSupportAutorepeating();
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Replaces the whole stored list with the names checked at this moment, not just the
            // item that changed.
            m_AutoRepeatComponentSettings.SelectedComponents = SelectedComponents;
        }

        private void OnCustomConditionChanged(object sender, EventArgs e)
        {
            // A new condition wraps the current query model; the `as` cast passes null if the
            // model is not an IInjectionQueryDataModel.
            m_AutoRepeatComponentSettings.CustomCondition = new ResultQueryCondition(customConditionsControl.QueryModel as IInjectionQueryDataModel);
        }

        private void OnCustomLegacyConditionValidated(object sender, EventArgs e)
        {
            //For CM6 Legacy
            ReportFormula reportFormula = new ReportFormula(ReportFormula.CreateCurrentThreadParserLocalization(), textBoxCM6CustomConditions.Text);
            // Runs on Validated, after focus leaves the box and validation succeeds, converting
            // the localized text back to the invariant form that Initialize read.
            m_AutoRepeatComponentSettings.CustomCM6ConditionFormula = reportFormula.InvariantFormula;
        }

        #endregion
    }
}
