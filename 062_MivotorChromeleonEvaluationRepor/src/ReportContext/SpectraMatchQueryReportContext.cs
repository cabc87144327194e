/*
 * Supplies the report context for a spectra match query. Its description offers general, peak,
 * library spectrum and UV spectrum variables. GetValue wraps the peak, library spectrum and
 * spectrum set on the instance into report objects. The query and custom formula source are fixed
 * at construction and passed to the peak and library spectrum objects.
 */
using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
  public class SpectraMatchQueryReportContext : ReportObjectBase
  {
    private IReportObjectDescription m_Description;
    private readonly ICustomFormulaSource m_CustomFormulaSource;
    private readonly IInjectionQueryDataItem m_Query;

    public SpectraMatchQueryReportContext(IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
    {
      this.m_CustomFormulaSource = customFormulaSource;
      this.m_Query = query;
    }

    /// <summary>
    /// The caller sets these three properties before evaluating. GetValue reads them at call time,
    /// so changing one between calls changes the objects returned after that.
    /// </summary>
    public IPeak Peak { get; set; }

    public ILibrarySpectrum LibrarySpectrum { get; set; }

    public ISpectrum Spectrum { get; set; }

    /// <summary>
    /// The description depends on no instance data and always holds the same four categories, but
    /// it is still cached separately in each instance.
    /// </summary>
    private static IReportObjectDescription CreateReportDescription()
    {
      ReportObjectDescription objectDescription = new ReportObjectDescription();
      ReportObjectDescriptionExtensions.AddGeneralCategory(objectDescription);
      ReportObjectDescriptionExtensions.AddPeakCategories(objectDescription);
      ReportObjectDescriptionExtensions.AddLibrarySpectrumCategories(objectDescription);
      ReportObjectDescriptionExtensions.AddSpectrumCategory(objectDescription);
      return objectDescription;
    }

    public override IReportObjectDescription Description
    {
      get
      {
        if (this.m_Description == null)
          this.m_Description = SpectraMatchQueryReportContext.CreateReportDescription();
        return this.m_Description;
      }
    }

    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      // The identifier is lowercased before matching. Unmatched identifiers fall back to global
      // functions with their original spelling, and a miss there yields
      // UnknownReportVariableException inside the ReportValue.
      string str1 = identifier.ToLower();
      ReportValue reportValue;
      switch (str1)
      {
        case "gen":
          return new ReportValue(new GeneralReportObject());
        case "peak":
          // Each call builds a new PeakReportObject, even when Peak is null.
          return new ReportValue(new PeakReportObject(this.Peak, this.m_Query, this.m_CustomFormulaSource));
        case "libSpec":
case "libspec":
          return new ReportValue(new LibrarySpectrumReportObject(this.LibrarySpectrum, this.m_Query, this.m_CustomFormulaSource));
        case "uvSpectrum":
case "uvspectrum":
          // The spectrum object gets only the spectrum, not the query or the custom formula
          // source.
          return new ReportValue(new SpectrumReportObject(this.Spectrum));
        default:
          reportValue = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
          break;
      }
      return reportValue ?? new ReportValue(new UnknownReportVariableException(identifier));
    }
  }
}
