using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Represents reporting policies supported in conjunction with Chromeleon security layer.
    /// </summary>
    [CmDataContract]
    public class ReportingPolicies
    {
        /// <summary>
        /// Controls whether an Un-Authenticated water mark should be printed in any places where 
        /// the reported data was merely loaded but the data has not been authenticated. 
        /// </summary>
        [CmDataMember(MemberName = "PrintWithWaterMark")]
        private bool m_PrintWithWaterMark;
        /// <summary>
        /// Controls whether locking injections is enabled.
        /// </summary>
        [CmDataMember(MemberName = "EnableLockInjections")]
        private bool m_EnableLockInjections;

        /// <summary>
        /// Get or sets whether an Un-Authenticated water mark should be printed in any places where 
        /// the reported data was merely loaded but the data has not been authenticated. 
        /// </summary>
        public bool PrintWithWaterMark
        {
            get { return m_PrintWithWaterMark; }
            set { m_PrintWithWaterMark = value; }
        }

        /// <summary>
        /// Get or sets Whether locking injections is enabled.
        /// </summary>
        public bool EnableLockInjections
        {
            get { return m_EnableLockInjections; }
            set { m_EnableLockInjections = value; }
        }

        /// <summary>
        /// Gets or sets the user report templates location.
        /// </summary>
        [CmDataMember(MemberName = "UserReportTemplatesLocation", IsRequired = false)]
        private Uri m_UserReportTemplatesLocation;

        /// <summary>
        /// Gets or sets user report tables location.
        /// </summary>
        [CmDataMember(MemberName = "UserReportTablesLocation", IsRequired = false)]
        private Uri m_UserReportTablesLocation;

        /// <summary>
        /// Gets or sets user plots location.
        /// </summary>
        [CmDataMember(MemberName = "UserPlotsLocation", IsRequired = false)]
        private Uri m_UserPlotsLocation;

        /// <summary>
        /// Gets or sets user result charts location
        /// </summary>
        [CmDataMember(MemberName = "UserResultChartsLocation", IsRequired = false)]
        private Uri m_UserResultChartsLocation;

        /// <summary>
        /// Gets or sets user report templates location. If specified, a single common location is used for all instancese of Client and Administrator tools 
        /// for logins that are done no organizational units. Otherwise, it will default to %AllUsersLocalAppData%\UserReports if it exists, otherwise it will be missing.
        /// </summary>
        public Uri UserReportTemplatesLocation
        {
            get { return m_UserReportTemplatesLocation; }
            set { m_UserReportTemplatesLocation = value; }
        }

        /// <summary>
        /// Gets or sets user report tables location. If specified, a single common location is used for all instancese of Client and Administrator tools 
        /// for logins that are done no organizational units. Otherwise, it will default to %AllUsersLocalAppData%\UserTables if it exists, otherwise it will be missing.
        /// </summary>
        public Uri UserReportTablesLocation
        {
            get { return m_UserReportTablesLocation; }
            set { m_UserReportTablesLocation = value; }
        }

        /// <summary>
        /// Gets or sets user plots location. If specified, a single common location is used for all instancese of Client and Administrator tools 
        /// for logins that are done no organizational units. Otherwise, it will default to %AllUsersLocalAppData%\UserPlots if it exists, otherwise it will be missing.
        /// </summary>
        public Uri UserPlotsLocation
        {
            get { return m_UserPlotsLocation; }
            set { m_UserPlotsLocation = value; }
        }

        /// <summary>
        /// Gets or sets user result charts location. If specified, a single common location is used for all instancese of Client and Administrator tools 
        /// for logins that are done no organizational units. Otherwise, it will default to %AllUsersLocalAppData%\UserResultCharts if it exists, otherwise it will be missing.
        /// </summary>
        public Uri UserResultChartsLocation
        {
            get { return m_UserResultChartsLocation; }
            set { m_UserResultChartsLocation = value; }
        }

        /// <summary>
        /// Constructs a new ReportingPolicies instance with default values.
        /// </summary>
        public ReportingPolicies()
        {
            // Both flags default to true, and the copy and set constructors start from these
            // values when their argument is null.
            m_PrintWithWaterMark = true;
            m_EnableLockInjections = true;
        }

        /// <summary>
        /// Constructs a new ReportingPolicies instance based on another ReportingPolicies instance.
        /// </summary>
        /// <param name="other"> A ReportingPolicies instance to copy the settings from. </param>
        public ReportingPolicies(ReportingPolicies other)
            : this()
        {
            if (other == null)
            {
                return;
            }
            m_PrintWithWaterMark = other.m_PrintWithWaterMark;
            m_EnableLockInjections = other.m_EnableLockInjections;
            // Uri references are shared with the other instance rather than cloned; Uri has no
            // public setters.
            m_UserReportTemplatesLocation = other.m_UserReportTemplatesLocation;
            m_UserReportTablesLocation = other.m_UserReportTablesLocation;
            m_UserPlotsLocation = other.m_UserPlotsLocation;
            m_UserResultChartsLocation = other.m_UserResultChartsLocation;
        }

        /// <summary>
        /// Constructs a new ReportingPolicies instance based on a set of policies.
        /// </summary>
        /// <param name="policies"> A policies set to take the settings from. </param>
        public ReportingPolicies(PoliciesSet policies)
            : this()
        {
            if (policies == null)
            {
                return;
            }
            // Each value comes from the set's own getters, so defaults for missing records are
            // those of GlobalPolicies, not of this class.
            GlobalPolicies gpolicies = new GlobalPolicies(policies);

            m_PrintWithWaterMark = gpolicies.PrintWithWaterMark;
            m_EnableLockInjections = gpolicies.EnableLockInjections;
            m_UserReportTemplatesLocation = gpolicies.UserReportTemplatesLocation;
            m_UserReportTablesLocation = gpolicies.UserReportTablesLocation;
            m_UserPlotsLocation = gpolicies.UserPlotsLocation;
            m_UserResultChartsLocation = gpolicies.UserResultChartsLocation;
        }

        /// <summary>
        /// Serializes this instance into a PoliciesSet.
        /// </summary>
        public PoliciesSet ToPoliciesSet()
        {
            // A fresh set is built each call; null locations are passed through to GlobalPolicies
            // as they are.
            return new GlobalPolicies
            {
                PrintWithWaterMark = m_PrintWithWaterMark,
                EnableLockInjections = m_EnableLockInjections,

                UserReportTemplatesLocation = m_UserReportTemplatesLocation,
                UserReportTablesLocation = m_UserReportTablesLocation,
                UserPlotsLocation = m_UserPlotsLocation,
                UserResultChartsLocation = m_UserResultChartsLocation,
            }.PoliciesSet;
        }
    }
}
