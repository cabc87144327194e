using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Maintains a list of fileservers that will be load balanced against.
    /// </summary>
    internal class DataVaultLoadBalancer : List<LoadBalancer>, IDataVaultLoadBalancer
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(DataVaultLoadBalancer)));

        // 5 minutes delay before using the LoadBalancer again.
        public const int BLACKLIST_TIMEOUT = 300000;
        /// <summary>
        /// The lock is static, so every vault's balancer shares it, and selection in one vault
        /// blocks selection in all others.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// Stays null until first read of CurrentLoadBalancer, and is replaced only by
        /// SelectNewLoadBalancer.
        /// </summary>
        private LoadBalancer m_CurrentLoadBalancer;
        private readonly Uri m_DataVaultUri;

        internal DataVaultLoadBalancer(Uri dataVaultUri, IEnumerable<FileServerConfiguration> fileServers)
        {
            // Kept only for ToString, which makes the balancer print as its vault address.
            m_DataVaultUri = dataVaultUri;
            AddUpdateLoadBalancers(fileServers);
        }

        /// <summary>
        /// Adds the noted LoadBalancer to the blacklist
        /// </summary>
        /// <param name="lb"></param>
        /// <param name="selectNewLB">When true, automatically select a new Load Balancer when calling CurrentLoadBalancer</param>
        /// <param name="timeout">Blacklisted for this many ms</param>
        public void BlacklistLoadBalancer(LoadBalancer lb, bool selectNewLB, int timeout = BLACKLIST_TIMEOUT)
        {
            // C# locks are reentrant, so the nested locks in SelectNewLoadBalancer and the helpers
            // it calls do not deadlock while this one is held.
            lock (lockObj)
            {
                if (lb != null)
                    lb.BlackList(timeout);
                // Without reselection the blacklisted server stays current, because
                // CurrentLoadBalancer only picks again while no server is selected.
                if (selectNewLB)
                    SelectNewLoadBalancer();
            }
        }

        /// <summary>
        /// Returns the Rawfile or Txp fileserver currently being utilized
        /// </summary>
        public LoadBalancer CurrentLoadBalancer
        {
            get
            {
                // This read is not under the lock, so two threads reading together can both run a
                // selection, and the later result wins.
                return m_CurrentLoadBalancer ?? (m_CurrentLoadBalancer = SelectNewLoadBalancer());
            }
        }

        public override string ToString()
        {
            return m_DataVaultUri.ToString();
        }


        /// <summary>
        /// Adds the LoadBalancer if it doesn't already exist in the collection
        /// </summary>
        /// <param name="servers">List of all of the configured FileServers</param>
        private void AddUpdateLoadBalancers(IEnumerable<FileServerConfiguration> servers)
        {
            // thread-safe
            lock (lockObj)
            {
                // Runtime - no servers previously added.  Add everything & exit
                if (Count == 0)
                {
                    // Every configured address is added here, duplicates included, so the same
                    // server listed twice gets twice the selection chance.
                    foreach (FileServerConfiguration server in servers)
                    {
                        var dvId = GetDataVaultServerId(Addressing.GetHost(server.Address));
                        Add(new LoadBalancer(dvId, server.Address));
                    }
                    return;
                }

                // Add LoadBalancers that don't exist
                foreach (var server in servers)
                {
                    // The loop stops at the first address already present, so a new server listed
                    // after a known one is never added.
                    if (this.Any(lb => lb.BaseAddress == server.Address))
                        break; // all lbs in the config are already added to the list, exit

                    var dvId = GetDataVaultServerId(Addressing.GetHost(server.Address));
                    Add(new LoadBalancer(dvId, server.Address));
                }
            }
        }

        /// <summary>
        /// Returns the Guid of the Mivotor.Chromeleon.DataVaultServer, or Empty if not found
        /// </summary>
        private static Guid GetDataVaultServerId(string hostname)
        {
            IEnumerable<DataItemDiscoveryInfo> dvServers = DataVaultLoadBalancerManager.DiscoveryClient.GetDataVaultServers();
            // Host names are compared case-insensitively using the current culture, and the first
            // match wins.
            foreach (var dvServerInfo in dvServers.Where(dvServerInfo => string.Equals(dvServerInfo.Name, hostname, StringComparison.CurrentCultureIgnoreCase)))
            {
                return dvServerInfo.Id;
            }
            // An empty id means discovery did not know the host; UpdateLoadBalancerFromDiscovery
            // tries the lookup again on every selection.
            return Guid.Empty;
        }

        /// <summary>
        /// Attempts to select a new LoadBalancer.
        ///  - Unable to select blacklisted LoadBalancers
        ///  - Selects LoadBalancers which show to be online
        /// </summary>
        private LoadBalancer SelectNewLoadBalancer()
        {
            lock (lockObj)
            {
                s_Log.Debug("Load balancer being selected.");
                m_CurrentLoadBalancer = SelectNewLoadBalancerInternal();
                // The getter re-enters the lock and returns the field that was just set, so it
                // never starts a second selection.
                s_Log.DebugFormat("Load balancer selected: {0}", CurrentLoadBalancer.HostName);
                return CurrentLoadBalancer;
            }
        }

        private LoadBalancer SelectNewLoadBalancerInternal()
        {
            lock (lockObj)
            {
                // just 1 load balancer?
                if (Count == 1)
                {
                    // With one server the discovery refresh is skipped, so that server's online
                    // state is never updated on this path.
                    s_Log.Debug("Only one load balancer");
                    LoadBalancer loadBalancer = this[0];
                    return loadBalancer;
                }

                // Refreshes the online state of every server before filtering, which makes one
                // discovery call per server on each selection.
                UpdateLoadBalancersFromDiscovery();

                // List all load balancer that are online and not blacklisted
                List<LoadBalancer> list = this.Where(lb => !lb.IsBlacklisted && lb.IsOnline).ToList();
                // The fallback order is: clean and online, clean and offline, blacklisted and
                // online, blacklisted and offline. A blacklisted server is chosen only when every
                // server is blacklisted.
                if (list.Count > 0)
                    return GetRandomFromWeightedList(list);
                s_Log.Debug("No non-blacklisted online servers");

                // List all load balancer that are not online and not blacklisted
                list = this.Where(lb => !lb.IsBlacklisted && !lb.IsOnline).ToList();
                if (list.Count > 0)
                    return GetRandomFromWeightedList(list);
                s_Log.Debug("No non-blacklisted offline servers");

                // List all load balancer that are online and blacklisted
                list = this.Where(lb => lb.IsBlacklisted && lb.IsOnline).ToList();
                if (list.Count > 0)
                    return GetRandomFromWeightedList(list);
                s_Log.Debug("No blacklisted online servers");

                // List all load balancer that are not online and blacklisted
                list = this.Where(lb => lb.IsBlacklisted && !lb.IsOnline).ToList();
                if (list.Count > 0)
                    return GetRandomFromWeightedList(list);
                // This point is reached only when the list is empty.
                s_Log.Debug("No blacklisted offline servers");

                // That should never happen: even with all servers being offline, list should always contain the master
                throw new Exception("The DataVault has no fileservers to load balance. The master server should always be present");
            }
        }

        private void UpdateLoadBalancersFromDiscovery()
        {
            lock (lockObj)
            {
                foreach (LoadBalancer loadBalancer in this)
                {
                    UpdateLoadBalancerFromDiscovery(loadBalancer);
                }
            }
        }

        /// <summary>
        /// Update the load balancers from discovery service
        /// </summary>
        private void UpdateLoadBalancerFromDiscovery(LoadBalancer lb)
        {
            if (lb.Id == Guid.Empty)
            {
                // Retries the id lookup on each refresh, so a server that discovery registers
                // later is picked up without building a new balancer.
                lb.Id = GetDataVaultServerId(lb.HostName);
            }

            lb.IsOnline = DataVaultLoadBalancerManager.DiscoveryClient.IsDataVaultServerOnline(lb.Id);
            s_Log.DebugFormat("Discovery reports {0} is {1}. (Guid used:{2})", lb,
                              lb.IsOnline ? "online" : "offline", lb.Id);

            if (lb.IsBlacklisted)
                s_Log.DebugFormat("{0} is currently blacklisted", lb);
        }

        /// <summary>
        ///  Using each item's weight, an item is selected in an equal weighted normal disributed fraction.
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private LoadBalancer GetRandomFromWeightedList(List<LoadBalancer> list)
        {
            if (list.Count > 1)
            {
                // A new Random for each call is seeded from the clock, so calls in quick
                // succession can produce the same draw.
                var rbNormalDis = new Random();
                // total weight of all items in the list
                int totalWeight = list.Sum(lb => lb.Weight);
                if (totalWeight > 0)
                {
                    // Example: weights 1, 3 and 0 give a total of 4. Draw 0 picks the first
                    // server, draws 1 to 3 pick the second, and the zero-weight server is never
                    // chosen while the total is above zero.
                    int weightedIndex = rbNormalDis.Next(totalWeight);
                    foreach (LoadBalancer lb in list)
                    {
                        weightedIndex -= lb.Weight;
                        if (weightedIndex < 0)
                            return lb;
                    }
                }
            }
            // Also reached when all weights are 0, so the first server in list order is chosen and
            // no spreading happens.
            return list[0]; // only one item or no weight defined
        }

        /// <summary>
        /// Test if the master data vault server is online
        /// </summary>
        public bool IsMasterOnline
        {
            get
            {
                // The first entry is treated as the master. Indexing an empty list throws before
                // the null check is reached.
                LoadBalancer loadBalancer = this[0];

                if (loadBalancer != null)
                {
                    // This updates the master's shared online flag outside the lock.
                    UpdateLoadBalancerFromDiscovery(loadBalancer);
                    return loadBalancer.IsOnline;
                }

                return false;
            }
        }
    }
}
