using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// This class contains the logic to create a new backup.
    /// </summary>
    public class BackupV1 : Backup
    {
        private readonly System.Collections.Generic.Dictionary<System.Uri, int> m_BackedUpLibraries;
        private readonly System.Collections.Generic.HashSet<System.Uri> m_SkippedItems;
        private int m_ProgressItemCounter = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupV1" /> class.
        /// </summary>
        /// <param name="isUnitTest">if set to <c>true</c> [is unit test].</param>
        public BackupV1(bool isUnitTest = false)
            : base(isUnitTest)
        {
            m_BackedUpLibraries = new System.Collections.Generic.Dictionary<System.Uri, int>();
            m_SkippedItems = new System.Collections.Generic.HashSet<System.Uri>();
        }

        public override void Start(System.Collections.Generic.IEnumerable<System.Uri> backupItems,
            string backupFileName, Stream stream, BackupOptions options = BackupOptions.IncludeAllData)
        {
            // In this overload, validation failures are logged and wrapped in
            // BackupEngineException. The other overload lets them propagate directly.
            try
            {
                if (m_Disposed)
                {
                    throw new ObjectDisposedException("Object disposed!");
                }
                // Only one backup may run at a time. KeepRunning is set to true just before work
                // starts, and it is also the cancellation flag.
                if (KeepRunning)
                {
                    throw new InvalidOperationException(BackupRestore.Engine.Properties.Resource.BackupProcessHasAlreadyStarted);
                }
                if (!backupItems.Any())
                {
                    throw new InvalidOperationException(BackupRestore.Engine.Properties.Resource.NoItemsAreSelectedForBackup);
                }
                if (String.IsNullOrEmpty(backupFileName))
                {
                    throw new InvalidOperationException(BackupRestore.Engine.Properties.Resource.BackupFileIsNotSpecified);
                }

                m_ProgressItemCounter = 0;
                m_DataItemsToBackup = new System.Collections.Generic.List<System.Uri>(backupItems);
                m_BackupFileName = backupFileName;
                m_Options = options;
                KeepRunning = true;

                // This overload always runs on a worker thread. The stream is passed in unchecked;
                // a null stream is reported through the error event on that thread.
                var backupThread = new Thread(() =>
                    {
                        this.CreateBackupToStream(stream);
                    }

                )
                {                    
                    Name = "BackupWorkerThread",
                    Priority = ThreadPriority.AboveNormal
                };

                backupThread.Start();
                // The started event fires after the thread has been started, so a handler may run
                // while the backup is already under way.
                RaiseEventBackupStarted(null);
            }
            catch (Exception ex)
            {
                s_Log.Error("There was an exception of type:" + ex.GetType(), ex);
                throw new BackupEngineException("Backup engine encountered an exception", ex);
            }
        }
       
        /// <summary>
        /// Starts the backup procedure in a separate thread and generates events during the backup process.
        /// </summary>
        /// <param name="backupItems">Enumerable of objects which describe generic files or <see cref="IChromeleonItem"/> objects.</param>
        /// <param name="backupFileName">Path on the file system to save the backup in.</param>
        /// <param name="userComment">User name.</param>
        /// <param name="description">Description to differentiate the backup from other backups.</param>
        /// <param name="options">Options for the backup process.</param>
        /// <param name="async">Execute the backup asynchronously so that the current thread is not blocked.</param>
        /// <param name="itemsToExclude">Items to exclude. <b>This parameter is for internal use only.</b></param>
        public override void Start(System.Collections.Generic.IEnumerable<System.Uri> backupItems, string backupFileName,
            string userComment = null, string description = null, BackupOptions options = BackupOptions.IncludeAllData,
            bool async = true, System.Collections.Generic.IEnumerable<System.Uri> itemsToExclude = null)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException("Object disposed!");
            }
            if (KeepRunning)
            {
                throw new InvalidOperationException(BackupRestore.Engine.Properties.Resource.BackupProcessHasAlreadyStarted);
            }
            if (!backupItems.Any())
            {
                throw new InvalidOperationException(BackupRestore.Engine.Properties.Resource.NoItemsAreSelectedForBackup);
            }
            if (String.IsNullOrEmpty(backupFileName))
            {
                throw new InvalidOperationException(BackupRestore.Engine.Properties.Resource.BackupFileIsNotSpecified);
            }
            // A bare file name has no directory part. It is rejected here, so the temporary file
            // and the final move always target an explicit folder.
            if (String.IsNullOrEmpty(Path.GetDirectoryName(backupFileName)))
            {
                throw new InvalidOperationException(BackupRestore.Engine.Properties.Resource.DestinationFolderIsNotSpecified);
            }

            // The exclusion set is replaced only when a set is supplied. Otherwise the set from a
            // previous run remains.
            if (itemsToExclude != null)
            {
                m_ItemsToExclude = new System.Collections.Generic.HashSet<Uri>(itemsToExclude);
            }
            m_ProgressItemCounter = 0;
            m_DataItemsToBackup = new System.Collections.Generic.List<System.Uri>(backupItems);
            m_BackupFileName = backupFileName;
            m_Description = description;
            m_UserComment = userComment;
            m_Options = options;
            KeepRunning = true;
            // When run synchronously, the whole backup, including event raising, happens on the
            // caller's thread and returns only when it is finished. Exceptions inside it are
            // reported only through the error event.
            if (async)
            {
                var backupThread = new Thread(CreateBackupToFile)
                {
                    Name = "BackupWorkerThread",
                    Priority = ThreadPriority.AboveNormal
                };

                backupThread.Start();
            }
            else
            {
                CreateBackupToFile();
            }
        }

        /// <summary>
        /// Creates backup to stream.
        /// </summary>
        /// <param name="stream">The stream to save to.</param>
        private void CreateBackupToStream(Stream stream)
        {
            // Items are looked up through a fresh ItemCache for each run, and it is discarded when
            // the scope ends.
            using (var cache = new ItemCache())
            using (new CacheScope(cache))
            {
                ItemCache.IsUnitTest = m_IsUnitTest;
                try
                {
                    if (stream == null)
                    {
                        throw new ArgumentException("stream");
                    }
                    // The counters restart for each run, so ids and entry names begin from the
                    // same values in every archive.
                    m_Id = 0;
                    m_FileId = 0;
                    m_ItemCount = CountTotalItems();
                    m_CurrentProgress = 0;
                    // This is the share of the progress bar (0 to 100) that each UpdateProgress
                    // call adds. For example, 40 counted items give a step of 2.5, so the bar
                    // reaches 100 after 40 calls. If nothing is counted, the division yields
                    // infinity rather than throwing, because it is floating-point.
                    m_ProgressStep = 100.0 / m_ItemCount;
                    m_BackedUpLibraries.Clear();

                    // A cancellation that arrives before the archive is created ends the backup
                    // here. The stream is then never wrapped in an archive.
                    if (!KeepRunning)
                    {
                        RaiseEventBackupCancelled();
                        CleanUpBackup();
                        return;
                    }
                    // The archive is opened with leaveOpen false, so disposing it also closes the
                    // caller's stream. Entry names are stored as UTF-8.
                    using (m_ZipArchive = new ZipArchive(stream, ZipArchiveMode.Create, false, Encoding.UTF8))
                    {
                        m_XmlHeader = CreateHeader("1.0", "7.1.1");
                        BackupDataItems();
                        if (!KeepRunning)
                        {
                            RaiseEventBackupCancelled();
                            return;
                        }
                        // The index has to be added last, because every backup method adds its
                        // element to m_XmlHeader while it runs. An earlier write would leave items
                        // out of the index.
                        AddHeaderToBackup();
                    }

                    RaiseEventBackupFinished();
                }
                catch (Exception ex)
                {
                    RaiseEventErrorOccurred(BackupRestore.Engine.Properties.Resource.BackupError, ex);
                }
                finally
                {
                    CleanUpBackupStream();
                }
            }
        }

        /// <summary>
        /// Creates to backup file.
        /// </summary>
        private void CreateBackupToFile()
        {
            RaiseEventBackupStarted(m_BackupFileName);
            using (var cache = new ItemCache())
            using (new CacheScope(cache))
            {
                ItemCache.IsUnitTest = m_IsUnitTest;
                try
                {
                    m_Id = 0;
                    m_FileId = 0;
                    m_ItemCount = CountTotalItems();
                    m_CurrentProgress = 0;
                    // This is the same percentage step as for streamed backups. It only stays
                    // within 100 while the calls to UpdateProgress match what CountChildren
                    // counted for each kind of item.
                    m_ProgressStep = 100.0 / m_ItemCount;
                    m_BackedUpLibraries.Clear();
                    m_SkippedItems.Clear();
                    m_XmlHeader = CreateHeader("1.0", "7.1.1");
                    // The archive is first built in a temporary file. FinishBackup moves it to the
                    // user's path only after a run that was not cancelled, so an interrupted
                    // backup never replaces an existing file at that path.
                    using (m_ZipArchive = new ZipArchive(new FileStream(TemporaryBackupFileName, FileMode.Create), ZipArchiveMode.Create, false, Encoding.UTF8))
                    {
                        BackupDataItems();
                        AddHeaderToBackup();
                    }

                    // Originals are deleted only after the archive has been closed. This means
                    // every item is already in the temporary file before anything is removed.
                    bool anyDeleted = false;
                    if (DeleteOriginals)
                    {
                        //all the items are in the archive so we can now delete them
                        foreach (var uri in m_DataItemsToBackup)
                        {
                            // A cancellation stops the deletions partway through. Items that were
                            // already deleted stay deleted, and the temporary archive is then
                            // kept and moved to the destination.
                            if (!KeepRunning)
                            {
                                break;
                            }
                            IDataItem found;
                            if (!m_SkippedItems.Contains(uri) && ItemCache.TryGetItem(uri, out found))
                            {
                                // Each item is deleted in its own transaction. A failure rolls
                                // back only that item's deletion, and the exception ends the loop.
                                using (var transaction = new System.Transactions.TransactionScope())
                                {
                                    found.Delete();
                                    anyDeleted = true;
                                    transaction.Complete();
                                }
                            }
                        }
                    }

                    // Cancellation is checked again after the deletions. A run cancelled before any
                    // original was deleted produces no file at the destination.
                    if (!KeepRunning && !anyDeleted)
                    {
                        RaiseEventBackupCancelled();
                        CleanUpBackup();
                    }
                    else
                    {
                        FinishBackup();
                        RaiseEventBackupFinished();
                    }
                }
                catch (Exception ex)
                {
                    RaiseEventErrorOccurred(BackupRestore.Engine.Properties.Resource.BackupError, ex);
                }
                finally
                {
                    // This runs on every path, including success. After a successful run the
                    // temporary file has already been moved, so only the archive and the state
                    // fields are cleared here.
                    CleanUpBackup();
                }
            }            
        }

        /// <summary>
        /// Creates a backup by copying all the desired items to a temporary zip file.
        /// </summary>
        private void BackupDataItems()
        {
            //iterate through the items and copy them to the zip file
            for (int i = 0; (i < m_DataItemsToBackup.Count) && (KeepRunning); i++)
            {
                if (!KeepRunning)
                {
                    return;
                }

                IDataItem item;
                // An item that can no longer be resolved is reported and skipped. The rest of the
                // backup continues, and no progress step is added for it.
                if (!ItemCache.TryGetItem(m_DataItemsToBackup[i], out item))
                {
                     RaiseEventErrorOccurred(string.Format(BackupRestore.Engine.Properties.Resource.BackupErrorItemRetrievalFailed, m_DataItemsToBackup[i]), null);
                     m_SkippedItems.Add(m_DataItemsToBackup[i]);
                     continue;
                }

                // Items in the recycle bin are skipped silently and add no progress step.
                if (RecycleBin.IsInRecycleBin(item.Url))
                {
                    m_SkippedItems.Add(m_DataItemsToBackup[i]);
                    continue;
                }
                RaiseEventItemProcessing(new ItemProcessingEventArgs(item));

                //determine the type of item and call the appropriate method to copy it
                if (item is IElectronicReport)
                {
                    BackupElectronicReport(item as IElectronicReport, m_XmlHeader.DocumentElement);
                }
                else if (item is IInjectionQueryDataItem)
                {
                    BackupInjectionQuery(item as IInjectionQueryDataItem, m_XmlHeader.DocumentElement);
                }
                else if (item is IAssociatedFile)
                {
                    BackupAssociatedFile(item as IAssociatedFile, m_XmlHeader.DocumentElement);
                }
                else if (item is IAuditTrail)
                {
                    BackupRawDataItem(item, m_XmlHeader.DocumentElement);
                }
                else if (item is ISubFolder)
                {
                    BackupDirectory(item as ISubFolder, m_XmlHeader.DocumentElement);
                }
                else if (item is IInstrumentMethod)
                {
                    BackupInstrumentMethod(item as IInstrumentMethod, m_XmlHeader.DocumentElement);
                }
                else if (item is IProcessingMethod)
                {
                    BackupProcessingMethod(item as IProcessingMethod, m_XmlHeader.DocumentElement);
                }
                else if (item is ISequence)
                {
                    BackupSequence(item as ISequence, m_XmlHeader.DocumentElement);
                }
                else if (item is IReportDefinition)
                {
                    BackupReportDefinition(item as IReportDefinition, m_XmlHeader.DocumentElement);
                }
                else if (item is IDataPresentationLayout)
                {
                    BackupDataPresentationLayout(item as IDataPresentationLayout, m_XmlHeader.DocumentElement);
                }
                else if (item is ISpectraLibrary)
                {
                    BackupSpectraLibrary(item as ISpectraLibrary, m_XmlHeader.DocumentElement);
                }
                else if (item is IProcedure)
                {
                    BackupProcedure(item as IProcedure, m_XmlHeader.DocumentElement);
                }
                else if (item is IDataSource)
                {
                    BackupDataVault(item as IDataSource, m_XmlHeader.DocumentElement);
                }
                else
                {
                    // An unsupported type ends the whole backup through the error event; nothing
                    // after it is written.
                    throw new InvalidOperationException(string.Format(BackupRestore.Engine.Properties.Resource.UnsupportedTypeForExportException,
                        item.GetType(),
                        item.Url));
                }

                // AddAuditTrail runs only for top-level items, after their own backup method has
                // finished.
                AddAuditTrail(item);

                RaiseEventItemProcessed(new ItemProcessedEventArgs(item));

                UpdateProgress();

                if (!KeepRunning)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Goes through all the selected items and their children and counts all the exportable items.
        /// </summary>
        /// <returns>Number of items found.</returns>
        private int CountTotalItems()
        {
            int count = 0;
            foreach (var uri in m_DataItemsToBackup)
            {
                if (ItemCache.Exists(uri))
                {
                    var item = ItemCache.GetItem(uri);
                    count += CountChildren(item);
                }
            }
            s_Log.Info("Backup item count: " + count);
            return count;
        }
        
        private static int CountProcedureChildren(IProcedure item)
        {
            int count = 0; 
                
            // The count covers every associated method, layout, library and sample of the sequence
            // definition. These are the units that the procedure serializer is expected to report
            // through the FireCallback condition set in BackupProcedure.
            count += item.SequenceDefinition.AssociatedInstrumentMethods.Count;
            count += item.SequenceDefinition.AssociatedDataPresentationLayouts.Count;
            count += item.SequenceDefinition.AssociatedProcessingMethods.Count;
            count += item.SequenceDefinition.AssociatedReportDefinitions.Count;
            count += item.SequenceDefinition.AssociatedSpectralLibraries.Count;
            count += item.SequenceDefinition.Layout.Samples.Count;

            return count;
        }

        /// <summary>
        /// Recursive method that checks the contents of each Folder or Sequence instance in order to count
        /// all the exportable items contained inside.
        /// </summary>
        /// <param name="item">Item whose contained items are to be counted.</param>
        /// <returns>Number of items counted.</returns>
        private int CountChildren(IDataItem item)
        {
            int count = 0;

            if (item is IDataSource)
            {
                count += ((IDataSource)item).Children.Sum(subItem => CountChildren(subItem));
                // The container itself also gets one progress step, on top of the steps for its
                // children.
                count++;    // increments for data source since it is no longer in cache
            }
            else if (item is ISubFolder)
            {
                count += ((ISubFolder)item).Children.Sum(subItem => CountChildren(subItem));
                count++;    // increments for subfolder since it is no longer in cache
            }
            else if (item is ISequence)
            {
                // Only sequence children that are not in the exclusion set are counted, matching
                // the injections that BackupSequence skips. This uses assignment rather than
                // addition, which gives the same result because count is still zero at this point.
                count = (((ISequence)item).Children.Count(seqChild => !m_ItemsToExclude.ContainsUri(seqChild.Url)));
                if (((ISequence)item).OriginalProcedure != null)
                {
                    // When the sequence was run from a procedure, the procedure's associated
                    // methods, layouts, libraries and samples are added too, because that
                    // procedure is backed up under the sequence.
                    count += CountProcedureChildren(((ISequence)item).OriginalProcedure);
                }
                count++; // increments for sequence since it is no longer in cache
            }
            else if (item is IInjectionQueryDataItem)
            {
                count += ((IInjectionQueryDataItem)item).AssociatedFiles.Count;
                count += ((IInjectionQueryDataItem)item).DataPresentationLayouts.Count;
                count += ((IInjectionQueryDataItem)item).ReportDefinitions.Count;
                count++; // increments for injection query since it is no longer in cache
            }
            else if (item is IProcedure)
            {
                count+= CountProcedureChildren(item as IProcedure);
                count++; // increments for procedure since it is no longer in cache
            }
            else
            {
                // Any other item, such as a method or report, counts as exactly one progress step.
                count = 1;
            }
            return count;
        }

        /// <summary>
        /// Creates an <see cref="XmlElement"/> from the parameters passed.
        /// </summary>
        /// <param name="id">Item id.</param>
        /// <param name="name">Item name.</param>
        /// <param name="uriString">Item <see cref="Uri"/> as a <see cref="string"/>.</param>
        /// <param name="typeFullName">Item type as a <see cref="string"/>.</param>
        /// <param name="fileName">File name of the serialized item.</param>
        /// <returns>An <see cref="XmlElement"/> instance.</returns>
        private XmlElement CreateXmlElement(string id, string name, string uriString, string typeFullName, string fileName)
        {
            var chromeleonElement = m_XmlHeader.CreateElement("ChromeleonElement");
            AddXmlAttribute(chromeleonElement, "Id", id);
            AddXmlAttribute(chromeleonElement, "Name", name);
            AddXmlAttribute(chromeleonElement, "Url", uriString);
            AddXmlAttribute(chromeleonElement, "ItemType", typeFullName);
            AddXmlAttribute(chromeleonElement, "Filename", fileName);
            return chromeleonElement;
        }

        /// <summary>
        /// Creates an <see cref="XmlElement"/> from the parameters passed.
        /// </summary>
        /// <param name="id">Item id.</param>
        /// <param name="name">Item name.</param>
        /// <param name="url">Item <see cref="Uri"/> as a <see cref="string"/>.</param>
        /// <param name="type">Item type as a <see cref="string"/>.</param>
        /// <param name="filename">File name of the serialized item.</param>
        /// <param name="sampleType"></param>
        /// <param name="singleInjectionLocked"></param>
        /// <returns>An <see cref="XmlElement"/> instance.</returns>
        private XmlElement CreateInjectionXmlElement(string id, string name, string url, string type, string filename, string sampleType, string singleInjectionLocked)
        {
            var chromeleonElement = CreateXmlElement(id, name, url, type, filename);


            XmlAttribute attribute = m_XmlHeader.CreateAttribute("InjectionType");
            attribute.Value = String.IsNullOrEmpty(sampleType) ? string.Empty : sampleType;
            chromeleonElement.Attributes.Append(attribute);

            attribute = m_XmlHeader.CreateAttribute("SingleInjectionLocked");
            attribute.Value = singleInjectionLocked;
            chromeleonElement.Attributes.Append(attribute);
            return chromeleonElement;
        }

        /// <summary>
        /// Creates a unique file name and writes the data item to a byte stream so that it is ready to be
        /// copied to the backup file.
        /// </summary>
        /// <param name="item">The <see cref="IDataItem"/> to serialize.</param>
        /// <returns>The zip entry name of a file that contains the serialized <see cref="byte"/> representation of the data item.</returns>
        private string SerializeRawData(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var serializableItem = item as ISerializableBinaryData;
            if (serializableItem == null)
            {
                throw new InvalidOperationException("This item is not raw data serializable.");
            }

            //create a unique file name by combining the item name, an underscore and the next available id
            string filename = String.Concat(Path.GetFileName(item.Url.ToString()), "_", GetNextFileId());

            //the raw data and log events are serialized differently
            if (item is ISignal || item is ISpectralField || item is IMSRawItem || item is ICustomRawItem)
            {
                filename += ".raw";
            }
            else
            {
                filename += ".dat";
            }

            using (var stream = new BinaryWriter(m_ZipArchive.CreateEntry(filename).Open()))
            {
                serializableItem.WriteBinaryDataTo(stream);
            }
            return filename;
        }

        /// <summary>
        /// Each call takes a new file id, so every serialized item gets its own entry.
        /// </summary>
        private string XmlSerializeItemToFile(IDataItem item, System.Collections.Generic.Dictionary<string, object> conditions)
        {
            int fileId = GetNextFileId();
            return XmlSerializeItemToFile(item, conditions, fileId);
        }

        /// <summary>
        /// Serializes the item to memory and then writes its to the backup file.
        /// </summary>
        /// <param name="item">Item whose contents are to be sent to the backup file.</param>
        /// <param name="conditions">Conditions to be passed to the item's serialization method.</param>
        /// <param name="fileId">the ID number to use -- this allows creation of multiple output files 
        /// that have the same ID number -- this function is also used for the Sequence AuditTrail items.</param>
        /// <returns>Entry name of the serialized item.</returns>
        private string XmlSerializeItemToFile(IDataItem item, System.Collections.Generic.Dictionary<string, object> conditions, int fileId)
        {
            var serializer = new CmDataWriter();
            if (conditions != null)
            {
                foreach (var condition in conditions)
                {
                    serializer.Conditions.AddDefine(condition.Key, condition.Value);
                }                
            }
            // Chromatograms and sequence layouts are written under fixed root names. All other
            // items are written with an empty name.
            if (item is IChromatogram)
            {
                serializer.Target.WriteObject("ChromatogramDataItem", item);
            }
            else
                if (item is ISequenceLayout)
                {
                    serializer.Target.WriteObject("SequenceLayoutDataItem", item);
                }
                else
                {
                    serializer.Target.WriteObject(String.Empty, item);
                }

            string filename = GetXmlSerializedFileName(item, fileId);

            //Creates an entry in the zip file and opens a stream to the empty file
            using (StreamWriter w = new StreamWriter(m_ZipArchive.CreateEntry(filename).Open()))
            {
                //Write the serialized XML to the new file
                w.Write(serializer.XmlDocument.InnerXml);
                w.Flush();
                return filename;
            }
        }

        private static string GetXmlSerializedFileName(IDataItem item, int fileId)
        {
            string name = Path.GetFileName(item.Url.ToString());
            // For example, an item URL ending in "Method A" with file id 12 gives "Method
            // A_12.xml".
            string filename = name + "_" + fileId + ".xml";
            return filename;
        }


        private string XmlSerializeSequenceAuditTrailToFile(ISequence item)
        {
            string filename = String.Concat(Path.GetFileName(item.Url.ToString()), "_AuditTrail_", GetNextFileId(), ".xml");

            var xmlDocument = new XmlDocument();
            var xmlDeclaration = xmlDocument.CreateNode(XmlNodeType.XmlDeclaration, String.Empty, String.Empty);
            xmlDocument.AppendChild(xmlDeclaration);

            XmlElement xmlAuditTrailsElement = xmlDocument.CreateElement(String.Empty, "AuditTrails", String.Empty);
            xmlDocument.AppendChild(xmlAuditTrailsElement);
            foreach (var auditTrail in item.ItemAuditTrail.OrderBy(auditTrail => auditTrail.Number))
            {
                XmlElement xmlAuditTrailElement = xmlDocument.CreateElement(String.Empty, "AuditTrailEntry", String.Empty);

                XmlAttribute attribute = xmlDocument.CreateAttribute("AuditTrailNumber");
                attribute.Value = auditTrail.Number.ToString();
                xmlAuditTrailElement.Attributes.Append(attribute);

                attribute = xmlDocument.CreateAttribute("AuditTrailDescription");
                attribute.Value = auditTrail.Description;
                xmlAuditTrailElement.Attributes.Append(attribute);

                attribute = xmlDocument.CreateAttribute("AuditTrailOperation");
                attribute.Value = Convert.ToInt32(auditTrail.Operation).ToString();
                xmlAuditTrailElement.Attributes.Append(attribute);

                xmlAuditTrailsElement.AppendChild(xmlAuditTrailElement);
            }

            //Creates an entry in the zip file and opens a stream to the empty file
            using (Stream stream = m_ZipArchive.CreateEntry(filename).Open())
            using (StreamWriter w = new StreamWriter(stream))
            {
                //Write the serialized XML to the new file
                w.Write(xmlDocument.InnerXml);
                w.Flush();
            }
            return filename;
        }

        /// <summary>
        /// Backs up an audit trail and adds it to the parent node as attributes. Allows raw streaming of larger audit trails.
        /// </summary>
        /// <param name="item">Item to backup.</param>
        /// <param name="parentElement">Element you want to add this item to.</param>
        /// <param name="rawStreaming">Boolean flag indicating how you want to store the audit trail entries. If true then they
        /// will be serialized as raw data with a .dat extension otherwise they will be serialized as XML</param>
        /// <param name="includeMessages">Flag allowing messages to be ignored.</param>
        private void BackupAuditTrail(IAuditTrail item, XmlNode parentElement, bool rawStreaming, bool includeMessages)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }
            if (!KeepRunning)
            {
                return;
            }

            try
            {
                XmlElement element;
                if (rawStreaming)
                {
                    element = m_XmlHeader.CreateElement("AuditTrailData");

                    XmlAttribute attribute = m_XmlHeader.CreateAttribute("RawDataFilename");
                    attribute.Value = SerializeRawData(item);
                    element.Attributes.Append(attribute);
                }
                else
                {
                    // With includeMessages set, the SerializeRawData condition is passed to the
                    // serializer. Without it, the serializer runs with no conditions.
                    System.Collections.Generic.Dictionary<string, object> conditions = null;
                    if (includeMessages)
                    {
                        conditions = new System.Collections.Generic.Dictionary<string, object>();
                        conditions.Add("SerializeRawData", "SerializeRawData");
                    }
                    element = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                         XmlSerializeItemToFile(item, conditions));
                }
                
                parentElement.AppendChild(element);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // When AllowExceptionMessage returns true, the failure is swallowed and this audit
                // trail is left out while the backup continues. Otherwise it is wrapped as
                // CmExportException.
                if (!this.AllowExceptionMessage(BackupRestore.Engine.Properties.Resource.AuditTrail))
                {
                    throw new CmExportException(ex, item);
                }
            }
        }

        /// <summary>
        /// Backs up a directory -- serializes the directory and then backs up its contents.
        /// </summary>
        /// <param name="item">Directory to backup.</param>
        /// <param name="parentElement">Directory node to insert a new directory node.</param>
        private void BackupDirectory(ISubFolder item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var xmlSubFolderElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                     XmlSerializeItemToFile(item, null));

                //add any instrument audit trails to folder
                foreach (IAuditTrail audit in item.InstrumentAuditTrails)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    BackupRawDataItem(audit, xmlSubFolderElement);
                }

                //now back up all the contents of the folder recursively
                foreach (var childItem in item.Children)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(childItem));
                    // Children of unhandled types add no progress step. Audit trail children are
                    // counted as processed but write nothing here; they are written elsewhere.
                    bool bProcessed = true;
                    if (childItem is IAssociatedFile)
                    {
                        BackupAssociatedFile(childItem as IAssociatedFile, xmlSubFolderElement);
                    }
                    else if (childItem is IElectronicReport)
                    {
                        BackupElectronicReport(childItem as IElectronicReport, xmlSubFolderElement);
                    }
                    else if (childItem is IInjectionQueryDataItem)
                    {
                        BackupInjectionQuery(childItem as IInjectionQueryDataItem, xmlSubFolderElement);
                    }
                    else if (childItem is IInstrumentMethod)
                    {
                        BackupInstrumentMethod(childItem as IInstrumentMethod, xmlSubFolderElement);
                    }
                    else if (childItem is IProcessingMethod)
                    {
                        BackupProcessingMethod(childItem as IProcessingMethod, xmlSubFolderElement);
                    }
                    else if (childItem is ISequence)
                    {
                        BackupSequence(childItem as ISequence, xmlSubFolderElement);
                    }
                    else if (childItem is IReportDefinition)
                    {
                        BackupReportDefinition(childItem as IReportDefinition, xmlSubFolderElement);
                    }
                    else if (childItem is IDataPresentationLayout)
                    {
                        BackupDataPresentationLayout(childItem as IDataPresentationLayout, xmlSubFolderElement);
                    }
                    else if (childItem is ISpectraLibrary)
                    {
                        BackupSpectraLibrary(childItem as ISpectraLibrary, xmlSubFolderElement);
                    }
                    else if (childItem is ISubFolder)
                    {
                        BackupDirectory(childItem as ISubFolder, xmlSubFolderElement);
                    }
                    else if (childItem is IAuditTrail)
                    {
                        //it is assumed that this is an injection instrument audit trail data
                    }
                    else
                    {
                        bProcessed = false;
                    }
                    if (bProcessed)
                    {
                        RaiseEventItemProcessed(new ItemProcessedEventArgs(childItem));
                        UpdateProgress();
                    }
                }
                parentElement.AppendChild(xmlSubFolderElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Serializes an instrument method and inserts it into the specified element as a child.
        /// </summary>
        /// <param name="item">Instrument method instance.</param>
        /// <param name="parentElement">Element to attach this item to.</param>
        private void BackupInstrumentMethod(IInstrumentMethod item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var instrumentMethodElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                    XmlSerializeItemToFile(item, null));
                parentElement.AppendChild(instrumentMethodElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Serializes an report definition and inserts it into the specified element as a child.
        /// </summary>
        /// <param name="item">Report definition instance.</param>
        /// <param name="parentElement">Element to attach this item to.</param>
        private void BackupReportDefinition(IReportDefinition item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var reportDefinitionElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                    XmlSerializeItemToFile(item, null));
                parentElement.AppendChild(reportDefinitionElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Serializes an data presentation layout and inserts it into the specified element as a child.
        /// </summary>
        /// <param name="item">Data presentation layout instance.</param>
        /// <param name="parentElement">Element to attach this item to.</param>
        private void BackupDataPresentationLayout(IDataPresentationLayout item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var dataPresentationlayoutElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                     XmlSerializeItemToFile(item, null));
                parentElement.AppendChild(dataPresentationlayoutElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Backs up an associated file and adds it as a child to the parent node.
        /// </summary>
        /// <param name="item">Associated file instance to backup.</param>
        /// <param name="parentElement">Element to attach this item to.</param>
        private void BackupAssociatedFile(IAssociatedFile item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var assoicatedFileElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                        XmlSerializeItemToFile(item, null));
                parentElement.AppendChild(assoicatedFileElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Backs up an injection and adds it as a child to the parent node.
        /// </summary>
        /// <param name="item">Injection instance to backup.</param>
        /// <param name="parentElement">Element to attach this item to.</param>
        private void BackupInjection(IInjection item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            // Excluded injections are skipped before any id or entry is used for them.
            if (m_ItemsToExclude.ContainsUri(item.Url))
            {
                return;
            }

            try
            {
                XmlElement injectionElement;
                // Injection type attributes are added only when the value maps to a defined
                // SampleType. Otherwise the plain element is used without InjectionType or
                // SingleInjectionLocked.
                if (item.Type.Value != null && Enum.IsDefined(typeof(SampleType), (int)item.Type.Value))
                {
                    string sampleType = Enum.GetName(typeof(SampleType), (int)item.Type.Value);
                    injectionElement = CreateInjectionXmlElement(GetNextId(),
                                                                 item.Name,
                                                                 item.Url.ToString(),
                                                                 item.GetType().ToString(),
                                                                 XmlSerializeItemToFile(item, null),
                                                                 sampleType,
                                                                 item.SingleInjectionLocked.ToString());
                }
                else
                {
                    injectionElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                                                        XmlSerializeItemToFile(item, null));
                }

                // Cache data is written only when the injection has some; the attribute is
                // otherwise omitted. The item must implement ICacheDataProperty, or the call
                // throws.
                BackupCacheData("CacheDataFilename", injectionElement, item);

                //add signals
                foreach (ISignal signal in item.Signals)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    BackupSignal(signal, injectionElement, true);
                }

                //add 3D data
                if (KeepRunning && this.Include3DRawData)
                {
                    foreach (ISpectralField spectraField in item.SpectralFields)
                    {
                        if (!KeepRunning)
                        {
                            return;
                        }
                        BackupRawDataItem(spectraField, injectionElement);
                    }
                }

                //add MSRaw
                if (KeepRunning && this.Include3DRawData)
                {
                    foreach (var msItem in item.MSRawItems)
                    {
                        if (!KeepRunning)
                        {
                            return;
                        }
                        BackupRawDataItem(msItem, injectionElement);
                    }
                }

                //add scalar data
                if (KeepRunning && this.Include3DRawData)
                {
                    foreach (var scalarData in item.Children.CustomRawItems)
                    {
                        if (!KeepRunning)
                        {
                            return;
                        }
                        BackupRawDataItem(scalarData, injectionElement);
                    }
                }

                //add audit trail data
                if (item.AuditTrail != null)
                {
                    BackupRawDataItem(item.AuditTrail, injectionElement);
                }

                parentElement.AppendChild(injectionElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Backs up a raw data item - serializes the item and writes the contents to the backup file.
        /// </summary>
        /// <param name="item">Item to backup.</param>
        /// <param name="parentElement">Element to attach this item to.</param>
        private void BackupRawDataItem(IDataItem item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            //any exceptions are handled in the User Interface via call backs
            try
            {
                var rawDataElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                    XmlSerializeItemToFile(item, null));

                var attribute = m_XmlHeader.CreateAttribute("RawDataFilename");
                attribute.Value = SerializeRawData(item);
                rawDataElement.Attributes.Append(attribute);

                parentElement.AppendChild(rawDataElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Failures that AllowExceptionMessage accepts are skipped, and the item is simply
                // missing from the index.
                if (!AllowExceptionMessage(BackupRestore.Engine.Properties.Resource.AuditTrail))
                {
                    throw new CmExportException(ex, item);
                }
            }
        }

        /// <summary>
        /// Backs up a signal.
        /// </summary>
        /// <param name="item">Signal to backup.</param>
        /// <param name="parentElement">Element that this item is to be added to as a child.</param>
        /// <param name="serializeManipulatedChromatogram"></param>
        private void BackupSignal(ISignal item, XmlNode parentElement,
            bool serializeManipulatedChromatogram)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var signalElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                    XmlSerializeItemToFile(item, null));

                //create the filename by combining the item name, an underscore and the next available id
                var attribute = m_XmlHeader.CreateAttribute("RawDataFilename");
                attribute.Value = SerializeRawData(item);
                signalElement.Attributes.Append(attribute);

                // The chromatogram is written only when it carries changes or results of its own.
                // Otherwise it is expected to be recomputed from the raw signal.
                if (serializeManipulatedChromatogram && KeepRunning && item.Chromatogram != null)
                {
                    //only serialize the chromatogram if it has been modified
                    if (item.Chromatogram.Manipulated || item.Chromatogram.ManuallyAssigned || item.Chromatogram.HasFrozenResults ||
                        item.Chromatogram.UsesImportedResults)
                    {
                        BackupChromatogram(item.Chromatogram, signalElement);
                    }
                }
                // This runs even when the chromatogram was not written, as long as the signal has
                // a chromatogram.
                if (item.Chromatogram != null)
                {
                    BackupCacheData("ChmCacheDataFilename", signalElement, item.Chromatogram);
                }
                parentElement.AppendChild(signalElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (!AllowExceptionMessage(BackupRestore.Engine.Properties.Resource.Signal))
                {
                    throw new CmExportException(ex, item);
                }
            }
        }

        /// <summary>
        /// Backs up a chromatogram.
        /// </summary>
        /// <param name="item">Chromatogram instance to be copied.</param>
        /// <param name="parentElement">Element that this item is to be added to as a child.</param>
        private void BackupChromatogram(IChromatogram item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var xmlChromatogramElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                    XmlSerializeItemToFile(item, null));
                parentElement.AppendChild(xmlChromatogramElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Backs up a spectra library
        /// </summary>
        /// <param name="item"><see cref="ISpectraLibrary"/> instance to be copied.</param>
        /// <param name="parentElement"><see cref="XmlNode"/> to attach it to.</param>
        private void BackupSpectraLibrary(ISpectraLibrary item, XmlNode parentElement)
        {
            try
            {
                AddLibrary(parentElement, item, false);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Backs up all the spectra library references associated to the processing method.
        /// </summary>
        /// <param name="item"><see cref="IProcessingMethod"/> instance to backup libraries for.</param>
        /// <param name="parentElement"><see cref="XmlNode"/> to attach the serialized libraries to.</param>
        private void BackupProcessingMethodLibraries(IProcessingMethod item, XmlNode parentElement)
        {
            try
            {
                //spectral library screening methods - backup only spectral library references
                foreach (var libraryReference in item.SpectraLibraryScreening.LibraryReferences)
                {
                    var url = libraryReference.Url;
                    // Only absolute references are resolved. Relative or unresolved references,
                    // and references that are not spectra libraries, are left out without an
                    // error.
                    if (url.IsAbsoluteUri)
                    {
                        IDataItem libraryDataItem;
                        if (ItemCache.TryGetItem(url, out libraryDataItem))
                        {
                            var spectraLibrary = libraryDataItem as ISpectraLibrary;
                            if (spectraLibrary != null)
                            {
                                AddLibrary(parentElement, spectraLibrary, true);
                            }
                        }
                    }
                }
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Adds a library to the parent node
        /// </summary>
        /// <param name="parentNode"> </param>
        /// <param name="library"> </param>
        /// <param name="isExternalLibrary"> </param>
        private void AddLibrary(XmlNode parentNode, ISpectraLibrary library, bool isExternalLibrary)
        {
            var libraryUri = library.Url;
            if (m_ItemsToExclude.ContainsUri(libraryUri))
            {
                return;
            }

            string name = library.Name;
            string uriString = libraryUri.ToString();
            string typeFullName = library.GetType().ToString();

            int fileId;
            string fileName;
            // A library can be reached more than once in one backup: directly, from a sequence, or
            // through a processing method's screening references. Only the first visit writes the
            // XML entry. Later visits reuse the stored file id, so every index element points at
            // the same zip entry and no entry name is created twice.
            bool found = m_BackedUpLibraries.Keys.ContainsUri(libraryUri);
            if (found)
            {
                fileId = m_BackedUpLibraries[libraryUri];
                // The name is rebuilt from the stored id with the same pattern
                // XmlSerializeItemToFile used, so it matches the entry written earlier. If the
                // naming pattern in GetXmlSerializedFileName changes, both paths change together.
                fileName = GetXmlSerializedFileName(library, fileId);
            }
            else
            {
                fileId = GetNextFileId();
                // This overload takes the id explicitly, so the same id can be remembered in
                // m_BackedUpLibraries and reused for later references to this library.
                fileName = XmlSerializeItemToFile(library, null, fileId);                
            }

            var xmlLibraryElement = CreateXmlElement(GetNextId(), name, uriString, typeFullName, fileName);
            if (isExternalLibrary)
            {
                // The attribute is appended with no value. Its presence alone marks a library that
                // was reached through a processing method's screening references rather than
                // selected or contained directly.
                System.Xml.XmlAttribute attribute = m_XmlHeader.CreateAttribute("ExternalSpectraLibrary");
                xmlLibraryElement.Attributes.Append(attribute);
            }
            parentNode.AppendChild(xmlLibraryElement);

            // The library is recorded only after its element is built and appended. If
            // serialization throws first, the URI is not stored, and a later visit will try to
            // write the entry again.
            if (!found)
            {
                m_BackedUpLibraries.Add(libraryUri, fileId);
            }
        }

        /// <summary>
        /// Backs up the processing method processing and not snapshot.
        /// </summary>
        /// <param name="item">Processing method to be copied.</param>
        /// <param name="parentElement">Element to add this node to as a child.</param>
        private void BackupProcessingMethod(IProcessingMethod item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var xmlProcessingMethodElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                    XmlSerializeItemToFile(item, null));

                BackupProcessingMethodLibraries(item, xmlProcessingMethodElement);

                //add fixed injection if the mode is set that way
                if (item.BlankRunSubtraction.SubtractionMode == BlankRunSubtractionMode.FixedInjection)
                {
                    XmlElement blankRunNode = m_XmlHeader.CreateElement("BlankRunFixedInjection");
                    IInjection fixedInjection = item.BlankRunSubtraction.FixedInjection;
                    foreach (ISignal signal in fixedInjection.Signals)
                    {
                        if (!KeepRunning)
                        {
                            return;
                        }
                        BackupSignal(signal, blankRunNode, true);
                    }
                    xmlProcessingMethodElement.AppendChild(blankRunNode);
                }

                //backup fixed injection calibration
                if (item.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.Fixed)
                {
                    XmlElement fixedInjectionNode = m_XmlHeader.CreateElement("FixedInjectionList");
                    xmlProcessingMethodElement.AppendChild(fixedInjectionNode);

                    //standards
                    foreach (IInjection injection in item.Calibration.FixedInjectionList)
                    {
                        XmlElement injectionNode = m_XmlHeader.CreateElement("FixedInjection");
                        XmlAttribute attribute = m_XmlHeader.CreateAttribute("FixedInjectionName");
                        attribute.Value = injection.Name;
                        injectionNode.Attributes.Append(attribute);

                        // The injection node is already built, but it is not attached when a
                        // cancellation is noticed here.
                        if (!KeepRunning)
                        {
                            return;
                        }
                        foreach (ISignal signal in injection.Signals)
                        {
                            if (!KeepRunning)
                            {
                                return;
                            }
                            BackupSignal(signal, injectionNode, true);
                        }
                        fixedInjectionNode.AppendChild(injectionNode);
                    }

                    //blanks
                    foreach (IInjection injection in item.Calibration.FixedInjectionBlankRunList)
                    {
                        XmlElement injectionNode = m_XmlHeader.CreateElement("FixedInjectionBlankRun");
                        XmlAttribute attribute = m_XmlHeader.CreateAttribute("FixedInjectionName");
                        attribute.Value = injection.Name;
                        injectionNode.Attributes.Append(attribute);

                        if (!KeepRunning)
                        {
                            return;
                        }
                        foreach (ISignal signal in injection.Signals)
                        {
                            if (!KeepRunning)
                            {
                                return;
                            }
                            BackupSignal(signal, injectionNode, true);
                        }
                        fixedInjectionNode.AppendChild(injectionNode);
                    }
                }

                parentElement.AppendChild(xmlProcessingMethodElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Serializes a sequence and inserts it into a the specified element as a child. Backs up child injections recursively.
        /// </summary>
        /// <param name="item">Sequence instance to be copied.</param>
        /// <param name="parentElement">Element to attach the item to.</param>
        private void BackupSequence(ISequence item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                System.Collections.Generic.Dictionary<string, object> sequenceConditions = new System.Collections.Generic.Dictionary<string, object>();
                // The presence of this key is what matters; its value is a placeholder object. It
                // tells the serializer to leave redirect information out of the sequence XML.
                sequenceConditions.Add(@"SkipRedirectInfoCondition", new object());
                Uri itemUri = item.Url;

                // check to see if the sequence was not snappped, if so, include the redirect info to ensure the original procedure is backed up correctly
                if (item.RedirectInfo != null && null != item.RedirectInfo.OriginalUrl)
                {
                    itemUri = item.RedirectInfo.OriginalUrl;
                }

                string xmlFileName = XmlSerializeItemToFile(item, sequenceConditions);
                var xmlSequenceElement = CreateXmlElement(GetNextId(), item.Name, itemUri.ToString(), item.GetType().ToString(), xmlFileName);

                // This is a one-based position used only for the status message. It restarts at 1
                // for each collection below.
                int progress = 1;
                // Excluded injections are left out of this count. It is used both for the "n of m"
                // status text and for the InjectionsCount attribute, so both agree with what was
                // actually written.
                int sequenceInjectionCount = item.Injections.Cast<IInjection>().Count(inj => !m_ItemsToExclude.ContainsUri(inj.Url));

                foreach (IInjection injection in item.Injections)
                {
                    if (!m_ItemsToExclude.ContainsUri(injection.Url))
                    {
                        if (!KeepRunning)
                        {
                            return;
                        }
                        RaiseEventItemProcessing(new ItemProcessingEventArgs(injection));
                        RaiseEventStatusUpdating(String.Format(item.Name.ClearCurlyBraces() + ": " + BackupRestore.Engine.Properties.Resource.InjectionBackupStatus, progress, sequenceInjectionCount));
                        BackupInjection(injection, xmlSequenceElement);
                        progress++;
                        RaiseEventItemProcessed(new ItemProcessedEventArgs(injection));
                        UpdateProgress();
                    }
                }

                // The count attributes are written after each loop. A cancelled backup returns
                // before this point, so the sequence element is never appended without them.
                XmlAttribute attribute = m_XmlHeader.CreateAttribute("InjectionsCount");
                attribute.Value = sequenceInjectionCount.ToString();
                xmlSequenceElement.Attributes.Append(attribute);

                progress = 1;
                foreach (IElectronicReport electronicReport in item.ElectronicReports)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(electronicReport));
                    RaiseEventStatusUpdating(String.Format(item.Name.ClearCurlyBraces() + ": " + BackupRestore.Engine.Properties.Resource.ElectronicReportBackupStatus, progress++, item.ElectronicReports.Count));
                    BackupElectronicReport(electronicReport, xmlSequenceElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(electronicReport));
                    UpdateProgress();
                }

                attribute = m_XmlHeader.CreateAttribute("ElectronicReportsCount");
                attribute.Value = item.ElectronicReports.Count.ToString();
                xmlSequenceElement.Attributes.Append(attribute);

                progress = 1;
                foreach (IInstrumentMethod instrumentMethod in item.InstrumentMethods)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }

                    RaiseEventItemProcessing(new ItemProcessingEventArgs(instrumentMethod));
                    RaiseEventStatusUpdating(String.Format(item.Name.ClearCurlyBraces() + ": " + BackupRestore.Engine.Properties.Resource.InstrumentMethodBackupStatus, progress++, item.InstrumentMethods.Count));
                    BackupInstrumentMethod(instrumentMethod, xmlSequenceElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(instrumentMethod));
                    UpdateProgress();
                }

                attribute = m_XmlHeader.CreateAttribute("InstrumentMethodsCount");
                attribute.Value = item.InstrumentMethods.Count.ToString();
                xmlSequenceElement.Attributes.Append(attribute);

                progress = 1;
                foreach (IProcessingMethod processingMethod in item.ProcessingMethods)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(processingMethod));
                    RaiseEventStatusUpdating(String.Format(item.Name.ClearCurlyBraces() + ": " + BackupRestore.Engine.Properties.Resource.ProcessingMethodBackupStatus, progress++, item.ProcessingMethods.Count));
                    BackupProcessingMethod(processingMethod, xmlSequenceElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(processingMethod));
                    UpdateProgress();
                }

                attribute = m_XmlHeader.CreateAttribute("ProcessingMethodsCount");
                attribute.Value = item.ProcessingMethods.Count.ToString();
                xmlSequenceElement.Attributes.Append(attribute);

                progress = 1;
                foreach (IReportDefinition reportDefinition in item.ReportDefinitions)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(reportDefinition));
                    RaiseEventStatusUpdating(String.Format(item.Name.ClearCurlyBraces() + ": " + BackupRestore.Engine.Properties.Resource.ReportDefinitionBackupStatus, progress++, item.ReportDefinitions.Count));
                    BackupReportDefinition(reportDefinition, xmlSequenceElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(reportDefinition));
                    UpdateProgress();
                }

                attribute = m_XmlHeader.CreateAttribute("ReportDefinitionsCount");
                attribute.Value = item.ReportDefinitions.Count.ToString();
                xmlSequenceElement.Attributes.Append(attribute);

                progress = 1;
                foreach (var spectraLibrary in item.SpectraLibraries)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(spectraLibrary));
                    RaiseEventStatusUpdating(String.Format(item.Name.ClearCurlyBraces() + ": " + BackupRestore.Engine.Properties.Resource.SpectraLibraryBackupStatus, progress++, item.SpectraLibraries.Count));
                    BackupSpectraLibrary(spectraLibrary, xmlSequenceElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(spectraLibrary));
                    UpdateProgress();                    
                }

                attribute = m_XmlHeader.CreateAttribute("SpectraLibrariesCount");
                attribute.Value = item.SpectraLibraries.Count.ToString();
                xmlSequenceElement.Attributes.Append(attribute);

                progress = 1;
                foreach (IDataPresentationLayout dataPresentationLayout in item.DataPresentationLayouts)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(dataPresentationLayout));
                    RaiseEventStatusUpdating(String.Format(item.Name.ClearCurlyBraces() + ": " + BackupRestore.Engine.Properties.Resource.DataPresentationLayoutBackupStatus, progress++, item.DataPresentationLayouts.Count));
                    BackupDataPresentationLayout(dataPresentationLayout, xmlSequenceElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(dataPresentationLayout));
                    UpdateProgress();
                }

                attribute = m_XmlHeader.CreateAttribute("DataPresentationLayoutsCount");
                attribute.Value = item.DataPresentationLayouts.Count.ToString();
                xmlSequenceElement.Attributes.Append(attribute);

                // Associated files do not call UpdateProgress, which keeps the progress total in
                // line with CountChildren. CountChildren counts associated files only for
                // injection queries.
                foreach (IAssociatedFile associatedFile in item.AssociatedFiles)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(associatedFile));
                    RaiseEventStatusUpdating(item.Name + ": " + associatedFile.Name);
                    BackupAssociatedFile(associatedFile, xmlSequenceElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(associatedFile));                    
                }

                //back up the original procedure that the sequence was executed from
                if (item.OriginalProcedure != null)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(item.OriginalProcedure));
                    RaiseEventStatusUpdating(item.Name + ": " + item.OriginalProcedure.Name);
                    BackupProcedure(item.OriginalProcedure, xmlSequenceElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(item.OriginalProcedure));
                    UpdateProgress();
                }

                // The sequence's audit trail entries are written to a separate XML file, in
                // ascending order of their entry numbers. The index stores only that file's name.
                attribute = m_XmlHeader.CreateAttribute("SequenceAuditTrailFile");
                attribute.Value = XmlSerializeSequenceAuditTrailToFile(item);
                xmlSequenceElement.Attributes.Append(attribute);

                // Audit trail children are written as raw data items under the sequence. Other
                // children have already been handled through the typed collections above.
                foreach (var child in item.Children)
                {
                   if (KeepRunning && child is IAuditTrail)
                    {
                       BackupRawDataItem(child as IAuditTrail, xmlSequenceElement);
                    }
                }
                // The element is attached only after all of its children succeed. After a
                // cancellation or an exception, the sequence does not appear in the index.
                parentElement.AppendChild(xmlSequenceElement);

            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Each call adds one step to the percentage and to the logged item counter. The counter
        /// ends equal to the total from CountTotalItems only when the two stay in step.
        /// </summary>
        private void UpdateProgress()
        {
            m_CurrentProgress += m_ProgressStep;

            m_ProgressItemCounter++;

            s_Log.Info("Current progress item count: " + m_ProgressItemCounter);
            RaiseEventProgressUpdated(m_CurrentProgress);

        }

        /// <summary>
        /// Serializes a <see cref="IProcedure"/> instance and inserts it into the specified <see cref="XmlElement"/>
        /// as a child.
        /// </summary>
        /// <param name="item">Procedure instance to be copied.</param>
        /// <param name="parentElement">Element to attach this item to.</param>
        private void BackupProcedure(IProcedure item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                System.Collections.Generic.Dictionary<string, object> procedureConditions = new System.Collections.Generic.Dictionary<string, object>();
                // The serializer receives UpdateProgress as a callback, so progress for a
                // procedure's inner parts advances during serialization. This matches what
                // CountProcedureChildren counted.
                Action callBack = new Action(UpdateProgress);
                procedureConditions.Add("FireCallback", callBack);
                
                var xmlProcedureElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                    XmlSerializeItemToFile(item, procedureConditions));

                //back up blank run subtraction fixed injection and calibration fixed injection data
                if (item.SequenceDefinition != null && item.SequenceDefinition.AssociatedProcessingMethods != null
                    && item.SequenceDefinition.AssociatedProcessingMethods.Count > 0)
                {
                    XmlElement pmNode = m_XmlHeader.CreateElement("AssociatedProcessingMethods");
                    xmlProcedureElement.AppendChild(pmNode);

                    foreach (var assocPMethod in item.SequenceDefinition.AssociatedProcessingMethods)
                    {
                        //backing up shortcut items is taken care of when the complete method is backed up
                        if (!assocPMethod.Shortcut)
                        {
                            var pm = assocPMethod.Method;
                            XmlElement associatedPMNode = m_XmlHeader.CreateElement("AssociatedProcessingMethod");
                            XmlAttribute attribute = m_XmlHeader.CreateAttribute("ProcessingMethodName");
                            attribute.Value = pm.Name;
                            associatedPMNode.Attributes.Append(attribute);
                            pmNode.AppendChild(associatedPMNode);

                            //add fixed injection if the mode is set that way
                            if (pm.BlankRunSubtraction.SubtractionMode == BlankRunSubtractionMode.FixedInjection)
                            {
                                XmlElement blankRunNode = m_XmlHeader.CreateElement("BlankRunFixedInjection");
                                IInjection fixedInjection = pm.BlankRunSubtraction.FixedInjection;
                                foreach (ISignal signal in fixedInjection.Signals)
                                {
                                    if (!KeepRunning)
                                    {
                                        return;
                                    }
                                    BackupSignal(signal, blankRunNode, true);
                                }
                                associatedPMNode.AppendChild(blankRunNode);
                            }

                            //backup fixed injection calibration
                            if (pm.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.Fixed)
                            {
                                XmlElement fixedInjectionNode = m_XmlHeader.CreateElement("FixedInjectionList");
                                associatedPMNode.AppendChild(fixedInjectionNode);

                                foreach (IInjection injection in pm.Calibration.FixedInjectionList)
                                {
                                    XmlElement injectionNode = m_XmlHeader.CreateElement("FixedInjection");
                                    attribute = m_XmlHeader.CreateAttribute("FixedInjectionName");
                                    attribute.Value = injection.Name;
                                    injectionNode.Attributes.Append(attribute);

                                    if (!KeepRunning)
                                    {
                                        return;
                                    }
                                    foreach (ISignal signal in injection.Signals)
                                    {
                                        if (!KeepRunning)
                                        {
                                            return;
                                        }
                                        BackupSignal(signal, injectionNode, true);
                                    }
                                    foreach (var spectraField in injection.SpectralFields)
                                    {
                                        if (!KeepRunning)
                                        {
                                            return;
                                        }
                                        BackupRawDataItem(spectraField, injectionNode);
                                    }

                                    foreach (var msItem in injection.MSRawItems)
                                    {
                                        if (!KeepRunning)
                                        {
                                            return;
                                        }
                                        BackupRawDataItem(msItem, injectionNode);
                                    }

                                    if (injection.AuditTrail != null)
                                    {
                                        BackupAuditTrail(injection.AuditTrail, injectionNode, false, true);
                                    }

                                    fixedInjectionNode.AppendChild(injectionNode);
                                }
                            }
                        }
                    }
                }
                parentElement.AppendChild(xmlProcedureElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Serializes an instance  of an InjectionQueryDataItem and inserts it into the specified 
        /// element as a child. 
        /// </summary>
        /// <param name="item">InjectionQueryDataItem instance to be copied.</param>
        /// <param name="parentElement">Element to attach this item to.</param>
        private void BackupInjectionQuery(IInjectionQueryDataItem item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var xmlInjectionQueryElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                        XmlSerializeItemToFile(item, null));

                // Unlike the other methods, the query element is attached before its children. A
                // cancellation therefore leaves it in the index with only some of its children.
                parentElement.AppendChild(xmlInjectionQueryElement);

                int progress = 1;

                foreach (IReportDefinition reportDefinition in item.ReportDefinitions)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(reportDefinition));
                    RaiseEventStatusUpdating(String.Format(item.Name.ClearCurlyBraces() + ": " + BackupRestore.Engine.Properties.Resource.ReportDefinitionBackupStatus, progress++, item.ReportDefinitions.Count));
                    BackupReportDefinition(reportDefinition, xmlInjectionQueryElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(reportDefinition));
                    UpdateProgress();
                }

                var attribute = m_XmlHeader.CreateAttribute("ReportDefinitionsCount");
                attribute.Value = item.ReportDefinitions.Count.ToString();
                xmlInjectionQueryElement.Attributes.Append(attribute);

                progress = 1;
                foreach (IDataPresentationLayout dataPresentationLayout in item.DataPresentationLayouts)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(dataPresentationLayout));
                    RaiseEventStatusUpdating(String.Format(item.Name.ClearCurlyBraces() + ": " + BackupRestore.Engine.Properties.Resource.DataPresentationLayoutBackupStatus, progress++, item.DataPresentationLayouts.Count));
                    BackupDataPresentationLayout(dataPresentationLayout, xmlInjectionQueryElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(dataPresentationLayout));
                    UpdateProgress();
                }

                attribute = m_XmlHeader.CreateAttribute("DataPresentationLayoutsCount");
                attribute.Value = item.DataPresentationLayouts.Count.ToString();
                xmlInjectionQueryElement.Attributes.Append(attribute);

                foreach (IAssociatedFile associatedFile in item.AssociatedFiles)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }
                    RaiseEventItemProcessing(new ItemProcessingEventArgs(associatedFile));
                    RaiseEventStatusUpdating(item.Name + ": " + associatedFile.Name);
                    BackupAssociatedFile(associatedFile, xmlInjectionQueryElement);
                    RaiseEventItemProcessed(new ItemProcessedEventArgs(associatedFile));
                }
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Backs up an electronic report.
        /// </summary>
        /// <param name="item">Electronic report instance to be copied.</param>
        /// <param name="parentElement">Element to attach this item to.</param>
        private void BackupElectronicReport(IElectronicReport item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var xmlElectronicReportElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(),
                    XmlSerializeItemToFile(item, null));

                //iterate through InjectionReports and add each report raw data
                foreach (IElectronicInjectionReport injectionReport in item.InjectionReports)
                {
                    BackupRawDataItem(injectionReport, xmlElectronicReportElement);
                }
                parentElement.AppendChild(xmlElectronicReportElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Backs up the data vault folder.
        /// </summary>
        /// <param name="item">Data vaultinstance to backup.</param>
        /// <param name="parentElement">Element to attach this item to.</param>
        private void BackupDataVault(IDataSource item, XmlNode parentElement)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (parentElement == null)
            {
                throw new ArgumentNullException("parentElement");
            }

            try
            {
                var xmlFolderElement = CreateXmlElement(GetNextId(), item.Name, item.Url.ToString(), item.GetType().ToString(), 
                    XmlSerializeItemToFile(item, null));

                //now back up all the contents of the folder recursively
                foreach (var childItem in item.Children)
                {
                    if (!KeepRunning)
                    {
                        return;
                    }

                    // Recycle bin items inside the data vault are skipped, as they are at the top
                    // level.
                    if (RecycleBin.IsInRecycleBin(childItem.Url))
                    {
                        continue;
                    }

                    RaiseEventItemProcessing(new ItemProcessingEventArgs(childItem));
                    bool bProcessed = true;

                    if (childItem is IAssociatedFile)
                    {
                        BackupAssociatedFile(childItem as IAssociatedFile, xmlFolderElement);
                    }
                    else if (childItem is IElectronicReport)
                    {
                        BackupElectronicReport(childItem as IElectronicReport, xmlFolderElement);
                    }
                    else if (childItem is IInjectionQueryDataItem)
                    {
                        BackupInjectionQuery(childItem as IInjectionQueryDataItem, xmlFolderElement);
                    }
                    else if (childItem is IInstrumentMethod)
                    {
                        BackupInstrumentMethod(childItem as IInstrumentMethod, xmlFolderElement);
                    }
                    else if (childItem is IProcessingMethod)
                    {
                        BackupProcessingMethod(childItem as IProcessingMethod, xmlFolderElement);
                    }
                    else if (childItem is ISequence)
                    {
                        BackupSequence(childItem as ISequence, xmlFolderElement);
                    }
                    else if (childItem is IReportDefinition)
                    {
                        BackupReportDefinition(childItem as IReportDefinition, xmlFolderElement);
                    }
                    else if (childItem is IDataPresentationLayout)
                    {
                        BackupDataPresentationLayout(childItem as IDataPresentationLayout, xmlFolderElement);
                    }
                    else if (childItem is ISpectraLibrary)
                    {
                        BackupSpectraLibrary(childItem as ISpectraLibrary, xmlFolderElement);
                    }
                    else if (childItem is IProcedure)
                    {
                        // Procedures found in a data vault are placed at the root of the index,
                        // not under the vault element.
                        BackupProcedure(childItem as IProcedure, m_XmlHeader.DocumentElement);
                    }
                    else if (childItem is ISubFolder)
                    {
                        BackupDirectory(childItem as ISubFolder, xmlFolderElement);
                    }
                    else
                    {
                        bProcessed = false;
                    }
                    if (bProcessed)
                    {
                        RaiseEventItemProcessed(new ItemProcessedEventArgs(childItem));
                        UpdateProgress();
                    }
                }
                parentElement.AppendChild(xmlFolderElement);
            }
            catch (CmExportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmExportException(ex, item);
            }
        }

        /// <summary>
        /// Finishes the backup process by checking the temporary file and then moving it to the user specified location.
        /// </summary>
        /// <exception cref="FileNotFoundException">File is expected, but it is not found in the specified locations.</exception>
        private void FinishBackup()
        {
            string sourceFile = TemporaryBackupFileName;
            if (!File.Exists(sourceFile))
            {
                throw new FileNotFoundException(string.Format(BackupRestore.Engine.Properties.Resource.TemporaryBackupFileIsNotFound, sourceFile));
            }

            string destination = BackupFileName;
            // An existing file at the destination is replaced. File.Move does not overwrite, so
            // the old file is deleted first.
            if (File.Exists(destination))
            {
                File.Delete(destination);
            }
            File.Move(sourceFile, destination);
        }

        /// <summary>
        /// Cleans up the temporary backup file and closes the files associated with the creation of the backup file.
        /// </summary>
        private void CleanUpBackup()
        {
            CleanUpBackupStream();
            string sourceFile = TemporaryBackupFileName;
            if (File.Exists(sourceFile))
            {
                File.Delete(sourceFile);
            }
        }

        /// <summary>
        /// Cleans up the backup file streams.
        /// </summary>
        private void CleanUpBackupStream()
        {
            if (m_ZipArchive != null)
            {
                // The archive may already have been disposed by its using block, or it may fail
                // while writing its central directory. Either way, cleanup goes on and the field
                // is always cleared.
                try
                {
                    m_ZipArchive.Dispose();
                    
                }
                catch
                {
                }
                m_ZipArchive = null;
            }
            m_XmlHeader = null;
            m_DataItemsToBackup = null;
        }

        /// <summary>
        /// Serializes the data that is saved in the ICacheDataProperty
        /// Adds it to the backup directory to be copied to the 
        /// backup file and adds the filename to the element so it will
        /// be able to be found in the restore process.
        /// </summary>
        /// <param name="cacheDataFilenameAttributeName"></param>
        /// <param name="element"></param>
        /// <param name="item"></param>
        private void BackupCacheData(string cacheDataFilenameAttributeName, XmlElement element, IDataItem item)
        {
            var cacheFilename = CreateCacheDataFileEntry(item);
            //check to see if there was something to backup
            if (!String.IsNullOrEmpty(cacheFilename))
            {
                //create new attribute to place the file name of this cache data
                XmlAttribute attribute = m_XmlHeader.CreateAttribute(cacheDataFilenameAttributeName);
                attribute.Value = cacheFilename;
                element.Attributes.Append(attribute);
            }
        }

        /// <summary>
        /// Serializes the data that is saved in the ICacheDataProperty
        /// Adds it to the backup directory to be copied to the 
        /// backup file.
        /// </summary>
        /// <param name="item"></param>
        /// <returns>Name of the file that the cache data was serialized to.
        /// null if no cache data to serialize.
        /// </returns>
        private string CreateCacheDataFileEntry(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var cacheData = item as ICacheDataProperty;
            if (cacheData == null)
            {
                throw new ArgumentException("item must support the ICacheDataProperty interface.", "item");
            }

            var buf = cacheData.CacheData;
            // A null buffer means there is no cache data: no entry is written and null is
            // returned. An empty buffer still produces an entry.
            if (buf != null)
            {
                //create a unique file name by combining the item name, an underscore and the next available id
                string filename = String.Concat(Path.GetFileName(item.Url.ToString()), "_", GetNextFileId(), ".cache");

                using (var bw = new BinaryWriter(m_ZipArchive.CreateEntry(filename).Open()))
                {
                    bw.Write(buf);
                }
                return filename;
            }
            return null;

        }

        /// <summary>
        /// Function to free unmanaged resources.
        /// </summary>
        /// <param name="disposing">Flag to indicate if managed as well as unmanaged resources are to be freed.</param>
        internal override void Dispose(bool disposing)
        {
            // Repeated calls release resources only once, but base.Dispose is still called every
            // time.
            if (!m_Disposed)
            {
                try
                {
                    if (disposing)
                    {
                        // Free all the managed resources here
                        if (m_ZipArchive != null)
                        {
                            m_ZipArchive.Dispose();
                        }
                    }
                }
                finally
                {
                    m_DataItemsToBackup = null;
                }
            }
            // Be sure to call the base class dispose function
            base.Dispose(disposing);
        }
    }
}
