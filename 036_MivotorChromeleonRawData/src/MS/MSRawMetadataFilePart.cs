using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.RawData.MS
{
	/// <summary>
	/// Metadata of an MS raw item read from its raw file (not stored in the database): the
	/// detector's serial number, the retention time step range and the scan, signal and time axes.
	/// </summary>
	public class MSRawMetadataFilePart : ICloneable
	{
		public string DetectorSerialNumber { get; set; }

		public double StepMin { get; set; }

		public double StepMax { get; set; }

		public Axis ScanAxis { get; set; }

		public Axis SignalAxis { get; set; }

		public Axis TimeAxis { get; set; }

		/// <summary>
		/// Smallest and largest distance between neighbouring retention times; both stay 0 with
		/// fewer than two times.
		/// </summary>
		public static void ComputeStep(IEnumerable<double> retentionTimes, out double stepMin, out double stepMax)
		{
			var index = 0;
			double previousValue = 0;
			stepMin = 0;
			stepMax = 0;

			foreach (var value in retentionTimes)
			{
				if (index > 0)
				{
					var stepSize = value - previousValue;
					stepMin = index == 1 ? stepSize : Math.Min(stepSize, stepMin);
					stepMax = index == 1 ? stepSize : Math.Max(stepSize, stepMax);
				}

				++index;
				previousValue = value;
			}
		}

		/// <summary>
		/// The copy gets its own axes.
		/// </summary>
		public object Clone()
		{
			var clone = (MSRawMetadataFilePart)MemberwiseClone();
			clone.ScanAxis = ScanAxis != null ? new Axis(ScanAxis) : null;
			clone.SignalAxis = SignalAxis != null ? new Axis(SignalAxis) : null;
			clone.TimeAxis = TimeAxis != null ? new Axis(TimeAxis) : null;
			return clone;
		}
	}
}
