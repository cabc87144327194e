using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    public class ComparableReportValueTests
    {
        /// <summary>
        /// A value that is not a number sorts below every number from both sides, so sorting by a
        /// report formula gets a consistent order.
        /// </summary>
        [Fact]
        public void NotANumber_SortsBelowANumberFromBothSides()
        {
            var notANumber = new ChromatogramComparableReportValue(null, new ReportValue(double.NaN), false, false);
            var five = new ChromatogramComparableReportValue(null, new ReportValue(5.0), false, false);

            Assert.Equal(-1, notANumber.CompareTo(five));
            Assert.Equal(+1, five.CompareTo(notANumber));
        }
    }
}
