using Mivotor.Chromeleon.Common.DataTypes;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// UV settings from processing method.
	/// </summary>
	public interface IUVSettings : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets or sets the background subtraction mode.
		/// </summary>
		/// <value>The background subtraction mode.</value>
		BackgroundSubtractionMode BackgroundSubtractionMode { get; set; }

		/// <summary>
		/// Gets the peak spectrum bunch.
		/// </summary>
		/// <value>The peak spectrum bunch.</value>
		INumericValue PeakSpectrumBunch { get; }

		/// <summary>
		/// Gets the left spectrum bunch.
		/// </summary>
		/// <value>The left spectrum bunch.</value>
		INumericValue LeftRegionBunch { get; }

		/// <summary>
		/// Gets the right spectrum bunch.
		/// </summary>
		/// <value>The right spectrum bunch.</value>
		INumericValue RightRegionBunch { get; }

		/// <summary>
		/// Gets the first range.
		/// </summary>
		/// <value>The first range.</value>
		INumericRange FirstRange { get; }

		/// <summary>
		/// Gets the second range.
		/// </summary>
		/// <value>The second range.</value>
		INumericRange SecondRange { get; }

		/// <summary>
		/// Gets the UV spectra compare defaults.
		/// </summary>
		IUVSpectraCompareDefaults UVSpectraCompareDefaults { get; }
	}
}
