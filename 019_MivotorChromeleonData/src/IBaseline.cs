/*
 * Describes a baseline as a point list that belongs to one chromatogram. It can say whether a time
 * falls within it, interpolate a DataPoint at a time and return the area between two times.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification="Suffix 'collection' would be misleading, as this is a primarily a line and not a collection of points.")]
	public interface IBaseline : IDataPointList, IDataPointInterpolation, ICloneable
	{
		IChromatogram Chromatogram { get; }
		bool ContainsTime(double time);
		new DataPoint Interpolate(double time);
		double GetArea(double startTime, double endTime);
	}
}
