using System.IO;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The header in front of a processing method's compressed additional data: the same header
    /// as the additional data of other items (018), which this class reads and writes.
    /// </summary>
    internal static class ProcessingMethodAdditionalDataCompression
    {
        public static void WriteHeader(Stream output, AdditionalDataCompressionMethod method, int payloadSize, int uncompressedSize)
        {
            AdditionalItemDataCompression.WriteHeader(output, method, payloadSize, uncompressedSize);
        }

        public static void ReadHeader(byte[] blob, out int payloadSize, out int uncompressedSize, out short headerLength, out AdditionalDataCompressionMethod method)
        {
            AdditionalItemDataCompression.ReadHeader(blob, out payloadSize, out uncompressedSize, out headerLength, out method);
        }
    }
}
