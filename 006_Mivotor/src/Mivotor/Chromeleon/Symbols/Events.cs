/*
 * Defines what a driver is handed while the host checks and runs programs: a retention time value,
 * the broadcast events, the step interfaces of a program, the run context, and the event argument
 * classes with their delegates for property, command, preflight, broadcast, batch and sequence
 * events. Each argument class takes its values in the constructor and keeps them in readonly
 * fields. CompareProgramEventHandlerArgs is the exception: its IsEqual is settable, so a handler
 * writes its answer back into the arguments it received. RetentionTime, IRunContext and Broadcast
 * appear in most of the other types, tying every event to a run and a point on its time axis.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Symbols
{
  /// <summary>A time on the retention axis of a run.</summary>
  public class RetentionTime
  {
    /// <summary>The raw value that marks a time as not valid.</summary>
    public const int InvalidValue = int.MinValue;

    /// <summary>
    /// Only the int constructor fills both m_Minutes and m_HundredthSeconds. The double constructor
    /// leaves m_HundredthSeconds at 0, so HundredthSeconds reads 0 for a time built from minutes.
    /// </summary>
    private readonly double m_Minutes;
    private readonly int m_HundredthSeconds;
    private readonly bool m_Initial;

    /// <summary>
    /// Leaves every field at its default: 0 minutes, 0 hundredths, Initial false.
    /// </summary>
    public RetentionTime()
    {
    }

    public RetentionTime(double minutes)
    {
      m_Minutes = minutes;
    }

    /// <summary>A time given in 1/100 s steps (the program grid).</summary>
    public RetentionTime(int hundredthSeconds)
    {
      m_HundredthSeconds = hundredthSeconds;
      // A minute has 100 × 60 = 6000 hundredths of a second, and the 6000.0 divisor makes this a
      // floating-point division. For example, 9000 gives 1.5 minutes, where integer division would
      // have given 1.
      m_Minutes = hundredthSeconds / 6000.0;
    }

    public double Minutes
    {
      get { return m_Minutes; }
    }

    public int HundredthSeconds
    {
      get { return m_HundredthSeconds; }
    }

    /// <summary>
    /// Minutes and HundredthSeconds stay 0 here, so an initial time reads like time zero. Only
    /// Initial tells the two apart.
    /// </summary>
    private RetentionTime(bool initial)
    {
      m_Initial = initial;
    }

    /// <summary>The time before a program starts (its initial values).</summary>
    public static RetentionTime InitialTime
    {
      // Each read builds a new instance, so two InitialTime values never compare equal by
      // reference; test Initial instead.
      get { return new RetentionTime(true); }
    }

    public bool Initial
    {
      get { return m_Initial; }
    }
  }

  /// <summary>Events the host sends to every device during runs and batches.</summary>
  public enum Broadcast
  {
    /// <summary>
    /// Members take implicit values from 0 in declaration order (Inject 0, StartRun 1, ForceInject
    /// 2). Inserting or reordering a member therefore shifts the numeric value of every later one.
    /// </summary>
    Inject,
    StartRun,
    ForceInject,
    ReceiverMode,
    OpenValve,
    LoadValveClosed,
    LoadValveOpen,
    InjValveClosed,
    InjValveOpened,
    Sample,
    WaitInjectA2D,
    WaitingForInject,
    InjectionResponse,
    RetentionZero,
    AbortRun,
    AbortInject,
    ClockStop,
    StopCurrent,
    StopRun,
    Idle,
    HomeReceiver,
    StartStatusMethod,
    StartRunControl,
    EndRunControl,
    SequenceStarting,
    SequenceEnded,
    BatchEnded,
    CurrentSampleAborted,
    AbortError,
    BatchStopRequestImmediately,
    SequenceStarted,
    SequenceStopped,
    Abort,
    AcquisitionPowerFailureReady,
    AutoBlank,
    BroadcastDetectorModeSwitchOn,
    BroadcastKineticModeSwitchOn,
    BroadcastScanModeSwitchOn,
    BroadcastStopScanMode,
    CancelRun,
    DirectControlResponse,
    DownloadTimeProgram,
    EndOfPreflight,
    EndOfRun,
    Equilibrate,
    Fractionate,
    HardwareError,
    Hold,
    InjectBlank,
    IntegratorCritical,
    Load,
    NonFatalInstrumentError,
    NonRelevantProgramError,
    Pause,
    PreUploadStart,
    Preflight,
    PreflightEnd,
    PrepareRun,
    QuitControl,
    ReadyToEquilibrate,
    Reload,
    RestartFlowExecuted,
    RunCompleted,
    RunFailed,
    RunStop,
    SequenceError,
    SetUpRun,
    ShutdownRequested,
    Start,
    Stop,
    StopAfterSample,
    StopAfterTime,
    StopFlowExecuted,
    StopPump,
    SuspendedMode,
    Synchronous,
    UploadTimeProgram,
    kBroadcastNoResponse,
    /// <summary>
    /// C# names are case-sensitive, so run and Run further down are two distinct members with
    /// different values.
    /// </summary>
    run,
    Continue,
    ControlLoop,
    ControlValve,
    InjectA,
    Prepare,
    Prerun,
    Relative,
    RelativeAudit,
    RetentionZeroCrossed,
    Run,
    RunResuming,
    RunStarting,
    SingleSignOn,
    StandardRun,
    StartPropertyRampWithAbsoluteValues,
    StartPropertyRampWithRelativeValues,
    StopFlow,
  }

  /// <summary>One step of a program (instrument method) as a preflight sees it.</summary>
  public interface IStep
  {
    /// <summary>
    /// The point on the run's time axis at which the step applies.
    /// </summary>
    RetentionTime Retention { get; }
  }

  public interface IProgramStep : IStep
  {
  }

  public interface ICommandStep : IProgramStep
  {
    ICommand Command { get; }
    /// <summary>
    /// Looks up the value the step gives for one parameter of Command.
    /// </summary>
    IParameterValue ParameterValue(IParameter parameter);
  }

  public interface IPropertyAssignmentStep : IProgramStep
  {
    IProperty Property { get; }
    IPropertyValue Value { get; }
  }

  /// <summary>A step that moves a property from a start to an end value over a duration.</summary>
  public interface IRampStep : IProgramStep
  {
    IPropertyValue StartValue { get; }
    IPropertyValue EndValue { get; }
    /// <summary>
    /// How long the move from StartValue to EndValue takes.
    /// </summary>
    RetentionTime Duration { get; }
  }

  /// <summary>How a command parameter got its value in a program.</summary>
  public enum CommandParameterValueType
  {
    /// <summary>
    /// The only member is 1, so default(CommandParameterValueType), which is 0, is not a named
    /// member.
    /// </summary>
    Assigned = 1,
  }

  /// <summary>A step that sends a broadcast to all devices.</summary>
  public interface IBroadcastStep : IProgramStep
  {
    Broadcast Broadcast { get; }
  }

  /// <summary>A step that waits until all devices of the program reach it.</summary>
  public interface ISyncStep : IProgramStep
  {
  }

  /// <summary>A step that fixes the current values of the program's devices.</summary>
  public interface ILatchStep : IProgramStep
  {
  }

  /// <summary>
  /// Enumerable and also indexed by position from 0 to Count - 1.
  /// </summary>
  public interface IProgramSteps : IEnumerable<IProgramStep>
  {
    int Count { get; }
    IProgramStep this[int index] { get; }
  }

  /// <summary>The rights of the user a run is made for.</summary>
  public interface IUserInfo
  {
    string Name { get; }
    bool MayChangePerformanceLimit { get; }
    bool MayApproveQualification { get; }
    bool MayChangeQualificationInterval { get; }
    bool MayOverrideQualification { get; }
  }

  /// <summary>The state of a device when a program starts.</summary>
  public interface IPrecondition
  {
    IPropertyValue PropertyValue(IProperty property);
  }

  /// <summary>What a call is done for: checking a program, or running it (manual or sample).</summary>
  public interface IRunContext
  {
    /// <summary>
    /// Each flag answers one question about why the call is being made; a handler tests the ones it
    /// cares about.
    /// </summary>
    bool IsSemanticCheck { get; }
    bool IsReadyCheck { get; }
    bool IsExecution { get; }
    bool IsManual { get; }
    bool IsSample { get; }
    bool IsPreExecCheck { get; }
    bool IsStandAlone { get; }
    bool IsEmergency { get; }
    bool IsPowerFailure { get; }
    /// <summary>
    /// The only settable member shown, so a handler can attach its own object to the context and
    /// find it again on later calls.
    /// </summary>
    object CustomData { get; set; }
    /// <summary>The timebases (instrument map bits) the program runs on.</summary>
    long InstrumentID { get; }
    IProgramSteps ProgramSteps { get; }
    /// <summary>The length of the program.</summary>
    RetentionTime ProgramTime { get; }
    IUserInfo UserInfo { get; }
    /// <summary>
    /// The state the given device must be in when the program starts.
    /// </summary>
    IPrecondition Precondition(IDevice device);
    /// <summary>Keyed data blocks (Implementation.BlobFE) handed to the run.</summary>
    System.Collections.ArrayList BlobData { get; }
  }

  /// <summary>
  /// Base of the typed variants below. It holds the property being set, the context of the call and
  /// the time within the run.
  /// </summary>
  public class SetPropertyEventArgs : EventArgs
  {
    private readonly IProperty m_Property;
    private readonly IRunContext m_RunContext;
    private readonly RetentionTime m_RetentionTime;

    public SetPropertyEventArgs(IProperty property, IRunContext runContext, RetentionTime retentionTime)
    {
      m_Property = property;
      m_RunContext = runContext;
      m_RetentionTime = retentionTime;
    }

    public IProperty Property { get { return m_Property; } }
    public IRunContext RunContext { get { return m_RunContext; } }
    public RetentionTime RetentionTime { get { return m_RetentionTime; } }
  }

  public class SetIntPropertyEventArgs : SetPropertyEventArgs
  {
    /// <summary>
    /// Nullable, so null can be passed as the new value.
    /// </summary>
    private readonly int? m_NewValue;

    public SetIntPropertyEventArgs(IIntProperty property, int? newValue, IRunContext runContext, RetentionTime retentionTime)
      : base(property, runContext, retentionTime)
    {
      m_NewValue = newValue;
    }

    public int? NewValue { get { return m_NewValue; } }
    /// <summary>
    /// Hides the base Property with a typed view. The cast cannot fail for objects built by this
    /// class, because the constructor only accepts an IIntProperty.
    /// </summary>
    public new IIntProperty Property { get { return (IIntProperty)base.Property; } }
  }

  public class SetDoublePropertyEventArgs : SetPropertyEventArgs
  {
    private readonly double? m_NewValue;

    public SetDoublePropertyEventArgs(IDoubleProperty property, double? newValue, IRunContext runContext, RetentionTime retentionTime)
      : base(property, runContext, retentionTime)
    {
      m_NewValue = newValue;
    }

    public double? NewValue { get { return m_NewValue; } }
    /// <summary>
    /// The same typed view as the int variant; the constructor accepts only an IDoubleProperty, so
    /// the cast holds.
    /// </summary>
    public new IDoubleProperty Property { get { return (IDoubleProperty)base.Property; } }
  }

  public class SetStringPropertyEventArgs : SetPropertyEventArgs
  {
    private readonly string m_NewValue;

    public SetStringPropertyEventArgs(IStringProperty property, string newValue, IRunContext runContext, RetentionTime retentionTime)
      : base(property, runContext, retentionTime)
    {
      m_NewValue = newValue;
    }

    public string NewValue { get { return m_NewValue; } }
    /// <summary>
    /// The same typed view again; the constructor accepts only an IStringProperty.
    /// </summary>
    public new IStringProperty Property { get { return (IStringProperty)base.Property; } }
  }

  public delegate void SetPropertyEventHandler(SetPropertyEventArgs args);

  public class CommandEventArgs : EventArgs
  {
    private readonly ICommand m_Command;
    private readonly IRunContext m_RunContext;
    private readonly RetentionTime m_RetentionTime;
    private readonly IList<IParameterValue> m_ParameterValues;

    public CommandEventArgs(ICommand command, IList<IParameterValue> parameterValues, IRunContext runContext, RetentionTime retentionTime)
    {
      m_Command = command;
      // A null list is replaced by an empty one, so ParameterValue can loop without a null check
      // and simply returns null. A non-null list is kept by reference, so later changes the caller
      // makes to it show through here.
      m_ParameterValues = parameterValues ?? new List<IParameterValue>();
      m_RunContext = runContext;
      m_RetentionTime = retentionTime;
    }

    public ICommand Command { get { return m_Command; } }
    public IRunContext RunContext { get { return m_RunContext; } }
    public RetentionTime RetentionTime { get { return m_RetentionTime; } }

    /// <summary>The value given for a parameter, or null when the call left it out.</summary>
    public IParameterValue ParameterValue(IParameter parameter)
    {
      // A linear search that compares with == on the interface type, which is reference equality:
      // a match needs the very same IParameter object. With duplicates, the first in list order
      // wins.
      foreach (IParameterValue value in m_ParameterValues)
      {
        if (value.Parameter == parameter)
          return value;
      }
      return null;
    }
  }

  public delegate void CommandEventHandler(CommandEventArgs args);

  public class PreflightEventArgs : EventArgs
  {
    private readonly IRunContext m_RunContext;

    public PreflightEventArgs(IRunContext runContext)
    {
      m_RunContext = runContext;
    }

    public IRunContext RunContext { get { return m_RunContext; } }
  }

  public delegate void PreflightEventHandler(PreflightEventArgs args);

  public class BroadcastEventArgs : EventArgs
  {
    private readonly Broadcast m_Broadcast;
    private readonly IRunContext m_RunContext;

    /// <summary>
    /// Carries which broadcast was sent and the run it belongs to.
    /// </summary>
    public BroadcastEventArgs(Broadcast broadcast, IRunContext runContext)
    {
      m_Broadcast = broadcast;
      m_RunContext = runContext;
    }

    public Broadcast Broadcast { get { return m_Broadcast; } }
    public IRunContext RunContext { get { return m_RunContext; } }
  }

  public delegate void BroadcastEventHandler(BroadcastEventArgs args);

  /// <summary>One entry (sample or extra program) of a batch.</summary>
  public interface IBatchEntryPreflight
  {
    IRunContext RunContext { get; }
  }

  public interface IBatchEntryPreflightList : IEnumerable<IBatchEntryPreflight>
  {
    int Count { get; }
    IBatchEntryPreflight this[int index] { get; }
  }

  /// <summary>The batch (queue of samples) a preflight runs for.</summary>
  public interface IBatchPreflight
  {
    /// <summary>
    /// Settable by the handler, like CustomData.
    /// </summary>
    bool UpdatesWanted { get; set; }
    object CustomData { get; set; }
    IBatchEntryPreflightList Entries { get; }
    /// <summary>
    /// The separate programs the batch keeps for emergency and power failure, next to the regular
    /// Entries.
    /// </summary>
    IBatchEntryPreflight EmergencyProgramPreflight { get; }
    IBatchEntryPreflight PowerFailureProgramPreflight { get; }
  }

  public class BatchPreflightEventArgs : EventArgs
  {
    private readonly IBatchPreflight m_BatchPreflight;

    public BatchPreflightEventArgs(IBatchPreflight batchPreflight)
    {
      m_BatchPreflight = batchPreflight;
    }

    public IBatchPreflight BatchPreflight { get { return m_BatchPreflight; } }
  }

  public delegate void BatchPreflightEventHandler(BatchPreflightEventArgs args);

  /// <summary>A sample of a sequence.</summary>
  public interface ISamplePreflight : IBatchEntryPreflight
  {
    string ID { get; }
    string Name { get; }
    string LocalUrl { get; }
    int Number { get; }
    string Position { get; }
    double InjectVolume { get; }
    /// <summary>
    /// Chooses among the three SampleType members declared below.
    /// </summary>
    SampleType SampleType { get; }
  }

  public enum SampleType
  {
    /// <summary>
    /// Implicit values: AnalysisSample 0, Blank 1, BlankSample 2.
    /// </summary>
    AnalysisSample,
    Blank,
    BlankSample,
  }

  public interface ISamplePreflightList : IEnumerable<ISamplePreflight>
  {
    int Count { get; }
    ISamplePreflight this[int index] { get; }
  }

  /// <summary>
  /// Adds one sample to the batch arguments. Because it derives from BatchPreflightEventArgs, it
  /// can be passed wherever those are expected.
  /// </summary>
  public class SamplePreflightEventArgs : BatchPreflightEventArgs
  {
    private readonly ISamplePreflight m_SamplePreflight;

    public SamplePreflightEventArgs(IBatchPreflight batchPreflight, ISamplePreflight samplePreflight)
      : base(batchPreflight)
    {
      m_SamplePreflight = samplePreflight;
    }

    public ISamplePreflight SamplePreflight { get { return m_SamplePreflight; } }
  }

  public delegate void SamplePreflightEventHandler(SamplePreflightEventArgs args);

  /// <summary>A program the batch runs outside the samples (stand-alone, emergency, power failure).</summary>
  public class BatchEntryPreflightEventArgs : EventArgs
  {
    /// <summary>
    /// Holds a single entry, such as a stand-alone, emergency or power-failure program.
    /// </summary>
    private readonly IBatchEntryPreflight m_BatchEntryPreflight;

    public BatchEntryPreflightEventArgs(IBatchEntryPreflight batchEntryPreflight)
    {
      m_BatchEntryPreflight = batchEntryPreflight;
    }

    public IBatchEntryPreflight BatchEntryPreflight { get { return m_BatchEntryPreflight; } }
  }

  public delegate void BatchEntryPreflightEventHandler(BatchEntryPreflightEventArgs args);

  /// <summary>The timebases of a device shared by two (front and back).</summary>
  public static class Timebase
  {
    /// <summary>
    /// These numbers are passed to CompareProgramEventHandlerArgs.RunContext, which subtracts one
    /// to get an array index.
    /// </summary>
    public const int Front = 1;
    public const int Back = 2;
  }

  /// <summary>
  /// The programs of the two timebases of a shared device; the handler says whether they are
  /// equal enough to run together.
  /// </summary>
  public class CompareProgramEventHandlerArgs : EventArgs
  {
    private readonly IRunContext[] m_RunContexts;

    public CompareProgramEventHandlerArgs(IRunContext front, IRunContext back)
    {
      // Index 0 holds the front program and index 1 the back program, matching Timebase.Front - 1
      // and Timebase.Back - 1.
      m_RunContexts = new[] { front, back };
    }

    /// <summary>The program of a timebase (Timebase.Front or Timebase.Back).</summary>
    public IRunContext RunContext(int timebase)
    {
      // Front (1) maps to index 0 and Back (2) to index 1. Any other value, such as 0, which gives
      // index -1, throws IndexOutOfRangeException.
      return m_RunContexts[timebase - 1];
    }

    /// <summary>
    /// Starts as false, so a handler that never sets it reports the two programs as not equal.
    /// </summary>
    public bool IsEqual { get; set; }
  }

  public delegate void CompareProgramsEventHandler(object sender, CompareProgramEventHandlerArgs args);

  public interface ISequencePreflight
  {
    /// <summary>
    /// The sample currently running; RunningIndex gives its position.
    /// </summary>
    ISamplePreflight RunningSample { get; }
    ISamplePreflightList Samples { get; }
    IBatchEntryPreflightList Entries { get; }
    int RunningIndex { get; }
    /// <summary>
    /// Settable, so a handler can record how far it has prepared ahead of the running sample.
    /// </summary>
    int LastPreparingIndex { get; set; }
    bool UpdatesWanted { get; set; }
    Mivotor.Chromeleon.DDK.InstrumentID InstrumentID { get; }
  }

  public class SequencePreflightEventArgs : EventArgs
  {
    private readonly ISequencePreflight m_SequencePreflight;

    public SequencePreflightEventArgs(ISequencePreflight sequencePreflight)
    {
      m_SequencePreflight = sequencePreflight;
    }

    public ISequencePreflight SequencePreflight { get { return m_SequencePreflight; } }
  }

  public delegate void SequencePreflightEventHandler(SequencePreflightEventArgs args);
  /// <summary>
  /// Receives the arguments for the sequence before and after the change, so a handler can compare
  /// the two.
  /// </summary>
  public delegate void SequenceChangeEventHandler(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs);

  /// <summary>
  /// Carries no data; the event alone signals that a channel's data is finished.
  /// </summary>
  public class DataFinishedEventArgs : EventArgs
  {
  }

  public delegate void DataFinishedEventHandler(DataFinishedEventArgs args);
}
