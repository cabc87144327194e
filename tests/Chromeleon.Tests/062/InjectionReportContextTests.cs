/*
 * Checks that the description of an injection report context offers variables under the
 * identifiers seq and cf. The context is built from injection U0 of an assay sequence, with its
 * other two arguments null.
 */
using Mivotor.Chromeleon.Data.Processing.Tests;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Common.ReportFormula.Categories;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    [Collection(AssaySequence.Collection)]
    public class InjectionReportContextTests
    {
        /// <summary>The categories an injection context offers include the sequence and custom formula categories it computes.</summary>
        [Fact]
        public void TheDescriptionOfAnInjectionContext_OffersTheSequenceAndCustomFormulas()
        {
            var injection = new AssaySequence("U")["U0"];

            IReportObjectDescription description = new InjectionReportContext(injection, null, null).Description;

            // A non-null result for each identifier is taken to mean the variable is offered.
            Assert.NotNull(description.FindVariable("seq"));
            Assert.NotNull(description.FindVariable("cf"));
        }
    }
}
