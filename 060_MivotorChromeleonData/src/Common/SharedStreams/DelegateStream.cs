using System;
using System.IO;

namespace Mivotor.Chromeleon.Data.Common.SharedStreams
{
    /// <summary>
    /// A write-only stream that hands a copy of every written block to a delegate.
    /// </summary>
    public class DelegateStream : Stream
    {
        private readonly Action<byte[]> m_Write;
        private long m_Length;

        public DelegateStream(Action<byte[]> write)
        {
            if (write == null)
                throw new ArgumentNullException("write");
            m_Write = write;
        }

        public override bool CanRead { get { return false; } }

        public override bool CanSeek { get { return false; } }

        public override bool CanWrite { get { return true; } }

        public override long Length { get { return m_Length; } }

        public override long Position
        {
            get { return m_Length; }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var block = new byte[count];
            Buffer.BlockCopy(buffer, offset, block, 0, count);
            m_Length += count;
            m_Write(block);
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
