// Namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls (040 holds the interfaces the panel
// controls plug into): the control panel an instrument view shows for a panel item, and the containers a panel
// is laid out in, written from their callers in 044. A control panel shows a line a control of its panel
// document: the symbol's name and its online value in the instrument the panel is bound to.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls
{
    public class ControlPanel : UserControl, IControlPanel, ISymbolMacros
    {
        private readonly XmlDocument m_Document;
        private readonly TableLayout m_Table;
        private PanelMacrosDictionary m_Macros = new PanelMacrosDictionary();
        private Uri m_InstrumentUri;
        private IInstrument m_Instrument;

        public ControlPanel(XmlDocument document)
        {
            m_Document = document;
            AutoScroll = true;
            m_Table = new TableLayout { Name = "m_Table", Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, OwnerPanel = this };
            Controls.Add(m_Table);
            BuildControls();
        }

        /// <summary>The instrument the panel's controls show (the instrument access finds it by InstrumentUri, as eWorkflowManagerForm reaches it).</summary>
        public IInstrument Instrument
        {
            get { return m_Instrument; }
        }

        /// <summary>The instrument the panel is bound to; null detaches the panel.</summary>
        public Uri InstrumentUri
        {
            get { return m_InstrumentUri; }
            set
            {
                m_InstrumentUri = value;
                m_Instrument = value == null ? null : new InstrumentAccess().GetInstrument(value);
                UpdateValues();
            }
        }

        /// <summary>Whether the panel is the one its view opened; a sub panel opened from it sets false.</summary>
        public bool IsMainPanel { get; set; } = true;

        /// <summary>Detaches the panel from its instrument: its values are cleared and no longer follow the instrument.</summary>
        public void Close()
        {
            InstrumentUri = null;
        }

        public PanelMacrosDictionary Macros
        {
            get { return m_Macros; }
            set
            {
                m_Macros = value ?? new PanelMacrosDictionary();
                UpdateValues();
            }
        }

        public bool TryGetValue(string macro, out string expression)
        {
            return m_Macros.TryGetValue(macro, out expression);
        }

        private IEnumerable<XmlElement> ControlElements
        {
            get { return m_Document == null ? Enumerable.Empty<XmlElement>() : m_Document.DocumentElement.SelectNodes("Control").OfType<XmlElement>(); }
        }

        private void BuildControls()
        {
            int row = 0;
            foreach (XmlElement element in ControlElements)
            {
                string path = element.GetAttribute("Symbol");
                string text = element.HasAttribute("Text") ? element.GetAttribute("Text") : path;
                m_Table.Controls.Add(new Label { Name = "m_Label" + row, Text = text, AutoSize = true, Margin = new Padding(3, 6, 3, 3) }, 0, row);
                m_Table.Controls.Add(new Label { Name = "m_Value" + row, Tag = path, AutoSize = true, Margin = new Padding(3, 6, 3, 3) }, 1, row);
                row++;
            }
            m_Table.RowCount = Math.Max(row, 1);
        }

        /// <summary>Shows the online value of each control's symbol.</summary>
        public void UpdateValues()
        {
            foreach (Label value in m_Table.Controls.OfType<Label>().Where(label => label.Tag is string))
            {
                ISymbol symbol = FindSymbol((string)value.Tag);
                var numeric = symbol as INumericProperty;
                var text = symbol as IStringProperty;
                object online = numeric != null ? (object)numeric.OnlineSymbolValue : text != null ? text.OnlineSymbolValue : null;
                value.Text = online != null ? online.ToString() : string.Empty;
            }
        }

        private ISymbol FindSymbol(string path)
        {
            if (m_Instrument == null || m_Instrument.SymbolTable == null || string.IsNullOrEmpty(path))
                return null;
            foreach (var macro in m_Macros)
                path = path.Replace("{" + macro.Key + "}", macro.Value);
            string[] parts = path.Split('.');
            ISymbol symbol = m_Instrument.SymbolTable.Child(parts[0]);
            for (int i = 1; symbol != null && i < parts.Length; i++)
                symbol = symbol.Child(parts[i]);
            return symbol;
        }
    }

    /// <summary>The table a control panel lays its controls out in.</summary>
    public class TableLayout : TableLayoutPanel, INeedsPanelInfo
    {
        public IControlPanel OwnerPanel { get; set; }
    }

    /// <summary>A group of controls on a control panel.</summary>
    public class OnlineCustomPanel : Panel
    {
    }

    /// <summary>Tabs on a control panel.</summary>
    public class OnlineCustomTabControl : TabControl
    {
    }

    public class OnlineCustomTabPage : TabPage
    {
    }

    /// <summary>Two parts of a control panel beside each other.</summary>
    public class OnlineCustomSplitContainer : SplitContainer
    {
    }
}
