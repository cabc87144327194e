/*
 * Builds integration report tables for the report view. CreateTable simply delegates to
 * CreateDefaultTable, which makes a new IntegrationReportTable, binds it to the given environment
 * and guid, and loads its columns from the "IntegrationTable/DefaultTableColumns" initialization
 * data. The type id "integration" identifies this creator.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	public class IntegrationReportTableCreator : IReportTableCreator, IObjectWithTypeId
	{
		#region IReportTableCreator Members
		public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
		{
			return CreateDefaultTable(environment, guid);
		}
		#endregion
		
		#region IObjectWithTypeId Members
		String IObjectWithTypeId.ObjectTypeID
		{
			get { return "integration"; }
		}
		#endregion

		#region IReportTableCreator Members


		public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
		{
			var result = new IntegrationReportTable();
			result.Environment = environment;
			result.TableGuid = guid;
			
			// The table's Environment and TableGuid are assigned before the column setup, which
			// receives both the table and a context built around that same table; "peak.number" is
			// passed as the last argument.
			ReportTableInitializationData.SetColumnsFromInitializationData(
			                                                               result, 
			                                                               "IntegrationTable/DefaultTableColumns", 
			                                                               new IntegrationReportTableContext(result),
                                                                           "peak.number");

			return result;
		}

		#endregion
	}
}
