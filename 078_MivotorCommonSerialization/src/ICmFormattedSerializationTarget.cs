using System;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Takes the readable (displayed) form of objects (see <see cref="ICmFormattedSerializable.WriteTo"/>):
	/// properties with display names, yes/no flags and nested objects.
	/// </summary>
	public interface ICmFormattedSerializationTarget
	{
		ICmSerializationConditions Conditions { get; }

		/// <summary>Adds a nested object shown as <paramref name="displayName"/>.</summary>
		ICmFormattedSerializationTarget AddSubObject(string displayName, string typeName = null, string objectId = null);

		/// <summary>As <see cref="AddSubObject"/> for a name that is shown as it is (never translated).</summary>
		ICmFormattedSerializationTarget AddSubObjectNotLocalizable(string displayName, string typeName, string objectId = null);

		/// <summary>Adds a nested target named <paramref name="name"/>.</summary>
		ICmFormattedSerializationTarget AddSubTarget(string name);

		void WriteProperty(string displayName, object value, string propertyId = null);

		void WriteProperty(string displayName, string description, string propertyId, string value);

		void WritePropertyNotLocalizable(string displayName, object value, string propertyId = null);

		void WriteYesNo(string displayName, bool value);

		/// <summary>Writes <paramref name="value"/> when <paramref name="flag"/> is set, else "no".</summary>
		void WriteValueOrNo(string displayName, bool flag, object value);

		/// <summary>Writes a hash in place of a value that must not be shown (a password).</summary>
		void WriteHashValue(string displayName, long hash);

		void WriteObject(string displayName, object value, string typeName = null, string objectId = null);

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

		void WriteXmlData(string name, string xmlData);

		void WriteXmlData(string name, XmlReader reader);
	}
}
