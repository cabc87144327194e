// Written from the callers in 039 (SequenceWizard creates it; its pages read and write it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using log4net;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.VisualComponents.Properties;
using Mivotor.Common.Configuration;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>
    /// The values the pages of the sequence wizard share. The configuration used last with an instrument
    /// and inject device is kept in the user's settings (section SequenceWizardSection, setting
    /// <see cref="HistoryCollection.HistoryItemId"/>) and offered again as <see cref="ConfigurationTemplate"/>
    /// when the wizard meets the same instrument and inject device.
    /// </summary>
    public class SequenceWizardContext : ISequenceWizardContext
    {
        private const string SequenceWizardSection = "SequenceWizardSection";

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(SequenceWizardContext));

        private readonly HistoryCollection m_History;
        private readonly List<IWildcard> m_InjectionNamePatternList;
        private readonly List<ISpectraLibrary> m_SpectralLibraries = new List<ISpectraLibrary>();
        private IInstrument m_Instrument;
        private IDevice m_InjectDevice;
        private IInstrument m_InstrumentOfInjectDevice;
        private bool m_InjectDeviceSet;
        private SequenceConfigurationHistory m_ConfigurationTemplate;

        public SequenceWizardContext(WizardControl wizardControl, IFolder startUpFolder)
        {
            WizardControl = wizardControl;
            StartUpFolder = startUpFolder;
            HistoryCollection history;
            m_History = CmConfiguration.TryReadUserSetting(SequenceWizardSection, HistoryCollection.HistoryItemId, out history)
                && history != null ? history : new HistoryCollection();
            // "##" stands for a "#" of the name itself.
            m_InjectionNamePatternList = new List<IWildcard>
            {
                new Wildcard("#n", Resources.SampleNumberPatternDescription),
                new Wildcard("#p", Resources.SamplePositionPatternDescription),
                new Wildcard("#i", Resources.InjectVolumePatternDescription),
                new Wildcard("#r", Resources.ReplicateNumberPatternDescription),
                new Wildcard("##", Resources.HashPatternDescription),
            };
            NumberOfVials = 1;
            InjectionsPerVial = 1;
            InjectVolume = 1;
        }

        public WizardControl WizardControl { get; private set; }

        public ILog Log
        {
            get { return s_Log; }
        }

        public IFolder StartUpFolder { get; private set; }

        public IInstrument Instrument
        {
            get { return m_Instrument; }
            set
            {
                if (value == m_Instrument)
                    return;
                m_Instrument = value;
                InstrumentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Uri InstrumentUri
        {
            get { return m_Instrument?.ApplicationUri; }
        }

        public ISymbolTable SymbolTableSnapshot { get; set; }

        /// <summary>
        /// Setting another inject device (or one of another instrument) looks up the configuration last used with
        /// the instrument and that device: InjectDeviceChanged is raised first, then ConfigurationTemplateChanged.
        /// </summary>
        public IDevice InjectDevice
        {
            get { return m_InjectDevice; }
            set
            {
                // The same device of the same instrument keeps what the pages hold.
                if (value == m_InjectDevice && m_Instrument == m_InstrumentOfInjectDevice && m_InjectDeviceSet)
                    return;
                m_InjectDevice = value;
                m_InstrumentOfInjectDevice = m_Instrument;
                m_InjectDeviceSet = true;
                m_ConfigurationTemplate = m_History.Find(InstrumentName, InstrumentServerName, InjectDeviceName);
                InjectDeviceChanged?.Invoke(this, EventArgs.Empty);
                ConfigurationTemplateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public SequenceConfigurationHistory ConfigurationTemplate
        {
            get { return m_ConfigurationTemplate; }
        }

        public event EventHandler InstrumentChanged;

        public event EventHandler InjectDeviceChanged;

        public event EventHandler ConfigurationTemplateChanged;

        public string InjectionNameTemplate { get; set; }

        public IEnumerable<IWildcard> InjectionNamePatternList
        {
            get { return m_InjectionNamePatternList; }
        }

        public int NumberOfVials { get; set; }

        public int InjectionsPerVial { get; set; }

        public string StartPosition { get; set; }

        public double InjectVolume { get; set; }

        public Func<IEnumerator<RackPosition>> PositionEnumeratorProvider { get; set; }

        public IInstrumentMethod InstrumentMethod { get; set; }

        public IProcessingMethod ProcessingMethod { get; set; }

        public IList<ISpectraLibrary> SpectralLibraries
        {
            get { return m_SpectralLibraries; }
        }

        public IReportDefinition ReportDefinition { get; set; }

        public bool SaveReportDefinitionLink { get; set; }

        public IDataPresentationLayout DataPresentationLayout { get; set; }

        public bool SaveDataPresentationLayoutLink { get; set; }

        public string PreferredChannel { get; set; }

        public string SequenceTitle { get; set; }

        public string SequenceLocation { get; set; }

        public int GroupBarSplitterWidth { get; set; }

        public bool GroupBarCollapsed { get; set; }

        private string InstrumentName
        {
            get { return m_Instrument?.Name; }
        }

        private string InstrumentServerName
        {
            get { return m_Instrument?.ApplicationUri?.Host; }
        }

        private string InjectDeviceName
        {
            get { return m_InjectDevice?.Name; }
        }

        /// <summary>
        /// The sequence gets NumberOfVials times InjectionsPerVial injections: those of a vial share its
        /// position, which follows the start position (from the panel's positions, else the inject device's
        /// trays, else numbers); each gets the inject volume and a name made from the template by replacing
        /// #n (injection number), #p (position), #i (inject volume), #r (replicate number) and ## (a "#").
        /// A preview sequence gets injections that are never saved.
        /// </summary>
        public void ApplySampleList(ISequence sequence, bool preview)
        {
            sequence.Injections.Clear();
            IEnumerator<RackPosition> positions = PositionEnumeratorProvider != null
                ? PositionEnumeratorProvider()
                : Positions().GetEnumerator();
            int injectionNumber = 0;
            for (int vial = 0; vial < NumberOfVials; vial++)
            {
                string position = positions.MoveNext() ? positions.Current.ToString() : Resources.PositionNotAvailable;
                for (int replicate = 1; replicate <= InjectionsPerVial; replicate++)
                {
                    injectionNumber++;
                    string name = InjectionName(injectionNumber, position, replicate);
                    Injection injection = preview ? new PreviewInjection(name) : new Injection(name);
                    injection.Position.Value = position;
                    injection.InjectVolume.Value = InjectVolume;
                    sequence.Injections.Add(injection);
                }
            }
        }

        private string InjectionName(int injectionNumber, string position, int replicate)
        {
            string template = InjectionNameTemplate ?? string.Empty;
            // One pass over the template, so that the name a wildcard gives is not read again ("##n" gives "#n").
            string patterns = string.Join("|", m_InjectionNamePatternList
                .OrderByDescending(wildcard => wildcard.Pattern == "##")
                .Select(wildcard => Regex.Escape(wildcard.Pattern)));
            return Regex.Replace(template, patterns, match =>
            {
                switch (match.Value)
                {
                    case "#n":
                        return injectionNumber.ToString(CultureInfo.InvariantCulture);
                    case "#p":
                        return position;
                    case "#i":
                        return InjectVolume.ToString(CultureInfo.InvariantCulture);
                    case "#r":
                        return replicate.ToString(CultureInfo.InvariantCulture);
                    default:
                        return "#";
                }
            });
        }

        /// <summary>The positions from the start position on: the inject device's trays, or else numbers.</summary>
        private IEnumerable<RackPosition> Positions()
        {
            List<RackPosition> rack = m_InjectDevice == null
                ? new List<RackPosition>()
                : DeviceHelper.GetRackPositions(m_InjectDevice).ToList();
            if (rack.Count > 0)
            {
                int start = string.IsNullOrEmpty(StartPosition) ? 0 : rack.FindIndex(position =>
                    string.Equals(position.ToString(), StartPosition, StringComparison.InvariantCultureIgnoreCase));
                return start < 0 ? Enumerable.Empty<RackPosition>() : rack.Skip(start);
            }

            int number;
            if (!int.TryParse(StartPosition, NumberStyles.Integer, CultureInfo.CurrentCulture, out number))
            {
                number = 1;
            }
            return Enumerable.Range(number, Math.Max(NumberOfVials, 0))
                .Select(position => new RackPosition(string.Empty, position.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>The text of the field if it is an absolute URL; else the folder the wizard was started in.</summary>
        public Uri CreateValidUrlForObjectPicker(string text)
        {
            Uri uri;
            if (!string.IsNullOrEmpty(text) && Uri.TryCreate(text, UriKind.Absolute, out uri))
            {
                return uri;
            }
            return StartUpFolder?.Url;
        }

        public void SaveConfiguration()
        {
            SequenceConfigurationHistory item = m_History.Find(InstrumentName, InstrumentServerName, InjectDeviceName);
            if (item == null)
            {
                item = new SequenceConfigurationHistory
                {
                    InstrumentName = InstrumentName,
                    InstrumentServerName = InstrumentServerName,
                    InjectDeviceName = InjectDeviceName,
                };
                m_History.Add(item);
            }
            item.SampleName = InjectionNameTemplate;
            item.NumberOfVials = NumberOfVials;
            item.InjectionsPerVial = InjectionsPerVial;
            item.StartPosition = StartPosition;
            item.InjectionVolume = InjectVolume;
            item.InstrumentMethod = InstrumentMethod?.Url.AbsoluteUri;
            item.ProcessingMethod = ProcessingMethod?.Url.AbsoluteUri;
            item.PreferredReport = ReportDefinition?.Url.AbsoluteUri;
            item.PresentationLayout = DataPresentationLayout?.Url.AbsoluteUri;
            item.PreferredChannel = PreferredChannel;
            item.SequenceTitle = SequenceTitle;
            item.SequenceLocation = SequenceLocation;
            if (!CmConfiguration.TryWriteUserSetting(SequenceWizardSection, HistoryCollection.HistoryItemId, m_History))
            {
                Log.Error("The sequence wizard's configuration could not be stored.");
            }
        }

        public void ClearCache()
        {
            InstrumentMethod = null;
            ProcessingMethod = null;
            ReportDefinition = null;
            DataPresentationLayout = null;
            m_SpectralLibraries.Clear();
        }
    }
}
