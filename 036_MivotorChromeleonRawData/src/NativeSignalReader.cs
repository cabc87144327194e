using System;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData.Properties;
using log4net;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>
    /// Native signal reader encapsulates an explicit list of data points. Optionally
    /// the stream can be defined from which the data point list should be read. For
    /// performance reasons this reader is only able to read the data once. The 
    /// Storage layer provides a signal reader that can be
    /// initialized with a data point list. In this case full data point encoding is used.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "The name SignalReader was discussed in several meetings. Not all signal readers will contain a list of data points. Some might only be a filter on other signal readers.")]
    public class NativeSignalReader : SignalReaderBaseWithPoints
    {
        /// <summary>Value for the useRetentionTimes parameter that enables retention times.</summary>
        public const bool UseRetentionTimes = true;

        /// <summary>Value indicating that hold data is not extracted.</summary>
        public const bool ExtractHoldData = false;

        private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(NativeSignalReader)));

        /// <summary>
        /// Formats supported by this <see cref="NativeSignalReader"/>.
        /// </summary>
        public static SignalFormats SupportedFormats
        {
            get
            {
                System.Collections.Generic.IList<int> encodings = DataPointCodecFactory.SupportedEncodings;
                // The advertised encodings are exactly those the codec factory can decode.
                return new SignalFormats(encodings, 1, 1);
            }
        }

        /// <summary>
        /// Creates a native signal reader for the data points. The native signal reader is not
        /// able to calculate retention times. Use the <code>SignalProvider</code> of the Storage API to get a
        /// retention time provider.
        /// </summary>
        /// <param name="dataPoints">The data point list.</param>
        /// <param name="metadata">The signal's meta data.</param>
        /// <returns>New signal reader.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "The data point list should not be copied to enhance performance. It might be huge.")]
        public static ISignalReader Create(DataPointList dataPoints, SignalMetadata metadata)
        {
            NativeSignalReader reader = new NativeSignalReader(dataPoints, metadata);
            return reader;
        }

        /// <summary>
        /// Create a native signal reader for the data points using the metadata.
        /// </summary>
        /// <param name="dataPoints">The data point list.</param>
        /// <param name="creationMetadata">Additional information about the creation.</param>
        /// <returns>Signal reader instance.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "The data point list should not be copied to enhance performance. It might be huge.")]
        public static ISignalReader Create(DataPointList dataPoints, SignalCreationMetadata creationMetadata)
        {
            NativeSignalReader reader = new NativeSignalReader(dataPoints, creationMetadata);
            return reader;
        }

        /// <summary>
        /// Creates a native signal reader for the source signal reader.
        /// </summary>
        /// <param name="sourceSignal">The original signal.</param>
        /// <returns>Signal reader referencing all points in the list.</returns>
        public static ISignalReader Create(ISignalReader sourceSignal)
        {
            NativeSignalReader reader = new NativeSignalReader(sourceSignal);
            return reader;
        }

        /// <summary>
        /// Creates a native signal reader for the source signal reader.
        /// </summary>
        /// <param name="sourceSignal">The original signal.</param>
        /// <param name="channelName">The channel name of the new signal.</param>
        /// <returns>Signal reader referencing all points in the list.</returns>
        public static ISignalReader Create(ISignalReader sourceSignal, string channelName)
        {
            // The channel name is set after construction, so it replaces the name taken over from
            // the source signal.
            return new NativeSignalReader(sourceSignal) { WritableMetadata = { ChannelName = channelName } };
        }

        /// <summary>
        /// Create a native signal reader for the data points encoded and defined by the specified stream.
        /// The stream contains the data point list. This can be a disk based file or a memory buffer from
        /// a database blob. It does not contain the signal metadata.
        /// </summary>
        /// <param name="dataPointStream">The stream containing the data points only.</param>
        /// <param name="metadata">Meta data to create. The method might read the time unit from the stream.</param>
        /// <param name="useRetentionTimes">Wraps the original signal reader with a filter that filters out all
        /// points within eluent holds.</param>
        /// <returns>Signal reader based on the stream.</returns>
        public static ISignalReader Create(Stream dataPointStream, SignalMetadata metadata, bool useRetentionTimes)
        {
            // True makes DecodeDataPoints skip DetachStream, so the codec is disposed while still
            // attached to the caller's stream.
            const bool closeStream = true;

            if (dataPointStream == null)
            {
                throw new ArgumentNullException("dataPointStream");
            }
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }
            // Stream.Length needs a seekable stream. It is read before decoding, while the
            // position is still at the header, and is recorded as the encoded size even when it is
            // zero.
            long encodedPointsSize = dataPointStream.Length;

            SignalHeader header = null;
            DataPointList dataPoints;
            // A zero-length stream has no header, so decoding is skipped and an empty list is
            // used.
            if (encodedPointsSize > 0)
            {
                dataPoints = NativeSignalReader.DecodeDataPoints(dataPointStream, metadata, closeStream, out header);
            }
            else
            {
                dataPoints = new DataPointList();
                // An empty stream gets an inverted time range, with Min at the largest double and
                // Max at the most negative one. The first real value compared against either bound
                // will replace it. double.MinValue is the most negative double, not the smallest
                // positive one.
                metadata.TimeAxis.Min = double.MaxValue; // default values
                metadata.TimeAxis.Max = double.MinValue;
            }

            ISignalReader result;
            // The reader shares the metadata instance that decoding may just have updated with the
            // creation version.
            NativeSignalReader nativeResult = new NativeSignalReader(dataPoints, metadata);
            nativeResult.EncodedPointsSize = encodedPointsSize;
            // The header is null only for an empty stream, so Encoding stays null in that case.
            if (header != null)
            {
                nativeResult.Encoding = header.DataPointEncoding;
            }
            // The retention time wrapper is used only when hold periods are present. Without them
            // the native reader is returned as is, and its times are not shifted.
            if (useRetentionTimes && metadata.HoldPeriods != null && metadata.HoldPeriods.Count > 0)
            {
                result = new RetentionTimeSignalReader(nativeResult);
            }
            else
            {
                result = nativeResult;
            }
            return result;
        }

        /// <summary>Creates an instance of the native signal reader.</summary>
        /// <param name="dataPoints">The data point list.</param>
        /// <param name="metadata">The signal's meta data.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "The data point list should not be copied to enhance performance. It might be huge.")]
        public NativeSignalReader(DataPointList dataPoints, SignalMetadata metadata)
            : base(dataPoints, metadata)
        {
            // Nothing to do
        }

        /// <summary>Creates an instance of the native signal reader.</summary>
        /// <param name="dataPoints">The data point list.</param>
        /// <param name="creationMetadata">Additional information about the creation.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "The data point list should not be copied to enhance performance. It might be huge.")]
        public NativeSignalReader(DataPointList dataPoints, SignalCreationMetadata creationMetadata)
            : base(dataPoints, creationMetadata)
        {
            // Nothing to do
        }

        /// <summary>
        /// Create a native signal reader from any other kind of signal reader.
        /// </summary>
        /// <param name="sourceSignal">The original data signal reader.</param>
        public NativeSignalReader(ISignalReader sourceSignal)
            : this(new DataPointList(sourceSignal), new SignalMetadata(sourceSignal))
        {
        }

        /// <summary>Length of the data point byte representation in the stream</summary>
        public long? EncodedPointsSize { get; private set; }

        /// <summary>Encoding of the DataPointList, if available.</summary>
        public DataPointEncoding? Encoding { get; private set; }

        /// <summary>
        /// Extract points including the header from a stream
        /// </summary>
        /// <param name="dataPointStream">Stream containing the points</param>
        /// <param name="metadata">Meta data for point decoding</param>
        /// <param name="closeStream">True if the stream should be closed after reading (if possible).</param>
        /// <param name="header">Signal header (if stream content is size 0 this is null)</param>
        /// <returns>Data points.</returns>
        internal static DataPointList DecodeDataPoints(Stream dataPointStream, SignalMetadata metadata, bool closeStream, out SignalHeader header)
        {
            // These checks repeat the ones in Create because this internal method can also be
            // called directly.
            if (dataPointStream == null)
            {
                throw new ArgumentNullException("dataPointStream");
            }
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            DataPointList result;
            try
            {
                header = new SignalHeader(true, dataPointStream);
                header.ReadFromStream();
                // Streams in the Chromeleon6 encoding leave the creation version on the metadata
                // unchanged.
                if (header.DataPointEncoding != DataPointEncoding.Chromeleon6)
                {
                    // Only headers with minor version 1 or later carry a build number. Older
                    // headers give a three-part creation version.
                    if(header.MinorVersion >= 1)
                    {
                        metadata.SetCreationVersion(header.CreationProductMajorVersion, header.CreationProductMinorVersion, header.CreationProductSRNumber, header.CreationProductBuildNumber);
                    }
                    else
                    {
                        metadata.SetCreationVersion(header.CreationProductMajorVersion, header.CreationProductMinorVersion, header.CreationProductSRNumber);
                    }
                }
                // The decoder takes over the header's reader so that it starts right after the
                // header bytes, not at the start of the stream.
                BinaryReader reader = header.DetachReader();
                using (DataPointCodec codec = DataPointCodecFactory.CreateDecoder(header.DataPointEncoding, reader))
                {
                    try
                    {
                        // The metadata's point count sets how many points the codec reads and
                        // transforms.
                        result = codec.ReadAndTransformAllPoints(metadata.DataPointCount);
                    }
                    finally
                    {
                        if (!closeStream)
                        {
                            // Without detach point length is wrong.
                            codec.DetachStream(); // The reader tries to move back to the saved position.
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including a bad header or a short stream, is logged once here and
                // rethrown as RawDataException with the original as inner exception. A null
                // channel name becomes an empty string so the message can still be formatted.
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.ErrorDecodeSignalFailedFormat,
                    metadata.ChannelName ?? string.Empty);
                sm_Log.Error(message, e);
                throw new RawDataException(message, e);
            }
            return result;
        }
    }
}
