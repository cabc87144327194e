using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Talrelor.Acquity.Common
{
    /// <summary>
    /// Reads and writes the XML the plug-ins exchange with the system: documents, values at paths,
    /// embedded XML resources and XmlSerializer objects.
    /// </summary>
    public class XmlHelper
    {
        public static readonly char[] SemicolonSep = { ';' };

        /// <summary>The text of an embedded resource of the assembly, or null when it has none of that name.</summary>
        public string GetXmlDataFromResource(Assembly assembly, string resourceName)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return null;
                }
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>The document element of the XML, or null when the text is no XML.</summary>
        public XmlNode CreateDocument(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                var doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(xml);
                return doc.DocumentElement;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        public XmlNode SelectSingleNode(string xml, string xpath)
        {
            XmlNode root = CreateDocument(xml);
            return root == null ? null : root.SelectSingleNode(xpath);
        }

        public XmlNodeList SelectNodes(string xml, string xpath)
        {
            return SelectNodes(CreateDocument(xml), xpath);
        }

        public XmlNodeList SelectNodes(XmlNode node, string xpath)
        {
            return node == null || string.IsNullOrEmpty(xpath) ? null : node.SelectNodes(xpath);
        }

        /// <summary>The text at the path (element text or attribute value), or null when nothing is there.</summary>
        public string GetStringValueFromNode(XmlNode node, string xpath)
        {
            if (node == null || string.IsNullOrEmpty(xpath))
            {
                return null;
            }
            XmlNode found = node.SelectSingleNode(xpath);
            return found == null ? null : found.InnerText;
        }

        public string GetStringValueFromNode(string xml, string xpath)
        {
            return GetStringValueFromNode(CreateDocument(xml), xpath);
        }

        public double? GetDoubleValueFromNode(string xml, string xpath)
        {
            return ConversionHelper.ConvertStrToDouble(GetStringValueFromNode(xml, xpath));
        }

        /// <summary>The attributes of the document element.</summary>
        public XmlAttributeCollection GetAttributeValues(string xml)
        {
            XmlNode root = CreateDocument(xml);
            return root == null ? null : root.Attributes;
        }

        /// <summary>The XML with the given attributes set on its document element.</summary>
        public string SetAttributeValues(string xml, XmlAttributeCollection attributes)
        {
            XmlNode root = CreateDocument(xml);
            if (root == null || attributes == null)
            {
                return xml;
            }
            foreach (XmlAttribute attribute in attributes)
            {
                ((XmlElement)root).SetAttribute(attribute.Name, attribute.Value);
            }
            return root.OuterXml;
        }

        public T Deserialize<T>(string xml) where T : class
        {
            return XmlSerializerDeserializer.Deserialize<T>(xml);
        }

        public string Serialize<T>(T value)
        {
            return XmlSerializerDeserializer.Serialize(value);
        }
    }

    public static class XmlSerializerDeserializer
    {
        public static T Deserialize<T>(string xml) where T : class
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>The object as XML without declaration or namespaces.</summary>
        public static string Serialize<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            var names = new XmlSerializerNamespaces();
            names.Add(string.Empty, string.Empty);
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(writer, value, names);
            }
            return text.ToString();
        }
    }

    public static class ConversionHelper
    {
        /// <summary>The number in the text (invariant culture), or null.</summary>
        public static double? ConvertStrToDouble(string value)
        {
            double result;
            if (value != null && double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return null;
        }

        /// <summary>True for true/on/yes/1, false for false/off/no/0, null otherwise.</summary>
        public static bool? ConvertStrToBoolean(string value)
        {
            switch (value == null ? null : value.Trim().ToLowerInvariant())
            {
                case "true":
                case "on":
                case "yes":
                case "1":
                    return true;
                case "false":
                case "off":
                case "no":
                case "0":
                    return false;
                default:
                    return null;
            }
        }
    }

    /// <summary>Conversions of the system's raw data (little-endian).</summary>
    public static class DataConversion
    {
        public static float BytesToFloat32(byte[] buffer, int index)
        {
            return BitConverter.ToSingle(buffer, index);
        }

        public static int BytesToUInt16(byte[] buffer, int index)
        {
            return BitConverter.ToUInt16(buffer, index);
        }

        /// <summary>Rounded to the nearest int and limited to the int range.</summary>
        public static int ConvertDoubleToInt(double value)
        {
            if (double.IsNaN(value))
            {
                return 0;
            }
            return (int)Math.Round(Math.Max(int.MinValue, Math.Min(int.MaxValue, value)));
        }

        public static int ConvertDoubleToInt(double? value)
        {
            return value.HasValue ? ConvertDoubleToInt(value.Value) : 0;
        }
    }
}
