using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Processing.Tests;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    /// <summary>The MS settings of a component of a processing method, read by a report formula.</summary>
    [Collection(AssaySequence.Collection)]
    public class ComponentReportObjectTests
    {
        /// <summary>
        /// A component of a processing method without an injection (a report on the method) gives
        /// its MS detection parameters with neither a chromatogram nor a peak.
        /// </summary>
        [Fact]
        public void TheMsDetectionParametersOfAComponentWithoutAnInjection_AreGiven()
        {
            IComponent component = new AssaySequence("S").Method.Components.CreateComponent("Sodium");

            ReportValue value = new ComponentReportObject(component, null).GetValue("msDet", ReportVariableArguments.Empty);

            Assert.False(value.IsError);
        }

        /// <summary>The individual MS detection settings read without an argument give the default trace, as msDet does.</summary>
        [Fact]
        public void TheIndividualMsDetectionSettingsWithoutAnArgument_AreGiven()
        {
            IComponent component = new AssaySequence("S").Method.Components.CreateComponent("Sodium");

            ReportValue value = new ComponentReportObject(component, null).GetValue("indvMsDet", ReportVariableArguments.Empty);

            Assert.False(value.IsError);
        }
    }
}
