/*
 * Edits a global policy for archiving audit trails to a folder and, optionally, deleting them
 * after a retention period given as a count and a time unit. LoadSettingsToControls fills the
 * time-unit combo box, then copies the policy set's values into the check boxes, location text box
 * and count/unit fields. StoreInputTo writes the same controls back into the context's policy set,
 * failing when the location is not a valid URI. The delete options are enabled only while
 * archiving is checked. Each edit handler raises the policy-settings-changed event so the host
 * sees the change.
 */
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Instruments
{
    /// <summary>
    /// A user control to configure the 'Archive And Delete Audit Trail' policy.
    /// </summary>
    internal partial class ArchiveAuditTrailPolicyControl : SinglePolicyEditControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveAuditTrailPolicyControl"/> class.
        /// </summary>
        public ArchiveAuditTrailPolicyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the time range type in the audit trail delete policy.
        /// </summary>
        private TimeRangeType SelectedDeleteTimeRangeType
        {
            get
            {
                // An empty selection makes the cast yield null, which is reported as
                // UnknownEnumValue rather than throwing.
                var item = comboBoxAuditTrailDeleteTimeType.SelectedItem as ComboBoxTimeRangeTypeItem;
                if (item == null)
                {
                    return TimeRangeType.UnknownEnumValue;
                }
                return item.Type;
            }
            set
            {
                // The setter first looks for an existing item with the same unit; the combo box
                // must already hold its standard items or every value lands in the fallback below.
                foreach (ComboBoxTimeRangeTypeItem item in comboBoxAuditTrailDeleteTimeType.Items)
                {
                    if (item.Type == value)
                    {
                        comboBoxAuditTrailDeleteTimeType.SelectedItem = item;
                        return;
                    }
                }
                {
                    // A unit not among the listed ones is appended as a new item, so a stored
                    // value outside Days, Weeks, Months and Years still shows and round-trips on
                    // save.
                    var item = new ComboBoxTimeRangeTypeItem(value);
                    comboBoxAuditTrailDeleteTimeType.Items.Add(item);
                    comboBoxAuditTrailDeleteTimeType.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Gets or sets the time range count in the audit trail delete policy.
        /// </summary>
        private int SelectedDeleteTimeRangeCount
        {
            get
            {
                // The cast drops any fractional part of the decimal value.
                return (int)numericUpDownAuditTrailDeleteTime.Value;
            }
            set
            {
                // Assigning a NumericUpDown value outside Minimum and Maximum throws, so the value
                // is clamped first: with the designer's Minimum of 1, a stored count of 0 shows as
                // 1.
                numericUpDownAuditTrailDeleteTime.Value = ToRange(value, numericUpDownAuditTrailDeleteTime.Minimum, numericUpDownAuditTrailDeleteTime.Maximum);
            }
        }

        /// <summary>
        /// Fallback retention of 3 Months, shown when the policy has deletion switched off.
        /// </summary>
        private const TimeRangeType DEFAULT_DELETETIMETYPE = TimeRangeType.Months;
        private const int DEFAULT_DELETETIMECOUNT = 3;

        /// <summary>
        /// Clamps value into [min, max]; for example ToRange(150, 1, 100) returns 100 and
        /// ToRange(5, 1, 100) returns 5.
        /// </summary>
        private static decimal ToRange(decimal value, decimal min, decimal max)
        {
            if (value < min)
            {
                return min;
            }

            if (value > max)
            {
                return max;
            }

            return value;
        }

        /// <summary>
        /// (Overrides <see cref="SinglePolicyEditControl"/>)
        /// Load the policy setting to controls.
        /// </summary>
        protected override void LoadSettingsToControls()
        {
            base.LoadSettingsToControls();

            // Initialize combo box items
            comboBoxAuditTrailDeleteTimeType.Items.Clear();
            comboBoxAuditTrailDeleteTimeType.Items.Add(new ComboBoxTimeRangeTypeItem(TimeRangeType.Days));
            comboBoxAuditTrailDeleteTimeType.Items.Add(new ComboBoxTimeRangeTypeItem(TimeRangeType.Weeks));
            comboBoxAuditTrailDeleteTimeType.Items.Add(new ComboBoxTimeRangeTypeItem(TimeRangeType.Months));
            comboBoxAuditTrailDeleteTimeType.Items.Add(new ComboBoxTimeRangeTypeItem(TimeRangeType.Years));

            // Load the policies set value to control
            if (CurrentPoliciesSet == null)
            {
                // With no policy set the combo box keeps no selection and enablement is left as
                // the designer set it.
                return;
            }

            var policy = new GlobalPolicies(CurrentPoliciesSet);

            checkBoxArchiveAuditTrails.Checked = policy.ArchiveAuditTrails;
            textBoxArchiveLocation.Text = UriToString(policy.ArchiveAuditTrailsLocation);

            // When deletion is off the stored persist time is not read; the defaults are shown so
            // turning deletion on starts from 3 Months.
            var hasDeleteArchive = policy.DeleteAuditTrails;
            checkBoxDeleteAuditTrails.Checked = hasDeleteArchive;
            if (hasDeleteArchive)
            {
                SelectedDeleteTimeRangeCount = policy.AuditTrailPersistTime.Count;
                SelectedDeleteTimeRangeType = policy.AuditTrailPersistTime.Type;
            }
            else
            {
                SelectedDeleteTimeRangeCount = DEFAULT_DELETETIMECOUNT;
                SelectedDeleteTimeRangeType = DEFAULT_DELETETIMETYPE;
            }

            // Setting Checked above fires the CheckedChanged handlers only when the value actually
            // changes, so this call makes enablement match the loaded state in every case.
            EnableDisableControls();
        }

        /// <summary>
        /// Enable and disable controls.
        /// </summary>
        private void EnableDisableControls()
        {
            // Vars
            var enableArchive = checkBoxArchiveAuditTrails.Checked;
            // The delete fields need both boxes checked, while the delete check box itself follows
            // the archive box alone.
            var enableDelete = enableArchive && checkBoxDeleteAuditTrails.Checked;

            // Archive audit trails
            labelArchiveLocation.Enabled = enableArchive;
            textBoxArchiveLocation.Enabled = enableArchive;
            buttonBrowseArchiveLocation.Enabled = enableArchive;

            // Delete audit trails
            checkBoxDeleteAuditTrails.Enabled = enableArchive;
            labelDeleteAuditTrails.Enabled = enableDelete;
            numericUpDownAuditTrailDeleteTime.Enabled = enableDelete;
            comboBoxAuditTrailDeleteTimeType.Enabled = enableDelete;
        }

        /// <summary>
        /// (Overrides <see cref="SinglePolicyEditControl"/>)
        /// Save the policy setting from controls.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True for success, false for the control is invalid.</returns>
        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var policies = context.CurrentPoliciesSet;
            var policy = new GlobalPolicies(policies);

            // With archiving off, only the flag is written; the stored location and persist time
            // are left as they were.
            if (!checkBoxArchiveAuditTrails.Checked)
            {
                policy.ArchiveAuditTrails = false;
            }
            else
            {
                policy.ArchiveAuditTrails = true;
                // A location that is not an absolute URI makes the input invalid.
                Uri location;
                if (!Uri.TryCreate(textBoxArchiveLocation.Text, UriKind.Absolute, out location))
                {
                    return false;
                }
                policy.ArchiveAuditTrailsLocation = location;

                if (!checkBoxDeleteAuditTrails.Checked)
                {
                    // Deletion switched off is written as a null persist time, ignoring the count
                    // and unit fields.
                    policy.AuditTrailPersistTime = null;
                }
                else
                {
                    // Builds the retention from the two fields, for example count 3 with Months.
                    policy.AuditTrailPersistTime = new TimeRange(SelectedDeleteTimeRangeCount, SelectedDeleteTimeRangeType);
                }
            }

            // Every path that reaches here reports success.
            return true;
        }

        /// <summary>
        /// Enablement is refreshed before listeners are told, since the delete fields depend on
        /// this box.
        /// </summary>
        private void checkBoxArchiveAuditTrails_CheckedChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
            RaisePolicySettingsChangedEvent();
        }

        private void checkBoxDeleteAuditTrails_CheckedChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
            RaisePolicySettingsChangedEvent();
        }

        private void textBoxArchiveLocation_TextChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

        /// <summary>
        /// Leaving the text box notifies again even when the text did not change.
        /// </summary>
        private void textBoxArchiveLocation_Leave(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

        private void numericUpDownAuditTrailDeleteTime_ValueChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

        private void comboBoxAuditTrailDeleteTimeType_SelectedIndexChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

        private void buttonBrowseArchiveLocation_Click(object sender, EventArgs e)
        {
            using (var dialog = new ObjectPickerDialog())
            {
                // The picker opens at the folder currently typed, restricted below to a single
                // subfolder.
                dialog.InitialUrl = StringToUri(textBoxArchiveLocation.Text);
                dialog.PickMode = PickMode.Pick;
                dialog.MultiSelect = false;
                dialog.AddFilter(ItemTypeId.SubFolder);
                dialog.Title = Properties.Resources.CAPTION_BROWSE_INSTRUMENT_AUDIT_TRAIL_ARCHIVE_FOLDER;

                // The help button shows the console's help topic instead of the dialog's own help.
                dialog.HelpButtonClicked += OnBrowseDialog_HelpButtonClicked;
                var result = dialog.ShowDialog();
                if (result != DialogResult.OK)
                {
                    return;
                }
                // Copied into a list so the count can be checked and the first entry taken; an
                // empty selection leaves the text unchanged.
                var urls = new List<Uri>(dialog.SelectedUrls);
                if (urls.Count < 1)
                {
                    return;
                }

                // Setting Text fires TextChanged, which raises the settings-changed event.
                textBoxArchiveLocation.Text = UriToString(urls[0]);
            }
        }

        private void OnBrowseDialog_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the event stops its default help handling before the console help topic
            // is shown.
            e.Cancel = true;
            AdminConsoleCommands.ShowHelp(this, HelpTopicId.UMClick3rdPartyBrowseFolder);
        }
    }
}
