/*
 * Holds the process-wide logon state of a user management client: who is logged on, whether
 * server-controlled user mode is on, and cached roles, access groups, users, organizational units,
 * policies, profiles and privileged actions. Each logon method (interactive, silent LDAP,
 * operating system, service mode, scheduler, instrument controller, qualification, unit test)
 * builds a LogonUserData and stores it globally, for the calling thread only, or as an overlay.
 * The LogonUserData property resolves those three in that order of precedence. Privilege, access,
 * license and profile queries read that resolved logon together with static caches that fill on
 * first use and that ResetLogonData empties on every logoff. All server traffic goes through a
 * CmUserAccess wrapper created lazily, and policies and privileged actions are merged from the
 * common organizational unit and the active one.
 */
namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography;
    using System.ServiceModel;
    using System.Text;

    using Mivotor.Chromeleon.Common.Notifications;
    using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
    using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
    using Mivotor.Chromeleon.Common.UserManagement.Commands;
    using Mivotor.Chromeleon.Common.UserManagement.Core;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
    using Mivotor.Chromeleon.Common.UserManagement.Service;

    using log4net;

    //////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// This is the replacement for the CmPrivilegesBasis. The public interface should support those portions of CmPrivilegesBasis
    /// which are used by Chromeleon clients. The special logon modes are fully supported.
    /// </summary>
    public static class LogonData
    {
        #region Logon type

        /// <summary>
        /// Tracks how IsUserModeEnabled answers. NotInitialized makes the next read of
        /// IsUserModeEnabled load the flag from the global policies. SpecialLogonMode is set by the
        /// operating system and unit test logons; IsUserModeEnabled reports false for it,
        /// RefreshUserModeConfiguration leaves it alone, and ResetLogonData turns it back into
        /// NotInitialized.
        /// </summary>
        private enum UserMode
        {
            NotInitialized,
            Enabled,
            Disabled,
            SpecialLogonMode
        }

        #endregion Logon type

        #region Private members

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(LogonData));

        /// <summary>
        /// Starts as a general client and changes only through the ApplicationType setter.
        /// </summary>
        private static UserManagementApplicationType m_ApplicationType = UserManagementApplicationType.GeneralClient;
        /// <summary>
        /// Null or empty means the ApplicationName getter falls back to the application domain's
        /// friendly name; DoLogon overwrites it with its application argument.
        /// </summary>
        private static string m_ApplicationName = null;
        /// <summary>
        /// Null or empty makes ShortApplicationName fall back to ApplicationName.
        /// </summary>
        private static string m_ShortApplicationName = null;
        /// <summary>
        /// Null or empty makes ApplicationVersion fall back to the product version string.
        /// </summary>
        private static string m_ApplicationVersion = null;

        /// <summary>
        /// Created and started on first read of the CmUserAccess property, or replaced without
        /// starting by InstallCustomUserManagementModule.
        /// </summary>
        private static CmUserAccess m_CmUserAccess = null;

        /// <summary>
        /// Created on first use by the MD5 property; its only consumer here is
        /// CreateDefaultUserData, which hashes the Windows account SID into a user id.
        /// </summary>
        private static MD5 m_MD5 = null;

        private static MD5 MD5
        {
            get
            {
                if (m_MD5 == null)
                {
                    m_MD5 = new MD5CryptoServiceProvider();
                }
                return m_MD5;
            }
        }

        /// <summary>
        /// Current user-mode state; it is written by RefreshUserModeConfiguration, the special
        /// logons, SetUnitTestUserMode and ResetLogonData, and read through IsUserModeEnabled.
        /// </summary>
        private static UserMode m_UserMode = UserMode.NotInitialized;
        /// <summary>
        /// Organizational units by id. It stays null until DoLogon or a lookup calls
        /// RefreshOrgUnits; once built it always holds the common unit, plus the computer default
        /// unit if that one has been resolved.
        /// </summary>
        private static Dictionary<Guid, OrgUnit> m_OrgUnits = null;
        /// <summary>
        /// Server description that DoLogon sets and the UserServerInfo getter fetches when missing;
        /// ResetLogonData does not clear it, so it survives logoff.
        /// </summary>
        private static UserServerInfo m_UserServerInfo = null;

        /// <summary>
        /// ThreadStatic gives every thread its own copy, so a value set on one thread is invisible
        /// to all others and starts as null on new threads.
        /// </summary>
        [ThreadStatic]
        private static LogonUserData m_ThreadLocalLogonUserData = null;
        /// <summary>
        /// Logon that takes precedence over the global one but not over a thread-local one;
        /// qualification logon uses it so the global logon stays in place underneath.
        /// </summary>
        private static LogonUserData m_GlobalLogonUserDataOverlay;
        private static LogonUserData m_GlobalLogonUserData;
        /// <summary>
        /// Result of the last successful DoLogon or silent LDAP logon; ResetLogonData sets it to
        /// null.
        /// </summary>
        private static LogonResult m_LogonResult;

        /// <summary>
        /// Shared empty lists handed out whenever user mode is off. Every caller receives the same
        /// instances, so anything added to them would appear everywhere.
        /// </summary>
        private static List<AccessGroup> m_NoAccessGroups = new List<AccessGroup>();
        private static List<Role> m_NoRoles = new List<Role>();
        /// <summary>
        /// Role and access group catalogs used while nobody is logged on, and as a second lookup
        /// source in FindRole; LoadRolesAndAccessGroupsIfRequired and both RefreshLogonData
        /// overloads fill them.
        /// </summary>
        private static List<AccessGroup> m_AllAccessGroups = null;
        private static List<Role> m_AllRoles = null;
        /// <summary>
        /// User list cache built by UserList; ResetLogonData, ClearUserList and both
        /// RefreshLogonData overloads set it to null so the next read rebuilds it.
        /// </summary>
        private static List<UserData> m_AllUsers = null;

        /// <summary>
        /// Full user records by user id, filled only by FindFullUserData(string); ResetLogonData
        /// and RefreshLogonData(LogonUserData) discard it.
        /// </summary>
        private static Dictionary<Guid, FullUserData> m_FullUserDataCache = null;

        /// <summary>
        /// Lock taken by ClearUserList, UpdateUser and DoInstrumentControllerLogon only; every
        /// other member reads and writes the static fields without it.
        /// </summary>
        private static object m_SyncObject = new object();

        /// <summary>
        /// Set only by DoServiceModeLogon and cleared by ResetLogonData; while set,
        /// HasPrivilegeImpl grants every privilege and the profile methods do nothing.
        /// </summary>
        private static bool m_IsServiceModeLogon = false;

        /// <summary>
        /// Set by the unit test logons. While set, policies come from local defaults, profiles
        /// start empty, and the password notification methods skip the server.
        /// </summary>
        private static bool m_IsUnitTest = false;
        /// <summary>
        /// Profiles by profile id, created on first use; entries are loaded once and kept until
        /// removed by logoff or one of the refresh methods.
        /// </summary>
        private static Dictionary<UserProfileId, UserProfile> m_UserProfiles = null;

        /// <summary>
        /// When not null, RequestedLicenses returns it regardless of logon state or roles;
        /// FreezeLicenseRequest and UnfreezeLicenseRequest manage it.
        /// </summary>
        private static LicenseManagement.LicenseFlagAssignments m_FrozenLicenseRequest = null;

        /// <summary>
        /// Organizational unit name passed to InitComputerDefaultOrgUnit; m_ComputerDefaultOrgUnit
        /// holds what that name resolved to, or null until it is resolved.
        /// </summary>
        private static string m_ComputerDefaultOrgUnitNameFromDiscovery = null;
        private static OrgUnit m_ComputerDefaultOrgUnit = null;
        private static bool m_InitialisedComputerDefaultOrgUnit;

        /// <summary>
        /// Comment that the next DoLogoff writes to the audit trail when no explicit text is given;
        /// DoLogoff then sets it to null.
        /// </summary>
        private static string m_LogoffComment = null;
        #endregion Private members

        #region Private methods

        /// <summary>
        /// Creates the access wrapper and calls StartUp on first read, so the first
        /// server-dependent call in the process pays the connection cost.
        /// </summary>
        internal static CmUserAccess CmUserAccess
        {
            get
            {
                if (m_CmUserAccess == null)
                {
                    m_CmUserAccess = new CmUserAccess();
                    m_CmUserAccess.StartUp();
                }
                return m_CmUserAccess;
            }
        }

        /// <summary>
        /// Every server request in this class goes through here, so reading it starts the
        /// connection if it is not yet running.
        /// </summary>
        private static ICmUserModule ServiceConnection => CmUserAccess.ServiceClient;

        /// <summary>
        /// Privileges of whichever logon LogonUserData resolves to; throws NotLoggedOnException
        /// when none exists.
        /// </summary>
        private static IDictionary<string, int> EffectivePrivileges
        {
            get
            {
                LogonUserData userLogonData = LogonUserData;
                if (userLogonData == null)
                {
                    throw new NotLoggedOnException();
                }
                return userLogonData.EffectivePrivileges;
            }
        }

        /// <summary>
        /// Builds a user record for the current Windows account. The SID string is encoded as UTF-8
        /// and hashed with MD5, giving exactly the 16 bytes Guid(byte[]) needs, so the same Windows
        /// account maps to the same user id every time. Roles and access groups are left null.
        /// </summary>
        private static FullUserData CreateDefaultUserData()
        {
            var res = new FullUserData();
            res.Name = Environment.UserName;
            res.FullName = Environment.UserDomainName + "\\" + Environment.UserName;
            res.Roles = null;
            res.AccessGroups = null;
            var windowsIdentity = System.Security.Principal.WindowsIdentity.GetCurrent();
            var sUserSid = windowsIdentity.User.ToString();
            var asciiSid = Encoding.UTF8.GetBytes(sUserSid);
            var md5Hash = MD5.ComputeHash(asciiSid);
            res.Id = new Guid(md5Hash);
            return res;
        }

        /// <summary>
        /// Fills the cached role and access group catalogs only when nobody is logged on (a logon
        /// carries its own lists) and at least one catalog is missing. With user mode off, the
        /// shared empty lists are stored instead of calling the server.
        /// </summary>
        private static void LoadRolesAndAccessGroupsIfRequired()
        {
            if (LogonUserData != null)
            {
                return;
            }
            if (m_AllAccessGroups != null && m_AllRoles != null)
            {
                return;
            }
            if (IsUserModeEnabled)
            {
                var command = new GetCmUserDataCommand();
                // Only the catalogs that are still missing are requested, to keep the reply small.
                command.WantRoles = m_AllRoles == null;
                command.WantAccessGroups = m_AllAccessGroups == null;
                var result = ServiceConnection.GetCmUserData(command);
                if (command.WantRoles)
                {
                    m_AllRoles = new List<Role>(result.Roles);
                    m_AllAccessGroups = new List<AccessGroup>(result.AccessGroups);
                }
            }
            else
            {
                m_AllRoles = m_NoRoles;
                m_AllAccessGroups = m_NoAccessGroups;
            }
        }

        /// <summary>
        /// A null list stays null, which the privilege and access checks read as "no list", meaning
        /// full access.
        /// </summary>
        private static string ConvertACL(IEnumerable<IAccessControlEntry> acl)
        {
            if (acl == null)
            {
                return null;
            }
            return AccessControlHelper.AclToString(acl);
        }

        /// <summary>
        /// Null or empty text yields null rather than an empty list; the string-based checks
        /// therefore treat an empty ACL string as unrestricted.
        /// </summary>
        internal static IEnumerable<IAccessControlEntry> ConvertACL(string acl)
        {
            if (string.IsNullOrEmpty(acl))
            {
                return null;
            }
            return AccessControlHelper.StringToAcl(acl);
        }

        #endregion Private methods

        #region LogonUserData

        /// <summary>
        /// Raised only by the GlobalLogonUserData setter. Direct writes to m_GlobalLogonUserData,
        /// as in ResetLogonData and DoRefreshUser, do not raise it.
        /// </summary>
        private static event EventHandler m_GlobalLoggedOnUserChanged;

        /// <summary>
        /// Occurs when any changes to the currently logged on user occurred.
        /// </summary>
        public static event EventHandler GlobalLoggedOnUserChanged
        {
            add { m_GlobalLoggedOnUserChanged += value; }
            remove { m_GlobalLoggedOnUserChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the thread local log on user data.
        /// </summary>
        /// <value>
        /// The thread local log on user data..
        /// </value>
        public static LogonUserData ThreadLocalLogonUserData
        {
            get
            {
                return m_ThreadLocalLogonUserData;
            }
            set
            {
                m_ThreadLocalLogonUserData = value;
            }
        }

        /// <summary>
        /// Gets or sets the thread local log on user data as string.
        /// </summary>
        /// <value>
        /// The thread local log on user data as string.
        /// </value>
        public static string ThreadLocalLogonUserDataAsString
        {
            // Round-trips the calling thread's logon through CreateSerializedString and the
            // LogonUserData(string) constructor; null on either side means no thread-local logon.
            get
            {
                if (m_ThreadLocalLogonUserData == null)
                {
                    return null;
                }
                return m_ThreadLocalLogonUserData.CreateSerializedString();
            }
            set
            {
                if (value == null)
                {
                    m_ThreadLocalLogonUserData = null;
                }
                else
                {
                    m_ThreadLocalLogonUserData = new LogonUserData(value);
                }
            }
        }

        /// <summary>
        /// The setter compares by reference, so assigning the same object again raises no event;
        /// the event is sent with a null sender and empty arguments.
        /// </summary>
        public static LogonUserData GlobalLogonUserData
        {
            get
            {
                return m_GlobalLogonUserData;
            }
            set
            {
                if (m_GlobalLogonUserData == value)
                {
                    return;
                }
                m_GlobalLogonUserData = value;
                if (m_GlobalLoggedOnUserChanged != null)
                {
                    m_GlobalLoggedOnUserChanged(null, EventArgs.Empty);
                }
            }
        }

        public static LogonUserData GlobalLogonUserDataOverlay
        {
            get
            {
                return m_GlobalLogonUserDataOverlay;
            }
            set
            {
                m_GlobalLogonUserDataOverlay = value;
            }
        }

        /// <summary>
        /// Resolves the effective logon: the calling thread's own logon first, then the overlay,
        /// then the global logon. For example, during a qualification logon on a thread without its
        /// own logon, this returns the qualification user even though GlobalLogonUserData still
        /// holds the real user.
        /// </summary>
        public static LogonUserData LogonUserData
        {
            get
            {
                if (ThreadLocalLogonUserData != null)
                {
                    return ThreadLocalLogonUserData;
                }
                if (GlobalLogonUserDataOverlay != null)
                {
                    return GlobalLogonUserDataOverlay;
                }
                return m_GlobalLogonUserData;
            }
        }

        /// <summary>
        /// Returns true if a user logon (provided by a logon client) has succeeded already.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if logged on; otherwise, <c>false</c>.
        /// </value>
        public static bool IsLoggedOn
        {
            // True when any of the three logon slots is filled, including the thread-local one of
            // the calling thread only.
            get { return (LogonUserData != null); }
        }

        /// <summary>
        /// Returns true if this application uses the service mode logon.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this application uses the service mode logon; otherwise, <c>false</c>.
        /// </value>
        public static bool IsServiceModeLogon
        {
            get { return m_IsServiceModeLogon; }
        }

        #endregion LogonUserData

        /// <summary>
        /// This is the logon information retrieved from CM UserManagement during LDAP or local logon.
        /// </summary>
        public static LogonResult LogonResult
        {
            get { return m_LogonResult; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user mgt. controlled logon is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the user management server controlled logon is enabled; otherwise, <c>false</c>.
        /// </value>
        public static bool IsUserModeEnabled
        {
            // On first use this loads the user-mode flag from the common unit's global policies,
            // which may call the server. SpecialLogonMode reports false, so operating system and
            // unit test logons behave as if user management were off.
            get
            {
                if (m_UserMode == UserMode.NotInitialized)
                {
                    RefreshUserModeConfiguration();
                }
                switch (m_UserMode)
                {
                    case UserMode.Disabled:
                        return false;

                    case UserMode.Enabled:
                        return true;

                    case UserMode.SpecialLogonMode:
                        return false;

                    default:
                        throw new InvalidOperationException("Not supported user mode: " + m_UserMode);
                }
            }
            // The mode can no longer be set here; any assignment throws.
            set
            {
                throw new NotSupportedException("This will not be supported anymore, user mode is en-/disabled in the global policies.");
            }
        }

        /// <summary>
        /// Returns the user of the effective logon, so different threads may see different users;
        /// throws NotLoggedOnException when none.
        /// </summary>
        public static FullUserData LoggedOnUser
        {
            get
            {
                LogonUserData userLogonData = LogonUserData;
                if (userLogonData == null)
                {
                    throw new NotLoggedOnException();
                }
                return userLogonData.User;
            }
        }

        /// <summary>
        /// Reads only the global slot, ignoring thread-local and overlay logons; throws
        /// NotLoggedOnException when it is empty.
        /// </summary>
        public static FullUserData GlobalLoggedOnUser
        {
            get
            {
                LogonUserData userLogonData = GlobalLogonUserData;
                if (userLogonData == null)
                {
                    throw new NotLoggedOnException();
                }
                return userLogonData.User;
            }
        }

        /// <summary>
        /// Never throws: a missing logon or a missing user both give null.
        /// </summary>
        public static string LoggedOnUserName
        {
            get
            {
                LogonUserData userLogonData = LogonUserData;
                if (userLogonData == null)
                {
                    return null;
                }
                if (userLogonData.User == null)
                {
                    return null;
                }
                return userLogonData.User.Name;
            }
        }

        /// <summary>
        /// An explicitly set name wins; null or empty falls back to the application domain's
        /// friendly name.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                String appName = m_ApplicationName;
                if (!String.IsNullOrEmpty(appName))
                {
                    return appName;
                }
                return AppDomain.CurrentDomain.FriendlyName;
            }
            set
            {
                m_ApplicationName = value;
            }
        }

        /// <summary>
        /// Gets or sets the application name. This name will be logged in the user management server to record applications
        /// in use.
        /// The default application name is AppDomain.CurrentDomain.FriendlyName.
        /// </summary>
        /// <value>
        /// The name of the application.
        /// </value>
        public static string ShortApplicationName
        {
            // Falls back through ApplicationName, so with neither name set the result is the
            // application domain's friendly name.
            get
            {
                if (!String.IsNullOrEmpty(m_ShortApplicationName))
                {
                    return m_ShortApplicationName;
                }
                return ApplicationName;
            }
            set
            {
                m_ShortApplicationName = value;
            }
        }

        /// <summary>
        /// Gets or sets the application version. This version will be logged in the user management server to record applications
        /// in use.
        /// </summary>
        /// <value>
        /// The version of the application.
        /// </value>
        public static string ApplicationVersion
        {
            get
            {
                if (!String.IsNullOrEmpty(m_ApplicationVersion))
                {
                    return m_ApplicationVersion;
                }
                return Brimerel.Chromeleon.ProductInfo.VersionString;
            }
            set
            {
                m_ApplicationVersion = value;
            }
        }

        /// <summary>
        /// Plain stored value, defaulting to a general client.
        /// </summary>
        public static UserManagementApplicationType ApplicationType
        {
            get
            {
                return m_ApplicationType;
            }
            set
            {
                m_ApplicationType = value;
            }
        }

        /// <summary>
        /// Three sources in order: an empty shared list when user mode is off, the effective
        /// logon's catalog when someone is logged on, otherwise the cached catalog loaded from the
        /// server on demand.
        /// </summary>
        public static IEnumerable<AccessGroup> AllAccessGroups
        {
            get
            {
                if (!IsUserModeEnabled)
                {
                    return m_NoAccessGroups;
                }
                LogonUserData userData = LogonUserData;
                if (userData != null)
                {
                    return userData.AllAccessGroups;
                }
                LoadRolesAndAccessGroupsIfRequired();
                return m_AllAccessGroups;
            }
        }

        /// <summary>
        /// Same three-way source choice as AllAccessGroups, for roles.
        /// </summary>
        public static IEnumerable<Role> AllRoles
        {
            get
            {
                if (!IsUserModeEnabled)
                {
                    return m_NoRoles;
                }
                LogonUserData userData = LogonUserData;
                if (userData != null)
                {
                    return userData.AllRoles;
                }
                LoadRolesAndAccessGroupsIfRequired();
                return m_AllRoles;
            }
        }

        /// <summary>
        /// Built once and then returned from the cache until something sets m_AllUsers to null.
        /// With user mode off it holds only the effective logon's user, or nothing if nobody is
        /// logged on; that result is cached as well.
        /// </summary>
        public static IEnumerable<UserData> UserList
        {
            get
            {
                if (m_AllUsers == null)
                {
                    var result = new List<UserData>();
                    if (!IsUserModeEnabled)
                    {
                        if (LogonUserData != null)
                        {
                            result.Add(LogonUserData.User);
                        }
                    }
                    else
                    {
                        result.AddRange(CmUserAccess.UserListAllOrgUnits);
                    }
                    m_AllUsers = result;
                }
                return m_AllUsers;
            }
        }

        /// <summary>
        /// A frozen request wins even when nobody is logged on. Otherwise a logon is required; with
        /// user mode off the client feature set is returned. With a logon role, only that role's
        /// request is copied; without one, every license id of every user role is set to 1. For
        /// example, roles asking for X, Y and Y, Z give X, Y and Z once each. DataClient is added
        /// in every case except the frozen one.
        /// </summary>
        public static Chromeleon.Common.LicenseManagement.LicenseFlagAssignments RequestedLicenses
        {
            get
            {
                if (m_FrozenLicenseRequest != null)
                {
                    return m_FrozenLicenseRequest;
                }
                if (LogonUserData == null)
                {
                    throw new NotLoggedOnException();
                }
                if (!IsUserModeEnabled)
                {
                    return Chromeleon.Common.LicenseManagement.LicenseFeatures.CreateClientFeaturesLicenseFlagAssignments();
                }
                var res = new LicenseManagement.LicenseFlagAssignments();
                if (LogonUserData.LogonRole != null)
                {
                    res = new LicenseManagement.LicenseFlagAssignments(LogonUserData.LogonRole.LicenseRequest);
                }
                else
                {
                    foreach (var role in LogonUserData.AllUserRoles)
                    {
                        if (role.LicenseRequest != null)
                        {
                            foreach (var licenseId in role.LicenseRequest.LicenseIds)
                            {
                                res[licenseId] = 1;
                            }
                        }
                    }
                }
                // The feature that is required to work with data at all:
                res["DataClient"] = 1;
                return res;
            }
        }

        /// <summary>
        /// The identity type follows user mode: server user type when enabled, Windows user
        /// otherwise; id and name come from the effective logon.
        /// </summary>
        public static Chromeleon.Common.LicenseManagement.LicenseUserIdentification LicenseUserIdentification
        {
            get
            {
                if (LogonUserData == null)
                {
                    throw new NotLoggedOnException();
                }
                Chromeleon.Common.LicenseManagement.LicenseUserIdentificationType type = IsUserModeEnabled ? LicenseManagement.LicenseUserIdentificationType.ChromeleonUser : LicenseManagement.LicenseUserIdentificationType.WindowsUser;
                return new LicenseManagement.LicenseUserIdentification(type, LoggedOnUser.Id, LoggedOnUser.Name);
            }
        }

        #region InstallCustomModule

        /// <summary>
        /// Replaces the server access with the given module and resets all logon state. Null is
        /// accepted only when the file access layer reports the "unittest" type id. Unlike the lazy
        /// CmUserAccess property, StartUp is not called on the new wrapper.
        /// </summary>
        public static void InstallCustomUserManagementModule(ICmUserModule cmUserModule)
        {
            if (Mivotor.Chromeleon.Common.UserManagement.FileAccess.CmUserFileAccess.FileAccessLayer.AccessLayerTypeId != "unittest")
            {
                if (cmUserModule == null)
                {
                    throw new ArgumentNullException(nameof(cmUserModule));
                }
            }
            m_CmUserAccess = new CmUserAccess(cmUserModule);
            ResetLogonData();
        }

        #endregion InstallCustomModule


        /// <summary>
        /// Linear search of UserList by HasName, so the first call may load the full user list from
        /// the server; null or empty names return null without loading.
        /// </summary>
        public static UserData FindUser(string userName)
        {
            if (String.IsNullOrEmpty(userName))
            {
                return null;
            }
            foreach (UserData candidate in LogonData.UserList)
            {
                if (candidate.HasName(userName))
                {
                    return candidate;
                }
            }
            return null;
        }


        /// <summary>
        /// The effective logon's own user is returned without touching UserList, which avoids
        /// loading the user list for the most common lookup.
        /// </summary>
        public static UserData FindUser(Guid id)
        {
            if (LogonUserData != null && LogonUserData.User.Id == id)
            {
                return LogonUserData.User;
            }
            return UserList.FirstOrDefault(user => user.Id == id);
        }

        /// <summary>
        /// Gets a user from the user management server.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns>
        /// The related user user data.
        /// </returns>
        public static UserData GetUser(string userName)
        {
            if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }
            var userData = FindUser(userName);
            if (userData == null)
            {
                throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, (int)UserManagementError.CmUserUnknownOrWrongLogonPassword);
            }
            return userData;
        }

        /// <summary>
        /// Gets a user from the user management server.
        /// </summary>
        /// <param name="id">The id of the user to be found.</param>
        /// <returns>
        /// The related user user data.
        /// </returns>
        public static FullUserData GetFullUserData(Guid id)
        {
            if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }
            FullUserData res = FindFullUserData(id);
            if (res != null)
            {
                return res;
            }
            throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, (int)UserManagementError.CmUserUnknownOrWrongLogonPassword);
        }

        ///<summary>
        /// Finds the full user data of a user by its id.
        /// </summary>
        /// <param name="id">The user id.</param>
        /// <returns>The related user data for this id. If no matching user could be found, null is returned.</returns>
        public static FullUserData FindFullUserData(Guid id)
        {
            if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }
            var ids = new List<Guid>();
            ids.Add(id);
            var result = GetFullUserData(ids);
            foreach (FullUserData user in result)
            {
                if (user.Id == id)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// One server round trip for all requested ids; no caching. Throws for null ids before
        /// checking user mode.
        /// </summary>
        public static IEnumerable<FullUserData> GetFullUserData(IEnumerable<Guid> ids)
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }
            if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }
            var command = new GetCmUserDataCommand();
            command.WantFullUserData = ids;
            var userData = ServiceConnection.GetCmUserData(command);
            return userData.FullUserDataList;
        }

        /// <summary>
        /// Null is ignored; a second record with the same id replaces the first.
        /// </summary>
        private static void AddFullUserDataToCache(FullUserData userData)
        {
            if (userData == null)
            {
                return;
            }
            if (m_FullUserDataCache == null)
            {
                m_FullUserDataCache = new Dictionary<Guid, FullUserData>();
            }
            m_FullUserDataCache[userData.Id] = userData;
        }

        ///<summary>
        /// Tries to find user by name in the cache for full user data.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <returns>The cached user data for this name. If no matching user could be found in the cache, null is returned.</returns>
        private static FullUserData FindFullUserDataInCache(string userName)
        {
            if (m_FullUserDataCache == null)
            {
                return null;
            }
            if (String.IsNullOrEmpty(userName))
            {
                return null;
            }
            // First cached record whose HasName matches wins; the scan is linear over all cached
            // records.
            foreach (var userData in m_FullUserDataCache.Values)
            {
                if (userData.HasName(userName))
                {
                    return userData;
                }
            }
            return null;
        }

        /// <summary>
        /// Tries the name cache first. If any server in the chain lacks the "ProtoBuf" feature, the
        /// name is resolved through UserList and the record fetched by id (two steps); otherwise
        /// the access layer looks it up by name directly. A found record is cached; a miss is not.
        /// </summary>
        public static FullUserData FindFullUserData(string userName)
        {
            if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }
            var result = FindFullUserDataInCache(userName);
            if (result != null)
            {
                return result;
            }
            if (!IsFeatureSupportedByUserManagementServer("ProtoBuf"))
            {
                UserData user = FindUser(userName);
                if (user == null)
                {
                    return null;
                }
                result = GetFullUserData(user.Id);
            }
            else
            {
                result = m_CmUserAccess.FindFullUserData(userName);
            }
            if (result != null)
            {
                AddFullUserDataToCache(result);
            }
            return result;
        }

        /// <summary>
        /// Returns null when user mode is off; otherwise searches the same source AllAccessGroups
        /// would return.
        /// </summary>
        public static AccessGroup FindAccessGroup(Guid id)
        {
            if (!IsUserModeEnabled)
            {
                return null;
            }
            return AllAccessGroups.FirstOrDefault(group => group.Id == id);
        }

        /// <summary>
        /// Searches AllRoles first. When a logon supplied that list and the role is missing, the
        /// cached server catalog is searched too; ReferenceEquals avoids scanning the same list
        /// twice when AllRoles already returned the cache.
        /// </summary>
        public static Role FindRole(Guid id)
        {
            if (!IsUserModeEnabled)
            {
                return null;
            }
            var roles = LogonData.AllRoles;
            Role result = roles.FirstOrDefault(role => role.Id == id);
            if (result == null &&
                m_AllRoles != null &&
                !ReferenceEquals(m_AllRoles, roles))
            {
                result = m_AllRoles.FirstOrDefault(role => role.Id == id);
            }
            return result;
        }

        /// <summary>
        /// Setting the cache to null makes the next UserList read rebuild it from the server.
        /// </summary>
        public static void ClearUserList()
        {
            lock (m_SyncObject)
            {
                m_AllUsers = null;
            }
        }

        /// <summary>
        /// Applies a fresh record, or null for a user the server no longer returns, to the cached
        /// user list and to the global and calling thread's logons that belong to that user. A
        /// rebuilt logon keeps its role, group and logon-role data; a null record clears the
        /// matching logon. The global field is written directly, so GlobalLoggedOnUserChanged is
        /// not raised.
        /// </summary>
        private static void DoRefreshUser(Guid userId, FullUserData user)
        {
            if (m_AllUsers != null)
            {
                foreach (var oldUser in m_AllUsers)
                {
                    if (oldUser.Id == userId)
                    {
                        // The loop ends right after Remove because continuing to enumerate a List
                        // after modifying it throws.
                        m_AllUsers.Remove(oldUser);
                        break;
                    }
                }
                // The fresh record is added only when the list is already loaded; an unloaded list
                // picks it up on its next rebuild.
                if (user != null)
                {
                    m_AllUsers.Add(user);
                }
            }
            if (user != null)
            {
                // If the global user is the one, we create a new global user data object.
                if (m_GlobalLogonUserData != null &&
                    m_GlobalLogonUserData.User.Id == userId)
                {
                    m_GlobalLogonUserData = new LogonUserData(user,
                                                              m_GlobalLogonUserData.AllRoles,
                                                              m_GlobalLogonUserData.AllAccessGroups,
                                                              m_GlobalLogonUserData.LogonRole);
                }
                if (m_ThreadLocalLogonUserData != null &&
                    m_ThreadLocalLogonUserData.User.Id == userId)
                {
                    m_ThreadLocalLogonUserData = new LogonUserData(user,
                                                                   m_ThreadLocalLogonUserData.AllRoles,
                                                                   m_ThreadLocalLogonUserData.AllAccessGroups,
                                                                   m_ThreadLocalLogonUserData.LogonRole);
                }
            }
            else
            {
                if (m_GlobalLogonUserData != null &&
                    m_GlobalLogonUserData.User.Id == userId)
                {
                    m_GlobalLogonUserData = null;
                }
                if (m_ThreadLocalLogonUserData != null &&
                    m_ThreadLocalLogonUserData.User.Id == userId)
                {
                    m_ThreadLocalLogonUserData = null;
                }
            }
        }

        /// <summary>
        /// Refreshes the user data for a user.
        /// </summary>
        /// <param name="userId">Id of the user.</param>
        public static void RefreshUser(Guid userId)
        {
            var command = new GetCmUserDataCommand();
            command.WantFullUserData = new Guid[] { userId };
            var userData = ServiceConnection.GetCmUserData(command);
            // FirstOrDefault yields null when the server no longer knows the user, which
            // DoRefreshUser treats as a deleted user and logs off matching logons.
            var user = userData.FullUserDataList.FirstOrDefault(u => u.Id == userId);
            DoRefreshUser(userId, user);
        }

        /// <summary>
        /// Refreshes the user data for a user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        public static void RefreshUser(string userName)
        {
            var user = FindUser(userName);
            if (user == null)
            {
                return;
            }
            RefreshUser(user.Id);
        }

        /// <summary>
        /// Null or empty input gives an empty string, never null; otherwise surrounding whitespace
        /// is removed, so "  admin " becomes "admin".
        /// </summary>
        public static string CleanUpUserNameFromInput(string inputText)
        {
            if (!string.IsNullOrEmpty(inputText))
            {
                // remove any leading or trailing spaces
                return inputText.Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Replaces the user's cached entry with a copy of the fresh record. A new list is built
        /// and swapped in under the lock instead of changing the old one, so an enumeration already
        /// running over the old list is not disturbed; the updated user moves to the end. Nothing
        /// happens if the list is not loaded.
        /// </summary>
        private static void UpdateUser(UserData freshUserData)
        {
            if (freshUserData == null)
            {
                return;
            }
            lock (m_SyncObject)
            {
                if (m_AllUsers == null)
                {
                    return;
                }
                var user = new UserData(freshUserData);
                var newUserList = from u in m_AllUsers.Cast<UserData>() where u.Id != user.Id select u;
                m_AllUsers = new List<UserData>(newUserList);
                m_AllUsers.Add(user);
            }
        }

        /// <summary>
        /// Changes the logon password of a user.
        /// </summary>
        /// <param name="user">The user whose password to change.</param>
        /// <param name="newPassword">The new password.</param>
		public static void ChangeUserPassword(UserData user, string newPassword)
		{
			if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }
            var policies = GetEffectiveUserDatabasePoliciesOfOrgUnit(user.OrgUnit);
            policies.CheckPasswordRestrictions(user, newPassword, false);
            user.LogonPassword.MustBeChanged = false;
            var freshUserData = ServiceConnection.ChangeUserPassword(user, newPassword);
            UpdateUser(freshUserData);
        }

        /// <summary>
        /// Changes the logon password of a user.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="newPassword">The new password.</param>
		public static void ChangeUserPassword(string userName, string newPassword)
		{
			if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }
            ChangeUserPassword(GetUser(userName), newPassword);
        }

        /// <summary>
        /// Changes the signature password of a user.
        /// </summary>
        /// <param name="user">The user whose password to change.</param>
        /// <param name="newPassword">The new password.</param>
		public static void ChangeUserSignaturePassword(UserData user, string newPassword)
		{
			if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }
            var policies = GetEffectiveUserDatabasePoliciesOfOrgUnit(user.OrgUnit);
            policies.CheckPasswordRestrictions(user, newPassword, true);
            user.SignaturePassword.MustBeChanged = false;
            var freshUserData = ServiceConnection.ChangeUserSignaturePassword(user, newPassword);
            UpdateUser(freshUserData);
        }

        /// <summary>
        /// Changes the signature password of a user.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="newPassword">The new password.</param>
		public static void ChangeUserSignaturePassword(string userName, string newPassword)
		{
			if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }
            ChangeUserSignaturePassword(GetUser(userName), newPassword);
        }

        /// <summary>
        /// Leaves special logon modes untouched. Otherwise the cached global policies of the common
        /// unit are dropped first, so the user-mode flag is reread from the server (or unit test
        /// defaults) instead of a stale cache.
        /// </summary>
        public static void RefreshUserModeConfiguration()
        {
            if (m_UserMode == UserMode.SpecialLogonMode)
            {
                return;
            }
            GlobalPoliciesCache.RemovePoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id);
            var userModeEnabled = GlobalPoliciesOfCommonOrgUnit.UserModeEnabled;
            m_UserMode = userModeEnabled ? UserMode.Enabled : UserMode.Disabled;
        }

        #region Logon and logoff

        /// <summary>
        /// Gets or sets the next comment for a logoff. A HistoryEntry of type "Logoff" will be added to the
        /// UserManagement LDAP server that includes the comment.
        /// </summary>
        /// <value>
        /// The next comment for a logoff.
        /// </value>
        public static string NextLogoffComment
        {
            get
            {
                return m_LogoffComment;
            }
            set
            {
                m_LogoffComment = value;
            }
        }

        /// <summary>
        /// Writes a logoff audit record only when user mode is Enabled and a real global user is
        /// logged on; the scheduler, instrument server and qualification accounts are skipped. The
        /// mode is read from the field, so a NotInitialized mode does not trigger a policy load
        /// here. A pending NextLogoffComment is consumed even when explicit text is passed.
        /// </summary>
        public static void DoLogoff(
            string additionalInformation = null)
        {
            if (m_UserMode == UserMode.Enabled &&
                m_GlobalLogonUserData != null &&
                m_GlobalLogonUserData.User.Id != UserManagerConst.USER_ID_SCHEDULER &&
                m_GlobalLogonUserData.User.Id != UserManagerConst.USER_ID_INSTRUMENT_SERVER &&
                m_GlobalLogonUserData.User.Id != UserManagerConst.USER_ID_QUALIFICATION)
            {
                try
                {
                    if (additionalInformation == null)
                    {
                        additionalInformation = m_LogoffComment;
                    }
                    m_LogoffComment = null;
                    var auditTrailRecord = new AdminAuditTrailRecord(true);
                    auditTrailRecord.Operation = "Logoff";
                    auditTrailRecord.AdditionalInformation = additionalInformation;
                    auditTrailRecord.UserId = m_GlobalLogonUserData.User.Id;
                    auditTrailRecord.UserName = m_GlobalLogonUserData.User.Name;
                    auditTrailRecord.AffectedObject = m_GlobalLogonUserData.User.Name;
                    var auditTrailSlot = new AdminAuditTrailSlot("Logon", m_GlobalLogonUserData.User.OrgUnit);
                    AdminAuditTrail.AddRecord(auditTrailSlot, auditTrailRecord, null, true, true);
                }
                catch (Exception ex)
                {
                    // Audit failures are only logged, so logoff always continues to ResetLogonData
                    // and state is cleared even when the server is unreachable.
                    s_Log.Error("Error writing logoff audit trail for user " + m_GlobalLogonUserData.User.Name, ex);
                    if (!String.IsNullOrEmpty(additionalInformation))
                    {
                        s_Log.Error(additionalInformation);
                    }
                }
            }
            ResetLogonData();
        }

        /// <summary>
        /// Drops the leaving global user's profile, then clears the global logon, logon result,
        /// policy and privileged-action caches, flags, user list and full user cache. The profile
        /// id must be read before m_GlobalLogonUserData is nulled. Thread-local and overlay logons
        /// and the role and group catalogs are kept. A special mode returns to NotInitialized so
        /// the next IsUserModeEnabled reloads the real setting.
        /// </summary>
        private static void ResetLogonData()
        {
            if (m_GlobalLogonUserData != null &&
                m_UserProfiles != null &&
                IsLoggedOn &&
                m_UserMode != UserMode.NotInitialized &&
                IsUserModeEnabled)
            {
                var profileUserId = new UserProfileId(m_GlobalLogonUserData.User.Id);
                m_UserProfiles.Remove(profileUserId);
            }

            m_GlobalLogonUserData = null;
            m_LogonResult = null;
            UserDatabasePoliciesCache.Clear();
            GlobalPoliciesCache.Clear();
            PrivilegedActionsCache.Clear();
            m_IsServiceModeLogon = false;
            m_IsUnitTest = false;
            m_AllUsers = null;
            m_FullUserDataCache = null;
            if (m_UserMode == UserMode.SpecialLogonMode)
            {
                m_UserMode = UserMode.NotInitialized;
            }
        }

        /// <summary>
        /// Uses the current ApplicationName, which DoLogon then writes back into m_ApplicationName.
        /// </summary>
        public static void DoLogon(string userName,
                                   string password,
                                   Role logonRole,
                                   bool interactive)
        {
            DoLogon(userName, password, logonRole, ApplicationName, interactive);
        }

        /// <summary>
        /// Logs off the previous user first, so after a failed attempt nobody is logged on. The
        /// server must answer "OK"; otherwise a lock is logged and a lock email sent before
        /// LogonFailedException. Accounts that are not interactive are rejected for interactive
        /// logons, and a logon role must be one of the user's roles. One further request then
        /// fetches server info, org units and the policies of the common unit plus the user's own
        /// unit, listed once when they are the same.
        /// </summary>
        public static void DoLogon(string userName,
                                   string password,
                                   Role logonRole,
                                   string application,
                                   bool interactive)
        {
            if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }
            // to reset the profile of the old logged on user
            DoLogoff();
            m_ApplicationName = application;
            var logonCommand = new LogonCommand(userName, password, logonRole);
            var logonResult = ServiceConnection.Logon(logonCommand);
            if (logonResult.Result != "OK")
            {
                s_Log.WarnFormat("Incorrect logon by user {0}", userName);
                if (logonResult.HasBeenLocked)
                {
                    s_Log.ErrorFormat("User Account {0} has been locked", userName);
                    EmailNotificationHelper.SendAccountLockedNotificationEmail(FindUser(userName));
                }
                throw new LogonFailedException(logonResult.Message, logonResult.Result);
            }
            // The interactive check runs before the role check, so a non-interactive account gets
            // that error even with a wrong role.
            if (interactive &&
                !logonResult.FullUserData.IsInteractive)
            {
                throw new UserManagementException(String.Format(UserManagementResources.ERR_NO_INTERACTIVE_ACCOUNT_1, logonResult.FullUserData.Name), (int)UserManagementError.CmUserLogonPasswordExpired);
            }
            if (logonRole != null)
            {
                if (!logonResult.FullUserData.IsRoleMember(logonRole.Id))
                {
                    throw new UserManagementException(String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_USER_NOT_MEMBER_OF_LOGON_ROLE_1, logonRole.Name));
                }
            }
            var command = new GetCmUserDataCommand();
            command.WantServerInfo = true;
            command.WantOrgUnits = true;
            var wantPolicyOfOrgUnits = new List<Guid>();
            wantPolicyOfOrgUnits.Add(OrgUnit.CommonOrgUnit.Id);
            if (logonResult.FullUserData.OrgUnit != OrgUnit.CommonOrgUnit.Id)
            {
                wantPolicyOfOrgUnits.Add(logonResult.FullUserData.OrgUnit);
            }
            command.WantOrgUnitPolicies = wantPolicyOfOrgUnits;
            var commandResult = ServiceConnection.GetCmUserData(command);
            m_UserServerInfo = commandResult.ServerInfo;
            // Prefills the user database policy cache so later policy reads for these units need
            // no server call.
            if (commandResult.UserDbPolicies != null)
            {
                foreach (var kvp in commandResult.UserDbPolicies)
                {
                    UserDatabasePoliciesCache.SetPoliciesOfOrgUnit(kvp.Key, new UserDatabasePolicies(kvp.Value));
                }
            }
            InitializeOrgUnitDict(commandResult.OrgUnits);
            m_LogonResult = logonResult;
            // Set last and through the property, so GlobalLoggedOnUserChanged fires only after
            // server info, policies and org units are already cached.
            GlobalLogonUserData = new LogonUserData(logonResult.FullUserData,
                                                    logonResult.Roles,
                                                    logonResult.AccessGroups,
                                                    logonRole);
        }

        /// <summary>
        /// Verifies the credentials and builds a logon object without installing it. Unlike
        /// DoLogon, no logoff happens, global state, caches and the application name stay
        /// untouched, and no lock notification is sent.
        /// </summary>
        public static LogonUserData GetLogOnUserData(string userName,
                                                     string password,
                                                     Role logonRole,
                                                     bool interactive)
        {
            if (!IsUserModeEnabled)
            {
                throw new UserModeNotEnabledException();
            }

            var logonCommand = new LogonCommand(userName, password, logonRole);
            var logonResult = ServiceConnection.Logon(logonCommand);
            if (logonResult.Result != "OK")
            {
                throw new LogonFailedException(logonResult.Message, logonResult.Result);
            }
            if (interactive &&
                !logonResult.FullUserData.IsInteractive)
            {
                throw new UserManagementException(String.Format(UserManagementResources.ERR_NO_INTERACTIVE_ACCOUNT_1, logonResult.FullUserData.Name), (int)UserManagementError.CmUserLogonPasswordExpired);
            }
            return new LogonUserData(logonResult.FullUserData, logonResult.Roles, logonResult.AccessGroups, logonRole);
        }

        /// <summary>
        /// Starts from an operating system logon, then switches the mode to Enabled and sets the
        /// service mode flag so HasPrivilegeImpl grants everything. These two assignments must
        /// follow DoOperatingSystemLogon because it sets SpecialLogonMode. A SuccessfulLogon record
        /// with the password recovery text is written to the audit trail.
        /// </summary>
        public static void DoServiceModeLogon()
        {
            DoLogoff();
            DoOperatingSystemLogon();
            m_IsServiceModeLogon = true;
            m_UserMode = UserMode.Enabled;
            var auditTrailRecord = new AdminAuditTrailRecord(true);
            auditTrailRecord.Operation = "SuccessfulLogon";
            auditTrailRecord.AffectedObject = LoggedOnUser.Name;
            auditTrailRecord.AdditionalInformation = UserManagementResources.AUDIT_TRAIL_PASSWORD_RECOVERY;
            var auditTrailSlot = new AdminAuditTrailSlot("User Manager", OrgUnit.CommonOrgUnit.Id);
            AdminAuditTrail.AddRecord(auditTrailSlot, auditTrailRecord, null, true, true);
        }

        /// <summary>
        /// With user mode off, a local placeholder account with the well-known instrument server id
        /// and empty role and group lists is built. With it on, the account and the full role and
        /// group catalogs are fetched in one request, and anything other than exactly one returned
        /// account is an error.
        /// </summary>
        private static LogonUserData GetInstrumentControllerLogon()
        {
            FullUserData fullUserData;
            IEnumerable<Role> allRoles;
            IEnumerable<AccessGroup> allGroups;

            if (!IsUserModeEnabled)
            {
                fullUserData = new FullUserData();
                fullUserData.Id = UserManagerConst.USER_ID_INSTRUMENT_SERVER;
                fullUserData.Name = UserManagementResources.NAME_ACCOUNT_INSTRUMENT_CONTROLLER;
                fullUserData.FullName = fullUserData.Name;
                fullUserData.JobTitle = fullUserData.Name;
                allRoles = m_NoRoles;
                allGroups = m_NoAccessGroups;
            }
            else
            {
                var command = new GetCmUserDataCommand();
                var wantFullUserData = new List<Guid>();
                wantFullUserData.Add(UserManagerConst.USER_ID_INSTRUMENT_SERVER);
                command.WantFullUserData = wantFullUserData;
                command.WantRoles = true;
                command.WantAccessGroups = true;
                var result = ServiceConnection.GetCmUserData(command);

                var fullUserDataList = new List<FullUserData>(result.FullUserDataList);
                if (fullUserDataList.Count != 1)
                {
                    throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, (int)UserManagementError.CmUserNoInstrumentAccount);
                }
                fullUserData = fullUserDataList[0];
                allRoles = result.Roles;
                allGroups = result.AccessGroups;
            }
            return new LogonUserData(fullUserData, allRoles, allGroups, null);
        }

        /// <summary>
        /// Runs under the shared lock. The mode is refreshed first so the choice between
        /// placeholder and server account uses current policies. A thread-local logon affects only
        /// the calling thread and does no logoff; the global variant logs off first, then installs
        /// the account and raises GlobalLoggedOnUserChanged.
        /// </summary>
        public static void DoInstrumentControllerLogon(
            bool threadLocal)
        {
            lock (m_SyncObject)
            {
                RefreshUserModeConfiguration();
                if (threadLocal)
                {
                    // Clearing first means that if fetching the account throws, the thread is left
                    // without its previous logon rather than keeping it.
                    ThreadLocalLogonUserData = null;
                    ThreadLocalLogonUserData = GetInstrumentControllerLogon();
                }
                else
                {
                    DoLogoff();
                    GlobalLogonUserData = GetInstrumentControllerLogon();
                }
            }
        }

        /// <summary>
        /// Performs logon in instrument server mode.
        /// </summary>
        public static void DoInstrumentServerLogon()
        {
            DoInstrumentControllerLogon(
                false
            );
        }

        /// <summary>
        /// Builds the scheduler account the same way as the instrument controller logon, local
        /// placeholder or one server account. No DoLogoff runs first, so the previous global user
        /// gets no logoff audit record and the caches are not reset; only the global slot is
        /// replaced.
        /// </summary>
        public static void DoSchedulerLogon()
        {
            FullUserData fullUserData;
            IEnumerable<Role> allRoles;
            IEnumerable<AccessGroup> allGroups;
            if (!IsUserModeEnabled)
            {
                fullUserData = new FullUserData()
                {
                    Id = UserManagerConst.USER_ID_SCHEDULER,
                    Name = "Scheduler Server"
                };
                fullUserData.FullName = fullUserData.Name;
                fullUserData.JobTitle = fullUserData.Name;
                allRoles = m_NoRoles;
                allGroups = m_NoAccessGroups;
            }
            else
            {
                var command = new GetCmUserDataCommand()
                {
                    WantFullUserData = new List<Guid>() { UserManagerConst.USER_ID_SCHEDULER },
                    WantRoles = true,
                    WantAccessGroups = true
                };
                var result = ServiceConnection.GetCmUserData(command);

                var fullUserDataList = new List<FullUserData>(result.FullUserDataList);
                if (fullUserDataList.Count != 1)
                {
                    throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, (int)UserManagementError.CmUserNoInstrumentAccount);
                }
                fullUserData = fullUserDataList[0];
                allRoles = result.Roles;
                allGroups = result.AccessGroups;
            }
            GlobalLogonUserData = new LogonUserData(fullUserData, allRoles, allGroups, null);
        }

        /// <summary>
        /// Carries over the license list of the global logon role when there is one; otherwise the
        /// default qualification licenses apply.
        /// </summary>
        public static void DoQualificationLogon()
        {
            if (GlobalLogonUserData == null || GlobalLogonUserData.LogonRole == null)
            {
                DoQualificationLogon(null);
            }
            else
            {
                DoQualificationLogon(GlobalLogonUserData.LogonRole.LicenseRequest.Licenses);
            }
        }

        /// <summary>
        /// Builds a standalone user with the well-known qualification id; the null arguments leave
        /// roles and access groups unset.
        /// </summary>
        public static FullUserData CreateQualificationUser()
        {
            var userGeneric = new UserData(@"Qualification", UserManagerConst.USER_ID_QUALIFICATION);
            userGeneric.FullName = userGeneric.Name;
            userGeneric.JobTitle = userGeneric.Name;
            var userData = new FullUserData(userGeneric, null, null);
            return userData;
        }

        /// <summary>
        /// Creates a role with every privilege and the given licenses, or DataClient,
        /// ComplianceTools and InstrumentOperation when none are given, makes the qualification
        /// user its only member, and installs the result as the overlay. The global logon stays
        /// underneath and reappears after DoQualificationLogoff; a thread-local logon still takes
        /// precedence.
        /// </summary>
        public static void DoQualificationLogon(IEnumerable<LicenseManagement.LicenseFlagAssignment> licenses)
        {
            var qualificationRole = new Role(UserManagerConst.USER_ID_QUALIFICATION, "Qualification");
            qualificationRole.Privileges = Core.Privileges.AllPrivileges;

            List<LicenseManagement.LicenseFlagAssignment> requestedLicenses = new List<LicenseManagement.LicenseFlagAssignment>();
            if (licenses != null)
            {
                requestedLicenses.AddRange(licenses);
            }
            else
            {
                requestedLicenses.Add(new LicenseManagement.LicenseFlagAssignment("DataClient"));
                requestedLicenses.Add(new LicenseManagement.LicenseFlagAssignment("ComplianceTools"));
                requestedLicenses.Add(new LicenseManagement.LicenseFlagAssignment("InstrumentOperation"));
            }
            qualificationRole.LicenseRequest.Licenses = requestedLicenses;

            var allRoles = new List<Role>() { qualificationRole };
            var allGroups = m_NoAccessGroups;
            var qualificationUser = CreateQualificationUser();
            // Add the user to the qualification role. This adds the required roles to the user.
            qualificationUser.Roles = allRoles.Select(r => r.Id).ToList();
            // Going through the overlay means no logoff happens and no GlobalLoggedOnUserChanged
            // event is raised.
            GlobalLogonUserDataOverlay = new LogonUserData(qualificationUser, allRoles, allGroups, qualificationRole);
        }

        /// <summary>
        /// Removing the overlay makes LogonUserData fall back to the global logon again.
        /// </summary>
        public static void DoQualificationLogoff()
        {
            LogonData.GlobalLogonUserDataOverlay = null;
        }

        /// <summary>
        /// Logs on the specified user. The main purpose for this method is for unit tests of privilege management.
        /// </summary>
        /// <param name="logonRole">The logon role. If <code>logonRole</code> is null, no implicit privileges are squeezed out.</param>
        public static void DoUnitTestLogon(Role logonRole)
        {
            DoLogoff();
            m_UserMode = UserMode.SpecialLogonMode;
            m_IsUnitTest = true;
            GlobalLogonUserData = new UnitTestLogonUserData(CreateDefaultUserData(), m_NoRoles, m_NoAccessGroups, logonRole);
            GlobalPoliciesCache.Clear();
            var policies = new GlobalPolicies();
            GlobalPoliciesCache.SetPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id, policies);
        }

        /// <summary>
        /// Logs on the specified user. The main purpose for this method is for unit tests of privilege management.
        /// </summary>
        public static void DoUnitTestLogon()
        {
            DoUnitTestLogon(null);
        }

        /// <summary>
        /// Sets the mode and the common unit's user database policies directly without logging
        /// anyone on; it also switches on the unit test shortcuts.
        /// </summary>
        public static void SetUnitTestUserMode(bool userModeEnabled, UserDatabasePolicies policies)
        {
            UserDatabasePoliciesCache.Clear();
            UserDatabasePoliciesCache.SetPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id, policies);
            m_UserMode = userModeEnabled ? UserMode.Enabled : UserMode.Disabled;
            m_IsUnitTest = true;
        }


        /// <summary>
        /// Logs the current Windows account on with SpecialLogonMode, so IsUserModeEnabled reports
        /// false and privilege checks grant everything.
        /// </summary>
        public static void DoOperatingSystemLogon()
        {
            DoLogoff();
            m_UserMode = UserMode.SpecialLogonMode;
            GlobalLogonUserData = new LogonUserData(CreateDefaultUserData(), m_NoRoles, m_NoAccessGroups, null);
        }

        /// <summary>
        /// Returns false when user mode is off, LDAP or silent LDAP logon is not allowed by the
        /// active policies, or the server does not answer "OK". The Windows user name goes with an
        /// empty password and the fourth argument set. No logoff is done first, and server info,
        /// org units and policies are not prefetched as DoLogon does. Only FaultException is turned
        /// into false; other exceptions propagate.
        /// </summary>
        public static bool TrySilentLDAPLogon()
        {
            try
            {
                if (!IsUserModeEnabled)
                {
                    return false;
                }
                if (!Policies.LdapLogonEnabled ||
                    !Policies.SilentLDAPLogonAllowed)
                {
                    return false;
                }
                var logonCommand = new LogonCommand(Environment.UserName, string.Empty, null, true);
                var logonResult = ServiceConnection.Logon(logonCommand);
                if (logonResult.Result != "OK")
                {
                    return false;
                }
                m_LogonResult = logonResult;
                GlobalLogonUserData = new LogonUserData(logonResult.FullUserData,
                                                        logonResult.Roles,
                                                        logonResult.AccessGroups,
                                                        null);
                return true;
            }
            catch (FaultException)
            {
                return false;
            }
        }

        /// <summary>
        /// Rereads the global logon and the calling thread's logon in one request. The dictionary
        /// keys collapse the two ids into one when both belong to the same user. Every check (user
        /// exists, not retired, not locked, logon role still exists) runs before anything is
        /// replaced, so a failure leaves the old logons in place. The overlay is not touched.
        /// </summary>
        public static void RefreshLogonData()
        {
            if (!IsLoggedOn)
            {
                return;
            }
            if (!IsUserModeEnabled)
            {
                // Without a local account, refreshing the logon data does not have an effect.
                return;
            }
            var oldUserLogonDataGlobal = GlobalLogonUserData;
            var oldUserLogonDataLocal = ThreadLocalLogonUserData;
            var command = new GetCmUserDataCommand();
            var usersToGet = new Dictionary<Guid, int>();
            if (oldUserLogonDataGlobal != null)
            {
                usersToGet[oldUserLogonDataGlobal.User.Id] = 1;
            }
            if (oldUserLogonDataLocal != null)
            {
                usersToGet[oldUserLogonDataLocal.User.Id] = 1;
            }
            command.WantFullUserData = usersToGet.Keys;
            command.WantRoles = true;
            command.WantAccessGroups = true;
            // Retrieving the full user data also checks, that the user still exists.
            var newUserLogonData = ServiceConnection.GetCmUserData(command);

            FullUserData globalUser = null;
            FullUserData localUser = null;
            if (oldUserLogonDataGlobal != null)
            {
                globalUser = newUserLogonData.FullUserDataList.FirstOrDefault(user => user.Id == oldUserLogonDataGlobal.User.Id);
                if (globalUser == null ||
                    globalUser.IsRetired)
                {
                    throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, (int)UserManagementError.CmUserUnknownOrWrongLogonPassword);
                }
                if (globalUser.LogonPassword.IsLocked)
                {
                    throw new UserManagementException(UserManagementResources.ERR_LOGON_PASSWORD_IS_LOCKED, (int)UserManagementError.CmUserLogonPasswordExpired);
                }
            }
            if (oldUserLogonDataLocal != null)
            {
                localUser = newUserLogonData.FullUserDataList.FirstOrDefault(user => user.Id == oldUserLogonDataLocal.User.Id);
                if (localUser == null ||
                    localUser.IsRetired)
                {
                    throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, (int)UserManagementError.CmUserUnknownOrWrongLogonPassword);
                }
                if (localUser.LogonPassword.IsLocked)
                {
                    throw new UserManagementException(UserManagementResources.ERR_LOGON_PASSWORD_IS_LOCKED, (int)UserManagementError.CmUserLogonPasswordExpired);
                }
            }

            Role globalUserRole = null;
            Role localUserRole = null;
            if (oldUserLogonDataGlobal != null &&
                oldUserLogonDataGlobal.LogonRole != null)
            {
                globalUserRole = newUserLogonData.Roles.FirstOrDefault(role => role.Id == oldUserLogonDataGlobal.LogonRole.Id);
                if (globalUserRole == null)
                {
                    throw new UserManagementException(String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_LOGON_ROLE_NOT_FOUND_1, oldUserLogonDataGlobal.LogonRole.Name), (int)UserManagementError.CmUserLogonRoleNotFound);
                }
            }
            if (oldUserLogonDataLocal != null &&
                oldUserLogonDataLocal.LogonRole != null)
            {
                localUserRole = newUserLogonData.Roles.FirstOrDefault(role => role.Id == oldUserLogonDataLocal.LogonRole.Id);
                if (localUserRole == null)
                {
                    throw new UserManagementException(String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_LOGON_ROLE_NOT_FOUND_1, oldUserLogonDataLocal.LogonRole.Name), (int)UserManagementError.CmUserLogonRoleNotFound);
                }
            }
            // The global logon goes through the property, so GlobalLoggedOnUserChanged is raised
            // even when nothing changed.
            if (oldUserLogonDataGlobal != null)
            {
                GlobalLogonUserData = new LogonUserData(globalUser, newUserLogonData.Roles, newUserLogonData.AccessGroups, globalUserRole);
            }
            if (oldUserLogonDataLocal != null)
            {
                ThreadLocalLogonUserData = new LogonUserData(localUser, newUserLogonData.Roles, newUserLogonData.AccessGroups, localUserRole);
            }
            // Catalogs are replaced and the user list is discarded so later lookups see the same
            // server state as the refreshed logons.
            m_AllAccessGroups = new List<AccessGroup>(newUserLogonData.AccessGroups);
            m_AllRoles = new List<Role>(newUserLogonData.Roles);
            m_AllUsers = null;
        }

        /// <summary>
        /// Returns a refreshed copy of the given logon without installing it. The full user cache
        /// is cleared first so later name lookups reread the server. With user mode off the
        /// argument is returned unchanged; otherwise the same user, retirement, lock and logon-role
        /// checks as RefreshLogonData apply, and the shared catalogs and user list are refreshed.
        /// </summary>
        public static LogonUserData RefreshLogonData(LogonUserData oldUserLogonData)
        {
            if (oldUserLogonData == null)
            {
                throw new ArgumentNullException(nameof(oldUserLogonData));
            }
            if (!IsUserModeEnabled)
            {
                // Without a local account, refreshing the logon data does not have an effect.
                return oldUserLogonData;
            }
            // Always reread user data.
            m_FullUserDataCache = null;
            var command = new GetCmUserDataCommand();
            var usersToGet = new List<Guid>();
            usersToGet.Add(oldUserLogonData.User.Id);
            command.WantFullUserData = usersToGet;
            command.WantRoles = true;
            command.WantAccessGroups = true;
            // Retrieving the full user data also checks, that the user still exists.
            var newUserLogonData = ServiceConnection.GetCmUserData(command);
            var newUser = newUserLogonData.FullUserDataList.FirstOrDefault(user => user.Id == oldUserLogonData.User.Id);
            if (newUser == null ||
                newUser.IsRetired)
            {
                throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, (int)UserManagementError.CmUserUnknownOrWrongLogonPassword);
            }
            if (newUser.LogonPassword.IsLocked)
            {
                throw new UserManagementException(UserManagementResources.ERR_LOGON_PASSWORD_IS_LOCKED, (int)UserManagementError.CmUserLogonPasswordExpired);
            }
            Role newRole = null;
            if (oldUserLogonData.LogonRole != null)
            {
                newRole = newUserLogonData.Roles.FirstOrDefault(role => role.Id == oldUserLogonData.LogonRole.Id);
                if (newRole == null)
                {
                    throw new UserManagementException(String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_LOGON_ROLE_NOT_FOUND_1, oldUserLogonData.LogonRole.Name), (int)UserManagementError.CmUserLogonRoleNotFound);
                }
            }
            m_AllAccessGroups = new List<AccessGroup>(newUserLogonData.AccessGroups);
            m_AllRoles = new List<Role>(newUserLogonData.Roles);
            m_AllUsers = null;
            return new LogonUserData(newUser, newUserLogonData.Roles, newUserLogonData.AccessGroups, newRole);
        }

        #endregion Logon and logoff

        #region HasPrivilege

        /// <summary>
        /// Grants without looking at privileges when user mode is off (including special logon
        /// modes), in service mode, or for the scheduler, qualification or instrument server
        /// accounts. ModifyGlobalSecuritySettings additionally needs an active unit that is the
        /// common one or equals orgUnitId: a user in unit A passes for A but fails for a null id.
        /// Everything else is a key lookup in the effective privileges, which throws
        /// NotLoggedOnException if nobody is logged on.
        /// </summary>
        private static bool HasPrivilegeImpl(string privilegeId, Guid? orgUnitId)
        {
            if (!IsUserModeEnabled)
            {
                return true;
            }
            if (IsServiceModeLogon)
            {
                return true;
            }
            if (IsLoggedOn)
            {
                if (LoggedOnUser.Id == UserManagerConst.USER_ID_SCHEDULER)
                {
                    return true;
                }
                if (LoggedOnUser.Id == UserManagerConst.USER_ID_QUALIFICATION)
                {
                    return true;
                }
                if (LoggedOnUser.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER)
                {
                    return true;
                }
            }
            if (privilegeId == "ModifyGlobalSecuritySettings")
            {
                // Only the user, who has logged on to the organizational unit <Global>, may have this privilege.
                bool allowed = ActiveOrgUnitId == Data.OrgUnit.CommonOrgUnit.Id || ActiveOrgUnitId == orgUnitId;
                if (!allowed)
                {
                    return false;
                }
            }
            return EffectivePrivileges.ContainsKey(privilegeId);
        }

        public static bool HasPrivilegeForOrgUnit(string privilegeId, Guid forOrgUnit)
        {
            return HasPrivilegeImpl(privilegeId, forOrgUnit);
        }

        /// <summary>
        /// An empty unit name means the computer default unit; an unknown name becomes a null id,
        /// which passes the ModifyGlobalSecuritySettings test only for users of the common unit.
        /// </summary>
        public static bool HasPrivilegeForOrgUnit(string privilegeId, string forOrgUnit)
        {
            Guid? orgUnitId;
            if (string.IsNullOrEmpty(forOrgUnit))
            {
                orgUnitId = ComputerDefaultOrgUnitId;
            }
            else
            {
                orgUnitId = TryGetOrgUnitId(forOrgUnit);
            }
            return HasPrivilegeImpl(privilegeId, orgUnitId);
        }

        /// <summary>
        /// Determines whether the logged on user has the specified privilege. 
        /// Throws a NotLoggedOnException if no user is logged on.
        /// </summary>
        /// <param name="privilegeId">The privilege id.</param>
        /// <returns>
        /// <c>true</c> if the logged on user has the specified privilege; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasPrivilege(string privilegeId)
        {
            return HasPrivilegeImpl(privilegeId, null);
        }

        /// <summary>
        /// Turns a false result into MissingPrivilegeException naming the privilege.
        /// </summary>
        public static void CheckPrivilege(string privilegeId)
        {
            if (!HasPrivilege(privilegeId))
            {
                throw new MissingPrivilegeException(privilegeId);
            }
        }

        /// <summary>
        /// Throws MissingPrivilegeException when the unit-specific check fails.
        /// </summary>
        public static void CheckPrivilegeForOrgUnit(string privilegeId, Guid forOrgUnit)
        {
            if (!HasPrivilegeForOrgUnit(privilegeId, forOrgUnit))
            {
                throw new MissingPrivilegeException(privilegeId);
            }
        }

        /// <summary>
        /// Throws MissingPrivilegeException when the name-based unit check fails.
        /// </summary>
        public static void CheckPrivilegeForOrgUnit(string privilegeId, string forOrgUnit)
        {
            if (!HasPrivilegeForOrgUnit(privilegeId, forOrgUnit))
            {
                throw new MissingPrivilegeException(privilegeId);
            }
        }


        /// <summary>
        /// Determines whether the logged on user is a member of the specified access group.
        /// Throws a NotLoggedOnException if no user is logged on.
        /// </summary>
        /// <param name="accessGroupId">The access group id.</param>
        /// <returns>
        /// <c>true</c> if the logged on user is a member of the specified access group; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAccessGroupMember(Guid accessGroupId)
        {
            if (!IsLoggedOn)
            {
                return false;
            }
            return LogonUserData.IsAccessGroupMember(accessGroupId);
        }

        /// <summary>
        /// Determines whether the logged on user is a member of the specified access group.
        /// Throws a NotLoggedOnException if no user is logged on.
        /// </summary>
        /// <param name="accessGroupOrUserId">The access group id or user id.</param>
        /// <returns>
        /// <c>true</c> if the logged on user is a member of the specified access group; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAccessGroupMemberOrSelf(Guid accessGroupOrUserId)
        {
            // Lets an ACL entry name either an access group or the user's own id.
            if (!IsLoggedOn)
            {
                return false;
            }
            if (LogonUserData.User.Id == accessGroupOrUserId)
            {
                return true;
            }
            return IsAccessGroupMember(accessGroupOrUserId);
        }

        /// <summary>
        /// Determines whether the currently logged on user has a specified privilege.
        /// </summary>
        /// <param name="accessControlList">The access control list.</param>
        /// <param name="privilegeId">The privilege id.</param>
        /// <returns><c>true</c> if this privilege is allowed, <c>false</c> otherwise.</returns>
        public static bool HasPrivilege(IEnumerable<IAccessControlEntry> accessControlList, string privilegeId)
        {
            // The scheduler and instrument server accounts bypass both the privilege and the list.
            if (IsLoggedOn)
            {
                if (LoggedOnUser.Id == UserManagerConst.USER_ID_SCHEDULER ||
                    LoggedOnUser.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER)
                {
                    return true;
                }
            }
            if (!HasPrivilege(privilegeId))
            {
                return false;
            }
            int count = 0;
            var applicableEntries = new List<IAccessControlEntry>();
            if (accessControlList != null)
            {
                foreach (var ace in accessControlList)
                {
                    ++count;
                    if (IsAccessGroupMemberOrSelf(ace.Identity.Id))
                    {
                        applicableEntries.Add(ace);
                    }
                }
            }

            // The count covers all entries, not only the applicable ones, so a list that exists
            // but has no entry for this user falls through and ends in false.
            if (count < 1)
            {
                // Missing or empty list -> full access rights.
                return HasPrivilege(privilegeId);
            }

            bool haveAllowed = false;
            bool haveDenied = false;
            foreach (var ace in applicableEntries)
            {
                // Roles are looked up in the current catalogs; an entry whose role is no longer
                // known cannot allow but still denies.
                Role role = FindRole(ace.Role.Id);
                if (role == null)
                {
                    if (ace.EntryType != AccessControlEntryType.Allow)
                    {
                        haveDenied = true;
                    }
                }
                else
                {
                    if (role.HasPrivilege(privilegeId))
                    {
                        if (ace.EntryType == AccessControlEntryType.Allow)
                        {
                            haveAllowed = true;
                        }
                        else
                        {
                            haveDenied = true;
                        }
                    }
                }
                if (haveDenied)
                {
                    break;
                }
            }
            if (haveDenied)
            {
                return false;
            }
            return haveAllowed;
        }

        public static void CheckPrivilege(IEnumerable<IAccessControlEntry> accessControlList, string privilegeId)
        {
            if (!HasPrivilege(accessControlList, privilegeId))
            {
                throw new MissingPrivilegeException(privilegeId);
            }
        }

        /// <summary>
        /// Scheduler and instrument server accounts always pass. A missing or empty list grants
        /// access; otherwise at least one entry must name one of the user's groups or the user.
        /// Entry type and role are not consulted, so a matching deny entry still counts as access
        /// here.
        /// </summary>
        public static bool HasAccess(IEnumerable<IAccessControlEntry> accessControlList)
        {
            if (IsLoggedOn)
            {
                if (LoggedOnUser.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER)
                {
                    return true;
                }
                if (LoggedOnUser.Id == UserManagerConst.USER_ID_SCHEDULER)
                {
                    return true;
                }
            }
            int count = 0;
            var applicableEntries = new List<IAccessControlEntry>();
            if (accessControlList != null)
            {
                foreach (var ace in accessControlList)
                {
                    ++count;
                    if (IsAccessGroupMemberOrSelf(ace.Identity.Id))
                    {
                        applicableEntries.Add(ace);
                    }
                }
            }
            if (count < 1)
            {
                // Missing or empty list -> full access rights.
                return true;
            }
            return applicableEntries.Count > 0;
        }

        /// <summary>
        /// Throws NotInAnyAccessGroupException when HasAccess is false.
        /// </summary>
        public static void CheckAccess(IEnumerable<IAccessControlEntry> accessControlList)
        {
            if (!HasAccess(accessControlList))
            {
                throw new NotInAnyAccessGroupException();
            }
        }

        /// <summary>
        /// The list is parsed first; null or empty text means no list and therefore only the plain
        /// privilege decides.
        /// </summary>
        public static bool HasPrivilege(string accessControlList, string privilegeId)
        {
            return HasPrivilege(ConvertACL(accessControlList), privilegeId);
        }

        /// <summary>
        /// Parses the list text and throws MissingPrivilegeException on failure.
        /// </summary>
        public static void CheckPrivilege(string accessControlList, string privilegeId)
        {
            CheckPrivilege(ConvertACL(accessControlList), privilegeId);
        }

        /// <summary>
        /// Null or empty list text grants access.
        /// </summary>
        public static bool HasAccess(string accessControlList)
        {
            return HasAccess(ConvertACL(accessControlList));
        }

        /// <summary>
        /// Parses the list text and throws NotInAnyAccessGroupException when no entry applies.
        /// </summary>
        public static void CheckAccess(string accessControlList)
        {
            CheckAccess(ConvertACL(accessControlList));
        }

        /// <summary>
        /// Verifies the specified LDAP user credentials. 
        /// </summary>
        /// <param name="username">User name.</param>
        /// <param name="password">User password.</param>
        /// <param name="domains">domain name.</param>
        /// <returns>true if user is valid, false otherwise.</returns>
        public static bool VerifyLDAPCredentials(string username, string password, string domains)
        {
            // The server checks the credentials; no logon state here is changed.
            var verifyLDAPCommand = new VerifyLDAPCommand(username, password, domains);
            var verifyLDAPResult = ServiceConnection.VerifyLDAP(verifyLDAPCommand);
            return verifyLDAPResult.Successful;
        }

        /// <summary>
        /// Reports a wrong logon password so the server can count it and possibly lock the account.
        /// The local record copies the server's counter, and IsLocked can only become true here,
        /// never false again. With user mode off or in unit tests the server is skipped and false
        /// is returned.
        /// </summary>
        internal static bool NotifyWrongLogonPassword(UserData user)
        {
            if (!IsUserModeEnabled)
            {
                return false;
            }
            if (m_IsUnitTest)
            {
                return false;
            }
            var command = new PasswordNotificationCommand(user.Id, false, false);
            var result = ServiceConnection.PasswordNotification(command);
            user.LogonPassword.IsLocked |= result.HasBeenLocked;
            user.LogonPassword.WrongTries = result.NewCounterValue;
            return result.HasBeenLocked;
        }

        /// <summary>
        /// Reports a correct logon password and resets the local counter to 0; skipped with user
        /// mode off or in unit tests.
        /// </summary>
        internal static void NotifyCorrectLogonPassword(UserData user)
        {
            if (!IsUserModeEnabled)
            {
                return;
            }
            if (m_IsUnitTest)
            {
                return;
            }
            var command = new PasswordNotificationCommand(user.Id, false, true);
            ServiceConnection.PasswordNotification(command);
            user.LogonPassword.WrongTries = 0;
        }

        /// <summary>
        /// Signature-password counterpart of NotifyWrongLogonPassword, with the first flag set to
        /// true.
        /// </summary>
        internal static bool NotifyWrongSignaturePassword(UserData user)
        {
            if (!IsUserModeEnabled)
            {
                return false;
            }
            if (m_IsUnitTest)
            {
                return false;
            }
            var command = new PasswordNotificationCommand(user.Id, true, false);
            var result = ServiceConnection.PasswordNotification(command);
            user.SignaturePassword.IsLocked |= result.HasBeenLocked;
            user.SignaturePassword.WrongTries = result.NewCounterValue;
            return result.HasBeenLocked;
        }

        /// <summary>
        /// Signature-password counterpart of NotifyCorrectLogonPassword; the local counter goes
        /// back to 0.
        /// </summary>
        internal static void NotifyCorrectSignaturePassword(UserData user)
        {
            if (!IsUserModeEnabled)
            {
                return;
            }
            if (m_IsUnitTest)
            {
                return;
            }
            var command = new PasswordNotificationCommand(user.Id, true, true);
            ServiceConnection.PasswordNotification(command);
            user.SignaturePassword.WrongTries = 0;
        }

        #endregion HasPrivilege

        #region User Profile

        /// <summary>
        /// Looks up the profile of the current profile id. On a miss, unit tests get an empty
        /// profile, otherwise the server is asked when it supports profiles, and any null result
        /// becomes an empty profile. The result is cached even when empty, so the server is asked
        /// at most once per id until a refresh or logoff removes it.
        /// </summary>
        private static UserProfile UserProfileOfLoggedOnUser
        {
            get
            {
                if (m_UserProfiles == null)
                {
                    m_UserProfiles = new Dictionary<UserProfileId, UserProfile>();
                }
                UserProfileId id = MakeProfileUserIdFromLoggedOnUser();
                UserProfile userProfile;
                m_UserProfiles.TryGetValue(id, out userProfile);

                if (userProfile == null)
                {
                    if (m_IsUnitTest)
                    {
                        userProfile = new UserProfile();
                    }
                    else if (AreUserProfilesSupported)
                    {
                        userProfile = ServiceConnection.GetUserProfile(id);
                    }
                    if (userProfile == null)
                    {
                        userProfile = new UserProfile();
                    }
                    m_UserProfiles[id] = userProfile;
                }
                return userProfile;
            }
        }

        /// <summary>
        /// A user-mode logon is keyed by user id; otherwise the Windows domain and user name are
        /// used, so operating system logons share a profile per Windows account.
        /// </summary>
        private static UserProfileId MakeProfileUserIdFromLoggedOnUser()
        {
            if (IsUserModeEnabled && IsLoggedOn)
            {
                return new UserProfileId(LoggedOnUser.Id);
            }
            return new UserProfileId(Environment.UserDomainName, Environment.UserName);
        }

        #region User profile settings

        /// <summary>
        /// Does nothing when nobody is logged on or in service mode. Otherwise the setting is
        /// written into the cached profile and only that one record is sent to the server.
        /// </summary>
        public static void WriteUserProfileSetting(string settingName, Object settingObject)
        {
            if (settingName == null)
            {
                throw new ArgumentNullException(nameof(settingName));
            }
            if (settingObject == null)
            {
                throw new ArgumentNullException(nameof(settingObject));
            }
            if (!IsLoggedOn)
            {
                // Do not use the user profile. This does not work when operating system user is not
                // in sync with chromeleon user.
                return;
            }
            if (m_IsServiceModeLogon)
            {
                // Do not use the user profile. This does not work when operating system user is not
                // in sync with chromeleon user.
                return;
            }
            var userProfile = UserProfileOfLoggedOnUser;
            var setting = userProfile.Records.WriteSetting(settingName, settingObject);
            var command = new ManageUserProfilesCommand();
            var id = MakeProfileUserIdFromLoggedOnUser();
            command.AddRecordToWrite(id, setting);
            ServiceConnection.ManageUserProfiles(command);
        }

        /// <summary>
        /// Always sends the record to the server, even without a logon; the cached profile is
        /// updated too only when the id is the current user's.
        /// </summary>
        public static void WriteUserProfileSetting(UserProfileId profileId, string settingName, Object settingObject)
        {
            if (profileId == null)
            {
                throw new ArgumentNullException(nameof(profileId));
            }
            if (settingName == null)
            {
                throw new ArgumentNullException(nameof(settingName));
            }
            if (settingObject == null)
            {
                throw new ArgumentNullException(nameof(settingObject));
            }
            if (profileId.Equals(MakeProfileUserIdFromLoggedOnUser()))
            {
                var userProfile = UserProfileOfLoggedOnUser;
                userProfile.Records.WriteSetting(settingName, settingObject);
            }
            var setting = new UserProfileRecord(settingName, settingObject);
            var command = new ManageUserProfilesCommand();
            command.AddRecordToWrite(profileId, setting);
            ServiceConnection.ManageUserProfiles(command);
        }

        /// <summary>
        /// Reads only the cached profile, loading it on first use; false means no logon, service
        /// mode or a missing setting.
        /// </summary>
        public static bool ReadUserProfileSetting(string settingName, Object settingObject)
        {
            if (settingName == null)
            {
                throw new ArgumentNullException(nameof(settingName));
            }
            if (settingObject == null)
            {
                throw new ArgumentNullException(nameof(settingObject));
            }
            if (!IsLoggedOn)
            {
                // Do not use the user profile. This does not work when operating system user is not
                // in sync with chromeleon user.
                return false;
            }
            if (m_IsServiceModeLogon)
            {
                // Do not use the user profile. This does not work when operating system user is not
                // in sync with chromeleon user.
                return false;
            }
            var userProfile = UserProfileOfLoggedOnUser;
            if (userProfile == null)
            {
                return false;
            }
            return userProfile.Records.ReadSetting(settingName, settingObject);
        }

        /// <summary>
        /// Removes the setting from the cached profile and on the server; skipped when nobody is
        /// logged on or in service mode.
        /// </summary>
        public static bool DeleteUserProfileSetting(string settingName)
        {
            if (settingName == null)
            {
                throw new ArgumentNullException(nameof(settingName));
            }
            if (!IsLoggedOn)
            {
                // Do not use the user profile. This does not work when operating system user is not
                // in sync with chromeleon user.
                return false;
            }
            if (m_IsServiceModeLogon)
            {
                // Do not use the user profile. This does not work when operating system user is not
                // in sync with chromeleon user.
                return false;
            }
            var userProfile = UserProfileOfLoggedOnUser;
            if (userProfile != null)
            {
                userProfile.Records.DeleteRecord(settingName);
            }
            var command = new ManageUserProfilesCommand();
            var id = MakeProfileUserIdFromLoggedOnUser();
            command.AddRecordToDelete(id, settingName);
            ServiceConnection.ManageUserProfiles(command);
            return false;
        }

        /// <summary>
        /// Asks the access wrapper directly rather than walking the server chain like
        /// IsFeatureSupportedByUserManagementServer.
        /// </summary>
        public static bool AreUserProfilesSupported
        {
            get
            {
                return CmUserAccess.IsFeatureSupported("User Profiles");
            }
        }

        /// <summary>
        /// Drops only the current user's cached profile so the next profile access reloads it.
        /// </summary>
        public static void RefreshCurrentUserProfile()
        {
            if (!IsLoggedOn)
            {
                return;
            }
            if (m_UserProfiles == null)
            {
                return;
            }
            var id = MakeProfileUserIdFromLoggedOnUser();
            m_UserProfiles.Remove(id);
        }

        /// <summary>
        /// Drops every cached profile; each is reloaded on its next use.
        /// </summary>
        public static void RefreshAllUserProfiles()
        {
            if (m_UserProfiles == null)
            {
                return;
            }
            m_UserProfiles.Clear();
        }

        #endregion User profile settings

        #endregion User Profile

        #region Client attributes

        /// <summary>
        /// A null feature set unfreezes; otherwise a license request is built from the features and
        /// then returned by RequestedLicenses.
        /// </summary>
        public static void FreezeLicenseRequest(LicenseManagement.IFeatureSet features)
        {
            if (features == null)
            {
                UnfreezeLicenseRequest();
            }
            else
            {
                m_FrozenLicenseRequest = new LicenseManagement.LicenseFlagAssignments(features);
            }
        }

        public static void UnfreezeLicenseRequest()
        {
            m_FrozenLicenseRequest = null;
        }

        /// <summary>
        /// Servers without admin audit trail support get a history entry using LoggedOnUserName,
        /// which may come from any logon slot. Otherwise an audit record is written in the Logon
        /// slot of the given unit; user fields are filled only from the global logon and stay unset
        /// when nobody is logged on globally.
        /// </summary>
        public static void AddLogonFailedHistory(Guid orgUnit, string comment)
        {
            // This is called if the logon fails (wrong password/name).
            if (!AdminAuditTrail.IsAdminAuditTrailSupported)
            {
                var entry = new HistoryEntry();
                entry.Action = "FailedLogon";
                entry.AffectedObject = LoggedOnUserName;
                entry.Comment = comment;
                ServiceConnection.AddHistory(new AddHistoryCommand(orgUnit, entry));
            }
            else
            {
                var auditTrailRecord = new AdminAuditTrailRecord(true);
                auditTrailRecord.Operation = "FailedLogon";
                auditTrailRecord.AdditionalInformation = comment;
                if (m_GlobalLogonUserData != null)
                {
                    auditTrailRecord.UserId = m_GlobalLogonUserData.User.Id;
                    auditTrailRecord.UserName = m_GlobalLogonUserData.User.Name;
                    auditTrailRecord.AffectedObject = m_GlobalLogonUserData.User.Name;
                }
                var auditTrailSlot = new AdminAuditTrailSlot("Logon", orgUnit);
                AdminAuditTrail.AddRecord(auditTrailSlot, auditTrailRecord, null, true, true);
            }
        }

        #endregion Client attributes

        #region User management server meta data

        /// <summary>
        /// Fetched from the server when missing, otherwise the copy from DoLogon or an earlier read
        /// is returned; logoff does not clear it.
        /// </summary>
        public static UserServerInfo UserServerInfo
        {
            get
            {
                if (m_UserServerInfo == null)
                {
                    var command = new GetCmUserDataCommand();
                    command.WantServerInfo = true;
                    var result = ServiceConnection.GetCmUserData(command);
                    m_UserServerInfo = result.ServerInfo;
                }
                return m_UserServerInfo;
            }
        }

        /// <summary>
        /// Walks the outer server info and each InnerServerInfo; every level must support the
        /// feature. Outer supporting it but inner not gives false. A null server info passes the
        /// loop and yields true.
        /// </summary>
        public static bool IsFeatureSupportedByUserManagementServer(string featureId)
        {
            for (var item = UserServerInfo; item != null; item = item.InnerServerInfo)
            {
                if (!item.IsFeatureSupported(featureId))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion User management server meta data

        #region User database policies

        /// <summary>
        /// Empties the user database policy cache so every unit is fetched again on next use.
        /// </summary>
        public static void RefreshUserDatabasePolicies()
        {
            UserDatabasePoliciesCache.Clear();
        }

        public static void RefreshUserDatabasePolicies(Guid orgUnitId, UserDatabasePolicies freshPolicies = null)
        {
            UserDatabasePoliciesCache.RefreshUserDatabasePolicies(orgUnitId, freshPolicies);
        }

        /// <summary>
        /// Older servers know only the common unit's policies; a missing result or entry yields
        /// default policies rather than null.
        /// </summary>
        private static UserDatabasePolicies GetUserDbPolicies_CompatibilityBeforeOrgUnitPolicies()
        {
            var command = new GetCmUserDataCommand();
            command.WantPolicies = true;
            var result = ServiceConnection.GetCmUserData(command);
            if (result.UserDbPolicies == null)
            {
                return new UserDatabasePolicies();
            }
            PoliciesSet policies;
            if (!result.UserDbPolicies.TryGetValue(OrgUnit.CommonOrgUnit.Id, out policies))
            {
                return new UserDatabasePolicies();
            }
            return new UserDatabasePolicies(policies);
        }

        /// <summary>
        /// Asks for one unit and returns null when the server has no entry for it.
        /// </summary>
        private static UserDatabasePolicies GetUserDbPolicies_NewFormatAfterOrgUnitPolicies(Guid orgUnitId)
        {
            var command = new GetCmUserDataCommand();
            command.WantOrgUnitPolicies = new Guid[] { orgUnitId };
            var result = ServiceConnection.GetCmUserData(command);
            PoliciesSet policies;
            if (result.UserDbPolicies.TryGetValue(orgUnitId, out policies))
            {
                return new UserDatabasePolicies(policies);
            }
            return null;
        }

        /// <summary>
        /// The common unit uses its own policies. Any other unit gets the common policies merged
        /// with its own, built once and stored as the unit's effective policies. Its own part may
        /// be null when the server does not support per-unit policies.
        /// </summary>
        public static UserDatabasePolicies GetEffectiveUserDatabasePoliciesOfOrgUnit(Guid orgUnitId)
        {
            if (orgUnitId == OrgUnit.CommonOrgUnit.Id)
            {
                return PoliciesOfCommonOrgUnit;
            }
            UserDatabasePolicies policies;
            UserDatabasePoliciesCache.TryGetEffectivePoliciesOfOrgUnit(orgUnitId, out policies);
            if (policies == null)
            {
                policies = new UserDatabasePolicies(PoliciesOfCommonOrgUnit, GetUserDatabasePolicies(orgUnitId));
                UserDatabasePoliciesCache.SetEffectivePoliciesOfOrgUnit(orgUnitId, policies);
            }
            return policies;
        }

        /// <summary>
        /// Order: cache, then unit test defaults, then server. In unit tests the common unit's
        /// policies are returned whatever id is asked for, created on demand. Servers without
        /// "OrgUnit Policies" answer only for the common unit; other ids return null without being
        /// cached. Any fetched result is stored in the cache.
        /// </summary>
        public static UserDatabasePolicies GetUserDatabasePolicies(Guid orgUnitId)
        {
            UserDatabasePolicies policies;
            if (UserDatabasePoliciesCache.TryGetPoliciesOfOrgUnit(orgUnitId, out policies))
            {
                return policies;
            }

            if (m_IsUnitTest)
            {
                if (!UserDatabasePoliciesCache.TryGetPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id, out policies))
                {
                    policies = new UserDatabasePolicies();
                    UserDatabasePoliciesCache.SetPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id, policies);
                }
                return policies;
            }

            if (!IsFeatureSupportedByUserManagementServer("OrgUnit Policies"))
            {
                if (orgUnitId != OrgUnit.CommonOrgUnit.Id)
                {
                    return null;
                }
                policies = GetUserDbPolicies_CompatibilityBeforeOrgUnitPolicies();
            }
            else
            {
                policies = GetUserDbPolicies_NewFormatAfterOrgUnitPolicies(orgUnitId);
            }
            UserDatabasePoliciesCache.SetPoliciesOfOrgUnit(orgUnitId, policies);
            return policies;
        }

        /// <summary>
        /// Gets all relevant user database policies of current active organizational unit.
        /// </summary>
        /// <value>
        /// All relevant user database policies of current active organizational unit.
        /// </value>
        public static UserDatabasePolicies Policies
        {
            // Follows ActiveOrgUnitId, so the result changes with the logged-on user's unit.
            get
            {
                return GetEffectiveUserDatabasePoliciesOfOrgUnit(ActiveOrgUnitId);
            }
        }

        /// <summary>
        /// Gets all relevant policies of the organizational unit <Global>.
        /// </summary>
        /// <value>
        /// All relevant policies of the organizational unit <Global>.
        /// </value>
        public static UserDatabasePolicies PoliciesOfCommonOrgUnit
        {
            // Throws instead of returning null, so callers get the common policies or an error.
            get
            {
                var policies = GetUserDatabasePolicies(OrgUnit.CommonOrgUnit.Id);
                if (policies == null)
                {
                    throw new UserManagementException("Failed to get user database policies from user management.", (int)UserManagementError.CmUserGeneral);
                }
                return policies;
            }
        }

        #endregion User database policies

        #region Global policies

        /// <summary>
        /// Empties the cache; in unit tests the common unit's defaults are seeded again because no
        /// server supplies them.
        /// </summary>
        public static void RefreshGlobalPolicies()
        {
            GlobalPoliciesCache.Clear();
            if (m_IsUnitTest)
            {
                var policies = new GlobalPolicies();
                GlobalPoliciesCache.SetPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id, policies);
            }
        }

        /// <summary>
        /// Updates the cache entry for one unit, optionally with policies already in hand.
        /// </summary>
        public static void RefreshGlobalPolicies(Guid orgUnitId, GlobalPolicies freshPolicies = null)
        {
            GlobalPoliciesCache.RefreshGlobalPolicies(orgUnitId, freshPolicies);
        }

        /// <summary>
        /// Gets all relevant security settings.
        /// </summary>
        /// <value>
        /// All relevant security settings.
        /// </value>
        public static GlobalPolicies GlobalPolicies
        {
            // Effective policies of the active unit, merged with the common unit's when they
            // differ.
            get
            {
                return GetEffectiveGlobalPoliciesOfOrgUnit(ActiveOrgUnitId);
            }
        }

        public static GlobalPolicies GetEffectiveGlobalPoliciesOfOrgUnit(Guid orgUnitId)
        {
            if (orgUnitId == OrgUnit.CommonOrgUnit.Id)
            {
                return GlobalPoliciesOfCommonOrgUnit;
            }
            GlobalPolicies policies;
            // The cache holds merged results separately from raw per-unit policies.
            GlobalPoliciesCache.TryGetEffectivePoliciesOfOrgUnit(orgUnitId, out policies);
            if (policies == null)
            {
                // This is the case only for organizational units other than Common.
                // Here we let the policies of common become effective by using them as the base
                // of the policies of the given organizational unit.
                policies = new GlobalPolicies(GlobalPoliciesOfCommonOrgUnit, GetGlobalPolicies(orgUnitId));
                GlobalPoliciesCache.SetEffectivePoliciesOfOrgUnit(orgUnitId, policies);
            }
            return policies;
        }

        /// <summary>
        /// Gets all relevant security settings for organizational unit Common.
        /// </summary>
        /// <value>
        /// All relevant security settings for organizational unit Common.
        /// </value>
        public static GlobalPolicies GlobalPoliciesOfCommonOrgUnit
        {
            // IsUserModeEnabled reads UserModeEnabled from here on first use, so a failure to get
            // these policies surfaces from that property.
            get
            {
                var policies = GetGlobalPolicies(OrgUnit.CommonOrgUnit.Id);
                if (policies == null)
                {
                    throw new UserManagementException("Failed to get global policies from user management.", (int)UserManagementError.CmUserGeneral);
                }
                return policies;
            }
        }

        /// <summary>
        /// Gets security settings of organization unit to which this computer is assigned.
        /// </summary>
        /// <value>
        /// The security settings of organization unit to which this computer is assigned.
        /// </value>
        public static GlobalPolicies GlobalPoliciesOfComputer
        {
            // Uses the computer default unit even while a user of another unit is logged on.
            get
            {
                s_Log.Debug("GlobalPoliciesOfComputer - ComputerDefaultOrgUnitId = " + ComputerDefaultOrgUnitId.ToString());
                return GetEffectiveGlobalPoliciesOfOrgUnit(ComputerDefaultOrgUnitId);
            }
        }

        /// <summary>
        /// Older servers return policies in an older form, which are converted into a policy set
        /// and wrapped.
        /// </summary>
        private static GlobalPolicies GetGlobalPolicies_CompatibilityBeforeOrgUnitPolicies()
        {
            var command = new GetGlobalPoliciesCommand();
            command.SetWantAll();
            var result = ServiceConnection.GetGlobalPolicies(command);
            var policies = result.ConvertOldPoliciesToPoliciesSet();
            return new GlobalPolicies(policies);
        }

        /// <summary>
        /// Null when the server's reply has no policies for the unit.
        /// </summary>
        private static GlobalPolicies GetGlobalPolicies_NewFormatAfterOrgUnitPolicies(Guid orgUnitId)
        {
            var command = new GetGlobalPoliciesCommand(new Guid[] { orgUnitId });
            var result = ServiceConnection.GetGlobalPolicies(command);
            return result.TryGetPoliciesOf(orgUnitId);
        }

        /// <summary>
        /// Same cache, unit test and server sequence as GetUserDatabasePolicies, for global
        /// policies.
        /// </summary>
        public static GlobalPolicies GetGlobalPolicies(Guid orgUnitId)
        {
            GlobalPolicies policies;
            if (GlobalPoliciesCache.TryGetPoliciesOfOrgUnit(orgUnitId, out policies))
            {
                return policies;
            }

            if (m_IsUnitTest)
            {
                if (!GlobalPoliciesCache.TryGetPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id, out policies))
                {
                    policies = new GlobalPolicies();
                    GlobalPoliciesCache.SetPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id, policies);
                }
                return policies;
            }

            if (!IsFeatureSupportedByUserManagementServer("OrgUnit Policies"))
            {
                if (orgUnitId != OrgUnit.CommonOrgUnit.Id)
                {
                    return null;
                }
                policies = GetGlobalPolicies_CompatibilityBeforeOrgUnitPolicies();
            }
            else
            {
                policies = GetGlobalPolicies_NewFormatAfterOrgUnitPolicies(orgUnitId);
            }
            GlobalPoliciesCache.SetPoliciesOfOrgUnit(orgUnitId, policies);
            return policies;
        }

        /// <summary>
        /// Prefers the binary file and falls back to the other format; no file at all gives default
        /// policies. Read policies are upgraded to the newest version before being wrapped.
        /// </summary>
        private static GlobalPolicies ReadGlobalPoliciesFromLocalHost(OrgUnitMountInfo mountInfo)
        {
            var policies = CmUserFileAccess.ReadGlobalPoliciesBinary(mountInfo);
            if (policies == null)
            {
                policies = CmUserFileAccess.ReadGlobalPolicies(mountInfo);
            }
            if (policies == null)
            {
                return new GlobalPolicies();
            }
            policies.UpdateToNewestVersion();
            return new GlobalPolicies(policies.Policies);
        }

        /// <summary>
        /// Reads policies from this computer's files without any server. Missing core data gives
        /// defaults; the common unit uses an empty mount info; any other unit must be mounted, or
        /// UserManagementException is thrown.
        /// </summary>
        private static GlobalPolicies ReadGlobalPoliciesFromLocalHost(Guid orgUnitId)
        {
            var coreData = ReadLocalCoreData();
            if (coreData == null)
            {
                return new GlobalPolicies();
            }
            if (orgUnitId == OrgUnit.CommonOrgUnit.Id)
            {
                return ReadGlobalPoliciesFromLocalHost(new OrgUnitMountInfo());
            }
            foreach (var mountInfo in coreData.MountedOrgUnits)
            {
                if (mountInfo.OrgUnit.Id == orgUnitId)
                {
                    return ReadGlobalPoliciesFromLocalHost(mountInfo);
                }
            }
            throw new UserManagementException(UserManagementResources.ERR_INVALID_ORG_UNIT, (int)UserManagementError.CmUserInvalidOrgUnit);
        }

        /// <summary>
        /// Merges the common unit's local policies with the unit's own, reading the common ones
        /// even when only another unit is asked for.
        /// </summary>
        private static GlobalPolicies ReadEffectiveGlobalPoliciesFromLocalHost(Guid orgUnitId)
        {
            var policiesOfCommonOrgUnit = ReadGlobalPoliciesFromLocalHost(OrgUnit.CommonOrgUnit.Id);
            if (orgUnitId == OrgUnit.CommonOrgUnit.Id)
            {
                return policiesOfCommonOrgUnit;
            }
            var policiesOfOrgUnit = ReadGlobalPoliciesFromLocalHost(orgUnitId);
            return new GlobalPolicies(policiesOfCommonOrgUnit, policiesOfOrgUnit);
        }

        /// <summary>
        /// Empty or local computer names read local files; otherwise a temporary remote module is
        /// started and always shut down in the finally block. The result is the unit's own
        /// policies, unmerged and uncached.
        /// </summary>
        public static GlobalPolicies GetGlobalPoliciesOf(string computerName, Guid orgUnitId)
        {
            var isLocalHost = string.IsNullOrEmpty(computerName) || UserManagerConst.IsLocalHostAddress(computerName);
            if (isLocalHost)
            {
                return ReadGlobalPoliciesFromLocalHost(orgUnitId);
            }
            var module = new CmUserRemoteModule(computerName);
            module.StartUp();
            try
            {
                var access = new CmUserAccess(module);
                return access.GetGlobalPolicies(orgUnitId);
            }
            finally
            {
                if (module != null)
                {
                    module.ShutDown();
                }
            }
        }

        /// <summary>
        /// Returns merged policies from local files or a temporary remote module. Remote servers
        /// without "OrgUnit Policies", or without policies for the unit, give the common unit's
        /// policies alone.
        /// </summary>
        public static GlobalPolicies GetEffectiveGlobalPoliciesOf(string computerName, Guid orgUnitId)
        {
            var isLocalHost = string.IsNullOrEmpty(computerName) || UserManagerConst.IsLocalHostAddress(computerName);
            if (isLocalHost)
            {
                return ReadEffectiveGlobalPoliciesFromLocalHost(orgUnitId);
            }
            var module = new CmUserRemoteModule(computerName);
            module.StartUp();
            try
            {
                var access = new CmUserAccess(module);
                var policiesOfCommonOrgUnit = access.GetGlobalPolicies(OrgUnit.CommonOrgUnit.Id);
                if (orgUnitId == OrgUnit.CommonOrgUnit.Id)
                {
                    return policiesOfCommonOrgUnit;
                }
                if (!access.IsFeatureSupported("OrgUnit Policies"))
                {
                    return policiesOfCommonOrgUnit;
                }
                var policiesOfOrgUnit = access.GetGlobalPolicies(orgUnitId);
                if (policiesOfOrgUnit == null)
                {
                    return policiesOfCommonOrgUnit;
                }
                return new GlobalPolicies(policiesOfCommonOrgUnit, policiesOfOrgUnit);
            }
            finally
            {
                if (module != null)
                {
                    module.ShutDown();
                }
            }
        }

        #endregion Global policies

        #region Organizational units

        /// <summary>
        /// Rebuilds the unit dictionary. The common unit is added first and server entries with its
        /// id are skipped, so the built-in common object is kept. A resolved computer default unit
        /// is added when missing, which keeps a locally created unit findable by id.
        /// </summary>
        private static void InitializeOrgUnitDict(IEnumerable<OrgUnit> units)
        {
            m_OrgUnits = new Dictionary<Guid, OrgUnit>();
            m_OrgUnits.Add(OrgUnit.CommonOrgUnit.Id, OrgUnit.CommonOrgUnit);
            if (units != null)
            {
                foreach (var unit in units)
                {
                    if (unit.Id != OrgUnit.CommonOrgUnit.Id)
                    {
                        m_OrgUnits[unit.Id] = unit;
                    }
                }
            }

            // Add the computer default org unit as well
            if (m_ComputerDefaultOrgUnit != null &&
                !m_OrgUnits.ContainsKey(m_ComputerDefaultOrgUnit.Id))
            {
                m_OrgUnits.Add(m_ComputerDefaultOrgUnit.Id, m_ComputerDefaultOrgUnit);
            }
        }

        /// <summary>
        /// Servers without org unit support give a dictionary with only the common unit (and the
        /// computer default unit if resolved).
        /// </summary>
        private static void RefreshOrgUnits()
        {
            if (!AreOrgUnitsSupported)
            {
                InitializeOrgUnitDict(null);
                return;
            }
            var command = new GetCmUserDataCommand();
            command.WantOrgUnits = true;
            var userData = ServiceConnection.GetCmUserData(command);
            InitializeOrgUnitDict(userData.OrgUnits);
        }

        public static bool AreOrgUnitsSupported
        {
            get
            {
                return IsFeatureSupportedByUserManagementServer("OrgUnits");
            }
        }

        /// <summary>
        /// Requires user mode on, org unit support in every server in the chain, and the
        /// OrgUnitsEnabled flag of the common unit's global policies.
        /// </summary>
        public static bool AreOrgUnitsEnabled
        {
            get
            {
                if (!IsUserModeEnabled)
                {
                    return false;
                }
                if (!AreOrgUnitsSupported)
                {
                    return false;
                }
                return GlobalPoliciesOfCommonOrgUnit.OrgUnitsEnabled;
            }
        }

        /// <summary>
        /// The logged-on user's unit when someone is logged on, otherwise the computer default
        /// unit; LoggedOnUser is read only after IsLoggedOn so it cannot throw here.
        /// </summary>
        public static Guid ActiveOrgUnitId
        {
            get
            {
                if (IsLoggedOn && LoggedOnUser != null)
                {
                    return LoggedOnUser.OrgUnit;
                }
                return ComputerDefaultOrgUnitId;
            }
        }

        public static OrgUnit ActiveOrgUnit
        {
            get
            {
                return GetOrgUnit(ActiveOrgUnitId);
            }
        }

        /// <summary>
        /// Falls back to the common unit's constant id when no default unit has been resolved.
        /// </summary>
        public static Guid ComputerDefaultOrgUnitId
        {
            get
            {
                UpdateComputerDefaultOrgUnitIfDirty();
                if (m_ComputerDefaultOrgUnit == null)
                {
                    return UserManagerConst.COMMON_ORG_UNIT_ID;
                }
                return m_ComputerDefaultOrgUnit.Id;
            }
        }

        /// <summary>
        /// Falls back to the common unit object when no default unit has been resolved.
        /// </summary>
        public static OrgUnit ComputerDefaultOrgUnit
        {
            get
            {
                UpdateComputerDefaultOrgUnitIfDirty();
                if (m_ComputerDefaultOrgUnit != null)
                {
                    return m_ComputerDefaultOrgUnit;
                }
                return OrgUnit.CommonOrgUnit;
            }
        }

        /// <summary>
        /// Resolves the name from InitComputerDefaultOrgUnit once. Without a name the common unit
        /// stays in effect. Otherwise org units are loaded if needed and the first unit matching
        /// the name is taken. An unknown name gets a new OrgUnit with a fresh random id, kept until
        /// the next InitComputerDefaultOrgUnit.
        /// </summary>
        private static void UpdateComputerDefaultOrgUnitIfDirty()
        {
            if (m_ComputerDefaultOrgUnit != null)
            {
                return;
            }
            if (string.IsNullOrEmpty(m_ComputerDefaultOrgUnitNameFromDiscovery))
            {
                s_Log.Debug("No computer default OrgUnit set from discovery, remaining at <Global>");
                return;
            }
            if (m_OrgUnits == null)
            {
                RefreshOrgUnits();
            }
            foreach (var candidate in m_OrgUnits.Values)
            {
                if (candidate.HasName(m_ComputerDefaultOrgUnitNameFromDiscovery))
                {
                    m_ComputerDefaultOrgUnit = candidate;
                    return;
                }
            }
            m_ComputerDefaultOrgUnit = new OrgUnit(Guid.NewGuid(), m_ComputerDefaultOrgUnitNameFromDiscovery, string.Empty);
        }

        public static bool InitialisedComputerDefaultOrgUnit
        {
            get { return m_InitialisedComputerDefaultOrgUnit; }
        }

        /// <summary>
        /// Stores the name and forgets the resolved unit, so the next read resolves the new name; a
        /// null name leaves the computer on the common unit.
        /// </summary>
        public static void InitComputerDefaultOrgUnit(string orgUnitName)
        {
            m_ComputerDefaultOrgUnitNameFromDiscovery = orgUnitName;
            m_ComputerDefaultOrgUnit = null;
            m_InitialisedComputerDefaultOrgUnit = true;
            s_Log.DebugFormat("ComputerDefaultOrgUnit = {0}", orgUnitName ?? "(null)");
        }

        /// <summary>
        /// The common id never triggers a server call. An unknown id returns a placeholder named
        /// after the id's text, which is not added to the dictionary.
        /// </summary>
        public static OrgUnit GetOrgUnit(Guid id)
        {
            if (id == OrgUnit.CommonOrgUnit.Id)
            {
                return OrgUnit.CommonOrgUnit;
            }
            if (m_OrgUnits == null)
            {
                RefreshOrgUnits();
            }
            if (m_OrgUnits == null ||
                !m_OrgUnits.ContainsKey(id))
            {
                return new OrgUnit(id, id.ToString(), null);
            }
            return m_OrgUnits[id];
        }

        /// <summary>
        /// Matches the common unit's name first, then scans the loaded units by HasName; null when
        /// nothing matches.
        /// </summary>
        public static OrgUnit TryGetOrgUnit(string name)
        {
            if (OrgUnit.CommonOrgUnit.HasName(name))
            {
                return OrgUnit.CommonOrgUnit;
            }
            if (m_OrgUnits == null)
            {
                RefreshOrgUnits();
                if (m_OrgUnits == null)
                {
                    return null;
                }
            }
            foreach (var kvp in m_OrgUnits)
            {
                if (kvp.Value.HasName(name))
                {
                    return kvp.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Null for an unknown name; the common unit's name gives its id.
        /// </summary>
        public static Guid? TryGetOrgUnitId(string name)
        {
            var unit = TryGetOrgUnit(name);
            if (unit == null)
            {
                return null;
            }
            return unit.Id;
        }

        /// <summary>
        /// Loads the units on first use and returns the dictionary's live values.
        /// </summary>
        public static IEnumerable<OrgUnit> OrgUnits
        {
            get
            {
                if (m_OrgUnits == null)
                {
                    RefreshOrgUnits();
                }
                return m_OrgUnits.Values;
            }
        }

        #region Organizational units of user management servers (remote or local)

        /// <summary>
        /// Reads the binary core data first and falls back to the other format; null when neither
        /// exists.
        /// </summary>
        private static CmUserCoreData ReadLocalCoreData()
        {
            CmUserCoreData coreData = CmUserFileAccess.ReadCoreDataBinary();
            if (coreData == null)
            {
                coreData = CmUserFileAccess.ReadCoreData();
            }
            return coreData;
        }

        /// <summary>
        /// Lists the units mounted on this computer only when the local common policies enable both
        /// user mode and org units; otherwise, or without core data, only the common unit is
        /// returned. Entries without a unit are skipped, duplicates collapse by id, and the common
        /// unit is always present.
        /// </summary>
        private static IEnumerable<OrgUnit> ReadOrgUnitsFromLocalHost()
        {
            var coreData = ReadLocalCoreData();
            if (coreData == null)
            {
                return new OrgUnit[] { OrgUnit.CommonOrgUnit };
            }

            // Check if organization units are active
            var orgUnitsActive = false;
            var policiesOfCommonOrgUnit = CmUserFileAccess.ReadGlobalPoliciesOfCommonOrgUnit();
            var globalPolicies = policiesOfCommonOrgUnit == null ? null : new GlobalPolicies(policiesOfCommonOrgUnit.Policies);
            if (globalPolicies != null)
            {
                if (globalPolicies.UserModeEnabled)
                {
                    orgUnitsActive = globalPolicies.OrgUnitsEnabled;
                }
            }
            if (!orgUnitsActive)
            {
                return new OrgUnit[] { OrgUnit.CommonOrgUnit };
            }
            var res = new Dictionary<Guid, OrgUnit>();
            foreach (var mountInfo in coreData.MountedOrgUnits)
            {
                if (mountInfo.OrgUnit == null)
                {
                    continue;
                }
                res[mountInfo.OrgUnit.Id] = mountInfo.OrgUnit;
            }
            res[OrgUnit.CommonOrgUnit.Id] = OrgUnit.CommonOrgUnit;
            return res.Values;
        }

        /// <summary>
        /// For a remote computer, returns null when any server in its chain lacks org unit support,
        /// unlike the local path which never returns null. Only the common unit is returned unless
        /// org units are active. The unit's own policies are preferred for that test; when missing,
        /// the older security policies decide by OrgUnitsEnabled alone.
        /// </summary>
        public static IEnumerable<OrgUnit> GetOrgUnitsOf(string computerName)
        {
            var isLocalHost = string.IsNullOrEmpty(computerName) || UserManagerConst.IsLocalHostAddress(computerName);
            if (isLocalHost)
            {
                return ReadOrgUnitsFromLocalHost();
            }
            var module = new CmUserRemoteModule(computerName);
            module.StartUp();
            try
            {
                // Get user data
                var command = new GetCmUserDataCommand();
                command.WantServerInfo = true;
                command.WantOrgUnits = true;
                var result = module.GetCmUserData(command);

                // Check if organizational units are supported.
                for (var info = result.ServerInfo; info != null; info = info.InnerServerInfo)
                {
                    if (!info.IsFeatureSupported("OrgUnits"))
                    {
                        return null;
                    }
                }

                // Default result is { OrgUnit.CommonOrgUnit }
                var res = new Dictionary<Guid, OrgUnit>();
                res.Add(OrgUnit.CommonOrgUnit.Id, OrgUnit.CommonOrgUnit);

                // Check if organization units are active
                var policiesCommand = new GetGlobalPoliciesCommand();
                policiesCommand.WantSecurityPolicies = true;
                policiesCommand.AddOrgUnitId(OrgUnit.CommonOrgUnit.Id);
                var policiesResult = module.GetGlobalPolicies(policiesCommand);
                var policiesOfCommon = policiesResult.TryGetPoliciesOf(OrgUnit.CommonOrgUnit.Id);
                if (policiesOfCommon != null)
                {
                    if (!policiesOfCommon.UserModeEnabled || !policiesOfCommon.OrgUnitsEnabled)
                    {
                        return res.Values;
                    }
                }
                else if (policiesResult.SecurityPolicies == null ||
                         !policiesResult.SecurityPolicies.OrgUnitsEnabled)
                {
                    return res.Values;
                }

                // Organizational units are supported and active.
                if (result.OrgUnits != null)
                {
                    foreach (var orgUnit in result.OrgUnits)
                    {
                        if (!orgUnit.IsCommonOrgUnit)
                        {
                            res[orgUnit.Id] = orgUnit;
                        }
                    }
                }
                return res.Values;
            }
            finally
            {
                if (module != null)
                {
                    module.ShutDown();
                }
            }
        }

        /// <summary>
        /// Determines whether organization unit of active client computer is visible by the logged on user of this client.
        /// </summary>
        /// <param name="orgUnitName"></param>
        /// <returns>
        /// true if organizational units are disabled, or if the data's organizational unit equals the organizational unit of this client computer.
        /// </returns>
        /// <seealso cref="AreOrgUnitsEnabled"/>
        /// <seealso cref="ActiveOrgUnit"/>
        public static bool CanSeeDataOfOrgUnit(string orgUnitName)
        {
            if (!AreOrgUnitsEnabled)
            {
                return true;
            }
            if (string.IsNullOrEmpty(orgUnitName))
            {
                return true;
            }
            if (OrgUnit.IsNameOfCommonOrgUnit(orgUnitName))
            {
                return true;
            }
            return ActiveOrgUnit.HasName(orgUnitName);
        }

        /// <summary>
        /// Determines whether organization unit of active client computer is visible by the logged on user of this client.
        /// </summary>
        /// <param name="orgUnitId"></param>
        /// <returns>
        /// true if organizational units are disabled, or if the data's organizational unit equals the organizational unit of this client computer.
        /// </returns>
        /// <seealso cref="AreOrgUnitsEnabled"/>
        /// <seealso cref="ActiveOrgUnitId"/>
        public static bool CanSeeDataOfOrgUnit(Guid orgUnitId)
        {
            if (!AreOrgUnitsEnabled)
            {
                return true;
            }
            if (OrgUnit.CommonOrgUnit.Id == orgUnitId)
            {
                return true;
            }
            return ActiveOrgUnitId == orgUnitId;
        }

        #endregion Organizational units of user management servers (remote or local)

        #endregion Organizational units

        #region Privileged actions

        /// <summary>
        /// Gets the comments defined as standard comments for privileged actions.
        /// </summary>
        /// <value>
        /// The privileged actions standard comments.</value>
        public static IEnumerable<string> GetPrivilegedActionsStandardComments()
        {
            if (!CmUserAccess.IsFeatureSupported("Privileged Actions"))
            {
                return Enumerable.Empty<string>();
            }

            var command = new ManagePrivilegedActionsCommand();
            command.WantPrivilegedActions = new Guid[] { OrgUnit.CommonOrgUnit.Id };
            command.WantPrivilegedActionSettings = command.WantPrivilegedActions;
            var result = CmUserAccess.ServiceClient.ManagePrivilegedActions(command);

            if (result == null)
            {
                return Enumerable.Empty<string>();
            }

            var settings = new PrivilegedActionsSettings(result.PrivilegedActionSettings.First().Value);

            IEnumerable<string> res = settings.StandardComments;
            if (res != null)
            {
                res = res.OrderBy(item => item);
            }
            else
            {
                res = Enumerable.Empty<string>();
            }
            return res;
        }

        /// <summary>
        /// Deletes the cached privileged actions.
        /// </summary>
        public static void RefreshPrivilegedActions()
        {
            PrivilegedActionsCache.Clear();
        }

        /// <summary>
        /// Returns the privileged action with the specified privilege id.
        /// </summary>
        /// <param name="privilegeId">The privilege id.</param>
        /// <returns>
        /// The privilege action.
        /// </returns>
        internal static IPrivilegedAction GetPrivilegedActionByPrivilegeId(string privilegeId)
        {
            var privilegedActions = GetPrivilegedActionsByPrivilegeId(new string[] { privilegeId });
            var privilegedAction = privilegedActions != null ? privilegedActions.FirstOrDefault() : null;

            return privilegedAction;
        }

        /// <summary>
        /// Empty and duplicate privilege ids are dropped, the rest are mapped to action ids, and
        /// the actions are looked up for the active unit. Unmapped ids yield an empty sequence.
        /// </summary>
        internal static IEnumerable<IPrivilegedAction> GetPrivilegedActionsByPrivilegeId(IEnumerable<string> privilegeIds)
        {
            if (privilegeIds == null)
            {
                return Enumerable.Empty<IPrivilegedAction>();
            }

            var _privilegeIds = privilegeIds.Where(item => !string.IsNullOrEmpty(item)).Distinct().ToList();
            if (_privilegeIds.Count == 0)
            {
                return Enumerable.Empty<IPrivilegedAction>();
            }

            var orgUnitId = ActiveOrgUnitId;
            IList<PrivilegedActions.ActionInfo> actions;
            if (!PrivilegedActions.TryGetActionsByPrivilegeIds(_privilegeIds, out actions))
            {
                return Enumerable.Empty<IPrivilegedAction>();
            }
            var actionIds = actions.Select(item => item.Id);

            var res = GetPrivilegedActions(orgUnitId, actionIds);

            return res;
        }

        /// <summary>
        /// Null when the action is unknown for the active unit.
        /// </summary>
        internal static IPrivilegedAction GetPrivilegedAction(string actionId)
        {
            var privilegedActions = GetPrivilegedActions(new string[] { actionId });
            var privilegedAction = privilegedActions != null ? privilegedActions.FirstOrDefault() : null;

            return privilegedAction;
        }

        /// <summary>
        /// Looks the actions up for the active unit.
        /// </summary>
        internal static IEnumerable<IPrivilegedAction> GetPrivilegedActions(IEnumerable<string> actionIds)
        {
            var orgUnitId = ActiveOrgUnitId;
            return GetPrivilegedActions(orgUnitId, actionIds);
        }

        /// <summary>
        /// With user mode off, actions that require authorization are copied with that requirement
        /// turned off, so cached objects are never changed.
        /// </summary>
        internal static IEnumerable<IPrivilegedAction> GetPrivilegedActions(Guid orgUnitId, IEnumerable<string> actionIds)
        {
            var _privilegedActions = FindPrivilegedActions(orgUnitId, actionIds);
            if (_privilegedActions == null || !_privilegedActions.Any())
            {
                return Enumerable.Empty<IPrivilegedAction>();
            }

            var privilegedActions = new List<IPrivilegedAction>();
            foreach (var item in _privilegedActions)
            {
                var privilegedAction = item as IPrivilegedAction;
                if (privilegedAction != null)
                {
                    if (privilegedAction.AuthorizationRequired && !IsUserModeEnabled)
                    {
                        // if the user mode is not enabled, no authorization is needed.
                        privilegedAction = new PrivilegedAction(privilegedAction) { AuthorizationRequired = false };
                    }
                    privilegedActions.Add(privilegedAction);
                }
            }
            return privilegedActions;
        }

        /// <summary>
        /// Results follow the order of the distinct, non-empty requested ids; ids without an action
        /// are skipped.
        /// </summary>
        internal static IEnumerable<IPrivilegedAction> FindPrivilegedActions(Guid orgUnitId, IEnumerable<string> actionIds)
        {
            if (actionIds == null)
            {
                return Enumerable.Empty<IPrivilegedAction>();
            }

            var _actionIds = actionIds.Where(item => !string.IsNullOrEmpty(item)).Distinct().ToList();
            if (_actionIds.Count == 0)
            {
                return Enumerable.Empty<IPrivilegedAction>();
            }


            var _privilegedActions = FindPrivilegedActions(orgUnitId);
            if (_privilegedActions == null)
            {
                return Enumerable.Empty<IPrivilegedAction>();
            }

            var privilegedActions = new List<IPrivilegedAction>();
            foreach (var id in _actionIds)
            {
                PrivilegedAction privilegedAction;
                if (_privilegedActions.TryGetValue(id, out privilegedAction))
                {
                    privilegedActions.Add(privilegedAction);
                }
            }
            return privilegedActions;
        }

        /// <summary>
        /// The common unit's actions come from the cache or one server call. For other units, all
        /// missing actions and settings are fetched in a single request. The unit's own actions
        /// apply only when the settings of both the common unit and that unit allow
        /// OrgUnitOverride; otherwise the common unit's actions are used, so true and false give
        /// common actions.
        /// </summary>
        private static IDictionary<string, PrivilegedAction> FindPrivilegedActions(Guid orgUnitId)
        {
            if (!CmUserAccess.IsFeatureSupported("Privileged Actions"))
            {
                return new Dictionary<string, PrivilegedAction>();
            }

            Dictionary<string, PrivilegedAction> res;
            if (orgUnitId == OrgUnit.CommonOrgUnit.Id)
            {
                res = PrivilegedActionsCache.TryGetActions(orgUnitId);
                if (res == null)
                {
                    PrivilegedActionsCache.SetActions(orgUnitId, CmUserAccess.GetPrivilegedActions(orgUnitId));
                    res = PrivilegedActionsCache.TryGetActions(orgUnitId);
                }
            }
            else
            {
                // get the privileged actions as well as the settings from the server
                // if actions are not present in the cache.
                var actionsCommon = PrivilegedActionsCache.TryGetActions(OrgUnit.CommonOrgUnit.Id);
                var actions = PrivilegedActionsCache.TryGetActions(orgUnitId);
                var settingsCommon = PrivilegedActionsCache.TryGetSettings(OrgUnit.CommonOrgUnit.Id);
                var settings = PrivilegedActionsCache.TryGetSettings(orgUnitId);

                var wantPrivilegedActions = new List<Guid>();
                if (actionsCommon == null)
                {
                    wantPrivilegedActions.Add(OrgUnit.CommonOrgUnit.Id);
                }
                if (actions == null)
                {
                    wantPrivilegedActions.Add(orgUnitId);
                }
                var wantSettings = new List<Guid>();
                if (settingsCommon == null)
                {
                    wantSettings.Add(OrgUnit.CommonOrgUnit.Id);
                }
                if (settings == null)
                {
                    wantSettings.Add(orgUnitId);
                }
                if (wantPrivilegedActions.Count > 0 || wantSettings.Count > 0)
                {
                    var result = CmUserAccess.GetPrivilegedActionsAndSettings(wantPrivilegedActions, wantSettings);
                    PrivilegedActionsCache.AddData(result);

                    actionsCommon = PrivilegedActionsCache.TryGetActions(OrgUnit.CommonOrgUnit.Id);
                    actions = PrivilegedActionsCache.TryGetActions(orgUnitId);
                    settingsCommon = PrivilegedActionsCache.TryGetSettings(OrgUnit.CommonOrgUnit.Id);
                    settings = PrivilegedActionsCache.TryGetSettings(orgUnitId);
                }
                var isOffenceOverriden = settingsCommon.OrgUnitOverride && settings.OrgUnitOverride;
                res = isOffenceOverriden ? actions : actionsCommon;
            }
            return res;
        }

        #endregion Privileged actions

        /// <summary>
        /// Sends an email notification request. The email defined in the command are sent via SMTP to its recipients.
        /// </summary>
        /// <param name="command">The email notification command.</param>
        /// <returns>An email notification result.</returns>
        public static EmailNotificationResult SendEmailNotification(EmailNotificationCommand command)
        {
            EmailNotificationResult result = null;

            try
            {
                result = ServiceConnection.EmailNotification(command);
            }
            catch (Exception err)
            {
                result = new EmailNotificationResult()
                {
                    Result = "Error",
                    Message = err.Message,
                };
            }

            return result;
        }
    }
}
