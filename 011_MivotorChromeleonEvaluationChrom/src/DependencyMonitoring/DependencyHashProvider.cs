/*
 * Computes dependency hashes for one chromatogram's evaluation stages: blank run, delay time, peak
 * list, component matching and primary results. Each hash is built by writing the relevant
 * processing-method and chromatogram settings into a HashWriter, so a changed hash means that
 * stage must be redone. The stages form a chain: the blank-run hash feeds the peak-list hash, that
 * feeds the component-match hash, and that feeds the primary-results hash, so any upstream change
 * alters every later hash. Per-channel values that depend only on the processing method are
 * memoized in instance dictionaries and dropped whenever the method raises PropertyChanged. Some
 * hashes pull in other chromatograms' hashes through those chromatograms' own providers.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Caching;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Utilities.Memoization;
using ISignal = Mivotor.Chromeleon.Data.ISignal;
using IComponent = Mivotor.Chromeleon.Data.IComponent;

#endregion

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring
{
    
    #region DependencyHashProvider
    
    /// <summary>
    /// Class provides methods for computing the dependency hashes of a single chromatogram.
    /// </summary>
    internal class DependencyHashProvider: IDisposable
    {
        /// <summary>
        /// Source of every setting written into the hashes. The constructor subscribes to its
        /// PropertyChanged event, which clears the per-channel caches below.
        /// </summary>
        private readonly IProcessingMethod m_ProcessingMethod;
        /// <summary>
        /// Method-wide shortcut for the forced-component check: null means not yet computed, false
        /// lets every channel skip its per-channel lookup. ClearCachedComponentData resets it to
        /// null.
        /// </summary>
        private bool? m_AnyForcedComponent = null;
        /// <summary>
        /// Per-channel answer to "does any component of this channel have a non-Auto component
        /// type", filled lazily by HasAnyComponentAForcedPeakType.
        /// </summary>
        private readonly Dictionary<ChannelHashKey, bool> m_HasForcedComponentForChannelCache;
        /// <summary>
        /// Lazily computed flag telling whether any component of the method has previous retention
        /// enabled; null means not yet computed.
        /// </summary>
        private bool? m_AnyComponentUsesPreviousRetention = null;
        /// <summary>
        /// Per-channel previous-retention mode, where All outranks Standards; filled by
        /// GetPreviousRetentionInjectionsMode.
        /// </summary>
        private readonly Dictionary<ChannelHashKey, PreviousRetentionInjections> m_PreviousRetentionModePerChannel;
        /// <summary>
        /// Method-wide shortcut for IsRentionTimeStandardUsed; null means not yet computed.
        /// </summary>
        private bool? m_AnyComponentUsesRetentionTimeStandard = null;
        private readonly Dictionary<ChannelHashKey, bool> m_UseRententionTimeStandardPerChannel;
        /// <summary>
        /// Component-match parameter hashes per hash version and channel. Both parts are in the key
        /// because the same channel can be queried with different versions.
        /// </summary>
        private readonly Dictionary<Tuple<Version, ChannelHashKey>, DependencyHash> m_ComponentMatchingParametersHashForChannelCache;
        /// <summary>
        /// Detection-parameter hashes. The location and the sample type are part of the key because
        /// the detection settings are reduced by sample type, so two sample types on one channel
        /// can hash differently.
        /// </summary>
        private readonly Dictionary<Tuple<Version, DetectionParametersLocation, ChannelHashKey, SampleType>, DependencyHash> m_DetectionParametersHashCache;
        /// <summary>
        /// Hashes of the left and right limits of a channel's components, per hash version and
        /// channel.
        /// </summary>
        private readonly Dictionary<Tuple<Version, ChannelHashKey>, DependencyHash> m_ComponentLimitsHashCache;
        
        /// <summary>
        /// One dictionary per thread, null except while a top-level
        /// WritePreviousRetentionInjections call is running. Nested calls for earlier injections
        /// reuse it instead of recomputing hashes already seen during the same top-level call.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<Tuple<Guid, long, ChannelHashKey, DateTimeOffset?>, DependencyHash> s_PreviousChromatogramComponentDependencyHash;
        
        /// <summary>
        /// Rejects a null method. After construction the method's event holds a reference to this
        /// provider until Dispose unsubscribes it.
        /// </summary>
        public DependencyHashProvider(IProcessingMethod processingMethod)
        {
            if (processingMethod == null)
                throw new ArgumentNullException("processingMethod");
            m_ProcessingMethod = processingMethod;
            m_HasForcedComponentForChannelCache = new Dictionary<ChannelHashKey, bool>();
            m_PreviousRetentionModePerChannel = new Dictionary<ChannelHashKey, PreviousRetentionInjections>();
            m_UseRententionTimeStandardPerChannel = new Dictionary<ChannelHashKey, bool>();
            m_ComponentMatchingParametersHashForChannelCache = new Dictionary<Tuple<Version, ChannelHashKey>, DependencyHash>();
            m_DetectionParametersHashCache = new Dictionary<Tuple<Version, DetectionParametersLocation, ChannelHashKey, SampleType>, DependencyHash>();
            m_ComponentLimitsHashCache = new Dictionary<Tuple<Version, ChannelHashKey>, DependencyHash>();
            // Any property change on the method clears the cached per-channel data, so cached
            // hashes do not outlive the settings they were built from.
            ProcessingMethod.PropertyChanged += OnProcessingMethodChanged;
        }
        
        public IProcessingMethod ProcessingMethod
        {
            get
            {
                return m_ProcessingMethod;
            }
        }
        
        #region Blank Run
        #region Computing blank run hash
        
        /// <summary>
        /// Computes the dependency hash for the blank run subtraction of the chromatogram. This is a hash
        /// value that changes, whenever the integration must be redone due to a change of blank run related
        /// parameters (e.g. subtraction mode).
        /// </summary>
        /// <param name="chromatogram">
        /// The chromatogram from whose settings the hash is computed.
        /// </param>
        /// <param name="version">
        /// The version of the hash.
        /// </param>
        public DependencyHash ComputeBlankRunHash(IChromatogramInvalidationTarget chromatogram, Version version)
        {
            // The hash covers the subtraction mode and the identity of the blank-run signal. It is
            // not routed through EvaluationCache and is recomputed on each call.
            using (var writer = new HashWriter(version))
            {
                // For frozen results the subtraction mode is left out, so changing the mode does
                // not change the hash of a frozen chromatogram.
                if (!chromatogram.HasFrozenResults)
                {
                    writer.Write(ProcessingMethod.BlankRunSubtraction.SubtractionMode);
                }
                // Any exception from reading BlankRunSignal is turned into a marker string. A
                // failing lookup then still yields a hash, and that hash differs from the one
                // produced when the signal is simply null and nothing is written.
                try
                {
                    var blankRunSignal = chromatogram.BlankRunSignal;
                    if (blankRunSignal != null)
                    {
                        WriteSignalHash(writer, blankRunSignal);
                    }
                }
                catch
                {
                    writer.Write("missing blank-run");
                }
                return writer.GetHash();
            }
        }
        
        // internal for testing reasons
        internal static void WriteSignalHash(HashWriter writer, ISignal signal)
        {
            // Writes the owning injection's id and inject time, then the optional metadata, then
            // the signal's own id. The code assumes the signal's parent is an IInjection. A null
            // signal writes nothing.
            if (signal != null)
            {
                var injection = signal.Parent as IInjection;
                writer.Write(injection.CopiedId);
                writer.Write(injection.InjectTime);
                var metadata = signal.Metadata;
                if (metadata != null)
                {
                    if (metadata.ComponentCopiedId.HasValue)
                    {
                        // The constant 1 is written ahead of the component id, so a present
                        // component id does not produce the same byte sequence as an absent one
                        // followed by other values.
                        writer.Write(1);
                        writer.Write(metadata.ComponentCopiedId.Value);
                    }
                    if (metadata.TraceId.HasValue)
                    {
                        writer.Write(metadata.TraceId.Value);
                    }
                    WriteMSSignalExtractionParameters(writer, metadata.MSSignalExtractionParameters);
                }
                // GhostSignal instances contribute no id of their own; only their injection and
                // metadata enter the hash.
                if (!(signal is GhostSignal))
                {
                    writer.Write(signal.CopiedId);
                }
            }
        }
        #endregion
        #endregion
        
        #region Computing peak list hash
        
        /// <summary>
        /// Determines the dependency hash for the peak detection step of the evaluation. This is a hash value, that
        /// changes, whenever the peak detection must be redone due to a change of a related integration parameter.
        /// </summary>
        /// <param name="chromatogram">
        /// The chromatogram from whose settings the hash is computed.
        /// </param>
        /// <param name="version">
        /// The query version of dependency hash to compute.
        /// </param>
        public DependencyHash ComputePeakListHash(IChromatogramInvalidationTarget chromatogram, Version version)
        {
            // Convenience overload that computes the blank-run hash first and passes it on as the
            // chain input.
            return ComputePeakListHash(chromatogram, version, ComputeBlankRunHash(chromatogram, version));
        }
        
        /// <summary>
        /// Determines the dependency hash for the peak detection step of the evaluation. This is a hash value, that
        /// changes, whenever the peak detection must be redone due to a change of a related integration parameter.
        /// </summary>
        /// <param name="chromatogram">
        /// The chromatogram from whose settings the hash is computed.
        /// </param>
        /// <param name="version">
        /// The query version of dependency hash to compute.
        /// </param>
        /// <param name="blankRunHash">
        /// The dependency hash of the blank run(s) for this chromatogram.
        /// </param>
        public DependencyHash ComputePeakListHash(IChromatogramInvalidationTarget chromatogram, Version version, DependencyHash blankRunHash)
        {
            // Looks up EvaluationCache with the provider, chromatogram, version and blank-run
            // hash, and runs the implementation only when no entry is present. The lambda receives
            // its inputs as parameters instead of capturing them.
            return EvaluationCache.Get(this, chromatogram, version, blankRunHash, (p, c, v, b) => p.ComputePeakListHashImplementation(c, v, b));
        }
        
        private DependencyHash ComputePeakListHashImplementation(IChromatogramInvalidationTarget chromatogram, Version version, DependencyHash blankRunHash)
        {
            // Frozen or imported results are not re-integrated, so they get a constant hash that
            // ignores every setting. Editing the method then never invalidates them.
            if (chromatogram.HasFrozenResults || chromatogram.UsesImportedResults)
            {
                return GetFixedPeakListHash(version);
            }
            using (var writer = new HashWriter(version))
            {
                // The order of the writes below is part of the hash, so reordering them changes
                // every stored hash.
                WriteInjectTime(writer, chromatogram.Injection);
                writer.Write(blankRunHash);
                // A manipulated peak list replaces detection: its hash is the manipulation hash,
                // and channel and detection settings are ignored.
                if (!chromatogram.Manipulated)
                {
                    var channel = chromatogram.Channel;
                    // The presence flag keeps a chromatogram without a channel distinct from one
                    // whose channel writes no further values.
                    writer.Write(channel != null);
                    if (channel != null)
                    {
                        WriteMSSignalExtractionParameters(writer, channel.MSSignalExtractionParameters);
                        // Only the channel with this exact name adds the mass tolerance, and only
                        // while the tolerance is enabled. Toggling it off therefore removes both
                        // values from the hash.
                        if (channel.ChannelName == "MS_Quantitation")
                        {
                            if (ProcessingMethod != null)
                            {
                                var processingOptions = ProcessingMethod.MsSettings;
                                if (processingOptions.MassTolerance.IsEnabled)
                                {
                                    writer.Write(processingOptions.MassTolerance.Tolerance);
                                    writer.Write(processingOptions.MassTolerance.Unit);
                                }
                            }
                        }
                        WriteSmoothingSettings(writer, channel.SmoothingParameters);
                    }
                    writer.Write(GetDetectionParametersHash(chromatogram, channel, version));
                    // When the channel has forced components, the matching dependencies are
                    // written here, because they then influence the peak list itself.
                    // ComputeComponentMatchHashImplementation skips them in this case to avoid
                    // writing them twice.
                    var hasForcedComponents = HasAnyComponentAForcedPeakType(chromatogram);
                    writer.Write(hasForcedComponents);
                    if (hasForcedComponents)
                    {
                        WriteComponentMatchingDependencies(chromatogram, version, writer);
                    }
                }
                else
                {
                    WriteManipulatedPeakList(writer, chromatogram);
                }
                // The flag is written only when true, so non-standard injections contribute
                // nothing at this point.
                if (chromatogram.Injection != null && chromatogram.Injection.IsRetentionTimeStandard)
                {
                    writer.Write(chromatogram.Injection.IsRetentionTimeStandard);
                }
                return writer.GetHash();
            }
        }
        
        /// <summary>
        /// A null injection contributes nothing, so it hashes the same as writing no time at all.
        /// </summary>
        private static void WriteInjectTime(HashWriter writer, IInjection injection)
        {
            if (injection != null)
            {
                writer.Write(injection.InjectTime);
            }
        }
        
        /// <summary>
        /// Returns DependencyHash.Empty when the chromatogram has no detection settings or no
        /// injection. Otherwise the result is cached per version, settings location, channel key
        /// and sample type. For example, a standard and an unknown sample on the same channel get
        /// separate entries, because their reduced parameter lists can differ.
        /// </summary>
        private DependencyHash GetDetectionParametersHash(IChromatogramInvalidationTarget chromatogram, IChannel channel, Version version)
        {
            var detectionSettings = chromatogram.DetectionSettings;
            {
                if (detectionSettings != null)
                {
                    var injection = chromatogram.Injection;
                    if (injection != null)
                    {
                        // The injection type's inner value is cast straight to SampleType; the
                        // code expects Type.Value to hold a value.
                        var sampleTypeType = (SampleType) injection.Type.Value.Value;
                        var key = Tuple.Create(version, detectionSettings, new ChannelHashKey(channel), sampleTypeType);
                        DependencyHash result;
                        if (!m_DetectionParametersHashCache.TryGetValue(key, out result))
                        {
                            using (var writer = new HashWriter(version))
                            {
                                WriteDetectionParameters(writer, detectionSettings, sampleTypeType, channel);
                                result = writer.GetHash();
                            }
                            m_DetectionParametersHashCache[key] = result;
                        }
                        return result;
                    }
                }
                return DependencyHash.Empty;
            }
        }
        
        /// <summary>
        /// A null channel yields an empty name, which is then used to reduce the detection
        /// parameter lists.
        /// </summary>
        private static string GetChannelName(IChannel channel)
        {
            if (channel == null)
                return string.Empty;
            return channel.ChannelName;
        }
        
        /// <summary>
        /// Writes the algorithm, its effective version and the algorithm-specific settings. The one
        /// exception is a TIC channel with integration inhibited, which writes a single marker and
        /// returns. An algorithm mode outside the four handled cases throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void WriteDetectionParameters(HashWriter writer, DetectionParametersLocation location, SampleType sampleType, IChannel channel)
        {
            if (ChromatogramModelBuilder.IsTicChannel(channel))
            {
                if (ProcessingMethod.MsSettings.InhibitIntegrationForTic)
                {
                    // For the TIC channel integration can be inhibited. In this case no version tracking
                    // is needed. All TIC channels are treated the same
                    writer.Write("integration of tic channel inhibited");
                    return;
                }
            }
            writer.Write(location.Algorithm);
            writer.Write(ProcessingMethod.GetEffectiveAlgorithmVersion(location.Algorithm));
            // The check uses the method's stored algorithm version, not the effective one written
            // on the previous line. The marker is added only when IsAfter72Sr2 returns true.
            if (IsAfter72Sr2(location.Algorithm, ProcessingMethod.AlgorithmVersions[location.Algorithm]))
            {
                writer.Write("POST-72SR3");
            }
            switch (location.Algorithm)
            {
                case DetectionAlgorithmMode.Classic:
                    WriteClassicDetectionSettings(writer, location.GetClassicDetectionSettings(ProcessingMethod), sampleType, GetChannelName(channel));
                    break;
                case DetectionAlgorithmMode.Smart:
                    WriteSmartDetectionConfiguration(writer, Configuration.Instance);
                    WriteSmartDetectionSettings(writer, location.GetSmartDetection(ProcessingMethod), sampleType, GetChannelName(channel));
                    break;
                case DetectionAlgorithmMode.ICIS:
                    WriteIcisDetectionSettings(writer, location.GetIcisDetection(ProcessingMethod));
                    break;
                case DetectionAlgorithmMode.Genesis:
                    WriteGenesisDetectionSettings(writer, location.GetGenesisDetection(ProcessingMethod));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Compares the version against a fixed threshold from KnownAlgorithmVersions for each
        /// mode. Genesis and ICIS both use the initial version as their threshold, and any other
        /// mode counts as after.
        /// </summary>
        private static bool IsAfter72Sr2(DetectionAlgorithmMode mode, Version version)
        {
            switch (mode)
            {
                
                case DetectionAlgorithmMode.Classic:
                    return version > KnownAlgorithmVersions.Classic72;
                
                case DetectionAlgorithmMode.Smart:
                    return version > KnownAlgorithmVersions.Smart72;
                
                case DetectionAlgorithmMode.Genesis:
                    return version > KnownAlgorithmVersions.Initial;
                
                case DetectionAlgorithmMode.ICIS:
                    return version > KnownAlgorithmVersions.Initial;
                
                default:
                    return true;
            }
        }
        
        /// <summary>
        /// Writes the global smart-detection configuration in a fixed order, so changing any of
        /// these values changes the peak-list hash of every smart-detection chromatogram.
        /// </summary>
        private static void WriteSmartDetectionConfiguration(HashWriter writer, Configuration configuration)
        {
            writer.Write(configuration.AdaptiveSGAPrioriSigmaFactor);
            writer.Write(configuration.AdaptiveSGNoiseFactor);
            writer.Write(configuration.AdaptiveSGNormalizeError);
            writer.Write(configuration.ApexOfRiderCanBeHigherThanMainPeak);
            writer.Write(configuration.AutoNoiseSearchRank);
            writer.Write(configuration.AvoidRiderRemoval);
            writer.Write(configuration.BaselineDetectionNoiseFactor);
            writer.Write(configuration.BetweenPeaksMaximumRelativeSearchRange);
            writer.Write(configuration.ConsensusMaximizingExponentialSkimming);
            writer.Write(configuration.ConsensusNoiseSigmaFactor);
            writer.Write(false);
            writer.Write(configuration.Lag);
            writer.Write(configuration.LocalMaximumSize);
            writer.Write(configuration.LowCurvatureBaselineMode);
            writer.Write(configuration.MaximumPeakCount);
            writer.Write(configuration.MinimumRelativePeakDelimiterDistance);
            writer.Write(configuration.PeakDetectionNoiseFactor);
            writer.Write(configuration.SavitzkyGolayMaximumNumberOfPoints);
            writer.Write(configuration.SavitzkyGolayPolynomialDegree);
            writer.Write(configuration.SavitzkyGolayWidthFactorCurvature);
            writer.Write(configuration.SavitzkyGolayWidthFactorSlope);
            writer.Write(configuration.SavitzkyGolayWidthFactorSmooth);
            writer.Write(configuration.TangentialMode);
            writer.Write(configuration.TangentialPreskimmingForExponentialSkimming);
            writer.Write(configuration.UseFiniteDifferenceSlopeInSkimming);
        }
        
        /// <summary>
        /// Writes the smoothing width and baseline noise range, then the void-peak state, then
        /// every reduced parameter with its value and retention time. The MinimaThreshold parameter
        /// also contributes its effective numeric range.
        /// </summary>
        private void WriteSmartDetectionSettings(HashWriter writer, ISmartDetection iSmartDetection, SampleType sampleType, string channelName)
        {
            writer.Write(iSmartDetection.CobraSmoothingWidth);
            writer.Write(iSmartDetection.BaselineNoiseRange.AutoRange);
            writer.Write(iSmartDetection.BaselineNoiseRange.StartTime);
            writer.Write(iSmartDetection.BaselineNoiseRange.EndTime);
            INumericRange numericRange;
            // Void-peak handling counts as on only for a double value above 0.5. For example, 1.0
            // enables it and adds the dead time and the end of the first component window, while
            // 0.0 writes just false.
            var isVoidPeakEnabled = iSmartDetection.ConsiderVoidPeak.Value is double && iSmartDetection.ConsiderVoidPeak.Value > 0.5;
            if (isVoidPeakEnabled)
            {
                writer.Write(true);
                writer.Write(ProcessingMethod.DelayTimeSettings.DeadTime);
                writer.Write(VoidVolumeTreatment.GetEndOfFirstComponentWindow(ProcessingMethod.Components.ToList()));
            }
            else
            {
                writer.Write(false);
            }
            foreach (var parameter in iSmartDetection.SmartDetectionSettings.ReduceList(sampleType, channelName))
            {
                writer.Write(parameter.ParameterName);
                writer.Write(parameter.ParameterValue);
                if (parameter.ParameterName == SmartDetectionParameterName.MinimaThreshold)
                {
                    // The effective value may not be a numeric range; in that case a marker string
                    // is written so the hash still differs from the case where a range is present.
                    numericRange = parameter.EffectiveParameterValue as INumericRange;
                    if (numericRange != null)
                    {
                        writer.Write(numericRange.MinimumValue);
                        writer.Write(numericRange.MaximumValue);
                    }
                    else
                    {
                        writer.Write("missing range");
                    }
                }
                writer.Write(parameter.RetentionTime);
            }
        }
        
        /// <summary>
        /// Only the parameters left after reduction by sample type and channel name count.
        /// Parameters that do not apply to this sample or channel do not affect the hash.
        /// </summary>
        private static void WriteClassicDetectionSettings(HashWriter writer, IDetectionSettingList settings, SampleType sampleType, string channelName)
        {
            foreach (var parameter in settings.ReduceList(sampleType, channelName))
            {
                writer.Write(parameter.ParameterName);
                writer.Write(parameter.ParameterValue);
                writer.Write(parameter.RetentionTime);
            }
        }
        
        /// <summary>
        /// Every Genesis detection property is written in a fixed order; a new property must be
        /// appended here to take part in invalidation.
        /// </summary>
        private static void WriteGenesisDetectionSettings(HashWriter writer, IGenesisDetection genesisDetection)
        {
            writer.Write(genesisDetection.BaselineNoiseRejectionFactor);
            writer.Write(genesisDetection.BaselineNoiseTolerance);
            writer.Write(genesisDetection.CalculateNoiseAsRms);
            writer.Write(genesisDetection.ConstrainPeak);
            writer.Write(genesisDetection.ExpectedPeakWidth);
            writer.Write(genesisDetection.MinScansInBaseline);
            writer.Write(genesisDetection.PeakHeight);
            writer.Write(genesisDetection.PeakSignalToNoiseRatioCutoff);
            writer.Write(genesisDetection.RisePercent);
            writer.Write(genesisDetection.SignalToNoiseThreshold);
            writer.Write(genesisDetection.TailingFactor);
            writer.Write(genesisDetection.ValleyDepth);
            writer.Write(genesisDetection.ValleyDetection);
        }
        
        /// <summary>
        /// Every ICIS detection property is written in a fixed order; a new property must be
        /// appended here to take part in invalidation.
        /// </summary>
        private static void WriteIcisDetectionSettings(HashWriter writer, IIcisDetection icisDetection)
        {
            writer.Write(icisDetection.AreaNoiseFactor);
            writer.Write(icisDetection.AreaScanWindow);
            writer.Write(icisDetection.AreaTailExtension);
            writer.Write(icisDetection.BaselineWindow);
            writer.Write(icisDetection.CalculateNoiseAsRms);
            writer.Write(icisDetection.ConstrainPeakWidth);
            writer.Write(icisDetection.MinimumPeakWidth);
            writer.Write(icisDetection.MultipletResolution);
            writer.Write(icisDetection.NoiseMethod);
            writer.Write(icisDetection.PeakHeight);
            writer.Write(icisDetection.PeakNoiseFactor);
            writer.Write(icisDetection.TailingFactor);
        }
        
        /// <summary>
        /// Hashes the injections earlier in the sequence whose results feed previous-retention
        /// matching. Iteration stops at the current injection, and in Standards mode only standard
        /// samples count. Each counted injection writes its copied id and, when available, its
        /// component-match hash. Those hashes are memoized in the thread-static dictionary.
        /// </summary>
        private void WritePreviousRetentionInjections(HashWriter writer, IChromatogramInvalidationTarget chromatogram, PreviousRetentionInjections previousRetentionInjections)
        {
            var channel = chromatogram.Channel;
            const string PreviousRetentionCacheKey = "previous-retention-cache";
            // A null dictionary marks this as the top-level call. Only this call fetches the
            // dictionary from EvaluationCache and, in the finally block, sets the field back to
            // null, so nested calls made for earlier injections share the same instance.
            var deleteCache = s_PreviousChromatogramComponentDependencyHash == null;
            if (deleteCache)
            {
                s_PreviousChromatogramComponentDependencyHash = EvaluationCache.Get(PreviousRetentionCacheKey, 
                            () => new Dictionary<Tuple<Guid, long, ChannelHashKey, DateTimeOffset?>, DependencyHash>());
            }
            try
            {
                if (previousRetentionInjections != PreviousRetentionInjections.None)
                {
                    var currentInjection = chromatogram.Injection;
                    var injectionLockThreshold = currentInjection.GetTimeOfSingleInjectionLockOrNull();
                    var channelHashKey = new ChannelHashKey(channel);
                    foreach (var injection in ProcessingMethod.Sequence.Injections)
                    {
                        if (injection == currentInjection)
                            break;
                        if (previousRetentionInjections != PreviousRetentionInjections.Standards || injection.Is(SampleType.Standard))
                        {
                            var copiedId = injection.CopiedId;
                            writer.Write(copiedId);
                            // The version transaction number is in the key, so an edited earlier
                            // injection gets a new entry. The lock threshold is in the key because
                            // it decides which chromatograms count as injected before.
                            var key = Tuple.Create(copiedId, injection.VersionTransactionNumber, channelHashKey, injectionLockThreshold);
                            DependencyHash dependencyHash;
                            if (!s_PreviousChromatogramComponentDependencyHash.TryGetValue(key, out dependencyHash))
                            {
                                var previousChromatogram = (IChromatogramInvalidationTarget) InjectionExtensions.TryGetChromatogramIfInjectedBefore(injection, channel, injectionLockThreshold);
                                if (previousChromatogram != null)
                                {
                                    var provider = previousChromatogram.TryGetDependencyHashProvider();
                                    if (provider != null)
                                    {
                                        // we only need to calculate the hash of the previous result 
                                        // and not all the dependencies.
                                        dependencyHash = provider.ComputeComponentMatchHash(previousChromatogram, writer.Version);
                                    }
                                    // A null hash is cached as well, when the earlier chromatogram
                                    // has no provider, so later lookups skip it. When no earlier
                                    // chromatogram is found, nothing is cached and only the copied
                                    // id is written.
                                    s_PreviousChromatogramComponentDependencyHash.Add(key, dependencyHash);
                                }
                            }
                            if (dependencyHash != null)
                            {
                                writer.Write(dependencyHash.Bytes);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (deleteCache) // we are the top level call to compute the component match hash
                {
                    s_PreviousChromatogramComponentDependencyHash = null;
                }
            }
        }
        
        /// <summary>
        /// True, if at least one component uses previous retention, otherwise return false.
        /// </summary>
        public bool AnyComponentUsePreviousRetention
        {
            get
            {
                // Computed once and stored until ClearCachedComponentData resets the backing field
                // to null.
                return m_AnyComponentUsesPreviousRetention ?? (m_AnyComponentUsesPreviousRetention = m_ProcessingMethod.Components.Any(c => c.PreviousRetention.Enabled)).Value;
            }
        }
        
        /// <summary>
        /// Returns None immediately when no component uses previous retention. Otherwise the
        /// channel's components decide, and All outranks Standards. For example, components with
        /// modes StandardsOnly then All give All, and the loop stops at that component;
        /// StandardsOnly alone gives Standards.
        /// </summary>
        private PreviousRetentionInjections GetPreviousRetentionInjectionsMode(IChromatogramInvalidationTarget target)
        {
            if (!AnyComponentUsePreviousRetention)
            {
                return PreviousRetentionInjections.None;
            }
            PreviousRetentionInjections mode;
            var channel = target.Channel;
            var channelKey = new ChannelHashKey(channel);
            if (!m_PreviousRetentionModePerChannel.TryGetValue(channelKey, out mode))
            {
                mode = PreviousRetentionInjections.None;
                var components = ProcessingMethod.GetComponentsOfChannel(target.Channel);
                foreach (var component in components)
                {
                    var previousRetention = component.PreviousRetention;
                    if (previousRetention.Enabled)
                    {
                        if (previousRetention.Mode == PreviousRetentionMode.StandardsOnly)
                        {
                            mode = PreviousRetentionInjections.Standards;
                        }
                        else
                        {
                            mode = PreviousRetentionInjections.All;
                            break;
                        }
                    }
                }
                m_PreviousRetentionModePerChannel[channelKey] = mode;
            }
            return mode;
        }
        
        /// <summary>
        /// Adds nothing when the channel does not use a retention-time standard or when this
        /// injection is itself a standard. Otherwise every standard injection in the sequence
        /// writes its copied id and, when available, its peak-list hash.
        /// </summary>
        private void WriteRetentionStandards(HashWriter writer, IChromatogramInvalidationTarget chromatogram)
        {
            if (!IsRentionTimeStandardUsed(chromatogram))
            {
                return;
            }
            var injection = chromatogram.Injection;
            {
                if (injection.IsRetentionTimeStandard)
                {
                    return;
                }
                var channel = chromatogram.Channel;
                foreach (var otherInjection in ProcessingMethod.Sequence.Injections)
                {
                    if (otherInjection.IsRetentionTimeStandard)
                    {
                        var copiedId = otherInjection.CopiedId;
                        writer.Write(copiedId);
                        DependencyHash dependencyHash = null;
                        var otherChromatogram = (IChromatogramInvalidationTarget) otherInjection.TryGetChromatogram(channel);
                        if (otherChromatogram != null)
                        {
                            var provider = otherChromatogram.TryGetDependencyHashProvider();
                            if (provider != null)
                            {
                                // The peak-list hash of the standard is used rather than its
                                // component-match hash.
                                dependencyHash = provider.ComputePeakListHash(otherChromatogram, writer.Version);
                            }
                        }
                        if (dependencyHash != null)
                        {
                            writer.Write(dependencyHash.Bytes);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Determines whether the retention time standard of the sample type is used for this chromatogram.
        /// </summary>
        /// <param name="target">
        /// The chromatogram to evaluate.
        /// </param>
        /// <returns>
        /// True, whenever at least one component interprets its retention time value dependent on the retention standard.
        /// </returns>
        public bool IsRentionTimeStandardUsed(IChromatogramInvalidationTarget target)
        {
            // Same two-level scheme as HasAnyComponentAForcedPeakType: a method-wide flag computed
            // once, then a per-channel result cached by ChannelHashKey.
            if (!m_AnyComponentUsesRetentionTimeStandard.HasValue)
            {
                m_AnyComponentUsesRetentionTimeStandard = ProcessingMethod.Components.Any(component => component.Retention.Interpretation == RetentionInterpretation.RetentionTimeStandard);
            }
            if (m_AnyComponentUsesRetentionTimeStandard == false)
            {
                // no component at all uses the standard => the standard is not used for any  chromatogram
                // => we can return false immediately without any need to check the more complicated channel specific case
                return false;
            }
            var channel = target.Channel;
            var channelKey = new ChannelHashKey(channel);
            bool result;
            if (!m_UseRententionTimeStandardPerChannel.TryGetValue(channelKey, out result))
            {
                var components = ProcessingMethod.GetComponentsOfChannel(target.Channel);
                result = components.Any(component => component.Retention.Interpretation == RetentionInterpretation.RetentionTimeStandard);
                m_UseRententionTimeStandardPerChannel[channelKey] = result;
            }
            return result;
        }
        
        /// <summary>
        /// A null parameter set writes nothing. Otherwise the time window, fragment mass, flags and
        /// every mass range are written in their enumeration order, so reordering the ranges
        /// changes the hash.
        /// </summary>
        private static void WriteMSSignalExtractionParameters(HashWriter writer, IMSSignalExtractionParameters iMSSignalExtractionParameters)
        {
            if (iMSSignalExtractionParameters != null)
            {
                
                writer.Write(iMSSignalExtractionParameters.StartTime);
                writer.Write(iMSSignalExtractionParameters.EndTime);
                writer.Write(iMSSignalExtractionParameters.FragmentMass);
                writer.Write(iMSSignalExtractionParameters.IncludeReference);
                writer.Write(iMSSignalExtractionParameters.TraceType);
                writer.Write(iMSSignalExtractionParameters.AutoFilter);
                
                foreach (var parameter in iMSSignalExtractionParameters.MassRanges)
                {
                    writer.Write(parameter.Low);
                    writer.Write(parameter.High);
                }
            }
        }
        
        /// <summary>
        /// A null parameter set writes nothing, so a channel without smoothing settings hashes the
        /// same as one whose smoothing is absent.
        /// </summary>
        private static void WriteSmoothingSettings(HashWriter writer, ISmoothingParameters iSmoothingParameters)
        {
            if (iSmoothingParameters != null)
            {
                writer.Write(iSmoothingParameters.SmoothingAlgorithm);
                writer.Write(iSmoothingParameters.SmoothingPoints);
            }
        }
        
        #endregion
        
        #region Primary results calculation hash code methods
        
        /// <summary>
        /// Determines the dependency hash for the peak matching step of the evaluation. This is a hash value, that
        /// changes, whenever the primary results computation must be redone due to a change of a related parameter.
        /// </summary>
        /// <param name="chromatogram">
        /// The chromatogram from whose settings the hash is computed.
        /// </param>
        /// <param name="version">
        /// The query version of dependency hash to compute.
        /// </param>
        public DependencyHash ComputePrimaryResultsHash(IChromatogramInvalidationTarget chromatogram, Version version)
        {
            // Convenience overload that first computes the component-match hash, which in turn
            // computes the peak-list and blank-run hashes.
            return ComputePrimaryResultsHash(chromatogram, version, ComputeComponentMatchHash(chromatogram, version));
        }
        
        /// <summary>
        /// Determines the dependency hash for the peak matching step of the evaluation. This is a hash value, that
        /// changes, whenever the primary results computation must be redone due to a change of a related parameter.
        /// </summary>
        /// <param name="chromatogram">
        /// The chromatogram from whose settings the hash is computed.
        /// </param>
        /// <param name="version">
        /// The query version of dependency hash to compute.
        /// </param>
        /// <param name="componentMatchHash">
        /// The component match hash to use.
        /// </param>
        public DependencyHash ComputePrimaryResultsHash(IChromatogramInvalidationTarget chromatogram, Version version, DependencyHash componentMatchHash)
        {
            // Memoized through EvaluationCache with the component-match hash as chain input, in
            // the same way as the peak-list hash.
            return EvaluationCache.Get(this, chromatogram, version, componentMatchHash, (p, c, v, h) => p.ComputePrimaryResultsHashImplementation(c, v, h));
        }
        
        private DependencyHash ComputePrimaryResultsHashImplementation(IChromatogramInvalidationTarget chromatogram, Version version, DependencyHash componentMatchHash)
        {
            // Frozen or imported results get a constant hash, so primary results are never
            // recomputed for them.
            if (chromatogram.HasFrozenResults || chromatogram.UsesImportedResults)
            {
                return GetFixedPrimaryResultsHash(version);
            }
            using (var writer = new HashWriter(version))
            {
                writer.Write(componentMatchHash);
                writer.Write(ProcessingMethod.RetentionTimeDetermination);
                // The default peak-width determination writes nothing, so only non-default choices
                // alter the hash.
                if (ProcessingMethod.PeakWidthDetermination != PeakWidthDetermination.Default)
                {
                    writer.Write(ProcessingMethod.PeakWidthDetermination);
                }
                // When matrix blank subtraction is on, the primary-results hash of each associated
                // matrix injection is included. Validation samples skip this step.
                if (ProcessingMethod.MatrixBlankSubtractionEnabled && !chromatogram.Injection.Is(SampleType.Validation))
                {
                    WriteMatrixInjections(writer, chromatogram);
                }
                writer.Write(GetComponentsLimitHash(chromatogram.Channel, version));
                return writer.GetHash();
            }
        }
        
        /// <summary>
        /// Dependency on left-, and right limits of the associated components for a channel is important for MS-processing methods.
        /// The same raw object can be used for the integration of multiple chromatograms.
        /// However, the component association for each chromatogram may differ, because the eluation-range of some components may not overlap.
        /// For non-ms processing-methods, the component association is similar.
        /// Therefore, we should only evaluate the limits of the associated components instead of evaluating all components in each chromatogram.
        /// </summary>
        private DependencyHash GetComponentsLimitHash(IChannel channel, Version version)
        {
            // Cached per version and channel key. The key ignores which chromatogram asks, so
            // every chromatogram sharing a channel key reuses one result until the caches are
            // cleared.
            DependencyHash result;
            var key = Tuple.Create(version, new ChannelHashKey(channel));
            if (!m_ComponentLimitsHashCache.TryGetValue(key, out result))
            {
                using (var writer = new HashWriter(version))
                {
                    foreach (var component in ProcessingMethod.GetComponentsOfChannel(channel))
                    {
                        writer.Write(component.LeftLimit);
                        writer.Write(component.RightLimit);
                    }
                    result = writer.GetHash();
                }
                m_ComponentLimitsHashCache[key] = result;
            }
            return result;
        }
        
        /// <summary>
        /// The list of associated matrix injections is cached in EvaluationCache keyed by the
        /// processing method. Each chromatogram is checked against the current injection's
        /// single-injection lock time.
        /// </summary>
        private void WriteMatrixInjections(HashWriter writer, IChromatogramInvalidationTarget chromatogram)
        {
            var channel = chromatogram.Channel;
            var singleInjectionLockThreshold = chromatogram.Injection.GetTimeOfSingleInjectionLockOrNull();
            foreach (var injection in EvaluationCache.Get(ProcessingMethod, m => MatrixCorrection.GetAssociatedMatrixInjections(ProcessingMethod.Sequence, ProcessingMethod)))
            {
                WriteMatrixInjection(writer, injection, channel, singleInjectionLockThreshold);
            }
        }
        
        /// <summary>
        /// Writes nothing when the matrix injection has no chromatogram injected before the lock
        /// threshold, or when that chromatogram has no provider. Otherwise writes the injection's
        /// copied id and its primary-results hash.
        /// </summary>
        private static void WriteMatrixInjection(HashWriter writer, IInjection injection, IChannel channel, DateTimeOffset? singleInjectionLockThreshold)
        {
            var chromatogram = (IChromatogramInvalidationTarget) InjectionExtensions.TryGetChromatogramIfInjectedBefore(injection, channel, singleInjectionLockThreshold);
            if (chromatogram != null)
            {
                var provider = chromatogram.TryGetDependencyHashProvider();
                if (provider != null)
                {
                    writer.Write(injection.CopiedId);
                    writer.Write(provider.ComputePrimaryResultsHash(chromatogram, writer.Version));
                }
            }
        }
        
        /// <summary>
        /// Writes the chromatogram's precomputed manipulation hash, as produced by
        /// GetManipulatedPeakListHash. A null chromatogram or a null hash writes nothing.
        /// </summary>
        private static void WriteManipulatedPeakList(HashWriter writer, IChromatogramInvalidationTarget chromatogram)
        {
            if (chromatogram != null)
            {
                var manipulationsHash = chromatogram.PeakManipulationsHash;
                if (manipulationsHash != null)
                {
                    writer.Write(manipulationsHash);
                }
            }
        }
        
        /// <summary>
        /// Writes the chromatogram's precomputed manual-assignment hash, as produced by
        /// GetManualAssignmentsHash. A null chromatogram or a null hash writes nothing.
        /// </summary>
        private static void WriteManualAssignments(HashWriter writer, IChromatogramInvalidationTarget chromatogram)
        {
            if (chromatogram != null)
            {
                var manualAssignmentsHash = chromatogram.ManualAssignmentsHash;
                if (manualAssignmentsHash != null)
                {
                    writer.Write(manualAssignmentsHash);
                }
            }
        }
        
        #endregion
        
        #region Component matching hash code methods
        
        /// <summary>
        /// Determines the dependency hash for the peak matching step of the evaluation. This is a hash value, that
        /// changes, whenever the component matching must be redone due to a change of related integration parameters.
        /// </summary>
        /// <param name="chromatogram">
        /// The chromatogram from whose settings the hash is computed.
        /// </param>
        /// <param name="version">
        /// The query version of dependency hash to compute.
        /// </param>
        public DependencyHash ComputeComponentMatchHash(IChromatogramInvalidationTarget chromatogram, Version version)
        {
            // Convenience overload that computes the peak-list hash, and through it the blank-run
            // hash, before the component-match hash.
            return ComputeComponentMatchHash(chromatogram, version, ComputePeakListHash(chromatogram, version));
        }
        
        /// <summary>
        /// Determines the dependency hash for the peak matching step of the evaluation. This is a hash value, that
        /// changes, whenever the component matching must be redone due to a change of related integration parameters.
        /// </summary>
        /// <param name="chromatogram">
        /// The chromatogram from whose settings the hash is computed.
        /// </param>
        /// <param name="version">
        /// The query version of dependency hash to compute.
        /// </param>
        /// <param name="peakListHash">The peak list hash to use.</param>
        public DependencyHash ComputeComponentMatchHash(IChromatogramInvalidationTarget chromatogram, Version version, DependencyHash peakListHash)
        {
            // Memoized through EvaluationCache with the peak-list hash as chain input.
            return EvaluationCache.Get(this, chromatogram, version, peakListHash, (p, c, v, h) => p.ComputeComponentMatchHashImplementation(c, v, h));
        }
        
        private DependencyHash ComputeComponentMatchHashImplementation(IChromatogramInvalidationTarget chromatogram, Version version, DependencyHash peakListHash)
        {
            // Frozen or imported results get a constant component-matching hash that ignores every
            // setting.
            if (chromatogram.HasFrozenResults || chromatogram.UsesImportedResults)
            {
                return GetFixedComponentMatchingHash(version);
            }
            using (var writer = new HashWriter(version))
            {
                writer.Write(peakListHash);
                writer.Write(ProcessingMethod.RetentionTimeDetermination);
                // The matching dependencies are skipped here only when forced components exist and
                // the peak list is not manipulated, because in that case
                // ComputePeakListHashImplementation has already written them into the peak-list
                // hash.
                if (!HasAnyComponentAForcedPeakType(chromatogram) || chromatogram.Manipulated)
                {
                    WriteComponentMatchingDependencies(chromatogram, version, writer);
                }
                return writer.GetHash();
            }
        }
        
        /// <summary>
        /// Writes the retention references (the retention-time standard or previous injections),
        /// cross-component trace references, the cached per-channel component parameters and manual
        /// assignments, in that order.
        /// </summary>
        private void WriteComponentMatchingDependencies(IChromatogramInvalidationTarget chromatogram, Version version, HashWriter writer)
        {
            // These are dependencies, that are meaningful only, if the peak list is integrated.
            // In case of a forced integration, all these dependencies are not taken into account.
            var previousRetentionInjectionsMode = GetPreviousRetentionInjectionsMode(chromatogram);
            var needsPreviousRetention = previousRetentionInjectionsMode != PreviousRetentionInjections.None;
            var needsStandard = IsRentionTimeStandardUsed(chromatogram);
            // Using both mechanisms on one channel throws NotSupportedException, so at most one of
            // the two branches below runs.
            if (needsStandard && needsPreviousRetention)
            {
                throw new NotSupportedException(Resources.NotSupported_RetentionStandardAndPreviousRetentionMix);
            }
            if (needsStandard)
            {
                WriteRetentionStandards(writer, chromatogram);
            }
            else if (needsPreviousRetention)
            {
                WritePreviousRetentionInjections(writer, chromatogram, previousRetentionInjectionsMode);
            }
            WriteCrossComponentTraceReferences(writer, chromatogram);
            writer.Write(GetComponentMatchParameters(chromatogram, version));
            WriteManualAssignments(writer, chromatogram);
        }
        
        /// <summary>
        /// Applies only to channels bound to a component through ComponentCopiedId. When that
        /// component is not itself a reference component, the component-match hash of its reference
        /// peak chromatogram is written. When that hash is unavailable, the text "null" is written
        /// instead.
        /// </summary>
        private void WriteCrossComponentTraceReferences(HashWriter writer, IChromatogramInvalidationTarget chromatogram)
        {
            {
                var channel = chromatogram.Channel;
                if (channel.ComponentCopiedId.HasValue)
                {
                    var component = ProcessingMethod.Components.FirstOrDefault(c => c.CopiedId == channel.ComponentCopiedId);
                    if (component != null && !component.Retention.IsReferenceComponent)
                    {
                        var referencePeakChromatogram = (IChromatogramInvalidationTarget) SearchWindowEvaluator.GetReferencePeakChromatogramOfComponent((IChromatogram) chromatogram, component);
                        DependencyHash hashOfReferenceChromatogram = null;
                        if (referencePeakChromatogram != null)
                        {
                            var provider = referencePeakChromatogram.TryGetDependencyHashProvider();
                            if (provider != null)
                            {
                                hashOfReferenceChromatogram = provider.ComputeComponentMatchHash(referencePeakChromatogram, writer.Version);
                            }
                        }
                        if (hashOfReferenceChromatogram != null)
                        {
                            writer.Write(hashOfReferenceChromatogram);
                        }
                        else
                        {
                            writer.Write("null");
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Caches the hash of the channel's component parameters per version and channel key;
        /// ClearCachedComponentData empties the cache.
        /// </summary>
        private DependencyHash GetComponentMatchParameters(IChromatogramInvalidationTarget target, Version version)
        {
            var channel = target.Channel;
            var key = Tuple.Create(version, new ChannelHashKey(channel));
            DependencyHash result;
            if (!m_ComponentMatchingParametersHashForChannelCache.TryGetValue(key, out result))
            {
                using (var writer = new HashWriter(version))
                {
                    WriteComponentMatchParameters(writer, ProcessingMethod.GetComponentsOfChannel(channel));
                    result = writer.GetHash();
                }
                m_ComponentMatchingParametersHashForChannelCache[key] = result;
            }
            return result;
        }
        
        /// <summary>
        /// Writes previous retention, retention, window and component type for each component in
        /// enumeration order. The UV settings are appended once, after the loop, if any component
        /// matches by library or has an unknown match value.
        /// </summary>
        private void WriteComponentMatchParameters(HashWriter writer, IEnumerable<IComponent> components)
        {
            var anyComponentMatchesWithSpectra = false;
            foreach (var component in components)
            {
                WritePreviousRetention(writer, component.PreviousRetention);
                WriteRetention(writer, component.Retention, component.RequiresReferencePeak);
                if (component.Retention.Interpretation == RetentionInterpretation.RetentionTimeStandard)
                {
                    if (component.RetentionStandardRatioTolerance.Value > 0 && component.RetentionStandardRatioTolerance.Value.HasValue)
                    {
                        writer.Write(component.RetentionStandardRatioTolerance.Value.Value);
                    }
                    // The component's channel is cast to string and written only for components
                    // interpreted against the retention-time standard.
                    writer.Write((string) component.Channel);
                }
                var window = component.Window;
                WriteWindow(writer, window);
                if (window.ComponentMatch == ComponentMatch.Library || window.ComponentMatch == ComponentMatch.UnknownEnumValue)
                {
                    WriteReferenceSpectrumSettings(writer, component.ReferenceSpectrumSettings);
                    anyComponentMatchesWithSpectra = true;
                }
                writer.Write(component.ComponentType);
            }
            if (anyComponentMatchesWithSpectra)
            {
                WriteUvSettings(writer, ProcessingMethod.UVSettings);
            }
        }
        
        /// <summary>
        /// Writes the background subtraction mode, both ranges and the three bunch values in a
        /// fixed order.
        /// </summary>
        private static void WriteUvSettings(HashWriter writer, IUVSettings uvSettings)
        {
            writer.Write(uvSettings.BackgroundSubtractionMode);
            writer.Write(uvSettings.FirstRange);
            writer.Write(uvSettings.SecondRange);
            writer.Write(uvSettings.LeftRegionBunch);
            writer.Write(uvSettings.RightRegionBunch);
            writer.Write(uvSettings.PeakSpectrumBunch);
        }
        
        /// <summary>
        /// Mode, averaging count and option are written only when previous retention is enabled, so
        /// changing them on a disabled component leaves the hash unchanged.
        /// </summary>
        private static void WritePreviousRetention(HashWriter writer, IPreviousRetention previousRetention)
        {
            writer.Write(previousRetention.Enabled);
            if (previousRetention.Enabled)
            {
                writer.Write(previousRetention.Mode);
                writer.Write(previousRetention.NumberOfInjectionsForAverageValue);
                writer.Write(previousRetention.Option);
            }
        }
        
        /// <summary>
        /// Writes interpretation and time. Non-absolute retention also writes the reference
        /// component id when set, plus false when RequiresReferencePeak is zero. A value that is
        /// not a double counts as 1, so it writes nothing here: for example 0.0 adds false, while
        /// 1.0 or a non-double adds nothing.
        /// </summary>
        private static void WriteRetention(HashWriter writer, IRetention retention, INumericValue requiresReferencePeak)
        {
            writer.Write(retention.Interpretation);
            writer.Write(retention.Time);
            if (retention.Interpretation != RetentionInterpretation.Absolute)
            {
                var component = retention.ReferenceComponent;
                if (component != null)
                {
                    writer.Write(component.CopiedId);
                }
                if (Accuracy.IsEpsilonZero(requiresReferencePeak.Value is double ? (double) requiresReferencePeak.Value : 1d))
                {
                    writer.Write(false);
                }
            }
        }
        
        /// <summary>
        /// Writes the window's match mode, interpretation, width and best-hits flag.
        /// </summary>
        private static void WriteWindow(HashWriter writer, IWindow window)
        {
            writer.Write(window.ComponentMatch);
            writer.Write(window.Interpretation);
            writer.Write(window.Width);
            writer.Write(window.CheckBestHitsOnly);
        }
        
        /// <summary>
        /// Used only for components that match by library. Writes the relative-extrema and
        /// deviation settings, then the spectrum itself, then its match conditions.
        /// </summary>
        private static void WriteReferenceSpectrumSettings(HashWriter writer, IReferenceSpectrumSettings settings)
        {
            
            writer.Write(settings.CheckNumberOfRelativeExtrema);
            writer.Write(settings.RelativeMaximumDeviation);
            WriteReferenceSpectrum(writer, settings.ReferenceSpectrum);
            WriteReferenceSpectrumMatchConditions(writer, settings.SpectraMatchConditions);
        }
        
        /// <summary>
        /// The presence flag comes first, so a missing spectrum differs from an empty one.
        /// Otherwise the id and every spectrum point are written in enumeration order.
        /// </summary>
        private static void WriteReferenceSpectrum(HashWriter writer, IReferenceSpectrum referenceSpectrum)
        {
            writer.Write(referenceSpectrum != null);
            if (referenceSpectrum != null)
            {
                writer.Write(referenceSpectrum.CopiedId);
                foreach (var point in referenceSpectrum)
                {
                    writer.Write(point);
                }
            }
        }
        
        /// <summary>
        /// The wavelength range is written only when the restriction is on.
        /// </summary>
        private static void WriteReferenceSpectrumMatchConditions(HashWriter writer, ISpectraMatchConditions conditions)
        {
            writer.Write(conditions.MatchCriterion);
            writer.Write(conditions.SpectrumDerivative);
            writer.Write(conditions.Threshold);
            writer.Write(conditions.RestrictWavelengthRange);
            if (conditions.RestrictWavelengthRange)
            {
                writer.Write(conditions.WavelengthRange);
            }
        }
        
        /// <summary>
        /// A component counts as forced when its type is anything other than Auto. A method-wide
        /// negative answer returns false without touching the per-channel cache.
        /// </summary>
        private bool HasAnyComponentAForcedPeakType(IChromatogramInvalidationTarget chromatogram)
        {
            if (!m_AnyForcedComponent.HasValue)
            {
                m_AnyForcedComponent = m_ProcessingMethod.Components.Any(c => c.ComponentType != ComponentType.Auto);
            }
            if (m_AnyForcedComponent == false)
            {
                // no component at all is forced => no component is forced for any processing method
                // => we can return false immediately without any need to check the more complicated channel specific case
                return false;
            }
            var channel = chromatogram.Channel;
            var channelKey = new ChannelHashKey(channel);
            bool result;
            if (m_HasForcedComponentForChannelCache.TryGetValue(channelKey, out result))
            {
                return result;
            }
            result = ProcessingMethod.GetComponentsOfChannel(channel)
                // Is the component a forced component?
                .Any(c => c.ComponentType != ComponentType.Auto);
            m_HasForcedComponentForChannelCache[channelKey] = result;
            return result;
        }
        
        #endregion
        
        /// <summary>
        /// Not memoized. Writes the imported-results flag first. A non-frozen chromatogram then
        /// uses the delay time the method derives for its signal, while a frozen one uses its
        /// stored current delay time.
        /// </summary>
        internal DependencyHash ComputeDelayTimeHash(IChromatogramInvalidationTarget chromatogram, Version version)
        {
            using (var writer = new HashWriter(version))
            {
                var usesImportedResults = chromatogram.UsesImportedResults;
                writer.Write(usesImportedResults);
                if (!chromatogram.HasFrozenResults)
                {
                    // NOTE: The time of injection is not a dependency hash value
                    // because the integration does not depend on it. The delay time is
                    // usually calculated by the time of injection but when importing
                    // chromatograms we have set its value explicitly. Because of this
                    // the hash of all the chromatograms for a channel may change even though
                    // the "integration parameters" used for their evaluation did not change.
                    // So the delay time is extracted and written here for frozen chromatograms
                    // and then for non frozen chromatograms with fixed hash computed outside this method.
                    writer.Write(ProcessingMethod.GetDelayTime(chromatogram.Signal));
                }
                else
                {
                    writer.Write(chromatogram.CurrentDelayTime);
                }
                return writer.GetHash();
            }
        }
        
        /// <summary>
        /// Gets the dependency hashes for all evaluation steps.
        /// </summary>
        /// <param name="chromatogram">
        /// The chromatogram from whose settings the hashes are computed.
        /// </param>
        /// <param name="version">
        /// The query version of dependency hash to compute.
        /// </param>
        public DependencyHashSet ComputeAllDependencyHashes(IChromatogramInvalidationTarget chromatogram, Version version)
        {
            // The order is required: each later stage takes the previous stage's hash as input.
            // The delay-time hash stands outside that chain.
            var blankRunHash = ComputeBlankRunHash(chromatogram, version);
            var delayTimeHash = ComputeDelayTimeHash(chromatogram, version);
            var peakListHash = ComputePeakListHash(chromatogram, version, blankRunHash);
            var componentMatchHash = ComputeComponentMatchHash(chromatogram, version, peakListHash);
            var primaryResultsHash = ComputePrimaryResultsHash(chromatogram, version, componentMatchHash);
            return new DependencyHashSet(blankRunHash: blankRunHash, delayTimeHash: delayTimeHash, peakListHash: peakListHash, primaryResultsHash: primaryResultsHash, componentMatchHash: componentMatchHash);
        }
        
        #region Constant hash values for frozen chromatograms and imported chromatograms
        
        /// <summary>
        /// Gets the hash for the peak list of a chromatogram with frozen results.
        /// </summary>
        /// <param name="version">
        /// The query version of dependency hash to compute.
        /// </param>
        public static DependencyHash GetFixedPeakListHash(Version version)
        {
            // Depends only on the version and a constant GUID, so every frozen or imported
            // chromatogram shares this value for a given version.
            return GetHashOfGuid(version, s_FixedPeakListHashGuid);
        }
        
        /// <summary>
        /// Gets the hash for the primary results of a chromatogram with frozen results.
        /// </summary>
        /// <param name="version">
        /// The query version of dependency hash to compute.
        /// </param>
        public static DependencyHash GetFixedPrimaryResultsHash(Version version)
        {
            // Depends only on the version and a constant GUID, so every frozen or imported
            // chromatogram shares this value for a given version.
            return GetHashOfGuid(version, s_FixedPrimaryResultsGuid);
        }
        
        /// <summary>
        /// Gets the hash for the component matching of a chromatogram with frozen results.
        /// </summary>
        /// <param name="version">
        /// The query version of dependency hash to compute.
        /// </param>
        public static DependencyHash GetFixedComponentMatchingHash(Version version)
        {
            // Depends only on the version and a constant GUID, so every frozen or imported
            // chromatogram shares this value for a given version.
            return GetHashOfGuid(version, s_FixedComponentMatchingGuid);
        }

        /// <summary>
        /// Hashes just the version and the GUID. Distinct GUIDs keep the fixed hashes of the three
        /// stages apart.
        /// </summary>
        private static DependencyHash GetHashOfGuid(Version version, Guid guid)
        {
            var writer = new HashWriter(version);
            writer.Write(guid);
            return writer.GetHash();
        }

        /// <summary>
        /// This version value is used for dependency-hashes, where no processing-method is available.
        /// </summary>
        public static readonly Version InitialHashAlgorithmVersion = new Version(1, 0);
        
        /// <summary>
        /// This is the maximum supported hash value.
        /// </summary>
        public static readonly Version MaximumHashAlgorithmVersion = InitialHashAlgorithmVersion;
        
        /// <summary>
        /// Changing any of these three constants changes the fixed hash of every frozen or imported
        /// chromatogram for that stage.
        /// </summary>
        private static readonly Guid s_FixedPeakListHashGuid = new Guid("{8BDF0B26-49A1-4E2B-B2CF-DD12DF3019B1}");
        
        private static readonly Guid s_FixedPrimaryResultsGuid = new Guid("{799A64D7-3C85-45BB-98E2-7AFF7F62097B}");
        
        private static readonly Guid s_FixedComponentMatchingGuid = new Guid("{AB9EEF37-C422-4DB5-BE02-2FAFD90561D4}");
        
        #endregion
        
        #region Dependency hash methods for manipulated results
        
        /// <summary>
        /// Returns the dependency hash value of this chromatogram's manipulated peak list. If this chromatogram is not manipulated, null will be returned.
        /// This value is the hash of all changes that the user has made to the peak list, i.e.: rider peaks added/modified and/or baseline levels changed/set.
        /// </summary>
        /// <param name="model">That model from which the peak manipulation hash is to be calculated from.</param>
        public static DependencyHash GetManipulatedPeakListHash(ChromatogramModel model)
        {
            // Throws on a null model and returns null when the model is not manipulated. Otherwise
            // hashes each peak's start and end points and, when present, its rider baseline, then
            // every baseline data point. It always uses InitialHashAlgorithmVersion, whatever
            // version is queried.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            DependencyHash result;
            if (model.Manipulated)
            {
                using (var writer = new HashWriter(InitialHashAlgorithmVersion))
                {
                    foreach (var peak in model.Peaks)
                    {
                        writer.Write(peak.StartPoint);
                        writer.Write(peak.EndPoint);
                        var iRiderBaseline = peak.RiderBaseline;
                        // This reads the same property that was stored in iRiderBaseline on the
                        // line above, so the two are interchangeable here.
                        if (peak.RiderBaseline != null)
                        {
                            writer.Write(iRiderBaseline.BaselineType);
                            writer.Write(iRiderBaseline.StartPoint);
                            writer.Write(iRiderBaseline.StartSlope);
                            writer.Write(iRiderBaseline.EndPoint);
                            writer.Write(iRiderBaseline.EndSlope);
                        }
                    }
                    foreach (var baseline in model.Baselines)
                    {
                        foreach (var dataPoint in baseline)
                        {
                            writer.Write(dataPoint);
                        }
                    }
                    result = writer.GetHash();
                }
            }
            else
            {
                return null;
            }
            return result;
        }
        
        /// <summary>
        /// Returns the dependency hash value of this chromatogram's manual component assignments. If this chromatogram
        /// has no manually assigned components, null will be returned.
        /// This value is the hash of all changes that the user has made to the peak list, i.e.: manual assignments added/modified.
        /// </summary>
        /// <param name="model">That model from which the manual component assignment hash is to be calculated from.</param>
        public static DependencyHash GetManualAssignmentsHash(ChromatogramModel model)
        {
            // Throws on a null model and returns null when nothing was assigned manually.
            // Otherwise hashes each assignment's name, component id and reference time in
            // enumeration order, using InitialHashAlgorithmVersion.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            DependencyHash result;
            if (model.ManuallyAssigned)
            {
                using (var writer = new HashWriter(InitialHashAlgorithmVersion))
                {
                    writer.Write(1); // to avoid collisions with other types of hashes
                    foreach (var assignment in model.ManualComponentAssignments)
                    {
                        writer.Write(assignment.ArbitraryName);
                        writer.Write(assignment.AssignedComponentCopiedId);
                        writer.Write(assignment.ReferenceTime);
                    }
                    result = writer.GetHash();
                }
            }
            else
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Calculates the dependency hash for the spectral library screening of a chromatogram.
        /// </summary>
        /// <param name="libraries">All library, which should be screened.</param>
        /// <param name="processingMethod">Processing-method with screening-settings.</param>
        public static DependencyHash GetSpectralLibraryScreeningDependencyHash(IEnumerable<ISpectraLibrary> libraries, IProcessingMethod processingMethod)
        {
            // Both arguments must be non-null. The hash covers the libraries, the custom filter
            // and match conditions, and the UV settings, using InitialHashAlgorithmVersion.
            if (libraries == null)
            {
                throw new ArgumentNullException("libraries");
            }
            if (processingMethod == null)
            {
                throw new ArgumentNullException("processingMethod");
            }

            using (var writer = new HashWriter(InitialHashAlgorithmVersion))
            {
                WriteSpectraLibraries(writer, libraries);
                WriteSpectraLibraryScreening(writer, processingMethod.SpectraLibraryScreening);
                WriteUvSettings(writer, processingMethod.UVSettings);
                return writer.GetHash();
            }
        }

        private static void WriteSpectraLibraries(HashWriter writer, IEnumerable<ISpectraLibrary> libraries)
        {
            foreach (var spectraLibrary in libraries)
            {
                WriteSpectraLibrary(writer, spectraLibrary);
            }
        }

        /// <summary>
        /// A null library is skipped. The start time of the last update, in UTC ticks, is included,
        /// so updating a library changes the hash even when its id stays the same.
        /// </summary>
        private static void WriteSpectraLibrary(HashWriter writer, ISpectraLibrary spectraLibrary)
        {
            if (spectraLibrary != null)
            {
                writer.Write(spectraLibrary.CopiedId);
                var logEntry = spectraLibrary.LastUpdateLogEntry;
                if (logEntry != null)
                {
                    writer.Write(logEntry.StartTime.UtcTicks);
                }
            }
        }

        private static void WriteSpectraLibraryScreening(HashWriter writer, ISpectraLibraryScreening spectraLibraryScreening)
        {
            WriteCustomSpectraFilter(writer, spectraLibraryScreening.CustomFilter);
            WriteSpectraMatchConditions(writer, spectraLibraryScreening.SpectraMatchConditions);
        }

        /// <summary>
        /// The query model counts only while the filter is active.
        /// </summary>
        private static void WriteCustomSpectraFilter(HashWriter writer, ICustomSpectraFilter filter)
        {
            writer.Write(filter.IsActive);
            if (filter.IsActive)
            {
                writer.Write(filter.QueryModel);
            }
        }

        /// <summary>
        /// Here the threshold's inner value is written, and the wavelength range is written only
        /// when the restriction is on.
        /// </summary>
        private static void WriteSpectraMatchConditions(HashWriter writer, ISpectraMatchConditions spectraMatchConditions)
        {
            writer.Write(spectraMatchConditions.MatchCriterion);
            writer.Write(spectraMatchConditions.SpectrumDerivative);
            writer.Write(spectraMatchConditions.Threshold.Value);
            writer.Write(spectraMatchConditions.RestrictWavelengthRange);
            if (spectraMatchConditions.RestrictWavelengthRange)
            {
                writer.Write(spectraMatchConditions.WavelengthRange);
            }
        }
        #endregion
        
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Can be called more than once; only the first call unsubscribes from PropertyChanged. The
        /// caches are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                ProcessingMethod.PropertyChanged -= OnProcessingMethodChanged;
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Reacts to every property change, whatever its name, by dropping all cached per-channel
        /// data.
        /// </summary>
        private void OnProcessingMethodChanged(object sender, PropertyChangedEventArgs arguments)
        {
            ClearCachedData();
        }

        /// <summary>
        /// Clears this provider's own dictionaries and flags. Entries held in EvaluationCache and
        /// the thread-static dictionary are not touched here.
        /// </summary>
        public void ClearCachedData()
        {
            ClearCachedComponentData();
            ClearCachedDetectionSettingsData();
        }

        /// <summary>
        /// Resets the three method-wide flags to null and empties every per-channel dictionary
        /// except the detection-parameter cache.
        /// </summary>
        private void ClearCachedComponentData()
        {
            m_AnyForcedComponent = null;
            m_HasForcedComponentForChannelCache.Clear();
            m_AnyComponentUsesPreviousRetention = null;
            m_PreviousRetentionModePerChannel.Clear();
            m_UseRententionTimeStandardPerChannel.Clear();
            m_AnyComponentUsesRetentionTimeStandard = null;
            m_ComponentMatchingParametersHashForChannelCache.Clear();
            m_ComponentLimitsHashCache.Clear();
        }

        /// <summary>
        /// Empties the detection-parameter hash cache.
        /// </summary>
        private void ClearCachedDetectionSettingsData()
        {
            m_DetectionParametersHashCache.Clear();
        }

        [Conditional("DEBUG")]
        private void DebugAssertCorrectProvider(IChromatogramInvalidationTarget target)
        {
            var chromatogram = target as IChromatogram;
            if (chromatogram != null)
            {
                var target1 = chromatogram.ProcessingMethod;
            }
        }

        #region private enum struct PreviousRetentionInjections
        
        /// <summary>
        /// None means no earlier injections contribute to the component-match hash. The other two
        /// values match the component previous-retention modes.
        /// </summary>
        private enum PreviousRetentionInjections
        {
            None,
            /// <summary>
            /// See <see cref="PreviousRetentionMode.StandardsOnly"/>
            /// </summary>
            Standards,
            /// <summary>
            /// See <see cref="PreviousRetentionMode.All"/>
            /// </summary>
            All,
        }
        #endregion
        
        #region private struct ChannelHashKey
        
        /// <summary>
        /// Identifies a channel for the per-channel caches. A null channel gives an empty id, a
        /// component-bound channel gives an id built from its component id and trace id, and any
        /// other channel gives its name. Equality and hashing both use a case-insensitive invariant
        /// comparer, so channel names that differ only in case share one cache entry.
        /// </summary>
        private struct ChannelHashKey
        {
            private readonly string m_Id;
            
            public ChannelHashKey(IChannel channel)
            {
                if (channel == null)
                {
                    m_Id = String.Empty;
                }
                else if (channel.ComponentCopiedId != null)
                {
                    m_Id = string.Format("_hash_key_{0}_{1}", channel.ComponentCopiedId, channel.TraceId);
                }
                else
                {
                    m_Id = channel.ChannelName;
                }
            }

            public override bool Equals(object obj)
            {
                return obj is ChannelHashKey && StringComparer.InvariantCultureIgnoreCase.Equals(((ChannelHashKey)obj).m_Id, m_Id);
            }

            public override int GetHashCode()
            {
                return StringComparer.InvariantCultureIgnoreCase.GetHashCode(m_Id);
            }
        }
        #endregion
    }
    #endregion
}
