namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Xml.Linq;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Serialization.Implementation;
    using Mivotor.InstrumentServerInterfaces;

    /// <summary>
    /// The general properties of an instrument (or of the controller) as the configuration program hands them
    /// over: an XML element whose Acl element holds the serialized access control list and whose QueueSettings
    /// element tells how the instrument's queue works (AutomaticUpload="Never" or "AfterRun").
    /// </summary>
    internal class InstrumentProperties
    {
        /// <summary>The serialized access control list (null when the configuration has none).</summary>
        public string AclString { get; private set; }

        public QueueSettings QueueSettings { get; private set; } = new QueueSettings();

        /// <summary>Reads the properties from a configuration.</summary>
        public void FromString(string configuration)
        {
            XElement root = XElement.Parse(configuration);
            AclString = GeneralProperties.GetACL(configuration);
            XElement queue = root.Element("QueueSettings");
            var settings = new QueueSettings();
            string upload = queue == null ? null : (string)queue.Attribute("AutomaticUpload");
            if (!string.IsNullOrEmpty(upload))
                settings.AutomaticUpload = (AutomaticUploadOption)Enum.Parse(typeof(AutomaticUploadOption), upload);
            QueueSettings = settings;
        }
    }

    /// <summary>The properties all configurations share.</summary>
    internal static class GeneralProperties
    {
        /// <summary>The serialized access control list of a configuration (null when it has none).</summary>
        public static string GetACL(string configuration)
        {
            XElement acl = XElement.Parse(configuration).Element("Acl");
            return acl == null ? null : acl.Value;
        }
    }

    /// <summary>The changes of a configuration the configuration program saves into the audit trail.</summary>
    internal static class ConfigurationAuditTrailDetails
    {
        /// <summary>The changed properties: a DetailsPair in protocol buffers, LZMA-compressed (empty data: none).</summary>
        public static DetailsPair UncompressAndDeserialize(byte[] data)
        {
            if (data == null || data.Length == 0)
                return new DetailsPair();
            using (var input = new MemoryStream(data))
            using (var output = new MemoryStream())
            {
                new Mivotor.Common.CmLzma.LzmaDecompressor().Uncompress(input, output);
                DetailsPair pair = Mivotor.Common.Serialization.ProtoBuf.ProtoBufImpl.DeserializeFromMemory<DetailsPair>(output.ToArray());
                pair.UpdateAfterDeserialization();
                return pair;
            }
        }
    }
}
