/*
 * Runs electronic signature workflows (submit, review, approve, verify and remove) on a sequence
 * and its electronic report, and reports progress and errors through a SignatureProgressNotifier
 * whose log the caller reads afterwards through Log. Submit and both public Verify methods create
 * a notifier up front, while Review, Approve and RemoveSignature create one only when they fail.
 * Sequence-level signing and verification report each item through the OnVerify callback, which
 * uses m_Submit to choose its wording and m_ReportedErrors to log each exception once. Before
 * signing, Submit copies externally linked report templates and layouts into the sequence and
 * records their former locations, and RemoveSignature uses those records to restore the links.
 * When a write step fails, the error is logged and the sequence transaction is rolled back instead
 * of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// Log entry that also keeps the data item its message refers to, exposed read-only through
    /// DataItem.
    /// </summary>
    internal class DataItemLogEntry : LogItem
    {
        private IDataItem m_DataItem;

        public DataItemLogEntry(LogItemType logItemType, IDataItem dataItem, string message) :
            base(logItemType, message)
        {
            this.m_DataItem = dataItem;
        }

        public IDataItem DataItem
        {
            get { return this.m_DataItem; }
        }
    }

    #region SignUserInfo
    /// <summary>
    /// Pairs the signer's token with the comment, and both are set only in the constructor because
    /// the setters are private.
    /// </summary>
    internal class SignUserInfo
    {
        public SignatureUserToken UserToken
        {
            get;
            private set;
        }
        public string Comment
        {
            get;
            private set;
        }

        public SignUserInfo(SignatureUserToken userToken, string comment)
        {
            this.UserToken = userToken;
            this.Comment = comment;
        }
    }
    #endregion
    /// <summary>
    /// The fields hold state for the current operation and are overwritten by each Submit or Verify
    /// call, so an instance carries the log of its most recent notifier only.
    /// </summary>
    internal class ElectronicSignatureHelper
    {
        #region members
        /// <summary>
        /// Exceptions already written to the log, so an exception that the OnVerify callback
        /// reports and that also comes back in the returned error list is logged once; private
        /// Verify clears it before and after each run.
        /// </summary>
        private readonly HashSet<Exception> m_ReportedErrors = new HashSet<Exception>();
        private SignatureProgressNotifier m_ProgressNotifier;
        private ElectronicSignatureProgressCallback m_ProgressCallBack;
        /// <summary>
        /// True during Submit and false during sequence Verify; OnVerify uses it to choose between
        /// the submitted and verified messages and the two cancel texts.
        /// </summary>
        private bool m_Submit;
        #endregion

        #region constructor
        public ElectronicSignatureHelper()
        {
            // The callback is bound once, so every signing and verification call receives the same
            // delegate.
            m_ProgressCallBack = OnVerify;
        }
        #endregion

        #region methods

        public void Submit(ISequence seq, IElectronicReport eReport, SignUserInfo userInfo, IProgressDialog progressDialog)
        {
            m_Submit = true;
            m_ProgressNotifier = new SignatureProgressNotifier(progressDialog, SignatureProgressNotifier.ProgressType.Submit);
            progressDialog.Title = Resources.SignatureSubmit;
            // The maximum is the sequence plus the tree under it; for example, a sequence with two
            // parent children that each hold three leaf items gives 1 + (1 + 3) + (1 + 3) = 9.
            int progressMaxValue = 0;
            ComputeProgressMaxValue(ref progressMaxValue, seq);
            var frameTx = DataTransactionContext.GetTxContext(seq);
            // This check is outside the try, so a missing transaction context reaches the caller
            // as an exception rather than being logged.
            if (frameTx == null)
            {
                throw new Exception("No transaction context");
            }

            try
            {
                m_ProgressNotifier.UpdateProgressValue(0, progressMaxValue);
                progressDialog.Line1 = string.Format(Resources.SubmitSequence, seq.Name);
                ChromatogramCacheManager.WriteUpdatedChromatogramsToCache(seq);

                // Linked templates and layouts must become local copies before the sequence is
                // signed, so the signed content includes them; the former URLs stored here let
                // RemoveSignature restore the links.
                ReplaceLinksByCopies(seq);
                // The callback advances progress per item and throws ProgressCancelException if
                // the user cancelled, which lands in the catch below and rolls everything back.
                seq.ElectronicSignature.Submit(userInfo.UserToken, userInfo.Comment, m_ProgressCallBack);
                progressDialog.Line1 = string.Format(Resources.SubmitElectronicReport, eReport.Name);
                eReport.ElectronicSignature.Submit(userInfo.UserToken, userInfo.Comment);
                // A single save writes every item modified above, including the link copies, with
                // the signer's comment.
                frameTx.SaveItems(frameTx.AllModifiedDataItems, userInfo.Comment, true, null);
                m_ProgressNotifier.NotifyMessage(LogItemType.Info, Resources.SubmittingSuccess);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller learns of the failure only through
                // the log.
                m_ProgressNotifier.NotifyError(string.Format(Resources.ERR_Submit, ex.Message));

                if (seq.Transaction != null)
                {
                    // An extra message is logged when the report was created or modified in this
                    // transaction, because the rollback below discards those changes.
                    if (frameTx.AllModifiedDataItems.Contains(eReport))
                    {
                        DataItemOperationType opType = frameTx.GetOperationType(eReport);
                        if (opType == DataItemOperationType.Created || opType == DataItemOperationType.Modified)
                        {
                            m_ProgressNotifier.NotifyError(Resources.ERR_Submit_ElectronicReportWasDiscarded);
                        }
                    }

                    seq.Transaction.Rollback(ex);
                }
            }
        }

        /// <summary>
        /// The report is optional, and a null report means only the sequence is reviewed; the save
        /// call is the same as in Submit except that it passes false.
        /// </summary>
        public void Review(ISequence seq, IElectronicReport eReport, SignUserInfo userInfo)
        {
            var frameTx = DataTransactionContext.GetTxContext(seq);
            if (frameTx == null)
            {
                throw new Exception("No transaction context");
            }

            try
            {
                seq.ElectronicSignature.Review(userInfo.UserToken, userInfo.Comment);
                if (eReport != null)
                {
                    eReport.ElectronicSignature.Review(userInfo.UserToken, userInfo.Comment);
                }
                frameTx.SaveItems(frameTx.AllModifiedDataItems, userInfo.Comment, false, null);
            }
            catch (Exception ex)
            {
                // A notifier with no dialog is created only here, so after a successful Review,
                // Log still returns the log of an earlier operation or null.
                m_ProgressNotifier = new SignatureProgressNotifier(null, SignatureProgressNotifier.ProgressType.Review);
                m_ProgressNotifier.NotifyError(string.Format(Resources.ERR_Review, ex.Message));

                if (seq.Transaction != null)
                {
                    seq.Transaction.Rollback(ex);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as Review, with Approve in place of Review for the sequence and
        /// for the report when one is given.
        /// </summary>
        public void Approve(ISequence seq, IElectronicReport eReport, SignUserInfo userInfo)
        {
            var frameTx = DataTransactionContext.GetTxContext(seq);
            if (frameTx == null)
            {
                throw new Exception("No transaction context");
            }

            try
            {
                seq.ElectronicSignature.Approve(userInfo.UserToken, userInfo.Comment);
                if (eReport != null)
                {
                    eReport.ElectronicSignature.Approve(userInfo.UserToken, userInfo.Comment);
                }
                frameTx.SaveItems(frameTx.AllModifiedDataItems, userInfo.Comment, false, null);
            }
            catch (Exception ex)
            {
                // As in Review, the notifier exists only on failure, so a successful approval
                // leaves Log unchanged.
                m_ProgressNotifier = new SignatureProgressNotifier(null, SignatureProgressNotifier.ProgressType.Approve);
                m_ProgressNotifier.NotifyError(string.Format(Resources.ERR_Approve, ex.Message));

                if (seq.Transaction != null)
                {
                    seq.Transaction.Rollback(ex);
                }
            }
        }

        public void Verify(ISequence seq, IProgressDialog progressDialog)
        {
            // Reset so the shared callback reports items as verified and not submitted.
            m_Submit = false;
            m_ProgressNotifier = new SignatureProgressNotifier(progressDialog, SignatureProgressNotifier.ProgressType.Verify);
            progressDialog.Title = Resources.SignatureVerify;
            int progressMaxValue = 0;
            ComputeProgressMaxValue(ref progressMaxValue, seq);

            try
            {
                m_ProgressNotifier.UpdateProgressValue(0, progressMaxValue);
                progressDialog.Line1 = string.Format(Resources.VerifySequence, seq.Name);

                // Verification only reads signatures, so, unlike the write operations, this method
                // neither saves nor rolls back, and it logs any exception, including a cancel.
                if (Verify(seq))
                {
                    m_ProgressNotifier.NotifyMessage(LogItemType.Info, Resources.VerifySequenceSuccess);
                }
                else
                {
                    ElectronicSignatureLog log = m_ProgressNotifier.SignatureLog;
                    // The error count shown comes from every Error entry in the log, including
                    // those the callback logged for individual items.
                    m_ProgressNotifier.NotifyError(string.Format(Resources.VerifySequenceFailure, log.GetNumberOfErrors()));
                }
            }
            catch (Exception ex)
            {
                m_ProgressNotifier.NotifyError(ex.Message);
            }
        }

        /// <summary>
        /// The maximum of 0 gives the progress bar no range, and because there is no try block,
        /// exceptions from verification reach the caller.
        /// </summary>
        public void Verify(IElectronicReport eReport, IProgressDialog progressDialog)
        {
            m_ProgressNotifier = new SignatureProgressNotifier(progressDialog, SignatureProgressNotifier.ProgressType.Verify);
            const int progressMaxValue = 0;
            m_ProgressNotifier.UpdateProgressValue(0, progressMaxValue);
            progressDialog.Line1 = string.Format(Resources.VerifyElectronicReport, eReport.Name);

            if (Verify(eReport))
            {
                m_ProgressNotifier.NotifyMessage(LogItemType.Info, Resources.VerifyElectronicReportSuccess);
            }
            else
            {
                ElectronicSignatureLog log = m_ProgressNotifier.SignatureLog;
                m_ProgressNotifier.NotifyError(string.Format(Resources.VerifyElectronicReportFailure, log.GetNumberOfErrors()));
            }
        }

        /// <summary>
        /// A null userInfo is accepted: the removal then runs with a null token and the automatic
        /// comment from the resources.
        /// </summary>
        public void RemoveSignature(ISequence seq, IElectronicReport eReport, SignUserInfo userInfo)
        {
            var frameTx = DataTransactionContext.GetTxContext(seq);
            if (frameTx == null)
            {
                throw new Exception("No transaction context");
            }

            try
            {
                SignatureUserToken userToken = userInfo == null ? null : userInfo.UserToken;
                string comment = userInfo == null ? Resources.RemoveSignatureAutoComment : userInfo.Comment;                
                seq.ElectronicSignature.Remove(userToken, comment, false);
                if (eReport != null)
                {
                    eReport.ElectronicSignature.Remove(userToken, comment, false);
                }
                // The first save commits the removed signatures before links are touched, so
                // restoring links is audited separately.
                frameTx.SaveItems(frameTx.AllModifiedDataItems, comment, false, null);

                // The comment is passed by ref and replaced with the link message, which becomes
                // the audit comment of the second save; that save runs only if a stored former
                // link was found.
                if (TryToReestablishLinks(seq, ref comment))
                {
                    frameTx.SaveItems(frameTx.AllModifiedDataItems, comment, true, null);
                }
            }
            catch (Exception ex)
            {
                // As in Review, a notifier is created only on failure, and everything changed in
                // this call is rolled back.
                m_ProgressNotifier = new SignatureProgressNotifier(null, SignatureProgressNotifier.ProgressType.RemoveSignature);
                m_ProgressNotifier.NotifyError(string.Format(Resources.ERR_RemoveSignature, ex.Message));

                if (seq.Transaction != null)
                {
                    seq.Transaction.Rollback(ex);
                }
            }
        }
        #endregion
        #region private methods

        /// <summary>
        /// Returns true only when the returned error collection is empty; Chromeleon6 data sources
        /// are checked by the utility class, and all other sources by the item's own signature
        /// object.
        /// </summary>
        private bool Verify(ISignableItem dataItem)
        {
            m_ReportedErrors.Clear();

            ICollection<Exception> errors;
            if (dataItem.DataSource.Type == DataSourceType.Chromeleon6)
            {
                errors = Chromeleon6DataSourceUtilities.VerifySignature(dataItem, m_ProgressCallBack);
            }
            else
            {
                IElectronicSignature eSigTarget = dataItem.ElectronicSignature;
                errors = eSigTarget.Verify(m_ProgressCallBack);
            }
            // HashSet.Add returns false for an exception that the callback has already reported
            // during this run, so it is not logged a second time.
            foreach (Exception ex in errors)
            {
                if (m_ReportedErrors.Add(ex))
                {
                    m_ProgressNotifier.NotifyError(ex.Message);
                }
            }
            m_ReportedErrors.Clear();

            return errors.Count == 0;
        }

        /// <summary>
        /// Injection reports are not counted toward progress, and the success path in OnVerify
        /// neither logs them nor advances progress for them.
        /// </summary>
        private static bool IgnoreDataItem(IDataItem dataItem)
        {
            return (dataItem is IElectronicInjectionReport);
        }

        /// <summary>
        /// Recursive count: each parent visited, including the root, adds 1, and each leaf that is
        /// not ignored adds 1; ignored items are skipped together with their subtrees, and a null
        /// parent adds nothing.
        /// </summary>
        private static void ComputeProgressMaxValue(ref int progressMaxValue, IParentItem parent)
        {
            if (parent != null)
            {
                ++progressMaxValue;
                IParentItem parentItem;
                foreach (IDataItem childDataItem in parent.Children)
                {
                    if (IgnoreDataItem(childDataItem) == false)
                    {
                        parentItem = childDataItem as IParentItem;
                        if (parentItem == null)
                        {
                            ++progressMaxValue;
                        }
                        else
                        {
                            ComputeProgressMaxValue(ref progressMaxValue, parentItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the report definition and then the data presentation layout in the same way: a
        /// preferred item whose parent is not this sequence is copied into the sequence and the
        /// preferred name is pointed at the copy, while a preferred name with no resolved item is
        /// cleared when it parses as an absolute URI.
        /// </summary>
        private void ReplaceLinksByCopies(ISequence seq)
        {
            IReportDefinition preferredReportDefinition = seq.PreferredReportDefinition;
            if (preferredReportDefinition != null)
            {
                if (!ReferenceEquals(preferredReportDefinition.Parent, seq))
                {
                    string name = preferredReportDefinition.Name;
                    // The name is changed only when the sequence already holds a report definition
                    // with that name, so the copy cannot collide with it.
                    if (seq.ReportDefinitions.ContainsKey(name))
                    {
                        name = ContainedObjectsHelper.CreateDuplicateName(preferredReportDefinition, seq);
                    }

                    IDataItem newReportDefinition = preferredReportDefinition.CopyTo(seq, name);

                    // The lock is released only for the report definition, not for the layout
                    // below.
                    preferredReportDefinition.TryReleaseLock();
                    Sequence sequenceBase = seq as Sequence;
                    if (sequenceBase != null)
                    {
                        // The former location is recorded only when the sequence is the concrete
                        // Sequence type, and without it RemoveSignature has nothing to restore.
                        sequenceBase.Data.ExtensibleSequenceData.FormerExternalDefaultReportTemplate = preferredReportDefinition.Url.AbsoluteUri;
                    }
                    seq.PreferredReportDefinitionName = newReportDefinition.Name;
                    m_ProgressNotifier.NotifyMessage(LogItemType.Info, Resources.CopiedLinkedReportTemplate);
                }
            }
            else if (string.IsNullOrEmpty(seq.PreferredReportDefinitionName) == false)
            {
                Uri uri = UriHelper.ConvertToUri(seq.PreferredReportDefinitionName, UriKind.Absolute);
                if (uri != null)
                {
                    // link to file - which does not exist - reset file name property
                    seq.PreferredReportDefinitionName = String.Empty;
                }
            }
            IDataPresentationLayout dataPresentationLayout = seq.PreferredDataPresentationLayout;
            if (dataPresentationLayout != null)
            {
                if (!ReferenceEquals(dataPresentationLayout.Parent, seq))
                {
                    string name = dataPresentationLayout.Name;
                    // The same duplicate-name rule as for the report definition applies here,
                    // checked against the sequence's own layouts.
                    if (seq.DataPresentationLayouts.ContainsKey(name))
                    {
                        name = ContainedObjectsHelper.CreateDuplicateName(dataPresentationLayout, seq);
                    }

                    IDataItem newReportDefinitionLayout = dataPresentationLayout.CopyTo(seq, name);
                    Sequence sequenceBase = seq as Sequence;
                    if (sequenceBase != null)
                    {
                        sequenceBase.Data.ExtensibleSequenceData.FormerExternalDefaultDataPresentationLayout = dataPresentationLayout.Url.AbsoluteUri;
                    }
                    seq.PreferredDataPresentationLayoutName = newReportDefinitionLayout.Name;
                    m_ProgressNotifier.NotifyMessage(LogItemType.Info, Resources.CopiedLinkedDataPresentationLayout);
                }
            }
            else if (string.IsNullOrEmpty(seq.PreferredDataPresentationLayoutName) == false)
            {
                Uri uri = UriHelper.ConvertToUri(seq.PreferredDataPresentationLayoutName, UriKind.Absolute);
                if (uri != null)
                {
                    // link to file - which does not exist - reset file name property
                    seq.PreferredDataPresentationLayoutName = string.Empty;
                }
            }
        }

        /// <summary>
        /// For each stored former URI, the local copy is deleted and the name points back to the
        /// URI only when the URI parses, the sequence still has a preferred item and ItemCache
        /// finds the item; otherwise the copy stays in place.
        /// </summary>
        private bool TryToReestablishLinks(ISequence seq, ref string auditTrailComment)
        {
            // Starts empty, so when a stored value exists but the URI does not parse or no
            // preferred item is present, the second save still runs with an empty comment.
            auditTrailComment = string.Empty;
            bool modified = false;
            Sequence sequenceBase = seq as Sequence;
            if (sequenceBase != null)
            {
                if (!String.IsNullOrEmpty(sequenceBase.Data.ExtensibleSequenceData.FormerExternalDefaultReportTemplate))
                {
                    Uri uri = UriHelper.ConvertToUri(sequenceBase.Data.ExtensibleSequenceData.FormerExternalDefaultReportTemplate, UriKind.Absolute);
                    if (uri != null && seq.PreferredReportDefinition != null)
                    {
                        IDataItem linkedObject;
                        if (ItemCache.TryGetItem(uri, out linkedObject))
                        {
                            seq.PreferredReportDefinition.Delete();
                            seq.PreferredReportDefinitionName = uri.AbsoluteUri;
                            auditTrailComment = Resources.ReestablishedLinks;
                        }
                        else
                        {
                            auditTrailComment = Resources.RemovedNonexistentLinks;
                        }
                    }
                    // The stored URI is cleared whether or not the link was restored, and
                    // ForceChanged marks the sequence so the caller's second save includes it.
                    sequenceBase.Data.ExtensibleSequenceData.FormerExternalDefaultReportTemplate = string.Empty;

                    seq.ForceChanged();
                    modified = true;
                }

                if (!String.IsNullOrEmpty(sequenceBase.Data.ExtensibleSequenceData.FormerExternalDefaultDataPresentationLayout))
                {
                    Uri uri = UriHelper.ConvertToUri(sequenceBase.Data.ExtensibleSequenceData.FormerExternalDefaultDataPresentationLayout, UriKind.Absolute);
                    if (uri != null && seq.PreferredDataPresentationLayout != null)
                    {
                        IDataItem linkedObject;
                        if (ItemCache.TryGetItem(uri, out linkedObject))
                        {
                            seq.PreferredDataPresentationLayout.Delete();
                            seq.PreferredDataPresentationLayoutName = uri.AbsoluteUri;
                            // When both links were stored, the layout's message overwrites the one
                            // from the template step.
                            auditTrailComment = Resources.ReestablishedLinks;
                        }
                        else
                        {
                            auditTrailComment = Resources.RemovedNonexistentLinks;
                        }
                    }
                    sequenceBase.Data.ExtensibleSequenceData.FormerExternalDefaultDataPresentationLayout = string.Empty;

                    seq.ForceChanged();
                    modified = true;
                }
            }

            return modified;
        }

        /// <summary>
        /// Called for each item during signing or verification, and returns false only when an
        /// exception was passed in; a user cancel is checked first and ends the whole operation by
        /// throwing.
        /// </summary>
        private bool OnVerify(IDataItem dataItem, Exception ex)
        {
            if (m_ProgressNotifier.HasUserCancelled)
            {
                if (m_Submit)
                {
                    throw new ProgressCancelException(Resources.UserCancelledSubmitting);
                }
                throw new ProgressCancelException(Resources.UserCancelledVerification);
            }
            bool verificationSucceessfull;
            if (ex != null)
            {
                if (m_ProgressNotifier != null)
                {
                    if (m_ReportedErrors.Add(ex))
                    {
                        m_ProgressNotifier.NotifyError((string.Format(Resources.DataItemVerificationFailed, ComposeDataItemName(dataItem), ex.Message)), dataItem);
                    }
                    // The error path advances progress even for ignored items, while the success
                    // path below skips them.
                    m_ProgressNotifier.UpdateProgressValue(m_ProgressNotifier.CurrentProgressValue + 1, m_ProgressNotifier.MaxProgressValue);
                }
                verificationSucceessfull = false;
            }
            else
            {
                if (!IgnoreDataItem(dataItem))
                {
                    if (m_ProgressNotifier != null)
                    {
                        if (m_Submit)
                        {
                            m_ProgressNotifier.NotifyMessage(LogItemType.Info, dataItem, string.Format(Resources.DataItemSubmitted, ComposeDataItemName(dataItem)));
                        }
                        else
                        {
                            m_ProgressNotifier.NotifyMessage(LogItemType.Info, dataItem, string.Format(Resources.DataItemVerified, ComposeDataItemName(dataItem)));
                        }
                        m_ProgressNotifier.UpdateProgressValue(m_ProgressNotifier.CurrentProgressValue + 1, m_ProgressNotifier.MaxProgressValue);
                    }
                }
                verificationSucceessfull = true;
            }
            return verificationSucceessfull;
        }

        /// <summary>
        /// Walks up from the item toward the sequence and keeps the nearest injection; for example,
        /// an injection "Std" at index 2 of a list under parent "Run" gives "Std (Run #3)", and a
        /// child item "Peak" below it gives "Std (Run #3), Peak".
        /// </summary>
        private static string ComposeDataItemName(IDataItem item)
        {
            IInjection injectionItem = null;
            for (IDataItem dataItem = item; dataItem != null && !(dataItem is ISequence); dataItem = dataItem.Parent)
            {
                var theInjection = dataItem as IInjection;
                if (theInjection != null && injectionItem == null)
                {
                    injectionItem = theInjection;
                }
            }
            if (injectionItem != null)
            {
                IParentItem parent = injectionItem.Parent;
                IItemList containingList = injectionItem.ContainingList;
                if (parent != null && containingList != null)
                {
                    // IndexOf is zero-based, so 1 is added to show a one-based position.
                    string itemName = string.Format("{0} ({1} #{2})", injectionItem.Name, parent.Name, containingList.IndexOf(injectionItem) + 1);
                    if (Object.ReferenceEquals(item, injectionItem))
                    {
                        return itemName;
                    }
                    return string.Format("{0}, {1}", itemName, item.Name);
                }
            }
            // Items with no injection ancestor, or whose injection lacks a parent or containing
            // list, use their own name.
            return item.Name;
        }

        /// <summary>
        /// Returns null until some operation has created a notifier; after that it returns the log
        /// of the most recent one.
        /// </summary>
        public ElectronicSignatureLog Log
        {
            get
            {
                if (m_ProgressNotifier == null)
                {
                    return null;
                }
                return m_ProgressNotifier.SignatureLog;
            }
        }
        #endregion

    }
}
