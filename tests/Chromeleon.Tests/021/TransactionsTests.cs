/*
 * Drives the Studio's save and injection-lock logic against a fresh vault, with separate caches
 * playing the Studio and other clients. Each test first commits a sequence through CreateSequence
 * and keeps only its URL, then reopens it in new caches. Items are fetched through the static
 * ItemCache.GetItem, so after opening a second cache inside the Studio's, a test sets
 * ItemCache.Current back before it touches the Studio's items again. Modal dialogs are answered
 * from Application.Idle handlers that are registered before the call that blocks.
 */
using System;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.Tests
{
    /// <summary>
    /// The Studio's transactions on the tests' vault (under xvfb): an edit made in a sequence's frame
    /// transaction is saved through the save dialog and read back by another client; injections are
    /// locked and released.
    /// </summary>
    public class TransactionsTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        /// <summary>A sequence "Run 1" with the injections "Blank" and "Standard" (finished, with a processing method), committed.</summary>
        private Uri CreateSequence()
        {
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                // The sequence lies in a "Samples" subfolder of the vault's data source, and both
                // injections share the one processing method made next.
                var sequence = new Sequence("Run 1", new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url)));
                var method = new ProcessingMethod("Method", sequence);
                foreach (string name in new[] { "Blank", "Standard" })
                {
                    var injection = new Injection(name, sequence);
                    // Status holds a double, so the enum value is cast. The injections are made
                    // finished because locking throws for unfinished ones, as
                    // AnInjectionNotFinished_IsNotLocked shows.
                    injection.Status.Value = (double)InjectionStatus.Finished;
                    injection.ProcessingMethod = method;
                }
                scope.Complete();
                return sequence.Url;
            }
        }

        private static IInjection Injection(ISequence sequence, string name)
        {
            // Single throws unless exactly one injection has the name, so a misnamed or duplicated
            // injection fails the test here.
            return sequence.Injections.Cast<IInjection>().Single(injection => injection.Name == name);
        }

        /// <summary>Answers the next dialog the program shows modally by clicking its button of that name.</summary>
        private static void ClickWhenShown(string buttonName)
        {
            // The handler is declared before it is assigned so that the lambda can refer to itself
            // and unsubscribe.
            EventHandler click = null;
            click = (sender, e) =>
            {
                // Idle fires while the modal dialog's message loop runs, and the last open modal
                // form is taken to be the newest dialog.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
                Control[] buttons = dialog == null ? new Control[0] : dialog.Controls.Find(buttonName, true);
                // Until both the dialog and its button exist, the handler returns and waits for
                // the next Idle.
                if (buttons.Length == 0)
                    return;
                // Unsubscribing before the click makes the handler answer exactly one dialog.
                Application.Idle -= click;
                ((Button)buttons[0]).PerformClick();
            };
            // This must be registered before the call that shows the dialog, because that call
            // does not return until the dialog closes.
            Application.Idle += click;
        }

        [Fact]
        public void AnEditSavedThroughTheFramesTransaction_IsReadByAnotherClient()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // The test instance owns the context and closes it again with the same owner.
                FrameTransactionContext context = sequence.CreateTxContext(this);
                Injection(sequence, "Blank").Comment.Value = "needle rinsed";
                Assert.Contains(Injection(sequence, "Blank"), context.AllModifiedDataItems);

                ClickWhenShown("buttonAdvOk");
                // The dialog is answered with its OK button. A true result and the emptied list of
                // modified items show that the edit was saved.
                Assert.True(context.DoSaveDialog(false, false));
                Assert.Empty(context.AllModifiedDataItems);
                context.CloseContext(this);
            }

            using (m_Vault.OpenCache())
            {
                // A fresh cache reads the value back from the vault, not from the Studio's items.
                Assert.Equal("needle rinsed", Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Blank").Comment.Value);
            }
        }

        [Fact]
        public void ASaveRefusedBecauseAnotherClientChangedTheItem_KeepsTheEditForAnotherTry()
        {
            Uri sequenceUrl = CreateSequence();
            using (var studio = m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                FrameTransactionContext context = sequence.CreateTxContext(this);
                Injection(sequence, "Blank").Comment.Value = "from the Studio";

                // A second cache plays the other client and commits its own comment on the same
                // injection while the Studio's edit is still pending.
                using (m_Vault.OpenCache())
                using (var scope = new CacheTransactionScope())
                {
                    Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Blank").Comment.Value = "from another client";
                    scope.Complete();
                }

                // ItemCache is pointed back at the Studio's cache, because the items below are
                // looked up through it.
                ItemCache.Current = studio;
                // The save is refused, but the edit stays listed and keeps the Studio's value,
                // ready for another try.
                Assert.False(context.DoSaveAll(false, null));
                Assert.Contains(Injection(sequence, "Blank"), context.AllModifiedDataItems);
                Assert.Equal("from the Studio", Injection(sequence, "Blank").Comment.Value);
                // The pending edit is rolled back before the context is closed, and the read below
                // shows that the other client's value was kept.
                DataTransactionContext.RollbackAllItems(sequence);
                context.CloseContext(this);
            }

            using (m_Vault.OpenCache())
            {
                Assert.Equal("from another client", Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Blank").Comment.Value);
            }
        }

        [Fact]
        public void AnInjectionLockedInTheStudio_IsLockedForAnotherClientUntilItIsReleased()
        {
            Uri sequenceUrl = CreateSequence();
            using (var studio = m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // Only "Standard" is locked, and "Blank" then shows that the lock applies to one
                // injection only.
                Assert.True(sequence.LockInjections(new[] { Injection(sequence, "Standard") }));
                Assert.True(Injection(sequence, "Standard").SingleInjectionLocked);

                using (m_Vault.OpenCache())
                {
                    // The other cache sees the lock through the vault, not through the Studio's
                    // items.
                    var seen = ItemCache.GetItem<ISequence>(sequenceUrl);
                    Assert.True(Injection(seen, "Standard").SingleInjectionLocked);
                    Assert.False(Injection(seen, "Blank").SingleInjectionLocked);
                }

                ItemCache.Current = studio;
                Assert.True(sequence.UnlockInjections(new[] { Injection(sequence, "Standard") }));
                Assert.False(Injection(sequence, "Standard").SingleInjectionLocked);
            }

            using (m_Vault.OpenCache())
            {
                Assert.False(Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Standard").SingleInjectionLocked);
            }
        }

        [Fact]
        public void AnInjectionNotFinished_IsNotLocked()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                // Setting "Blank" back to Idle and committing it makes that injection unfinished.
                Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Blank").Status.Value = (double)InjectionStatus.Idle;
                scope.Complete();
            }

            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // For an unfinished injection, LockInjections throws instead of returning false.
                var error = Assert.Throws<InjectionLockFailedException>(() => sequence.LockInjections(new[] { Injection(sequence, "Blank") }));
                // The expected text is read by its key from the frame assembly's own resources, so
                // the test does not hard-code the message.
                var resources = new ResourceManager("Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources", typeof(FrameTransactionContext).Assembly);
                Assert.Equal(resources.GetString("ERR_LOCK_INJECTIONS_NOT_FINISHED"), error.Message);
            }

            using (m_Vault.OpenCache())
            {
                Assert.False(Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Blank").SingleInjectionLocked);
            }
        }

        [Fact]
        public void AnInjectionWhoseMethodScreensAnExternalSpectralLibrary_IsNotLockedAndTheDialogNamesMethodAndLibrary()
        {
            Uri sequenceUrl = CreateSequence();
            var library = new Uri("chrom://otherhost/Vault/Libraries/UV.speclib");
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // The reference goes into the processing method that both injections share, and it
                // is committed.
                Injection(sequence, "Standard").ProcessingMethod.SpectraLibraryScreening.LibraryReferences.Add(new ScreeningLibraryReference(library, true));
                scope.Complete();
            }

            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                string[] shown = null;
                EventHandler answer = null;
                answer = (sender, e) =>
                {
                    // SingleOrDefault gives null while the dialog is not open yet, and the handler
                    // keeps waiting.
                    var dialog = Application.OpenForms.OfType<Utilities.LibraryReferenceDlg>().SingleOrDefault();
                    // While m_CheckingPanel is visible the dialog is still checking, so the list
                    // is read only once that panel is hidden.
                    if (dialog == null || dialog.Controls.Find("m_CheckingPanel", true).Single().Visible)
                        return;
                    // The handler unsubscribes first so that the dialog is read and closed only
                    // once.
                    Application.Idle -= answer;
                    var tree = (LidorSystems.IntegralUI.Lists.TreeListView)dialog.Controls.Find("m_AffectedItems", true).Single();
                    // a method's row names it, its libraries' rows give name and location
                    shown = tree.Nodes.Cast<LidorSystems.IntegralUI.Lists.TreeListViewNode>()
                        .SelectMany(node => new[] { node.Text }.Concat(node.Nodes.Cast<LidorSystems.IntegralUI.Lists.TreeListViewNode>()
                            .Select(child => string.Join(" in ", child.SubItems.Cast<LidorSystems.IntegralUI.Lists.TreeListViewSubItem>().Select(item => item.Text))))).ToArray();
                    ((Button)dialog.Controls.Find("m_OkButton", true).Single()).PerformClick();
                };
                Application.Idle += answer;

                // Locking returns false here rather than throwing, and by the time it returns the
                // Idle handler has read and closed the dialog.
                Assert.False(sequence.LockInjections(new[] { Injection(sequence, "Standard") }));

                Assert.False(Injection(sequence, "Standard").SingleInjectionLocked);
                // The method's row gives its file name, and the library's row joins its name and
                // location: "UV.speclib" in the folder part of the URL added above.
                Assert.Equal(new[] { "Method.procmeth", "UV.speclib in chrom://otherhost/Vault/Libraries" }, shown);
            }
        }
    }
}
