// Namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement: the project's panel management (panel
// items, panel sets and where they are stored), written from its callers in 044 (no file of the first commit declares it).
// A panel item is kept as an XML document: <Panel Id Name Description HelpText ModuleId Caption Owner> with
// <Macro Name Value/> and <Control Symbol Text/> children; its control panel shows one line a control.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement
{
    /// <summary>What the device menus group panels by.</summary>
    public interface IPanelItemBase
    {
        /// <summary>The device (module) the panel belongs to; empty for an instrument-wide panel.</summary>
        string ModuleId { get; }
    }

    /// <summary>A control panel as it is stored.</summary>
    public interface IPanelItem : IPanelItemBase
    {
        Guid Id { get; }

        string Name { get; }

        string Description { get; }

        string HelpText { get; }

        /// <summary>The user whose own panel this is; empty for a shared panel.</summary>
        string Owner { get; set; }

        /// <summary>The instrument the panel's controls are bound to.</summary>
        Uri InstrumentUrl { get; set; }

        PanelMacrosDictionary Macros { get; }

        /// <summary>The macros the caption is resolved with (the panel's, then the set's overrides).</summary>
        PanelMacrosDictionary InternalMacros { get; }

        /// <summary>The caption formula of the panel's tab, null when the panel has none.</summary>
        PanelControlCaption InternalCaption { get; }

        /// <summary>The symbol the caption is linked to, null when it is linked to none.</summary>
        PanelLink InternalLink { get; }

        /// <summary>The panel's document.</summary>
        XmlDocument Document { get; }

        /// <summary>The id of the storage manager the panel was read from.</summary>
        string StorageManagerId { get; }

        /// <summary>Where the home tab places the panel: above 0 at the bottom (by number), 0 on the left, -1 on the right.</summary>
        int Block { get; }

        /// <summary>Creates the control panel of the item for the host (its controls bound to InstrumentUrl).</summary>
        ControlPanel GetControlPanel(Control host, IPanelSet panelSet);

        /// <summary>Takes the control panels made for the host off it and disposes them.</summary>
        void RemoveControlPanelHost(Control host);
    }

    /// <summary>The symbol a panel's caption is linked to: its macros resolved in a symbol table.</summary>
    public class PanelLink : ISymbol
    {
        private readonly string m_Path;

        public PanelLink(string path)
        {
            m_Path = path ?? string.Empty;
        }

        public PanelMacrosDictionary Macros { get; set; }

        public ISymbolTable SymbolTable { get; set; }

        /// <summary>The symbol the link names once its macros are replaced, or null.</summary>
        public ISymbol Target
        {
            get
            {
                if (SymbolTable == null)
                    return null;
                string path = m_Path;
                if (Macros != null)
                {
                    foreach (var macro in Macros)
                        path = path.Replace("{" + macro.Key + "}", macro.Value);
                }
                string[] parts = path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                ISymbol symbol = parts.Length == 0 ? null : SymbolTable.Child(parts[0]);
                for (int i = 1; symbol != null && i < parts.Length; i++)
                    symbol = symbol.Child(parts[i]);
                return symbol;
            }
        }

        public string Name
        {
            get { return Target != null ? Target.Name : m_Path; }
        }

        public SymbolType Type
        {
            get { return Target != null ? Target.Type : SymbolType.Device; }
        }

        public IEnumerable<ISymbol> Children
        {
            get { return Target != null ? Target.Children : Enumerable.Empty<ISymbol>(); }
        }

        public ISymbol Child(string name)
        {
            return Target != null ? Target.Child(name) : null;
        }
    }

    /// <summary>A panel item read from its XML document.</summary>
    public class PanelItem : IPanelItem
    {
        private readonly XmlDocument m_Document;
        private readonly PanelMacrosDictionary m_Macros = new PanelMacrosDictionary();
        private readonly PanelMacrosDictionary m_InternalMacros = new PanelMacrosDictionary();
        private readonly List<Tuple<Control, ControlPanel>> m_Panels = new List<Tuple<Control, ControlPanel>>();

        public PanelItem(XmlDocument document, string managerId)
        {
            m_Document = document;
            StorageManagerId = managerId;
            XmlElement root = document.DocumentElement;
            Guid id;
            Id = Guid.TryParse(root.GetAttribute("Id"), out id) ? id : Guid.NewGuid();
            Name = root.GetAttribute("Name");
            Description = root.GetAttribute("Description");
            HelpText = root.GetAttribute("HelpText");
            ModuleId = root.GetAttribute("ModuleId");
            int block;
            Block = int.TryParse(root.GetAttribute("Block"), out block) ? block : 0;
            Owner = root.GetAttribute("Owner");
            foreach (XmlElement macro in root.SelectNodes("Macro"))
                m_Macros[macro.GetAttribute("Name")] = macro.GetAttribute("Value");
            if (root.HasAttribute("Caption"))
            {
                InternalCaption = new PanelControlCaption { FormulaPreview = root.GetAttribute("Caption") };
                if (root.HasAttribute("Link"))
                    InternalLink = new PanelLink(root.GetAttribute("Link"));
            }
        }

        /// <summary>The storage manager the item was read from.</summary>
        public string StorageManagerId { get; private set; }

        public Guid Id { get; private set; }

        public int Block { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string HelpText { get; private set; }

        public string ModuleId { get; private set; }

        public string Owner { get; set; }

        public Uri InstrumentUrl { get; set; }

        public PanelMacrosDictionary Macros
        {
            get { return m_Macros; }
        }

        public PanelMacrosDictionary InternalMacros
        {
            get { return m_InternalMacros; }
        }

        public PanelControlCaption InternalCaption { get; private set; }

        public PanelLink InternalLink { get; private set; }

        public XmlDocument Document
        {
            get
            {
                m_Document.DocumentElement.SetAttribute("Owner", Owner ?? string.Empty);
                return m_Document;
            }
        }

        public ControlPanel GetControlPanel(Control host, IPanelSet panelSet)
        {
            var panel = new ControlPanel(Document)
            {
                Name = Name,
                Font = host != null ? host.Font : Control.DefaultFont,
                Macros = new PanelMacrosDictionary(Macros),
            };
            panel.InstrumentUri = InstrumentUrl ?? (panelSet != null ? panelSet.AttachedInstrument : null);
            if (host != null)
                m_Panels.Add(Tuple.Create(host, panel));
            return panel;
        }

        public void RemoveControlPanelHost(Control host)
        {
            foreach (var entry in m_Panels.Where(item => item.Item1 == host).ToList())
            {
                m_Panels.Remove(entry);
                if (entry.Item2.Parent != null)
                    entry.Item2.Parent.Controls.Remove(entry.Item2);
                entry.Item2.Dispose();
            }
        }

        /// <summary>The document of a panel that shows the symbols given (a path each).</summary>
        public static XmlDocument CreateDocument(string name, string moduleId, IEnumerable<string> symbolPaths)
        {
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("Panel");
            root.SetAttribute("Id", Guid.NewGuid().ToString());
            root.SetAttribute("Name", name);
            root.SetAttribute("ModuleId", moduleId ?? string.Empty);
            document.AppendChild(root);
            foreach (string path in symbolPaths)
            {
                XmlElement control = document.CreateElement("Control");
                control.SetAttribute("Symbol", path);
                root.AppendChild(control);
            }
            return document;
        }
    }
}
