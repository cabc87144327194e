using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
using Mivotor.Common.Utilities;

using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
  /// <summary>
  /// Discovery access for data vault service
  /// </summary>
  internal sealed class DataVaultServiceDataDiscoveryClient : IDataVaultServiceDataDiscoveryClient
  {
    /// <summary>
    /// lock synchronize execution
    /// </summary>
    private static readonly object s_SyncLock = new object();

    /// <summary>
    /// The logger.
    /// </summary>
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(DataVaultServiceDataDiscoveryClient));

    /// <summary>
    /// The data discovery client.
    /// </summary>
    private readonly IDataDiscoveryClient m_DataDiscoveryClient;
    
    /// <summary>
    /// The m_ instance id.
    /// </summary>
    private readonly Guid m_InstanceId;

    /// <summary>
    /// The m_ known relative ids.
    /// </summary>
    private readonly IDictionary<Guid, int> m_KnownRelativeIds;

    /// <summary>
    /// Initializes a new instance of the <see cref="DataVaultServiceDataDiscoveryClient"/> class.
    /// </summary>
    public DataVaultServiceDataDiscoveryClient() : this(Guid.NewGuid(), false)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataVaultServiceDataDiscoveryClient"/> class.
    /// </summary>
    /// <param name="id"></param>
    /// <param name="isInternalUnitTest">used by unit tests and will internaly throw exceptions</param>
    public DataVaultServiceDataDiscoveryClient(Guid id, bool isInternalUnitTest)
    {
      // A locator-registered discovery client takes precedence; the flag only reaches the fallback
      // client built here.
      IDataDiscoveryClient client = ServiceLocator.GetService<IDataDiscoveryClient>() ?? new DataDiscoveryClient(isInternalUnitTest);
      m_DataDiscoveryClient = client;
      m_InstanceId = id;
      // Relative ids are cached per instance, but the lock guarding them is static and shared by
      // every instance.
      m_KnownRelativeIds = new Dictionary<Guid, int>();
    }

    /// <summary>
    /// Gets the data discovery client.
    /// </summary>
    private IDataDiscoveryClient DataDiscoveryClient
    {
      get { return m_DataDiscoveryClient; }
    }

    /// <summary>
    /// Gets the instance id.
    /// </summary>
    public Guid InstanceId
    {
      get { return m_InstanceId; }
    }

    /// <summary>
    /// Gets the known relative ids.
    /// </summary>
    private IDictionary<Guid, int> KnownRelativeIds
    {
      get { return m_KnownRelativeIds; }
    }

    /// <summary>
    /// The get host info from discovery.
    /// </summary>
    /// <param name="dnsSaveHostName">
    /// hostname may be hidden in FQDN
    /// </param>
    /// <returns>
    /// The <see cref="IDataItemInfo"/>.
    /// </returns>
    public IDataItemInfo GetHostInfoFromDiscovery(string dnsSaveHostName)
    {
      return GetHostInfoFromDiscovery(this, dnsSaveHostName);
    }

    /// <summary>
    /// The get data vault info from discovery.
    /// </summary>
    /// <param name="hostInfo">the host info</param>
    /// <param name="dataVaultName">the data vault name</param>
    /// <returns>
    /// The <see cref="IDataItemInfo"/>.
    /// </returns>
    public IDataItemInfo GetDataVaultInfoFromDiscovery(IDataItemInfo hostInfo, string dataVaultName)
    {
      return GetDataVaultInfoFromDiscovery(this, hostInfo, dataVaultName);
    }

    /// <summary>
    /// Get data vault list from discovery
    /// </summary>
    /// <param name="hostInfo">The host info.</param>
    /// <param name="throwExceptionOnDuplicateDataVaultEntries">flag excpetion should be thrown for duplicate data vault entries</param>
    /// <returns>
    /// List of data vault data
    /// </returns>
    public IEnumerable<DataItemInfo> GetDataVaultListFromDiscovery(IDataItemInfo hostInfo, bool throwExceptionOnDuplicateDataVaultEntries)
    {
      return GetDataVaultListFromDiscovery(this, hostInfo, throwExceptionOnDuplicateDataVaultEntries);
    }

    /// <summary>
    /// Gets the data vault servers.
    /// </summary>
    /// <returns>
    /// List with all known data vaults
    /// </returns>
    public IEnumerable<DataItemInfo> GetDataVaultServers()
    {
      IList<DataItemInfo> hosts = new List<DataItemInfo>();
      try
      {
        Guid parentId = Guid.Empty;
        // Hosts get Guid.Empty as their parent id, so they sit at the root of the item tree.
        hosts = GetHostsFromDiscoveryServer(this, parentId).ToList();
      }
      catch (DuplicateDataVaultServerIdException)
      {
        s_Log.Error("Cleanup discovery information and fix duplicate DataVaultServiceConfiguration IDs.");
      }
      catch (DuplicateDataVaultServerNameException)
      {
        s_Log.Error("Cleanup discovery information.");
      }

      // Empty when discovery reported a duplicate host id or name; other discovery exceptions
      // propagate to the caller.
      return hosts;
    }

    /// <summary>
    /// Try to access the data vault server discovery data.
    /// </summary>
    /// <param name="serviceData">[out] the service data</param>
    /// <param name="itemId">id of the item</param>
    /// <returns>
    /// true if the data vault server has valid discovery data, false otherwise
    /// </returns>
    public bool TryGetDataVaultServerDiscoveryData(out DataVaultServerDiscoveryData serviceData, Guid itemId)
    {
      serviceData = null;

      try
      {
        serviceData = DataDiscoveryClient.GetDataVaultServerData(itemId);
      }
      catch (DataDiscoveryClientException ex)
      {
        s_Log.Warn("exception in discovery access", ex);
      }

      // Success is judged by a non-null result, so a null returned without an exception also
      // yields false.
      return serviceData != null;
    }

    /// <summary>
    /// Try to discover if a data vault exists
    /// </summary>
    /// <param name="serviceData">[out]the data</param>
    /// <param name="id">The id.</param>
    /// <returns>
    /// true if the data vault exists, false otherwise
    /// </returns>
    public bool TryGetDataVaultData(out DataVaultDiscoveryData serviceData, Guid id)
    {
      serviceData = null;

      try
      {
        serviceData = DataDiscoveryClient.GetDataVaultData(id);
      }
      catch (DataDiscoveryClientException ex)
      {
        s_Log.Warn("exception in discovery access", ex);
      }

      // Discovery exceptions are logged and reported as false; only the out value carries the
      // data.
      return serviceData != null;
    }

    /// <summary>
    /// gets the relative id of the given data information id
    /// </summary>
    /// <param name="infoId">
    /// The info id.
    /// </param>
    /// <returns>
    /// The <see cref="int"/>.
    /// </returns>
    public int GetOrCreateRelativeId(Guid infoId)
    {
      int relativeId;

      // The lookup and insert must stay under one lock, or two callers could generate different
      // relative ids for the same Guid.
      lock (s_SyncLock)
      {
        if (!KnownRelativeIds.TryGetValue(infoId, out relativeId))
        {
          // The generator receives every id handed out so far so it can avoid reusing one.
          relativeId = RelativeIdGenerator.CreateRelativeId(infoId, KnownRelativeIds.Values);
          KnownRelativeIds.Add(infoId, relativeId);
        }
      }

      return relativeId;
    }

    /// <summary>
    /// Gets the data vault unavailability schedule from dataVaultDiscovery
    /// </summary>
    /// <param name="dataItemInfo">The data vault info.</param>
    /// <returns>The data vault unavailability schedule from dataVaultDiscovery or null if not available</returns>
    public UnavailabilitySchedule GetDataVaultUnavailability(IDataItemInfo dataItemInfo)
    {
      return DataDiscoveryClient.GetDataVaultUnavailability(dataItemInfo.Id);
    }

    /// <summary>
    /// The get host info from discovery.
    /// </summary>
    /// <param name="dataVaultServiceDataDiscoveryClient">
    /// Chain the access to discovery Data
    /// </param>
    /// <param name="dnsSaveHostName">
    /// hostname that may be hidden in FQDN
    /// </param>
    /// <returns>
    /// The <see cref="IDataItemInfo"/>.
    /// </returns>
    private static DataItemInfo GetHostInfoFromDiscovery(
      IDataVaultServiceDataDiscoveryClient dataVaultServiceDataDiscoveryClient,
      string dnsSaveHostName)
    {
      DataItemInfo result = null;

      try
      {
        // The lookup goes through the interface, so an alternative implementation of
        // GetDataVaultServers is honoured here.
        IEnumerable<DataItemInfo> hosts = dataVaultServiceDataDiscoveryClient.GetDataVaultServers();

        foreach (DataItemInfo host in hosts)
        {
          if (s_Log.IsDebugEnabled)
          {
            // dnsSaveHostName must not be null while debug logging is enabled, or ToLower throws.
            s_Log.Debug("Comparing (using is IsHostMatch):" + host.Name.ToLower() + "<->" + dnsSaveHostName.ToLower());  
          }
          
          // The first match wins; the server list is already free of duplicate ids and names.
          if (UriHelper.IsHostMatch(host.Name, dnsSaveHostName))
          {
            result = host;
            break;
          }
        }
      }
      catch (DuplicateDataVaultServerIdException)
      {
        s_Log.Error(string.Format("Cannot make up which '{0}' - cleanup discovery information and fix duplicate DataVaultServiceConfiguration IDs.", dnsSaveHostName));
      }
      catch (DuplicateDataVaultServerNameException)
      {
        s_Log.Error(string.Format("Cannot make up which '{0}' - cleanup discovery information.", dnsSaveHostName));
      }

      // Null when no host matches or when duplicates made the host list unusable.
      return result;
    }

    /// <summary>
    /// The get hosts from dicovery server.
    /// </summary>
    /// <param name="dataVaultServiceDataDiscoveryClient">
    /// The data Vault Service Data Discovery Client.
    /// </param>
    /// <param name="parentId">
    /// The parent id.
    /// </param>
    /// <returns>
    /// list of known hosts
    /// </returns>
    private static IEnumerable<DataItemInfo> GetHostsFromDiscoveryServer(DataVaultServiceDataDiscoveryClient dataVaultServiceDataDiscoveryClient, Guid parentId)
    {
      var result = new List<DataItemInfo>();
      var hosts = new List<DataItemInfo>();

      s_Log.DebugFormat("[{0}] GetHostsFromDiscoveryServer", dataVaultServiceDataDiscoveryClient.InstanceId);
      
      var knownServerIdset = new HashSet<Guid>();
      var knownServerNameSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      // Every entry, duplicates included, is turned into a host and given a relative id before any
      // check.
      var dataVaultDiscoveryInfoList = dataVaultServiceDataDiscoveryClient.DataDiscoveryClient.GetDataVaultServers();

      DataItemDiscoveryInfo[] dataVaultDiscoveryData = dataVaultDiscoveryInfoList as DataItemDiscoveryInfo[] ?? dataVaultDiscoveryInfoList.ToArray();
      IDictionary<Guid, DataItemInfo> duplicateDataVaultServerIdMap = new Dictionary<Guid, DataItemInfo>();
      IDictionary<string, DataItemInfo> duplicateDataVaultServerNameMap = new Dictionary<string, DataItemInfo>();

      foreach (DataItemDiscoveryInfo info in dataVaultDiscoveryData)
      {
        s_Log.DebugFormat("[{0}] GetHostsFromDiscoveryServer Name=\"{1}\" Id=\"{2}\"", dataVaultServiceDataDiscoveryClient.InstanceId, info.Name, info.Id);

        int relativeId = dataVaultServiceDataDiscoveryClient.GetOrCreateRelativeId(info.Id);
        var host = new DataItemInfo(info.Id, info.Id, ItemTypeId.DataSourceHost, info.Name, parentId, relativeId, ParentChildRelationType.OneMany);

        // hosts keeps every entry, including duplicates, so the exception can list every clashing
        // entry.
        hosts.Add(host);

        // Check for duplicate ids first.
        if (knownServerIdset.Contains(host.Id))
        {
          if (!duplicateDataVaultServerIdMap.ContainsKey(host.Id))
          {
            duplicateDataVaultServerIdMap.Add(host.Id, host);
          }

          continue;
        }

        // Then for duplicate server names.
        if (knownServerNameSet.Contains(host.Name))
        {
          if (!duplicateDataVaultServerNameMap.ContainsKey(host.Name))
          {
            duplicateDataVaultServerNameMap.Add(host.Name, host);
          }
          continue;
        }

        knownServerIdset.Add(host.Id);
        knownServerNameSet.Add(host.Name);

        // result keeps only the first entry for each id and each name; later clashing entries are
        // left out.
        result.Add(host);
      }

      // Any duplicate makes this method throw, unlike the vault list, which can drop duplicates
      // instead.
      Exception exception = GetFirstDuplicateDataVaultServerException(hosts, duplicateDataVaultServerIdMap, duplicateDataVaultServerNameMap);
      if (exception != null)
      {
        throw exception;
      }

      return result;
    }

    /// <summary>
    /// Gets the first duplicate data vault server exception.
    /// </summary>
    /// <param name="hosts">The hosts.</param>
    /// <param name="duplicateDataVaultServerIdMap">The duplicate data vault server id map.</param>
    /// <param name="duplicateDataVaultServerNameMap">The duplicate data vault server name map.</param>
    /// <returns>A <see cref="Exception"/>.<return>
    ///   <para>
    ///     Returns the first duplicate data vault server exception.
    ///   </para>
    ///   <para>
    ///     Returns null if there is no duplicate exception.
    ///   </para>
    /// </return></returns>
    private static Exception GetFirstDuplicateDataVaultServerException(List<DataItemInfo> hosts, IDictionary<Guid, DataItemInfo> duplicateDataVaultServerIdMap, IDictionary<string, DataItemInfo> duplicateDataVaultServerNameMap)
    {
      Exception result = null;

      // Every duplicate is logged, but only the first exception, id duplicates before name
      // duplicates, is returned.
      foreach (DataItemInfo duplicateDataVaultServerId in duplicateDataVaultServerIdMap.Values)
      {
        IList<IDataItemInfo> duplicateDataItemInfoValues = GetDuplicateDataItemInfoListById(hosts, duplicateDataVaultServerId);

        // An id repeated with an identical name produces an empty list, so it is neither logged
        // nor thrown.
        if (duplicateDataItemInfoValues != null && duplicateDataItemInfoValues.Any())
        {
          var duplicateDataVaultServerIdException =
            new DuplicateDataVaultServerIdException(duplicateDataVaultServerId,
              duplicateDataItemInfoValues);

          result = result ?? duplicateDataVaultServerIdException;

          s_Log.ErrorFormat(CultureInfo.CurrentCulture, ErrorMessages.DuplicateIdInDiscoveryInfo,
            string.Format("{0} - Details: {1}", duplicateDataVaultServerId.Id,
              duplicateDataVaultServerIdException.Message));
        }
      }

      foreach (DataItemInfo duplicateDataVaultServerName in duplicateDataVaultServerNameMap.Values)
      {
        IList<IDataItemInfo> duplicateDataItemInfoValues = GetDuplicateDataItemInfoListByName(hosts, duplicateDataVaultServerName);

        if (duplicateDataItemInfoValues != null && duplicateDataItemInfoValues.Any())
        {
          var duplicateDataVaultServerNameException =
            new DuplicateDataVaultServerNameException(
              duplicateDataVaultServerName, duplicateDataItemInfoValues);

          result = result ?? duplicateDataVaultServerNameException;

          s_Log.ErrorFormat(CultureInfo.CurrentCulture, ErrorMessages.DuplicateNameInDiscoveryInfo,
            duplicateDataVaultServerName.Name);
          s_Log.ErrorFormat(CultureInfo.CurrentCulture, "{0}",
            duplicateDataVaultServerNameException.Message);
        }
      }

      return result;

    }

    /// <summary>
    /// Gets a list of duplicate data vault server ids
    /// </summary>
    /// <param name="hosts">The hosts.</param>
    /// <param name="info">The info.</param>
    /// <returns>A <see cref="IList{IDataItemInfo}"/>.<return>
    ///   <para>
    ///     Returns a list of duplicate data vault servers by ids.
    ///   </para>
    ///   <para>
    ///     Returns an empty list if there are no duplicates.
    ///   </para>
    /// </return></returns>
    private static IList<IDataItemInfo> GetDuplicateDataItemInfoListById(IEnumerable<IDataItemInfo> hosts, IDataItemInfo info)
    {
      IList<IDataItemInfo> dataItemInfos = new List<IDataItemInfo>();
      foreach (IDataItemInfo dataItemInfo in hosts)
      {
        // This compares names with ==, which is case-sensitive, unlike the OrdinalIgnoreCase set
        // that found the duplicate.
        if (dataItemInfo.Id == info.Id && dataItemInfo.Name != info.Name)
        {
          dataItemInfos.Add(dataItemInfo);
        }
      }

      return dataItemInfos;
    }

    /// <summary>
    /// Gets a list of duplicate data vault servers by name
    /// </summary>
    /// <param name="hosts">The hosts.</param>
    /// <param name="info">The info.</param>
    /// <returns>A <see cref="IList{IDataItemInfo}"/>.<return>
    ///   <para>
    ///     Returns a list of duplicate data vault servers by name.
    ///   </para>
    ///   <para>
    ///     Returns an empty list if there are no duplicates.
    ///   </para>
    /// </return></returns>
    private static IList<IDataItemInfo> GetDuplicateDataItemInfoListByName(IEnumerable<IDataItemInfo> hosts, IDataItemInfo info)
    {
      IList<IDataItemInfo> dataItemInfos = new List<IDataItemInfo>();
      foreach (IDataItemInfo dataItemInfo in hosts)
      {
        // Case-insensitive match, like the OrdinalIgnoreCase set that found the duplicate, so
        // entries differing only in case are listed.
        if (string.Equals(dataItemInfo.Name, info.Name, StringComparison.OrdinalIgnoreCase) && dataItemInfo.Id != info.Id)
        {
          dataItemInfos.Add(dataItemInfo);
        }
      }

      return dataItemInfos;
    }

    /// <summary>
    /// The get data vault info from discovery.
    /// </summary>
    /// <param name="dataVaultServiceDataDiscoveryClient">the dataVaultServiceDataDiscoveryClient</param>
    /// <param name="hostInfo">the host info</param>
    /// <param name="dataVaultName">the data vault name</param>
    /// <returns>
    /// The <see cref="IDataItemInfo"/>.
    /// </returns>
    private static IDataItemInfo GetDataVaultInfoFromDiscovery(
      IDataVaultServiceDataDiscoveryClient dataVaultServiceDataDiscoveryClient,
      IDataItemInfo hostInfo,
      string dataVaultName)
    {
      s_Log.DebugFormat("[{0}] Host info lookup data vault name =\"{1}\"", dataVaultServiceDataDiscoveryClient.InstanceId, dataVaultName);

      IDataItemInfo result = null;

      try
      {
        // Passing true makes a duplicate id or name throw, so an ambiguous vault is never
        // returned.
        IEnumerable<DataItemInfo> vaults = dataVaultServiceDataDiscoveryClient.GetDataVaultListFromDiscovery(hostInfo, true);

        foreach (DataItemInfo vault in vaults)
        {
          s_Log.DebugFormat("[{0}] Host info lookup  Compare \"{1}\" <-> \"{2}\"", dataVaultServiceDataDiscoveryClient.InstanceId, dataVaultName, vault.Name);
          // This matches case-insensitively, like the name set used to detect duplicates, using
          // lowercase conversion in the current culture.
          if (string.Compare(vault.Name.ToLower(), dataVaultName.ToLower(), StringComparison.Ordinal) == 0)
          {
            result = vault;
            break;
          }
        }
      }
      catch (DuplicateDataVaultIdException)
      {
        s_Log.Error(string.Format("Cannot make up which data vault '{0}' on host '{1}' - cleanup discovery information and fix duplicate DataVaultConfiguration IDs.", dataVaultName, hostInfo.Name));
      }
      catch (DuplicateDataVaultNameException)
      {
        s_Log.Error(string.Format("Cannot make up which data vault '{0}' on host '{1}'- cleanup discovery information.", dataVaultName, hostInfo.Name));
      }

      // Null when the host has no vault with this name or its vault list holds duplicates.
      return result;
    }

    /// <summary>
    /// Gets the data vault list from discovery.
    /// </summary>
    /// <param name="dataVaultServiceDataDiscoveryClient">The dataVaultServiceDataDiscoveryClient</param>
    /// <param name="hostInfo">The host info.</param>
    /// <param name="throwDuplicateIdOrNameException">flag if a duplicateId or duplicateName should be thrown</param>
    /// <returns>a list of data item information</returns>
    private static IEnumerable<DataItemInfo> GetDataVaultListFromDiscovery(
      DataVaultServiceDataDiscoveryClient dataVaultServiceDataDiscoveryClient,
      IDataItemInfo hostInfo,
      bool throwDuplicateIdOrNameException)
    {
      var result = new List<DataItemInfo>();
      var dataVaultIdList = new List<IDataItemInfo>();

      s_Log.DebugFormat("[{0}] GetDataVaultListFromDiscovery Host=\"{1}\"", dataVaultServiceDataDiscoveryClient.InstanceId, hostInfo.Name);

      var knownIdSet = new HashSet<Guid>();
      var knownNameSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      IEnumerable<DataItemDiscoveryInfo> dataVaultDiscoveryData = dataVaultServiceDataDiscoveryClient.DataDiscoveryClient.GetDataVaults(hostInfo.Id);

      DataItemDiscoveryInfo[] dataVaultDiscoveryInfo = dataVaultDiscoveryData as DataItemDiscoveryInfo[] ?? dataVaultDiscoveryData.ToArray();
      IDictionary<Guid, DataItemInfo> duplicateDataVaultIdMap = new Dictionary<Guid, DataItemInfo>();
      IDictionary<string, DataItemInfo> duplicateDataVaultNameMap = new Dictionary<string, DataItemInfo>();

      foreach (DataItemDiscoveryInfo info in dataVaultDiscoveryInfo)
      {
        s_Log.DebugFormat("[{0}] GetDataVaultListFromDiscovery Name=\"{1}\" Id=\"{2}\"", dataVaultServiceDataDiscoveryClient.InstanceId, info.Name, info.Id);

        int relativeId = dataVaultServiceDataDiscoveryClient.GetOrCreateRelativeId(info.Id);
        // A vault's parent is its host's id; the relative id comes from the same per-instance
        // cache as the hosts.
        var vault = new DataItemInfo(info.Id, info.Id, ItemTypeId.DataSource, info.Name, hostInfo.Id, relativeId, ParentChildRelationType.OneMany);

        dataVaultIdList.Add(vault);

        // Check for duplicate ids first.
        if (knownIdSet.Contains(vault.Id))
        {
          if (!duplicateDataVaultIdMap.ContainsKey(vault.Id))
          {
            duplicateDataVaultIdMap.Add(vault.Id, vault);
          }

          continue;
        }

        // Then for duplicate data vault names.
        if (knownNameSet.Contains(vault.Name))
        {
          if (!duplicateDataVaultNameMap.ContainsKey(vault.Name))
          {
            duplicateDataVaultNameMap.Add(vault.Name, vault);
          }

          continue;
        }

        knownIdSet.Add(vault.Id);
        knownNameSet.Add(vault.Name);

        result.Add(vault);
      }

      Exception exception = GetFirstDuplicateDataVaultException(hostInfo, dataVaultIdList, duplicateDataVaultIdMap,
          duplicateDataVaultNameMap);

      if (exception != null)
      {
        // The audit entry is written whether or not the caller asked for an exception.
        StationAuditTrailHelper.AddStationAudit(exception.Message, "StationAuditError", EventLogEntryType.Error);

        if (throwDuplicateIdOrNameException)
        {
          throw exception;
        }

        //- In case exception must not be thrown remove duplicate reference from list
        ICollection<DataItemInfo> removalList = new List<DataItemInfo>();

        // An item that matches both maps is queued twice; the second Remove finds nothing and
        // returns false.
        foreach (DataItemInfo dataVaultDiscoveryDataItemInfo in result)
        {
          // result only holds first occurrences, so dropping them removes every entry with a
          // clashing id or name.
          if (duplicateDataVaultIdMap.ContainsKey(dataVaultDiscoveryDataItemInfo.Id))
          {
            removalList.Add(dataVaultDiscoveryDataItemInfo);
          }

          if (duplicateDataVaultNameMap.ContainsKey(dataVaultDiscoveryDataItemInfo.Name))
          {
            removalList.Add(dataVaultDiscoveryDataItemInfo);
          }
        }

        foreach (DataItemInfo dataItemInfo in removalList)
        {
          result.Remove(dataItemInfo);
        }
      }

      return result;
    }

    /// <summary>
    /// Gets the first duplicate data vault exception.
    /// <para>
    /// Also use to log duplicate .
    /// </para>
    /// </summary>
    /// <param name="hostInfo">The host info.</param>
    /// <param name="dataVaultDiscoveryList">The data vault discovery list.</param>
    /// <param name="duplicateDataVaultIdMap">The duplicate data vault id map.</param>
    /// <param name="duplicateDataVaultNameMap">The duplicate data vault name map.</param>
    /// <returns>A <see cref="Exception"/>.<return>
    ///   <para>
    ///     Returns the first duplicate data vault exception.
    ///   </para>
    ///   <para>
    ///     Returns null when there is no matching exception.
    ///   </para>
    /// </return></returns>
    private static Exception GetFirstDuplicateDataVaultException(IDataItemInfo hostInfo, List<IDataItemInfo> dataVaultDiscoveryList, IDictionary<Guid, DataItemInfo> duplicateDataVaultIdMap, IDictionary<string, DataItemInfo> duplicateDataVaultNameMap)
    {
      Exception result = null;

      foreach (DataItemInfo duplicateDataVaultId in duplicateDataVaultIdMap.Values)
      {
        IList<IDataItemInfo> duplicateDataItemInfoValues = GetDuplicateDataItemInfoListById(dataVaultDiscoveryList, duplicateDataVaultId);

        if (duplicateDataItemInfoValues != null && duplicateDataItemInfoValues.Any())
        {
          var duplicateDataVaultIdException =
            new DuplicateDataVaultIdException(hostInfo, duplicateDataVaultId,
              duplicateDataItemInfoValues);

          // Id duplicates are checked first, so an id conflict takes precedence over a name
          // conflict.
          result = result ?? duplicateDataVaultIdException;

          s_Log.ErrorFormat(CultureInfo.CurrentCulture, ErrorMessages.DuplicateIdInDiscoveryInfo,
            string.Format("{0} on host: {2} - Details: {1}", duplicateDataVaultId.Id,
              duplicateDataVaultIdException.Message,
                    hostInfo.Name));
        }
      }

      foreach (DataItemInfo duplicateDataVaultName in duplicateDataVaultNameMap.Values)
      {
        IList<IDataItemInfo> duplicateDataItemInfoValues = GetDuplicateDataItemInfoListByName(dataVaultDiscoveryList, duplicateDataVaultName);

        if (duplicateDataItemInfoValues != null && duplicateDataItemInfoValues.Any())
        {
          var duplicateDataVaultNameException =
            new DuplicateDataVaultNameException(
              hostInfo, duplicateDataVaultName, duplicateDataItemInfoValues);

          result = result ?? duplicateDataVaultNameException;

          s_Log.ErrorFormat(CultureInfo.CurrentCulture, ErrorMessages.DuplicateNameInDiscoveryInfo,
            duplicateDataVaultName.Name);
          s_Log.ErrorFormat(CultureInfo.CurrentCulture, "{0}",
            duplicateDataVaultNameException.Message);
        }
      }

      return result;
    }
  }
}
