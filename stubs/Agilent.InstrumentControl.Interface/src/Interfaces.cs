// Stands in for the instrument vendor's control framework interfaces (Agilent.InstrumentControl.Interface):
// only the members the instrument control driver calls. The simulated framework implements them.
using System;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.InstrumentControl.Interface
{
  public enum ConnectionStates { Offline, Online }
  public enum ErrorStates { Ok, Error }
  public enum ReadyStates { NotReady, Ready }
  public enum RunStates { Idle, Standby, RampingUpToStandby, Running, End, ErrorAbort, InterActiveRun }
  public enum RunMode { Sample, Analytical, Preparative, Micro }
  public enum InstrumentNotification { GeneralMessages, Configuration, Method, Pretreatment }
  public enum FullSequenceExecutionMode { NotSupported, Supported, Required }
  public enum SequenceModeEndReason { CompletedSuccessfully, Stopped }
  public enum SequenceValidationResult { Success, Warning, Error }
  public enum DataConsistency { Consistent, AutomaticResolutionRequired, ManualResolutionRecommended, ManualResolutionRequired }
  public enum ResourceResult { Ok, NotApplicable, Failed }
  public enum ScanPeakMode { Normal, PeakApex, PeakUpslope, PeakDownslope }
  public enum SpectrumType { Absorbance, Emission, Excitation }

  /// <summary>Raised by the framework when a call to the instrument fails.</summary>
  public class InstrumentControlException : Exception
  {
    public InstrumentControlException(string message) : base(message) { }
  }

  public class ConnectionStateEventArgs : EventArgs { public ConnectionStates State { get; set; } }
  public class ErrorStateEventArgs : EventArgs { public ErrorStates State { get; set; } }
  public class ReadyStateEventArgs : EventArgs { public ReadyStates State { get; set; } }
  public class RunStateEventArgs : EventArgs { public RunStates State { get; set; } }
  public class InstrumentNotificationEventArgs : EventArgs
  {
    public InstrumentNotification Notification { get; set; }
    public string NotificationXml { get; set; }
  }
  public class AdHocRunStartEventArgs : EventArgs { public IICRunID RunID { get; set; } }
  public class ControlAbortEventArgs : EventArgs { public IICRunID RunID { get; set; } }
  public class SequenceLineLockEventArgs : EventArgs { }
  public delegate void AdHocRunStartEventHandler(object sender, AdHocRunStartEventArgs e);
  public delegate void ControlAbortEventHandler(object sender, ControlAbortEventArgs e);
  public delegate void SequenceLineLockEventHandler(object sender, SequenceLineLockEventArgs e);

  // ---- services the driver hands to the framework
  /// <summary>Where the framework keeps its files and whom it works for.</summary>
  public interface IICDataService
  {
    string DataDirectory { get; }
    string UserInfo { get; }
    string InstrumentInfo { get; }
  }
  /// <summary>Takes the framework's log lines.</summary>
  public interface IICLoggingService
  {
    void Log(bool isError, string message);
  }

  // ---- configuration, method, pretreatment
  public interface IICDeviceInfo
  {
    string DeviceID { get; }
    string RoleID { get; }
    string RoleName { get; }
    int indexWithinRole { get; }
  }
  public interface IICDeviceDescription
  {
    string DeviceID { get; }
    string RoleID { get; }
    string RoleName { get; }
    int IndexWithinRole { get; }
    string ModuleType { get; }
    string SerialNumber { get; }
    string DisplayName { get; }
  }
  public interface IICSignalInfo
  {
    string ID { get; }
    string Name { get; }
    bool Acquire { get; }
    bool IsEquidistant { get; }
    bool IsIntegrable { get; }
    double SamplingFrequency { get; }
    IICDeviceInfo SignalSource { get; }
    double XAxisScaleFactor { get; }
    double YAxisScaleFactor { get; }
    string XAxisTitle { get; }
    string YAxisTitle { get; }
  }
  public interface IICSpectrumSignalInfo : IICSignalInfo
  {
    bool EnabledBackgroundSpectrum { get; }
    double FromWavelength { get; }
    double ToWavelength { get; }
    double Step { get; }
  }
  public interface IICMonitorSignalInfo
  {
    string ID { get; }
    string Name { get; }
    IICDeviceInfo SignalSource { get; }
    double XAxisScaleFactor { get; }
    double YAxisScaleFactor { get; }
  }
  public interface IICAnalyticalResultInfo
  {
    string ID { get; }
    string Name { get; }
    string Description { get; }
    bool Acquire { get; }
    IICDeviceInfo ResultSource { get; }
  }
  public interface IICResourceServices
  {
    IICResourcesProvider GetResourcesProvider(string deviceID);
  }
  public interface IICSoftConfigHandling
  {
    void UpdateConfiguration(string configuration);
  }
  public interface IICAuditTrail
  {
    IICAuditTrailResult GetAuditTrail(string oldXml, string newXml);
  }
  public interface IICAuditTrailResult
  {
    bool IsEmpty();
    string Format();
  }
  public interface IICConfig : IICResourceServices, IDisposable
  {
    string Configuration { get; set; }
    FullSequenceExecutionMode FullSequenceExecutionMode { get; }
    bool SupportsSoftConfiguration { get; }
    bool SupportsPretreatment { get; }
    bool SupportsFractionCollection { get; }
    IICDeviceDescription[] GetDeviceDescriptions();
    IICMonitorSignalInfo[] GetMonitorSignalInfos();
  }
  public interface IICInjector
  {
    string ID { get; }
    IICDeviceInfo Device { get; }
    void GetDefaultVolume(out double volume, out string unit);
    string GetDefaultInjectionLocation();
    bool IncrementInjectionLocation(string location, int increment, out string newLocation);
    bool ValidateInjectionLocation(string location, out string reason);
    bool ValidateInjectionVolume(double volume, string location, out string reason);
    bool IsOverlapMethod();
  }
  public interface IICFractionCollector
  {
    IICDeviceInfo Device { get; }
    string GetDefaultLocation();
    bool ValidateLocation(string location, out string error);
  }
  public interface IICMethod : IICResourceServices, IDisposable
  {
    string Configuration { get; set; }
    string Method { get; set; }
    string DefaultMethod { get; }
    string Status { get; set; }
    double Runtime { get; }
    IICInjector[] Injectors { get; }
    IICFractionCollector[] FractionCollectors { get; }
    void SetDataService(IICDataService dataService);
    IICSignalInfo[] GetChromSignalInfos();
    IICSignalInfo[] GetAuxSignalInfos();
    IICSpectrumSignalInfo[] GetSpectrumSignalInfos();
    IICAnalyticalResultInfo[] GetAnalyticalResultInfos();
    DataConsistency IsConsistent(string method, out string preferredMethod);
    string AutomaticallyResolve(string method);
  }
  public interface IICPretreatment : IICResourceServices, IDisposable
  {
    string Configuration { get; set; }
    string Pretreatment { get; set; }
    string DefaultPretreatment { get; }
    string Status { get; set; }
    DataConsistency IsConsistent(string pretreatment, out string preferredPretreatment);
    string AutomaticallyResolve(string pretreatment);
  }

  // ---- resources (settings of a device, described and valued)
  public interface IICResourcesProvider
  {
    IICResources[] GetResources();
    IICResources GetResources(string resourceID);
  }
  public interface IICResourceDescriptions
  {
    IICResourcePropertyDescription[] GetPropertyDescriptions();
  }
  public interface IICResourceResult
  {
    ResourceResult Result { get; }
    string Description { get; }
  }
  public interface IICResources
  {
    string ID { get; }
    IICResourceDescriptions Descriptions { get; }
    bool GetResourceProperty(string id, out IICResourcePropertyValueEditable property, out IICResourceResult result);
  }
  public interface IICResourcePropertyAccessMode { bool CanRead { get; } }
  public interface IICResourcePropertyFormattingInfo { }
  public interface IICResourcePropertyPrecision : IICResourcePropertyFormattingInfo { int DecimalPlaces { get; } }
  public interface IICResourcePropertyUnit : IICResourcePropertyFormattingInfo { string Unit { get; } }
  public interface IICResourcePropertyContraint { }
  public interface IICResourcePropertyLimit : IICResourcePropertyContraint { }
  public interface IICResourcePropertyLimitInt : IICResourcePropertyLimit { int MinValue { get; } int MaxValue { get; } }
  public interface IICResourcePropertyLimitDouble : IICResourcePropertyLimit { double MinValue { get; } double MaxValue { get; } }
  public interface IICNamedStringValue { string Value { get; } string DisplayName { get; } }
  public interface IICResourcePropertyPossibleValueListString : IICResourcePropertyContraint { IICNamedStringValue[] PossibleValues { get; } }
  public interface IICResourcePropertyDefault { IICResourcePropertyValue CreateDefaultValue(); }
  public interface IICResourcePropertyDescription
  {
    string ID { get; }
    string Name { get; }
    IICResourcePropertyAccessMode AccessMode { get; }
    IICResourcePropertyDefault Default { get; }
    IICResourcePropertyFormattingInfo[] FormattingInfos { get; }
    IICResourcePropertyContraint[] Constraints { get; }
  }
  public interface IICResourcePropertyDescriptionInt : IICResourcePropertyDescription { }
  public interface IICResourcePropertyDescriptionDouble : IICResourcePropertyDescription { }
  public interface IICResourcePropertyDescriptionBool : IICResourcePropertyDescription { }
  public interface IICResourcePropertyDescriptionString : IICResourcePropertyDescription { }
  public interface IICResourcePropertyDescriptionCollection : IICResourcePropertyDescription { IICResourcePropertyDescription[] Entries { get; } }
  public interface IICResourcePropertyValue { string ID { get; } }
  public interface IICResourcePropertyValueInt : IICResourcePropertyValue { int Value { get; } }
  public interface IICResourcePropertyValueDouble : IICResourcePropertyValue { double Value { get; } }
  public interface IICResourcePropertyValueBool : IICResourcePropertyValue { bool Value { get; } }
  public interface IICResourcePropertyValueString : IICResourcePropertyValue { string Value { get; } }
  public interface IICResourcePropertyValueCollection : IICResourcePropertyValue { IICResourcePropertyValue[] Entries { get; } }
  public interface IICResourcePropertyValueEditable : IICResourcePropertyValue { }
  public interface IICResourcePropertyValueIntEditable : IICResourcePropertyValueEditable { new int Value { get; set; } }
  public interface IICResourcePropertyValueDoubleEditable : IICResourcePropertyValueEditable { new double Value { get; set; } }
  public interface IICResourcePropertyValueBoolEditable : IICResourcePropertyValueEditable { new bool Value { get; set; } }
  public interface IICResourcePropertyValueStringEditable : IICResourcePropertyValueEditable { new string Value { get; set; } }
  public interface IICResourcePropertyValueCollectionEditable : IICResourcePropertyValueEditable { IICResourcePropertyValueEditable[] Entries { get; } }

  // ---- runs
  public interface IICRunID { string ID { get; } }
  public interface IICRunParameter { }
  public interface IICInitializeRunInfo { RunMode Mode { get; } }
  public interface IICInjection
  {
    string InjectionLocation { get; }
    double Volume { get; }
    bool VolumeSpecified { get; }
  }
  public interface IICInjectionInfo
  {
    string InjectorID { get; }
    IICInjection Injection { get; }
    IICInjection NextInjection { get; }
  }
  public interface IICInjectionInfo2
  {
    string InjectorID { get; }
    string DeviceID { get; }
    IICInjection Injection { get; }
    IICInjection NextInjection { get; }
  }
  public interface IICFractionCollectionInfo : IICRunParameter
  {
    string DeviceID { get; }
    string StartLocation { get; }
    bool StartLocationSpecified { get; }
  }
  public interface IICDetailedStateInfo
  {
    IICDeviceInfo DeviceInfo { get; }
    string[] ConnectionStateDescription { get; }
    string[] ErrorStateDescription { get; }
    string[] ReadyStateDescription { get; }
  }

  // ---- data
  public interface IICSignalData
  {
    IICRunID RunID { get; }
    string SignalID { get; }
    bool EndOfData { get; }
  }
  public interface IICXYSignalData : IICSignalData
  {
    double[] XData { get; }
    double[] YData { get; }
  }
  public interface IICMonitorSignalData
  {
    string SignalID { get; }
    double[] XData { get; }
    double[] YData { get; }
  }
  public interface IICSingleScanData
  {
    double MillisecondsSinceStartOfRun { get; }
    ScanPeakMode PeakMode { get; }
    double WavelengthStart { get; }
    double WavelengthStep { get; }
    double WavelengthTo { get; }
    double[] Data { get; }
  }
  public interface IICSpectrumData : IICSignalData
  {
    SpectrumType Type { get; }
    IICSingleScanData[] SpectraData { get; }
  }
  public interface IICAnalyticalSingleResultData { }
  public interface IICAnalyticalResultData
  {
    IICRunID RunID { get; }
    string AnalyticalResultID { get; }
    bool EndOfData { get; }
    IICAnalyticalSingleResultData[] AnalyticalResults { get; }
  }
  public interface IICPeakDetectorDescription
  {
    string ID { get; }
    string DeviceType { get; }
    string SerialNumber { get; }
  }
  public interface IICPeakDetectorInfo
  {
    bool IsUsed { get; }
    IICPeakDetectorDescription PeakDetectorDescription { get; }
  }
  public interface IICPeakDetectorFractionInfo
  {
    IICPeakDetectorDescription PeakDetector { get; }
    bool PeakDetected { get; }
    double DelayTime { get; }
  }
  public interface IICFractionCollectionResultInfo { IICPeakDetectorInfo[] PeakDetectorInfos { get; } }
  public interface IICFractionResultData : IICAnalyticalSingleResultData
  {
    int? FractionID { get; }
    string Location { get; }
    double Volume { get; }
    bool VolumeSpecified { get; }
    double StartTime { get; }
    double EndTime { get; }
    FractionTriggerReason StartReason { get; }
    FractionTriggerReason EndReason { get; }
    IICPeakDetectorFractionInfo[] PeakDetectorInfos { get; }
  }
  public interface IICKeyValueBase
  {
    string ID { get; }
    string Name { get; }
    string Unit { get; }
    bool UnitSpecified { get; }
  }
  public interface IICKeyValueInt : IICKeyValueBase { int Value { get; } }
  public interface IICKeyValueDouble : IICKeyValueBase { double Value { get; } }
  public interface IICKeyValueString : IICKeyValueBase { string Value { get; } }
  public interface IICKeyValueBoolean : IICKeyValueBase { bool Value { get; } }
  public interface IICRunDiagnosticData : IICAnalyticalSingleResultData { IICKeyValueBase[] Values { get; } }

  // ---- sequences
  public interface IICSampleEntryEditable
  {
    string ID { get; }
    int LineNumber { get; set; }
    IICInjectionInfo2 InjectionInfo { get; set; }
    string MethodID { get; set; }
    string PretreatmentID { get; set; }
    IICRunParameter[] RunParameters { get; set; }
  }
  public interface IICSampleListMethodSetEditable { string ID { get; } string Method { get; set; } }
  public interface IICSampleListPretreatmentSetEditable { string ID { get; } string Pretreatment { get; set; } }
  /// <summary>A list of samples with the methods and pretreatments they use.</summary>
  public interface IICSampleList
  {
    string Name { get; }
    IICSampleEntryEditable[] SampleEntries { get; }
  }
  public interface IICSequenceValidationError { string ErrorDescription { get; } }
  public interface IICSequenceValidationErrors { IICSequenceValidationError[] Errors { get; } }
  public interface IICSequence
  {
    void SetSequence(IICSampleList sampleList);
    SequenceValidationResult ValidateSequence(out IICSequenceValidationErrors errors);
  }

  // ---- auto configuration
  public interface IICNamedParameter { string Name { get; } string Value { get; set; } }
  public interface IICConnectionInfo { IICNamedParameter[] Parameters { get; } }
  public interface IICAutoConfigInfo { IICConnectionInfo ConnectionInfo { get; } }
  public interface IICAutoConfigInfoDescription { IICAutoConfigInfo GetDefaultValue(); }

  // ---- control of the instrument
  public interface IICControl : IICResourceServices, IICSoftConfigHandling, IDisposable
  {
    string Configuration { get; set; }
    event EventHandler<ConnectionStateEventArgs> ConnectionStateEvent;
    event EventHandler<ErrorStateEventArgs> ErrorStateEvent;
    event EventHandler<InstrumentNotificationEventArgs> InstrumentNotificationEvent;
    event EventHandler<ReadyStateEventArgs> ReadyStateEvent;
    event EventHandler<RunStateEventArgs> RunStateEvent;
    event AdHocRunStartEventHandler AdHocRunStart;
    event ControlAbortEventHandler ControlAbort;
    event SequenceLineLockEventHandler SequenceLineLocked;
    void SetLoggingService(IICLoggingService loggingService);
    void SetDataService(IICDataService dataService);
    void Initialize();
    void Terminate();
    void TurnOn();
    void TurnOff();
    void TurnOn(string deviceID);
    void TurnOff(string deviceID);
    string UploadStatus();
    string UploadMethod();
    string UploadPretreatment();
    void DoDirectControl(string command, out string response);
    IICDetailedStateInfo[] GetDetailedStateInfos();
    IICMonitorSignalData[] GetMonitorSignalData();
    IICXYSignalData[] GetChromSignalData();
    IICXYSignalData[] GetAuxSignalData();
    IICSpectrumData[] GetSpectrumSignalData();
    IICAnalyticalResultData[] GetAnalyticalResultData();
    IICRunID InitializeForRun(IICInitializeRunInfo runInfo);
    bool IsInitializedForRun();
    void DownloadMethod(string method, bool resolve);
    void DownloadPretreatment(string pretreatment);
    void SetRunParameter(IICRunParameter[] runParameters);
    void InitializeForInjection();
    bool IsReadyForInjection();
    void PerformInjection(IICInjectionInfo2[] injectionInfos);
    void PerformPretreatInjection(IICInjectionInfo2[] injectionInfos);
    void StartRun();
    void AbortRun();
    bool IsRunComplete();
    void StartFullSequenceMode();
    void DownloadSequence(IICSampleList sequence);
    void EndFullSequenceMode(SequenceModeEndReason reason);
    int RequestLockedSequenceLineNumber();
    void PerformPreSequencePhase();
    bool IsPerformedPreSequencePhase();
    void PerformPostSequencePhase();
    bool IsPerformedPostSequencePhase();
  }
}
