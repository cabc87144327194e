/*
 * Resolves identity ids to user and access group objects by trying a per-connection cache, then,
 * in user mode, the logon user list and access group list, and finally database storage. Each
 * identity found outside the cache is added to it, so repeated lookups stop at the first step.
 * MapAndCache goes the other way, caching an identity while converting it to its transfer record.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
	class IdentityMapper
    {
		/// <summary>
		/// A single shared placeholder user with an empty name and the Guid.Empty id, returned by
		/// NullUser.
		/// </summary>
		private static readonly UserData s_NullUser = new UserData(String.Empty, Guid.Empty);

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public IdentityMapper(CommandManager commandManager)
		{
            // The cache is keyed by the connection id; commandManager is dereferenced without a
            // null check.
            IdentityCache = new ChromeleonIdentityCache(commandManager.ConnectionManager.ConnectionId);
			Storage = new CachedIdentityStorage(commandManager);
			Mapper = new IdentityDataMapper();
		}

		[SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
		public static UserData NullUser
		{
			get { return s_NullUser; }
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public IdentityData MapAndCache(IIdentity identity)
		{
			IdentityCache.AddIfNotContained(identity);

			var data = Mapper.ObjectToTransfer(identity);

			return data;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public IIdentity GetIdentity(Guid id)
		{
			// An id found in no source is absent from the dictionary, so this indexer throws
			// KeyNotFoundException.
			var identities = GetIdentities(new[] { id });
			return identities[id];
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		[SuppressMessage("Microsoft.Scalability", "CA1506:AvoidExcessiveClassCoupling")]
		public IDictionary<Guid, IIdentity> GetIdentities(IEnumerable<Guid> ids)
		{
			// Ids must be distinct, since Dictionary.Add throws on a repeated key. The result
			// holds only ids that some source resolved; unresolved ids are left out rather than
			// mapped to null.
			var identities = new Dictionary<Guid, IIdentity>();
			var uncachedIds = new List<Guid>();

			foreach (var id in ids)
			{
				var cachedIdentity = IdentityCache.GetValue(id);
				if (cachedIdentity == null)
					uncachedIds.Add(id);
				else
					identities.Add(id, cachedIdentity);
			}

			if (LogonData.IsUserModeEnabled)
			{
				if (uncachedIds.Count > 0)
				{
					var users = LogonData.UserList.ToList();
					var foundUserIds = new List<Guid>();
					foreach (var id in uncachedIds)
					{
						// Ids with no matching user are collected and passed on to the access
						// group search; each user found is cached.
						var user = users.FirstOrDefault(candidate => candidate.Id == id); 
						if (user == null)
							foundUserIds.Add(id);

						else
						{
							identities.Add(id, user);
							IdentityCache.AddIfNotContained(user);
						}
					}
					uncachedIds = foundUserIds;
				}

				if (uncachedIds.Count > 0)
				{
					var accessGroups = LogonData.AllAccessGroups.ToList();
					var foundGroupIds = new List<Guid>();
					foreach (var id in uncachedIds)
					{
						// Ids still unmatched after this search go on to storage.
						var group = accessGroups.FirstOrDefault(candidate => candidate.Id == id);
						if (group == null)
							foundGroupIds.Add(id);
						else
						{
							identities.Add(id, group);
							IdentityCache.AddIfNotContained(group);
						}
					}
					uncachedIds = foundGroupIds;
				}
			}

            // Remaining ids are read from Storage. Records that TransferToObject turns into null
            // are dropped, and the rest are keyed by their own Id and cached.
            foreach (var id in Storage.Get(uncachedIds))
            {
                var identity = Mapper.TransferToObject(id);
                if (identity == null)
                    continue;
                identities.Add(identity.Id, identity);
                IdentityCache.AddIfNotContained(identity);
            }

            return identities;
		}

		#region Support classes

		private class ChromeleonIdentityCache : KeyedDatabaseObjectCache<string, Guid, IIdentity>
		{
			public ChromeleonIdentityCache(string connectionId) 
				: base(connectionId, 100)
			{ }

			protected override Guid GetKeyFromValue(IIdentity value)
			{
				return value.Id;
			}
		}

		#endregion

		private ChromeleonIdentityCache IdentityCache { get; set; }
		private CachedIdentityStorage Storage { get; set; }
		private IdentityDataMapper    Mapper  { get; set; }
	}
}
