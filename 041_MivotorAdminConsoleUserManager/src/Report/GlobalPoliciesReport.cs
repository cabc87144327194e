using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Policies;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.AdminConsole.UserManager.Policies.Global;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Report
{
    /// <summary>
    /// Report for current policies tab
    /// </summary>
    internal class GlobalPoliciesReport
    {
        /// <summary>Currently selected policies context</summary>
        private IEditPoliciesContext m_Context;

        /// <summary>Other policies contexts</summary>
        private List<IEditPoliciesContext> m_OtherOrgunitContext;

        /// <summary>Stores the user management editor</summary>
        private UserManagementEditor m_Editor;

        /// <summary>
        /// Generates a policy report for the given policies.
        /// </summary>
        /// <param name="context">Configuration</param>
        public GlobalPoliciesReport(IEditPoliciesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            m_Context = context;

            // Check, if the the common OrgUnits is selected, we have to add all non-common OrgUnits
            // to the policies to do a full diff, because non-common OrgUnits can inherit their
            // policies from the common OrgUnit
            m_OtherOrgunitContext = null;
            // Check if OrgUnits are allowed at all.
            if (m_Context.OrgUnitsEnabled)
            {
                // Only the common org unit gets the extra contexts, because non-common units can
                // inherit its policies and a full comparison needs them all.
                if (m_Context.OrgUnitId == OrgUnit.CommonOrgUnit.Id)
                {
                    // Generate other policies for non-common orgunits
                    m_OtherOrgunitContext = new List<IEditPoliciesContext>();
                    var userManagementEditor = AdminConsoleServices.GetService<UserManagementEditor>();
                    foreach (var orgUnit in userManagementEditor.OrgUnits)
                    {
                        // The common unit is skipped, since it is already the selected context.
                        if (!orgUnit.IsCommonOrgUnit)
                        {
                            m_OtherOrgunitContext.Add(new EditGlobalPoliciesContext(orgUnit.Id));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the user management editor.
        /// </summary>
        /// <value>The user management editor.</value>
        private UserManagementEditor Editor
        {
            get
            {
                // The editor is fetched once on first use and then cached.
                if (m_Editor == null)
                {
                    m_Editor = AdminConsoleServices.GetService<UserManagementEditor>();
                }
                return m_Editor;
            }
        }

        /// <summary>
        /// Returns the name of the org unit.
        /// If OrgUnit is not found, the GUID is returned
        /// </summary>
        /// <param name="orgUnitId">The id of the org unit</param>
        /// <returns>Name of the OrgUnit, otherwise its id</returns>
        private string OrgUnitName(Guid orgUnitId)
        {
            // Find OrgUnit to get the name
            var orgUnit = Editor.FindOrgUnit(orgUnitId);
            if (orgUnit == null)
            {
                // An unknown id falls back to its GUID text, so the report still names the unit.
                return orgUnitId.ToString();
            }
            // A found unit with no name yields an empty string rather than its id.
            return orgUnit.Name ?? string.Empty;
        }

        /// <summary>
        /// Returns the given url in a readable format
        /// </summary>
        /// <param name="url">The url</param>
        /// <returns>The readable url</returns>
        private static string FormatUrl(Uri url)
        {
            if (url == null)
            {
                // A missing URL shows as "-" in the report.
                return "-";
            }
            // Percent escapes are decoded for display, e.g. "%20" appears as a space.
            return Uri.UnescapeDataString(url.AbsoluteUri);
        }

        /// <summary>
        /// Generates the report of policies
        /// </summary>
        public void GenerateReport()
        {
            var report = new ReportGenerator("GlobalPolicies", ReportResources.REPORT_NAME_GLOBAL_POLICIES, ReportResources.REPORT_FILE_NAME_GLOBAL_POLICIES);

            var locDialog = new LocationDialog(report);
            // A cancelled location dialog ends the report before anything is prepared or written.
            if (!locDialog.BrowseForLocation())
            {
                return;
            }

            // Save initial folder
            report.SaveSettings();

            // The report must be prepared before its info, body and root nodes are filled in.
            report.PrepareReport();

            var reportNode = report.ReportInfoNode;

            // Fill in appinfo section
            if (m_Context.OrgUnitsEnabled)
            {
                string orgUnitName = OrgUnitName(m_Context.OrgUnitId);
                var orgUnitNode = ReportHelper.AddNode(reportNode, "OrgUnit", orgUnitName);
                ReportHelper.AddAttribute(orgUnitNode, "Id", m_Context.OrgUnitId.ToString());
                // Global is "yes" only when the selected unit is the common one.
                ReportHelper.AddYesNoAttribute(orgUnitNode, "Global", m_Context.OrgUnitId == OrgUnit.CommonOrgUnit.Id);

                report.BodyNode.AddLabelAndValue(ReportResources.HTML_ORG_UNIT, orgUnitName);
            }

            // Store the policies
            foreach (var policyInfo in m_Context.AllPoliciesInfo)
            {
                report.BodyNode.AddNode("h2", policyInfo.Name);

                // Selected org unit
                policyInfo.AddToHtmlReport(m_Context, report.BodyNode);
                // The XML part holds only the selected unit; per-unit differences go to the HTML
                // part alone.
                policyInfo.AddToXmlReport(m_Context, report.RootNode);

                // Store the policies for any non-common OrgUnits
                if (policyInfo.AllowedForNotCommonOrgUnits)
                {
                    // This list is null unless org units are enabled and the common unit is
                    // selected, so otherwise no per-unit sections are added.
                    if (m_OtherOrgunitContext != null)
                    {
                        foreach (var otherContext in m_OtherOrgunitContext)
                        {
                            // Is the checkbox "Configure for each org unit separately" checked?
                            bool orgUnitOverride = policyInfo.OrgUnitOverrideFlag(m_Context) && policyInfo.OrgUnitOverrideFlag(otherContext);
                            if (orgUnitOverride)
                            {
                                // Create a heading with the orgunit name
                                string headerOrgUnitName = OrgUnitName(otherContext.OrgUnitId);
                                string heading = string.Format(CultureInfo.CurrentCulture, PoliciesResources.HTML_DIFFERENT_POLICY_FOR_ORGUNIT, headerOrgUnitName);
                                report.BodyNode.AddNode("h3", heading);
                                policyInfo.AddToHtmlReport(otherContext, report.BodyNode);
                            }
                        }
                    }
                }
            }

            // Now write to file
            report.Write();
            // The file is written before it is opened, so the opened file has the full content.
            report.OpenReport();
        }
    }
}
