/*
 * Keeps user profile record entries waiting to be uploaded and persists them to the NFP profile
 * upload cache file. The constructor loads the file, and changes only mark the cache dirty;
 * DoSaveDirtyData writes it back when needed. GetUploadChunk hands out copies of up to 50 pending
 * entries, which stay cached until removed with RemoveRecord or RemoveRecords. On load, on save
 * and in AddRecords, entries with the same user and record name collapse to the one with the
 * latest LastChanged. All list access goes through lock(this).
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Data;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy {
   // Stores user profile records waiting to be uploaded
   [CmDataContract(ContractName = "ProxyUserProfileThread")]
   internal class ProfileUploadCache {
      private const int PROFILE_UPDATE_INTERVAL = 3600 * 1000;
      private const int STARTUP_MODE_DURATION = 60;
      private const int TRANSFER_CHUNK_SIZE = 50;
      /// <summary>
      /// Set by each method that changes the list, and cleared only after a save succeeds.
      /// </summary>
      private bool m_IsDirty;

      /// <summary>
      /// Serialized under the member name RecordsToTransfer; the methods treat a null list as
      /// empty.
      /// </summary>
      [CmDataMember(MemberName = "RecordsToTransfer", KnownType = typeof(UserProfileRecordEntry))]
      List<UserProfileRecordEntry> m_RecordsToTransfer = new List<UserProfileRecordEntry>();

      public ProfileUploadCache() {
         this.LoadData();
      }

      /// <summary>
      /// Errors from reading or pruning are logged and leave an empty list, discarding whatever was
      /// partly loaded.
      /// </summary>
      void LoadData() {
         try {
            lock (this) {
               CmUserFileAccess.ReadObjectFromFile(this, "NfpCache", CmUserFileAccess.NfpProfileUploadCacheFilePathName, true);
               this.RemoveObsoleteRecords();
            }
         } catch (Exception ex) {
            // If the cache file is corrupted start with an empty cache
            ProxyModule.Log.Error("Could not load profile record cache data. Cleaning cache.", ex);
            m_RecordsToTransfer = new List<UserProfileRecordEntry>();
         }
      }

      /// <summary>
      /// Errors from writing reach the caller and leave the cache dirty, so a later DoSaveDirtyData
      /// tries again.
      /// </summary>
      void SaveData() {
         lock (this) {
            this.RemoveObsoleteRecords();
            CmUserFileAccess.WriteObjectToFile(this, "NfpCache", CmUserFileAccess.NfpProfileUploadCacheFilePathName, true);
            m_IsDirty = false;
         }
      }

      /// <summary>
      /// Returns 1 when a save ran and 0 when nothing had changed.
      /// </summary>
      public int DoSaveDirtyData() {
         if (!m_IsDirty) {
            return 0;
         }

         this.SaveData();
         return 1;
      }

      /// <summary>
      /// Returns null rather than an empty sequence when nothing is pending. The result is a new
      /// list, so it stays valid while other threads change the cache. For example, 120 pending
      /// entries yield the first 50, and 30 entries yield all 30.
      /// </summary>
      public IEnumerable<UserProfileRecordEntry> GetUploadChunk() {
         lock (this) {
            // Read chunk to be processed
            if (m_RecordsToTransfer == null || m_RecordsToTransfer.Count < 1) {
               return null;
            }

            if (m_RecordsToTransfer.Count > TRANSFER_CHUNK_SIZE) {
               var chunk = new List<UserProfileRecordEntry>();
               for (int i = 0; i < TRANSFER_CHUNK_SIZE; i++) {
                  chunk.Add(m_RecordsToTransfer[i]);
               }
               return chunk;
            }

            return new List<UserProfileRecordEntry>(m_RecordsToTransfer);
         }
      }

      /// <summary>
      /// Duplicates aren't pruned here; that happens on the next AddRecords or save.
      /// </summary>
      public void AddRecord(UserProfileRecordEntry record) {
         if (record == null) {
            return;
         }

         lock (this) {
            if (m_RecordsToTransfer == null) {
               m_RecordsToTransfer = new List<UserProfileRecordEntry>();
            }
            m_RecordsToTransfer.Add(record);
            m_IsDirty = true;
         }
      }

      internal void AddRecords(IEnumerable<UserProfileRecordEntry> records) {
         if (records == null) {
            return;
         }

         if (!records.Any()) {
            return;
         }

         lock (this) {
            if (m_RecordsToTransfer == null) {
               m_RecordsToTransfer = new List<UserProfileRecordEntry>();
            }
            // Pruning right after adding means a newer entry replaces an older one for the same
            // user and record name at once.
            m_RecordsToTransfer.AddRange(records);
            this.RemoveObsoleteRecords();
            m_IsDirty = true;
         }
      }

      /// <summary>
      /// Removes the first entry equal to record under the entry type's equality; the cache is
      /// marked dirty even when nothing matched.
      /// </summary>
      public void RemoveRecord(UserProfileRecordEntry record) {
         if (record == null) {
            return;
         }

         lock (this) {
            if (m_RecordsToTransfer == null) {
               return;
            }
            m_RecordsToTransfer.Remove(record);
            m_IsDirty = true;
         }
      }

      public void RemoveRecords(IEnumerable<UserProfileRecordEntry> records) {
         if (records == null) {
            return;
         }

         if (!records.Any()) {
            return;
         }

         lock (this) {
            if (m_RecordsToTransfer == null) {
               return;
            }
            foreach (var record in records) {
               m_RecordsToTransfer.Remove(record);
            }
            m_IsDirty = true;
         }
      }

      public void RemoveAllRecords() {
         lock (this) {
            if (m_RecordsToTransfer == null || m_RecordsToTransfer.Count < 1) {
               return;
            }
            m_RecordsToTransfer.Clear();
            m_IsDirty = true;
         }
      }

      /// <summary>
      /// Replaces the list with a pruned one. Callers often already hold the lock, and Monitor lets
      /// the same thread take it again.
      /// </summary>
      void RemoveObsoleteRecords() {
         if (m_RecordsToTransfer == null) {
            return;
         }

         lock (this) {
            m_RecordsToTransfer = RemoveObsoleteRecords(m_RecordsToTransfer);
         }
      }

      /// <summary>
      /// Groups entries by user, then by record name, and keeps for each pair the entry with the
      /// greatest LastChanged; on equal times the first one seen stays. For example, (A, Layout,
      /// 10:00), (A, Layout, 11:00) and (B, Layout, 09:00) reduce to (A, Layout, 11:00) and (B,
      /// Layout, 09:00). Lists with fewer than two entries come back as the same instance.
      /// Otherwise a new list is built, grouped by user rather than kept in the original order.
      /// </summary>
      static List<UserProfileRecordEntry> RemoveObsoleteRecords(List<UserProfileRecordEntry> list) {
         if (list.Count < 2) {
            return list;
         }

         // First, create a dictionary that maps users to dictionaries, which map
         // record names to records. Scan records and update all dictionary entries 
         // with most current content.
         var dictOfRecords = new Dictionary<UserProfileId, Dictionary<string, UserProfileRecordEntry>>();
         foreach (UserProfileRecordEntry record in list) {
            UserProfileId user = record.User;
            Dictionary<string, UserProfileRecordEntry> dictOfRecordsOfUser;
            bool foundUser = dictOfRecords.TryGetValue(user, out dictOfRecordsOfUser);
            if (!foundUser) {
               dictOfRecordsOfUser = new Dictionary<string, UserProfileRecordEntry>();
               dictOfRecords.Add(user, dictOfRecordsOfUser);
            }

            string recordName = record.Record.Name;
            UserProfileRecordEntry recordStored;
            bool foundRecordStored = dictOfRecordsOfUser.TryGetValue(recordName, out recordStored);
            if (foundRecordStored) {
               if (recordStored.Record.LastChanged < record.Record.LastChanged) {
                  dictOfRecordsOfUser[recordName] = record;
               }
               continue;
            }

            dictOfRecordsOfUser.Add(recordName, record);
         }

         // Create new list containing the remaining most updated records
         list = new List<UserProfileRecordEntry>();
         foreach (var dictOfRecordsOfUser in dictOfRecords.Values) {
            list.AddRange(dictOfRecordsOfUser.Values);
         }

         return list;
      }
   }
}
