/*
 * Distinguishes signature formulas from other report formulas by type alone, adding no members to
 * ReportFormulaInfo.
 */
using Mivotor.Common.Serialization;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
  [CmDataContract(SerializeDataMember = false, SerializeInherit = false)]
  public class SignatureReportFormulaInfo : ReportFormulaInfo
  {
    //ctor for serialisation
    private SignatureReportFormulaInfo() { }
    /// <summary>
    /// Passes sheet name, cell range and formula unchanged to the base constructor.
    /// </summary>
    public SignatureReportFormulaInfo(string sheetName, CellRange cellRange, string formula)
      : base(sheetName, cellRange, formula) { }
  }
}
