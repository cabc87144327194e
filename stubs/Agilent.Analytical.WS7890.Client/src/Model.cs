// Stands in for the GC's web-service client library: the method, status and configuration data
// the GC exchanges with a driver (only the parts the GC7890 driver touches).
using System;
using System.Xml.Serialization;

namespace Agilent.Analytical.WS7890.Client
{
  public enum OnOffState { Off = 0, On = 1, StateOFF = Off, StateON = On }
  public enum Readiness { On = 0, NotReady = 1, MethodReady = 2, MethodReadyWithFault = 3, Fault = 4 }
  public enum RunStateEnum { Idle = 0, Ready = 1, PreRun = 2, RUNNING = 3, PostRun = 4, End = 5 }
  public enum ALSStatusRunState { Idle = 0, Busy = 1, Fault = 2 }
  public enum EventNotificationEnum { None = 0, Warning = 1, Error = 2 }
  public enum PrivilegeLevel { Unknown = 0, User = 1, Owner = 2, Control = Owner }
  public enum KeyboardLockModeEnum { Unlock = 0, Lockit = 1 }
  public enum MakeupMode { Independent = 0, Combined = 1 }
  public enum EventType { V_SWON, V_GASPOSITION, SeptumPurgeFlow, PolarityState, DETECTOR_UTILITY, DETECTOR_MAKEUP, DETECTOR_AUXILIARY }
  public enum SignalSourceModuleID { None = 0, FRONT_OVEN = 1, BACK_OVEN = 2, AUX_1 = 3, AUX_2 = 4, FrontDetector = 10, BackDetector = 11, Aux1Detector = 12, Aux2Detector = 13 }
  public enum SignalSourceSubSystemID { None = 0, Detector_SSS = 1, SignalSubSystem = 2 }
  public enum SignalSourceSignalID { None = 0, MainSignal = 1 }
  public enum MethodGCDetectorSetpointsState { Unknown, DetectorOff, FIDGetReady, FIDGetReadyZero }
  public enum ThermalZoneState { Off, NotReady, Ready, Fault, Unknown }
  public enum DetectorSignalStatusEnum { Off, On, NotReady, Ready, Fault }
  public enum PneumaticState { Off, NotReady, Ready, Fault, Shutdown, Unknown, NotInstalled }
  public enum ColumnFlowModeEnum { None, Constant_flow, Constant_pressure, Programmed_FLOW, Programmed_pressure }
  public enum FPDDetectorState { Off, On }
  public enum TCDPolarity { Positive, Negative }
  public enum BarcodeStatusEnum { Valid, InvalidOrAbsent }
  public enum ALSInjModeEnum { Normal, Layer_2, Layer_3, LVI, PSSL, L2 = Layer_2, L3 = Layer_3 }
  /// <summary>Settings an inlet method takes.</summary>
  public static class Inlet_Method_Enums
  {
    public enum Mode { Split, Splitless, PulsedSplit, PulsedSplitless, Direct, SolventVent }
  }

  public enum InletType { SS, PTV, COC, VI, PP, Unknown }
  public enum ItemChoiceType1 { VialLocation, TurretLocation, ValveOrientation }

  /// <summary>Where the sample of the next injection comes from.</summary>
  public class StartRequestSampleSource
  {
    public ItemChoiceType1 ItemElementName { get; set; }
    public int Item { get; set; }
  }

  /// <summary>A column as the GC has it configured.</summary>
  public class GC_ColumnInfo
  {
    public PneumaticConnectionEnum InletConnection { get; set; }
    public PneumaticConnectionEnum OutletConnection { get; set; }
    public double NominalLength { get; set; }
    public double NominalDiameter { get; set; }
    public double FilmThickness { get; set; }
  }

  public class ValveInfo
  {
    public double LoopVolume { get; set; }
    public bool BCDInverted { get; set; }
    public double StepTime { get; set; }
  }

  public enum GasID { None, NotApplicable, H2, He, N2, Air, Hydrogen, Helium, Nitrogen, Argon, N2O, SynthAir, SynthGas, CarbonDioxide }

  public enum DeviceTypeID
  {
    Unknown, FID, FID1, FID2, FID_AIRSAVER, FID_TEST010, FID_TEST011, TCD, TCD_AIRSAVER, ECD, ECD_AIRSAVER,
    NCD, FPD, FPD2, DualPlaneFPD, InletSS_hp_p, InletSS_hp_p_FS, InletSS_hp_i, InletPTV_g, InletCOC,
    InletVI_agi_Smart1, ModuleAuxEPC,
  }

