/*
 * Checks that the signal-to-noise variable's parameters parse numbers and write them back using
 * the localization they are given rather than the thread's culture. The test parses German
 * comma-decimal arguments while the thread runs under the invariant culture, then expects exactly
 * the same strings back.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    public class SignalToNoiseRatioParametersTests
    {
        /// <summary>
        /// The parameters of peak.sn read their numbers in the localization they are written in,
        /// not in the culture of the thread.
        /// </summary>
        [Fact]
        public void AFixedInterval_IsReadBackInTheLocalizationItIsWrittenIn()
        {
            var parameters = PeakReportCategory.NeutralInstance.Variables
                .Single(v => v.Id == PeakReportCategory.SignalToNoiseRatioId).ParameterDescription.GetDefaults(null);
            var german = new ParserLocalization(new CultureInfo("de-DE"));
            var arguments = new[] { "\"Current\"", "\"Fixed\"", "1,5", "2,5" };

            var culture = Thread.CurrentThread.CurrentCulture;
            // Under the invariant culture a comma is not a decimal separator, so a parser that
            // fell back on the thread culture would misread or refuse "1,5". The old culture is
            // restored in finally so that later tests on this thread keep their own.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Null(parameters.Parse(arguments, german).Error);
                // A round trip that returns "1,5" and "2,5" unchanged shows that the writer also
                // used the German localization and did not emit "1.5".
                Assert.Equal(arguments, parameters.ToArgumentStrings(german));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
