// Stands in for the instrument vendor's control framework: the connection to a simulated instrument. It keeps
// the instrument's state (connected, on/off, settings, method), answers direct commands, runs methods and
// produces the signals its detectors would give (a baseline with the peaks the configuration names).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Agilent.InstrumentControl.Interface;

namespace Agilent.InstrumentControl.Framework
{
  public class Control : ConfiguredObject, IICControl
  {
    private readonly object m_Lock = new object();
    private readonly Stopwatch m_Clock = new Stopwatch();
    private readonly Dictionary<string, string> m_State = new Dictionary<string, string>();
    private readonly Dictionary<string, double> m_Fetched = new Dictionary<string, double>();
    private readonly Dictionary<string, double> m_RunFetched = new Dictionary<string, double>();
    private IICLoggingService m_Logging;
    private IICDataService m_DataService;
    private bool m_Connected;
    private bool m_On;
    private string m_Method;
    private string m_Pretreatment;
    private int m_RunCount;
    private RunID m_Run;
    private double m_RunStart = -1;
    private double m_AbortAt = -1;
    private bool m_RunEnded;
    private bool m_PreSequenceDone;
    private bool m_PostSequenceDone;
    private IICSampleList m_Sequence;

    public event EventHandler<ConnectionStateEventArgs> ConnectionStateEvent;
    public event EventHandler<ErrorStateEventArgs> ErrorStateEvent;
    public event EventHandler<InstrumentNotificationEventArgs> InstrumentNotificationEvent;
    public event EventHandler<ReadyStateEventArgs> ReadyStateEvent;
    public event EventHandler<RunStateEventArgs> RunStateEvent;
    public event AdHocRunStartEventHandler AdHocRunStart;
    public event ControlAbortEventHandler ControlAbort;
    public event SequenceLineLockEventHandler SequenceLineLocked;

    public void SetLoggingService(IICLoggingService loggingService) { m_Logging = loggingService; }
    public void SetDataService(IICDataService dataService) { m_DataService = dataService; }

    private void Log(string text)
    {
      if (m_Logging != null)
        m_Logging.Log(false, "simulated instrument: " + text);
    }

    private double Now { get { return m_Clock.Elapsed.TotalSeconds; } }

    private void Require(bool condition, string what)
    {
      if (!condition)
        throw new InstrumentControlException(what);
    }

    #region Connection and state

    public void Initialize()
    {
      Checked.Devices.ToString();
      lock (m_Lock)
      {
        m_Connected = true;
        m_Clock.Restart();
        m_Fetched.Clear();
        if (m_Method == null)
          m_Method = new Method { Configuration = Configuration }.DefaultMethod;
      }
      Log("connected" + (m_DataService != null && !string.IsNullOrEmpty(m_DataService.UserInfo) ? " for " + m_DataService.UserInfo : string.Empty));
      ConnectionStateEvent?.Invoke(this, new ConnectionStateEventArgs { State = ConnectionStates.Online });
      ErrorStateEvent?.Invoke(this, new ErrorStateEventArgs { State = ErrorStates.Ok });
      RunStateEvent?.Invoke(this, new RunStateEventArgs { State = RunStates.Idle });
      ReadyStateEvent?.Invoke(this, new ReadyStateEventArgs { State = m_On ? ReadyStates.Ready : ReadyStates.NotReady });
    }

    public void Terminate()
    {
      lock (m_Lock)
      {
        m_Connected = false;
        m_Clock.Stop();
      }
      Log("disconnected");
      ConnectionStateEvent?.Invoke(this, new ConnectionStateEventArgs { State = ConnectionStates.Offline });
    }

    public void TurnOn() { Switch(null, true); }
    public void TurnOff() { Switch(null, false); }

    /// <summary>Switches one module; the instrument is on while any module is.</summary>
    public void TurnOn(string deviceID) { Switch(deviceID, true); }
    public void TurnOff(string deviceID) { Switch(deviceID, false); }

    /// <summary>Switches one module, or every module when none is named.</summary>
    private void Switch(string deviceID, bool on)
    {
      bool ready;
      lock (m_Lock)
      {
        Require(m_Connected, "the instrument is not connected");
        Require(deviceID == null || Checked.Find(deviceID) != null, "no module " + deviceID);
        foreach (DeviceInfo device in Checked.Devices.Where(d => deviceID == null || d.DeviceID == deviceID))
          m_State[device.DeviceID + "/Power"] = on ? "On" : "Off";
        ready = m_On = Checked.Devices.Any(d => m_State.ContainsKey(d.DeviceID + "/Power") && m_State[d.DeviceID + "/Power"] == "On");
      }
      Log((deviceID ?? "modules") + (on ? " on" : " off"));
      ReadyStateEvent?.Invoke(this, new ReadyStateEventArgs { State = ready ? ReadyStates.Ready : ReadyStates.NotReady });
    }

