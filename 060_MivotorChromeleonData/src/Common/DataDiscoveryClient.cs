/*
 * Looks up data vault servers, the data vaults they host and their registration state through an
 * IDiscoveryAccess source, turning raw ServiceInfo entries into DataVaultServerDiscoveryData and
 * DataVaultDiscoveryData objects. Two static dictionaries keyed by Id are shared by every instance
 * under one lock: CacheDiscoveryData fills them and ClearDiscoveryDataCache empties them. Several
 * instance lookups try the dictionaries first and fall back to a live query on the instance's own
 * discovery source. Server and vault data objects are rejected unless their address uses the
 * net.tcp scheme, and vault service names must have the form "host/vault". Exceptions from
 * discovery queries are wrapped in DataDiscoveryClientException.
 */
namespace Mivotor.Chromeleon.Data.Common
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Data.Configuration;
    using Mivotor.Chromeleon.Discovery.Client;
    using Mivotor.Chromeleon.Discovery.Interfaces;
    using Mivotor.Common.Serialization;

    using log4net;

    /// <summary>
    /// Instances differ only in their discovery source; the caches are static, so caching or
    /// clearing through any instance affects all of them.
    /// </summary>
    public sealed class DataDiscoveryClient : IDataDiscoveryClient
    {
        /// <summary>
        /// Logger shared by all instances and reached through the Log property.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataDiscoveryClient)));
        /// <summary>
        /// Vault data by vault Id; it is null until CacheDiscoveryData runs and null again after
        /// ClearDiscoveryDataCache. It is only read or replaced while holding s_CacheLock.
        /// </summary>
        private static Dictionary<Guid, DataVaultDiscoveryData> s_DataVaultDataCache;
        /// <summary>
        /// Server data by server Id, with the same lifetime and locking as the vault cache; servers
        /// whose address is not net.tcp never appear in it.
        /// </summary>
        private static Dictionary<Guid, DataVaultServerDiscoveryData> s_DataServerDataCache;
        /// <summary>
        /// One lock guards both caches, so a reader holding it sees both references as set by the
        /// same cache or clear call.
        /// </summary>
        private static readonly object s_CacheLock = new object();

        /// <summary>
        /// Per-instance source for fallback queries; the static caches may have been filled from a
        /// different IDiscoveryAccess.
        /// </summary>
        private readonly IDiscoveryAccess m_Discovery;

        public DataDiscoveryClient(bool isUnitTest = false)
        {
            // isUnitTest picks the stub singleton instead of the live DiscoveryAccess singleton,
            // and Initialize(true) runs on that shared instance each time a client is constructed.
            m_Discovery = isUnitTest ? SiiDiscoveryAccessStub.Instance : DiscoveryAccess.Instance;
            m_Discovery.Initialize(true);
        }

        /// <summary>
        /// Cache DataVault and DataServer IDiscoveryInfo for the lifetime of the application.
        /// Cached data is refreshed from the IDiscoveryAccess instance that must have been initialized externally in the case that the application is in ScsPro or CommonArchive mode, eg CMs and Clients.
        /// When the application is in Discovery mode the DataAccess layer Discovery Client uses the DiscoveryAccess.Instance.
        /// Data is cached by using Lookup tables that allow multiple specified child IDiscoveryInfo objects to be collected for each master IDiscoveryInfo.
        /// </summary>
        public static void CacheDiscoveryData(IDiscoveryAccess discoveryAccess)
        {
            lock (s_CacheLock)
            {
                // ToLookup groups entries by Id and First keeps the earliest, so duplicate Ids are
                // dropped instead of making ToDictionary throw. ToDictionary enumerates the lazy
                // iterators here inside the lock, so the Discovery queries, and any exception for
                // a malformed vault name or a non-net.tcp vault address, happen during this call.
                s_DataServerDataCache = GetDataServersData(discoveryAccess).ToLookup(a => a.Id).ToDictionary(item => item.Key, item => item.First());
                s_DataVaultDataCache = GetDataVaultsData(discoveryAccess).ToLookup(a => a.Id).ToDictionary(item => item.Key, item => item.First());
            }
        }

        /// <summary>
        /// Clear the static DataServer and DataVault IDiscoveryInfo data caches.
        /// </summary>
        public static void ClearDiscoveryDataCache()
        {
            lock (s_CacheLock)
            {
                // With both references null, every cached lookup falls back to Discovery until
                // CacheDiscoveryData runs again.
                s_DataVaultDataCache = null;
                s_DataServerDataCache = null;
            }
        }

        public IEnumerable<DataItemDiscoveryInfo> GetDataVaultServers()
        {
            // Provide cached data if possible.
            List<DataItemDiscoveryInfo> results = new List<DataItemDiscoveryInfo>();
            lock (s_CacheLock)
            {
                // An empty cache is treated like a missing one, and the Discovery query below is
                // used.
                if (s_DataServerDataCache != null && s_DataServerDataCache.Any())
                {
                    // Only Id and Name are copied; the cached data objects themselves are not
                    // handed out.
                    foreach (var dataServerData in s_DataServerDataCache.Values)
                    {
                        string name = dataServerData.Name;
                        Guid id = dataServerData.Id;
                        results.Add(new DataItemDiscoveryInfo { Id = id, Name = name });
                    }

                    if (results.Any())
                    {
                        return results;
                    }
                }
            }

            // Otherwise obtain the data from Discovery.
            var info = GetDataVaultServerServiceInfoList(this.Discovery);

            // Duplicate servers might occur if there are duplicate registered services in Discovery and the DataServer.
            // Currently the DataServer instance is not available in SQL Server Discovery mode, only in WinService mode.
            // When the DataServer service is available the duplicate server services should be ignored.
            HashSet<string> serverNames = new HashSet<string>();
            // The duplicate key joins name and Id, e.g. "HOST1__" followed by the Guid. Two
            // entries with the same name and Id give one result, while one Id under two different
            // names gives two.
            foreach (ServiceInfo serviceInfo in info)
            {
                string serviceInfoName = serviceInfo.Name;
                Guid serviceInfoId = serviceInfo.Id();
                string detailsToCheckForDuplicateNames = String.Format("{0}__{1}", serviceInfoName, serviceInfoId);
                if (!serverNames.Contains(detailsToCheckForDuplicateNames))
                {
                    results.Add(new DataItemDiscoveryInfo { Id = serviceInfoId, Name = serviceInfoName });
                    Log.DebugFormat(@"GetDataVaultServers Id=""{0}"" Name=""{1}""", serviceInfoId, serviceInfoName);
                    serverNames.Add(detailsToCheckForDuplicateNames);
                }
                else
                {
                    Log.DebugFormat(@"GetDataVaultServers Id=""{0}"" Name=""{1}"" already in the list.", serviceInfoId, serviceInfoName);
                }
            }

            return results;
        }

        public IEnumerable<DataItemDiscoveryInfo> GetDataVaults(Guid serverId)
        {
            // Provide cached data if possible.
            Collection<DataItemDiscoveryInfo> results = new Collection<DataItemDiscoveryInfo>();
            lock (s_CacheLock)
            {
                // Both caches must exist and know the server. Vaults are then matched by server
                // name, not Id, with the case-sensitive == operator, whereas the Discovery path
                // below compares host names ignoring case.
                if (s_DataServerDataCache != null && s_DataVaultDataCache != null
                    && s_DataServerDataCache.TryGetValue(serverId, out var serverData))
                {
                    foreach (DataVaultDiscoveryData dataVaultData in s_DataVaultDataCache.Values.Where(item => item.ServerName == serverData.Name))
                    {
                        results.Add(new DataItemDiscoveryInfo { Id = dataVaultData.Id, Name = dataVaultData.Name });
                    }

                    // If the cached server has no vaults, the Discovery path is tried instead of
                    // returning an empty set.
                    if (results.Any())
                    {
                        return results;
                    }
                }
            }

            // Otherwise obtain the data from Discovery.
            ICollection<ServiceInfo> info = GetDataVaultServerServiceInfoList(this.Discovery);

            // Get server name
            ServiceInfo serverInfo = null;
            // Only the first server entry with the requested Id is used; when none matches, the
            // method returns an empty collection.
            foreach (ServiceInfo serviceInfo in info)
            {
                if (serviceInfo.Id() == serverId)
                {
                    serverInfo = serviceInfo;
                    break;
                }
            }

            // Provide results
            if (serverInfo != null)
            {
                // Get details
                string name = serverInfo.Name;

                var dvInfo = GetDataVaultServiceInfoList(this.Discovery);
                if (dvInfo != null)
                {
                    foreach (ServiceInfo serviceInfo in dvInfo)
                    {
                        // Vault service names are "host/vault", e.g. "LAB01/Vault1" gives host
                        // "LAB01" and vault "Vault1". A name such as "LAB01", "LAB01/" or "a/b/c"
                        // throws, and this applies to every vault in the list, even one on another
                        // host.
                        string[] namePair = serviceInfo.Name.Split('/');
                        if (namePair.Length != 2 || string.IsNullOrEmpty(namePair[0]) || string.IsNullOrEmpty(namePair[1]))
                        {
                            throw new DataDiscoveryClientException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidNameInDiscoveryInfo, serviceInfo.Name));
                        }

                        string hostName = namePair[0];
                        string vaultName = namePair[1];

                        // Host names are compared ignoring case, so "lab01/Vault1" belongs to a
                        // server named "LAB01".
                        if (name.Equals(hostName, StringComparison.OrdinalIgnoreCase))
                        {
                            results.Add(new DataItemDiscoveryInfo { Id = serviceInfo.Id(), Name = vaultName });
                            Log.DebugFormat(@"GetDataVaults ServerId=""{0}"" DataVaultId=""{1}"" Name=""{2}""", serverId, serviceInfo.Id(), vaultName);
                        }
                    }
                }
            }

            return results;
        }

        public DataVaultServerDiscoveryData GetDataVaultServerData(Guid serverId)
        {
            // Provide cached data if possible.
            lock (s_CacheLock)
            {
                // Cached servers already passed the net.tcp check when the cache was built.
                if (s_DataServerDataCache != null && s_DataServerDataCache.TryGetValue(serverId, out var serverData))
                {
                    return serverData;
                }
            }

            // Otherwise obtain the data from Discovery.
            ServiceInfo info = this.GetServiceData(ServiceType.DataSourceHost, serverId);
            // A found server can still yield null when its address is not net.tcp; a missing one
            // is logged as a warning and also yields null.
            if (info != null)
            {
                return GetDataVaultServerDiscoveryData(info);
            }

            Log.WarnFormat(@"GetDataVaultServerData Id=""{0}"": Not found", serverId);
            return null;
        }

        public DataVaultDiscoveryData GetDataVaultData(Guid dataVaultId)
        {
            // Provide cached data if possible.
            lock (s_CacheLock)
            {
                if (s_DataVaultDataCache != null && s_DataVaultDataCache.TryGetValue(dataVaultId, out var serverData))
                {
                    return serverData;
                }
            }

            // Otherwise obtain the data from Discovery.
            ServiceInfo info = this.GetServiceData(ServiceType.DataVault, dataVaultId);
            if (info != null)
            {
                // The data is built from the matched entry; a malformed "host/vault" name throws
                // DataDiscoveryClientException here.
                DataVaultDiscoveryData discoveryData = GetDataVaultDiscoveryData(this.Discovery, info);

                if (discoveryData.Id != dataVaultId)
                {
                    Log.ErrorFormat("Discovery data and data vault Id do not match");
                    return null;
                }

                PrintDetailInformationToDebugLog("GetDataVaultData", discoveryData);

                // Here a non-net.tcp vault returns null after an error is logged, whereas the
                // cache build throws for the same case.
                if (!IsSupportedNetworkProtocol("GetDataVaultData", discoveryData))
                {
                    return null;
                }
                return discoveryData;
            }

            // The not-found warning is written only when debug logging is enabled.
            if (Log.IsDebugEnabled)
            {
                Log.WarnFormat(@"GetDataVaultData Id=""{0}"": Not found", dataVaultId);
            }

            return null;
        }

        public Mivotor.Chromeleon.Common.DataVaultUnavailability.UnavailabilitySchedule GetDataVaultUnavailability(Guid dataVaultId)
        {
            // This lookup never reads the static caches; it always queries Discovery.
            ServiceInfo info = this.GetServiceData(ServiceType.DataVault, dataVaultId);
            if (info != null)
            {
                Log.DebugFormat(@"GetDataVaultUnavailability Id=""{0}""", dataVaultId);
                return DataAccessDiscoveryHelper.GetUnavailabilityInfo(info);
            }

            Log.WarnFormat(@"GetDataVaultUnavailability Id=""{0}"": Not found", dataVaultId);
            return null;
        }

        public IList<bool> AreServersOnline(IList<Guid> serverIds)
        {
            // Always queries Discovery, so the result reflects current registration even when the
            // caches are filled.
            var info = GetDataVaultServerServiceInfoList(this.Discovery);

            // Duplicate servers might occur if there are duplicate registered services in Discovery and the DataServer.
            // Duplicates in the dictionary will just be ignored - they should have the same 'Registered' value if they have the same Id.
            var registeredData = new Dictionary<Guid, bool>(info.Count);
            // The first entry per Id wins; e.g. two entries for one Id with Registered true then
            // false record true.
            foreach (ServiceInfo serviceInfo in info)
            {
                Guid serverId = serviceInfo.Id();
                if (!registeredData.ContainsKey(serverId))
                {
                    registeredData.Add(serverId, serviceInfo.Registered);
                }
            }

            // Results line up with serverIds by index and keep duplicates; an Id unknown to
            // Discovery yields false.
            var results = new List<bool>(serverIds.Count);
            foreach (Guid serverId in serverIds)
            {
                bool registered;
                results.Add(registeredData.TryGetValue(serverId, out registered) ? registered : false);
                // For an unknown Id, TryGetValue leaves registered false, so the log shows False.
                Log.DebugFormat(@"AreServersOnline Id=""{0}"" Online=""{1}""", serverId, registered);
            }

            return results;
        }

        internal IEnumerable<DataVaultDiscoveryData> GetDataVaultsData()
        {
            // Provide cached data if possible.
            lock (s_CacheLock)
            {
                // Returns the dictionary's live value collection. The shown code only replaces the
                // dictionaries and never mutates them, so enumerating it after the lock is
                // released still sees the set from one cache call. The fallback is a lazy
                // iterator, so its Discovery query and any exception for a bad vault occur when
                // the caller enumerates it.
                if (s_DataVaultDataCache != null && s_DataVaultDataCache.Values.Any())
                {
                    return s_DataVaultDataCache.Values;
                }
            }

            // Otherwise obtain the data from Discovery.
            return GetDataVaultsData(this.Discovery);
        }

        internal bool IsDataVaultServerOnline(Guid serverId)
        {
            // Asks Discovery rather than the caches; a missing entry counts as offline, and so
            // does one that exists but is not registered.
            var serverInfo = GetServiceData(ServiceType.DataSourceHost, serverId);
            if (serverInfo != null)
            {
                Log.DebugFormat(@"IsDataVaultServerOnline Id=""{0}"" Online=""{1}""", serverId, serverInfo.Registered);
            }
            else
            {
                Log.WarnFormat(@"IsDataVaultServerOnline Id=""{0}"": Not found", serverId);
            }
            return serverInfo != null && serverInfo.Registered;
        }

        internal bool IsDataVaultOnline(Guid dataVaultId)
        {
            // Same rule as IsDataVaultServerOnline, applied to vault entries.
            var vaultInfo = GetServiceData(ServiceType.DataVault, dataVaultId);
            if (vaultInfo != null)
            {
                Log.DebugFormat(@"IsDataVaultOnline Id=""{0}"" Online=""{1}""", dataVaultId, vaultInfo.Registered);
            }
            else
            {
                Log.WarnFormat(@"IsDataVaultOnline Id=""{0}"": Not found", dataVaultId);
            }
            return vaultInfo != null && vaultInfo.Registered;
        }

        private static IEnumerable<ServiceInfo> GetDataVaultServiceInfoList(IDiscoveryAccess discoveryAccess)
        {
            try
            {
                // Any exception from the query is wrapped with the data vault message, with the
                // original as inner exception. The returned sequence may be null, which
                // GetDataVaults checks for.
                return discoveryAccess.GetServices(ServiceType.DataVault);
            }
            catch (Exception ex)
            {
                throw new DataDiscoveryClientException(ErrorMessages.CannotLoadDataVaultsFromDiscovery, ex);
            }
        }

        private static bool IsSupportedNetworkProtocol(string methodName, DataItemDiscoveryData data)
        {
            // The Uri constructor throws for an address that is not an absolute URI, so a
            // malformed address raises an exception instead of returning false. Only net.tcp
            // passes; an http address returns false after an error is logged.
            Uri uri = new Uri(data.Address);
            if (string.Equals(Uri.UriSchemeNetTcp, uri.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            Log.ErrorFormat(@"{3}: Invalid network protocol for Id=""{0}"" Name=""{1}"" Address=""{2}""", data.Id, data.Name, data.Address, methodName);
            return false;
        }

        private static void PrintDetailInformationToDebugLog(string methodName, DataVaultDiscoveryData data)
        {
            // Building the message is skipped entirely unless debug logging is on.
            if (Log.IsDebugEnabled)
            {
                string fileServers = string.Empty;
                // Produces text such as "a", "b" from the file server addresses, each quoted,
                // separated by commas.
                foreach (var fileServer in data.FileServers)
                {
                    if (fileServers.Length != 0)
                    {
                        fileServers += ", ";
                    }

                    fileServers += @"""" + fileServer.Address + @"""";
                }

                // The connection string itself is never logged; a non-empty one shows as "***", an
                // empty or null one as nothing. The method name is argument {10} and appears first
                // in the output.
                Log.DebugFormat(
                    @"{10} Id=""{0}"" Name=""{1}"" Address=""{2}"" Registered=""{3}"" OrgUnit=""{4}"" XVault=""{5}"" AdoProvider=""{6}"" ConnStr=""{7}"" SchemaName=""{8}"" FileServers=({9})",
                    data.Id,
                    data.Name,
                    data.Address,
                    data.Registered,
                    data.OrgUnit,
                    data.IsControllerVault,
                    data.AdoProvider,
                    string.IsNullOrEmpty(data.ConnectionString) ? string.Empty : "***",
                    data.SchemaName,
                    fileServers,
                    methodName);
            }
        }

        /// <summary>
        /// Gets the DataVault discovery data based on the ServiceInfo.Name.
        /// </summary>
        /// <param name="discoveryAccess"></param>
        /// <param name="serviceInfo"></param>
        /// <returns>The DataVault Discovery Data.</returns>
        private static DataVaultDiscoveryData GetDataVaultDiscoveryData(IDiscoveryAccess discoveryAccess, ServiceInfo serviceInfo)
        {
            if (discoveryAccess == null)
            {
                throw new ArgumentNullException("discoveryAccess");
            }

            if (serviceInfo == null)
            {
                throw new ArgumentNullException("serviceInfo");
            }

            // Details to use for creating the DataVaultData object.
            string[] namePair = serviceInfo.Name.Split('/');
            // The part before the slash becomes ServerName, which the cached GetDataVaults path
            // compares with server names.
            if (namePair.Length != 2 || string.IsNullOrEmpty(namePair[0]) || string.IsNullOrEmpty(namePair[1]))
            {
                throw new DataDiscoveryClientException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidNameInDiscoveryInfo, serviceInfo.Name));
            }

            // DatabaseSchemaVersion stays null when there is no raw file info; OrgUnit starts
            // empty and is set below.
            DataVaultDiscoveryData data = new DataVaultDiscoveryData
            {
                Id = serviceInfo.Id(),
                ServerName = namePair[0],
                Name = namePair[1],
                Address = serviceInfo.Address,
                Registered = serviceInfo.Registered,
                IsControllerVault = serviceInfo.IsControllerVault(),
                AdoProvider = serviceInfo.AdoProvider(),
                ConnectionString = serviceInfo.ConnectionString(),
                IsConnectionStringEncrypted = serviceInfo.IsConnectionStringEncrypted(),
                SchemaName = serviceInfo.SchemaName(),
                OrgUnit = string.Empty,
                DataLayerVersion = serviceInfo.DataLayerVersion(),
                DatabaseSchemaVersion = serviceInfo.RawFileInfo() == null ? null : serviceInfo.RawFileInfo().SchemaVersion,
            };

            // The org unit is kept only when it differs from the source's default, ignoring case;
            // e.g. default "Main" with service "main" leaves OrgUnit empty.
            if (!string.Equals(discoveryAccess.Source.DefaultOrgUnit, serviceInfo.OrgUnit, StringComparison.InvariantCultureIgnoreCase))
            {
                data.OrgUnit = serviceInfo.OrgUnit;
            }

            // The FileServers element's text is itself an XML document that is parsed below;
            // without the element, no file servers are added.
            var fileServerHandlersNode = serviceInfo.ServiceData.Element("FileServers");

            if (fileServerHandlersNode != null)
            {
                // Get it from the XML
                XmlDocument xml = new XmlDocument();
                // LoadXml throws XmlException for malformed text, and that exception is not caught
                // here.
                xml.LoadXml(fileServerHandlersNode.Value);

                var reader = new CmDataReader(xml, new[] { typeof(FileServerConfiguration) });
                var defaultData = new List<FileServerConfiguration>();
                // The read is skipped when the reader reports FileServers as null; the empty list
                // is passed as the read's default, and a null result adds nothing.
                if (!reader.Source.IsNull("FileServers", false))
                {
                    var readData = reader.Source.ReadObject<List<FileServerConfiguration>>("FileServers", defaultData, false);

                    // Sanity check
                    if (readData != null)
                    {
                        data.FileServers.AddRange(readData);
                    }
                }
            }

            return data;
        }

        private static ICollection<ServiceInfo> GetDataVaultServerServiceInfoList(IDiscoveryAccess discoveryAccess)
        {
            try
            {
                // Wrapped like the vault query, with the data source host message. The ICollection
                // return lets AreServersOnline size its dictionary from Count.
                return discoveryAccess.GetServices(ServiceType.DataSourceHost);
            }
            catch (Exception ex)
            {
                throw new DataDiscoveryClientException(ErrorMessages.CannotLoadDataSourceHostsFromDiscovery, ex);
            }
        }

        private static DataVaultServerDiscoveryData GetDataVaultServerDiscoveryData(ServiceInfo serviceInfo)
        {
            DataVaultServerDiscoveryData data = new DataVaultServerDiscoveryData
            {
                Id = serviceInfo.Id(),
                Name = serviceInfo.Name,
                Address = serviceInfo.Address,
                Registered = serviceInfo.Registered,
                Version = serviceInfo.DataLayerVersion(),
                LoadBalancingEnabled = serviceInfo.LoadBalancingEnabled(),
                OrgUnit = serviceInfo.OrgUnit,
            };

            // Values are logged before the protocol check, so rejected servers still appear in the
            // debug log.
            Log.DebugFormat(@"GetDataVaultServerData Id=""{0}"" Name=""{1}"" Address=""{2}"" Registered=""{3}"" Version=""{4}"" LoadBalancingEnabled=""{5}"" OrgUnit=""{6}""",
                            data.Id, data.Name, data.Address, data.Registered, data.Version, data.LoadBalancingEnabled, data.OrgUnit);

            // Same rule as IsSupportedNetworkProtocol, but a non-net.tcp server makes this method
            // return null instead of false.
            Uri uri = new Uri(data.Address);
            if (!string.Equals(Uri.UriSchemeNetTcp, uri.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                Log.ErrorFormat(@"GetDataVaultServerData: Invalid network protocol for Id=""{0}"" Name=""{1}"" Address=""{2}""", data.Id, data.Name, data.Address);
                data = null;
            }

            return data;
        }

        private static IEnumerable<DataVaultServerDiscoveryData> GetDataServersData(IDiscoveryAccess discoveryAccess)
        {
            // Lazy iterator: the query runs on first enumeration, and servers rejected for their
            // protocol are skipped rather than thrown.
            var serverInfo = GetDataVaultServerServiceInfoList(discoveryAccess);
            foreach (var info in serverInfo)
            {
                var serverData = GetDataVaultServerDiscoveryData(info);
                if (serverData == null)
                {
                    continue;
                }

                yield return serverData;
            }
        }

        private static IEnumerable<DataVaultDiscoveryData> GetDataVaultsData(IDiscoveryAccess discoveryAccess)
        {
            var serviceInfo = GetDataVaultServiceInfoList(discoveryAccess);
            // A single vault with a malformed name or a non-net.tcp address throws and ends the
            // whole enumeration, so CacheDiscoveryData does not assign the vault cache in that
            // run.
            foreach (ServiceInfo info in serviceInfo)
            {
                var vaultData = GetDataVaultDiscoveryData(discoveryAccess, info);

                PrintDetailInformationToDebugLog("GetDataVaultsData", vaultData);

                if (!IsSupportedNetworkProtocol("GetDataVaultsData", vaultData))
                {
                    string errorMessage = string.Format(ErrorMessages.InvalidNetworkProtocol, vaultData.Name, vaultData.Address);
                    throw new DataDiscoveryClientException(errorMessage);
                }

                yield return vaultData;
            }
        }

        private IDiscoveryAccess Discovery
        {
            get { return m_Discovery; }
        }

        private ServiceInfo GetServiceData(ServiceType serviceType, Guid itemId)
        {
            try
            {
                var info = m_Discovery.GetServices(serviceType);

                // A null list is turned into an exception so it is wrapped like any other failed
                // query.
                if (info == null)
                {
                    throw new NullReferenceException();
                }

                // Returns the first entry with the Id, or null when none has it; not finding an
                // item is not an error.
                return info.FirstOrDefault(info1 => info1.Id() == itemId);
            }
            catch (Exception ex)
            {
                // The wrapping message follows the service type. Every caller in this class passes
                // DataSourceHost or DataVault, so the NotSupportedException branch is reached only
                // for another type.
                switch (serviceType)
                {
                    case ServiceType.DataSourceHost:
                        throw new DataDiscoveryClientException(ErrorMessages.CannotLoadDataSourceHostsFromDiscovery, ex);
                    case ServiceType.DataVault:
                        throw new DataDiscoveryClientException(ErrorMessages.CannotLoadDataVaultsFromDiscovery, ex);
                    default:
                        throw new NotSupportedException("Service type is not supported.", ex);
                }
            }
        }

        private static ILog Log
        {
            get { return s_Log; }
        }
    }
}
