// Stands in for the real-time kernel, the native program that commands the instruments: it answers the instrument
// controller's bridge through the kernel's pipes. Its store tells the instruments, their symbols and values; its
// preflight thread checks methods and queued sequences on the instruments' drivers (run in the stand-in instrument
// host: a driver a host) and its raw data pipe hands the controller the data blocks of a run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Host = Mivotor.Chromeleon.InstrumentHost.InstrumentHost;
using HostAuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel;
using AuditLevel = Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel;

namespace Mivotor.Chromeleon.Kernel
{
  public class Kernel : IDisposable
  {
    private const int BufferSize = 1 << 20;
    private const int AcceptTimeout = 200;

    private readonly TextWriter m_Log;
    private readonly List<KernelInstrument> m_Instruments = new List<KernelInstrument>();
    private readonly List<InstrumentServerPipe> m_Servers = new List<InstrumentServerPipe>();
    private readonly List<Thread> m_Threads = new List<Thread>();
    private InstrumentServerPipe m_RawData;
    private Mutex m_ConfigurationMutex;
    private volatile bool m_Stopping;
    private int m_ConfigurationChangeCount = 1;

    public Kernel(TextWriter log)
    {
      m_Log = log == null ? TextWriter.Null : TextWriter.Synchronized(log);
    }

    /// <summary>Configures an instrument: its driver runs in a host of its own (the driver is configured and connected here).</summary>
    public void AddInstrument(string name, IDriver driver, string configuration)
    {
      var host = new Host(m_Log) { CheckActions = true };
      host.Start(driver, configuration);
      lock (m_Instruments)
      {
        m_Instruments.Add(new KernelInstrument(name, host));
        m_ConfigurationChangeCount++;
      }
      Log("instrument " + name);
    }

    /// <summary>The host that runs an instrument's driver.</summary>
    public Host Host(string instrument)
    {
      return Find(instrument).Host;
    }

    private KernelInstrument Find(string instrument)
    {
      lock (m_Instruments)
      {
        KernelInstrument found = m_Instruments.FirstOrDefault(i => string.Equals(i.Name, instrument, StringComparison.OrdinalIgnoreCase));
        if (found == null)
          throw new ArgumentException("The kernel has no instrument " + instrument + ".");
        return found;
      }
    }

    /// <summary>Opens the kernel's pipes (in the pipe folder of InstrumentServerPipe) and answers them.</summary>
    public void Start()
    {
      m_ConfigurationMutex = new Mutex(false, InstrumentServer.ConfigurationMutexName);
      Serve(InstrumentServer.StorePipeId, AnswerStore);
      Serve("DynamicPreflight", AnswerDynamicPreflight);
      Serve("DataToPreflight", AnswerPreflight);
      m_RawData = new InstrumentServerPipe("RawData");
      m_RawData.Create(PipeDirection.InOut, PipeMode.Message, BufferSize, 1);
      Log("kernel started (pipes in " + InstrumentServerPipe.Folder + ")");
    }

    public void Stop()
    {
      m_Stopping = true;
      lock (m_Servers)
      {
        foreach (InstrumentServerPipe server in m_Servers)
          server.Close();
      }
      if (m_RawData != null)
        m_RawData.Close();
      foreach (Thread thread in m_Threads)
        thread.Join(2000);
      lock (m_Instruments)
      {
        foreach (KernelInstrument instrument in m_Instruments)
          instrument.Host.Stop();
        m_Instruments.Clear();
      }
      if (m_ConfigurationMutex != null)
        m_ConfigurationMutex.Close();
      Log("kernel stopped");
    }

    public void Dispose()
    {
      Stop();
    }

    private void Log(string text)
    {
      m_Log.WriteLine("kernel: " + text);
    }

    #region Pipes

