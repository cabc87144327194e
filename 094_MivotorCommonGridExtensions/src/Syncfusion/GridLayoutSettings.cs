using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using global::Syncfusion.Grouping;
using global::Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.Common.Serialization;

namespace Mivotor.Common.GridExtensions.Syncfusion
{
    /// <summary>
    /// The layout of a grouping grid as a user leaves it: its shown columns in their order and
    /// widths, the sorted columns and the grouped columns. Kept in the user profile (CmData) and
    /// applied to a grid again.
    /// </summary>
    [CmDataContract]
    public class GridLayoutSettings
    {
        /// <summary>Shown columns as "name:width", separated by '|'.</summary>
        [CmDataMember(MemberName = "Columns")]
        private string m_Columns = string.Empty;

        /// <summary>Sorted columns as "name:A" or "name:D", separated by '|'.</summary>
        [CmDataMember(MemberName = "SortedColumns")]
        private string m_SortedColumns = string.Empty;

        /// <summary>Grouped columns as "name:A" or "name:D", separated by '|'.</summary>
        [CmDataMember(MemberName = "GroupedColumns")]
        private string m_GroupedColumns = string.Empty;

        public GridLayoutSettings()
        {
        }

        /// <summary>The layout the grid has now.</summary>
        public GridLayoutSettings(GridGroupingControl grid)
        {
            if (grid == null)
                throw new ArgumentNullException("grid");
            GridTableDescriptor descriptor = grid.TableDescriptor;
            m_Columns = string.Join("|", descriptor.ShownColumns.Select((column, index) =>
                column.Name + ":" + grid.TableModel.ColWidths[index + 1].ToString(CultureInfo.InvariantCulture)));
            m_SortedColumns = Join(descriptor.SortedColumns);
            m_GroupedColumns = Join(descriptor.GroupedColumns);
        }

        public bool HasGroupColumns
        {
            get { return !string.IsNullOrEmpty(m_GroupedColumns); }
        }

        private static string Join(SortColumnDescriptorCollection columns)
        {
            return string.Join("|", columns.Select(column => column.Name + ":" + (column.SortDirection == ListSortDirection.Descending ? "D" : "A")));
        }

        private static string[] Split(string text)
        {
            return string.IsNullOrEmpty(text) ? new string[0] : text.Split('|');
        }

        /// <summary>Gives the grid the layout, for the columns it still has.</summary>
        public void ApplyToGrid(GridGroupingControl grid)
        {
            if (grid == null)
                throw new ArgumentNullException("grid");
            GridTableDescriptor descriptor = grid.TableDescriptor;
            var known = descriptor.Columns.Select(column => column.Name).ToList();
            if (known.Count == 0)
                known = descriptor.ShownColumns.Select(column => column.Name).ToList();

            var columns = Split(m_Columns).Select(entry => entry.Split(':')).Where(parts => parts.Length == 2 && known.Contains(parts[0])).ToList();
            if (columns.Count > 0)
            {
                descriptor.VisibleColumns.Clear();
                foreach (string[] column in columns)
                    descriptor.VisibleColumns.Add(column[0]);
                for (int index = 0; index < columns.Count; index++)
                {
                    int width;
                    if (int.TryParse(columns[index][1], NumberStyles.Integer, CultureInfo.InvariantCulture, out width) && width > 0)
                        grid.TableModel.ColWidths[index + 1] = width;
                }
            }
            Apply(descriptor.GroupedColumns, m_GroupedColumns, known);
            Apply(descriptor.SortedColumns, m_SortedColumns, known);
        }

        private static void Apply(SortColumnDescriptorCollection target, string text, System.Collections.Generic.List<string> known)
        {
            target.Clear();
            foreach (string[] parts in Split(text).Select(entry => entry.Split(':')).Where(parts => parts.Length == 2 && known.Contains(parts[0])))
                target.Add(parts[0], parts[1] == "D" ? ListSortDirection.Descending : ListSortDirection.Ascending);
        }
    }
}
