/*
 * Copies a network data-vault item into a local target folder, then links the two through their
 * redirect information. Copy validates the target URL, sizes a TaskProgress, and gets or creates
 * the target parent. Inside its own transaction it then copies the item, or reuses a cached
 * sequence from a configured backup folder when that sequence's copy id matches, and finally puts
 * a temporary lock on the new item. Complete runs afterwards: it writes redirect info on the
 * network item and the local copy, releases the temporary lock, checks that the local lock
 * survived, and rolls back on storage failures. m_XVaultItem, m_TaskProgress and m_CopyIdsToWatch
 * carry state from Copy into Complete and Revert, so Copy must run first.
 */
#region using - Chromeleon GMP Headers ---------------------------------------

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Transactions;

using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
using CopyOptions = Mivotor.Chromeleon.Data.CopyOptions;

#endregion

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    /// <summary>
    /// A download is to be treated as
    /// A) downloading the content of a network location to a local storage for a certain time. The network item will
    /// be removed after this time.
    /// B) or downloading the content of a network location to a local location for storing and further processing. The
    /// network item will always be kept and the network sequence can be accessed in case of archiving.
    /// </summary>
    internal class Download : ICopier
    {
        /// <summary>
        /// Source item on the network vault. It is set once by the constructor, read by almost
        /// every step and never replaced.
        /// </summary>
        private readonly IDataItem m_NetVaultItem;
        /// <summary>
        /// Filled by InitializeTaskProgress. It maps the copy ids of sub items that count as
        /// progress steps to whether their step was already counted, so UpdateProgress advances
        /// progress at most once per id.
        /// </summary>
        private SortedDictionary<Guid, bool> m_CopyIdsToWatch;
        /// <summary>
        /// Local copy produced by Copy. It stays null until Copy returns an item. Complete, Revert
        /// and the redirect methods dereference it, so they depend on a Copy that produced an item.
        /// </summary>
        private IDataItem m_XVaultItem;
        /// <summary>
        /// Shared progress counter created in InitializeTaskProgress. UpdateProgress,
        /// DownloadToParentTransaction, RunDownloadTransactions and Complete advance it, and it is
        /// passed along with every audit trail event.
        /// </summary>
        private TaskProgress m_TaskProgress;
        /// <summary>
        /// Starts false and is set to true only inside Complete, after both redirect transactions
        /// succeeded. Nothing in this class resets it.
        /// </summary>
        private bool m_TreatErrorAsWarnings;

        /// <summary>
        /// Only stores the source item. The caller must set ItemCacheAdapter before calling Copy,
        /// because most steps go through it.
        /// </summary>
        public Download(IDataItem netVaultItem)
        {
            this.m_NetVaultItem = netVaultItem;
        }

        /// <summary>
        /// Raised through InvokeAuditTrailMessageChanged for progress and error messages.
        /// UpdateProgress also raises it from the thread-pool thread that BeginInvoke uses, so
        /// handlers may run off the caller's thread.
        /// </summary>
        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        /// <summary>
        /// Gets a value indicating whether any error occurred in Complete() or Revert() should be treated as warning for the calling caller/client.
        /// </summary>
        /// <value><c>true</c> if warning shell raised as error; otherwise, <c>false</c>.</value>
        public bool TreatErrorsAsWarnings
        {
            // Lets the caller decide how to present a failure that happens after Complete passed
            // the point where reverting is no longer done.
            get { return this.m_TreatErrorAsWarnings; }
        }

        /// <summary>
        /// Gets or sets the item cache adapter used for the execution of all opterations  
        /// </summary>
        public IItemCacheAdapter ItemCacheAdapter { get; set; }

        /// <summary>
        /// By completeing a download, a new local item will be created which will hold the content of the
        /// referenced network item
        /// </summary>
        public void Complete()
        {
            // The order matters. The network item is redirected first, then the local item's
            // redirect info is filled in if it is still empty. Only after both are stored is the
            // temporary lock dropped and the permanent lock checked.
            try
            {
                this.SetRedirectInfoOfRemoteSequenceTransaction();

                this.UpdateRedirectionInfoOfXVaultItemTransaction();

                // At this point it is no longer feasible to revert. This is because the redirect information was stored on the target and
                // also permanent locks should be available once the item is no longer temporarily locked.
                // If an error happens at this point, we only log information for the system administrator, but pretend to the users everything
                // is fine (which it actually is)
                this.m_TreatErrorAsWarnings = true;

                // The flag is raised before this call. If the release throws one of the three
                // caught types, it still goes through Rollback below; the flag only tells the
                // caller how to present the error.
                this.ReleaseTemporaryLockOfXVaultItem();

                // Reloads the local item. If its redirect info has lost the original URL, this
                // undoes the network redirect, deletes the copy and throws
                // LostPermanentLockException, which none of the catch blocks below handle.
                this.VerifyPermanentLockOfXVaultItem();

                this.InvokeAuditTrailMessageChanged(
                    new AuditTrailEventArgs(
                        string.Format(CultureInfo.CurrentCulture, Resources.DownloadCompleted, m_XVaultItem), m_TaskProgress));
            }
            catch (CacheTransactionException ex)
            {
                // For each of the three storage exception types, the network redirect is cleared
                // and the local copy deleted before the error is rethrown wrapped in
                // PermanentLockModifiedException.
                this.Rollback();
                throw new PermanentLockModifiedException(ex);
            }
            catch (TransactionAbortedException ex)
            {
                this.Rollback();
                throw new PermanentLockModifiedException(ex);
            }
            catch (DataAdapterException ex)
            {
                this.Rollback();
                throw new PermanentLockModifiedException(ex);
            }

            // Counts Complete as the final progress step. For example, with Max 5,
            // DownloadToParentTransaction lifts Current to at least 3, RunDownloadTransactions
            // makes it 4, and this step makes it 5, unless copy callbacks pushed Current higher
            // earlier.
            if (m_TaskProgress != null)
            {
                ++m_TaskProgress.Current;

                // no need to send progress update
            }
        }

        /// <summary>
        /// Validates the URL, derives the target item type and parent URL, then runs the download.
        /// It returns the local item, or null when the parent or the source is offline. Only the
        /// four listed exception types are wrapped into FatalErrorCopyException.
        /// </summary>
        public IDataItem Copy(string targetUrl)
        {
            // Runs before new Uri so an overlong URL is rejected by its own check. The Uri
            // constructor throws on a malformed string.
            ActionHandlerUtil.CheckMaxUrlLength(targetUrl);

            var itemUri = new Uri(targetUrl);

            // The type decides how the parent URL is derived and, later, which target item
            // signature is built.
            ItemType type = ActionHandlerUtil.GetSupportedTargetItemType(itemUri);

            string parentTargetUrl = ActionHandlerUtil.GetParentTargetUrl(itemUri, type);

            try
            {
                // Progress must exist before the copy, because DownloadToParentTransaction and
                // UpdateProgress use m_TaskProgress without a null check.
                this.InitializeTaskProgress();

                // Stored in the field so Complete and Revert can act on it later. It stays null if
                // the parent or the source was offline.
                this.m_XVaultItem = this.RunDownloadTransactions(itemUri, type, parentTargetUrl);
            }
            catch (CacheTransactionException ex)
            {
                // The error is only wrapped here; unlike Complete, Copy runs no rollback.
                throw new FatalErrorCopyException(ex);
            }
            catch (TransactionAbortedException ex)
            {
                throw new FatalErrorCopyException(ex);
            }
            catch (DataAdapterException ex)
            {
                throw new FatalErrorCopyException(ex);
            }
            catch (DataVaultServiceException ex)
            {
                throw new FatalErrorCopyException(ex);
            }

            return this.m_XVaultItem;
        }

        /// <summary>
        /// Revert changes. By default, this will delete copied files assuming that the target file was not
        /// existing before.
        /// </summary>
        public void Revert()
        {
            // Acts on m_XVaultItem. When its vault is offline, nothing is deleted and nothing is
            // logged.
            if (ItemCacheAdapter.IsOnline(m_XVaultItem.Url))
            {
                // The returned text is the transaction duration followed by a UTC timestamp.
                string info = RevertTransaction(m_XVaultItem);
                TaskInterpreterLogHelper.LogInfo(info);
            }
        }

        /// <summary>
        /// Calls ReplaceKeepRawData on the network sequence, passing the reused backup sequence,
        /// with Overwrite and ForceVault. The callback accepts every item. If either sequence is
        /// null it returns null, and ReuseRawData then reports the slow download.
        /// </summary>
        private static IDataItem FinalizeSynchronization(ISequence networkSequence, ISequence xvaultSequence)
        {
            IDataItem copiedNetworkSequence = null;
            if ((null != networkSequence) && (null != xvaultSequence))
            {
                // Step 4: Call Item.Replace(Item) of backup (download X-Vault sequence) sequence
                TaskInterpreterLogHelper.LogInfo("-- Start replacing meta data of the local network sequence (keeping raw data).");
                copiedNetworkSequence = networkSequence.ReplaceKeepRawData(xvaultSequence,
                    CopyOptions.Overwrite | CopyOptions.ForceVault,
                    OnSyncMetaDataCallback);
                TaskInterpreterLogHelper.LogInfo("-- End replacing meta data of the local network sequence (keeping raw data).");
            }

            return copiedNetworkSequence;
        }

        /// <summary>
        /// Searches only the subfolders directly below the backup root, one level deep, for a
        /// sequence whose redirect OriginalUrl equals originalUri. Items placed directly under the
        /// root, and non-sequence items, are skipped. The first match is returned; a null root or
        /// no match gives null.
        /// </summary>
        private static IDataItem FindByOriginalUrl(Uri originalUri, IParentItem rootBackupFolder)
        {
            if (null == rootBackupFolder)
            {
                return null;
            }

            foreach (IDataItem item in rootBackupFolder.Children)
            {
                if (item is ISubFolder)
                {
                    IParentItem subFolder = item as IParentItem;
                    if ((null != subFolder.Children) && (subFolder.Children.Count > 0))
                    {
                        foreach (IDataItem cacheItem in subFolder.Children)
                        {
                            if (cacheItem is ISequence)
                            {
                                ISequence cacheSequence = cacheItem as ISequence;
                                if (null != cacheSequence.RedirectInfo)
                                {
                                    if (null != cacheSequence.RedirectInfo.OriginalUrl)
                                    {
                                        // Both strings are lowered and also compared with
                                        // IgnoreCase, so URLs that differ only in letter case
                                        // count as equal.
                                        if (0 == string.Compare(cacheSequence.RedirectInfo.OriginalUrl.ToString().ToLower(),
                                            originalUri.ToString().ToLower(), CultureInfo.InvariantCulture, CompareOptions.IgnoreCase))
                                        {
                                            return cacheSequence;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// End invoke the progress callback for updating the XVault progress.
        /// </summary>
        /// <param name="ar">Results of the progress update asynchronously.</param>
        private static void OnProgressUpdated(IAsyncResult ar)
        {
            // Ends the asynchronous call started in OnProcessCallback. The delegate arrives as
            // AsyncState, and EndInvoke rethrows any exception raised inside UpdateProgress.
            if (ar.IsCompleted)
            {
                var worker = ar.AsyncState as Action<IDataItem>;
                worker.EndInvoke(ar);
            }
        }

        /// <summary>
        /// Accepts every item offered during ReplaceKeepRawData.
        /// </summary>
        private static bool OnSyncMetaDataCallback(IDataItem item)
        {
            return true;
        }

        /// <summary>
        /// Deletes the local copy in a new transaction. For a sequence, the parent folder is
        /// deleted instead of the item, which removes the folder together with everything in it.
        /// </summary>
        private static string RevertTransaction(IDataItem xVaultItem)
        {
            string duration = null;
            using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
            {
                if (xVaultItem is ISequence)
                {
                    xVaultItem.Parent.Delete();
                }
                else
                {
                    xVaultItem.Delete();
                }

                // Every transaction in this class makes this call just before CompleteAndLogScope,
                // while Transaction.Current is still this scope's transaction.
                TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

                duration = TaskInterpreterLogHelper.CompleteAndLogScope("Revert - Delete Target Item", scope);
            }

            // Appends the current UTC time in the sortable "u" pattern, yyyy-MM-dd HH:mm:ssZ.
            duration = string.Format("{0} - {1}", duration, DateTime.Now.ToUniversalTime().ToString("u"));

            return duration;
        }

        /// <summary>
        /// Aligns the injection list of remoteSequence with localSequence in one transaction; each
        /// dictionary maps an injection copy id to its position. Injections found only locally are
        /// copied and inserted, injections found only remotely are removed, and then every local
        /// entry is moved to its local position.
        /// </summary>
        private static string SynchronizeInjectionListTransaction(
            ISequence localSequence,
            ISequence remoteSequence,
            SortedDictionary<Guid, int> localInjectionCopyIds,
            SortedDictionary<Guid, int> remoteInjectionCopyIds)
        {
            string duration = null;
            using (var transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
            {
                // Add new injections to remote sequence
                foreach (var localInjectionEntry in localInjectionCopyIds.OrderBy(entry => entry.Value))
                {
                    if (!remoteInjectionCopyIds.ContainsKey(localInjectionEntry.Key))
                    {
                        IInjection localInjectionToBeAdded = SyncCommand.FindInjection(localSequence, localInjectionEntry.Key);
                        // Creating a copy is a work-around to exclude the copy from the source folder 
                        IInjection localInjectionCopy = localInjectionToBeAdded.CopyTo(null, child => false, CopyOptions.None) as IInjection;

                        // A copied injection that was preparing or running is reset to Idle before
                        // insertion; every other status is kept as copied.
                        if ((localInjectionCopy.Status.Value == (double)InjectionStatus.Preparing) ||
                            (localInjectionCopy.Status.Value == (double)InjectionStatus.Running))
                        {
                            localInjectionCopy.Status.Value = (double)InjectionStatus.Idle;
                        }
                        
                        remoteSequence.Injections.Insert(localInjectionEntry.Value, localInjectionCopy);
                    }
                }

                // Remove deleted injections from remote sequence
                foreach (var remoteInjectionEntry in remoteInjectionCopyIds.OrderBy(entry => entry.Value))
                {
                    // Only ids missing from the local map are removed; ids present in both maps
                    // are left for the move pass below.
                    if (!localInjectionCopyIds.ContainsKey(remoteInjectionEntry.Key))
                    {
                        var removedInjection = SyncCommand.FindInjection(remoteSequence, remoteInjectionEntry.Key);
                        remoteSequence.Injections.Remove(removedInjection);
                    }
                }

                // Move already existing injections to their new position in remote sequence
                foreach (var localInjectionEntry in localInjectionCopyIds.OrderBy(entry => entry.Value))
                {
                    // Looks up every local id in the remote sequence, including the ones just
                    // inserted. Remove followed by Insert at the local index sets the final order.
                    // For example, local {A:0, B:1} against remote [B, A]: A goes to 0, giving [A,
                    // B], and B stays at 1.
                    var injectionToMove = SyncCommand.FindInjection(remoteSequence, localInjectionEntry.Key);
                    remoteSequence.Injections.Remove(injectionToMove);
                    remoteSequence.Injections.Insert(localInjectionEntry.Value, injectionToMove);
                }

                TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

                duration = TaskInterpreterLogHelper.CompleteAndLogScope(String.Format("Synchronize injection list"), transactionScope);
            }

            return duration;
        }

        /// <summary>
        /// Requires the download parent to be a subfolder with no children. Otherwise it raises an
        /// audit message with the parent URL and throws
        /// ParentItemOfControllerVaultItemIsNotSubFolderException. It is reached only for sequence
        /// sources.
        /// </summary>
        private void CheckIfAclsCanBeCopied(IParentItem parentItem)
        {
            // Because of short-circuit evaluation, Children is read only when the parent is a
            // subfolder.
            if ((!(parentItem is ISubFolder)) ||
                parentItem.Children.Count > 0)
            {
                this.InvokeAuditTrailMessageChanged(
                    new AuditTrailEventArgs(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.ErrorTargetFolderMustBeEmpty,
                            parentItem.Url), this.m_TaskProgress));

                throw new ParentItemOfControllerVaultItemIsNotSubFolderException(
                    Resources.PDS04_XVaultTargetFolderMustBeEmpty);
            }
        }

        /// <summary>
        /// Runs only for sequence sources. The checks run in this order: versioning on the target
        /// vault, schema version, empty subfolder, privileges. The first check that fails throws,
        /// and the enclosing transaction scope is then disposed without completing.
        /// </summary>
        private void CheckParentForDownloadingSequences(IParentItem parentItem)
        {
            // Generally allow logon user to download Method or Audit trail files created in the context of a Sequence.
            if (!(this.m_NetVaultItem is ISequence))
                return;

            // Despite its name, this returns nothing; it throws VersioningDisabledException when
            // versioning is off.
            this.IsVersioningEnabled(parentItem);

            ActionHandlerUtil.CheckDatabaseSchemaVersion(parentItem);

            this.CheckIfAclsCanBeCopied(parentItem);

            this.CheckPrevileges(parentItem);
        }

        /// <summary>
        /// Raises an audit message with the parent URL and throws MissingPrevilegeException when
        /// the adapter reports missing privileges on the target parent.
        /// </summary>
        private void CheckPrevileges(IDataItem parentItem)
        {
            if (ItemCacheAdapter.HasMissingPrivileges(parentItem))
            {
                InvokeAuditTrailMessageChanged(
                    new AuditTrailEventArgs(
                        string.Format(CultureInfo.CurrentCulture, Resources.ErrorMissingPrivilegesForScheduler,
                                      parentItem.Url), m_TaskProgress));

                throw new MissingPrevilegeException(Resources.PDS02_MissingSchedulerPrivileges);
            }
        }

        /// <summary>
        /// Undoes the network-side redirect written by SetRedirectInfoOfRemoteSequenceTransaction:
        /// it clears the URLs and user and turns the stored original vault flags off. It runs only
        /// for sequence sources whose vault is online, in its own transaction, and logs the
        /// duration afterwards.
        /// </summary>
        private void ClearRedirectInfoOfSequenceSourceItemTransaction()
        {
            if (this.m_NetVaultItem is ISequence
                && this.ItemCacheAdapter.IsOnline(this.m_NetVaultItem.Url))
            {
                string duration = null;
                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    // Versioning is disabled for this transaction, as in the transaction that set
                    // the redirect.
                    TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
                    TransactionHelper.SetTransactionComment(Transaction.Current,
                         string.Format(CultureInfo.CurrentCulture,
                                       "{0}", Resources.ReleaseRedirectInfo));

                    TaskInterpreterLogHelper.LogInfo(string.Format("Remove remote permanent lock {0}", this.m_NetVaultItem.Url));
                    // Setting the redirection property will well-formed (Versioning off!). The cached sequence of the network could also be copied by several clients/schedulers in parallel. 
                    this.m_NetVaultItem.RedirectInfo.OriginalUrl = null;
                    this.m_NetVaultItem.RedirectInfo.RedirectUrl = null;
                    this.m_NetVaultItem.RedirectInfo.User = null;
                    // Also reset the originating permission flags in the Redirection Info. There is no client-side 
                    // security check anymore in case of unlocking items. The client-side security check is reduced to add the permanent lock.
                    Chromeleon7DataVaultSettings settings = this.m_NetVaultItem.RedirectInfo.OriginalDataVaultSettings;
                    // The settings may be null; in that case only the URLs and the user are
                    // cleared.
                    if (null != settings)
                    {
                        settings.PrivilegedActionsEnabled = false;
                        settings.ItemAuditTrailEnabled = false;
                        settings.VersioningEnabled = false;
                    }

                    TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

                    duration = TaskInterpreterLogHelper.CompleteAndLogScope("RedirectInfo Of Source Item Remove", scope);
                }

                duration = string.Format("{0} - {1}", duration, DateTime.Now.ToUniversalTime().ToString("u"));

                TaskInterpreterLogHelper.LogInfo(duration);
            }
        }

        /// <summary>
        /// Walks up from the network item's parent to the first folder whose access control list
        /// has entries, and copies those entries onto the local item's parent. If no ancestor
        /// folder has entries, or the chain reaches something that is not a folder, the target
        /// stays unchanged and no audit message is raised.
        /// </summary>
        private void CopySourceFolderAcls(IDataItem downloadedItem)
        {
            IFolder parent = this.m_NetVaultItem.Parent as IFolder;
            while ((null != parent) && (0 == parent.AccessControlList.Count))
            {
                parent = parent.Parent as IFolder;
            }

            if (null == parent)
            {
                return;
            }

            IFolder copyTarget = downloadedItem.Parent as IFolder;
            // Clearing first makes the target end up with exactly the source folder's entries.
            copyTarget.AccessControlList.Clear();
            foreach (IAccessControlEntry entry in parent.AccessControlList)
            {
                copyTarget.AccessControlList.Add(entry);
            }

            this.InvokeAuditTrailMessageChanged(
                new AuditTrailEventArgs(
                    string.Format(CultureInfo.CurrentCulture,
                                  Resources.CopiedAclsOf, parent.Url, parent.AccessControlList.Count), this.m_TaskProgress));
        }

        /// <summary>
        /// Copies the network item into parentItem. Overwrite is added unless the acquisition
        /// section exists and its first settings entry asks for the current version only. When the
        /// signature carries a different duplicate name of the same item type, the copy takes that
        /// name; otherwise it keeps the source name.
        /// </summary>
        private IDataItem CreateDownloadedItem(IParentItem parentItem,
                                                      ItemSignature targetItemSignature,
                                                      NetworkDataAcquisition networkDataAcquisition)
        {
            CopyOptions copyOptions = CopyOptions.ForceVault;
            // A null section means there is no current-version restriction, so Overwrite is used.
            bool currentVersionOnly = (null != networkDataAcquisition) && networkDataAcquisition.Settings[0].CurrentVersionOnly;
            if (!currentVersionOnly)
            {
                copyOptions = CopyOptions.Overwrite | CopyOptions.ForceVault;
            }

            IDataItem newDownloadedItem = null;

            StringComparer cultureComparer = System.StringComparer.InvariantCulture;

            // The InvariantCulture comparer is case-sensitive. For example, duplicate name "Seq1"
            // against source "seq1" counts as different and leads to the renamed copy, provided
            // the type ids also match.
            if ((0 != cultureComparer.Compare(targetItemSignature.DuplicateItemName, this.m_NetVaultItem.Name)) &&
                (targetItemSignature.DuplicateItemTypeId == ItemCache.GetItemTypeFromUri(this.m_NetVaultItem.Url)))
            {
                // Both CopyTo overloads get OnProcessCallback, which drives progress from each
                // copied sub item.
                newDownloadedItem = this.m_NetVaultItem.CopyTo(parentItem, targetItemSignature.DuplicateItemName, copyOptions, this.OnProcessCallback);
            }
            else
            {
                newDownloadedItem = this.m_NetVaultItem.CopyTo(parentItem, copyOptions, this.OnProcessCallback);
            }

            return newDownloadedItem;
        }

        /// <summary>
        /// Tries to reuse a cached backup sequence first. Only when that returns null is any
        /// existing duplicate removed and a fresh copy made. The section is read once and shared by
        /// both paths.
        /// </summary>
        private IDataItem CreateOrReplaceDownloadItem(IParentItem parentItem, Uri targetUri, ItemType targetItemType)
        {
            ItemSignature targetItemSignature = ActionHandlerUtil.GetTargetItemSignature(this.m_NetVaultItem, targetUri, targetItemType);

            NetworkDataAcquisition section = NetworkDataAcquisition.ReadSection(false);

            // ReuseRawData logs and swallows its own exceptions, so a failure here falls through
            // to the full copy below.
            IDataItem newDownloadedItem = this.ReuseRawData(section, parentItem, targetItemSignature);

            if (null == newDownloadedItem)
            {
                RemoveDuplicateItem(parentItem, targetItemSignature);

                newDownloadedItem = CreateDownloadedItem(parentItem, targetItemSignature, section);
            }
            
            return newDownloadedItem;
        }

        /// <summary>
        /// Does the copy in a new transaction. It validates the parent for sequences, requires the
        /// parent to be temporarily locked, creates or reuses the item, copies ACLs for sequences,
        /// then completes. The result goes out through the ref parameter, so the caller's variable
        /// stays null if a step throws before the assignment.
        /// </summary>
        private string DownloadToParentTransaction(Uri targetUri,
            ItemType targetItemType,
            IParentItem parentItem,
            ref IDataItem downloadedItem)
        {
            string duration = null;

            using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
            {
                this.CheckParentForDownloadingSequences(parentItem);

                LockingIdentity parentLockingIdentity;
                // Throws when the parent is not temporarily locked. The message uses placeholder
                // resources for a null type, target or locking identity.
                if (!ActionHandlerUtil.IsParentItemLocked(out parentLockingIdentity))
                {
                    throw new ParentItemOfControllerVaultItemIsNotTemporarlyLockedException(
                        string.Format(CultureInfo.CurrentCulture,
                            Resources.PDS07_FailedToAcquireATemporaryLockFolder,
                            targetItemType == null ? Resources.UnknownItemType : targetItemType.Name.ToLower(),
                            (object)targetUri ?? Resources.UnknownTarget,
                            parentLockingIdentity == null ? Resources.UnknownIdentity : parentLockingIdentity.UserName));
                }

                TaskInterpreterLogHelper.LogInfo(string.Format("Start Copy {0} to {1}",
                    this.m_NetVaultItem.Url, parentItem.Url));

                // Assigned before the ACL step, so the ref variable already holds the item if that
                // step throws.
                downloadedItem = this.CreateOrReplaceDownloadItem(parentItem, targetUri, targetItemType);

                TaskInterpreterLogHelper.LogInfo(string.Format("End Copy {0} to {1}",
                    this.m_NetVaultItem.Url, parentItem.Url));

                TaskInterpreterLogHelper.LogInfo("Start - set ACLs");
                // Runs inside the same transaction as the copy, so ACL changes are committed or
                // discarded together with it.
                this.SetAclsOfDownloadSequences(downloadedItem);
                TaskInterpreterLogHelper.LogInfo("End - set ACLs");

                TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

                duration = TaskInterpreterLogHelper.CompleteAndLogScope("Download", scope);
                // After the copy, progress is lifted to at least Max - 2. For example, Max 10 with
                // Current 6 becomes 8, leaving one step each for RunDownloadTransactions and
                // Complete; a higher Current reached through callbacks is kept.
                if (m_TaskProgress.Current < m_TaskProgress.Max - 2)
                {
                    m_TaskProgress.Current = m_TaskProgress.Max - 2;
                }
            }

            duration = string.Format("{0} - {1}", duration, DateTime.Now.ToUniversalTime().ToString("u"));

            return duration;
        }

        /// <summary>
        /// Gets the super folder of the backup folders as configured for the network data acquisition.
        /// </summary>
        /// <returns>Super folder containing the backup subfolders.</returns>
        private IParentItem GetBackupFolder(NetworkDataAcquisition networkDataAcquisition,
            out Uri backupFolderUri)
        {
            // The out value is set before the guards. Callers can then tell "not configured" (null
            // URI) apart from "configured but not found" (URI set, null result), as ReuseRawData
            // does when logging.
            backupFolderUri = null;

            if ((null == networkDataAcquisition) || (null == networkDataAcquisition.Settings) || 
                1 > networkDataAcquisition.Settings.Count)
            {
                return null;
            }

            // Only the first settings entry is consulted.
            backupFolderUri = networkDataAcquisition.Settings[0].BackupFolderUri;

            IDataItem foundItem;
            if (ItemCacheAdapter.TryGetItem(backupFolderUri, out foundItem))
            {
                // A found item that is not an IParentItem also yields null.
                return foundItem as IParentItem;
            }

            return null;
        }

        /// <summary>
        /// Gets or creates the download's parent folder in a new transaction, then logs the
        /// duration with a UTC timestamp.
        /// </summary>
        private IParentItem GetOrCreateParentFolderTransaction(string parentTargetUrl)
        {
            IParentItem copyTarget;
            string duration;
            using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
            {
                copyTarget = ItemCacheAdapter.GetOrCreateParentItem(parentTargetUrl);

                TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

                duration = TaskInterpreterLogHelper.CompleteAndLogScope("Create unique folder for download.", scope);
            }

            duration = string.Format("{0} - {1}", duration, DateTime.Now.ToUniversalTime().ToString("u"));

            TaskInterpreterLogHelper.LogInfo(duration);

            return copyTarget;
        }

        private void InitializeTaskProgress()
        {
            // The out argument fills m_CopyIdsToWatch with the ids that UpdateProgress will count.
            int numSteps = ActionHandlerUtil.GetNumberOfStepsToBeTaken(this.m_NetVaultItem, out this.m_CopyIdsToWatch);

            //// + 2 for the operation before and after copy to test locked vault
            numSteps++;
            numSteps++;

            TaskInterpreterLogHelper.LogInfo(
                string.Format(CultureInfo.CurrentCulture, "Progress steps to be taken: {0} ", numSteps));

            // Max is the step count plus two, for example 4 sub steps give Max 6. Each Copy call
            // starts again from 0.
            this.m_TaskProgress = new TaskProgress { Current = 0, Max = numSteps };

            this.InvokeAuditTrailMessageChanged(
                new AuditTrailEventArgs(Resources.TaskProgressInitialized, this.m_TaskProgress));
        }

        private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            // Reading the delegate into a local means a handler removed on another thread between
            // the check and the call cannot cause a null invocation; UpdateProgress calls this
            // from a pool thread.
            EventHandler<AuditTrailEventArgs> handler = this.AuditTrailMessageChanged;
            if (null != handler)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Reads the target vault's effective settings. A null or non-Chromeleon7 settings object
        /// counts as versioning disabled and causes an audit message and
        /// VersioningDisabledException.
        /// </summary>
        private void IsVersioningEnabled(IDataItem parentItem)
        {
            var settings = parentItem.DataSource.EffectiveSettings as Chromeleon7DataVaultSettings;
            if ((null == settings) || !settings.VersioningEnabled)
            {
                this.InvokeAuditTrailMessageChanged(
                    new AuditTrailEventArgs(Resources.ErrorVersioningIsDisabled, this.m_TaskProgress));

                throw new VersioningDisabledException(Resources.PDS01_XVaultVersioningIsOff);
            }
        }

        private bool OnProcessCallback(IDataItem item)
        {
            /*
             * This is important as the invoke would cause a deadlock
             *  Target invocation of 'BeginInvoke' method occurs an infinite loop.
             */
            var worker = new Action<IDataItem>(UpdateProgress);
            // UpdateProgress runs asynchronously. The delegate itself is passed as state so
            // OnProgressUpdated can end the call. The method returns true.
            worker.BeginInvoke(item, OnProgressUpdated, worker);

            return true;
        }

        /// <summary>
        /// Counts the sync commands by type and reports the add, position-change, update and remove
        /// counts as one message through the log and the audit trail.
        /// </summary>
        private void PrintCommandInfo(SortedDictionary<Guid, SyncCommand> injectionCommands)
        {
            int numOfPositionChangeCommands = injectionCommands.Values.Count(
                injectionCommand => injectionCommand.CommandType == SyncCommandType.ChangePosition);

            int numOfAddCommands = injectionCommands.Values.Count(
                injectionCommand => injectionCommand.CommandType == SyncCommandType.AddInjection);

            int numOfUpdateCommands = injectionCommands.Values.Count(
                injectionCommand => injectionCommand.CommandType == SyncCommandType.UpdateInjection);

            int numOfRemoveCommands = injectionCommands.Values.Count(
                injectionCommand => injectionCommand.CommandType == SyncCommandType.RemoveInjection);

            string auditTrailMessage = string.Format(CultureInfo.CurrentCulture, Resources.InjectionCommandsGenerated,
                numOfAddCommands, numOfPositionChangeCommands, numOfUpdateCommands, numOfRemoveCommands);

            UpdateLogAndAuditTrail(auditTrailMessage);
        }

        private void ReleaseTemporaryLockOfXVaultItem()
        {
            // The result of TryReleaseTemporaryLock is not checked here.
            this.ItemCacheAdapter.TryReleaseTemporaryLock(this.m_XVaultItem);
        }

        /// <summary>
        /// Looks up an existing item that matches the target signature and asks the adapter to
        /// remove it. Throws CouldNotRemoveExistingTargetItemException with that item's URL when
        /// the adapter reports it was not removed.
        /// </summary>
        private void RemoveDuplicateItem(IParentItem parentItem, ItemSignature targetItemSignature)
        {
            IDataItem duplicateItem = ActionHandlerUtil.GetDuplicateItem(parentItem, targetItemSignature);

            if (!ItemCacheAdapter.IsDuplicateItemRemoved(parentItem, duplicateItem, m_NetVaultItem))
            {
                throw new CouldNotRemoveExistingTargetItemException(
                    string.Format(CultureInfo.CurrentCulture, Resources.ErrorOverwriteExistingItem, duplicateItem.Url));
            }
        }
        
        /// <summary>
        /// Reuses an earlier downloaded copy of the network sequence from the backup folder instead
        /// of copying raw data again. This applies only when KeepRawData is set and the cached
        /// sequence has the network URL as original URL and the same CopiedId. The cached copy is
        /// synchronized, moved under the target parent and its meta data replaced. Any exception is
        /// logged and swallowed, and the result is then null.
        /// </summary>
        private IDataItem ReuseRawData(NetworkDataAcquisition section, IParentItem outerScopeParent, ItemSignature targetItemSignature)
        {
            TaskInterpreterLogHelper.LogInfo("Start check reuse of kept raw data.");
            IDataItem copiedNetworkSequence = null;

            try
            {
                // Settings[0] is read inside the try block, so a missing entry ends in the catch
                // and reuse is skipped.
                bool isKeepingRawData = (null != section) && section.Settings[0].KeepRawData;

                this.InvokeAuditTrailMessageChanged(
                    new AuditTrailEventArgs(
                        string.Format(CultureInfo.CurrentCulture,
                        isKeepingRawData ? Resources.LocalCachedNetworkSequenceModeOn : Resources.LocalCachedNetworkSequenceModeOff),
                        this.m_TaskProgress));

                if (isKeepingRawData)
                {
                    Uri backupFolderUri = null;
                    IParentItem rootBackupFolder = GetBackupFolder(section, out backupFolderUri);

                    if (null == rootBackupFolder)
                    {
                        if(null != backupFolderUri)
                        {
                            TaskInterpreterLogHelper.LogInfo(string.Format("{0} is not available at present.", backupFolderUri));
                        }
                        else
                        {
                            TaskInterpreterLogHelper.LogInfo("There is no URL of the cache folder is not specified. Validate your settings inlocal configuration file.");
                        }
                    }
                    else
                    {
                        IDataItem cachedNetworkSequence = FindByOriginalUrl(this.m_NetVaultItem.Url, rootBackupFolder);
                        if (null != cachedNetworkSequence)
                        {
                            // Equal CopiedId values are taken to mean the cached item came from
                            // this network item; otherwise reuse is skipped.
                            if (cachedNetworkSequence.CopiedId == this.m_NetVaultItem.CopiedId)
                            {
                                string auditTrailMessage = string.Format(CultureInfo.CurrentCulture,
                                    Resources.DetectedCachedNetworkSequence, cachedNetworkSequence.Url);
                                this.InvokeAuditTrailMessageChanged(
                                    new AuditTrailEventArgs(string.Format(CultureInfo.CurrentCulture,
                                    auditTrailMessage), this.m_TaskProgress));

                                // Returns false, and reuse is skipped, when either item cannot be
                                // fetched or synchronization threw.
                                if (this.RunSynchronizeRawDataTransactions(cachedNetworkSequence.Url, this.m_NetVaultItem.Url))
                                {
                                    // The reload bypasses the buffer, so the steps below act on
                                    // the synchronized state.
                                    cachedNetworkSequence.Reload(ItemReloadOptions.IgnoreBuffer);

                                    TaskInterpreterLogHelper.LogInfo("-- " + auditTrailMessage);

                                    // The duplicate is removed before the cached sequence moves
                                    // in, so the target parent no longer holds a conflicting item.
                                    RemoveDuplicateItem(outerScopeParent, targetItemSignature);

                                    // Reparenting the cached sequence itself is what avoids
                                    // copying the raw data again.
                                    cachedNetworkSequence.Parent = outerScopeParent;

                                    ISequence backupSequence = cachedNetworkSequence as ISequence;
                                    ISequence networkSequence = this.m_NetVaultItem as ISequence;
                                    copiedNetworkSequence = FinalizeSynchronization(networkSequence, backupSequence);
                                }
                            } 
                            else
                            {
                                TaskInterpreterLogHelper.LogInfo("-- No matching cached network sequence detected. (Network sequence will be downloaded completely.)");
                            }
                        }
                        else
                        {
                            TaskInterpreterLogHelper.LogInfo("-- No cached network sequence available. (Network sequence will be downloaded completely.)");
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                TaskInterpreterLogHelper.LogError(ex);
            }

            // A null result reports the slow download and a reused sequence the optimized one.
            // This message is raised even when KeepRawData is off.
            string auditTrailMessageOfDownloadSpeed = (null == copiedNetworkSequence) ? Resources.SlowDownload : Resources.OptimizedDownload;
            this.InvokeAuditTrailMessageChanged(
                    new AuditTrailEventArgs(string.Format(CultureInfo.CurrentCulture,
                    auditTrailMessageOfDownloadSpeed), this.m_TaskProgress));

            TaskInterpreterLogHelper.LogInfo("-- " + auditTrailMessageOfDownloadSpeed);

            TaskInterpreterLogHelper.LogInfo("End check reuse of kept raw data.");
            return copiedNetworkSequence;
        }

        /// <summary>
        /// Called only from Complete's catch blocks: it clears the network redirect first, then
        /// deletes the local copy.
        /// </summary>
        private void Rollback()
        {
            this.ClearRedirectInfoOfSequenceSourceItemTransaction();

            this.Revert();
        }

        /// <summary>
        /// Returns null without copying when the parent URL is offline or no parent is obtained.
        /// When the parent exists but it or the source is offline, nothing is copied, yet the audit
        /// message and the progress step still happen.
        /// </summary>
        private IDataItem RunDownloadTransactions(Uri targetUri, ItemType targetItemType, string parentTargetUrl)
        {
            IDataItem downloadedItem = null;
            IParentItem targetParent = null;

            if (this.ItemCacheAdapter.IsOnline(new Uri(parentTargetUrl)))
            {
                targetParent = this.GetOrCreateParentFolderTransaction(parentTargetUrl);
            }

            if (null != targetParent)
            {
                // Both ends must be reachable; otherwise downloadedItem stays null.
                if (this.ItemCacheAdapter.IsOnline(targetParent.Url) && this.ItemCacheAdapter.IsOnline(this.m_NetVaultItem.Url))
                {
                     string duration = this.DownloadToParentTransaction(targetUri, targetItemType, targetParent, ref downloadedItem);

                     TaskInterpreterLogHelper.LogInfo(duration);
                }

                this.InvokeAuditTrailMessageChanged(
                    new AuditTrailEventArgs(Resources.DownloadDataTransfered, this.m_TaskProgress));
    
                // Important: Do not request a permanent lock now!
                if (null != downloadedItem)
                {
                    // This should guarantee that the copied item is not changed after the Download (Part 1) and is no longer kept forever (because of missing permanent lock).
                    this.ItemCacheAdapter.RequestTemporaryLock(downloadedItem, false, ActionType.Download);
                }

                // This step moves progress to Max - 1 after the copy step set it to at least Max -
                // 2, leaving the last step for Complete.
                if (null != this.m_TaskProgress)
                {
                    ++this.m_TaskProgress.Current;
                }
            }

            return downloadedItem;
        }

        /// <summary>
        /// Fetches both sequences from the adapter by URL and synchronizes the cached one with the
        /// network one. Any exception is logged and reported as false. True means synchronization
        /// ran without throwing, including the cases where it returned early.
        /// </summary>
        private bool RunSynchronizeRawDataTransactions(Uri cachedSequenceUrl, Uri networkSequenceUrl)
        {
            IDataItem cachedSequenceItem, networkSequenceItem;

            if (this.ItemCacheAdapter.TryGetItem(cachedSequenceUrl, out cachedSequenceItem) &&
                this.ItemCacheAdapter.TryGetItem(networkSequenceUrl, out networkSequenceItem))
            {
                try
                {
                    TaskInterpreterLogHelper.LogInfo("-- Start synchronization of the corresponding network sequences.");

                    ISequence cachedSequence = cachedSequenceItem as ISequence;
                    ISequence networkSequence = networkSequenceItem as ISequence;
                    // The network item is passed as "local" and the cached item as "remote", so
                    // the cached sequence is the one changed to match.
                    SynchronizeSequencesTransactions(networkSequence, cachedSequence);

                    TaskInterpreterLogHelper.LogInfo("-- End synchronization of the corresponding network sequences.");

                    return true;
                }
                catch(Exception ex)
                {
                    TaskInterpreterLogHelper.LogError(ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Only sequence downloads get ACLs; a null or non-sequence item returns at once.
        /// </summary>
        private void SetAclsOfDownloadSequences(IDataItem downloadedItem)
        {
            if ((null == downloadedItem) || !(downloadedItem is ISequence))
            {
                return;
            }

            CopySourceFolderAcls(downloadedItem);
        }

        /// <summary>
        /// Marks the network sequence as redirected to the local copy. The redirect URL is the
        /// local item and the user is the logged-on user; the stored original flags come from the
        /// network vault's current settings. It runs in its own versioning-off transaction, only
        /// for sequences and only when both vaults are online; otherwise it does nothing and
        /// Complete continues.
        /// </summary>
        private void SetRedirectInfoOfRemoteSequenceTransaction()
        {
            if ((this.m_NetVaultItem is ISequence) &&
                this.ItemCacheAdapter.IsOnline(this.m_NetVaultItem.Url) &&
                    this.ItemCacheAdapter.IsOnline(this.m_XVaultItem.Url))
            {
                string duration = null;
                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
                    TransactionHelper.SetTransactionComment(Transaction.Current,
                         string.Format(CultureInfo.CurrentCulture,
                                       "{0}", Resources.SetRedirectInfoToXVault));

                    TaskInterpreterLogHelper.LogInfo(string.Format("Set remote permanent lock Original={0}, Redirection={1}, User={2}",
                            this.m_NetVaultItem.Url, this.m_XVaultItem.Url, LogonData.LoggedOnUser.FullName));

                    // Setting the redirection property will well-formed (Versioning off!). The cached sequence of the network could also be copied by several clients/schedulers in parallel. 
                    this.m_NetVaultItem.RedirectInfo.OriginalUrl = null;
                    this.m_NetVaultItem.RedirectInfo.RedirectUrl = this.m_XVaultItem.Url;
                    this.m_NetVaultItem.RedirectInfo.User = LogonData.LoggedOnUser;
                    // Also forging the originating permission flags in the Redirection Info will downgrade the security. So we construct the redirection
                    // settings purely from X-Vault.
                    if (null != this.m_NetVaultItem.RedirectInfo.OriginalDataVaultSettings)
                    {
                        // Each flag is false when the network vault's settings are not
                        // Chromeleon7DataVaultSettings.
                        this.m_NetVaultItem.RedirectInfo.OriginalDataVaultSettings.PrivilegedActionsEnabled = this.OriginalDataVaultPrivilegedActionsEnabled;
                        this.m_NetVaultItem.RedirectInfo.OriginalDataVaultSettings.ItemAuditTrailEnabled = this.OriginalDataVaultItemAuditTrailEnabled;
                        this.m_NetVaultItem.RedirectInfo.OriginalDataVaultSettings.VersioningEnabled = this.OriginalDataVaultVersioningEnabled;
                    }

                    TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

                    duration = TaskInterpreterLogHelper.CompleteAndLogScope("RedirectInfo Of Source Item", scope);
                }

                duration = string.Format("{0} - {1}", duration, DateTime.Now.ToUniversalTime().ToString("u"));

                TaskInterpreterLogHelper.LogInfo(duration);
            }
        }

        /// <summary>
        /// Fills the local item's redirect info. The original URL points back to the network item,
        /// there is no redirect URL, and the user, the schema and service versions of both sides
        /// and the original vault flags are recorded. It is called only inside
        /// UpdateRedirectionInfoOfXVaultItemTransaction's transaction.
        /// </summary>
        private void SetRedirectInfoOfXVaultItem()
        {
            TaskInterpreterLogHelper.LogInfo(string.Format("Set local permanent lock Original={0}, Redirection={1}, User={2}",
                        this.m_NetVaultItem.Url, this.m_XVaultItem.Url, LogonData.LoggedOnUser.FullName));

            this.m_XVaultItem.RedirectInfo.OriginalUrl = this.m_NetVaultItem.Url;
            this.m_XVaultItem.RedirectInfo.RedirectUrl = null;
            this.m_XVaultItem.RedirectInfo.User = LogonData.LoggedOnUser;
            // The schema version is taken from the network item's data source and the service
            // versions from each side's host.
            this.m_XVaultItem.RedirectInfo.OriginalDataVaultSchemaVersion = this.m_NetVaultItem.DataSource.PresentSchemaVersion;
            this.m_XVaultItem.RedirectInfo.OriginalDataVaultServiceVersion = this.m_NetVaultItem.Host.CurrentTypeVersion;
            this.m_XVaultItem.RedirectInfo.XVaultServiceVersion = this.m_XVaultItem.Host.CurrentTypeVersion;

            if (null != this.m_XVaultItem.RedirectInfo.OriginalDataVaultSettings)
            {
                this.m_XVaultItem.RedirectInfo.OriginalDataVaultSettings.PrivilegedActionsEnabled = this.OriginalDataVaultPrivilegedActionsEnabled;
                this.m_XVaultItem.RedirectInfo.OriginalDataVaultSettings.ItemAuditTrailEnabled = this.OriginalDataVaultItemAuditTrailEnabled;
                this.m_XVaultItem.RedirectInfo.OriginalDataVaultSettings.VersioningEnabled = this.OriginalDataVaultVersioningEnabled;
            }
        }

        /// <summary>
        /// Each of these three properties re-reads the network vault's effective settings on every
        /// access and yields false when they are missing or of another settings type.
        /// </summary>
        private bool OriginalDataVaultPrivilegedActionsEnabled 
        {
            get
            {
                var originalSettings = this.m_NetVaultItem.DataSource.EffectiveSettings as Chromeleon7DataVaultSettings;
                bool originalPrivilegedActionsEnabled = (null != originalSettings) && originalSettings.PrivilegedActionsEnabled;
                return originalPrivilegedActionsEnabled;
            }
        }

        private bool OriginalDataVaultItemAuditTrailEnabled
        {
            get
            {
                var originalSettings = this.m_NetVaultItem.DataSource.EffectiveSettings as Chromeleon7DataVaultSettings;
                bool originalItemAuditTrailEnabled = (null != originalSettings) && originalSettings.ItemAuditTrailEnabled;
                return originalItemAuditTrailEnabled;
            }
        }

        private bool OriginalDataVaultVersioningEnabled
        {
            get
            {
                var originalSettings = this.m_NetVaultItem.DataSource.EffectiveSettings as Chromeleon7DataVaultSettings;
                bool originalVersioningEnabled = (null != originalSettings) && originalSettings.VersioningEnabled;
                return originalVersioningEnabled;
            }
        }

        /// <summary>
        /// Brings remoteSequence's injections in line with localSequence, deriving commands from
        /// the local positions. If any position change is needed, the whole list is rebuilt in one
        /// transaction, the remote is reloaded and the method recurses. Otherwise each command's
        /// ExecuteTransaction runs. Null sequences or a null command map end it without action.
        /// </summary>
        private void SynchronizeSequencesTransactions(ISequence localSequence, ISequence remoteSequence)
        {
            if ((null == localSequence) || (null == remoteSequence))
            {
                // should retry entire startegy according to principle of optimistic copy approach
                return;
            }

            Stopwatch time = new Stopwatch();
            time.Start();
            // Step 1.1 for X-Vault sequence (previous)
            SortedDictionary<Guid, int> injectionCopyIdsInXVault = SyncRawData.GetInjectionCopyIdsWithPositions(localSequence);
            SortedDictionary<Guid, SyncCommand> injectionCommands = SyncRawData.GetInjectionCommands(remoteSequence,
                                                                                                    injectionCopyIdsInXVault);
            if (null == injectionCommands)
            {
                return;
            }
            time.Stop();
            TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture,
                                                           "Time to count sync steps: {0} ms", time.ElapsedMilliseconds));
            this.PrintCommandInfo(injectionCommands);

            // If there are change position command, we need to go in transaction scope to change set the "position"
            int numOfPositionChangeCommands = injectionCommands.Values.Count(
                injectionCommand => injectionCommand.CommandType == SyncCommandType.ChangePosition);
            // Recursion stops once a pass finds no position change. It also stops when either
            // sequence is offline, in which case no command runs at all.
            if (numOfPositionChangeCommands > 0)
            {
                SortedDictionary<Guid, int> injectionCopyIdsInNetworkVault =
                    SyncRawData.GetInjectionCopyIdsWithPositions(remoteSequence);

                if (this.ItemCacheAdapter.IsOnline(remoteSequence.Url) &&
                    this.ItemCacheAdapter.IsOnline(localSequence.Url))
                {
                    // Update X-Vault order and pending
                    string duration = SynchronizeInjectionListTransaction(localSequence, remoteSequence, injectionCopyIdsInXVault, injectionCopyIdsInNetworkVault);

                    this.UpdateLogAndAuditTrail(duration);

                    // The reload makes the recursive call see the rebuilt list rather than
                    // buffered data.
                    remoteSequence.Reload(ItemReloadOptions.IgnoreBuffer);

                    this.SynchronizeSequencesTransactions(localSequence, remoteSequence);
                }
            }
            else
            {
                // No position change found, but we need to execute other commands (add/remove/update)
                foreach (var injectionCommand in injectionCommands.OrderBy(
                    injectionCommand => injectionCommand.Value.CommandType))
                {
                    // Commands run in order of their CommandType value. The log-and-audit method
                    // and the adapter are passed along to each command.
                    injectionCommand.Value.ExecuteTransaction(localSequence, remoteSequence, injectionCommand.Key,
                                                                this.UpdateLogAndAuditTrail, this.ItemCacheAdapter);
                }
            }
        }

        /// <summary>
        /// Null or empty text is dropped. Otherwise the text is logged, with "current / max"
        /// appended when progress exists (e.g. "text 3 / 5"), and raised as an audit event.
        /// </summary>
        private void UpdateLogAndAuditTrail(string info)
        {
            if (string.IsNullOrEmpty(info))
                return;

            TaskInterpreterLogHelper.LogInfo(m_TaskProgress == null ? info : string.Format("{0} {1} / {2}", info, m_TaskProgress.Current, m_TaskProgress.Max));

            InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(info, m_TaskProgress));
        }

        /// <summary>
        /// Static, so this lock is shared by every Download instance, not only by this one.
        /// </summary>
        private static readonly object s_LockObject = new object();
        /// <summary>
        /// Runs on a pool thread for each copied item. Only watched ids not yet counted advance
        /// progress, so two callbacks for the same id add 1 once. The lock keeps the check, the
        /// increment and the mark together.
        /// </summary>
        private void UpdateProgress(IDataItem item)
        {
            if (null != item)
            {
                lock (s_LockObject)
                {
                    if (this.m_CopyIdsToWatch.ContainsKey(item.CopiedId) &&
                        !this.m_CopyIdsToWatch[item.CopiedId])
                    {
                        ++this.m_TaskProgress.Current;

                        this.m_CopyIdsToWatch[item.CopiedId] = true;

                        this.InvokeAuditTrailMessageChanged(
                            new AuditTrailEventArgs(
                                string.Format(CultureInfo.CurrentCulture,
                                              Resources.CopiedSubItem, item.Url), this.m_TaskProgress));
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the local sequence and writes its redirect info in a versioning-off transaction,
        /// but only while the original URL is still empty. It is skipped for non-sequences and when
        /// either vault is offline.
        /// </summary>
        private void UpdateRedirectionInfoOfXVaultItemTransaction()
        {
            if ((this.m_NetVaultItem is ISequence) &&
                (this.m_XVaultItem is ISequence) &&
                this.ItemCacheAdapter.IsOnline(this.m_NetVaultItem.Url) &&
                    this.ItemCacheAdapter.IsOnline(this.m_XVaultItem.Url))
            {
                this.m_XVaultItem.Reload(ItemReloadOptions.IgnoreBuffer);

                // A non-null original URL is kept, for example on a reused cached sequence, which
                // FindByOriginalUrl matched by exactly that URL.
                if (null == this.m_XVaultItem.RedirectInfo.OriginalUrl)
                {
                    string duration = null;
                    using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                    {
                        TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
                        TransactionHelper.SetTransactionComment(Transaction.Current,
                             string.Format(CultureInfo.CurrentCulture,
                                           "{0}", Resources.SetRedirectInfoToOriginal));

                        this.SetRedirectInfoOfXVaultItem();

                        TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

                        duration = TaskInterpreterLogHelper.CompleteAndLogScope("Ensure local permanent lock", scope);
                    }

                    duration = string.Format("{0} - {1}", duration, DateTime.Now.ToUniversalTime().ToString("u"));

                    TaskInterpreterLogHelper.LogInfo(duration);
                }
            }
        }

        /// <summary>
        /// Final check of Complete for sequence copies. After the temporary lock is released, the
        /// reloaded item must still carry its original URL. If not, the network redirect is
        /// cleared, the copy deleted and LostPermanentLockException thrown.
        /// </summary>
        private void VerifyPermanentLockOfXVaultItem()
        {
            if (this.m_XVaultItem is ISequence)
            {
                this.m_XVaultItem.Reload(ItemReloadOptions.IgnoreBuffer);
                if (this.m_XVaultItem.RedirectInfo.OriginalUrl == null)
                {
                    this.ClearRedirectInfoOfSequenceSourceItemTransaction();
                    // The URL is captured before Revert deletes the item, so the exception message
                    // can still name it.
                    Uri url = this.m_XVaultItem.Url;

                    this.Revert();

                    // should retry entire strategy according to principle of optimistic copy approach
                    throw new LostPermanentLockException(string.Format(Resources.LostPermanentLock,url));
                }
            }
        }
    }
}
