/*
 * Starts and stops one instrument instance together with the WCF hosts that expose it.
 * StartServices builds a TriPlusIIInstrumentManager from the stored AppEnvironment and wraps it in
 * the status and virtual instrument services. If either transport flag is set, it then creates
 * every host first and opens them in list order. StopServices closes the hosts, shuts the
 * instrument down and drops all service references. The setters store values that StartServices
 * reads, so they must be called before it, and StopServices reads the transport flags again.
 */
using System;
using System.Collections.Generic;

using Brimerel.TriPlusII.Instrument;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.DataObjects;

using System.ServiceModel;


namespace Brimerel.TriPlusII.ServiceServer
{
    /// <summary>
    /// This class is respnsible for opening and closing the service hosts. 
    /// </summary>
    public class ServiceHostManager : IServiceHostManager
    {
        /// <summary>
        /// Instance of <see cref="TriPlusIIStatusService"/>
        /// </summary>
        private ITriPlusIIStatusService m_instStatusService = null;

        /// <summary>
        /// Instance of <see cref="TriPlusIIVirInstService"/>
        /// </summary>
        private ITriPlusIIVirtualInstrument m_virInstService = null;

        /// <summary>
        /// Instance of <see cref="TriPlusIIInstrumentManager"/>
        /// </summary>
        private TriPlusIIInstrumentManager m_instrument;

        /// <summary>
        /// Supplies the instance number used in log lines, ports and pipe names. It is set through
        /// SetAppEnvironment before StartServices, which otherwise creates a default one.
        /// StopServices reads it for logging, so it expects StartServices to have run first.
        /// </summary>
        private AppEnvironment m_appEnvironmentData;

        /// <summary>
        /// A list of instance of <see cref="ServiceHost"/>.
        /// </summary>
        private List<ServiceHost> m_hosts = new List<ServiceHost>();

        /// <summary>
        /// Whether use net service or tcp service.
        /// </summary>
        private bool m_isUseNetService = true;

        /// <summary>
        /// Whether use tcp service.
        /// </summary> 
        private bool m_isUseTcpService = false;

        /// <summary>
        /// Passed only to the TriPlusIIVirInstService constructor in StartServices; changing it
        /// afterwards has no effect until services are started again.
        /// </summary>
        private int m_statusTimerInterval = 1000;

        /// <summary>
        /// Gets the instance of <see cref="ITriPlusIIVirtualInstrument"/>
        /// </summary>
        /// <returns></returns>
        public ITriPlusIIVirtualInstrument GetTriPlusIIVirtualInstrument()
        {
            // Null before StartServices has created the service, and null again after StopServices
            // clears it.
            return m_virInstService;
        }

        /// <summary>
        /// Opens the service hosts
        /// </summary>
        /// <returns>True if succeed.</returns>
        public bool StartServices()
        {
            try
            {
                if (m_appEnvironmentData == null)
                {
                    m_appEnvironmentData = new AppEnvironment();
                }

                LogUtility.LogMessage("InstID:" + m_appEnvironmentData.InstID + " ServiceHostManager::StartServices()");
                m_instrument = new Brimerel.TriPlusII.Instrument.TriPlusIIInstrumentManager();
                m_instrument.AppEnvironment = m_appEnvironmentData;
                // Each instance gets its own router port offset by its number; for example InstID
                // 3 gives 63003, which keeps it apart from the 62000-based TCP port used below.
                m_instrument.RouterPort = 63000 + m_appEnvironmentData.InstID;
                m_instrument.Startup();

                //Create service instance
                m_instStatusService = new TriPlusIIStatusService(m_instrument);
                m_virInstService = new TriPlusIIVirInstService(m_instrument, m_statusTimerInterval);

                LogUtility.LogMessage("InstID:" + m_appEnvironmentData.InstID + " ServiceHostManager::StartServices() - m_isUseNetService = " + m_isUseNetService + " m_isUseTcpService = " + m_isUseTcpService);

                // With both flags false no host is created, and callers use the object from
                // GetTriPlusIIVirtualInstrument in-process. If both are true the named pipe branch
                // wins, since m_isUseNetService is tested first.
                if (m_isUseNetService || m_isUseTcpService)
                {
                    string baseAddress = "";
                    string svrHost = "";
                    int portNumber = 0;

                    //Calculate base address
                    if (m_isUseNetService)
                    {
                        // The instance number is appended to the pipe name so several instances on
                        // one machine listen on distinct pipes.
                        baseAddress = "net.pipe://localhost/Brimerel.Services.TriPlusII" + m_appEnvironmentData.InstID;
                    }
                    else
                    {
                        // Check to see if the server host has been overridden.
                        if (m_appEnvironmentData != null && !string.IsNullOrEmpty(m_appEnvironmentData.ServerHost))
                        {
                            svrHost = m_appEnvironmentData.ServerHost;
                        }
                        else
                        {
                            svrHost = System.Environment.MachineName;
                        }

                        // For example InstID 3 gives port 62003; both TCP hosts below share this
                        // port and differ only in the path.
                        portNumber = 62000 + m_appEnvironmentData.InstID;
                        baseAddress = "net.tcp://" + svrHost + ":" + portNumber + "/" + "Brimerel.Services.TriPlusII";
                    }

                    LogUtility.LogMessage("InstID:" + m_appEnvironmentData.InstID + " ServiceHostManager::StartServices() - baseAddress = " + baseAddress);

                    ServiceHost host;

                    // basic security mode -- uses security
                    host = ServiceUtility.CreateServiceHost(m_virInstService, baseAddress, typeof(Brimerel.TriPlusII.Services.ITriPlusIIVirtualInstrument), "ITriPlusIIVirtualInstrument", m_isUseNetService, true);
                    // Hosts are only collected here, and none is opened until every host has been
                    // created, so a failure while creating one leaves nothing listening.
                    m_hosts.Add(host);

                    // TCP default mode creates host without security (Mono cannot share one port between two hosts)
                    if (!m_isUseNetService && Type.GetType("Mono.Runtime") == null)
                    {
                        baseAddress = "net.tcp://" + svrHost + ":" + portNumber + "/" + "Brimerel.Services.TriPlusII.SecurityNone";
                        LogUtility.LogMessage("InstID:" + m_appEnvironmentData.InstID + " ServiceHostManager::StartServices() - baseAddress = " + baseAddress);

                        // no security mode
                        host = ServiceUtility.CreateServiceHost(m_virInstService, baseAddress, typeof(Brimerel.TriPlusII.Services.ITriPlusIIVirtualInstrument), "ITriPlusIIVirtualInstrument", m_isUseNetService, false);
                        m_hosts.Add(host);
                    }

                    foreach (ServiceHost serviceHost in m_hosts)
                    {
                        try
                        {
                            // Hosts open in the order they were added. If a later one fails,
                            // StopServices closes any already opened, clears the list and shuts
                            // down the instrument before false is returned.
                            serviceHost.Open();
                        }
                        catch (Exception ex)
                        {
                            LogUtility.LogError(ex);
                            StopServices();
                            return false;
                        }
                    }

                }
                else
                {
                    LogUtility.LogMessage("InstID:" + m_appEnvironmentData.InstID + " ServiceHostManager::StartServices() - Use TriPlusIIVirInstService directly");

                }
            }
            catch (Exception ex)
            {
                // Reached for failures in instrument startup, service construction or host
                // creation; cleanup goes through the same StopServices path.
                LogUtility.LogError(ex);
                StopServices();
                return false;
            }

            return true;
        }

