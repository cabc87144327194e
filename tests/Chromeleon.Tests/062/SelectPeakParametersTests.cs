using System.Globalization;
using System.Threading;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    public class SelectPeakParametersTests
    {
        /// <summary>
        /// A peak selected by retention time is written in the invariant form of a formula ("1.5")
        /// and read back with that form, whatever the user's culture: with a decimal comma the dot
        /// must not be taken as a group separator (1.5 min read as 15 min).
        /// </summary>
        [Fact]
        public void AByRetentionTimeSelection_ReadsBackItsTimeAndWindow_UnderACultureWithADecimalComma()
        {
            var written = new SelectPeakParameters { Mode = SelectPeakParameters.SelectPeakMode.ByRetentionTime, RetentionTime = 1.5, Window = 0.25 };
            string[] arguments = written.ToArgumentStrings(ReportFormula.InvariantParserLocalization);

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var read = new SelectPeakParameters();
                Assert.True(read.Parse(arguments, ReportFormula.InvariantParserLocalization).IsSuccess);
                Assert.Equal(1.5, read.RetentionTime);
                Assert.Equal(0.25, read.Window);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
