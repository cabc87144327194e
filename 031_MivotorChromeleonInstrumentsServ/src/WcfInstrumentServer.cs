namespace Mivotor.Chromeleon.Instruments.Server
{
    using Mivotor.Chromeleon.Discovery.Interfaces;
    using Mivotor.Common.Serialization;
    using Mivotor.InstrumentServerInterfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;

    /// <summary>
    /// The WCF component used to implement the service IInstrumentServer
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false)]
    sealed class WcfInstrumentServer : IWcfInstrumentServer
    {
        /// <summary>
        /// Filled once at construction, so GetInstruments returns the snapshot taken then, not
        /// instruments attached later.
        /// </summary>
        private List<ServiceInfo> m_Instruments = new List<ServiceInfo>();

        internal WcfInstrumentServer()
        {
            m_Instruments.AddRange(GetCurrentInstruments());
        }

        /// <summary>
        /// Query for all instruments connected to the computer
        /// </summary>
        internal static IList<ServiceInfo> GetCurrentInstruments()
        {
            // Where is the IIS service running that implements the IWcfInstrumentDxControl service?

            // Note that this would break if we are running https using our own certificates(note that DXHub does provide us with an IIS certificate, so
            //  this breakage would not be experienced over network communications)
            // A better approach would be to ask things at the ICS machine level (see how IWcfDataServerDiscover does it),
            //  but we are trying to evade such duality here
            string machineName = System.Net.Dns.GetHostName();
            // Every instrument is given the same control address, built from this machine's host
            // name.
            System.Uri instrumentControlUri = Mivotor.InstrumentServerInterfaces.Addressing.InstrumentServiceUri(machineName,
                Mivotor.InstrumentServerInterfaces.Addressing.InstrumentBindingVersions.V1,
                Mivotor.Chromeleon.Discovery.Interfaces.Addressing.CertificateVersions.V1);

            // With no real-time kernel status available, an empty list is returned rather than an
            // error.
            if (RealTimeKernelStatus.Instance != null)
            {
                var instrumentsOnThisMachine = RealTimeKernelStatus.Instance.GetInstrumentNames();
                var resultEnum = instrumentsOnThisMachine.Select(name => new ServiceInfo(name, instrumentControlUri.ToString()));
                return resultEnum.ToList();
            }

            return new List<ServiceInfo>();
        }

        /// <summary>
        /// RunningQueues is a server-side variable as all instruments (on the computer) will share the same value in case the server gets
        /// reset.  Save this information to the server status file.
        /// If queues are running and the server is reset, then smart shutdown will result initially in a shutdown since the queues report as not running,
        /// but later smart shutdown will recover and cancel the shutdown.
        /// </summary>
        internal static int RunningQueues
        {
            get { return m_RunningQueues; }
            private set
            {
                // Values below zero are clamped to 0, so an extra decrement cannot make the count
                // negative. Example: with the count at 0, decrementing passes -1, which becomes 0
                // and, being unchanged, writes nothing.
                if (Math.Max(value, 0) != m_RunningQueues)
                {
                    // The first set always differs from the initial -1, so even a reset to 0 leads
                    // to a save.
                    m_RunningQueues = Math.Max(value, 0);

                    if (!InstrumentData.ExecutingUnitTests && !InstrumentAcquisitionInfo.ExecutingUnitTests)
                    {
                        // Saving happens inside the caller's lock, so the file writes are
                        // serialized and reflect the latest count.
                        SaveRunningState();
                    }
                }
            }
        }
        /// <summary>
        /// Callers must use these methods to change the count; the setter itself does no locking.
        /// </summary>
        public static void ResetRunningQueues()
        {
            var lockReq = sm_RunningQueueLock;
            lock(lockReq)
            {
                RunningQueues = 0;
            }
        }

        public static void IncrementRunningQueues()
        {
            var lockReq = sm_RunningQueueLock;
            lock (lockReq)
            {
                RunningQueues++;
            }
        }

        public static void DecrementRunningQueues()
        {
            var lockReq = sm_RunningQueueLock;
            lock (lockReq)
            {
                RunningQueues--;
            }
        }

        /// <summary>
        /// Save the state of the InstrumentServer (only running queues supported)
        /// </summary>
        private static void SaveRunningState()
        {
            // In case someone else holds on to the file, wait 200 ms after each failed attempt, up to 3 attempts in total
            int numTries = 3;
            // Up to three attempts; when all three fail the state is silently left unsaved, after
            // about 600 ms of sleeping.
            for (int i = 0; i < numTries; i++)
            {
                try
                {
                    var writer = new CmDataWriter();
                    // Reads the field directly; this is safe here only because the caller holds
                    // sm_RunningQueueLock.
                    writer.Target.WriteInteger(InstrumentServerProperties.RunningQueuesTag, m_RunningQueues);
                    writer.XmlDocument.Save(InstrumentServerProperties.ServerStatusFilePath);
                }
                catch (Exception)
                {
                    System.Threading.Thread.Sleep(200);
                    continue;
                }

                // not listed as an exception and save succeeded. 
                break;
            }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        IList<ServiceInfo> IWcfInstrumentServer.GetInstruments()
        {
            return m_Instruments;
        }

        public Version Version()
        {
            Version thisVersion = Brimerel.Chromeleon.ProductInfo.Version;
            return thisVersion;
        }

        public int InterfaceVersion()
        {
            // Independent of the IWcfInstrumentDxControl interface version, which is 1.
            return 3;
        }

        /// <summary>
        /// Number of queues running on this instrument
        /// Saved in server_status file
        /// -1 value indicates that it is uninitialized
        /// </summary>
        private static int m_RunningQueues = -1;

        private static readonly object sm_RunningQueueLock = new object();
    }
}
