using System.Text;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    partial class Baseline
    {
        #region Public Methods

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("Baseline(");

            for (int i = 0; i < Count; i++)
            {
                if (i != 0)
                {
                    builder.Append("; ");
                }

                builder.Append(this[i]);
            }

            builder.Append(")");

            return builder.ToString();
        }

        /// <summary>
        /// Returns the segment around a time, with the time clamped to the baseline's range; null
        /// when ClampToRange reports it out of bounds. Needs at least two points.
        /// </summary>
        public DataPointLine? GetLineAt(double time)
        {
            // Clamp time inside the beginning and end of the baseline. This allows
            // us to just deal with normal boundary checks that follow.
            DataPoint startPoint = this[0];

            if (!Accuracy.ClampToRange(ref time, startPoint.X, this[Count - 1].X))
            {
                return null;    // out of bounds
            }
            
            // If the time is the last point's X, the index points at the last point, and index+1
            // would run past the end.
            int index = IndexAtOrBefore(time);

            // Clamp to the second last point so that the last point is included in a line
            if (index == Count - 1)
            {
                index--;
            }

            return new DataPointLine(this[index], this[index + 1]);
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            for (int i = 0; i < Count; i++)
            {
                DataPoint p = this[i];

                string name = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Resources.XML_BASELINE_DATA_POINT_DISPLAY_NAME,
                    i + 1);
                ICmFormattedSerializationTarget t = target.AddSubObject(name, "Point");

                t.WriteProperty(
                    Resources.XML_DATA_POINT_RETENTION_TIME_DISPLAY_NAME,
                    ChromatogramHelper.ToRetentionTimeString(target, p.X));

                t.WriteProperty(
                    Resources.XML_DATA_POINT_SIGNAL_VALUE_DISPLAY_NAME,
                    ChromatogramHelper.ToSignalValueString(target, p.Y));
            }
        }

        public void AddTimeOffset(double offset)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i] = ChromatogramHelper.AddTimeOffset(this[i], offset);
            }
        }

        /// <summary>
        /// Drops points whose X does not exceed the previous point's X, leaving strictly increasing
        /// time. Example: X = 0, 0, 2 gives 0, 2. The first point is added only if a later point
        /// survives, so X = 0, 0, 0 gives an empty baseline.
        /// </summary>
        public Baseline CreateWithoutEmptySegments()
        {
            Baseline baseline = new Baseline(Count);

            if (Count > 1)
            {
                double previousTime = this[0].X;
                for (int i = 1; i < Count; i++)
                {
                    var currentPoint = this[i];
                    if (Accuracy.LessOrEqual(currentPoint.X, previousTime))
                    {
                        // previousTime stays at the last kept point's X, so later points are
                        // compared against it, not against the dropped point.
                        continue;
                    }

                    if (baseline.Count == 0)
                    {
                        baseline.Add(this[0]);
                    }

                    baseline.Add(currentPoint);
                    previousTime = currentPoint.X;
                }
            }

            return baseline;
        }

        #endregion
    }
}
