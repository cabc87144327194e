/*
 * Adapts the static LogonData lookups to IOrgUnitProvider, so callers such as the audit writer can
 * resolve org units by name, or get the computer default, through an interface.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    public class OrgUnitProvider : IOrgUnitProvider
    {
        public OrgUnit OrgUnitFromName(string orgUnitName)
        {
            return LogonData.TryGetOrgUnit(orgUnitName);
        }

        public OrgUnit GetComputerDefaultOrgUnit()
        {
            return LogonData.ComputerDefaultOrgUnit;
        }
    }
}
