using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
using CopyOptions = Mivotor.Chromeleon.Data.CopyOptions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    /// <summary>
    /// Copies the startup base method of a procedure into a target folder and reports progress as
    /// copied sub items arrive.
    /// </summary>
    internal class DownloadMethodFromEWorkflow : ICopier, ISmartXMethodUrlProvider
    {
        private TaskProgress m_TaskProgress;
        private readonly IDataItem m_ValidatedSourceItem;
        private IDataItem m_TargetItem;
        private SortedDictionary<Guid, bool> m_CopyIdsToWatch;
        private Uri m_OriginalBasemethodUrl;

        public DownloadMethodFromEWorkflow(IDataItem validatedSourceItem)
        {
            m_ValidatedSourceItem = validatedSourceItem;
        }

        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        public Uri OriginalBasemethodUrl
        {
            get { return m_OriginalBasemethodUrl; }
        }

        public Uri XVaultUrl
        {
            // Null until Copy has produced a target item.
            get { return m_TargetItem != null ? m_TargetItem.Url : null; }
        }

        private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            EventHandler<AuditTrailEventArgs> handler = AuditTrailMessageChanged;
            if (handler != null) handler(this, e);
        }

        public IDataItem Copy(string targetUrl)
        {
            InitializeTaskProgress();

            // ----------------------------------------
            // PROCEDURE TO START THE METHOD TRANSFER:
            // ----------------------------------------
            IParentItem t_TargetFolder = null;
            string t_LogMessage = string.Empty;
            // if folder doesn't exists within the XData Vault
            // then create it before the copy process.
            if (ItemCacheAdapter.IsOnline(new Uri(targetUrl)))
            {
                // The lock serializes path creation across tasks. RequiresNew commits the folder
                // on its own, even if the later copy scope fails.
                lock (TaskEngine.CreatePathLock)
                {
                    using (var createParentScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                    {
                        // Reload first so GetOrCreateItem sees folders that other processes have
                        // created.
                        ItemCacheAdapter.Reload(new Uri(targetUrl).GetDataVaultUrl());
                        t_TargetFolder = ItemCacheAdapter.GetOrCreateItem(new Uri(targetUrl)) as IParentItem;
                        TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                        t_LogMessage = TaskInterpreterLogHelper.CompleteAndLogScope("SmartX Create Parent if not exists", createParentScope);
                    }
                }

                t_LogMessage = string.Format("{0} - {1}", t_LogMessage, DateTime.Now.ToUniversalTime().ToString("u"));
                TaskInterpreterLogHelper.LogInfo(t_LogMessage);
            }

            // after parent folder is ensured to exist, 
            // start the copy of eWorkflow's basemethod folder to XData Vault
            if (t_TargetFolder != null && ItemCacheAdapter.IsOnline(m_ValidatedSourceItem.Url) && ItemCacheAdapter.IsOnline(t_TargetFolder.Url))
            {
                using (var copyScope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    // An as-cast followed by an unchecked call: the validated source must be an
                    // IProcedure or this line throws.
                    var procedure = m_ValidatedSourceItem as IProcedure;

                    m_OriginalBasemethodUrl = procedure.GetSmartStartupBaseMethod();
                    if (m_OriginalBasemethodUrl != null)
                    {
                        // we have to determine the name and (existence of) instrument mehtod
                        // to be copied.
                        var basemethodItem = ItemCacheAdapter.GetItem(OriginalBasemethodUrl);
                        // Only the base method's own CopiedId is watched, so at most one progress
                        // step comes from the callbacks.
                        m_CopyIdsToWatch.Add(basemethodItem.CopiedId, false);

                        // The name is computed inside the copy scope so that it matches the folder
                        // contents at copy time.
                        string instrumentMethodName = GetUniqueNameForInstrumentMethod(t_TargetFolder);

                        // copy the instrument method.
                        m_TargetItem = basemethodItem.CopyTo(t_TargetFolder, instrumentMethodName, CopyOptions.None, OnProcessCallback);

                        TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                        // With no base method the scope is never completed and rolls back, and
                        // t_LogMessage keeps the text from the create step.
                        t_LogMessage = TaskInterpreterLogHelper.CompleteAndLogScope("SmartX Copy", copyScope);
                    }

                    // this not nice code represent the gap between the tasks
                    // cm6 and 6.8.
                    // for some reason the copy of subfolders isnt finished until the procedure is copied

                    // the task progress doesnt know, that the task is finished until
                    // the m_OriginalBasemethodUrl is provided.
                    // therefore the last step can never be set to the rest by the UpdateProgress method.
                    // As a workaround this is hack is implemented.
                    if (m_TaskProgress.Current < m_TaskProgress.Max - 1)
                    {
                        m_TaskProgress.Current = m_TaskProgress.Max - 1;
                    }
                }

                t_LogMessage = string.Format("{0} - {1}", t_LogMessage, DateTime.Now.ToUniversalTime().ToString("u"));
                TaskInterpreterLogHelper.LogInfo(t_LogMessage);

                if (m_TaskProgress != null) m_TaskProgress.Current += 1;
            }
            return m_TargetItem;
        }

        /// <summary>
        /// Progress updates run asynchronously on the thread pool so the copy is not blocked.
        /// Returning true lets the copy go on.
        /// </summary>
        private bool OnProcessCallback(IDataItem item)
        {
            Action<IDataItem> onProgressUpdated = UpdateProgress;
            onProgressUpdated.BeginInvoke(item, OnProgressUpdated, onProgressUpdated);

            // continue with the copy.
            return true;
        }

        private static void OnProgressUpdated(IAsyncResult ar)
        {
            if (ar.IsCompleted)
            {
                var resultDelegate = ar.AsyncState as Action<IDataItem>;
                // EndInvoke is needed to release the async call and to rethrow any exception from
                // UpdateProgress.
                resultDelegate.EndInvoke(ar);
            }
        }

        /// <summary>
        /// Static lock: the async callbacks of all instances share it, so updates from different
        /// copies never run at the same time.
        /// </summary>
        private static readonly object LockObject = new object();

        private void UpdateProgress(IDataItem item)
        {
            if (item == null)
            {
                return;
            }

            lock (LockObject)
            {
                // The flag makes each watched item count once, even if several callbacks report
                // it.
                if (m_CopyIdsToWatch.ContainsKey(item.CopiedId) && m_CopyIdsToWatch[item.CopiedId] == false)
                {
                    m_TaskProgress.Current += 1;
                    m_CopyIdsToWatch[item.CopiedId] = true;

                    InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(string.Format(CultureInfo.CurrentCulture, Resources.CopiedSubItem, item.Url), m_TaskProgress));
                }
            }
        }

        public void Complete()
        {
            return;
        }

        public void Revert()
        {
            if (m_TargetItem == null)
            {
                return;
            }

            // Deletes only the copied method. A parent folder created by Copy is left in place.
            ItemCacheAdapter.RunDeleteTransaction(m_TargetItem);
        }

        public bool TreatErrorsAsWarnings
        {
            get { return false; }
        }

        public IItemCacheAdapter ItemCacheAdapter
        {
            get; set;
        }

        /// <summary>
        /// Resets the watch list and progress on every Copy, so the instance can be reused.
        /// </summary>
        private void InitializeTaskProgress()
        {
            m_CopyIdsToWatch = new SortedDictionary<Guid, bool>();

            // we need one more "task to do" to finish smartX, thus
            // the "+ 1" at the end, at the moment we do not know the count of subitens
            // to be copied for the progress so we assume one more step before copying and
            // we deliever the remaining steps after the copy - in this case sub item
            // count * 1
            int stepsToBeDo = 1;
            // Two steps: one for the watched base method and one for finishing. Max is therefore
            // always 2.
            stepsToBeDo++;
            TaskInterpreterLogHelper.LogInfo(String.Format(CultureInfo.CurrentCulture, "Progress steps to be taken: {0} ", stepsToBeDo));

            m_TaskProgress = new TaskProgress { Current = 0, Max = stepsToBeDo };
            InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(Resources.TaskProgressInitialized, m_TaskProgress));
        }

        private string GetUniqueNameForInstrumentMethod(IParentItem targetFolder)
        {
            // ToDictionary throws if two instrument methods share a name, and a child type missing
            // from KnownTypes throws as well.
            var instrumentMethodNameAndUrl = (from dataItem in targetFolder.Children
                                              let childItemTypeId = GetChildItemTypeId(dataItem)
                                              where childItemTypeId == ItemTypeId.InstrumentMethod
                                              select dataItem).ToDictionary(dataItem => dataItem.Name);

            var proposedName = "SmartXStartupBaseMethod";
            long tryCount = 0;
            // Tries "SmartXStartupBaseMethod", then _0, _1 and so on until a name is free. For
            // example, if the base name and _0 are taken, the result is _1.
            while (instrumentMethodNameAndUrl.ContainsKey(proposedName))
            {
                proposedName = "SmartXStartupBaseMethod_" + tryCount;
                tryCount++;
            }

            return proposedName;
        }

        internal ItemTypeId GetChildItemTypeId(IDataItem dataItem)
        {
            return ItemTypeCollection.KnownTypes[dataItem.GetType()].ItemTypeId;
        }
    }
}
