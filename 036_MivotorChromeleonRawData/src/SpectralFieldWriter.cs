using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData.Properties;
using Mivotor.Common.CmLzma;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

namespace Mivotor.Chromeleon.RawData {
	/// <summary>
	/// Provides *.dx3d files or data objects of type
	/// <see cref="SpectralFieldData"/> in secondary raw data folders.
	/// The files or data objects are filled with spectra that are appended one after another.
	/// </summary>
	/// <remarks>
	/// Upon creation,
	/// <see cref="SpectralFieldWriter"/> requires some rudimentary meta data about the spectra,
	/// see members <see cref="Metadata"/> and <see cref="SpectralFieldMetadata"/>.
	/// In particular,
	/// the compressed spectra are not searchable by metadata,
	/// which has to be provided a priori.
	/// </remarks>
	/// <threadsafety static="true" instance="false"/>
	public class SpectralFieldWriter {
		/// <summary>
		/// Limits the number of spectra per field,
		/// because each spectrum object,
		/// which is in memory at least until the file is closed and written,
		/// is not very small.
		/// The value is rather arbitrary
		/// but can be assumed to be big compared to the longest structured hardware contacts.
		/// </summary>
		public const int MaxSpectrumCount = 9000000;

		/// <summary>
		/// Estimated size of the header,
		/// used for initial memory allocations that should capture the header and a certain amount of data.
		/// For the needs of the allocation,
		/// it is not important,
		/// that the estimation is accurate,
		/// but it's beneficial,
		/// if the buffer isn't regrown.
		/// </summary>
		public const int EstimatedHeaderSize = 256;

		private SpectralFieldMetadata m_Metadata;
		private readonly Version m_DataVaultSchema;
		private int m_SpectrumCount;
		private readonly List<RawSpectrum> m_RawSpectra;

		// conversion factors for first-persistence (P1) encoding
		private double? m_ScanValueMin = null;

		private long? m_ScanFactor = null;
		private long? m_ScanDivisor = null;
		private long? m_SignalFactor = null;
		private long? m_SignalDivisor = null;

		private Dictionary<string, List<IMetadataItem>> m_StructuredSpectrumMetadata = null;

		private LzmaCompressor m_Compressor = null;

		/// <summary>
		/// Constructs a spectrum writer with the given name and file name.
		/// </summary>
		public SpectralFieldWriter(SpectralFieldMetadata metadata, Version dataVaultSchema, IRedirectInfo sequenceRedirectInfo) {
			if (metadata == null) {
				throw new ArgumentNullException("metadata");
			}
			if (dataVaultSchema == null) {
				throw new ArgumentNullException("dataVaultSchema");
			}

			CheckAndInit(metadata);

			m_Metadata = metadata;
			m_DataVaultSchema = dataVaultSchema;
			// A redirected sequence caps the schema at the version of its original data vault, so
			// spectra stay readable there; a missing original version falls back to
			// Version70Final, a newer one never raises the schema.
			if (sequenceRedirectInfo != null && sequenceRedirectInfo.OriginalUrl != null) {
				if (sequenceRedirectInfo.OriginalDataVaultSchemaVersion == null) {
					m_DataVaultSchema = SchemaVersions.Version70Final;
				} else if (sequenceRedirectInfo.OriginalDataVaultSchemaVersion < dataVaultSchema) {
					m_DataVaultSchema = sequenceRedirectInfo.OriginalDataVaultSchemaVersion;
				}
			}

			m_RawSpectra = new List<RawSpectrum>();

			// Seeded with the items already in the field metadata, so UpdateMetadata adds only new
			// items and never duplicates one in the field.
			m_StructuredSpectrumMetadata = new Dictionary<string, List<IMetadataItem>>();
			foreach (IMetadataItem item in metadata.StructuredSpectrumMetadata) {
				AddToSpectrumMetadataDictionary(item);
			}

		}

		/// <summary>
		/// Gets the metadata of the spectra.
		/// It's only vaild after closing.
		/// </summary>
		public ISpectralFieldMetadata Metadata {
			get {
				return m_Metadata;
			}
		}

