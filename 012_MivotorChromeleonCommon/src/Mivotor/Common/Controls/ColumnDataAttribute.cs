using System;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// How a property shows as a column of a grid bound to its objects: the column's width (zero or
    /// less keeps the grid's default), its format and whether it is shown at first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ColumnDataAttribute : Attribute
    {
        public int Width { get; set; }

        public bool Visible { get; set; }

        public string Format { get; set; }
    }
}
