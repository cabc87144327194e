/*
 * Builds the report context for a single peak, or for a peak identification when no peak can be
 * found, on top of the chromatogram context. The constructors choose which chromatogram goes to
 * the base class and store either the peak or the identification. PeakIdentification then falls
 * back to the peak's assigned identification. GetValue maps the peak-level variable names to
 * report objects built from this state and passes every other name to the base context.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
  public class PeakReportContext : ChromatogramReportContext
  {
    private IPeak m_Peak;
    private IPeakIdentification m_PeakIdentification;

    public IPeak Peak
    {
      get { return m_Peak; }
    }

    /// <summary>
    /// Returns the identification stored by the third constructor if there is one, otherwise the
    /// peak's assigned identification, or null when there is neither.
    /// </summary>
    public IPeakIdentification PeakIdentification
    {
      get
      {
        if (m_PeakIdentification != null)
          return m_PeakIdentification;

        if (Peak == null)
          return null;

        return Peak.AssignedPeakIdentification;
      }
    }

    /// <summary>
    /// The chromatogram is taken from the peak, so a null peak hands the base class a null
    /// chromatogram.
    /// </summary>
    public PeakReportContext(IPeak peak, IInjectionQueryDataItem query, ICustomFormulaSource source)
      : base(peak != null ? peak.Chromatogram : null, query, source)
    {
      m_Peak = peak;
    }

    /// <summary>
    /// The chromatogram argument is used only when peak is null; a peak's own chromatogram always
    /// takes precedence.
    /// </summary>
    public PeakReportContext(IPeak peak, IChromatogram chromatogram, IInjectionQueryDataItem query, ICustomFormulaSource source)
      : base(peak != null ? peak.Chromatogram : chromatogram, query, source)
    {
      m_Peak = peak;
    }

    public PeakReportContext(IPeakIdentification peakIdentification, IChromatogram chromatogram, IInjectionQueryDataItem query, ICustomFormulaSource source)
      : base(chromatogram, query, source)
    {
      // Only a component can be looked up as a peak in the chromatogram; any other identification,
      // or a null chromatogram, leaves m_Peak null.
      var component = peakIdentification as IComponent;
      if (component != null && chromatogram != null)
      {
        m_Peak = chromatogram.Peaks.GetPeakOfComponent(component);
      }
      // The identification is stored only when no peak was found, so in every other case the
      // getter reads the found peak's assigned identification.
      if (m_Peak == null)
        m_PeakIdentification = peakIdentification;
    }

    protected override void CreateVariableDescriptions()
    {
      // The base call runs first, so these categories come after the chromatogram context's own.
      base.CreateVariableDescriptions();

      m_Description.AddPeakCategories();
      m_Description.AddComponentCategory();
      m_Description.AddUnidentifiedPeakGroupCategory();
    }

    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      // Lower-casing makes the lookup case-insensitive: "Peak" and "PEAK" both reach the "peak"
      // case.
      string variableId = identifier.ToLower();

      switch (variableId)
      {
        case "audit":
          return new ReportValue(new AuditTrailReportObject(Peak));
        case "peaktab":
        case "component":
          // "peaktab" and "component" give the same object.
          return new ReportValue(new ComponentReportObject(PeakIdentification, Injection));
        case "uipeakgroup":
          // The as-cast yields null when the identification is not an unidentified peak group.
          return new ReportValue(new UnidentifiedPeakGroupReportObject(PeakIdentification as IUnidentifiedPeakGroup));
        case "peak":
          if (Peak != null)
            return new ReportValue(new PeakReportObject(Peak, Query, CustomFormulaSource));
          // Without a peak, the peak object is built from the chromatogram and identification
          // instead.
          return new ReportValue(new PeakReportObject(Chromatogram, PeakIdentification, Query, CustomFormulaSource));
      }

      // Names not handled here go to the chromatogram context.
      return base.GetValue(identifier, arguments);
    }
   
  }
}
