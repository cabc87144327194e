using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// Defines a collection of cm_service queues.
    /// </summary>
    /// <remarks>Queues are kept per instrument name, compared case-insensitively.
    /// Each item in this collection can be enumerated.</remarks>
    internal class InstrumentServerQueueCollection : IEnumerable<InstrumentServerQueue>
    {
        private Dictionary<string, InstrumentServerQueue> m_Queues;
        private InstrumentDataCollection m_InstrumentDataCollection;
        private DataThreadToPreflightDispatcher m_DataToPreflightDispatcher;
        private ExecToDataThreadDispatcher m_ExecThreadDispatcher;

        public InstrumentServerQueueCollection ( InstrumentDataCollection instrumentDataCollection )
        {
            // With OrdinalIgnoreCase, "Pump1" and "PUMP1" share one queue, and every lookup,
            // rename and removal follows the same rule.
            System.StringComparer comparer = System.StringComparer.OrdinalIgnoreCase;
            if (instrumentDataCollection == null)
            {
                throw new ArgumentNullException("instrumentDataCollection");
            }
            m_Queues = new Dictionary<string, InstrumentServerQueue>( comparer );
            m_InstrumentDataCollection = instrumentDataCollection;
        }

        /// <summary>
        /// Gets a number of items in this collection.
        /// </summary>
        /// <value>
        /// The number.
        /// </value>
        public int Count
        {
            get { return m_Queues.Count; }
        }
        internal InstrumentDataCollection InstrumentDataCollection
        {
            get { return m_InstrumentDataCollection; }
        }
        public DataThreadToPreflightDispatcher DataToPreflightDispatcher
        {
            get { return m_DataToPreflightDispatcher; }
            // The setter rejects null, so once a dispatcher is assigned it cannot be cleared.
            // Queues created earlier keep the dispatcher they were given.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                m_DataToPreflightDispatcher = value;
            }
        }
        public ExecToDataThreadDispatcher ExecThreadDispatcher
        {
            get { return m_ExecThreadDispatcher; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                m_ExecThreadDispatcher = value;
            }
        }

        /// <summary>
        /// Returns true if the collection contains an <see cref="InstrumentServerQueue"/> for
        /// the instrument.
        /// </summary>
        /// <param name="instrument">Name of the Instrument to query.</param>
        /// <returns>True if the Instrument is present in the collection, False if not.</returns>
        public bool Contains ( string instrument )
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }
            // Unlike the other members, Contains accepts an empty string and returns false,
            // because GetQueue and CreateNewQueue never store an empty name.
            return m_Queues.ContainsKey( instrument );
        }

        /// <summary>
        /// Renames the specified instrument with a new name.
        /// </summary>
        /// <param name="oldName">The instrument's old name; instrument must exist.</param>
        /// <param name="newName">The instrument's new name.</param>
        public bool Rename ( string oldName, string newName )
        {
            if (String.IsNullOrEmpty( oldName ))
            {
                throw new ArgumentException( Resources.ErrorEmptyInstrumentName, "oldName" );
            }
            if (String.IsNullOrEmpty( newName ))
            {
                throw new ArgumentException( Resources.ErrorEmptyInstrumentName, "newName" );
            }

            InstrumentServerQueue queue;
            m_Queues.TryGetValue( oldName, out queue );
            // The != check is ordinal and case-sensitive, so "GC1" to "gc1" still takes the
            // remove-and-add path and stores the new spelling. Removing first lets that re-add
            // succeed under the case-insensitive key. If newName already belongs to a different
            // queue, an ArgumentException is thrown before anything is removed or renamed.
            if (queue != null && oldName != newName)
            {
                InstrumentServerQueue existing;
                if (m_Queues.TryGetValue( newName, out existing ) && existing != queue)
                {
                    throw new ArgumentException( "An instrument with this name already exists.", "newName" );
                }
                m_Queues.Remove( oldName );
                queue.RenameInstrument( newName );
                m_Queues.Add( newName, queue );
            }
            // True whenever oldName was found, including when the names are equal and nothing
            // changes.
            return queue != null;
        }

        /// <summary>
        /// Removes an specified instrument from the collection.
        /// </summary>
        /// <param name="instrument">The name of the instrument.</param>
        /// <returns>True if the instrument was contained in the collection and removed successfully,
        /// otherwise false.</returns>
        public bool Remove ( string instrument )
        {
            // Returns false if the name is not present; it does not throw in that case.
            if (String.IsNullOrEmpty( instrument ))
            {
                throw new ArgumentException( Resources.ErrorEmptyInstrumentName );
            }
            return m_Queues.Remove( instrument );
        }

        /// <summary>
        /// Removes all the item from the queue collection.
        /// </summary>
        public void Clear ()
        {
            m_Queues.Clear();
        }

        /// <summary>
        /// Gets an <see cref="InstrumentServerQueue"/> given an instrument.
        /// </summary>
        /// <remarks>If a queue does not already exist, a new queue is created for the
        /// instrument, and returned to the caller.  Subsequent queries will return the 
        /// same queue.</remarks>
        /// <param name="instrument">Name of the instrument.</param>
        /// <returns>An InstrumentQueue object that corresponds with the instrument
        /// indicated as the input parameter.</returns>
        public InstrumentServerQueue GetQueue ( string instrument )
        {
            if (String.IsNullOrEmpty( instrument ))
            {
                throw new ArgumentException( Resources.ErrorEmptyInstrumentName );
            }
            InstrumentServerQueue queue;
            m_Queues.TryGetValue( instrument, out queue );
            if (queue == null)
            {
                // The dispatchers are passed as they currently are. If their setters have not run
                // yet, the queue receives null dispatchers.
                InstrumentData instrumentData = m_InstrumentDataCollection.GetData( instrument );
                // Cache the prepared queue for this instrument or return a new queue if loading failed
                try
                {
                    // Only IOException falls back to an empty queue. Any other exception
                    // propagates, and nothing is cached, so the next call tries to load again.
                    queue = InstrumentServerQueue.Load( instrument, instrumentData, m_DataToPreflightDispatcher, m_ExecThreadDispatcher );
                }
                catch (System.IO.IOException ioe)
                {
                    // If there are I/O errors in opening or writing the queue file, inform the user.
                    var allErrors = InstrumentServerException.AllErrorMessagesInOneLine( ioe );

                    // The fallback queue is cached like a loaded one. Later calls return this
                    // empty queue and do not retry the load.
                    queue = new InstrumentServerQueue( instrument, instrumentData, m_DataToPreflightDispatcher, m_ExecThreadDispatcher );
                    //Ensure the error shows up in the Security Journal.
                    queue.LogAuditTrailMessage( allErrors, AuditLevel.Error );
                }

                // Reached only when no entry exists, so Add cannot hit a duplicate key.
                m_Queues.Add( instrument, queue );
            }
            return queue;
        }

        /// <summary>
        /// Unlike GetQueue, this always replaces the cached queue with a fresh empty one.
        /// </summary>
        internal InstrumentServerQueue CreateNewQueue ( string instrument )
        {
            InstrumentData instrumentData = m_InstrumentDataCollection.GetData( instrument );
            InstrumentServerQueue newInstrumentServerQueue = CreateNewQueue( instrument, instrumentData );
            return newInstrumentServerQueue;
        }

        internal InstrumentServerQueue CreateNewQueue ( string instrument, InstrumentData instrumentData )
        {
            if (String.IsNullOrEmpty( instrument ))
            {
                throw new ArgumentException( Resources.ErrorEmptyInstrumentName );
            }

            // Any existing queue for this instrument is dropped, whether or not it holds runs.
            // Remove returns false harmlessly when there is none.
            m_Queues.Remove( instrument );

            InstrumentServerQueue queue = new InstrumentServerQueue( instrument, instrumentData, m_DataToPreflightDispatcher, m_ExecThreadDispatcher );
            m_Queues.Add( instrument, queue );
            return queue;
        }

        /// <summary>
        /// This only writes an audit entry for each running queue; the queues themselves are left
        /// as they are. ExecThreadDispatcher must be set before this is called when any queue is
        /// running.
        /// </summary>
        internal void AbortRunningQueuesDueToShutdown ()
        {
            string message;

            foreach (InstrumentServerQueue q in m_Queues.Values)
            {
                // Queues that are idle produce no entry.
                if (q.IsRunningOrExecutingSmartX)
                {
                    //This queue needs to be stopped because the ICS is terminating.
                    message = Resources.ErrorInstrumentControllerIsTerminating;
                    this.ExecThreadDispatcher.LogAuditTrailMessage( q.InstrumentName, message, AuditLevel.Information );
                }
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.
        /// </returns>
        #region IEnumerable<InstrumentServerQueue> Members
        public virtual IEnumerator<InstrumentServerQueue> GetEnumerator ()
        {
            // The iterator reads the live dictionary. Calling GetQueue, Rename, Remove or
            // CreateNewQueue while enumerating makes the next MoveNext throw
            // InvalidOperationException.
            foreach (InstrumentServerQueue queue in m_Queues.Values)
            {
                yield return queue;
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// This explicit implementation forwards to the public virtual method, so overrides also
        /// apply through the interface.
        /// </summary>
        System.Collections.Generic.IEnumerator<InstrumentServerQueue> System.Collections.Generic.IEnumerable<InstrumentServerQueue>.GetEnumerator ()
        {
            return GetEnumerator();
        }
        #endregion

    }
}