    /// <summary>The status of every module: &lt;Status&gt;&lt;Value Device="" ID=""&gt;...&lt;/Value&gt;...&lt;/Status&gt;.</summary>
    public string UploadStatus()
    {
      var doc = new XmlDocument();
      XmlElement root = doc.CreateElement("Status");
      doc.AppendChild(root);
      lock (m_Lock)
      {
        root.SetAttribute("Connection", m_Connected ? "Online" : "Offline");
        root.SetAttribute("Run", m_Run == null ? "Idle" : m_RunStart < 0 ? "Prepared" : "Running");
        foreach (DeviceInfo device in Checked.Devices)
        {
          foreach (string id in new[] { "Power" }.Concat(Checked.Properties(device.DeviceID, "status").Select(p => Xml.Text(p, "ID"))))
          {
            XmlElement value = doc.CreateElement("Value");
            value.SetAttribute("Device", device.DeviceID);
            value.SetAttribute("ID", id);
            value.InnerText = StatusValue(device.DeviceID, id) ?? string.Empty;
            root.AppendChild(value);
          }
        }
      }
      return doc.OuterXml;
    }

    private string StatusValue(string deviceID, string id)
    {
      string value;
      if (id == "Power")
        return m_State.TryGetValue(deviceID + "/Power", out value) ? value : "Off";
      if (m_State.TryGetValue(deviceID + "/" + id, out value))
        return value;
      XmlNode property = Checked.Properties(deviceID, "status").FirstOrDefault(p => Xml.Text(p, "ID") == id);
      return property != null ? Xml.Text(property, "Default") : null;
    }

    internal override string ValueOf(string deviceID, string resource, string id)
    {
      lock (m_Lock)
      {
        if (resource == "status")
          return StatusValue(deviceID, id);
        var method = new Method { Configuration = Configuration, Method = m_Method ?? new Method { Configuration = Configuration }.DefaultMethod };
        return method.ValueOf(deviceID, resource, id);
      }
    }

    /// <summary>
    /// Commands the instrument answers: "GET device id" gives a status value, "SET device id value" changes
    /// one, "MODULES" lists the modules, "START" starts a run on the instrument itself (as its start key does).
    /// </summary>
    public void DoDirectControl(string command, out string response)
    {
      string[] words = (command ?? string.Empty).Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
      RunID started = null;
      lock (m_Lock)
      {
        Require(m_Connected, "the instrument is not connected");
        string verb = words.Length > 0 ? words[0].ToUpperInvariant() : string.Empty;
        if (verb == "START" && words.Length == 1)
        {
          if (!m_On || (m_Run != null && !m_RunEnded))
            response = "ERROR not ready to start a run";
          else
          {
            started = m_Run = new RunID(string.Format(CultureInfo.InvariantCulture, "Run{0}-AdHoc", ++m_RunCount));
            m_RunEnded = false;
            m_RunStart = Now;
            m_RunFetched.Clear();
            response = "OK " + m_Run.ID;
          }
        }
        else if (verb == "MODULES" && words.Length == 1)
          response = string.Join(" ", Checked.Devices.Select(d => d.DeviceID));
        else if (verb == "GET" && words.Length == 3 && Checked.Find(words[1]) != null)
          response = StatusValue(words[1], words[2]) ?? "ERROR no value " + words[2];
        else if (verb == "SET" && words.Length == 4 && Checked.Find(words[1]) != null)
        {
          m_State[words[1] + "/" + words[2]] = words[3];
          response = "OK";
        }
        else
          response = "ERROR unknown command: " + command;
      }
      Log(command + " -> " + response);
      if (started != null)
      {
        AdHocRunStart?.Invoke(this, new AdHocRunStartEventArgs { RunID = started });
        RunStateEvent?.Invoke(this, new RunStateEventArgs { State = RunStates.Running });
      }
    }

    public IICDetailedStateInfo[] GetDetailedStateInfos()
    {
      lock (m_Lock)
        return Checked.Devices.Select(d => (IICDetailedStateInfo)new DetailedStateInfo(d, m_Connected, m_On)).ToArray();
    }

    #endregion

    #region Methods and runs

    public string UploadMethod() { lock (m_Lock) return m_Method; }
    public string UploadPretreatment() { lock (m_Lock) return m_Pretreatment ?? new Pretreatment { Configuration = Configuration }.DefaultPretreatment; }

