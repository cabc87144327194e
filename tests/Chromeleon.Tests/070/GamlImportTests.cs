/*
 * Imports GAML files through the data importer. Each test instance sets up its own temporary
 * folder, registers the import add-in manager and initializes add-ins, then runs the single import
 * task into an ImportVault. A valid file must become a sequence with one injection and its signal,
 * and a non-GAML XML file must be refused with the reader's message.
 */
using System;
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

namespace Chromeleon.Tests.GamlImport
{
    public class GamlImportTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "import-070-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();

        public GamlImportTests()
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

        /// <summary>A GAML file becomes a sequence with the experiment's injection and its trace as a signal.</summary>
        [Fact]
        public void GamlFileIsImportedAsSequenceWithInjectionAndSignal()
        {
            string file = Path.Combine(m_Folder, "run1.gaml");
            ImportTestFiles.WriteGaml(file);
            using (var vault = new ImportVault())
            {
                ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                Assert.Single(task.Run());

                ISequence sequence = vault.ImportedSequence();
                // The sequence is named from the file name without its extension, "run1".
                Assert.Equal("run1", sequence.Name);
                IInjection injection = Assert.Single(sequence.Injections.Cast<IInjection>());
                Assert.Equal(ImportTestFiles.SampleName, injection.Name);
                // The injection's type is expected as Blank, as read from the file that
                // ImportTestFiles writes.
                Assert.Equal((double)SampleType.Blank, injection.Type.Value);
                ISignal signal = Assert.Single(injection.Signals.Cast<ISignal>());
                Assert.Equal(ImportTestFiles.Values, signal.SignalReader.Select(p => p.Y));
            }
        }

        /// <summary>A file that is no GAML document is refused with the GAML reader's message.</summary>
        [Fact]
        public void FileOfAnotherFormatIsRefusedWithTheReaderMessage()
        {
            string file = Path.Combine(m_Folder, "notes.gaml");
            // The file is well-formed XML, so only the GAML check refuses it. That refusal is an
            // InvalidDataException thrown from Run, not an event message.
            File.WriteAllText(file, "<Notes/>");
            using (var vault = new ImportVault())
            {
                ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                var error = Assert.Throws<InvalidDataException>(() => task.Run());
                Assert.Equal("notes.gaml is not a GAML file.", error.Message);
            }
        }
    }
}
