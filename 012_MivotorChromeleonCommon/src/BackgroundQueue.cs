using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using log4net;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    ///     A background queue, to allow enqueueing actions that should be executed in background, cleanly after each other.
    /// </summary>
    public class BackgroundQueue
    {
        #region Fields

        private readonly object m_Threadlock = new object();
        protected Queue<IQueueEntry> m_Queue = new Queue<IQueueEntry>();
        private readonly Action<IQueueEntry> m_Execute;
        /// <summary>
        /// Set to true when a worker is scheduled and back to false when that worker finds the
        /// queue empty. Both happen under m_Threadlock, so at most one worker runs and entries
        /// execute strictly in order.
        /// </summary>
        private bool m_IsRunning;
        private IQueueEntry m_CurrentEntry;

        #endregion

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(BackgroundQueue));

        #region Constructor

        public BackgroundQueue()
        { }

        public BackgroundQueue(Action<IQueueEntry> execute)
        {
            m_Execute = execute;
        }

        #endregion

        public bool IsRunning
        {
            get { return m_IsRunning; }
        }

        /// <summary>
        ///     Enqueus a new <see cref="IQueueEntry"/>.
        /// </summary>
        /// <param name="entry">
        ///     The Entry to be executed.
        /// </param>
        public virtual void Enqueue(IQueueEntry entry)
        {
            lock (m_Threadlock)
            {
                m_Queue.Enqueue(entry);
                EnsureQueueRunning();
            }
        }

        public virtual void Enqueue(IEnumerable<IQueueEntry> entries)
        {
            lock (m_Threadlock)
            {
                // All entries are appended before the worker can dequeue any of them.
                foreach (IQueueEntry entry in entries)
                {
                    m_Queue.Enqueue(entry);
                }
                EnsureQueueRunning();
            }
        }

        #region Functions

        /// <summary>
        /// Runs on a thread-pool thread. An exception from one entry is logged, and the loop moves
        /// on to the next entry. The worker exits only after seeing an empty queue under the same
        /// lock Enqueue takes. An entry added at that moment is either picked up here or starts a
        /// new worker.
        /// </summary>
        private void DoWork(object state)
        {
            while (true)
            {
                try
                {
                    // Get new entry from the queue, needs separate lock
                    lock (m_Threadlock)
                    {
                        if (m_Queue.Count == 0)
                        {
                            m_IsRunning = false;
                            return;
                        }
                        m_CurrentEntry = GetNextEntry();
                    }
                    // Execute Entry
                    DoExecute(m_CurrentEntry);
                }
                catch (Exception e)
                {
                    s_Log.Error(@"background action encountered exception", e);
                }
                finally
                {
                    // Clear the current entry
                    lock (m_Threadlock)
                    {
                        m_CurrentEntry = null;
                    }
                }
            }
        }

        /// <summary>
        ///     Gets the next entry to be executed.
        /// </summary>
        /// <returns>
        ///     The <see cref="IQueueEntry"/> that was retrieved from the queue.
        /// </returns>
        protected virtual IQueueEntry GetNextEntry()
        {
            return m_Queue.Dequeue();
        }

        /// <summary>
        ///     Executed an entry.
        /// </summary>
        /// <param name="entry">
        ///     The entry to be executed.
        /// </param>
        protected virtual void DoExecute(IQueueEntry entry)
        {
            // A delegate passed to the constructor replaces entry.Execute entirely.
            if (m_Execute != null)
            {
                m_Execute(entry);
                return;
            }

            entry.Execute();
        }

        #endregion
        
        /// <summary>
        /// The last <see cref="IQueueEntry"/> in the queue.
        /// </summary>
        internal IQueueEntry PeekLast()
        {
            // Returns the newest queued entry. If the queue is empty it returns the entry being
            // executed, and null when the queue is idle.
            lock (m_Threadlock)
            {
                var entry = m_Queue.LastOrDefault();
                return entry ?? m_CurrentEntry;
            }
        }

        private void EnsureQueueRunning()
        {
            if (m_IsRunning == false)
            {
                // The caller holds the lock here, so the new worker cannot inspect the queue
                // before m_IsRunning is set.
                ThreadPool.QueueUserWorkItem(DoWork);
                m_IsRunning = true;
            }
        }
    }
}
