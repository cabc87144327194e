// Stand-in for the Formula One spreadsheet engine (third-party COM control): a workbook of sheets, kept and read
// back as the stand-in's own XML (the engine's binary file format is not known here).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace FormulaOneLib
{
    public sealed class F1Book
    {
        public const string XmlElementName = "F1Book";

        public F1Book()
        {
            Sheets = new List<F1Sheet> { new F1Sheet("Sheet1") };
            Title = string.Empty;
        }

        public List<F1Sheet> Sheets { get; private set; }

        public int ActiveSheet { get; set; }

        public string Title { get; set; }

        public Image Watermark { get; set; }

        public bool DrawWatermark { get; set; }

        /// <summary>Inserts a new sheet at the index with the first free name "SheetN".</summary>
        public F1Sheet InsertSheet(int index)
        {
            int n = 1;
            while (Sheets.Any(s => string.Equals(s.Name, "Sheet" + n, StringComparison.OrdinalIgnoreCase)))
                n++;
            var sheet = new F1Sheet("Sheet" + n);
            Sheets.Insert(Math.Max(0, Math.Min(index, Sheets.Count)), sheet);
            return sheet;
        }

        public void DeleteSheet(int index)
        {
            Sheets.RemoveAt(index);
            if (ActiveSheet >= Sheets.Count)
                ActiveSheet = Math.Max(0, Sheets.Count - 1);
        }

        /// <summary>Writes the given sheets (all when null) as XML.</summary>
        public XmlElement WriteXml(XmlDocument document, IEnumerable<F1Sheet> sheets)
        {
            XmlElement book = document.CreateElement(XmlElementName);
            book.SetAttribute("Title", Title ?? string.Empty);
            List<F1Sheet> written = (sheets ?? Sheets).ToList();
            book.SetAttribute("ActiveSheet", Math.Max(0, written.IndexOf(Sheets.ElementAtOrDefault(ActiveSheet))).ToString(CultureInfo.InvariantCulture));
            foreach (F1Sheet sheet in written)
                book.AppendChild(WriteSheet(document, sheet));
            return book;
        }

        /// <summary>Replaces the workbook's sheets by those of the XML (the element itself or its first F1Book child).</summary>
        public void ReadXml(XmlNode node)
        {
            XmlElement book = node as XmlElement;
            if (book == null || book.Name != XmlElementName)
                book = node == null ? null : node.SelectSingleNode(".//" + XmlElementName) as XmlElement;
            if (book == null)
                throw new FormatException("The data holds no workbook of this spreadsheet engine.");
            Sheets.Clear();
            Title = book.GetAttribute("Title");
            foreach (XmlElement sheet in book.SelectNodes("Sheet"))
                Sheets.Add(ReadSheet(sheet));
            if (Sheets.Count == 0)
                Sheets.Add(new F1Sheet("Sheet1"));
            int active;
            int.TryParse(book.GetAttribute("ActiveSheet"), NumberStyles.Integer, CultureInfo.InvariantCulture, out active);
            ActiveSheet = Math.Max(0, Math.Min(active, Sheets.Count - 1));
        }

        public byte[] WriteBytes(IEnumerable<F1Sheet> sheets)
        {
            var document = new XmlDocument();
            document.AppendChild(WriteXml(document, sheets));
            return Encoding.UTF8.GetBytes(document.OuterXml);
        }

        public void ReadBytes(byte[] data)
        {
            var document = new XmlDocument();
            try
            {
                document.LoadXml(Encoding.UTF8.GetString(data ?? new byte[0]));
            }
            catch (XmlException e)
            {
                throw new FormatException("The data holds no workbook of this spreadsheet engine.", e);
            }
            ReadXml(document.DocumentElement);
        }

        private static string S(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static double D(XmlElement e, string name, double fallback)
        {
            double value;
            return double.TryParse(e.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        private static int I(XmlElement e, string name, int fallback)
        {
            int value;
            return int.TryParse(e.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        private static bool B(XmlElement e, string name)
        {
            return e.GetAttribute(name) == "1";
        }

        private static string C(Color color)
        {
            return color.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
        }

        private static Color ColorOf(XmlElement e, string name, Color fallback)
        {
            int argb;
            return int.TryParse(e.GetAttribute(name), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb) ? Color.FromArgb(argb) : fallback;
        }

        private static string Join(IEnumerable<int> values)
        {
            return string.Join(",", values.Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        private static IEnumerable<int> Split(string text)
        {
            return (text ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s, CultureInfo.InvariantCulture));
        }

        private static XmlElement WriteSheet(XmlDocument document, F1Sheet sheet)
        {
            XmlElement e = document.CreateElement("Sheet");
            e.SetAttribute("Name", sheet.Name);
            e.SetAttribute("Id", sheet.Id);
            e.SetAttribute("Protected", sheet.Protected ? "1" : "0");
            e.SetAttribute("ShowFormulas", sheet.ShowFormulas ? "1" : "0");
            e.SetAttribute("Gridlines", sheet.ShowGridlines ? "1" : "0");
            e.SetAttribute("RowHeadings", sheet.ShowRowHeadings ? "1" : "0");
            e.SetAttribute("ColumnHeadings", sheet.ShowColumnHeadings ? "1" : "0");
            e.SetAttribute("ViewScale", sheet.ViewScale.ToString(CultureInfo.InvariantCulture));
            e.SetAttribute("FixedRows", sheet.FixedRows.ToString(CultureInfo.InvariantCulture));
            e.SetAttribute("FixedColumns", sheet.FixedColumns.ToString(CultureInfo.InvariantCulture));
            e.SetAttribute("DefaultColumnWidth", S(sheet.DefaultColumnWidth));
            e.SetAttribute("HiddenRows", Join(sheet.HiddenRows.OrderBy(i => i)));
            e.SetAttribute("HiddenColumns", Join(sheet.HiddenColumns.OrderBy(i => i)));
            foreach (var kv in sheet.RowHeights.OrderBy(kv => kv.Key))
            {
                XmlElement row = document.CreateElement("Row");
                row.SetAttribute("Index", kv.Key.ToString(CultureInfo.InvariantCulture));
                row.SetAttribute("Height", S(kv.Value));
                e.AppendChild(row);
            }
            foreach (var kv in sheet.ColumnWidths.OrderBy(kv => kv.Key))
            {
                XmlElement column = document.CreateElement("Column");
                column.SetAttribute("Index", kv.Key.ToString(CultureInfo.InvariantCulture));
                column.SetAttribute("Width", S(kv.Value));
                e.AppendChild(column);
            }
            foreach (var cell in sheet.Cells)
                e.AppendChild(WriteCell(document, cell.Item1, cell.Item2, cell.Item3));
            F1PageSetup p = sheet.PageSetup;
            XmlElement page = document.CreateElement("PageSetup");
            page.SetAttribute("Margins", string.Join(",", new[] { p.LeftMargin, p.RightMargin, p.TopMargin, p.BottomMargin, p.HeaderMargin, p.FooterMargin }.Select(S)));
            page.SetAttribute("Header", p.Header);
            page.SetAttribute("Footer", p.Footer);
            page.SetAttribute("Flags", string.Concat(new[] { p.CenterHorizontally, p.CenterVertically, p.Landscape, p.FitToPages, p.PrintGridlines, p.PrintRowHeadings, p.PrintColumnHeadings, p.PrintBlackAndWhite, p.DownThenOver, p.ShowPageBreaks }.Select(b => b ? "1" : "0")));
            page.SetAttribute("Fit", p.FitToPagesWide.ToString(CultureInfo.InvariantCulture) + "," + p.FitToPagesTall.ToString(CultureInfo.InvariantCulture));
            page.SetAttribute("Scale", p.ScaleFactor.ToString(CultureInfo.InvariantCulture));
            page.SetAttribute("PrintArea", p.PrintArea);
            page.SetAttribute("PrintTitles", p.PrintTitles);
            page.SetAttribute("RowBreaks", Join(p.RowPageBreaks));
            page.SetAttribute("ColumnBreaks", Join(p.ColumnPageBreaks));
            e.AppendChild(page);
            foreach (F1Object obj in sheet.Objects)
            {
                XmlElement o = document.CreateElement("Object");
                o.SetAttribute("Id", obj.Id);
                o.SetAttribute("Name", obj.Name);
                o.SetAttribute("Kind", obj.Kind.ToString());
                o.SetAttribute("Position", string.Join(",", new[] { obj.Left, obj.Top, obj.Right, obj.Bottom }.Select(S)));
                o.SetAttribute("Fill", obj.FillPattern.ToString(CultureInfo.InvariantCulture) + "," + C(obj.FillForeColor) + "," + C(obj.FillBackColor));
                o.SetAttribute("Line", obj.LineStyle.ToString(CultureInfo.InvariantCulture) + "," + C(obj.LineColor) + "," + S(obj.LineWeight));
                o.SetAttribute("Locked", obj.Locked ? "1" : "0");
                if (obj.Picture != null)
                {
                    using (var stream = new MemoryStream())
                    {
                        new Bitmap(obj.Picture).Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        o.InnerText = Convert.ToBase64String(stream.ToArray());
                    }
                }
                e.AppendChild(o);
            }
            return e;
        }

        private static XmlElement WriteCell(XmlDocument document, int row, int column, F1Cell cell)
        {
            XmlElement e = document.CreateElement("Cell");
            e.SetAttribute("R", row.ToString(CultureInfo.InvariantCulture));
            e.SetAttribute("C", column.ToString(CultureInfo.InvariantCulture));
            if (cell.Formula != null)
                e.SetAttribute("Formula", cell.Formula);
            if (cell.Value is double)
                e.SetAttribute("Number", S((double)cell.Value));
            else if (cell.Value is bool)
                e.SetAttribute("Bool", (bool)cell.Value ? "1" : "0");
            else if (cell.Value != null)
                e.SetAttribute("Text", Convert.ToString(cell.Value, CultureInfo.InvariantCulture));
            if (cell.HasFormat)
            {
                F1CellFormat f = cell.Format;
                e.SetAttribute("NumberFormat", f.NumberFormat);
                e.SetAttribute("Font", f.FontName + "," + S(f.FontSize) + "," + ((int)f.FontStyle).ToString(CultureInfo.InvariantCulture) + "," + C(f.FontColor));
                e.SetAttribute("Align", ((int)f.HAlign).ToString(CultureInfo.InvariantCulture) + "," + ((int)f.VAlign).ToString(CultureInfo.InvariantCulture) + "," + (f.WordWrap ? "1" : "0") + "," + f.Indent.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("Fill", f.FillPattern.ToString(CultureInfo.InvariantCulture) + "," + C(f.FillForeColor) + "," + C(f.FillBackColor));
                e.SetAttribute("Borders", string.Join(",", new[] { f.Left, f.Top, f.Right, f.Bottom }.Select(b => ((int)b.Style).ToString(CultureInfo.InvariantCulture) + ":" + C(b.Color))));
                e.SetAttribute("Locked", f.Locked ? "1" : "0");
            }
            return e;
        }

        private static F1Sheet ReadSheet(XmlElement e)
        {
            var sheet = new F1Sheet(e.GetAttribute("Name"));
            if (e.HasAttribute("Id"))
                sheet.Id = e.GetAttribute("Id");
            sheet.Protected = B(e, "Protected");
            sheet.ShowFormulas = B(e, "ShowFormulas");
            sheet.ShowGridlines = !e.HasAttribute("Gridlines") || B(e, "Gridlines");
            sheet.ShowRowHeadings = !e.HasAttribute("RowHeadings") || B(e, "RowHeadings");
            sheet.ShowColumnHeadings = !e.HasAttribute("ColumnHeadings") || B(e, "ColumnHeadings");
            sheet.ViewScale = I(e, "ViewScale", 100);
            sheet.FixedRows = I(e, "FixedRows", 0);
            sheet.FixedColumns = I(e, "FixedColumns", 0);
            sheet.DefaultColumnWidth = D(e, "DefaultColumnWidth", F1Sheet.StandardColumnWidth);
            sheet.HiddenRows.UnionWith(Split(e.GetAttribute("HiddenRows")));
            sheet.HiddenColumns.UnionWith(Split(e.GetAttribute("HiddenColumns")));
            foreach (XmlElement row in e.SelectNodes("Row"))
                sheet.RowHeights[I(row, "Index", 0)] = D(row, "Height", F1Sheet.StandardRowHeight);
            foreach (XmlElement column in e.SelectNodes("Column"))
                sheet.ColumnWidths[I(column, "Index", 0)] = D(column, "Width", F1Sheet.StandardColumnWidth);
            foreach (XmlElement c in e.SelectNodes("Cell"))
                sheet.Put(I(c, "R", 0), I(c, "C", 0), ReadCell(c));
            XmlElement page = e.SelectSingleNode("PageSetup") as XmlElement;
            if (page != null)
            {
                F1PageSetup p = sheet.PageSetup;
                double[] margins = page.GetAttribute("Margins").Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                p.LeftMargin = margins[0]; p.RightMargin = margins[1]; p.TopMargin = margins[2];
                p.BottomMargin = margins[3]; p.HeaderMargin = margins[4]; p.FooterMargin = margins[5];
                p.Header = page.GetAttribute("Header");
                p.Footer = page.GetAttribute("Footer");
                string flags = page.GetAttribute("Flags").PadRight(10, '0');
                p.CenterHorizontally = flags[0] == '1'; p.CenterVertically = flags[1] == '1'; p.Landscape = flags[2] == '1';
                p.FitToPages = flags[3] == '1'; p.PrintGridlines = flags[4] == '1'; p.PrintRowHeadings = flags[5] == '1';
                p.PrintColumnHeadings = flags[6] == '1'; p.PrintBlackAndWhite = flags[7] == '1'; p.DownThenOver = flags[8] == '1';
                p.ShowPageBreaks = flags[9] == '1';
                int[] fit = Split(page.GetAttribute("Fit")).ToArray();
                if (fit.Length == 2)
                {
                    p.FitToPagesWide = fit[0];
                    p.FitToPagesTall = fit[1];
                }
                p.ScaleFactor = I(page, "Scale", 100);
                p.PrintArea = page.GetAttribute("PrintArea");
                p.PrintTitles = page.GetAttribute("PrintTitles");
                p.RowPageBreaks.UnionWith(Split(page.GetAttribute("RowBreaks")));
                p.ColumnPageBreaks.UnionWith(Split(page.GetAttribute("ColumnBreaks")));
            }
            foreach (XmlElement o in e.SelectNodes("Object"))
            {
                var obj = new F1Object { Id = o.GetAttribute("Id"), Name = o.GetAttribute("Name") };
                obj.Kind = (F1ObjectKind)Enum.Parse(typeof(F1ObjectKind), o.GetAttribute("Kind"));
                double[] position = o.GetAttribute("Position").Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                obj.Left = position[0]; obj.Top = position[1]; obj.Right = position[2]; obj.Bottom = position[3];
                string[] fill = o.GetAttribute("Fill").Split(',');
                obj.FillPattern = int.Parse(fill[0], CultureInfo.InvariantCulture);
                obj.FillForeColor = Color.FromArgb(int.Parse(fill[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                obj.FillBackColor = Color.FromArgb(int.Parse(fill[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                string[] line = o.GetAttribute("Line").Split(',');
                obj.LineStyle = int.Parse(line[0], CultureInfo.InvariantCulture);
                obj.LineColor = Color.FromArgb(int.Parse(line[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                obj.LineWeight = double.Parse(line[2], CultureInfo.InvariantCulture);
                obj.Locked = B(o, "Locked");
                if (o.InnerText.Length > 0)
                    obj.Picture = Image.FromStream(new MemoryStream(Convert.FromBase64String(o.InnerText)));
                sheet.Objects.Add(obj);
            }
            return sheet;
        }

        private static F1Cell ReadCell(XmlElement e)
        {
            var cell = new F1Cell();
            if (e.HasAttribute("Formula"))
                cell.Formula = e.GetAttribute("Formula");
            if (e.HasAttribute("Number"))
                cell.Value = D(e, "Number", 0);
            else if (e.HasAttribute("Bool"))
                cell.Value = B(e, "Bool");
            else if (e.HasAttribute("Text"))
                cell.Value = e.GetAttribute("Text");
            if (e.HasAttribute("NumberFormat"))
            {
                F1CellFormat f = cell.Format;
                f.NumberFormat = e.GetAttribute("NumberFormat");
                string[] font = e.GetAttribute("Font").Split(',');
                f.FontName = font[0];
                f.FontSize = float.Parse(font[1], CultureInfo.InvariantCulture);
                f.FontStyle = (FontStyle)int.Parse(font[2], CultureInfo.InvariantCulture);
                f.FontColor = Color.FromArgb(int.Parse(font[3], NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                int[] align = Split(e.GetAttribute("Align")).ToArray();
                f.HAlign = (F1HAlign)align[0]; f.VAlign = (F1VAlign)align[1]; f.WordWrap = align[2] == 1; f.Indent = align[3];
                string[] fill = e.GetAttribute("Fill").Split(',');
                f.FillPattern = int.Parse(fill[0], CultureInfo.InvariantCulture);
                f.FillForeColor = Color.FromArgb(int.Parse(fill[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                f.FillBackColor = Color.FromArgb(int.Parse(fill[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                F1Border[] borders = e.GetAttribute("Borders").Split(',').Select(b => b.Split(':'))
                    .Select(b => new F1Border((F1LineStyle)int.Parse(b[0], CultureInfo.InvariantCulture), Color.FromArgb(int.Parse(b[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture)))).ToArray();
                f.Left = borders[0]; f.Top = borders[1]; f.Right = borders[2]; f.Bottom = borders[3];
                f.Locked = B(e, "Locked");
            }
            return cell;
        }
    }
}
