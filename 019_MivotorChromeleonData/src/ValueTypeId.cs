namespace Mivotor.Chromeleon.Data
{
    using System;

    ///<summary>
    ///Value type identifiers for typed parameter values.
    ///</summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Obviously, these are not flags!")]
    public enum ValueTypeId
    {
        ///<summary>
        /// None - value not specified.
        ///</summary>
        None = 0,

        ///<summary>
        /// Any value object (not basic type!).
        ///</summary>
        Object = 1,

        ///<summary>
        /// Base type for any Enum and any numeric value (value = 2).
        ///</summary>
        TypeNumeric = 2,

        ///<summary>
        /// Base type for string values (value = 4).
        ///</summary>
        TypeString = 4,

        ///<summary>
        /// Base type for DateTime (value = 5).
        ///</summary>
        TypeDateTime = 5,

        ///<summary>
        /// Base type for NumericRange values (value = 7)
        ///</summary>
        TypeNumericRange = 7,

		///<summary>
		/// Base type for DateTimeOffset (value = 8).
		///</summary>
		TypeDateTimeOffset = 8,

        ///<summary>
        /// Unknown value (value = 9).
        ///</summary>
        UnknownEnumValue = 9,

        // The date-time type the UTC/local-times upgrade adds.
        DateTimeType = TypeDateTimeOffset,

        // The names the custom field and query code use for the stored types; Unknown asks for any type.
        Unknown = None,
        Double = TypeNumeric,
        Float = TypeNumeric,
        NumericValueType = TypeNumeric,
        String = TypeString,
        StringValueType = TypeString,
        DateTime = TypeDateTime,
        DateTimeValueType = TypeDateTime,
        // The names of the older data system's value lists.
        DoubleValueTypeId = TypeNumeric,
        StringValueTypeId = TypeString,
        TimeValueTypeId = TypeDateTime
	}
}
