/*
 * Loads a GAML file straight through GamlFile, without the import task, and checks the sequence it
 * builds. Name, position, type and injection time of the injection must match the values
 * ImportTestFiles wrote, and the trace's times are expected in minutes.
 */
using System;
using System.IO;
using System.Linq;
using Brimerel.DataImport.GamlShared;
using Chromeleon.Tests.DataImport;
using Mivotor.Chromeleon.Data;
using Xunit;

namespace Chromeleon.Tests.DataImportUtilities
{
    public class GamlSignalTests
    {
        /// <summary>A GAML trace becomes a signal of its experiment's injection, its times (seconds) in minutes.</summary>
        [Fact]
        public void GamlTraceBecomesASignalInMinutes()
        {
            string file = Path.Combine(Path.GetTempPath(), "import-071-" + Guid.NewGuid().ToString("N") + ".gaml");
            ImportTestFiles.WriteGaml(file);
            // An ImportVault is opened around the load, and it is disposed once the assertions are
            // done.
            using (new ImportVault())
            {
                ISequence sequence = GamlFile.Load(file).Sequence;

                IInjection injection = Assert.Single(sequence.Injections.Cast<IInjection>());
                Assert.Equal(ImportTestFiles.SampleName, injection.Name);
                Assert.Equal(ImportTestFiles.Position, injection.Position.Value);
                Assert.Equal((double)SampleType.Blank, injection.Type.Value);
                Assert.Equal(ImportTestFiles.Injected, injection.InjectTime.Value);
                ISignal signal = Assert.Single(injection.Signals.Cast<ISignal>());
                Assert.Equal("UV 254", signal.Name);
                // Times are rounded to six places because converting seconds to minutes can leave
                // floating-point remainders.
                Assert.Equal(ImportTestFiles.Times, signal.SignalReader.Select(p => Math.Round(p.X, 6)));
                Assert.Equal(ImportTestFiles.Values, signal.SignalReader.Select(p => p.Y));
            }
            // The file lies in the shared temporary folder, so the test deletes it itself; an
            // assertion failure above skips this deletion.
            File.Delete(file);
        }
    }
}
