/*
 * Holds a body row count together with a spreadsheet cell range content. Both are set once by the
 * internal constructor and can be read only inside the assembly.
 */
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
  public class TableFormatInfo
  {
    internal int NumberOfBodyRows { get; private set; }
    internal CellRangeContent CellRangeContent { get; private set; }

    internal TableFormatInfo (int numberOfBodyRows, CellRangeContent cellRangeContent)
    {
      NumberOfBodyRows = numberOfBodyRows;
      CellRangeContent = cellRangeContent;
    }
  }
}
