/*
 * Thread-safe FIFO of non-null items between producers and a waiting consumer. Every method except
 * WaitForData locks on the instance, and Add and AddRange signal an auto-reset event; after
 * Dispose, additions are dropped and RemoveFirstItem returns null.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Threading;

namespace Talrelor.Acquity.Driver
{
    internal class AcquityQueue<T> where T : class
    {
        private Queue<T> m_Queue;
        private bool m_QueueCanBeUsed;
        private readonly EventWaitHandle m_Wh;

        internal AcquityQueue()
        {
            m_QueueCanBeUsed = true;
            m_Queue = new Queue<T>(50);
            // Auto-reset: several Adds before a wait release it only once, so a consumer should
            // drain with RemoveFirstItem until it returns null.
            m_Wh = new AutoResetEvent(false);
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        internal bool IsGood()
        {
            return m_QueueCanBeUsed;
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        internal void Dispose()
        {
            m_QueueCanBeUsed = false;
            if (m_Queue != null)
            {
                m_Queue.Clear();
            }

            // All other methods check m_QueueCanBeUsed before touching the queue, so the null is
            // never dereferenced.
            m_Queue = null;
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        internal void Add(T req)
        {
            if (null != req && m_QueueCanBeUsed)
            {
                m_Queue.Enqueue(req);
                m_Wh.Set();
            }
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        internal void AddRange(ICollection<T> requests)
        {
            if (null != requests && m_QueueCanBeUsed)
            {
                foreach (var req in requests)
                {
                    if (null != req)
                    {
                        m_Queue.Enqueue(req);
                    }
                }

                // One signal covers the whole batch, and it is sent even when every item was null.
                m_Wh.Set();
            }
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        internal T RemoveFirstItem()
        {
            if (!m_QueueCanBeUsed)
            {
                return null;
            }
            if (m_Queue.Count > 0)
            {
                return m_Queue.Dequeue();
            }
            return null;
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        internal void Reset()
        {
            if (m_QueueCanBeUsed)
            {
                m_Queue.Clear();
            }
        }

        /// <summary>
        /// Not synchronized, so a blocked consumer holds no lock and producers can still add items.
        /// </summary>
        internal void WaitForData()
        {
            m_Wh.WaitOne();
        }
    }
}
