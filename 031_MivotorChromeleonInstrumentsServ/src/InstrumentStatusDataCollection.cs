/*
 * Provides one process-wide map from instrument name to InstrumentStatusData, reached through
 * Instance, with every operation taking the dictionary's own lock. Names are matched without
 * regard to case. GetData and the indexer create an entry on first use, so they never return null.
 * Rename moves the same status object to a new key, so references callers already hold stay valid.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Instruments.Server
{
    // Class is implemented to be thread-safe
    internal class InstrumentStatusDataCollection
    {
        private Dictionary<string, InstrumentStatusData> m_DataItems;

        public InstrumentStatusDataCollection()
        {
            // With this comparer, "Pump1" and "PUMP1" refer to the same entry.
            var comparer = StringComparer.OrdinalIgnoreCase;
            m_DataItems = new Dictionary<string, InstrumentStatusData>(comparer);
        }

        public int Count { get { lock (m_DataItems) return m_DataItems.Count; } }

        /// <summary>
        /// Reading an unknown name through the indexer creates and stores a new, empty status
        /// object.
        /// </summary>
        public InstrumentStatusData this[string instrument] { get { return GetData(instrument); } }

        public static InstrumentStatusDataCollection Instance { get { return sm_Instance; } }

        public bool Contains(string instrument)
        {
            // Only null is rejected here, unlike the other methods; an empty name simply reports
            // false.
            if (instrument == null) throw new ArgumentNullException("instrument");

            bool contains;
            lock (m_DataItems)
                contains = m_DataItems.ContainsKey(instrument);

            return contains;
        }

        // gets current data for instrument, create new data object if required
        public InstrumentStatusData GetData(string instrument)
        {
            if (string.IsNullOrEmpty(instrument))
                throw new StringArgumentNullOrEmptyException("instrument");
            
            InstrumentStatusData data;
            lock (m_DataItems)
            {
                m_DataItems.TryGetValue(instrument, out data);
                if (data == null)
                {
                    data = new InstrumentStatusData();
                    m_DataItems.Add(instrument, data);
                }
            }

            return data;
        }

        public bool Rename(string oldName, string newName)
        {
            if (string.IsNullOrEmpty(oldName))
                throw new StringArgumentNullOrEmptyException("oldName");
            if (string.IsNullOrEmpty(newName))
                throw new StringArgumentNullOrEmptyException("newName");

            InstrumentStatusData data;
            lock (m_DataItems)
            {
                m_DataItems.TryGetValue(oldName, out data);
                // The != test is ordinal and case-sensitive, so a rename that only changes case
                // still runs and stores the new spelling. The method returns true whenever oldName
                // existed, even if nothing moved.
                if (data != null && oldName != newName)
                {
                    m_DataItems.Remove(oldName);
                    m_DataItems.Add(newName, data);
                }
            }

            return data != null;
        }

        public bool Remove(string instrument)
        {
            if (string.IsNullOrEmpty(instrument))
                throw new StringArgumentNullOrEmptyException("instrument");
            
            bool removed;
            lock (m_DataItems)
                removed = m_DataItems.Remove(instrument);

            return removed;
        }

        /// <summary>
        /// Created by the static initializer before Instance is first read, so Instance is never
        /// null.
        /// </summary>
        private static InstrumentStatusDataCollection sm_Instance = new InstrumentStatusDataCollection();
    }
}
