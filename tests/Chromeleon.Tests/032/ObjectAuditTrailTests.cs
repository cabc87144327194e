/*
 * Drives an item's audit trail window and its binding list on a test vault. A sequence saved twice
 * shows versions 1 and 2, and restoring version 1 brings back its title and saves it. A folder's
 * trail numbers its entries 1 to n with no gaps or repeats, and the report button writes a
 * one-page PDF. The constructor opens one item cache for the whole test and gives the audit trail
 * singleton a view manager; `Dispose` closes views and frames before it clears the singleton and
 * disposes the cache and the vault. A UI timer answers each modal dialog while the test's click is
 * blocked inside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Record = Syncfusion.Grouping.Record;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Xunit;

namespace Mivotor.ObjectAuditTrail.Tests
{
    /// <summary>
    /// The audit trail window of an item (032) on a data vault of the tests (018's DataVault), opened through
    /// <see cref="ObjectAudittrail"/> with the view manager the shell (005) hands it (under xvfb).
    /// </summary>
    public class ObjectAuditTrailTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();
        /// <summary>
        /// Kept so the restore test can make this cache current again after opening a second one,
        /// and so that `Dispose` can close it.
        /// </summary>
        private readonly ItemCache m_Cache;

        public ObjectAuditTrailTests()
        {
            m_Cache = m_Vault.OpenCache();
            // as 005's InstanceController does at start-up
            ObjectAudittrail.Instance.Initialize(new ObjectAudittrailViewManager());
        }

        public void Dispose()
        {
            // Views and frames are closed while the singleton still has its view manager and the
            // cache is still open.
            ObjectAudittrail.Instance.CloseAllOpenViews();
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            ObjectAudittrail.Instance.Initialize(null);
            m_Cache.Dispose();
            m_Vault.Dispose();
        }

        /// <summary>
        /// Yields every descendant depth first, each control before its children. The parent itself
        /// is not included.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        /// <summary>Clicks OK on the first dialog of the class named that opens, while the caller waits for it.</summary>
        private static void ConfirmWhenShown(string dialogClass)
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps running inside the modal
            // loop of the dialog it waits for. The dialog is found by being visible and by its
            // type name.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && form.GetType().Name == dialogClass);
                if (dialog == null)
                    return;
                // The timer is disposed before the click, so OK is clicked only once. The dialog's
                // `AcceptButton` must be a `Button` for the cast to succeed.
                timer.Dispose();
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
        }

        /// <summary>Opens the audit trail window of a sequence saved with the title "First", then changed to "Second", once it lists its entries.</summary>
        private Form OpenAuditTrailOfAChangedSequence(out Uri url, out GridGroupingControl grid)
        {
            // Two separate transactions save the sequence twice, once with each title, which gives
            // it two versions in the trail.
            using (var scope = new CacheTransactionScope())
            {
                var created = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url)) { Title = "First" };
                new Injection("Blank", created);
                scope.Complete();
                url = created.Url;
            }
            using (var scope = new CacheTransactionScope())
            {
                ItemCache.GetItem<ISequence>(url).Title = "Second";
                scope.Complete();
            }
            // Checks that the second save took effect before the window is opened.
            Assert.Equal("Second", ItemCache.GetItem<ISequence>(url).Title);

            var window = (Form)ObjectAudittrail.Instance.OpenObjectAudittrail(url);
            Assert.NotNull(window);
            grid = All(window).OfType<GridGroupingControl>().Single();
            // Pumps messages up to 100 times at 50 ms each, about 5 seconds, until the grid has a
            // record. If none arrives, the window is returned anyway and the caller's assertions
            // fail.
            for (int i = 0; i < 100 && grid.Table.Records.Count == 0; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            return window;
        }

        private static ToolStripItem ToolStripItem(Form window, string name)
        {
            // `Single` requires exactly one item with that name across all tool strips of the
            // window, and throws otherwise.
            return All(window).OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()).Single(item => item.Name == name);
        }

        [Fact]
        public void TheAuditTrailOfAChangedSequenceListsItsVersionsAndRestoresTheOlderOne()
        {
            Uri url;
            GridGroupingControl grid;
            Form window = OpenAuditTrailOfAChangedSequence(out url, out grid);
            var sequence = ItemCache.GetItem<ISequence>(url);

            // `records` and `items` share the same order, so an index from `FindIndex` on `items`
            // picks the matching grid record.
            List<Record> records = grid.Table.Records.Cast<Record>().ToList();
            List<AuditTrailBindingItem> items = records.Select(record => (AuditTrailBindingItem)record.GetData()).ToList();
            // Only the sequence's own entries, named "Run 1", are kept. Their distinct versions,
            // sorted, must be exactly 1 and 2.
            Assert.Equal(new[] { 1, 2 }, items.Where(item => item.DisplayName == "Run 1").Select(item => item.Version).Distinct().OrderBy(v => v));

            // the older version selected, then Restore, confirmed (the whole sequence)
            Record older = records[items.FindIndex(item => item.DisplayName == "Run 1" && item.Version == 1)];
            grid.Table.SelectedRecords.Add(older);
            ToolStripItem restore = ToolStripItem(window, "m_ToolStripButtonRestore");
            Assert.True(restore.Enabled);
            // The timer is armed before the click, because `PerformClick` blocks while the
            // confirmation dialog is shown modally.
            ConfirmWhenShown("RevertSequence");
            restore.PerformClick();

            // the sequence holds the older version's data, shown in its window, and saved there another client reads it
            Assert.Equal("First", sequence.Title);
            // The restored sequence is open in a frame, and saving it must report success before a
            // second cache reads the title back.
            Assert.NotNull(FrameManager.FindFrameOfItem(sequence));
            Assert.True(sequence.GetTxContext().DoSaveAll(false, null));
            using (m_Vault.OpenCache())
            {
                Assert.Equal("First", ItemCache.GetItem<ISequence>(url).Title);
            }
            // Makes the test's own cache current again after the read-back cache above.
            ItemCache.Current = m_Cache;
        }

        [Fact]
        public void TheAuditTrailOfAFolderWithItsSubfolders_NumbersEachEntryOnce()
        {
            Uri url;
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                new Injection("Blank", new Sequence("Run 1", folder) { Title = "First" });
                new Injection("Standard", new Sequence("Run 2", folder) { Title = "First" });
                scope.Complete();
                url = folder.Url;
            }
            // each sequence saved again, so that it has two versions
            IFolder samples = ItemCache.GetItem<IFolder>(url);
            // Both sequences are renamed in a single second transaction.
            using (var scope = new CacheTransactionScope())
            {
                foreach (ISequence sequence in samples.Children.OfType<ISequence>())
                    sequence.Title = "Second";
                scope.Complete();
            }

            var list = new AuditTrailBindingList(samples);
            Assert.True(list.Initialize(true));

            Assert.NotEmpty(list);
            // Sorted, the numbers must equal 1..Count. With 5 entries, for example, they must be
            // 1, 2, 3, 4, 5, so any duplicate or gap fails.
            Assert.Equal(Enumerable.Range(1, list.Count), list.Select(item => item.Number).OrderBy(number => number));
        }

        [Fact]
        public void TheAuditTrailReportOfAChangedSequenceWritesAPdf()
        {
            Form window = OpenAuditTrailOfAChangedSequence(out _, out _);
            // Report files that already exist are listed first, so that `Except` below leaves only
            // the new one. `Assert.Single` fails if there is none, or more than one.
            string[] before = Directory.GetFiles(Path.GetTempPath(), "AuditTrail_*.pdf");

            // Report, its options confirmed as they stand
            ConfirmWhenShown("AuditTrailReportOptionsForm");
            ToolStripItem(window, "m_ToolStripButtonShowReport").PerformClick();

            string file = Assert.Single(Directory.GetFiles(Path.GetTempPath(), "AuditTrail_*.pdf").Except(before));
            try
            {
                // The file is opened read-only for import. The `finally` block deletes it even
                // when an assertion fails.
                using (PdfDocument pdf = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                {
                    Assert.Equal("Audit Trail", pdf.Info.Title);
                    Assert.Equal(1, pdf.PageCount);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
