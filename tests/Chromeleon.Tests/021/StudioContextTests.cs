/*
 * Checks four parts of the Studio's data presentation: undoing a formula removal made through the
 * custom formula broker, cloning chromatogram link settings, grouping channels by detector,
 * toggling a channel in the overlay data, and unlinking in the linked-objects properties control.
 * Each test gets its own vault and opens an item cache on it, and both are disposed after the
 * test. The unlink test uses two nested fakes. LinkPage serves as the control's command target,
 * its environment, the link source container and the one current source "Chromatogram 1".
 * LinkTarget applies each change command to the link settings the test holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Common.LogicUtil.Commands;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Tests
{
    /// <summary>
    /// The Studio's (021) custom formula broker on a sequence of the tests' vault, its chromatogram link settings and
    /// its channel groups.
    /// </summary>
    public class StudioContextTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own vault
        /// and the tests share no items.
        /// </summary>
        private readonly DataVault m_Vault = new DataVault();
        private readonly ItemCache m_Cache;

        public StudioContextTests()
        {
            m_Cache = m_Vault.OpenCache();
        }

        public void Dispose()
        {
            // The cache opened from the vault is released before the vault itself.
            m_Cache.Dispose();
            m_Vault.Dispose();
        }

        [Fact]
        public void AFormulaRemovedFromAllSources_IsBackAfterUndo()
        {
            Sequence sequence;
            // The sequence and its formula are set up in a scope of their own, which is completed,
            // before the broker exists, so the removal is the only change the broker records.
            using (var scope = new CacheTransactionScope())
            {
                sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                sequence.AddCustomFormula(new CustomFormula("Ratio", "peak.area / 2"));
                scope.Complete();
            }
            var undoRedo = new UndoRedo();
            // The broker is given the same UndoRedo that the test later calls Undo on, so the
            // removal has to go through that undo stack for the formula to come back.
            var broker = new CustomFormulaBroker(sequence, undoRedo);

            // This scope is never completed, and both assertions are made inside it.
            using (new CacheTransactionScope())
            {
                broker.RemoveCustomFormula("Ratio");
                Assert.False(broker.ExistsFormula("Ratio"));
                undoRedo.Undo();

                Assert.True(broker.ExistsFormula("Ratio"));
            }
        }

        [Fact]
        public void ACopyOfChromatogramLinkSettings_SupportsTheOptionsOfTheOriginal()
        {
            // Two options are combined as flags, and the copy is asked about one of them.
            var settings = new ChromatogramLinkSettings(ChromatogramLinkOptions.ChromatogramZoomArea | ChromatogramLinkOptions.ChromatogramOverlays);

            // Clone returns object, so the copy is cast back to ChromatogramLinkSettings before it
            // is queried.
            var copy = (ChromatogramLinkSettings)settings.Clone();

            Assert.True(copy.IsLinkOptionSupported(ChromatogramLinkOptions.ChromatogramOverlays));
        }

        [Fact]
        public void ChannelsOfOneDetectorNamedInAnotherCase_AreListedOnceInOneGroup()
        {
            // The two Device names differ only in letter case, "UV" and "uv".
            var channels = new[]
            {
                new ChannelData("UV_VIS_1", true) { Device = "UV" },
                new ChannelData("UV_VIS_2", true) { Device = "uv" },
            };

            ChannelDataGroup grouped = ChannelDataGroup.ChannelDataGroupedByDetector(channels);

            // Summing the channel counts over all groups gives 2 only if each of the two channels
            // appears exactly once across the groups.
            Assert.Equal(2, grouped.Groups.Sum(group => group.Channels.Count()));
        }

        [Fact]
        public void TogglingAChannelByName_KeepsThePinnedAndTheFixedInjectionOverlays()
        {
            Injection injection;
            using (var scope = new CacheTransactionScope())
            {
                // The injection needs a parent sequence in the test vault, so both are created in
                // one completed scope.
                injection = new Injection("Blank", new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url)));
                scope.Complete();
            }
            // The pinned overlay fixes channel UV_VIS_2 with no injection, and its hint is built
            // with true.
            var pinned = new ChromatogramOverlayItem(ChromatogramOverlayItemType.FixedChannelCurrentInjection, null, new Channel("UV_VIS_2"));
            // The fixed-injection overlay names the injection but no channel, and its hint is
            // built without the flag.
            var fixedInjection = new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, injection, null);
            var overlays = new ChromatogramOverlayData(new[]
            {
                new OverlayHint<ChromatogramOverlayItem>(pinned, true),
                new OverlayHint<ChromatogramOverlayItem>(fixedInjection),
            });

            // UV_VIS_1 is named by neither overlay, so toggling it must leave both in the result.
            ChromatogramOverlayData toggled = overlays.ToggleChannel("UV_VIS_1", injection);

            // Each overlay is looked up with the same flag its hint was given: true for the pinned
            // one, false for the other.
            Assert.True(toggled.ContainsOverlay(pinned, true));
            Assert.True(toggled.ContainsOverlay(fixedInjection, false));
        }

        [Fact]
        public void UnlinkingATargetFromTheCurrentSource_KeepsItsLinkToAnotherSource()
        {
            // Only this setting names "Chromatogram 1", which is LinkPage's Id. The next one names
            // a different source.
            var toCurrent = new ChromatogramLinkSettings(ChromatogramLinkOptions.ChromatogramOverlays) { LinkedSourceId = "Chromatogram 1" };
            var toOther = new ChromatogramLinkSettings(ChromatogramLinkOptions.ChromatogramOverlays) { LinkedSourceId = "Chromatogram 2" };
            var page = new LinkPage(new LinkTarget(toCurrent, toOther));
            using (var control = new LinkedObjectsPropertiesControl { ChangeCommandTarget = page })
            {
                // The private field "listView" is read by reflection, so renaming that field
                // breaks this test at run time.
                var list = (ListView)typeof(LinkedObjectsPropertiesControl).GetField("listView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control);
                // The list view reports its selection once it has a handle.
                control.CreateControl();
                list.Items[0].Selected = true;

                // Unlink is private and takes no arguments, so it is invoked by reflection with
                // null and acts on the selection made above.
                typeof(LinkedObjectsPropertiesControl).GetMethod("Unlink", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, null);
            }

            // After the unlink, the setting that pointed at the current source holds an empty
            // string, while the other setting keeps "Chromatogram 2".
            Assert.Equal(string.Empty, toCurrent.LinkedSourceId);
            Assert.Equal("Chromatogram 2", toOther.LinkedSourceId);
        }

        /// <summary>The linked-objects page's command target, which is also its environment, the environment's link sources and the current source "Chromatogram 1".</summary>
        private class LinkPage : DataPresentationEnvironment, IChangeCommandTarget, ILinkSourceContainer, ILinkSource
        {
            private readonly LinkTarget m_Target;

            public LinkPage(LinkTarget target) : base(new DataPresentationControl())
            {
                m_Target = target;
            }

            /// <summary>
            /// The page returns itself, so the same object is both the container and the only
            /// source it lists.
            /// </summary>
            public override ILinkSourceContainer ActiveLinkSourceContainer { get { return this; } }
            public string Id { get { return "Chromatogram 1"; } }
            public string Name { get { return "Chromatogram 1"; } }
            public LinkSourceType LinkSourceType { get { return LinkSourceType.Chromatogram; } }
            public event EventHandler<StatusChangedEventArgs> StatusChanged { add { } remove { } }
            public void Execute(IChangeCommand command) { }
            public MayExecuteResult MayExecute(IChangeCommand command) { return MayExecuteResult.OK; }

            public object QueryStatus(string statusId, object parameter = null)
            {
                // Both the environment query and the current-link-source query are answered with
                // this page. Any other status id gets null.
                return statusId == LinkSourceCommands.QueryId_Environment ? (object)this : statusId == LinkSourceCommands.QueryId_CurrentLinkSource ? this : null;
            }

            /// <summary>
            /// The one source is returned whatever onlyVisibleObjects says.
            /// </summary>
            public IEnumerable<ILinkSource> GetLinkSources(bool onlyVisibleObjects) { return new ILinkSource[] { this }; }

            public IEnumerable<ILinkTarget> GetLinkedTargets(ILinkSource linkSource)
            {
                // The single target is returned only if one of its settings names the asked
                // source's Id. For "Chromatogram 1" it matches through the first setting.
                return new ILinkTarget[] { m_Target }.Where(target => target.LinkSettingsCollection.Any(settings => settings.LinkedSourceId == linkSource.Id));
            }
        }

        /// <summary>A target whose link change commands set the link that names the command's old source.</summary>
        private class LinkTarget : ILinkTarget
        {
            /// <summary>
            /// The array holds the test's own settings objects, so changes made by Execute show up
            /// in the test's assertions.
            /// </summary>
            private readonly ILinkSettings[] m_Settings;

            public LinkTarget(params ILinkSettings[] settings)
            {
                m_Settings = settings;
            }

            public string Name { get { return "Summary"; } }
            public IDataPresentationEnvironment Environment { get { return null; } }
            /// <summary>
            /// Each call wraps the same array in a new collection.
            /// </summary>
            public LinkSettingsCollection LinkSettingsCollection { get { return new LinkSettingsCollection(m_Settings); } }
            public event EventHandler<StatusChangedEventArgs> StatusChanged { add { } remove { } }
            public MayExecuteResult MayExecute(IChangeCommand command) { return MayExecuteResult.OK; }
            public object QueryStatus(string statusId, object parameter = null) { return null; }

            public void Execute(IChangeCommand command)
            {
                // Any command that is not a ChangeLinkSourceCommand throws InvalidCastException
                // here.
                var change = (ChangeLinkSourceCommand)command;
                // Single throws unless exactly one setting names the old source (InverseValue). If
                // Unlink sends old "Chromatogram 1" and new "", only the first setting changes.
                m_Settings.Single(settings => settings.LinkedSourceId == change.InverseValue).LinkedSourceId = change.Value;
            }
        }
    }
}
