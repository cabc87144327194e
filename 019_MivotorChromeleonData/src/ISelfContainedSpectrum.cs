using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// A spectrum with all the data points contained in itself.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "The name ISpectrum is more appropriate than ...Collection. And several implementation classes will not have their own data point list.")]
	public interface ISelfContainedSpectrum : ISpectrum, IDataPointList, IDataItem
	{
		/// <summary>
		/// Gets the name of the time unit.
		/// </summary>
		/// <value>The name of the time unit.</value>
		string TimeUnit { get; }

		/// <summary>
		/// Gets the smallest wavelength (inclusive).
		/// </summary>
		/// <value>The smallest wavelength.</value>
		double StepMin { get; }

		/// <summary>
		/// Gets the largest wavelength (inclusive).
		/// </summary>
		/// <value>The largest wavelength.</value>
		double StepMax { get; }

		/// <summary>
		/// Gets the name of the detector device.
		/// </summary>
		/// <value>The name of the detector device.</value>
		string DetectorDevice { get; }
	}
}
