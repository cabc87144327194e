/*
 * Requests policy sets for a list of org units from a user module, together with flags that select
 * the instrument, security, reporting, XVault, processing and network policy categories. The
 * constructors fill in defaults. With no arguments it asks for the common org unit and every
 * category, while the params form turns the categories on only if the common org unit is among the
 * ids given. ExecuteOnModule rejects a null module and otherwise passes the command to
 * module.GetGlobalPolicies. The org unit list travels in both serialized forms, but the category
 * flags travel only in the CmData form.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.ObjectReferencing;
using Mivotor.Common.Serialization.ProtoBuf;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor=true)]
  public class GetGlobalPoliciesCommand : CmUserCommandBase
  {
    [CmDataMember(MemberName = "OrgUnitIds")]
    [ProtoMember(1, OverwriteList=true)]
    private List<Guid> m_OrgUnitIds;

    /// <summary>
    /// This flag and the ones after it have no ProtoMember, so protobuf deserialization, which also
    /// skips the constructor, leaves them false.
    /// </summary>
    [CmDataMember(MemberName = "WantInstrumentPolicies")]
    private bool m_WantInstrumentPolicies;

    [CmDataMember(MemberName = "WantSecurityPolicies")]
    private bool m_WantSecurityPolicies;

    [CmDataMember(MemberName = "WantReportingPolicies")]
    private bool m_WantReportingPolicies;

    [CmDataMember(MemberName = "WantXVaultPolicies")]
    private bool m_WantXVaultPolicies;

    [CmDataMember(MemberName = "WantProcessingPolicies")]
    private bool m_WantProcessingPolicies;

    [CmDataMember(MemberName = "WantNetworkPolicies")]
    private bool m_WantNetworkPolicies;

    public GetGlobalPoliciesCommand()
    {
      m_OrgUnitIds = new List<Guid>();
      m_OrgUnitIds.Add(OrgUnit.CommonOrgUnit.Id);
      WantInstrumentPolicies = true;
      WantSecurityPolicies = true;
      WantReportingPolicies = true;
      WantXVaultPolicies = true;
      WantProcessingPolicies = true;
      WantNetworkPolicies = true;
    }

    /// <summary>
    /// Example: new GetGlobalPoliciesCommand(x), where x is not the common org unit, leaves every
    /// flag false, while including CommonOrgUnit.Id anywhere in the arguments sets them all true.
    /// No arguments gives an empty list and false flags.
    /// </summary>
    public GetGlobalPoliciesCommand(params Guid[] orgUnitIds)
    {
      m_OrgUnitIds = new List<Guid>(orgUnitIds);
      bool b = m_OrgUnitIds.Contains(OrgUnit.CommonOrgUnit.Id);
      WantInstrumentPolicies = b;
      WantSecurityPolicies = b;
      WantReportingPolicies = b;
      WantXVaultPolicies = b;
      WantProcessingPolicies = b;
      WantNetworkPolicies = b;
    }

    /// <summary>
    /// These are the orgunits whose policies we want to retrieve. The first one
    /// MUST be the common orgunit because clients &lt;= 7.1 do not know orgunits. 
    /// </summary>
    public IEnumerable<Guid> OrgUnitIds
    {
      get { return m_OrgUnitIds; }
      set
      {
        // Null becomes an empty list, so after a set the getter never returns null.
        m_OrgUnitIds = value == null ? new List<Guid>() : new List<Guid>(value);
      }
    }

    public void AddOrgUnitId(Guid id)
    {
      // The list can be null after protobuf deserialization has skipped the constructor and
      // received no ids.
      if (m_OrgUnitIds == null)
      {
        m_OrgUnitIds = new List<Guid>();
      }

      // Duplicates are ignored, and a new id goes to the end, so this does not put the common org
      // unit first.
      if (!m_OrgUnitIds.Contains(id))
      {
        m_OrgUnitIds.Add(id);
      }
    }

    public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
    {
      if (module == null)
      {
        throw new ArgumentNullException("module");
      }
      return module.GetGlobalPolicies(this);
    }

    public bool WantNetworkPolicies
    {
      get { return m_WantNetworkPolicies; }
      set { m_WantNetworkPolicies = value; }
    }

    public bool WantInstrumentPolicies
    {
      get { return m_WantInstrumentPolicies; }
      set { m_WantInstrumentPolicies = value; }
    }


    public bool WantSecurityPolicies
    {
      get { return m_WantSecurityPolicies; }
      set { m_WantSecurityPolicies = value; }
    }

    public bool WantReportingPolicies
    {
      get { return m_WantReportingPolicies; }
      set { m_WantReportingPolicies = value; }
    }

    public bool WantXVaultPolicies
    {
      get { return m_WantXVaultPolicies; }
      set { m_WantXVaultPolicies = value; }
    }

    public bool WantProcessingPolicies
    {
      get { return m_WantProcessingPolicies; }
      set { m_WantProcessingPolicies = value; }
    }

    public void SetWantAll()
    {
      RemoveSupportedClientFeature("OrgUnit Policies");
      WantInstrumentPolicies = true;
      WantSecurityPolicies = true;
      WantReportingPolicies = true;
      WantXVaultPolicies = true;
      WantProcessingPolicies = true;
      WantNetworkPolicies = true;
    }
  }
}
