// Written from the callers in 038.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// Manages the custom variable and report columns of a grid: the selection of a column while its menu is
    /// open, the state of the commands that edit or delete such a column, and the summary rows that show the
    /// statistics of the report columns' values (each record's part given by the summary factory).
    /// </summary>
    public class CustomColumnManager
    {
        private readonly GridGroupingControl m_Grid;
        private readonly Func<SummaryDescriptor, Record, StatisticsSummary> m_CreateSummary;

        public CustomColumnManager(GridGroupingControl grid, Func<SummaryDescriptor, Record, StatisticsSummary> createSummary)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }
            m_Grid = grid;
            m_CreateSummary = createSummary;
            SummaryRowsColumns = new SummaryRowsColumns(grid);
            m_Grid.QueryCellStyleInfo += OnQueryCellStyleInfo;
        }

        /// <summary>The summary rows of the grid and the report columns they sum up.</summary>
        public SummaryRowsColumns SummaryRowsColumns { get; private set; }

        /// <summary>Whether <paramref name="column"/> shows a custom variable (its caption starts with the custom column prefix).</summary>
        public static bool IsCustomFieldColumn(GridColumnDescriptor column)
        {
            return column != null && column.HeaderText != null
                && column.HeaderText.StartsWith(ColumnVisibilityManagement.CustomColumnPrefix, StringComparison.Ordinal);
        }

        /// <summary>Whether <paramref name="column"/> shows a report column (its name is a report column id).</summary>
        public static bool IsReportColumn(GridColumnDescriptor column)
        {
            return column != null && column.Name != null && column.Name.StartsWith(ReportColumn.IdPrefix, StringComparison.Ordinal);
        }

        /// <summary>Selects the whole column <paramref name="colIndex"/> of the grid.</summary>
        public void SelectColumn(int colIndex)
        {
            if (colIndex > 0)
            {
                m_Grid.TableControl.Selections.Clear();
                m_Grid.TableControl.Selections.Add(GridRangeInfo.Col(colIndex));
            }
        }

        /// <summary>Selects the column of the current cell.</summary>
        public void SelectCurrentColumn()
        {
            GridCurrentCell currentCell = m_Grid.TableControl.CurrentCell;
            if (currentCell != null && currentCell.IsActive)
            {
                SelectColumn(currentCell.ColIndex);
            }
        }

        /// <summary>Clears the column selection.</summary>
        public void UnselectAllColumn()
        {
            m_Grid.TableControl.Selections.Clear();
        }

        /// <summary>Enables the commands that edit or delete a column for the column of the current cell.</summary>
        public void UpdateCustomColumnControls(IEnumerable<ToolStripItem> controls, bool disabled)
        {
            GridCurrentCell currentCell = m_Grid.TableControl.CurrentCell;
            UpdateCustomColumnControls(controls, currentCell != null && currentCell.IsActive ? currentCell.ColIndex : -1, disabled);
        }

        /// <summary>
        /// Enables the commands that edit or delete a column when the column <paramref name="colIndex"/> shows a
        /// custom variable or a report column and the commands are not <paramref name="disabled"/>.
        /// </summary>
        public void UpdateCustomColumnControls(IEnumerable<ToolStripItem> controls, int colIndex, bool disabled)
        {
            GridColumnDescriptor column = colIndex > 0 ? m_Grid.TableDescriptor.ColIndexToColumn(colIndex) : null;
            bool enabled = !disabled && (IsCustomFieldColumn(column) || IsReportColumn(column));
            foreach (ToolStripItem control in controls)
            {
                control.Enabled = enabled;
            }
        }

        /// <summary>Shows the summary rows as they now are (the table is built again).</summary>
        public void RefreshGridSummaries()
        {
            m_Grid.Table.TableDirty = true;
            m_Grid.Refresh();
        }

        /// <summary>Fills the summary cells of the summed-up columns with their statistics over all records.</summary>
        private void OnQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            GridTableCellStyleInfoIdentity identity = e.TableCellIdentity;
            if (identity == null || identity.DisplayElement == null || identity.DisplayElement.Kind != DisplayElementKind.Summary
                || identity.Column == null || m_CreateSummary == null)
            {
                return;
            }
            Func<StatisticsSummary, double> statistic = SummaryRowsColumns.StatisticOf(m_Grid.Table.SummaryRowOf(identity.DisplayElement));
            if (statistic == null || !SummaryRowsColumns.Contains(identity.Column.Name))
            {
                return;
            }
            var descriptor = new SummaryDescriptor(identity.Column.Name, identity.Column.MappingName ?? identity.Column.Name);
            StatisticsSummary summary = new StatisticsSummary(new double[0]);
            foreach (Record record in m_Grid.Table.FilteredRecords)
            {
                summary = summary.Combine(m_CreateSummary(descriptor, record));
            }
            double value = statistic(summary);
            e.Style.Text = double.IsNaN(value) ? string.Empty : value.ToString("G6", System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
