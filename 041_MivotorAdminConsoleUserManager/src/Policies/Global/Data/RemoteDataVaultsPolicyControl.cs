/*
 * Edits one global policy, whether the local data vaults of remote systems are shown, through a
 * single check box that is enabled only when the user server reports the "OrgUnit Policies"
 * feature. LoadSettingsToControls reads the value from the current policies set, StoreInputTo
 * writes it back into the context's set, and each change of the box raises the policy-changed
 * event.
 */
using System;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Data
{
    internal partial class RemoteDataVaultsPolicyControl : SinglePolicyEditControl
    {
        public RemoteDataVaultsPolicyControl()
        {
            InitializeComponent();
        }

        protected override void LoadSettingsToControls()
        {
            // We must check for server support before we attempt to load controls since they must be properly enabled.
            bool serverSupportsOrgUnitPolicies = UserServerInfo.IsFeatureSupported("OrgUnit Policies");

            this.labelNotSupported.Visible = !serverSupportsOrgUnitPolicies;
            this.checkBoxShowRemoteLocalDataVaults.Enabled = serverSupportsOrgUnitPolicies;

            if (serverSupportsOrgUnitPolicies)
            {
                // Load control values from settings.
                GlobalPolicies gp = new GlobalPolicies(this.CurrentPoliciesSet);
                this.checkBoxShowRemoteLocalDataVaults.Checked = gp.ShowLocalDataVaultsOfRemoteSystems;

                // Call base
                base.LoadSettingsToControls();
            }
            else
            {
                // With no server support the box stays disabled but shows checked, and
                // StoreInputTo never writes this value back.
                this.checkBoxShowRemoteLocalDataVaults.Checked = true;
            }
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
            {
                // A null context fails here, before the server feature check.
                throw new ArgumentNullException("context");
            }

            bool serverSupportsOrgUnitPolicies = UserServerInfo.IsFeatureSupported("OrgUnit Policies");
            if (!serverSupportsOrgUnitPolicies)
            {
                // Without server support, storing reports success and leaves the policies set
                // untouched.
                return true;
            }

            PoliciesSet currentPoliciesSet = context.CurrentPoliciesSet;
            GlobalPolicies gp = new GlobalPolicies(currentPoliciesSet);
            gp.ShowLocalDataVaultsOfRemoteSystems = this.checkBoxShowRemoteLocalDataVaults.Checked;

            return base.StoreInputTo(context);
        }

        private void checkBoxShowRemoteLocalDataVaults_CheckedChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

    }
}
