using System;
using System.IO;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.CmLzma;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Defines helper methods for de/serializing the <see cref="IProcessingMethod"/> additional data (in binary format).
    /// Also provides XML version of binary data for troubleshooting purposes.
    /// </summary>
    public class ProcessingMethodMapperHelper
    {
        /// <summary>
        /// A null blob is not an error here: it yields empty additional data for the method. Any
        /// compression method other than LZMA throws.
        /// </summary>
        public static ProcessingMethodAdditionalData ExtractAdditionalData(IProcessingMethod processingMethod, byte[] blob)
        {
            if (blob != null)
            {
                int uncompressedLength;
                int compressedLength;
                short headerSize;
                AdditionalDataCompressionMethod compressionMethod;
                // The header gives where the compressed payload starts; the other header values
                // are read but not used below.
                ProcessingMethodAdditionalDataCompression.ReadHeader(blob, out uncompressedLength, out compressedLength, out headerSize, out compressionMethod);

                if (compressionMethod == AdditionalDataCompressionMethod.Lzma)
                {
                    // Decompression starts right after the header, so a header size that disagrees
                    // with the written header would feed header bytes to the decompressor.
                    var compressedStream = new MemoryStream(blob) { Position = headerSize };
                    var uncompressedStream = new MemoryStream();

                    // uncompress additional data
                    var decompressor = new LzmaDecompressor();
                    decompressor.Uncompress(compressedStream, uncompressedStream);
                    // rewind the uncompressed stream
                    uncompressedStream.Seek(0, SeekOrigin.Begin);
                    // extract the additional data
                    // Note: the section is extracted into dedicated XmlReader because the passed one would be closed (and therefore unable to be reused) using XmlDocument.Load()
                    var settings = new XmlReaderSettings
                    {
                        ConformanceLevel = ConformanceLevel.Fragment,
                        CheckCharacters = false // otherwise a reference to stream could not be read
                    };
                    var xr = XmlReader.Create(uncompressedStream, settings);
                    // Skips any leading declaration or whitespace so the checks below see the
                    // first real node.
                    xr.MoveToContent();
                    // check if stream is valid
                    if (xr.EOF)
                        throw new InvalidDataException();
                    // check if first node is valid
                    if (xr.NodeType != XmlNodeType.Element)
                        throw new InvalidDataException();
                    // read only current root element, ignore whole stream (do not use reader.Read())
                    var xrNested = xr.ReadSubtree();
                    var doc = new XmlDocument();
                    // Loading from the subtree reader confines the document to the first root
                    // element, so anything after it in the stream is ignored.
                    doc.Load(xrNested);
                    var reader = new CmDataReader(doc, Enumerable.Empty<Type>());
                    // The placeholder is handed to the reader as the object to fill; the returned
                    // result is what callers get.
                    var placeholder = new ProcessingMethodAdditionalData(processingMethod, ProcessingMethodAdditionalDataCreationFlags.None);
                    ProcessingMethodAdditionalData result;
                    reader.Source.ReadObject(AdditionalDataId, placeholder, true, out result);
                    return result;
                }
                // Reached only when a non-null blob names an unsupported compression method.
                throw new InvalidDataException(ProcessingMethodResources.ErrorInvalidProcessingMethodCompressedAdditionalData);
            }
            else
                return new ProcessingMethodAdditionalData(processingMethod, ProcessingMethodAdditionalDataCreationFlags.None);
        }

        /// <summary>
        /// Fills the caller's instance instead of creating one. Returns false for a null blob,
        /// otherwise whatever the object read reports.
        /// </summary>
        public static bool ExtractAdditionalData(byte[] blob, ProcessingMethodAdditionalData additionalData)
        {
            if (blob != null)
            {
                int uncompressedLength;
                int compressedLength;
                short headerSize;
                AdditionalDataCompressionMethod compressionMethod;
                ProcessingMethodAdditionalDataCompression.ReadHeader(blob, out uncompressedLength, out compressedLength, out headerSize, out compressionMethod);
                // Same rule as the overload above: only LZMA payloads are accepted.
                if (compressionMethod != AdditionalDataCompressionMethod.Lzma)
                    throw new InvalidDataException(ProcessingMethodResources.ErrorInvalidProcessingMethodCompressedAdditionalData);
                var compressedStream = new MemoryStream(blob) { Position = headerSize };
                var uncompressedStream = new MemoryStream();

                // uncompress the additional data
                var decompressor = new LzmaDecompressor();
                decompressor.Uncompress(compressedStream, uncompressedStream);
                // rewind the uncompressed stream
                uncompressedStream.Seek(0, SeekOrigin.Begin);
                // extract the additional data
                // Note: the section is extracted into dedicated XmlReader because the passed one would be closed (and therefore unable to be reused) using XmlDocument.Load()
                var settings = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Fragment,
                    CheckCharacters = false // otherwise a reference to stream could not be read
                };
                var xr = XmlReader.Create(uncompressedStream, settings);
                xr.MoveToContent();
                // check if stream is valid
                if (xr.EOF)
                    throw new InvalidDataException();
                // check if first node is valid
                if (xr.NodeType != XmlNodeType.Element)
                    throw new InvalidDataException();
                // read only current root element, ignore whole stream (do not use reader.Read())
                var xrNested = xr.ReadSubtree();
                var doc = new XmlDocument();
                doc.Load(xrNested);
                var reader = new CmDataReader(doc, Enumerable.Empty<Type>());
                ProcessingMethodAdditionalData result;
                // The key must match the one used by CompressAdditionalData or the object will not
                // be found.
                return reader.Source.ReadObject(AdditionalDataId, additionalData, true, out result);
            }
            else
                return false;
        }

        /// <summary>
        /// Produces the same layout both readers expect: header first, then the LZMA stream of the
        /// XML text.
        /// </summary>
        public static Byte[] CompressAdditionalData(ProcessingMethodAdditionalData additionalData)
        {
            // serialize additional data to XML
            var cmWriter = new CmDataWriter();
            cmWriter.Target.WriteObject(AdditionalDataId, additionalData);
            // write additional data to in-memory stream to fascilitate further processing
            var uncompressedMemStream = new MemoryStream();
            var sw = new StreamWriter(uncompressedMemStream);
            var xmlTxtDoc = cmWriter.XmlDocument.OuterXml;
            // The writer uses its default encoding, so the readers must decode the same encoding
            // from the decompressed bytes.
            sw.Write(xmlTxtDoc);
            // Without the flush the writer's buffer may not have reached the stream, and the
            // length and compressed data would be short.
            sw.Flush();
            // The compressor reads from the current position, so the stream must be rewound after
            // writing.
            uncompressedMemStream.Seek(0, SeekOrigin.Begin);
            var compressedMemStream = new MemoryStream();
            // The dictionary is 1024 * 1024 = 1,048,576 bytes (1 MiB).
            var lzmaCompressor = new LzmaCompressor { CompressionLevel = 5, DictionarySize = 1024 * 1024 };
            lzmaCompressor.Compress(uncompressedMemStream, compressedMemStream);
            var result = new MemoryStream();
            // Lengths are cast to int, so payloads beyond int range would not be recorded
            // correctly.
            ProcessingMethodAdditionalDataCompression.WriteHeader(result, AdditionalDataCompressionMethod.Lzma, (int)compressedMemStream.Length, (int)uncompressedMemStream.Length);
            compressedMemStream.WriteTo(result);
            return result.ToArray();
        }

        /// <summary>
        /// Shared element name for writing and both readers.
        /// </summary>
        private const string AdditionalDataId = "AdditionalData";
    }
}
