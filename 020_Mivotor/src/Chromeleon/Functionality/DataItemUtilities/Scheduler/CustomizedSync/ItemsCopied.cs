/*
 * Sync step that copies each item on CopyItemList to the target, each in its own transaction, and
 * replaces any target item with the same CopiedId. A failing item is logged, reported through the
 * audit-trail event and recorded in CopyErrorItemList, and the loop goes on. After the loop, one
 * CopyException is added to Machine.Exceptions if anything failed, and the step still calls
 * Workflow.Transform.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Transactions;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    internal class ItemsCopied : ICustomizedSyncStatus
    {
        
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public CustomizedSyncStatus Name
        {
            get { return CustomizedSyncStatus.ItemsCopied; }
        }

        
        public void Transform()
        {
            var isMachineError = false;
            var maxCount = Machine.CopyItemList.Count;
            TaskInterpreterLogHelper.LogInfo(string.Format("Starting copying {0} items.", maxCount));
            // Skipped items raise neither counter, so OK plus ERROR can be below MAX: with 5
            // items, one offline and one failing, the log reads OK 3, ERROR 1, MAX 5.
            var countSuccess = 0;
            var countError = 0;
            foreach (var item in Machine.CopyItemList)
            {
                try
                {
                    // The source and the target must both be online, and the item must not be an
                    // ignored injection. Otherwise the item is skipped silently, with no audit
                    // message and no entry in CopyErrorItemList.
                    if (Machine.ItemCacheAdapter.IsOnline(item.Url) && Machine.ItemCacheAdapter.IsOnline(Machine.TargetItem.Url) && IsIgnoredInjection(item) == false)
                    {
                        string transactionScopeCompletedLogEntry;
                        // RequiresNew gives each item a transaction of its own, apart from any
                        // ambient one. TimeSpan.MaxValue asks for the longest timeout the
                        // transaction manager allows.
                        using (var transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                        {
                            // ReSharper disable CanBeReplacedWithTryCastAndCheckForNull
                            if (Machine.TargetItemList.ContainsKey(item.CopiedId) == false)
                            {
                                // An audit trail whose CopiedId is not on the target can still
                                // clash by name with one of the target folder's instrument audit
                                // trails. The Count check skips the lookup when the folder has
                                // none.
                                if(item is IAuditTrail && Machine.TargetItem is IFolder && ((IFolder)Machine.TargetItem).InstrumentAuditTrails.Count > 0 && ((IFolder)Machine.TargetItem).InstrumentAuditTrails.ContainsKey(item.Name))
                                {
                                    var ia = ((IFolder)Machine.TargetItem).InstrumentAuditTrails[item.Name];
                                    // The same name with a different CopiedId is treated as a
                                    // conflict. The exception thrown here is caught below, counts
                                    // this item as an error and leaves the existing audit trail
                                    // undeleted.
                                    if(ia.CopiedId.Equals(item.CopiedId) == false)
                                    {
                                        Machine.InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.InstrumentAuditTrailAlreadyExists, item.Name, Machine.TargetItem)));
                                        throw new Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ErrorInstrumentAuditTrailAlreadyExists, item.Name, Machine.TargetItem, item.CopiedId, ia.CopiedId));
                                    }
                                    // The same name with the same CopiedId means the old audit
                                    // trail is deleted inside this scope before the copy is
                                    // written.
                                    ia.Delete();
                                }
                                item.CopyTo(Machine.TargetItem);
                            }
                            else
                            {
                                // The target already holds an item with this CopiedId, so it is
                                // deleted and copied afresh, both inside the same scope.
                                Machine.TargetItemList[item.CopiedId].Delete();
                                item.CopyTo(Machine.TargetItem);
                            }
                            // ReSharper restore CanBeReplacedWithTryCastAndCheckForNull
                            transactionScopeCompletedLogEntry = TaskInterpreterLogHelper.CompleteAndLogScope("Customized Sync Copy", transactionScope);
                        }
                        // Appends the current UTC time in the "u" format (yyyy-MM-dd HH:mm:ssZ) to
                        // the entry returned for the scope.
                        transactionScopeCompletedLogEntry = string.Format("{0} - {1}", transactionScopeCompletedLogEntry, DateTime.Now.ToUniversalTime().ToString("u"));
                        TaskInterpreterLogHelper.LogInfo(transactionScopeCompletedLogEntry);
                        countSuccess += 1;
                        Machine.InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.CopySuccess, item.Url, Machine.TargetItem.Url)));
                        TaskInterpreterLogHelper.LogInfo("Copy " + item.Name + " OK.");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the online checks, the deletes, the copy and the
                    // name-conflict throw above all land here, and the loop carries on with the
                    // next item.
                    isMachineError = true;
                    // Only a DataVaultUnavailabilityException is kept on the machine; when several
                    // occur, the last one overwrites the earlier ones.
                    var dataVaultUnavailabilityException = ex as DataVaultUnavailabilityException;
                    if (dataVaultUnavailabilityException != null)
                    {
                        Machine.DataVaultUnavailabilityException = dataVaultUnavailabilityException;
                    }
                    countError += 1;
                    // Only the key is used: OldSourceItemsWithCopyErrorRemovedFromList filters
                    // OldSourceItemList by this key.
                    Machine.CopyErrorItemList.Add(item.CopiedId, null);
                    Machine.InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.CopyFailed, item.Url, Machine.TargetItem.Url)));
                    TaskInterpreterLogHelper.LogInfo("Copy " + item.Url + " to " + Machine.TargetItem.Url + " failed. ERROR.");
                    TaskInterpreterLogHelper.LogError(ex);
                }
            }
            // Failures are recorded rather than thrown, so Workflow.Transform still runs.
            // OldSourceItemsRemoved, by contrast, throws.
            if (isMachineError)
            {
                Machine.Exceptions.Add(new CopyException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                                       Resources.ErrorCopyAtLeastOneItemCouldNotBeCopied,
                                                                       Machine.SourceItem,
                                                                       Machine.ItemTypeId,
                                                                       Machine.TargetItem)));
            }
            WriteLogInfo(countSuccess, countError, maxCount);
            Workflow.Transform(this);
        }

        #endregion

        /// <summary>
        /// Returns true only for an injection whose status is UnknownSynchronization or
        /// UnknownUnSynchronization; every other item is copied. The int cast maps Status onto
        /// InjectionStatus by its numeric value.
        /// </summary>
        private static bool IsIgnoredInjection(IDataItem dataItem)
        {
            var isIgnored = false;

            if (dataItem is IInjection)
            {
                var injection = dataItem as IInjection;
                var s = (InjectionStatus)(int)injection.Status;
                if (s == InjectionStatus.UnknownSynchronization || s == InjectionStatus.UnknownUnSynchronization)
                {
                    TaskInterpreterLogHelper.LogInfo("Copy " + dataItem.Name + " IGNORED.");
                    isIgnored = true;
                }
            }

            return isIgnored;
        }

        private static void WriteLogInfo(int countSuccess, int countError, int maxCount)
        {
            TaskInterpreterLogHelper.LogInfo(string.Format("CUSTOMIZED SYNC OK {0}, ERROR {1}, MAX {2}", countSuccess, countError, maxCount));
        }
    }
}
