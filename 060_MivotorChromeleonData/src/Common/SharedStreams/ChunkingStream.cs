using System;
using System.IO;

namespace Mivotor.Chromeleon.Data.Common.SharedStreams
{
    /// <summary>
    /// A write-only stream that passes what is written on to another stream in blocks of a fixed
    /// size; the last, shorter block goes on when the stream is closed (or flushed, when asked to).
    /// </summary>
    public class ChunkingStream : Stream
    {
        private readonly Stream m_Target;
        private readonly byte[] m_Chunk;
        private readonly bool m_CloseTarget;
        private readonly bool m_WriteOnFlush;
        private int m_Filled;
        private long m_Length;
        private bool m_Closed;

        public ChunkingStream(int chunkSize, Stream target, bool closeTarget, bool writeOnFlush)
        {
            if (chunkSize <= 0)
                throw new ArgumentOutOfRangeException("chunkSize");
            if (target == null)
                throw new ArgumentNullException("target");
            m_Chunk = new byte[chunkSize];
            m_Target = target;
            m_CloseTarget = closeTarget;
            m_WriteOnFlush = writeOnFlush;
        }

        public override bool CanRead { get { return false; } }

        public override bool CanSeek { get { return false; } }

        public override bool CanWrite { get { return !m_Closed; } }

        public override long Length { get { return m_Length; } }

        public override long Position
        {
            get { return m_Length; }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (m_Closed)
                throw new ObjectDisposedException(GetType().Name);
            while (count > 0)
            {
                int part = Math.Min(count, m_Chunk.Length - m_Filled);
                Buffer.BlockCopy(buffer, offset, m_Chunk, m_Filled, part);
                m_Filled += part;
                m_Length += part;
                offset += part;
                count -= part;
                if (m_Filled == m_Chunk.Length)
                    WriteChunk();
            }
        }

        public override void Flush()
        {
            if (m_WriteOnFlush)
                WriteChunk();
            m_Target.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !m_Closed)
            {
                WriteChunk();
                m_Closed = true;
                if (m_CloseTarget)
                    m_Target.Close();
            }
            base.Dispose(disposing);
        }

        private void WriteChunk()
        {
            if (m_Filled == 0)
                return;
            m_Target.Write(m_Chunk, 0, m_Filled);
            m_Filled = 0;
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
