using Xunit;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    /// <summary>The extensible data of a component (formula, masses, MS reference spectrum).</summary>
    public class ComponentExtensibleDataTests
    {
        [Fact]
        public void DataWithoutReferenceMassSpectrumSettingsIsAtItsDefaults()
        {
            // As read from data saved before the MS reference spectrum settings existed.
            var data = new ComponentExtensibleData();

            Assert.True(data.IsDefault);
            var copy = (ComponentExtensibleData)data.Clone();
            Assert.True(copy.IsDefault);
            Assert.Null(copy.ReferenceMassSpectrumSettings);
        }
    }
}
