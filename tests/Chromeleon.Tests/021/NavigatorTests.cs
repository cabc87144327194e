using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Controls;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator.Tests
{
    /// <summary>
    /// The Data Processing navigator of the Studio (021) on a sequence of the tests' vault (under xvfb): its lists of
    /// injections, channels, components, processing methods and overlays, and what a click or a drop on them does.
    /// </summary>
    public class NavigatorTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();
        private readonly ItemCache m_Cache;

        public NavigatorTests()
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

        private static DataPointList Points()
        {
            var points = new DataPointList();
            for (int i = 0; i <= 500; i++)
            {
                double time = i * 0.01;
                points.Add(new DataPoint(time, 5 + 100 * Math.Exp(-Math.Pow((time - 2.0) / 0.05, 2) / 2)));
            }
            return points;
        }

        private static void AddSignal(IInjection injection, string channel)
        {
            new Signal(new NativeSignalReader(Points(), new SignalMetadata
            {
                ChannelName = channel,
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

        /// <summary>
        /// The sequence "Run 1" with the processing method "Assay" (components Caffeine and Theobromine) and the finished
        /// injections "Blank" and "Standard", each with the channels UV_VIS_1 and UV_VIS_2.
        /// </summary>
        private ISequence CreateSequence()
        {
            Uri url;
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var method = new ProcessingMethod("Assay", sequence);
                method.Components.CreateComponent("Caffeine").Retention.Time.Value = 2.0;
                method.Components.CreateComponent("Theobromine").Retention.Time.Value = 3.0;
                foreach (string name in new[] { "Blank", "Standard" })
                {
                    var injection = new Injection(name, sequence);
                    injection.Status.Value = (double)InjectionStatus.Finished;
                    injection.ProcessingMethod = method;
                    AddSignal(injection, "UV_VIS_1");
                    AddSignal(injection, "UV_VIS_2");
                }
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

        private static void Pump()
        {
            // the file lists follow the context on a timer of half a second
            var until = DateTime.Now.AddSeconds(1.5);
            while (DateTime.Now < until)
                Application.DoEvents();
        }

        private static RichListBox Navigator(FrameInfo frame)
        {
            Pump();
            return All(All(frame.Window).OfType<DataProcessingNavigationView>().Single()).OfType<RichListBox>().Single();
        }

        /// <summary>The navigator's rows: a caption as "[type]", an item as its text, the current ones with a star.</summary>
        private static string[] Rows(RichListBox list)
        {
            return list.Items.Cast<RichListBoxItem>()
                .Select(item => item is NavigatorCaptionItem ? "[" + item.GetType().Name + "]" : item.Selected ? item.Text + "*" : item.Text).ToArray();
        }

        /// <summary>A left click on the row (or on a button of the row, where it was drawn) as the user gives it.</summary>
        private static void Click(RichListBox list, string text, RichListBoxItemControl button = null)
        {
            int index = list.Items.Cast<RichListBoxItem>().ToList().FindIndex(item => item.Text == text);
            var bounds = list.GetItemRectangle(index);
            var at = button == null ? new System.Drawing.Point(bounds.X + 20, bounds.Y + bounds.Height / 2)
                : new System.Drawing.Point(bounds.X + button.DrawRectangle.X + button.DrawRectangle.Width / 2, bounds.Y + button.DrawRectangle.Y + button.DrawRectangle.Height / 2);
            var e = new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0);
            foreach (string name in new[] { "OnMouseDown", "OnMouseUp" })
                typeof(Control).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(list, new object[] { e });
        }

        [Fact]
        public void TheNavigatorListsChannelsComponentsAndMethodsOfTheCurrentInjectionAndAClickMakesOneCurrent()
        {
            FrameInfo frame = FrameManager.OpenSequenceFrame(CreateSequence(), null, null, null);
            frame.ActivateFrame();
            RichListBox list = Navigator(frame);
            Assert.Equal(new[]
            {
                "[InjectionNavigatorCaptionItem]", "Blank*", "Standard",
                "[GroupableChannelNavigatorCaptionItem]", "UV_VIS_1*", "UV_VIS_2",
                "[GroupableComponentNavigatorCaptionItem]", "Caffeine*", "Theobromine",
                "[FileNavigatorCaptionItem]", "Assay*", "[FileNavigatorCaptionItem]",
            }, Rows(list));

            Click(list, "UV_VIS_2");
            Click(list, "Theobromine");
            Click(list, "Standard");

            Assert.Equal(new[] { "Standard*", "UV_VIS_2*", "Theobromine*", "Assay*" }, Rows(Navigator(frame)).Where(row => row.EndsWith("*")).ToArray());
            var context = new DataPresentationContextHelper(frame.Environment.Context);
            Assert.Equal("Standard", context.CurrentSample.Name);
            Assert.Equal("UV_VIS_2", context.CurrentChannelName);
            Assert.Equal("Theobromine", context.CurrentComponent.Name);
        }

        [Fact]
        public void AnInjectionOverlaidByItsButtonOrDroppedFromAnotherSequenceJoinsTheOverlays()
        {
            Uri other = CreateOtherInjection();
            FrameInfo frame = FrameManager.OpenSequenceFrame(CreateSequence(), null, null, null);
            frame.ActivateFrame();
            RichListBox list = Navigator(frame);

            Click(list, "Standard", list.Items.OfType<InjectionNavigatorItem>().Single(item => item.Text == "Standard").OverlayButton);
            Drop(list, other);

            string[] rows = Rows(Navigator(frame));
            // the overlaid injection's button now takes it out again
            Assert.Equal(new System.Resources.ResourceManager("Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources",
                typeof(FrameManager).Assembly).GetString("RemoveInjectionOverlay"),
                Navigator(frame).Items.OfType<InjectionNavigatorItem>().Single(item => item.Text == "Standard").OverlayButton.ToolTipText);
            Assert.Equal(new[] { "[FixedOverlayCaptionItem]", "Reference" }, rows.SkipWhile(row => row != "[FixedOverlayCaptionItem]").Take(2).ToArray());
            var overlays = new DataPresentationContextHelper(frame.Environment.Context).CurrentChromatogramOverlays;
            Assert.Equal(new[] { "Standard", "Reference" }, overlays.Items.Where(hint => hint.OverlayItem.Injection != null).Select(hint => hint.OverlayItem.Injection.Name).ToArray());
        }

        /// <summary>The injection "Reference" of the sequence "Run 2" (finished, channel UV_VIS_1), committed.</summary>
        private Uri CreateOtherInjection()
        {
            using (var scope = new CacheTransactionScope())
            {
                var injection = new Injection("Reference", new Sequence("Run 2", ItemCache.GetItem<IDataSource>(m_Vault.Url)));
                injection.Status.Value = (double)InjectionStatus.Finished;
                AddSignal(injection, "UV_VIS_1");
                scope.Complete();
                return injection.Url;
            }
        }

        /// <summary>Drops the items onto the navigator as the user drags them there from another window.</summary>
        private static void Drop(RichListBox list, params Uri[] items)
        {
            var data = new DataObject();
            Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager.DragDropHelper.SetUriData(data, items);
            var drop = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link);
            foreach (string name in new[] { "OnDragEnter", "OnDragDrop" })
                typeof(Control).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(list, new object[] { drop });
        }

        [Fact]
        public void TheFixedCalibrationInjectionsOfTheMethodAreListed()
        {
            Uri other = CreateOtherInjection();
            ISequence sequence = CreateSequence();
            using (var scope = new CacheTransactionScope())
            {
                IProcessingMethod method = sequence.ProcessingMethods.Cast<IProcessingMethod>().Single();
                method.GlobalCalibrationSettings.CalibrationMode = CalibrationMode.Fixed;
                method.Calibration.FixedInjectionList.Add(ItemCache.GetItem<IInjection>(other));
                scope.Complete();
            }
            FrameInfo frame = FrameManager.OpenSequenceFrame(sequence, null, null, null);
            frame.ActivateFrame();

            string[] rows = Rows(Navigator(frame));

            Assert.Equal(new[] { "[FixedCalibrationInjectionCaptionItem]", "Reference" }, rows.SkipWhile(row => row != "[FixedCalibrationInjectionCaptionItem]").Take(2).ToArray());
        }

        /// <summary>
        /// A change of the visualization (here a fixed overlay) makes the Studio write its view settings ("Default") into
        /// the sequence; Save All commits them, and the Studio of another client reads them back.
        /// </summary>
        [Fact]
        public void AFixedOverlaySavedWithTheStudiosViewSettings_IsBackWhenAnotherClientOpensTheSequence()
        {
            Uri other = CreateOtherInjection();
            ISequence sequence = CreateSequence();
            Uri url = sequence.Url;
            FrameInfo frame = FrameManager.OpenSequenceFrame(sequence, null, null, null);
            frame.ActivateFrame();
            Drop(Navigator(frame), other);

            // Save All of the Studio's office menu
            var saveAll = (ToolStripItem)frame.Window.GetType().GetField("officeButtonSaveAll", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(frame.Window);
            saveAll.PerformClick();
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);

            using (m_Vault.OpenCache())
            {
                ISequence seen = ItemCache.GetItem<ISequence>(url);
                Assert.Equal(new[] { "Default" }, seen.DataPresentationLayouts.Cast<IDataPresentationLayout>().Select(layout => layout.Name).ToArray());
                FrameInfo again = FrameManager.OpenSequenceFrame(seen, null, null, null);
                again.ActivateFrame();
                string[] rows = Rows(Navigator(again));
                FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                Assert.Equal(new[] { "[FixedOverlayCaptionItem]", "Reference" }, rows.SkipWhile(row => row != "[FixedOverlayCaptionItem]").Take(2).ToArray());
                Assert.Equal("Default*", rows.Last());
            }
            ItemCache.Current = m_Cache;
        }

        /// <summary>
        /// New view settings made in the Studio (New, View Settings of its office menu) start from the default layout
        /// beside the program; Save All commits them, and the Studio of another client opens the sequence with them.
        /// </summary>
        [Fact]
        public void NewViewSettingsMadeInTheStudio_AreSavedAndTheSequenceOpensWithThemInAnotherClient()
        {
            ISequence sequence = CreateSequence();
            Uri url = sequence.Url;
            FrameInfo frame = FrameManager.OpenSequenceFrame(sequence, null, null, null);
            frame.ActivateFrame();
            Navigator(frame);

            // New, View Settings and then Save, Save All of the Studio's office menu (opening it updates its commands)
            var menu = All(frame.Window).OfType<Syncfusion.Windows.Forms.Tools.RibbonControlAdv>().Single().OfficeMenu;
            foreach (var button in new[] { new[] { "officeDropDownButtonNew", "officeButtonNewViewSettings" }, new[] { "officeSplitButtonSave", "officeButtonSaveAll" } })
            {
                menu.Show(frame.Window, System.Drawing.Point.Empty);
                ((ToolStripDropDownItem)menu.MainPanel.Items[button[0]]).DropDownItems[button[1]].PerformClick();
                menu.Close();
            }
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);

            using (m_Vault.OpenCache())
            {
                ISequence seen = ItemCache.GetItem<ISequence>(url);
                Assert.Equal(new[] { "Default" }, seen.DataPresentationLayouts.Cast<IDataPresentationLayout>().Select(layout => layout.Name).ToArray());
                FrameInfo again = FrameManager.OpenSequenceFrame(seen, null, null, null);
                again.ActivateFrame();
                string[] rows = Rows(Navigator(again));
                FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                Assert.Equal("Default*", rows.Last());
            }
            ItemCache.Current = m_Cache;
        }
    }
}
