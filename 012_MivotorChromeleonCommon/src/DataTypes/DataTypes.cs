// The value type system of the data items: a type (IType) tells which values are allowed and how they
// are shown; a value (IValue) holds one value of its type. Types and values are data contracts, so
// field definitions and values are stored as they are.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>A definition of allowed values, as a custom field or property names it.</summary>
    public interface ITypeDefinition
    {
    }

    public interface IType : ITypeDefinition, ICloneable, INotifyPropertyChanged
    {
        /// <summary>Values of this type are shown but not written.</summary>
        bool IsValueReadOnly { get; }

        /// <summary>A value may be missing (null).</summary>
        bool AllowNullValue { get; }

        /// <summary>Whether the text (as bound to a control, read with the format info) is a valid value of this type.</summary>
        ParseResult Validate(string bindingValue, IFormatProvider formatInfo);
    }

    /// <summary>A type whose definition can be taken over from another type of its kind, in place.</summary>
    public interface IUpdatableType
    {
        void Update(IType type);
    }

    public interface INumericType : IType
    {
        /// <summary>The physical unit of the values, e.g. "bar" or "mV".</summary>
        string Unit { get; }
    }

    public interface IValue
    {
        /// <summary>The type describing this value.</summary>
        IType ChromeleonType { get; }

        /// <summary>The value as text, as it is bound to a control; setting it parses and checks the text.</summary>
        string BindingValue { get; set; }

        /// <summary>The format the binding value is written and read with.</summary>
        IFormatProvider DefaultFormatInfo { get; set; }

        /// <summary>Whether the text (as bound to a control) is a value this value may take.</summary>
        ParseResult Validate(string text);
    }

    /// <summary>Tells when the value changes (an instrument's online values follow the instrument).</summary>
    public interface INumericValue : IValue, INotifyPropertyChanged, ICloneable
    {
        double? Value { get; set; }
    }

    public interface IStringValue : IValue, ICloneable
    {
        string Value { get; set; }

        /// <summary>Reads the text with the format info and takes it as the value; a text the type does not allow throws a ParseException.</summary>
        void Parse(string text, IFormatProvider formatInfo);
    }

    public interface IDateTimeValue : IValue
    {
        DateTime? Value { get; set; }
    }

    public interface IDateTimeOffsetValue : IValue
    {
        DateTimeOffset? Value { get; set; }

        /// <summary>The offset of the value is not known (it was taken from a date without offset).</summary>
        bool UnknownTimeZone { get; set; }
    }

    public interface INumericRange : IValue, ICloneable, INotifyPropertyChanged
    {
        /// <summary>Sets both ends after checking them against the type.</summary>
        void SetRange(double? minimum, double? maximum);

        double? MinimumValue { get; }

        double? MaximumValue { get; }
    }

    /// <summary>Why reading or checking a text failed.</summary>
    public enum ParseError
    {
        OK = 0,
        /// <summary>The value is not allowed (e.g. outside the range, or a name that is taken).</summary>
        InvalidValue,
        /// <summary>The text is no value of the type.</summary>
        CouldNotParse,

        // Names the processing method objects give the outcomes: success, values not allowed, texts that are no values, missing texts and values a type cannot take.
        Success = OK,
        NoError = OK,
        Error = InvalidValue,
        Other = InvalidValue,
        OtherError = InvalidValue,
        ComponentMatchMissing = InvalidValue,
        InvalidFormat = CouldNotParse,
        CantParseAsType = CouldNotParse,
        NonNumericError = CouldNotParse,
        NullString = 3,
        EmptyString = 4,
        EmptyStringNotAllowed = EmptyString,
        NotSupported = 5,
        NotSupportedForType = NotSupported,
        /// <summary>A mass of a mass range text is no number.</summary>
        NotANumber = 6,
        /// <summary>A mass range text has more than two ends, or its low end is above its high end.</summary>
        InvalidMassRange = 7,
        /// <summary>A mass range text holds no mass range.</summary>
        NoMassRange = 8,
        /// <summary>A mass of a mass range text has more decimals than the mass precision allows.</summary>
        InvalidMassPrecision = 9
    }

    /// <summary>The outcome of reading or checking a text: success, or the reason it failed.</summary>
    public class ParseResult
    {
        public static readonly ParseResult Successful = new ParseResult(ParseError.OK, string.Empty);

        public ParseResult(ParseError error, string message)
        {
            Error = error;
            Message = message;
        }

        public ParseError Error { get; private set; }

        public bool Success => Error == ParseError.OK;

        public string Message { get; private set; }

        public static ParseResult Failed(string message)
        {
            return new ParseResult(ParseError.InvalidValue, message);
        }

        /// <summary>The outcome of the error, with the message that tells it.</summary>
        public static ParseResult FromError(ParseError error)
        {
            switch (error)
            {
                case ParseError.OK:
                    return Successful;
                case ParseError.CouldNotParse:
                    return new ParseResult(error, "The text is no value of the type.");
                case ParseError.NullString:
                    return new ParseResult(error, "A value is required.");
                case ParseError.EmptyString:
                    return new ParseResult(error, "An empty text is not allowed.");
                case ParseError.NotSupported:
                    return new ParseResult(error, "The value cannot be entered as text.");
                default:
                    return new ParseResult(error, "The value is not allowed.");
            }
        }
    }

    /// <summary>A range with minimum and maximum.</summary>
    public interface IRange<T>
    {
        T Minimum { get; }

        T Maximum { get; }
    }

    [CmDataContract]
    public class Range<T> : IRange<T>, ICloneable
    {
        [CmDataMember(MemberName = "Minimum")]
        private T m_Minimum;

        [CmDataMember(MemberName = "Maximum")]
        private T m_Maximum;

        private Range()
        {
        }

        public Range(T minimum, T maximum)
        {
            m_Minimum = minimum;
            m_Maximum = maximum;
        }

        public T Minimum
        {
            get { return m_Minimum; }
            set { m_Minimum = value; }
        }

        public T Maximum
        {
            get { return m_Maximum; }
            set { m_Maximum = value; }
        }

        /// <summary>
        /// Takes over both ends of the range in place (the types holding it allow the new range);
        /// with validate a range whose minimum lies above its maximum is refused.
        /// </summary>
        public void Update(IRange<T> range, bool validate)
        {
            if (range == null)
                throw new ArgumentNullException(nameof(range));
            if (validate && Comparer<T>.Default.Compare(range.Minimum, range.Maximum) > 0)
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "The minimum {0} lies above the maximum {1}.", range.Minimum, range.Maximum), nameof(range));
            m_Minimum = range.Minimum;
            m_Maximum = range.Maximum;
        }

        public object Clone()
        {
            return new Range<T>(m_Minimum, m_Maximum);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Range<T>;
            return other != null && EqualityComparer<T>.Default.Equals(m_Minimum, other.m_Minimum) && EqualityComparer<T>.Default.Equals(m_Maximum, other.m_Maximum);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<T>.Default.GetHashCode(m_Minimum) ^ (EqualityComparer<T>.Default.GetHashCode(m_Maximum) * 31);
        }
    }

    /// <summary>What the digits of a numeric type count.</summary>
    public enum PrecisionMode
    {
        /// <summary>The digits after the decimal point.</summary>
        DecimalPlaces,

        /// <summary>The significant digits.</summary>
        SignificantDigits,
    }

    /// <summary>
    /// How numbers are written and read: the culture, and whether the unit of the type is appended.
    /// </summary>
    [CmDataContract]
    public class NumericFormatInfo : FormatInfo
    {
        /// <summary>Culture-independent text, e.g. for values stored as text.</summary>
        public static new readonly NumericFormatInfo InvariantCultureFormat = new NumericFormatInfo(CultureInfo.InvariantCulture, false);

        /// <summary>The current culture (at the time of use), without units.</summary>
        public NumericFormatInfo()
        {
        }

        public NumericFormatInfo(CultureInfo culture, bool useUnits)
            : base(culture)
        {
            UseUnits = useUnits;
        }

        /// <summary>The current culture (at the time of use); the digits of the type count as <paramref name="precision"/> says.</summary>
        public NumericFormatInfo(bool useUnits, PrecisionMode precision)
        {
            UseUnits = useUnits;
            Precision = precision;
        }

        /// <summary>Whether the digits of the type are decimal places or significant digits.</summary>
        public PrecisionMode Precision
        {
            get { return m_Precision; }
            set { m_Precision = value; }
        }

        [CmDataMember(MemberName = "Precision", IsRequired = false)]
        private PrecisionMode m_Precision;

        /// <summary>Numbers written with significant digits are written in scientific notation (1.23E+004).</summary>
        public bool Scientific
        {
            get { return m_Scientific; }
            set { m_Scientific = value; }
        }

        [CmDataMember(MemberName = "Scientific", IsRequired = false)]
        private bool m_Scientific;

        /// <summary>A numeric format of the current culture (a new one each time).</summary>
        public static new NumericFormatInfo DefaultFormat => new NumericFormatInfo();

        /// <summary>The text of the current culture (the culture at the time of use).</summary>
        public static NumericFormatInfo CurrentCultureFormat => new NumericFormatInfo(CultureInfo.CurrentCulture, false);

        /// <summary>Numbers are written with the digits of their type; otherwise with all their digits.</summary>
        public bool LimitDigits
        {
            get { return m_LimitDigits; }
            set { m_LimitDigits = value; }
        }

        [CmDataMember(MemberName = "LimitDigits")]
        private bool m_LimitDigits = true;

        internal static CultureInfo CultureOf(IFormatProvider formatInfo)
        {
            var format = formatInfo as FormatInfo;
            if (format != null)
                return format.Culture;
            return formatInfo as CultureInfo ?? CultureInfo.CurrentCulture;
        }
    }

    /// <summary>
    /// Value comparison of numeric values: two values are equal when both are missing or both
    /// hold the same number, whatever objects hold them.
    /// </summary>
    public static partial class TypeNumericHelper
    {
        public static bool IsEqualValue(this INumericValue value, INumericValue other)
        {
            if (ReferenceEquals(value, other))
                return true;
            if (value == null || other == null)
                return false;
            return value.Value == other.Value;
        }

        public static int GetValueHashCode(this INumericValue value)
        {
            return value == null ? 0 : value.Value.GetHashCode();
        }
    }

    /// <summary>
    /// Value comparison of string values, by their exact text.
    /// </summary>
    public static class TypeStringHelper
    {
        public static bool IsEqualValue(this IStringValue value, IStringValue other)
        {
            if (ReferenceEquals(value, other))
                return true;
            if (value == null || other == null)
                return false;
            return string.Equals(value.Value, other.Value, StringComparison.Ordinal);
        }

        public static int GetValueHashCode(this IStringValue value)
        {
            return value == null || value.Value == null ? 0 : value.Value.GetHashCode();
        }
    }

    /// <summary>Conversions the readers of older stored data need.</summary>
    public static partial class TypeSystemUtilities
    {
        /// <summary>
        /// A date and time without offset as a date and time with the local offset; near the ends of the
        /// DateTime range, where the offset would leave the range, the value is kept in UTC.
        /// </summary>
        public static DateTimeOffset CreateOffsetWithRangeCheck(DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Utc)
                return new DateTimeOffset(dateTime);
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(dateTime);
            long utcTicks = dateTime.Ticks - offset.Ticks;
            if (utcTicks < DateTime.MinValue.Ticks || utcTicks > DateTime.MaxValue.Ticks)
                return new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), TimeSpan.Zero);
            return new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), offset);
        }
    }
}
