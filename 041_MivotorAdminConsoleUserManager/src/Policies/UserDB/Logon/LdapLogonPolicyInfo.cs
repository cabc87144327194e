/*
 * Defines the LDAP logon policy entry of the user-database policy editor. It compares original and
 * edited policy sets to detect changes, and decides which LDAP confirmation dialog to show, if
 * any, before changes are accepted. It also writes the LDAP settings into HTML and XML reports.
 * Every decision reads UserDatabasePolicies views built over the context's original, current and
 * common policy sets. DetectConfirmMode chooses a ConfirmMode, and ConfirmChanges turns that mode
 * into a domain list for the dialog.
 */
using System;
using System.Xml;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.AdminConsole.UserManager.UserDBPolicies;
using static Mivotor.AdminConsole.UserManager.UserDBPolicies.ConfirmLdapChangesDialog;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Logon
{
    internal class LdapLogonPolicyInfo : PolicyEditorInfo
    {
        public LdapLogonPolicyInfo()
            : base()
        {
            Name = PoliciesResources.USERDB_POLICY_NAME_LDAP_LOGON;
            // The three LDAP record paths passed here are the enabled flag, the domain list and
            // the silent-logon flag; the override flag is set separately below.
            AddRecordSetNames(new string[] { 
                "Logon/LDAP/Enabled",
				"Logon/LDAP/Domains",
                "Logon/LDAP/Silent"
            });
            // The override record is kept apart from the record-set names so org units can be
            // allowed to override the LDAP logon settings.
            AllowForOrgUnitsPolicySetRecordName = "Logon/LDAP/Override";
        }

        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_Policies_LDAPLogon; }
        }

        public override string PrivilegedActionId
        {
            get { return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminUserDatabasePolicies.LDAPLogon; }
        }

        public override SinglePolicyEditControl CreateEditControl()
        {
            return new LdapLogonPolicyControl();
        }

        /// <summary>
        /// Returns true when the override flag or the enabled flag differs; domain and silent-logon
        /// edits only count while LDAP logon is enabled in the current set.
        /// </summary>
        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            UserDatabasePolicies originalPolicies = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies changedPolicies = new UserDatabasePolicies(context.CurrentPoliciesSet);

            if (changedPolicies.OrgUnitsCanOverrideLdapLogon != originalPolicies.OrgUnitsCanOverrideLdapLogon)
                return true;

            bool ldapLogonEnabled = changedPolicies.LdapLogonEnabled;
            if (ldapLogonEnabled != originalPolicies.LdapLogonEnabled)
                return true;

            // When LDAP logon is disabled in the current set, edited domains or silent-logon
            // values are ignored, because they have no effect then.
            if (!ldapLogonEnabled)
                return false;

            // So LDAP logon is still enabled -- do any other LDAP settings need confirmation?
            if (changedPolicies.LdapDomains != originalPolicies.LdapDomains)
                return true;
            if (changedPolicies.SilentLDAPLogonAllowed != originalPolicies.SilentLDAPLogonAllowed)
                return true;

            return false;
        }

        /// <summary>
        /// Returns ConfirmOld, ConfirmNew, ConfirmGlobal or DontConfirm, which tells ConfirmChanges
        /// whose domains (original, current or common) the user must confirm. A null context needs
        /// no confirmation.
        /// </summary>
        ConfirmMode DetectConfirmMode(IEditPoliciesContext context)
        {
            if (context == null)
                return ConfirmMode.DontConfirm;

            UserDatabasePolicies originalPolicies = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies changedPolicies = new UserDatabasePolicies(context.CurrentPoliciesSet);
            UserDatabasePolicies globalPolicies = new UserDatabasePolicies(context.CommonPoliciesSet);

            // The common org unit holds the global policies; any other org unit id means a group,
            // user or active-user policy set.
            bool editingGlobalPolicies = (context.OrgUnitId == OrgUnit.CommonOrgUnit.Id);
            bool ldapLogonEnabled = changedPolicies.LdapLogonEnabled;
            bool originalLdapLogonEnabled = originalPolicies.LdapLogonEnabled;
            bool globalLdapLogonEnabled = globalPolicies.LdapLogonEnabled;

            // On the global set only the enabled flag and settings matter. For example, enabled
            // before and after with a new domain list gives ConfirmNew, enabled then disabled
            // gives ConfirmOld, and disabled both times gives DontConfirm.
            if (editingGlobalPolicies)
            {
                if (originalLdapLogonEnabled)
                {
                    if (ldapLogonEnabled && LdapSettingsChanged(originalPolicies, changedPolicies))
                        return ConfirmMode.ConfirmNew;
                }

                if (originalLdapLogonEnabled)
                {
                    if (ldapLogonEnabled && !LdapSettingsChanged(originalPolicies, changedPolicies))
                        return ConfirmMode.DontConfirm;
                }

                if (originalLdapLogonEnabled && !ldapLogonEnabled)
                    return ConfirmMode.ConfirmOld;
                if (!originalLdapLogonEnabled)
                {
                    if (ldapLogonEnabled)
                        return ConfirmMode.ConfirmNew;
                }

                return ConfirmMode.DontConfirm;
            }

            // We're editing group policies, user/user group polices or active user polices
            if (!globalPolicies.OrgUnitsCanOverrideLdapLogon)
            {
                // Overriding of LDAP was disabled for the Common org unit
                return ConfirmMode.DontConfirm;
            }

            // From here the common set allows overriding, so whether this set overrides before and
            // after the edit decides which LDAP settings take effect.
            bool originalOverrideLdapLogon = originalPolicies.OrgUnitsCanOverrideLdapLogon;
            bool overrideLdapLogon = changedPolicies.OrgUnitsCanOverrideLdapLogon;
            if (!originalOverrideLdapLogon && !overrideLdapLogon)
            {
                // Overriding of LDAP was disabled for this policy set before and after changes
                return ConfirmMode.DontConfirm;
            }

            // Override just turned on. If local LDAP logon is enabled the result is ConfirmNew. If
            // local is disabled while global is enabled the result is ConfirmGlobal, so the user
            // confirms the global domains they stop inheriting. Otherwise no dialog is shown.
            if (!originalOverrideLdapLogon)
            {
                if (overrideLdapLogon)
                {
                    if (globalLdapLogonEnabled)
                    {
                        if (ldapLogonEnabled)
                            return ConfirmMode.ConfirmNew;
                    }
                    if (globalLdapLogonEnabled && !ldapLogonEnabled)
                        return ConfirmMode.ConfirmGlobal;
                    if (!globalLdapLogonEnabled)
                    {
                        if (ldapLogonEnabled)
                            return ConfirmMode.ConfirmNew;
                    }
                    return ConfirmMode.DontConfirm;
                }
            }

            // Override just turned off, so the global settings apply again. If the local set was
            // enabled the result is ConfirmOld; otherwise an enabled global set gives
            // ConfirmGlobal.
            if (originalOverrideLdapLogon && !overrideLdapLogon)
            {
                if (originalLdapLogonEnabled)
                {
                    if (globalLdapLogonEnabled)
                        return ConfirmMode.ConfirmOld;
                }
                if (originalLdapLogonEnabled && !globalLdapLogonEnabled)
                    return ConfirmMode.ConfirmOld;
                if (!originalLdapLogonEnabled)
                {
                    if (globalLdapLogonEnabled)
                        return ConfirmMode.ConfirmGlobal;
                }
                return ConfirmMode.DontConfirm;
            }

            // Override stays on before and after, so the same rules as for the global set apply to
            // this set's own values.
            if (originalLdapLogonEnabled)
            {
                if (ldapLogonEnabled && LdapSettingsChanged(originalPolicies, changedPolicies))
                    return ConfirmMode.ConfirmNew;
            }
            if (originalLdapLogonEnabled)
            {
                if (ldapLogonEnabled && !LdapSettingsChanged(originalPolicies, changedPolicies))
                    return ConfirmMode.DontConfirm;
            }
            if (originalLdapLogonEnabled && !ldapLogonEnabled)
                return ConfirmMode.ConfirmOld;
            if (!originalLdapLogonEnabled)
            {
                if (ldapLogonEnabled)
                    return ConfirmMode.ConfirmNew;
            }
            return ConfirmMode.DontConfirm;
        }

        /// <summary>
        /// Compares only the domain list and the silent-logon flag; the enabled and override flags
        /// are checked by the callers.
        /// </summary>
        static bool LdapSettingsChanged(UserDatabasePolicies originalPolicies, UserDatabasePolicies changedPolicies)
        {
            return
                originalPolicies.LdapDomains != changedPolicies.LdapDomains ||
                originalPolicies.SilentLDAPLogonAllowed != changedPolicies.SilentLDAPLogonAllowed;
        }

        /// <summary>
        /// Returns true to accept the changes, either because no dialog is needed or because the
        /// user clicked OK. A Cancel or any other dialog result rejects them.
        /// </summary>
        public override bool ConfirmChanges(IEditPoliciesContext context)
        {
            if (context == null)
                return true;

            ConfirmMode confirmMode = DetectConfirmMode(context);
            String domains = null;
            switch (confirmMode)
            {
                // DontConfirm, and any other mode, accepts without a dialog.
                default:
                    return true;
                case ConfirmMode.ConfirmOld:
                    domains = (new UserDatabasePolicies(context.OriginalPoliciesSet)).LdapDomains;
                    break;
                case ConfirmMode.ConfirmNew:
                    domains = (new UserDatabasePolicies(context.CurrentPoliciesSet)).LdapDomains;
                    break;
                case ConfirmMode.ConfirmGlobal:
                    domains = (new UserDatabasePolicies(context.CommonPoliciesSet)).LdapDomains;
                    break;
            }
            // With no domains configured in the chosen set, the dialog shows the current Windows
            // user's domain instead.
            if (String.IsNullOrEmpty(domains))
            {
                domains = Environment.UserDomainName;
            }

            using (ConfirmLdapChangesDialog dialog = new ConfirmLdapChangesDialog())
            {
                dialog.LdapConfirmMode = confirmMode;
                dialog.Domains = domains;
                return (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK);
            }
        }

        /// <summary>
        /// The domain and silent-logon rows appear only when LDAP logon is enabled, placed between
        /// the org-unit override rows.
        /// </summary>
        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);

            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_LDAP_LOGON_ENABLED, policies.LdapLogonEnabled);
            if (policies.LdapLogonEnabled)
            {
                htmlNode.AddLabelAndValue(PoliciesResources.HTML_LDAP_DOMAINS, policies.LdapDomains);
                htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_LDAP_SILENT_LOGON, policies.SilentLDAPLogonAllowed);
            }

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        /// <summary>
        /// Unlike the HTML report, the XML report writes all four values whether or not LDAP logon
        /// is enabled.
        /// </summary>
        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            ReportHelper.AddYesNoNode(xmlNode, "LdapLogonEnabled", policies.LdapLogonEnabled);
            ReportHelper.AddNode(xmlNode, "LdapDomains", policies.LdapDomains);
            ReportHelper.AddYesNoNode(xmlNode, "SilentLdapLogonAllowed", policies.SilentLDAPLogonAllowed);
            ReportHelper.AddYesNoNode(xmlNode, "OverrideLdapLogon", policies.OrgUnitsCanOverrideLdapLogon);
        }
    }
}
