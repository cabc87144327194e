/*
 * Describes the global injection-locking policy to the policy editor. The constructor ties it to
 * its policy records, and the overrides supply its help topic, privilege id, edit control,
 * list-box summary, change detection and report output. Every policy value is read through a
 * GlobalPolicies wrapper built over one of the context's sets: original, current or common. Both
 * report methods choose the set to show by one rule. The common org unit always shows the common
 * set. Any other org unit shows its own set only when both the common-level override flag and its
 * own override flag are true.
 */
using System;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using System.Xml;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common;

namespace Mivotor.AdminConsole.UserManager.Policies.Global
{
    namespace Security
    {
        class InjectionLockingPolicyInfo : PolicyEditorInfo
        {
            public InjectionLockingPolicyInfo()
            {
                Name = PoliciesResources.GLOBAL_POLICY_NAME_INJECTION_LOCKING;
                // The enabled value and the override flag are kept in separate records: one is
                // passed to AddRecordSetNames, the other to AllowForOrgUnitsPolicySetRecordName.
                AddRecordSetNames(new string[] { "LockInjections/Enabled" });
                AllowForOrgUnitsPolicySetRecordName = "LockInjections/Override";
            }

            public override HelpTopicId HelpTopic
            {
                get { return HelpTopicId.GlobalPol_InjectionLocking; }
            }

            public override string PrivilegedActionId
            {
                get { return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.InjectionLocking; }
            }

            /// <summary>
            /// Reports a change when either the enabled flag or the org-unit override flag differs
            /// between the original and current sets, returning true at the first difference.
            /// </summary>
            public override bool HasSomethingChanged(IEditPoliciesContext context)
            {
                // A null context is rejected before any policy set is read.
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                GlobalPolicies orgPolicies = new GlobalPolicies(context.OriginalPoliciesSet);
                GlobalPolicies curPolicies = new GlobalPolicies(context.CurrentPoliciesSet);

                if (orgPolicies.EnableLockInjections != curPolicies.EnableLockInjections)
                    return true;
                if (orgPolicies.OrgUnitsCanOverrideEnableLockInjections != curPolicies.OrgUnitsCanOverrideEnableLockInjections)
                    return true;

                return false; // no changes
            }

            public override SinglePolicyEditControl CreateEditControl()
            {
                return new InjectionLockingPolicyControl();
            }

            public override void UpdateInfoText(PolicyEditorRichListBoxItem listBoxItem, PoliciesSet policiesSet)
            {
                // The base call runs first, and the single summary line set afterwards shows
                // whether locking is enabled in the given set.
                base.UpdateInfoText(listBoxItem, policiesSet);

                GlobalPolicies policy = new GlobalPolicies(policiesSet);

                listBoxItem.SetInfoTextLines(new string[] { "Locking of single injections: " + (policy.EnableLockInjections ? "enabled" : "disabled") });
            }

            /// <summary>
            /// provide details about this policy for the global policies report
            /// </summary>
            public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
            {
                // While user mode is off in the common set, nothing is written to the HTML report,
                // whichever org unit is selected.
                GlobalPolicies currentPolicies = new GlobalPolicies(context.CommonPoliciesSet);
                if (!currentPolicies.UserModeEnabled)
                    return; // security is disabled

                bool isSelectedEntityCommonOrgUnit = (context.OrgUnitId == OrgUnit.CommonOrgUnit.Id);

                GlobalPolicies globalPolicies;
                if (isSelectedEntityCommonOrgUnit)
                {
                    globalPolicies = new GlobalPolicies(context.CommonPoliciesSet);
                }
                else
                {
                    // Both flags must be true. For example, if the common level allows overrides
                    // but this org unit does not override, the result is false, so the common set
                    // is shown and "use global settings" reads yes.
                    bool useThisOrgUnitSpecificPolicy = CommonOrgUnitOverrideFlag(context) && OrgUnitOverrideFlag(context);

                    globalPolicies = new GlobalPolicies(useThisOrgUnitSpecificPolicy ? context.CurrentPoliciesSet : context.CommonPoliciesSet);

                    htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !useThisOrgUnitSpecificPolicy);
                }

                htmlNode.AddLabelAndValue_EnabledDisabled(PoliciesResources.HTML_INJECTION_LOCKING, globalPolicies.EnableLockInjections);

                // The allow-separate-policies line appears only for the common org unit, whose
                // override flag is the one shown.
                if (isSelectedEntityCommonOrgUnit)
                {
                    htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS, CommonOrgUnitOverrideFlag( context ));
                }
            }

            /// <summary>
            /// provide details about this policy for the global policies report
            /// </summary>
            public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
            {
                // Unlike the HTML report, this method has no user-mode check, so its nodes are
                // always written.
                bool isSelectedEntityCommonOrgUnit = (context.OrgUnitId == OrgUnit.CommonOrgUnit.Id);

                GlobalPolicies globalPolicies;
                if (isSelectedEntityCommonOrgUnit)
                {
                    globalPolicies = new GlobalPolicies(context.CommonPoliciesSet);
                }
                else
                {
                    bool commonOrgUnitOverrideFlag = CommonOrgUnitOverrideFlag(context);
                    bool orgUnitOverrideFlag = OrgUnitOverrideFlag(context);

                    bool useThisOrgUnitSpecificPolicy = commonOrgUnitOverrideFlag && orgUnitOverrideFlag;

                    globalPolicies = new GlobalPolicies(useThisOrgUnitSpecificPolicy ? context.CurrentPoliciesSet : context.CommonPoliciesSet);
                }

                // Nodes go under a SecurityPolicies element that is found or created on the given
                // node, so several policies can add to one section.
                XmlNode securityPoliciesNode = ReportHelper.FindOrAddNode(xmlNode, "SecurityPolicies");

                ReportHelper.AddYesNoNode(securityPoliciesNode, "LockInjections", globalPolicies.EnableLockInjections);
                // The override node comes from OrgUnitOverrideFlag for every selected entity,
                // including the common org unit.
                ReportHelper.AddYesNoNode(securityPoliciesNode, "AllowOverrideLockInjections", OrgUnitOverrideFlag(context));
            }
        }
    }
}
