using System.Collections.Generic;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// The stored members of an <see cref="ICmExtensibleDataObject"/> that its type does not declare.
	/// </summary>
	public sealed class CmExtensionDataObject
	{
		private readonly List<XmlElement> m_Members = new List<XmlElement>();

		internal IList<XmlElement> Members
		{
			get { return m_Members; }
		}
	}
}
