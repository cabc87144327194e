/*
 * Binds the global policy for displaying the QC sample to one check box. LoadSettingsToControls
 * runs the base loading and then copies the flag from the current policies set. StoreInputTo
 * writes it into the context's set before deferring to the base, and user changes to the box raise
 * the policy-changed event.
 */
using System;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.UICustomizations
{
    internal partial class UICustomizationsPolicyControl : SinglePolicyEditControl
    {
        public UICustomizationsPolicyControl()
        {
            InitializeComponent();
        }

        protected override void LoadSettingsToControls()
        {
            base.LoadSettingsToControls();
            // Load control values from settings
            GlobalPolicies gp = new GlobalPolicies(this.CurrentPoliciesSet);
            m_CheckBoxDisplayQCSample.Checked = gp.DisplayQCSample;
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            PoliciesSet currentPoliciesSet = context.CurrentPoliciesSet;
            GlobalPolicies gp = new GlobalPolicies(currentPoliciesSet);
            gp.DisplayQCSample = m_CheckBoxDisplayQCSample.Checked;
            return base.StoreInputTo(context);
        }

        private void OnDisplayQCSample(object sender, EventArgs e)
        {
            // Changes made while Initializing is set are ignored, so assignments during that phase
            // raise no changed event.
            if (Initializing)
                return;

            RaisePolicySettingsChangedEvent();
        }

}
}
