/*
 * Factory that creates query-result tables, identified by ReportTable.TableId. CreateTable and
 * CreateDefaultTable both return a new ReportTable with default properties, bound to the given
 * environment and GUID.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.QueryResult
{
    internal class ReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            return CreateDefaultTable(environment, guid);
        }

        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            return new ReportTable() { Environment = environment, TableGuid = guid };
        }

        public string ObjectTypeID
        {
            get { return ReportTable.TableId; }
        }
    }
}
