/*
 * Converts the peak table of a Cm6 quantification file into Cm7 components on a processing method,
 * with one component for each pair of channel and row that has a retention time. Map builds the
 * mapper and then calls FirstPass, SecondPass and CreateCustomFields, and this order is required.
 * The constructor reads the table, the general parameters and the calibration settings, creates
 * custom-field builders and collects channel entries. FirstPass creates the components and copies
 * the settings that belong to a single row. SecondPass resolves retention, internal-standard and
 * response-factor references, which need every component to exist. CreateCustomFields adds the
 * custom fields and writes the values that were buffered, using state shared through m_Components,
 * m_Cm6PeakNameToIndex and the builder dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using CM6SDKLib;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Properties;
using log4net;
using IStringValue=Mivotor.Chromeleon.Common.DataTypes.IStringValue;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Holds all state for one conversion run, and a new instance is created on every call to Map.
    /// </summary>
    internal class ComponentTableMapper
    {
        /// <summary>
        /// Used only by the performance timer that wraps the whole run in Map.
        /// </summary>
        private static readonly ILog s_PerformanceLog =
            LogManager.GetLogger(LogNames.PerformanceName(typeof(ComponentTableMapper)));

        /// <summary>
        /// Static lookup tables from SDK enumeration values to Cm7 enumerations, each built with a
        /// property path string and filled once in the static constructor.
        /// </summary>
        private static readonly EnumerationMapping<CmCalType, CurveFitType> s_CurveFitType;
        private static readonly EnumerationMapping<CmCalWeight, CalibrationWeight> s_CalibrationWeight;
        private static readonly EnumerationMapping<CmPeakType, ComponentType> s_ComponentType;
        private static readonly EnumerationMapping<CmIntType, IntegrationType> s_IntegrationType;
        private static readonly EnumerationMapping<CmPeakMatch, ComponentMatch> s_ComponentMatch;
        private static readonly EnumerationMapping<CmWindowInterp, WindowInterpretation> s_WindowInterpretation;
        private static readonly EnumerationMapping<CmRetTimeType, RetentionInterpretation> s_RetentionInterpretation;
        private static readonly EnumerationMapping<CmSpcMatchType, SpectraMatchCriterion> s_SpectraMatchCriterion;
        private static readonly EnumerationMapping<CmSpcDerivType, SpectrumDerivative> s_SpectrumDerivative;

        private readonly CmPeakTable m_Cm6PeakTable;
        /// <summary>
        /// The amount columns of the peak table; column i becomes Cm7 concentration level i in
        /// MapConcentrationValues.
        /// </summary>
        private readonly CmSampleSetCollection m_Cm6AmountColumns;
        /// <summary>
        /// True when the curve fitting type is direct amount, and MapResponseFactor uses it to
        /// decide how GetReciprocal treats relative response factors.
        /// </summary>
        private readonly bool m_Cm6IsInvertedCalibration;
        /// <summary>
        /// Number of peak table rows; it sizes the second dimension of m_Components and the
        /// row-wrapper cache.
        /// </summary>
        private readonly int m_NumComponents;
        /// <summary>
        /// Channel entry count, which includes the "All_Channels" entry at index 0, so it is at
        /// least 1.
        /// </summary>
        private readonly int m_NumChannels;
        private readonly IComponentList m_Cm7Components;
        private readonly string m_Cm6AmountDimension;
        private readonly List<Channel> m_Channels;
        /// <summary>
        /// Caches concentration-level fields by Cm7 level name, so each level is added to the
        /// collection once even though every component maps every amount column.
        /// </summary>
        private readonly Dictionary<string, ICustomField> m_AmountLevelToCustomField;
        /// <summary>
        /// Not readonly because CreateCustomFields sets it to null at the end of the run.
        /// </summary>
        private Dictionary<string, ICustomFieldBuilder> m_CustomFieldNameToBuilder;
        private readonly IConcentrationLevelCollection m_Cm7ConcentrationLevels;
        /// <summary>
        /// Indexed [channel, row]; an entry stays null when that row gave no retention time for
        /// that channel, and SecondPass and the reference lookups skip or fall past such nulls.
        /// </summary>
        private readonly IComponent[,] m_Components;
        /// <summary>
        /// Case-sensitive map from Cm6 peak name to row index, filled in FirstPass; if two rows
        /// share a name, the later row overwrites the earlier one.
        /// </summary>
        private readonly IDictionary<string, int> m_Cm6PeakNameToIndex;
        private readonly ObjLocationGuidMapping m_ObjLocationGuidMapping;
        /// <summary>
        /// True only when automatic recalibration is flagged and the calibration method is not
        /// external; when true, per-peak calibration coefficients are neither collected nor used.
        /// </summary>
        private readonly bool m_AutoRecalibrate;
        private readonly CmObjLocation m_Cm6QntFileDirectory;
        /// <summary>
        /// Lazily filled cache of row wrappers, so each row is read from the SDK once and then
        /// reused by both passes.
        /// </summary>
        private readonly Cm6Component[] m_Cm6Components;
        /// <summary>
        /// Recent retention time mode and averaging count, read once from the general parameters
        /// and applied to every component by MapPreviousRetention.
        /// </summary>
        private readonly CmRecentRetTimeMode m_RecentRetTimeMode;
        private readonly int m_RecentRetTimeNumAverage;
        private readonly UnsupportedComponentDataMapper m_UnsupportedComponentDataMapper;

        /// <summary>
        /// Pairs one channel name with the channel set to pass to each SDK row getter, keyed either
        /// by column type or by custom field name.
        /// </summary>
        internal class Channel
        {
            private readonly string m_Name;
            /// <summary>
            /// Keyed by object so that boxed column-type values and custom field name strings share
            /// one map; a key of one kind never equals a key of the other.
            /// </summary>
            private readonly Dictionary<object, CmChannelSet> m_ColumnToChannelSet;

            public string Name
            {
                get { return m_Name; }
            }

            /// <summary>
            /// The getter returns null when no channel set was recorded for this column on this
            /// channel, and that null is passed straight to the row getters.
            /// </summary>
            public CmChannelSet this[CmPeakTabColType columnType]
            {
                get
                {
                    CmChannelSet cmChannelSet;
                    m_ColumnToChannelSet.TryGetValue(columnType, out cmChannelSet);
                    return cmChannelSet;
                }
                set { m_ColumnToChannelSet[columnType] = value; }
            }

            public CmChannelSet this[string customFieldName]
            {
                get
                {
                    CmChannelSet cmChannelSet;
                    m_ColumnToChannelSet.TryGetValue(customFieldName, out cmChannelSet);
                    return cmChannelSet;
                }
                set { m_ColumnToChannelSet[customFieldName] = value; }
            }

            public Channel(string name)
            {
                m_Name = name;
                m_ColumnToChannelSet = new Dictionary<object, CmChannelSet>();
            }
        }

        /// <summary>
        /// Snapshot of the values of one peak table row that do not depend on the channel, read
        /// once when the wrapper is built.
        /// </summary>
        private class Cm6Component
        {
            public CmPeakTabRow Row { get; private set; }
            public string Guid { get; private set; }
            public string Cm6PeakName { get; private set; }
            public string Cm7ComponentName { get; private set; }
            public string Comment { get; private set; }
            public string Group { get; private set; }
            public double? RelMaxDev { get; private set; }
            public double? WavelengthMin { get; private set; }
            public double? WavelengthMax { get; private set; }
            public int CheckExtrema { get; private set; }
            public CmSpcMatchType SpecMatchType { get; private set; }
            public CmSpcDerivType CheckDerivative { get; private set; }
            public double? Threshold { get; private set; }

            public Cm6Component(CmPeakTabRow row)
            {
                Row = row;
                Guid = row.PeakGUID;
                Cm6PeakName = row.PeakName;
                // When the derived Cm7 name differs from the Cm6 peak name, the mismatch is
                // logged, but the wrapper is still built and the derived name is used from then
                // on.
                Cm7ComponentName = MappingHelper.GetCm7PeakIdentificationName(Cm6PeakName);
                if (Cm6PeakName != Cm7ComponentName)
                {
                    ProcessingMethodMapper.LogPeakIdentificationNameError(
                        Cm6PeakName, 
                        Cm7ComponentName, 
                        ProcessingMethodResources.CM6_ERR_EmptyName_Component,
                        ProcessingMethodResources.CM6_ERR_TooLongName_Component);
                }
                Comment = row.Comment;
                Group = row.PeakGroup;
                RelMaxDev = (double?)row.RelMaxDev;
                WavelengthMin = (double?)row.WavelengthMin;
                WavelengthMax = (double?)row.WavelengthMax;
                CheckExtrema = row.CheckExtrema;
                SpecMatchType = row.SpecMatchType;
                CheckDerivative = row.CheckDerivative;
                Threshold = row.Threshold;
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline",
            Justification = "The construction can't be performed with static initialization only.")]
        static ComponentTableMapper()
        {
            s_CurveFitType = new EnumerationMapping<CmCalType, CurveFitType>("component.CalibrationType.CurveFitType");
            s_CalibrationWeight = new EnumerationMapping<CmCalWeight, CalibrationWeight>("component.CalibrationType.Weight");
            s_ComponentType = new EnumerationMapping<CmPeakType, ComponentType>("component.ComponentType");
            s_IntegrationType = new EnumerationMapping<CmIntType, IntegrationType>("component.Integration.Type");
            s_ComponentMatch = new EnumerationMapping<CmPeakMatch, ComponentMatch>("component.Window.ComponentMatch");
            s_WindowInterpretation = new EnumerationMapping<CmWindowInterp, WindowInterpretation>("component.Window.Interpretation");
            s_RetentionInterpretation = new EnumerationMapping<CmRetTimeType, RetentionInterpretation>("component.Retention.Interpretation");
            s_SpectraMatchCriterion = new EnumerationMapping<CmSpcMatchType, SpectraMatchCriterion>("component.ReferenceSpectrumSettings.SpectraMatchConditions", SpectraMatchCriterion.Identical);
            s_SpectrumDerivative = new EnumerationMapping<CmSpcDerivType, SpectrumDerivative>("component.ReferenceSpectrumSettings.SpectraMatchConditions");

            s_CurveFitType[CmCalType.cmCalTypeExponential] = CurveFitType.Exponential;
            s_CurveFitType[CmCalType.cmCalTypeCubic] = CurveFitType.Cubic;
            s_CurveFitType[CmCalType.cmCalTypePointToPoint] = CurveFitType.PointToPoint;
            s_CurveFitType[CmCalType.cmCalTypeLinear] = CurveFitType.Linear;
            s_CurveFitType[CmCalType.cmCalTypeQuadratic] = CurveFitType.Quadratic;
            s_CurveFitType[CmCalType.cmCalTypeCubicSpline] = CurveFitType.CubicSpline;
            // The three WithOffset calibration types map onto the same curve fit as their plain
            // forms; MapCalibrationType records the offset separately through ZeroType.
            s_CurveFitType[CmCalType.cmCalTypeCubicWithOffset] = CurveFitType.Cubic;
            s_CurveFitType[CmCalType.cmCalTypeQuadraticWithOffset] = CurveFitType.Quadratic;
            s_CurveFitType[CmCalType.cmCalTypeLinearWithOffset] = CurveFitType.Linear;

            s_CalibrationWeight[CmCalWeight.cmCalWeightNone] = CalibrationWeight.None;
            s_CalibrationWeight[CmCalWeight.cmCalWeightConcentration] = CalibrationWeight.OneOverAmount;
            s_CalibrationWeight[CmCalWeight.cmCalWeightConcentrationSquared] = CalibrationWeight.OneOverSquaredAmount;
            s_CalibrationWeight[CmCalWeight.cmCalWeightResponse] = CalibrationWeight.OneOverResponse;
            s_CalibrationWeight[CmCalWeight.cmCalWeightResponseSquared] = CalibrationWeight.OneOverSquaredResponse;
            s_CalibrationWeight[CmCalWeight.cmCalWeightUserSpecified] = CalibrationWeight.UserDefined;
            s_CalibrationWeight[CmCalWeight.cmCalWeightExternal] = CalibrationWeight.External;

            s_ComponentType[CmPeakType.cmPeakTypeUnknown] = ComponentType.None;
            s_ComponentType[CmPeakType.cmPeakTypeExternalStandardPeak] = ComponentType.ExternalStandard;
            s_ComponentType[CmPeakType.cmPeakTypeInternalStandardPeak] = ComponentType.InternalStandard;
            s_ComponentType[CmPeakType.cmPeakTypeListPeak] = ComponentType.List;
            s_ComponentType[CmPeakType.cmPeakTypePeak] = ComponentType.Normal;
            s_ComponentType[CmPeakType.cmPeakTypeSurrogateStandard] = ComponentType.Surrogate;

            s_IntegrationType[CmIntType.cmIntTypeAuto] = IntegrationType.Auto;
            s_IntegrationType[CmIntType.cmIntTypeAutoskim] = IntegrationType.AutoSkim;
            s_IntegrationType[CmIntType.cmIntTypeProNTADA] = IntegrationType.ProNtada;
            s_IntegrationType[CmIntType.cmIntTypeEnhanced] = IntegrationType.Enhanced;
            s_IntegrationType[CmIntType.cmIntTypeForcedValley] = IntegrationType.ForcedValley;

            s_ComponentMatch[CmPeakMatch.cmPeakMatchByAnyPeak] = ComponentMatch.Any;
            // The exact-peak match of Cm6 maps onto the Closest match of Cm7.
            s_ComponentMatch[CmPeakMatch.cmPeakMatchByExactPeak] = ComponentMatch.Closest;
            s_ComponentMatch[CmPeakMatch.cmPeakMatchByLargerPeak] = ComponentMatch.Larger;
            s_ComponentMatch[CmPeakMatch.cmPeakMatchBySmallerPeak] = ComponentMatch.Smaller;
            s_ComponentMatch[CmPeakMatch.cmPeakMatchByNeighbourPeak] = ComponentMatch.Neighbour;

            s_WindowInterpretation[CmWindowInterp.cmWindowInterpAbsolute] = WindowInterpretation.Absolute;
            s_WindowInterpretation[CmWindowInterp.cmWindowInterpRelative] = WindowInterpretation.Relative;

            s_RetentionInterpretation[CmRetTimeType.cmRetTimeTypeAbsolute] = RetentionInterpretation.Absolute;
            s_RetentionInterpretation[CmRetTimeType.cmRetTimeTypeRelative] = RetentionInterpretation.Relative;
            s_RetentionInterpretation[CmRetTimeType.cmRetTimeTypePercent] = RetentionInterpretation.Percent;

            s_SpectraMatchCriterion[CmSpcMatchType.cmSpcMatchTypeAFactorInverse] = SpectraMatchCriterion.AFactor;
            s_SpectraMatchCriterion[CmSpcMatchType.cmSpcMatchTypeDifference] = SpectraMatchCriterion.Difference;
            s_SpectraMatchCriterion[CmSpcMatchType.cmSpcMatchTypeIdentical] = SpectraMatchCriterion.Identical;
            s_SpectraMatchCriterion[CmSpcMatchType.cmSpcMatchTypeSimilarity] = SpectraMatchCriterion.Similarity;

            s_SpectrumDerivative[CmSpcDerivType.cmSpcDerivTypeFirst] = SpectrumDerivative.First;
            s_SpectrumDerivative[CmSpcDerivType.cmSpcDerivTypeSecond] = SpectrumDerivative.Second;
            s_SpectrumDerivative[CmSpcDerivType.cmSpcDerivTypeOriginal] = SpectrumDerivative.Original;
        }

        /// <summary>
        /// The order of these steps matters. m_AutoRecalibrate must be set before channel
        /// collection, which skips the coefficient column when it is true, and the custom-field
        /// builders must exist before collection, which iterates over them.
        /// </summary>
        private ComponentTableMapper(ObjLocationGuidMapping objLocationGuidMapping, CmQntFile cm6QntFile,
            ProcessingMethod method, UnsupportedComponentDataUsage unsupportedComponentDataUsage)
        {
            m_ObjLocationGuidMapping = objLocationGuidMapping;
            // Kept so that MapReferenceSpectrumSettings can build the object location of the
            // reference spectrum for each row.
            m_Cm6QntFileDirectory = cm6QntFile.Directory;
            m_Cm7Components = method.Data.Components;

            m_Cm6PeakTable = cm6QntFile.PeakTable;
            m_NumComponents = m_Cm6PeakTable.NRows;
            m_Cm6Components = new Cm6Component[m_NumComponents];

            var generalParam = cm6QntFile.GeneralParam;
            m_Cm6AmountDimension = generalParam.AmountDimension;
            // Defaults are passed by ref, so Off and 0 remain if the SDK call writes nothing back.
            var mode = CmRecentRetTimeMode.cmRecentRetTimeModeOff;
            int numAverage = 0;
            generalParam.GetUseRecentRetTimes(ref mode, ref numAverage);
            m_RecentRetTimeMode = mode;
            m_RecentRetTimeNumAverage = numAverage;

            var calibration = cm6QntFile.Calibration;
            m_Cm6IsInvertedCalibration = (calibration.CurveFittingType == CmCalCurveFitting.cmCalCurveFittingDirectAmount);
            // Calibration with an external method never counts as automatic recalibration, even
            // when the auto-recalibrate flag is set.
            m_AutoRecalibrate = (MappingHelper.ToBool(calibration.AutoRecalibrateFL) && calibration.CalibrationMethod != CmCalMethod.cmCalMethodExternal);

            m_CustomFieldNameToBuilder = new Dictionary<string, ICustomFieldBuilder>();
            CreateCustomFieldBuilders();
            // The unsupported-data mapper receives the same builder dictionary, so any builders it
            // adds are created and written with the others in CreateCustomFields.
            m_UnsupportedComponentDataMapper = new UnsupportedComponentDataMapper(m_CustomFieldNameToBuilder);
            m_UnsupportedComponentDataMapper.CreateCustomFieldBuilders(unsupportedComponentDataUsage);

            m_Channels = CollectChannelsUsedInDuplicateColumns();
            m_AmountLevelToCustomField = new Dictionary<string, ICustomField>();

            m_NumChannels = m_Channels.Count;

            // Sized only after the channels are known; each slot receives a component in FirstPass
            // only if that row has a retention time on that channel.
            m_Components = new IComponent[m_NumChannels, m_NumComponents];
            m_Cm6PeakNameToIndex = new Dictionary<string, int>();
            m_Cm7ConcentrationLevels = m_Cm7Components.ConcentrationLevelCollection;
            m_Cm6AmountColumns = m_Cm6PeakTable.AmountColumns;
        }

        /// <summary>
        /// Adds one builder for each user-defined column name; Dictionary.Add throws if the same
        /// name appears twice.
        /// </summary>
        private void CreateCustomFieldBuilders()
        {
            foreach (string cm6CustomFieldName in m_Cm6PeakTable.UserDefColNames)
            {
                CmUserDefColProp properties = m_Cm6PeakTable.get_UserDefColProperties(cm6CustomFieldName);
                m_CustomFieldNameToBuilder.Add(cm6CustomFieldName, new CustomFieldBuilder(cm6CustomFieldName, properties));
            }
        }

        private static Channel SearchChannelByName(IEnumerable<Channel> channels, string channelName)
        {
            // A linear, ordinal and case-sensitive search; it returns null when no entry has that
            // name, and the callers then create one.
            return channels.FirstOrDefault(channel => channel.Name.Equals(channelName));
        }

        /// <summary>
        /// For one column type, walks its duplicated channel sets and skips any set flagged IsAll.
        /// For each named channel it finds or creates an entry and records the set under that
        /// column. For example, a set naming UV_1 and UV_2 for the retention time column gives both
        /// entries that set, so their GetRetTime calls read the per-channel values.
        /// </summary>
        private void CollectChannelsUsedInDuplicateColumns(CmPeakTabColType column, List<Channel> collectedChannels)
        {
            CmChannelSetCollection duplicateColumns = m_Cm6PeakTable.get_DuplicatedColumns(column);
            foreach (CmChannelSet channelSet in duplicateColumns)
            {
                if (channelSet.IsAll == 0)
                {
                    foreach (string channelName in channelSet.ChannelCollection)
                    {
                        Channel channel = SearchChannelByName(collectedChannels, channelName);

                        if (channel == null)
                        {
                            channel = new Channel(channelName);
                            collectedChannels.Add(channel);
                        }

                        channel[column] = channelSet;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as the overload for column types, but for a duplicated user-defined column,
        /// keyed by the name of its custom field.
        /// </summary>
        private void CollectChannelsUsedInDuplicateColumns(string customFieldName, List<Channel> collectedChannels)
        {
            CmChannelSetCollection duplicateColumns = m_Cm6PeakTable.get_DuplicatedColumnsUserDef(customFieldName);
            foreach (CmChannelSet channelSet in duplicateColumns)
            {
                if (channelSet.IsAll == 0)
                {
                    foreach (string channelName in channelSet.ChannelCollection)
                    {
                        Channel channel = SearchChannelByName(collectedChannels, channelName);

                        if (channel == null)
                        {
                            channel = new Channel(channelName);
                            collectedChannels.Add(channel);
                        }

                        channel[customFieldName] = channelSet;
                    }
                }
            }
        }

        /// <summary>
        /// Channel order decides the first index of m_Components, the order of both passes and the
        /// fallback order in GetFirstComponent. "All_Channels" is always at index 0, and channels
        /// found in duplicated columns follow in order of first appearance.
        /// </summary>
        private List<Channel> CollectChannelsUsedInDuplicateColumns()
        {
            var collectedChannels = new List<Channel>();
            collectedChannels.Add(new Channel("All_Channels"));

            // All columns with duplicates must be collected. Otherwise
            // it is possible channels will not be collected because they
            // don't occur in one of the duplicated column.
            CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypeCalType, collectedChannels);
            CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypeIntegration, collectedChannels);
            CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypeLeftLimit, collectedChannels);
            CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypePeakType, collectedChannels);
            CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypeRetentionIndex, collectedChannels);
            CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypeRetTime, collectedChannels);
            CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypeRightLimit, collectedChannels);
            CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypeRetTimeWindow, collectedChannels);
            CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypeResponseFactor, collectedChannels);
            CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypeKovatsIndex, collectedChannels);
            // With automatic recalibration the coefficients are not used, so their duplicated
            // channels are left out of collection.
            if (!m_AutoRecalibrate)
            {
                CollectChannelsUsedInDuplicateColumns(CmPeakTabColType.cmPeakTabColTypeCalCoefficients, collectedChannels);
            }

            // Only plain CustomFieldBuilder instances correspond to user-defined columns of the
            // peak table; other builders in the dictionary are skipped here.
            foreach (ICustomFieldBuilder builder in m_CustomFieldNameToBuilder.Values)
            {
                if (builder is CustomFieldBuilder)
                {
                    CollectChannelsUsedInDuplicateColumns(builder.MappingName, collectedChannels);
                }
            }

            return collectedChannels;
        }

        private void FirstPass()
        {
            // This first pass accomplishes the following things:
            //   - Create Cm7 components in the correct order
            //   - Setup mapping from Cm6 component name to its index
            //   - Set Channel and Calibration type for each component
            // Combined, these are the things needed to figure out what
            // the relative id should be.
            for (int iChannel = 0; iChannel < m_NumChannels; ++iChannel)
            {
                // The loop runs over channels first, so components are added to the Cm7 collection
                // grouped by channel, in row order within each channel.
                Channel channel = m_Channels[iChannel];

                for (int iComponent = 0; iComponent < m_NumComponents; ++iComponent)
                {
                    // The row wrapper is created on first use, in the iteration for channel 0, and
                    // reused for every later channel.
                    Cm6Component cm6Component = GetCm6Component(iComponent);
                    CmPeakTabRow cm6PeakTabRow = cm6Component.Row;

                    // Filling the map only in the iteration for channel 0 gives one entry per row,
                    // because every channel walks the same rows.
                    if (iChannel == 0)
                    {
                        // We setup a case-sensitve mapping from Cm6 component name to its index.
                        m_Cm6PeakNameToIndex[cm6Component.Cm6PeakName] = iComponent;
                    }

                    object rt = null;
                    CmRetTimeType rtType = CmRetTimeType.cmRetTimeTypeAbsolute;
                    string rtRefPeak = null;
                    // The retention time is read here only to decide whether this row exists on
                    // this channel; a null value means no component is created for this pair.
                    cm6PeakTabRow.GetRetTime(ref rt, ref rtType, ref rtRefPeak,
                        channel[CmPeakTabColType.cmPeakTabColTypeRetTime]);
                    if (rt != null)
                    {
                        IComponent cm7Component = CreateCm7Component(channel, cm6Component);
                        m_Cm7Components.Add(cm7Component);
                        m_Components[iChannel, iComponent] = cm7Component;

                        MapCalibrationType(channel, cm6PeakTabRow, cm7Component);
                        MappingHelper.Set(cm7Component.Channel, channel.Name);
                        MappingHelper.Set(cm7Component.Comment, cm6Component.Comment);
                        MapComponentType(channel, cm6PeakTabRow, cm7Component);
                        MappingHelper.Set(cm7Component.ConcentrationUnit, m_Cm6AmountDimension);
                        MapConcentrationValues(cm6PeakTabRow, cm7Component);
                        MapCustomFieldValues(channel, cm6PeakTabRow, cm7Component);
                        MappingHelper.Set(cm7Component.Group, cm6Component.Group);
                        MapIntegration(channel, cm6PeakTabRow, cm7Component);
                        m_UnsupportedComponentDataMapper.MapKovatsIndex(channel, cm6PeakTabRow, cm7Component);
                        MapLeftLimit(channel, cm6PeakTabRow, cm7Component);
                        m_UnsupportedComponentDataMapper.MapMsTrackingParameters(cm6PeakTabRow, cm7Component);
                        // The name is set before MapReferenceSpectrumSettings runs, because that
                        // method puts component.Name.Value into its wavelength-range log message.
                        MappingHelper.SetAndAdjustMaxLength(cm7Component.Name, cm6Component.Cm7ComponentName);
                        MapPreviousRetention(cm7Component);
                        MapReferenceSpectrumSettings(cm6Component, cm7Component, iComponent);
                        // Stores the raw retention time now so that SecondPass can read it from
                        // referenced components and then overwrite it with the interpreted value.
                        MapRetentionPass1(channel, cm6PeakTabRow, cm7Component);
                        MapRetentionIndex(channel, cm6PeakTabRow, cm7Component);
                        MapRightLimit(channel, cm6PeakTabRow, cm7Component);
                        MapWindow(channel, cm6PeakTabRow, cm7Component);
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to linear with no weighting when the SDK writes nothing back. The entry with no
        /// channel set for the coefficients column, such as "All_Channels", takes the
        /// calibration-mode branch. Manual mode copies coefficients and leaves CurveFitType and
        /// Weight unset.
        /// </summary>
        private void MapCalibrationType(Channel channel, CmPeakTabRow cm6Component, IComponent component)
        {
            ICalibrationType calibrationType = component.CalibrationType;
            CmCalType type = CmCalType.cmCalTypeLinear;
            CmCalWeight weighting = CmCalWeight.cmCalWeightNone;
            int averaging = 0;
            int zeroMode = 0;
            cm6Component.GetCalibrationType(ref type, ref weighting, ref averaging, ref zeroMode,
                channel[CmPeakTabColType.cmPeakTabColTypeCalType]);

            calibrationType.AverageAllResponseValues = MappingHelper.ToBool(averaging);

            // Manual coefficients are used only when recalibration is off and this channel has its
            // own duplicated coefficient column.
            if (m_AutoRecalibrate || channel[CmPeakTabColType.cmPeakTabColTypeCalCoefficients] == null)
            {
                // Calibration type from CmQntFile.Calibration.
                calibrationType.Mode = CalibrationComputeMode.Calibration;
                calibrationType.CurveFitType = s_CurveFitType[type];
                calibrationType.Weight = s_CalibrationWeight[weighting];
            }
            else
            {
                // Manual overrides on peak level.
                var channelSet = channel[CmPeakTabColType.cmPeakTabColTypeCalCoefficients];
                double[] coefficients = cm6Component.GetCalibrationCoefficients(channelSet);
                calibrationType.Mode = CalibrationComputeMode.Manual;
                SetFilteredCalibrationCoefficients(type, calibrationType, coefficients);
            }

            // Example: QuadraticWithOffset with a nonzero zeroMode gives ZeroType Linear, and with
            // zero it gives Quadratic; any type without an offset, such as Cubic, gives Forced.
            if (IsCalibrationWithOffset(type))
            {
                calibrationType.ZeroType = (MappingHelper.ToBool(zeroMode)
                    ? CalibrationZeroType.Linear
                    : CalibrationZeroType.Quadratic);
            }
            else
            {
                calibrationType.ZeroType = CalibrationZeroType.Forced;
            }
        }

        /// <summary>
        /// Reads the peak type for this channel's channel set, with unknown as the default, which
        /// maps to ComponentType.None.
        /// </summary>
        private static void MapComponentType(Channel channel, CmPeakTabRow cm6Component, IComponent component)
        {
            var peakType = CmPeakType.cmPeakTypeUnknown;
            cm6Component.GetPeakType(ref peakType, channel[CmPeakTabColType.cmPeakTabColTypePeakType]);
            component.ComponentType = s_ComponentType[peakType];
        }

        /// <summary>
        /// Values are buffered in each builder against the component. The actual custom-field
        /// values are written later in CreateCustomFields, after the fields exist.
        /// </summary>
        private void MapCustomFieldValues(Channel channel, CmPeakTabRow cm6Component, IComponent component)
        {
            foreach (ICustomFieldBuilder builder in m_CustomFieldNameToBuilder.Values)
            {
                if (builder is CustomFieldBuilder)
                {
                    string cm6CustomFieldName = builder.MappingName;
                    object value = null;
                    // The value is read with this channel's set for the column, so a user-defined
                    // column that is duplicated per channel gives the value for that channel.
                    cm6Component.GetUserDefColValue(cm6CustomFieldName, ref value, channel[cm6CustomFieldName]);
                    builder.Add(component, value);
                }
            }
        }

        /// <summary>
        /// A nonzero negative-peaks flag becomes ExcludeISTDComponents. A nonzero unknown-peak-end
        /// flag selects the UseBaseline option, and otherwise the Events option is used.
        /// </summary>
        private static void MapIntegration(Channel channel, CmPeakTabRow cm6Component, IComponent component)
        {
            var integrationType = CmIntType.cmIntTypeAuto;
            int unknownPeakEnd = 0;
            int negativePeaks = 0;
            cm6Component.GetIntegrationType(ref integrationType, ref unknownPeakEnd, ref negativePeaks, channel[CmPeakTabColType.cmPeakTabColTypeIntegration]);
            IIntegration integration = component.Integration;
            integration.ExcludeISTDComponents = MappingHelper.ToBool(negativePeaks);
            integration.Option = (MappingHelper.ToBool(unknownPeakEnd) ? IntegrationOption.UseBaseline : IntegrationOption.Events);
            integration.Type = s_IntegrationType[integrationType];
        }

        private static void MapLeftLimit(Channel channel, CmPeakTabRow cm6Component, IComponent component)
        {
            // NaN stays as the value passed on if the SDK writes no limit back.
            double limit = double.NaN;
            cm6Component.GetLeftLimit(ref limit, channel[CmPeakTabColType.cmPeakTabColTypeLeftLimit]);
            MappingHelper.SetAndAdjustRange(component.LeftLimit, limit);
        }

        /// <summary>
        /// Enables previous retention for the average and center modes and disables it for off; any
        /// other mode throws. The count then selects the option. For example, 5 gives five
        /// specified injections, -1 gives all injections, and 0 gives all injections by sequence.
        /// </summary>
        private void MapPreviousRetention(IComponent component)
        {
            IPreviousRetention previousRetention = component.PreviousRetention;
            switch (m_RecentRetTimeMode)
            {
                case CmRecentRetTimeMode.cmRecentRetTimeModeAverage:
                    previousRetention.Enabled = true;
                    previousRetention.Mode = PreviousRetentionMode.Average;
                    break;
                case CmRecentRetTimeMode.cmRecentRetTimeModeCenter:
                    previousRetention.Enabled = true;
                    previousRetention.Mode = PreviousRetentionMode.Center;
                    break;
                case CmRecentRetTimeMode.cmRecentRetTimeModeOff:
                    previousRetention.Enabled = false;
                    break;
                default:
                    throw Chromeleon6MappingException
                        .UnknownEnumerationValue(m_RecentRetTimeMode.ToString(), "component.PreviousRetention");
            }

            if (m_RecentRetTimeNumAverage > 0)
            {
                MappingHelper.SetAndAdjustRange(previousRetention.NumberOfInjectionsForAverageValue, m_RecentRetTimeNumAverage);
                previousRetention.Option = PreviousRetentionOption.SpecifiedNumberOfInjections;
            }
            else
            {
                // When no positive count is given, the count field is still filled with 2 so that
                // it holds a value.
                previousRetention.NumberOfInjectionsForAverageValue.Value = 2;
                previousRetention.Option = ((m_RecentRetTimeNumAverage == -1)
                    ? PreviousRetentionOption.AllInjections
                    : PreviousRetentionOption.AllInjectionsBySequence);
            }
        }

        /// <summary>
        /// Writes the raw retention time whatever its type, since the reference component may not
        /// be mapped yet; MapRetentionPass2 replaces it.
        /// </summary>
        private static void MapRetentionPass1(Channel channel, CmPeakTabRow cm6Component, IComponent component)
        {
            object retentionTime = null;
            CmRetTimeType retentionTimeType = CmRetTimeType.cmRetTimeTypeAbsolute;
            string referenceComponentName = null;
            cm6Component.GetRetTime(ref retentionTime, ref retentionTimeType, ref referenceComponentName,
                channel[CmPeakTabColType.cmPeakTabColTypeRetTime]);

            MappingHelper.SetAndAdjustRange(component.Retention.Time, (double?)retentionTime);
        }

        private static void MapRetentionIndex(Channel channel, CmPeakTabRow cm6Component, IComponent component)
        {
            object retentionIndex = null;
            // A null index from the SDK becomes a null double? through the cast.
            cm6Component.GetRetIndex(ref retentionIndex, channel[CmPeakTabColType.cmPeakTabColTypeRetentionIndex]);
            MappingHelper.SetAndAdjustRange(component.RetentionIndex, (double?)retentionIndex);
        }

        private static void MapRightLimit(Channel channel, CmPeakTabRow cm6Component, IComponent component)
        {
            double limit = double.NaN;
            cm6Component.GetRightLimit(ref limit, channel[CmPeakTabColType.cmPeakTabColTypeRightLimit]);
            MappingHelper.SetAndAdjustRange(component.RightLimit, limit);
        }

        /// <summary>
        /// Copies peak window related values from the CmPeakTable to the specified
        /// target in the Cm7 data object model.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="cm6Component">The source CmPeakTabRow.</param>
        /// <param name="component">The target component.</param>
        private static void MapWindow(Channel channel, CmPeakTabRow cm6Component, IComponent component)
        {
            // Defaults are any-peak matching, an absolute interpretation and zero width, used when
            // the SDK writes nothing back.
            double width = 0;
            var componentMatch = CmPeakMatch.cmPeakMatchByAnyPeak;
            var interpretation = CmWindowInterp.cmWindowInterpAbsolute;
            cm6Component.GetWindow(ref width, ref interpretation, ref componentMatch,
                channel[CmPeakTabColType.cmPeakTabColTypeRetTimeWindow]);
            IWindow window = component.Window;
            window.ComponentMatch = s_ComponentMatch[componentMatch];
            window.Interpretation = s_WindowInterpretation[interpretation];
            MappingHelper.SetAndAdjustRange(window.Width, width);
        }

        /// <summary>
        /// The GUID is derived from the Cm7 name, the row GUID and the channel name, so the same
        /// row yields a different GUID on each channel, and the same inputs yield the same GUID on
        /// every run.
        /// </summary>
        private static IComponent CreateCm7Component(Channel channel, Cm6Component cm6Component)
        {
            var cm6ComponentName = cm6Component.Cm7ComponentName;
            var cm6ComponentId = cm6Component.Guid;
            var guid = MappingHelper.CreateDeterministicComponentGuid(cm6ComponentName, cm6ComponentId, channel.Name);
            // The relative id is built from the deterministic GUID with an empty list; only the
            // first constructor argument below is a fresh random GUID.
            var id = RelativeIdGenerator.CreateRelativeId(guid, new List<int>(), ItemTypeId.Component);
            return new Component(System.Guid.NewGuid(), guid, id);
        }

        /// <summary>
        /// Builds the wrapper on first request for that row index and returns the cached instance
        /// afterwards.
        /// </summary>
        private Cm6Component GetCm6Component(int index)
        {
            if (m_Cm6Components[index] == null)
            {
                m_Cm6Components[index] = new Cm6Component(m_Cm6PeakTable.get_Row(index));
            }
            return m_Cm6Components[index];
        }

        /// <summary>
        /// Copies only the coefficients that the curve type uses. For example, QuadraticWithOffset
        /// sets C0, C1 and C2, Linear sets only C1, PointToPoint sets none, and Cubic sets C1, C2
        /// and C3. The array must hold at least index 3 for cubic types.
        /// </summary>
        private static void SetFilteredCalibrationCoefficients(CmCalType type, 
            ICalibrationType calibrationType, double[] calibrationCoefficients)
        {
            if (IsCalibrationWithOffset(type))
            {
                MappingHelper.SetAndAdjustRange(calibrationType.ManualC0, calibrationCoefficients[0]);
            }
            if (IsPolynomialCalibration(type))
            {
                MappingHelper.SetAndAdjustRange(calibrationType.ManualC1, calibrationCoefficients[1]);
            }
            if (IsQuadraticCalibration(type) || IsCubicCalibration(type))
            {
                MappingHelper.SetAndAdjustRange(calibrationType.ManualC2, calibrationCoefficients[2]);
            }
            if (IsCubicCalibration(type))
            {
                MappingHelper.SetAndAdjustRange(calibrationType.ManualC3, calibrationCoefficients[3]);
            }
        }

        /// <summary>
        /// Every type except point-to-point and cubic spline counts here, including exponential, so
        /// those types get a C1 coefficient.
        /// </summary>
        private static bool IsPolynomialCalibration(CmCalType type)
        {
            return !(type == CmCalType.cmCalTypePointToPoint ||
                     type == CmCalType.cmCalTypeCubicSpline);
        }

        private static bool IsQuadraticCalibration(CmCalType type)
        {
            return (type == CmCalType.cmCalTypeQuadratic ||
                    type == CmCalType.cmCalTypeQuadraticWithOffset);
        }

        private static bool IsCubicCalibration(CmCalType type)
        {
            return (type == CmCalType.cmCalTypeCubic ||
                    type == CmCalType.cmCalTypeCubicWithOffset);
        }

        /// <summary>
        /// True exactly for the linear, quadratic and cubic WithOffset types.
        /// </summary>
        private static bool IsCalibrationWithOffset(CmCalType type)
        {
            switch (type)
            {
                case CmCalType.cmCalTypeLinearWithOffset:
                case CmCalType.cmCalTypeCubicWithOffset:
                    return true;
            }

            return type == CmCalType.cmCalTypeQuadraticWithOffset;
        }

        /// <summary>
        /// For each amount column i, reads the row's amount for that column, finds or creates Cm7
        /// level i, and writes the amount into the component's concentration value that has the
        /// level's short name.
        /// </summary>
        private void MapConcentrationValues(CmPeakTabRow cm6Component, IComponent component)
        {
            int cm6AmountLevelCount = m_Cm6AmountColumns.Count;
            ICustomFieldValueCollection cm7ConcentrationValues = component.ConcentrationValues;
            for (int i = 0; i < cm6AmountLevelCount; ++i)
            {
                CmSampleSet cm6LevelName = m_Cm6AmountColumns[i];
                double cm6ConcentrationValue = cm6Component.GetAmount(cm6LevelName);

                ICustomField cm7ConcentrationField = GetOrCreateConcentrationLevel(i);
                var cm7ConcentrationValue = cm7ConcentrationValues.GetByShortName(cm7ConcentrationField.ShortName);
                // The value object is cast to NumericValue before the amount is written into it.
                MappingHelper.SetAndAdjustRange((NumericValue)cm7ConcentrationValue.Value, cm6ConcentrationValue);
            }
        }

        /// <summary>
        /// Uses the same generated name as both arguments of Add, and the cache ensures that Add
        /// runs once per level index.
        /// </summary>
        private ICustomField GetOrCreateConcentrationLevel(int i)
        {
            ICustomField cm7ConcentrationField;
            string cm7LevelName = MappingHelper.GetCm7ConcentrationLevelName(i);

            if (!m_AmountLevelToCustomField.TryGetValue(cm7LevelName, out cm7ConcentrationField))
            {
                cm7ConcentrationField = m_Cm7ConcentrationLevels.Add(cm7LevelName, cm7LevelName);
                m_AmountLevelToCustomField[cm7LevelName] = cm7ConcentrationField;
            }
            return cm7ConcentrationField;
        }


        /// <summary>
        /// componentIndex is the row index, so every channel component from one row gets the same
        /// reference spectrum location.
        /// </summary>
        private void MapReferenceSpectrumSettings(Cm6Component cm6Component, IComponent component, int componentIndex)
        {
            IReferenceSpectrumSettings referenceSpectrumSettings = component.ReferenceSpectrumSettings;
            ISpectraMatchConditions spectraMatchConditions = referenceSpectrumSettings.SpectraMatchConditions;
            MappingHelper.SetAndAdjustRange(
                referenceSpectrumSettings.CheckNumberOfRelativeExtrema, cm6Component.CheckExtrema);
            // A missing relative maximum deviation is written as -1 instead of being left unset.
            if (!cm6Component.RelMaxDev.HasValue)
            {
                referenceSpectrumSettings.RelativeMaximumDeviation.Value = -1;
            }
            else
            {
                MappingHelper.SetIfNotNull(referenceSpectrumSettings.RelativeMaximumDeviation, cm6Component.RelMaxDev);
            }
            spectraMatchConditions.MatchCriterion = s_SpectraMatchCriterion[cm6Component.SpecMatchType];
            spectraMatchConditions.SpectrumDerivative = s_SpectrumDerivative[cm6Component.CheckDerivative];

            double? wavelengthMin = cm6Component.WavelengthMin;
            double? wavelengthMax = cm6Component.WavelengthMax;
            NumericRange wavelengthRange = spectraMatchConditions.WavelengthRange;
            // When both wavelengths are present, the range is set and restricted. A reversed pair,
            // for example a minimum of 400 and a maximum of 200, is logged as severe but still
            // written.
            if (wavelengthMin != null && wavelengthMax != null)
            {
                if (wavelengthMax < wavelengthMin)
                {
                    ImportLog.Write(new LogEntry(ImportIssue.ChromeleonType, Severity.Severe)
                    {
                        Message =
                            string.Format(ProcessingMethodResources.CM6_ERR_IncompatibleWavelenthRange,
                                component.Name.Value)
                    });
                }
                MappingHelper.SetAndAdjustType(wavelengthRange, wavelengthMin.Value, wavelengthMax.Value);
                spectraMatchConditions.RestrictWavelengthRange = true;
            }
            else
            {
                spectraMatchConditions.RestrictWavelengthRange = false;
                // Without both bounds, the range is filled from the discrete values named "Auto"
                // of its own Cm7 type, and restriction is turned off.
                var chromeleonType = (ITypeNumericRange)wavelengthRange.ChromeleonType;
                wavelengthMin = chromeleonType.DiscreteMinimumValues.FindByName("Auto").Value;
                wavelengthMax = chromeleonType.DiscreteMaximumValues.FindByName("Auto").Value;
                wavelengthRange.SetRange(wavelengthMin, wavelengthMax);
            }

            // The reference spectrum is located by the directory of the QNT file plus the row
            // index. If no GUID is mapped for that location, the reference spectrum is left unset.
            var referenceSpectrumObjLocation = new ChildIndexObjLocation(m_Cm6QntFileDirectory, componentIndex);
            Guid referenceSpectrumGuid;
            if (m_ObjLocationGuidMapping.TryGetGuid(referenceSpectrumObjLocation, out referenceSpectrumGuid))
            {
                // A GUID that is mapped but has no cached item at the current version is treated
                // as an error and stops the mapping.
                IDataItem referenceSpctrum = ItemCache.Current.GetCachedItem(referenceSpectrumGuid, DataItem.CurrentVersionTransactionNumber);
                if (referenceSpctrum == null)
                {
                    throw new Chromeleon6MappingException(Chromeleon6MappingResources.ReferenceSpectrumNotFound);
                }

                referenceSpectrumSettings.ReferenceSpectrum = (IReferenceSpectrum)referenceSpctrum;
            }

            MappingHelper.SetAndAdjustRange(spectraMatchConditions.Threshold, cm6Component.Threshold);
        }

        /// <summary>
        /// Wraps SearchComponent and throws a missing-reference error, naming the referencing
        /// component and the property path, when no component is found.
        /// </summary>
        private IComponent GetReferencePeak(int channelIndex,
            string refCm6PeakName, IComponent referencer, string location)
        {
            IComponent refComponent = SearchComponent(channelIndex, refCm6PeakName);
            if (refComponent == null)
            {
                throw Chromeleon6MappingException.MissingReferencedComponent(refCm6PeakName, referencer, location);
            }
            return refComponent;
        }

        /// <summary>
        /// Prefers the component of the referenced row on the same channel. Otherwise it falls back
        /// to the first channel that has one. For example, a channel 2 component that references a
        /// row existing only on channel 0 gets the component from channel 0.
        /// </summary>
        private IComponent SearchComponent(int channelIndex, string refCm6PeakName)
        {
            int determinedComponentIndex;
            if (m_Cm6PeakNameToIndex.TryGetValue(refCm6PeakName, out determinedComponentIndex))
            {
                var referenceComponent = m_Components[channelIndex, determinedComponentIndex];
                if (referenceComponent != null)
                {
                    return referenceComponent;
                }
            }
            return GetFirstComponent(refCm6PeakName);
        }

        /// <summary>
        /// Scans channels in collection order and returns the first non-null component for the row.
        /// It returns null if the name is unknown or no channel produced a component.
        /// </summary>
        private IComponent GetFirstComponent(string componentName)
        {
            int cm6ComponentIndex;
            if (m_Cm6PeakNameToIndex.TryGetValue(componentName, out cm6ComponentIndex))
            {
                for (int channel = 0; channel < m_NumChannels; ++channel)
                {
                    IComponent component = m_Components[channel, cm6ComponentIndex];
                    if (component != null)
                    {
                        return component;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs after FirstPass so that every component is available to the reference lookups, on
        /// any row or channel.
        /// </summary>
        private void SecondPass()
        {
            for (int chanIndex = 0; chanIndex < m_NumChannels; ++chanIndex)
            {
                Channel channel = m_Channels[chanIndex];
                for (int compIndex = 0; compIndex < m_NumComponents; ++compIndex)
                {
                    IComponent component = m_Components[chanIndex, compIndex];
                    if (component != null)
                    {
                        // Rows are fetched from the wrapper cache that FirstPass filled.
                        CmPeakTabRow cm6Component = GetCm6Component(compIndex).Row;
                        MapResponseFactor(cm6Component, component, chanIndex);
                        MapRetentionPass2(chanIndex, channel, component, cm6Component);
                        MapStandardMethod(chanIndex, component, cm6Component);
                    }
                }
            }
        }

        /// <summary>
        /// Rereads the retention time for this channel. Because the component exists, pass one saw
        /// a non-null time for the same channel set, so the nullable arithmetic below has a value.
        /// </summary>
        private void MapRetentionPass2(int channelIndex, Channel channel, IComponent component,
            CmPeakTabRow cm6Component)
        {
            object retentionTime = null;
            CmRetTimeType retentionTimeType = CmRetTimeType.cmRetTimeTypeAbsolute;
            string referenceComponentName = null;
            cm6Component.GetRetTime(ref retentionTime, ref retentionTimeType,
                ref referenceComponentName, channel[CmPeakTabColType.cmPeakTabColTypeRetTime]);

            IRetention retention = component.Retention;

            // How the component is a referencer to the reference is determined differently
            // in Chromeleon 6 and Chromeleon 7. Chromeleon 7 has an indiciator within the 
            // referencer. Chromeleon 6 does not have this, however the referencing component
            // can be determined by looking at the reference peak value. In this section we
            // set the Reference or IsReferenceComponent indicator.
            IComponent referencePeak = null;
            // A reference is used only if it is named, is not the row itself, and the type is
            // relative or percent; otherwise the time is treated as absolute and the type is
            // forced to absolute for the switch.
            if (!string.IsNullOrEmpty(referenceComponentName) &&
                !referenceComponentName.Equals(cm6Component.PeakName) &&
                retentionTimeType != CmRetTimeType.cmRetTimeTypeAbsolute)
            {
                referencePeak = GetReferencePeak(channelIndex, referenceComponentName, component, "component.Retention");
                // Marks the referenced component, so several referencers can mark the same one.
                referencePeak.Retention.IsReferenceComponent = true;
                retention.Interpretation = s_RetentionInterpretation[retentionTimeType];
                retention.ReferenceComponent = referencePeak;
            }
            else
            {
                retention.Interpretation = RetentionInterpretation.Absolute;
                retentionTimeType = CmRetTimeType.cmRetTimeTypeAbsolute;
            }

            switch (retentionTimeType)
            {
                case CmRetTimeType.cmRetTimeTypeAbsolute:
                    // Absolute times keep the raw value that was stored in pass one.
                    MappingHelper.SetAndAdjustRange(retention.Time, (double?)retentionTime, 0.0);
                    break;
                case CmRetTimeType.cmRetTimeTypeRelative:
                    // Relative: the reference's current time is subtracted, for example a raw
                    // value of 5.2 with a reference of 4.0 gives 1.2.
                    MappingHelper.SetAndAdjustRange(retention.Time, (double?)retentionTime - referencePeak.Retention.Time.Value,
                        0.0);
                    break;
                case CmRetTimeType.cmRetTimeTypePercent:
                    // Percent: 100 times the raw value divided by the reference's current time,
                    // for example 5.2 and 4.0 give 130.
                    MappingHelper.SetAndAdjustRange(retention.Time,
                        100 * (double?)retentionTime
                            / (referencePeak.Retention.Time.Value), 0.0);
                    break;
                default:
                    throw Chromeleon6MappingException
                        .UnknownEnumerationValue(retentionTimeType.ToString(), "component.Retention.Time");
            }
        }

        /// <summary>
        /// The standard type and internal standard name are read without a channel set, so every
        /// channel component of a row gets the same standard settings.
        /// </summary>
        private void MapStandardMethod(int channelIndex, IComponent component, CmPeakTabRow cm6Component)
        {
            var standardType = CmStandardMethod.cmStandardMethodNoneAreaExtStd;
            string internalStandardName = null;
            cm6Component.GetStandard(ref standardType, ref internalStandardName);

            IStandardMethod standardMethod = component.StandardMethod;
            // Resets the channel override first; it is turned on below only when the internal
            // standard lies on another channel.
            standardMethod.Channel.Value = "";
            standardMethod.UseChannel = false;
            if (!string.IsNullOrEmpty(internalStandardName))
            {
                // The internal standard is resolved through the same lookup as other references,
                // preferring this channel, and is marked as an ISTD component.
                IComponent istdComponent = GetReferencePeak(channelIndex, internalStandardName, component, "component.StandardMethod");
                istdComponent.StandardMethod.IsISTDComponent = true;
                standardMethod.AssociatedISTDComponent = istdComponent;

                if (!istdComponent.Channel.Value.Equals(component.Channel.Value))
                {
                    MappingHelper.Set(standardMethod.Channel, (string)istdComponent.Channel);
                    standardMethod.UseChannel = true;
                }
            }

            switch (standardType)
            {
                case CmStandardMethod.cmStandardMethodNoneAreaExtStd:
                    standardMethod.MethodType = StandardMethodType.ExternalStandard;
                    break;
                case CmStandardMethod.cmStandardMethodRfAreaIntStd:
                    standardMethod.MethodType = StandardMethodType.InternalStandard;
                    standardMethod.InternalStandardType = InternalStandardType.AreaRelativeRF;
                    break;
                case CmStandardMethod.cmStandardMethodRfHeightIntStd:
                    standardMethod.MethodType = StandardMethodType.InternalStandard;
                    standardMethod.InternalStandardType = InternalStandardType.HeightRelativeRF;
                    break;
                // This case, and the two Rf surrogate cases below, set only InternalStandardType
                // and leave MethodType at whatever value the component already holds.
                case CmStandardMethod.cmStandardMethodNoneAreaIntStd:
                    standardMethod.InternalStandardType = InternalStandardType.AreaRelativeRF;
                    break;
                case CmStandardMethod.cmStandardMethodNoneHeightIntStd:
                    standardMethod.InternalStandardType = InternalStandardType.HeightRelativeRF;
                    break;
                case CmStandardMethod.cmStandardMethodNoneAreaSurrogate:
                    standardMethod.MethodType = StandardMethodType.InternalStandard;
                    standardMethod.InternalStandardType = InternalStandardType.SurrogateAreaAbsoluteRF;
                    break;
                case CmStandardMethod.cmStandardMethodNoneHeightSurrogate:
                    standardMethod.MethodType = StandardMethodType.InternalStandard;
                    standardMethod.InternalStandardType = InternalStandardType.SurrogateHeightAbsoluteRF;
                    break;
                case CmStandardMethod.cmStandardMethodRfAreaSurrogate:
                    standardMethod.InternalStandardType = InternalStandardType.SurrogateAreaAbsoluteRF;
                    break;
                case CmStandardMethod.cmStandardMethodRfHeightSurrogate:
                    standardMethod.InternalStandardType = InternalStandardType.SurrogateHeightAbsoluteRF;
                    break;
                default:
                    throw Chromeleon6MappingException
                        .UnknownEnumerationValue(standardType.ToString(), "component.StandardMethod");
            }
        }

        /// <summary>
        /// Returns 0.0 if the SDK writes no factor back.
        /// </summary>
        private static double GetResponseFactor(CmPeakTabRow cm6Component, CmChannelSet channelSet)
        {
            var factor = 0.0;
            cm6Component.GetResponseFactor(ref factor, channelSet);
            return factor;
        }

        /// <summary>
        /// Reads the factor for this channel's response-factor channel set and turns invalid Cm6
        /// doubles into null. A relative reference peak switches the calibration to
        /// relative-response-factor mode against the resolved component of that peak.
        /// </summary>
        private void MapResponseFactor(CmPeakTabRow cm6Component, IComponent cm7Component, int channelIndex)
        {
            CmChannelSet channelSet = m_Channels[channelIndex][CmPeakTabColType.cmPeakTabColTypeResponseFactor];
            double cm6ResponseFactor = GetResponseFactor(cm6Component, channelSet);
            double? cm7ResponseFactor = MappingHelper.ConvertCm6InvalidDoubleToNull(cm6ResponseFactor);

            CmPeakTabRow referencePeak = null;

            cm6Component.GetRelativeResponseFactorPeak(ref referencePeak, channelSet);
            if (referencePeak == null)
            {
                MappingHelper.SetAndAdjustRange(cm7Component.Factor, cm7ResponseFactor);
            }
            else
            {
                // The factor and the inverse of the inverted-calibration flag are passed to
                // GetReciprocal before storing, and the original factor is kept for the log
                // message below.
                cm7ResponseFactor = MappingHelper.GetReciprocal(cm7ResponseFactor, !m_Cm6IsInvertedCalibration);
                MappingHelper.SetAndAdjustRange(cm7Component.Factor, cm7ResponseFactor);
                ICalibrationType calibrationType = cm7Component.CalibrationType;
                calibrationType.Mode = CalibrationComputeMode.RelativeResonseFactor;
                IComponent calibrationComponent = GetReferencePeak(channelIndex, referencePeak.PeakName, cm7Component, "component.Factor");
                calibrationType.CalibrationComponent = calibrationComponent;
            }

            // A null factor, either invalid from the start or made null by the conversion, is
            // logged as severe together with the raw Cm6 value and the component name.
            if (cm7ResponseFactor == null)
            {
                ImportLog.Write(new LogEntry(ImportIssue.ValueNotSupported, Severity.Severe)
                {
                    Message =
                        string.Format(CultureInfo.CurrentCulture, ProcessingMethodResources.CM6_ERR_InvalidResponseFactor_Component,
                            cm6ResponseFactor, cm7Component.Name.Value)
                });
            }
        }

        /// <summary>
        /// Each field is added to the collection before its buffered values are written, and the
        /// values are looked up on each component by the builder's mapping name. Builders that
        /// implement IDisposable are disposed.
        /// </summary>
        private void CreateCustomFields()
        {
            // Create a specific type of custom field for each custom field.
            var customFields = m_Cm7Components.CustomFieldCollection;
            foreach (ICustomFieldBuilder fieldBuilder in m_CustomFieldNameToBuilder.Values)
            {
                ICustomField customField = fieldBuilder.CreateCustomField();
                customFields.Add(customField);

                foreach (Tuple<object, object> keyValuePair in fieldBuilder.KeyValues)
                {
                    var cm7Component = (IComponent)keyValuePair.Item1;
                    object cm6Value = keyValuePair.Item2;
                    var cm7CustomFieldValue = cm7Component.CustomFieldValues.GetByMappingName(fieldBuilder.MappingName);
                    MappingHelper.SetCustomFieldValue(cm7CustomFieldValue, cm6Value, fieldBuilder.Cm6Type);
                }

                var disposable = fieldBuilder as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // Drops the builders once they are consumed; any later use of the dictionary on this
            // instance would throw.
            m_CustomFieldNameToBuilder = null;
        }

        /// <summary>
        /// The single entry point; it runs the constructor and the three steps in the required
        /// order inside a using block, so the timer is disposed even if a step throws.
        /// </summary>
        public static void Map(ObjLocationGuidMapping objLocationGuidMapping, CmQntFile cm6QntFile, ProcessingMethod method,
            UnsupportedComponentDataUsage unsupportedComponentDataUsage)
        {
            using (new Cm6PerformanceTimer("Map Components", method, s_PerformanceLog))
            {
                var mapper = new ComponentTableMapper(objLocationGuidMapping, cm6QntFile, method, unsupportedComponentDataUsage);
                mapper.FirstPass();
                mapper.SecondPass();
                mapper.CreateCustomFields();
            }
        }
    }
}
