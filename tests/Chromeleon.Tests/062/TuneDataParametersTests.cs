/*
 * Round-trips the tune data variable's arguments through its parameter container. A helper parses
 * them with the invariant localization and fails the test on any parse error. The test then
 * expects ToArgumentStrings to return exactly the arguments that were parsed.
 */
using System.Linq;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    /// <summary>
    /// The parameters of the tune data variable (ms.tune, 062) as the formula editor reads them from a formula and
    /// writes them back.
    /// </summary>
    public class TuneDataParametersTests
    {
        private static IParameterContainer Parse(params string[] arguments)
        {
            IReportVariableDescription tune = MassSpectrometryReportCategory.NeutralInstance.Variables.Single(v => v.Id == MassSpectrometryReportCategory.TuneDataId);
            IParameterContainer parameters = tune.ParameterDescription.GetDefaults(null);
            // A parse error would leave the container holding defaults, so the assertion stops
            // here before any write-back is compared.
            Assert.Null(parameters.Parse(arguments, ReportFormula.InvariantParserLocalization).Error);
            return parameters;
        }

        [Fact]
        public void TheIonizationModeIsWrittenBackWithTheField()
        {
            Assert.Equal(new[] { "\"Capillary Temp\"", "\"ESI\"" },
                Parse("\"Capillary Temp\"", "\"ESI\"").ToArgumentStrings(ReportFormula.InvariantParserLocalization));
            // Both the two-argument and three-argument forms parse, so the third is optional. It
            // is kept after the field and ionization mode when it is given, and nothing is added
            // when it is not.
            Assert.Equal(new[] { "\"Capillary Temp\"", "\"ESI\"", "3" },
                Parse("\"Capillary Temp\"", "\"ESI\"", "3").ToArgumentStrings(ReportFormula.InvariantParserLocalization));
        }
    }
}
