// Stands in for a GC reached in simulation: keeps its method, status and modules, heats the oven
// toward its setpoint, runs, and streams a detector signal to a driver's data socket.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Agilent.Analytical.WS7890.Client;
using GC7890Client;
using GC7890ConfigHelper;

namespace GC7890Communication
{
  internal class SimulatedGC : IDisposable
  {
    private const int StatusIntervalMs = 500;
    private const int PackageIntervalMs = 100;
    private const double OvenRatePerSecond = 20.0;

    private readonly Communication m_Communication;
    private readonly object m_Lock = new object();
    private readonly Status m_Status = new Status { RunState = RunStateEnum.Idle, Readiness = Readiness.MethodReady };
    private bool m_MethodLoaded;
    private Method m_Method = new Method();
    private Timer m_StatusTimer;
    private DateTime m_RunStart;
    private bool m_Disposed;

    public SimulatedGC(Communication communication)
    {
      m_Communication = communication;
      Configuration = CreateConfiguration();
      m_Method.GC.Oven.Setpoints.Temperature.State = OnOffState.On;
      m_Method.GC.Oven.Setpoints.Temperature.InitialValue = 35.0;
      m_Status.Oven.Actual = 35.0;
      m_Method.GC.Detector = new[] { new DetectorMethod() };
      m_Method.GC.Detector[0].Setpoints.Flame = OnOffState.On;
      m_Method.GC.Detector[0].Setpoints.Electronics = OnOffState.On;
      DetectorSetpoints fid = m_Method.GC.Detector[0].Setpoints;
      fid.FuelFlow = 30; fid.UtilityFlow = 400; fid.MakeupFlow = 25; fid.Temperature = 300;
      fid.Fuel = fid.Utility = fid.Makeup = OnOffState.On;
      m_Status.Detector = new[] { new DetectorStatus() };
      Advance(0);
    }

    public bool Connected { get; private set; }
    public string FirmwareVersion { get { return "A.01.12"; } }
    public string SerialNumber { get { return "SIM-7890-0001"; } }
    public string WsdlVersion { get { return "2009-06-30"; } }
    public GC_Configuration Configuration { get; private set; }
    public PrivilegeLevel PrivilegeLevel { get; private set; }
    public KeyboardLockModeEnum KeyboardLock { get; set; }

    /// <summary>The modules this GC has: oven, a split/splitless inlet, a column and an FID at the front.</summary>
    private GC_Configuration CreateConfiguration()
    {
      var modules = new DriverConfiguration { Version = ConfigManager.DefaultConfigVersion };
      modules.Main = new MainDeviceConfig();
      modules.Main.ExtendedConfiguration = new ExtendedConfig
      {
        DeviceName = "GC", Installed = true, InstalledOnInstrument = TimebaseLocation.Front, FrontInstrument = 1,
        SignalSinkIP = "127.0.0.1", PressureUnit = "bar", Model = "7890", CommunicationType = Communication.SimulationType,
      };
      modules.Oven = new OvenConfig();
      modules.Oven.ExtendedConfiguration = new ExtendedConfig
      {
        DeviceName = "Oven", Installed = true, InstalledOnInstrument = TimebaseLocation.Front, CryoType = "NONE",
        MinTemperature = -80, MaxTemperature = 450, MaxTemperatureRate = 120, MinEquilibrationTime = 0, MaxEquilibrationTime = 999.99,
      };
      var detector = new DetectorConfig();
      detector.ExtendedConfiguration = new DetectorExtendedConfig
      {
        DeviceName = "FID", Installed = true, InstalledOnInstrument = TimebaseLocation.Front, Location = "Front",
        TypeID = DeviceTypeID.FID, ChannelRef_0 = "FrontSignal", MinTemp = 0, MaxTemp = 450, MinMakeup = 0, MaxMakeup = 100,
        MinFuel = 0, MaxFuel = 100, MinUtil = 0, MaxUtil = 800, MaxLitOffset = 10,
      };
      detector.EPCConfig.ExtendedConfiguration.Installed = true;
      modules.Detectors.Add(detector);
      var channel = new ChannelInfoConfig();
      channel.ExtendedConfiguration = new ExtendedConfig
      {
        ChannelInfoID = "FrontSignal", ChannelFactor = 1.0, ChannelOffset = 0.0, ChannelUnit = "pA", Port = 9601,
      };
      modules.Channels.Add(channel);

      var configuration = new GC_Configuration();
      configuration.Fixed.FWRevision.GCApplication = FirmwareVersion;
      configuration.Variable.Oven.MaximumTemperature = 450;
      configuration.Variable.Detector = new[] { new DetectorVariableConfiguration { FuelGas = GasID.H2, UtilityGas = GasID.Air, MakeupGas = GasID.N2, LitOffset = 2.0 } };
      using (var writer = new StringWriter())
      {
        new XmlSerializer(typeof(DriverConfiguration)).Serialize(writer, modules);
        configuration.DriverConfiguration = writer.ToString();
      }
      return configuration;
    }

