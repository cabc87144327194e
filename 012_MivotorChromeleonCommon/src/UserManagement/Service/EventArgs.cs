using Mivotor.Chromeleon.Common.UserManagement.Data;

using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.UserManagement.Service
{
  /// <summary>
  /// The base class for an event args class signaling an affected IEnumerable{Guid}
  /// of OrgUnit Ids affected by the event. This means the logged on user must be
  /// a member of the Access Group which limits the OrgUnit data. This class and all
  /// its derived classes are not thread save and should not be shared between threads.
  /// </summary>
  public class AffectedOrgUnitsEventArgs : EventArgs
  {
    /// <summary>
    /// Used as a hash set; the int value is always 1. Null means the affected org units are
    /// unknown, which differs from an empty set.
    /// </summary>
    private Dictionary<Guid, int> m_AffectedOrgUnits;

    /// <summary>
    /// Constructor of AffectedOrgUnitsEventArgs
    /// </summary>
    public AffectedOrgUnitsEventArgs()
    {}

    /// <summary>
    /// Constructor of AffectedOrgUnitsEventArgs, with an explicit IEnumerable{Guid} as list
    /// of OrgUnits Ids affected by the event. This means the logged on user must be
    /// a member of one of these OrgUnits to be affected by this event.
    /// </summary>
    /// <param name="affectedOrgUnits">The IEnumerable{Guid} of OrgUnit Ids affected by the
    /// event, which are imported for faster access as a hash table. This means: a subsequent
    /// access to the list of affected org units is faster than the given IEnumerable type.</param>
    public AffectedOrgUnitsEventArgs(IEnumerable<Guid> affectedOrgUnits)
    {
      // A null argument keeps the set null (unknown); an empty sequence gives an empty but known
      // set.
      if (affectedOrgUnits != null)
      {
        m_AffectedOrgUnits = new Dictionary<Guid, int>();
        foreach (Guid orgUnitId in affectedOrgUnits)
          m_AffectedOrgUnits[orgUnitId] = 1;
      }
    }

    /// <summary>
    /// Get the list of OrgUnits affected by the event. This means the logged on
    /// user must be a member of one of these OrgUnits to be affected by this
    /// event. If this instance was created without giving the list as constructor function parameter
    /// the result is null, meaning the list of affected OrgUnit unknown.
    /// </summary>
    public IEnumerable<Guid> AffectedOrgUnits
    {
      get
      {
        if (m_AffectedOrgUnits == null)
          return null;
        return m_AffectedOrgUnits.Keys;
      }
    }

    /// <summary>
    /// Add the given org unit to the list of affected OrgUnits.
    /// </summary>
    /// <param name="orgUnitId">The OrgUnit Id to add to the list of affected OrgUnits.
    /// No action if the OrgUnit Id is already in the list.</param>
    public void AddAffectedOrgUnit(Guid orgUnitId)
    {
      // Adding to an unknown set turns it into a known set with this single id.
      if (m_AffectedOrgUnits == null)
        m_AffectedOrgUnits = new Dictionary<Guid, int>();
      m_AffectedOrgUnits[orgUnitId] = 1;
    }

    /// <summary>
    /// Get the flag telling, if this Org Unit was affected this event.
    /// If the user is a catholic member of this Org Unit, he was affected by this event.
    /// </summary>
    /// <param name="orgUnitId">The member to check for being affected by this event.</param>
    /// <returns>True if this user is a catholic member of this Org Unit. False, otherwise.</returns>
    public bool IsOrgUnitAffected(Guid orgUnitId)
    {
      // An unknown set reports no org unit as affected.
      if (m_AffectedOrgUnits == null)
        return false;
      return m_AffectedOrgUnits.ContainsKey(orgUnitId);
    }
  }

  /// <summary>
  /// The base class for an event args class signaling an affected IEnumerable{AccessGroup}
  /// of Access Groups affected by the event. This means the logged on user must be
  /// a member of one of these Access Group to be affected by this
  /// event. This class and all its derived classes are not thread save and should not be shared between threads.
  /// </summary>
  public class AccessGroupListEventArgs : AffectedOrgUnitsEventArgs
  {
    private IEnumerable<AccessGroup> m_AccessGroups;

    /// <summary>
    /// Constructor of AccessGroupListEventArgs
    /// </summary>
    /// <param name="accessGroups">The list of Access Groups affected by this event.
    /// This list is NOT copied but just referenced by an internal IEnumerable{AccessGroup}.
    /// For FASTEST READ ACCESS the given list should be either an array type or a List.{AccessGroup}
    /// If the given list is null, the empty list is returned by the AccessGroups property.
    /// </param>
    public AccessGroupListEventArgs(IEnumerable<AccessGroup> accessGroups)
    {
      m_AccessGroups = accessGroups;
    }

    /// <summary>
    /// Constructor of AccessGroupListEventArgs
    /// </summary>
    /// <param name="accessGroups">The list of Access Groups affected by this event.
    /// This list is NOT copied but just referenced by an internal IEnumerable{AccessGroup}.
    /// For FASTEST READ ACCESS the given list should be either an array type or a List.{AccessGroup}
    /// If the given list is null, the empty list is returned by the AccessGroups property.
    /// </param>
    /// <param name="affectedOrgUnits">The IEnumerable{Guid} of OrgUnit Ids affected by the
    /// event, which are imported for faster access as a hash table. This means: a subsequent
    /// access to the list of affected org units is faster than the given IEnumerable type.</param>
    public AccessGroupListEventArgs(IEnumerable<AccessGroup> accessGroups, IEnumerable<Guid> affectedOrgUnits)
      : base(affectedOrgUnits)
    {
      m_AccessGroups = accessGroups;
    }

    /// <summary>
    /// Get the list of Access Groups affected by this event. This means the logged on user
    /// must be a member of one of these Groups to be affected by this
    /// event.  The returned list is NOT copied from the constructor function, but just
    /// referenced, for FASTEST READ ACCESS. Therefore the list may safely contain AccessGroup
    /// with OrgUnit null! I. E. this AccessGroup is NOT part of the LoginCache yet because it was
    /// deleted. But this AccessGroup may still be read, even though this
    /// would usually violate rules of OrgUnit seperated safety. Situation: The event handler
    /// is sending notifications to non logged on clients, which however sue this same
    /// class.
    /// </summary>
    public IEnumerable<AccessGroup> AccessGroups
    {
      get
      {
        // The empty list is stored, so later reads return the same instance, which a caller could
        // still add to.
        if (m_AccessGroups == null)
          m_AccessGroups = new List<AccessGroup>(); //In order to behave as a Delphi managed type. Fast, but can still be changed!
        return m_AccessGroups;
      }
    }
  }
}
