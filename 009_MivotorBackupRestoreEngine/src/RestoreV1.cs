/*
 * Reads a zip-based backup described by an XML header and recreates its data items, either in the
 * database through RestoreDataItems or under a given folder through RestoreToFolder. Each header
 * node names a zip entry holding the item's XML, and sometimes raw-data and cache-data entries as
 * well. The Load methods read these entries and recurse into child nodes, so they only work while
 * m_ZipArchive is open. RestoreDataItems restores ordinary items first, then spectra libraries,
 * then procedures, and finally repoints library references in processing methods using the map of
 * original to restored library URLs. Progress, status, overwrite prompts, cancellation through
 * KeepRunning and errors are all reported by raising the base class's events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Transactions;
using System.Xml;
using Mivotor.BackupRestore.Engine.Properties;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;

using DataItem = Mivotor.Chromeleon.Data.DataItem;
using ElectronicInjectionReport = Mivotor.Chromeleon.Data.ElectronicInjectionReport;
using ElectronicReport = Mivotor.Chromeleon.Data.ElectronicReport;
using Injection = Mivotor.Chromeleon.Data.Injection;
using InjectionQueryDataItem = Mivotor.Chromeleon.Data.InjectionQueryDataItem;
using Procedure = Mivotor.Chromeleon.Data.Procedure;
using ProcessingMethod = Mivotor.Chromeleon.Data.ProcessingMethod;
using Sequence = Mivotor.Chromeleon.Data.Sequence;
using SpectraLibrary = Mivotor.Chromeleon.Data.SpectraLibrary;
using SubFolder = Mivotor.Chromeleon.Data.SubFolder;


namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// V1 backup restore implements the import functionality of the engined.
    /// It supports the engine v1.0 restore logic.
    /// </summary>
    public class RestoreV1 : Restore
    {
        /// <summary>
        /// Candidate types for a top-level node, tried in this order by TryGetKnownType, where the
        /// first match wins. SubFolder is not listed because callers test for it separately.
        /// MSRawItem and CustomRawItem are loaded only as children of injections or fixed
        /// injections.
        /// </summary>
        private static readonly Type[] m_SupportedTypes = { typeof(AssociatedFile), typeof(AuditTrail), typeof(DataPresentationLayout), typeof(ElectronicInjectionReport), typeof(ElectronicReport), typeof(Injection), typeof(InjectionQueryDataItem), typeof(InstrumentMethod), typeof(Procedure), typeof(ProcessingMethod), typeof(ReportDefinition), typeof(Sequence), typeof(Signal), typeof(SpectralField), typeof(SpectraLibrary) };
        /// <summary>
        /// Every processing method loaded so far, keyed by the header node it came from. XmlNode
        /// does not override Equals, so keys compare by reference and a node loaded twice is
        /// registered once. RestoreDataItems walks this map at the end to repoint spectra library
        /// references to the restored libraries.
        /// </summary>
        private readonly Dictionary<XmlNode, IProcessingMethod> m_ProcessingMethods = new Dictionary<XmlNode, IProcessingMethod>();
        /// <summary>
        /// Maps a library's original Url attribute, as written in the header, to the Uri it
        /// received after restore. RestoreDataItem fills it for top-level libraries and
        /// LoadSequence for libraries inside a sequence. A library already restored with its
        /// sequence is therefore skipped in the library pass.
        /// </summary>
        private readonly Dictionary<string, Uri> m_RestoredLibraries = new Dictionary<string, Uri>();
        //Conversion of Uri from/to String
        //By default, .Net Uri normalizes any Uri-string. This can cause problems in certain cases (DCMS-1184)
        //
        //Here dictionary definition:
        //Key:  contains the Url of the old Workflow/Library as specified in the xml header file
        //Value: contains a Uri of the converted/restored Workflow/Library
        private readonly Dictionary<string, Uri> m_RestoredWorkflows = new Dictionary<string, Uri>();

        /// <summary>
        /// Expected number of progress steps. RestoreDataItems reads it from the header's ItemCount
        /// attribute and falls back to 100.
        /// </summary>
        private double m_ItemCount;
        /// <summary>
        /// Counts UpdateProgress calls for the log only; Initialize resets it.
        /// </summary>
        private int m_ProgressItemCounter;

        /// <summary>
        /// Constructs a restore engine object to restore a data item.
        /// </summary>
        /// <param name="backupStream">The backup Stream.</param>
        /// <param name="sourceDescription">Description of the source.</param>
        /// <param name="xmlHeader">Contains the header infos and the content of all runs associated.</param>
        /// <param name="isUnitTest">true if is unit test</param>
        public RestoreV1(Stream backupStream, string sourceDescription, XmlDocument xmlHeader, bool isUnitTest = false)
        {
            // The zip archive is opened over this stream only when a restore starts, and with
            // leaveOpen set, so disposing the archive leaves the stream open.
            m_BackupStream = backupStream;
            m_SourceDescription = sourceDescription;
            m_XmlHeader = xmlHeader;
            m_IsUnitTest = isUnitTest;
            // Because Initialize is sealed in this class, the call from the constructor cannot
            // reach an override in a further derived class.
            Initialize();
        }

        /// <summary>
        /// Initialize object.
        /// </summary>
        protected sealed override void Initialize()
        {
            // Base state is reset first, then the library map, the processing-method map and the
            // progress counter kept by this class.
            base.Initialize();
            m_ProcessingMethods.Clear();
            m_RestoredLibraries.Clear();
            m_ProgressItemCounter = 0;
        }

        /// <summary>
        /// Recreates the backed-up items as children of the given folder without going through
        /// RestoreDataItem: there are no transactions, no overwrite checks, no exclusion of
        /// top-level items and no item-restored events here. The Load methods still raise status
        /// and progress events. Sub-item URIs collected by RestoreFromNode are discarded, and an
        /// item whose parent folder cannot be resolved is skipped silently.
        /// </summary>
        public void RestoreToFolder(IFolder folder)
        {
            // create T boxes for the specified destination folder
            var folderUri = folder.Url;
            // The restore items must exist before the loop below. KeepRunning must be true because
            // RestoreFromNode and the Load methods return null as soon as it is false.
            AddRestoreItems(m_XmlHeader.DocumentElement, folderUri);

            KeepRunning = true;

            // m_ZipArchive is the archive that every Load method reads from, so all loading has to
            // happen inside this using block. leaveOpen keeps m_BackupStream open after disposal,
            // and the encoding for entry names comes from the header.
            using (m_ZipArchive = new ZipArchive(m_BackupStream, ZipArchiveMode.Read, true, GetZipEncoding(m_XmlHeader)))
            {
                if (m_ZipArchive.Entries.Count == 0)
                {
                    // if for any reason the zip archive is empty, there is no need to proceed with restore
                    throw new InvalidOperationException(Resource.BackupHasInvalidHeader);
                }

                foreach (var item in m_RestoreItems)
                {
                    var node = item.Node;

                    // The parent is resolved from the destination with its last segment removed. A
                    // null parent skips the item without error.
                    var parentFolder = GetParentFolder(folder, new Uri(ExtractParentItemDestinationUrl(item.DestUri.ToString())));
                    if (parentFolder == null) continue;

                    // Subfolders are tested first because SubFolder is not among the supported
                    // types and would otherwise match nothing.
                    if (IsKnownType(node, typeof(SubFolder)))
                    {
                        var subFolder = LoadDirectory(node);
                        parentFolder.Children.Add(subFolder);
                    }
                    else if (TryGetKnownType(node, out var foundType))
                    {
                        // A null result, as after a cancellation, is simply not added to the
                        // folder.
                        var dataItem = RestoreFromNode(node, parentFolder, foundType, new List<Uri>());
                        if (dataItem != null)
                            parentFolder.Children.Add(dataItem);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the content of the backup stream into the chromeleon database.
        /// </summary>
        internal override void RestoreDataItems()
        {
            // Every early return for cancellation inside this try still reaches the finally block,
            // so the item lists are cleared on every exit path.
            try
            {
                // sorting to ensure that the procedures will be restore at the end, after the required sub-items (chrom panes, signals ...)
                var restoreItemsSorted = m_RestoreItems.OrderBy(p => p.Node.GetId());

                // In case the destination parent folder is locked, throw an exception
                if(restoreItemsSorted.Any())
                {
                    // Only the parent of the first sorted item is checked. A locked destination
                    // throws before the archive is opened, and the catch below reports it as an
                    // import error.
                    ItemCache.TryGetItem(restoreItemsSorted.First().DestUri.ParentUri(), out var dest);
                    if (dest != null && dest.Locked)
                    {
                        throw new InvalidOperationException(String.Format(Resource.LockedDestination, dest.Url), null);
                    }
                }

                // Without a parsable ItemCount attribute the progress scale assumes 100 items.
                // This double.TryParse overload parses with the current culture.
                m_ItemCount = 100;
                var attribute = m_XmlHeader.DocumentElement.Attributes["ItemCount"];
                if (attribute != null && double.TryParse(attribute.Value, out var value))
                {
                    m_ItemCount = value;
                }

                // The library pass, the procedure pass and the processing-method fix-up all stay
                // inside this block because the Load methods read from m_ZipArchive.
                using (m_ZipArchive = new ZipArchive(m_BackupStream, ZipArchiveMode.Read, true, GetZipEncoding(m_XmlHeader)))
                {
                    if (m_ZipArchive.Entries.Count == 0)
                    {
                        // if for any reason the zip archive is empty, there is no need to proceed with restore
                        throw new InvalidOperationException(Resource.BackupHasInvalidHeader);
                    }

                    m_CurrentProgress = 0;
                    // Each UpdateProgress call adds this step, so ItemCount calls reach 100.
                    // Example: an ItemCount of 40 gives a step of 2.5. A zero or negative count
                    // divides 100 by 1, so a single call already reports 100.
                    m_ProgressStep = 100 / (m_ItemCount > 0 ? m_ItemCount : 1);

                    // Restoring a library should always be done before restoring a method/workflow
                    var libs = new RestoreItems();
                    // Both lists keep the sorted order, so deferred libraries and procedures are
                    // restored in the same relative order as they appear in the first pass.
                    var procedures = new RestoreItems();

                    s_Log.Info("Restore item count: " + m_ItemCount);

                    foreach (var item in restoreItemsSorted)
                    {
                        // Cancellation is checked before each item. Returning here raises the
                        // cancelled event but no finished event.
                        if (!KeepRunning)
                        {
                            RaiseEventRestoreCancelled();
                            return;
                        }

                        var node = item.Node;
                        // Exclusion is decided by the node's original Url attribute, which every
                        // restore item's node must carry.
                        if (m_ItemsToExclude.Contains(node.Attributes["Url"].Value))
                        {
                            continue;
                        }

                        var isProcedure = IsKnownType(node, typeof(Procedure));
                        var isLibrary = IsKnownType(node, typeof(SpectraLibrary));
                        if (isLibrary)
                        {
                            // restore at first all libraries, so that we have them available for restoring a method
                            libs.Add(item);
                            continue;
                        }

                        if (isProcedure)
                        {
                            // all procedures are restored at the end, after all the libraries are restored
                            procedures.Add(item);
                            continue;
                        }

                        // Every other item is restored immediately in sorted order, including
                        // sequences together with the libraries and processing methods they
                        // contain.
                        RestoreData(item);
                    }

                    // restore all the libraries
                    foreach (var item in libs)
                    {
                        if (!KeepRunning)
                        {
                            RaiseEventRestoreCancelled();
                            return;
                        }

                        // restore only the libraries that have not been restored so far
                        var node = item.Node;
                        var libUrl = node.Attributes["Url"].Value;
                        // A library that was already restored inside a sequence during the first
                        // pass is in m_RestoredLibraries and is not restored again.
                        if (!m_RestoredLibraries.ContainsKey(libUrl))
                        {
                            // The destination is rewritten before restoring, so a library whose
                            // old parent folder no longer exists goes into a recreated folder
                            // named after that parent.
                            item.DestUri = new Uri(GetDestinationLibraryUriString(item.DestUri));
                            RestoreData(item);
                        }
                    }

                    // restore all the procedures
                    foreach (var item in procedures)
                    {
                        if (!KeepRunning)
                        {
                            RaiseEventRestoreCancelled();
                            return;
                        }

                        // restore only the procedures that have not been restored so far
                        var node = item.Node;
                        var workflowUrl = node.Attributes["Url"].Value;
                        // Procedures are looked up by original Url, so one that appears twice in
                        // the header is restored once.
                        if (!m_RestoredWorkflows.ContainsKey(workflowUrl))
                        {
                            // Every procedure is moved to the first folder level of its
                            // destination; see GetDestinationWorkflowUriString.
                            item.DestUri = new Uri(GetDestinationWorkflowUriString(item.DestUri));
                            RestoreData(item);
                        }
                    }

                    // the access right check and the update of the database have to be performed at the same time
                    // => they have to be linked in the same transaction
                    using (var ts = new TransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue))
                    {
                        foreach (var methodInfo in m_ProcessingMethods)
                        {
                            if (!KeepRunning)
                            {
                                RaiseEventRestoreCancelled();
                                return;
                            }

                            //now we have the url of the associated library fixed, so we need to update the library uri for all those references
                            SetProcessingMethodLibrariesUri(methodInfo.Value);
                        }

                        ts.Complete();
                    }

                    // LockDataItems runs only after all passes and the fix-up have finished. This
                    // keeps sequences that LoadSequence unlocked editable while their children are
                    // added.
                    LockDataItems();

                    RaiseEventRestoreFinished(new RestoreFinishedEventArgs(m_ParentFoldersCollection, m_RestoredItemsUri));
                }
            }
            catch (Exception ex)
            {
                s_Log.Error(ex);

                // Whether a caught exception is shown as an import error or as a cancellation
                // depends only on KeepRunning at the moment it is caught.
                if (KeepRunning)
                {
                    RaiseEventErrorOccurred(Resource.ImportError, ex, false);
                }
                else
                {
                    RaiseEventRestoreCancelled();
                }
            }
            finally
            {
                // These lists are emptied whether the restore finished, was cancelled or failed.
                // The header is dropped as well, so this instance holds no header after the call.
                m_RestoreItems.Clear();
                m_ItemsToExclude.Clear();
                m_LockedDataItems.Clear();
                m_XmlHeader = null;
            }
        }

        /// <summary>
        /// Builds the destination string for a library. It stays unchanged when the URI has no
        /// parent, when the parent exists in the item cache, or when the parent has an extension
        /// longer than three characters, dot included, other than seq. Otherwise the parent's last
        /// segment, without its extension, becomes a folder. Example: parent segments "/", "A/",
        /// "B.seq" and a destination ending in "L" give the path /A/B/L.
        /// </summary>
        private string GetDestinationLibraryUriString(Uri destinationUri)
        {
            // we really want the version of ToString that escapes characters!
            var uriString = destinationUri.ToString();

            // If the library is inside a subfolder and the subfolder does not exist, we want to recreate it, so we need to adjust the Uri
            var libParentUri = destinationUri.ParentUri();
            if (libParentUri == null)
            {
                return uriString;
            }

            // If the subfolder exists, nothing to be done
            if (ItemCache.TryGetItem(libParentUri, out _))
            {
                return uriString;
            }

            // If the parent isn't a library nothing to be done
            var extension = Path.GetExtension(libParentUri.ToString());
            // Path.GetExtension includes the dot, so ".seq" has length 4 and passes the length
            // test. A shorter extension such as ".ab", or no extension at all, also falls through
            // to the rebuild.
            if (!string.IsNullOrEmpty(extension) && extension.Length > ("seq").Length)
            {
                extension = extension.Substring(1);
                if (extension != "seq")
                {
                    return uriString;
                }
            }

            // Copy all the segments except the last, which is the subfolder name
            var newLibParent = string.Empty;
            var libParentUriSegments = libParentUri.Segments;
            // Uri segments keep their trailing slash, so joining all but the last one yields the
            // grandparent path directly, for example "/A/".
            for (var i = 0; i < libParentUriSegments.Length - 1; i++)
            {
                newLibParent += libParentUriSegments[i];
            }

            // Use the name of the library as the new directory, instead of the deleted directory
            var name = Path.GetFileNameWithoutExtension(libParentUriSegments[libParentUriSegments.Length - 1]);
            newLibParent += name;
            newLibParent += Path.AltDirectorySeparatorChar;

            // After the directory, copy the final segment
            var segments = destinationUri.Segments;
            newLibParent += segments[segments.Length - 1];

            // Only the scheme, the host and the new path are carried over. Any port, query or
            // fragment of the original URI is not copied.
            var ub = new UriBuilder(destinationUri.Scheme, destinationUri.Host) { Path = newLibParent };
            uriString = ub.Uri.ToString();
            return uriString;
        }

        /// <summary>
        /// Replaces only absolute library references whose Uri.ToString form is a key in
        /// m_RestoredLibraries. The key must therefore match the header's Url string exactly in
        /// that form. Relative or unknown references are left unchanged.
        /// </summary>
        private void SetProcessingMethodLibrariesUri(IProcessingMethod processingMethod)
        {
            foreach (var libRef in processingMethod.SpectraLibraryScreening.LibraryReferences)
            {
                var url = libRef.Url;
                if (url.IsAbsoluteUri)
                {
                    var libUref = url.ToString();
                    if (m_RestoredLibraries.ContainsKey(libUref))
                    {
                        libRef.Url = m_RestoredLibraries[libUref];
                    }
                }
            }
        }

        /// <summary>
        /// Restores one header item and reports it to listeners, raising the procedure event before
        /// the item event. UpdateProgress runs on every call, including items that were skipped and
        /// returned null, so skipped items also count toward the progress scale.
        /// </summary>
        private void RestoreData(RestoreItem restoreItem)
        {
            var dataItem = RestoreDataItem(restoreItem);
            if (dataItem != null)
            {
                if (dataItem is IProcedure procedure)
                    RaiseEventProcedureRestored(procedure);

                // Get the item type
                var itemType = restoreItem.Node.Attributes["ItemType"].Value;
                // The reported type is the text after the last dot: "A.B.Sequence" gives
                // "Sequence". With no dot, LastIndexOf returns -1 and the whole string is kept.
                var type = itemType.Substring(itemType.LastIndexOf(".", StringComparison.Ordinal) + 1);

                // The destination is reported unescaped, while the item URL is passed on exactly
                // as the data item returns it.
                var destinationFolder = Uri.UnescapeDataString(restoreItem.DestUri.ToString());

                var itemUrl = dataItem.Url;

                RaiseEventItemRestored(new ItemRestoredEventArgs(restoreItem.Node.Attributes["Name"].Value, destinationFolder, type, itemUrl));
            }

            UpdateProgress();
        }

        // This method restores a data item using the path (destination) attribute value of the given node
        // If the extraction type is KnownDataItem - it uses the item url attribute
        private IDataItem RestoreDataItem(RestoreItem restoreItem)
        {
            var destination = restoreItem.DestUri;
            var node = restoreItem.Node;

            if (m_BackupStream == null)
            {
                throw new InvalidOperationException("Backup stream is not assigned");
            }

            var dataItemUriString = destination.ToString();
            var originalDataItemUriString = node.Attributes["Url"].Value;
            var originalDataItemUri = new Uri(originalDataItemUriString);

            // An item whose original URL lies in the recycle bin is not restored and yields null.
            if (RecycleBin.IsInRecycleBin(originalDataItemUri))
            {
                return null;
            }

            // A destination ending in '/' names a folder, so the original item's last segment is
            // appended. For example, a destination ending in /T/ with an original ending in
            // /Old/S1 becomes one ending in /T/S1.
            if (dataItemUriString.LastIndexOf(Path.AltDirectorySeparatorChar) == dataItemUriString.Length - 1)
            {
                dataItemUriString += originalDataItemUri.Segments[originalDataItemUri.Segments.Length - 1];
            }

            var itemType = node.GetItemType();
            if (string.IsNullOrEmpty(itemType))
            {
                return null;
            }

            var isLibrary = IsKnownType(node, typeof(SpectraLibrary));
            // These checks run before the transaction opens. A library restored earlier, even one
            // restored inside a sequence, or a procedure restored earlier returns null here.
            if (isLibrary && m_RestoredLibraries.ContainsKey(originalDataItemUriString))
            {
                return null;
            }

            var isWorkflow = IsKnownType(node, typeof(Procedure));
            if (isWorkflow && m_RestoredWorkflows.ContainsKey(originalDataItemUriString))
            {
                return null;
            }

            var restoredSubItemsUri = new List<Uri>();
            IDataItem dataItem = null;

            // Loading and attaching this item run in one ambient transaction. It is completed only
            // while KeepRunning is true, so a cancellation during loading leaves it uncompleted
            // and it is rolled back on dispose.
            using (var ts = new TransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue))
            {
                if (IsKnownType(node, typeof(SubFolder)))
                {
                    dataItem = RestoreFolder(node, dataItemUriString);
                }
                else if (HasToBeRestored(dataItemUriString, node) && TryGetKnownType(node, out var foundType))
                {
                    var parent = GetExtractedParentItem(dataItemUriString);
                    dataItem = RestoreFromNode(node, parent, foundType, restoredSubItemsUri);
                    if (dataItem != null)
                    {
                        AddToParentFolder(dataItem, parent);
                        AddAuditTrailCommentImportedFrom(dataItem);
                        if (isLibrary && !m_RestoredLibraries.ContainsKey(originalDataItemUriString))
                        {
                            m_RestoredLibraries.Add(originalDataItemUriString, dataItem.Url);
                        }

                        if (isWorkflow)
                        {
                            // Add cannot hit a duplicate key here, because a workflow already in
                            // the map returned null above.
                            m_RestoredWorkflows.Add(originalDataItemUriString, dataItem.Url);
                        }
                    }
                }

                if (KeepRunning)
                {
                    ts.Complete();
                }
            }
            // URIs of sub-items, such as libraries restored with a sequence, are recorded after
            // the item itself.
            if (dataItem != null)
                m_RestoredItemsUri.Add(dataItem.Url);
            m_RestoredItemsUri.AddRange(restoredSubItemsUri);

            return dataItem;
        }

        /// <summary>
        /// Returns the first entry of m_SupportedTypes that IsKnownType accepts for the node. If
        /// none matches, it returns false with a null type.
        /// </summary>
        private static bool TryGetKnownType(XmlNode node, out Type foundType)
        {
            var found = false;
            foundType = null;
            foreach (var type in m_SupportedTypes)
            {
                if (IsKnownType(node, type))
                {
                    found = true;
                    foundType = type;
                    break;
                }
            }

            return found;
        }

        private void AddToParentFolder(IDataItem dataItem, IParentItem parentFolder)
        {
            parentFolder.Children.Add(dataItem);
            // Parent URLs are collected for the argument of the finished event.
            m_ParentFoldersCollection.Add(parentFolder.Url);
        }

        // This method checks whether a given data item has to be restored or not
        // according to the Overwrite option
        private bool HasToBeRestored(string dataItemUriString, XmlNode node)
        {
            var dataItemUri = new Uri(dataItemUriString);
            var restoreItem = true;
            // An item missing from the cache is always restored. An existing one is restored only
            // when OverwriteItem answers Yes, and OverwriteItem first deletes it when the
            // privilege check passes.
            if (ItemCache.TryGetItem(dataItemUri, out var dataItem))
            {
                restoreItem = OverwriteItem(dataItem, node) == OverwriteActions.Yes;
            }

            return restoreItem;
        }

        /// <summary>
        /// Dispatches to the loader for the given type. Each loader except the sequence and library
        /// ones gets a reason text. A null result while KeepRunning is still true becomes an
        /// InvalidOperationException with that text, which is empty for a spectra library.
        /// LoadSequence returns null only after a cancellation.
        /// </summary>
        private IDataItem RestoreFromNode(XmlNode node, IParentItem parent, Type typeToRestore, List<Uri> restoredSubItemsUri)
        {
            if (typeToRestore == null)
            {
                return null;
            }

            // Because we can spent a lot of time here...
            if(!KeepRunning)
            {
                return null;
            }

            IDataItem dataItem;
            var reason = string.Empty;
            if (typeToRestore == typeof(Sequence))
            {
                dataItem = LoadSequence(node, parent, restoredSubItemsUri);
            }
            else if (typeToRestore == typeof(Injection))
            {
                reason = "Invalid injection";
                dataItem = LoadInjection(node, parent);
            }
            else if (typeToRestore == typeof(AuditTrail))
            {
                reason = "Invalid audit trail";
                dataItem = LoadAuditTrail(node, parent);
            }
            else if (typeToRestore == typeof(InstrumentMethod))
            {
                reason = "Invalid instrument method";
                dataItem = LoadInstrumentMethod(node);
            }
            else if (typeToRestore == typeof(ElectronicReport))
            {
                reason = "Invalid electronic report";
                dataItem = LoadElectronicReport(node);
            }
            else if (typeToRestore == typeof(InjectionQueryDataItem))
            {
                reason = "Invalid injection query";
                dataItem = LoadInjectionQuery(node);
            }
            else if (typeToRestore == typeof(SpectraLibrary))
            {
                dataItem = LoadSpectraLibrary(node);
            }
            else if (typeToRestore == typeof(ProcessingMethod))
            {
                reason = "Invalid processing method";
                dataItem = LoadProcessingMethod(node, parent);
            }
            else if (typeToRestore == typeof(ReportDefinition))
            {
                reason = "Invalid report definition";
                dataItem = LoadReportDefinition(node);
            }
            else if (typeToRestore == typeof(Procedure))
            {
                reason = "Invalid procedure";
                dataItem = LoadProcedure(node, parent);
            }
            else if (typeToRestore == typeof(AssociatedFile))
            {
                reason = "Invalid associated file";
                dataItem = LoadAssociatedFile(node);
            }
            else if (typeToRestore == typeof(DataPresentationLayout))
            {
                reason = "Invalid data presentation layout";
                dataItem = LoadDataPresentationLayout(node);
            }
            else if (typeToRestore == typeof(ElectronicInjectionReport))
            {
                reason = "Invalid electronic injection report";
                dataItem = LoadElectronicInjectionReport(node, parent);
            }
            else if (typeToRestore == typeof(SpectralField))
            {
                reason = "Invalid spectra field";
                dataItem = LoadSpectralField(node, parent);
            }
            else if (typeToRestore == typeof(Signal))
            {
                reason = "Invalid signal";
                dataItem = LoadSignal(node, parent);
            }
            else
            {
                throw new InvalidOperationException(typeToRestore.FullName + " is not supported");
            }

            if (dataItem == null && KeepRunning && typeToRestore != typeof(Sequence)) // sequence may return null is thrown an exception
            {
                throw new InvalidOperationException(reason);
            }

            return dataItem;
        }

        /// <summary>
        /// Throws rather than returning null, so a missing or non-parent destination leaves the
        /// surrounding transaction uncompleted.
        /// </summary>
        private static IParentItem GetExtractedParentItem(string destination)
        {
            // get rid of last item in destination which is item name.
            var extractedParent = ExtractParentItemDestinationUrl(destination);
            var parentItem = GetParentItem(extractedParent);
            if (parentItem == null)
            {
                throw new InvalidOperationException("Invalid parent");
            }

            return parentItem;
        }

        private static IParentItem GetParentItem(string parentItemUrl)
        {
            if (string.IsNullOrEmpty(parentItemUrl))
            {
                throw new ArgumentException("parentItemUrl");
            }

            IParentItem parentItem = null;
            var uri = new Uri(parentItemUrl);

            // An item already known to the cache is reloaded before GetOrCreateItem returns it,
            // and a missing one is created. A data item that is not an IParentItem yields null.
            if (ItemCache.TryExists(uri))
            {
                ItemCache.Reload(uri);
            }

            var dataItem = ItemCache.GetOrCreateItem(uri);
            if (dataItem != null)
            {
                parentItem = dataItem as IParentItem;
            }

            return parentItem;
        }

        /// <summary>
        /// The code page comes from the header's UsedCodePage attribute; for example, "850" selects
        /// Encoding.GetEncoding(850). An absent or non-numeric value falls back to the OEM code
        /// page of the current thread's culture. The result decodes the zip entry names.
        /// </summary>
        private Encoding GetZipEncoding(XmlDocument xmlHeader)
        {
            var root = xmlHeader.DocumentElement;
            if (root != null)
            {
                // Try to find encoding in xml
                var encodingXml = root.GetAttribute("UsedCodePage");
                if (!string.IsNullOrEmpty(encodingXml))
                {
                    if (int.TryParse(encodingXml, out var encodingCodePage))
                    {
                        return Encoding.GetEncoding(encodingCodePage);
                    }
                }
            }

            // We couldnt find the content of an attribute, so lets take the current code
            return Encoding.GetEncoding(Thread.CurrentThread.CurrentCulture.TextInfo.OEMCodePage);
        }

        /// <summary>
        /// Opens the zip entry named by the node's Filename attribute, loads it as XML and wraps it
        /// in a CmDataReader that knows type T. A missing entry throws with the entry name in the
        /// message.
        /// </summary>
        private CmDataReader CreateReader<T>(XmlNode node)
        {
            var entryName = node.Attributes["Filename"].Value;
            var entry = m_ZipArchive.GetEntry(entryName);
            if (entry == null)
            {
                throw new InvalidOperationException(string.Format(Resource.BackupZipEntryIsNotFound, entryName));
            }

            var doc = new XmlDocument();
            doc.Load(entry.Open());

            var reader = new CmDataReader(doc, new[] { typeof(T) });
            return reader;
        }

        /// <summary>
        /// Reads the entry's root object as T. Every loader built on a single entry goes through
        /// here.
        /// </summary>
        private T CreateDataItem<T>(XmlNode node)
        {
            var reader = CreateReader<T>(node);
            var source = reader.Source;
            var dataItem = source.ReadKnownObject<T>(string.Empty, true);
            return dataItem;
        }

        /// <summary>
        /// Restore an injection query
        /// </summary>
        /// <param name="node">holds the information with which data to restore the injection query.</param>
        /// <returns>Restored injection query</returns>
        private IInjectionQueryDataItem LoadInjectionQuery(XmlNode node)
        {
            try
            {
                // The query has its own entry. Its report definitions, layouts and associated
                // files are separate child nodes with their own entries, added in document order.
                var query = this.CreateDataItem<Mivotor.Chromeleon.Data.InjectionQueryDataItem>(node);
                var reportDefinitionCounter = 1;
                var dataPresLayoutCounter = 1;
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    if (!KeepRunning)
                    {
                        // On cancellation the query's parent reference is cleared before returning
                        // null.
                        query.Parent = null;
                        return null;
                    }

                    var progress = true;
                    if (IsKnownType(childNode, typeof(ReportDefinition)))
                    {
                        // The item name is concatenated into the format string, so its curly
                        // braces are removed first; otherwise string.Format would read them as
                        // placeholders. The counter and the header's count attribute fill the
                        // placeholders, for example 2 and 5 for the second of five.
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.ReportDefinitionRestoreStatus, reportDefinitionCounter, node.Attributes["ReportDefinitionsCount"].Value);
                        RaiseEventStatusUpdating(status);

                        var reportDefinition = LoadReportDefinition(childNode);
                        query.ReportDefinitions.Add(reportDefinition);
                        reportDefinitionCounter++;
                    }
                    else if (IsKnownType(childNode, typeof(DataPresentationLayout)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.DataPresentationLayoutRestoreStatus, dataPresLayoutCounter, node.Attributes["DataPresentationLayoutsCount"].Value);
                        RaiseEventStatusUpdating(status);

                        var dataPresLayout = LoadDataPresentationLayout(childNode);
                        query.DataPresentationLayouts.Add(dataPresLayout);
                        dataPresLayoutCounter++;
                    }
                    else if (IsKnownType(childNode, typeof(AssociatedFile)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.AssociatedFileRestoreStatus, Extensions.ClearCurlyBraces(childNode.Attributes["Name"].Value));
                        RaiseEventStatusUpdating(status);

                        var associatedFile = LoadAssociatedFile(childNode);
                        query.AssociatedFiles.Add(associatedFile);
                    }
                    else
                    {
                        // Unrecognised children do not advance the progress bar.
                        progress = false;
                    }
                    if (progress)
                        UpdateProgress();
                }

                return query;
            }
            catch (CmImportException)
            {
                // Import exceptions from nested loads pass through unchanged, and any other
                // exception is wrapped once with the failing node. The reported node is therefore
                // always the innermost one that failed.
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Restore a directory.
        /// </summary>
        /// <param name="node">holds the information with which data to restore the folder.</param>
        /// <returns>Restored folder</returns>
        internal override ISubFolder LoadDirectory(XmlNode node)
        {
            try
            {
                // RestoreToFolder calls this for subfolder nodes; RestoreDataItem uses
                // RestoreFolder instead.
                return this.CreateDataItem<SubFolder>(node);
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Restore a data presentation layout
        /// </summary>
        /// <param name="node">holds the information with which data to restore the data presentation layout.</param>
        /// <returns>Restored data presentation layout</returns>
        private IDataPresentationLayout LoadDataPresentationLayout(XmlNode node)
        {
            try
            {
                return this.CreateDataItem<DataPresentationLayout>(node);
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        private IReportDefinition LoadReportDefinition(XmlNode node)
        {
            try
            {
                return this.CreateDataItem<ReportDefinition>(node);
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        private ISpectraLibrary LoadSpectraLibrary(XmlNode node)
        {
            try
            {
                // Only the library object is read here. Callers record it in m_RestoredLibraries.
                return this.CreateDataItem<SpectraLibrary>(node);
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        private IInstrumentMethod LoadInstrumentMethod(XmlNode node)
        {
            try
            {
                return this.CreateDataItem<InstrumentMethod>(node);
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Restore a processing method
        /// </summary>
        /// <param name="node">holds the information with which data to restore  the processing method.</param>
        /// <param name="parentItem"></param>
        /// <returns>Restored processing method</returns>
        private IProcessingMethod LoadProcessingMethod(XmlNode node, IParentItem parentItem)
        {
            try
            {
                // The method is attached to its parent before its fixed injections are filled. It
                // is also registered in m_ProcessingMethods for the library fix-up that
                // RestoreDataItems runs at the end.
                var result =  this.CreateDataItem<ProcessingMethod>(node);
                result.Parent = parentItem;
                {
                    if (!this.m_ProcessingMethods.ContainsKey(node))
                    {
                        this.m_ProcessingMethods.Add(node, result);
                    }

                    // With fixed-injection blank run subtraction, the node must contain a
                    // BlankRunFixedInjection element. Each child of that element is loaded as a
                    // signal into the method's blank run injection.
                    if (result.BlankRunSubtraction.SubtractionMode == BlankRunSubtractionMode.FixedInjection)
                    {
                        var fixedInjectionElements = node.SelectSingleNode("BlankRunFixedInjection");
                        if (fixedInjectionElements == null)
                        {
                            throw new InvalidOperationException(Resource.CannotFindFixedInjectionElement);
                        }

                        foreach (XmlNode signalNode in fixedInjectionElements.ChildNodes)
                        {
                            //Load the signals into the blank run subtraction injection

                            this.LoadSignal(signalNode, result.BlankRunSubtraction.FixedInjection);
                        }
                    }

                    // Fixed calibration requires a FixedInjectionList element. Each fixed
                    // injection of the method is matched to a FixedInjection node with the same
                    // FixedInjectionName whose first child's Url contains the last segment of the
                    // injection URL. Only Signal children of the first match are loaded. An
                    // injection without a match gets no signals.
                    if (result.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.Fixed)
                    {
                        //Single point calibration

                        var fixedInjectionElements = node.SelectSingleNode("FixedInjectionList");
                        if (fixedInjectionElements == null)
                        {
                            throw new InvalidOperationException(Resource.CannotFindFixedInjectionElement);
                        }
                        var fixedInjections = fixedInjectionElements.SelectNodes("FixedInjection");
                        var fixedInjectionBlankRuns = fixedInjectionElements.SelectNodes("FixedInjectionBlankRun");

                        //Signal restore
                        foreach (var fixedInjection in result.Calibration.FixedInjectionList)
                        {
                            var urlSegments = fixedInjection.Url.Segments;
                            var urlLastSegment = urlSegments[urlSegments.Length - 1];

                            foreach (XmlNode injectionNode in fixedInjections)
                            {
                                // The URL test is a plain substring check with Contains on the
                                // first child's Url attribute, so that child must carry a Url
                                // attribute.
                                if (injectionNode.Attributes["FixedInjectionName"].Value.Equals(fixedInjection.Name)
                                    && injectionNode.ChildNodes.Count > 0 && injectionNode.ChildNodes[0].Attributes["Url"].Value.Contains(urlLastSegment))
                                {
                                    //Load the signals into the fixed calibration injection

                                    foreach (XmlNode signalNode in injectionNode.ChildNodes)
                                    {
                                        if (signalNode.Attributes["ItemType"].Value.Equals(typeof(Signal).ToString()))
                                        {
                                            this.LoadSignal(signalNode, fixedInjection);
                                        }
                                    }

                                    break;
                                }
                            }
                        }

                        //Blank Run Signal restore
                        foreach (var fixedInjection in result.Calibration.FixedInjectionBlankRunList)
                        {
                            var urlSegments = fixedInjection.Url.Segments;
                            var urlLastSegment = urlSegments[urlSegments.Length - 1];

                            foreach (XmlNode injectionNode in fixedInjectionBlankRuns)
                            {
                                if (injectionNode.Attributes["FixedInjectionName"].Value.Equals(fixedInjection.Name)
                                    && injectionNode.ChildNodes.Count > 0 && injectionNode.ChildNodes[0].Attributes["Url"].Value.Contains(urlLastSegment))
                                {
                                    //Load the signals into the fixed calibration blank run injection

                                    foreach (XmlNode signalNode in injectionNode.ChildNodes)
                                    {
                                        if (signalNode.Attributes["ItemType"].Value.Equals(typeof(Signal).ToString()))
                                        {
                                            this.LoadSignal(signalNode, fixedInjection);
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                    }
                }
                return result;
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Adds the step computed in RestoreDataItems to the running percentage and reports the new
        /// value. It is called once per top-level item, once per recognised child of a sequence or
        /// query, and from the procedure reader's callback.
        /// </summary>
        private void UpdateProgress()
        {
            m_CurrentProgress += m_ProgressStep;
            m_ProgressItemCounter++;
            s_Log.Info("Current progress item count: " + m_ProgressItemCounter);
            RaiseEventProgressUpdated(m_CurrentProgress);
        }

        /// <summary>
        /// Restore a procedure
        /// </summary>
        /// <param name="node">holds the information with which data to restore the procedure.</param>
        /// <param name="parentItem">parent to connect the restored item to</param>
        /// <returns>Restored procedure</returns>
        private IProcedure LoadProcedure(XmlNode node, IParentItem parentItem)
        {
            try
            {
                var reader = CreateReader<DataPresentationLayout>(node);

                // Update the Chrom panes loading - add call back to update progress
                reader.Conditions.AddDefine("FireCallback", new Action(() =>
                {
                    UpdateProgress();
                }));

                // Restore the workflow
                var returnValue = reader.Source.ReadKnownObject<Procedure>(string.Empty, true);

                // Get the associated processing methods
                var pmsElement = node.SelectSingleNode("AssociatedProcessingMethods");
                foreach (var associateProcessingMethod in returnValue.SequenceDefinition.AssociatedProcessingMethods)
                {
                    // Shortcuts are ignored since the pms will be updated once the original one is met 
                    if (associateProcessingMethod.Shortcut)
                    {
                        continue;
                    }

                    var processingMethod = associateProcessingMethod.Method;

                    // Restore signal from the chromatogram only for the backup block associated with the selected associateProcessingMethod
                    var pmElement = pmsElement.SelectNodes("AssociatedProcessingMethod").Cast<XmlNode>().FirstOrDefault(n => n.Attributes["ProcessingMethodName"]?.Value == processingMethod.Name);
                    if (pmElement == null)
                    {
                        throw new InvalidOperationException(string.Format(Resource.ProcessingMethodIsNotFoundInProcedureBackedUpData, processingMethod.Name));
                    }

                    // Load the fixed injection with the blank run signals
                    var fixedInjectionBlankRunElement = pmElement.SelectSingleNode("BlankRunFixedInjection");
                    // Only Signal children are loaded into the blank run injection; other item
                    // types in this block are ignored.
                    if (fixedInjectionBlankRunElement != null && fixedInjectionBlankRunElement.ChildNodes.Count > 0)
                    {
                        foreach (XmlNode signalNode in fixedInjectionBlankRunElement.ChildNodes)
                        {
                            // Cancellation inside the signal loops returns null at once, leaving
                            // the procedure partly filled and without a parent.
                            if(!KeepRunning)
                            {
                                return null;
                            }

                            if (signalNode.Attributes["ItemType"].Value.Equals(typeof(Signal).ToString()))
                            {
                                //Load the signals into the blank run subtraction injection

                                this.LoadSignal(signalNode, processingMethod.BlankRunSubtraction.FixedInjection);
                            }
                        }
                    }

                    //Load the fixed injection with the "internal" calibration signals

                    var fixedInjectionElement = pmElement.SelectSingleNode("FixedInjectionList");
                    // Calibration signals are loaded only when the block has a FixedInjectionList
                    // and the method has a calibration.
                    if (fixedInjectionElement != null && processingMethod.Calibration != null)
                    {
                        //Backup (Method):  Injection/Fixed Injection/Signal
                        //Backup (MS)    :  Injection/Fixed Injection/Signal, SpectralField, MSRawItem
                        //Backup (DAD)   :  Injection/Fixed Injection/Signal, SpectralField
                        //Backup (FLR)   :  Injection/Fixed Injection/Signal
                        //Backup (ECD)   :  Injection/Fixed Injection/Signal
                        //Backup (ANALOG):  Injection/Fixed Injection/Signal
                        //Backup (UV)    :  Injection/Fixed Injection/Signal

                        foreach (var fixedInjection in processingMethod.Calibration.FixedInjectionList)
                        {
                            var fixedInjectionName = fixedInjection.Name;

                            // Each fixed injection is matched to the first FixedInjection node
                            // with the same FixedInjectionName. Its children are then dispatched
                            // by comparing the ItemType attribute with the full .NET type name.
                            var fiNode = fixedInjectionElement.SelectNodes("FixedInjection").Cast<XmlNode>().FirstOrDefault(n => n.Attributes["FixedInjectionName"]?.Value == fixedInjectionName);
                            foreach (XmlNode signalNode in fiNode.ChildNodes)
                            {
                                //signals for the method (always present)
                                if (!KeepRunning)
                                {
                                    return null;
                                }

                                if (signalNode.Attributes["ItemType"].Value.Equals(typeof(Signal).ToString()))
                                {
                                    this.LoadSignal(signalNode, fixedInjection);
                                }

                                //additional signals for Multi-Wavelength detectors and Eclipses
                                else if(signalNode.Attributes["ItemType"].Value.Equals(typeof(SpectralField).ToString()))
                                {
                                    this.LoadSpectralField(signalNode, fixedInjection);
                                }

                                //additional signals for mass detectors
                                else if (signalNode.Attributes["ItemType"].Value.Equals(typeof(MSRawItem).ToString()))
                                {
                                    this.LoadMSRawItem(signalNode, fixedInjection);
                                }

                                else if (signalNode.Attributes["ItemType"].Value.Equals(typeof(AuditTrail).ToString()))
                                {
                                    // audit trails of fixed injections are not restored
                                }
                            }
                        }
                    }
                }

                // The parent is assigned only after all signals are in place. A cancelled run
                // returns null instead.
                if (!KeepRunning)
                {
                    returnValue = null;
                }
                else
                {
                    returnValue.Parent = parentItem;
                }

                return returnValue;
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        private ISpectralField LoadSpectralField(XmlNode node, IParentItem parentItem)
        {
            try
            {
                // The spectral field's description comes from the Filename entry, and its binary
                // data from the RawDataFilename entry, read straight from the entry stream.
                var item = CreateDataItem<SpectralField>(node);
                item.Parent = parentItem;

                var entryName = node.Attributes["RawDataFilename"].Value;
                var entry = m_ZipArchive.GetEntry(entryName);
                if (entry == null)
                {
                    throw new InvalidOperationException(string.Format(Resource.CanNotFindSpectralFieldRawDataInBackupFile, entryName)); 
                }

                using (var rawDataStream = entry.Open())
                {
                    item.ReadBinaryDataFrom(new BinaryReader(rawDataStream));
                }

                return item;
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// MS raw items are loaded only under injections or fixed injections and are not returned;
        /// the Parent assignment is their only link to the restored tree.
        /// </summary>
        private void LoadMSRawItem(XmlNode node, IParentItem parentItem)
        {
            try
            {
                var reader = CreateReader<SpectralField>(node);
                var source = reader.Source;
                var item = source.ReadKnownObject<MSRawItem>(string.Empty, true);
                item.Parent = parentItem;

                var entryName = node.Attributes["RawDataFilename"].Value;
                var entry = m_ZipArchive.GetEntry(entryName);
                if (entry == null)
                {
                    throw new InvalidOperationException(string.Format(Resource.CanNotFindSpectralFieldRawDataInBackupFile, entryName));
                }

                using (var rawDataStream = entry.Open())
                {
                    item.ReadBinaryDataFrom(new BinaryReader(rawDataStream));
                }
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Works like LoadMSRawItem, but for custom raw items found under injections.
        /// </summary>
        private void LoadCustomRawItem(XmlNode node, IParentItem parentItem)
        {
            try
            {
                var reader = CreateReader<SpectralField>(node);
                var source = reader.Source;
                var item = source.ReadKnownObject<CustomRawItem>(string.Empty, true);
                item.Parent = parentItem;

                var entryName = node.Attributes["RawDataFilename"].Value;
                var entry = m_ZipArchive.GetEntry(entryName);
                if (entry == null)
                {
                    throw new InvalidOperationException(string.Format(Resource.CanNotFindSpectralFieldRawDataInBackupFile, entryName));
                }

                using (var rawDataStream = entry.Open())
                {
                    item.ReadBinaryDataFrom(new BinaryReader(rawDataStream));
                }
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Copies a whole cache-data entry into the item's CacheData property. When the node lacks
        /// the named attribute nothing happens, so backups without cache data still load. An
        /// attribute naming a missing entry throws.
        /// </summary>
        private void TryLoadCacheData(string cacheDataFilenameAttributeName, XmlNode node, IDataItem item)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            if (item == null)
                throw new ArgumentNullException("item");


            // The argument checks all run before the archive is touched; an item without
            // ICacheDataProperty is rejected with an ArgumentException.
            var itemWithCacheData = item as ICacheDataProperty;

            if (itemWithCacheData == null)
                throw new ArgumentException("item must support the ICacheDataProperty interface.", "item");

            var attribute = node.Attributes[cacheDataFilenameAttributeName];
            if (attribute != null)
            {
                var entryName = attribute.Value;

                try
                {
                    var entry = m_ZipArchive.GetEntry(entryName);
                    if (entry == null)
                    {
                        var message = string.Format(Resource.CannotFindItemInBackupFile, entryName);
                        throw new InvalidOperationException(message);
                    }

                    using (var cacheDataStream = entry.Open())
                    {
                        using (var ms = new MemoryStream())
                        {
                            // CacheData takes a byte array, so the entry is copied completely into
                            // memory first.
                            cacheDataStream.CopyTo(ms);
                            itemWithCacheData.CacheData = ms.ToArray();
                        }
                    }
                }
                catch (CmImportException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new CmImportException(ex, node);
                }
            }
        }

        private ISignal LoadSignal(XmlNode node, IParentItem parentItem)
        {
            try
            {
                // A signal takes its description from Filename, its binary data from
                // RawDataFilename, its chromatogram from child nodes, and optional cache data from
                // ChmCacheDataFilename.
                var signal = CreateDataItem<Signal>(node);
                signal.Parent = parentItem;

                var entryName = node.Attributes["RawDataFilename"].Value;
                var entry = m_ZipArchive.GetEntry(entryName);
                if (entry == null)
                {
                    throw new InvalidOperationException(string.Format(Resource.CanNotFindSpectralFieldRawDataInBackupFile, entryName));
                }

                //we cannot use the entry.open stream since we need to be able to seek the position (io exceptions will be thrown)
                using (var memoryStream = new MemoryStream())
                {
                    var rawDataStream = entry.Open();

                    while (true)
                    {
                        // The entry is copied one byte at a time until ReadByte returns -1. The
                        // memory stream is then rewound so ReadBinaryDataFrom starts at the first
                        // byte.
                        var read = rawDataStream.ReadByte();
                        if (read == -1)
                        {
                            break;
                        }
                        memoryStream.WriteByte(Convert.ToByte(read));
                    }
                    memoryStream.Position = 0;
                    signal.ReadBinaryDataFrom(new BinaryReader(memoryStream));
                }

                if (node.ChildNodes.Count > 0)
                {
                    foreach (var child in node.ChildNodes)
                    {
                        var childNode = (XmlNode)child;
                        LoadChromatogram(node.ChildNodes[0], signal);
                    }
                }

                // Restore chromatogram cache-data, for V10 or later backups.
                // Old v1 backups (V8 or before) don't contain this:
                TryLoadCacheData("ChmCacheDataFilename", node, signal.Chromatogram);

                return signal;
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Restore an electronic report.
        /// </summary>
        /// <param name="node">holds the information with which data to restore the report.</param>
        /// <returns>Restored electronic report</returns>
        private IElectronicReport LoadElectronicReport(XmlNode node)
        {
            try
            {
                // Each child node of the report is loaded as an electronic injection report
                // attached to it.
                var report = this.CreateDataItem<Mivotor.Chromeleon.Data.ElectronicReport>(node);
                if (node.ChildNodes.Count > 0)
                {
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        this.LoadElectronicInjectionReport(childNode, report);
                    }
                }

                return report;
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Restore an electronic injection report.
        /// </summary>
        /// <param name="node">holds the information with which data to restore the report.</param>
        /// <param name="parentItem">AuditTrail item's parent item to connect the restored item to</param>
        /// <returns>Restored electronic injection report</returns>
        private IElectronicInjectionReport LoadElectronicInjectionReport(XmlNode node, IParentItem parentItem)
        {
            try
            {
                var injectionReport = this.CreateDataItem<ElectronicInjectionReport>(node);
                injectionReport.Parent = parentItem;

                var entryName = node.Attributes["RawDataFilename"].Value;
                var entry = m_ZipArchive.GetEntry(entryName);
                if (entry == null)
                {
                    throw new InvalidOperationException(string.Format(Resource.CanNotFindElectronicInjectionReportRawDataInBackupFile, entryName));
                }

                //we cannot use the entry.open stream since we need to be able to seek the position (io exceptions will be thrown)
                using (var memoryStream = new MemoryStream())
                {
                    var rawDataStream = entry.Open();

                    while (true)
                    {
                        var read = rawDataStream.ReadByte();
                        if (read == -1)
                        {
                            break;
                        }
                        memoryStream.WriteByte(Convert.ToByte(read));
                    }
                    memoryStream.Position = 0;
                    injectionReport.ReadBinaryDataFrom(new BinaryReader(memoryStream));
                }

                return injectionReport;
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Restore a Audit Trail.
        /// </summary>
        /// <param name="node">holds the information with which data to restore the AuditTrail.</param>
        /// <param name="parentItem">AuditTrail item's parent item to connect the restored item to</param>
        /// <returns>Restored AuditTrail item</returns>
        private IAuditTrail LoadAuditTrail(XmlNode node, IDataItem parentItem)
        {
            try
            {
                // The audit trail XML is read with no extra known types, and its binary content
                // then comes from the RawDataFilename entry.
                var entryName = node.Attributes["Filename"].Value;
                var entry = m_ZipArchive.GetEntry(entryName);
                if (entry == null)
                {
                    throw new InvalidOperationException(string.Format(Resource.CannotFindItemInBackupFile, entryName));
                }

                var doc = new XmlDocument();
                doc.Load(entry.Open());

                var reader = new CmDataReader(doc, Type.EmptyTypes);
                var source = reader.Source;
                IAuditTrail dataItem = source.ReadKnownObject<Mivotor.Chromeleon.Data.AuditTrail>(string.Empty, true);

                entryName = node.Attributes["RawDataFilename"].Value;
                entry = m_ZipArchive.GetEntry(entryName);
                if (entry == null)
                    throw new InvalidOperationException(string.Format(Resource.CanNotFindSignalRawDataInBackupFile, entryName));

                (dataItem).Parent = parentItem as IParentItem;

                using (var rawDataStream = entry.Open())
                {
                    (dataItem).ReadBinaryDataFrom(new BinaryReader(rawDataStream));
                }

                // An imported-from comment is added to every audit trail loaded here, including
                // those under injections and sequences.
                AddAuditTrailCommentImportedFrom(dataItem);
                return dataItem;
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        private void LoadChromatogram(XmlNode node, ISignal signal)
        {
            try
            {
                // The chromatogram XML is read into the object the signal already holds, under the
                // ChromatogramDataItem name, rather than into a new object.
                var entryName = node.Attributes["Filename"].Value;
                var entry = m_ZipArchive.GetEntry(entryName);
                if (entry == null)
                {
                    throw new InvalidOperationException(string.Format(Resource.CannotFindItemInBackupFile, entryName));
                }

                var doc = new XmlDocument();
                doc.Load(entry.Open());

                var reader = new CmDataReader(doc, new[] { typeof(Chromeleon.Data.IChromatogram) });
                var source = reader.Source;

                // Ensure the chromatogram has been created first. It's created at a low level on demand.
                var chromatogram = signal.Chromatogram;
                source.ReadObject<Chromeleon.Data.IChromatogram>("ChromatogramDataItem", chromatogram, true);
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Restore an associated file.
        /// </summary>
        /// <param name="node">holds the information with which data to restore the associated file.</param>
        /// <returns>Restored associated file</returns>
        private IAssociatedFile LoadAssociatedFile(XmlNode node)
        {
            try
            {
                return this.CreateDataItem<AssociatedFile>(node);
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        private IInjection LoadInjection(XmlNode node, IParentItem parentItem)
        {
            try
            {
                var injection = CreateDataItem<Mivotor.Chromeleon.Data.Injection>(node);
                //if we restore a loaded injection we need to change the injection state to part load
                {//special handling for having a status code indicating that data has to be read back from LC device
                 //in this case no data has to be backed up -> status can be set SAVED_PARTIAL
                    if ((injection.Status.Value != null)
                        && (
                            (injection.Status.Value.Value == (int)(INJECTION_STATUS_CODE.INJ_READ_TRACE))
                            || (injection.Status.Value.Value == (int)(INJECTION_STATUS_CODE.INJ_READ_CLEAN))
                            ))
                    {
                        // special storage type to force re-read of data from device 
                        // #1799 DCMS-2580 Do not use INJ_READ_TRACE/CLEAN as Acquisition - Storage Type 
                        injection.Status.Value = (double)INJECTION_STATUS_CODE.INJ_SAVED_SP;
                    }
                }

                // A missing SingleInjectionLocked attribute means unlocked. The value must be
                // exactly "True", because == on strings is ordinal and case-sensitive.
                var locked = string.Empty;
                if (node.Attributes["SingleInjectionLocked"] != null)
                    locked = node.Attributes["SingleInjectionLocked"].Value;

                // Cache data is optional here too; only a CacheDataFilename attribute triggers
                // loading.
                TryLoadCacheData("CacheDataFilename", node, injection);

                injection.SingleInjectionLocked = (locked == bool.TrueString);

                injection.Parent = parentItem;

                // Child nodes are dispatched by type, and each loader attaches its item to the
                // injection through Parent. Unknown children are ignored.
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // Check for Signal (plus chromatogram raw data and cache data), SpectralField and/or MSRawItem and Audit Trail
                    if (IsKnownType(childNode, typeof(Signal)))
                    {
                        LoadSignal(childNode, injection);
                    }
                    else if (IsKnownType(childNode, typeof(SpectralField)))
                    {
                        LoadSpectralField(childNode, injection);
                    }
                    else if (IsKnownType(childNode, typeof(MSRawItem)))
                    {
                        LoadMSRawItem(childNode, injection);
                    }
                    else if (IsKnownType(childNode, typeof(CustomRawItem)))
                    {
                        LoadCustomRawItem(childNode, injection);
                    }
                    else if (IsKnownType(childNode, typeof(AuditTrail)))
                    {
                        LoadAuditTrail(childNode, injection);
                    }
                }

                return injection;
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Restore a sequence
        /// </summary>
        /// <param name="node">holds the information with which data to restore the sequence.</param>
        /// <param name="parentItem">Sequence parent</param>
        /// <param name="restoredSubItemsUri">Contains the list of restored sub items, e.g. Processing Methods</param>
        /// <returns>Restored sequence</returns>
        private ISequence LoadSequence(XmlNode node, IParentItem parentItem, List<Uri> restoredSubItemsUri)
        {
            try
            {
                // Sub-items are attached either by adding them to the sequence's collections or by
                // giving them the sequence as parent. Progress advances once per recognised child.
                var sequence = this.CreateDataItem<Sequence>(node);

                // unlocking sequence, because it has to be altered during restore by
                // adding sub-items, etc.
                var isLockedBefore = sequence.Locked && sequence.SelfLocked;
                sequence.Locked = false;

                sequence.Parent = parentItem;

                var electronicReportsCounter = 1;
                var injectionsCounter = 1;
                var instrumentMethodsCounter = 1;
                var libraryCounter = 1;
                var processingMethodsCounter = 1;
                var reportDefinitionCounter = 1;
                var dataPresLayoutCounter = 1;

                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // Every child must carry a Url attribute. Excluded children are skipped
                    // without any progress step.
                    var url = childNode.Attributes["Url"].Value;
                    if (m_ItemsToExclude.Contains(url))
                    {
                        continue;
                    }

                    if (!KeepRunning)
                    {
                        sequence.Parent = null;
                        return null;
                    }

                    var progress = true;
                    if (IsKnownType(childNode, typeof(Procedure)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.OriginalProcedureReportBackupStatus, node.Attributes["ElectronicReportsCount"].Value);
                        RaiseEventStatusUpdating(status);

                        // Really restore the procedures from the blocks with injections, instrument method, processing method, etc.)
                        var procedureRestored = this.LoadProcedure(childNode, sequence);
                        // Procedure children are read with the sequence as their parent. A null
                        // result is an error unless the run was cancelled.
                        if (procedureRestored == null && KeepRunning)
                        {
                            throw new InvalidOperationException("The loaded item is not valid!");
                        }
                    }
                    else if (IsKnownType(childNode, typeof(ElectronicReport)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.ElectronicReportRestoreStatus, electronicReportsCounter, node.Attributes["ElectronicReportsCount"].Value);
                        RaiseEventStatusUpdating(status);

                        var electronicReport = LoadElectronicReport(childNode);
                        if (electronicReport == null && KeepRunning)
                        {
                            throw new InvalidOperationException("The loaded item is not valid!");
                        }

                        electronicReportsCounter++;
                        electronicReport.Parent = sequence;
                    }
                    else if (IsKnownType(childNode, typeof(Injection)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.InjectionRestoreStatus, injectionsCounter, node.Attributes["InjectionsCount"].Value);
                        RaiseEventStatusUpdating(status);

                        var injection = LoadInjection(childNode, sequence);
                        if (injection == null && KeepRunning)
                        {
                            throw new InvalidOperationException("The loaded item is not valid!");
                        }

                        injectionsCounter++;
                    }
                    else if (IsKnownType(childNode, typeof(InstrumentMethod)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.InstrumentMethodRestoreStatus, instrumentMethodsCounter, node.Attributes["InstrumentMethodsCount"].Value);
                        RaiseEventStatusUpdating(status);

                        var instrumentMethod = LoadInstrumentMethod(childNode);
                        if (instrumentMethod == null && KeepRunning)
                        {
                            throw new InvalidOperationException("The loaded item is not valid!");
                        }

                        sequence.InstrumentMethods.Add(instrumentMethod);
                        instrumentMethodsCounter++;
                    }
                    else if (IsKnownType(childNode, typeof(SpectraLibrary)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.SpectraLibraryRestoreStatus, libraryCounter, node.Attributes["SpectraLibrariesCount"].Value);
                        RaiseEventStatusUpdating(status);

                        var library = LoadSpectraLibrary(childNode);
                        sequence.SpectraLibraries.Add(library);
                        // Libraries restored with a sequence are recorded under their original
                        // Url. The library pass in RestoreDataItems then skips them, and
                        // RestoreDataItem adds their URIs after the sequence's own.
                        if (!m_RestoredLibraries.ContainsKey(url))
                        {
                            var libUri = library.Url;
                            m_RestoredLibraries.Add(url, libUri);
                            restoredSubItemsUri.Add(libUri);
                        }

                        libraryCounter++;
                    }
                    else if (IsKnownType(childNode, typeof(ProcessingMethod)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.ProcessingMethodRestoreStatus, processingMethodsCounter, node.Attributes["ProcessingMethodsCount"].Value);
                        RaiseEventStatusUpdating(status);

                        // The processing method is linked through its Parent and recorded in
                        // m_ProcessingMethods, so its return value is not needed here.
                        LoadProcessingMethod(childNode, sequence);

                        processingMethodsCounter++;
                    }
                    else if (IsKnownType(childNode, typeof(ReportDefinition)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.ReportDefinitionRestoreStatus, reportDefinitionCounter, node.Attributes["ReportDefinitionsCount"].Value);
                        RaiseEventStatusUpdating(status);

                        var reportDefinition = LoadReportDefinition(childNode);
                        sequence.ReportDefinitions.Add(reportDefinition);

                        reportDefinitionCounter++;
                    }
                    else if (IsKnownType(childNode, typeof(DataPresentationLayout)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.DataPresentationLayoutRestoreStatus, dataPresLayoutCounter, node.Attributes["DataPresentationLayoutsCount"].Value);
                        RaiseEventStatusUpdating(status);

                        var dataPresLayout = LoadDataPresentationLayout(childNode);
                        sequence.DataPresentationLayouts.Add(dataPresLayout);

                        dataPresLayoutCounter++;
                    }
                    else if (IsKnownType(childNode, typeof(AssociatedFile)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.AssociatedFileRestoreStatus, Extensions.ClearCurlyBraces(childNode.Attributes["Name"].Value));
                        RaiseEventStatusUpdating(status);

                        var associatedFile = LoadAssociatedFile(childNode);
                        sequence.AssociatedFiles.Add(associatedFile);
                    }
                    else if (IsKnownType(childNode, typeof(AuditTrail)))
                    {
                        var status = string.Format(Extensions.ClearCurlyBraces(node.Attributes["Name"].Value) + ": " + Resource.AuditTrailRestoreStatus,
                            Extensions.ClearCurlyBraces(childNode.Attributes["Name"].Value));
                        RaiseEventStatusUpdating(status);

                        LoadAuditTrail(childNode, sequence);  
                    }
                    else
                    {
                        progress = false;
                    }
                    if (progress)
                        UpdateProgress();
                }
                // A cancellation during the last child still returns null and detaches the
                // sequence.
                if(!KeepRunning)
                {
                    sequence.Parent = null;
                    return null;
                }

                if (isLockedBefore)
                {
                    // sequence locked attribute has to be restored after everything else were restored
                    RegisterDataItemForLocking(sequence.Url);
                }

                return sequence;
            }
            catch (CmImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CmImportException(ex, node);
            }
        }

        /// <summary>
        /// Decides whether an existing item at the destination is replaced. Unless ApplyForAll is
        /// set, the overwrite event is raised first, and DefaultAction is read only after that. Yes
        /// checks the delete privilege and deletes the item. The action is returned even when the
        /// privilege is missing; in that case KeepRunning is false, so RestoreFromNode returns
        /// null.
        /// </summary>
        private OverwriteActions OverwriteItem(IDataItem dataItem, XmlNode node)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            if (!m_OverwriteOptions.ApplyForAll)
            {
                RaiseEventItemOverWriting(dataItem);
            }

            if (m_OverwriteOptions.DefaultAction == OverwriteActions.Cancel)
            {
                // Cancel only stops the run: the existing item stays untouched and HasToBeRestored
                // returns false.
                KeepRunning = false;
            }

            else if (m_OverwriteOptions.DefaultAction == OverwriteActions.Yes)
            {
                try
                {
                    // The privilege is DeleteEWorkflow for procedures and DeleteSequence for every
                    // other item type.
                    AccessCheck.CheckPrivilege(dataItem, IsKnownType(node, typeof(Procedure)) ? "DeleteEWorkflow" : "DeleteSequence");
                    // The item lists of the data layer keep a deleted item's name until its
                    // transaction commits, so the deletion is committed before the replacement is
                    // added.
                    using (var scope = new CacheTransactionScope(TransactionScopeOption.RequiresNew))
                    {
                        dataItem.Delete();
                        scope.Complete();
                    }
                }
                catch (Chromeleon.Common.UserManagement.Core.MissingPrivilegeException ex)
                {
                    RaiseEventMissingPrivilege(ex);
                    KeepRunning = false;
                }
            }
            return m_OverwriteOptions.DefaultAction;
        }

        private static string GetDestinationWorkflowUriString(Uri destinationUri)
        {

            var path = destinationUri.Segments[0] + destinationUri.Segments[1];

            var ub = new UriBuilder(destinationUri.Scheme, destinationUri.Host) { Path = path };
            var uriString = ub.Uri.ToString();
            return uriString;
        }
    }
}
