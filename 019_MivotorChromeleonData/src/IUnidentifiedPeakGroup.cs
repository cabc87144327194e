using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Interface for unidentified peak groups to be used in processing methods.
	/// </summary>
	public interface IUnidentifiedPeakGroup : IPeakIdentification, ISimpleItem, ICustomFieldCompatible, ICloneable
	{
		/// <summary>
		/// Specification of the start time of the range.
		/// </summary>
		NumericValue StartTime { get; }

		/// <summary>
		/// Specification of the end time of the range.
		/// </summary>
		NumericValue EndTime { get; }
	}
}
