#if DATA_IMPORT_IN_BUILD // until 018, 071, 007 and the import plug-ins are in the solution and referenced here
using System;
using System.IO;
using System.Linq;
using Brimerel.DataImport.GamlShared;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter;
using Chromeleon.Tests.DataImport;
using Mivotor.Chromeleon.Data;
using Xunit;

namespace Chromeleon.Tests.DataImportUtilities
{
    public class ImportUtilitiesTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "import-071-" + Guid.NewGuid().ToString("N"));

        public ImportUtilitiesTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// The plug-ins register their file types in their add-in descriptions; the importer finds them
        /// (as it starts) and picks a plug-in by a file's extension, whatever its case.
        /// </summary>
        [Fact]
        public void PluginsAreFoundWithTheFileTypesTheirDescriptionsRegister()
        {
            DataImporterApplication.InitializeAddins();
            var plugins = new ImportAddinManager().GetImportPlugins().ToList();

            IImportPluginInfo anDi = plugins.Single(p => p.Id == "AnDiImporter");
            Assert.Equal(new[] { "*.cdf" }, anDi.Extensions);
            Assert.True(anDi.CanImport(Path.Combine(m_Folder, "RUN1.CDF")));
            Assert.False(anDi.CanImport(Path.Combine(m_Folder, "run1.raw")));
            Assert.Equal(new[] { "XcaliburRawImporter" }, plugins.Where(p => p.CanImport("run1.raw")).Select(p => p.Id));
            Assert.Contains("|*.cdf|", ImportHelper.CreateFilter(plugins, true));
        }

        /// <summary>A GAML trace becomes a signal of its experiment's injection, its times (seconds) in minutes.</summary>
        [Fact]
        public void GamlTraceBecomesASignalInMinutes()
        {
            string file = Path.Combine(m_Folder, "run1.gaml");
            ImportTestFiles.WriteGaml(file);

            ISequence sequence = GamlFile.Load(file).Sequence;

            IInjection injection = Assert.Single(sequence.Injections);
            Assert.Equal(ImportTestFiles.SampleName, injection.Name);
            Assert.Equal(ImportTestFiles.Position, injection.Position.Value);
            Assert.Equal((double)SampleType.Blank, injection.Type.Value);
            Assert.Equal(ImportTestFiles.Injected, injection.InjectTime.Value);
            ISignal signal = Assert.Single(injection.Signals);
            Assert.Equal("UV 254", signal.Name);
            var points = signal.SignalReader.ToList();
            Assert.Equal(ImportTestFiles.Times, points.Select(p => Math.Round(p.X, 6)));
            Assert.Equal(ImportTestFiles.Values, points.Select(p => p.Y));
        }
    }
}
#endif
