// Stand-in for the Formula One spreadsheet engine (third-party COM control): a cell and its format.
// A cell keeps the value and the formula text as they are handed to it; formulas are not evaluated here.
using System;
using System.Drawing;
using System.Globalization;

namespace FormulaOneLib
{
    public enum F1HAlign { General, Left, Center, Right, Fill, Justify, CenterAcrossCells, Distributed }

    public enum F1VAlign { Top, Center, Bottom, Justify }

    public enum F1LineStyle { None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair }

    /// <summary>One side of a cell's border.</summary>
    public struct F1Border
    {
        public F1Border(F1LineStyle style, Color color)
        {
            Style = style;
            Color = color;
        }

        public F1LineStyle Style;
        public Color Color;
    }

    /// <summary>The format of a cell: number format, font, alignment, fill, borders and protection.</summary>
    public sealed class F1CellFormat
    {
        public string NumberFormat = "General";
        public string FontName = "Arial";
        public float FontSize = 10f;
        public FontStyle FontStyle = FontStyle.Regular;
        public Color FontColor = Color.Black;
        public F1HAlign HAlign = F1HAlign.General;
        public F1VAlign VAlign = F1VAlign.Bottom;
        public bool WordWrap;
        public int Indent;
        /// <summary>0: no fill, 1: solid, higher: a pattern of the fore and back colors.</summary>
        public int FillPattern;
        public Color FillForeColor = Color.White;
        public Color FillBackColor = Color.White;
        public F1Border Left, Top, Right, Bottom;
        public bool Locked = true;

        public F1CellFormat Clone()
        {
            return (F1CellFormat)MemberwiseClone();
        }
    }

    public sealed class F1Cell
    {
        private F1CellFormat m_Format;

        /// <summary>A string, a double, a bool or null.</summary>
        public object Value { get; set; }

        /// <summary>The formula as it was entered (without the leading '='), or null.</summary>
        public string Formula { get; set; }

        public F1CellFormat Format
        {
            get { return m_Format ?? (m_Format = new F1CellFormat()); }
            set { m_Format = value; }
        }

        public bool HasFormat
        {
            get { return m_Format != null; }
        }

        public bool IsEmpty
        {
            get { return Value == null && Formula == null && m_Format == null; }
        }

        public F1Cell Clone()
        {
            var clone = new F1Cell { Value = Value, Formula = Formula };
            if (m_Format != null)
                clone.m_Format = m_Format.Clone();
            return clone;
        }

        /// <summary>The text the cell shows: its value formatted by the number format.</summary>
        public string FormattedText
        {
            get { return FormatValue(Value, m_Format == null ? "General" : m_Format.NumberFormat); }
        }

        /// <summary>Formats a value by a spreadsheet number format ("General", "0.00", "#,##0", "0%", "@", dates).</summary>
        public static string FormatValue(object value, string numberFormat)
        {
            if (value == null)
                return string.Empty;
            if (value is bool)
                return (bool)value ? "TRUE" : "FALSE";
            if (!(value is double))
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            double number = (double)value;
            string format = string.IsNullOrEmpty(numberFormat) ? "General" : numberFormat.Split(';')[number < 0 && numberFormat.Contains(";") ? 1 : 0];
            if (number < 0 && numberFormat != null && numberFormat.Contains(";"))
                number = -number;
            if (format.Equals("General", StringComparison.OrdinalIgnoreCase) || format == "@")
                return number.ToString("G10", CultureInfo.CurrentCulture);
            string lower = format.ToLowerInvariant();
            if (lower.Contains("yy") || lower.Contains("mm") || lower.Contains("dd") || lower.Contains("hh") || lower.Contains("ss"))
            {
                DateTime date = DateTime.FromOADate(number);
                string dotnet = format.Replace("AM/PM", "tt").Replace("am/pm", "tt").Replace("D", "d").Replace("Y", "y");
                return date.ToString(dotnet, CultureInfo.CurrentCulture);
            }
            try
            {
                return number.ToString(format.Replace("\"", "'"), CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return number.ToString("G10", CultureInfo.CurrentCulture);
            }
        }
    }
}
