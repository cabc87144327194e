/*
 * Extension data for an electronic report: a map from string keys to optional timestamps for used
 * external spectral libraries, plus an optional report template URL. Clone copies the map into a
 * new dictionary. IsDefault is true when both parts are empty, and both writing and hashing skip
 * an empty URL.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data
{
  [CmDataContract]
  internal class ExtensibleElectronicReportData : ExtensibleItemData, ICmSerializable, IHashable
  {
    public const string PropertyUsedExternalSpectralLibraries = "UsedExternalSpectralLibraries";

    private string m_UsedExternalReportTemplateUrl;
    private Dictionary<string, DateTimeOffset?> m_UsedExternalSpectralLibraries = new Dictionary<string, DateTimeOffset?>();

    public ExtensibleElectronicReportData()
    {
    }

    public ExtensibleElectronicReportData([NotNull] ExtensibleElectronicReportData other)
      : base(other)
    {
      if (other == null)
      {
        throw new ArgumentNullException("other");
      }

      // Entries are copied into this instance's own dictionary, so later changes to either copy
      // stay separate. The nullable DateTimeOffset values are copied by value.
      foreach (var usedExternalSpectralLibraryEntry in other.UsedExternalSpectralLibraries)
      {
        m_UsedExternalSpectralLibraries.Add(usedExternalSpectralLibraryEntry.Key, usedExternalSpectralLibraryEntry.Value);
      }

      this.m_UsedExternalReportTemplateUrl = other.UsedExternalReportTemplateUrl;
    }

    /// <summary>
    /// Creates a copy of this instance.
    /// </summary>
    public override object Clone()
    {
      return new ExtensibleElectronicReportData(this);
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy, so changes made through it affect IsDefault,
    /// WriteTo and AddToHash.
    /// </summary>
    public IDictionary<string, DateTimeOffset?> UsedExternalSpectralLibraries
    {
      get { return m_UsedExternalSpectralLibraries; }
    }

    public string UsedExternalReportTemplateUrl
    {
      get { return m_UsedExternalReportTemplateUrl; }
      set { m_UsedExternalReportTemplateUrl = value; }
    }


    public override bool IsDefault
    {
      get
      {
        return this.UsedExternalSpectralLibraries.Count == 0 &&
               string.IsNullOrEmpty(this.UsedExternalReportTemplateUrl);
      }
    }

    public void ReadFrom(ICmSerializationSource source)
    {
      // A null result is replaced by an empty dictionary, so the property never returns null after
      // reading.
      m_UsedExternalSpectralLibraries = source.ReadKnownObject<Dictionary<string, DateTimeOffset?>>(PropertyUsedExternalSpectralLibraries) ?? 
                                        new Dictionary<string, DateTimeOffset?>();
      source.ReadString(nameof(UsedExternalReportTemplateUrl), out m_UsedExternalReportTemplateUrl);
    }

    public void WriteTo(ICmSerializationTarget target)
    {
      // The dictionary is written even when empty, while the URL is written only when set.
      target.WriteObject(PropertyUsedExternalSpectralLibraries, m_UsedExternalSpectralLibraries);
      if(!string.IsNullOrEmpty(this.UsedExternalReportTemplateUrl))
        target.WriteString(nameof(UsedExternalReportTemplateUrl), this.UsedExternalReportTemplateUrl);
    }

    public void AddToHash(IHashWriter writer)
    {
      // Empty parts add nothing, so a default instance leaves the hash unchanged.
      if (UsedExternalSpectralLibraries.Count > 0)
      {
        writer.WriteElements(UsedExternalSpectralLibraries);
      }
      if (!string.IsNullOrEmpty(this.UsedExternalReportTemplateUrl))
      {
        writer.WriteString(this.UsedExternalReportTemplateUrl);
      }
    }
  }
}
