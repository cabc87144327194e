using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Common.Controls;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Tests
{
    /// <summary>
    /// The Studio (021) on a data vault of the tests (018's DataVault), opened through the frame manager as the console
    /// opens a data item (under xvfb): its Data Processing category's navigator and the ribbon's tabs of the categories
    /// picked, as the user sees them.
    /// </summary>
    public class FrameManagerTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();
        private readonly ItemCache m_Cache;

        public FrameManagerTests()
        {
            m_Cache = m_Vault.OpenCache();
            // the licence client the shell registers (005, not in the build): it grants nothing; the report pane reads it
            m_Vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
        }

        public void Dispose()
        {
            // the frames roll their transactions back on the vault
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            m_Cache.Dispose();
            m_Vault.Dispose();
        }

        /// <summary>The sequence "Run 1" with the injections "Blank", "Standard" and "Sample".</summary>
        private ISequence CreateSequence()
        {
            Uri url;
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                new Injection("Blank", sequence);
                new Injection("Standard", sequence);
                new Injection("Sample", sequence);
                scope.Complete();
                url = sequence.Url;
            }
            return ItemCache.GetItem<ISequence>(url);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        /// <summary>
        /// The rows the Data Processing navigator of the frame's window shows below its injections' caption (the current
        /// injection marked with a star).
        /// </summary>
        private static string[] InjectionRows(FrameInfo frame)
        {
            for (int i = 0; i < 10; i++)
                Application.DoEvents();
            RichListBox list = All(All(frame.Window).OfType<DataProcessingNavigationView>().Single()).OfType<RichListBox>().Single();
            return list.Items.Cast<RichListBoxItem>()
                .SkipWhile(item => !(item is Navigator.InjectionNavigatorCaptionItem)).Skip(1)
                .TakeWhile(item => !(item is Navigator.NavigatorCaptionItem))
                .Select(item => item.Selected ? item.Text + "*" : item.Text).ToArray();
        }

        [Fact]
        public void TheStudioOpensOnASequenceAndItsNavigatorListsTheInjectionsTheFirstCurrent()
        {
            ISequence sequence = CreateSequence();

            FrameInfo frame = FrameManager.OpenSequenceFrame(sequence, null, null, null);
            frame.ActivateFrame();

            Assert.Same(frame, FrameManager.FindFrameOfItem(sequence));
            Assert.Equal(new[] { "Blank*", "Standard", "Sample" }, InjectionRows(frame));
            // the category buttons below the navigator read the categories' names
            Assert.Equal(new[] { "Data Processing", "Printer Layout", "Electronic Report", "Injection List" },
                All(frame.Window).OfType<Syncfusion.Windows.Forms.Tools.GroupBar>().Single().GroupBarItems.Select(item => item.Text).ToArray());
        }

        [Fact]
        public void TheRibbonShowsTheTabsOfEachCategoryPickedWhateverTheOrder()
        {
            FrameInfo frame = FrameManager.OpenSequenceFrame(CreateSequence(), null, null, null);
            frame.ActivateFrame();
            var bar = All(frame.Window).OfType<Syncfusion.Windows.Forms.Tools.GroupBar>().Single();
            var ribbon = All(frame.Window).OfType<Syncfusion.Windows.Forms.Tools.RibbonControlAdv>().Single();

            // the category buttons below the navigator clicked in this order: the ribbon's tabs after each
            var shown = new List<string>();
            foreach (string category in new[] { "Printer Layout", "Electronic Report", "Injection List", "Data Processing" })
            {
                All(bar).OfType<Button>().Single(button => button.Text == category).PerformClick();
                Application.DoEvents();
                shown.Add(string.Join(", ", ribbon.Header.MainItems.Cast<ToolStripItem>().Select(tab => tab.Text)));
            }
            Assert.Equal(new[] { "Home, Insert, Page Layout", "Electronic Report", "Home", "Data Processing" }, shown);
        }

        [Fact]
        public void AnInjectionOfAnOpenSequenceOpensInItsFrameAndBecomesCurrent()
        {
            ISequence sequence = CreateSequence();
            FrameInfo frame = FrameManager.OpenFrame(sequence);
            frame.ActivateFrame();
            Application.DoEvents();

            FrameInfo again = FrameManager.OpenFrame(sequence.Injections.Single<IInjection>(injection => injection.Name == "Sample"));

            Assert.Same(frame, again);
            Assert.Single(FrameManager.OpenFrames);
            Assert.Equal(new[] { "Blank", "Standard", "Sample*" }, InjectionRows(frame));
        }

        [Fact]
        public void AnInjectionUriOpensTheStudioOnItsSequenceWithTheInjectionCurrentAndItsFragmentInTheContext()
        {
            ISequence sequence = CreateSequence();
            // the console's URI handlers, as the shell registers them (012 reads ConsoleUriHandlers.xml)
            var handler = new Mivotor.Chromeleon.Common.UriHandler(Mivotor.Chromeleon.Common.DefaultUriHandlerSet.Console);
            Uri sample = sequence.Injections.Single<IInjection>(injection => injection.Name == "Sample").Url;

            handler.ProcessUri(new Uri(sample, "#peak=Caffeine"));

            FrameInfo frame = FrameManager.FindFrameOfItem(sequence);
            Assert.NotNull(frame);
            // an injection opens in the sequence editor's category; its current injection is the navigator's too
            Assert.Equal("SequenceEditor", frame.Environment.ActiveCategory.ObjectTypeID);
            frame.SelectActiveCategory("DataProcessing");
            Assert.Equal(new[] { "Blank", "Standard", "Sample*" }, InjectionRows(frame));
            Assert.Equal("#peak=Caffeine", new DataPresentationContextHelper(frame.Environment.Context).GetOtherData("smp_fragment"));
            Assert.Throws<Mivotor.Chromeleon.Common.UriActivationException>(() => handler.ProcessUri(new Uri(sequence.Url + "/Missing.smp")));
        }
    }
}
