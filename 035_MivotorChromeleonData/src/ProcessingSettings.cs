/*
 * Builds the settings of a processing method out of named parts kept in order by ValueSettings,
 * which stores, prints and hashes them by walking that list. Each concrete class registers its
 * parts with Part in its constructor and then calls Hook so their changes are passed on; its typed
 * fields point to the same objects. Reading from storage may put new part objects into the list,
 * so OnPartsRead copies them back into the typed fields before Hook registers them again. Modes
 * and flags that are not parts are read, written and hashed by overrides, ahead of the parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Settings made of values (numbers, texts, ranges) and of further settings: the changes of each
    /// are passed on as changes of the settings, and each is stored, shown and hashed under its name.
    /// </summary>
    public abstract class ValueSettings : NotifyPropertyChangedImplementation, ICmSerializable, ICmFormattedSerializable, IHashable
    {
        /// <summary>
        /// Parts in the order they were added; storage, formatted output and the hash all walk this
        /// order, so adding parts in another order in a constructor changes the hash of the
        /// settings.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> m_Parts = new List<KeyValuePair<string, object>>();

        /// <summary>Adds a part under its name (once all parts are added, call <see cref="Hook"/>).</summary>
        protected T Part<T>(string name, T part)
        {
            // Duplicate names are not checked; GetPart and ReplacePart only ever find the first
            // part of a name.
            m_Parts.Add(new KeyValuePair<string, object>(name, part));
            return part;
        }

        /// <summary>Starts passing on the changes of the parts.</summary>
        protected void Hook()
        {
            // Starts from Clear so Hook can run again after parts are replaced by ReadFrom or
            // ReplacePart, re-adding the objects now in the list under their names.
            Clear();
            foreach (var part in m_Parts)
            {
                Add(part.Value, part.Key);
            }
            HookPropertyChanged();
        }

        /// <summary>Puts another part under the name (call <see cref="Hook"/> afterwards).</summary>
        protected void ReplacePart(string name, object part)
        {
            // The name must already be a part: FindIndex gives -1 otherwise and the list indexer
            // throws ArgumentOutOfRangeException. The caller must also point its own typed field
            // at the new object, as MsSettings does by assigning inside the call.
            int index = m_Parts.FindIndex(p => p.Key == name);
            m_Parts[index] = new KeyValuePair<string, object>(name, part);
        }

        /// <summary>The part of the name (read into, or replaced by what is read).</summary>
        protected object GetPart(string name)
        {
            // First throws InvalidOperationException when no part has the name.
            return m_Parts.First(part => part.Key == name).Value;
        }

        public virtual void ReadFrom(ICmSerializationSource source)
        {
            // Walks by index, not foreach, because entries are replaced during the loop.
            for (int i = 0; i < m_Parts.Count; i++)
            {
                object part = m_Parts[i].Value;
                object read;
                // The current part is handed in to be read into; when the source gives back an
                // object, that one takes the slot. A false result or a null object leaves the
                // existing part, with its defaults, in place.
                if (source.ReadObject(m_Parts[i].Key, part, false, out read) && read != null)
                {
                    m_Parts[i] = new KeyValuePair<string, object>(m_Parts[i].Key, read);
                }
            }
            // OnPartsRead has to run here: without it a typed field of the subclass would still
            // point to an object that is no longer in the list. Hook then registers the parts that
            // are now in it.
            OnPartsRead();
            Hook();
        }

        public virtual void WriteTo(ICmSerializationTarget target)
        {
            foreach (var part in m_Parts)
            {
                // Written under the part names, the same keys ReadFrom looks up.
                target.WriteObject(part.Key, part.Value);
            }
        }

        public virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            var info = new GlobalizedPropertyAttributeInfo(GetType());
            foreach (var part in m_Parts)
            {
                // The shown name is the DisplayName looked up for the property of the part's name
                // on the concrete type; where the lookup gives null, the part name itself is
                // written.
                string name = info.GetPropertyAttributeValue(part.Key, GlobalizedPropertyAttributeType.DisplayName) ?? part.Key;
                var formatted = part.Value as ICmFormattedSerializable;
                if (formatted != null)
                {
                    target.WriteObject(name, formatted);
                }
                else
                {
                    // Other parts are written as their ToString text, and a null part as an empty
                    // string.
                    target.WriteProperty(name, part.Value == null ? string.Empty : part.Value.ToString());
                }
            }
        }

        public virtual void AddToHash(IHashWriter writer)
        {
            foreach (var part in m_Parts)
            {
                // Only values are hashed, not names, so renaming a part leaves the hash unchanged
                // while adding or reordering parts changes it.
                writer.WriteObject(part.Value);
            }
        }

        /// <summary>Takes the parts read from storage into the fields of the settings.</summary>
        protected abstract void OnPartsRead();

        /// <summary>The number of a value, in the range with the default.</summary>
        protected static NumericValue Number(double minimum, double maximum, double? defaultValue, int digits, string unit = "")
        {
            // The default is also set as the current value; e.g. Number(1, 99, 1, 0) gives a value
            // of 1 in the range 1 to 99 with 0 digits and no unit.
            return new NumericValue(new TypeNumeric(new Range<double>(minimum, maximum), defaultValue, digits, unit, true, false)) { UncheckedValue = defaultValue };
        }

        /// <summary>A time range (in minutes) of background regions, no range by default.</summary>
        protected static NumericRange TimeRange()
        {
            // From 0 to RetentionTimeMaxValue minutes with 3 digits; both ends start null, so by
            // default no range is set.
            return new NumericRange(new TypeNumericRange(new Range<double>(0, DetectionDefaultsBase.RetentionTimeMaxValue), 3, "min", true, false), null, null);
        }
    }

    /// <summary>
    /// UV (3D) settings of a processing method: the background subtraction of spectra (its mode, the
    /// bunches of points left and right of the peak and of the peak spectrum, two fixed time ranges)
    /// and the defaults of spectra comparisons (peak purity limit and compare conditions).
    /// </summary>
    [CmDataContract]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class UVSettings : ValueSettings, IUVSettings
    {
        /// <summary>
        /// Not a part: the overrides below read, write and hash it separately, ahead of the parts.
        /// </summary>
        private BackgroundSubtractionMode m_BackgroundSubtractionMode = BackgroundSubtractionMode.NoSubtraction;
        /// <summary>
        /// These fields point to the same objects as the parts in the list; OnPartsRead resets them
        /// after reading.
        /// </summary>
        private NumericValue m_PeakSpectrumBunch;
        private NumericValue m_LeftRegionBunch;
        private NumericValue m_RightRegionBunch;
        private NumericRange m_FirstRange;
        private NumericRange m_SecondRange;
        private UVSpectraCompareDefaults m_UVSpectraCompareDefaults;

        /// <summary>Settings (for reading stored data).</summary>
        internal UVSettings()
            : this(null)
        {
        }

        /// <summary>
        /// The order of the Part calls is the order of storage and hash. Only the compare defaults
        /// get the processing method, and Hook must follow the last Part call.
        /// </summary>
        public UVSettings(IProcessingMethod processingMethod)
        {
            m_PeakSpectrumBunch = Part(nameof(PeakSpectrumBunch), Number(1, 99, 1, 0));
            m_LeftRegionBunch = Part(nameof(LeftRegionBunch), Number(1, 99, 1, 0));
            m_RightRegionBunch = Part(nameof(RightRegionBunch), Number(1, 99, 1, 0));
            m_FirstRange = Part(nameof(FirstRange), TimeRange());
            m_SecondRange = Part(nameof(SecondRange), TimeRange());
            m_UVSpectraCompareDefaults = Part(nameof(UVSpectraCompareDefaults), new UVSpectraCompareDefaults(processingMethod));
            Hook();
        }

        /// <summary>
        /// Builds fresh hooked parts first and then copies only values into them, so the copy
        /// shares no part object with other; a null other leaves the defaults.
        /// </summary>
        public UVSettings(UVSettings other, IProcessingMethod processingMethod)
            : this(processingMethod)
        {
            if (other != null)
            {
                m_BackgroundSubtractionMode = other.m_BackgroundSubtractionMode;
                // Values go in through UncheckedValue and ranges through SetUncheckedRange, each
                // taken from other as it is.
                m_PeakSpectrumBunch.UncheckedValue = other.m_PeakSpectrumBunch.Value;
                m_LeftRegionBunch.UncheckedValue = other.m_LeftRegionBunch.Value;
                m_RightRegionBunch.UncheckedValue = other.m_RightRegionBunch.Value;
                m_FirstRange.SetUncheckedRange(other.m_FirstRange.MinimumValue, other.m_FirstRange.MaximumValue);
                m_SecondRange.SetUncheckedRange(other.m_SecondRange.MinimumValue, other.m_SecondRange.MaximumValue);
                // The nested defaults are copied value by value too, so the part object stays the
                // one Hook registered.
                m_UVSpectraCompareDefaults.CopyFrom(other.m_UVSpectraCompareDefaults);
            }
        }

        [GlobalizedProperty(DisplayNameId = "UVSettings_BackgroundSubtractionMode_DisplayName", DescriptionId = "UVSettings_BackgroundSubtractionMode_Description")]
        public BackgroundSubtractionMode BackgroundSubtractionMode
        {
            get { return m_BackgroundSubtractionMode; }
            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (m_BackgroundSubtractionMode != value)
                {
                    m_BackgroundSubtractionMode = value;
                    OnPropertyChanged(nameof(BackgroundSubtractionMode));
                }
            }
        }

        [GlobalizedProperty(DisplayNameId = "UVSettings_PeakSpectrumBunch_DisplayName", DescriptionId = "UVSettings_PeakSpectrumBunch_Description")]
        public INumericValue PeakSpectrumBunch => m_PeakSpectrumBunch;

        [GlobalizedProperty(DisplayNameId = "UVSettings_LeftRegionBunch_DisplayName", DescriptionId = "UVSettings_LeftRegionBunch_Description")]
        public INumericValue LeftRegionBunch => m_LeftRegionBunch;

        [GlobalizedProperty(DisplayNameId = "UVSettings_RightRegionBunch_DisplayName", DescriptionId = "UVSettings_RightRegionBunch_Description")]
        public INumericValue RightRegionBunch => m_RightRegionBunch;

        [GlobalizedProperty(DisplayNameId = "UVSettings_FirstRange_DisplayName", DescriptionId = "UVSettings_FirstRange_Description")]
        public INumericRange FirstRange => m_FirstRange;

        [GlobalizedProperty(DisplayNameId = "UVSettings_SecondRange_DisplayName", DescriptionId = "UVSettings_SecondRange_Description")]
        public INumericRange SecondRange => m_SecondRange;

        [GlobalizedProperty(DisplayNameId = "UVSettings_UVSpectraCompareDefaults_DisplayName", DescriptionId = "UVSettings_UVSpectraCompareDefaults_Description")]
        public IUVSpectraCompareDefaults UVSpectraCompareDefaults => m_UVSpectraCompareDefaults;

        public override void ReadFrom(ICmSerializationSource source)
        {
            string mode;
            // The mode is read before the parts. When the entry is missing the field keeps its
            // value; when the text does not parse, Enum.TryParse leaves the enum's zero value in
            // the field.
            if (source.ReadString(nameof(BackgroundSubtractionMode), out mode, false))
            {
                Enum.TryParse(mode, out m_BackgroundSubtractionMode);
            }
            base.ReadFrom(source);
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            // Stored as the enum name, the text ReadFrom parses back.
            target.WriteString(nameof(BackgroundSubtractionMode), m_BackgroundSubtractionMode.ToString());
            base.WriteTo(target);
        }

        public override void AddToHash(IHashWriter writer)
        {
            // The mode goes into the hash first, then the parts in their list order.
            writer.WriteEnum(m_BackgroundSubtractionMode);
            base.AddToHash(writer);
        }

        protected override void OnPartsRead()
        {
            // Each cast throws InvalidCastException if storage gave an object of another type
            // under that name.
            m_PeakSpectrumBunch = (NumericValue)GetPart(nameof(PeakSpectrumBunch));
            m_LeftRegionBunch = (NumericValue)GetPart(nameof(LeftRegionBunch));
            m_RightRegionBunch = (NumericValue)GetPart(nameof(RightRegionBunch));
            m_FirstRange = (NumericRange)GetPart(nameof(FirstRange));
            m_SecondRange = (NumericRange)GetPart(nameof(SecondRange));
            m_UVSpectraCompareDefaults = (UVSpectraCompareDefaults)GetPart(nameof(UVSpectraCompareDefaults));
        }
    }

    /// <summary>The defaults of UV spectra comparisons: the peak purity limit and the compare conditions.</summary>
    [CmDataContract]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class UVSpectraCompareDefaults : ValueSettings, IUVSpectraCompareDefaults
    {
        private NumericValue m_PeakPurityLimit;
        private SpectraCompareConditions m_SpectraCompareConditions;

        /// <summary>
        /// For reading stored data; the compare conditions are then built with a null processing
        /// method.
        /// </summary>
        internal UVSpectraCompareDefaults()
            : this(null)
        {
        }

        public UVSpectraCompareDefaults(IProcessingMethod processingMethod)
        {
            // Whole numbers from 0 to 1000, 990 by default.
            m_PeakPurityLimit = Part(nameof(PeakPurityLimit), Number(0, 1000, 990, 0));
            m_SpectraCompareConditions = Part(nameof(SpectraCompareConditions), new SpectraCompareConditions(processingMethod));
            Hook();
        }

        [GlobalizedProperty(DisplayNameId = "UVSpectraCompareDefaults_PeakPurityLimit_DisplayName", DescriptionId = "UVSpectraCompareDefaults_PeakPurityLimit_Description")]
        public INumericValue PeakPurityLimit => m_PeakPurityLimit;

        [GlobalizedProperty(DisplayNameId = "UVSpectraCompareDefaults_SpectraCompareConditions_DisplayName", DescriptionId = "UVSpectraCompareDefaults_SpectraCompareConditions_Description")]
        public ISpectraCompareConditions SpectraCompareConditions => m_SpectraCompareConditions;

        internal void CopyFrom(UVSpectraCompareDefaults other)
        {
            // Copies value by value instead of replacing objects, keeping the registered parts;
            // other must not be null. The wavelength range is copied through its BindingValue.
            m_PeakPurityLimit.UncheckedValue = other.m_PeakPurityLimit.Value;
            m_SpectraCompareConditions.MatchCriterion = other.m_SpectraCompareConditions.MatchCriterion;
            m_SpectraCompareConditions.SpectrumDerivative = other.m_SpectraCompareConditions.SpectrumDerivative;
            m_SpectraCompareConditions.RestrictWavelengthRange = other.m_SpectraCompareConditions.RestrictWavelengthRange;
            m_SpectraCompareConditions.WavelengthRange.BindingValue = other.m_SpectraCompareConditions.WavelengthRange.BindingValue;
        }

        protected override void OnPartsRead()
        {
            m_PeakPurityLimit = (NumericValue)GetPart(nameof(PeakPurityLimit));
            // Keeps the typed fields on the objects read, so CopyFrom and the properties work on
            // the parts now in the list.
            m_SpectraCompareConditions = (SpectraCompareConditions)GetPart(nameof(SpectraCompareConditions));
        }
    }

    /// <summary>
    /// The delay times of a processing method: the dead time of the column and the delays of a second
    /// and third detector (named) after the first.
    /// </summary>
    [CmDataContract]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class DelayTimeSettings : ValueSettings, IDelayTimeSettings
    {
        private NumericValue m_DeadTime;
        private StringValue m_SecondDetector;
        private NumericValue m_SecondDetectorDelayTime;
        private StringValue m_ThirdDetector;
        private NumericValue m_ThirdDetectorDelayTime;

        /// <summary>
        /// Takes no processing method; every part is built here, so the parameterless constructor
        /// serves both new settings and reading.
        /// </summary>
        public DelayTimeSettings()
        {
            // Dead time from 0 to RetentionTimeMaxValue minutes, 0 by default, with 3 digits.
            m_DeadTime = Part(nameof(DeadTime), Number(0, DetectionDefaultsBase.RetentionTimeMaxValue, 0, 3, "min"));
            // Detector names are text parts that start as empty strings.
            m_SecondDetector = Part(nameof(SecondDetector), new StringValue(new TypeString(64, string.Empty)) { UncheckedValue = string.Empty });
            // Delay times range from -100 to 100 minutes, so negative values are allowed; 0 by
            // default, 3 digits.
            m_SecondDetectorDelayTime = Part(nameof(SecondDetectorDelayTime), Number(-100, 100, 0, 3, "min"));
            m_ThirdDetector = Part(nameof(ThirdDetector), new StringValue(new TypeString(64, string.Empty)) { UncheckedValue = string.Empty });
            m_ThirdDetectorDelayTime = Part(nameof(ThirdDetectorDelayTime), Number(-100, 100, 0, 3, "min"));
            Hook();
        }

        /// <summary>
        /// Copies values into the fresh parts built by this(); a null other leaves the defaults.
        /// </summary>
        public DelayTimeSettings(DelayTimeSettings other)
            : this()
        {
            if (other != null)
            {
                m_DeadTime.UncheckedValue = other.m_DeadTime.Value;
                m_SecondDetector.UncheckedValue = other.m_SecondDetector.Value;
                m_SecondDetectorDelayTime.UncheckedValue = other.m_SecondDetectorDelayTime.Value;
                m_ThirdDetector.UncheckedValue = other.m_ThirdDetector.Value;
                m_ThirdDetectorDelayTime.UncheckedValue = other.m_ThirdDetectorDelayTime.Value;
            }
        }

        /// <summary>
        /// These properties expose the part classes themselves, not interfaces.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "DelayTimeSettings_DeadTime_DisplayName", DescriptionId = "DelayTimeSettings_DeadTime_Description")]
        public NumericValue DeadTime => m_DeadTime;

        [GlobalizedProperty(DisplayNameId = "DelayTimeSettings_SecondDetector_DisplayName", DescriptionId = "DelayTimeSettings_SecondDetector_Description")]
        public StringValue SecondDetector => m_SecondDetector;

        [GlobalizedProperty(DisplayNameId = "DelayTimeSettings_SecondDetectorDelayTime_DisplayName", DescriptionId = "DelayTimeSettings_SecondDetectorDelayTime_Description")]
        public NumericValue SecondDetectorDelayTime => m_SecondDetectorDelayTime;

        [GlobalizedProperty(DisplayNameId = "DelayTimeSettings_ThirdDetector_DisplayName", DescriptionId = "DelayTimeSettings_ThirdDetector_Description")]
        public StringValue ThirdDetector => m_ThirdDetector;

        [GlobalizedProperty(DisplayNameId = "DelayTimeSettings_ThirdDetectorDelayTime_DisplayName", DescriptionId = "DelayTimeSettings_ThirdDetectorDelayTime_Description")]
        public NumericValue ThirdDetectorDelayTime => m_ThirdDetectorDelayTime;

        /// <summary>
        /// No mode or flag here, so ReadFrom, WriteTo and AddToHash are left to the base and only
        /// the parts are stored.
        /// </summary>
        protected override void OnPartsRead()
        {
            m_DeadTime = (NumericValue)GetPart(nameof(DeadTime));
            m_SecondDetector = (StringValue)GetPart(nameof(SecondDetector));
            m_SecondDetectorDelayTime = (NumericValue)GetPart(nameof(SecondDetectorDelayTime));
            m_ThirdDetector = (StringValue)GetPart(nameof(ThirdDetector));
            m_ThirdDetectorDelayTime = (NumericValue)GetPart(nameof(ThirdDetectorDelayTime));
        }
    }

    /// <summary>
    /// MS settings of a processing method (for its method level MS detection): the points of a peak
    /// spectrum, the mass precision, the baseline correction of spectra, the mass tolerance, the noise
    /// reduction and the smoothing, and whether the total ion current is integrated.
    /// </summary>
    [CmDataContract]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class MsSettings : ValueSettings, IMsSettings
    {
        private NumericValue m_PeakSpectrumBunch;
        private NumericValue m_MassPrecision;
        private MsBaselineCorrection m_BaselineCorrection;
        private MassTolerance m_MassTolerance;
        private MsNoiseReduction m_NoiseReduction;
        private MsSmoothing m_Smoothing;
        /// <summary>
        /// A plain flag, not a part; the overrides below read, write and hash it ahead of the
        /// parts.
        /// </summary>
        private bool m_InhibitIntegrationForTic;

        internal MsSettings()
            : this(null)
        {
        }

        /// <summary>
        /// Mass tolerance and smoothing get the processing method; baseline correction and noise
        /// reduction do not. The order of the Part calls is the order of storage and hash.
        /// </summary>
        public MsSettings(IProcessingMethod processingMethod)
        {
            m_PeakSpectrumBunch = Part(nameof(PeakSpectrumBunch), Number(1, 99, 1, 0));
            // Whole numbers from 0 to 6, 2 by default.
            m_MassPrecision = Part(nameof(MassPrecision), Number(0, 6, 2, 0));
            m_BaselineCorrection = Part(nameof(BaselineCorrection), new MsBaselineCorrection());
            m_MassTolerance = Part(nameof(MassTolerance), new MassTolerance(processingMethod));
            m_NoiseReduction = Part(nameof(NoiseReduction), new MsNoiseReduction());
            m_Smoothing = Part(nameof(Smoothing), new MsSmoothing(processingMethod));
            Hook();
        }

        /// <summary>
        /// Plain values, baseline correction and noise reduction are copied into the parts already
        /// hooked. Mass tolerance and smoothing are rebuilt from other with the processing method,
        /// so their slots are replaced and Hook runs again to register the new objects. With a null
        /// other, Hook does not run a second time.
        /// </summary>
        public MsSettings(IMsSettings other, IProcessingMethod processingMethod)
            : this(processingMethod)
        {
            if (other != null)
            {
                m_PeakSpectrumBunch.UncheckedValue = other.PeakSpectrumBunch.Value;
                m_MassPrecision.UncheckedValue = other.MassPrecision.Value;
                m_BaselineCorrection.CopyFrom(other.BaselineCorrection);
                m_NoiseReduction.CopyFrom(other.NoiseReduction);
                // Set on the field, so no PropertyChanged is raised during construction.
                m_InhibitIntegrationForTic = other.InhibitIntegrationForTic;
                // The field is assigned inside the call, so the field and the part are the same
                // new object.
                ReplacePart(nameof(MassTolerance), m_MassTolerance = new MassTolerance(other.MassTolerance, processingMethod));
                ReplacePart(nameof(Smoothing), m_Smoothing = new MsSmoothing(other.Smoothing, processingMethod));
                Hook();
            }
        }

        [GlobalizedProperty(DisplayNameId = "MsSettings_PeakSpectrumBunch_DisplayName", DescriptionId = "MsSettings_PeakSpectrumBunch_Description")]
        public INumericValue PeakSpectrumBunch => m_PeakSpectrumBunch;

        [GlobalizedProperty(DisplayNameId = "MsSettings_MassPrecision_DisplayName", DescriptionId = "MsSettings_MassPrecision_Description")]
        public INumericValue MassPrecision => m_MassPrecision;

        [GlobalizedProperty(DisplayNameId = "MsSettings_BaselineCorrection_DisplayName", DescriptionId = "MsSettings_BaselineCorrection_Description")]
        public IMsBaselineCorrection BaselineCorrection => m_BaselineCorrection;

        [GlobalizedProperty(DisplayNameId = "MsSettings_MassTolerance_DisplayName", DescriptionId = "MsSettings_MassTolerance_Description")]
        public IMassTolerance MassTolerance => m_MassTolerance;

        [GlobalizedProperty(DisplayNameId = "MsSettings_NoiseReduction_DisplayName", DescriptionId = "MsSettings_NoiseReduction_Description")]
        public IMsNoiseReduction NoiseReduction => m_NoiseReduction;

        [GlobalizedProperty(DisplayNameId = "MsSettings_Smoothing_DisplayName", DescriptionId = "MsSettings_Smoothing_Description")]
        public IMsSmoothing Smoothing => m_Smoothing;

        [GlobalizedProperty(DisplayNameId = "MsSettings_InhibitIntegrationForTic_DisplayName", DescriptionId = "MsSettings_InhibitIntegrationForTic_Description")]
        public bool InhibitIntegrationForTic
        {
            get { return m_InhibitIntegrationForTic; }
            set
            {
                if (m_InhibitIntegrationForTic != value)
                {
                    m_InhibitIntegrationForTic = value;
                    OnPropertyChanged(nameof(InhibitIntegrationForTic));
                }
            }
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            // Read before the parts, under the same key WriteTo uses.
            source.ReadBoolean(nameof(InhibitIntegrationForTic), out m_InhibitIntegrationForTic, false);
            base.ReadFrom(source);
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            target.WriteBoolean(nameof(InhibitIntegrationForTic), m_InhibitIntegrationForTic);
            base.WriteTo(target);
        }

        public override void AddToHash(IHashWriter writer)
        {
            // The flag is hashed ahead of the parts, so switching it changes the hash.
            writer.WriteBool(m_InhibitIntegrationForTic);
            base.AddToHash(writer);
        }

        protected override void OnPartsRead()
        {
            m_PeakSpectrumBunch = (NumericValue)GetPart(nameof(PeakSpectrumBunch));
            m_MassPrecision = (NumericValue)GetPart(nameof(MassPrecision));
            m_BaselineCorrection = (MsBaselineCorrection)GetPart(nameof(BaselineCorrection));
            m_MassTolerance = (MassTolerance)GetPart(nameof(MassTolerance));
            m_NoiseReduction = (MsNoiseReduction)GetPart(nameof(NoiseReduction));
            // Mass tolerance and smoothing may be objects other than those built in the
            // constructor once read; the fields follow them.
            m_Smoothing = (MsSmoothing)GetPart(nameof(Smoothing));
        }
    }

    /// <summary>The baseline correction of MS spectra: its mode, the bunches of points left and right of the peak, two fixed time ranges.</summary>
    [CmDataContract]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class MsBaselineCorrection : ValueSettings, IMsBaselineCorrection
    {
        /// <summary>
        /// Off by default; like the other modes, kept out of the parts.
        /// </summary>
        private MsBaselineCorrectionMode m_Mode = MsBaselineCorrectionMode.Off;
        private NumericValue m_LeftRegionBunch;
        private NumericValue m_RightRegionBunch;
        private NumericRange m_FixedFirstRange;
        private NumericRange m_FixedSecondRange;

        /// <summary>
        /// The two bunches are whole numbers from 1 to 99, 1 by default; both fixed time ranges
        /// start unset.
        /// </summary>
        public MsBaselineCorrection()
        {
            m_LeftRegionBunch = Part(nameof(LeftRegionBunch), Number(1, 99, 1, 0));
            m_RightRegionBunch = Part(nameof(RightRegionBunch), Number(1, 99, 1, 0));
            m_FixedFirstRange = Part(nameof(FixedFirstRange), TimeRange());
            m_FixedSecondRange = Part(nameof(FixedSecondRange), TimeRange());
            Hook();
        }

        [GlobalizedProperty(DisplayNameId = "MsBaselineCorrection_Mode_DisplayName", DescriptionId = "MsBaselineCorrection_Mode_Description")]
        public MsBaselineCorrectionMode Mode
        {
            get { return m_Mode; }
            set
            {
                if (m_Mode != value)
                {
                    m_Mode = value;
                    OnPropertyChanged(nameof(Mode));
                }
            }
        }

        public INumericValue LeftRegionBunch => m_LeftRegionBunch;

        public INumericValue RightRegionBunch => m_RightRegionBunch;

        public INumericRange FixedFirstRange => m_FixedFirstRange;

        public INumericRange FixedSecondRange => m_FixedSecondRange;

        internal void CopyFrom(IMsBaselineCorrection other)
        {
            // Mode goes through its setter, so a change raises PropertyChanged; the other values
            // go into the existing parts. other must not be null.
            Mode = other.Mode;
            m_LeftRegionBunch.UncheckedValue = other.LeftRegionBunch.Value;
            m_RightRegionBunch.UncheckedValue = other.RightRegionBunch.Value;
            m_FixedFirstRange.SetUncheckedRange(other.FixedFirstRange.MinimumValue, other.FixedFirstRange.MaximumValue);
            m_FixedSecondRange.SetUncheckedRange(other.FixedSecondRange.MinimumValue, other.FixedSecondRange.MaximumValue);
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            string mode;
            if (source.ReadString(nameof(Mode), out mode, false))
            {
                // When the entry is missing the mode stays as it is; when the text does not parse,
                // Enum.TryParse leaves the enum's zero value.
                Enum.TryParse(mode, out m_Mode);
            }
            base.ReadFrom(source);
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(nameof(Mode), m_Mode.ToString());
            base.WriteTo(target);
        }

        public override void AddToHash(IHashWriter writer)
        {
            // The mode is hashed first, then the bunches and ranges in their list order.
            writer.WriteEnum(m_Mode);
            base.AddToHash(writer);
        }

        protected override void OnPartsRead()
        {
            m_LeftRegionBunch = (NumericValue)GetPart(nameof(LeftRegionBunch));
            m_RightRegionBunch = (NumericValue)GetPart(nameof(RightRegionBunch));
            m_FixedFirstRange = (NumericRange)GetPart(nameof(FixedFirstRange));
            m_FixedSecondRange = (NumericRange)GetPart(nameof(FixedSecondRange));
        }
    }

    /// <summary>The noise reduction of MS spectra: none, or intensities below a relative (%) or fixed threshold removed.</summary>
    [CmDataContract]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class MsNoiseReduction : ValueSettings, IMsNoiseReduction
    {
        /// <summary>
        /// None by default; the thresholds are kept whatever the mode.
        /// </summary>
        private MsNoiseReductionMode m_Mode = MsNoiseReductionMode.None;
        private NumericValue m_RelativeThreshold;
        private NumericValue m_FixedThreshold;

        public MsNoiseReduction()
        {
            // Relative threshold from 0 to 100 % with 2 digits, fixed threshold from 0 to 1.0E12
            // with no digits; both start at 0.
            m_RelativeThreshold = Part(nameof(RelativeThreshold), Number(0, 100, 0, 2, "%"));
            m_FixedThreshold = Part(nameof(FixedThreshold), Number(0, 1.0E12, 0, 0));
            Hook();
        }

        [GlobalizedProperty(DisplayNameId = "MsNoiseReduction_Mode_DisplayName", DescriptionId = "MsNoiseReduction_Mode_Description")]
        public MsNoiseReductionMode Mode
        {
            get { return m_Mode; }
            set
            {
                if (m_Mode != value)
                {
                    m_Mode = value;
                    OnPropertyChanged(nameof(Mode));
                }
            }
        }

        public INumericValue RelativeThreshold => m_RelativeThreshold;

        public INumericValue FixedThreshold => m_FixedThreshold;

        internal void CopyFrom(IMsNoiseReduction other)
        {
            // Mode goes through its setter and may raise PropertyChanged; both thresholds are
            // copied into the existing parts. other must not be null.
            Mode = other.Mode;
            m_RelativeThreshold.UncheckedValue = other.RelativeThreshold.Value;
            m_FixedThreshold.UncheckedValue = other.FixedThreshold.Value;
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            string mode;
            if (source.ReadString(nameof(Mode), out mode, false))
            {
                // A missing entry keeps the mode; text that does not parse leaves the enum's zero
                // value.
                Enum.TryParse(mode, out m_Mode);
            }
            base.ReadFrom(source);
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(nameof(Mode), m_Mode.ToString());
            base.WriteTo(target);
        }

        public override void AddToHash(IHashWriter writer)
        {
            // The mode is hashed first, then the two thresholds in their list order.
            writer.WriteEnum(m_Mode);
            base.AddToHash(writer);
        }

        protected override void OnPartsRead()
        {
            // Keeps the typed fields on the objects now in the list, which Hook registers next.
            m_RelativeThreshold = (NumericValue)GetPart(nameof(RelativeThreshold));
            m_FixedThreshold = (NumericValue)GetPart(nameof(FixedThreshold));
        }
    }
}
