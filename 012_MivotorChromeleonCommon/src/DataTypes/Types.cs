// The types of the value type system: numbers (with range, digits, unit and named values), texts,
// dates with and without offset, and numeric ranges.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>
    /// Translates between keys and their localized texts for one set of values, named by Identifier
    /// (e.g. the names of the members of an enumeration).
    /// </summary>
    public interface ILocalizationService
    {
        /// <summary>
        /// DiscreteValueCollection serializes only this identifier in place of the service, and on
        /// reading passes it to LocalizationServiceFactory.Instance.Find to get a service back.
        /// </summary>
        string Identifier { get; }

        /// <summary>Returns every key whose localized text is the given value; empty where none is.</summary>
        IList<string> GetKeys(string localizedValue);

        /// <summary>Returns the localized text of the key, or the key itself where none is found.</summary>
        string GetLocalizedString(string key);
    }

    /// <summary>A named value of a type: the value and the key of its name.</summary>
    public interface IDiscreteValue<T>
    {
        T Value { get; }

        /// <summary>
        /// This is a key, not shown text: DiscreteValueCollection.GetDisplayName passes it to the
        /// localization service, while FindByName compares against it unchanged.
        /// </summary>
        string Name { get; }
    }

    /// <summary>
    /// Equality and hash use both the value and the name, so two entries with the same value but
    /// different names differ; SameValues and the Equals of the numeric and text types rely on
    /// this.
    /// </summary>
    [CmDataContract]
    public class DiscreteValue<T> : IDiscreteValue<T>
    {
        /// <summary>
        /// Only the constructors assign these fields and no member writes them later; the
        /// CmDataMember attributes give their names for serialization.
        /// </summary>
        [CmDataMember(MemberName = "Value")]
        private T m_Value;

        [CmDataMember(MemberName = "Name")]
        private string m_Name;

        /// <summary>
        /// Leaves Value at the default of T and Name null.
        /// </summary>
        private DiscreteValue()
        {
        }

        /// <summary>A value named by its own text.</summary>
        public DiscreteValue(T value)
            : this(value, Convert.ToString(value, CultureInfo.InvariantCulture))
        {
        }

        /// <summary>
        /// The name is taken as given, null included. The one-argument constructor above passes the
        /// invariant-culture text, so 2.5 is named "2.5" under a culture that writes a decimal
        /// comma too.
        /// </summary>
        public DiscreteValue(T value, string name)
        {
            m_Value = value;
            m_Name = name;
        }

        public T Value => m_Value;

        public string Name => m_Name;

        public override bool Equals(object obj)
        {
            var other = obj as DiscreteValue<T>;
            // Names are compared ordinally, so "Auto" and "auto" are different entries.
            return other != null && EqualityComparer<T>.Default.Equals(m_Value, other.m_Value) && string.Equals(m_Name, other.m_Name, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            // Combines the same two parts Equals compares, so equal entries hash equal; a null
            // name adds 0.
            return EqualityComparer<T>.Default.GetHashCode(m_Value) ^ (m_Name == null ? 0 : m_Name.GetHashCode());
        }
    }

    /// <summary>
    /// The named values of a type, as the parts that read them see them.
    /// </summary>
    public interface IDiscreteValueCollection<T> : IList<IDiscreteValue<T>>
    {
        /// <summary>The named value of the value; null when the value has no name.</summary>
        IDiscreteValue<T> Find(T value);

        /// <summary>The named value of the name; null when no value has it.</summary>
        IDiscreteValue<T> FindByName(string name);
    }

    /// <summary>
    /// The named values of a type, in the order they were added; the localization service gives the
    /// texts shown for their names.
    /// </summary>
    [CmDataContract]
    public class DiscreteValueCollection<T> : Collection<IDiscreteValue<T>>, IDiscreteValueCollection<T>
    {
        /// <summary>
        /// The getter builds a new list on every read and turns any IDiscreteValue&lt;T&gt; that is
        /// not a DiscreteValue&lt;T&gt; into one with the same value and name, so the stored list
        /// holds one concrete type; editing that list does not change the collection.
        /// </summary>
        [CmDataMember(MemberName = "Values")]
        private List<DiscreteValue<T>> StoredValues
        {
            get { return this.Select(value => value as DiscreteValue<T> ?? new DiscreteValue<T>(value.Value, value.Name)).ToList(); }
            set
            {
                // The setter replaces the whole content; a null list leaves the collection empty
                // instead of failing.
                Clear();
                if (value != null)
                    foreach (var discreteValue in value)
                        Add(discreteValue);
            }
        }

        // The service is stored by its identifier and found again among the registered services.
        [CmDataMember(MemberName = "LocalizationService")]
        private string StoredLocalizationServiceId
        {
            // With no service, null is stored; on reading, the service becomes whatever Find
            // returns for the stored identifier.
            get { return LocalizationService == null ? null : LocalizationService.Identifier; }
            set { LocalizationService = LocalizationServiceFactory.Instance.Find(value); }
        }

        public DiscreteValueCollection()
        {
        }

        /// <summary>
        /// The service is kept by reference and shared with every copy made by Clone.
        /// </summary>
        public DiscreteValueCollection(ILocalizationService localizationService)
        {
            LocalizationService = localizationService;
        }

        /// <summary>
        /// Null means names are shown as they are; only the constructor and
        /// StoredLocalizationServiceId assign it.
        /// </summary>
        public ILocalizationService LocalizationService { get; private set; }

        /// <summary>Whether there are values and every one has a name.</summary>
        public bool HasNamedValuesOnly
        {
            // An empty collection gives false, and an empty name counts like a missing one.
            get { return Count > 0 && this.All(discreteValue => !string.IsNullOrEmpty(discreteValue.Name)); }
        }

        /// <summary>The named value of the value; null when the value has no name.</summary>
        public IDiscreteValue<T> Find(T value)
        {
            // Linear search in insertion order, so among duplicates of a value the first added
            // entry wins. EqualityComparer<T>.Default needs an exact match: for double, 0.1 + 0.2
            // does not find an entry of 0.3.
            return this.FirstOrDefault(discreteValue => EqualityComparer<T>.Default.Equals(discreteValue.Value, value));
        }

        /// <summary>The named value of the name (the key, not its localized text); null when no value has it.</summary>
        public IDiscreteValue<T> FindByName(string name)
        {
            // Ordinal and case-sensitive, against the key only; a localized text is not found
            // here, so TypeNumeric.TryParse checks display names separately.
            return this.FirstOrDefault(discreteValue => string.Equals(discreteValue.Name, name, StringComparison.Ordinal));
        }

        /// <summary>The text shown for a named value: its name, localized where a service is given.</summary>
        public string GetDisplayName(IDiscreteValue<T> discreteValue)
        {
            // Without a service the key itself is shown; with one, the key is handed over
            // unchanged, null included.
            return LocalizationService == null ? discreteValue.Name : LocalizationService.GetLocalizedString(discreteValue.Name);
        }

        public DiscreteValueCollection<T> Clone()
        {
            // Only the list is new: the clone shares the service and the entry objects, so adding
            // to or removing from either collection leaves the other as it was.
            var clone = new DiscreteValueCollection<T>(LocalizationService);
            foreach (var discreteValue in this)
                clone.Add(discreteValue);
            return clone;
        }

        internal bool SameValues(DiscreteValueCollection<T> other)
        {
            // Order matters, so the same entries in another order are not the same values. Entries
            // are compared with their Equals, which for DiscreteValue<T> means the value and the
            // ordinal name.
            return other != null && this.SequenceEqual(other);
        }
    }

    /// <summary>What all types have: read-only, null allowed, change notification, cloning and checks.</summary>
    [CmDataContract]
    public abstract class TypeBase : IType, IUpdatableType, IHashable
    {
        /// <summary>
        /// Written through the properties, which raise PropertyChanged, or directly by Update,
        /// which raises one event for all.
        /// </summary>
        [CmDataMember(MemberName = "AllowNullValue")]
        private bool m_AllowNullValue;

        [CmDataMember(MemberName = "IsValueReadOnly")]
        private bool m_IsValueReadOnly;

        protected TypeBase()
        {
        }

        /// <param name="allowNullValue">A value may be missing.</param>
        /// <param name="isValueReadOnly">Values are shown but not written.</param>
        protected TypeBase(bool allowNullValue, bool isValueReadOnly)
        {
            m_AllowNullValue = allowNullValue;
            m_IsValueReadOnly = isValueReadOnly;
        }

        /// <summary>
        /// Has no CmDataMember attribute, and Clone clears it so listeners of the original are not
        /// told about changes to the copy.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public bool AllowNullValue
        {
            get { return m_AllowNullValue; }
            set { SetField(ref m_AllowNullValue, value, nameof(AllowNullValue)); }
        }

        public bool IsValueReadOnly
        {
            get { return m_IsValueReadOnly; }
            set { SetField(ref m_IsValueReadOnly, value, nameof(IsValueReadOnly)); }
        }

        /// <summary>Reads the text as a value of this type; a failure tells why.</summary>
        public abstract ParseResult Validate(string bindingValue, IFormatProvider formatInfo);

        public virtual object Clone()
        {
            // MemberwiseClone copies the delegate reference too; without clearing it, changing the
            // copy would notify the original's listeners. Reference fields of subclasses are still
            // shared at this point, and their overrides replace them with copies.
            var clone = (TypeBase)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }

        /// <summary>Takes over the definition of a type of the same kind and tells that everything changed.</summary>
        public void Update(IType type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            // IsInstanceOfType accepts the same class or a subclass of it: a TypeNumeric takes a
            // TypeNumeric, but a TypeString throws here before the cast in UpdateFrom could fail.
            if (!GetType().IsInstanceOfType(type))
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "A {0} cannot take the definition of a {1}.", GetType().Name, type.GetType().Name), nameof(type));
            var other = (TypeBase)type;
            // Fields are set directly rather than through SetField, so no per-property event
            // fires; UpdateFrom copies the subclass fields the same way.
            m_AllowNullValue = other.m_AllowNullValue;
            m_IsValueReadOnly = other.m_IsValueReadOnly;
            UpdateFrom(other);
            // Raised once after every field is copied, so listeners never see a half-updated type;
            // the empty name is the INotifyPropertyChanged sign for all properties.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Update calls this only after its type check, so the cast in each override holds;
        /// overrides copy ranges and value collections as clones so the two types share none.
        /// </summary>
        protected abstract void UpdateFrom(TypeBase other);

        public virtual void AddToHash(IHashWriter writer)
        {
            // The class name is written first, so two kinds of type with equal flags still hash
            // differently; subclasses call this first and append their own fields.
            writer.WriteString(GetType().Name);
            writer.WriteBool(m_AllowNullValue);
            writer.WriteBool(m_IsValueReadOnly);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TypeBase;
            // The exact class must match, so a subclass never equals its base. Subclass overrides
            // call this first, which ensures their cast of obj is not null when its fields are
            // read.
            return other != null && other.GetType() == GetType() && other.m_AllowNullValue == m_AllowNullValue && other.m_IsValueReadOnly == m_IsValueReadOnly;
        }

        public override int GetHashCode()
        {
            // Uses only fields that Equals compares, so equal types hash equal.
            return GetType().GetHashCode() ^ (m_AllowNullValue ? 1 : 0) ^ (m_IsValueReadOnly ? 2 : 0);
        }

        protected ParseResult CheckNull()
        {
            // The one check for a missing value shared by all types: it succeeds exactly when
            // AllowNullValue is set.
            return AllowNullValue ? ParseResult.Successful : ParseResult.Failed("A value is required.");
        }

        protected void SetField<TField>(ref TField field, TField value, string propertyName)
        {
            // No event is raised for a value equal to the current one; the field is written before
            // the event so handlers read the new value.
            if (EqualityComparer<TField>.Default.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public interface ITypeNumeric : INumericType
    {
        double? Default { get; }

        /// <summary>The allowed range; null where only the named values are allowed.</summary>
        IRange<double> Range { get; }

        /// <summary>Decimal places shown.</summary>
        int Digits { get; }

        /// <summary>
        /// TryParse cuts this text off the end of the input, and Format appends it after a space
        /// when the format asks for units.
        /// </summary>
        string DefaultUnit { get; }

        DiscreteValueCollection<double> DiscreteValues { get; }

        /// <summary>Whether the number is allowed (in the range or, without a range, one of the named values).</summary>
        ParseResult ValidateValue(double? value);

        /// <summary>The number as text with the digits (and, where asked, the unit) of the type.</summary>
        string Format(double? value, IFormatProvider formatInfo);

        /// <summary>The range as text, "[minimum...maximum]", its limits formatted as values of the type.</summary>
        string FormatRange(IFormatProvider formatInfo);
    }

    [CmDataContract]
    public class TypeNumeric : TypeBase, ITypeNumeric
    {
        /// <summary>
        /// Null means no range: the named values, where there are any, are then the only numbers
        /// allowed, and Format shows names.
        /// </summary>
        [CmDataMember(MemberName = "Range")]
        private Range<double> m_Range;

        [CmDataMember(MemberName = "Default")]
        private double? m_Default;

        [CmDataMember(MemberName = "Digits")]
        private int m_Digits;

        [CmDataMember(MemberName = "DefaultUnit")]
        private string m_DefaultUnit = string.Empty;

        /// <summary>
        /// Never null after construction, because the constructors replace a null argument with an
        /// empty collection.
        /// </summary>
        [CmDataMember(MemberName = "DiscreteValues")]
        private DiscreteValueCollection<double> m_DiscreteValues = new DiscreteValueCollection<double>();

        /// <summary>Any number, with no default and two decimal places.</summary>
        public TypeNumeric()
            : this(new Range<double>(double.MinValue, double.MaxValue), null, 2, string.Empty)
        {
        }

        /// <summary>Any number, with no default and two decimal places.</summary>
        /// <param name="allowNullValue">A value may be missing.</param>
        /// <param name="isValueReadOnly">Values are shown but not written.</param>
        public TypeNumeric(bool allowNullValue, bool isValueReadOnly)
            : this(new Range<double>(double.MinValue, double.MaxValue), null, 2, string.Empty, allowNullValue, isValueReadOnly)
        {
        }

        /// <summary>
        /// The copy gets its own range, built by the constructor below, and a clone of the named
        /// values, so later changes to either type do not reach the other; null DiscreteValues
        /// becomes an empty collection.
        /// </summary>
        public TypeNumeric(ITypeNumeric type)
            : this(type.Range, type.Default, type.Digits, type.DefaultUnit, type.DiscreteValues == null ? null : type.DiscreteValues.Clone(), type.AllowNullValue, type.IsValueReadOnly)
        {
        }

        /// <param name="allowReplacement">A value may be missing (AllowNullValue).</param>
        /// <param name="allowRemoval">Values are shown but not written (IsValueReadOnly).</param>
        public TypeNumeric(IRange<double> range, double? defaultValue, int digits, string defaultUnit = "", bool allowReplacement = false, bool allowRemoval = false)
            : this(range, defaultValue, digits, defaultUnit, null, allowReplacement, allowRemoval)
        {
        }

        /// <param name="discreteValues">The named values; without a range only these are allowed.</param>
        public TypeNumeric(IRange<double> range, double? defaultValue, int digits, string defaultUnit, DiscreteValueCollection<double> discreteValues, bool allowReplacement = false, bool allowRemoval = false)
            : base(allowReplacement, allowRemoval)
        {
            // Copies the ends into a new Range<double>, so the caller's IRange is not shared and
            // the field holds the concrete type that is serialized.
            m_Range = range == null ? null : new Range<double>(range.Minimum, range.Maximum);
            m_Default = defaultValue;
            m_Digits = digits;
            m_DefaultUnit = defaultUnit ?? string.Empty;
            // A given collection is stored as it is, not cloned, so the caller and this type share
            // it.
            m_DiscreteValues = discreteValues ?? new DiscreteValueCollection<double>();
        }

        public IRange<double> Range => m_Range;

        public double? Default
        {
            get { return m_Default; }
            set { SetField(ref m_Default, value, nameof(Default)); }
        }

        public int Digits
        {
            get { return m_Digits; }
            set { SetField(ref m_Digits, value, nameof(Digits)); }
        }

        public string DefaultUnit
        {
            get { return m_DefaultUnit; }
            set { SetField(ref m_DefaultUnit, value ?? string.Empty, nameof(DefaultUnit)); }
        }

        /// <summary>
        /// Returns the same text as DefaultUnit.
        /// </summary>
        public string Unit => m_DefaultUnit;

        public DiscreteValueCollection<double> DiscreteValues => m_DiscreteValues;

        public ParseResult ValidateValue(double? value)
        {
            // A missing value passes only where AllowNullValue is set.
            if (!value.HasValue)
                return CheckNull();
            // NaN is rejected first because every comparison with NaN is false, so the range check
            // below would let it through.
            if (double.IsNaN(value.Value))
                return ParseResult.Failed("The value is not a number.");
            // A named value is allowed besides the numbers of the range (e.g. "Auto" as -1 next to 0 to 100).
            if (m_DiscreteValues.Count > 0 && m_DiscreteValues.Find(value.Value) != null)
                return ParseResult.Successful;
            // Both ends are inclusive: for 0 to 100, 0 and 100 pass and 100.5 fails, unless 100.5
            // is a named value.
            if (m_Range != null)
            {
                if (value.Value < m_Range.Minimum || value.Value > m_Range.Maximum)
                    return ParseResult.Failed(string.Format(CultureInfo.CurrentCulture, "The value {0} lies outside {1} to {2}.", value.Value, m_Range.Minimum, m_Range.Maximum));
                return ParseResult.Successful;
            }
            // Without a range, a non-empty set of named values is the whole allowed set (with the
            // values 1 and 2, 3 fails), while an empty set lets every number other than NaN
            // through.
            if (m_DiscreteValues.Count > 0 && m_DiscreteValues.Find(value.Value) == null)
                return ParseResult.Failed(string.Format(CultureInfo.CurrentCulture, "The value {0} is none of the allowed values.", value.Value));
            return ParseResult.Successful;
        }

        public override ParseResult Validate(string bindingValue, IFormatProvider formatInfo)
        {
            double? value;
            // Parsing decides whether the text is null, a number or a named value; only a
            // successful parse goes on to the value checks, so blank text ends in CheckNull.
            ParseResult result = TryParse(bindingValue, formatInfo, out value);
            return result.Success ? ValidateValue(value) : result;
        }

        /// <summary>Reads the text: a number of the culture, or the localized or plain name of a named value; empty is null.</summary>
        public ParseResult TryParse(string text, IFormatProvider formatInfo, out double? value)
        {
            value = null;
            // Blank text parses to null with success; ValidateValue then decides whether null is
            // allowed.
            if (string.IsNullOrWhiteSpace(text))
                return ParseResult.Successful;
            text = text.Trim();
            // The unit is removed only as an exact, case-sensitive suffix: with the unit "mL", "5
            // mL" becomes "5", but "5 ml" is left whole and fails to parse.
            if (m_DefaultUnit.Length > 0 && text.EndsWith(m_DefaultUnit, StringComparison.Ordinal))
                text = text.Substring(0, text.Length - m_DefaultUnit.Length).Trim();
            double number;
            // Numbers are tried first, so a named value whose name is itself number text, such as
            // "10" for the value 1, is read as the number 10.
            if (double.TryParse(text, NumberStyles.Float, NumericFormatInfo.CultureOf(formatInfo), out number))
            {
                value = number;
                return ParseResult.Successful;
            }
            foreach (var discreteValue in m_DiscreteValues)
            {
                // Both the key and its localized text are accepted, compared ordinally; the first
                // match in insertion order wins.
                if (string.Equals(discreteValue.Name, text, StringComparison.Ordinal) || string.Equals(m_DiscreteValues.GetDisplayName(discreteValue), text, StringComparison.Ordinal))
                {
                    value = discreteValue.Value;
                    return ParseResult.Successful;
                }
            }
            // The message shows the text after trimming and unit removal, not the raw input.
            return new ParseResult(ParseError.CouldNotParse, string.Format(CultureInfo.CurrentCulture, "'{0}' is not a number.", text));
        }

        public string FormatRange(IFormatProvider formatInfo)
        {
            // Without a range the result is empty. Each end goes through Format, so with 1 digit
            // and a culture using a decimal comma, 0 to 100 shows as "[0,0...100,0]", with units
            // where the format asks for them.
            return m_Range == null ? string.Empty
                : string.Format(CultureInfo.InvariantCulture, "[{0}...{1}]", Format(m_Range.Minimum, formatInfo), Format(m_Range.Maximum, formatInfo));
        }

        public string Format(double? value, IFormatProvider formatInfo)
        {
            if (!value.HasValue)
                return string.Empty;
            var format = formatInfo as FormatInfo;
            // Names are shown only when there is no range and the format is absent or asks for
            // names; with a range every value is shown as a number, a named one included.
            var discreteValue = m_Range == null && (format == null || format.UseNames) ? m_DiscreteValues.Find(value.Value) : null;
            if (discreteValue != null)
                return m_DiscreteValues.GetDisplayName(discreteValue);
            var numericFormat = formatInfo as NumericFormatInfo;
            // Negative digit counts are treated as 0.
            string digits = Math.Max(0, m_Digits).ToString(CultureInfo.InvariantCulture);
            // A NumericFormatInfo without a digit limit gives round-trip "R". With significant
            // digits it gives "G", or "E" when scientific, plus the digit count; otherwise it
            // gives fixed "F". For 3.14159 and 2 digits, F2 gives 3.14, G2 gives 3.1 and E2 gives
            // 3.14E+000.
            string pattern = numericFormat != null && !numericFormat.LimitDigits ? "R"
                : numericFormat != null && numericFormat.Precision == PrecisionMode.SignificantDigits ? (numericFormat.Scientific ? "E" : "G") + digits
                : "F" + digits;
            string text = value.Value.ToString(pattern, NumericFormatInfo.CultureOf(formatInfo));
            // The unit follows one space and is added only when the format is a FormatInfo asking
            // for units; TryParse removes the unit and trims that space when the text is read
            // back.
            if (format != null && format.UseUnits && m_DefaultUnit.Length > 0)
                text += " " + m_DefaultUnit;
            return text;
        }

        public override object Clone()
        {
            // The base copy still shares the range and the collection with this type, so both are
            // replaced with copies.
            var clone = (TypeNumeric)base.Clone();
            clone.m_Range = m_Range == null ? null : (Range<double>)m_Range.Clone();
            clone.m_DiscreteValues = m_DiscreteValues.Clone();
            return clone;
        }

        protected override void UpdateFrom(TypeBase other)
        {
            var type = (TypeNumeric)other;
            // The range and the named values are copied, not shared with the source, so later
            // edits to the source do not reach this type.
            m_Range = type.m_Range == null ? null : (Range<double>)type.m_Range.Clone();
            m_Default = type.m_Default;
            m_Digits = type.m_Digits;
            m_DefaultUnit = type.m_DefaultUnit;
            m_DiscreteValues = type.m_DiscreteValues.Clone();
        }

        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);
            // Null is written for both ends when there is no range.
            writer.WriteDouble(m_Range == null ? null : m_Range.Minimum);
            writer.WriteDouble(m_Range == null ? null : m_Range.Maximum);
            writer.WriteDouble(m_Default);
            writer.WriteInt(m_Digits);
            writer.WriteString(m_DefaultUnit);
            // Each named value adds its value and key in insertion order, so the same values in
            // another order hash differently, matching SameValues in Equals.
            foreach (var discreteValue in m_DiscreteValues)
            {
                writer.WriteDouble(discreteValue.Value);
                writer.WriteString(discreteValue.Name);
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as TypeNumeric;
            // base.Equals has already matched the exact class, so other is not null here. Ranges
            // go through object.Equals, so two missing ranges are equal.
            return base.Equals(obj) && Equals(m_Range, other.m_Range) && m_Default == other.m_Default && m_Digits == other.m_Digits
                && string.Equals(m_DefaultUnit, other.m_DefaultUnit, StringComparison.Ordinal) && m_DiscreteValues.SameValues(other.m_DiscreteValues);
        }

        public override int GetHashCode()
        {
            // Uses only fields Equals also compares, so equal types hash equal; m_DefaultUnit is
            // kept non-null by the constructor and the setter.
            return base.GetHashCode() ^ m_Default.GetHashCode() ^ (m_Digits * 17) ^ m_DefaultUnit.GetHashCode();
        }
    }

    public interface ITypeString : IType
    {
        string Default { get; }

        /// <summary>The longest text allowed.</summary>
        int MaxLength { get; }

        /// <summary>An empty text is allowed.</summary>
        bool AllowEmptyString { get; }

        /// <summary>The texts offered for selection (others are allowed too).</summary>
        DiscreteValueCollection<string> DiscreteValues { get; }

        /// <summary>
        /// Checks null, then emptiness, then length; the named values play no part.
        /// </summary>
        ParseResult ValidateValue(string value);
    }

    [CmDataContract]
    public class TypeString : TypeBase, ITypeString
    {
        [CmDataMember(MemberName = "MaxLength")]
        private int m_MaxLength;

        [CmDataMember(MemberName = "Default")]
        private string m_Default;

        [CmDataMember(MemberName = "AllowEmptyString")]
        private bool m_AllowEmptyString;

        /// <summary>
        /// These texts are only offered; ValidateValue never looks at them.
        /// </summary>
        [CmDataMember(MemberName = "DiscreteValues")]
        private DiscreteValueCollection<string> m_DiscreteValues = new DiscreteValueCollection<string>();

        /// <summary>Any text, empty by default.</summary>
        public TypeString()
            : this(int.MaxValue, string.Empty, false, false, true)
        {
        }

        /// <summary>
        /// A null value is not allowed here, but an empty text is.
        /// </summary>
        public TypeString(int maxLength, string defaultValue = "")
            : this(maxLength, defaultValue, false, false, true)
        {
        }

        /// <param name="allowReplacement">A value may be missing (AllowNullValue).</param>
        /// <param name="allowRemoval">Values are shown but not written (IsValueReadOnly).</param>
        /// <param name="allowEmpty">An empty text is allowed.</param>
        public TypeString(int maxLength, string defaultValue, bool allowReplacement, bool allowRemoval, bool allowEmpty = true)
            : this(maxLength, defaultValue, null, allowReplacement, allowRemoval, allowEmpty)
        {
        }

        public TypeString(int maxLength, string defaultValue, DiscreteValueCollection<string> discreteValues, bool allowReplacement, bool allowRemoval, bool allowEmpty)
            : base(allowReplacement, allowRemoval)
        {
            // MaxLength is taken as given: 0 lets only the empty text through, and only where
            // empty text is allowed.
            m_MaxLength = maxLength;
            m_Default = defaultValue;
            m_AllowEmptyString = allowEmpty;
            // A given collection is stored as it is, shared with the caller.
            m_DiscreteValues = discreteValues ?? new DiscreteValueCollection<string>();
        }

        public string Default
        {
            get { return m_Default; }
            set { SetField(ref m_Default, value, nameof(Default)); }
        }

        public int MaxLength
        {
            get { return m_MaxLength; }
            set { SetField(ref m_MaxLength, value, nameof(MaxLength)); }
        }

        public bool AllowEmptyString
        {
            get { return m_AllowEmptyString; }
            set { SetField(ref m_AllowEmptyString, value, nameof(AllowEmptyString)); }
        }

        public DiscreteValueCollection<string> DiscreteValues => m_DiscreteValues;

        public ParseResult ValidateValue(string value)
        {
            // A null value is judged by AllowNullValue before any text rule, and an empty text by
            // AllowEmptyString before the length check. With MaxLength 5, "abcde" passes and
            // "abcdef" fails.
            if (value == null)
                return CheckNull();
            if (value.Length == 0 && !m_AllowEmptyString)
                return ParseResult.Failed("A text is required.");
            if (value.Length > m_MaxLength)
                return ParseResult.Failed(string.Format(CultureInfo.CurrentCulture, "The text is longer than {0} characters.", m_MaxLength));
            return ParseResult.Successful;
        }

        public override ParseResult Validate(string bindingValue, IFormatProvider formatInfo)
        {
            // The text is checked as it is, without trimming, and the format is not used, so a
            // blank "  " counts as a text of two characters.
            return ValidateValue(bindingValue);
        }

        public override object Clone()
        {
            var clone = (TypeString)base.Clone();
            // Only the collection needs a copy; the other fields are value types or strings, which
            // cannot change.
            clone.m_DiscreteValues = m_DiscreteValues.Clone();
            return clone;
        }

        protected override void UpdateFrom(TypeBase other)
        {
            var type = (TypeString)other;
            m_MaxLength = type.m_MaxLength;
            m_Default = type.m_Default;
            m_AllowEmptyString = type.m_AllowEmptyString;
            m_DiscreteValues = type.m_DiscreteValues.Clone();
        }

        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);
            writer.WriteInt(m_MaxLength);
            writer.WriteString(m_Default);
            writer.WriteBool(m_AllowEmptyString);
            // Each offered text adds its value and key in insertion order.
            foreach (var discreteValue in m_DiscreteValues)
            {
                writer.WriteString(discreteValue.Value);
                writer.WriteString(discreteValue.Name);
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as TypeString;
            // base.Equals has already matched the exact class, so other is not null here.
            return base.Equals(obj) && m_MaxLength == other.m_MaxLength && string.Equals(m_Default, other.m_Default, StringComparison.Ordinal)
                && m_AllowEmptyString == other.m_AllowEmptyString && m_DiscreteValues.SameValues(other.m_DiscreteValues);
        }

        public override int GetHashCode()
        {
            // Uses only fields Equals also compares, so equal types hash equal.
            return base.GetHashCode() ^ (m_MaxLength * 17) ^ (m_Default == null ? 0 : m_Default.GetHashCode());
        }
    }

    public interface ITypeDateTime : IType
    {
        DateTime? Default { get; }

        /// <summary>The allowed range; null allows every date.</summary>
        IRange<DateTime> Range { get; }

        ParseResult ValidateValue(DateTime? value);
    }

    [CmDataContract]
    public class TypeDateTime : TypeBase, ITypeDateTime
    {
        [CmDataMember(MemberName = "Default")]
        private DateTime? m_Default;

        /// <summary>
        /// Null allows every date; only the constructor taking a range sets it.
        /// </summary>
        [CmDataMember(MemberName = "Range")]
        private Range<DateTime> m_Range;

        /// <summary>Any date, none by default.</summary>
        public TypeDateTime()
            : this(true, false)
        {
        }

        /// <summary>
        /// Null values are allowed, nothing is read-only and no default is set.
        /// </summary>
        public TypeDateTime(IRange<DateTime> range)
            : this(true, false)
        {
            m_Range = range == null ? null : new Range<DateTime>(range.Minimum, range.Maximum);
        }

        /// <summary>
        /// Sets no range, so every date passes ValidateValue.
        /// </summary>
        public TypeDateTime(bool allowNullValue, bool isValueReadOnly, DateTime? defaultValue = null)
            : base(allowNullValue, isValueReadOnly)
        {
            m_Default = defaultValue;
        }

        public DateTime? Default
        {
            get { return m_Default; }
            set { SetField(ref m_Default, value, nameof(Default)); }
        }

        public IRange<DateTime> Range => m_Range;

        /// <summary>The same definition for dates without offset (the defaults keep their local time).</summary>
        public static TypeDateTime FromTypeDateTimeOffset(ITypeDateTimeOffset type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            // LocalDateTime moves the default into the machine's time zone: 12:00 at +02:00
            // becomes 11:00 on a machine at +01:00. No range is carried over, because the offset
            // type has none.
            return new TypeDateTime(type.AllowNullValue, type.IsValueReadOnly, type.Default.HasValue ? type.Default.Value.LocalDateTime : null);
        }

        public ParseResult ValidateValue(DateTime? value)
        {
            if (!value.HasValue)
                return CheckNull();
            // Both ends are inclusive and compared as DateTime values, which ignores their Kind.
            if (m_Range != null && (value.Value < m_Range.Minimum || value.Value > m_Range.Maximum))
                return ParseResult.Failed(string.Format(CultureInfo.CurrentCulture, "The date {0} lies outside {1} to {2}.", value.Value, m_Range.Minimum, m_Range.Maximum));
            return ParseResult.Successful;
        }

        public override ParseResult Validate(string bindingValue, IFormatProvider formatInfo)
        {
            // Blank input counts as a missing value, so it passes only where AllowNullValue is
            // set.
            if (string.IsNullOrWhiteSpace(bindingValue))
                return CheckNull();
            DateTime value;
            // The text is parsed with the culture NumericFormatInfo.CultureOf gives for the format
            // and with no style flags; a parsed date then goes through the range check.
            if (!DateTime.TryParse(bindingValue, NumericFormatInfo.CultureOf(formatInfo), DateTimeStyles.None, out value))
                return new ParseResult(ParseError.CouldNotParse, string.Format(CultureInfo.CurrentCulture, "'{0}' is not a date.", bindingValue));
            return ValidateValue(value);
        }

        public override object Clone()
        {
            var clone = (TypeDateTime)base.Clone();
            // The range is copied, so the clone and the original do not share it.
            clone.m_Range = m_Range == null ? null : (Range<DateTime>)m_Range.Clone();
            return clone;
        }

        protected override void UpdateFrom(TypeBase other)
        {
            var type = (TypeDateTime)other;
            m_Default = type.m_Default;
            m_Range = type.m_Range == null ? null : (Range<DateTime>)type.m_Range.Clone();
        }

        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);
            writer.WriteDateTime(m_Default);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TypeDateTime;
            // Ranges go through object.Equals, so two missing ranges count as equal.
            return base.Equals(obj) && m_Default == other.m_Default && Equals(m_Range, other.m_Range);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ m_Default.GetHashCode();
        }
    }

    public interface ITypeDateTimeOffset : IType
    {
        DateTimeOffset? Default { get; }

        ParseResult ValidateValue(DateTimeOffset? value);
    }

    [CmDataContract]
    public class TypeDateTimeOffset : TypeBase, ITypeDateTimeOffset
    {
        /// <summary>
        /// This type's only field; there is no range, so any date that parses passes.
        /// </summary>
        [CmDataMember(MemberName = "Default")]
        private DateTimeOffset? m_Default;

        /// <summary>Any date, none by default.</summary>
        public TypeDateTimeOffset()
            : this(true, false)
        {
        }

        public TypeDateTimeOffset(bool allowNullValue, bool isValueReadOnly, DateTimeOffset? defaultValue = null)
            : base(allowNullValue, isValueReadOnly)
        {
            m_Default = defaultValue;
        }

        /// <summary>
        /// Nothing but Update changes it after construction.
        /// </summary>
        public DateTimeOffset? Default => m_Default;

        /// <summary>The same definition for dates with offset (a default date is taken as local time).</summary>
        public static TypeDateTimeOffset FromTypeDateTime(ITypeDateTime type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            // The default date goes through TypeSystemUtilities.CreateOffsetWithRangeCheck to get
            // its offset.
            return new TypeDateTimeOffset(type.AllowNullValue, type.IsValueReadOnly,
                type.Default.HasValue ? TypeSystemUtilities.CreateOffsetWithRangeCheck(type.Default.Value) : null);
        }

        public ParseResult ValidateValue(DateTimeOffset? value)
        {
            // With no range, the null check is the only check.
            return value.HasValue ? ParseResult.Successful : CheckNull();
        }

        public override ParseResult Validate(string bindingValue, IFormatProvider formatInfo)
        {
            if (string.IsNullOrWhiteSpace(bindingValue))
                return CheckNull();
            DateTimeOffset value;
            // The parsed value is not checked further; a successful parse is enough.
            if (!DateTimeOffset.TryParse(bindingValue, NumericFormatInfo.CultureOf(formatInfo), DateTimeStyles.None, out value))
                return new ParseResult(ParseError.CouldNotParse, string.Format(CultureInfo.CurrentCulture, "'{0}' is not a date.", bindingValue));
            return ParseResult.Successful;
        }

        protected override void UpdateFrom(TypeBase other)
        {
            // The default is a value type, so a plain copy keeps the two types independent, and no
            // Clone override is needed.
            m_Default = ((TypeDateTimeOffset)other).m_Default;
        }

        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);
            writer.WriteDateTimeOffset(m_Default);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TypeDateTimeOffset;
            return base.Equals(obj) && m_Default == other.m_Default;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ m_Default.GetHashCode();
        }
    }

    public interface ITypeNumericRange : IType
    {
        /// <summary>The range both ends must lie in; null allows any number.</summary>
        IRange<double> Range { get; }

        /// <summary>Whether both ends are allowed; where not, the description tells why.</summary>
        bool CheckRange(double minimum, double maximum, out string description);

        /// <summary>The ends a new range starts with.</summary>
        double? DefaultMinimum { get; }

        double? DefaultMaximum { get; }

        int Digits { get; }

        string DefaultUnit { get; }

        /// <summary>Named values an end may take besides the numbers of the range (e.g. "Auto").</summary>
        DiscreteValueCollection<double> DiscreteMinimumValues { get; }

        DiscreteValueCollection<double> DiscreteMaximumValues { get; }
    }

    /// <summary>The type of numeric ranges: both ends within a range, shown with the digits and unit.</summary>
    [CmDataContract]
    public class TypeNumericRange : TypeBase, ITypeNumericRange
    {
        [CmDataMember(MemberName = "Range")]
        private Range<double> m_Range;

        [CmDataMember(MemberName = "Digits")]
        private int m_Digits;

        [CmDataMember(MemberName = "DefaultUnit")]
        private string m_DefaultUnit = string.Empty;

        [CmDataMember(MemberName = "DefaultMinimum")]
        private double? m_DefaultMinimum;

        [CmDataMember(MemberName = "DefaultMaximum")]
        private double? m_DefaultMaximum;

        /// <summary>
        /// Unlike in TypeNumeric these may be null: the shorter constructor leaves them unset, and
        /// IsDiscrete, Clone and UpdateFrom all allow for that.
        /// </summary>
        [CmDataMember(MemberName = "DiscreteMinimumValues")]
        private DiscreteValueCollection<double> m_DiscreteMinimumValues;

        [CmDataMember(MemberName = "DiscreteMaximumValues")]
        private DiscreteValueCollection<double> m_DiscreteMaximumValues;

        /// <summary>Any range of numbers, both ends may be missing.</summary>
        public TypeNumericRange()
            : this(null, 2, string.Empty, true, false)
        {
        }

        /// <summary>
        /// Leaves both default ends null and sets no named values.
        /// </summary>
        public TypeNumericRange(IRange<double> range, int digits, string defaultUnit, bool allowNullValue, bool isValueReadOnly)
            : base(allowNullValue, isValueReadOnly)
        {
            m_Range = range == null ? null : new Range<double>(range.Minimum, range.Maximum);
            m_Digits = digits;
            m_DefaultUnit = defaultUnit ?? string.Empty;
        }

        /// <summary>A range type with the ends a new range starts with and the named values (e.g. "Auto") each end may take besides the numbers of the range.</summary>
        public TypeNumericRange(IRange<double> range, double? defaultMinimum, double? defaultMaximum, int digits, string defaultUnit,
            DiscreteValueCollection<double> discreteMinimumValues, DiscreteValueCollection<double> discreteMaximumValues,
            bool allowNullValue = true, bool isValueReadOnly = false)
            : this(range, digits, defaultUnit, allowNullValue, isValueReadOnly)
        {
            m_DefaultMinimum = defaultMinimum;
            m_DefaultMaximum = defaultMaximum;
            // Stored as given, so the caller and this type share them.
            m_DiscreteMinimumValues = discreteMinimumValues;
            m_DiscreteMaximumValues = discreteMaximumValues;
        }

        public IRange<double> Range => m_Range;

        public int Digits => m_Digits;

        public string DefaultUnit => m_DefaultUnit;

        public double? DefaultMinimum => m_DefaultMinimum;

        public double? DefaultMaximum => m_DefaultMaximum;

        public DiscreteValueCollection<double> DiscreteMinimumValues => m_DiscreteMinimumValues;

        public DiscreteValueCollection<double> DiscreteMaximumValues => m_DiscreteMaximumValues;

        private static bool IsDiscrete(DiscreteValueCollection<double> values, double value)
        {
            // Compares with ==, so only an exact value matches; a null collection has no named
            // values.
            return values != null && values.Any(discrete => discrete.Value == value);
        }

        /// <summary>Whether both ends are allowed and the minimum is not above the maximum.</summary>
        public ParseResult ValidateValues(double? minimum, double? maximum)
        {
            // Index 0 checks the minimum against the named minimum values, index 1 the maximum
            // against the named maximum values. A named end skips the range check, and the first
            // failing end decides the message.
            for (int index = 0; index < 2; index++)
            {
                double? end = index == 0 ? minimum : maximum;
                if (!end.HasValue)
                {
                    // A missing end fails only where AllowNullValue is off, and CheckNull then
                    // gives the failure.
                    if (!AllowNullValue)
                        return CheckNull();
                }
                else if (IsDiscrete(index == 0 ? m_DiscreteMinimumValues : m_DiscreteMaximumValues, end.Value))
                    continue;
                else if (m_Range != null && (end.Value < m_Range.Minimum || end.Value > m_Range.Maximum))
                    return ParseResult.Failed(string.Format(CultureInfo.CurrentCulture, "The value {0} lies outside {1} to {2}.", end.Value, m_Range.Minimum, m_Range.Maximum));
            }
            // The order check is skipped where an end is missing or either end is a named value.
            // With range 0 to 100 and -1 as a named minimum, (-1, 50) passes, (60, 50) fails as
            // reversed, and (150, 200) fails because its minimum is outside the range, before the
            // order is checked.
            if (minimum.HasValue && maximum.HasValue && minimum.Value > maximum.Value
                && !IsDiscrete(m_DiscreteMinimumValues, minimum.Value) && !IsDiscrete(m_DiscreteMaximumValues, maximum.Value))
                return ParseResult.Failed("The minimum lies above the maximum.");
            return ParseResult.Successful;
        }

        public bool CheckRange(double minimum, double maximum, out string description)
        {
            ParseResult result = ValidateValues(minimum, maximum);
            // The description is the message ValidateValues returned, so on failure it holds the
            // reason.
            description = result.Message;
            return result.Success;
        }

        /// <summary>Checks a range written as "minimum - maximum".</summary>
        public override ParseResult Validate(string bindingValue, IFormatProvider formatInfo)
        {
            double? minimum, maximum;
            // NumericRange.TryParse splits the text into its two ends; text it cannot read fails
            // with CouldNotParse before any value check.
            if (!NumericRange.TryParse(bindingValue, formatInfo, out minimum, out maximum))
                return new ParseResult(ParseError.CouldNotParse, string.Format(CultureInfo.CurrentCulture, "'{0}' is not a range.", bindingValue));
            return ValidateValues(minimum, maximum);
        }

        public override object Clone()
        {
            var clone = (TypeNumericRange)base.Clone();
            clone.m_Range = m_Range == null ? null : (Range<double>)m_Range.Clone();
            // Null collections stay null in the clone; existing ones are copied.
            clone.m_DiscreteMinimumValues = m_DiscreteMinimumValues?.Clone();
            clone.m_DiscreteMaximumValues = m_DiscreteMaximumValues?.Clone();
            return clone;
        }

        protected override void UpdateFrom(TypeBase other)
        {
            var type = (TypeNumericRange)other;
            // The range and the named values are copied, and null ones stay null, so this type
            // shares nothing with the source.
            m_Range = type.m_Range == null ? null : (Range<double>)type.m_Range.Clone();
            m_Digits = type.m_Digits;
            m_DefaultUnit = type.m_DefaultUnit;
            m_DefaultMinimum = type.m_DefaultMinimum;
            m_DefaultMaximum = type.m_DefaultMaximum;
            m_DiscreteMinimumValues = type.m_DiscreteMinimumValues?.Clone();
            m_DiscreteMaximumValues = type.m_DiscreteMaximumValues?.Clone();
        }

        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);
            writer.WriteDouble(m_Range == null ? null : m_Range.Minimum);
            writer.WriteDouble(m_Range == null ? null : m_Range.Maximum);
            writer.WriteInt(m_Digits);
            writer.WriteString(m_DefaultUnit);
            writer.WriteDouble(m_DefaultMinimum);
            writer.WriteDouble(m_DefaultMaximum);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TypeNumericRange;
            // base.Equals has already matched the exact class, so other is not null here.
            return base.Equals(obj) && Equals(m_Range, other.m_Range) && m_Digits == other.m_Digits && string.Equals(m_DefaultUnit, other.m_DefaultUnit, StringComparison.Ordinal)
                && m_DefaultMinimum == other.m_DefaultMinimum && m_DefaultMaximum == other.m_DefaultMaximum;
        }

        public override int GetHashCode()
        {
            // Only Digits is added to the base hash; Equals compares it too, so equal types hash
            // equal.
            return base.GetHashCode() ^ (m_Digits * 17);
        }
    }
}
