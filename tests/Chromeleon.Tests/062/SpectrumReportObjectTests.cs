using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    public class SpectrumReportObjectTests
    {
        /// <summary>
        /// The argument count of scanValue is checked whatever the spelling of its name, so a
        /// wrong count gives an error value, not an exception.
        /// </summary>
        [Fact]
        public void ScanValueSpelledOtherwise_WithTwoArguments_GivesAnError()
        {
            var spectrum = new SpectrumReportObject(new Spectrum());

            var value = spectrum.GetValue("SCANVALUE", new ReportVariableArguments(new ReportValue("relmax1"), new ReportValue(400.0)));

            Assert.True(value.IsError);
        }
    }
}
