namespace Mivotor.Chromeleon.Data
{
	using System.ComponentModel;
	using Mivotor.Chromeleon.Data.Configuration;
	using Mivotor.Chromeleon.Data.Interfaces.Resources;
	using Mivotor.Common.Utilities;

	/// <summary>
	/// Supported comparison operators for test conditions.
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionConverter))]
	public enum TestConditionComparisonOperator
	{
		///<summary>
		/// Value equal to constant.
		///</summary>
		[ResourceDescription("Equal", typeof(Enums))]		
		Equal,

		///<summary>
		/// Value not equal to constant.
		///</summary>
		[ResourceDescription("NotEqual", typeof(Enums))]		
		NotEqual,

		///<summary>
		/// Value smaller or equals than constant.
		///</summary>
		[ResourceDescription("LessEqual", typeof(Enums))]		
		LessEqual,

		///<summary>
		/// Value smaller than constant.
		///</summary>
		[ResourceDescription("Less", typeof(Enums))]		
		Less,

		///<summary>
		/// Value greater or equal than constant.
		///</summary>
		[ResourceDescription("GreaterEqual", typeof(Enums))]		
		GreaterEqual,

		///<summary>
		/// Value greater than constant.
		///</summary>
		[ResourceDescription("Greater", typeof(Enums))]		
		Greater,

		///<summary>
		/// Value contains constant.
		///</summary>
		[ResourceDescription("Contains", typeof(Enums))]		
		Contains,

		///<summary>
		/// Value doesn't contain constant.
		///</summary>
		[ResourceDescription("NotContain", typeof(Enums))]		
		NotContain,

		///<summary>
		/// Value starts with constant.
		///</summary>
		[ResourceDescription("StartsWith", typeof(Enums))]		
		StartsWith,

		///<summary>
		/// Value doesn't start with constant.
		///</summary>
		[ResourceDescription("NotStartWith", typeof(Enums))]		
		NotStartWith,

		///<summary>
		/// Value ends with constant.
		///</summary>
		[ResourceDescription("EndsWith", typeof(Enums))]		
		EndsWith,

		///<summary>
		/// Value doesn't end with constant.
		///</summary>
		[ResourceDescription("NotEndWith", typeof(Enums))]		
		NotEndWith,

		///<summary>
		/// Value in range.
		///</summary>
		[ResourceDescription("Between", typeof(Enums))]		
		Between,

		///<summary>
		/// Value not in range.
		///</summary>
		[ResourceDescription("NotBetween", typeof(Enums))]		
		NotBetween,

		///<summary>
		/// Unknown value.
		///</summary>
		UnknownEnumValue,

		// Names the processing method objects use; where an existing value means the same, the name stands for it.
		NonEqual = NotEqual,
		LessOrEqual = LessEqual,
		GreaterOrEqual = GreaterEqual,
		DoesNotContain = NotContain,
		IsBetween = Between,
		IsNotBetween = NotBetween
	}
}
