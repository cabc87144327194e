using System;
using System.Collections.Generic;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// Keeps a buffer of online audit trail entries that can be used to synchronize live data
    /// to clients.
    /// </summary>
    internal class OnlineAuditTrailBuffer
    {
        public const int MaxMessageCount = 2500;
        /// <summary>
        /// On overflow the buffer is cut to 2000 and not to 2500, so trimming happens once per 500
        /// or so messages instead of on every add. For example, 2501 messages lose their oldest
        /// 501.
        /// </summary>
        public const int MessageCountAfterOverflow = 2000;

        private readonly string m_InstrumentName;
        private readonly List<AuditTrailMessage> m_Messages;

        /// <summary>
        /// These are indexes into m_Messages of the last two injection-end messages, with -1
        /// meaning none. They must be shifted whenever leading messages are removed.
        /// </summary>
        private int m_IndexOfLastInjectionEnd = -1;
        private int m_IndexOfSecondToLastInjectionEnd = -1;

        public OnlineAuditTrailBuffer(string instrument)
        {
            if (String.IsNullOrEmpty(instrument))
                throw new ArgumentException(Properties.Resources.ErrorEmptyInstrumentName);

            m_InstrumentName = instrument;
            m_Messages = new List<AuditTrailMessage>();
        }

        public string InstrumentName
        {
            get { return m_InstrumentName; }
        }

        public int IndexOfLastInjectionEnd
        {
            get { return m_IndexOfLastInjectionEnd; }
            private set { m_IndexOfLastInjectionEnd = value; }
        }

        public int IndexOfSecondToLastInjectionEnd
        {
            get { return m_IndexOfSecondToLastInjectionEnd; }
            private set { m_IndexOfSecondToLastInjectionEnd = value; }
        }

        /// <summary>
        /// Adds an audit trail message to the buffer of online messages for this instrument.
        /// </summary>
        /// <remarks>
        /// Whenever a message indicates that an injection has ended, data for the previous injection
        /// is removed.
        /// In addition, whenever the maximum number of messages is reached, the oldest messages are removed.
        /// </remarks>
        public void Add(AuditTrailMessage message)
        {
            if (message == null)
                throw new ArgumentNullException("message");

            // An ID is assigned here because lookup by start ID relies on messages having IDs.
            if (String.IsNullOrEmpty(message.Id))
                message.Id = AuditTrailRecorder.NewAuditTrailMessageId();

            lock (m_Messages)
            {
                // On a new injection end, everything up to and including the second-to-last end is
                // dropped. This keeps the last completed injection plus the current one. For
                // example, with ends at 3 and 8, items 0 to 3 are removed and the last end moves
                // from 8 to 4.
                if (message.IsInjectionRunEnd)
                {
                    // Remove everything before the second to last injection end message
                    if (IndexOfSecondToLastInjectionEnd >= 0)
                    {
                        if (IndexOfSecondToLastInjectionEnd < m_Messages.Count)
                        {
                            m_Messages.RemoveRange(0, IndexOfSecondToLastInjectionEnd + 1);
                            IndexOfLastInjectionEnd -= IndexOfSecondToLastInjectionEnd + 1;
                        }
                        else
                        {
                            m_Messages.Clear();
                            IndexOfLastInjectionEnd = -1;
                        }
                    }

                    IndexOfSecondToLastInjectionEnd = IndexOfLastInjectionEnd;
                    // The new end message sits at Count because it is added just below.
                    IndexOfLastInjectionEnd = m_Messages.Count;
                }

                m_Messages.Add(message);

                if (m_Messages.Count > MaxMessageCount)
                {
                    int countToKeep = MessageCountAfterOverflow;
                    int countToRemove = m_Messages.Count - countToKeep;
                    m_Messages.RemoveRange(0, countToRemove);
                    
                    // After trimming, an index can become negative, which then reads like "none".
                    // For example, index 100 minus 501 gives -401.
                    if (IndexOfLastInjectionEnd >= 0)
                        IndexOfLastInjectionEnd -= countToRemove;

                    if (IndexOfSecondToLastInjectionEnd >= 0)
                        IndexOfSecondToLastInjectionEnd -= countToRemove;
                }
            }
        }

        /// <summary>
        /// Returns a list of messages in the buffer, beginning with a given message.
        /// </summary>
        /// <param name="startId">The ID of the message where the message list should begin. If the ID
        /// is empty or null, the lookup is by time, otherwise, the message is looked up by ID.
        /// It is possible that this message no longer exists in the buffer.</param>
        /// <param name="startTime">If the message ID is not given, startTime must be given. If it is
        /// given, the message list begins with the first message where message.Time is greater
        /// than or equal to the given startTime.</param>
        /// <param name="maxMessageCount">If maxMessageCount is not null, the number of returned messages
        /// does not exceed the given value.</param>
        public IList<AuditTrailMessage> GetMessages(string startId, DateTimeOffset? startTime, int? maxMessageCount)
        {
            List<AuditTrailMessage> messages;

            lock (m_Messages)
            {
                if (m_Messages.Count > 0 && (!String.IsNullOrEmpty(startId) || startTime != null))
                {
                    if (!String.IsNullOrEmpty(startId))
                    {
                        messages = GetMessagesStartingWith(startId);
                    }
                    else
                    {
                        messages = GetMessagesAtOrAfter(startTime.Value);
                    }
                }
                else
                {
                    messages = m_Messages;
                }

                // Only a null result can reach this point from a time lookup where every message
                // is older than startTime. In that case null is returned.
                if (maxMessageCount != null && messages != null && messages.Count > maxMessageCount.Value)
                {
                    messages = messages.GetRange(0, maxMessageCount.Value);
                }

                // Only the live list itself needs copying. GetRange results are already separate
                // lists.
                if (messages == m_Messages)
                {
                    // m_Messages can of course get changed after this method has returned, so return
                    // a copy of the list, for now
                    messages = m_Messages.GetRange(0, m_Messages.Count);
                }
            }
            return messages;
        }

        private List<AuditTrailMessage> GetMessagesStartingWith(string startId)
        {
            // The last matching ID is used. An index of 0, or no match (-1), both return the whole
            // buffer.
            int index = m_Messages.FindLastIndex((message) => message.Id == startId);
            if (index > 0)
            {
                return m_Messages.GetRange(index, m_Messages.Count - index);
            }
            else
            {
                return m_Messages;
            }
        }

        private List<AuditTrailMessage> GetMessagesAtOrAfter(DateTimeOffset startTime)
        {
            int index = m_Messages.Count;
            List<AuditTrailMessage> messages = null;

            // This scans backward while messages are at or after startTime, assuming times do not
            // decrease through the list.
            while (index > 0 && startTime <= m_Messages[index - 1].Time)
            {
                --index;
            }

            // Index 0 means every message qualifies. Index equal to Count means none do, and null
            // is returned.
            if (index == 0)
            {
                messages = m_Messages;
            }
            else if (index < m_Messages.Count)
            {
                messages = m_Messages.GetRange(index, m_Messages.Count - index);
            }
            return messages;
        }
    }
}
