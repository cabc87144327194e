/*
 * Pushes locally cached user profile records to the central server, one chunk per run. If the
 * central server does not support profiles, ExecuteTask empties the cache. Otherwise it uploads a
 * chunk through ManageUserProfilesCommand, removes the sent records from the cache and saves the
 * dirty cache data. Uploading is skipped in NFP mode and for 30 seconds after a failed attempt,
 * which m_UploadSupendedUntil tracks.
 */
using Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Performance;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy {

    /// <summary>
    /// This background task uploads the cached profile records.
    /// </summary>
    internal class SendProfileRecordsTask : IUserManagementBackgroundTask {

        private ProxyModule m_ProxyModule;
        /// <summary>
        /// Time until which uploads are skipped; null means no pause. SuspendUpload sets it and
        /// IsUploadSuspended clears it once it has expired or looks implausible.
        /// </summary>
        Nullable<DateTime> m_UploadSupendedUntil;

        public SendProfileRecordsTask(ProxyModule proxyModule) {
            m_ProxyModule = proxyModule;
        }

        private Mivotor.Chromeleon.AdminServices.UserManagement.Proxy.ProfileUploadCache Cache {
            get {
                return m_ProxyModule.NfpModule.ProfileUploadCache;
            }
        }

        private Mivotor.Chromeleon.Common.UserManagement.Service.ICmUserModule Connection {
            get {
                return m_ProxyModule.Connection;
            }
        }

        private bool IsUploadSuspended {
            get {
                // Check for unusual times...
                if (!m_UploadSupendedUntil.HasValue)
                    return false;
                // SuspendUpload only sets 30 seconds here, so an end one hour or more ahead is
                // discarded and uploading resumes at once.
                if (m_UploadSupendedUntil >= (DateTime.Now + new TimeSpan(1,0,0))) {
                    // invalid time... remove it...
                    m_UploadSupendedUntil = null;
                    return false;
                }
                if (DateTime.Now < m_UploadSupendedUntil.Value)
                    return true;
                // The pause has expired, so it is cleared and later checks return at the first
                // test. Example: paused until 10:00:30, now 10:00:40, returns false.
                m_UploadSupendedUntil = null;
                return false;
            }
        }

        private bool IsInNfpMode {
            get {
                return m_ProxyModule.IsInNfpMode;
            }
        }

        public bool ExecuteTask() {
            if (m_ProxyModule == null)
                return false;

            // Records can never be sent to a server without profile support, so the cache is
            // emptied and the task keeps running.
            if (!m_ProxyModule.AreUserProfilesSupportedByCentralServer) {
                Cache.RemoveAllRecords();
                return true;
            }

            // Manage profiles records:
            TransferProfileRecords();
            // Runs even when the transfer was skipped or failed, so other cache changes are still
            // persisted.
            SaveCacheData();

            return true; // Means: Continue scheduled execution
        }

        private int SaveCacheData() {
            try {
                // The line count is only returned. Errors are logged and give 0, and no caller
                // here reads the value.
                var writtenLineCount = Cache.DoSaveDirtyData();
                return writtenLineCount;
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("SendProfileRecordsTask.SaveCacheData", ex);
                return 0;
            }
        }

        private void SuspendUpload(int seconds) {
            if (seconds <= 0) {
                m_UploadSupendedUntil = null;
                return;
            }
            // Example: SuspendUpload(30) at 10:00:00 local time pauses until 10:00:30.
            m_UploadSupendedUntil = DateTime.Now + new TimeSpan(0, 0, seconds);
        }

        private void TransferProfileRecords() {
            if (IsUploadSuspended)
                return;

            // In NFP mode, do not upload records... so that the server does not delete them
            // due to a timeout:
            if (IsInNfpMode)
                return;

            try
            {
                IEnumerable<UserProfileRecordEntry> recordsToUpload = Cache.GetUploadChunk();
                // A null chunk means there is nothing to upload this run.
                if (recordsToUpload == null)
                    return;

                var cmd = new ManageUserProfilesCommand();
                foreach (UserProfileRecordEntry record in recordsToUpload) {
                    // Every record of the chunk goes into a single server command.
                    cmd.AddRecordToWrite(record);
                }

                using (var pcs = new PerformanceCounterScope("UserManagement:Proxy:Upload:ProfileRecords")) {
                    Connection.ManageUserProfiles(cmd);
                    // Reached only if ManageUserProfiles did not throw.
                    pcs.Success();
                }

                // Records are removed only after the server call returned. On any exception they
                // stay cached and are sent again on a later run.
                Cache.RemoveRecords(recordsToUpload);

                SaveCacheData();
            }
            catch (Exception ex) {
                // A failure anywhere from fetching the chunk to saving is logged and pauses
                // uploading for 30 seconds.
                ProxyModule.Log.Error("SendProfileRecordsTask.TransferProfileRecords", ex);

                // Try again in 30 seconds, not earlier:
                SuspendUpload(30);
            }

        }



    }

}
