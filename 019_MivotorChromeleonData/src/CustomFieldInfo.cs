using System;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>A custom field as a data vault query lists it: its names, value type and type collection.</summary>
	public class CustomFieldInfo : ICustomFieldInfo
	{
		public CustomFieldInfo(string mappingName, string shortName, string longName, ValueTypeId typeId, string typeCollectionId)
		{
			MappingName = mappingName;
			ShortName = shortName;
			LongName = longName;
			TypeId = typeId;
			TypeCollectionId = typeCollectionId;
		}

		public string MappingName { get; private set; }
		public string ShortName { get; private set; }
		public string LongName { get; private set; }
		public string TypeCollectionId { get; private set; }
		public ValueTypeId TypeId { get; private set; }
	}

	/// <summary>A value of a custom field as a data vault query lists it: the value and its text.</summary>
	public class CustomFieldValueInfo : ICustomFieldValueInfo
	{
		public CustomFieldValueInfo(Object value, String stringValue)
		{
			Value = value;
			StringValue = stringValue;
		}

		public Object Value { get; private set; }
		public String StringValue { get; private set; }
	}
}