		/// <summary>
		/// Gets the schema version of the data vault.
		/// The value can be compared to the data vault version constants in <see cref="SchemaVersions"/>
		/// to determine the supported point encoding in this data vault.
		/// Version constant <see cref="SchemaVersions.VersionWithCompressedPointEncoding"/> e.g. indicates,
		/// that the data vault knows ZIP-compressed block encoding for chromato- and spectralgrams.
		/// </summary>
		/// <remarks>This property is added here for completeness. Use it to supply the dataVaultSchema parameter of the constructor.</remarks>
		internal Version DataVaultSchema {
			get {
				return m_DataVaultSchema;
			}
		}

		/// <summary>
		/// Gets the number of spectra that was appended so far.
		/// Do not mix up the returned value with the number of spectra in the Metdata property.
		/// If using compoundSpectrumBehavior == AddCompleteSpectrum,
		/// the counts of spectra can differ a lot.
		/// The number of appended spectra will obviously count every spectrum,
		/// when the number of spectra in the metadata might count a compound spectrum as one.
		/// </summary>
		public int SpectrumCount {
			get {
				return m_SpectrumCount;
			}
		}

		/// <summary>
		/// Gets the raw spectra.
		/// </summary>
		public IList<RawSpectrum> RawSpectra {
			get {
				return m_RawSpectra;
			}
		}

		// all the conversion factors should be set
		// (at least with default values)
		// to be sure,
		// a spectralfield writer acts with preset configuration,
		// regardless how it was created
		// in particular,
		// a spectralfield writer instance shouldn't be passed on between the creation settings of the server

		/// <summary>
		/// Gets or sets the scan axis minimum.
		/// To be set,
		/// before a spectrum is appended.
		/// </summary>
		public double? ScanValueMin {
			get {
				return m_ScanValueMin;
			}
			set {
				m_ScanValueMin = value;
			}
		}

		/// <summary>
		/// Gets or sets the factor applied for P1 scan axis conversion factor.
		/// To be set,
		/// before a spectrum is appended.
		/// </summary>
		public long? ScanFactor {
			get {
				return m_ScanFactor;
			}
			set {
				m_ScanFactor = value;
			}
		}

		/// <summary>
		/// Gets or sets the divisor for P1 scan axis conversion factor.
		/// To be set,
		/// before a spectrum is appended.
		/// </summary>
		public long? ScanDivisor {
			get {
				return m_ScanDivisor;
			}
			set {
				m_ScanDivisor = value;
			}
		}

		/// <summary>
		/// Gets or sets the factor for P1 signal axis encoding.
		/// To be set,
		/// before a spectrum is appended.
		/// </summary>
		public long? SignalFactor {
			get {
				return m_SignalFactor;
			}
			set {
				m_SignalFactor = value;
			}
		}

		/// <summary>
		/// Gets or sets the divisor for P1 signal axis encoding.
		/// To be set,
		/// before a spectrum is appended.
		/// </summary>
		public long? SignalDivisor {
			get {
				return m_SignalDivisor;
			}
			set {
				m_SignalDivisor = value;
			}
		}

		/// <summary>
		/// Gets the raw spectra kind.
		/// </summary>
		protected virtual RawSpectraKind RawSpectraKind {
			get {
				return RawSpectraKind.CompleteSpectra;
			}
		}

		/// <devdoc>
		/// Fires the <see cref="SpectrumAppended"/> event.
		/// The firing is here,
		/// to cover all kinds of inheriting and implementing classes.
		/// </devdoc>
		private void OnSpectrumAppended(int appendedIndex, RawSpectrum encodedSpectrum) {
			// Copying the delegate first means a listener removed concurrently cannot turn the
			// null check into a null call.
			EventHandler<SpectrumAppendedEventArgs> handler = SpectrumAppended;
			if (handler != null)
				handler(this, new SpectrumAppendedEventArgs(appendedIndex, encodedSpectrum));
		}

		/// <summary>
		/// Occurs after a new spectrum was appended.
		/// </summary>
		public event EventHandler<SpectrumAppendedEventArgs> SpectrumAppended;

		/// <summary>
		/// Occurs whenever the file was flushed.
		/// </summary>
		public event EventHandler<EventArgs> Flushed {
			add {
				m_FlushedEvent += value;
			}
			remove {
				m_FlushedEvent -= value;
			}
		}

