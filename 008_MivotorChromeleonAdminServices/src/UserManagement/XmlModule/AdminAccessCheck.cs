/*
 * Decides whether the caller of a user-management command may perform it. CheckLoggedOnUserIsAdmin
 * refuses by throwing, while the assignment checks return a boolean for the caller to act on.
 * IsAssignmentChangeAllowed compares the id sets before and after a change and judges only the ids
 * that were added or removed. The access-group and role variants let full admins through and
 * otherwise feed it the matching fields of UserAdminRights. AreAllAllowed judges a whole
 * assignment rather than a change and requires every id to be in the restriction set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
  /// <summary>
  /// This class checks that a user that tries to access an admin function is actually logged in and that it has the required privileges
  /// </summary>
  static class AdminAccessCheck
  {
    /// <summary>
    /// Checks that the logged on user has admin rights.
    /// </summary>
    /// <param name="module">The xml module</param>
    /// <param name="command">The command that is to be executed by the xml module</param>
    public static void CheckLoggedOnUserIsAdmin(XmlCmUserModule module, CmUserCommandBase command)
    {
      if (module == null)
        throw new ArgumentNullException("module");

      if (command == null)
        throw new ArgumentNullException("command");

      // This is checked before anything about the logged-on user, so a client with this feature
      // passes even when no user is logged on at all.
      if (command.ClientSupportsFeature("ServiceModeLogon"))
      {
        // The so called ServiceModeLogon allows us to run administrative commands 
        // without logging on. The presence of this feature means we don't need to perform admin checks.
        return;
      }

      Guid loggedOnUser = command.LoggedOnUser;

      if (loggedOnUser == UserManagerConst.USER_ID_QUALIFICATION)
      {
        // Hack for qualification testing. The qualification system uses the user management service to access internal data. 
        // Access control is irrelevant in this context, so the admin check can be skipped. Note that this hack works even 
        // if there is a valid user logged in.
        return;
      }

      // An empty id means nobody is logged on, so the caller is refused before any user lookup
      // takes place.
      if (loggedOnUser == Guid.Empty)
      {
        throw UserManagementAdminAccessDeniedException.NotLoggedOn();
      }

      FullUserData loggedOnUserData = module.FindUser(loggedOnUser);
      if (loggedOnUserData == null)
      {
        // This can occur if a logged on user has been removed from the user store, but the log on 
        // information still exists
        throw UserManagementAdminAccessDeniedException.MissingLoggedOnUser();
      }

      // Only a user that exists in the store reaches this point. The three failures throw distinct
      // exceptions, so callers can tell "not logged on", "unknown user" and "missing privilege"
      // apart.
      if (!module.UserHasPrivilege(command.LoggedOnUser, "ManageUserDatabase"))
      {
        throw UserManagementAdminAccessDeniedException.MissingPrivilege();
      }
    }

    /// <summary>
    /// Trivial method that replaces null with an empty collection.
    /// </summary>
    /// <param name="list">The collection</param>
    /// <returns>the collection or an empty collection</returns>
    private static IEnumerable<Guid> NotNull(IEnumerable<Guid> list)
    {
      if (list == null)
        list = new List<Guid>();
      return list;
    }

    /// <summary>
    /// Determines whether the assignment change of an entity is allowed. 
    /// </summary>
    /// <param name="mainRight">if set to <c>true</c> the privilege that controls the assignment to all entities.</param>
    /// <param name="listBefore">The set of ids before the change.</param>
    /// <param name="listAfter">The set of ids after the change.</param>
    /// <param name="restricted">if set to <c>true</c> the assignment is restricted.</param>
    /// <param name="restriction">The restriction set.</param>
    /// <returns><c>true</c> if the user is allowed to perform the change, <c>false</c> otherwise</returns>
    public static bool IsAssignmentChangeAllowed(bool mainRight, IEnumerable<Guid> listBefore, IEnumerable<Guid> listAfter,
      bool restricted, IEnumerable<Guid> restriction)
    {
      // A null before or after list counts as empty, so passing null for one side treats every id
      // on the other side as added or removed. The queries below are deferred and rerun at each
      // Any call, so both inputs are enumerated several times and must be re-enumerable.
      listBefore = NotNull(listBefore);
      listAfter = NotNull(listAfter);

      // this is the set of entities that are removed from the group
      var removed = from x in listBefore
                    where !listAfter.Any(y => y.Equals(x))
                    select x;

      // this is the set of entities that are added to the group
      var added = from x in listAfter
                  where !listBefore.Any(y => y.Equals(x))
                  select x;

      // Membership, not order or count, defines a change. Before {A, A, B} and after {B, A} yield
      // no added or removed ids and return true even without any right.
      if (!added.Any() && !removed.Any())
      {
        // nothing has changed, we allow this in any case
        return true;
      }

      if (!mainRight)
      {
        // if the user does not have change rights right away, quit with a negative answer
        return false;
      }

      if (!restricted)
      {
        // if the user has change rights and there are no restrictions, all changes are legal 
        return true;
      }

      // if no entity is allowed, nothing can be changed 
      if (restriction == null || !restriction.Any())
      {
        // A restricted right with an empty or null restriction set permits no change at all,
        // because every added or removed id would fall outside it.
        return false;
      }

      // if there are entities in the added set that are not allowed, this change is illegal
      var notAllowed = from x in added
                       where !restriction.Any(y => y.Equals(x))
                       select x;

      if (notAllowed.Any())
      {
        return false;
      }

      // if there are entities in the removed set that are not allowed in the restriction set, the change is illegal
      notAllowed = from x in removed
                   where !restriction.Any(y => y.Equals(x))
                   select x;

      // Removals are restricted just like additions. With before {A, B}, after {B, C} and
      // restriction {A, C}, the added {C} and removed {A} both lie inside the restriction, so the
      // change is allowed. With restriction {C}, the change is rejected because A is removed.
      if (notAllowed.Any())
      {
        return false;
      }

      // all others are legal
      return true;
    }

    /// <summary>
    /// Determines whether the user is allowed to change the access group assignment from listBefore to listAfter
    /// </summary>
    /// <param name="rights">The rights of the logged on user</param>
    /// <param name="listBefore">The set of access group before the change.</param>
    /// <param name="listAfter">The set of access groups after the change</param>
    /// <returns><c>true</c> if the user may perform the change, <c>false</c> otherwise</returns>
    public static bool IsAccessGroupAssignmentChangeAllowed(UserAdminRights rights, IEnumerable<Guid> listBefore,
      IEnumerable<Guid> listAfter)
    {
      if (rights == null)
        throw new ArgumentNullException("rights");

      // users with full admin rights are allowed to do anything
      if (rights.FullAdminRights)
        return true;

      // Full admin rights short-circuit above, so only users without them reach the generic check
      // with the access-group assign right and its restriction.
      return IsAssignmentChangeAllowed(rights.AssignAccessGroups, listBefore, listAfter,
        rights.RestrictAssignableAccessGroups, rights.AssignableAccessGroups);
    }

    /// <summary>
    /// Determines whether the user is allowed to change the role assignment from listBefore to listAfter
    /// </summary>
    /// <param name="rights">The rights of the logged on user</param>
    /// <param name="listBefore">The set of roles before the change.</param>
    /// <param name="listAfter">The set of roles after the change</param>
    /// <returns><c>true</c> if the user may perform the change, <c>false</c> otherwise</returns>
    public static bool IsRoleAssignmentChangeAllowed(UserAdminRights rights, IEnumerable<Guid> listBefore,
      IEnumerable<Guid> listAfter)
    {
      if (rights == null)
        throw new ArgumentNullException("rights");

      // users with full admin rights are allowed to do anything
      if (rights.FullAdminRights)
        return true;

      // Same rule as for access groups, using the role assign right and the assignable role set.
      return IsAssignmentChangeAllowed(rights.AssignRoles, listBefore, listAfter,
        rights.RestrictAssignableRoles, rights.AssignableRoles);
    }

    /// <summary>
    /// <para>
    /// Determines whether the assignment that would result from assigning a set of objects to an entity is allowed. 
    /// </para>
    /// <para>
    /// An assignment is illegal if there is an assignment present which references an entity that the logged on user
    /// is not allowed to see or use.
    /// </para>
    /// </summary>
    /// <param name="objectIds">The set of the object ids to check.</param>
    /// <param name="restriction">The restriction.</param>
    /// <returns><c>true</c> if the assignment is legal, <c>false</c> otherwise</returns>
    public static bool AreAllAllowed(IEnumerable<Guid> objectIds, IEnumerable<Guid> restriction)
    {
      // an empty assignment is always allowed
      if (objectIds == null || !objectIds.Any())
      {
        // Null and empty id sets pass regardless of the restriction, including a null restriction.
        return true;
      }

      // if no entity is allowed, nothing can be changed 
      if (restriction == null || !restriction.Any())
      {
        return false;
      }

      // Except yields the ids that are absent from the restriction, so the result is true only
      // when every id is contained in it. For example, objectIds {A, B} with restriction {A}
      // leaves {B} and returns false. Duplicates in either set do not matter.
      return !objectIds.Except(restriction).Any();
    }


  }
}
