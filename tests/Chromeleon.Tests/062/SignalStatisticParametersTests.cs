using System.Linq;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    public class SignalStatisticParametersTests
    {
        /// <summary>A signal statistic whose mode is not one of its choices does not parse as the minimum.</summary>
        [Fact]
        public void AnUnknownMode_IsNotReadAsSuccess()
        {
            var parameters = ChromatogramReportCategory.NeutralInstance.Variables
                .Single(v => v.Id == ChromatogramReportCategory.SignalStatisticId).ParameterDescription.GetDefaults(null);

            Assert.False(parameters.Parse(new[] { "\"mean\"", "1", "2" }, ReportFormula.InvariantParserLocalization).IsSuccess);
        }
    }
}
