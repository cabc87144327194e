/*
 * Runs the task interpreter state that turns a task definition's object handles into entries on
 * the running task's instance info. Transform logs on, picks the machine's task item cache and,
 * depending on the recorded interpreter status, takes the legacy SDK lock and expands each handle:
 * legacy query files and injection queries become one handle per distinct sequence, while
 * redirected, copy and folder items are added as they are. After preparation a cloned snapshot of
 * the instance info is raised through ReconstructionInfoChanged, and only then does control move
 * on through Workflow.Transform. m_ItemCacheAdapter is created during preparation and must exist
 * before any non-legacy handle is resolved.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter
{
    using System;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Threading;

    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.Scheduler;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;

    /// <summary>
    ///     Handles the task interpreter status <see cref="TaskInterpreterStatus.HandleDataItems"/>.
    /// </summary>
    internal class HandleDataItems : ITaskInterpreterStatus, IDisposable
    {
        #region Fields

        /// <summary>
        ///     The item cache adapter.
        /// </summary>
        private ItemCacheAdapter m_ItemCacheAdapter;

        #endregion

        #region Events

        /// <summary>
        /// Fires if reconstruction information changed.
        /// </summary>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged;

        /// <summary>
        /// Fires if a cleanup other task command comes in during a running task and its instance id matches with the running task's.
        /// </summary>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand
        {
            // Handlers passed to these accessors are discarded, so subscribing to this event on
            // this state never results in a call.
            add
            {
                // no implementation needed, because the status is not listening in its Stateoperation
            }

            remove
            {
                // no implementation needed, because the status is not listening in its Stateoperation
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Supplies the running task status, task definition, caches and legacy access lock used by
        /// Transform, so it has to be set before Transform is called.
        /// </summary>
        public IInterpreterMachine Machine { get; set; }

        /// <summary>
        /// Gets the name of the status.
        /// </summary>
        public TaskInterpreterStatus Name => TaskInterpreterStatus.HandleDataItems;

        /// <summary>
        /// Gets a value indicating whether this instance is canceled.
        /// </summary>
        public bool IsCanceled { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Transforms the TaskInterpreter.
        /// </summary>
        public void Transform()
        {
            // PrepareDataItems works on this same instance, and the event below sends a clone of
            // it.
            TaskInstanceInfo taskInstanceInfo = Machine.RunningTaskStatus; 
            DataVaultUnavailabilityException dataVaultUnvailabilityException = null;
            try
            {
                PrepareDataItems(Machine.TaskDefinition, taskInstanceInfo);
            }
            catch (DataVaultUnavailabilityException exception)
            {
                dataVaultUnvailabilityException = exception;
                // The flag is set on the instance info so that the snapshot raised below already
                // carries the unavailability.
                taskInstanceInfo.DataVaultUnvailability = true;
            }

            // Raised on both success and data vault failure, and always with a clone, so listeners
            // get a snapshot that later changes to the instance info can't alter.
            InvokeReconstructionInfoChanged(
                new SchedulerTaskInterpreterEventArgs
                {
                    ItemInstanceInfo = (TaskInstanceInfo)taskInstanceInfo.Clone()
                });
            // The exception is rethrown only after listeners have been told, and
            // Workflow.Transform is then skipped. Other exceptions from preparation are not caught
            // here and leave Transform before the event.
            if (taskInstanceInfo.DataVaultUnvailability && (dataVaultUnvailabilityException != null))
            {
                throw dataVaultUnvailabilityException;
            }
            
            // Reached only when preparation finished without an exception.
            Workflow.Transform(this);
        }

        /// <summary>
        /// Stops the running status after finishing the transformation.
        /// </summary>
        public void Stop()
        {
            // Only sets the flag; Transform doesn't read it, so a transformation already in
            // progress runs to its end.
            this.IsCanceled = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raises the <see cref="ReconstructionInfoChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="SchedulerTaskInterpreterEventArgs"/> instance containing the e data.</param>
        private void InvokeReconstructionInfoChanged(SchedulerTaskInterpreterEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list even if a subscriber is removed in between.
            EventHandler<SchedulerTaskInterpreterEventArgs> handler = this.ReconstructionInfoChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Prepares the data items.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="taskInstanceInfo">The task instance info.</param>
        private void PrepareDataItems(Task task, TaskInstanceInfo taskInstanceInfo)
        {
            // Logon and cache selection run before the checks below, so they happen even for a
            // task without object handles.
            EnsureSchedulerLogon(task);
            Machine.UseCorrespondingTaskItemCache();

            // With nothing to resolve, the method returns before m_ItemCacheAdapter is created,
            // and the instance info is left unchanged.
            if (task == null || task.Definition == null || task.Definition.ObjectHandles == null
                || !task.Definition.ObjectHandles.Any() || taskInstanceInfo == null)
            {
                return;
            }

            // A new adapter is built for each preparation from the machine's unavailability cache
            // and the task identifier; AddObjectHandlesToInstanceInfo reads it for every handle
            // that isn't a legacy data source URI.
            m_ItemCacheAdapter = new ItemCacheAdapter(Machine.DataVaultUnavailabilityCache, task.Identifier);
            // The status recorded in the instance info decides the work: HandleError adds nothing,
            // PostAction only secures legacy access, and every other status also expands the
            // handles.
            switch (taskInstanceInfo.TaskInterpreterStatus)
            {
                case TaskInterpreterStatus.HandleError:
                    return;
                case TaskInterpreterStatus.PostAction:
                    // For post command, we should check Cm Integration Access, in order to roll back and reset the operator command.
                    CheckCmIntAccess(task);
                    break;
                default:
                    // For some rare cases, the item url can not be expanded after transform SCT to WFSCT. The FileFolderLocation tag is given or the user can not move the folder.
                    // Anyhow we can get and add the object handles independently of the logon state in order to find the root folder, if possible.
                    CheckCmIntAccess(task);
                    UpdateDataItemsOfInstanceInfo(task, taskInstanceInfo);
                    break;
            }
        }

        /// <summary>
        /// Does nothing unless some query item in the definition carries credentials; otherwise it
        /// takes the legacy lock first and then logs on to the CM6 SDK, so the logon happens only
        /// while this thread holds the lock.
        /// </summary>
        private void CheckCmIntAccess(Task task)
        {
            if(!HasCmCredentials(task))
            {
                return;
            }

            GetChromeleonLegacyAccessLock();
            EnsureCm6SdkLogon(task);
        }

        private void GetChromeleonLegacyAccessLock()
        {
            // A false result means another task holds the lock. The InvalidOperationException is
            // not caught by any handler in this class, so it ends preparation and leaves
            // Transform.
            bool isChromeleonSDKLocked = Machine.ChromeleonLegacyAccess.LockCmt(Thread.CurrentThread);
            if (!isChromeleonSDKLocked)
            {
                throw new InvalidOperationException(Resources.Chromeleon_SDK_is_already_used_by_a_different_task);
            }
        }

        /// <summary>
        /// True when any query item handle in the task definition has non-null credentials.
        /// </summary>
        private static bool HasCmCredentials(Task task)
        {
            var cmCredentials = GetChromeleonLegacyCredentials(task);

            return null != cmCredentials;
        }

        /// <summary>
        /// A Chromeleon6SDKException from the logon is swallowed, so a failed CM6 logon never stops
        /// preparation.
        /// </summary>
        private static void EnsureCm6SdkLogon(Task task)
        {
            try
            {
                var cmCredentials = GetChromeleonLegacyCredentials(task);
                if (cmCredentials == null)
                {
                    cmCredentials = new CmCredentials { UserId = Common.UserManagement.Logon.LogonData.LoggedOnUserName, Password = string.Empty };
                }

                Cm6LogonData.DoLogon(cmCredentials);
            }
            catch (Chromeleon6SDKException)
            {
                // ignored, because enshuring CM6 logon is not important if CM6 credentials does not exist
            }
        }

        /// <summary>
        /// Walks the handles in definition order and returns the credentials of the first query
        /// item that has any, or null when none does; other handle types always give null.
        /// </summary>
        private static CmCredentials GetChromeleonLegacyCredentials(Task task)
        {
            CmCredentials cmCredentials = null;
            foreach (TaskObjectHandle objectHandle in task.Definition.ObjectHandles)
            {
                cmCredentials = GetCmCredentials(objectHandle);
                if (cmCredentials != null)
                {
                    break;
                }
            }

            return cmCredentials;
        }

        /// <summary>
        /// Each handle is expanded on its own. A Chromeleon6SDKException is recorded as an error
        /// code and the loop goes on, while any exception rethrown by
        /// AddObjectHandlesToInstanceInfo, such as a failing query item, ends the loop and leaves
        /// the remaining handles unprocessed.
        /// </summary>
        private void UpdateDataItemsOfInstanceInfo(Task task, TaskInstanceInfo taskInstanceInfo)
        {
            foreach (TaskObjectHandle objectHandle in task.Definition.ObjectHandles)
            {
                try
                {
                    AddObjectHandlesToInstanceInfo(ref taskInstanceInfo, objectHandle);
                }
                catch (Chromeleon6SDKException exception)
                {
                    // CM6 legacy item does not exist; the error is recorded and the remaining handles are still added
                    LogErrorCode(taskInstanceInfo, exception);
                }
            }
        }

        /// <summary>
        /// Nothing is done when a user is already logged on. Otherwise a unit test logon or a
        /// scheduler logon is made, and any failure is logged and rethrown out of PrepareDataItems.
        /// </summary>
        private static void EnsureSchedulerLogon(Task task)
        {
            if (!Common.UserManagement.Logon.LogonData.IsLoggedOn)
            {
                try
                {
                    if (task.NeedsUnitTestDataSource)
                    {
                        Common.UserManagement.Logon.LogonData.DoUnitTestLogon();
                    }
                    else
                    {
                        TaskInterpreterLogHelper.LogInfo("Logon Scheduler start");
                        Common.UserManagement.Logon.LogonData.DoSchedulerLogon();
                        TaskInterpreterLogHelper.LogInfo("Logon Scheduler done");
                    }
                }
                catch (Exception exception)
                {
                    TaskInterpreterLogHelper.LogError(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// The URL is read through the class that matches the handle's Type; any other type, or a
        /// Type that doesn't match the object's actual class, gives null, and the caller then skips
        /// the handle without recording an error.
        /// </summary>
        private static string GetDataItemUrl(TaskObjectHandle taskObjectHandle)
        {
            switch (taskObjectHandle.Type)
            {
                case ObjectHandleType.QueryItem:
                    return GetQueryItemUrl(taskObjectHandle);
                case ObjectHandleType.RedirectedItem:
                    return GetRedirectedItemUrl(taskObjectHandle);
                case ObjectHandleType.CopyItem:
                    return GetCopyItemUrl(taskObjectHandle);
            }

            return null;
        }

        private static string GetRedirectedItemUrl(TaskObjectHandle taskObjectHandle)
        {
            var redirectedItem = taskObjectHandle as RedirectedItem;

            return (redirectedItem != null) ? redirectedItem.Url : null;
        }

        private static string GetQueryItemUrl(TaskObjectHandle taskObjectHandle)
        {
            var queryItem = taskObjectHandle as QueryItem;

            return (queryItem != null) ? queryItem.Url : null;
        }

        private static string GetCopyItemUrl(TaskObjectHandle taskObjectHandle)
        {
            var copyItem = taskObjectHandle as CopyItem;

            return (copyItem != null) ? copyItem.Url : null;
        }

        /// <summary>
        /// Only query items carry credentials, so every other handle type yields null.
        /// </summary>
        private static CmCredentials GetCmCredentials(TaskObjectHandle taskObjectHandle)
        {
            var queryItem = taskObjectHandle as QueryItem;

            return (queryItem != null) ? queryItem.Credentials : null;
        }


        /// <summary>
        /// Resolves one handle's URL and adds whatever it expands to. Legacy data source URIs are
        /// read as CM6 query files under the legacy lock; any other URI is looked up through the
        /// item cache adapter and passed to three adders, each of which checks the item kind and
        /// the handle type. Failures are recorded as error codes, and the handle type then decides
        /// whether the handle is still added, dropped or the exception rethrown.
        /// </summary>
        private void AddObjectHandlesToInstanceInfo(ref TaskInstanceInfo taskInstanceInfo, TaskObjectHandle taskObjectHandle)
        {
            try
            {
                string url = GetDataItemUrl(taskObjectHandle);

                if (!string.IsNullOrEmpty(url))
                {
                    var uri = new Uri(url);
                    // The corresponding task item cache is selected again for each handle before
                    // any lookup is made.
                    Machine.UseCorrespondingTaskItemCache();

                    if (Cm6QueryFile.IsUriOfLegacyDatasource(uri))
                    {
                        // The lock is taken before the query file is read and is not released in
                        // this method.
                        GetChromeleonLegacyAccessLock();

                        var cmCredentials = GetCmCredentials(taskObjectHandle);
                        if (cmCredentials == null)
                        {
                            // Without query item credentials the scheduler's logged-on user name
                            // is used with an empty password.
                            cmCredentials = new CmCredentials { UserId = Common.UserManagement.Logon.LogonData.LoggedOnUserName, Password = string.Empty };
                        }

                        AddQueryFileItems(uri, cmCredentials, ref taskInstanceInfo);
                    }
                    else
                    {
                        // An item the adapter can't find as null adds nothing and records no
                        // error.
                        var dataItem = m_ItemCacheAdapter.GetItem(uri);
                        if (dataItem != null)
                        {
                            // The three adders are tried in turn; an item that matches none of
                            // their kind checks, for example a query handle pointing at a folder,
                            // adds nothing to the instance info.
                            AddInjectionQueryItemsForQueryOrCopyItems(dataItem, taskObjectHandle, ref taskInstanceInfo);
                            AddSupportedItemTypeHandlesForRedirectedOrCopyItems(dataItem, taskObjectHandle, ref taskInstanceInfo);
                            AddFolderItemsForCopyItems(dataItem, taskObjectHandle, ref taskInstanceInfo);
                        }
                    }
                }
            }
            catch (DataAdapterException exp)
            {
                // SQL error number 4060 also writes a connection-failure info line; the exception
                // itself is handled the same way as any other data adapter failure.
                if ((exp.InnerException is SqlException))
                {
                    var sqlException = exp.InnerException as SqlException;
                    if (sqlException.Number == 4060)
                    {
                        TaskInterpreterLogHelper.LogInfo("Sql Database Connection Failed");
                    }
                }

                // The exception from GetMeaningfulDataException is recorded when there is one;
                // otherwise the data adapter exception itself is.
                Exception exceptionToLog = exp;
                Exception exceptionToPublish = exp.GetMeaningfulDataException();
                if (exceptionToPublish != null)
                {
                    exceptionToLog = exceptionToPublish;
                }

                LogErrorCode(taskInstanceInfo, exceptionToLog);

                // After the error is recorded, a redirected item is still added as it is, a query
                // item failure is rethrown with its original stack, and every other handle type is
                // dropped.
                switch (taskObjectHandle.Type)
                {
                    case ObjectHandleType.RedirectedItem:
                        taskInstanceInfo.AddObjectHandle(taskObjectHandle);
                        break;
                    case ObjectHandleType.QueryItem:
                        throw;
                    default:
                        break;
                }
            }
            catch (ItemNotFoundException notFoundException)
            {
                // As in the data adapter case, the more meaningful exception is preferred for the
                // error code when it exists.
                Exception exceptionToPublish = notFoundException;
                Exception exceptionToLog = notFoundException.GetMeaningfulDataException();
                if (exceptionToLog != null)
                {
                    exceptionToPublish = exceptionToLog;
                }

                LogErrorCode(taskInstanceInfo, exceptionToPublish);

                switch (taskObjectHandle.Type)
                {
                    case ObjectHandleType.RedirectedItem:
                        taskInstanceInfo.AddObjectHandle(taskObjectHandle);
                        break;
                    case ObjectHandleType.QueryItem:
                        throw;
                    default:
                        // Handle types other than redirected and query items also get the full
                        // not-found exception written to the log before being dropped.
                        TaskInterpreterLogHelper.LogError(notFoundException);
                        break;
                }
            }
            catch (ArgumentNullException argumentNullException)
            {
                // ArgumentNullException is caught before its base ArgumentException; both record
                // an error code and rethrow only for query items.
                LogErrorCode(taskInstanceInfo, argumentNullException);

                if (taskObjectHandle.Type == ObjectHandleType.QueryItem)
                {
                    throw;
                }
            }
            catch (ArgumentException argumentException)
            {
                LogErrorCode(taskInstanceInfo, argumentException);

                if (taskObjectHandle.Type == ObjectHandleType.QueryItem)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Expands a legacy query file into one handle per distinct sequence URL. For samples in
        /// sequences A, A and B plus one outside any sequence, two results are built, one info line
        /// is logged, the result message reports 2, a snapshot event is raised and two handles are
        /// added.
        /// </summary>
        private void AddQueryFileItems(Uri uri, CmCredentials cmCredentials, ref TaskInstanceInfo taskInstanceInfo)
        {
            var cm6Samples = Cm6QueryFile.GetSamplesInfosOfQueryFile(uri, cmCredentials);
            if (cm6Samples == null)
            {
                return;
            }

            // GetQueryFileItemResults always returns a dictionary, so this check is always true,
            // and even an empty dictionary produces a result message with a count of 0.
            var queryItemResults = GetQueryFileItemResults(cm6Samples);
            if (queryItemResults != null)
            {
                string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.QueryResultSequences, queryItemResults.Count);

                taskInstanceInfo.Result = message;
                InvokeReconstructionInfoChanged(
                                    new SchedulerTaskInterpreterEventArgs
                                    {
                                        ItemInstanceInfo = (TaskInstanceInfo)taskInstanceInfo.Clone(),
                                        Message = new Mivotor.Chromeleon.Common.Scheduler.AuditTrail.AuditTrailProgress { Action = null, Error = null, Text = message }
                                    });
            }

            // The values come out in the sorted order of their URL keys, so handles are added
            // ordered by sequence URL.
            foreach (var queryItemResult in queryItemResults.Values)
            {
                taskInstanceInfo.AddObjectHandle(queryItemResult);
            }
        }

        /// <summary>
        /// Every recorded failure uses the same error code value,
        /// DataVaultContentMissingConfiguration, whatever the exception type; only the message
        /// comes from the exception.
        /// </summary>
        private static void LogErrorCode(TaskInstanceInfo taskInstanceInfo, Exception argumentNullException)
        {
            TaskInterpreterLogHelper.LogError(argumentNullException);
            ErrorCode errorCode = new ErrorCode
            {
                Value = TaskInstanceErrorCode.DataVaultContentMissingConfiguration,
                Message = argumentNullException.Message
            };
            taskInstanceInfo.AddErrorCode(errorCode);
        }

        /// <summary>
        /// Acts only on injection query items: a query handle is expanded into its sequences, a
        /// copy handle is added as it is, and a redirected handle adds nothing here.
        /// </summary>
        private void AddInjectionQueryItemsForQueryOrCopyItems(IDataItem dataItem, TaskObjectHandle taskObjectHandle, ref TaskInstanceInfo taskInstanceInfo)
        {
            if (!(dataItem is IInjectionQueryDataItem))
            {
                return;
            }

            switch (taskObjectHandle.Type)
            {
                case ObjectHandleType.QueryItem:
                    AddQueryItemResults(dataItem, ref taskInstanceInfo);
                    break;
                case ObjectHandleType.CopyItem:
                    taskInstanceInfo.AddObjectHandle(taskObjectHandle);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the sequence results from the query's injections, sets the count message as the
        /// instance info's Result, raises a snapshot event and then adds every result as a handle.
        /// </summary>
        private void AddQueryItemResults(IDataItem injectionQueryItem, ref TaskInstanceInfo taskInstanceInfo)
        {
            var injections = GetInjectionsOfInjectionQuery(injectionQueryItem);
            if (injections == null)
            {
                return;
            }

            var queryItemResults = GetQueryItemResults(injections);
            if (queryItemResults != null)
            {
                string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.QueryResultSequences, queryItemResults.Count);
                taskInstanceInfo.Result = message;
                InvokeReconstructionInfoChanged(
                    new SchedulerTaskInterpreterEventArgs
                        {
                            ItemInstanceInfo = (TaskInstanceInfo)taskInstanceInfo.Clone(),
                            Message = new Mivotor.Chromeleon.Common.Scheduler.AuditTrail.AuditTrailProgress { Action = null, Error = null, Text = message }
                        });
            }
            
            foreach (var queryItemResult in queryItemResults.Values)
            {
                taskInstanceInfo.AddObjectHandle(queryItemResult);
            }
        }

        /// <summary>
        /// InjectionQuery.New returns null when Mivotor.InjectionQuery.dll can't be found beside
        /// the calling assembly, holds no type implementing IInjectionQuery, yields an
        /// INotSupported instance or fails to load. The data source defaults to the item's own and
        /// is replaced by that of the first search URI's item when ItemCache resolves it and it has
        /// a data source.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<IInjection> GetInjectionsOfInjectionQuery(IDataItem dataItem)
        {
            IInjectionQuery injectionQuery = InjectionQuery.New();
            IInjectionQueryDataItem injectionQueryDataItem = dataItem as IInjectionQueryDataItem;
            IDataSource dataSource = injectionQueryDataItem.DataSource;

            var uri = injectionQueryDataItem.SearchDataSourceUris.FirstOrDefault();
            if (uri != null)
            {
                var searchDataItem = ItemCache.GetItem(uri);
                if ((searchDataItem != null) && (searchDataItem.DataSource != null))
                {
                    dataSource = searchDataItem.DataSource;
                }
            }

            return injectionQuery.Execute(injectionQueryDataItem, dataSource);
        }

        /// <summary>
        /// Samples without a sequence URL are logged and skipped; sequence URLs are turned into
        /// strings and deduplicated by IgnoreDuplicates.
        /// </summary>
        private static System.Collections.Generic.SortedDictionary<string, QueryItemResult> GetQueryFileItemResults(System.Collections.Generic.IEnumerable<Cm6SampleInfo> cm6Samples)
        {
            System.Collections.Generic.SortedDictionary<string, QueryItemResult> queryItemResults = new System.Collections.Generic.SortedDictionary<string, QueryItemResult>();
            foreach (var sample in cm6Samples)
            {
                if (null != sample.SequenceUrl)
                {
                    QueryItemResult queryItemResult = new QueryItemResult { Url = sample.SequenceUrl.ToString() };
                    IgnoreDuplicates(queryItemResults, queryItemResult);
                }
                else
                {
                    TaskInterpreterLogHelper.LogInfo("Only injections out of a sequence are supported.");
                }
            }

            return queryItemResults;
        }

        /// <summary>
        /// An injection counts only when its parent is a sequence, and its result is that
        /// sequence's URL, so several injections from one sequence give a single result.
        /// </summary>
        private static System.Collections.Generic.SortedDictionary<string, QueryItemResult> GetQueryItemResults(
            System.Collections.Generic.IEnumerable<IInjection> injections)
        {
            System.Collections.Generic.SortedDictionary<string, QueryItemResult> queryItemResults = new System.Collections.Generic.SortedDictionary<string, QueryItemResult>();
            foreach (var injection in injections)
            {
                if (injection.Parent is ISequence)
                {
                    QueryItemResult queryItemResult = new QueryItemResult { Url = injection.Parent.Url.ToString() };
                    IgnoreDuplicates(queryItemResults, queryItemResult);
                }   
                else
                {
                    TaskInterpreterLogHelper.LogInfo("Only injections out of a sequence are supported.");
                }                
            }

            return queryItemResults;
        }

        /// <summary>
        /// The first result for a URL is kept and any later result with an equal key is ignored, so
        /// Add never meets a duplicate key.
        /// </summary>
        private static void IgnoreDuplicates(
            System.Collections.Generic.IDictionary<string, QueryItemResult> itemResults, QueryItemResult queryItemResult)
        {
            if (!itemResults.ContainsKey(queryItemResult.Url))
            {
                itemResults.Add(queryItemResult.Url, queryItemResult);
            }
        }

        /// <summary>
        ///     Creates a new <see cref="RedirectedItem" /> or returns the specified instance.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        /// <param name="taskInstanceInfo">
        ///     Returns <see cref="TaskInstanceInfo.ObjectHandles" /> added with new
        ///     <see cref="TaskObjectHandle" />.
        /// </param>
        /// <param name="taskObjectHandle">The task object handle.</param>
        private static void AddSupportedItemTypeHandlesForRedirectedOrCopyItems(
            IDataItem dataItem, TaskObjectHandle taskObjectHandle, ref TaskInstanceInfo taskInstanceInfo)
        {
            // For procedures, sequences, injections, audit trails and instrument methods,
            // redirected and copy handles are added unchanged; a query handle is only logged as
            // not supported and adds nothing.
            if (dataItem is IProcedure || dataItem is ISequence || dataItem is IInjection || dataItem is IAuditTrail || dataItem is IInstrumentMethod)
            {
                switch (taskObjectHandle.Type)
                {
                    case ObjectHandleType.RedirectedItem:
                    case ObjectHandleType.CopyItem:
                        taskInstanceInfo.AddObjectHandle(taskObjectHandle);
                        break;
                    case ObjectHandleType.QueryItem:
                    default:
                        TaskInterpreterLogHelper.LogError(new NotSupportedTaskObjectHandleException("Object Handle Type = " + taskObjectHandle.Type + " is not supported for eWorkflow, sequence, audittrail, injection, instrument method."));
                        break;
                }
            }
        }

        private static void AddFolderItemsForCopyItems(
            IDataItem dataItem, TaskObjectHandle taskObjectHandle, ref TaskInstanceInfo taskInstanceInfo)
        {
            // Folders are added only through copy handles; any other handle type pointing at a
            // folder is logged as not supported.
            if (dataItem is IFolder)
            {
                switch (taskObjectHandle.Type)
                {
                    case ObjectHandleType.CopyItem:
                        taskInstanceInfo.AddObjectHandle(taskObjectHandle);
                        break;
                    default:
                        TaskInterpreterLogHelper.LogError(new NotSupportedTaskObjectHandleException("Object Handle Type = " + taskObjectHandle.Type + " is not supported for folders."));
                        break;
                }
            }
        }

        #endregion

        #region disposal

        /// <summary>
        ///     Class destructor, for unmanaged stuff.
        /// </summary>
        ~HandleDataItems()
        {
            // Runs only when Dispose was never called, because Dispose suppresses finalization.
            this.Dispose(false);
        }

        #region Implementation of IDisposable

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize keeps the finalizer from calling Dispose(false) after an explicit
            // Dispose.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Receives true from Dispose and false from the finalizer; its body currently does nothing
        /// in either case.
        /// </summary>
        private void Dispose(bool disposing)
        {
        }
        #endregion
    }
}
