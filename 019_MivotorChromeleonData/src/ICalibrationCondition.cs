/*
 * Pairs a calibration state with the channels disabled for each component.
 */
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	public interface ICalibrationCondition : INotifyPropertyChanged
	{
		IRestrictionDictionary DisabledChannelsPerComponent { get; }
		CalibrationConditionState State { get; }
	}
}
