// Where panels and panel sets are kept, written from their callers in 044 (and 005's, which registers the stores'
// names as host names): each storage manager is a folder of XML documents (one a panel or panel set). Default holds
// the panels shipped beside the program (folder Panels), Local the user's own, Custom the panels and sets shared on
// this computer, Cache those kept as last read, Domain those shared in the domain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement
{
    /// <summary>A store of panels or panel sets.</summary>
    public interface IStorageManager
    {
        string Id { get; }

        /// <summary>The stored documents whose names match the pattern ("*" for all), as one listing.</summary>
        XElement QueryObjects(string match);

        /// <summary>The names of the stored documents.</summary>
        IEnumerable<string> Names { get; }

        void DeleteObject(string name);

        /// <summary>The document stored under the name, or null.</summary>
        XmlDocument LoadObject(string name);

        void SaveObject(string name, XmlDocument document);
    }

    /// <summary>The storage managers a view reads panels or panel sets from, in the order they are asked.</summary>
    public interface IStorageManagerProvider
    {
        IEnumerable<IStorageManager> Managers { get; }
    }

    /// <summary>A storage manager over a folder of XML documents.</summary>
    public class PanelStorageManager : IStorageManager
    {
        private static readonly PanelStorageManager m_Default = new PanelStorageManager("Default",
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Panels"));

        private static readonly PanelStorageManager m_Local = new PanelStorageManager("Local",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Chromeleon", "Panels"));

        private static readonly PanelStorageManager m_Cache = new PanelStorageManager("Cache",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Chromeleon", "PanelCache"));

        private static readonly PanelStorageManager m_Domain = new PanelStorageManager("Domain",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Chromeleon", "DomainPanels"));

        private readonly string m_Folder;

        public PanelStorageManager(string id, string folder)
        {
            Id = id;
            m_Folder = folder;
        }

        /// <summary>The panels shipped with the program.</summary>
        public static PanelStorageManager Default
        {
            get { return m_Default; }
        }

        /// <summary>The panels of the user on this computer.</summary>
        public static PanelStorageManager Local
        {
            get { return m_Local; }
        }

        /// <summary>The panels kept on this computer as they were last read from elsewhere (written from 005's caller).</summary>
        public static PanelStorageManager Cache
        {
            get { return m_Cache; }
        }

        /// <summary>
        /// The panels shared in the domain (written from 005's caller). The discovery server keeps the domain's items
        /// (025's IDomainItemStorageManager), reached only through the licence certificate: here they are a folder of
        /// the computer's common data.
        /// </summary>
        public static PanelStorageManager Domain
        {
            get { return m_Domain; }
        }

        /// <summary>The name of the store; registered as a fixed host name (as are the panels' addresses, 025's SinglePanelData).</summary>
        public string Id { get; private set; }

        public XElement QueryObjects(string match)
        {
            var listing = new XElement("Objects");
            if (Directory.Exists(m_Folder))
            {
                var pattern = new Regex("^" + Regex.Escape(match ?? "*").Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                foreach (string file in Directory.GetFiles(m_Folder, "*.xml").OrderBy(item => item, StringComparer.OrdinalIgnoreCase))
                {
                    if (pattern.IsMatch(Path.GetFileNameWithoutExtension(file)))
                        listing.Add(XElement.Load(file));
                }
            }
            return listing;
        }

        public IEnumerable<string> Names
        {
            get
            {
                return Directory.Exists(m_Folder)
                    ? Directory.GetFiles(m_Folder, "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(item => item, StringComparer.OrdinalIgnoreCase).ToList()
                    : new List<string>();
            }
        }

        public void DeleteObject(string name)
        {
            string file = FileOf(name);
            if (File.Exists(file))
                File.Delete(file);
        }

        public XmlDocument LoadObject(string name)
        {
            string file = FileOf(name);
            if (!File.Exists(file))
                return null;
            var document = new XmlDocument();
            document.Load(file);
            return document;
        }

        public void SaveObject(string name, XmlDocument document)
        {
            Directory.CreateDirectory(m_Folder);
            document.Save(FileOf(name));
        }

        private string FileOf(string name)
        {
            foreach (char invalid in Path.GetInvalidFileNameChars())
                name = name.Replace(invalid, '_');
            return Path.Combine(m_Folder, name + ".xml");
        }
    }

    /// <summary>The panels shared by the users of this computer.</summary>
    public class CustomStorageManager : PanelStorageManager
    {
        public const string CustomId = "Custom";

        public CustomStorageManager()
            : base(CustomId, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Chromeleon", "Panels"))
        {
        }
    }

    /// <summary>The panel sets shared by the users of this computer.</summary>
    public class CustomPanelSetStorageManager : PanelStorageManager
    {
        public CustomPanelSetStorageManager(IDiscoveryAccess discoveryAccess)
            : base(CustomStorageManager.CustomId, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Chromeleon", "PanelSets"))
        {
            DiscoveryAccess = discoveryAccess;
        }

        public IDiscoveryAccess DiscoveryAccess { get; private set; }

        /// <summary>Stores the panel set (its panel names and its instrument) for the user.</summary>
        public void SavePanelSet(LogonUserData userData, IPanelSet panelSet)
        {
            if (panelSet == null)
                throw new ArgumentNullException("panelSet");
            XElement element = SinglePanelSetData.ToXml(panelSet, new[] { panelSet.AttachedInstrument });
            if (userData != null && userData.User != null)
                element.SetAttributeValue("SavedBy", userData.User.Name);
            SaveObject(panelSet.Name, StorageListing.ToXmlDocument(element));
        }
    }

    /// <summary>Where an instrument view reads its panels: shipped, then shared, then the user's own.</summary>
    public class PanelStorageManagerProvider : IStorageManagerProvider
    {
        private readonly IStorageManager[] m_Managers;

        public PanelStorageManagerProvider(IDiscoveryAccess discoveryAccess)
        {
            DiscoveryAccess = discoveryAccess;
            m_Managers = new IStorageManager[] { PanelStorageManager.Default, new CustomStorageManager(), PanelStorageManager.Local };
        }

        public IDiscoveryAccess DiscoveryAccess { get; private set; }

        public IEnumerable<IStorageManager> Managers
        {
            get { return m_Managers; }
        }
    }

    /// <summary>Where an instrument view reads its panel sets.</summary>
    public class PanelSetStorageManagerProvider : IStorageManagerProvider
    {
        private readonly IStorageManager[] m_Managers;

        public PanelSetStorageManagerProvider(IDiscoveryAccess discoveryAccess)
        {
            m_Managers = new IStorageManager[] { new CustomPanelSetStorageManager(discoveryAccess) };
        }

        public IEnumerable<IStorageManager> Managers
        {
            get { return m_Managers; }
        }
    }

    /// <summary>Reads and writes panels.</summary>
    public static class PanelStorage
    {
        /// <summary>Whether the panel has controls to show.</summary>
        public static bool CanBeShown(IPanelItem panelItem)
        {
            return panelItem != null && panelItem.Document != null && panelItem.Document.DocumentElement.HasChildNodes;
        }

        /// <summary>Whether the set has a panel to show.</summary>
        public static bool CanBeShown(IPanelSet panelSet)
        {
            return panelSet != null && panelSet.PanelItems.Any(CanBeShown);
        }

        /// <summary>Whether both sets hold the same panels under the same name.</summary>
        public static bool IsEquivalent(IPanelSet left, IPanelSet right)
        {
            if (left == null || right == null)
                return ReferenceEquals(left, right);
            return string.Equals(left.Name, right.Name, StringComparison.OrdinalIgnoreCase)
                && left.PanelItems.Select(item => item.Id).SequenceEqual(right.PanelItems.Select(item => item.Id));
        }

        /// <summary>Whether the set is made by the program (its panels are not read from a store).</summary>
        public static bool IsFixed(IPanelSet panelSet)
        {
            return panelSet is AutogeneratedPanelSet || panelSet is HomePanelSet || panelSet is EquilibrationPanelSet || panelSet is StatusPanelSet;
        }

        public static IPanelItem LoadPanelItem(IStorageManager storageManager, string name)
        {
            XmlDocument document = storageManager == null ? null : storageManager.LoadObject(name);
            return document == null ? null : new PanelItem(document, storageManager.Id);
        }

        /// <summary>Whether the panel is kept in a store.</summary>
        public static bool PanelExists(IPanelItem panelItem)
        {
            return panelItem != null && panelItem.StorageManagerId != null;
        }

        public static XmlDocument GetControlPanelXmlDoc(IPanelItem panelItem)
        {
            return panelItem.Document;
        }

        /// <summary>Stores the panel (its document) in the store.</summary>
        public static void SaveCustomPanel(IStorageManager storageManager, IPanelItem panelItem, Control controlPanel)
        {
            if (storageManager == null)
                throw new ArgumentNullException("storageManager");
            storageManager.SaveObject(panelItem.Name, panelItem.Document);
        }

        public static bool TryGetCustomStorageManager(IStorageManagerProvider provider, string id, out IStorageManager manager)
        {
            manager = provider == null ? null : provider.Managers.FirstOrDefault(item => item.Id == id);
            return manager != null;
        }

        /// <summary>A panel for each device of the instrument, showing the device's properties.</summary>
        internal static IEnumerable<IPanelItem> CreateDevicePanels(IInstrument instrument)
        {
            var panels = new List<IPanelItem>();
            ISymbolTable symbolTable = instrument.SymbolTable;
            if (symbolTable == null)
                return panels;
            foreach (ISymbol device in symbolTable.Devices)
            {
                var paths = device.Children.Where(child => child.Type == SymbolType.Property || child.Type == SymbolType.ChannelProperty)
                    .Select(child => device.Name + "." + child.Name);
                panels.Add(new PanelItem(PanelItem.CreateDocument(device.Name, device.Name, paths), null));
            }
            return panels;
        }
    }

    /// <summary>Reads the listings of the storage managers.</summary>
    internal static class StorageListing
    {
        public static IEnumerable<XElement> Elements(XElement listing, string name)
        {
            return listing == null ? Enumerable.Empty<XElement>() : listing.Elements(name);
        }

        public static XmlDocument ToXmlDocument(XElement element)
        {
            var document = new XmlDocument();
            document.LoadXml(element.ToString());
            return document;
        }
    }

    /// <summary>The panel sets of the instrument views, kept once a process for each instrument.</summary>
    public class PanelSetCache
    {
        private const string InstallationName = "Installation";
        private const string DiagnosticsName = "Diagnostics";
        private const string TroubleshootingName = "Troubleshooting";
        private const string GeneralTroubleshootingName = "GeneralTroubleshooting";

        private readonly IStorageManagerProvider m_PanelSetProvider;
        private readonly IStorageManagerProvider m_PanelProvider;
        private readonly Dictionary<Uri, IPanelSet> m_Autogenerated = new Dictionary<Uri, IPanelSet>();
        private readonly Dictionary<Uri, IPanelSet> m_LastUsed = new Dictionary<Uri, IPanelSet>();

        public PanelSetCache(IStorageManagerProvider panelSetProvider, IStorageManagerProvider panelProvider)
        {
            m_PanelSetProvider = panelSetProvider;
            m_PanelProvider = panelProvider;
        }

        public IPanelSet GetAutogeneratedPanelSet(IInstrument instrument)
        {
            IPanelSet panelSet;
            if (!m_Autogenerated.TryGetValue(instrument.ApplicationUri, out panelSet))
            {
                panelSet = new AutogeneratedPanelSet(instrument);
                m_Autogenerated[instrument.ApplicationUri] = panelSet;
            }
            return panelSet;
        }

        public IPanelSet GetLastUsedPanelSet(IInstrument instrument)
        {
            IPanelSet panelSet;
            return instrument != null && m_LastUsed.TryGetValue(instrument.ApplicationUri, out panelSet) ? panelSet : null;
        }

        public void SetLastUsedPanelSet(IInstrument instrument, IPanelSet panelSet)
        {
            if (instrument == null)
                return;
            if (panelSet == null)
                m_LastUsed.Remove(instrument.ApplicationUri);
            else
                m_LastUsed[instrument.ApplicationUri] = panelSet;
        }

        public IPanelSet GetInstallationPanelSet(IInstrument instrument)
        {
            return FindStored(instrument, InstallationName);
        }

        public IPanelSet GetDiagnosticsPanelSet(IInstrument instrument)
        {
            return FindStored(instrument, DiagnosticsName);
        }

        public IPanelSet GetTroubleshootingPanelSet(IInstrument instrument)
        {
            return FindStored(instrument, TroubleshootingName);
        }

        public IPanelSet GetGeneralTroubleshootingPanelSet(IInstrument instrument)
        {
            return FindStored(instrument, GeneralTroubleshootingName);
        }

        /// <summary>The stored troubleshooting sets of the instrument's devices (named "Troubleshooting_device").</summary>
        public List<IPanelSet> GetDeviceTroubleshootingPanelSets(IInstrument instrument)
        {
            return FindStoredForDevices(instrument, TroubleshootingName);
        }

        public List<IPanelSet> GetDeviceDiagnosticsPanelSets(IInstrument instrument)
        {
            return FindStoredForDevices(instrument, DiagnosticsName);
        }

        private List<IPanelSet> FindStoredForDevices(IInstrument instrument, string kind)
        {
            var result = new List<IPanelSet>();
            foreach (var device in instrument.Devices)
            {
                IPanelSet panelSet = FindStored(instrument, kind + "_" + device.Name);
                if (panelSet != null)
                    result.Add(panelSet);
            }
            return result;
        }

        private IPanelSet FindStored(IInstrument instrument, string name)
        {
            foreach (IStorageManager manager in m_PanelSetProvider.Managers)
            {
                SinglePanelSetData data = new PanelSetsData(manager.QueryObjects(name)).PanelSets.FirstOrDefault();
                if (data != null)
                    return new PanelSet(m_PanelSetProvider, manager.Id, m_PanelProvider, data) { AttachedInstrument = instrument.ApplicationUri };
            }
            return null;
        }
    }
}
