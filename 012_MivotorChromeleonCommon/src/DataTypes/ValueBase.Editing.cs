using System;
using System.ComponentModel;
using System.Globalization;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>
    /// Values set from texts (as bound to a control, or in a given format), texts checked without
    /// setting them, and edits that can be taken back.
    /// </summary>
    public abstract partial class ValueBase<TType, TValue> : IEditableObject, IFormattedValue, IParsedValue
    {
        private bool m_Editing;

        private TValue m_EditBackup;

        /// <summary>Sets the value from the text in the value's own format; throws a ParseException (an ArgumentException) for a text that is no allowed value.</summary>
        public void Parse(string text)
        {
            Parse(text, DefaultFormatInfo);
        }

        /// <summary>Sets the value from the text in the format; throws a ParseException (an ArgumentException) for a text that is no allowed value.</summary>
        public void Parse(string text, IFormatProvider formatInfo)
        {
            TValue parsed;
            ParseResult result = Parse(text, formatInfo, out parsed);
            if (result.Success && m_Type != null)
                result = ValidateValue(parsed);
            if (!result.Success)
                throw new ParseException(result);
            SetValue(parsed, true);
        }

        /// <summary>The value as text in the format.</summary>
        public string ToString(IFormatProvider formatInfo)
        {
            return Format(StoredValue, formatInfo);
        }

        /// <summary>Whether the text (in the value's own format) is a value the type allows.</summary>
        public ParseResult Validate(string text)
        {
            TValue parsed;
            ParseResult result = Parse(text, DefaultFormatInfo, out parsed);
            if (!result.Success || m_Type == null)
                return result;
            return ValidateValue(parsed);
        }

        /// <summary>Keeps the value, to be taken back by <see cref="CancelEdit"/>.</summary>
        public void BeginEdit()
        {
            if (!m_Editing)
            {
                m_EditBackup = StoredValue;
                m_Editing = true;
            }
        }

        /// <summary>Keeps the value set since <see cref="BeginEdit"/>.</summary>
        public void EndEdit()
        {
            m_Editing = false;
            m_EditBackup = default(TValue);
        }

        /// <summary>Takes back the value set since <see cref="BeginEdit"/>.</summary>
        public void CancelEdit()
        {
            if (m_Editing)
            {
                m_Editing = false;
                SetValue(m_EditBackup, true);
                m_EditBackup = default(TValue);
            }
        }
    }

    /// <summary>A value that writes itself as text in a given format.</summary>
    public interface IFormattedValue
    {
        string ToString(IFormatProvider formatInfo);
    }

    /// <summary>A value that reads itself from text in a given format.</summary>
    public interface IParsedValue
    {
        void Parse(string text, IFormatProvider formatInfo);
    }

    public partial class NumericRange : IFormattedValue
    {
        /// <summary>A range of the type, starting with the type's default ends.</summary>
        public NumericRange(ITypeNumericRange type)
            : this(type as TypeNumericRange, type?.DefaultMinimum, type?.DefaultMaximum)
        {
        }

        /// <summary>The range as text in the format ("minimum - maximum").</summary>
        public string ToString(IFormatProvider formatInfo)
        {
            return Format(formatInfo);
        }
    }

    /// <summary>Values of any kind written in a given format.</summary>
    public static class ValueTextExtensions
    {
        /// <summary>The value as text in the format; a value that cannot write itself so gives its binding text.</summary>
        public static string ToString(this IValue value, IFormatProvider formatInfo)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            var formatted = value as IFormattedValue;
            return formatted != null ? formatted.ToString(formatInfo) : value.BindingValue;
        }

        /// <summary>Sets the value from the text in the format; a value that cannot read itself so takes the text as its binding text.</summary>
        public static void Parse(this IValue value, string text, IFormatProvider formatInfo)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            var parsed = value as IParsedValue;
            if (parsed != null)
                parsed.Parse(text, formatInfo);
            else
                value.BindingValue = text;
        }
    }

    /// <summary>
    /// Checks and formats texts with a type of any kind: named values where the type has them, and
    /// the null value where allowed.
    /// </summary>
    public static class TypeTextExtensions
    {
        /// <summary>Whether the text is a value of the type; an empty text passes where null values are allowed.</summary>
        public static ParseResult Validate(this IType type, string text, IFormatProvider formatInfo, bool allowNullValue)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(text))
                return allowNullValue ? ParseResult.Successful : ParseResult.FromError(ParseError.EmptyString);
            return type.Validate(text, formatInfo);
        }

        /// <summary>The text written as the type writes its values (a number with its digits and unit); other texts as they are.</summary>
        public static string Format(this IType type, string text, IFormatProvider formatInfo)
        {
            var numericType = type as ITypeNumeric;
            var typeNumeric = type as TypeNumeric;
            double? value;
            if (numericType != null && typeNumeric != null && typeNumeric.TryParse(text, formatInfo, out value).Success)
                return numericType.Format(value, formatInfo);
            return text;
        }

        /// <summary>Reads the text as a number of the type; an empty text is no number (null), allowed where null values are (by default: where the type allows them).</summary>
        public static ParseResult TryParse(this ITypeNumeric type, string text, out double? value, IFormatProvider formatInfo, bool? allowNullValue = null)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return (allowNullValue ?? type.AllowNullValue) ? ParseResult.Successful : ParseResult.FromError(ParseError.EmptyString);
            var typeNumeric = type as TypeNumeric ?? new TypeNumeric(type);
            ParseResult result = typeNumeric.TryParse(text, formatInfo, out value);
            return result.Success ? type.ValidateValue(value) : result;
        }
    }
}