		private event EventHandler<EventArgs> m_FlushedEvent;

		/// <summary>
		/// Fires the <see cref="Flushed"/> event.
		/// </summary>
		private void RaiseFlushedEvent() {
			EventHandler<EventArgs> handler = m_FlushedEvent;
			if (handler != null)
				handler(this, new EventArgs());
		}

		/// <summary>
		/// Appends a raw spectrum the spectra file.
		/// </summary>
		/// <remarks>
		/// Generates a spectrum object with internally stored point encoding <see cref="DataPointEncoding.SignalValueAsInt64Difference"/>.
		/// </remarks>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="ArgumentException"></exception>
		/// <exception cref="InvalidOperationException"></exception>
		public void AppendSpectrum(ICollection<long> signalValues, SpectrumMetadata metadata) {
			if (signalValues == null) {
				throw new ArgumentNullException("signalValues");
			}
			if (signalValues.Count == 0) {
				throw new ArgumentException(Resources.ErrorNoDataPoints);
			}
			if (metadata == null) {
				throw new ArgumentNullException("metadata");
			}

			// Checked before any encoding, so a rejected spectrum leaves the ranges, the count and
			// the list unchanged.
			CheckNewSpectrum(metadata.RetentionTime);
			// The P1 conversion factors have no defaults; all five must be set before the first
			// integer spectrum, or nothing is written and no range is touched.
			if (m_ScanValueMin == null || m_ScanFactor == null || m_ScanDivisor == null) {
				throw new InvalidOperationException(Resources.ErrorScanInfoIncomplete);
			}
			if (m_SignalFactor == null || m_SignalDivisor == null) {
				throw new InvalidOperationException(Resources.ErrorSignalInfoIncomplete);
			}

			// Unit and quantity equal to the field's are cleared on the caller's metadata object
			// before its header is written, so each spectrum stores only what differs.
			RemoveRedundantMetadata(metadata);
			// the existance of the scan axis is checked in
			// RemoveRedundantMetadata(SpectrumMetadata metadata).

			MemoryStream stream = new MemoryStream();
			BinaryWriter bw = WriteRawSpectrumHeader(
				stream,
				DataPointEncoding.SignalValueAsInt64Difference,
				signalValues.Count,
				metadata);

			// The scan axis is implied by the point index, so its maximum is the transformed X of
			// the last index; with 5 signals it is the transform of index 4.
			double scanTransformedMax;
			using (Int64DifferenceCodec codec = new Int64DifferenceCodec(bw, m_ScanValueMin.Value, m_ScanFactor.Value, m_ScanDivisor.Value, m_SignalFactor.Value, m_SignalDivisor.Value)) {
				codec.WriteBlockHeader();
				foreach (long signal in signalValues) {
					codec.WritePoint(signal);
					// The signal range is kept in transformed units, the same scale the integer
					// codec writes.
					UpdateSignalRange(codec.TransformedSignalValue(signal));
				}
				scanTransformedMax = codec.TransformedXValue(signalValues.Count - 1);
				codec.FinishDataBlock();
			}

			// The scan range runs from ScanValueMin to the last transformed X, so every spectrum
			// appended this way reports the same scan minimum.
			UpdateMetadata(metadata, m_ScanValueMin.Value, scanTransformedMax);
			AppendRawSpectrum(new RawSpectrum(metadata.RetentionTime, stream));
		}

		/// <summary>
		/// Appends a raw spectrum the spectra file.
		/// </summary>
		public void AppendSpectrum(IDataPointList points, SpectrumMetadata metadata) {
			if (points == null) {
				throw new ArgumentNullException("points");
			}
			if (points.Count == 0) {
				throw new ArgumentException(Resources.ErrorNoDataPoints);
			}
			if (metadata == null) {
				throw new ArgumentNullException("metadata");
			}

			CheckNewSpectrum(metadata.RetentionTime);
			RemoveRedundantMetadata(metadata);
			// the existence of the scan axis is checked in
			// RemoveRedundantMetadata(SpectrumMetadata metadata).

			MemoryStream stream = EncodeSpectrum(points, metadata, DataVaultSchema, ref m_Compressor);
			foreach (DataPoint dp in points) {
				UpdateSignalRange(dp.Y);
			}
			DataPoint firstPoint = points[0];
			DataPoint lastPoint = points[points.Count-1];
			// Points are taken as sorted by X, so the first and last points give the scan range.
			UpdateMetadata(metadata, firstPoint.X, lastPoint.X);
			AppendRawSpectrum(new RawSpectrum(metadata.RetentionTime, stream));
		}

