using System;
using System.Collections.Generic;

using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.PrivilegedActions
{
    /// <summary>
    ///Class using to store original state of Grid view, so later we can restore it
    /// </summary>
    internal class GridViewState
    {
        private readonly int m_CurrentCellRowIndex;
        private readonly int m_CurrentCellColIndex;
        private readonly HashSet<string> m_ExpandedNodesGroupNames;

        /// <summary>
        /// Constructor. Stores actual state of the Grid control. Is used before some structure changes of grid like BeginUpdate
        /// </summary>
        /// <param name="grid">Grid which state should be stored</param>
        /// <exception cref="ArgumentNullException"><paramref name="grid"/> can't be NULL</exception>
        public GridViewState(GridGroupingControl grid)
        {
            if (grid == null)
                throw new ArgumentNullException(nameof(grid));

            // Remember current cell
            GridCurrentCell currentCell = grid.TableControl.CurrentCell;
            // A null current cell is stored as -1, which Restore treats as "nothing to move to".
            m_CurrentCellRowIndex = currentCell?.RowIndex ?? -1;
            m_CurrentCellColIndex = currentCell?.ColIndex ?? -1;

            // Remember expanded nodes
            m_ExpandedNodesGroupNames = new HashSet<string>();
            // Only records passing the current filter are inspected, so expanded groups hidden by
            // a filter are not remembered.
            foreach (Record record in grid.Table.FilteredRecords)
            {
                if (record.IsExpanded)
                {
                    // Expansion is keyed by group name rather than by record, because records are
                    // recreated when the grid data is reloaded.
                    PrivilegedActionGroup groupDetail = record.GetData() as PrivilegedActionGroup;
                    if (groupDetail != null)
                        m_ExpandedNodesGroupNames.Add(groupDetail.GroupName);
                }
            }
        }

        /// <summary>
        /// Method restores current state of Gird, which was stored via this class. We expect to have full the data of this grid reloaded after last structure change
        /// </summary>
        /// <param name="grid">Grid which state have to be restored.</param>
        /// <exception cref="ArgumentNullException"><paramref name="grid"/> can't be NULL</exception>
        public void Restore(GridGroupingControl grid)
        {
            if (grid == null)
                throw new ArgumentNullException(nameof(grid));

            // Expand old nodes
            if (m_ExpandedNodesGroupNames.Count > 0)
            {
                // The stored names are matched against the reloaded records; a group whose name no
                // longer exists is silently not expanded.
                foreach (Record record in grid.Table.FilteredRecords)
                {
                    PrivilegedActionGroup groupDetail = record.GetData() as PrivilegedActionGroup;
                    if (groupDetail != null)
                    {
                        if (m_ExpandedNodesGroupNames.Contains(groupDetail.GroupName))
                        {
                            PrivilegedActionsPolicyControl.ExpandGridRecord(record, true);
                        }
                    }
                }
            }

            // Restore stored current cell
            if (m_CurrentCellRowIndex > -1 && m_CurrentCellColIndex > -1)
            {
                GridCurrentCell currentCell = grid.TableControl.CurrentCell;
                currentCell?.MoveTo(m_CurrentCellRowIndex, m_CurrentCellColIndex);
                // Scrolling runs even when CurrentCell is null, so the remembered position is
                // brought into view regardless.
                grid.TableControl.ScrollCellInView(m_CurrentCellRowIndex, m_CurrentCellColIndex);
            }
        }
    }
}
