/*
 * Resolves report variables for one peptide component of a chromatogram, returning a ReportValue
 * for each supported identifier. GetValue dispatches on the identifier. For a component without a
 * charge, most scoring and isotope-distribution variables return an empty value. Simulated and
 * measured isotope distributions are stored in EvaluationCache under a key built from the
 * variable, the group formula and the charge, so the list and count variables share one entry per
 * distribution. Identifiers not handled here are passed to the global functions, and if those
 * don't know them either, an unknown-variable error results. The isotope variable returns a nested
 * IsotopeReportObject for one selected mass trace.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Common.Utilities.Memoization;
using Mivotor.Common.ReportFormula;
using Brimerel.Chromeleon.Peptide;
using BrimerelFisher.CommonCore.Data.Business;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide
{
    /// <summary>
    /// Class that represents a report object for <see cref="PeptideReportCategory" />.
    /// </summary>
    public class PeptideReportObject : ReportObjectBase
    {
        /// <summary>
        /// Holds either an error or a list of peak ratio targets, so a failed measured distribution
        /// can be cached and returned in the same way as a successful one; each constructor sets
        /// only one of the two.
        /// </summary>
        private class IsoDistrib
        {
            public ReportValue Error { get; private set; }

            public IList<double> PeakRatioTargets { get; private set; }

            public IsoDistrib(string errorText)
            {
                this.Error = ReportUtilities.Error(errorText);
            }

            public IsoDistrib(IList<double> peakRatioTargets)
            {
                this.PeakRatioTargets = peakRatioTargets;
            }
        }

        #region Fields

        private readonly IChromatogram          m_Chromatogram;
        private readonly IComponent             m_Component;

        /// <summary>
        /// Shared empty-string value returned for variables that have no meaning on a peak without
        /// a charge.
        /// </summary>
        private static readonly ReportValue s_EmptyReportValue = new ReportValue(String.Empty);

        #endregion

        #region Construction, Initialization

        /// <summary>
        /// Constructor of this object.
        /// </summary>
        /// <param name="chromatogram">Chromatogram for which values are computed.</param>
        /// <param name="component">Component for which values are computed.</param>
        public PeptideReportObject( IChromatogram chromatogram, IComponent component )
        {
            this.m_Chromatogram    = chromatogram;
            this.m_Component    = component;
        }

        #endregion

        #region base overrides.

        /// <summary>
        /// Gets a description that holds information on the possible variables and
        /// <see cref="IReportVariableCategory" />s that are supported by this report object.
        /// </summary>
        public override Mivotor.Common.ReportFormula.Categories.IReportObjectDescription Description
        {
            get { return PeptideReportCategory.NeutralInstance; }
        }


        /// <summary>
        /// Gets the value for a given variable and associated arguments.
        /// </summary>
        /// <param name="identifier">Variable identifier without any arguments (e.g. 'name').</param>
        /// <param name="arguments">Optional <see cref="IReportVariableArguments" />.</param>
        /// <returns><see cref="ReportValue" /> for this variable object.</returns>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            if ( m_Component == null )
                return ReportUtilities.Error( ComponentVariableResources.ERR_NO_COMPONENT );

            // A component with no charge counts as unidentified. GetEvaluationCacheKey and
            // GetSimIsoDistrib read the charge through Value.Value, so the branches that reach
            // them are guarded by this flag.
            bool isUnidentifiedPeak = !m_Component.Charge.Value.HasValue;

            switch ( identifier )
            {
                case PeptideReportCategory.NameId:
                    return new ReportValue( m_Component.Group.Value );
                case PeptideReportCategory.RetentionTimeId:
                    return ReportUtilities.ToReportValue( m_Component.Retention.Time );
                case PeptideReportCategory.WindowId:
                    return new ReportValue( m_Component.Window.ToString() );
                case PeptideReportCategory.ChemFormulaId:
                    return new ReportValue( m_Component.ChemicalFormula.Value);
                case PeptideReportCategory.MolecularMassId:
                    return ReportUtilities.ToReportValue( m_Component.MolecularWeight );
                case PeptideReportCategory.NumChargeStatesId:
                    return ComputeNumChargeStates();
                case PeptideReportCategory.ChargeId:
                    return isUnidentifiedPeak ? s_EmptyReportValue
                      : ReportUtilities.ToReportValue( m_Component.Charge );
                case IsoDotProductScoring.IsoDotProductId:
                    return isUnidentifiedPeak ? s_EmptyReportValue
                        : IsoDotProductScoring.Compute( m_Chromatogram, m_Component );
                case MassAccuracyScoring.MassAccuracyId:
                    return isUnidentifiedPeak ? s_EmptyReportValue
                        : MassAccuracyScoring.Compute( arguments, m_Chromatogram, m_Component );
                case ApexAlignmentScoring.PeakApexStdDevId:
                    return isUnidentifiedPeak ? s_EmptyReportValue
                        : ApexAlignmentScoring.Compute( arguments, m_Chromatogram, m_Component );
                case CompScoreReportVariable.CompScoreId:
                    return isUnidentifiedPeak ? s_EmptyReportValue
                        : CompScoreReportVariable.Compute( arguments, m_Chromatogram, m_Component );
                case PeptideReportCategory.SimIsoDistribId:
                    return isUnidentifiedPeak ? s_EmptyReportValue
                        : ComputeSimIsoDistrib( arguments );
                case PeptideReportCategory.NumberSimIsoDistribId:
                    return isUnidentifiedPeak ? s_EmptyReportValue
                        : ComputeNumberSimIsoDistrib();
                case PeptideReportCategory.RealIsoDistribId:
                    return isUnidentifiedPeak ? s_EmptyReportValue
                        : ComputeRealIsoDistrib( arguments );
                case PeptideReportCategory.NumberRealIsoDistribId:
                    return isUnidentifiedPeak ? s_EmptyReportValue
                        : ComputeNumberRealIsoDistrib();
                // This branch is not guarded by the charge check, because ComputeIsotope never
                // reads the charge.
                case PeptideReportCategory.IsotopeId:
                    return ComputeIsotope(arguments);
                default:
                    // A null result means the global functions do not know the identifier either,
                    // and it is then reported as an unknown variable.
                    var result = GlobalFunctionsReportObject.TryGetValue( identifier, arguments );
                    if ( result == null )
                        result = new ReportValue( new UnknownReportVariableException( identifier ) );
                    return result;
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Counts the components in the parent list that share this component's group and have a
        /// charge; this component is included if it is charged. For example, a group with charges 2
        /// and 3 plus one uncharged entry gives 2. If the parent is not an IComponentList, an error
        /// is returned.
        /// </summary>
        private ReportValue ComputeNumChargeStates()
        {
            var componentList = m_Component.Parent as IComponentList;
            if ( componentList == null )
                return ReportUtilities.Error( PeptideVariableResources.ErrorNoComponentList );

            var groupName = m_Component.Group.Value;
            int chargeStates = componentList.Count( component =>
                component.Group.Value == groupName && component.Charge.Value.HasValue );

            return new ReportValue( chargeStates );
        }

        /// <summary>
        /// Without arguments, returns all measured ratios as one text; with an argument, it is read
        /// as a 1-based confirming peak index and returns one ratio, so index 1 gives element 0.
        /// The argument is parsed before the cache lookup, so a bad argument returns its error
        /// without computing the distribution.
        /// </summary>
        private ReportValue ComputeRealIsoDistrib( IReportVariableArguments arguments )
        {
            int idxValue = -1;
            bool parameterPresent = arguments.Count > 0;
            if ( parameterPresent )
            {
                ReportValue error;
                idxValue = ConfirmingPeakIndexParameter.GetValue( arguments, out error );
                if ( error != null )
                    return error;
            }

            var realIsoDistrib = GetCachedRealIsoDistrib();
            if ( realIsoDistrib.Error != null )
                return realIsoDistrib.Error;

            if ( parameterPresent )
            {
                int listIndex = idxValue - 1;
                // An index past the end of the list yields the text "n.a." rather than an error.
                if ( listIndex >= realIsoDistrib.PeakRatioTargets.Count )
                    return new ReportValue( "n.a." );
                return new ReportValue( realIsoDistrib.PeakRatioTargets[listIndex] );
            }

            string text = GetIsoDistribText( realIsoDistrib.PeakRatioTargets );
            return new ReportValue( text );
        }

        private ReportValue ComputeNumberRealIsoDistrib()
        {
            var realIsoDistrib = GetCachedRealIsoDistrib();
            if ( realIsoDistrib.Error != null )
                return realIsoDistrib.Error;
            return new ReportValue( realIsoDistrib.PeakRatioTargets.Count );
        }

        /// <summary>
        /// ComputeRealIsoDistrib and ComputeNumberRealIsoDistrib both read the entry under this
        /// key, so they see the same list or the same cached error for a given formula and charge.
        /// </summary>
        private IsoDistrib GetCachedRealIsoDistrib()
        {
            string evaluationCacheKey = GetEvaluationCacheKey("nRealIsoDistrib");
            var isoDistrib = EvaluationCache.Get(evaluationCacheKey, () =>
            {
                return GetRealIsoDistrib();
            });
            return isoDistrib;
        }

        /// <summary>
        /// Gets the observed isotopes from IsoDotProductScoring. A non-empty error text becomes an
        /// error IsoDistrib; otherwise the observed isotopes are turned into a distribution and
        /// copied into a list.
        /// </summary>
        private IsoDistrib GetRealIsoDistrib()
        {
            IMassTraceSettings monoisotopicMass;
            string errorText;
            var observedIsotopes = IsoDotProductScoring.GetObservedIsotopes(false, m_Chromatogram, m_Component, out monoisotopicMass, out errorText);
            if (!String.IsNullOrEmpty(errorText))
                return new IsoDistrib(errorText);
            var monoisotopicMassDistribution = IsotopicSimulator.CalculateDistribution(observedIsotopes);
            var result = new IsoDistrib(monoisotopicMassDistribution.ToList());
            return result;
        }

        /// <summary>
        /// Uses the same argument handling and 1-based indexing as ComputeRealIsoDistrib, but has
        /// no error branch, since the simulation path returns only a list.
        /// </summary>
        private ReportValue ComputeSimIsoDistrib(IReportVariableArguments arguments)
        {
            int idxValue = -1;
            bool parameterPresent = arguments.Count > 0;
            if ( parameterPresent )
            {
                ReportValue error;
                idxValue = ConfirmingPeakIndexParameter.GetValue( arguments, out error );
                if ( error != null )
                    return error;
            }

            var simIsoDistrib = GetCachedSimIsoDistrib();

            if ( parameterPresent )
            {
                int listIndex = idxValue - 1;
                if ( listIndex >= simIsoDistrib.Count )
                    return new ReportValue( "n.a." );
                return new ReportValue( simIsoDistrib[listIndex] );
            }

            string text = GetIsoDistribText( simIsoDistrib );
            return new ReportValue( text );
        }

        private ReportValue ComputeNumberSimIsoDistrib()
        {
            var simIsoDistrib = GetCachedSimIsoDistrib();
            return new ReportValue( simIsoDistrib.Count );
        }

        private IList<double> GetCachedSimIsoDistrib()
        {
            string evaluationCacheKey = GetEvaluationCacheKey( PeptideReportCategory.SimIsoDistribId );
            // The method group GetSimIsoDistrib is passed as the factory, and the cache stores its
            // result under the key.
            var simIsoDistrib = EvaluationCache.Get( evaluationCacheKey, GetSimIsoDistrib );
            return simIsoDistrib;
        }

        /// <summary>
        /// Simulates the isotope pattern from the group value, used as the formula, and the
        /// component's charge with negative polarity, then converts it into a distribution list. A
        /// charge is required, so this is reached only for components that have one.
        /// </summary>
        private IList<double> GetSimIsoDistrib()
        {
            var formula = m_Component.Group.Value;
            int charge = (int) m_Component.Charge.Value.Value;
            var isotopicSimulator = new IsotopicSimulator( formula, charge, Polarity.Negative, true );
            var simulatedIsotopes = isotopicSimulator.Simulate();
            var simIsoDistrib = IsotopicSimulator.CalculateDistribution( simulatedIsotopes );
            var result = simIsoDistrib.ToList();
            return result;
        }

        /// <summary>
        /// Builds a key such as "nRealIsoDistrib_C2H4_2" from the variable, the formula and the
        /// charge. The charge is formatted with the invariant culture so the key does not change
        /// with the user locale. Components with the same group and charge share cache entries.
        /// </summary>
        private string GetEvaluationCacheKey( string reportVariable )
        {
            var formula = m_Component.Group.Value;
            int charge = (int) m_Component.Charge.Value.Value;
            string evaluationCacheKey = reportVariable + "_" + formula + "_" +
                charge.ToString( CultureInfo.InvariantCulture );
            return evaluationCacheKey;
        }

        /// <summary>
        /// Joins the ratios with " : ", rounding each to two decimals away from zero. For example,
        /// [100, 45.678, 0.004, NaN] gives "100.00 : 45.68 : n.a.". Here 0.004 rounds to 0 and is
        /// dropped, and NaN is written as "n.a.". A null or empty list gives "n.a.".
        /// </summary>
        private static string GetIsoDistribText( IList<double> peakRatioTargets )
        {
            if ( peakRatioTargets == null || !peakRatioTargets.Any() )
                return "n.a.";

            // Builds the format string "F2", which prints two fixed decimals.
            string format = 'F' + 2.ToString( CultureInfo.InvariantCulture);
            var builder = new StringBuilder();
            foreach ( var target in peakRatioTargets )
            {
                double value = target;
                string valueText;
                if ( Double.IsNaN( value ) )
                    valueText = "n.a.";
                else
                {
                    double roundedValue = Math.Round( value, 2, MidpointRounding.AwayFromZero );
                    // Values that round to zero are skipped entirely, so they add no text and no
                    // separator.
                    if ( roundedValue == 0 )
                        continue;

                    // Uses the current culture, so the decimal separator follows the user's
                    // locale.
                    valueText = roundedValue.ToString( format, CultureInfo.CurrentCulture );
                }

                // The separator is added only once the builder already holds text, so skipped
                // values never leave a leading separator.
                if ( builder.Length > 0 )
                    builder.Append( " : " );
                builder.Append( valueText );
            }

            return builder.ToString();
        }

        /// <summary>
        /// Requires at least one argument. A non-numeric argument must equal
        /// IsotopeIndexParameter.Combined and selects the QuanPeak settings. A numeric argument
        /// selects an entry of MassTraceSettingsList by index.
        /// </summary>
        private ReportValue ComputeIsotope( IReportVariableArguments arguments )
        {
            if ( arguments.Count < 1 )
                return InvalidParameterCountError( 1 );

            var massTraceExtractionSettings = m_Component.MassTraceExtractionSettings;
            if ( massTraceExtractionSettings == null )
                return new ReportValue( CompositeScoringResources.ErrorNoMassTraces );

            IMassTraceSettings massTraceSettings;
            if ( !arguments[0].IsNumeric )
            {
                string isotopeSetting = arguments[0].StringValue;
                if ( isotopeSetting != IsotopeIndexParameter.Combined )
                    return InvalidParameterValueError(
                        String.Format(
                            CultureInfo.CurrentCulture,
                            PeptideVariableResources.ErrorInvalidIsotopeIndex,
                            isotopeSetting ) );
                massTraceSettings = massTraceExtractionSettings.QuanPeak;
                if ( massTraceSettings == null )
                    return ReportUtilities.Error( ExtractionParameters.ExtractionParametersResources.ERR_NoMassTraceSetting );
            }
            else
            {
                // The cast truncates toward zero, so an argument of 1.7 selects index 1.
                int isotopeIndex = (int) arguments[0].NumericValue;
                if ( isotopeIndex < IsotopeIndexParameter.MinIndex )
                    return InvalidParameterValueError(
                        String.Format(
                            CultureInfo.CurrentCulture,
                            PeptideVariableResources.ErrorInvalidIsotopeIndex,
                            isotopeIndex ) );
                var massTraceSettingsList = massTraceExtractionSettings.MassTraceSettingsList;
                // A negative index is rejected here even when it passes the MinIndex check above.
                if ( isotopeIndex < 0 )
                    return InvalidParameterValueError( isotopeIndex );
                // An index beyond the list yields null settings, which are passed to
                // IsotopeReportObject instead of returning an error.
                massTraceSettings = isotopeIndex < massTraceSettingsList.Count
                    ? massTraceSettingsList[isotopeIndex] : null;
            }

            return new ReportValue( new IsotopeReportObject( m_Chromatogram, m_Component, massTraceSettings ) );
        }
        #endregion
    }
}
