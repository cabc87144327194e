/*
 * Turns smart-detection settings into time-based signals that hold each peak-detection parameter
 * over a chromatogram. SetFromDetectionSettings first calls GetInitialValues to read the default
 * of every parameter from the type definitions. It then starts one step signal per parameter at
 * that default and applies the timed settings in ascending retention time, each adding a step at
 * its own time. Baseline-lock levels are worked out from the raw signal as each baseline-type
 * segment closes. The signals are assigned to the public properties only after the loop ends, and
 * the minimum height and area are wrapped in auto-threshold signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    internal class DetectionParameterSignals
    {
        /// <summary>
        /// Marker for the locked-baseline signal: spans that carry this value have no locked
        /// baseline type, so no lock level applies there.
        /// </summary>
        private const double UnknownBaselineSignalValue = -1e12;
        public ISignal<double> PeakDetectionThreshold { get; set; }
        public ISignal<BaselineType> BaselineType { get; set; }
        public ISignal<double> BaselineThreshold { get; set; }
        public ISignal<double> CurvatureNoise { get; set; }
        /// <summary>
        /// Created empty in the constructor and never replaced, so the same instance reaches both
        /// auto-threshold signals built at the end of SetFromDetectionSettings.
        /// </summary>
        public StepSignal<double> SignalNoise { get; private set; }
        public StepSignal<DetectNegativePeaks> DetectNegativePeaksMode { get; set; }
        public ISignal<bool> DetectShoulders { get; set; }
        public ISignal<bool> ValleyToValley { get; set; }
        public ISignal<double> MaxPeakWidth { get; set; }
        public ISignal<double> MinPeakWidth { get; set; }
        public AutoThresholdSignal MinPeakArea { get; set; }
        public StepSignal<bool> IsDetecting { get; set; }
        public ISignal<double> MinRelativePeakArea { get; set; }
        public ISignal<double> MinRelativePeakHeight { get; set; }
        public ISignal<double> MinPeakHeight { get; set; }
        public ISignal<double> MinRiderRatio { get; set; }
        public ISignal<double> MaxRiderRatio { get; set; }
        public ISignal<double> MinBaselineBoxWidth { get; set; }
        /// <summary>
        /// A single value for the whole run, not a signal: when a setting changes it, the last such
        /// setting in time order wins.
        /// </summary>
        public double SmoothingFilterWidth { get; private set; }
        public double NoiseLevel
        {
            get
            {
                // Returns 0 while SignalNoise holds no steps; otherwise it returns its first
                // stored value.
                return (SignalNoise.Count == 0) ? 0 : SignalNoise.At(0);
            }
        }

        /// <summary>
        /// For each baseline-type segment, holds the lock level taken from the raw data, or
        /// UnknownBaselineSignalValue where the baseline type is not a lock type.
        /// </summary>
        public StepSignal<double> LockedBaselineSignalValue { get; set; }
        public StepSignal<Grouping> PeakGrouping { get; set; }
        public ISignal<RiderSkimming> RiderSkimmingMode { get; set; }
        /// <summary>
        /// Like SmoothingFilterWidth, this is one value for the whole run, and the latest setting
        /// in time order overrides the default.
        /// </summary>
        public bool ConsiderVoidPeak { get; private set; }
        public ISignal<double> FrontingSensitivityFactor { get; set; }
        public ISignal<double> TailingSensitivityFactor { get; set; }
        /// <summary>
        /// Holds the start and end of the noise time window; null means an automatic range, or that
        /// a bound was missing or negative (see ToRange).
        /// </summary>
        public Tuple<double, double> BaselineNoiseRange { get; private set; }
        public ISignal<RiderDetection> RiderDetection { get; set; }
        public StepSignal<bool> SnapBaseline { get; set; }
        /// <summary>
        /// The Initial properties hold the defaults, scaled the same way as timed settings, and
        /// each one seeds the first step of its signal.
        /// </summary>
        public DetectNegativePeaks InitialDetectNegativePeaksMode { get; private set; }
        public bool InitialDetectShoulders { get; private set; }
        public double InitialFrontingSensitivityFactor { get; private set; }
        public bool InitialIsDetecting { get; private set; }
        public double InitialMaxPeakWidth { get; private set; }
        public double InitialMinPeakWidth { get; private set; }
        public double InitialMinBaselineBoxWidth { get; private set; }
        public double InitialMinRelativePeakHeight { get; private set; }
        public double InitialMinRelativePeakArea { get; private set; }
        public double InitialMaxRiderRatio { get; private set; }
        public double InitialMinRiderRatio { get; private set; }
        public double InitialMinPeakHeight { get; private set; }
        public double InitialMinPeakArea { get; private set; }
        public Grouping InitialPeakGrouping { get; private set; }
        public RiderSkimming InitialRiderSkimmingMode { get; private set; }
        public double InitialSignalToNoiseRatio { get; private set; }
        public double InitialTailingSensitivityFactor { get; private set; }
        public bool InitialValleyToValley { get; private set; }
        public BaselineType InitialBaselineType { get; private set; }
        public RiderDetection InitialRiderDetection { get; private set; }
        public bool InitialSnapBaseline { get; private set; }
        public bool InitialConsiderVoidPeak { get; private set; }
        public double InitialSmoothingFilterWidth { get; private set; }
        public Tuple<double, double> InitialBaselineNoiseRange { get; private set; }

        /// <summary>
        /// Only SignalNoise is created here; every other signal stays null until
        /// SetFromDetectionSettings runs.
        /// </summary>
        public DetectionParameterSignals()
        {
            SignalNoise = new StepSignal<double>();
        }

        /// <summary>
        /// Records a lock level as a step starting at startTime; both lock modes end up here once
        /// their level is known.
        /// </summary>
        static void AddBaselineLock(StepSignal<double> baselineLock, double level, double startTime)
        {
            baselineLock.Add(startTime, level);
        }

        /// <summary>
        /// Locks at the raw Y of the sample at or before the segment start, so the level is fixed
        /// by the first point of the segment and ignores later points.
        /// </summary>
        void AddCurrentLevelBaselineLock(IDataPointList rawSignal, StepSignal<double> baselineLock, double startTime)
        {
            // IndexAtOrBefore picks the last sample not after startTime, so a start time between
            // two samples uses the earlier one.
            int indexAtStart = rawSignal.IndexAtOrBefore(startTime);
            AddBaselineLock(baselineLock, rawSignal[indexAtStart].Y, startTime);
        }

        /// <summary>
        /// Locks at the lowest raw Y between startTime and endTime; if no minimum is found, no step
        /// is added and the lock signal keeps its previous value.
        /// </summary>
        void AddMinimumLevelBaselineLock(IDataPointList rawSignal, StepSignal<double> baselineLock, double startTime, double endTime)
        {
            DataPoint minimum;
            if (Mivotor.Chromeleon.DataPointTransformations.DataPointListUtilities.TryGetMinimum(rawSignal, startTime, endTime, out minimum))
            {
                AddBaselineLock(baselineLock, minimum.Y, startTime);
            }
        }

        /// <summary>
        /// Sends a segment to the matching lock strategy; only the two lock types are valid here,
        /// and callers check IsLockedBaselineType first.
        /// </summary>
        void AddBaselineLock(IDataPointList rawSignal, StepSignal<double> baselineLock, BaselineType mode, double startTime, double endTime)
        {
            switch (mode)
            {
                case Mivotor.Chromeleon.Data.BaselineType.LockAtCurrentLevel:
                    AddCurrentLevelBaselineLock(rawSignal, baselineLock, startTime);
                    break;
                case Mivotor.Chromeleon.Data.BaselineType.LockAtGlobalMinimum:
                    AddMinimumLevelBaselineLock(rawSignal, baselineLock, startTime, endTime);
                    break;
                default:
                    // Any other baseline type means a caller skipped the lock-type check, so it
                    // fails loudly instead of adding a wrong level.
                    throw EnumHelper.NotSupportedEnumerationValueException(mode);
            }
        }

        /// <summary>
        /// Looks up a parameter's type definition by its enum name and returns its numeric default;
        /// the lookup and cast expect every parameter asked for to have a numeric definition.
        /// </summary>
        static double GetNumericDefault(ReadOnlyDictionary<string, Mivotor.Chromeleon.Common.DataTypes.IType> defaultTypes, SmartDetectionParameterName name)
        {
            var defaultType = (Mivotor.Chromeleon.Common.DataTypes.ITypeNumeric)defaultTypes[name.ToString()];
            return defaultType.Default.Value;
        }

        /// <summary>
        /// Fills every Initial property from the defaults of the ParameterValue field. Percentage
        /// parameters are divided by 100, so a default of 50 becomes 0.5, and enum parameters are
        /// cast from the stored number.
        /// </summary>
        void GetInitialValues(bool allowGeneralParameterPerChannel, ISmartDetection smartDetection)
        {
            var settingsTypeCollection = smartDetection.SmartDetectionSettings.FieldCollection["ParameterValue"];
            var levelThresholdTypeCollection = settingsTypeCollection.TypeDefinitionCollection;
            InitialDetectNegativePeaksMode = (DetectNegativePeaks)(int)GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.DetectNegativePeaks);
            InitialDetectShoulders = ToBool(GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.DetectShoulderPeaks));
            InitialFrontingSensitivityFactor = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.FrontingSensitivityFactor) / 100d;
            InitialMaxPeakWidth = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.MaximumWidth);
            InitialMinPeakWidth = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.MinimumWidth);
            InitialMinBaselineBoxWidth = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.MinimumBaselineBoxWidth) / 100d;
            InitialMinRelativePeakHeight = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.MinimumRelativeHeight) / 100d;
            InitialMinRelativePeakArea = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.MinimumRelativeArea) / 100d;
            InitialMaxRiderRatio = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.MaximumRiderRatio) / 100d;
            InitialMinRiderRatio = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.MinimumRiderRatio) / 100d;
            InitialMinPeakHeight = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.MinimumHeight);
            InitialMinPeakArea = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.MinimumArea);
            InitialRiderSkimmingMode = (RiderSkimming)(int)GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.RiderSkimming);
            InitialSignalToNoiseRatio = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.MinimumSignalNoiseRatio);
            InitialTailingSensitivityFactor = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.TailingSensitivityFactor) / 100d;
            InitialBaselineType = (BaselineType)(int)GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.BaselineType);
            // Valley-to-valley is not a separate parameter; it is true only when the default
            // baseline type is ValleyToValley.
            InitialValleyToValley = (InitialBaselineType == Mivotor.Chromeleon.Data.BaselineType.ValleyToValley);
            InitialRiderDetection = (RiderDetection)(int)GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.RiderDetection);
            InitialSnapBaseline = ToBool(GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.SnapBaseline));
            // Peak grouping and detecting have no default in the definitions: grouping starts Off
            // and detection starts on.
            InitialPeakGrouping = Grouping.Off;
            InitialIsDetecting = true;
            // The per-channel parameters get their defaults only when that algorithm version
            // allows it; otherwise fixed values are used (-1 width, no void peak, no noise range),
            // and SetFromDetectionSettings then takes the real values from the smartDetection
            // object.
            if (allowGeneralParameterPerChannel)
            {
                InitialConsiderVoidPeak = ToBool(GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.ConsiderVoidPeak));
                InitialSmoothingFilterWidth = GetNumericDefault(levelThresholdTypeCollection, SmartDetectionParameterName.CobraSmoothingWidth);
                var numericRangeTypeCollection = smartDetection.SmartDetectionSettings.FieldCollection["NumericRangeParameterValue"];
                // The noise window is a range type kept under a separate field, so its default
                // comes as a minimum and maximum instead of a single numeric default.
                var baselineNoiseDefaultType = (Mivotor.Chromeleon.Common.DataTypes.ITypeNumericRange)numericRangeTypeCollection.TypeDefinitionCollection[SmartDetectionParameterName.BaselineNoiseTimeWindow.ToString()];
                InitialBaselineNoiseRange = ToRange(baselineNoiseDefaultType.DefaultMinimum, baselineNoiseDefaultType.DefaultMaximum);
            }
            else
            {
                InitialConsiderVoidPeak = false;
                InitialSmoothingFilterWidth = -1;
                InitialBaselineNoiseRange = null;
            }
        }

        static bool ToBool(double? value)
        {
            // A null value counts as 0 and gives false; any value above 0.5 is true, so 1 gives
            // true and 0.4 gives false.
            return value.GetValueOrDefault() > 0.5;
        }

        /// <summary>
        /// Builds a range only when both bounds are present and not negative: (0.5, 2) gives a
        /// tuple, but (-1, 2) or a null bound gives null, because a missing bound is treated as -1.
        /// </summary>
        static Tuple<double, double> ToRange(double? min, double? max)
        {
            if ((min ?? -1) < 0 || (max ?? -1) < 0)
            {
                return null;
            }
            else
            {
                return Tuple.Create(min.Value, max.Value);
            }
        }

        /// <summary>
        /// rawSignal must hold at least one point, since its first X starts the first baseline
        /// segment and its last X ends the final one. The signal properties are assigned only after
        /// every setting has been applied. SmoothingFilterWidth, ConsiderVoidPeak and
        /// BaselineNoiseRange, however, are set during the loop.
        /// </summary>
        internal void SetFromDetectionSettings(AlgorithmVersion<CobraFix> algorithmVersion, IDataPointList rawSignal, ISmartDetection smartDetection, IEnumerable<ISmartDetectionSetting> detectionSettings)
        {
            var allowGeneralParameterPerChannel = algorithmVersion.Contains(CobraFix.SWFR_815_GeneralParameterPerChannel);
            GetInitialValues(allowGeneralParameterPerChannel, smartDetection);
            // When per-channel parameters are allowed, the defaults come first and timed settings
            // in the loop can override them; otherwise the three values come from the
            // smartDetection object and the loop leaves them alone.
            if (allowGeneralParameterPerChannel)
            {
                SmoothingFilterWidth = InitialSmoothingFilterWidth;
                ConsiderVoidPeak = InitialConsiderVoidPeak;
                BaselineNoiseRange = InitialBaselineNoiseRange;
            }
            else
            {
                SmoothingFilterWidth = smartDetection.CobraSmoothingWidth.Value.Value;
                ConsiderVoidPeak = ToBool(smartDetection.ConsiderVoidPeak.Value);
                var baselineNoiseRange = smartDetection.BaselineNoiseRange;
                // An automatic noise range is shown as null, the same as an invalid range in the
                // per-channel path.
                if (smartDetection.BaselineNoiseRange.AutoRange)
                {
                    BaselineNoiseRange = null;
                }
                else
                {
                    BaselineNoiseRange = Tuple.Create(baselineNoiseRange.StartTime.Value.Value, baselineNoiseRange.EndTime.Value.Value);
                }
            }
            // Each local signal starts at its default, so a parameter with no timed settings stays
            // constant over the whole run.
            var baselineType = new StepSignal<BaselineType>(InitialBaselineType);
            var detectNegativePeaksMode = new StepSignal<DetectNegativePeaks>(InitialDetectNegativePeaksMode);
            var detectShoulders = new StepSignal<bool>(InitialDetectShoulders);
            var frontingSensitivityFactor = new StepSignal<double>(InitialFrontingSensitivityFactor);
            var isDetecting = new StepSignal<bool>(InitialIsDetecting);
            var maxPeakWidth = new StepSignal<double>(InitialMaxPeakWidth);
            var minPeakWidth = new StepSignal<double>(InitialMinPeakWidth);
            var minBaselineBoxWidth = new StepSignal<double>(InitialMinBaselineBoxWidth);
            var minRelativePeakHeight = new StepSignal<double>(InitialMinRelativePeakHeight);
            var minRelativePeakArea = new StepSignal<double>(InitialMinRelativePeakArea);
            var maxRiderRatio = new StepSignal<double>(InitialMaxRiderRatio);
            var minRiderRatio = new StepSignal<double>(InitialMinRiderRatio);
            var peakGrouping = new StepSignal<Grouping>(InitialPeakGrouping);
            var minPeakHeight = new StepSignal<double>(InitialMinPeakHeight);
            var minPeakArea = new StepSignal<double>(InitialMinPeakArea);
            var riderDetection = new StepSignal<RiderDetection>(InitialRiderDetection);
            var riderSkimmingMode = new StepSignal<RiderSkimming>(InitialRiderSkimmingMode);
            var signalToNoiseRatio = new StepSignal<double>(InitialSignalToNoiseRatio);
            var snapBaseline = new StepSignal<bool>(InitialSnapBaseline);
            var tailingSensitivityFactor = new StepSignal<double>(InitialTailingSensitivityFactor);
            var valleyToValley = new StepSignal<bool>(InitialBaselineType == Mivotor.Chromeleon.Data.BaselineType.ValleyToValley);
            // The lock signal starts as unknown; a lock level is added only when a locked segment
            // closes, during the loop or after it.
            var lockedBaselineSignalValue = new StepSignal<double>(UnknownBaselineSignalValue);
            // Marks the start of the current baseline-type segment. Only baseline-type settings
            // move it forward, so other parameters do not split lock segments.
            var currentStartTime = rawSignal[0].X;
            var currentBaselineType = InitialBaselineType;
            // Settings are applied in ascending retention time, and OrderBy is stable, so settings
            // at the same time keep their input order. This matters for peak grouping and for the
            // scalar values, where the last one wins.
            foreach (ISmartDetectionSetting setting in detectionSettings.OrderBy(ds => ds.RetentionTime.Value ?? 0))
            {
                var startTime = setting.RetentionTime.Value.Value;
                var level = setting.ParameterValue.Value.Value;
                switch (setting.ParameterName)
                {
                    // A baseline-type change closes the current segment. If that segment was
                    // locked, its level is worked out over [currentStartTime, startTime] before
                    // the new type starts. Example: start LockAtGlobalMinimum at x=0 and switch at
                    // t=3; the minimum Y over 0 to 3 is stored at 0, and the unknown marker is
                    // stored at 3.
                    case SmartDetectionParameterName.BaselineType:
                        if (IsLockedBaselineType(currentBaselineType))
                        {
                            AddBaselineLock(rawSignal, lockedBaselineSignalValue, currentBaselineType, currentStartTime, startTime);
                        }
                        // The value is truncated here, not rounded: 1.6 becomes 1. Rider modes, by
                        // contrast, add 0.5 before casting.
                        currentBaselineType = (BaselineType)(int)setting.ParameterValue.Value.Value;
                        baselineType.Add(startTime, currentBaselineType);
                        if (!IsLockedBaselineType(currentBaselineType))
                        {
                            // A non-lock type must reset the lock signal to unknown, or the level
                            // of the previous locked segment would carry on into this span.
                            lockedBaselineSignalValue.AddIfNewValue(startTime, UnknownBaselineSignalValue);
                        }
                        valleyToValley.AddIfNewValue(startTime, currentBaselineType == Mivotor.Chromeleon.Data.BaselineType.ValleyToValley);
                        currentStartTime = startTime;
                        break;
                    case SmartDetectionParameterName.DetectNegativePeaks:
                        detectNegativePeaksMode.Add(startTime, (DetectNegativePeaks)(int)level);
                        break;
                    case SmartDetectionParameterName.DetectShoulderPeaks:
                        detectShoulders.AddIfNewValue(startTime, ToBool(level));
                        break;
                    case SmartDetectionParameterName.FrontingSensitivityFactor:
                        // Percentages are stored as fractions here as well, to match the scaled
                        // defaults: 20 becomes 0.2.
                        frontingSensitivityFactor.AddIfNewValue(startTime, level / 100);
                        break;
                    case SmartDetectionParameterName.InhibitIntegration:
                        // Inhibit integration is the inverse of detecting: a level of 1 turns
                        // detection off from this time on, and 0 turns it back on.
                        isDetecting.AddIfNewValue(startTime, !ToBool(level));
                        break;
                    case SmartDetectionParameterName.MaximumRiderRatio:
                        maxRiderRatio.AddIfNewValue(startTime, level / 100);
                        break;
                    case SmartDetectionParameterName.MaximumWidth:
                        maxPeakWidth.AddIfNewValue(startTime, level);
                        break;
                    case SmartDetectionParameterName.MinimumWidth:
                        minPeakWidth.AddIfNewValue(startTime, level);
                        break;
                    case SmartDetectionParameterName.MinimumArea:
                        minPeakArea.AddIfNewValue(startTime, level);
                        break;
                    case SmartDetectionParameterName.MinimumBaselineBoxWidth:
                        minBaselineBoxWidth.AddIfNewValue(startTime, level / 100);
                        break;
                    case SmartDetectionParameterName.MinimumHeight:
                        minPeakHeight.AddIfNewValue(startTime, level);
                        break;
                    case SmartDetectionParameterName.MinimumRelativeArea:
                        minRelativePeakArea.AddIfNewValue(startTime, level / 100);
                        break;
                    case SmartDetectionParameterName.MinimumRelativeHeight:
                        minRelativePeakHeight.AddIfNewValue(startTime, level / 100);
                        break;
                    case SmartDetectionParameterName.MinimumRiderRatio:
                        minRiderRatio.AddIfNewValue(startTime, level / 100);
                        break;
                    case SmartDetectionParameterName.MinimumSignalNoiseRatio:
                        signalToNoiseRatio.AddIfNewValue(startTime, level);
                        break;
                    case SmartDetectionParameterName.Peak2PeakPeakGrouping:
                        // A peak-to-peak grouping setting forces grouping back to Off, which lets
                        // a later PeakGrouping setting apply again.
                        peakGrouping.AddIfNewValue(startTime, Grouping.Off);
                        break;
                    case SmartDetectionParameterName.PeakGrouping:
                        // PeakGrouping applies only while grouping is Off, so once PeakGrouping or
                        // PerpendicularDrop is set, later PeakGrouping settings are ignored until
                        // a peak-to-peak setting resets it.
                        if (peakGrouping.LastValue == Grouping.Off)
                        {
                            peakGrouping.AddIfNewValue(startTime, ToBool(level) ? Grouping.PeakGrouping : Grouping.PerpendicularDrop);
                        }
                        break;
                    case SmartDetectionParameterName.RiderDetection:
                        // Adding 0.5 before the cast rounds non-negative levels to the nearest
                        // mode, so 1.6 becomes 2.
                        riderDetection.AddIfNewValue(startTime, (RiderDetection)(int)(level + 0.5));
                        break;
                    case SmartDetectionParameterName.RiderSkimming:
                        riderSkimmingMode.AddIfNewValue(startTime, (RiderSkimming)(int)(level + 0.5));
                        break;
                    case SmartDetectionParameterName.TailingSensitivityFactor:
                        tailingSensitivityFactor.AddIfNewValue(startTime, level / 100);
                        break;
                    case SmartDetectionParameterName.SnapBaseline:
                        snapBaseline.AddIfNewValue(startTime, ToBool(level));
                        break;
                    case SmartDetectionParameterName.ConsiderVoidPeak:
                        // The three per-channel values are not time-based: each setting overwrites
                        // the whole-run value. Without per-channel support they are ignored, and
                        // the smartDetection values stay in place.
                        if (allowGeneralParameterPerChannel)
                        {
                            ConsiderVoidPeak = ToBool(level);
                        }
                        break;
                    case SmartDetectionParameterName.CobraSmoothingWidth:
                        if (allowGeneralParameterPerChannel)
                        {
                            SmoothingFilterWidth = level;
                        }
                        break;
                    case SmartDetectionParameterName.BaselineNoiseTimeWindow:
                        if (allowGeneralParameterPerChannel)
                        {
                            // The window is read from the effective range value rather than from
                            // ParameterValue, and a missing or negative bound gives null.
                            var valueRange = (Mivotor.Chromeleon.Common.DataTypes.INumericRange)setting.EffectiveParameterValue;
                            BaselineNoiseRange = ToRange(valueRange.MinimumValue.Value, valueRange.MaximumValue.Value);
                        }
                        break;
                    // Baseline points are accepted but produce no detection signal here.
                    case SmartDetectionParameterName.BaselinePoint:
                        break;
                    default:
                        // Any other parameter name is rejected, so that a new setting cannot be
                        // dropped without notice.
                        throw EnumHelper.NotSupportedEnumerationValueException(setting.ParameterName);
                }
            }
            // The loop closes a segment only when the next baseline change arrives, so a locked
            // final segment must be closed here, running up to the last raw X. This is the same
            // check as IsLockedBaselineType.
            if (currentBaselineType == Mivotor.Chromeleon.Data.BaselineType.LockAtCurrentLevel || currentBaselineType == Mivotor.Chromeleon.Data.BaselineType.LockAtGlobalMinimum)
            {
                AddBaselineLock(rawSignal, lockedBaselineSignalValue, currentBaselineType, currentStartTime, rawSignal[rawSignal.Count - 1].X);
            }
            BaselineType = baselineType;
            DetectNegativePeaksMode = detectNegativePeaksMode;
            DetectShoulders = detectShoulders;
            FrontingSensitivityFactor = frontingSensitivityFactor;
            IsDetecting = isDetecting;
            LockedBaselineSignalValue = lockedBaselineSignalValue;
            MaxRiderRatio = maxRiderRatio;
            MaxPeakWidth = maxPeakWidth;
            MinBaselineBoxWidth = minBaselineBoxWidth;
            // The minimum height and area become auto thresholds that combine the shared
            // SignalNoise, the signal-to-noise signal and the set threshold; the area version also
            // takes the width signal.
            MinPeakHeight = new AutoThresholdSignal(SignalNoise, signalToNoiseRatio, minPeakHeight, null);
            MinPeakWidth = minPeakWidth;
            // MinPeakWidth must be assigned on the line above, because the area threshold reads
            // that property here.
            MinPeakArea = new AutoThresholdSignal(SignalNoise, signalToNoiseRatio, minPeakArea, MinPeakWidth);
            MinRiderRatio = minRiderRatio;
            MinRelativePeakArea = minRelativePeakArea;
            MinRelativePeakHeight = minRelativePeakHeight;
            PeakGrouping = peakGrouping;
            RiderDetection = riderDetection;
            RiderSkimmingMode = riderSkimmingMode;
            SnapBaseline = snapBaseline;
            TailingSensitivityFactor = tailingSensitivityFactor;
            ValleyToValley = valleyToValley;
        }

        /// <summary>
        /// True only for the two lock types; these are the types whose segments get a level taken
        /// from the raw data.
        /// </summary>
        public static bool IsLockedBaselineType(BaselineType baselineType)
        {
            return baselineType == Mivotor.Chromeleon.Data.BaselineType.LockAtGlobalMinimum || baselineType == Mivotor.Chromeleon.Data.BaselineType.LockAtCurrentLevel;
        }
    }
}
