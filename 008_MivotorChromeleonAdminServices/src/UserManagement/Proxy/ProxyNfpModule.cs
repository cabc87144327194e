/*
 * Answers user-management commands from locally cached data when the central server could not be
 * reached, and refreshes that cache from server results after successful contact. One lazily
 * loaded cache object per kind of data holds the shared state: users and policies, global
 * policies, tags, privileged actions, audit upload entries and notification uploads. Each command
 * handler receives the error from the failed server call, and most results are marked
 * NetworkFailed so callers can tell they came from the cache. Read commands are served from the
 * caches, logons and password checks update retry counters and add audit records, and write
 * commands throw a not-supported exception. The CacheData overloads merge server answers into the
 * same caches, and ShutDown writes out every cache that has unsaved changes.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

using log4net;

using Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;


#endregion

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
    /// <summary>
    /// Keeps one instance of each cache and loads it on first read through its property. A cache
    /// that is never read is never loaded, and nothing in this class resets a loaded cache.
    /// </summary>
    internal class ProxyNfpModule
    {
        /// <summary>
        /// Shared logger, handed to every cache object before it loads, so load and save messages
        /// from all caches appear under this class.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(ProxyNfpModule));

        /// <summary>
        /// Used only by AddAdminAuditTrail, to pass entries that target the local audit trail on to
        /// the parent's audit trail manager.
        /// </summary>
        readonly ProxyModule m_ParentModule;

        /// <summary>
        /// Main cache of users, roles, access groups, org units, user database policies, server
        /// info and cached LDAP passwords. It stays null until Data is first read.
        /// </summary>
        ProxyCacheData m_Data;

        /// <summary>
        /// Global policies per org unit. They are loaded on first read of GlobalPolicies and also
        /// hold the UserModeEnabled flag used when caching profiles.
        /// </summary>
        ProxyCacheGlobalPoliciesData m_GlobalPolicies;

        /// <summary>
        /// Tag categories and their tags, served by ManageTags and replaced per category by its
        /// CacheData overload.
        /// </summary>
        ProxyCacheTagsData m_TagData;

        /// <summary>
        /// Privileged actions and their settings per org unit. An org unit with nothing cached
        /// makes ManagePrivilegedActions fail.
        /// </summary>
        ProxyCachePrivilegedActionsData m_PrivilegedActionsData;

        /// <summary>
        /// Unlike the other caches, this one is created in the constructor and never replaced, so
        /// the ProfileUploadCache property never returns null.
        /// </summary>
        readonly ProfileUploadCache m_ProfileUploadCache;

        /// <summary>
        /// Audit trail records and history entries waiting for upload. The same cache also answers
        /// history and audit trail queries while offline, and it is cleared when the cached
        /// computer name changes.
        /// </summary>
        AuditTrailUploadCache m_AuditUploadCache;

        /// <summary>
        /// Queued e-mail notifications. EmailNotification only adds to this queue and sends nothing
        /// itself.
        /// </summary>
        NotificationUploadCache m_NotificationUploadCache;

        #region Constructors and public members

        /// <summary>
        /// Only checks the parent and creates the profile upload cache. Every other cache is loaded
        /// on demand, so construction does no file access for them.
        /// </summary>
        public ProxyNfpModule(ProxyModule parentModule)
        {
            if (parentModule == null)
            {
                throw new ArgumentNullException("parentModule");
            }
            m_ParentModule = parentModule;
            m_ProfileUploadCache = new ProfileUploadCache();
        }

        /// <summary>
        /// Loads the main cache on first access; later reads return the same instance. All command
        /// handlers and CacheData overloads go through this property, so the first of them triggers
        /// the load.
        /// </summary>
        public ProxyCacheData Data
        {
            get
            {
                if (m_Data == null)
                {
                    LoadData();
                }
                return m_Data;
            }
        }

        /// <summary>
        /// Loads the global policies cache on first access, in the same way as Data.
        /// </summary>
        public ProxyCacheGlobalPoliciesData GlobalPolicies
        {
            get
            {
                if (m_GlobalPolicies == null)
                {
                    LoadGlobalPoliciesData();
                }
                return m_GlobalPolicies;
            }
        }

        public ProfileUploadCache ProfileUploadCache
        {
            get
            {
                return m_ProfileUploadCache;
            }
        }

        /// <summary>
        /// Loads the tag cache on first access.
        /// </summary>
        public ProxyCacheTagsData TagData
        {
            get
            {
                if (m_TagData == null)
                {
                    LoadTagData();
                }
                return m_TagData;
            }
        }

        /// <summary>
        /// Loads the privileged actions cache on first access.
        /// </summary>
        public ProxyCachePrivilegedActionsData PrivilegedActionsData
        {
            get
            {
                if (m_PrivilegedActionsData == null)
                {
                    LoadPrivilegedActionsData();
                }
                return m_PrivilegedActionsData;
            }
        }

        /// <summary>
        /// Loads the audit upload cache on first access. Reading it from
        /// CheckAndSetRemoteComputerName loads it just so it can be cleared.
        /// </summary>
        public AuditTrailUploadCache AuditUploadCache
        {
            get
            {
                if (m_AuditUploadCache == null)
                {
                    LoadAuditUploadCache();
                }
                return m_AuditUploadCache;
            }
        }

        /// <summary>
        /// Loads the notification upload cache on first access.
        /// </summary>
        public NotificationUploadCache NotificationUploadCache
        {
            get
            {
                if (m_NotificationUploadCache == null)
                {
                    LoadNotificationUploadCache();
                }
                return m_NotificationUploadCache;
            }
        }

        /// <summary>
        /// Does nothing: the caches load lazily on first use, not at start-up.
        /// </summary>
        public void StartUp()
        {
        }

        /// <summary>
        /// Saves every dirty cache. DoSaveDirtyData reads each cache property, so any cache not yet
        /// loaded is loaded here first.
        /// </summary>
        public void ShutDown()
        {
            DoSaveDirtyData();
        }

        #endregion Constructors and public members

        /// <summary>
        /// Data reports whether the stored computer name differed from the given one. Only in that
        /// case are the pending audit entries discarded, so entries collected under the earlier
        /// computer name do not stay queued.
        /// </summary>
        internal void CheckAndSetRemoteComputerName(string computerName)
        {
            bool changed = Data.CheckAndSetRemoteComputerName(computerName);
            if (changed)
            {
                AuditUploadCache.Clear();
            }
        }

        /// <summary>
        /// Returns number of elements saved.
        /// </summary>
        internal int DoSaveDirtyData()
        {
            int count = GlobalPolicies.DoSaveDirtyData();
            count += Data.DoSaveDirtyData();
            count += TagData.DoSaveDirtyData();
            count += AuditUploadCache.DoSaveDirtyData();
            count += NotificationUploadCache.DoSaveDirtyData();
            count += PrivilegedActionsData.DoSaveDirtyData();
            return count;
        }

        /// <summary>
        /// Returns false, rather than throwing, while no server info has been cached, for example
        /// before a GetCmUserData call that asked for server info has succeeded.
        /// </summary>
        internal bool CentralServerSupportsFeature(string featureId)
        {
            if (Data.ServerInfo == null)
            {
                return false;
            }
            return Data.ServerInfo.IsFeatureSupported(featureId);
        }

        /// <summary>
        /// Writes cache diagnostics into a service-control result. The two counts are logged only
        /// when the audit cache holds those lists, so a list that is null is left out rather than
        /// reported as zero.
        /// </summary>
        internal void ServiceControl_State(ServiceControlCommand command, ServiceControlResult result)
        {
            result.Log("Cache data belongs to computer", Data.ComputerName);
            result.Log("Cache data last access", Data.LastAccessTime);
            if (AuditUploadCache.EntriesToTransfer != null)
            {
                result.Log("History entries in cache", AuditUploadCache.EntriesToTransfer.Count);
            }
            if (AuditUploadCache.RecordsToTransfer != null)
            {
                result.Log("Admin audit trail items in cache", AuditUploadCache.RecordsToTransfer.Count);
            }
        }

        #region Additional history

        /// <summary>
        /// Builds an audit record from the client data in a command. With a null command the record
        /// carries only the current time. Otherwise the timestamp is replaced by the client's time.
        /// A missing user name falls back to the cached user's name, and then to the user id in
        /// braces, such as "{" + id + "}".
        /// </summary>
        public AdminAuditTrailRecord CreateAuditTrailRecordFromCommand(CmUserCommandBase command, string additionalInfo = null)
        {
            var record = new AdminAuditTrailRecord(false) { TimeStamp = DateTimeOffset.Now };

            if (command == null)
            {
                return record;
            }

            record.ClientHostName = command.ComputerName;
            record.Application = command.Application;
            record.ApplicationVersion = command.ApplicationVersion;
            record.TimeStamp = command.ClientTime;
            record.UserId = command.LoggedOnUser;
            record.UserName = command.LoggedOnUserName;
            if (string.IsNullOrEmpty(record.UserName))
            {
                UserData logonUserData = Data.FindUserData(command.LoggedOnUser);
                if (logonUserData == null)
                {
                    record.UserName = "{" + command.LoggedOnUser.ToString() + "}";
                }
                else
                {
                    record.UserName = logonUserData.Name;
                }
            }
            record.UserComment = command.UserComment;
            if (!string.IsNullOrEmpty(additionalInfo))
            {
                record.AdditionalInformation = additionalInfo;
            }

            return record;
        }
        #endregion

        #region Load cache

        /// <summary>
        /// The logger is set before Load so that messages from loading go to this class's logger.
        /// The same pattern is used for every cache below.
        /// </summary>
        private void LoadData()
        {
            m_Data = new ProxyCacheData { Log = s_Log };
            m_Data.Load();
        }

        private void LoadGlobalPoliciesData()
        {
            m_GlobalPolicies = new ProxyCacheGlobalPoliciesData { Log = s_Log };
            m_GlobalPolicies.Load();
        }

        private void LoadTagData()
        {
            m_TagData = new ProxyCacheTagsData { Log = s_Log };
            m_TagData.Load();
        }

        private void LoadPrivilegedActionsData()
        {
            m_PrivilegedActionsData = new ProxyCachePrivilegedActionsData { Log = s_Log };
            m_PrivilegedActionsData.Load();
        }

        private void LoadAuditUploadCache()
        {
            m_AuditUploadCache = new AuditTrailUploadCache { Log = s_Log };
            m_AuditUploadCache.Load();
        }

        private void LoadNotificationUploadCache()
        {
            m_NotificationUploadCache = new NotificationUploadCache { Log = s_Log };
            m_NotificationUploadCache.Load();
        }
        #endregion Load cache

        #region Commands
        /// <summary>
        /// Joins history text with a comma. ("NFP logon", "3 tries") gives "NFP logon, 3 tries",
        /// and a null or empty first part gives just the appended text.
        /// </summary>
        private static string AppendComment(string comment, string append)
        {
            if (string.IsNullOrEmpty(comment))
            {
                return append;
            }
            return comment + ", " + append;
        }

        /// <summary>
        /// Records a logon attempt in the "Logon" slot of the given org unit. It replaces the user
        /// from the command base with the account that tried to log on: a cached user gives its
        /// stored name and id, while an unknown name keeps the typed name and gets Guid.Empty as
        /// its id.
        /// </summary>
        private void AddLogonHistory(Guid orgUnitId, LogonCommand command, bool success, string additionalInfo)
        {
            AdminAuditTrailRecord record = CreateAuditTrailRecordFromCommand(command, additionalInfo);
            record.Operation = success ? "SuccessfulLogon" : "FailedLogon";
            UserData logonUser = Data.FindUserData(command.UserName);
            record.UserName = logonUser == null
                                  ? command.UserName
                                  : logonUser.Name;
            record.UserId = logonUser == null
                                  ? Guid.Empty
                                  : logonUser.Id;
            record.AffectedObject = record.UserName;

            var slot = new AdminAuditTrailSlot("Logon", orgUnitId);
            AuditUploadCache.AddAuditTrailRecord(slot, record);
            s_Log.Info("NFP Logon: " + ((success) ? "ok " : "fail ") + (additionalInfo ?? String.Empty));
        }

        /// <summary>
        /// Records a password check against the user's own org unit. The affected object is the
        /// user whose password was checked, and the user fields come from the command, as set by
        /// CreateAuditTrailRecordFromCommand.
        /// </summary>
        private void AddPasswordNotificationHistory(UserData user, PasswordNotificationCommand command, string action, string additionalInfo)
        {
            AdminAuditTrailRecord record = CreateAuditTrailRecordFromCommand(command, additionalInfo);
            record.Operation = action;
            record.AffectedObject = user.Name;

            var slot = new AdminAuditTrailSlot("Logon", user.OrgUnit);
            AuditUploadCache.AddAuditTrailRecord(slot, record);
            s_Log.Info("NFP Password Verification: " + action + " - " + (additionalInfo ?? String.Empty));
        }

        /// <summary>
        /// Appends the retry-counter text from the XML module's RetryCounterInfo to a history
        /// string. The signature flag selects the logon or signature password, and locked marks a
        /// lock that was just set.
        /// </summary>
        internal static string AppendRetryCounterInfo(string s, UserData user, bool signature, bool locked)
        {
            string retryString = XmlCmUserModule.RetryCounterInfo(user, signature, locked);
            return AppendComment(s, retryString);
        }

        /// <summary>
        /// Offline operation can start only when both the user database policies and the global
        /// policies of the Common org unit are cached. If either is missing, the method returns
        /// false.
        /// </summary>
        internal bool HasEnoughDataForInitialNfpMode()
        {
            // check for org unit 'Common'
            if (Data.TryGetPoliciesSetOfOrgUnit(OrgUnit.CommonOrgUnit.Id) == null)
            {
                return false;
            }
            if (GlobalPolicies.TryGetGlobalPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Performs the logon against the cached data.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="priorError"> Exception thrown as a result of executing the command to the actual CM User Management service </param>
        /// <returns>the logon result</returns>
        internal LogonResult Logon(LogonCommand command, Exception priorError)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Data checks the cache age against the earlier server error before any user lookup,
            // so an outdated cache is dealt with before a password is checked.
            Data.CheckNotOutdatedForLogon(priorError);

            string userName = command.UserName;
            var result = new LogonResult { NetworkFailed = true };
            UserData user = Data.FindUserData(userName);
            string history = UserManagementResources.MSG_HISTORY_NFP_LOGON;
            // An unknown user gets the same WrongPassword result and default message as a wrong
            // password. The attempt is logged under the Common org unit, because there is no user
            // org unit to use.
            if (user == null)
            {
                result.Result = "WrongPassword";
                result.Message = UserManagementAuthenticationException.DefaultMessage;
                if (!command.SilentLdapLogon)
                {
                    this.AddLogonHistory(OrgUnit.CommonOrgUnit.Id, command, false, history);
                }
                return result;
            }

            // The full user data is built and attached before the remaining checks, so failed
            // results past this point also carry it, along with the counter changes made below.
            FullUserData fullUserData = Data.BuildFullUserData(user);
            result.FullUserData = fullUserData;

            if (user.IsRetired)
            {
                result.Result = "NotAllowed";
                result.Message = UserManagementAuthenticationException.DefaultMessage;
                if (!command.SilentLdapLogon)
                {
                    this.AddLogonHistory(user.OrgUnit, command, false, history);
                }
                return result;
            }

            bool accessAllowed = false;
            UserDatabasePolicies userDbPolicies = Data.GetActivePoliciesOfOrgUnit(user.OrgUnit);
            // LDAP is tried only when the org unit enables it, the account uses it and the logon
            // is not silent. A password already cached for the user is checked first. Otherwise
            // each configured domain is asked, and a password that succeeds there is cached for
            // later offline logons.
            if (userDbPolicies.LdapLogonEnabled && !command.SilentLdapLogon && user.LogonPassword.UseLDAP)
            {
                // Local cache of LDAP password
                if (Data.HasLDAPPassword(user.Id))
                {
                    accessAllowed = Data.VerifyLDAPPassword(user.Id, command.Password);
                }
                if (!accessAllowed)
                {
                    string ldapDomains = userDbPolicies.LdapDomains;
                    if (LDAPUtil.VerifyLDAPPasswordLocallyForAllDomains(ldapDomains, user.Name, command.Password))
                    {
                        accessAllowed = true;
                        Data.CacheLDAPPassword(user.Id, command.Password);
                    }
                }
                if (!accessAllowed)
                {
                    result.Result = "WrongPassword";
                    result.Message = UserManagementAuthenticationException.DefaultMessage;
                    if (!command.SilentLdapLogon)
                    {
                        this.AddLogonHistory(user.OrgUnit, command, false, history);
                    }
                    return result;
                }
            }
            // Reached when LDAP did not already allow access: either LDAP did not apply or it was
            // skipped. CheckLogonPassword fills the result itself when it rejects the password.
            if (!accessAllowed && !LDAPUtil.CheckLogonPassword(userDbPolicies, user, command, result))
            {
                if (!command.SilentLdapLogon)
                {
                    // Counts wrong tries only for non-LDAP passwords and only when the limit is
                    // above zero. The cached user and the returned full data are both updated, so
                    // they stay equal. Example: with a limit of 3 and 2 earlier tries, the count
                    // becomes 3 and the account locks. With a limit of 0 the count never changes.
                    if (!userDbPolicies.IsLdapLogonEnabledFor(user.LogonPassword) &&  // Retry counter for LDAP handled by service
                        userDbPolicies.WrongPasswordRetryLimit > 0)
                    {
                        user.LogonPassword.WrongTries++;
                        fullUserData.LogonPassword.WrongTries++;
                        // The !IsLocked test makes HasBeenLocked true only on the failure that
                        // first locks the account. An account that is already locked still has its
                        // count raised but is not reported as newly locked.
                        if (!user.LogonPassword.IsLocked && 
                            user.LogonPassword.WrongTries >= userDbPolicies.WrongPasswordRetryLimit) 
                        {
                            user.LogonPassword.IsLocked = true;
                            fullUserData.LogonPassword.IsLocked = true;
                            result.HasBeenLocked = true;
                            Data.RequestDelayedSave();
                            history = AppendRetryCounterInfo(history, user, false, true);
                        }
                        else
                        {
                            history = AppendRetryCounterInfo(history, user, false, false);
                        }
                    }
                    // The counter is returned even when it was not raised, so the caller always
                    // gets the current value.
                    result.NewWrongPasswordCounterValue = user.LogonPassword.WrongTries;
                }

                AddLogonHistory(user.OrgUnit, command, false, history);
                return result;
            }

            // A correct password clears the wrong-try count before the lock check. A locked user
            // who enters the right password therefore has the count reset and still receives
            // NotAllowed.
            if (user.LogonPassword.WrongTries > 0)
            {
                user.LogonPassword.WrongTries = 0;
                fullUserData.LogonPassword.WrongTries = 0;
                history = AppendRetryCounterInfo(history, user, false, false);
                Data.RequestDelayedSave();
            }
            result.NewWrongPasswordCounterValue = user.LogonPassword.WrongTries;
            
            // The lock is checked only after the password was accepted, so the account-locked
            // message is given only for a correct password. Wrong passwords on a locked account
            // take the earlier failure path.
            if (user.LogonPassword.IsLocked)
            {
                result.Result = "NotAllowed";
                result.Message = UserManagementResources.ERR_ACCOUNT_LOCKED;
                if (!command.SilentLdapLogon)
                {
                    this.AddLogonHistory(user.OrgUnit, command, false, history);
                }
                return result;
            }

            // Guid.Empty means no logon role was asked for. A role id not found in the cache gives
            // Error with an invalid-role message. A known role the user is not a member of gives
            // Error naming that role, and the role name is added to the history in both cases.
            if (command.LogonRole != Guid.Empty)
            {
                Role logonRole = Data.FindRole(command.LogonRole);
                if (logonRole == null)
                {
                    result.Result = "Error";
                    result.Message = UserManagementResources.ERR_INVALID_ROLE;
                    history = AppendComment(history, UserManagementResources.ERR_INVALID_ROLE);
                    this.AddLogonHistory(user.OrgUnit, command, false, history);
                    return result;
                }

                history = AppendComment(history, string.Format(
                    CultureInfo.CurrentCulture, UserManagementResources.MSG_HISTORY_LOGON_ROLE_1, logonRole.Name));

                if (!fullUserData.IsRoleMember(command.LogonRole))
                {
                    result.Result = "Error";
                    result.Message = string.Format(
                        CultureInfo.CurrentCulture,
                        UserManagementResources.ERR_USER_NOT_MEMBER_OF_LOGON_ROLE_1,
                        logonRole.Name);
                    history = AppendComment(history, result.Message);
                    this.AddLogonHistory(user.OrgUnit, command, false, history);
                    return result;
                }
            }

            // Null role and access-group lists in the cache become empty lists, so a successful
            // result never carries null for them.
            if (Data.AccessGroups == null)
            {
                result.AccessGroups = new List<AccessGroup>();
            }
            else
            {
                result.AccessGroups = Data.AccessGroups;
            }

            if (Data.Roles == null)
            {
                result.Roles = new List<Role>();
            }
            else
            {
                result.Roles = Data.Roles;
            }

            // An offline logon never asks for a password change.
            result.Result = "OK";
            result.PasswordMustBeChanged = false;
            this.AddLogonHistory(user.OrgUnit, command, true, history);
            return result;
        }

        /// <summary>
        /// Only queues the notification for later upload. The returned result is flagged
        /// NetworkFailed to show that nothing was sent yet.
        /// </summary>
        internal EmailNotificationResult EmailNotification(EmailNotificationCommand command, Exception priorError)
        {
            this.NotificationUploadCache.AddNotification(command);

            var result = new EmailNotificationResult { NetworkFailed = true };

            return result;
        }

        /// <summary>
        /// Fills only the parts the command asks for, each part on its own. A requested org unit
        /// whose policies are not cached aborts the whole call with a not-available exception
        /// naming that org unit, even if other parts were already filled.
        /// </summary>
        internal GetCmUserDataResult GetCmUserData(GetCmUserDataCommand command, Exception priorError)
        {
            s_Log.Debug(@"enter GetCmUserData");
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            var result = new GetCmUserDataResult { NetworkFailed = true };

            // Note: OldUserDatabasePolicies are cached as Data.OldUserDatabasePolicies

            if (command.WantPolicies)
            {
                result.Policies = new Policies(Data.OldUserDatabasePolicies);
            }

            if (command.WantOrgUnitPolicies != null)
            {
                var policies = new Dictionary<Guid, PoliciesSet>();
                foreach (Guid orgUnit in command.WantOrgUnitPolicies)
                {
                    PoliciesSet orgUnitPolicies = Data.TryGetPoliciesSetOfOrgUnit(orgUnit);
                    if (orgUnitPolicies == null)
                    {
                        string errorMessage = UserManagementNfpNotAvailableException.DefaultErrorMessageText + " " +
                            string.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_ORGUNIT_USERDB_POLICIES_NOT_CACHED_1, FormatOrgUnitName(orgUnit));
                        throw new UserManagementNfpNotAvailableException(errorMessage);
                    }
                    policies[orgUnit] = orgUnitPolicies;
                }
                result.UserDbPolicies = policies;
            }

            if (command.WantOrgUnits)
            {
                if (Data.OrgUnits != null)
                {
                    result.OrgUnits = new List<OrgUnit>(Data.OrgUnits);
                }
            }

            if (command.WantUserList)
            {
                // Rebuilding the list through a dictionary keyed by user id collapses duplicate
                // ids, with the last entry winning. With nothing cached, an empty collection is
                // returned rather than null.
                var userDict = new Dictionary<Guid, UserData>();
                if (Data.UserList != null)
                {
                    foreach (UserData u in Data.UserList)
                    {
                        userDict[u.Id] = u;
                    }
                }
                result.UserList = userDict.Values;
            }

            // Ids and names the cache cannot resolve are skipped without error, so the list may be
            // shorter than requested. The by-name request adds at most one entry.
            if (command.WantFullUserData != null || command.WantFullUserDataByName != null)
            {
                var fullUserDataList = new List<FullUserData>();
                if (command.WantFullUserData != null)
                {
                    foreach (Guid guid in command.WantFullUserData)
                    {
                        FullUserData fullUserData = Data.FindOrBuildFullUserData(guid);
                        if (fullUserData != null)
                        {
                            fullUserDataList.Add(fullUserData);
                        }
                    }
                }
                if (command.WantFullUserDataByName != null)
                {
                    FullUserData fullUserData = Data.FindOrBuildFullUserData(command.WantFullUserDataByName);
                    if (fullUserData != null)
                    {
                        fullUserDataList.Add(fullUserData);
                    }
                }
                result.FullUserDataList = fullUserDataList;
            }

            if (command.WantAccessGroups)
            {
                result.AccessGroups = this.Data.AccessGroups;
            }

            if (command.WantRoles)
            {
                result.Roles = this.Data.Roles;
            }

            // An explicit member request takes precedence. Without one, all cached members are
            // returned only when access groups were also asked for and members are cached. Role
            // members below follow the same rule.
            if (command.WantAccessGroupMembers != null)
            {
                result.AccessGroupMembers = this.Data.GetAccessGroupMembers(command.WantAccessGroupMembers);
            }
            else if (command.WantAccessGroups && Data.AccessGroupMembers != null)
            {
                result.AccessGroupMembers = this.Data.AccessGroupMembers.Values;
            }

            if (command.WantRoleMembers != null)
            {
                result.RoleMembers = this.Data.GetRoleMembers(command.WantRoleMembers);
            }
            else if (command.WantRoles && Data.RoleMembers != null)
            {
                result.RoleMembers = this.Data.RoleMembers.Values;
            }

            // Server info cannot be left out when asked for: without a cached copy the call fails
            // with the earlier server error attached.
            if (command.WantServerInfo)
            {
                if (Data.ServerInfo == null)
                {
                    throw new UserManagementNfpNotAvailableException(priorError);
                }
                result.ServerInfo = Data.ServerInfo;
            }

            if (command.WantFullOrgUnitContent != null)
            {
                // The same org unit data is built for either serialization form. A command asking
                // for both builds it twice.
                result.SetFullOrgUnitData_CmSerialized(Data.BuildFullOrgUnitData(command.WantFullOrgUnitContent.Value));
            }

            if (command.WantFullOrgUnitContentProtoBuf != null)
            {
                result.SetFullOrgUnitData_ProtoBufSerialized(Data.BuildFullOrgUnitData(command.WantFullOrgUnitContentProtoBuf.Value));
            }

            if (command.WantHistory != null)
            {
                // History comes from entries still waiting for upload, filtered by org unit.
                // HasMoreHistory is always 0, since there is no further page to fetch offline.
                result.History = AuditUploadCache.GetHistoryOfOrgUnit(command.OrgUnitFilter, command.WantHistory);
                result.HasMoreHistory = 0;
            }

            if (command.WantUserAdminRights != null)
            {
                // Each requested id gets an entry, and a repeated id just overwrites the same key.
                var rights = new Dictionary<Guid, UserAdminRights>();
                foreach (Guid guid in command.WantUserAdminRights)
                {
                    rights[guid] = Data.GetUserAdminRights(guid);
                }
                result.UserAdminRights = rights;
            }

            s_Log.Debug(@"exit GetCmUserData");
            return result;
        }

        /// <summary>
        /// This and the other write commands below cannot be done offline. Each throws the
        /// not-supported exception and passes on the earlier server error.
        /// </summary>
        internal CreateUserResult CreateUser(CreateUserCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        internal ChangeUserResult ChangeUser(ChangeUserCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        internal BulkChangeUserResult BulkChangeUser(BulkChangeUserCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        internal DeleteUserResult DeleteUser(DeleteUserCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        internal ManageAccessGroupsResult ManageAccessGroups(ManageAccessGroupsCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        internal ManageRolesResult ManageRoles(ManageRolesCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        internal CreateAccessGroupResult CreateAccessGroup(CreateAccessGroupCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        internal CreateRoleResult CreateRole(CreateRoleCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        internal ManageOrgUnitsResult ManageOrgUnits(ManageOrgUnitsCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        internal ChangePoliciesResult ChangePolicies(ChangePoliciesCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        /// <summary>
        /// Queues the history entries for upload and reports the result as served offline.
        /// </summary>
        internal AddHistoryResult AddHistory(AddHistoryCommand command, Exception priorError)
        {
            AuditUploadCache.AddAuditTrailEntries(command);

            var result = new AddHistoryResult { NetworkFailed = true };

            return result;
        }

        /// <summary>
        /// A matching cached LDAP password for a known user succeeds without contacting any domain.
        /// Otherwise the domains listed in the command are checked, and the outcome of that check
        /// is returned whatever it is.
        /// </summary>
        internal VerifyLDAPResult VerifyLDAP(VerifyLDAPCommand command, Exception priorError)
        {
            var user = Data.FindUserData(command.UserName);
            if (user != null && Data.HasLDAPPassword(user.Id) && Data.VerifyLDAPPassword(user.Id, command.Password))
            {
                var r = new VerifyLDAPResult(true) { NetworkFailed = true };
                return r;
            }
            bool success = LDAPUtil.VerifyLDAPPasswordLocallyForAllDomains(
                command.Domains, command.UserName, command.Password);
            var result = new VerifyLDAPResult(success) { NetworkFailed = true };
            return result;
        }

        /// <summary>
        /// Applies a password check that the client already made, updating the retry counter for
        /// the signature or logon password. An unknown user gives a not-available exception. For
        /// passwords handled by LDAP the counter is changed but never locked. For other passwords
        /// it can lock: with a limit of 3 and 2 tries, a wrong password makes 3 and locks. A limit
        /// of 0 never locks.
        /// </summary>
        internal PasswordNotificationResult PasswordNotification(PasswordNotificationCommand command, Exception priorError)
        {
            var user = Data.FindUserData(command.UserId);
            if (user == null)
            {
                throw new UserManagementNfpNotAvailableException(priorError);
            }
            var userDbPolicies = Data.GetActivePoliciesOfOrgUnit(user.OrgUnit);

            var result = new PasswordNotificationResult { NetworkFailed = true };
            result.SignaturePassword = command.SignaturePassword;
            string history = UserManagementResources.MSG_HISTORY_NFP_LOGON;

            if (command.SignaturePassword)
            {
                // LDAP branch for the signature password. A correct password resets the count and
                // saves only if it was not already zero, while a wrong one always adds one and
                // saves. The method returns here, so the lock logic below is not reached.
                if (userDbPolicies.IsLdapLogonEnabledFor(user.SignaturePassword))
                {
                    if (command.PasswordCorrect)
                    {
                        if (user.SignaturePassword.WrongTries != 0)
                        {
                            user.SignaturePassword.WrongTries = 0;
                            Data.RequestDelayedSave();
                        }
                        history = AppendRetryCounterInfo(history, user, true, false);
                        AddPasswordNotificationHistory(user, command, "SignaturePasswordVerified", history);
                    }
                    else
                    {
                        user.SignaturePassword.WrongTries += 1;
                        Data.RequestDelayedSave();
                        history = AppendRetryCounterInfo(history, user, true, false);
                        AddPasswordNotificationHistory(user, command, "SignaturePasswordVerificationFailed", history);
                    }
                    result.NewCounterValue = user.SignaturePassword.WrongTries;
                    return result;
                }
            }
            else
            {
                if (userDbPolicies.IsLdapLogonEnabledFor(user.LogonPassword))
                {
                    if (command.PasswordCorrect)
                    {
                        if (user.LogonPassword.WrongTries != 0)
                        {
                            user.LogonPassword.WrongTries = 0;
                            Data.RequestDelayedSave();
                        }
                        history = AppendRetryCounterInfo(history, user, false, false);
                        AddPasswordNotificationHistory(user, command, "LogonPasswordVerified", history);
                    }
                    else
                    {
                        user.LogonPassword.WrongTries += 1;
                        Data.RequestDelayedSave();
                        history = AppendRetryCounterInfo(history, user, false, false);
                        AddPasswordNotificationHistory(user, command, "LogonPasswordVerificationFailed", history);
                    }
                    result.NewCounterValue = user.LogonPassword.WrongTries;
                    return result;
                }
            }

            // Reached only for passwords not handled by LDAP, where the org unit's retry limit
            // decides locking.
            int maxRetryCount = userDbPolicies.WrongPasswordRetryLimit;

            if (command.SignaturePassword)
            {
                if (command.PasswordCorrect)
                {
                    if (user.SignaturePassword.WrongTries != 0)
                    {
                        user.SignaturePassword.WrongTries = 0;
                        Data.RequestDelayedSave();
                    }
                    history = AppendRetryCounterInfo(history, user, true, false);
                    AddPasswordNotificationHistory(user, command, "SignaturePasswordVerified", history);
                }
                else
                {
                    user.SignaturePassword.WrongTries += 1;
                    // Locks only when the limit is above zero, the new count reaches it and the
                    // password is not already locked, so HasBeenLocked marks only the first lock.
                    bool mustLock = maxRetryCount > 0 &&
                                    user.SignaturePassword.WrongTries >= maxRetryCount &&
                                    !user.SignaturePassword.IsLocked;
                    if (mustLock)
                    {
                        user.SignaturePassword.IsLocked = true;
                        result.HasBeenLocked = true;
                    }
                    Data.RequestDelayedSave();
                    history = AppendRetryCounterInfo(history, user, true, mustLock);
                    AddPasswordNotificationHistory(user, command, "SignaturePasswordVerificationFailed", history);
                }
                result.NewCounterValue = user.SignaturePassword.WrongTries;
            }
            else
            {
                if (command.PasswordCorrect)
                {
                    if (user.LogonPassword.WrongTries != 0)
                    {
                        user.LogonPassword.WrongTries = 0;
                        Data.RequestDelayedSave();
                    }
                    history = AppendRetryCounterInfo(history, user, false, false);
                    AddPasswordNotificationHistory(user, command, "LogonPasswordVerified", history);
                }
                else
                {
                    user.LogonPassword.WrongTries += 1;
                    bool mustLock = maxRetryCount > 0 &&
                                    user.LogonPassword.WrongTries >= maxRetryCount &&
                                    !user.LogonPassword.IsLocked;
                    if (mustLock)
                    {
                        user.LogonPassword.IsLocked = true;
                        result.HasBeenLocked = true;
                    }
                    Data.RequestDelayedSave();
                    history = AppendRetryCounterInfo(history, user, false, mustLock);
                    AddPasswordNotificationHistory(user, command, "LogonPasswordVerificationFailed", history);
                }
                result.NewCounterValue = user.LogonPassword.WrongTries;
            }
            return result;
        }

        /// <summary>
        /// Gets the global policies from the cache.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>the get global policies result</returns>
        internal GetGlobalPoliciesResult GetGlobalPolicies(GetGlobalPoliciesCommand command, Exception priorError)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            var result = command.ClientSupportsFeature("OrgUnit Policies")
                             ? GetGlobalPolicies_OrgUnitPoliciesSupported(command, priorError)
                             : GetGlobalPolicies_OrgUnitPoliciesNotSupported(command, priorError);
            result.NetworkFailed = true;
            return result;
        }

        /// <summary>
        /// Every requested category is built from the same cached policies set of the Common org
        /// unit. Categories not asked for stay unset.
        /// </summary>
        GetGlobalPoliciesResult GetGlobalPolicies_OrgUnitPoliciesNotSupported(GetGlobalPoliciesCommand command, Exception priorError)
        {
            var result = new GetGlobalPoliciesResult { NetworkFailed = true };
            PoliciesSet policiesSet = GlobalPolicies.GlobalPoliciesOfCommonOrgUnit.PoliciesSet;
            if (command.WantInstrumentPolicies)
            {
                result.InstrumentPolicies = new InstrumentPolicies(policiesSet);
            }
            if (command.WantSecurityPolicies)
            {
                result.SecurityPolicies = new SecurityPolicies(policiesSet);
            }
            if (command.WantReportingPolicies)
            {
                result.ReportingPolicies = new ReportingPolicies(policiesSet);
            }
            if (command.WantNetworkPolicies)
            {
                result.NetworkPolicies = new NetworkPolicies(policiesSet);
            }
            if (command.WantProcessingPolicies)
            {
                result.ProcessingPolicies = new ProcessingPolicies(policiesSet);
            }
            return result;
        }

        /// <summary>
        /// Returns policies for each requested org unit id. The first id without cached global
        /// policies aborts the call with a message naming that org unit.
        /// </summary>
        GetGlobalPoliciesResult GetGlobalPolicies_OrgUnitPoliciesSupported(GetGlobalPoliciesCommand command, Exception priorError)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            var policies = new Dictionary<Guid, PoliciesSet>();
            foreach (Guid orgUnitId in command.OrgUnitIds)
            {
                GlobalPolicies globalPolicies = this.GlobalPolicies.TryGetGlobalPoliciesOfOrgUnit(orgUnitId);
                if (globalPolicies == null)
                {
                    string errorMessage = UserManagementNfpNotAvailableException.DefaultErrorMessageText + " " +
                        string.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_ORGUNIT_GLOBAL_POLICIES_NOT_CACHED_1, FormatOrgUnitName(orgUnitId));
                    throw new UserManagementNfpNotAvailableException(errorMessage);
                }
                PoliciesSet orgUnitPolicies = globalPolicies == null ? null : globalPolicies.PoliciesSet;
                policies[orgUnitId] = orgUnitPolicies;
            }

            return new GetGlobalPoliciesResult { GlobalPolicies = policies};
        }

        /// <summary>
        /// Gives the org unit name that Data formats for the error messages above.
        /// </summary>
        private string FormatOrgUnitName(Guid orgUnitId)
        {
            return Data.FormatOrgUnitName(orgUnitId);
        }

        internal SetGlobalPoliciesResult SetGlobalPolicies(SetGlobalPoliciesCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        /// <summary>
        /// The list of profiles is always empty offline. Requested profiles are read from local
        /// profile files, and owners without a stored profile are left out of the result.
        /// </summary>
        internal GetUserProfilesResult GetUserProfiles(GetUserProfilesCommand command, Exception priorError)
        {
            var result = new GetUserProfilesResult { NetworkFailed = true };

            if (command.WantListOfProfiles)
            {
                result.ProfileInfo = new List<UserProfileInfo>();
            }

            if (command.WantProfiles != null)
            {
                foreach (UserProfileId profileOwner in command.WantProfiles)
                {
                    //  UserProfiles are expected to be stored locally in a separate profile folder
                    var profile = NfpProfileFileAccess.ReadProfile(profileOwner);
                    if (profile != null)
                    {
                        result.Profiles[profileOwner] = profile;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Tags can only be read offline. Any add or delete request throws before anything is read,
        /// and each requested category is filled from the tag cache.
        /// </summary>
        internal ManageTagsResult ManageTags(ManageTagsCommand command, Exception priorError)
        {
            var result = new ManageTagsResult();

            if (command.DeleteTags != null && command.DeleteTags.Any())
            {
                throw new UserManagementNfpNotSupportedException(priorError);
            }

            if (command.AddTags != null && command.AddTags.Any())
            {
                throw new UserManagementNfpNotSupportedException(priorError);
            }

            if (command.WantTags != null)
            {
                foreach (TagCategoryId category in command.WantTags)
                {
                    result.AddTags(category, TagData.GetTagsOf(category));
                }
            }

            return result;
        }

        /// <summary>
        /// Fails with a not-available exception naming the org unit as soon as one requested org
        /// unit has no cached actions or settings. A request for nothing returns an empty result.
        /// </summary>
        internal ManagePrivilegedActionsResult ManagePrivilegedActions(ManagePrivilegedActionsCommand command, Exception priorError)
        {
            var result = new ManagePrivilegedActionsResult { NetworkFailed = true };
            //  If nothing cached we assume that Remote Administration was disabled (privileged actions not allowed) -> throw exception
            if (command.WantPrivilegedActions != null)
            {
                foreach (Guid orgUnit in command.WantPrivilegedActions)
                {
                    var actionsOfOrgUnit = PrivilegedActionsData.GetActionsOfOrgUnit(orgUnit);
                    if (actionsOfOrgUnit == null)
                    {
                        string errorMessage = string.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_NFP_PRIVILEGED_ACTIONS_NOT_AVAILABLE_1, FormatOrgUnitName(orgUnit));
                        throw new UserManagementNfpNotAvailableException(UserManagementNfpNotAvailableException.DefaultErrorMessageText + " " + errorMessage);
                    }
                    result.PrivilegedActions[orgUnit] = actionsOfOrgUnit;
                }
            }

            //  If nothing cached we assume that Remote Administration was disabled (privileged actions not allowed) -> throw exception
            if (command.WantPrivilegedActionSettings != null)
            {
                foreach (Guid orgUnit in command.WantPrivilegedActionSettings)
                {
                    var settingsOfOrgUnit = PrivilegedActionsData.GetSettingsOfOrgUnit(orgUnit);
                    if (settingsOfOrgUnit == null)
                    {
                        string errorMessage = string.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_NFP_PRIVILEGED_ACTION_SETTINGSS_NOT_AVAILABLE_1, FormatOrgUnitName(orgUnit));
                        throw new UserManagementNfpNotAvailableException(UserManagementNfpNotAvailableException.DefaultErrorMessageText + " " + errorMessage);
                    }
                    result.PrivilegedActionSettings[orgUnit] = settingsOfOrgUnit;
                }
            }
            return result;
        }

        /// <summary>
        /// A command can target both places. The central part is queued for upload and the local
        /// part goes to the parent's audit trail manager. This method takes no earlier error and
        /// does not mark the result NetworkFailed.
        /// </summary>
        internal AddAdminAuditTrailResult AddAdminAuditTrail(AddAdminAuditTrailCommand command)
        {
            if (command.HasCentralTarget)
            {
                //  Audit trail entries are always uploaded in NFP
                AuditUploadCache.AddAuditTrailRecords(command);
            }

            if (command.HasLocalTarget)
            {
                //  Delegate to local audit module from which all clients can fetch messages
                m_ParentModule.AdminAuditTrailManager.AddAdminAuditTrail(command);
            }

            var result = new AddAdminAuditTrailResult();
            return result;
        }

        /// <summary>
        /// Answered from the audit upload cache, so only entries still waiting for upload can be
        /// returned.
        /// </summary>
        internal GetAdminAuditTrailResult GetAdminAuditTrail(GetAdminAuditTrailCommand command, Exception priorError)
        {
            var result = AuditUploadCache.GetAdminAuditTrail(command);
            result.NetworkFailed = true;
            return result;
        }

        /// <summary>
        /// Returns the forbidden user names last cached by the matching CacheData overload.
        /// </summary>
        internal GetForbiddenUserNamesResult GetForbiddenUserNames(GetForbiddenUserNamesCommand command, Exception priorError)
        {
            var result = new GetForbiddenUserNamesResult { NetworkFailed = true };
            result.Entries = Data.ForbiddenUserNames;
            return result;
        }

        internal ResetUserPasswordResult ResetUserPassword(ResetUserPasswordCommand command, Exception priorError)
        {
            throw new UserManagementNfpNotSupportedException(priorError);
        }

        #endregion Commands

        #region Cache data after contact with server

        /// <summary>
        /// The CacheData overloads run after a server call has succeeded, and merge its answer into
        /// the caches. This one updates the access time for every logon, but stores user data only
        /// for an OK result. For an LDAP account it also caches the password that worked. Missing
        /// org unit policies only skip that password caching.
        /// </summary>
        internal void CacheData(LogonCommand command, LogonResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            Data.UpdateLastAccessTime();

            if (result.Result != "OK")
            {
                return;
            }

            UserDatabasePolicies userDbPolicies;
            try
            {
                userDbPolicies = Data.GetActivePoliciesOfOrgUnit(result.FullUserData.OrgUnit);
            }
            catch (UserManagementNfpNotAvailableException)
            {
                userDbPolicies = null;
            }
            if (userDbPolicies != null && userDbPolicies.IsLdapLogonEnabledFor(result.FullUserData.LogonPassword))
            {
                //  Store last valid LDAP password in cache
                Data.CacheLDAPPassword(result.FullUserData.Id, command.Password);
            }

            Data.AddFullUserData(result.FullUserData);
            // Marks the user's profile as requested now. Storing the user and marking the profile
            // happen before the delayed save is requested.
            Data.SetProfileRequestedNow(new UserProfileId(result.FullUserData.Id));

            Data.RequestDelayedSave();
        }

        /// <summary>
        /// Merges each part the server returned. Access groups, roles and org units replace the
        /// cache only when the command asked for them, while members, users, policies and server
        /// info are stored whenever present.
        /// </summary>
        internal void CacheData(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            Data.UpdateLastAccessTime();

            if (command.WantAccessGroups && result.AccessGroups != null)
            {
                this.Data.ReplaceAccessGroups(result.AccessGroups);
            }

            if (result.AccessGroupMembers != null)
            {
                this.Data.SetAccessGroupMembers(result.AccessGroupMembers);
            }

            if (command.WantRoles && result.Roles != null)
            {
                this.Data.ReplaceRoles(result.Roles);
            }

            if (result.RoleMembers != null)
            {
                this.Data.SetRoleMembers(result.RoleMembers);
            }

            if (result.FullUserDataList != null)
            {
                Data.AddFullUserData(result.FullUserDataList);
            }

            if (result.Policies != null)
            {
                this.Data.OldUserDatabasePolicies = result.Policies;
            }

            if (command.WantOrgUnitPolicies != null && result.UserDbPolicies != null)
            {
                Data.AddUserDbPolicies(command.WantOrgUnitPolicies, result.UserDbPolicies);
            }

            if (result.ServerInfo != null)
            {
                this.Data.ServerInfo = result.ServerInfo;
            }

            if (command.WantOrgUnits && result.OrgUnits != null)
            {
                Data.ReplaceOrgUnits(result.OrgUnits);
            }

            if (result.FullOrgUnitData != null)
            {
                CacheData(result.FullOrgUnitData);
            }

            if (command.WantUserAdminRights != null)
            {
                foreach (Guid guid in command.WantUserAdminRights)
                {
                    // Each requested id is stored even when the server returned nothing for it; an
                    // empty rights object takes its place. A later offline GetCmUserData then
                    // finds an entry for every id asked for here.
                    UserAdminRights rights = result.TryGetUserAdminRightsOfUser(guid) ?? new UserAdminRights();
                    Data.SetUserAdminRights(guid, rights);
                }
            }

            Data.RequestDelayedSave();
        }

        /// <summary>
        /// Stores the user data from the command rather than from the result.
        /// </summary>
        internal void CacheData(CreateUserCommand command, CreateUserResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            // command.UserData == null if operation was denied because of foreign OrgUnit
            if (command.UserData != null)
            {
                Data.AddFullUserData(command.UserData);
            }
            
            Data.UpdateLastAccessTime();
            Data.RequestDelayedSave();
        }

        /// <summary>
        /// Removes the listed users from the cache once the server has deleted them.
        /// </summary>
        internal void CacheData(DeleteUserCommand command, DeleteUserResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            Data.UpdateLastAccessTime();
            Data.RemoveUsers(command.UserIdList);
            Data.RequestDelayedSave();
        }

        /// <summary>
        /// Stores the changed user as returned by the server, so server-side changes are cached as
        /// well.
        /// </summary>
        internal void CacheData(ChangeUserCommand command, ChangeUserResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            Data.AddFullUserData(result.UserData);
            Data.UpdateLastAccessTime();
            Data.RequestDelayedSave();
        }

        internal void CacheData(BulkChangeUserCommand command, BulkChangeUserResult result)
        {
            // We do not get here in NFP mode!
            // Users cannot perform a bulk change while NFP
            // CacheData() was called because the central Admin server wrote this bulk change

            Data.AddFullUserData(result.ChangedUsers);

            Data.UpdateLastAccessTime();
            Data.RequestDelayedSave();
        }

        /// <summary>
        /// A returned group list replaces the cached list with a copy, and a null list leaves the
        /// cache unchanged. Roles and org units below follow the same pattern.
        /// </summary>
        internal void CacheData(ManageAccessGroupsCommand command, ManageAccessGroupsResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            if (result.AccessGroups != null)
            {
                Data.AccessGroups = new List<AccessGroup>(result.AccessGroups);
            }

            Data.UpdateLastAccessTime();
            Data.RequestDelayedSave();
        }

        internal void CacheData(ManageRolesCommand command, ManageRolesResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            if (result.Roles != null)
            {
                Data.Roles = new List<Role>(result.Roles);
            }

            Data.UpdateLastAccessTime();
            Data.RequestDelayedSave();
        }

        internal void CacheData(CreateAccessGroupCommand command, CreateAccessGroupResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }
            
            // Only a group that has a real id is cached, together with its members. In any other
            // case nothing is saved and the access time is left alone.
            if (command.AccessGroup != null && command.AccessGroup.Id != Guid.Empty)
            {
                Data.AddAccessGroup(command.AccessGroup, command.Members);
                Data.UpdateLastAccessTime();
                Data.RequestDelayedSave();
            }
        }

        internal void CacheData(CreateRoleCommand command, CreateRoleResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            // Only a role that has a real id is added, together with its members. The access time
            // and the delayed save are requested either way.
            if (command.Role != null && command.Role.Id != Guid.Empty)
            {
                Data.AddRole(command.Role, command.Members);

                Data.UpdateLastAccessTime();
                Data.RequestDelayedSave();
            }

            Data.UpdateLastAccessTime();
            Data.RequestDelayedSave();
        }

        internal void CacheData(ManageOrgUnitsCommand command, ManageOrgUnitsResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            if (result.OrgUnits != null)
            {
                Data.OrgUnits = new List<OrgUnit>(result.OrgUnits);
            }

            Data.UpdateLastAccessTime();
            Data.RequestDelayedSave();
            
        }

        internal void CacheData(ChangePoliciesCommand command, ChangePoliciesResult result)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            // Merges the policy changes from the command into the cached user database policies.
            Data.MergeUserDbPolicyChanges(command.ChangePolicies);
            Data.UpdateLastAccessTime();
            Data.RequestDelayedSave();
        }

        internal void CacheData(AddHistoryCommand command, AddHistoryResult result)
        {
            // We cache the add history command - see LogonCommand.HandleLogon
            // We do not must cache the CM server response...

            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            Data.UpdateLastAccessTime();
        }

        /// <summary>
        /// Only a successful check for a known user caches the password. Unknown accounts and
        /// failures leave the cache and its access time untouched.
        /// </summary>
        internal void CacheData(VerifyLDAPCommand command, VerifyLDAPResult result)
        {
            if (!result.Successful)
            {
                return;
            }
            var user = Data.FindUserData(command.UserName);
            if (user == null)
            {
                // Account is unknown, but last LDAP password is valid
                return;
            }
            Data.CacheLDAPPassword(user.Id, command.Password);
            Data.UpdateLastAccessTime();
            Data.RequestDelayedSave();
        }

        /// <summary>
        /// Copies the server's counter for the password that was checked. The lock flag is only
        /// ever set here, never cleared. Access time and save are requested even when the user is
        /// not cached.
        /// </summary>
        internal void CacheData(PasswordNotificationCommand command, PasswordNotificationResult result)
        {
            var user = Data.FindUserData(command.UserId);
            if (user != null)
            {
                if (result.SignaturePassword)
                {
                    user.SignaturePassword.WrongTries = result.NewCounterValue;
                    if (result.HasBeenLocked)
                    {
                        user.SignaturePassword.IsLocked = true;
                    }
                }
                else
                {
                    user.LogonPassword.WrongTries = result.NewCounterValue;
                    if (result.HasBeenLocked)
                    {
                        user.LogonPassword.IsLocked = true;
                    }
                }
            }
            Data.UpdateLastAccessTime();
            Data.RequestDelayedSave();
        }

        internal void CacheData(GetGlobalPoliciesCommand command, GetGlobalPoliciesResult result)
        {
            GlobalPolicies.CacheData(command, result);
        }

        /// <summary>
        /// A global policies change can alter both caches, so both the global policies cache and
        /// the privileged actions cache take the result.
        /// </summary>
        internal void CacheData(SetGlobalPoliciesCommand command, SetGlobalPoliciesResult result)
        {
            GlobalPolicies.CacheData(command, result);
            PrivilegedActionsData.CacheData(command, result);
        }

        /// <summary>
        /// Writes returned profiles to local files, which GetUserProfiles reads offline. When user
        /// mode is enabled it returns straight after writing, without marking the owners as
        /// requested or saving the main cache.
        /// </summary>
        internal void CacheData(GetUserProfilesCommand command, GetUserProfilesResult result)
        {
            if (result.Profiles != null)
            {
                NfpProfileFileAccess.WriteProfiles(result.Profiles.Values);
                if (GlobalPolicies.UserModeEnabled)
                {
                    return;
                }

                var requestedUsers = result.Profiles.Values.Cast<UserProfile>().Select(profile => profile.Owner);
                Data.SetProfilesRequestedNow(requestedUsers);

                Data.UpdateLastAccessTime();
                Data.RequestDelayedSave();
            }
        }

        /// <summary>
        /// Stores full data for the given org unit id. The overload without an id, used by
        /// GetCmUserData caching, leaves it to Data to take the org unit from the data.
        /// </summary>
        internal void CacheData(Guid orgUnitId, CmUserOrgUnitData fullOrgUnitData)
        {
            Data.UpdateFullOrgUnitData(orgUnitId, fullOrgUnitData);
        }

        internal void CacheData(ManageTagsCommand command, ManageTagsResult result)
        {
            if (result.Tags != null)
            {
                // Each returned category replaces the cached tags of that category. Categories not
                // in the result keep their cached tags.
                foreach (KeyValuePair<TagCategoryId, Tags> pair in result.Tags)
                {
                    TagCategoryId category = pair.Key;
                    Tags tags = pair.Value;
                    TagData.ReplaceTagsOfCategory(category, tags);
                }
            }
        }

        internal void CacheData(CmUserOrgUnitData fullOrgUnitData)
        {
            Data.UpdateFullOrgUnitData(fullOrgUnitData);
        }


        internal void CacheData(ManagePrivilegedActionsCommand command, ManagePrivilegedActionsResult result)
        {
            // The privileged actions cache takes both command and result and decides itself what
            // to store.
            PrivilegedActionsData.CacheData(command, result);
        }

        internal void CacheData(GetForbiddenUserNamesCommand command, GetForbiddenUserNamesResult result)
        {
            // The returned entries replace the cached forbidden names as they are.
            Data.ForbiddenUserNames = result.Entries;
        }

        internal void CacheData(ResetUserPasswordCommand command, ResetUserPasswordResult result)
        {
            // This method must exist, even if it does nothing, so that the automatic caching
            // mechanism described in ProxyApiModule.ApiCallRestartingWhenNfpEnded() can work.
            // (See remarks in the ResetUserPassword command for further explanations.)
        }
        #endregion Cache data after contact with server

    }
}