  public enum PneumaticConnectionEnum
  {
    INVALID = -2, Undefined = -1, none = 0, Front, Back, Inlet1, Inlet2, Detector1, Detector_FRONT, Detector_BACK,
    Detector_AUX1, GCMSInterface, InterfaceToBeFound, APC1_Aux1, AuxEpc1, AuxEpc2, AuxEpc3, AuxEpc4, AuxEpc5,
    AuxEpc6, AuxEpc7, AuxEpc8, AuxEpc9, valve5, valve6, valve_pressureSwitch1, valve_pressureSwitch2,
    valve_pressureSwitch3, valve_pressureSwitch4, valve_pressureSwitch5, valve_pressureSwitch6, switchedOut1,
    switchedOut2, switchedOut3, switchedOut4,
  }

  public enum NumberOfStops { None = 0, NumberOfStops_3 = 3, NumberOfStops_5 = 5, NumberOfStops_6 = 6, NumberOfStops_8 = 8, NumberOfStops_9 = 9 }

  /// <summary>A point in the GC's run clock.</summary>
  public class RunningTime
  {
    public uint Seconds { get; set; }
    public uint MicroSeconds { get; set; }
  }

  public class RampSpec
  {
    public double Rate { get; set; }
    public double Next { get; set; }
    public double HoldTime { get; set; }
  }

  /// <summary>A setpoint change the GC makes itself at a run time.</summary>
  public class RuntimeEvent
  {
    public EventType Type { get; set; }
    public int Position { get; set; }
    public double RunTime { get; set; }
    public double Value { get; set; }
    /// <summary>The message the GC shows for the event, if any.</summary>
    public string ModuleMsg { get; set; }
  }

  public class TemperatureProgram
  {
    public OnOffState State { get; set; }
    public double InitialValue { get; set; }
    public double InitialHoldTime { get; set; }
    public RampSpec[] Ramp { get; set; }
  }

  public class OvenSetpoints
  {
    public TemperatureProgram Temperature { get; set; } = new TemperatureProgram();
    public double EquilibrationTime { get; set; }
    public OnOffState UseCryo { get; set; }
    public OnOffState QuickCool { get; set; }
    public double Timeout { get; set; }
    public OnOffState TimeoutDetection { get; set; }
    public OnOffState FaultDetection { get; set; }
  }

  public class OvenMethod
  {
    public OvenSetpoints Setpoints { get; set; } = new OvenSetpoints();
  }

  public class DetectorSetpoints
  {
    public double FuelFlow { get; set; }
    public double UtilityFlow { get; set; }
    public double MakeupFlow { get; set; }
    public OnOffState Fuel { get; set; }
    public OnOffState Utility { get; set; }
    public OnOffState Makeup { get; set; }
    public double Temperature { get; set; }
    public OnOffState Flame { get; set; }
    public OnOffState Electronics { get; set; }
    public MethodGCDetectorSetpointsState State { get; set; }
  }

  public class DetectorMethod
  {
    public DetectorSetpoints Setpoints { get; set; } = new DetectorSetpoints();
  }

  /// <summary>The GC part of a method: oven, detectors and the run-time events.</summary>
  public class MethodGC
  {
    public OvenMethod Oven { get; set; } = new OvenMethod();
    public DetectorMethod[] Detector { get; set; } = new DetectorMethod[0];
    public RuntimeEvent[] VolatileRuntimeEvents { get; set; }
  }

  public class Method
  {
    public MethodGC GC { get; set; } = new MethodGC();
  }

  public class OvenStatus
  {
    public double? Actual { get; set; }
  }

  public class ThermalStatus
  {
    public double? Actual { get; set; }
  }

  /// <summary>The gases of a detector: actual flows and their states.</summary>
  public class DetectorEPCStatus
  {
    public double? Fuel_Actual { get; set; }
    public double? Utility_Actual { get; set; }
    public double? Makeup_Actual { get; set; }
    public PneumaticState Fuel { get; set; }
    public PneumaticState Utility { get; set; }
    public PneumaticState Makeup { get; set; }
  }

  public class DetectorStatus
  {
    public ThermalStatus Thermal { get; set; } = new ThermalStatus();
    public DetectorEPCStatus EPC { get; set; } = new DetectorEPCStatus();
    /// <summary>The detector signal now (pA).</summary>
    public double? Output { get; set; }
  }

  public class ALSStatus
  {
    public ALSStatusRunState RunState { get; set; }
    public int FailureCode { get; set; }
    public ALSStatusRunState FailureState { get; set; }
  }

  public class Status
  {
    public RunStateEnum RunState { get; set; }
    public Readiness Readiness { get; set; }
    public int FailureCode { get; set; }
    public EventNotificationEnum FailureState { get; set; }
    public RunningTime StartTime { get; set; }
    public OvenStatus Oven { get; set; } = new OvenStatus();
    public DetectorStatus[] Detector { get; set; } = new DetectorStatus[0];
    public ALSStatus ALS { get; set; } = new ALSStatus();
  }

