using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    public class Cm6FormulaMapperTests
    {
        /// <summary>
        /// The arguments of a function are converted once, so smp.sample_weight inside abs() becomes
        /// injection.weight.
        /// </summary>
        [Fact]
        public void AVersion6NameInAFunctionArgument_IsConvertedOnce()
        {
            string converted;
            Assert.True(Cm6FormulaMapper.TryConvertToCm7Formula("abs(smp.sample_weight)", out converted));
            Assert.Equal("abs(injection.weight)", converted);
        }
    }
}
