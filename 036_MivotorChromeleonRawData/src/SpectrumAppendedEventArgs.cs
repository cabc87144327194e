using System;

namespace Mivotor.Chromeleon.RawData {
	/// <summary>
	/// Provides data for the <see cref="SpectralFieldWriter.SpectrumAppended"/> event.
	/// </summary>
	public class SpectrumAppendedEventArgs : EventArgs {
		/// <summary>
		/// Creates an instance for the <see cref="SpectralFieldWriter.SpectrumAppended"/> event.
		/// </summary>
		/// <param name="appendedIndex">Index of the appended spectrum within all appended spectra.</param>
		/// <param name="spectrum">
		/// An encoded spectrum that was appneded.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="spectrum"/> is <see langword="null"/>.
		/// </exception>
		public SpectrumAppendedEventArgs(int appendedIndex, RawSpectrum spectrum) {
			// A null spectrum is rejected here, so handlers can always rely on Spectrum being set.
			if (spectrum == null) {
				throw new ArgumentNullException("spectrum");
			}
			// The index is taken as given and not checked; the writer passes the zero-based
			// position of the spectrum, equal to SpectrumCount minus one right after the append.
			AppendedIndex = appendedIndex;
			Spectrum = spectrum;
		}

		/// <summary>
		/// Gets the index of the appended spectrum within all appended spectra.
		/// </summary>
		public int AppendedIndex { get; private set; }

		/// <summary>
		/// Gets the spectrum that was appended.
		/// It should be understood as an encoded spectrum.
		/// </summary>
		public RawSpectrum Spectrum { get; private set; }
	}
}
