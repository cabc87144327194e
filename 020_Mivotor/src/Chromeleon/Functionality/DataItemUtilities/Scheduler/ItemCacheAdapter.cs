/*
 * Adapts the global ItemCache, the locking component and access checks for scheduled copy and
 * delete tasks, so that every cache lookup first goes through the shared ItemCacheExtension check
 * for its URI. A copy runs in stages, each in its own RequiresNew transaction scope:
 * CreateOrOverwrite derives the target folder, and RunCopyTransaction resolves the parent, removes
 * any duplicate the copy options allow, and copies recursively. It then optionally clears the
 * copy's redirect info, and finally fixes Chromeleon6 signatures and the read-only flag. Deletion
 * requires the item to be writable, deletable, and its parent modifiable. RequestTemporaryLock and
 * TryReleaseTemporaryLock wrap the item's temporary lock and tolerate some communication failures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Transactions;

using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

using CopyOptions = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.CopyOptions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
  internal class ItemCacheAdapter : IItemCacheAdapter
  {
    /// <summary>
    /// Per-adapter check object, built from the unavailability cache and task identifier; the
    /// public cache accessors and lock requests pass their URI to it before touching ItemCache.
    /// </summary>
    private readonly IItemCacheExtension m_ItemCacheExtension;

    public ItemCacheAdapter(IDataVaultUnavailabilityDataCache dataVaultUnavailabilityCache, string taskIdentifier)
    {
      m_ItemCacheExtension = new ItemCacheExtension(dataVaultUnavailabilityCache, taskIdentifier);
    }

    public IDataItem GetItem(Uri uri)
    {
      m_ItemCacheExtension.Check(uri);

      // Only reached after Check has returned for this URI.
      return ItemCache.GetItem(uri);
    }

    public IDataItem GetOrCreateItem(Uri uri)
    {
      m_ItemCacheExtension.Check(uri);

      return ItemCache.GetOrCreateItem(uri);
    }

    public bool Reload(Uri getDataVaultUrl)
    {
      m_ItemCacheExtension.Check(getDataVaultUrl);

      return ItemCache.Reload(getDataVaultUrl, ItemReloadOptions.None);
    }

    /// <summary>
    /// A cache miss is not an error here: it is logged at info level, and false is returned with
    /// dataItem as left by ItemCache.
    /// </summary>
    public bool TryGetItem(Uri originalUrl, out IDataItem dataItem)
    {
      m_ItemCacheExtension.Check(originalUrl);

      bool tryGetItem = ItemCache.TryGetItem(originalUrl, out dataItem);
      if (tryGetItem)
      {
        return true;
      }

      TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture, "ItemCache could not return an item for URI '{0}' ", originalUrl));
      return false;
    }

    public bool TryExists(Uri backupFolderUri)
    {
      m_ItemCacheExtension.Check(backupFolderUri);

      return ItemCache.TryExists(backupFolderUri);
    }

    /// <summary>
    /// Looks up the data vault item of cacheUri rather than the item itself; returns an empty
    /// string when that item is missing or is not an IDataSource.
    /// </summary>
    public string GetRawServerDataVaultPath(Uri cacheUri)
    {
      m_ItemCacheExtension.Check(cacheUri);

      IDataItem resultItem;
      if (ItemCache.TryGetItem(cacheUri.GetDataVaultUrl(), out resultItem))
      {
        IDataSource dataSource = resultItem as IDataSource;
        if (dataSource != null)
        {
          return dataSource.GetRawServerFolderPath();
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns true whenever Check returns normally, so every online gate in this class depends
    /// only on that check.
    /// </summary>
    public bool IsOnline(Uri url)
    {
      m_ItemCacheExtension.Check(url);

      return true;
    }

    /// <summary>
    /// Validates the target URL length, determines which item type the target supports, and derives
    /// its parent folder URL before handing everything to RunCopyTransaction, which sets the audit
    /// message.
    /// </summary>
    public IDataItem CreateOrOverwrite(IDataItem dataItemSource, string targetUrl, CopyOptions overwrite, bool removeRedirectInfo,
      out string detailCopyAuditTrailMessage)
    {
      ActionHandlerUtil.CheckMaxUrlLength(targetUrl);
      Uri destinationUri = new Uri(targetUrl);
      ItemType itemTypeOfDestinationItem = ActionHandlerUtil.GetSupportedTargetItemType(destinationUri);

      string destinationFolderUriString = ActionHandlerUtil.GetParentTargetUrl(destinationUri, itemTypeOfDestinationItem);

      detailCopyAuditTrailMessage = null;
      return RunCopyTransaction(destinationUri, itemTypeOfDestinationItem, destinationFolderUriString, dataItemSource, overwrite,
        removeRedirectInfo, out detailCopyAuditTrailMessage);
    }

    /// <summary>
    /// Succeeds only if the item is not read-only, the user holds the item's delete privilege and
    /// the parent's modify privilege, and the item then reports Deleted; any failed check returns
    /// false without attempting the delete.
    /// </summary>
    public bool Delete(IDataItem dataItem)
    {
      bool deleteWasSucceessful;
      bool isReadOnly = IsReadOnly(dataItem);

      // Both privilege ids are fetched before the gate, so they are computed even for read-only
      // items.
      string privilegeIdToDelete = AccessCheck.GetPrivilegeId(dataItem, AccessCheck.PrivilegedOperation.Delete);
      string privilegeIdToModifyParent = AccessCheck.GetPrivilegeId(dataItem.Parent, AccessCheck.PrivilegedOperation.Modify);

      if (!isReadOnly && CheckPrivilege(dataItem, privilegeIdToDelete) && CheckPrivilege(dataItem.Parent, privilegeIdToModifyParent))
      {
        dataItem.Delete();
        deleteWasSucceessful = dataItem.Deleted;
      }
      else
      {
        deleteWasSucceessful = false;
      }
      return deleteWasSucceessful;
    }

    /// <summary>
    /// A null duplicate counts as removed, so callers can proceed with the copy; otherwise the
    /// result is whatever Delete reports.
    /// </summary>
    public bool IsDuplicateItemRemoved(IParentItem parentItem, IDataItem duplicateItem, IDataItem validatedSourceItem)
    {
      bool isDataItemRemoved = true;
      if (duplicateItem != null)
      {
        TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture, "Delete duplicate item for {0} in {1}", validatedSourceItem.Url, parentItem.Url));
        isDataItemRemoved = Delete(duplicateItem);
      }
      else
      {
        TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture, "No duplicate item found for {0} in {1}", validatedSourceItem.Url, parentItem.Url));
      }
      return isDataItemRemoved;
    }

    /// <summary>
    /// Throws MissingParentItemException when the resolved item is not an IParentItem, so callers
    /// never receive null.
    /// </summary>
    public IParentItem GetOrCreateParentItem(string validUnescapedChromeleonUrl)
    {
      IParentItem parentItem = GetParentItem(validUnescapedChromeleonUrl);

      if (parentItem == null)
      {
        throw new MissingParentItemException(string.Format(CultureInfo.CurrentCulture, Resources.ErrorParentItemCreation, validUnescapedChromeleonUrl));
      }
      return parentItem;
    }

    /// <summary>
    /// Any failure, including Delete returning false, is logged and rethrown as
    /// OldDataItemLeftException carrying the source URL.
    /// </summary>
    public void RunDeleteTransaction(IDataItem dataItemSource)
    {
      try
      {
        if (IsOnline(dataItemSource.Url))
        {
          string auditTrailMessageText;
          using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
          {
            // Throwing here leaves the scope without going through CompleteAndLogScope; a
            // TransactionScope disposed without Complete rolls back.
            if (!Delete(dataItemSource))
            {
              throw new Exception(string.Format(CultureInfo.CurrentCulture, Resources.ErrorDeleteDataItem, dataItemSource.Url));
            }

            TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

            auditTrailMessageText = TaskInterpreterLogHelper.CompleteAndLogScope("Delete", transactionScope);
          }
          // The UTC timestamp in universal sortable format is appended only after the scope is
          // disposed, so it records when the transaction ended.
          auditTrailMessageText = string.Format("{0} - {1}", auditTrailMessageText, DateTime.Now.ToUniversalTime().ToString("u"));
          TaskInterpreterLogHelper.LogInfo(auditTrailMessageText);
          TaskInterpreterLogHelper.LogInfo(dataItemSource.Url + " deleted.");
        }
      }
      catch (Exception ex)
      {
        TaskInterpreterLogHelper.LogError(ex);

        throw new OldDataItemLeftException(dataItemSource.Url.ToString(), ex);
      }
    }

    /// <summary>
    /// Returns true exactly when Delete would refuse on its gate: read-only item, missing delete
    /// privilege on the item, or missing modify privilege on the parent. The elapsed times of each
    /// lookup are logged.
    /// </summary>
    public bool HasMissingPrivileges(IDataItem dataItemSource)
    {
      Stopwatch stopwatch = new Stopwatch();
      stopwatch.Start();
      string privilegeIdToDeleteSource = AccessCheck.GetPrivilegeId(dataItemSource, AccessCheck.PrivilegedOperation.Delete);
      stopwatch.Stop();
      TaskInterpreterLogHelper.LogInfo(string.Format("**** Time to get privilege id - delete: {0}ms", stopwatch.ElapsedMilliseconds));

      stopwatch.Reset();
      stopwatch.Start();
      string privilegeIdToModifyParent = AccessCheck.GetPrivilegeId(dataItemSource.Parent, AccessCheck.PrivilegedOperation.Modify);
      stopwatch.Stop();
      TaskInterpreterLogHelper.LogInfo(string.Format("**** Time to get privilege id - modify: {0}ms", stopwatch.ElapsedMilliseconds));

      return IsReadOnly(dataItemSource) || !CheckPrivilege(dataItemSource, privilegeIdToDeleteSource) ||
             !CheckPrivilege(dataItemSource.Parent, privilegeIdToModifyParent);
    }

    /// <summary>
    /// Acquires the temporary lock on a single item, first revoking existing locks recursively when
    /// asked.
    /// </summary>
    public void RequestTemporaryLock(IDataItem dataItem, bool revokeOldLock, ActionType actionType)
    {
      bool ignoreCommunicationErrors = false;

      // Errors are logged rather than thrown, so the lock state read below decides the outcome.
      m_ItemCacheExtension.Check(dataItem.Url);

      try
      {
        if (revokeOldLock)
        {
          LockingComponent.RevokeLocksRecursive(new List<IDataItem>(new[] { dataItem }));
        }

        LockingComponent.RequestLocks(null, new List<IDataItem>(new[] { dataItem }));
      }
      catch (DataVaultServiceException dataVaultServiceException)
      {
        // Only a CommunicationException data vault error marks the failure as a communication
        // error; other data vault errors fall through to the lock state checks.
        ignoreCommunicationErrors = (dataVaultServiceException.DataVaultError == DataVaultError.CommunicationException) ||
                                    (dataVaultServiceException.DataVaultError == DataVaultError.CommunicationException);
        TaskInterpreterLogHelper.LogError(dataVaultServiceException);
      }
      catch (TimeoutException timeoutException)
      {
        ignoreCommunicationErrors = true;
        TaskInterpreterLogHelper.LogError(timeoutException);
      }
      catch (Exception ex)
      {
        TaskInterpreterLogHelper.LogError(ex);
      }

      // A communication error is tolerated only if LockingComponent.IgnoreCommunicationErrors
      // agrees for this item; the method then returns without verifying any lock.
      if (ignoreCommunicationErrors && LockingComponent.IgnoreCommunicationErrors(dataItem))
      {
        return;
      }

      ILockStatus lockStatus = dataItem.LockStatus;
      if (lockStatus.CurrentState == LockableItemStates.Locked || lockStatus.CurrentState == LockableItemStates.LockedRecursive)
      {
        // temp lock already acquired (the recursive lock requested above is held by this instance)
        return;
      }
      // A lock held by another instance that belongs to this machine and logged-on user is retried
      // once with revokeOldLock set. The second pass throws instead of recursing again, so
      // recursion depth is at most one.
      if (lockStatus.CurrentState == LockableItemStates.LockedByOtherInstance)
      {
        if (IsThisLocalScheduler(lockStatus))
        {
          if (!revokeOldLock)
          {
            RequestTemporaryLock(dataItem, true, actionType);
            return;
          }
          throw new IsAlreadyLockException(string.Format(CultureInfo.CurrentCulture, Resources.PDS09_ErrorReacquireTempLock, dataItem.Url,
            actionType == ActionType.Download ? Resources.downloadProcedure : Resources.uploadProcedure));
        }
        throw new IsAlreadyLockException(string.Format(CultureInfo.CurrentCulture, Resources.PDS08_IsAlreadyLocked, dataItem.Url,
          lockStatus.OtherInstance.UserName, lockStatus.OtherInstance.HostName));
      }
      // Any other state, such as None after a failed request, is reported as already locked.
      throw new IsAlreadyLockException(string.Format(CultureInfo.CurrentCulture, Resources.IsAlreadyLockedSimple, dataItem.Url));
    }

    /// <summary>
    /// Releases the item's lock and requires its state to become None afterwards; otherwise
    /// ReleaseTemporaryLockException is thrown.
    /// </summary>
    public void TryReleaseTemporaryLock(IDataItem dataItemSource)
    {
      try
      {
        LockingComponent.ReleaseLocks(new List<IDataItem>(new[] { dataItemSource }));

        if (dataItemSource.LockStatus.CurrentState != LockableItemStates.None)
        {
          throw new ReleaseTemporaryLockException(string.Format(CultureInfo.CurrentCulture, Resources.PDS10_ErrorReleasingTempLock, dataItemSource.Url));
        }
      }
      catch (DataVaultServiceException dataVaultServiceException)
      {
        // Only the CommunicationException error is swallowed after logging; any other data vault
        // error becomes ReleaseTemporaryLockException.
        bool ignoreCommunicationErrors = (dataVaultServiceException.DataVaultError == DataVaultError.CommunicationException) ||
                                         (dataVaultServiceException.DataVaultError == DataVaultError.CommunicationException);
        TaskInterpreterLogHelper.LogError(dataVaultServiceException);
        if (!ignoreCommunicationErrors)
        {
          throw new ReleaseTemporaryLockException(string.Format(CultureInfo.CurrentCulture, Resources.PDS10_ErrorReleasingTempLock,
            dataItemSource.Url));
        }
      }
      catch (TimeoutException timeoutException)
      {
        // communication error
        TaskInterpreterLogHelper.LogError(timeoutException);
      }
    }

    /// <summary>
    /// Returns null when a check fails, when IsParentItemLocked returns false, or when the
    /// duplicate may not be replaced; later stages run only on a non-null copy. Each stage commits
    /// in its own scope, so a failure in a later stage does not undo the copy.
    /// </summary>
    private IDataItem RunCopyTransaction(Uri destinationUri, ItemType itemTypeOfDestinationItem, string destinationFolderUriString, IDataItem sourceItem,
      CopyOptions overwrite, bool removeRedirectInfo, out string detailCopyAuditTrailMessage)
    {
      IDataItem copiedItem = null;
      detailCopyAuditTrailMessage = null;

      if (IsOnline(sourceItem.Url) && IsOnline(new Uri(destinationFolderUriString)))
      {
        using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
        {
          // Parent creation runs inside the copy scope, so it commits or rolls back together with
          // the copy.
          IParentItem parentItem = GetOrCreateParentItem(destinationFolderUriString);

          LockingIdentity lockingIdentityOfParentItem;

          if (ActionHandlerUtil.IsParentItemLocked(out lockingIdentityOfParentItem))
          {
            ItemSignature targetItemSignature = ActionHandlerUtil.GetTargetItemSignature(sourceItem, destinationUri, itemTypeOfDestinationItem);
            // The duplicate is found by the signature the copied item would have in the target
            // folder.
            IDataItem duplicateItem = ActionHandlerUtil.GetDuplicateItem(parentItem, targetItemSignature);

            // CanBeOverwritten may already delete the duplicate inside this scope before the
            // recursive copy.
            if (CanBeOverwritten(parentItem, sourceItem, duplicateItem, overwrite))
            {
              TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture, "Copy {0}  to {1}", sourceItem.Url, parentItem.Url));
              copiedItem = sourceItem.CopyTo(parentItem, Data.CopyOptions.Recursive);
            }
            else
            {
              TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture, "Do not overwrite {0}.", sourceItem.Url));
            }
          }

          TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

          detailCopyAuditTrailMessage = TaskInterpreterLogHelper.CompleteAndLogScope("Copy", transactionScope);
        }
        // both operations are separately commited so the following operations do not influence the copy operation
        detailCopyAuditTrailMessage = string.Format(CultureInfo.CurrentCulture, "{0} - {1}", detailCopyAuditTrailMessage, DateTime.Now.ToUniversalTime().ToString("u"));
        TaskInterpreterLogHelper.LogInfo(detailCopyAuditTrailMessage);
      }

      // Audit text from the signature stage replaces the copy audit message; the redirect and
      // read-only stages only log theirs.
      if (copiedItem != null)
      {
        if (removeRedirectInfo && IsOnline(copiedItem.Url))
        {
          string auditTrailMessageText;
          using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
          {
            RemoveRedirectionOfSequenceItemIfExists(copiedItem);

            TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

            auditTrailMessageText = TaskInterpreterLogHelper.CompleteAndLogScope("Remove Redirect Info", transactionScope);
          }
          auditTrailMessageText = string.Format(CultureInfo.CurrentCulture, "{0} - {1}", auditTrailMessageText, DateTime.Now.ToUniversalTime().ToString("u"));
          TaskInterpreterLogHelper.LogInfo(auditTrailMessageText);
        }

        if (copiedItem != null && IsOnline(copiedItem.Url))
        {
          ISequence sourceSequence = sourceItem as ISequence;
          if (sourceSequence != null)
          {
            string auditTrailMessageText;
            // Returns true when the Chromeleon6 signature had to be removed, which requests a
            // read-only copy.
            bool lockState = UpdateOrRemoveChromeleon6Signature(sourceSequence, copiedItem, out auditTrailMessageText);

            if (auditTrailMessageText != null)
            {
              detailCopyAuditTrailMessage = auditTrailMessageText;
            }

            // A self-locked source forces the copy to be read-only regardless of the signature
            // result. Example: signature updated gives false, but SelfLocked source gives true.
            lockState = sourceSequence.SelfLocked ? true : lockState;

            // The lock flag is written in its own transaction only when it differs from the copy's
            // current state.
            if (lockState != copiedItem.Locked)
            {
              using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
              {
                ((ISequence)copiedItem).Locked = lockState;

                TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                auditTrailMessageText = TaskInterpreterLogHelper.CompleteAndLogScope("Set read-only flag ", transactionScope);
              }
              auditTrailMessageText = string.Format(CultureInfo.CurrentCulture, "{0} - {1}", auditTrailMessageText, DateTime.Now.ToUniversalTime().ToString("u"));
              TaskInterpreterLogHelper.LogInfo(auditTrailMessageText);
            }
          }
        }
      }
      return copiedItem;
    }

    /// <summary>
    /// Applies only when the source item's underlying data source is Chromeleon6 and the copy is
    /// signable with a signature status other than None. In every other case it returns false and
    /// leaves the message null.
    /// </summary>
    private static bool UpdateOrRemoveChromeleon6Signature(IDataItem sourceItem, IDataItem createDataItem, out string auditTrailMessageText)
    {
      auditTrailMessageText = null;

      if (sourceItem.DataSource.DataSource.Type != DataSourceType.Chromeleon6)
      {
        return false;
      }

      ISignableItem targetSignableItem = createDataItem as ISignableItem;
      if (targetSignableItem == null)
      {
        return false;
      }
      if (targetSignableItem.ElectronicSignature.Status == SignatureStatus.None)
      {
        return false;
      }

      var cm6SignatureUpdater = new Chromeleon6SignatureUpdater();

      try
      {
        // If updating (invalidating) the signature throws, the error is logged and the signature
        // is removed instead.
        cm6SignatureUpdater.UpdateSignature(sourceItem, targetSignableItem, SignatureOption.InvalidateSignature);
      }
      catch (Exception ex)
      {
        TaskInterpreterLogHelper.LogError(ex);
        cm6SignatureUpdater.RemoveSignature(targetSignableItem);
      }

      // An updated signature keeps the copy writable (false); a removed signature returns true, so
      // the caller sets the copy read-only.
      if (cm6SignatureUpdater.AnySignatureUpdated)
      {
        TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.InvariantCulture, "{0} - {1}", "Updated electronic signature",
          DateTime.Now.ToUniversalTime().ToString("u")));
        auditTrailMessageText = string.Format(CultureInfo.CurrentCulture, Resources.Info_Copy_SignedCm6Sequence_UpdateSignature, createDataItem);
        return false;
      }

      TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.InvariantCulture, "{0} - {1}", "Removed electronic signature", DateTime.Now.ToUniversalTime().ToString("u")));
      auditTrailMessageText = string.Format(CultureInfo.CurrentCulture, Resources.Info_Copy_SignedCm6Sequence_RemovedSignature, createDataItem);
      return true;
    }

    /// <summary>
    /// Runs under the shared TaskEngine.CreatePathLock so concurrent tasks do not create the same
    /// folder path at once. The data vault is reloaded first, so GetOrCreateItem sees current
    /// contents.
    /// </summary>
    private IParentItem GetParentItem(string validUnescapedChromeleonUrl)
    {
      Uri parentItemUri;

      lock (TaskEngine.CreatePathLock)
      {
        parentItemUri = new Uri(validUnescapedChromeleonUrl);

        Reload(parentItemUri.GetDataVaultUrl());

        // Returns null when the item at that URI is not a parent item.
        return GetOrCreateItem(parentItemUri) as IParentItem;
      }
    }

    /// <summary>
    /// Redirect info is cleared only for sequences, and only when the data source's present schema
    /// version is strictly greater than the version given here. Older schemas are only logged, and
    /// non-sequence items are skipped silently.
    /// </summary>
    private static void RemoveRedirectionOfSequenceItemIfExists(IDataItem createDataItem)
    {
      if (createDataItem.DataSource.PresentSchemaVersion > new Version(7, 1, 0, 685))
      {
        if (createDataItem is ISequence)
        {
          ClearRedirectionInfoOfTargetItem(createDataItem);
        }
      }
      else
      {
        TaskInterpreterLogHelper.LogInfo(string.Format("Can't reset redirection info for {0}", createDataItem.Url));
      }
    }

    /// <summary>
    /// Nothing changes unless an original or redirect URL is set; then all five redirect fields are
    /// reset together.
    /// </summary>
    private static void ClearRedirectionInfoOfTargetItem(IDataItem targetItem)
    {
      if ((null != targetItem.RedirectInfo.OriginalUrl) || (null != targetItem.RedirectInfo.RedirectUrl))
      {
        TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture, "Release permanent lock Original={0}, Redirection={1}, User={2}",
          targetItem.RedirectInfo.OriginalUrl, targetItem.RedirectInfo.RedirectUrl, targetItem.RedirectInfo.User == null ? String.Empty : targetItem.RedirectInfo.User.Name));

        targetItem.RedirectInfo.OriginalUrl = null;
        targetItem.RedirectInfo.RedirectUrl = null;
        targetItem.RedirectInfo.User = null;
        targetItem.RedirectInfo.OriginalItemId = Guid.Empty;
        targetItem.RedirectInfo.RedirectedItemId = Guid.Empty;
      }
    }

    /// <summary>
    /// Returns true when no duplicate exists. With a duplicate, DoNotTransfer gives false, and
    /// CopyIfNewer requires a newer source or subitem. Any other option overwrites, and the result
    /// is true only if Delete actually removes the duplicate.
    /// </summary>
    private bool CanBeOverwritten(IParentItem parentItem, IDataItem dataItemSource, IDataItem duplicateItem, CopyOptions overwriteOptions)
    {
      bool canBeOverwritten = true;
      if (duplicateItem != null)
      {
        bool willOverwriteDuplicate = overwriteOptions != CopyOptions.DoNotTransfer;
        if (overwriteOptions == CopyOptions.CopyIfNewer)
        {
          // An item's last update is its log entry's start time plus duration; a missing entry
          // counts as DateTimeOffset.MinValue, which makes it the oldest possible.
          DateTimeOffset lastUpdateDuplicate = duplicateItem.LastUpdateLogEntry == null ? DateTimeOffset.MinValue :
            duplicateItem.LastUpdateLogEntry.StartTime + duplicateItem.LastUpdateLogEntry.Duration;
          DateTimeOffset lastUpdateSourceItem = dataItemSource.LastUpdateLogEntry == null ? DateTimeOffset.MinValue :
            dataItemSource.LastUpdateLogEntry.StartTime + dataItemSource.LastUpdateLogEntry.Duration;

          DateTimeOffset lastUpdateSubitem = FindNewerSubitem(dataItemSource as IParentItem, lastUpdateDuplicate);
          // Example: duplicate started 09:58 and took 2 minutes (10:00); source ended 09:50, but
          // one child ended 10:05, so the duplicate is overwritten.
          willOverwriteDuplicate = lastUpdateSourceItem > lastUpdateDuplicate || lastUpdateSubitem > lastUpdateDuplicate;

          TaskInterpreterLogHelper.LogInfo(willOverwriteDuplicate ?
            string.Format(CultureInfo.CurrentCulture, "Duplicate item '{2}' in '{1}' is older than '{0}'", dataItemSource.Url, parentItem.Url, duplicateItem.Name) :
            string.Format(CultureInfo.CurrentCulture, "Duplicate item '{2}' in '{1}' is newer than '{0}'", dataItemSource.Url, parentItem.Url, duplicateItem.Name));
        }
        TaskInterpreterLogHelper.LogInfo(willOverwriteDuplicate
          ? string.Format(CultureInfo.CurrentCulture, "Delete duplicate item for {0} in {1}", dataItemSource.Url, parentItem.Url)
          : string.Format(CultureInfo.CurrentCulture, "Duplicate item found for {0} in {1}", dataItemSource.Url, parentItem.Url));

        canBeOverwritten = willOverwriteDuplicate && Delete(duplicateItem);
      }
      else
      {
        TaskInterpreterLogHelper.LogInfo(string.Format(CultureInfo.CurrentCulture, "No duplicate item found for {0} in {1}", dataItemSource.Url, parentItem.Url));
      }
      return canBeOverwritten;
    }

    /// <summary>
    /// Depth-first search that returns the first subitem time later than the threshold, not the
    /// latest one. It returns MinValue for a null or non-parent item, or when no subitem is newer.
    /// </summary>
    private static DateTimeOffset FindNewerSubitem(IParentItem dataItemSource, DateTimeOffset lastUpdateDuplicate)
    {
      if (dataItemSource == null)
      {
        return DateTimeOffset.MinValue;
      }

      foreach (IDataItem dataItem in dataItemSource.Children)
      {
        // Children without a log entry are not compared but are still searched when they are
        // parents.
        if ((dataItem.LastUpdateLogEntry != null))
        {
          DateTimeOffset lastUpdateSubitem = dataItem.LastUpdateLogEntry.StartTime + dataItem.LastUpdateLogEntry.Duration;
          if (lastUpdateSubitem > lastUpdateDuplicate)
          {
            return lastUpdateSubitem;
          }
        }
        if (dataItem is IParentItem)
        {
          DateTimeOffset lastUpdateSubitem = FindNewerSubitem(dataItem as IParentItem, lastUpdateDuplicate);
          if (lastUpdateSubitem > lastUpdateDuplicate)
          {
            return lastUpdateSubitem;
          }
        }
      }
      return DateTimeOffset.MinValue;
    }

    /// <summary>
    /// An empty or null privilege id counts as granted. Only MissingPrivilegeException turns into
    /// false; other exceptions from the check propagate.
    /// </summary>
    private static bool CheckPrivilege(IDataItem dataItem, string privilegeId)
    {
      bool hasPrivilege = true;
      Stopwatch stopwatch = new Stopwatch();
      stopwatch.Start();
      if (!string.IsNullOrEmpty(privilegeId))
      {
        try
        {
          AccessCheck.CheckPrivilege(dataItem, privilegeId);
        }
        catch (MissingPrivilegeException missingPrivilegeException)
        {
          TaskInterpreterLogHelper.LogError(missingPrivilegeException);
          hasPrivilege = false;
        }
      }
      stopwatch.Stop();
      TaskInterpreterLogHelper.LogInfo(string.Format("**** Time to check privilege id - {1}: {0}ms", stopwatch.ElapsedMilliseconds, privilegeId));
      return hasPrivilege;
    }

    private static bool IsReadOnly(IDataItem dataItem)
    {
      Stopwatch stopwatch = new Stopwatch();
      stopwatch.Start();

      // Because && binds tighter than ||, this reads: parent exists and is locked, or item is
      // deleted, or data source exists and is Chromeleon6. So every Chromeleon6 item counts as
      // read-only.
      bool isReadOnly = dataItem.Parent != null &&
                        dataItem.Parent.Locked ||
                        dataItem.Deleted ||
                        dataItem.DataSource != null && dataItem.DataSource.Type == DataSourceType.Chromeleon6;
      stopwatch.Stop();
      TaskInterpreterLogHelper.LogInfo(string.Format("**** Time to check is read-only: {0}ms", stopwatch.ElapsedMilliseconds));

      return isReadOnly;
    }

    /// <summary>
    /// Matches only when the lock holder's host equals this machine name, ignoring case, and its
    /// user id equals the logged-on user's id; the same user on another host does not match.
    /// </summary>
    private static bool IsThisLocalScheduler(ILockStatus lockStatus)
    {
      if (lockStatus.OtherInstance.HostName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase) &&
          LogonData.LoggedOnUser.Id.Equals(lockStatus.OtherInstance.UserId))
      {
        return true;
      }
      return false;
    }
  }
}
