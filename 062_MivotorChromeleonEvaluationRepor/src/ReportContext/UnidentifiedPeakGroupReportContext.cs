/*
 * Report context for one unidentified peak group in a chromatogram. It adds the component and
 * group categories to the chromatogram context's description. It answers "component", "peaktab"
 * and "uipeakgroup" from the group and hands every other name to the base context.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
  public class UnidentifiedPeakGroupReportContext : ChromatogramReportContext
  {
    private IUnidentifiedPeakGroup m_UnidentifiedPeakGroup;

    public IUnidentifiedPeakGroup UnidentifiedPeakGroup
    {
      get { return m_UnidentifiedPeakGroup; }
    }

    public UnidentifiedPeakGroupReportContext(IChromatogram chromatogram, IUnidentifiedPeakGroup unidentifiedPeakGroup, IInjectionQueryDataItem query, ICustomFormulaSource source)
      : base(chromatogram, query, source)
    {
      m_UnidentifiedPeakGroup = unidentifiedPeakGroup;
    }

    protected override void CreateVariableDescriptions()
    {
      // The base categories come first; no peak categories are added, unlike the peak context.
      base.CreateVariableDescriptions();

      m_Description.AddComponentCategory();
      m_Description.AddUnidentifiedPeakGroupCategory();
    }

    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      // Lower-casing makes the name lookup case-insensitive.
      string variableId = identifier.ToLower();

      switch (variableId)
      {
        case "component":
        case "peaktab":
          // The group itself serves as the identification for the component object, as
          // PeakReportContext does with its PeakIdentification.
          return new ReportValue(new ComponentReportObject(UnidentifiedPeakGroup, Injection));
        case "uipeakgroup":
          return new ReportValue(new UnidentifiedPeakGroupReportObject(UnidentifiedPeakGroup));
      }

      // Any other name falls through to the chromatogram context.
      return base.GetValue(identifier, arguments);
    }
  }
}
