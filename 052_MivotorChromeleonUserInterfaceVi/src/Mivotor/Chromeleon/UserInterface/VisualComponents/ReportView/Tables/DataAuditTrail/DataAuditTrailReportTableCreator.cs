/*
 * Builds data audit trail report tables for the report view. CreateTable always hands back a fresh
 * default table. The string ID identifies the creator by type.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.DataAuditTrail
{
	/// <summary>
	/// Instances of this class represent a DataAuditTrail-Report-Table-Creator.
	/// </summary>
	internal class DataAuditTrailReportTableCreator : IReportTableCreator, IObjectWithTypeId
	{
		#region [CreateTable]

		/// <summary>
		/// Delegates to CreateDefaultTable, so every request yields a new default table whatever
		/// other state exists.
		/// </summary>
		public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
		{
			return CreateDefaultTable(environment, guid);
		}

		public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
		{
			// The columns are set before the environment and GUID are assigned, and the finished
			// table is returned to the caller.
			DataAuditTrailReportTable table = new DataAuditTrailReportTable();
			table.SetDefaultColumns();
			table.Environment = environment;
			table.TableGuid = guid;

			return table;
		}

		#endregion

		#region [IObjectWithTypeId - Member]

		/// <summary>
		/// This is a fixed lowercase identifier that doesn't depend on any instance state.
		/// </summary>
		public string ObjectTypeID
		{
			get { return "dataaudittrail"; }
		}

		#endregion
	}
}
