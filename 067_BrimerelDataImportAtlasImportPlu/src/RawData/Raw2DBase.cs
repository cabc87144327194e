/*
 * Base for two-dimensional raw data read from an IRawDataTrace; it captures the point source and
 * its count at construction. Its nested enumerator reads points by 1-based index and hands each
 * x,y pair to the subclass's GetDataPoint for unit conversion. Enumeration stops at the first
 * point whose x does not rise. Subclasses supply the metadata and the concrete enumerator, and
 * GetAxisLabels splits a label such as "Absorbance (mAU)" into quantity and unit.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Mivotor.Chromeleon.RawData;

using DS2KRIOLib;

#endregion Using Directives

namespace Brimerel.DataImport.AtlasImportPlugin.RawData
{
    internal abstract class Raw2DBase : IEnumerable<DataPoint>, IDisposable
    {
        #region Methods (4)

        // Protected Methods (5) 

        public abstract object GetMetadata(params object[] args);

        protected Raw2DBase(IRawDataTrace rawDataTrace)
        {
            m_RawDataPoints = rawDataTrace.RawDataPoints;
            // Count is taken once here; enumerators created later receive this value rather than
            // rereading the source.
            m_Count = m_RawDataPoints.Count;
        }

        private readonly int m_Count;
        protected int Count
        {
            get { return (m_Count); }
        }

        private IRawDataPoints m_RawDataPoints;
        protected IRawDataPoints RawDataPoints
        {
            get { return (m_RawDataPoints); }
        }

        /// <summary>
        /// Greedy matching means "A (b) (c)" yields quantity "A (b)" and unit "c". Without a
        /// trailing unit in parentheses, empty input and the words Response or Absorbance fall back
        /// to mV and Response. Any other text becomes the quantity with an empty unit.
        /// </summary>
        protected void GetAxisLabels(string input, out string unit, out string quantity)
        {
            var regex = new Regex(@"^(.+)\s\((.+)\)$");
            if (!string.IsNullOrEmpty(input) && regex.IsMatch(input))
            {
                var match = regex.Match(input);
                var groups = match.Groups;
                if (groups.Count == 3)
                {
                    unit = groups[2].Value;
                    quantity = groups[1].Value;
                    return;
                }
            }

            if (string.IsNullOrEmpty(input)
                || input.Equals("Response", StringComparison.InvariantCultureIgnoreCase)
                || input.Equals("Absorbance", StringComparison.InvariantCultureIgnoreCase))
            {
                unit = "mV";
                quantity = "Response";
            }
            else
            {
                unit = string.Empty;
                quantity = input;
            }
        }

        // End of Protected Methods 

        // Public Methods (3) 

        public void Dispose()
        {
            m_RawDataPoints = null;
        }

        IEnumerator<DataPoint> IEnumerable<DataPoint>.GetEnumerator()
        {
            return (GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (GetEnumerator());
        }

        /// <summary>
        /// The explicit interface methods above forward here, so callers get the typed enumerator
        /// from both.
        /// </summary>
        public abstract Raw2DEnumeratorBase GetEnumerator();

        // End of Public Methods 

        #endregion Methods (4)

        internal abstract class Raw2DEnumeratorBase : IEnumerator<DataPoint>
        {
            #region Methods (5)

            // Protected Methods (3) 

            protected abstract DataPoint GetDataPoint(double x, double y);

            protected Raw2DEnumeratorBase(IRawDataPoints rawDataPoints, int count)
            {
                m_RawDataPoints = rawDataPoints;
                m_Count = count;
            }

            private readonly int m_Count;
            protected int Count
            {
                get { return (m_Count); }
            }

            protected int Index { get; set; }

            private IRawDataPoints m_RawDataPoints;
            protected IRawDataPoints RawDataPoints
            {
                get { return (m_RawDataPoints); }
            }

            // End of Protected Methods 

            // Public Methods (5) 

            public DataPoint Current { get; private set; }

            public virtual void Dispose()
            {
                m_RawDataPoints = null;
            }

            object IEnumerator.Current
            {
                get { return (Current); }
            }

            public bool MoveNext()
            {
                // Index starts at 0 and is incremented first, so points are read with indexes 1 to
                // Count.
                ++Index;
                if (Index <= m_Count)
                {
                    double x, y;
                    m_RawDataPoints.get_Point(Index, out x, out y);

                    // The first point is always taken; each later one must have x strictly greater
                    // than the last accepted x. A non-rising x ends the enumeration rather than
                    // being skipped, so x values 0, 1, 1, 2 yield only two points.
                    if ((Index > 1) && (x > m_PreviousX) || Index == 1)
                    {
                        m_PreviousX = x;
                        Current = GetDataPoint(x, y);
                        return (true);
                    }

                    return (false);
                }
                
                return (false);
            }

            private double m_PreviousX;

            /// <summary>
            /// m_PreviousX keeps its old value; the first point after Reset is accepted without
            /// comparing against it.
            /// </summary>
            public void Reset()
            {
                Index = 0;
                Current = default(DataPoint);
            }

            // End of Public Methods 

            #endregion Methods (5)
        }
    }
}
