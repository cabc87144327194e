/*
 * Restores items from a Chromeleon 6 backup archive into the current data store. The constructor
 * reads the archive directory and turns it into an XML header of nested ChromeleonElement nodes,
 * which is kept in m_XmlHeader before Initialize runs. RestoreDataItems filters the selected items
 * and extracts the chosen monikers into a temporary data source. It then copies each top-level
 * child into the destination parent through a signature updater, whose callbacks report progress,
 * overwrite questions and signature failures. CheckForOverwrite fills m_UriToOverwriteAction while
 * filtering and OnSignatureUpdaterItemExists reads it while copying, so filtering must finish
 * before the copy starts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Xml;
using Mivotor.BackupRestore.Engine.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    ///     RestoreCM6 performs hierachically restore functions from CMB container to a Chromeleon sevrver.
    /// </summary>
    internal sealed class RestoreCM6 : Restore
    {
        /// <summary>
        /// Overwrite decision per destination URI. CheckForOverwrite records it during filtering,
        /// and the ItemExists callback reuses it so an item already decided is not asked about
        /// again during the copy.
        /// </summary>
        private readonly Dictionary<Uri, OverwriteActions> m_UriToOverwriteAction = new Dictionary<Uri, OverwriteActions>();
        private readonly string m_BackupFilename;
        /// <summary>
        /// Progress counters: m_TotalNumber is set from the extracted tree before copying, and
        /// m_CurrentNumber grows by one for each item the updater reports.
        /// </summary>
        private int m_CurrentNumber;
        private int m_TotalNumber;

        public RestoreCM6(string backupFilename, bool isUnitTest = false)
        {
            // The file name doubles as the source description, which later appears in the copy
            // comment.
            m_BackupFilename = m_SourceDescription = backupFilename;
            m_IsUnitTest = isUnitTest;
            // The archive is read once here. GetOriginalPath later reads the original location
            // back from this header.
            m_XmlHeader = ReadArchiveHeader(backupFilename);
            Initialize();
        }

        internal override bool CheckContainerVersion()
        {
            // Accepts every archive; the generated header always carries the fixed
            // ContainerVersion "0.6".
            return true;
        }

        internal static XmlDocument ReadArchiveHeader(string backupFileName)
        {
            var archiveDirectory = new CmbArchiveDirectory(backupFileName);
            return ConvertToXmlDocument(archiveDirectory);
        }

        /// <summary>
        ///     Converts the Chromeleon 6.xx archive directory to Chromeleon 7.XX xmlheader.
        /// </summary>
        /// <param name="archiveDirectory">The chromeleon 6.xx archive directory.</param>
        private static XmlDocument ConvertToXmlDocument(CmbArchiveDirectory archiveDirectory)
        {
            var doc = new XmlDocument();
            // BodyName is "utf-8", so the declaration reads encoding "UTF-8".
            var xmlDecl = doc.CreateXmlDeclaration("1.0", Encoding.UTF8.BodyName.ToUpper(), null);
            doc.AppendChild(xmlDecl);

            var root = doc.CreateElement("ChromeleonHeader");
            doc.AppendChild(root);

            root.SetAttribute("Description", archiveDirectory.Title);
            // DateCreated is culture-formatted text, while CreationDate holds the same moment as
            // Windows file-time ticks.
            root.SetAttribute("DateCreated", archiveDirectory.BackupDateTimeOffset.ToString());
            root.SetAttribute("CreationDate", archiveDirectory.BackupDateTimeOffset.ToFileTime().ToString());
            root.SetAttribute("GeneratorVersion", "6");
            root.SetAttribute("ContainerVersion", "0.6");
            root.SetAttribute("Cm6Moniker", archiveDirectory.OriginalLocationMoniker.ToString());
            // Maps the storage path of each sequence or folder to its element, so that later items
            // with that Path nest under it.
            var storagePathToParentElement = new Dictionary<string, XmlElement>();

            // Sorting by path plus name puts each container before its contents, because a key
            // always sorts before any longer key it prefixes ("Proj/F" comes before
            // "Proj/F/Run1").
            foreach (var archiveItem in archiveDirectory.OrderBy(s => CombinePathAndName(s.Path, s.Name)))
            {
                var parentElement = root;
                XmlElement itemElement;
                var name = RemoveExtension(archiveItem.Name);
                // TryGetValue leaves parentElement null on a miss, so items with no path, or whose
                // container is not in the archive, fall back to the root.
                if (ReferenceEquals(archiveItem.Path, null) || !storagePathToParentElement.TryGetValue(archiveItem.Path, out parentElement))
                {
                    parentElement = root;
                }
                itemElement = doc.CreateElement("ChromeleonElement");
                itemElement.SetAttribute("Id", archiveItem.Id.ToString());

                string url;
                if (archiveItem.Moniker.CanBeConvertedToUrl)
                {
                    url = archiveItem.Moniker.ToUrlString();
                } else
                {
                    url = string.Format("chrom://localhost/{0}/{1}", archiveItem.Moniker.Datasource, CombinePathAndName(archiveItem.Path, name).Replace("\\", "/"));
                }
                itemElement.SetAttribute("Url", url);
                // Type 1000 and Unknown are both written as UnknownItemType and keep the full
                // name, extension included; GetItemType finds no match for them.
                if ((int) archiveItem.Type == 1000 || archiveItem.Type == ItemTypeId.Unknown)
                {
                    itemElement.SetAttribute("ItemType", "UnknownItemType");
                    itemElement.SetAttribute("Name", archiveItem.Name);
                }
                else
                {
                    itemElement.SetAttribute("ItemType", ItemTypeCollection.KnownTypes[archiveItem.Type].ClassType.FullName);
                    itemElement.SetAttribute("Name", name);
                }
                // Size uses the invariant culture so the number has no group separators.
                itemElement.SetAttribute("Size", archiveItem.OriginalSize.ToString(CultureInfo.InvariantCulture));
                itemElement.SetAttribute("Cm6Moniker", archiveItem.Moniker.Moniker);
                if (archiveItem.Type == ItemTypeId.Injection)
                {
                    //injection
                    itemElement.SetAttribute("InjectionType", archiveItem.InjectionType.ToString());
                    itemElement.SetAttribute("SingleInjectionLocked", "False");
                }
                if (archiveItem.Type == ItemTypeId.Sequence || archiveItem.Type == ItemTypeId.Folder)
                {
                    //sequence or folder
                    var nameToBrowse = archiveItem.Type == ItemTypeId.Sequence ? string.Format("{0}.{1}", archiveItem.Name, archiveItem.Moniker.TypePrefix) : archiveItem.Name;
                    storagePathToParentElement.Add(CombinePathAndName(archiveItem.Path, nameToBrowse), itemElement);
                }
                parentElement.AppendChild(itemElement);
            }
            return doc;
        }

        protected override ItemType GetItemType(XmlNode node)
        {
            // Matches the full class name stored in the ItemType attribute; "UnknownItemType" and
            // empty values yield null.
            return ItemTypeCollection.KnownTypes.FirstOrDefault(it => it.ClassType.FullName == node.GetItemType());
        }

        protected override bool CheckForSubnodes(XmlNode node)
        {
            var itemType = GetItemType(node);
            // Only folders report subnodes; sequences nest elements in the header but are not
            // treated as having subnodes here.
            return itemType != null && itemType.ItemTypeId == ItemTypeId.Folder;
        }

        private static string GetOriginalPath(XmlDocument document)
        {
            // Reads the Cm6Moniker attribute of the header root. It returns "Datasource\PathName"
            // for a folder, the data source name for a data source, and null otherwise or when the
            // attribute is absent.
            var xmlNode = document.SelectSingleNode(string.Format("/{0}/@{1}", "ChromeleonHeader", "Cm6Moniker"));
            if (xmlNode != null)
            {
                var moniker = new Chromeleon6Moniker(xmlNode.Value);
                if (moniker.IsFolder)
                {
                    return string.Format("{0}\\{1}", moniker.Datasource, moniker.PathName);
                }
                if (moniker.IsDatasource)
                {
                    return moniker.Datasource;
                }
            }
            return null;
        }

        #region restore function

        internal override void RestoreDataItems()
        {
            RaiseEventRestoreStarted();
            try
            {
                // Ordered by element Id. The first entry's destination parent is the one checked
                // for a lock; the other items' parents are not checked.
                var restoreItems = m_RestoreItems.OrderBy(p => p.Node.GetId());
                //check for parent lock
                if (restoreItems.Any())
                {
                    IDataItem parentItem;
                    ItemCache.TryGetItem(restoreItems.First().DestUri.ParentUri(), out parentItem);
                    if (parentItem != null && parentItem.Locked)
                    {
                        throw new InvalidOperationException(string.Format(Resource.LockedDestination, '"' + parentItem.Url.ToString() + '"'));
                    }
                }
                //check for overwrite
                var nonRestorableItems = new RestoreItems();
                foreach (var item in m_RestoreItems)
                {
                    // CheckForRestore can clear KeepRunning, for example on a Cancel overwrite
                    // answer, which ends the run at the next item.
                    if (!KeepRunning)
                    {
                        RaiseEventRestoreCancelled();
                        return;
                    }
                    if (!CheckForRestore(item))
                    {
                        nonRestorableItems.Add(item);
                    }
                }
                foreach (var item in nonRestorableItems)
                {
                    m_RestoreItems.Remove(item);
                }

                if (m_RestoreItems.Any())
                {
                    //for consistent relationship
                    restoreItems = m_RestoreItems.OrderBy(p => p.Node.GetId());

                    using (new SDKSideBySideActivationContextScope())
                    {
                        // The original archive location becomes the source of the temporary data
                        // source into which the archive is extracted.
                        var sourceDataSourceUri = GetOriginalPath(m_XmlHeader);
                        using (var dataSource = new TemporaryChromeleon6DataSource(sourceDataSourceUri))
                        {
                            using (new ImportLogScope(new ImportLogger(GetBaseUri(dataSource.DataSource.Url), this)))
                            {
                                // Only monikers of the filtered items are extracted (see
                                // ToSelectedCm6Moniker).
                                dataSource.RestoreCmb(m_BackupFilename, ToSelectedCm6Moniker(restoreItems));
                                m_CurrentProgress = 0.0d;
                                m_ProgressStep = 100.0/(m_RestoreItems.Count > 0 ? m_RestoreItems.Count : 1);
                                s_Log.Info(string.Format("Restore item count: {0}", m_RestoreItems.Count));
                                // CountItems includes the data source root, hence minus one. For
                                // example, a root holding two folders with three items each counts
                                // 1 + 2 × (1 + 3) = 9, so the total is 8.
                                m_TotalNumber = CountItems(dataSource.DataSource) - 1;
                                // Uses the parent of the first remaining item in collection order,
                                // not in Id order.
                                var destUriParent = m_RestoreItems.First().DestUri.ParentUri();
                                IParentItem destinationParent;
                                //make sure the parent exists
                                if (!ItemCache.TryGetItem(destUriParent, out destinationParent))
                                {
                                    // A missing parent is created in its own new transaction with
                                    // immediate locking. The optional user comment is attached,
                                    // and Complete commits it before copying begins.
                                    using (var transaction = new CacheTransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate))
                                    {
                                        destinationParent = (IParentItem) ItemCache.CreateItem(destUriParent);
                                        if (!string.IsNullOrEmpty(m_UserComment))
                                        {
                                            Transaction.Current.SetTransactionComment(m_UserComment);
                                        }
                                        transaction.Complete();
                                    }
                                }

                                var updater = new Chromeleon6SignatureUpdater();
                                // For each copied item, a locked source is recorded so
                                // LockDataItems can lock its copy, and the restored event reports
                                // the unescaped target URI.
                                updater.ItemCopied += delegate(object sender, ItemCopiedEventArgs args)
                                {
                                    var sourceItem = args.SourceItemItem;
                                    var targetItem = args.TargetItemItem;
                                    var targetUri = targetItem.Url;
                                    if (sourceItem.Locked)
                                    {
                                        m_LockedDataItems.Add(targetUri);
                                    }
                                    RaiseEventItemRestored(new ItemRestoredEventArgs(sourceItem.Name, Uri.UnescapeDataString(targetUri.ToString()), sourceItem.GetType().Name, targetUri));
                                    return;
                                };
                                // Ask makes the updater raise its callbacks; the handlers may
                                // replace these options with a fixed answer when "apply to all" is
                                // chosen.
                                updater.FailedSignatureOption = SignatureOption.Ask;
                                updater.SignatureVerificationFailed += OnSignatureVerificationFailed;
                                updater.OverwriteOption = OverwriteOption.Ask;
                                updater.ItemExists += OnSignatureUpdaterItemExists;
                                updater.CopyOptions = CopyOptions.AddSignatureForInjections;
                                updater.CopyComment = string.Format(Resource.ImportedFrom, m_SourceDescription);
                                // Each top-level child of the extracted data source is copied
                                // separately, and cancellation is checked between children.
                                foreach (var child in dataSource.DataSource.Children)
                                {
                                    if (!KeepRunning)
                                    {
                                        RaiseEventRestoreCancelled();
                                        return;
                                    }
                                    try
                                    {
                                        // UpdateProgress runs for every copied item, and its
                                        // KeepRunning result lets the copy stop early.
                                        updater.Copy(child, destinationParent, UpdateProgress);
                                    }
                                    catch (Exception)
                                    {
                                        // Rebuilds the destination URI of the failed child from
                                        // its name and extension, for example "Run1" and "seq"
                                        // become child "Run1.seq". If CheckForErrorHandling
                                        // returns false, the exception goes to the outer handler.
                                        var destUri = destinationParent.Url.CreateChildUri(string.Concat(child.Name, '.', child.Extension));
                                        if (!CheckForErrorHandling(destUri))
                                        {
                                            throw;
                                        }
                                    }
                                    // An updater cancel, for example from a Cancel overwrite
                                    // option, stops the loop before the next child.
                                    if (updater.CopyCanceled)
                                    {
                                        KeepRunning = false;
                                    }
                                    // Locks copies of locked sources after each child, using the
                                    // URIs gathered by the ItemCopied handler.
                                    LockDataItems();
                                }
                            }
                        }
                    }
                }
                else
                {
                    RaiseEventNotification(NotificationEventArgs.GeneralWarning(Resource.NoItemsAreAvailableForRestoring));
                }

                RaiseEventRestoreFinished(new RestoreFinishedEventArgs(m_ParentFoldersCollection, m_RestoredItemsUri));
            }
            catch (Exception ex)
            {
                s_Log.Error(ex);
                // An exception while KeepRunning is still set is reported as an error, flagged
                // when it is a mapping exception. Otherwise it is treated as part of a
                // cancellation.
                if (KeepRunning)
                {
                    RaiseEventErrorOccurred(Resource.ImportError, ex, (ex is Chromeleon6MappingException));
                }
                else
                {
                    RaiseEventRestoreCancelled();
                }
            }
        }

        private void OnSignatureVerificationFailed(object sender, SignatureVerificationFailedEventArgs e)
        {
            var cm6SignatureVerificationFailedEventArgs = new Chromeleon6SignatureVerificationFailedEventArgs
            {
                ItemName = e.Sequence.Name
            };

            // The event's subscribers fill in Result and ApplyToAll; each result maps to one
            // signature option, and any other value throws.
            RaiseChromeleon6SignatureVerificationFailed(cm6SignatureVerificationFailedEventArgs);
            switch (cm6SignatureVerificationFailedEventArgs.Result)
            {
                case FailedSignatureResult.RemoveSignature:
                    e.SignatureOption = SignatureOption.RemoveSignature;
                    break;
                case FailedSignatureResult.SkipSequence:
                    e.SignatureOption = SignatureOption.SkipSequence;
                    break;
                case FailedSignatureResult.CancelImport:
                    e.SignatureOption = SignatureOption.Cancel;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Apply-to-all makes the updater use this option for later failures instead of raising
            // the event again.
            if (cm6SignatureVerificationFailedEventArgs.ApplyToAll)
            {
                ((Chromeleon6SignatureUpdater)sender).FailedSignatureOption = e.SignatureOption;
            }
        }

        private void OnSignatureUpdaterItemExists(object sender, ItemExistsEventArgs e)
        {
            OverwriteActions action;
            // A decision made during filtering wins. Otherwise the overwrite event is raised
            // unless apply-for-all is set, and DefaultAction is read afterwards, so it reflects
            // whatever the event left there.
            if (!m_UriToOverwriteAction.TryGetValue(e.TargetItem.Url, out action))
            {
                if (!m_OverwriteOptions.ApplyForAll)
                {
                    RaiseEventItemOverWriting(e.TargetItem);
                }
                action = m_OverwriteOptions.DefaultAction;
            }
            switch (action)
            {
                case OverwriteActions.Yes:
                    e.OverwriteOption = OverwriteOption.Overwrite;
                    break;
                case OverwriteActions.No:
                    e.OverwriteOption = OverwriteOption.SkipItem;
                    break;
                case OverwriteActions.Cancel:
                    e.OverwriteOption = OverwriteOption.Cancel;
                    break;
                case OverwriteActions.Ask:
                    e.OverwriteOption = OverwriteOption.Ask;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // With apply-for-all, the updater keeps this option for every later conflict instead
            // of asking.
            if (m_OverwriteOptions.ApplyForAll)
            {
                var updater = (Chromeleon6SignatureUpdater)sender;
                updater.OverwriteOption = e.OverwriteOption;
            }
        }

        private bool CheckForRestore(RestoreItem restoreItem)
        {
            var node = restoreItem.Node;
            var destUri = restoreItem.DestUri;
            try
            {
                // An item is restorable only if it has a node and a destination, is not excluded,
                // linked or in the recycle bin, has an item type, and passes the overwrite check.
                if (node == null || destUri == null)
                {
                    return false;
                }
                if (m_ItemsToExclude.Contains(node.GetUri().ToString()))
                {
                    return false;
                }
                if (node.IsLinked())
                {
                    return false;
                }
                if (RecycleBin.IsInRecycleBin(node.GetUri()))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(node.GetItemType()))
                {
                    return false;
                }
                if (!CheckForOverwrite(destUri))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any failure in these checks is rethrown wrapped with the node it concerns.
                throw new CmImportException(ex, node);
            }
            return true;
        }

        /// <summary>
        ///     Updates the progress.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>True, keep copying</returns>
        private bool UpdateProgress(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The count is clamped at the total. Progress uses integer division, so current 3 of
            // total 8 gives 300 / 8 = 37. A total of zero reports 0.
            m_CurrentNumber++;
            if (m_CurrentNumber > m_TotalNumber)
            {
                m_CurrentNumber = m_TotalNumber;
            }
            var progress = m_TotalNumber != 0 ? 100*m_CurrentNumber/m_TotalNumber : 0;
            RaiseEventProgressUpdated(progress);
            return KeepRunning;
        }

        private static string CombinePathAndName(string path, string name)
        {
            // "Proj" and "Run1" give "Proj/Run1"; an empty or null path returns the name alone.
            const char slash = '/';
            if (!string.IsNullOrEmpty(path))
            {
                return path + slash + name;
            }
            return name;
        }

        private static string RemoveExtension(string path)
        {
            // Strips only a three-letter extension. "Run1.seq" becomes "Run1", while "a.json" and
            // names of three characters or fewer stay unchanged.
            return path.Length > 3 && path[path.Length - 4] == '.' ? path.Substring(0, path.Length - 4) : path;
        }

        private static Uri GetBaseUri(Uri uri)
        {
            // Adds a trailing slash when the path lacks one, so ".../DS" becomes ".../DS/".
            return uri.AbsolutePath.EndsWith("/") ? uri : new Uri(uri + "/", UriKind.RelativeOrAbsolute);
        }

        private static IList<string> ToSelectedCm6Moniker(IEnumerable<RestoreItem> restoreItems)
        {
            var result = new List<string>();
            var items = restoreItems.ToArray();

            // Keeps an item only if its destination is not an ancestor of another selected item's
            // destination. With "/DS/F" and "/DS/F/Run1.seq" both selected, only Run1's moniker is
            // kept.
            foreach (var item in items.Where(item => item.Node != null))
            {
                if (items.All(info => !IsAncestor(item.DestUri, info.DestUri)))
                {
                    var moniker = item.Node.Attributes["Cm6Moniker"].Value;
                    result.Add(moniker);
                }
            }
            return result;
        }

        private static bool IsAncestor(Uri parent, Uri checkedUri)
        {
            // Climbs parent URIs until one segment remains, comparing each parent with the
            // candidate. A URI is never its own ancestor, because the first comparison is made
            // after one step up.
            while (checkedUri.Segments.Length > 1)
            {
                checkedUri = checkedUri.ParentUri();
                if (checkedUri == parent)
                {
                    return true;
                }
            }
            return false;
        }

        private static int CountItems(IDataItem item)
        {
            //item itself
            var i = 1;
            var parentItem = item as IParentItem;
            if (parentItem != null)
            {
                // Recursive count of the item and every descendant. For example, a folder with two
                // leaf children counts 3.
                i += parentItem.Children.Sum(child => CountItems(child));
            }
            return i;
        }

        #region restore by overwrite

        /// <summary>
        ///     Checks for overwrite.
        /// </summary>
        private bool CheckForOverwrite(Uri dataItemUri)
        {
            IDataItem existItem;
            if (ItemCache.TryGetItem(dataItemUri, out existItem))
            {
                // A successful lookup that returns null is reported as an explicit exception
                // instead of failing later.
                if (ReferenceEquals(existItem, null))
                {
                    throw new NullReferenceException(string.Format("A data item with Uri:{0} does not exist", dataItemUri));
                }

                // Without apply-for-all, the overwrite event lets the user choose before
                // DefaultAction is read.
                if (!m_OverwriteOptions.ApplyForAll)
                {
                    RaiseEventItemOverWriting(existItem);
                }

                // Check rights
                switch (m_OverwriteOptions.DefaultAction)
                {
                    case OverwriteActions.Cancel:
                        // Cancel stops the whole run; the item itself is also rejected because the
                        // action is not Yes.
                        KeepRunning = false;
                        break;
                    case OverwriteActions.Yes: //check rights
                        try
                        {
                            // Overwriting requires delete rights on the existing item:
                            // DeleteEWorkflow for procedures and DeleteSequence for anything else.
                            if (existItem is IProcedure)
                            {
                                AccessCheck.CheckPrivilege(existItem, "DeleteEWorkflow");
                            }
                            else
                            {
                                AccessCheck.CheckPrivilege(existItem, "DeleteSequence");
                            }
                        }
                        catch (MissingPrivilegeException ex)
                        {
                            RaiseEventMissingPrivilege(ex);
                            // A missing privilege stops the run, although this item still returns
                            // true; the loops then end on KeepRunning.
                            KeepRunning = false;
                        }
                        break;
                }
                // The decision is stored for the ItemExists callback. Only Yes makes an existing
                // item restorable, while a destination that does not exist yet always is.
                m_UriToOverwriteAction[dataItemUri] = m_OverwriteOptions.DefaultAction;
                return m_OverwriteOptions.DefaultAction == OverwriteActions.Yes;
            }
            return true;
        }

        #endregion

        #endregion

        #region Not Implemented in CM6

        internal override ISubFolder LoadDirectory(XmlNode node)
        {
            // Archive contents are not loaded as directories here; folders come from the generated
            // header.
            throw new NotSupportedException();
        }

        #endregion
    }
}
