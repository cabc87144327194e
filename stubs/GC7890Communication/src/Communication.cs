// Stands in for the GC's communication library: the link to one GC and the transactions a driver
// sends over it. Only the simulated GC ("Simulation") answers; a network GC is not reachable here.
using System;
using System.Collections.Generic;
using System.Threading;
using Agilent.Analytical.WS7890.Client;
using GC7890Helper;

namespace GC7890Communication
{
  /// <summary>Settings of the communication library.</summary>
  public static class GC7890Communication
  {
    /// <summary>How long (ms) a transaction waits for the GC's answer.</summary>
    public enum WaitAnswerTimeout { DEFAULT_WAIT = 30000 }
  }

  public enum TransactionStatus
  {
    Open = 0,
    Completed = 1,
    TRANS_STATUS_PASSED = Completed,
    AT_eTRsNormTerm = Completed,
    Failed = 2,
  }

  public delegate void CommunicationStatusHandler(Transaction_HandleGCStatusRequest status);
  public delegate void DisconnectHandler();

  /// <summary>The process-wide link to the GC.</summary>
  public class Communication
  {
    /// <summary>The communication type that selects the simulated GC.</summary>
    public const string SimulationType = "Simulation";

    private static Communication s_Communication;
    private readonly SimulatedGC m_GC;
    private Communication m_Previous;

    private Communication(string communicationType, uint port)
    {
      CommunicationType = communicationType;
      Port = port;
      if (string.Equals(communicationType, SimulationType, StringComparison.OrdinalIgnoreCase))
        m_GC = new SimulatedGC(this);
    }

    /// <summary>Opens a link; a link opened while another is open is a temporary one (e.g. to read a GC's configuration).</summary>
    public static Communication CreateCommunication(string communicationType, uint port)
    {
      var communication = new Communication(communicationType, port);
      communication.m_Previous = s_Communication;
      s_Communication = communication;
      return s_Communication;
    }

    public static Communication GetCommunication()
    {
      if (s_Communication == null)
        throw new InvalidOperationException("no communication to the GC has been created");
      return s_Communication;
    }

    /// <summary>Closes the current link; the link that was open before a temporary one is current again.</summary>
    public static void DestroyCommunication()
    {
      Communication old = s_Communication;
      s_Communication = old != null ? old.m_Previous : null;
      if (old != null && old.m_GC != null)
        old.m_GC.Dispose();
    }

    public string CommunicationType { get; private set; }
    public uint Port { get; private set; }

    public event CommunicationStatusHandler OnNewStatus;

    /// <summary>The GC this link talks to; null when it cannot reach one.</summary>
    internal SimulatedGC GC { get { return m_GC; } }

    public bool IsConnected()
    {
      return m_GC != null && m_GC.Connected;
    }

    public bool FirmwareTooOld
    {
      get { return m_GC != null && string.CompareOrdinal(m_GC.FirmwareVersion, GC7890Client.GCDevice.GetDesiredFirmwareVersion()) < 0; }
    }

    public InstrumentID Instrument_ID
    {
      get { return m_GC != null && m_GC.Connected ? new InstrumentID { SN = m_GC.SerialNumber } : null; }
    }

    public string GcWsdlVersion
    {
      get { return m_GC != null ? m_GC.WsdlVersion : null; }
    }

    /// <summary>The simulated link is never lost, so the handler is never called.</summary>
    public void SetDisconnectHandler(DisconnectHandler handler)
    {
    }

    /// <summary>Hands a status to the listeners; a listener that fails does not fail the transaction.</summary>
    internal void RaiseStatus(Transaction_HandleGCStatusRequest status)
    {
      CommunicationStatusHandler handler = OnNewStatus;
      if (handler == null)
        return;
      try
      {
        handler(status);
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("GC status listener failed: " + ex);
      }
    }

    /// <summary>Queues a sample-preparation step on the sampler; its callback gets the GC's error code.</summary>
    public void PostSamplePrepTransaction(BaseSamplePrepTransaction transaction)
    {
      ThreadPool.QueueUserWorkItem(_ => transaction.Execute(m_GC));
    }
  }

  /// <summary>One request to the GC: SendTransaction waits for the answer, PostTransaction does not.</summary>
  public abstract class Transaction
  {
    public TransactionStatus TransactionStatus { get; protected set; }

