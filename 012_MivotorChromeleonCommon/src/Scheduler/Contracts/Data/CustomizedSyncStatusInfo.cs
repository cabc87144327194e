/*
 * Serializable status record for a customized sync: a GUID string identifier plus the sync's
 * additional settings, which also supply its text form. Clone keeps the Identifier and
 * ExtensionData and clones the settings.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
  using System;
  using System.Collections.Generic;
  using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.AdditionalSettings;
  using Mivotor.Common.Serialization;

  [CmDataContract(KnownTypes = "GetKnownTypes")]
  public class CustomizedSyncStatusInfo : ICmExtensibleDataObject, ICloneable
  {
    public CustomizedSyncStatusInfo()
    {
      Identifier = Guid.NewGuid().ToString();
    }

    [CmDataMember(MemberName = "Identifier", IsRequired = true)]
    public string Identifier { get; set; }

    [CmDataMember(MemberName = "AdditionalSettings", IsRequired = true)]
    public CustomizedSyncAdditionalSettings AdditionalSettings { get; set; }

    public CmExtensionDataObject ExtensionData { get; set; }

    /// <summary>
    /// Registers only SmartXSettings; TimeRange is absent here, unlike in CustomizedSyncParameters.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      return new List<Type>
      {
        typeof(SmartXSettings)
      };
    }

    /// <summary>
    /// Falls back to object.ToString, which gives the type name, when no settings are set.
    /// </summary>
    public override string ToString()
    {
      if (this.AdditionalSettings != null)
      {
        return this.AdditionalSettings.ToString();
      }

      return base.ToString();
    }

    public object Clone()
    {
      return new CustomizedSyncStatusInfo
      {
        Identifier = Identifier,
        AdditionalSettings = AdditionalSettings != null ? AdditionalSettings.Clone() as CustomizedSyncAdditionalSettings : null,
        ExtensionData = ExtensionData
      };
    }
  }
}
