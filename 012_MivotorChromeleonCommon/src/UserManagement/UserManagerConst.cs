namespace Mivotor.Chromeleon.Common.UserManagement
{
    using System;
    using System.Configuration;

    /// <summary>
    /// Provides common constants of the User Management module.
    /// </summary>
    /// <remarks>
    /// Only constants are allowed in this class.
    /// </remarks> <exclude />
    public static class UserManagerConst
    {
        /// <summary>
        /// The user management configuration section of the application configuration file.
        /// </summary>
        public const string CONFIGSECTION_USER_MANAGEMENT = "UserManagement";

        /// <summary>
        /// The recent user name config value.
        /// </summary>
        public const string CONFIGVALUE_RECENT_USER_NAME = "RecentUserName";

        /// <summary>
        /// The recent user role config value.
        /// </summary>
        public const string CONFIGVALUE_RECENT_USER_ROLE = "RecentUserRole";

        /// <summary>
        /// The recent comments config value.
        /// </summary>
        public const string CONFIGVALUE_RECENT_COMMENTS = "RecentUserComments";

        /// <summary>
        /// The service namespace to talk to CMUser.
        /// Use this only when the client/service handling contains no parameters, e.g. CMUser.
        /// </summary>
        public const string CMUSER_SERVICE_NAMESPACE = "Chromeleon/UserManagement/";

        /// <summary>
        /// The service namespace to talk to CMUser V2.
        /// Use this only when the client/service handling contains no parameters, e.g. CMUser.
        /// </summary>
        public const string CMUSER_SERVICE_NAMESPACE_V2 = "Chromeleon/UserManagement/V2/";

        /// <summary>
        /// Service Port of CMUser.
        /// </summary>
        public const int CMUSER_PORT = 1325;

        /// <summary>
        /// The name of the mutex of the CmUser service host.
        /// </summary>
        public const string MUTEX_NAME_CMUSER_SERVICE_HOST = "Mivotor.Chromeleon.UserManager.Service.CmUserServiceHost";

        /// <summary>
        /// The number of days used to calculate the NextFailedPasswordResetTime for failed logon handling.
        /// </summary>
        public const int NFP_DURATION_DAYS_LOGON = 30;

        /// <summary>
        /// The number of seconds after which a user may try again to reset his password in case of the previous attempt failed.
        /// </summary>
        public const int NFP_RETRY_DELAY_SECONDS = 60;

        /// <summary>
        /// The name of the Full Access Role.
        /// </summary>
        /// <remarks>
        /// A hard coded String because we cannot access the database.
        /// </remarks>
        public const string ROLE_NAME_FULL_ACCESS = "Full Access";

        /// <summary>
        /// The maximum number of records the Server is buffering for audit trail reporting purposes.
        /// </summary>
        public const int ADMIN_AUDIT_TRAIL_RECORD_LIMIT = 10000;

        /// <summary>
        /// Maximum time in seconds a read request can be outdated - two hours.
        /// </summary>
        public const int ADMIN_AUDIT_TRAIL_BUFFER_OUTDATE_SECONDS = 60 * 60 * 2;

        /// <summary>
        /// The maximum number of passwords behind the current one the Server stores to find identical passwords.
        /// Passwords identical with one of the historic ones were refused when changing.
        /// Set to the maximum value of NumPasswordsRemembered of the Password Settings dialog to be consistent.
        /// </summary>
        public const int MAX_PASSWORD_HISTORY_LENGTH = 20;

        /// <summary>
        /// The cached upper case value of the LocalUserManagerForceIPv4 application setting.
        /// </summary>
        private static string m_AppSetting_LocalUserManagerForceIPv4;

        /// <summary>
        /// The fallback user account Id of the Instrument Server.
        /// </summary>
        /// <remarks>
        /// Must be the same as the user id of the system connector of GoldStandard.
        /// </remarks>
        private static Guid m_UserIdInstrumentServer = new Guid("ED2D738E-19AF-4344-B002-DE5BF937A90D");

        /// <summary>
        /// The fallback user account Id of the Scheduler.
        /// </summary>
        /// <remarks>
        /// Must be the same as the user id on loading of GoldStandard.
        /// </remarks>
        private static Guid m_UserIdScheduler = new Guid("ED2D738F-19AF-4344-B002-DE5BF937A90D");

        /// <summary>
        /// The fallback user account Id of the Instrument Qualification Service.
        /// </summary>
        private static Guid m_UserIdQualification = new Guid("ED2D738D-19AF-4344-B002-DE5BF937A90D");

        /// <summary>
        /// The Id of the predefined Full Access role.
        /// </summary>
        private static Guid m_RoleIdFullAccess = new Guid("ED2D7390-19AF-4344-B002-DE5BF937A90D");

        /// <summary>
        /// The Id of the predefined Common organizational unit.
        /// </summary>
        private static Guid m_CommonOrgUnitId = Guid.Empty;

        #region service address settings

        /// <summary>
        /// This local CmUserService address prefix ( used when LocalUserManagerForceIPv4 is not configured )
        /// </summary>
        public static string CMUSER_LOCAL_ADDRESS_PREFIX
        {
            // The setting is read once and cached upper-cased, so "yes", "Yes" and "YES" all
            // match; a change to the config file after the first read has no effect until the
            // process restarts.
            get
            {
                try
                {
                    // get the value from config file only for the first time and then cache it
                    if (m_AppSetting_LocalUserManagerForceIPv4 == null)
                    {
                        // A missing key becomes an empty string, which is cached like any other
                        // value and so counts as "not forced" without reading the config again.
                        string value = ConfigurationManager.AppSettings["LocalUserManagerForceIPv4"] ?? string.Empty;
                        value = value.ToUpperInvariant();
                        // final assignment for thread-safety
                        m_AppSetting_LocalUserManagerForceIPv4 = value;
                    }
                    // Only "Y", "YES" and "1" force IPv4; any other value, including "TRUE", falls
                    // through to localhost.
                    var forceIPV4 = (m_AppSetting_LocalUserManagerForceIPv4 == "Y" ||
                        m_AppSetting_LocalUserManagerForceIPv4 == "YES" || m_AppSetting_LocalUserManagerForceIPv4 == "1");
                    if (forceIPV4)
                    {
                        // Bit of a hack, but we can't resolve localhost in some scenarios, resulting in unreliable behaviour, e.g. 
                        // Auditing, Automation Interface, Unity lookup resolution, etc.
                        return "net.tcp://127.0.0.1" + ":" + CMUSER_PORT + "/";
                    }
                }
                catch (Exception)
                {
                    // If reading the configuration throws, "N" is cached so the failing read is
                    // not repeated and localhost is used from then on.
                    m_AppSetting_LocalUserManagerForceIPv4 = "N";
                }
                return "net.tcp://localhost" + ":" + CMUSER_PORT + "/";
            }
        }

        /// <summary>
        /// This local CmUserService address
        /// </summary>
        public static string CMUSER_LOCAL_ADDRESS
        {
            get
            {
                return CMUSER_LOCAL_ADDRESS_PREFIX + CMUSER_SERVICE_NAMESPACE;
            }
        }

        /// <summary>
        /// This local CmUserService v2 address
        /// </summary>
        public static string CMUSER_LOCAL_ADDRESS_V2
        {
            get
            {
                return CMUSER_LOCAL_ADDRESS_PREFIX + CMUSER_SERVICE_NAMESPACE_V2;
            }
        }

        /// <summary>
        /// Build the network address of the service with the actual computer name
        /// </summary>
        /// <param name="computerName"> the actual computer name</param>
        /// <returns> the service address</returns>
        public static string BuildRemoteAddress(string computerName)
        {
            // A null or empty computer name yields the local address, which honours the IPv4
            // setting; a given name is used as-is, with no check that it is a valid host.
            return string.IsNullOrEmpty(computerName) ? CMUSER_LOCAL_ADDRESS : "net.tcp://" + computerName + ":" + CMUSER_PORT + "/" + CMUSER_SERVICE_NAMESPACE;
        }

        /// <summary>
        /// Build the network address for v2 of the service with the actual computer name
        /// </summary>
        /// <param name="computerName"> the actual computer name</param>
        /// <returns> the service address</returns>
        public static string BuildRemoteAddressV2(string computerName)
        {
            // Same rule as BuildRemoteAddress, but ending in "Chromeleon/UserManagement/V2/".
            return string.IsNullOrEmpty(computerName) ? CMUSER_LOCAL_ADDRESS_V2 : "net.tcp://" + computerName + ":" + CMUSER_PORT + "/" + CMUSER_SERVICE_NAMESPACE_V2;
        }

        /// <summary>
        /// The system host name of the local computer.
        /// </summary>
        public static string LocalHostName
        {
            get { return Mivotor.Common.Utilities.UriHelper.LocalHostName; }
        }

        private static bool IsLocalHostName(string address)
        {
            return Mivotor.Common.Utilities.UriHelper.IsHostLocal(address);
        }

        /// <summary>
        /// get the host name from service address
        /// </summary>
        /// <param name="address"> the service address</param>
        /// <returns>the host name</returns>
        public static string GetHostNameFromAddress(string address)
        {
            // An empty address means the local service, so the local host name is returned without
            // any DNS lookup.
            if (String.IsNullOrEmpty(address))
            {
                return LocalHostName;
            }

            // try to get host name from the format of "net.tcp://<host>:1325/Chromeleon/UserManagement/"
            try
            {
                // This needs a DNS lookup, so it can block on network resolution; any failure is
                // swallowed and leads to a null result.
                System.Net.IPHostEntry ip = System.Net.Dns.GetHostEntry(Mivotor.Common.Utilities.UriHelper.GetDnsSafeHostName(address));
                if (ip != null)
                {
                    return ip.HostName;
                }
            }
            catch
            {
            }

            //if no match, there could be an error
            return null;
        }

        /// <summary>
        /// Check the service address to see if it is processed locally
        /// </summary>
        /// <param name="address"> the service address</param>
        /// <returns>true-the service address is set to local developer machine</returns>
        public static bool IsLocalHostAddress(string address)
        {
            // A failed lookup gives a null host name, which is passed on to IsLocalHostName
            // unchanged.
            string hostname = GetHostNameFromAddress(address);
            return IsLocalHostName(hostname);
        }

        #endregion service address settings

        #region Pre-existing CapsUser entries and ids

        /// <summary>
        /// The fallback user account Id of the Instrument Server.
        /// </summary>
        public static Guid USER_ID_INSTRUMENT_SERVER
        {
            get { return m_UserIdInstrumentServer; }
        }

        /// <summary>
        /// The fallback user account Id of the Scheduler (GoldMine).
        /// </summary>
        public static Guid USER_ID_SCHEDULER
        {
            get { return m_UserIdScheduler; }
        }

        /// <summary>
        /// The fallback user account Id of the Instrument Qualification Service.
        /// </summary>
        public static Guid USER_ID_QUALIFICATION
        {
            get { return m_UserIdQualification; }
        }

        /// <summary>
        /// The organizational unit Id of the fallback common organizational unit (project).
        /// </summary>
        public static Guid COMMON_ORG_UNIT_ID
        {
            get { return m_CommonOrgUnitId; }
        }

        /// <summary>
        /// The role Id of the fallback Full Access role.
        /// </summary>
        public static Guid ROLE_ID_FULL_ACCESS
        {
            get { return m_RoleIdFullAccess; }
        }

        /// <summary>
        /// The name of the CmAdmin User (all lower case).
        /// </summary>
        public static string USER_NAME_CMADMIN
        {
            // Callers compare against this lower-case form, so user names should be lower-cased
            // before comparing.
            get { return "cmadmin"; }
        }

        /// <summary>
        /// The full name of the CmAdmin User.
        /// </summary>
        public static string USER_FULL_NAME_CMADMIN
        {
            get { return "Chromeleon Administrator"; }
        }

        /// <summary>
        /// The job title of the CmAdmin User.
        /// </summary>
        public static string USER_JOB_TITLE_CMADMIN
        {
            get { return USER_FULL_NAME_CMADMIN; }
        }

        /// <summary>
        /// The default password of the CmAdmin User.
        /// </summary>
        public static string USER_PASSWORD_CMADMIN
        {
            get { return "admin"; }
        }

        #endregion
    }
}
