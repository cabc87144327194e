/*
 * Wraps the source data item of one task action and carries the action out on it. Init finds and
 * validates the item. GetTemporaryRecursiveLock locks it for uploads and downloads. Update either
 * deletes it, for a CleanupDownload action, or copies it through a copier chosen by action type.
 * RollbackOrCommit reloads the item to decide whether the copy is kept. Sequence items are
 * recorded in the SyncDataStore before and after the copy, so the later check can tell whether the
 * source changed in between. ReleaseTemporaryRecursiveLock frees the lock and rethrows a captured
 * task error unless the copier treats errors as warnings.
 */
using System;
using System.Globalization;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using TaskActions = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    internal class ValidatedSourceItem : ISmartXMethodUrlProvider
    {
        private readonly ActionStatusContext m_ActionStatusContext;

        /// <summary>
        /// Null until Init runs, and Init throws if the validator returns none. Every later step
        /// dereferences it, so Init must be called first.
        /// </summary>
        private IDataItem m_ValidatedSourceItem;
        /// <summary>
        /// Set only after a copy. It stays null for cleanup actions and on RemoveRedirectedItem's
        /// Init-then-Delete path, and the sync-entry helpers skip it while it is null.
        /// </summary>
        private IDataItem m_TargetItem;
        /// <summary>
        /// Null until a copy runs. Commit, revert, lock release and the URL properties all check it
        /// for null before using it.
        /// </summary>
        private ICopier m_Copier;
        private readonly bool m_IsUnitTest;

        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            EventHandler<AuditTrailEventArgs> handler = AuditTrailMessageChanged;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;

        private void InvokeCleanupOtherTaskCommand(SchedulerTaskInterpreterEventArgs e)
        {
            EventHandler<SchedulerTaskInterpreterEventArgs> handler =
                CleanupOtherTaskCommand;
            if (handler != null)
                handler(this, e);
        }

        public ValidatedSourceItem(ActionStatusContext actionStatusContext, bool isUnitTest)
        {
            m_ActionStatusContext = actionStatusContext;
            m_IsUnitTest = isUnitTest;
        }

        internal void Init()
        {
            m_ValidatedSourceItem = GetValidatedSourceItem();

            if (m_ValidatedSourceItem == null)
                throw new SourceItemNotFoundException(
                    string.Format(CultureInfo.CurrentCulture, Resources.NoSourceItemErrorMessage));
        }

        private IDataItem GetValidatedSourceItem()
        {
            SourceItemValidator sourceItemValidator
                = new SourceItemValidator(m_ActionStatusContext.TaskAction
                    , m_ActionStatusContext.RedirectedItem
                    , m_ActionStatusContext.ItemCacheAdapter);

            IDataItem validatedSourceItem = sourceItemValidator.GetValidatedSourceItem();

            return validatedSourceItem;
        }

        internal void GetTemporaryRecursiveLock()
        {
            // Upload and Download actions take a lock. Every other action type returns here.
            if (!(m_ActionStatusContext.TaskAction is TaskActions.Upload) &&
                !(m_ActionStatusContext.TaskAction is TaskActions.Download))
                return;

            m_ActionStatusContext.ItemCacheAdapter.RequestTemporaryLock(m_ValidatedSourceItem, false,
                                                            m_ActionStatusContext.TaskAction.ActionType);
        }

        public void Update()
        {
            CopyOrCleanUp();
        }

        private void CopyOrCleanUp()
        {
            // A CleanupDownload action deletes the source and asks listeners to remove the
            // download task. Every other action type copies.
            if (IsCleanupTaskAndItsItem())
                CleanupItemAndInvokeCleanupOtherTaskCommand();
            else
            {
                // Sync entries are taken before the copy and again after it. The second call also
                // registers the target item, because m_TargetItem is set only by the copy.
                RegisterOrUpdateSequenceSynchronizationCheck();
                CopySourceItemToTargetDefinedByTaskAction();
                RegisterOrUpdateSequenceSynchronizationCheck();
            }
        }

        private bool IsCleanupTaskAndItsItem()
        {
            return m_ActionStatusContext.TaskAction is CleanupDownload;
        }

        private void CleanupItemAndInvokeCleanupOtherTaskCommand()
        {
            CleanupItem();
            string identifierOfOldItemToRemove
                = (string) ((CleanupDownload) m_ActionStatusContext.TaskAction).DownloadTaskIdentifier.Clone();
            InvokeCleanupOtherTaskCommand(new SchedulerTaskInterpreterEventArgs
            {
                IdentifierOfItemToRemove = identifierOfOldItemToRemove
            });
        }

        private void CleanupItem()
        {
            // When the item is not online nothing is deleted, but the caller still raises the
            // cleanup event afterwards.
            if (m_ActionStatusContext.ItemCacheAdapter.IsOnline(m_ValidatedSourceItem.Url))
            {
                string succeededMessage;
                // RequiresNew runs the delete in its own transaction, independent of any ambient
                // one. If the scope is not completed before disposal, System.Transactions rolls
                // the delete back.
                using (TransactionScope transactionScope
                    = new TransactionScope(TransactionScopeOption.RequiresNew,
                        TimeSpan.MaxValue))
                {
                    m_ValidatedSourceItem.Delete();
                    succeededMessage
                        = TaskInterpreterLogHelper.CompleteAndLogScope("Cleanup Item",
                            transactionScope);
                }
                // The "u" format writes the UTC time in sortable form, appended after a " - "
                // separator.
                succeededMessage = string.Format("{0} - {1}", succeededMessage,
                    DateTime.Now.ToUniversalTime().ToString("u"));

                // apend utc timestamp to log message
                TaskInterpreterLogHelper.LogInfo(succeededMessage);
            }
        }

        public void RegisterOrUpdateSequenceSynchronizationCheck()
        {
            RegisterOrUpdateSeqenceLogLastUpdateEntry(m_ValidatedSourceItem);
            RegisterOrUpdateSeqenceLogLastUpdateEntry(m_TargetItem);
        }

        private void RegisterOrUpdateSeqenceLogLastUpdateEntry(IDataItem dataItem)
        {
            // Only ISequence items are recorded, and the type test also rules out null.
            if (dataItem != null && dataItem is ISequence)
                SyncDataStore.GetInstance(m_IsUnitTest).LogLastUpdateEntry(dataItem);
        }

        private void CopySourceItemToTargetDefinedByTaskAction()
        {
            // A new copier is picked for every copy, so commit or revert always acts on the copier
            // from the latest Update.
            m_Copier = null;
            m_Copier = GetCopier();
            m_Copier.ItemCacheAdapter = m_ActionStatusContext.ItemCacheAdapter;
            m_Copier.AuditTrailMessageChanged += OnAuditTrailMessageChanged;
            IDataItem targetItem = m_Copier.Copy(m_ActionStatusContext.GetTargetUrl(m_ValidatedSourceItem));

            // A null target counts as failure only when the source has RedirectInfo. Otherwise the
            // null is stored and the action continues.
            if (targetItem == null && m_ValidatedSourceItem != null && m_ValidatedSourceItem.RedirectInfo != null)
                throw new CopyException(m_ValidatedSourceItem.Url + " -> "
                                        + m_ValidatedSourceItem.RedirectInfo.OriginalUrl + " failed.");
            
            m_TargetItem = targetItem;
        }

        private void OnAuditTrailMessageChanged(object sender, AuditTrailEventArgs e)
        {
            // Null event args are dropped. Other args are rebuilt to carry this action, keeping
            // the message and progress, unless no action context exists.
            if (e != null)
            {
                if (m_ActionStatusContext != null)
                    InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(m_ActionStatusContext.TaskAction, e.Message,
                        e.Progress));
                else
                    InvokeAuditTrailMessageChanged(e);
            }
        }

        private ICopier GetCopier()
        {
            // The first matching action type wins. Any action type not listed gets a NullCopier.
            if (m_ActionStatusContext.TaskAction is TaskActions.Download)
                return new Download(m_ValidatedSourceItem);
            if (m_ActionStatusContext.TaskAction is DownloadBaseMethodFromEWorkflow)
                return new DownloadMethodFromEWorkflow(m_ValidatedSourceItem);
            if (m_ActionStatusContext.TaskAction is TaskActions.Upload) return new Upload(m_ValidatedSourceItem);
            if (m_ActionStatusContext.TaskAction is Synchronization) return new SyncRawData(m_ValidatedSourceItem);
            return new NullCopier();
        }

        internal void RollbackOrCommit()
        {
            // Only Download and Upload actions are checked. All other types finish without a
            // commit or rollback.
            if (!(m_ActionStatusContext.TaskAction is TaskActions.Download) &&
                !(m_ActionStatusContext.TaskAction is TaskActions.Upload))
                return;

            // If Reload returns false the source state is unknown, and the rollback path throws a
            // check-failed exception.
            if (m_ValidatedSourceItem.Reload())
            {
                if (IsNotModifiedSequenceSourceItem())
                    CommitActions();
                else
                    RollbackActionWhenSourceItemIsModified();
            }
            else
                RollbackActionWhenSourceItemCouldBeModified();
        }

        /// <summary>
        /// Returns true for a null or non-sequence item, so such items always commit. A sequence
        /// item commits only when the SyncDataStore still matches the entry logged during Update.
        /// </summary>
        private bool IsNotModifiedSequenceSourceItem()
        {
            Guid lastUpdateId;
            return m_ValidatedSourceItem == null ||
                   !(m_ValidatedSourceItem is ISequence) ||
                   SyncDataStore.GetInstance(m_IsUnitTest).IsEqualToLastUpdateEntry(m_ValidatedSourceItem, out lastUpdateId);
        }

        private void CommitActions()
        {
            if (m_ActionStatusContext.TaskAction is TaskActions.Download)
                CommitDownload();

            if (m_ActionStatusContext.TaskAction is TaskActions.Upload)
                CommitUpload();
        }

        /// <summary>
        /// A download keeps its sync entries and refreshes them after completing, whereas
        /// CommitUpload removes them.
        /// </summary>
        private void CommitDownload()
        {
            CompleteCopy();
            RegisterOrUpdateSequenceSynchronizationCheck();
        }

        private void CompleteCopy()
        {
            // The audit handler is detached even when Complete throws, and the exception still
            // propagates.
            if (m_Copier != null)
                try
                {
                    m_Copier.Complete();
                }
                finally
                {
                    m_Copier.AuditTrailMessageChanged -= OnAuditTrailMessageChanged;
                }
        }

        private void CommitUpload()
        {
            CompleteCopy();
            RemoveSynchronizationRegisterEntry();
        }

        private void RemoveSynchronizationRegisterEntry()
        {
            RemoveLogLastUpdateEntry(m_ValidatedSourceItem);
            RemoveLogLastUpdateEntry(m_TargetItem);
        }

        private void RemoveLogLastUpdateEntry(IDataItem dataItem)
        {
            if (dataItem != null)
                SyncDataStore.GetInstance(m_IsUnitTest).RemoveLastUpdateEntry(dataItem);
        }

        private void RollbackActionWhenSourceItemIsModified()
        {
            if (m_ActionStatusContext.TaskAction is TaskActions.Download)
                CancelDownloadWhenSourceIsModified();

            if (m_ActionStatusContext.TaskAction is TaskActions.Upload)
                CancelUploadWhenSourceIsModified();
        }

        private void CancelDownloadWhenSourceIsModified()
        {
            RevertCopy();
            // The target must already be set here, since its URL is logged after the copy is
            // reverted.
            TaskInterpreterLogHelper.LogInfo("Delete item=" + m_TargetItem.Url + ", because Original was modified.");
            RemoveSynchronizationRegisterEntry();
            // Thrown after the revert and the entry removal, so the copy is already undone when
            // the caller's catch block handles it.
            throw new ModifiedBeforeDownloadCompletedException(
                string.Format(CultureInfo.CurrentCulture, Resources.PDS06_ErrorSourceWasModifiedDuringDownload,
                    m_ValidatedSourceItem.Url));
        }

        private void RevertCopy()
        {
            if (m_Copier != null)
                try
                {
                    // The handler is detached in the finally block, as it is in CompleteCopy,
                    // whether or not Revert succeeds.
                    m_Copier.Revert();
                }
                finally
                {
                    m_Copier.AuditTrailMessageChanged -= OnAuditTrailMessageChanged;
                }
        }

        private void CancelUploadWhenSourceIsModified()
        {
            // Nothing is reverted on an upload whose source changed. The exception alone reports
            // the change.
            throw new ModifiedBeforeUploadCompletedException(
                string.Format(CultureInfo.CurrentCulture, Resources.PDS13_ErrorSourceWasModifiedDuringUpload,
                    m_ValidatedSourceItem.Url));
        }

        private void RollbackActionWhenSourceItemCouldBeModified()
        {
            if (m_ActionStatusContext.TaskAction is TaskActions.Download)
                RollbackDownloadWhenSourceItemCouldBeModified();
            if (m_ActionStatusContext.TaskAction is TaskActions.Upload)
                RollbackUploadWhenModificationCouldBeModified();
        }

        private void RollbackDownloadWhenSourceItemCouldBeModified()
        {
            RevertCopy();
            TaskInterpreterLogHelper.LogInfo("Remove item=" + m_TargetItem.Url +
                                             ", because it is not clear if the Original is modified or not.");
            RemoveSynchronizationRegisterEntry();
            throw new UpdateCheckBeforeDownloadCompletedFailedException(
                string.Format(CultureInfo.CurrentCulture,
                    Resources.PDS05_ErrorDetermineIfASequenceWasModifiedDuringDownload, m_ValidatedSourceItem.Url));
        }

        private void RollbackUploadWhenModificationCouldBeModified()
        {
            throw new UpdateCheckBeforeUploadCompletedFailedException(
                string.Format(CultureInfo.CurrentCulture,
                    Resources.ErorrCheckingModification, m_ValidatedSourceItem.Url));
        }

        /// <summary>
        /// Captured errors are rethrown at up to three points, and each one is suppressed when the
        /// copier treats errors as warnings. The first applies when no item exists or the lock is
        /// neither Acquired nor LockedRecursive, and then no release is tried. The second applies
        /// when the release fails, after that failure is logged. The third applies after a
        /// successful release. For example, a copy error with a warning-tolerant copier releases
        /// the lock and throws nothing.
        /// </summary>
        internal void ReleaseTemporaryRecursiveLock(TaskActionErrorHandler taskActionErrorHandler)
        {
            if (m_ValidatedSourceItem == null ||
                (m_ValidatedSourceItem.LockStatus.CurrentState != LockableItemStates.Acquired && m_ValidatedSourceItem.LockStatus.CurrentState != LockableItemStates.LockedRecursive))
                if (taskActionErrorHandler.TaskInstanceErrorException != null)
                    if (m_Copier == null || !m_Copier.TreatErrorsAsWarnings)
                        throw taskActionErrorHandler.TaskInstanceErrorException;

            try
            {
                m_ActionStatusContext.ItemCacheAdapter.TryReleaseTemporaryLock(m_ValidatedSourceItem);
            }
            catch (ReleaseTemporaryLockException releaseTemporaryLockException)
            {
                if (taskActionErrorHandler.TaskInstanceErrorException != null)
                {
                    TaskInterpreterLogHelper.LogError(releaseTemporaryLockException);
                    if (m_Copier == null || !m_Copier.TreatErrorsAsWarnings) 
                        throw taskActionErrorHandler.TaskInstanceErrorException;
                }

                // With no captured task error, a release failure is rethrown unless the copier
                // treats errors as warnings.
                if (m_Copier == null || !m_Copier.TreatErrorsAsWarnings)
                    throw;
            }

            if (taskActionErrorHandler.TaskInstanceErrorException != null)
                if (m_Copier == null || !m_Copier.TreatErrorsAsWarnings)
                    throw taskActionErrorHandler.TaskInstanceErrorException;
        }

        /// <summary>
        /// Deletes through the cache adapter, then drops sync entries for the source item and, if a
        /// copy ran, for the target.
        /// </summary>
        public void Delete()
        {
            m_ActionStatusContext.ItemCacheAdapter.RunDeleteTransaction(m_ValidatedSourceItem);
            RemoveSynchronizationRegisterEntry();
        }

        public Uri OriginalBasemethodUrl
        {
            // Null when no copy has run or the copier does not implement ISmartXMethodUrlProvider.
            get { return m_Copier == null || !(m_Copier is ISmartXMethodUrlProvider)
                ? null : ((ISmartXMethodUrlProvider)m_Copier).OriginalBasemethodUrl; }
        }

        public Uri XVaultUrl
        {
            get { return m_Copier == null || !(m_Copier is ISmartXMethodUrlProvider)
                ? null : ((ISmartXMethodUrlProvider)m_Copier).XVaultUrl; }
        }
    }
}
