using System.Linq;
using Mivotor.Chromeleon.Data.Utilities;
using Xunit;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    /// <summary>The components of a copied processing method.</summary>
    [Collection(AssaySequence.Collection)]
    public class ComponentCopyTests
    {
        [Fact]
        public void ACopyKeepsTheComponentsOwnConcentrationUnit()
        {
            var assay = new AssaySequence("SU");
            var component = assay.Method.Components.CreateComponent("Sodium");
            component.ConcentrationUnit.Value = "mg/L";
            // The method's normality unit is shown in place of the component's own unit.
            assay.Method.GetNormalityUnit().Value = "mEq/L";
            Assert.Equal("mEq/L", component.ConcentrationUnit.Value);

            var copy = new ProcessingMethod(assay.Method, "Copy", assay.Sequence);
            copy.GetNormalityUnit().Value = string.Empty;

            Assert.Equal("mg/L", copy.Components.Cast<IComponent>().Single().ConcentrationUnit.Value);
        }
    }
}
