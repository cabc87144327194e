using Mivotor.Chromeleon.Evaluation.ReportCategories.MSSearchHit;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    /// <summary>
    /// The mass and intensity of a search hit's spectrum as the report reads them.
    /// </summary>
    public class SpectrumDataReportObjectTests
    {
        [Fact]
        public void MassOfTheMostIntensePointsOfASpectrumWithoutPointsIsAnErrorValue()
        {
            var report = new SpectrumDataReportObject(new Spectrum(), null);

            ReportValue value = report.GetValue("mass", ReportVariableArguments.CreateFromObjects("Intensity", 1.0));

            Assert.True(value.IsError);
        }
    }
}
