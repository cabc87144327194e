using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>
    /// Enumerations of choices: a member is written in formulas as the text of its
    /// <see cref="ChoiceAttribute"/> (its name when it has none) and shown by the attribute's
    /// display name. Texts are matched ignoring case.
    /// </summary>
    public static class ChoiceHelper
    {
        private static ChoiceAttribute GetChoice(Type enumType, string memberName)
        {
            FieldInfo field = enumType.GetField(memberName, BindingFlags.Public | BindingFlags.Static);
            return field == null ? null : (ChoiceAttribute)Attribute.GetCustomAttribute(field, typeof(ChoiceAttribute));
        }

        private static IEnumerable<KeyValuePair<FieldInfo, ChoiceAttribute>> GetChoices(Type enumType)
        {
            return enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => new KeyValuePair<FieldInfo, ChoiceAttribute>(f, (ChoiceAttribute)Attribute.GetCustomAttribute(f, typeof(ChoiceAttribute))));
        }

        public static string ToFormulaString(this Enum value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            ChoiceAttribute choice = GetChoice(value.GetType(), value.ToString());
            return choice != null ? choice.FormulaString : value.ToString();
        }

        public static string ToQuotedFormulaString(Enum value)
        {
            return StringHelper.Quote(ToFormulaString(value));
        }

        public static string ToDisplayName(Enum value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            ChoiceAttribute choice = GetChoice(value.GetType(), value.ToString());
            return choice != null ? choice.DisplayName : value.ToString();
        }

        /// <summary>The member whose formula text (or, without a choice attribute, name) is the text; ignoring case.</summary>
        public static bool TryParse(Type enumType, string text, out object value)
        {
            value = null;
            if (text == null || enumType == null || !enumType.IsEnum)
                return false;
            string trimmed = text.Trim();
            foreach (KeyValuePair<FieldInfo, ChoiceAttribute> member in GetChoices(enumType))
            {
                string formulaString = member.Value != null ? member.Value.FormulaString : member.Key.Name;
                if (string.Equals(formulaString, trimmed, StringComparison.OrdinalIgnoreCase))
                {
                    value = member.Key.GetValue(null);
                    return true;
                }
            }
            return false;
        }

        public static bool TryParse<T>(string text, out T value) where T : struct
        {
            object parsed;
            if (TryParse(typeof(T), text, out parsed))
            {
                value = (T)parsed;
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>Like <see cref="TryParse{T}"/> for a text in quotes.</summary>
        public static bool TryParseQuotedString<T>(string quotedText, out T value) where T : struct
        {
            string text;
            if (StringHelper.TryUnquote(quotedText, out text))
                return TryParse(text, out value);
            value = default(T);
            return false;
        }

        public static bool ContainsFormulaString(Type enumType, string text)
        {
            object ignored;
            return TryParse(enumType, text, out ignored);
        }

        /// <summary>The tag of the choice of the enumeration with the formula text; null when none matches.</summary>
        public static object GetTagObject(Type enumType, string text)
        {
            if (text == null)
                return null;
            foreach (KeyValuePair<FieldInfo, ChoiceAttribute> member in GetChoices(enumType))
            {
                if (member.Value != null && string.Equals(member.Value.FormulaString, text.Trim(), StringComparison.OrdinalIgnoreCase))
                    return member.Value.Tag;
            }
            return null;
        }

        /// <summary>
        /// The header formula with the text added in parentheses: inside the quotes of a quoted
        /// header ("Area" gives "Area (2)"), else joined to the formula.
        /// </summary>
        public static string ExtendHeaderFormula(string headerFormula, string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return headerFormula;
            string header;
            if (string.IsNullOrEmpty(headerFormula))
                return StringHelper.Quote(extension);
            if (StringHelper.TryUnquote(headerFormula, out header))
                return StringHelper.Quote(header.Length > 0 ? header + " (" + extension + ")" : extension);
            return headerFormula + " + " + StringHelper.Quote(" (" + extension + ")");
        }

        /// <summary>The header formula with the display name of the choice added.</summary>
        public static string ExtendHeaderFormula(string headerFormula, Enum choice)
        {
            return ExtendHeaderFormula(headerFormula, ToDisplayName(choice));
        }
    }

    /// <summary>
    /// Converts the members of an enumeration of choices to and from their display names (the
    /// enumeration names it with <c>[TypeConverter(typeof(ChoiceConverter))]</c>).
    /// </summary>
    public class ChoiceConverter : EnumConverter
    {
        public ChoiceConverter(Type type)
            : base(type)
        {
        }

        /// <summary>The choice with the formula text (e.g. "to_even"); null when none has it.</summary>
        public object GetFromFormulaString(string formulaString)
        {
            object value;
            return ChoiceHelper.TryParse(EnumType, formulaString, out value) ? value : null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Enum)
            {
                var flags = (Enum)value;
                if (EnumType.IsDefined(typeof(FlagsAttribute), false) && !Enum.IsDefined(EnumType, value))
                {
                    // Multiple choices are joined with a space.
                    return string.Join(" ", Enum.GetValues(EnumType).Cast<Enum>()
                        .Where(v => Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0 && flags.HasFlag(v))
                        .Select(ChoiceHelper.ToDisplayName));
                }
                return ChoiceHelper.ToDisplayName(flags);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
            {
                foreach (Enum member in Enum.GetValues(EnumType))
                {
                    if (string.Equals(ChoiceHelper.ToDisplayName(member), text.Trim(), StringComparison.CurrentCultureIgnoreCase))
                        return member;
                }
                object parsed;
                if (ChoiceHelper.TryParse(EnumType, text, out parsed))
                    return parsed;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
