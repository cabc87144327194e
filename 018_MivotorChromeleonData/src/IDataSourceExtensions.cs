/*
 * Extension methods that classify data vaults by host, type and ADO provider, query the discovery
 * service for vault data, refuse a dismount while anything in the vault is locked, and write audit
 * trail entries inside a cache transaction. Every public method throws ArgumentNullException when
 * the vault is null. Among the internal methods, only AddAndSaveAuditTrailEntry rejects a null
 * vault, with InvalidOperationException, while CreateRecycleBin simply does nothing.
 */
namespace Mivotor.Chromeleon.Data
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;
  using System.Linq;
  using System.Transactions;

  using Mivotor.Chromeleon.Common;
  using Mivotor.Chromeleon.Data.Common;
  using Mivotor.Chromeleon.Data.Common.Commands;
  using Mivotor.Chromeleon.Data.Common.Replication;
  using Mivotor.Chromeleon.Data.Configuration;
  using Mivotor.Chromeleon.Data.Configuration.AuditTrail;
  using Mivotor.Chromeleon.Data.Exceptions;
  using Mivotor.Chromeleon.Data.Locking;
  using Mivotor.Chromeleon.Data.Properties;
  
  /// <summary>
  /// Contains extension methods for the IDataSource interface.
  /// </summary>
  public static class IDataSourceExtensions
  {
    /// <summary>
    /// The folder is created only when none is found and the vault is not a controller vault; a
    /// null vault is ignored.
    /// </summary>
    internal static void CreateRecycleBin(this IDataSource dataVault)
    {
      if (dataVault != null)
      {
        var recycleBin = RecycleBin.GetRecycleBinFolder(dataVault);
        if (recycleBin == null && !dataVault.IsControllerVault)
        {
          RecycleBin.TryCreateRecycleBinFolder(dataVault);
        }
      }
    }

    /// <summary>
    /// Checks if a given IDataSource object represents the standard data vault.
    /// </summary>
    /// <param name="dataSource"> A data vault. </param>
    /// <returns> True if the object represents the standard data vault, false otherwise. </returns>
    public static bool IsStandardDataVault(this IDataSource dataSource)
    {
      if (dataSource == null)
      {
        throw new ArgumentNullException("dataSource");
      }

      var manageableDataSource = dataSource as IManageableDataSource;
      var localHost = ItemCache.RootItem.GetHost("localhost");
      // All conditions must hold for a true result: the host equals the cached "localhost" host,
      // the type is Chromeleon7DataVault, the provider is SqlClient, and the safe connection
      // string is recognised as standard.
      if (dataSource.Host == localHost && dataSource.Type == DataSourceType.Chromeleon7DataVault)
      {
        var csParameters = dataSource.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
        if (csParameters.AdoProvider == "System.Data.SqlClient")
        {
          var connectionString = manageableDataSource.GetSafeConnectionString();
          return ConnectionStringManager.IsStandardDataVaultConnectionString(connectionString, false);
        }
      }

      return false;
    }
    
    /// <summary>
    /// Returns DataVaultKind for the specified data vault
    /// </summary>
    /// <param name="dataVault">Source</param>
    /// <returns>Kind of the data source</returns>
    public static DataVaultKind GetCm7DataVaultKind(this IDataSource dataVault)
    {
      if (dataVault == null)
      {
        throw new ArgumentNullException("dataVault");
      }

      var parameters = dataVault.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
      // Vaults whose connection parameters are not Chromeleon 7 parameters are reported as
      // Unknown.
      if (parameters == null)
      {
        return DataVaultKind.Unknown;
      }

      var connectionString = parameters.ConnectionString;
      var isEncrypted = parameters.Encrypted;

      switch (parameters.AdoProvider)
      {
        case "System.Data.SqlClient":
          // A local host uses the overload without a host name, while a remote host passes its own
          // name to the check.
          var isStandardDataVault = dataVault.Host.IsLocalHost ?
            ConnectionStringManager.IsStandardDataVaultConnectionString(connectionString, isEncrypted) :
            ConnectionStringManager.IsStandardDataVaultConnectionString(connectionString, isEncrypted, dataVault.Host.Name);
          // Enterprise user level counts as Standard even when the connection string is not
          // standard; any other SqlClient vault is SqlServer.
          if (dataVault.UserLevel == DataSourceUserLevel.Enterprise || isStandardDataVault)
          {
            return DataVaultKind.Standard;
          }
          else
          {
            return DataVaultKind.SqlServer;
          }

        case "Oracle.ManagedDataAccess.Client":
        case "Oracle.DataAccess.Client":
          return DataVaultKind.Oracle;
      }

      // Any provider string other than the three listed returns Unknown.
      return DataVaultKind.Unknown;
    }

    public static bool IsLocalDataVault(this IDataSource dataVault)
    {
      if (dataVault == null)
      {
        throw new ArgumentNullException("dataVault");
      }

      bool isLocal;
      IDataSourceHost localHost = ItemCache.GetHost("localhost");
      // The comparison uses host Ids, not host objects.
      isLocal = dataVault.Host.Id == localHost.Id;

      return isLocal;
    }

    /// <summary>
    /// Determines if the specified data vault is a multi-user data vault
    /// </summary>
    /// <param name="dataVault">Data vault instance</param>
    /// <returns>True, if the data vault is a multi-user data vault; otherwise, false</returns>
    public static bool IsMultiUserVault(this IDataSource dataVault)
    {
      if (dataVault == null)
      {
        throw new ArgumentNullException("dataVault");
      }

      // Controller data vaults are not multi-user vaults.
      if (dataVault.Type != DataSourceType.Chromeleon7DataVault)
      {
        return false;
      }

      DataVaultDiscoveryData dataVaultData;
      // Each call queries the discovery client, and a failed lookup returns false.
      IDataVaultServiceDataDiscoveryClient client = new DataVaultServiceDataDiscoveryClient();
      if (!client.TryGetDataVaultData(out dataVaultData, dataVault.Id))
      {
        return false;
      }

      switch (dataVaultData.AdoProvider)
      {
        case "System.Data.SqlClient":
          var isEncrypted = dataVaultData.IsConnectionStringEncrypted.GetValueOrDefault();
          // A SqlClient vault is multi-user when its connection string is not standard. A missing
          // encryption flag counts as false, and an empty host name is passed.
          return !ConnectionStringManager.IsStandardDataVaultConnectionString(dataVaultData.ConnectionString, isEncrypted, string.Empty);

        case "Oracle.ManagedDataAccess.Client":
        case "Oracle.DataAccess.Client":
            // Both Oracle providers are always treated as multi-user.
            return true;
      }

      return false;
    }

    /// <summary>
    /// Gets the discovery data for the specified data vault.
    /// </summary>
    /// <param name="dataVault">Data vault instance</param>
    /// <returns>discovery data</returns>
    public static DataVaultDiscoveryData GetDiscoveryData(this IDataSource dataVault)
    {
      if (dataVault == null)
      {
        throw new ArgumentNullException("dataVault");
      }

      // Controller data vaults are not supported.
      if (dataVault.Type != DataSourceType.Chromeleon7DataVault)
      {
        return null;
      }

      DataVaultDiscoveryData dataVaultData;
      IDataVaultServiceDataDiscoveryClient client = new DataVaultServiceDataDiscoveryClient();
      // Returns null both for non-Chromeleon 7 types and for failed lookups, so callers must
      // handle null.
      if (!client.TryGetDataVaultData(out dataVaultData, dataVault.Id))
      {
        return null;
      }

      return dataVaultData;
    }

    public static void VerifyChromeleon7VaultCanBeDismounted(this IDataSource dataVault, bool checkPrivilege)
    {
      if (dataVault == null)
      {
        throw new ArgumentNullException("dataVault");
      }

      // The privilege check runs before the lock inspection, and only when the caller requests it.
      if (checkPrivilege)
      {
        Chromeleon.Common.UserManagement.Logon.LogonData.CheckPrivilege("MountDismountDataVault");
      }

      // Vaults without locking support skip the lock check and pass.
      if (LockingComponent.SupportsLocking(dataVault))
      {
        var result = LockingComponent.GetInformation(dataVault);
        var firstLocked = FirstLockedDescendant(result);
        if (firstLocked != null)
        {
          var ownerIdentity = firstLocked.Owner;
          var ownerName = ownerIdentity != null ? ownerIdentity.UserName : null;
          var ownerHost = ownerIdentity != null ? ownerIdentity.HostName : null;
          var name = firstLocked.Name;

          // The message names the owner's user, the host and the name of the first locked item; a
          // null part becomes an empty string.
          var message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorVaultContainsPendingChangeFormat, ownerName ?? string.Empty, ownerHost ?? string.Empty, name ?? string.Empty);

          throw new DataException(message);
        }
      }
    }

    /// <summary>
    /// Depth-first, pre-order search: a node with any lock type other than None is returned before
    /// its children are visited, and the loop stops at the first hit. Example: root None with
    /// children [A None whose child B is locked, C locked] returns B. Null Children is treated as a
    /// leaf.
    /// </summary>
    private static GetInfoResultItem FirstLockedDescendant(GetInfoResultItem info)
    {
      GetInfoResultItem found = null;

      if (info.LockType != GetInfoLockType.None)
      {
        found = info;
      }
      else if (info.Children != null)
      {
        for (int i = 0; found == null && i < info.Children.Count; i++)
        {
          var child = info.Children[i];
          found = FirstLockedDescendant(child);
        }
      }

      return found;
    }

    /// <summary>
    /// Creates a Chromeleon7 data vault configuration object from a IDataSource
    /// </summary>
    /// <param name="dataVault">Data vault instance</param>
    /// <returns>The configuration info for the audit trail</returns>
    internal static Chromeleon7DataVaultConfigurationInfo CreateAuditTrailInfo(this IDataSource dataVault)
    {
      // Each missing interface or settings type leaves its field as an empty string rather than
      // null.
      var info = new Chromeleon7DataVaultConfigurationInfo();
      var mds = dataVault as IManageableDataSource;
      if (mds != null)
      {
        info.ConnectionString = mds.GetSafeConnectionString();
      }
      else
      {
        info.ConnectionString = string.Empty;
      }

      var settings = dataVault.ConfiguredSettings as Chromeleon7DataVaultSettingsAndConfiguration;
      if (settings != null)
      {
        info.RawFilePath = settings.FileRootPath;
      }
      else
      {
        info.RawFilePath = string.Empty;
      }

      return info;
    }

    internal static void AddAndSaveAuditTrailEntry(this IDataSource dataVault, ItemOperation operation, string description)
    {
      if (dataVault == null)
      {
        var message = Properties.Resources.ErrorNoDataVault;
        throw new InvalidOperationException(message);
      }

      try
      {
        var lockingOption = CacheTransactionScopeLockingOption.None;
        // The scope requires an ambient transaction, sets no timeout limit (TimeSpan.MaxValue) and
        // takes no locks. The entry is kept only if Complete is reached.
        using (var scope = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, lockingOption))
        {
          dataVault.AddAuditTrailEntry(operation, description);

          scope.Complete();
        }
      }
      catch (Exception ex)
      {
        // Any failure, including one raised by the scope itself, is wrapped in a DataException
        // that names the operation and keeps the original as the inner exception.
        var message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorAddDataVaultAuditTrailEntryFailed, operation.ToString());
        throw new DataException(message, ex);
      }
    }

    internal static MultiUserDataVaultConfiguration GetMultiUserDataVaultConfiguration(this IDataSource dataVault)
    {
      var parameters = dataVault.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
      var configuration = new MultiUserDataVaultConfiguration
      {
        OrgUnit = parameters.OrgUnit,
      };
      // One host name is added per file server, in order. An address that fails URI parsing
      // contributes a null entry because the handler ignores the exception.
      AddAll(
        configuration.LoadBalancers,
        parameters.FileServers
          .Select(fs => GetHostName(fs, _ => { return; }))
          .ToList());
      return configuration;
    }

    private static string GetHostName(FileServerConfiguration fileServerConfiguration, Action<UriFormatException> exceptionHandler)
    {
      try
      {
        return Mivotor.Chromeleon.Data.Common.Addressing.ExtractHost(fileServerConfiguration.Address);
      }
      catch (UriFormatException ex)
      {
        // The handler receives only UriFormatException, and null is returned afterwards; other
        // exceptions propagate.
        exceptionHandler(ex);
      }

      return null;
    }

    /// <summary>
    /// Items are appended to the list, and any existing entries stay.
    /// </summary>
    private static void AddAll<T>(IList<T> list, IEnumerable<T> enumerable)
    {
      foreach (var item in enumerable)
      {
        list.Add(item);
      }
    }
  }
}
