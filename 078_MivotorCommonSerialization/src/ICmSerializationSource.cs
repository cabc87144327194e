using System;
using System.Collections.Generic;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Named stored values an object reads itself from (see <see cref="ICmSerializable.ReadFrom"/>).
	/// Each Read method with <c>required</c> throws <see cref="CmSerializationException"/> when the
	/// value is missing and <c>required</c> is true; otherwise it returns whether the value was there.
	/// </summary>
	public interface ICmSerializationSource
	{
		/// <summary>Name this source is stored under.</summary>
		string Name { get; }

		ICmSerializationConditions Conditions { get; }

		/// <summary>The nested sources, in stored order.</summary>
		IEnumerable<ICmSerializationSource> SubSources { get; }

		/// <summary>The nested source <paramref name="name"/>; null when it is missing and not required.</summary>
		ICmSerializationSource GetSubSource(string name, bool required = true);

		/// <summary>Lets stored objects of <paramref name="type"/> be created by name.</summary>
		void RegisterKnownObject(Type type);

		/// <summary>Whether the value <paramref name="name"/> is stored as null (false when it is missing).</summary>
		bool IsNull(string name, bool required);

		bool ReadString(string name, out string value, bool required = true);

		bool ReadBoolean(string name, out bool value, bool required = true);

		bool ReadInteger(string name, out int value, bool required = true);

		bool ReadDouble(string name, out double value, bool required = true);

		bool ReadDecimal(string name, out decimal value, bool required = true);

		bool ReadGuid(string name, out Guid value, bool required = true);

		bool ReadDateTime(string name, out DateTime value, bool required = true);

		bool ReadDateTimeOffset(string name, out DateTimeOffset value, bool required = true);

		bool ReadUri(string name, out Uri value, bool required = true);

		/// <summary>Reads XML written by <see cref="ICmSerializationTarget.WriteXmlData(string,string)"/>.</summary>
		bool ReadXmlData(string name, out string xmlData, bool required);

		/// <summary>Copies XML written by <see cref="ICmSerializationTarget.WriteXmlData(string,string)"/> to <paramref name="writer"/>.</summary>
		bool ReadXmlData(string name, XmlWriter writer, bool required);

		/// <summary>Reads an object, created as the stored type (a known type) or as <typeparamref name="T"/>.</summary>
		T ReadKnownObject<T>(string name, bool required = true);

		bool ReadKnownObject<T>(string name, out T value, bool required);

		/// <summary>As <see cref="ReadKnownObject{T}(string,bool)"/>; a stored type that is not known is read as <paramref name="unknownTypeAs"/>.</summary>
		T ReadKnownObject<T>(string name, Type unknownTypeAs, bool required);

		/// <summary>Reads an object of a stored known type into <paramref name="value"/>; it stays when missing.</summary>
		bool ReadKnownObject(string name, ref object value, bool required);

		/// <summary>Reads an object as <paramref name="type"/> into <paramref name="value"/>; it stays when missing.</summary>
		bool ReadKnownObject(string name, ref object value, Type type, bool required);

		/// <summary>Reads an optional object; <paramref name="defaultValue"/> when it is missing.</summary>
		T TryReadKnownObject<T>(string name, T defaultValue);

		/// <summary>Same as <see cref="ReadKnownObject{T}(string,bool)"/>.</summary>
		T ReadObject<T>(string name, bool required);

		/// <summary>
		/// Reads an object into <paramref name="obj"/> when it can take the data (a contract, an
		/// <see cref="ICmSerializable"/> or a collection), else as a new object. Returns the object read,
		/// or <paramref name="obj"/> when it is missing.
		/// </summary>
		T ReadObject<T>(string name, T obj, bool required = true);

		/// <summary>As <see cref="ReadObject{T}(string,T,bool)"/>; <paramref name="dataObject"/> is <paramref name="obj"/> when missing.</summary>
		bool ReadObject<T>(string name, T obj, bool required, out T dataObject);

		/// <summary>As <see cref="ReadObject{T}(string,T,bool,out T)"/> for an optional object.</summary>
		bool ReadObject<T>(string name, T obj, out T dataObject);
	}
}
