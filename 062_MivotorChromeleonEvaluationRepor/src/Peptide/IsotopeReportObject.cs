/*
 * Resolves the report variables of the isotope category into report values, using a component, its
 * mass trace settings and a chromatogram, all fixed at construction. GetValue switches on the
 * identifier string. A null component turns every request into an error, while missing mass trace
 * settings or sub-settings give an error specific to the identifier. Collision energy is parsed
 * from the auto filter text. Precursor and product mass ranges both go through GetMassRanges,
 * which formats several ranges with a mass precision looked up from the chromatogram's injection.
 * Identifiers not handled here are passed to the global functions.
 */
using System.Text;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ExtractionParameters;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide
{
  public class IsotopeReportObject : ReportObjectBase
  {
    /// <summary>
    /// Any argument may be null. A null component makes GetValue fail for every identifier, null
    /// settings are checked per identifier, and a null chromatogram only leaves the mass precision
    /// at its default.
    /// </summary>
    public IsotopeReportObject( IChromatogram chromatogram, IComponent component, IMassTraceSettings massTraceSettings )
    {
      m_Chromatogram = chromatogram;
      m_Component = component;
      m_MassTraceSettings = massTraceSettings;
    }

    /// <summary>
    /// <see cref="ReportObjectBase.Description"/>
    /// </summary>
    public override IReportObjectDescription Description
    {
      get
      {
        // Every instance returns the same shared category description, so this object exposes the
        // variables registered on IsotopeReportCategory.
        return IsotopeReportCategory.NeutralInstance;
      }
    }

    /// <summary>
    /// <see cref="ReportObjectBase.GetValue"/>
    /// </summary>
    public override ReportValue GetValue( string identifier, IReportVariableArguments arguments )
    {
      // This check runs before the switch, so even global functions and unknown identifiers report
      // the missing component rather than their own result.
      if( m_Component == null )
        return ReportUtilities.Error( ComponentVariableResources.ERR_NO_COMPONENT );

      ReportValue ret;
      switch( identifier )
      {
        // The auto filter text is returned as is, without the empty check that
        // ComputeCollisionEnergy applies to the same string.
        case "filter":
          if( m_MassTraceSettings == null )
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoMassTraceSetting );
          else if( m_MassTraceSettings.SignalExtraction != null )
            ret = new ReportValue( m_MassTraceSettings.SignalExtraction.AutoFilter );
          else
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoSignalExtractionParameters );
          break;
        case "collisionEnergy":
          ret = ComputeCollisionEnergy();
          break;
        case "startTime":
          {
            // startTime and endTime each evaluate the extraction window for the component on their
            // own and keep only the Minimum or the Maximum of the resulting range.
            var extractionRange = m_Component.MassTraceExtractionSettings.ExtractionWindow.EvaluateRange( m_Component );
            ret = new ReportValue( extractionRange.Minimum );
          }
          break;
        case "endTime":
          {
            var extractionRange = m_Component.MassTraceExtractionSettings.ExtractionWindow.EvaluateRange( m_Component );
            ret = new ReportValue( extractionRange.Maximum );
          }
          break;
        case "extractionTime":
          // Both extractionTime and extractionWindow report the effective values that the
          // extraction window computes for this component.
          ret = new ReportValue( m_Component.MassTraceExtractionSettings.ExtractionWindow.EffectiveExtractionTime( m_Component ) );
          break;
        case "extractionWindow":
          ret = new ReportValue( m_Component.MassTraceExtractionSettings.ExtractionWindow.EffectiveExtractionWindow( m_Component ) );
          break;
        case "ionCoelution":
          if( m_MassTraceSettings == null )
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoMassTraceSetting );
          else if( m_MassTraceSettings.PeakRatio != null )
            ret = ReportUtilities.ToReportValue( m_MassTraceSettings.PeakRatio.IonCoelution );
          else
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoPeakRatio );
          break;
        case "massRanges":
          ret = ComputeMassRanges();
          break;
        case "nSmoothingPoints":
          if( m_MassTraceSettings == null )
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoMassTraceSetting );
          else if( m_MassTraceSettings.Smoothing != null )
            ret = ReportUtilities.ToReportValue( m_MassTraceSettings.Smoothing.NumberOfPoints );
          else
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoSmoothing );
          break;
        case "precursorMass":
          ret = ComputePrecursorMass();
          break;
        case "ratioWindow":
          if( m_MassTraceSettings == null )
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoMassTraceSetting );
          else if( m_MassTraceSettings.PeakRatio != null )
            ret = ReportUtilities.ToReportValue( m_MassTraceSettings.PeakRatio.WindowWidth );
          else
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoPeakRatio );
          break;
        // The window type is returned as its plain enum name. smoothingAlgorithm, by contrast,
        // uses the localized text of its value.
        case "ratioWindowType":
          if( m_MassTraceSettings == null )
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoMassTraceSetting );
          else if( m_MassTraceSettings.PeakRatio != null )
            ret = new ReportValue( m_MassTraceSettings.PeakRatio.WindowType.ToString() );
          else
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoPeakRatio );
          break;
        case "smoothingAlgorithm":
          if( m_MassTraceSettings == null )
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoMassTraceSetting );
          else if( m_MassTraceSettings.Smoothing != null )
            ret = new ReportValue( m_MassTraceSettings.Smoothing.UsedAlgorithm.ToLocalizedString() );
          else
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoSmoothing );
          break;
        case "targetRatio":
          if( m_MassTraceSettings == null )
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoMassTraceSetting );
          else if( m_MassTraceSettings.PeakRatio != null )
            ret = ReportUtilities.ToReportValue( m_MassTraceSettings.PeakRatio.Target );
          else
            ret = ReportUtilities.Error( ExtractionParametersResources.ERR_NoPeakRatio );
          break;
        default:
          // A null result means the global functions do not know the identifier. The exception is
          // then wrapped in a ReportValue rather than thrown.
          ret = GlobalFunctionsReportObject.TryGetValue( identifier, arguments );
          if( ret == null )
            ret = new ReportValue( new UnknownReportVariableException( identifier ) );
          break;
      }
      return ret;
    }

    /// <summary>
    /// Compute the collision energy.
    /// </summary>
    private ReportValue ComputeCollisionEnergy()
    {
      // Each missing link in the chain (settings, signal extraction, auto filter, precursors)
      // returns its own error, so the report shows which piece is absent.
      if( m_MassTraceSettings == null )
        return ReportUtilities.Error( ExtractionParametersResources.ERR_NoMassTraceSetting );

      if( m_MassTraceSettings.SignalExtraction == null )
        return ReportUtilities.Error( ExtractionParametersResources.ERR_NoSignalExtractionParameters );

      var autoFilter = m_MassTraceSettings.SignalExtraction.AutoFilter;
      if( string.IsNullOrEmpty( autoFilter ) )
        return ReportUtilities.Error( ExtractionParametersResources.ERR_NoAutoFilter );

      // The auto filter text is parsed into a scan definition so that its precursor list can be
      // read.
      var filter = ScanDefinition.FromString( autoFilter );
      if( !filter.Precursors.Any() )
        return ReportUtilities.Error( ExtractionParametersResources.ERR_NoPrecursors );

      // Only the first precursor counts. For a filter with two precursors, the activation energy
      // of the first one is reported.
      return new ReportValue( filter.Precursors[0].ActivationEnergy );
    }

    /// <summary>
    /// Compute the Precursor Mass.
    /// </summary>
    private ReportValue ComputePrecursorMass()
    {
      // Unlike ComputeMassRanges, missing mass trace settings here are an error.
      if( m_MassTraceSettings == null )
        return ReportUtilities.Error( ExtractionParametersResources.ERR_NoMassTraceSetting );

      var signalExtraction = m_MassTraceSettings.SignalExtraction;
      if( signalExtraction == null )
        return ReportUtilities.Error( ExtractionParametersResources.ERR_NoSignalExtractionParameters );

      // The precursor path reads MassRanges, whereas ComputeMassRanges reads ProductMassRanges.
      // Both share the formatting in GetMassRanges.
      var massRanges = signalExtraction.MassRanges;
      return GetMassRanges( massRanges );
    }

    /// <summary>
    /// Compute Mass Ranges.
    /// </summary>
    private ReportValue ComputeMassRanges()
    {
      if( m_MassTraceSettings == null )
        //gracefully handle no mass trace settings by returning empty string
        return s_EmptyReportValue;

      var signalExtraction = m_MassTraceSettings.SignalExtraction;
      if( signalExtraction == null )
        return ReportUtilities.Error( ExtractionParametersResources.ERR_NoSignalExtractionParameters );

      // Product mass ranges feed the massRanges variable.
      var massRanges = signalExtraction.ProductMassRanges;
      return GetMassRanges( massRanges );
    }

    /// <summary>
    /// GetMassRange
    /// </summary>
    private ReportValue GetMassRanges( IEnumerable<IMsMassRange> massRanges )
    {
      // A null sequence and an empty sequence both lead to the no-mass-ranges error.
      var firstRange = massRanges != null ? massRanges.FirstOrDefault() : null;
      if( firstRange == null )
        return ReportUtilities.Error( ExtractionParametersResources.Err_NoMassRanges );

      // A single range returns its Low as a number, unformatted. Two or more ranges return a
      // formatted string, so the value type depends on the count.
      if( massRanges.Count() == 1 )
        return new ReportValue( firstRange.Low );

      // The default of 3 decimals is used when there is no chromatogram or injection, or when
      // neither a processing method nor a first auto filter in the first raw item is available.
      // The processing method takes priority over the raw file.
      int precision = 3;
      if( m_Chromatogram != null )
      {
        var injection = m_Chromatogram.Injection;
        if( injection != null )
        {
          var processingMethod = injection.TryGetProcessingMethod();
          if( processingMethod != null )
            precision = processingMethod.GetMassPrecision();
          else if( injection.MSRawItems != null &&
            injection.MSRawItems.Count > 0 &&
            injection.MSRawItems[0].FileHeader != null &&
            injection.MSRawItems[0].FileHeader.AutoFilters != null &&
            injection.MSRawItems[0].FileHeader.AutoFilters.Count > 0 )
          {
            precision = injection.MSRawItems[0].FileHeader.AutoFilters[0].GetMassPrecision();
          }
        }
      }
      // The format string is built with invariant digits. For example, a precision of 4 gives
      // "F4".
      string format = "F" + precision.ToString( CultureInfo.InvariantCulture );
      // The separator follows the current culture. With a list separator of "," two ranges print
      // as "500.123, 600.456".
      string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ";

      var sb = new StringBuilder();
      foreach( IMsMassRange v in massRanges )
      {
        // The separator goes before every range except the first, so the text has no leading or
        // trailing separator.
        if( sb.Length > 0 )
          sb.Append( separator );

        // Only each range's Low bound is written; High is not used.
        sb.Append( v.Low.ToString( format, CultureInfo.CurrentCulture ) );
      }
      string s = sb.ToString();
      return new ReportValue( s );
    }


    // empty string singleton
    private static readonly ReportValue s_EmptyReportValue = new ReportValue( string.Empty );

    /// <summary>
    /// The chromatogram is used only to look up the mass precision in GetMassRanges.
    /// </summary>
    private readonly IChromatogram m_Chromatogram;
    private readonly IComponent m_Component;
    private readonly IMassTraceSettings m_MassTraceSettings;
  }
}
