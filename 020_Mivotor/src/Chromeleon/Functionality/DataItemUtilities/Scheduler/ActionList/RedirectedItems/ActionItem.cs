/*
 * Runs one scheduler task action against a redirected data item as a timed sequence. A
 * ValidatedSourceItem is built from the action context, then initialised, temporarily locked,
 * updated, and committed or rolled back, and the duration of each step is logged. Audit trail
 * messages and requests to clean up another task, raised by the source item, are raised again from
 * this object, so listeners subscribe only here. An error from any step goes to a
 * TaskActionErrorHandler and is reported as an audit message, and the lock release in the finally
 * block may then rethrow it. RemoveLeftItems is a separate entry point that deletes the redirected
 * item for upload actions.
 */
using System;
using System.Diagnostics;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using TaskActions = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;

#pragma warning disable 1591

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    internal class ActionItem<TTask, TTaskInstanceInfo, TUniqueIdentifier>
        : ISmartXMethodUrlProvider
        where TTask : IUniqueItem<TUniqueIdentifier>, IComparable<TTask>
        where TTaskInstanceInfo : IUniqueItem<TUniqueIdentifier>, IComparable<TTaskInstanceInfo>
        where TUniqueIdentifier : IComparable
    {
        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;

        /// <summary>
        /// The handler is copied to a local before the null check, so a subscriber that leaves
        /// between the check and the call cannot cause a null invocation.
        /// </summary>
        private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            EventHandler<AuditTrailEventArgs> handler = AuditTrailMessageChanged;
            if (handler != null)
                handler(this, e);
        }

        private void InvokeCleanupOtherTaskCommand(SchedulerTaskInterpreterEventArgs e)
        {
            EventHandler<SchedulerTaskInterpreterEventArgs> handler =
                CleanupOtherTaskCommand;
            if (handler != null)
                handler(this, e);
        }


        private readonly bool m_IsUnitTest;
        private readonly ActionStatusContext m_ActionContext;
        /// <summary>
        /// Stays null until RunTransaction or RemoveRedirectedItem creates one; each of those calls
        /// replaces it, and the URL properties read whichever one was created last.
        /// </summary>
        private ValidatedSourceItem m_ValidatedSourceItem;

        public ActionItem(ActionStatusContext actionStatusContext, bool isUnitTest)
        {
            m_IsUnitTest = isUnitTest;
            m_ActionContext = actionStatusContext;
            m_ValidatedSourceItem = null;
        }

        public void RunTransaction()
        {
            Stopwatch dur = new Stopwatch();
            dur.Start();

            if (m_ActionContext != null && m_ActionContext.TaskAction != null)
                TaskInterpreterLogHelper.LogInfo("Start " + m_ActionContext.TaskAction.ActionType + " " +
                                                 m_ActionContext.TaskAction.ActionId);

            // Created outside the try block so that the finally block can pass it to
            // ReleaseTemporaryRecursiveLock, which sees any error the catch block recorded.
            TaskActionErrorHandler taskActionErrorHandler = new TaskActionErrorHandler();
            try
            {
                //// Find the source item
                Stopwatch initDuration = new Stopwatch();
                initDuration.Start();
                // Assigned before Init runs, so that if Init or any later step throws, the finally
                // block still finds a non-null item and attempts the lock release.
                m_ValidatedSourceItem = new ValidatedSourceItem(m_ActionContext, m_IsUnitTest);
                m_ValidatedSourceItem.AuditTrailMessageChanged += OnAuditTrailMessageChanged;
                m_ValidatedSourceItem.CleanupOtherTaskCommand += ValidatedSourceItemCleanupOtherTaskCommand;
                m_ValidatedSourceItem.Init();

                initDuration.Stop();
                TaskInterpreterLogHelper.LogInfo("-- Time to init source item: " + initDuration.ElapsedMilliseconds +
                                                 " ms");

                // Set a temporary recursive lock on the source item.
                initDuration.Reset();
                initDuration.Start();
                // Takes a lock only for Upload and Download actions; for other action types this
                // call returns without doing anything.
                m_ValidatedSourceItem.GetTemporaryRecursiveLock();
                initDuration.Stop();
                TaskInterpreterLogHelper.LogInfo("-- Time to acquire temporary lock: " +
                                                 initDuration.ElapsedMilliseconds + " ms");

                // Run spanned operation
                initDuration.Reset();
                initDuration.Start();
                m_ValidatedSourceItem.Update();
                initDuration.Stop();
                TaskInterpreterLogHelper.LogInfo("-- Time to update source item: " + initDuration.ElapsedMilliseconds +
                                                 " ms");

                initDuration.Reset();
                initDuration.Start();
                // May throw a modified-source or check-failed exception after reverting; those
                // exceptions are handled by the catch block below like any other error.
                m_ValidatedSourceItem.RollbackOrCommit();
                initDuration.Stop();
                TaskInterpreterLogHelper.LogInfo("-- Time to commit or rollback source item: " +
                                                 initDuration.ElapsedMilliseconds + " ms");
            }
            catch (Exception exception)
            {
                TaskInterpreterLogHelper.LogInfo("Exception " + m_ActionContext.TaskAction.ActionType + " " +
                                                 m_ActionContext.TaskAction.ActionId);
                // Only MaintainCache and SystemMaintenance actions pass true as the second
                // argument to Catch.
                bool capturingEmptyError =
                    m_ActionContext.TaskAction.ActionType == ActionType.MaintainCache ||
                    m_ActionContext.TaskAction.ActionType == ActionType.SystemMaintenance;
                taskActionErrorHandler.Catch(exception, capturingEmptyError);
                // Listeners receive the failing action together with the exception message.
                InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(m_ActionContext.TaskAction, exception.Message));
            }
            finally
            {
                if (m_ValidatedSourceItem != null)
                {
                    // Only the cleanup handler is detached here; the audit trail handler stays
                    // attached to this item.
                    m_ValidatedSourceItem.CleanupOtherTaskCommand -= ValidatedSourceItemCleanupOtherTaskCommand;
                    // An exception thrown here, such as the captured task error, leaves
                    // RunTransaction, so the End log and the total time log are skipped.
                    m_ValidatedSourceItem.ReleaseTemporaryRecursiveLock(taskActionErrorHandler);
                }
            }

            if (m_ActionContext != null && m_ActionContext.TaskAction != null)
                TaskInterpreterLogHelper.LogInfo("End " + m_ActionContext.TaskAction.ActionType + " " +
                                                 m_ActionContext.TaskAction.ActionId);

            dur.Stop();
            TaskInterpreterLogHelper.LogInfo("- Time to run data vault spanned operation: " + dur.ElapsedMilliseconds + " ms");
        }


        private void OnAuditTrailMessageChanged(object sender, AuditTrailEventArgs e)
        {
            InvokeAuditTrailMessageChanged(e);
        }

        private void ValidatedSourceItemCleanupOtherTaskCommand(object sender, SchedulerTaskInterpreterEventArgs e)
        {
            InvokeCleanupOtherTaskCommand(e);
        }

        public void RemoveLeftItems()
        {
            if (m_ActionContext == null)
                return;
            // Only Upload actions remove anything. Every other action type returns without
            // creating a source item.
            if (m_ActionContext.TaskAction is TaskActions.Upload)
                RemoveRedirectedItem();
        }

        private void RemoveRedirectedItem()
        {
            try
            {
                // A fresh item with no event handlers attached, so audit and cleanup events raised
                // on this path do not reach this object's listeners.
                m_ValidatedSourceItem = new ValidatedSourceItem(m_ActionContext, m_IsUnitTest);
                m_ValidatedSourceItem.Init();
                m_ValidatedSourceItem.Delete();
            }
            catch (CacheTransactionException ex)
            {
                // Only a locking failure wrapped in a CacheTransactionException becomes
                // OldDataItemLeftException. Other CacheTransactionExceptions are swallowed, and
                // other exception types propagate unchanged.
                if (ex.InnerException != null && ex.InnerException is CacheTransactionLockingException)
                    throw new OldDataItemLeftException(m_ActionContext.RedirectedItem.Url);
            }
        }

        /// <summary>
        /// Returns null until a source item exists, and also when its copier does not provide the
        /// URL.
        /// </summary>
        public Uri OriginalBasemethodUrl
        {
            get
            {
                if (m_ValidatedSourceItem == null)
                    return null;
                return m_ValidatedSourceItem.OriginalBasemethodUrl;
            }
        }

        public Uri XVaultUrl
        {
            get
            {
                if (m_ValidatedSourceItem == null)
                    return null;
                return m_ValidatedSourceItem.XVaultUrl;
            }
        }
    }
}
