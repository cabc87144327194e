// Stands in for the instrument vendor's control framework: sample lists the instrument runs on its own
// (full sequence mode), their checking, and finding the modules of an instrument (auto configuration).
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.InstrumentControl.Interface;

namespace Agilent.InstrumentControl.Framework
{
  public class SampleListEditable : IICSampleList
  {
    private readonly List<SampleEntry> m_Entries = new List<SampleEntry>();
    private readonly List<MethodSet> m_MethodSets = new List<MethodSet>();
    private readonly List<PretreatmentSet> m_PretreatmentSets = new List<PretreatmentSet>();

    public SampleListEditable(string name)
    {
      Name = name;
    }

    public string Name { get; }
    public IICSampleEntryEditable[] SampleEntries { get { return m_Entries.ToArray(); } }
    public IEnumerable<IICSampleListMethodSetEditable> MethodSets { get { return m_MethodSets; } }
    public IEnumerable<IICSampleListPretreatmentSetEditable> PretreatmentSets { get { return m_PretreatmentSets; } }

    /// <summary>A new entry; an entry of the same ID is replaced.</summary>
    public IICSampleEntryEditable AddNewSampleEntry(string id)
    {
      m_Entries.RemoveAll(e => e.ID == id);
      var entry = new SampleEntry { ID = id };
      m_Entries.Add(entry);
      return entry;
    }

    public IICSampleListMethodSetEditable AddNewMethodSet(string id)
    {
      var set = new MethodSet { ID = id };
      m_MethodSets.Add(set);
      return set;
    }

    public IICSampleListPretreatmentSetEditable AddNewPretreatmentSet(string id)
    {
      var set = new PretreatmentSet { ID = id };
      m_PretreatmentSets.Add(set);
      return set;
    }

    internal bool HasMethod(string id) { return id == null || m_MethodSets.Any(m => m.ID == id); }
    internal bool HasPretreatment(string id) { return id == null || m_PretreatmentSets.Any(p => p.ID == id); }

    private class SampleEntry : IICSampleEntryEditable
    {
      public string ID { get; set; }
      public int LineNumber { get; set; }
      public IICInjectionInfo2 InjectionInfo { get; set; }
      public string MethodID { get; set; }
      public string PretreatmentID { get; set; }
      public IICRunParameter[] RunParameters { get; set; }
    }

    private class MethodSet : IICSampleListMethodSetEditable
    {
      public string ID { get; set; }
      public string Method { get; set; }
    }

    private class PretreatmentSet : IICSampleListPretreatmentSetEditable
    {
      public string ID { get; set; }
      public string Pretreatment { get; set; }
    }
  }

  /// <summary>Checks a sample list before the instrument takes it: every sample needs a method it names.</summary>
  public class Sequence : IICSequence, IDisposable
  {
    private SampleListEditable m_List;

    public void SetSequence(IICSampleList sampleList)
    {
      m_List = sampleList as SampleListEditable;
    }

    public SequenceValidationResult ValidateSequence(out IICSequenceValidationErrors errors)
    {
      var list = new ValidationErrors();
      if (m_List == null)
        list.Add("no sample list");
      else
      {
        foreach (IICSampleEntryEditable entry in m_List.SampleEntries)
        {
          if (entry.MethodID == null)
            list.Add(string.Format("line {0}: sample {1} has no method", entry.LineNumber, entry.ID));
          else if (!m_List.HasMethod(entry.MethodID) || !m_List.HasPretreatment(entry.PretreatmentID))
            list.Add(string.Format("line {0}: sample {1} names a method or pretreatment the list lacks", entry.LineNumber, entry.ID));
        }
      }
      errors = list;
      return list.Errors.Length == 0 ? SequenceValidationResult.Success : SequenceValidationResult.Error;
    }

    public void Dispose()
    {
    }

    private class ValidationErrors : IICSequenceValidationErrors
    {
      private readonly List<IICSequenceValidationError> m_Errors = new List<IICSequenceValidationError>();
      public IICSequenceValidationError[] Errors { get { return m_Errors.ToArray(); } }
      internal void Add(string text) { m_Errors.Add(new ValidationError { ErrorDescription = text }); }
    }

    private class ValidationError : IICSequenceValidationError
    {
      public string ErrorDescription { get; set; }
    }
  }

  /// <summary>
  /// Finds the modules of an instrument at an address. The simulated instrument has a pump, an autosampler
  /// and a detector; the configuration made names the address and who asked.
  /// </summary>
  public class AutoConfiguration : IDisposable
  {
    private IICDataService m_DataService;
    private bool m_Initialized;

    public void SetDataService(IICDataService dataService) { m_DataService = dataService; }
    public void EndInit() { m_Initialized = true; }

    public IICAutoConfigInfoDescription[] GetAutoConfigInfoDescriptions()
    {
      if (!m_Initialized)
        throw new InstrumentControlException("EndInit was not called");
      return new IICAutoConfigInfoDescription[] { new Description() };
    }

    public string ExecuteAutoConfiguration(IICAutoConfigInfo[] infos)
    {
      string address = infos[0].ConnectionInfo.Parameters[0].Value;
      if (string.IsNullOrEmpty(address))
        throw new InstrumentControlException("no address to configure");
      return Build(address);
    }

    /// <summary>Takes a configuration of the form this class makes and configures the address it names.</summary>
    public string ExecuteAutoConfiguration(string xml)
    {
      return Build(Xml.Text(Xml.Load(xml).DocumentElement, "Address"));
    }

    private string Build(string address)
    {
      if (!m_Initialized)
        throw new InstrumentControlException("EndInit was not called");
      return string.Format("<Configuration Address=\"{0}\" ConfiguredBy=\"{1}\">"
        + "<Module DeviceID=\"PUMP1\" RoleID=\"PUMP\" RoleName=\"Pump\" ModuleType=\"SIM-P\" SerialNumber=\"SIM0001\" DisplayName=\"Pump\" />"
        + "<Module DeviceID=\"ALS1\" RoleID=\"SAMPLER\" RoleName=\"Sampler\" ModuleType=\"SIM-S\" SerialNumber=\"SIM0002\" DisplayName=\"Sampler\"><Injector ID=\"ALS1\" /></Module>"
        + "<Module DeviceID=\"VWD1\" RoleID=\"VWD\" RoleName=\"VWD\" ModuleType=\"SIM-D\" SerialNumber=\"SIM0003\" DisplayName=\"Detector\"><Signal Kind=\"Chrom\" ID=\"VWD1A\" /><Signal Kind=\"Monitor\" ID=\"VWD1A_MON\" /></Module>"
        + "</Configuration>",
        System.Security.SecurityElement.Escape(address), System.Security.SecurityElement.Escape(m_DataService != null ? m_DataService.UserInfo : string.Empty));
    }

    public void Dispose()
    {
    }

    private class Description : IICAutoConfigInfoDescription
    {
      public IICAutoConfigInfo GetDefaultValue() { return new Info(); }
    }

    private class Info : IICAutoConfigInfo, IICConnectionInfo
    {
      private readonly IICNamedParameter[] m_Parameters = { new Parameter { Name = "IP address", Value = string.Empty } };
      public IICConnectionInfo ConnectionInfo { get { return this; } }
      public IICNamedParameter[] Parameters { get { return m_Parameters; } }
    }

    private class Parameter : IICNamedParameter
    {
      public string Name { get; set; }
      public string Value { get; set; }
    }
  }
}
