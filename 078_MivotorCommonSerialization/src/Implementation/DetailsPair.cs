using System.Xml;
using global::ProtoBuf;

namespace Mivotor.Common.Serialization.Implementation
{
	/// <summary>
	/// The readable trees (of <see cref="CmUnifiedDataWriter"/>) of an object before and after an operation,
	/// kept with audit trail records. It is written as protobuf with each tree as its XML text, from which
	/// <see cref="UpdateAfterDeserialization"/> builds the trees again (done when protobuf has read it).
	/// </summary>
	[ProtoContract]
	public class DetailsPair : IDetailsPair
	{
		[ProtoMember(1)]
		private string m_OriginalVersionXml;

		[ProtoMember(2)]
		private string m_ChangedVersionXml;

		public IBaseNode OriginalVersion { get; set; }

		public IBaseNode ChangedVersion { get; set; }

		/// <summary>Builds the trees from the XML text read.</summary>
		[ProtoAfterDeserialization]
		public void UpdateAfterDeserialization()
		{
			OriginalVersion = FromXml(m_OriginalVersionXml);
			ChangedVersion = FromXml(m_ChangedVersionXml);
		}

		[ProtoBeforeSerialization]
		private void BeforeSerialization()
		{
			m_OriginalVersionXml = ToXml(OriginalVersion);
			m_ChangedVersionXml = ToXml(ChangedVersion);
		}

		private static string ToXml(IBaseNode node)
		{
			return node == null ? null : ((UnifiedNode)node).Element.OuterXml;
		}

		private static IBaseNode FromXml(string xml)
		{
			if (xml == null)
				return null;
			var document = new XmlDocument();
			document.LoadXml(xml);
			return new UnifiedNode(document.DocumentElement);
		}
	}
}
