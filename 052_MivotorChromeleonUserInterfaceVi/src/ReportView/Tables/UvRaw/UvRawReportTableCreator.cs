/*
 * Creates UvRawReportTable instances for the type id "uv_report", which matches the table's
 * TableType. CreateTable and CreateDefaultTable both return a new table with the given environment
 * and guid.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.UvRaw
{
	/// <summary>
	/// Creation of empty Uv Raw report tables.
	/// </summary>
	internal class UvRawReportTableCreator : IReportTableCreator, IObjectWithTypeId
	{
		public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
		{
			return this.CreateDefaultTable(environment, guid);
		}

		public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
		{
			return new UvRawReportTable
			{
				Environment = environment,
				TableGuid = guid
			};
		}

		public string ObjectTypeID
		{
			get
			{
				return "uv_report";
			}
		}
	}
}
