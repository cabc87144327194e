/*
 * Binds one check box to the EnableLockInjections global policy. LoadSettingsToControls reads the
 * flag from CurrentPoliciesSet, and StoreInputTo writes the box state into the context's
 * CurrentPoliciesSet through a GlobalPolicies wrapper. Each toggle raises the
 * policy-settings-changed event.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.AdminConsole.UserManager.Policies.Common;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Security {
    partial class InjectionLockingPolicyControl : SinglePolicyEditControl {
        public InjectionLockingPolicyControl() {
            InitializeComponent();
        }

        protected override void LoadSettingsToControls() {
            var policies = new GlobalPolicies(CurrentPoliciesSet);
            this.checkBoxEnableInjectionLocking.Checked = policies.EnableLockInjections;
            base.LoadSettingsToControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            var policiesSet = context.CurrentPoliciesSet;
            var policies = new GlobalPolicies(policiesSet);
            policies.EnableLockInjections = this.checkBoxEnableInjectionLocking.Checked;
            // The result comes from the base class after the flag has been written.
            return base.StoreInputTo(context);
        }

        private void checkBoxEnableInjectionLocking_CheckedChanged(object sender, EventArgs e) {
            this.RaisePolicySettingsChangedEvent();
        }
    }
}
