/*
 * Edits two related global policies, AllowMultiUserLogon and LockOtherSessions, with one check box
 * each. The lock-other-sessions box is enabled only while multi-user logon is checked. Loading
 * reads both flags and then applies that rule, and storing writes both flags into the context's
 * current policies set. Toggling either box raises the policy-settings-changed event.
 */
using System;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Security {
    partial class MultiUserLogonPolicyControl : SinglePolicyEditControl {
        public MultiUserLogonPolicyControl() {
            InitializeComponent();
        }

        protected override void LoadSettingsToControls() {
            var policies = new GlobalPolicies(CurrentPoliciesSet);
            this.checkBoxAllowMultiUserLogon.Checked = policies.AllowMultiUserLogon;
            this.checkBoxLockOtherSessions.Checked = policies.LockOtherSessions;
            this.EnableDisableControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            PoliciesSet policiesSet = context.CurrentPoliciesSet;
            var policies = new GlobalPolicies(policiesSet);
            policies.AllowMultiUserLogon = this.checkBoxAllowMultiUserLogon.Checked;
            policies.LockOtherSessions = this.checkBoxLockOtherSessions.Checked;
            // Always reports success, and LockOtherSessions is stored even while its box is
            // disabled.
            return true;
        }

        /// <summary>
        /// Example: if multi-user logon is unchecked, the lock box is greyed out but keeps its
        /// checked state.
        /// </summary>
        private void EnableDisableControls() {
            this.checkBoxLockOtherSessions.Enabled = this.checkBoxAllowMultiUserLogon.Checked;
        }

        /// <summary>
        /// Re-applies the enable rule on each toggle so the lock box follows the new state.
        /// </summary>
        private void checkBoxAllowMultiUserLogon_CheckedChanged(object sender, EventArgs e) {
            this.RaisePolicySettingsChangedEvent();
            this.EnableDisableControls();
        }

        private void checkBoxLockOtherSessions_CheckedChanged(object sender, EventArgs e) {
            this.RaisePolicySettingsChangedEvent();
        }
    }
}
