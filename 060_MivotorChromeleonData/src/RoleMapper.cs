/*
 * Resolves role ids to role objects through three sources in turn: a role cache for the current
 * connection, the in-memory roles of the logon data when user mode is enabled, and then the
 * database storage. Every role found outside the cache is added to it. MapAndCache caches a role
 * while converting it to its transfer form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Only internal use
  /// </summary>
  internal class RoleMapper
  {
    /// <summary>
    /// The cache is scoped to the connection id of the command manager.
    /// </summary>
    public RoleMapper([NotNull] CommandManager commandManager)
    {
      RoleCache = new ChromeleonRoleCache(commandManager.ConnectionManager.ConnectionId);
      Mapper = new RoleDataMapper();
      Storage = new CachedRoleStorage(commandManager);
    }

    public RoleData MapAndCache(IRole role)
    {
      RoleCache.AddIfNotContained(role);
      var roleData = Mapper.ObjectToTransfer(role);
      return roleData;
    }

    [NotNull]
    public IRole GetRole(Guid id)
    {
      // Throws KeyNotFoundException when none of the three sources has the id.
      var roleDictionary = GetRoles(new[] { id });
      return roleDictionary[id];
    }

    /// <summary>
    /// Ids found nowhere are left out of the returned dictionary, and an id listed twice makes
    /// Dictionary.Add throw. Example: for ids A, B and C, with A cached, B among the logon roles
    /// and C only stored, A comes from the cache, B from memory and C from storage, and B and C are
    /// cached afterwards. With user mode off, B and C both come from storage.
    /// </summary>
    public IDictionary<Guid, IRole> GetRoles(IEnumerable<Guid> ids)
    {
      var roleDictionary = new Dictionary<Guid, IRole>();

      // get roles from cache
      var idsWhichHaveNotCached = new List<Guid>();
      foreach (var guid in ids)
      {
        var foundRole = RoleCache.GetValue(guid);
        if (foundRole == null)
        {
          idsWhichHaveNotCached.Add(guid);
        }
        else
        {
          roleDictionary.Add(guid, foundRole);
        }
      }

      // get from in-memory roles
      if (idsWhichHaveNotCached.Count > 0 && LogonData.IsUserModeEnabled)
      {
        // The roles are read into a list once and then searched one by one for each missing id.
        var inMemoryRoles = LogonData.AllRoles.ToList();

        var idsWithoutInMemoryRole = new List<Guid>();
        foreach (var guid in idsWhichHaveNotCached)
        {
          var inMemoryRole = inMemoryRoles.FirstOrDefault(r => r.Id == guid);

          if (inMemoryRole == null)
          {
            idsWithoutInMemoryRole.Add(guid);
            continue;
          }

          roleDictionary.Add(guid, inMemoryRole);
          RoleCache.AddIfNotContained(inMemoryRole);
        }

        // Only ids missing from memory as well go on to the database query.
        idsWhichHaveNotCached = idsWithoutInMemoryRole;
      }

      // get not cached roles from database
      foreach (var dataBaseRole in Storage.Get(idsWhichHaveNotCached))
      {
        // Stored roles are keyed by their own Id, not by the requested id.
        var transferToObject = Mapper.TransferToObject(dataBaseRole);
        roleDictionary.Add(transferToObject.Id, transferToObject);
        RoleCache.AddIfNotContained(transferToObject);
      }

      return roleDictionary;
    }

    private ChromeleonRoleCache RoleCache { get; set; }

    private RoleDataMapper Mapper { get; set; }

    private CachedRoleStorage Storage { get; set; }

    /// <summary>
    /// Keys each cached role by its Id.
    /// </summary>
    private class ChromeleonRoleCache : KeyedDatabaseObjectCache<string, Guid, IRole>
    {
      public ChromeleonRoleCache(string connectionId)
          : base(connectionId, 100)
      {
      }

      protected override Guid GetKeyFromValue(IRole value)
      {
        return value.Id;
      }
    }
  }
}
