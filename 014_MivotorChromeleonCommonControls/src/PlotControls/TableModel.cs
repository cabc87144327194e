/*
 * Keeps a sparse grid of cell definitions keyed by table-layout position, filled through two
 * indexers and emptied with Clear. Row and column counts come from the largest stored index plus
 * one, so gaps still count. Queries by cell type go through GetRows, which keeps the non-null
 * cells of that type and groups them by row; the typed row count, row lookup and CountToRow all
 * number rows within that grouping.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;

#endregion Using directives

namespace Mivotor.Chromeleon.CommonControls.PlotControls
{
    internal class TableModel
    {
        public int TopContentRow { get; set; }
        public int LeftContentColumn { get; set; }

        /// <summary>
        /// Negative indices read as null and writes to them are dropped, so callers may probe just
        /// outside the grid.
        /// </summary>
        public CellDefinition this[int column, int row]
        {
            get
            {
                if (column < 0 || row < 0)
                    return null;
                TableLayoutPanelCellPosition position = new TableLayoutPanelCellPosition(column, row);
                return this[position];
            }
            set
            {
                if (column < 0 || row < 0)
                    return;
                TableLayoutPanelCellPosition position = new TableLayoutPanelCellPosition(column, row);
                this[position] = value;
            }
        }


        /// <summary>
        /// A missing position reads as null; a set replaces any earlier cell at that position, and
        /// a null value is kept as an entry.
        /// </summary>
        public CellDefinition this[TableLayoutPanelCellPosition position]
        {
            get
            {
                CellDefinition cell;                
                m_CellMap.TryGetValue(position, out cell);
                return cell;
            }
            set
            {
                m_CellMap[position] = value;
            }
        }

        public void Clear()
        {
            m_CellMap.Clear();
        }

        /// <summary>
        /// Max throws on an empty map, so call this only after at least one cell is set; a single
        /// cell at column 3 gives 4.
        /// </summary>
        public int GetColumnCount()
        {
            return m_CellMap.Keys
                            .Max(item => item.Column) + 1;
        }


        public int GetRowCount()
        {
            return m_CellMap.Keys
                            .Max(item => item.Row) + 1;
        }

        public int GetRowCount(CellType type)
        {
            return GetRows(type).Count();
        }

        /// <summary>
        /// With no match, the key of the default pair is returned, which is column 0, row 0.
        /// </summary>
        public TableLayoutPanelCellPosition GetCellPosition(Guid columnKey, Guid rowKey)
        {
            return m_CellMap.FirstOrDefault(item => item.Value != null &&
                                                    item.Value.ColumnKey == columnKey &&
                                                    item.Value.RowKey == rowKey)
                            .Key;
        }
        
        public int GetRowPosition(CellType type, int contentIndex)
        {
            // contentIndex is zero-based among the rows holding that type; ElementAt throws when
            // it is past the last one.
            return GetRows(type).ElementAt(contentIndex).First().Key.Row;
        }

        public int CountToRow(CellType type, int rowPosition)
        {
            // Counts groups up to the first one whose row is not below rowPosition, so the result
            // equals the typed rows before it only when groups arrive in ascending row order.
            var toCount = GetRows(type).TakeWhile(group => group.First().Key.Row < rowPosition);
            return toCount.Count();
        }

        private IEnumerable<IGrouping<int, KeyValuePair<TableLayoutPanelCellPosition, CellDefinition>>> GetRows(CellType type)
        {
            return m_CellMap.Where(item => item.Value != null && item.Value.Type == type)
                            .GroupBy(item => item.Key.Row);
        }

        #region Dump

        /// <summary>
        /// Calls are removed from builds without DEBUG; each built line is the row number followed
        /// by Type|Name or null for each column.
        /// </summary>
        [Conditional("DEBUG")]
        public void Dump()
        {
            int rowCount = GetRowCount();
            int columnCount = GetColumnCount();
            StringBuilder builder = new StringBuilder();
            for (int row = 0; row < rowCount; row++)
            {
                StringBuilder rowString = new StringBuilder();
                for (int column = 0; column < columnCount; column++)
                {
                    CellDefinition cell = this[column, row];
                    if (cell != null)
                    {
                        rowString.AppendFormat("{0}|{1}\t", cell.Type, cell.Name);
                    }
                    else
                    {
                        rowString.Append("null\t");
                    }
                }
                builder.AppendFormat("{0} - {1}", row, rowString.ToString());
                builder.AppendLine();
            }
        }
        #endregion

        private Dictionary<TableLayoutPanelCellPosition, CellDefinition> m_CellMap = new Dictionary<TableLayoutPanelCellPosition, CellDefinition>();
    }
}
