using Mivotor.Chromeleon.Evaluation.ReportCategories.MSSearchHit;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    public class MSSearchHitReportObjectTests
    {
        /// <summary>
        /// The probability is reported with a percent unit, so a hit probability of 85 percent
        /// reads 85, not 0.85.
        /// </summary>
        [Fact]
        public void ProbabilityOfAHitIsItsPercentage()
        {
            var hit = new SearchHit { HitProbability = 85, NistSpectrum = new NistSpectrum() };

            ReportValue value = new MSSearchHitReportObject(hit, null).GetValue("probability", ReportVariableArguments.Empty);

            Assert.Equal(85.0, value.NumericValue, 6);
        }
    }
}
