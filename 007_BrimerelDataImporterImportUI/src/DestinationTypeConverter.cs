/*
 * Converts between Uri destinations and the text a property grid edits. Strings are the only extra
 * type in either direction, and every other type goes to the base TypeConverter. Text is trimmed
 * and must parse as an absolute URL, and a Uri is shown unescaped so that readers see plain names.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// Shows a destination (the URL of a data vault folder) as text in the property grid and reads
    /// an edited text back as URL.
    /// </summary>
    internal class DestinationTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
            {
                Uri uri;
                // Only absolute URLs pass, so " folder" or a relative path such as "a/b" throws;
                // the message quotes the text as it was typed, before trimming.
                if (!Uri.TryCreate(text.Trim(), UriKind.Absolute, out uri))
                {
                    throw new FormatException(string.Format(CultureInfo.CurrentCulture, "'{0}' is not the URL of a folder.", text));
                }
                return uri;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var uri = value as Uri;
            if (destinationType == typeof(string) && uri != null)
            {
                return Uri.UnescapeDataString(uri.AbsoluteUri);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
