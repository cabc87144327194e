using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// The Spectra Match conditions.
	/// </summary>
	public interface ISpectraMatchConditions : ISpectraCompareConditions
	{
		/// <overloads>Gets the value</overloads>
		/// <summary>
		/// Gets the Threshold, in percentage.
		/// </summary>
		NumericValue Threshold { get; }
	}
}
