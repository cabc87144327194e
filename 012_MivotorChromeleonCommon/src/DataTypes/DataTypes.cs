// The value type system the data interfaces name; only the members callers use so far.
using System;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    public interface IType
    {
    }

    public interface IValue
    {
    }

    public interface INumericValue : IValue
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
        public double? Value { get; set; }
    }

    public class StringValue : IStringValue
    {
        public string Value { get; set; }

        public static implicit operator string(StringValue value)
        {
            return value == null ? null : value.Value;
        }
    }

    public class DateTimeOffsetValue : IValue
    {
    }

    public class NumericRange : INumericRange
    {
    }

    public class ParseResult
    {
    }

    public class Range<T>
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
