/*
 * Remembers, for each data item URL, the id of the last log entry applied to it, and for each such
 * id its log entry number. It keeps both maps in two binary files under the scheduler storage
 * root. One process-wide instance is created when the type initializes; it loads the files if both
 * exist and otherwise writes them from empty maps. Every mutating call takes the static lock,
 * changes the maps and then rewrites both files through Save. Read and write errors are swallowed,
 * so the maps in memory can differ from what is on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// Keeps Data Items' URL and LogEntry that have been last updated by Scheduler Task Service.
    /// </summary>
    internal class SyncDataStore
    {
        #region Fields

        /// <summary>
        /// A static lock shared by every operation, so the two maps and the file writes change
        /// together.
        /// </summary>
        private static readonly object s_SyncObject = new object();

        /// <summary>
        /// Created once with isUnitTest false, and returned by GetInstance.
        /// </summary>
        private static readonly SyncDataStore Instance = new SyncDataStore(false);

        /// <summary>
        /// Maps an item URL to the id of its last update log entry.
        /// </summary>
        private Dictionary<Uri, Guid> m_ItemTransactionIds;
        /// <summary>
        /// Maps the log entry ids from m_ItemTransactionIds to their entry numbers.
        /// </summary>
        private Dictionary<Guid, long> m_ItemTransactionNumbers;
        private string m_IdsMetadataFile;
        private string m_NumbersMetadataFile;

        #endregion

        #region Methods

        private SyncDataStore(bool isUnitTest)
        {
            lock (s_SyncObject)
            {
                m_ItemTransactionIds = new Dictionary<Uri, Guid>();
                m_ItemTransactionNumbers = new Dictionary<Guid, Int64>();

                var schedulerDir = StorageHelper.GetDirectoryInfoRoot(isUnitTest);
                SetUniqueFileNames(schedulerDir);

                // If only one file exists, both files are overwritten from the empty maps, and the
                // contents of the surviving file are lost.
                if (!File.Exists(m_IdsMetadataFile) || !File.Exists(m_NumbersMetadataFile))
                {
                    Save();
                }
                else
                {
                    Load();
                }
            }
        }

        internal static SyncDataStore GetInstance(bool unitTest)
        {
            if (unitTest)
            {
                // The unit-test variant is refused, so the only instance ever handed out is the
                // one built with isUnitTest false.
                throw new NotSupportedException(
                    "Unit test Sync Data Store is not supported for network data acquisition, please use system tests.");
            }

            return Instance;
        }

        /// <summary>
        /// if DataItem has LogEntry and is same as LastUpdated LogEntry.
        /// </summary>
        /// <param name="dataItem">DataItem to come.</param>
        /// <param name="guid">last updated LogEntryId</param>
        /// <returns>same or not</returns>
        internal bool IsEqualToLastUpdateEntry(IDataItem dataItem, out Guid guid)
        {
            // The out value is set before the guard so that it is Guid.Empty on every early
            // return.
            guid = Guid.Empty;

            bool isSame = false;
            if (dataItem == null || null == dataItem.Url || dataItem.LastUpdateLogEntry == null)
            {
                return false;
            }

            lock (s_SyncObject)
            {
                if (m_ItemTransactionIds.ContainsKey(dataItem.Url))
                {
                    // The stored id is returned even when it does not match: if A is stored and
                    // the item carries B, the result is false with guid A. An unknown URL gives
                    // false with Guid.Empty.
                    guid = m_ItemTransactionIds[dataItem.Url];
                    isSame = m_ItemTransactionIds[dataItem.Url].Equals(dataItem.LastUpdateLogEntry.Id);
                }

                if (isSame)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Update or insert the latest LogEntryId.
        /// </summary>
        /// <param name="dataItem">DataItem to come.</param>
        internal void LogLastUpdateEntry(IDataItem dataItem)
        {
            if (dataItem == null || null == dataItem.Url || dataItem.LastUpdateLogEntry == null)
            {
                return;
            }
            Guid oldItem;
            lock (s_SyncObject)
            {
                // For a known URL, its id is replaced, and the number entry moves from the old id
                // to the new one.
                if (m_ItemTransactionIds.ContainsKey(dataItem.Url))
                {
                    oldItem = m_ItemTransactionIds[dataItem.Url];
                    m_ItemTransactionIds[dataItem.Url] = dataItem.LastUpdateLogEntry.Id;

                    if (m_ItemTransactionNumbers.ContainsKey(oldItem))
                    {
                        m_ItemTransactionNumbers.Remove(oldItem);

                        // This clears any entry already under the new id so that Add cannot throw.
                        // When the old and new ids are equal, the entry is removed and then
                        // re-added with the current number.
                        if (m_ItemTransactionNumbers.ContainsKey(dataItem.LastUpdateLogEntry.Id))
                        {
                            m_ItemTransactionNumbers.Remove(dataItem.LastUpdateLogEntry.Id);
                        }
                        m_ItemTransactionNumbers.Add(dataItem.LastUpdateLogEntry.Id, dataItem.LastUpdateLogEntry.Number);
                    }
                    else
                    {
                        // The old id has no number entry, so the number is upserted under the new
                        // id instead.
                        UpdateTransactionNumbers(dataItem);
                    }
                }
                else
                {
                    m_ItemTransactionIds.Add(dataItem.Url, dataItem.LastUpdateLogEntry.Id);
                    UpdateTransactionNumbers(dataItem);
                }

                // Saving inside the lock keeps two concurrent writers from interleaving their file
                // writes.
                Save();
            }
        }

        /// <summary>
        /// Remove the LogEntryId.
        /// </summary>
        /// <param name="dataItem">DataItem to come.</param>
        internal void RemoveLastUpdateEntry(IDataItem dataItem)
        {
            if (dataItem == null || null == dataItem.Url)
            {
                return;
            }
            lock (s_SyncObject)
            {
                if (m_ItemTransactionIds.ContainsKey(dataItem.Url))
                {
                    // Dictionary.Remove returns false for an absent key, so a missing number entry
                    // does not throw.
                    m_ItemTransactionNumbers.Remove(m_ItemTransactionIds[dataItem.Url]);
                    m_ItemTransactionIds.Remove(dataItem.Url);
                }

                // Both files are rewritten even when the URL was not known.
                Save();
            }
        }

        private void Load()
        {
            try
            {
                // FileShare.ReadWrite allows this file to be opened while another handle still has
                // it open for writing.
                using (FileStream fsIdsMetadataFile =
                    new FileStream(m_IdsMetadataFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (BinaryReader idsReader = new BinaryReader(fsIdsMetadataFile))
                {
                    var ids = new Dictionary<Uri, Guid>();
                    // Ids file format: an Int32 count, then for each record a length-prefixed
                    // string followed by the 16 bytes of a Guid.
                    int count = idsReader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var url = new Uri(idsReader.ReadString(), UriKind.RelativeOrAbsolute);
                        ids[url] = new Guid(idsReader.ReadBytes(16));
                    }
                    // The field is replaced only after every record has been read, so it never
                    // holds a half-read map.
                    m_ItemTransactionIds = ids;
                }

                using (FileStream fsNumbersMetadataFile =
                    new FileStream(m_NumbersMetadataFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (BinaryReader numbersReader = new BinaryReader(fsNumbersMetadataFile))
                {
                    var numbers = new Dictionary<Guid, Int64>();
                    // Numbers file format: an Int32 count, then for each record the 16 bytes of a
                    // Guid followed by an Int64.
                    int count = numbersReader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var id = new Guid(numbersReader.ReadBytes(16));
                        numbers[id] = numbersReader.ReadInt64();
                    }
                    m_ItemTransactionNumbers = numbers;
                }
            }
            catch (Exception)
            {
                // Metadata file is corrupted
                m_ItemTransactionIds = new Dictionary<Uri, Guid>();
            }
        }

        /// <summary>
        /// Writes both maps in the same layouts that Load reads back.
        /// </summary>
        private void Save()
        {
            try
            {
                using (var fsIdsMetadataFile =
                    new FileStream(m_IdsMetadataFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                using (var idsWriter = new BinaryWriter(fsIdsMetadataFile))
                {
                    idsWriter.Write(m_ItemTransactionIds.Count);
                    foreach (var pair in m_ItemTransactionIds)
                    {
                        // OriginalString keeps the text exactly as the Uri was created, and Load
                        // passes that text back into new Uri.
                        idsWriter.Write(pair.Key.OriginalString);
                        // Guid.ToByteArray yields 16 bytes, matching ReadBytes(16) in Load.
                        idsWriter.Write(pair.Value.ToByteArray());
                    }
                }

                using (var fsNumbersMetadataFile =
                    new FileStream(m_NumbersMetadataFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                using (var numbersWriter = new BinaryWriter(fsNumbersMetadataFile))
                {
                    numbersWriter.Write(m_ItemTransactionNumbers.Count);
                    foreach (var pair in m_ItemTransactionNumbers)
                    {
                        // The Guid bytes are written first and the Int64 number second, the order
                        // in which Load reads them.
                        numbersWriter.Write(pair.Key.ToByteArray());
                        numbersWriter.Write(pair.Value);
                    }
                }
            }
            catch (Exception)
            {
                // silently fail in case of sharing violation exception.
            }
        }

        /// <summary>
        /// Both names come from fixed Guid literals, so every run uses the same two files in the
        /// root directory.
        /// </summary>
        private void SetUniqueFileNames(FileSystemInfo rootDir)
        {
            //IDs file
            m_IdsMetadataFile = string.Format("{0}{1}{2}.SyncData", rootDir.FullName, Path.DirectorySeparatorChar,
                new Guid("D0949149-2313-4165-9327-F49DA27BC507"));
            //numbers file
            m_NumbersMetadataFile = string.Format("{0}{1}{2}.SyncData", rootDir.FullName, Path.DirectorySeparatorChar,
                new Guid("51D45E53-E6C9-40e7-AD76-E8603C1D04EC"));
        }

        /// <summary>
        /// Inserts or overwrites the number for the item's current log entry id; it is called with
        /// the lock already held.
        /// </summary>
        private void UpdateTransactionNumbers(IDataItem dataItem)
        {
            if (m_ItemTransactionNumbers.ContainsKey(dataItem.LastUpdateLogEntry.Id))
            {
                m_ItemTransactionNumbers[dataItem.LastUpdateLogEntry.Id] = dataItem.LastUpdateLogEntry.Number;
            }
            else
            {
                m_ItemTransactionNumbers.Add(dataItem.LastUpdateLogEntry.Id, dataItem.LastUpdateLogEntry.Number);
            }
        }

        #endregion
    }
}
