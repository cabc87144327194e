/*
 * Carries the policies that a GetGlobalPoliciesCommand returns. These are a dictionary of policy
 * sets keyed by org unit id, which both serialized forms carry, plus separate instrument,
 * security, reporting, processing and network policy objects that only the CmData form carries.
 * The Try accessors read the dictionary without creating it. ConvertOldPoliciesToPoliciesSet folds
 * the separate category objects into one PoliciesSet.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.ObjectReferencing;
using Mivotor.Common.Serialization.ProtoBuf;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor=true)]
  public class GetGlobalPoliciesResult : CmUserResultBase
  {
    [CmDataMember(MemberName = "GlobalPolicies", KnownType = typeof(PoliciesSet))]
    [ProtoMember(1, OverwriteList=true)]
    private Dictionary<Guid, PoliciesSet> m_GlobalPolicies;

    /// <summary>
    /// The category fields below have no ProtoMember, so they are filled only from the CmData form.
    /// </summary>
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

    public GetGlobalPoliciesResult()
    {
    }

    public IDictionary<Guid, PoliciesSet> GlobalPolicies
    {
      get
      {
        // Creates and keeps an empty dictionary when none was received, since protobuf-net skips
        // the constructor.
        if (m_GlobalPolicies == null)
        {
          m_GlobalPolicies = new Dictionary<Guid, PoliciesSet>();
        }

        return m_GlobalPolicies;
      }

      set
      {
        // Copies the entries; null clears the field.
        m_GlobalPolicies = value == null ? null : new Dictionary<Guid, PoliciesSet>(value);
      }
    }

    /// <summary>
    /// This is the same as GlobalPolicies[orgunit], but will not crash when the key does not exist
    /// </summary>
    public PoliciesSet TryGetPoliciesSetOf(Guid orgUnit)
    {
      // Unlike the getter, this does not create the dictionary, and a missing dictionary or a
      // missing key both give null.
      if (m_GlobalPolicies == null)
      {
        return null;
      }

      PoliciesSet result;
      m_GlobalPolicies.TryGetValue(orgUnit, out result);
      return result;
    }

    /// <summary>
    /// This is the same as TryGetPoliciesSetOf(), but with a small GlobalPolicies wrapper object.
    /// </summary>
    public GlobalPolicies TryGetPoliciesOf(Guid orgUnit)
    {
      // A null from the lookup passes straight through, so no wrapper is built around a missing
      // set.
      PoliciesSet ps = TryGetPoliciesSetOf(orgUnit);
      if (ps == null)
      {
        return null;
      }

      return new GlobalPolicies(ps);
    }

    public NetworkPolicies NetworkPolicies
    {
      get { return m_NetworkPolicies; }
      set { m_NetworkPolicies = value; }
    }

    public InstrumentPolicies InstrumentPolicies
    {
      get { return m_InstrumentPolicies; }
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

    /// <summary>
    /// Only to be called for old 7.2-server-operating-against-7.3-client
    /// </summary>
    public PoliciesSet ConvertOldPoliciesToPoliciesSet() 
    { 
      // Starts from a new PoliciesSet and merges each non-null category in a fixed order:
      // security, instrument, processing, reporting, network. If every category is null, the set
      // is returned with nothing merged. The GlobalPolicies dictionary is not consulted.
      PoliciesSet ps = new PoliciesSet();
      if (SecurityPolicies != null) 
      {
        ps.Merge(SecurityPolicies.ToPoliciesSet());
      }
      if (InstrumentPolicies != null) 
      {
        ps.Merge(InstrumentPolicies.ToPoliciesSet());
      }
      if (ProcessingPolicies != null)
      {
        ps.Merge(ProcessingPolicies.ToPoliciesSet());
      }
      if (ReportingPolicies != null)
      {
        ps.Merge(ReportingPolicies.ToPoliciesSet());
      }
      if (NetworkPolicies != null)
      {
        ps.Merge(NetworkPolicies.ToPoliciesSet());
      }
      return ps;
    }
  }
}
