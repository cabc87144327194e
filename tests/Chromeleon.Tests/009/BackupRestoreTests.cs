/*
 * Builds a small tree of folder, sequence, injections and signals in a test data vault. The backup
 * engine writes it to an archive, and the restore engine reads it back into another folder, into
 * memory, or over the original. Every vault access is wrapped in OpenCache, and each read after a
 * change opens a new cache so it sees the stored state. Changes are made inside a
 * CacheTransactionScope that is completed before disposal. Engine failures are caught through the
 * ErrorOccurred event and asserted absent, except where an error is the expected outcome.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Mivotor.BackupRestore.Engine;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.RawData;
using Xunit;

namespace Mivotor.BackupRestore.Engine.Tests
{
    /// <summary>
    /// The backup engine writes a folder of the test vault to a .cmbx archive; the restore engine
    /// restores it into another folder of the vault.
    /// </summary>
    public class BackupRestoreTests : IDisposable
    {
        /// <summary>
        /// Y values of each signal. Standard stores them as they are and Blank stores each divided
        /// by 10, for example 10 → 1. X runs 0.1 * (i + 1), so 0.1 to 0.5.
        /// </summary>
        private static readonly double[] Values = { 1, 2, 10, 3, 1 };
        /// <summary>
        /// Holds the archives. The constructor creates it and Dispose deletes it recursively.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "009-" + Guid.NewGuid().ToString("N"));
        private readonly DataVault m_Vault = new DataVault();

        public BackupRestoreTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            // The vault is disposed before the folder holding the archives is deleted.
            m_Vault.Dispose();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>A folder "Samples" with the sequence "Run 1", its injections "Blank" and "Standard" each with a signal, and an empty folder "Target".</summary>
        private Uri CreateSamples()
        {
            // All items are created inside one open cache and one transaction scope, which is
            // completed before return.
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var vault = ItemCache.GetItem<IDataSource>(m_Vault.Url);
                var folder = new SubFolder("Samples", vault);
                var sequence = new Sequence("Run 1", folder);
                foreach (var name in new[] { "Blank", "Standard" })
                {
                    var injection = new Injection(name, sequence);
                    var points = new DataPointList();
                    for (int i = 0; i < Values.Length; i++)
                        points.Add(new DataPoint(0.1 * (i + 1), name == "Blank" ? Values[i] / 10 : Values[i]));
                    new Signal(new NativeSignalReader(points, new SignalMetadata
                    {
                        ChannelName = "UV_VIS_1",
                        TimeAxis = new Axis("min", "Time"),
                        SignalAxis = new Axis("mAU", "Absorbance"),
                        DetectorDevice = "UV",
                        Label = string.Empty,
                        DriverId = string.Empty,
                        User = string.Empty,
                        IsFinished = true,
                        IsContinuous = true,
                    }), injection);
                }
                new SubFolder("Target", vault);
                scope.Complete();
                // Only the Samples folder is returned for backup. Target is created empty in the
                // same scope as a restore destination.
                return folder.Url;
            }
        }

        private Uri TargetUrl
        {
            // The URL is built by appending "/Target" to the vault URL, matching the folder that
            // CreateSamples makes.
            get { return new Uri(m_Vault.Url + "/Target"); }
        }

        private string BackUp(Uri item)
        {
            string file = Path.Combine(m_Folder, "samples.cmbx");
            using (var backup = Backup.GetBackupEngine(true))
            {
                // The handler keeps only the last error. Asserting on its Exception means a
                // failure shows that exception.
                ErrorOccurredEventArgs error = null;
                backup.ErrorOccurred += (sender, e) => error = e;
                // async: false makes Start return only after the archive is written and any error
                // has been raised.
                backup.Start(new[] { item }, file, async: false);
                Assert.Null(error == null ? null : error.Exception);
            }
            return file;
        }

        private static void RestoreInto(string file, Uri folder, OverwriteActions overwrite)
        {
            using (var restore = Restore.GetRestoreEngine(file, true))
            {
                ErrorOccurredEventArgs error = null;
                restore.ErrorOccurred += (sender, e) => error = e;
                restore.Start(folder, new OverwriteOptions(overwrite, true), false);
                Assert.Null(error == null ? null : error.Exception);
            }
        }

        private static double[] Points(ISequence sequence, string injection)
        {
            // Finds the named injection and its single signal, then reads each point's Y from the
            // signal reader. Single throws if the name is absent or the injection has more than
            // one signal.
            return sequence.Injections.Cast<IInjection>().Single(i => i.Name == injection).Signals.Values.Single().SignalReader.Select(p => p.Y).ToArray();
        }

        [Fact]
        public void AFolderWithASequence_IsRestoredIntoAnotherFolder()
        {
            Uri samples = CreateSamples();
            string file = BackUp(samples);

            using (m_Vault.OpenCache())
            {
                // The restore runs inside its own cache. The check below opens a fresh cache to
                // read what was stored.
                RestoreInto(file, TargetUrl, OverwriteActions.Yes);
            }

            using (m_Vault.OpenCache())
            {
                var folder = ItemCache.GetItem<IParentItem>(TargetUrl).Children.OfType<ISubFolder>().Single();
                Assert.Equal("Samples", folder.Name);
                var sequence = folder.Children.OfType<ISequence>().Single();
                Assert.Equal("Run 1", sequence.Name);
                // Names are sorted, so the order in which injections come back does not matter.
                Assert.Equal(new[] { "Blank", "Standard" }, sequence.Injections.Cast<IDataItem>().Select(i => i.Name).OrderBy(n => n));
                Assert.Equal(Values, Points(sequence, "Standard"));
                Assert.Equal(Values.Select(v => v / 10), Points(sequence, "Blank"));
            }
        }

        /// <summary>An archive is read into a folder in memory, as the report template pickers load their templates.</summary>
        [Fact]
        public void AnArchive_IsRestoredIntoAFolderInMemory()
        {
            string file = BackUp(CreateSamples());

            using (m_Vault.OpenCache())
            using (var restore = Restore.GetRestoreEngine(file))
            {
                var root = new SubFolder("root");
                // RestoreToFolder exists only on RestoreV1, so IsType both checks the engine type
                // and gives access to it. root is not attached to the vault.
                Assert.IsType<RestoreV1>(restore).RestoreToFolder(root);

                var sequence = root.Children.OfType<ISubFolder>().Single(f => f.Name == "Samples").Children.OfType<ISequence>().Single();
                Assert.Equal(Values, Points(sequence, "Standard"));
            }
        }

        /// <summary>
        /// Restored where it was backed up from, the archive's sequence meets the changed one: "Yes"
        /// replaces it, "No" keeps it (the folder is kept either way).
        /// </summary>
        [Theory]
        [InlineData(OverwriteActions.Yes, "Blank")]
        [InlineData(OverwriteActions.No, "Blank 2")]
        public void ARestoreOverAnExistingSequence_FollowsTheOverwriteOption(OverwriteActions overwrite, string blankName)
        {
            Uri samples = CreateSamples();
            string file = BackUp(samples);
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = ItemCache.GetItem<IParentItem>(samples).Children.OfType<ISequence>().Single();
                // Blank is renamed after the backup, so restoring to the same place meets a
                // changed sequence. Yes replaces it and brings back "Blank"; No keeps "Blank 2".
                sequence.Injections.Cast<IInjection>().Single(i => i.Name == "Blank").Name = "Blank 2";
                scope.Complete();
            }

            using (m_Vault.OpenCache())
            {
                RestoreInto(file, m_Vault.Url, overwrite);
            }

            using (m_Vault.OpenCache())
            {
                var folder = ItemCache.GetItem<IParentItem>(m_Vault.Url).Children.OfType<ISubFolder>().Single(f => f.Name == "Samples");
                var sequence = folder.Children.OfType<ISequence>().Single();
                Assert.Equal(new[] { blankName, "Standard" }, sequence.Injections.Cast<IDataItem>().Select(i => i.Name).OrderBy(n => n));
            }
        }

        /// <summary>
        /// A version 6 archive (.cmb) is imported as 069's importer starts it: the engine gets the data vault name
        /// registry of the program's services and goes on to make the temporary version 6 data source, which stops
        /// where it copies its empty Access database template: that resource is not in the build.
        /// </summary>
        [Fact]
        public void AVersion6Archive_StopsAtTheMissingAccessDatabaseTemplate()
        {
            string archive = Path.Combine(m_Folder, "cmb");
            // The archive is built by hand: catalogue.xml at the root describes one sequence item,
            // and its folder under data holds sequence.xml. The tree is then zipped as assay.cmb.
            Directory.CreateDirectory(Path.Combine(archive, "data", "Project", "Assay.seq"));
            File.WriteAllText(Path.Combine(archive, "catalogue.xml"),
                @"<Archive Title='Assay' BackupDate='2009-04-01T10:00:00+02:00' Moniker='DIR::\Cm6Data\Project'>" +
                @"<Item Name='Assay.seq' Title='Assay' Moniker='SEQ::\Cm6Data\Project\Assay.seq' Path='Project\Assay.seq' OriginalSize='1' Type='cmDirType_SEQ'/></Archive>");
            File.WriteAllText(Path.Combine(archive, "data", "Project", "Assay.seq", "sequence.xml"), "<Sequence Title='Assay'><Sample RawID='1' Name='Blank'/></Sequence>");
            string file = Path.Combine(m_Folder, "assay.cmb");
            ZipFile.CreateFromDirectory(archive, file);

            using (m_Vault.OpenCache())
            using (var restore = Restore.GetRestoreEngine(file, true))
            {
                ErrorOccurredEventArgs error = null;
                restore.ErrorOccurred += (sender, e) => error = e;
                restore.Start(m_Vault.Url, new OverwriteOptions(OverwriteActions.Yes, true), false);

                // Here an error is the expected outcome. The engine reports "The import failed."
                // with an ArgumentNullException for parameter input, raised from
                // TemporaryChromeleon6DataSource.CopyResourceData.
                Assert.Equal("The import failed.", error.Message);
                Assert.Equal("input", Assert.IsType<ArgumentNullException>(error.Exception).ParamName);
                Assert.Contains("TemporaryChromeleon6DataSource.CopyResourceData", error.Exception.StackTrace);
            }
        }

        /// <summary>With "delete originals", an item the backup skipped (one in the recycle bin) is not deleted.</summary>
        [Fact]
        public void DeleteOriginals_KeepsAnItemTheBackupSkipped()
        {
            Uri samples = CreateSamples();
            Uri recycled;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var vault = ItemCache.GetItem<IDataSource>(m_Vault.Url);
                // The recycle bin folder is created first so that GetRecycleBinFolder has a parent
                // for "Old".
                RecycleBin.TryCreateRecycleBinFolder(vault);
                recycled = new SubFolder("Old", RecycleBin.GetRecycleBinFolder(vault)).Url;
                scope.Complete();
            }

            using (var backup = Backup.GetBackupEngine(true))
            {
                // Both URLs are backed up with IncludeAllData | DeleteOriginal, and no error
                // handler is attached.
                backup.Start(new[] { samples, recycled }, Path.Combine(m_Folder, "samples.cmbx"), options: BackupOptions.IncludeAllData | BackupOptions.DeleteOriginal, async: false);
            }

            using (m_Vault.OpenCache())
            {
                // The backed-up Samples folder is deleted, while the recycled folder is still
                // present.
                Assert.False(ItemCache.Exists(samples));
                Assert.True(ItemCache.Exists(recycled));
            }
        }
    }
}
