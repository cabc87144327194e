/*
 * Checks that the headspace general page shows the syringe volume stored in the method and writes
 * the chosen volume and needle length back into another method. The panel is given a method with a
 * 2.5 volume, and its combos and GetData are then inspected.
 */
using System.Linq;
using System.Windows.Forms;
using Brimerel.TriPlusII.Controls;
using Brimerel.TriPlusII.DataObjects;
using Xunit;

namespace Brimerel.TriPlusII.Controls.Tests
{
    public class HSMethodGeneralCtrlTests
    {
        /// <summary>
        /// Searches all nested containers of the panel. Single fails if the name is missing or used
        /// by more than one combo.
        /// </summary>
        private static ComboBox Combo(Control panel, string name)
        {
            return panel.Controls.Find(name, true).OfType<ComboBox>().Single();
        }

        [Fact]
        public void GeneralPageListsTheHeadspaceSyringesAndKeepsTheChosenOne()
        {
            var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace };
            // 2.5 is one of the three volumes offered, so it can be shown as the chosen one.
            method.FirstInjectorData.HSSyringeVolume = 2.5;
            var panel = new HSMethodGeneralCtrl();
            panel.SetData(method);

            ComboBox volumes = Combo(panel, "comboBoxSyringeVolume"), needles = Combo(panel, "comboBoxSyringeNeedleLength");
            Assert.Equal(new[] { "1.0", "2.5", "5.0" }, volumes.Items.Cast<string>().ToArray());
            Assert.Equal("2.5", volumes.Text);
            // Only one needle length is offered, and it is chosen even though the method did not
            // set one.
            Assert.Equal(new[] { "65" }, needles.Items.Cast<string>().ToArray());
            Assert.Equal("65", needles.Text);
            // A panel just filled from a method reports no change against that same method.
            Assert.False(panel.IsModified(method));

            var target = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace };
            // The target's needle length is zeroed, so the 65 read back can only come from the
            // panel.
            target.FirstInjectorData.HSSyringeNeedleLength = 0;
            panel.GetData(ref target);
            Assert.Equal(2.5, target.FirstInjectorData.HSSyringeVolume);
            Assert.Equal(65, target.FirstInjectorData.HSSyringeNeedleLength);
        }
    }
}
