using System.ComponentModel;
namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// The screening method, liked to a spectral library screening definition.
	/// </summary>
	public interface ISpectraLibraryScreening : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the parent processing method item.
		/// </summary>
		IProcessingMethod Parent { get; }

		/// <summary>
		/// Libray list for screening enabled
		/// </summary>
		BindingList<IScreeningLibraryReference> LibraryReferences { get; }

		/// <summary>
		/// Gets the spectra match conditions.
		/// </summary>
		/// <value>The spectra match conditions.</value>
		ISpectraMatchConditions SpectraMatchConditions { get; }

		/// <summary>
		/// Gets the custom filter.
		/// </summary>
		/// <value>The custom filter.</value>
		ICustomSpectraFilter CustomFilter { get; }
	}
}
