/*
 * Describes calibration data: two fixed injection lists, one of them for blank runs, and a
 * condition for each injection. It also holds a field collection for settings and the operator and
 * nullable time of the last fixed-injection synchronization. GenerateCalibrationSettings returns
 * the settings for one injection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using System;


namespace Mivotor.Chromeleon.Data
{
	public interface ICalibration: INotifyPropertyChanged
	{
		IInjectionList FixedInjectionList { get; }
		IInjectionList FixedInjectionBlankRunList { get; }
		IDictionary<IInjection, ICalibrationCondition> Conditions { get; }
		IList<ICalibrationSetting> GenerateCalibrationSettings(IInjection injection);
		IFieldCollection CalibrationSettingFieldCollection { get; }
		IIdentity LastFixedInjectionsSynchronizationOperator { get; }
		DateTimeOffset? LastFixedInjectionsSynchronizationTime { get; }
	}
}
