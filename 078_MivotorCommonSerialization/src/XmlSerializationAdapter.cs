using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Carries a data contract object through XML serialization (WCF messages, XmlSerializer): the object
	/// is written with <see cref="CmDataWriter"/> and read with <see cref="CmDataReader"/>.
	/// </summary>
	public class XmlSerializationAdapter<T> : IXmlSerializable
	{
		private const string DataObjectId = "DataObject";

		public XmlSerializationAdapter()
		{
		}

		public XmlSerializationAdapter(T dataObject)
		{
			DataObject = dataObject;
		}

		public T DataObject { get; set; }

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			var document = new XmlDocument();
			document.AppendChild(document.ReadNode(reader));
			DataObject = new CmDataReader(document, new[] { typeof(T) }).Source.ReadKnownObject<T>(DataObjectId, false);
		}

		public void WriteXml(XmlWriter writer)
		{
			var data = new CmDataWriter();
			data.Target.WriteObject(DataObjectId, DataObject);
			foreach (XmlNode node in data.XmlDocument.DocumentElement.ChildNodes)
				node.WriteTo(writer);
		}
	}

	/// <summary>
	/// Marks an operation parameter or return value that is sent as an <see cref="XmlSerializationAdapter{T}"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class XmlSerializationAdapterAttribute : Attribute
	{
	}
}
