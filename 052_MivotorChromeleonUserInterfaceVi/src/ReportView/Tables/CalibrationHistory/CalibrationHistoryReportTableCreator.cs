/*
 * Factory, registered under the calibration history table id, that builds new calibration history
 * tables. Both creation paths produce the same default table. That table is bound to the given
 * environment and guid, and its columns come from the
 * "CalibrationHistoryTable/DefaultTableColumns" initialization data.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;
using TResult = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.IReportTable;
using TData = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.IDataPresentationEnvironment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.CalibrationHistory
{
    public class CalibrationHistoryReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        #region Implementation of IObjectWithTypeId

        string IObjectWithTypeId.ObjectTypeID
        {
            get { return CalibrationHistoryReportTable.TableId; }
        }

        #endregion

        #region IReportTableCreator implementation

        /// <summary>
        /// Create a calibration history table. This is the same as the default table.
        /// </summary>
        public TResult CreateTable(TData environment, Guid guid)
        {
            // Creating a table and creating a default one are the same for this table type.
            return CreateDefaultTable(environment, guid);
        }

        public TResult CreateDefaultTable(TData environment, Guid guid)
        {
            // Environment and guid are set before the context is built from the table. The columns
            // are set last, using that context, and "chm.channel" is passed along with the column
            // path.
            CalibrationHistoryReportTable table = new CalibrationHistoryReportTable();
            table.Environment = environment;
            table.TableGuid = guid;

            SummaryReportTableContext context = new SummaryReportTableContext(table);
            ReportTableInitializationData.SetColumnsFromInitializationData(table,
                "CalibrationHistoryTable/DefaultTableColumns", context, "chm.channel");

            return table;
        }

        #endregion
    }
}
