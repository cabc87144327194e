/*
 * Exposes one deconvolved charge state to report formulas: GetValue maps a fixed set of identifier
 * strings to the matching ChargeState property, and GetDefaultValue goes through that same path
 * with "charge". A missing charge state turns every lookup into an error value, and the variable
 * descriptions come from the shared MatchedChargesReportCategory instance.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.Chromeleon.IntactDeconvolutionData.Results;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution
{
    ///<summary>
    /// Provides access to selected component charge properties computed by intact protein analysis.
    ///</summary>
    public class MatchedChargesReportObject : ReportObjectBase
    {
        /// <summary>
        /// May be null, since the constructor argument defaults to null; GetValue checks it before
        /// anything else.
        /// </summary>
        private readonly ChargeState m_Charge;

        ///<summary>
        /// Constructs a charge report object from the selected charge state.
        ///</summary>
        public MatchedChargesReportObject(ChargeState charge = null)
        {
            m_Charge = charge;
        }

        public override IReportObjectDescription Description
        {
            get { return MatchedChargesReportCategory.NeutralInstance; }
        }

        ///<summary>
        /// Default value is the charge.
        ///</summary>
        public override ReportValue GetDefaultValue()
        {
            // Passes empty arguments because no variable here reads them; with a null charge state
            // this gives the same error as any other lookup.
            return GetValue("charge", ReportVariableArguments.Empty);
        }
        
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Checked before the switch, so even an unknown identifier gets this error rather than
            // the unknown-variable result.
            if (m_Charge == null)
            {
                return ReportUtilities.Error("No Intact Deconvolution Component Charge");
            }

            switch (identifier)
            {
                // Charge is cast to double before wrapping; the other properties are passed with
                // their own types.
                case "charge": return new ReportValue((double)m_Charge.Charge);
                case "intensity": return new ReportValue(m_Charge.Intensity);
                case "measuredMass": return new ReportValue(m_Charge.MeasuredMass);
                case "measuredMz": return new ReportValue(m_Charge.MeasuredMz);
                case "deltaMassDa": return new ReportValue(m_Charge.DeltaMassDa);
                case "deltaMassPpm": return new ReportValue(m_Charge.DeltaMassPpm);
                case "mostAbundantMz": return new ReportValue(m_Charge.MostAbundantMz);
                case "fitFactor": return new ReportValue(m_Charge.FitFactor);
                case "fitFactorLeft": return new ReportValue(m_Charge.FitFactorLeft);
                case "fitFactorRight": return new ReportValue(m_Charge.FitFactorRight);
            }

            // Unmatched identifiers come back as a value carrying the exception, not thrown; the
            // string switch is case-sensitive, so "Charge" lands here.
            return new ReportValue(new UnknownReportVariableException(identifier));
        }
    }
}
