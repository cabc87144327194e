/*
 * A bindable list of calibration settings whose field collection is hidden from property browsing.
 * Update takes a calibration and an injection, the same inputs from which ICalibration generates
 * settings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
	public interface ICalibrationSettingList: IExtendedBindingList<ICalibrationSetting>
	{
		[Browsable(false)]
		IFieldCollection FieldCollection { get; }
		void Update(ICalibration calibration, IInjection injection);
	}
}
