// Stands in for the real-time kernel: an instrument of the kernel is a driver run in the stand-in instrument host
// (stubs/Mivotor.Chromeleon.InstrumentHost), its symbols the host's devices. Checks (ready checks, batch preflights) and
// runs are handed on to the host; what its devices report comes back by level.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.InstrumentHost;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Host = Mivotor.Chromeleon.InstrumentHost.InstrumentHost;
using HostAuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel;
using AuditLevel = Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel;

namespace Mivotor.Chromeleon.Kernel
{
  internal class KernelInstrument
  {
    private readonly object m_RunLock = new object();

    public KernelInstrument(string name, Host host)
    {
      Name = name;
      Host = host;
      Symbols = new KernelSymbols(name, host);
      DriverId = host.Driver == null ? string.Empty : host.Driver.GetType().Assembly.GetName().Name;
    }

    public string Name { get; }
    public Host Host { get; }
    public KernelSymbols Symbols { get; }
    public string DriverId { get; }

    /// <summary>The program of a compiled method (its payload; the data blocks from the offset ThirdPartyData).</summary>
    public MethodDecoder Decode(InstrumentServerMessage message)
    {
      var decoder = new MethodDecoder(Symbols, path =>
      {
        try
        {
          return Host.GetValue(path);
        }
        catch (Exception)
        {
          return null;
        }
      });
      byte[] code = message.Payload();
      if (code == null || code.Length == 0)
        decoder.Problems.Add("The method has no compiled code.");
      else
        decoder.Decode(code, message.ParameterValueAsInt("ThirdPartyData"));
      return decoder;
    }

    /// <summary>The ready check of a program on the instrument's devices.</summary>
    public IList<KeyValuePair<AuditLevel, string>> Check(IEnumerable<string> lines)
    {
      lock (m_RunLock)
        return Convert(Host.CheckProgram(lines));
    }

    /// <summary>
    /// The batch preflight of a sequence's injections (AddInjection messages) with their methods (AddInstrumentMethod
    /// messages, by name) on the instrument's devices: the host reads them as a sequence file with its programs.
    /// </summary>
    public IList<KeyValuePair<AuditLevel, string>> CheckSequence(IList<InstrumentServerMessage> injections, IDictionary<string, InstrumentServerMessage> methods)
    {
      var findings = new List<KeyValuePair<AuditLevel, string>>();
      string folder = Path.Combine(Path.GetTempPath(), "Chromeleon.Kernel." + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        var programs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var sequence = new List<string>();
        foreach (InstrumentServerMessage injection in injections)
        {
          string injectionName = injection.ParameterValue("Name") ?? "Injection";
          string methodName = injection.ParameterValue("InstrumentMethod") ?? string.Empty;
          InstrumentServerMessage method;
          if (!methods.TryGetValue(methodName, out method))
          {
            findings.Add(Finding(AuditLevel.Error, string.Format("{0}: the kernel has no compiled instrument method {1}.", injectionName, methodName)));
            continue;
          }
          string program;
          if (!programs.TryGetValue(methodName, out program))
          {
            MethodDecoder decoder = Decode(method);
            findings.AddRange(decoder.Problems.Select(p => Finding(AuditLevel.Error, methodName + ": " + p)));
            program = "program" + programs.Count.ToString(CultureInfo.InvariantCulture) + ".pgm";
            File.WriteAllLines(Path.Combine(folder, program), decoder.Lines);
            programs[methodName] = program;
          }
          double volume = injection.ParameterValue("InjectVolume", 0.0);
          sequence.Add(string.Format(CultureInfo.InvariantCulture, "sample {0} {1} {2} {3}", Word(injectionName),
            Word(injection.ParameterValue("Position") ?? "-"), volume, program));
        }
        if (findings.Any(f => f.Key >= AuditLevel.Error) || sequence.Count == 0)
          return findings;
        string file = Path.Combine(folder, "Sequence.seq");
        File.WriteAllLines(file, sequence);
        lock (m_RunLock)
          findings.AddRange(Convert(Host.CheckSequence(file)));
        return findings;
      }
      finally
      {
        try
        {
          Directory.Delete(folder, true);
        }
        catch (IOException)
        {
        }
      }
    }

    /// <summary>Runs a program (the host's steps, with their times) to its end.</summary>
    public void Run(IList<string> lines)
    {
      lock (m_RunLock)
        Host.RunProgram(lines);
    }

    /// <summary>The instrument's channels (the host's channel devices).</summary>
    public IEnumerable<KernelChannel> Channels()
    {
      return Host.Devices.OfType<HostChannel>().Select(c => new KernelChannel(Host, c)).ToList();
    }

    private static string Word(string text)
    {
      string word = new string(text.Select(c => char.IsWhiteSpace(c) ? '_' : c).ToArray());
      return word.Length == 0 ? "-" : word;
    }

    private static KeyValuePair<AuditLevel, string> Finding(AuditLevel level, string text)
    {
      return new KeyValuePair<AuditLevel, string>(level, text);
    }

    /// <summary>The host's levels (the driver kit's) as the kernel reports them.</summary>
    private static List<KeyValuePair<AuditLevel, string>> Convert(IEnumerable<KeyValuePair<HostAuditLevel, string>> reports)
    {
      return reports.Select(r => Finding(Level(r.Key), r.Value)).ToList();
    }

    private static AuditLevel Level(HostAuditLevel level)
    {
      switch (level)
      {
        case HostAuditLevel.Error:
        case HostAuditLevel.Abort:
          return AuditLevel.Error;
        case HostAuditLevel.Warning:
          return AuditLevel.Warning;
        default:
          return AuditLevel.Information;
      }
    }
  }

  /// <summary>A channel of an instrument: what its signal is and how its points are spaced and scaled.</summary>
  internal class KernelChannel
  {
    public KernelChannel(Host host, HostChannel channel)
    {
      Name = channel.Name;
      var type = channel.SignalProperty.DataType as HostType;
      Unit = type == null || type.Unit == null ? string.Empty : type.Unit;
      Quantity = channel.PhysicalQuantity ?? string.Empty;
      var doubleType = channel.SignalProperty.DataType as TypeDouble;
      var intType = channel.SignalProperty.DataType as TypeInt;
      RangeMax = doubleType != null ? doubleType.Maximum ?? 0 : intType != null ? intType.Maximum ?? 0 : 0;
      double? factor = Number(host, Name + ".SignalFactor");
      Factor = factor.HasValue && factor.Value != 0 ? factor.Value : 1;
      double? step = Number(host, Name + ".Step");
      if (!step.HasValue || step.Value <= 0)
      {
        double? stepFactor = Number(host, Name + ".TimeStepFactor");
        double? divisor = Number(host, Name + ".TimeStepDivisor");
        // Without a step the points are factor / divisor seconds apart (one second when neither is set).
        step = stepFactor.HasValue && divisor.HasValue && divisor.Value > 0 ? stepFactor.Value / divisor.Value : 1;
      }
      StepMinutes = step.Value / 60.0;
    }

    public string Name { get; }
    public string Unit { get; }
    public string Quantity { get; }
    public double RangeMax { get; }

    /// <summary>What a raw point is multiplied by to give the channel's unit.</summary>
    public double Factor { get; }

    /// <summary>The time between points, in minutes.</summary>
    public double StepMinutes { get; }

    private static double? Number(Host host, string path)
    {
      try
      {
        double value;
        return double.TryParse(host.GetValue(path), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : null;
      }
      catch (Exception)
      {
        return null;
      }
    }
  }
}
