/*
 * Extension methods on ICellRenderer that test cells, rows and columns for emptiness, hide all but
 * the last row of each row group on the sheet, and gather a column's numeric values for group
 * statistics. A cell counts as non-empty if it holds a non-empty string or a double.
 */
using System.Collections.Generic;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Types;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal static class CellRendererExtensions
    {
        /// <summary>
        /// Only non-empty strings and doubles count as content. Null, empty strings and any other
        /// type, such as an int or a decimal, count as empty.
        /// </summary>
        public static bool IsCellContentEmpty(this ICellRenderer renderer, object cellContent)
        {
            string stringContent = cellContent as string;
            if (!string.IsNullOrEmpty(stringContent))
            {
                return false;
            }

            // The "as double?" cast succeeds only for a boxed double. A boxed int gives null here.
            double? doubleContent = cellContent as double?;
            if (doubleContent.HasValue)
            {
                return false;
            }

            return true;
        }

        public static bool IsCellEmpty(this ICellRenderer renderer, int row, int column)
        {
            object value = renderer.GetValue(row, column);
            string stringValue = value as string;
            if (!string.IsNullOrEmpty(stringValue))
            {
                return false;
            }

            double? doubleValue = value as double?;
            if (doubleValue.HasValue)
            {
                return false;
            }

            // A cell with no value but with a formula still counts as non-empty.
            string formula = renderer.GetFormula(row, column);
            return string.IsNullOrEmpty(formula);	
        }

        public static bool IsRowEmpty(this ICellRenderer renderer, int row, int firstColumn, int columnCount)
        {
            // Checks the columns from firstColumn through firstColumn + columnCount - 1. A count
            // of 0 makes the row empty.
            for (int i = firstColumn; i < firstColumn + columnCount; i++)
            {
                if (!renderer.IsCellEmpty(row, i))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsColumnEmpty(this ICellRenderer renderer, int column, int firstRow, int rowCount)
        {
            for (int i = firstRow; i < firstRow + rowCount; i++)
            {
                if (!renderer.IsCellEmpty(i, column))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Group indices are relative to startIndex. For a group covering 3 to 5 with startIndex
        /// 10, two rows are hidden starting at the sheet row for renderer row 13, and the sheet row
        /// for row 15 is unhidden. A one-row group only has its row unhidden.
        /// </summary>
        public static void HideAllRowsExceptLastInGroup(this ICellRenderer renderer,
            int startIndex, IEnumerable<IndexRange> rowGroups)
        {
            if (rowGroups == null)
            {
                return;
            }

            foreach (IndexRange group in rowGroups)
            {
                int rowsToHide = group.LastIndex - group.FirstIndex;
                if (rowsToHide > 0)
                {
                    // This hides a contiguous block of rowsToHide sheet rows, starting at the
                    // sheet row mapped from the group's first row.
                    renderer.Sheet.HideRows(renderer.RendererRowToSheetRow(startIndex + group.FirstIndex), rowsToHide);
                }

                renderer.Sheet.UnhideRows(renderer.RendererRowToSheetRow(startIndex + group.LastIndex), 1);
            }
        }

        /// <summary>
        /// Each index is a renderer row read in the given column. Cells that yield no statistic
        /// value are left out, so the list can be shorter than indices.
        /// </summary>
        public static DoubleList GetGroupValuesOfColumn(this ICellRenderer renderer, int columnIndex, IEnumerable<int> indices)
        {
            var values = new DoubleList();

            foreach (int index in indices)
            {
                var cellValue = renderer.GetValue(index, columnIndex);
                var groupStatisticValue = CellValueToGroupStatisticsValue(cellValue);
                if (groupStatisticValue.HasValue)
                {
                    values.Add(groupStatisticValue.Value);
                }
            }

            return values;
        }

        /// <summary>
        /// Converts double, decimal and int values to double. A non-empty string becomes NaN, so
        /// text in a numeric column shows up in the statistics. An empty string, null or any other
        /// type gives null, and the cell is skipped.
        /// </summary>
        private static double? CellValueToGroupStatisticsValue(object value)
        {
            if (value is double?)
            {
                return (double?)value;
            }

            if (value is decimal?)
            {
                return (double?)(decimal?)value;
            }

            if (value is int?)
            {
                return (int?)value;
            }

            string stringValue = value as string;
            if (stringValue != null)
            {
                return string.IsNullOrEmpty(stringValue)
                    ? (double?)null
                    : double.NaN;
            }

            return null;
        }
    }
}
