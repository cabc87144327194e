using System.IO;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
    {
    /// <summary>
    /// Recognises raw file formats by their leading bytes.
    /// </summary>
    internal class Utilities
        {
        // Hotfix attempt: Nino MSFT Mix-Up.
        private static readonly byte[] MSHeader = new byte[]
            {
            1, 161, 70, 0, 105, 0, 110, 0, 110, 0, 105, 0, 103, 0, 97, 0, 110
            };

        // The data formats of two products (Nino and CCQ) got mixed up, so we have
        // to check for both binary headers in the file
        public static Common.RawFileService.FileIdentification.FileTypeEx AnalyzeContent(Stream stream)
            {
            // The audit trail check runs first; any format it recognises wins over the binary
            // header checks below.
            Common.RawFileService.FileIdentification.FileTypeEx contentFormat = Common.RawFileService.RawFileUtilities.AnalyzeAudittrailFormat(stream);
            if (contentFormat != Common.RawFileService.FileIdentification.FileTypeEx.UnknownEnumValue)
                {
                return contentFormat;
                }
            const long msBinaryHeader = 32198409597708627L;
            // The audit trail check may have moved the stream, so rewind before reading the first
            // eight bytes.
            stream.Seek(0, SeekOrigin.Begin);
            // A stream shorter than eight bytes cannot match either header, so it is reported as
            // unknown without reading.
            if (stream.Length < sizeof(long))
                {
                return Common.RawFileService.FileIdentification.FileTypeEx.UnknownEnumValue;
                }
            var stm = new BinaryReader(stream);
            long binaryHeader = stm.ReadInt64();
            if (binaryHeader == msBinaryHeader)
                {
                return Common.RawFileService.FileIdentification.FileTypeEx.XRaw;
                }
            //End of hot fix

            // Nino Raw file type check
            stream.Seek(0, SeekOrigin.Begin);
            // A file shorter than the header cannot match, so it is reported as unknown without
            // reading.
            if (stream.Length < MSHeader.Length)
                {
                return Common.RawFileService.FileIdentification.FileTypeEx.UnknownEnumValue;
                }
            var fileContentBeginning = new byte[MSHeader.Length];
            // A single Read may return fewer bytes than asked; any unfilled bytes stay zero and
            // the compare fails.
            stream.Read(fileContentBeginning, 0, fileContentBeginning.Length);
            return Common.RawFileService.RawFileUtilities.ArrayEquals(MSHeader, fileContentBeginning)
                ? Common.RawFileService.FileIdentification.FileTypeEx.XRaw
                : Common.RawFileService.FileIdentification.FileTypeEx.UnknownEnumValue;
            }
        }
    }
