/*
 * Verifies that a headspace method with progressive incubation takes its script name from working
 * mode and incubation mode. It also checks the parameter dictionary handed to the instrument:
 * times come out as doubles, the headspace sample volume carries the unit mL, and the selected
 * injector port's module address is passed as a reference value.
 */
using System.Collections.Generic;
using Brimerel.TriPlusII.DataObjects;
using Xunit;

namespace Brimerel.TriPlusII.Common.Tests
{
    public class MethodDataDefinitionTests
    {
        [Fact]
        public void ProgressiveHeadspaceMethodNamesItsScriptAndGivesTheParametersTheInstrumentReads()
        {
            var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace, IncubationMode = eIncubationMode.Progressive };
            method.IncubationTime = 10;
            method.ProgressiveIncubationTime = 2;
            method.FirstInjectorData.HSSampleVolume = 1.5;
            method.FirstInjectorData.InjectorPort = eInjectionPort.Injector_B;
            // The injector parameter must carry this address because the method selects Injector_B
            // as its port.
            method.MethodObjects.InjectorPortB_Module.Address = "pal://system/GC%20Inj2";

            IDictionary<string, DataValue> parameters = method.GetMethodParameters();

            Assert.Equal("Headspace_Enrichment_Progressive", method.GetScripName());
            Assert.False(method.IsCustomMethod());
            Assert.Equal(10.0, parameters["incubationTime"].Value);
            Assert.Equal(2.0, parameters["progressiveTime"].Value);
            Assert.Equal(1.5, parameters["sampleVolume"].Value);
            Assert.Equal("mL", parameters["sampleVolume"].Unit);
            Assert.Equal("pal://system/GC%20Inj2", parameters["injector"].Value);
            Assert.True(parameters["injector"].IsReferenceType);
            // No sampleDelta entry is produced for this configuration.
            Assert.False(parameters.ContainsKey("sampleDelta"));
        }
    }
}
