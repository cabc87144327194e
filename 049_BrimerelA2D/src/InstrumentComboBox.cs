/*
 * Fills a drop-down list with the instruments set in an instrument map and preselects one.
 * SetInstrumentInfo walks every InstrumentID value, keeps those fully present in the map that have
 * a non-empty name, wraps each in an InstrumentHelper and binds the list; the display and value
 * members set in the constructor point at the helper's properties.
 */
namespace Brimerel.A2D
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.DDK;

    internal class InstrumentComboBox : ComboBox
    {
        #region Constructors

        public InstrumentComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            this.DisplayMember = nameof(InstrumentHelper.InstrumentName);
            this.ValueMember = nameof(InstrumentHelper.InstrumentId);
        }

        #endregion


        #region Methods

        public void SetInstrumentInfo(IInstrumentInfo instrumentInfo, long selectedInstrumentId, long defaultInstrumentId)
        {
            var instruments = new List<InstrumentHelper>();
            var selectedIndex = -1;
            var index = 0;

            // A zero id counts as no selection and falls back to the default.
            if (selectedInstrumentId == 0)
                selectedInstrumentId = defaultInstrumentId;

            foreach (int instrumentID in Enum.GetValues(typeof(InstrumentID)))
            {
                // Keeps a value only if all its bits are set in the map; with map 5, value 4
                // passes and 2 is skipped.
                if ((instrumentID & instrumentInfo.InstrumentMap) != instrumentID)
                    continue;

                var name = instrumentInfo.GetInstrumentName((InstrumentID)instrumentID);
                if (string.IsNullOrEmpty(name))
                    continue;

                instruments.Add(new InstrumentHelper(name, instrumentID));
                if (instrumentID == selectedInstrumentId)
                    selectedIndex = index;
                // Only added items advance index, so selectedIndex matches the position in the
                // bound list.
                ++index;
            }

            DataSource = instruments;

            if (selectedIndex >= 0 && selectedIndex < Items.Count)
                SelectedIndex = selectedIndex;
        }

        #endregion

        #region internal classes

        internal class InstrumentHelper
        {
            private readonly string m_InstrumentName;
            private readonly int m_InstrumentId;

            public string InstrumentName => m_InstrumentName;

            public int InstrumentId => m_InstrumentId;

            public InstrumentHelper(string name, int id)
            {
                m_InstrumentName = name;
                m_InstrumentId = id;
            }
        }

        #endregion
    }
}
