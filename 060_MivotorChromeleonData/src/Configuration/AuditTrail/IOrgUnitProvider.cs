namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    using Mivotor.Chromeleon.Common.UserManagement.Data;

    /// <summary>
    /// Provides a method to get an OrgUnit object with the orgUnitName
    /// </summary>
    public interface IOrgUnitProvider
    {
        OrgUnit OrgUnitFromName(string orgUnitName);

        /// <summary>
        /// Returns the computer's default org unit without needing a name.
        /// </summary>
        OrgUnit GetComputerDefaultOrgUnit();
    }
}
