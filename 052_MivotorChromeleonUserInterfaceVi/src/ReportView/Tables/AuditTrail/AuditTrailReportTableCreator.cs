/*
 * Creates audit trail report tables for the report framework. Both creation methods return a new
 * table bound to the given environment and guid. The reported type id is the table's TableId,
 * which ties this creator to that table type.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.AuditTrail
{
  public class AuditTrailReportTableCreator : IReportTableCreator, IObjectWithTypeId
  {
    #region Public methods and properties

    #region IReportTableCreator

    public IReportTable CreateTable( IDataPresentationEnvironment environment, Guid guid )
    {
      return CreateDefaultTable( environment, guid );
    }

    public IReportTable CreateDefaultTable( IDataPresentationEnvironment environment, Guid guid )
    {
      return new AuditTrailReportTable()
      {
        Environment = environment,
        TableGuid = guid
      };
    }

    #endregion

    #region IObjectWithTypeId

    string IObjectWithTypeId.ObjectTypeID
    {
      get
      {
        return AuditTrailReportTable.TableId;
      }
    }

    #endregion

    #endregion
  }
}
