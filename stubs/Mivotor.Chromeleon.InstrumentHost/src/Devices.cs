// Stands in for the instrument host: devices, channels and injectors a driver creates, and the run context.
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.InstrumentHost
{
  internal class HostDevice : HostSymbol, IDevice
  {
    private readonly Dictionary<string, HostProperty> m_Properties = new Dictionary<string, HostProperty>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, HostCommand> m_Commands = new Dictionary<string, HostCommand>(StringComparer.OrdinalIgnoreCase);

    public HostDevice(InstrumentHost host, string name, string helpText, long instrumentID)
      : base(host, null, name, helpText)
    {
      InstrumentID = instrumentID;
    }

    internal long InstrumentID { get; }
    internal IEnumerable<HostProperty> Properties { get { return m_Properties.Values; } }
    internal IEnumerable<HostCommand> Commands { get { return m_Commands.Values; } }

    public bool ImmediateNotReady { get; set; }
    public bool DelayTermination { get; set; }
    public int TerminationTimeout { get; set; }

    public event PreflightEventHandler OnPreflightBegin;
    public event PreflightEventHandler OnPreflightLatch;
    public event PreflightEventHandler OnPreflightSync;
    public event PreflightEventHandler OnPreflightEnd;
    public event PreflightEventHandler OnTransferPreflightToRun;
    public event BroadcastEventHandler OnBroadcast;
    public event BroadcastEventHandler OnPreflightBroadcast;
    public event BatchPreflightEventHandler OnBatchPreflightBegin;
    public event SamplePreflightEventHandler OnBatchPreflightSample;
    public event BatchPreflightEventHandler OnBatchPreflightEnd;
    public event BatchEntryPreflightEventHandler OnBatchPreflightStandAloneProgram;
    public event BatchEntryPreflightEventHandler OnBatchPreflightEmergencyProgram;
    public event BatchEntryPreflightEventHandler OnBatchPreflightPowerFailureProgram;
    public event PreflightEventHandler OnPreflightBlobAdded;
    public event SequencePreflightEventHandler OnSequenceStart;
    public event SequenceChangeEventHandler OnSequenceChange;
    public event SequencePreflightEventHandler OnSequenceEnd;

    public void SetOwner(IDevice owner)
    {
      // Devices stay addressed by their own name; the owner only groups them.
    }

    /// <summary>Keeps a property of the device or of one of its structs, under "Struct.Name" for the latter.</summary>
    internal T Add<T>(T property) where T : HostProperty
    {
      m_Properties[property.Path.Substring(Name.Length + 1)] = property;
      return property;
    }

    public IIntProperty CreateProperty(string name, string helpText, ITypeInt type)
    {
      return Add(new HostIntProperty(m_Host, this, name, helpText, (TypeInt)type));
    }

    public IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble type)
    {
      return Add(new HostDoubleProperty(m_Host, this, name, helpText, (TypeDouble)type));
    }

    public IStringProperty CreateProperty(string name, string helpText, ITypeString type)
    {
      return Add(new HostStringProperty(m_Host, this, name, helpText, (TypeString)type));
    }

    public IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type)
    {
      // The clients (sequence editor, report) read a sampler's rack layout as its "_TrayDescription", whichever of
      // the names the drivers give it.
      bool tray = id == StandardPropertyID.RackLayoutDescription || id == StandardPropertyID.TrayDescription
          || id == StandardPropertyID.kStdPropTrayDescription;
      return CreateProperty(tray ? "_TrayDescription" : id.ToString(), id.ToString(), type);
    }

    public IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt type)
    {
      return CreateProperty(id.ToString(), id.ToString(), type);
    }

    public IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble type)
    {
      return CreateProperty(id.ToString(), id.ToString(), type);
    }

    public IIntProperty CreateBooleanProperty(string name, string helpText, string falseName, string trueName)
    {
      var type = new TypeInt(0, 1);
      type.AddNamedValue(falseName, 0);
      type.AddNamedValue(trueName, 1);
      return CreateProperty(name, helpText, type);
    }

    public IStruct CreateStruct(string name, string helpText)
    {
      return new HostStruct(m_Host, this, name, helpText);
    }

    public ICommand CreateStandardCommand(StandardCommandID id)
    {
      return CreateCommand(id.ToString(), id.ToString());
    }

    public ISpectrumWriter CreateSpectrumWriter()
    {
      return new HostSpectrumWriter(m_Host, this);
    }

    public void AuditSetProperty(RetentionTime time, AuditLevel level, string propertyName, int value)
    {
      AuditSetProperty(time, level, propertyName, value.ToString(CultureInfo.InvariantCulture));
    }

    public void AuditSetProperty(RetentionTime time, AuditLevel level, string propertyName, double value, string unit, int digits)
    {
      AuditSetProperty(time, level, propertyName, value.ToString("F" + digits, CultureInfo.InvariantCulture) + " " + unit);
    }

    public void AuditSetProperty(RetentionTime time, AuditLevel level, string propertyName, string value)
    {
      m_Host.Audit(this, level, string.Format(CultureInfo.InvariantCulture, "{0:F3} min {1} = {2}", time.Minutes, propertyName, value));
    }

    public void AuditGradientStart(RetentionTime time, AuditLevel level, string propertyName, RetentionTime duration, double start, double end, string unit, int digits, GradientCurve curve)
    {
      m_Host.Audit(this, level, string.Format(CultureInfo.InvariantCulture, "{0:F3} min {1}: {2} to {3} {4} in {5:F3} min ({6})",
        time.Minutes, propertyName, start.ToString("F" + digits, CultureInfo.InvariantCulture), end.ToString("F" + digits, CultureInfo.InvariantCulture), unit, duration.Minutes, curve));
    }

    public void WriteTubeInformation(int? fractionID, string fractionPosition, double? fractionVolume, double? maximumVolume,
      double? fractionStartTime, double? fractionEndTime, FractionTriggerReason fractionStartReason,
      FractionTriggerReason fractionEndReason, PeakDetectorFractionInfo[] peakDetectorInfos)
    {
      m_Host.Log(string.Format(CultureInfo.InvariantCulture, "{0}: fraction {1} at {2}, {3} ul, {4}-{5} min ({6}/{7})", Name,
        fractionID, fractionPosition, fractionVolume, fractionStartTime, fractionEndTime, fractionStartReason, fractionEndReason));
    }

    public void RegisterLicenseFeature(LicenseFeature feature)
    {
      m_Host.Log(string.Format("{0}: needs licence feature {1}", Name, feature));
    }

    public void UpdateAdditionalInformation(string information)
    {
      StoreAdditionalInformation(information);
    }

    public ICommand CreateCommand(string name, string helpText)
    {
      var command = new HostCommand(m_Host, this, name, helpText);
      m_Commands[name] = command;
      return command;
    }

    public IInjectHandler CreateInjectHandler(ITypeDouble volumeType, ITypeInt positionType)
    {
      return InjectHandler = new HostInjectHandler(this, volumeType, positionType);
    }

    /// <summary>The sampler's position, volume and inject, when the device is one: a sample's values go there.</summary>
    internal HostInjectHandler InjectHandler { get; private set; }

    public void AuditMessage(AuditLevel level, string text)
    {
      m_Host.Audit(this, level, text);
    }

    public void AbortSample(string reason)
    {
      m_Host.Audit(this, AuditLevel.Abort, "sample aborted: " + reason);
    }

    internal HostProperty FindProperty(string name)
    {
      HostProperty property;
      return m_Properties.TryGetValue(name, out property) ? property : null;
    }

    internal HostCommand FindCommand(string name)
    {
      HostCommand command;
      return m_Commands.TryGetValue(name, out command) ? command : null;
    }

    internal void Broadcast(Broadcast broadcast, IRunContext runContext)
    {
      BroadcastEventHandler handlers = runContext.IsExecution ? OnBroadcast : OnPreflightBroadcast;
      if (handlers != null)
        handlers(new BroadcastEventArgs(broadcast, runContext));
    }

    /// <summary>Checks a program on this device: begin, the steps (done by the caller), end.</summary>
    internal void PreflightBegin(IRunContext runContext)
    {
      if (OnPreflightBegin != null)
        OnPreflightBegin(new PreflightEventArgs(runContext));
    }

    internal void PreflightBlobAdded(IRunContext runContext)
    {
      if (OnPreflightBlobAdded != null)
        OnPreflightBlobAdded(new PreflightEventArgs(runContext));
    }

    internal void PreflightEnd(IRunContext runContext)
    {
      if (OnPreflightEnd != null)
        OnPreflightEnd(new PreflightEventArgs(runContext));
    }

    internal void BatchPreflightBegin(IBatchPreflight batch)
    {
      if (OnBatchPreflightBegin != null)
        OnBatchPreflightBegin(new BatchPreflightEventArgs(batch));
    }

    internal void BatchPreflightSample(IBatchPreflight batch, ISamplePreflight sample)
    {
      if (OnBatchPreflightSample != null)
        OnBatchPreflightSample(new SamplePreflightEventArgs(batch, sample));
    }

    internal void BatchPreflightEnd(IBatchPreflight batch)
    {
      if (OnBatchPreflightEnd != null)
        OnBatchPreflightEnd(new BatchPreflightEventArgs(batch));
    }

    internal void SequenceStart(ISequencePreflight sequence)
    {
      if (OnSequenceStart != null)
        OnSequenceStart(new SequencePreflightEventArgs(sequence));
    }

    internal void SequenceChange(ISequencePreflight previous, ISequencePreflight sequence)
    {
      if (OnSequenceChange != null)
        OnSequenceChange(new SequencePreflightEventArgs(previous), new SequencePreflightEventArgs(sequence));
    }

    internal void SequenceEnd(ISequencePreflight sequence)
    {
      if (OnSequenceEnd != null)
        OnSequenceEnd(new SequencePreflightEventArgs(sequence));
    }

    internal void TransferPreflightToRun(IRunContext runContext)
    {
      if (OnTransferPreflightToRun != null)
        OnTransferPreflightToRun(new PreflightEventArgs(runContext));
    }
  }

  /// <summary>
  /// A channel: the host keeps its acquisition state (AcquisitionOn starts, AcquisitionOff or
  /// NoMoreData ends it) and takes the data the driver delivers.
  /// </summary>
  internal class HostChannel : HostDevice, IChannel
  {
    internal const int StateIdle = (int)AcquisitionState.Off;
    internal const int StateAcquisition = (int)AcquisitionState.Acquiring;

    private readonly HostCommand m_AcquisitionOn;
    private readonly HostCommand m_AcquisitionOff;
    private int m_Points;

    public HostChannel(InstrumentHost host, string name, string helpText, IType signalType, long instrumentID)
      : base(host, name, helpText, instrumentID)
    {
      if (signalType is TypeInt)
        SignalProperty = Add(new HostIntProperty(host, this, "Signal", "signal", (TypeInt)signalType));
      else
        SignalProperty = Add(new HostDoubleProperty(host, this, "Signal", "signal", (TypeDouble)signalType));
      AcquisitionStateProperty = CreateProperty("AcquisitionState", "acquisition state", host.CreateInt(0, (int)AcquisitionState.Downloaded));
      AcquisitionStateProperty.Update(StateIdle);
      SignalFactorProperty = CreateProperty("SignalFactor", "signal factor", host.CreateDouble(double.MinValue, double.MaxValue, 6));
      StepProperty = CreateProperty("Step", "time between data points", host.CreateDouble(0, 1000, 3));
      MaxAutoStepProperty = CreateProperty("MaxAutoStep", "largest automatic step", host.CreateDouble(0, 1000, 3));
      AverageProperty = CreateProperty("Average", "averaging", host.CreateInt(0, 1));
      TimeStepDivisorProperty = CreateProperty("TimeStepDivisor", "time step divisor", host.CreateInt(1, int.MaxValue));
      TimeStepFactorProperty = CreateProperty("TimeStepFactor", "time step factor", host.CreateInt(1, int.MaxValue));
      m_AcquisitionOn = (HostCommand)CreateCommand("AcquisitionOn", "starts data acquisition");
      m_AcquisitionOff = (HostCommand)CreateCommand("AcquisitionOff", "stops data acquisition");
    }

    public bool NeedsIntegration { get; set; }
    public string PhysicalQuantity { get; set; }
    public IProperty SignalProperty { get; }

    public void AddPropertyToChannelInfo(IProperty property)
    {
      m_Host.Log(string.Format("{0}: channel info includes {1}", Name, property.Name));
    }

    public void CreateNoiseDriftCalculator(double noiseInterval, double noiseSegments, double driftInterval, double driftSegments,
      int minimumPoints, double factor, double maximumTime, int mode)
    {
      m_Host.Log(Name + ": noise and drift are calculated");
    }

    public IIntProperty AcquisitionStateProperty { get; }
    public IDoubleProperty SignalFactorProperty { get; }
    public IDoubleProperty StepProperty { get; }
    public IDoubleProperty MaxAutoStepProperty { get; }
    public IIntProperty AverageProperty { get; }
    public IIntProperty TimeStepDivisorProperty { get; }
    public IIntProperty TimeStepFactorProperty { get; }
    public ICommand AcquisitionOnCommand { get { return m_AcquisitionOn; } }
    public ICommand AcquisitionOffCommand { get { return m_AcquisitionOff; } }
    public event DataFinishedEventHandler OnDataFinished;

    /// <summary>Runs AcquisitionOn/Off with the host's state change around the driver's handler.</summary>
    internal void RunAcquisitionCommand(HostCommand command, IList<IParameterValue> parameters, IRunContext runContext, RetentionTime time)
    {
      if (command == m_AcquisitionOn && runContext.IsExecution)
      {
        m_Points = 0;
        AcquisitionStateProperty.Update(StateAcquisition);
      }
      command.Invoke(parameters, runContext, time);
      if (command == m_AcquisitionOff && runContext.IsExecution)
        NoMoreData();
    }

    public void UpdateData(int firstIndex, int[] data)
    {
      Received(Array.ConvertAll(data, v => (double)v), true);
    }

    public void UpdateData(DataPoint point)
    {
      Received(new double[] { point.Data }, true);
    }

    public void UpdateDataEx(DataPointInt64 point)
    {
      Received(new double[] { point.Data }, true);
    }

    public void UpdateDataEx(DataPointInt64[] points)
    {
      Received(Array.ConvertAll(points, p => (double)p.Data), true);
    }

    /// <summary>Points already in the channel's unit (not raw counts).</summary>
    public void UpdateDataEx(DataPointEx[] points)
    {
      Received(Array.ConvertAll(points, p => p.Data), false);
    }

    /// <summary>Keeps the points; the last is shown in the channel's unit and digits (raw counts times the signal factor).</summary>
    private void Received(double[] data, bool raw)
    {
      m_Points += data.Length;
      if (data.Length == 0)
        return;
      var type = (HostType)SignalProperty.DataType;
      double last = data[data.Length - 1] * (raw ? SignalFactorProperty.Value ?? 1.0 : 1.0);
      string text = type is TypeDouble ? last.ToString("F" + ((TypeDouble)type).Digits, CultureInfo.InvariantCulture) : last.ToString(CultureInfo.InvariantCulture);
      m_Host.DataReceived(this, data, string.IsNullOrEmpty(type.Unit) ? text : text + " " + type.Unit);
    }

    public void NoMoreData()
    {
      if (AcquisitionStateProperty.Value == StateIdle)
        return;
      AcquisitionStateProperty.Update(StateIdle);
      m_Host.DataFinished(this, m_Points);
      if (OnDataFinished != null)
        OnDataFinished(new DataFinishedEventArgs());
    }
  }

  /// <summary>A device on two timebases; Sharable says whether both may use it at once.</summary>
  internal class HostDualDevice : HostDevice, IGCDualDevice
  {
    public HostDualDevice(InstrumentHost host, string name, string helpText, long instrumentID)
      : base(host, name, helpText, instrumentID)
    {
      var type = new TypeInt(0, 1);
      type.AddNamedValue("No", 0);
      type.AddNamedValue("Yes", 1);
      SharableProperty = CreateProperty("Sharable", "both timebases may use the device", type);
      SharableProperty.Update(0);
    }

    public IIntProperty SharableProperty { get; }
  }

  /// <summary>A photodiode array channel: a signal channel that also takes whole spectra.</summary>
  internal class HostPDAChannel : HostChannel, IPDAChannel
  {
    public HostPDAChannel(InstrumentHost host, string name, string helpText, ITypeDouble signalType, ITypeDouble wavelengthType,
      ITypeDouble bandwidthType, ITypeDouble bunchWidthType)
      : base(host, name, helpText, signalType, 0)
    {
      MinimumWavelengthProperty = CreateProperty("MinWavelength", "shortest wavelength", wavelengthType);
      MaximumWavelengthProperty = CreateProperty("MaxWavelength", "longest wavelength", wavelengthType);
      ReferenceWavelengthProperty = CreateProperty("RefWavelength", "reference wavelength", wavelengthType);
      ReferenceBandwidthProperty = CreateProperty("RefBandwidth", "reference bandwidth", bandwidthType);
      BunchWidthProperty = CreateProperty("BunchWidth", "bunch width", bunchWidthType);
    }

    public IDoubleProperty MinimumWavelengthProperty { get; }
    public IDoubleProperty MaximumWavelengthProperty { get; }
    public IDoubleProperty BunchWidthProperty { get; }
    public IDoubleProperty ReferenceWavelengthProperty { get; }
    public IDoubleProperty ReferenceBandwidthProperty { get; }
    public double OneAU { get { return 1000000.0; } }
    public PDAPreferredReadMode PreferredReadMode { get; set; }

    public void UpdateData(bool autozero, int timestamp, int[] data)
    {
      m_Host.Log(string.Format("spectrum {0}: {1} diodes at {2}{3}", Name, data.Length, timestamp, autozero ? " (autozero)" : string.Empty));
    }
  }

  /// <summary>A group of properties; they live in the device's table as "Struct.Property".</summary>
  internal class HostStruct : HostSymbol, IStruct
  {
    private readonly HostDevice m_Device;

    public HostStruct(InstrumentHost host, HostDevice device, string name, string helpText)
      : base(host, device, name, helpText)
    {
      m_Device = device;
    }

    public IProperty DefaultSetProperty { get; set; }
    public IProperty DefaultGetProperty { get; set; }

    public IIntProperty CreateProperty(string name, string helpText, ITypeInt type)
    {
      return m_Device.Add(new HostIntProperty(m_Host, this, name, helpText, (TypeInt)type));
    }

    public IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble type)
    {
      return m_Device.Add(new HostDoubleProperty(m_Host, this, name, helpText, (TypeDouble)type));
    }

    public IStringProperty CreateProperty(string name, string helpText, ITypeString type)
    {
      return m_Device.Add(new HostStringProperty(m_Host, this, name, helpText, (TypeString)type));
    }

    public IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt type)
    {
      return CreateProperty(id.ToString(), id.ToString(), type);
    }

    public IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble type)
    {
      return CreateProperty(id.ToString(), id.ToString(), type);
    }

    public IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type)
    {
      return CreateProperty(id.ToString(), id.ToString(), type);
    }
  }

  /// <summary>Takes the spectra a driver saves and reports them.</summary>
  internal class HostSpectrumWriter : ISpectrumWriter
  {
    private readonly InstrumentHost m_Host;
    private readonly HostDevice m_Device;
    private int m_SerialNo = 1;
    private int m_Saved;

    public HostSpectrumWriter(InstrumentHost host, HostDevice device)
    {
      m_Host = host;
      m_Device = device;
      Retention = new RetentionTime();
    }

    public string Name { get; set; }
    public string Comment { get; set; }
    public string Unit { get; set; }
    public string SpectralFieldName { get; set; }
    public RetentionTime Retention { get; set; }
    public int[] DataPoints { get; set; }
    public double SignalFactor { get; set; }
    public int WavelengthMinimum { get; set; }
    public int WavelengthMaximum { get; set; }
    public bool IsContinuousAcq { get; set; }
    public DetectionPrinciple DetectionPrinciple { get; set; }

    public void Save()
    {
      m_Saved++;
      m_Host.Log(string.Format(CultureInfo.InvariantCulture, "spectrum {0}/{1} #{2}: {3} points, {4}-{5} nm at {6:F3} min",
        m_Device.Name, Name, m_SerialNo, DataPoints == null ? 0 : DataPoints.Length, WavelengthMinimum / 10.0, WavelengthMaximum / 10.0, Retention.Minutes));
    }

    public void CleanMetaDataList()
    {
    }

    public void SetMetaDataEntry(SpectrumMetaDataGeneric entry)
    {
      m_Host.Log(string.Format(CultureInfo.InvariantCulture, "spectrum {0}: {1} = {2}", m_Device.Name, entry.ID, entry.Value));
    }

    public void UpdateSerialNo()
    {
      m_SerialNo++;
    }

    public void NoMoreData()
    {
      m_Host.Log(string.Format("spectra {0}: finished, {1} saved", m_Device.Name, m_Saved));
    }
  }

  internal class HostInjectHandler : IInjectHandler
  {
    private readonly HostDevice m_Device;

    public HostInjectHandler(HostDevice device, ITypeDouble volumeType, ITypeInt positionType)
    {
      m_Device = device;
      PositionProperty = device.CreateProperty("Position", "vial position", positionType);
      VolumeProperty = device.CreateProperty("Volume", "injection volume", volumeType);
      InjectCommand = device.CreateCommand("Inject", "injects");
      InjectCommand.AddParameter("Position", "vial position", positionType);
      InjectCommand.AddParameter("Volume", "injection volume", volumeType);
    }

    public IIntProperty PositionProperty { get; private set; }
    public IDoubleProperty VolumeProperty { get; private set; }
    public ICommand InjectCommand { get; }

    public void NotifyInjectResponse()
    {
      m_Device.AuditMessage(AuditLevel.Message, "inject response");
    }

    public void NotifyMissingVial(string message)
    {
      m_Device.AuditMessage(AuditLevel.Warning, "missing vial: " + message);
    }

    /// <summary>New types replace the properties; their values carry over.</summary>
    public void UpdateDataTypes(ITypeDouble volumeType, ITypeInt positionType)
    {
      double? volume = VolumeProperty.Value;
      int? position = PositionProperty.Value;
      var oldPosition = (HostProperty)PositionProperty;
      var oldVolume = (HostProperty)VolumeProperty;
      PositionProperty = m_Device.CreateProperty("Position", oldPosition.HelpText, positionType);
      VolumeProperty = m_Device.CreateProperty("Volume", oldVolume.HelpText, volumeType);
      PositionProperty.Update(position);
      VolumeProperty.Update(volume);
    }

    public IRackLayoutDescriptionBuilder CreateRackLayoutDescriptionBuilder()
    {
      return new RackLayoutDescriptionBuilder();
    }
  }

  /// <summary>What a call is made for; the host runs everything as manual execution unless told otherwise.</summary>
  internal class RunContext : IRunContext
  {
    public bool IsSemanticCheck { get; set; }
    public bool IsReadyCheck { get; set; }
    public bool IsExecution { get; set; }
    public bool IsManual { get; set; }
    public bool IsSample { get; set; }
    public bool IsPreExecCheck { get; set; }
    public bool IsEmergency { get; set; }
    public bool IsPowerFailure { get; set; }
    public bool IsStandAlone { get; set; }
    public object CustomData { get; set; }
    public long InstrumentID { get; set; }
    public IProgramSteps ProgramSteps { get; set; }
    public RetentionTime ProgramTime { get; set; }
    public IUserInfo UserInfo { get; set; }
    public System.Collections.ArrayList BlobData { get; } = new System.Collections.ArrayList();

    /// <summary>The state a program starts from: the devices' current values.</summary>
    public IPrecondition Precondition(IDevice device)
    {
      return new CurrentValues();
    }

    internal static RunContext ManualExecution(long instrumentID)
    {
      return new RunContext
      {
        IsExecution = true, IsManual = true, InstrumentID = instrumentID, ProgramSteps = new Steps(),
        ProgramTime = new RetentionTime(), UserInfo = HostUser,
      };
    }

    internal static readonly IUserInfo HostUser = new User();

    internal class Steps : List<IProgramStep>, IProgramSteps
    {
    }

    /// <summary>The user of the host: named, with no special rights.</summary>
    private class User : IUserInfo
    {
      public string Name { get { return Environment.UserName; } }
      public bool MayChangePerformanceLimit { get { return false; } }
      public bool MayApproveQualification { get { return false; } }
      public bool MayChangeQualificationInterval { get { return false; } }
      public bool MayOverrideQualification { get { return false; } }
    }

    private class CurrentValues : IPrecondition
    {
      public IPropertyValue PropertyValue(IProperty property)
      {
        if (property is IIntProperty) return new IntValue { Property = property, Value = ((IIntProperty)property).Value };
        if (property is IDoubleProperty) return new DoubleValue { Property = property, Value = ((IDoubleProperty)property).Value };
        return new StringValue { Property = property, Value = ((IStringProperty)property).Value };
      }

      private class IntValue : IIntPropertyValue
      {
        public IProperty Property { get; set; }
        public int? Value { get; set; }
      }

      private class DoubleValue : IDoublePropertyValue
      {
        public IProperty Property { get; set; }
        public double? Value { get; set; }
      }

      private class StringValue : IStringPropertyValue
      {
        public IProperty Property { get; set; }
        public string Value { get; set; }
      }
    }
  }
}
