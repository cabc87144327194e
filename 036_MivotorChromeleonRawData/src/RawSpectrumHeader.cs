using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.RawData.Properties;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>Metadata about a spectrum stored in a Chromeleon raw data file.</summary>
    /// <remarks><para>The Chromeleon raw data file format is binary and optimized
    /// for minimal storage space. Metadata blocks and data point blocks are
    /// stored separately; the metadata blocks must be read in order.
    /// </para>
    /// <para>The <see cref="Metadata"/> is stored in memory. It can be interpreted
    /// after the raw data file has been closed.</para>
    /// <para><b>Common Operations</b></para>
    /// <para>Create a new instance, when writing spectrum data.</para>
    /// <para>Use the constructor
    /// <see cref="RawSpectrumHeader(BinaryWriter,DataPointEncoding,int,SpectrumMetadata)"/>
    /// for this purpose.</para>
    /// <para>To read all <see cref="RawSpectrumHeader"/>s from a Chromeleon
    /// raw data file, the metadata stream needs to be read in its entirety. This
    /// is made easier with the <see cref="SpectrumMetadataInitializer"/> class.
    /// It fills a <see cref="SpectrumMetadata"/> instance from each raw data block.</para>
    /// </remarks>
    internal class RawSpectrumHeader : TaggedBlockCodec
    {
        /// <summary>The block tag of the spectrum header block (reads/writes "RawSpHdr").</summary>
        internal const Int64 SpectrumHeaderBlockTag            = 0x7264487053776152; // "RawSpHdr"

        /// <summary>The first supported main version number.</summary>
        internal const int   FirstMainVersion                  = 1;
        /// <summary>The current main version number for newly written headers.</summary>
        internal const int   CurrentMainVersion                = 1;
        /// <summary>The first supported minor version number.</summary>
        internal const int   FirstMinorVersion                 = 0;
        /// <summary>The first minor version number that saves the axes meta data.</summary>
        internal const int   MinorVersionWithStructuredMetadata = 1;
        /// <summary>The minor version number that can write the PointCount.</summary>
        internal const int   MinorVersionWithPointCount        = 2;
        /// <summary>The current minor version number for newly written headers.</summary>
        internal const int   CurrentMinorVersion               = 2;

        #region Private Data Members

        /// <summary>
        /// Set only by ReadFromStream or WriteToStream; WriteToStream always writes version 1.
        /// </summary>
        private int m_MainVersion;
        private int m_MinorVersion;
        private DataPointEncoding m_PointEncoding;
        /// <summary>
        /// Stays null when a header older than MinorVersionWithPointCount is read, because such
        /// blocks carry no count.
        /// </summary>
        private int? m_PointCount; // Null if unknown (older versions)
        private SpectrumMetadata m_Metadata;

        #endregion Private Data Members

        #region Construction

        /// <summary>Initializes a new instance of the <see cref="RawSpectrumHeader"/>
        /// class for writing purposes. ALso used by
        /// <see cref="SpectrumMetadataInitializer.ReadFromStream"/>
        /// </summary>
        /// <param name="writer">The binary writer that provides output methods.</param>
        /// <param name="pointEncoding">The encoding of data points of the associated
        /// raw data block (needed for correct decoding).</param>
        /// <param name="pointCount">The number of data points in the associated
        /// raw data block (needed for correct decoding).</param>
        /// <param name="metadata">Instance to store the metadata.</param>
        public RawSpectrumHeader(
            BinaryWriter writer,
            DataPointEncoding pointEncoding,
            int pointCount,
            SpectrumMetadata metadata)
            : base(writer)
        {
            // The header writes Metadata fields directly, so a missing instance would only fail
            // later during WriteToStream.
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }
            PointEncoding = pointEncoding;
            PointCount = pointCount;
            m_Metadata = metadata;
        }

        /// <summary>Initializes a new instance of the <see cref="RawSpectrumHeader"/>
        /// class for reading purposes.</summary>
        /// <param name="decode">Differentiates from the other constructors.</param>
        /// <param name="stream">The stream from which the header will be read.</param>
        /// <remarks><para>This constructor sets up the instance for reading. To
        /// do so, it creates a new <see cref="SpectrumMetadata"/> instance for
        /// later access by means of the <see cref="Metadata"/> property.</para>
        /// <para>The stream is usually a
        /// <see cref="RawCentroidSpectrumFile.MetadataStream"/>.</para></remarks>
        /// <seealso cref="ReadFrom"/>
        /// <seealso cref="SpectrumMetadataInitializer.ReadFromStream"/>
        public RawSpectrumHeader(bool decode, Stream stream)
            : base(decode, stream)
        {
            // Reading fills this instance field by field, so it must exist before ReadFromStream
            // runs.
            m_Metadata = new SpectrumMetadata();
        }

        #endregion Construction

        #region Accessor Properties

        /// <summary>Gets the main version number of the block.</summary>
        /// <value>The main version.</value>
        public int MainVersion
        {
            get { return m_MainVersion; }
        }

        /// <summary>Gets the minor version number of the block.</summary>
        /// <value>The minor version.</value>
        public int MinorVersion
        {
            get { return m_MinorVersion; }
        }

        /// <summary>Gets or sets the encoding of the associated data point block.</summary>
        /// <value>The encoding of the associated data point block.</value>
        public DataPointEncoding PointEncoding
        {
            get { return m_PointEncoding; }
            set { m_PointEncoding = value; }
        }

        /// <summary>Gets or sets the number of points stored in the associated data point block.</summary>
        /// <value>The number of points stored in the associated data point block.</value>
        /// <remarks><para>The number of points can be set to null.  It is for versions
        /// older than <see cref="MinorVersionWithPointCount"/>.
        /// </para></remarks>
        public int? PointCount
        {
            get { return m_PointCount; }
            set { m_PointCount = value; }
        }

        /// <summary>Gets the metadata instance.</summary>
        /// <value>Metadata instance.</value>
        /// <remarks><para>This returns the metadata instance. It can be used
        /// right after a <see cref="ReadFromStream"/> operation.</para>
        /// <para>If called very early in a file creation or file
        /// reading process, it may contain default values.</para></remarks>
        public SpectrumMetadata Metadata
        {
            get { return m_Metadata; }
        }
        #endregion Accessor Properties

        #region Static RawSpectrumHeader Access Methods

        /// <summary>Reads a header block from the specified stream.</summary>
        /// <param name="stream">The input stream that contains header information.</param>
        /// <returns>A new RawSpectrumHeader instance.</returns>
        /// <exception cref="InvalidDataException">Failed to read the header block.</exception>
        /// <remarks>This methods overwrites the position of the provided stream.</remarks>
        public static RawSpectrumHeader ReadFrom(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Potentially decoding the stream changes the stream position.
            stream.Seek(0, SeekOrigin.Begin);

            // The true argument selects the reading constructor rather than the writer overload.
            RawSpectrumHeader result = new RawSpectrumHeader(true, stream); // decode
            try
            {
                result.ReadFromStream();
            }
            finally
            {
                // Prevent the writer to close the stream - it belongs rightfully to us.
                result.DetachStream();
            }
            return result;
        }

        #endregion Static RawSpectrumHeader Access Methods

        #region Overriden ICmSource/ICmTarget Methods

        /// <summary>Reads the content represented by the source.</summary>
        public virtual void ReadFromStream()
        {
            try
            {
                // Read the block tag and verify.
                ReadBlockHeader(); // Reads tagId and length
                // The tag check comes before the versions so that a block of another kind is
                // rejected before its bytes are taken as version numbers.
                CheckBlockTagIs(SpectrumHeaderBlockTag);
                // Read version numbers
                m_MainVersion   = Convert.ToInt32(Read7BitEncodedInt64().Value);
                // Convert.ToInt32 throws on values beyond Int32, and the catch below turns that
                // into InvalidDataException.
                m_MinorVersion  = Convert.ToInt32(Read7BitEncodedInt64().Value);
            }
            catch (Exception ex)
            {
                throw new InvalidDataException(Resources.ErrorInvalidSpectrumHeader, ex);
            }

            // Only the main version is range checked; a newer minor version is accepted, and
            // SeekToNextBlock skips any trailing fields it adds.
            if (m_MainVersion < FirstMainVersion ||m_MainVersion > CurrentMainVersion)
            {
                // unsupported (future?) version...
                string message = string.Format(
                    CultureInfo.CurrentCulture, Resources.ErrorInvalidSpectrumHeaderVersion, m_MainVersion, MinorVersion);

                throw new InvalidDataException(message);
            }

            if (m_Metadata == null)
            {
                m_Metadata = new SpectrumMetadata();
            }
            try
            {   // Read the rest of header data
                // This field order must match WriteToStream exactly: encoding, retention time,
                // three nullable doubles, then the comment.
                PointEncoding =  (DataPointEncoding) Read7BitEncodedInt64().Value;

                Metadata.RetentionTime       = Reader.ReadDouble();
                Metadata.IntegrationTime     = ReadNullableDouble();
                Metadata.ReferenceScanAxisValue = ReadNullableDouble();
                Metadata.ReferenceBandwidth  = ReadNullableDouble();
                Metadata.Comment             = ReadNullableString();

                // Minor version 0 blocks end after the comment, so axes and additional data stay
                // at their defaults.
                if (MinorVersion >= MinorVersionWithStructuredMetadata)
                {
                    ReadAxesMetadata ();
                    // Axes must be read before structured metadata, mirroring the write order.
                    ReadStructuredMetadata ();
                }
                if (MinorVersion >= MinorVersionWithPointCount)
                {
                    // A null encoded value yields a null count, the same as for older versions.
                    PointCount = (int?) Read7BitEncodedInt64();
                }
            }
            catch (Exception ex)
            {
                throw new InvalidDataException(Resources.ErrorInvalidSpectrumHeader, ex);
            }

            // Very important: Go to the end of the data block.
            SeekToNextBlock();
        }

        /// <summary>Writes the content represented by the target.</summary>
        public virtual void WriteToStream()
        {
            // Unknown (0) is rejected because a reader could not pick a decoder for the point
            // block.
            if (PointEncoding == DataPointEncoding.Unknown)
            {
                throw new InvalidOperationException(Resources.ErrorDataPointEncodingUnknown);
            }

            // Prepare
            m_MainVersion = 1;
            // The minor version is forced to the current one because all fields up to PointCount
            // are always written below.
            m_MinorVersion = CurrentMinorVersion;

            WriteBlockHeader(SpectrumHeaderBlockTag);

            Write7BitEncodedInt64(MainVersion);
            Write7BitEncodedInt64(MinorVersion);
            Write7BitEncodedInt64((int) PointEncoding);

            Writer.Write(Metadata.RetentionTime);
            WriteNullableDouble(Metadata.IntegrationTime);
            WriteNullableDouble(Metadata.ReferenceScanAxisValue);
            WriteNullableDouble(Metadata.ReferenceBandwidth);
            WriteNullableString(Metadata.Comment);
            WriteAxesMetadata();
            WriteStructuredMetadata();
            // PointCount may be null here; the nullable overload is used and the reader accepts a
            // null value.
            Write7BitEncodedInt64(PointCount); // Since MinorVersion=2

            // Finishing the block fills in its length, which readers need for SeekToNextBlock.
            FinishDataBlock();
        }

        /// <summary>Read Axes Metadata from data block.</summary>
        private void ReadAxesMetadata()
        {
            // Read axes units and names
            string scanAxisUnit = ReadNullableString();
            string scanAxisQuantity = ReadNullableString();
            string signalAxisUnit = ReadNullableString();
            string signalAxisQuantity = ReadNullableString();

            // Create axes and assign to data point header
            if (!string.IsNullOrEmpty(scanAxisUnit) || !string.IsNullOrEmpty(scanAxisQuantity))
            {
                // An axis is created only when the unit or quantity is non-empty, so an axis with
                // both empty reads back as null.
                Metadata.ScanAxis = new Axis(scanAxisUnit, scanAxisQuantity);
            }
            if (!string.IsNullOrEmpty(signalAxisUnit) || !string.IsNullOrEmpty(signalAxisQuantity))
            {
                Metadata.SignalAxis = new Axis(signalAxisUnit, signalAxisQuantity);
            }
        }

        /// <summary>Write Axes Metadata to data block.</summary>
        private void WriteAxesMetadata()
        {
            // Serialize axes names and units
            var scanAxisUnit = default(string);
            var scanAxisQuantity = default(string);
            var signalAxisUnit = default(string);
            var signalAxisQuantity = default(string);

            if (Metadata.ScanAxis != null)
            {
                // Don't serialize null or empty strings
                if (!string.IsNullOrEmpty(Metadata.ScanAxis.Unit))
                    scanAxisUnit = Metadata.ScanAxis.Unit;
                if (!string.IsNullOrEmpty(Metadata.ScanAxis.Quantity))
                    scanAxisQuantity = Metadata.ScanAxis.Quantity;
            }

            if (Metadata.SignalAxis != null)
            {
                // Don't serialize null or empty strings
                if (!string.IsNullOrEmpty(Metadata.SignalAxis.Unit))
                    signalAxisUnit = Metadata.SignalAxis.Unit;
                if (!string.IsNullOrEmpty(Metadata.SignalAxis.Quantity))
                    signalAxisQuantity = Metadata.SignalAxis.Quantity;
            }

            // Write to file
            WriteNullableString(scanAxisUnit);
            WriteNullableString(scanAxisQuantity);
            WriteNullableString(signalAxisUnit);
            WriteNullableString(signalAxisQuantity);
        }

        /// <summary>Read Additional Metadata from data block.</summary>
        private void ReadStructuredMetadata()
        {
            // The count comes first so the reader knows how many items follow; zero leaves the
            // dictionary empty.
            int count      = Convert.ToInt32(Read7BitEncodedInt64().Value);

            // Clearing first replaces any items already present rather than merging with them.
            Metadata.AdditionalData.Clear();

            for (int i = 0; i < count; i++)
            {
                // ShortName is written with the plain string writer, so it can never be null,
                // unlike the fields after it.
                var shortName = Reader.ReadString();
                var item = new MetadataItem(shortName);
                item.Name = ReadNullableString ();
                item.StringValue = ReadNullableString ();
                item.NumericValue = ReadNullableDouble ();
                item.Digits = Convert.ToInt32(Read7BitEncodedInt64().Value);
                item.Unit = ReadNullableString ();

                // Dictionary.Add throws on a duplicate short name; the caller's catch turns that
                // into InvalidDataException.
                Metadata.AdditionalData.Add (shortName, item);
            }
        }

        /// <summary>Write Additional Metadata to data block.</summary>
        private void WriteStructuredMetadata()
        {
            var count = Metadata.AdditionalData.Count;
            // The item count is written before the items, and the per-item field order must match
            // ReadStructuredMetadata.
            Write7BitEncodedInt64(count);

            foreach (var item in Metadata.AdditionalData.Values)
            {
                // Bookkeeping
                Writer.Write (item.ShortName);

                // Data
                WriteNullableString (item.Name);
                WriteNullableString (item.StringValue);
                WriteNullableDouble (item.NumericValue);
                Write7BitEncodedInt64 (item.Digits);
                WriteNullableString (item.Unit);
            }
        }
        #endregion Overriden ICmSource/ICmTarget Methods

    }
}
