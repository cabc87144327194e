using Mivotor.Chromeleon.Data.Processing.Tests;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    [Collection(AssaySequence.Collection)]
    public class InjectionReportObjectTests
    {
        /// <summary>The library spectrum of an injection that has no spectral field gives an error value.</summary>
        [Fact]
        public void TheSpectrumOfAnInjectionWithoutSpectra_GivesAnError()
        {
            var injection = new AssaySequence("U")["U0"];

            ReportValue value = new InjectionReportObject(injection, null, null).GetValue("spectrum", ReportVariableArguments.CreateFromObjects("LIB", 1.0));

            Assert.True(value.IsError);
        }

        /// <summary>A name the injection category only knows (no description of its own) is still computed.</summary>
        [Fact]
        public void TheUrlOfAnInjection_IsGiven()
        {
            var injection = new AssaySequence("U")["U0"];

            ReportValue value = new InjectionReportObject(injection, null, null).GetValue("url", ReportVariableArguments.Empty);

            Assert.Equal(injection.Url.ToString(), value.StringValue);
        }
    }
}
