/*
 * Keeps one open file entity per file identification for a datasource, so repeated requests reuse
 * the same entity instead of reopening the file. Callers get entities through GetOrOpenEntity,
 * CreateEntity or GetOrOpenRawFileEntity. Under the cache lock, these pick an entity class from
 * the requested file type and extended type, or from the file's content, register it, and wrap it
 * in an EntityHandle. CleanUp closes idle expired entities and, when process virtual memory is
 * over the configured threshold, idle MSRawFile entities oldest first. Closing only tries each
 * entity's own lock, so entities busy on another thread stay open. Dispose closes everything that
 * is cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.RawData;
using log4net;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles
{
    internal class EntityCache : IDisposable
    {
        internal const int FILE_CLOSE_DELAY_SEC = 90;

        private readonly InstalledDatasource m_Datasource;

        /// <summary>
        /// Values are stored under the entity's own FileId. That FileId is a copy of the requested
        /// id whose TypeEx may have been changed by content analysis.
        /// </summary>
        private readonly Dictionary<FileIdentification, FileEntity> m_OpenEntities =
            new Dictionary<FileIdentification, FileEntity>();

        /// <summary>
        /// Guards m_OpenEntities. TryCloseFile takes an entity's SyncObject while this lock is
        /// held, so the order is always cache lock first, then entity lock.
        /// </summary>
        private readonly object SyncObject = new object();

        public EntityCache(InstalledDatasource datasource)
        {
            if (datasource == null)
                throw new ArgumentNullException("datasource");
            m_Datasource = datasource;
        }

        /// <summary>
        /// Each flag is tested on its own, so one call can do both steps: expired files are closed
        /// first, then memory is checked.
        /// </summary>
        internal void CleanUp(CleanUpOptions options)
        {
            if ((options & CleanUpOptions.CloseExpiredHandles) != 0)
                CleanUpExpiredFiles();
            if ((options & CleanUpOptions.CheckMemoryUsage) != 0)
                CheckMemoryUsage();
        }

        private void CheckMemoryUsage()
        {
            var process = Process.GetCurrentProcess();
            s_Log.DebugFormat("WorkingSet64 {0:N}kB; PrivateMemorySize {1:N}kB; VirtualMemorySize64 {2:N}kB",
                process.WorkingSet64/1024, process.PrivateMemorySize64/1024, process.VirtualMemorySize64/1024);
            // Converts megabytes to bytes to compare with VirtualMemorySize64. For example, 1500
            // MB gives 1,572,864,000 bytes.
            var threshold = RawFileServerCoreModule.Configuration.VirtualMemoryThresholdMB*1024*1024;
            if (process.VirtualMemorySize64 <= threshold)
                return;
            //do something now, even if LastAccess is < 90 sec
            List<FileEntity> entities;
            lock (SyncObject)
            {
                // Only MSRawFile entities that no thread is using are candidates, sorted with the
                // least recently accessed first.
                entities =
                    m_OpenEntities.Values
                        .Where(
                            p =>
                                p is MSRawFile && p.AccessingThreads <= 0)
                        .OrderBy(p => p.LastAccessed)
                        .ToList();
                s_Log.DebugFormat("{0} files to consider", entities.Count);
                // Stopping at Count - 1 leaves the newest candidate open. With 3 candidates at
                // most 2 are closed; with 1 candidate none is.
                for (var i = 0; i < entities.Count - 1; i++) //keep the last entity open, in case somebody else wants more data
                {
                    var entity = entities[i];
                    // Process caches its memory values, so without Refresh vMem would keep the
                    // first reading and the loop could never stop early.
                    process.Refresh();
                    var vMem = process.VirtualMemorySize64;
                    if (vMem <= threshold)
                    {
                        s_Log.DebugFormat("stopped closing at memory {0:N}KB", vMem/1024);
                        break;
                    }
                    s_Log.DebugFormat("eager closing MSRawFile {0}, LastAccessed {1}, memory {2:N}KB",
                        entity.FileId, entity.LastAccessed, vMem/1024);
                    // If another thread holds this entity's lock, TryCloseFile skips it and the
                    // loop moves on to the next candidate.
                    TryCloseFile(entity);
                }
            }
        }

        private void CleanUpExpiredFiles()
        {
            var timeProvider = ServiceLocator.GetService<ITimeProvider>();

            List<FileEntity> entities;
            lock (SyncObject)
            {
                // The time is read once, so every entity is judged against the same instant.
                DateTimeOffset now = timeProvider.Now;
                // The matches are copied to a list first because TryCloseFile removes entries, and
                // changing a Dictionary while enumerating it throws.
                entities =
                    m_OpenEntities.Values.Where(p => p.IsExpired(now) && p.AccessingThreads <= 0).ToList();

                foreach (var fileEntity in entities)
                {
                    TryCloseFile(fileEntity);
                }
            }
        }

        private void TryCloseFile(FileEntity fileEntity)
        {
            // TryEnter without a timeout returns at once. A busy entity stays open and cached, and
            // the next clean-up tries it again.
            var lockTaken = Monitor.TryEnter(fileEntity.SyncObject);
            if (!lockTaken)
                return;

            try
            {
                s_Log.DebugFormat("closing entity {0}, object {1}", fileEntity.FileId, fileEntity.GetHashCode());
                // Close runs before Remove, so if Close throws the entry stays cached, the error
                // is logged, and the finally block still releases the entity lock.
                fileEntity.Close();
                m_OpenEntities.Remove(fileEntity.FileId);
            }
            catch (Exception e)
            {
                var msg = "The clean up encountered an exception at closing the file " + fileEntity.FileId;
                s_Log.Error(msg, e);
            }
            finally
            {
                Monitor.Exit(fileEntity.SyncObject);
            }
        }

        /// <summary>
        /// Must be called with SyncObject held; GetOrOpenEntity calls it only after a lookup miss,
        /// which keeps the Add at the end from hitting a duplicate key.
        /// </summary>
        private FileEntity OpenEntity(FileIdentification requestedFileId)
        {
            if (requestedFileId == null)
                throw new ArgumentNullException("requestedFileId");

            // Copies the id so that TypeEx can be set from content analysis without changing the
            // caller's object.
            var newFileId = new FileIdentification(requestedFileId.Datasource,
                requestedFileId.FileId, requestedFileId.RawFileHash, requestedFileId.TypeEx);
            FileEntity entity;
            string fullFilename = m_Datasource.LocationManager.GetFullFileName(requestedFileId);

            if (requestedFileId.Type == FileIdentification.FileType.RawFile)
            {
                if (requestedFileId.TypeEx == FileIdentification.FileTypeEx.Signal)
                    entity = new SignalFile(this.m_Datasource, newFileId, fullFilename, null);
                else if (requestedFileId.TypeEx == FileIdentification.FileTypeEx.XRaw)
                    entity = new MSRawFile(this.m_Datasource, newFileId, fullFilename, null);
                else
                {
                    //need to analyze content
                    var cachedMainStream = new CurrentlyOpenFile(fullFilename);
                    // When TypeEx names neither Signal nor XRaw, the file is opened so that its
                    // content can decide the entity class.
                    var dataStream = cachedMainStream.GetOrOpen();

                    // An empty file has nothing to analyze, so it becomes an UndecidedRawFile.
                    // GetOrOpenRawFileEntity can reclassify it later once data is sent.
                    if (dataStream.Length > 0)
                    {
                        var fileTypeEx = FileIdentification.FileTypeEx.UnknownEnumValue;
                        // Only these two exception types turn into UnknownEnumValue and an
                        // UnknownFile; any other exception leaves the method.
                        try
                        {
                            fileTypeEx = Utilities.AnalyzeContent(dataStream);
                            if (fileTypeEx == FileIdentification.FileTypeEx.UnknownEnumValue)
                                s_Log.Warn("could not analyze file " + fullFilename);
                        }
                        catch (InvalidDataException e)
                        {
                            s_Log.Warn("error reading " + fullFilename, e);
                            fileTypeEx = FileIdentification.FileTypeEx.UnknownEnumValue;
                        }
                        catch (RawDataException e)
                        {
                            s_Log.Warn("error reading " + fullFilename, e);
                            fileTypeEx = FileIdentification.FileTypeEx.UnknownEnumValue;
                        }

                        // Both audit-trail kinds use AuditTrailFile and differ only in the TypeEx
                        // stored in the id. A detected type with no case here, such as XRaw,
                        // throws.
                        switch (fileTypeEx)
                        {
                            case FileIdentification.FileTypeEx.Signal:
                                newFileId.TypeEx = FileIdentification.FileTypeEx.Signal;
                                entity = new SignalFile(this.m_Datasource, newFileId, fullFilename, dataStream);
                                break;
                            case FileIdentification.FileTypeEx.UncompressedAuditTrail:
                                newFileId.TypeEx = FileIdentification.FileTypeEx.UncompressedAuditTrail;
                                entity = new AuditTrailFile(this.m_Datasource, newFileId,
                                    fullFilename, dataStream);
                                break;
                            case FileIdentification.FileTypeEx.CompressedAuditTrail:
                                newFileId.TypeEx = FileIdentification.FileTypeEx.CompressedAuditTrail;
                                entity = new AuditTrailFile(this.m_Datasource, newFileId,
                                    fullFilename, dataStream);
                                break;
                            case FileIdentification.FileTypeEx.UnknownEnumValue:
                                newFileId.TypeEx = FileIdentification.FileTypeEx.UnknownEnumValue;
                                entity = new UnknownFile(m_Datasource, newFileId, fullFilename, dataStream);
                                break;
                            default:
                                throw new ArgumentException(Resources.ERR_UNKNOWN_DATA, "requestedFileId");
                        }
                    }
                    else
                    {
                        newFileId.TypeEx = FileIdentification.FileTypeEx.UnknownEnumValue;
                        entity = new UndecidedRawFile(m_Datasource, newFileId, fullFilename, dataStream);
                    }
                }
            }
            else if (requestedFileId.Type == FileIdentification.FileType.SpectraField)
            {
                entity = new SpectraFieldFile(m_Datasource, newFileId, fullFilename);
            }
            else
            {
                throw new ArgumentException(Resources.ERR_UNKNOWN_FILE_TYPE);
            }

            s_Log.DebugFormat("adding opened entity {0}, object {1}", entity.FileId.FileId, entity.GetHashCode());
            m_OpenEntities.Add(entity.FileId, entity);
            return entity;
        }

        /// <summary>
        /// The caller supplies the already-open main stream. The cache entry is set through the
        /// indexer, so a created entity replaces any entity cached under an equal key.
        /// </summary>
        public EntityHandle CreateEntity(FileIdentification requestedFileId, FileStream mainStream)
        {
            lock (SyncObject)
            {
                if (requestedFileId == null)
                    throw new ArgumentNullException("requestedFileId");

                string fullFilename = m_Datasource.LocationManager.GetFullFileName(requestedFileId);
                var newFileId = new FileIdentification(requestedFileId.Datasource,
                    requestedFileId.FileId,
                    requestedFileId.RawFileHash, requestedFileId.TypeEx);
                FileEntity entity;
                if (requestedFileId.Type == FileIdentification.FileType.RawFile)
                {
                    switch (requestedFileId.TypeEx)
                    {
                        case FileIdentification.FileTypeEx.XRaw:
                            entity = new MSRawFile(m_Datasource, newFileId, fullFilename, mainStream);
                            break;
                        case FileIdentification.FileTypeEx.Signal:
                            entity = new SignalFile(m_Datasource, newFileId, fullFilename, mainStream);
                            break;
                        case FileIdentification.FileTypeEx.UncompressedAuditTrail:
                        case FileIdentification.FileTypeEx.CompressedAuditTrail:
                            // A zero-length stream cannot hold an audit trail, so the entity is
                            // demoted to an UndecidedRawFile with TypeEx reset to unknown.
                            if (mainStream.Length != 0) //MSRawFile.Close_Internal() created a dummy file
                            {
                                entity = new AuditTrailFile(m_Datasource, newFileId, fullFilename, mainStream);
                            }
                            else
                            {
                                newFileId.TypeEx = FileIdentification.FileTypeEx.UnknownEnumValue;
                                entity = new UndecidedRawFile(m_Datasource, newFileId, fullFilename, mainStream);
                            }
                            break;
                        default:
                            newFileId.TypeEx = FileIdentification.FileTypeEx.UnknownEnumValue;
                            entity = new UndecidedRawFile(m_Datasource, newFileId, fullFilename, mainStream);
                            break;
                    }
                }
                else if (requestedFileId.Type == FileIdentification.FileType.SpectraField)
                {
                    try
                    {
                        // The index file name is the data file name plus ".idx", so "a.sf" gives
                        // "a.sf.idx". It is created if absent and shared for read and write.
                        var indexFilename = fullFilename + ".idx";
                        //never delete here AverageManager/ObjectFile<T>; on the contrary, keep information loaded here if possible
                        var indexStream = new FileStream(indexFilename, FileMode.OpenOrCreate,
                            FileAccess.ReadWrite, FileShare.ReadWrite);
                        entity = new SpectraFieldFile(m_Datasource, newFileId, fullFilename, mainStream, indexFilename, indexStream);
                    }
                    catch
                    {
                        // On any failure the caller's main stream is closed before rethrowing, so
                        // the caller cannot use it afterwards.
                        mainStream.Close();
                        mainStream.Dispose();
                        throw;
                    }
                }
                else
                {
                    throw new ArgumentException(Resources.ERR_UNKNOWN_FILE_TYPE);
                }

                //set Created before inserting into m_OpenFiles, because as soon as the FileEntity is inserted into it, it may be cleanup-closed
                entity.Created = true;

                // Checking IsDebugEnabled skips building the log arguments when debug logging is
                // off.
                if (s_Log.IsDebugEnabled)
                    s_Log.DebugFormat("adding created entity {0}, object {1}", entity.FileId.FileId,
                        entity.GetHashCode());
                // Assigning through the indexer rather than Add lets creation overwrite an entity
                // that was opened earlier for the same file.
                m_OpenEntities[entity.FileId] = entity;
                return new EntityHandle(entity);
            }
        }

        public EntityHandle GetOrOpenEntity(FileIdentification file)
        {
            lock (SyncObject)
            {
                FileEntity fileEntity;
                // On a hit the cached entity is reused; on a miss OpenEntity builds it and
                // registers it before the handle is made.
                if (m_OpenEntities.TryGetValue(file, out fileEntity))
                    return new EntityHandle(fileEntity);

                return new EntityHandle(OpenEntity(file));
            }
        }

        /// <summary>
        /// Reclassifies a cached UndecidedRawFile using data sent by the caller. Other entities,
        /// and empty data, come back unchanged as the handle from GetOrOpenEntity.
        /// </summary>
        public EntityHandle GetOrOpenRawFileEntity(FileIdentification file, Stream dataStream)
        {
            lock (SyncObject)
            {
                // The nested lock in GetOrOpenEntity does not block, because C# lock is reentrant
                // for the thread that already holds it.
                var fileEntity = GetOrOpenEntity(file);
                var undecidedRawFile = fileEntity.Entity as UndecidedRawFile;
                if (undecidedRawFile == null)
                    return fileEntity;

                //unit tests may send an empty dataStream (file locking problem; TOOLS-5642)
                if (dataStream.Length <= 0)
                    return fileEntity;

                var fileTypeEx = FileIdentification.FileTypeEx.UnknownEnumValue;
                try
                {
                    fileTypeEx = Utilities.AnalyzeContent(dataStream);
                    // Rewinds the stream after analysis so its data can be read again from the
                    // start. This runs only when analysis did not throw.
                    dataStream.Seek(0, SeekOrigin.Begin);
                    if (fileTypeEx == FileIdentification.FileTypeEx.UnknownEnumValue)
                        s_Log.Warn("could not analyze sent data for " + file);
                }
                catch (InvalidDataException e)
                {
                    s_Log.Warn("error analyzing sent data for " + file, e);
                    fileTypeEx = FileIdentification.FileTypeEx.UnknownEnumValue;
                }
                catch (RawDataException e)
                {
                    s_Log.Warn("error analyzing sent data for " + file, e);
                    fileTypeEx = FileIdentification.FileTypeEx.UnknownEnumValue;
                }

                FileEntity newFileEntity;
                switch (fileTypeEx)
                {
                    case FileIdentification.FileTypeEx.Signal:
                        newFileEntity = undecidedRawFile.TransformToSignal();
                        break;
                    case FileIdentification.FileTypeEx.UncompressedAuditTrail:
                        newFileEntity = undecidedRawFile.TransformToAuditTrail(FileIdentification.FileTypeEx.UncompressedAuditTrail);
                        break;
                    case FileIdentification.FileTypeEx.CompressedAuditTrail:
                        // Compressed content keeps the compressed type only when the datasource
                        // schema version is at least the version that supports compressed audit
                        // trails; otherwise it is stored as uncompressed.
                        newFileEntity = undecidedRawFile.TransformToAuditTrail(
                            m_Datasource.SchemaVersion >= RawFileServerCoreModule.SchemaVersionWithCompressedAudittrails ? FileIdentification.FileTypeEx.CompressedAuditTrail : FileIdentification.FileTypeEx.UncompressedAuditTrail);
                        break;
                    case FileIdentification.FileTypeEx.UnknownEnumValue:
                        newFileEntity = undecidedRawFile.TransformToUnknownFile();
                        break;
                    default:
                        throw new ArgumentException(Resources.ERR_UNKNOWN_DATA, "dataStream");
                }
                var newHandle = new EntityHandle(newFileEntity);
                s_Log.DebugFormat("transformed UndecidedRawFile {0}, object {1}", newFileEntity.FileId.FileId,
                    newFileEntity.GetHashCode());
                // The transformed entity is stored under its own FileId, replacing any entry with
                // an equal key.
                m_OpenEntities[newFileEntity.FileId] = newFileEntity;
                // The old handle is disposed only after the handle to the new entity exists.
                fileEntity.Dispose();
                return newHandle;
            }
        }

        /// <summary>
        /// Entities are copied out and the map is cleared before closing, and each one is closed
        /// whatever its AccessingThreads count.
        /// </summary>
        public void Dispose()
        {
            lock (SyncObject)
            {
                var list = m_OpenEntities.Values.ToList();
                m_OpenEntities.Clear();
                foreach (var fileEntity in list)
                {
                    fileEntity.Close();
                }
            }
            GC.SuppressFinalize(this);
        }

        #region testing

        /// <summary>
        /// Returns the live dictionary itself, not a copy.
        /// </summary>
        internal IDictionary<FileIdentification, FileEntity> Unittest_OpenEntities
        {
            get { return m_OpenEntities; }
        }

        /// <summary>
        /// Does the same as Dispose without taking SyncObject and without suppressing finalization.
        /// </summary>
        internal void Unittest_ForceClose()
        {
            var list = m_OpenEntities.Values.ToList();
            m_OpenEntities.Clear();
            foreach (var fileEntity in list)
            {
                fileEntity.Close();
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if an entity with an equal FileId is already
        /// cached.
        /// </summary>
        internal void Unittest_Add(FileEntity entity)
        {
            lock (SyncObject)
            {
                m_OpenEntities.Add(entity.FileId, entity);
            }
        }

        #endregion

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<EntityCache>());
    }
}
