/*
 * Writes and parses the binary header placed in front of a compressed additional-data payload:
 * magic int, header length, method, payload size and uncompressed size, in BinaryWriter's
 * little-endian layout. The reader rejects a wrong magic value, a header shorter than 16 bytes or
 * any method code other than 1. When a longer header is declared, it skips the extra bytes.
 */
using System.Diagnostics.Contracts;
using System.IO;
using Mivotor.Chromeleon.Common;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data
{
    internal static class AdditionalItemDataCompression
    {
        public const int CompressionLevel = 5;
        public const int DictionarySize = 1048576;
        public const int MagicValue = 1128352068;

        private const short HeaderLength = 16; // 4+2+2+4+4=16

        // magic int (4 bytes)
        // header length (short, i.e. 2 bytes)
        // method (short)
        // payload size (int)
        // uncompressed size (int)
        public static void WriteHeader(Stream output, AdditionalDataCompressionMethod method, int payloadSize, int uncompressedSize)
        {
            // The header is assembled in a MemoryStream first, so all 16 bytes reach output in a
            // single Write call.
            var memoryStream = new MemoryStream(HeaderLength);
            var writer = new BinaryWriter(memoryStream);
            writer.Write(MagicValue);
            writer.Write(HeaderLength);
            writer.Write((short)method);
            writer.Write(payloadSize);
            writer.Write(uncompressedSize);
            writer.Close();

            byte[] headerBytes = memoryStream.ToArray();
            output.Write(headerBytes, 0, headerBytes.Length);
        }

        /// <summary>
        /// The parsing stream is thrown away afterwards, so callers use the returned headerLength
        /// to find where the payload starts in blob.
        /// </summary>
        public static void ReadHeader(byte[] blob, out int payloadSize, out int uncompressedSize, out short headerLength, out AdditionalDataCompressionMethod method)
        {
            var input = new MemoryStream(blob, 0, blob.Length, false);
            input.Seek(0, SeekOrigin.Begin);

            ReadHeader(input, out payloadSize, out uncompressedSize, out headerLength, out method);
        }

        private static void ReadHeader(Stream input, out int payloadSize, out int uncompressedSize, out short headerLength, out AdditionalDataCompressionMethod method)
        {
            var reader = new BinaryReader(input);

            var magicValue = reader.ReadInt32();
            if (magicValue != MagicValue)
            {
                throw new InvalidDataException();
            }

            headerLength = reader.ReadInt16();
            if (headerLength < HeaderLength)
            {
                throw new InvalidDataException();
            }

            short rawMethod = reader.ReadInt16();

            const short zlibCompression = 1;

            if (rawMethod != zlibCompression)
            {
                throw new InvalidDataException();
            }

            method = (AdditionalDataCompressionMethod) rawMethod;
            payloadSize = reader.ReadInt32();
            uncompressedSize = reader.ReadInt32();

            // A writer may declare a longer header; for example, headerLength 20 skips 4 bytes,
            // which leaves the stream at the payload.
            if (headerLength > HeaderLength)
            {
                // Consume the remaining bytes in the header (currently no further elements are added to the header)
                var skip = (short)(headerLength - HeaderLength);
                input.Read(new byte[skip], 0, skip);
            }
        }
    }
}
