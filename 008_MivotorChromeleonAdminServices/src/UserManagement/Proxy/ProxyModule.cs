using System;
using System.ServiceModel;
using System.Threading;

using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks;
using Mivotor.Common.LogicUtil.Environment;
using Mivotor.Common.Utilities;
using Brimerel.Chromeleon;
using DateTimeOffset = System.DateTimeOffset;
using Guid = System.Guid;
using System.Collections.Generic;

using log4net;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
   /// <summary>
   /// Proxy for the user management plug-in in Chromeleon 6.8 and later.
   /// As part of the user management implementation it is used if Chromeleon Administration
   /// is running in server mode.
   /// </summary>
   internal class ProxyModule : ICmUserModule
   {
      /// <summary>
      /// Default constructor creating remote connection to central .svc service 
      /// of host name in the $UserManagementCentralServerLocation$ property in %PROPERTYFILE%
      /// </summary>
      public ProxyModule()
         : this(null, true)
      { }

      /// <summary>
      /// Constructor with explicit host name.
      /// </summary>
      /// <param name="remoteComputerName">Name of the computer the central .svc service
      /// is running.</param>
      public ProxyModule(string remoteComputerName)
         : this(new CmUserRemoteModule(remoteComputerName), true)
      { }

      /// <summary>
      /// Constructor with explicit host name.
      /// </summary>
      /// <param name="centralModule">Instance of local module or connection.</param>
      /// <param name="withBackgroundOperations">enable or disable the background operations (default is true).</param>
      public ProxyModule(ICmUserModule centralModule, bool withBackgroundOperations)
      {
         // Stored inverted so that a zero-initialised field means background operations are
         // enabled; CheckInitialNfpModeAllowed reads it, so it must be set before that call.
         m_NoBackgroundOperations = !withBackgroundOperations;

         // A null module falls back to the default remote connection, whose host comes from the
         // configured central server location.
         if (centralModule == null)
         {
            centralModule = new CmUserRemoteModule();
         }

         m_Connection = centralModule;

         // Runs before m_Connection.StartUp, so the proxy may start in NFP mode from cached file
         // data alone, without contacting the central server. Touching NfpModule here creates and
         // starts the NFP module as a side effect, unless background operations are disabled.
         m_NfpMode = CheckInitialNfpModeAllowed();
         Log.Debug("Initial NFP mode: " + (m_NfpMode ? "on" : "off"));

         // Called after m_Connection is assigned and the initial mode is chosen, so any background
         // work the connection starts sees a fully set up proxy.
         m_Connection.StartUp();
      }

      /// <summary>
      /// Check if we can connect to remote server and if NfpMode is possible at startup
      /// </summary>
      /// <returns>are we in start mode?</returns>
      private bool CheckInitialNfpModeAllowed()
      {
         // Without background operations nothing would ever switch NFP mode off again on its own,
         // so the proxy never starts in NFP mode in that setup.
         if (m_NoBackgroundOperations)
            return false;

         // Check if all preloaded cached info is available which is needed in NFP mode
         if (!NfpModule.HasEnoughDataForInitialNfpMode())
            return false;

         // at least we should still have some data in FileAccess module (ReadOnly at least)
         return true;
      }

      #region Public API

      /// <summary>
      /// Log output for debugging
      /// </summary>
      public static ILog Log
      {
         get { return s_Log; }
         set { s_Log = value; }
      }

      /// <summary>
      /// Central remote module to which all actions are forwarded
      /// </summary>
      public ICmUserModule Connection
      {
         get { return m_Connection; }
         set { m_Connection = value; }
      }

      /// <summary>
      /// Flag indicating if nfp-mode is active
      /// </summary>
      public bool IsInNfpMode
      {
         get { return m_NfpMode; }
         set { m_NfpMode = value; }
      }

      #endregion

      #region Properties

      /// <summary>
      /// Network file based access module used if server is away or in NFP mode
      /// </summary>
      internal ProxyNfpModule NfpModule
      {
         get
         {
            // Created lazily on first access. This is not thread-safe by itself; callers mostly
            // reach it inside lock (this), and the constructor reaches it through
            // CheckInitialNfpModeAllowed.
            if (m_NfpModule == null)
            {
               m_NfpModule = new ProxyNfpModule(this);
               // The remote name must be set before StartUp so the NFP module starts against the
               // right central server. It is an empty string when the connection is not a
               // CmUserRemoteModule, for example a local module used in tests.
               m_NfpModule.CheckAndSetRemoteComputerName(RemoteComputerName);
               m_NfpModule.StartUp();
            }
            return m_NfpModule;
         }
      }

      /// <summary>
      /// Check if commands should want to be passed immediately to nfp module
      /// because no network connection could among others be established.
      /// </summary>
      private bool ImmediatelyPassCommandsToNfpModule { get { return m_NfpMode; } }

      /// <summary>
      /// Returns the remote module name
      /// </summary>
      private string RemoteComputerName
      {
         get
         {
            var castModule = m_Connection as CmUserRemoteModule;
            if (castModule != null)
               return castModule.RemoteComputerName;

            // An empty string marks a connection that is not remote.
            return string.Empty;
         }
      }

      public bool AreOrgUnitsSupportedByCentralServer
      {
         get
         {
            // Reads the field rather than the NfpModule property, so querying a feature never
            // creates the NFP module. Before the module exists every feature reports as
            // unsupported.
            if (m_NfpModule == null)
               return false;
            return m_NfpModule.CentralServerSupportsFeature("OrgUnits");
         }
      }

      public bool AreOrgUnitPoliciesSupportedByCentralServer
      {
         get
         {
            if (m_NfpModule == null)
               return false;
            return m_NfpModule.CentralServerSupportsFeature("OrgUnit Policies");
         }
      }

      public bool AreUserProfilesSupportedByCentralServer
      {
         get
         {
            if (m_NfpModule == null)
               return false;
            return m_NfpModule.CentralServerSupportsFeature("User Profiles");
         }
      }

      public bool IsProtobufInterfaceSupportedByCentralServer
      {
         get
         {
            if (m_NfpModule == null)
               return false;
            return m_NfpModule.CentralServerSupportsFeature("ProtoBuf");
         }
      }

      public bool AreForbiddenUserNamesSupportedByCentralServer
      {
         get
         {
            if (m_NfpModule == null)
               return false;
            return m_NfpModule.CentralServerSupportsFeature("ForbiddenUserNames");
         }
      }

      public bool AreUserAdminRightsSupportedByCentralServer
      {
         get
         {
            if (m_NfpModule == null)
               return false;
            return m_NfpModule.CentralServerSupportsFeature("UserAdminRights");
         }
      }

      /// <summary>
      /// Local module handling Admin Audit Trail records
      /// </summary>
      internal ProxyModuleAdminAuditTrailManager AdminAuditTrailManager
      {
         get
         {
            if (m_AdminAuditTrailManager == null)
            {
               m_AdminAuditTrailManager = new ProxyModuleAdminAuditTrailManager(this);
            }
            return m_AdminAuditTrailManager;
         }
      }

      #endregion

      #region Background Operations

      /// <summary>
      /// Start background operations.
      /// </summary>
      private void StartBackgroundOperations()
      {
         // Returning early when a thread already exists makes repeated StartUp calls idempotent,
         // so tasks are never registered twice.
         if (m_NoBackgroundOperations)
            return;
         if (m_BackgroundThread != null)
            return;

         // Every task gets this proxy and runs on one shared thread. NfpModeOff touches only the
         // audit trail and notification tasks, which is why their references are kept in fields.
         m_BackgroundThread = new UserManagementBackgroundThread("ProxyModuleThread");
         m_BackgroundThread.Log = Log;

         m_SendProfileRecordsTask = new SendProfileRecordsTask(this);
         m_BackgroundThread.AddTask(m_SendProfileRecordsTask);

         m_SyncProfilesTask = new SyncProfilesTask(this);
         m_BackgroundThread.AddTask(m_SyncProfilesTask);

         m_SyncUserDataTask = new SyncUserDataTask(this);
         m_BackgroundThread.AddTask(m_SyncUserDataTask);

         m_SaveDataTask = new SaveUserManagementDataBackgroundTask(this);
         m_BackgroundThread.AddTask(m_SaveDataTask);

         m_AuditTrailUploadTask = new AuditTrailUploadTask(this);
         m_BackgroundThread.AddTask(m_AuditTrailUploadTask);

         m_NotificationUploadTask = new NotificationUploadTask(this);
         m_BackgroundThread.AddTask(m_NotificationUploadTask);

         m_NfpModeOffTask = new NfpModeOffTask(this);
         m_BackgroundThread.AddTask(m_NfpModeOffTask);

         m_BackgroundThread.StartUp();
      }

      /// <summary>
      /// Stop background operations.
      /// </summary>
      private void StopBackgroundOperations()
      {
         if (m_BackgroundThread == null)
            return;
         // ShutDown is called before the field is cleared, so a later StartUp builds a fresh
         // thread and a fresh set of tasks.
         m_BackgroundThread.ShutDown();
         m_BackgroundThread = null;
      }

      #endregion

      #region Implementation

      /// <summary>
      /// Check if these errors code mean to enter NFP mode 
      /// and try remote command on next operation.
      /// </summary>
      /// <param name="errorCode">errorCode for remote command</param>
      /// <returns></returns>
      private bool AllowNpfModeForThisError(int errorCode)
      {
         // Only error code 1 allows NFP mode, all other error codes are reported.
         if (errorCode == 1)
            return true;

         return false;
      }

      /// <summary>
      /// Store the error that caused NFP mode, if none has been stored yet.
      /// </summary>
      /// <param name="ex">Error that occurred</param>
      internal void UpdateNfpError(Exception ex)
      {
         lock (this)
         {
            // Does nothing unless NFP mode is already on, and keeps only the first error, so later
            // failures from other threads do not overwrite the original cause.
            if (!m_NfpMode)
            {
               // More than one thread could detect that central is away.
               // We however store only the first occurence.
               return;
            }

            if (m_NfpError == null)
            {
               m_NfpError = ex;
            }
         }
      }

      /// <summary>
      /// Check if an existing <paramref name="error"/> could be a reason to ignore the central server
      /// connection and to enter NFP mode.
      /// Everything that is not caused by a network problem should not allow NFP mode.
      /// </summary>
      /// <param name="error">Error is anything that happend</param>
      /// <returns>false if this error shall force this proxy to report the error (default).</returns>
      private bool AllowNpfModeForThisError(Exception error)
      {
         // A contract mismatch is not a network outage. Falling back would hide the mismatch, so
         // the exception is rethrown instead.
         if (error is ActionNotSupportedException)
         {
            // there seems to be a problem with the interface contract or interface implementation support
            return false;
         }

         var adminError = error as FaultException<CmUserServiceFault>;
         if (adminError != null)
         {
            // check for central service exceptions sent back via fault
            var errorDetail = adminError.Detail;
            // A fault with no detail is treated like a network failure and allows NFP mode.
            return errorDetail == null || AllowNpfModeForThisError(errorDetail.ErrorCode);
         }

         var umError = error as UserManagementException;
         if (umError != null)
         {
            // check for CmUserManagement exceptions sent back via fault
            return umError == null || AllowNpfModeForThisError(umError.ErrorCode);
         }

         // Any other exception, such as a timeout or a communication exception, is assumed to come
         // from the network and allows NFP mode.
         return true;
      }

      /// <summary>
      /// Switch into NFP mode and record the error that forced this switch.
      /// </summary>
      /// <param name="error">Error that triggered NFP mode.</param>
      private void NfpModeOn(Exception error)
      {
         // Errors that do not allow NFP mode are rethrown with throw error, which resets the stack
         // trace. Callers then see the server's failure and not a fallback result. Unlike
         // UpdateNfpError, this always overwrites m_NfpError with the latest error.
         if (!AllowNpfModeForThisError(error))
            throw error;

         Log.Info("NFP mode activated.\n" + error.Message);

         m_NfpMode = true;
         m_NfpError = error;
      }

      /// <summary>
      /// Switch out of NFP mode.
      /// </summary>
      private void NfpModeOff()
      {
         // Does nothing when already online, so the success path of every command can call it
         // cheaply. The upload tasks are only told about a real transition.
         if (m_NfpMode)
         {
            // switch off nfp mode.
            if (m_NfpError == null)
            {
               Log.Info("Network connection established.");
            }
            else
            {
               Log.Info("NFP mode deactivated.");
            }

            m_NfpMode = false;
            m_NfpError = null;

            // Tasks are null when background operations never started, for example when they are
            // disabled or before StartUp.
            if (m_AuditTrailUploadTask != null)
            {
               m_AuditTrailUploadTask.OnNfpModeSwitchedOff();
            }

            if (m_NotificationUploadTask != null)
            {
               m_NotificationUploadTask.OnNfpModeSwitchedOff();
            }
         }
      }

      /// <summary>
      /// Add server information to the result of any command that has command.WantServerInfo flag set. 
      /// We always support all implemented features.
      /// </summary>
      /// <param name="command"></param>
      /// <param name="result"></param>
      /// <returns>modified result</returns>
      private GetCmUserDataResult AddServerInfo(GetCmUserDataCommand command, GetCmUserDataResult result)
      {
         // The proxy wraps the server's own info as InnerServerInfo, so a client can see the
         // chain: proxy first, then the central server or the NFP data. In the proxy layer, every
         // known feature is reported as supported.
         if (!command.WantServerInfo)
            return result;

         var serverInfo = new UserServerInfo();
         serverInfo.ComputerName = UriHelper.LocalHostName;
         serverInfo.OperatingSystem = OSInfo.VersionString;
         serverInfo.ConfigurationType = "Proxy";
         serverInfo.ModuleVersion = ProductInfo.VersionString;
         serverInfo.SetSupportedFeatures(UserServerInfo.GetAllKnownFeatureIds());
         serverInfo.InnerServerInfo = result.ServerInfo;
         result.ServerInfo = serverInfo;

         return result;
      }

      /// <summary>
      /// Save any modifications.
      /// </summary>
      /// <returns> zero on success. Positive count of remaining modifications otherwise.</returns>
      public int DoSaveDirtyData()
      {
         // Saving always goes through the NFP module's local data, whether or not the proxy is
         // online.
         var retVal = NfpModule.DoSaveDirtyData();
         return retVal;
      }

      /// <summary>
      /// Get UserProfileId s for which to send profile records. 
      /// </summary>
      /// <returns></returns>
      internal IEnumerable<UserProfileId> GetActiveProfileRequests()
      {
         lock (this)
         {
            // Uses the field, not the property, so it assumes the NFP module already exists. It is
            // only safe after construction or StartUp has created it.
            return m_NfpModule.Data.GetActiveProfileRequests();
         }
      }
      /// <summary>
      /// Prepare executing command before acquiring the lock
      /// </summary>
      private void PrepareCommandExecution_BeforeLock(CmUserCommandBase command)
      {
         // Runs outside the lock, so logging and route handling never hold up other commands.
         Log.Debug("Proxy received command:" +
            (string.IsNullOrEmpty(command.RouteString) ? string.Empty : " via route: [" + command.RouteString + "]") + "\n" + command);

         // notify current location
         try
         {
            // A failure to add the local host to the route is logged as a configuration problem
            // and then rethrown, so the command is never forwarded without this hop.
            command.AddLocalHostToRoute();
         }
         catch (Exception err)
         {
            Log.Error("Configuration problem detected.", err);

            throw;
         }
      }

      /// <summary>
      /// Prepare executing command while having access to locked object
      /// </summary>
      private void PrepareCommandExecution_AfterLock(CmUserCommandBase command)
      {
      }

      /// <summary>
      /// Try switching to online mode if in NFP mode. This is done asynchronously by the background thread, but could
      /// be triggered manually by Administration menu item to avoid delays.
      /// </summary>
      internal void SwitchNfpModeOff()
      {
         // Takes the same lock as the commands, so the mode cannot flip while a command is
         // choosing between online and NFP paths.
         lock (this)
         {
            NfpModeOff();
         }
      }

      #endregion

      #region ICmUserModule

      /// <summary>
      /// Start up module.
      /// </summary>
      public void StartUp()
      {
         Log.Info("Start up proxy module.");

         // Usually the module was already started by its creation in the property, so this is a
         // second StartUp call on it.
         NfpModule.StartUp();

         StartBackgroundOperations();
      }

      /// <summary>
      /// Shut down module.
      /// </summary>
      public void ShutDown()
      {
         Log.Info("Shut down proxy module.");

         // The background tasks are stopped first so they cannot use the connection or the NFP
         // module while those are shutting down. Dirty data is saved last, once no task can change
         // it anymore.
         StopBackgroundOperations();
         m_Connection.ShutDown();
         NfpModule.ShutDown();
         DoSaveDirtyData();
      }

      /// <summary>
      /// Update local maps only.
      /// </summary>
      /// <param name="orgUnitId">Id of the organizational unit</param>
      /// <param name="fullOrgUnitData">Data of the organizational unit</param>
      public void CacheData(Guid orgUnitId, CmUserOrgUnitData fullOrgUnitData)
      {
         lock (this)
         {
            NfpModule.CacheData(orgUnitId, fullOrgUnitData);
         }
      }

      /// <summary>
      /// Check the logon information of the user.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns>logon result</returns>
      public LogonResult Logon(LogonCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            // This pattern repeats in every forwarding command. While in NFP mode the server is
            // not retried here; only a background task or SwitchNfpModeOff brings the proxy back
            // online. When online, a success switches NFP mode off and refreshes the local cache,
            // and a failure that allows NFP mode switches over and answers the same command from
            // local data.
            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.Logon(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.Logon(command);
                  // NFP mode is switched off before caching, so the cache is only refreshed after
                  // a confirmed server answer.
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  // If the error does not allow NFP mode, NfpModeOn rethrows it and the fallback
                  // below is never reached.
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.Logon(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Send email notification for status messages.
      /// </summary>
      /// <param name="command">Command for notification</param>
      /// <returns>Operation result</returns>
      public EmailNotificationResult EmailNotification(EmailNotificationCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            // Email notifications always go through the NFP module, even when the central server
            // is reachable.
            return NfpModule.EmailNotification(command, m_NfpError);
         }
      }

      /// <summary>
      /// Get information on a user.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public GetCmUserDataResult GetCmUserData(GetCmUserDataCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               // Server info is added on both paths, so clients always see the proxy as the outer
               // layer.
               return AddServerInfo(command, NfpModule.GetCmUserData(command, m_NfpError));
            }
            else
            {
               try
               {
                  var result = m_Connection.GetCmUserData(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return AddServerInfo(command, result);
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return AddServerInfo(command, NfpModule.GetCmUserData(command, err));
               }
            }
         }
      }

      /// <summary>
      /// Create new database entries.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public CreateUserResult CreateUser(CreateUserCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.CreateUser(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.CreateUser(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.CreateUser(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Delete database entries.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public DeleteUserResult DeleteUser(DeleteUserCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.DeleteUser(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.DeleteUser(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.DeleteUser(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Change database entries.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public ChangeUserResult ChangeUser(ChangeUserCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.ChangeUser(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.ChangeUser(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.ChangeUser(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Change database entries.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public BulkChangeUserResult BulkChangeUser(BulkChangeUserCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.BulkChangeUser(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.BulkChangeUser(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.BulkChangeUser(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Change or retrieve database entries.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public ManageAccessGroupsResult ManageAccessGroups(ManageAccessGroupsCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.ManageAccessGroups(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.ManageAccessGroups(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.ManageAccessGroups(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Change or retrieve database entries.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public ManageRolesResult ManageRoles(ManageRolesCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.ManageRoles(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.ManageRoles(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.ManageRoles(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Create new database entries.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public CreateAccessGroupResult CreateAccessGroup(CreateAccessGroupCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.CreateAccessGroup(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.CreateAccessGroup(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.CreateAccessGroup(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Create new database entries.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public CreateRoleResult CreateRole(CreateRoleCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.CreateRole(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.CreateRole(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.CreateRole(command, err);
               }
            }
         }
      }

      public ManageOrgUnitsResult ManageOrgUnits(ManageOrgUnitsCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.ManageOrgUnits(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.ManageOrgUnits(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.ManageOrgUnits(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Change or retrieve database entries.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public ChangePoliciesResult ChangePolicies(ChangePoliciesCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.ChangePolicies(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.ChangePolicies(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.ChangePolicies(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Add user audit history items.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public AddHistoryResult AddHistory(AddHistoryCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock(this)
         {
            PrepareCommandExecution_AfterLock(command);

            if(ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.AddHistory(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.AddHistory(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch(Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.AddHistory(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Verify that an LDAP server is working.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public VerifyLDAPResult VerifyLDAP(VerifyLDAPCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock(this)
         {
            PrepareCommandExecution_AfterLock(command);

            if(ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.VerifyLDAP(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.VerifyLDAP(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch(Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.VerifyLDAP(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Answer getting when user's password is about to expire.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public PasswordNotificationResult PasswordNotification(PasswordNotificationCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock(this)
         {
            PrepareCommandExecution_AfterLock(command);

            if(ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.PasswordNotification(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.PasswordNotification(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch(Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.PasswordNotification(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Get the global policies.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public GetGlobalPoliciesResult GetGlobalPolicies(GetGlobalPoliciesCommand command)
      {
         s_Log.Debug("enter GetGlobalPolicies");

         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.GetGlobalPolicies(command, m_NfpError);
            }
            else
            {
               try
               {
                  s_Log.Debug("before calling GetGlobalPolicies");
                  var result = m_Connection.GetGlobalPolicies(command);
                  NfpModeOff();

                  //probably in sync with the server again
                  NfpModule.CacheData(command, result);
                  s_Log.Debug("exit GetGlobalPolicies");
                  return result;
               }
               catch (Exception err)
               {
                  s_Log.Error("GetGlobalPolicies", err);
                  NfpModeOn(err);

                  //try again in nfp mode
                  return NfpModule.GetGlobalPolicies(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Set the global policies.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public SetGlobalPoliciesResult SetGlobalPolicies(SetGlobalPoliciesCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.SetGlobalPolicies(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.SetGlobalPolicies(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.SetGlobalPolicies(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Get user profile records for a user id.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public GetUserProfilesResult GetUserProfiles(GetUserProfilesCommand command)
      {
         s_Log.Debug("enter GetUserProfiles");

         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.GetUserProfiles(command, m_NfpError);
            }
            else
            {
               try
               {
                  s_Log.Debug("before calling GetUserProfiles");
                  var result = m_Connection.GetUserProfiles(command);
                  NfpModeOff();

                  //probably in sync with the server again
                  NfpModule.CacheData(command, result);
                  s_Log.Debug("exit GetUserProfiles");
                  return result;
               }
               catch (Exception err)
               {
                  s_Log.Error("GetUserProfiles", err);
                  NfpModeOn(err);

                  //try again in nfp mode
                  return NfpModule.GetUserProfiles(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Create and delete user profile records.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public ManageUserProfilesResult ManageUserProfiles(ManageUserProfilesCommand command)
      {
         // Fill upload cache to transmit to server as soon as possible ...
         if(command.RecordsToWrite != null)
         {
            // Profile records are only queued locally here and the result is returned at once.
            // SendProfileRecordsTask uploads them later, so no server error can reach the caller.
            // This method takes neither the lock nor PrepareCommandExecution.
            NfpModule.ProfileUploadCache.AddRecords(command.RecordsToWrite);
         }

         return new ManageUserProfilesResult();
      }

      /// <summary>
      /// Manage tags.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public ManageTagsResult ManageTags(ManageTagsCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.ManageTags(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.ManageTags(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);
                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);
                  return NfpModule.ManageTags(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Create new database entries.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public ManagePrivilegedActionsResult ManagePrivilegedActions(ManagePrivilegedActionsCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.ManagePrivilegedActions(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.ManagePrivilegedActions(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.ManagePrivilegedActions(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Add audit trail records.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public AddAdminAuditTrailResult AddAdminAuditTrail(AddAdminAuditTrailCommand command)
      {
         // Audit trail records always go through the NFP module's upload cache, which
         // AuditTrailUploadTask empties. No route handling or lock happens here.
         return NfpModule.AddAdminAuditTrail(command);
      }

      /// <summary>
      /// Get audit trail records.
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public GetAdminAuditTrailResult GetAdminAuditTrail(GetAdminAuditTrailCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            // Requests for the local trail never touch the server and never change the mode.
            if (command.LocalAdminTrail)
            {
               return AdminAuditTrailManager.GetAdminAuditTrail(command);
            }

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.GetAdminAuditTrail(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.GetAdminAuditTrail(command);
                  // Audit trail results are not written to the NFP cache, unlike the other
                  // commands.
                  NfpModeOff();

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);
                  return NfpModule.GetAdminAuditTrail(command, err);
               }
            }
         }
      }

      /// <summary>
      /// Execute specific commands able to control and check the state of the server.
      /// </summary>
      public ServiceControlResult ServiceControl(ServiceControlCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            // Commands aimed at the proxy run locally. All others are forwarded, and their failure
            // is reported in the result, not by an exception, after switching to NFP mode.
            if (command.HasTarget("proxy"))
            {
               return DoExecuteServiceControl(command);
            }
            else
            {
               try
               {
                  ServiceControlResult nfpResult = m_Connection.ServiceControl(command);
                  NfpModeOff();
                  return nfpResult;
               }
               catch (Exception err)
               {
                  // A connection failure here enables NFP mode even for a diagnostic command.
                  // Errors that do not allow NFP mode are still rethrown by NfpModeOn.
                  NfpModeOn(err);

                  var result = new ServiceControlResult();
                  result.Log("Network failed, NFP mode enabled.");
                  result.Log(err);
                  return result;
               }
            }
         }
      }

      /// <summary>
      /// Get the list of forbidden user names
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns> operation result </returns>
      public GetForbiddenUserNamesResult GetForbiddenUserNames(GetForbiddenUserNamesCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.GetForbiddenUserNames(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.GetForbiddenUserNames(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.GetForbiddenUserNames(command, err);
               }

            }
         }
      }

      /// <summary>
      /// Reset a users password when the user is locked because the old password was forgotten
      /// </summary>
      /// <param name="command">Command information</param>
      /// <returns>operation result </returns>
      public ResetUserPasswordResult ResetUserPassword(ResetUserPasswordCommand command)
      {
         PrepareCommandExecution_BeforeLock(command);

         lock (this)
         {
            PrepareCommandExecution_AfterLock(command);

            if (ImmediatelyPassCommandsToNfpModule)
            {
               return NfpModule.ResetUserPassword(command, m_NfpError);
            }
            else
            {
               try
               {
                  var result = m_Connection.ResetUserPassword(command);
                  NfpModeOff();

                  // probably in sync with the server again
                  NfpModule.CacheData(command, result);

                  return result;
               }
               catch (Exception err)
               {
                  NfpModeOn(err);

                  // try again in nfp mode
                  return NfpModule.ResetUserPassword(command, err);
               }
            }
         }
      }

      private ServiceControlResult DoExecuteServiceControl(ServiceControlCommand command)
      {
         ServiceControlResult result = new ServiceControlResult();

         // Sub-commands run in the order given; unknown names are ignored silently. For example,
         // "nfp-off" followed by "state" reports the mode after it was switched off.
         foreach (string cmd in command.Commands)
         {
            switch (cmd)
            {
               case "state":
                  ServiceControl_State(command, result);
                  break;

               case "dump-audit-trail":
                  ServiceControl_DumpAuditTrail(command, result);
                  break;

               case "nfp-on":
                  if (m_NfpMode)
                  {
                     result.Log("Nfp-Mode already enabled.");
                  }
                  else
                  {
                     result.Log("Enabling Nfp-Mode...");
                     // A synthetic exception is used so the state output shows that NFP mode was
                     // forced manually. Because it is a plain Exception, AllowNpfModeForThisError
                     // always accepts it.
                     NfpModeOn(new Exception("Nfp mode enabled by ServiceControlCommand."));
                     result.Log("Nfp-Mode enabled.");
                  }
                  break;

               case "nfp-off":
                  if (!m_NfpMode)
                  {
                     result.Log("Nfp-Mode not enabled.");
                  }
                  else
                  {
                     result.Log("Disabling Nfp-Mode...");
                     NfpModeOff();
                     result.Log("Nfp-Mode disabled.");
                  }
                  break;

               default:
                  break;
            }
         }
         return result;
      }

      private void ServiceControl_DumpAuditTrail(ServiceControlCommand command, ServiceControlResult result)
      {
         // This only reads the pending upload caches and sends nothing.
         result.Log("Audit Trail Items: ", NfpModule.AuditUploadCache.RecordsToTransfer.Count);
         foreach (AddAdminAuditTrailItem item in NfpModule.AuditUploadCache.RecordsToTransfer)
         {
            result.Log("---- AddAdminAuditTrailItem: ", item.RecordCount, " records ----");
            result.Log("    Slot", item.Slot);
            if (item.AdditionalSlot != null)
            {
                result.Log("    Additional Slot", item.AdditionalSlot);
            }

            foreach (AdminAuditTrailRecord record in item.Records)
            {
               string msg = record.TimeStamp.ToString() + ", User = ";
               if (string.IsNullOrEmpty(record.UserName))
               {
                  msg += record.UserId.ToString();
               }
               else
               {
                  msg += record.UserName;
               }

               msg += " (" + (record.Application ?? string.Empty) + " V" + (record.ApplicationVersion ?? string.Empty) + " @ " + (record.ClientHostName ?? string.Empty) + ")";

               result.Log(msg);

               foreach (AdminAuditTrailCustomField field in record.CustomFields)
               {
                  result.Log("    " + field.Name, field.Value);
               }
            }
         }

         result.Log("\nHistory of ", NfpModule.AuditUploadCache.EntriesToTransfer.Count, " OrgUnits");
         foreach (KeyValuePair<System.Guid, List<HistoryEntry>> kvp in NfpModule.AuditUploadCache.EntriesToTransfer)
         {
            Guid orgUnitId = kvp.Key;
            List<HistoryEntry> history = kvp.Value;

            result.Log("---- List<HistoryEntry>: ", history.Count, " entries ----");
            result.Log("    OrgUnit", orgUnitId);

            foreach (HistoryEntry entry in history)
            {
               string logLine = entry.ToString();
               result.Log(logLine);
            }
         }
      }

      private void ServiceControl_State(ServiceControlCommand command, ServiceControlResult result)
      {
         result.Log("Nfp-Mode", m_NfpMode);
         if (m_NfpError != null)
         {
            result.Log("Nfp-Error:");
            result.Log(m_NfpError);
         }

         NfpModule.ServiceControl_State(command, result);
      }

      #endregion

      #region Fields

      /// <summary>
      /// Flag indicating if nfp-mode is active
      /// </summary>
      private bool m_NfpMode;

      /// <summary>
      /// Error that caused the nfp-mode
      /// </summary>
      private Exception m_NfpError;

      /// <summary>
      /// Central remote module to which all actions are forwarded
      /// </summary>
      private ICmUserModule m_Connection;

      /// <summary>
      /// Network file based access module
      /// </summary>
      private ProxyNfpModule m_NfpModule;

      /// <summary>
      /// Flag disabling the background operations
      /// </summary>
      private readonly bool m_NoBackgroundOperations;

      /// <summary>
      /// Thread running the background tasks
      /// </summary>
      private UserManagementBackgroundThread m_BackgroundThread;

      private SendProfileRecordsTask m_SendProfileRecordsTask;

      private SyncProfilesTask m_SyncProfilesTask;

      private SyncUserDataTask m_SyncUserDataTask;

      private SaveUserManagementDataBackgroundTask m_SaveDataTask;

      private AuditTrailUploadTask m_AuditTrailUploadTask;

      private NotificationUploadTask m_NotificationUploadTask;

      /// <summary>
      /// Local module handling Admin Audit Trail records
      /// </summary>
      private ProxyModuleAdminAuditTrailManager m_AdminAuditTrailManager;

      private NfpModeOffTask m_NfpModeOffTask;

      #endregion

      /// <summary>
      /// Static, so the logger set through the Log property is shared by all proxy instances.
      /// </summary>
      private static ILog s_Log = LogManager.GetLogger(typeof(Proxy.ProxyModule));
   }
}
