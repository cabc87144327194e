using System;

namespace Mivotor.Chromeleon.Data.Common
{
    ///<summary>
    /// Load balancer for individual fileserver.
    ///</summary>
    public class LoadBalancer
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(LoadBalancer)));
        private readonly string m_BaseAddress;
        private readonly string m_HostName;
        private bool m_IsBlacklisted;
        private DateTime m_BlacklistedAt;
        private int m_BlacklistTimeout;

        ///<summary>
        /// A load balancer for individual fileserver, with an equal weight of 1
        ///</summary>
        public LoadBalancer(Guid id, string address)
        {
            Id = id;
            m_BaseAddress = address;
            // The host name is worked out once here, so BaseAddress and HostName cannot drift
            // apart.
            m_HostName = Addressing.GetHost(address);
            // New servers count as online until discovery says otherwise, so they are eligible in
            // the first selection tier.
            IsOnline = true;
            // This constructor does not clamp, and the public setter accepts any value; only the
            // weighted constructor limits the range to 0 to 100.
            Weight = 1;
        }

        ///<summary>
        /// A load balancer for individual fileserver, with the weight specified.
        /// The weight is used to load balance several fileservers.
        ///</summary>
        public LoadBalancer(Guid id, string address, int weight)
        {
            Id = id;
            m_BaseAddress = address;
            m_HostName = Addressing.GetHost(address);
            IsOnline = true;
            // Limit to Range [0;100]
            if (weight < 0)
                Weight = 0;
            else
            {
                if (weight > 100)
                    Weight = 100;
                else
                    Weight = weight;
            }
        }

        /// <summary>
        /// The id of the Raw File Server
        /// </summary>
        public Guid Id { get; set; }

        ///<summary>
        /// Gets the hostname from the baseAddress
        ///</summary>
        public string HostName { get { return m_HostName; } }

        ///<summary>
        /// Gets RawFileServer Base Address.
        ///</summary>
        public string BaseAddress { get { return m_BaseAddress; } }

        ///<summary>
        /// Gets the raw file server address.
        ///</summary>
        public Uri RawFileServerAddress { get { return Addressing.RawFileServerServiceUri(BaseAddress); } }

        ///<summary>
        /// Gets txp file serces address.
        ///</summary>
        public Uri TxpCreationServerAddress { get { return Addressing.TxpCreationServiceUri(HostName); } }

        /// <summary>
        /// Weighting of this load balancer between 0 and 100 (the higher, the more preferred)
        /// Should be used to avoid flooding a fileserver that is too weak.
        /// </summary>
        public int Weight { get; set; }

        /// <summary>
        /// Specifies the load balancing state. Set via the Discovery Interface.
        /// </summary>
        public bool IsOnline { get; set; }

        /// <summary>
        ///  Called when the target server needs to be timed out.
        /// </summary>
        /// <param name="timeout">Blacklisted for this many ms</param>
        public void BlackList(int timeout)
        {
            m_IsBlacklisted = true;
            // This uses local wall-clock time, so a clock change or a daylight-saving shift can
            // lengthen or shorten the blacklist.
            m_BlacklistedAt = DateTime.Now;
            // Blacklisting again restarts the window with the new timeout rather than extending
            // the old one.
            m_BlacklistTimeout = timeout;
            s_Log.DebugFormat("LoadBalancer {0} is Blacklisted for {1}ms", HostName, timeout);
        }

        /// <summary>
        /// Check if fileserver is black listed
        /// </summary>
        public bool IsBlacklisted
        {
            get
            {
                if (m_IsBlacklisted)
                {
                    var span = DateTime.Now.Subtract(m_BlacklistedAt);

                    // With a timeout of 0 or less, the blacklist ends as soon as any time at all
                    // has passed.
                    if (span.TotalMilliseconds > m_BlacklistTimeout)
                    {
                        // Reading this property clears an expired blacklist, so a getter changes
                        // state.
                        m_IsBlacklisted = false;
                        return false;
                    }

                    return true; // currently blacklisted (<5 minutes since occurrence)
                }

                return false; // never blacklisted
            }
        }

        public override string ToString()
        {
            return HostName;
        }
    }
}