    /// <summary>Serves a pipe: each client on a thread of its own, its messages answered one by one.</summary>
    private void Serve(string pipeId, Action<InstrumentServerMessage, InstrumentServerPipe, ClientState> answer)
    {
      var server = new InstrumentServerPipe(pipeId);
      server.CreateForSeparateClients(BufferSize);
      lock (m_Servers)
        m_Servers.Add(server);
      var thread = new Thread(() =>
      {
        while (!m_Stopping)
        {
          InstrumentServerPipe client = server.AcceptClient(AcceptTimeout);
          if (client != null)
            new Thread(() => ServeClient(client, answer)) { IsBackground = true, Name = "Kernel " + pipeId + " client" }.Start();
        }
      }) { IsBackground = true, Name = "Kernel " + pipeId };
      m_Threads.Add(thread);
      thread.Start();
    }

    private void ServeClient(InstrumentServerPipe client, Action<InstrumentServerMessage, InstrumentServerPipe, ClientState> answer)
    {
      var state = new ClientState();
      using (client)
      {
        while (!m_Stopping && !state.Closed)
        {
          InstrumentServerMessage message;
          try
          {
            message = client.Receive(AcceptTimeout);
          }
          catch (System.IO.PipeException)
          {
            return;
          }
          if (message == null)
            continue;
          try
          {
            answer(message, client, state);
          }
          catch (Exception exception)
          {
            Log("error answering " + message.Type + ": " + exception.Message);
          }
        }
      }
    }

    /// <summary>What the kernel keeps of a client between its messages (a ready check it collects).</summary>
    private class ClientState
    {
      public bool Closed;
      public ReadyCheck Check;
    }

    #endregion

    #region Store

    private void AnswerStore(InstrumentServerMessage question, InstrumentServerPipe client, ClientState state)
    {
      switch (question.Type)
      {
        case "GetConfiguration":
          var configuration = new InstrumentServerMessage("Configuration");
          lock (m_Instruments)
          {
            configuration.SetParameter("InstrumentCount", m_Instruments.Count);
            configuration.SetParameter("ConfigurationChangeCount", m_ConfigurationChangeCount);
            configuration.SetParameter("SymbolTableUpdateCount", 0);
            for (int i = 0; i < m_Instruments.Count; i++)
              configuration.SetParameter("Instrument" + i.ToString(CultureInfo.InvariantCulture), m_Instruments[i].Name);
          }
          client.Send(configuration);
          break;
        case "GetSymbols":
          var symbols = new InstrumentServerMessage("Symbols", question.Instrument);
          symbols.SetPayload(Encoding.UTF8.GetBytes(Find(question.Instrument).Symbols.Xml.ToString()));
          client.Send(symbols);
          break;
        case "GetPropertyValues":
          KernelInstrument instrument = Find(question.Instrument);
          var values = new InstrumentServerMessage("PropertyValues", question.Instrument);
          foreach (string path in instrument.Symbols.PropertyPaths)
            values.SetParameter(path, instrument.Host.GetValue(path));
          client.Send(values);
          break;
        default:
          Log("the store does not know " + question.Type);
          break;
      }
    }

    #endregion

    #region Methods run directly (the dynamic preflight pipe)

    private static readonly string[] s_MethodCommands = { "CheckMethodSemantics", "ReadyCheckMethod", "CheckAndStartMethod", "ForceStartMethod" };

    private void AnswerDynamicPreflight(InstrumentServerMessage message, InstrumentServerPipe client, ClientState state)
    {
      if (message.Type == "ClosePipe")
      {
        state.Closed = true;
        return;
      }
      if (message.Type == "LogMessage")
      {
        Log(string.Format("audit {0}: {1}", message.Instrument, message.ParameterValue("Message") ?? message.ParameterValue("MessageText")));
        return;
      }
      if (!s_MethodCommands.Contains(message.Type))
      {
        Log("the preflight thread does not know " + message.Type);
        return;
      }
      KernelInstrument instrument = Find(message.Instrument);
      MethodDecoder decoder = instrument.Decode(message);
      var findings = decoder.Problems.Select(p => new KeyValuePair<AuditLevel, string>(AuditLevel.Error, p)).ToList();
      if (message.Type != "CheckMethodSemantics" && decoder.Problems.Count == 0)
        findings.AddRange(instrument.Check(decoder.Lines));
      foreach (KeyValuePair<AuditLevel, string> finding in findings)
        client.Send(Result(message.Instrument, finding.Key, finding.Value, null));
      bool errors = findings.Any(f => f.Key >= AuditLevel.Error);
      if (message.Type == "ForceStartMethod" || (message.Type == "CheckAndStartMethod" && !errors))
      {
        List<string> lines = decoder.Lines;
        ThreadPool.QueueUserWorkItem(_ => instrument.Run(lines));
      }
      var response = new InstrumentServerMessage("CommandResponse", message.Instrument);
      response.SetParameter("Success", true);
      client.Send(response);
    }

