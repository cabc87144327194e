using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Xunit;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    /// <summary>
    /// Blank run subtraction (a fixed blank the method keeps a copy of, or the blank of the same
    /// vial) and the automatic dilution a suitability test orders when it fails.
    /// </summary>
    [Collection(AssaySequence.Collection)]
    public class BlankRunAndDilutionTests
    {
        [Fact]
        public void AFixedBlankRunIsCopiedIntoTheMethod()
        {
            var assay = new AssaySequence("BSU");
            var subtraction = (BlankRunSubtraction)assay.Method.BlankRunSubtraction;
            Assert.Null(subtraction.FixedInjection);

            subtraction.AssignInjection(assay["B0"]);

            Assert.Equal(BlankRunSubtractionMode.FixedInjection, subtraction.SubtractionMode);
            Assert.Equal("B0", subtraction.FixedInjection.Name);
            // The method holds a copy of its own, not the sequence's injection.
            Assert.NotSame(assay["B0"], subtraction.FixedInjection);
            Assert.Same(assay.Method, subtraction.FixedInjection.Parent);
            Assert.Equal(3, assay.Sequence.Injections.Count);

            // Without a fixed blank the blank run of the same vial is subtracted.
            subtraction.FixedInjection = null;
            Assert.Equal(BlankRunSubtractionMode.SameVial, subtraction.SubtractionMode);
            Assert.Null(subtraction.FixedInjection);
        }

        [Fact]
        public void AFailedTestDilutesAndReinjects()
        {
            var assay = new AssaySequence("SU");
            var test = new SystemSuitabilityTest("Amount in range");
            assay.Method.SystemSuitabilityTests.Add(test);
            var dilutionFactor = new InjectionPropertiesInfoEntry
            {
                MappingName = "DilutionFactor",
                FieldStringValue = new StringValue(new TypeString(255)) { Value = "injection.dilution_factor*10" },
            };
            var dilution = new AutoDilutionAction(new InjectionPropertiesInfoCollection { dilutionFactor }, 2, true,
                AutoDilutionAction.DilutionTechnique.VialToVial);
            test.IRCStep.FailActions.Add(dilution);

            // Nothing is done when the test passes; when it fails the injection is reinjected at
            // most twice, diluted vial to vial by the factor's formula.
            Assert.Empty(test.IRCStep.PassActions);
            var ordered = (AutoDilutionAction)test.IRCStep.FailActions.Single();
            Assert.Equal(IRCActionType.AutoDilution, ordered.ActionType);
            var shown = ordered.DisplayProperties;
            Assert.Equal("injection.dilution_factor*10", ((IRCDisplayProperties)shown["DilutionFactor"]).ToString());
            Assert.Equal("VialToVial", shown[shown.Count - 1]);

            // A copy of the method orders the same.
            var copy = new ProcessingMethod(assay.Method, "Copy", assay.Sequence);
            var copied = (AutoDilutionAction)((SystemSuitabilityTest)copy.SystemSuitabilityTests.Single()).IRCStep.FailActions.Single();
            Assert.NotSame(ordered, copied);
            Assert.Equal(2, copied.MaxReinjections);
            Assert.True(copied.UseAutomaticMode);
            Assert.Equal(AutoDilutionAction.DilutionTechnique.VialToVial, copied.SelectedDilutionTechnique);
            Assert.Equal("injection.dilution_factor*10", copied.InjectionProperties.Single().FieldStringValue.Value);
        }
    }
}
