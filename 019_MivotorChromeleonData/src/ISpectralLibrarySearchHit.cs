namespace Mivotor.Chromeleon.Data {
	/// <summary>
	/// A hit coming from the spectral library.
	/// </summary>
	public interface ISpectralLibrarySearchHit {
		
		/// <summary>
		/// The spectrum corresponding to the hit.
		/// </summary>
		ILibrarySpectrum LibrarySpectrum { get; }
		
		/// <summary>
		/// The match factor found for the library spectrum.
		/// </summary>
		double MatchFactor { get; }
		
		/// <summary>
		/// The normalization factor used.
		/// </summary>
		double NormalizationFactor { get; }
	}
}
