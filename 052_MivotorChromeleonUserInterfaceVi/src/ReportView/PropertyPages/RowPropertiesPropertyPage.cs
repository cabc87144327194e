/*
 * Lets the user choose which extra header rows (injection, channel, component) a report table
 * shows. Assigning a change command target subscribes the page to that target's status changes and
 * refreshes it. A checkbox is shown only if the table reports its row as available, and is checked
 * only if the table reports that row as visible. Toggling a checkbox gathers the checked boxes
 * into one flag set and, if that set differs from the table's, sends it through a table commands
 * helper. The table is looked up from the target each time, so a target must be assigned before
 * any refresh or toggle runs.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Controls;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages
{
    /// <summary>
    /// Immutable pair of a display name and a value; both are set only by the constructor.
    /// </summary>
    public class SpecialItem
    {
        public string DisplayName { get; private set; }
        public string Value { get; private set; }

        public SpecialItem(string displayName, string value)
        {
            DisplayName = displayName;
            Value = value;
        }
    }

    public partial class RowPropertiesPropertyPage : UserControl, Mivotor.Common.LogicUtil.Commands.IObjectWithChangeCommandTarget
    {
        /// <summary>
        /// True while UpdateCheckBoxesCheckedState sets checkboxes from the table, so the
        /// CheckedChanged handler ignores those changes instead of sending them back as a command.
        /// </summary>
        private bool m_Updating;

        public RowPropertiesPropertyPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Not cached: each access queries the "Table" status object from ChangeCommandTarget, so
        /// it needs a target to be assigned.
        /// </summary>
        private EditableColumnsReportTable Table { get { return ChangeCommandTarget.QueryStatusObject<EditableColumnsReportTable>("Table"); } }

        #region Common

        private Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget m_ChangeCommandTarget;
        public Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget ChangeCommandTarget
        {
            get { return m_ChangeCommandTarget; }
            // Moves the StatusChanged subscription from the old target to the new one, so only one
            // target drives the page. Assigning the same instance does nothing, and assigning null
            // only unsubscribes and leaves the controls as they are.
            set
            {
                if (m_ChangeCommandTarget != value)
                {
                    if (m_ChangeCommandTarget != null)
                        m_ChangeCommandTarget.StatusChanged -= OnChangeCommandTarget_StatusChanged;

                    m_ChangeCommandTarget = value;

                    if (m_ChangeCommandTarget == null)
                        return;

                    m_ChangeCommandTarget.StatusChanged += OnChangeCommandTarget_StatusChanged;
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Visibility comes from the available rows and checked state from the visible rows; for
        /// example, available Injection | Channel hides the component checkbox.
        /// </summary>
        private void UpdateControls()
        {
            var availableRows = Table.GetAvailableAdditionalHeaderRows();
            UpdateControlsVisibility(availableRows);

            var visibleRows = Table.GetVisibleAdditionalHeaderRows();
            UpdateCheckBoxesCheckedState(visibleRows);
        }

        private void UpdateCheckBoxesCheckedState(AdditionalHeaderRows rows)
        {
            var currentRows = GetHeaderRowsCheckState();
            // Skips the work when the checkboxes already match, for example rows Injection |
            // Component with only those two boxes checked.
            if (rows == currentRows)
                return;

            // Set before the Checked assignments below so that each CheckedChanged event they
            // raise is ignored; cleared only after all three are set.
            m_Updating = true;

            if (ContainsAdditionalHeaderRow(rows, AdditionalHeaderRows.Injection))
                m_InjectionCheckBox.Checked = true;
            else
                m_InjectionCheckBox.Checked = false;

            if (ContainsAdditionalHeaderRow(rows, AdditionalHeaderRows.Channel))
                m_ChannelCheckBox.Checked = true;
            else
                m_ChannelCheckBox.Checked = false;

            if (ContainsAdditionalHeaderRow(rows, AdditionalHeaderRows.Component))
                m_ComponentCheckBox.Checked = true;
            else
                m_ComponentCheckBox.Checked = false;

            m_Updating = false;
        }

        /// <summary>
        /// Changes visibility only; a hidden checkbox keeps its Checked value and still counts in
        /// GetHeaderRowsCheckState.
        /// </summary>
        private void UpdateControlsVisibility(AdditionalHeaderRows rows)
        {
            if (ContainsAdditionalHeaderRow(rows, AdditionalHeaderRows.Injection))
                m_InjectionCheckBox.Visible = true;
            else
                m_InjectionCheckBox.Visible = false;

            if (ContainsAdditionalHeaderRow(rows, AdditionalHeaderRows.Channel))
                m_ChannelCheckBox.Visible = true;
            else
                m_ChannelCheckBox.Visible = false;

            if (ContainsAdditionalHeaderRow(rows, AdditionalHeaderRows.Component))
                m_ComponentCheckBox.Visible = true;
            else
                m_ComponentCheckBox.Visible = false;
        }

        /// <summary>
        /// Builds the flag set from the checkboxes; for example, Injection and Component checked
        /// gives Injection | Component.
        /// </summary>
        private AdditionalHeaderRows GetHeaderRowsCheckState()
        {
            var rows = AdditionalHeaderRows.None;

            if (m_InjectionCheckBox.Checked)
                rows |= AdditionalHeaderRows.Injection;

            if (m_ChannelCheckBox.Checked)
                rows |= AdditionalHeaderRows.Channel;

            if (m_ComponentCheckBox.Checked)
                rows |= AdditionalHeaderRows.Component;

            return rows;
        }

        #endregion // Common

        #region Event Handlers

        /// <summary>
        /// Shared by all three checkboxes. It compares the whole checked set with the table's
        /// visible rows and issues a command only when they differ.
        /// </summary>
        private void OnVisibleHeaderCheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (m_Updating)
                return;

            var visibleRows = GetHeaderRowsCheckState();
            var currentRows = Table.GetVisibleAdditionalHeaderRows();

            if (visibleRows != currentRows)
            {
                var tableCommandsHelper = new EditableColumnsReportTableCommands(ChangeCommandTarget);
                tableCommandsHelper.SetVisibleAdditionalHeaderRows(visibleRows);
            }
        }

        /// <summary>
        /// Refreshes only for status ids that can change the visible rows or the current table or
        /// column; any other id is ignored.
        /// </summary>
        private void OnChangeCommandTarget_StatusChanged(object sender, Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs e)
        {
            if (e.StatusId == "SetVisibleAdditionalHeaderRows"
                || e.StatusId == "SelectedColumnIndexChanged"
                || e.StatusId == "SelectedColumnSettingsChanged"
                || e.StatusId == "CommandTargetListChanged")
            {
                UpdateControls();
            }
        }

        #endregion // Event Handlers

        /// <summary>
        /// True only when every bit of searchedRow is also set in rows.
        /// </summary>
        private bool ContainsAdditionalHeaderRow(AdditionalHeaderRows rows, AdditionalHeaderRows searchedRow)
        {
            if ((rows & searchedRow) == searchedRow)
                return true;

            return false;
        }
        
    }
}
