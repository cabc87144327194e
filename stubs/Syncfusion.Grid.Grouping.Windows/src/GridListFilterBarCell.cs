// Stand-in for the list filter bar cell renderer of the Syncfusion grouping grid (Syncfusion.Windows.Forms.Grid.
// Grouping.GridListFilterBarCellRenderer): a filter bar cell drawn as static text whose choices drop down in a
// GridListControl (its ListControlPart), made when first asked for.
using Syncfusion.Windows.Forms.Grid;

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
    public class GridListFilterBarCellRenderer : GridStaticCellRenderer
    {
        private GridListControl m_ListControlPart;

        public GridListFilterBarCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        /// <summary>The list the filter's choices drop down in.</summary>
        public GridListControl ListControlPart
        {
            get
            {
                if (m_ListControlPart == null)
                {
                    m_ListControlPart = new GridListControl { Visible = false };
                }
                return m_ListControlPart;
            }
        }
    }
}
