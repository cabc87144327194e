/*
 * Copies user profiles from the central server into local NFP profile files, first 90 seconds
 * after construction and then at most once per hour. ExecuteTask checks the pause in
 * m_TaskSupendedUntil, runs UpdateNfpProfiles and then pauses for PROFILE_UPDATE_INTERVAL whether
 * the update worked or not. DoUpdateNfpProfiles takes the active profile ids from the proxy module
 * and fetches their info from the connection. It keeps those whose local file is missing or older
 * than the server's LastWriteTime, downloads them in one call and writes each through
 * NfpProfileFileAccess. Errors are logged, not thrown, so the schedule goes on.
 */
using Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Performance;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy {

    /// <summary>
    /// This background task updates the NFP profiles.
    /// </summary>
    internal class SyncProfilesTask : IUserManagementBackgroundTask {

        /// <summary>
        /// 3600 seconds between profile updates.
        /// </summary>
        const int PROFILE_UPDATE_INTERVAL = 1 * 60 * 60; // 1 hour
        /// <summary>
        /// 0 * 60 + 90 = 90 seconds.
        /// </summary>
        const int STARTUP_MODE_DURATION = 0 * 60 + 90; // 1.5 minutes

        private ProxyModule m_ProxyModule;

        public SyncProfilesTask(ProxyModule proxyModule) {
            m_ProxyModule = proxyModule;
            // Be prepared and update the profiles 90 seconds after startup:
            SuspendTask(STARTUP_MODE_DURATION);
        }

        private bool IsSuspended {
            get {
                // Check for unusual times...
                if (!m_TaskSupendedUntil.HasValue)
                    return false;
                // The longest pause set here is 3600 seconds, so an end two hours or more ahead is
                // discarded and the task runs at once.
                if (m_TaskSupendedUntil >= (DateTime.Now + new TimeSpan(2, 0, 0))) {
                    // invalid time... remove it...
                    m_TaskSupendedUntil = null;
                    return false;
                }
                if (DateTime.Now < m_TaskSupendedUntil.Value)
                    return true;
                // The expired pause is cleared so the next check returns at the first test.
                m_TaskSupendedUntil = null;
                return false;
            }
        }

        Nullable<DateTime> m_TaskSupendedUntil;

        private ICmUserModule Connection {
            get {
                return m_ProxyModule.Connection;
            }
        }

        List<UserProfile> m_ReceivedProfilesToWriteToNFP = new List<UserProfile>();

        public bool ExecuteTask() {
            if (m_ProxyModule == null)
                return false;

            if (!IsSuspended) {

                // Failures are caught inside, so the following pause is always set. A failed run
                // therefore waits the full hour.
                UpdateNfpProfiles();

                SuspendTask(PROFILE_UPDATE_INTERVAL);
            }

            return true; // Means: Continue scheduled execution
        }

        private void UpdateNfpProfiles() {
            try {
                // Do it:
                DoUpdateNfpProfiles();
            }
            catch (Exception ex) {
                // Logged only, so ExecuteTask still sets the next pause and returns true.
                ProxyModule.Log.Error("UpdateNfpProfiles", ex);
            }
        }

        private void DoUpdateNfpProfiles() {
            if (m_ProxyModule == null)
                return;
            if (!m_ProxyModule.AreUserProfilesSupportedByCentralServer) {
                ProxyModule.Log.Info("Update NPF Profiles: User profiles are not supported by the user management.");
                return;
            }

            // Get the user profile keys for which we need to do NFP profile updates:
            var profileIdsToCheck = m_ProxyModule.GetActiveProfileRequests();

            // A null or empty request list ends the run before any server call.
            if (profileIdsToCheck == null || !profileIdsToCheck.Any()) {
                ProxyModule.Log.Info("Update NPF Profiles: None.");
                return;
            }

            ProxyModule.Log.Info("Update NPF Profiles: " + String.Join(", ", profileIdsToCheck));

            // Find the order of the profile updates...
            List<UserProfileInfo> profileInfos = new List<UserProfileInfo>(Connection.GetListOfUserProfiles(profileIdsToCheck));
            // If the server returns no info for the requested ids, there is nothing to compare.
            if (profileInfos.Count < 1)
                return;

            Dictionary<UserProfileId, UserProfileInfo> updateTasks = new Dictionary<UserProfileId, UserProfileInfo>();

            foreach (UserProfileInfo info in profileInfos) {
                UserProfileId profileId = info.UserProfileId;
                // Entries for ids that were not requested are ignored. The dictionary is keyed by
                // id, so a duplicate entry overwrites the earlier one.
                if (!profileIdsToCheck.Contains(profileId))
                    continue;
                if (!CheckNeedsUpdate(info))
                    continue;
                // Only profiles whose local copy is missing or outdated are kept.
                updateTasks[profileId] = info;
            }

            ProxyModule.Log.Info(updateTasks.Count.ToString() + " NPF profile(s) need an update.");
            if (updateTasks.Count < 1)
                return;

            using (var pcs = new PerformanceCounterScope("UserManagement:Proxy:Download:UserProfiles")) {
                // Only the ids that need an update are downloaded, all in one call.
                IEnumerable<UserProfile> nfpUpdateProfiles = Connection.GetUserProfiles(updateTasks.Keys);
                pcs.Success();

                foreach (UserProfile profile in nfpUpdateProfiles) {
                    // This branch catches owners that were not requested. It also catches a second
                    // profile for the same owner, because the first one removes its key below.
                    if (!updateTasks.ContainsKey(profile.Owner)) {
                        // This profile was not requested...
                        ProxyModule.Log.Error("Received not requested profile: " + profile.Owner.ToString());
                        continue;
                    }

                    try {
                        ProxyModule.Log.Info("NPF profile received: " + profile.Owner.ToString());
                        UserProfileInfo info = updateTasks[profile.Owner];
                        // The key is removed before saving, so a profile that fails to save is not
                        // also reported as missing. The per-profile try keeps one failure from
                        // stopping the rest.
                        updateTasks.Remove(profile.Owner);
                        SaveNfpProfile(info, profile);
                    }
                    catch (Exception ex) {
                        ProxyModule.Log.Error("Error saving profile: " + profile.Owner.ToString(), ex);
                    }
                }

                // The keys left over were requested but not returned. They are only logged; their
                // files stay outdated, so the next run requests them again.
                if (updateTasks.Count > 0) {
                    foreach (UserProfileId profileId in updateTasks.Keys) {
                        ProxyModule.Log.Error("Missing requested profile: " + profileId.ToString());
                    }
                }
            }
        }

        private void SaveNfpProfile(UserProfileInfo info, UserProfile profile) {
            // Guards against writing a profile under the info of a different id.
            if (!info.UserProfileId.Equals(profile.Owner))
                throw new InvalidOperationException();

            // The server's LastWriteTime goes with the profile; CheckNeedsUpdate later compares
            // the file's UTC write time against this value.
            NfpProfileFileAccess.WriteProfile(info.LastWriteTime, profile);
        }

        private bool CheckNeedsUpdate(UserProfileInfo info) {
            UserProfileId profileId = info.UserProfileId;

            // Lookup NFP file:
            var nfpLocation = CmUserFileAccess.GetUserProfileNFPLocation(profileId);

            // If it does not exist yet, we need to copy it.
            if (!CmUserFileAccess.FileAccessLayer.FileExists(nfpLocation))
                return true;

            // Otherwise just compare the last write time.
            DateTime nfpTime = CmUserFileAccess.FileAccessLayer.GetFileLastWriteTimeUtc(nfpLocation);
            // An update is needed only if the file is strictly older. Example: file 09:00, server
            // 10:00 gives true; equal times give false.
            return nfpTime < info.LastWriteTime;
        }

        public UserProfile ReadNfpFile(UserProfileId id) {
            // Reads the stored NFP profile through the same file access class that SaveNfpProfile
            // writes with.
            return NfpProfileFileAccess.ReadProfile(id);
        }

        private void SuspendTask(int seconds) {
            // Zero or a negative value clears the pause, so the next ExecuteTask runs the update.
            if (seconds <= 0) {
                m_TaskSupendedUntil = null;
                return;
            }
            ProxyModule.Log.Info("Next NPF profile update in " + seconds.ToString() + "s.");
            // Example: at 12:00:00 a 3600-second pause lasts until 13:00:00 local time.
            m_TaskSupendedUntil = DateTime.Now + new TimeSpan(0, 0, seconds);
        }

    }

}
