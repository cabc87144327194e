using System;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.UserDBPolicies;
using Mivotor.AdminConsole.UserManager.Policies.Common;

using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Logon
{
    /// <summary>
    /// Implement a policy control for editing the LDAP logon policy.
    /// </summary>
    internal partial class LdapLogonPolicyControl : SinglePolicyEditControl
    {
        public LdapLogonPolicyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Org unit filtering needs both server support and user mode plus org units switched on in
        /// the common org unit's global policies.
        /// </summary>
        private bool AreOrgUnitsEnabled 
        {
            get
            {
                if (!UserServerInfo.IsFeatureSupported("OrgUnits"))
                {
                    return false;
                }
                GlobalPolicies globalPolicies = Editor.GlobalPoliciesOfCommonOrgUnit;
                return globalPolicies.UserModeEnabled && globalPolicies.OrgUnitsEnabled;
            }
        }

        /// <summary>
        /// The value comes from the saved policy sets, not from the check box, so the exceptions
        /// button follows the last loaded or stored state rather than unsaved edits.
        /// </summary>
        private bool IsLdapLogonEnabled
        {
            get
            {
                UserDatabasePolicies commonPolicies;
                if (IsCommonOrgUnit)
                {
                    commonPolicies = new UserDatabasePolicies(CurrentPoliciesSet);
                    return commonPolicies.LdapLogonEnabled;
                }
                // An org unit uses its own value only when both the common set and its own set
                // allow overriding; otherwise the common value applies.
                commonPolicies = new UserDatabasePolicies(CommonPoliciesSet);
                if (!commonPolicies.OrgUnitsCanOverrideLdapLogon)
                {
                    // users in all org units have the same value
                    return commonPolicies.LdapLogonEnabled;
                }
                UserDatabasePolicies ouPolicies = new UserDatabasePolicies(CurrentPoliciesSet);
                if (!ouPolicies.OrgUnitsCanOverrideLdapLogon)
                {
                    // common value, because it is not overriden for this org unit
                    return commonPolicies.LdapLogonEnabled; ;
                }
                // org unit value 
                return ouPolicies.LdapLogonEnabled;
            }
        }

        /// <summary>
        /// Normalises line endings to "\r\n" for the text box: "a\nb" and "a\r\nb" both become
        /// "a\r\nb". A null value gives an empty box.
        /// </summary>
        internal static string MakeMultilineTextBoxString(string str)
        {
            if (str == null)
                return string.Empty;

            // Convert the string into a list of lines with every line ending 
            // on "\n". Afterwards the list of lines into one single string 
            // with every line ending on "\r\n" as expected by textboxes.
            return str.Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        /// <summary>
        /// Inverse of MakeMultilineTextBoxString, so domains are stored with "\n" only, e.g.
        /// "a\r\nb" becomes "a\nb". The input must not be null.
        /// </summary>
        internal static string CleanupMultilineTextBoxString(string str)
        {
            // Convert the string into a list of lines with every line ending
            // on "\r\n". Afterwards convert this list into a single string 
            // with every line ending with "\n".
            return str.Replace("\r\n", "\n");
        }

        /// <summary>
        /// The domain list and silent logon can be edited only when the control is writable and
        /// LDAP logon is checked.
        /// </summary>
        private void EnableDisableControls()
        {
            bool readOnly = ReadOnly;
            checkBoxEnableLdapLogon.Enabled = !readOnly;
            bool checkedAndNotReadOnly = !readOnly && checkBoxEnableLdapLogon.Checked;
            textBoxDomainList.Enabled = checkedAndNotReadOnly;
            checkBoxSilentLogon.Enabled = checkedAndNotReadOnly;
            // This depends only on the policy, not on ReadOnly.
            buttonLDAPExceptions.Enabled = IsLdapLogonEnabled;
        }

        protected override void UpdateControlReadonlyState()
        {
            Enabled = true;
            groupBoxMainSettings.Enabled = !ReadOnly;
            // This group box is enabled from the policy state, not from ReadOnly, so the
            // exceptions dialog can still be opened on a read-only view.
            groupBoxExcludeUsers.Enabled = IsLdapLogonEnabled;  // button inside must not be disabled initially
            EnableDisableControls();
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);
        }

        protected override void LoadSettingsToControls()
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(CurrentPoliciesSet);

            checkBoxEnableLdapLogon.Checked = policies.LdapLogonEnabled;
            textBoxDomainList.Text = MakeMultilineTextBoxString(policies.LdapDomains);
            checkBoxSilentLogon.Checked = policies.SilentLDAPLogonAllowed;

            EnableDisableControls();
            base.LoadSettingsToControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            PoliciesSet pl = context.CurrentPoliciesSet;
            UserDatabasePolicies policies = new UserDatabasePolicies(pl);
            policies.LdapLogonEnabled = checkBoxEnableLdapLogon.Checked;

            string ldapDomains = CleanupMultilineTextBoxString(textBoxDomainList.Text);
            policies.LdapDomains = ldapDomains;
            policies.SilentLDAPLogonAllowed = checkBoxSilentLogon.Checked;

            bool success = base.StoreInputTo(context);

            // The empty-domain check runs after the base store has already written the other
            // values to the context's policy set, so a rejected save leaves them there.
            if (policies.LdapLogonEnabled && string.IsNullOrEmpty(ldapDomains))
            {
                throw new UserManagementException(Resources.ERR_EMPTY_LDAP_DOMAINS);
            }

            return success;
        }

        private void checkBoxEnableLdapLogon_CheckedChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
            bool checkedAndNotReadOnly = checkBoxEnableLdapLogon.Checked;
            if (checkedAndNotReadOnly)
            {
                string ldapDomains = CleanupMultilineTextBoxString(textBoxDomainList.Text);
                if (string.IsNullOrEmpty(ldapDomains))
                {
                    // Filling in the current domain when logon is switched on keeps an enabled
                    // policy from having an empty list, which saving would reject.
                    textBoxDomainList.Text = Environment.UserDomainName;    // set default value
                }
            }
            // Do this only after the logged-in user's domain is set,
            // otherwise the button inside 'groupBoxExcludeUsers' stays disabled.
            EnableDisableControls();
        }

        private void textBoxDomainList_TextChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

        private void checkBoxSilentLogon_CheckedChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

        private void buttonLDAPExceptions_Click(object sender, EventArgs e)
        {
            // The handler checks again because the button state may be out of date when the click
            // arrives.
            if (!IsLdapLogonEnabled)
            {   // don't change anything while the button is disabled
                return;
            }
            using (LDAPExceptionsDialog dialog = new LDAPExceptionsDialog())
            {
                // can be used to show the table with the groups
                UserDatabasePolicies policies = new UserDatabasePolicies(CurrentPoliciesSet);
                dialog.Owner = ParentForm;
                // Without org units the dialog lists excluded users of all units.
                if (AreOrgUnitsEnabled)
                {
                    dialog.EnableOrgUnitFilter(OrgUnitId);
                }
                else
                {
                    dialog.DisableOrgUnitFilter();
                }
                dialog.ShowDialog();
            }
        }
    }
}
