/*
 * Shows the instruments an IInstrumentAccess reaches in a list and lets the user pick one or, with
 * MultiSelect, several. The constructor only builds the controls. OnLoad initializes the access,
 * fills the list sorted by name and preselects the first instrument that InitialSelector.Match
 * accepts, so InitialSelector and MultiSelect must be set before the form is shown. The OK button
 * follows the list's selection, and callers read SelectedInstrument or SelectedInstruments after
 * the dialog returns.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// Lets the user pick one of the instruments this client reaches; the first instrument the
    /// initial selector matches starts selected.
    /// </summary>
    public class InstrumentSelectorForm : Form
    {
        private readonly IInstrumentAccess m_InstrumentAccess;
        private readonly ListBox m_Instruments;
        private readonly Button m_ButtonOK;

        public InstrumentSelectorForm()
            : this(new InstrumentAccess())
        {
        }

        public InstrumentSelectorForm(IInstrumentAccess instrumentAccess)
        {
            m_InstrumentAccess = instrumentAccess;
            InitialSelector = new InstrumentSelector();

            // DisplayMember shows each instrument by its UniqueName, the same key OnLoad sorts by.
            m_Instruments = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, DisplayMember = "UniqueName" };
            // OK starts disabled and is enabled only while an item is selected (see the
            // SelectedIndexChanged handler below).
            m_ButtonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom, Enabled = false };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            // The panel is the button height plus 16, which leaves 8 pixels above and below the
            // buttons.
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = m_ButtonOK.Height + 16 };
            buttons.Controls.Add(m_ButtonOK);
            buttons.Controls.Add(cancel);

            Text = "Select Instrument";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(300, 260);
            // Cancel sits 8 pixels from the panel's right edge and OK 8 pixels left of it; the
            // right-bottom anchors keep that distance when the form is resized.
            cancel.Location = new Point(buttons.Width - cancel.Width - 8, 8);
            m_ButtonOK.Location = new Point(cancel.Left - m_ButtonOK.Width - 8, 8);
            // The filled list is added before the bottom panel because WinForms docks later-added
            // controls first, so the list takes only the space the panel leaves.
            Controls.Add(m_Instruments);
            Controls.Add(buttons);
            AcceptButton = m_ButtonOK;
            CancelButton = cancel;

            m_Instruments.SelectedIndexChanged += (sender, e) => m_ButtonOK.Enabled = m_Instruments.SelectedItem != null;
            // Double-clicking an item closes the modal dialog with OK, as the OK button would; a
            // double-click with nothing selected does nothing.
            m_Instruments.DoubleClick += (sender, e) =>
            {
                if (m_Instruments.SelectedItem != null)
                    DialogResult = DialogResult.OK;
            };
        }

        /// <summary>Chooses the instrument selected when the form opens.</summary>
        public InstrumentSelector InitialSelector { get; private set; }

        /// <summary>The instrument the user picked.</summary>
        public IInstrument SelectedInstrument
        {
            // In multi-select mode this is the first selected item; null when nothing is selected.
            get { return m_Instruments.SelectedItem as IInstrument; }
        }

        /// <summary>Whether the user may pick several instruments.</summary>
        public bool MultiSelect
        {
            get { return m_Instruments.SelectionMode == SelectionMode.MultiExtended; }
            set { m_Instruments.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }

        /// <summary>The instruments the user picked, in the order of the list.</summary>
        public System.Collections.Generic.IEnumerable<IInstrument> SelectedInstruments
        {
            get { return m_Instruments.SelectedItems.OfType<IInstrument>().ToList(); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Initialize runs on every load, before Instruments is read, and the items are cleared
            // first so that showing the form again does not list the instruments twice.
            m_InstrumentAccess.Initialize();
            m_Instruments.Items.Clear();
            // Sorted by UniqueName ignoring case in the current culture, e.g. "gc-2", "GC-3",
            // "Hplc".
            foreach (IInstrument instrument in m_InstrumentAccess.Instruments.OrderBy(instrument => instrument.UniqueName, StringComparer.CurrentCultureIgnoreCase))
                m_Instruments.Items.Add(instrument);
            if (InitialSelector.Match != null)
            {
                // The match is searched in the access's own order, not the sorted list, so "first"
                // means first in Instruments; setting SelectedItem raises SelectedIndexChanged and
                // so enables OK, while with no match nothing is selected and OK stays disabled.
                var initial = m_InstrumentAccess.Instruments.FirstOrDefault(InitialSelector.Match);
                if (initial != null)
                    m_Instruments.SelectedItem = initial;
            }
        }
    }

    /// <summary>Chooses instruments by a condition.</summary>
    public class InstrumentSelector
    {
        /// <summary>The condition an instrument must meet.</summary>
        public Func<IInstrument, bool> Match { get; set; }
    }
}
