/*
 * Builds the tables of allowed values and defaults for smart peak detection parameters for a given
 * algorithm version, and exposes two cached copies: Instance for Smart72SR3 and OriginalInstance
 * for the Initial version. The private constructor fills a dictionary of named fields through
 * helper methods, some from the base class and some defined here, then stores it read-only as
 * FieldTypes. The version decides the contents: below Smart72SR3 the base retention time field is
 * used, otherwise an extended retention time field and a numeric range field are added, and three
 * extra parameters join the parameter value table. Each parameter is a DTypes numeric type with an
 * optional range, a default and optional named discrete values such as Off or Auto.
 */
using System;
using System.Collections.Generic;
using DTypes = Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Instances come only from the two static properties below, since the constructor is private;
    /// each carries its tables in FieldTypes, keyed first by field name and then by parameter name.
    /// </summary>
    public class SmartDetectionDefaults : DetectionDefaultsBase
    {
        #region Properties

        public static SmartDetectionDefaults Instance
        {
            get
            {
                // Built on first access and cached in s_Instance, so later reads return the same
                // object; passing Smart72SR3 selects the extended fields and the three
                // version-gated parameters.
                return s_Instance ?? (s_Instance = new SmartDetectionDefaults(KnownAlgorithmVersions.Smart72SR3));
            }
        }

        public static SmartDetectionDefaults OriginalInstance
        {
            get
            {
                // Same lazy caching as Instance but in its own field, so the two tables never
                // share an object; the Initial version goes through the same version checks in the
                // constructor.
                return s_OriginalInstance ?? (s_OriginalInstance = new SmartDetectionDefaults(KnownAlgorithmVersions.Initial));
            }
        }

        #endregion

        #region Const

        // Smart Detection

        // Default and autodetect values
        public const Double AutoSmoothingWidthValue = -1;

        /// <summary>
        /// The -1 here matches the value of the Auto entries attached to several parameters below,
        /// whose numeric ranges start at 0, so a -1 setting can't be mistaken for any in-range
        /// value.
        /// </summary>
        public const Double AutoBaselineNoiseRangeValue = -1;

        /// <summary>
        /// This is the only value CreateInitialOnlyRetentionTimeNumericType allows: its range runs
        /// from -1 to -1, and its single discrete entry, labelled &lt;Initial&gt;, uses it too.
        /// </summary>
        public const Double InitialRetentionTimeValue = -1;
        #endregion

        #region Private
        
        #region Instance
        
        /// <summary>
        /// Builds the ParameterValue field with one entry per parameter name, holding range,
        /// default and discrete choices, and adds three more only when algorithmVersion is
        /// Smart72SR3 or later. Dictionary.Add throws on a duplicate key, so each name may appear
        /// once; a clash would surface as an exception from the Instance or OriginalInstance
        /// getter.
        /// </summary>
        private void AddParameterValueField(Dictionary<String, ReadOnlyDictionary<String, DTypes.IType>> fields, Version algorithmVersion)
        {
            // Scratch variables reused by every block below; each block assigns a fresh number
            // before adding it.
            DTypes.TypeNumeric number = null;
            DTypes.DiscreteValueCollection<double> collection = null;

            Dictionary<String, DTypes.IType> values = new Dictionary<string, DTypes.IType>();

            // Enum-valued parameters pass a null range and take their choices from a collection
            // built from the enum; the default is the enum member converted to double, here
            // Detect.
            collection = CreateEnumDiscreteValueCollection(typeof(BaselineType));
            number = new DTypes.TypeNumeric(null, Convert.ToDouble(BaselineType.Detect), 0, string.Empty, collection, false, false);
            // Baseline Type
            values.Add(SmartDetectionParameterName.BaselineType.ToString(), number);

            collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(0, Off));
            // Value 0 is both the range minimum and the Off entry, so entering 0 selects Off,
            // while any other value up to 1000 is a real limit in UnitMin.
            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 1000), 0, 3, UnitMin, collection);
            // Peak Minimum Width
            values.Add(SmartDetectionParameterName.PeakMinimumWidth.ToString(), number);

            // With no discrete entries, Data Rate is a plain number from 1 to 100 with default 2.
            number = new DTypes.TypeNumeric(new DTypes.Range<double>(1, 100), 2, 0, string.Empty);
            // Data Rate
            values.Add(SmartDetectionParameterName.DataRatePointsPerSec.ToString(), number);

            collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(0, Off));
            // Same pattern as the minimum width: 0 doubles as Off at the bottom of a 0 to 100
            // percent range.
            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 100), 0, 3, "%", collection);
            // Peak Width Change Limit
            values.Add(SmartDetectionParameterName.PeakWidthChangeLimit.ToString(), number);

            collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(0, Off));
            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 100), 0, 3, "%", collection);
            // Peak Area Start/End Change Limit
            values.Add(SmartDetectionParameterName.PeakAreaStartEndChangeLimit.ToString(), number);
            
            collection = CreateEnumDiscreteValueCollection(typeof(DetectionParameterOnOff));
            number = new DTypes.TypeNumeric(null, Convert.ToDouble(DetectionParameterOnOff.On), 0, string.Empty, collection);
            // Apply Intensity Limits
            values.Add(SmartDetectionParameterName.ApplyIntensityLimits.ToString(), number);

            collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(-1, Auto));
            // Auto is -1, below the 0 to 1.0E15 range, and is also the default, so an untouched
            // Signal Minimum reads as Auto rather than as a real threshold.
            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 1.0E15), -1, 4, UnitSignalMin, collection);
            // Signal Minimum
            values.Add(SmartDetectionParameterName.SignalMin.ToString(), number);

            collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(-1, Auto));
            // Same Auto scheme as Signal Minimum, with the upper bound at 1.0E12.
            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 1.0E12), -1, 3, UnitSignal, collection);
            // Signal Maximum
            values.Add(SmartDetectionParameterName.SignalMax.ToString(), number);

            collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(1000, Off));
            // Here Off sits at the top of the range: 1000 is the maximum, the Off entry and the
            // default, so the parameter starts switched off, unlike the others where Off is 0.
            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 1000), 1000, 3, UnitMin, collection);
            // Minimum to Maximum Time Range
            values.Add(SmartDetectionParameterName.TimeRangeMinMax.ToString(), number);

            collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(0, Off));
            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 1000), 0, 3, UnitMin, collection);
            // Inject to Start Time Range
            values.Add(SmartDetectionParameterName.TimeRangeInjectStart.ToString(), number);

            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 100), 20.0, 0, "%");
            // Skim Height Ratio
            values.Add(SmartDetectionParameterName.SkimHeightRatioPercent.ToString(), number);

            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 100), 10.0, 0, "%");
            // Skim Area Ratio
            values.Add(SmartDetectionParameterName.SkimAreaRatioPercent.ToString(), number);

            collection = CreateEnumDiscreteValueCollection(typeof(RiderSkimming));
            number = new DTypes.TypeNumeric(null, Convert.ToDouble(RiderSkimming.On), 0, string.Empty, collection);
            // Rider Skimming
            values.Add(SmartDetectionParameterName.RiderSkimming.ToString(), number);

            collection = CreateEnumDiscreteValueCollection(typeof(DetectNegativePeaks));
            // The default is the raw number 0.0 rather than a named member, so it selects
            // whichever DetectNegativePeaks member has value 0.
            number = new DTypes.TypeNumeric(null, 0.0, 0, string.Empty, collection);
            // Detect Negative Peaks
            values.Add(SmartDetectionParameterName.DetectNegativePeaks.ToString(), number);

            collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            // Baseline Noise Range has no range; its only named entry is Fixed at 0, which is also
            // the default.
            collection.Add(new DTypes.DiscreteValue<double>(0, Fixed));
            // Baseline Noise Range
            number = new DTypes.TypeNumeric(null, 0, 0, string.Empty, collection);
            values.Add(SmartDetectionParameterName.BaselineNoiseRange.ToString(), number);

            collection = CreateEnumDiscreteValueCollection(typeof(DetectionParameterOnOff));
            // As with negative peaks, the default is a raw 0.0 rather than a named
            // DetectionParameterOnOff member.
            number = new DTypes.TypeNumeric(null, 0.0, 0, string.Empty, collection);
            // Shoulder Detection
            values.Add(SmartDetectionParameterName.ShoulderDetection.ToString(), number);

            collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(0.0, Off));
            // The minimum and maximum relative shoulder heights share one shape: 0 to 100 percent,
            // defaulting to the Off entry at 0.
            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 100), 0.0, 3, "%", collection);
            // Minimum relative height of a shoulder to be detected by shoulder detection
            values.Add(SmartDetectionParameterName.ShoulderDetectionMinimumRelativeHeight.ToString(), number);

            collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(0.0, Off));
            number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 100), 0.0, 3, "%", collection);
            // Maximum relative height of a shoulder to be detected by shoulder detection
            values.Add(SmartDetectionParameterName.ShoulderDetectionMaximumRelativeHeight.ToString(), number);

            collection = CreateEnumDiscreteValueCollection(typeof(DetectionParameterAutoFixed));
            // Both background correction and closed baseline default to the Auto member of
            // DetectionParameterAutoFixed.
            number = new DTypes.TypeNumeric(null, Convert.ToDouble(DetectionParameterAutoFixed.Auto), 0, string.Empty, collection);
            // Background correction
            values.Add(SmartDetectionParameterName.BackgroundCorrection.ToString(), number);

            collection = CreateEnumDiscreteValueCollection(typeof(DetectionParameterAutoFixed));
            number = new DTypes.TypeNumeric(null, Convert.ToDouble(DetectionParameterAutoFixed.Auto), 0, string.Empty, collection);
            // Closed baseline
            values.Add(SmartDetectionParameterName.ClosedBaseline.ToString(), number);

            collection = CreateEnumDiscreteValueCollection(typeof(RiderDetection));
            number = new DTypes.TypeNumeric(null, Convert.ToDouble(RiderDetection.Off), 0, string.Empty, collection);
            // Rider Detection
            values.Add(SmartDetectionParameterName.RiderDetection.ToString(), number);

            collection = CreateEnumDiscreteValueCollection(typeof(DetectionParameterOnOff));
            number = new DTypes.TypeNumeric(null, Convert.ToDouble(DetectionParameterOnOff.On), 0, string.Empty, collection);
            // Peak Compression
            values.Add(SmartDetectionParameterName.PeakCompression.ToString(), number);

            // The curvature-based parameters 011 and 062 read: switches on or off, and numbers (the
            // relative ones in percent); no range is given.
            foreach (var name in new[] { SmartDetectionParameterName.DetectShoulderPeaks, SmartDetectionParameterName.SnapBaseline })
                values.Add(name.ToString(), new DTypes.TypeNumeric(null, 0.0, 0, string.Empty, CreateEnumDiscreteValueCollection(typeof(DetectionParameterOnOff))));
            // These are plain percent numbers with no range and no discrete entries, all
            // defaulting to 0.
            foreach (var name in new[] { SmartDetectionParameterName.MinimumRelativeArea, SmartDetectionParameterName.MinimumRelativeHeight, SmartDetectionParameterName.MinimumRiderRatio })
                values.Add(name.ToString(), new DTypes.TypeNumeric(null, 0.0, 3, "%"));
            // Same as above but unitless.
            foreach (var name in new[] { SmartDetectionParameterName.MinimumBaselineBoxWidth, SmartDetectionParameterName.MinimumSignalNoiseRatio })
                values.Add(name.ToString(), new DTypes.TypeNumeric(null, 0.0, 3, string.Empty));
            // The further ones 011 reads, at the value with which they remove or change nothing: no
            // lift-off or touch-down threshold (the tangential baseline's own 0), no minimum width,
            // height or area, no maximum width, riders up to the main peak's height.
            foreach (var name in new[] { SmartDetectionParameterName.FrontingSensitivityFactor, SmartDetectionParameterName.TailingSensitivityFactor })
                values.Add(name.ToString(), new DTypes.TypeNumeric(null, 0.0, 3, "%"));
            values.Add(SmartDetectionParameterName.MinimumWidth.ToString(), new DTypes.TypeNumeric(null, 0.0, 3, UnitMin));
            // double.PositiveInfinity compares greater than every finite width, so this default
            // limit excludes no peak.
            values.Add(SmartDetectionParameterName.MaximumWidth.ToString(), new DTypes.TypeNumeric(null, double.PositiveInfinity, 3, UnitMin));
            values.Add(SmartDetectionParameterName.MinimumHeight.ToString(), new DTypes.TypeNumeric(null, 0.0, 3, UnitSignal));
            values.Add(SmartDetectionParameterName.MinimumArea.ToString(), new DTypes.TypeNumeric(null, 0.0, 3, UnitSignalMin));
            values.Add(SmartDetectionParameterName.MaximumRiderRatio.ToString(), new DTypes.TypeNumeric(null, 100.0, 3, "%"));

            // This uses >= while the constructor uses <, so these three names appear here for
            // exactly the versions that also get the extended retention time field, which lists
            // the same three names.
            if (algorithmVersion >= KnownAlgorithmVersions.Smart72SR3)
            {
                collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);

                // Builds the on/off choices inline, labelling each enum member with its own name
                // instead of calling CreateEnumDiscreteValueCollection.
                foreach (DetectionParameterOnOff val in Enum.GetValues(typeof(DetectionParameterOnOff)))
                {
                    collection.Add(new DTypes.DiscreteValue<double>(Convert.ToDouble(val), val.ToString()));
                }

                number = new DTypes.TypeNumeric(null, Convert.ToDouble(DetectionParameterOnOff.On), 0, string.Empty, collection);
                // Detect Positive Peaks
                values.Add(SmartDetectionParameterName.ConsiderVoidPeak.ToString(), number);

                collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
                collection.Add(new DTypes.DiscreteValue<double>(-1, Auto));
                // Auto at -1 is the default and lies below the 0 to 100 range.
                number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, 100), -1, 3, UnitMin, collection);
                // Maximum peak width
                values.Add(SmartDetectionParameterName.CobraSmoothingWidth.ToString(), number);

                collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
                collection.Add(new DTypes.DiscreteValue<double>(0, Auto));
                // Here Auto uses 0 rather than -1, with no range, and is also the default.
                number = new DTypes.TypeNumeric(null, 0, 0, string.Empty, collection);
                // Merge distance limit
                values.Add(SmartDetectionParameterName.BaselineNoiseTimeWindow.ToString(), number);
            }

            // The entries are stored read-only under the key ParameterValue; fields.Add throws if
            // that key is already present.
            fields.Add("ParameterValue", new ReadOnlyDictionary<string, DTypes.IType>(values));
        }

        /// <summary>
        /// Adds the NumericRangeParameterValue field with a single entry, BaselineNoiseTimeWindow,
        /// typed as a TypeNumericRange rather than a single number.
        /// </summary>
        private void AddExtendedParameterValueField(Dictionary<String, ReadOnlyDictionary<String, DTypes.IType>> fields)
        {
            Dictionary<String, DTypes.IType> values = new Dictionary<string, DTypes.IType>();
            
            DTypes.DiscreteValueCollection<double> collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(-1, Auto));
            // Both -1 arguments equal the Auto entry and lie outside the 0 to 999 range, and the
            // same collection object is passed for both collection arguments.
            DTypes.TypeNumericRange range = new DTypes.TypeNumericRange(new DTypes.Range<double>(0, 999), -1,
                                                                        -1, 3, UnitMin, collection, collection);
            values.Add(SmartDetectionParameterName.BaselineNoiseTimeWindow.ToString(), range);

            fields.Add("NumericRangeParameterValue", new ReadOnlyDictionary<string, DTypes.IType>(values));
        }

        /// <summary>
        /// The retention time helper depends on algorithmVersion; the channel, sample type and
        /// parameter value fields follow for every version. The local fields dictionary isn't kept,
        /// so FieldTypes is the only way to reach it afterwards.
        /// </summary>
        private SmartDetectionDefaults(Version algorithmVersion)
        {
            Dictionary<String, ReadOnlyDictionary<String, DTypes.IType>> fields = new Dictionary<string, ReadOnlyDictionary<string, DTypes.IType>>();
            
            if (algorithmVersion < KnownAlgorithmVersions.Smart72SR3)
            {
                // Below Smart72SR3 the base class supplies the retention time field, and no
                // numeric range field is added.
                AddRetentionTimeField(fields);
            }
            else
            {
                // From Smart72SR3 on, the extended retention time field lists the three new
                // parameters with an <Initial>-only value, and the numeric range field is added.
                AddExtendedRetentionTimeField(fields);
                AddExtendedParameterValueField(fields);
            }

            AddChannelField(fields);
            AddSampleTypeField(fields);
            AddParameterValueField(fields, algorithmVersion);

            FieldTypes = new ReadOnlyDictionary<string, ReadOnlyDictionary<string, DTypes.IType>>(fields);
        }

        /// <summary>
        /// Lists RetentionTime itself, from 0 to RetentionTimeMaxValue with default 0, plus the
        /// three Smart72SR3 parameter names, each of which may only hold the &lt;Initial&gt; value
        /// -1 here.
        /// </summary>
        private static void AddExtendedRetentionTimeField(Dictionary<String, ReadOnlyDictionary<String, DTypes.IType>> fields)
        {
            Dictionary<String, DTypes.IType> values = new Dictionary<string, DTypes.IType>();

            DTypes.TypeNumeric number = new DTypes.TypeNumeric(new DTypes.Range<double>(0, RetentionTimeMaxValue), 0, 3, UnitMin);
            values.Add("RetentionTime", number);
            values.Add(SmartDetectionParameterName.ConsiderVoidPeak.ToString(), CreateInitialOnlyRetentionTimeNumericType());
            values.Add(SmartDetectionParameterName.CobraSmoothingWidth.ToString(), CreateInitialOnlyRetentionTimeNumericType());
            values.Add(SmartDetectionParameterName.BaselineNoiseTimeWindow.ToString(), CreateInitialOnlyRetentionTimeNumericType());

            fields.Add("RetentionTime", new ReadOnlyDictionary<string, DTypes.IType>(values));
        }

        /// <summary>
        /// Each call makes its own collection, so the three retention time entries never share one.
        /// A range from -1 to -1 leaves -1 as the only numeric value, which is also the sole
        /// discrete entry and the default.
        /// </summary>
        private static DTypes.TypeNumeric CreateInitialOnlyRetentionTimeNumericType()
        {
            DTypes.DiscreteValueCollection<double> collection = new DTypes.DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            collection.Add(new DTypes.DiscreteValue<double>(InitialRetentionTimeValue, "<Initial>"));

            return new DTypes.TypeNumeric(new DTypes.Range<double>(InitialRetentionTimeValue, InitialRetentionTimeValue), InitialRetentionTimeValue, 3, "", collection, false, true);
        }
        
        #endregion


        #endregion

        
        #region Static & private and protected fields within class

        // ReSharper disable InconsistentNaming
        private static SmartDetectionDefaults s_OriginalInstance;
        /// <summary>
        /// These back Instance and OriginalInstance and stay null until each property is first
        /// read.
        /// </summary>
        private static SmartDetectionDefaults s_Instance;
        // ReSharper restore InconsistentNaming
        
        #endregion

    }
}
