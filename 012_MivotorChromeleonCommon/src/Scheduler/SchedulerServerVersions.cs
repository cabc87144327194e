namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Versioning information of the scheduler server.<br/>
    /// </summary>
    public class SchedulerServerVersions
    {
        public static readonly System.Version IndependentFromAssemblyVersion = new System.Version(10, 0, 0, 0);

        /// <summary>In this version the CM6 UserMode data source is used.
        /// </summary>
        public static readonly System.Version Cm6UserModeDataSourceCheckVersion = new System.Version(10, 0, 0, 1);

        /// <summary>In this version the enhanced security mode is used.
        /// </summary>
        public static readonly System.Version EnhancedSecurityLevelVersion = new System.Version(10, 0, 0, 2);

        /// <summary>
        /// Points at the newest feature version, so adding a version means updating this reference
        /// as well.
        /// </summary>
        public static readonly System.Version CurrentVersion = EnhancedSecurityLevelVersion;
    }
}
