using System;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Marks a class whose <see cref="CmDataMemberAttribute"/> fields and properties are written and read
	/// by <see cref="CmDataWriter"/> and <see cref="CmDataReader"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = false)]
	public sealed class CmDataContractAttribute : Attribute
	{
		/// <summary>The XML namespace of the project's data contracts.</summary>
		public const string CMNAMESPACE = "http://www.mivotor.com/namespaces/chromeleon";

		public CmDataContractAttribute()
		{
			SerializeDataMember = true;
			SerializeInherit = true;
		}

		public CmDataContractAttribute(string contractName) : this()
		{
			ContractName = contractName;
		}

		/// <summary>Name the type is stored under; the type's full name when not set.</summary>
		public string ContractName { get; set; }

		/// <summary>Name of a static method of the type returning the types (IEnumerable&lt;Type&gt;) its members may hold.</summary>
		public string KnownTypes { get; set; }

		/// <summary>false: the members are not written by reflection (the type writes itself through ICmSerializable).</summary>
		public bool SerializeDataMember { get; set; }

		/// <summary>false: members declared in base classes are not written.</summary>
		public bool SerializeInherit { get; set; }
	}
}
