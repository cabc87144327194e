/*
 * Implements the list members of Baseline by forwarding each call to m_Points, so indexing,
 * enumeration, insertion and removal act directly on the stored points. Range checks and
 * exceptions come from that list. Nothing here keeps the points ordered by time, so callers that
 * insert or overwrite points must keep X increasing if later time lookups such as GetLineAt depend
 * on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    partial class Baseline
    {
        public int Count 
        {
            get { return m_Points.Count; }
        }

        /// <summary>
        /// The setter replaces a point in place; StartPoint and EndPoint write through this indexer
        /// at 0 and Count - 1.
        /// </summary>
        public DataPoint this[int index]
        {
            get { return m_Points[index]; }
            set { m_Points[index] = value; }
        }

        IEnumerator<DataPoint> IEnumerable<DataPoint>.GetEnumerator()
        {
            return m_Points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Points.GetEnumerator();
        }

        /// <summary>
        /// Perform an internal state check for invariants (debug version).
        /// </summary>
        [Conditional("DEBUG")]
        public void DebugAssertInvariants() 
	    {
	    }

        public void Add(DataPoint point)
        {
            m_Points.Add(point);
        }

        public int IndexOf(DataPoint item)
        {
            return m_Points.IndexOf(item);
        }

        public void Insert(int index, DataPoint item)
        {
            m_Points.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            m_Points.RemoveAt(index);
        }

        public void Clear()
        {
            m_Points.Clear();
        }

        public bool Contains(DataPoint item)
        {
            return m_Points.Contains(item);
        }

        public void CopyTo(DataPoint[] array, int arrayIndex)
        {
            m_Points.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Reports false because every mutating member here changes the underlying list.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(DataPoint item)
        {
            return m_Points.Remove(item);
        }
    }
}
