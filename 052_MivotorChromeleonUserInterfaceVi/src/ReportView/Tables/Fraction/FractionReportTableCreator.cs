/*
 * Builds fraction report tables for the report view. CreateTable hands straight to
 * CreateDefaultTable, which constructs a FractionReportTable, attaches the environment and guid,
 * applies default component table properties and then fills the columns from initialization data.
 * The type id exposed through IObjectWithTypeId is a fixed string.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Fraction
{
    /// <summary>
    /// Report table creator for fraction report tables.
    /// </summary>
    public class FractionReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        #region IReportTableCreator Members

        /// <summary>
        /// Creates a new report table.
        /// </summary>
        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            // Every table starts from the default layout; this creator has no separate path for
            // non-default tables.
            return CreateDefaultTable(environment, guid);
        }

        /// <summary>
        /// Create the default table for this type.
        /// </summary>
        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            var reportTable = new FractionReportTable();
            reportTable.Environment = environment;
            reportTable.TableGuid = guid;

            // Defaults are applied after the environment and guid are attached and before the
            // columns are loaded, so column setup runs on a table that already has them.
            reportTable.SetDefaultComponentTableProperties();

            // Columns come from the initialization data under this path, read through an
            // integration-table context that wraps the same table; the last argument is passed on
            // as given.
            ReportTableInitializationData.SetColumnsFromInitializationData(reportTable,
              "FractionTable/DefaultTableColumns",
              new IntegrationReportTableContext(reportTable),
              "frac.number"
              );

            return reportTable;
        }

        #endregion

        #region IObjectWithTypeId Members

        /// <summary>
        /// Get the object type id.
        /// </summary>
        string IObjectWithTypeId.ObjectTypeID
        {
            // Returns the same constant on every call, and because the interface is implemented
            // explicitly it can only be reached through IObjectWithTypeId.
            get { return "fraction"; }
        }

        #endregion
    }
}