    public void DownloadMethod(string method, bool resolve)
    {
      var check = new Method { Configuration = Configuration };
      string text = resolve ? check.AutomaticallyResolve(method) : method;
      check.Method = text;
      lock (m_Lock)
        m_Method = text;
      Log("method downloaded, run time " + check.Runtime.ToString(CultureInfo.InvariantCulture) + " s");
    }

    public void DownloadPretreatment(string pretreatment)
    {
      new Pretreatment { Configuration = Configuration }.Pretreatment = pretreatment;
      lock (m_Lock)
        m_Pretreatment = pretreatment;
    }

    public void SetRunParameter(IICRunParameter[] runParameters) { }

    public IICRunID InitializeForRun(IICInitializeRunInfo runInfo)
    {
      lock (m_Lock)
      {
        Require(m_Connected, "the instrument is not connected");
        Require(m_Run == null || m_RunEnded, "a run is in progress");
        m_Run = new RunID(string.Format(CultureInfo.InvariantCulture, "Run{0}-{1}", ++m_RunCount, runInfo.Mode));
        m_RunStart = -1;
        m_RunEnded = false;
        return m_Run;
      }
    }

    public bool IsInitializedForRun() { lock (m_Lock) return m_Run != null && !m_RunEnded; }
    public void InitializeForInjection() { Require(IsInitializedForRun(), "the instrument is not initialized for a run"); }
    public bool IsReadyForInjection() { lock (m_Lock) return m_Connected && m_On && m_Run != null && !m_RunEnded; }

    /// <summary>Injects; the injection starts the run, as on the instrument.</summary>
    public void PerformInjection(IICInjectionInfo2[] injectionInfos)
    {
      Require(IsReadyForInjection(), "the instrument is not ready for an injection");
      foreach (IICInjectionInfo2 info in injectionInfos.Where(i => i != null && i.Injection != null))
        Log(string.Format(CultureInfo.InvariantCulture, "{0} injects {1} from {2}", info.InjectorID, info.Injection.Volume, info.Injection.InjectionLocation));
      StartRun();
    }

    public void PerformPretreatInjection(IICInjectionInfo2[] injectionInfos) { PerformInjection(injectionInfos); }

    public void StartRun()
    {
      lock (m_Lock)
      {
        Require(IsReadyForInjection(), "the instrument is not ready to run");
        m_RunStart = Now;
        m_RunFetched.Clear();
      }
      Log(m_Run.ID + " started");
      RunStateEvent?.Invoke(this, new RunStateEventArgs { State = RunStates.Running });
    }

    /// <summary>Ends the run now; the signals end at this time.</summary>
    public void AbortRun()
    {
      lock (m_Lock)
      {
        if (m_Run == null || m_RunEnded)
          return;
        if (m_RunStart < 0)
          m_RunEnded = true;
        else
          m_AbortAt = Now - m_RunStart;
      }
      Log("run aborted");
    }

    private double RunLength
    {
      get { return m_AbortAt >= 0 ? m_AbortAt : new Method { Configuration = Configuration, Method = m_Method }.Runtime; }
    }

    public bool IsRunComplete()
    {
      bool complete;
      lock (m_Lock)
      {
        complete = m_Run != null && (m_RunEnded || (m_RunStart >= 0 && Now - m_RunStart >= RunLength));
        if (complete && !m_RunEnded)
        {
          m_RunEnded = true;
          m_AbortAt = -1;
        }
      }
      if (complete)
        RunStateEvent?.Invoke(this, new RunStateEventArgs { State = RunStates.End });
      return complete;
    }

    #endregion

    #region Data

    /// <summary>The detector signal at a time (s): baseline, noise and the peaks a signal names ("min:height,...").</summary>
    private double Signal(SignalInfo signal, double seconds)
    {
      if (!m_On)
        return 0.0;
      double minutes = seconds / 60.0, y = 0.5 + 0.01 * Math.Sin(seconds * 7.0);
      string peaks = Xml.Text(signal.Node, "Peaks", "0.5:50,1.2:120,2.0:80");
      foreach (string peak in peaks.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] p = peak.Split(':');
        double at = double.Parse(p[0], CultureInfo.InvariantCulture), height = double.Parse(p[1], CultureInfo.InvariantCulture);
        y += height * Math.Exp(-Math.Pow(minutes - at, 2) / (2 * 0.03 * 0.03));
      }
      return y / signal.YAxisScaleFactor;
    }