    private static InstrumentServerMessage Result(string instrument, AuditLevel level, string text, string responsePipeId)
    {
      var result = new InstrumentServerMessage("ReadyCheckResult", instrument) { ResponsePipeId = responsePipeId };
      result.SetParameter("Level", ConvertEnum.ToChromeleon6(level));
      result.SetParameter("Message", text);
      return result;
    }

    #endregion

    #region Queued sequences (the preflight pipe of the data thread)

    /// <summary>A ready check the data thread sends piece by piece: its sequences' injections and methods, and the findings so far.</summary>
    private class ReadyCheck
    {
      public string ResponsePipeId;
      public readonly Dictionary<string, InstrumentServerMessage> Methods = new Dictionary<string, InstrumentServerMessage>(StringComparer.OrdinalIgnoreCase);
      public readonly List<InstrumentServerMessage> Injections = new List<InstrumentServerMessage>();
      public readonly List<InstrumentServerMessage> Findings = new List<InstrumentServerMessage>();
    }

    private void AnswerPreflight(InstrumentServerMessage message, InstrumentServerPipe client, ClientState state)
    {
      switch (message.Type)
      {
        case "BeginReadyCheck":
        case "BeginSequenceStart":
        case "BeginSequenceUpdate":
        case "BeginQueueMethodCheck":
          state.Check = new ReadyCheck { ResponsePipeId = message.ResponsePipeId };
          break;
        case "AddInstrumentMethod":
          if (state.Check != null)
            state.Check.Methods[message.ParameterValue("Name") ?? string.Empty] = message;
          break;
        case "AddInjection":
          if (state.Check != null)
            state.Check.Injections.Add(message);
          break;
        case "ReadyCheckResult":
        case "AddInstrumentMethodCheckResult":
          // What the controller found itself goes back with the kernel's findings.
          if (state.Check != null)
            state.Check.Findings.Add(message);
          break;
        case "FinishReadyCheck":
        case "FinishCheckAndStartQueue":
        case "ForceQueueStart":
        case "StartSequence":
        case "UpdateSequence":
          FinishReadyCheck(message, client, state);
          break;
        case "CancelPreflight":
          state.Check = null;
          break;
        default:
          // The rest (sequences, custom variables, free space, memory, licences ...) the stand-in only takes note of.
          break;
      }
    }

    private void FinishReadyCheck(InstrumentServerMessage finish, InstrumentServerPipe client, ClientState state)
    {
      ReadyCheck check = state.Check ?? new ReadyCheck { ResponsePipeId = finish.ResponsePipeId };
      state.Check = null;
      string responsePipeId = finish.ResponsePipeId ?? check.ResponsePipeId;
      string instrumentName = finish.Instrument;
      var results = new List<InstrumentServerMessage>();
      foreach (InstrumentServerMessage found in check.Findings)
      {
        var result = new InstrumentServerMessage("ReadyCheckResult", found.Instrument ?? instrumentName) { ResponsePipeId = responsePipeId };
        foreach (string name in found.ParameterNames)
          result.SetParameter(name, found.ParameterValue(name));
        results.Add(result);
      }
      if (check.Injections.Count > 0)
      {
        KernelInstrument instrument = Find(instrumentName ?? check.Injections[0].Instrument);
        foreach (KeyValuePair<AuditLevel, string> finding in instrument.CheckSequence(check.Injections, check.Methods))
          results.Add(Result(instrument.Name, finding.Key, finding.Value, responsePipeId));
      }
      if (finish.Type == "FinishCheckAndStartQueue" || finish.Type == "ForceQueueStart")
        results.Add(Result(instrumentName, AuditLevel.Error, "The kernel stand-in checks queued sequences but does not run them.", responsePipeId));
      foreach (InstrumentServerMessage result in results)
        client.Send(result);
      var levels = results.Select(r => (AuditLevel)(r.ParameterValueAsInt("Level") ?? 0)).ToList();
      var response = new InstrumentServerMessage("ReadyCheckResponse", instrumentName) { ResponsePipeId = responsePipeId };
      response.SetParameter("ReadyCheckHasErrors", levels.Any(l => l >= AuditLevel.Error));
      response.SetParameter("ReadyCheckHasWarnings", levels.Any(l => l == AuditLevel.Warning));
      response.SetParameter("StartedQueue", false);
      client.Send(response);
    }

