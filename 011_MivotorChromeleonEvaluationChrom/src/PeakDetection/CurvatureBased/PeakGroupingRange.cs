/*
 * Holds a time interval with a Grouping mode for its start and for its end.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
	internal class PeakGroupingRange
	{
		public double StartTime { get; private set; }
		public Grouping StartMode { get; private set; }
		public double EndTime { get; private set; }
		public Grouping EndMode { get; private set; }

		public PeakGroupingRange(Grouping startMode, double startTime, Grouping endMode, double endTime)
		{
			StartMode = startMode;
			StartTime = startTime;
			EndMode = endMode;
			EndTime = endTime;
		}

		public bool Contains(double time)
		{
			// The interval is half-open: for start 1.0 and end 2.0, time 1.0 is contained but 2.0
			// is not.
			return (StartTime <= time && time < EndTime);
		}
	}
}
