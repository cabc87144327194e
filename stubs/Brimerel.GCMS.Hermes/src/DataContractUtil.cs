// Stands in for the GC vendor library's data contract helper (Brimerel.GCMS): objects to and from their
// data contract XML, as requests and replies of the instrument carry them.
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Brimerel.GCMS
{
    public static class DataContractUtil
    {
        public static string SerializeString(object data)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new DataContractSerializer(data.GetType()).WriteObject(writer, data);
            }
            return text.ToString();
        }

        public static T DeserializeString<T>(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }
    }
}
