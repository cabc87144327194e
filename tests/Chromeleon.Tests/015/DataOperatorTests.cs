/*
 * Exercises copy, cut, paste and rename of data items on a fresh vault for each test. The
 * constructor commits a vault holding the sequence "Run 1" with two injections, an empty folder
 * "Target" and the sequence "Run 2", and keeps one item cache open. Each test acts through the
 * static ItemCache. Reopen then swaps in a new cache, so the assertions read what was committed
 * rather than objects still held in memory. Windows opened by refused operations are closed by a
 * timer, so the test does not block on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Xunit;

namespace Mivotor.Chromeleon.ConsoleFramework.Tests
{
    /// <summary>
    /// The console's data operations (015 DataOperator) on the tests' vault, with the administrator logged on behind
    /// the licence check (under xvfb: the copy goes through the clipboard, the paste through 016's clipboard manager,
    /// as the data tree's paste command does).
    /// </summary>
    public class DataOperatorTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();
        /// <summary>
        /// Not readonly because Reopen replaces it; Dispose closes whichever cache is current,
        /// before the vault it was opened from.
        /// </summary>
        private ItemCache m_Cache;
        private readonly Uri m_SequenceUrl;
        private readonly Uri m_FolderUrl;

        public DataOperatorTests()
        {
            m_Cache = m_Vault.OpenCache();
            using (var scope = new CacheTransactionScope())
            {
                var vault = ItemCache.GetItem<IDataSource>(m_Vault.Url);
                var sequence = new Sequence("Run 1", vault);
                new Injection("Blank", sequence);
                new Injection("Standard", sequence);
                m_FolderUrl = new SubFolder("Target", vault).Url;
                new Sequence("Run 2", vault);
                scope.Complete();
                // The URLs are kept after the scope completes; the tests look items up through
                // them in whichever cache is current.
                m_SequenceUrl = sequence.Url;
            }
        }

        public void Dispose()
        {
            m_Cache.Dispose();
            m_Vault.Dispose();
        }

        /// <summary>The vault as a new cache reads it.</summary>
        private void Reopen()
        {
            m_Cache.Dispose();
            m_Cache = m_Vault.OpenCache();
        }

        [Fact]
        public void ASequenceCopiedAndPastedIntoAFolderLandsThereWithItsInjections()
        {
            ItemCache.GetItem<ISequence>(m_SequenceUrl).CopyItem();
            // Starts as Failure, so the Success assertion fails if the callback never runs; pasted
            // stays null in that case.
            var result = ClipboardOperationResult.Failure;
            List<Uri> pasted = null;
            // The callback reports the result and the URIs of the items the paste created; both
            // are captured for the assertions after Reopen.
            ClipboardManager.PasteFromClipboard(ItemCache.GetItem<IParentItem>(m_FolderUrl), null, null,
                (operationResult, parentUri, affectedUris) => { result = operationResult; pasted = affectedUris.ToList(); });

            Assert.Equal(ClipboardOperationResult.Success, result);
            Reopen();
            // Single fails unless exactly one sequence landed in the folder, and its URL must be
            // the only affected URI the callback reported.
            ISequence copy = ItemCache.GetItem<IFolder>(m_FolderUrl).Sequences.Cast<ISequence>().Single();
            Assert.Equal(new[] { copy.Url }, pasted);
            Assert.Equal("Run 1", copy.Name);
            Assert.Equal(new[] { "Blank", "Standard" }, copy.Injections.Cast<IInjection>().Select(injection => injection.Name).ToArray());
            // A copy leaves the source sequence in place with both of its injections.
            Assert.Equal(2, ItemCache.GetItem<ISequence>(m_SequenceUrl).Injections.Count);
        }

        /// <summary>Runs the action, closing each window it opens (a message box) and giving their types.</summary>
        private static List<string> ClosingShownWindows(Action action)
        {
            var shown = new List<string>();
            // Forms already open before the action are excluded, so only the windows the action
            // opened are recorded and closed.
            var open = Application.OpenForms.Cast<Form>().ToList();
            // The Windows Forms timer ticks from the message loop every 100 ms, so it also fires
            // while a modal window inside action runs its own loop.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Except(open).ToList())
                    {
                        shown.Add(form.GetType().Name);
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        /// <summary>
        /// The names are sorted, so the comparison does not depend on the order in which the vault
        /// returns the sequences.
        /// </summary>
        private string[] VaultSequenceNames()
        {
            return ItemCache.GetItem<IFolder>(m_Vault.Url).Sequences.Cast<ISequence>().Select(sequence => sequence.Name).OrderBy(name => name).ToArray();
        }

        [Fact]
        public void ACutSequencePastedIntoAFolderMovesThereOnce()
        {
            ItemCache.GetItem<ISequence>(m_SequenceUrl).CutItem();
            var results = new List<ClipboardOperationResult>();
            // The same cut is pasted twice; the expected results are Success then Failure, so a
            // cut item moves only once.
            for (int i = 0; i < 2; i++)
                ClipboardManager.PasteFromClipboard(ItemCache.GetItem<IParentItem>(m_FolderUrl), null, null,
                    (operationResult, parentUri, affectedUris) => results.Add(operationResult));

            Assert.Equal(new[] { ClipboardOperationResult.Success, ClipboardOperationResult.Failure }, results.ToArray());
            Reopen();
            // The vault root keeps only "Run 2", so "Run 1" was moved rather than copied.
            Assert.Equal(new[] { "Run 2" }, VaultSequenceNames());
            ISequence moved = ItemCache.GetItem<IFolder>(m_FolderUrl).Sequences.Cast<ISequence>().Single();
            Assert.Equal("Run 1", moved.Name);
            Assert.Equal(2, moved.Injections.Count);
        }

        [Fact]
        public void ARenameToASiblingsNameIsRefusedWithAMessageAndChangesNothing()
        {
            bool renamed = true;
            // renamed starts true, so asserting false also shows that the lambda ran and returned
            // the refusal.
            List<string> shown = ClosingShownWindows(() => renamed = ItemCache.GetItem<ISequence>(m_SequenceUrl).RenameItem("Run 2"));

            Assert.False(renamed);
            // Exactly one window, the refusal message, was opened and then closed by the timer.
            Assert.Single(shown);
            Reopen();
            Assert.Equal(new[] { "Run 1", "Run 2" }, VaultSequenceNames());
        }

        [Fact]
        public void ARenamedSequenceKeepsItsNewNameInTheVault()
        {
            Assert.True(ItemCache.GetItem<ISequence>(m_SequenceUrl).RenameItem("Assay 7"));

            Reopen();
            Assert.Equal(new[] { "Assay 7", "Run 2" }, VaultSequenceNames());
        }
    }
}
