using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using System.Transactions;
using System.Transactions.Configuration;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.Instruments.Client;
using ISignal = Mivotor.Chromeleon.Data.ISignal;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
  /// <summary>
  /// Handlers of data in ISequence items
  /// </summary>
  public static class SequenceExtensions
  {
    /// <summary>
    /// Determines whether the specified sequence item is read-only.
    /// </summary>
    /// <param name="sequence">
    /// The sequence to check for read-only.
    /// </param>
    /// <param name="instrument">
    /// When specified will be used to obtain additional information on the related <paramref name="sequence"/>'s instrument.
    /// </param>
    /// <param name="sequenceQueueItem">
    /// When specified will be used to obtain additional information on the related <paramref name="sequence"/>'s queue item.
    /// </param>
    /// <returns>
    /// <c>true</c> if the specified sequence is read-only; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="System.ArgumentNullException">
    /// Throws if <paramref name="sequence"/> is null.
    /// </exception>
    /// <remarks>
    /// Multiple requirements have been specified by customer as to what constitutes models
    /// a read-only item. Revisit this and refine it when appropriate.
    /// 1. Black-box (i.e. external) drivers should produce read-only data.
    /// 2. External (i.e. client-facing) interfaces should look for the data repository
    ///    equaling Static
    /// N.B. this is currently (March 2008) morphing into something like checking the
    /// status of its parent datasource...which in the current state of affairs is equivalent
    /// to DataType = Static.
    /// </remarks>
    public static bool IsReadOnly(this ISequence sequence,
        IInstrument instrument = null, ISequenceQueueUiItem sequenceQueueItem = null)
    {
      if (sequence == null) { throw new ArgumentNullException("sequence"); }

      // The null check here can never be true after the guard above; the remaining conditions
      // treat a detached sequence, a static data source, any lock or a signature as read-only.
      bool isReadOnly = sequence == null ||
                        sequence.DataSource == null ||
                        sequence.Parent == null ||
                        sequence.DataSource.Type == DataSourceType.BackupFile ||
                        sequence.Locked ||
                        sequence.TopLockingItem != null ||
                        sequence.IsSigned();

      // Do not allow thawing off the Immutable DataSource of the top level sequence.
      // Also if sequence was downloaded from instrument queue and is running then consider it read-only.

      IRedirectInfo redirectInfo;
      // Instrument and queue checks only run for sequences that are otherwise writable, tied to an
      // instrument and carrying redirect info.
      if (!isReadOnly &&
          sequence.InstrumentUri != null &&
          sequence.TryGetRedirectInfo(out redirectInfo))
      {
        if (instrument == null)
        {
          // Lookup failure leaves instrument null, which makes a redirected sequence read-only
          // below.
          DataPresentation_Extensions.InstrumentAccess.TryFindInstrument(sequence.InstrumentUri,
              out instrument);
        }
        if (redirectInfo.RedirectUrl != null)
        {
          // A redirected sequence stays writable only while its instrument is found and its
          // connection has completed.
          isReadOnly = redirectInfo.RequiresRedirection() ||
              instrument == null || instrument.Connection != Progress.Ready;
        }
        if (!isReadOnly && instrument != null)
        {
          // When not passed the queue item, lookup to see whether there is a related queue item
          // and if there is then check its run-state.
          if (sequenceQueueItem == null && instrument.QueueItemsReady)
          {
            SafeBindingList<ISequenceQueueUiItem> queueItems = instrument.QueueItems;
            // A queue item matches on either its sequence URI or its download URI, so a downloaded
            // copy is tied to the same run.
            sequenceQueueItem =
                queueItems.FirstOrDefault(queueItem =>
                                          queueItem.SequenceUri.IsUriMatch(sequence.Url) || queueItem.DownloadUri.IsUriMatch(sequence.Url));
          }
          if (sequenceQueueItem != null)
          {
            // Running and Paused lock editing; other run states leave the sequence writable.
            isReadOnly = sequenceQueueItem.RunState == SequenceQueueItemState.Running ||
                sequenceQueueItem.RunState == SequenceQueueItemState.Paused;
          }
          else
          {
            // An original URL with no matching queue item counts as downloaded from a queue whose
            // item has gone, so it is treated as read-only.
            isReadOnly = redirectInfo.OriginalUrl != null; // downloaded from queue, but the queue item is missing...
          }
        }
      }

      return isReadOnly;
    }

    /// <summary>
    /// Determines whether the specified sequence and the related queue item's run-state
    /// indicate it is not safe to save raw data.
    /// </summary>
    /// <param name="sequence">
    /// The sequence.
    /// </param>
    /// <returns></returns>
    public static bool CannotSaveRawData(this ISequence sequence)
    {
      if (sequence == null) { throw new ArgumentNullException("sequence"); }

      bool result = false;
      // Stays null when the instrument is unknown or its queue is not ready, giving false.
      var sequenceQueueItem = null as ISequenceQueueUiItem;

      if (sequence.InstrumentUri != null)
      {
        IInstrument instrument;
        DataPresentation_Extensions.InstrumentAccess.TryFindInstrument(sequence.InstrumentUri,
            out instrument);
        if (instrument != null)
        {
          if (instrument.QueueItemsReady)
          {
            SafeBindingList<ISequenceQueueUiItem> queueItems = instrument.QueueItems;
            sequenceQueueItem =
                queueItems.FirstOrDefault(queueItem =>
                                          queueItem.SequenceUri.IsUriMatch(sequence.Url) || queueItem.DownloadUri.IsUriMatch(sequence.Url));
          }
          if (sequenceQueueItem != null)
          {
            // Wider than the read-only test: while the raw data is uploaded it may still be
            // changing.
            result = sequenceQueueItem.RunState == SequenceQueueItemState.Running ||
                sequenceQueueItem.RunState == SequenceQueueItemState.Paused ||
                sequenceQueueItem.RunState == SequenceQueueItemState.Uploading;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Saves an existing sequence to a new target location.
    /// This method would typically be encapsulated in a 'Save As' command.
    /// </summary>
    /// <param name="sequence">
    /// The sequence to be saved.
    /// </param>
    /// <param name="layout">
    /// The layout name to assign to the saved sequence. If not specified, the layout
    /// of the original sequence is preserved in the saved sequence.
    /// </param>
    /// <exception cref="System.ArgumentNullException">
    /// Throws if <paramref name="sequence"/> is null.
    /// </exception>
    public static ISequence SaveAs(this ISequence sequence, string layout)
    {
      if (sequence == null) { throw new ArgumentNullException("sequence"); }

      ISequence sequenceCopy = null;

      using (IObjectPickerDialog dialog = new ObjectPickerDialog())
      {
        // For a sequence downloaded from a queue the picker opens at the original location rather
        // than the downloaded copy.
        dialog.InitialUrl = ((sequence.RedirectInfo != null) && (sequence.RedirectInfo.OriginalUrl != null)) ? sequence.RedirectInfo.OriginalUrl : sequence.Url;
        dialog.InitialName = sequence.Name;
        dialog.Title = Properties.Resources.TITLE_OBJECT_PICKER_SAVE_SEQUENCE_AS;
        dialog.PickButtonText = Properties.Resources.PICK_BUTTON_TEXT_SAVE;
        dialog.AddFilter(ItemTypeId.Sequence);
        dialog.DefaultView = ObjectPickerView.List;
        dialog.OverwritePrompt = true;
        dialog.PickCheckOptionText = Properties.Resources.PICK_OPTION_SAVE_RAW_DATA;
        dialog.PickCheckOption = false;
        // Read-only (raw data option locked off, default false) unless CannotSaveRawData reports
        // an active run state.
        dialog.PickCheckOptionReadOnly = !sequence.CannotSaveRawData();   // false when the queue item's RunState is Running etc.
        dialog.PickMode = PickMode.PickLocation;
        dialog.InstrumentUri = sequence.InstrumentUri;
        if (dialog.ShowDialog() == DialogResult.OK && dialog.SelectedUrls.Count > 0)
        {
          IDataItem selectedFolderItem;
          // A target folder not yet in the cache is created in its own committed transaction
          // before any copy is attempted.
          if (!ItemCache.TryGetItem(dialog.SelectedParentUrl, out selectedFolderItem))
          {
            try
            {
              InvokeCommittableAction(() =>
                  selectedFolderItem = ItemCache.GetOrCreateItem(dialog.SelectedParentUrl), true); // versioning
            }
            catch (Exception exc)
            {
              ChromeleonExceptionHandler.ReportError(exc.GetMeaningfulDataException(), ErrorReportMode.ExceptionDlg);
              selectedFolderItem = null;
            }
          }
          if (selectedFolderItem != null)
          {
            IFolder selectedFolder = selectedFolderItem as IFolder;

            // The cast assumes the picked parent is an IFolder; a locked folder ends the save with
            // no copy.
            if (selectedFolder.Locked)
            {
              MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_DESTINATION_READ_ONLY, selectedFolder.Url.ToString()),
                  Properties.Resources.TITLE_OBJECT_PICKER_SAVE_SEQUENCE_AS, MessageBoxButtons.OK, MessageBoxIcon.Warning);
              return sequenceCopy;
            }

            // Check for required privileges:

            string privilegeId;
            bool havePrivileges =
                HavePrivilegesToCreateSequenceViaSaveAs(dialog.PickCheckOption, selectedFolder,
                out privilegeId);
            if (!havePrivileges) { return sequenceCopy; }

            try
            {
              sequenceCopy = SaveSequenceAs(sequence, selectedFolder, dialog.SelectedUrls[0].LocalPath, layout, dialog.PickCheckOption, privilegeId);
            }
            catch (MissingPrivilegeMultiException ex)
            {
              MissingPrivilegeExceptionHandler.ReportMissingPrivileges(ex);
            }
            catch (Exception exc)
            {
              ChromeleonExceptionHandler.ReportError(exc.GetMeaningfulDataException(), ErrorReportMode.ExceptionDlg);
              sequenceCopy = null;
            }
          }
        }
      }

      return sequenceCopy;
    }

    /// <summary>
    /// The returned privilege id is later passed to authorization, so it must match what was
    /// checked here.
    /// </summary>
    private static bool HavePrivilegesToCreateSequenceViaSaveAs(bool includingRawData,
        IFolder selectedFolder, out string privilegeId)
    {
      // Servers that know the newer privileges use one id per raw-data choice.
      if (LogonData.IsFeatureSupportedByUserManagementServer("CreateSequenceViaSaveAs"))
      {
        privilegeId = includingRawData ? "CreateSequenceViaSaveAsRawData" : "CreateSequenceViaSaveAs";
        return selectedFolder.HasItemPrivilege(privilegeId);
      }
      else
      {
        // To ensure compatibility with previous versions
        privilegeId = "CopySequence";
        // Older servers need CreateSequence, plus CopySequence only when raw data is included.
        return selectedFolder.HasItemPrivilege("CreateSequence") &&
            (!includingRawData || selectedFolder.HasItemPrivilege("CopySequence"));
      }
    }

    private static ISequence SaveSequenceAs(ISequence sequence, IFolder selectedFolder, string localPath,
        string layout, bool rawDataOption, string privilegeId)
    {
      ISequence sequenceCopy = null;
      // The new sequence name is the picked file name without its extension.
      string name = Path.GetFileNameWithoutExtension(localPath);

      // Remove any pre-existing sequence of the same name first or else the copy of sequence by 'name' might fail.
      ISequence duplicateSequence = selectedFolder.Sequences.FirstOrDefault(item => (item.Name == name));
      if (duplicateSequence != null)
      {
        // Replacing the source with itself would delete it, so this is refused.
        if (duplicateSequence == sequence)
        {
          MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_DESTINATION_SAME, duplicateSequence.Url.ToString()),
              Properties.Resources.TITLE_OBJECT_PICKER_SAVE_SEQUENCE_AS, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return sequenceCopy;
        }

        // All delete checks run before anything is changed, so a refusal leaves both sequences
        // intact.
        var deleteSequenceResult = DataTransactionContext.CanPerform(duplicateSequence, DataItemAction.Delete);
        if (!deleteSequenceResult.Success)
        {
          MessageBox.Show(deleteSequenceResult.Reason, Properties.Resources.TITLE_OBJECT_PICKER_SAVE_SEQUENCE_AS,
              MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return sequenceCopy;
        }

        // A lock on any direct child also blocks replacement.
        if (duplicateSequence.Locked || duplicateSequence.Children.Any(item => item.Locked))
        {
          MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_DESTINATION_READ_ONLY, duplicateSequence.Url.ToString()),
              Properties.Resources.TITLE_OBJECT_PICKER_SAVE_SEQUENCE_AS,
              MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return sequenceCopy;
        }

        // Identify that the current user has privileges to delete the sequence:
        if (!duplicateSequence.HasItemPrivilege("DeleteSequence")) { return sequenceCopy; }
      }

      FrameTransactionContext context = DataTransactionContext.GetTxContext(sequence);
      // Unsaved edits on the source are privilege-checked against the target and announced before
      // copying, so the copy reflects them.
      if ((context != null) && (context.AllModifiedDataItems.Count() > 0))
      {
        context.CheckPrivileges(context.AllModifiedDataItems, selectedFolder);
        DataTransactionContext.NotifySavingItems(context, context.AllModifiedDataItems);
      }

      InvokeCommittableAction(() =>
      {
        // DeleteSequence is only authorized when an existing sequence will be replaced.
        List<string> privilegedActionIds =
        (duplicateSequence != null) ?
        new List<string> { privilegeId, "DeleteSequence" } :
            new List<string> { privilegeId };

        // Identify if the folder's revision-control is enabled and when so prompt for comment and authentication if required:

        PrivilegedActionResult r = selectedFolder.AuthorizeAndComment(privilegedActionIds, null);

        // Returning without a copy still completes the scope; nothing has been changed at this
        // point.
        if (!r.IsAuthorized) { return; }
        if (!string.IsNullOrEmpty(r.Comment))
        {
          TransactionHelper.SetTransactionComment(Transaction.Current, r.Comment);
        }

        if (duplicateSequence != null)
        {
          // Deletion and copy share one transaction, so a failed copy does not leave the old
          // sequence deleted.
          DataPresentation_Extensions.DoLockedAction(duplicateSequence, () =>
          {
            // Make sure to remove any cached plot images before deleting as these could prevent deleting the underlying data folder.
            ChromatogramPlotCache.RemovePlotImages(duplicateSequence.Injections);
            duplicateSequence.Delete();
          });
        }
        if (rawDataOption)
        {
          sequenceCopy =
              sequence.CopyTo(selectedFolder, name, CopyOptions.None) as ISequence;
        }
        else
        {
          // The filter keeps raw items only under processing methods and drops electronic reports.
          sequenceCopy =
              sequence.CopyTo(selectedFolder, name, NoRawDataCopyConstraints,
                              CopyOptions.None & ~CopyOptions.KeepRawDataFiles) as ISequence;
          // Without raw data the copy also loses imported data and the qualification-run flag, and
          // may move to the latest algorithm version.
          sequenceCopy.RemoveAllImportedData();
          sequenceCopy.CreatedByQualificationRun = false;
          UpdateAlgorithmVersion(sequenceCopy);
        }

        // cleaning the 'FixedCalibrationData'
        RemovedUnusedFixedCalibrationDataIfAny(sequenceCopy);

        if (sequenceCopy != null)
        {
          // A copy already marked deleted is returned as null.
          if (sequenceCopy.Deleted)
          {
            sequenceCopy = null;
          }
          else
          {
            FixDestinationSequence(sequenceCopy, rawDataOption, layout);
          }
        }
      }, true); // versioning is always enabled here because we need to update it at the end

      return sequenceCopy;
    }

    static private void RemovedUnusedFixedCalibrationDataIfAny(ISequence seq)
    {
      if (seq == null) { return; }

      foreach (IProcessingMethod pm in seq.ProcessingMethods)
      {
        if (pm.GlobalCalibrationSettings.CalibrationMode != CalibrationMode.Fixed)
        {
          pm.ClearFixedCalibrationData();
        }
      }
    }

    static private void UpdateAlgorithmVersion(ISequence seq)
    {
      if (seq == null) { return; }

      AlgorithmVersionResult algVersion = LogonData.GlobalPolicies.AlgorithmVersion_CreateSequenceViaSaveAs;
      if (algVersion == AlgorithmVersionResult.UseLatest)
      {
        foreach (IProcessingMethod item in seq.ProcessingMethods)
        {
          item.ApplyLatestAlgorithmVersion();
        }
      }
    }

    /// <summary>
    /// Returns true to copy a child. Example: a signal under a processing method is copied; one
    /// under an injection is not.
    /// </summary>
    static private bool NoRawDataCopyConstraints(IDataItem child)
    {
      if (child is ISignal || child is ISpectralField ||
          child is IAuditTrail || child is IMSRawItem || child is ICustomRawItem)
      {
        return child.Parent.Parent is IProcessingMethod;
      }
      else if (child is IElectronicReport)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    /// <summary>
    /// True only when at least one fix below would change something, so an unchanged copy is not
    /// edited.
    /// </summary>
    private static bool CanFixDestinationSequence(ISequence sequence, bool rawDataOption, string layout)
    {
      if (!string.IsNullOrEmpty(layout))
      {
        return true;
      }
      if (sequence.RedirectInfo != null)
      {
        if (sequence.RedirectInfo.OriginalUrl != null ||
            sequence.RedirectInfo.RedirectUrl != null ||
            sequence.RedirectInfo.User != null)
        {
          return true;
        }
      }
      if (rawDataOption)
      {
        if (sequence.Injections.Any<IInjection>(injection => injection.Status.Value == (int)InjectionStatus.Running))
        {
          return true;
        }
      }
      else
      {
        // Without raw data any injection showing acquisition traces (status, inject time or GUID)
        // needs resetting.
        if (sequence.Injections.Any<IInjection>(injection =>
            injection.Status.Value != (int)InjectionStatus.Idle ||
            injection.InjectTime.Value.HasValue ||
            !string.IsNullOrEmpty(injection.Guid.Value)))
        {
          return true;
        }
      }
      if (sequence.ElectronicReports.Any<IElectronicReport>(electronicReport => !string.Equals(electronicReport.Name,
          sequence.Name, StringComparison.CurrentCultureIgnoreCase)))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Fixes destination sequence.
    /// </summary>
    private static void FixDestinationSequence(ISequence destinationSequence, bool rawDataOption, string layout)
    {
      // Optionally remove e-Signature. This code does not check ElectronicSignatureSupport global policy because this option
      // is intended to be single point of removal e-Signature (or base e-Sig) used by Load and Report.
      ISignableItem signableItem = destinationSequence as ISignableItem;
      // Signatures are removed before the lock and signature test below, so a signed copy can
      // still be fixed.
      if ((signableItem != null) && (signableItem.ElectronicSignature != null) &&
          (signableItem.ElectronicSignature.Status != SignatureStatus.NotSigned))
      {
        RemoveElectronicSignature(signableItem);
      }

      if (!destinationSequence.Locked && !destinationSequence.IsSigned() &&
          CanFixDestinationSequence(destinationSequence, rawDataOption, layout))
      {
        // Need to fix the destination sequence only if destination sequence is not locked and not signed.
        FixDestinationSequenceImplementation(destinationSequence, rawDataOption, layout);
      }
    }

    private static void FixDestinationSequenceImplementation(ISequence sequence, bool rawDataOption, string layout)
    {
      if (rawDataOption)
      {
        foreach (IInjection injection in sequence.Injections)
        {
          // Status is stored as a double; it is cast through int to compare with the enum.
          InjectionStatus injectionStatus = (InjectionStatus)(int)injection.Status.Value;
          if (injectionStatus == InjectionStatus.Running)
          {
            // Injections copied mid-acquisition are marked interrupted because their raw data is
            // incomplete.
            injection.Status.Value = (double)InjectionStatus.Interrupted;
          }
        }
      }
      else
      {
        foreach (Injection injection in sequence.Injections)
        {
          injection.ResetAcquisitionState(true);
        }
      }

      if (!string.IsNullOrEmpty(layout))
      {
        sequence.SetTableLayout(layout, false, true);
      }

      // Update name of Electronic Report to be the same as sequence.
      var report = sequence.ElectronicReports.SingleOrDefault<IElectronicReport>();
      if (report != null)
      {
        if (!string.Equals(report.Name, sequence.Name, StringComparison.CurrentCultureIgnoreCase))
        {
          report.Name = sequence.Name;
        }
      }

      // Set to null the redirect information of the new sequence.
      if (sequence.RedirectInfo != null)
      {
        if (sequence.RedirectInfo.OriginalUrl != null)
        {
          sequence.RedirectInfo.OriginalUrl = null;
        }
        if (sequence.RedirectInfo.RedirectUrl != null)
        {
          sequence.RedirectInfo.RedirectUrl = null;
        }
        if (sequence.RedirectInfo.User != null)
        {
          sequence.RedirectInfo.User = null;
        }
        if (sequence.RedirectInfo.OriginalItemId != Guid.Empty)
        {
          sequence.RedirectInfo.OriginalItemId = Guid.Empty;
        }
        if (sequence.RedirectInfo.RedirectedItemId != Guid.Empty)
        {
          sequence.RedirectInfo.RedirectedItemId = Guid.Empty;
        }
      }
    }

    /// <summary>
    /// Remove electronic signature including the child items.
    /// </summary>
    /// <param name="signableItem">The signable item.</param>
    private static void RemoveElectronicSignature(ISignableItem signableItem)
    {
      if ((signableItem != null) && (signableItem.ElectronicSignature != null) &&
          (signableItem.ElectronicSignature.Status != SignatureStatus.NotSigned))
      {
        // Only direct children are cleared, not deeper descendants.
        signableItem.ElectronicSignature.Remove((SignatureUserToken)null, string.Empty, true);

        // Remove electronic signatures from children
        if (signableItem is IParentItem)
        {
          foreach (ISignableItem childItem in ((IParentItem)signableItem).Children.OfType<ISignableItem>())
          {
            if ((childItem.ElectronicSignature != null) && (childItem.ElectronicSignature.Status != SignatureStatus.NotSigned))
            {
              childItem.ElectronicSignature.Remove((SignatureUserToken)null, string.Empty, true);
            }
          }
        }
      }
    }

    private static void InvokeCommittableAction(Action action, bool versioningEnabled)
    {
      // the scale of Tx Scope is limited within the action only 
      using (CacheTransactionScope scope = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue,
        CacheTransactionScopeLockingOption.Immediate))
      {
        // Only turns versioning off when asked and an ambient transaction exists.
        if (!versioningEnabled && Transaction.Current != null)
        {
          TransactionHelper.SetVersioningEnabled(Transaction.Current, false);
        }

        action.Invoke();
        // Without Complete, disposing the scope rolls back the action's changes.
        scope.Complete();
      }
    }
  }
}
