/*
 * Creates a throwaway Chromeleon 6 Access-database data source in a temp folder and makes it
 * visible through the item cache. The constructor requires a current ItemCache and a registered
 * ILegacyDataVaultNameRegistry. It copies the embedded empty database and counter file, writes the
 * name and path into Adm_Info over ODBC, mounts the database in process, registers the name,
 * reloads localhost and fetches DataSource. RestoreCmb restores a CMB backup into it on a worker
 * thread while the calling thread tails the restore log, relays progress and cancels through a
 * marker file. Dispose undoes the mount and deletes the folder.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Data.Odbc;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    using CM6SDKLib;

    using Chromeleon.Common;
    using Chromeleon.Data.Common;
    using Chromeleon.Data.Configuration;
    using Logging;
    using Mapping;

    using log4net;

    public sealed class TemporaryChromeleon6DataSource : IDisposable
    {
        /// <summary>
        /// The logger is named after Chromeleon6ConnectionAdapter, so these messages appear under
        /// that adapter's logger.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(Chromeleon6ConnectionAdapter)));
        /// <summary>
        /// Both prerequisites are checked before any file is created. displayName may be null; it
        /// is only passed on to the registry entry.
        /// </summary>
        public TemporaryChromeleon6DataSource(string displayName = null)
        {
            var cache = ItemCache.Current;
            if(cache == null)
            {
                // itemCache is null:
                // this class is only intended to be used together with Chromeleon7 static classes like ItemCache.GetItem()
                // thus it doesn't work in contexts without a ItemCache (like the Module Loader that imports a DirectoryTree :-(
                s_Log.Error("can't create temporary chromeleon 6 data source, because there is no current item cache");
                throw new InvalidOperationException("item cache is missing");
            }
            // The cache id goes into the registry entry created in Mount, tying the name to this
            // cache instance.
            ItemCacheId = cache.InstanceId;

            LegacyDataVaultNameRegistry =
                    ServiceLocator.GetService<ILegacyDataVaultNameRegistry>();
            DisplayName = displayName;
            if(LegacyDataVaultNameRegistry == null)
            {
                s_Log.Error("can't create temporary chromeleon 6 data source, because there is no LegacyDataVaultNameRegistry");
                throw new InvalidOperationException("a ILegacyDataVaultNameRegistry must be registered in the service locator");
            }

            s_Log.Info("creation of temporary chromeleon 6 data source");
            // A GUID without hyphens gives 32 hex digits, used both as the folder name and as the
            // data source name.
            DatabaseName = CreateUniqueDatabaseName();
            DatabaseFolderPath = Path.Combine(Path.GetTempPath(), DatabaseName);

            CreateEmptyChromeleon6DataBase();
            Mount();
        }

        private void CreateEmptyChromeleon6DataBase()
        {
            s_Log.InfoFormat("initializing chromeleon6 database folder {0}", DatabaseFolderPath);
            Directory.CreateDirectory(DatabaseFolderPath);
            CopyResourceData("cm_local.mdb", Path.Combine(DatabaseFolderPath, "cm_local.mdb"));
            CopyResourceData("TXNCOUNT.GS$", Path.Combine(DatabaseFolderPath, "TXNCOUNT.GS$"));

            // The doubled braces escape String.Format, so the driver name keeps its single braces
            // in the connection string.
            using (
                var connection =
                    new OdbcConnection(
                        String.Format(
                            "Driver={{Microsoft Access Driver (*.mdb)}}; DBQ={0}\\cm_local.mdb",
                            DatabaseFolderPath)))
            {
                connection.Open();
                var cmd = new OdbcCommand(
                    "UPDATE Adm_Info SET datasource_name=?,dataset_root_path=?",
                    connection);
                cmd.Parameters.AddWithValue("datasource_name", DatabaseName);
                cmd.Parameters.AddWithValue("dataset_root_path", DatabaseFolderPath);
                int rc = cmd.ExecuteNonQuery();
                // Adm_Info must hold exactly one row. Zero or several updated rows throw, and the
                // using block still closes the connection.
                if (rc != 1)
                {
                    throw new InvalidOperationException();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Copies an embedded resource to disk by its name under the Data namespace prefix. A name
        /// that isn't embedded makes GetManifestResourceStream return null, and the BinaryReader
        /// constructor then throws.
        /// </summary>
        private static void CopyResourceData(string resourceName, string targetFileName)
        {
            Assembly assembly = typeof(TemporaryChromeleon6DataSource).Assembly;
            using (
                Stream stream =
                    assembly.GetManifestResourceStream("Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Data." +
                                                       resourceName))
            {
                using (var reader = new BinaryReader(stream))
                {
                    byte[] content = reader.ReadBytes((int) stream.Length);
                    File.WriteAllBytes(targetFileName, content);
                }
            }
        }

        private static string CreateUniqueDatabaseName()
        {
            return Guid.NewGuid().ToString().Replace("-", "");
        }

        private void Mount()
        {
            s_Log.InfoFormat("mounting datasource '{0}' in CM7", DatabaseName);
            SharedCmInt.Instance.MountMdbInProcess(DatabaseFolderPath, DatabaseName);

            RegisteredEntry = new LegacyDataVaultNameRegistryEntry(DatabaseName, DisplayName, ItemCacheId);
            LegacyDataVaultNameRegistry.Add(RegisteredEntry);

            ReloadLocalHost();

            DataSource = ItemCache.GetItem<IDataSource>(new Uri(String.Format("chrom://localhost/{0}", DatabaseName)));

            s_Log.InfoFormat("CM6 datasource '{0}' mounted", DatabaseName);
        }

        /// <summary>
        /// The DataSource check makes a second Dispose do nothing. Teardown runs in the reverse of
        /// Mount: dismount, unregister, clear DataSource, reload the host, and only then delete the
        /// folder and everything in it, including the restore log.
        /// </summary>
        public void Dispose()
        {
            if (DataSource != null)
            {
                SharedCmInt.Instance.DismountInProcessMdb(DatabaseName);

                LegacyDataVaultNameRegistry.Remove(RegisteredEntry);
                RegisteredEntry = null;

                DataSource = null;
                ReloadLocalHost();

                Directory.Delete(DatabaseFolderPath, true);
            }
        }

        private static void ReloadLocalHost()
        {
            IDataSourceHost host = ItemCache.GetHost("localhost");
            host.Reload(ItemReloadOptions.ReloadItem);
        }

        public string DatabaseFolderPath { get; private set; }

        public string DatabaseName { get; private set; }

        public string DisplayName { get; private set; }

        public IDataSource DataSource { get; private set; }

        private ILegacyDataVaultNameRegistry LegacyDataVaultNameRegistry
        {
            get;
            set;
        }

        private Guid ItemCacheId
        {
            get;
            set;
        }

        private LegacyDataVaultNameRegistryEntry RegisteredEntry
        {
            get;
            set;
        }
        
        /// <summary>
        /// Builds an SDK location of type data source named after the database, with the other
        /// parts empty; RestoreWorker uses it as the restore target.
        /// </summary>
        private CmObjLocation CreateCm6ObjectLocation()
        {
            var location = new CmObjLocationClass();
            location.Create(CmDirType.cm_dir_data_source, DatabaseName, "", "", "");
            return location;
        }

        /// <summary>
        /// A null selectedMonikers restores the whole backup. Any non-null list, even an empty one,
        /// runs a selective restore. The call blocks until the worker thread ends and then rethrows
        /// the worker's exception, if any.
        /// </summary>
        public void RestoreCmb(string cmbFileName, IList<string> selectedMonikers = null)
        {
            if (String.IsNullOrEmpty(cmbFileName))
            {
                throw new ArgumentNullException("cmbFileName");
            }

            var worker = new RestoreWorker(this, cmbFileName, selectedMonikers);
            // The LogReader opens the file with FileMode.Open, which works only because the
            // RestoreWorker constructor has already created the log file.
            using (var logReader = new LogReader(worker.LogFileName))
            {
                Exception restoreError = null;
                var workerThread = new Thread(() =>
                {
                    try
                    {
                        worker.DoRestore();
                    }
                    catch (Exception ex)
                    {
                        // The exception is kept rather than left to end the worker thread; it is
                        // rethrown below on the calling thread.
                        restoreError = ex;
                    }
                });
                workerThread.Name = "RestoreWorker";
                workerThread.Start();

                // read log file concurrently
                while (workerThread.IsAlive)
                {
                    // Reads every byte written so far. A record that is only partly written stays
                    // buffered in the reader until a later call.
                    logReader.ReadToEnd();
                    bool keepGoing = ImportLog.Progress();
                    if (!keepGoing)
                    {
                        // Once Progress returns false, Cancel runs again on each poll, but the
                        // cancel file is created only once. The loop keeps polling until the
                        // restore itself stops.
                        worker.Cancel();
                    }
                    Thread.Sleep(200);
                }

                // read remaining log entries, after cmb import signaled termination
                logReader.ReadToEnd();

                // The final ReadToEnd runs before the rethrow, so log entries written just before
                // a failure are still relayed.
                if (restoreError != null)
                {
                    // The worker's own exception reaches the caller, with its stack trace.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(restoreError).Throw();
                }
            }
        }

        /// <summary>
        /// Decodes the restore log as a series of records: a 4-byte Int32 length in platform byte
        /// order, followed by that many bytes of UTF-16 text. A null m_StringBuffer means the
        /// length is being read, and m_BufferPos counts bytes in whichever buffer is active. A
        /// length of 10, for example, yields a 5-character message.
        /// </summary>
        private class LogReader : IDisposable
        {
            public LogReader(string filename)
            {
                // FileShare.ReadWrite lets the restore keep writing to the log while this stream
                // reads it.
                m_FileStream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                m_BufferPos = 0;
            }

            public void Dispose()
            {
                m_FileStream.Close();
            }

            public void ReadToEnd()
            {
                int b;
                // The stream position persists between calls, so each call continues where the
                // previous one stopped at the then-current end of the file.
                while ((b = m_FileStream.ReadByte()) != -1)
                {
                    ProcessByte((byte) b);
                }
            }

            private void ProcessByte(byte p)
            {
                if (m_StringBuffer != null)
                {
                    ProcessStringByte(p);
                }
                else
                {
                    ProcessLengthByte(p);
                }
            }

            private void ProcessStringByte(byte p)
            {
                m_StringBuffer[m_BufferPos] = p;
                ++m_BufferPos;

                if (m_StringBuffer.Length == m_BufferPos)
                {
                    string message = Encoding.Unicode.GetString(m_StringBuffer);
                    ProcessMessage(message);
                    // Resetting the buffer to null switches the reader back to collecting the next
                    // 4-byte length.
                    m_StringBuffer = null;
                    m_BufferPos = 0;
                }
            }

            private void ProcessLengthByte(byte p)
            {
                m_LengthBuffer[m_BufferPos] = p;
                ++m_BufferPos;

                if (m_BufferPos == m_LengthBuffer.Length)
                {
                    int length = BitConverter.ToInt32(m_LengthBuffer, 0);
                    m_StringBuffer = new byte[length];
                    m_BufferPos = 0;
                }
            }

            /// <summary>
            /// PROGRESS becomes a progress entry carrying only the location. WARN and ERROR become
            /// import entries whose Location is the whole message and whose Details is the third
            /// part. The severity match is case-sensitive; anything else, or a message without a
            /// separator, goes only to the error log.
            /// </summary>
            private static void ProcessMessage(string message)
            {
                string severity, location, details;
                if (SplitMessage(message, out severity, out location, out details))
                {
                    switch (severity)
                    {
                        case "PROGRESS":
                            ImportLog.Write(new LogEntry(ImportIssue.CmbImportProgress, Severity.Info)
                                            {
                                                Location = location,
                                            });
                            return;

                        case "WARN":
                            ImportLog.Write(new LogEntry(ImportIssue.CmbImport, Severity.Warn)
                                            {
                                                Location = message,
                                                Details = details,
                                            });
                            return;

                        case "ERROR":
                            ImportLog.Write(new LogEntry(ImportIssue.CmbImport, Severity.Error)
                                            {
                                                Location = message,
                                                Details = details,
                                            });
                            return;
                    }
                }

                // unknown log entry - this should never happen
                string unknownMessage = "unknown CMB restore log message: " + message;
                s_Log.Error(unknownMessage);
            }

            /// <summary>
            /// Splits at most twice on ":::" and trims each part. For example, "WARN ::: seq :::
            /// text" gives severity "WARN", location "seq" and details "text". Any further ":::"
            /// stays inside details. Without any separator, false is returned with all three
            /// outputs empty.
            /// </summary>
            private static bool SplitMessage(string message, out string severity, out string location, out string details)
            {
                severity = string.Empty;
                location = string.Empty;
                details = string.Empty;

                int sepPos1 = message.IndexOf(":::", StringComparison.OrdinalIgnoreCase);
                if (sepPos1 == -1)
                {
                    return false;
                }

                // first element is always severity (PROGRESS, WARN, ERROR)
                severity = message.Substring(0, sepPos1).Trim();

                // The search starts 3 characters after the first separator, skipping its length.
                int sepPos2 = message.IndexOf(":::", sepPos1 + 3, StringComparison.OrdinalIgnoreCase);
                if (sepPos2 == -1)
                {
                    // progress log entries have two elements: severity and location
                    location = message.Substring(sepPos1 + 3).Trim();
                }
                else
                {
                    // warn and error log entries have three elements: sevierty, location, details
                    location = message.Substring(sepPos1 + 3, sepPos2 - sepPos1 - 3).Trim();
                    details = message.Substring(sepPos2 + 3).Trim();
                }

                return true;
            }

            private readonly FileStream m_FileStream;
            private int m_BufferPos;
            private byte[] m_StringBuffer;
            private readonly byte[] m_LengthBuffer = new byte[4];
        }

        /// <summary>
        /// Runs the SDK restore into the temporary data source. The log file is created empty as
        /// soon as the worker is constructed, so a reader can open it. The cancel file is only a
        /// path until Cancel creates it; the restore is given that name to watch.
        /// </summary>
        private class RestoreWorker
        {
            public RestoreWorker(TemporaryChromeleon6DataSource dataSource, string cmbFileName, IList<string> selectedMonikers = null)
            {
                if (dataSource == null)
                {
                    throw new ArgumentNullException("dataSource");
                }
                if (String.IsNullOrEmpty(cmbFileName))
                {
                    throw new ArgumentNullException("cmbFileName");
                }

                m_DataSource = dataSource;
                m_CmbFileName = cmbFileName;
                m_SelectedMonikers = selectedMonikers;
                LogFileName = Path.Combine(dataSource.DatabaseFolderPath, "cmb-import.log");
                CreateFile(LogFileName);
                m_CancelFileName = Path.Combine(dataSource.DatabaseFolderPath, "import-cancelled");
            }

            public string LogFileName { get; private set; }

            public bool IsCancelled { get; private set; }

            /// <summary>
            /// Called on the worker thread. The SDK objects are released in the finally block
            /// whether the restore succeeds or throws. Existing items are always overwritten; the
            /// numeric flag arguments are passed as they stand.
            /// </summary>
            public void DoRestore()
            {
                CmObjLocation location = null;
                CmStringCollection selectedMonikerCollection = null;
                ICmRestore cmRestore = null;
                try
                {
                    cmRestore = new CmRestoreClass();
                    cmRestore.SetCancelFileName(m_CancelFileName);
                    cmRestore.SetLogFileName(LogFileName);

                    location = m_DataSource.CreateCm6ObjectLocation();
                    if (m_SelectedMonikers != null)
                    {
                        selectedMonikerCollection = new CmStringCollectionClass();
                        foreach (var moniker in m_SelectedMonikers)
                        {
                            selectedMonikerCollection.AddItem(moniker, -1);
                        }
                        cmRestore.SelectiveRestore(
                            m_CmbFileName,
                            location,
                            selectedMonikerCollection,
                            null,
                            0x1,
                            CmOverwriteMode.cm_ovr_Overwrite);
                    }
                    else
                    {
                        cmRestore.Restore(
                            m_CmbFileName,
                            location,
                            null,
                            1,
                            CmOverwriteMode.cm_ovr_Overwrite);
                    }
                }
                finally
                {
                    MappingHelper.SafeReleaseComObject(cmRestore);
                    MappingHelper.SafeReleaseComObject(location);
                    MappingHelper.SafeReleaseComObject(selectedMonikerCollection);
                }
            }

            /// <summary>
            /// Called from the polling thread while DoRestore runs on the worker thread. Repeated
            /// calls create the marker file only once.
            /// </summary>
            public void Cancel()
            {
                if (!IsCancelled)
                {
                    CreateFile(m_CancelFileName);
                    IsCancelled = true;
                }
            }

            /// <summary>
            /// File.CreateText creates the file or truncates an existing one, so each new worker
            /// starts with an empty log.
            /// </summary>
            private static void CreateFile(string filename)
            {
                using (File.CreateText(filename))
                {
                    // create a new file
                }
            }

            private readonly TemporaryChromeleon6DataSource m_DataSource;
            private readonly string m_CmbFileName;
            private readonly IList<string> m_SelectedMonikers;
            private readonly string m_CancelFileName;
        }
    }
}
