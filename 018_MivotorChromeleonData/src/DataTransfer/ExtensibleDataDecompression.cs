/*
 * Rebuilds an ExtensibleItemData object from a gzip-compressed blob: the bytes are decompressed to
 * text, loaded as an XML document, and passed to a CmDataReader that reads the object stored under
 * the ExtensibleData tag. The one static method keeps no state, so no instance is needed to call
 * it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Decompress extensible data previously compressed using ExtensibleDataCompression
    /// </summary>
    public class ExtensibleDataDecompression
    {
        #region Constructors

        protected const string ExtensibleDataXmlTag = "ExtensibleData";

        /// <summary/>
        public ExtensibleDataDecompression()
        {
        }

        /// <summary/>
        public static ExtensibleItemData GetExtensibleDataFromBlob(byte[] extensibleDataBlob)
        {
            // A null blob gives a null result instead of an exception, so callers must handle
            // null.
            if (extensibleDataBlob == null)
            {
                return null;
            }

            var blobStream =
                new MemoryStream(extensibleDataBlob);
            var gzReadStream = new GZipStream(blobStream, CompressionMode.Decompress);

            var sr = new StreamReader(gzReadStream);
            String decompressedExtensibleData = sr.ReadToEnd();
            // Closing the reader also closes the gzip and memory streams it wraps.
            sr.Close();

            var doc = new XmlDocument();
            doc.LoadXml(decompressedExtensibleData);
            var reader = new CmDataReader(doc, new[] { typeof(ExtensibleDataVaultData) });
            reader.Conditions.AddDefine("LoadSaveDataVault", true);
            var extensibleItemData = reader.Source
                .ReadKnownObject<ExtensibleItemData>(ExtensibleDataXmlTag, typeof (ExtensibleItemData), true);

            return extensibleItemData;
        }

        #endregion


    }
}
