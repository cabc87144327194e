// Stand-in for the PAL integration driver library: configuration packages exchanged with the
// device's editors, as named entries written to and read from a byte array.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ctc.Palplus.Integration.Driver.Scheduled;

namespace Ctc.Palplus.Integration.Driver.DataExchange
{
    public class ExchangeDataPackage
    {
        private readonly Dictionary<string, string> m_entries = new Dictionary<string, string>();

        public ExchangeDataPackage(string name)
        {
            Name = name ?? string.Empty;
        }

        public string Name { get; private set; }

        public IDictionary<string, string> Entries
        {
            get { return m_entries; }
        }

        public byte[] ToByteArray()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Name);
                writer.Write(m_entries.Count);
                foreach (KeyValuePair<string, string> entry in m_entries)
                {
                    writer.Write(entry.Key);
                    writer.Write(entry.Value ?? string.Empty);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static ExchangeDataPackage FromByteArray(byte[] data)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                ExchangeDataPackage package = new ExchangeDataPackage(reader.ReadString());
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();
                    package.m_entries[key] = reader.ReadString();
                }
                return package;
            }
        }
    }

    public static class PalPlusServiceExtension
    {
        /// <summary>
        /// The client configuration: one entry per tool, injector, wash station and tray (name to
        /// address).
        /// </summary>
        public static ExchangeDataPackage GetClientConfiguration(IPalPlusConfigurationService configurationService)
        {
            ExchangeDataPackage package = new ExchangeDataPackage("ClientConfiguration");
            foreach (string kind in new[] { "ITool", "IInjector", "IWashStation", "ITray" })
            {
                foreach (IModule module in configurationService.QueryModules(kind))
                {
                    package.Entries[module.Name] = module.Address.AbsoluteUri;
                }
            }
            return package;
        }
    }
}

namespace Ctc.Palplus.Integration.Driver.Controls
{
    using System.Xml;
    using Ctc.Palplus.Integration.Driver.DataExchange;

    /// <summary>The data of one of the device's editors (tray layout, syringe exchange).</summary>
    public class UserControlDataPacket : ExchangeDataPackage
    {
        public UserControlDataPacket(string name)
            : base(name)
        {
        }

        public XmlDocument ToXml()
        {
            XmlDocument xml = new XmlDocument();
            XmlElement root = xml.CreateElement("UserControlData");
            root.SetAttribute("Name", Name);
            foreach (KeyValuePair<string, string> entry in Entries)
            {
                XmlElement element = xml.CreateElement("Entry");
                element.SetAttribute("Key", entry.Key);
                element.InnerText = entry.Value;
                root.AppendChild(element);
            }
            xml.AppendChild(root);
            return xml;
        }

        public static UserControlDataPacket FromXml(XmlDocument xml)
        {
            UserControlDataPacket packet = new UserControlDataPacket(xml.DocumentElement.GetAttribute("Name"));
            foreach (XmlElement element in xml.DocumentElement.SelectNodes("Entry"))
            {
                packet.Entries[element.GetAttribute("Key")] = element.InnerText;
            }
            return packet;
        }

        /// <summary>The configuration of the editor that shows this packet.</summary>
        public T CreateConfiguration<T>() where T : ControlConfiguration, new()
        {
            return ControlConfiguration.Create<T>(this);
        }

        public static new UserControlDataPacket FromByteArray(byte[] data)
        {
            ExchangeDataPackage package = ExchangeDataPackage.FromByteArray(data);
            UserControlDataPacket packet = new UserControlDataPacket(package.Name);
            foreach (KeyValuePair<string, string> entry in package.Entries)
            {
                packet.Entries[entry.Key] = entry.Value;
            }
            return packet;
        }
    }

    public interface IUserControlsService
    {
        /// <summary>The method editor's configuration for a cycle, or null for an unknown cycle.</summary>
        ExchangeDataPackage GetMethodEditorConfigurationPacket(string cycleName);

        /// <summary>The method editor's configuration for a cycle, or null for an unknown cycle.</summary>
        Ctc.Palplus.Integration.Driver.Controls.MethodEditorConfigurations.MethodEditorConfiguration GetMethodEditorConfiguration(string cycleName);

        UserControlDataPacket GetTrayConfigurationPacket();

        UserControlDataPacket GetSyringeExchangeConfigurationPacket(Uri toolAddress);
    }
}

