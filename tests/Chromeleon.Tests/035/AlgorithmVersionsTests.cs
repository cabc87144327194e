using Xunit;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    /// <summary>The versions of the peak detection algorithms a processing method records.</summary>
    public class AlgorithmVersionsTests
    {
        [Fact]
        public void AModeWithoutAVersionIsNotTheLatest()
        {
            // A new set of versions has no entry for excluding and ashing peaks.
            var versions = new AlgorithmVersions();
            Assert.False(versions.IsLatest(DetectionAlgorithmMode.GeneralExcludeAndAshPeaks));

            versions.UpgradeToLatest(DetectionAlgorithmMode.GeneralExcludeAndAshPeaks);
            Assert.True(versions.IsLatest(DetectionAlgorithmMode.GeneralExcludeAndAshPeaks));
        }
    }
}
