// Part of the stand-in for the quantitation workbook library (Brimerel.Informatics.CDS.Processing): the
// attribute that ties a property of a table row to a workbook column of another id.
using System;
using System.Reflection;

namespace Brimerel.Informatics.CDS.Processing
{
    /// <summary>
    /// The property stands for the column of <see cref="ID"/>; with <see cref="InformationOnly"/> the
    /// column only gives the property's display information.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ColumnIDAttribute : Attribute
    {
        public ColumnIDAttribute(string id)
        {
            ID = id;
        }

        public string ID { get; private set; }

        public bool InformationOnly { get; set; }

        /// <summary>The column id the property is tied to; null where it carries no attribute.</summary>
        public static string GetColumnID(PropertyInfo property)
        {
            var attribute = (ColumnIDAttribute)GetCustomAttribute(property, typeof(ColumnIDAttribute));
            return attribute == null ? null : attribute.ID;
        }

        public static bool UseInformationOnly(PropertyInfo property)
        {
            var attribute = (ColumnIDAttribute)GetCustomAttribute(property, typeof(ColumnIDAttribute));
            return attribute != null && attribute.InformationOnly;
        }
    }
}
