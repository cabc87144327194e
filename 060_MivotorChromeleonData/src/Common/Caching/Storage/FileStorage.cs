/*
 * Persists cache values as files inside a folder unique to this instance under the temp directory.
 * The constructor creates an unused GUID-named folder, holds an exclusive delete-on-close lock
 * file in it, and then runs the instance cleaner. Save writes each value with
 * DataContractSerializer as binary XML and records the path, size and type on the entry; Load
 * reads it back using that recorded type. Files go into numbered subfolders, each holding up to
 * 2048 files, under time-based names, and the folder and file counters are guarded by one lock.
 * Dispose closes the lock file and deletes the whole folder.
 */
using log4net;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Xml;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.Caching.Interfaces;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.Common.Caching.Storage
{
    [ExcludeFromCodeCoverage]
    internal class FileStorage : IFileStorage
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<FileStorage>());
       
        /// <summary>
        /// Once the current subfolder reaches this count, UpdateCurrentFolder moves on to the next
        /// number.
        /// </summary>
        public const int MAX_FILES_PER_FOLDER = 2048;

        internal const string ChromeleonFolder = "ChromeleonTemp";
        internal const string CacheLock = "cache.lock";

        private readonly String m_InstanceRootFolder;
        private readonly FileStream m_LockFile;
        private String m_CurrentFolder;
        private int m_FileCounter;
        /// <summary>
        /// The counter starts at -1 but is set to 1 when the first file is created.
        /// </summary>
        private int m_FolderCounter = -1;
        private readonly object m_SyncCounters = new object();


        public string RootFolder
        {
            get { return m_InstanceRootFolder; }
        }

        public FileStorage(IInstanceCleaner cleaner)
        {
            // instance folder name is a random folder name within the ChromeleonFolder
            // we use temporary files to find out if an instance terminates
            //
            // e.g. %TEMP%\ChromeleonTemp\<guid>
            string tempPath = Path.GetTempPath();
            string rootFolder = Path.Combine(tempPath, ChromeleonFolder);
            // A new GUID is generated until one names a folder that does not exist yet.
            do
            {
                m_InstanceRootFolder = Path.Combine(rootFolder, Guid.NewGuid().ToString());
            }
            while (Directory.Exists(m_InstanceRootFolder)); // make sure we are the only user of this folder

            Directory.CreateDirectory(m_InstanceRootFolder);
            // FileShare.None keeps the file exclusive while it is open, and DeleteOnClose removes
            // it when the handle closes.
            m_LockFile = new FileStream(Path.Combine(m_InstanceRootFolder, CacheLock),
                                        FileMode.Create, FileAccess.ReadWrite, FileShare.None,
                                        4096, FileOptions.DeleteOnClose);

            // The cleaner runs only after this instance's folder and lock file exist.
            cleaner.CleanUp();
        }

        public void Dispose()
        {
            try
            {
                m_LockFile.Close();
                // The folder is deleted recursively after the lock file is closed; any failure is
                // only logged.
                Directory.Delete(m_InstanceRootFolder, true);
            }
            catch (Exception e)
            {
                s_Log.Warn("could not dispose FileCache", e);
            }
        }

        public void Delete(CacheEntry entry)
        {
            // An entry whose file is already gone is ignored.
            if (File.Exists(entry.FilePath))
            {
                File.Delete(entry.FilePath);
            }
        }

        public void Save(CacheEntry entry)
        {
            // A null value throws before any file is created.
            if (entry.Value == null)
            {
                throw new ArgumentNullException("entry");
            }

            // The file is created before serialization; if serialization throws, the file is
            // deleted and the exception is rethrown.
            using (FileStream file = CreateNewFile())
            {
                s_Log.DebugFormat("saving {0} to {1}", entry.Key, file.Name);

                try
                {
                    Type valueType = entry.Value.GetType();
                    // The runtime type is recorded so that Load can build a serializer for the
                    // same type.
                    entry.ValueType = valueType;

                    SHA256 sha = SHA256.Create();
                    // A hash transform passes bytes through unchanged, so the file holds the plain
                    // binary XML.
                    var csStream = new CryptoStream(file, sha, CryptoStreamMode.Write);
                    XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(csStream);
                    var dcs = new DataContractSerializer(valueType);

                    dcs.WriteObject(writer, entry.Value);

                    writer.Flush();
                    // FlushFinalBlock pushes the remaining bytes to the file, so the Length read
                    // below is the full size.
                    csStream.FlushFinalBlock();
                    // FileStream.Name is the full path of the file.
                    entry.FilePath = file.Name;
                    entry.FileSize = file.Length;

                    csStream.Close();
                }
                catch (Exception)
                {
                    if (File.Exists(file.Name))
                    {
                        File.Delete(file.Name);
                    }
                    throw;
                }
            }
        }

        public object Load(CacheEntry entry)
        {
            object data;
            using (var fileStream = new FileStream(entry.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                SHA256 sha = SHA256.Create();
                var csStream = new CryptoStream(fileStream, sha, CryptoStreamMode.Read);
                // All reader quotas are raised to Int32.MaxValue so that large values are not
                // rejected by the default limits.
                var quotas = new XmlDictionaryReaderQuotas
                                 {
                                     MaxArrayLength = Int32.MaxValue,
                                     MaxBytesPerRead = Int32.MaxValue,
                                     MaxDepth = Int32.MaxValue,
                                     MaxStringContentLength = Int32.MaxValue,
                                     MaxNameTableCharCount = Int32.MaxValue
                                 };

                XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(csStream, quotas);

                // This depends on the ValueType that Save set on the entry.
                var serializer = new DataContractSerializer(entry.ValueType);
                data = serializer.ReadObject(reader);

                reader.Close();
                csStream.Close();
            }
            return data;
        }

        private void UpdateCurrentFolder()
        {
            // On the first call the folder is "1", and its existing files are counted.
            if (String.IsNullOrEmpty(m_CurrentFolder))
            {
                m_FolderCounter = 1;
                m_CurrentFolder = m_FolderCounter.ToString(CultureInfo.InvariantCulture);
                m_FileCounter = CountFilesInFolder(m_CurrentFolder);
            }

            // Full folders are skipped; for example, if folder 1 holds 2048 files, the next file
            // goes to folder 2.
            while (m_FileCounter >= MAX_FILES_PER_FOLDER)
            {
                m_FolderCounter++;
                m_CurrentFolder = m_FolderCounter.ToString(CultureInfo.InvariantCulture);
                m_FileCounter = CountFilesInFolder(m_CurrentFolder);
            }
        }

        private FileStream CreateNewFile()
        {
            // uses a time-based filename in the current folder

            lock (m_SyncCounters)
            {
                UpdateCurrentFolder();
                DateTime now = DateTime.Now;
                string folder = m_CurrentFolder;
                // At 14:05:09.007 the name is "140509007".
                string localFilename = string.Format("{0:D02}{1:D02}{2:D02}{3:D03}", now.Hour, now.Minute, now.Second, now.Millisecond);
                string path = Path.Combine(folder, localFilename + ".tmp"); // notice relative path
                int i = 0;

                // we choose files from out of the current dropper folder, hopefully only known names
                // there typically should be enough different values to get this looped just once
                while (FileExists(path))
                {
                    // On a collision the names become "140509007_0.tmp", then "140509007_1.tmp",
                    // and so on.
                    path = Path.Combine(folder, string.Format("{0}_{1}{2}", localFilename, i, ".tmp"));
                    i++;
                }

                // The counter only grows; deleting files does not lower it.
                m_FileCounter++;

                string realPath = GetFullFileName(path); // full path

                string dir = Path.GetDirectoryName(realPath);
                if (dir != null)
                {
                    Directory.CreateDirectory(dir);
                }

                // FileMode.CreateNew throws if the file appeared after the existence check.
                var file = new FileStream(realPath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite);
                return file;
            }
        }

        private bool FileExists(string relPath)
        {
            return File.Exists(GetFullFileName(relPath));
        }

        private string GetFullFileName(string relPath)
        {
            return Path.Combine(m_InstanceRootFolder, relPath);
        }

        private int CountFilesInFolder(String folder)
        {
            string path = GetFullFileName(folder);

            if (!Directory.Exists(path))
            {
                return 0;
            }
            string[] files = Directory.GetFiles(path);
            return files.GetLength(0);
        }

        /// <summary>
        /// This only closes the lock file, which deletes it, and leaves the instance folder in
        /// place.
        /// </summary>
        internal void Unittest_Kill()
        {
            m_LockFile.Close();
        }
    }
}
