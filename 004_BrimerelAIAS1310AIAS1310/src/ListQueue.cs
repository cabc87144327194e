using System.Collections.Generic;
using Brimerel.AIAS1310.AIAS1310.Utils;
using System.Threading;
namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// Bounded blocking FIFO built on List&lt;T&gt;. Every mutation by its own methods locks m_Key
    /// and pulses it, so consumers blocked in Dequeue wake on any change, including Quit.
    /// </summary>
    public abstract class ListQueue<T> : List<T>
    {
        /// <summary>
        /// Shared with subclasses so their overriding Enqueue, Dequeue and removal loops take the
        /// same lock and the same Monitor wait set.
        /// </summary>
        protected readonly object m_Key = new object();
        private readonly TracerSingleton m_Tracer = TracerSingleton.Instance;
        public enum EnumQueueStatus
        {
            Ok,
            Full,
            Quit,
        }

        /// <summary>
        /// Upper bound checked only by Enqueue; InsertAt, ClearEnqueue and ClearEnqueueUrgent add
        /// without checking it.
        /// </summary>
        protected int m_Size;
        protected bool m_Quit = false;
        protected bool m_UrgentInsert = false;

        /// <summary>
        /// Only Enqueue checks the size, so a size of zero or less makes every Enqueue return Full.
        /// </summary>
        public ListQueue(int size)
        {
            m_Size = size;
        }

        public ListQueue()
        {
            // Default capacity when no size is given.
            m_Size = 500;
        }

        public bool UrgentInsert
        {
            get
            {
                return m_UrgentInsert;
            }
            set
            {
                // Traces every change, including a set to the same value, because each Dequeue
                // sets it to false.
                m_Tracer.DumpWithTime("AIAS1310: queue.UrgentInsert changes from:  " + m_UrgentInsert + " ---> " + value);
                m_UrgentInsert = value;
            }

        }

        /// <summary>
        /// Goes through base.Insert because the public Insert below is hidden and throws
        /// NotSupportedException. An index outside 0..Count throws from List&lt;T&gt; while the
        /// lock is held.
        /// </summary>
        public void InsertAt(int index, T t)
        {
            lock (m_Key)
            {
                // The flag stays true until the next successful Dequeue resets it.
                UrgentInsert = true;
                base.Insert(index, t);
                //signal  waiting thread  that object is added to the list
                Monitor.PulseAll(m_Key);
            }
        }

        public void Pulse()
        {
            lock (m_Key)
            {
                //Signal  Waiting Thread
                Monitor.PulseAll(m_Key);
            }
        }

        /// <summary>
        /// The Full check runs before the Quit check, so a full queue after Quit still reports
        /// Full.
        /// </summary>
        public EnumQueueStatus Enqueue(T t)
        {
            lock (m_Key)
            {
                if (Count >= m_Size)
                {
                    return EnumQueueStatus.Full;
                }

                if (m_Quit)
                {
                    return EnumQueueStatus.Quit;
                }

                // base.Add is used because List<T>.Add is not hidden, and it is the only path that
                // honours m_Size.
                base.Add(t);
                m_Tracer.DumpWithTime("AIAS1310: queue.Enqueue - " + t);
                m_Tracer.DumpWithTime("AIAS1310: queue.count - " + Count);
                //signal  waiting thread  that object is added to the list
                Monitor.PulseAll(m_Key);
            }

            return EnumQueueStatus.Ok;

        }

        /// <summary>
        /// Add the object in front of the queue, by clearing the previous commands.
        /// Used for the high prioritized commands such as "stop" commands.
        /// </summary>
        /// <see cref="Clear"/>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool ClearEnqueueUrgent(T t)
        {
            // Unlike Enqueue, no capacity check: after Clear the queue holds exactly this one
            // item.
            lock (m_Key)
            {
                if (m_Quit)
                {
                    return false;
                }
                //Remove all pending request and Add new request to the front
                Clear();
                // Set after Clear so that readers of UrgentInsert see the flag together with the
                // single urgent item.
                UrgentInsert = true;
                base.Add(t);
                m_Tracer.DumpWithTime("AIAS1310: queue.ClearEnqueue - " + t);
                m_Tracer.DumpWithTime("AIAS1310: queue.count - " + Count);
                Monitor.PulseAll(m_Key);
            }

            return true;
        }

        /// <summary>
        /// Same as ClearEnqueueUrgent but leaves UrgentInsert unchanged.
        /// </summary>
        public bool ClearEnqueue(T t)
        {
            lock (m_Key)
            {
                if (m_Quit)
                {
                    return false;
                }
                //Remove all pending request and Add new request to the front
                Clear();
                base.Add(t);
                m_Tracer.DumpWithTime("AIAS1310: queue.ClearEnqueue - " + t);
                m_Tracer.DumpWithTime("AIAS1310: queue.count - " + Count);
                Monitor.PulseAll(m_Key);
            }

            return true;
        }

        public bool Dequeue(out T t)
        {
            t = default(T);

            lock (m_Key)
            {
                // A loop rather than one Wait, because PulseAll wakes every waiter and another
                // consumer may take the item first.
                while (!m_Quit && Count == 0)
                {
                    //wait to get element from collection
                    Monitor.Wait(m_Key);
                }

                // Reached with an empty queue only after Quit, so false means the queue has shut
                // down.
                if (Count == 0)
                {
                    return false;
                }
                t = base[0];
                // Any dequeue clears the urgent flag, even if the item taken was not the urgent
                // one.
                UrgentInsert = false;
                RemoveAt(0);
                m_Tracer.DumpWithTime("AIAS1310: queue.Dequeue - " + t);
                m_Tracer.DumpWithTime("AIAS1310: queue.count - " + Count);
                // Wakes threads waiting on m_Key for the queue to drain or change.
                Monitor.PulseAll(m_Key);
            }

            return true;
        }


        /// <summary>
        /// Get the object from the front without removing
        /// You should use Dequeue() to remove the object from the properly
        /// </summary>
        /// <returns></returns>
        public T Peek()
        {
            // No lock and no empty check: on an empty queue List<T> throws
            // ArgumentOutOfRangeException.
            return this[0];
        }


        /// <summary>
        /// Irreversible. After this, Enqueue returns Quit, both ClearEnqueue methods return false,
        /// and blocked Dequeue calls return false.
        /// </summary>
        public void Quit()
        {
            lock (m_Key)
            {
                m_Quit = true;
                // Pending items are discarded, not delivered, so consumers see an empty queue on
                // wake.
                Clear();
                Monitor.PulseAll(m_Key);
            }
        }


        #region Unsupported List<T> methods. Case 12526.
        /// <summary>
        /// This method is not supported by <see cref="ListQueue{T}"/>. Use <see cref="Enqueue"/>instead.
        /// </summary>
        /// <param name="collection"> Is not supported. </param>
        public new void AddRange(IEnumerable<T> collection)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This method is not supported by <see cref="ListQueue{T}"/>. Use <see cref="Enqueue"/>instead.
        /// </summary>
        /// <param name="index">Is not supported.</param>
        /// <param name="item">Is not supported.</param>
        public new void Insert(int index, T item)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This method is not supported by <see cref="ListQueue{T}"/>. Use <see cref="Enqueue"/>instead.
        /// </summary>
        /// <param name="index">Is not supported.</param>
        /// <param name="collection">Is not supported.</param>
        public new void InsertRange(int index, IEnumerable<T> collection)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This method is not supported by <see cref="ListQueue{T}"/>.
        /// </summary>
        public new void Reverse()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This method is not supported by <see cref="ListQueue{T}"/>.
        /// </summary>
        /// <param name="index">Is not supported.</param>
        /// <param name="count">Is not supported.</param>
        public new void Reverse(int index, int count)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This method is not supported by <see cref="ListQueue{T}"/>.
        /// </summary>
        public new void Sort()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This method is not supported by <see cref="ListQueue{T}"/>.
        /// </summary>
        /// <param name="comparison">Is not supported.</param>
        public new void Sort(System.Comparison<T> comparison)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This method is not supported by <see cref="ListQueue{T}"/>.
        /// </summary>
        /// <param name="comparer">Is not supported.</param>
        public new void Sort(IComparer<T> comparer)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This method is not supported by <see cref="ListQueue{T}"/>.
        /// </summary>
        /// <param name="index">Is not supported.</param>
        /// <param name="count">Is not supported.</param>
        /// <param name="comparer">Is not supported.</param>
        public new void Sort(int index, int count, IComparer<T> comparer)
        {
            throw new System.NotSupportedException();
        }
        #endregion
    };
}
