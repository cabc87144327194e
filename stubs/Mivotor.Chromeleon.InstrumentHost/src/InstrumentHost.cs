// Stands in for the instrument host: implements IDDK for one driver, runs steps on it and reports
// what the driver does (audit messages, property changes, data).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.InstrumentHost
{
  /// <summary>
  /// Loads a driver, hands it a configuration, connects it and runs steps:
  /// "set Device.Property=value", "run Device.Command [Param=value ...]", "broadcast Name",
  /// "send text", "get Device.Property", "wait seconds", "program file", "sequence file".
  /// </summary>
  public partial class InstrumentHost : IDDK
  {
    private readonly TextWriter m_Output;
    private readonly object m_Lock = new object();
    private readonly Dictionary<string, HostDevice> m_Devices = new Dictionary<string, HostDevice>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, HostPort> m_Ports = new Dictionary<string, HostPort>(StringComparer.OrdinalIgnoreCase);
    private readonly List<string> m_AuditTrail = new List<string>();
    private readonly Dictionary<string, List<double>> m_Data = new Dictionary<string, List<double>>(StringComparer.OrdinalIgnoreCase);
    private IDriver m_Driver;
    private bool m_Connected;

    public InstrumentHost(TextWriter output)
    {
      m_Output = output ?? TextWriter.Null;
      InstrumentMap = (int)InstrumentID.Ins1;
    }

    /// <summary>The instrument (timebase) the driver serves.</summary>
    public int? InstrumentMap { get; set; }

    public IDriver Driver { get { return m_Driver; } }
    public bool Connected { get { return m_Connected; } }

    /// <summary>Audit messages as "Level Device: text", in order.</summary>
    public IList<string> AuditTrail
    {
      get { lock (m_Lock) return m_AuditTrail.ToList(); }
    }

    /// <summary>
    /// The data points a channel delivered since its last AcquisitionOn, as the driver gave them: raw counts
    /// (to be multiplied by the signal factor) or, for points given as doubles, values in the channel's unit.
    /// </summary>
    public IList<double> Data(string channel)
    {
      lock (m_Lock)
      {
        List<double> data;
        return m_Data.TryGetValue(channel, out data) ? data.ToList() : new List<double>();
      }
    }

    public event CommandEventHandler OnPreflightDisconnect;
    public event InstrumentNameChangedHandler OnInstrumentNameChanged;

    /// <summary>The version of this host program.</summary>
    public System.Diagnostics.FileVersionInfo ServerVersion
    {
      get { return System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(InstrumentHost).Assembly.Location); }
    }

    #region Loading and the driver's life

    /// <summary>Creates the driver class of an assembly: the class with DriverIDAttribute that implements IDriver.</summary>
    public static IDriver LoadDriver(string assemblyPath)
    {
      Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
      Type driverType = assembly.GetTypes().FirstOrDefault(t => typeof(IDriver).IsAssignableFrom(t) && !t.IsAbstract
        && t.GetCustomAttributes(typeof(DriverIDAttribute), false).Length > 0)
        ?? assembly.GetTypes().FirstOrDefault(t => typeof(IDriver).IsAssignableFrom(t) && !t.IsAbstract);
      if (driverType == null)
        throw new ArgumentException("no driver class (IDriver) in " + assemblyPath);
      return (IDriver)Activator.CreateInstance(driverType);
    }

    /// <summary>Configures the driver (when a configuration is given), lets it create its symbols and connects it.</summary>
    public void Start(IDriver driver, string configuration)
    {
      m_Driver = driver;
      Log("driver " + DriverName);
      if (configuration != null)
        driver.Configuration = configuration;
      var portProvider = driver as IPortProvidingDriver;
      if (portProvider != null)
        portProvider.InitPorts(this);
      driver.Init(this);
      Log(string.Format("created {0} devices, {1} ports", m_Devices.Count, m_Ports.Count));
      driver.Connect();
      m_Connected = true;
      Log("connected");
    }

    /// <summary>Disconnects the driver and ends it.</summary>
    public void Stop()
    {
      if (m_Driver == null)
        return;
      if (m_Connected)
      {
        m_Connected = false;
        m_Driver.Disconnect();
        Log("disconnected");
      }
      m_Driver.Exit();
      m_Driver = null;
    }

    private string DriverName
    {
      get
      {
        var id = (DriverIDAttribute)Attribute.GetCustomAttribute(m_Driver.GetType(), typeof(DriverIDAttribute));
        return id != null ? id.DriverID : m_Driver.GetType().FullName;
      }
    }

    #endregion

    #region Steps

    /// <summary>Runs one step line (see the class summary); empty lines and lines starting with # do nothing.</summary>
    public string Execute(string step)
    {
      step = step.Trim();
      if (step.Length == 0 || step.StartsWith("#"))
        return null;
      int split = step.IndexOf(' ');
      string verb = split < 0 ? step : step.Substring(0, split);
      string rest = split < 0 ? string.Empty : step.Substring(split + 1).Trim();
      switch (verb.ToLowerInvariant())
      {
        case "set":
          int assign = rest.IndexOf('=');
          if (assign <= 0)
            throw new FormatException("set Device.Property=value: " + step);
          Set(rest.Substring(0, assign).Trim(), rest.Substring(assign + 1).Trim());
          return null;
        case "run":
          string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
          Run(words[0], words.Skip(1).ToArray());
          return null;
        case "broadcast":
          Broadcast((Broadcast)Enum.Parse(typeof(Broadcast), rest, true));
          return null;
        case "send":
          return SendReceive(rest);
        case "get":
          string value = GetValue(rest);
          Log(rest + " is " + value);
          return value;
        case "program":
          RunProgram(File.ReadAllLines(rest));
          return null;
        case "sequence":
          RunSequence(rest);
          return null;
        case "wait":
          Wait(double.Parse(rest, CultureInfo.InvariantCulture));
          return null;
        default:
          throw new FormatException("unknown step: " + step);
      }
    }

    /// <summary>Sets a property as a user does in manual control.</summary>
    public void Set(string path, string value)
    {
      Log(string.Format("set {0}={1}", path, value));
      HostProperty property = FindProperty(path);
      if (CheckActions)
        WaitUntilAccepted(() => Refused(() => CheckManual((HostDevice)property.Device, new AssignmentStep(new RetentionTime(0.0), property, value)), Refusing));
      property.Set(value, ManualContext(), new RetentionTime(0.0));
    }

    /// <summary>Runs a command with "Param=value" parameters; a port name runs AcquisitionOn/Off, Open/Close on the port.</summary>
    public void Run(string path, params string[] parameters)
    {
      Log("run " + path + (parameters.Length > 0 ? " " + string.Join(" ", parameters) : string.Empty));
      int dot = path.IndexOf('.');
      if (dot <= 0)
        throw new ArgumentException("Device.Command: " + path);
      string owner = path.Substring(0, dot), name = path.Substring(dot + 1);
      HostPort port;
      if (m_Ports.TryGetValue(owner, out port))
      {
        RunOnPort(port, name, parameters);
        return;
      }
      HostDevice device = FindDevice(owner);
      HostCommand command = FindCommand(device, name);
      IList<IParameterValue> values = command.ParseParameters(parameters);
      if (CheckActions)
        WaitUntilAccepted(() => Refused(() => CheckManual(device, new CommandStep(new RetentionTime(0.0), device, command, values)), Refusing));
      RunCommand(device, command, values, ManualContext(device), new RetentionTime(0.0));
    }

    private static HostCommand FindCommand(HostDevice device, string name)
    {
      HostCommand command = device.FindCommand(name);
      if (command == null)
        throw new ArgumentException(string.Format("{0} has no command {1}", device.Name, name));
      return command;
    }

    /// <summary>Runs a command; a channel's AcquisitionOn/Off also change the host's acquisition state.</summary>
    private void RunCommand(HostDevice device, HostCommand command, IList<IParameterValue> values, RunContext runContext, RetentionTime time)
    {
      var channel = device as HostChannel;
      if (channel != null && (command == channel.AcquisitionOnCommand || command == channel.AcquisitionOffCommand))
      {
        if (command == channel.AcquisitionOnCommand && runContext.IsExecution)
          lock (m_Lock) m_Data[channel.Name] = new List<double>();
        channel.RunAcquisitionCommand(command, values, runContext, time);
      }
      else
        command.Invoke(values, runContext, time);
    }

    private static void RunOnPort(HostPort port, string name, string[] parameters)
    {
      var adc = port as HostAdcPort;
      var relay = port as HostRelayPort;
      if (adc != null && name.Equals("AcquisitionOn", StringComparison.OrdinalIgnoreCase))
        adc.Acquire(true);
      else if (adc != null && name.Equals("AcquisitionOff", StringComparison.OrdinalIgnoreCase))
        adc.Acquire(false);
      else if (adc != null && name.Equals("DataCollectionRate", StringComparison.OrdinalIgnoreCase))
        adc.SetDataCollectionRate(double.Parse(parameters[0], CultureInfo.InvariantCulture));
      else if (relay != null && (name.Equals("Close", StringComparison.OrdinalIgnoreCase) || name.Equals("Open", StringComparison.OrdinalIgnoreCase)))
        relay.Switch(name.Equals("Close", StringComparison.OrdinalIgnoreCase));
      else
        throw new ArgumentException(string.Format("port {0} has no {1}", port.PortName, name));
    }

    /// <summary>Sends a broadcast to every device, as the host does during a run.</summary>
    public void Broadcast(Broadcast broadcast)
    {
      Log("broadcast " + broadcast);
      foreach (HostDevice device in Devices)
        device.Broadcast(broadcast, ManualContext(device));
    }

    /// <summary>Sends a text request to the driver (IDriverSendReceive) and returns its answer.</summary>
    public string SendReceive(string input)
    {
      var sendReceive = m_Driver as IDriverSendReceive;
      if (sendReceive == null)
        throw new InvalidOperationException("the driver takes no requests");
      string output;
      sendReceive.OnSendReceive(this, input, out output);
      Log(string.Format("send {0} -> {1}", input, output));
      return output;
    }

    /// <summary>The value of Device.Property as text.</summary>
    public string GetValue(string path)
    {
      return FindProperty(path).Text;
    }

    public void Wait(double seconds)
    {
      Log(string.Format(CultureInfo.InvariantCulture, "wait {0} s", seconds));
      Thread.Sleep(TimeSpan.FromSeconds(seconds));
    }

    internal IEnumerable<HostDevice> Devices
    {
      get { lock (m_Lock) return m_Devices.Values.ToList(); }
    }

    private HostDevice FindDevice(string name)
    {
      HostDevice device;
      lock (m_Lock)
      {
        if (m_Devices.TryGetValue(name, out device))
          return device;
      }
      throw new ArgumentException("no device " + name + "; devices: " + string.Join(", ", Devices.Select(d => d.Name)));
    }

    private HostProperty FindProperty(string path)
    {
      int dot = path.IndexOf('.');
      if (dot <= 0)
        throw new ArgumentException("Device.Property: " + path);
      HostDevice device = FindDevice(path.Substring(0, dot));
      HostProperty property = device.FindProperty(path.Substring(dot + 1));
      if (property == null)
        throw new ArgumentException(string.Format("{0} has no property {1}", device.Name, path.Substring(dot + 1)));
      return property;
    }

    private RunContext ManualContext(HostDevice device = null)
    {
      long instrument = device != null && device.InstrumentID != 0 ? device.InstrumentID : (InstrumentMap ?? 1);
      return RunContext.ManualExecution(instrument);
    }

    #endregion

    #region Checks before an action

    private Thread m_Checking;
    private readonly List<KeyValuePair<AuditLevel, string>> m_Reports = new List<KeyValuePair<AuditLevel, string>>();

    /// <summary>
    /// Whether actions are checked with the driver before they start, as a real host checks them (the command line
    /// does): a manual set or command gets its pre-exec check, a program (a sample) its preflight and handing over
    /// to the run (see WaitUntilAccepted).
    /// </summary>
    public bool CheckActions { get; set; }

    /// <summary>How long an action waits for the driver to accept it (e.g. while its device is still connecting).</summary>
    public TimeSpan AcceptTimeout { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>What refuses an action in its check: the levels that tell the user (not warnings or information).</summary>
    private static readonly AuditLevel[] Refusing = { AuditLevel.Normal, AuditLevel.Error, AuditLevel.Abort };

    /// <summary>What fails an action once it is handed over or runs.</summary>
    private static readonly AuditLevel[] Failing = { AuditLevel.Error, AuditLevel.Abort };

    /// <summary>
    /// Runs a check (it returns the driver's refusals) until the driver accepts. While it is refused the host
    /// checks again whenever a property changes (the device may still be connecting or busy), for at most
    /// AcceptTimeout; then, or when the driver disconnects, the action does not start and the driver's words are
    /// the error.
    /// </summary>
    private void WaitUntilAccepted(Func<List<string>> check)
    {
      DateTime end = DateTime.UtcNow + AcceptTimeout;
      while (true)
      {
        List<string> refusals = check();
        if (refusals.Count == 0)
          return;
        lock (m_Lock)
        {
          TimeSpan left = end - DateTime.UtcNow;
          if (left <= TimeSpan.Zero || !m_Connected)
            throw new InvalidOperationException((m_Connected ? string.Empty : "the driver disconnected; ") + string.Join("; ", refusals));
          m_Output.WriteLine("refused, waiting: " + string.Join("; ", refusals));
          Monitor.Wait(m_Lock, left);
        }
      }
    }

    /// <summary>Runs an action; returns what the driver reported meanwhile on this thread at the given levels ("Device: text").</summary>
    private List<string> Refused(Action action, AuditLevel[] levels)
    {
      return Reports(action).Where(r => levels.Contains(r.Key)).Select(r => r.Value).ToList();
    }

    /// <summary>Runs an action; returns what the driver reported meanwhile on this thread, by level.</summary>
    private List<KeyValuePair<AuditLevel, string>> Reports(Action action)
    {
      lock (m_Lock)
      {
        m_Reports.Clear();
        m_Checking = Thread.CurrentThread;
      }
      try
      {
        action();
      }
      finally
      {
        lock (m_Lock)
          m_Checking = null;
      }
      lock (m_Lock)
        return m_Reports.ToList();
    }

    /// <summary>The pre-exec check of a manual action on a device: the preflight of a program of that one step.</summary>
    private void CheckManual(HostDevice device, ProgramStep step)
    {
      var check = new RunContext { IsManual = true, IsPreExecCheck = true, InstrumentID = device.InstrumentID != 0 ? device.InstrumentID : (InstrumentMap ?? 1),
        ProgramSteps = new RunContext.Steps { step }, ProgramTime = new RetentionTime(), UserInfo = RunContext.HostUser };
      device.PreflightBegin(check);
      step.Run(this, check);
      device.PreflightEnd(check);
    }

    #endregion

    #region Reports from the symbols

    internal void Log(string text)
    {
      lock (m_Lock)
        m_Output.WriteLine(text);
    }

    internal void Audit(ISymbol symbol, AuditLevel level, string text)
    {
      // Several names share a level; the first declared one is shown.
      FieldInfo field = typeof(AuditLevel).GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => (AuditLevel)f.GetValue(null) == level);
      string name = field != null ? field.Name : "0x" + ((int)level).ToString("X");
      string entry = string.Format("{0} {1}: {2}", name, symbol != null ? symbol.Name : DriverName, text);
      lock (m_Lock)
      {
        m_AuditTrail.Add(entry);
        if (m_Checking == Thread.CurrentThread)
          m_Reports.Add(new KeyValuePair<AuditLevel, string>(level, entry.Substring(name.Length + 1)));
      }
      Log("audit " + entry);
    }

    internal void PropertyChanged(HostProperty property)
    {
      lock (m_Lock)
      {
        m_Output.WriteLine("{0} = {1}", property.Path, property.Text);
        Monitor.PulseAll(m_Lock);
      }
    }

    internal void DataReceived(HostChannel channel, double[] data, string last)
    {
      List<double> all;
      lock (m_Lock)
      {
        if (!m_Data.TryGetValue(channel.Name, out all))
          m_Data[channel.Name] = all = new List<double>();
        all.AddRange(data);
      }
      Log(string.Format(CultureInfo.InvariantCulture, "data {0}: +{1} points (total {2}), last {3}", channel.Name, data.Length, all.Count, last));
    }

    internal void DataFinished(HostChannel channel, int points)
    {
      Log(string.Format("data {0}: finished, {1} points", channel.Name, points));
    }

    #endregion

    #region IDDK

    private T AddDevice<T>(T device) where T : HostDevice
    {
      lock (m_Lock)
        m_Devices[device.Name] = device;
      return device;
    }

    public IDevice CreateDevice(string name, string helpText)
    {
      return AddDevice(new HostDevice(this, name, helpText, 0));
    }

    public IDevice CreateDeviceOnInstrument(string name, string helpText, long instrumentID)
    {
      return AddDevice(new HostDevice(this, name, helpText, instrumentID));
    }

    public IChannel CreateChannel(string name, string helpText, IType signalType)
    {
      return AddDevice(new HostChannel(this, name, helpText, signalType, 0));
    }

    public IChannel CreateChannelOnInstrument(string name, string helpText, IType signalType, long instrumentID)
    {
      return AddDevice(new HostChannel(this, name, helpText, signalType, instrumentID));
    }

    public IPDAChannel CreatePDAChannel(string name, string helpText, ITypeDouble signalType, ITypeDouble wavelengthType,
      ITypeDouble bandwidthType, ITypeDouble bunchWidthType, int bufferSize, PDAWriteMode writeMode)
    {
      return AddDevice(new HostPDAChannel(this, name, helpText, signalType, wavelengthType, bandwidthType, bunchWidthType));
    }

    /// <summary>A device on both given timebases; this host runs one program at a time, so it never compares two.</summary>
    public IDevice CreateGCDualDevice(string name, string helpText, long[] instrumentMaps, string[] labels, CompareProgramsEventHandler comparePrograms)
    {
      return AddDevice(new HostDualDevice(this, name, helpText, instrumentMaps.Aggregate(0L, (all, map) => all | map)));
    }

    public ITypeInt CreateInt(int minimum, int maximum)
    {
      return new TypeInt(minimum, maximum);
    }

    public ITypeInt CreateInt(long minimum, long maximum)
    {
      return new TypeInt(checked((int)minimum), checked((int)maximum));
    }

    public ITypeDouble CreateDouble(double minimum, double maximum, int digits)
    {
      return new TypeDouble(minimum, maximum, digits);
    }

    public ITypeString CreateString(int maxLength)
    {
      return new TypeString(maxLength);
    }

    private T AddPort<T>(T port) where T : HostPort
    {
      lock (m_Lock)
        m_Ports[port.PortName] = port;
      return port;
    }

    public IAdcPort_Provider CreateAdcPort(IPortProvidingDriver provider, string name, int maxDataRate, double[] dataRates)
    {
      return AddPort(new HostAdcPort(this, DriverNameOf(provider), name));
    }

    public IRelayPort_Provider CreateRelayPort(IPortProvidingDriver provider, string name)
    {
      return AddPort(new HostRelayPort(this, DriverNameOf(provider), name));
    }

    public IInputPort_Provider CreateInputPort(IPortProvidingDriver provider, string name)
    {
      return AddPort(new HostInputPort(this, DriverNameOf(provider), name));
    }

    private static string DriverNameOf(object provider)
    {
      var id = (DriverIDAttribute)Attribute.GetCustomAttribute(provider.GetType(), typeof(DriverIDAttribute));
      return id != null ? id.DriverID : provider.GetType().Name;
    }

    public string GetInstrumentName(InstrumentID id)
    {
      int bit = 1;
      while (bit <= 16 && (int)id != 1 << (bit - 1))
        bit++;
      return bit <= 16 ? "Instrument" + bit : string.Empty;
    }

    public void AuditMessage(AuditLevel level, string text)
    {
      Audit(null, level, text);
    }

    /// <summary>The driver asks to be disconnected (e.g. its box went away); done apart from the driver's thread.</summary>
    void IDDK.Disconnect()
    {
      lock (m_Lock)
      {
        if (!m_Connected)
          return;
        m_Connected = false;
        Monitor.PulseAll(m_Lock);
      }
      Log("driver asked to disconnect");
      IDriver driver = m_Driver;
      ThreadPool.QueueUserWorkItem(_ => driver.Disconnect());
    }

    #endregion
  }
}
