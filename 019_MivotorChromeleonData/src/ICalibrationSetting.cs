/*
 * Links one injection to its calibration condition, with change notification.
 */
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	public interface ICalibrationSetting : INotifyPropertyChanged
	{
		[Bindable(true)]
		IInjection Injection { get; }
		ICalibrationCondition Condition { get; }
	}
}
