/*
 * Requests org unit work in one message: units to create or change, a context for mounting a unit,
 * a unit id to dismount, and flags for returning the unit list and including unmounted units.
 * ExecuteOnModule passes the command to module.ManageOrgUnits, which interprets these fields.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [Mivotor.Common.Serialization.CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class ManageOrgUnitsCommand : CmUserCommandBase
  {
    public ManageOrgUnitsCommand()
    {
    }

    [ProtoMember(2, OverwriteList = true)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Create", KnownType = typeof (OrgUnit))]
    private List<OrgUnit> m_Create;
    /// <summary>
    /// Both list setters copy the sequence into a new list and store null for null, so callers can
    /// clear a list. The getters return that list or null.
    /// </summary>
    public IEnumerable<OrgUnit> Create
    {
      get { return m_Create; }
      set { m_Create = value == null ? null : new List<OrgUnit>(value); }
    }

    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Change", KnownType = typeof (OrgUnit))]
    [ProtoMember(3, OverwriteList = true)]
    private List<OrgUnit> m_Change;
    public IEnumerable<OrgUnit> Change
    {
      get { return m_Change; }
      set { m_Change = value == null ? null : new List<OrgUnit>(value); }
    }

    [ProtoMember(4)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "ReturnOrgUnitList")]
    private bool m_ReturnOrgUnitList;
    public bool ReturnOrgUnitList
    {
      get { return m_ReturnOrgUnitList; }
      set { m_ReturnOrgUnitList = value; }
    }

    [Mivotor.Common.Serialization.CmDataMember(MemberName = "WantUnmountedOrgUnits")]
    [ProtoMember(5)]
    private bool m_WantUnmountedOrgUnits;
    public bool WantUnmountedOrgUnits
    {
      get { return m_WantUnmountedOrgUnits; }
      set { m_WantUnmountedOrgUnits = value; }
    }

    [Mivotor.Common.Serialization.CmDataMember(MemberName = "MountOrgUnit")]
    [ProtoMember(6)]
    private MountOrgUnitContext m_MountOrgUnit;
    /// <summary>
    /// Null unless a mount context has been assigned.
    /// </summary>
    public MountOrgUnitContext MountOrgUnit
    {
      get { return m_MountOrgUnit; }
      set { m_MountOrgUnit = value; }
    }

    [Mivotor.Common.Serialization.CmDataMember(MemberName = "DismountOrgUnit")]
    [ProtoMember(7)]
    private Guid m_DismountOrgUnit;
    /// <summary>
    /// A Guid cannot be null, so an unset dismount request reads as Guid.Empty.
    /// </summary>
    public Guid DismountOrgUnit
    {
      get { return m_DismountOrgUnit; }
      set { m_DismountOrgUnit = value; }
    }

    /// <summary>
    /// Throws ArgumentNullException for a null module before dispatching.
    /// </summary>
    public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
    {
      if (module == null) throw new ArgumentNullException("module");
      return module.ManageOrgUnits(this);
    }
  }
}
