/*
 * Converts identities between domain objects and transfer records. The record type is chosen from
 * the object's class, and the object class from the record type.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	class IdentityDataMapper
    {
		public IdentityDataMapper()
		{
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public IIdentity TransferToObject(IdentityData data)
		{
			if (data == null)
				throw new ArgumentNullException("data");

			IIdentity identity = null;
			// Only User and AccessGroup records produce an object; any other type returns null,
			// which IdentityMapper.GetIdentities skips.
			switch (data.Type)
			{
				case IdentityType.User:
					identity = new UserData(data.Name, data.Id);
					break;

				case IdentityType.AccessGroup:
					identity = new AccessGroup(data.Name, data.Id);
					break;
			}

			return identity;
		}

		public IdentityData ObjectToTransfer(IIdentity identity)
		{
			IdentityType type;

			// Classes other than UserData and AccessGroup are written as UnknownEnumValue, so
			// reading such a record back yields null.
			if (identity is UserData)
				type = IdentityType.User;

			else if (identity is AccessGroup)
				type = IdentityType.AccessGroup;

			else
				type = IdentityType.UnknownEnumValue;

			var data = new IdentityData()
			{
				Id = identity.Id,
				Name = identity.Name,
				Type = type
			};

			return data;
		}
	}
}
