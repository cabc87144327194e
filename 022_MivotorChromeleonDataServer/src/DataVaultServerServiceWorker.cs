/*
 * Runs the Data Vault Server's start and stop sequence and a background loop that keeps refreshing
 * Discovery publication. StartUp opens every host through the shared ServiceHostController, then
 * starts the Discovery update thread and a separate thread that writes the common settings. The
 * update loop waits on a stop event with growing timeouts and re-registers each host on every
 * pass. Stop signals that event and joins the thread before it closes the hosts. ShutDown only
 * records why the service is closing, and Stop and GetStopTimeout read that reason later.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Data.Common;
using DiscoveryAddressing = Mivotor.Chromeleon.Discovery.Interfaces.Addressing;

namespace Mivotor.Chromeleon.Data.Server
{
    public class DataVaultServerServiceWorker
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(DataVaultServerServiceWorker)));

        private static log4net.ILog Log
        {
            get { return s_Log; }
        }

        /// <summary>
        /// Wait times between Discovery refreshes, stepped through by m_TimeoutIndex: 1 s, then 30
        /// s, five times 60 s, three times 300 s, and from then on 3600 s, because the index stops
        /// at the last slot.
        /// </summary>
        private readonly int[] m_TimeoutTable = new int[] { 1, 30, 60, 60, 60, 60, 60, 300, 300, 300, 60 * 60 };   // Number of seconds
        private ReasonForClosing m_ReasonForClosing;
        private Thread m_UpdateThread;
        private ManualResetEvent m_StopEvent;
        private int m_TimeoutIndex;


        public void StartUp(bool asService, string[] args)
        {
            Log.DebugFormat("[DataVaultServerService] StartUp asService:{0}", asService);

            // Resets the closing reason at each start so that a ShutDown seen earlier does not
            // carry over into the next Stop.
            m_ReasonForClosing = ReasonForClosing.Synchronous;

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // Hosts are opened before the background threads start, so the first Discovery pass
            // already finds them in Hosts.
            ServiceHostController.PublicController.OpenAllHosts(args);

            // Start the background thread for Discovery publishing:
            UpdateThread.Start();

            // Start the background thread to Write the common.cmconfig.xml
            Thread thread = new Thread(UpdateCmConfigXml);
            // This thread is not a background thread and is never joined, so a slow settings write
            // can keep the process alive after Stop.
            thread.Start();

            stopwatch.Stop();
            var time = stopwatch.Elapsed;
            // Only logs the elapsed time: above 25 s it is an error, otherwise a debug entry.
            if (time.TotalSeconds > 25.0)
            {
                Log.ErrorFormat("Data Vault Server Startup time took {0} seconds. Windows Service startup timeout must expire.", stopwatch.Elapsed.TotalSeconds);
            }
            else
            {
                Log.DebugFormat("Data Vault Server Startup time took {0} seconds.", stopwatch.Elapsed.TotalSeconds);
            }
        }

        private static void UpdateCmConfigXml()
        {
            var data = NetworkDataAcquisition.ReadSection(false);
            NetworkDataAcquisition.WriteToCommonSettings(data);
        }

        /// <summary>
        /// The update thread must be signalled and joined before the event is disposed, or the loop
        /// could wait on a disposed handle; both fields are nulled so a later StartUp creates new
        /// ones.
        /// </summary>
        public void Stop()
        {
            if (m_UpdateThread != null)
            {
                StopEvent.Set();
                m_UpdateThread.Join();
                m_UpdateThread = null;
            }
            if (m_StopEvent != null)
            {
                m_StopEvent.Dispose();
                m_StopEvent = null;
            }

            Log.DebugFormat("[DataVaultServerService] OnStop");
            // If ShutDown ran before, WindowsShutdown is kept; any other reason becomes
            // WindowsStopServiceRequest.
            if (m_ReasonForClosing != ReasonForClosing.WindowsShutdown)
            {
                m_ReasonForClosing = ReasonForClosing.WindowsStopServiceRequest;
            }

            Log.DebugFormat("[DataVaultServerService] StopService");
            if (m_ReasonForClosing != ReasonForClosing.WindowsShutdown
                && m_ReasonForClosing != ReasonForClosing.WindowsStopServiceRequest)
            {
                m_ReasonForClosing = ReasonForClosing.Unknown;
            }
            try
            {
                ServiceHostController.PublicController.CloseAllHosts(m_ReasonForClosing);
            }
            catch (Exception e)
            {
                Log.Error("[DataVaultServerService] StopService", e);
                // Close failures are logged here and then rethrown to the caller unchanged.
                throw;
            }
        }

        public void ShutDown()
        {
            Log.DebugFormat("[DataVaultServerService] OnShutdown");
            // Only records the reason; the hosts are closed later by Stop, which keeps this value.
            m_ReasonForClosing = ReasonForClosing.WindowsShutdown;
        }

        /// <summary>
        /// Returns zero during a Windows shutdown. Otherwise it returns the send timeout of the
        /// first allowed publisher setting for this machine, and First throws if that list is
        /// empty.
        /// </summary>
        public TimeSpan GetStopTimeout()
        {
            var requestedTimeSpan = TimeSpan.Zero;
            if (m_ReasonForClosing != ReasonForClosing.WindowsShutdown)
            {
                requestedTimeSpan = DiscoveryAddressing.AllowedConfirmingPublisherSettings(Dns.GetHostName(), DiscoveryAddressing.CertificateVersions.Both).First().Binding.SendTimeout;
            }
            return requestedTimeSpan;
        }

        private void UpdateDiscovery()
        {
            // The stop event sits at index 0, so WaitAny returns 0 only when Stop has signalled
            // it, and WaitHandle.WaitTimeout when the interval ran out.
            var handles = new[] { StopEvent };
            while (true)
            {
                // The current slot is read before the index moves on, so the first wait uses 1 s
                // and not 30 s.
                var timeIndex = m_TimeoutIndex;
                if (m_TimeoutIndex < m_TimeoutTable.Length - 1)
                    ++m_TimeoutIndex;

                // NOTE Exiting loop here
                var result = WaitHandle.WaitAny(handles, TimeSpan.FromSeconds(m_TimeoutTable[timeIndex]));
                if (result == 0)
                    return;

                // In this moment, there could be a different thread running
                // reconfiguring or removing a data source. This has nothing
                // to do with this version of the method since it's all
                // protected and therefore thread safe.
                var hosts = ServiceHostController.PublicController.Hosts.ToArray();
                foreach (var host in hosts)
                {
                    var registered = false;
                    try
                    {
                        // Each pass forces publication from the database, and a
                        // DuplicatePublicationException counts as not registered.
                        registered = ServiceHostController.PublicController.RegisterInDiscovery(host, true);
                    }
                    catch (DuplicatePublicationException)
                    {
                        // this is fine
                    }

                    if (!registered)
                    {
                        // A null publisher means the host suppresses its own publishing, as
                        // Chromeleon6DataSourceServiceHost does when suppressDiscoveryPublishing
                        // is set, so this case is only logged at debug level.
                        if (host.GetPublisher() != null)
                        {
                            s_Log.Warn(string.Format("Latest service host data of [{0}] have not been published.", host));
                        }
                        else
                        {
                            s_Log.Debug(
                            string.Format("Publishing is suppressed to avoid publishing wrong information of {0}. There is a second service host running, that is publishing.", host));
                        }
                    }
                    else
                    {
                        s_Log.Info(string.Format("Latest service host data of [{0}] have been published (incl. Data stored in the database).", host));
                    }
                }
            }
        }

        #region Private Members

        private Thread UpdateThread
        {
            get
            {
                if (m_UpdateThread == null)
                {
                    // Created once and reused until Stop clears it; as a background thread it does
                    // not keep the process alive.
                    m_UpdateThread = new Thread(UpdateDiscovery) { IsBackground = true, Name = "DataDiscoveryUpdate" };
                }
                return m_UpdateThread;
            }
        }

        private ManualResetEvent StopEvent
        {
            get
            {
                if (m_StopEvent == null)
                {
                    // Starts unsignalled, so the update loop keeps running until Stop calls Set.
                    m_StopEvent = new ManualResetEvent(false);
                }
                return m_StopEvent;
            }
        }

        #endregion
    }
}
