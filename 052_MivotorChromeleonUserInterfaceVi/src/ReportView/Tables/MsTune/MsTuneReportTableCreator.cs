/*
 * Factory that the report view finds by the MsTune table id. It creates new MS tune tables bound
 * to an environment and a GUID, and CreateTable and CreateDefaultTable give the same result.
 */
#region

using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsTune
{
    public class MsTuneReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        #region IReportTableCreator Members

        public string ObjectTypeID
        {
            get { return MsTuneReportTable.TableId; }
        }

        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            return CreateDefaultTable(environment, guid);
        }

        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            // The defaults come from the constructors: one tune set with number 1, and two
            // columns.
            return new MsTuneReportTable
            {
                Environment = environment,
                TableGuid = guid,
            };
        }

        #endregion IReportTableCreator Members

    }
}
