using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>
    /// Re-encodes a complete signal stream into plain double-double points, in blocks of 6000
    /// points.
    /// </summary>
    public class SignalStreamConverter : SignalWriterBase
    {
        internal const int NumberOfPointsInDataBlock = 6000;

        private readonly PlainDoubleDoubleCodec m_Codec;

        public SignalStreamConverter(SignalMetadata metadata, Guid injectionId, 
            System.IO.Stream target) : base(metadata, injectionId, target)
        {
            BinaryWriter writer = new BinaryWriter(DataPointStream);
            m_Codec = new PlainDoubleDoubleCodec(writer);
        }

        public static SignalFormat SelectTargetEncoding(SignalFormats supportedClientFormats, SignalFormat sourceFormat)
        {
            SignalFormat result  = null;
            // Both the header version and the compression algorithm must lie within what the
            // client accepts. Version 0 or a negative algorithm is never accepted, and the method
            // returns null whenever no usable format exists.
            if ((sourceFormat.HeaderMainVersion >= 1 && sourceFormat.HeaderMainVersion <= supportedClientFormats.HeaderMainVersion) && (sourceFormat.CompressionAlgorithm >= 0 && sourceFormat.CompressionAlgorithm <= supportedClientFormats.MaxCompressionAlgorithm))
            {
                // If the client already understands the source encoding, the stream can be passed
                // through unchanged.
                if (supportedClientFormats.Encodings.Contains(sourceFormat.Encoding))
                {
                    result = sourceFormat;
                }
                else
                {
                    IList<int> knownFormats = DataPointCodecFactory.SupportedEncodings;
                    // Re-encoding is only offered for version 1 headers and algorithms 0 or 1, and
                    // only for encodings this library can decode. The result always uses encoding
                    // 1, which is the only target the static Convert accepts.
                    if (sourceFormat.HeaderMainVersion <= 1 && sourceFormat.CompressionAlgorithm <= 1 && knownFormats.Contains(sourceFormat.Encoding))
                    {
                        result = new SignalFormat(sourceFormat.HeaderMainVersion, 1);
                    }
                }
            }
            return result;
        }

        public static void Convert(Stream source, SignalMetadata metadata, Stream target, int targetEncoding)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // Only encoding 1 is accepted, matching the plain double-double codec this converter
            // always writes with.
            if (targetEncoding != 1)
            {
                throw new ArgumentOutOfRangeException(nameof(targetEncoding));
            }

            // Without metadata, a neutral set of axis names and labels is used so the base writer
            // still gets complete metadata.
            if (metadata == null) {
                metadata = new SignalMetadata();
                metadata.TimeAxis = new Axis("<Time Unit>", String.Empty);
                metadata.SignalAxis = new Axis(String.Empty, String.Empty);
                metadata.ChannelName = "<Unknown>";
                metadata.Label = String.Empty;
                metadata.DetectorDevice = String.Empty;
                metadata.DriverId = String.Empty;
                metadata.User = String.Empty;
            }
            SignalStreamConverter converter = new SignalStreamConverter(metadata, Guid.NewGuid(), target);
            // The caller owns the target stream, so closing the converter must not close it. Close
            // runs in finally so the signal is finished even if decoding throws.
            converter.CloseStreamTogetherWithSignal = false;
            try
            {
                converter.Convert(source);
            }
            finally
            {
                converter.Close();
            }
        }

        public void Convert(Stream source)
        {
            bool skipHeader = false;
            SignalHeader header;
            SignalMetadata castMetadata = Metadata as SignalMetadata;

            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // The header is read from the source stream rather than skipped, because its channel
            // name and injection ID replace the values given at construction. When the static
            // Convert supplied placeholder metadata, the channel name "<Unknown>" is overwritten
            // here.
            DataPointList points = NativeSignalReader.DecodeDataPoints(source, castMetadata, skipHeader, out header);
            castMetadata.ChannelName = header.ChannelName;

            // The converted signal keeps the source header's injection ID, so the random ID from
            // the static Convert does not survive into the output.
            InjectionId = header.InjectionId;
            foreach (DataPoint element in points)
            {
                // A block starts at points 0, 6000, 12000 and so on. The check runs before
                // writing, so the first point always opens a block and an empty source writes no
                // block at all.
                if (DataPointCount % NumberOfPointsInDataBlock == 0)
                {
                    StartNewDataBlock();
                }
                Write(element);
            }
            // Flush runs even when the source held no points, so the target still receives
            // whatever the base class writes for an empty signal.
            Flush();
        }


        protected internal override DataPointCodec Codec
        {
            get { return m_Codec; }
        }

        /// <summary>
        /// Every write follows the same three steps: validate the point against the previous one,
        /// encode it, then update the counters and axis ranges. Skipping the first or last step
        /// would leave the base class's point count and block splitting out of step with the
        /// stream.
        /// </summary>
        protected void Write(DataPoint point)
        {
            CheckPointAndPrepareToWrite(point);
            m_Codec.WritePoint(point);
            PerformPostAppendPointProcessing(point);
        }
    }

    /// <summary>
    /// A simple writer for Signal BLOBs. This class can be used to create new Signal BLOBs that
    /// use double-double points (see <see cref="DataPoint"/>).
    /// <p/>
    /// The lossless compressing <see cref="CompressedDoubleDoubleCodec"/> 
    /// is used for data vaults where the schema version says it is supported.
    /// E.g., if sequence redirect info is available, the version of underlying data vault is checked. 
    /// </summary>
    public class SignalWriterDoubleDoublePoints: SignalWriterBase
	{
        private readonly CompressedDoubleDoubleCodec m_CompressionCodec;
        private readonly PlainDoubleDoubleCodec m_CompatibilityCodec;

	    /// <summary>
		/// Creates a new instance.
		/// </summary>
        /// <param name="metadata"></param>
		/// <param name="injectionId"></param>
        /// <param name="dataVaultSchema">The schema 
        ///        version with which the data vault from which the client accesses this 
        ///        BLOB was created.  This parameter is used to decide which 
        ///        codec to use to create new data points.
        /// </param>
        /// <param name="sequenceRedirectInfo">Information about a sequence that has been 
        ///        redirected within a sequence context. This parameter is used to 
        ///        decide which codec to use to create new data points.<p/>
        ///        Clients that do not support sequence redirection 
        ///        can pass <b>null</b>
        ///        for this parameter. 
        /// </param>
		public SignalWriterDoubleDoublePoints(SignalCreationMetadata metadata, Guid injectionId,
            Version dataVaultSchema, 
            Data.IRedirectInfo sequenceRedirectInfo)
            : base(metadata, injectionId)
        {
            if (dataVaultSchema == null)
            {
                throw new ArgumentNullException(nameof(dataVaultSchema));
            }
            // The plain codec is chosen if either the vault that is accessed directly or the
            // original vault behind a redirect predates compressed encoding. A redirect whose
            // original schema version is unknown (null) is treated as old. A redirect without an
            // original URL is ignored.
            if (dataVaultSchema < Data.Common.SchemaVersions.VersionWithCompressedPointEncoding ||
                    (sequenceRedirectInfo != null && sequenceRedirectInfo.OriginalUrl != null && 
                        (sequenceRedirectInfo.OriginalDataVaultSchemaVersion == null || 
                        sequenceRedirectInfo.OriginalDataVaultSchemaVersion < Data.Common.SchemaVersions.VersionWithCompressedPointEncoding)))
            {
                // Exactly one of the two codecs is created. AppendPoint and Codec pick whichever
                // field is not null.
                m_CompatibilityCodec = new PlainDoubleDoubleCodec(false, DataPointStream);
            }
            else
            {
                m_CompressionCodec = new CompressedDoubleDoubleCodec(false, DataPointStream);
            }
        }

	    /// <summary>
		/// Adds a single point to the new Signal BLOB.
		/// </summary>
        /// <exception cref="System.InvalidOperationException">The method has been 
        ///            called after a call to Close().</exception>
        /// <exception cref="System.ArgumentNullException">The parameter is null.</exception>
	    public void AppendPoint(DataPoint point)
		{
		    CheckPointAndPrepareToWrite(point);

            // Each instance writes with only one codec, so a single BLOB never mixes compressed
            // and plain points.
            if (m_CompressionCodec != null)
            {
                m_CompressionCodec.Write(point);
            }
            else
            {
                m_CompatibilityCodec.WritePoint(point); 
            }

            PerformPostAppendPointProcessing(point);
		}

		/// <summary>
		/// Adds multiple points to the new Signal BLOB.
		/// </summary>
        /// <param name="points">A sequence of points. By convention, this sequence 
        ///            should contain correctly spaced points to have a constant time step. 
        ///            Irrespective of the aforementioned convention,
        ///            all points must have increasing time values.</param>
        /// <exception cref="System.InvalidOperationException">The method has been 
        ///            called after a call to Close().</exception>
        /// <exception cref="System.ArgumentNullException">The parameter is null.</exception>
        public void AppendPoints(IEnumerable<DataPoint> points)
        {
            if (points == null)
            {
                throw new ArgumentNullException(nameof(points));
            }
            // Points are appended one at a time, so an exception partway through leaves the points
            // before it already written.
            foreach (DataPoint point in points)
            {
                AppendPoint(point);
            }
        }

        protected internal override DataPointCodec Codec
        {
            get
            {
                if (m_CompressionCodec != null)
                {
                    return m_CompressionCodec;
                }
                return m_CompatibilityCodec;
            }
        }
	}

    /// <summary>
    /// A simple writer for Signal BLOBs. You can use this writer to transform 
    ///         signals into Signals in bulk mode.<p/>
    /// This class iterates through an entire existing Signal 
    /// and then writes the Signal data points to a new BLOB
    /// in data blocks of 10000 data points.
    /// </summary>
    public class SignalWriterForDataAccess: SignalWriterBase
    {
        /// <summary>
        /// The maximum number of data points in each data block.
        /// </summary>
        internal const int NumberOfPointsInDataBlock = 10000;

        private readonly ISignalReader m_SourceSignal;

        private readonly CompressedDoubleDoubleCodec m_CompressionCodec;
        private readonly PlainDoubleDoubleCodec m_TimeAndValueCodec;
        private readonly PlainEquidistantDoubleCodec m_EquidistantValueCodec;

        /// <summary>
		/// Creates a new instance.
		/// </summary>
        /// <param name="signal">An existing Signal.</param>
        /// <param name="injectionId">The new Signal's injection ID.</param>
        /// <param name="encoding">If the parameter is null, the class decides 
        ///         on the encoding. Otherwise, this value is used to encode the 
        ///         Signal BLOB data. To obtain useful results, you
        ///         have to select the encoding that fits the source
        ///         signal if they are equidistant and a fixed time step is used.
        /// </param>
        public SignalWriterForDataAccess(ISignalReader signal, 
            Guid injectionId, DataPointEncoding? encoding)
            : base(new SignalMetadata(signal), injectionId)
        {
            BinaryWriter writer = new BinaryWriter(DataPointStream);
            if (signal == null)
            {
                throw new ArgumentNullException(nameof(signal));
            }
            m_SourceSignal = signal;

            if (encoding == null)
            {
                // When the minimum and maximum steps are equal, the source is equidistant and the
                // values-only plain encoding is chosen. Otherwise time and value are both
                // kept.
                encoding = (signal.StepMin == signal.StepMax) ? DataPointEncoding.SignalValueAsPlainDouble : DataPointEncoding.BothValuesAsPlainDouble;
            }

            // Only the three listed encodings create a codec. For any other value, all three codec
            // fields stay null.
            switch (encoding.GetValueOrDefault())
            {
                case DataPointEncoding.BothValuesAsCompressedDouble:
                    m_CompressionCodec = new CompressedDoubleDoubleCodec(writer);
                    break;
                case DataPointEncoding.SignalValueAsPlainDouble:
                    // The equidistant codec needs the time origin and one fixed step. Here these
                    // are the source's time axis minimum and its minimum step, so only the Y
                    // values are written per point.
                    m_EquidistantValueCodec = new PlainEquidistantDoubleCodec(writer, signal.TimeAxis.Min, signal.StepMin, 1);
                    break;
                case DataPointEncoding.BothValuesAsPlainDouble:
                    m_TimeAndValueCodec = new PlainDoubleDoubleCodec(writer);
                    break;
            }
        }
                 
        /// <summary>
        /// Retrieves the source signal (i.e., the Signal that is written in bulk mode).
        /// </summary>
        public ISignalReader SourceSignal
        {
            get { return m_SourceSignal; }
        }

        /// <summary>
		/// Writes the entire signal that is passed as constructor parameter
        /// to the writer's new BLOB.
		/// </summary>
        /// <exception cref="System.InvalidOperationException">The method has been 
        ///            called after a call to Close().</exception>
        /// <exception cref="SignalException">The source signal has negative time steps.</exception>
        public void WriteEntireSignal()
		{
		    foreach (DataPoint point in m_SourceSignal)
			{
                // Blocks hold at most 10000 points and start at points 0, 10000, 20000 and so on.
                if (DataPointCount % NumberOfPointsInDataBlock == 0)
                {
                    StartNewDataBlock();
                }
                WritePoint(point);
            }
		    Flush();
		}

        protected internal override DataPointCodec Codec
        {
            get 
            {
                // The order of the checks matches WritePoint, so the codec reported to the base
                // class is the one that actually encodes the points.
                if (m_CompressionCodec != null)
	            {
		            return m_CompressionCodec;
	            }
                if (m_TimeAndValueCodec != null)
                {
                    return m_TimeAndValueCodec;
                }
                return m_EquidistantValueCodec;
            }
        }

        protected void WritePoint(DataPoint point)
        {
            CheckPointAndPrepareToWrite(point);
            if (m_CompressionCodec != null)
            {
                m_CompressionCodec.Write(point);
            }
            else if (m_TimeAndValueCodec != null)
            {
                m_TimeAndValueCodec.WritePoint(point.X, point.Y); 
            }
            else
            {
                // Only Y is stored. X comes from the codec's start time and step.
                m_EquidistantValueCodec.WritePoint(point.Y);
            }
            PerformPostAppendPointProcessing(point);
        }
    }

    /// <summary>
    /// A simple writer for Signal BLOBs. This class can be used to create new Signal BLOBs that
    /// use long-long points (see <see cref="Int64Int64SecondDifferencesCodec"/>). 
    /// </summary>
    /// <remarks>
    /// <para>You can use this class to write points that are stored in a very efficient 
    /// way by writing value differences. 
    /// To read the points, use <see cref="NativeSignalReader"/>.</para>
    /// <para>To use this writer, you have to prepare values as long integers (x and y).</para>
    /// </remarks>
    public class SignalWriterInt64Int64Points: SignalWriterBase
    {
        private readonly Int64Int64SecondDifferencesCodec m_Codec;

        /// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="metadata">Provides metadata required to instantiate Signal objects in future.</param>
        /// <param name="injectionId">Identifies the Signal BLOB.</param>
        /// <param name="timeDivisor">The divisor that is used for the time axis.</param>
        /// <param name="signalDivisor">The divisor that is used for the signal axis.</param>
		public SignalWriterInt64Int64Points(SignalCreationMetadata metadata, Guid injectionId, 
            double timeDivisor, double signalDivisor)
            : base(metadata, injectionId)
        {
            BinaryWriter writer = new BinaryWriter(DataPointStream);
            m_Codec = new Int64Int64SecondDifferencesCodec(writer, timeDivisor, signalDivisor);
        }

        /// <summary>
        /// Gets or sets the divisor that is used for the time axis.
        /// </summary>
        public double TimeDivisor
        {
            get { return m_Codec.XDivisor; }
            // Changing the divisor affects how later points are converted. Points already written
            // keep the divisor that was in force when they were written.
            set { m_Codec.XDivisor = value; }
        }

        /// <summary>
        /// Gets or sets the divisor that is used for the signal axis.
        /// </summary>
        public double SignalDivisor
        {
            get { return m_Codec.YDivisor; }
            set { m_Codec.YDivisor = value; }
        }

        /// <summary>
        /// Adds a single point to the Signal BLOB that is created by this instance.
        /// </summary>
        /// <param name="time">time value as Int64; convention: 
        /// the time as double equals time / <see cref="TimeDivisor"/>.
        /// </param>
        /// <param name="signalValue">Signal value as Int64; convention: 
        /// the signal as double equals signalValue / <see cref="SignalDivisor"/>.
        ///	</param>
        /// <exception cref="System.InvalidOperationException">The method has been 
        ///            called after a call to Close().</exception>
        /// <exception cref="SignalException">The new point cannot be appended due to a problem with the time
        ///        of the new and the previous data point.</exception>
        public void AppendPoint(long time, long signalValue)
        {
            // The raw integers are converted to doubles, time / TimeDivisor and value /
            // SignalDivisor, only for validation and axis tracking. The stored values stay the raw
            // integers. For example, time 1500 with divisor 1000 is checked as 1.5.
            DataPoint point = m_Codec.TransformRawPoint(time, signalValue);
            
            CheckPointAndPrepareToWrite(point);

            // Written only after the check passes, so a rejected point leaves the stream
            // unchanged.
            m_Codec.WritePoint(time, signalValue);

            PerformPostAppendPointProcessing(point);
        }

        protected internal override DataPointCodec Codec
        {
            get { return m_Codec; }
        }
    }

    /// <summary>
    /// A simple writer for Signal BLOBs. This class can be used to create new Signal BLOBs that
    /// use value differences encoding (see <see cref="Int64DifferenceCodec"/>). 
    /// </summary>
    /// <remarks>
    /// <para>You can use this class to write values that are stored in a very efficient 
    /// way by writing value differences. Unlike <see cref="Int64Int64SecondDifferencesCodec"/>, there is no time information 
    /// and, therefore, all values are required to be equidistant.
    /// To read the points, use <see cref="NativeSignalReader"/>.</para>
    /// <para>To use this writer, you have to prepare values as long integers ( <see cref="AppendPoint"/>);
    /// in addition, the start time and the conversion factors and divisors from raw value to double value
    /// are required for the signal (see below).</para>
    /// </remarks>
    public class SignalWriterInt64Values: SignalWriterBase
    {
        private Int64DifferenceCodec m_Codec;

        /// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="metadata">information required to create future Signal objects.</param>
        /// <param name="injectionId">Identifies the Signal BLOB.</param>
        /// <param name="startTime">The start time of a signal (in minutes).</param>
        /// <param name="stepFactor">The factor for transforming step raw values to double values.</param>
        /// <param name="stepDivisor">The divisor for transforming step raw values to double values; must be non-zero.</param>
        /// <param name="signalFactor">The factor for transforming signal raw values to double values.</param>
        /// <param name="signalDivisor">The divisor for transforming signal raw values to double values; must be non-zero.</param>
        public SignalWriterInt64Values(
            SignalCreationMetadata metadata, Guid injectionId, double startTime,
            long stepFactor, long stepDivisor, long signalFactor, long signalDivisor)
            : base(metadata, injectionId)
        {
            BinaryWriter writer = new BinaryWriter(DataPointStream);
            // The divisors are passed on unchecked, and the documentation requires them to be
            // non-zero.
            m_Codec = new Int64DifferenceCodec(writer, startTime, stepFactor, stepDivisor, signalFactor, signalDivisor);
        }


        /// <summary>
        /// Creates a new instance with the codec's default conversion parameters.
        /// </summary>
        /// <param name="metadata">Metadata for the signals.</param>
        /// <param name="injectionId">Identifies the Signal BLOB.</param>
        public SignalWriterInt64Values(SignalCreationMetadata metadata, Guid injectionId)
            : base(metadata, injectionId)
        {
            BinaryWriter writer = new BinaryWriter(DataPointStream);
            m_Codec = new Int64DifferenceCodec(writer);
        }

        /// <summary>
        /// Gets or sets the start time of the next data block (in minutes) used to interpret
        /// the values (but not to write them). 
        /// </summary>
        /// <exception cref="SignalException">The start time of the 
        ///         data block is too small (i.e., less than the maximum of the time axis).</exception>
        public double BlockStartTime
        {
            get { return m_Codec.StartXValue; }
            set 
            {
                // A new block start may not lie before any point already written, because the time
                // axis must keep increasing. Before the first point, any value is accepted.
                if (AddedFirstPoint && value < Metadata.TimeAxis.Max)
                {
                    string message = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.ErrorBlockStartTimeTooSmallFormat, 
                                                    value, Metadata.TimeAxis.Max);
                    throw new SignalException(message); 
                }

                // Only the codec's interpretation changes. The following AppendPoint computes its
                // time from this start.
                m_Codec.StartXValue = value; 
            }
        }

        /// <summary>
        /// Gets or sets the factor for transforming step raw values to double values.
        /// </summary>
        /// <value>The factor for transforming step raw values to double values.</value>
        public long StepFactor
        {
            get { return m_Codec.StepFactor; }
            set { m_Codec.StepFactor = value; }
        }

        /// <summary>
        /// Gets or sets the divisor for transforming step raw values to double values.
        /// </summary>
        public long StepDivisor
        {
            get { return m_Codec.StepDivisor; }
            set { m_Codec.StepDivisor = value; }
        }

        /// <summary>
        /// Gets or sets the factor for transforming signal raw values to double values.
        /// </summary>
        /// <value>The factor for transforming signal raw values to double values.</value>
        public long SignalFactor
        {
            get { return m_Codec.SignalFactor; }
            set { m_Codec.SignalFactor = value; }
        }

        /// <summary>
        /// Gets or sets the divisor for transforming signal raw values to double values.
        /// </summary>
        /// <value>The divisor for transforming signal raw values to double values.</value>
        public long SignalDivisor
        {
            get { return m_Codec.SignalDivisor; }
            set { m_Codec.SignalDivisor = value; }
        }

        /// <summary>
        /// Adds a single point to the Signal BLOB that is created by this instance.
        /// </summary>
        /// <param name="signalValue">Signal value as Int64; convention: 
        /// the signal as double equals signalValue * <see cref="SignalFactor"/> / <see cref="SignalDivisor"/>. 
        /// The values must be equidistant over the chromatogram time.
        ///	</param>
        /// <exception cref="System.InvalidOperationException">The method has been 
        ///            called after a call to Close().</exception>
        /// <exception cref="SignalException">The new point cannot be appended or the time step is not positive.</exception>
        public void AppendPoint(long signalValue)
        {
            // The time is derived from the point's index within the current block. For example,
            // with the block start at 2.0 and a step of 0.01, the third point (index 2) gets time
            // 2.02 in the codec's transformation.
            double timeValue = m_Codec.TransformedXValue(m_Codec.NumberOfPointsInBlock);
            // The value is signalValue * SignalFactor / SignalDivisor. For example, 250 with
            // factor 1 and divisor 100 gives 2.5.
            double signalAsDouble = m_Codec.TransformedSignalValue(signalValue);
            DataPoint point = new DataPoint(timeValue, signalAsDouble);
            
            // The time must be computed before WritePoint, because writing increases
            // NumberOfPointsInBlock and would shift the index by one.
            CheckPointAndPrepareToWrite(point);

            m_Codec.WritePoint(signalValue);

            PerformPostAppendPointProcessing(point);
        }

        /// <summary>
        /// Adds multiple points (each containing int64 value) to the Signal BLOB that is created by this instance.
        /// </summary>
        /// <param name="signalValues">Points
        /// with Int64 values as signal values whose convention is: 
        /// the signal as double equals signalValue * <see cref="SignalFactor"/> / <see cref="SignalDivisor"/>. 
        /// The values must be equidistant over the chromatogram time.
        ///	</param>
        /// <exception cref="System.InvalidOperationException">The method has been 
        ///            called after a call to Close().</exception>
        /// <exception cref="System.ArgumentNullException">The parameter is null.</exception>
        /// <exception cref="SignalException">The new point cannot be appended or the time step is not positive.</exception>
        public void AppendPoints(IEnumerable<long> signalValues)
        {
            if (signalValues == null)
            {
                throw new ArgumentNullException(nameof(signalValues));
            }
            // Each value takes the next time slot, so the sequence must have no gaps.
            foreach (long signalVal in signalValues)
            {
                AppendPoint(signalVal);
            }
        }

        protected internal override DataPointCodec Codec
        {
            get { return m_Codec; }
        }
    }

}
