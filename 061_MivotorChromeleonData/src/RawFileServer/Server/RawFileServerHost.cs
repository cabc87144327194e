/*
 * Starts and stops the raw file server's WCF services. A start call can take a machine-wide named
 * mutex. It then picks transport security certificate versions, gets a set of host starters from a
 * factory and starts each one on a single address. StartUp is the public path: it takes the mutex
 * and builds public hosts. StartUpInternal skips the mutex and builds in-process hosts. The host
 * dictionary and the mutex are shared state: a start is refused while either is set, and ShutDown
 * clears both so a later start can proceed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "framework does call Shutdown instead")]
    public class RawFileServerHost : IRawFileServerHost
    {
        public RawFileServerHost()
            : this(new IoCReconfigurator())
        {
        }

        private readonly object m_LockHostList = new object();

        /// <summary>
        /// Runs the reconfigurator's Initialize before any host work; the parameterless constructor
        /// passes a new IoCReconfigurator here.
        /// </summary>
        public RawFileServerHost(IIoCReconfigurator ioCReconfigurator)
        {
            if (ioCReconfigurator == null)
            {
                throw new ArgumentNullException("ioCReconfigurator");
            }

            ioCReconfigurator.Initialize();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so IoC initialization runs first; the stored
        /// versions then replace the ones queried from the local DataVault server at each start.
        /// </summary>
        public RawFileServerHost(TransportSecurityCertificateVersion dataVaultServerAssignedTransportSecurityCertificateVersions)
            : this()
        {
            m_DataVaultServerAssignedTransportSecurityCertificateVersions = dataVaultServerAssignedTransportSecurityCertificateVersions;
        }

        /// <summary>
        /// Retries every 10 ms until this call is the one that created the named mutex or the
        /// timeout passes. A mutex that already existed is disposed and set to null before the next
        /// try. The do-while runs the body at least once, even with a zero timeout. With 60000 this
        /// gives roughly six thousand tries over one minute. If none succeeds, the field is left
        /// null and the exception reports the service as already running.
        /// </summary>
        private void AcquireRunOncePerMachineMutex(int timeOutInMilliSeconds)
        {
            int start = Environment.TickCount;
            do
            {
                bool createNew;
                // initiallyOwned is false, so the mutex is never owned; keeping the named object
                // open is what makes later callers see createNew as false.
                m_RunOncePerMachineMutex = new Mutex(false, "Mivotor.Chromeleon.Data.RawFileServer.Server.RawFileServer", out createNew);
                if (createNew)
                {
                    break;
                }
                m_RunOncePerMachineMutex.Dispose();
                m_RunOncePerMachineMutex = null;
                Thread.Sleep(10);
            } while (Environment.TickCount - start < timeOutInMilliSeconds);
            if (m_RunOncePerMachineMutex == null)
            {
                throw new InvalidOperationException(Resources.ERR_RAW_FILE_SERVICE_ALREADY_RUNNING);
            }
        }

        public void StartUp()
        {
            StartUp(Addressing.LocalRawFileServerServiceUri.ToString(), true);
        }

        public void StartUpInternal()
        {
            StartUp(Addressing.InternalLocalRawFileServerServiceUri.ToString(), false);
        }

        public void ShutDown()
        {
            // The core module is shut down before the WCF hosts are closed.
            RawFileServerCoreModule.ShutDown();
            // Takes the same lock StartupWcfHosts holds while filling the dictionary, so closing
            // cannot interleave with a start.
            lock (m_LockHostList)
            {
                if (m_WcfHosts != null)
                {
                    foreach (string hostServiceName in m_WcfHosts.Keys)
                    {
                        IWcfHostStarter wcfHost = m_WcfHosts[hostServiceName];
                        // A null starter is skipped but is still logged as closed.
                        if (wcfHost != null)
                        {
                            wcfHost.ShutDown();
                        }

                        s_Log.InfoFormat("Service '{0}' has been closed. ", hostServiceName);
                    }
                    m_WcfHosts.Clear();
                    // StartUp's guard tests for null rather than empty, so setting the field to
                    // null is what allows a new start.
                    m_WcfHosts = null;
                }
            }
            if (m_RunOncePerMachineMutex != null)
            {
                m_RunOncePerMachineMutex.Dispose();
                m_RunOncePerMachineMutex = null;
            }
        }

        private void StartUp(string address, bool acquireMutex)
        {
            // Either field being non-null means an earlier start has not been shut down. An
            // internal start sets only the host dictionary.
            if (m_WcfHosts != null || m_RunOncePerMachineMutex != null)
            {
                throw new InvalidOperationException(Resources.ERR_RAW_FILE_SERVICE_ALREADY_RUNNING);
            }
            if (acquireMutex)
            {
                AcquireRunOncePerMachineMutex(60000);
            }

            // update the certificate version for '{Local, Net.Pipe}' to match the DataVault Server's assigned versions.
            var globalSecurityCertificateVersions = m_DataVaultServerAssignedTransportSecurityCertificateVersions ??
                                                    TransportSecurityStrategyFactory.GetLocalDataVaultServerTransportSecurityPolicy();

            // acquireMutex also chooses public hosts over in-process ones; only the public hosts
            // receive the certificate versions.
            var wcfHostsToStart = acquireMutex ?
                                          WcfHostStarterFactory.CreatePublicWcfHosts(globalSecurityCertificateVersions) :
                                          WcfHostStarterFactory.CreateInprocessWcfHosts();

            var count = StartupWcfHosts(address, wcfHostsToStart);
            LogWcfHostStartupInfoForDebug(count, globalSecurityCertificateVersions);
        }

        private ITransportSecurityStrategyFactory TransportSecurityStrategyFactory
        {
            get
            {
                // Creates the factory on first use and caches it in the field.
                return m_TransportSecurityStrategyFactory ??
                       (m_TransportSecurityStrategyFactory =
                            Mivotor.Chromeleon.Common.WcfHosts.TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory());
            }
        }

        /// <summary>
        /// Each host is added before it is started, so a host whose start throws is included in the
        /// emergency shutdown. That shutdown covers every host added so far and logs each shutdown
        /// failure without stopping. The dictionary is then cleared and the original exception is
        /// rethrown.
        /// </summary>
        private string StartupWcfHosts(string address, IDictionary<string, IWcfHostStarter> wcfHostsToStart)
        {
            string returnedCount;
            lock (m_LockHostList)
            {
                m_WcfHosts = new Dictionary<String, IWcfHostStarter>();
                foreach (var serviceElement in wcfHostsToStart)
                {
                    try
                    {
                        m_WcfHosts.Add(serviceElement.Key, serviceElement.Value);
                        m_WcfHosts[serviceElement.Key].Startup(address);
                    }
                    catch (Exception ex)
                    {
                        s_Log.Error(string.Format("WcfHost '{0}' startup failure!", serviceElement.Key), ex);
                        foreach (var wcfHost in m_WcfHosts)
                        {
                            try
                            {
                                wcfHost.Value.ShutDown();
                            }
                            catch (Exception e)
                            {
                                s_Log.Error("Raw File Server Emergency shutdown failure.", e);
                            }
                        }
                        m_WcfHosts.Clear();
                        throw;
                    }
                }
                // Returns the count as text, for example "3" after three hosts start.
                returnedCount = m_WcfHosts != null ? m_WcfHosts.Count.ToString() : "Zero";
            }

            return returnedCount;
        }

        private static void LogWcfHostStartupInfoForDebug(string count, TransportSecurityCertificateVersion globalSecurityCertificateVersions)
        {
            // Logs only when debug logging is enabled and the count text is non-empty.
            if (s_Log.IsDebugEnabled && !String.IsNullOrEmpty(count))
            {
                s_Log.Debug(String.Format("{0} Wcf hosts successfully started. Transport Security " +
                                          "Certificate versions: {1}", count, globalSecurityCertificateVersions));
            }
        }

        #region Variables

        /// <summary>
        /// Null when either of the other constructors was used; StartUp then queries the local
        /// DataVault server policy instead.
        /// </summary>
        private readonly TransportSecurityCertificateVersion? m_DataVaultServerAssignedTransportSecurityCertificateVersions;
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<RawFileServerHost>());

        private Mutex m_RunOncePerMachineMutex;
        private IDictionary<string, IWcfHostStarter> m_WcfHosts;
        private ITransportSecurityStrategyFactory m_TransportSecurityStrategyFactory;

        #endregion Variables
    }
}
