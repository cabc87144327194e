using System;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Marks a field or property of a <see cref="CmDataContractAttribute"/> class as stored.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
	public sealed class CmDataMemberAttribute : Attribute
	{
		public CmDataMemberAttribute()
		{
		}

		public CmDataMemberAttribute(string memberName)
		{
			MemberName = memberName;
		}

		/// <summary>Name the member is stored under; the field or property name when not set.</summary>
		public string MemberName { get; set; }

		/// <summary>true: reading fails when the member is missing.</summary>
		public bool IsRequired { get; set; }

		/// <summary>A type the member's value may have (registered as known while reading).</summary>
		public Type KnownType { get; set; }

		/// <summary>The type the value is created as when reading; the member's declared type when not set.</summary>
		public Type SerializationType { get; set; }

		/// <summary>The type a stored value of unknown type is read as.</summary>
		public Type SerializeUnknownTypeAs { get; set; }

		/// <summary>
		/// Name of a define of the conditions (<see cref="ICmSerializationConditions"/>): the member is only
		/// written and read while it is defined, or, with a leading '!', while it is not.
		/// </summary>
		public string Condition { get; set; }
	}
}
