/*
 * Hosts the print service server: StartService builds a PrintServiceServer, whose constructor logs
 * on, loads the saved printer aliases, publishes to discovery and starts a 24-hour republish
 * timer; the helper then wraps it in a ServiceHost. StopService reverses this in order: it closes
 * the host, then disposes the server.
 */
using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Print;
using Mivotor.Chromeleon.Discovery.Client;
using log4net;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.PrintService.Server
{
    public class PrintServiceHost : IDisposable
    {
        #region -- Private Members --

        private ServiceHost m_Host;
        private PrintServiceServer m_PrintServiceServer;

        private bool m_IsAdditionalTimeRequired = true;
        private readonly object m_LockDelayTime = new object();

        #endregion

        #region -- Public Methods --

        public void StartService()
        {
            m_PrintServiceServer = new PrintServiceServer(DiscoveryAccess.Instance);

            m_Host = PrintServiceHelper.CreatePrintServiceHost(m_PrintServiceServer);
        }

        public void StopService()
        {
            if (m_Host != null)
            {
                // The host is closed before the server is disposed. Disposing the server publishes
                // it to discovery as unregistered.
                m_Host.Close();

                m_PrintServiceServer.Dispose();
                // Clearing m_Host makes a second StopService call do nothing.
                m_Host = null;
            }
        }

        #endregion

        #region -- IDisposable Members --

        public void Dispose()
        {
        }
        #endregion

        public TimeSpan GetStopTimeout()
        {
            // Returns 30 seconds while m_IsAdditionalTimeRequired is true, otherwise zero. The
            // flag is read under m_LockDelayTime.
            lock (m_LockDelayTime)
                return m_IsAdditionalTimeRequired ? new TimeSpan(0, 0, 0, 30) : TimeSpan.Zero;
        }
    }
}
