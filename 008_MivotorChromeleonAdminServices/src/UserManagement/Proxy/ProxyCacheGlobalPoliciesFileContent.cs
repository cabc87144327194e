/*
 * Holds the single protobuf-serialized map of org unit id to PoliciesSet written to the binary
 * cache file. The setter stores a new dictionary copied from the value, or null if given null.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using ProtoBuf;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy
{
	[ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
	internal class ProxyCacheGlobalPoliciesFileContent
	{
		[ProtoMember(1, OverwriteList = true)]
		private Dictionary<Guid, PoliciesSet> m_GlobalPolicies;

		public IDictionary<Guid, PoliciesSet> GlobalPolicies
		{
			get { return m_GlobalPolicies; }
			set { m_GlobalPolicies = value == null ? null : new Dictionary<Guid, PoliciesSet>(value); }
		}
	}
}
