/*
 * Describes the default user name used at logon to the policy editor, gated by the LogonUserName
 * privileged action. Change detection compares the default as a raw value. Both reports convert it
 * with ToLocalizedString, so the XML element carries that text rather than the raw value.
 */
using System;
using System.Xml;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Logon
{
    sealed class DefaultUserNamePolicyInfo : PolicyEditorInfo
    {
        public DefaultUserNamePolicyInfo()
        {
            Name = PoliciesResources.USERDB_POLICY_NAME_LOGON_USER_NAME;

            // A single record path holds the default, and the override permission lives in its own
            // record.
            AddRecordSetNames(
                "Logon/UserName/Default");

            AllowForOrgUnitsPolicySetRecordName =
                "Logon/UserName/Override";
        }

        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_Policies_LogonUserNameDefault; }
        }

        public override string PrivilegedActionId
        {
            get { return PrivilegedActions.AdminUserDatabasePolicies.LogonUserName; }
        }

        public override SinglePolicyEditControl CreateEditControl()
        {
            return new DefaultUserNamePolicyControl();
        }

        public override Boolean HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            UserDatabasePolicies originalPolicies = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies currentPolicies = new UserDatabasePolicies(context.CurrentPoliciesSet);

            // True when either the default or the override flag differs between the original and
            // current sets.
            return
                currentPolicies.LogonUserNameDefault != originalPolicies.LogonUserNameDefault ||
                currentPolicies.OrgUnitsCanOverrideLogonUserNameDefault != originalPolicies.OrgUnitsCanOverrideLogonUserNameDefault;
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);

            // Unlike the other entries, this row shows a text value rather than Yes/No, placed
            // between the same two org-unit helper calls.
            htmlNode.AddLabelAndValue(
                PoliciesResources.HTML_DEFAULT_USER_NAME_FOR_LOGON, 
                policies.LogonUserNameDefault.ToLocalizedString());

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            ReportHelper.AddNode(xmlNode, "LogonUserNameDefault", policies.LogonUserNameDefault.ToLocalizedString());
            // As in the other XML reports, the override flag is written directly instead of
            // through the org-unit helpers.
            ReportHelper.AddYesNoNode(xmlNode, "OverrideLogonUserNameDefault", policies.OrgUnitsCanOverrideLogonUserNameDefault);
        }
    }
}
