using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// The internal standard types.
	/// </summary>
	public enum InternalStandardType
	{
		/// <summary>
		/// Undefined (unknown) value
		/// </summary>
		UnknownEnumValue = 0,

		/// <summary>
		/// Internal.
		/// </summary>
		Internal = 1,

		/// <summary>
		/// Internal/External.
		/// </summary>
		InternalExternal = 2,

		/// <summary>
		/// Variable Internal.
		/// </summary>
		VariableInternal = 3,

		/// <summary>
		/// Variable Internal/External.
		/// </summary>
		VariableInternalExternal = 4,

		// Names the processing method objects use; where an existing value means the same, the name stands for it.
		AreaRelativeRF = 5,
		HeightRelativeRF = 6,
		SurrogateAreaAbsoluteRF = 7,
		SurrogateHeightAbsoluteRF = 8
	}
}
