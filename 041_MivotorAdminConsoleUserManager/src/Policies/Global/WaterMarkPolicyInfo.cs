/*
 * Describes the global watermark-printing policy to the policy editor: one yes/no value, plus a
 * record that lets org units keep their own setting. The report methods show either the common set
 * or the current set. The current set is shown only for an org unit other than the common one, and
 * only when its own override flag and the common-level flag are both true. XML output goes into
 * the ReportingPolicies section, which other reporting policies share. HasSomethingChanged
 * compares the original set with the current set.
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
    namespace Reporting
    {
        class WaterMarkPolicyInfo : PolicyEditorInfo
        {
            public WaterMarkPolicyInfo()
            {
                Name = PoliciesResources.GLOBAL_POLICY_NAME_WATERMARK;
                // The watermark value and its org-unit override flag are kept in separate records.
                AddRecordSetNames(new string[] { "Reporting/WaterMark/Enabled" });
                AllowForOrgUnitsPolicySetRecordName = "Reporting/WaterMark/Override";
            }

            public override HelpTopicId HelpTopic
            {
                get { return HelpTopicId.GlobalPol_WaterMark; }
            }

            public override string PrivilegedActionId
            {
                get { return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.Watermark; }
            }


            public override SinglePolicyEditControl CreateEditControl()
            {
                return new WaterMarkPolicyControl();
            }

            /// <summary>
            /// provide details about this policy for the global policies report
            /// </summary>
            public override void AddToHtmlReport(IEditPoliciesContext context, HtmlNode htmlNode)
            {
                bool isSelectedEntityCommonOrgUnit = (context.OrgUnitId == OrgUnit.CommonOrgUnit.Id);

                GlobalPolicies globalPolicies;
                if (isSelectedEntityCommonOrgUnit)
                {
                    globalPolicies = new GlobalPolicies(context.CommonPoliciesSet);
                }
                else
                {
                    // For example, if the common override is allowed but this org unit's flag is
                    // false, the result is false, so the common set's watermark value is reported.
                    bool useThisOrgUnitSpecificPolicy = CommonOrgUnitOverrideFlag(context) && OrgUnitOverrideFlag(context);

                    globalPolicies = new GlobalPolicies(useThisOrgUnitSpecificPolicy ? context.CurrentPoliciesSet : context.CommonPoliciesSet);

                    // Written only for org units other than the common one, reading yes whenever
                    // the common set is shown.
                    htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !useThisOrgUnitSpecificPolicy);
                }

                htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_PRINT_WITH_WATER_MARK, globalPolicies.PrintWithWaterMark);

                if (isSelectedEntityCommonOrgUnit)
                {
                    // Whether separate org-unit policies are allowed is shown only on the common
                    // org unit's report.
                    htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS, CommonOrgUnitOverrideFlag( context ));
                }
            }

            /// <summary>
            /// provide details about this policy for the global policies report
            /// </summary>
            public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
            {
                // No user-mode check is made here, so the XML nodes are written for every selected
                // entity.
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

                XmlNode reportingPoliciesNode = ReportHelper.FindOrAddNode(xmlNode, "ReportingPolicies");

                ReportHelper.AddYesNoNode(reportingPoliciesNode, "PrintWithWaterMark", globalPolicies.PrintWithWaterMark);
                // The override node comes from OrgUnitOverrideFlag for every selected entity,
                // including the common org unit.
                ReportHelper.AddYesNoNode(reportingPoliciesNode, "AllowOverridePrintWithWaterMark", OrgUnitOverrideFlag(context));
            }

            /// <summary>
            /// Only the watermark flag and the org-unit override flag are compared; the method
            /// returns true at the first one that differs between the original and current sets.
            /// </summary>
            public override bool HasSomethingChanged(IEditPoliciesContext context)
            {
                // A null context is rejected before either policy set is read.
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                GlobalPolicies orgPolicies = new GlobalPolicies(context.OriginalPoliciesSet);
                GlobalPolicies curPolicies = new GlobalPolicies(context.CurrentPoliciesSet);

                if (orgPolicies.PrintWithWaterMark != curPolicies.PrintWithWaterMark)
                    return true;
                if ( orgPolicies.OrgUnitsCanOverridePrintWithWaterMark != curPolicies.OrgUnitsCanOverridePrintWithWaterMark)
                    return true;

                return false; // no changes
            }
        }
    }
}
