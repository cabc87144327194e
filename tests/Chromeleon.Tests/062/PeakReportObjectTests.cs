/*
 * Checks that a peak report object on imported results takes amount_deviation from the values
 * imported onto the peak. A calibration run with one caffeine component and one unknown injection
 * gives the peak. Its chromatogram's results are frozen and marked imported. The absolute and
 * relative deviations are then added under names built from the variable and the type.
 */
using Brimerel.ImportFramework.BaseImportFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration.Tests;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Common.ReportFormula;
using Xunit;
using ChromatogramItem = Mivotor.Chromeleon.Evaluation.Chromatogram.Chromatogram;

namespace Chromeleon.Tests.ReportCategories
{
    [Collection(Mivotor.Chromeleon.Data.Processing.Tests.AssaySequence.Collection)]
    public class PeakReportObjectTests
    {
        /// <summary>
        /// On imported results the amount deviation is read from the value imported for the
        /// chosen type, so rel gives the relative and abs the absolute deviation.
        /// </summary>
        [Fact]
        public void ImportedAmountDeviationIsReadForTheChosenType()
        {
            using (var run = new CalibrationRun("L1"))
            {
                var caffeine = run.AddComponent("Caffeine", 2.0, 1);
                var unknown = run.Inject("U1", InjectionType.Unknown, null, CalibrationRun.Peak(caffeine, 10));
                var chromatogram = (ChromatogramItem)run.ChromatogramOf(unknown);
                chromatogram.FreezeResults();
                IPeak peak = run.PeakOf(unknown, caffeine);
                // Once the chromatogram is marked imported, the report object reads the deviation
                // from the additional values added next.
                chromatogram.SetImported("Workbook");
                ((ISupportAdditionalValues)peak).AddAdditionalValue(ImportCategory.PeakResult, BaseImportSupport.BuildName("amount_deviation", "abs"), 1.5);
                ((ISupportAdditionalValues)peak).AddAdditionalValue(ImportCategory.PeakResult, BaseImportSupport.BuildName("amount_deviation", "rel"), 15.0);
                var report = new PeakReportObject(peak, null, null);

                // The two values differ tenfold, 15.0 against 1.5, so reading the wrong type fails
                // an assertion.
                Assert.Equal(15.0, report.GetValue("amount_deviation", ReportVariableArguments.CreateFromObjects("rel")).Value);
                Assert.Equal(1.5, report.GetValue("amount_deviation", ReportVariableArguments.CreateFromObjects("abs")).Value);
            }
        }
    }
}
