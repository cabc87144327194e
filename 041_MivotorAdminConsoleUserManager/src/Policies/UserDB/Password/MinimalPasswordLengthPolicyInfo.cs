/*
 * Describes the minimum password length policy to the policy editor. It binds the policy to
 * Password/Length/Minimum, with Password/Length/Override as the separate override record.
 * HasSomethingChanged compares the length and the org-unit override flag between the context's
 * original and current sets. The report methods read the set from Report_GetActivePolicySet and
 * output the length as a raw value. In HTML it is placed between the base class's org-unit lines,
 * and in XML it is paired with a yes/no override node.
 */
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using System;
using System.Xml;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Password
{
    /// <summary>
    /// Policy information for the minimal password length policy.
    /// </summary>
    internal class MinimalPasswordLengthPolicyInfo : PolicyEditorInfo
    {
        public MinimalPasswordLengthPolicyInfo()
        {
            Name = PoliciesResources.USERDB_POLICY_NAME_PASSWORD_LENGTH;
            AddRecordSetNames("Password/Length/Minimum");
            AllowForOrgUnitsPolicySetRecordName = "Password/Length/Override";
        }

        public override HelpTopicId HelpTopic => HelpTopicId.UserMgr_Policies_PasswordMinimumLength;

        public override string PrivilegedActionId => PrivilegedActions.AdminUserDatabasePolicies.MinimalPasswordLength;

        public override SinglePolicyEditControl CreateEditControl()
        {
            return new MinimalPasswordLengthPolicyControl();
        }

        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
            {
                // A null context is treated as an error here, not as "no change".
                throw new ArgumentNullException(nameof(context));
            }

            UserDatabasePolicies originalPolicies = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies currentPolicies = new UserDatabasePolicies(context.CurrentPoliciesSet);

            // For example, a length of 8 in both sets with only the override flag changed still
            // counts as a change.
            bool result = currentPolicies.MinimalPasswordLength != originalPolicies.MinimalPasswordLength ||
                          currentPolicies.OrgUnitsCanOverrideMinimalPasswordLength != originalPolicies.OrgUnitsCanOverrideMinimalPasswordLength;
            return result;
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);

            // The length is passed as is, unlike the other policies, which report a localized
            // string from UserDatabasePolicies.
            htmlNode.AddLabelAndValue(PoliciesResources.HTML_MINIMUM_PASSWORD_LENGTH, policies.MinimalPasswordLength);

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            ReportHelper.AddNode(xmlNode, "MinimalPasswordLength", policies.MinimalPasswordLength);
            // Both XML nodes come from the active set, so they show the same state as the HTML
            // report.
            ReportHelper.AddYesNoNode(xmlNode, "OverrideMinimalPasswordLength", policies.OrgUnitsCanOverrideMinimalPasswordLength);
        }
    }
}
