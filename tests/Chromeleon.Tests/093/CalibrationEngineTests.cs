/*
 * Builds calibration runs of standards and unknown injections for a component and checks the curve
 * fitted through the standards and the amounts it assigns to unknown peaks. The checks cover
 * linear and quadratic fits, too few standards for the model, an internal standard that cancels
 * out differences in injected share, and missing internal-standard peaks. Each standard's area is
 * computed from a known formula of its level's amount, so the expected amount of each unknown can
 * be worked out by hand.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions;
using Xunit;
using static Mivotor.Chromeleon.Evaluation.Calibration.Tests.CalibrationRun;

namespace Mivotor.Chromeleon.Evaluation.Calibration.Tests
{
    /// <summary>
    /// The calibration of a component over the standards its processing method selects, and the
    /// amounts it gives the peaks of unknown injections, as the report's peak variables ask for them.
    /// </summary>
    [Collection(Mivotor.Chromeleon.Data.Processing.Tests.AssaySequence.Collection)]
    public class CalibrationEngineTests
    {
        [Fact]
        public void LinearCalibrationGivesTheAmountsOfUnknowns()
        {
            using (var run = new CalibrationRun("L1", "L2", "L3"))
            {
                // The last three numbers are the amounts at levels L1, L2 and L3, 1, 2 and 4. This
                // matches the areas below, where 5·1+1=6, 5·2+1=11 and 5·4+1=21.
                var caffeine = run.AddComponent("Caffeine", 2.0, 1, 2, 4);
                // Area = 5 * amount + 1.
                run.Inject("S1", InjectionType.Standard, "L1", Peak(caffeine, 6));
                run.Inject("S2", InjectionType.Standard, "L2", Peak(caffeine, 11));
                run.Inject("S3", InjectionType.Standard, "L3", Peak(caffeine, 21));
                // Area 16 inverts to (16 − 1) / 5 = 3, the amount checked below.
                var unknown = run.Inject("U1", InjectionType.Unknown, null, Peak(caffeine, 16));
                // Area 3.5 inverts to (3.5 − 1) / 5 = 0.5, below the lowest standard, so the line
                // is used outside its range.
                var diluted = run.Inject("U2", InjectionType.Unknown, null, Peak(caffeine, 3.5));

                var calibration = run.Calibrate(unknown, caffeine);

                Assert.True(calibration.IsSuccess, calibration.ErrorMessage);
                Assert.IsType<LinearModelFunction>(calibration.Function);
                Assert.Equal(3, calibration.UsedPoints.Count);
                Assert.InRange(Amount(run, calibration, unknown, caffeine), 2.98, 3.02);
                Assert.InRange(Amount(run, run.Calibrate(diluted, caffeine), diluted, caffeine), 0.49, 0.51);
            }
        }

        [Fact]
        public void QuadraticCalibrationFollowsTheCurveOfTheStandards()
        {
            using (var run = new CalibrationRun("L1", "L2", "L3"))
            {
                var caffeine = run.AddComponent("Caffeine", 2.0, 1, 2, 4);
                caffeine.CalibrationType.BindingValue = "Quadratic";
                // Area = 2 * amount² + 3 * amount + 1 (a straight line through these gives 2.8 for U1).
                run.Inject("S1", InjectionType.Standard, "L1", Peak(caffeine, 6));
                run.Inject("S2", InjectionType.Standard, "L2", Peak(caffeine, 15));
                run.Inject("S3", InjectionType.Standard, "L3", Peak(caffeine, 45));
                var unknown = run.Inject("U1", InjectionType.Unknown, null, Peak(caffeine, 28));

                var calibration = run.Calibrate(unknown, caffeine);

                Assert.True(calibration.IsSuccess, calibration.ErrorMessage);
                Assert.InRange(Amount(run, calibration, unknown, caffeine), 2.98, 3.02);
            }
        }

        [Fact]
        public void ACurveNeedsMoreStandardsThanItHasCoefficients()
        {
            using (var run = new CalibrationRun("L1", "L2"))
            {
                var caffeine = run.AddComponent("Caffeine", 2.0, 1, 2);
                caffeine.CalibrationType.BindingValue = "Quadratic";
                // Two standards for the three coefficients of a quadratic with a free constant
                // term.
                run.Inject("S1", InjectionType.Standard, "L1", Peak(caffeine, 6));
                run.Inject("S2", InjectionType.Standard, "L2", Peak(caffeine, 11));
                var unknown = run.Inject("U1", InjectionType.Unknown, null, Peak(caffeine, 8));

                var calibration = run.Calibrate(unknown, caffeine);

                Assert.False(calibration.IsSuccess);
                Assert.Contains("Caffeine", calibration.ErrorMessage);
                // An amount asked of a failed calibration fails as well.
                Assert.False(calibration.StandardMethod.GetAmount(calibration, new List<IPeak> { run.PeakOf(unknown, caffeine) }).IsSuccess);

                // Through the origin, two standards determine the quadratic curve.
                caffeine.CalibrationType.ZeroType = CalibrationZeroType.ForceThroughOrigin;
                // With the constant term forced to zero, the quadratic keeps two unknowns, and the
                // two standards are enough to fit it.
                Assert.True(run.Calibrate(unknown, caffeine).IsSuccess, run.Calibrate(unknown, caffeine).ErrorMessage);
            }
        }

        [Fact]
        public void AnInternalStandardCancelsTheInjectedVolume()
        {
            using (var run = new CalibrationRun("L1", "L2", "L3"))
            {
                var caffeine = run.AddComponent("Caffeine", 2.0, 1, 2, 4);
                // The internal standard has amount 10 at every level, so its area only follows the
                // injected share.
                var istd = run.AddComponent("Theophylline", 3.0, 10, 10, 10);
                istd.StandardMethod.IsISTDComponent = true;
                caffeine.StandardMethod.BindingValue = "Internal Theophylline";
                // Area = 5 * amount and 20 for the internal standard, both times the share of the
                // sample each injection took up.
                run.Inject("S1", InjectionType.Standard, "L1", Peak(caffeine, 5 * 1 * 0.8), Peak(istd, 20 * 0.8));
                run.Inject("S2", InjectionType.Standard, "L2", Peak(caffeine, 5 * 2 * 1.2), Peak(istd, 20 * 1.2));
                run.Inject("S3", InjectionType.Standard, "L3", Peak(caffeine, 5 * 4 * 1.0), Peak(istd, 20 * 1.0));
                var unknown = run.Inject("U1", InjectionType.Unknown, null, Peak(caffeine, 5 * 3 * 1.5), Peak(istd, 20 * 1.5));

                var calibration = run.Calibrate(unknown, caffeine);

                Assert.True(calibration.IsSuccess, calibration.ErrorMessage);
                Assert.InRange(Amount(run, calibration, unknown, caffeine), 2.98, 3.02);
            }
        }

        [Fact]
        public void WithoutItsInternalStandardAnInjectionHasNoAmount()
        {
            using (var run = new CalibrationRun("L1", "L2"))
            {
                var caffeine = run.AddComponent("Caffeine", 2.0, 1, 2);
                var istd = run.AddComponent("Theophylline", 3.0, 10, 10);
                istd.StandardMethod.IsISTDComponent = true;
                caffeine.StandardMethod.BindingValue = "Internal Theophylline";
                run.Inject("S1", InjectionType.Standard, "L1", Peak(caffeine, 5), Peak(istd, 20));
                run.Inject("S2", InjectionType.Standard, "L2", Peak(caffeine, 10), Peak(istd, 20));
                // The internal standard was not added to the sample, nor to a third standard.
                run.Inject("S3", InjectionType.Standard, "L2", Peak(caffeine, 10));
                var unknown = run.Inject("U1", InjectionType.Unknown, null, Peak(caffeine, 7.5));

                var calibration = run.Calibrate(unknown, caffeine);

                Assert.True(calibration.IsSuccess, calibration.ErrorMessage);
                Assert.Equal(2, calibration.DirectPoints.Count);
                // U1 also lacks the internal standard peak, so its amount fails, and the message
                // names the missing Theophylline.
                var amount = calibration.StandardMethod.GetAmount(calibration, new List<IPeak> { run.PeakOf(unknown, caffeine) });
                Assert.False(amount.IsSuccess);
                Assert.Contains("Theophylline", amount.ErrorMessage);
            }
        }

        /// <summary>
        /// Looks up the component's peak in the injection and asks the calibration's standard
        /// method for its amount. The result must be successful, and its error message is shown if
        /// it is not.
        /// </summary>
        private static double Amount(CalibrationRun run, CalibrationResult calibration, IInjection injection, IComponent component)
        {
            var result = calibration.StandardMethod.GetAmount(calibration, new List<IPeak> { run.PeakOf(injection, component) });
            Assert.True(result.IsSuccess, result.ErrorMessage);
            return result.Amount;
        }
    }
}
