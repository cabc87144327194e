// Written from the callers in 038 (and 034).
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>The report columns of a layout, by id.</summary>
    [CmDataContract]
    public class ReportColumnCollection : List<ReportColumn>
    {
        /// <summary>The column with <paramref name="id"/>, or null.</summary>
        public ReportColumn this[string id]
        {
            get { return this.FirstOrDefault(column => column.Id == id); }
        }

        public bool Contains(string id)
        {
            return this[id] != null;
        }

        /// <summary>The columns whose values the summary rows sum up.</summary>
        public IList<ReportColumn> SummaryColumns
        {
            get { return this.Where(column => column.Summary).ToList(); }
        }

        /// <summary>Adds <paramref name="column"/> and shows it in <paramref name="grid"/> at the visible index <paramref name="insertIndex"/>.</summary>
        public void Add(int insertIndex, GridGroupingControl grid, ReportColumn column)
        {
            Add(column);
            column.UpdateGrid(insertIndex, grid, true);
        }

        /// <summary>Removes <paramref name="column"/> and its column from <paramref name="grid"/>.</summary>
        public void Remove(GridGroupingControl grid, ReportColumn column)
        {
            Remove(column);
            column.RemoveFromGrid(grid);
        }
    }
}
