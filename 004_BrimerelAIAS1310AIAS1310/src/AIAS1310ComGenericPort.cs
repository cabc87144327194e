/*
 * Talks to the autosampler through a port that the host lends on behalf of another driver. Open
 * asks the host for the port by name, IsOpen and GcIsRunning look through to the borrowed port,
 * and each command is one SendReceive round trip with a three-second limit. Close only forgets the
 * port reference, so a later Open must ask the host again.
 */
using System;
using Mivotor.Chromeleon.DDK;

namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// Communication with the autosampler through a generic port that another driver (the GC the
    /// sampler is attached to) lends through the host.
    /// </summary>
    public class AIAS1310ComGenericPort : IAIAS1310Communication
    {
        private const int M_TIMEOUT_MS = 3000;
        private readonly string m_PortName;
        private readonly IDDK m_DDK;
        private readonly AIAS1310Driver m_Driver;
        private IGenericPort_User m_Port;

        public AIAS1310ComGenericPort(string portName, IDDK ddk, AIAS1310Driver driver)
        {
            m_PortName = portName;
            m_DDK = ddk;
            m_Driver = driver;
        }

        /// <summary>
        /// True while the GC that lends the port runs.
        /// </summary>
        public bool GcIsRunning
        {
            get { return (m_Port != null) && m_Port.ProviderIsRunning; }
        }

        public string Name()
        {
            return m_PortName;
        }

        public bool Close()
        {
            m_Port = null;
            return true;
        }

        public bool Open()
        {
            IGenericPortHost host = m_DDK as IGenericPortHost;
            // When the DDK does not act as a generic port host, the port stays null and Open
            // returns false.
            m_Port = (host != null) ? host.GetGenericPort(m_Driver, m_PortName) : null;
            return IsOpen();
        }

        public bool IsOpen()
        {
            return (m_Port != null) && m_Port.IsOpen;
        }

        public void Flush()
        {
        }

        public ECommunicationResult SendReceiveCmd(string cmd, out string sResponse)
        {
            bool bTimedOut;
            return SendReceiveCmd(cmd, out sResponse, out bTimedOut);
        }

        public ECommunicationResult SendReceiveCmd(string cmd, out string sResponse, out bool bTimedOut)
        {
            sResponse = string.Empty;
            bTimedOut = false;
            if (!IsOpen())
            {
                return ECommunicationResult.NotConnected;
            }
            // Any false from the borrowed port is reported as a timeout, and the answer is passed
            // on without the '#' check the serial class makes.
            if (!m_Port.SendReceive(cmd, out sResponse, M_TIMEOUT_MS))
            {
                bTimedOut = true;
                return ECommunicationResult.Timeout;
            }
            return ECommunicationResult.Acknowledged;
        }
    }
}
