// Written for the build: the list of data points the readers, codecs and spectra of this part fill
// and check, with the statistic (ranges and steps) their metadata is set from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.RawData.Properties;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>Count, ranges and smallest/largest X step of a list of points.</summary>
    public class DataPointsStatistic
    {
        public int Count { get; set; }

        public double XMin { get; set; }

        public double XMax { get; set; }

        public double YMin { get; set; }

        public double YMax { get; set; }

        public double StepMin { get; set; }

        public double StepMax { get; set; }
    }

    /// <summary>A list of data points sorted ascending by X.</summary>
    public class DataPointList : List<DataPoint>, IDataPointList
    {
        public DataPointList()
        {
        }

        public DataPointList(int capacity) : base(capacity)
        {
        }

        public DataPointList(IEnumerable<DataPoint> collection) : base(collection)
        {
        }

        public DataPoint Last
        {
            get { return this[Count - 1]; }
        }

        public void VerifyIndexIsValid(int index)
        {
            if (index < 0 || index >= Count)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorIndexOutOfRangeFormat, index, Count);
                throw new ArgumentOutOfRangeException("index", message);
            }
        }

        public void VerifyPointsAreSortedAscending()
        {
            VerifyPointsAreSortedAscending(this);
        }

        /// <summary>Throws when a point's X is below the X of the point before it.</summary>
        public static void VerifyPointsAreSortedAscending(IDataPointList points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            for (int i = 1; i < points.Count; i++)
            {
                if (points[i].X < points[i - 1].X)
                {
                    throw new ArgumentException(Resources.ErrorDataPointsNotSorted);
                }
            }
        }

        public DataPointsStatistic ComputeStatisticalValuesAndCheckPoints()
        {
            return ComputeStatisticalValuesAndCheckPoints(this);
        }

        /// <summary>Ranges and steps of the points; throws when they are not sorted ascending.
        /// Without points the ranges are inverted (Min at double.MaxValue, Max at double.MinValue);
        /// with fewer than two points StepMin stays double.MaxValue and StepMax 0.</summary>
        public static DataPointsStatistic ComputeStatisticalValuesAndCheckPoints(IDataPointList points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            var result = new DataPointsStatistic
            {
                Count = points.Count,
                XMin = double.MaxValue,
                XMax = double.MinValue,
                YMin = double.MaxValue,
                YMax = double.MinValue,
                StepMin = double.MaxValue,
                StepMax = 0.0
            };
            for (int i = 0; i < points.Count; i++)
            {
                DataPoint point = points[i];
                if (i > 0)
                {
                    double step = point.X - points[i - 1].X;
                    if (step < 0.0)
                    {
                        throw new ArgumentException(Resources.ErrorDataPointsNotSorted);
                    }
                    result.StepMin = Math.Min(result.StepMin, step);
                    result.StepMax = Math.Max(result.StepMax, step);
                }
                result.XMin = Math.Min(result.XMin, point.X);
                result.XMax = Math.Max(result.XMax, point.X);
                result.YMin = Math.Min(result.YMin, point.Y);
                result.YMax = Math.Max(result.YMax, point.Y);
            }
            return result;
        }

        /// <summary>Index of the last point with X at or before <paramref name="x"/>; -1 when all lie after it.</summary>
        public int IndexAtOrBefore(double x)
        {
            int lower = 0;
            int upper = Count - 1;
            int result = -1;
            while (lower <= upper)
            {
                int middle = lower + (upper - lower) / 2;
                if (this[middle].X <= x)
                {
                    result = middle;
                    lower = middle + 1;
                }
                else
                {
                    upper = middle - 1;
                }
            }
            return result;
        }

        /// <summary>Index of the first point with X at or after <paramref name="x"/>; Count when all lie before it.</summary>
        public int IndexAtOrAfter(double x)
        {
            int lower = 0;
            int upper = Count - 1;
            int result = Count;
            while (lower <= upper)
            {
                int middle = lower + (upper - lower) / 2;
                if (this[middle].X >= x)
                {
                    result = middle;
                    upper = middle - 1;
                }
                else
                {
                    lower = middle + 1;
                }
            }
            return result;
        }
    }

    /// <summary>Enumerates the points of a data point list by index.</summary>
    public class DataPointEnumerator : IEnumerator<DataPoint>
    {
        private readonly IDataPointList m_Points;
        private int m_Index = -1;

        public DataPointEnumerator(IDataPointList points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            m_Points = points;
        }

        public DataPoint Current
        {
            get { return m_Points[m_Index]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            m_Index++;
            return m_Index < m_Points.Count;
        }

        public void Reset()
        {
            m_Index = -1;
        }

        public void Dispose()
        {
        }
    }
}
