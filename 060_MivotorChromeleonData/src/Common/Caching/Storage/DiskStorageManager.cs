/*
 * Extends StorageManager with a disk budget. Bytes written are counted after each successful
 * background write, and once usage exceeds the budget the oldest-accessed entries are evicted. The
 * budget is one tenth of the system drive's free space, capped at 2 GiB. Eviction works on a
 * snapshot of the key table ordered by AccessTimeComparer and stops after about a quarter of the
 * budget has been freed.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Mivotor.Chromeleon.Data.Common.Caching.Interfaces;

namespace Mivotor.Chromeleon.Data.Common.Caching.Storage
{
    internal class DiskStorageManager : StorageManager
    {
        /// <summary>
        /// The cap is 2 GiB, which is 2,147,483,648 bytes.
        /// </summary>
        internal const long MaxUsage = 2L * 1024L * 1024L * 1024L;
        internal long m_MaxUsage;

        private long m_DiskUsage;

        public DiskStorageManager(FileCache owner, IFileStorage fileStorage)
            : base(owner, fileStorage)
        {
            // For example, 8 GB free gives an 800 MB budget, and 50 GB free gives 5 GB, which the
            // cap reduces to 2 GiB. A result of -1 divides to 0 and also falls back to the cap.
            m_MaxUsage = SystemDriveFreeSpace() / 10;
            if (m_MaxUsage <= 0 || m_MaxUsage > MaxUsage)
            {
                //Unexpected value, fallback on default
                m_MaxUsage = MaxUsage;
            }
        }
 
        internal long DiskUsage
        {
            get { return Interlocked.Read(ref m_DiskUsage); }
        }
  
        protected override void UpdateAfterWrite(CacheEntry entry)
        {
            // The update is atomic, so DiskUsage always reads a whole 64-bit value.
            Interlocked.Add(ref m_DiskUsage, entry.FileSize);
        }

        /// <summary>
        /// delete old but consistent entries until we removed enough space for 
        /// further use.
        /// </summary>
        protected virtual void DeleteOldEntries()
        {
            Hashtable snapshot = Owner.KeyManager.Snapshot;

            // Sorting a copy lets eviction iterate while the live table changes.
            var sortedDictionary = new SortedList(snapshot, new AccessTimeComparer(snapshot));

            long deletedSize = 0;
            // With a 2 GiB budget, eviction stops once at least 512 MiB has been deleted.
            long sizeToDelete = m_MaxUsage / 4;

            foreach (DictionaryEntry entry in sortedDictionary)
            {
                CacheEntry k = (CacheEntry)entry.Value;
                // RemoveIf still skips entries that are in use or replaced, and only successful
                // removals count toward the freed size.
                bool deleted = Owner.KeyManager.RemoveIf(k, (_) => true);
                if (deleted)
                {
                    deletedSize += k.FileSize;
                    Interlocked.Add(ref m_DiskUsage, -k.FileSize);
                    if (deletedSize >= sizeToDelete)
                    {
                        break;
                    }   
                }
            }
        }

        protected override void CleanUpCheck()
        {
            if(DiskUsage > m_MaxUsage)
            {
                DeleteOldEntries();
            }
        }

        /// <summary>
        /// Returns the free space of the drive containing the System directory or -1 in case of an error
        /// </summary>
        /// <returns>-1 in case of an error</returns>
        internal long SystemDriveFreeSpace()
        {
            long systemDriveFreeSpace = -1;
            try
            {
                string systemRoot = Path.GetPathRoot(Environment.SystemDirectory);
                DriveInfo[] drives = DriveInfo.GetDrives();
                // This picks the first drive whose name is a case-insensitive prefix of the system
                // directory's root.
                DriveInfo systemDrive = Array.Find(drives, d => systemRoot.StartsWith(d.Name, StringComparison.CurrentCultureIgnoreCase));
                if (systemDrive != null && systemDrive.IsReady)
                {
                    systemDriveFreeSpace = systemDrive.AvailableFreeSpace;
                }
            }
            catch (IOException ex)
            {
                Log.Warn(ex.Message, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error(ex.Message, ex);
            }
            // Returns -1 if no drive matched, the drive was not ready, or an IO or access error
            // was logged.
            return systemDriveFreeSpace;
        }
    }
}
