using Mivotor.Chromeleon.Common.DataTypes;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// The Spectra compare conditions.
	/// </summary>
	public interface ISpectraCompareConditions : INotifyPropertyChanged
	{
		/// <summary>
		/// Match criterion.
		/// </summary>
		SpectraMatchCriterion MatchCriterion { get; set; }

		/// <summary>
		/// Spectrum derivative.
		/// </summary>
		SpectrumDerivative SpectrumDerivative { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [restrict wavelength range].
		/// </summary>
		/// <value>
		/// <c>true</c> if [restrict wavelength range]; otherwise, <c>false</c>.
		/// </value>
		bool RestrictWavelengthRange { get; set; }

		/// <summary>
		/// Gets the wavelength range.
		/// </summary>
		/// <value>The wavelength range.</value>
		NumericRange WavelengthRange { get; }
	}
}
