using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// See <see cref="SequenceDataSerializationExtensions"/>
    /// </summary>
    internal static class SequenceSerializationExtensions
    {
        /// <summary>
        /// Serializes the specified Chromeleon 7 Data Vault settings that are not available in Chromeleon 6.80.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>A serialized string of the original Chromeleon 7 Data Vault settings.</returns>
        public static string SerializeDataVaultSetting(this Chromeleon7DataVaultSettings settings)
        {
            // Returns an empty string, never null, when none of the three flags is set.
            // DeserializeDataVaultSettings turns that back into default settings.
            var result = String.Empty;

            if (settings.ItemAuditTrailEnabled || settings.VersioningEnabled || settings.PrivilegedActionsEnabled)
            {
                var cmDataWriter = new CmDataWriter();
                // The element name "OriginalDataVaultSettings" must match the name used in
                // DeserializeDataVaultSettings.
                cmDataWriter.Target.WriteObject("OriginalDataVaultSettings", settings);
                var document = cmDataWriter.XmlDocument;
                result = document.OuterXml;
            }

            return result;
        }


        /// <summary>
        /// Deserializes the specified serialized Chromeleon 7 Data Vault settings that are not available in Chromeleon 6.80.
        /// </summary>
        /// <param name="xml">The serialized Chromeleon 7 Data Vault settings.</param>
        /// <returns>A deserialized <see cref="Chromeleon7DataVaultSettings"/>.</returns>
        public static Chromeleon7DataVaultSettings DeserializeDataVaultSettings(this string xml)
        {
            // A null or empty input gives a fresh default instance instead of an exception.
            // Malformed XML still throws from LoadXml.
            if (!String.IsNullOrEmpty(xml))
            {
                var document = new XmlDocument();
                document.LoadXml(xml);
                // The settings type is passed as a known type so the reader can resolve it by
                // name.
                var reader = new CmDataReader(document, new[] {typeof (Chromeleon7DataVaultSettings)});
                return reader.Source.ReadKnownObject<Chromeleon7DataVaultSettings>("OriginalDataVaultSettings",
                    typeof (Chromeleon7DataVaultSettings), true);
            }
            return new Chromeleon7DataVaultSettings();

        }

        /// <summary>
        /// This is the reverse of SerializeExtensibleSequenceDataSurrogate: it gunzips the blob,
        /// then reads the XML under the element "ExtensibleData". A null or empty blob gives a
        /// default surrogate, which matches the null that serialize returns for default data.
        /// </summary>
        public static ExtensibleSequenceDataSurrogate
            DeserializeExtensibleSequenceDataSurrogate(this byte[] extensibleDataBlob)
        {
            if (extensibleDataBlob != null && extensibleDataBlob.Length > 0)
            {
                var memoryStream = new MemoryStream(extensibleDataBlob);
                var decompressor = new GZipStream(memoryStream, CompressionMode.Decompress);
                var streamReader = new StreamReader(decompressor);
                var xml = streamReader.ReadToEnd();

                // Closing the reader also closes the gzip stream and the memory stream under it.
                // The streams are not disposed if decompression throws.
                streamReader.Close();

                var document = new XmlDocument();
                document.LoadXml(xml);
                var reader = new CmDataReader(document, Enumerable.Empty<Type>());
                return reader.Source.ReadKnownObject<ExtensibleSequenceDataSurrogate>("ExtensibleData",
                    typeof (ExtensibleSequenceDataSurrogate), true);
            }
            return new ExtensibleSequenceDataSurrogate();
        }

        /// <summary>
        /// Serializes the specified extensible sequence data for persistence in the Data Vault.
        /// </summary>
        /// <param name="extensibleData">The additional extensible sequence data to serialize (e.g. extensible sequence columns).</param>
        /// <returns>Serialized form of the additional extensible sequence data (e.g. extensible sequence columns).</returns>
        public static byte[] SerializeExtensibleSequenceDataSurrogate(
            this ExtensibleSequenceDataSurrogate extensibleData)
        {
            // The guard is needed because this extension method can be called on a null reference.
            if (extensibleData == null) throw new ArgumentNullException("extensibleData");

            // Default data is stored as null, not as an empty blob, which saves space. The reader
            // treats null as default.
            if (extensibleData.IsDefault) return null;

            var cmDataWriter = new CmDataWriter();
            cmDataWriter.Target.WriteObject("ExtensibleData", extensibleData);
            var document = cmDataWriter.XmlDocument;
            var result = document.OuterXml;
            var memoryStream = new MemoryStream();
            var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress);
            var streamWriter = new StreamWriter(gZipStream);
            streamWriter.Write(result);
            // The writer must be closed before ToArray is called. Closing flushes the gzip footer,
            // and without it the bytes are truncated. ToArray still works on a closed
            // MemoryStream. The text is written in StreamWriter's default UTF-8 encoding, which
            // the StreamReader in the reader detects.
            streamWriter.Close();
            var bytes = memoryStream.ToArray();
            return bytes;
        }
    }
}
