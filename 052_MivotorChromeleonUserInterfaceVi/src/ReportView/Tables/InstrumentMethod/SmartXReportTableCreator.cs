/*
 * Creates a SmartXReportTable bound to the given environment and table GUID, and reports
 * SmartXReportTable.TableId as its type id. CreateTable and CreateDefaultTable build the same
 * table.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
    internal class SmartXReportTableCreator : IReportTableCreator, IObjectWithTypeId
	{
        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            // Nothing beyond the environment and GUID shapes the table created here.
            return CreateDefaultTable(environment, guid);
        }

        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            return new SmartXReportTable
            {
                Environment = environment,
                TableGuid = guid,
            };
        }

        public string ObjectTypeID
        {
            get { return SmartXReportTable.TableId; }
        }
    }
}
