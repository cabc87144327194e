/*
 * Turns the records of a Syncfusion grouping grid into a report file. GenerateReport picks the
 * columns (all or only the visible ones, minus the extra-row columns) and builds one ReportRow per
 * record, holding the table cells, the extra-row texts and optional XML details; it reports
 * progress and stops on cancel. The rows then go to one writer: Html, Rtf and Xml build text that
 * is saved in a fitting encoding, while Pdf prints the rows straight onto the converter printer.
 * The file is named from the report type and the time, and it can be opened afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using CDIntfEx;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Controls.SpreadsheetControl;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.DiffModule.UI.Report.GridReporter
{
    /// <summary>
    /// Reports the records of a grid as they are shown (visible columns, in sort and filter
    /// order) under a header (title, date, user, computer and the settings' fields), as an HTML,
    /// RTF, XML or PDF file in the report folder (all columns, also hidden ones, where the settings ask).
    /// </summary>
    public class GridReporter
    {
        /// <summary>The printer the PDF converter driver installs for grid reports.</summary>
        private const string PdfPrinterName = "Grid Report PDF Converter";

        /// <summary>A column whose text is written in a row of its own below each record (not in the table).</summary>
        public string ExtraRow1ColumnId { get; set; }

        /// <summary>A second column written in a row of its own below each record.</summary>
        public string ExtraRow2ColumnId { get; set; }

        /// <summary>The caption of the records' details.</summary>
        public string CustomDetailsText { get; set; }

        /// <summary>The report's header fields every report has: when, by whom and where it was made.</summary>
        public IList<ReportHeaderField> CreateDefaultHeaderFields()
        {
            // The date uses the current culture; the user is the logged-on user's name when a
            // logon with a user exists, and the Windows account name otherwise.
            return new List<ReportHeaderField>
            {
                new ReportHeaderField("date", "Date", DateTime.Now.ToString(CultureInfo.CurrentCulture)),
                new ReportHeaderField("user", "User", LogonData.IsLoggedOn && LogonData.LoggedOnUser != null ? LogonData.LoggedOnUser.Name : Environment.UserName),
                new ReportHeaderField("computer", "Computer", Environment.MachineName),
            };
        }

        public string GenerateReport(GridGroupingControl grid, GridReportSettings settings)
        {
            // With no text callback, every cell is written from the record's value.
            return GenerateReport(grid, settings, null);
        }

        /// <summary>
        /// Writes the report and returns its file (opened where the settings ask for it).
        /// <paramref name="getCellDisplayText"/> gives a cell's text; where it gives none the
        /// record's value is written.
        /// </summary>
        public string GenerateReport(GridGroupingControl grid, GridReportSettings settings, Func<Record, string, string> getCellDisplayText)
        {
            if (grid == null)
                throw new ArgumentNullException(nameof(grid));
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // Empty ids are dropped, so there are zero, one or two extra rows per record; e.g.
            // with only ExtraRow2ColumnId set, each record gets one extra row.
            string[] extraColumns = new[] { ExtraRow1ColumnId, ExtraRow2ColumnId }.Where(id => !string.IsNullOrEmpty(id)).ToArray();
            // AllColumns reports every column of the table descriptor, hidden ones too; any other
            // option reports only the visible ones.
            IEnumerable<string> shownColumns = settings.DiffOption == DiffOption.AllColumns
                ? grid.TableDescriptor.Columns.Select(column => column.Name)
                : grid.TableDescriptor.VisibleColumns.Select(column => column.Name);
            // Extra-row columns are removed from the table so their text appears once, in its own
            // row; headers and each row's cells are both built from this list, which keeps them
            // aligned by index.
            List<string> columns = shownColumns.Where(name => !extraColumns.Contains(name)).ToList();
            List<string> headers = columns.Select(name => HeaderText(grid, name)).ToList();
            List<Record> records = grid.Table.Records.Cast<Record>().ToList();

            var rows = new List<ReportRow>();
            for (int index = 0; index < records.Count; index++)
            {
                if (settings.ProgressNotifier != null)
                {
                    // Cancelling returns null before any file is written; progress runs from 0 to
                    // below 100, e.g. index 5 of 20 records reports 5*100/20 = 25.
                    if (settings.ProgressNotifier.IsCancelled)
                        return null;
                    settings.ProgressNotifier.UpdateProgress(index * 100 / records.Count, string.Empty);
                }

                Record record = records[index];
                // Each extra reads "Header: text", e.g. a column with header text Comment and cell
                // text ok gives "Comment: ok".
                rows.Add(new ReportRow
                {
                    Cells = columns.Select(name => CellText(record, name, getCellDisplayText)).ToList(),
                    Extras = extraColumns.Select(name => HeaderText(grid, name) + ": " + CellText(record, name, getCellDisplayText)).ToList(),
                    Details = Details(record, settings),
                });
            }

            string title = Title(settings.ReportType);
            string text = settings.Format == ReportFormat.Rtf
                ? Rtf(title, settings.HeaderFields, headers, rows)
                : settings.Format == ReportFormat.Xml
                    ? Xml(title, settings.HeaderFields, headers, rows)
                    : Html(title, settings.HeaderFields, headers, rows);

            // A null folder writes the report into the user's temp folder.
            string folder = settings.Folder ?? Path.GetTempPath();
            // The name is the report type, the local time to the second as yyyyMMdd_HHmmss and the
            // format's extension; any format other than Pdf, Rtf and Xml gets "html".
            string file = Path.Combine(folder, string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMdd_HHmmss}.{2}",
                settings.ReportType, DateTime.Now, settings.Format == ReportFormat.Pdf ? "pdf" : settings.Format == ReportFormat.Rtf ? "rtf" : settings.Format == ReportFormat.Xml ? "xml" : "html"));
            // PDF is printed into the file by the converter; the other formats are written as
            // text, RTF in ASCII because RtfText turns every character above 127 into an escape,
            // and the rest in UTF-8.
            if (settings.Format == ReportFormat.Pdf)
                Pdf(file, title, settings.HeaderFields, headers, rows);
            else
                File.WriteAllText(file, text, settings.Format == ReportFormat.Rtf ? Encoding.ASCII : Encoding.UTF8);

            if (settings.OpenReport)
            {
                // Process.Start hands the file to the system to open; the path is returned whether
                // or not it was opened.
                Process.Start(file);
            }
            return file;
        }

        /// <summary>The report's title: the words of its kind's name.</summary>
        public static string Title(ReportType reportType)
        {
            // Inserts a space wherever a lower-case letter is followed by an upper-case one, e.g.
            // a name such as AbcDef becomes "Abc Def"; a run of capitals such as ABCDef stays as
            // it is.
            return Regex.Replace(reportType.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }

        private static string HeaderText(GridGroupingControl grid, string name)
        {
            GridColumnDescriptor column = grid.TableDescriptor.Columns[name];
            // Falls back to the column's name when the descriptor is null or its header text is
            // empty.
            return column == null || string.IsNullOrEmpty(column.HeaderText) ? name : column.HeaderText;
        }

        private static string CellText(Record record, string name, Func<Record, string, string> getCellDisplayText)
        {
            // The callback wins whenever it returns non-null, an empty string included; only null
            // falls back to the record's value, written in the current culture and as empty when
            // the value is null.
            string text = getCellDisplayText == null ? null : getCellDisplayText(record, name);
            if (text == null)
            {
                object value = record.GetValue(name);
                text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            return text;
        }

        private string Details(Record record, GridReportSettings settings)
        {
            // Without a details writer, no record gets a details row.
            if (settings.DetailsWriter == null)
                return null;

            var text = new StringBuilder();
            // Fragment conformance lets the writer emit several top-level elements or plain text,
            // and no XML declaration is written.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                settings.DetailsWriter.WriteDetailsToXml(record, writer, settings.DiffOption);
            }
            // Empty output also gives null; otherwise CustomDetailsText, when set, becomes the
            // first line above the XML, e.g. "Changes", a newline, then the fragment.
            return text.Length == 0 ? null : (CustomDetailsText == null ? string.Empty : CustomDetailsText + Environment.NewLine) + text;
        }

        /// <summary>
        /// Prints the report on the PDF converter printer (CDIntfEx, as the batch export prints on it) into
        /// <paramref name="file"/>: landscape letter pages with the title, the header fields, the table (a column of
        /// equal width a header, cells wrapped) and each record's extra rows and details across the page.
        /// </summary>
        private static void Pdf(string file, string title, IEnumerable<ReportHeaderField> fields, List<string> headers, List<ReportRow> rows)
        {
            // Each line is an array of cells plus a bold flag: the title and the column headers
            // are bold, each header field is a one-cell line, then each record gives its cells
            // followed by a one-cell line per extra and one for the details when there are any.
            var lines = new List<Tuple<string[], bool>> { Tuple.Create(new[] { title }, true) };
            lines.AddRange(fields.Select(field => Tuple.Create(new[] { field.Name + ": " + field.Value }, false)));
            lines.Add(Tuple.Create(headers.ToArray(), true));
            foreach (ReportRow row in rows)
            {
                lines.Add(Tuple.Create(row.Cells.ToArray(), false));
                lines.AddRange(row.Extras.Concat(new[] { row.Details }.Where(details => details != null)).Select(extra => Tuple.Create(new[] { extra }, false)));
            }

            // The converter is given the target file and the title before DriverInit; the outer
            // finally runs DriverEnd even when printing fails.
            var converter = new CDIntfExClass { DefaultFileName = file, DocumentTitle = title };
            converter.DriverInit(PdfPrinterName);
            try
            {
                PrintController driver = PrintEngineUtilities.GetDriverPrintController(PdfPrinterName);
                using (var document = new PrintDocument { DocumentName = title })
                using (var font = new Font("Arial", 8))
                using (var bold = new Font(font, FontStyle.Bold))
                {
                    var printArgs = new PrintEventArgs();
                    // Page bounds are in hundredths of an inch, so 1100 by 850 is an 11 by 8.5
                    // inch landscape page.
                    var pageBounds = new Rectangle(0, 0, 1100, 850);
                    // OnEndPrint runs in the finally below, so a print job that has started is
                    // always ended.
                    driver.OnStartPrint(document, printArgs);
                    try
                    {
                        for (int next = 0; next < lines.Count;)
                        {
                            var pageArgs = new PrintPageEventArgs(null, pageBounds, pageBounds, null);
                            Graphics graphics = driver.OnStartPage(document, pageArgs);
                            // Bounds are converted to device units, e.g. at 600 dpi the margin is
                            // 300, the usable width is 1100*600/100 - 600 = 6000 and the bottom is
                            // 850*600/100 - 300 = 4800.
                            float margin = graphics.DpiX / 2, width = pageBounds.Width * graphics.DpiX / 100 - 2 * margin, bottom = pageBounds.Height * graphics.DpiY / 100 - margin;
                            // next is shared with the outer loop, so each new page starts at the
                            // first line the previous page could not fit.
                            for (float y = margin; next < lines.Count; next++)
                            {
                                string[] cells = lines[next].Item1;
                                Font lineFont = lines[next].Item2 ? bold : font;
                                // The cells of a line share the width equally, e.g. 6000 over 5
                                // headers gives 1200 each, and the line is as tall as its tallest
                                // wrapped cell.
                                float cellWidth = width / cells.Length;
                                float height = cells.Max(cell => graphics.MeasureString(cell, lineFont, (int)cellWidth).Height);
                                // A line that does not fit moves to the next page, except as the
                                // first line of a page: there it is drawn even if it is taller
                                // than the page, which keeps the outer loop advancing.
                                if (y + height > bottom && y > margin)
                                    break;
                                for (int index = 0; index < cells.Length; index++)
                                    graphics.DrawString(cells[index], lineFont, Brushes.Black, new RectangleF(margin + index * cellWidth, y, cellWidth, height));
                                y += height;
                            }
                            driver.OnEndPage(document, pageArgs);
                        }
                    }
                    finally
                    {
                        driver.OnEndPrint(document, printArgs);
                    }
                }
            }
            finally
            {
                converter.DriverEnd();
            }
        }

        private static string Html(string title, IEnumerable<ReportHeaderField> fields, List<string> headers, List<ReportRow> rows)
        {
            var html = new StringBuilder();
            // The title and every text from the fields and the grid go through HtmlEncode, so
            // characters such as < and & show as text.
            html.AppendLine("<!DOCTYPE html>").AppendLine("<html><head><meta charset=\"utf-8\"/><title>" + WebUtility.HtmlEncode(title) + "</title></head><body>");
            html.AppendLine("<h1>" + WebUtility.HtmlEncode(title) + "</h1>");
            html.AppendLine("<table class=\"header\">");
            foreach (ReportHeaderField field in fields)
            {
                html.AppendLine("<tr><th>" + WebUtility.HtmlEncode(field.Name) + "</th><td>" + WebUtility.HtmlEncode(field.Value) + "</td></tr>");
            }
            html.AppendLine("</table>");
            html.AppendLine("<table class=\"records\" border=\"1\">");
            html.AppendLine("<tr>" + string.Concat(headers.Select(header => "<th>" + WebUtility.HtmlEncode(header) + "</th>")) + "</tr>");
            foreach (ReportRow row in rows)
            {
                html.AppendLine("<tr>" + string.Concat(row.Cells.Select(cell => "<td>" + WebUtility.HtmlEncode(cell) + "</td>")) + "</tr>");
                foreach (string extra in row.Extras)
                {
                    // Extras and details span all columns through colspan, so they sit across the
                    // table under their record.
                    html.AppendLine("<tr><td colspan=\"" + headers.Count + "\">" + WebUtility.HtmlEncode(extra) + "</td></tr>");
                }
                if (row.Details != null)
                {
                    // pre keeps the line breaks and indentation of the details' XML.
                    html.AppendLine("<tr><td colspan=\"" + headers.Count + "\"><pre>" + WebUtility.HtmlEncode(row.Details) + "</pre></td></tr>");
                }
            }
            html.AppendLine("</table></body></html>");
            return html.ToString();
        }

        /// <summary>The report as XML: the title, the header fields, then each record with a cell element per column (named by its header in an attribute).</summary>
        private static string Xml(string title, IEnumerable<ReportHeaderField> fields, List<string> headers, List<ReportRow> rows)
        {
            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("Report");
                writer.WriteAttributeString("title", title);
                writer.WriteStartElement("Header");
                foreach (ReportHeaderField field in fields)
                {
                    writer.WriteStartElement("Field");
                    writer.WriteAttributeString("name", field.Name);
                    // A null field value is written as empty content.
                    writer.WriteString(field.Value ?? string.Empty);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteStartElement("Records");
                foreach (ReportRow row in rows)
                {
                    writer.WriteStartElement("Record");
                    // Cells pair with headers by index, which holds because both come from the
                    // same column list.
                    for (int index = 0; index < row.Cells.Count; index++)
                    {
                        writer.WriteStartElement("Cell");
                        writer.WriteAttributeString("column", headers[index]);
                        writer.WriteString(row.Cells[index]);
                        writer.WriteEndElement();
                    }
                    foreach (string extra in row.Extras)
                    {
                        // Extras and details go after the cells, inside the same Record element.
                        writer.WriteElementString("Extra", extra);
                    }
                    if (row.Details != null)
                    {
                        writer.WriteElementString("Details", row.Details);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            // The builder is read after the using block, once disposing the writer has flushed
            // everything into it.
            return text.ToString();
        }

        private static string Rtf(string title, IEnumerable<ReportHeaderField> fields, List<string> headers, List<ReportRow> rows)
        {
            var rtf = new StringBuilder();
            // The header declares ANSI RTF with Arial as font 0 and a body size of 10 pt (\fs
            // counts half-points); the title uses \fs28, which is 14 pt.
            rtf.AppendLine(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\fs20");
            rtf.AppendLine(@"{\b\fs28 " + RtfText(title) + @"}\par");
            foreach (ReportHeaderField field in fields)
            {
                rtf.AppendLine(@"{\b " + RtfText(field.Name) + @":} " + RtfText(field.Value) + @"\par");
            }
            rtf.AppendLine(@"\par");
            rtf.AppendLine(RtfRow(headers, true));
            foreach (ReportRow row in rows)
            {
                rtf.AppendLine(RtfRow(row.Cells, false));
                foreach (string extra in row.Extras)
                {
                    // Extras and details are plain paragraphs below the record's table row.
                    rtf.AppendLine(RtfText(extra) + @"\par");
                }
                if (row.Details != null)
                {
                    rtf.AppendLine(RtfText(row.Details) + @"\par");
                }
            }
            // Closes the group opened in the header line.
            rtf.AppendLine("}");
            return rtf.ToString();
        }

        private static string RtfRow(IList<string> cells, bool bold)
        {
            // Each cell is 1800 twips (1.25 inch) wide, and \cellx gives each cell's right edge,
            // so three cells end at 1800, 3600 and 5400.
            const int width = 1800;
            var row = new StringBuilder(@"\trowd");
            for (int index = 1; index <= cells.Count; index++)
            {
                // Every cell gets a single-line border on all four sides.
                row.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx").Append(index * width);
            }
            foreach (string cell in cells)
            {
                // Each cell's text is its own group, bold in the header row, and is ended by
                // \cell; \row closes the row and \pard leaves table mode.
                row.Append(@"\pard\intbl").Append(bold ? @"{\b " : "{").Append(RtfText(cell)).Append(@"}\cell");
            }
            return row.Append(@"\row\pard").ToString();
        }

        /// <summary>The text with the characters RTF reserves escaped and the others beyond ASCII written as Unicode.</summary>
        private static string RtfText(string text)
        {
            var result = new StringBuilder();
            // Null text is written as nothing.
            foreach (char character in text ?? string.Empty)
            {
                if (character == '\\' || character == '{' || character == '}')
                    result.Append('\\').Append(character);
                else if (character == '\n')
                    result.Append(@"\line ");
                else if (character == '\r')
                    continue;
                else if (character > 127)
                    result.Append(@"\u").Append((int)character).Append('?');
                else
                    result.Append(character);
            }
            return result.ToString();
        }

        /// <summary>
        /// One record of the report: Cells run parallel to the headers, Extras holds one "Header:
        /// text" per extra column, and Details is null when there are none.
        /// </summary>
        private sealed class ReportRow
        {
            public List<string> Cells;
            public List<string> Extras;
            public string Details;
        }
    }
}
