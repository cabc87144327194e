/*
 * Caches a sliding window of points from a source list in a power-of-two array, so moving the
 * centre forward by one index reads only one new source point. Callers call MoveCenterTo before
 * reading positions near the new centre through the indexer.
 */
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing
{
    ///<summary>Used to cache DataPoints derived from a source list.</summary>
    internal class DataPointRingBuffer
    {
        private readonly int m_CacheSize;
        private readonly int m_CacheMask;
        private readonly DataPoint[] m_Cache;
        private readonly IDataPointList m_Source;
        private readonly int m_MaxIndex;
        /// <summary>
        /// Far below any real index, so the first MoveCenterTo maps the whole window.
        /// </summary>
        private int m_CacheIndex = -1000000;

        public DataPointRingBuffer(IDataPointList source, int width)
        {
            m_CacheSize = 1;
            // Rounds the width up to a power of two so positions map to slots with a mask; for
            // example, a width of 25 gives 32.
            while (m_CacheSize < width)
            {
                m_CacheSize *= 2;
            }
            m_CacheMask = m_CacheSize - 1;
            m_Cache = new DataPoint[m_CacheSize];
            m_Source = source;
            m_MaxIndex = source.Count - 1;
        }

        public IDataPointList Source
        {
            get { return m_Source; }
        }

        public int CacheSize
        {
            get { return m_CacheSize; }
        }

        public DataPoint this[int pos]
        {
            // Wraps the position into the array by masking and returns whatever point was last
            // mapped to that slot. Only positions inside the window of the last MoveCenterTo are
            // current.
            get { return m_Cache[(pos + m_CacheSize)&m_CacheMask]; }
        }

        /// <summary>
        /// The window spans index-side up to index+side-1, and only the part not covered by the
        /// previous window is copied. Example: with size 32, centre 100 maps 84 to 115, and moving
        /// to 101 then maps only 116.
        /// </summary>
        public void MoveCenterTo(int index)
        {
            var side = m_CacheSize/2;
            var start = index - side;
            var end = index + side;

            if (index < m_CacheIndex)
            {
                MapToCache(start, System.Math.Min(end, m_CacheIndex - side));
            }
            else
            {
                MapToCache(System.Math.Max(start, m_CacheIndex + side), end);
            }
            m_CacheIndex = index;
        }

        private void MapToCache(int start, int end)
        {
            for (var i = start; i < end; i++)
            {
                // Positions outside the source repeat its first or last point, so windows near the
                // ends are padded with edge values.
                m_Cache[(m_CacheSize + i)&m_CacheMask] = m_Source[ClampToSource(i)];
            }
        }

        ///<summary>Restricts the given value to a valid source range.</summary>
        public int ClampToSource(int pos)
        {
            return System.Math.Min(System.Math.Max(0, pos), m_MaxIndex);
        }
    }
}
