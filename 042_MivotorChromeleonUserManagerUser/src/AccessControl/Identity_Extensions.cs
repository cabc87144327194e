/*
 * Extension methods that find the organizational unit id of an identity or a role. Access groups,
 * users and roles report their own unit; any other type falls back to the common unit's id.
 */
using System;

using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AccessControl
{
	internal static class Identity_Extensions
	{
		#region Public Methods

		public static Guid GetOrgUnitId(this IIdentity identity)
		{
			if (identity == null)
			{
				// An extension method can be called on a null reference, so a null argument fails
				// here instead of being treated as an unknown type.
				throw new NullReferenceException();
			}
			AccessGroup group = identity as AccessGroup;
			if (group != null)
			{
				return group.OrgUnit;
			}
			UserData user = identity as UserData;
			if (user != null)
			{
				return user.OrgUnit;
			}
			return OrgUnit.CommonOrgUnit.Id;
		}

		public static Guid GetOrgUnitId(this global::Mivotor.Chromeleon.Common.UserManagement.Data.IRole iRole)
		{
			if (iRole == null)
			{
				throw new NullReferenceException();
			}
			Role role = iRole as Role;
			if (role != null)
			{
				return role.OrgUnit;
			}
			return OrgUnit.CommonOrgUnit.Id;
		}

		#endregion Public Methods
	}
}
