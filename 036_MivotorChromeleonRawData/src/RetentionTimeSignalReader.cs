// Written for the build: the reader NativeSignalReader.Create returns for signals with hold
// periods: it shows the points on the retention time scale, i.e. without the points recorded
// while the run was held and with later times moved back by the held durations.
using System.Collections.Generic;

namespace Mivotor.Chromeleon.RawData
{
    public class RetentionTimeSignalReader : SignalReaderBaseWithPoints
    {
        public RetentionTimeSignalReader(NativeSignalReader acquisitionTimeSignal)
            : base(ToRetentionTimes(acquisitionTimeSignal), new SignalMetadata(acquisitionTimeSignal.Metadata))
        {
        }

        private static DataPointList ToRetentionTimes(NativeSignalReader source)
        {
            var holds = new List<HoldDataRange>();
            double heldSoFar = 0.0;
            foreach (HoldPeriod period in source.HoldPeriods)
            {
                var range = new HoldDataRange
                {
                    RetentionTime = period.StartTime - heldSoFar,
                    Duration = period.EndTime - period.StartTime,
                };
                heldSoFar += range.Duration;
                holds.Add(range);
            }

            var result = new DataPointList(source.Count);
            int holdIndex = 0;
            double shift = 0.0;
            for (int i = 0; i < source.Count; i++)
            {
                DataPoint point = source[i];
                // Hold periods lie on the acquisition time scale and are sorted (AddHoldPeriod).
                while (holdIndex < holds.Count && point.X >= holds[holdIndex].RetentionTime + shift + holds[holdIndex].Duration)
                {
                    shift += holds[holdIndex].Duration;
                    holds[holdIndex].IndexOfNextPoint = result.Count;
                    holdIndex++;
                }
                if (holdIndex < holds.Count && point.X >= holds[holdIndex].RetentionTime + shift)
                {
                    holds[holdIndex].NumberOfSkippedPoints++;
                    continue;
                }
                result.Add(new DataPoint(point.X - shift, point.Y));
            }
            return result;
        }
    }
}
