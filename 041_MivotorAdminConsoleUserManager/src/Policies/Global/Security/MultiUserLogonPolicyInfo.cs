/*
 * Describes the multi-user logon global policy to the policy editor and its reports: the
 * constructor registers the records it edits, HasSomethingChanged compares their values between
 * the original and current sets, and UpdateInfoText and the two report methods render them. Both
 * report methods share one rule for which set to read. The common org unit always reads the common
 * set. Any other org unit reads its own set only when the common org unit's override flag and its
 * own override flag are both true.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Security
{
    internal class MultiUserLogonPolicyInfo : PolicyEditorInfo
    {
        public MultiUserLogonPolicyInfo()
        {
            Name = PoliciesResources.GLOBAL_POLICY_NAME_MULTI_USER_LOGON;
            // These two record names hold the enabled flag and the lock-other-sessions flag, and
            // are the values HasSomethingChanged and the reports read through GlobalPolicies.
            AddRecordSetNames(new[] { "MultiUserLogon/Enabled", "MultiUserLogon/LockOtherSessions" });
            // Names the record that holds whether org units may replace this policy with their own
            // settings, the third value compared in HasSomethingChanged.
            AllowForOrgUnitsPolicySetRecordName = "MultiUserLogon/OrgUnitOverride";
        }

        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.GlobalPol_MultiUserLogon; }
        }

        public override string PrivilegedActionId
        {
            get { return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.MultiUserLogon; }
        }

        public override bool HasSomethingChanged(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            var original = new GlobalPolicies(context.OriginalPoliciesSet);
            var edited = new GlobalPolicies(context.CurrentPoliciesSet);
            // Any single difference among the three values counts as a change; for example,
            // toggling only the org-unit override flag still returns true.
            if (original.AllowMultiUserLogon != edited.AllowMultiUserLogon) return true;
            if (original.LockOtherSessions != edited.LockOtherSessions) return true;
            if (original.OrgUnitsCanOverrideAllowMultiUserLogon != edited.OrgUnitsCanOverrideAllowMultiUserLogon) return true;
            return false;
        }

        public override SinglePolicyEditControl CreateEditControl()
        {
            return new MultiUserLogonPolicyControl();
        }

        public override void UpdateInfoText(PolicyEditorRichListBoxItem listBoxItem, PoliciesSet policiesSet)
        {
            base.UpdateInfoText(listBoxItem, policiesSet);
            var policies = new GlobalPolicies(policiesSet);
            var infoLines = new List<string>();
            infoLines.Add("Allow multiple users to logon: " + (policies.AllowMultiUserLogon ? "yes" : "no"));
            // The lock setting only matters when several users may log on, so its line is omitted
            // otherwise and the item shows a single line.
            if (policies.AllowMultiUserLogon)
            {
                infoLines.Add("Lock all other client sessions: " + (policies.LockOtherSessions ? "yes" : "no"));
            }
            listBoxItem.InfoTextLines = infoLines;
        }

        public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
        {
            var policies = new GlobalPolicies(context.CommonPoliciesSet);
            // When user mode is off on the common set, no HTML section is written for this policy
            // at all.
            if (!policies.UserModeEnabled)
            {
                return;
            }
            var isCommonOrgUnitId = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;
            GlobalPolicies policiesSet;
            if (isCommonOrgUnitId)
            {
                policiesSet = new GlobalPolicies(context.CommonPoliciesSet);
            }
            else
            {
                var commonOrgUnitOverrideFlag = CommonOrgUnitOverrideFlag(context);
                var orgUnitOverrideFlag = OrgUnitOverrideFlag(context);
                // Example: the common override flag is true and the org unit's flag is false, so
                // the common set is reported and "use global settings" shows yes.
                var useOrgUnitSettings = commonOrgUnitOverrideFlag && orgUnitOverrideFlag;
                policiesSet = new GlobalPolicies(useOrgUnitSettings ? context.CurrentPoliciesSet : context.CommonPoliciesSet);
                // Only non-common org units get this line, and it is the inverse of the flag that
                // chose the set.
                htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !useOrgUnitSettings);
            }
            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_ALLOW_MULTI_USER_LOGON, policiesSet.AllowMultiUserLogon);
            htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_LOCK_OTHER_SESSIONS, policiesSet.LockOtherSessions);
            if (isCommonOrgUnitId)
            {
                // Whether org units may have separate policies is a property of the common org
                // unit, so it is listed only on the common org unit's page.
                htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS, CommonOrgUnitOverrideFlag(context));
            }
        }

        public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
        {
            var isCommonOrgUnitId = context.OrgUnitId == OrgUnit.CommonOrgUnit.Id;
            GlobalPolicies policiesSet;
            if (isCommonOrgUnitId)
            {
                policiesSet = new GlobalPolicies(context.CommonPoliciesSet);
            }
            else
            {
                var commonOrgUnitOverrideFlag = CommonOrgUnitOverrideFlag(context);
                var orgUnitOverrideFlag = OrgUnitOverrideFlag(context);
                var useOrgUnitSettings = commonOrgUnitOverrideFlag && orgUnitOverrideFlag;
                policiesSet = new GlobalPolicies(useOrgUnitSettings ? context.CurrentPoliciesSet : context.CommonPoliciesSet);
            }
            // Reuses an existing SecurityPolicies node if present, so other security policies
            // writing to the same parent share one node.
            var securityPoliciesNode = ReportHelper.FindOrAddNode(xmlNode, "SecurityPolicies");
            ReportHelper.AddYesNoNode(securityPoliciesNode, "AllowMultiUserLogon", policiesSet.AllowMultiUserLogon);
            ReportHelper.AddYesNoNode(securityPoliciesNode, "LockOtherSessions", policiesSet.LockOtherSessions);
            // Unlike the HTML report, the override permission is written for every org unit,
            // always taken from the common org unit's flag.
            ReportHelper.AddYesNoNode(securityPoliciesNode, "AllowOverrideMultiUserLogon", CommonOrgUnitOverrideFlag(context));
        }
    }
}
