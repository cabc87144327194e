// Written from the callers in 038.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// The summary rows of a grid (average, standard deviation, minimum, maximum) and the report columns whose
    /// values they sum up; the other columns' summary cells stay empty.
    /// </summary>
    public class SummaryRowsColumns
    {
        private const string RowNamePrefix = "ReportColumnSummary_";

        private static readonly KeyValuePair<string, Func<StatisticsSummary, double>>[] s_Statistics =
        {
            new KeyValuePair<string, Func<StatisticsSummary, double>>("Average", summary => summary.Average),
            new KeyValuePair<string, Func<StatisticsSummary, double>>("StdDev", summary => summary.StdDev),
            new KeyValuePair<string, Func<StatisticsSummary, double>>("Minimum", summary => summary.Minimum),
            new KeyValuePair<string, Func<StatisticsSummary, double>>("Maximum", summary => summary.Maximum),
        };

        private readonly GridGroupingControl m_Grid;
        private readonly HashSet<string> m_Columns = new HashSet<string>();

        internal SummaryRowsColumns(GridGroupingControl grid)
        {
            m_Grid = grid;
        }

        /// <summary>Whether the summary rows sum up the column <paramref name="columnName"/>.</summary>
        public bool Contains(string columnName)
        {
            return m_Columns.Contains(columnName);
        }

        /// <summary>Sums up <paramref name="columns"/> in the summary rows (adding the rows where the grid has none).</summary>
        public void UpdateSummaryColumns(IEnumerable<ReportColumn> columns)
        {
            foreach (ReportColumn column in columns)
            {
                m_Columns.Add(column.Id);
            }
            GridSummaryRowDescriptorCollection rows = m_Grid.TableDescriptor.SummaryRows;
            foreach (var statistic in s_Statistics)
            {
                if (!rows.Any(row => row.Name == RowNamePrefix + statistic.Key))
                {
                    rows.Add(new GridSummaryRowDescriptor(RowNamePrefix + statistic.Key) { Title = Title(statistic.Key) });
                }
            }
        }

        /// <summary>Removes the summary rows and the columns they summed up.</summary>
        public void RemoveAllSummaryRows()
        {
            m_Columns.Clear();
            m_Grid.TableDescriptor.SummaryRows.RemoveAll(row => row.Name != null && row.Name.StartsWith(RowNamePrefix, StringComparison.Ordinal));
        }

        /// <summary>The statistic a summary row shows, or null for a row that is not one of these.</summary>
        internal static Func<StatisticsSummary, double> StatisticOf(GridSummaryRowDescriptor row)
        {
            if (row == null || row.Name == null)
            {
                return null;
            }
            return s_Statistics.Where(statistic => row.Name == RowNamePrefix + statistic.Key).Select(statistic => statistic.Value).FirstOrDefault();
        }

        private static string Title(string statistic)
        {
            switch (statistic)
            {
                case "Average":
                    return Resources.SummaryAverage;
                case "StdDev":
                    return Resources.SummaryStdDev;
                case "Minimum":
                    return Resources.SummaryMinimum;
                default:
                    return Resources.SummaryMaximum;
            }
        }
    }
}
