/*
 * A data vault's downtime page built as the view of an UnavailabilityPresenter: the control
 * creates the presenter around itself and forwards every user edit (mode radio, day boxes, start
 * and end pickers, duration text) to it. The presenter pushes schedule values, enable states,
 * errors, tool tips and message boxes back through the IUnavailabilityView methods. The m_Updating
 * flag is shared by both directions: while it is set, control events raised by values written in
 * code are dropped, so a value coming from the presenter is not sent back to it as a user edit.
 * Saving and discarding go straight to the presenter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// The downtime page of a data vault's properties: on which days, from when and how long the vault
    /// is unavailable (in the time of its server). The view of <see cref="UnavailabilityPresenter"/>.
    /// </summary>
    public partial class DataVaultUnavailability : UserControl, IUnavailabilityView, ISavableControl, IDiscardableControl
    {
        /// <summary>
        /// TimeSpan custom format used both to show the duration and to parse what the user types,
        /// so text the box displays, such as "04:30", is in the form the parser expects.
        /// </summary>
        private const string DurationFormat = @"hh\:mm";
        private readonly UnavailabilityPresenter m_Presenter;
        /// <summary>
        /// The seven day check boxes, Monday first; each box's Tag holds its DayOfWeek, which is
        /// how checked boxes are turned back into days.
        /// </summary>
        private readonly CheckBox[] m_DayBoxes;
        /// <summary>
        /// True while values are being written by code; every event handler returns early when it
        /// is set.
        /// </summary>
        private bool m_Updating;

        private DataVaultUnavailability()
        {
            InitializeComponent();
            // This array and the days array are paired by index, so reordering one without the
            // other gives a box the wrong Tag and caption.
            m_DayBoxes = new[] { m_CheckBoxMonday, m_CheckBoxTuesday, m_CheckBoxWednesday, m_CheckBoxThursday, m_CheckBoxFriday, m_CheckBoxSaturday, m_CheckBoxSunday };
            var days = new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday };
            for (int i = 0; i < m_DayBoxes.Length; i++)
            {
                m_DayBoxes[i].Tag = days[i];
                m_DayBoxes[i].Text = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(days[i]);
            }
            // Created last, after all controls and their tags exist, because the presenter
            // receives this view.
            m_Presenter = new UnavailabilityPresenter(this);
        }

        /// <summary>
        /// The page for the vault the model is connected to; the presenter reads the vault's schedule.
        /// </summary>
        public DataVaultUnavailability(IUnavailabilityInfoModel model)
            : this()
        {
            if (model == null)
                throw new ArgumentNullException("model");
            // Loading fills the controls, which raises CheckedChanged and ValueChanged; the flag
            // keeps those events from being applied back to the presenter, and the finally clears
            // it even if Load throws.
            m_Updating = true;
            try
            {
                m_Presenter.Load(model.DataSourceUri);
            }
            finally
            {
                m_Updating = false;
            }
        }

        #region IUnavailabilityView

        public void SetServerTimeZoneInfo(TimeZoneInfo dataVaultServerTimeZoneInfo)
        {
            m_LabelTimeZone.Text = dataVaultServerTimeZoneInfo != null
                ? string.Format(CultureInfo.CurrentCulture, Resources.TimeZoneInfoText, dataVaultServerTimeZoneInfo.DisplayName)
                : Resources.TimeZoneInfoUnknown;
        }

        public void SetErrorMessage(Exception innerException)
        {
            m_LabelError.Text = innerException != null ? innerException.Message : string.Empty;
        }

        public void SetDowntimeMode(DowntimeModeParams downtimeModeParams)
        {
            if (downtimeModeParams.Exception == null)
                m_LabelError.Text = string.Empty;
            bool editable = !downtimeModeParams.IsReadonly;
            // A vault that must stay up can only be set to always available.
            bool downtimeAllowed = editable && !downtimeModeParams.MustBeSwitchedOff;
            // Always up stays selectable whenever the page is editable, while the downtime modes
            // and all inputs below also need MustBeSwitchedOff to be false.
            m_RadioAlwaysUp.Enabled = editable;
            m_RadioDaily.Enabled = downtimeAllowed;
            m_RadioSelectedDays.Enabled = downtimeAllowed;
            // Enable states follow the radio checked at the time of the call: day boxes only for
            // selected days, times and duration for any mode except always up.
            bool hasDowntime = !m_RadioAlwaysUp.Checked;
            foreach (var box in m_DayBoxes)
                box.Enabled = downtimeAllowed && m_RadioSelectedDays.Checked;
            m_DateTimePickerStart.Enabled = downtimeAllowed && hasDowntime;
            m_DateTimePickerEnd.Enabled = downtimeAllowed && hasDowntime;
            m_TextBoxDuration.Enabled = downtimeAllowed && hasDowntime;
        }

        public void SetDowntimeValues(UnavailabilitySchedule unavailabilitySchedule, TimeZoneInfo dataVaultServerTimeZoneInfo)
        {
            // Saved and restored rather than cleared, so a call made while the flag is already set
            // leaves it set on return.
            bool updating = m_Updating;
            m_Updating = true;
            try
            {
                SetServerTimeZoneInfo(dataVaultServerTimeZoneInfo);
                var days = unavailabilitySchedule.Days.ToList();
                // The mode follows the number of days: none means always up, all seven daily,
                // anything between selected days; Monday and Wednesday give a count of 2, select
                // the third radio and check just those two boxes.
                m_RadioAlwaysUp.Checked = days.Count == 0;
                m_RadioDaily.Checked = days.Count == 7;
                m_RadioSelectedDays.Checked = days.Count > 0 && days.Count < 7;
                foreach (var box in m_DayBoxes)
                    box.Checked = days.Contains((DayOfWeek)box.Tag);
                DateTime today = DateTime.Today;
                // The pickers show only hours and minutes, so times are placed on today's date;
                // start 22:00 with duration 04:00 puts the end on tomorrow 02:00, which displays
                // as 02:00.
                m_DateTimePickerStart.Value = today + unavailabilitySchedule.StartTime;
                m_DateTimePickerEnd.Value = today + unavailabilitySchedule.StartTime + unavailabilitySchedule.Duration;
                m_TextBoxDuration.Text = unavailabilitySchedule.Duration.ToString(DurationFormat, CultureInfo.InvariantCulture);
            }
            finally
            {
                m_Updating = updating;
            }
        }

        public void PresentWarningToSwitchOffDowntime(string warningMessage)
        {
            MessageBox.Show(this, warningMessage, Resources.SwitchDowntimeOffTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public bool DoesUserWantToChangeDuringDowntime()
        {
            return MessageBox.Show(this, Resources.ChangeUnavailabilityWarning, Resources.ChangeUnavailabilityWarningTitle,
                       MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void SetServerTimeToolTip(TimeZoneInfo dataVaultServerTimeZoneInfo, DateTime downTimeFromServer, TimeSpan downTimeToServer, IEnumerable<DayOfWeek> unavailabilityScheduleDays)
        {
            string days = string.Join(Resources.DelimiterSelectedDays,
                unavailabilityScheduleDays.Select(day => CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(day)));
            string zone = dataVaultServerTimeZoneInfo != null ? dataVaultServerTimeZoneInfo.DisplayName : Resources.TimeZoneInfoUnknown;
            // The start picker's tool tip shows the days joined by the resource delimiter, the
            // start in the culture's short time pattern, downTimeToServer as hours:minutes, then
            // the zone name or the unknown-zone text.
            m_ToolTip.SetToolTip(m_DateTimePickerStart, string.Format(CultureInfo.CurrentCulture, "{0} {1:t} - {2:hh\\:mm} ({3})", days, downTimeFromServer, downTimeToServer, zone));
        }

        #endregion

        #region ISavableControl, IDiscardableControl

        [Browsable(false)]
        public bool NeedsSaving
        {
            get { return m_Presenter.NeedsSaving; }
        }

        public void GetSaveInfo(out IList<string> privilegeIds, out IList<string> privilegedActionIds)
        {
            // The schedule's model tells whether the user may change it (read-only otherwise).
            privilegeIds = new List<string>();
            privilegedActionIds = new List<string>();
        }

        public void Save()
        {
            m_Presenter.Save();
        }

        public void Discard()
        {
            m_Presenter.Discard();
        }

        #endregion

        #region Event handlers

        private void OnModeChanged(object sender, EventArgs e)
        {
            var radio = sender as RadioButton;
            // A radio switch raises CheckedChanged on the button being cleared and on the one
            // being checked; only the checked one is acted on, so the presenter gets one call per
            // switch.
            if (m_Updating || radio == null || !radio.Checked)
                return;
            if (radio == m_RadioAlwaysUp)
                m_Presenter.ApplyAlwaysUp();
            else if (radio == m_RadioDaily)
                m_Presenter.ApplyDaily();
            else
                m_Presenter.ApplySelectedDays(SelectedDays());
        }

        private void OnDayChanged(object sender, EventArgs e)
        {
            if (m_Updating)
                return;
            // Any box change sends the whole current selection, not just the day that toggled.
            m_Presenter.ApplySelectedDays(SelectedDays());
        }

        private void OnStartTimeChanged(object sender, EventArgs e)
        {
            if (m_Updating)
                return;
            // Only the time of day is passed; the picker's date part is ignored.
            m_Presenter.ApplyStartTime(m_DateTimePickerStart.Value.TimeOfDay);
        }

        private void OnEndTimeChanged(object sender, EventArgs e)
        {
            if (m_Updating)
                return;
            m_Presenter.ApplyEndTime(m_DateTimePickerEnd.Value.TimeOfDay);
        }

        private void OnDurationValidating(object sender, CancelEventArgs e)
        {
            if (m_Updating)
                return;
            TimeSpan duration;
            // Surrounding spaces are trimmed, and parsing uses the invariant culture, matching how
            // SetDowntimeValues writes the text.
            if (!TimeSpan.TryParseExact(m_TextBoxDuration.Text.Trim(), DurationFormat, CultureInfo.InvariantCulture, out duration))
            {
                m_LabelError.Text = string.Format(CultureInfo.CurrentCulture,
                    Resources.DataVaultUnavailability_OnDurationValueChanged__0__does_not_fit_with_required_format__1_,
                    m_TextBoxDuration.Text, "hh:mm");
                // Cancelling Validating keeps the focus in the box, and the presenter is not told,
                // so it keeps its previous duration until the text parses.
                e.Cancel = true;
                return;
            }
            m_Presenter.ApplyDuration(duration);
        }

        private IEnumerable<DayOfWeek> SelectedDays()
        {
            // ToList takes a snapshot in Monday-to-Sunday order, so later box changes do not alter
            // what the presenter received.
            return m_DayBoxes.Where(box => box.Checked).Select(box => (DayOfWeek)box.Tag).ToList();
        }

        #endregion
    }
}
