using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra
{
  /// <summary>Creator for MS raw spectrum report table</summary>
  class MsRawSpectraReportTableCreator : IReportTableCreator, IObjectWithTypeId
  {
    #region IReportTableCreator interface
    /// <summary>Creates a table with the given environment</summary>
    /// <param name="environment">Environment which is used by the table</param>
    /// <param name="guid">Unique id of the report table</param>
    /// <returns>Report table</returns>
    public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
    {
      // New tables and default tables are identical for this report type, so both paths share one
      // factory.
      return CreateDefaultTable(environment, guid);
    }
    /// <summary>Creates a table with the given environment</summary> 
    /// <param name="environment">Environment which is used by the table</param>
    /// <param name="guid">Unique id of the report table</param>
    /// <returns>Report table</returns>
    public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
    {
      // The table gets its environment and id through initializers, so nothing in its constructor
      // can rely on them yet.
      return new MsRawSpectraReportTable() { Environment = environment, TableGuid = guid };
    }
    #endregion

    #region IObjectWithTypeId interface
    /// <summary>Gets the type id</summary>
    public string ObjectTypeID { get { return "MsRawSpectra"; } }
    #endregion
  }
}
