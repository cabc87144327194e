/*
 * Holds a baseline as an ordered list of data points and answers time questions about it: whether
 * a time lies inside its span, the interpolated signal at a time, and the area beneath it between
 * two times. All point storage goes through m_Points, which the list members and the other partial
 * parts share. StartPoint and EndPoint read the first and last entries. Construction either
 * preallocates capacity or copies a supplied sequence. Serialization writes the points as a plain
 * list named "Points" and rebuilds them through SetPoints.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    partial class Baseline : ChromatogramModelItem, IList<DataPoint>, IBaseline, IDataPointList, IDataPointInterpolation, ICloneable, ICmSerializable, ICmFormattedSerializable
    {

        /// <summary>
        /// Backing list for every point access in the class; each constructor assigns it once, and
        /// afterwards it is only cleared and refilled, never replaced.
        /// </summary>
        readonly DataPointList m_Points;
        private static List<Type> m_KnownTypeList;


        #region IBaseline Members - Properties

        /// <summary>
        /// With a single point, StartPoint and EndPoint both refer to index 0, so setting one also
        /// changes the other.
        /// </summary>
        public DataPoint StartPoint
        {
            get { return this[0]; }
            set { this[0] = value; }
        }

        public DataPoint EndPoint
        {
            get { return this[Count - 1]; }
            set { this[Count - 1] = value; }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Reserves room for two points, such as the start and end of a straight baseline, without
        /// adding any; Count is 0 afterwards.
        /// </summary>
        public Baseline()
            : this(2)
        {
        }

        public Baseline(int capacity)
        {
            m_Points = new DataPointList(capacity);
        }

        /// <summary>
        /// Initializes a new instance of the Baseline class.  The baseline 
        /// derived from copying the given points.
        /// </summary>
        /// <param name="points"></param>
        public Baseline(IEnumerable<DataPoint> points)
        {
            // A list source reports its Count, so the capacity can be set exactly before copying.
            var list = points as IList<DataPoint>;

            if (list != null)
            {
                m_Points = new DataPointList(list.Count);
                m_Points.AddRange(list);
            }
            else if (points != null)
            {
                // This path is slower (can't preallocate list), but
                // doesn't require extra copying.
                m_Points = new DataPointList(points);
                // Filling from a plain enumeration can leave spare capacity, which TrimExcess
                // releases.
                m_Points.TrimExcess();
            }
            else
            {
                // A null argument gives an empty baseline rather than an exception.
                m_Points = new DataPointList();
            }
        }

        public Baseline(DataPoint startPoint, DataPoint endPoint)
            : this(2)
        {
            Add(startPoint);
            Add(endPoint);
        }

        #endregion
        #region Methods!

        /// <summary>
        /// Needs at least two points; with fewer points the result is false for any time. Both ends
        /// are widened by 1e-12. For points at X 1.0 and 5.0, the time 5.0000000000005 counts as
        /// inside, while 5.00001 does not.
        /// </summary>
        public bool ContainsTime(double time)
        {
            bool result = false;
            if (m_Points != null && m_Points.Count > 1)
            {
                double start, end;
                start = m_Points[0].X;
                end = m_Points[m_Points.Count - 1].X;

                if (time >= start - 1e-12 && time <= end + 1e-12)
                {
                    result = true;
                }
            }
            
            return result;
        }

        public double SignalValue(double time)
        {
            return LinearInterpolation.InterpolateAt(time, this).Y;
        }

        public DataPoint Interpolate(double time)
        {
            return LinearInterpolation.InterpolateAt(time, this);
        }

        /// <summary>
        /// Both times must pass ContainsTime, so a baseline with fewer than two points always
        /// throws here. The order of startTime and endTime is not checked.
        /// </summary>
        public double GetArea(double startTime, double endTime)
        {
            if (!ContainsTime(startTime) || !ContainsTime(endTime))
            {
                throw new ArgumentException(Resources.ErrorInvalidTimeRange);
            }

            return DataPointListUtilities.Integrate(m_Points, startTime, endTime);
        }

        /// <summary>
        /// Replaces all points and trims capacity; ReadFrom relies on this to rebuild the list
        /// during deserialization.
        /// </summary>
        public void SetPoints(IEnumerable<DataPoint> points)
        {
            m_Points.Clear();
            m_Points.AddRange(points);
            m_Points.TrimExcess();
        }

        public void TrimExcess()
        {
            m_Points.TrimExcess();
        }

        #endregion
        #region 'On-Demand' Serialization

        // Returns a list of known serialization types for this class, needed by Datacontract Serializer
        static IEnumerable<Type> GetKnownTypes()
        {
            // The list is built on the first request and reused afterwards.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(DataPoint));
            }
            return m_KnownTypeList;
        }

        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            SetPoints(
                source.ReadKnownObject<List<DataPoint>>("Points", true));
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            // Copied into a List<DataPoint> so the written object has the same type that ReadFrom
            // reads back.
            var points = new List<DataPoint>(m_Points);

            target.WriteObject("Points", points);
        }

        #endregion
        #region ICloneable Members

        /// <summary>
        /// Uses the IEnumerable constructor. A Baseline is an IList&lt;DataPoint&gt;, so it takes
        /// the preallocating path and copies the entries into a new list.
        /// </summary>
        public object Clone()
        {
            return new Baseline(this);
        }

        #endregion

        /// <summary>
        /// Both index lookups delegate to m_Points; GetLineAt uses IndexAtOrBefore to find where a
        /// segment starts.
        /// </summary>
        public int IndexAtOrAfter(double x)
        {
            return m_Points.IndexAtOrAfter(x);
        }

        public int IndexAtOrBefore(double x)
        {
            return m_Points.IndexAtOrBefore(x);
        }
    }
}
