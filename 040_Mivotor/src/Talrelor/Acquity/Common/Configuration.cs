using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace Talrelor.Acquity.Common
{
    /// <summary>State of the LC system or one of its modules, by the names the system reports.</summary>
    public enum AcquitySystemState
    {
        Unknown,
        Disconnected,
        NoCommunication,
        Idle,
        Ready,
        RunStart,
        Acquiring,
        Error
    }

    public enum AcquityDeviceType
    {
        Generic,
        Pump,
        Sampler,
        Detector,
        ColumnManager,
        ColManager = ColumnManager
    }

    public enum AcquityChannelType
    {
        NoData,
        CommandSet,
        Detector,
        Absorbance,
        PhotoDiodeArray,
        PDA = PhotoDiodeArray,
        RefractiveIndex,
        Evaporative,
        Spectrum
    }

    /// <summary>
    /// How the driver works: on the real system, on recorded demo data (Demo), or on the real system
    /// recording demo data (Recording; the channels name it DemoMode when they write the demo file).
    /// </summary>
    public enum OperationMode
    {
        OperateOnRealSystem,
        OperateOnDemoData,
        Demo = OperateOnDemoData,
        RecordRealSystemData,
        Recording = RecordRealSystemData,
        DemoMode = RecordRealSystemData,
        Demomode = RecordRealSystemData
    }

    /// <summary>The driver configuration (root element Configuration).</summary>
    public class Configuration
    {
        public Driver Driver { get; set; }
    }

    public class Driver
    {
        [XmlAttribute]
        public double ConfigVersion { get; set; }

        [XmlAttribute]
        public bool DebugModeActive { get; set; }

        [XmlAttribute]
        public OperationMode OperationMode { get; set; }

        /// <summary>Name of the recorded data file (beside the driver) replayed in demo mode.</summary>
        [XmlAttribute]
        public string DemoFile { get; set; }

        [XmlAttribute]
        public string SystemPressureUnit { get; set; }

        [XmlAttribute]
        public bool Request3DLicense { get; set; }

        public MainDevice MainDevice { get; set; }

        [XmlArrayItem("Device", typeof(DeviceConfig))]
        [XmlArrayItem("Sampler", typeof(SamplerConfig))]
        [XmlArrayItem("Detector", typeof(DetectorConfig))]
        public List<DeviceConfig> DeviceConfigs { get; set; }
    }

    public class MainDevice
    {
        [XmlAttribute]
        public string InstrumentName { get; set; }

        [XmlAttribute]
        public int NumberOfDevices { get; set; }
    }

    /// <summary>A property taken from the system's status: its path there and its name in the data system.</summary>
    public abstract class AcquityProperty
    {
        [XmlAttribute]
        public string CmPropertyName { get; set; }

        /// <summary>XPath of the value in the detailed status.</summary>
        [XmlAttribute]
        public string TalrelorPath { get; set; }

        /// <summary>Whether changes of the value are written to the audit trail.</summary>
        [XmlAttribute]
        public bool NeedLogging { get; set; }
    }

    public class StringProperty : AcquityProperty
    {
        [XmlAttribute]
        public string Value { get; set; }
    }

    public class NumericProperty : AcquityProperty
    {
        public NumericProperty()
        {
            SignalFactor = 1.0;
            MaxVal = double.MaxValue;
            MinVal = double.MinValue;
        }

        [XmlAttribute]
        public double Value { get; set; }

        [XmlAttribute]
        public double MinVal { get; set; }

        [XmlAttribute]
        public double MaxVal { get; set; }

        [XmlAttribute]
        public int Digits { get; set; }

        [XmlAttribute]
        public string Unit { get; set; }

        /// <summary>Factor from the system's value to the data system's value.</summary>
        [XmlAttribute]
        public double SignalFactor { get; set; }
    }

    public class BooleanProperty : AcquityProperty
    {
        [XmlAttribute]
        public bool Value { get; set; }

        /// <summary>Names of false and true.</summary>
        [XmlArrayItem("Value")]
        public List<string> Values { get; set; }
    }

    public class ChannelConfig
    {
        [XmlAttribute]
        public string DisplayName { get; set; }

        /// <summary>Name of the channel at the system.</summary>
        [XmlAttribute]
        public string AcquityDisplayName { get; set; }

        [XmlAttribute]
        public AcquityChannelType Type { get; set; }

        [XmlAttribute]
        public bool NeedsIntegration { get; set; }

        /// <summary>Element of the device's method section that switches the channel on.</summary>
        [XmlAttribute]
        public string ChannelEnabledMethodElement { get; set; }

        public NumericProperty Signal { get; set; }

        public NumericProperty Wavelength { get; set; }

        public List<StringProperty> StringProperties { get; set; }

        public List<NumericProperty> NumericProperties { get; set; }

        public List<BooleanProperty> BooleanProperties { get; set; }
    }

    public class DeviceConfig
    {
        [XmlAttribute]
        public AcquityDeviceType DeviceType { get; set; }

        [XmlAttribute]
        public string InstrumentName { get; set; }

        [XmlAttribute]
        public string SystemName { get; set; }

        /// <summary>Module type at the system (e.g. ACQ-TUV); channel ids start with it.</summary>
        [XmlAttribute]
        public string TalrelorInstrumentType { get; set; }

        /// <summary>Element of the system method holding this module's section.</summary>
        [XmlAttribute]
        public string MethodNodeIdentifier { get; set; }

        public List<StringProperty> StringProperties { get; set; }

        public List<NumericProperty> NumericProperties { get; set; }

        public List<BooleanProperty> BooleanProperties { get; set; }

        public List<ChannelConfig> Channels { get; set; }

        [XmlArrayItem("Device", typeof(DeviceConfig))]
        [XmlArrayItem("Sampler", typeof(SamplerConfig))]
        [XmlArrayItem("Detector", typeof(DetectorConfig))]
        public List<DeviceConfig> SubModules { get; set; }
    }

    public class DetectorConfig : DeviceConfig
    {
        [XmlAttribute]
        public int NumberOfDiodes { get; set; }

        public List<ChannelConfig> Channels3D { get; set; }
    }

    public class InjectionInfo
    {
        public NumericProperty LoopSize { get; set; }

        public NumericProperty NeedleVolume { get; set; }
    }

    public class SamplerConfig : DeviceConfig
    {
        [XmlAttribute]
        public string ModuleIdentifier { get; set; }

        [XmlAttribute]
        public bool HasSampleOrganizer { get; set; }

        [XmlAttribute]
        public bool AllowUsersToChangeTrayType { get; set; }

        /// <summary>The plate types the sampler supports (XML as the system gives it).</summary>
        public string SupportedPlateTypes { get; set; }

        public InjectionInfo InjectInfo { get; set; }

        public PlateConfig PlateConfig { get; set; }
    }

    public class PlateConfig
    {
        public List<Plate> PlateDefinitions { get; set; }
    }

    /// <summary>A plate type (element PlateDef of the system's plate XML): rows and columns of vials, their spacing and the plate's size (mm).</summary>
    [XmlRoot("PlateDef")]
    public class Plate
    {
        public Plate()
        {
        }

        /// <summary>A copy of the type of the placed plate.</summary>
        public Plate(TalrelorPlate plate)
        {
            Plate type = plate.PlateDef ?? new Plate();
            PlateName = type.PlateName;
            Position = plate.GetPosition();
            Rows = type.Rows;
            Columns = type.Columns;
            Diameter = type.Diameter;
            RowSpacing = type.RowSpacing;
            ColumnSpacing = type.ColumnSpacing;
            XDimension = type.XDimension;
            YDimension = type.YDimension;
        }

        [XmlElement("Name")]
        public string PlateName { get; set; }

        public int Position { get; set; }

        public int Rows { get; set; }

        public int Columns { get; set; }

        public double Diameter { get; set; }

        public double RowSpacing { get; set; }

        public double ColumnSpacing { get; set; }

        public double XDimension { get; set; }

        public double YDimension { get; set; }
    }

    /// <summary>A plate placed in the sampler (element Plate of the plate setup: Position and PlateDef).</summary>
    [XmlRoot("Plate")]
    public class TalrelorPlate
    {
        public string Position { get; set; }

        public Plate PlateDef { get; set; }

        /// <summary>The position number (the digits of Position), or -1.</summary>
        public int GetPosition()
        {
            int position;
            string digits = Position == null ? string.Empty : System.Text.RegularExpressions.Regex.Match(Position, @"\d+").Value;
            return int.TryParse(digits, NumberStyles.Integer, CultureInfo.InvariantCulture, out position) ? position : -1;
        }
    }

    /// <summary>A channel the system acquires (from the active channels list).</summary>
    public class ChannelInfo
    {
        public string ChannelId { get; set; }

        public string AcquityDisplayName { get; set; }

        public AcquityDataType DataType { get; set; }

        public double SamplingRate { get; set; }

        public string YUnit { get; set; }

        public bool IsHandled { get; set; }
    }

    public enum AcquityDataType
    {
        Chromatogram2D,
        Spectrum2D,
        Spectrum3D
    }

    /// <summary>Channel settings from a method.</summary>
    public class ChannelProperties
    {
        public double? WaveLength1 { get; set; }

        public double? WaveLength2 { get; set; }

        public double? Resolution { get; set; }

        public string DataMode { get; set; }
    }

    public class ScanInfo
    {
        public int? ScanType { get; set; }

        public double? FixedWaveLength { get; set; }
    }

    /// <summary>What building a configuration from the system starts from.</summary>
    public class ParamtersForBuildingConfig
    {
        public string CmDefaultConfig { get; set; }

        public string CmCurrentConfig { get; set; }

        public string TalrelorConfig { get; set; }

        public string TalrelorStatus { get; set; }

        public string TalrelorPlateSetup { get; set; }
    }

    public enum Severity
    {
        Information,
        Warning,
        Error
    }

    public class Error
    {
        [XmlAttribute]
        public string Instrument { get; set; }

        [XmlAttribute]
        public Severity Severity { get; set; }

        [XmlAttribute]
        public string Time { get; set; }

        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot("Errors")]
    public class AcquityErrors
    {
        [XmlElement("Error")]
        public List<Error> Errors { get; set; }
    }

    public class TimeUnitMapping
    {
        [XmlAttribute]
        public string CmUnit { get; set; }

        /// <summary>The system's names of the unit, separated by semicolons.</summary>
        [XmlAttribute]
        public string TalrelorTimeUnits { get; set; }
    }

    public class SupportedTimeUnits
    {
        [XmlElement("TimeUnitMapping")]
        public List<TimeUnitMapping> TimeUnitMappings { get; set; }
    }

    public class TalrelorDeviceIdentificationList
    {
        public SupportedTimeUnits SupportedTimeUnits { get; set; }
    }
}