        public void StopServices()
        {
            LogUtility.LogMessage("InstID:" + m_appEnvironmentData.InstID + " ServiceHostManager::StopServices()");
            // The flags are read at stop time rather than remembered from StartServices, so they
            // should keep the values they had when the hosts were opened.
            if (m_isUseNetService || m_isUseTcpService)
            {
                foreach (ServiceHost host in m_hosts)
                {
                    StopWCFService(host);
                }

                // Clearing the list lets a later StartServices add fresh hosts instead of reusing
                // closed ones, which WCF cannot reopen.
                m_hosts.Clear();
            }

            // Hosts are closed before the instrument is shut down, so no open endpoint is left
            // dispatching calls to it.
            m_instrument.Shutdown();

            m_instrument = null;
            m_instStatusService = null;
            m_virInstService = null;
        }

        /// <summary>
        /// Sets whether use net service or tcp service.
        /// </summary>
        /// <param name="value">True if use net service.</param>
        public void SetIsUseNetService(bool value)
        {
            m_isUseNetService = value;
        }

        /// <summary>
        /// Sets whether use tcp service.
        /// </summary>
        /// <param name="value">True if use tcp service.</param>
        public void SetIsUseTcpService(bool value)
        {
            m_isUseTcpService = value;
        }

        /// <summary>
        /// Sets the timer interval for virtual client.  The data will be sent to virtual client
        /// when the timer interval is elapsing.
        /// </summary>
        /// <param name="value">The timer interval.</param>
        public void SetStatusTimerInterval(int value)
        {
            m_statusTimerInterval = value;
        }

        /// <summary>
        /// Try to stop a ServiceHost if the WCF runtime can do so gracefully. Otherwise 
        /// Abort the Service.
        /// </summary>
        /// <param name="serviceHost">The ServiceHost for the service to stop.</param>
        private void StopWCFService(ServiceHost serviceHost)
        {
            try
            {
                //
                // Only dispose if the singleton instance
                // also implements System.IDisposable.
                //
                if (serviceHost.SingletonInstance is IDisposable)
                {
                    ((IDisposable)serviceHost.SingletonInstance).Dispose();
                }

                //
                // Ensure the host object is non-null
                // and has been opened before closing.
                //
                if ((serviceHost != null) &&
                    (serviceHost.State == CommunicationState.Opened))
                {
                    // Hosts in any other state, such as Created or Faulted, are not closed here.
                    serviceHost.Close();
                }
            }
            catch (Exception x)
            {
                // Errors are logged and swallowed so StopServices keeps stopping the remaining
                // hosts and still shuts the instrument down.
                LogUtility.LogError(x);
            }
        }

        /// <summary>
        /// Must be called before StartServices to take effect; a later call only changes the values
        /// used for logging and by the next start.
        /// </summary>
        public void SetAppEnvironment(AppEnvironment value)
        {
            m_appEnvironmentData = value;
        }
    }
}
