/*
 * Lets an administrator view and edit the licence grace period notification settings of the global
 * policies. LoadSettingsToControls copies the values from CurrentPoliciesSet into a check box, a
 * recipient text box and two day spinners. StoreInputTo writes them back into the context's
 * policies set before handing over to the base class. Every input change goes through
 * OnInputChanged, which refreshes which inputs are enabled and then raises the policy changed
 * event; a read-only change refreshes the same enabled state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.License
{
    /// <summary>
    /// Edits the licence grace period notifications: whether they are sent, to whom, how many
    /// days before the grace period ends and how often they are sent again.
    /// </summary>
    internal class LicensePolicyControl : SinglePolicyEditControl
    {
        private readonly CheckBox m_CheckBoxEnabled;
        private readonly Label m_LabelRecipient;
        private readonly TextBox m_TextBoxRecipient;
        private readonly Label m_LabelNoticePeriod;
        private readonly NumericUpDown m_NumericUpDownNoticePeriod;
        private readonly Label m_LabelResendInterval;
        private readonly NumericUpDown m_NumericUpDownResendInterval;

        public LicensePolicyControl()
        {
            m_CheckBoxEnabled = new CheckBox { Name = "m_CheckBoxEnabled", Text = PoliciesResources.HTML_LICENSE_GRACE_PERIOD_NOTIFICATIONS_ENABLED, Location = new Point(8, 6), Size = new Size(430, 34) };
            m_LabelRecipient = new Label { Name = "m_LabelRecipient", Text = PoliciesResources.HTML_LICENSE_GRACE_PERIOD_NOTIFICATIONS_RECIPIENT, Location = new Point(8, 50), Size = new Size(200, 20) };
            m_TextBoxRecipient = new TextBox { Name = "m_TextBoxRecipient", Location = new Point(214, 47), Size = new Size(220, 22) };
            m_LabelNoticePeriod = new Label { Name = "m_LabelNoticePeriod", Text = PoliciesResources.HTML_LICENSE_GRACE_PERIOD_NOTICE_PERIOD, Location = new Point(8, 80), Size = new Size(200, 20) };
            m_NumericUpDownNoticePeriod = new NumericUpDown { Name = "m_NumericUpDownNoticePeriod", Maximum = 365, Location = new Point(214, 77), Size = new Size(70, 22) };
            m_LabelResendInterval = new Label { Name = "m_LabelResendInterval", Text = PoliciesResources.HTML_LICENSE_GRACE_PERIOD_RESEND_INTERVAL, Location = new Point(8, 110), Size = new Size(200, 20) };
            m_NumericUpDownResendInterval = new NumericUpDown { Name = "m_NumericUpDownResendInterval", Maximum = 365, Location = new Point(214, 107), Size = new Size(70, 22) };
            m_CheckBoxEnabled.CheckedChanged += OnInputChanged;
            m_TextBoxRecipient.TextChanged += OnInputChanged;
            m_NumericUpDownNoticePeriod.ValueChanged += OnInputChanged;
            m_NumericUpDownResendInterval.ValueChanged += OnInputChanged;
            Controls.AddRange(new Control[] { m_CheckBoxEnabled, m_LabelRecipient, m_TextBoxRecipient, m_LabelNoticePeriod,
                m_NumericUpDownNoticePeriod, m_LabelResendInterval, m_NumericUpDownResendInterval });
            Name = "LicensePolicyControl";
            Size = new Size(446, 140);
        }

        protected override void LoadSettingsToControls()
        {
            var policies = new GlobalPolicies(CurrentPoliciesSet);
            m_CheckBoxEnabled.Checked = policies.LicenseGracePeriodNotificationEnabled;
            // A recipient missing from the set shows as an empty box, and StoreInputTo then writes
            // back that empty string, not null.
            m_TextBoxRecipient.Text = policies.LicenseGracePeriodNotificationRecipient ?? string.Empty;
            // Setting Value outside Minimum..Maximum throws ArgumentOutOfRangeException, so stored
            // numbers are forced into range first: with the default Minimum of 0 and Maximum 365,
            // a stored 400 gives Min(365, 400) = 365 and -3 gives Max(0, -3) = 0.
            m_NumericUpDownNoticePeriod.Value = Clamp(m_NumericUpDownNoticePeriod, policies.LicenseGracePeriodNoticePeriod);
            m_NumericUpDownResendInterval.Value = Clamp(m_NumericUpDownResendInterval, policies.LicenseGracePeriodResendInterval);
            base.LoadSettingsToControls();
            // Needed even though the inputs have change handlers, because CheckedChanged fires
            // only when Checked really changes; if the loaded flag equals the current one, no
            // handler runs and the enabled state would stay stale.
            EnableDisableControls();
        }

        private static decimal Clamp(NumericUpDown control, int value)
        {
            return Math.Max(control.Minimum, Math.Min(control.Maximum, value));
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            // Unlike loading, the target here is the context's policies set, not this control's
            // CurrentPoliciesSet; all four values are assigned before the base call.
            var policies = new GlobalPolicies(context.CurrentPoliciesSet);
            policies.LicenseGracePeriodNotificationEnabled = m_CheckBoxEnabled.Checked;
            policies.LicenseGracePeriodNotificationRecipient = m_TextBoxRecipient.Text;
            policies.LicenseGracePeriodNoticePeriod = (int)m_NumericUpDownNoticePeriod.Value;
            policies.LicenseGracePeriodResendInterval = (int)m_NumericUpDownResendInterval.Value;
            return base.StoreInputTo(context);
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);
            EnableDisableControls();
        }

        private void EnableDisableControls()
        {
            // The three detail inputs need both write access and a ticked box; the check box
            // depends on ReadOnly alone so it can switch them back on, and the labels are never
            // disabled.
            bool notify = !ReadOnly && m_CheckBoxEnabled.Checked;
            m_CheckBoxEnabled.Enabled = !ReadOnly;
            m_TextBoxRecipient.Enabled = notify;
            m_NumericUpDownNoticePeriod.Enabled = notify;
            m_NumericUpDownResendInterval.Enabled = notify;
        }

        private void OnInputChanged(object sender, EventArgs e)
        {
            // The enabled state is updated first, so ticking the box unlocks the recipient and day
            // inputs at once, and then every edit is reported.
            EnableDisableControls();
            RaisePolicySettingsChangedEvent();
        }
    }
}
