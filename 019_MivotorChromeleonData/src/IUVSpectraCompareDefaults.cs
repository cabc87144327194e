using Mivotor.Chromeleon.Common.DataTypes;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// The Spectra Compare conditions.
	/// </summary>
	public interface IUVSpectraCompareDefaults : INotifyPropertyChanged
	{
		/// <summary>
		/// Purity limit.
		/// </summary>
		INumericValue PeakPurityLimit { get; }

		/// <summary>
		/// Spectra compare conditions.
		/// </summary>
		ISpectraCompareConditions SpectraCompareConditions { get; }
	}
}
