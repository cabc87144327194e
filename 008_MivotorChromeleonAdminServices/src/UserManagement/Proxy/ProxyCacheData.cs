/*
 * Keeps an in-memory copy of user-management data and saves it to disk. The data covers users,
 * access groups, roles, org units, their member lists, per-org-unit policy sets, LDAP password
 * hashes, admin rights and profile requests. Load reads the binary file when it exists and
 * otherwise falls back to the older file format. Either path flags a save, so the next
 * DoSaveDirtyData call writes the binary file and DoSave then deletes the older file. Mutators
 * change the collections and set a dirty flag through RequestDelayedSave, and most public methods
 * serialize access with lock(this). UpdateFullOrgUnitData replaces everything belonging to one org
 * unit, and BuildFullOrgUnitData reassembles it from the cached lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using System.Globalization;
using Com = Mivotor.Chromeleon.Common;
using ComData = Mivotor.Chromeleon.Common.UserManagement.Data;
using ComFileAccess = Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Log = log4net.ILog;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
    /// <summary>
    /// Contains the cached user management data
    /// </summary>
    [CmDataContract]
    class ProxyCacheData
    {
        #region private fields
        /// <summary>
        /// Tag used when the cache data gets written into XML/binary file
        /// </summary>
        public const string SAVE_NODE_NAME = "NfpCache";

        /// <summary>
        /// Lifetime of requests in the sense of "last time it has been claimed to be interesting".
        /// Works like upload/download cache incl. "use value if less than X-days old".
        /// </summary>
        private const int USER_PROFILE_REQUEST_CACHE_TIME_DAYS = 30;

        /// <summary>
        /// Time of the last full refresh. DateTime.MinValue means the cache was never filled, and
        /// IsOutDatedForLogon treats that case as not outdated. UpdateFullOrgUnitData sets it to
        /// the current local time through UpdateLastAccessTime.
        /// </summary>
        [CmDataMember(MemberName = "LastAccessTime")]
        private DateTime m_LastAccessTime = DateTime.MinValue;
        /// <summary>
        /// Name of the user server this cache belongs to. CheckAndSetRemoteComputerName compares it
        /// ignoring case and wipes the cache when the name differs.
        /// </summary>
        [CmDataMember(MemberName = "ComputerName")]
        private string m_ComputerName;
        /// <summary>
        /// Single policies object of the older layout. The UserDatabasePolicies getter moves it
        /// into the per-org-unit dictionary under the common org unit id and then sets this field
        /// to null.
        /// </summary>
        [CmDataMember(MemberName = "Policies")]
        private Com.UserManagement.Data.Policies m_Policies;
        /// <summary>
        /// Policy sets keyed by org unit id. Clear creates it empty. It is null only after a load
        /// whose data lacked it, and in that case the UserDatabasePolicies getter recreates it on
        /// first access.
        /// </summary>
        [CmDataMember(MemberName = "UserDBPolicies", KnownType = typeof(ComData.PoliciesSet))]
        private Dictionary<Guid, Com.UserManagement.Data.PoliciesSet> m_UserDatabasePolicies;
        /// <summary>
        /// Users are stored without their group and role lists. BuildFullUserData rebuilds those
        /// lists from the two member dictionaries.
        /// </summary>
        [CmDataMember(MemberName = "UserList", KnownType = typeof(Com.UserManagement.Data.UserData))]
        private List<Com.UserManagement.Data.UserData> m_UserList;
        [CmDataMember(MemberName = "AccessGroups", KnownType = typeof(Com.UserManagement.Data.AccessGroup))]
        private List<Com.UserManagement.Data.AccessGroup> m_AccessGroups;
        /// <summary>
        /// Member lists keyed by access group id. SetAccessGroupMembers and AddAccessGroup both use
        /// the list's own AccessGroupId as the key, so key and list agree.
        /// </summary>
        [CmDataMember(MemberName = "AccessGroupMembers", KnownType = typeof(Com.UserManagement.Data.AccessGroupMemberList))]
        private Dictionary<Guid, Com.UserManagement.Data.AccessGroupMemberList> m_AccessGroupMembers;
        [CmDataMember(MemberName = "Roles", KnownType = typeof(Com.UserManagement.Data.Role))]
        private List<Com.UserManagement.Data.Role> m_Roles;
        [CmDataMember(MemberName = "OrgUnits", KnownType = typeof(Com.UserManagement.Data.OrgUnit))]
        private List<Com.UserManagement.Data.OrgUnit> m_OrgUnits;
        /// <summary>
        /// Member lists keyed by role id. SetRoleMembers and AddRole use the list's RoleId as the
        /// key.
        /// </summary>
        [CmDataMember(MemberName = "RoleMembers", KnownType = typeof(Com.UserManagement.Data.RoleMemberList))]
        private Dictionary<Guid, Com.UserManagement.Data.RoleMemberList> m_RoleMembers;
        /// <summary>
        /// Has no CmDataMember attribute, unlike the fields around it. It is written and read
        /// through the binary file content in DoSave and LoadNew. It stays null until set through
        /// ForbiddenUserNames or loaded.
        /// </summary>
        private List<Mivotor.Chromeleon.Common.UserManagement.Data.ForbiddenUserNameEntry> m_ForbiddenUserNames;
        [CmDataMember(MemberName = "UserServerInfo")]
        private ComData.UserServerInfo m_ServerInfo;
        /// <summary>
        /// Password hash strings per user id, written by CacheLDAPPassword and compared by
        /// VerifyLDAPPassword. Clear does not reset this dictionary.
        /// </summary>
        [CmDataMember(MemberName = "LDAPHash")]
        private Dictionary<Guid, String> m_CachedLDAPPasswordHashs;
        /// <summary>
        /// Maps each requested profile, by user id or by name, to the local time it was last
        /// requested. CleanupProfileRequests drops entries that are too old or whose user is no
        /// longer cached.
        /// </summary>
        [CmDataMember(MemberName = "ProfileRequests", KnownType = typeof(ComData.UserProfileId))]
        private Dictionary<ComData.UserProfileId, DateTime> m_ProfileRequests;
        /// <summary>
        /// Per-user admin rights keyed by user id. It has no CmDataMember attribute, but DoSave and
        /// LoadNew carry it through the binary file content. Clear does not reset it.
        /// </summary>
        private Dictionary<Guid, ComData.UserAdminRights> m_AdminRights;
        /// <summary>
        /// Set by RequestDelayedSave and directly by the profile-request methods. DoSaveDirtyData
        /// writes to disk only while it is true, and DoSave sets it back to false.
        /// </summary>
        private bool m_DataDirty;
        #endregion private fields

        #region public methods
        /// <summary>
        /// Constructor
        /// </summary>
        public ProxyCacheData()
        {
            // Starts every downloaded collection as an empty instance, so a fresh object returns
            // empty lists rather than null. The LDAP hash and admin-rights dictionaries, the
            // forbidden names, the computer name and the server info all stay null until first
            // use.
            Clear();
        }

        /// <summary>
        /// Computername of the CmUserServer.
        /// </summary>
        public string ComputerName
        {
            get
            {
                return m_ComputerName;
            }
            set
            {
                m_ComputerName = value;
            }
        }

        /// <summary>
        /// Information about the CmUserServer.
        /// </summary>
        public ComData.UserServerInfo ServerInfo
        {
            get
            {
                return m_ServerInfo;
            }
            set
            {
                m_ServerInfo = value;
            }
        }

        /// <summary>
        /// All users in cache
        /// </summary>
        public List<Com.UserManagement.Data.UserData> UserList
        {
            get
            {
                return m_UserList;
            }
            set
            {
                m_UserList = value;
            }
        }

        /// <summary>
        /// All access groups in cache
        /// </summary>
        public List<Com.UserManagement.Data.AccessGroup> AccessGroups
        {
            get
            {
                return m_AccessGroups;
            }
            set
            {
                m_AccessGroups = value;
            }
        }

        /// <summary>
        /// All Roles in cache
        /// </summary>
        public List<Com.UserManagement.Data.Role> Roles
        {
            get
            {
                return m_Roles;
            }
            set
            {
                m_Roles = value;
            }
        }

        /// <summary>
        /// All OrgUnits in cache
        /// </summary>
        public List<Com.UserManagement.Data.OrgUnit> OrgUnits
        {
            get
            {
                return m_OrgUnits;
            }
            set
            {
                m_OrgUnits = value;
            }
        }

        /// <summary>
        /// Last time when the data have been downloaded from the server.
        /// </summary>
        public DateTime LastAccessTime
        {
            get
            {
                return m_LastAccessTime;
            }
            set
            {
                m_LastAccessTime = value;
            }
        }

        /// <summary>
        /// True if the cache contents may not be used anymore for logon.
        /// </summary>
        public bool IsOutDatedForLogon
        {
            get
            {
                if (m_LastAccessTime == DateTime.MinValue)
                {
                    // Never been refreshed - contents unknown
                    return false;
                }

                // Uses local time to match UpdateLastAccessTime, which stores DateTime.Now. The
                // 30-day limit is shared with the lifetime of profile requests. A refresh 29.5
                // days ago gives false, while exactly 30 or more days gives true.
                DateTime now = DateTime.Now;
                TimeSpan ts = now - m_LastAccessTime;

                return ts.TotalDays >= USER_PROFILE_REQUEST_CACHE_TIME_DAYS;
            }
        }

        /// <summary>
        /// All AccessGroupMembers in cache
        /// </summary>
        public Dictionary<Guid, Com.UserManagement.Data.AccessGroupMemberList> AccessGroupMembers
        {
            get
            {
                return m_AccessGroupMembers;
            }
            set
            {
                m_AccessGroupMembers = value;
            }
        }

        /// <summary>
        /// All RoleMembers in cache
        /// </summary>
        public Dictionary<Guid, Com.UserManagement.Data.RoleMemberList> RoleMembers
        {
            get
            {
                return m_RoleMembers;
            }
            set
            {
                m_RoleMembers = value;
            }
        }

        /// <summary>
        /// Logger used by the cache.
        /// </summary>
        public log4net.ILog Log
        {
            // Must be assigned before Load, LoadOld, LoadNew, DoSave or
            // CheckAndSetRemoteComputerName runs, because they call it without a null check.
            get;
            set;
        }

        /// <summary>
        /// Cached forbidden user names.
        /// </summary>
        public IEnumerable<Mivotor.Chromeleon.Common.UserManagement.Data.ForbiddenUserNameEntry> ForbiddenUserNames
        {
            get
            {
                return m_ForbiddenUserNames;
            }
            set
            {
                // Copies the sequence into a new list, so later changes to the caller's collection
                // do not show up in the cache. A null value stays null.
                m_ForbiddenUserNames = value == null ? null : new List<Mivotor.Chromeleon.Common.UserManagement.Data.ForbiddenUserNameEntry>(value);
            }
        }
        #region private methods

        /// <summary>
        /// Turns a sequence of Guids into a dictionary of Guids, i.e. a quickly searchable set.
        /// </summary>
        /// <param name="guids">Sequence of Guids</param>
        private Dictionary<Guid, int> MakeGuidDict(IEnumerable<Guid> guids)
        {
            // Only the keys matter and every value is 1. Duplicate ids collapse into one key. Null
            // or empty input gives an empty dictionary, so ContainsKey then returns false for
            // every id.
            Dictionary<Guid, int> result = new Dictionary<Guid, int>();

            if ((guids == null) || !guids.Any())
            {
                return result;
            }

            foreach (Guid guid in guids)
            {
                result[guid] = 1;
            }

            return result;
        }

        /// <summary>
        /// Saves the cache file
        /// </summary>
        private void DoSave()
        {
            // The write goes to the binary path. The older-format file at NfpDataFilePathName is
            // deleted only when this write returns without throwing.
            string filePathName = CmUserFileAccess.NfpDataFilePathNameBinary;
            Stopwatch stopWatch;

            // Lock monitor of the cache object
            lock (this)
            {
                // The timer starts after the lock is taken, so the logged duration covers the
                // write and not the time spent waiting for other callers.
                stopWatch = Stopwatch.StartNew();

                Log.Info("Writing cache data: " + filePathName);

                // The file content object is filled from the current fields while the lock is
                // held, so other locked methods cannot change the collections during the write.
                // FullUserData is left null because users go into UserList and their memberships
                // go into the member dictionaries.
                try
                {
                    // Note: ProxyCacheDataFileContent encapsules the data to store and maps it onto the
                    // data type required for serialization.
                    CmUserFileAccess.WriteObjectToBinaryFile(
                        new ProxyCacheDataFileContent()
                        {
                            ComputerName = m_ComputerName,
                            LastAccessTime = m_LastAccessTime,
                            UserDatabasePolicies = m_UserDatabasePolicies,
                            UserList = m_UserList,
                            FullUserData = null,
                            AccessGroups = m_AccessGroups,
                            AccessGroupMembers = m_AccessGroupMembers,
                            Roles = m_Roles,
                            OrgUnits = m_OrgUnits,
                            RoleMembers = m_RoleMembers,
                            ServerInfo = m_ServerInfo,
                            CachedLDAPPasswordHashs = m_CachedLDAPPasswordHashs,
                            ProfileRequests = m_ProfileRequests,
                            ForbiddenUserNames = m_ForbiddenUserNames,
                            AdminRights = m_AdminRights
                        }, filePathName);
                    Log.Debug("Wrote cache data in " + stopWatch.ElapsedMilliseconds.ToString() + " ms.");

                    // On success delete the obsolete NFP XML cache (if any).
                    var filepath = CmUserFileAccess.NfpDataFilePathName;
                    // Runs only after a successful write. When the write throws, this line is
                    // skipped and the older file stays on disk.
                    CmUserFileAccess.FileAccessLayer.DeleteFileInclusiveBakAndTmpIfExists(filepath);
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown, so DoSaveDirtyData still returns 1
                    // for this call.
                    Log.Error("Error writing cache data: " + filePathName, ex);
                }
                m_DataDirty = false;
            }
        }

        /// <summary>
        /// Clears the cache
        /// </summary>
        private void Clear()
        {
            // Resets only the downloaded content. Computer name, server info, LDAP hashes, admin
            // rights and forbidden names keep their values, which is why
            // CheckAndSetRemoteComputerName replaces the hash and rights dictionaries itself.
            m_LastAccessTime = DateTime.MinValue;
            // With m_Policies null, the UserDatabasePolicies getter has nothing to migrate, and
            // the freshly created dictionary below is used as is.
            m_Policies = null;
            m_UserList = new List<ComData.UserData>();
            m_AccessGroups = new List<ComData.AccessGroup>();
            m_AccessGroupMembers = new Dictionary<Guid, ComData.AccessGroupMemberList>();
            m_Roles = new List<ComData.Role>();
            m_RoleMembers = new Dictionary<Guid, ComData.RoleMemberList>();
            m_UserDatabasePolicies = new Dictionary<Guid, ComData.PoliciesSet>();
            m_OrgUnits = new List<ComData.OrgUnit>();
            m_ProfileRequests = new Dictionary<ComData.UserProfileId, DateTime>();
        }

        /// <summary>
        /// Reads the older-format file into this instance under SAVE_NODE_NAME, then flags a save.
        /// The next DoSaveDirtyData therefore writes the binary file, and DoSave removes the older
        /// one. A missing file and any other failure both end with an empty cache that is also
        /// flagged for saving.
        /// </summary>
        public void LoadOld()
        {
            string filePathName = CmUserFileAccess.NfpDataFilePathName;

            // Lock monitor of the cache object
            lock (this)
            {
                try
                {
                    Log.Info("Loading cache data: " + filePathName);
                    CmUserFileAccess.ReadObjectFromFile(this, SAVE_NODE_NAME, filePathName, true);
                    RequestDelayedSave(); // -> Save it in binary format now
                }
                catch (FileNotFoundException)
                {
                    Log.Info("Cache data not found, starting with clean cache.");
                    Clear();
                    RequestDelayedSave();
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to load NFP data, using blank data.", ex);
                    Clear();
                    RequestDelayedSave();
                }
            }
        }

        /// <summary>
        /// Reads the binary file and copies each collection into a new list or dictionary held by
        /// this object. A member that is null in the file stays null here, and several methods
        /// create such a collection on their first write. m_Policies is not restored on this path,
        /// so the UserDatabasePolicies getter has something to migrate only after LoadOld.
        /// </summary>
        public void LoadNew()
        {
            string filePathName = CmUserFileAccess.NfpDataFilePathNameBinary;
            ProxyCacheDataFileContent fileContent;

            // Lock monitor of the cache object
            lock (this)
            {
                try
                {
                    Log.Info("Loading cache data: " + filePathName);
                    fileContent = CmUserFileAccess.ReadObjectFromBinaryFile<ProxyCacheDataFileContent>(filePathName);

                    // A null read result is handled like a missing file: the cache is cleared and
                    // flagged, so a binary file is written at the next save.
                    if (fileContent == null)
                    {
                        Log.Info("Cache data not found, staring with clean cache.");
                        Clear();
                        RequestDelayedSave();
                        return;
                    }

                    // Note: ProxyDataFileContent encapsules the data loaded and maps it onto the actual
                    // data type required.
                    m_ComputerName = fileContent.ComputerName;
                    // The stored refresh time is kept as is, so IsOutDatedForLogon keeps counting
                    // from the last real refresh across restarts.
                    m_LastAccessTime = fileContent.LastAccessTime;
                    m_UserDatabasePolicies = fileContent.UserDatabasePolicies == null ? null : new Dictionary<Guid, ComData.PoliciesSet>(fileContent.UserDatabasePolicies);
                    m_UserList = fileContent.UserList == null ? null : new List<ComData.UserData>(fileContent.UserList);
                    m_AccessGroups = fileContent.AccessGroups == null ? null : new List<ComData.AccessGroup>(fileContent.AccessGroups);
                    m_AccessGroupMembers = fileContent.AccessGroupMembers == null ? null : new Dictionary<Guid, ComData.AccessGroupMemberList>(fileContent.AccessGroupMembers);
                    m_Roles = fileContent.Roles == null ? null : new List<ComData.Role>(fileContent.Roles);
                    m_OrgUnits = fileContent.OrgUnits == null ? null : new List<ComData.OrgUnit>(fileContent.OrgUnits);
                    m_RoleMembers = fileContent.RoleMembers == null ? null : new Dictionary<Guid, ComData.RoleMemberList>(fileContent.RoleMembers);
                    m_ServerInfo = fileContent.ServerInfo;
                    m_CachedLDAPPasswordHashs = fileContent.CachedLDAPPasswordHashs == null ? null : new Dictionary<Guid, string>(fileContent.CachedLDAPPasswordHashs);
                    m_ProfileRequests = fileContent.ProfileRequests == null ? null : new Dictionary<ComData.UserProfileId, DateTime>(fileContent.ProfileRequests); ;
                    m_ForbiddenUserNames = fileContent.ForbiddenUserNames == null ? null : new List<ComData.ForbiddenUserNameEntry>(fileContent.ForbiddenUserNames); ;
                    m_AdminRights = fileContent.AdminRights == null ? null : new Dictionary<Guid, ComData.UserAdminRights>(fileContent.AdminRights);
                }
                catch (Exception ex)
                {
                    // Any failure while reading or mapping falls back to an empty cache that is
                    // flagged for saving, the same outcome as LoadOld.
                    Log.Error("Failed to load NFP data, using blank data.", ex);
                    Clear();
                    RequestDelayedSave();
                }
            }
        }

        /// <summary>
        /// The binary file's presence alone decides the path. Once DoSave has written it, every
        /// later Load goes through LoadNew.
        /// </summary>
        public void Load()
        {
            if (CmUserFileAccess.FileAccessLayer.FileExists(CmUserFileAccess.NfpDataFilePathNameBinary))
            {
                LoadNew();
            }
            else
            {
                LoadOld();
            }
        }

        /// <summary>
        /// Sets the dirty flag for the NFP cache file
        /// </summary>
        public void RequestDelayedSave()
        {
            // Only marks the data as changed. Nothing is written until DoSaveDirtyData runs, so
            // many changes can be collected into one write.
            m_DataDirty = true;
        }

        /// <summary>
        /// Checks the dirty flag for the NFP cache file and 
        /// perfomrs the save, if the dirty flag is set.
        /// </summary>
        public int DoSaveDirtyData()
        {
            // Returns 0 without touching the disk when nothing changed. A return of 1 means DoSave
            // ran, including runs where the write failed and was only logged.
            if (m_DataDirty == false)
            {
                return 0;
            }

            DoSave();
            return 1;
        }

        /// <summary>
        /// Updates the timestamp for this cache
        /// </summary>
        public void UpdateLastAccessTime()
        {
            // Stores local time, which IsOutDatedForLogon and DaysOld compare against
            // DateTime.Now.
            m_LastAccessTime = DateTime.Now;
        }

        /// <summary>
        /// Checks if the timestamp for this cache is newer 
        /// than own outdate time.
        /// </summary>
        public void CheckNotOutdatedForLogon(Exception priorException)
        {
            // Passes when the cache was never refreshed or is younger than 30 days. Otherwise it
            // throws, keeping priorException as the inner cause when one was given.
            if (IsOutDatedForLogon)
            {
                if (priorException == null)
                {
                    throw new UserManagementNfpOutdatedForLogonException();
                }
                else
                {
                    throw new UserManagementNfpOutdatedForLogonException(priorException);
                }
            }
        }

        /// <summary>
        /// Returns true and wipes the cache when the stored name is null or differs ignoring case
        /// under invariant culture. For example, a stored "SERVER" and a given "server" leave
        /// everything unchanged and return false. A null argument with a stored name counts as a
        /// change, so the stored name becomes null.
        /// </summary>
        public bool CheckAndSetRemoteComputerName(string computerName)
        {
            bool changed = false;

            lock (this)
            {
                if ((m_ComputerName == null) ||
                    (String.Compare(m_ComputerName, computerName, true, CultureInfo.InvariantCulture) != 0))
                {
                    var logMessage = string.Format("Clearing NFP-Cache after reconfiguration from {0} to {1}", m_ComputerName, computerName);
                    Log.Warn(logMessage);
                    Clear();
                    // Clear leaves these two dictionaries alone, so they are replaced here to drop
                    // the hashes and rights collected for the previous server.
                    m_CachedLDAPPasswordHashs = new Dictionary<Guid, String>();
                    m_AdminRights = new Dictionary<Guid, ComData.UserAdminRights>();
                    m_ComputerName = computerName;
                    // Flags a save so the new name and the empty cache are persisted at the next
                    // DoSaveDirtyData.
                    RequestDelayedSave();
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Caches a profile request, i.e. adds it to cache,
        /// registering the time.
        /// </summary>
        /// <param name="userProfileId">Id or name (or null - legal).</param>
        public void SetProfileRequestedNow(ComData.UserProfileId userProfileId)
        {
            // Null ids are ignored, so SetProfilesRequestedNow can pass sequences that contain
            // nulls.
            if (userProfileId == null)
            {
                return;
            }

            // The dictionary can be null after LoadNew reads a file that lacked it.
            if (m_ProfileRequests == null)
            {
                m_ProfileRequests = new Dictionary<ComData.UserProfileId, DateTime>();
            }

            // Overwriting an existing key refreshes its timestamp. A profile requested again
            // within every 30 days therefore never ages out.
            m_ProfileRequests[userProfileId] = DateTime.Now;
            m_DataDirty = true;
        }

        /// <summary>
        /// Calls SetProfileRequestedNow() on all items in the sequence.
        /// </summary>
        /// <param name="userProfileIds">Sequence of Ids or names.</param>
        public void SetProfilesRequestedNow(IEnumerable<ComData.UserProfileId> userProfileIds)
        {
            if (userProfileIds == null)
            {
                return;
            }

            // Each element is handled separately, including the null check and the dirty flag.
            foreach (ComData.UserProfileId userProfileId in userProfileIds)
            {
                SetProfileRequestedNow(userProfileId);
            }
        }

        /// <summary>
        /// Calculates integer number of days a time signature is old
        /// at this very moment.
        /// </summary>
        /// <param name="time">Time (local time).</param>
        /// <returns>Number of days the time signature is old at this very moment.</returns>
        private static int DaysOld(DateTime time)
        {
            try
            {
                // The cast truncates toward zero. An entry 30 days and 23 hours old gives 30 and
                // passes a 30-day limit, so it is dropped only once it is 31 whole days old. Times
                // in the future give zero or less and count as fresh.
                TimeSpan ts = DateTime.Now - time;
                return (int)ts.TotalDays;
            }
            catch
            {
                // The fallback is far above any limit used in this class, so an entry whose age
                // cannot be computed counts as expired.
                return 1000000; // Something is wrong -> very old
            }
        }

        /// <summary>
        /// Returns the sequence of all requests that are considered to be valid/alive.
        /// </summary>
        /// <returns>Sequence of user profile ids.</returns>
        public IEnumerable<ComData.UserProfileId> GetActiveProfileRequests()
        {
            // The cleanup runs first. It also drops requests whose user is no longer cached and
            // may set the dirty flag.
            CleanupProfileRequests(USER_PROFILE_REQUEST_CACHE_TIME_DAYS);

            // Returns a new list, so callers can enumerate it while the dictionary changes. The
            // filter uses the same limit and DaysOld as the cleanup, so right after the cleanup it
            // normally keeps every remaining entry.
            IEnumerable<ComData.UserProfileId> requests =
                m_ProfileRequests == null || m_ProfileRequests.Count < 1 ?
                    new List<ComData.UserProfileId>() :
                    new List<ComData.UserProfileId>(               
                        from item
                            in m_ProfileRequests.Cast<KeyValuePair<ComData.UserProfileId, DateTime>>()
                            where DaysOld(item.Value) <= USER_PROFILE_REQUEST_CACHE_TIME_DAYS
                        select item.Key);

            return requests;
        }

        /// <summary>
        /// Removes the obsolete requests.
        /// </summary>
        /// <param name="daysWhenObsolete">Everything older will be removed.</param>
        private void CleanupProfileRequests(int daysWhenObsolete)
        {
            if (m_ProfileRequests == null || m_ProfileRequests.Count < 1)
            {
                return; // Nothing to do
            }

            bool changed = false;
            // A filtered copy is built because a Dictionary cannot have entries removed while it
            // is being enumerated. m_ProfileRequests is replaced only when at least one entry was
            // dropped, so an unchanged cache is not flagged for saving.
            Dictionary<ComData.UserProfileId, DateTime> validRequests =
                new Dictionary<ComData.UserProfileId, DateTime>();

            foreach (KeyValuePair<ComData.UserProfileId, DateTime> item in m_ProfileRequests)
            {
                ComData.UserProfileId profileId = item.Key;
                DateTime timeRequest = item.Value;

                // Check if the request has become obsolete
                if (DaysOld(timeRequest) > daysWhenObsolete)
                {
                    changed = true; // The cache data on disk are outdated
                    continue; // Skip it
                }

                // A request whose user is missing from the cache is dropped even when it is
                // recent. The check goes through FindUserData, which takes the same lock again;
                // that works because the lock is re-entrant.
                if (!ExistsUserForProfile(profileId))
                {
                    changed = true; // The cache data on disk are outdated
                    continue; // Skip it
                }

                validRequests[profileId] = timeRequest; // Keep it
            }

            if (changed)
            {
                // Update and mark for save
                m_ProfileRequests = validRequests;
                m_DataDirty = true;
            }
        }

        /// <summary>
        /// Checks whether the corresponding user exists for the profile id.
        /// </summary>
        /// <param name="profileId">Profile id. Both user id and user name are supported.</param>
        /// <returns>True if exists, false otherwise (also null id is legal)</returns>
        private bool ExistsUserForProfile(ComData.UserProfileId profileId)
        {
            if (profileId == null)
            {
                return false;
            }
            // IdentifyByUserId picks between the id lookup and the name lookup. The name lookup
            // ignores case, so "Admin" and "admin" find the same user.
            if (profileId.IdentifyByUserId)
            {
                return FindUserData(profileId.UserId) != null;
            }
            else
            {
                return FindUserData(profileId.UserName) != null;
            }
        }
        #endregion private methods
        #endregion public methods

        /// <summary>
        /// Dictionary containing either all UserDatabasePolicy sets by org unit.
        /// </summary>
        public IDictionary<Guid, ComData.PoliciesSet> UserDatabasePolicies
        {
            get
            {
                // If we're migrating an old cache, move the policies to the new data storage
                if (m_UserDatabasePolicies == null)
                {
                    m_UserDatabasePolicies = new Dictionary<Guid, ComData.PoliciesSet>();

                    if (m_Policies != null)
                    {
                        // For example, a cache read by LoadOld that holds only the old Policies
                        // node ends up with one entry, keyed by CommonOrgUnit.Id. Clearing
                        // m_Policies afterwards keeps the migration from repeating.
                        m_UserDatabasePolicies[ComData.OrgUnit.CommonOrgUnit.Id] = m_Policies.ToPoliciesSet();
                        m_Policies = null; // Stop saving this node
                    }
                }

                return m_UserDatabasePolicies;
            }
        }

        /// <summary>
        /// Gets or sets policies of the user database.
        /// In case of multi user databases this equals the policies of the common org unit.
        /// </summary>
        public ComData.Policies OldUserDatabasePolicies
        {
            get
            {
                // Throws NfpNotAvailable when the common org unit has no entry or a null entry.
                // Otherwise it returns a new Policies object built from the common set on every
                // call.
                ComData.UserDatabasePolicies commonPolicies = TryGetPoliciesOfOrgUnit(ComData.OrgUnit.CommonOrgUnit.Id);

                if (commonPolicies == null)
                {
                    throw new UserManagementNfpNotAvailableException(UserManagementResources.ERR_USERDB_POLICIES_NOT_CACHED);
                }

                ComData.Policies oldUserDbPolicies = new ComData.Policies(commonPolicies.PoliciesSet);
                return oldUserDbPolicies;
            }
            set
            {
                // A null value removes the common entry, and GetActivePoliciesOfOrgUnit and this
                // getter then throw until policies are set again.
                if (value != null)
                {
                    UserDatabasePolicies[ComData.OrgUnit.CommonOrgUnit.Id] = value.ToPoliciesSet();
                }
                else
                {
                    UserDatabasePolicies.Remove(ComData.OrgUnit.CommonOrgUnit.Id);
                }
            }
        }

        /// <summary>
        /// Returns null both for an unknown org unit and for a stored null set. Otherwise it wraps
        /// the stored set in a new UserDatabasePolicies object.
        /// </summary>
        public ComData.UserDatabasePolicies TryGetPoliciesOfOrgUnit(Guid orgUnitId)
        {
            ComData.PoliciesSet orgUnitPolicies;

            if (!UserDatabasePolicies.TryGetValue(orgUnitId, out orgUnitPolicies))
            {
                return null;
            }

            if (orgUnitPolicies == null)
            {
                return null;
            }

            return new ComData.UserDatabasePolicies(orgUnitPolicies);
        }

        /// <summary>
        /// Returns the stored set itself rather than a wrapper. A stored null and a missing key
        /// give the same null result.
        /// </summary>
        public ComData.PoliciesSet TryGetPoliciesSetOfOrgUnit(Guid orgUnitId)
        {
            ComData.PoliciesSet orgUnitPolicies;

            if (!UserDatabasePolicies.TryGetValue(orgUnitId, out orgUnitPolicies))
            {
                return null;
            }

            return orgUnitPolicies;
        }

        /// <summary>
        /// The common org unit's policies are required even for other org units. If org unit A has
        /// its own entry, the result is the common set merged with A's set by the two-argument
        /// constructor. If org unit B has none, the common policies are returned unchanged.
        /// </summary>
        public ComData.UserDatabasePolicies GetActivePoliciesOfOrgUnit(Guid orgUnitId)
        {
            // Policies common org unit
            ComData.UserDatabasePolicies commonPolicies = TryGetPoliciesOfOrgUnit(ComData.OrgUnit.CommonOrgUnit.Id);
            if (commonPolicies == null)
            {
                throw new UserManagementNfpNotAvailableException(UserManagementResources.ERR_USERDB_POLICIES_NOT_CACHED);
            }

            if (orgUnitId == ComData.OrgUnit.CommonOrgUnit.Id)
            {
                return commonPolicies;
            }

            // Policies of the specified org unit or, if the org unit does not exist, those of the common org unit
            ComData.UserDatabasePolicies orgUnitPolicies = TryGetPoliciesOfOrgUnit(orgUnitId);
            if (orgUnitPolicies == null)
            {
                return commonPolicies;
            }

            // Merge the commonPolicies and the orgUnitPolicies
            ComData.UserDatabasePolicies activePolicies = new ComData.UserDatabasePolicies(commonPolicies, orgUnitPolicies);
            return activePolicies;
        }

        /// <summary>
        /// For each requested id, stores the server's set or a new empty PoliciesSet, overwriting
        /// any cached set. For example, requesting {A, B} with results {A: x} stores A = x and B =
        /// empty. After that, TryGetPoliciesOfOrgUnit(B) returns non-null.
        /// </summary>
        public void AddUserDbPolicies(IEnumerable<Guid> requestedOrgUnitPolicies, IDictionary<Guid, ComData.PoliciesSet> results)
        {
            if (requestedOrgUnitPolicies == null || results == null)
            {
                return;
            }

            foreach (Guid orgUnitId in requestedOrgUnitPolicies)
            {
                ComData.PoliciesSet orgUnitPolicies;
                results.TryGetValue(orgUnitId, out orgUnitPolicies);

                if (orgUnitPolicies == null)
                {
                    orgUnitPolicies = new ComData.PoliciesSet();
                }

                UserDatabasePolicies[orgUnitId] = orgUnitPolicies;
            }    
        }

        /// <summary>
        /// Merges changes into the cached set in place rather than replacing it. An org unit that
        /// is missing or null in the cache first gets an empty set, so its result is the change
        /// merged into an empty set.
        /// </summary>
        public void MergeUserDbPolicyChanges(IDictionary<Guid, ComData.PoliciesSet> dictionary)
        {
            if (dictionary == null)
            {
                return;
            }

            // Update the cache with the changes
            foreach (KeyValuePair<Guid, ComData.PoliciesSet> entry in dictionary)
            {
                Guid orgUnitId = entry.Key;

                ComData.PoliciesSet cachedPolicies;
                UserDatabasePolicies.TryGetValue(orgUnitId, out cachedPolicies);
                if (cachedPolicies == null)
                {
                    cachedPolicies = new ComData.PoliciesSet();
                    UserDatabasePolicies[orgUnitId] = cachedPolicies;
                }

                ComData.PoliciesSet updatedPolicies = entry.Value;
                cachedPolicies.Merge(updatedPolicies);
            }
        }

        #region manage user data
        /// <summary>
        /// Removes a single user. Favor using RemoveAllUserData(IEnumerable(Guid))
        /// when removing multiple users.
        /// </summary>
        /// <param name="userId">User guid</param>
        /// <returns>True if successful</returns>
        private bool RemoveUserData(Guid userId)
        {
            // Returns immediately after Remove, because changing a List while foreach walks it
            // would throw on the next step. Only the first user with the id is removed.
            if (m_UserList == null)
            {
                return false;
            }

            foreach (Com.UserManagement.Data.UserData user in m_UserList)
            {
                if (user.Id == userId)
                {
                    m_UserList.Remove(user);
                    return true;
                }
            }

            return false;
        }

        private void RemoveAllUserData(IEnumerable<Guid> userIds)
        {
            // Rebuilds the list without the listed ids instead of removing items in place. Every
            // user with a listed id is removed, duplicates included.
            if ((userIds == null) ||
                (m_UserList == null))
            {
                return;
            }

            // Speed up...
            Dictionary<Guid, int> filter = MakeGuidDict(userIds);

            // Do it
            if (m_UserList != null)
            {
                m_UserList = new List<ComData.UserData>(
                    from user
                        in (m_UserList.Cast<ComData.UserData>())
                    where
                        !filter.ContainsKey(user.Id)
                    select
                        user);
            }
        }

        private void RemoveUsersOfOrgUnit(Guid orgUnitId)
        {
            // Removes every user whose OrgUnit equals the id. UpdateFullOrgUnitData calls it
            // before AddUsers.
            if (m_UserList != null)
            {
                m_UserList = new List<ComData.UserData>(
                    from user
                        in (m_UserList.Cast<ComData.UserData>())
                    where user.OrgUnit != orgUnitId
                        select user);
            }  
        }

        /// <summary>
        /// Existing users with the incoming ids are removed first, including users filed under
        /// another org unit, so a user cannot appear twice. Each incoming user is then appended and
        /// its membership lists are updated. The users sequence is enumerated twice.
        /// </summary>
        private void AddUsers(IEnumerable<ComData.FullUserData> users)
        {
            if (users == null)
            {
                return;
            }

            RemoveAllUserData(
                from user
                    in users
                select user.Id);

            // RemoveAllUserData returns early when the list is null, so the list is created here
            // before the adds.
            if (m_UserList == null)
            {
                m_UserList = new List<ComData.UserData>();
            }

            foreach (ComData.FullUserData user in users)
            {
                m_UserList.Add(new ComData.UserData(user));
                UpdateAccessGroupMembership(user);
                UpdateRoleMembership(user);
            }
        }

        /// <summary>
        /// Updates the role membership of a connected user
        /// </summary>
        private void UpdateRoleMembership(ComData.FullUserData user)
        {
            // Every known role list gets this user's membership set to true or false from
            // IsRoleMember, so leaving a role also takes effect. Roles without a list then get a
            // new list whose only member is this user. Example: lists for R1 and R2 and user roles
            // R1 and R3 give R1 true, R2 false, and a new R3 list containing the user.
            if (m_RoleMembers == null)
            {
                m_RoleMembers = new Dictionary<Guid, ComData.RoleMemberList>();
            }

            // Update all role member lists if the current user is a member or not
            foreach (KeyValuePair<Guid, ComData.RoleMemberList> entry in m_RoleMembers)
            {
                Guid roleId = entry.Key;
                ComData.RoleMemberList roleMemberList = entry.Value;

                bool isMember = user.IsRoleMember(roleId);
                roleMemberList.SetIsMember(user.Id, isMember);
            }

            // If the current user is a member of a role but the role is not in the
            // dict yet, create a new role member list and add the current user as the first member
            foreach (Guid roleId in user.Roles)
            {
                if (!m_RoleMembers.ContainsKey(roleId))
                {
                    ComData.RoleMemberList roleMemberList = new ComData.RoleMemberList(new Guid[] {user.Id}, roleId);
                    m_RoleMembers[roleId] = roleMemberList;
                }
            }
        }

        /// <summary>
        /// Updates the access group membership of a connected user
        /// </summary>
        private void UpdateAccessGroupMembership(ComData.FullUserData user)
        {
            // Same two steps as UpdateRoleMembership, applied to access groups. Each existing list
            // is set from IsAccessGroupMember, and missing groups get a new single-member list.
            if (m_AccessGroupMembers == null)
            {
                m_AccessGroupMembers = new Dictionary<Guid, ComData.AccessGroupMemberList>();
            }

            // Update all accessgroup member lists if the current user is a member or not
            foreach (KeyValuePair<Guid, ComData.AccessGroupMemberList> entry in m_AccessGroupMembers)
            {
                Guid accessGroupId = entry.Key;
                ComData.AccessGroupMemberList accessGroupMemberList = entry.Value;

                bool isMember = user.IsAccessGroupMember(accessGroupId);
                accessGroupMemberList.SetIsMember(user.Id, isMember);
            }

            // If the current user is a member of an accessgroup but the accessgroup is not in the
            // dict yet, create a new accessgroup member list and add the current user as the first member
            foreach (Guid accessGroupId in user.AccessGroups)
            {
                if (!m_AccessGroupMembers.ContainsKey(accessGroupId))
                {
                    ComData.AccessGroupMemberList accessGroupMemberList = new ComData.AccessGroupMemberList(new Guid[] { user.Id }, accessGroupId);
                    m_AccessGroupMembers[accessGroupId] = accessGroupMemberList;
                }
            }
        }

        /// <summary>
        /// Group and role ids come from scanning every member list, so the cost grows with the
        /// number of groups and roles. The user must not be null.
        /// </summary>
        public ComData.FullUserData BuildFullUserData(ComData.UserData user)
        {
            List<Guid> accessGroups = GetAccessGroupsOfUser(user.Id);
            List<Guid> roles = GetRolesOfUser(user.Id);
            return new ComData.FullUserData(user, accessGroups, roles);
        }

        /// <summary>
        /// Matching ignores case under invariant culture, and the first match wins.
        /// </summary>
        public ComData.UserData FindUserData(string userName)
        {
            lock (this)
            {
                if (m_UserList == null)
                {
                    return null;
                }

                foreach (ComData.UserData user in m_UserList)
                {
                    if (String.Compare(user.Name, userName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        return user;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Both the lookup and the build run under the same lock, so the user list and member lists
        /// cannot change between the two steps. The nested locks inside are re-entrant.
        /// </summary>
        public ComData.FullUserData FindOrBuildFullUserData(Guid userId)
        {
            lock(this)
            {
                ComData.UserData user = FindUserData(userId);
                if (user == null)
                {
                    return null;
                }
                return BuildFullUserData(user);
            }
        }

        public ComData.FullUserData FindOrBuildFullUserData(string userName)
        {
            lock(this)
            {
                ComData.UserData user = FindUserData(userName);
                if (user == null)
                {
                    return null;
                }
                return BuildFullUserData(user);
            }
        }

        /// <summary>
        /// Linear search that returns the first user with the id, or null when the list is missing
        /// or has no match.
        /// </summary>
        public ComData.UserData FindUserData(Guid userId)
        {
            lock (this)
            {
                if (m_UserList == null)
                {
                    return null;
                }

                foreach (ComData.UserData user in m_UserList)
                {
                    if (user.Id == userId)
                    {
                        return user;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the first cached user with the same id, appends the new one, refreshes its
        /// membership lists and flags a save. Null input is ignored before the lock is taken.
        /// </summary>
        public void AddFullUserData(ComData.FullUserData fullUserData)
        {
            if (fullUserData == null)
            {
                return;
            }

            lock (this)
            {
                RemoveUserData(fullUserData.Id);
                if (m_UserList == null)
                {
                    m_UserList = new List<ComData.UserData>();
                }
                m_UserList.Add(new ComData.UserData(fullUserData));
                UpdateAccessGroupMembership(fullUserData);
                UpdateRoleMembership(fullUserData);
                RequestDelayedSave();
            }
        }

        /// <summary>
        /// An empty or null sequence returns before locking. Each element goes through the
        /// single-user overload, which skips nulls. The lock is held across the whole batch, so
        /// other locked methods see either none or all of it.
        /// </summary>
        public void AddFullUserData(IEnumerable<ComData.FullUserData> userList)
        {
            if (userList == null || !userList.Any())
            {
                return;
            }

            lock (this)
            {
                foreach (ComData.FullUserData fullUserData in userList)
                {
                    AddFullUserData(fullUserData);
                }
                RequestDelayedSave();
            }
        }

        public void RemoveUsers(IEnumerable<Guid> userList)
        {
            // Only the user list changes here. Access group and role member lists keep their
            // entries.
            lock (this)
            {
                if ((m_UserList == null) ||
                    (userList == null))
                {
                    return;
                }

                // Speed up...
                Dictionary<Guid, int> filter = new Dictionary<Guid, int>();
                foreach (Guid userId in userList)
                {
                    filter[userId] = 1;
                }

                // Do it
                if (m_UserList != null)
                {
                    List<ComData.UserData> newUserList = new List<ComData.UserData>();
                    foreach (ComData.UserData user in m_UserList)
                    {
                        if (!filter.ContainsKey(user.Id))
                        {
                            newUserList.Add(user);
                        }
                    }
                    m_UserList = newUserList;
                }
            }
        }

        /// <summary>
        /// Caches the hash of a user's LDAP password.
        /// </summary>
        public void CacheLDAPPassword(Guid userId, string password)
        {
            // Stores the result of ComputePasswordHash(password, userId) and overwrites any
            // previous hash for that user.
            lock (this)
            {
                if (m_CachedLDAPPasswordHashs == null)
                {
                    m_CachedLDAPPasswordHashs = new Dictionary<Guid, String>();
                }
                m_CachedLDAPPasswordHashs[userId] = ComData.PasswordData.ComputePasswordHash(password, userId);
            }
        }
        /// <summary>
        /// Checks whether an LDAP password hash is cached for the user.
        /// </summary>
        public bool HasLDAPPassword(Guid userId)
        {
            // Returns true only when the dictionary exists and holds an entry for the user.
            lock (this)
            {
                if (m_CachedLDAPPasswordHashs == null)
                {
                    return false;
                }

                if (!m_CachedLDAPPasswordHashs.ContainsKey(userId))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Verifies a password against the cached LDAP password hash of the user.
        /// </summary>
        public bool VerifyLDAPPassword(Guid userId, string password)
        {
            // The nested HasLDAPPassword call takes the same lock again. The type code read from
            // the stored hash decides how the candidate password is hashed.
            lock (this)
            {
                if (!HasLDAPPassword(userId))
                {
                    return false;
                }

                string hashFromPassword = m_CachedLDAPPasswordHashs[userId];
                string expectedHashType = ComData.PasswordData.GetPasswordHashTypeCode(hashFromPassword);

                // For this type code, the candidate is hashed with the same user-specific function
                // that CacheLDAPPassword uses. The comparison ignores case.
                if (expectedHashType == "P2")
                {
                    string hashToCheck = ComData.PasswordData.ComputePasswordHash(password, userId);
                    int compareResult = String.Compare(hashFromPassword, hashToCheck, true, CultureInfo.InvariantCulture);
                    return (compareResult == 0);
                }
                else
                {
                    // Any other type code is compared against ComputePasswordHashOld, which does
                    // not take the user id.
                    string hashToCheck = ComData.PasswordData.ComputePasswordHashOld(password);
                    int compareResult = String.Compare(hashFromPassword, hashToCheck, true, CultureInfo.InvariantCulture);
                    return (compareResult == 0);
                }
            }
        }

        /// <summary>
        /// Gets the user's individual policies
        /// form the cache.
        /// May return null if not available.
        /// </summary>
        /// <param name="userId">User's id</param>
        /// <returns>Policies</returns>
        public ComData.UserAdminRights FindUserAdminRights(Guid userId)
        {
            // Returns null when the dictionary was never created or holds no entry for the user.
            if (m_AdminRights == null)
            {
                return null;
            }

            ComData.UserAdminRights rights;
            m_AdminRights.TryGetValue(userId, out rights);
            return rights;
        }

        /// <summary>
        /// Gets the user's individual policies
        /// from the cache.
        /// Throws exception if not in cache. (Note FindUseradminRights to verify this beforehand.
        /// </summary>
        /// <param name="userId">user's id</param>
        /// <returns>Policies</returns>
        public ComData.UserAdminRights GetUserAdminRights(Guid userId)
        {
            // Callers that need to distinguish a missing entry without an exception use
            // FindUserAdminRights instead.
            ComData.UserAdminRights rights = FindUserAdminRights(userId);
            if (rights == null)
            {
                throw new UserManagementNfpNotAvailableException();
            }
            return rights;
        }

        /// <summary>
        /// sets the user's individual policies
        /// to the cache.
        /// </summary>
        /// <param name="userId">User's id</param>
        /// <param name="rights">Rights as from server</param>
        public void SetUserAdminRights(Guid userId, ComData.UserAdminRights rights)
        {
            // A null value is stored as an empty rights object. A later FindUserAdminRights then
            // returns non-null, and GetUserAdminRights does not throw.
            if (rights == null)
            {
                rights = new ComData.UserAdminRights();
            }
            if (m_AdminRights == null)
            {
                m_AdminRights = new Dictionary<Guid, ComData.UserAdminRights>();
            }
            m_AdminRights[userId] = rights;
        }
        /// <summary>
        /// Gets all access groups of a user
        /// </summary>
        private List<Guid> GetAccessGroupsOfUser(Guid userId)
        {
            // Scans every access group member list. The order of the result follows the
            // dictionary's enumeration order.
            List<Guid> accessGroups = new List<Guid>();
            if (m_AccessGroupMembers != null)
            {
                foreach (ComData.AccessGroupMemberList agml in m_AccessGroupMembers.Values)
                {
                    if (agml.IsMember(userId))
                    {
                        accessGroups.Add(agml.AccessGroupId);
                    }
                }
            }
            return accessGroups;
        }
        #endregion manage user data

        #region manage access groups
        private void RemoveAccessGroupsOfOrgUnit(Guid orgUnitId)
        {
            // Only the group list changes here. Member lists of the removed groups stay until
            // ReplaceAccessGroups or later updates replace them.
            if (m_AccessGroups != null)
            {
                m_AccessGroups = new List<ComData.AccessGroup>(m_AccessGroups.Where(ag => ag.OrgUnit != orgUnitId));
            }
        }

        /// <summary>
        /// Upsert by id: cached groups with any incoming id are dropped, then all incoming groups
        /// are appended. Duplicates within the incoming sequence are both appended.
        /// </summary>
        private void AddAccessGroups(IEnumerable<ComData.AccessGroup> groups)
        {
            if (groups == null)
            {
                return;
            }

            if (m_AccessGroups != null)
            {
                var removeIds   = MakeGuidDict(from ag
                                                in groups
                                                select ag.Id);

                m_AccessGroups = new List<ComData.AccessGroup>(
                    from ag
                        in (m_AccessGroups.Cast<ComData.AccessGroup>())
                        where ! removeIds.ContainsKey(ag.Id)
                        select ag);
            }
            else
            {
                m_AccessGroups = new List<ComData.AccessGroup>();
            }

            m_AccessGroups.AddRange(groups);
        }

        /// <summary>
        /// Replaces all access groups stored in this cache by the
        /// given ones.
        /// </summary>
        /// <param name="groups">Groups to be stored.</param>
        public void ReplaceAccessGroups(IEnumerable<ComData.AccessGroup> groups)
        {
            // The incoming sequence becomes the new group list. When a sequence is given, member
            // lists for groups no longer present are removed as well.
            lock (this)
            {
                if (groups == null)
                {
                    m_AccessGroups = new List<ComData.AccessGroup>();
                }
                else
                {
                    m_AccessGroups = new List<ComData.AccessGroup>(groups);

                    if (m_AccessGroupMembers != null)
                    {
                        // Removed no longer existing ones
                        Dictionary<Guid, int> removeIds = new Dictionary<Guid, int>();
                        // removeIds collects the id of every new group. Member lists whose key is
                        // not in it are removed below.
                        foreach (ComData.AccessGroup ag in m_AccessGroups)
                        {
                            removeIds[ag.Id] = 1; // Fast search
                        }

                        // Keys are collected first and removed afterwards, because the dictionary
                        // cannot change while its Keys are being enumerated.
                        List<Guid> removeList = new List<Guid>();
                        foreach (Guid agId in m_AccessGroupMembers.Keys)
                        {
                            if (!removeIds.ContainsKey(agId))
                            {
                                removeList.Add(agId);
                            }
                        }
                        foreach (Guid agId in removeList)
                        {
                            if (m_AccessGroupMembers.ContainsKey(agId))
                            {
                                m_AccessGroupMembers.Remove(agId);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the lists for the given group ids only, keyed by AccessGroupId. Later
        /// duplicates win, and lists for other groups are left untouched. Null or empty input
        /// returns without locking.
        /// </summary>
        public void SetAccessGroupMembers(IEnumerable<ComData.AccessGroupMemberList> accessGroupMembers)
        {
            if (accessGroupMembers == null || !accessGroupMembers.Any())
            {
                return;
            }

            lock (this)
            {
                if (m_AccessGroupMembers == null)
                {
                    m_AccessGroupMembers = new Dictionary<Guid, ComData.AccessGroupMemberList>();
                }
                foreach (ComData.AccessGroupMemberList agml in accessGroupMembers)
                {
                    m_AccessGroupMembers[agml.AccessGroupId] = agml;
                }
            }
        }

        /// <summary>
        /// Returns one entry per requested id, in request order. Unknown ids get a fresh empty list
        /// that is not stored in the cache.
        /// </summary>
        public List<ComData.AccessGroupMemberList> GetAccessGroupMembers(IEnumerable<Guid> whichAGroups)
        {
            if (whichAGroups == null)
            {
                return new List<ComData.AccessGroupMemberList>();
            }
            lock (this)
            {
                List<ComData.AccessGroupMemberList> result = new List<ComData.AccessGroupMemberList>();
                foreach (Guid agroupId in whichAGroups)
                {
                    if (m_AccessGroupMembers == null || !m_AccessGroupMembers.ContainsKey(agroupId))
                    {
                        result.Add(new ComData.AccessGroupMemberList(new List<Guid>(), agroupId));
                    }
                    else
                    {
                        result.Add(m_AccessGroupMembers[agroupId]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Replaces the first cached group with the same id and appends the new one at the end. The
        /// group's member list is replaced by one built from members.
        /// </summary>
        public void AddAccessGroup(ComData.AccessGroup accessGroup, IEnumerable<Guid> members)
        {
            if (accessGroup == null)
            {
                return;
            }

            lock (this)
            {
                if (m_AccessGroups != null)
                {
                    ComData.AccessGroup existing = m_AccessGroups.Find(ag => ag.Id == accessGroup.Id);
                    if (existing != null)
                    {
                        m_AccessGroups.Remove(existing);
                    }
                }
                else
                {
                    m_AccessGroups = new List<ComData.AccessGroup>();
                }
                m_AccessGroups.Add(accessGroup);

                // May be null if old cache but only in transit phase
                if (m_AccessGroupMembers == null)
                {
                    m_AccessGroupMembers = new Dictionary<Guid, ComData.AccessGroupMemberList>();
                }
                var agml = new ComData.AccessGroupMemberList(members, accessGroup.Id);
                m_AccessGroupMembers[agml.AccessGroupId] = agml;
            }
        }

        #endregion

        #region manage roles
        /// <summary>
        /// Gets all roles of a user
        /// </summary>
        private List<Guid> GetRolesOfUser(Guid userId)
        {
            // Scans every role member list. The order follows the dictionary's enumeration order.
            List<Guid> roles = new List<Guid>();
            if (m_RoleMembers != null)
            {
                foreach (ComData.RoleMemberList rml in m_RoleMembers.Values)
                {
                    if (rml.IsMember(userId))
                    {
                        roles.Add(rml.RoleId);
                    }
                }
            }
            return roles;
        }

        private void RemoveRolesOfOrgUnit(Guid orgUnitId)
        {
            // Only the role list changes here. Role member lists are left as they are.
            if (m_Roles != null)
            {
                m_Roles = new List<ComData.Role>(m_Roles.Where(role => role.OrgUnit != orgUnitId));
            }
        }

        /// <summary>
        /// Upsert by id, the same as AddAccessGroups: cached roles with incoming ids are dropped,
        /// then every incoming role is appended.
        /// </summary>
        private void AddRoles(IEnumerable<ComData.Role> roles)
        {
            if (roles == null)
            {
                return;
            }

            if (m_Roles != null)
            {
                var removeIds = MakeGuidDict(from role
                                                in roles
                                             select role.Id);

                m_Roles = new List<ComData.Role>(
                    from role
                        in m_Roles.Cast<ComData.Role>()
                    where ! removeIds.ContainsKey(role.Id)
                    select role);
            }
            else
            {
                m_Roles = new List<ComData.Role>();
            }

            m_Roles.AddRange(roles);
        }

        /// <summary>
        /// Replaces all roles stored in this cache by the
        /// given ones.
        /// </summary>
        /// <param name="roles">Roles to be stored.</param>
        public void ReplaceRoles(IEnumerable<ComData.Role> roles)
        {
            // Same pattern as ReplaceAccessGroups. The new role list replaces the old one, and
            // member lists for roles not in it are removed. removeIds collects the ids of the new
            // roles.
            lock (this)
            {
                if (roles == null)
                {
                    m_Roles = new List<ComData.Role>();
                }
                else
                {
                    m_Roles = new List<ComData.Role>(roles);

                    if (m_RoleMembers != null)
                    {
                        Dictionary<Guid, int> removeIds = new Dictionary<Guid, int>();
                        foreach (ComData.Role role in m_Roles)
                        {
                            removeIds[role.Id] = 1; // Fast search
                        }

                        List<Guid> removeList = new List<Guid>();
                        foreach (Guid roleId in m_RoleMembers.Keys)
                        {
                            if (!removeIds.ContainsKey(roleId))
                            {
                                removeList.Add(roleId);
                            }
                        }
                        foreach (Guid roleId in removeList)
                        {
                            if (m_RoleMembers.ContainsKey(roleId))
                            {
                                m_RoleMembers.Remove(roleId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces lists for the given role ids only, keyed by RoleId, and later duplicates win.
        /// Count() enumerates the whole sequence before the lock is taken.
        /// </summary>
        public void SetRoleMembers(IEnumerable<ComData.RoleMemberList> roleMembers)
        {
            if (roleMembers == null || roleMembers.Count() == 0)
            {
                return;
            }

            lock (this)
            {
                if (m_RoleMembers == null)
                {
                    m_RoleMembers = new Dictionary<Guid, ComData.RoleMemberList>();
                }
                foreach (ComData.RoleMemberList rml in roleMembers)
                {
                    m_RoleMembers[rml.RoleId] = rml;
                }
            }
        }

        /// <summary>
        /// One entry per requested id, in request order. Unknown ids get an empty list that is not
        /// stored.
        /// </summary>
        public List<ComData.RoleMemberList> GetRoleMembers(IEnumerable<Guid> whichRoles)
        {
            if (whichRoles == null)
            {
                return new List<ComData.RoleMemberList>();
            }
            lock (this)
            {
                List<ComData.RoleMemberList> result = new List<ComData.RoleMemberList>();
                foreach (Guid roleId in whichRoles)
                {
                    if (m_RoleMembers == null || !m_RoleMembers.ContainsKey(roleId))
                    {
                        result.Add(new ComData.RoleMemberList(new List<Guid>(), roleId));
                    }
                    else
                    {
                        result.Add(m_RoleMembers[roleId]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Linear search that returns the first role with the id, or null.
        /// </summary>
        public ComData.Role FindRole(Guid roleId)
        {
            if (m_Roles == null)
            {
                return null;
            }
            foreach (ComData.Role role in m_Roles)
            {
                if (role.Id == roleId)
                {
                    return role;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the first cached role with the same id, appends the new role, and replaces its
        /// member list with one built from members.
        /// </summary>
        public void AddRole(ComData.Role role, IEnumerable<Guid> members)
        {
            if (role == null)
            {
                return;
            }

            lock (this)
            {
                if (m_Roles != null)
                {
                    ComData.Role existing = m_Roles.Find(r => r.Id == role.Id);
                    if (existing != null)
                    {
                        m_Roles.Remove(existing);
                    }
                }
                else
                {
                    m_Roles = new List<ComData.Role>();
                }
                m_Roles.Add(role);

                // May be null if old cache but only in transit phase
                if (m_RoleMembers == null)
                {
                    m_RoleMembers = new Dictionary<Guid, ComData.RoleMemberList>();
                }
                var rml = new ComData.RoleMemberList(members, role.Id);
                m_RoleMembers[rml.RoleId] = rml;
            }
        }
        #endregion manage roles

        #region manage organizational units
        /// <summary>
        /// Formats the name of an OrgUnit
        /// </summary>
        /// <param name="orgUnitId"></param>
        /// <returns>Name of OrgUnit</returns>
        public string FormatOrgUnitName(Guid orgUnitId)
        {
            // The common org unit is answered from the hard-coded instance without a list lookup.
            // An unknown id falls back to the Guid's default string form: 32 hex digits grouped by
            // hyphens.
            if (orgUnitId == ComData.OrgUnit.CommonOrgUnit.Id)
            {
                return ComData.OrgUnit.CommonOrgUnit.Name;
            }

            if (m_OrgUnits != null)
            {
                foreach (ComData.OrgUnit orgUnit in m_OrgUnits)
                {
                    if (orgUnit.Id == orgUnitId)
                    {
                        return orgUnit.Name;
                    }
                }
            }

            return orgUnitId.ToString();
        }

        /// <summary>
        /// Get all known org units
        /// </summary>
        public IEnumerable<ComData.OrgUnit> GetAllKnownOrgUnits()
        {
            // Make sure that the common org unit is part of the collection by
            // first putting all org units in a dictionary, then overwriting
            // the common org unit coming from cache by the hard-coded one
            // and finally returning all dictionary contents

            Dictionary<Guid, ComData.OrgUnit> orgUnitDict = new Dictionary<Guid, ComData.OrgUnit>();
            
            lock (this)
            {
                if (m_OrgUnits != null)
                {
                    foreach (ComData.OrgUnit orgUnit in m_OrgUnits)
                    {
                        orgUnitDict[orgUnit.Id] = orgUnit;
                    }
                }
            }

            // Written after the cached entries, so the hard-coded common org unit replaces any
            // cached one with the same id. Cached duplicates collapse to the last entry, and the
            // values of this local dictionary are returned.
            orgUnitDict[ComData.OrgUnit.CommonOrgUnit.Id] = ComData.OrgUnit.CommonOrgUnit;

            return orgUnitDict.Values;
        }

        /// <summary>
        /// Get an org unit. Create it if it does not exist
        /// </summary>
        private ComData.OrgUnit GetOrCreateOrgUnit(Guid orgUnitId)
        {
            // The common org unit is never added to m_OrgUnits. Any other unknown id gets a
            // placeholder named after its id string and flags a save, so read-only callers such as
            // BuildFullOrgUnitData can also add an entry.
            if (orgUnitId == ComData.OrgUnit.CommonOrgUnit.Id)
            {
                return ComData.OrgUnit.CommonOrgUnit;
            }

            lock (this)
            {
                if (m_OrgUnits == null)
                {
                    m_OrgUnits = new List<ComData.OrgUnit>();
                }

                ComData.OrgUnit orgUnit = null;

                foreach (ComData.OrgUnit candidate in m_OrgUnits)
                {
                    if (candidate.Id == orgUnitId)
                    {
                        orgUnit = candidate;
                        break;
                    }
                }

                if (orgUnit == null)
                {
                    orgUnit = new ComData.OrgUnit(orgUnitId, orgUnitId.ToString(), String.Empty);
                    m_OrgUnits.Add(orgUnit);
                    RequestDelayedSave();
                }

                return orgUnit;
            }
        }

        /// <summary>
        /// Replaces all org units stored in this cache by the
        /// given ones.
        /// </summary>
        /// <param name="units">Org units to be stored.</param>
        public void ReplaceOrgUnits(IEnumerable<ComData.OrgUnit> units)
        {
            // The list is replaced as a whole and a save is flagged. Users, groups and roles of
            // removed org units stay cached.
            lock (this)
            {
                if (units == null)
                {
                    m_OrgUnits = new List<ComData.OrgUnit>();
                }
                else
                {
                    m_OrgUnits = new List<ComData.OrgUnit>(units);
                }
                RequestDelayedSave();
            }
        }

        /// <summary>
        /// Updates all data of the current org unit
        /// </summary>
        internal void UpdateFullOrgUnitData(ComFileAccess.CmUserOrgUnitData fullOrgUnitData)
        {
            if (fullOrgUnitData == null)
            {
                return;
            }
            // The id is taken from fullOrgUnitData.OrgUnit, so that property must be set.
            UpdateFullOrgUnitData(fullOrgUnitData.OrgUnit.Id, fullOrgUnitData);
        }

        /// <summary>
        /// Updates all data of an org unit with given id
        /// </summary>
        internal void UpdateFullOrgUnitData(Guid orgUnitId, ComFileAccess.CmUserOrgUnitData fullOrgUnitData)
        {
            if (fullOrgUnitData == null)
            {
                return;
            }

            // Each kind is removed by org unit before the new items are added. Adding first would
            // let the removal delete the items just added. Example: org unit A cached with users
            // u1 and u2, and data with u2 and u3, ends with u1 dropped, u2 replaced and u3 added.
            // Policies are not touched here.
            lock (this)
            {
                if (m_OrgUnits == null)
                {
                    m_OrgUnits = new List<ComData.OrgUnit>();
                }

                // Makes sure the org unit has an entry, creating a placeholder if needed. The
                // returned object is not used.
                GetOrCreateOrgUnit(orgUnitId);

                RemoveUsersOfOrgUnit(orgUnitId);
                AddUsers(fullOrgUnitData.Users);

                RemoveAccessGroupsOfOrgUnit(orgUnitId);
                AddAccessGroups(fullOrgUnitData.AccessGroups);

                RemoveRolesOfOrgUnit(orgUnitId);
                AddRoles(fullOrgUnitData.Roles);

                RequestDelayedSave();
                // Counts as a refresh for IsOutDatedForLogon, so loading any org unit's data
                // resets the 30-day limit.
                UpdateLastAccessTime();
            }
        }

        /// <summary>
        /// Builds the data from cache
        /// </summary>
        public ComFileAccess.CmUserOrgUnitData BuildFullOrgUnitData(Guid orgUnitId)
        {
            // Lock monitor of the cache object
            lock (this)
            {
                ComFileAccess.CmUserOrgUnitData fullOrgUnitData;

                fullOrgUnitData = new ComFileAccess.CmUserOrgUnitData();
                // May create a placeholder org unit and flag a save when the id is unknown.
                fullOrgUnitData.OrgUnit = GetOrCreateOrgUnit(orgUnitId);
                fullOrgUnitData.UserDatabasePolicies = TryGetPoliciesSetOfOrgUnit(orgUnitId);
                // Without a cached policy set for the org unit, nothing is returned, and the
                // exception message names the org unit through FormatOrgUnitName.
                if (fullOrgUnitData.UserDatabasePolicies == null)
                {
                    string errMsg = UserManagementNfpNotAvailableException.DefaultErrorMessageText + " " +
                        String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_ORGUNIT_USERDB_POLICIES_NOT_CACHED_1, FormatOrgUnitName(orgUnitId));
                    throw new UserManagementNfpNotAvailableException(errMsg);
                }

                if (m_UserList != null)
                {
                    // Users, groups and roles are each assigned as a LINQ query filtered by org
                    // unit. The query is evaluated when the result is enumerated. Each user is
                    // expanded by BuildFullUserData at that point.
                    fullOrgUnitData.Users =
                        from user
                        in (m_UserList.Cast<ComData.UserData>())
                        where user.OrgUnit == orgUnitId
                        select BuildFullUserData(user);
                }

                if (m_AccessGroups != null)
                {
                    fullOrgUnitData.AccessGroups =
                        from ag
                        in m_AccessGroups.Cast<ComData.AccessGroup>()
                        where ag.OrgUnit == orgUnitId
                        select ag;
                }

                if (m_Roles != null)
                {
                    fullOrgUnitData.Roles =
                        from role
                        in m_Roles.Cast<ComData.Role>()
                        where role.OrgUnit == orgUnitId
                        select role;
                }

                return fullOrgUnitData;
            }
        }
        #endregion methods for org units
    }
}
