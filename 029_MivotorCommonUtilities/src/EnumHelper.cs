using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Mivotor.Common.Utilities.Properties;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Parsing, description and attribute lookups for enumeration values.
    /// </summary>
    public static class EnumHelper
    {
        public static bool TryParse<T>(string value, out T result)
        {
            object parsed;
            bool isSuccessful = TryParse(value, typeof(T), out parsed);
            result = isSuccessful ? (T)parsed : default(T);
            return isSuccessful;
        }

        /// <summary>
        /// Accepts a member name or a number, as Enum.Parse does; result is null on failure.
        /// </summary>
        public static bool TryParse(string value, Type enumType, out object result)
        {
            result = null;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            try
            {
                result = Enum.Parse(enumType, value);
                return true;
            }
            catch (ArgumentException)
            {
            }
            catch (OverflowException)
            {
            }
            return false;
        }

        /// <summary>
        /// The member's Description attribute text, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var attribute = GetEnumAttribute(value, typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute != null ? attribute.Description : value.ToString();
        }

        public static Attribute GetEnumAttribute(this Enum value, Type attributeType)
        {
            // A further name of a value (an alias) carries no attributes: every name of the value is looked at.
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                Attribute attribute = value.Equals(field.GetValue(null)) ? Attribute.GetCustomAttribute(field, attributeType) : null;
                if (attribute != null)
                {
                    return attribute;
                }
            }
            return null;
        }

        /// <summary>
        /// The member whose description (see GetEnumDescription) or name equals the text.
        /// </summary>
        public static object GetEnumValue(string description, Type enumType)
        {
            foreach (Enum value in Enum.GetValues(enumType))
            {
                if (GetEnumDescription(value) == description)
                {
                    return value;
                }
            }
            return Enum.Parse(enumType, description);
        }

        public static NotSupportedException NotSupportedEnumerationValueException(object value)
        {
            return new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "{0}: {1}.{2}", Resources.NotSupportedEnumerationValue, value.GetType().Name, value));
        }
    }
}
