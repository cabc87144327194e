/*
 * An inclusive range of non-negative indices that can be enumerated index by index. It also has
 * factories that split a sequence into runs of equal values and that build per-row layout ranges
 * for header, body and footer rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    public class IndexRange : IEnumerable<int>
    {
        /// <summary>
        /// The constructor requires 0 &lt;= firstIndex &lt;= lastIndex, and anything else throws
        /// ArgumentException.
        /// </summary>
        public IndexRange(int firstIndex, int lastIndex)
        {
            if ((firstIndex < 0) || (firstIndex > lastIndex))
            {
                throw new ArgumentException("first");
            }

            if (lastIndex < 0)
            {
                throw new ArgumentException("last");
            }

            m_FirstIndex = firstIndex;
            m_LastIndex = lastIndex;
        }

        public int FirstIndex
        {
            get { return m_FirstIndex; }
        }

        public int LastIndex
        {
            get { return m_LastIndex; }
        }

        /// <summary>
        /// Both ends are included, so the range 2 to 4 has a Count of 3.
        /// </summary>
        public int Count
        {
            get { return m_LastIndex - m_FirstIndex + 1; }
        }

        /// <summary>
        /// An offset that makes the first index negative throws from the constructor.
        /// </summary>
        public IndexRange WithOffset(int offset)
        {
            return new IndexRange(FirstIndex + offset, LastIndex + offset);
        }

        /// <summary>
        /// Splits values into runs of consecutive equal items and yields one range per run. For
        /// example, a, a, b gives (0,1) and then (2,2). The method is lazy, runs only when
        /// enumerated, and yields nothing for an empty sequence.
        /// </summary>
        public static IEnumerable<IndexRange> CreateRangesGroupedBy<T>(IEnumerable<T> values, Func<T, T, bool> areEqual)
        {
            IndexRange lastRange = null;
            
            T lastValue = default(T);
            // lastIndex counts the values seen so far and becomes the index of the next value.
            int firstIndex = 0, lastIndex = 0;
            foreach (T currentValue in values)
            {
                // The check that lastIndex is above 0 skips the comparison for the first item,
                // whose lastValue is still default(T).
                bool doSplit = (lastIndex > 0) && !areEqual(lastValue, currentValue);

                if (doSplit)
                {
                    lastRange = new IndexRange(firstIndex, lastIndex - 1);
                    yield return lastRange;
                    firstIndex = lastIndex;
                }

                lastValue = currentValue;
                lastIndex++;
            }

            // Emits the final run, which the loop never closes itself.
            if (lastIndex > 0)
            {
                lastRange = new IndexRange(firstIndex, lastIndex - 1);
                yield return lastRange;
            }
        }

        /// <summary>
        /// Each header row and each footer row gets its own one-row range, and all body rows share
        /// a single range. For example, 2, 3, 1 gives (0,0), (1,1), (2,4), (5,5). With no body
        /// rows, the footers start right after the headers.
        /// </summary>
        public static IndexRange[] CreateHeightRanges(int numHeaderRows, int numBodyRows, int numFooterRows)
        {
            List<IndexRange> ranges = new List<IndexRange>();

            ranges.AddRange(Enumerable.Range(0, numHeaderRows).Select(i => new IndexRange(i, i)));

            int lastIndex = numHeaderRows;
            if (numBodyRows > 0)
            {
                lastIndex = numHeaderRows + numBodyRows;
                ranges.Add(new IndexRange(numHeaderRows, lastIndex - 1));
            }

            for (int u = 0; u < numFooterRows; ++u)
            {
                ranges.Add(new IndexRange(lastIndex, lastIndex));
                lastIndex++;
            }

            return ranges.ToArray();
        }

        public override string ToString()
        {
            return string.Format("IndexRange({0}; {1})", m_FirstIndex, m_LastIndex);
        }

        #region IEnumerable<int> Members

        IEnumerator<int> IEnumerable<int>.GetEnumerator()
        {
            for (int index = FirstIndex; index <= LastIndex; ++index)
            {
                yield return index;
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<int>) this).GetEnumerator();
        }

        #endregion

        private readonly int m_FirstIndex;
        private readonly int m_LastIndex;
    }
}
