/*
 * Builds one report-injection collection per input sequence, in input order, by having a subclass
 * create each one through CreateBatchReportInjectionCollection. The collections are then reachable
 * by index and by enumeration. Disposing the set disposes every collection it built and empties
 * the list, and any later Dispose call does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    public abstract class BatchReportSequenceCollection<T> : IEnumerable<T>, IDisposable where T : BatchReportInjectionCollection
    {
        private readonly List<T> m_SequenceList;
        private bool m_Disposed;

        protected BatchReportSequenceCollection(IEnumerable<ISequence> sequenceList)
        {
            m_SequenceList = new List<T>();
            // An empty sequence list leaves Count at zero.
            foreach (ISequence sequence in sequenceList)
            {
                var batchCollection = CreateBatchReportInjectionCollection(sequence);
                m_SequenceList.Add(batchCollection);
            }
        }

        public int Count => m_SequenceList.Count;

        public T this[int index] => m_SequenceList[index];


        #region IEnumerable

        public IEnumerator<T> GetEnumerator()
        {
            return m_SequenceList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_SequenceList.GetEnumerator();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // Each child collection is disposed before the list is cleared, so no
                    // collection built here is left undisposed.
                    m_SequenceList.ForEach(item => item.Dispose());
                    m_SequenceList.Clear();
                }

                m_Disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Runs during the base constructor, before any derived constructor body, so overrides
        /// cannot rely on fields that the derived constructor sets.
        /// </summary>
        protected abstract T CreateBatchReportInjectionCollection(ISequence sequence);
    }
}
