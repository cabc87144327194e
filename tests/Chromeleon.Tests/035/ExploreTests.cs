using System;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    public class ExploreTests
    {
        private readonly ITestOutputHelper m_Out;
        public ExploreTests(ITestOutputHelper output) { m_Out = output; }

        [Fact]
        public void Explore()
        {
            Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.SetUnitTestUserMode(false, new Mivotor.Chromeleon.Common.UserManagement.Data.UserDatabasePolicies());
            ISequence sequence;
            sequence = new Sequence("Assay");
            m_Out.WriteLine("seq ok");
            var method = new ProcessingMethod("PM", sequence);
            m_Out.WriteLine("pm ok");
            for (int i = 0; i < 4; i++)
            {
                var injection = new Injection("I" + i, sequence);
                injection.Type.Value = i % 2 == 0 ? InjectionType.Standard : InjectionType.Unknown;
                injection.ProcessingMethodName.Value = "PM";
            }
            m_Out.WriteLine(string.Join(",", sequence.Injections.Cast<IInjection>().Select(i => i.Name + ":" + i.Type.Value + ":" + i.ProcessingMethodName.Value)));
            m_Out.WriteLine(string.Join(",", sequence.ProcessingMethods.Cast<IProcessingMethod>().Select(m => m.Name + " " + m.GetType())));
            var unknown = sequence.Injections[1];
            var sel = Calibration.GetCalibrationSelector(CalibrationMode.Bracketing).SelectInjections(unknown);
            m_Out.WriteLine(string.Join(",", sel.Select(i => i.Name)));
            m_Out.WriteLine("settings " + string.Join(",", method.Calibration.GenerateCalibrationSettings(unknown).Select(s => s.Injection.Name)));
            Assert.True(false);
        }
    }
}
