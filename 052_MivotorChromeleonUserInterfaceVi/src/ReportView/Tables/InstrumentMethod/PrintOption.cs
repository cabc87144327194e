/*
 * Carries one print selection whose properties are set only by the constructor;
 * ExtendedReportTable keeps it when PrepareForPrinting is called.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
  public class PrintOption
  {
    public PrintOption(string displayName, bool isInitiallySelected, String reportTableId, Object subObject)
    {
      DisplayName = displayName;
      IsInitiallySelected = isInitiallySelected;
      ReportTableId = reportTableId;
      SubObject = subObject;
    }

    public string DisplayName { get; private set; }
    public bool IsInitiallySelected { get; private set; }
    public string ReportTableId { get; private set; }
    /// <summary>
    /// ExtendedReportTable reads this as a formattable method data block and prints only the block
    /// with the same ID and Instance.
    /// </summary>
    public Object SubObject { get; private set; }
  }
}
