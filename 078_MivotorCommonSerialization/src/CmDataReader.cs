using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Reads objects written by <see cref="CmDataWriter"/> from an XML document through its
	/// <see cref="Source"/>. Stored types are created from the known types given here, registered on the
	/// source or named by the contracts read, else from the loaded assemblies.
	/// </summary>
	public class CmDataReader
	{
		private readonly CmSerializationConditions m_Conditions = new CmSerializationConditions();
		private readonly XmlSerializationSource m_Source;

		public CmDataReader(XmlDocument document, IEnumerable<Type> extraTypes = null)
		{
			if (document == null || document.DocumentElement == null)
				throw new CmSerializationException("The document to read holds no data.");
			m_Source = new XmlSerializationSource(document.DocumentElement, m_Conditions, extraTypes);
		}

		public ICmSerializationSource Source
		{
			get { return m_Source; }
		}

		public ICmSerializationConditions Conditions
		{
			get { return m_Conditions; }
		}

		/// <summary>Reads the object <paramref name="name"/> from XML written by <see cref="CmDataWriter.SerializeObjectToString"/>.</summary>
		public static T DeserializeObjectFromString<T>(string name, string xml, bool required, IEnumerable<Type> knownTypes)
		{
			var document = new XmlDocument();
			document.LoadXml(xml);
			return new CmDataReader(document, knownTypes).Source.ReadKnownObject<T>(name, required);
		}

		/// <summary>Reads an object from data written by <see cref="CmDataWriter.SerializeObjectToCompressedData"/>.</summary>
		public static T DeserializeObjectFromCompressedData<T>(byte[] data)
		{
			var document = new XmlDocument();
			using (var zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
				document.Load(zip);
			return new CmDataReader(document, new[] { typeof(T) }).Source.ReadKnownObject<T>(CmDataWriter.ObjectElement, true);
		}
	}
}
