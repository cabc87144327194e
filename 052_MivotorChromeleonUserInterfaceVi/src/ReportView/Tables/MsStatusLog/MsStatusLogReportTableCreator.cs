/*
 * Creates MS status log report tables bound to a given environment and GUID, and identifies itself
 * by the table's TableId.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsStatusLog
{
  public class MsStatusLogReportTableCreator : IReportTableCreator, IObjectWithTypeId
  {
    #region IReportTableCreator Members

    public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
    {
      // Both creation methods return a new table with default properties.
      return CreateDefaultTable(environment, guid);
    }

    public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
    {
      return new MsStatusLogReportTable
      {
        Environment = environment,
        TableGuid = guid
      };
    }
    #endregion
    #region IObjectWithTypeID Members
    public string ObjectTypeID
    {
      get { return MsStatusLogReportTable.TableId; }
    }
    #endregion
  }
}
