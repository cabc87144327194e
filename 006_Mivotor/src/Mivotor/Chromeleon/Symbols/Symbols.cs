using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Symbols
{
  /// <summary>
  /// How far a symbol or message shows in the audit trail; levels combine as flags.
  /// </summary>
  [Flags]
  public enum AuditLevel
  {
    None = 0,
    Off = None, AuditOff = None, AuditHide = None, NoAuditTrail = None, Silent = None, kAuditLevelNone = None,
    Message = 0x1,
    Informational = Message, Information = Message, Info = Message, Notification = Message, Event = Message,
    Ordinary = Message, Important = Message,
    Warning = 0x2,
    Caution = Warning, WarningLevel2 = Warning, kAuditLevelWarning = Warning,
    Error = 0x4,
    AuditLevelError = Error, ErrorLevel2 = Error, kAuditLevelError = Error, ApplicationError = Error,
    InternalError = Error, Exception = Error, ErrorCaption = Error,
    Abort = 0x8,
    ErrorCriticalLevel = Abort, Critical = Abort, Fatal = Abort, kAuditLevelCritical = Abort,
    Normal = 0x10,
    Audit = Normal, AuditTrail = Normal, DEFAULT = Normal, Aqua = Normal, Traceable = Normal,
    Expression = 0x20,
    Diagnostics = 0x40,
    InternalInfo = Diagnostics,
    Service = 0x80,
    Debug = 0x100,
    Debug3 = Debug, InternalDebug = Debug, Verbose = Debug, kAuditLevelMinor = Debug,
    StackTrace = 0x200,
    ApplicationReadOnly = 0x400,
    ApplicationUserModifiable = 0x800,
    AnyChange = 0x1000,
    OnValueChange = AnyChange, ContentChange = AnyChange,
    AnyChangeAudit = AnyChange | Normal,
    ChangeToShow = 0x2000,
    Checkpoint = 0x4000,
    GroupSeparator = 0x8000,
    Undefined = 0x10000,
    Unknown = Undefined, Otherwise = Undefined, Custom = Undefined,
    DirectUserAction = 0x20000,
    AuditLevelUserAction = DirectUserAction,
    Method = 0x40000,
    HardwareSettings = 0x80000,
    AuditLevelInstrument = HardwareSettings, Device = HardwareSettings,
    PressureSwitch = 0x100000,
    Security = 0x200000,
    SystemAccess = Security, SystemPrivilege = Security,
    Exclusive = 0x400000,
    Expert = 0x800000,
    Advanced = Expert,
    Metrological = 0x1000000,
    LogInstrumentPerformanceSetting = Metrological, LogInstrumentPerformanceData = Metrological,
    LogInstrumentData = 0x2000000,
    MassSpecStatus = LogInstrumentData, Daily = LogInstrumentData,
    ReportRegular = 0x4000000,
    SolutionReport = ReportRegular,
    ReportHigh = 0x8000000,
    ReportHighImmediately = ReportHigh, ReportImmediately = ReportHigh,
    Connection = 0x10000000,
    SequenceOrInstrument = Connection, CommandsAndStateChanges = Connection,
    AuditLevelCode = 0x20000000,
    kAuditLevelAll = -1,
    All = kAuditLevelAll,
    Always = kAuditLevelAll,
    CM_DebugAll = Debug,
    CM_Error = Error,
    CM_Invisible = None,
    CM_InvisibleReadOnly = ApplicationReadOnly,
    CM_Monitored = Normal,
    CM_Warning = Warning,
    Command = DirectUserAction,
    Core = Normal,
    Default = Normal,
    Full = kAuditLevelAll,
    GeneralStatus = Message,
    Ignore = None,
    InstrumentConfiguration = HardwareSettings,
    MethodSetup = Method,
    OwnershipChange = Security,
    RunLog = ReportRegular,
    ServiceAudit = Service,
    Suspended = None,
    Test = Diagnostics,
    Trace = Debug,
    TraceOnly = Debug,
    VendorTrace = Debug,
    error = Error,
    failure = Abort,
    warning = Warning,
  }

  /// <summary>
  /// Named entry of a symbol tree: devices, properties, commands and parameters.
  /// </summary>
  public interface ISymbol
  {
    string Name { get; }
    string HelpText { get; set; }
    AuditLevel AuditLevel { get; set; }
    ISymbol Owner { get; }
    /// <summary>Kept out of the symbol table the user sees (still usable by the driver).</summary>
    bool ExcludeFromSymbolTable { get; set; }
    /// <summary>Stores extra text with the symbol in the data of a run.</summary>
    void StoreAdditionalInformation(string information);
  }

  /// <summary>Value range and formatting of a property or parameter.</summary>
  public interface IType
  {
    string Unit { get; set; }
  }

  public interface ITypeInt : IType
  {
    /// <summary>The range; null when that side has no limit.</summary>
    int? Minimum { get; set; }
    int? Maximum { get; set; }
    void AddNamedValue(string name, int value);
    void AddNamedValue(string name, long value);
    INamedIntList NamedValues { get; }
    /// <summary>Only the named values are allowed, not the whole range.</summary>
    bool NamedValuesOnly { get; set; }
    /// <summary>The only values allowed within the range; null allows every value.</summary>
    int[] LegalValues { get; set; }
  }

  public interface INamedInt
  {
    string Name { get; }
    int Value { get; }
  }

  /// <summary>The named values of an int type, in the order they were added.</summary>
  public interface INamedIntList : IEnumerable<INamedInt>
  {
    int Count { get; }
    INamedInt this[int index] { get; }
    /// <summary>The named value of that name; throws when there is none.</summary>
    INamedInt this[string name] { get; }
    /// <summary>The named value of that name; null when there is none.</summary>
    INamedInt Find(string name);
    /// <summary>The named value with that value; null when there is none.</summary>
    INamedInt Find(int value);
  }

  public interface INamedDouble
  {
    string Name { get; }
    double Value { get; }
  }

  /// <summary>The named values of a double type, in the order they were added.</summary>
  public interface INamedDoubleList : IEnumerable<INamedDouble>
  {
    int Count { get; }
    INamedDouble this[int index] { get; }
  }

  public interface ITypeDouble : IType
  {
    /// <summary>The range; null when that side has no limit.</summary>
    double? Minimum { get; set; }
    double? Maximum { get; set; }
    int Digits { get; set; }
    void AddNamedValue(string name, double value);
    INamedDoubleList NamedValues { get; }
    /// <summary>The only values allowed within the range; null allows every value.</summary>
    double[] LegalValues { get; set; }
    /// <summary>Values outside LegalValues are refused, not only flagged.</summary>
    bool EnforceLegalValues { get; set; }
  }

  public interface ITypeString : IType
  {
    /// <summary>The longest text allowed.</summary>
    int Length { get; }
  }

  public interface IProperty : ISymbol
  {
    IDevice Device { get; }
    /// <summary>The type of the property's values (the same as DataType).</summary>
    IType ValueType { get; }
    bool Writeable { get; set; }
    IType DataType { get; }
    /// <summary>The device reports not ready as soon as a set of this property starts.</summary>
    bool ImmediateNotReady { get; set; }
    /// <summary>Writes the current value to the audit trail.</summary>
    void LogValue();
    event SetPropertyEventHandler OnSetProperty;
    event SetPropertyEventHandler OnPreflightSetProperty;
  }

  public interface IIntProperty : IProperty
  {
    int? Value { get; }
    new ITypeInt DataType { get; }
    void Update(int value);
    void Update(int? value);
  }

  public interface IDoubleProperty : IProperty
  {
    /// <summary>The property takes ramps (value changes over a time) in programs.</summary>
    bool RampSyntax { get; set; }
    double? Value { get; }
    new ITypeDouble DataType { get; }
    void Update(double value);
    void Update(double? value);
  }

  public interface IStringProperty : IProperty
  {
    string Value { get; }
    new ITypeString DataType { get; }
    void Update(string value);
  }

  public interface ICommand : ISymbol
  {
    IParameter AddParameter(string name, string helpText, IType type);
    IIntParameter AddParameter(string name, string helpText, ITypeInt type);
    IParameter FindParameter(string name);
    bool ImmediateNotReady { get; set; }
    IDevice Device { get; }
    event CommandEventHandler OnCommand;
    event CommandEventHandler OnPreflightCommand;
  }

  public interface IParameter : ISymbol
  {
    IType Type { get; }
    bool Required { get; set; }
  }

  public interface IIntParameter : IParameter
  {
  }

  /// <summary>A value given for a command parameter or assigned to a property in a program.</summary>
  public interface IParameterValue
  {
    IParameter Parameter { get; }
  }

  public interface IIntParameterValue : IParameterValue
  {
    int? Value { get; }
  }

  public interface IDoubleParameterValue : IParameterValue
  {
    double? Value { get; }
  }

  public interface IStringParameterValue : IParameterValue
  {
    string Value { get; }
  }

  public interface IPropertyValue
  {
    IProperty Property { get; }
  }

  public interface IIntPropertyValue : IPropertyValue
  {
    int? Value { get; }
  }

  public interface IDoublePropertyValue : IPropertyValue
  {
    double? Value { get; }
  }

  public interface IStringPropertyValue : IPropertyValue
  {
    string Value { get; }
  }

  /// <summary>Who may change a standard property; drivers cast it to the property's AuditLevel.</summary>
  public enum StandardPropertyUserLevel
  {
    UserWrite = AuditLevel.ApplicationUserModifiable,
  }

  /// <summary>Properties the host gives a fixed name and meaning.</summary>
  public enum StandardPropertyID
  {
    SerialNumber,
    Ready,
    RackLayoutDescription,
    Value,
    Limit,
    WarningLimit,
    Interval,
    WarningPeriod,
    GracePeriod,
    LastDate,
    Operator,
    ModelNo,
    Wavelength,
    HelpChannel,
    LowerPerformanceLimit,
    LowerPerformanceWarning,
    UpperPerformanceLimit,
    UpperPerformanceWarning,
    CalibrationCapability,
    CalibrationMinDeviation,
    CalibrationMinWarning,
    CalibrationMaxDeviation,
    CalibrationMaxWarning,
    AnalyticalFlowRate,
    ModuleType,
    TrayDescription,
    TrayLayout,
    kStdPropTrayDescription,
    ActualValue,
    DefaultGetValue,
    DefaultSetValue,
    DeviceReady,
    GcHeatLimit,
    IsController,
    MethodValue,
    Model,
    ModelNumber,
    Nominal,
    NominalProperty,
    Position,
    SampleName,
    SetPoint,
    Type,
    ValueProperty,
    VialPosition,
  }

  /// <summary>Commands the host gives a fixed name and meaning.</summary>
  public enum StandardCommandID
  {
    Reset,
    AcquisitionOn,
    AcquisitionOff,
  }

  /// <summary>Licensed features a driver may need.</summary>
  public enum LicenseFeature
  {
    Chromeleon_3D_Views,
    Chrom3D = Chromeleon_3D_Views,
  }

  /// <summary>The form of a gradient (a value ramp) in the audit trail.</summary>
  public enum GradientCurve
  {
    Linear,
  }

  /// <summary>Why a fraction (a tube) started or ended.</summary>
  public enum FractionTriggerReason
  {
    PeakDetector,
    StartFractionCollectionOnProgram,
    TimeBasedStart,
    TimeOrSoftware,
  }

  /// <summary>What one peak detector saw for a fraction.</summary>
  public class PeakDetectorFractionInfo
  {
    public string PeakDetectorDeviceName { get; set; }
    public bool PeakDetected { get; set; }
    public double DelayTime { get; set; }
  }

  /// <summary>How a photodiode array channel stores its spectra.</summary>
  public enum PDAWriteMode
  {
    SumOfProducts,
    DdkTransposeChangedData,
  }

  /// <summary>How a spectrum was measured.</summary>
  public enum DetectionPrinciple
  {
    Unknown,
    PhotoDiodeArray,
    Fluorescence,
    SpectralFluorescence,
  }

  /// <summary>A group of properties under one name (e.g. a calibration value with its limits).</summary>
  public interface IStruct : ISymbol
  {
    IIntProperty CreateProperty(string name, string helpText, ITypeInt type);
    IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble type);
    IStringProperty CreateProperty(string name, string helpText, ITypeString type);
    IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt type);
    IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble type);
    IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type);
    /// <summary>The property a plain assignment to the struct sets.</summary>
    IProperty DefaultSetProperty { get; set; }
    /// <summary>The property a plain read of the struct reads.</summary>
    IProperty DefaultGetProperty { get; set; }
  }

  public interface IDevice : ISymbol
  {
    IStruct CreateStruct(string name, string helpText);
    ICommand CreateStandardCommand(StandardCommandID id);
    /// <summary>An int property with the two named values 0 = falseName, 1 = trueName.</summary>
    IIntProperty CreateBooleanProperty(string name, string helpText, string falseName, string trueName);
    ISpectrumWriter CreateSpectrumWriter();
    void AuditSetProperty(RetentionTime time, AuditLevel level, string propertyName, int value);
    void AuditSetProperty(RetentionTime time, AuditLevel level, string propertyName, string value);
    void AuditSetProperty(RetentionTime time, AuditLevel level, string propertyName, double value, string unit, int digits);
    void AuditGradientStart(RetentionTime time, AuditLevel level, string propertyName, RetentionTime duration, double start, double end, string unit, int digits, GradientCurve curve);
    /// <summary>Records a collected fraction (a tube) in the data of the run.</summary>
    void WriteTubeInformation(int? fractionID, string fractionPosition, double? fractionVolume, double? maximumVolume,
      double? fractionStartTime, double? fractionEndTime, FractionTriggerReason fractionStartReason,
      FractionTriggerReason fractionEndReason, PeakDetectorFractionInfo[] peakDetectorInfos);
    void RegisterLicenseFeature(LicenseFeature feature);
    void UpdateAdditionalInformation(string information);
    event PreflightEventHandler OnPreflightBlobAdded;
    void SetOwner(IDevice owner);
    IIntProperty CreateProperty(string name, string helpText, ITypeInt type);
    IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble type);
    IStringProperty CreateProperty(string name, string helpText, ITypeString type);
    IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type);
    IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt type);
    IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble type);
    ICommand CreateCommand(string name, string helpText);
    IInjectHandler CreateInjectHandler(ITypeDouble volumeType, ITypeInt positionType);
    void AuditMessage(AuditLevel level, string text);
    /// <summary>Aborts the running sample with the given reason.</summary>
    void AbortSample(string reason);
    bool ImmediateNotReady { get; set; }
    /// <summary>While set, the host waits up to TerminationTimeout seconds for the device before it ends a batch.</summary>
    bool DelayTermination { get; set; }
    int TerminationTimeout { get; set; }

    event PreflightEventHandler OnPreflightBegin;
    event PreflightEventHandler OnPreflightLatch;
    event PreflightEventHandler OnPreflightSync;
    event PreflightEventHandler OnPreflightEnd;
    event PreflightEventHandler OnTransferPreflightToRun;
    event BroadcastEventHandler OnBroadcast;
    event BroadcastEventHandler OnPreflightBroadcast;
    event BatchPreflightEventHandler OnBatchPreflightBegin;
    event SamplePreflightEventHandler OnBatchPreflightSample;
    event BatchEntryPreflightEventHandler OnBatchPreflightStandAloneProgram;
    event BatchEntryPreflightEventHandler OnBatchPreflightEmergencyProgram;
    event BatchEntryPreflightEventHandler OnBatchPreflightPowerFailureProgram;
    event BatchPreflightEventHandler OnBatchPreflightEnd;
    event SequencePreflightEventHandler OnSequenceStart;
    event SequenceChangeEventHandler OnSequenceChange;
    event SequencePreflightEventHandler OnSequenceEnd;
  }

  /// <summary>A device that delivers a signal (chromatogram data).</summary>
  public interface IChannel : IDevice
  {
    bool NeedsIntegration { get; set; }
    /// <summary>What the signal measures, e.g. "conductivity".</summary>
    string PhysicalQuantity { get; set; }
    void AddPropertyToChannelInfo(IProperty property);
    void CreateNoiseDriftCalculator(double noiseInterval, double noiseSegments, double driftInterval, double driftSegments,
      int minimumPoints, double factor, double maximumTime, int mode);
    IProperty SignalProperty { get; }
    IIntProperty AcquisitionStateProperty { get; }
    IDoubleProperty SignalFactorProperty { get; }
    IDoubleProperty StepProperty { get; }
    IDoubleProperty MaxAutoStepProperty { get; }
    IIntProperty AverageProperty { get; }
    IIntProperty TimeStepDivisorProperty { get; }
    IIntProperty TimeStepFactorProperty { get; }
    ICommand AcquisitionOnCommand { get; }
    ICommand AcquisitionOffCommand { get; }
    event DataFinishedEventHandler OnDataFinished;
    void UpdateData(int firstIndex, int[] data);
    void UpdateData(DataPoint point);
    /// <summary>Data points with their own time stamps.</summary>
    void UpdateDataEx(DataPointInt64 point);
    void UpdateDataEx(DataPointInt64[] points);
    void UpdateDataEx(DataPointEx[] points);
    void NoMoreData();
  }

  /// <summary>The values of a channel's AcquisitionStateProperty. Drivers name some states in several ways.</summary>
  public enum AcquisitionState
  {
    Off = 0,
    off = Off,
    /// <summary>Acquisition asked for, not yet started.</summary>
    Pending = 1,
    pending = Pending, starting = Pending,
    Acquiring = 2,
    running = Acquiring, On = Acquiring,
    CancelPending = 3,
    FinishPending = 4,
    /// <summary>Acquisition over, data still being processed.</summary>
    Busy = 5,
    Downloaded = 6,
  }

  /// <summary>A data point: retention (a time stamp) and a raw value.</summary>
  public struct DataPoint
  {
    public DataPoint(int retention, int data)
    {
      Retention = retention;
      Data = data;
    }

    public int Retention { get; }
    public int Data { get; }
  }

  /// <summary>A data point: time in microseconds and a raw value.</summary>
  public struct DataPointInt64
  {
    public DataPointInt64(long time, long data)
    {
      Time = time;
      Data = data;
    }

    public long Time { get; }
    public long Data { get; }
  }

  /// <summary>A data point: retention in milliseconds and a value.</summary>
  public struct DataPointEx
  {
    public DataPointEx(double retention, double data)
    {
      Retention = retention;
      Data = data;
    }

    public double Retention { get; }
    public double Data { get; }
  }

  /// <summary>A device shared by two timebases (CreateGCDualDevice).</summary>
  public interface IGCDualDevice : IDevice
  {
    /// <summary>The property that says whether the two timebases share the device.</summary>
    IIntProperty SharableProperty { get; }
  }

  /// <summary>How far a symbol's value lives in the instrument (cast to AuditLevel by drivers).</summary>
  [Flags]
  public enum VolatilityLevel
  {
    VolatileConfigInCtl = 0x1,
    VolatileMethodInCtl = 0x2,
    VolatileResultInCtl = 0x4,
  }

  /// <summary>Attribute ids with a fixed meaning for every symbol.</summary>
  public static class AttributeFlags
  {
    public const short LabSolutionsOnly = 1;
  }

  /// <summary>A channel that also delivers spectra (a photodiode array).</summary>
  public interface IPDAChannel : IChannel
  {
    IDoubleProperty MinimumWavelengthProperty { get; }
    IDoubleProperty MaximumWavelengthProperty { get; }
    IDoubleProperty BunchWidthProperty { get; }
    IDoubleProperty ReferenceWavelengthProperty { get; }
    IDoubleProperty ReferenceBandwidthProperty { get; }
    /// <summary>The raw value of one absorbance unit.</summary>
    double OneAU { get; }
    PDAPreferredReadMode PreferredReadMode { get; set; }
    /// <summary>One spectrum (all diodes) at the time stamp; autozero marks it as the new zero line.</summary>
    void UpdateData(bool autozero, int timestamp, int[] data);
  }

  /// <summary>How the host reads a photodiode array channel's spectra back.</summary>
  public enum PDAPreferredReadMode
  {
    DdkTransposeChangedData,
  }

  /// <summary>Special entries of a spectrum's metadata.</summary>
  public enum SpectrumMetaDataSpecialValues
  {
    ExcitationWavelength,
    EmissionWavelength,
  }

  /// <summary>One metadata entry of a spectrum: an id, a value and the digits it is shown with.</summary>
  public class SpectrumMetaDataGeneric
  {
    public SpectrumMetaDataGeneric(SpectrumMetaDataSpecialValues id, double value, int digits)
    {
      ID = id;
      Value = value;
      Digits = digits;
    }

    public SpectrumMetaDataSpecialValues ID { get; }
    public double Value { get; }
    public int Digits { get; }
  }

  /// <summary>Takes the spectra a detector delivers: set the fields, then Save one spectrum.</summary>
  public interface ISpectrumWriter
  {
    string Name { get; set; }
    string Comment { get; set; }
    string Unit { get; set; }
    string SpectralFieldName { get; set; }
    RetentionTime Retention { get; set; }
    int[] DataPoints { get; set; }
    double SignalFactor { get; set; }
    /// <summary>Wavelengths in 1/10 nm.</summary>
    int WavelengthMinimum { get; set; }
    int WavelengthMaximum { get; set; }
    bool IsContinuousAcq { get; set; }
    DetectionPrinciple DetectionPrinciple { get; set; }
    void Save();
    void CleanMetaDataList();
    void SetMetaDataEntry(SpectrumMetaDataGeneric entry);
    /// <summary>Starts a new series of spectra (a new serial number).</summary>
    void UpdateSerialNo();
    void NoMoreData();
  }

  /// <summary>The properties and command of an injector: position, volume, inject.</summary>
  public interface IInjectHandler
  {
    IIntProperty PositionProperty { get; }
    IDoubleProperty VolumeProperty { get; }
    ICommand InjectCommand { get; }
    void NotifyInjectResponse();
    /// <summary>Tells the host the vial was missing, so the injection is skipped.</summary>
    void NotifyMissingVial(string message);
    void UpdateDataTypes(ITypeDouble volumeType, ITypeInt positionType);
    IRackLayoutDescriptionBuilder CreateRackLayoutDescriptionBuilder();
  }
}
