using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using LidorSystems.IntegralUI.Lists;
using Mivotor.BackupRestore.Engine;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Xunit;

namespace Mivotor.BackupRestore.UI.Tests
{
    /// <summary>
    /// The backup and the restore dialog (010) on a data vault of the tests (018's DataVault), driven through their own
    /// buttons as a user drives them (under xvfb). Their engines run as the program runs them, outside the unit test mode,
    /// on worker threads with item caches of their own.
    /// </summary>
    public class BackupRestoreDialogTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "010-" + Guid.NewGuid().ToString("N"));
        private readonly DataVault m_Vault = new DataVault();

        public BackupRestoreDialogTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            m_Vault.Dispose();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>A folder "Samples" with the sequence "Run 1" and its injections "Blank" and "Standard", and an empty folder "Target".</summary>
        private Uri CreateSamples()
        {
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var vault = ItemCache.GetItem<IDataSource>(m_Vault.Url);
                var folder = new SubFolder("Samples", vault);
                var sequence = new Sequence("Run 1", folder);
                new Injection("Blank", sequence);
                new Injection("Standard", sequence);
                new SubFolder("Target", vault);
                scope.Complete();
                return folder.Url;
            }
        }

        private Uri TargetUrl
        {
            get { return new Uri(m_Vault.Url + "/Target"); }
        }

        private static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Lets the dialog's message loop run until the condition holds.</summary>
        private static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromMinutes(2), "the dialog did not get there");
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Clicks the button and, while the progress dialog it opens runs modally, waits for the engine's end: the words
        /// of the progress dialog's error (its message, and the details its View Details button shows), or null when it
        /// closed by itself; an error is closed with the dialog's OK button. A question the progress dialog asks (a window
        /// of the title) gets the answer.
        /// </summary>
        private static string[] ClickAndWatchProgress(Button button, string question = null, Action<Form> answer = null)
        {
            string[] error = null;
            var watch = new Timer { Interval = 100 };
            var clock = Stopwatch.StartNew();
            watch.Tick += (sender, e) =>
            {
                Form asking = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && form.Text == question);
                if (asking != null)
                {
                    answer(asking);
                    return;
                }
                ProgressForm progress = Application.OpenForms.OfType<ProgressForm>().FirstOrDefault();
                if (progress == null)
                    return;
                var close = Find<Button>(progress, "btnCancel");
                var details = Find<UserControls.ExceptionDetails>(progress, "errorDetails");
                if (details.Visible && close.Enabled)
                {
                    Find<Button>(details, "btnDetails").PerformClick();
                    error = new[] { details.ShortErrorMessage, Find<Panel>(details, "panelErrorDetails").Visible ? details.DetailedErrorMessage : null };
                    close.PerformClick();
                }
                else if (clock.Elapsed > TimeSpan.FromMinutes(2))
                {
                    progress.Close();
                }
            };
            watch.Start();
            try
            {
                button.PerformClick();
            }
            finally
            {
                watch.Dispose();
            }
            return error;
        }

        [Fact]
        public void TheBackupDialog_ShowsTheFolderAsATreeAndBacksItUpByItsOKButton()
        {
            Uri samples = CreateSamples();
            string file = Path.Combine(m_Folder, "samples.cmbx");

            using (m_Vault.OpenCache())
            using (var form = new BackupOptionsForm(new[] { samples }))
            {
                form.Show();
                var tree = Find<TreeListView>(form, "tlvBackupItems");
                WaitFor(() => tree.Visible && tree.Nodes.Count > 0);

                // the folder, its sequence, the sequence's injections (each can be left out) in a group of their own
                TreeListViewNode folder = tree.Nodes.Single();
                Assert.Equal(new[] { "Samples", Uri.UnescapeDataString(samples.ToString()) }, folder.SubItems.Select(item => item.Text));
                TreeListViewNode sequence = folder.Nodes.Single();
                Assert.Equal("Run 1", sequence.SubItems[0].Text);
                TreeListViewNode injections = sequence.Nodes.Single();
                Assert.Equal("Injections", injections.Text);
                Assert.Equal(new[] { "Blank", "Standard" }, injections.Nodes.Select(node => node.SubItems[0].Text).OrderBy(name => name));
                Assert.All(injections.Nodes, node => Assert.True(node.CheckBoxVisible && node.Checked));
                Assert.Equal("Samples.cmbx", Path.GetFileName(form.BackupFilePath));

                Find<TextBox>(form, "textTargetFile").Text = file;
                string[] error = ClickAndWatchProgress(Find<Button>(form, "buttonStart"));

                // The vault is the current user's (in-process) one, as its configuration keeps it: the backup takes no
                // lock of a shared vault, marks each item "sent to" the file and writes the archive.
                Assert.Null(error);
                Assert.Equal(file, form.BackupFilePath);
                var names = Restore.ReadArchiveHeader(file).SelectNodes("//ChromeleonElement/@Name").Cast<XmlNode>().Select(name => name.Value).ToList();
                Assert.Subset(new HashSet<string>(names), new HashSet<string> { "Samples", "Run 1", "Blank", "Standard" });
            }
            using (m_Vault.OpenCache())
            {
                Assert.Contains(ItemCache.GetItem<IDataItem>(samples).ItemAuditTrail, entry => entry.Operation == ItemOperation.Exported && entry.Description.Contains(file));
            }
        }

        [Fact]
        public void ABackupOfAFolderDeletedMeanwhile_NamesTheItemItCouldNotRetrieveAndItsDetailsOpen()
        {
            Uri samples = CreateSamples();
            string file = Path.Combine(m_Folder, "samples.cmbx");

            using (ItemCache cache = m_Vault.OpenCache())
            using (var form = new BackupOptionsForm(new[] { samples }))
            {
                form.Show();
                var tree = Find<TreeListView>(form, "tlvBackupItems");
                WaitFor(() => tree.Visible && tree.Nodes.Count > 0);
                // another client deletes the folder while the dialog shows it
                using (m_Vault.OpenCache())
                using (var scope = new CacheTransactionScope())
                {
                    ItemCache.GetItem<IDataItem>(samples).Delete();
                    scope.Complete();
                }
                ItemCache.Current = cache;

                Find<TextBox>(form, "textTargetFile").Text = file;
                string[] error = ClickAndWatchProgress(Find<Button>(form, "buttonStart"));

                // the engine names the item it could not retrieve and goes on without it; View Details opens the details,
                // empty for an error without an exception; the dialog forgets the file, which holds no item
                Assert.Equal(string.Format("The item {0} could not be retrieved.", samples), error[0]);
                Assert.Equal(string.Empty, error[1]);
                Assert.Equal(string.Empty, form.BackupFilePath);
                Assert.Empty(Restore.ReadArchiveHeader(file).SelectNodes("//ChromeleonElement").Cast<XmlNode>());
            }
        }

        /// <summary>An item gone before the dialog reads it: the dialog reports the error and closes with Abort.</summary>
        [Fact]
        public void TheBackupDialogOfAnItemThatIsGone_ClosesWithAbort()
        {
            Exception thrown = null;
            System.Threading.ThreadExceptionEventHandler handler = (sender, e) => thrown = e.Exception;
            Application.ThreadException += handler;
            try
            {
                using (m_Vault.OpenCache())
                using (var form = new BackupOptionsForm(new[] { new Uri(m_Vault.Url + "/Gone") }))
                {
                    form.Show();
                    WaitFor(() => thrown != null || !form.Visible);
                    Assert.Null(thrown);
                    Assert.Equal(DialogResult.Abort, form.DialogResult);
                }
            }
            finally
            {
                Application.ThreadException -= handler;
            }
        }

        [Fact]
        public void TheRestoreDialog_ShowsTheArchiveAsATreeAndRestoresItIntoAnotherFolderByItsStartButton()
        {
            Uri samples = CreateSamples();
            string file = Path.Combine(m_Folder, "samples.cmbx");
            using (m_Vault.OpenCache())
            using (var backup = Backup.GetBackupEngine(true))
            {
                backup.Start(new[] { samples }, file, async: false);
            }

            using (m_Vault.OpenCache())
            using (var form = new RestoreOptionsForm { BackupFilePath = file, RestorePath = TargetUrl.ToString() })
            {
                form.Show();
                Application.DoEvents();

                // the archive's folder, its size and header; the destination the client named
                var tree = Find<TreeListView>(form, "m_treeListViewRestoreItems");
                TreeListViewNode folder = tree.Nodes.Single();
                Assert.Equal("Samples", folder.SubItems[0].Text);
                Assert.Equal("1.0", Find<Label>(form, "lblArchiveVersionValue").Text);
                Assert.NotEqual(string.Empty, Find<Label>(form, "lblTotalSize").Text);
                Assert.True(Find<RadioButton>(form, "rbOther").Checked);
                Assert.Equal(TargetUrl.ToString(), Find<TextBox>(form, "textBoxLocation").Tag);

                // nothing selected, nothing to start
                var start = Find<Button>(form, "buttonStart");
                Find<Button>(form, "buttonUnselectAll").PerformClick();
                Assert.False(start.Enabled);
                Find<Button>(form, "buttonSelectAll").PerformClick();
                Assert.True(start.Enabled);

                string[] error = ClickAndWatchProgress(start);
                Assert.Null(error);
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            using (m_Vault.OpenCache())
            {
                var folder = ItemCache.GetItem<IParentItem>(TargetUrl).Children.OfType<ISubFolder>().Single();
                Assert.Equal("Samples", folder.Name);
                var sequence = folder.Children.OfType<ISequence>().Single();
                Assert.Equal("Run 1", sequence.Name);
                Assert.Equal(new[] { "Blank", "Standard" }, sequence.Injections.Cast<IDataItem>().Select(i => i.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void ARestoreOverExistingItems_AsksTheUserAndSkipsWhatTheUserSkips()
        {
            Uri samples = CreateSamples();
            string file = Path.Combine(m_Folder, "samples.cmbx");
            using (m_Vault.OpenCache())
            {
                using (var backup = Backup.GetBackupEngine(true))
                    backup.Start(new[] { samples }, file, async: false);
                using (var restore = Restore.GetRestoreEngine(file, true))
                    restore.Start(TargetUrl, new OverwriteOptions(OverwriteActions.Yes, true), false);
                // the copy at the destination has an injection more than the archive's
                using (var scope = new CacheTransactionScope())
                {
                    new Injection("Check", ItemCache.GetItem<ISequence>(new Uri(TargetUrl + "/Samples/Run%201.seq")));
                    scope.Complete();
                }
            }

            string asked = null;
            using (m_Vault.OpenCache())
            using (var form = new RestoreOptionsForm { BackupFilePath = file, RestorePath = TargetUrl.ToString() })
            {
                form.Show();
                Application.DoEvents();
                string[] error = ClickAndWatchProgress(Find<Button>(form, "buttonStart"), "Item Exists", question =>
                {
                    asked = question.Controls.OfType<Label>().Single().Text;
                    question.Controls.OfType<CheckBox>().Single().Checked = true;
                    question.Controls.OfType<Button>().Single(b => b.Text == "Skip").PerformClick();
                });

                Assert.Null(error);
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            // the sequence that exists already was put to the user, who skipped it: it stays as it was
            Assert.Contains("\"Run 1\"", asked);
            using (m_Vault.OpenCache())
            {
                var folder = ItemCache.GetItem<IParentItem>(TargetUrl).Children.OfType<ISubFolder>().Single();
                var sequence = folder.Children.OfType<ISequence>().Single();
                Assert.Equal(new[] { "Blank", "Check", "Standard" }, sequence.Injections.Cast<IDataItem>().Select(i => i.Name).OrderBy(n => n));
            }
        }
    }
}
