/*
 * Describes the policy that requires further authentication for lock and unlock injections to the
 * policy editor. It gives the editor a display name, the record paths the policy owns, a help
 * topic, an edit control, change detection and report output. Change detection and both reports
 * read the same three values through UserDatabasePolicies views. A new value therefore has to be
 * added to all three of those methods.
 */
using System;
using System.Xml;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Authentication
{
    sealed class FurtherAuthenticationPolicyInfo : PolicyEditorInfo
    {
        public FurtherAuthenticationPolicyInfo()
        {
            Name = PoliciesResources.USERDB_POLICY_NAME_FURTHER_AUTHENTICATION;

            // Both record paths belong to this one policy entry. The org-unit override record is
            // registered separately below, not in this list.
            AddRecordSetNames(
                "Authentication/Injections/Lock",
                "Authentication/Injections/Unlock");

            AllowForOrgUnitsPolicySetRecordName =
                "Authentication/Injections/Override";
        }

        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserManager_Using_Authentication_Further_Authentication_Lock_Unlock; }
        }

        public override string PrivilegedActionId
        {
            // Returns no privileged action id, while the client locking and logon user name
            // entries each return one from PrivilegedActions.
            get { return null; }
        }

        public override SinglePolicyEditControl CreateEditControl()
        {
            return new FurtherAuthenticationPolicyControl();
        }

        public override Boolean HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            UserDatabasePolicies originalPolicies = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies currentPolicies = new UserDatabasePolicies(context.CurrentPoliciesSet);

            // True as soon as any of the three values differs between the original and current
            // sets. For example, lock enforcement going from true to false yields true even if the
            // unlock and override values are unchanged.
            return
                currentPolicies.EnforceAuthenticationForLockInjections != originalPolicies.EnforceAuthenticationForLockInjections ||
                currentPolicies.EnforceAuthenticationForUnlockInjections != originalPolicies.EnforceAuthenticationForUnlockInjections ||
                currentPolicies.OrgUnitsCanOverrideFurtherAuthentication != originalPolicies.OrgUnitsCanOverrideFurtherAuthentication;
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            // The two org-unit helper calls bracket the Yes/No rows, so their output appears
            // before and after the lock and unlock lines.
            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);

            htmlNode.AddLabelAndValue_YesNo(
                PoliciesResources.HTML_LOCK_INJECTIONS,
                policies.EnforceAuthenticationForLockInjections);

            htmlNode.AddLabelAndValue_YesNo(
                PoliciesResources.HTML_UNLOCK_INJECTIONS,
                policies.EnforceAuthenticationForUnlockInjections);

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            // The XML report writes the override flag as its own element instead of calling the
            // org-unit helpers that the HTML report uses.
            ReportHelper.AddYesNoNode(xmlNode, "EnforceAuthenticationForLockInjections", policies.EnforceAuthenticationForLockInjections);
            ReportHelper.AddYesNoNode(xmlNode, "EnforceAuthenticationForUnlockInjections", policies.EnforceAuthenticationForUnlockInjections);
            ReportHelper.AddYesNoNode(xmlNode, "OverrideEnforceAuthentication", policies.OrgUnitsCanOverrideFurtherAuthentication);
        }
    }
}
