// Pending for 029 (namespace Mivotor.Common.Utilities): the type converter the data enums name in
// [TypeConverter]; it shows each value by its (resource) description and reads it back.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Mivotor.Common.Utilities
{
    public class EnumDescriptionConverter : EnumConverter
    {
        public EnumDescriptionConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            Enum enumValue = value as Enum;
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
                return EnumHelper.GetEnumValue(text, EnumType);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
