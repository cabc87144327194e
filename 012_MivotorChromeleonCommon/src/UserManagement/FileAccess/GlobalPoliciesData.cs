/*
 * Holds global policies, read either in the legacy layout of five separate policy groups or as one
 * PoliciesSet. Only m_Policies is a protobuf-net member; the legacy groups arrive only through the
 * Cm data contract. UpdateToNewestVersion merges the legacy groups into m_Policies once and clears
 * them. It does nothing when m_Policies is already set.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  [CmDataContract(ContractName = "XmlGlobalPoliciesModule")]
  public class GlobalPoliciesData
  {
    #region legacy data container, used only for reading
    public const string SAVE_NODE_NAME = "GlobalPolicies";

    [CmDataMember(MemberName = "InstrumentPolicies")]
    private InstrumentPolicies m_InstrumentPolicies;

    [CmDataMember(MemberName = "SecurityPolicies")]
    private SecurityPolicies m_SecurityPolicies;

    [CmDataMember(MemberName = "ReportingPolicies")]
    private ReportingPolicies m_ReportingPolicies;

    [CmDataMember(MemberName = "ProcessingPolicies")]
    private ProcessingPolicies m_ProcessingPolicies;

    [CmDataMember(MemberName = "NetworkPolicies")]
    private NetworkPolicies m_NetworkPolicies;
    #endregion

    [ProtoMember(1)]
    [CmDataMember(MemberName = "Policies")]
    private PoliciesSet m_Policies;

    public GlobalPoliciesData()
    {
    }

    public PoliciesSet Policies
    {
      get { return m_Policies; }
      set { m_Policies = value; }
    }

    /// <summary>
    /// Unlike the other legacy groups, this getter creates an empty instance on demand. Reading it
    /// before UpdateToNewestVersion stores that instance, which is then merged and cleared. Reading
    /// it afterwards hands out another new, empty instance.
    /// </summary>
    public Data.InstrumentPolicies InstrumentPolicies
    {
      get
      {
        if (m_InstrumentPolicies == null)
        {
          m_InstrumentPolicies = new Data.InstrumentPolicies();
        }

        return m_InstrumentPolicies;
      }
      set { m_InstrumentPolicies = value; }
    }

    public SecurityPolicies SecurityPolicies
    {
      get { return m_SecurityPolicies; }
      set { m_SecurityPolicies = value; }
    }

    public ReportingPolicies ReportingPolicies
    {
      get { return m_ReportingPolicies; }
      set { m_ReportingPolicies = value; }
    }

    public ProcessingPolicies ProcessingPolicies
    {
      get { return m_ProcessingPolicies; }
      set { m_ProcessingPolicies = value; }
    }

    public NetworkPolicies NetworkPolicies
    {
      get { return m_NetworkPolicies; }
      set { m_NetworkPolicies = value; }
    }

    /// <summary>
    /// Example: data with only SecurityPolicies and NetworkPolicies gets a new PoliciesSet, merged
    /// first from the security set and then from the network set. Both fields end up null.
    /// </summary>
    public void UpdateToNewestVersion()
    {
      // Data that already has a PoliciesSet keeps any legacy groups untouched.
      if (m_Policies != null)
      {
        return;
      }

      // initialize with new values
      m_Policies = new PoliciesSet();

      // old values and data types can be skipped safely
      if (m_SecurityPolicies != null)
      {
        // Each group is nulled after merging, so the merge sequence here, from security through
        // network, fixes the order in which Merge sees the groups.
        m_Policies.Merge(m_SecurityPolicies.ToPoliciesSet());
        m_SecurityPolicies = null;
      }
      if (m_InstrumentPolicies != null)
      {
        m_Policies.Merge(m_InstrumentPolicies.ToPoliciesSet());
        m_InstrumentPolicies = null;
      }
      if (m_ProcessingPolicies != null)
      {
        m_Policies.Merge(m_ProcessingPolicies.ToPoliciesSet());
        m_ProcessingPolicies = null;
      }
      if (m_ReportingPolicies != null)
      {
        m_Policies.Merge(m_ReportingPolicies.ToPoliciesSet());
        m_ReportingPolicies = null;
      }
      if (m_NetworkPolicies != null)
      {
        m_Policies.Merge(m_NetworkPolicies.ToPoliciesSet());
        m_NetworkPolicies = null;
      }
    }
  }
}