    public bool Connect()
    {
      lock (m_Lock)
        Connected = !m_Disposed;
      return Connected;
    }

    public void Disconnect()
    {
      lock (m_Lock)
      {
        Connected = false;
        StopStatusUpdates();
      }
    }

    public bool SetPrivilegeLevel(PrivilegeLevel level, bool force)
    {
      lock (m_Lock)
      {
        // The GC is always held at some level; "Unknown" is no level it can be set to.
        if (level == PrivilegeLevel.Unknown)
          return false;
        PrivilegeLevel = level;
        return true;
      }
    }

    /// <summary>Takes a new method: the oven heads for its new setpoint and the GC is not ready until it is there.</summary>
    public bool SetMethod(Method method, VariableConfiguration variable)
    {
      if (method == null)
        return false;
      lock (m_Lock)
      {
        if (m_Status.RunState == RunStateEnum.RUNNING)
          return false;
        m_Method = Clone(method);
        m_MethodLoaded = true;
        if (variable != null)
          Configuration.Variable = Clone(variable);
        Advance(0);
      }
      return true;
    }

    public bool RunCommand(Transaction_GC_Command.Type command)
    {
      lock (m_Lock)
      {
        switch (command)
        {
          case Transaction_GC_Command.Type.Start:
            if (m_Status.Readiness != Readiness.MethodReady && m_Status.Readiness != Readiness.MethodReadyWithFault)
              return false;
            m_RunStart = DateTime.UtcNow;
            m_Status.StartTime = ToRunningTime(m_RunStart);
            m_Status.RunState = RunStateEnum.RUNNING;
            return true;
          case Transaction_GC_Command.Type.Stop:
          case Transaction_GC_Command.Type.Abort:
            m_Status.RunState = m_Status.RunState == RunStateEnum.RUNNING ? RunStateEnum.End : RunStateEnum.Ready;
            return true;
          default:
            return true;
        }
      }
    }

    public int SamplePrep(PreparationLocation tower, string command, string[] parameters)
    {
      return tower == PreparationLocation.GC ? 1 : 0;
    }

    /// <summary>The GC's status, configuration and a copy of its method as they are now.</summary>
    public Transaction_HandleGCStatusRequest Snapshot()
    {
      lock (m_Lock)
        return new Transaction_HandleGCStatusRequest(Clone(m_Status), Configuration, Clone(m_Method));
    }

    public void StartStatusUpdates()
    {
      lock (m_Lock)
      {
        if (m_StatusTimer == null && !m_Disposed)
          m_StatusTimer = new Timer(_ => StatusTick(), null, StatusIntervalMs, StatusIntervalMs);
      }
    }

