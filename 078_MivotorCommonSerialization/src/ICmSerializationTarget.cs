using System;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Takes named values an object writes of itself (see <see cref="ICmSerializable.WriteTo"/>).
	/// </summary>
	public interface ICmSerializationTarget
	{
		ICmSerializationConditions Conditions { get; }

		/// <summary>Adds a nested target named <paramref name="name"/>.</summary>
		ICmSerializationTarget AddSubTarget(string name);

		/// <summary>The nested target <paramref name="name"/>; added when there is none yet.</summary>
		ICmSerializationTarget GetSubTarget(string name);

		/// <summary>The nested target <paramref name="name"/>; null when there is none.</summary>
		ICmSerializationTarget FindSubTarget(string name);

		/// <summary>Copies all of <paramref name="source"/> into this target, as a nested target of its name.</summary>
		void AppendSourceData(ICmSerializationSource source);

		void WriteNull(string name);

		void WriteString(string name, string value);

		void WriteBoolean(string name, bool value);

		void WriteInteger(string name, int value);

		void WriteDouble(string name, double value);

		void WriteDecimal(string name, decimal value);

		void WriteGuid(string name, Guid value);

		void WriteDateTime(string name, DateTime value);

		void WriteDateTimeOffset(string name, DateTimeOffset value);

		void WriteUri(string name, Uri value);

		/// <summary>Writes an XML fragment as it is.</summary>
		void WriteXmlData(string name, string xmlData);

		/// <summary>Writes the XML <paramref name="reader"/> reads as it is.</summary>
		void WriteXmlData(string name, XmlReader reader);

		/// <summary>
		/// Writes an object: an <see cref="ICmSerializable"/>, a data contract, a collection or a simple value,
		/// with its type when it is not a simple value.
		/// </summary>
		void WriteObject(string name, object value);
	}
}
