using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.RawData.Properties;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>Header of a block of spectrum data points stored in a Chromeleon raw data file.</summary>
    /// <remarks>
    /// <para>Use the constructor
    /// <see cref="SpectrumPointsHeader(BinaryWriter,DataPointEncoding,double)"/>
    /// for writing purposes.</para>
    /// </remarks>
    internal class SpectrumPointsHeader : TaggedBlockCodec
    {
        /// <summary>The block tag of the spectrum points header block (reads/writes "SpecHdr").</summary>
        internal const Int64 SpectrumHeaderTag            = 0x72644863657053; // "SpecHdr"

        /// <summary>The first supported main version number.</summary>
        internal const int   FirstMainVersion                  = 1;
        /// <summary>The current main version number for newly written headers.</summary>
        internal const int   CurrentMainVersion                = 1;
        /// <summary>The first supported minor version number.</summary>
        internal const int   FirstMinorVersion                 = 0;
        /// <summary>The current minor version number for newly written headers.</summary>
        internal const int   CurrentMinorVersion               = 0;

        #region Private Data Members

        /// <summary>
        /// All version fields are filled only by ReadFromStream or InitBeforeWrite.
        /// </summary>
        private int              m_MainVersion;
        private int              m_MinorVersion;
        private DataPointEncoding m_PointEncoding;
        /// <summary>
        /// Nullable so WriteToStream can reject a header whose retention time was never set.
        /// </summary>
        private double?          m_RetentionTimeInMin;
        private DateTime         m_CreationDate;

        #endregion Private Data Members

        #region Construction

        /// <summary>Initializes a new instance of the <see cref="SpectrumPointsHeader"/>
        /// class.</summary>
        /// <param name="reader">The stream binary reader from which header data
        /// will be decoded.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This constructor is used by a unit test.")]
        public SpectrumPointsHeader(BinaryReader reader)
            : base(reader)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="SpectrumPointsHeader"/>
        /// class. This class primarily for writing purposes</summary>
        /// <param name="writer">The stream binary writer to which header data
        /// will be written to.</param>
        /// <param name="pointEncoding">The used encoding.</param>
        /// <param name="retentionTimeInMin">The retention time.</param>
        public SpectrumPointsHeader(BinaryWriter writer, DataPointEncoding pointEncoding, double retentionTimeInMin)
            : base(writer)
        {
            m_PointEncoding = pointEncoding;
            m_RetentionTimeInMin = retentionTimeInMin;
        }

        /// <summary>Initializes a new instance of the <see cref="SpectrumPointsHeader"/>
        /// class. This constructor primarily is for reading purposes.</summary>
        /// <param name="decode">Differentiates from the other constructors.</param>
        /// <param name="stream">The stream from which the header will be read.</param>
        public SpectrumPointsHeader(bool decode, Stream stream)
            : base(decode, stream)
        {
        }
        #endregion Construction

        #region Accessor Properties

        /// <summary>Gets the main version number of the block.</summary>
        /// <value>The main version.</value>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This property is used by a unit test.")]
        public int MainVersion
        {
            get { return m_MainVersion; }
        }

        /// <summary>Gets the minor version number of the block.</summary>
        /// <value>The minor version.</value>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This property is used by a unit test.")]
        public int MinorVersion
        {
            get { return m_MinorVersion; }
        }

        /// <summary>Gets or sets the point encoding.</summary>
        /// <value>The point encoding.</value>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "set is used by a unit test.")]
        public DataPointEncoding PointEncoding
        {
            get { return m_PointEncoding; }
            set { m_PointEncoding = value; }
        }

        /// <summary>Gets or sets the retention time of the spectrum.</summary>
        /// <value>The retention time of the spectrum.</value>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "set is used by a unit test.")]
        public double? RetentionTimeInMin
        {
            get { return m_RetentionTimeInMin; }
            set { m_RetentionTimeInMin = value; }
        }

        /// <summary>Gets the creation date of the spectrum.</summary>
        /// <value>The creation date of the spectrum.</value>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "This property is used by a unit test.")]
        public DateTime CreationDate
        {
            get
            {
                return m_CreationDate;
            }
        }
        #endregion Accessor Properties

        /// <summary>
        /// Reads the header block
        /// </summary>
        /// <exception cref="InvalidDataException">Thrown if the version number of the
        /// block header is out of the supported version range.</exception>
        /// <remarks><para>The file position after a read operation is undefined (so it could
        /// even change, but presumable will be different than before the method was called.)
        /// Don't rely on the position!</para></remarks>
        public void ReadFromStream()
        {
            Int64 creationDate;
            try
            {
                // Read the block tag and verify.
                ReadBlockHeader(); // Reads tagId and length
                CheckBlockTagIs(SpectrumHeaderTag);
                // Read version numbers
                m_MainVersion = Convert.ToInt32(Read7BitEncodedInt64().Value);
                m_MinorVersion = Convert.ToInt32(Read7BitEncodedInt64().Value);
            }
            catch (Exception ex)
            {
                throw new InvalidDataException(Resources.ErrorInvalidSpectrumHeader, ex);
            }

            // Only the main version is checked; SeekToNextBlock skips any extra fields from newer
            // minor versions.
            if (m_MainVersion < FirstMainVersion ||m_MainVersion > CurrentMainVersion)
            {
                // unsupported (future?) version...
                string message = string.Format(
                    CultureInfo.CurrentCulture, Resources.ErrorInvalidSpectrumHeaderVersion, m_MainVersion, m_MinorVersion);

                throw new InvalidDataException(message);
            }

            try
            {
                m_PointEncoding = (DataPointEncoding) Read7BitEncodedInt64().Value;
                m_RetentionTimeInMin = Reader.ReadDouble();
                creationDate = Reader.ReadInt64();
                // The value is written as UTC file time but read back with FromFileTime, which
                // treats it as UTC and converts it to local time.
                m_CreationDate = DateTime.FromFileTime(creationDate);
            }
            catch (Exception ex)
            {
                throw new InvalidDataException(Resources.ErrorInvalidSpectrumHeader, ex);
            }

            // Very important: Go to the end of the data block.
            SeekToNextBlock();
        }

        /// <summary>Writes all contents.</summary>
        /// <exception cref="InvalidOperationException">Thrown if a required field was not
        /// initialized properly or does not contain valid data. All relevant fields are
        /// checked for validity.</exception>
        public void WriteToStream()
        {
            if (m_PointEncoding == DataPointEncoding.Unknown)
            {
                throw new InvalidOperationException(Resources.ErrorDataPointEncodingUnknown);
            }

            if (!m_RetentionTimeInMin.HasValue)
            {
                // Only the writing constructor sets the retention time; a header built for reading
                // has none and cannot be written.
                throw new InvalidOperationException(Resources.ErrorRetentionTimeNotSet);
            }

            // Prepare
            InitBeforeWrite();

            WriteBlockHeader(SpectrumHeaderTag);

            Write7BitEncodedInt64(m_MainVersion);
            Write7BitEncodedInt64(m_MinorVersion);
            // The field order must match ReadFromStream: encoding, retention time, then creation
            // date.
            Write7BitEncodedInt64((int) m_PointEncoding);

            Writer.Write(m_RetentionTimeInMin.Value);
            Writer.Write(m_CreationDate.ToFileTimeUtc());

            FinishDataBlock();
        }

        /// <summary>Initialize private data member as needed before write operation.</summary>
        protected void InitBeforeWrite()
        {
            m_MainVersion = CurrentMainVersion;
            m_MinorVersion = CurrentMinorVersion;
            // The local time is saved and converted to UTC by ToFileTimeUtc when written.
            m_CreationDate = DateTime.Now;
        }
    }
}
