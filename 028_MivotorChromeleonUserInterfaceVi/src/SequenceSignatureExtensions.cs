using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Chromeleon.UserManager.UserInterface.ElectronicSignature.SignatureCommitDialog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.LogControl;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// Extensions of <see cref="Mivotor.Chromeleon.Data.ISequence"/>, which shall be used to support electronic signature.
    /// </summary>
    [ExtensionMethodsExplicitlyAllowedForGlobalService]
    public static class SequenceSignatureExtensions
    {
        /// <summary>
        /// Change the signature state of the data sequence and the associated electronic report.
        /// </summary>
        /// <param name="seq">The data sequence.</param>
        /// <param name="eReport">The associated electronic report.</param>
        /// <param name="newState">The new state to change to.</param>
        /// <param name="progressDialogOwner">The form which shall be set as the owner of the progress form.</param>
        /// <returns>More results and error details.</returns>
        public static ChangeSignatureStateResult ChangeSignatureState(this Mivotor.Chromeleon.Data.ISequence seq, Mivotor.Chromeleon.Data.IElectronicReport eReport, Mivotor.Chromeleon.Data.SignatureStates newState, IWin32Window progressDialogOwner)
        {
            return ChangeSignatureState(seq, eReport, newState, true, progressDialogOwner);
        }


        public static ChangeSignatureStateResult ChangeSignatureState(this Mivotor.Chromeleon.Data.ISequence seq, Mivotor.Chromeleon.Data.IElectronicReport eReport, Mivotor.Chromeleon.Data.SignatureStates newState, bool handleRecursiveLockException, IWin32Window progressDialogOwner)
        {
            if (eReport == null)
                throw new ArgumentNullException("eReport");

            // The transaction context is only needed here to make sure it exists. Without one,
            // nothing is tried and UnknownError is returned.
            FrameTransactionContext txContext = (FrameTransactionContext)Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.DataTransactionContext.GetTxContext(seq);
            if (txContext == null)
                return ChangeSignatureStateResult.UnknownError;

            var returnResult = CanChangeSignatureState(seq, eReport, newState);
            if (returnResult != ChangeSignatureStateResult.Success)
                return returnResult;

            try
            {
                // This checks the privilege of the logged-on user against the sequence. The user
                // who signs in the dialog is checked separately in GetSignUserInfo.
                CheckSignPrivilege(seq, newState);

                try
                {
                    // The lock is held across the dialog, the signing and the external program, so
                    // that no other change can reach the sequence while its state changes.
                    seq.LockRecursive();
                    if (newState == Mivotor.Chromeleon.Data.SignatureStates.None)
                        returnResult = RemoveSignature(seq, eReport, progressDialogOwner); 
                    else if (newState == Mivotor.Chromeleon.Data.SignatureStates.Submitted)
                        returnResult = Submit(seq, eReport, progressDialogOwner); 
                    else if (newState == Mivotor.Chromeleon.Data.SignatureStates.Reviewed)
                        returnResult = Review(seq, eReport, progressDialogOwner); 
                    else if (newState == Mivotor.Chromeleon.Data.SignatureStates.Approved)
                        returnResult = Approve(seq, eReport, progressDialogOwner);
                    // The external program runs only after a change that succeeded, and it runs
                    // before the lock is released.
                    if (returnResult == ChangeSignatureStateResult.Success)
                        ElectronicSignaturePrograms.ExecuteExternalProgram(newState, seq);
                    // The lock is released here on the normal path. On an exception the lock is
                    // released in the catch blocks, except for a RecursiveLockException, where the
                    // lock was never acquired.
                    seq.TryReleaseRecursiveLock();
                }
                catch (RecursiveLockException ex)
                {
                    // When handleRecursiveLockException is false, the lock failure goes back to
                    // the caller so it can deal with it. Here "throw ex" resets the stack trace of
                    // the exception.
                    if (handleRecursiveLockException)
                        ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Message);
                    else
                        throw ex;
                }
                catch (ChangeSignatureStateFailedException ex)
                {
                    // A failed change, such as a missing privilege in the dialog or a broken
                    // separation of duties rule, is shown as a plain message, and the change is
                    // reported as failed.
                    returnResult = ChangeSignatureStateResult.UnknownError;
                    seq.TryReleaseRecursiveLock();
                    ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Message);
                }
                catch (Exception ex)
                {
                    seq.TryReleaseRecursiveLock();
                    ChromeleonExceptionHandler.ReportError(ex);
                    returnResult = ChangeSignatureStateResult.UnknownError;
                }
            }
            catch (Mivotor.Chromeleon.Common.UserManagement.Core.MissingPrivilegeException ex)
            {
                // Raised by CheckSignPrivilege before any lock is taken, so there is nothing to
                // release here.
                MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
                returnResult = ChangeSignatureStateResult.UnknownError;
            }
            catch (RecursiveLockException ex)
            {
                if (handleRecursiveLockException)
                    ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Message);
                else
                    throw ex;
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.SuppressAndContinue);
            }

            // After some handled exceptions, such as a lock failure, this still holds the last
            // assigned result. That is usually the Success from CanChangeSignatureState, so callers
            // must not read it as proof that the change happened.
            return returnResult;
        }

        /// <summary>
        /// Check if it it possible to change the signature state of the data sequence and the associated electronic report.
        /// </summary>
        /// <param name="seq">The data sequence.</param>
        /// <param name="eReport">The associated electronic report.</param>
        /// <param name="newState">The new state to change to.</param>
        /// <returns>Error details, whether it will be successful to change the signature state. <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.ChangeSignatureStateResult"/>.Success will be 
        /// returned if it is successful.</returns>
        public static ChangeSignatureStateResult CanChangeSignatureState(this Mivotor.Chromeleon.Data.ISequence seq, Mivotor.Chromeleon.Data.IElectronicReport eReport, Mivotor.Chromeleon.Data.SignatureStates newState)
        {
            FrameTransactionContext txContext = (FrameTransactionContext)Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.DataTransactionContext.GetTxContext(seq);
            if (txContext == null)
                return ChangeSignatureStateResult.UnknownError;

            // Check for the ComplianceTools License
            if (!seq.HasComplianceToolsLicense())
                return ChangeSignatureStateResult.NoComplianceToolsLicense;

            // Removing a signature skips the running, pending-change, lock, legacy source,
            // out-of-date report, designation and link checks; it only needs the licence and user
            // mode.
            if (newState != Mivotor.Chromeleon.Data.SignatureStates.None)
            {
                // Check, wheter the sequence is running
                if (seq.IsRunning())
                    return ChangeSignatureStateResult.SequenceIsRunning;

                // Check for incompatible changes
                if (seq.HasIncompatibleChanges())
                    return ChangeSignatureStateResult.SequenceHasPendingChanges;

                // Any pending change other than a modified sequence or an electronic report or
                // injection report blocks signing, even when HasIncompatibleChanges found none.
                if (!seq.CanSignWithOtherChanges())
                    return ChangeSignatureStateResult.SequenceHasPendingChanges;

                if (seq.Locked)
                    return ChangeSignatureStateResult.SequenceIsReadOnly;

                // Sequences held in a local chromatography directory are treated as legacy data
                // and cannot be signed.
                if (seq.DataSource != null && seq.DataSource.Type == DataSourceType.Chromeleon6Legacy)
                    return ChangeSignatureStateResult.Chromeleon6LegacySequence;

                if (eReport != null && eReport.IsOutOfDate())
                    return ChangeSignatureStateResult.ElectronicReportIsOutOfDate;

                // A sequence without designated signature steps cannot be signed at all, so every
                // forward transition is refused before the state table below is checked.
                if (seq.DesignatedSignatureStates == SignatureStatus.Unsigned || seq.DesignatedSignatureStates == SignatureStatus.Undefined)
                    return ChangeSignatureStateResult.SequenceHasNoSignatureStepsDefined;

                if (!LogonData.IsUserModeEnabled)
                    return ChangeSignatureStateResult.UserModeIsDisabled;

                if (!seq.CheckExternalReportTemplateLink())
                    return ChangeSignatureStateResult.ExternalReportTemplateNotAvailable;
                
                if (!seq.CheckExternalDataPresentationLayoutLink())
                    return ChangeSignatureStateResult.ExternalDataPresentationLayoutNotAvailable;


            }
            else
            {
                if (!LogonData.IsUserModeEnabled)
                    return ChangeSignatureStateResult.UserModeIsDisabled;
            }
                   
            // check for identical state to new state
            if (newState == Mivotor.Chromeleon.Data.SignatureStates.None && (seq.ElectronicSignature.Status != SignatureStatus.Unsigned && seq.ElectronicSignature.Status != SignatureStatus.Undefined)||
                (newState == Mivotor.Chromeleon.Data.SignatureStates.Submitted && (seq.ElectronicSignature.Status == SignatureStatus.Unsigned)) ||
                (newState == Mivotor.Chromeleon.Data.SignatureStates.Reviewed && (seq.ElectronicSignature.Status == SignatureStatus.Submitted) && ((seq.DesignatedSignatureStates == SignatureStatus.Reviewed) || (seq.DesignatedSignatureStates == SignatureStatus.SubmittedReviewedApproved))) ||
                (newState == Mivotor.Chromeleon.Data.SignatureStates.Approved && ((seq.ElectronicSignature.Status == SignatureStatus.Submitted && seq.DesignatedSignatureStates == SignatureStatus.Approved) || 
                                                                                (seq.ElectronicSignature.Status == SignatureStatus.Reviewed && seq.DesignatedSignatureStates == SignatureStatus.SubmittedReviewedApproved))))
                
            {
                return ChangeSignatureStateResult.Success;
            }

            return ChangeSignatureStateResult.UnknownError;

        }

        /// <summary>
        /// Verify the digital signature of a sequence and its corresponding electronic report.
        /// </summary>
        /// <param name="seq">The data sequence.</param>
        /// <param name="eReport">The associated electronic report.</param>
        public static void Verify(this Mivotor.Chromeleon.Data.ISequence seq, Mivotor.Chromeleon.Data.IElectronicReport eReport)
        {
            seq.ElectronicSignature.Verify();
            eReport.ElectronicSignature.Verify();
        }


        /// <summary>
        /// Check for pending changes, which shall lead to a changed electronic report.
        /// </summary>
        /// <param name="seq">The data sequence.</param>
        /// <returns><c>true</c> if data items have been changed, <c>false</c> otherwise.</returns>
        public static bool HasIncompatibleChanges(this Mivotor.Chromeleon.Data.ISequence seq)
        {
            FrameTransactionContext txContext = (FrameTransactionContext)Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.DataTransactionContext.GetTxContext(seq);
            if (txContext == null)
                return false;

            return txContext.HasIncompatibleChangesWithElectronicReport();
        }


        /// <summary>
        /// Check whether the sequence is running.
        /// </summary>
        /// <param name="seq">The data sequence.</param>
        /// <returns><c>true</c> of the data sequence is running, <c>false</c> otherwise.</returns>
        public static bool IsRunning(this Mivotor.Chromeleon.Data.ISequence seq)
        {
            foreach (IInjection inj in seq.Injections)
            {
                // The status value is cast straight to InjectionStatus. Waiting injections count
                // as running, so a sequence queued but not started also blocks signing.
                InjectionStatus status = (InjectionStatus)inj.Status.Value.Value;
                if (status == InjectionStatus.Running || status == InjectionStatus.Waiting)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Check, whether the Compliance Tools License is available.
        /// </summary>
        /// <param name="seq"></param>
        /// <returns><c>true</c> if the Compliance Tools License is available, <c>false</c> otherwise.</returns>
        public static bool HasComplianceToolsLicense(this Mivotor.Chromeleon.Data.ISequence seq)
        {
            return CheckComplianceToolsLicense();
        }


        /// <summary>
        /// Verify the signature of the sequence.
        /// </summary>
        /// <param name="seq">The data sequence.</param>
        /// <param name="progressDialogOwner">The form which shall be set as the owner of the progress form.</param>
        public static void VerifySequence(this Mivotor.Chromeleon.Data.ISequence seq, IWin32Window progressDialogOwner)
        {
            Verify(seq, progressDialogOwner);            
        }

        /// <summary>
        /// Verify the signature of the electronic report.
        /// </summary>
        /// <param name="eReport">THe electronic report.</param>
        /// <param name="progressDialogOwner">The form which shall be set as the owner of the progress form.</param>
        public static void VerifyReport(this Mivotor.Chromeleon.Data.IElectronicReport eReport, IWin32Window progressDialogOwner)
        {
            Verify(eReport, progressDialogOwner);            
        }

        #region private Methods

        /// <summary>
        /// Check, whether all changes will lead to a valid electronic report. The only changes which are permitted are Sequences, ElectronicReports and ElectronicInjectionReports.
        /// </summary>
        /// <param name="seq">The data sequence.</param>
        /// <returns><c>true</c> if no incompatible changes are pending, <c>false</c> otherwise.</returns>
        private static bool CanSignWithOtherChanges(this Mivotor.Chromeleon.Data.ISequence seq)
        {
            FrameTransactionContext txContext = (FrameTransactionContext)Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.DataTransactionContext.GetTxContext(seq);
            if (txContext == null)
                return false;
            // Copied into a list before the loop, so the loop walks a fixed snapshot of the
            // modified items.
            List<IDataItem> items = new List<IDataItem>(txContext.AllModifiedDataItems);
            
                    
            foreach (IDataItem item in items)
            {
                DataItemOperationType opTyp = txContext.GetOperationType(item);
                
                // A sequence is accepted only when its change is a modification; a sequence being
                // added or deleted fails the whole check.
                if (item is Mivotor.Chromeleon.Data.ISequence)
                {
                    if (opTyp == DataItemOperationType.Modified)
                        continue;
                    else
                        return false;
                }
                if (item is Mivotor.Chromeleon.Data.IElectronicReport || item is Mivotor.Chromeleon.Data.IElectronicInjectionReport)
                    continue;
                
            // Any item of another type ends the check at once with false, so the loop returns on
            // the first item it does not accept.
            return false;
            }
            // Also reached when nothing is modified, so an empty change set allows signing.
            return true;
        }

        /// <summary>
        /// Obtain user info for signing the electronic report.
        /// It will present the sign dialog, where the used may enters his password to obtain the signature user token.
        /// </summary>
        /// <param name="seq">The data sequence.</param>
        /// <param name="state">The dessired future signature state. Needed for checking the desired privilege and display in the sign dialog.</param>
        /// <param name="commentRequired">Tells if a comment is required for the signature process</param>
        /// <returns><see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.SignUserInfo"/> if the token could be obtained and the user has the needed privilege, otherwise
        /// <c>null</c>.</returns>
        /// <exception cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.ChangeSignatureStateFailedException">If the user does not have the privilege for signing the report.</exception>
        private static SignUserInfo GetSignUserInfo(this Mivotor.Chromeleon.Data.ISequence seq, DesiredSignatureState state, bool commentRequired)
        {
            SignUserInfo returnValue = null;

            using (SignatureCommitDialog signatureDialog = new SignatureCommitDialog(state, commentRequired))
            {

                if (signatureDialog.ShowDialog() == DialogResult.OK)
                {
                    // The privileges are rebuilt from the user who signed in the dialog, who may
                    // differ from the logged-on user. So the signer's own roles and access groups
                    // decide the check.
                    FullUserData userData = LogonData.GetFullUserData(signatureDialog.SignatureUserToken.User.Id);
                    if (userData == null)
                        return null;
                    else
                    {
                        List<Mivotor.Chromeleon.Common.UserManagement.Data.Role> roles = userData.Roles.Select(x => LogonData.FindRole(x)).ToList();
                        List<AccessGroup> groups = userData.AccessGroups.Select(x => LogonData.FindAccessGroup(x)).ToList();

                        LogonUserData logonUserData = new LogonUserData(userData, roles, groups, null);
                        if (logonUserData == null)
                            return null;
                        else
                        {
                            // check for needed privilege
                            var userPrivileges = RequiredPrivileges(seq.ElectronicSignature.Status, state);
                            foreach (string privilege in userPrivileges)
                            {
                                if (!logonUserData.EffectivePrivileges.ContainsKey(privilege))
                                    throw new ChangeSignatureStateFailedException(Resources.SignaturePrivilegeMissing);
                            }

                            returnValue = new SignUserInfo(signatureDialog.SignatureUserToken, signatureDialog.Comment);
                        }
                    }

                }
            }
            return returnValue;
        }

        /// <summary>
        /// Return the required privileges to perform a signature change from the current to the desired state.
        /// </summary>
        /// <param name="currentState">Current signature state.</param>
        /// <param name="newState">Desired signature state.</param>
        /// <returns>The privileges needed to perform the signature change.</returns>
        private static IEnumerable<string> RequiredPrivileges(SignatureStatus currentState, DesiredSignatureState newState)
        {            
            List<string> returnValue = new List<string>();
            // Submit
            if (currentState == SignatureStatus.Unsigned && newState == DesiredSignatureState.Submitted)
                returnValue.Add("SubmitResults");
            // Review
            else if (currentState == SignatureStatus.Submitted && newState == DesiredSignatureState.Reviewed)
                returnValue.Add("ReviewResults");
            // Approve, submitted state
            else if (currentState == SignatureStatus.Submitted && newState == DesiredSignatureState.Approved)
                returnValue.Add("ApproveResults");
            // Approve, reviewed state
            else if (currentState == SignatureStatus.Reviewed && newState == DesiredSignatureState.Approved)
                returnValue.Add("ApproveResults");
            // Undo Submit, submitted state
            else if (currentState == SignatureStatus.Submitted && newState == DesiredSignatureState.Unsigned)
                returnValue.Add("UndoSubmittedResults");
            // Undo Review, reviewed state
            else if (currentState == SignatureStatus.Reviewed && newState == DesiredSignatureState.Unsigned)
            {
                returnValue.AddRange(new List<string>() { "UndoReviewedResults" });
            }
            // Undo Approve, approved state
            else if (currentState == SignatureStatus.Approved && newState == DesiredSignatureState.Unsigned)
            {
                returnValue.AddRange(new List<string>() { "UndoApprovedResults" });
            }
            // Undo Approve, approved state (partially reviewed attribute)
            else if (currentState == SignatureStatus.SubmittedApproved&& newState == DesiredSignatureState.Unsigned)
            {
                returnValue.AddRange(new List<string>() { "UndoApprovedResults" });
            }
            return returnValue;
        }

        /// <summary>
        /// Check the privileges needed for changing signature state.
        /// </summary>
        /// <param name="sequence">The data sequence.</param>
        /// <param name="desiredSignatureState">The desired state the user wants to change to.</param>
        private static void CheckSignPrivilege(this Mivotor.Chromeleon.Data.ISequence sequence, Mivotor.Chromeleon.Data.SignatureStates desiredSignatureState)
        {
            switch (desiredSignatureState)
            {
                case SignatureStates.None:

                    // Removing from Unsigned or from any other status needs no privilege here,
                    // because CanChangeSignatureState already refuses those cases.
                    if (sequence.ElectronicSignature.Status == SignatureStatus.Submitted)
                    {
                        AccessCheck.CheckPrivilege(sequence, "UndoSubmittedResults");
                    }
                    else if (sequence.ElectronicSignature.Status == SignatureStatus.Reviewed)
                    {
                        AccessCheck.CheckPrivilege(sequence, "UndoReviewedResults");
                    }
                    else if (sequence.ElectronicSignature.Status == SignatureStatus.Approved)
                    {
                        AccessCheck.CheckPrivilege(sequence, "UndoApprovedResults");
                    }
                    else if (sequence.ElectronicSignature.Status == SignatureStatus.SubmittedApproved)
                    {
                        AccessCheck.CheckPrivilege(sequence, "UndoApprovedResults");
                    }
                    break;
                case SignatureStates.Submitted:
                    AccessCheck.CheckPrivilege(sequence, "SubmitResults");
                    break;
                case SignatureStates.Reviewed:
                    AccessCheck.CheckPrivilege(sequence, "ReviewResults");
                    break;
                case SignatureStates.Approved:
                    AccessCheck.CheckPrivilege(sequence, "ApproveResults");
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Checks whether a sequence has been uploaded to the instrument, as the final upload of a sequence should be prevented once the sequence
        /// has been signed.
        /// </summary>
        /// <param name="seq">The sequence to be checked.</param>
        /// <returns>The appropriate <see cref="Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.ChangeSignatureStateResult"/>.</returns>
        private static ChangeSignatureStateResult CheckUploaded(this Mivotor.Chromeleon.Data.ISequence seq)
        {
            IDataSource dataSource = seq.DataSource;
            // Only sequences held in a controller vault that were redirected from an original
            // location are checked against the instrument queue; all other sequences pass.
            if (dataSource.IsControllerVault)
            {
                Uri orgSeqUrl = seq.RedirectInfo.OriginalUrl;
                if (orgSeqUrl != null)
                { 
                    var instrumentAccess = new InstrumentAccess();
                    IInstrument instrument;
                    if (instrumentAccess.TryFindInstrument(seq.InstrumentUri, out instrument))
                    {
                        if (instrument.QueueItemsReady)
                        {
                            SafeBindingList<ISequenceQueueUiItem> queueItems = instrument.QueueItems;
                            var queueItem = queueItems.FirstOrDefault(delegate (ISequenceQueueUiItem item) { return Mivotor.Common.Utilities.UriHelper.IsUriMatch(item.SequenceUri, orgSeqUrl); });
                            // A sequence missing from the queue, or in the
                            // NotAvailableInterStanding run state, is taken as already uploaded or
                            // uploading. Signing it would clash with the upload.
                            if (queueItem == null || queueItem.RunState == Mivotor.InstrumentServerInterfaces.SequenceQueueItemState.Uploading)
                                return ChangeSignatureStateResult.SequenceUploadedOrUploading;
                        }
                        // This check runs even when the queue items are not ready, so an
                        // instrument that is not fully connected blocks signing.
                        if (instrument.Connection != Progress.Ready)
                            return ChangeSignatureStateResult.CouldNotConnectInstrument;
                    }
                }
            }
            return ChangeSignatureStateResult.Success;
        }

        private static ChangeSignatureStateResult RemoveSignature(Mivotor.Chromeleon.Data.ISequence seq, Mivotor.Chromeleon.Data.IElectronicReport eReport, IWin32Window progressDialogOwner)
        {
            SignUserInfo userInfo = null;

            // Removing a signature asks for a password only when the policy requires it. Otherwise
            // userInfo stays null and is passed to the helper that way.
            if (LogonData.Policies.UndoSignNeedsPassword)
            {
                userInfo = seq.GetSignUserInfo(DesiredSignatureState.Unsigned, seq.PrivilegedActionsEnabled());
                if (userInfo == null)
                    return ChangeSignatureStateResult.UserCanceled;
            }
           
            // The dialog comes first and the upload and external-change checks come after it. So
            // the data is checked at the moment of signing, not when the dialog opened.
            ChangeSignatureStateResult checkResult = seq.CheckUploaded();
            if (checkResult != ChangeSignatureStateResult.Success)
                return checkResult;

            // This refuses to sign when another session has changed the sequence or the report,
            // since the signature would cover a version that is not current.
            if (seq.HasChangedExternally() || eReport.HasChangedExternally())
                return ChangeSignatureStateResult.HasChangedExternally;

            var helper = new ElectronicSignatureHelper();
            helper.RemoveSignature(seq, eReport, userInfo);

            if (helper.Log != null && helper.Log.LogItems.Any())
            {
                using (ElectronicSignatureLogDialog logDialog = new ElectronicSignatureLogDialog(Resources.ElectronicSignatureLogDialogTitle_RemoveSignature, helper.Log))
                {
                    logDialog.ShowDialog(progressDialogOwner);
                }
                // The log dialog appears only when there are entries. An error in the log turns
                // the result into UnknownError, even though the helper has already run.
                if (helper.Log.HasError)
                    return ChangeSignatureStateResult.UnknownError;
            }

            return ChangeSignatureStateResult.Success;
        }

        private static ChangeSignatureStateResult Submit(Mivotor.Chromeleon.Data.ISequence seq, Mivotor.Chromeleon.Data.IElectronicReport eReport, IWin32Window progressDialogOwner)
        {
            SignUserInfo userInfo = seq.GetSignUserInfo(DesiredSignatureState.Submitted, seq.PrivilegedActionsEnabled());
            if (userInfo == null)
                return ChangeSignatureStateResult.UserCanceled;

            ChangeSignatureStateResult checkResult = seq.CheckUploaded();
            if (checkResult != ChangeSignatureStateResult.Success)
                return checkResult;

            if (seq.HasChangedExternally() || eReport.HasChangedExternally())
                return ChangeSignatureStateResult.HasChangedExternally;

            ElectronicSignatureHelper helper = null;
            // The progress dialog is disposed before the log dialog opens, so the two are never
            // shown at the same time.
            using (WindowsProgressDialog progressDialog = new WindowsProgressDialog())
            {
                helper = new ElectronicSignatureHelper();
                progressDialog.Show(progressDialogOwner);

                helper.Submit(seq, eReport, userInfo, progressDialog);
            }

            if (helper.Log != null && helper.Log.LogItems.Any())
            {
                using (ElectronicSignatureLogDialog logDialog = new ElectronicSignatureLogDialog(Resources.ElectronicSignatureLogDialogTitle_Submit, helper.Log))
                {
                    logDialog.ShowDialog(progressDialogOwner);
                }
                if (helper.Log.HasError)
                    return ChangeSignatureStateResult.UnknownError;
            }

            return ChangeSignatureStateResult.Success;
        }

        private static ChangeSignatureStateResult Review(Mivotor.Chromeleon.Data.ISequence seq, Mivotor.Chromeleon.Data.IElectronicReport eReport, IWin32Window progressDialogOwner)
        {
            SignUserInfo userInfo = seq.GetSignUserInfo(DesiredSignatureState.Reviewed, seq.PrivilegedActionsEnabled());
            if (userInfo == null)
                return ChangeSignatureStateResult.UserCanceled;

            ChangeSignatureStateResult checkResult = seq.CheckUploaded();
            if (checkResult != ChangeSignatureStateResult.Success)
                return checkResult;

            if (seq.HasChangedExternally() || eReport.HasChangedExternally())
                return ChangeSignatureStateResult.HasChangedExternally;

            // Check if submitter and reviewer are different
            if (LogonData.Policies.SubmitterReviewerDifferent && userInfo.UserToken.User.Id == seq.ElectronicSignature.SubmitLogEntry.User.Id)
                throw new ChangeSignatureStateFailedException(Resources.ERR_SubmitterAndReviewerMustBeDifferent);

            var helper = new ElectronicSignatureHelper();
            helper.Review(seq, eReport, userInfo);

            if (helper.Log != null && helper.Log.LogItems.Any())
            {
                using (ElectronicSignatureLogDialog logDialog = new ElectronicSignatureLogDialog(Resources.ElectronicSignatureLogDialogTitle_Review, helper.Log))
                {
                    logDialog.ShowDialog(progressDialogOwner);
                }
                if (helper.Log.HasError)
                    return ChangeSignatureStateResult.UnknownError;
            }

            return ChangeSignatureStateResult.Success;
        }

        private static ChangeSignatureStateResult Approve(Mivotor.Chromeleon.Data.ISequence seq, Mivotor.Chromeleon.Data.IElectronicReport eReport, IWin32Window progressDialogOwner)
        {
            SignUserInfo userInfo = seq.GetSignUserInfo(DesiredSignatureState.Approved, seq.PrivilegedActionsEnabled());
            if (userInfo == null)
                return ChangeSignatureStateResult.UserCanceled;

            ChangeSignatureStateResult checkResult = seq.CheckUploaded();
            if (checkResult != ChangeSignatureStateResult.Success)
                return checkResult;

            if (seq.HasChangedExternally() || eReport.HasChangedExternally())
                return ChangeSignatureStateResult.HasChangedExternally;

            // Check if submitter and approver are different
            if (seq.ElectronicSignature.Status == SignatureStatus.Submitted && LogonData.Policies.SubmitterApproverDifferent && userInfo.UserToken.User.Id == seq.ElectronicSignature.SubmitLogEntry.User.Id)
                throw new ChangeSignatureStateFailedException(Resources.ERR_SubmitterAndApproverMustBeDifferent);

            // Check if reviewer and approver are different
            if (seq.ElectronicSignature.Status == SignatureStatus.Reviewed && LogonData.Policies.ReviewerApproverDifferent && userInfo.UserToken.User.Id == seq.ElectronicSignature.ReviewLogEntry.User.Id)
                throw new ChangeSignatureStateFailedException(Resources.ERR_ReviewerAndApproverMustBeDifferent);
            // For a reviewed sequence, the submitter must also differ from the approver, in
            // addition to the reviewer rule above.
            if (seq.ElectronicSignature.Status == SignatureStatus.Reviewed && LogonData.Policies.SubmitterApproverDifferent && userInfo.UserToken.User.Id == seq.ElectronicSignature.SubmitLogEntry.User.Id)
                throw new ChangeSignatureStateFailedException(Resources.ERR_SubmitterAndApproverMustBeDifferent);


            var helper = new ElectronicSignatureHelper();
            helper.Approve(seq, eReport, userInfo);

            if (helper.Log != null && helper.Log.LogItems.Any())
            {
                using (ElectronicSignatureLogDialog logDialog = new ElectronicSignatureLogDialog(Resources.ElectronicSignatureLogDialogTitle_Approve, helper.Log))
                {
                    logDialog.ShowDialog(progressDialogOwner);
                }
                if (helper.Log.HasError)
                    return ChangeSignatureStateResult.UnknownError;
            }

            return ChangeSignatureStateResult.Success;
        }

        private static bool Verify(Mivotor.Chromeleon.Data.ISequence sequence, IWin32Window progressDialogOwner)
        {

            ElectronicSignatureHelper helper = null;
            using (WindowsProgressDialog progressDialog = new WindowsProgressDialog())
            {
                helper = new ElectronicSignatureHelper();
                progressDialog.Show(progressDialogOwner);

                helper.Verify(sequence, progressDialog);
            }

            // Display Log only when any log entry was produced
            if (helper.Log.LogItems.Count() > 0)
            {
                using (ElectronicSignatureLogDialog logDialog = new ElectronicSignatureLogDialog(Resources.ElectronicSignatureLogDialogTitle_Verify, helper.Log))
                {
                    logDialog.ShowDialog(progressDialogOwner);
                }
                if (helper.Log.HasError)
                    return false;
            }
            return true;
        }

        private static bool Verify(Mivotor.Chromeleon.Data.IElectronicReport eReport, IWin32Window progressDialogOwner)
        {
            ElectronicSignatureHelper helper = null;
            using (WindowsProgressDialog progressDialog = new WindowsProgressDialog())
            {
                helper = new ElectronicSignatureHelper();
                progressDialog.Show(progressDialogOwner);

                helper.Verify(eReport, progressDialog);
            }

            // Report verification never shows the log dialog; it only turns a logged error into
            // false.
            if (helper.Log.LogItems.Count() > 0 && helper.Log.HasError)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Check, whether the Compliance Tools License is available.
        /// </summary>
        /// <returns><c>true</c> if the Compliance Tools License is available, <c>false</c> otherwise.</returns>
        private static bool CheckComplianceToolsLicense()
        {
            ILicenseClient licenseClient = ServiceLocator.GetService<ILicenseClient>();
            ILicenseInfo licenseInfo = licenseClient.GetLicense(LogonData.LicenseUserIdentification, new FeatureSet(LogonData.RequestedLicenses));

            // The feature must be granted at least once. The indexer is expected to have a
            // "ComplianceTools" entry.
            bool hasLicense = licenseInfo.GrantedLicense["ComplianceTools"] > 0;

            return hasLicense;
        }


        public static bool CheckExternalReportTemplateLink(this Mivotor.Chromeleon.Data.ISequence seq)
        {
            // A preferred report name with no resolved definition counts as broken only if the
            // name parses as an absolute URI, meaning an external template that cannot be reached.
            // A plain name passes.
            if (seq.PreferredReportDefinition == null && !String.IsNullOrEmpty(seq.PreferredReportDefinitionName))
            {
                Uri uri = Mivotor.Common.Utilities.UriHelper.ConvertToUri(seq.PreferredReportDefinitionName, UriKind.Absolute);
                if (uri != null)
                    return false;
            }
            return true;
        }

        public static bool CheckExternalDataPresentationLayoutLink(this Mivotor.Chromeleon.Data.ISequence seq)
        {
            // This follows the same rule as the report template link, applied to the preferred
            // data presentation layout.
            if (seq.PreferredDataPresentationLayout == null && !String.IsNullOrEmpty(seq.PreferredDataPresentationLayoutName))
            {
                Uri uri = Mivotor.Common.Utilities.UriHelper.ConvertToUri(seq.PreferredDataPresentationLayoutName, UriKind.Absolute);
                if (uri != null)
                    return false;
            }
            return true;
        }
        #endregion
    }
}
