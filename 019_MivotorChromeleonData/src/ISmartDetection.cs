using Mivotor.Chromeleon.Common.DataTypes;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// The smart detection method.
	/// </summary>
	public interface ISmartDetection : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the value VoidVolume. This determines whether smart detection has to consider the 
		/// void peak.
		/// </summary>
		INumericValue ConsiderVoidPeak { get; }

		/// <summary>
		/// Gets the smoothing value COBRA.
		/// </summary>
		INumericValue CobraSmoothingWidth { get; }

		/// <summary>
		/// Gets the range of noise.
		/// </summary>
		IBaselineNoiseRange BaselineNoiseRange { get;}

		/// <summary>
		/// Gets the smart detection method list.
		/// </summary>
		ISmartDetectionSettingList SmartDetectionSettings { get; }
	}
}