    private void StopStatusUpdates()
    {
      if (m_StatusTimer != null)
      {
        m_StatusTimer.Dispose();
        m_StatusTimer = null;
      }
    }

    private void StatusTick()
    {
      Transaction_HandleGCStatusRequest status;
      lock (m_Lock)
      {
        if (!Connected)
          return;
        Advance(StatusIntervalMs / 1000.0);
        status = new Transaction_HandleGCStatusRequest(Clone(m_Status), Configuration, Clone(m_Method));
      }
      m_Communication.RaiseStatus(status);
    }

    /// <summary>Moves the oven toward its setpoint and ends a run after the method's hold time.</summary>
    private void Advance(double seconds)
    {
      TemperatureProgram oven = m_Method.GC.Oven.Setpoints.Temperature;
      double target = oven.State == OnOffState.On ? oven.InitialValue : 25.0;
      double actual = m_Status.Oven.Actual ?? 25.0;
      double step = OvenRatePerSecond * seconds;
      actual = Math.Abs(target - actual) <= step ? target : actual + Math.Sign(target - actual) * step;
      m_Status.Oven.Actual = actual;
      bool flame = m_Method.GC.Detector.Length > 0 && m_Method.GC.Detector[0].Setpoints.Flame == OnOffState.On;
      m_Status.Detector[0].Output = flame ? SignalAt((DateTime.UtcNow - DateTime.UtcNow.Date).TotalSeconds) / 7680.0 : 0.0;
      if (m_Method.GC.Detector.Length > 0)
      {
        DetectorSetpoints set = m_Method.GC.Detector[0].Setpoints;
        DetectorEPCStatus epc = m_Status.Detector[0].EPC;
        epc.Fuel_Actual = set.Fuel == OnOffState.On ? set.FuelFlow : 0.0;
        epc.Utility_Actual = set.Utility == OnOffState.On ? set.UtilityFlow : 0.0;
        epc.Makeup_Actual = set.Makeup == OnOffState.On ? set.MakeupFlow : 0.0;
        epc.Fuel = set.Fuel == OnOffState.On ? PneumaticState.Ready : PneumaticState.Off;
        epc.Utility = set.Utility == OnOffState.On ? PneumaticState.Ready : PneumaticState.Off;
        epc.Makeup = set.Makeup == OnOffState.On ? PneumaticState.Ready : PneumaticState.Off;
        m_Status.Detector[0].Thermal.Actual = set.Temperature;
      }
      if (m_Status.RunState == RunStateEnum.RUNNING)
      {
        // a method without a run time runs until it is stopped
        if (oven.InitialHoldTime > 0 && (DateTime.UtcNow - m_RunStart).TotalMinutes >= oven.InitialHoldTime)
          m_Status.RunState = RunStateEnum.End;
        return;
      }
      // a GC with a downloaded method is ready for a run once its oven is at the setpoint
      m_Status.Readiness = Math.Abs(target - actual) < 0.5 ? Readiness.MethodReady : Readiness.NotReady;
      if (m_MethodLoaded)
        m_Status.RunState = m_Status.Readiness == Readiness.MethodReady ? RunStateEnum.Ready : RunStateEnum.PreRun;
    }

    /// <summary>Connects to the driver's data socket and streams the detector signal until the driver closes it.</summary>
    public bool StartSignal(SubscribeToDataRequest request, StopDataHandler onStopped, ServiceMessageHandler message)
    {
      Uri target;
      if (request == null || request.SignalSource == null || !Uri.TryCreate(request.TargetEndPoint, UriKind.Absolute, out target))
        return false;
      uint frequency = request.SignalSource.P3 == 0 ? 10u : request.SignalSource.P3;
      var thread = new Thread(() => StreamSignal(target, frequency, request, onStopped, message));
      thread.IsBackground = true;
      thread.Name = "SimulatedGC signal";
      thread.Start();
      return true;
    }

