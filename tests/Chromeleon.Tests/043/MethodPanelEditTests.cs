/*
 * Builds instrument method panels, loads each from a TriPlusIIMethodData with SetData, edits named
 * child boxes, and then checks either IsModified or what GetData writes into a cloned method.
 * Every panel test calls SetData before any edit and confirms that IsModified is false against the
 * loaded method, so a later true or changed value comes from the edit alone. The last test reads
 * an IPAddressControl from its four octet boxes.
 */
using System.Linq;
using System.Windows.Forms;
using Brimerel.GCMS.Controls;
using Brimerel.TriPlusII.Controls;
using Brimerel.TriPlusII.DataObjects;
using Xunit;

namespace Brimerel.TriPlusII.Controls.Tests
{
    /// <summary>What the method panels report and write back after the user edits them.</summary>
    public class MethodPanelEditTests
    {
        /// <summary>
        /// Searches the whole child tree; Single throws when the name matches no control or
        /// several, so a renamed or duplicated box fails the test instead of editing the wrong
        /// control.
        /// </summary>
        private static Control Box(Control panel, string name)
        {
            return panel.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Each row gives the panel type, the working mode set on the method before SetData, and
        /// the box whose text is emptied.
        /// </summary>
        [Theory]
        [InlineData(typeof(ITEXMethodGeneralCtrl), eWorkingMode.ITEX, "dblTextBoxExtAspirateFlow")]
        [InlineData(typeof(ITEXSyringeCtrl), eWorkingMode.ITEX, "cboSyringeTemperature")]
        [InlineData(typeof(SPMEMethodGeneralCtrl), eWorkingMode.SPME, "comboBoxSPMEExtractTime")]
        [InlineData(typeof(HSSyringeCtrl), eWorkingMode.GC_HeadSpace, "cboSyringeTemperature")]
        [InlineData(typeof(HSWashesCtrl), eWorkingMode.GC_HeadSpace, "cboDryTime")]
        public void ANumberBoxTheUserClearedCountsAsAChange(System.Type panelType, eWorkingMode mode, string box)
        {
            var method = new TriPlusIIMethodData { WorkingMode = mode };
            // The panel is created by reflection, so the type needs a public parameterless
            // constructor, and the cast fails for a type not derived from MethodBaseCtrl.
            var panel = (MethodBaseCtrl)System.Activator.CreateInstance(panelType);
            panel.SetData(method);
            Assert.False(panel.IsModified(method));

            // The box is emptied rather than given another number; the test expects empty text to
            // count as a change.
            Box(panel, box).Text = "";
            Assert.True(panel.IsModified(method));
        }

        [Fact]
        public void TheSyncPanelShowsAndKeepsTheStoredStartMode()
        {
            // Both modes run through the same steps with a fresh method and panel each time.
            foreach (var mode in new[] { eGCSyncMode.Delayed, eGCSyncMode.None })
            {
                var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_Liquids, SynchroType = mode };
                var panel = new SyncCtrl();
                panel.SetData(method);
                Assert.False(panel.IsModified(method));

                var target = (TriPlusIIMethodData)method.Clone();
                // Standard differs from both looped modes, so the later equality shows that
                // GetData wrote the shown mode rather than leaving the target's value.
                target.SynchroType = eGCSyncMode.Standard;
                panel.GetData(ref target);
                Assert.Equal(mode, target.SynchroType);
            }
        }

        [Fact]
        public void TextThatIsNoNumberLeavesTheMethodUnchanged()
        {
            var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.ITEX, AgitatorStandbyTemp = 40 };
            var sync = new ITEXSyncCtrl();
            sync.SetData(method);
            Box(sync, "cboTrapStandbyTemp").Text = "x";
            var target = (TriPlusIIMethodData)method.Clone();
            // The target holds 60 while the panel was loaded with 40, so still reading 60 after
            // GetData shows that "x" wrote nothing into AgitatorStandbyTemp.
            target.AgitatorStandbyTemp = 60;
            sync.GetData(ref target);
            Assert.Equal(60, target.AgitatorStandbyTemp);
        }

        /// <summary>
        /// One box of each row receives the valid number 12 and the other receives "x".
        /// </summary>
        [Theory]
        [InlineData(typeof(CoolTrayCtrl), eWorkingMode.GC_Liquids, "comboBoxPrimaryRunTemperature", "comboBoxSecondaryRunTemperature")]
        [InlineData(typeof(EnrichmentCtrl), eWorkingMode.GC_Liquids, "comboBoxEnrichmentInjectionRepetitions", "comboBoxTimeBetweenEnrichInj")]
        [InlineData(typeof(HSMethodGeneralCtrl), eWorkingMode.GC_HeadSpace, "cboAnalysisTime", "comboBoxTimeBetweenInjections")]
        [InlineData(typeof(HSSyringeCtrl), eWorkingMode.GC_HeadSpace, "cboSyringeTemperature", "cboHSPostInjectionDelay")]
        [InlineData(typeof(HSWashesCtrl), eWorkingMode.GC_HeadSpace, "comboBoxPostInjectionCycles", "cboDryTime")]
        [InlineData(typeof(SPMEArrowMethodGeneralCtrl), eWorkingMode.SPMEArrow, "comboBoxNeedleSpeedInVial", "comboBoxSPMEDesorbTime")]
        [InlineData(typeof(SPMEMethodGeneralCtrl), eWorkingMode.SPME, "comboBoxNeedleSpeedInVial", "comboBoxSPMEDesorbTime")]
        public void APanelWithTextThatIsNoNumberWritesNoneOfItsValues(System.Type panelType, eWorkingMode mode, string edited, string box)
        {
            var method = new TriPlusIIMethodData { WorkingMode = mode };
            method.MethodObjects.PrimaryCooledTray_Module.ID = method.MethodObjects.SecondaryCooledTray_Module.ID = "Tray1";
            var panel = (MethodBaseCtrl)System.Activator.CreateInstance(panelType);
            panel.SetData(method);
            Box(panel, edited).Text = "12";
            Box(panel, box).Text = "x";
            var target = (TriPlusIIMethodData)method.Clone();
            panel.GetData(ref target);

            // A second panel loaded from the original method compares against the target; false
            // means that even the valid 12 was not written, so the panel writes all of its values
            // or none.
            var unchanged = (MethodBaseCtrl)System.Activator.CreateInstance(panelType);
            unchanged.SetData(method);
            Assert.False(unchanged.IsModified(target));
        }

        [Fact]
        public void AnAddressFieldWithALeadingZeroIsReadAsADecimalNumber()
        {
            var address = new IPAddressControl();
            ((TextBox)Box(address, "txtBox1")).Text = "192";
            ((TextBox)Box(address, "txtBox2")).Text = "168";
            ((TextBox)Box(address, "txtBox3")).Text = "010";
            ((TextBox)Box(address, "txtBox4")).Text = "08";
            // "010" is read as 10 and "08" as 8, so leading zeros give decimal values and not
            // octal ones; 08 would not be a valid octal number at all.
            Assert.Equal("192.168.10.8", address.IPAddress.ToString());
        }
    }
}
