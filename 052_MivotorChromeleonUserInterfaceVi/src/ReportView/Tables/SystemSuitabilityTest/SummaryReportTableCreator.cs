/*
 * Builds the summary version of the system suitability test report table. It overrides the default
 * table of ReportTableCreator so that its columns come from the
 * "SSTSummaryTable/DefaultTableColumns" initialization data, and it reports its own object type
 * ID.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
	public class SummaryReportTableCreator: ReportTableCreator
	{
		#region Public Methods
			public override IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
			{
			// ObjectTypeID is the override below, so the table is tagged
			// "system_suitability_test_summary". The inherited CreateTable also ends up here.
			ReportTable reportTable = new ReportTable(ObjectTypeID);
			reportTable.Environment = environment;
			reportTable.TableGuid = guid;

			ReportTableInitializationData.SetColumnsFromInitializationData(reportTable, "SSTSummaryTable/DefaultTableColumns",
				new EvaluationContext(null, reportTable), "sst.number");

			return reportTable;
			}
		#endregion
		#region Public Properties
			/// <summary>
			/// Id of the object that is created / typenamespace of the data presentation
			/// </summary>
			public override string ObjectTypeID => "system_suitability_test_summary";
		#endregion
	}
}