  public class FWRevision
  {
    public string GCApplication { get; set; }
  }

  /// <summary>An injector tower of the sampler as the GC reports it.</summary>
  public class ALSInjectorInfo
  {
    public bool Present { get; set; }
    public bool Mounted { get; set; }
    public int TurretMaxSamples { get; set; }
    public bool CompatibleWithTray { get; set; }
    public string FirmwareRev { get; set; }
    public string Model { get; set; }
    public string ManufacturingID { get; set; }
  }

  public class ALSTrayInfo
  {
    public int Positions { get; set; }
    public bool Present { get; set; }
    public string ManufacturingID { get; set; }
  }

  public class ALSControllerInfo
  {
    public string FirmwareRev { get; set; }
    public string Model { get; set; }
  }

  public class ALSFixedConfiguration
  {
    public ALSInjectorInfo FrontInjector { get; set; }
    public ALSInjectorInfo BackInjector { get; set; }
    public ALSTrayInfo Tray { get; set; }
    public ALSControllerInfo Controller { get; set; }
  }

  public class FixedConfiguration
  {
    public FWRevision FWRevision { get; set; } = new FWRevision();
    public ALSFixedConfiguration ALS { get; set; } = new ALSFixedConfiguration();
  }

  public class OvenVariableConfiguration
  {
    public double MaximumTemperature { get; set; }
  }

  /// <summary>A detector's configured gases and flame lit offset.</summary>
  public class DetectorVariableConfiguration
  {
    public GasID FuelGas { get; set; }
    public GasID UtilityGas { get; set; }
    public GasID MakeupGas { get; set; }
    public double LitOffset { get; set; }
  }

  public class VariableConfiguration
  {
    public DetectorVariableConfiguration[] Detector { get; set; } = new DetectorVariableConfiguration[0];
    public OvenVariableConfiguration Oven { get; set; } = new OvenVariableConfiguration();
    public GC_ColumnInfo[] Column { get; set; } = new GC_ColumnInfo[0];
    public ValveInfo[] Valve { get; set; } = new ValveInfo[0];
  }

  public class GC_Configuration
  {
    public FixedConfiguration Fixed { get; set; } = new FixedConfiguration();
    public VariableConfiguration Variable { get; set; } = new VariableConfiguration();
    /// <summary>The GC's modules as a driver configuration (XML).</summary>
    public string DriverConfiguration { get; set; }
  }

  public class InstrumentID
  {
    public string SN { get; set; }
  }

  public class SignalSourceInfo
  {
    public SignalSourceModuleID P0 { get; set; }
    public SignalSourceSubSystemID P1 { get; set; }
    public SignalSourceSignalID P2 { get; set; }
    public uint P3 { get; set; }
  }

  public class SubscribeToDataRequestZeroInfo
  {
    public bool Zero { get; set; }
    public int[] ZeroAt { get; set; }
  }

  /// <summary>What a driver asks the GC to stream: a signal, where to, from when.</summary>
  public class SubscribeToDataRequest
  {
    public string TargetEndPoint { get; set; }
    public RunningTime RunStartTime { get; set; }
    public string SignalName { get; set; }
    public SignalSourceInfo SignalSource { get; set; }
    public RunningTime StartTime { get; set; }
    public uint TotalTime { get; set; }
    public bool TotalTimeSpecified { get; set; }
    public string Tag1 { get; set; }
    public string Tag2 { get; set; }
    public SubscribeToDataRequestZeroInfo ZeroInfo { get; set; }
  }

  public class DataNotificationData
  {
    [XmlText(DataType = "base64Binary")]
    public byte[] Value { get; set; }
  }

  /// <summary>One package of signal data the GC pushes to a driver: big-endian 64-bit samples.</summary>
  [XmlRoot("DataNotification", Namespace = DataNotification.SchemaNamespace)]
  public class DataNotification
  {
    public const string SchemaNamespace = "http://www.agilent.com/schemas/Analytical/Instrument/GC7890/2006/";

    [XmlAttribute] public string SignalName { get; set; }
    [XmlAttribute] public string SystemID { get; set; }
    [XmlAttribute] public string Tag1 { get; set; }
    [XmlAttribute] public string Tag2 { get; set; }
    [XmlAttribute] public int Frequency { get; set; }
    public SignalSourceInfo SignalSource { get; set; }
    public RunningTime DataStartTime { get; set; }
    public RunningTime RunStartTime { get; set; }
    public DataNotificationData Data { get; set; }
  }
}
