/*
 * Holds the value of a query rule, either as one typed value (numeric, string, date-time or
 * date-time-offset) or as a report formula. The formula is kept in invariant form with a cached
 * localized copy. Text comes in through Parse or the BindingValue setter: IsFormulaValue decides,
 * using the owner's AllowFormulaValues, whether the text is a formula, and otherwise the typed
 * value parses it. In dynamic mode, set by the owner-only constructor, Parse may first replace the
 * typed value with one whose type is guessed from the text. Most other members forward to
 * whichever typed value is set, through Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public class QueryValue : INumericValue, IStringValue, IDateTimeValue, IDateTimeOffsetValue
    {
        #region Private Members

        /// <summary>
        /// this is to minimize the mass display of decimals
        /// e.g "15.1" should be 3 digits instead of 8 digits
        /// </summary>
        internal static readonly int MaximumTypeNumericDigits = 3;
        #endregion

        #region Public Properties and Fields

        /// <summary>
        /// Each constructor leaves exactly one of the four typed-value properties non-null. Parse
        /// in dynamic mode clears all four before creating the new one.
        /// </summary>
        public IDateTimeValue DateTimeValue { get; private set; }
        public IDateTimeOffsetValue DateTimeOffsetValue { get; private set; }

        /// <summary>
        /// Never returns null: an unset field reads as an empty string, and an empty string means
        /// "no formula" throughout the class.
        /// </summary>
        public string InvariantFormulaValue
        {
            get
            {
                if (m_InvariantFormulaValue == null) { m_InvariantFormulaValue = string.Empty; }
                return m_InvariantFormulaValue;
            }
            private set
            {
                m_InvariantFormulaValue = value;
                // Every assignment rebuilds the localized copy, so the two fields stay in step.
                // m_LocalizedFormulaValue is written nowhere else.
                m_LocalizedFormulaValue = ReportFormulaExtensions.GetLocalizedReportFormula(m_InvariantFormulaValue);
            }
        }
        private string m_InvariantFormulaValue = null;
        private string m_LocalizedFormulaValue = null;

        /// <summary>
        /// True when there is a formula or the typed value holds something. A string value counts
        /// even when empty if its type allows empty strings.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return !string.IsNullOrEmpty(InvariantFormulaValue)
                    || (NumericValue != null && NumericValue.Value != null)
                    || (DateTimeValue != null && DateTimeValue.Value != null)
                    || (DateTimeOffsetValue != null && DateTimeOffsetValue.Value != null)
                    || (StringValue != null && (((ITypeString)StringValue.ChromeleonType).AllowEmptyString || !string.IsNullOrEmpty(StringValue.Value)));
            }
        }

        public INumericValue    NumericValue    { get; private set; }
        /// <summary>
        /// Unwraps the raw value, checking numeric, date-time, date-time-offset, then string. A
        /// date-time-offset is returned as its DateTime part, which drops the offset; a null offset
        /// value gives null.
        /// </summary>
        public object RealValue
        {
            get
            {
                if (NumericValue != null)          { return NumericValue.Value; }
                if (DateTimeValue != null)         { return DateTimeValue.Value; }
                if (DateTimeOffsetValue != null)   { return (DateTimeOffsetValue.Value == null ? null : DateTimeOffsetValue.Value.Value.DateTime); }
                if (StringValue != null)           { return StringValue.Value; }
                throw new InvalidOperationException("Value not supported.");
            }
        }
        public IStringValue     StringValue     { get; private set; }

        /// <summary>
        /// Returns the typed value object itself, checking numeric, date-time, string, then
        /// date-time-offset. Throws InvalidOperationException if none is set.
        /// </summary>
        public IValue Value
        {
            get
            {
                if (NumericValue != null) return NumericValue;
                if (DateTimeValue != null) return DateTimeValue;
                if (StringValue != null) return StringValue;
                if (DateTimeOffsetValue != null) return DateTimeOffsetValue;
                throw new InvalidOperationException("Invalid value");
            }
        }

        //Is used to allow dynamic evaluation of the value type e.g string <-> Numeric
        private bool IsDynamicType { get; set; }

        /// <summary>
        /// IsFormulaValue asks it whether formula text is accepted. It is non-null after
        /// construction: each constructor either requires it or, when copying, falls back to the
        /// source's owner.
        /// </summary>
        private IQueryValueOwner Owner { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Starts with an empty typed value that CreateTypedValue makes for valueType; a type of
        /// unknown kind throws InvalidOperationException.
        /// </summary>
        public QueryValue(IType valueType, IQueryValueOwner owner)
        {
            if (valueType == null)
            {
                throw new ArgumentNullException("valueType");
            }

            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            CreateTypedValue(valueType);

            Owner = owner;
        }

        /// <summary>
        /// Stores the given value object itself, without copying it. It must implement one of the
        /// four value interfaces, or AssignTypedValue throws.
        /// </summary>
        public QueryValue(IValue value, IQueryValueOwner owner)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            AssignTypedValue(value);

            Owner = owner;
        }

        /// <summary>
        /// The typed value is cloned, and the formula, dynamic flag and owner are carried over; a
        /// null owner keeps the source's owner. A typed value that is not ICloneable throws
        /// InvalidOperationException.
        /// </summary>
        public QueryValue(QueryValue queryValue, IQueryValueOwner owner)
        {
            if (queryValue == null)
            {
                throw new ArgumentNullException("queryValue");
            }

            ICloneable thisValue = queryValue.Value as ICloneable;
            if (thisValue != null)
            {
                AssignTypedValue(thisValue.Clone() as IValue);
                InvariantFormulaValue = queryValue.InvariantFormulaValue;
                IsDynamicType = queryValue.IsDynamicType;
                Owner = owner != null ? owner : queryValue.Owner;
            }
            else
            {
                throw new InvalidOperationException("Value not cloneable");
            }
        }

        /// <summary>
        /// Dynamic mode starts with a default string value, and Parse may later replace it with a
        /// date-time or numeric value guessed from the text.
        /// </summary>
        public QueryValue(IQueryValueOwner owner)
        {
            if (owner == null) { throw new ArgumentNullException("owner"); }

            IsDynamicType = true;
            Owner = owner;
            StringValue = new StringValue();
        }
        #endregion

        #region Public Methods

        //Provide string support for binding
        public string BindingValue
        {
            // A formula is shown in its localized form; otherwise the typed value supplies the
            // text.
            get
            {
                if (string.IsNullOrEmpty(InvariantFormulaValue))
                {
                    return Value.BindingValue;
                }

                return m_LocalizedFormulaValue;
            }
            // Bound text is read as current-culture input. Formula text is stored in invariant
            // form and leaves the typed value untouched. Any other text clears the formula and
            // goes to the typed value, whose type does not change here, even in dynamic mode.
            set
            {
                if (IsFormulaValue(value, CultureInfo.CurrentCulture))
                {
                    InvariantFormulaValue = value.GetInvariantReportFormula();
                }
                else
                {
                    InvariantFormulaValue = string.Empty;
                    Value.BindingValue = value;
                }
            }
        }

        public IType ChromeleonType
        {
            get { return Value.ChromeleonType; }
        }

        public IFormatProvider DefaultFormatInfo
        {
            get { return Value.DefaultFormatInfo; }
            set { Value.DefaultFormatInfo = value; }
        }

        /// <summary>
        /// Uses the typed value's own format provider.
        /// </summary>
        public void Parse(string text)
        {
            Parse(text, DefaultFormatInfo);
        }

        //format information will be passed from already localized/invariant value
        public void Parse(string text, IFormatProvider formatProvider)
        {
            // The CultureInvariant flag decides both the culture used to detect a formula and
            // whether formula text is already invariant or must be converted.
            FormatInfo formatInfo = FormatInfo.From(formatProvider);
            try
            {
                if (IsFormulaValue(text, formatInfo.CultureInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture))
                {
                    InvariantFormulaValue = formatInfo.CultureInvariant
                                            ? text
                                            : text.GetInvariantReportFormula();
                }
                else
                {
                    // The formula is cleared before parsing, so a non-formula entry replaces any
                    // earlier formula even if the parse below fails.
                    InvariantFormulaValue = string.Empty;

                    if (IsDynamicType)
                    {
                        // The type is switched only when the text suggests one that differs from
                        // the current type. Text that reads as neither a date nor a number keeps
                        // the current type. All four properties are cleared first so that only the
                        // new typed value remains.
                        IType itemType = EvaluateTypeFromStringValue(text, formatInfo);
                        if (itemType != null && !itemType.Equals(Value.ChromeleonType))
                        {
                            StringValue = null;
                            NumericValue = null;
                            DateTimeValue = null;
                            DateTimeOffsetValue = null;
                            CreateTypedValue(itemType);
                        }
                    }

                    Value.Parse(text, formatInfo);
                }
            }
            catch
            {
                // Any exception from formula detection, type switching or parsing is swallowed
                // here. If the type allows null, the typed value is reset to null, and a string
                // whose type allows empty strings is reset to empty. Otherwise the typed value is
                // left as it is.
                if (ChromeleonType != null)
                {
                    if (ChromeleonType.AllowNullValue)
                    {
                        if (NumericValue != null)
                        {
                            NumericValue.Value = null;
                        }

                        if (DateTimeValue != null)
                        {
                            DateTimeValue.Value = null;
                        }
                        if (DateTimeOffsetValue != null)
                        {
                            DateTimeOffsetValue.Value = null;
                        }
                    }

                    if (StringValue != null)
                    {
                        ITypeString stringType = StringValue.ChromeleonType as ITypeString;
                        if (stringType != null && stringType.AllowEmptyString)
                        {
                            StringValue.Value = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the formula in localized or invariant form, following
        /// formatInfo.CultureInvariant. Without a formula, the typed value formats itself.
        /// </summary>
        public string ToString(FormatInfo formatInfo)
        {
            if (!string.IsNullOrEmpty(InvariantFormulaValue))
            {
                return !formatInfo.CultureInvariant
                            ? m_LocalizedFormulaValue
                            : InvariantFormulaValue;
            }

            return Value.ToString(formatInfo);
        }

        /// <summary>
        /// Checks text without changing this value. Formula text (detected in the current culture)
        /// is Successful. Other text is validated with FormatInfo.DefaultFormat against the guessed
        /// type in dynamic mode, or else the current type. Any exception becomes an InvalidValue
        /// result.
        /// </summary>
        public ParseResult Validate(string text)
        {
            ParseResult result = ParseResult.Successful;

            try
            {
                if (!IsFormulaValue(text, CultureInfo.CurrentCulture))
                {
                    IType itemType = IsDynamicType ? EvaluateTypeFromStringValue(text, FormatInfo.DefaultFormat) : null;
                    if (itemType == null)
                    {
                        itemType = Value.ChromeleonType;
                    }

                    result = itemType.Validate(text, FormatInfo.DefaultFormat);
                }
            }
            catch
            {
                result = ParseResult.FromError(ParseError.InvalidValue);
            }

            return result;
        }

        /// <summary>
        /// Pre-evaluation formulas are accepted even when the owner disallows formulas. Other text
        /// must parse as a report formula using the localization of the given culture.
        /// </summary>
        internal bool IsFormulaValue(string value, CultureInfo cultureInfo)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.IsPreEvaluationFormula())
                {
                    return true;
                }

                if (Owner.AllowFormulaValues)
                {
                    // Only the InvariantCulture instance selects invariant parsing; any other
                    // culture uses the current thread's parser localization.
                    ReportFormula formula = cultureInfo == CultureInfo.InvariantCulture
                                            ? new ReportFormula(ReportFormula.InvariantParserLocalization, value)
                                            : new ReportFormula(InjectionQueryRule.CurrentThreadParserLocalization, value);
                    // A root with neither a left nor a right child is rejected, so text that
                    // parses as a single node does not count as a formula.
                    if (formula.ParseError == null && formula.FormulaRootNode != null
                        && (formula.FormulaRootNode.LeftNode != null || formula.FormulaRootNode.RightNode != null))
                    {
                        // The formula is accepted only if it names at least one report category
                        // and each of them is a known category identifier, ignoring case. A
                        // formula with no categories returns false.
                        List<string> categories = formula.FindAllReportCategories().ToList();
                        return categories.Any() && categories.All(category => Evaluation.ReportCategories.Utilities.Constants.CategoryIdentifiers.Contains(category, StringComparer.OrdinalIgnoreCase));
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handlers are attached to the current typed value, which must implement
        /// INotifyPropertyChanged or the cast throws InvalidCastException.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { ((INotifyPropertyChanged)Value).PropertyChanged += value; }
            remove { ((INotifyPropertyChanged)Value).PropertyChanged -= value; }
        }

        /// <summary>
        /// obj is passed to the typed value's comparison as it is, without being unwrapped from a
        /// QueryValue.
        /// </summary>
        public int CompareTo(object obj)
        {
            return ((IComparable)Value).CompareTo(obj);
        }

        /// <summary>
        /// Goes through the copy constructor, which clones the typed value and keeps the same
        /// owner.
        /// </summary>
        public object Clone()
        {
            return new QueryValue(this, Owner);
        }

        /// <summary>
        /// These explicit interface members reach the matching typed value and throw
        /// InvalidOperationException when this value holds another kind. For example, reading
        /// INumericValue.Value on a string value throws.
        /// </summary>
        double? INumericValue.Value
        {
            get
            {
                AssertNumericValue();
                return NumericValue.Value;
            }
            set
            {
                AssertNumericValue();
                NumericValue.Value = value;
            }
        }

        DateTime? IDateTimeValue.Value
        {
            get
            {
                AssertDateTimeValue();
                return DateTimeValue.Value;
            }
            set
            {
                AssertDateTimeValue();
                DateTimeValue.Value = value;
            }
        }

        string IStringValue.Value
        {
            get
            {
                AssertStringValue();
                return StringValue.Value;
            }
            set
            {
                AssertStringValue();
                StringValue.Value = value;
            }
        }

        /// <summary>
        /// Reads and writes the flag on the date-time-offset value, so that typed value must be
        /// set.
        /// </summary>
        public bool UnknownTimeZone
        {
            get { return DateTimeOffsetValue.UnknownTimeZone; }
            set { DateTimeOffsetValue.UnknownTimeZone = value; }
        }

        DateTimeOffset? IDateTimeOffsetValue.Value
        {
            get { return DateTimeOffsetValue.Value; }
            set { DateTimeOffsetValue.Value = value; }
        }

        /// <summary>
        /// Against an object that is not a QueryValue, only the typed value is compared with it.
        /// Between two QueryValues, both the typed values and the invariant formula texts (compared
        /// ordinally) must match.
        /// </summary>
        public override bool Equals(object obj)
        {
            QueryValue other = obj as QueryValue;
            if (other == null)
            {
                return Value.Equals(obj);
            }

            return Value.Equals(other.Value) && string.Equals(InvariantFormulaValue, other.InvariantFormulaValue);
        }

        /// <summary>
        /// Combines the same two parts that Equals compares. InvariantFormulaValue is never null,
        /// so its hash can always be taken.
        /// </summary>
        public override int GetHashCode()
        {
            return Value.GetHashCode() ^ InvariantFormulaValue.GetHashCode();
        }

        /// <summary>
        /// Unlike ToString(FormatInfo), this returns a formula in its invariant form.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(InvariantFormulaValue))
            {
                return Value.ToString();
            }

            return InvariantFormulaValue;
        }
        #endregion

        #region Private Methods

        private void AssertDateTimeValue()
        {
            if (DateTimeValue == null) throw new InvalidOperationException("Not a DateTime value");
        }
        private void AssertNumericValue()
        {
            if (NumericValue == null) throw new InvalidOperationException("Not a Numeric value");
        }
        private void AssertStringValue()
        {
            if (StringValue == null) throw new InvalidOperationException("Not a String value");
        }

        /// <summary>
        /// The first interface the value implements, in the order numeric, string, date-time,
        /// date-time-offset, decides which property holds it; the other properties are not assigned
        /// here. A value that matches none, including null, throws InvalidOperationException.
        /// </summary>
        private void AssignTypedValue(IValue value)
        {
            this.NumericValue = value as INumericValue;
            if (NumericValue == null)
            {
                this.StringValue = value as IStringValue;
                if (StringValue == null)
                {
                    this.DateTimeValue = value as IDateTimeValue;
                    if (DateTimeValue == null)
                    {
                        this.DateTimeOffsetValue = value as IDateTimeOffsetValue;
                        if (DateTimeOffsetValue == null)
                        {
                            throw new InvalidOperationException("Invalid value");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates an empty typed value for the first type interface valueType implements, checked
        /// as numeric, string, date-time, then date-time-offset. Only that one property is
        /// assigned.
        /// </summary>
        private void CreateTypedValue(IType valueType)
        {
            ITypeNumeric numericType = valueType as ITypeNumeric;
            if (numericType != null)
            {
                NumericValue = new NumericValue(numericType);
                return;
            }

            ITypeString stringType = valueType as ITypeString;
            if (stringType != null)
            {
                StringValue = new StringValue(stringType);
                return;
            }

            ITypeDateTime dateTimeType = valueType as ITypeDateTime;
            if (dateTimeType != null)
            {
                DateTimeValue = new DateTimeValue(dateTimeType);
                return;
            }

            ITypeDateTimeOffset dateTimeOffsetType = valueType as ITypeDateTimeOffset;
            if (dateTimeOffsetType != null)
            {
                DateTimeOffsetValue = new DateTimeOffsetValue(dateTimeOffsetType, false);
                return;
            }
            throw new InvalidOperationException("Unknown value type");
        }

        /// <summary>
        /// Returns null when the text is empty or reads as neither a date nor a number. Returns a
        /// date-time type when DateTime.TryParse succeeds, and otherwise a numeric type whose
        /// Digits comes from the text.
        /// </summary>
        private IType EvaluateTypeFromStringValue(string value, FormatInfo formatInfo)
        {
            IType itemType = null;
            if (!string.IsNullOrEmpty(value))
            {
                DateTime dateValue;
                CultureInfo parseCulture = formatInfo.Culture;
                // Dates are checked before numbers and use the culture given by the format info, so
                // text that fits both patterns becomes a date.
                if (DateTime.TryParse(value, parseCulture, DateTimeStyles.None, out dateValue))
                {
                    itemType = new TypeDateTime();
                }
                else
                {
                    double doubleValue;
                    if (double.TryParse(value, NumberStyles.Float, parseCulture, out doubleValue))
                    {
                        // Precision used when the text has no decimal part.
                        int numericDigits = MaximumTypeNumericDigits;

                        // The separator comes from the invariant or the current culture, following
                        // CultureInvariant, and each of its characters splits the text.
                        char[] seperator = formatInfo.CultureInvariant
                                         ? CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator.ToArray()
                                         : CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToArray();

                        var decimalSplit = value.Split(seperator, StringSplitOptions.RemoveEmptyEntries);
                        if (decimalSplit.Length > 1)
                        {
                            // Digits is the length of the part after the last separator. For text
                            // that reaches this branch with "." as separator, "3.14159" splits
                            // into "3" and "14159", giving 5, and "15.1" gives 1. "42" does not
                            // split and keeps the default of 3.
                            numericDigits = Math.Max((decimalSplit.Last()).Length, 0);
                        }
                        itemType = new TypeNumeric() { Digits = numericDigits };
                    }
                }
            }
            return itemType;
        }
        #endregion
    }
}
