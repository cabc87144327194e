using System.Linq;
using Xunit;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    /// <summary>
    /// The standards a calibration of an unknown injection takes, by the calibration mode of the
    /// processing method: only standards of the same processing method count.
    /// </summary>
    [Collection(AssaySequence.Collection)]
    public class StandardsSelectionTests
    {
        private const string Injections = "SUSSUUSSXU";

        [Fact]
        public void AllStandardsOfTheSequence()
        {
            var assay = new AssaySequence(Injections);
            var selected = Calibration.GetCalibrationSelector(CalibrationMode.All).SelectInjections(assay["U4"]);
            Assert.Equal(new[] { "S0", "S2", "S3", "S6", "S7" }, AssaySequence.Names(selected));
        }

        [Fact]
        public void BracketingTakesTheStandardGroupsBeforeAndAfter()
        {
            var assay = new AssaySequence(Injections);
            var selected = Calibration.GetCalibrationSelector(CalibrationMode.Bracketing).SelectInjections(assay["U4"]);
            Assert.Equal(new[] { "S2", "S3", "S6", "S7" }, AssaySequence.Names(selected));
        }

        [Fact]
        public void AllBeforeTakesTheStandardsUpToTheUnknown()
        {
            var assay = new AssaySequence(Injections);
            var selected = Calibration.GetCalibrationSelector(CalibrationMode.AllBefore).SelectInjections(assay["U5"]);
            Assert.Equal(new[] { "S0", "S2", "S3" }, AssaySequence.Names(selected));
        }

        [Fact]
        public void TheMethodsCalibrationFollowsItsMode()
        {
            var assay = new AssaySequence(Injections);
            assay.Method.GlobalCalibrationSettings.CalibrationMode = CalibrationMode.Bracketing;
            var settings = assay.Method.Calibration.GenerateCalibrationSettings(assay["U9"]);
            // The last group of standards brackets U9 on its own; X8 belongs to another method.
            Assert.Equal(new[] { "S6", "S7" }, AssaySequence.Names(settings.Select(setting => setting.Injection)));
            // The standards take part in the calibration until a condition leaves them out.
            Assert.All(settings, setting => Assert.NotNull(setting.Condition));
        }
    }
}
