using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using FormulaOneLib;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>What cells of a range held (as the content option chose), to be put back later.</summary>
    public class CellRangeContent
    {
        internal CellRangeContent(CellRange range, ContentOption option, F1Cell[,] cells, double[] rowHeights, double[] columnWidths, IList<F1Object> objects)
        {
            Range = range;
            Option = option;
            Cells = cells;
            RowHeights = rowHeights;
            ColumnWidths = columnWidths;
            Objects = objects ?? new List<F1Object>();
        }

        /// <summary>The range the contents came from (in the coordinates of the renderer that saved them).</summary>
        public CellRange Range { get; private set; }

        public ContentOption Option { get; private set; }

        internal F1Cell[,] Cells { get; private set; }

        internal double[] RowHeights { get; private set; }

        internal double[] ColumnWidths { get; private set; }

        internal IList<F1Object> Objects { get; private set; }
    }

    /// <summary>The entries (formulas or values as text) of the cells of a range, row by row.</summary>
    public class SavedCellText
    {
        public SavedCellText(CellRange range, string[] data)
        {
            if (range == null)
                throw new ArgumentNullException("range");
            Range = range;
            Data = data ?? new string[0];
        }

        public CellRange Range { get; private set; }

        public string[] Data { get; private set; }
    }

    /// <summary>The formats of the cells of a range.</summary>
    public class SavedCellFormats
    {
        internal SavedCellFormats(CellRange range, F1CellFormat[,] formats)
        {
            Range = range;
            Formats = formats;
        }

        public CellRange Range { get; private set; }

        internal F1CellFormat[,] Formats { get; private set; }
    }

    /// <summary>The alignments of the cells of a range.</summary>
    public class SavedCellAlignments
    {
        internal SavedCellAlignments(CellRange range, CellAlignment[,] alignments)
        {
            Range = range;
            Alignments = alignments;
        }

        public CellRange Range { get; private set; }

        internal CellAlignment[,] Alignments { get; private set; }
    }

    /// <summary>The look of the cells of a range: fonts, font colors and backgrounds.</summary>
    public class CellRangeAttributes
    {
        internal CellRangeAttributes(CellRange range, F1CellFormat[,] formats)
        {
            Range = range;
            Formats = formats;
        }

        public CellRange Range { get; private set; }

        internal F1CellFormat[,] Formats { get; private set; }

        /// <summary>
        /// Reads the saved look of a range from a version 6 table node: its "SheetRangeLookoutList" child with the range
        /// ("Range", A1 notation) and a "Cell" element per cell (Row, Column relative to the range; FontColor, BackColor
        /// as ARGB hex; FontStyle). Null when the node holds none.
        /// </summary>
        public static CellRangeAttributes ReadCm6SheetRangeLookoutList(XmlNode node)
        {
            XmlElement list = node == null ? null : node.SelectSingleNode("SheetRangeLookoutList") as XmlElement;
            CellRange range = list == null ? null : CellRange.Parse(list.GetAttribute("Range"));
            if (range == null)
                return null;
            var formats = new F1CellFormat[range.Height, range.Width];
            foreach (XmlElement cell in list.SelectNodes("Cell"))
            {
                int row, column, fontColor, backColor, fontStyle;
                if (!int.TryParse(cell.GetAttribute("Row"), NumberStyles.Integer, CultureInfo.InvariantCulture, out row)
                    || !int.TryParse(cell.GetAttribute("Column"), NumberStyles.Integer, CultureInfo.InvariantCulture, out column)
                    || row < 0 || column < 0 || row >= range.Height || column >= range.Width)
                    continue;
                var format = new F1CellFormat();
                if (int.TryParse(cell.GetAttribute("FontColor"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out fontColor))
                    format.FontColor = Color.FromArgb(fontColor);
                if (int.TryParse(cell.GetAttribute("BackColor"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out backColor))
                {
                    format.FillPattern = 1;
                    format.FillForeColor = format.FillBackColor = Color.FromArgb(backColor);
                }
                if (int.TryParse(cell.GetAttribute("FontStyle"), NumberStyles.Integer, CultureInfo.InvariantCulture, out fontStyle))
                    format.FontStyle = (FontStyle)fontStyle;
                formats[row, column] = format;
            }
            return new CellRangeAttributes(range, formats);
        }
    }

    /// <summary>The fill and outline of the selected graphical objects.</summary>
    public class SavedGraphicalObjectFormats
    {
        public SavedGraphicalObjectFormats(IDictionary<string, FillFormat> fills, IDictionary<string, LineFormat> outlines)
        {
            Fills = new Dictionary<string, FillFormat>(fills ?? new Dictionary<string, FillFormat>());
            Outlines = new Dictionary<string, LineFormat>(outlines ?? new Dictionary<string, LineFormat>());
        }

        public IDictionary<string, FillFormat> Fills { get; private set; }

        public IDictionary<string, LineFormat> Outlines { get; private set; }
    }
}
