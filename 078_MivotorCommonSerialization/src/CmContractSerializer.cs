/*
 * Converts object graphs to and from XML elements by reflection, with WriteValue and ReadValue as
 * mirrored entry points that recurse into every member, item, key and value. Both paths test a
 * value's kind in the same order: text for simple values, then ICmSerializable, data contract and
 * collection. Member lists per type are built once from CmDataMemberAttribute fields and
 * properties and kept in a shared, locked cache. Conditions and known types come from the caller's
 * target or source. Unrecognized child elements of extensible objects are kept on read and
 * appended again on write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Writes values into XML elements and reads them back: simple values as text, collections as
	/// "Item" elements, <see cref="ICmSerializable"/> objects through their own methods and data contracts
	/// through their <see cref="CmDataMemberAttribute"/> members (a contract that is also
	/// <see cref="ICmSerializable"/>: its members, then what its own methods add). An element of an object carries the
	/// object's stored type name in the "type" attribute, a null value the attribute null="true".
	/// </summary>
	internal static class CmContractSerializer
	{
		/// <summary>
		/// Written only where a value's type differs from the declared type, so a reader falls back
		/// to the declared type when the attribute is absent.
		/// </summary>
		internal const string TypeAttribute = "type";
		/// <summary>
		/// ReadValue returns null for such an element before it looks at any type, so a null needs
		/// no type attribute.
		/// </summary>
		internal const string NullAttribute = "null";
		internal const string ItemElement = "Item";
		private const string KeyElement = "Key";
		private const string ValueElement = "Value";
		/// <summary>
		/// DeclaredOnly limits each lookup to one class, because GetMembers walks the base chain
		/// itself and would otherwise add inherited members again.
		/// </summary>
		private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		#region type names

		/// <summary>
		/// ResolveType and StoredTypeFits compare stored names against this same result, so
		/// ContractName, when set, replaces the CLR full name on both sides.
		/// </summary>
		internal static string GetStoredTypeName(Type type)
		{
			var contract = GetContract(type);
			return contract != null && !string.IsNullOrEmpty(contract.ContractName) ? contract.ContractName : type.FullName;
		}

		/// <summary>
		/// Inherit is false, so only the attribute on this exact class counts; IsContract and
		/// GetMembers walk the base classes themselves.
		/// </summary>
		internal static CmDataContractAttribute GetContract(Type type)
		{
			return (CmDataContractAttribute)Attribute.GetCustomAttribute(type, typeof(CmDataContractAttribute), false);
		}

		/// <summary>Whether <paramref name="type"/> or one of its base classes is a data contract.</summary>
		internal static bool IsContract(Type type)
		{
			// A class derived from a contract counts as one even without its own attribute, so it
			// goes through WriteMembers and ReadMembers.
			for (var current = type; current != null; current = current.BaseType)
				if (GetContract(current) != null)
					return true;
			return false;
		}

		/// <summary>The types a contract names through its KnownTypes method.</summary>
		internal static IEnumerable<Type> GetContractKnownTypes(Type type)
		{
			var contract = GetContract(type);
			if (contract == null || string.IsNullOrEmpty(contract.KnownTypes))
				return Enumerable.Empty<Type>();
			// The method must be static and parameterless, public or not.
			var method = type.GetMethod(contract.KnownTypes, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method == null)
				throw new CmSerializationException(string.Format(CultureInfo.InvariantCulture, "Known types method '{0}' of '{1}' not found.", contract.KnownTypes, type.FullName));
			// A null result counts as no known types.
			return (IEnumerable<Type>)method.Invoke(null, null) ?? Enumerable.Empty<Type>();
		}

		#endregion

		#region writing

		/// <param name="declaredType">The type a reader expects; the element names the value's type only when it differs.</param>
		internal static void WriteValue(XmlElement element, object value, CmSerializationConditions conditions, Type declaredType = null)
		{
			// Only the null attribute is written, with no type and no text.
			if (value == null)
			{
				element.SetAttribute(NullAttribute, "true");
				return;
			}
			var type = value.GetType();
			string text;
			// Simple values are checked first, so a string or byte array is never handled as an
			// IEnumerable further down.
			if (TryFormatSimple(value, out text))
			{
				// A simple value names its type only where the reader expects another (e.g. object).
				if (declaredType != null && declaredType != type)
					element.SetAttribute(TypeAttribute, GetStoredTypeName(type));
				element.InnerText = text;
				return;
			}
			// With declaredType left null, as by default, every complex value names its type.
			if (type != declaredType)
				element.SetAttribute(TypeAttribute, GetStoredTypeName(type));
			var serializable = value as ICmSerializable;
			if (serializable != null)
			{
				// A data contract that also writes itself: its members first, then what its own method adds.
				if (IsContract(type))
					WriteMembers(element, value, conditions, false);
				serializable.WriteTo(new XmlSerializationTarget(element, conditions));
				return;
			}
			if (IsContract(type))
			{
				WriteMembers(element, value, conditions);
				// A list that is a data contract keeps its items as well, after its members.
				var contractList = value as IList;
				if (contractList != null)
				{
					// The item type comes from the IEnumerable<T> the type implements, or object
					// for a non-generic list, so items of exactly that type carry no type
					// attribute.
					var contractItemType = (GetGenericArguments(type, typeof(IEnumerable<>)) ?? new[] { typeof(object) })[0];
					foreach (var itemValue in contractList)
						WriteValue(AppendElement(element, ItemElement), itemValue, conditions, contractItemType);
				}
				return;
			}
			var dictionary = value as IDictionary;
			if (dictionary != null)
			{
				// A non-generic IDictionary falls back to object keys and values, so every key and
				// value names its own type.
				var entryTypes = GetGenericArguments(type, typeof(IDictionary<,>)) ?? new[] { typeof(object), typeof(object) };
				foreach (DictionaryEntry entry in dictionary)
				{
					var item = AppendElement(element, ItemElement);
					WriteValue(AppendElement(item, KeyElement), entry.Key, conditions, entryTypes[0]);
					WriteValue(AppendElement(item, ValueElement), entry.Value, conditions, entryTypes[1]);
				}
				return;
			}
			var enumerable = value as IEnumerable;
			if (enumerable != null)
			{
				// For example, an int[] holding 1 and 2 becomes two Item elements with the texts 1
				// and 2 and no type attribute, since int is the element type.
				var itemType = type.IsArray ? type.GetElementType() : (GetGenericArguments(type, typeof(IEnumerable<>)) ?? new[] { typeof(object) })[0];
				foreach (var itemValue in enumerable)
					WriteValue(AppendElement(element, ItemElement), itemValue, conditions, itemType);
				return;
			}
			// Reached for any other object, such as a plain class with no contract attribute.
			throw new CmSerializationException(string.Format(CultureInfo.InvariantCulture, "Type '{0}' is neither a data contract nor ICmSerializable.", type.FullName));
		}

		private static void WriteMembers(XmlElement element, object value, CmSerializationConditions conditions, bool extensionData = true)
		{
			// Members come in GetMembers order: the type's own first, then its base classes
			// upward, fields before properties within each class.
			foreach (var member in GetMembers(value.GetType()))
			{
				// Members whose condition does not hold are left out entirely; ReadMembers skips
				// the same members before it checks IsRequired.
				if (!conditions.Holds(member.Attribute.Condition))
					continue;
				// SerializationType, when given, acts as the declared type, so a value of exactly
				// that type is written without a type attribute.
				WriteValue(AppendElement(element, member.Name), member.GetValue(value), conditions, member.Attribute.SerializationType ?? member.Type);
			}
			var extensible = value as ICmExtensibleDataObject;
			// Stored unknown elements are imported into this document, as they belong to the one
			// they were read from, and are appended after the known members.
			if (extensionData && extensible != null && extensible.ExtensionData != null)
			{
				foreach (var unknown in extensible.ExtensionData.Members)
					element.AppendChild(element.OwnerDocument.ImportNode(unknown, true));
			}
		}

		internal static XmlElement AppendElement(XmlElement parent, string name)
		{
			// EncodeLocalName escapes names that are not valid XML names; FindChild encodes and
			// ReadMembers decodes the same way, so the names match.
			var element = parent.OwnerDocument.CreateElement(XmlConvert.EncodeLocalName(name));
			parent.AppendChild(element);
			return element;
		}

		internal static bool TryFormatSimple(object value, out string text)
		{
			// The type list here matches IsSimple and ParseSimple; a value of any other type
			// returns false with null text.
			text = null;
			if (value is string) text = (string)value;
			else if (value is bool) text = XmlConvert.ToString((bool)value);
			else if (value is Enum) text = value.ToString();
			else if (value is Guid) text = XmlConvert.ToString((Guid)value);
			else if (value is DateTime) text = XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
			else if (value is DateTimeOffset) text = XmlConvert.ToString((DateTimeOffset)value);
			else if (value is TimeSpan) text = XmlConvert.ToString((TimeSpan)value);
			else if (value is Uri) text = ((Uri)value).OriginalString;
			else if (value is byte[]) text = Convert.ToBase64String((byte[])value);
			else if (value is Version) text = value.ToString();
			// Numbers with a fraction are written so that they read back the same (double.MaxValue too).
			else if (value is double) text = ((double)value).ToString("R", CultureInfo.InvariantCulture);
			else if (value is float) text = ((float)value).ToString("R", CultureInfo.InvariantCulture);
			else if (value is char || value.GetType().IsPrimitive || value is decimal) text = Convert.ToString(value, CultureInfo.InvariantCulture);
			return text != null;
		}

		#endregion

		#region reading

		internal static bool IsNullElement(XmlElement element)
		{
			return element.GetAttribute(NullAttribute) == "true";
		}

		/// <summary>
		/// Reads the value of <paramref name="element"/> as <paramref name="declaredType"/> (or the stored
		/// type), into <paramref name="existing"/> where that can take the data.
		/// </summary>
		internal static object ReadValue(XmlElement element, Type declaredType, object existing, XmlSerializationSource context, Type unknownTypeAs = null)
		{
			// The null check comes before any type lookup.
			if (IsNullElement(element))
				return null;
			// An object that reads itself takes the data where the stored object is none the reader expects.
			var type = existing is ICmSerializable && !StoredTypeFits(element, declaredType, context)
				? existing.GetType()
				: ResolveType(element, declaredType, context, unknownTypeAs);
			// Where nothing names the type (a user profile's setting keeps its value without the type its wrapper
			// bore), an object read into is read as its own type.
			if (type == typeof(object) && existing != null)
				type = existing.GetType();
			// A list stored with the type of its objects (List<Entry>) is read into the declared list of a
			// type they implement (List<IEntry>).
			var storedItemTypes = GetGenericArguments(type, typeof(IEnumerable<>));
			// This applies only when both types are enumerable and the stored type does not fit.
			// For example, stored List<Entry> and declared List<IEntry> give List<IEntry>, and the
			// items are read as Entry below. In every other case storedItemTypes is reset to null.
			if (declaredType != null && !declaredType.IsAssignableFrom(type) && storedItemTypes != null && GetGenericArguments(declaredType, typeof(IEnumerable<>)) != null)
				type = declaredType;
			else
				storedItemTypes = null;
			// Nullable<int> is read as int; the boxed int can then be assigned to the nullable
			// member.
			var underlying = Nullable.GetUnderlyingType(type) ?? type;
			if (IsSimple(underlying))
				return ParseSimple(element.InnerText, underlying);
			// An existing object of another type is dropped, so a new instance is created rather
			// than filling the wrong type.
			if (existing != null && !type.IsInstanceOfType(existing))
				existing = null;
			if (typeof(ICmSerializable).IsAssignableFrom(type))
			{
				// Reads into the existing object when it fits, so members without a setter can
				// still be filled in place.
				var serializable = (ICmSerializable)(existing ?? CreateInstance(type));
				if (IsContract(type))
					ReadMembers(element, serializable, context, false);
				serializable.ReadFrom(context.CreateSubSource(element));
				return serializable;
			}
			if (IsContract(type))
			{
				var instance = existing ?? CreateInstance(type);
				ReadMembers(element, instance, context);
				var contractList = instance as IList;
				if (contractList != null)
				{
					var contractItemType = (GetGenericArguments(type, typeof(IEnumerable<>)) ?? new[] { typeof(object) })[0];
					// Items replace whatever the existing list held; they are not appended to it.
					contractList.Clear();
					foreach (var item in ReadItems(element, contractItemType, context))
						contractList.Add(item);
				}
				return instance;
			}
			if (type.IsArray)
			{
				var elementType = type.GetElementType();
				var items = ReadItems(element, elementType, context);
				// Arrays are always new and sized to the Item count; an existing array is not
				// reused.
				var array = Array.CreateInstance(elementType, items.Count);
				items.CopyTo(array, 0);
				return array;
			}
			var dictionaryTypes = GetGenericArguments(type, typeof(IDictionary<,>));
			if (dictionaryTypes != null)
			{
				// An interface type such as IDictionary<string,int> is created as
				// Dictionary<string,int>. Keys and values are read without an existing object.
				var dictionary = (IDictionary)(existing ?? CreateInstance(type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(dictionaryTypes) : type));
				dictionary.Clear();
				foreach (var item in ChildElements(element).Where(e => e.LocalName == ItemElement))
				{
					var key = ReadValue(FindChild(item, KeyElement), dictionaryTypes[0], null, context);
					// The indexer is used, so a repeated key keeps its last value.
					dictionary[key] = ReadValue(FindChild(item, ValueElement), dictionaryTypes[1], null, context);
				}
				return dictionary;
			}
			var itemTypes = GetGenericArguments(type, typeof(IEnumerable<>));
			// This also covers a non-generic IList, whose items are read as object and therefore
			// need their own type attributes, as WriteValue writes them.
			if (itemTypes != null || typeof(IList).IsAssignableFrom(type))
			{
				var itemType = itemTypes != null ? itemTypes[0] : typeof(object);
				// Interface types such as IList<T> or IEnumerable<T> are created as List<T>.
				var list = (IList)(existing as IList ?? CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type));
				list.Clear();
				// After the redirect above, items are read as the stored item type, so each one is
				// created as that class.
				foreach (var item in ReadItems(element, storedItemTypes != null ? storedItemTypes[0] : itemType, context))
					list.Add(item);
				return list;
			}
			throw new CmSerializationException(string.Format(CultureInfo.InvariantCulture, "Type '{0}' of '{1}' is neither a data contract nor ICmSerializable.", type.FullName, element.LocalName));
		}

		/// <summary>
		/// Only children named Item are read, so the member elements of a contract list are
		/// skipped. Each item is read without an existing object and is therefore newly created.
		/// </summary>
		private static IList ReadItems(XmlElement element, Type itemType, XmlSerializationSource context)
		{
			var items = new ArrayList();
			foreach (var item in ChildElements(element).Where(e => e.LocalName == ItemElement))
				items.Add(ReadValue(item, itemType, null, context));
			return items;
		}

		private static void ReadMembers(XmlElement element, object instance, XmlSerializationSource context, bool extensionData = true)
		{
			// Every member name is recorded, even skipped or absent ones, so elements of members
			// excluded by conditions are not taken as extension data.
			var known = new HashSet<string>();
			foreach (var member in GetMembers(instance.GetType()))
			{
				known.Add(member.Name);
				if (!context.ConditionSet.Holds(member.Attribute.Condition))
					continue;
				var child = FindChild(element, member.Name);
				// A missing element leaves the member's current value unchanged unless the member
				// is required.
				if (child == null)
				{
					if (member.Attribute.IsRequired)
						throw new CmSerializationException(string.Format(CultureInfo.InvariantCulture, "Required member '{0}' of '{1}' is missing.", member.Name, instance.GetType().FullName));
					continue;
				}
				// The type is registered with the source before the child is read, so it is
				// registered ahead of type resolution.
				if (member.Attribute.KnownType != null)
					context.RegisterKnownObject(member.Attribute.KnownType);
				// The current value is passed in so that objects and collections can be filled in
				// place.
				var current = member.GetValue(instance);
				var value = ReadValue(child, member.Attribute.SerializationType ?? member.Type, current, context, member.Attribute.SerializeUnknownTypeAs);
				// A get-only member accepts the result only when ReadValue filled and returned the
				// existing object; a new object it cannot store throws.
				if (member.CanSet)
					member.SetValue(instance, value);
				else if (!ReferenceEquals(value, current))
					throw new CmSerializationException(string.Format(CultureInfo.InvariantCulture, "Member '{0}' of '{1}' cannot be set.", member.Name, instance.GetType().FullName));
			}
			var extensible = instance as ICmExtensibleDataObject;
			if (extensionData && extensible != null)
			{
				// Elements are matched by their decoded names and deep-cloned, so each kept
				// element is a copy detached from the source tree.
				var unknown = ChildElements(element).Where(e => !known.Contains(XmlConvert.DecodeName(e.LocalName))).ToList();
				// ExtensionData is replaced only when some unknown element exists; otherwise its
				// previous value stays.
				if (unknown.Count > 0)
				{
					var data = new CmExtensionDataObject();
					foreach (var e in unknown)
						data.Members.Add((XmlElement)e.CloneNode(true));
					extensible.ExtensionData = data;
				}
			}
		}

		/// <summary>Whether the element names no type, or a known type the declared type takes.</summary>
		private static bool StoredTypeFits(XmlElement element, Type declaredType, XmlSerializationSource context)
		{
			var typeName = element.GetAttribute(TypeAttribute);
			if (string.IsNullOrEmpty(typeName) || declaredType == null || GetStoredTypeName(declaredType) == typeName)
				return true;
			// A name the source cannot resolve counts as not fitting, so ReadValue reads into the
			// existing ICmSerializable object instead.
			var type = context.FindKnownType(typeName);
			return type != null && declaredType.IsAssignableFrom(type);
		}

		private static Type ResolveType(XmlElement element, Type declaredType, XmlSerializationSource context, Type unknownTypeAs)
		{
			var typeName = element.GetAttribute(TypeAttribute);
			// With no type attribute and no declared type the value reads as string; for example,
			// a bare element with the text 5 gives "5".
			if (string.IsNullOrEmpty(typeName) || (declaredType != null && GetStoredTypeName(declaredType) == typeName))
				return declaredType ?? typeof(string);
			var type = context.FindKnownType(typeName);
			// A stored type that is not the declared one's (a client's type read by a server in the same process) is read as unknownTypeAs too.
			if ((type == null || (declaredType != null && !declaredType.IsAssignableFrom(type))) && unknownTypeAs != null)
				return unknownTypeAs;
			// An unresolved name with a concrete declared type other than object reads as the
			// declared type.
			if (type == null && declaredType != null && !declaredType.IsAbstract && declaredType != typeof(object))
				return declaredType;
			if (type == null)
				throw new CmSerializationException(string.Format(CultureInfo.InvariantCulture, "Stored type '{0}' of '{1}' is unknown.", typeName, element.LocalName));
			return type;
		}

		private static bool IsSimple(Type type)
		{
			// Char counts as primitive here, matching TryFormatSimple's last branch.
			return type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(decimal) || type == typeof(Guid)
				|| type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Uri)
				|| type == typeof(byte[]) || type == typeof(Version);
		}

		internal static object ParseSimple(string text, Type type)
		{
			// Parse errors of these four kinds are rewrapped as CmSerializationException naming
			// the text and the type; any other exception passes through.
			try
			{
				if (type == typeof(string)) return text;
				if (type == typeof(bool)) return XmlConvert.ToBoolean(text);
				if (type.IsEnum) return Enum.Parse(type, text);
				if (type == typeof(Guid)) return XmlConvert.ToGuid(text);
				if (type == typeof(DateTime)) return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
				if (type == typeof(DateTimeOffset)) return XmlConvert.ToDateTimeOffset(text);
				if (type == typeof(TimeSpan)) return XmlConvert.ToTimeSpan(text);
				if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
				if (type == typeof(byte[])) return Convert.FromBase64String(text);
				if (type == typeof(Version)) return new Version(text);
				// Uses the invariant culture like TryFormatSimple, so a double written with "R"
				// parses back to the same value.
				return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
			{
				throw new CmSerializationException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid {1}.", text, type.Name), e);
			}
		}

		private static object CreateInstance(Type type)
		{
			if (type.IsAbstract)
				throw new CmSerializationException(string.Format(CultureInfo.InvariantCulture, "Cannot create an instance of '{0}'.", type.FullName));
			var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			// Without a parameterless constructor the object is created uninitialized: no
			// constructor or field initializer runs, so only members read from the XML get values.
			return constructor != null ? constructor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
		}

		private static Type[] GetGenericArguments(Type type, Type genericInterface)
		{
			// The type itself is checked first, because GetInterfaces does not list an interface
			// type passed in directly, such as IEnumerable<int>.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == genericInterface)
				return type.GetGenericArguments();
			// The first match wins, so a type implementing IEnumerable<T> for two T gets whichever
			// GetInterfaces lists first.
			var found = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface);
			return found != null ? found.GetGenericArguments() : null;
		}

		internal static IEnumerable<XmlElement> ChildElements(XmlElement element)
		{
			// Text, comment and whitespace nodes are skipped.
			return element.ChildNodes.OfType<XmlElement>();
		}

		internal static XmlElement FindChild(XmlElement element, string name)
		{
			var localName = XmlConvert.EncodeLocalName(name);
			// Returns the first element with a matching local name, or null when there is none;
			// namespaces are ignored.
			return ChildElements(element).FirstOrDefault(e => e.LocalName == localName);
		}

		#endregion

		#region members

		/// <summary>
		/// AddMember sets exactly one of Field or Property, and the accessors below branch on which
		/// one it is.
		/// </summary>
		private sealed class DataMember
		{
			public string Name;
			public CmDataMemberAttribute Attribute;
			public Type Type;
			public FieldInfo Field;
			public PropertyInfo Property;

			public bool CanSet
			{
				// A property with a private setter also counts as settable.
				get { return Field != null || Property.GetSetMethod(true) != null; }
			}

			public object GetValue(object instance)
			{
				return Field != null ? Field.GetValue(instance) : Property.GetValue(instance, null);
			}

			public void SetValue(object instance, object value)
			{
				if (Field != null)
					Field.SetValue(instance, value);
				else
					Property.SetValue(instance, value, null);
			}
		}

		/// <summary>
		/// Shared by all threads and guarded by locking the dictionary itself; entries are never
		/// removed.
		/// </summary>
		private static readonly Dictionary<Type, List<DataMember>> s_Members = new Dictionary<Type, List<DataMember>>();

		private static List<DataMember> GetMembers(Type type)
		{
			// The whole build runs under the lock, so concurrent first calls for one type build
			// its list only once.
			lock (s_Members)
			{
				List<DataMember> members;
				if (s_Members.TryGetValue(type, out members))
					return members;
				members = new List<DataMember>();
				for (var current = type; current != null && current != typeof(object); current = current.BaseType)
				{
					var contract = GetContract(current);
					// A contract with SerializeDataMember off contributes no members: on the type
					// itself it ends the walk with an empty list, and on a base class it skips
					// only that class.
					if (contract != null && !contract.SerializeDataMember)
					{
						if (current == type) break;
						continue;
					}
					foreach (var field in current.GetFields(MemberFlags))
						AddMember(members, field, field.FieldType, field, null);
					foreach (var property in current.GetProperties(MemberFlags))
						AddMember(members, property, property.PropertyType, null, property);
					// SerializeInherit off stops at this contract and leaves its base classes out.
					if (contract != null && !contract.SerializeInherit)
						break;
				}
				s_Members[type] = members;
				return members;
			}
		}

		private static void AddMember(List<DataMember> members, MemberInfo info, Type type, FieldInfo field, PropertyInfo property)
		{
			// Inherit is true, so an overriding property takes the attribute from its base
			// declaration.
			var attribute = (CmDataMemberAttribute)Attribute.GetCustomAttribute(info, typeof(CmDataMemberAttribute), true);
			if (attribute == null)
				return;
			members.Add(new DataMember
			{
				Name = string.IsNullOrEmpty(attribute.MemberName) ? info.Name : attribute.MemberName,
				Attribute = attribute,
				Type = type,
				Field = field,
				Property = property
			});
		}

		#endregion
	}
}
