using System.Collections.Generic;
using System.ServiceModel;
using Mivotor.Common.Serialization;
using ProtoBuf;
using log4net;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Mivotor.Chromeleon.Data.Common.Properties;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>
	/// Contains all data of an access control list that need to be transferred over the wire.
	/// </summary>
	[CmDataContract]
	[ProtoContract]
	[ProtoInclude(1, typeof(AccessControlEntryData))]
	[ProtoInclude(2, typeof(IdentityData))]
	[ProtoInclude(3, typeof(RoleData))]
	public class AccessControlListData
	{
		/// <summary>
		/// Creates a data transfer object for an access control list.
		/// </summary>
		public AccessControlListData()
		{
			// The lists are created here so a deserialized or new instance never exposes null
			// collections; the private setters mean callers fill these lists rather than replace
			// them.
			Entries = new List<AccessControlEntryData>();
			ReferencedIdentities = new List<IdentityData>();
			ReferencedRoles = new List<RoleData>();
		}

		/// <summary>
		/// The entries of the access control list.
		/// </summary>
		[CmDataMember]
		[ProtoMember(4)]
		public IList<AccessControlEntryData> Entries
		{
			// Private set still lets the serializers assign the list, while callers can only add
			// or remove entries.
			get;
			private set;
		}

		/// <summary>
		/// All identities referenced by the list.
		/// </summary>
		[ProtoMember(5)]
		[CmDataMember]
		public IList<IdentityData> ReferencedIdentities
		{
			get;
			private set;
		}

		/// <summary>
		/// All roles referenced by the list.
		/// </summary>
		[ProtoMember(6)]
		[CmDataMember]
		public IList<RoleData> ReferencedRoles
		{
			get;
			private set;
		}
	}
}