		/// <summary>
		/// Encodes a spectrum with default codecs for the given schema version.
		/// </summary>
		public static MemoryStream EncodeSpectrum(IDataPointList points, SpectrumMetadata metadata, Version dataVaultSchema) {
			LzmaCompressor compressor = null;
			return EncodeSpectrum(points, metadata, dataVaultSchema, ref compressor);
		}

		/// <summary>
		/// Encodes a spectrum with default codecs for the given schema version.
		/// </summary>
		/// <remarks>
		/// In contrast to special user operations,
		/// when the schema version can be expected to be constant in a process,
		/// traces tend to change their schema version
		/// and require new instances fo compressor.
		/// Therefore,
		/// the compressor is passed with <see langword="ref"/> parameters.
		/// This optimizes the buffering of the encoding.
		/// </remarks>
		[SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", Justification = "This enables the caller to memorise the compressor. It avoids allocating and freeing the compressor buffers each time.")]
		public static MemoryStream EncodeSpectrum(IDataPointList points, SpectrumMetadata metadata, Version dataVaultSchema, ref LzmaCompressor compressor) {
			DataPointEncoding pointEncoding;
			int estimatedSize = EstimatedHeaderSize;

			if (points == null) {
				throw new ArgumentNullException("points");
			}
			if (points.Count == 0) {
				throw new ArgumentException(Resources.ErrorNoDataPoints);
			}
			if (metadata == null) {
				throw new ArgumentNullException("metadata");
			}
			if (dataVaultSchema == null) {
				throw new ArgumentNullException("dataVaultSchema");
			}

			// Besides the statistic, this call checks the points; it runs before the encoding is
			// chosen so invalid points fail before a stream is allocated.
			DataPointsStatistic pointsStatistic = DataPointList.ComputeStatisticalValuesAndCheckPoints(points);

			// Equal minimum and maximum steps mean equidistant X, so only the start, the step and
			// the Y values are stored: 8 bytes per point instead of 16.
			if (pointsStatistic.StepMin == pointsStatistic.StepMax) {
				pointEncoding = DataPointEncoding.SignalValueAsPlainDouble;
				estimatedSize += points.Count * 8;
			} else if (dataVaultSchema >= SchemaVersions.VersionWithCompressedPointEncoding) {
				pointEncoding = DataPointEncoding.BothValuesAsCompressedDouble;
				// For 1000 points the buffer starts at 256 + 10000 bytes; the per-point sizes are
				// only estimates for the initial capacity.
				estimatedSize += points.Count * 10;
			} else {
				pointEncoding = DataPointEncoding.BothValuesAsPlainDouble;
				estimatedSize += points.Count * 16;
			}

			MemoryStream stream = new MemoryStream(estimatedSize);

			BinaryWriter bw = WriteRawSpectrumHeader(
				stream,
				pointEncoding,
				points.Count,
				metadata);

			switch (pointEncoding) {
				case DataPointEncoding.SignalValueAsPlainDouble: {
						// Compressed encoding should not be used for intensity only encoding
						using (PlainEquidistantDoubleCodec codec = new PlainEquidistantDoubleCodec(
							bw,
							pointsStatistic.XMin,
							pointsStatistic.StepMin,
							1)) {
							codec.WriteBlockHeader();
							foreach (DataPoint point in points) {
								codec.WritePoint(point.Y);
							}
							codec.FinishDataBlock();
						} //using codec
						break;
					}
				case DataPointEncoding.BothValuesAsCompressedDouble: {
						using (CompressedDoubleDoubleCodec codec = new CompressedDoubleDoubleCodec(bw)) {
							// Created lazily, so callers that never reach the compressed encoding
							// never allocate its dictionary buffer.
							if (compressor == null) {
								compressor = CreateCompressor();
							}
							codec.Compressor = compressor;
							codec.WriteBlockHeader();
							foreach (DataPoint point in points) {
								codec.Write(point);
							}
							codec.FinishDataBlock();
						}
						break;
					}
				case DataPointEncoding.BothValuesAsPlainDouble: {
						using (PlainDoubleDoubleCodec codec = new PlainDoubleDoubleCodec(bw)) {
							codec.WriteBlockHeader();
							foreach (DataPoint point in points) {
								codec.WritePoint(point);
							}
							codec.FinishDataBlock();
						}
						break;
					}
			}

			return stream;

		}

		/// <summary>
		/// Encodes a spectrum of integer wavelengths and signals with the second difference codec.
		/// </summary>
		public static MemoryStream EncodeSpectrumWithInt64Int64SecondDifferenceCodec(Int32[] wavelengths, double wavelengthDivisor, Int32[] signal, double signalDivisor, SpectrumMetadata metadata) {
			if (wavelengths == null) {
				throw new ArgumentNullException("wavelengths");
			}
			if (wavelengths.Length == 0) {
				throw new ArgumentException(Resources.ErrorNoDataPoints);
			}
			if (signal == null) {
				throw new ArgumentNullException("signal");
			}
			if (wavelengths.Length != signal.Length) {
				throw new ArgumentException(Resources.ErrorWavelengthAndSignalLengthMismatch);
			}
			if (metadata == null) {
				throw new ArgumentNullException("metadata");
			}

			// Only an initial capacity; the stream grows if the second differences need more than
			// 5 bytes per point, and the header is not counted.
			int estimatedSize = wavelengths.Length * 5;
			MemoryStream stream = new MemoryStream(estimatedSize);
			BinaryWriter bw = WriteRawSpectrumHeader(
				stream,
				DataPointEncoding.BothValuesAsInt64SecondDifference,
				wavelengths.Length,
				metadata);

			using (Int64Int64SecondDifferencesCodec codec = new Int64Int64SecondDifferencesCodec(bw, wavelengthDivisor, signalDivisor)) {
				codec.WriteBlockHeader();
				for (int i = 0; i < wavelengths.Length; i++) {
					codec.WritePoint(wavelengths[i], signal[i]);
				}
				codec.FinishDataBlock();
			} //using codec

			return stream;
		}

		/// <summary>
		/// Flushes the spectrum to the
		/// underlying file stream.
		/// </summary>
		public void Flush() {
			RaiseFlushedEvent();
		}

		/// <summary>
		/// Closes the spectrum and releases the compressor.
		/// The metadata is marked as finished.
		/// </summary>
		public void Close() {
			// The metadata is marked finished even when a Flushed listener throws.
			try {
				// Dropping the compressor releases its buffer; a later compressed append would
				// create a new one.
				m_Compressor = null;
				Flush();
			} finally {
				m_Metadata.IsFinished = true;
			}
		}

		/// <summary>
		/// Checks the parameters of metadata
		/// and initializes the metadata
		/// for appending spectra.
		/// </summary>
		/// <exception cref="ArgumentException"></exception>
		[SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "The parameter names refer to a parameter property.")]
		private static void CheckAndInit(SpectralFieldMetadata metadata) {
			if (metadata == null) {
				throw new ArgumentNullException("metadata");
			}
			if (metadata.TimeAxis == null || string.IsNullOrEmpty(metadata.TimeAxis.Unit)) {
				throw new ArgumentException(Resources.ErrorTimeInfoIncomplete);
			}
			if (metadata.ScanAxis == null || string.IsNullOrEmpty(metadata.ScanAxis.Unit) || metadata.ScanAxis.Quantity == null) {
				throw new ArgumentException(Resources.ErrorScanInfoIncomplete);
			}
			if (metadata.SignalAxis == null || metadata.SignalAxis.Unit == null || metadata.SignalAxis.Quantity == null) {
				throw new ArgumentException(Resources.ErrorSignalInfoIncomplete);
			}
			if (string.IsNullOrEmpty(metadata.Name)) {
				throw new ArgumentException(Resources.Error3DFieldNameEmpty);
			}
			if (metadata.DetectorDevice == null) {
				throw new ArgumentException(Resources.Error3DFieldMetadataNotComplete, "metadata.DetectorDevice");
			}
			if (metadata.DriverId == null) {
				throw new ArgumentException(Resources.Error3DFieldMetadataNotComplete, "metadata.DriverId");
			}

			// Min starts at MaxValue and Max at MinValue, so the first compared value replaces
			// both; an empty field keeps these sentinels.
			metadata.TimeAxis.Min = double.MaxValue;
			metadata.TimeAxis.Max = double.MinValue;

			metadata.ScanAxis.Min = double.MaxValue;
			metadata.ScanAxis.Max = double.MinValue;

			metadata.SignalAxis.Min = double.MaxValue;
			metadata.SignalAxis.Max = double.MinValue;

			metadata.StepMin = double.MaxValue;
			// StepMax starts at 0, which is valid because steps are never negative.
			metadata.StepMax = 0;

			metadata.IsFinished = false;
		}

