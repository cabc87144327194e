/*
 * Describes the global policy for four user locations (report templates, report tables, plots and
 * result charts) to the policy editor. Each location is a Uri that may be null. FormatUrl turns a
 * location into readable text for the reports, and SameLocation compares two locations null-safely
 * for change detection. The HTML and XML report methods pick the policy set to show by one rule.
 * The common org unit shows the common set. Any other org unit shows its own set only when both
 * the common-level override flag and its own override flag are true.
 */
using System;
using System.Linq;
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
        class UserTemplatesLocationPolicyInfo : PolicyEditorInfo
        {
            public UserTemplatesLocationPolicyInfo()
            {
                Name= PoliciesResources.GLOBAL_POLICY_NAME_USER_TEMPLATE_LOCATION;
                // All four location records share a single override record.
                AddRecordSetNames(new string[] { "Reporting/ReportTables/Location", "Reporting/ResultCharts/Location", "Reporting/UserPlots/Location", "Reporting/UserTemplates/Location" });
                AllowForOrgUnitsPolicySetRecordName = "Reporting/Templates/Override";
            }

            public override HelpTopicId HelpTopic
            {
                get { return HelpTopicId.GlobalPol_UserTemplatesLocation; }
            }

            public override string PrivilegedActionId
            {
                get { return Chromeleon.Common.UserManagement.Core.PrivilegedActions.AdminGlobalPolicies.UserTemplatesLocation; }
            }


            // converts Url to a user-friendly string ( without %20 and other sequences  )
            private static string FormatUrl(Uri url)
            {
                // An unset location is shown as a dash rather than as an empty value.
                if (url == null)
                    return "-";

                return Uri.UnescapeDataString(url.AbsoluteUri);
            }
            private static bool SameLocation(Uri url1, Uri url2)
            {
                // Two unset locations count as the same, and one set with one unset counts as
                // different. These null checks also keep Equals from being called on a null
                // reference.
                if (url1 == null && url2 == null)
                    return true;
                if (url1 == null || url2 == null)
                    return false;
                // Uri.Equals compares the addresses by value, so two separate Uri objects for the
                // same location count as equal.
                return url1.Equals(url2);
            }

            public override SinglePolicyEditControl CreateEditControl()
            {
                return new UserTemplatesLocationPolicyControl();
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
                    // Both flags must be true. For example, if the common level allows overrides
                    // and this org unit does not override, the common set is shown and "use global
                    // settings" reads yes.
                    bool useThisOrgUnitSpecificPolicy = CommonOrgUnitOverrideFlag(context) && OrgUnitOverrideFlag(context);

                    globalPolicies = new GlobalPolicies(useThisOrgUnitSpecificPolicy ? context.CurrentPoliciesSet : context.CommonPoliciesSet);

                    htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_USE_GLOBAL_SETTINGS, !useThisOrgUnitSpecificPolicy);
                }

                // Each line goes through FormatUrl, so an unset location appears as a dash.
                htmlNode.AddLabelAndValue(PoliciesResources.HTML_USER_REPORT_TEMPLATES_LOCATION, FormatUrl(globalPolicies.UserReportTemplatesLocation));
                htmlNode.AddLabelAndValue(PoliciesResources.HTML_USER_REPORT_TABLES_LOCATION, FormatUrl(globalPolicies.UserReportTablesLocation));
                htmlNode.AddLabelAndValue(PoliciesResources.HTML_USER_PLOTS_LOCATION, FormatUrl(globalPolicies.UserPlotsLocation));
                htmlNode.AddLabelAndValue(PoliciesResources.HTML_USER_RESULT_CHARTS_LOCATION, FormatUrl(globalPolicies.UserResultChartsLocation));

                // Only for the common org unit does the report state whether separate org-unit
                // policies are allowed.
                if (isSelectedEntityCommonOrgUnit)
                {
                    htmlNode.AddLabelAndValue_YesNo(PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS, CommonOrgUnitOverrideFlag(context));
                }
             }

            /// <summary>
            /// provide details about this policy for the global policies report
            /// </summary>
            public override void AddToXmlReport(IEditPoliciesContext context, XmlNode xmlNode)
            {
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

                // ReportingPolicies is found or created under the given node, so this policy and
                // other reporting policies write into one shared section.
                XmlNode reportingPoliciesNode = ReportHelper.FindOrAddNode(xmlNode, "ReportingPolicies");

                // The same FormatUrl text used in the HTML report is used here, so an unset
                // location is written as a dash.
                ReportHelper.AddNode(reportingPoliciesNode, "UserReportTemplatesLocation", FormatUrl(globalPolicies.UserReportTemplatesLocation));
                ReportHelper.AddNode(reportingPoliciesNode, "UserReportTablesLocation", FormatUrl(globalPolicies.UserReportTablesLocation));
                ReportHelper.AddNode(reportingPoliciesNode, "UserPlotsLocation", FormatUrl(globalPolicies.UserPlotsLocation));
                ReportHelper.AddNode(reportingPoliciesNode, "UserResultChartsLocation", FormatUrl(globalPolicies.UserResultChartsLocation));
                // The override node comes from OrgUnitOverrideFlag for every selected entity,
                // including the common org unit.
                ReportHelper.AddYesNoNode(reportingPoliciesNode, "AllowOverrideUserTemplateLocations", OrgUnitOverrideFlag(context));
            }

            /// <summary>
            /// The four locations are checked first and then the override flag; the method returns
            /// true at the first difference and false only when all five match.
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

                // must be the same URL or changed from null to another URL and vice versa
                if (!SameLocation(orgPolicies.UserReportTemplatesLocation, curPolicies.UserReportTemplatesLocation))
                    return true;
                if (!SameLocation(orgPolicies.UserReportTablesLocation, curPolicies.UserReportTablesLocation))
                    return true;
                if (!SameLocation(orgPolicies.UserPlotsLocation, curPolicies.UserPlotsLocation))
                    return true;
                if (!SameLocation(orgPolicies.UserResultChartsLocation, curPolicies.UserResultChartsLocation))
                    return true;
                if (orgPolicies.OrgUnitsCanOverrideTemplateLocations != curPolicies.OrgUnitsCanOverrideTemplateLocations)
                    return true;

                return false; // no changes
            }
        }
    }
}
