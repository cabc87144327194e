/*
 * Tracks one upload: the source stream, the number of bytes written so far and the next block not
 * yet sent.
 */
using System.IO;

namespace Mivotor.Chromeleon.Data
{
    internal class UploadState
    {
        public UploadState(Stream stream)
        {
            Stream = stream;
            WrittenLength = 0;
        }

        public Stream Stream { get; private set; }

        public long WrittenLength { get; set; }

        public byte[] NextUnsentBlock { get; set; }
    }
}
