/*
 * Imports a .cmbx archive through the archive import plug-in. BackUpSequence first creates a
 * sequence with one injection and signal in the test vault, then backs it up to a file. The tests
 * import that file and check that the restored sequence lands in the target folder with its
 * injection and signal values. They also check that two archives imported together each yield
 * exactly one result.
 */
using System;
using System.IO;
using System.Linq;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.Common.Extensions;
using Brimerel.DataImport.Utilities.ImportService;
using Brimerel.DataImporter;
using Chromeleon.Tests.DataImport;
using Mivotor.BackupRestore.Engine;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using Xunit;

namespace Chromeleon.Tests.ChromeleonImport
{
    /// <summary>The data importer imports a Chromeleon archive (.cmbx) through the Chromeleon import plug-in.</summary>
    public class ChromeleonImportTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "import-069-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceLocatorScope m_Services = new ServiceLocatorScope();

        public ChromeleonImportTests()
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

        /// <summary>A sequence "Run 1" with the injection "Std 1" and its signal, in the vault's root, backed up to an archive.</summary>
        private string BackUpSequence(ImportVault vault)
        {
            Uri sequenceUrl;
            // The sequence, injection and signal are created inside one cache transaction, and
            // only Complete makes them part of the vault. The URL is read after Complete, for the
            // backup to use.
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(vault.FolderUrl.GetDataVaultUrl()));
                var injection = new Injection(ImportTestFiles.SampleName, sequence);
                var points = new DataPointList();
                for (int i = 0; i < ImportTestFiles.Times.Length; i++)
                    points.Add(new DataPoint(ImportTestFiles.Times[i], ImportTestFiles.Values[i]));
                // The signal registers itself with the injection through its constructor, so the
                // new object needs no variable.
                new Signal(new NativeSignalReader(points, new SignalMetadata
                {
                    ChannelName = "UV_VIS_1", TimeAxis = new Axis("min", "Time"), SignalAxis = new Axis("mAU", "Absorbance"),
                    DetectorDevice = "UV", Label = string.Empty, DriverId = string.Empty, User = string.Empty, IsFinished = true, IsContinuous = true,
                }), injection);
                scope.Complete();
                sequenceUrl = sequence.Url;
            }

            string file = Path.Combine(m_Folder, "run1.cmbx");
            using (var backup = Backup.GetBackupEngine(true))
            {
                // With async false, Start returns only when the archive is written, so the file
                // can be imported right after the engine is disposed.
                backup.Start(new[] { sequenceUrl }, file, async: false);
            }
            return file;
        }

        [Fact]
        public void ArchiveIsRestoredIntoTheFolderItIsImportedInto()
        {
            using (var vault = new ImportVault())
            {
                string file = BackUpSequence(vault);
                ImportTask task = Assert.Single(ImporterTests.ImportTasks(vault.FolderUrl, file));
                Assert.Equal("ChromeleonImporter", task.Plugin.Id);
                var result = Assert.Single(task.Run());

                ISequence sequence = vault.ImportedSequence();
                // The result's location must be the restored sequence itself, not the folder it
                // was imported into.
                Assert.Equal(sequence.Url, result.Location);
                Assert.Equal("Run 1", sequence.Name);
                IInjection injection = Assert.Single(sequence.Injections.Cast<IInjection>());
                Assert.Equal(ImportTestFiles.SampleName, injection.Name);
                Assert.Equal(ImportTestFiles.Values, injection.Signals.Values.Single().SignalReader.Select(p => p.Y));
            }
        }

        /// <summary>
        /// Two archives imported together are restored one after the other by the same plug-in, and
        /// each import gives only the items of its own archive.
        /// </summary>
        [Fact]
        public void EachOfTwoArchivesGivesOnlyItsOwnItems()
        {
            using (var vault = new ImportVault())
            {
                string first = BackUpSequence(vault);
                string second = Path.Combine(m_Folder, "run2.cmbx");
                // The copy holds the same sequence, so each archive restores the same items. The
                // test expects each task still to report exactly one result, its own, not the
                // items restored by the other task.
                File.Copy(first, second);
                var tasks = ImporterTests.ImportTasks(vault.FolderUrl, first, second);
                Assert.Equal(2, tasks.Count);

                foreach (ImportTask task in tasks)
                    Assert.Single(task.Run());
            }
        }
    }
}
