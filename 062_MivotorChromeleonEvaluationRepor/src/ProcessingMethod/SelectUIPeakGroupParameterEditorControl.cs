/*
 * Lets the user choose how an unidentified peak group is picked (by name, by group or by number)
 * and shows the matching input control. The name combo box serves both the by-name and by-group
 * modes, and the numeric box serves by-number; the card layout shows one at a time. FillControls
 * copies a SelectUIPeakGroupParameters container into the controls, and GetValues copies the
 * controls back into it. While FillControls runs, event handling is off so that loading values
 * does not raise OnParameterChanged. After that, a mode change or a validated edit raises it.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Editor;
using System;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    internal partial class SelectUIPeakGroupParameterEditorControl : BaseParameterEditorControl
    {
        /// <summary>
        /// Cleared only inside FillControls, so that text and value changes made by code are not
        /// reported as user edits through OnParameterChanged.
        /// </summary>
        private bool m_HandleControlEvents = true;
        private const string ByNameCardName = "ByNameCardName";
        private const string ByNumberCardName = "ByNumberCardName";

        public SelectUIPeakGroupParameterEditorControl()
        {
            InitializeComponent();

            // Fills the selection-mode list from the enum; GetModeSelectedInUI casts
            // SelectedEnumValue back to this same type.
            enumComboBoxSelectionMode.EnumType = typeof(SelectUIPeakGroupParameters.ModeEnum);

            // Replaces the card names loaded from resources with the constants that FillControls
            // assigns to SelectedCard, so the two always match.
            cardLayout.SetCardName(this.comboBoxAdvName, ByNameCardName);
            cardLayout.SetCardName(this.numericUpDownByNumber, ByNumberCardName);
        }

        /// <summary>
        /// Fills the parameter specific controls.
        /// </summary>
        protected override void FillControls(Mivotor.Common.ReportFormula.Categories.IParameterContainer iparameters)
        {
            m_HandleControlEvents = false;

            // Expects a SelectUIPeakGroupParameters container; any other type becomes null here
            // and the next line fails.
            var parameters = iparameters as SelectUIPeakGroupParameters;

            enumComboBoxSelectionMode.SelectedEnumValue = parameters.Mode;

            switch (parameters.Mode)
            {
                case SelectUIPeakGroupParameters.ModeEnum.ByName:
                    cardLayout.SelectedCard = ByNameCardName;
                    ParameterEditorControlUtilities.FillWithUnidentifiedPeakGroupsNames(Context, comboBoxAdvName);
                    this.comboBoxAdvName.Text = parameters.Name;
                    break;

                case SelectUIPeakGroupParameters.ModeEnum.ByGroup:
                    // Same card as by-name, but the list holds group names and the text comes from
                    // GroupName instead of Name.
                    cardLayout.SelectedCard = ByNameCardName;
                    ParameterEditorControlUtilities.FillWithUnidentifedPeakGroupsGroupNames(Context, comboBoxAdvName);
                    this.comboBoxAdvName.Text = parameters.GroupName;
                    break;

                case SelectUIPeakGroupParameters.ModeEnum.ByNumber:
                    cardLayout.SelectedCard = ByNumberCardName;
                    // The designer limits this box to the range 1 to 999, with a starting value of
                    // 1.
                    ParameterEditorControlUtilities.SafeSetValue(this.numericUpDownByNumber, parameters.Number);
                    break;
            }

            m_HandleControlEvents = true;
        }

        /// <summary>
        /// Gets the parameter specific control values.
        /// </summary>
        protected override void GetValues(Mivotor.Common.ReportFormula.Categories.IParameterContainer iparameters)
        {
            var parameters = iparameters as SelectUIPeakGroupParameters;

            // The mode comes from the combo box, not from the container, and only the field for
            // that mode is written below; the fields of the other modes keep their earlier values.
            parameters.Mode = GetModeSelectedInUI();

            switch (parameters.Mode)
            {
                case SelectUIPeakGroupParameters.ModeEnum.ByGroup:
                    parameters.GroupName = this.comboBoxAdvName.Text;
                    break;

                case SelectUIPeakGroupParameters.ModeEnum.ByName:
                    parameters.Name = this.comboBoxAdvName.Text;
                    break;

                case SelectUIPeakGroupParameters.ModeEnum.ByNumber:
                    // The cast to int drops any fraction of the displayed decimal.
                    parameters.Number = (int)ParameterEditorControlUtilities.GetDisplayedValue(this.numericUpDownByNumber);
                    break;
            }
        }

        /// <summary>
        /// Runs only for user changes. By-name or by-group prefills the combo box with the first
        /// sorted distinct value; by-number leaves the numeric box as it is.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_HandleControlEvents)
            {
                GetModeSelectedInUI();

                switch (GetModeSelectedInUI())
                {
                    case SelectUIPeakGroupParameters.ModeEnum.ByName:
                        this.comboBoxAdvName.Text = FirstOrEmpty(pg => pg.Name.Value);
                        break;

                    case SelectUIPeakGroupParameters.ModeEnum.ByGroup:
                        this.comboBoxAdvName.Text = FirstOrEmpty(pg => pg.Group.Value);
                        break;
                }

                OnParameterChanged();
            }
        }

        /// <summary>
        /// Applies the selector to every unidentified peak group, drops duplicates and sorts with
        /// the default string comparer. For groups named "B", "A", "B" this returns "A". With no
        /// groups, or when the first value is null, it returns an empty string.
        /// </summary>
        private string FirstOrEmpty(Func<IUnidentifiedPeakGroup, string> selector)
        {
            string name = ParameterEditorControlUtilities.GetUnidentifiedPeakGroups(Context).Select(pg => selector(pg)).Distinct().OrderBy(s => s).FirstOrDefault();

            if (string.IsNullOrEmpty(name))
            {
                name = string.Empty;
            }

            return name;
        }

        /// <summary>
        /// Gets the user selected mode.
        /// </summary>
        private SelectUIPeakGroupParameters.ModeEnum GetModeSelectedInUI()
        {
            return (SelectUIPeakGroupParameters.ModeEnum)this.enumComboBoxSelectionMode.SelectedEnumValue;
        }

        /// <summary>
        /// Shared by the name combo box and the numeric box; fires once an edited control has lost
        /// focus and passed validation.
        /// </summary>
        private void OnValidated(object sender, EventArgs e)
        {
            if (m_HandleControlEvents)
            {
                OnParameterChanged();
            }
        }
    }
}
