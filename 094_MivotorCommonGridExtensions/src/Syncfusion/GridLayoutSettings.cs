/*
 * Captures a grouping grid's layout from its table descriptor, writes it to and reads it from a
 * serialization target or source, and puts it back on a grid. The three lists are filled either by
 * the grid constructor or by ReadFrom. ApplyToGrid only reads them, and it passes over any name
 * the grid's descriptor does not know. A width of 0 stands for no stored width and leaves the
 * grid's width as it is.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Common.Serialization;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Common.GridExtensions.Syncfusion
{
    /// <summary>
    /// The layout a user gave a grouping grid: the shown columns in their order and widths, and
    /// the columns it is sorted and grouped by. It is kept in the user's profile and applied to
    /// the grid again.
    /// </summary>
    [CmDataContract]
    public class GridLayoutSettings : ICmSerializable
    {
        /// <summary>
        /// Visible column names in display order, each with its width in pixels; a width of 0 means
        /// none was known or read.
        /// </summary>
        private readonly List<KeyValuePair<string, int>> m_Columns = new List<KeyValuePair<string, int>>();
        /// <summary>
        /// Sort and group columns in their descriptor order, each with its direction; ReadFrom
        /// refills both through ReadSortColumns.
        /// </summary>
        private readonly List<KeyValuePair<string, ListSortDirection>> m_SortedColumns = new List<KeyValuePair<string, ListSortDirection>>();
        private readonly List<KeyValuePair<string, ListSortDirection>> m_GroupedColumns = new List<KeyValuePair<string, ListSortDirection>>();

        public GridLayoutSettings()
        {
        }

        /// <summary>The layout the grid has now.</summary>
        public GridLayoutSettings(GridGroupingControl grid)
        {
            GridTableDescriptor descriptor = grid.TableDescriptor;
            foreach (GridVisibleColumnDescriptor column in descriptor.VisibleColumns)
            {
                GridColumnDescriptor columnDescriptor = descriptor.Columns[column.Name];
                // A visible column without a column descriptor of the same name is still kept,
                // with width 0, so its place in the order is not lost.
                m_Columns.Add(new KeyValuePair<string, int>(column.Name, columnDescriptor == null ? 0 : columnDescriptor.Width));
            }
            m_SortedColumns.AddRange(descriptor.SortedColumns.Select(column => new KeyValuePair<string, ListSortDirection>(column.Name, column.SortDirection)));
            m_GroupedColumns.AddRange(descriptor.GroupedColumns.Select(column => new KeyValuePair<string, ListSortDirection>(column.Name, column.SortDirection)));
        }

        /// <summary>True when the layout groups by a column.</summary>
        public bool HasGroupColumns
        {
            get { return m_GroupedColumns.Count > 0; }
        }

        /// <summary>Gives the grid this layout; columns the grid does not have are passed over.</summary>
        public void ApplyToGrid(GridGroupingControl grid)
        {
            GridTableDescriptor descriptor = grid.TableDescriptor;
            // Filters by the current grid's descriptor, so a layout saved for a grid with other
            // columns still applies to the columns both grids share.
            var known = m_Columns.Where(column => descriptor.Columns[column.Key] != null).ToList();
            // When no stored column is known, or none was stored, the grid's visible columns are
            // left untouched rather than cleared to an empty grid.
            if (known.Count > 0)
            {
                descriptor.VisibleColumns.Clear();
                foreach (var column in known)
                {
                    descriptor.VisibleColumns.Add(column.Key);
                    // Only positive widths are set; for example a stored pair ("Price", 0) shows
                    // the column at the grid's own width.
                    if (column.Value > 0)
                    {
                        descriptor.Columns[column.Key].Width = column.Value;
                    }
                }
            }

            // Sorting and grouping are always cleared, so a layout with no sort or group columns
            // removes the grid's current ones.
            descriptor.SortedColumns.Clear();
            foreach (var column in m_SortedColumns.Where(column => descriptor.Columns[column.Key] != null))
            {
                descriptor.SortedColumns.Add(column.Key, column.Value);
            }

            descriptor.GroupedColumns.Clear();
            foreach (var column in m_GroupedColumns.Where(column => descriptor.Columns[column.Key] != null))
            {
                descriptor.GroupedColumns.Add(column.Key, column.Value);
            }
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            ICmSerializationTarget columns = target.AddSubTarget("Columns");
            foreach (var column in m_Columns)
            {
                // Each column becomes a sub-target named after the column that holds its width,
                // e.g. Columns/Price/Width = 80; ReadFrom reads the names back in the stored
                // order.
                columns.AddSubTarget(column.Key).WriteInteger("Width", column.Value);
            }
            WriteSortColumns(target.AddSubTarget("Sort"), m_SortedColumns);
            WriteSortColumns(target.AddSubTarget("Group"), m_GroupedColumns);
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            m_Columns.Clear();
            foreach (ICmSerializationSource column in source.GetSubSource("Columns", true).SubSources)
            {
                int width;
                // A column entry without a readable Width gets 0, which ApplyToGrid treats as
                // keeping the grid's width.
                m_Columns.Add(new KeyValuePair<string, int>(column.Name, column.ReadInteger("Width", out width, false) ? width : 0));
            }
            ReadSortColumns(source.GetSubSource("Sort", true), m_SortedColumns);
            ReadSortColumns(source.GetSubSource("Group", true), m_GroupedColumns);
        }

        private static void WriteSortColumns(ICmSerializationTarget target, IEnumerable<KeyValuePair<string, ListSortDirection>> columns)
        {
            foreach (var column in columns)
            {
                // The direction is stored as the enum's name, Ascending or Descending.
                target.AddSubTarget(column.Key).WriteString("Direction", column.Value.ToString());
            }
        }

        private static void ReadSortColumns(ICmSerializationSource source, List<KeyValuePair<string, ListSortDirection>> columns)
        {
            columns.Clear();
            foreach (ICmSerializationSource column in source.SubSources)
            {
                string direction;
                // Only the exact text Descending reads back as descending; a missing or other
                // value, e.g. descending in lower case, becomes Ascending.
                columns.Add(new KeyValuePair<string, ListSortDirection>(column.Name,
                    column.ReadString("Direction", out direction, false) && direction == ListSortDirection.Descending.ToString()
                        ? ListSortDirection.Descending : ListSortDirection.Ascending));
            }
        }
    }
}
