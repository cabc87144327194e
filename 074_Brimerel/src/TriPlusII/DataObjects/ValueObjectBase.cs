/*
 * Base class that gives data objects XML round-tripping. Serialize and Deserialize share one
 * XmlSerializer per runtime type, held in a static map. Serialize strips the XML declaration
 * unless asked to keep it, then removes empty self-closing elements. ToString returns that XML,
 * and FinalSerializer is a virtual hook that does nothing here.
 */
namespace Brimerel.TriPlusII.DataObjects
{
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Text.RegularExpressions;

    [Serializable]
    public class ValueObjectBase
    {
        static IDictionary m_SerializerMap = new Hashtable();

        private static XmlSerializer GetSerializerForType(Type type)
        {
            XmlSerializer serializer;

            // Lookup and insert happen under one lock, so concurrent callers create at most one
            // serializer per type.
            lock (m_SerializerMap)
            {
                serializer = (XmlSerializer)m_SerializerMap[type];

                if (serializer == null)
                {
                    serializer = new XmlSerializer(type);
                    m_SerializerMap[type] = serializer;
                }
            }


            return serializer;
        }

        public string Serialize()
        {
            return Serialize(false);
        }

        public string Serialize(bool includeXmlDirective)
        {
            string result = null;
            // The serializer is keyed on the runtime type, so a subclass is written with its own
            // XmlRoot name, not the base class's.
            XmlSerializer xmlSerializer = GetSerializerForType(this.GetType());

            StringWriter stringWriter = new StringWriter();

            xmlSerializer.Serialize(stringWriter, this);

            result = stringWriter.ToString();

            if (!includeXmlDirective)
            {
                // Drops everything up to and including the first "?>", which removes the XML
                // declaration.
                result = result.Substring(result.IndexOf("?>") + 2);
            }

            result = CleanEmptyTags(result);

            return result;
        }

        public static string CleanEmptyTags(string xml)
        {
            // Matches a self-closing element with no attributes plus any whitespace before it,
            // e.g. "\r\n  <Address />". Elements with attributes, such as xsi:nil ones, do not
            // match. Empty strings serialize as such tags, so after a reload the field keeps its
            // initializer value, e.g. Module.ID returns as the General_None text.
            Regex regex = new Regex(@"(\s)*<(\w)*(\s)*/>");

            return regex.Replace(xml, string.Empty);
        }

        public static object Deserialize(Type valueType, string xml)
        {
            XmlSerializer serializer = GetSerializerForType(valueType);

            StringReader stringReader = new StringReader(xml);

            return serializer.Deserialize(stringReader);
        }

        /// <summary>
        /// Because ToString serializes, string concatenation or a debugger display of these objects
        /// produces their full XML.
        /// </summary>
        public override string ToString()
        {
            return Serialize();
        }

        public virtual void FinalSerializer()
        {
        }
    }
}
