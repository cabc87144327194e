using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;
using Mivotor.DiffModule.UI.Report;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
    /// <summary>
    /// Helper class to create <see cref="ReportHeaderField"/>
    /// objects for the Audit Trail Reporting.
    /// </summary>
    public class ReportHelper
    {
        /// <summary>
        /// Looks up the organizational unit name from it's id.
        /// </summary>
        /// <param name="id">ID of the org unit.</param>
        /// <returns>Name of the org unit found.</returns>
        private static string GetOrgUnitName(Guid id)
        {
            // lookup target org unit from cached list
            OrgUnit orgUnit = null;
            // When the service is missing or the id is unknown, the Guid string is used as the
            // name.
            var userService = AdminConsoleServices.GetService<CmUserAccess>();
            if (userService != null)
                orgUnit = userService.AllOrgUnits.FirstOrDefault(o => o.Id.Equals(id));

            // return default OU (=ID as string) if data not available
            if (orgUnit == null)
            {
                orgUnit = new OrgUnit(id, id.ToString(), null);
            }

            // return the ou's name
            return orgUnit.Name;
        }

        /// <summary>
        /// Creates an org unit Header field for the report.
        /// </summary>
        /// <param name="slots">List of slots.</param>
        /// <returns>Org Unit Header field.</returns>
        public static ReportHeaderField CreateOrgUnitHeaderField(IEnumerable<AdminAuditTrailSlot> slots)
        {
            // Names are deduplicated after lookup, so two unknown ids stay separate and two slots
            // of one unit give one name; an empty slot list gives empty text.
            var orgUnitNames = slots.Select(s => GetOrgUnitName(s.OrgUnitId)).Distinct();
            // Names are joined with a bare comma and no space, e.g. "Lab A,Lab B".
            var text = string.Join(",", orgUnitNames);
            return new ReportHeaderField("orgunit", Resources.AuditTrailReportHeader_OrgUnit_FieldName, text);
        }

        /// <summary>
        /// Creates an org unit Header field for the report.
        /// </summary>
        /// <param name="orgUnitId">ID of the org unit.</param>
        /// <returns>Org Unit Header field.</returns>
        public static ReportHeaderField CreateOrgUnitHeaderField(Guid orgUnitId)
        {
            var orgUnitName = GetOrgUnitName(orgUnitId);
            return new ReportHeaderField("orgunit", Resources.AuditTrailReportHeader_OrgUnit_FieldName, orgUnitName);
        }
    }
}
