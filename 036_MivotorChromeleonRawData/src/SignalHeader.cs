// Written for the build: the header block at the start of every encoded signal stream (signal
// writers write it, NativeSignalReader and SignalStreamConverter read it): format version, point
// encoding, compression, channel name, injection and the product version that created the signal.
using System;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.RawData.Properties;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>
    /// The version and creation-product properties are set only by WriteToStream and
    /// ReadFromStream; callers set encoding, compression, channel name and injection before
    /// writing.
    /// </summary>
    public class SignalHeader : TaggedBlockCodec
    {
        internal const long SignalHeaderBlockTag = 0x7264616548676953; // "SigHeadr"
        /// <summary>
        /// ReadFromStream accepts main versions 1 through this value, so a header with a later main
        /// version is rejected rather than read in part.
        /// </summary>
        internal const int CurrentMainVersion = 1;
        /// <summary>
        /// Headers with a minor version below this one carry no build number field; e.g. minor
        /// version 0 ends after the SR number and leaves CreationProductBuildNumber at 0.
        /// </summary>
        internal const int MinorVersionWithBuildNumber = 1;
        internal const int CurrentMinorVersion = 1;

        /// <summary>
        /// Constructor for writing; the version and creation-product properties stay 0 until
        /// WriteToStream fills them.
        /// </summary>
        public SignalHeader(BinaryWriter writer, DataPointEncoding encoding, string channelName, Guid injectionId)
            : base(writer)
        {
            DataPointEncoding = encoding;
            ChannelName = channelName;
            InjectionId = injectionId;
        }

        /// <summary>
        /// Constructor for reading, which ReadFrom calls with decode true; every property keeps its
        /// default until ReadFromStream runs.
        /// </summary>
        public SignalHeader(bool decode, Stream stream)
            : base(decode, stream)
        {
        }

        public int MainVersion { get; private set; }

        public int MinorVersion { get; private set; }

        public DataPointEncoding DataPointEncoding { get; set; }

        public int CompressionAlgorithm { get; set; }

        public string ChannelName { get; set; }

        public Guid InjectionId { get; set; }

        public int CreationProductMajorVersion { get; private set; }

        public int CreationProductMinorVersion { get; private set; }

        public int CreationProductSRNumber { get; private set; }

        public int CreationProductBuildNumber { get; private set; }

        /// <summary>The format of the signal as the raw file service negotiates it: header version, encoding and compression.</summary>
        public SignalFormat SignalFormat
        {
            // Until WriteToStream or ReadFromStream has run, MainVersion is still 0 in this
            // result.
            get { return new SignalFormat(MainVersion, (int)DataPointEncoding, CompressionAlgorithm); }
        }

        public void WriteToStream()
        {
            // An Unknown encoding is refused before anything is written, so no partial block
            // reaches the writer.
            if (DataPointEncoding == DataPointEncoding.Unknown)
            {
                throw new InvalidOperationException(Resources.ErrorDataPointEncodingUnknown);
            }
            Version product = Brimerel.Chromeleon.ProductInfo.Version;
            MainVersion = CurrentMainVersion;
            MinorVersion = CurrentMinorVersion;
            CreationProductMajorVersion = product.Major;
            CreationProductMinorVersion = product.Minor;
            // System.Version reports -1 for an unset build or revision; e.g. product version 7.2
            // has Build and Revision -1, which Math.Max turns into 0 for both numbers.
            CreationProductSRNumber = Math.Max(product.Build, 0);
            CreationProductBuildNumber = Math.Max(product.Revision, 0);

            // The fields must go out in exactly the order ReadFromStream reads them back, because
            // they are read by position within the block.
            WriteBlockHeader(SignalHeaderBlockTag);
            Write7BitEncodedInt64(MainVersion);
            Write7BitEncodedInt64(MinorVersion);
            Write7BitEncodedInt64((int)DataPointEncoding);
            Write7BitEncodedInt64(CompressionAlgorithm);
            WriteNullableString(ChannelName);
            Writer.Write(InjectionId.ToByteArray());
            Write7BitEncodedInt64(CreationProductMajorVersion);
            Write7BitEncodedInt64(CreationProductMinorVersion);
            Write7BitEncodedInt64(CreationProductSRNumber);
            Write7BitEncodedInt64(CreationProductBuildNumber);
            FinishDataBlock();
        }

        /// <summary>Reads the header at the current position of a signal stream.</summary>
        public static SignalHeader ReadFrom(Stream stream)
        {
            var header = new SignalHeader(true, stream);
            header.ReadFromStream();
            return header;
        }

        public void ReadFromStream()
        {
            // The two version numbers are read and checked before anything else, so a newer main
            // version fails with its own version in the message instead of a parse error on a
            // later field.
            try
            {
                ReadBlockHeader();
                CheckBlockTagIs(SignalHeaderBlockTag);
                MainVersion = Convert.ToInt32(Read7BitEncodedInt64().Value);
                MinorVersion = Convert.ToInt32(Read7BitEncodedInt64().Value);
            }
            catch (Exception ex)
            {
                // Any exception from the block header, the tag check or these reads, including
                // Convert.ToInt32 overflowing on a value beyond the int range, surfaces as
                // InvalidDataException with the original exception inside.
                throw new InvalidDataException(Resources.ErrorInvalidSignalHeader, ex);
            }
            if (MainVersion < 1 || MainVersion > CurrentMainVersion)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorInvalidSignalHeaderVersion, MainVersion, MinorVersion);
                throw new InvalidDataException(message);
            }
            try
            {
                DataPointEncoding = (DataPointEncoding)Read7BitEncodedInt64().Value;
                CompressionAlgorithm = Convert.ToInt32(Read7BitEncodedInt64().Value);
                ChannelName = ReadNullableString();
                // Reads the 16 raw bytes that InjectionId.ToByteArray produced in WriteToStream.
                InjectionId = new Guid(Reader.ReadBytes(16));
                CreationProductMajorVersion = Convert.ToInt32(Read7BitEncodedInt64().Value);
                CreationProductMinorVersion = Convert.ToInt32(Read7BitEncodedInt64().Value);
                CreationProductSRNumber = Convert.ToInt32(Read7BitEncodedInt64().Value);
                if (MinorVersion >= MinorVersionWithBuildNumber)
                {
                    CreationProductBuildNumber = Convert.ToInt32(Read7BitEncodedInt64().Value);
                }
            }
            catch (Exception ex)
            {
                throw new InvalidDataException(Resources.ErrorInvalidSignalHeader, ex);
            }
            // Compression is checked only after every field has been read; e.g. -1, or any value
            // above DataPointCodecFactory.MaxCompressionAlgorithm, rejects the whole header.
            if (CompressionAlgorithm < 0 || CompressionAlgorithm > DataPointCodecFactory.MaxCompressionAlgorithm)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorUnknownPointCompressionAlgorithmFormat, CompressionAlgorithm);
                throw new InvalidDataException(message);
            }
            // Hands positioning to the base class so the caller can go on with the block that
            // follows the header.
            SeekToNextBlock();
        }
    }
}
