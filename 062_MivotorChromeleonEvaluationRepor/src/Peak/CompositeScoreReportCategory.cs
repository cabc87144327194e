/*
 * Describes the composite scoring variables reported for a peak. The private constructor registers
 * an amount difference variable directly, with a percent unit, a two-decimal pattern and
 * parameters described automatically from CompositeScoreParameter. It then adds four descriptions
 * built by factory methods: the composite score, iso dot product, mass accuracy and peak apex
 * standard deviation. NeutralInstance creates the category on its first read and returns that same
 * object afterwards.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    public sealed class CompositeScoreReportCategory : ReportCategory
    {
        private CompositeScoreReportCategory() : base(PeakVariableResources.CompositeScoring, HelpTopicId.InstrumentMethodSignificantFiguresMsComponentsLibraryMatch)
        {
            AddVariableDescription(AmountDifferenceId, PeakVariableResources.AmountDifference,
                                   PeakVariableResources.AmountDifferenceHeader, ReportValue.ValueType.Decimal, "\"%\"", "0.00",
                                   CreateAutoParameterDescription(0, 0, typeof(CompositeScoreParameter)), HelpTopicId.RepVar_Peak_PurityAndIdentification_amountDifference);

            // Unlike the other factories, CreateCompScore takes its identifier from this class, so
            // the ScoreId constant decides the id the score variable is registered under.
            IReportVariableDescription score = CompScoreReportVariable.CreateCompScore(false, ScoreId);
            AddVariableDescription(score);

            IReportVariableDescription isoDot = IsoDotProductScoring.CreateIsoDotProduct();
            AddVariableDescription(isoDot);

            IReportVariableDescription massAccuracy = MassAccuracyScoring.CreateMassAccuracy(false);
            AddVariableDescription(massAccuracy);

            IReportVariableDescription peakApexStdDev = ApexAlignmentScoring.CreatePeakApexStdDev(false);
            AddVariableDescription(peakApexStdDev);
        }

        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new CompositeScoreReportCategory();
                }
                return s_NeutralInstance;
            }
        }

        /// <summary>
        /// Stays null until NeutralInstance first runs. It is declared after the property but is
        /// the field that property fills and returns.
        /// </summary>
        private static IReportObjectDescription s_NeutralInstance;
        /// <summary>
        /// AmountDifferenceId is registered directly in the constructor, while ScoreId is passed to
        /// CreateCompScore. Changing either string changes the identifier that report formulas must
        /// use.
        /// </summary>
        public const string AmountDifferenceId = "amountDifference";
        public const string ScoreId = "score";
    }
}
