/*
 * Copies data items into a target parent and, for signed items from a Chromeleon data source,
 * verifies the source signatures and then recreates, removes or leaves the copied signatures
 * depending on the chosen option. Copy dispatches by item type. Sequences are verified and then
 * copied whole by CopyItem. Folders are copied alone and their children recursively through Copy.
 * Other items are copied directly. Verification answers are cached per URL for the life of the
 * instance, and the shared CopyCanceled flag stops all further copying once any decision cancels.
 * Options set to Ask are resolved through the ItemExists and SignatureVerificationFailed events;
 * writes run in cache transaction scopes, and verification outcomes are written to the import log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces;
using log4net;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    ///     Provides functionality to copy or restore Chromeleon 6 sequences and their signatures.
    /// </summary>
    public class Chromeleon6SignatureUpdater
    {
        /// <summary>
        /// Raised after each successful Copy of an item, with the created or reused target; for a
        /// folder it fires before its children are copied, and it is not raised when the copy is
        /// skipped or canceled.
        /// </summary>
        public event EventHandler<ItemCopiedEventArgs> ItemCopied;

        /// <summary>
        /// Set to true only after UpdateSignature has recreated signatures and left its scope
        /// without an exception; this class never resets it.
        /// </summary>
        public bool AnySignatureUpdated { get; private set; }

        public bool AnySignaturesRemoved { get; private set; }

        /// <summary>
        /// Consulted only by CopySequence when verification fails; Ask there defers the choice to
        /// the SignatureVerificationFailed event.
        /// </summary>
        private SignatureOption m_FailedSignatureOption;
        /// <summary>
        ///     Get or set the signature action that should be performed when a signature verifications fails during the restore.
        /// </summary>
        public SignatureOption FailedSignatureOption
        {
            get { return m_FailedSignatureOption; }
            set { m_FailedSignatureOption = value; }
        }

        /// <summary>
        /// Read by GetOverwriteAction each time CopyItem finds a same-named item of the same type
        /// in the target parent; Ask defers to ItemExists.
        /// </summary>
        private OverwriteOption m_OverwriteOption;
        /// <summary>
        ///     Get or set the so-called overwrite action that should be performed when an item about to be restored already
        ///     exists in the target data store.
        /// </summary>
        public OverwriteOption OverwriteOption
        {
            get { return m_OverwriteOption; }
            set { m_OverwriteOption = value; }
        }

        /// <summary>
        ///     Get or set a boolean value indicating whether the copy process has been canceled.
        /// </summary>
        public bool CopyCanceled { get; set; }

        /// <summary>
        /// When non-empty, written as the transaction comment of every copy scope created by
        /// CreateCopyTransactionScope.
        /// </summary>
        public string CopyComment { get; set; }
        /// <summary>
        /// Only its UsePrintMacro value is used, passed to each CopyTo call in CopyItem.
        /// </summary>
        public CopyOptions CopyOptions { get; set; }

        private void OnItemCopied(IDataItem sourceItem, IDataItem targetItem)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list even if subscribers change in between.
            var eventHandler = ItemCopied;
            if (eventHandler != null)
            {
                eventHandler(this, new ItemCopiedEventArgs(sourceItem, targetItem));
            }
        }

        /// <summary>
        ///     Occurs when the signature verification of a sequence fails during the restore and further action is required. The
        ///     default action is <see cref="SignatureOption.Throw" />.
        /// </summary>
        public event EventHandler<SignatureVerificationFailedEventArgs> SignatureVerificationFailed;

        /// <summary>
        /// Returns the option a handler set on the arguments, or Throw when nobody subscribes; the
        /// arguments' setter refuses Ask, so a handler cannot hand the decision back.
        /// </summary>
        private SignatureOption OnSignatureVerificationFailed(ISequence sequence)
        {
            var eventHandler = SignatureVerificationFailed;
            if (eventHandler != null)
            {
                var args = new SignatureVerificationFailedEventArgs(sequence);
                eventHandler(this, args);
                return args.SignatureOption;
            }

            return SignatureOption.Throw;
        }

        /// <summary>
        ///     Occurs when an item about to be restored already exists in the target data store. The default action is
        ///     <see cref="OverwriteOption.Throw" />.
        /// </summary>
        public event EventHandler<ItemExistsEventArgs> ItemExists;

        /// <summary>
        /// Same pattern as OnSignatureVerificationFailed: the handler's choice, or Throw with no
        /// subscriber; ItemExistsEventArgs also rejects Ask.
        /// </summary>
        private OverwriteOption OnItemExists(IDataItem sourceItem, IDataItem targetItem)
        {
            var eventHandler = ItemExists;
            if (eventHandler != null)
            {
                var args = new ItemExistsEventArgs(sourceItem, targetItem);
                eventHandler(this, args);
                return args.OverwriteOption;
            }

            return OverwriteOption.Throw;
        }

        /// <summary>
        /// Lists what must verify for the item to count as verified: nothing for unsigned or
        /// non-signable items, the item itself for other signed items, and for a signed sequence
        /// its electronic reports followed by the sequence.
        /// </summary>
        private static ISignableItem[] GetItemsToVerify(IDataItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            var signableItem = item as ISignableItem;
            // An empty array leaves VerifySignatureIfRequired at VerificationNotRequired.
            if (signableItem == null || !IsSigned(signableItem))
            {
                return new ISignableItem[0];
            }

            var sequence = signableItem as ISequence;
            if (sequence != null)
            {
                var reports = sequence.ElectronicReports;
                // One slot more than the reports, for the sequence itself; for example, two
                // reports give [report0, report1, sequence].
                var itemsToVerify = new ISignableItem[reports.Count + 1];

                for (int i = 0; i < reports.Count; i++)
                {
                    itemsToVerify[i] = reports[i];
                }

                itemsToVerify[itemsToVerify.Length - 1] = sequence;

                return itemsToVerify;
            }

            return new[] {signableItem};
        }

        /// <summary>
        ///     Verifies the signature (if any) of the received item. For a sequence the method also verifies its electronic
        ///     reports.
        /// </summary>
        /// <param name="sourceItem">Item, available for verification, and from which verification starts.</param>
        public Chromeleon6SignatureVerificationResult VerifySignatureIfRequired(IDataItem sourceItem)
        {
            // The outcome only moves from NotRequired to Verified to VerificationFailed, never
            // back, so one failing item fails the whole result; for example, ok, bad, ok gives
            // Verified, then VerificationFailed, which then stays.
            Chromeleon6SignatureVerificationResult verificationResult = Chromeleon6SignatureVerificationResult.VerificationNotRequired;

            // Items from other data source types, or with no data source, are not verified at all.
            if (sourceItem.DataSource != null && sourceItem.DataSource.Type == DataSourceType.Chromeleon)
            {
                ISignableItem[] itemsToVerify = GetItemsToVerify(sourceItem);
                bool isVerified;

                foreach (ISignableItem item in itemsToVerify)
                {
                    // Each URL is verified at most once per updater instance; later calls reuse
                    // the cached answer, even if the item has changed since.
                    if (!m_VerificationCache.TryGetValue(item.Url, out isVerified))
                    {
                        // VerifySignature yields the problems found; an empty sequence means the
                        // signature verified.
                        isVerified = !Chromeleon6DataSourceUtilities.VerifySignature(item).Any();

                        m_VerificationCache.Add(item.Url, isVerified);
                    }

                    if (!isVerified)
                    {
                        verificationResult = Chromeleon6SignatureVerificationResult.VerificationFailed;
                    }
                    else if (verificationResult == Chromeleon6SignatureVerificationResult.VerificationNotRequired)
                    {
                        verificationResult = Chromeleon6SignatureVerificationResult.Verified;
                    }
                }
            }

            return verificationResult;
        }

        /// <summary>
        /// Guards shared by both UpdateSignature overloads: both items present, the target carrying
        /// a signature, and the source coming from a Chromeleon data source.
        /// </summary>
        private static void ThrowIfNotValidSignedSourceTargetPair(IDataItem sourceItem, ISignableItem targetItem)
        {
            if (sourceItem == null)
                throw new ArgumentNullException("sourceItem");

            if (targetItem == null)
                throw new ArgumentNullException("targetItem");

            if (!IsSigned(targetItem))
            {
                throw new ArgumentException(Properties.Resources.ERROR_ITEM_IS_NOT_SIGNED);
            }

            if (sourceItem.DataSource.Type != DataSourceType.Chromeleon)
            {
                throw new ArgumentException(Properties.Resources.ERROR_CM6_DATA_ITEM_EXPECTED);
            }
        }

        /// <summary>
        ///     Updates the signature(s) of the target item with the signature from the source item.
        /// </summary>
        public void UpdateSignature(IDataItem sourceItem, ISignableItem targetItem, SignatureOption failedSignatureAction)
        {
            // Uses the caller's failedSignatureAction rather than FailedSignatureOption, and does
            // nothing when the source needs no verification.
            Chromeleon6SignatureVerificationResult verificationResult = VerifySignatureIfRequired(sourceItem);
            if (verificationResult != Chromeleon6SignatureVerificationResult.VerificationNotRequired)
            {
                // Creating the result also writes the import log entry for the verification
                // outcome.
                var signatureResult = SignatureResult.CreateAndReportToImportLog(sourceItem, verificationResult, failedSignatureAction);
                signatureResult.TargetItem = targetItem;

                UpdateSignature(signatureResult);
            }
        }

        /// <summary>
        /// Applies a verification outcome to the copied item. Verified recreates the signatures.
        /// Otherwise RemoveSignature strips them, InvalidateSignature leaves the copied signature
        /// as it is, and any other action throws the result's Exception.
        /// </summary>
        private void UpdateSignature(SignatureResult result)
        {
            // Runs before anything changes, so an unsigned target or a non-Chromeleon source fails
            // without touching the target.
            ThrowIfNotValidSignedSourceTargetPair(result.SourceItem, result.TargetItem);

            if (result.VerificationResult == Chromeleon6SignatureVerificationResult.Verified)
            {
                UpdateSignature(result.SourceItem, result.TargetItem);
            }
            else if (result.FailedSignatureAction == SignatureOption.RemoveSignature)
            {
                RemoveSignature(result.TargetItem);
            }
            else if (result.FailedSignatureAction != SignatureOption.InvalidateSignature)
            {
                throw result.Exception;
            }
        }

        private void UpdateSignature(IDataItem sourceItem, ISignableItem targetItem)
        {
            ThrowIfNotValidSignedSourceTargetPair(sourceItem, targetItem);

            // Re-verifies the source, normally answered from the per-URL cache filled by the
            // earlier check; a failure aborts before any signature is rebuilt.
            if (VerifySignatureIfRequired(sourceItem) == Chromeleon6SignatureVerificationResult.VerificationFailed)
            {
                throw CreateFailedSignatureException(sourceItem.Url);
            }

            // Joins the item's existing transaction context if there is one; otherwise it opens
            // its own scope, commented as a signature update.
            using (var scope = new OptionalTransactionScope(targetItem, Properties.Resources.CM6_SIGNATURE_UPDATED_COMMENT))
            {
                var sequence = targetItem as ISequence;
                if (sequence != null)
                {
                    // Signable children are rebuilt first and the target itself last; non-signable
                    // children are skipped.
                    foreach (IDataItem child in sequence.Children)
                    {
                        var signableChild = child as ISignableItem;
                        if (signableChild != null)
                        {
                            RecreateElectronicSignatures(signableChild);
                        }
                    }
                }

                RecreateElectronicSignatures(targetItem);

                // Reached only when every recreation succeeded; an exception leaves the scope
                // uncompleted when it is disposed.
                scope.Complete();
            }

            AnySignatureUpdated = true;
        }

        /// <summary>
        /// Needs the concrete ElectronicSignature type; a missing signature or any other
        /// implementation raises ArgumentException.
        /// </summary>
        private static void RecreateElectronicSignatures(ISignableItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            var signature = item.ElectronicSignature as ElectronicSignature;
            if (signature == null)
                throw new ArgumentException();

            signature.RecreateElectronicSignatures();
        }

        /// <summary>
        /// Removes the signature of the item and of each signed signable child, then locks the item
        /// when it is lockable; throws InvalidOperationException if the item itself is not signed.
        /// </summary>
        public void RemoveSignature(ISignableItem signableItem)
        {
            if (signableItem == null)
            {
                throw new ArgumentNullException("signableItem");
            }

            if (!IsSigned(signableItem))
            {
                throw new InvalidOperationException(Properties.Resources.ERROR_ITEM_IS_NOT_SIGNED);
            }

            // With an empty comment, no transaction comment is set when this opens its own scope;
            // the removal comment is passed to each Remove call instead.
            using (var scope = new OptionalTransactionScope(signableItem, ""))
            {
                signableItem.ElectronicSignature.Remove(null, Properties.Resources.CM6_SIGNATURE_REMOVED_COMMENT, false);
                var parent = signableItem as IParentItem;
                if (parent != null)
                {
                    // Only children for which IsSigned holds get Remove called, so unsigned
                    // children are left untouched.
                    foreach (var item in parent.Children.OfType<ISignableItem>())
                    {
                        if (IsSigned(item))
                        {
                            item.ElectronicSignature.Remove(null, Properties.Resources.CM6_SIGNATURE_REMOVED_COMMENT, false);
                        }
                    }
                }
                scope.Complete();
            }

            // Set once the removal scope has completed, before locking is attempted.
            AnySignaturesRemoved = true;

            // Locking runs in a second scope of its own, opened after the removal scope has been
            // completed and disposed.
            using (var scope = new OptionalTransactionScope(signableItem,""))
            {
                var lockableItem = signableItem as ILockableItem;
                if (lockableItem != null)
                {
                    lockableItem.Locked = true;
                }
                scope.Complete();
            }
        }

        /// <summary>
        /// A null signature and the NotSigned status both count as unsigned.
        /// </summary>
        private static bool IsSigned(ISignableItem item)
        {
            return item.ElectronicSignature != null && item.ElectronicSignature.Status != SignatureStatus.NotSigned;
        }

        /// <summary>
        /// Maps an item URL to whether its signature verified; filled by VerifySignatureIfRequired
        /// and kept for the lifetime of the updater.
        /// </summary>
        private readonly Dictionary<Uri, bool> m_VerificationCache = new Dictionary<Uri, bool>();

        /// <summary>
        /// Entry point for one item. It returns the created or reused target item, or null when
        /// copying is canceled or the item or failed sequence is skipped. Sequences are tested
        /// before folders.
        /// </summary>
        public IDataItem Copy(IDataItem source, IParentItem targetParent, CopyProgressCallback copyProgress)
        {
            var sourceAsSequence = source as ISequence;
            // Once any step sets CopyCanceled, every later call returns null at once without
            // copying.
            if (CopyCanceled)
            {
                return null;
            }

            if (sourceAsSequence != null)
            {
                return CopySequence(sourceAsSequence, targetParent, copyProgress);
            }

            if (source is ISubFolder)
            {
                return CopyFolder(source, targetParent, copyProgress);
            }

            return CopyOtherItem(source, targetParent, copyProgress);
        }

        /// <summary>
        /// Verifies the source and resolves the failure action. It then copies the sequence with
        /// all its children in one CopyTo and brings the copied signature in line with the
        /// verification outcome.
        /// </summary>
        private ISequence CopySequence(ISequence sourceSequence, IParentItem targetParent,
            CopyProgressCallback copyProgress)
        {
            // Copied to a local so an answer from the event affects only this sequence and leaves
            // FailedSignatureOption unchanged.
            var failedSignatureAction = FailedSignatureOption;
            var verificationResult = VerifySignatureIfRequired(sourceSequence);

            SignatureResult signatureResult;

            if (verificationResult == Chromeleon6SignatureVerificationResult.VerificationFailed)
            {
                if (failedSignatureAction == SignatureOption.Ask)
                {
                    failedSignatureAction = OnSignatureVerificationFailed(sourceSequence);
                }

                // Logged before acting, so a thrown, skipped or canceled sequence still leaves a
                // warning in the import log.
                signatureResult = SignatureResult.CreateAndReportToImportLog(sourceSequence, verificationResult, failedSignatureAction);

                // Throw and Ask both end the copy by throwing the SignatureException built for the
                // source URL.
                if (failedSignatureAction == SignatureOption.Throw || failedSignatureAction == SignatureOption.Ask)
                {
                    throw signatureResult.Exception;
                }

                if (failedSignatureAction == SignatureOption.SkipSequence)
                {
                    return null;
                }

                // Cancel also stops every later Copy call through the shared CopyCanceled flag.
                if (failedSignatureAction == SignatureOption.Cancel)
                {
                    CopyCanceled = true;
                    return null;
                }
            }
            else
            {
                // Only a Verified outcome writes a log entry here; VerificationNotRequired writes
                // nothing.
                signatureResult = SignatureResult.CreateAndReportToImportLog(sourceSequence, verificationResult, failedSignatureAction);
            }

            // Passing signatureResult lets CopyItem record the new copy as its TargetItem, which
            // UpdateSignature below relies on.
            var targetSequence =
                (ISequence) CopyItem(sourceSequence, targetParent, child => true, copyProgress, signatureResult);

            // Null when the copy was canceled, or skipped because the sequence already exists.
            if (targetSequence != null)
            {
                if (IsSigned(targetSequence))
                {
                    // signature of the target sequence may have been modified by the copy operation,
                    // therefore recreate it, such to reflect the modification
                    UpdateSignature(signatureResult);
                }
                OnItemCopied(sourceSequence, targetSequence);
            }


            return targetSequence;
        }

        /// <summary>
        /// Copies only the folder itself, then each child through Copy, so sequences, folders and
        /// overwrite prompts are handled per child; an existing folder chosen for Overwrite is
        /// reused, so its children are merged into it.
        /// </summary>
        private IDataItem CopyFolder(IDataItem source, IParentItem targetParent, CopyProgressCallback copyProgress)
        {
            IDataItem targetItem = CopyItem(source, targetParent, child => false, copyProgress, null);
            if (targetItem != null)
            {
                OnItemCopied(source, targetItem);

                var sourceParent = source as IParentItem;
                if (sourceParent != null)
                {
                    CopyChildren(sourceParent, (IParentItem)targetItem, copyProgress);
                }
            }

            return targetItem;
        }

        /// <summary>
        /// Stops after the first child that leaves CopyCanceled set; children that are skipped or
        /// return null do not stop the loop.
        /// </summary>
        private void CopyChildren(IParentItem sourceParent, IParentItem targetParent, CopyProgressCallback copyProgress)
        {
            foreach (IDataItem child in sourceParent.Children)
            {
                Copy(child, targetParent, copyProgress);

                if (CopyCanceled)
                {
                    break;
                }
            }
        }

        private IDataItem CopyOtherItem(IDataItem source, IParentItem targetParent, CopyProgressCallback copyProgress)
        {
            // A copyChild predicate that always returns true lets CopyTo bring along all children
            // in the same call.
            IDataItem targetItem = CopyItem(source, targetParent, child => true, copyProgress, null);
            if (targetItem != null)
            {
                OnItemCopied(source, targetItem);
            }
            return targetItem;
        }

        /// <summary>
        /// Ask is resolved through the ItemExists event; every other option is used as configured.
        /// </summary>
        private OverwriteOption GetOverwriteAction(IDataItem sourceItem, IDataItem targetItem)
        {
            if (OverwriteOption == OverwriteOption.Ask)
            {
                return OnItemExists(sourceItem, targetItem);
            }

            return OverwriteOption;
        }

        /// <summary>
        /// Wraps a CacheTransactionScope only when the item has no transaction context yet;
        /// otherwise Complete and Dispose do nothing and the work joins the outer context.
        /// </summary>
        private class OptionalTransactionScope : IDisposable
        {
            private CacheTransactionScope m_Scope;

            public OptionalTransactionScope(IDataItem dataItem, string comment = "")
            {
                // RequiresNew gives the scope its own transaction instead of joining an ambient
                // one.
                m_Scope =
                    ItemCache.TransactionContext != null && ItemCache.TransactionContext.HasTransactionContext(dataItem)
                        ? null
                        : new CacheTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew);

                if (m_Scope != null)
                {
                    // These settings apply to the ambient transaction once the scope exists:
                    // versioning off, the comment if non-empty, and the replication framework
                    // ignored.
                    var transaction = System.Transactions.Transaction.Current;
                    if (transaction != null)
                    {
                        TransactionHelper.SetVersioningEnabled(transaction, false);
                        if (!String.IsNullOrEmpty(comment))
                        {
                            TransactionHelper.SetTransactionComment(transaction, comment);
                        }
                        TransactionHelper.IgnoreReplicationFramework(transaction);
                    }
                }
            }

            public void Complete()
            {
                if (m_Scope != null)
                {
                    m_Scope.Complete();
                }
            }

            public void Dispose()
            {
                if (m_Scope != null)
                {
                    m_Scope.Dispose();
                    // Clearing the field makes a second Dispose a no-op.
                    m_Scope = null;
                }
            }
        }

        /// <summary>
        /// Copies one item under a copy name chosen for the target parent. When a same-named item
        /// of the same type exists, the overwrite action decides. Cancel sets CopyCanceled and
        /// returns null. Throw raises InvalidOperationException. SkipItem returns null. Overwrite
        /// deletes the existing item first or, for a folder, returns it unchanged.
        /// </summary>
        private IDataItem CopyItem(IDataItem source, IParentItem targetParent, Predicate<IDataItem> copyChild, CopyProgressCallback copyProgress, SignatureResult signatureResult)
        {
            if (!CopyCanceled)
            {
                string name = ((DataItem) source).CreateCopyName(targetParent);
                // If no item with the same name and type exists, Throw is kept only as a
                // placeholder. It never triggers a throw, because Throw is only checked when such
                // an item exists.
                var overwriteAction = OverwriteOption.Throw;
                IDataItem existingItem;
                // Matching uses the name and the source's runtime type, across all parent-child
                // relation types.
                if (targetParent.Children.TryGetValue(name, source.GetType(), ParentChildRelationType.All,
                    out existingItem))
                {
                    overwriteAction = GetOverwriteAction(source, existingItem);
                    if (overwriteAction == OverwriteOption.Cancel)
                    {
                        CopyCanceled = true;
                    }
                    else if (overwriteAction == OverwriteOption.Throw)
                    {
                        throw new InvalidOperationException();
                    }
                }

                // Throw can reach here only when no existing item was found.
                if (!CopyCanceled && overwriteAction != OverwriteOption.SkipItem)
                {
                    // If target neighbor already exists and it is a folder then no copy required.
                    if (existingItem is ISubFolder && (overwriteAction == OverwriteOption.Overwrite))
                    {
                        return existingItem;
                    }
                    // Checked only after an existing item was resolved, so with a locked parent,
                    // Skip, Cancel and folder reuse still work without throwing.
                    if (targetParent.Locked) throw new InvalidOperationException();

                    IDataItem targetItem;
                    // Deleting the old item and making the copy share one new scope, which is
                    // completed only after both, plus the import log attachment, have succeeded.
                    using (var scope = CreateCopyTransactionScope())
                    {
                        if (overwriteAction == OverwriteOption.Overwrite)
                        {
                            DeleteItem(existingItem);
                        }
                        targetItem = source.CopyTo(targetParent, name, copyChild, CopyOptions.UsePrintMacro,
                            copyProgress);
                        // Set even when the copy is not signable, in which case TargetItem becomes
                        // null.
                        if (signatureResult != null)
                        {
                            signatureResult.TargetItem = targetItem as ISignableItem;
                        }

                        // Links the source's import log to the new sequence only when an import
                        // log target is configured.
                        if (targetItem is ISequence && ImportLog.Target != null)
                        {
                            ImportLog.Target.AttachSequenceImportLog(source.Id, (ISequence)targetItem);
                        }

                        scope.Complete();
                    }

                    return targetItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks the delete privilege before the lock, so a missing privilege raises
        /// MissingPrivilegeException even for a locked item.
        /// </summary>
        private static void DeleteItem(IDataItem item)
        {
            var privilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Delete);

            if (!AccessCheck.HasPrivilege(item, privilegeId))
            {
                throw new MissingPrivilegeException(privilegeId);
            }
            if (item.Locked)
            {
                throw new InvalidOperationException();
            }

            item.Delete();
        }

        /// <summary>
        /// Always opens a new scope, unlike OptionalTransactionScope, and sets CopyComment on the
        /// current transaction when one is given.
        /// </summary>
        private CacheTransactionScope CreateCopyTransactionScope()
        {
            var scope = new CacheTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew);
            if (!String.IsNullOrEmpty(CopyComment))
            {
                TransactionHelper.SetTransactionComment(System.Transactions.Transaction.Current,
                    CopyComment);
            }

            return scope;
        }

        /// <summary>
        /// Bundles a source item's verification outcome, the chosen failure action and the target
        /// copy, which is filled in later; Exception is set only for VerificationFailed and is null
        /// otherwise.
        /// </summary>
        private class SignatureResult
        {
            /// <summary>
            /// Logs as part of creation, so the entry exists even when the caller then throws or
            /// skips.
            /// </summary>
            public static SignatureResult CreateAndReportToImportLog(IDataItem sourceItem,
                Chromeleon6SignatureVerificationResult verificationResult, SignatureOption signatureOption)
            {
                var result = new SignatureResult(sourceItem, verificationResult, signatureOption);
                result.ReportToImportLog();
                return result;
            }

            private readonly Chromeleon6SignatureVerificationResult m_VerificationResult;
            private readonly SignatureOption m_FailedSignatureAction;
            private readonly IDataItem m_SourceItem;
            private readonly Exception m_Exception;

            public SignatureResult(IDataItem sourceItem, Chromeleon6SignatureVerificationResult verificationResult, SignatureOption failedSignatureAction)
            {
                if (sourceItem == null)
                {
                    throw new ArgumentNullException("sourceItem");
                }

                m_VerificationResult = verificationResult;
                m_FailedSignatureAction = failedSignatureAction;
                m_SourceItem = sourceItem;

                if (verificationResult == Chromeleon6SignatureVerificationResult.VerificationFailed)
                {
                    m_Exception = CreateFailedSignatureException(sourceItem.Url);
                }
            }
            public Chromeleon6SignatureVerificationResult VerificationResult
            {
                get { return m_VerificationResult; }
            }

            public SignatureOption FailedSignatureAction
            {
                get { return m_FailedSignatureAction; }
            }

            public IDataItem SourceItem
            {
                get { return m_SourceItem; }
            }

            public ISignableItem TargetItem { get; set; }

            public Exception Exception
            {
                get { return m_Exception; }
            }

            /// <summary>
            /// VerificationNotRequired writes no entry.
            /// </summary>
            public void ReportToImportLog()
            {
                if (VerificationResult == Chromeleon6SignatureVerificationResult.Verified)
                {
                    ReportVerifiedSignature();
                }
                else if (VerificationResult == Chromeleon6SignatureVerificationResult.VerificationFailed)
                {
                    ReportFailedSignatureVerification();
                }
            }
            
            private void ReportVerifiedSignature()
            {
                ImportLog.Write(new LogEntry(ImportIssue.Unknown, Severity.Info)
                {
                    Item = SourceItem,
                    Message = Properties.Resources.CM6_SIGNATURE_UPDATED_COMMENT,
                });
            }

            private void ReportFailedSignatureVerification()
            {
                // Every failure is logged as a warning. Throw, Ask, Cancel and InvalidateSignature
                // include the exception, and an unknown option raises ArgumentOutOfRangeException
                // before the caller can act on it.
                switch (FailedSignatureAction)
                {
                    case SignatureOption.SkipSequence:
                        ImportLog.Write(new LogEntry(ImportIssue.SignatureVerificationFailed, Severity.Warn)
                        {
                            Item = SourceItem,
                            Message = Properties.Resources.CM6_ERR_InvalidSignature_SequenceSkipped,
                        });
                        return;
                    case SignatureOption.InvalidateSignature:
                        ImportLog.Write(new LogEntry(ImportIssue.SignatureVerificationFailed, Severity.Warn)
                        {
                            Item = SourceItem,
                            Message = Exception.Message,
                            Exception = Exception,
                        });
                        return;
                    case SignatureOption.RemoveSignature:
                        ImportLog.Write(new LogEntry(ImportIssue.SignatureVerificationFailed, Severity.Warn)
                        {
                            Item = SourceItem,
                            Message = Properties.Resources.CM6_SIGNATURE_REMOVED_COMMENT,
                        });
                        return;
                    case SignatureOption.Throw:
                    case SignatureOption.Ask:
                    case SignatureOption.Cancel:
                        ImportLog.Write(new LogEntry(ImportIssue.SignatureVerificationFailed, Severity.Warn)
                        {
                            Item = SourceItem,
                            Message = Exception.Message,
                            Exception = Exception,
                        });
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

            }
        }

        /// <summary>
        /// Builds the exception without throwing it, so callers can either throw it at once or
        /// store it in a SignatureResult.
        /// </summary>
        [JetBrains.Annotations.Pure]
        private static SignatureException CreateFailedSignatureException(object itemLocation)
        {
            string exceptionMessage =
                String.Format(Properties.Resources.ERROR_CM6_SIGNATURE_VERIFICATION_FAILED, itemLocation);
            return new SignatureException(exceptionMessage);
        }
    }
}
