/*
 * Concrete column header that adds one custom formula source to the shared state of
 * ReportTableColumnHeader. Clone and the copy constructor give the copy the same source object,
 * while the base constructor copies the formulas and cached spreadsheet data.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    internal class FrameTableColumn : ReportTableColumnHeader
  {
    private ICustomFormulaSource m_CustomFormulaSource;

    public FrameTableColumn()
    {

    }

    public FrameTableColumn(FrameTableColumn source) : base(source)
    {
      SetCustomFormulaSource(source.GetCustomFormulaSource());     
    }

    /// <summary>
    /// Uses the parameterless base constructor, so all formulas start null and only the source is
    /// set.
    /// </summary>
    public FrameTableColumn(ICustomFormulaSource customFormulaSource)
    {
      SetCustomFormulaSource(customFormulaSource);
    }

    public override ReportTableColumnHeader Clone()
    {
      return new FrameTableColumn(this);
    }

    public override ICustomFormulaSource GetCustomFormulaSource()
    {
      return m_CustomFormulaSource;
    }

    public override void SetCustomFormulaSource(ICustomFormulaSource source)
    {
      m_CustomFormulaSource = source;
    }
  }
}
