/*
 * Creates tentative-ID report tables and identifies itself by the table's TableId. Every creation
 * path builds a default table: the environment and guid are assigned first, then the
 * tentative-peak default, then the columns loaded from the "TentativeId/DefaultTableColumns"
 * initialization data.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.TentativeId
{
  public class TentativeIdReportTableCreator : IReportTableCreator, IObjectWithTypeId
  {
    public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
    {
      // No separate path exists for creating a non-default table; this delegates straight to
      // CreateDefaultTable.
      return CreateDefaultTable(environment, guid);
    }

    public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
    {
      TentativeIdReportTable result = new TentativeIdReportTable();
      result.Environment = environment;
      result.TableGuid = guid;
      // Has an effect only if the new table already has Properties, since the setter skips a null
      // Properties.
      result.SetDefaultTentativeIdTableProperties();
      ReportTableInitializationData.SetColumnsFromInitializationData(result, "TentativeId/DefaultTableColumns", new IntegrationReportTableContext(result), "peak.number");
      return result;
    }

    #region IObjectWithTypeId

    string IObjectWithTypeId.ObjectTypeID
    {
      get
      {
        return TentativeIdReportTable.TableId;
      }
    }
    #endregion
  }
}
