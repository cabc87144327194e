/*
 * Runs as a periodic background task that uploads audit trail entries, cached while the proxy was
 * in NFP mode, to the central server once a connection is available. ExecuteTask runs an upload
 * pass only after the suspension deadline has passed, then suspends again for 15 seconds. The
 * constructor starts with a 45-second suspension, and OnNfpModeSwitchedOff clears it so the next
 * call uploads at once. Each pass drops cached entries of org units that are no longer in the NFP
 * data. It then alternates history and admin audit trail commands, removing each command's entries
 * from the cache after it is sent.
 */
using System;
using System.Linq;
using System.ServiceModel;

using Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks;

using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Performance;
using Mivotor.Chromeleon.Common.UserManagement.Service;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy {
   internal class AuditTrailUploadTask : IUserManagementBackgroundTask {

      /// <summary>
      /// The seconds to wait after each upload pass, the seconds of the initial suspension after
      /// construction, and the most commands sent per pass, counting history and admin commands
      /// together.
      /// </summary>
      private const int AUDIT_UPLOAD_INTERVAL = 15;
      private const int STARTUP_MODE_DURATION = 45;
      private const int MAX_UPLOAD_NUMBER = 10;

      private readonly ProxyModule m_ProxyModule;
      /// <summary>
      /// Local time before which ExecuteTask does nothing; null means the task is not suspended.
      /// </summary>
      private DateTime? m_TaskSupendedUntil;
      /// <summary>
      /// Whether the one-time org unit refresh in UploadAuditTrail has been done. It is set even
      /// when that refresh logged an error, so the refresh is tried once per instance.
      /// </summary>
      private bool m_OrgUnitsSynchronized;

      public AuditTrailUploadTask(ProxyModule proxyModule) {
         m_ProxyModule = proxyModule;
         this.SuspendTask(STARTUP_MODE_DURATION);
         m_OrgUnitsSynchronized = false;
      }

      /// <summary>
      /// Clears the deadline and reports false once it has passed. A deadline an hour or more ahead
      /// of the current clock is also dropped, so a suspension never holds for longer than an hour.
      /// For example, a deadline of 13:30 checked at 12:15 is discarded and the task runs.
      /// </summary>
      bool IsSuspended {
         get {
            if (!m_TaskSupendedUntil.HasValue) {
               return false;
            }

            if (m_TaskSupendedUntil >= DateTime.Now + new TimeSpan(1, 0, 0)) {
               m_TaskSupendedUntil = null;
               return false;
            }

            if (DateTime.Now < m_TaskSupendedUntil.Value) {
               return true;
            }

            m_TaskSupendedUntil = null;
            return false;
         }
      }

      /// <summary>
      /// Null when no proxy module was given, which makes UploadAuditTrail return at once.
      /// </summary>
      AuditTrailUploadCache Cache {
         get {
            return m_ProxyModule == null
                      ? null
                      : m_ProxyModule.NfpModule.AuditUploadCache;
         }
      }

      /// <summary>
      /// Returns false only when there is no proxy module; otherwise it returns true, whether or
      /// not an upload ran. Upload errors are logged inside UploadAuditTrail, so the 15-second
      /// suspension is set even after a failed pass.
      /// </summary>
      public bool ExecuteTask() {
         if (m_ProxyModule == null) {
            return false;
         }

         if (!this.IsSuspended) {
            this.UploadAuditTrail();
            this.SuspendTask(AUDIT_UPLOAD_INTERVAL);
         }

         return true;
      }

      /// <summary>
      /// Requests the org unit list through the proxy module, but only when the central server
      /// supports org units. Any error is logged and not thrown, and the performance scope is
      /// marked successful only when the request returns.
      /// </summary>
      void RefreshListOfOrgUnits() {
         try {
            if (!m_ProxyModule.AreOrgUnitsSupportedByCentralServer) {
               return;
            }

            GetCmUserDataCommand cmd = new GetCmUserDataCommand { WantOrgUnits = true };
            using (PerformanceCounterScope perfCounterScope = new PerformanceCounterScope("UserManagement:Proxy:Download:OrgUnitList")) {
               m_ProxyModule.GetCmUserData(cmd);
               perfCounterScope.Success();
            }
            ProxyModule.Log.Info("Synchronized organizational units.");
         } catch (Exception ex) {
            ProxyModule.Log.Error("Error synchronizing organizational units.", ex);
         }
      }

      void UploadAuditTrail() {
         AuditTrailUploadCache cache = Cache;
         if (cache == null) {
            return;
         }

         // Nothing is uploaded while the proxy is in NFP mode or has no connection; the cached
         // entries stay for a later pass.
         if (m_ProxyModule.IsInNfpMode) {
            return;
         }

         var client = m_ProxyModule.Connection;
         if (client == null) {
            return;
         }

         try {
            // The flag starts false, so org units are refreshed here once before the first
            // filtering.
            if (m_ProxyModule.AreOrgUnitsSupportedByCentralServer && !m_OrgUnitsSynchronized) {
               this.RefreshListOfOrgUnits();
               m_OrgUnitsSynchronized = true;
            }

            if (m_ProxyModule.NfpModule.Data.OrgUnits != null) {
               // OrgUnits belonging to records that shall be uploaded but gone due to a possible 
               // restart after NFP mode has been shut off.
               var orgUnitIds = m_ProxyModule.NfpModule.Data.OrgUnits.Cast<OrgUnit>()
                                                                     .Select(ou => ou.Id);
               cache.RemoveAllEntriesOfNotExistingOrgUnits(orgUnitIds);
            }

            // The counter advances only when a command is actually sent, so up to 10 commands go
            // out per pass, alternating history and admin commands. For example, with 3 history
            // and 20 admin commands pending, a pass sends 3 history and 7 admin commands. The loop
            // ends early once both creators return null.
            for (int i = 0; i < MAX_UPLOAD_NUMBER;) {
               var cmd = cache.CreateNextUploadCommand();
               if (cmd != null) {
                  if (cache.Log != null) {
                     cache.Log.Debug("NFP audit trail upload: " + cmd.HistoryEntries.Count().ToString() + " records");
                  }
                  client.AddHistory(cmd);
                  // Entries are removed only after AddHistory returns; if it throws, they stay
                  // cached and are sent again on a later pass.
                  cache.RemoveProcessedEntries(cmd);
                  i++;
               }

               // Stops before an admin command is built when a history command has just reached
               // the limit.
               if (i >= MAX_UPLOAD_NUMBER) {
                  break;
               }

               var cmd2 = cache.CreateNextUploadCommand2();
               if (cmd2 != null) {
                  if (cache.Log != null) {
                     cache.Log.Debug("NFP admin audit trail upload: " + cmd2.RecordCount.ToString() + " records");
                  }
                  using (PerformanceCounterScope perfCounterScope = new PerformanceCounterScope("UserManagement:Proxy:Upload:AuditTrailRecords")) {
                     client.AddAdminAuditTrail(cmd2);
                     perfCounterScope.Success();
                  }
                  cache.RemoveProcessedEntries(cmd2);
                  i++;
               }

               if (cmd == null && cmd2 == null) {
                  break;
               }
            }
         } catch (FaultException<CmUserServiceFault> fex) {
            // A fault ends the pass like any other error, and entries not yet removed stay cached
            // for the next pass.
            if (cache.Log != null) {
               cache.Log.Error("Audit trail upload failed.", fex);
            }
            if (fex.Detail.ErrorCode == CmUserServiceErrorCode.CouldNotFindOrgUnit) {
               // The organizational unit associated with the history entries no longer exists on Central Server, 
               // so it can't be uploaded. Refresh the organizational unit cache.
               this.RefreshListOfOrgUnits();
            }
         } catch (Exception ex) {
            if (cache.Log != null) {
               cache.Log.Error("Audit trail upload failed.", ex);
            }
         }
      }

      /// <summary>
      /// Zero or negative seconds clear the deadline instead of setting one, which
      /// OnNfpModeSwitchedOff relies on.
      /// </summary>
      void SuspendTask(int seconds) {
         m_TaskSupendedUntil = (seconds > 0)
                                  ? DateTime.Now + new TimeSpan(0, 0, seconds)
                                  : default(DateTime?);
      }

      /// <summary>
      /// Clearing the suspension makes the next ExecuteTask call upload at once instead of waiting
      /// out the interval.
      /// </summary>
      public void OnNfpModeSwitchedOff() {
         this.SuspendTask(0);
      }
   }
}
