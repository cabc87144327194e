// Stands in for the instrument host: runs a sequence of samples the way a real host does — the batch preflight of
// all samples, then each sample's preflight and run with the sample (position, volume) handed to the devices.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.DDK.Implementation;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.InstrumentHost
{
  public partial class InstrumentHost
  {
    /// <summary>
    /// Runs a sequence file. A line "sample Name Position Volume program-file" is a sample (its program is read from
    /// beside the sequence file, blob lines included); a line "blob Key base64" is a data block of the sample above;
    /// # starts a comment. In order: the ready check of every sample's program and the batch preflight
    /// (OnBatchPreflightBegin, OnBatchPreflightSample for each sample to the devices that want updates,
    /// OnBatchPreflightEnd) — an error a driver reports there stops the sequence with its words; OnSequenceStart;
    /// for each sample its preflight and run (the sample's entry then carries the run's context, the run starts with
    /// the sample's position and volume on the sampler; an error a driver reports in it stops the sequence),
    /// OnSequenceChange from one sample to the next, the run ending once no device delays its termination; OnSequenceEnd.
    /// </summary>
    public void RunSequence(string file)
    {
      List<SequenceSample> samples = ReadSequence(file);
      var devices = Devices.ToList();
      var entries = new EntryList(samples);

      Log(string.Format("sequence {0}: {1} samples, batch preflight", Path.GetFileName(file), samples.Count));
      var reports = RunBatchPreflight(samples, devices, entries);
      List<string> errors = reports.Where(r => Failing.Contains(r.Key)).Select(r => r.Value).ToList();
      Log(string.Format("batch preflight: {0} errors, {1} warnings", errors.Count, reports.Count(r => r.Key == AuditLevel.Warning)));
      if (errors.Count > 0)
        throw new InvalidOperationException("the batch preflight refuses the sequence: " + string.Join("; ", errors));

      SequencePreflight previous = null;
      try
      {
        for (int i = 0; i < samples.Count; i++)
        {
          SequenceSample sample = samples[i];
          var sequence = new SequencePreflight(entries, i, (InstrumentID)(InstrumentMap ?? 1));
          foreach (HostDevice device in devices)
          {
            if (previous == null)
              device.SequenceStart(sequence);
            else
              device.SequenceChange(previous, sequence);
          }
          previous = sequence;

          Log(string.Format(CultureInfo.InvariantCulture, "sample {0}: position {1}, volume {2}, preflight", sample.Name, sample.Position, sample.InjectVolume));
          Action check = () => sample.RunContext = Preflight(sample.Steps, sample.Blobs,
            new RunContext { IsSample = true, IsReadyCheck = true, IsPreExecCheck = true });
          Action transfer = () => Transfer(sample.RunContext);
          if (CheckActions)
            WaitUntilAccepted(() => Accepted(check, transfer));
          else
          {
            check();
            Failed(sample, Refused(transfer, Failing));
          }
          Failed(sample, Refused(() => Run(sample.Steps, sample.RunContext, run => HandOver(sample, devices, run)), Failing));
          WaitForTermination(devices);
          Log("sample " + sample.Name + ": end");
        }
      }
      finally
      {
        if (previous != null)
        {
          foreach (HostDevice device in devices)
            device.SequenceEnd(previous);
        }
        Log("sequence: end");
      }
    }

    /// <summary>
    /// The batch preflight of a sequence file's samples, without running them: the ready check of every sample's
    /// program, then the batch preflight on every device. The result is what the devices reported, by level.
    /// </summary>
    public IList<KeyValuePair<AuditLevel, string>> CheckSequence(string file)
    {
      List<SequenceSample> samples = ReadSequence(file);
      return RunBatchPreflight(samples, Devices.ToList(), new EntryList(samples));
    }

    private List<KeyValuePair<AuditLevel, string>> RunBatchPreflight(List<SequenceSample> samples, List<HostDevice> devices, EntryList entries)
    {
      var batches = devices.ToDictionary(d => d, d => new BatchPreflight(entries));
      return Reports(() =>
      {
        foreach (SequenceSample sample in samples)
          sample.RunContext = Preflight(sample.Steps, sample.Blobs, new RunContext { IsSample = true, IsReadyCheck = true, IsPreExecCheck = true });
        foreach (HostDevice device in devices)
          device.BatchPreflightBegin(batches[device]);
        foreach (SequenceSample sample in samples)
        {
          foreach (HostDevice device in devices.Where(d => batches[d].UpdatesWanted))
            device.BatchPreflightSample(batches[device], sample);
        }
        foreach (HostDevice device in devices)
          device.BatchPreflightEnd(batches[device]);
      });
    }

    private static void Failed(SequenceSample sample, List<string> failures)
    {
      if (failures.Count > 0)
        throw new InvalidOperationException("sample " + sample.Name + " failed: " + string.Join("; ", failures));
    }

    /// <summary>The run of a sample starts with the sample's position and volume set on each sampler (inject handler).</summary>
    private void HandOver(SequenceSample sample, List<HostDevice> devices, RunContext run)
    {
      foreach (HostInjectHandler sampler in devices.Select(d => d.InjectHandler).Where(h => h != null))
      {
        foreach (var value in new[] { Tuple.Create((HostProperty)sampler.PositionProperty, sample.Position),
          Tuple.Create((HostProperty)sampler.VolumeProperty, sample.InjectVolume.ToString(CultureInfo.InvariantCulture)) })
        {
          Log(string.Format("sample {0}: set {1}={2}", sample.Name, value.Item1.Path, value.Item2));
          value.Item1.Set(value.Item2, run, new RetentionTime(0.0));
        }
      }
    }

    /// <summary>A run ends once no device delays its termination, or its termination timeout (10 min when none) passed.</summary>
    private static void WaitForTermination(List<HostDevice> devices)
    {
      DateTime start = DateTime.UtcNow;
      while (devices.Any(d => d.DelayTermination
        && DateTime.UtcNow - start < TimeSpan.FromSeconds(d.TerminationTimeout > 0 ? d.TerminationTimeout : 600)))
        Thread.Sleep(100);
    }

    private List<SequenceSample> ReadSequence(string file)
    {
      var samples = new List<SequenceSample>();
      string folder = Path.GetDirectoryName(Path.GetFullPath(file));
      string sequence = Path.GetFileNameWithoutExtension(file);
      foreach (string line in File.ReadAllLines(file))
      {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
          continue;
        if (words[0] == "sample" && words.Length == 5)
        {
          string[] program = File.ReadAllLines(Path.Combine(folder, words[4]));
          samples.Add(new SequenceSample(sequence, words[1], samples.Count + 1, words[2],
            double.Parse(words[3], CultureInfo.InvariantCulture), ParseProgram(program), Blobs(program)));
        }
        else if (words[0] == "blob" && words.Length == 3 && samples.Count > 0)
          samples[samples.Count - 1].Blobs.Add(new BlobFE(words[1], Convert.FromBase64String(words[2])));
        else
          throw new FormatException("sequence line: sample Name Position Volume program, or blob Key base64: " + line);
      }
      return samples;
    }

    /// <summary>A sample of a sequence: its entry in the batch, its program and data blocks.</summary>
    private class SequenceSample : ISamplePreflight
    {
      public SequenceSample(string sequence, string name, int number, string position, double volume, RunContext.Steps steps, List<BlobFE> blobs)
      {
        Name = name;
        LocalUrl = sequence + "/" + name;
        ID = LocalUrl;
        Number = number;
        Position = position;
        InjectVolume = volume;
        Steps = steps;
        Blobs = blobs;
      }

      public string ID { get; }
      public string Name { get; }
      public string LocalUrl { get; }
      public int Number { get; }
      public string Position { get; }
      public double InjectVolume { get; }
      public SampleType SampleType { get { return SampleType.AnalysisSample; } }
      public RunContext RunContext { get; set; }
      IRunContext IBatchEntryPreflight.RunContext { get { return RunContext; } }
      internal RunContext.Steps Steps { get; }
      internal List<BlobFE> Blobs { get; }
    }

    private class EntryList : List<IBatchEntryPreflight>, IBatchEntryPreflightList, ISamplePreflightList
    {
      public EntryList(IEnumerable<SequenceSample> samples)
        : base(samples)
      {
      }

      ISamplePreflight ISamplePreflightList.this[int index] { get { return (ISamplePreflight)this[index]; } }
      IEnumerator<ISamplePreflight> IEnumerable<ISamplePreflight>.GetEnumerator() { return this.Cast<ISamplePreflight>().GetEnumerator(); }
    }

    /// <summary>The batch as one device sees it: the entries, and whether it wants each sample (UpdatesWanted).</summary>
    private class BatchPreflight : IBatchPreflight
    {
      public BatchPreflight(EntryList entries)
      {
        Entries = entries;
      }

      public bool UpdatesWanted { get; set; }
      public object CustomData { get; set; }
      public IBatchEntryPreflightList Entries { get; }
      public IBatchEntryPreflight EmergencyProgramPreflight { get { return null; } }
      public IBatchEntryPreflight PowerFailureProgramPreflight { get { return null; } }
    }

    /// <summary>The running sequence at one sample.</summary>
    private class SequencePreflight : ISequencePreflight
    {
      private readonly EntryList m_Entries;

      public SequencePreflight(EntryList entries, int runningIndex, InstrumentID instrument)
      {
        m_Entries = entries;
        RunningIndex = runningIndex;
        LastPreparingIndex = runningIndex;
        InstrumentID = instrument;
      }

      public ISamplePreflight RunningSample { get { return ((ISamplePreflightList)m_Entries)[RunningIndex]; } }
      public ISamplePreflightList Samples { get { return m_Entries; } }
      public IBatchEntryPreflightList Entries { get { return m_Entries; } }
      public int RunningIndex { get; }
      public int LastPreparingIndex { get; set; }
      public bool UpdatesWanted { get; set; }
      public InstrumentID InstrumentID { get; }
    }
  }
}