		/// <summary>
		/// Checks if a new spectrum with the given retention time may be appended,
		/// throws appropriate exceptions otherwise.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		/// <exception cref="RawDataException"></exception>
		private void CheckNewSpectrum(double retentionTime) {
			if (SpectrumCount > 0) {
				// Equal retention times are allowed; only a time before the latest spectrum is
				// rejected.
				if (retentionTime < m_Metadata.TimeAxis.Max) {
					string msg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSpectrumTimeBeforeLastSpectrumFormat, retentionTime, m_Metadata.TimeAxis.Max);
					throw new ArgumentOutOfRangeException("retentionTime", msg);
				}

				// The limit is checked only once spectra exist, so appending the spectrum at index
				// MaxSpectrumCount - 1 is the last that succeeds.
				if (SpectrumCount >= SpectralFieldWriter.MaxSpectrumCount) {
					string msg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSpectrumCountExceedsMaxFormat, SpectralFieldWriter.MaxSpectrumCount);
					throw new RawDataException(msg, RawDataErrorKind.TooManySpectra);
				}
			}
		}

		/// <summary>
		/// Updates the 3D metadata with the metadata of a newly appended
		/// spectrum.
		/// </summary>
		/// <param name="spectrumMetadata">The metadataof the newly appended spectrum</param>
		/// <param name="scanMin">The beginning of the scan range </param>
		/// <param name="scanMax">The end of the scan range</param>
		private void UpdateMetadata(SpectrumMetadata spectrumMetadata, double scanMin, double scanMax) {
			UpdateTimeAndScanRanges(spectrumMetadata.RetentionTime, scanMin, scanMax);

			foreach (IMetadataItem item in spectrumMetadata.AdditionalData.Values) {
				if (!StructuredSpectrumMetadataContains(item)) {
					AddToSpectrumMetadataDictionary(item);
					m_Metadata.AddToStructuredSpectrumMetadata(item);
				}
			}
		}

		private void UpdateTimeAndScanRanges(double time, double scanMin, double scanMax) {
			// The first spectrum sets the ranges directly instead of widening the sentinels, and
			// no step exists yet.
			if (SpectrumCount == 0) {
				m_Metadata.TimeAxis.Min = time;
				m_Metadata.TimeAxis.Max = time;

				m_Metadata.ScanAxis.Min = scanMin;
				m_Metadata.ScanAxis.Max = scanMax;

				// Steps stay at their sentinels until a second spectrum arrives, so a
				// single-spectrum field has StepMin MaxValue and StepMax 0.
				m_Metadata.StepMin = double.MaxValue;
				m_Metadata.StepMax = 0;
			} else {
				// Step is the distance to the previous spectrum, as TimeAxis.Max always holds the
				// latest time; times 1.0, 1.5, 2.5 give StepMin 0.5 and StepMax 1.0.
				double step = time - m_Metadata.TimeAxis.Max;

				// CheckNewSpectrum already rejects this case, so this throw guards the ordering a
				// second time.
				if (step < 0) {
					throw new RawDataException(Resources.ErrorSpectraNotSorted);
				} else {
					if (step < m_Metadata.StepMin) {
						m_Metadata.StepMin = step;
					}
					if (step > m_Metadata.StepMax) {
						m_Metadata.StepMax = step;
					}
				}

				m_Metadata.TimeAxis.Max = time;

				if (scanMin < m_Metadata.ScanAxis.Min) {
					m_Metadata.ScanAxis.Min = scanMin;
				}
				if (scanMax > m_Metadata.ScanAxis.Max) {
					m_Metadata.ScanAxis.Max = scanMax;
				}
			}
		}

		/// <summary>
		/// Called for every point, so the signal range covers all values of all spectra, not one
		/// per spectrum.
		/// </summary>
		private void UpdateSignalRange(double signal) {
			if (signal < m_Metadata.SignalAxis.Min) {
				m_Metadata.SignalAxis.Min = signal;
			}
			if (signal > m_Metadata.SignalAxis.Max) {
				m_Metadata.SignalAxis.Max = signal;
			}
		}

		private void RemoveRedundantMetadata(SpectrumMetadata spectrumMetadata) {

			// unit or quantity may not be available in the metadata object
			if (spectrumMetadata.ScanAxis != null) {
				if (spectrumMetadata.ScanAxis.Unit == m_Metadata.ScanAxis.Unit) {
					spectrumMetadata.ScanAxis.Unit = null;
				}
				if (spectrumMetadata.ScanAxis.Quantity == m_Metadata.ScanAxis.Quantity) {
					spectrumMetadata.ScanAxis.Quantity = null;
				}
			}

			if (spectrumMetadata.SignalAxis != null) {
				if (spectrumMetadata.SignalAxis.Unit == m_Metadata.SignalAxis.Unit) {
					spectrumMetadata.SignalAxis.Unit = null;
				}
				if (spectrumMetadata.SignalAxis.Quantity == m_Metadata.SignalAxis.Quantity) {
					spectrumMetadata.SignalAxis.Quantity = null;
				}
			}

		}

		private static BinaryWriter WriteRawSpectrumHeader(Stream stream, DataPointEncoding pointEncoding, int pointCount,
			SpectrumMetadata metadata) {
			BinaryWriter bw = new BinaryWriter(stream);
			using (RawSpectrumHeader header = new RawSpectrumHeader(bw, pointEncoding, pointCount, metadata)) {
				header.WriteToStream();
				// Detaching before the header is disposed keeps the writer and the stream open for
				// the codec that follows.
				header.DetachWriter();
			}
			return bw;
		}

		private void AppendRawSpectrum(RawSpectrum rawSpectrum) {
			// The kind is fixed by the first appended spectrum and stays set after that.
			if (m_Metadata.RawSpectraKind == RawSpectraKind.UnknownEnumValue) {
				m_Metadata.RawSpectraKind = this.RawSpectraKind;
			}

			m_RawSpectra.Add(rawSpectrum);
			m_SpectrumCount++;
			// The count is raised before the event, so AppendedIndex is zero-based and handlers
			// already see the new SpectrumCount.
			OnSpectrumAppended(m_SpectrumCount - 1, rawSpectrum);
		}

		private bool StructuredSpectrumMetadataContains(IMetadataItem item) {
			bool ret = false;
			List<IMetadataItem> hwList;
			// Items are grouped by short name, so equality is tested only within one group;
			// different items with the same short name are all kept.
			if (m_StructuredSpectrumMetadata.TryGetValue(item.ShortName, out hwList)) {
				ret = hwList.Contains(item);
			}
			return ret;
		}

		private void AddToSpectrumMetadataDictionary(IMetadataItem item) {
			List<IMetadataItem> hwList;
			if (m_StructuredSpectrumMetadata.TryGetValue(item.ShortName, out hwList)) {
				hwList.Add(item);
			} else {
				hwList = new List<IMetadataItem>();
				hwList.Add(item);
				m_StructuredSpectrumMetadata.Add(item.ShortName, hwList);
			}
		}

		/// <summary>
		/// Instanciates the compressor used for encoding spectra with the desired properties.
		/// </summary>
		/// <remarks>A compression buffer of 256k is big enough to cover common chromatograms,
		/// since the file written can be even ~190k if encoded this way.</remarks>
		private static LzmaCompressor CreateCompressor() {
			// A 262144-byte (256 KiB) dictionary, set once for every compressed spectrum of this
			// writer.
			return new LzmaCompressor {
				DictionarySize = 262144
			};
		}
	}
}
