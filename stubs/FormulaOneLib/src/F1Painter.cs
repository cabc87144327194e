// Stand-in for the Formula One spreadsheet engine (third-party COM control): draws a sheet's cells (fills, texts,
// borders, gridlines, headings) and its graphical objects, and splits a print area into pages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FormulaOneLib
{
    public static class F1Painter
    {
        /// <summary>Points of a column width of one character of the standard font.</summary>
        public const double PointsPerCharacter = 5.25;

        public static double ColumnPoints(F1Sheet sheet, int column)
        {
            return sheet.HiddenColumns.Contains(column) ? 0 : sheet.ColumnWidth(column) * PointsPerCharacter + 5;
        }

        public static double RowPoints(F1Sheet sheet, int row)
        {
            return sheet.HiddenRows.Contains(row) ? 0 : sheet.RowHeight(row);
        }

        /// <summary>The name of a column: A..Z, AA..</summary>
        public static string ColumnName(int column)
        {
            var name = new StringBuilder();
            for (int n = column + 1; n > 0; n = (n - 1) / 26)
                name.Insert(0, (char)('A' + (n - 1) % 26));
            return name.ToString();
        }

        /// <summary>
        /// Draws the cells from the first row and column into the bounds (in pixels of the graphics), at the scale in
        /// percent; returns the last row and column drawn. Headings and gridlines as asked.
        /// </summary>
        public static Point Draw(Graphics g, F1Sheet sheet, Rectangle bounds, int firstRow, int firstColumn, int lastRow, int lastColumn,
            int scalePercent, bool headings, bool gridlines, Func<int, int, string> textOf)
        {
            float scale = scalePercent / 100f * g.DpiX / 72f;
            float headingWidth = headings ? 30 * scale : 0, headingHeight = headings ? (float)(F1Sheet.StandardRowHeight * scale) : 0;
            var xs = new List<float>();
            var columns = new List<int>();
            float x = bounds.Left + headingWidth;
            for (int c = firstColumn; c <= Math.Min(lastColumn, F1Sheet.MaxColumn) && x < bounds.Right; c++)
            {
                columns.Add(c);
                xs.Add(x);
                x += (float)ColumnPoints(sheet, c) * scale;
            }
            xs.Add(x);
            var ys = new List<float>();
            var rows = new List<int>();
            float y = bounds.Top + headingHeight;
            for (int r = firstRow; r <= Math.Min(lastRow, F1Sheet.MaxRow) && y < bounds.Bottom; r++)
            {
                rows.Add(r);
                ys.Add(y);
                y += (float)RowPoints(sheet, r) * scale;
            }
            ys.Add(y);
            using (var gridPen = new Pen(Color.LightGray))
            {
                for (int ri = 0; ri < rows.Count; ri++)
                {
                    for (int ci = 0; ci < columns.Count; ci++)
                    {
                        var rect = RectangleF.FromLTRB(xs[ci], ys[ri], xs[ci + 1], ys[ri + 1]);
                        if (rect.Width <= 0 || rect.Height <= 0)
                            continue;
                        F1Cell cell = sheet.Peek(rows[ri], columns[ci]);
                        if (cell != null && cell.HasFormat && cell.Format.FillPattern > 0)
                        {
                            // In this stub any fill pattern above zero is painted as a solid fill
                            // of the fore color, so the back color and the pattern itself are
                            // never drawn, though the format's own field describes higher values
                            // as patterns of both colors; objects are filled the same way.
                            using (var brush = new SolidBrush(cell.Format.FillForeColor))
                                g.FillRectangle(brush, rect);
                        }
                        if (gridlines)
                            g.DrawRectangle(gridPen, rect.X, rect.Y, rect.Width, rect.Height);
                    }
                }
                for (int ri = 0; ri < rows.Count; ri++)
                {
                    for (int ci = 0; ci < columns.Count; ci++)
                    {
                        var rect = RectangleF.FromLTRB(xs[ci], ys[ri], xs[ci + 1], ys[ri + 1]);
                        if (rect.Width <= 0 || rect.Height <= 0)
                            continue;
                        F1Cell cell = sheet.Peek(rows[ri], columns[ci]);
                        if (cell == null)
                            continue;
                        string text = textOf(rows[ri], columns[ci]);
                        F1CellFormat f = cell.HasFormat ? cell.Format : null;
                        if (!string.IsNullOrEmpty(text))
                            DrawText(g, text, cell, f, rect, scale);
                        if (f != null)
                            DrawBorders(g, f, rect);
                    }
                }
                if (headings)
                {
                    using (var font = new Font("Arial", 8f * scale, GraphicsUnit.Pixel))
                    {
                        for (int ci = 0; ci < columns.Count; ci++)
                        {
                            var rect = RectangleF.FromLTRB(xs[ci], bounds.Top, xs[ci + 1], bounds.Top + headingHeight);
                            g.FillRectangle(SystemBrushes.Control, rect);
                            g.DrawRectangle(gridPen, rect.X, rect.Y, rect.Width, rect.Height);
                            g.DrawString(ColumnName(columns[ci]), font, Brushes.Black, rect, Centered);
                        }
                        for (int ri = 0; ri < rows.Count; ri++)
                        {
                            var rect = RectangleF.FromLTRB(bounds.Left, ys[ri], bounds.Left + headingWidth, ys[ri + 1]);
                            g.FillRectangle(SystemBrushes.Control, rect);
                            g.DrawRectangle(gridPen, rect.X, rect.Y, rect.Width, rect.Height);
                            g.DrawString((rows[ri] + 1).ToString(CultureInfo.CurrentCulture), font, Brushes.Black, rect, Centered);
                        }
                    }
                }
            }
            foreach (F1Object obj in sheet.Objects)
            {
                RectangleF rect = ObjectBounds(sheet, obj, firstRow, firstColumn, bounds.Left + headingWidth, bounds.Top + headingHeight, scale);
                if (rect.Right < bounds.Left || rect.Left > bounds.Right || rect.Bottom < bounds.Top || rect.Top > bounds.Bottom)
                    continue;
                if (obj.FillPattern > 0)
                {
                    using (var brush = new SolidBrush(obj.FillForeColor))
                        g.FillRectangle(brush, rect);
                }
                if (obj.Picture != null)
                    g.DrawImage(obj.Picture, rect);
                if (obj.Kind == F1ObjectKind.Line && obj.LineStyle != 0)
                {
                    using (var pen = new Pen(obj.LineColor, Math.Max(1f, (float)obj.LineWeight * scale)))
                        g.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Bottom);
                }
                else if (obj.LineStyle != 0 && obj.Kind != F1ObjectKind.Picture)
                {
                    using (var pen = new Pen(obj.LineColor, Math.Max(1f, (float)obj.LineWeight * scale)))
                        g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
                }
            }
            return new Point(columns.Count == 0 ? firstColumn - 1 : columns[columns.Count - 1], rows.Count == 0 ? firstRow - 1 : rows[rows.Count - 1]);
        }

        private static readonly StringFormat Centered = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

        private static void DrawText(Graphics g, string text, F1Cell cell, F1CellFormat f, RectangleF rect, float scale)
        {
            var style = f == null ? FontStyle.Regular : f.FontStyle;
            using (var font = new Font(f == null ? "Arial" : f.FontName, (f == null ? 10f : f.FontSize) * scale, style, GraphicsUnit.Pixel))
            using (var brush = new SolidBrush(f == null ? Color.Black : f.FontColor))
            using (var format = new StringFormat())
            {
                F1HAlign align = f == null ? F1HAlign.General : f.HAlign;
                if (align == F1HAlign.General)
                    align = cell.Value is double || cell.Value is bool ? F1HAlign.Right : F1HAlign.Left;
                format.Alignment = align == F1HAlign.Right ? StringAlignment.Far
                    : align == F1HAlign.Center || align == F1HAlign.CenterAcrossCells ? StringAlignment.Center : StringAlignment.Near;
                F1VAlign valign = f == null ? F1VAlign.Bottom : f.VAlign;
                format.LineAlignment = valign == F1VAlign.Top ? StringAlignment.Near : valign == F1VAlign.Center ? StringAlignment.Center : StringAlignment.Far;
                if (f == null || !f.WordWrap)
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                // Mono's printer graphics has no visible area of its own: text clipped to its rectangle would not show
                if (g.VisibleClipBounds.IsEmpty)
                    format.FormatFlags |= StringFormatFlags.NoClip;
                float indent = f == null ? 0 : f.Indent * 9 * scale;
                var textRect = RectangleF.FromLTRB(rect.Left + 1 + indent, rect.Top, rect.Right - 1, rect.Bottom);
                g.DrawString(text, font, brush, textRect, format);
            }
        }

        private static void DrawBorders(Graphics g, F1CellFormat f, RectangleF rect)
        {
            DrawBorder(g, f.Left, rect.Left, rect.Top, rect.Left, rect.Bottom);
            DrawBorder(g, f.Top, rect.Left, rect.Top, rect.Right, rect.Top);
            DrawBorder(g, f.Right, rect.Right, rect.Top, rect.Right, rect.Bottom);
            DrawBorder(g, f.Bottom, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
        }

        private static void DrawBorder(Graphics g, F1Border border, float x1, float y1, float x2, float y2)
        {
            if (border.Style == F1LineStyle.None)
                return;
            // In this stub a Double border is a single line two pixels wide, not the pair of thin
            // parallel lines that a spreadsheet draws for a double border.
            float width = border.Style == F1LineStyle.Thick ? 3 : border.Style == F1LineStyle.Medium || border.Style == F1LineStyle.Double ? 2 : 1;
            using (var pen = new Pen(border.Color.IsEmpty ? Color.Black : border.Color, width))
            {
                if (border.Style == F1LineStyle.Dashed)
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                else if (border.Style == F1LineStyle.Dotted || border.Style == F1LineStyle.Hair)
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                g.DrawLine(pen, x1, y1, x2, y2);
            }
        }

        /// <summary>The rectangle of an object in pixels, the cell of the first row and column starting at the origin.</summary>
        public static RectangleF ObjectBounds(F1Sheet sheet, F1Object obj, int firstRow, int firstColumn, float originX, float originY, float scale)
        {
            float left = originX + (float)(Offset(sheet, firstColumn, obj.Left, false) * scale);
            float right = originX + (float)(Offset(sheet, firstColumn, obj.Right, false) * scale);
            float top = originY + (float)(Offset(sheet, firstRow, obj.Top, true) * scale);
            float bottom = originY + (float)(Offset(sheet, firstRow, obj.Bottom, true) * scale);
            return RectangleF.FromLTRB(left, top, Math.Max(left + 1, right), Math.Max(top + 1, bottom));
        }

        /// <summary>Points from the start of the first index to a fractional row or column position.</summary>
        public static double Offset(F1Sheet sheet, int first, double position, bool rows)
        {
            double points = 0;
            int whole = (int)Math.Floor(position);
            for (int i = Math.Min(first, whole); i < Math.Max(first, whole); i++)
                points += (rows ? RowPoints(sheet, i) : ColumnPoints(sheet, i)) * (whole < first ? -1 : 1);
            return points + (position - whole) * (rows ? RowPoints(sheet, whole) : ColumnPoints(sheet, whole));
        }

        /// <summary>
        /// Splits rows first..last into pages of the given height in points (forced breaks before the rows in breaks);
        /// returns the first row of each page.
        /// </summary>
        public static List<int> Paginate(F1Sheet sheet, int first, int last, double pagePoints, ICollection<int> breaks, bool rows)
        {
            var starts = new List<int>();
            if (last < first)
                return starts;
            starts.Add(first);
            double used = 0;
            for (int i = first; i <= last; i++)
            {
                double size = rows ? RowPoints(sheet, i) : ColumnPoints(sheet, i);
                bool forced = i > first && breaks != null && breaks.Contains(i);
                if (i > first && (forced || used + size > pagePoints))
                {
                    starts.Add(i);
                    used = 0;
                }
                used += size;
            }
            return starts;
        }
    }
}
