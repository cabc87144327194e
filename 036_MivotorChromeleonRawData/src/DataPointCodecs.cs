// Written for the build: the point codecs the signal writers, SpectralFieldWriter and
// SpectrumPointList encode with, and the factory NativeSignalReader and SpectrumPointList decode
// with. Each codec writes its points into tagged blocks (TaggedBlockCodec) after a block header
// holding the values its transformation needs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.RawData.Properties;
using Mivotor.Common.CmLzma;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>Creates the decoder for a point encoding.</summary>
    public static class DataPointCodecFactory
    {
        /// <summary>Highest compression algorithm the decoders handle (1: LZMA).</summary>
        public const int MaxCompressionAlgorithm = 1;

        /// <summary>The encodings the decoders of this factory read.</summary>
        public static IList<int> SupportedEncodings
        {
            get
            {
                return new List<int>
                {
                    (int)DataPointEncoding.BothValuesAsPlainDouble,
                    (int)DataPointEncoding.SignalValueAsInt64Difference,
                    (int)DataPointEncoding.BothValuesAsInt64SecondDifference,
                    (int)DataPointEncoding.SignalValueAsPlainDouble,
                    (int)DataPointEncoding.BothValuesAsCompressedDouble,
                };
            }
        }

        /// <summary>
        /// The type version a signal item stored with the encoding starts with: encodings that old data
        /// vaults do not know need the schema version that brought them.
        /// </summary>
        public static Version GetInitialVersion(DataPointEncoding encoding)
        {
            // Only the two encodings that came later map to their own schema versions. Every other
            // value falls to the default version, including values no decoder handles.
            switch (encoding)
            {
                case DataPointEncoding.BothValuesAsCompressedDouble:
                    return Data.Common.SchemaVersions.VersionWithCompressedPointEncoding;
                case DataPointEncoding.Chromeleon6:
                    return Data.Common.SchemaVersions.VersionWithChromeleon6DataPointEncoding;
                default:
                    return Data.Common.SchemaVersions.Version70Final;
            }
        }

        /// <summary>
        /// Maps the stored encoding to the codec that reads it from reader. Any encoding outside
        /// these cases raises InvalidDataException, with the numeric value formatted into the
        /// message, so an unknown encoding fails here.
        /// </summary>
        public static DataPointCodec CreateDecoder(DataPointEncoding encoding, BinaryReader reader)
        {
            switch (encoding)
            {
                case DataPointEncoding.BothValuesAsPlainDouble:
                    return new PlainDoubleDoubleCodec(reader);
                case DataPointEncoding.SignalValueAsInt64Difference:
                    return new Int64DifferenceCodec(reader);
                case DataPointEncoding.BothValuesAsInt64SecondDifference:
                    return new Int64Int64SecondDifferencesCodec(reader);
                case DataPointEncoding.SignalValueAsPlainDouble:
                    return new PlainEquidistantDoubleCodec(reader);
                case DataPointEncoding.BothValuesAsCompressedDouble:
                    return new CompressedDoubleDoubleCodec(reader);
                case DataPointEncoding.Chromeleon6:
                    return new Chromeleon6Codec(reader);
                default:
                    string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorUnknownDataPointEncodingFormat, (int)encoding);
                    throw new InvalidDataException(message);
            }
        }
    }

    /// <summary>Base of the codecs that read points until the end of their block.</summary>
    public abstract class BlockPointCodec : DataPointCodec
    {
        protected BlockPointCodec(BinaryReader reader) : base(reader)
        {
        }

        protected BlockPointCodec(BinaryWriter writer) : base(writer)
        {
        }

        protected BlockPointCodec(bool decode, Stream stream) : base(decode, stream)
        {
        }

        /// <summary>Points written to or read from the open block so far.</summary>
        public int NumberOfPointsInBlock { get; protected set; }

        /// <summary>True when the open block has no more points; a block whose length was never
        /// written (0) runs to the end of the stream.</summary>
        protected bool AtEndOfPoints
        {
            get { return BlockLength > 0 ? ReachedEndOfBlock : ReachedEndOfStream; }
        }

        /// <summary>
        /// The base header comes first, then the count reset, then the subclass parameters.
        /// ReadBlockHeader keeps the same order, so a subclass's WriteBlockParameters and
        /// ReadBlockParameters must handle the same values in the same order or every later point
        /// is misread.
        /// </summary>
        public override void WriteBlockHeader()
        {
            base.WriteBlockHeader();
            // Resetting here makes NumberOfPointsInBlock count from zero in every block, and the
            // equidistant codecs use that count as the point index when computing X.
            NumberOfPointsInBlock = 0;
            WriteBlockParameters();
        }

        public override void ReadBlockHeader()
        {
            base.ReadBlockHeader();
            NumberOfPointsInBlock = 0;
            ReadBlockParameters();
        }

        /// <summary>
        /// When the block is exhausted this returns a zero point with EndOfDataBlock instead of
        /// throwing, so callers loop until that result. The count rises only after a successful
        /// read, so during ReadPoint it equals the zero-based index of the point being read.
        /// </summary>
        public override void ReadAndTransformPoint(out ReadResult result, out DataPoint point)
        {
            VerifyReadyToReadPoint();
            if (AtEndOfPoints)
            {
                point = new DataPoint(0d, 0d);
                result = ReadResult.EndOfDataBlock;
                return;
            }
            point = ReadPoint();
            NumberOfPointsInBlock++;
            result = ReadResult.Success;
        }

        /// <summary>Writes the values the block's points are transformed with, after the block tag.</summary>
        protected virtual void WriteBlockParameters()
        {
        }

        /// <summary>
        /// Empty for codecs whose points need no header values; overrides must consume exactly what
        /// the matching WriteBlockParameters wrote.
        /// </summary>
        protected virtual void ReadBlockParameters()
        {
        }

        /// <summary>
        /// Reads one point's bytes and returns the point with the codec's transformation applied;
        /// it is called only when AtEndOfPoints is false.
        /// </summary>
        protected abstract DataPoint ReadPoint();
    }

    /// <summary>Both values as plain doubles, no compression.</summary>
    public class PlainDoubleDoubleCodec : BlockPointCodec
    {
        private const long BlockTag = 0x506c62446c624450; // "PDblDblP"

        public PlainDoubleDoubleCodec(BinaryReader reader) : base(reader)
        {
        }

        public PlainDoubleDoubleCodec(BinaryWriter writer) : base(writer)
        {
        }

        public PlainDoubleDoubleCodec(bool decode, Stream stream) : base(decode, stream)
        {
        }

        public override DataPointEncoding PointEncoding
        {
            get { return DataPointEncoding.BothValuesAsPlainDouble; }
        }

        public override long DataPointBlockTag
        {
            get { return BlockTag; }
        }

        public void WritePoint(DataPoint point)
        {
            WritePoint(point.X, point.Y);
        }

        /// <summary>
        /// Each point is 16 bytes, X then Y, and this codec writes no block parameters, so the
        /// block holds only these pairs after its header.
        /// </summary>
        public void WritePoint(double x, double y)
        {
            VerifyReadyToWritePoint();
            Writer.Write(x);
            Writer.Write(y);
            NumberOfPointsInBlock++;
        }

        protected override DataPoint ReadPoint()
        {
            // X is read into a local first so the two reads follow the order the values were
            // written in.
            double x = Reader.ReadDouble();
            return new DataPoint(x, Reader.ReadDouble());
        }
    }

    /// <summary>Equidistant X (start and step in the block header), Y as plain doubles.</summary>
    public class PlainEquidistantDoubleCodec : BlockPointCodec
    {
        private const long BlockTag = 0x74506c6244714550; // "PEqDblPt"

        public PlainEquidistantDoubleCodec(BinaryReader reader) : base(reader)
        {
        }

        /// <summary>
        /// These three values become the header values of every block this writer opens; the reader
        /// constructor leaves them zero until ReadBlockParameters fills them.
        /// </summary>
        public PlainEquidistantDoubleCodec(BinaryWriter writer, double startXValue, double step, double signalFactor)
            : base(writer)
        {
            StartXValue = startXValue;
            Step = step;
            SignalFactor = signalFactor;
        }

        public double StartXValue { get; private set; }

        public double Step { get; private set; }

        /// <summary>Factor the stored signal values are multiplied with when read.</summary>
        public double SignalFactor { get; private set; }

        public override DataPointEncoding PointEncoding
        {
            get { return DataPointEncoding.SignalValueAsPlainDouble; }
        }

        public override long DataPointBlockTag
        {
            get { return BlockTag; }
        }

        /// <summary>
        /// Only Y is written, unchanged; X follows from the point's position in the block, so
        /// points must be written in order and without gaps.
        /// </summary>
        public void WritePoint(double y)
        {
            VerifyReadyToWritePoint();
            Writer.Write(y);
            NumberOfPointsInBlock++;
        }

        /// <summary>
        /// Writes 24 bytes in this order: start, step, signal factor; ReadBlockParameters reads
        /// them back in the same order.
        /// </summary>
        protected override void WriteBlockParameters()
        {
            Writer.Write(StartXValue);
            Writer.Write(Step);
            Writer.Write(SignalFactor);
        }

        protected override void ReadBlockParameters()
        {
            StartXValue = Reader.ReadDouble();
            Step = Reader.ReadDouble();
            SignalFactor = Reader.ReadDouble();
        }

        protected override DataPoint ReadPoint()
        {
            // NumberOfPointsInBlock is still this point's index here. Example: with start 1.0 and
            // step 0.25, the third point (index 2) gets X 1.5; a stored 4.0 with factor 0.5 gives
            // Y 2.0.
            return new DataPoint(StartXValue + NumberOfPointsInBlock * Step, Reader.ReadDouble() * SignalFactor);
        }
    }

    /// <summary>Equidistant X (start, step factor/divisor in the block header); Y as integers
    /// stored as 7-bit encoded differences to the previous value, scaled by factor/divisor.</summary>
    public class Int64DifferenceCodec : BlockPointCodec
    {
        private const long BlockTag = 0x5066666944343649; // "I64DiffP"

        private double m_StartXValue;
        /// <summary>
        /// All four fractions start at 1, so a codec created without them leaves indices and signal
        /// values unscaled.
        /// </summary>
        private long m_StepFactor = 1;
        private long m_StepDivisor = 1;
        private long m_SignalFactor = 1;
        private long m_SignalDivisor = 1;
        /// <summary>
        /// Running signal value of the open block. WritePoint stores the difference to it and
        /// ReadPoint adds that difference back; both header methods reset it to zero.
        /// </summary>
        private long m_LastValue;

        public Int64DifferenceCodec(BinaryReader reader) : base(reader)
        {
        }

        public Int64DifferenceCodec(BinaryWriter writer) : base(writer)
        {
        }

        public Int64DifferenceCodec(BinaryWriter writer, double startXValue, long stepFactor, long stepDivisor, long signalFactor, long signalDivisor)
            : base(writer)
        {
            StartXValue = startXValue;
            StepFactor = stepFactor;
            StepDivisor = stepDivisor;
            SignalFactor = signalFactor;
            SignalDivisor = signalDivisor;
        }

        public override DataPointEncoding PointEncoding
        {
            get { return DataPointEncoding.SignalValueAsInt64Difference; }
        }

        public override long DataPointBlockTag
        {
            get { return BlockTag; }
        }

        public double StartXValue
        {
            get { return m_StartXValue; }
            set
            {
                // Once the block has points, changing the start would shift the X of points
                // already written, so it throws; setting the same value again is allowed.
                if (HasOpenBlock && NumberOfPointsInBlock > 0 && value != m_StartXValue)
                {
                    throw new InvalidOperationException(Resources.ErrorStartXValueChangedDuringBlock);
                }
                m_StartXValue = value;
            }
        }

        public long StepFactor
        {
            get { return m_StepFactor; }
            // CheckFraction rejects zero, and rejects any change once the open block has points;
            // otherwise it returns the value to store.
            set { m_StepFactor = CheckFraction(value, m_StepFactor, Resources.ErrorDataPointFactorZero); }
        }

        public long StepDivisor
        {
            get { return m_StepDivisor; }
            set { m_StepDivisor = CheckFraction(value, m_StepDivisor, Resources.ErrorDataPointDivisorZero); }
        }

        public long SignalFactor
        {
            get { return m_SignalFactor; }
            set { m_SignalFactor = CheckFraction(value, m_SignalFactor, Resources.ErrorDataPointFactorZero); }
        }

        public long SignalDivisor
        {
            get { return m_SignalDivisor; }
            set { m_SignalDivisor = CheckFraction(value, m_SignalDivisor, Resources.ErrorDataPointDivisorZero); }
        }

        /// <summary>X of the point at <paramref name="index"/> within the block.</summary>
        public double TransformedXValue(int index)
        {
            // The index is converted to double before the multiplication, so index times factor
            // cannot overflow a long. Example: start 2.0, factor 1, divisor 10 and index 3 give
            // 2.0 + 3.0 * 1 / 10 = 2.3.
            return m_StartXValue + (double)index * m_StepFactor / m_StepDivisor;
        }

        public double TransformedSignalValue(long signalValue)
        {
            // Example: a raw value of 101 with factor 1 and divisor 1000 gives 0.101.
            return (double)signalValue * m_SignalFactor / m_SignalDivisor;
        }

        public void WritePoint(long signalValue)
        {
            VerifyReadyToWritePoint();
            // Example: the values 100, 103, 101 are stored as 100, 3, -2. The subtraction is
            // unchecked, so a difference that wraps is wrapped back by the reader's addition and
            // the value still round-trips.
            Write7BitEncodedInt64(signalValue - m_LastValue);
            m_LastValue = signalValue;
            NumberOfPointsInBlock++;
        }

        protected override void WriteBlockParameters()
        {
            // Resetting per block makes each block's first difference its full value, so a block
            // decodes without the blocks before it.
            m_LastValue = 0;
            // Writes the start X as a plain double, then the four fractions as 7-bit encoded
            // integers; ReadBlockParameters reads them in this order.
            Writer.Write(m_StartXValue);
            Write7BitEncodedInt64(m_StepFactor);
            Write7BitEncodedInt64(m_StepDivisor);
            Write7BitEncodedInt64(m_SignalFactor);
            Write7BitEncodedInt64(m_SignalDivisor);
        }

        protected override void ReadBlockParameters()
        {
            m_LastValue = 0;
            // The fields are set directly rather than through the properties, so the values the
            // block was written with are taken as they are.
            m_StartXValue = Reader.ReadDouble();
            m_StepFactor = Read7BitEncodedInt64().Value;
            m_StepDivisor = Read7BitEncodedInt64().Value;
            m_SignalFactor = Read7BitEncodedInt64().Value;
            m_SignalDivisor = Read7BitEncodedInt64().Value;
        }

        protected override DataPoint ReadPoint()
        {
            // Adding the stored difference restores the written value: the differences 100, 3, -2
            // give the running values 100, 103, 101.
            m_LastValue += Read7BitEncodedInt64().Value;
            return new DataPoint(TransformedXValue(NumberOfPointsInBlock), TransformedSignalValue(m_LastValue));
        }

        /// <summary>
        /// Shared by the four fraction setters. Zero throws ArgumentOutOfRangeException, because a
        /// zero divisor would divide by zero and a zero factor would make every value zero.
        /// </summary>
        private long CheckFraction(long value, long current, string zeroMessage)
        {
            if (value == 0)
            {
                throw new ArgumentOutOfRangeException("value", zeroMessage);
            }
            // A fraction may change only when no block is open or before its first point, since
            // the header already written for the block holds the old value.
            if (HasOpenBlock && NumberOfPointsInBlock > 0 && value != current)
            {
                throw new InvalidOperationException(Resources.ErrorDataPointFractionChangedDuringBlock);
            }
            return value;
        }
    }

    /// <summary>Both values as integers stored as 7-bit encoded second differences, divided by
    /// the divisors in the block header when read.</summary>
    public class Int64Int64SecondDifferencesCodec : BlockPointCodec
    {
        private const long BlockTag = 0x6644636553343649; // "I64SecDf"

        private double m_XDivisor = 1;
        private double m_YDivisor = 1;
        /// <summary>
        /// These hold the last raw X and Y and their last first differences in the open block.
        /// Writer and reader update them alike, so each stored pair is a second difference.
        /// </summary>
        private long m_LastX, m_LastXDifference, m_LastY, m_LastYDifference;

        public Int64Int64SecondDifferencesCodec(BinaryReader reader) : base(reader)
        {
        }

        public Int64Int64SecondDifferencesCodec(BinaryWriter writer, double xDivisor, double yDivisor) : base(writer)
        {
            XDivisor = xDivisor;
            YDivisor = yDivisor;
        }

        public override DataPointEncoding PointEncoding
        {
            get { return DataPointEncoding.BothValuesAsInt64SecondDifference; }
        }

        public override long DataPointBlockTag
        {
            get { return BlockTag; }
        }

        public double XDivisor
        {
            get { return m_XDivisor; }
            set { m_XDivisor = CheckDivisor(value, m_XDivisor); }
        }

        public double YDivisor
        {
            get { return m_YDivisor; }
            set { m_YDivisor = CheckDivisor(value, m_YDivisor); }
        }

        public DataPoint TransformRawPoint(long x, long y)
        {
            // Raw integers become values by division; for example x 1500 with XDivisor 1000 gives
            // 1.5.
            return new DataPoint(x / m_XDivisor, y / m_YDivisor);
        }

        public void WritePoint(long x, long y)
        {
            VerifyReadyToWritePoint();
            // Example: the X values 10, 20, 30, 41 have differences 10, 10, 10, 11 and are stored
            // as 10, 0, 0, 1, so evenly spaced X stores zeros.
            long xDifference = x - m_LastX;
            long yDifference = y - m_LastY;
            Write7BitEncodedInt64(xDifference - m_LastXDifference);
            Write7BitEncodedInt64(yDifference - m_LastYDifference);
            m_LastX = x;
            m_LastY = y;
            m_LastXDifference = xDifference;
            m_LastYDifference = yDifference;
            NumberOfPointsInBlock++;
        }

        protected override void WriteBlockParameters()
        {
            // All four trackers reset at each block, in writer and reader alike, so every block
            // decodes on its own.
            m_LastX = m_LastXDifference = m_LastY = m_LastYDifference = 0;
            // Writes two plain doubles, X divisor first; ReadBlockParameters reads them back in
            // this order.
            Writer.Write(m_XDivisor);
            Writer.Write(m_YDivisor);
        }

        protected override void ReadBlockParameters()
        {
            m_LastX = m_LastXDifference = m_LastY = m_LastYDifference = 0;
            m_XDivisor = Reader.ReadDouble();
            m_YDivisor = Reader.ReadDouble();
        }

        protected override DataPoint ReadPoint()
        {
            // Undoes WritePoint in two steps: the stored 10, 0, 0, 1 rebuild the differences 10,
            // 10, 10, 11 and then X 10, 20, 30, 41, before the divisors are applied.
            m_LastXDifference += Read7BitEncodedInt64().Value;
            m_LastYDifference += Read7BitEncodedInt64().Value;
            m_LastX += m_LastXDifference;
            m_LastY += m_LastYDifference;
            return TransformRawPoint(m_LastX, m_LastY);
        }

        /// <summary>
        /// Follows the same rule as Int64DifferenceCodec's fraction check: zero throws, and so does
        /// a change once the open block has points.
        /// </summary>
        private double CheckDivisor(double value, double current)
        {
            if (value == 0)
            {
                throw new ArgumentOutOfRangeException("value", Resources.ErrorDataPointDivisorZero);
            }
            if (HasOpenBlock && NumberOfPointsInBlock > 0 && value != current)
            {
                throw new InvalidOperationException(Resources.ErrorDataPointFractionChangedDuringBlock);
            }
            return value;
        }
    }

    /// <summary>Both values as doubles, LZMA compressed a block at a time: the block holds the
    /// point count, the compressed length and the compressed X/Y pairs.</summary>
    public class CompressedDoubleDoubleCodec : BlockPointCodec
    {
        private const long BlockTag = 0x74506c6244706d43; // "CmpDblPt"
        private const int LzmaAlgorithm = 1;

        /// <summary>
        /// Uncompressed X/Y pairs of the block being written; this buffer exists only between
        /// WriteBlockParameters and FinishDataBlock.
        /// </summary>
        private MemoryStream m_Points;
        private BinaryWriter m_PointWriter;
        /// <summary>
        /// Reader over the decompressed block; it is null until a block header has been read.
        /// </summary>
        private BinaryReader m_PointReader;
        /// <summary>
        /// Number of points stored in the block being read; reading stops when it is reached.
        /// </summary>
        private long m_PointCount;

        public CompressedDoubleDoubleCodec(BinaryReader reader) : base(reader)
        {
        }

        public CompressedDoubleDoubleCodec(BinaryWriter writer) : base(writer)
        {
        }

        public CompressedDoubleDoubleCodec(bool decode, Stream stream) : base(decode, stream)
        {
        }

        /// <summary>The compressor used for the blocks; a default one is created when none is set.</summary>
        public LzmaCompressor Compressor { get; set; }

        public override int CompressionAlgorithm
        {
            get { return LzmaAlgorithm; }
        }

        public override DataPointEncoding PointEncoding
        {
            get { return DataPointEncoding.BothValuesAsCompressedDouble; }
        }

        public override long DataPointBlockTag
        {
            get { return BlockTag; }
        }

        public void Write(DataPoint point)
        {
            // Points go to the in-memory buffer, not to the output stream; nothing reaches the
            // stream until FinishDataBlock.
            VerifyReadyToWritePoint();
            m_PointWriter.Write(point.X);
            m_PointWriter.Write(point.Y);
            NumberOfPointsInBlock++;
        }

        protected override void WriteBlockParameters()
        {
            // Nothing goes to the stream here: the compressed length is only known once all points
            // are in, so count, length and data follow the header when the block is finished.
            m_Points = new MemoryStream();
            m_PointWriter = new BinaryWriter(m_Points);
        }

        /// <summary>
        /// Compresses the buffered pairs and writes the point count, the compressed length and the
        /// compressed bytes, then lets the base close the block. Clearing the buffer afterwards
        /// means a second call writes nothing more.
        /// </summary>
        public override void FinishDataBlock()
        {
            if (Encoding && HasOpenBlock && m_Points != null)
            {
                var compressed = new MemoryStream();
                // The point writer left the position at the end; without rewinding, the compressor
                // would read no data.
                m_Points.Position = 0;
                (Compressor ?? new LzmaCompressor()).Compress(m_Points, compressed);
                // Writes the count first, then the byte length, in the order ReadBlockParameters
                // reads them.
                Write7BitEncodedInt64(NumberOfPointsInBlock);
                Write7BitEncodedInt64(compressed.Length);
                Writer.Write(compressed.ToArray());
                m_Points = null;
                m_PointWriter = null;
            }
            base.FinishDataBlock();
        }

        /// <summary>
        /// The whole block is read and decompressed at header time, so later points come from
        /// memory and the stream is already past the block.
        /// </summary>
        protected override void ReadBlockParameters()
        {
            try
            {
                m_PointCount = Read7BitEncodedInt64().Value;
                long length = Read7BitEncodedInt64().Value;
                // ReadBytes returns fewer bytes at the end of the stream, and the length check
                // reports that as truncation. Convert.ToInt32 throws OverflowException for a
                // length above int.MaxValue, and the general catch below wraps that.
                byte[] compressed = Reader.ReadBytes(Convert.ToInt32(length));
                if (compressed.Length != length)
                {
                    throw new InvalidDataException(Resources.ErrorCompressedBlockTruncated);
                }
                var points = new MemoryStream();
                new LzmaDecompressor().Uncompress(new MemoryStream(compressed), points);
                // Each point is two 8-byte doubles, so 3 points must decompress to exactly 48
                // bytes; any other length is reported as an invalid block.
                if (points.Length != m_PointCount * 2 * sizeof(double))
                {
                    throw new InvalidDataException(Resources.ErrorCompressedBlockInvalid);
                }
                points.Position = 0;
                m_PointReader = new BinaryReader(points);
            }
            catch (InvalidDataException)
            {
                // InvalidDataException passes through unchanged, so its specific message is kept.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, for example from the decompressor, becomes
                // InvalidDataException with the original as its inner exception, so callers catch
                // one type.
                throw new InvalidDataException(Resources.ErrorCompressedBlockInvalid, ex);
            }
        }

        /// <summary>
        /// This codec's end of points comes from the stored count, not the stream position, because
        /// ReadBlockParameters already consumed all of the block's bytes.
        /// </summary>
        public override void ReadAndTransformPoint(out ReadResult result, out DataPoint point)
        {
            VerifyReadyToReadPoint();
            // A null reader means no block has been decompressed, and that is reported as the end
            // of the block.
            if (m_PointReader == null || NumberOfPointsInBlock >= m_PointCount)
            {
                point = new DataPoint(0d, 0d);
                result = ReadResult.EndOfDataBlock;
                return;
            }
            point = ReadPoint();
            NumberOfPointsInBlock++;
            result = ReadResult.Success;
        }

        protected override DataPoint ReadPoint()
        {
            double x = m_PointReader.ReadDouble();
            return new DataPoint(x, m_PointReader.ReadDouble());
        }
    }
}
