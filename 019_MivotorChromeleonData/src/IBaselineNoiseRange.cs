/*
 * Describes a baseline noise range: start and end times plus a settable AutoRange flag.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	public interface IBaselineNoiseRange : INotifyPropertyChanged
	{
		INumericValue StartTime { get; }
		INumericValue EndTime { get; }
		bool AutoRange { get; set; }

	}
}
