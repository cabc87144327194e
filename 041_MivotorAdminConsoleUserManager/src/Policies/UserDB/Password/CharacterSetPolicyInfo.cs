/*
 * Describes the password character-set policy to the policy editor. It is bound to the flags and
 * count records, with a separate override record. HasSomethingChanged reports a change when any of
 * three values differs between the original and current sets: the flags, the count or the org-unit
 * override flag. Both report methods read the set from Report_GetActivePolicySet. The HTML report
 * places one localized summary line between two base-class org-unit lines. The XML report writes
 * the count, a yes/no node for each of four character classes and the override flag.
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
    /// Policy information for the password characters policies.
    /// </summary>
    internal class CharacterSetPolicyInfo : PolicyEditorInfo
    {
        public CharacterSetPolicyInfo()
        {
            Name = PoliciesResources.USERDB_POLICY_NAME_PASSWORD_CHARACTERS;
            AddRecordSetNames("Password/CharacterSets/Flags", "Password/CharacterSets/Count");
            // The override record is set apart from the record list above, yet HasSomethingChanged
            // still compares OrgUnitsCanOverridePasswordCharSet alongside the two listed values.
            AllowForOrgUnitsPolicySetRecordName = "Password/CharacterSets/Override";
        }

        public override HelpTopicId HelpTopic => HelpTopicId.UserMgr_Policies_PasswordCharacterSets;

        public override string PrivilegedActionId => PrivilegedActions.AdminUserDatabasePolicies.PasswordCharacterSets;

        public override SinglePolicyEditControl CreateEditControl()
        {
            return new CharacterSetPolicyControl();
        }

        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            UserDatabasePolicies originalPolicies = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies currentPolicies = new UserDatabasePolicies(context.CurrentPoliciesSet);

            // The ORs short-circuit on the first difference. For example, identical flags and
            // count with a toggled override flag still yields true.
            bool result = currentPolicies.PasswordCharacterFlags != originalPolicies.PasswordCharacterFlags ||
                          currentPolicies.PasswordCharacterSetCount != originalPolicies.PasswordCharacterSetCount ||
                          currentPolicies.OrgUnitsCanOverridePasswordCharSet != originalPolicies.OrgUnitsCanOverridePasswordCharSet;
            return result;
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            // The two base-class helpers bracket the complexity line, so their output lands before
            // and after it in the node.
            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);

            htmlNode.AddLabelAndValue(PoliciesResources.HTML_PASSWORD_COMPLEXITY, policies.ToLocalizedPasswordCharacterSetString());

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            // The XML form writes the count and then each character class separately, instead of
            // the single localized string used in the HTML report.
            ReportHelper.AddNode(xmlNode, "PasswordCharacterSetCount", policies.PasswordCharacterSetCount);
            ReportHelper.AddYesNoNode(xmlNode, "UseCharSetLowerCase", policies.UseCharSetLowerCase);
            ReportHelper.AddYesNoNode(xmlNode, "UseCharSetUpperCase", policies.UseCharSetUpperCase);
            ReportHelper.AddYesNoNode(xmlNode, "UseCharSetNumbers", policies.UseCharSetNumbers);
            ReportHelper.AddYesNoNode(xmlNode, "UseCharSetOtherCharacters", policies.UseCharSetOtherCharacters);
            // This value comes from the same active set as the values above, not from the original
            // set.
            ReportHelper.AddYesNoNode(xmlNode, "OverridePasswordCharacterSet", policies.OrgUnitsCanOverridePasswordCharSet);
        }
    }
}
