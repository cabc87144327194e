/*
 * Imports raw files, directly or through a sequence file, with the data importer. Each test
 * instance uses its own temporary folder, registers the import add-in manager and initializes
 * add-ins. A raw file must become one finished injection with two UV channel signals. A sequence
 * row that names a text file must be reported through ImportEvent with the plug-in's message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.Common.Extensions;
using Brimerel.DataImport.Utilities.ImportService;
using Brimerel.DataImporter;
using Chromeleon.Tests.DataImport;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Xunit;

namespace Chromeleon.Tests.XcaliburImport
{
    public class XcaliburImportTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "import-072-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();

        public XcaliburImportTests()
        {
            Directory.CreateDirectory(m_Folder);
            m_Services.AddService(new ImportAddinManager());
            DataImporterApplication.InitializeAddins();
        }

        public void Dispose()
        {
            m_Services.Dispose();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// A raw file becomes a sequence with one finished injection (sample name, vial and type of the
        /// file's sample) and a signal a UV channel that holds data.
        /// </summary>
        [Fact]
        public void RawFileIsImportedAsInjectionWithASignalAUvChannel()
        {
            string file = Path.Combine(m_Folder, "run1.raw");
            ImportTestFiles.WriteRaw(file);
            using (var vault = new ImportVault())
            {
                ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                Assert.Single(task.Run());

                IInjection injection = Assert.Single(vault.ImportedSequence().Injections.Cast<IInjection>());
                Assert.Equal(ImportTestFiles.SampleName, injection.Name);
                Assert.Equal(ImportTestFiles.Position, injection.Position.Value);
                Assert.Equal((double)SampleType.Blank, injection.Type.Value);
                Assert.Equal((double)InjectionStatus.Finished, injection.Status.Value);
                // Both UV channels are imported, named by channel number in file order. Only the
                // first is checked against the written values.
                Assert.Equal(new[] { "UV - Channel 1", "UV - Channel 2" }, injection.Signals.Cast<ISignal>().Select(s => s.Name));
                Assert.Equal(ImportTestFiles.Values, injection.Signals.Cast<ISignal>().First().SignalReader.Select(p => p.Y));
                // Unlike the other import tests, times are compared without rounding, so they must
                // come back exactly as written.
                Assert.Equal(ImportTestFiles.Times, injection.Signals.Cast<ISignal>().First().SignalReader.Select(p => p.X));
            }
        }

        /// <summary>A sequence whose row names a file that is no raw file is refused with the plug-in's message.</summary>
        [Fact]
        public void RawFileOfAnotherFormatIsRefusedWithThePluginMessage()
        {
            string raw = Path.Combine(m_Folder, "run1.raw");
            File.WriteAllText(raw, "not a raw file");
            string sequence = Path.Combine(m_Folder, "batch.sld");
            // The sequence row names "run1" without an extension, and the test expects it to
            // resolve to run1.raw in the same folder.
            ImportTestFiles.WriteSequence(sequence, "run1");
            var messages = new List<string>();
            EventHandler<ImportEventArgs> record = (sender, e) => messages.Add(e.Message);
            ImportHelper.ImportEvent += record;
            try
            {
                using (var vault = new ImportVault())
                {
                    ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, sequence));
                    // Run's result is not checked here; a failing raw file is expected to be
                    // reported only through the one event message below.
                    task.Run();
                }
            }
            finally
            {
                ImportHelper.ImportEvent -= record;
            }
            // The message includes the full path of the raw file, not just the name in the
            // sequence row.
            Assert.Equal("Unable to open raw file " + raw + ". Raw file may not have been closed correctly.", Assert.Single(messages));
        }
    }
}
