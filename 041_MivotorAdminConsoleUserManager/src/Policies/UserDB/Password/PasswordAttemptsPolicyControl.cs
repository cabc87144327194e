/*
 * Edits the wrong-password lockout limit and the two lock notifications (account locked, signature
 * password locked) with their recipient addresses, through a UserDatabasePolicies wrapper over a
 * policies set. LoadSettingsToControls fills the controls and, in one case, shows the obsolete
 * global recipient address in both address boxes and sets m_LegacyPolicyDisplayed. StoreInputTo
 * checks both address controls, then writes the limit and flags, and writes the addresses
 * (clearing the global address) only while that flag is false. Change handlers raise the
 * settings-changed event, and EnableDisableControls gates input on ReadOnly and the checkbox
 * states.
 */
using System;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Password
{
    internal partial class PasswordAttemptsPolicyControl : SinglePolicyEditControl
    {
        /// <summary>
        /// Set when LoadSettingsToControls shows the global address, and cleared when either
        /// address control reports a valid value after a change; while true, StoreInputTo leaves
        /// the per-lock addresses and the global address as they are.
        /// </summary>
        bool m_LegacyPolicyDisplayed; // indicates if the obsolete ObsoleteEmailConfigRecipientEmailAddress was displayed

        public PasswordAttemptsPolicyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Zero means no limit: the getter returns 0 when the checkbox is unchecked, otherwise the
        /// spinner value.
        /// </summary>
        int WrongPasswordRetryLimit
        {
            get
            {
                if (!checkBoxLimitWrongPasswordTries.Checked)
                    return 0;

                return (int) numericUpDownLimitWrongPasswordTries.Value;
            }
            set
            {
                // Zero only unchecks the box and leaves the spinner as it was; any other value
                // checks it and is clamped into the spinner's range, set to 1–99 at
                // initialization, so 150 shows as 99 and -3 as 1.
                if (value == 0)
                    checkBoxLimitWrongPasswordTries.Checked = false;
                else
                {
                    checkBoxLimitWrongPasswordTries.Checked = true;

                    decimal adjustedValue = value;

                    // adjust value
                    if (adjustedValue < numericUpDownLimitWrongPasswordTries.Minimum)
                        adjustedValue = numericUpDownLimitWrongPasswordTries.Minimum;
                    if (adjustedValue > numericUpDownLimitWrongPasswordTries.Maximum)
                        adjustedValue = numericUpDownLimitWrongPasswordTries.Maximum;

                    // Clamping first matters because assigning a NumericUpDown value outside
                    // Minimum..Maximum throws ArgumentOutOfRangeException.
                    numericUpDownLimitWrongPasswordTries.Value = adjustedValue;
                }
            }
        }

        /// <summary>
        /// The spinner is editable only when the control is writable and the limit box is checked;
        /// each address control likewise depends on its own notification checkbox.
        /// </summary>
        void EnableDisableControls()
        {
            bool enabled = !ReadOnly;

            checkBoxLimitWrongPasswordTries.Enabled = enabled;
            numericUpDownLimitWrongPasswordTries.Enabled = enabled && checkBoxLimitWrongPasswordTries.Checked;

            this.checkBoxNotifySignaturePasswordLocked.Enabled = enabled;
            this.checkBoxNotifyAccountLocked.Enabled = enabled;

            this.textBoxEmailRecipLockAcc.Enabled = enabled && checkBoxNotifyAccountLocked.Checked;
            this.textBoxEmailRecipLockSig.Enabled = enabled && checkBoxNotifySignaturePasswordLocked.Checked;
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);
            // Recomputes the enabled state each time ReadOnly flips.
            EnableDisableControls();
        }

        protected override void LoadSettingsToControls()
        {
            UserDatabasePolicies userDatabaseSettings = new UserDatabasePolicies(CurrentPoliciesSet);

            this.WrongPasswordRetryLimit =
                userDatabaseSettings.WrongPasswordRetryLimit;

            this.checkBoxNotifyAccountLocked.Checked =
                userDatabaseSettings.NotifyAccountLocked;
                
            this.checkBoxNotifySignaturePasswordLocked.Checked =
                userDatabaseSettings.NotifyAccountSignatureLocked;


            // Falls back to the global recipient only when a notification is on and both per-lock
            // addresses are empty; if that global value is also empty, the text boxes show
            // the empty per-lock addresses.
            if ((userDatabaseSettings.NotifyAccountLocked || userDatabaseSettings.NotifyAccountSignatureLocked) &&
                (String.IsNullOrEmpty(userDatabaseSettings.NotifyAccountLockedEmail) && string.IsNullOrEmpty(userDatabaseSettings.NotifySignatureLockedEmail)))
            {
                // use ObsoleteEmailConfigRecipientEmailAddress if possible
                var globalPolicies = new GlobalPolicies(CurrentPoliciesSet);

                // Both boxes get the same global address, and the flag makes StoreInputTo keep the
                // stored values until an address is changed to a valid value.
                if (!String.IsNullOrEmpty(globalPolicies.ObsoleteEmailConfigRecipientEmailAddress))
                {
                    textBoxEmailRecipLockAcc.Text = textBoxEmailRecipLockSig.Text = globalPolicies.ObsoleteEmailConfigRecipientEmailAddress;
                    m_LegacyPolicyDisplayed = true;
                }
                else
                {
                    this.textBoxEmailRecipLockAcc.Text = userDatabaseSettings.NotifyAccountLockedEmail;
                    this.textBoxEmailRecipLockSig.Text = userDatabaseSettings.NotifySignatureLockedEmail;
                }
            }
            else
            {
                this.textBoxEmailRecipLockAcc.Text = userDatabaseSettings.NotifyAccountLockedEmail;
                this.textBoxEmailRecipLockSig.Text = userDatabaseSettings.NotifySignatureLockedEmail;
            }

            base.LoadSettingsToControls();
            // Runs last so the enabled state follows the checkbox values just loaded.
            EnableDisableControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Both address controls are checked before anything is written, so an invalid address
            // throws ArgumentException with that control's error text and leaves the policies set
            // unchanged.
            if (!this.textBoxEmailRecipLockAcc.IsValid())
                throw new System.ArgumentException(this.textBoxEmailRecipLockAcc.ErrorText());

            if (!this.textBoxEmailRecipLockSig.IsValid())
                throw new System.ArgumentException(this.textBoxEmailRecipLockSig.ErrorText());

            PoliciesSet poliSet = context.CurrentPoliciesSet;

            UserDatabasePolicies userDatabasePolicies = new UserDatabasePolicies(poliSet);
            var globalPolicies = new GlobalPolicies(CurrentPoliciesSet);

            // The limit and both flags are written whether or not the legacy address is displayed;
            // a limit of 0 stores "no limit".
            userDatabasePolicies.WrongPasswordRetryLimit =
                WrongPasswordRetryLimit;
            userDatabasePolicies.NotifyAccountLocked =
                checkBoxNotifyAccountLocked.Checked;
            userDatabasePolicies.NotifyAccountSignatureLocked =
                checkBoxNotifySignaturePasswordLocked.Checked;

            // only set notification when obsolete policy was NOT displayed
            if (!m_LegacyPolicyDisplayed)
            {
                // The text is stored as shown, so an empty box, which the controls allow, stores
                // an empty address.
                userDatabasePolicies.NotifyAccountLockedEmail =
                    this.textBoxEmailRecipLockAcc.Text;
                userDatabasePolicies.NotifySignatureLockedEmail =
                    this.textBoxEmailRecipLockSig.Text;

                // remove ObsoleteEmailConfigRecipientEmailAddress value
                if (!String.IsNullOrEmpty(globalPolicies.ObsoleteEmailConfigRecipientEmailAddress))
                {
                    globalPolicies.ObsoleteEmailConfigRecipientEmailAddress = String.Empty;
                }
            }

            return base.StoreInputTo(context);
        }

        /// <summary>
        /// Besides raising the event, re-enables or disables the spinner to match the new checkbox
        /// state.
        /// </summary>
        private void checkBoxLimitWrongPasswordTries_CheckedChanged(object sender, EventArgs e)
        {
            this.RaisePolicySettingsChangedEvent();
            this.EnableDisableControls();
        }

        private void numericUpDownLimitWrongPasswordTries_ValueChanged(object sender, EventArgs e)
        {
            this.RaisePolicySettingsChangedEvent();
        }

        /// <summary>
        /// enables / disables email controls and raises event
        /// </summary>
        private void NotifyOption_CheckChanged(object sender, EventArgs e)
        {
            // Each address control follows its own checkbox, and the event tells the host the
            // policy changed.
            this.textBoxEmailRecipLockAcc.Enabled = this.checkBoxNotifyAccountLocked.Checked;
            this.textBoxEmailRecipLockSig.Enabled = this.checkBoxNotifySignaturePasswordLocked.Checked;
            this.RaisePolicySettingsChangedEvent();
        }

        /// <summary>
        /// Raises event, sets LegacyPolicyDisplayed flag
        /// </summary>
        private void EmailAdd_TextChanged(object sender, EventArgs e)
        {
            // Shared by both address controls, so the sender is cast to find the one that changed;
            // only a valid value clears the legacy flag and raises the event, so an invalid edit
            // does not mark the policy as changed.
            var emailCtrl = sender as Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl;

            if (emailCtrl.IsValid())
            {
                m_LegacyPolicyDisplayed = false;
                this.RaisePolicySettingsChangedEvent();
            }
        }
    }
}
