/*
 * Edits an IAutoRepeatAreaDescription in place. Initialize copies its state into the controls
 * once, and after that each event handler writes the user's change straight back into the same
 * description. The radio buttons pick the repeat type, and the type decides which other controls
 * are enabled, what the items-per-group label says, and which sort formula is loaded from a
 * per-type table. That table starts with built-in formulas and takes any non-empty formula the
 * description already holds or the user commits, so switching back to a type brings back its last
 * formula. Every change handler except the formula editor button returns early until Initialize
 * has finished, so filling the controls does not write back into the description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// User control that handles the General Autorepeating settings.
    /// </summary>
    public partial class AutorepeatGeneralSettings : UserControl
    {
        /// <summary>
        /// Built-in sort formulas; the constructor puts one into the per-type table for each repeat
        /// type except DoNotRepeat.
        /// </summary>
        private const string DefaultChannelSortFormula = "chm.channel";
        private const string DefaultInjectionSortFormula = "injection.number";
        private const string DefaultPeakSortFormula = "peak.retention_time";
        private const string DefaultComponentSortFormula = "component.retention_time";

        /// <summary>
        /// Stores the default sorting formula for each autorepeating type.
        /// </summary>
        private readonly Dictionary<AutoRepeatType, string> m_DefaultSortFormulas =
            new Dictionary<AutoRepeatType, string>();

        /// <summary>
        /// Set once by Initialize and never replaced; every handler writes user changes directly
        /// into this object, and it stays null before Initialize.
        /// </summary>
        private IAutoRepeatAreaDescription m_AutoRepeatAreaDescription;
        /// <summary>
        /// Set as the very last step of Initialize; it makes Initialize run only once and keeps the
        /// handlers from acting while the controls are being filled.
        /// </summary>
        private bool m_IsInitialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutorepeatGeneralSettings"/> class.
        /// </summary>
        public AutorepeatGeneralSettings()
        {
            // Must run first, because sortFormulaTextBox and the other controls used below are
            // created in InitializeComponent.
            InitializeComponent();
            // DoNotRepeat starts with an empty formula, so choosing None normally clears the
            // description's sort formula through SetDefaultSortFormula.
            m_DefaultSortFormulas.Add(AutoRepeatType.DoNotRepeat, string.Empty);
            m_DefaultSortFormulas.Add(AutoRepeatType.RepeatChannels, DefaultChannelSortFormula);
            m_DefaultSortFormulas.Add(AutoRepeatType.RepeatComponents, DefaultComponentSortFormula);
            m_DefaultSortFormulas.Add(AutoRepeatType.RepeatInjections, DefaultInjectionSortFormula);
            m_DefaultSortFormulas.Add(AutoRepeatType.RepeatPeaks, DefaultPeakSortFormula);
            sortFormulaTextBox.Model.ParserLocalization = ReportFormula.CreateCurrentThreadParserLocalization();
            // Text typed into the formula box reaches the description only through this
            // subscription, which calls OnSortFormulaCommitted.
            sortFormulaTextBox.Model.FormulaCommitted += OnSortFormulaCommitted;
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="AutorepeatGeneralSettings"/> class
        /// has been initialized.
        /// </summary>
        public bool IsInitialized
        {
            get { return m_IsInitialized; }
        }

        /// <summary>
        /// Initializes the general autorepeating settings to display the a given
        /// <see cref="IAutoRepeatAreaDescription"/>.
        /// </summary>
        /// <param name="autoRepeatAreaDescription">Autorepeating area description.</param>
        public void Initialize(IAutoRepeatAreaDescription autoRepeatAreaDescription)
        {
            // Later calls return without doing anything, so the control stays bound to the first
            // description it was given.
            if (IsInitialized)
            {
                return;
            }
            m_AutoRepeatAreaDescription = autoRepeatAreaDescription;
            // Checking a radio button here raises CheckChanged, but OnRadioButtonCheckChanged
            // returns because m_IsInitialized is still false. For that reason the label and the
            // enabled state are set here directly. The default branch covers DoNotRepeat and any
            // other value.
            switch (autoRepeatAreaDescription.AutoRepeatType)
            {
                case AutoRepeatType.RepeatInjections:
                    radioButtonAdvInjections.Checked = true;
                    checkBoxAdvCombineWithChannelRepeating.Enabled = true;
                    labelGroupItemType.Text = Properties.Resources.AutoRepeatGeneralSettings_ItemsPerGroupLabel_Injections;
                    break;
                case AutoRepeatType.RepeatComponents:
                    radioButtonAdvComponents.Checked = true;
                    checkBoxAdvCombineWithChannelRepeating.Enabled = true;
                    labelGroupItemType.Text = Properties.Resources.AutoRepeatGeneralSettings_ItemsPerGroupLabel_Components;
                    break;
                case AutoRepeatType.RepeatPeaks:
                    radioButtonAdvPeaks.Checked = true;
                    checkBoxAdvCombineWithChannelRepeating.Enabled = true;
                    labelGroupItemType.Text = Properties.Resources.AutoRepeatGeneralSettings_ItemsPerGroupLabel_Peaks;
                    break;
                case AutoRepeatType.RepeatChannels:
                    radioButtonAdvChannels.Checked = true;
                    checkBoxAdvCombineWithChannelRepeating.Enabled = false;
                    labelGroupItemType.Text = Properties.Resources.AutoRepeatGeneralSettings_ItemsPerGroupLabel_Channels;
                    break;
                default:
                    radioButtonAdvNone.Checked = true;
                    checkBoxAdvCombineWithChannelRepeating.Enabled = false;
                    labelGroupItemType.Text = string.Empty;
                    break;
            }
            //Initialize the rest of the controls
            checkBoxAdvCombineWithChannelRepeating.Checked = autoRepeatAreaDescription.CombineWithChannelRepeating;
            checkBoxAdvGrouping.Checked = autoRepeatAreaDescription.AutoRepeatGroupSettings.IsGroupingEnabled;
            // The designer sets this box's Minimum to 1.
            numericUpDownItemsPerGroup.Value = autoRepeatAreaDescription.AutoRepeatGroupSettings.GroupSize;
            // The helper is built from the sheet environment's context. It supplies the custom
            // formula source manager, while the report context comes from the sheet's parent.
            DataPresentationContextHelper dataPresentationContextHelper = GetContextHelper();
            sortFormulaTextBox.Model.Context = autoRepeatAreaDescription.SheetDescription.Parent.CurrentReportContext;
            sortFormulaTextBox.CustomFormulaSource = GetCustomFormulaSource();
            sortFormulaTextBox.CustomFormulaSourceManager = dataPresentationContextHelper.CurrentCustomFormulaSourceManager;
            // The box gets its context and formula sources before its text is set from the stored
            // culture-invariant formula.
            sortFormulaTextBox.Model.CultureInvariantText = autoRepeatAreaDescription.AutoRepeatGroupSettings.SortFormula;
            checkBoxAdvInsertPageBreak.Checked = autoRepeatAreaDescription.InsertPageBreak;
            checkBoxAdvAvoidSplitTables.Checked = autoRepeatAreaDescription.AvoidSplitTables;
            // A positive count means line insertion is on. For example, 3 checks the box and shows
            // 3. Zero or less leaves the box unchecked, and the count keeps its designer value of
            // 1.
            if (autoRepeatAreaDescription.NumberOfLinesToInsert > 0)
            {
                checkBoxAdvInsertNewLines.Checked = true;
                numericUpDownNumberOfNewLines.Value = autoRepeatAreaDescription.NumberOfLinesToInsert;
            }
            else
            {
                checkBoxAdvInsertNewLines.Checked = false;
            }
            // Runs after every checkbox reflects the description, because it reads their Checked
            // states.
            EnableDisableControls();
            //If all the components are not compatible, then display the autorepeating information message
            CheckSupportAutorepeating();
            //Set the previously selected settings so the user doesn't have to select again from the beginning in case
            //on changes his autorepeating type.
            if (!string.IsNullOrEmpty(m_AutoRepeatAreaDescription.AutoRepeatGroupSettings.SortFormula))
            {
                // Replaces the built-in entry for the current type with the stored formula. For
                // example, a stored peak formula replaces peak.retention_time, so switching away
                // from peaks and back restores it.
                m_DefaultSortFormulas[m_AutoRepeatAreaDescription.AutoRepeatType] =
                    m_AutoRepeatAreaDescription.AutoRepeatGroupSettings.SortFormula;
            }
            // Set last so that none of the control changes above writes back into the description.
            m_IsInitialized = true;
        }

        /// <summary>
        /// Checks if all the components are compatible with the selected autorepeating type,
        /// and displays or hides an error message accordingly.
        /// </summary>
        public void CheckSupportAutorepeating()
        {
            // The info box is shown when CheckAutorepeatSettings returns false for the current
            // description. It is rechecked after every change to the type, the channel combining
            // or the grouping.
            autorepeatInfoBox.Visible = !autorepeatInfoBox.CheckAutorepeatSettings(m_AutoRepeatAreaDescription);
        }

        /// <summary>
        /// Enables or disables the controls according to the settings.
        /// </summary>
        private void EnableDisableControls()
        {
            // Every option is gated on whether any repetition is selected.
            bool isAutorepeating = m_AutoRepeatAreaDescription.AutoRepeatType != AutoRepeatType.DoNotRepeat;
            checkBoxAdvInsertNewLines.Enabled = isAutorepeating;
            // Combining with channel repeating is only offered when the repeated item is not
            // channels.
            checkBoxAdvCombineWithChannelRepeating.Enabled = isAutorepeating && !radioButtonAdvChannels.Checked;
            // The sort and group panel needs grouping checked as well as repetition.
            panelSortingGrouping.Enabled = isAutorepeating && checkBoxAdvGrouping.Checked;
            checkBoxAdvGrouping.Enabled = isAutorepeating;
            numericUpDownNumberOfNewLines.Enabled = isAutorepeating && checkBoxAdvInsertNewLines.Checked;
            // The label follows the checkbox's enabled state, not the numeric box's.
            labelInsertNewLines.Enabled = checkBoxAdvInsertNewLines.Enabled;
            checkBoxAdvInsertPageBreak.Enabled = isAutorepeating;
            checkBoxAdvAvoidSplitTables.Enabled = isAutorepeating;
        }

        /// <summary>
        /// Sets the default sorting formula in the UI and the report.
        /// </summary>
        private void SetDefaultSortFormula()
        {
            // Looks up the remembered formula for the current type and puts it into the box. The
            // box's invariant text is then written back, so the description receives the text as
            // the box reports it. This runs on every type change and on every grouping toggle.
            sortFormulaTextBox.Model.CultureInvariantText = m_DefaultSortFormulas[m_AutoRepeatAreaDescription.AutoRepeatType];
            m_AutoRepeatAreaDescription.AutoRepeatGroupSettings.SortFormula = sortFormulaTextBox.Model.CultureInvariantText;
        }

        /// <summary>
        /// Gets the <see cref="ICustomFormulaSource"/> object associated.
        /// </summary>
        /// <returns><see cref="ICustomFormulaSource"/> object associated.</returns>
        private ICustomFormulaSource GetCustomFormulaSource()
        {
            // A fresh helper is built on each call; the "as" cast returns null if the current
            // report definition does not implement ICustomFormulaSource.
            DataPresentationContextHelper contextHelper = new DataPresentationContextHelper( m_AutoRepeatAreaDescription.SheetDescription.Environment.Context );
            return contextHelper.CurrentReportDefinition as ICustomFormulaSource;
        }

        /// <summary>
        /// Builds a new helper from the same environment context on each call, as
        /// GetCustomFormulaSource does.
        /// </summary>
        private DataPresentationContextHelper GetContextHelper()
        {
            return new DataPresentationContextHelper(m_AutoRepeatAreaDescription.SheetDescription.Environment.Context); 
        }

        /// <summary>
        /// Shared by all five radio buttons. Each branch acts only if its own button is now
        /// checked, so a button being cleared does nothing and each switch is handled once.
        /// </summary>
        private void OnRadioButtonCheckChanged(object sender, EventArgs e)
        {
            if (!IsInitialized)
            {
                return;
            }
            if (sender == radioButtonAdvNone)
            {
                if (radioButtonAdvNone.Checked)
                {
                    // The type is stored first because EnableDisableControls,
                    // SetDefaultSortFormula and CheckSupportAutorepeating all read AutoRepeatType.
                    m_AutoRepeatAreaDescription.AutoRepeatType = AutoRepeatType.DoNotRepeat;
                    labelGroupItemType.Text = string.Empty;
                    EnableDisableControls();
                    SetDefaultSortFormula();
                    CheckSupportAutorepeating();
                }
            }
            else if (sender == radioButtonAdvInjections)
            {
                if (radioButtonAdvInjections.Checked)
                {
                    m_AutoRepeatAreaDescription.AutoRepeatType = AutoRepeatType.RepeatInjections;
                    labelGroupItemType.Text = Properties.Resources.AutoRepeatGeneralSettings_ItemsPerGroupLabel_Injections;
                    EnableDisableControls();
                    SetDefaultSortFormula();
                    CheckSupportAutorepeating();
                }
            }
            else if (sender == radioButtonAdvComponents)
            {
                if (radioButtonAdvComponents.Checked)
                {
                    m_AutoRepeatAreaDescription.AutoRepeatType = AutoRepeatType.RepeatComponents;
                    labelGroupItemType.Text = Properties.Resources.AutoRepeatGeneralSettings_ItemsPerGroupLabel_Components;
                    EnableDisableControls();
                    SetDefaultSortFormula();
                    CheckSupportAutorepeating();
                }
            }
            else if (sender == radioButtonAdvPeaks)
            {
                if (radioButtonAdvPeaks.Checked)
                {
                    m_AutoRepeatAreaDescription.AutoRepeatType = AutoRepeatType.RepeatPeaks;
                    labelGroupItemType.Text = Properties.Resources.AutoRepeatGeneralSettings_ItemsPerGroupLabel_Peaks;
                    EnableDisableControls();
                    SetDefaultSortFormula();
                    CheckSupportAutorepeating();
                }
            }
            else if (sender == radioButtonAdvChannels)
            {
                if (radioButtonAdvChannels.Checked)
                {
                    m_AutoRepeatAreaDescription.AutoRepeatType = AutoRepeatType.RepeatChannels;
                    labelGroupItemType.Text = Properties.Resources.AutoRepeatGeneralSettings_ItemsPerGroupLabel_Channels;
                    EnableDisableControls();
                    SetDefaultSortFormula();
                    CheckSupportAutorepeating();
                }
            }
        }

        /// <summary>
        /// Shared by the five checkboxes; each branch copies one checkbox into its matching
        /// description setting.
        /// </summary>
        private void OnCheckStateChanged(object sender, EventArgs e)
        {
            if (!IsInitialized)
            {
                return;
            }
            if (sender == checkBoxAdvCombineWithChannelRepeating)
            {
                m_AutoRepeatAreaDescription.CombineWithChannelRepeating = checkBoxAdvCombineWithChannelRepeating.Checked;
                CheckSupportAutorepeating();
            }
            else if (sender == checkBoxAdvGrouping)
            {
                // Turning grouping on or off also replaces the sort formula with the one
                // remembered for the current type.
                m_AutoRepeatAreaDescription.AutoRepeatGroupSettings.IsGroupingEnabled = checkBoxAdvGrouping.Checked;
                panelSortingGrouping.Enabled = checkBoxAdvGrouping.Checked;
                SetDefaultSortFormula();
                CheckSupportAutorepeating();
            }
            else if (sender == checkBoxAdvInsertNewLines)
            {
                if (checkBoxAdvInsertNewLines.Checked)
                {
                    // When the box is checked again, the count still shown in the numeric box is
                    // stored. Unchecking stores 0, which Initialize reads as insertion being off.
                    m_AutoRepeatAreaDescription.NumberOfLinesToInsert = Convert.ToInt32(numericUpDownNumberOfNewLines.Value);
                    numericUpDownNumberOfNewLines.Enabled = true;
                }
                else
                {
                    m_AutoRepeatAreaDescription.NumberOfLinesToInsert = 0;
                    numericUpDownNumberOfNewLines.Enabled = false;
                }
            }
            else if (sender == checkBoxAdvInsertPageBreak)
            {
                m_AutoRepeatAreaDescription.InsertPageBreak = checkBoxAdvInsertPageBreak.Checked;
            } else if (sender == checkBoxAdvAvoidSplitTables) {
               m_AutoRepeatAreaDescription.AvoidSplitTables = checkBoxAdvAvoidSplitTables.Checked;
            }
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            if (!IsInitialized)
            {
                return;
            }
            // A change is stored only while its checkbox is checked. An edited line count
            // otherwise stays in the box until insertion is turned back on.
            if (sender == numericUpDownNumberOfNewLines)
            {
                if (checkBoxAdvInsertNewLines.Checked)
                {
                    m_AutoRepeatAreaDescription.NumberOfLinesToInsert = Convert.ToInt32(numericUpDownNumberOfNewLines.Value);
                }
            }
            else if (sender == numericUpDownItemsPerGroup)
            {
                if (checkBoxAdvGrouping.Checked)
                {
                    // The group size reaches the description only while grouping is on.
                    m_AutoRepeatAreaDescription.AutoRepeatGroupSettings.GroupSize = Convert.ToInt32(numericUpDownItemsPerGroup.Value);
                }
            }
        }

        private void OnSortFormulaCommitted(object sender, EventArgs e)
        {
            if (!IsInitialized)
            {
                return;
            }
            // The committed invariant text is always stored, even when it is empty.
            m_AutoRepeatAreaDescription.AutoRepeatGroupSettings.SortFormula = sortFormulaTextBox.Model.CultureInvariantText;
            // Only non-empty formulas replace the remembered one. After an empty commit, the next
            // type switch or grouping toggle loads the previous formula again.
            if (!string.IsNullOrEmpty(m_AutoRepeatAreaDescription.AutoRepeatGroupSettings.SortFormula))
            {
                m_DefaultSortFormulas[m_AutoRepeatAreaDescription.AutoRepeatType] =
                    m_AutoRepeatAreaDescription.AutoRepeatGroupSettings.SortFormula;
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one does not check IsInitialized and reads the
        /// description directly.
        /// </summary>
        private void buttonFormulaEditor_Click(object sender, EventArgs e) {

            DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(m_AutoRepeatAreaDescription.SheetDescription.Environment.Context);

            // The using block disposes the dialog when it closes, whatever the result.
            using (FormulaEditorDialog dialog = new FormulaEditorDialog(
                  GetCustomFormulaSource(), contextHelper.CurrentCustomFormulaSourceManager)) {
               dialog.Text = Properties.Resources.ReportFormulaEditor_EditFormula;
               dialog.Editor.Context = m_AutoRepeatAreaDescription.SheetDescription.Parent.CurrentReportContext;
               // The editor receives both the localized and the culture-invariant form of the
               // current formula.
               dialog.Editor.LocalizedFormula = sortFormulaTextBox.Model.Text;
               dialog.Editor.SetHeaderAndUnitEnabled(false);
               dialog.Editor.PreviewProvider = new ResultPreviewProvider();
               dialog.Editor.InvariantFormula = sortFormulaTextBox.Model.CultureInvariantText;
               dialog.Editor.SetChannelAndComponentSelectionEnabled(true);
               // The sheet's parent must implement IChangeCommandTarget and return a bool for this
               // query; otherwise the casts throw.
               dialog.Editor.AllowCustomizedFormula =
                    (bool)((IChangeCommandTarget)m_AutoRepeatAreaDescription.SheetDescription.Parent)
                    .QueryStatus("ReportDefinitionAllowFormulaCustomization", null);

               // On OK, the description gets the invariant formula and the box gets the localized
               // text. Any other result leaves both unchanged. This path sets Model.Text and does
               // not update the per-type table itself.
               if (dialog.ShowDialog(this) == DialogResult.OK) {
                  m_AutoRepeatAreaDescription.AutoRepeatGroupSettings.SortFormula =
                       dialog.Editor.InvariantFormula;
                  sortFormulaTextBox.Model.Text = dialog.Editor.LocalizedFormula;
               }
            }
        }
    }
}