    private void StreamSignal(Uri target, uint frequency, SubscribeToDataRequest request, StopDataHandler onStopped, ServiceMessageHandler message)
    {
      var serializer = new XmlSerializer(typeof(DataNotification));
      var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false) };
      long index = 0;
      long zero = 0;
      try
      {
        using (var client = new TcpClient(target.Host, target.Port))
        using (NetworkStream stream = client.GetStream())
        {
          bool first = true;
          bool forRun = request.RunStartTime != null && request.RunStartTime.Seconds != 0;
          while (!m_Disposed && Connected && (!forRun || m_Status.RunState == RunStateEnum.RUNNING))
          {
            int count = Math.Max(1, (int)(frequency * PackageIntervalMs / 1000));
            byte[] data = new byte[count * 8];
            for (int i = 0; i < count; i++, index++)
            {
              long value = SignalAt(index / (double)frequency);
              if (request.ZeroInfo != null && request.ZeroInfo.Zero && request.ZeroInfo.ZeroAt != null && Array.IndexOf(request.ZeroInfo.ZeroAt, (int)index) >= 0)
                zero = value;
              byte[] bytes = BitConverter.GetBytes(value - zero);
              if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
              Buffer.BlockCopy(bytes, 0, data, i * 8, 8);
            }
            var package = new DataNotification
            {
              SignalName = first ? "Signal" + request.SignalSource.P0 : null,
              SystemID = first ? SerialNumber : null,
              Frequency = (int)frequency,
              SignalSource = request.SignalSource,
              DataStartTime = request.StartTime ?? new RunningTime(),
              RunStartTime = request.RunStartTime,
              Data = new DataNotificationData { Value = data },
            };
            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, settings))
              serializer.Serialize(writer, package);
            byte[] packet = Encoding.UTF8.GetBytes(text.ToString());
            stream.Write(packet, 0, packet.Length);
            first = false;
            Thread.Sleep(PackageIntervalMs);
          }
        }
      }
      catch (Exception ex)
      {
        // the driver closed its data socket: the acquisition is over
        if (message != null && !(ex is IOException || ex is SocketException || ex is ObjectDisposedException))
          message(ex.Message);
      }
      // the GC ends the data of a run (or of a GC going away); the driver ends its own reading
      if ((m_Disposed || m_Status.RunState != RunStateEnum.RUNNING) && onStopped != null && request.RunStartTime != null && request.RunStartTime.Seconds != 0)
        onStopped();
    }

    /// <summary>The FID signal in raw counts at a time (s) after acquisition start: baseline, noise and three peaks.</summary>
    private long SignalAt(double seconds)
    {
      double pA = 2.0 + 0.01 * Math.Sin(seconds * 7.3);
      double[][] peaks = { new[] { 3.0, 40.0, 0.4 }, new[] { 6.0, 25.0, 0.5 }, new[] { 9.0, 60.0, 0.6 } };
      double cycle = seconds % 12.0;
      foreach (double[] peak in peaks)
        pA += peak[1] * Math.Exp(-0.5 * Math.Pow((cycle - peak[0]) / peak[2], 2));
      return (long)Math.Round(pA * 7680);
    }

    private static RunningTime ToRunningTime(DateTime time)
    {
      TimeSpan sinceMidnight = time - time.Date;
      return new RunningTime { Seconds = (uint)sinceMidnight.TotalSeconds, MicroSeconds = (uint)(sinceMidnight.Ticks % TimeSpan.TicksPerSecond / 10) };
    }

    private static T Clone<T>(T value)
    {
      var serializer = new XmlSerializer(typeof(T));
      using (var buffer = new MemoryStream())
      {
        serializer.Serialize(buffer, value);
        buffer.Position = 0;
        return (T)serializer.Deserialize(buffer);
      }
    }

    public void Dispose()
    {
      lock (m_Lock)
      {
        m_Disposed = true;
        Connected = false;
        StopStatusUpdates();
      }
    }
  }
}
