using System.ComponentModel;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Comparison operator to evaluate condition based on injection properties
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionConverter))]
	public enum InjectionPropertyComparisonOperator
	{
		/// <summary>
		/// Item Property Value is Greater than comparison
		/// </summary>
		[ResourceDescription("Greater", typeof(Enums))]
		Greater = 5,
		/// <summary>
		/// Item Property Value is Greater or Equal than comparison
		/// </summary>
		[ResourceDescription("GreaterEqual", typeof(Enums))]
		GreaterEqual = 4,
		/// <summary>
		/// Item Property Value is Less than comparison
		/// </summary>
		[ResourceDescription("Less", typeof(Enums))]
		Less = 3,
		/// <summary>
		/// Item Property Value is Less or Equal than comparison
		/// </summary>
		[ResourceDescription("LessEqual", typeof(Enums))]
		LessEqual = 2,
		/// <summary>
		/// Item Property Value is Not Equal comparison
		/// </summary>
		[ResourceDescription("NotEqual", typeof(Enums))]
		NotEqual = 1,
		/// <summary>
		/// Item Property Value is Equal comparison
		/// </summary>
		[ResourceDescription("Equal", typeof(Enums))]
		Equal = 0,
		/// <summary>
		/// Item Property Value Contains comparison
		/// </summary>
		[ResourceDescription("Contains", typeof(Enums))]
		Contains = 6,
		/// <summary>
		/// Item Property Value Not Contains comparison
		/// </summary>
		[ResourceDescription("NotContain", typeof(Enums))]
		NotContain = 7,
		/// <summary>
		/// Item Property Value Starts With comparison
		/// </summary>
		[ResourceDescription("StartsWith", typeof(Enums))]
		StartsWith = 8,
		/// <summary>
		/// Item Property Value Not Starts With comparison
		/// </summary>
		[ResourceDescription("NotStartWith", typeof(Enums))]
		NotStartWith = 9,
		/// <summary>
		/// Item Property Value Ends With comparison
		/// </summary>
		[ResourceDescription("EndsWith", typeof(Enums))]
		EndsWith = 10,
		/// <summary>
		/// Item Property Value Not Ends With comparison
		/// </summary>
		[ResourceDescription("NotEndWith", typeof(Enums))]
		NotEndWith = 11,
		/// <summary>
		/// Invalid value.
		/// </summary>
		UnknownEnumValue = 12,

		// Names the processing method objects use; where an existing value means the same, the name stands for it.
		NonEqual = NotEqual,
		LessOrEqual = LessEqual,
		GreaterOrEqual = GreaterEqual,
		LargerThan = Greater,
		DoesNotContain = NotContain,
		IsBetween = 13,
		IsNotBetween = 14
	}
} // Mivotor.Chromeleon.Data
