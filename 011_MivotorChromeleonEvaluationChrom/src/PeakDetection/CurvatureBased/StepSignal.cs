using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    /// <summary>
    /// A Signal of generic value type which is actually a step signal.
    /// </summary>
    public class StepSignal<T> : ISignal<T>
    {
        /// <summary>
        /// Keys are step start times; each value holds from its key up to the next key.
        /// </summary>
        SortedList<double, T> m_Points;

        /// <summary>
        /// These cache the current step, so repeated calls to At within one step avoid a linear
        /// search.
        /// </summary>
        int m_CurrentIndex;
        double m_CurrentStartTime;
        double m_CurrentEndTime;
        T m_CurrentValue;

        public int Count
        {
            get
            {
                return m_Points.Count;
            }
        }

        /// <summary>
        /// Gets the value of the last point added to the signal.
        /// </summary>
        public T LastValue
        {
            get
            {
                return m_Points.Values[m_Points.Count - 1];
            }
        }

        public IEnumerable<double> Times
        {
            get
            {
                return m_Points.Keys;
            }
        }

        /// <summary>
        /// Creates a new step signal.
        /// </summary>
        public StepSignal()
        {
            m_Points = new SortedList<double, T>();
        }

        /// <summary>
        /// Creates a new step signal with defined value before the first point.
        /// </summary>
        public StepSignal(T initialValue)
            : this()
        {
            // A value at negative infinity makes At defined for every time; without it, times
            // before the first key return the first value.
            this.Add(double.NegativeInfinity, initialValue);
        }

        /// <summary>
        /// Insert a point inside the current list.
        /// </summary>
        public void Insert(double startTime, double endTime, T value)
        {
            if (startTime > endTime)
            {
                throw new ArgumentException(Resources.ErrorStartTimeMustBeLessOrEqualEndTime);
            }
            // The value at the end time is kept so the signal resumes its old value after the
            // inserted range; all old points inside the range are dropped.
            var endValue = this.Count > 0 ? (object)At(endTime) : null;
            var oldPoints = m_Points;
            m_Points = new SortedList<double, T>();
            foreach (var p in from p in oldPoints
                              where p.Key < startTime || p.Key > endTime
                              select p)
            {
                m_Points[p.Key] = p.Value;
            }
            m_Points[startTime] = value;
            // With no earlier points nothing is restored, so the inserted value continues to
            // positive infinity.
            if (endValue != null)
            {
                m_Points[endTime] = (T)endValue;
            }
            ResetCache();
        }

        /// <summary>
        /// Adds a point to the step signal. If a point with the same time
        /// exist already, the point is overwritten.
        /// </summary>
        public void Add(double time, T value)
        {
            m_Points[time] = value;
            ResetCache();
        }

        /// <summary>
        /// Adds a value to the signal only if the point at the given time has a different value.
        /// </summary>
        public void AddIfNewValue(double time, T value)
        {
            // Assumes the signal is not empty, since At would fail on an empty signal.
            if (!At(time).Equals(value))
            {
                Add(time, value);
            }
        }

        /// <summary>
        /// Returns -1 when time lies before the first key. The search is linear in the number of
        /// points.
        /// </summary>
        int GetIndexAtOrBefore(double time)
        {
            for (var i = 0; i < m_Points.Count; ++i)
            {
                if (m_Points.Keys[i] > time)
                {
                    return i - 1;
                }
            }
            return m_Points.Count - 1;
        }

        void ResetCache()
        {
            // A start greater than the end makes the cached range empty, so the next At call
            // always looks up the step again.
            m_CurrentStartTime = 0.0;
            m_CurrentEndTime = -1.0;
        }

        void MoveToTime(double time)
        {
            m_CurrentIndex = GetIndexAtOrBefore(time);
            // Times before the first key take the first step's value.
            if (m_CurrentIndex == -1)
            {
                m_CurrentStartTime = double.NegativeInfinity;
                m_CurrentEndTime = m_Points.Keys[0];
                m_CurrentIndex = 0;
            }
            else
            {
                m_CurrentStartTime = m_Points.Keys[m_CurrentIndex];
                if (m_CurrentIndex == m_Points.Count - 1)
                {
                    m_CurrentEndTime = double.PositiveInfinity;
                }
                else
                {
                    m_CurrentEndTime = m_Points.Keys[m_CurrentIndex + 1];
                }
            }
            m_CurrentValue = m_Points.Values[m_CurrentIndex];
        }

        /// <summary>
        /// Gets the value of the signal at the given time.
        /// </summary>
        public T At(double time)
        {
            if (!(m_CurrentStartTime <= time && time < m_CurrentEndTime))
            {
                MoveToTime(time);
            }
            return m_CurrentValue;
        }

        public double DoubleAt(double time)
        {
            return Convert.ToDouble(At(time), NumberFormatInfo.CurrentInfo);
        }

        /// <summary>
        /// Returns whether the signal is constant in a given time range.
        /// </summary>
        public bool IsConstant(double startTime, double endTime)
        {
            if (startTime > endTime)
            {
                throw new ArgumentException(Resources.ErrorStartTimeMustBeLessOrEqualEndTime);
            }
            if (startTime == endTime)
            {
                return true;
            }
            // Assumes a point at or before startTime exists; with no point, the index is -1 and
            // the lookup throws.
            var i = GetIndexAtOrBefore(startTime);
            var constantValue = m_Points.Values[i];
            while (i < m_Points.Count
                && m_Points.Keys[i] <= endTime)
            {
                if (!m_Points.Values[i].Equals(constantValue))
                {
                    return false;
                }
                ++i;
            }
            return true;
        }

        /// <summary>
        /// Gets the start time inclusive of the step which contains the given time.
        /// </summary>
        public double GetStartTime(double time)
        {
            // Moves the cache on every call, because the cached range may be stale.
            MoveToTime(time);
            return m_CurrentStartTime;
        }

        /// <summary>
        /// Gets the start time inclusive of the next step after the one with the given time.
        /// </summary>
        public double GetNextStartTime(double time)
        {
            MoveToTime(time);
            return m_CurrentEndTime;
        }

        public void Add(StepSignal<T> source)
        {
            // Points from the source overwrite points in this signal at the same time.
            foreach (var p in source.m_Points)
            {
                Add(p.Key, p.Value);
            }
        }

        /// <summary>
        /// Returns a value indicating whether any point in the signal satisfies a condition.
        /// </summary>
        public bool Any(Predicate<T> predicate)
        {
            foreach (var p in m_Points)
            {
                if (predicate(p.Value))
                {
                    return true;
                }
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format(
                "StepSignal({0})",
                string.Join(";",
                from p in m_Points
                select string.Format("{0}:{1}", p.Key, p.Value)));
        }
    }
}
