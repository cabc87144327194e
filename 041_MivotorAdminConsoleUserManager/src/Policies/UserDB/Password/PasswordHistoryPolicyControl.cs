/*
 * Edits the password history length policy with a single spinner. LoadSettingsToControls reads the
 * length from a UserDatabasePolicies wrapper over the current policies set and clamps it into the
 * spinner's range; StoreInputTo writes the spinner value into the context's policies set. Spinner
 * changes raise the settings-changed event, and ReadOnly changes enable or disable the spinner.
 */
using System;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Password
{
    internal partial class PasswordHistoryPolicyControl : SinglePolicyEditControl
    {
        public PasswordHistoryPolicyControl()
        {
            InitializeComponent();
        }

        int PasswordHistoryLength
        {
            get
            {
                return (int) numericUpDownPasswordHistoryLength.Value;
            }
            // Clamps into the spinner's range (default Minimum 0, Maximum 20) because an
            // out-of-range Value throws; a stored 25 shows as 20 and -1 as 0.
            set
            {
                decimal adjustedValue = value;

                // adjust value
                if (adjustedValue < numericUpDownPasswordHistoryLength.Minimum)
                    adjustedValue = numericUpDownPasswordHistoryLength.Minimum;
                if (adjustedValue > numericUpDownPasswordHistoryLength.Maximum)
                    adjustedValue = numericUpDownPasswordHistoryLength.Maximum;

                numericUpDownPasswordHistoryLength.Value = adjustedValue;
            }
        }

        void EnableDisableControls()
        {
            bool enabled = !ReadOnly;

            numericUpDownPasswordHistoryLength.Enabled = enabled;
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);
            EnableDisableControls();
        }

        protected override void LoadSettingsToControls()
        {
            UserDatabasePolicies userDatabaseSettings = new UserDatabasePolicies(CurrentPoliciesSet);

            this.PasswordHistoryLength =
                userDatabaseSettings.PasswordHistoryLength;

            // Enabled state is not set here; it follows ReadOnly through OnReadOnlyChanged.
            base.LoadSettingsToControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            // A null context throws before anything is written; otherwise the spinner value goes
            // into the context's policies set.
            if (context == null)
                throw new ArgumentNullException("context");

            PoliciesSet poliSet = context.CurrentPoliciesSet;

            UserDatabasePolicies userDatabasePolicies = new UserDatabasePolicies(poliSet);
            userDatabasePolicies.PasswordHistoryLength = PasswordHistoryLength;

            return base.StoreInputTo(context);
        }

        private void numericUpDownPasswordHistoryLength_ValueChanged(object sender, EventArgs e)
        {
            this.RaisePolicySettingsChangedEvent();
        }
    }
}
