/*
 * Converts enum values to their description text and text back to enum values, using the standard
 * enum conversion for everything else.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// The type converter enums name in [TypeConverter]: shows each value by its description and
    /// reads it back.
    /// </summary>
    public class EnumDescriptionConverter : EnumConverter
    {
        public EnumDescriptionConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            Enum enumValue = value as Enum;
            // Only a non-null enum converted to string uses its description; other targets go to
            // the base converter.
            if (destinationType == typeof(string) && enumValue != null)
            {
                return enumValue.GetEnumDescription();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                // Every string goes to EnumHelper with this converter's enum type, so the base
                // name parsing is never used for text.
                return EnumHelper.GetEnumValue(text, EnumType);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
