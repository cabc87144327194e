/*
 * Tells an uncompressed audit trail from a compressed one by the first bytes of a stream, and
 * returns UnknownEnumValue when neither matches or the stream is too short.
 */
using System;
using System.IO;


namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    public static partial class RawFileUtilities
    {
        public static FileIdentification.FileTypeEx AnalyzeAudittrailFormat(Stream stream)
        {
            var headerText = new byte[] { (int)'<', (int)'C', (int)'m', (int)'D', (int)'a', (int)'t', (int)'a' };

            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (stream.Length < headerText.Length)
                return FileIdentification.FileTypeEx.UnknownEnumValue;

            var startText = new byte[headerText.Length];

            // Reading starts at the beginning and the position is reset afterwards, so the caller
            // gets the stream back at position 0; this needs a seekable stream.
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(startText, 0, startText.Length);
            stream.Seek(0, SeekOrigin.Begin);

            if (ArrayEquals(startText, headerText))
                return FileIdentification.FileTypeEx.UncompressedAuditTrail;

            // BinaryReader reads the first four bytes as a little-endian Int32 for comparison with
            // the constant.
            var tmp = new BinaryReader(new MemoryStream(startText));
            var fileId = tmp.ReadInt32();

            if (fileId == 0x75417043)
                return FileIdentification.FileTypeEx.CompressedAuditTrail;

            return FileIdentification.FileTypeEx.UnknownEnumValue;
        }
    }
}
