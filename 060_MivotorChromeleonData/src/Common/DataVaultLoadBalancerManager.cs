using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// This class is used everywhere else in the code to store the
    /// Load Balancers. There is a single instance per data vault server.
    /// 
    /// This class not only manages all of the load balancers 
    /// (a list of fileservers that will be used to load balance 
    /// operations), it also is used to initialize the DataDiscoveryClient.
    /// 
    /// Unfortunately, this overloading has forced tons of parameter
    /// passing from calling classes down towards. 
    /// </summary>
    public class DataVaultLoadBalancerManager
    {
        #region Declarations
        private static readonly object s_LockObj = new object();

        /// <summary>
        /// Entries are never removed, so a vault's balancer and its server list live for the whole
        /// process.
        /// </summary>
        private static readonly Dictionary<Uri, IDataVaultLoadBalancer> s_LoadBalancers = new Dictionary<Uri, IDataVaultLoadBalancer>();

        /// <summary>
        /// The discovery client to get the fileservers. 
        /// </summary>
        internal static DataDiscoveryClient DiscoveryClient { get; set; }
        #endregion

        #region Static Methods
        /// <summary>
        /// Set when running in a Unit Test environment.
        /// </summary>
        internal static bool IsUnitTest { get; set; }


        /// <summary>
        /// Called by everywhere else to get an implementation of the load balancer.
        /// </summary>
        /// <param name="dataVaultUri">Common URI of the DataVault</param>
        /// <param name="isUnitTest">Set when called in Unit Test environment - Limits UseServiceEndpoint</param>
        public static IDataVaultLoadBalancer GetDataVaultLoadBalancer(Uri dataVaultUri, bool isUnitTest=false)
        {
            // This static flag is overwritten by every call, so the latest caller's value applies
            // to all vaults.
            IsUnitTest = isUnitTest;
            var fileServers = new List<FileServerConfiguration>();
            return GetDataVaultLoadBalancer(dataVaultUri, fileServers, isUnitTest);
        }

        /// <summary>
        /// Explicitly has a list of fileservers passed for unit testing reasons.
        /// </summary>
        /// <param name="dataVaultUri">Common URI of the Data Vault</param>
        /// <param name="fileServers">List of fileservers to configure</param>
        /// <param name="isUnitTest">Set when called in Unit Test environment - Limits UseServiceEndpoint</param>
        public static IDataVaultLoadBalancer GetDataVaultLoadBalancer(Uri dataVaultUri, List<FileServerConfiguration> fileServers, bool isUnitTest=false)
        {
            if (dataVaultUri == null)
                throw new ArgumentNullException("dataVaultUri");

            lock (s_LockObj)
            {
                IsUnitTest = isUnitTest;
                if (DiscoveryClient == null)
                {
                    // The first call decides the discovery client's unit-test mode; the isUnitTest
                    // value of later calls does not reach it.
                    DiscoveryClient = new DataDiscoveryClient(isUnitTest);
                }

                // normal discovery process handles null and empty list if there are no fileservers retrieved.
                if (fileServers == null || !fileServers.Any())
                {
                    // Discovery runs on every call with no explicit servers, even when the vault's
                    // balancer already exists and the result is thrown away.
                    fileServers = GetFileServersFromDiscovery(dataVaultUri);
                }

                // Balancers are keyed by the normalized vault URL, so different spellings of the
                // same vault share one instance.
                var absoluteUri = dataVaultUri.GetDataVaultUrl();
                IDataVaultLoadBalancer loadBalancer = s_LoadBalancers.ContainsKey(absoluteUri) ? s_LoadBalancers[absoluteUri] : null;

                if (loadBalancer == null)
                {
                    // The server list is used only when the balancer is first created; later calls
                    // for the same vault do not change its servers.
                    loadBalancer = new DataVaultLoadBalancer(absoluteUri, fileServers);
                    s_LoadBalancers.Add(absoluteUri, loadBalancer);
                }
                return loadBalancer;
            }
        }

        /// <summary>
        /// Get the list of fileservers from the discovery client.
        /// 
        /// If not on network (i.e Machine is in Chromeleon's or Turbo's private
        /// network, only return 1 fileserver (hostname in the dataVaultUri param).
        /// </summary>
        /// <param name="dataVaultUri"></param>
        /// <returns></returns>
        private static List<FileServerConfiguration> GetFileServersFromDiscovery(Uri dataVaultUri)
        {
            string DataVaultHostName = dataVaultUri.DnsSafeHost;
            string DataVaultName = dataVaultUri.ItemName();
            var dataVaultsData = DiscoveryClient.GetDataVaultsData();
            List<FileServerConfiguration> fileServers = new List<FileServerConfiguration>();

            foreach (var dataVaultData in dataVaultsData)
            {
                var uri = new Uri(dataVaultData.Address);
                var discoveryHost = uri.DnsSafeHost;
                // Discovery entries match only when both the host and the vault name agree,
                // ignoring case with the invariant culture.
                if (string.Equals(discoveryHost, DataVaultHostName, StringComparison.InvariantCultureIgnoreCase) && string.Equals(dataVaultData.Name, DataVaultName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // This holds the discovery object's own list, so the fallback Add below could
                    // change the discovery data.
                    fileServers = dataVaultData.FileServers;
                    break;
                }
            }

            //if no DVs configured, we create a workaround load balancer.
            // runtime can actually connect natively to the provided hostname
            // (hence why we don't care about the port otherwise.)
            if (fileServers.Count == 0)
            {
                // The fallback server is the bare host name, with no port, so selection always has
                // at least one server. In unit tests the full vault URI is used instead.
                fileServers.Add(new FileServerConfiguration(IsUnitTest ? dataVaultUri.ToString() : DataVaultHostName));
            }

            return fileServers;
        }
        #endregion
    }
}
