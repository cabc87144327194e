/*
 * Edits the maintenance-window settings of one or more computers in a single dialog and writes the
 * choices back into their MaintenanceWindow objects. On load it lists the system time zones and
 * fills each editor from the computers' settings. When the computers disagree on a field, the
 * editor is hidden and a "various" button is shown in its place. The visibility of those buttons
 * and the error text kept in m_ErrorProvider are the shared state that ApplySettings,
 * UpdateLabelInfo and UpdateOkButtonState read. On OK, ApplySettings converts start and end from
 * the chosen time zone to local time and writes only the fields the user could see.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Common.Updater;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.TimeSpanExtended;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    /// <summary>
    /// Modal dialog whose only output is the changed MaintenanceWindow objects inside the list
    /// passed to the constructor, plus DialogResult.OK.
    /// </summary>
    internal class MaintenanceWindowSettingsForm : Form
    {
        /// <summary>
        /// Offset from the current minute used for the start picker's default value.
        /// </summary>
        private static readonly TimeSpan s_DefaultMaintenanceStartsIn = TimeSpan.FromDays(7);
        /// <summary>
        /// Default length of a window; it also supplies the end picker's placeholder value when a
        /// stored end is open-ended.
        /// </summary>
        private static readonly TimeSpan s_DefaultMaintenanceDuration = TimeSpan.FromDays(1);
        /// <summary>
        /// Written only into settings that equal a freshly constructed MaintenanceWindowSettings
        /// when the dialog loads.
        /// </summary>
        private static readonly TimeSpan s_DefaultNotificationPeriod = TimeSpan.FromDays(2);

        /// <summary>
        /// The caller's own list; its MaintenanceWindow objects are changed in place, both on load
        /// by UpdateEmptySettingsToDefaultValues and on OK by ApplySettings.
        /// </summary>
        private readonly List<DiscoveryManager.ComputerData> m_Settings;
        /// <summary>
        /// Packages offered in the software update combo; the constructor replaces null with an
        /// empty list, so it is never null afterwards.
        /// </summary>
        private readonly List<PackageInfo> m_AvailablePackages;
        /// <summary>
        /// Binds m_InstallOptions to the checked list box and must be reset after the list is
        /// refilled.
        /// </summary>
        private readonly BindingSource m_BindingSource;
        /// <summary>
        /// Only decides whether labelFiltered is shown.
        /// </summary>
        private readonly bool m_Filtered;

        /// <summary>
        /// Key is an option code tested with a bitwise AND against SoftwareUpdateOptions, and Value
        /// is its display text. ApplySettings stores the sum of the checked keys; for example,
        /// codes 1 and 4 checked give 5.
        /// </summary>
        private readonly List<KeyValuePair<long, string>> m_InstallOptions = new List<KeyValuePair<long, string>>();

        /// <summary>
        /// Set by OnTimeZonesChanged from the combo text; it is null when no system time zone has
        /// that display name.
        /// </summary>
        private TimeZoneInfo m_SelectedTimeZone = TimeZoneInfo.Local;

        /// <summary>
        /// Rejects a null or empty list with ArgumentException, so every later First() call on
        /// m_Settings has an element. InitializeComponent runs first because the binding setup
        /// below needs the controls to exist.
        /// </summary>
        internal MaintenanceWindowSettingsForm(List<DiscoveryManager.ComputerData> settings, List<PackageInfo> availablePackages, bool filtered)
        {
            InitializeComponent();
            if (settings == null || !settings.Any())
            {
                throw new ArgumentException("settings cannot be empty");
            }
            m_Settings = settings;
            m_AvailablePackages = availablePackages ?? new List<PackageInfo>();
            // DisplayMember "Value" and ValueMember "Key" are the property names of KeyValuePair,
            // so each option shows its text and carries its code.
            m_BindingSource = new BindingSource(m_InstallOptions, null);
            m_CheckedListBoxInstallOptions.DataSource = m_BindingSource;
            m_CheckedListBoxInstallOptions.DisplayMember = "Value";
            m_CheckedListBoxInstallOptions.ValueMember = "Key";
            m_Filtered = filtered;
        }

        #region Events Handlers

        /// <summary>
        /// Time zones are filled before the settings are displayed. UpdateLabelInfo runs last
        /// because it reads the visibility of the various buttons, which DisplayInitialSettings
        /// decides.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            FillSystemTimeZones();
            DisplayInitialSettings();
            UpdateLabelInfo();
        }

        /// <summary>
        /// ApplySettings changes the caller's objects before the result is set. The Cancel button
        /// closes through its own DialogResult without calling ApplySettings, but defaults written
        /// on load by UpdateEmptySettingsToDefaultValues stay in place.
        /// </summary>
        private void OnOK(object sender, EventArgs e)
        {
            ApplySettings();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// With no ThreeState set, a click moves the box only between Checked and Unchecked, so the
        /// panel is re-enabled once an Indeterminate start state is clicked.
        /// </summary>
        private void OnDefineInactivityChanged(object sender, EventArgs e)
        {
            m_InactivityControlsPanel.Enabled = m_CheckBoxDefineInactivity.Checked;
            UpdateOkButtonState();
            UpdateLabelInfo();
        }

        /// <summary>
        /// Disabling the end picker removes the end-before-start condition. Both date checks are
        /// therefore run again as if each picker had changed, and the end time zone label is hidden
        /// or shown again.
        /// </summary>
        private void OnOpenEndedChanged(object sender, EventArgs e)
        {
            m_FullDateTimePickerEnd.Enabled = !m_CheckBoxOpenEnded.Checked;
            OnDateTimeChanged(m_FullDateTimePickerStart, null);
            OnDateTimeChanged(m_FullDateTimePickerEnd, null);
            OnTimeZonesChanged(null, null);
            UpdateOkButtonState();
        }

        /// <summary>
        /// The error is put on the picker that changed and cleared on the other, so at most one
        /// error icon shows. If one picker is hidden, the branch for the visible one also runs.
        /// Example: start 10:00, end 09:00, end changed gives the end picker
        /// MWSettingValidationEndDateAfterStart. The test requires the end picker to be enabled, so
        /// an open-ended window never shows an error.
        /// </summary>
        private void OnDateTimeChanged(object sender, EventArgs e)
        {
            if (sender == m_FullDateTimePickerEnd || !m_FullDateTimePickerStart.Visible)
            {
                m_ErrorProvider.SetError(m_FullDateTimePickerStart, string.Empty);
                var message = m_FullDateTimePickerEnd.Enabled && m_FullDateTimePickerEnd.Value < m_FullDateTimePickerStart.Value ? Resources.MWSettingValidationEndDateAfterStart : string.Empty;
                m_ErrorProvider.SetError(m_FullDateTimePickerEnd, message);
            }
            if(sender == m_FullDateTimePickerStart || !m_FullDateTimePickerEnd.Visible)
            {
                m_ErrorProvider.SetError(m_FullDateTimePickerEnd, string.Empty);
                var message = m_FullDateTimePickerEnd.Enabled && m_FullDateTimePickerEnd.Value < m_FullDateTimePickerStart.Value ? Resources.MWSettingValidationStartDateBeforeEnd : string.Empty;
                m_ErrorProvider.SetError(m_FullDateTimePickerStart, message);
            }

            UpdateTimeZoneLabels();
            UpdateOkButtonState();
        }

        /// <summary>
        /// Only digits and control keys such as Backspace reach the days and hours text, which
        /// ApplySettings parses with int.TryParse.
        /// </summary>
        private void OnComboBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clicking a various button hides it and reveals its editor. From then on ApplySettings
        /// writes that field to every computer, because it checks the button's visibility. When a
        /// date picker is revealed, the other date is set to the worst case among the computers so
        /// validation stays meaningful.
        /// </summary>
        private void OnVarious(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                button.Visible = false;
                if(button == m_ButtonFullDateTimePickerStartVarious)
                {
                    m_FullDateTimePickerStart.Visible = true;
                    SetWorstCaseScenarioForDatesValidation();
                }
                else if (button == m_ButtonFullDateTimePickerEndVarious)
                {
                    m_FullDateTimePickerEnd.Visible = true;
                    SetWorstCaseScenarioForDatesValidation();
                }
                else if (button == m_ButtonNotificationPeriodVarious)
                {
                    m_ComboBoxDays.Visible = true;
                    m_ComboBoxHours.Visible = true;
                }
                else if (button == m_ButtonEnforceOptionVarious)
                {
                    m_ComboBoxEnforceOptions.Visible = true;
                }
                else if (button == m_ButtonSoftwareUpdate)
                {
                    m_ComboBoxSoftwareUpdate.Visible = true;
                }
                else if (button == m_ButtonInstallOptions)
                {
                    m_CheckedListBoxInstallOptions.Visible = true;
                }
                OnTimeZonesChanged(null, null);
                UpdateLabelInfo();
            }
        }

        /// <summary>
        /// The install options list is enabled only while this box is fully checked.
        /// </summary>
        private void OnInstallUpdaterCheckChanged(object sender, EventArgs e)
        {
            EnableDisableSoftwareUpdateControls();
        }

        /// <summary>
        /// Rebuilding the options for the newly chosen package clears any checks made for the
        /// previous one.
        /// </summary>
        private void OnComboBoxSoftwareUpdateSelectedIndexChanged(object sender, EventArgs e)
        {
            SetupInstallOptions(((SoftwareUpdateItem)m_ComboBoxSoftwareUpdate.SelectedItem).PackageId);
            EnableDisableSoftwareUpdateControls();
        }

        /// <summary>
        /// Applies only when exactly one picker is visible. If only start is shown, the end picker
        /// takes the earliest end among all computers; if only end is shown, the start picker takes
        /// the latest start. Example: ends on the 5th and 8th put the 5th into the end picker, so
        /// any start after the 5th is flagged.
        /// </summary>
        private void SetWorstCaseScenarioForDatesValidation()
        {
            var bStartDateVisible = !m_ButtonFullDateTimePickerStartVarious.Visible;
            var bEndDateVisible = !m_ButtonFullDateTimePickerEndVarious.Visible;
            //If the start date is shown but not the end date, force the earliest End Date
            if (bStartDateVisible && !bEndDateVisible)
            {
                m_FullDateTimePickerEnd.Value = m_Settings.OrderBy(x => x.MaintenanceWindow.End).First().MaintenanceWindow.End.LocalDateTime;
            }
            //If the end date is shown but not the start date, force the latest Start Date
            if (!bStartDateVisible)
            {
                if(bEndDateVisible)
                {
                    m_FullDateTimePickerStart.Value = m_Settings.OrderByDescending(x => x.MaintenanceWindow.Start).First().MaintenanceWindow.Start.LocalDateTime;
                }
            }
        }

        /// <summary>
        /// SetEndTimePicker disables the open-ended box while ends differ, so revealing the end
        /// picker enables it again.
        /// </summary>
        private void OnVariousEnd(object sender, EventArgs e)
        {
            OnVarious(sender, e);
            m_CheckBoxOpenEnded.Enabled = true;
        }

        /// <summary>
        /// The combo holds only display names, so the zone is found again by matching DisplayName.
        /// The translation labels appear only for a non-local zone and only under pickers that are
        /// visible; the end label is also hidden for an open-ended window.
        /// </summary>
        private void OnTimeZonesChanged(object sender, EventArgs e)
        {
            m_SelectedTimeZone = TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(x => x.DisplayName == m_ComboBoxTimeZones.Text);
            if (m_SelectedTimeZone != null && m_SelectedTimeZone.Id != TimeZoneInfo.Local.Id)
            {
                UpdateTimeZoneLabels();
                m_LabelTimeZoneTranslationStart.Visible = !m_ButtonFullDateTimePickerStartVarious.Visible;
                m_LabelTimeZoneTranslationEnd.Visible = !m_ButtonFullDateTimePickerEndVarious.Visible && !m_CheckBoxOpenEnded.Checked;
            }
            else
            {
                m_LabelTimeZoneTranslationStart.Visible = false;
                m_LabelTimeZoneTranslationEnd.Visible = false;
            }
        }

        /// <summary>
        /// Index 0 needs no privilege. Any other enforcement choice requires the "QueueControl"
        /// privilege, and without it the error blocks OK and disables the software update controls.
        /// </summary>
        private void OnEnforceOptionsChanged(object sender, EventArgs e)
        {
            var message = m_ComboBoxEnforceOptions.SelectedIndex != 0 && !LogonData.HasPrivilege("QueueControl") ? Resources.MWMissingPrivilegeToEnforceMaintenanceWindow : string.Empty;
            m_ErrorProvider.SetError(m_ComboBoxEnforceOptions, message);
            UpdateOkButtonState();
            EnableDisableSoftwareUpdateControls();
        }

        /// <summary>
        /// The software update label, combo and button follow the enforcement error. Installing
        /// requires a real package (a non-empty id) and an enforcement index of at least 1. The
        /// install options follow the install box only when it is enabled and fully checked, so
        /// Indeterminate keeps them disabled.
        /// </summary>
        private void EnableDisableSoftwareUpdateControls()
        {
            var enforceError = m_ErrorProvider.GetError(m_ComboBoxEnforceOptions);

            m_LabelSoftwareUpdate.Enabled = m_ComboBoxSoftwareUpdate.Enabled = m_ButtonSoftwareUpdate.Enabled = string.IsNullOrEmpty(enforceError);

            m_CheckBoxInstallUpdate.Enabled = m_ComboBoxSoftwareUpdate.SelectedItem != null
                                            && ((SoftwareUpdateItem)m_ComboBoxSoftwareUpdate.SelectedItem).PackageId != Guid.Empty
                                            && m_ComboBoxEnforceOptions.SelectedIndex >= 1;

            m_ButtonInstallOptions.Enabled = m_LabelInstallationOptions.Enabled = m_CheckedListBoxInstallOptions.Enabled
                = m_CheckBoxInstallUpdate.Enabled && m_CheckBoxInstallUpdate.CheckState == CheckState.Checked;

            labelFiltered.Visible = m_Filtered;
        }

        /// <summary>
        /// Help can also be requested with F1, which raises HelpRequested and shows the same topic
        /// as the title bar help button.
        /// </summary>
        private void MaintenanceWindowSettingsForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            DisplayHelp();
        }

        /// <summary>
        /// Cancelling the event stops the default help mode of the title bar button and shows the
        /// topic instead.
        /// </summary>
        private void MaintenanceWindowSettingsForm_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            DisplayHelp();
            e.Cancel = true;
            HelpButton = true;
        }

        #endregion Events Handlers

        #region Initialization

        /// <summary>
        /// Order matters here. The defaults must be in the pickers before empty settings copy them,
        /// and every setting must be filled before the pickers compare the computers. The start
        /// picker is set before the end picker because an open-ended end uses start plus one day.
        /// The worst-case dates need both pickers set. The install checkbox is set before the
        /// options, which read its state.
        /// </summary>
        private void DisplayInitialSettings()
        {
            SetControlsToDefaultValues();
            UpdateEmptySettingsToDefaultValues();
            SetMaintenanceWindowEnabledCheckbox();
            SetStartTimePicker();
            SetEndTimePicker();
            SetWorstCaseScenarioForDatesValidation();
            SetNotificationPeriod();
            SetEnforceComboBox();
            SetSoftwareUpdateComboBox();
            SetInstallCheckbox();
            SetInstallOptionsComboBox();
        }

        /// <summary>
        /// Seconds are dropped. For example, 14:37:52 gives a start 7 days later at 14:37:00 and an
        /// end one day after that.
        /// </summary>
        private void SetControlsToDefaultValues()
        {
            var now = DateTime.Now;
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);

            m_FullDateTimePickerStart.Value = now + s_DefaultMaintenanceStartsIn;
            m_FullDateTimePickerEnd.Value = m_FullDateTimePickerStart.Value + s_DefaultMaintenanceDuration;
            m_ComboBoxEnforceOptions.SelectedIndex = 0;
        }

        /// <summary>
        /// Only settings equal to a new MaintenanceWindowSettings get values. They receive the
        /// picker defaults, a two-day notification period and ContinueRun, so they then compare
        /// equal to one another in the Set* methods that follow.
        /// </summary>
        private void UpdateEmptySettingsToDefaultValues()
        {
            var emptySettings = new MaintenanceWindowSettings();
            foreach (var item in m_Settings)
            {
                if (item.MaintenanceWindow.Equals(emptySettings))
                {
                    item.MaintenanceWindow.Start = m_FullDateTimePickerStart.Value;
                    item.MaintenanceWindow.End = m_FullDateTimePickerEnd.Value;
                    item.MaintenanceWindow.NotificationPeriod = s_DefaultNotificationPeriod;
                    item.MaintenanceWindow.EnforcementOption = MaintenanceWindowEnforcementOption.ContinueRun;
                }
            }
        }

        /// <summary>
        /// If the computers disagree, the box shows Indeterminate and the panel is disabled.
        /// ApplySettings then leaves IsDefined unchanged, and UpdateOkButtonState enables OK.
        /// </summary>
        private void SetMaintenanceWindowEnabledCheckbox()
        {
            var value = m_Settings.First().MaintenanceWindow.IsDefined;
            if (m_Settings.All(x => x.MaintenanceWindow.IsDefined == value))
            {
                m_CheckBoxDefineInactivity.Checked = value;
            }
            else
            {
                m_CheckBoxDefineInactivity.CheckState = CheckState.Indeterminate;
                m_InactivityControlsPanel.Enabled = false;
            }
        }

        /// <summary>
        /// DateTimeOffset equality compares instants, so starts stored with different offsets but
        /// the same moment count as equal. The picker shows that moment as local time.
        /// </summary>
        private void SetStartTimePicker()
        {
            var firstOffset = m_Settings.First().MaintenanceWindow.Start;
            if (m_Settings.All(x => x.MaintenanceWindow.Start == firstOffset))
            {
                m_FullDateTimePickerStart.Value = firstOffset.LocalDateTime;
            }
            else
            {
                m_FullDateTimePickerStart.Visible = false;
                m_ButtonFullDateTimePickerStartVarious.Visible = true;
            }
        }

        /// <summary>
        /// An end whose DateTime is DateTime.MaxValue is how ApplySettings stores an open-ended
        /// window. The picker then gets start plus one day as a placeholder. When the ends differ,
        /// the open-ended box is unchecked and locked until the end various button is clicked.
        /// </summary>
        private void SetEndTimePicker()
        {
            var firstOffset = m_Settings.First().MaintenanceWindow.End;
            if (m_Settings.All(x => x.MaintenanceWindow.End == firstOffset))
            {
                if (firstOffset.DateTime == DateTime.MaxValue)
                {
                    m_CheckBoxOpenEnded.Checked = true;
                    m_FullDateTimePickerEnd.Value = m_FullDateTimePickerStart.Value + s_DefaultMaintenanceDuration;
                }
                else
                {
                    m_FullDateTimePickerEnd.Value = firstOffset.LocalDateTime;
                }
            }
            else
            {
                m_CheckBoxOpenEnded.Checked = false;
                m_CheckBoxOpenEnded.Enabled = false;
                m_FullDateTimePickerEnd.Visible = false;
                m_ButtonFullDateTimePickerEndVarious.Visible = true;
            }
        }

        /// <summary>
        /// Only whole days and hours are shown, so 1 day 6 h 30 min appears as "1" and "6" and is
        /// saved back as 1 day 6 h. A value missing from the preset lists is inserted at the top so
        /// the combo can show it.
        /// </summary>
        private void SetNotificationPeriod()
        {
            var firstPeriod = m_Settings.First().MaintenanceWindow.NotificationPeriod;
            if (m_Settings.All(x => x.MaintenanceWindow.NotificationPeriod == firstPeriod))
            {
                string days = firstPeriod.Days.ToString(CultureInfo.InvariantCulture);
                if (!m_ComboBoxDays.Items.Contains(days))
                {
                    m_ComboBoxDays.Items.Insert(0, days);
                }
                m_ComboBoxDays.Text = days;

                var hours = firstPeriod.Hours.ToString(CultureInfo.InvariantCulture);
                if (!m_ComboBoxHours.Items.Contains(hours))
                {
                    m_ComboBoxHours.Items.Insert(0, hours);
                }
                m_ComboBoxHours.Text = hours;
            }
            else
            {
                m_ComboBoxDays.Visible = false;
                m_ComboBoxHours.Visible = false;
                m_ButtonNotificationPeriodVarious.Visible = true;
            }
        }

        /// <summary>
        /// Index 0 is set first, so an enforcement value with no matching item keeps the first
        /// option. The enum value is used directly as the item index, and ApplySettings casts the
        /// index back, so the item order must follow the enum values.
        /// </summary>
        private void SetEnforceComboBox()
        {
            m_ComboBoxEnforceOptions.SelectedIndex = 0;
            var option = m_Settings.First().MaintenanceWindow.EnforcementOption;
            if (m_Settings.All(x => x.MaintenanceWindow.EnforcementOption == option))
            {
                var index = (int)option;
                if (index < m_ComboBoxEnforceOptions.Items.Count)
                {
                    m_ComboBoxEnforceOptions.SelectedIndex = (int)option;
                }
            }
            else
            {
                m_ComboBoxEnforceOptions.Visible = false;
                m_ButtonEnforceOptionVarious.Visible = true;
            }
        }

        /// <summary>
        /// Item 0 is always the "no software update" entry with Guid.Empty, and the packages follow
        /// sorted by display name. A package without a name gets the unnamed text with its id.
        /// Names shared by several packages get the id appended, so two packages called "Patch"
        /// become "Patch (id)" each.
        /// </summary>
        private void SetSoftwareUpdateComboBox()
        {
            m_ComboBoxSoftwareUpdate.Items.Clear();
            m_ComboBoxSoftwareUpdate.Items.Add(new SoftwareUpdateItem(Guid.Empty, Resources.NoSoftwareUpdate));

            if (m_AvailablePackages != null)
            {
                var items = new List<SoftwareUpdateItem>();
                foreach (var package in m_AvailablePackages)
                {
                    var name = package.Name;
                    if (name == null)
                    {
                        name = string.Format(Resources.UnnamedPackage, package.Id);
                    }
                    else if (m_AvailablePackages.Count(p => p.Name == name) > 1)
                    {
                        name = string.Format("{0} ({1})", name, package.Id);
                    }
                    items.Add(new SoftwareUpdateItem(package.Id, name));
                }
                // AddRange needs an object array, hence the OfType<object> before ToArray.
                m_ComboBoxSoftwareUpdate.Items.AddRange(items.OrderBy(item => item.PackageName).OfType<object>().ToArray());
            }
            m_ComboBoxSoftwareUpdate.SelectedIndex = 0;

            var softwareUpdateOption = m_Settings.First().MaintenanceWindow.SoftwareUpdate;
            if (m_Settings.All(x => x.MaintenanceWindow.SoftwareUpdate == softwareUpdateOption))
            {
                if (softwareUpdateOption == Guid.Empty)
                {
                    m_ComboBoxSoftwareUpdate.SelectedIndex = 0;
                }
                else
                {
                    // A shared package missing from the available list is added as an entry built
                    // from the first computer's stored description, so the selection survives and
                    // is saved back unchanged on OK.
                    var item = m_ComboBoxSoftwareUpdate.Items.OfType<SoftwareUpdateItem>().FirstOrDefault(i => i.PackageId == softwareUpdateOption);
                    if (item != null)
                    {
                        m_ComboBoxSoftwareUpdate.SelectedItem = item;
                    }
                    else
                    {
                        item = new SoftwareUpdateItem(softwareUpdateOption, string.Format(Resources.UnconfirmedPackage, m_Settings.First().MaintenanceWindow.SoftwareUpdateDescription));
                        m_ComboBoxSoftwareUpdate.Items.Add(item);
                        m_ComboBoxSoftwareUpdate.SelectedItem = item;
                    }
                }
            }
            else
            {
                m_ComboBoxSoftwareUpdate.Visible = false;
                m_ButtonSoftwareUpdate.Visible = true;
            }
        }

        /// <summary>
        /// All computers installing gives Checked, some gives Indeterminate, and none gives
        /// Unchecked. ApplySettings leaves the flag untouched while the box stays Indeterminate.
        /// </summary>
        private void SetInstallCheckbox()
        {
            if (m_Settings.All(x => x.MaintenanceWindow.InstallSoftwareUpdate))
            {
                m_CheckBoxInstallUpdate.CheckState = CheckState.Checked;
            }
            else if (m_Settings.Any(x => x.MaintenanceWindow.InstallSoftwareUpdate))
            {
                m_CheckBoxInstallUpdate.CheckState = CheckState.Indeterminate;
            }
            else
            {
                m_CheckBoxInstallUpdate.CheckState = CheckState.Unchecked;
            }
        }

        /// <summary>
        /// The options are shown only if all computers share both the package and the option value.
        /// Each option is checked when its code ANDed with the shared value is nonzero; for
        /// example, value 5 with codes 1, 2 and 4 checks the first and third.
        /// </summary>
        private void SetInstallOptionsComboBox()
        {
            m_CheckedListBoxInstallOptions.Enabled = m_CheckBoxInstallUpdate.Enabled && m_CheckBoxInstallUpdate.Checked;
            var installOption = m_Settings.First().MaintenanceWindow.SoftwareUpdateOptions;

            var softwareUpdateOption = m_Settings.First().MaintenanceWindow.SoftwareUpdate;
            if (m_Settings.All(x => x.MaintenanceWindow.SoftwareUpdate == softwareUpdateOption))
            {
                SetupInstallOptions(softwareUpdateOption);
                if (m_Settings.All(x => x.MaintenanceWindow.SoftwareUpdateOptions == installOption))
                {
                    for (var i = 0; i < m_InstallOptions.Count; i++)
                    {
                        m_CheckedListBoxInstallOptions.SetItemChecked(i, 0 != (installOption & m_InstallOptions[i].Key));
                    }

                    m_CheckedListBoxInstallOptions.Enabled = m_Settings.All(x => x.MaintenanceWindow.InstallSoftwareUpdate);
                }
                else
                {
                    m_ButtonInstallOptions.Visible = true;
                    m_CheckedListBoxInstallOptions.Visible = false;
                }
            }
            else
            {
                m_ButtonInstallOptions.Visible = true;
                m_CheckedListBoxInstallOptions.Visible = false;
            }
        }

        /// <summary>
        /// A Guid.Empty or unknown package id leaves the list empty. The display text is looked up
        /// in the resources by the option's identifier and falls back to its Name.
        /// </summary>
        private void SetupInstallOptions(Guid softwareUpdate)
        {
            m_InstallOptions.Clear();
            var package = m_AvailablePackages.FirstOrDefault(p => p.Id == softwareUpdate);
            if (package != null && package.Options != null)
            {
                foreach (var option in package.Options)
                {
                    m_InstallOptions.Add(new KeyValuePair<long, string>(option.Code, Resources.ResourceManager.GetString(option.Identifier) ?? option.Name));
                }
            }

            // List<T> raises no change notifications, so the binding must be reset by hand or the
            // checked list box keeps showing the old items.
            m_BindingSource.ResetBindings(true);
        }

        /// <summary>
        /// The hint is shown whenever any field is mixed across the computers: an Indeterminate
        /// checkbox or any visible various button.
        /// </summary>
        private void UpdateLabelInfo()
        {
            m_LabelInfo.Visible = m_CheckBoxDefineInactivity.CheckState == CheckState.Indeterminate
                || m_ButtonFullDateTimePickerStartVarious.Visible || m_ButtonFullDateTimePickerEndVarious.Visible
                || m_ButtonNotificationPeriodVarious.Visible || m_ButtonEnforceOptionVarious.Visible
                || m_ButtonSoftwareUpdate.Visible || m_ButtonInstallOptions.Visible
                || m_CheckBoxInstallUpdate.CheckState == CheckState.Indeterminate;
        }

        #endregion Initialization

        #region Other functions

        /// <summary>
        /// Only display names go into the combo, and OnTimeZonesChanged maps the text back to a
        /// TimeZoneInfo. Setting the text selects the local zone by default.
        /// </summary>
        private void FillSystemTimeZones()
        {
            //Read all system time zones and display in the ComboBox
            var timeZones = TimeZoneInfo.GetSystemTimeZones();
            m_ComboBoxTimeZones.Items.AddRange(timeZones.Select(x => x.DisplayName).ToArray());
            m_ComboBoxTimeZones.Text = TimeZoneInfo.Local.DisplayName;
        }

        /// <summary>
        /// The picker values are read as wall-clock times in the selected zone and shown as local
        /// times. Example: with the selected zone at UTC+2 and local at UTC+0, a picker time of
        /// 12:00 shows 10:00. The kind is set to Unspecified because ConvertTime rejects a
        /// Local-kind value whose source zone is not local.
        /// </summary>
        private void UpdateTimeZoneLabels()
        {
            if (m_SelectedTimeZone.Id == TimeZoneInfo.Local.Id)
            {
                return;
            }

            var startDateTimeUnspecified = DateTime.SpecifyKind(m_FullDateTimePickerStart.Value, DateTimeKind.Unspecified);
            var startDateTimeLocal = TimeZoneInfo.ConvertTime(startDateTimeUnspecified, m_SelectedTimeZone, TimeZoneInfo.Local);

            var endDateTimeUnspecified = DateTime.SpecifyKind(m_FullDateTimePickerEnd.Value, DateTimeKind.Unspecified);
            var endDateTimeLocal = TimeZoneInfo.ConvertTime(endDateTimeUnspecified, m_SelectedTimeZone, TimeZoneInfo.Local);

            m_LabelTimeZoneTranslationStart.Text = string.Format(Resources.MWSettingLabelTimeZoneInfo, startDateTimeLocal);
            m_LabelTimeZoneTranslationEnd.Text = string.Format(Resources.MWSettingLabelTimeZoneInfo, endDateTimeLocal);
        }

        /// <summary>
        /// A disabled panel enables OK whatever the errors. Otherwise OK needs both date pickers
        /// and the enforcement combo to have an empty error, which is what GetError returns when
        /// none is set. Despite its name, startEndDatesError is true when both pickers have no
        /// error.
        /// </summary>
        private void UpdateOkButtonState()
        {
            var indeterminateState = !m_InactivityControlsPanel.Enabled;
            var startEndDatesError = m_ErrorProvider.GetError(m_FullDateTimePickerStart) == string.Empty &&
                m_ErrorProvider.GetError(m_FullDateTimePickerEnd) == string.Empty;
            var enforceError = m_ErrorProvider.GetError(m_ComboBoxEnforceOptions) == string.Empty;

            m_ButtonOK.Enabled = indeterminateState || startEndDatesError && enforceError;
        }

        /// <summary>
        /// The conversion matches UpdateTimeZoneLabels, so the stored times are the local times
        /// shown in the translation labels.
        /// </summary>
        private void ApplySettings()
        {
            //Startdate and endate are shown in the time-zone selected-> convert to local time zone dates
            var startDate = m_FullDateTimePickerStart.Value;
            // Converted to local time, the values become DateTimeOffsets with the local offset.
            var endDate = m_FullDateTimePickerEnd.Value;
            if (m_SelectedTimeZone.Id != TimeZoneInfo.Local.Id)
            {
                startDate = DateTime.SpecifyKind(startDate, DateTimeKind.Unspecified);
                startDate = TimeZoneInfo.ConvertTime(startDate, m_SelectedTimeZone, TimeZoneInfo.Local);
                endDate = DateTime.SpecifyKind(endDate, DateTimeKind.Unspecified);
                endDate = TimeZoneInfo.ConvertTime(endDate, m_SelectedTimeZone, TimeZoneInfo.Local);

            }

            var settingsStart = new DateTimeOffset(startDate);
            // A checked open-ended box is stored as DateTimeOffset.MaxValue,
            // which SetEndTimePicker recognises when the dialog opens again.
            var settingsEnd = !m_CheckBoxOpenEnded.Checked ? new DateTimeOffset(endDate) : DateTimeOffset.MaxValue;
            // TryParse sets its output to 0 on failure, so an empty combo text gives zero days or
            // hours.
            int days = 0, hours = 0;
            int.TryParse(m_ComboBoxDays.Text, out days);
            int.TryParse(m_ComboBoxHours.Text, out hours);
            // For example, "2" days and "6" hours give 2.06:00:00, with minutes always zero.
            var settingsNotificationPeriod = new TimeSpan(days, hours, 0, 0);
            // Each field is written only if its editor was visible, or its checkbox was not
            // Indeterminate, so mixed values the user never revealed are kept per computer. A null
            // window is replaced first so the assignments have a target.
            foreach (var item in m_Settings)
            {
                if (item.MaintenanceWindow == null)
                {
                    item.MaintenanceWindow = new MaintenanceWindowSettings();
                }

                if (m_CheckBoxDefineInactivity.CheckState != CheckState.Indeterminate)
                {
                    item.MaintenanceWindow.IsDefined = m_CheckBoxDefineInactivity.Checked;
                }
                if (!m_ButtonFullDateTimePickerStartVarious.Visible)
                {
                    item.MaintenanceWindow.Start = settingsStart;
                }
                if (!m_ButtonFullDateTimePickerEndVarious.Visible)
                {
                    item.MaintenanceWindow.End = settingsEnd;
                }
                if (!m_ButtonNotificationPeriodVarious.Visible)
                {
                    item.MaintenanceWindow.NotificationPeriod = settingsNotificationPeriod;
                }
                if (!m_ButtonEnforceOptionVarious.Visible)
                {
                    // The item index is cast back to the enum, which relies on the item order
                    // matching the enum values.
                    item.MaintenanceWindow.EnforcementOption = (MaintenanceWindowEnforcementOption)m_ComboBoxEnforceOptions.SelectedIndex;
                }
                if (!m_ButtonSoftwareUpdate.Visible)
                {
                    var package = m_ComboBoxSoftwareUpdate.SelectedItem as SoftwareUpdateItem;
                    // The stored description is the displayed name, including any appended id.
                    // SetSoftwareUpdateComboBox shows it for a package that is no longer
                    // available.
                    item.MaintenanceWindow.SoftwareUpdate = package == null ? Guid.Empty : package.PackageId;
                    item.MaintenanceWindow.SoftwareUpdateDescription = package == null ? string.Empty: package.PackageName;
                }
                if (m_CheckBoxInstallUpdate.CheckState != CheckState.Indeterminate)
                {
                    item.MaintenanceWindow.InstallSoftwareUpdate = m_CheckBoxInstallUpdate.Checked;
                }
                if (!m_ButtonInstallOptions.Visible)
                {
                    // The codes of the checked options are summed; an empty list stores 0.
                    item.MaintenanceWindow.SoftwareUpdateOptions = m_CheckedListBoxInstallOptions.CheckedItems.OfType<KeyValuePair<long, string>>().Sum(p => p.Key);
                }
            }
        }

        /// <summary>
        /// Both the F1 key and the title bar help button open this same help topic.
        /// </summary>
        private void DisplayHelp()
        {
            var helpManager = new HelpManager();
            helpManager.DisplayTopicId(this, HelpTopicId.DiscoveryServices_Computers_MainenanceWindow);
        }

        #endregion Other functions

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// components owns the error provider and the tooltip, which are released along with the
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and connects every event handler of this form. All various buttons
        /// use OnVarious except the end one, which uses OnVariousEnd. The constructor must call
        /// this before it touches any control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaintenanceWindowSettingsForm));
            this.m_LabelStartPeriod = new System.Windows.Forms.Label();
            this.m_CheckBoxDefineInactivity = new System.Windows.Forms.CheckBox();
            this.m_Label2 = new System.Windows.Forms.Label();
            this.m_ButtonOK = new System.Windows.Forms.Button();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_Label4 = new System.Windows.Forms.Label();
            this.m_Label5 = new System.Windows.Forms.Label();
            this.m_ComboBoxHours = new System.Windows.Forms.ComboBox();
            this.m_ComboBoxDays = new System.Windows.Forms.ComboBox();
            this.m_InactivityControlsPanel = new System.Windows.Forms.Panel();
            this.labelFiltered = new System.Windows.Forms.Label();
            this.m_ButtonInstallOptions = new System.Windows.Forms.Button();
            this.m_LabelInstallationOptions = new System.Windows.Forms.Label();
            this.m_CheckBoxInstallUpdate = new System.Windows.Forms.CheckBox();
            this.m_ButtonSoftwareUpdate = new System.Windows.Forms.Button();
            this.m_ComboBoxSoftwareUpdate = new System.Windows.Forms.ComboBox();
            this.m_LabelSoftwareUpdate = new System.Windows.Forms.Label();
            this.m_ButtonEnforceOptionVarious = new System.Windows.Forms.Button();
            this.m_ButtonFullDateTimePickerStartVarious = new System.Windows.Forms.Button();
            this.m_ButtonFullDateTimePickerEndVarious = new System.Windows.Forms.Button();
            this.m_ButtonNotificationPeriodVarious = new System.Windows.Forms.Button();
            this.m_ComboBoxEnforceOptions = new System.Windows.Forms.ComboBox();
            this.m_ComboBoxTimeZones = new System.Windows.Forms.ComboBox();
            this.m_Label1 = new System.Windows.Forms.Label();
            this.m_LabelTimeZone = new System.Windows.Forms.Label();
            this.m_LabelNotificationPeriod = new System.Windows.Forms.Label();
            this.m_LabelEnforce = new System.Windows.Forms.Label();
            this.m_LabelSeparationLine = new System.Windows.Forms.Label();
            this.m_CheckBoxOpenEnded = new System.Windows.Forms.CheckBox();
            this.m_LabelEndPeriod = new System.Windows.Forms.Label();
            this.m_FullDateTimePickerStart = new FullDateTimePicker();
            this.m_FullDateTimePickerEnd = new FullDateTimePicker();
            this.m_LabelTimeZoneTranslationStart = new System.Windows.Forms.Label();
            this.m_LabelTimeZoneTranslationEnd = new System.Windows.Forms.Label();
            this.m_CheckedListBoxInstallOptions = new System.Windows.Forms.CheckedListBox();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_LabelInfo = new System.Windows.Forms.Label();
            this.m_ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.m_InactivityControlsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelStartPeriod
            // 
            resources.ApplyResources(this.m_LabelStartPeriod, "m_LabelStartPeriod");
            this.m_LabelStartPeriod.Name = "m_LabelStartPeriod";
            // 
            // m_CheckBoxDefineInactivity
            // 
            resources.ApplyResources(this.m_CheckBoxDefineInactivity, "m_CheckBoxDefineInactivity");
            this.m_CheckBoxDefineInactivity.Checked = true;
            this.m_CheckBoxDefineInactivity.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CheckBoxDefineInactivity.Name = "m_CheckBoxDefineInactivity";
            this.m_CheckBoxDefineInactivity.UseVisualStyleBackColor = true;
            this.m_CheckBoxDefineInactivity.CheckedChanged += new System.EventHandler(this.OnDefineInactivityChanged);
            // 
            // m_Label2
            // 
            resources.ApplyResources(this.m_Label2, "m_Label2");
            this.m_Label2.Name = "m_Label2";
            // 
            // m_ButtonOK
            // 
            resources.ApplyResources(this.m_ButtonOK, "m_ButtonOK");
            this.m_ButtonOK.Name = "m_ButtonOK";
            this.m_ButtonOK.UseVisualStyleBackColor = true;
            this.m_ButtonOK.Click += new System.EventHandler(this.OnOK);
            // 
            // m_ButtonCancel
            // 
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_Label4
            // 
            resources.ApplyResources(this.m_Label4, "m_Label4");
            this.m_Label4.Name = "m_Label4";
            // 
            // m_Label5
            // 
            resources.ApplyResources(this.m_Label5, "m_Label5");
            this.m_Label5.Name = "m_Label5";
            // 
            // m_ComboBoxHours
            // 
            this.m_ComboBoxHours.FormattingEnabled = true;
            this.m_ComboBoxHours.Items.AddRange(new object[] {
            resources.GetString("m_ComboBoxHours.Items"),
            resources.GetString("m_ComboBoxHours.Items1"),
            resources.GetString("m_ComboBoxHours.Items2"),
            resources.GetString("m_ComboBoxHours.Items3"),
            resources.GetString("m_ComboBoxHours.Items4"),
            resources.GetString("m_ComboBoxHours.Items5"),
            resources.GetString("m_ComboBoxHours.Items6")});
            resources.ApplyResources(this.m_ComboBoxHours, "m_ComboBoxHours");
            this.m_ComboBoxHours.Name = "m_ComboBoxHours";
            this.m_ComboBoxHours.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnComboBoxKeyPress);
            // 
            // m_ComboBoxDays
            // 
            this.m_ComboBoxDays.FormattingEnabled = true;
            this.m_ComboBoxDays.Items.AddRange(new object[] {
            resources.GetString("m_ComboBoxDays.Items"),
            resources.GetString("m_ComboBoxDays.Items1"),
            resources.GetString("m_ComboBoxDays.Items2"),
            resources.GetString("m_ComboBoxDays.Items3"),
            resources.GetString("m_ComboBoxDays.Items4"),
            resources.GetString("m_ComboBoxDays.Items5"),
            resources.GetString("m_ComboBoxDays.Items6"),
            resources.GetString("m_ComboBoxDays.Items7"),
            resources.GetString("m_ComboBoxDays.Items8"),
            resources.GetString("m_ComboBoxDays.Items9")});
            resources.ApplyResources(this.m_ComboBoxDays, "m_ComboBoxDays");
            this.m_ComboBoxDays.Name = "m_ComboBoxDays";
            this.m_ComboBoxDays.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnComboBoxKeyPress);
            // 
            // m_InactivityControlsPanel
            // 
            resources.ApplyResources(this.m_InactivityControlsPanel, "m_InactivityControlsPanel");
            this.m_InactivityControlsPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_InactivityControlsPanel.Controls.Add(this.labelFiltered);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ButtonInstallOptions);
            this.m_InactivityControlsPanel.Controls.Add(this.m_LabelInstallationOptions);
            this.m_InactivityControlsPanel.Controls.Add(this.m_CheckBoxInstallUpdate);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ButtonSoftwareUpdate);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ComboBoxSoftwareUpdate);
            this.m_InactivityControlsPanel.Controls.Add(this.m_LabelSoftwareUpdate);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ButtonEnforceOptionVarious);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ButtonFullDateTimePickerStartVarious);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ButtonFullDateTimePickerEndVarious);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ButtonNotificationPeriodVarious);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ComboBoxEnforceOptions);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ComboBoxTimeZones);
            this.m_InactivityControlsPanel.Controls.Add(this.m_Label1);
            this.m_InactivityControlsPanel.Controls.Add(this.m_LabelTimeZone);
            this.m_InactivityControlsPanel.Controls.Add(this.m_LabelNotificationPeriod);
            this.m_InactivityControlsPanel.Controls.Add(this.m_LabelEnforce);
            this.m_InactivityControlsPanel.Controls.Add(this.m_LabelSeparationLine);
            this.m_InactivityControlsPanel.Controls.Add(this.m_CheckBoxOpenEnded);
            this.m_InactivityControlsPanel.Controls.Add(this.m_LabelEndPeriod);
            this.m_InactivityControlsPanel.Controls.Add(this.m_LabelStartPeriod);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ComboBoxDays);
            this.m_InactivityControlsPanel.Controls.Add(this.m_ComboBoxHours);
            this.m_InactivityControlsPanel.Controls.Add(this.m_Label2);
            this.m_InactivityControlsPanel.Controls.Add(this.m_Label5);
            this.m_InactivityControlsPanel.Controls.Add(this.m_FullDateTimePickerStart);
            this.m_InactivityControlsPanel.Controls.Add(this.m_Label4);
            this.m_InactivityControlsPanel.Controls.Add(this.m_FullDateTimePickerEnd);
            this.m_InactivityControlsPanel.Controls.Add(this.m_LabelTimeZoneTranslationStart);
            this.m_InactivityControlsPanel.Controls.Add(this.m_LabelTimeZoneTranslationEnd);
            this.m_InactivityControlsPanel.Controls.Add(this.m_CheckedListBoxInstallOptions);
            this.m_InactivityControlsPanel.Name = "m_InactivityControlsPanel";
            // 
            // labelFiltered
            // 
            resources.ApplyResources(this.labelFiltered, "labelFiltered");
            this.labelFiltered.BackColor = System.Drawing.SystemColors.Info;
            this.labelFiltered.Name = "labelFiltered";
            // 
            // m_ButtonInstallOptions
            // 
            this.m_ButtonInstallOptions.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_ButtonInstallOptions, "m_ButtonInstallOptions");
            this.m_ButtonInstallOptions.Name = "m_ButtonInstallOptions";
            this.m_ToolTip1.SetToolTip(this.m_ButtonInstallOptions, resources.GetString("m_ButtonInstallOptions.ToolTip"));
            this.m_ButtonInstallOptions.UseVisualStyleBackColor = false;
            this.m_ButtonInstallOptions.Click += new System.EventHandler(this.OnVarious);
            // 
            // m_LabelInstallationOptions
            // 
            resources.ApplyResources(this.m_LabelInstallationOptions, "m_LabelInstallationOptions");
            this.m_LabelInstallationOptions.Name = "m_LabelInstallationOptions";
            // 
            // m_CheckBoxInstallUpdate
            // 
            resources.ApplyResources(this.m_CheckBoxInstallUpdate, "m_CheckBoxInstallUpdate");
            this.m_CheckBoxInstallUpdate.Name = "m_CheckBoxInstallUpdate";
            this.m_CheckBoxInstallUpdate.UseVisualStyleBackColor = true;
            this.m_CheckBoxInstallUpdate.CheckedChanged += new System.EventHandler(this.OnInstallUpdaterCheckChanged);
            // 
            // m_ButtonSoftwareUpdate
            // 
            this.m_ButtonSoftwareUpdate.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_ButtonSoftwareUpdate, "m_ButtonSoftwareUpdate");
            this.m_ButtonSoftwareUpdate.Name = "m_ButtonSoftwareUpdate";
            this.m_ToolTip1.SetToolTip(this.m_ButtonSoftwareUpdate, resources.GetString("m_ButtonSoftwareUpdate.ToolTip"));
            this.m_ButtonSoftwareUpdate.UseVisualStyleBackColor = false;
            this.m_ButtonSoftwareUpdate.Click += new System.EventHandler(this.OnVarious);
            // 
            // m_ComboBoxSoftwareUpdate
            // 
            this.m_ComboBoxSoftwareUpdate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxSoftwareUpdate.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxSoftwareUpdate, "m_ComboBoxSoftwareUpdate");
            this.m_ComboBoxSoftwareUpdate.Name = "m_ComboBoxSoftwareUpdate";
            this.m_ComboBoxSoftwareUpdate.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxSoftwareUpdateSelectedIndexChanged);
            // 
            // m_LabelSoftwareUpdate
            // 
            resources.ApplyResources(this.m_LabelSoftwareUpdate, "m_LabelSoftwareUpdate");
            this.m_LabelSoftwareUpdate.Name = "m_LabelSoftwareUpdate";
            // 
            // m_ButtonEnforceOptionVarious
            // 
            this.m_ButtonEnforceOptionVarious.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_ButtonEnforceOptionVarious, "m_ButtonEnforceOptionVarious");
            this.m_ButtonEnforceOptionVarious.Name = "m_ButtonEnforceOptionVarious";
            this.m_ToolTip1.SetToolTip(this.m_ButtonEnforceOptionVarious, resources.GetString("m_ButtonEnforceOptionVarious.ToolTip"));
            this.m_ButtonEnforceOptionVarious.UseVisualStyleBackColor = false;
            this.m_ButtonEnforceOptionVarious.Click += new System.EventHandler(this.OnVarious);
            // 
            // m_ButtonFullDateTimePickerStartVarious
            // 
            this.m_ButtonFullDateTimePickerStartVarious.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_ButtonFullDateTimePickerStartVarious, "m_ButtonFullDateTimePickerStartVarious");
            this.m_ButtonFullDateTimePickerStartVarious.Name = "m_ButtonFullDateTimePickerStartVarious";
            this.m_ToolTip1.SetToolTip(this.m_ButtonFullDateTimePickerStartVarious, resources.GetString("m_ButtonFullDateTimePickerStartVarious.ToolTip"));
            this.m_ButtonFullDateTimePickerStartVarious.UseVisualStyleBackColor = false;
            this.m_ButtonFullDateTimePickerStartVarious.Click += new System.EventHandler(this.OnVarious);
            // 
            // m_ButtonFullDateTimePickerEndVarious
            // 
            this.m_ButtonFullDateTimePickerEndVarious.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_ButtonFullDateTimePickerEndVarious, "m_ButtonFullDateTimePickerEndVarious");
            this.m_ButtonFullDateTimePickerEndVarious.Name = "m_ButtonFullDateTimePickerEndVarious";
            this.m_ToolTip1.SetToolTip(this.m_ButtonFullDateTimePickerEndVarious, resources.GetString("m_ButtonFullDateTimePickerEndVarious.ToolTip"));
            this.m_ButtonFullDateTimePickerEndVarious.UseVisualStyleBackColor = false;
            this.m_ButtonFullDateTimePickerEndVarious.Click += new System.EventHandler(this.OnVariousEnd);
            // 
            // m_ButtonNotificationPeriodVarious
            // 
            this.m_ButtonNotificationPeriodVarious.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_ButtonNotificationPeriodVarious, "m_ButtonNotificationPeriodVarious");
            this.m_ButtonNotificationPeriodVarious.Name = "m_ButtonNotificationPeriodVarious";
            this.m_ToolTip1.SetToolTip(this.m_ButtonNotificationPeriodVarious, resources.GetString("m_ButtonNotificationPeriodVarious.ToolTip"));
            this.m_ButtonNotificationPeriodVarious.UseVisualStyleBackColor = false;
            this.m_ButtonNotificationPeriodVarious.Click += new System.EventHandler(this.OnVarious);
            // 
            // m_ComboBoxEnforceOptions
            // 
            this.m_ComboBoxEnforceOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxEnforceOptions.FormattingEnabled = true;
            this.m_ComboBoxEnforceOptions.Items.AddRange(new object[] {
            resources.GetString("m_ComboBoxEnforceOptions.Items"),
            resources.GetString("m_ComboBoxEnforceOptions.Items1"),
            resources.GetString("m_ComboBoxEnforceOptions.Items2")});
            resources.ApplyResources(this.m_ComboBoxEnforceOptions, "m_ComboBoxEnforceOptions");
            this.m_ComboBoxEnforceOptions.Name = "m_ComboBoxEnforceOptions";
            this.m_ComboBoxEnforceOptions.SelectedIndexChanged += new System.EventHandler(this.OnEnforceOptionsChanged);
            // 
            // m_ComboBoxTimeZones
            // 
            this.m_ComboBoxTimeZones.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxTimeZones.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxTimeZones, "m_ComboBoxTimeZones");
            this.m_ComboBoxTimeZones.Name = "m_ComboBoxTimeZones";
            this.m_ComboBoxTimeZones.SelectedIndexChanged += new System.EventHandler(this.OnTimeZonesChanged);
            // 
            // m_Label1
            // 
            this.m_Label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.m_Label1, "m_Label1");
            this.m_Label1.Name = "m_Label1";
            // 
            // m_LabelTimeZone
            // 
            resources.ApplyResources(this.m_LabelTimeZone, "m_LabelTimeZone");
            this.m_LabelTimeZone.Name = "m_LabelTimeZone";
            // 
            // m_LabelNotificationPeriod
            // 
            resources.ApplyResources(this.m_LabelNotificationPeriod, "m_LabelNotificationPeriod");
            this.m_LabelNotificationPeriod.Name = "m_LabelNotificationPeriod";
            // 
            // m_LabelEnforce
            // 
            resources.ApplyResources(this.m_LabelEnforce, "m_LabelEnforce");
            this.m_LabelEnforce.Name = "m_LabelEnforce";
            // 
            // m_LabelSeparationLine
            // 
            this.m_LabelSeparationLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.m_LabelSeparationLine, "m_LabelSeparationLine");
            this.m_LabelSeparationLine.Name = "m_LabelSeparationLine";
            // 
            // m_CheckBoxOpenEnded
            // 
            resources.ApplyResources(this.m_CheckBoxOpenEnded, "m_CheckBoxOpenEnded");
            this.m_CheckBoxOpenEnded.Name = "m_CheckBoxOpenEnded";
            this.m_CheckBoxOpenEnded.UseVisualStyleBackColor = true;
            this.m_CheckBoxOpenEnded.CheckedChanged += new System.EventHandler(this.OnOpenEndedChanged);
            // 
            // m_LabelEndPeriod
            // 
            resources.ApplyResources(this.m_LabelEndPeriod, "m_LabelEndPeriod");
            this.m_LabelEndPeriod.Name = "m_LabelEndPeriod";
            // 
            // m_FullDateTimePickerStart
            // 
            resources.ApplyResources(this.m_FullDateTimePickerStart, "m_FullDateTimePickerStart");
            this.m_FullDateTimePickerStart.HideDatePicker = false;
            this.m_FullDateTimePickerStart.HideTimePicker = false;
            this.m_FullDateTimePickerStart.HideUtcPromptCheckbox = true;
            this.m_FullDateTimePickerStart.Name = "m_FullDateTimePickerStart";
            this.m_FullDateTimePickerStart.UseShortTimePattern = true;
            this.m_FullDateTimePickerStart.UtcPrompt = null;
            this.m_FullDateTimePickerStart.Value = new System.DateTime(2010, 3, 23, 5, 28, 12, 680);
            this.m_FullDateTimePickerStart.ValueChanged += new System.EventHandler(this.OnDateTimeChanged);
            // 
            // m_FullDateTimePickerEnd
            // 
            resources.ApplyResources(this.m_FullDateTimePickerEnd, "m_FullDateTimePickerEnd");
            this.m_FullDateTimePickerEnd.HideDatePicker = false;
            this.m_FullDateTimePickerEnd.HideTimePicker = false;
            this.m_FullDateTimePickerEnd.HideUtcPromptCheckbox = true;
            this.m_FullDateTimePickerEnd.Name = "m_FullDateTimePickerEnd";
            this.m_FullDateTimePickerEnd.UseShortTimePattern = true;
            this.m_FullDateTimePickerEnd.UtcPrompt = null;
            this.m_FullDateTimePickerEnd.Value = new System.DateTime(2010, 3, 23, 5, 28, 12, 680);
            this.m_FullDateTimePickerEnd.ValueChanged += new System.EventHandler(this.OnDateTimeChanged);
            // 
            // m_LabelTimeZoneTranslationStart
            // 
            this.m_LabelTimeZoneTranslationStart.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this.m_LabelTimeZoneTranslationStart, "m_LabelTimeZoneTranslationStart");
            this.m_LabelTimeZoneTranslationStart.Name = "m_LabelTimeZoneTranslationStart";
            // 
            // m_LabelTimeZoneTranslationEnd
            // 
            this.m_LabelTimeZoneTranslationEnd.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            resources.ApplyResources(this.m_LabelTimeZoneTranslationEnd, "m_LabelTimeZoneTranslationEnd");
            this.m_LabelTimeZoneTranslationEnd.Name = "m_LabelTimeZoneTranslationEnd";
            // 
            // m_CheckedListBoxInstallOptions
            // 
            resources.ApplyResources(this.m_CheckedListBoxInstallOptions, "m_CheckedListBoxInstallOptions");
            this.m_CheckedListBoxInstallOptions.FormattingEnabled = true;
            this.m_CheckedListBoxInstallOptions.Name = "m_CheckedListBoxInstallOptions";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_LabelInfo
            // 
            resources.ApplyResources(this.m_LabelInfo, "m_LabelInfo");
            this.m_LabelInfo.BackColor = System.Drawing.SystemColors.Info;
            this.m_LabelInfo.Name = "m_LabelInfo";
            // 
            // MaintenanceWindowSettingsForm
            // 
            this.AcceptButton = this.m_ButtonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_ButtonCancel;
            this.Controls.Add(this.m_ButtonCancel);
            this.Controls.Add(this.m_ButtonOK);
            this.Controls.Add(this.m_LabelInfo);
            this.Controls.Add(this.m_InactivityControlsPanel);
            this.Controls.Add(this.m_CheckBoxDefineInactivity);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MaintenanceWindowSettingsForm";
            this.ShowIcon = false;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.MaintenanceWindowSettingsForm_HelpButtonClicked);
            this.Load += new System.EventHandler(this.OnLoad);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MaintenanceWindowSettingsForm_HelpRequested);
            this.m_InactivityControlsPanel.ResumeLayout(false);
            this.m_InactivityControlsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label m_LabelStartPeriod;
        private System.Windows.Forms.CheckBox m_CheckBoxDefineInactivity;
        private System.Windows.Forms.Label m_Label2;
        private System.Windows.Forms.Button m_ButtonOK;
        private System.Windows.Forms.Button m_ButtonCancel;
        private FullDateTimePicker m_FullDateTimePickerStart;
        private FullDateTimePicker m_FullDateTimePickerEnd;
        private System.Windows.Forms.Label m_Label4;
        private System.Windows.Forms.Label m_Label5;
        private System.Windows.Forms.ComboBox m_ComboBoxHours;
        private System.Windows.Forms.ComboBox m_ComboBoxDays;
        private System.Windows.Forms.Panel m_InactivityControlsPanel;
        private System.Windows.Forms.CheckBox m_CheckBoxOpenEnded;
        /// <summary>
        /// The error text per control is the validation state that UpdateOkButtonState and
        /// EnableDisableSoftwareUpdateControls read back.
        /// </summary>
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.Label m_LabelEnforce;
        private System.Windows.Forms.Label m_LabelSeparationLine;
        private System.Windows.Forms.Label m_LabelInfo;
        private System.Windows.Forms.Label m_LabelTimeZone;
        /// <summary>
        /// While a various button is visible, its field is treated as mixed and is not written by
        /// ApplySettings.
        /// </summary>
        private System.Windows.Forms.Button m_ButtonFullDateTimePickerStartVarious;
        private System.Windows.Forms.Button m_ButtonFullDateTimePickerEndVarious;
        private System.Windows.Forms.Label m_Label1;
        private System.Windows.Forms.Label m_LabelNotificationPeriod;
        private System.Windows.Forms.ToolTip m_ToolTip1;
        private System.Windows.Forms.ComboBox m_ComboBoxTimeZones;
        private System.Windows.Forms.Label m_LabelTimeZoneTranslationStart;
        private System.Windows.Forms.Label m_LabelTimeZoneTranslationEnd;
        private System.Windows.Forms.Label m_LabelEndPeriod;
        private System.Windows.Forms.ComboBox m_ComboBoxEnforceOptions;
        private System.Windows.Forms.Button m_ButtonEnforceOptionVarious;
        private System.Windows.Forms.Button m_ButtonNotificationPeriodVarious;
        private System.Windows.Forms.Button m_ButtonSoftwareUpdate;
        private System.Windows.Forms.ComboBox m_ComboBoxSoftwareUpdate;
        private System.Windows.Forms.Label m_LabelSoftwareUpdate;
        private System.Windows.Forms.Label m_LabelInstallationOptions;
        private System.Windows.Forms.CheckBox m_CheckBoxInstallUpdate;
        private System.Windows.Forms.Button m_ButtonInstallOptions;
        private System.Windows.Forms.CheckedListBox m_CheckedListBoxInstallOptions;
        private System.Windows.Forms.Label labelFiltered;

        #endregion Windows Form Designer generated code

        // Helper class to bind display name and value in combobox
        private class SoftwareUpdateItem
        {
            /// <summary>
            /// Guid.Empty marks the "no software update" entry.
            /// </summary>
            public Guid PackageId { get; private set; }

            // The name displayed by the combobox
            public string PackageName { get; private set; }

            /// <summary>
            /// The combo has no DisplayMember, so it shows each item through ToString.
            /// </summary>
            public override string ToString()
            {
                return PackageName;
            }

            public SoftwareUpdateItem(Guid packageId, string packageName)
            {
                PackageName = packageName;
                PackageId = packageId;
            }
        }
    }
}
