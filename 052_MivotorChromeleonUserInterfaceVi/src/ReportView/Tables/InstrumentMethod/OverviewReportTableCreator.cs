/*
 * Builds the report tables that show an instrument method's general properties. Both creation
 * methods return a new OverviewReportTable bound to the given environment and GUID, and
 * ObjectTypeID returns the same TableId that the table reports as its TableType.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
  /// <summary>
  /// Creates a report table that displays the general properties of the instrument method.
  /// </summary>
  internal class OverviewReportTableCreator : IReportTableCreator, IObjectWithTypeId
  {
    public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
    {
      // There is no separate non-default variant, so a requested table is always the default one.
      return CreateDefaultTable(environment, guid);
    }

    public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
    {
      return new OverviewReportTable()
      {
        Environment = environment,
        TableGuid = guid
      };
    }

    #region IObjectWithTypeId Members

    public string ObjectTypeID
    {
      get
      {
        return OverviewReportTable.TableId;
      }
    }

    #endregion
  }
}
