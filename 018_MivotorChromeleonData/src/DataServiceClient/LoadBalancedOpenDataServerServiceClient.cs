using System;
using System.Data;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication.Client;

namespace Mivotor.Chromeleon.Data.DataServiceClient
{
    /// <summary>
    /// Load and enhance the server-side <see cref="OpenDataServerServiceClient"/> with transient failure handling.
    /// </summary>    
    internal sealed class LoadBalancedOpenDataServerServiceClient :  IDataVaultLoadBalancedClient , IRetryOnCorruptedChannel
    {
        private OpenDataServerServiceClient m_OpenDataServerServiceClient;
        private readonly IDataVaultLoadBalancer m_LoadBalancer;


        /// <summary>
        /// Creates an LoadBalancedOpenDataServerServiceClient.
        /// </summary>
        /// <param name="dataVaultUri">The server-side data vault URI which should be contacted.</param>
        public LoadBalancedOpenDataServerServiceClient( Uri dataVaultUri )
        {
            // Load the load balancer
            m_LoadBalancer = DataVaultLoadBalancerManager.GetDataVaultLoadBalancer( dataVaultUri, false );
            // The server host is fixed from the balancer current at construction until a retry
            // reinitializes.
            LoadBalancerInUse = m_LoadBalancer.CurrentLoadBalancer;
            m_OpenDataServerServiceClient = new OpenDataServerServiceClient( LoadBalancerInUse.HostName );

            // Initialize the retry parameters
            MaxRetryCount = 3;
            IsAutoLoadbalancing = true;
            // Runs after the default of 3 is set, so the retry limit is at least the number of
            // registered data vaults.
            EqualizeMaxRetryCount();
        }


        /// <summary>
        /// Gets the Server Identification.
        /// </summary>
        /// <remarks>
        /// Transient fault handling ensures the request is at least once transmitted to the server.
        /// </remarks>
        /// <returns>The server data item containing the server information.</returns>
        /// <exception cref="CommunicationException">Communication issues, and the retry attempts were exhausted.</exception>
        public DataItemInfo GetServerIdentification()
        {
            DataItemInfo dataItemInfo = null;
            var currentTries = 0;
            bool tryAgain;
            // With MaxRetryCount N there are at most N+1 calls; for example with 3 data vaults and
            // the default 3, four attempts in total.
            do
            {
                try
                {
                    tryAgain = false;
                    dataItemInfo = m_OpenDataServerServiceClient.GetServerIdentification();
                }
                catch ( Exception ex )
                {
                    // Every exception except NullReferenceException counts as transient, so most
                    // errors are retried until the limit.
                    if ( CouldBeResolvedByRetry(ex) && currentTries < MaxRetryCount )
                    {
                        // Only communication failures blacklist the current balancer; other errors
                        // just rebuild the client against the current one.
                        ReInitialize( ex is CommunicationException );
                        tryAgain = true;
                        ++currentTries;
                    }
                    else
                    {
                        // Rethrowing keeps the original stack once retries are exhausted or the
                        // error is not retryable.
                        throw;
                    }
                }
            } while ( tryAgain );
            return dataItemInfo;
        }


        /// <summary>
        /// Load the source dataSet, which should be processed by the server.
        /// </summary>
        /// <param name="dataVaultServerId">The server-side data vault id (which is a serialized <see cref="SaveCommand"/>)
        /// of the preices entry of the commited tree.
        /// </param>
        /// <returns>The <see cref="DataSet"/> which contains the <see cref="SaveCommand"/> information.</returns>
        public DataSet LoadData(Guid dataVaultServerId)
        {
            // Unlike GetServerIdentification this call has no retry, so any failure reaches the
            // caller directly.
            return m_OpenDataServerServiceClient.LoadData(dataVaultServerId);
        }       

        private LoadBalancer LoadBalancerInUse { get; set; }

        /// <summary>
        /// Reinitialize the DataServer client, with a new load balancer.
        /// </summary>
        /// <param name="blackListOldLoadbalancer">
        /// True if the old load balancer should be blacklisted, otherwise false.
        /// Probably there should be a force reconnect to another load balancer, when transient exception was 
        /// caused by a <see cref="CommunicationException"/>.
        /// </param>
        private void ReInitialize( bool blackListOldLoadbalancer )
        {            
            if ( blackListOldLoadbalancer )
            {
                // Blacklists the failed balancer for 300000 ms, that is five minutes, before
                // picking the current balancer again.
                m_LoadBalancer.BlacklistLoadBalancer(  LoadBalancerInUse, IsAutoLoadbalancing, 300000 );
            }
            LoadBalancerInUse = m_LoadBalancer.CurrentLoadBalancer;
            // A new client is built each time because the old channel may be unusable after a
            // fault.
            m_OpenDataServerServiceClient = new OpenDataServerServiceClient(LoadBalancerInUse.HostName);
        }

        
        /// <summary>
        /// Determines the retry count.
        /// </summary>
        public int MaxRetryCount { get; set; }


        /// <summary>
        /// Determines the whether an exception (can) be transient.
        /// </summary>
        public bool CouldBeResolvedByRetry(Exception exception)
        {
            return !( exception is NullReferenceException );
        }


        /// <summary>
        /// Gets the current used load balancer.
        /// </summary>
        public IDataVaultLoadBalancer DataVaultLoadBalancer
        {
            get { return m_LoadBalancer; }
        }


        /// <summary>
        /// Determines whether the data vault font end choose automatically a load balancer or not.
        /// </summary>
        public bool IsAutoLoadbalancing { get; set; }


        /// <summary>
        /// Increases the <see cref="MaxRetryCount"/>, if the registered Data Vaults count is greater than max retry count.   
        /// </summary>
        /// <remarks>
        /// We need one retry for each data vault.
        /// </remarks>
        public void EqualizeMaxRetryCount()
        {            
            // Only ever raises the limit, never lowers it below its current value.
            if ( m_LoadBalancer.Count > MaxRetryCount )
            {
                MaxRetryCount = m_LoadBalancer.Count;
            }            
        }
    }
}
