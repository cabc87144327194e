using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Writes objects into an XML document through its <see cref="Target"/>; <see cref="CmDataReader"/>
	/// reads them back.
	/// </summary>
	public class CmDataWriter
	{
		internal const string RootElement = "CmData";
		internal const string ObjectElement = "Object";

		private readonly CmSerializationConditions m_Conditions = new CmSerializationConditions();
		private readonly XmlSerializationTarget m_Target;

		public CmDataWriter() : this(new XmlDocument())
		{
		}

		/// <summary>Writes into <paramref name="document"/>, below its root element (added when it has none).</summary>
		public CmDataWriter(XmlDocument document)
		{
			XmlDocument = document;
			if (document.DocumentElement == null)
				document.AppendChild(document.CreateElement(RootElement));
			m_Target = new XmlSerializationTarget(document.DocumentElement, m_Conditions);
		}

		public XmlDocument XmlDocument { get; private set; }

		public ICmSerializationTarget Target
		{
			get { return m_Target; }
		}

		public ICmSerializationConditions Conditions
		{
			get { return m_Conditions; }
		}

		/// <summary>The XML of <paramref name="value"/> written as <paramref name="name"/>.</summary>
		public static string SerializeObjectToString(string name, object value)
		{
			var writer = new CmDataWriter();
			writer.Target.WriteObject(name, value);
			return writer.XmlDocument.OuterXml;
		}

		/// <summary>The gzip-compressed UTF-8 XML of <paramref name="value"/>.</summary>
		public static byte[] SerializeObjectToCompressedData(object value)
		{
			var xml = Encoding.UTF8.GetBytes(SerializeObjectToString(ObjectElement, value));
			using (var stream = new MemoryStream())
			{
				using (var zip = new GZipStream(stream, CompressionMode.Compress))
					zip.Write(xml, 0, xml.Length);
				return stream.ToArray();
			}
		}
	}
}
