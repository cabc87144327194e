using System;
using System.Globalization;
using System.Xml;

namespace Mivotor.Common.Serialization.Cm6Legacy
{
    /// <summary>
    /// Reads the values of the XML that version 6 objects were saved as: a value is the attribute of
    /// that name, or else the text of the child element of that name. A value that is not there reads
    /// as null, 0, false or an empty Guid.
    /// </summary>
    public static class ReadXmlUtilities
    {
        public static string GetString(this XmlNode node, string name)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            XmlAttribute attribute = node.Attributes != null ? node.Attributes[name] : null;
            if (attribute != null)
            {
                return attribute.Value;
            }
            XmlNode child = node[name];
            return child != null ? child.InnerText : null;
        }

        public static int GetInt(this XmlNode node, string name)
        {
            string value = GetString(node, name);
            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static double GetDouble(this XmlNode node, string name)
        {
            string value = GetString(node, name);
            return string.IsNullOrEmpty(value) ? 0.0 : double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>A flag: "1" or "true" (any case) is true.</summary>
        public static bool GetBool(this XmlNode node, string name)
        {
            string value = GetString(node, name);
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            int number;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            return bool.Parse(value);
        }

        public static Guid GetGuid(this XmlNode node, string name)
        {
            string value = GetString(node, name);
            return string.IsNullOrEmpty(value) ? Guid.Empty : new Guid(value);
        }
    }
}
