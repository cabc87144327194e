/*
 * Implements the user management service on top of files: it loads users, roles, access groups,
 * org units, policies, tags and privileged actions from binary files, falling back to older
 * formats, answers commands against that in-memory data, and writes changed parts back. Most
 * public command methods take the instance lock, refuse work through CheckModuleState after a
 * failed load or save, and run inside a CommandExecutionBlock. Inside that block they either do
 * the work themselves or hand the command to an executor class that reads and changes this module.
 * Changes are flagged through the Mark*AsDirty methods in a DataDirtyMarker, and DoSaveDirtyData
 * writes only the flagged files. StartUp must run before any command: it loads the data and adds a
 * save task to a background thread. ShutDown stops that thread and saves once more.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.ServiceModel;

using log4net;

using Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks;
using Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Common.LogicUtil.Environment;
using Brimerel.Chromeleon;
using Mivotor.Chromeleon.Common.Notifications;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    /// <summary>
    /// Xml module implementation of CmUserService.
    /// </summary>
    internal class XmlCmUserModule : XmlModuleData, ICmUserModule
    {
        #region Fields

        /// <summary>
        /// Logger.
        /// </summary>
        private static log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.XmlCmUserModule));

        public const int SAVE_DELAY_MILLISEC = 2000;

        /// <summary>
        /// The name of the role with full access.
        /// </summary>
        public const string NAME_ROLE_FULL_ACCESS = "Full Access";

        /// <summary>
        /// User management database version 7.0
        /// </summary>
        private const int DB_VERSION_7_0 = 0;

        /// <summary>
        /// User management database version 7.1
        /// </summary>
        private const int DB_VERSION_7_1 = 1; // Migrate existing settings to privileged actions.

        /// <summary>
        /// The module's current command.
        /// NULL, if no command is running.
        /// </summary>
        private CmUserCommandBase m_CurrentCommand;

        /// <summary>
        /// The client application's version converted into an System.Version instance.
        /// </summary>
        private Version m_ClientVersion;

        /// <summary>
        /// Created on the first Mark*AsDirty call and kept afterwards. While it is still null,
        /// DoSaveDirtyData does nothing and returns 0, so nothing is written until some change has
        /// been marked.
        /// </summary>
        private DataDirtyMarker m_DirtyMarker;

        /// <summary>
        /// Holds the exception that stopped LoadUserDB. While it is set, CheckModuleState rejects
        /// commands with fault code 1, and DoSaveDirtyData, SaveCoreData and SaveManagementData
        /// write nothing, so partly loaded data does not replace the files on disk.
        /// </summary>
        private System.Exception m_LoadDataFileError;

        /// <summary>
        /// Copy of m_CurrentFileName taken at the moment the load failed. It is null if no file
        /// name was recorded at that point, for example after the core data read had already
        /// returned.
        /// </summary>
        private string m_LoadDataFileErrorFileName;

        /// <summary>
        /// Exception caught by DoSaveDirtyData. Once it is set, CheckModuleState rejects every
        /// later command with fault code 0 and a message naming m_LastSaveFileErrorFileName.
        /// </summary>
        private System.Exception m_LastSaveFileError;

        /// <summary>
        /// Path that was being written when m_LastSaveFileError was caught, taken from
        /// m_CurrentFileName.
        /// </summary>
        private string m_LastSaveFileErrorFileName;

        /// <summary>
        /// Path of the file being read or written right now. Load and save steps set it before
        /// touching a file and reset it to null afterwards, so the catch blocks in LoadUserDB and
        /// DoSaveDirtyData can report which file failed.
        /// </summary>
        private string m_CurrentFileName;

        /// <summary>
        /// When true, StartUp loads the database but neither creates nor starts the background
        /// thread with its save task. Saving then happens only through explicit DoSaveDirtyData
        /// calls, such as the one in ShutDown.
        /// </summary>
        private bool m_NoBackgroundOperations;

        public const string SAVE_NODE_NAME = "UserDb";

        /// <summary>
        /// Created lazily by BackgroundThread and set back to null by StopBackgroundThread, so a
        /// later access to BackgroundThread builds a fresh thread object.
        /// </summary>
        private UserManagementBackgroundThread m_BackgroundThread;

        /// <summary>
        /// Created lazily by AuditTrailManager with this module as its owner. All history and audit
        /// trail calls of this class go through it.
        /// </summary>
        private XmlModuleAdminAuditTrailManager m_AdminAuditTrailManager;

        /// <summary>
        /// Static, so it is shared by all instances. AddProfileEntries creates it on first use and
        /// sorts profile record entries with it.
        /// </summary>
        private static UserProfileRecordEntry.ComparerByTime m_UserProfileRecordEntryComparer;
        #endregion

        #region Constants
        /// <summary>
        /// Minimum major version.
        /// </summary>
        private const int CHANGES_ALLOWED_MIN_VERSION_MAJOR = 7;
        /// <summary>
        /// Minimum minor version.
        /// </summary>
		private const int CHANGES_ALLOWED_MIN_VERSION_MINOR = 2;
        /// <summary>
        /// Minimum Service Pack version.
        /// </summary>
		private const int CHANGES_ALLOWED_MIN_VERSION_SERVICEPACK = 1;
		#endregion Constants

        #region Construction

        /// <summary>
        /// Default constructor.
        /// </summary>
        internal XmlCmUserModule()
            : this(false)
        {
        }

        /// <summary>
        /// Only stores whether background operations are suppressed; the database itself is loaded
        /// later, in StartUp.
        /// </summary>
        internal XmlCmUserModule(bool noBackgroundOperations)
        {
            m_NoBackgroundOperations = noBackgroundOperations;
        }

        #endregion Construction

        /// <summary>
        /// Static, so setting it replaces the logger for every instance. The email methods write
        /// through s_Log directly and follow the same replacement.
        /// </summary>
        public static log4net.ILog Log
        {
            get
            {
                return s_Log;
            }
            set
            {
                s_Log = value;
            }
        }

        /// <summary>
        /// Created on first access under the name "XmlModuleThread". StartUp adds the save task and
        /// starts it; StopBackgroundThread shuts it down and clears the field.
        /// </summary>
        public UserManagementBackgroundThread BackgroundThread
        {
            get
            {
                if (m_BackgroundThread == null)
                {
                    m_BackgroundThread = new UserManagementBackgroundThread("XmlModuleThread");
                }
                return m_BackgroundThread;
            }
        }

        /// <summary>
        /// Gets/sets the module's current command.
        /// </summary>
        public CmUserCommandBase CurrentCommand
        {
            get
            {
                return m_CurrentCommand;
            }

            set
            {
                // A new command always discards the cached client version first. A null command,
                // or one without any version string, therefore leaves m_ClientVersion null, and
                // ClientHasAtLeastVersion then returns false.
                m_CurrentCommand = value;
                m_ClientVersion = null;

                if (m_CurrentCommand != null)
                {
                    // CmClientVersion is preferred; ApplicationVersion is used only when
                    // CmClientVersion is null or empty.
                    string ver = m_CurrentCommand.CmClientVersion;
                    if (String.IsNullOrEmpty(ver))
                    {
                        ver = m_CurrentCommand.ApplicationVersion;
                    }
                    if (String.IsNullOrEmpty(ver))
                    {
                        return;
                    }

                    try
                    {
                        m_ClientVersion = new Version(ver);
                    }
                    catch (System.Exception ex)
                    {
                        Log.Warn("Invalid client application version: " + ver, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the application type of the current command.
        /// If there is no current command OldClient is returned.
        /// </summary>
        public UserManagementApplicationType ApplicationType
        {
            get
            {
                // Without a command the caller counts as an old client, which
                // CheckChangeOperationAllowedForAdminConsole rejects for every change operation.
                if (m_CurrentCommand == null)
                {
                    return UserManagementApplicationType.OldClient;
                }

                return m_CurrentCommand.ApplicationType;
            }
        }

        /// <summary>
        /// Gets the admin audit trail manager of the module.
        /// </summary>
        public XmlModuleAdminAuditTrailManager AuditTrailManager
        {
            get
            {
                if (m_AdminAuditTrailManager == null)
                {
                    m_AdminAuditTrailManager = new XmlModuleAdminAuditTrailManager(this);
                }
                return m_AdminAuditTrailManager;
            }
        }

        #region Impl. ICmUserModule

        /// <summary>
        /// Runs DoCleanup at most about every five minutes and is called from GetCmUserData. If the
        /// stored time lies in the future, for example after the system clock was set back, cleanup
        /// runs at once so the timer cannot stall. Example: a last cleanup 4.9 minutes ago does
        /// nothing, while one 5.0 minutes ago triggers a cleanup.
        /// </summary>
        private void TimeForCleanup()
        {
            if (m_LastCleanupTime > DateTime.Now)
            {
                DoCleanup();
            }
            else
            {
                TimeSpan dt = DateTime.Now - m_LastCleanupTime;
                if (dt.TotalMinutes >= 5)
                {
                    DoCleanup();
                }
            }
        }
        /// <summary>
        /// Starts at construction time, so the first cleanup happens no earlier than five minutes
        /// after the module was created.
        /// </summary>
        DateTime m_LastCleanupTime = DateTime.Now;

        /// <summary>
        /// The timer is reset before cleaning, so the next interval is measured from now even if
        /// the audit trail manager throws during cleanup.
        /// </summary>
        private void DoCleanup()
        {
            m_LastCleanupTime = DateTime.Now;
            AuditTrailManager.DoCleanupHistoryBuffers();
        }

        /// <summary>
        /// Checks whether the module is in a state, that requires that no further actions must be taken.
        /// (e.g. if data file could not be loaded because of corruption).
        /// Throws exception in such case.
        /// </summary>
        private void CheckModuleState()
        {
            // The load error is checked first and takes precedence over a save error. It is
            // reported with fault code 1 and the exception message inserted into the
            // corrupt-database text.
            if (m_LoadDataFileError != null)
            {
                string message = String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_USERDB_CORRUPT_1, m_LoadDataFileError.Message);

                CmUserServiceFault fault = new CmUserServiceFault(1, message);
                throw new FaultException<CmUserServiceFault>(fault, message);
            }

            // A save error is reported with fault code 0, naming the file that failed and the
            // exception message. Both checks throw FaultException<CmUserServiceFault>, so the
            // fault details travel to the service client.
            if (m_LastSaveFileError != null)
            {
                string message = String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_CANNOT_SAVE_2,
                    m_LastSaveFileErrorFileName, m_LastSaveFileError.Message);

                CmUserServiceFault fault = new CmUserServiceFault(0, message);
                throw new FaultException<CmUserServiceFault>(fault, message);
            }
        }

        /// <summary>
        /// Returns TRUE if the current client supports the OrgUnits feature.
        /// </summary>
        public bool ClientSupportsOrgUnits
        {
            get
            {
                // The feature id is matched exactly and case-sensitively. ClientSupportsFeature
                // decides how a missing command or a missing feature list is treated.
                return ClientSupportsFeature("OrgUnits");
            }
        }

        public bool ClientSupportsOrgunitPolicies
        {
            get
            {
                return ClientSupportsFeature("OrgUnit Policies");
            }
        }

        /// <summary>
        /// Returns TRUE if the current command's client supports the specified client feature.
        /// </summary>
        public bool ClientSupportsFeature(string featureId)
        {
            // Null or empty ids are never supported, even when there is no current command.
            if (String.IsNullOrEmpty(featureId))
            {
                return false;
            }

            // With no current command, every non-empty feature id counts as supported.
            if (m_CurrentCommand == null)
            {
                return true;
            }

            // A client that sends no feature list is taken to support exactly these three
            // features. Every other id, including "OrgUnits", is reported as unsupported for it.
            if (m_CurrentCommand.SupportedClientFeatures == null)
            {
                return (featureId == "User Profiles") ||
                    (featureId == "Injection Locking") ||
                    (featureId == "Cached Network Sequence Mode");
            }

            // Plain string equality over the client's list. Duplicate entries in the list change
            // nothing.
            foreach (string id in m_CurrentCommand.SupportedClientFeatures)
            {
                if (id == featureId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns TRUE if the client application has at least the specified version.
        /// Used to allow some commands (changes) only for a specific client versions.
        /// </summary>
        public bool ClientHasAtLeastVersion(int major, int minor, int servicePack, int build)
        {
            // Without a parsed client version the check always fails, so version-gated operations
            // are refused.
            if (m_ClientVersion == null)
            {
                return false;
            }

            if (m_ClientVersion.Major > major)
            {
                return true;
            }
            if (m_ClientVersion.Major < major)
            {
                return false;
            }

            if (m_ClientVersion.Minor > minor)
            {
                return true;
            }
            if (m_ClientVersion.Minor < minor)
            {
                return false;
            }

            if (m_ClientVersion.Build > servicePack)
            {
                return true;
            }
            if (m_ClientVersion.Build < servicePack)
            {
                return false;
            }

            // Only the last component uses >=, so an exactly equal version passes.
            if (m_ClientVersion.Revision >= build)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Throws a UserManagementException for operations that are not supported by old client versions.
        /// </summary>
        public Exception NotSupportedForOldClientException()
        {
            // Never returns: it throws the exception itself, with error number 19 and the
            // not-supported message. Callers still write throw in front of the call, so their code
            // visibly ends at that point.
            throw new UserManagementException(
                    UserManagementResources.ERR_NOT_SUPPORTED_BY_OLD_VERSION,
                    19);
        }

        /// <summary>
        /// Throws an exception if the current client is not allowed to change the user database.
        /// </summary>
        public void CheckChangeOperationAllowedForAdminConsole()
        {
            // Old clients, and calls made with no current command, may never change data.
            if (ApplicationType == UserManagementApplicationType.OldClient)
            {
                throw NotSupportedForOldClientException();
            }

            if (ApplicationType == UserManagementApplicationType.AdminConsole)
            {
                if (!ClientHasAtLeastVersion(CHANGES_ALLOWED_MIN_VERSION_MAJOR
                    , CHANGES_ALLOWED_MIN_VERSION_MINOR
                    , CHANGES_ALLOWED_MIN_VERSION_SERVICEPACK
                    , 0))
                {
                    throw NotSupportedForOldClientException();
                }
            }
        }

        /// <summary>
        /// Throws an exception if the currently logged in user has not been granted a specific privilege.
        /// </summary>
        public void CheckCurrentUserHasPrivilege(string privilegeId)
        {
            if (!GlobalPoliciesOfCommonOrgUnit.UserModeEnabled)
            {
                // As long as user mode has not been enabled,
                // all users including the instrument server and scheduler can manage policies.
                // This to allow the rescue of a broken system.
                // If user mode is enabled, the "ManageGlobalPolicies" privilege must be granted.
                if (privilegeId == "ManageGlobalPolicies")
                {
                    return;
                }
            }

            // Without a current command the check runs for Guid.Empty. That passes only if this id
            // equals the qualification account id or UserHasPrivilege grants the privilege to it.
            Guid currentUserId = Guid.Empty;
            if (m_CurrentCommand != null)
            {
                currentUserId = m_CurrentCommand.LoggedOnUser;
            }

            CheckUserHasPrivilege(currentUserId, privilegeId);
        }

        /// <summary>
        /// Returns TRUE if the specified user is a member of any roles
        /// that are grant the specified privilege.
        /// </summary>
        public bool UserHasPrivilege
            (Guid userId, string privilegeId)
        {
            // Shortcut for service-mode logons. When the current command's client supports
            // "ServiceModeLogon", its logged-on user holds ManageUserDatabase regardless of role
            // membership. No other privilege is covered by this shortcut.
            if (m_CurrentCommand != null
                && userId == m_CurrentCommand.LoggedOnUser
                && privilegeId == "ManageUserDatabase"
                && m_CurrentCommand.ClientSupportsFeature("ServiceModeLogon"))
            {
                return true;
            }

            // Unknown users hold no privilege.
            FullUserData user = FindUser(userId);
            if (user == null)
            {
                return false;
            }

            // The privilege counts if any single role both grants it and has the user as a member.
            // Roles of every org unit are scanned, not only the user's own.
            foreach (Role role in Roles)
            {
                if (role.HasPrivilege(privilegeId) && user.IsRoleMember(role.Id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Throws a MissingPrivilegeException, if the
        /// specified user is not member of any role that is grant the specified privilege.
        /// </summary>
        public void CheckUserHasPrivilege
            (Guid userId, string privilegeId)
        {
            // The qualification account id passes every privilege check without any role lookup.
            if (userId == UserManagerConst.USER_ID_QUALIFICATION)
            {
                return;
            }

            if (UserHasPrivilege(userId, privilegeId))
            {
                return;
            }

            // Carries the privilege id, so the caller can tell which privilege was missing.
            throw new MissingPrivilegeException(privilegeId);
        }

        /// <summary>
        /// Creates a UserObjectNameResolver from the module's data.
        /// </summary>
        public UserObjectNameResolver CreateDefaultNameResolver()
        {
            // The resolver receives the module's collections and org-unit setting as they are at
            // the moment of the call.
            return new UserObjectNameResolver(
                        OrgUnits,
                        Users,
                        AccessGroups,
                        Roles,
                        AreOrgUnitsEnabled);
        }

		/// <summary>
		/// Executes user management command: ChangePolicies.
        /// (Only for backward compatibility; Changing policies shall be done by SetGlobalPolicies/SetUserDatabasePolicies.)
		/// </summary>
		public ChangePoliciesResult ChangePolicies(ChangePoliciesCommand command)
		{
            // Pattern shared by the command methods below. The instance lock keeps commands and
            // DoSaveDirtyData from interleaving, since the save also locks this instance.
            // CheckModuleState refuses work after a load or save failure. The rest runs inside a
            // CommandExecutionBlock for the command. The client-type check comes before the
            // executor, so an old client is refused before any data is touched. This method does
            // no privilege check itself.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    CheckChangeOperationAllowedForAdminConsole();

                    SetUserDbPoliciesCommandExecutor exec = new SetUserDbPoliciesCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
		}

		/// <summary>
		/// Executes user management command: ChangeUser.
		/// </summary>
		public ChangeUserResult ChangeUser(ChangeUserCommand command)
		{
            // Unlike the create and manage commands, this method checks neither the client type
            // nor a privilege before handing the command to ChangeUserCommandExecutor.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    ChangeUserCommandExecutor exec = new ChangeUserCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
		}

        /// <summary>
        /// Executes user management command: BulkChangeUser.
        /// </summary>
        public BulkChangeUserResult BulkChangeUser(BulkChangeUserCommand command)
        {
            // Same shape as ChangeUser: there is no client-type or privilege check here before the
            // executor runs.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    BulkChangeUserCommandExecutor exec = new BulkChangeUserCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// ExecCommand.
        /// </summary>
        public CreateAccessGroupResult CreateAccessGroup(CreateAccessGroupCommand command)
        {
            // Creating an access group requires a client that passes
            // CheckChangeOperationAllowedForAdminConsole and a logged-on user with
            // ManageUserDatabase. Both checks run inside the execution block, before the executor
            // is created.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    CheckChangeOperationAllowedForAdminConsole();
                    CheckCurrentUserHasPrivilege("ManageUserDatabase");

                    CreateAccessGroupCommandExecutor exec = new CreateAccessGroupCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// Same checks as CreateAccessGroup: client type and version first, then
        /// ManageUserDatabase, then CreateRoleCommandExecutor.
        /// </summary>
        public CreateRoleResult CreateRole(CreateRoleCommand command)
        {
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    CheckChangeOperationAllowedForAdminConsole();
                    CheckCurrentUserHasPrivilege("ManageUserDatabase");

                    CreateRoleCommandExecutor exec = new CreateRoleCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// Executes user management command: CreateUser.
        /// </summary>
        public CreateUserResult CreateUser(CreateUserCommand command)
        {
            // The client type and ManageUserDatabase are checked before CreateUserCommandExecutor
            // runs.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    CheckChangeOperationAllowedForAdminConsole();
                    CheckCurrentUserHasPrivilege("ManageUserDatabase");

                    CreateUserCommandExecutor exec = new CreateUserCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// ExecCommand.
        /// </summary>
        public DeleteUserResult DeleteUser(DeleteUserCommand command)
        {
            // Deleting a user needs the same client check and ManageUserDatabase privilege as the
            // create commands.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    CheckChangeOperationAllowedForAdminConsole();
                    CheckCurrentUserHasPrivilege("ManageUserDatabase");

                    DeleteUserCommandExecutor exec = new DeleteUserCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// Executes user management command: ManageAccessGroups.
        /// </summary>
        public ManageAccessGroupsResult ManageAccessGroups(ManageAccessGroupsCommand command)
        {
            // The client and ManageUserDatabase checks run before
            // ManageAccessGroupsCommandExecutor.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    CheckChangeOperationAllowedForAdminConsole();
                    CheckCurrentUserHasPrivilege("ManageUserDatabase");

                    ManageAccessGroupsCommandExecutor exec = new ManageAccessGroupsCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// Executes user management command: ManageOrgUnits.
        /// </summary>
        public ManageOrgUnitsResult ManageOrgUnits(ManageOrgUnitsCommand manageOrgUnitsCommand)
        {
            // Same checks as the other manage commands. The org unit command object is passed both
            // to the execution block and to the executor.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, manageOrgUnitsCommand))
                {
                    CheckChangeOperationAllowedForAdminConsole();
                    CheckCurrentUserHasPrivilege("ManageUserDatabase");

                    ManageOrgUnitsCommandExecutor exec = new ManageOrgUnitsCommandExecutor(this, manageOrgUnitsCommand);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// ExecCommand.
        /// </summary>
        public ManageRolesResult ManageRoles(ManageRolesCommand command)
        {
            // The client and ManageUserDatabase checks run before ManageRolesCommandExecutor.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    CheckChangeOperationAllowedForAdminConsole();
                    CheckCurrentUserHasPrivilege("ManageUserDatabase");

                    ManageRolesCommandExecutor exec = new ManageRolesCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// Executes user management command: ManageTags.
        /// Must not be locked because changes must be notified while executing the command
        /// to avoid deadlock problems between different subscriber contexes.
        /// </summary>
        public ManageTagsResult ManageTags(ManageTagsCommand command)
        {
            // The module state is still checked first, and the client type is checked inside the
            // block. No lock is taken here, and no privilege is required.
            CheckModuleState();

            using (new CommandExecutionBlock(this, command))
            {
                CheckChangeOperationAllowedForAdminConsole();

                ManageTagsCommandExecutor exec = new ManageTagsCommandExecutor(this, command);
                exec.Execute();
                return exec.Result;
            }
        }

        /// <summary>
        /// Global policies need ManageGlobalPolicies. CheckCurrentUserHasPrivilege lets that
        /// privilege through for any caller while user mode is disabled in the common org unit's
        /// global policies.
        /// </summary>
        public SetGlobalPoliciesResult SetGlobalPolicies(SetGlobalPoliciesCommand command)
        {
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    CheckChangeOperationAllowedForAdminConsole();
                    CheckCurrentUserHasPrivilege("ManageGlobalPolicies");

                    SetGlobalPoliciesCommandExecutor exec = new SetGlobalPoliciesCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// Executes user management command: ServiceControl.
        /// </summary>
        public ServiceControlResult ServiceControl(ServiceControlCommand command)
        {
            // Ignores the command: no lock, no state check and no execution block are used, and an
            // empty result is returned.
            ServiceControlResult result = new ServiceControlResult();
            return result;
        }

        /// <summary>
        /// Executes user management command: GetForbiddenUserNames.
        /// </summary>
        public GetForbiddenUserNamesResult GetForbiddenUserNames(GetForbiddenUserNamesCommand command)
        {
            // Read command: only the module state is checked before the executor runs. There is no
            // client or privilege check.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    GetForbiddenUserNamesCommandExecutor exec = new GetForbiddenUserNamesCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// Executes user management command: ResetUserPassword.
        /// </summary>
        public ResetUserPasswordResult ResetUserPassword(ResetUserPasswordCommand command)
        {
            // No client-type or privilege check is made here before
            // ResetUserPasswordCommandExecutor runs.
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    ResetUserPasswordCommandExecutor exec = new ResetUserPasswordCommandExecutor(this, command);
                    exec.Execute();
                    return exec.Result;
                }
            }
        }

        /// <summary>
        /// Executed when the service is started.
        /// </summary>
        public void StartUp()
        {
            lock (this)
            {
                //log before positioned here to ensure that starting up is the first logged line.
                Log.Info("Start up xml module.");

                // Both file structure updaters run before LoadUserDB, so whatever they change on
                // disk is in place when the data is read.
                UserManagementFileStructureUpdater fsHandler = new UserManagementFileStructureUpdater();
                fsHandler.Update();

                UserManagementFileStructureUpdater2 fsHandler2 = new UserManagementFileStructureUpdater2();
                fsHandler2.Update();

                // A load failure does not throw here. It is kept in m_LoadDataFileError and
                // surfaces through CheckModuleState on the first command.
                LoadUserDB();

                // The save task is added only after loading. With noBackgroundOperations nothing
                // is saved automatically; only explicit calls such as the one in ShutDown write
                // files.
                if (!m_NoBackgroundOperations)
                {
                    UserManagementBackgroundThread thread = BackgroundThread;
                    thread.AddTask(new SaveUserManagementDataBackgroundTask(this));
                    thread.StartUp();
                }
            }
        }

        /// <summary>
        /// Executed when the service is shut down.
        /// </summary>
        public void ShutDown()
        {
            Log.Info("Shut down xml module.");

            // The background thread is shut down before the lock is taken. The final
            // DoSaveDirtyData below then writes everything still flagged.
            StopBackgroundThread();

            lock (this)
            {
                DoSaveDirtyData();
            }
        }

        private void InitBackgroundThread()
        {
        }

        /// <summary>
        /// Does nothing when no thread was created or it was already stopped. Otherwise it shuts
        /// the thread down and drops the reference.
        /// </summary>
        private void StopBackgroundThread()
        {
            if (m_BackgroundThread == null)
            {
                return;
            }

            m_BackgroundThread.ShutDown();
            m_BackgroundThread = null;
        }


        /// <summary>
        /// Forwarded to the audit trail manager without taking the module lock or checking the
        /// module state.
        /// </summary>
        public AddAdminAuditTrailResult AddAdminAuditTrail(AddAdminAuditTrailCommand command)
        {
            return AuditTrailManager.AddAdminAuditTrail(command);
        }

        /// <summary>
        /// Maps a flag to the localized enabled or disabled history text.
        /// </summary>
        private static string EnabledDisabledText(bool enabled)
        {
            if (!enabled)
            {
                return UserManagementResources.MSG_HISTORY_DISABLED;
            }

            return UserManagementResources.MSG_HISTORY_ENABLED;
        }

        /// <summary>
        /// Three-way text: not configured yields the use-common-policy text whatever enabled says;
        /// otherwise the enabled or disabled text is returned.
        /// </summary>
        private static string EnabledDisabledText(bool configured, bool enabled)
        {
            if (!configured)
            {
                return UserManagementResources.MSG_HISTORY_USE_COMMON_POLICY;
            }

            if (!enabled)
            {
                return UserManagementResources.MSG_HISTORY_DISABLED;
            }

            return UserManagementResources.MSG_HISTORY_ENABLED;
        }

        /// <summary>
        /// Maps a flag to the localized yes or no history text.
        /// </summary>
        private static string YesNoText(bool yes)
        {
            if (!yes)
            {
                return UserManagementResources.MSG_HISTORY_NO;
            }

            return UserManagementResources.MSG_HISTORY_YES;
        }

        /// <summary>
        /// Turns null into an empty string; every other string, empty ones included, comes back
        /// unchanged.
        /// </summary>
        private static string NotNullString(string s)
        {
            if (s == null)
            {
                return string.Empty;
            }

            return s;
        }

        /// <summary>
        /// A locking duration of zero or less is shown as the disabled text. A positive one is
        /// shown as its number in the current culture, e.g. 15 gives "15".
        /// </summary>
        private static string ClientLockingDurationString(UserDatabasePolicies policies)
        {
            if (policies.ClientLockingDuration <= 0)
            {
                return UserManagementResources.MSG_HISTORY_DISABLED;
            }

            return policies.ClientLockingDuration.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Example: ("X", 0) gives an empty string, ("X", 1) gives "X", and ("X", 3) gives "X:3".
        /// Negative counts fall through to the last form, e.g. "X:-1".
        /// </summary>
        private static string FormatLicenseHistoryValue(string licenseId, int count)
        {
            if (count == 0)
            {
                return string.Empty;
            }

            if (count == 1)
            {
                return licenseId;
            }

            return licenseId + ":" + count.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Adds an admin audit trail record to the specified slot.
        /// </summary>
        public void AddAuditTrail(AdminAuditTrailSlot slot, AdminAuditTrailRecord record)
        {
            // Writes one record into the given slot through the audit trail manager.
            AuditTrailManager.AddAuditTrail(slot, record);
        }

        /// <summary>
        /// Adds admin audit trail records to the specified slot.
        /// </summary>
        public void AddAuditTrail(AdminAuditTrailSlot slot, IEnumerable<AdminAuditTrailRecord> records)
        {
            // Writes several records into one slot.
            AuditTrailManager.AddAuditTrail(slot, records);
        }

        /// <summary>
        /// Builds the slot from category and org unit id, then writes the record.
        /// </summary>
        public void AddAuditTrail(Guid orgUnitId, string category, AdminAuditTrailRecord record)
        {
            AdminAuditTrailSlot slot = new AdminAuditTrailSlot(category, orgUnitId);
            AuditTrailManager.AddAuditTrail(slot, record);
        }

        /// <summary>
        /// A null id list writes nothing. A duplicate id writes the record once per occurrence.
        /// </summary>
        public void AddAuditTrail(IEnumerable<Guid> orgUnitIds, string category, AdminAuditTrailRecord record)
        {
            if (orgUnitIds == null)
            {
                return;
            }

            foreach (Guid orgUnitId in orgUnitIds)
            {
                AddAuditTrail(orgUnitId, category, record);
            }
        }

        /// <summary>
        /// Builds one slot and writes all the records into it.
        /// </summary>
        public void AddAuditTrail(Guid orgUnitId, string category, IEnumerable<AdminAuditTrailRecord> records)
        {
            AdminAuditTrailSlot slot = new AdminAuditTrailSlot(category, orgUnitId);
            AuditTrailManager.AddAuditTrail(slot, records);
        }

        /// <summary>
        /// Writes the record to the slots of both org units, but only once when both ids are equal.
        /// </summary>
        public void AddAuditTrail(Guid orgUnitId1, Guid orgUnitId2, string category, AdminAuditTrailRecord record)
        {
            AdminAuditTrailSlot slot1 = new AdminAuditTrailSlot(category, orgUnitId1);
            AuditTrailManager.AddAuditTrail(slot1, record);

            if (orgUnitId1 != orgUnitId2)
            {
                AdminAuditTrailSlot slot2 = new AdminAuditTrailSlot(category, orgUnitId2);
                AuditTrailManager.AddAuditTrail(slot2, record);
            }
        }

        /// <summary>
        /// Same as the single-record form: the second slot is skipped when both org unit ids are
        /// equal.
        /// </summary>
        public void AddAuditTrail(Guid orgUnitId1, Guid orgUnitId2, string category, IEnumerable<AdminAuditTrailRecord> records)
        {
            AdminAuditTrailSlot slot1 = new AdminAuditTrailSlot(category, orgUnitId1);
            AuditTrailManager.AddAuditTrail(slot1, records);

            if (orgUnitId1 != orgUnitId2)
            {
                AdminAuditTrailSlot slot2 = new AdminAuditTrailSlot(category, orgUnitId2);
                AuditTrailManager.AddAuditTrail(slot2, records);
            }
        }

        /// <summary>
        /// Creates an admin audit trail record filled with the client information of the specified command.
        /// </summary>
        public AdminAuditTrailRecord CreateAuditTrailRecordFromCommand(CmUserCommandBase command, string additionalInfo = null)
        {
            // The time stamp is set to now up front, so a null command still yields a dated record
            // without client data.
            AdminAuditTrailRecord record = new AdminAuditTrailRecord(false);
            record.TimeStamp = DateTimeOffset.Now;

            if (command == null)
            {
                return record;
            }

            record.ClientHostName = command.ComputerName;
            record.Application = command.Application;
            record.ApplicationVersion = command.ApplicationVersion;

            // A ClientTime with zero ticks counts as unset, and the server time is used instead of
            // the client's.
            if (command.ClientTime.Ticks == 0)
            {
                record.TimeStamp = DateTimeOffset.Now;
            }
            else
            {
                record.TimeStamp = command.ClientTime;
            }

            record.UserId = command.LoggedOnUser;
            record.UserName = command.LoggedOnUserName;

            // When the command carries no user name, the stored name of the logged-on user is
            // used. An unknown id is written in braces, as "{" + id + "}".
            if (String.IsNullOrEmpty(record.UserName))
            {
                UserData user = FindUser(command.LoggedOnUser);
                if (user == null)
                {
                    record.UserName = "{" + command.LoggedOnUser.ToString() + "}";
                }
                else
                {
                    record.UserName = user.Name;
                }
            }

            record.UserComment = command.UserComment;

            // AdditionalInformation is assigned only for non-empty text; otherwise whatever the
            // record constructor set there stays.
            if (!String.IsNullOrEmpty(additionalInfo))
            {
                record.AdditionalInformation = additionalInfo;
            }

            return record;
        }

        /// <summary>
        /// All AddCommonHistory overloads write to the history of the common org unit module.
        /// </summary>
        public void AddCommonHistory(HistoryEntry entry)
        {
            AddHistory(CommonOrgUnitModule, entry);
        }

        public void AddCommonHistory(string action, string affectedObject, string oldValue, string newValue, string comment)
        {
            AddHistory(CommonOrgUnitModule, action, affectedObject, oldValue, newValue, comment);
        }

        public void AddCommonHistory(string action, string affectedObject, string oldValue, string newValue)
        {
            AddHistory(CommonOrgUnitModule, action, affectedObject, oldValue, newValue);
        }

        public void AddCommonHistory(string action, string affectedObject)
        {
            AddHistory(CommonOrgUnitModule, action, affectedObject);
        }

        /// <summary>
        /// Adds a history entry to the specified org unit module.
        /// Missing user and client information is taken from the current command.
        /// </summary>
        public void AddHistory(XmlModuleOrgUnitData module, HistoryEntry entry)
        {
            // A null module stands for the common org unit, so callers that fail to find an org
            // unit still get their entry written.
            if (module == null)
            {
                module = CommonOrgUnitModule;
            }

            // DateTime.MinValue marks an unset time stamp and is replaced by the server's local
            // time.
            if (entry.TimeStamp == DateTime.MinValue)
            {
                entry.TimeStamp = DateTime.Now;
            }

            if (CurrentCommand != null)
            {
                // User data comes from the current command only when the entry has neither an id
                // nor a name. An entry that carries just one of them keeps it unchanged here.
                if (entry.UserId == Guid.Empty && String.IsNullOrEmpty(entry.UserName))
                {
                    entry.UserId = CurrentCommand.LoggedOnUser;
                    UserData user = FindUser(entry.UserId);
                    if (user == null)
                    {
                        entry.UserName = "{" + CurrentCommand.LoggedOnUser.ToString() + "}";
                    }
                    else
                    {
                        entry.UserName = user.Name;
                    }
                }

                if (String.IsNullOrEmpty(entry.ComputerName))
                {
                    entry.ComputerName = CurrentCommand.ComputerName;
                }

                if (String.IsNullOrEmpty(entry.Application))
                {
                    // The application is written as its name followed by the version in
                    // parentheses, e.g. "App (1.2)".
                    entry.Application = CurrentCommand.Application + " (" + CurrentCommand.ApplicationVersion + ")";
                }
            }

            // A named entry without an id gets its id looked up by name through TryGetUserId. This
            // step runs with or without a current command.
            if (!String.IsNullOrEmpty(entry.UserName) && entry.UserId == Guid.Empty)
            {
                entry.UserId = TryGetUserId(entry.UserName);
            }

            // Entries end up in the admin audit trail of the module's org unit.
            AuditTrailManager.AddAdminAuditTrail(module.Id, entry);
        }

        /// <summary>
        /// Fills in and writes each entry in turn; a null sequence throws when it is enumerated.
        /// </summary>
        public void AddHistory(XmlModuleOrgUnitData module, IEnumerable<HistoryEntry> entries)
        {
            foreach (HistoryEntry entry in entries)
            {
                AddHistory(module, entry);
            }
        }

        /// <summary>
        /// Takes user, computer and application from the current command, or uses empty strings and
        /// Guid.Empty without one, then builds a HistoryEntry. The time stamp is not set here; the
        /// entry overload fills it when it equals DateTime.MinValue.
        /// </summary>
        public void AddHistory(XmlModuleOrgUnitData module, string action, string affectedObject, string oldValue, string newValue, string comment)
        {
            string userName = string.Empty;
            string computerName = string.Empty;
            string application = string.Empty;
            Guid userId = Guid.Empty;

            if (CurrentCommand != null)
            {
                userId = CurrentCommand.LoggedOnUser;
                userName = CurrentCommand.LoggedOnUserName;
                if (String.IsNullOrEmpty(userName))
                {
                    UserData user = FindUser(userId);
                    if (user == null)
                    {
                        userName = "{" + CurrentCommand.LoggedOnUser.ToString() + "}";
                    }
                    else
                    {
                        userName = user.Name;
                    }
                }

                computerName = CurrentCommand.ComputerName;
                application = CurrentCommand.Application + " (" + CurrentCommand.ApplicationVersion + ")";
            }

            HistoryEntry entry = new HistoryEntry();
            entry.UserId = userId;
            entry.UserName = userName;
            entry.ComputerName = computerName;
            entry.Application = application;
            entry.Action = action;
            entry.AffectedObject = affectedObject;
            entry.OldValue = oldValue;
            entry.NewValue = newValue;
            entry.Comment = comment;

            AddHistory(module, entry);
        }

        public void AddHistory(XmlModuleOrgUnitData module, string action, string affectedObject, string oldValue, string newValue)
        {
            AddHistory(module, action, affectedObject, oldValue, newValue, string.Empty);
        }

        public void AddHistory(XmlModuleOrgUnitData module, string action, string affectedObject)
        {
            AddHistory(module, action, affectedObject, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// If FindOrgUnitModuleData returns null, the entry overload writes to the common org unit
        /// instead.
        /// </summary>
        public void AddHistory(Guid orgUnitId, HistoryEntry entry)
        {
            AddHistory(FindOrgUnitModuleData(orgUnitId), entry);
        }

        /// <summary>
        /// The org unit is looked up once for all entries.
        /// </summary>
        public void AddHistory(Guid orgUnitId, IEnumerable<HistoryEntry> entries)
        {
            XmlModuleOrgUnitData module = FindOrgUnitModuleData(orgUnitId);
            foreach (HistoryEntry entry in entries)
            {
                AddHistory(module, entry);
            }
        }

        public void AddHistory(Guid orgUnitId, string action, string affectedObject, string oldValue, string newValue, string comment)
        {
            AddHistory(FindOrgUnitModuleData(orgUnitId), action, affectedObject, oldValue, newValue, comment);
        }

        public void AddHistory(Guid orgUnitId, string action, string affectedObject, string oldValue, string newValue)
        {
            AddHistory(orgUnitId, action, affectedObject, oldValue, newValue, string.Empty);
        }

        public void AddHistory(Guid orgUnitId, string action, string affectedObject)
        {
            AddHistory(orgUnitId, action, affectedObject, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Writes the same entries to both org units; when both ids are equal they are written only
        /// once.
        /// </summary>
        public void AddHistory2OrgUnits(Guid orgUnitId1, Guid orgUnitId2, IEnumerable<HistoryEntry> entries)
        {
            AddHistory(orgUnitId1, entries);
            if (orgUnitId1 != orgUnitId2)
            {
                AddHistory(orgUnitId2, entries);
            }
        }

        /// <summary>
        /// Same duplication rule as above, with an empty comment.
        /// </summary>
        public void AddHistory2OrgUnits(Guid orgUnitId1, Guid orgUnitId2, string action, string affectedObject, string oldValue, string newValue)
        {
            AddHistory(orgUnitId1, action, affectedObject, oldValue, newValue, string.Empty);
            if (orgUnitId1 != orgUnitId2)
            {
                AddHistory(orgUnitId2, action, affectedObject, oldValue, newValue, string.Empty);
            }
        }

        /// <summary>
        /// Same duplication rule, carrying the given comment into both entries.
        /// </summary>
        public void AddHistory2OrgUnits(Guid orgUnitId1, Guid orgUnitId2, string action, string affectedObject, string oldValue, string newValue, string comment)
        {
            AddHistory(orgUnitId1, action, affectedObject, oldValue, newValue, comment);
            if (orgUnitId1 != orgUnitId2)
            {
                AddHistory(orgUnitId2, action, affectedObject, oldValue, newValue, comment);
            }
        }

        /// <summary>
        /// Writes an entry without old value, new value or comment to one or two org units.
        /// </summary>
        public void AddHistory2OrgUnits(Guid orgUnitId1, Guid orgUnitId2, string action, string affectedObject)
        {
            AddHistory(orgUnitId1, action, affectedObject, string.Empty, string.Empty, string.Empty);
            if (orgUnitId1 != orgUnitId2)
            {
                AddHistory(orgUnitId2, action, affectedObject, string.Empty, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Thin wrapper through which GetCmUserData_History reaches the audit trail manager.
        /// </summary>
        private void ReadHistory(OrgUnitMountInfo orgUnitMountInfo, HistoryFilter historyFilter, GetCmUserDataResult result)
        {
            AuditTrailManager.ReadHistory(orgUnitMountInfo, historyFilter, result);
        }

        /// <summary>
        /// A handle from an earlier history read selects where reading continues.
        /// </summary>
        private void ReadMoreHistory(int handle, GetCmUserDataResult result)
        {
            AuditTrailManager.ReadMoreHistory(handle, result);
        }

        /// <summary>
        /// Executes user management command: AddHistory.
        /// </summary>
        public AddHistoryResult AddHistory(AddHistoryCommand command)
        {
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    // Nothing is written when the command carries no entries; a result is still
                    // returned.
                    if (command.HistoryEntries != null)
                    {
                        // OrgUnit2 is nullable. Without it the entries go to OrgUnit only; with it
                        // they go to both units, once when both ids match.
                        if (command.OrgUnit2 == null)
                        {
                            AddHistory(command.OrgUnit, command.HistoryEntries);
                        }
                        else
                        {
                            AddHistory2OrgUnits(command.OrgUnit, command.OrgUnit2.Value, command.HistoryEntries);
                        }
                    }

                    AddHistoryResult result = new AddHistoryResult();
                    return result;
                }
            }
        }


        /// <summary>
        /// Executes user management command: GetAdminAuditTrail.
        /// </summary>
        public GetAdminAuditTrailResult GetAdminAuditTrail(GetAdminAuditTrailCommand command)
        {
            // Delegated without lock, state check or execution block.
            return AuditTrailManager.GetAdminAuditTrail(command);
        }


        /// <summary>
        /// Executes user management command: GetCmUserData.
        /// </summary>
        public GetCmUserDataResult GetCmUserData(GetCmUserDataCommand command)
        {
            lock (this)
            {
                CheckModuleState();

                // Housekeeping of the history buffers rides on this read command, at most every
                // five minutes, before the command's block is opened.
                TimeForCleanup();

                using (new CommandExecutionBlock(this, command))
                {
                    GetCmUserDataResult result = new GetCmUserDataResult();

                    // Each step looks at its own Want flags and fills only its own part of the
                    // result. The order matters mainly when a step throws: later parts are then
                    // never filled and no partial result is returned.
                    GetCmUserData_UserList(command, result);

                    GetCmUserData_AccessGroupList(command, result);

                    GetCmUserData_RoleList(command, result);

                    GetCmUserData_FullUserData(command, result);

                    GetCmUserData_AdminRights(command, result);

                    GetCmUserData_AccessGroupMembers(command, result);

                    GetCmUserData_RoleMembers(command, result);

                    GetCmUserData_Policies(command, result);

                    GetCmUserData_ServerInfo(command, result);

                    GetCmUserData_FullOrgUnit(command, result);

                    GetCmUserData_OrgUnits(command, result);

                    GetCmUserData_History(command, result);

                    return result;
                }
            }
        }

        private void GetCmUserData_FullOrgUnit(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            // The same org unit can be returned in two serializations. Each request builds its own
            // save data.
            if (command.WantFullOrgUnitContent != null)
            {
                Guid orgunitId = command.WantFullOrgUnitContent.Value;
                CmUserOrgUnitData saveData = CreateOrgUnitSaveData(orgunitId);

                result.SetFullOrgUnitData_CmSerialized(saveData);
            }

			if (command.WantFullOrgUnitContentProtoBuf != null)
			{
				Guid orgunitId = command.WantFullOrgUnitContentProtoBuf.Value;
				CmUserOrgUnitData saveData = CreateOrgUnitSaveData(orgunitId);

				result.SetFullOrgUnitData_ProtoBufSerialized(saveData);

			}
		}

        private void GetCmUserData_AccessGroupMembers(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            if (command.WantAccessGroupMembers != null)
            {
                // Explicit ids are validated first, so one invalid id fails the whole request. The
                // member lists follow the order of the requested ids.
                CheckValidAccessGroupIds(command.WantAccessGroupMembers);

                List<AccessGroupMemberList> memberList = new List<AccessGroupMemberList>();
                foreach (Guid id in command.WantAccessGroupMembers)
                {
                    memberList.Add(new AccessGroupMemberList(
                        GetAccessGroupMembers(id), id));
                }
                result.AccessGroupMembers = memberList;
            }
            else if (command.WantAccessGroups)
            {
                IEnumerable<AccessGroup> groups;

                // Without an explicit id list, members of every listed access group are returned.
                // The org unit filter is the same as in GetCmUserData_AccessGroupList: the
                // filtered unit plus the common org unit.
                if (command.OrgUnitFilter == null)
                {
                    groups = AccessGroups;
                }
                else
                {
                    groups = AccessGroups
                        .Where(agroup => (agroup.OrgUnit == command.OrgUnitFilter.Value)
                            || (agroup.OrgUnit == UserManagerConst.COMMON_ORG_UNIT_ID));
                }

                List<AccessGroupMemberList> memberList = new List<AccessGroupMemberList>();
                foreach (AccessGroup group in groups)
                {
                    Guid id = group.Id;
                    memberList.Add(new AccessGroupMemberList(
                        GetAccessGroupMembers(id), id));
                }
                result.AccessGroupMembers = memberList;
            }
        }

        private void GetCmUserData_RoleMembers(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            if (command.WantRoleMembers != null)
            {
                // As for access groups, the ids are validated before any member list is built.
                CheckValidRoleIds(command.WantRoleMembers);

                List<RoleMemberList> memberList = new List<RoleMemberList>();
                foreach (Guid id in command.WantRoleMembers)
                {
                    memberList.Add(new RoleMemberList(
                        GetRoleMembers(id), id));
                }
                result.RoleMembers = memberList;
            }
            else if (command.WantRoles)
            {
                IEnumerable<Role> roles;

                // Without explicit ids, members of all roles are returned, limited to the filtered
                // org unit and the common org unit when a filter is set.
                if (command.OrgUnitFilter == null)
                {
                    roles = Roles;
                }
                else
                {
                    roles = Roles.Where(role => (role.OrgUnit == command.OrgUnitFilter.Value)
                        || (role.OrgUnit == UserManagerConst.COMMON_ORG_UNIT_ID));
                }

                List<RoleMemberList> memberList = new List<RoleMemberList>();
                foreach (Role role in roles)
                {
                    Guid id = role.Id;
                    memberList.Add(new RoleMemberList(
                        GetRoleMembers(id), id));
                }
                result.RoleMembers = memberList;
            }
        }

        // Full Users.
        private void GetCmUserData_FullUserData(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            // Nothing is added to the result unless at least one of the two requests is present.
            if (command.WantFullUserData == null && command.WantFullUserDataByName == null)
            {
                return;
            }

            List<FullUserData> userData = new List<FullUserData>();

            if (command.WantFullUserData != null)
            {
                // Unknown ids are skipped silently, so the list can be shorter than the request.
                foreach (Guid id in command.WantFullUserData)
                {
                    FullUserData user = FindUser(id);
                    if (user != null)
                    {
                        userData.Add(user);
                    }
                }
            }

            // The by-name lookup is appended after the id lookups, so a user requested both ways
            // appears twice.
            if (command.WantFullUserDataByName != null)
            {
                FullUserData user = FindUser(command.WantFullUserDataByName);
                if (user != null)
                {
                    userData.Add(user);
                }
            }

            result.FullUserDataList = userData;
        }

        // Admin Rights.
        private void GetCmUserData_AdminRights(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            // A null or empty list leaves UserAdminRights untouched.
            if (command.WantUserAdminRights == null)
            {
                return;
            }
            if (!command.WantUserAdminRights.Any())
            {
                return;
            }

            // Entries are keyed by the requested id, so a repeated id just overwrites its own
            // entry.
            foreach (Guid user in command.WantUserAdminRights)
            {
                UserAdminRights rights = FindOrCreateUserAdminRights(user);
                result.UserAdminRights[user] = rights;
            }
        }

        // AccessGroups.
        private void GetCmUserData_AccessGroupList(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            if (!command.WantAccessGroups)
            {
                return;
            }

            // Without a filter every access group is returned. With a filter, the groups of that
            // org unit plus those of the common org unit are returned.
            if (command.OrgUnitFilter == null)
            {
                result.AccessGroups = AccessGroups;
            }
            else
            {
                // Where is deferred: the filter runs when the result is enumerated, not at this
                // point.
                result.AccessGroups = AccessGroups
                    .Where(agroup => (agroup.OrgUnit == command.OrgUnitFilter.Value)
                        || (agroup.OrgUnit == UserManagerConst.COMMON_ORG_UNIT_ID));
            }
        }

        // Roles.
        private void GetCmUserData_RoleList(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            if (!command.WantRoles)
            {
                return;
            }

            // Same filter rule as for access groups.
            if (command.OrgUnitFilter == null)
            {
                result.Roles = Roles;
            }
            else
            {
                result.Roles = Roles
                    .Where(role => (role.OrgUnit == command.OrgUnitFilter.Value)
                        || (role.OrgUnit == UserManagerConst.COMMON_ORG_UNIT_ID));
            }
        }

        // Users.
        private void GetCmUserData_UserList(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            if (!command.WantUserList)
            {
                return;
            }

            if (command.OrgUnitFilter == null)
            {
                // Each stored user is projected into a new UserData object. Like the filters, this
                // projection runs only when the list is enumerated.
                result.UserList = Users.Select(
                    (user) =>
                    new UserData(user)
                    );
            }
            else
            {
                result.UserList = Users
                    .Where(user => (user.OrgUnit == command.OrgUnitFilter.Value) ||
                        (user.OrgUnit == UserManagerConst.COMMON_ORG_UNIT_ID))
                    .Select(
                    (user) =>
                    new UserData(user)
                    );
            }
        }

        // UserDB Policies.
        private void GetCmUserData_Policies(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            if (command.WantPolicies)
            {
                // The plain Policies answer always comes from the common org unit.
                UserDatabasePolicies policies = GetUserDatabasePolicies(OrgUnit.CommonOrgUnit.Id);
                result.Policies = new Policies(policies.PoliciesSet);
            }

            if (command.WantOrgUnitPolicies != null)
            {
                Dictionary<Guid, PoliciesSet> userDbPolicies = new Dictionary<Guid, PoliciesSet>();

                // An org unit without user database policies is mapped to null rather than left
                // out. Policies that are found are copied into a new PoliciesSet.
                foreach (Guid orgUnitId in command.WantOrgUnitPolicies)
                {
                    UserDatabasePolicies policies = FindUserDatabasePolicies(orgUnitId);
                    if (policies == null)
                    {
                        userDbPolicies[orgUnitId] = null;
                    }
                    else
                    {
                        userDbPolicies[orgUnitId] = new PoliciesSet(policies.PoliciesSet);
                    }
                }

                result.UserDbPolicies = userDbPolicies;
            }
        }

        // Server Info.
        private void GetCmUserData_ServerInfo(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            if (command.WantServerInfo)
            {
                // Host name, operating system and product version are read at call time. The
                // configuration type is the constant "XML", and all known feature ids are reported
                // as supported.
                UserServerInfo serverInfo = new UserServerInfo();
                serverInfo.ComputerName = Mivotor.Common.Utilities.UriHelper.LocalHostName;
                serverInfo.OperatingSystem = OSInfo.VersionString;
                serverInfo.ConfigurationType = "XML";
                serverInfo.ModuleVersion = ProductInfo.VersionString;
                serverInfo.SetSupportedFeatures(UserServerInfo.GetAllKnownFeatureIds());
                result.ServerInfo = serverInfo;
            }
        }

        // OrgUnits.
        private void GetCmUserData_OrgUnits(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            if (command.WantOrgUnits)
            {
                // Returns the org unit of every loaded module, the common one included. Cast
                // throws if a module is of another type.
                result.OrgUnits =
                    OrgUnitModules.Cast<XmlModuleOrgUnitData>().Select((unitModule) =>
                        unitModule.OrgUnit);
            }
        }

        // History.
        private void GetCmUserData_History(GetCmUserDataCommand command, GetCmUserDataResult result)
        {
            if (command.WantHistory != null)
            {
                OrgUnitMountInfo mount;

                // The history scope is the filter org unit when one is given, otherwise the
                // command's active org unit. An unknown unit fails with error number 16.
                if (command.OrgUnitFilter.HasValue)
                {
                    mount = FindOrgUnitMountInfo(command.OrgUnitFilter.Value);
                }
                else
                {
                    mount = FindOrgUnitMountInfo(command.ActiveOrgUnit);
                }

                if (mount == null)
                {
                    throw new UserManagementException(
                        UserManagementResources.ERR_INVALID_ORG_UNIT,
                        16);
                }

                ReadHistory(mount, command.WantHistory, result);
            }
            else if (command.WantMoreHistory != 0)
            {
                // Reached only when WantHistory is null and WantMoreHistory is not 0; the handle
                // continues an earlier read.
                ReadMoreHistory(command.WantMoreHistory, result);
            }
        }

        private void GetGlobalPolicies_OldClient(GetGlobalPoliciesCommand command)
        {
            GetGlobalPoliciesResult result = new GetGlobalPoliciesResult();
            GlobalPolicies globalPolicies = GetGlobalPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id);

            if (command.WantInstrumentPolicies)
            {
                result.InstrumentPolicies = new InstrumentPolicies(globalPolicies.PoliciesSet);
            }

            if (command.WantSecurityPolicies)
            {
                result.SecurityPolicies = new SecurityPolicies(globalPolicies.PoliciesSet);
            }

            if (command.WantReportingPolicies)
            {
                result.ReportingPolicies = new ReportingPolicies(globalPolicies.PoliciesSet);
            }

            if (command.WantProcessingPolicies)
            {
                result.ProcessingPolicies = new ProcessingPolicies(globalPolicies.PoliciesSet);
            }

            if (command.WantNetworkPolicies)
            {
                result.NetworkPolicies = new NetworkPolicies(globalPolicies.PoliciesSet);
            }
        }

        /// <summary>
        /// Executes user management command: GetGlobalPolicies.
        /// </summary>
        public GetGlobalPoliciesResult GetGlobalPolicies(GetGlobalPoliciesCommand command)
        {
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    GetGlobalPoliciesResult result = new GetGlobalPoliciesResult();

                    GlobalPolicies commonGlobalPolicies = GlobalPoliciesOfCommonOrgUnit;

                    // Per org unit, only units that are found and that have global policies appear
                    // in the dictionary. Others are left out rather than mapped to null. Each
                    // entry is a copy.
                    if (command.OrgUnitIds != null)
                    {
                        Dictionary<Guid, PoliciesSet> temp = new Dictionary<Guid, PoliciesSet>();

                        foreach (Guid orgUnitId in command.OrgUnitIds)
                        {
                            XmlModuleOrgUnitData orgUnitModule = FindOrgUnitModuleData(orgUnitId);

                            if (orgUnitModule != null)
                            {
                                if (orgUnitModule.GlobalPolicies != null)
                                {
                                    temp[orgUnitId] = new PoliciesSet(orgUnitModule.GlobalPolicies.PoliciesSet);
                                }
                            }
                        }

                        result.GlobalPolicies = temp;
                    }

                    if ((command.WantInstrumentPolicies) ||
                        (command.WantNetworkPolicies) ||
                        (command.WantProcessingPolicies) ||
                        (command.WantReportingPolicies) ||
                        (command.WantSecurityPolicies))
                    {
                        // All category views are built from the common org unit's set, which is
                        // null when that unit has no global policies.
                        GlobalPolicies commonGlobalPolicies2 = GetGlobalPoliciesOfOrgUnit(OrgUnit.CommonOrgUnit.Id);
                        PoliciesSet commonGlobalPoliciesSet = (commonGlobalPolicies2 == null) ? null :
                            commonGlobalPolicies2.PoliciesSet;

                        if (command.WantSecurityPolicies)
                        {
                            result.SecurityPolicies = new SecurityPolicies(commonGlobalPoliciesSet);
                        }

                        if (command.WantNetworkPolicies)
                        {
                            result.NetworkPolicies = new NetworkPolicies(commonGlobalPoliciesSet);
                        }

                        if (command.WantInstrumentPolicies)
                        {
                            result.InstrumentPolicies = new InstrumentPolicies(commonGlobalPoliciesSet);
                        }

                        if (command.WantProcessingPolicies)
                        {
                            result.ProcessingPolicies = new ProcessingPolicies(commonGlobalPoliciesSet);
                        }

                        if (command.WantReportingPolicies)
                        {
                            result.ReportingPolicies = new ReportingPolicies(commonGlobalPoliciesSet);
                        }
                    }

                    return result;
                }
            }
        }

        private OrgUnitMountInfo GetOrgUnitMountInfoForUserProfile(UserProfileId profileId)
        {
            // Profiles without an id, or whose user cannot be found, fall back to a default
            // OrgUnitMountInfo. LoadUserDB uses the same default form for the common org unit.
            if (profileId == null)
            {
                return new OrgUnitMountInfo();
            }

            FullUserData user;
            // IdentifyByUserId selects whether the user id or the user name is used for the
            // lookup.
            if (profileId.IdentifyByUserId)
            {
                user = FindUser(profileId.UserId);
            }
            else
            {
                user = FindUser(profileId.UserName);
            }
            if (user == null)
            {
                return new OrgUnitMountInfo();
            }

            // GetOrgUnitMountInfoOrDefault supplies the mount info for the user's org unit.
            return GetOrgUnitMountInfoOrDefault(user.OrgUnit);
        }

        /// <summary>
        /// Executes user management command: GetUserProfiles.
        /// </summary>
        public GetUserProfilesResult GetUserProfiles(GetUserProfilesCommand command)
        {
            lock (this)
            {
                // No CheckModuleState here, so profiles can still be read after the user database
                // failed to load.
                using (new CommandExecutionBlock(this, command))
                {
                    GetUserProfilesResult result = new GetUserProfilesResult();

                    if (command.WantListOfProfiles)
                    {
                        OrgUnitMountInfo mountedOrgUnit = null;
                        // The active org unit is used only for clients that support org units.
                        // Otherwise, or when the unit cannot be found, the default mount info is
                        // used.
                        if (ClientSupportsOrgUnits)
                        {
                            mountedOrgUnit = FindOrgUnitMountInfo(command.ActiveOrgUnit);
                        }
                        if (mountedOrgUnit == null)
                        {
                            mountedOrgUnit = new OrgUnitMountInfo();
                        }

                        string folder = CmUserFileAccess.GetUserProfilesFolderPathName(mountedOrgUnit);

                        IEnumerable<string> fileList;
                        if (CmUserFileAccess.FileAccessLayer.DirectoryExists(folder))
                        {
                            // Only files matched by "CmUserProfile" are listed. A missing folder
                            // gives an empty list rather than an error.
                            fileList = CmUserFileAccess.FileAccessLayer.GetFilesOfDirectory(folder, "CmUserProfile");
                        }
                        else
                        {
                            fileList = new List<string>();
                        }

                        HashSet<UserProfileId> pset = null;
                        // An empty filter counts as no filter, so every parsed profile file is
                        // listed.
                        if ((command.WantListOfProfilesFilter != null) && command.WantListOfProfilesFilter.Any())
                        {
                            pset = new HashSet<UserProfileId>();
                            foreach (UserProfileId id in command.WantListOfProfilesFilter)
                            {
                                pset.Add(id);
                            }
                        }

                        List<UserProfileInfo> infoList = new List<UserProfileInfo>();

                        foreach (string fileName in fileList)
                        {
                            // File names that do not parse into a profile id are skipped.
                            UserProfileId id = UserManagementFiles.ParseProfileFileName(fileName);
                            if (id == null)
                            {
                                continue;
                            }

                            if ((pset != null) && !pset.Contains(id))
                            {
                                continue;
                            }

                            UserProfileInfo info = new UserProfileInfo();
                            info.UserProfileId = id;

                            DateTime lastWriteTime =
                                CmUserFileAccess.GetUserProfileLastWriteTimeUtc(mountedOrgUnit, id);

                            // DateTime.MinValue from the file layer counts as no usable file, and
                            // the profile is left out.
                            if (lastWriteTime == DateTime.MinValue)
                            {
                                continue;
                            }

                            info.LastWriteTime = lastWriteTime;

                            infoList.Add(info);
                        }

                        // ProfileInfo is assigned only when at least one profile was found.
                        if (infoList.Count > 0)
                        {
                            result.ProfileInfo = infoList;
                        }
                    }

                    if (command.WantProfiles != null)
                    {
                        foreach (UserProfileId profileId in command.WantProfiles)
                        {
                            OrgUnitMountInfo ouMountInfo = GetOrgUnitMountInfoForUserProfile(profileId);
                            // allowNull is true, so missing profiles are left out of the result
                            // instead of being returned empty. Each profile is looked up under its
                            // own user's org unit.
                            UserProfile profile = LoadUserProfile(ouMountInfo, profileId, true);
                            if (profile != null)
                            {
                                result.Profiles[profileId] = profile;
                            }
                        }
                    }

                    return result;
                }
            }
        }

        #endregion Impl. ICmUserModule

        /// <summary>
        /// Makes sure that the core data is written during the next save action.
        /// </summary>
        public void MarkCoreDataAsDirty()
        {
            // The marker is created on first use. All Mark methods only set flags and leave the
            // writing to DoSaveDirtyData.
            if (m_DirtyMarker == null)
            {
                m_DirtyMarker = new DataDirtyMarker();
            }

            m_DirtyMarker.CoreDataDirty = true;
        }

        /// <summary>
        /// Makes sure that the managment data is written during the next save action.
        /// </summary>
        public void MarkManagementDataAsDirty()
        {
            // Flags the management data file, which holds the forbidden user names.
            if (m_DirtyMarker == null)
            {
                m_DirtyMarker = new DataDirtyMarker();
            }

            m_DirtyMarker.ManagementDataDirty = true;
        }

        /// <summary>
        /// Makes sure the specified organization unit data is written during the next save action.
        /// </summary>
        public void MarkOrgUnitDataAsDirty(Guid orgUnitId)
        {
            // Flags the org unit file that holds the unit's users, roles and access groups for the
            // next save.
            if (m_DirtyMarker == null)
            {
                m_DirtyMarker = new DataDirtyMarker();
            }

            m_DirtyMarker.SetOrgUnitDataDirty(orgUnitId);
        }

        /// <summary>
        /// Makes sure the specified organization unit extension data is written during the next save action.
        /// </summary>
        public void MarkOrgUnitExtensionDataAsDirty(Guid orgUnitId)
        {
            // The extension file carries the user admin rights, which AddExtensionData reads back.
            if (m_DirtyMarker == null)
            {
                m_DirtyMarker = new DataDirtyMarker();
            }

            m_DirtyMarker.SetOrgUnitExtensionDataDirty(orgUnitId);
        }

        /// <summary>
        /// Makes sure the specified organization unit global policies data is written during the next save action.
        /// </summary>
        public void MarkGlobalPoliciesDataAsDirty(Guid orgUnitId)
        {
            // Per-unit flag for the global policies file.
            if (m_DirtyMarker == null)
            {
                m_DirtyMarker = new DataDirtyMarker();
            }

            m_DirtyMarker.SetOrgUnitGlobalPoliciesDirty(orgUnitId);
        }

        /// <summary>
        /// Per-unit flag for the tag file.
        /// </summary>
        public void MarkTagsDataAsDirty(Guid orgUnitId)
        {
            if (m_DirtyMarker == null)
            {
                m_DirtyMarker = new DataDirtyMarker();
            }

            m_DirtyMarker.SetTagsDirty(orgUnitId);
        }

        public void MarkTagsDataAsDirty(TagCategoryId category)
        {
            // A null category marks nothing; otherwise the category's org unit is flagged.
            if (category == null)
            {
                return;
            }

            MarkTagsDataAsDirty(category.OrgUnitId);
        }

        /// <summary>
        /// Per-unit flag for the privileged actions file.
        /// </summary>
        public void MarkPrivilegedActionDataAsDirty(Guid orgUnitId)
        {
            if (m_DirtyMarker == null)
            {
                m_DirtyMarker = new DataDirtyMarker();
            }

            m_DirtyMarker.SetPrivilegedActionsDirty(orgUnitId);
        }

        private bool CreateInstrumentServerAccount()
        {
            // Returns false and changes nothing when the account already exists; it returns true
            // after creating the account.
            if (FindUser(UserManagerConst.USER_ID_INSTRUMENT_SERVER) != null)
            {
                return false;
            }

            UserData instrumentServerUserData = DefaultUserManagementObjects.CreateInstrumentServerAccount();
            FullUserData instrumentServerFullUserData = new FullUserData(instrumentServerUserData, null, null);
            AddUser(instrumentServerFullUserData);
            // Flagged so that the new account is written with the next save.
            MarkOrgUnitDataAsDirty(instrumentServerFullUserData.OrgUnit);
            return true;
        }

        private bool CreateSchedulerAccount()
        {
            if (FindUser(UserManagerConst.USER_ID_SCHEDULER) != null)
            {
                return false;
            }

            UserData schedulerUserData = DefaultUserManagementObjects.CreateSchedulerAccount();
            FullUserData schedulerFullUserData = new FullUserData(schedulerUserData, null, null);
            AddUser(schedulerFullUserData);

            // The scheduler joins the role named "Full Access" if such a role exists; the role is
            // found by its name.
            Role fullAccessRole = FindRole(NAME_ROLE_FULL_ACCESS);
            if (fullAccessRole != null)
            {
                AddRoleMember(schedulerUserData.Id, fullAccessRole.Id);
            }

            MarkOrgUnitDataAsDirty(schedulerFullUserData.OrgUnit);
            return true;
        }

        private void CreateNewUserDatabase()
        {
            // Don't use AddUser(), Clear* to avoid reading module files yet (may be outdated versions).
            Users = null;
            Roles = null;
            AccessGroups = null;
            OrgUnitModules = null;

            // A fresh marker, so flags from before do not cause writes of unrelated files.
            m_DirtyMarker = new DataDirtyMarker();

            // OrgUnitModule for common org unit must be initialized before adding user admin account.

            OrgUnitMountInfo mtinfo = new OrgUnitMountInfo();

            // A default OrgUnitMountInfo stands for the common org unit, which starts with default
            // global and user database policies.
            XmlModuleOrgUnitData ouModule = new XmlModuleOrgUnitData(mtinfo);
            AddOrgUnitModule(ouModule);

            ouModule.GlobalPolicies = new GlobalPolicies();
            ouModule.UserDatabasePolicies = new UserDatabasePolicies();

            // Full Access role.
            Role fullAccessRole = DefaultUserManagementObjects.CreateFullAccessRole();

            AddRole(fullAccessRole);
            MarkOrgUnitDataAsDirty(fullAccessRole.OrgUnit);

            // Cm Admin user with Full Access role.
            FullUserData cmAdminUser = new FullUserData(DefaultUserManagementObjects.CreateCmAdminAccount(), null, null);
            // Role membership is set on the user object before AddUser, so the admin account
            // starts with full access.
            cmAdminUser.AddRole(fullAccessRole.Id);
            AddUser(cmAdminUser);

            // Write user management databasse file.
            MarkOrgUnitDataAsDirty(cmAdminUser.OrgUnit);
            // Adds the instrument server and scheduler accounts, and the scheduler joins the new
            // Full Access role. The core file is then flagged, and everything is written at once,
            // without waiting for the background task.
            CheckAndUpdateData();
            MarkCoreDataAsDirty();
            DoSaveDirtyData();
        }

        private bool CheckAndUpdateData()
        {
            // Both creations are always attempted, because they are separate statements and
            // neither is short-circuited. The result is true if either account had to be created.
            bool updated = CreateInstrumentServerAccount();
            bool updated2 = CreateSchedulerAccount();

            if (updated)
            {
                Log.Info("Instrument server account created.");
            }

            if (updated2)
            {
                Log.Info("Scheduler account created.");
            }

            bool updated3 = updated || updated2;
            return updated3;
        }

        private void LoadUserDB()
        {
            try
            {
                // Cleared first, so a successful reload lifts an earlier load failure.
                m_LoadDataFileError = null;

                // m_CurrentFileName names the core file while it is read, so a failure there is
                // recorded with this path. It is cleared as soon as the read returns.
                m_CurrentFileName = CmUserFileAccess.CoreDataFilePathName;
                Log.Info("Reading user management core data: " + m_CurrentFileName);
                CmUserCoreData coreData = CmUserFileAccess.ReadCoreDataBinary();
                m_CurrentFileName = null;
                if (coreData == null) // For backward compatibility.
                {
                    coreData = CmUserFileAccess.ReadCoreData();
                }

                // Core data missing in both formats means a first start, so a new database is
                // created and written.
                if (coreData == null)
                {
                    Log.Info("Core data not found, creating new user database.");
                    CreateNewUserDatabase();
                }
                else
                {
                    // Load common org unit data.
                    OrgUnitMountInfo mountInfo = new OrgUnitMountInfo();
                    // The common org unit is loaded first. LoadOrgUnitData rethrows only for that
                    // unit, so a broken common unit fails the whole load, while other units are
                    // dismounted one by one.
                    LoadOrgUnitData(mountInfo, coreData);

                    // Load mounted org units data.
                    foreach (OrgUnitMountInfo mtinfo in coreData.MountedOrgUnits)
                    {
                        LoadOrgUnitData(mtinfo, coreData);
                    }

                    // Existing databases also receive the service accounts if they are missing.
                    CheckAndUpdateData();

                    // DB_VERSION_7_1 + 2 is 3, the version CreateCoreData writes. A file with
                    // version 0, 1 or 2 is flagged, so it is rewritten as version 3 and the
                    // load-time migrations are not triggered on the next start.
                    if (coreData.UserManagementVersion < DB_VERSION_7_1 + 2)
                    {
                        MarkCoreDataAsDirty();
                    }
                }

                {
                    // Management data is read in binary form only. When it is missing, the
                    // forbidden names are reset and the file is flagged, so it is created on the
                    // next save.
                    CmUserManagementData serverData = CmUserFileAccess.ReadUserManagementDataBinary();
                    if (serverData == null)
                    {
                        ForbiddenUserNames = null;
                        MarkManagementDataAsDirty();
                    }
                    else
                    {
                        ForbiddenUserNames = serverData.ForbiddenUserNames;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any load failure is kept instead of thrown, together with the file name active
                // at that moment. CheckModuleState then refuses commands, and saving stays off.
                m_LoadDataFileError = ex;
                m_LoadDataFileErrorFileName = m_CurrentFileName;
            }
        }

        public int DoSaveDirtyData()
        {
            // Nothing is saved after a load failure, so partly loaded data does not replace the
            // files.
            if (m_LoadDataFileError != null)
            {
                return 0;
            }

            if (m_DirtyMarker == null)
            {
                return 0;
            }

            // Counts the files written; e.g. dirty core data plus two dirty org units gives 3.
            int numFilesSaved = 0;

            try
            {
                // The lock is reentrant, so callers that already hold it, such as ShutDown, pass
                // straight through.
                lock (this)
                {
                    // Each flag is cleared only after its file was written. If a write throws,
                    // that flag and all later ones stay set.
                    if (m_DirtyMarker.CoreDataDirty)
                    {
                        SaveCoreData();
                        m_DirtyMarker.CoreDataDirty = false;
                        ++numFilesSaved;
                    }

                    if (m_DirtyMarker.ManagementDataDirty)
                    {
                        SaveManagementData();
                        m_DirtyMarker.ManagementDataDirty = false;
                        ++numFilesSaved;
                    }

                    // The dirty id set is copied before iterating, so clearing flags inside the
                    // loop cannot alter the sequence being enumerated.
                    List<Guid> globalPoliciesOrgUnits = new List<Guid>(m_DirtyMarker.DirtyGlobalPolicies);
                    foreach (Guid orgUnitId in globalPoliciesOrgUnits)
                    {
                        // SaveGlobalPolicies skips units that are no longer mounted, but their
                        // flag is cleared and counted anyway.
                        SaveGlobalPolicies(orgUnitId);
                        m_DirtyMarker.SetOrgUnitGlobalPoliciesDirty(orgUnitId, false);
                        ++numFilesSaved;
                    }

                    List<Guid> orgUnits = new List<Guid>(m_DirtyMarker.DirtyOrgUnits);
                    foreach (Guid orgUnitId in orgUnits)
                    {
                        // SaveOrgUnitData writes nothing for an unknown org unit, yet the flag is
                        // still cleared and counted.
                        SaveOrgUnitData(orgUnitId);
                        m_DirtyMarker.SetOrgUnitDataDirty(orgUnitId, false);
                        ++numFilesSaved;
                    }

                    orgUnits = new List<Guid>(m_DirtyMarker.DirtyOrgUnitExtensions);
                    foreach (Guid orgUnitId in orgUnits)
                    {
                        SaveOrgUnitExtensionData(orgUnitId);
                        m_DirtyMarker.SetOrgUnitExtensionDataDirty(orgUnitId, false);
                        ++numFilesSaved;
                    }

                    List<Guid> tagOrgUnits = new List<Guid>(m_DirtyMarker.DirtyTags);
                    foreach (Guid orgUnitId in tagOrgUnits)
                    {
                        SaveTagData(orgUnitId);
                        m_DirtyMarker.SetTagsDirty(orgUnitId, false);
                        ++numFilesSaved;
                    }

                    List<Guid> privilegedActionsOrgUnits = new List<Guid>(m_DirtyMarker.DirtyPrivilegedActions);
                    foreach (Guid orgUnitId in privilegedActionsOrgUnits)
                    {
                        SavePrivilegedActionsData(orgUnitId);
                        m_DirtyMarker.SetPrivilegedActionsDirty(orgUnitId, false);
                        ++numFilesSaved;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is kept rather than thrown. From then on CheckModuleState rejects
                // commands, naming the file that was being written.
                m_LastSaveFileError = ex;
                m_LastSaveFileErrorFileName = m_CurrentFileName;
            }

            return numFilesSaved;
        }

        public void SaveAllDirtyDataOfOrgUnit(Guid orgUnitId)
        {
            // Writes the org unit data and global policies of one unit at once, without clearing
            // their dirty flags, so DoSaveDirtyData writes them again later. CheckValidOrgUnitId
            // runs before anything else.
            CheckValidOrgUnitId(orgUnitId);

            if (m_DirtyMarker == null)
            {
                return;
            }

            if (m_DirtyMarker.IsOrgUnitDataDirty(orgUnitId))
            {
                SaveOrgUnitData(orgUnitId);
            }

            if (m_DirtyMarker.IsOrgUnitGlobalPoliciesDirty(orgUnitId))
            {
                SaveGlobalPolicies(orgUnitId);
            }
        }

        private void SaveOrgUnitData(Guid dirtyOrgUnitId)
        {
            CmUserOrgUnitData data = CreateOrgUnitSaveData(dirtyOrgUnitId);

            // Passwords are converted before the null checks below; the conversion itself returns
            // early for null data.
            EnsureAllPasswordsAreEncrypted(data);

            OrgUnitMountInfo mtinfo = FindOrgUnitMountInfo(dirtyOrgUnitId);
            // No data or no mount info means nothing is written, and the method returns quietly.
            if ((data == null) || (mtinfo == null))
            {
                return;
            }

            // The stopwatch only feeds the log line with the write duration in milliseconds.
            System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
            m_CurrentFileName = CmUserFileAccess.GetUserDatabaseFilePathName(mtinfo);
            Log.Info("Writing org unit data: " + m_CurrentFileName);
            CmUserFileAccess.WriteOrgUnitDataBinary(mtinfo, data);
            Log.Info("Wrote org unit data: " + m_CurrentFileName + " in " + stopWatch.ElapsedMilliseconds.ToString() + "ms");
            m_CurrentFileName = null;
        }

        private void EnsureAllPasswordsAreEncrypted(CmUserOrgUnitData data)
        {
            if ((data == null) || (data.Users == null))
            {
                return;
            }

            // Logon and signature hashes are handled separately. A hash whose type code is "PT" is
            // replaced by UpdatePasswordHash, called with the user's id; other hashes stay as they
            // are.
            foreach (FullUserData user in data.Users)
            {
                string typeCode = PasswordData.GetPasswordHashTypeCode(user.LogonPassword.PasswordHash);
                if (typeCode == "PT")
                {
                    user.LogonPassword.PasswordHash =
                        PasswordData.UpdatePasswordHash(user.LogonPassword.PasswordHash, user.Id);
                }

                typeCode = PasswordData.GetPasswordHashTypeCode(user.SignaturePassword.PasswordHash);
                if (typeCode == "PT")
                {
                    user.SignaturePassword.PasswordHash =
                        PasswordData.UpdatePasswordHash(user.SignaturePassword.PasswordHash, user.Id);
                }
            }
        }

        /// <summary>
        /// Same flow as SaveOrgUnitData, applied to the extension file and without the password
        /// step.
        /// </summary>
        private void SaveOrgUnitExtensionData(Guid dirtyOrgUnitId)
        {
            CmUserOrgUnitExtensionData data = CreateOrgUnitExtensionSaveData(dirtyOrgUnitId);

            OrgUnitMountInfo mtinfo = FindOrgUnitMountInfo(dirtyOrgUnitId);
            if ((data == null) || (mtinfo == null))
            {
                return;
            }

            System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
            m_CurrentFileName = CmUserFileAccess.GetUserExtensionDataFilePathNameBinary(mtinfo);
            Log.Info("Writing org unit extension data: " + m_CurrentFileName);
            CmUserFileAccess.WriteOrgUnitExtensionDataBinary(mtinfo, data);
            Log.Info("Wrote org unit extension data: " + m_CurrentFileName + " in " + stopWatch.ElapsedMilliseconds.ToString() + "ms");
            m_CurrentFileName = null;
        }

        private void LoadGlobalPolicies(OrgUnitMountInfo orgUnitMountInfo)
        {
            // The file name is set for error reporting. The binary format is read first, then the
            // older format, and defaults are used when neither exists.
            m_CurrentFileName = CmUserFileAccess.GlobalPoliciesFilePathName(orgUnitMountInfo);
            Log.Info("Reading global policies: " + m_CurrentFileName);
            GlobalPoliciesData data = CmUserFileAccess.ReadGlobalPoliciesBinary(orgUnitMountInfo);
            if (data == null) // For backward compatibility.
            {
                data = CmUserFileAccess.ReadGlobalPolicies(orgUnitMountInfo);
            }

            GlobalPolicies policiesOfOrgUnit;

            if (data == null)
            {
                // No data, using default policies.
                policiesOfOrgUnit = new GlobalPolicies();
            }
            else
            {
                // Older policy data is brought up to the current version in memory before it is
                // used.
                data.UpdateToNewestVersion();
                policiesOfOrgUnit = new GlobalPolicies(data.Policies);
            }

            // Stored under the unit's id whether loaded or default, so every loaded unit has
            // global policies afterwards.
            SetGlobalPoliciesOfOrgUnit(orgUnitMountInfo.OrgUnit.Id, policiesOfOrgUnit);

            m_CurrentFileName = null;
        }

        private void SaveGlobalPolicies(Guid orgUnitId)
        {
            OrgUnitMountInfo mtinfo = FindOrgUnitMountInfo(orgUnitId);
            // An unknown org unit is logged and skipped; nothing is thrown.
            if (mtinfo == null)
            {
                Log.Error("Tries saving global policies of a not existing OrgUnit " + orgUnitId.ToString());
                return;
            }

            SaveGlobalPolicies(mtinfo);
        }

        private void SaveGlobalPolicies(OrgUnitMountInfo orgUnitMountInfo)
        {
            // With no policies for the unit, an empty GlobalPoliciesData is written.
            m_CurrentFileName = CmUserFileAccess.GlobalPoliciesFilePathName(orgUnitMountInfo);
            Log.Info("Writing global policies: " + m_CurrentFileName);
            GlobalPolicies policiesOfOrgUnit = GetGlobalPoliciesOfOrgUnit(orgUnitMountInfo.OrgUnit.Id);
            GlobalPoliciesData data = new GlobalPoliciesData();
            if (policiesOfOrgUnit != null)
            {
                data.Policies = policiesOfOrgUnit.PoliciesSet;
            }

            CmUserFileAccess.WriteGlobalPoliciesBinary(data, orgUnitMountInfo);

            m_CurrentFileName = null;
        }

        private void LoadOrgUnitData(OrgUnitMountInfo mountedOrgUnit, CmUserCoreData coreData)
        {
            try
            {
                // The id from the mount info is what the file contents must match.
                Guid id = mountedOrgUnit.OrgUnit.Id;

                m_CurrentFileName = CmUserFileAccess.GetOrgUnitFolderPathName(mountedOrgUnit);
                Log.Info("Reading org unit data: " + m_CurrentFileName);
                CmUserOrgUnitData data = CmUserFileAccess.ReadOrgUnitDataBinary(mountedOrgUnit);
                if (data == null) // For backward compatibility.
                {
                    data = CmUserFileAccess.ReadOrgUnitData(mountedOrgUnit);
                }

                // A unit folder with data in neither format aborts the load of this unit.
                if (data == null)
                {
                    throw new Mivotor.Chromeleon.Common.UserManagement.Core.UserManagementException(
                        string.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_NO_ORGUNIT_FOUND_IN_FOLDER_1,
                        CmUserFileAccess.GetOrgUnitFolderPathName(mountedOrgUnit)));

                }

                // Extension data is read in binary form only; null is allowed and handled by
                // AddExtensionData.
                CmUserOrgUnitExtensionData extensions = CmUserFileAccess.ReadOrgUnitExtensionDataBinary(mountedOrgUnit);

                // A file whose org unit id differs from the mount entry is fatal for the common
                // unit. For any other unit, that unit stays unloaded and a DismountedOrgUnit
                // record goes to the common unit's "User Manager" trail. A file without an OrgUnit
                // passes this check.
                if ((data.OrgUnit != null) && (data.OrgUnit.Id != id))
                {
                    if (mountedOrgUnit.OrgUnit.Id == OrgUnit.CommonOrgUnit.Id)
                    {
                        string msg = string.Format(CultureInfo.CurrentCulture, UserManagementResources.
                            ERR_WRONG_ORGUNIT_IN_COMMON_DATA_FILE_2, data.OrgUnit.Name, data.OrgUnit.Id.ToString());
                        throw new UserManagementException(msg);
                    }
                    string logMessage = string.Format(CultureInfo.CurrentCulture,
                        UserManagementResources.ERR_WRONG_ORGUNIT_IN_DATA_FILE_1, mountedOrgUnit.DirectoryName);
                    AdminAuditTrailRecord itemRecord = new AdminAuditTrailRecord(true);
                    itemRecord.Operation = "DismountedOrgUnit";
                    itemRecord.AdditionalInformation = logMessage;
                    itemRecord.AffectedObject = mountedOrgUnit.OrgUnit.Name;
                    AddAuditTrail(OrgUnit.CommonOrgUnit.Id, "User Manager", itemRecord);
                    return;
                }

                // Registered before its content is added; LoadPrivilegedActionsData later looks
                // this module up by id.
                XmlModuleOrgUnitData moduleData = new XmlModuleOrgUnitData(mountedOrgUnit);

                AddOrgUnitModule(moduleData);
                // The user database policies are copied from the file data.
                moduleData.UserDatabasePolicies = new UserDatabasePolicies(data.UserDatabasePolicies);

                LoadGlobalPolicies(mountedOrgUnit);

                AddUsers(data.Users);
                AddRoles(data.Roles);
                AddExtensionData(moduleData, extensions);

                // Backward compatibility of sequence privilege
                if (coreData.UserManagementVersion < DB_VERSION_7_1 + 1)
                {
                    // Applies to versions 0 and 1 (below 2). Every role in Roles that has
                    // CreateSequence also gets both save-as privileges, and the unit being loaded
                    // is flagged for saving.
                    foreach (Role role in Roles)
                    {
                        if (role.HasPrivilege("CreateSequence"))
                        {
                            role.SetPrivilege("CreateSequenceViaSaveAs", true);
                            role.SetPrivilege("CreateSequenceViaSaveAsRawData", true);
                            MarkOrgUnitDataAsDirty(mountedOrgUnit.OrgUnit.Id);
                        }
                    }
                }

                AddAccessGroups(data.AccessGroups);

                // Reset before tag and privileged action loading, which set their own file names.
                m_CurrentFileName = null;

                LoadTagData(mountedOrgUnit);

                LoadPrivilegedActionsData(mountedOrgUnit, coreData);
            }
            catch (Exception ex)
            {
                // Failures of the common unit propagate to LoadUserDB and block the module.
                if (mountedOrgUnit.OrgUnit.Id == OrgUnit.CommonOrgUnit.Id)
                {
                    throw;
                }

                // Any other unit is dropped with a DismountedOrgUnit record in the common unit's
                // "Organizational Unit" trail, and loading continues with the next unit.
                string errorMsg = string.Format(CultureInfo.CurrentCulture,
                    UserManagementResources.ERR_LOADING_ORGUNIT_2, mountedOrgUnit.OrgUnit.Name, ex.Message);
                AdminAuditTrailRecord itemRecord = new AdminAuditTrailRecord(true);
                itemRecord.Operation = "DismountedOrgUnit";
                itemRecord.AdditionalInformation = errorMsg;
                itemRecord.AffectedObject = mountedOrgUnit.OrgUnit.Name;
                AddAuditTrail(OrgUnit.CommonOrgUnit.Id, "Organizational Unit", itemRecord);

                // Make sure the updated core data is written.
                MarkCoreDataAsDirty();
            }
        }

        private void AddExtensionData(XmlModuleOrgUnitData moduleData, CmUserOrgUnitExtensionData extensionFileContent)
        {
            // Only the user admin rights are taken from the extension file; without such a file
            // nothing happens.
            if (extensionFileContent == null)
            {
                return;
            }

            AddUserAdminRights(extensionFileContent.UserAdminRights);
        }

        private void SaveCoreData()
        {
            // Skipped after a load failure, as in DoSaveDirtyData.
            if (m_LoadDataFileError != null)
            {
                return;
            }

            m_CurrentFileName = CmUserFileAccess.CoreDataFilePathNameBinary;
            Log.Info("Writing user management core data: " + m_CurrentFileName);
            // Only the mounted non-common units and the version are written.
            CmUserCoreData data = CreateCoreData();
            CmUserFileAccess.WriteCoreDataBinary(data);
            m_CurrentFileName = null;
        }

        private CmUserCoreData CreateCoreData()
        {
            CmUserCoreData data = new CmUserCoreData();

            foreach (XmlModuleOrgUnitData mod in OrgUnitModules)
            {
                // Note that the common org unit module is not added to the list 
                // because it is handled 'specially'.

                if (!mod.OrgUnit.IsCommonOrgUnit)
                {
                    // The core file lists the mount infos of all registered non-common units. A
                    // unit that failed before AddOrgUnitModule therefore drops out of the list
                    // when the file is rewritten.
                    data.MountedOrgUnits.Add(mod.MountInfo);
                }
            }

            // Always version 3 (DB_VERSION_7_1 + 2), which stops the load-time migrations on the
            // next start.
            data.UserManagementVersion = DB_VERSION_7_1 + 2;
            return data;

        }

        private CmUserManagementData CreateManagementData()
        {
            // The management data consists only of the forbidden user names.
            return new CmUserManagementData()
            {
                ForbiddenUserNames = ForbiddenUserNames
            };
        }

        private void LoadTagData(OrgUnitMountInfo mountedOrgUnit)
        {
            try
            {
                Guid orgUnitId = mountedOrgUnit.OrgUnit.Id;

                m_CurrentFileName = CmUserFileAccess.GetTagDataFilePathName(mountedOrgUnit);
                Log.Info("Reading org unit tag data: " + m_CurrentFileName);
                CmUserTagData data = CmUserFileAccess.ReadTagData(mountedOrgUnit);

                // A missing tag file is no error; the unit simply has no tags.
                if (data == null)
                {
                    return;
                }

                // Categories are added to the shared Tags store one by one.
                foreach (KeyValuePair<TagCategoryId, Tags> pair in data.Tags)
                {
                    Tags.AddTags(pair.Key, pair.Value);
                }

                m_CurrentFileName = null;
            }
            catch (Exception ex)
            {
                // Any failure is logged and rethrown as a UserManagementException with the unit's
                // name. LoadOrgUnitData in turn treats this as a failure of the whole unit.
                string errorMessage = String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_LOADING_TAGS_1
                    , mountedOrgUnit.OrgUnit.Name);
                Log.Error(errorMessage, ex);
                throw new UserManagementException(errorMessage, ex);
            }
        }

        private void SaveTagData(Guid orgUnitId)
        {
            OrgUnitMountInfo mtinfo = FindOrgUnitMountInfo(orgUnitId);
            if (mtinfo == null)
            {
                // Unknown units are logged and skipped.
                Log.Error("Tries saving tags of a not existing OrgUnit " + orgUnitId.ToString());
                return;
            }

            SaveTagData(mtinfo);
        }

        private void SaveTagData(OrgUnitMountInfo orgUnitMountInfo)
        {
            Guid orgUnitId = orgUnitMountInfo.OrgUnit.Id;

            // The tag data is written without checking it for content.
            CmUserTagData data = CreateTagSaveData(orgUnitId);
            CmUserFileAccess.WriteTagData(data, orgUnitMountInfo);
        }

        private void LoadPrivilegedActionsData(OrgUnitMountInfo mountedOrgUnit, CmUserCoreData coreData)
        {
            try
            {
                Guid orgUnitId = mountedOrgUnit.OrgUnit.Id;

                m_CurrentFileName = CmUserFileAccess.GetPrivilegedActionsFilePathName(mountedOrgUnit);
                Log.Info("Reading org unit privileged actions data: " + m_CurrentFileName);

                // The module must already be registered; LoadOrgUnitData calls this method after
                // AddOrgUnitModule.
                XmlModuleOrgUnitData moduleData = GetOrgUnitModuleData(orgUnitId);

                CmUserPrivilegedActionsData data = CmUserFileAccess.ReadPrivilegedActionsData(mountedOrgUnit);
                if (data != null)
                {
                    // The file maps org unit ids to action lists. If this unit's id is missing,
                    // the first entry is used instead.
                    if (data.PrivilegedActions.Count > 0)
                    {
                        List<PrivilegedAction> actions;
                        if (!data.PrivilegedActions.TryGetValue(orgUnitId, out actions))
                        {
                            actions = data.PrivilegedActions.First().Value;
                        }
                        moduleData.PrivilegedActions = actions;
                    }

                    // Settings follow the same rule: the unit's own id first, otherwise the first
                    // entry.
                    if (data.PrivilegedActionSettings.Count > 0)
                    {
                        PoliciesSet actionSettings;
                        if (!data.PrivilegedActionSettings.TryGetValue(orgUnitId, out actionSettings))
                        {
                            actionSettings = data.PrivilegedActionSettings.First().Value;
                        }
                        moduleData.PrivilegedActionSettings = actionSettings;
                    }
                }

                // Migrate existing settings to privileged actions.
                if (coreData.UserManagementVersion < DB_VERSION_7_1)
                {
                    // Version 0 databases: existing settings are migrated into privileged actions,
                    // and the file is flagged.
                    XmlCmUserModule_Update.MigrateSettingsToPrivilegedActions.Execute(moduleData);
                    MarkPrivilegedActionDataAsDirty(moduleData.OrgUnit.Id);
                }

                if (coreData.UserManagementVersion < DB_VERSION_7_1 + 2)
                {
                    // Versions 0 to 2: if the processing method Modify action requires
                    // authorization or a comment, the EditInjectionSpecificXicDetectionSettings
                    // action gets the same two flags and is created when missing. Example: Modify
                    // with authorization true and comment false gives the settings action true and
                    // false.
                    string injSpecXicDetSettActionId = PrivilegedActions.ManualDataProcessing.EditInjectionSpecificXicDetectionSettings;
                    string modifyProcMethActionId = PrivilegedActions.ProcessingMethod.Modify;
                    PrivilegedAction priv = moduleData.PrivilegedActions
                        .FirstOrDefault(action => action.Id == modifyProcMethActionId);
                    if (priv != null)
                    {
                        if (priv.AuthorizationRequired || priv.CommentRequired)
                        {
                            // modify processing method must require authorization or comment if set:
                            PrivilegedAction settingPriv = moduleData.PrivilegedActions.FirstOrDefault(
                                action => action.Id == injSpecXicDetSettActionId);
                            if (settingPriv != null)
                            {
                                settingPriv.AuthorizationRequired = priv.AuthorizationRequired;
                                settingPriv.CommentRequired = priv.CommentRequired;
                            }
                            else
                            {
                                settingPriv = new PrivilegedAction(injSpecXicDetSettActionId, priv.AuthorizationRequired, priv.CommentRequired, null);
                                moduleData.PrivilegedActions.Add(settingPriv);
                            }

                            MarkPrivilegedActionDataAsDirty(moduleData.OrgUnit.Id);
                        }
                    }
                }

                m_CurrentFileName = null;
            }
            catch(Exception ex)
            {
                // Failures are logged and rethrown as a UserManagementException with the unit's
                // name.
                string errorMessage = String.Format(CultureInfo.CurrentCulture, UserManagementResources.ERR_LOADING_PRIVILEGED_ACTIONS_1
                    , mountedOrgUnit.OrgUnit.Name);
                Log.Error(errorMessage, ex);
                throw new UserManagementException(errorMessage, ex);
            }
        }

        private void SavePrivilegedActionsData(Guid orgUnitId)
        {
            OrgUnitMountInfo mtinfo = FindOrgUnitMountInfo(orgUnitId);
            if (mtinfo == null)
            {
                // Unknown units are logged and skipped; the caller still clears the flag.
                Log.Error("Tries saving privileged actions of a not existing OrgUnit " + orgUnitId.ToString());
                return;
            }

            CmUserPrivilegedActionsData data = CreatePrivilegedActionsSaveData(orgUnitId);
            CmUserFileAccess.WritePrivilegedActionsData(data, mtinfo);
        }

        private void SaveManagementData()
        {
            // Skipped after a load failure.
            if (m_LoadDataFileError != null)
            {
                return;
            }

            m_CurrentFileName = CmUserFileAccess.UserManagementDataFilePathNameBinary;
            Log.Info("Writing user management main data: " + m_CurrentFileName);
            CmUserManagementData data = CreateManagementData();
            CmUserFileAccess.WriteUserManagementDataBinary(data);
            m_CurrentFileName = null;
        }

        internal void SendEmailNotification(EmailNotificationCommand command, bool plainText)
        {
            if (command == null)
                throw new System.ArgumentNullException("command");

            // if we have a ServerConfig, we should use that; otherwise we'll pull from the common policies
            bool useServerCfg = (command.ServerConfig != null);
            // A command with ServerConfig uses that mail server and sender. Otherwise server
            // settings and sender come from the global policies of command.OrgUnit.
            GlobalPolicies commonOrgUnitPolicies = useServerCfg ? null : GetGlobalPoliciesOfOrgUnit(command.OrgUnit);

            //Check if recipient's email is either formatted correctly or not
            if (EmailNotificationHelper.IsValidEmailAddressList(command.Recipient, false, ','))
            {
                // Reached only when the recipient list is valid. An invalid recipient list sends
                // nothing and raises no error.
                s_Log.Debug("Creating email message.");
                string senderEmailAddress = useServerCfg ? command.ServerConfig.Sender : commonOrgUnitPolicies.EmailConfigSenderEmailAddress;

                // UTF-8 is used for subject and body; plainText false sends the body as HTML.
                MailMessage message = new MailMessage(senderEmailAddress, command.Recipient, command.Subject, command.Body)
                {
                    BodyEncoding = System.Text.Encoding.UTF8,
                    SubjectEncoding = System.Text.Encoding.UTF8,
                    IsBodyHtml = !plainText
                };

                // Copy and blind-copy lists are added only when present and valid. An invalid list
                // is dropped without error, while the mail is still sent.
                if (command.CC != null && EmailNotificationHelper.IsValidEmailAddressList(command.CC, false, ','))
                {
                    message.CC.Add(command.CC);
                }

                if (command.BCC != null && EmailNotificationHelper.IsValidEmailAddressList(command.BCC, false, ','))
                {
                    message.Bcc.Add(command.BCC);
                }

                // Both paths send asynchronously, because the helpers pass synchronous as false.
                if (useServerCfg)
                    SendMail(message, command.ServerConfig);
                else
                    SendMail(message, commonOrgUnitPolicies);

                // Logged once the send has been handed off, not when delivery has finished.
                s_Log.Debug("Email sent ok.");
            }
        }

        public EmailNotificationResult EmailNotification(EmailNotificationCommand command)
        {
            lock (this)
            {
                using (new CommandExecutionBlock(this, command))
                {
                    // Here CheckModuleState runs inside the execution block, unlike most other
                    // commands.
                    CheckModuleState();

                    EmailNotificationResult result = new EmailNotificationResult();

                    try
                    {
                        // Always sent as HTML. Only errors raised while building or handing off
                        // the mail turn the result into "Error"; failures of the asynchronous send
                        // are only logged in SendMailEx.
                        SendEmailNotification(command, false);
                        result.Result = "OK";
                    }
                    catch (System.Exception ex)
                    {
                        s_Log.ErrorFormat("An error occurred when trying to send a notification email: {0}", ex.Message);
                        if (ex.InnerException != null)
                        {
                            s_Log.Error(ex.InnerException.ToString());
                        }

                        result.Result = "Error";
                        result.Message = UserManagementResources.ERR_EMAIL_FAILED;
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Reads mail server, SSL, port, credential choice and account from the global policies.
        /// </summary>
        private static void SendMail(MailMessage message, GlobalPolicies policies)
        {
            SendMailEx(message, policies.EmailConfigMailServer,
                       policies.EmailConfigMailServerUseSSL,
                       policies.EmailConfigMailServerPortNumber,
                       policies.EmailConfigMailServerUseDefaultCredentials,
                       policies.EmailConfigAuthenticateUser,
                       policies.EmailConfigAuthenticateUserPassword, false);
        }

        /// <summary>
        /// Same call with the values of an explicit server configuration.
        /// </summary>
        private static void SendMail(MailMessage message, EmailNotificationServerConfig config)
        {
            SendMailEx(message, config.MailServer,
                       config.UseSSL,
                       config.PortNum,
                       config.UseDefaultAuth,
                       config.AuthUser,
                       config.AuthPwd, false);
        }

        [Obfuscation(Exclude = false, Feature = "renaming;controlflow;hidemethodcalls;encryptmethod;encryptstrings;encryptconstants;codemasking")]
        private static void SendMailEx(MailMessage message, string emailConfigMailServer, bool emailConfigMailServerUseSSL,
                            int emailConfigMailServerPortNumber, bool emailConfigMailServerUseDefaultCredentials,
                            string emailAuthenticateUser, string emailAuthenticateUserPwd, bool synchronous)
        {
            s_Log.Debug("Entered the Send Email method.");

            // Sets the principal policy of the whole application domain to Windows principals
            // before the client is built.
            AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
            // Server, SSL and port come from the caller. With default credentials the process
            // account is used; otherwise the stored password goes through MailServerReader.Decrypt
            // into a NetworkCredential.
            SmtpClient client = new SmtpClient(emailConfigMailServer)
            {
                EnableSsl = emailConfigMailServerUseSSL,
                Port = emailConfigMailServerPortNumber,
                UseDefaultCredentials = emailConfigMailServerUseDefaultCredentials
            };

            if (!client.UseDefaultCredentials)
            {
                client.Credentials = new System.Net.NetworkCredential(emailAuthenticateUser, MailServerReader.Decrypt(emailAuthenticateUserPwd));
            }

            // Asynchronous sends dispose client and message in the completion handler. The
            // subject, passed as user state, is what the log lines show.
            if (!synchronous)
            {
                client.SendCompleted += (s, e) =>
                {
                    s_Log.Debug("Received an Email callback");
                    if (e.Cancelled)
                    {
                        s_Log.ErrorFormat("Sending a notification email for subject {0} was cancelled", e.UserState);
                        s_Log.Error(e.Error.ToString());
                        if (e.Error.InnerException != null)
                        {
                            s_Log.Error(e.Error.InnerException.ToString());

                        }
                    }

                    if (e.Error != null)
                    {
                        s_Log.ErrorFormat("An error occurred when trying to send a notification email with subject {0}", e.UserState);
                        s_Log.Error(e.Error.ToString());
                        if (e.Error.InnerException != null)
                        {
                            s_Log.Error(e.Error.InnerException.ToString());
                        }
                    }
                    else
                    {
                        s_Log.InfoFormat("An email notification was successfully sent for subject {0}", e.UserState);
                    }

                    if (client != null)
                    {
                        client.Dispose();
                    }

                    message.Dispose();
                };
            }

            s_Log.Debug("About to Send Email...");
            if (synchronous)
            {
                // Synchronous sends wait at most 60000 ms (one minute) and dispose client and
                // message right afterwards.
                client.Timeout = 60000;
                client.Send(message);
                s_Log.InfoFormat("An email notification was successfully sent for subject {0}", message.Subject);

                client.Dispose();
                message.Dispose();
            }
            else
            {
                // Returns before the mail is delivered; the outcome reaches only the log.
                client.SendAsync(message, message.Subject);
                s_Log.Debug("Email sent Asynchronously");
            }
        }

        private void AddLogonAuditTrail(LogonCommand command, bool success, string additionalInfo = null)
        {
            // Client data comes from the command; the user fields are overwritten below.
            AdminAuditTrailRecord record = CreateAuditTrailRecordFromCommand(command, additionalInfo);
            record.Operation = success ? "SuccessfulLogon" : "FailedLogon";

            FullUserData user = FindUser(command.UserName);
            // The stored name is logged when the user exists, the typed name otherwise.
            // AffectedObject always keeps the typed name.
            record.UserName = (user == null) ? command.UserName : user.Name;
            record.UserId = (user == null) ? Guid.Empty : user.Id;
            record.AffectedObject = command.UserName;

            // Logon records go to the "Logon" category of the user's org unit.
            XmlModuleOrgUnitData ouModule = FindOrgUnitModuleOfUser(command.UserName);
            AdminAuditTrailSlot slot = new AdminAuditTrailSlot("Logon", ouModule.Id);

            AddAuditTrail(slot, record);
        }

        /// <summary>
        /// Example: ("", "b") gives "b"; ("a", "b") gives "a, b".
        /// </summary>
        private static string AppendComment(string comment, string append)
        {
            if (String.IsNullOrEmpty(comment))
            {
                return append;
            }

            return comment + ", " + append;
        }

        public LogonResult Logon(LogonCommand command)
        {
            lock (this)
            {
                using (new CommandExecutionBlock(this, command))
                {
                    CheckModuleState();

                    // The user is looked up by the typed name.
                    FullUserData user = FindUser(command.UserName);

                    LogonResult result = new LogonResult();
                    result.LogonCommand = command;
                    // The result carries all roles and access groups, even for failed logons.
                    result.Roles = new List<Role>(Roles);
                    result.AccessGroups = new List<AccessGroup>(AccessGroups);

                    // Unknown users get "WrongPassword" with the same default message as retired
                    // users, plus a failed-logon record unless this is a silent LDAP logon.
                    if (user == null)
                    {
                        result.Result = "WrongPassword";
                        result.Message = UserManagementAuthenticationException.DefaultMessage;
                        if (command.SilentLdapLogon == false)
                            AddLogonAuditTrail(command, false);
                        return result;
                    }

                    // Retired accounts are refused as "NotAllowed" before any password check.
                    if (user.IsRetired)
                    {
                        result.Result = "NotAllowed";
                        result.Message = UserManagementAuthenticationException.DefaultMessage;
                        if (command.SilentLdapLogon == false)
                            AddLogonAuditTrail(command, false); 
                        return result;
                    }

                    // The policies of the user's own org unit decide about LDAP and the retry
                    // limit.
                    UserDatabasePolicies userDbPolicies = GetActiveUserDatabasePolicies(user.OrgUnit);

                    string auditTrailMsg = string.Empty;

                    // Wrong password path. Counting happens only for non-silent logons, for
                    // passwords not checked by LDAP, and with a positive retry limit. Example with
                    // limit 3: the third wrong try raises WrongTries to 3 and locks the account;
                    // later tries only count. The counter is returned in every case.
                    if (!LDAPUtil.CheckLogonPassword(userDbPolicies, user, command, result))
                    {
                        if (command.SilentLdapLogon == false)
                        {
                            if (!userDbPolicies.IsLdapLogonEnabledFor(user.LogonPassword))
                            {
                                if (userDbPolicies.WrongPasswordRetryLimit > 0)
                                {
                                    ++user.LogonPassword.WrongTries;
                                    if (!user.LogonPassword.IsLocked
                                        && user.LogonPassword.WrongTries >= userDbPolicies.WrongPasswordRetryLimit)
                                    {
                                        user.LogonPassword.IsLocked = true;
                                        result.HasBeenLocked = true;
                                        auditTrailMsg = AppendComment(auditTrailMsg, RetryCounterInfo(user, false, true));
                                    }
                                    else
                                    {
                                        auditTrailMsg = AppendComment(auditTrailMsg, RetryCounterInfo(user, false, false));
                                    }

                                    // Flagged so that the new counter and lock state are saved.
                                    MarkOrgUnitDataAsDirty(user.OrgUnit);
                                }
                            }
                            AddLogonAuditTrail(command, false, auditTrailMsg);
                        }
                        result.NewWrongPasswordCounterValue = user.LogonPassword.WrongTries;
                        return result;
                    }

                    // After a correct password the counter goes back to 0, under the same LDAP and
                    // limit conditions, and the reset is noted for the audit record.
                    if (!userDbPolicies.IsLdapLogonEnabledFor(user.LogonPassword))
                    {
                        if (userDbPolicies.WrongPasswordRetryLimit > 0)
                        {
                            if (user.LogonPassword.WrongTries != 0)
                            {
                                user.LogonPassword.WrongTries = 0;
                                auditTrailMsg = AppendComment(auditTrailMsg, RetryCounterInfo(user, false, false));
                                MarkOrgUnitDataAsDirty(user.OrgUnit);
                            }
                        }
                    }
                    result.NewWrongPasswordCounterValue = user.LogonPassword.WrongTries;

                    Role logonRole = null;
                    // A requested logon role must exist, and the user must be a member of it.
                    // Either failure returns "Error" and is audited, even for silent LDAP logons.
                    if (command.LogonRole != Guid.Empty)
                    {
                        logonRole = FindRole(command.LogonRole);
                        if (logonRole == null)
                        {
                            result.Result = "Error";
                            result.Message = UserManagementResources.ERR_INVALID_ROLE; // Not localized for message via Net. Localized for message to user.
                            auditTrailMsg = AppendComment(auditTrailMsg, UserManagementResources.ERR_INVALID_ROLE);
                            AddLogonAuditTrail(command, false, auditTrailMsg);
                            return result;
                        }
                        auditTrailMsg = AppendComment(auditTrailMsg,
                            string.Format(CultureInfo.CurrentCulture, UserManagementResources.MSG_HISTORY_LOGON_ROLE_1, logonRole.Name));

                        if (!user.IsRoleMember(command.LogonRole))
                        {
                            result.Result = "Error";
                            result.Message = string.Format(CultureInfo.CurrentCulture, UserManagementResources.
                                ERR_USER_NOT_MEMBER_OF_LOGON_ROLE_1, logonRole.Name);

                            auditTrailMsg = AppendComment(auditTrailMsg, result.Message);
                            AddLogonAuditTrail(command, false, auditTrailMsg);
                            return result;
                        }
                    }

                    // FullUserData is returned even when the account turns out to be locked below.
                    result.FullUserData = GetUser(user.Id); // Already checked that it exists.

                    // Checked after the password and the counter reset, so a correct password on a
                    // locked account reports "NotAllowed" with WrongTries already at 0.
                    if (user.LogonPassword.IsLocked)
                    {
                        result.Result = "NotAllowed";
                        result.Message = UserManagementResources.ERR_ACCOUNT_LOCKED;
                        if (command.SilentLdapLogon == false)
                            AddLogonAuditTrail(command, false, auditTrailMsg);
                        return result;
                    }

                    // Password age rules apply only to passwords not checked by LDAP. Both cases
                    // return "OK" with PasswordMustBeChanged set.
                    if (!userDbPolicies.IsLdapLogonEnabledFor(user.LogonPassword))
                    {
                        if (user.LogonPassword.MustBeChanged)
                        {
                            result.Result = "OK";
                            result.Message = UserManagementResources.MSG_PASSWORD_MUST_BE_CHANGED;
                            result.PasswordMustBeChanged = true;

                            auditTrailMsg = AppendComment(auditTrailMsg, result.Message);
                            AddLogonAuditTrail(command, true, auditTrailMsg);
                            return result;
                        }
                        if (user.LogonPassword.IsExpired)
                        {
                            result.Result = "OK";
                            result.Message = UserManagementResources.MSG_PASSWORD_EXPIRED;
                            result.PasswordMustBeChanged = true;

                            // Joins the messages the same way AppendComment does, written out.
                            if (String.IsNullOrEmpty(auditTrailMsg))
                            {
                                auditTrailMsg = result.Message;
                            }
                            else
                            {
                                auditTrailMsg = auditTrailMsg + ", " + result.Message;
                            }
                            AddLogonAuditTrail(command, true, auditTrailMsg);
                            return result;
                        }
                    }
                    // Normal success; the audit record carries any reset or logon-role notes
                    // collected above.
                    result.Result = "OK";

                    AddLogonAuditTrail(command, true, auditTrailMsg);
                    return result;
                }
            }
        }

        private PoliciesSet GetPrivilegedActionSettingsOfOrgUnit(Guid orgUnitId)
        {
            // The caller skips a null result.
            XmlModuleOrgUnitData data = GetOrgUnitModuleData(orgUnitId);
            return data.PrivilegedActionSettings;
        }

        private IEnumerable<PrivilegedAction> GetPrivilegedActionsOfOrgUnit(Guid orgUnitId)
        {
            XmlModuleOrgUnitData data = GetOrgUnitModuleData(orgUnitId);
            return data.PrivilegedActions;
        }

        private void CheckManagePrivilegedActionsCommand(ManagePrivilegedActionsCommand command)
        {
            // All requested org unit ids are validated before anything is read, so one invalid id
            // fails the whole command.
            if (command.WantPrivilegedActions != null)
            {
                CheckValidOrgUnitIds(command.WantPrivilegedActions);
            }

            if (command.WantPrivilegedActionSettings != null)
            {
                CheckValidOrgUnitIds(command.WantPrivilegedActionSettings);
            }
        }

        private void ManagePrivilegedActions_WantPrivilegedActions(
            ManagePrivilegedActionsCommand command,
            ManagePrivilegedActionsResult result)
        {
            if (command.WantPrivilegedActions == null)
            {
                return;
            }

            // An empty list does nothing. Each unit's actions are copied into a new list keyed by
            // org unit id.
            if (command.WantPrivilegedActions.Any())
            {
                foreach (Guid orgUnitId in command.WantPrivilegedActions)
                {
                    List<PrivilegedAction> actionList = new List<PrivilegedAction>(GetPrivilegedActionsOfOrgUnit(orgUnitId));
                    if (actionList != null)
                    {
                        result.PrivilegedActions[orgUnitId] = actionList;
                    }
                }
            }
        }

        private void ManagePrivilegedActions_WantPrivilegedActionSettings(
            ManagePrivilegedActionsCommand command,
            ManagePrivilegedActionsResult result)
        {
            if (command.WantPrivilegedActionSettings == null)
            {
                return;
            }

            if (command.WantPrivilegedActionSettings.Any())
            {
                foreach (Guid orgUnitId in command.WantPrivilegedActionSettings)
                {
                    // Units without settings are left out; found settings are copied.
                    PoliciesSet settings = GetPrivilegedActionSettingsOfOrgUnit(orgUnitId);
                    if (settings != null)
                    {
                        result.PrivilegedActionSettings[orgUnitId] = new PoliciesSet(settings);
                    }
                }
            }
        }

        /// <summary>
        /// Executes user management command: ManagePrivilegedActions.
        /// </summary>
        public ManagePrivilegedActionsResult ManagePrivilegedActions(ManagePrivilegedActionsCommand command)
        {
            // No lock and no execution block are used for this read.
            CheckManagePrivilegedActionsCommand(command);

            ManagePrivilegedActionsResult result = new ManagePrivilegedActionsResult();

            ManagePrivilegedActions_WantPrivilegedActions(command, result);
            ManagePrivilegedActions_WantPrivilegedActionSettings(command, result);

            return result;
        }

        /// <summary>
        /// Executes user management command: ManageUserProfiles.
        /// </summary>
        public ManageUserProfilesResult ManageUserProfiles(ManageUserProfilesCommand command)
        {
            ManageUserProfilesResult result = new ManageUserProfilesResult();

            lock (this)
            {
                using (new CommandExecutionBlock(this, command))
                {
                    // Entries are grouped by profile id, so each profile file is loaded and saved
                    // only once.
                    if (command.RecordsToWrite != null)
                    {
                        Dictionary<UserProfileId, List<UserProfileRecordEntry>> tempList =
                            new Dictionary<UserProfileId, List<UserProfileRecordEntry>>();
                        foreach (UserProfileRecordEntry entry in command.RecordsToWrite)
                        {
                            if (!tempList.ContainsKey(entry.User))
                            {
                                tempList[entry.User] = new List<UserProfileRecordEntry>();
                            }

                            tempList[entry.User].Add(entry);
                        }

                        foreach (KeyValuePair<UserProfileId, List<UserProfileRecordEntry>> pair in tempList)
                        {
                            UserProfileId profileId = pair.Key;
                            List<UserProfileRecordEntry> list = pair.Value;
                            AddProfileEntries(profileId, list);
                        }
                    }
                }
            }

            return result;
        }

        private void AddProfileEntries(UserProfileId profileId, List<UserProfileRecordEntry> list)
        {
            OrgUnitMountInfo ouMountInfo = GetOrgUnitMountInfoForUserProfile(profileId);
            // allowNull is false, so a missing or unreadable profile comes back as a new empty
            // one, and the edits below always have a target.
            UserProfile profile = LoadUserProfile(ouMountInfo, profileId, false);

            if (m_UserProfileRecordEntryComparer == null)
            {
                m_UserProfileRecordEntryComparer = new UserProfileRecordEntry.ComparerByTime();
            }

            // Sorted by time, so later entries for the same record are applied last and win.
            list.Sort(m_UserProfileRecordEntryComparer);

            int count = list.Count;
            bool changed = false;
            for (int i = 0; i < count; ++i)
            {
                UserProfileRecordEntry entry = list[i];
                if (entry.Delete)
                {
                    // Deletion goes by record name; only a delete that removed something counts as
                    // a change.
                    if (profile.Records.DeleteRecord(entry.Record.Name) != null)
                    {
                        changed = true;
                    }
                }
                else
                {
                    // UpdateRecord reports whether the record changed.
                    if (profile.Records.UpdateRecord(entry.Record))
                    {
                        changed = true;
                    }
                }
            }
            // The file is written only when at least one entry had an effect.
            if (changed)
            {
                SaveUserProfile(ouMountInfo, profile);
            }
        }

        private void SaveUserProfile(OrgUnitMountInfo orgUnitMountInfo, UserProfile profile)
        {
            // A null mount info or profile means nothing is written.
            if (orgUnitMountInfo == null)
            {
                return;
            }
            if (profile == null)
            {
                return;
            }

            // Write errors are logged with the owner and swallowed; the command still returns its
            // result.
            try
            {
                CmUserFileAccess.WriteUserProfile(orgUnitMountInfo, profile);
            }
            catch (Exception ex)
            {
                s_Log.Error("SaveUserProfile " + profile.Owner.ToString(), ex);
            }
        }

        private UserProfile LoadUserProfile(OrgUnitMountInfo orgUnitMountInfo, UserProfileId profileId, bool allowNull)
        {
            string fileName = UserManagementFiles.GetProfileLocation(profileId, false);

            UserProfile profile;
            try
            {
                // Read failures are logged and replaced by an empty profile; they are never
                // thrown.
                profile = CmUserFileAccess.ReadUserProfile(orgUnitMountInfo, profileId);
                if (profile == null)
                {
                    // With allowNull, a missing profile is reported as null. Otherwise an empty
                    // profile owned by profileId stands in for it.
                    if (allowNull)
                    {
                        return null;
                    }

                    profile = new UserProfile();
                    profile.Owner = profileId;
                }
                else if (!(profile.Owner.Equals(profileId)))
                {
                    // A file owned by another profile id is discarded, and an empty profile for
                    // profileId is returned.
                    s_Log.Error("LoadUserProfile " + profileId.ToString() + " => wrong owner " + profile.Owner.ToString());
                    profile = new UserProfile();
                    profile.Owner = profileId;
                }
            }
            catch (System.Exception ex)
            {
                s_Log.Error("LoadUserProfile " + profileId.ToString(), ex);
                profile = new UserProfile();
                profile.Owner = profileId;
            }
            return profile;
        }

        /// <summary>
        /// Visibility rules: the common unit sees every group; other units see groups of the common
        /// unit and of their own unit. Example: unit A sees groups of A and of the common unit, not
        /// those of B. A null group is invisible to all but the common unit.
        /// </summary>
        public bool IsAccessGroupVisibleForOrgUnit(Guid orgUnitId, AccessGroup group)
        {
            // Common org unit sees everything:
            if (orgUnitId == OrgUnit.CommonOrgUnit.Id)
            {
                return true;
            }

            if (group == null)
            {
                return false;
            }

            // Access groups of common org unit are visible to everyone:
            if (group.OrgUnit == OrgUnit.CommonOrgUnit.Id)
            {
                return true;
            }

            // Visible to user of own org unit:
            if (group.OrgUnit == orgUnitId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rules as for access groups, applied to the user's org unit.
        /// </summary>
        public bool IsUserVisibleForOrgUnit(Guid orgUnitId, UserData user)
        {
            // Common org unit sees everything:
            if (orgUnitId == OrgUnit.CommonOrgUnit.Id)
            {
                return true;
            }

            if (user == null)
            {
                return false;
            }

            // Users of common org unit are visible to everyone:
            if (user.OrgUnit == OrgUnit.CommonOrgUnit.Id)
            {
                return true;
            }

            // Visible to user of own org unit:
            if (user.OrgUnit == orgUnitId)
            {
                return true;
            }

            return false;
        }


        public PasswordNotificationResult PasswordNotification(PasswordNotificationCommand command)
        {
            // The outcome of a password check arrives in PasswordCorrect. Here only counters, lock
            // state and an audit record are updated.
            lock (this)
            {
                CheckModuleState();

                PasswordNotificationResult result = new PasswordNotificationResult();
                result.SignaturePassword = command.SignaturePassword;

                using (new CommandExecutionBlock(this, command))
                {
                    // The audit slot is the "Logon" category of the user's org unit.
                    UserData user = GetUser(command.UserId);
                    UserDatabasePolicies userDbPolicies = GetActiveUserDatabasePolicies(user.OrgUnit);
                    AdminAuditTrailSlot slot = new AdminAuditTrailSlot("Logon", user.OrgUnit);

                    AdminAuditTrailRecord record = CreateAuditTrailRecordFromCommand(command);
                    record.AffectedObject = user.Name;

                    if (command.SignaturePassword)
                    {
                        // For LDAP-checked passwords the counter is raised or reset but never
                        // locks, whatever the retry limit.
                        if (userDbPolicies.IsLdapLogonEnabledFor(user.SignaturePassword))
                        {
                            if (command.PasswordCorrect)
                            {
                                if (user.SignaturePassword.WrongTries != 0)
                                {
                                    user.SignaturePassword.WrongTries = 0;
                                    MarkOrgUnitDataAsDirty(user.OrgUnit);
                                }
                                record.Operation = "SignaturePasswordVerified";
                            }
                            else
                            {
                                ++user.SignaturePassword.WrongTries;
                                MarkOrgUnitDataAsDirty(user.OrgUnit);
                                record.Operation = "SignaturePasswordVerificationFailed";
                            }

                            record.AdditionalInformation = RetryCounterInfo(user, true, false);
                            AddAuditTrail(slot, record);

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
                                    MarkOrgUnitDataAsDirty(user.OrgUnit);
                                }
                                record.Operation = "LogonPasswordVerified";
                            }
                            else
                            {
                                ++user.LogonPassword.WrongTries;
                                MarkOrgUnitDataAsDirty(user.OrgUnit);
                                record.Operation = "LogonPasswordVerificationFailed";
                            }

                            record.AdditionalInformation = RetryCounterInfo(user, false, false);
                            AddAuditTrail(slot, record);

                            result.NewCounterValue = user.LogonPassword.WrongTries;
                            return result;
                        }
                    }

                    // Locally checked passwords: a wrong one raises the counter and locks when the
                    // limit is positive and reached. Example with limit 3 and WrongTries 2: the
                    // next failure gives 3, locks, and sets HasBeenLocked. A limit of 0 never
                    // locks.
                    int retryLimit = userDbPolicies.WrongPasswordRetryLimit;

                    if (command.SignaturePassword)
                    {
                        if (command.PasswordCorrect)
                        {
                            if (user.SignaturePassword.WrongTries != 0)
                            {
                                user.SignaturePassword.WrongTries = 0;
                                MarkOrgUnitDataAsDirty(user.OrgUnit);
                            }
                            record.Operation = "SignaturePasswordVerified";
                            record.AdditionalInformation = RetryCounterInfo(user, true, false);
                        }
                        else
                        {
                            ++user.SignaturePassword.WrongTries;

                            // lockIt is false for an account that is already locked, so
                            // HasBeenLocked is reported only at the moment of locking.
                            bool lockIt = retryLimit > 0
                                && user.SignaturePassword.WrongTries >= retryLimit
                                && !user.SignaturePassword.IsLocked;
                            if (lockIt)
                            {
                                user.SignaturePassword.IsLocked = true;
                                result.HasBeenLocked = true;
                            }

                            MarkOrgUnitDataAsDirty(user.OrgUnit);
                            record.Operation = "SignaturePasswordVerificationFailed";
                            record.AdditionalInformation = RetryCounterInfo(user, true, lockIt);
                        }

                        AddAuditTrail(slot, record);
                        result.NewCounterValue = user.SignaturePassword.WrongTries;
                        return result;
                    }
                    else
                    {
                        if (command.PasswordCorrect)
                        {
                            if (user.LogonPassword.WrongTries != 0)
                            {
                                user.LogonPassword.WrongTries = 0;
                                MarkOrgUnitDataAsDirty(user.OrgUnit);
                            }
                            record.Operation = "LogonPasswordVerified";
                            record.AdditionalInformation = RetryCounterInfo(user, false, false);
                        }
                        else
                        {
                            ++user.LogonPassword.WrongTries;

                            // Same rule for the logon password.
                            bool lockIt = retryLimit > 0
                                && user.LogonPassword.WrongTries >= retryLimit
                                && !user.LogonPassword.IsLocked;
                            if (lockIt)
                            {
                                user.LogonPassword.IsLocked = true;
                                result.HasBeenLocked = true;
                            }

                            MarkOrgUnitDataAsDirty(user.OrgUnit);
                            record.Operation = "LogonPasswordVerificationFailed";
                            record.AdditionalInformation = RetryCounterInfo(user, false, lockIt);
                        }

                        AddAuditTrail(slot, record);
                        result.NewCounterValue = user.LogonPassword.WrongTries;
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses one of four message templates by password kind and by whether the password has
        /// just been locked, filled in with that password's WrongTries.
        /// </summary>
        internal static string RetryCounterInfo(UserData user, bool signature, bool locked)
        {
            if (locked)
            {
                if (signature)
                {
                    return string.Format(CultureInfo.CurrentCulture,
                        UserManagementResources.MSG_HISTORY_SIGNATURE_RETRY_COUNTER_LOCKED_INFO, user.SignaturePassword.WrongTries);
                }
                else
                {
                    return string.Format(CultureInfo.CurrentCulture,
                        UserManagementResources.MSG_HISTORY_LOGON_RETRY_COUNTER_LOCKED_INFO, user.LogonPassword.WrongTries);
                }
            }
            else
            {
                if (signature)
                {
                    return string.Format(CultureInfo.CurrentCulture,
                        UserManagementResources.MSG_HISTORY_SIGNATURE_RETRY_COUNTER_INFO, user.SignaturePassword.WrongTries);
                }
                else
                {
                    return string.Format(CultureInfo.CurrentCulture,
                        UserManagementResources.MSG_HISTORY_LOGON_RETRY_COUNTER_INFO, user.LogonPassword.WrongTries);
                }
            }
        }
        /// <summary>
        /// Executes user management command: VerifyLDAP.
        /// </summary>
        public VerifyLDAPResult VerifyLDAP(VerifyLDAPCommand command)
        {
            lock (this)
            {
                CheckModuleState();

                using (new CommandExecutionBlock(this, command))
                {
                    // LDAPUtil checks user name and password against command.Domains; only the
                    // true or false outcome is returned.
                    bool authenticated = LDAPUtil.VerifyLDAPPasswordForAllDomains(
                                            command.Domains, command.UserName, command.Password);

                    VerifyLDAPResult result = new VerifyLDAPResult(authenticated);

                    return result;
                }
            }
        }
    }
}
