/*
 * Extension methods that write a report table's sort settings, borders, alignment and cells into
 * an ICmFormattedSerializationTarget as named properties and nested sub-objects. WriteColumns and
 * WriteReportTable add one sub-object per column. Each column sub-object holds one cell sub-object
 * per header row plus a single "Body" cell taken from the first row after the headers. Each cell
 * is written through AddCell, which reads its value, formula and formatting from the table's
 * ICellRenderer. Property names come from the localized Resources strings.
 */
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Serialization;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal static class FormattedSerializationExtensions
    {
        /// <summary>
        /// Writes only one of two property sets: with defaultSort, just the default sort name
        /// marked yes; otherwise the sort formula and the ignore-case and last-group-row flags. The
        /// target is returned so calls can be chained.
        /// </summary>
        public static ICmFormattedSerializationTarget WriteSortAndGroup(this ICmFormattedSerializationTarget target, bool defaultSort, string defaultSortName, string sortFormula, bool reportOnlyLastRowOfGroup, bool ignoreCaseComparingTextResults)
        {
            if (defaultSort)
            {
                target.WriteProperty(defaultSortName, Resources.FORMATTED_VALUE_YES);
            }
            else
            {
                target.WriteProperty(Resources.FORMATTED_SORT_BY_FORMULA, sortFormula);
                target.WriteYesNo(Resources.FORMATTED_IGNORE_CASE, ignoreCaseComparingTextResults);
                target.WriteYesNo(Resources.FORMATTED_LAST_GOUP_ROW_ONLY, reportOnlyLastRowOfGroup);
            }
            return target;
        }

        /// <summary>
        /// A null border or one whose style is CellBorderStyle.None writes nothing, so only visible
        /// borders show up in the output.
        /// </summary>
        public static void WriteBorderIfThere(this ICmFormattedSerializationTarget target, string displayName, string description, string shortName, CellBorderFormat border)
        {
            if (border == null)
            {
                return;
            }

            if (border.BorderStyle == CellBorderStyle.None)
            {
                return;
            }

            string value = border.ToLocalizedString();
            target.WriteProperty(displayName, value);
        }

        /// <summary>
        /// The alignment object read from the renderer writes its own properties into the target.
        /// </summary>
        public static void WriteAlignment(this ICmFormattedSerializationTarget target, ICellRenderer renderer, int row, int column)
        {
            var alignment = renderer.GetCellAlign(row, column);
            alignment.WriteTo(target);
        }

        /// <summary>
        /// The content kind is chosen by priority: a non-empty string, then a double value, then a
        /// formula. For example, a cell whose value is the double 3.5 and whose formula is "=A1*2"
        /// is reported as numeric 3.5, never as a formula. Returns null when no content is found
        /// and dontWriteEmptyCell is set; otherwise returns the new cell sub-object.
        /// </summary>
        public static ICmFormattedSerializationTarget AddCell(this ICmFormattedSerializationTarget target, string displayName, string id, ICellRenderer renderer, int row, int column, 
            bool dontWriteEmptyCell, bool writeContent, bool writeNumberFormat, bool writeAlignment, bool writeFont, bool writeBackground)
        {
            // content stays true until one of the checks below finds something to report.
            bool content = true;

            object value = renderer.GetValue(row, column);
            
            string kind = null;
            string kindValue = null;
            string ourValue;
            if (content)
            {
                ourValue = value as string;
                if (!string.IsNullOrEmpty(ourValue))
                {
                    content = false;
                    kind = Resources.FORMATTED_CELL_CONTENT_TEXT_VALUE;
                    kindValue = ourValue;
                }
            }
            if (content)
            {
                // A boxed value of any type other than double, such as an int, yields null here
                // and falls through to the formula check.
                double? nullableValue = value as double?;
                if (nullableValue.HasValue)
                {
                    content = false;
                    kind = Resources.FORMATTED_CELL_CONTENT_NUMERIC_VALUE;
                    // The text follows the current culture, so 3.5 may be written as "3,5" on some
                    // systems.
                    kindValue = nullableValue.Value.ToString(CultureInfo.CurrentCulture); 
                }
            }
            if (content)
            {
                var formula = renderer.GetFormula(row, column);
                if (!string.IsNullOrEmpty(formula))
                {
                    content = false;
                    kind = Resources.FORMATTED_CELL_CONTENT_FORMULA;
                    kindValue = formula;
                }
            }

            // Reached with content still true only when the value is neither a non-empty string
            // nor a double and there is no formula.
            if (content)
            {
                if (dontWriteEmptyCell)
                {
                    return null;
                }
            }

            var cell = target.AddSubObject(displayName, id);

            // Writes the kind found above as the property name, with the value or formula text as
            // its value.
            if (writeContent)
            {
                cell.WriteProperty(kind, kindValue);
            }

            if (writeAlignment)
            {
                var alignment = renderer.GetCellAlign(row, column);
                alignment.WriteTo(cell);
            }

            if (writeNumberFormat)
            {
                var format = renderer.GetFormat(row, column);
                cell.WriteProperty(Resources.FORMATTED_NUMBER_FORMAT, format);
            }

            if (writeFont)
            {
                var font = renderer.GetFont(row, column);
                cell.WriteProperty(Resources.FORMATTED_FONT, font);

                var fontColor = renderer.GetFontColor(row, column);
                cell.WriteProperty(Resources.FORMATTED_FONT_COLOR, fontColor);
            }

            if (writeBackground)
            {
                var background = renderer.GetCellBackground(row, column);
                // The background is written in localized text form.
                cell.WriteProperty(Resources.FORMATTED_BACKGROUND, background.ToLocalizedString());
            }

            return cell;
        }

        /// <summary>
        /// Each header becomes a sub-object named after the header's runtime type and keyed by its
        /// ColumnId. The position in the enumeration is used as the table column index, so headers
        /// must come in the table's column order.
        /// </summary>
        public static void WriteColumns(this ICmFormattedSerializationTarget target, IReportTable table, IEnumerable<ReportTableColumnHeader> columns)
        {
            int columnIndex = 0;
            foreach (var column in columns)
            {
                var column_ = target.AddSubObject(Resources.FORMATTED_COLUMN, column.GetType().Name, column.ColumnId.ToString());
                WriteColumnHeaderData(column_, table, column, columnIndex);
                WriteColumnBodyData(column_, table, columnIndex);

                ++columnIndex;
            }
        }

        /// <summary>
        /// The optional table-level properties are written first; then every table column is
        /// written, keyed by its index number.
        /// </summary>
        public static void WriteReportTable(this ICmFormattedSerializationTarget target, IReportTable table, ICmFormattedSerializable properties)
        {
            if (properties != null)
                properties.WriteTo(target);

            for (int c = 0; c < table.NumberOfColumns; c++)
            {
                var column = target.AddSubObject(Resources.FORMATTED_COLUMN, Resources.FORMATTED_COLUMN, c.ToString());

                WriteColumnHeaderData(column, table, c);
                WriteColumnBodyData(column, table, c);
            }
        }

        /// <summary>
        /// The header object's own data is written before the header cells of the same column.
        /// </summary>
        private static void WriteColumnHeaderData(ICmFormattedSerializationTarget target, IReportTable table, ReportTableColumnHeader column, int columnIndex)
        {
            column.WriteTo(target);
            WriteColumnHeaderData(target, table, columnIndex);
        }

        private static void WriteColumnHeaderData(ICmFormattedSerializationTarget target, IReportTable table, int columnIndex)
        {
            for (int r = 0; r < table.NumberOfHeaderRows; r++)
            {
                // Display names count from 1 while ids count from 0: row 0 becomes header cell 1
                // with id "Hdr0".
                string displayName = string.Format(Resources.FORMATTED_HEADER_CELL_1, r + 1);
                string id = string.Format("Hdr{0}", r);

                // Header cells are never skipped when empty, and their content is not written;
                // only number format, alignment, font and background are.
                target.AddCell(displayName, id, table.Renderer, r, columnIndex, false, false, true, true, true, true);
            }
        }

        private static void WriteColumnBodyData(ICmFormattedSerializationTarget target, IReportTable table, int columnIndex)
        {
            string displayName = Resources.FORMATTED_BODY_CELLS;
            string id = "Body";

            // The body is represented by one sample row at index NumberOfHeaderRows; with 2 header
            // rows that is row 2.
            target.AddCell(displayName, id, table.Renderer, table.NumberOfHeaderRows, columnIndex, false, false, true, true, true, true);
        }
    }
}
