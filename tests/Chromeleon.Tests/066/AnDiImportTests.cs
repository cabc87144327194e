/*
 * Imports AIA netCDF files through the data importer. Each test instance gets its own temporary
 * folder and a service scope with the import add-in manager registered, and add-ins are
 * initialized before any import. The tests check three things: files are grouped in the import
 * form by their stored injection time, one file yields a sequence with one injection and signal,
 * and a non-netCDF file is refused with the converter's message.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.ImportService;
using Mivotor.Chromeleon.Data;
using Brimerel.DataImporter;
using Brimerel.DataImporter.ImportUI;
using Chromeleon.Tests.DataImport;
using Mivotor.Chromeleon.Common;
using Xunit;

namespace Chromeleon.Tests.AnDiImport
{
    public class AnDiImportTests : IDisposable
    {
        /// <summary>
        /// The GUID makes the folder unique, so parallel or repeated runs never share files;
        /// Dispose deletes it recursively.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "import-066-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();

        public AnDiImportTests()
        {
            Directory.CreateDirectory(m_Folder);
            m_Services.AddService(new ImportAddinManager());
            // The add-in manager is registered in the scope first, so it can be found when the
            // add-ins are initialized.
            DataImporterApplication.InitializeAddins();
        }

        public void Dispose()
        {
            m_Services.Dispose();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// AIA files added together are grouped by folder into one sequence, ordered by the injection
        /// time each file holds (read through the converter to GAML), not by their names.
        /// </summary>
        [Fact]
        public void FilesOfAFolderAreGroupedInTheOrderOfTheirInjections()
        {
            string later = Path.Combine(m_Folder, "a.cdf");
            string earlier = Path.Combine(m_Folder, "b.cdf");
            ImportTestFiles.WriteAia(later, "Second", "20240102113000+0100");
            // File "a" is written with the later injection time and "b" with the earlier one, so
            // name order and injection order disagree.
            ImportTestFiles.WriteAia(earlier, "First", "20240102103000+0100");

            using (var form = new ImportForm(new Uri("chrom://localhost/Vault/Import"), new[] { later, earlier }))
            {
                form.Show();
                Application.DoEvents();
                GroupNode group = Assert.Single(form.Nodes.OfType<GroupNode>());
                // "b" comes first although "a" sorts first by name, which shows that the order
                // comes from the injection time read out of each file.
                Assert.Equal(new[] { "b", "a" }, group.Nodes.Cast<GroupedFileNode>().Select(node => node.Name));
                form.Close();
            }
        }

        /// <summary>An AIA file becomes a sequence with its injection and the chromatogram as a signal.</summary>
        [Fact]
        public void AiaFileIsImportedAsSequenceWithInjectionAndSignal()
        {
            string file = Path.Combine(m_Folder, "run1.cdf");
            ImportTestFiles.WriteAia(file);
            using (var vault = new ImportVault())
            {
                ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                var results = Brimerel.DataImport.Utilities.Common.Extensions.ImportTaskExtensions.Run(task);

                Assert.Single(results);
                var injection = Assert.Single(vault.ImportedSequence().Injections.Cast<IInjection>());
                Assert.Equal(ImportTestFiles.SampleName, injection.Name);
                Assert.Equal(ImportTestFiles.Position, injection.Position.Value);
                Assert.Equal(ImportTestFiles.Injected, injection.InjectTime.Value);
                var signal = Assert.Single(injection.Signals.Cast<ISignal>());
                // X values are rounded to six places so that floating-point error from converting
                // the time axis does not fail an exact comparison.
                Assert.Equal(ImportTestFiles.Times, signal.SignalReader.Select(p => Math.Round(p.X, 6)));
                Assert.Equal(ImportTestFiles.Values, signal.SignalReader.Select(p => p.Y));
            }
        }

        /// <summary>A file that is no AIA file is refused with the converter's message.</summary>
        [Fact]
        public void FileOfAnotherFormatIsRefusedWithTheConverterMessage()
        {
            string file = Path.Combine(m_Folder, "notes.cdf");
            File.WriteAllText(file, "not netCDF");
            var messages = new System.Collections.Generic.List<string>();
            EventHandler<ImportEventArgs> record = (sender, e) => messages.Add(e.Message);
            // ImportEvent is static, so the handler is removed in finally; otherwise it would keep
            // recording messages from later tests.
            ImportHelper.ImportEvent += record;
            try
            {
                using (var vault = new ImportVault())
                {
                    ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                    // A refused file produces no results rather than an exception; its only trace
                    // is the event message checked below.
                    Assert.Empty(Brimerel.DataImport.Utilities.Common.Extensions.ImportTaskExtensions.Run(task));
                }
            }
            finally
            {
                ImportHelper.ImportEvent -= record;
            }
            // The message wraps the converter's own text, which names the file, in the importer's
            // "to GAML format failed" sentence.
            Assert.Equal("Converting file \"" + file + "\" to GAML format failed. notes.cdf is not a netCDF file.", Assert.Single(messages));
        }
    }
}
