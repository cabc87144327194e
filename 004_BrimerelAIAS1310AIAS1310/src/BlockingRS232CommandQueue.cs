using System.Threading;

namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// Queue of Command objects that holds at most one Status request at a time. m_CountStatus
    /// counts the Status commands currently queued.
    /// </summary>
    public class BlockingRS232CommandQueue : ListQueue<object>
    {
        private int m_CountStatus = 0;


        public BlockingRS232CommandQueue(int size)
        {
            m_Size = size;
        }

        /// <summary>
        /// Every item must be a Command: the cast throws InvalidCastException for anything else,
        /// after the capacity and Quit checks have passed.
        /// </summary>
        public new EnumQueueStatus Enqueue(object t)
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

                // Reduce the response time for "GetStatus" request
                // In the new RS232 protocol, the drive will reply the last command after sending an "ack"
                // to the client. So the response time of last command "GetStatus" message will be
                // "processing time of previous command" + "pollStatus delay time" + "status time".
                //
                // To reduce the response time, we do not allow duplicated status requests to 
                // be returned more than once,
                Command cmd = (Command)t;
                // The base class may have emptied the list without resetting the counter, so the
                // counter is resynchronised when no Status command is actually queued.
                if (cmd.GetCommandId() == CommandId.Status && m_CountStatus != 0
                    && !Exists(o => ((Command)o).GetCommandId() == CommandId.Status))
                {
                    m_CountStatus = 0;
                }

                // A second Status request reports Ok but is dropped, so callers cannot tell that
                // it was skipped.
                if (cmd.GetCommandId() == CommandId.Status && m_CountStatus != 0)
                {
                    // Do not add this request to the queue
                    return EnumQueueStatus.Ok;
                }
                else if (cmd.GetCommandId() == CommandId.Status && m_CountStatus == 0)
                {
                    // Allow adding the status request to the queue.
                    m_CountStatus++;
                }

                // Enqueue the request
                Add(t);

                //signal  waiting thread  that object is added to the list
                Monitor.PulseAll(m_Key);
            }

            return EnumQueueStatus.Ok;
        }

        /// <summary>
        /// Keeps m_CountStatus in step when a Status command leaves the queue, which lets the next
        /// Status request be queued again.
        /// </summary>
        new public bool Dequeue(out object t)
        {
            t = null;
            lock (m_Key)
            {
                while (!m_Quit && Count == 0)
                {
                    //wait to get element from collection
                    Monitor.Wait(m_Key);
                }

                if (Count == 0)
                {
                    return false;
                }
                t = this[0];
                RemoveAt(0);

                // update m_CountStatus
                Command cmd = (Command)t;
                if (cmd.GetCommandId() == CommandId.Status)
                {
                    m_CountStatus--;
                }

                //signal  waiting thread  that object is removed from the list
                Monitor.PulseAll(m_Key);
            }

            return true;
        }

        /// <summary>
        /// Private and hidden with new, so ListQueue's own Clear calls in ClearEnqueue and Quit run
        /// List&lt;T&gt;.Clear and do not reset m_CountStatus.
        /// </summary>
        new private void Clear()
        {
            lock (m_Key)
            {
                // Reset the counter for status commands
                m_CountStatus = 0;
                base.Clear();
            }
        }

        /// <summary>
        /// Remove the all pending status requests in the queue
        /// </summary>
        public void RemoveAllStatusRequests()
        {
            lock (m_Key)
            {
                if (Count == 0)
                {
                    return;
                }

                int end = Count - 1;
                // Iterates from the end so that RemoveAt does not shift indices that are still to
                // be visited.
                for (int i = end; i >= 0; i--)
                {
                    object request = this[i];
                    Command cmd = (Command)request;
                    if (cmd.GetCommandId() == CommandId.Status)
                    {
                        RemoveAt(i);
                        // Decrements once per removed Status command, so the counter returns to
                        // zero when they are all gone.
                        m_CountStatus--;
                    }
                }

                //signal waiting thread that object is changed in the list
                Monitor.PulseAll(m_Key);
            }
        }
    }
}
