/*
 * Sends locking actions for one data source through a bulking send queue and keeps the server-side
 * locks alive with a periodic heart beat. Callers enqueue actions, and the queue hands each one to
 * DoExecute, which runs it, adopts any heart beat interval the server returned and puts the action
 * on a result queue. Results are handled either through the cache's thread switcher or by a caller
 * blocked in WaitForResult or WaitForAllResults, which wakes on m_ResultArrivedEvent. Locked items
 * are tracked by weak reference, and the timer turns itself off once none of them is alive.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using log4net;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Common;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Locking
{
    /// <summary>
    /// Internal class that sends locking actions to a data vault and
    /// keeps the locked items alive by heart beats.
    /// </summary>
    internal class DataVaultClient : IDataVaultClient, IDisposable
    {
        #region Private instance members

        private readonly LockingManager m_Owner;
        private readonly BulkingQueue m_SendQueue;
        /// <summary>
        /// Heart beat timer, raised on a pool thread; ExecuteHeartBeat turns it off when no locked
        /// item is alive, and AddLockedItem or Enqueue turn it back on.
        /// </summary>
        internal readonly System.Timers.Timer m_Timer;
        private readonly ItemCache m_Cache;
        #endregion

        private bool m_Disposed;
        /// <summary>
        /// Locked items keyed by id and held weakly, so tracking an item does not keep it alive;
        /// entries whose target is gone are pruned before each heart beat decision and in Dispose.
        /// Access only under m_LockedItemsSync.
        /// </summary>
        internal readonly Dictionary<Guid, Mivotor.Chromeleon.Data.Common.WeakReference<IDataItem>> m_LockedItems = new Dictionary<Guid, Mivotor.Chromeleon.Data.Common.WeakReference<IDataItem>>();
        private readonly object m_LockedItemsSync = new object();
        /// <summary>
        /// Executed actions waiting for HandleResult; DoExecute fills it and HandleResults drains
        /// it in arrival order, both under m_ResultQueueSync.
        /// </summary>
        internal readonly Queue<LockingAction> m_ResultsQueue = new Queue<LockingAction>();
        private readonly object m_ResultQueueSync = new object();
        /// <summary>
        /// Set after every executed action so a blocked WaitForResult can wake and drain the result
        /// queue; being auto-reset, each Set releases one waiter.
        /// </summary>
        internal readonly AutoResetEvent m_ResultArrivedEvent = new AutoResetEvent(false);

        /// <summary>
        /// 300000 ms is five minutes, used until a server response supplies its own interval.
        /// </summary>
        internal static double s_DefaultHeartBeatIntervalMilliSec = 300000d;
        internal double m_HeartBeatIntervalMilliSec = s_DefaultHeartBeatIntervalMilliSec;
        private static readonly ILog s_Log = LogManager.GetLogger(Mivotor.Chromeleon.Data.Common.LogNames.ShortName(typeof(DataVaultClient)));
        private readonly DataSourceServiceClient m_DataSourceServiceClient;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataVaultClient"/> class.
        /// </summary>
        /// <param name="cache">The cache.</param>
        /// <param name="dataSource">The data source.</param>
        /// <param name="manager">The manager</param>
        internal DataVaultClient(ItemCache cache, DataSource dataSource, LockingManager manager)
        {
            m_Cache = cache;
            DataSourceId = dataSource.Id;
            m_DataSourceServiceClient = LockingComponent.GetDataSourceServiceClient(dataSource);
            m_Owner = manager;
            // The timer starts enabled, so the first tick comes one interval after construction
            // even before any item is locked.
            m_Timer = new System.Timers.Timer(m_HeartBeatIntervalMilliSec);
            m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimer);
            m_Timer.Enabled = true;
            // The send queue is given DoExecute as the handler for its entries.
            m_SendQueue = new BulkingQueue(DoExecute);
        }
        #endregion
        #region Public Members

        /// <summary>
        /// Gets the data source id.
        /// </summary>
        /// <value>The data source id.</value>
        public Guid DataSourceId { get; private set; }
        #endregion

        /// <summary>
        /// Registering an id again replaces its weak reference. The timer is re-enabled because
        /// ExecuteHeartBeat turns it off whenever it found no live item.
        /// </summary>
        public void AddLockedItem(DataItem lockedDataItem)
        {
            lock (m_LockedItemsSync)
            {
                m_LockedItems[lockedDataItem.Id] = new Common.WeakReference<IDataItem>(lockedDataItem);
                m_Timer.Enabled = true;
            }
        }
        public void RemoveLockedItem(DataItem item)
        {
            lock (m_LockedItemsSync)
            {
                // An unknown id is ignored; the timer keeps running until a tick finds the set
                // empty.
                m_LockedItems.Remove(item.Id);
            }
        }

        private void OnTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Any exception is logged and dropped, so a failed heart beat leaves the timer in
            // place for the next tick.
            try
            {
                ExecuteHeartBeat();
            }
            catch (Exception ex)
            {
                s_Log.Error("heart beat thread exited with exception ", ex);
            }
        }
        private void ExecuteHeartBeat()
        {
            // Skips the tick after disposal, and also while the send queue is running, because
            // every send already restarts the countdown in Enqueue.
            if (m_Disposed)
            {
                return;
            }
            //already one is runing do not execute a new one
            if (m_SendQueue.IsRunning)
            {
                return;
            }

            lock (m_LockedItemsSync)
            {
                // Pruning first keeps items that have been garbage collected from prolonging the
                // heart beat.
                CleanUpEnlistements();
                if (m_LockedItems.Count > 0)
                {
                    Enqueue(new HeartBeatAction(new HeartBeatCommand(m_Owner.Identity)));
                }
                else
                {
                    //deactivate timer
                    m_Timer.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Callers must hold m_LockedItemsSync. Dead keys are copied into a list first because
        /// removing from a Dictionary while enumerating it throws.
        /// </summary>
        internal void CleanUpEnlistements()
        {
            List<Guid> list = m_LockedItems.Where(pair => !pair.Value.IsAlive).Select(pair => pair.Key).ToList();
            list.ForEach(guid => m_LockedItems.Remove(guid));
        }
        /// <summary>
        /// Enqueues the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        public void Enqueue(LockingAction request)
        {
            // Throws once disposed. Assigning Interval restarts the countdown, so the next heart
            // beat comes one full interval after the latest send; with 300000 ms, a send at minute
            // 2 moves the next tick to minute 7.
            if (m_Disposed)
            {
                throw new ObjectDisposedException("DataVaultClient");
            }

            s_Log.DebugFormat("scheduling heart beat check in {0} ms", m_HeartBeatIntervalMilliSec);
            m_Timer.Interval = m_HeartBeatIntervalMilliSec;
            m_Timer.Enabled = true;
            // Binding the action to this client lets it reach DataSourceServiceClient when it
            // executes.
            request.DataVaultClient = this;
            s_Log.DebugFormat("Enqueuing locking action {0}", request.ToString());

            m_SendQueue.Enqueue(request);
        }
        /// <summary>
        /// Enqueues the specified requests.
        /// </summary>
        /// <param name="actions">The requests.</param>
        public void Enqueue(IEnumerable<LockingAction> actions)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException("DataVaultClient");
            }

            s_Log.DebugFormat("scheduling heart beat check in {0} ms", m_HeartBeatIntervalMilliSec);
            m_Timer.Interval = m_HeartBeatIntervalMilliSec;
            m_Timer.Enabled = true;

            // Every action in the batch is bound to this client before the whole batch is handed
            // to the send queue.
            foreach (var a in actions)
            {
                a.DataVaultClient = this;
                s_Log.DebugFormat("Enqueuing locking action {0}", a.ToString());
            }
            m_SendQueue.Enqueue(actions);
        }

        /// <summary>
        /// Processed the request.
        /// </summary>
        /// <param name="action">The request.</param>
        private void DoExecute(IQueueEntry action)
        {
            // The entry is cast to LockingAction and used without a null check, so every queued
            // entry is expected to be a LockingAction.
            var lockingAction = action as LockingAction;
            lockingAction.DataVaultClient = this;
            s_Log.DebugFormat("Executing locking action {0}", lockingAction.ToString());
            action.Execute();
            // A server-supplied interval in seconds replaces the current one: 120 becomes 120000
            // ms and is applied to the running timer at once.
            if (lockingAction.ReceivedHeartBeatIntervalSec != null)
            {
                var newInterval = lockingAction.ReceivedHeartBeatIntervalSec.Value * 1000;
                if (newInterval != m_HeartBeatIntervalMilliSec)
                {
                    m_HeartBeatIntervalMilliSec = newInterval;
                    m_Timer.Interval = m_HeartBeatIntervalMilliSec;
                    s_Log.DebugFormat("scheduling heart beat check in {0} ms", m_HeartBeatIntervalMilliSec);
                }
            }

            // The action is queued for result handling before the event is set, so a waiter woken
            // by this Set finds it in the queue.
            lock (m_ResultQueueSync)
            {
                m_ResultsQueue.Enqueue(lockingAction);
            }
            // Log-off results are never dispatched to the thread switcher. Without a switcher,
            // results stay queued until a WaitFor method drains them.
            if (!(action is LogOffAction))
            {
                var switcher = m_Cache.ThreadSwitcher;
                if (switcher != null)
                {
                    switcher.SwitchThread(HandleAllResults, m_Cache);
                }
            }
            s_Log.DebugFormat("setting waithandle for {0}", action);
            m_ResultArrivedEvent.Set();
        }

        private void HandleAllResults()
        {
            HandleResults(null);
        }
        /// <summary>
        /// Handles the results.
        /// </summary>
        /// <param name="stopAt">if not null. we will stop after the specified action has been processed</param>
        /// <returns>The results that have been handled</returns>
        public IEnumerable<LockingAction> HandleResults(LockingAction stopAt)
        {
            // Handles queued results in arrival order and returns them. With stopAt set, it stops
            // right after that action and leaves later results for the next call; with null it
            // drains the queue.
            var handledActions = new List<LockingAction>();
            while (m_ResultsQueue.Count > 0)
            {
                LockingAction lockingAction;
                lock (m_ResultQueueSync)
                {
                    lockingAction = m_ResultsQueue.Dequeue();
                }
                s_Log.DebugFormat("HandleResults processing {0}", lockingAction);
                lockingAction.HandleResult();
                handledActions.Add(lockingAction);

                if (stopAt != null && stopAt == lockingAction)
                {
                    break;
                }
            }
            return handledActions;
        }

        /// <summary>
        /// Call this before releasing the current checked-out instance
        /// </summary>
        public void ResetCommunicationError()
        {
            // Has no effect when the client has no service client.
            if (m_DataSourceServiceClient != null)
            {
                m_DataSourceServiceClient.ResetLastCommunicationError();
            }
        }

        public bool SimulationMode
        {
            // This client always talks to a real data vault.
            get { return false; }
        }

        /// <summary>
        /// Gets the DataSourceServiceClient of this scoped connection instance 
        /// </summary>
        /// <returns>the DataSourceServiceClient of this scoped connection instance</returns>
        public DataSourceServiceClient DataSourceServiceClient
        {
            get { return m_DataSourceServiceClient; }
        }
        /// <summary>
        /// Waits for all pending results.
        /// </summary>
        public IEnumerable<LockingAction> WaitForAllResults()
        {
            // Waits for the last action in the send queue; since results are handled in order,
            // every earlier result is handled on the way. With an empty send queue it only drains
            // results already present.
            var action = m_SendQueue.PeekLast() as LockingAction;
            if (action != null)
            {
                return WaitForResult(action);
            }
            return HandleResults(null);
        }

        /// <summary>
        /// Processed the results of all actions until the one specified was processed.
        /// </summary>
        /// <param name="action">The last action</param>
        public IEnumerable<LockingAction> WaitForResult(LockingAction action)
        {
            var handledActions = new List<LockingAction>();
            // An action already completed, for example by the thread switcher, returns an empty
            // list without waiting.
            if (action.Completed)
            {
                return handledActions;
            }
            
            // Handles whatever has already arrived before blocking.
            handledActions.AddRange(HandleResults(action));
            var commsTimeout = Mivotor.Chromeleon.Data.Common.DataServiceBindingFactory.GetNetTcpTimeout();
            // Each wait may take three times the NetTcp timeout; a one-minute timeout gives three
            // minutes, reported in minutes in the timeout message.
            var acquireLockTimeout = commsTimeout + commsTimeout + commsTimeout;
            while (!action.Completed)
            {
                s_Log.DebugFormat("waiting on waithandle");
                // The loop repeats because a signal may belong to an earlier action; each wake
                // drains results up to the target.
                var didArrive = m_ResultArrivedEvent.WaitOne(acquireLockTimeout);
                s_Log.DebugFormat("passed waithandle");
                if (!didArrive)
                {
                    var message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorPessimisticLockingTimeoutFormat, acquireLockTimeout.TotalMinutes);
                    throw new TimeoutException(message);
                }
                handledActions.AddRange(HandleResults(action));
            }
            s_Log.DebugFormat("WaitForResult returns. processed [{0}]", handledActions.ToDelimitedString());
            return handledActions;
        }

        public void Dispose()
        {
            if (m_Disposed == false)
            {
                // The timer is stopped first so no new heart beat is queued during shutdown.
                m_Timer.Enabled = false;
                try
                {
                    // A timeout while draining is logged rather than thrown, so disposal always
                    // goes on to the log off step.
                    WaitForAllResults();
                }
                catch (TimeoutException timeout)
                {
                    s_Log.Warn(timeout.Message, timeout);
                }

                lock (m_LockedItemsSync)
                {
                    CleanUpEnlistements();
                    // A log off is queued only if live locked items remain. It is enqueued before
                    // m_Disposed is set, because Enqueue throws once that flag is true.
                    if (m_LockedItems.Count > 0)
                    {
                        m_LockedItems.Clear();
                        if (m_DataSourceServiceClient != null)
                        {
                            Enqueue(new LogOffAction(m_DataSourceServiceClient, new LogOffCommand(m_Owner.Identity)));
                        }
                    }
                    m_Disposed = true;
                }
            }
        }
    }
}