    /// <summary>The points of a signal from its last fetch up to a time, at its sampling rate.</summary>
    private void Points(Dictionary<string, double> fetched, SignalInfo signal, double until, List<double> x, List<double> y)
    {
      double step = 1.0 / signal.SamplingFrequency, from;
      if (!fetched.TryGetValue(signal.ID, out from))
        from = 0;
      int count = (int)Math.Floor((until - from) / step + 1e-9);
      for (int i = 1; i <= count; i++)
      {
        x.Add(from + i * step);
        y.Add(Signal(signal, from + i * step));
      }
      fetched[signal.ID] = from + count * step;
    }

    public IICMonitorSignalData[] GetMonitorSignalData()
    {
      lock (m_Lock)
      {
        if (!m_Connected)
          return new IICMonitorSignalData[0];
        var result = new List<IICMonitorSignalData>();
        foreach (SignalInfo signal in Checked.OfKind("Monitor"))
        {
          var data = new SignalData(signal.ID, null, false);
          Points(m_Fetched, signal, Now, data.X, data.Y);
          result.Add(data);
        }
        return result.ToArray();
      }
    }

    private IICXYSignalData[] RunData(string kind)
    {
      lock (m_Lock)
      {
        if (m_Run == null || m_RunStart < 0)
          return new IICXYSignalData[0];
        double length = RunLength, until = Math.Min(Now - m_RunStart, length);
        var result = new List<IICXYSignalData>();
        foreach (SignalInfo signal in Checked.OfKind(kind))
        {
          double fetched;
          if (m_RunFetched.TryGetValue(signal.ID, out fetched) && fetched < 0)
            continue;
          var data = new SignalData(signal.ID, m_Run, until >= length);
          Points(m_RunFetched, signal, until, data.X, data.Y);
          if (data.EndOfData)
            m_RunFetched[signal.ID] = -1;
          result.Add(data);
        }
        return result.ToArray();
      }
    }

    public IICXYSignalData[] GetChromSignalData() { return RunData("Chrom"); }
    public IICXYSignalData[] GetAuxSignalData() { return RunData("Aux"); }
    public IICSpectrumData[] GetSpectrumSignalData() { return new IICSpectrumData[0]; }
    public IICAnalyticalResultData[] GetAnalyticalResultData() { return new IICAnalyticalResultData[0]; }

    #endregion

    #region Sequences

    public void StartFullSequenceMode() { lock (m_Lock) m_Sequence = null; }
    public void DownloadSequence(IICSampleList sequence) { lock (m_Lock) m_Sequence = sequence; }
    public void EndFullSequenceMode(SequenceModeEndReason reason) { lock (m_Lock) m_Sequence = null; Log("sequence mode ended: " + reason); }
    public int RequestLockedSequenceLineNumber() { lock (m_Lock) return m_Sequence != null && m_Sequence.SampleEntries.Length > 0 ? m_Sequence.SampleEntries[0].LineNumber : 0; }
    public void PerformPreSequencePhase() { lock (m_Lock) m_PreSequenceDone = true; }
    public bool IsPerformedPreSequencePhase() { lock (m_Lock) return m_PreSequenceDone; }
    public void PerformPostSequencePhase() { lock (m_Lock) m_PostSequenceDone = true; }
    public bool IsPerformedPostSequencePhase() { lock (m_Lock) return m_PostSequenceDone; }

    #endregion

    public override void Dispose()
    {
      if (m_Connected)
        Terminate();
    }
  }

  internal class RunID : IICRunID
  {
    internal RunID(string id) { ID = id; }
    public string ID { get; }
    public override string ToString() { return ID; }
  }

  internal class SignalData : IICXYSignalData, IICMonitorSignalData
  {
    internal SignalData(string signalID, IICRunID runID, bool endOfData)
    {
      SignalID = signalID;
      RunID = runID;
      EndOfData = endOfData;
    }

    internal List<double> X { get; } = new List<double>();
    internal List<double> Y { get; } = new List<double>();
    public IICRunID RunID { get; }
    public string SignalID { get; }
    public bool EndOfData { get; }
    public double[] XData { get { return X.ToArray(); } }
    public double[] YData { get { return Y.ToArray(); } }
  }

  internal class DetailedStateInfo : IICDetailedStateInfo
  {
    internal DetailedStateInfo(DeviceInfo device, bool connected, bool on)
    {
      DeviceInfo = device;
      ConnectionStateDescription = new[] { connected ? "connected" : "not connected" };
      ErrorStateDescription = new string[0];
      ReadyStateDescription = new[] { on ? "on" : "off" };
    }

    public IICDeviceInfo DeviceInfo { get; }
    public string[] ConnectionStateDescription { get; }
    public string[] ErrorStateDescription { get; }
    public string[] ReadyStateDescription { get; }
  }
}
