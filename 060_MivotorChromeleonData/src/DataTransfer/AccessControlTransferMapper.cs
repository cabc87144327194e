/*
 * Flattens an access control entry into its transfer form by replacing the identity and role
 * objects with their ids and keeping the entry type; AccessControlDataMapper resolves those ids
 * back into objects.
 */
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    public class AccessControlTransferMapper
	{
		public AccessControlTransferMapper()
		{
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public AccessControlEntryData ObjectToTransfer(IAccessControlEntry entry)
		{
			if (entry == null)
				throw new ArgumentNullException("entry");

			// Only the entry itself is null-checked; entry.Identity and entry.Role must also be
			// set.
			var data = new AccessControlEntryData
			{
				IdentityId = entry.Identity.Id,
				RoleId = entry.Role.Id,
				EntryType = entry.EntryType
			};

			return data;
		}
	}
}
