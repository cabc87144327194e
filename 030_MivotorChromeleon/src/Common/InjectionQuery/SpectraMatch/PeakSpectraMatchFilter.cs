/*
 * Decides for each library spectrum whether it passes a processing method's custom spectra filter
 * for a given peak. The constructor subscribes to the filter's PropertyChanged, which only marks
 * the query model stale; the next CheckLibrarySpectrum call reloads it from the filter's stored
 * XML. The check puts the peak and library spectrum into one shared report context, turns the
 * model into a formula and evaluates it.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Spectrum;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
  public class PeakSpectraMatchFilter : ISpectraMatchPeakFilter
  {
    private readonly SpectraMatchQueryReportContext m_ReportContext = new SpectraMatchQueryReportContext( null, null );
    private bool m_NeedsModelUpdate;

    private IProcessingMethod Method { get; set; }
    private ICustomSpectraFilter CustomFilter { get { return Method == null || Method.SpectraLibraryScreening == null ? null : Method.SpectraLibraryScreening.CustomFilter; } }

    private SpectraMatchQueryDataModel QueryModel { get; set; }

    public PeakSpectraMatchFilter( IProcessingMethod method )
    {
      Method = method;
      if( CustomFilter != null )
      {
        CustomFilter.PropertyChanged += OnCustomFilterPropertyChanged;
      }
      UpdateModel();
    }

    private void UpdateModel()
    {
      m_NeedsModelUpdate = false;
      QueryModel = null;
      if( CustomFilter != null && CustomFilter.IsActive )
      {
        // Deserialize returns null for an empty or unreadable blob, leaving no model, so every
        // spectrum then passes.
        QueryModel = SpectraMatchHelper.Deserialize( Method.SpectraLibraryScreening.CustomFilter.QueryModel );
      }
    }


    #region ISpectraMatchPeakFilter implementation

    public bool CheckLibrarySpectrum( IPeak peak, ILibrarySpectrum libSpectrum )
    {
      if( m_NeedsModelUpdate )
      {
        UpdateModel();
      }
      if( QueryModel == null )
      {
        return true;
      }
      // The one context object is reused, so each call overwrites the previous peak and spectrum.
      m_ReportContext.Peak = peak;
      m_ReportContext.LibrarySpectrum = libSpectrum;
      string formula = QueryModel.ToFormula( true, m_ReportContext );
      if( string.IsNullOrEmpty( formula ) )
      {
        // An empty formula rejects the spectrum rather than accepting it.
        return false;
      }
      var reportFormula = new ReportFormula { ParserLocalization = ReportFormula.InvariantParserLocalization, Formula = formula};
      ReportValue result = reportFormula.ComputeResult( m_ReportContext );
      // Only a non-error boolean true passes; errors and non-boolean results reject.
      return !result.IsError && result.IsBoolean && result.BooleanValue;
    }

    #endregion

    private void OnCustomFilterPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      m_NeedsModelUpdate = true;
    }
  }
}
