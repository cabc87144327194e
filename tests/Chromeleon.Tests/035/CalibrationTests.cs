/*
 * Checks a component's calibration settings through their one-line text form. A new component
 * starts linear and automatic, and parsed text sets the curve, origin handling and weighting, or
 * manual coefficients. An unknown curve or a missing internal standard is refused, and the old
 * value stays. Calibration settings come out empty when the method has no standards of its own.
 * The xUnit collection keeps these tests from running in parallel with other tests of the same
 * collection.
 */
using System;
using Xunit;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    /// <summary>
    /// The calibration function of a component (the curve through the standards, or coefficients set
    /// by hand) and what the calibration refuses: a method without standards of its own, and an
    /// internal standard method without an ISTD component.
    /// </summary>
    [Collection(AssaySequence.Collection)]
    public class CalibrationTests
    {
        [Fact]
        public void ComponentsAreCalibratedLinearlyUntilAnotherCurveIsGiven()
        {
            var assay = new AssaySequence("SSU");
            var calibration = assay.Method.Components.CreateComponent("Caffeine").CalibrationType;
            Assert.Equal(CurveFitType.Linear, calibration.CurveFitType);
            Assert.Equal(CalibrationComputeMode.Automatic, calibration.Mode);

            // The text is split into curve, zero handling and weight, and reading BindingValue
            // back gives the same text, so the form round-trips.
            calibration.BindingValue = "Quadratic, Compute With Origin, 1/Amount";

            Assert.Equal(CurveFitType.Quadratic, calibration.CurveFitType);
            Assert.Equal(CalibrationZeroType.ComputeWithOrigin, calibration.ZeroType);
            Assert.Equal(CalibrationWeight.Amount, calibration.Weight);
            Assert.Equal("Quadratic, Compute With Origin, 1/Amount", calibration.BindingValue);
        }

        [Fact]
        public void CoefficientsSetByHandReplaceTheStandards()
        {
            var assay = new AssaySequence("SSU");
            var calibration = assay.Method.Components.CreateComponent("Caffeine").CalibrationType;

            // "Manual" switches the mode, and the numbers fill the coefficients in order: 0.5 goes
            // to C0 and 2 to C1.
            calibration.BindingValue = "Manual, 0.5, 2";

            Assert.Equal(CalibrationComputeMode.Manual, calibration.Mode);
            Assert.Equal(0.5, calibration.ManualC0.Value);
            Assert.Equal(2.0, calibration.ManualC1.Value);
            // Only two numbers were given, so the third coefficient has no value.
            Assert.Null(calibration.ManualC2.Value);
        }

        [Fact]
        public void AnUnknownCurveIsRefused()
        {
            var assay = new AssaySequence("SSU");
            var calibration = assay.Method.Components.CreateComponent("Caffeine").CalibrationType;

            // Validate reports the failure without throwing, while the setter throws; either way
            // the curve stays linear.
            Assert.False(calibration.Validate("Sinusoidal").Success);
            Assert.ThrowsAny<ArgumentException>(() => calibration.BindingValue = "Sinusoidal");
            Assert.Equal(CurveFitType.Linear, calibration.CurveFitType);
        }

        [Fact]
        public void WithoutStandardsOfItsOwnAMethodHasNothingToCalibrateWith()
        {
            // The standards of the sequence belong to another processing method.
            var assay = new AssaySequence("XUXU");
            assay.Method.GlobalCalibrationSettings.CalibrationMode = CalibrationMode.All;
            Assert.Empty(assay.Method.Calibration.GenerateCalibrationSettings(assay["U1"]));

            // A fixed calibration without fixed standards has none either.
            assay.Method.GlobalCalibrationSettings.CalibrationMode = CalibrationMode.Fixed;
            Assert.Empty(assay.Method.Calibration.GenerateCalibrationSettings(assay["U1"]));
        }

        [Fact]
        public void AnInternalStandardNeedsAnIstdComponent()
        {
            var assay = new AssaySequence("SU");
            var analyte = assay.Method.Components.CreateComponent("Caffeine");

            // No component of the table is an internal standard yet.
            Assert.ThrowsAny<ArgumentException>(() => analyte.StandardMethod.MethodType = StandardMethodType.Internal);
            // After the refused assignment the method type is still the external default.
            Assert.Equal(StandardMethodType.External, analyte.StandardMethod.MethodType);
            Assert.False(analyte.StandardMethod.Validate("Internal Theophylline").Success);

            var istd = assay.Method.Components.CreateComponent("Theophylline");
            istd.StandardMethod.IsISTDComponent = true;
            // Once a component is flagged as ISTD, the text can name it, and the binding resolves
            // the name to that same component instance.
            analyte.StandardMethod.BindingValue = "Internal Theophylline";

            Assert.Equal(StandardMethodType.Internal, analyte.StandardMethod.MethodType);
            Assert.Same(istd, analyte.StandardMethod.AssociatedISTDComponent);
        }
    }
}
