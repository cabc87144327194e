/*
 * Routes raw-file service requests to per-datasource objects kept in a process-wide registry,
 * keyed by the upper-cased datasource name. A lazily created singleton owns that registry and a
 * second map of schema versions. Install and uninstall commands change both maps under one static
 * lock. Most data operations check their command, look the datasource up by name (throwing
 * RawFileServerException if it is not installed) and hand the call to it unchanged. The statistic
 * query groups files by datasource and reports files of unknown datasources with an error code
 * instead of failing. A separate access test creates and deletes a folder and a file under a root
 * path, and Dispose disposes every installed datasource and empties the registry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.RawFileService.Replication;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.RawFileServer;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.RawData;
using log4net;
using RawFileService = Mivotor.Chromeleon.Data.Common.RawFileService;


namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    /// <summary>
    /// Holds the installed datasources and their schema versions, and forwards each request to the
    /// datasource named in it.
    /// </summary>
    public class RawFileServerCoreModule : IDisposable
    {
        /// <summary>
        /// Logger used for install diagnostics, including the error logged when a datasource is
        /// re-installed at a different location.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());
        /// <summary>
        /// Substituted by UpdateSchemaInfo when an install arrives without a schema version, so
        /// every stored entry has a non-null version to compare against.
        /// </summary>
        internal static readonly Version SchemaVersionBeforeSchemaVersionPublishing = new Version(7, 1, 0, 855);
        /// <summary>
        /// Re-exposes SchemaVersions.VersionWithCompressedAuditTrail under this class for other
        /// internal callers.
        /// </summary>
        internal static readonly Version SchemaVersionWithCompressedAudittrails = SchemaVersions.VersionWithCompressedAuditTrail;
        /// <summary> the last assembly version 7.1 before new pzw versioning scheme was introduced</summary>
        internal static readonly Version  AssemblyVersion7_1_1_Final = new Version(7, 1, 1, 1127);

        /// <summary>
        /// Loaded once by the static initializer and shared by every instance; if Load throws, the
        /// first use of this class fails with a type initialization error.
        /// </summary>
        private static readonly RawFileServerConfiguration s_Configuration = RawFileServerConfiguration.Load();

        /// <summary>
        /// Read-only access to the configuration loaded at type initialization.
        /// </summary>
        internal static RawFileServerConfiguration Configuration
        {
            get { return s_Configuration; }
        }

        /// <summary>
        /// Backing field of the singleton; it can be replaced through the Instance setter and is
        /// cleared by ShutDown.
        /// </summary>
        private static RawFileServerCoreModule s_Instance;
        /// <summary>
        /// Guards creation and replacement of the singleton only; the registry maps use
        /// s_syncDataSources.
        /// </summary>
        private static readonly object s_SyncInstance = new object();

        /// <summary>
        /// The getter creates the module on first access under the lock, so concurrent first reads
        /// get the same object. The setter allows another instance, such as a subclass reached
        /// through the protected internal constructor, to be installed. Setting null makes the next
        /// read create a fresh, empty module.
        /// </summary>
        public static RawFileServerCoreModule Instance
        {
            get
            {
                lock (s_SyncInstance)
                {
                    if (s_Instance == null)
                    {
                        s_Instance = new RawFileServerCoreModule();
                    }
                    return s_Instance;
                }
            }
            set
            {
                lock (s_SyncInstance)
                {
                    s_Instance = value;
                }
            }
        }

        /// <summary>
        /// Detaches the current module so that the next Instance read builds a new, empty one, then
        /// disposes the detached module and with it all its datasources; with no module created,
        /// nothing happens.
        /// </summary>
        internal static void ShutDown()
        {
            // Copied to a local first so the field is already cleared when Dispose runs.
            var instance = s_Instance;
            s_Instance = null;
            if (instance != null)
            {
                instance.Dispose();
            }
        }

        /// <summary>
        ///    All datasources, that are currently discoverable.
        ///    Can be changed by service interface calls.
        ///    Key is datasource name.
        /// </summary>
        internal readonly Dictionary<string, InstalledDatasource> m_InstalledDatasources =
            new Dictionary<string, InstalledDatasource>();

        /// <summary>
        /// Highest schema version seen per upper-cased datasource name. UninstallDatasource and
        /// Dispose leave it untouched, so a datasource installed again keeps any version raised
        /// earlier, because UpdateSchemaInfo only ever raises it.
        /// </summary>
        internal readonly Dictionary<String, Version> m_SchemaVersions = new Dictionary<string, Version>();

        /// <summary>
        /// Starts with both maps empty; callers normally reach the module through Instance.
        /// </summary>
        protected internal RawFileServerCoreModule()
        {
        }

        /// <summary>
        /// Static, so one lock covers the maps of every instance, even after Instance is replaced.
        /// Monitor locks are re-entrant, which lets InstallDatasource hold it while calling
        /// TryGetDataSource, UpdateSchemaInfo and UninstallDatasource, which lock again.
        /// </summary>
        private static readonly object s_syncDataSources = new object();

        /// <summary>
        /// Removes the named datasource, disposes it and returns its discovery information, or null
        /// if it was not installed; the caller uses null versus non-null to set
        /// WasAlreadyInstalled.
        /// </summary>
        private DatasourceDiscoveryInformation UninstallDatasource(string name)
        {
            lock (s_syncDataSources)
            {
                var otherDataSource = TryGetDataSource(name);
                if (otherDataSource == null)
                {
                    return null;
                }

                // Upper-cased to match the form under which entries are stored.
                m_InstalledDatasources.Remove(name.ToUpperInvariant());

                // Read before Dispose so the returned information comes from a datasource that is
                // still live.
                var discoveryInformation = otherDataSource.DiscoveryInformation;
                otherDataSource.Dispose();
                return discoveryInformation;
            }
        }

        /// <summary>
        /// Looks up case-insensitively by upper-casing with the invariant culture, so "demo" and
        /// "Demo" both find the key "DEMO". It returns null when nothing is installed under the
        /// name; a null name fails at ToUpperInvariant.
        /// </summary>
        private InstalledDatasource TryGetDataSource(string name)
        {
            lock (s_syncDataSources)
            {
                name = name.ToUpperInvariant();

                if (!m_InstalledDatasources.ContainsKey(name))
                {
                    return null;
                }

                return m_InstalledDatasources[name];
            }
        }

        /// <summary>
        /// Like TryGetDataSource but throws RawFileServerException carrying the
        /// NonInstalledDataSource code; GetRawFileInformationList catches that exception type to
        /// fall back to per-file error entries.
        /// </summary>
        private InstalledDatasource GetDataSource(string name)
        {
            var result = TryGetDataSource(name);
            if (result == null)
            {
                throw new RawFileServerException(
                    string.Format(
                        Mivotor.Chromeleon.Data.RawFileServer.Properties.Resources.ERR_DATASOURCE_NOT_INSTALLED_1,
                        name), (int)RawFileStatisticErrorCode.NonInstalledDataSource);
            }
            return result;
        }

        public Version UpdateSchemaInfo(string name, Version version)
        {
            if (version == null)
            {
                // pzw version before 7.1 SP2 does not send schema version info with installation
                version = SchemaVersionBeforeSchemaVersionPublishing;
            }

            lock (s_syncDataSources)
            {
                var upperCaseName = name.ToUpperInvariant();

                Version savedVersion;
                var foundSchemaInfo = m_SchemaVersions.TryGetValue(upperCaseName, out savedVersion);
                if (!foundSchemaInfo
                    || version > savedVersion)
                {
                    // this is an update (eg schema version 7.1 >> 7.2) or
                    // first time pzw has been started after upgrading to 7.2
                    m_SchemaVersions[upperCaseName] = version;
                }

                // May be higher than the version passed in, and InstallDatasource builds the new
                // datasource with this value.
                return m_SchemaVersions[upperCaseName];
            }
        }

        /// <summary>
        /// Runs up to three phases in fixed order: optional uninstall, optional install, optional
        /// uninstall after install. All of it runs under one lock, so no other call sees a
        /// half-done state. WasAlreadyInstalled reports whether the datasource existed before the
        /// phase that decides it.
        /// </summary>
        public virtual RawFileService.InstallDatasourceResult InstallDatasource(
            RawFileService.InstallDatasourceCommand command)
        {
            // Throws ArgumentNullException before the lock is taken.
            RawFileServerCoreModule.CheckNotNull(command, "command");
            lock (s_syncDataSources)
            {
                var wasAlreadyInstalled = false;
                DatasourceDiscoveryInformation discoveryInformation = null;
                // Uninstalling first lets one command replace an installed datasource, including
                // its file system location, with the discovery information sent in the command.
                if (command.UninstallDatasource)
                {
                    discoveryInformation = UninstallDatasource(command.DatasourceName);
                    wasAlreadyInstalled = discoveryInformation != null;
                }

                if (command.InstallDatasource)
                {
                    discoveryInformation = command.Datasource;

                    // The install phase keys on the name in the discovery information, while both
                    // uninstall phases use command.DatasourceName.
                    var name = discoveryInformation.DatasourceName.ToUpperInvariant();
                    var otherDataSource = TryGetDataSource(name);
                    // if the server is shared by Chromeleon and PzW it happens quite often
                    // that pzw installs an already installed data source because Chromeleon
                    // shut down all the time
                    if (otherDataSource == null)
                    {
                        // The stored version may be higher than the one sent, for example after an
                        // earlier install reported a newer schema.
                        var schemaVersion = this.UpdateSchemaInfo(
                            discoveryInformation.DatasourceName,
                            discoveryInformation.SchemaVersion);

                        var dataSource = new InstalledDatasource(discoveryInformation, schemaVersion);
                        // Cannot collide, because TryGetDataSource returned null under the same
                        // lock.
                        this.m_InstalledDatasources.Add(name, dataSource);
                        s_Log.DebugFormat(
                            "adding InstalledDatasource {0}, schema {1}",
                            dataSource.Name,
                            dataSource.SchemaVersion);
                    }
                    else
                    {
                        // datasource already installed
                        // check paths
                        if (String.Compare(
                                otherDataSource.FileSystemLocation,
                                discoveryInformation.FileSystemRoot,
                                StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            // Re-installing under the same name with another root is refused: the
                            // error is logged with the server machine name and then thrown without
                            // it. The existing entry stays in place, and the lock statement
                            // releases the lock as the exception leaves.
                            s_Log.ErrorFormat(
                                CultureInfo.CurrentCulture,
                                Mivotor.Chromeleon.Data.RawFileServer.Properties.Resources.
                                    ERR_DATASOURCE_INSTALLED_DIFFERENT_LOCATION_3
                                + " on server machine '{3}' ",
                                otherDataSource.Name,
                                otherDataSource.FileSystemLocation,
                                discoveryInformation.FileSystemRoot,
                                Environment.MachineName);
                            throw new InvalidOperationException(
                                string.Format(
                                    CultureInfo.CurrentCulture,
                                    Mivotor.Chromeleon.Data.RawFileServer.Properties.Resources.
                                        ERR_DATASOURCE_INSTALLED_DIFFERENT_LOCATION_3,
                                    otherDataSource.Name,
                                    otherDataSource.FileSystemLocation,
                                    discoveryInformation.FileSystemRoot));
                        }
                        // version might have changed, eg lib install
                        this.UpdateSchemaInfo(
                            discoveryInformation.DatasourceName,
                            discoveryInformation.SchemaVersion);
                    }

                    // Overwrites the value from the uninstall phase. Example: with both uninstall
                    // and install set on an installed datasource, the uninstall removes it, so the
                    // lookup here finds nothing and the flag ends up false.
                    wasAlreadyInstalled = otherDataSource != null;
                }

                // in order to not leave any traces in the discover... dialog
                if (command.UninstallDatasourceAfterInstallation)
                {
                    // in case there was an exception during installation
                    //
                    // Both Install and Uninstall Datasource cause dropping the Datasource-Object Server-Side.
                    // The Datasource object contains the schema version which is computed during the first call
                    // to GetDatasourceInformation. If the Datasource object is constructed from the directory info, 
                    // the schemaversion is always the assembly version of the raw file server.
                    // Therefore it is necessary to send the schemaversion in the discovery information.
                    // It does not matter wether the schemaversion is sent while installing or un-installing.
                    //
                    // So its done this way in order to return the discovery information as if only the 
                    // ui-originated part of this method is executed
                    discoveryInformation = UninstallDatasource(command.DatasourceName);
                    // When the install phase ran, its flag is kept; otherwise the flag reports
                    // whether this removal found a datasource.
                    if (!command.InstallDatasource)
                    {
                        wasAlreadyInstalled = discoveryInformation != null;
                    }
                }

                // keep in mind: it should even work if the discoveryInformation is null since
                // the caller only knows the datasource name
                return new RawFileService.InstallDatasourceResult(discoveryInformation) {WasAlreadyInstalled = wasAlreadyInstalled};
            }
        }

        /// <summary>
        /// Turns a RawFileServerException from the probe into a failed result carrying all nested
        /// messages; exceptions of other types, such as ArgumentNullException from the checks,
        /// reach the caller.
        /// </summary>
        public virtual AccessTestResult TestAccess(AccessTestCommand command)
        {
            RawFileServerCoreModule.CheckNotNull(command, "command");
            RawFileServerCoreModule.CheckNotNull(command.DiscoveryInformation, "command.DiscoveryInformation");
            try
            {
                TestAccess(command.DiscoveryInformation.FileSystemRoot);
                return new AccessTestResult(true);
            }
            catch (RawFileServerException e)
            {
                return new AccessTestResult(ExceptionExtensions.GetAllMessages(e));
            }
        }

        /// <summary>
        /// Probes the root by creating and deleting a folder, then creating, writing and deleting a
        /// file. Each step wraps its failure in a RawFileServerException with a step-specific
        /// message, so the caller learns which operation was refused.
        /// </summary>
        private static void TestAccess(string fileSystemRoot)
        {
            // Base64 of the 16 GUID bytes is 24 characters ending in padding. The first 12
            // characters hold 72 random bits and no padding, which keeps the names unique per
            // call.
            var numSaltChars = 12;
            var salt = Guid.NewGuid().ToByteArray();
            // '/' is a path separator, so it is replaced to keep the name a single path component;
            // '+' is a legal file name character and stays.
            var validBase64String = Convert.ToBase64String(salt).Substring(0, numSaltChars).Replace('/', '_');
            var accessTest = "AccessTest" + validBase64String + ".tmp";
            // Different prefix and no extension, so the folder name never equals the file name.
            var accessTest2 = "AccessTest2" + validBase64String;

            // Checked before any disk access, so a null or empty root fails without touching the
            // file system.
            CheckNotNullOrEmpty(fileSystemRoot, "fileSystemRoot");

            String folder;
            try
            {
                folder = Path.Combine(fileSystemRoot, accessTest2);
                // The random name makes the folder new, so a successful create shows permission to
                // create folders.
                Directory.CreateDirectory(folder);
            }
            catch (Exception e)
            {
                throw new RawFileServerException(Mivotor.Chromeleon.Data.RawFileServer.Properties.Resources.ERR_CREATE_FOLDER_FAILED, e);
            }
            try
            {
                // Non-recursive delete of the empty folder just created.
                Directory.Delete(folder);
            }
            catch (Exception e)
            {
                throw new RawFileServerException(Mivotor.Chromeleon.Data.RawFileServer.Properties.Resources.ERR_DELETE_FOLDER_FAILED, e);
            }

            String fileName;
            try
            {
                fileName = Path.Combine(fileSystemRoot, accessTest);
                // FileMode.Create creates the file or truncates an existing one; ReadWrite access
                // needs write permission on the root.
                using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                {
                    // The bytes are only written, never read back; success of the write is what
                    // the probe checks.
                    byte[] data = {3, 1, 4, 1, 5, 9, 2, 6, 5};
                    fileStream.Write(data, 0, data.Length);
                    fileStream.Close();
                }
            }
            catch (Exception e)
            {
                throw new RawFileServerException(Mivotor.Chromeleon.Data.RawFileServer.Properties.Resources.ERR_WRITE_FILE_FAILED, e);
            }
            try
            {
                // Deleting the file shows delete permission for files, separate from the folder
                // check above.
                File.Delete(fileName);
            }
            catch (Exception e)
            {
                throw new RawFileServerException(Mivotor.Chromeleon.Data.RawFileServer.Properties.Resources.ERR_DELETE_FILE_FAILED, e);
            }
        }

        /// <summary>
        /// Checks the command, its file identification and datasource name, then passes the whole
        /// command to the datasource, which produces the result; most methods below follow this
        /// pattern.
        /// </summary>
        public Mivotor.Chromeleon.Data.Common.RawFileService.GetFileInformationResult GetFileInformation(
            RawFileService.GetFileInformationCommand command)
        {
            RawFileServerCoreModule.CheckNotNull(command, "command");
            RawFileServerCoreModule.CheckNotNull(command.WhichFile, "command.WhichFile");
            RawFileServerCoreModule.CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            var dataSource = this.GetDataSource(command.WhichFile.Datasource);

            return dataSource.GetFileInformation(command);
        }

        /// <summary>
        /// Only file is checked here; a missing datasource name is caught by the lookup in
        /// GetDataSource.
        /// </summary>
        public FileInformation GetFileInfo(
            FileIdentification file,
            Guid transactionId,
            bool performRawFileVerification)
        {
            CheckNotNull(file, "file");

            var dataSource = GetDataSource(file.Datasource);
            return dataSource.GetFileInfo(
                file,
                transactionId,
                performRawFileVerification);
        }

        /// <summary>
        /// Checks only file before the lookup; formats, the original-data flag and verification are
        /// passed to the datasource unchanged.
        /// </summary>
        public GetSignalInformationResult GetSignalInformation(
            FileIdentification file, System.Guid transactionId, SignalFormats signalFormats, bool forceOriginal, bool performRawFileVerification)
        {
            RawFileServerCoreModule.CheckNotNull(file, "file");
            var dataSource = GetDataSource(file.Datasource);
            return dataSource.GetSignalInformation(file, transactionId, signalFormats, forceOriginal,
                                                   performRawFileVerification);
        }

        /// <summary>
        /// Reads up to maxNumberOfBytes from startPosition within the given transaction; range
        /// limits are enforced by the datasource, not here.
        /// </summary>
        public virtual byte[] GetFileData(RawFileService.FileIdentification file, long startPosition,
                                          long maxNumberOfBytes, System.Guid transactionId)
        {
            RawFileServerCoreModule.CheckNotNull(file, "file");
            RawFileServerCoreModule.CheckNotNullOrEmpty(file.Datasource, "file.Datasource");

            var dataSource = GetDataSource(file.Datasource);

            return dataSource.GetFileData(file, startPosition, maxNumberOfBytes, transactionId);
        }

        /// <summary>
        /// Wraps the array in a MemoryStream so that one stream overload does the work; a null
        /// array makes the MemoryStream constructor throw ArgumentNullException before the file
        /// checks.
        /// </summary>
        public virtual void AddFileData(RawFileService.FileIdentification file, byte[] data, ref System.Guid transactionId)
        {
            var dataStream = new MemoryStream(data);
            AddFileData(file, dataStream, ref transactionId);
        }

        /// <summary>
        /// The ref parameter lets the datasource hand a transaction id back to the caller for the
        /// following calls in the same transaction.
        /// </summary>
        public virtual void AddFileData(
            RawFileService.FileIdentification file,
            Stream dataStream,
            ref Guid transactionId)
        {
            CheckNotNull(file, "file");
            CheckNotNullOrEmpty(file.Datasource, "file.Datasource");

            var dataSource = GetDataSource(file.Datasource);

            dataSource.AddFileData(file, dataStream, ref transactionId);
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#", Justification = "the corresponding WCF interface is set in stone")]
        public void AddSpectra(RawFileService.FileIdentification file, RawFileService.FileSpectrumData[] spectrumData,
                               ref System.Guid transactionId)
        {
            // spectrumData is not checked here; it goes to the datasource as received.
            RawFileServerCoreModule.CheckNotNull(file, "file");
            RawFileServerCoreModule.CheckNotNullOrEmpty(file.Datasource, "file.Datasource");

            var dataSource = GetDataSource(file.Datasource);

            dataSource.AddSpectra(file, spectrumData, ref transactionId);
        }

        /// <summary>
        /// Index bounds are passed unchanged; their order and range are left to the datasource.
        /// </summary>
        public RawFileService.FileSpectrumData[] GetSpectraByIndexRange(RawFileService.FileIdentification file, int indexFrom,
                                                                        int indexTo, System.Guid transactionId)
        {
            RawFileServerCoreModule.CheckNotNull(file, "file");
            RawFileServerCoreModule.CheckNotNullOrEmpty(file.Datasource, "file.Datasource");

            var dataSource = GetDataSource(file.Datasource);
            return dataSource.GetSpectraByIndexRange(file, indexFrom, indexTo, transactionId);
        }

        /// <summary>
        /// Selects spectra by retention time; the bounds are passed unchanged.
        /// </summary>
        public RawFileService.FileSpectrumData[] GetSpectraByRetentionTimeRange(RawFileService.FileIdentification file,
                                                                                double timeFrom, double timeTo,
                                                                                System.Guid transactionId)
        {
            RawFileServerCoreModule.CheckNotNull(file, "file");
            RawFileServerCoreModule.CheckNotNullOrEmpty(file.Datasource, "file.Datasource");

            var dataSource = GetDataSource(file.Datasource);
            return dataSource.GetSpectraByRetentionTimeRange(
                file,
                timeFrom,
                timeTo,
                transactionId);
        }

        /// <summary>
        /// indexes is not checked here and goes to the datasource as received.
        /// </summary>
        public RawFileService.FileSpectrumData[] GetSpectraByIndexes(RawFileService.FileIdentification file, int[] indexes,
                                                                     System.Guid transactionId)
        {
            RawFileServerCoreModule.CheckNotNull(file, "file");
            RawFileServerCoreModule.CheckNotNullOrEmpty(file.Datasource, "file.Datasource");

            var dataSource = GetDataSource(file.Datasource);
            return dataSource.GetSpectraByIndexes(file, indexes, transactionId);
        }

        /// <summary>
        /// Same pattern as GetFileInformation, returning spectrum information for the file.
        /// </summary>
        public RawFileService.GetSpectraInformationResult GetSpectraInformation(RawFileService.GetSpectraInformationCommand command)
        {
            RawFileServerCoreModule.CheckNotNull(command, "command");
            RawFileServerCoreModule.CheckNotNull(command.WhichFile, "command.WhichFile");
            RawFileServerCoreModule.CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.GetSpectraInformation(command);
        }

        /// <summary>
        /// Uses command.Datasource directly rather than a file identification.
        /// </summary>
        public CreateFileResult CreateFile(CreateFileCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNullOrEmpty(command.Datasource, "command.Datasource");
            var dataSource = GetDataSource(command.Datasource);
            return dataSource.CreateFile(command);
        }

        /// <summary>
        /// Replication commands name the datasource through DataSourceName; the lock object comes
        /// from the datasource.
        /// </summary>
        internal ReplicationLock AcquireReplicationLock(AcquireReplicationLockCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNullOrEmpty(command.DataSourceName, "command.DataSourceName");
            var dataSource = GetDataSource(command.DataSourceName);
            return dataSource.AcquireReplicationLock(command);
        }

        /// <summary>
        /// Besides the datasource name, the payload must be non-null before the datasource is
        /// looked up.
        /// </summary>
        public AddTempFileDataResult AddTempFileData(Mivotor.Chromeleon.Data.Common.RawFileService.Replication.AddTempFileDataCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNullOrEmpty(command.DataSourceName, "command.DataSourceName");
            CheckNotNull(command.Data, "command.Data");
            var dataSource = GetDataSource(command.DataSourceName);
            return dataSource.AddTempFileData(command);
        }

        /// <summary>
        /// Same checks as AddTempFileData, with spectra as the payload.
        /// </summary>
        public AddTempSpectraResult AddTempSpectra(AddTempSpectraCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNullOrEmpty(command.DataSourceName, "command.DataSourceName");
            CheckNotNull(command.Data, "command.Data");
            var dataSource = GetDataSource(command.DataSourceName);
            return dataSource.AddTempSpectra(command);
        }

        /// <summary>
        /// The read-only temp-data queries below check only the command and datasource name before
        /// delegating.
        /// </summary>
        public GetTempSpectraResult GetTempSpectra(GetTempSpectraCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNullOrEmpty(command.DataSourceName, "command.DataSourceName");
            var dataSource = GetDataSource(command.DataSourceName);
            return dataSource.GetTempSpectra(command);
        }

        public GetTempFileDataResult GetTempFileData(GetTempFileDataCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNullOrEmpty(command.DataSourceName, "command.DataSourceName");
            var dataSource = GetDataSource(command.DataSourceName);
            return dataSource.GetTempFileData(command);
        }

        public GetTempFileInformationResult GetTempFileInformation(GetTempFileInformationCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNullOrEmpty(command.DataSourceName, "command.DataSourceName");
            var dataSource = GetDataSource(command.DataSourceName);
            return dataSource.GetTempFileInformation(command);
        }

        public GetTempSpectraInformationResult GetTempSpectraInformation(GetTempSpectraInformationCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNullOrEmpty(command.DataSourceName, "command.DataSourceName");
            var dataSource = GetDataSource(command.DataSourceName);
            return dataSource.GetTempSpectraInformation(command);
        }

        /// <summary>
        /// Removal of temp data is delegated the same way; what is removed is decided by the
        /// datasource.
        /// </summary>
        public RemoveTempDataResult RemoveTempData(RemoveTempDataCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNullOrEmpty(command.DataSourceName, "command.DataSourceName");
            var dataSource = GetDataSource(command.DataSourceName);
            return dataSource.RemoveTempData(command);
        }

        /// <summary>
        /// Same checks as the other per-file commands, then the datasource performs the delete.
        /// </summary>
        internal DeleteFileResult DeleteFile(DeleteFileCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");
            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.DeleteFile(command);
        }

        /// <summary>
        /// Needs no datasource lookup. The list is built only when requested, otherwise
        /// InstalledDatasources keeps its default. It is copied under the lock, because a
        /// concurrent install changing the dictionary during enumeration would make the enumeration
        /// throw.
        /// </summary>
        public RawFileService.GetServerInformationResult GetServerInformation(
            RawFileService.GetServerInformationCommand command)
        {
            RawFileServerCoreModule.CheckNotNull(command, "command");

            GetServerInformationResult result = new RawFileService.GetServerInformationResult();
            if (command.IncludeDatasourceList)
            {
                lock (s_syncDataSources)
                {
                    List<DatasourceDiscoveryInformation> datasources = new List<DatasourceDiscoveryInformation>();
                    foreach (KeyValuePair<string, InstalledDatasource> item in this.m_InstalledDatasources)
                    {
                        InstalledDatasource dataSource = item.Value;
                        datasources.Add(dataSource.DiscoveryInformation);
                    }
                    result.InstalledDatasources = datasources;
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike most methods, an unknown datasource yields a result flagged as not installed
        /// instead of an exception, echoing the name exactly as requested rather than upper-cased.
        /// </summary>
        internal RawFileService.GetDatasourceInformationResult GetDatasourceInformation(RawFileService.GetDatasourceInformationCommand command)
        {
            RawFileServerCoreModule.CheckNotNull(command, "command");
            RawFileServerCoreModule.CheckNotNullOrEmpty(command.Datasource, "command.Datasource");

            var dataSource = TryGetDataSource(command.Datasource);
            if (dataSource != null)
            {
                return dataSource.GetDatasourceInformation(command);
            }

            return new GetDatasourceInformationResult
                {
                    Datasource = command.Datasource,
                    DatasourceIsInstalled = false
                };
        }

        /// <summary>
        /// Ends the transaction on the named datasource; the command identifies which transaction.
        /// </summary>
        public RawFileService.FinishTransactionResult FinishTransaction(RawFileService.FinishTransactionCommand command)
        {
            RawFileServerCoreModule.CheckNotNull(command, "command");
            RawFileServerCoreModule.CheckNotNullOrEmpty(command.Datasource, "command.Datasource");

            var dataSource = GetDataSource(command.Datasource);

            return dataSource.FinishTransaction(
                command);
        }

        /// <summary>
        /// Same checks as GetFileInformation; the hash is computed by the datasource.
        /// </summary>
        public virtual RawFileService.GetDataHashResult GetDataHash(RawFileService.GetDataHashCommand command)
        {
            RawFileServerCoreModule.CheckNotNull(command, "command");
            RawFileServerCoreModule.CheckNotNull(command.WhichFile, "command.WhichFile");
            RawFileServerCoreModule.CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.GetDataHash(command);
        }

        /// <summary>
        /// Groups the requested files by datasource, asks each group's datasource for its entries
        /// and flattens them into one list. Example: files A1 and A2 in installed "A" and B1 in
        /// unknown "B" give A's entries plus B1 marked NonInstalledDataSource.
        /// </summary>
        internal GetStatisticResult GetStatistic(GetStatisticCommand getStatisticCommand)
        {
            RawFileServerCoreModule.CheckNotNull(getStatisticCommand, "getStatisticCommand");
            RawFileServerCoreModule.CheckNotNull(getStatisticCommand.WhichFiles, "command.WhichFiles");

            var whichFileDictionary = SeparateFileListOfDifferentDataSources(getStatisticCommand.WhichFiles);

            // ToList forces every group to be evaluated here, inside the method.
            var resultList = whichFileDictionary.Values.SelectMany(GetRawFileInformationList).ToList();
            GetStatisticResult dataset = RawFileService.GetStatisticResult.Create(
                resultList);

            return dataset;
        }

        /// <summary>
        /// Groups by the datasource string exactly as given, so "lab" and "LAB" form separate
        /// groups even though both resolve to one installed datasource; a null name makes the
        /// dictionary throw ArgumentNullException.
        /// </summary>
        private static Dictionary<string, List<FileIdentificationExtended>> SeparateFileListOfDifferentDataSources(
            IEnumerable<FileIdentificationExtended> whichFiles)
        {
            var whichFileDictionary = new Dictionary<string, List<FileIdentificationExtended>>();
            foreach (var whichFile in whichFiles)
            {
                var datasource = whichFile.Datasource;
                if (whichFileDictionary.ContainsKey(datasource))
                {
                    whichFileDictionary[datasource].Add(whichFile);
                }
                else
                {
                    whichFileDictionary.Add(datasource, new List<FileIdentificationExtended> {whichFile});
                }
            }
            return whichFileDictionary;
        }

        /// <summary>
        /// Uses the first file's datasource name for the whole group; every group holds at least
        /// one file, because each list is created with its first element.
        /// </summary>
        private IEnumerable<RawFileInformation> GetRawFileInformationList(List<FileIdentificationExtended> fileListOfOneDataSource)
        {
            IEnumerable<RawFileInformation> result;
            var datasource = fileListOfOneDataSource.FirstOrDefault();
            try
            {
                InstalledDatasource dataSource = GetDataSource(datasource.Datasource);
                result = dataSource.GetRawFileInformationList(fileListOfOneDataSource);
            }
            catch (RawFileServerException)
            {
                result = fileListOfOneDataSource.Select(GetRawFileInformationOfUninstalledDataSource).ToList();
            }

            return result;
        }

        /// <summary>
        /// Builds an entry from the file identification with only the error code set.
        /// </summary>
        private static RawFileInformation GetRawFileInformationOfUninstalledDataSource(FileIdentificationExtended whichFile)
        {
            var rawFileInformation = new RawFileInformation(whichFile)
            {
                ErrorCode = RawFileStatisticErrorCode.NonInstalledDataSource
            };
            return rawFileInformation;
        }

        /// <summary>
        /// Mass-spectrometry file information, delegated after the usual file identification
        /// checks.
        /// </summary>
        public MSFileInformationResult GetMSFileInformation(MSFileInformationCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            InstalledDatasource dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.GetMSFileInformation(command);
        }

        /// <summary>
        /// Extracts one signal as described by the command on the named datasource.
        /// </summary>
        public virtual MSSignal ExtractSignal(ExtractSignalCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            InstalledDatasource dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.ExtractSignal(command);
        }

        /// <summary>
        /// Returns whatever sequence the datasource produces for several signals at once.
        /// </summary>
        public virtual IEnumerable<MSSignal> ExtractSignals(ExtractSignalsCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            InstalledDatasource dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.ExtractSignals(command);
        }

        /// <summary>
        /// Scan extractions additionally require a device identification.
        /// </summary>
        public ExtractAverageScanResult ExtractAverageScan(ExtractAverageScanCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");
            CheckNotNull(command.DeviceIdentification, "command.DeviceIdentification");

            InstalledDatasource dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.ExtractAverageScan(command);
        }

        /// <summary>
        /// Delegates to the datasource's ExtractScans method.
        /// </summary>
        public ExtractScanResult ExtractScan(ExtractScanCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");
            CheckNotNull(command.DeviceIdentification, "command.DeviceIdentification");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.ExtractScans(command);
        }

        /// <summary>
        /// Same checks as ExtractScan; the datasource picks the nearest scan.
        /// </summary>
        public NearestScanResult ExtractNearestScan(NearestScanCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");
            CheckNotNull(command.DeviceIdentification, "command.DeviceIdentification");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.ExtractNearestScan(command);
        }

        /// <summary>
        /// Also requires a scan filter, which the datasource applies to choose the scans.
        /// </summary>
        public ExtractScanResult ExtractScansByFilter(ExtractScansByFilterCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");
            CheckNotNull(command.DeviceIdentification, "command.DeviceIdentification");
            CheckNotNull(command.ScanFilter, "command.ScanFilter");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.ExtractScansByFilter(command);
        }

        /// <summary>
        /// Tune data, instrument method and instrument information below need only the file
        /// identification checks.
        /// </summary>
        public GetTuneDataResult GetTuneData(GetTuneDataCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.GetTuneData(command);
        }

        public GetInstrumentMethodResult GetInstrumentMethod(GetInstrumentMethodCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.GetInstrumentMethod(command);
        }

        public GetInstrumentInformationResult GetInstrumentInformation(GetInstrumentInformationCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.GetInstrumentInformation(command);
        }

        /// <summary>
        /// Status log of the file, delegated after the usual checks.
        /// </summary>
        public GetStatusLogResult GetStatusLog(GetStatusLogCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.GetStatusLog(command);
        }

        /// <summary>
        /// Reduced file and instrument information, delegated the same way.
        /// </summary>
        public SlimFileInformationResult GetSlimFileInformation(SlimFileInformationCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.GetSlimFileInformation(command);
        }

        public SlimInstrumentInformationResult GetSlimInstrumentInformation(SlimInstrumentInformationCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.GetSlimInstrumentInformation(command);
        }

        /// <summary>
        /// No device identification is required here, unlike the other scan extractions.
        /// </summary>
        public LatestScanResult ExtractLatestScan(LatestScanCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.ExtractLatestScan(command);
        }

        /// <summary>
        /// Requires a device identification like the other scan extractions.
        /// </summary>
        public ExtractScanStatisticsResult ExtractScanStatistics(ExtractScanStatisticsCommand command)
        {
            CheckNotNull(command, "command");
            CheckNotNull(command.WhichFile, "command.WhichFile");
            CheckNotNullOrEmpty(command.WhichFile.Datasource, "command.WhichFile.Datasource");
            CheckNotNull(command.DeviceIdentification, "command.DeviceIdentification");

            var dataSource = GetDataSource(command.WhichFile.Datasource);
            return dataSource.ExtractScanStatistics(command);
        }

        /// <summary>
        /// Standard dispose pattern; a second call finds the registry already empty and does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false nothing happens. Otherwise every datasource is disposed and the
        /// registry cleared under the lock; schema versions are kept.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (s_syncDataSources)
                {
                    foreach (KeyValuePair<string, InstalledDatasource> item in this.m_InstalledDatasources)
                    {
                        InstalledDatasource dataSource = item.Value;
                        dataSource.Dispose();
                    }
                    this.m_InstalledDatasources.Clear();
                }
            }
        }

        /// <summary>
        /// Exposes the live registry dictionary, not a copy and without locking.
        /// </summary>
        internal Dictionary<string, InstalledDatasource> Unittest_Datasources
        {
            get { return m_InstalledDatasources; }
        }

        /// <summary>
        /// Sets the version unconditionally, unlike UpdateSchemaInfo, which only raises it, so a
        /// lower version can be stored.
        /// </summary>
        internal void Unittest_SetSchemaInfo(string name, Version version)
        {
            lock (s_syncDataSources)
            {
                var upperCaseName = name.ToUpperInvariant();
                m_SchemaVersions[upperCaseName] = version;
            }
        }

        /// <summary>
        /// Throws ArgumentNullException named after the checked expression.
        /// </summary>
        internal static void CheckNotNull(object o, string name)
        {
            if (o == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// Empty strings are rejected together with null, through
        /// StringArgumentNullOrEmptyException.
        /// </summary>
        private static void CheckNotNullOrEmpty(string argument, string name)
        {
            if (string.IsNullOrEmpty(argument))
            {
                throw new StringArgumentNullOrEmptyException(name);
            }
        }
    }
}
