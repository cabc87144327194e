using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
  /// <summary>
  /// Helper methods for the instrument method report table
  /// </summary>
  public static class InstrumentMethodHelper
  {
    /// <summary>
    /// Provides the section name of a table based on a smartx type
    /// </summary>
    /// <param name="type">The smartx type for what the section name is returned</param>
    /// <returns>the section name</returns>
    public static string SectionNameFromSmartXType(SmartXType type)
    {
      // Delegates to SmartXReportTable so that other callers of this public helper use the same
      // mapping from type to section name.
      return SmartXReportTable.SectionNameFromSmartXType(type);
    }
  }
}
