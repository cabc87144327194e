/*
 * Edits the user database client locking duration, where zero or less means no locking and a
 * positive number is the idle time in minutes. Loading sets the check box from the sign of the
 * duration and the spinner from its size; storing writes the spinner value when the box is ticked
 * and zero otherwise. Input changes and read-only changes both refresh which inputs are enabled,
 * and input changes also raise the policy changed event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Locking
{
    /// <summary>
    /// Edits the client locking policy: whether a client station that gets no user input for a
    /// number of minutes is locked, and after how many (no locking stores a duration of zero).
    /// </summary>
    internal class ClientLockingPolicyControl : SinglePolicyEditControl
    {
        private readonly CheckBox m_CheckBoxEnabled;
        private readonly NumericUpDown m_NumericUpDownMinutes;
        private readonly Label m_LabelMinutes;

        public ClientLockingPolicyControl()
        {
            m_CheckBoxEnabled = new CheckBox { Name = "m_CheckBoxEnabled", Text = PoliciesResources.HTML_LOCK_ANY_CLIENT_STATION_THAT_WAITS_FOR, AutoSize = true, Location = new Point(8, 10) };
            // 15 is only the start value; it stays shown when the loaded duration is zero, so
            // ticking the box then proposes 15 minutes.
            m_NumericUpDownMinutes = new NumericUpDown { Name = "m_NumericUpDownMinutes", Minimum = 1, Maximum = 1440, Value = 15, Location = new Point(26, 36), Size = new Size(70, 22) };
            m_LabelMinutes = new Label { Name = "m_LabelMinutes", Text = PoliciesResources.HTML_MINUTES_WITHOUT_RECEIVING_USER_INPUT, Location = new Point(102, 38), Size = new Size(310, 34) };
            m_CheckBoxEnabled.CheckedChanged += OnInputChanged;
            m_NumericUpDownMinutes.ValueChanged += OnInputChanged;
            Controls.Add(m_CheckBoxEnabled);
            Controls.Add(m_NumericUpDownMinutes);
            Controls.Add(m_LabelMinutes);
            Name = "ClientLockingPolicyControl";
            Size = new Size(420, 76);
        }

        protected override void LoadSettingsToControls()
        {
            int duration = new UserDatabasePolicies(CurrentPoliciesSet).ClientLockingDuration;
            m_CheckBoxEnabled.Checked = duration > 0;
            if (duration > 0)
                m_NumericUpDownMinutes.Value = Math.Max(m_NumericUpDownMinutes.Minimum, Math.Min(m_NumericUpDownMinutes.Maximum, duration));
            base.LoadSettingsToControls();
            EnableDisableControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            var policies = new UserDatabasePolicies(context.CurrentPoliciesSet);
            // The spinner value is dropped when the box is unticked: ticked with 30 stores 30,
            // unticked stores 0 whatever the spinner shows.
            policies.ClientLockingDuration = m_CheckBoxEnabled.Checked ? (int)m_NumericUpDownMinutes.Value : 0;
            return base.StoreInputTo(context);
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);
            EnableDisableControls();
        }

        private void EnableDisableControls()
        {
            m_CheckBoxEnabled.Enabled = !ReadOnly;
            // The spinner needs both write access and a ticked box.
            m_NumericUpDownMinutes.Enabled = !ReadOnly && m_CheckBoxEnabled.Checked;
        }

        private void OnInputChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
            RaisePolicySettingsChangedEvent();
        }
    }
}
