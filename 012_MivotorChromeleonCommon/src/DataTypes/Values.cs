// The values of the value type system. A value checks what is written to Value against its type (and
// throws ArgumentException for a value the type does not allow); UncheckedValue takes what is stored as
// it is. ChangeType binds a value to another type of its kind.
using System;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>What all values have: their type, change notification and cloning.</summary>
    [CmDataContract]
    public abstract partial class ValueBase<TType, TValue> : IValue, INotifyPropertyChanged, ICloneable, IHashable where TType : class, IType
    {
        /// <summary>
        /// Binds a stored value to an optional type that checks it, writes it as text and reads it
        /// back from text. The generic base holds the type and the format info and sends every
        /// write through SetValue, which skips equal values and notifies Value and BindingValue.
        /// Checked writes (Value, BindingValue) call the subclass's ValidateValue first;
        /// UncheckedValue does not. Subclasses supply the storage, the check, the default, the text
        /// form and the parse for numbers, texts, dates and dates with offset. NumericRange follows
        /// the same pattern on its own, with two optional ends that are checked together against
        /// its range type.
        /// </summary>
        private TType m_Type;

        /// <summary>
        /// Null means no format was given: the getter then asks CreateDefaultFormatInfo on every
        /// read, so the current culture is taken when the text is made, not when the value was
        /// created.
        /// </summary>
        private IFormatProvider m_DefaultFormatInfo;

        protected ValueBase()
        {
        }

        protected ValueBase(TType type)
        {
            m_Type = type;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The type of the value; null where the value is not bound to a type (then every value is allowed).</summary>
        public IType ChromeleonType
        {
            get { return m_Type; }
            // Setting the type through this property never falls back to the default. A stored
            // value that the new type does not allow stays as it is, but the change of type is
            // still notified.
            set { ChangeType(value, true, false); }
        }

        protected TType Type => m_Type;

        /// <summary>
        /// Each subclass backs this with its serialized field. Reading or writing it does no check
        /// and raises no notification; those happen only in the members below.
        /// </summary>
        protected abstract TValue StoredValue { get; set; }

        public TValue Value
        {
            get { return StoredValue; }
            set
            {
                // With no type, every value passes. With a type, a value it rejects throws before
                // anything is stored, so the old value and its bound controls stay unchanged.
                if (m_Type != null)
                {
                    ParseResult result = ValidateValue(value);
                    if (!result.Success)
                        throw new ArgumentException(result.Message, nameof(value));
                }
                // SetValue compares with the stored value first, so assigning the current value
                // again raises no PropertyChanged.
                SetValue(value, true);
            }
        }

        /// <summary>The value as stored, written without the checks of its type.</summary>
        public TValue UncheckedValue
        {
            get { return StoredValue; }
            set { SetValue(value, true); }
        }

        /// <summary>The format given to the value; where none is given, the one of its kind in the current culture.</summary>
        public IFormatProvider DefaultFormatInfo
        {
            get { return m_DefaultFormatInfo ?? CreateDefaultFormatInfo(); }
            set
            {
                m_DefaultFormatInfo = value;
                // A new format changes only the text, not the value, so only BindingValue is
                // notified.
                OnPropertyChanged(nameof(BindingValue));
            }
        }

        protected virtual IFormatProvider CreateDefaultFormatInfo()
        {
            return NumericFormatInfo.CurrentCultureFormat;
        }

        /// <summary>The value as text; bindable, so that a list of items with values binds it as a column of its own (Comment_BindingValue).</summary>
        [Bindable(true)]
        public string BindingValue
        {
            // This uses DefaultFormatInfo, so the text follows the user's culture. The hash uses
            // BindingText instead, which does not depend on the format.
            get { return Format(StoredValue, DefaultFormatInfo); }
            set
            {
                TValue parsed;
                // A text that cannot be read throws here with the parse message. A text that can
                // be read still goes through the Value setter, so the type check applies and may
                // throw as well.
                ParseResult result = Parse(value, DefaultFormatInfo, out parsed);
                if (!result.Success)
                    throw new ArgumentException(result.Message, nameof(value));
                Value = parsed;
            }
        }

        /// <summary>
        /// Binds the value to another type of its kind; with allowFallback a value the new type does not allow
        /// becomes its default, with changeBindingType the change of the type is told to the bound controls.
        /// </summary>
        public void ChangeType(IType type, bool changeBindingType = true, bool allowFallback = true)
        {
            // A type of another kind throws and leaves the old type in place. Null is accepted and
            // unbinds the value, after which every value is allowed.
            if (type != null && !(type is TType))
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "A {0} cannot take a {1}.", GetType().Name, type.GetType().Name), nameof(type));
            // The new type is stored before the check, so ValidateValue, which reads Type in the
            // subclasses, checks the stored value against the new type.
            m_Type = (TType)type;
            // Example: a numeric value holding 12 moved with allowFallback to a type that does not
            // allow 12 takes that type's Default, and Value and BindingValue are notified. Without
            // allowFallback, 12 stays stored.
            if (allowFallback && m_Type != null && !ValidateValue(StoredValue).Success)
                SetValue(DefaultOf(m_Type), true);
            // With changeBindingType false, the type change is not announced, although a fallback
            // value is still notified through SetValue.
            if (changeBindingType)
                OnPropertyChanged(nameof(ChromeleonType));
        }

        public virtual object Clone()
        {
            // MemberwiseClone copies the fields shallowly, so the clone shares the type object
            // with the original.
            var clone = (ValueBase<TType, TValue>)MemberwiseClone();
            // The clone starts with no subscribers, so handlers attached to the original are not
            // called for changes to the clone.
            clone.PropertyChanged = null;
            return clone;
        }

        public virtual void AddToHash(IHashWriter writer)
        {
            // The hash is the culture-independent text, not BindingValue, so it does not depend on
            // DefaultFormatInfo.
            writer.WriteString(BindingText(StoredValue));
        }

        public override string ToString()
        {
            return BindingValue;
        }

        protected abstract ParseResult ValidateValue(TValue value);

        protected abstract TValue DefaultOf(TType type);

        protected abstract string Format(TValue value, IFormatProvider formatInfo);

        protected abstract ParseResult Parse(string text, IFormatProvider formatInfo, out TValue value);

        /// <summary>The value as culture-independent text.</summary>
        protected virtual string BindingText(TValue value)
        {
            // This is the base rule. The numeric and date values override it with round-trip
            // patterns.
            return Format(value, CultureInfo.InvariantCulture);
        }

        protected void SetValue(TValue value, bool notify)
        {
            // Equals(object, object) compares boxed nullables and strings by value. An equal value
            // is neither stored nor notified.
            if (Equals(StoredValue, value))
                return;
            StoredValue = value;
            // Notification is false only when StringValue.SetValueWithoutConstraintCheck is called
            // with isNotify false.
            if (notify)
            {
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(BindingValue));
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // The type is stored with the value (under the name of its kind).
        [CmDataMember(MemberName = "Type")]
        private TType StoredType
        {
            get { return m_Type; }
            // Deserialization writes the type straight to the field, without ChangeType, so there
            // is no kind check, no fallback and no notification.
            set { m_Type = value; }
        }
    }

    [CmDataContract]
    public class NumericValue : ValueBase<ITypeNumeric, double?>, INumericValue
    {
        [CmDataMember(MemberName = "Value")]
        private double? m_Value;

        public NumericValue()
        {
        }

        /// <summary>A value of the type, holding its default.</summary>
        public NumericValue(ITypeNumeric type)
            : base(type)
        {
            // A new value starts at its type's default. Without a type it starts as null.
            m_Value = type == null ? null : type.Default;
        }

        protected override double? StoredValue
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        /// <summary>The value as text of the format (with the digits and, where asked, the unit of the type).</summary>
        public string ToString(NumericFormatInfo formatInfo)
        {
            return Format(m_Value, formatInfo);
        }

        public static explicit operator double(NumericValue value)
        {
            // Reads Value.Value, so a null number throws InvalidOperationException, and a null
            // NumericValue throws NullReferenceException.
            return value.Value.Value;
        }

        protected override ParseResult ValidateValue(double? value)
        {
            return Type == null ? ParseResult.Successful : Type.ValidateValue(value);
        }

        protected override double? DefaultOf(ITypeNumeric type)
        {
            return type.Default;
        }

        protected override string Format(double? value, IFormatProvider formatInfo)
        {
            // With a type, the type writes the number with its digits and unit. Without one, the
            // number is written plainly in the culture of the format info, and null becomes an
            // empty text.
            if (Type != null)
                return Type.Format(value, formatInfo);
            return value.HasValue ? value.Value.ToString(NumericFormatInfo.CultureOf(formatInfo)) : string.Empty;
        }

        protected override string BindingText(double? value)
        {
            // The "R" pattern in the invariant culture reads back to the same double, for example
            // 0.1 gives "0.1". This keeps the hash text exact; null becomes empty.
            return value.HasValue ? value.Value.ToString("R", CultureInfo.InvariantCulture) : string.Empty;
        }

        protected override ParseResult Parse(string text, IFormatProvider formatInfo, out double? value)
        {
            // Only the concrete TypeNumeric parses with the type's rules. Other ITypeNumeric
            // implementations, and values without a type, use the plain parse below.
            var typeNumeric = Type as TypeNumeric;
            if (typeNumeric != null)
                return typeNumeric.TryParse(text, formatInfo, out value);
            value = null;
            // A blank text reads as null and succeeds. Whether null is allowed is decided later by
            // ValidateValue on the checked paths.
            if (string.IsNullOrWhiteSpace(text))
                return ParseResult.Successful;
            double number;
            // NumberStyles.Float allows surrounding white space, a sign, a decimal point and an
            // exponent, but no thousands separators. So "1e3" gives 1000, while "1,000" fails in a
            // culture that uses the comma as group separator.
            if (!double.TryParse(text, NumberStyles.Float, NumericFormatInfo.CultureOf(formatInfo), out number))
                return new ParseResult(ParseError.CouldNotParse, string.Format(CultureInfo.CurrentCulture, "'{0}' is not a number.", text));
            value = number;
            return ParseResult.Successful;
        }
    }

    [CmDataContract]
    public class StringValue : ValueBase<ITypeString, string>, IStringValue
    {
        [CmDataMember(MemberName = "Value")]
        private string m_Value;

        public StringValue()
        {
        }

        /// <summary>A value of the type, holding its default.</summary>
        public StringValue(ITypeString type)
            : base(type)
        {
            // A new text starts at its type's default. Without a type it starts as null.
            m_Value = type == null ? null : type.Default;
        }

        protected override string StoredValue
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        /// <summary>Sets the value without the checks of the type; the change is told only where asked.</summary>
        public void SetValueWithoutConstraintCheck(string value, bool isNotify)
        {
            // Skips ValidateValue entirely. With isNotify false, no PropertyChanged is raised
            // either.
            SetValue(value, isNotify);
        }

        public static implicit operator string(StringValue value)
        {
            // A null StringValue converts to a null string instead of throwing.
            return value == null ? null : value.Value;
        }

        protected override ParseResult ValidateValue(string value)
        {
            return Type == null ? ParseResult.Successful : Type.ValidateValue(value);
        }

        protected override string DefaultOf(ITypeString type)
        {
            return type.Default;
        }

        protected override string Format(string value, IFormatProvider formatInfo)
        {
            // The format info is ignored. Null and empty both write as an empty text, so they also
            // give the same hash text.
            return value ?? string.Empty;
        }

        protected override ParseResult Parse(string text, IFormatProvider formatInfo, out string value)
        {
            // Any text is taken as it is, including empty. The type's rules are applied afterwards
            // by ValidateValue on the checked paths.
            value = text;
            return ParseResult.Successful;
        }
    }

    [CmDataContract]
    public class DateTimeValue : ValueBase<ITypeDateTime, DateTime?>, IDateTimeValue
    {
        [CmDataMember(MemberName = "Value")]
        private DateTime? m_Value;

        public DateTimeValue()
        {
        }

        /// <summary>A value of the type, holding its default.</summary>
        public DateTimeValue(ITypeDateTime type)
            : base(type)
        {
            m_Value = type == null ? null : type.Default;
        }

        protected override DateTime? StoredValue
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        protected override ParseResult ValidateValue(DateTime? value)
        {
            return Type == null ? ParseResult.Successful : Type.ValidateValue(value);
        }

        protected override DateTime? DefaultOf(ITypeDateTime type)
        {
            return type.Default;
        }

        protected override IFormatProvider CreateDefaultFormatInfo()
        {
            // Dates take the current culture's date format by default, not the numeric one the
            // base supplies.
            return DateTimeFormatInfo.CurrentCultureFormat;
        }

        protected override string Format(DateTime? value, IFormatProvider formatInfo)
        {
            // The pattern comes from the format info and the culture from
            // NumericFormatInfo.CultureOf, so one provider supplies both.
            return value.HasValue ? value.Value.ToString(DateTimeFormatInfo.PatternOf(formatInfo), NumericFormatInfo.CultureOf(formatInfo)) : string.Empty;
        }

        protected override string BindingText(DateTime? value)
        {
            // The ISO 8601 round-trip pattern "o" in the invariant culture gives a hash text that
            // reads back unchanged.
            return value.HasValue ? value.Value.ToString("o", CultureInfo.InvariantCulture) : string.Empty;
        }

        protected override ParseResult Parse(string text, IFormatProvider formatInfo, out DateTime? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return ParseResult.Successful;
            DateTime date;
            // A blank text above already returned null. Any other text that is no date in the
            // format's culture fails with CouldNotParse.
            if (!DateTime.TryParse(text, NumericFormatInfo.CultureOf(formatInfo), DateTimeStyles.None, out date))
                return new ParseResult(ParseError.CouldNotParse, string.Format(CultureInfo.CurrentCulture, "'{0}' is not a date.", text));
            value = date;
            return ParseResult.Successful;
        }
    }

    /// <summary>
    /// A date with offset; an offset is unknown where the value was converted from a date without offset
    /// (then it is the local offset of the conversion).
    /// </summary>
    [CmDataContract]
    public class DateTimeOffsetValue : ValueBase<ITypeDateTimeOffset, DateTimeOffset?>, IDateTimeOffsetValue
    {
        [CmDataMember(MemberName = "Value")]
        private DateTimeOffset? m_Value;

        /// <summary>
        /// Serialized beside the value, so whether the offset is known survives storage.
        /// </summary>
        [CmDataMember(MemberName = "OffsetIsUnknown")]
        private bool m_OffsetIsUnknown;

        public DateTimeOffsetValue()
        {
        }

        /// <summary>A value of the type, holding its default.</summary>
        public DateTimeOffsetValue(ITypeDateTimeOffset type, bool offsetIsUnknown)
            : base(type)
        {
            m_Value = type == null ? null : type.Default;
            m_OffsetIsUnknown = offsetIsUnknown;
        }

        protected override DateTimeOffset? StoredValue
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public bool OffsetIsUnknown
        {
            get { return m_OffsetIsUnknown; }
            set { m_OffsetIsUnknown = value; }
        }

        /// <summary>
        /// A second name for the same flag as OffsetIsUnknown: writing either one changes both.
        /// </summary>
        public bool UnknownTimeZone
        {
            get { return m_OffsetIsUnknown; }
            set { m_OffsetIsUnknown = value; }
        }

        /// <summary>The stored time without constraint checks, with whether its offset is unknown; null without a time.</summary>
        public Mivotor.Chromeleon.Data.DateTimeOffsetEx? UncheckedValueEx
        {
            // Pairs the unchecked time with the flag. Without a time, the result is null and the
            // flag is not reported.
            get { return UncheckedValue.HasValue ? new Mivotor.Chromeleon.Data.DateTimeOffsetEx(UncheckedValue.Value, m_OffsetIsUnknown) : null; }
            set
            {
                // The flag is set before the time, so handlers raised by the time change already
                // see the new flag. The flag itself is not notified, and it is still updated when
                // the time is unchanged.
                m_OffsetIsUnknown = value.HasValue && value.Value.OffsetIsUnknown;
                UncheckedValue = value.HasValue ? value.Value.DateTimeOffset : null;
            }
        }

        /// <summary>The value of a date without offset, taken as local time; its type becomes the matching type with offset.</summary>
        public static DateTimeOffsetValue FromDateTimeValue(DateTimeValue value, bool offsetIsUnknown)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            var typeDateTime = value.ChromeleonType as ITypeDateTime;
            // The new value gets the matching type with offset, or no type when the source has
            // none, and it starts at that type's default.
            var result = new DateTimeOffsetValue(typeDateTime == null ? null : TypeDateTimeOffset.FromTypeDateTime(typeDateTime), offsetIsUnknown);
            // Writes the field directly: the converted time is not checked against the new type,
            // and nothing is notified.
            result.m_Value = value.UncheckedValue.HasValue ? TypeSystemUtilities.CreateOffsetWithRangeCheck(value.UncheckedValue.Value) : null;
            return result;
        }

        /// <summary>
        /// Writes the time to a hash so that it does not depend on the offset it is shown with: the UTC time,
        /// and the offset only where it is known.
        /// </summary>
        public void AddTimeToHashCorrect(IHashWriter writer)
        {
            // A missing time writes only a null date, so every null value hashes alike whatever
            // its flag.
            if (!m_Value.HasValue)
            {
                writer.WriteDateTime(null);
                return;
            }
            // Equal instants write the same UTC time. For example, 10:00 at +02:00 and 08:00 at
            // +00:00 both write 08:00. With a known offset, the offset minutes (120 against 0)
            // still set them apart; with an unknown offset they hash alike.
            writer.WriteDateTime(m_Value.Value.UtcDateTime);
            writer.WriteBool(m_OffsetIsUnknown);
            if (!m_OffsetIsUnknown)
                writer.WriteInt((int)m_Value.Value.Offset.TotalMinutes);
        }

        protected override ParseResult ValidateValue(DateTimeOffset? value)
        {
            return Type == null ? ParseResult.Successful : Type.ValidateValue(value);
        }

        protected override DateTimeOffset? DefaultOf(ITypeDateTimeOffset type)
        {
            return type.Default;
        }

        protected override IFormatProvider CreateDefaultFormatInfo()
        {
            return DateTimeFormatInfo.CurrentCultureFormat;
        }

        protected override string Format(DateTimeOffset? value, IFormatProvider formatInfo)
        {
            return value.HasValue ? value.Value.ToString(DateTimeFormatInfo.PatternOf(formatInfo), NumericFormatInfo.CultureOf(formatInfo)) : string.Empty;
        }

        protected override string BindingText(DateTimeOffset? value)
        {
            return value.HasValue ? value.Value.ToString("o", CultureInfo.InvariantCulture) : string.Empty;
        }

        protected override ParseResult Parse(string text, IFormatProvider formatInfo, out DateTimeOffset? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return ParseResult.Successful;
            DateTimeOffset date;
            // A text without an offset is read with the local time zone's offset.
            if (!DateTimeOffset.TryParse(text, NumericFormatInfo.CultureOf(formatInfo), DateTimeStyles.None, out date))
                return new ParseResult(ParseError.CouldNotParse, string.Format(CultureInfo.CurrentCulture, "'{0}' is not a date.", text));
            value = date;
            return ParseResult.Successful;
        }
    }

    /// <summary>A range of numbers (either end may be missing), written as "minimum - maximum".</summary>
    [CmDataContract]
    public partial class NumericRange : INumericRange, INotifyPropertyChanged, ICloneable, IHashable
    {
        /// <summary>
        /// Only the first " - " splits the text, so negative ends still work: "-5 - -3" reads as
        /// minimum -5 and maximum -3.
        /// </summary>
        private const string Separator = " - ";

        [CmDataMember(MemberName = "Minimum")]
        private double? m_Minimum;

        [CmDataMember(MemberName = "Maximum")]
        private double? m_Maximum;

        [CmDataMember(MemberName = "Type")]
        private TypeNumericRange m_Type;

        public NumericRange()
        {
        }

        public NumericRange(TypeNumericRange type, double? minimum, double? maximum)
        {
            m_Type = type;
            m_Minimum = minimum;
            m_Maximum = maximum;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IType ChromeleonType
        {
            get { return m_Type; }
            // As in ValueBase, setting the type here never clears the ends, even if the new type
            // does not allow them.
            set { ChangeType(value, true, false); }
        }

        public double? MinimumValue => m_Minimum;

        public double? MaximumValue => m_Maximum;

        private IFormatProvider m_DefaultFormatInfo;

        public IFormatProvider DefaultFormatInfo
        {
            get { return m_DefaultFormatInfo ?? NumericFormatInfo.CurrentCultureFormat; }
            // Unlike ValueBase, changing the format raises no notification for BindingValue.
            set { m_DefaultFormatInfo = value; }
        }

        public string BindingValue
        {
            get { return Format(DefaultFormatInfo); }
            set
            {
                double? minimum, maximum;
                // A text that cannot be read throws here. SetRange then checks the ends against
                // the type and may throw as well.
                if (!TryParse(value, DefaultFormatInfo, out minimum, out maximum))
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "'{0}' is not a range.", value), nameof(value));
                SetRange(minimum, maximum);
            }
        }

        /// <summary>Sets both ends after checking them against the type.</summary>
        public void SetRange(double? minimum, double? maximum)
        {
            if (m_Type != null)
            {
                // Both ends are checked in one call, so the type can reject a pair (for example, a
                // minimum above the maximum) as well as each single end.
                ParseResult result = m_Type.ValidateValues(minimum, maximum);
                if (!result.Success)
                    throw new ArgumentException(result.Message);
            }
            // All three properties are notified on every call, even when both ends are unchanged.
            SetUncheckedRange(minimum, maximum);
        }

        /// <summary>Whether the text (as bound to a control) is a range the type allows.</summary>
        public ParseResult Validate(string text)
        {
            double? minimum, maximum;
            if (!TryParse(text, DefaultFormatInfo, out minimum, out maximum))
                return new ParseResult(ParseError.CouldNotParse, string.Format(CultureInfo.CurrentCulture, "'{0}' is not a range.", text));
            return m_Type == null ? ParseResult.Successful : m_Type.ValidateValues(minimum, maximum);
        }

        /// <summary>Sets both ends as stored, without the checks of the type.</summary>
        public void SetUncheckedRange(double? minimum, double? maximum)
        {
            m_Minimum = minimum;
            m_Maximum = maximum;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MinimumValue)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MaximumValue)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BindingValue)));
        }

        /// <summary>Binds the range to another range type; with allowFallback a range it does not allow loses its ends.</summary>
        public void ChangeType(IType type, bool changeBindingType = true, bool allowFallback = true)
        {
            // Only the concrete TypeNumericRange is accepted; any other type throws and keeps the
            // old one. Null unbinds the range.
            if (type != null && !(type is TypeNumericRange))
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "A {0} cannot take a {1}.", GetType().Name, type.GetType().Name), nameof(type));
            m_Type = (TypeNumericRange)type;
            // The fallback clears both ends rather than taking defaults, so the range becomes
            // empty.
            if (allowFallback && m_Type != null && !m_Type.ValidateValues(m_Minimum, m_Maximum).Success)
                SetUncheckedRange(null, null);
            if (changeBindingType)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ChromeleonType)));
        }

        public object Clone()
        {
            // A shallow copy: the ends are values, but the type object is shared with the
            // original.
            var clone = (NumericRange)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }

        public void AddToHash(IHashWriter writer)
        {
            // Only the two ends are hashed, not the type, so equal ranges of different types hash
            // alike.
            writer.WriteDouble(m_Minimum);
            writer.WriteDouble(m_Maximum);
        }

        public override string ToString()
        {
            return BindingValue;
        }

        internal static bool TryParse(string text, IFormatProvider formatInfo, out double? minimum, out double? maximum)
        {
            // A blank text gives two missing ends and succeeds.
            minimum = maximum = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            // Without the separator, the whole text is the minimum and the maximum is missing: "5"
            // gives 5 and null. "5 - " gives the same result.
            int index = text.IndexOf(Separator, StringComparison.Ordinal);
            string first = index < 0 ? text : text.Substring(0, index);
            string second = index < 0 ? string.Empty : text.Substring(index + Separator.Length);
            return TryParseEnd(first, formatInfo, out minimum) && TryParseEnd(second, formatInfo, out maximum);
        }

        private static bool TryParseEnd(string text, IFormatProvider formatInfo, out double? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            double number;
            if (!double.TryParse(text.Trim(), NumberStyles.Float, NumericFormatInfo.CultureOf(formatInfo), out number))
                return false;
            value = number;
            return true;
        }

        private string Format(IFormatProvider formatInfo)
        {
            // Two missing ends write as an empty text, which reads back as two missing ends.
            if (!m_Minimum.HasValue && !m_Maximum.HasValue)
                return string.Empty;
            // With 3 digits the pattern is "F3", so 1.5 writes as "1.500". Negative digits count
            // as 0, and without a type 2 digits are used. A minimum alone writes as "1.500 - ",
            // which reads back unchanged.
            string format = "F" + (m_Type == null ? 2 : Math.Max(0, m_Type.Digits)).ToString(CultureInfo.InvariantCulture);
            CultureInfo culture = NumericFormatInfo.CultureOf(formatInfo);
            return (m_Minimum.HasValue ? m_Minimum.Value.ToString(format, culture) : string.Empty) + Separator
                + (m_Maximum.HasValue ? m_Maximum.Value.ToString(format, culture) : string.Empty);
        }
    }
}
