using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
  /// <summary>
  /// Creates a report table that displays the instrument method's build in components and contained user objects as a flat list.
  /// </summary>
  public class ExtendedReportTableCreator : IReportTableCreator, IObjectWithTypeId
  {
    public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
    {
      // The environment and guid are set here through object initialisers; a new table is created
      // on every call.
      return CreateDefaultTable(environment, guid);
    }

    public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
    {
      return new ExtendedReportTable()
      {
        Environment = environment,
        TableGuid = guid
      };
    }

    #region IObjectWithTypeId Members

    /// <summary>
    /// Implemented explicitly, so the id can only be read through IObjectWithTypeId; it must equal
    /// the table's own TableId.
    /// </summary>
    string IObjectWithTypeId.ObjectTypeID
    {
      get
      {
        return ExtendedReportTable.TableId;
      }
    }

    #endregion
  }
}
