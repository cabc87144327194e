// Written from its callers in 044 (PanelEditorFormManager, the instrument view's DesignControlPanel, the navigator):
// the editor window of a stored control panel. A panel document lists its controls (a Control element a symbol);
// the editor shows the symbol paths one a line and, on OK, writes them back into the panel's document and saves
// the panel into the store it was read from.
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;

namespace Mivotor.Chromeleon.InstrumentViews
{
    internal class EditorForm : Form
    {
        private const string ControlElement = "Control";
        private const string SymbolAttribute = "Symbol";

        private readonly TextBox m_TextBoxSymbols;
        private readonly Button m_ButtonOk;
        private readonly Button m_ButtonCancel;

        public EditorForm(IPanelSet panelSet, IPanelItem panelItem)
        {
            if (panelSet == null)
                throw new ArgumentNullException("panelSet");
            if (panelItem == null)
                throw new ArgumentNullException("panelItem");
            PanelSet = panelSet;
            PanelItem = panelItem;

            Text = panelItem.Name;
            m_TextBoxSymbols = new TextBox { Name = "m_TextBoxSymbols", Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, AcceptsReturn = true };
            m_ButtonOk = new Button { Name = "m_ButtonOk", Text = Resources.OK, AutoSize = true };
            m_ButtonCancel = new Button { Name = "m_ButtonCancel", Text = Resources.Cancel, AutoSize = true, DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Name = "m_PanelButtons", Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(m_ButtonCancel);
            buttons.Controls.Add(m_ButtonOk);
            Controls.Add(m_TextBoxSymbols);
            Controls.Add(buttons);
            CancelButton = m_ButtonCancel;
            m_ButtonOk.Click += OnOkClick;
            m_ButtonCancel.Click += (sender, e) => Close();

            m_TextBoxSymbols.Lines = SymbolElements().Select(element => element.GetAttribute(SymbolAttribute)).ToArray();
        }

        /// <summary>The set the panel belongs to (its panels are read from and saved to the set's panel stores).</summary>
        public IPanelSet PanelSet { get; private set; }

        public IPanelItem PanelItem { get; private set; }

        public IDiscoveryAccess DiscoveryAccess { get; set; }

        private XmlElement Root
        {
            get { return PanelItem.Document.DocumentElement; }
        }

        private XmlElement[] SymbolElements()
        {
            return Root.ChildNodes.OfType<XmlElement>().Where(element => element.Name == ControlElement).ToArray();
        }

        /// <summary>The controls become the lines entered (empty lines left out), and the panel is saved into its store.</summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            foreach (XmlElement element in SymbolElements())
                Root.RemoveChild(element);
            foreach (string path in m_TextBoxSymbols.Lines.Select(line => line.Trim()).Where(line => line.Length > 0))
            {
                XmlElement control = PanelItem.Document.CreateElement(ControlElement);
                control.SetAttribute(SymbolAttribute, path);
                Root.AppendChild(control);
            }

            IStorageManager storageManager;
            if (PanelStorage.TryGetCustomStorageManager(PanelSet.PanelProvider, PanelItem.StorageManagerId, out storageManager))
                PanelStorage.SaveCustomPanel(storageManager, PanelItem, null);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
