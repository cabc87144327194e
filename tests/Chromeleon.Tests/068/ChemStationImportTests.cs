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

namespace Chromeleon.Tests.ChemStationImport
{
    public class ChemStationImportTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "import-068-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();

        public ChemStationImportTests()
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
        /// A ChemStation signal file becomes a sequence with an injection of the sample and run date
        /// its header holds, and the file's points (times in minutes, values times the file's factor)
        /// as a signal of the channel the file is named by.
        /// </summary>
        [Fact]
        public void SignalFileIsImportedAsSequenceWithInjectionAndSignal()
        {
            string file = Path.Combine(m_Folder, "DAD1A.ch");
            ImportTestFiles.WriteChemStationSignal(file);
            using (var vault = new ImportVault())
            {
                ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                Assert.Single(task.Run());

                ISequence sequence = vault.ImportedSequence();
                Assert.Equal("DAD1A", sequence.Name);
                IInjection injection = Assert.Single(sequence.Injections.Cast<IInjection>());
                Assert.Equal(ImportTestFiles.SampleName, injection.Name);
                Assert.Equal(new DateTimeOffset(ImportTestFiles.Injected.DateTime), injection.InjectTime.Value);
                Assert.Equal((double)InjectionStatus.Finished, injection.Status.Value);
                ISignal signal = Assert.Single(injection.Signals.Cast<ISignal>());
                Assert.Equal("DAD1A", signal.Name);
                Assert.Equal(ImportTestFiles.Times, signal.SignalReader.Select(p => Math.Round(p.X, 6)));
                Assert.Equal(ImportTestFiles.Values, signal.SignalReader.Select(p => p.Y));
            }
        }

        /// <summary>
        /// Sequence folders of the same name in two folders given to the importer stay two sequences,
        /// each with the sample folders of its own folder.
        /// </summary>
        [Fact]
        public void SequenceFoldersOfOneNameInTwoFoldersGiveATaskEach()
        {
            string[] folders = new[] { "A", "B" }.Select(f => Path.Combine(m_Folder, f)).ToArray();
            foreach (string folder in folders)
            {
                string sample = Path.Combine(folder, "Seq", "S1.D");
                Directory.CreateDirectory(sample);
                ImportTestFiles.WriteChemStationSignal(Path.Combine(sample, "DAD1A.ch"));
            }

            var tasks = ImporterTests.ImportTasks(new Uri("chrom://localhost/Vault/Import"), folders);

            Assert.Equal(2, tasks.Count);
            Assert.All(tasks, task => Assert.Equal("Seq", task.Name));
            Assert.Equal(folders, tasks.Select(task => Assert.Single(task.Files).Directory.Parent.Parent.FullName).OrderBy(f => f));
        }

        /// <summary>
        /// A method folder given for sample folders is a method (*.M) folder only when its path ends in
        /// ".M": a project folder such as "Lab.Methods" without a method folder in it gives no method,
        /// and the samples are imported without one.
        /// </summary>
        [Fact]
        public void ProjectFolderWithADotMInItsNameIsNoMethodFolder()
        {
            string[] files = new[] { "S1.D", "S2.D" }.Select(f => Path.Combine(m_Folder, "Seq", f, "DAD1A.ch")).ToArray();
            foreach (string file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                ImportTestFiles.WriteChemStationSignal(file);
            }
            string project = Path.Combine(m_Folder, "Lab.Methods");
            Directory.CreateDirectory(project);
            using (var vault = new ImportVault())
            {
                IImportPluginInfo plugin = new ImportAddinManager().GetImportPlugins().Single(p => p.Id == "ChemStationImporter");
                var task = new ImportTask(files.Select(f => new FileInfo(f)), vault.FolderUrl, plugin, "Seq", project, null, null);
                Assert.Single(task.Run());

                ISequence sequence = vault.ImportedSequence();
                Assert.Equal(2, sequence.Injections.Count);
                Assert.All(sequence.Injections.Cast<IInjection>(), injection => Assert.Null(injection.ProcessingMethod));
            }
        }

        /// <summary>A file that is no ChemStation signal file is refused with the plug-in's message.</summary>
        [Fact]
        public void FileOfAnotherFormatIsRefusedWithThePluginMessage()
        {
            string file = Path.Combine(m_Folder, "notes.ch");
            File.WriteAllText(file, "not a signal");
            using (var vault = new ImportVault())
            {
                ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                var error = Assert.Throws<InvalidDataException>(() => task.Run());
                Assert.Equal("notes.ch is not a ChemStation signal file.", error.Message);
            }
        }
    }
}
