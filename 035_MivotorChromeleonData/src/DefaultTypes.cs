using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The default value types of the fields of a table of the processing method, by the field's
    /// mapping name and then by the key of the type within the field (a field can hold several types,
    /// e.g. the retention time of each interpretation). The types here are shared: callers clone them.
    /// </summary>
    public interface IDefaultTypes
    {
        ReadOnlyDictionary<string, ReadOnlyDictionary<string, IType>> FieldTypes { get; }

        /// <summary>Clones of the types of the field, by their keys.</summary>
        IDictionary<string, IType> CloneTypes(string mappingName);
    }

    /// <summary>
    /// Default types of detection settings and of the other tables: the names and units their
    /// numbers are shown with, and the fields every detection setting has (retention time, channel,
    /// sample type).
    /// </summary>
    public abstract class DetectionDefaultsBase : IDefaultTypes
    {
        /// <summary>The largest retention time, in minutes.</summary>
        public const double RetentionTimeMaxValue = 1000;

        /// <summary>The named values of parameters that can be switched off, set automatically or fixed.</summary>
        protected const string Off = "Off";
        protected const string Auto = "Auto";
        protected const string Fixed = "Fixed";

        /// <summary>Units of times and signals.</summary>
        protected const string UnitMin = "min";
        protected const string UnitSignal = "[Signal]";
        protected const string UnitSignalMin = "[Signal]*min";

        public ReadOnlyDictionary<string, ReadOnlyDictionary<string, IType>> FieldTypes { get; protected set; }

        public IDictionary<string, IType> CloneTypes(string mappingName)
        {
            ReadOnlyDictionary<string, IType> types;
            if (!FieldTypes.TryGetValue(mappingName, out types))
            {
                throw new KeyNotFoundException(mappingName);
            }
            return types.ToDictionary(entry => entry.Key, entry => (IType)entry.Value.Clone());
        }

        /// <summary>The values of the enumeration as named values (one for each value), localized as detection parameters.</summary>
        protected static DiscreteValueCollection<double> CreateEnumDiscreteValueCollection(Type enumType)
        {
            var collection = new DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            foreach (object value in Enum.GetValues(enumType).Cast<object>().Distinct())
            {
                collection.Add(new DiscreteValue<double>(Convert.ToDouble(value), Enum.GetName(enumType, value)));
            }
            return collection;
        }

        protected static void AddRetentionTimeField(IDictionary<string, ReadOnlyDictionary<string, IType>> fields)
        {
            AddField(fields, "RetentionTime", new TypeNumeric(new Range<double>(0, RetentionTimeMaxValue), 0, 3, UnitMin));
        }

        protected static void AddChannelField(IDictionary<string, ReadOnlyDictionary<string, IType>> fields)
        {
            AddField(fields, "Channel", new TypeString(64, "All_Channels"));
        }

        /// <summary>The sample types a setting applies to; without a range only the named sample types are allowed.</summary>
        protected static void AddSampleTypeField(IDictionary<string, ReadOnlyDictionary<string, IType>> fields)
        {
            var collection = new DiscreteValueCollection<double>(DetectionLocalizationService.Instance);
            foreach (object value in Enum.GetValues(typeof(SampleType)).Cast<object>().Distinct())
            {
                if ((SampleType)value != SampleType.UnknownEnumValue)
                {
                    collection.Add(new DiscreteValue<double>(Convert.ToDouble(value), Enum.GetName(typeof(SampleType), value)));
                }
            }
            AddField(fields, "SampleType", new TypeNumeric(null, Convert.ToDouble(SampleType.Unknown), 0, string.Empty, collection));
        }

        /// <summary>Adds a field with one type, under the field's own name.</summary>
        protected static void AddField(IDictionary<string, ReadOnlyDictionary<string, IType>> fields, string mappingName, IType type)
        {
            AddField(fields, mappingName, new Dictionary<string, IType> { { mappingName, type } });
        }

        protected static void AddField(IDictionary<string, ReadOnlyDictionary<string, IType>> fields, string mappingName, IDictionary<string, IType> types)
        {
            fields.Add(mappingName, new ReadOnlyDictionary<string, IType>(types));
        }
    }

    /// <summary>
    /// Default types of the classic detection settings: the fields every setting has, and the value of
    /// each detection parameter (switches as named values, widths in minutes, areas and heights in
    /// signal units, ratios and sensitivities as numbers).
    /// </summary>
    public class DetectionDefaults : DetectionDefaultsBase
    {
        private static readonly Lazy<DetectionDefaults> s_Instance = new Lazy<DetectionDefaults>(() => new DetectionDefaults());

        private DetectionDefaults()
        {
            var fields = new Dictionary<string, ReadOnlyDictionary<string, IType>>();
            AddRetentionTimeField(fields);
            AddChannelField(fields);
            AddSampleTypeField(fields);

            var values = new Dictionary<string, IType>();
            foreach (DetectionParameterName name in Enum.GetValues(typeof(DetectionParameterName)).Cast<DetectionParameterName>().Distinct())
            {
                values[name.ToString()] = CreateParameterType(name.ToString());
            }
            AddField(fields, "ParameterValue", values);

            FieldTypes = new ReadOnlyDictionary<string, ReadOnlyDictionary<string, IType>>(fields);
        }

        public static DetectionDefaults Instance
        {
            get { return s_Instance.Value; }
        }

        private static IType CreateParameterType(string name)
        {
            if (name.IndexOf("Area", StringComparison.Ordinal) >= 0 && name.IndexOf("Tolerance", StringComparison.Ordinal) < 0)
            {
                return new TypeNumeric(new Range<double>(0, 1.0E15), 0, 4, UnitSignalMin);
            }
            if (name.IndexOf("Height", StringComparison.Ordinal) >= 0 && name.IndexOf("Tolerance", StringComparison.Ordinal) < 0)
            {
                return new TypeNumeric(new Range<double>(0, 1.0E12), 0, 4, UnitSignal);
            }
            if (name.IndexOf("Width", StringComparison.Ordinal) >= 0 || name.IndexOf("Interval", StringComparison.Ordinal) >= 0
                || name.IndexOf("PeakGroup", StringComparison.Ordinal) >= 0 || name.IndexOf("Slice", StringComparison.Ordinal) >= 0)
            {
                return new TypeNumeric(new Range<double>(0, RetentionTimeMaxValue), 0, 3, UnitMin);
            }
            if (name.IndexOf("Ratio", StringComparison.Ordinal) >= 0 || name.IndexOf("Threshold", StringComparison.Ordinal) >= 0
                || name.IndexOf("Tolerance", StringComparison.Ordinal) >= 0 || name.IndexOf("Sensitivity", StringComparison.Ordinal) >= 0
                || name.IndexOf("Factor", StringComparison.Ordinal) >= 0 || name.IndexOf("Limit", StringComparison.Ordinal) >= 0
                || name.IndexOf("Reject", StringComparison.Ordinal) >= 0)
            {
                return new TypeNumeric(new Range<double>(0, 1000), 0, 3, string.Empty);
            }
            // Everything else is switched on or off.
            return new TypeNumeric(null, Convert.ToDouble(DetectionParameterOnOff.Off), 0, string.Empty, CreateEnumDiscreteValueCollection(typeof(DetectionParameterOnOff)));
        }
    }

    /// <summary>
    /// Default types of the fields every peak identification has (components and unidentified peak
    /// groups): name, channel, comment, group, response factor and the calibration function's order
    /// and coefficients.
    /// </summary>
    public class PeakIdentificationDefaults : DetectionDefaultsBase
    {
        private static readonly Lazy<PeakIdentificationDefaults> s_Instance = new Lazy<PeakIdentificationDefaults>(() => new PeakIdentificationDefaults());

        private PeakIdentificationDefaults()
        {
            var fields = new Dictionary<string, ReadOnlyDictionary<string, IType>>();
            AddField(fields, "Name", new TypeString(64, string.Empty));
            AddField(fields, "Channel", new TypeString(64, "All_Channels"));
            AddField(fields, "Comment", new TypeString(255, string.Empty));
            AddField(fields, "Group", new TypeString(64, string.Empty));
            AddField(fields, "Factor", new TypeNumeric(new Range<double>(0, 1.0E15), 1, 4, string.Empty));
            AddField(fields, "CalibrationType", new Dictionary<string, IType>
            {
                { "CalibrationType.PolynomOrder", new TypeNumeric(new Range<double>(0, 3), 1, 0, string.Empty) },
            });
            foreach (string coefficient in new[] { "C0", "C1", "C2", "C3" })
            {
                AddField(fields, "CalibrationType_Manual" + coefficient,
                    new TypeNumeric(new Range<double>(double.MinValue, double.MaxValue), null, 6, string.Empty, true, false));
            }
            FieldTypes = new ReadOnlyDictionary<string, ReadOnlyDictionary<string, IType>>(fields);
        }

        public static PeakIdentificationDefaults Instance
        {
            get { return s_Instance.Value; }
        }
    }

    /// <summary>Default types of the spectra comparisons: the match threshold and the wavelength range compared.</summary>
    public class SpectraCompareDefaults : DetectionDefaultsBase
    {
        private static readonly Lazy<SpectraCompareDefaults> s_Instance = new Lazy<SpectraCompareDefaults>(() => new SpectraCompareDefaults());

        private SpectraCompareDefaults()
        {
            var fields = new Dictionary<string, ReadOnlyDictionary<string, IType>>();
            AddSpectraCompareFields(fields, "Threshold", "WavelengthRange");
            FieldTypes = new ReadOnlyDictionary<string, ReadOnlyDictionary<string, IType>>(fields);
        }

        public static SpectraCompareDefaults Instance
        {
            get { return s_Instance.Value; }
        }

        /// <summary>The named end of an unrestricted wavelength range: "Auto" (-1), the whole range the spectra have.</summary>
        private static DiscreteValueCollection<double> AutoWavelength()
        {
            var values = new DiscreteValueCollection<double>();
            values.Add(new DiscreteValue<double>(-1, SpectraCompareConditions.DiscreteValueAuto));
            return values;
        }

        /// <summary>A match threshold of 0 to 1000 (990 by default) and a wavelength range of 190 to 900 nm (either end may be Auto).</summary>
        internal static void AddSpectraCompareFields(IDictionary<string, ReadOnlyDictionary<string, IType>> fields, string thresholdName, string wavelengthRangeName)
        {
            AddField(fields, thresholdName, new Dictionary<string, IType>
            {
                { SpectraMatchConditions.TypeThreshold, new TypeNumeric(new Range<double>(0, 1000), 990, 0, string.Empty) },
            });
            AddField(fields, wavelengthRangeName, new Dictionary<string, IType>
            {
                { SpectraCompareConditions.TypeWavelengthRange, new TypeNumericRange(new Range<double>(190, 900), 190, 900, 0, "nm", AutoWavelength(), AutoWavelength()) },
            });
        }
    }

    /// <summary>
    /// Default types of the component table: retention and window of each interpretation, peak limits,
    /// amounts (concentration levels and their tolerances), the unit, confidence limits, the internal
    /// standard's channel, the previous retention, the reference spectrum checks and the MS data of a
    /// component.
    /// </summary>
    public class ComponentDefaults : DetectionDefaultsBase
    {
        private static readonly Lazy<ComponentDefaults> s_Instance = new Lazy<ComponentDefaults>(() => new ComponentDefaults());

        private ComponentDefaults()
        {
            var fields = new Dictionary<string, ReadOnlyDictionary<string, IType>>();
            AddField(fields, "Retention", new Dictionary<string, IType>
            {
                { "Retention.Time.Absolute", new TypeNumeric(new Range<double>(0, RetentionTimeMaxValue), 0, 3, UnitMin) },
                { "Retention.Time.TimeDistance", new TypeNumeric(new Range<double>(-RetentionTimeMaxValue, RetentionTimeMaxValue), 0, 3, UnitMin) },
                { "Retention.Time.TimeRatio", new TypeNumeric(new Range<double>(0, 1000), 1, 4, string.Empty) },
                { "Retention.Time.RetentionTimeStandard", new TypeNumeric(new Range<double>(0, 100000), 0, 2, string.Empty) },
            });
            AddField(fields, "Window", new Dictionary<string, IType>
            {
                { "Window.Width.Absolute", new TypeNumeric(new Range<double>(0, RetentionTimeMaxValue), 0.2, 3, UnitMin) },
                { "Window.Width.Relative", new TypeNumeric(new Range<double>(0, 100), 5, 2, "%") },
            });
            AddField(fields, Component.PropertyLeftLimit, new TypeNumeric(new Range<double>(0, RetentionTimeMaxValue), null, 3, UnitMin, true, false));
            AddField(fields, Component.PropertyRightLimit, new TypeNumeric(new Range<double>(0, RetentionTimeMaxValue), null, 3, UnitMin, true, false));
            AddField(fields, Component.PropertyRetentionIndex, new TypeNumeric(new Range<double>(0, 100000), null, 2, string.Empty, true, false));
            AddField(fields, Component.PropertyConcentrationUnit, new TypeString(32, string.Empty));
            // A component's confidence limits always hold a value (the vault's columns take no null).
            AddField(fields, Component.PropertyLowerConfidenceLimit, new TypeNumeric(new Range<double>(double.MinValue, double.MaxValue), 0, 4, string.Empty, true, false));
            AddField(fields, Component.PropertyUpperConfidenceLimit, new TypeNumeric(new Range<double>(double.MinValue, double.MaxValue), 0, 4, string.Empty, true, false));
            AddField(fields, "ConcentrationLevel", new Dictionary<string, IType>
            {
                { "ConcentrationLevelValue", new TypeNumeric(new Range<double>(0, 1.0E15), null, 4, string.Empty, true, false) },
                { "ConcentrationLevelTolerance", new TypeNumeric(new Range<double>(0, 100), null, 2, "%", true, false) },
            });
            AddField(fields, "StandardMethod", new Dictionary<string, IType>
            {
                { "StandardMethodChannel", new TypeString(64, string.Empty) },
            });
            AddField(fields, "PreviousRetention", new Dictionary<string, IType>
            {
                { "PreviousRetention.NumberOfInjectionsForAverageValue", new TypeNumeric(new Range<double>(1, 100), 3, 0, string.Empty) },
            });
            AddField(fields, "ReferenceSpectrumSettings_CheckNumberOfRelativeExtrema", new Dictionary<string, IType>
            {
                { "TypeCheckExtrema", new TypeNumeric(new Range<double>(0, 100), 0, 0, string.Empty) },
            });
            AddField(fields, "ReferenceSpectrumSettings_RelativeMaximumDeviation", new Dictionary<string, IType>
            {
                { "TypeRelMaxDev", new TypeNumeric(new Range<double>(0, 100), 10, 2, "%") },
            });
            SpectraCompareDefaults.AddSpectraCompareFields(fields, "ReferenceSpectrumSettings_SpectraMatchConditions_Threshold", "ReferenceSpectrumSettings_SpectraMatchConditions_WavelengthRange");
            SpectraCompareDefaults.AddSpectraCompareFields(fields, SpectraMatchConditions.PropertyThreshold, SpectraCompareConditions.PropertyWavelengthRange);
            AddField(fields, "CasId", new TypeString(32, string.Empty));
            AddField(fields, "ChemicalFormula", new TypeString(255, string.Empty));
            AddField(fields, "MolecularWeight", new TypeNumeric(new Range<double>(0, 1.0E7), null, 4, "g/mol", true, false));
            AddField(fields, "Charge", new TypeNumeric(new Range<double>(-100, 100), null, 0, string.Empty, true, false));
            AddField(fields, "RequiresReferencePeak", new TypeNumeric(null, Convert.ToDouble(DetectionParameterOnOff.Off), 0, string.Empty, CreateEnumDiscreteValueCollection(typeof(DetectionParameterOnOff))));
            AddField(fields, "RetentionStandardRatioTolerance", new TypeNumeric(new Range<double>(0, 100), null, 2, "%", true, false));
            AddField(fields, "MassTraceExtractionSettings", new Dictionary<string, IType>());
            FieldTypes = new ReadOnlyDictionary<string, ReadOnlyDictionary<string, IType>>(fields);
        }

        public static ComponentDefaults Instance
        {
            get { return s_Instance.Value; }
        }
    }
}