    public void SendTransaction()
    {
      TransactionStatus = TransactionStatus.Open;
      SimulatedGC gc = null;
      try
      {
        gc = Communication.GetCommunication().GC;
      }
      catch (InvalidOperationException)
      {
      }
      TransactionStatus = gc != null && (gc.Connected || !NeedsConnection) && Execute(gc) ? TransactionStatus.Completed : TransactionStatus.Failed;
    }

    public void PostTransaction()
    {
      ThreadPool.QueueUserWorkItem(_ => SendTransaction());
    }

    /// <summary>Transactions other than connecting need the GC connected.</summary>
    protected virtual bool NeedsConnection { get { return true; } }

    internal abstract bool Execute(SimulatedGC gc);
  }

  public class Transaction_Connect : Transaction
  {
    protected override bool NeedsConnection { get { return false; } }
    internal override bool Execute(SimulatedGC gc) { return gc.Connect(); }
  }

  public class Transaction_Disconnect : Transaction
  {
    internal override bool Execute(SimulatedGC gc) { gc.Disconnect(); return true; }
  }

  public class Transaction_IsConnected : Transaction
  {
    public bool IsConnected { get; private set; }
    protected override bool NeedsConnection { get { return false; } }
    internal override bool Execute(SimulatedGC gc) { IsConnected = gc.Connected; return true; }
  }

  /// <summary>Compares the driver's configuration with the GC's: every device checks its own part.</summary>
  public class Transaction_CompareConfiguration : Transaction
  {
    private readonly IDeviceManager m_DeviceManager;

    public Transaction_CompareConfiguration(IDeviceManager deviceManager)
    {
      m_DeviceManager = deviceManager;
    }

    internal override bool Execute(SimulatedGC gc)
    {
      var hardware = new GC7890ConfigHelper.ConfigManager();
      hardware.CreateConfigFromHardware(gc.Configuration);
      bool same = true;
      foreach (ICmDevice device in m_DeviceManager.DeviceList)
        same = device.CompareConfig(hardware) && same;
      return same;
    }
  }

  /// <summary>Gets the GC's status, configuration and method; with steering on, the GC keeps sending status.</summary>
  public class Transaction_HandleGCStatusRequest : Transaction
  {
    private readonly bool m_EnableTimeSteering;

    public Transaction_HandleGCStatusRequest(bool enableTimeSteering)
    {
      m_EnableTimeSteering = enableTimeSteering;
    }

    internal Transaction_HandleGCStatusRequest(Status status, GC_Configuration configuration, Method method)
    {
      GC_Status = status;
      EffectiveConfiguration = configuration;
      GC_Method = method;
      TransactionStatus = TransactionStatus.Completed;
    }

    public Status GC_Status { get; set; }
    public GC_Configuration EffectiveConfiguration { get; set; }
    public Method GC_Method { get; set; }

    internal override bool Execute(SimulatedGC gc)
    {
      Transaction_HandleGCStatusRequest snapshot = gc.Snapshot();
      GC_Status = snapshot.GC_Status;
      EffectiveConfiguration = snapshot.EffectiveConfiguration;
      GC_Method = snapshot.GC_Method;
      if (m_EnableTimeSteering)
        gc.StartStatusUpdates();
      Communication.GetCommunication().RaiseStatus(this);
      return true;
    }
  }

  public class Transaction_SetPrivilegeLevel : Transaction
  {
    private readonly PrivilegeLevel m_Level;
    private readonly bool m_Force;

    public Transaction_SetPrivilegeLevel(PrivilegeLevel level, bool force)
    {
      m_Level = level;
      m_Force = force;
    }

    internal override bool Execute(SimulatedGC gc) { return gc.SetPrivilegeLevel(m_Level, m_Force); }
  }

  public class Transaction_HasOwnership : Transaction
  {
    public bool HasOwnership { get; private set; }
    internal override bool Execute(SimulatedGC gc) { HasOwnership = gc.PrivilegeLevel == PrivilegeLevel.Control; return true; }
  }

  public class Transaction_SetKeyboardLock : Transaction
  {
    private readonly KeyboardLockModeEnum m_Mode;
    public Transaction_SetKeyboardLock(KeyboardLockModeEnum mode) { m_Mode = mode; }
    internal override bool Execute(SimulatedGC gc) { gc.KeyboardLock = m_Mode; return true; }
  }

