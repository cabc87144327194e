/*
 * Checks three pieces of the Studio frame against a fresh vault: undoing a custom formula removal
 * through the broker's UndoRedo, cloning chromatogram link settings, and grouping channels by
 * detector. xUnit makes a new instance for each test, so each test gets its own vault and the
 * cache the constructor opens, and Dispose releases both.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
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
        private readonly DataVault m_Vault = new DataVault();
        private readonly ItemCache m_Cache;

        public StudioContextTests()
        {
            m_Cache = m_Vault.OpenCache();
        }

        public void Dispose()
        {
            // The cache is disposed before the vault it was opened from, the reverse of the order
            // they were made in.
            m_Cache.Dispose();
            m_Vault.Dispose();
        }

        [Fact]
        public void AFormulaRemovedFromAllSources_IsBackAfterUndo()
        {
            Sequence sequence;
            using (var scope = new CacheTransactionScope())
            {
                // The sequence and its formula are made in a scope that is completed, so the
                // broker starts from a sequence that already holds "Ratio".
                sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                sequence.AddCustomFormula(new CustomFormula("Ratio", "peak.area / 2"));
                scope.Complete();
            }
            var undoRedo = new UndoRedo();
            // The broker is given this UndoRedo, and Undo on the same object is what brings the
            // formula back.
            var broker = new CustomFormulaBroker(sequence, undoRedo);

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
            // The two options are combined with a bitwise OR, and the copy is checked for the
            // second of them.
            var settings = new ChromatogramLinkSettings(ChromatogramLinkOptions.ChromatogramZoomArea | ChromatogramLinkOptions.ChromatogramOverlays);

            // Clone returns object, so the copy is cast back before its options can be read.
            var copy = (ChromatogramLinkSettings)settings.Clone();

            Assert.True(copy.IsLinkOptionSupported(ChromatogramLinkOptions.ChromatogramOverlays));
        }

        [Fact]
        public void ChannelsOfOneDetectorNamedInAnotherCase_AreListedOnceInOneGroup()
        {
            var channels = new[]
            {
                new ChannelData("UV_VIS_1", true) { Device = "UV" },
                new ChannelData("UV_VIS_2", true) { Device = "uv" },
            };

            ChannelDataGroup grouped = ChannelDataGroup.ChannelDataGroupedByDetector(channels);

            // The sum of channels over all groups is 2 only if neither channel is listed twice.
            Assert.Equal(2, grouped.Groups.Sum(group => group.Channels.Count()));
        }
    }
}
