/*
 * Uploads a validated source item to a network target URL inside its own transaction, reporting
 * progress and audit-trail messages through the AuditTrailMessageChanged event. Copy checks the
 * URL, derives the target type and parent URL, sizes a shared TaskProgress, and runs the upload
 * transaction, wrapping cache, transaction, data-adapter and vault failures as
 * FatalErrorCopyException. During a sequence replace, copy callbacks mark watched copy ids as done
 * on other threads under a static lock. A later Complete call uses the progress object created by
 * Copy. Depending on a keep-raw-data setting, Complete either moves the source's parent folder
 * into a backup folder or deletes it, then advances progress by one step. ItemCacheAdapter must be
 * set before Copy, because both Copy and Complete use it.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Transactions;
using CopyOptions = Mivotor.Chromeleon.Data.CopyOptions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    /// <summary>
    /// Defines upload behaviour
    /// </summary>
    internal class Upload : ICopier
    {
        #region Private members

        /// <summary>
        /// Matches an underscore plus digits at the end of a name and captures the digits as
        /// "number", so GetUniqueName can turn "Run_3" into "Run_4".
        /// </summary>
        private const string UniqueNamePattern = "_(?'number'\\d+)$";

        /// <summary>
        /// The item being uploaded; Complete later moves or deletes its parent folder.
        /// </summary>
        private readonly IDataItem m_ValidatedSourceItem;
        /// <summary>
        /// Filled by InitializeTaskProgress: maps each copy id that counts as a progress step to
        /// whether that step has been counted yet, so each id advances progress at most once.
        /// </summary>
        private SortedDictionary<Guid, bool> m_CopyIdsToWatch;
        private IDataItem m_TargetItem;
        private TaskProgress m_TaskProgress;
        /// <summary>
        /// Set only after Complete has deleted the local parent folder; exposed through
        /// TreatErrorsAsWarnings.
        /// </summary>
        private bool m_TreatErrorAsWarnings;

        /// <summary>
        /// Static, so progress initialization and updates are serialized across all Upload
        /// instances, including callbacks that run on other threads.
        /// </summary>
        private static readonly object s_LockObject = new object();

        #endregion

        #region Constructor
        /// <summary>
        /// Sets upload properties
        /// </summary>
        public Upload(IDataItem validatedSourceItem)
        {
            m_ValidatedSourceItem = validatedSourceItem;
        }
        #endregion

        #region ICopier implementation
        /// <summary>
        /// Audit trail message changed.
        /// </summary>
        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        /// <summary>
        /// Gets and sets the IItemCacheAdapter.
        /// </summary>
        public IItemCacheAdapter ItemCacheAdapter { get; set; }

        /// <summary>
        /// Implements the custom copy behavior for when item is moved to a network location.
        /// </summary>
        /// <param name="targetUrl">The url of the target item to copy.</param>
        public IDataItem Copy(string targetUrl)
        {
            // The length check runs before the Uri is built.
            ActionHandlerUtil.CheckMaxUrlLength(targetUrl);
            var targetUri = new Uri(targetUrl);
            var targetItemType = ActionHandlerUtil.GetSupportedTargetItemType(targetUri);
            var parentTargetUrl = ActionHandlerUtil.GetParentTargetUrl(targetUri, targetItemType);

            // Progress must exist before the transaction, because RunUploadTransaction and its
            // copy callbacks read and advance m_TaskProgress.
            InitializeTaskProgress();

            try
            {
                // Stays null when the parent target or the source is offline, or when nothing was
                // copied, because RunUploadTransaction then returns null.
                m_TargetItem = RunUploadTransaction(targetUri, targetItemType, parentTargetUrl);
            }
            catch (CacheTransactionException cacheTransactionException)
            {
                // Only these four exception types are wrapped; any other exception propagates
                // unchanged.
                throw new FatalErrorCopyException(cacheTransactionException);
            }
            catch (TransactionAbortedException transactionAbortedException)
            {
                throw new FatalErrorCopyException(transactionAbortedException);
            }
            catch (DataAdapterException dataAdapterException)
            {
                throw new FatalErrorCopyException(dataAdapterException);
            }
            catch (DataVaultServiceException dataVaultException)
            {
                throw new FatalErrorCopyException(dataVaultException);
            }

            return m_TargetItem;
        }

        /// <summary>
        /// Completes the copy behavior custom to the click source.
        /// </summary>
        public void Complete()
        {
            try
            {
                var parentItem = m_ValidatedSourceItem.Parent;
                var networkDataAcquisition = NetworkDataAcquisition.ReadSection(false);
                // True only when the section exists and its first settings entry asks to keep raw
                // data; a missing section or an empty settings list leads to the delete branch.
                var keepRawData = networkDataAcquisition != null && networkDataAcquisition.Settings != null && networkDataAcquisition.Settings.Count > 0 && networkDataAcquisition.Settings[0].KeepRawData;

                InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(
                    string.Format(CultureInfo.CurrentCulture, keepRawData
                        ? Resources.LocalCachedNetworkSequenceModeOn
                        : Resources.LocalCachedNetworkSequenceModeOff), m_TaskProgress));

                if (keepRawData)
                {
                    var backupFolderUri = networkDataAcquisition.Settings[0].BackupFolderUri;
                    IDataItem item;
                    var found = ItemCacheAdapter.TryGetItem(backupFolderUri, out item);
                    if (!found)
                    {
                        try
                        {
                            //create cache folder
                            string message;
                            // RequiresNew with an unlimited timeout, so creating the folder
                            // commits on its own, independent of any ambient transaction.
                            using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                            {
                                ItemCacheAdapter.GetOrCreateItem(backupFolderUri);
                                TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                                message = TaskInterpreterLogHelper.CompleteAndLogScope("Create cache folder: " + backupFolderUri, scope);
                            }

                            message = string.Format("{0} - {1}", message, DateTime.Now.ToUniversalTime().ToString("u"));
                            TaskInterpreterLogHelper.LogInfo(message);

                            // Reads the folder again after the scope has committed, to obtain the
                            // created item.
                            found = ItemCacheAdapter.TryGetItem(backupFolderUri, out item);
                        }
                        catch (Exception exception)
                        {
                            // Checks again after a failure, because the folder may exist anyway;
                            // the error is logged only when the folder is still missing.
                            found = ItemCacheAdapter.TryGetItem(backupFolderUri, out item);
                            TaskInterpreterLogHelper.LogInfo(found ? "Cache folder is already created." : "Error creating a cache folder.");

                            if (found == false)
                            {
                                TaskInterpreterLogHelper.LogError(exception);
                            }
                        }
                    }

                    if (found)
                    {
                        TaskInterpreterLogHelper.LogInfo(backupFolderUri + " is available.");

                        // The backup item must be able to hold children; if it cannot, nothing is
                        // moved and nothing is logged.
                        var parentFolder = item as IParentItem;

                        if (parentFolder != null)
                        {
                            string message;
                            // Rename, move and access-list clearing share this one scope, so they
                            // commit together.
                            using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                            {
                                message = $@"Move parent folder {m_ValidatedSourceItem.Parent} to cache folder.";
                                TaskInterpreterLogHelper.LogInfo(message);
                                InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(message, m_TaskProgress));
                                // The name is made unique among the backup folder's folder
                                // children before the move, so "Seq" becomes "Seq_1" if the backup
                                // folder already holds a folder named "Seq".
                                m_ValidatedSourceItem.Parent.Name = GetUniqueName(parentFolder, m_ValidatedSourceItem.Parent.Name, ItemTypeId.Folder);
                                // Assigning the backup folder as the new parent moves the source's
                                // parent folder, with the source inside it, into the backup
                                // folder.
                                m_ValidatedSourceItem.Parent.Parent = parentFolder;
                                message = $@"Clear Access Control List of {m_ValidatedSourceItem.Parent}";
                                TaskInterpreterLogHelper.LogInfo(message);
                                InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(message, m_TaskProgress));
                                var folder2 = m_ValidatedSourceItem.Parent as IFolder;
                                // The moved folder's access entries are cleared before the scope
                                // completes.
                                folder2.AccessControlList.Clear();

                                TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                                message = TaskInterpreterLogHelper.CompleteAndLogScope($@"Saved xvault sequence {m_ValidatedSourceItem.Name} to cache folder: {m_ValidatedSourceItem.Parent}", scope);
                            }

                            message = string.Format("{0} - {1}", message, DateTime.Now.ToUniversalTime().ToString("u"));
                            TaskInterpreterLogHelper.LogInfo(message);
                        }
                    }
                    else
                    {
                        TaskInterpreterLogHelper.LogInfo(backupFolderUri + " is not available. Cannot cache raw data.");
                    }
                }
                else
                {
                    // This branch runs when raw data is not kept: the source's original parent
                    // folder is deleted.
                    ItemCacheAdapter.RunDeleteTransaction(parentItem);
                    InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(
                        string.Format(CultureInfo.CurrentCulture, Resources.OldDataRemoved,
                            m_ValidatedSourceItem.Parent.Url), m_TaskProgress));

                    // Set only when the delete and its audit message did not throw.
                    m_TreatErrorAsWarnings = true;
                }
            }
            catch (Exception ex)
            {
                // A failure in either branch is reported as an audit message instead of being
                // thrown, so Complete still goes on to advance progress.
                InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(
                    string.Format(CultureInfo.CurrentCulture, Resources.ErrorRemoving, ex.Message), m_TaskProgress));
            }

            if (m_TaskProgress != null)
            {
                // This uses the extra step that InitializeTaskProgress reserves.
                m_TaskProgress.Current++;
            }
        }

        /// <summary>
        /// Recursively looks for a child of the same item type whose name matches exactly (ordinal,
        /// case-sensitive). While such a child exists, it increments a trailing "_number" or
        /// appends "_1", e.g. "Data" → "Data_1" → "Data_2". If the digits do not fit an int,
        /// TryParse fails and "_1" is appended, e.g. "X_99999999999" → "X_99999999999_1". Children
        /// of other types with the same name are not treated as clashes.
        /// </summary>
        private static string GetUniqueName(IParentItem parentItem, string initialName, ItemTypeId typeId)
        {
            var duplicate = parentItem.Children.FirstOrDefault(child =>
                ItemTypeCollection.KnownTypes[child.GetType()].ItemTypeId == typeId && string.Equals(child.Name, initialName));

            if (duplicate != null)
            {
                var match = Regex.Match(initialName, UniqueNamePattern);
                if (match.Success)
                {
                    if (int.TryParse(match.Groups["number"].Value, out int numberValue))
                    {
                        numberValue++;
                        // Replaces only the matched trailing suffix; an underscore earlier in the
                        // name is left unchanged.
                        initialName = Regex.Replace(initialName, UniqueNamePattern, "_" + numberValue.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        initialName += "_1";
                    }
                }
                else
                {
                    initialName += "_1";
                }

                return GetUniqueName(parentItem, initialName, typeId);
            }

            return initialName;
        }

        /// <summary>
        /// Revert is not implemented
        /// </summary>
        public void Revert()
        {
        }

        /// <summary>
        /// A value that indicates whether or not errors should be treated as warnings
        /// </summary>
        public bool TreatErrorsAsWarnings
        {
            get { return m_TreatErrorAsWarnings; }
        }
        #endregion

        private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            // Copying the delegate first means the null check and the call use the same subscriber
            // list, even if handlers are removed in between.
            var handler = AuditTrailMessageChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void InitializeTaskProgress()
        {
            lock (s_LockObject)
            {
                // Returns the step count and fills m_CopyIdsToWatch under the lock, so no callback
                // can read the dictionary while it is being replaced.
                int stepsToReport = ActionHandlerUtil.GetNumberOfStepsToBeTaken(m_ValidatedSourceItem, out m_CopyIdsToWatch);

                // Reserve a step for parent, children folders and root folder movement
                ++stepsToReport;

                TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture, "Progress steps to be taken: {0} ", stepsToReport));
                // For example, 5 steps from the source give Max = 6 and Current = 0.
                m_TaskProgress = new TaskProgress { Current = 0, Max = stepsToReport };

                InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(Resources.TaskProgressInitialized, m_TaskProgress));
            }
        }

        private IDataItem RunUploadTransaction(Uri targetUri, ItemType targetItemType, string parentTargetUrl)
        {
            IDataItem result = null;

            // Both the parent target and the source must be online. Otherwise no transaction runs,
            // progress is not advanced, no message is raised, and null is returned.
            if (ItemCacheAdapter.IsOnline(new Uri(parentTargetUrl)) &&
                    ItemCacheAdapter.IsOnline(m_ValidatedSourceItem.Url))
            {
                string message;

                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    // The parent is fetched or created inside the scope, so its creation rolls
                    // back if the upload fails.
                    var parentItem = ItemCacheAdapter.GetOrCreateParentItem(parentTargetUrl);

                    LockingIdentity actualLockingIdentity;
                    // The replace runs only when IsParentItemLocked reports true. Otherwise the
                    // scope still completes and progress advances, but result stays null.
                    if (ActionHandlerUtil.IsParentItemLocked(out actualLockingIdentity))
                    {
                        var sourceItemSignature = ActionHandlerUtil.GetTargetItemSignature(m_ValidatedSourceItem, targetUri, targetItemType);
                        // The target must already contain a matching item; the upload replaces
                        // that item instead of adding a new one.
                        var duplicateItemSharingInfo = ActionHandlerUtil.GetDuplicateItem(parentItem, sourceItemSignature);

                        if (duplicateItemSharingInfo == null)
                        {
                            message = string.Format(Resources.PDS12_NetworkSequenceNotAvailable, targetUri);
                            // Thrown inside the scope, so the transaction is not completed and any
                            // parent it created rolls back.
                            throw new NetworkItemNotAvailableException(message);
                        }

                        ActionHandlerUtil.CheckUploadRedirectInfo(duplicateItemSharingInfo, m_ValidatedSourceItem);

                        var sourceItemAsSequence = m_ValidatedSourceItem as ISequence;
                        if (sourceItemAsSequence != null && duplicateItemSharingInfo is ISequence)
                        {
                            // Sequence-to-sequence replace; OnProcessCallback is called for copied
                            // sub-items and advances progress for watched ids.
                            result = sourceItemAsSequence.ReplaceKeepRawData(duplicateItemSharingInfo as ISequence,
                                CopyOptions.AllowMove | CopyOptions.IgnoreCopyFolderName, OnProcessCallback);
                        }
                        else if (ItemCacheAdapter.IsDuplicateItemRemoved(parentItem, duplicateItemSharingInfo, m_ValidatedSourceItem))
                        {
                            TaskInterpreterLogHelper.LogInfo(string.Format("Copy {0} to {1}", m_ValidatedSourceItem.Url, parentItem.Url));
                            result = m_ValidatedSourceItem.CopyTo(parentItem, CopyOptions.AllowMove | CopyOptions.IgnoreCopyFolderName);
                        }

                        // Only move 2 steps forward in case sequence object copy was completed before all raw data was uploaded
                        if (m_TaskProgress.Current < m_TaskProgress.Max - 2)
                        {
                            // For example, with Max = 6 and Current = 2, Current jumps to 4; the
                            // increment after the scope brings it to 5, and Complete brings it to
                            // 6.
                            m_TaskProgress.Current = m_TaskProgress.Max - 2;
                        }
                    }

                    // Called before completing the scope, so it applies to the transaction being
                    // committed.
                    TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

                    // End the scope
                    message = TaskInterpreterLogHelper.CompleteAndLogScope(
                        "Upload", scope);
                }

                // Appends the current UTC time in the universal sortable "u" format.
                message = string.Format("{0} - {1}", message, DateTime.Now.ToUniversalTime().ToString("u"));
                TaskInterpreterLogHelper.LogInfo(message);

                if (m_TaskProgress != null)
                {
                    // Counts the finished upload transaction as one step after the scope has
                    // committed.
                    m_TaskProgress.Current++;
                }

                InvokeAuditTrailMessageChanged(
                    new AuditTrailEventArgs(
                        string.Format(CultureInfo.CurrentCulture, Resources.UploadDataTransferred),
                        m_TaskProgress));
            }

            return result;
        }

        /// <summary>
        /// Invokes when the progress was updated
        /// </summary>
        private bool OnProcessCallback(IDataItem item)
        {
            // Runs UpdateProgress on a thread-pool thread so the copy is not held up by progress
            // reporting; the callback always returns true.
            Action<IDataItem> update = UpdateProgress;
            update.BeginInvoke(item, OnProgressUpdated, update);
            return true;
        }

        private static void OnProgressUpdated(IAsyncResult ar)
        {
            // Returns without calling EndInvoke if the async call has not completed.
            if (!ar.IsCompleted)
            {
                return;
            }

            Action<IDataItem> update = ar.AsyncState as Action<IDataItem>;
            // EndInvoke finishes the asynchronous call and rethrows any exception that
            // UpdateProgress raised.
            update.EndInvoke(ar);
        }

        /// <summary>
        /// Updates the progress after the copy of the item will be completed
        /// </summary>
        private void UpdateProgress(IDataItem item)
        {
            // Null items are ignored.
            if (item == null) return;
            lock (s_LockObject)
            {
                // Only watched ids that have not yet been counted advance progress; unknown ids
                // and repeat callbacks for the same id change nothing.
                if (m_CopyIdsToWatch.ContainsKey(item.CopiedId) && m_CopyIdsToWatch[item.CopiedId] == false)
                {
                    m_TaskProgress.Current++;
                    m_CopyIdsToWatch[item.CopiedId] = true;

                    InvokeAuditTrailMessageChanged(
                        new AuditTrailEventArgs(
                            string.Format(CultureInfo.CurrentCulture, Resources.CopiedSubItem, item.Url),
                            m_TaskProgress));
                }
            }
        }
    }
}
