/*
 * Holds the settings of an integration-style report table: peak filter flags, sort and grouping
 * options, channel and injection selection, chromatogram link settings and visible header rows.
 * Most setters raise Changed only when the value really changes. IsTubeTable and IsFractionTable
 * pick one of three layouts: tube tables keep only the tubes-outside-fractions flag, fraction
 * tables only the channel selection, and other tables the full set. ReadXml, ReadFrom and both
 * WriteTo methods branch on these flags the same way, so they must be set before any reading or
 * writing. ReadFrom and both WriteTo methods handle the lazily created link settings after that
 * branch, in every layout.
 */
#region AssemblyInfo

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Cm6Legacy = Mivotor.Common.Serialization.Cm6Legacy;


#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    /// <summary>
    /// Only the fields tagged CmDataMember carry member names here; the channel, injection,
    /// grouping, sort channel, filter and link state is read and written by hand in ReadFrom and
    /// ICmSerializable.WriteTo.
    /// </summary>
    [CmDataContract]
    class IntegrationReportTableProperties : ICM6Deserializable, ICmSerializable, ICmExtensibleDataObject
    {
        #region Constants

        /// <summary>
        /// Initial formula for formula-based sorting; ConvertToComponentTableReportProperties
        /// replaces the formula only when sorting by peak number was on.
        /// </summary>
        private const string SORT_FORMULA_DEFAULT = "peak.group";

        #endregion

        #region Member Variables

        /// <summary>
        /// Assigned only by the second constructor, so the parameterless constructor leaves it
        /// false; it decides the injection used for sorting and the default link options.
        /// </summary>
        private readonly bool m_UsedForComparisonTable;
        private bool m_IsIntegrationTableMode = true;
        private bool m_IncludeIdentifiedPeaks = true;
        private bool m_IncludeUnidentifiedPeaks = true;
        /// <summary>
        /// ReadXml, ConvertToComponentTableReportProperties and SetCm7ComponentTable set this
        /// together with m_IncludeUnidentifiedPeakGroupTable, while the public setters change each
        /// flag on its own.
        /// </summary>
        private bool m_IncludeComponentTable;
        [CmDataMember(MemberName = "ReportOnlyLastRowOfGroup")]
        private bool m_ReportOnlyLastRowOfGroup;
        [CmDataMember(MemberName = "SortByPeakNumber")]
        private bool m_SortByPeakNumber = true;
        [CmDataMember(MemberName = "SortFormula")]
        private string m_SortFormula = SORT_FORMULA_DEFAULT;
        [CmDataMember(MemberName = "IgnoreCaseComparingTextResults")]
        private bool m_IgnoreCaseComparingTextResults = true;
        /// <summary>
        /// The field starts out false on construction; ReadXml sets it to true for every table read
        /// from legacy XML.
        /// </summary>
        [DefaultValue(true)]
        [CmDataMember(MemberName = "Cm6SortOrder")]
        private bool m_Cm6SortOrder;
        /// <summary>
        /// Bit flags for Injection, Channel and Component rows, wrapped in an adapter so the enum
        /// can be serialized; WriteHeaderRows tests each bit separately.
        /// </summary>
        [CmDataMember(MemberName = "VisibleAdditionalHeaderRows")]
        private EnumSerializationAdapter<AdditionalHeaderRows> m_VisibleAdditionalHeaderRows =
            new EnumSerializationAdapter<AdditionalHeaderRows>(AdditionalHeaderRows.None);
        private bool m_IncludeUnidentifiedPeakGroupTable;
        private bool m_UseCustomConditions;
        /// <summary>
        /// Null until assigned or read; it is passed unchanged into every PeakFilter built by
        /// CreatePeakFilter, and ReadXml rebuilds it from the area reject value.
        /// </summary>
        private IInjectionQueryDataModel m_CustomConditions;
        private bool m_IncludePeptideComponents = true; //CPR-1076
        private bool m_IncludeTentativePeaks;
        /// <summary>
        /// Never null once constructed, because the setter refuses null and
        /// ReadTableChannelSelection replaces a missing selection; WriteTableChannelSelection and
        /// CreateSortChannelSelection dereference it without checks.
        /// </summary>
        private TableChannelSelection m_ChannelSelection = new TableChannelSelection(TableChannelSelectionMode.SelectedChannel);
        private TableInjectionSelection m_InjectionSelection = new TableInjectionSelection(TableInjectionSelectionMode.SelectedInjection);
        /// <summary>
        /// Null until ChromatogramLinkSettings is first read; the getter then builds it from the
        /// flags that hold at that moment.
        /// </summary>
        private ChromatogramLinkSettings m_LinkSettings;
        private bool m_IsFractionTable;
        private bool m_IsTubeTable;
        /// <summary>
        /// ReadColumnGrouping may replace this adapter instance with the one returned by the
        /// source, so keep no other references to it.
        /// </summary>
        private EnumSerializationAdapter<ColumnGrouping> m_ColumnGrouping = new EnumSerializationAdapter<ColumnGrouping>(ColumnGrouping.ByReportVariable);
        /// <summary>
        /// An empty value means no sort channel is stored; CreateSortChannelSelection falls back to
        /// the first channel whenever ColumnChannelSelection.TryParse yields null.
        /// </summary>
        private string m_SortChannel = string.Empty;
        private bool m_ShowTubesOutsideFractions = true;

        /// <summary>
        /// Backing delegate for the Changed event, whose explicit add and remove accessors target
        /// this field.
        /// </summary>
        private event EventHandler m_Changed;

        #endregion

        public IntegrationReportTableProperties() { }

        public IntegrationReportTableProperties(bool usedForComparisonTable)
        {
            m_UsedForComparisonTable = usedForComparisonTable;
        }

        #region Properties

        public bool UseCustomConditions
        {
            get { return m_UseCustomConditions; }
            set
            {
                // Comparing first keeps repeated assignments of the same value from raising
                // Changed; the other setters of this class follow the same pattern.
                if (m_UseCustomConditions != value)
                {
                    m_UseCustomConditions = value;
                    OnChanged(EventArgs.Empty);
                }
            }

        }

        public IInjectionQueryDataModel CustomConditions
        {
            get { return m_CustomConditions; }
            set
            {
                // The comparison is on an interface type, so it is reference equality: a different
                // instance with equal content still raises Changed.
                if (m_CustomConditions != value)
                {
                    m_CustomConditions = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool IncludeIdentifiedPeaks
        {
            get { return m_IncludeIdentifiedPeaks; }
            set
            {
                if (m_IncludeIdentifiedPeaks != value)
                {
                    m_IncludeIdentifiedPeaks = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool IncludeUnidentifiedPeaks
        {
            get { return m_IncludeUnidentifiedPeaks; }
            set
            {
                if (m_IncludeUnidentifiedPeaks != value)
                {
                    m_IncludeUnidentifiedPeaks = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool IncludeComponentTable
        {
            get { return m_IncludeComponentTable; }
            set
            {
                if (m_IncludeComponentTable != value)
                {
                    m_IncludeComponentTable = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

		/// <summary>
		/// Peptide component transitions (true peptide components) are not affected by included peak group filter flags.
		/// </summary>
        public bool IncludePeptideComponents
        {
            [DebuggerStepThrough]
            get { return m_IncludePeptideComponents; }
			// Unlike most setters, this one and the IncludeTentativePeaks setter assign without
			// raising Changed.
			set { m_IncludePeptideComponents = value; }
        }

        public bool IncludeUnidentifiedPeakGroupTable
        {
            get { return m_IncludeUnidentifiedPeakGroupTable; }
            set
            {
                if (m_IncludeUnidentifiedPeakGroupTable != value)
                {
                    m_IncludeUnidentifiedPeakGroupTable = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The value also decides the default link options, but only if it is set before
        /// ChromatogramLinkSettings is first read.
        /// </summary>
        public bool IncludeTentativePeaks
        {
            get { return m_IncludeTentativePeaks; }
            set { m_IncludeTentativePeaks = value; }
        }

        public bool IsIntegrationTableMode
        {
            get { return m_IsIntegrationTableMode; }
            // The table-kind flags can only be set from within the assembly; they must be in place
            // before ReadXml, ReadFrom or WriteTo run, since all of them branch on these flags.
            internal set
            {
                if (m_IsIntegrationTableMode != value)
                {
                    m_IsIntegrationTableMode = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool IsFractionTable
        {
            get { return m_IsFractionTable; }
            internal set
            {
                if (m_IsFractionTable != value)
                {
                    m_IsFractionTable = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool IsTubeTable
        {
            get { return m_IsTubeTable; }
            internal set
            {
                if (m_IsTubeTable != value)
                {
                    m_IsTubeTable = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool ShowTubesOutsideFractions
        {
            get { return m_ShowTubesOutsideFractions; }
            set
            {
                if (m_ShowTubesOutsideFractions != value)
                {
                    m_ShowTubesOutsideFractions = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool SortByPeakNumber
        {
            get { return m_SortByPeakNumber; }
            set
            {
                if (m_SortByPeakNumber != value)
                {
                    m_SortByPeakNumber = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public string SortFormula
        {
            get { return m_SortFormula; }
            set
            {
                // String inequality compares contents, so assigning an equal string built
                // elsewhere raises no Changed.
                if (m_SortFormula != value)
                {
                    m_SortFormula = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool ReportOnlyLastRowOfGroup
        {
            get { return m_ReportOnlyLastRowOfGroup; }
            set
            {
                if (m_ReportOnlyLastRowOfGroup != value)
                {
                    m_ReportOnlyLastRowOfGroup = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool IgnoreCaseComparingTextResults
        {
            get { return m_IgnoreCaseComparingTextResults; }
            set
            {
                if (m_IgnoreCaseComparingTextResults != value)
                {
                    m_IgnoreCaseComparingTextResults = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Indicates if the old CM6 sort (without taking case sensitivity flag into account)
        /// should be applied to the sorting of the report results
        /// </summary>
        public bool Cm6SortOrder
        {
            get { return m_Cm6SortOrder; }
            set
            {
                if (m_Cm6SortOrder != value)
                {
                    m_Cm6SortOrder = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public string SortChannel
        {
            get { return m_SortChannel; }
            set
            {
                if (m_SortChannel != value)
                {
                    m_SortChannel = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Falls back to the raw stored text when it cannot be parsed as a ColumnChannelSelection,
        /// so an empty or unknown value is shown as stored.
        /// </summary>
        string SortChannelDisplayName
        {
            get
            {
                var sortChannel = ColumnChannelSelection.TryParse(SortChannel);
                return sortChannel != null
                           ? sortChannel.ToDisplayName()
                           : SortChannel;
            }
        }

        /// <summary>
        /// A new instance on every read: comparison tables sort by the first injection with an
        /// identified peak, all other tables by the selected injection.
        /// </summary>
        public ColumnInjectionSelection SortInjectionSelection
        {
            get
            {
                if (!m_UsedForComparisonTable)
                    return new ColumnInjectionSelection(ColumnInjectionSelectionMode.SelectedInjection);

                return new ColumnInjectionSelection(ColumnInjectionSelectionMode.FirstInjectionWithIdentifiedPeak);
            }
        }

        public ColumnGrouping ColumnGrouping
        {
            get
            {
                return m_ColumnGrouping.Value;
            }
            set
            {
                if (m_ColumnGrouping.Value != value)
                {
                    m_ColumnGrouping.Value = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public TableChannelSelection ChannelSelection
        {
            [DebuggerStepThrough]
            get { return m_ChannelSelection; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Null is refused because WriteTableChannelSelection, CreateSortChannelSelection
                // and WriteTo dereference the selection without checks.
                if (m_ChannelSelection != value)
                {
                    m_ChannelSelection = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public ChromatogramLinkSettings ChromatogramLinkSettings
        {
            get
            {
                // Built on first read only, so later changes to IncludeTentativePeaks,
                // IsFractionTable or IsTubeTable do not change options that were already chosen.
                if (m_LinkSettings == null)
                {
                    // With tentative peaks only multiple peak selection is offered; comparison,
                    // fraction and tube tables add zoom area and overlays; other tables get zoom
                    // area and peak selection.
                    if (m_IncludeTentativePeaks) // CPR-1323
                    {
                        m_LinkSettings = new ChromatogramLinkSettings(ChromatogramLinkOptions.MultiplePeakSelection);
                    }
                    else if (m_UsedForComparisonTable || IsFractionTable || IsTubeTable)
                    {
                        m_LinkSettings = new ChromatogramLinkSettings(ChromatogramLinkOptions.ChromatogramZoomArea | ChromatogramLinkOptions.MultiplePeakSelection |
                            ChromatogramLinkOptions.ChromatogramOverlays);
                    }
                    else
                    {
                        m_LinkSettings = new ChromatogramLinkSettings(ChromatogramLinkOptions.ChromatogramZoomArea | ChromatogramLinkOptions.MultiplePeakSelection);
                    }

                    // The link flags are set after the options. For example, a fraction table that
                    // is not a comparison table offers overlays, but LinkByChromatogramOverlays
                    // stays false, since only comparison tables link overlays by default.
                    m_LinkSettings.LinkByChromatogramZoomArea = true;
                    m_LinkSettings.LinkByMultiplePeakSelection = true;
                    m_LinkSettings.LinkByChromatogramOverlays = m_UsedForComparisonTable;
                    // Subscribing here makes any change made inside the link settings raise this
                    // object's Changed event through OnLinkSettings_PropertyChanged.
                    m_LinkSettings.PropertyChanged += OnLinkSettings_PropertyChanged;
                }

                return m_LinkSettings;
            }
        }

        public TableInjectionSelection InjectionSelection
        {
            [DebuggerStepThrough]
            get { return m_InjectionSelection; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Assigning the same instance again returns early, so no Changed is raised.
                if (value == m_InjectionSelection) return;
                m_InjectionSelection = value;
                OnChanged(EventArgs.Empty);
            }
        }

        public AdditionalHeaderRows VisibleAdditionalHeaderRows
        {
            get { return m_VisibleAdditionalHeaderRows.Value; }
            // The enum is stored through the adapter's Value, and unlike most setters this one
            // raises no Changed.
            set { m_VisibleAdditionalHeaderRows.Value = value; }
        }

        /// <summary>
        /// Storage for ICmExtensibleDataObject, reachable only through that interface.
        /// </summary>
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

        #endregion

        #region Events

        protected virtual void OnChanged(EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler handler = m_Changed;
            if (handler != null) handler(this, e);
        }

        public event EventHandler Changed
        {
            add { m_Changed += value; }
            remove { m_Changed -= value; }
        }

        #endregion
        
        /// <summary>
        /// Loads legacy XML settings. Most values are written straight to the fields, so no Changed
        /// is raised, and IncludeIdentifiedPeaks keeps its current value.
        /// </summary>
        public void ReadXml(XmlNode node)
        {
            if (IsFractionTable)
            {
                var channelSelection = node.SelectSingleNode("SelChannel");
                var mode = Cm6Legacy.ReadXmlUtilities.GetInt(channelSelection, "SelectionMode");
                // The stored integer is matched against TableChannelSelectionMode values; any
                // other number leaves the current ChannelSelection unchanged. The matched branches
                // go through the property setter, so Changed may fire here.
                if (mode == (int)TableChannelSelectionMode.SelectedChannel)
                {
                    ChannelSelection = new TableChannelSelection(TableChannelSelectionMode.SelectedChannel);
                }
                else if (mode == (int)TableChannelSelectionMode.FixedChannel)
                {
                    var channel = Cm6Legacy.ReadXmlUtilities.GetString(channelSelection, "Channel");
                    ChannelSelection = new TableChannelSelection(TableChannelSelectionMode.FixedChannel, channel);
                }
                else if (mode == (int)TableChannelSelectionMode.AllChannels)
                {
                    ChannelSelection = new TableChannelSelection(TableChannelSelectionMode.AllChannels);
                }
                return;
            }

            if (IsTubeTable)
            {
                var showFlag = Cm6Legacy.ReadXmlUtilities.GetInt(node, "ShowNoFracTubes");
                // Any nonzero value counts as showing tubes outside fractions, for example 2 gives
                // true.
                m_ShowTubesOutsideFractions = showFlag != 0;
                return;
            }
            m_IncludeUnidentifiedPeaks = Cm6Legacy.ReadXmlUtilities.GetBool(node, "IncludeUnidentifiedPeaksFlag");
            m_IncludeComponentTable = Cm6Legacy.ReadXmlUtilities.GetBool(node, "IncludeTabPeaksFlag");
            // Legacy data has a single flag, so the unidentified peak group table mirrors the
            // component table.
            m_IncludeUnidentifiedPeakGroupTable = m_IncludeComponentTable;

            // The legacy flag is inverted: SortOrder true means formula sorting, so
            // SortByPeakNumber becomes false.
            m_SortByPeakNumber = !Cm6Legacy.ReadXmlUtilities.GetBool(node, "SortOrder");
            m_SortFormula = Cm6Legacy.ReadXmlUtilities.GetString(node, "SortFormula");
            m_ReportOnlyLastRowOfGroup = Cm6Legacy.ReadXmlUtilities.GetBool(node, "ShowOnlyLastRowFlag");
            m_IgnoreCaseComparingTextResults = Cm6Legacy.ReadXmlUtilities.GetBool(node, "IgnoreCaseOnTextFlag");
            m_Cm6SortOrder = true;
            // Legacy channel names are always taken as a fixed channel filter.
            m_ChannelSelection = TableChannelSelection.CreateFromCm71(true, Cm6Legacy.ReadXmlUtilities.GetString(node, "Channelname"));

            m_UseCustomConditions = Cm6Legacy.ReadXmlUtilities.GetBool(node, "AreaRejectFlag");
            // The double is cast to decimal, which throws OverflowException for NaN, infinity or
            // values beyond the decimal range. The cutoff becomes a custom condition even when
            // AreaRejectFlag is false, and then it is merely disabled.
            decimal areaCutOff = (decimal)Cm6Legacy.ReadXmlUtilities.GetDouble(node, "AreaReject");
            // CHROM-32528
            m_CustomConditions = PeakFilter.GetRelativeAreaRejectCustomCondition(areaCutOff);
        }

        /// <summary>
        /// Turns integration settings into component table settings: unidentified peaks are hidden,
        /// all channels are selected and both component flags are set. Fields are written directly,
        /// so no Changed is raised.
        /// </summary>
        public void ConvertToComponentTableReportProperties()
        {
            m_IncludeUnidentifiedPeaks = false;
            m_IsIntegrationTableMode = false;
            m_IncludeComponentTable = true;
            m_ChannelSelection = new TableChannelSelection(TableChannelSelectionMode.AllChannels);
            m_IncludeUnidentifiedPeakGroupTable = true;
            // Only peak-number sorting is replaced with the retention time formula; a custom sort
            // formula that is already set is kept as it is.
            if (m_SortByPeakNumber)
            {
                // In CM6 we had a special sort order for the component table, CM7 uses the normal sorting now (CPR-960 / CPR-1295)
                m_SortByPeakNumber = false;
                m_SortFormula = "component.retention_time";
            }

            m_ReportOnlyLastRowOfGroup = false;
        }

        /// <summary>
        /// Writes one visible or hidden line for each header row the table offers and omits rows it
        /// does not offer. For example, with availableRows Injection|Component and visible
        /// Component, Injection is written as hidden, Component as visible, and nothing is written
        /// for Channel.
        /// </summary>
        private void WriteHeaderRows(ICmFormattedSerializationTarget target, AdditionalHeaderRows availableRows)
        {
            if ((availableRows & AdditionalHeaderRows.Injection) == AdditionalHeaderRows.Injection)
            {
                if ((VisibleAdditionalHeaderRows & AdditionalHeaderRows.Injection) == AdditionalHeaderRows.Injection)
                {
                    target.WriteProperty(Resources.Injection_HeaderRow, Resources.HeaderRow_Visible);
                }
                else
                {
                    target.WriteProperty(Resources.Injection_HeaderRow, Resources.HeaderRow_Hidden);
                }
            }
            if ((availableRows & AdditionalHeaderRows.Channel) == AdditionalHeaderRows.Channel)
            {
                if ((VisibleAdditionalHeaderRows & AdditionalHeaderRows.Channel) == AdditionalHeaderRows.Channel)
                {
                    target.WriteProperty(Resources.Channel_HeaderRow, Resources.HeaderRow_Visible);
                }
                else
                {
                    target.WriteProperty(Resources.Channel_HeaderRow, Resources.HeaderRow_Hidden);
                }
            }
            if ((availableRows & AdditionalHeaderRows.Component) == AdditionalHeaderRows.Component)
            {
                if ((VisibleAdditionalHeaderRows & AdditionalHeaderRows.Component) == AdditionalHeaderRows.Component)
                {
                    target.WriteProperty(Resources.Component_HeaderRow, Resources.HeaderRow_Visible);
                }
                else
                {
                    target.WriteProperty(Resources.Component_HeaderRow, Resources.HeaderRow_Hidden);
                }
            }
        }

        /// <summary>
        /// Writes a readable summary of the settings in the same three layouts as serialization.
        /// The injection selection appears only when it differs from the default selected
        /// injection, and link settings and header rows follow in every layout.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target,
            IDataPresentationEnvironment environment,
            AdditionalHeaderRows availableRows)
        {
            if (IsTubeTable)
            {
                target.WriteYesNo(Resources.ShowTubesOutsideOfFractions, m_ShowTubesOutsideFractions);
            }
            else if (IsFractionTable)
            {
                ChannelSelection.WriteTo(target);
            }
            else
            {
                PeakFilter peakFilter = CreatePeakFilter();
                target.WritePeakFilter(peakFilter, true);

                target.WriteSortAndGroup(m_SortByPeakNumber,
                    Resources.FORMATTED_SORT_BY_PEAK_NUMBER,
                    m_SortFormula,
                    m_ReportOnlyLastRowOfGroup,
                    m_IgnoreCaseComparingTextResults);

                target.WriteProperty(Resources.FORMATTED_INTEGRATION_TABLE_SORT_CHANNEL, SortChannelDisplayName);

                target.WriteProperty(Resources.FORMATTED_INTEGRATION_TABLE_COLUMN_GROUPING, ColumnGroupingDisplayName);

                if (InjectionSelection.Mode != TableInjectionSelectionMode.SelectedInjection)
                {
                    InjectionSelection.WriteTo(target);
                }
                ChannelSelection.WriteTo(target);
            }
            ChromatogramLinkSettings.WriteTo(target, environment);
            WriteHeaderRows(target, availableRows);
        }

        /// <summary>
        /// Known groupings map to resource strings; any other value falls back to the adapter's
        /// ToString().
        /// </summary>
        private string ColumnGroupingDisplayName
        {
            get
            {
                switch (ColumnGrouping)
                {
                    case ColumnGrouping.ByDataItem:
                        return Resources.FORMATTED_INTEGRATION_TABLE_COLUMN_GROUPING_BY_DATA_ITEM;
                    case ColumnGrouping.ByReportVariable:
                        return Resources.FORMATTED_INTEGRATION_TABLE_COLUMN_GROUPING_BY_VARIABLE;
                    default:
                        return m_ColumnGrouping.ToString();
                }
            }
        }

        /// <summary>
        /// Relays changes inside the link settings as this object's Changed event; it is subscribed
        /// when the link settings are created.
        /// </summary>
        private void OnLinkSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The check looks only at m_IncludeComponentTable: when it already equals value, neither
        /// flag is touched and no Changed is raised.
        /// </summary>
        internal void SetCm7ComponentTable(bool value)
        {
            if (m_IncludeComponentTable != value)
            {
                m_IncludeUnidentifiedPeakGroupTable = value;
                m_IncludeComponentTable = value;
                OnChanged(EventArgs.Empty);
            }
        }

        #region Release related private classes

        /// <summary>
        /// Builds a new filter snapshot from the current fields on each call; WriteTo and
        /// ICmSerializable.WriteTo both serialize it.
        /// </summary>
        public PeakFilter CreatePeakFilter()
        {
            return new PeakFilter
            {
                IncludeIdentifiedPeaks = m_IncludeIdentifiedPeaks,
                IncludeUnidentifiedPeaks = m_IncludeUnidentifiedPeaks,
                IncludeComponentTable = m_IncludeComponentTable,
                IncludeUnidentifiedPeakGroupTable = m_IncludeUnidentifiedPeakGroupTable,
                IncludePeptideComponents = m_IncludePeptideComponents,
                IncludeTentativePeaks = m_IncludeTentativePeaks,
                CustomConditionsEnabled = m_UseCustomConditions,
                CustomConditions = m_CustomConditions
            };
        }

        /// <summary>
        /// Resolves the sort channel. An empty or unparsable value gives FirstChannel. A parsed
        /// SelectedChannel under a table set to FixedChannel is replaced with that fixed channel,
        /// and any other parsed value is returned as is.
        /// </summary>
        public ColumnChannelSelection CreateSortChannelSelection()
        {
            var channelSelection = ColumnChannelSelection.TryParse(SortChannel);

            // backwards compatibility: if no sort channel is stored, we use the first integrated channel in the column
            if (channelSelection == null)
            {
                channelSelection = new ColumnChannelSelection(ColumnChannelSelectionMode.FirstChannel);
            }
            else if (channelSelection.Mode == ColumnChannelSelectionMode.SelectedChannel &&
                ChannelSelection.Mode == TableChannelSelectionMode.FixedChannel)
            {
                // backwards compatibility: in case the sort channel is derived from a fixed channel which suddenly doesn't exist anymore,
                // the ColumnHeader compensates this by replacing the channel with the fixed channel, so we do here too
                channelSelection = new ColumnChannelSelection(ChannelSelection.FixedChannel);
            }

            return channelSelection;
        }

        #endregion

        #region ICM6Deserializable Members

        /// <summary>
        /// These names are the keys in serialized data; renaming one stops existing stored values
        /// from being found.
        /// </summary>
        private const string UseFixedChannelFilterID = "UseFixedChannelFilter";
        private const string ChromatogramLinkSettingsID = "ChromatogramLinkSettings";
        private const string TableChannelSelectionID = "TableChannelSelection";
        private const string FixedChannelNameID = "FixedChannelName";
        private const string TableInjectionSelectionID = "TableInjectionSelection";
        private const string SortChannelID = "SortChannel";
        private const string ColumnGroupingID = "ColumnGrouping";
        private const string ShowTubesOutsideFractionsID = "ShowTubesOutsideFractions";

        /// <summary>
        /// Reads the same layouts that ICmSerializable.WriteTo writes, so IsTubeTable and
        /// IsFractionTable must match the values used when writing.
        /// </summary>
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            if (IsTubeTable)
            {
                source.ReadBoolean(ShowTubesOutsideFractionsID, out m_ShowTubesOutsideFractions);
            }
            else if (IsFractionTable)
            {
                ReadTableChannelSelection(source);
            }
            else
            {
                // read peak filter data
                PeakFilter peakFilter = source.ReadPeakFilter();

                // Only six filter values are copied back; IncludePeptideComponents and
                // IncludeTentativePeaks keep their current values.
                m_IncludeIdentifiedPeaks = peakFilter.IncludeIdentifiedPeaks;
                m_IncludeUnidentifiedPeaks = peakFilter.IncludeUnidentifiedPeaks;
                m_IncludeComponentTable = peakFilter.IncludeComponentTable;
                m_IncludeUnidentifiedPeakGroupTable = peakFilter.IncludeUnidentifiedPeakGroupTable;
                m_UseCustomConditions = peakFilter.CustomConditionsEnabled;
                m_CustomConditions = peakFilter.CustomConditions;

                source.ReadObject(TableInjectionSelectionID, InjectionSelection);
                ReadTableChannelSelection(source);
                ReadSortChannel(source);
                ReadColumnGrouping(source);
            }

            // The getter creates the link settings first if needed, so ReadObject receives a
            // non-null instance.
            source.ReadObject(ChromatogramLinkSettingsID, ChromatogramLinkSettings);
        }

        private void ReadSortChannel(ICmSerializationSource source)
        {
            // A missing value is stored as empty, which makes CreateSortChannelSelection fall back
            // to the first channel.
            if (!source.ReadString(SortChannelID, out m_SortChannel))
            {
                m_SortChannel = string.Empty;
            }
        }

        private void ReadColumnGrouping(ICmSerializationSource source)
        {
            // A null result is replaced with the ByReportVariable default, so ColumnGrouping can
            // dereference the adapter safely afterwards.
            m_ColumnGrouping = source.ReadObject(ColumnGroupingID, m_ColumnGrouping);
            if (m_ColumnGrouping == null)
                m_ColumnGrouping = new EnumSerializationAdapter<ColumnGrouping>(ColumnGrouping.ByReportVariable);
        }

        private void ReadTableChannelSelection(ICmSerializationSource source)
        {
            bool useFixedChannelFilter;
            string fixedChannelName = string.Empty;
            // When no flag is stored, the fixed channel filter is on only if the source's
            // ReportTableType condition equals "integration".
            if (!source.ReadBoolean(UseFixedChannelFilterID, out useFixedChannelFilter))
            {
                object reportTableType = source.Conditions.GetDefinedValue("ReportTableType");
                useFixedChannelFilter = reportTableType.Equals("integration");
            }
            source.ReadString(FixedChannelNameID, out fixedChannelName, true);

            m_ChannelSelection = source.ReadKnownObject<TableChannelSelection>(TableChannelSelectionID);

            // A stored selection is kept only if its FixedChannel matches the separately stored
            // name under ordinal comparison. For example, if the selection holds "A" but
            // FixedChannelName is "B", the selection is rebuilt from the flag and "B".
            if (m_ChannelSelection == null || !string.Equals(m_ChannelSelection.FixedChannel, fixedChannelName, StringComparison.Ordinal))
            {
                // For old reports
                m_ChannelSelection = TableChannelSelection.CreateFromCm71(useFixedChannelFilter, fixedChannelName);
            }
        }

        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Writes the same three layouts that ReadFrom reads, keyed by the ID constants above.
        /// </summary>
        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            //we do not have to store the peak and injection filters for the tube table, as they are only temporary used for generating the test set

            if (IsTubeTable)
            {
                target.WriteBoolean(ShowTubesOutsideFractionsID, m_ShowTubesOutsideFractions);
            }
            else if (IsFractionTable)
            {
                WriteTableChannelSelection(target);
            }
            else
            {
                // write peak filter data
                PeakFilter peakFilter = CreatePeakFilter();
                target.WritePeakFilter(peakFilter, true);

                // The default selected-injection mode is not written, so only non-default
                // injection selections appear in the data.
                if (InjectionSelection.Mode != TableInjectionSelectionMode.SelectedInjection)
                    target.WriteObject(TableInjectionSelectionID, InjectionSelection);

                WriteTableChannelSelection(target);

                target.WriteString(SortChannelID, m_SortChannel);
                target.WriteObject(ColumnGroupingID, m_ColumnGrouping);
            }

            target.WriteObject(ChromatogramLinkSettingsID, ChromatogramLinkSettings);
        }

        /// <summary>
        /// The flag and name are written beside the object so that ReadTableChannelSelection can
        /// check the object against them or rebuild it from them.
        /// </summary>
        private void WriteTableChannelSelection(ICmSerializationTarget target)
        {
            target.WriteBoolean(UseFixedChannelFilterID, m_ChannelSelection.UseFixedChannelFilter);
            target.WriteString(FixedChannelNameID, m_ChannelSelection.FixedChannel);
            target.WriteObject(TableChannelSelectionID, m_ChannelSelection);
        }
        #endregion
    }
}
