/*
 * SmartX step that copies the loaded startup base method into the target under
 * UniqueSmartXStartupBaseMethodName and points SmartXInstrumentMethodUrl in the settings at the
 * copy. It then logs, reports success through the audit-trail event and calls Workflow.Transform.
 * If the target or the base method is not online, nothing happens and Workflow.Transform is not
 * called.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Transactions;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.AdditionalSettings;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
    internal class ItemCopied : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public SmartXSyncStatus Name
        {
            get { return SmartXSyncStatus.ItemCopied; }
        }

        public void Transform()
        {
            if (Machine.ItemCacheAdapter.IsOnline(Machine.TargetItem.Url) && Machine.ItemCacheAdapter.IsOnline(Machine.SmartXStartupBaseMethod.Url))
            {
                string transactionScopeCompletedLogEntry;
                IDataItem copiedSmartXStartupBaseMethod;
                // RequiresNew keeps the copy apart from any ambient transaction. TimeSpan.MaxValue
                // asks for the longest timeout the transaction manager allows.
                using (var transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    copiedSmartXStartupBaseMethod = Machine.SmartXStartupBaseMethod.CopyTo(Machine.TargetItem, Machine.UniqueSmartXStartupBaseMethodName);
                    // AdditionalSettings must be a SmartXSettings here; any other type makes this
                    // cast yield null, and the next line then throws.
                    var smartXSettings = Machine.CustomizedSyncParameters.AdditionalSettings as Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.AdditionalSettings.SmartXSettings;
                    smartXSettings.SmartXInstrumentMethodUrl = copiedSmartXStartupBaseMethod.Url;
                    // Transaction.Current is the scope opened above.
                    TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

                    transactionScopeCompletedLogEntry = TaskInterpreterLogHelper.CompleteAndLogScope("Customized Sync SmartX Copy", transactionScope);
                }

                transactionScopeCompletedLogEntry = string.Format("{0} - {1}", transactionScopeCompletedLogEntry, DateTime.Now.ToUniversalTime().ToString("u"));
                TaskInterpreterLogHelper.LogInfo(transactionScopeCompletedLogEntry);
                Machine.InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(string.Format(CultureInfo.CurrentCulture, Resources.CopySuccess, Machine.SmartXStartupBaseMethod.Url, copiedSmartXStartupBaseMethod.Url)));
                TaskInterpreterLogHelper.LogInfo(copiedSmartXStartupBaseMethod.Url + " OK.");

                Workflow.Transform(this);
            }
        }

        #endregion
    }
}
