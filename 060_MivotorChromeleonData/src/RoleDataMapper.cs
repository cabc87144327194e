/*
 * Converts roles between the Role object and its id-and-name transfer record. Reading rejects a
 * null record, while writing reads role.Id and role.Name directly.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	class RoleDataMapper
    {
		public RoleDataMapper()
		{
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public IRole TransferToObject(RoleData data)
		{
			if (data == null)
				throw new ArgumentNullException("data");

			var role = new Role(data.Name, data.Id);
			return role;
		}

		public RoleData ObjectToTransfer(IRole role)
		{
			var data = new RoleData()
			{
				Id = role.Id,
				Name = role.Name
			};

			return data;
		}
	}
}
