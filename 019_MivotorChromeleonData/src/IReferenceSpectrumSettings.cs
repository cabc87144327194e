/*
 * Declares settings that link a component's peak to a reference spectrum, with spectra match
 * conditions and numeric checks, change notification and begin, cancel or end editing.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	public interface IReferenceSpectrumSettings : INotifyPropertyChanged, IEditableObject
	{
		ISpectraMatchConditions SpectraMatchConditions { get; }
		INumericValue CheckNumberOfRelativeExtrema { get; }
		INumericValue RelativeMaximumDeviation { get; }
		IReferenceSpectrum ReferenceSpectrum { get; set; }

		IComponent Parent { get; }
	}
}
