/*
 * Binds the global raw data verification policy to one check box. LoadSettingsToControls runs the
 * base loading first and then copies the flag from the current policies set. StoreInputTo writes
 * the box state into the context's set, and each change of the box raises the policy-changed
 * event.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.RawData
{
    internal partial class RawDataPolicyControl : SinglePolicyEditControl
    {
        public RawDataPolicyControl()
        {
            InitializeComponent();
        }

        protected override void LoadSettingsToControls()
        {
            base.LoadSettingsToControls();
            // Load control values from settings
            GlobalPolicies gp = new GlobalPolicies(this.CurrentPoliciesSet);
            checkBoxEnableRawDataVerification.Checked = gp.RawDataEnableVerification;
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            PoliciesSet currentPoliciesSet = context.CurrentPoliciesSet;
            GlobalPolicies gp = new GlobalPolicies(currentPoliciesSet);
            gp.RawDataEnableVerification = checkBoxEnableRawDataVerification.Checked;
            // Success is reported here directly, without passing the context on to
            // base.StoreInputTo.
            return true;
        }

        private void checkBoxEnableRawDataVerification_CheckedChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

    }
}