  /// <summary>Lets every device of the driver take up the connection.</summary>
  public class Transaction_ConnectionEstablished : Transaction
  {
    private readonly IDeviceManager m_DeviceManager;
    public Transaction_ConnectionEstablished(IDeviceManager deviceManager) { m_DeviceManager = deviceManager; }
    internal override bool Execute(SimulatedGC gc) { return m_DeviceManager.HandleConnectionEstablished(); }
  }

  public class Transaction_SetMethod : Transaction
  {
    private readonly Method m_Method;
    public Transaction_SetMethod(Method method) { m_Method = method; }
    internal override bool Execute(SimulatedGC gc) { return gc.SetMethod(m_Method, null); }
  }

  public class Transaction_SetMethodAndConfig : Transaction
  {
    private readonly Method m_Method;
    private readonly VariableConfiguration m_Variable;
    public Transaction_SetMethodAndConfig(Method method, VariableConfiguration variable) { m_Method = method; m_Variable = variable; }
    internal override bool Execute(SimulatedGC gc) { return gc.SetMethod(m_Method, m_Variable); }
  }

  public class Transaction_GC_Command : Transaction
  {
    public enum Type { Start, Stop, Abort, SampleInjectStop }

    private readonly Type m_Command;
    public Transaction_GC_Command(Type command) { m_Command = command; }
    internal override bool Execute(SimulatedGC gc) { return gc.RunCommand(m_Command); }
  }

  /// <summary>Opens a link of the given kind, reads the GC's configuration and closes the link again.</summary>
  public class Transaction_OpenAndGetEffectiveConfiguration : Transaction
  {
    public Transaction_OpenAndGetEffectiveConfiguration(string communicationType, uint port) { }
    public GC_Configuration EffectiveConfiguration { get; private set; }
    protected override bool NeedsConnection { get { return false; } }
    internal override bool Execute(SimulatedGC gc) { EffectiveConfiguration = gc.Configuration; return true; }
  }

  public delegate void StopDataHandler();
  public delegate void ServiceMessageHandler(string message);

  /// <summary>Asks the GC to stream a signal to the driver's data socket.</summary>
  public class Transaction_SubscribeToData : Transaction
  {
    private readonly SubscribeToDataRequest m_Request;
    private readonly StopDataHandler m_OnStopped;
    private readonly ServiceMessageHandler m_Message;

    public Transaction_SubscribeToData(SubscribeToDataRequest request, StopDataHandler onStopped, ServiceMessageHandler message)
    {
      m_Request = request;
      m_OnStopped = onStopped;
      m_Message = message;
    }

    internal override bool Execute(SimulatedGC gc)
    {
      return gc.StartSignal(m_Request, m_OnStopped, m_Message);
    }
  }

  public enum PreparationLocation { GC, Front, Back }


  /// <summary>One sample-preparation step of a sampler tower: a command word and its parameters.</summary>
  public class BaseSamplePrepTransaction
  {
    private readonly Action<int> m_Result;

    public BaseSamplePrepTransaction(Action<int> result, PreparationLocation tower, string command, string[] parameters)
    {
      m_Result = result;
      Tower = tower;
      Command = command;
      Parameters = parameters;
    }

    public PreparationLocation Tower { get; private set; }
    public string Command { get; private set; }
    public string[] Parameters { get; private set; }

    internal virtual void Execute(SimulatedGC gc)
    {
      int error = gc == null || !gc.Connected ? 1 : gc.SamplePrep(Tower, Command, Parameters);
      if (m_Result != null)
        m_Result(error);
    }
  }

  public class InitSamplePrepTransaction : BaseSamplePrepTransaction
  {
    private readonly BaseSamplePrepTransaction m_Next;

    public InitSamplePrepTransaction(Action<int> result, PreparationLocation tower, BaseSamplePrepTransaction next)
      : base(result, tower, "INIT", new string[0])
    {
      m_Next = next;
    }

    internal override void Execute(SimulatedGC gc)
    {
      base.Execute(gc);
      if (m_Next != null)
        m_Next.Execute(gc);
    }
  }

  public class DoneSamplePrepTransaction : BaseSamplePrepTransaction
  {
    public DoneSamplePrepTransaction(Action<int> result, PreparationLocation tower)
      : base(result, tower, "DONE", new string[0]) { }
  }

  public class WaitSamplePrepTransaction : BaseSamplePrepTransaction
  {
    public WaitSamplePrepTransaction(Action<int> result, PreparationLocation tower, string duration)
      : base(result, tower, "WAIT", new[] { duration }) { }
  }
}
