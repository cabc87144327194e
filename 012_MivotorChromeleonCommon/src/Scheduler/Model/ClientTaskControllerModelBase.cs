/*
 * Wraps the admin scheduler client inherited from AuditTrailController so callers can start, stop,
 * save, delete and load tasks and query server state. Each operation forwards straight to the
 * client. Save and delete also raise TaskSaved or TaskDeleted, but only after the client call has
 * returned, so subscribers are not told about an operation that threw. Handlers are kept in
 * private delegate fields behind event accessors that subclasses can override.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Clients;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    public class ClientTaskControllerModelBase : AuditTrailController
    {
        #region Fields

        private EventHandler m_TaskSaved;
        private EventHandler m_TaskDeleted;

        #endregion

        #region ctors

        protected ClientTaskControllerModelBase(IAdminSchedulerClient adminSchedulerClient)
            : base(adminSchedulerClient)
        { }

        #endregion

        public virtual event EventHandler TaskSaved
        {
            add { m_TaskSaved += value; }
            remove { m_TaskSaved -= value; }
        }
        public virtual event EventHandler TaskDeleted
        {
            add { m_TaskDeleted += value; }
            remove { m_TaskDeleted -= value; }
        }

        public void StartTask(string taskIdentifier, DateTime selectedDateTime)
        {
            m_AdminSchedulerClient.StartTask(taskIdentifier, selectedDateTime);
        }

        public void StopTask(string taskIdentifier)
        {
            m_AdminSchedulerClient.StopTask( taskIdentifier);
        }

        public void SaveTask(Task task)
        {
            // A null task is ignored: nothing is sent to the client and no TaskSaved event fires.
            if (task == null)
            {
                return;
            }

            m_AdminSchedulerClient.SaveTask(task);
            // The argument is a SaveTaskEventArg carrying the saved task, but the event is typed
            // as plain EventHandler, so handlers must cast to read it.
            InvokeTaskSaved(new SaveTaskEventArg(task));
        }

        public void DeleteTask(string taskIdentifier)
        {
            m_AdminSchedulerClient.DeleteTask(taskIdentifier);
            // Delete notifications carry EventArgs.Empty, so subscribers do not learn which task
            // identifier was removed.
            InvokeTaskDeleted(EventArgs.Empty);
        }

        public Task LoadTask(string taskIdentifier)
        {
            return m_AdminSchedulerClient.LoadTask(taskIdentifier);
        }

        public TaskInstanceInfo LoadTaskInstanceInfo(Task task)
        {
            return m_AdminSchedulerClient.LoadTaskInstanceInfo(task);
        }

        public Cm6UserModeState IsChromeleon6UserModeDisabled()
        {
            return m_AdminSchedulerClient.IsCm6UserModeDisabledOnServer();
        }

        /// <summary>
        /// Packs the query file location and the credentials into one request object for the
        /// server's mount-state check.
        /// </summary>
        protected Cm6DataSourceMountState GetDataSourceMountState(Uri queryFileUri, CmCredentials credentials)
        {
            var dataSourceRequest = new CheckCm6DataSourcesRequest
            {
                CmCredentials = credentials,
                QueryFileUri = queryFileUri,
            };
            return m_AdminSchedulerClient.IsCm6DataSourceMountedOnServer(dataSourceRequest);
        }

        private void InvokeTaskSaved(EventArgs e)
        {
            // With no subscribers the field is null and nothing is raised.
            m_TaskSaved?.Invoke(this, e);
        }

        private void InvokeTaskDeleted(EventArgs e)
        {
            m_TaskDeleted?.Invoke(this, e);
        }
    }
}
