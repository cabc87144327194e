using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml.Serialization;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;

namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// General helpers shared by the data objects, views and the instrument host.
    /// </summary>
    public static class GenericUtilities
    {
        /// <summary>
        /// File extension of method templates.
        /// </summary>
        public const string TemplateExt = ".xml";

        /// <summary>
        /// The folder this assembly was loaded from.
        /// </summary>
        public static string StartupPath
        {
            get { return Path.GetDirectoryName(typeof(GenericUtilities).Assembly.Location); }
        }

        /// <summary>
        /// A deep copy of obj made by writing it to XML and reading it back, so every public field
        /// and property is copied and nothing is shared with the original.
        /// </summary>
        public static object Clone(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, obj);
                stream.Position = 0;
                return serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// The enum member named by value (case-sensitive); throws for an unknown name.
        /// </summary>
        public static T EnumParse<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// The display name of the device type: the RSH name, or the LS name for any other type.
        /// </summary>
        public static string GetDeviceName(eTriPlusType triPlusType)
        {
            return ResourceUtility.GetString(triPlusType == eTriPlusType.RSH ? ResourceKeys.General_DeviceName : ResourceKeys.General_DeviceName_LS);
        }

        /// <summary>
        /// Full path of a log file, kept beside this assembly.
        /// </summary>
        public static string GetLogFilePath(string fileName)
        {
            return Path.Combine(StartupPath, fileName);
        }

        /// <summary>
        /// Folder of the templates shipped for a working mode.
        /// </summary>
        public static string GetSystemTemplatePath(string workingMode)
        {
            return Path.Combine(StartupPath, "Templates", workingMode);
        }

        /// <summary>
        /// Folder of the user's own templates for a working mode.
        /// </summary>
        public static string GetUserTemplatePath(string workingMode)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TriPlusII", "Templates", workingMode);
        }

        /// <summary>
        /// The IPv4 addresses of all network interfaces that are up; masks receives the subnet
        /// mask of each address at the same index.
        /// </summary>
        public static List<IPAddress> GetAllNetworkIPAddresses(ref List<IPAddress> masks)
        {
            List<IPAddress> addresses = new List<IPAddress>();
            masks = new List<IPAddress>();
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation info in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    if (info.Address.AddressFamily == AddressFamily.InterNetwork && info.IPv4Mask != null)
                    {
                        addresses.Add(info.Address);
                        masks.Add(info.IPv4Mask);
                    }
                }
            }
            return addresses;
        }

        /// <summary>
        /// True when both addresses lie in the same subnet of the given mask.
        /// </summary>
        public static bool IsInSameSubnet(this IPAddress address, IPAddress other, IPAddress mask)
        {
            byte[] a = address.GetAddressBytes();
            byte[] b = other.GetAddressBytes();
            byte[] m = mask.GetAddressBytes();
            if (a.Length != b.Length || a.Length != m.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if ((a[i] & m[i]) != (b[i] & m[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
