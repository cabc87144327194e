using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
	/// <summary>
	/// Creates the default detail table for system suitability tests. Subclasses override the
	/// section and type id to build other variants.
	/// </summary>
	public class ReportTableCreator: IReportTableCreator, IObjectWithTypeId
	{
		#region Public Methods
			/// <summary>
			/// Default implementation of the IReportTableCreator interface
			/// </summary>
			/// <returns>An IReportTable with the default columns of the corresponding object type.</returns>
			public virtual IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
			{
				return CreateDefaultTable(environment, guid);
			}

			/// <summary>
			/// The table carries the environment and guid before columns are set, so the columns
			/// are built against a fully identified table.
			/// </summary>
			public virtual IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
			{
			ReportTable reportTable = new ReportTable(ObjectTypeID);
			reportTable.Environment = environment;
			reportTable.TableGuid = guid;

			// Columns come from the "SSTTable/DefaultTableColumns" initialization section,
			// evaluated against a context with no data object and keyed by "sst.number".
			ReportTableInitializationData.SetColumnsFromInitializationData(reportTable, "SSTTable/DefaultTableColumns",
				new EvaluationContext(null, reportTable), "sst.number");

			return reportTable;
			}
		#endregion
		#region Public Properties
			/// <summary>
			/// Id of the object that is created / typenamespace of the data presentation
			/// </summary>
			public virtual string ObjectTypeID => "system_suitability_test";
		#endregion
	}
}
