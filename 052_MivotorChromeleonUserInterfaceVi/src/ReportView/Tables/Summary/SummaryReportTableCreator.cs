/*
 * Builds a new peak summary report table: the table is given its environment and guid, then its
 * default columns are loaded from initialization data. CreateTable just delegates to
 * CreateDefaultTable.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    public class SummaryReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        /// <summary>
        /// Create a new report table.
        /// </summary>
        public IReportTable CreateTable (IDataPresentationEnvironment environment, Guid guid)
        {
            // Every table created through the interface gets the full default column set.
            return CreateDefaultTable (environment, guid);
        }

        /// <summary>
        /// Creates new summary report table with all default columns
        /// </summary>
        public IReportTable CreateDefaultTable (IDataPresentationEnvironment environment, Guid guid)
        {
            var table = new SummaryReportTable ();

            table.Environment = environment;
            table.TableGuid = guid;

            // loading the default table from the table's rtable.xml
            var context = new SummaryReportTableContext (table);
            // Columns are read from the initialization data under the
            // "PeakSummaryTable/DefaultTableColumns" key, using a context built on this same
            // table, with "injection.number" as the final argument.
            ReportTableInitializationData.SetColumnsFromInitializationData (table, "PeakSummaryTable/DefaultTableColumns", context, "injection.number");

            return table;
        }

        /// <summary>
        /// Implemented explicitly, so the "peak_summary" id is only visible through
        /// IObjectWithTypeId.
        /// </summary>
        string IObjectWithTypeId.ObjectTypeID
        {
            get { return "peak_summary"; }
        }
    }
}