    #endregion

    #region Runs

    /// <summary>
    /// Runs an injection's program on an instrument (the host's program steps) and hands the controller its data: for each
    /// channel that acquired, a signal of the injection (CreateSignal, SignalData with the points, CloseSignal) on the raw
    /// data pipe. Returns the points sent per channel (their values, one per step of the channel).
    /// </summary>
    public IDictionary<string, IList<double>> RunInjection(string instrumentName, Uri injectionUrl, IEnumerable<string> program)
    {
      KernelInstrument instrument = Find(instrumentName);
      instrument.Run(program.ToList());
      var sent = new Dictionary<string, IList<double>>();
      foreach (KernelChannel channel in instrument.Channels())
      {
        IList<double> values = instrument.Host.Data(channel.Name).Select(v => v * channel.Factor).ToList();
        if (values.Count == 0)
          continue;
        SendSignal(instrument, injectionUrl, channel, values);
        sent[channel.Name] = values;
      }
      return sent;
    }

    private void SendSignal(KernelInstrument instrument, Uri injectionUrl, KernelChannel channel, IList<double> values)
    {
      var create = new InstrumentServerMessage("CreateSignal", instrument.Name);
      create.SetParameter("InjectionUrl", injectionUrl == null ? string.Empty : injectionUrl.ToString());
      create.SetParameter("ChannelName", channel.Name);
      create.SetParameter("PointFormat", "DoubleDouble");
      create.SetParameter("TimeUnit", "min");
      create.SetParameter("SignalUnit", channel.Unit);
      create.SetParameter("SignalQuantity", channel.Quantity);
      create.SetParameter("DetectorDevice", channel.Name);
      create.SetParameter("DetectorRangeMax", channel.RangeMax);
      create.SetParameter("LegacyFactor", 1.0);
      create.SetParameter("Label", channel.Name);
      create.SetParameter("DriverId", instrument.DriverId);
      create.SetParameter("IsEvaluated", 1);
      create.SetParameter("IsContinuous", 1);
      var data = new InstrumentServerMessage("SignalData", instrument.Name);
      data.SetParameter("InjectionUrl", create.ParameterValue("InjectionUrl"));
      data.SetParameter("ChannelName", channel.Name);
      data.SetParameter("PointCount", values.Count);
      using (var stream = new MemoryStream())
      using (var writer = new BinaryWriter(stream))
      {
        for (int i = 0; i < values.Count; i++)
        {
          writer.Write(i * channel.StepMinutes);
          writer.Write(values[i]);
        }
        writer.Flush();
        data.SetPayload(stream.ToArray());
      }
      var close = new InstrumentServerMessage("CloseSignal", instrument.Name);
      close.SetParameter("InjectionUrl", create.ParameterValue("InjectionUrl"));
      close.SetParameter("ChannelName", channel.Name);
      foreach (InstrumentServerMessage message in new[] { create, data, close })
        SendRawData(message);
      Log(string.Format(CultureInfo.InvariantCulture, "sent {0} points of {1} for {2}", values.Count, channel.Name, injectionUrl));
    }

    /// <summary>Sends on the raw data pipe once the controller's raw data thread is connected (within a minute).</summary>
    private void SendRawData(InstrumentServerMessage message)
    {
      DateTime end = DateTime.UtcNow.AddMinutes(1);
      while (!m_RawData.Send(message))
      {
        if (DateTime.UtcNow > end)
          throw new TimeoutException("The controller's raw data thread is not connected to the kernel.");
        Thread.Sleep(50);
      }
    }

    #endregion
  }
}
