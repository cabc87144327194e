/*
 * Manages a service-locator scope that holds a discovery access object and its Data Server
 * subscription. InitializeDiscoveryAccess creates the scope lazily and registers an initialized
 * IDiscoveryAccess in it, once. TriggerDiscoveryPersistThreadStartup fetches that object and
 * subscribes to DataServer discovery, but only if a scope exists. Dispose tears the scope down.
 * All three methods hold one lock, so calls from the startup thread and the shutdown path run one
 * at a time.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using System.Diagnostics;

namespace Mivotor.Chromeleon.ServiceHost
{
    /// <summary>
    /// Helper class to trigger Discovery 
    /// Access initialization and Data Vault Server persistent thread updating.
    /// </summary>
    internal class DataVaultServerDiscoveryPersistThreadUpdater
    {
        /// <summary>
        /// Guards m_ServiceScope in every internal method.
        /// </summary>
        private readonly object m_Sync = new object();

        /// <summary>
        /// Null until the first InitializeDiscoveryAccess and again after Dispose.
        /// TriggerDiscoveryPersistThreadStartup treats null as "not initialized" and returns.
        /// </summary>
        private ServiceLocatorScope m_ServiceScope;

        /// <summary>
        /// Creates and initializes Discovery Access instance using service locator
        /// </summary>
        internal void InitializeDiscoveryAccess()
        {
            lock (m_Sync)
            {
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                // An existing scope is reused, so a repeat call only times the lookup and then
                // returns at the existing-instance check.
                if (m_ServiceScope == null)
                {
                    m_ServiceScope = new ServiceLocatorScope();
                }
                stopWatch.Stop();
                Program.LogInfo(string.Format("New ServiceLocatorScope took {0} seconds.", stopWatch.Elapsed.TotalSeconds));

                stopWatch.Reset();
                stopWatch.Start();
                IDiscoveryAccess discoveryAccess = m_ServiceScope.GetService<IDiscoveryAccess>();
                stopWatch.Stop();
                Program.LogInfo(string.Format("Adding IDiscoveryAccess took {0} seconds.", stopWatch.Elapsed.TotalSeconds));
                if (discoveryAccess != null)
                {
                    // Discovery Access instance already created.
                    return;
                }

                stopWatch.Reset();
                stopWatch.Start();
                // Registering the instance in the scope is what lets later GetService calls,
                // including the one in TriggerDiscoveryPersistThreadStartup, find it.
                discoveryAccess = GetInitializedDiscoveryAccess();
                m_ServiceScope.AddService<IDiscoveryAccess>(discoveryAccess);
                stopWatch.Stop();
                Program.LogInfo(string.Format("Initialize DiscoveryAccess took {0} seconds.", stopWatch.Elapsed.TotalSeconds));
            }
        }


        /// <summary>
        /// Creates and initializes Discovery Access instance.
        /// </summary>
        private static IDiscoveryAccess GetInitializedDiscoveryAccess()
        {
            // Uses the shared DiscoveryAccess.Instance and calls Initialize(true) on it before it
            // is registered in the scope.
            DiscoveryAccess discoveryAccess = DiscoveryAccess.Instance;
            discoveryAccess.Initialize(true);
            return discoveryAccess;
        }


        /// <summary>
        /// Obtain Discovery Access instance and subscribe asynchronously to the Discovery Server.
        /// </summary>
        internal void TriggerDiscoveryPersistThreadStartup(bool isAsync)
        {
            lock (m_Sync)
            {
                if (m_ServiceScope == null)
                {
                    // Discovery Access instance was not initialized. Return silently.
                    return;
                }

               Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                IDiscoveryAccess discoveryAccess = m_ServiceScope.GetService<IDiscoveryAccess>();
                stopWatch.Stop();
                // isAsync true suppresses the timing log entries. The background initializer
                // passes true and the shutdown path passes false.
                if (!isAsync)
                {
                    Program.LogInfo(string.Format("Getting instance of IDiscoveryAccess took {0} seconds.", stopWatch.Elapsed.TotalSeconds));
                }
                if (discoveryAccess == null)
                {
                    // We can not proceed.
                    return;
                }
                
                stopWatch.Reset();
                stopWatch.Start();
                // Subscribes for ServiceType.DataServer with a handler that does nothing and null
                // state. The result is not waited on here.
                discoveryAccess.SubscribeAsync(ServiceType.DataServer, (object obj, DiscoveryEventArgs args) => { }, null);
                stopWatch.Stop();
                if (!isAsync)
                {
                    Program.LogInfo(string.Format("Calling SubscribeAsync of DiscoveryAccess took {0} seconds.", stopWatch.Elapsed.TotalSeconds));
                }

            }
        }

        /// <summary>
        /// Dispose member resources.
        /// </summary>
        internal void Dispose()
        {
            // After this, TriggerDiscoveryPersistThreadStartup returns at once. A later
            // InitializeDiscoveryAccess would build a new scope.
            lock (m_Sync)
            {
                if (m_ServiceScope != null)
                {
                    m_ServiceScope.Dispose();
                    m_ServiceScope = null;
                }
            }
        }
    }
}
