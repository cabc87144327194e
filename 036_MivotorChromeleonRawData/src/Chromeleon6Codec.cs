/*
 * Reads Chromeleon 6 data points from a tagged block by handing the work to a
 * Chromeleon6RawDataDecoder, and wraps raw CM6 bytes into a stream that holds a signal header
 * followed by one data block. ReadBlockHeader must run before ReadAndTransformPoint, because it
 * creates the decoder, bounds it by the block end and loads the first point. Each later read
 * returns the decoder's current point and then advances it.
 */
namespace Mivotor.Chromeleon.RawData
{
    using System;
    using System.IO;

    public class Chromeleon6Codec : DataPointCodec
    {
        /// <summary>
        /// The tag that DataPointCodec.ReadBlockHeader requires on every block header read and that
        /// WriteBlockHeader writes.
        /// </summary>
        private const long DataBlockTag = 2339445536797904195L;
        private Chromeleon6RawDataDecoder m_Decoder;
        /// <summary>
        /// Set by ReadBlockHeader so that the next read returns the point MoveToFirstPoint loaded,
        /// without checking IsEndOfDataPoints first.
        /// </summary>
        private bool m_FirstPoint;

        public Chromeleon6Codec(BinaryReader reader) : base(reader)
        {
        }

        private Chromeleon6Codec(BinaryWriter writer) : base(writer)
        {
        }

        public static byte[] WrapCM6DataForCM7(byte[] data, string channelName, Guid injectionGuid)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                WriteCM7RawDataHeader(stream, channelName, injectionGuid);
                WriteCM6Data(stream, data);
                // GetBuffer returns the whole backing array, which can be longer than the bytes
                // written, so a trimmed copy is made only when the lengths differ.
                byte[] buffer = stream.GetBuffer();
                if (stream.Length != buffer.Length)
                {
                    buffer = stream.ToArray();
                }
                return buffer;
            }
        }

        /// <summary>
        /// The first call after a header skips the end check, so it always reports Success with the
        /// preloaded point.
        /// </summary>
        public override void ReadAndTransformPoint(out ReadResult result, out DataPoint point)
        {
            if (this.m_FirstPoint)
            {
                point = this.m_Decoder.CurrentPoint;
                result = ReadResult.Success;
                this.m_Decoder.ReadNextPoint();
                this.m_FirstPoint = false;
            }
            else if (this.m_Decoder.IsEndOfDataPoints)
            {
                // The end is reported with a zero point, which ReadAndTransformBlockPoints
                // discards because it only adds points read with Success.
                point = new DataPoint(0d, 0d);
                result = ReadResult.EndOfDataBlock;
            }
            else
            {
                point = this.m_Decoder.CurrentPoint;
                this.m_Decoder.ReadNextPoint();
                result = ReadResult.Success;
            }
        }

        public override void ReadBlockHeader()
        {
            base.ReadBlockHeader();
            // The decoder's end offset is block start plus length: a block starting at 100 with
            // length 40 stops the decoder at 140.
            long num = base.BlockStartPosition + base.BlockLength;
            this.m_Decoder = new Chromeleon6RawDataDecoder(base.Reader, num);
            this.m_Decoder.MoveToFirstPoint();
            this.m_FirstPoint = true;
        }

        private static void WriteCM6Data(MemoryStream stream, byte[] data)
        {
            Chromeleon6Codec codec = new Chromeleon6Codec(new BinaryWriter(stream));
            codec.WriteBlockHeader();
            // The capacity is raised once to the header length plus the payload, for example 64 +
            // 1000 = 1064, so the write that follows fits.
            stream.Capacity = ((int) stream.Length) + data.Length;
            codec.Writer.Write(data);
            codec.FinishDataBlock();
            // WrapCM6DataForCM7 still reads the stream after this, so the codec is detached here
            // rather than disposed.
            codec.DetachStream();
        }

        private static void WriteCM7RawDataHeader(MemoryStream stream, string channelName, Guid injectionGuid)
        {
            SignalHeader header = new SignalHeader(false, stream);
            // The header is written before the data block and records Chromeleon6 as the point
            // encoding of the data that follows.
            header.DataPointEncoding = DataPointEncoding.Chromeleon6;
            header.ChannelName = channelName;
            header.InjectionId = injectionGuid;
            header.WriteToStream();
            header.DetachStream();
        }

        public override DataPointEncoding PointEncoding
        {
            get
            {
                return DataPointEncoding.Chromeleon6;
            }
        }

        public override long DataPointBlockTag
        {
            get
            {
                return DataBlockTag;
            }
        }
    }
}
