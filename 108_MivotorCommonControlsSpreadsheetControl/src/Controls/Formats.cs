/*
 * Holds the formatting values the spreadsheet reads and sets: the line of a cell border, the
 * borders of a range, cell alignment, cell background, and the fill and outline of graphical
 * objects. Most of these are fixed once constructed; CellBorders and CellAlignment have settable
 * properties. Only CellBorderFormat has value equality. The two ToLocalizedString methods write a
 * color by its name, or as six hex digits when it has none.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace Mivotor.Common.Controls
{
    /// <summary>The line of a cell border: style, weight and color.</summary>
    public class CellBorderFormat : IEquatable<CellBorderFormat>
    {
        public CellBorderFormat(CellBorderStyle borderStyle, CellBorderWeight weight, Color color)
        {
            BorderStyle = borderStyle;
            Weight = weight;
            Color = color;
        }

        public CellBorderStyle BorderStyle { get; private set; }

        public CellBorderWeight Weight { get; private set; }

        public Color Color { get; private set; }

        /// <summary>The border as the user reads it ("Thin, Normal, Black").</summary>
        public string ToLocalizedString()
        {
            // Enums appear by their names. A color without a name is written as its RGB in hex
            // with alpha dropped: ARGB 0x80123456 gives #123456.
            return string.Format(CultureInfo.CurrentCulture, "{0}, {1}, {2}", BorderStyle, Weight, Color.IsNamedColor ? Color.Name : "#" + (Color.ToArgb() & 0xFFFFFF).ToString("X6", CultureInfo.InvariantCulture));
        }

        public bool Equals(CellBorderFormat other)
        {
            // Colors are compared by ARGB value rather than by Color equality, so Color.Red and
            // the same value made with FromArgb count as equal borders.
            return other != null && BorderStyle == other.BorderStyle && Weight == other.Weight && Color.ToArgb() == other.Color.ToArgb();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CellBorderFormat);
        }

        public override int GetHashCode()
        {
            // The hash is built from the same three values Equals compares, so equal borders have
            // equal hash codes.
            return ((int)BorderStyle * 31 + (int)Weight) * 31 + Color.ToArgb();
        }
    }

    /// <summary>The borders of a range: its outline and the lines between its cells (null where the cells differ).</summary>
    public class CellBorders
    {
        public CellBorderFormat Left { get; set; }

        public CellBorderFormat Top { get; set; }

        public CellBorderFormat Right { get; set; }

        public CellBorderFormat Bottom { get; set; }

        public CellBorderFormat InsideHorizontal { get; set; }

        public CellBorderFormat InsideVertical { get; set; }
    }

    /// <summary>The alignment of cells.</summary>
    public class CellAlignment
    {
        /// <summary>
        /// Sets horizontal alignment only; vertical alignment defaults to Bottom, without word
        /// wrap.
        /// </summary>
        public CellAlignment(CellHorizontalAlign horizontalAlign)
            : this(horizontalAlign, CellVerticalAlign.Bottom, false)
        {
        }

        /// <summary>
        /// Sets vertical alignment and wrap only; horizontal alignment defaults to General.
        /// </summary>
        public CellAlignment(CellVerticalAlign verticalAlign, bool wordWrap)
            : this(CellHorizontalAlign.General, verticalAlign, wordWrap)
        {
        }

        public CellAlignment(CellHorizontalAlign horizontalAlign, CellVerticalAlign verticalAlign, bool wordWrap)
        {
            HorizontalAlign = horizontalAlign;
            VerticalAlign = verticalAlign;
            WordWrap = wordWrap;
        }

        public CellHorizontalAlign HorizontalAlign { get; set; }

        public CellVerticalAlign VerticalAlign { get; set; }

        public bool WordWrap { get; set; }

        /// <summary>The alignment as the report of settings shows it.</summary>
        public void WriteTo(Mivotor.Common.Serialization.ICmFormattedSerializationTarget target)
        {
            // Written in this order: horizontal, then vertical, then wrap as yes or no.
            target.WriteProperty("Horizontal alignment", HorizontalAlign);
            target.WriteProperty("Vertical alignment", VerticalAlign);
            target.WriteYesNo("Wrap text", WordWrap);
        }
    }

    /// <summary>The background of cells.</summary>
    public class CellBackground
    {
        /// <summary>A solid background of the color.</summary>
        public CellBackground(Color color)
            : this(CellBackgroundPattern.SolidBackground, color, color)
        {
        }

        public CellBackground(CellBackgroundPattern pattern, Color foregroundColor, Color backgroundColor)
        {
            Pattern = pattern;
            ForegroundColor = foregroundColor;
            BackgroundColor = backgroundColor;
        }

        public CellBackgroundPattern Pattern { get; private set; }

        public Color ForegroundColor { get; private set; }

        public Color BackgroundColor { get; private set; }

        /// <summary>The background as the user reads it ("None", or the color).</summary>
        public string ToLocalizedString()
        {
            if (Pattern == CellBackgroundPattern.NoBackground)
                return "None";
            // Only the foreground color is written. A solid background from the single-color
            // constructor has both colors equal, so it shows that color.
            return ForegroundColor.IsNamedColor ? ForegroundColor.Name : "#" + (ForegroundColor.ToArgb() & 0xFFFFFF).ToString("X6", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The fill of a graphical object.</summary>
    public class FillFormat
    {
        public FillFormat(Color foreColor, PatternStyle patternStyle, Color backColor)
        {
            ForeColor = foreColor;
            PatternStyle = patternStyle;
            BackColor = backColor;
        }

        public Color ForeColor { get; private set; }

        public PatternStyle PatternStyle { get; private set; }

        public Color BackColor { get; private set; }
    }

    /// <summary>The outline of a graphical object; the weight is in points.</summary>
    public class LineFormat
    {
        public LineFormat(Color color, LineStyle lineStyle, double weight)
        {
            Color = color;
            LineStyle = lineStyle;
            Weight = weight;
        }

        public Color Color { get; private set; }

        public LineStyle LineStyle { get; private set; }

        public double Weight { get; private set; }
    }
}
