/*
 * Creates IRC report tables for the report framework and identifies itself through ObjectTypeID,
 * which returns the table's fixed TableId. Both creation methods return a new table with the given
 * environment and guid, so its filter starts at SSTCases until ReadFrom loads saved properties.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    /// <summary>
    /// This class creates instances of type <see cref="IRCReportTable"/>.
    /// </summary>
    public class IRCReportTableCreator
        : IReportTableCreator, IObjectWithTypeId
    {
        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            return CreateDefaultTable(environment, guid);
        }

        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            return new IRCReportTable() { Environment = environment, TableGuid = guid };
        }

        public string ObjectTypeID
        {
            get
            {
                return IRCReportTable.TableId;
            }
        }
    }
}
