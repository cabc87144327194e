/*
 * Describes the client inactivity locking policy to the policy editor, gated by the
 * ClientInactivity privileged action. Its single stored value is a lock duration, where zero means
 * locking is off. There is no separate enabled flag, so both reports derive one by testing the
 * duration against zero.
 */
using System;
using System.Xml;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Locking
{
    sealed class ClientLockingPolicyInfo : PolicyEditorInfo
    {
        public ClientLockingPolicyInfo()
        {
            Name = PoliciesResources.USERDB_POLICY_NAME_CLIENT_LOCKING;

            AddRecordSetNames("ClientLocking/Duration");

            // The override permission is stored in its own record, apart from the duration record.
            AllowForOrgUnitsPolicySetRecordName =
                "ClientLocking/Override";
        }

        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_Policies_ClientLocking; }
        }

        public override string PrivilegedActionId
        {
            get { return PrivilegedActions.AdminUserDatabasePolicies.ClientInactivity; }
        }

        public override SinglePolicyEditControl CreateEditControl()
        {
            return new ClientLockingPolicyControl();
        }

        public override Boolean HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            UserDatabasePolicies originalPolicies = new UserDatabasePolicies(context.OriginalPoliciesSet);
            UserDatabasePolicies currentPolicies = new UserDatabasePolicies(context.CurrentPoliciesSet);

            // Only the duration and the override flag are compared, because the enabled state
            // follows from the duration alone.
            return
                currentPolicies.ClientLockingDuration != originalPolicies.ClientLockingDuration ||
                currentPolicies.OrgUnitsCanOverrideClientInactivity != originalPolicies.OrgUnitsCanOverrideClientInactivity;
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            HtmlReport_AddOrgUnitOverridesPolicy(context, htmlNode);

            // With a duration of 15, this row shows Yes and the sentence below renders 15 in bold
            // between the two resource texts. With a duration of 0, the row shows No and the
            // sentence is skipped.
            htmlNode.AddLabelAndValue_YesNo(
                PoliciesResources.HTML_INACTIVITY_TIMEOUT_ENABLED,
                policies.ClientLockingDuration != 0);

            if (policies.ClientLockingDuration != 0)
            {
                // The explicit spaces keep the resource texts apart from the bold number.
                htmlNode.AddTextNode(PoliciesResources.HTML_LOCK_ANY_CLIENT_STATION_THAT_WAITS_FOR + " ");
                htmlNode.AddNode("b", policies.ClientLockingDuration);
                htmlNode.AddTextNode(" " + PoliciesResources.HTML_MINUTES_WITHOUT_RECEIVING_USER_INPUT);
                htmlNode.AddNewLine();
            }

            HtmlReport_AddOrgUnitAllowsOverridePolicy(context, htmlNode);
        }

        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(Report_GetActivePolicySet(context));

            ReportHelper.AddYesNoNode(xmlNode, "ClientLockingEnabled", policies.ClientLockingDuration != 0);
            // ClientLockingTime is written even when locking is off, so XML output then carries 0
            // next to a false ClientLockingEnabled.
            ReportHelper.AddNode(xmlNode, "ClientLockingTime", policies.ClientLockingDuration);
            ReportHelper.AddYesNoNode(xmlNode, "OverrideClientLocking", policies.OrgUnitsCanOverrideClientInactivity);
        }
    }
}
