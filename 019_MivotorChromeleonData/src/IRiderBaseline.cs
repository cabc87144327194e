using System;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Interface for a RiderBaseline, which extents DataPointInterpolation for usage in connection with Rider's.
	/// </summary>
	public interface IRiderBaseline : IDataPointInterpolation
	{
		/// <summary>
		/// Baseline type of the Rider Baseline (see also RiderBaselineType Enum).
		/// </summary>
		RiderBaselineType BaselineType { get; }

		/// <summary>
		/// Datapoint defining the Rider Baseline start.
		/// </summary>
		DataPoint StartPoint { get; }
		/// <summary>
		/// Datapoint defining the Rider Baseline end.
		/// </summary>
		DataPoint EndPoint { get; }

		/// <summary>
		/// The Rider Baselines slope at its start.
		/// </summary>
		double StartSlope { get; }
		/// <summary>
		/// The Rider Baslines slope at its end.
		/// </summary>
		double EndSlope { get; }

		/// <summary>
		/// Returns the area covered by the Rider Baseline (in counts * minute).
		/// </summary>
		/// <param name="startTime">Start time for the area calculation in minutes.</param>
		/// <param name="endTime">End time for the area calculation in minutes.</param>
		/// <returns>The area covered by the Rider Baseline from startTime until endTime.</returns>
		double GetArea(double startTime, double endTime);
	}
}
