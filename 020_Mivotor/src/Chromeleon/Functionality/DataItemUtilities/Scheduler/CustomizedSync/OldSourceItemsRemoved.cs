/*
 * Sync step that deletes each online item on OldSourceItemList from its store, one transaction per
 * item. A failing delete is logged and reported through the audit-trail event, and the loop goes
 * on. After the loop, any failure makes the step throw instead of calling Workflow.Transform; a
 * run without failures logs the counts and moves on.
 */
using System;
using System.Transactions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    internal class OldSourceItemsRemoved : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public CustomizedSyncStatus Name
        {
            get { return CustomizedSyncStatus.OldSourceItemsRemoved; }
        }

        
        public void Transform()
        {
            var isMachineError = false;
            var maxCount = Machine.OldSourceItemList.Count;

            TaskInterpreterLogHelper.LogInfo(string.Format("Starting removing {0} old items.", maxCount));
            var countSuccess = 0;
            var countError = 0;
            foreach (var item in Machine.OldSourceItemList)
            {
                try
                {
                    // Offline items are skipped without being counted, so OK plus ERROR can fall
                    // short of MAX.
                    if (Machine.ItemCacheAdapter.IsOnline(item.Url))
                    {
                        string transactionScopeCompletedLogEntry;
                        // Each deletion runs in its own RequiresNew scope, so a later failure does
                        // not undo deletions already completed.
                        using (var transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                        {
                            item.Delete();
                            // Transaction.Current here is the scope just opened, so the call
                            // applies to this deletion's transaction only.
                            Mivotor.Chromeleon.Data.TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                            transactionScopeCompletedLogEntry = TaskInterpreterLogHelper.CompleteAndLogScope("Customized Sync Remove Old Item", transactionScope);
                        }

                        transactionScopeCompletedLogEntry = string.Format("{0} - {1}", transactionScopeCompletedLogEntry, DateTime.Now.ToUniversalTime().ToString("u"));
                        TaskInterpreterLogHelper.LogInfo(transactionScopeCompletedLogEntry);
                        countSuccess += 1;
                        Machine.InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.RemoveSuccess, item.Url)));
                        TaskInterpreterLogHelper.LogInfo("Remove " + item.Name + " OK.");
                    }
                }
                catch (Exception ex)
                {
                    isMachineError = true;
                    countError += 1;
                    // Unlike the copy step, the exception message is put into the audit-trail
                    // text.
                    Machine.InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.RemoveError, item.Url, ex.Message)));
                    TaskInterpreterLogHelper.LogInfo("Remove " + item.Name + " ERROR.");
                    TaskInterpreterLogHelper.LogError(ex);
                }
            }
            // Counts are logged before the throw, since the throw skips the logging below. This
            // Exception is not added to Machine.Exceptions.
            if (isMachineError)
            {
                WriteLogInfo(countSuccess, countError, maxCount);
                throw new Exception(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ErrorRemoveAtLeastOneItemCouldNotBeRemoved, Machine.ItemTypeId, Machine.SourceItem));
            }
            WriteLogInfo(countSuccess, countError, maxCount);
            Workflow.Transform(this);
        }

        #endregion

        private static void WriteLogInfo(int countSuccess, int countError, int maxCount)
        {
            TaskInterpreterLogHelper.LogInfo(string.Format("REMOVE OLD ITEMS OK {0}, ERROR {1}, MAX {2}", countSuccess, countError, maxCount));
        }
    }
}
