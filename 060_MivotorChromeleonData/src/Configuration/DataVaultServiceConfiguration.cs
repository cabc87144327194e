using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Interfaces.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Configuration
{
  /// <summary>
  /// Serialisable service configuration that holds all vaults and their unavailability settings;
  /// GetKnownTypes lists the element types of its lists.
  /// </summary>
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  internal class DataVaultServiceConfiguration : ICmExtensibleDataObject
  {
    [CmDataMember(MemberName = "DataVaultConfigurations")]
    private readonly List<DataVaultConfiguration> m_DataVaultConfigurations;

    [CmDataMember(MemberName = "DataVaultUnavailabilitySettings")]
    private readonly List<DataVaultUnavailability> m_DataVaultUnavailabilitySettings = new List<DataVaultUnavailability>();

    private System.Guid m_Id;

    /// <summary>
    /// Only this constructor creates the vault list. The protected constructor leaves it null, so
    /// objects built that way depend on deserialisation to fill it.
    /// </summary>
    public DataVaultServiceConfiguration(System.Guid id)
    {
      m_Id = id;
      m_DataVaultConfigurations = new List<DataVaultConfiguration>();
    }

    protected DataVaultServiceConfiguration()
    {
    }

    /// <summary>
    /// Returns the live list, so callers change this configuration's contents directly.
    /// </summary>
    public IList<DataVaultConfiguration> DataVaultConfigurations
    {
      get { return m_DataVaultConfigurations; }
    }

    /// <summary>
    ///   This list is purely write-back mechanism, acting as a placeholder for the time being. If and when we
    ///   ever need a Load to a non DvLoad balancer data vault, this will have to be implemented properly.
    /// </summary>
    public IList<DataVaultUnavailability> DataVaultUnavailabilitySettings
    {
      get { return m_DataVaultUnavailabilitySettings; }
    }

    [CmDataMember]
    public System.Guid Id
    {
      get { return m_Id; }
      set { m_Id = value; }
    }

    /// <summary>
    /// True to enable load balancing, false to disable load balancing.
    /// </summary>
    [CmDataMember]
    public bool LoadBalancingEnabled { get; set; }

    [CmDataMember(MemberName = "AdminConnectionParameters", IsRequired = false)]
    public Chromeleon7AdminConnectionParameters AdminConnectionParameters { get; set; }

    #region ICmExtensibleDataObject Members

    /// <summary>
    /// Keeps unknown members found during deserialisation so they can be written back on save.
    /// </summary>
    CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

    #endregion

    /// <summary>
    /// When the configuration is loaded, we capture all extension information at the level of access we are granted. (ie. the various redacted
    /// /recomposed versions of the file.) When we save the configuration back to the file, we will restore this extension data for the level
    /// that we are at when saving.
    /// </summary>
    public Dictionary<DataSourceUserLevel, CmExtensionDataObject> LevelExtensionData { get; set; }

    /// <summary>
    /// Called through the KnownTypes name in the attribute above, so renaming it breaks
    /// serialisation.
    /// </summary>
    protected static IEnumerable<System.Type> GetKnownTypes()
    {
      yield return typeof(DataVaultConfiguration);
      yield return typeof(DataVaultUnavailability);
    }
  }
}
