// Stands in for the instrument host: runs a program (an instrument method) the way a sample run does —
// preflight on every device, transfer of the preflight to the run, then the steps at their times.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.InstrumentHost
{
  public partial class InstrumentHost
  {
    /// <summary>
    /// Runs a program. Each line is a step, optionally after its time in minutes:
    /// "[minutes] set Device.Property=value", "[minutes] run Device.Command [Param=value ...]",
    /// "[minutes] broadcast Name". The preflight (ready check) runs first on every device
    /// (OnPreflightBegin, the steps' preflight events, OnPreflightEnd), then OnTransferPreflightToRun,
    /// then the steps run in time order; the host waits for each step's time. A line "blob Key base64"
    /// hands the run context a keyed block of data (a method of an outside program), as a method carries it;
    /// the devices hear of each block added (OnPreflightBlobAdded).
    /// </summary>
    public void RunProgram(IEnumerable<string> lines)
    {
      RunContext.Steps steps = ParseProgram(lines);
      Log(string.Format("program: {0} steps, preflight", steps.Count));
      RunContext preflight = null;
      Action check = () => preflight = Preflight(steps, Blobs(lines), new RunContext { IsSample = true, IsReadyCheck = true, IsPreExecCheck = true });
      if (CheckActions)
        WaitUntilAccepted(() => Accepted(check, () => Transfer(preflight)));
      else
      {
        check();
        Transfer(preflight);
      }
      Run(steps, preflight);
      Log("program: end");
    }

    /// <summary>
    /// The ready check of a program without running it: its preflight on every device, as a sample's is. The result is
    /// what the devices reported meanwhile, by level ("Device: text").
    /// </summary>
    public IList<KeyValuePair<AuditLevel, string>> CheckProgram(IEnumerable<string> lines)
    {
      RunContext.Steps steps = ParseProgram(lines);
      return Reports(() => Preflight(steps, Blobs(lines), new RunContext { IsSample = true, IsReadyCheck = true, IsPreExecCheck = true }));
    }

    /// <summary>The refusals of a check, then (when there are none) the failures of handing it over to the run.</summary>
    private List<string> Accepted(Action check, Action handOver)
    {
      List<string> refusals = Refused(check, Refusing);
      return refusals.Count > 0 ? refusals : Refused(handOver, Failing);
    }

    private RunContext.Steps ParseProgram(IEnumerable<string> lines)
    {
      var steps = new RunContext.Steps();
      foreach (string line in lines)
      {
        string text = line.Trim();
        if (text.Length == 0 || text.StartsWith("#") || text.StartsWith("blob "))
          continue;
        steps.Add(ParseStep(text));
      }
      steps.Sort((a, b) => a.Retention.Minutes.CompareTo(b.Retention.Minutes));
      return steps;
    }

    /// <summary>The keyed data blocks of "blob Key base64" lines.</summary>
    private static List<Mivotor.Chromeleon.DDK.Implementation.BlobFE> Blobs(IEnumerable<string> lines)
    {
      return lines.Select(l => l.Trim().Split(' ')).Where(w => w[0] == "blob")
        .Select(w => new Mivotor.Chromeleon.DDK.Implementation.BlobFE(w[1], Convert.FromBase64String(w[2]))).ToList();
    }

    /// <summary>The check of a program on every device, in the given context (what it checks for).</summary>
    private RunContext Preflight(RunContext.Steps steps, IEnumerable<Mivotor.Chromeleon.DDK.Implementation.BlobFE> blobs, RunContext preflight)
    {
      var devices = Devices.ToList();
      preflight.InstrumentID = InstrumentMap ?? 1;
      preflight.ProgramSteps = steps;
      preflight.ProgramTime = steps.Count > 0 ? steps[steps.Count - 1].Retention : new RetentionTime();
      preflight.UserInfo = RunContext.HostUser;
      foreach (var blob in blobs)
      {
        preflight.BlobData.Add(blob);
        foreach (HostDevice device in devices)
          device.PreflightBlobAdded(preflight);
      }
      foreach (HostDevice device in devices)
        device.PreflightBegin(preflight);
      foreach (ProgramStep step in steps)
        step.Run(this, preflight);
      foreach (HostDevice device in devices)
        device.PreflightEnd(preflight);
      return preflight;
    }

    /// <summary>Hands a checked program to the devices for its run.</summary>
    private void Transfer(RunContext preflight)
    {
      foreach (HostDevice device in Devices)
        device.TransferPreflightToRun(preflight);
    }

    /// <summary>Runs the steps of a program handed over, at their times, after what the run starts with.</summary>
    private void Run(RunContext.Steps steps, RunContext preflight, Action<RunContext> begin = null)
    {
      Log("program: run");
      var run = new RunContext { IsExecution = true, IsSample = preflight.IsSample, InstrumentID = preflight.InstrumentID, ProgramSteps = steps,
        ProgramTime = preflight.ProgramTime, UserInfo = RunContext.HostUser, CustomData = preflight.CustomData };
      run.BlobData.AddRange(preflight.BlobData);
      if (begin != null)
        begin(run);
      DateTime start = DateTime.UtcNow;
      foreach (ProgramStep step in steps)
      {
        TimeSpan due = TimeSpan.FromMinutes(step.Retention.Minutes) - (DateTime.UtcNow - start);
        if (due > TimeSpan.Zero)
          Thread.Sleep(due);
        step.Run(this, run);
      }
    }

    private ProgramStep ParseStep(string text)
    {
      double minutes = 0.0;
      string[] words = text.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
      if (double.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out minutes))
        text = words.Length > 1 ? words[1].Trim() : string.Empty;
      else
        minutes = 0.0;
      var time = new RetentionTime(minutes);
      string[] parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      switch (parts.Length > 0 ? parts[0].ToLowerInvariant() : string.Empty)
      {
        case "set":
          string assignment = text.Substring(parts[0].Length).Trim();
          int equals = assignment.IndexOf('=');
          if (equals <= 0)
            throw new FormatException("set Device.Property=value: " + text);
          HostProperty property = FindProperty(assignment.Substring(0, equals).Trim());
          string value = assignment.Substring(equals + 1).Trim();
          return new AssignmentStep(time, property, value);
        case "run":
          int dot = parts.Length > 1 ? parts[1].IndexOf('.') : -1;
          if (dot <= 0)
            throw new FormatException("run Device.Command: " + text);
          HostDevice device = FindDevice(parts[1].Substring(0, dot));
          HostCommand command = FindCommand(device, parts[1].Substring(dot + 1));
          return new CommandStep(time, device, command, command.ParseParameters(parts.Skip(2)));
        case "broadcast":
          return new BroadcastStep(time, (Broadcast)Enum.Parse(typeof(Broadcast), parts[1], true));
        default:
          throw new FormatException("unknown program step: " + text);
      }
    }

    private abstract class ProgramStep : IProgramStep
    {
      protected ProgramStep(RetentionTime time)
      {
        Retention = time;
      }

      public RetentionTime Retention { get; }

      internal abstract void Run(InstrumentHost host, RunContext runContext);
    }

    private class AssignmentStep : ProgramStep, IPropertyAssignmentStep
    {
      private readonly HostProperty m_Property;
      private readonly string m_Text;

      public AssignmentStep(RetentionTime time, HostProperty property, string text)
        : base(time)
      {
        m_Property = property;
        m_Text = text;
        object value = ((HostType)property.DataType).Parse(text);
        Value = value is int ? new IntValue { Property = property, Value = (int)value }
          : value is double ? new DoubleValue { Property = property, Value = (double)value }
          : new StringValue { Property = property, Value = (string)value };
      }

      public IProperty Property { get { return m_Property; } }
      public IPropertyValue Value { get; }

      internal override void Run(InstrumentHost host, RunContext runContext)
      {
        if (runContext.IsExecution)
          host.Log(string.Format(CultureInfo.InvariantCulture, "{0:F3} min set {1}={2}", Retention.Minutes, m_Property.Path, m_Text));
        m_Property.Set(m_Text, runContext, Retention);
      }

      private class IntValue : IIntPropertyValue { public IProperty Property { get; set; } public int? Value { get; set; } }
      private class DoubleValue : IDoublePropertyValue { public IProperty Property { get; set; } public double? Value { get; set; } }
      private class StringValue : IStringPropertyValue { public IProperty Property { get; set; } public string Value { get; set; } }
    }

    private class CommandStep : ProgramStep, ICommandStep
    {
      private readonly HostDevice m_Device;
      private readonly HostCommand m_Command;
      private readonly IList<IParameterValue> m_Values;

      public CommandStep(RetentionTime time, HostDevice device, HostCommand command, IList<IParameterValue> values)
        : base(time)
      {
        m_Device = device;
        m_Command = command;
        m_Values = values;
      }

      public ICommand Command { get { return m_Command; } }

      public IParameterValue ParameterValue(IParameter parameter)
      {
        return m_Values.FirstOrDefault(v => v.Parameter == parameter);
      }

      internal override void Run(InstrumentHost host, RunContext runContext)
      {
        if (runContext.IsExecution)
          host.Log(string.Format(CultureInfo.InvariantCulture, "{0:F3} min run {1}", Retention.Minutes, m_Command.Path));
        host.RunCommand(m_Device, m_Command, m_Values, runContext, Retention);
      }
    }

    private class BroadcastStep : ProgramStep, IBroadcastStep
    {
      public BroadcastStep(RetentionTime time, Broadcast broadcast)
        : base(time)
      {
        Broadcast = broadcast;
      }

      public Broadcast Broadcast { get; }

      internal override void Run(InstrumentHost host, RunContext runContext)
      {
        if (runContext.IsExecution)
          host.Log(string.Format(CultureInfo.InvariantCulture, "{0:F3} min broadcast {1}", Retention.Minutes, Broadcast));
        foreach (HostDevice device in host.Devices)
          device.Broadcast(Broadcast, runContext);
      }
    }
  }
}
