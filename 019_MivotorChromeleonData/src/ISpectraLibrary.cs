using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// An aggregation of spectra and a title that is presented in library search results.
	/// </summary>
	public interface ISpectraLibrary : IParentItem
	{
		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		string Title
		{
			// Title presented in library search results.
			get; set;
		}

		/// <summary>
		/// Gets the spectra.
		/// </summary>
		/// <value>The spectra.</value>
		ILibrarySpectraList Spectra
		{
			// Spectra held by this library; exposed read-only.
			get;
		}

		/// <summary>
		/// Gets or sets the ViewLayout string.
		/// </summary>
		string ViewLayout
		{
			// Serialized view layout; stored as an opaque string.
			get; set;
		}
	}
}
