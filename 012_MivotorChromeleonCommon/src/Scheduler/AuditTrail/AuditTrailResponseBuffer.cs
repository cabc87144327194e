/*
 * Keeps audit trail query results in memory under a new GUID key so a client can page through
 * them. Add copies the entries and returns the key, and each GetChunk call removes and returns the
 * next block of up to the requested size. A timer started in the constructor calls CleanUp
 * periodically to drop buffers that are fully read or have been idle longer than the configured
 * expiry. The outer lock guards the dictionary and each buffer's own lock guards its list, so
 * chunks of different queries can be served in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    /// <summary>
    /// This class buffers a list of audit trail entries in memory.
    /// </summary>
    /// Since a client might query a lot of audit trail information, it will get partial answers from the 
    /// TaskService and deliver them chunk by chunk, until it has all requested information.
    /// The responsibility of this class is to hold the requested audit trail information and deliver it
    /// chunk by chunk on request of the client.
    public class AuditTrailResponseBuffer : IDisposable
    {
        /// <summary>
        /// One buffered query result. Its list shrinks as chunks are taken, and LastAccessTime
        /// records the last read so an idle result can expire.
        /// </summary>
        private class BufferedResponse
        {
            private List<AuditTrailEntry> m_Entries;
            private object m_Sync = new object();

            public BufferedResponse(IEnumerable<AuditTrailEntry> entries)
            {
                // Copies the sequence immediately, so a lazy query runs once here and later
                // changes to the caller's collection do not reach the buffer.
                m_Entries = new List<AuditTrailEntry>(entries);
                LastAccessTime = DateTime.Now;
            }

            /// <summary>
            /// Dequeue a chunk out of the list with audit trail entries.
            /// </summary>
            public IEnumerable<AuditTrailEntry> GetChunk(int count, out bool hasMoreEntries)
            {
                lock (m_Sync)
                {
                    LastAccessTime = DateTime.Now;

                    // we forgot the list of entries, there is nothing to return
                    if (m_Entries == null)
                    {
                        hasMoreEntries = false;
                        return new List<AuditTrailEntry>();
                    }

                    // Take followed by Skip into a new list works like a dequeue. With 25 entries
                    // and count 10, three calls return 10, 10 and 5 entries with hasMoreEntries
                    // true, true, false. A count of zero or less returns an empty chunk and leaves
                    // the list unchanged.
                    var chunk = m_Entries.Take(count).ToList();
                    m_Entries = m_Entries.Skip(count).ToList();
                    hasMoreEntries = m_Entries.Count > 0;

                    return chunk;
                }
            }

            private DateTime LastAccessTime { get; set; }

            public bool IsExpired
            {
                get
                {
                    lock (m_Sync)
                    {
                        // An emptied list counts as expired at once, so the buffer is removed at
                        // the first clean-up after its last chunk was taken.
                        if (m_Entries == null || m_Entries.Count() == 0)
                            return true;
                        
                        // check if the system time is modified (e.g. if it switched into summer time)
                        if (LastAccessTime > DateTime.Now)
                        {
                            LastAccessTime = DateTime.Now;
                            return false;
                        }

                        return (DateTime.Now - LastAccessTime) > Scheduler.Default.AuditTrailInternalBuffersExpiry;
                    }
                }
            }
        }

        private Dictionary<string, BufferedResponse> m_Responses;
        private object m_Sync = new object();
        private Timer m_CleanUpTimer;

        public AuditTrailResponseBuffer()
        {
            m_Responses = new Dictionary<string, BufferedResponse>();

            m_CleanUpTimer = new Timer();
            // The interval setting is read once, in minutes, and converted to milliseconds for the
            // timer. Later changes to the setting do not affect a buffer that already exists.
            m_CleanUpTimer.Interval = TimeSpan.FromMinutes(Scheduler.Default.AuditTrailCleanUpInternalBuffersIntervalMinutes).TotalMilliseconds;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so CleanUp can run at
            // the same time as Add or GetChunk. All dictionary access therefore goes through
            // m_Sync.
            m_CleanUpTimer.Elapsed += OnCleanUpTimerElapsed;
            m_CleanUpTimer.Start();
        }

        public void Dispose()
        {
            // Stops and releases the timer but leaves the buffered responses in the dictionary.
            if (m_CleanUpTimer == null) return;

            m_CleanUpTimer.Stop();
            m_CleanUpTimer.Dispose();
        }

        /// <summary>
        /// Adds a list of audit trail entries to the buffer.
        /// </summary>
        /// <param name="entries">List of audit trails entries, which should be buffered for further retrieval.</param>
        /// <returns>An unique id, which can be used to retrieve chunks out of the added entries.</returns>
        public string Add(IEnumerable<AuditTrailEntry> entries)
        {
            var id = string.Empty;
            // The buffer is built outside the lock, so copying a large result does not hold up
            // other callers.
            var response = new BufferedResponse(entries);


            lock (m_Sync)
            {
                // Draws GUIDs until one is not already a key, so no id is reused while an earlier
                // buffer under it is still held.
                do
                {
                    id = Guid.NewGuid().ToString();
                } while (m_Responses.ContainsKey(id));

                m_Responses[id] = response; 
            }

            return id;
        }

        /// <summary>
        /// Removes expired buffered responses.
        /// </summary>
        public void CleanUp()
        {
            List<string> keysToRemove;
            lock (m_Sync)
            {
                // The expired keys are collected into a list before removal, because removing
                // dictionary entries while enumerating Keys throws.
                keysToRemove = (from key in m_Responses.Keys
                    where m_Responses[key].IsExpired
                    select key).ToList();

                foreach (var key in keysToRemove)
                {
                    m_Responses.Remove(key);
                }
            }
        }

        /// <summary>
        /// Retrieves a chunk of audit trail entries from the buffer.
        /// </summary>
        /// <param name="id">The unique id of the buffer.</param>
        /// <param name="size">Max number of audit trail entries to returns.</param>
        /// <param name="hasMoreEntries">Indicates if there are more audit trail informations available.</param>
        /// <returns>A list of audit trail entries.</returns>
        public IEnumerable<AuditTrailEntry> GetChunk(string id, int size, out bool hasMoreEntries)
        {
            BufferedResponse bufferedResponse = null;
            lock (m_Sync)
            {
                // An unknown or already removed id returns an empty list with hasMoreEntries
                // false. This is the same answer as a fully read buffer.
                if (!m_Responses.TryGetValue(id, out bufferedResponse))
                {
                    hasMoreEntries = false;
                    return new List<AuditTrailEntry>();
                }
            }

            // The chunk is read outside the dictionary lock. If CleanUp removes the buffer
            // meanwhile, this call still reads from the object it already holds.
            return bufferedResponse.GetChunk(size, out hasMoreEntries);
        }

        private void OnCleanUpTimerElapsed(object sender, ElapsedEventArgs e)
        {
            CleanUp();
        }
    }
}
