// Part of the stand-in for the quantitation workbook library (Brimerel.Informatics.CDS.Processing): reads
// the rows of the stand-in's workbook file, an XML element a row whose attributes are its columns (by
// the names of the row class's properties, case ignored; numbers in the invariant culture, value sets by
// member name).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Brimerel.Informatics.CDS.Processing.AtlasDataReaders
{
    public static class WorkbookRowReader
    {
        /// <summary>
        /// The row of the element (a text column not written is empty); a column the row has not, or a
        /// value of the wrong kind, is a FormatException.
        /// </summary>
        public static T Read<T>(XElement element) where T : new()
        {
            var row = new T();
            foreach (PropertyInfo text in typeof(T).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite))
            {
                text.SetValue(row, string.Empty, null);
            }
            foreach (XAttribute attribute in element.Attributes())
            {
                string column = attribute.Name.LocalName;
                PropertyInfo property = typeof(T).GetProperty(column, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null || !property.CanWrite)
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "The workbook's {0} row has no column {1}.", element.Name.LocalName, column));
                }
                property.SetValue(row, Parse(property.PropertyType, attribute.Value, element.Name.LocalName, column), null);
            }
            return row;
        }

        /// <summary>The rows of the parent's child elements of that name (none for no parent).</summary>
        public static T[] ReadAll<T>(XElement parent, string name) where T : new()
        {
            return parent == null ? new T[0] : parent.Elements(name).Select(Read<T>).ToArray();
        }

        /// <summary>The row of the parent's first child element of that name, or an empty row.</summary>
        public static T ReadOne<T>(XElement parent, string name) where T : new()
        {
            XElement element = parent == null ? null : parent.Element(name);
            return Read<T>(element ?? new XElement(name));
        }

        private static object Parse(Type type, string value, string row, string column)
        {
            try
            {
                if (type == typeof(string))
                    return value;
                if (type.IsEnum)
                    return Enum.Parse(type, value, true);
                if (type == typeof(bool))
                    return value == "1" || bool.Parse(value == "0" ? bool.FalseString : value);
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "The workbook's {0} row has no valid {1} (\"{2}\"): {3}", row, column, value, e.Message), e);
            }
        }
    }
}
