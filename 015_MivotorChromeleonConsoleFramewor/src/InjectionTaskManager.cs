using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// A list of injection tasks providing methods to add, demote, promote and remove tasks.
    /// </summary>
    internal class InjectionTaskManager
    {
        #region Object structure / lifetime

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectionTaskManager"/> class.
        /// </summary>
        public InjectionTaskManager()
        {
        }

        #endregion Object structure / lifetime

        #region Public properties

        /// <summary>
        /// Gets the number of primary task groups in this instance.
        /// </summary>
        public int PrimaryGroupCount
        {
            get
            {
                int result = 0;
                lock (m_SyncLock)
                {
                    // The lock gives a count consistent with concurrent adds and extractions. It
                    // can be stale as soon as it is returned.
                    result = m_PrimaryTaskGroups.Count;
                }

                return result;
            }
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Adds a new task to the list.
        /// </summary>
        /// <param name="injectionUri">The uri of the injection.</param>
        /// <param name="channel">The channel (e.g. Detector) </param>
        /// <param name="workData">The data required to perform the background task of the task.</param>
        /// <param name="workAction">An action running in a background thread to process the task.</param>
        /// <param name="subscriber">The subscriber to the task's results.</param>
        public void AddOrPromote(Uri injectionUri, string channel, object workData, Func<IInjection, InjectionTask, InjectionTaskResult> workAction, InjectionTaskSubscriber subscriber)
        {
            InjectionTask task;
            List<InjectionTask> taskGroup;

            // One lock guards both queues, so moving a task from secondary to primary is never
            // seen half done by TryExtractTaskList or GetTasks.
            lock (m_SyncLock)
            {
                // Look in the primary task for a matching task.
                if (!m_PrimaryTaskGroups.TryGetValue(injectionUri, out taskGroup))
                {
                    // No matching task. Create new primary task.
                    task = new InjectionTask(injectionUri, channel, workData, workAction);
                    taskGroup = new List<InjectionTask>() { task };
                    m_PrimaryTaskGroups.Add(injectionUri, taskGroup);
                }
                else
                {
                    // Look for a matching task in the task group and create it if required.
                    task = taskGroup.FirstOrDefault(item => item.Equals(injectionUri, channel, workData));
                    // The injection already has a primary group, but no task in it matches this
                    // channel and work data. A matching task is looked for in the secondary queue
                    // before a new one is created.
                    if (task == null)
                    {
                        // Not matching task in the primary task group.
                        List<InjectionTask> secondaryTaskGroup;
                        if (m_SecondaryTaskGroups.TryGetValue(injectionUri, out secondaryTaskGroup))
                        {
                            // Look int he secondary queue group for a task. 
                            task = secondaryTaskGroup.FirstOrDefault(item => item.Equals(injectionUri, channel, workData));
                            if (task != null)
                            {
                                // Promote the task to the primary queue.
                                secondaryTaskGroup.Remove(task);
                                // An emptied group is dropped so that the secondary queue never
                                // holds an empty list. Otherwise TryExtractTaskList could hand out
                                // a group with no tasks.
                                if (secondaryTaskGroup.Count == 0)
                                {
                                    m_SecondaryTaskGroups.Remove(injectionUri);
                                }

                                // The promoted task keeps its existing subscribers and joins the
                                // injection's primary group.
                                taskGroup.Add(task);
                            }
                        }

                        // This is reached when there is no secondary group, or no match in it.
                        if (task == null)
                        {
                            // Could not promote a task so create a new primary task.                        
                            task = new InjectionTask(injectionUri, channel, workData, workAction);
                            taskGroup.Add(task);
                        }
                    }
                }

                // Subscribe ignores a subscriber that is already present, so calling this
                // repeatedly with the same subscriber registers it only once. A null subscriber
                // throws here, after any new task or group has already been added.
                task.Subscribe(subscriber);
            }
        }

        /// <summary>
        /// Demotes the specified channel from the primary to the secondary task queue.
        /// </summary>
        /// <param name="injectionUri">The uri of the injection.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="subscribers">The subscribers to remove.</param>
        /// <remarks>The tasks must have come from the primary queue.</remarks>
        public void Demote(Uri injectionUri, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
        {
            List<InjectionTask> taskGroup;
            List<InjectionTask> primaryTasks;

            lock (m_SyncLock)
            {
                if (m_PrimaryTaskGroups.TryGetValue(injectionUri, out taskGroup))
                {
                    if (!string.IsNullOrEmpty(channel))
                    {
                        // A null or empty channel selects every task of the injection. Channel
                        // matching ignores case.
                        primaryTasks = taskGroup.Where(item => string.Equals(item.Channel, channel, StringComparison.CurrentCultureIgnoreCase)).ToList();
                    }
                    else
                    {
                        primaryTasks = taskGroup.ToList();
                    }

                    // A copy is passed because Demote removes tasks from taskGroup while it walks
                    // the list.
                    Demote(primaryTasks, subscribers);
                }
            }
        }

        /// <summary>
        /// Removes tasks from the primary and secondary tasks queues.
        /// </summary>
        /// <param name="injectionUri">
        /// The uri of the injection.
        /// <remarks>Required.</remarks>
        /// </param>
        /// <param name="channel">
        /// The channel.
        /// <remarks>If null, all matching tasks are removed regardless of channel.</remarks>
        /// </param>
        /// <param name="subscribers">The subscribers to remove.</param>
        public void RemoveTasks(Uri injectionUri, string channel, IEnumerable<InjectionTaskSubscriber> subscribers)
        {
            lock (m_SyncLock)
            {
                // Both queues are searched. A null work action matches tasks with any action.
                RemoveTasks(m_PrimaryTaskGroups, injectionUri, channel, null, subscribers);
                RemoveTasks(m_SecondaryTaskGroups, injectionUri, channel, null, subscribers);
            }
        }

        /// <summary>
        /// Removes tasks from the primary and secondary tasks queues.
        /// </summary>
        /// <param name="injectionUri">
        /// The uri of the injection.
        /// <remarks>Required.</remarks>
        /// </param>
        /// <param name="channel">
        /// The channel.
        /// <remarks>If null, all matching tasks are removed regardless of channel.</remarks>
        /// </param>
        /// <param name="workAction">The task's work action delegate.</param> 
        /// <remarks>If null, all matching tasks are removed regardless of task method.</remarks>
        /// <param name="subscribers">The subscribers to remove.</param>
        public void RemoveTasks(Uri injectionUri, string channel, Func<IInjection, InjectionTask, InjectionTaskResult> workAction, IEnumerable<InjectionTaskSubscriber> subscribers)
        {
            lock (m_SyncLock)
            {
                RemoveTasks(m_PrimaryTaskGroups, injectionUri, channel, workAction, subscribers);
                RemoveTasks(m_SecondaryTaskGroups, injectionUri, channel, workAction, subscribers);
            }
        }

        /// <summary>
        /// Gets the tasks.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <returns>A list of tasks.</returns>
        public IList<InjectionTask> GetTasks(ISequence sequence)
        {
            // OfType skips any items in the sequence that are not IInjection.
            return GetTasks(sequence.Injections.OfType<IInjection>().Select(item => item.Url));
        }

        /// <summary>
        /// Gets the tasks.
        /// </summary>
        /// <param name="injectionUris">The URIs of the injections for the tasks.</param>
        /// <returns>A list of tasks.</returns>
        public IList<InjectionTask> GetTasks(IEnumerable<Uri> injectionUris)
        {
            List<InjectionTask> primaryTasks;
            List<InjectionTask> secoindaryTasks;

            IList<InjectionTask> result;

            lock (m_SyncLock)
            {
                primaryTasks = new List<InjectionTask>();
                secoindaryTasks = new List<InjectionTask>();
                foreach (Uri injectionUri in injectionUris)
                {
                    List<InjectionTask> taskGroup;

                    if (m_PrimaryTaskGroups.TryGetValue(injectionUri, out taskGroup))
                    {
                        primaryTasks.AddRange(taskGroup);
                    }

                    if (m_SecondaryTaskGroups.TryGetValue(injectionUri, out taskGroup))
                    {
                        secoindaryTasks.AddRange(taskGroup);
                    }
                }

                // Union drops tasks that are equal under the overridden Equals, keeping the first
                // found. Primary tasks come first. For example, primary [A] and secondary [A', B]
                // with A equal to A' gives [A, B].
                result = primaryTasks.Union(secoindaryTasks).ToList();
            }

            return result;
        }

        /// <summary>
        /// Extracts the next task list.
        /// </summary>
        /// <param name="taskList">The task list.</param>
        /// <returns>true if there are more task groups, otherwise false when empty.</returns>
        public bool TryExtractTaskList(out List<InjectionTask> taskList)
        {
            bool result = false;
            lock (m_SyncLock)
            {
                // Primary groups are always drained before any secondary group is taken. Each call
                // removes one whole injection group, so all channels of that injection go out
                // together. Only when both queues are empty does this return false with a null
                // list.
                result = m_PrimaryTaskGroups.TryExtractValue(out taskList)
                      || m_SecondaryTaskGroups.TryExtractValue(out taskList);
            }

            return result;
        }

        #endregion Public methods

        #region Non-public methods

        /// <summary>
        /// Demotes the specified primary tasks to the secondary task queues.
        /// </summary>
        /// <param name="primaryTasks">The primary tasks.</param>
        /// <param name="subscribers">The subscribers to remove.</param>
        /// <remarks>The tasks must have come from the primary queue.</remarks>
        private void Demote(IEnumerable<InjectionTask> primaryTasks, IEnumerable<InjectionTaskSubscriber> subscribers)
        {
            List<InjectionTask> secondaryTaskGroup;
            foreach (InjectionTask task in primaryTasks)
            {
                // Unscribe
                foreach (InjectionTaskSubscriber item in subscribers)
                {
                    task.Unsubscribe(item);
                }

                // Check
                if (task.SubscriberCount == 0)
                {
                    // Remove from primary queue.
                    RemoveTask(m_PrimaryTaskGroups, task);

                    // Add to secondary queue.
                    if (!m_SecondaryTaskGroups.TryGetValue(task.InjectionUri, out secondaryTaskGroup))
                    {
                        // The secondary group is created on first use, so a demoted injection is
                        // placed behind those already in the secondary queue.
                        secondaryTaskGroup = new List<InjectionTask>();
                        m_SecondaryTaskGroups.Add(task.InjectionUri, secondaryTaskGroup);
                    }

                    // Contains uses the overridden Equals, which compares URI, channel and work
                    // data. An equal task already in the secondary queue therefore prevents a
                    // duplicate.
                    if (!secondaryTaskGroup.Contains(task))
                    {
                        secondaryTaskGroup.Add(task);
                    }
                }
            }
        }

        /// <summary>
        /// Removes tasks from the task groups.
        /// </summary>
        /// <param name="taskGroups">The task groups.</param>
        /// <param name="injectionUri">
        /// The uri of the injection.
        /// <remarks>Required.</remarks>
        /// </param>
        /// <param name="channel">
        /// The channel.
        /// <remarks>If null, all matching tasks are removed regardless of channel.</remarks>
        /// </param>
        /// <param name="workAction">The work action.</param>
        /// <param name="subscribers">The subscribers to remove.</param>
        private void RemoveTasks(TaskGroupCollection taskGroups, Uri injectionUri, string channel, Func<IInjection, InjectionTask, InjectionTaskResult> workAction, IEnumerable<InjectionTaskSubscriber> subscribers)
        {
            List<InjectionTask> taskGroup;
            if (taskGroups.TryGetValue(injectionUri, out taskGroup))
            {
                // The group is copied so that removing tasks from taskGroup does not disturb the
                // enumeration below.
                List<InjectionTask> tasks = new List<InjectionTask>(taskGroup);

                // Here a whitespace-only channel counts as "no channel" and matches all channels.
                // Demote treats only null or empty that way. The work action is compared by
                // delegate equality.
                if (!string.IsNullOrWhiteSpace(channel) && workAction != null)
                {
                    // Keep the tasks that do not match the channel and task type. Remove all tasks that match both.
                    tasks = tasks.Where(item => string.Equals(item.Channel, channel, StringComparison.CurrentCultureIgnoreCase) && item.WorkAction == workAction).ToList();
                }
                else if (!string.IsNullOrWhiteSpace(channel))
                {
                    // Keep the tasks that do not match the channel. Remove all tasks that match the channel.
                    tasks = tasks.Where(item => string.Equals(item.Channel, channel, StringComparison.CurrentCultureIgnoreCase)).ToList();
                }
                else if (workAction != null)
                {
                    // Keep the tasks that do not match the task type. Remove all tasks that match the task type.
                    tasks = tasks.Where(item => item.WorkAction == workAction).ToList();
                }

                // Remove subscribers and check for zero subscribers.
                foreach (InjectionTask task in tasks)
                {
                    foreach (InjectionTaskSubscriber subscriber in subscribers)
                    {
                        task.Unsubscribe(subscriber);
                    }

                    // A task is removed only once every subscriber is gone. Tasks that still have
                    // other subscribers stay queued.
                    if (task.SubscriberCount == 0)
                    {
                        taskGroup.Remove(task);
                    }
                }

                // Remove the group if none left.
                if (taskGroup.Any() == false)
                {
                    taskGroups.Remove(injectionUri);
                }
            }
        }

        /// <summary>
        /// Removes the specified task.
        /// </summary>
        /// <param name="taskGroups">The task groups.</param>
        /// <param name="task">The task.</param>
        private void RemoveTask(TaskGroupCollection taskGroups, InjectionTask task)
        {
            List<InjectionTask> taskGroup;
            if (taskGroups.TryGetValue(task.InjectionUri, out taskGroup))
            {
                taskGroup.Remove(task);

                // Dropping the emptied group keeps the rule that every stored group holds at least
                // one task.
                if (taskGroup.Any() == false)
                {
                    taskGroups.Remove(task.InjectionUri);
                }
            }
        }

        internal static bool TryGetDataItem<T>(Uri dataItemUri, out T dataItem) where T : class, IDataItem
        {
            try
            {
                // On a cache miss, the parent is reloaded and the lookup is tried once more.
                if (!ItemCache.TryGetItem<T>(dataItemUri, out dataItem))
                {
                    // Item not found in cache so reload parent (sequence) and try to retrieve again.
                    dataItemUri.ReloadParentUri();
                    // The result of the retry is not checked. dataItem stays null if it is still
                    // missing.
                    ItemCache.TryGetItem<T>(dataItemUri, out dataItem);
                }

                return dataItem != null;
            }
            catch
            {
            }

            // Any exception from the cache or the reload is swallowed and reported as not found,
            // with a null item.
            dataItem = null;
            return false;
        }

        #endregion Non-public methods

        #region Private fields

        private readonly object m_SyncLock = new object();
        private readonly TaskGroupCollection m_PrimaryTaskGroups = new TaskGroupCollection();
        private readonly TaskGroupCollection m_SecondaryTaskGroups = new TaskGroupCollection();

        #endregion Private fields

        #region Internal type TaskGroupCollection

        /// <summary>
        /// A collection of task groups keyed on the injection uri.
        /// </summary>
        private class TaskGroupCollection
        {
            /// <summary>
            /// Gets the number of task groups.
            /// </summary>
            public int Count
            {
                get { return m_TaskGroups.Count; }
            }

            /// <summary>
            /// Tries the get the specified key.
            /// </summary>
            /// <param name="key">The key.</param>
            /// <param name="value">The value.</param>
            /// <returns>True if key found, otherwise false.</returns>
            public bool TryGetValue(Uri key, out List<InjectionTask> value)
            {
                // The Contains check keeps a missing key from being treated as a found group. An
                // absent key gives a null value and a false result.
                value = m_TaskGroups.Contains(key) ? m_TaskGroups[key] as List<InjectionTask> : null;
                return value != null;
            }

            /// <summary>
            /// Extracts the next task list.
            /// </summary>
            /// <param name="taskList">The task list.</param>
            /// <returns>true if there are more task groups, otherwise false when empty.</returns>
            public bool TryExtractValue(out List<InjectionTask> taskList)
            {
                if (m_TaskGroups.Count > 0)
                {
                    // OrderedDictionary keeps insertion order, so index 0 is the group added
                    // longest ago. Groups therefore leave in first-added order. Adding a task to
                    // an existing group does not move that group forward or back.
                    taskList = m_TaskGroups[0] as List<InjectionTask>;
                    m_TaskGroups.RemoveAt(0);
                }
                else
                {
                    taskList = null;
                }

                return taskList != null;
            }

            /// <summary>
            /// Adds the specified key.
            /// </summary>
            /// <param name="key">The key.</param>
            /// <param name="value">The value.</param>
            public void Add(Uri key, List<InjectionTask> value)
            {
                m_TaskGroups.Add(key, value);
            }

            /// <summary>
            /// Removes the specified key tasks.
            /// </summary>
            /// <param name="key">The key.</param>
            public void Remove(Uri key)
            {
                m_TaskGroups.Remove(key);
            }

            private readonly OrderedDictionary m_TaskGroups = new OrderedDictionary();
        }

        #endregion Internal type TaskGroupCollection
    }

    /// <summary>
    /// A task consisting of all tasks to process a specific sequence.
    /// </summary>
    public class SequenceTask
    {
        /// <summary>
        /// Gets the sequence URI.
        /// </summary>
        /// <value>The sequence URI.</value>
        public Uri SequenceUri { get; private set; }

        /// <summary>
        /// Gets the work data channel e.g. detector1.
        /// </summary>
        public string Channel { get; private set; }

        /// <summary>
        /// Gets the action to create a task for a single injection.
        /// </summary>
        public Action<IInjection, string, object, InjectionTaskSubscriber> CreateInjectionTask { get; private set; }

        /// <summary>
        /// Gets the data that is passed to the task during processing.
        /// </summary>
        public object WorkData { get; private set; }

        /// <summary>
        /// Gets the subscribers.
        /// </summary>
        public IEnumerable<InjectionTaskSubscriber> Subscribers
        {
            get { return m_Subscribers; }
        }

        /// <summary>
        /// The subscribers.
        /// </summary>
        private List<InjectionTaskSubscriber> m_Subscribers = new List<InjectionTaskSubscriber>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceTask"/> class.
        /// </summary>
        /// <param name="sequenceUri"></param>
        /// <param name="channel"></param>
        /// <param name="workData"></param>
        /// <param name="createInjectionTask"></param>
        public SequenceTask(Uri sequenceUri, string channel, object workData, Action<IInjection, string, object, InjectionTaskSubscriber> createInjectionTask)
        {
            if (sequenceUri == null)
            {
                throw new ArgumentNullException("sequenceUri");
            }

            if (createInjectionTask == null)
            {
                throw new ArgumentNullException("createInjectionTask");
            }

            SequenceUri = sequenceUri;
            // A null channel becomes empty, so GetHashCode never fails on Channel and Equals
            // compares against "".
            Channel = channel ?? string.Empty;
            WorkData = workData;
            CreateInjectionTask = createInjectionTask;
        }

        /// <summary>
        /// Subscribes the specified subscriber.
        /// </summary>
        /// <param name="subscriber">The subscriber.</param>
        public void Subscribe(InjectionTaskSubscriber subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException("subscriber");
            }

            lock (m_Subscribers)
            {
                // A duplicate subscriber is ignored, so each one is notified once.
                if (!m_Subscribers.Contains(subscriber))
                {
                    m_Subscribers.Add(subscriber);
                }
            }
        }

        /// <summary>
        /// Unsubscribes the specified subscriber.
        /// </summary>
        /// <param name="subscriber">The subscriber.</param>
        public void Unsubscribe(InjectionTaskSubscriber subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException("subscriber");
            }

            lock (m_Subscribers)
            {
                if (m_Subscribers.Contains(subscriber))
                {
                    m_Subscribers.Remove(subscriber);
                }
            }
        }

        /// <summary>
        /// Reports the completed task to all subscribers.
        /// </summary>
        public void ReportCompletion()
        {
            lock (m_Subscribers)
            {
                // Callbacks run under the subscriber lock. An exception from one subscriber is
                // swallowed so that the remaining subscribers are still notified.
                foreach (InjectionTaskSubscriber subscriber in m_Subscribers)
                {
                    try
                    {
                        subscriber.ReportSequenceTaskCompletion(this);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the task matches the specified criteria.
        /// </summary>
        /// <param name="sequenceUri">The sequence URI.</param>
        /// <param name="channel">The work data channel e.g. detector1.</param>
        /// <param name="workData">The data to pass to the task's work method.</param>
        /// <returns>Result.</returns>
        public bool Equals(Uri sequenceUri, string channel, object workData)
        {
            // Matching uses the same three criteria as for injection tasks, with the sequence URI
            // in place of the injection URI.
            return UriHelper.IsUriMatch(SequenceUri, sequenceUri)
                && string.Equals(Channel, channel, StringComparison.CurrentCultureIgnoreCase)
                && InjectionTaskMaster.AreEqual(WorkData, workData);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            SequenceTask rhs = obj as SequenceTask;
            return rhs != null && Equals(rhs.SequenceUri, rhs.Channel, rhs.WorkData);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is the XOR of the URI, channel and work data hashes. A null WorkData adds
            // nothing, so a task with null data hashes to the URI hash XOR the channel hash.
            int result = this.SequenceUri.GetHashCode() ^ this.Channel.GetHashCode();
            if (this.WorkData != null)
            {
                result ^= this.WorkData.GetHashCode();
            }

            return result;
        }
    }

    /// <summary>
    /// A task to process a single injection in a specific channel (e.g. detector)
    /// </summary>
    public class InjectionTask
    {
        /// <summary>
        /// Gets the injection URI.
        /// </summary>
        /// <value>The injection URI.</value>
        public Uri InjectionUri { get; private set; }

        /// <summary>
        /// Gets the work data channel e.g. detector1.
        /// </summary>
        /// <value>The work data channel.</value>
        public string Channel { get; private set; }

        /// <summary>
        /// Gets the method that processes the injection's data.
        /// </summary>
        /// <value>The work method.</value>
        public Func<IInjection, InjectionTask, InjectionTaskResult> WorkAction { get; private set; }

        /// <summary>
        /// Gets the data that is passed to the task during processing.
        /// </summary>
        /// <value>The work data.</value>
        public object WorkData { get; private set; }

        /// <summary>
        /// Gets the current subscriber count.
        /// </summary>
        public int SubscriberCount
        {
            get
            {
                int result = 0;
                lock (m_Subscribers)
                {
                    result = m_Subscribers.Count;
                }

                return result;
            }
        }

        /// <summary>
        /// The subscribers.
        /// </summary>
        private List<InjectionTaskSubscriber> m_Subscribers = new List<InjectionTaskSubscriber>();

        /// <summary>
        /// Initializes a new instance of the InjectionProcessingTask class.
        /// </summary>
        /// <param name="injectionUri">The injection URI.</param>
        /// <param name="channel">The work data channel e.g. detector1</param>
        /// <param name="workData">The data to pass to the task's work method.</param>
        /// <param name="workAction">The method that processes the injection's data.</param>
        public InjectionTask(Uri injectionUri, string channel, object workData, Func<IInjection, InjectionTask, InjectionTaskResult> workAction)
        {
            if (injectionUri == null)
            {
                throw new ArgumentNullException("injectionUri");
            }

            if (workAction == null)
            {
                throw new ArgumentNullException("workAction");
            }

            InjectionUri = injectionUri;
            // A null channel is stored as empty. This keeps GetHashCode from failing and makes a
            // null channel match an empty one in Equals.
            Channel = channel ?? string.Empty;
            WorkData = workData;
            WorkAction = workAction;
        }

        /// <summary>
        /// Subscribes the specified subscriber for notification of the task's completion.
        /// </summary>
        /// <param name="subscriber">
        /// The subscriber.
        /// <remarks>Cannot be null.</remarks>
        /// </param>
        public void Subscribe(InjectionTaskSubscriber subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException("subscriber");
            }

            lock (m_Subscribers)
            {
                // A duplicate subscriber is ignored, so each one is notified at most once per
                // completion.
                if (!m_Subscribers.Contains(subscriber))
                {
                    m_Subscribers.Add(subscriber);
                }
            }
        }

        /// <summary>
        /// Unsubscribes the specified subscriber from notification of the task's completion.
        /// </summary>
        /// <param name="subscriber">The subscriber to unsubscribe.</param>
        public void Unsubscribe(InjectionTaskSubscriber subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException("subscriber");
            }

            lock (m_Subscribers)
            {
                if (m_Subscribers.Contains(subscriber))
                {
                    m_Subscribers.Remove(subscriber);
                }
            }
        }

        /// <summary>
        /// Clears all subscribers from notification of the task's compeletion.
        /// </summary>
        public void ClearSubscribers()
        {
            lock (m_Subscribers)
            {
                m_Subscribers.Clear();
            }
        }

        /// <summary>
        /// Reports the completed task and result to all subscribers.
        /// </summary>
        /// <param name="result">The result of the task.</param>
        public void ReportCompletion(InjectionTaskResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            lock (m_Subscribers)
            {
                // Subscriber callbacks run while the subscriber lock is held. A subscriber that
                // calls Subscribe or Unsubscribe on another thread and waits for it would block.
                // Exceptions are swallowed so that one failing subscriber does not stop the rest
                // from being notified.
                foreach (InjectionTaskSubscriber subscriber in m_Subscribers)
                {
                    try
                    {
                        subscriber.ReportInjectionTaskCompletion(this, result);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the task matches the specified criteria.
        /// </summary>
        /// <param name="injectionUri">The injection URI.</param>
        /// <param name="channel">The work data channel e.g. detector1.</param>
        /// <param name="workData">The data to pass to the task's work method.</param>
        /// <returns>Result.</returns>
        public bool Equals(Uri injectionUri, string channel, object workData)
        {
            // The URI match goes through UriHelper rather than Uri equality. The channel
            // comparison ignores case, and work data is compared by InjectionTaskMaster.AreEqual.
            return UriHelper.IsUriMatch(InjectionUri, injectionUri)
                && string.Equals(Channel, channel, StringComparison.CurrentCultureIgnoreCase)
                && InjectionTaskMaster.AreEqual(WorkData, workData);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            InjectionTask rhs = obj as InjectionTask;
            return rhs != null && Equals(rhs.InjectionUri, rhs.Channel, rhs.WorkData);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is the XOR of the URI, channel and work data hashes. Null WorkData is
            // skipped, so it contributes nothing.
            int result = this.InjectionUri.GetHashCode() ^ this.Channel.GetHashCode();
            if (this.WorkData != null)
            {
                result ^= this.WorkData.GetHashCode();
            }

            return result;
        }
    }
}
