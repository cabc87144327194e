/*
 * Bundles what a report table passes on for charting: whether it is a summary or an integration
 * table, its name, its column descriptions, the chart types with their 3D modes, and the data
 * options. All values are set once in the constructor.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    public class ReportTableChartingData
    {
        /// <summary>
        /// Tells whether the charted data comes from a summary table or an integration table.
        /// </summary>
        public enum ReportTableType
        {
            SummaryTable,
            IntegrationTable
        }

        public ReportTableType TableType { get; private set; }
        public string TableName { get; private set; }
        public IList<ColumnHeaderInfo> ColumnHeaderList { get; private set; }
        public IList<ChartType3DModePair> ChartTypeInfoList { get; private set; }
        public IReportTableChartingDataOptions DataOptions { get; private set; }

        public ReportTableChartingData(ReportTableType tableType, string tableName,
                            IList<ColumnHeaderInfo> columnHeaderList,
                            IList<ChartType3DModePair> chartTypeInfoList,
                            IReportTableChartingDataOptions dataOptions)
        {
            this.TableType = tableType;
            this.TableName = tableName;
            this.ColumnHeaderList = columnHeaderList;
            this.ChartTypeInfoList = chartTypeInfoList;
            this.DataOptions = dataOptions;
        }
    }
}
