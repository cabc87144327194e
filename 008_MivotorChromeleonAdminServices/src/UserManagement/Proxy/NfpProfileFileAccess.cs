/*
 * Reads and writes single user profiles as binary files at each owner's NFP location through the
 * shared file access layer. One static lock serializes all file access, while converting a profile
 * to binary happens outside it. Reads let errors reach the caller, whereas writes log and swallow
 * them. Because of this, WriteProfiles goes on past a profile that fails to write.
 */
using log4net;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;

using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy {
   internal static class NfpProfileFileAccess {
      /// <summary>
      /// Guards the NFP profile files against concurrent reads and writes from any thread in the
      /// process.
      /// </summary>
      private static object m_SyncNfpCacheAccess = new object();

      private static ILog Log { get { return ProxyModule.Log; } }

      /// <summary>
      /// Returns null for a null id or when no file exists; an error reading or parsing the file
      /// reaches the caller.
      /// </summary>
      public static UserProfile ReadProfile(UserProfileId id) {
         if (id == null) {
            return null;
         }

         string path = CmUserFileAccess.GetUserProfileNFPLocation(id);

         lock (m_SyncNfpCacheAccess) {
            Log.Info("Requested user profile " + id.ToString() + " not exists in cache.");
            if (!CmUserFileAccess.FileAccessLayer.FileExists(path)) {
               return null;
            }

            byte[] dataBlock = CmUserFileAccess.FileAccessLayer.ReadFile(path);
            Log.Info("Reading user profile " + id.ToString() + " from cache (" + path + ").");
            UserProfile profile = new UserProfile();
            profile.ReadFromBinaryData(dataBlock);
            return profile;
         }
      }

      /// <summary>
      /// A lastWriteTime with zero ticks skips the time stamp step. Otherwise the file's UTC write
      /// time is only ever moved forward. For example, a file stamped 10:00 with lastWriteTime
      /// 10:05 gets 10:05, while one stamped 10:10 keeps its time. Profiles without an owner are
      /// ignored because the path comes from the owner.
      /// </summary>
      public static void WriteProfile(DateTime lastWriteTime, UserProfile profile) {
         if (profile == null) {
            return;
         }

         if (profile.Owner == null) {
            return;
         }

         string path = CmUserFileAccess.GetUserProfileNFPLocation(profile.Owner);
         try {
            // Serialization runs before the lock is taken, so a slow conversion doesn't hold up
            // other file access; a failure there is logged by the same handler.
            byte[] dataBlock = profile.WriteToBinaryData();

            lock (m_SyncNfpCacheAccess) {
               Log.Info("Writing user profile " + profile.Owner.ToString() + " to cache (" + path + ").");
               CmUserFileAccess.FileAccessLayer.CreateParentDirectoryIfNotExists(path);
               CmUserFileAccess.FileAccessLayer.WriteFile(path, dataBlock);
               if (lastWriteTime.Ticks == default(long)) {
                  return;
               }

               DateTime fileLastWriteTime = CmUserFileAccess.FileAccessLayer.GetFileLastWriteTimeUtc(path);
               if (fileLastWriteTime < lastWriteTime) {
                  Log.Warn("Time between client and server differs. Correcting file time stamp from "
                           + fileLastWriteTime.ToShortTimeString() + " to " + lastWriteTime.ToShortTimeString() + ".");
                  CmUserFileAccess.FileAccessLayer.SetFileLastWriteTimeUtc(path, lastWriteTime);
               }
            }

            ProxyModule.Log.Info("Updated user profile " + profile.Owner.ToString() + " in cache (" + path + ").");
         } catch (Exception ex) {
            ProxyModule.Log.Error("Failed writing user profile " + profile.Owner.ToString() + " to cache (" + path + ").", ex);
         }
      }

      /// <summary>
      /// Passing zero ticks writes the file without adjusting its time stamp.
      /// </summary>
      public static void WriteProfile(UserProfile profile) {
         WriteProfile(new DateTime(0), profile);
      }

      /// <summary>
      /// Null or ownerless profiles are skipped, and a profile that fails to write is logged
      /// without stopping the loop.
      /// </summary>
      public static void WriteProfiles(IEnumerable<UserProfile> profiles) {
         if (profiles == null) {
            throw new ArgumentNullException("profiles");
         }

         foreach (UserProfile profile in profiles) {
            WriteProfile(profile);
         }
      }
   }
}
