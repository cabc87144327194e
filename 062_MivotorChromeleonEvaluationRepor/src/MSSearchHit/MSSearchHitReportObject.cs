/*
 * Supplies report formula values for one library search hit. It keeps the hit and a mass tolerance
 * given at construction and gives the shared hit category as its description. GetValue maps a
 * variable identifier to the matching property of the hit or of its library spectrum, and wraps
 * the spectrum itself in a nested report object.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MSSearchHit
{
    public class MSSearchHitReportObject : ReportObjectBase
    {
        #region private variables

        private SearchHit m_SearchHit;

        /// <summary>
        /// Used only to build the nested spectrum report object for specData.
        /// </summary>
        private IMassTolerance m_MassTolerance;

        #endregion

        #region public constructors and methods

        /// <summary>
        /// Stores both arguments as given; they are read only when GetValue runs.
        /// </summary>
        public MSSearchHitReportObject(SearchHit searchHit, IMassTolerance massTolerance)
        {
            m_SearchHit = searchHit;
            m_MassTolerance = massTolerance;
        }

        #endregion

        #region public ReportObjectBase override methods

        public override IReportObjectDescription Description
        {
            get { return MSSearchHitReportCategory.NeutralInstance; }
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // This cast cannot yield null, because NeutralInstance always holds an
            // MSSearchHitReportCategory.
            MSSearchHitReportCategory description =
                MSSearchHitReportCategory.NeutralInstance as MSSearchHitReportCategory;

            // The identifier is resolved to its canonical constant regardless of letter case, so
            // "MATCH" and "match" both reach the MatchId case.
            switch (description.GetIdCaseInsensitively(identifier))
            {
                case MSSearchHitReportCategory.SpecDataId:
                    // Passes the tolerance along with the spectrum so that the nested object's
                    // variables are evaluated with it.
                    return new ReportValue(new SpectrumDataReportObject(
                        m_SearchHit.NistSpectrum.Spectrum, m_MassTolerance));

                case MSSearchHitReportCategory.NameId:
                    return new ReportValue(m_SearchHit.NistSpectrum.Name);

                case MSSearchHitReportCategory.MatchId:
                    return new ReportValue(m_SearchHit.SimilarityNumber);

                case MSSearchHitReportCategory.ReverseMatchId:
                    return new ReportValue(m_SearchHit.ReverseSimilarityNumber);

                case MSSearchHitReportCategory.ProbabilityId:
                    // The stored percentage is reported as it is, for example 85 as 85 %, for the
                    // percent unit declared in the category.
                    return new ReportValue(m_SearchHit.HitProbability);

                case MSSearchHitReportCategory.LibNameId:
                    return new ReportValue(m_SearchHit.LibraryName);

                case MSSearchHitReportCategory.CasNumberId:
                    return new ReportValue(m_SearchHit.NistSpectrum.CasNumberFormatted);

                case MSSearchHitReportCategory.ChemicalFormulaId:
                    return new ReportValue(m_SearchHit.NistSpectrum.ChemicalFormula);

                case MSSearchHitReportCategory.MolecularWeightId:
                    return new ReportValue(m_SearchHit.NistSpectrum.MolecularWeight);

                // Any identifier outside the nine constants returns the unknown-variable error,
                // labelled with this category's name.
                default:
                    return UnknownVariableError(MSSearchHitResources.CategoryName_HitMassSpectrum, identifier);
            }
        }
        #endregion
    }
}
