/*
 * Fills the instrument combo box from an instrument info with instruments 1, 3 and 6 in its map
 * and instrument 3 as the default. It then checks that the names are listed once each, in map
 * order, and that the default is selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK;
using Xunit;

namespace Brimerel.A2D.Tests
{
    public class InstrumentComboBoxTests
    {
        /// <summary>Instruments 1, 3 and 6 of the instrument map.</summary>
        private class ThreeInstruments : IInstrumentInfo
        {
            /// <summary>
            /// Names exist only for the mapped instruments; any other id gets an empty name.
            /// </summary>
            private readonly Dictionary<InstrumentID, string> m_Names = new Dictionary<InstrumentID, string>
            {
                { InstrumentID.Ins1, "HPLC" }, { InstrumentID.Ins3, "GC" }, { InstrumentID.Ins6, "IC" },
            };

            /// <summary>
            /// ORs the three flag values, so only those three bits are set.
            /// </summary>
            public int InstrumentMap { get { return (int)(InstrumentID.Ins1 | InstrumentID.Ins3 | InstrumentID.Ins6); } }

            public string GetInstrumentName(InstrumentID id)
            {
                string name;
                return m_Names.TryGetValue(id, out name) ? name : string.Empty;
            }
        }

        [Fact]
        public void ListsEachInstrumentOfTheMapOnceAndSelectsTheDefault()
        {
            // A BindingContext is given because the combo is never placed on a form, and its
            // SelectedValue comes from data binding.
            var combo = new InstrumentComboBox { BindingContext = new BindingContext() };
            combo.SetInstrumentInfo(new ThreeInstruments(), 0, (long)InstrumentID.Ins3);

            Assert.Equal(new[] { "HPLC", "GC", "IC" },
                combo.Items.Cast<InstrumentComboBox.InstrumentHelper>().Select(i => i.InstrumentName).ToArray());
            // SelectedValue is compared with the int value of Ins3, although the default was
            // passed as a long.
            Assert.Equal((int)InstrumentID.Ins3, combo.SelectedValue);
        }
    }
}
