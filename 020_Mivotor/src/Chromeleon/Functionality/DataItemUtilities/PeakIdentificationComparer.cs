/*
 * Orders peaks, components and unidentified peak groups on one time axis, so mixed lists can be
 * sorted together. The non-generic Compare handles nulls, then picks a Dispatch overload by the
 * type of x, which in turn picks a typed Compare by the type of y. Peaks use their apex X,
 * components their absolute retention time (0 when absent), and groups their start time, with
 * times within 1e-12 counting as equal. Ties between different kinds never return 0. Ties between
 * two components go on to name and channel, and between two groups to end time, name and channel.
 * Two peaks at the same apex compare as 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    // comparing
    //  peaks
    //  unidentified peak groups
    //  components
    // with
    //  peaks
    //  unidentified peak groups
    //  components

    /// <summary>
    /// This class provides IComparer implementations for Peak and Unidentified Peak, and 
    /// IComparer implementations that allow the comparison between different types.
    /// This allows for comparisons to be done between an IComponent, an IPeak and an IUnidentifiedPeakGroup
    /// 
    /// Use the static Instance property to access an instance of the comparer.
    /// </summary>
    public class PeakIdentificationComparer : IComparer, IComparer<IPeak>, IComparer<IComponent>, IComparer<IUnidentifiedPeakGroup>
    {
        /// <summary>
        /// Created on first access to Instance and reused afterwards; the comparer has no
        /// per-instance state.
        /// </summary>
        private static PeakIdentificationComparer s_Instance;

        /// <summary>
        /// Gets an instance of this comparer to use.
        /// </summary>
        public static PeakIdentificationComparer Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new PeakIdentificationComparer();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// Nulls sort first: null against null gives 0, and null against a value gives -1. x is
        /// tested as IPeak, then IComponent, then IUnidentifiedPeakGroup, and the first match wins
        /// for an object that implements several.
        /// </summary>
        public Int32 Compare(Object x, Object y)
        {
            if (x == null)
            {
                if (y != null)
                {
                    return -1;
                }
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            IPeak xPeak = x as IPeak;
            if (xPeak != null)
            {
                return Dispatch(xPeak, y);
            }

            IComponent xComponent = x as IComponent;
            if (xComponent != null)
            {
                return Dispatch(xComponent, y);
            }

            IUnidentifiedPeakGroup xUnidentified = x as IUnidentifiedPeakGroup;
            if (xUnidentified != null)
            {
                return Dispatch(xUnidentified, y);
            }

            // Any other type of x, such as a string, raises ArgumentException; the Dispatch
            // methods do the same for y.
            throw new ArgumentException("'x' is not a peak or peak identification type");
        }

        private Int32 Dispatch(IPeak x, Object y)
        {
            // y is tested as IPeak, then IUnidentifiedPeakGroup, then IComponent.
            IPeak yPeak = y as IPeak;
            if (yPeak != null)
            {
                return Compare(x, yPeak);
            }

            IUnidentifiedPeakGroup yUnidentified = y as IUnidentifiedPeakGroup;
            if (yUnidentified != null)
            {
                return Compare(x, yUnidentified);
            }

            IComponent yComponent = y as IComponent;
            if (yComponent != null)
            {
                return Compare(x, yComponent);
            }

            throw new ArgumentException("'y' is not a peak or peak identification type");
        }

        private Int32 Dispatch(IComponent x, Object y)
        {
            IPeak yPeak = y as IPeak;
            if (yPeak != null)
            {
                return Compare(x, yPeak);
            }

            IUnidentifiedPeakGroup yUnidentified = y as IUnidentifiedPeakGroup;
            if (yUnidentified != null)
            {
                return Compare(x, yUnidentified);
            }

            IComponent yComponent = y as IComponent;
            if (yComponent != null)
            {
                return Compare(x, yComponent);
            }

            throw new ArgumentException("'y' is not a peak or peak identification type");
        }

        private Int32 Dispatch(IUnidentifiedPeakGroup x, Object y)
        {
            IPeak yPeak = y as IPeak;
            if (yPeak != null)
            {
                return Compare(x, yPeak);
            }

            IUnidentifiedPeakGroup yUnidentified = y as IUnidentifiedPeakGroup;
            if (yUnidentified != null)
            {
                return Compare(x, yUnidentified);
            }

            IComponent yComponent = y as IComponent;
            if (yComponent != null)
            {
                return Compare(x, yComponent);
            }

            throw new ArgumentException("'y' is not a peak or peak identification type");
        }

        public Int32 Compare(IPeak x, IPeak y)
        {
            if (x == null)
            {
                if (y != null)
                {
                    return -1;
                }
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            // Two peaks are ordered only by apex time, so peaks at the same time return 0.
            return Compare(Time(x), Time(y));
        }

        public Int32 Compare(IPeak x, IUnidentifiedPeakGroup y)
        {
            if (x == null)
            {
                if (y != null)
                {
                    return -1;
                }
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            Int32 result = Compare(Time(x), (Double)y.StartTime);

            // A tie returns -1, placing the peak before the group. The reversed call in
            // Compare(IUnidentifiedPeakGroup, IPeak) negates this to 1, so both argument orders
            // agree.
            return ZeroToMinusOne(result);
        }

        public Int32 Compare(IPeak x, IComponent y)
        {
            if (x == null)
            {
                if (y != null)
                {
                    return -1;
                }
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            Int32 result = Compare(Time(x), Time(y));

            // At equal time the peak sorts before the component. For example, apex 2.5 against
            // retention 2.5 gives 0, which becomes -1 here and +1 after the negation in
            // Compare(IComponent, IPeak).
            return ZeroToMinusOne(result);
        }

        public Int32 Compare(IComponent x, IPeak y)
        {
            if (x == null)
            {
                if (y != null)
                {
                    return -1;
                }
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            // Reuses the peak-first comparison and negates it, so both argument orders agree.
            return -Compare(y, x);
        }

        public Int32 Compare(IComponent x, IComponent y)
        {
            if (x == null)
            {
                if (y != null)
                {
                    return -1;
                }
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            Int32 result = Compare(Time(x), Time(y));
            if (result == 0)
            {
                // Components at the same retention time are ordered by name and then by channel,
                // which fixes their order among themselves.
                result = CompareNameAndChannel(x, y);
            }

            return result;
        }

        public Int32 Compare(IComponent x, IUnidentifiedPeakGroup y)
        {
            if (x == null)
            {
                if (y != null)
                {
                    return -1;
                }
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            Int32 result = Compare(Time(x), (Double)y.StartTime);
            // A tie puts the component before the group. Together with the peak rules, this gives
            // the order peak, component, group at one time.
            return ZeroToMinusOne(result);
        }

        public Int32 Compare(IUnidentifiedPeakGroup x, IPeak y)
        {
            // No null check is needed here: the reversed call handles nulls, and negating its 1
            // gives -1 for a null x.
            return -Compare(y, x);
        }

        public Int32 Compare(IUnidentifiedPeakGroup x, IComponent y)
        {
            return -Compare(y, x);
        }

        public Int32 Compare(IUnidentifiedPeakGroup x, IUnidentifiedPeakGroup y)
        {
            if (x == null)
            {
                if (y != null)
                {
                    return -1;
                }
                return 0;
            }

            if (y == null)
            {
                return 1;
            }

            Int32 result = Compare((Double)x.StartTime, (Double)y.StartTime);
            if (result == 0)
            {
                // Groups with equal start times are ordered by end time next, so the group that
                // ends earlier comes first.
                result = Compare((Double)x.EndTime, (Double)y.EndTime);
            }
            if (result == 0)
            {
                result = CompareNameAndChannel(x, y);
            }

            return result;
        }

        private static Int32 CompareNameAndChannel(IPeakIdentification x, IPeakIdentification y)
        {
            // Names are compared with the current culture's string rules, so the result can differ
            // between cultures.
            Int32 result = Compare(x.Name, y.Name);
            if (result == 0)
            {
                result = Compare(x.Channel, y.Channel);
            }
            return result;
        }

        private static Int32 Compare(IStringValue x, IStringValue y)
        {
            return StringComparer.CurrentCulture.Compare(x.Value, y.Value);
        }

        /// <summary>
        /// Differences under 1e-12 count as equal: 3.0 and 3.0 + 1e-13 return 0, while 3.0 and
        /// 3.001 return -1.
        /// </summary>
        private static Int32 Compare(Double x, Double y)
        {
            // Round to some small epsilon to remove double calculation errors
            Double value = x - y;
            if (Math.Abs(value) < 1e-12)
                value = 0;

            // Return -1 to +1 based on sign of difference
            return Math.Sign(value);
        }

        private static Double Time(IPeak peak)
        {
            return peak.ApexPoint.X;
        }

        private static Double Time(IComponent component)
        {
            // A component without an absolute retention time is placed at time 0, ahead of any
            // positive time.
            return component.Retention.AbsoluteRetentionTime ?? 0;
        }

        /// <summary>
        /// Turns a tie into "x first"; it is used only in comparisons between different kinds.
        /// </summary>
        private static Int32 ZeroToMinusOne(Int32 value)
        {
            if (value == 0)
            {
                return -1;
            }
            return value;
        }
    }
}
