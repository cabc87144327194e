/*
 * Builds comparison report tables for the creator registered under type id "comparison".
 * CreateTable always delegates to CreateDefaultTable, so every table starts from defaults. That
 * method binds a new ReportTable to the environment and guid. It then fills its columns from the
 * "ComparisonReport/DefaultTableColumns" initialization data and applies the default comparison
 * properties.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Comparison
{
    internal class ReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            return CreateDefaultTable(environment, guid);
        }

        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            // Both lookups come from the environment before the table exists because the column
            // setup below needs them in its PeakReportContext.
            var customFormulaSource = ReportTableBase.GetCustomFormulaSource(environment, false);
            var injectionQueryDataItem= ReportTableBase.GetInjectionQueryDataItem(environment);

            var reportTable = new ReportTable {
                Environment = environment,
                TableGuid = guid
            };

            // Columns are created in a PeakReportContext with a null first argument, the injection
            // query item and the custom formula source, with "peak.number" passed as the last
            // argument.
            ReportTableInitializationData.SetColumnsFromInitializationData(
                reportTable,
                "ComparisonReport/DefaultTableColumns",
                new PeakReportContext(null, injectionQueryDataItem, customFormulaSource),
                "peak.number");

            // Default comparison properties are applied only after the columns are in place.
            reportTable.SetDefaultComparisonTableProperties();

            return reportTable;
        }

        /// <summary>
        /// Type id that names the table kind this creator produces.
        /// </summary>
        public string ObjectTypeID
        {
            get { return "comparison"; }
        }
    }
}
