/*
 * Extension methods that turn a string into Base64 text of its gzipped UTF-8 bytes and back again.
 * Compress puts a four-byte uncompressed length in front of the gzip data, and Decompress reads
 * that length to size its output buffer, so Decompress expects input in exactly that layout.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Text;

    public static class StringCompressor
    {
        public static string Compress(this string text)
        {
            var inputBytes = Encoding.UTF8.GetBytes(text);

            var mem = new MemoryStream();
            // The stream leaves mem open and is disposed here so gzip writes its final block into
            // mem before mem is read below.
            using (var outStream = new GZipStream(mem, CompressionMode.Compress, true))
            {
                outStream.Write(inputBytes, 0, inputBytes.Length);
            }

            mem.Position = 0;
            var compressedBytes = new byte[mem.Length];
            mem.Read(compressedBytes, 0, compressedBytes.Length);

            var gZipBuffer = new byte[compressedBytes.Length + 4];
            Buffer.BlockCopy(compressedBytes, 0, gZipBuffer, 4, compressedBytes.Length);
            // Bytes 0 to 3 hold the UTF-8 byte count in the machine's byte order; for "abc" that
            // count is 3, and the gzip data starts at byte 4.
            Buffer.BlockCopy(BitConverter.GetBytes(inputBytes.Length), 0, gZipBuffer, 0, 4);
            return Convert.ToBase64String(gZipBuffer);
        }

        public static string Decompress(this string compressedText)
        {
            var gZipBuffer = Convert.FromBase64String(compressedText);
            using (var mem = new MemoryStream())
            {
                var dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                mem.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                var buffer = new byte[dataLength];

                mem.Position = 0;
                using (var inputStream = new GZipStream(mem, CompressionMode.Decompress))
                {
                    int offset = 0;
                    int bytesRead;
                    // Read may return fewer bytes than asked, so the loop repeats until the buffer
                    // is full or the stream returns 0; an empty string stores length 0 and skips
                    // the loop.
                    while (offset < buffer.Length && (bytesRead = inputStream.Read(buffer, offset, buffer.Length - offset)) > 0)
                    {
                        offset += bytesRead;
                    }
                }
                return Encoding.UTF8.GetString(buffer);
            }
        }
    }
}
