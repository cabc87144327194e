// The value type system the data interfaces name; only the members callers use so far.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    public interface IType
    {
        /// <summary>Values of this type are shown but not written.</summary>
        bool IsValueReadOnly { get; }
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

        /// <summary>The value as text, as it is bound to a control.</summary>
        string BindingValue { get; }
    }

    /// <summary>Tells when the value changes (an instrument's online values follow the instrument).</summary>
    public interface INumericValue : IValue, INotifyPropertyChanged
    {
        double? Value { get; }
    }

    public interface IStringValue : IValue
    {
        string Value { get; }
    }

    public interface INumericRange : IValue
    {
    }

    public interface IFormulaString : IValue
    {
    }

    public interface IInterpretedFormulaString : IFormulaString
    {
    }

    public class NumericValue : INumericValue
    {
        private double? m_Value;

        public double? Value
        {
            get { return m_Value; }
            set
            {
                if (m_Value == value)
                    return;
                m_Value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BindingValue)));
            }
        }

        public IType ChromeleonType { get; set; }

        /// <summary>The number in the current culture; empty when there is none.</summary>
        public string BindingValue => m_Value.HasValue ? m_Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class StringValue : IStringValue
    {
        public string Value { get; set; }

        public IType ChromeleonType { get; set; }

        public string BindingValue => Value ?? string.Empty;

        public static implicit operator string(StringValue value)
        {
            return value == null ? null : value.Value;
        }
    }

    public class DateTimeOffsetValue : IValue
    {
        public IType ChromeleonType { get; set; }

        /// <summary>Holds no value yet: empty.</summary>
        public string BindingValue => string.Empty;
    }

    public class NumericRange : INumericRange
    {
        public IType ChromeleonType { get; set; }

        /// <summary>Holds no value yet: empty.</summary>
        public string BindingValue => string.Empty;
    }

    public class ParseResult
    {
    }

    /// <summary>A range with low and high end.</summary>
    public interface IRange<T>
    {
        T Low { get; }

        T High { get; }
    }

    public class Range<T> : IRange<T>
    {
        public Range(T low, T high)
        {
            Low = low;
            High = high;
        }

        public T Low { get; private set; }

        public T High { get; private set; }
    }

    /// <summary>
    /// Value comparison of numeric values: two values are equal when both are missing or both
    /// hold the same number, whatever objects hold them.
    /// </summary>
    public static class TypeNumericHelper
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
}
