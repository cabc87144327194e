namespace Mivotor.Chromeleon.Instruments.Server {
	using System;
	using System.Collections.Generic;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.RawData;

	/// <summary>
	/// Spectral data buffer for analytical instrument (used for online spectral data viewing).
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_Recorder", Justification = "There is no data stored in the recorder, and only a weak reference is used to access it.  Closing the recorder here would have unintended effects on Netcdf.")]
	internal class OnlineSpectralFieldBuffer {
		/// <summary>
		/// Number of spectra kept after a flush when an injection exists; without one, the larger
		/// MinBufferSizeWithoutStorage is kept.
		/// </summary>
		public const int MinimumBufferSize = 500;
		public const int MinBufferSizeWithoutStorage = 2500;
		#region Fields

		private readonly List<RawSpectrum> m_Spectra;
		/// <summary>
		/// Absolute index of m_Spectra[0] within the whole run; it grows by exactly the number of
		/// spectra trimmed off the front.
		/// </summary>
		private int m_BufferedStartIndex;
		private readonly SpectralFieldRecorder m_Recorder;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the OnlineSpectralFieldBuffer class.
		/// </summary>
		/// <param name="recorder">The SpectralField recorder (symbol).</param>
		public OnlineSpectralFieldBuffer(SpectralFieldRecorder recorder) {
			if (recorder == null) {
				throw new ArgumentNullException("recorder");
			}
			m_Spectra = new List<RawSpectrum>();
			m_Recorder = recorder;
			var writer = m_Recorder.Writer;
			// Handlers are added here and removed only in Close, so Close must be called for the
			// buffer to stop growing.
			writer.SpectrumAppended += OnAppendedSpectrum;
			m_Recorder.Flushed += OnFlushed;
		}
		#endregion

		#region Properties

		internal IList<RawSpectrum> BufferedSpectra
		{
			get { return m_Spectra; }
		}

		/// <summary>
		/// Gets the start index of the buffered spectra.
		/// </summary>
		public int BufferedStartIndex {
			get { return m_BufferedStartIndex; }
		}

		/// <summary>
		/// Gets the end index (inclusive) of the buffered spectra.
		/// </summary>
		public int BufferedEndIndex {
			// Empty buffer gives start minus 1, so a buffer with nothing in it reports no
			// available index.
			get { return BufferedStartIndex + BufferedSpectra.Count - 1; }
		}

		/// <summary>
		/// Gets a value indicating whether the buffered contains all spectra which are start at index 0.
		/// </summary>
		public bool ContainsAllSpectra {
			get { return BufferedStartIndex == 0; }
		}

		/// <summary>
		/// Gets the injection (data) object.
		/// </summary>
		public IInjection Injection {
			get { return m_Recorder.Injection; }
		}

		/// <summary>
		/// Gets the spectral field (symbol).
		/// </summary>
		public ISpectralField SpectralField {
			get { return m_Recorder.SpectralField; }
		}

		#endregion

		#region Operations

		/// <summary>
		/// Returns the specified spectra.
		/// </summary>
		/// <param name="startIndex">The index of the first spectrum.</param>
		/// <param name="maxSpectraCount">The max spectra number to be returned.</param>
		/// <returns>The collection of spectra or null if not available.</returns>
		public IList<RawSpectrum> GetSpectra(int startIndex, int maxSpectraCount) {
			IList<RawSpectrum> result = null;
			if (startIndex < 0) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (maxSpectraCount < 0) {
				throw new ArgumentOutOfRangeException("maxSpectraCount");
			}

			// Requests starting past the buffered end return null, not an empty list.
			if (startIndex <= BufferedEndIndex && maxSpectraCount > 0) {
				var spectraCount = Math.Min(maxSpectraCount, BufferedEndIndex - startIndex + 1);
				int i;
				if (BufferedStartIndex <= startIndex) {
					result = new List<RawSpectrum>(spectraCount);
					i = startIndex - BufferedStartIndex;
				}
				else {
					// Some spectra required have been flushed in the data server
					var oldSpectraMaxCount = Math.Min(maxSpectraCount, BufferedStartIndex - startIndex);
					result = GetSpectra(SpectralField, startIndex, oldSpectraMaxCount);
					i = 0;
				}
				// Fills up to spectraCount from the buffer, continuing after any stored spectra
				// already in the result.
				while (result.Count < spectraCount) {
					result.Add(m_Spectra[i]);
					i++;
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the specified spectra from the specified SpectralField item.
		/// </summary>
		/// <param name="field">The SpectralField item.</param>
		/// <param name="startIndex">The index of the first spectrum.</param>
		/// <param name="maxSpectraCount">The max spectra number to be returned.</param>
		/// <returns>The collection of spectra or null if not available.</returns>
		public static IList<RawSpectrum> GetSpectra(ISpectralField field, int startIndex, int maxSpectraCount) {
			var times = field != null ? field.RetentionTimes : null;
			List<RawSpectrum> result = null;
			if (field == null) {
				throw new ArgumentNullException("field");
			}
			if (startIndex < 0) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			if (maxSpectraCount < 0) {
				throw new ArgumentOutOfRangeException("maxSpectraCount");
			}

			// Null is returned when the start is past the recorded times or the maximum is zero.
			if (startIndex < times.Count && maxSpectraCount > 0) {
				var spectraCount = Math.Min(maxSpectraCount, times.Count - startIndex);
				// While the field is still being recorded, capacity for the full maximum is
				// reserved.
				var allocationCount = field.Metadata.IsFinished ? spectraCount : maxSpectraCount;
				int i;
				var indices = new List<int>(spectraCount);
				result = new List<RawSpectrum>(allocationCount);
				for( i = 0; i < spectraCount; i++ )
				{
					indices.Add(startIndex + i);
				}

				// Retention times are paired with data by absolute index, starting at startIndex.
				i = startIndex;
				foreach (var data in field.GetSpectra(indices)) {
					var spectrum = new RawSpectrum(times[i], data);
					result.Add(spectrum);
					i++;
				}
			}
			return result;
		}

		public void Close()
		{
			m_Recorder.Flushed -= OnFlushed;

			// The writer may already be gone, so only unsubscribe from it when it is still
			// present.
			if( m_Recorder.Writer != null )
			{
				m_Recorder.Writer.SpectrumAppended -= OnAppendedSpectrum;
			}
		}
		#endregion

		#region Implementation

		private void OnAppendedSpectrum(object sender, SpectrumAppendedEventArgs eventArgs) {
			m_Spectra.Add(new RawSpectrum(eventArgs.Spectrum));
		}

		private void OnFlushed(object sender, EventArgs eventArgs) {
			// Trimming happens only on flush, after the spectra have been handed to storage, so
			// the front of the buffer can still be read back from the field.
			var maximumSpectraCount = Injection != null ? MinimumBufferSize : MinBufferSizeWithoutStorage;
			if (m_Spectra.Count > maximumSpectraCount) {
				var removeCount = m_Spectra.Count - maximumSpectraCount;
				// Drops the oldest spectra. For example, 620 spectra with a limit of 500 removes
				// 120 and moves the start index up by 120.
				m_Spectra.RemoveRange(0, removeCount);
				m_BufferedStartIndex += removeCount;
			}
		}
		#endregion
	}
}
