/*
 * Rebuilds an access control entry from its stored form. It resolves the identity id and the role
 * id through the two mappers passed to the constructor, then pairs the results with the entry
 * type. Both mappers are required and are held for the object's lifetime.
 */
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	class AccessControlDataMapper
    {
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public AccessControlDataMapper(IdentityMapper identityMapper, RoleMapper roleMapper)
		{
			if (identityMapper == null)
				throw new ArgumentNullException("identityMapper");

			if (roleMapper == null)
				throw new ArgumentNullException("roleMapper");

			IdentityMapper = identityMapper;
			RoleMapper = roleMapper;
		}

		private IdentityMapper IdentityMapper
		{
			get;
			set;
		}

		private RoleMapper RoleMapper
		{
			get;
			set;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public IAccessControlEntry TransferToObject(AccessControlEntryData data)
		{
			if (data == null)
				throw new ArgumentNullException("data");

			// GetIdentity throws KeyNotFoundException when the id is found in no source, so an
			// unknown identity aborts the conversion before the entry is built.
			var identity = IdentityMapper.GetIdentity(data.IdentityId);
			var role = RoleMapper.GetRole(data.RoleId);

			var entry = new AccessControlEntry(identity, role, data.EntryType);

			return entry;
		}
	}
}
