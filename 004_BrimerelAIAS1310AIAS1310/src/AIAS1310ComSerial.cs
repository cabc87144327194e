/*
 * Sends fixed seven-character frames to the autosampler over a serial line at 9600 baud, 8 data
 * bits, no parity and one stop bit, and reads a seven-character answer back. A lock serializes the
 * requests, and stale input is discarded before each write. The result code tells apart a missing
 * connection, a malformed request, a timeout, a bad answer and any other failure.
 */
using System;
using System.IO.Ports;

namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// Communication with the autosampler over a serial port: each request is a 7-character frame,
    /// answered by a 7-character frame.
    /// </summary>
    public class AIAS1310ComSerial : IAIAS1310Communication
    {
        private const int M_NUM_CHARS_COMMAND = 7;
        private const int M_TIMEOUT_MS = 3000;
        private readonly SerialPort m_Port;
        private readonly object m_Lock = new object();

        public AIAS1310ComSerial(string portName, AIAS1310Driver driver)
        {
            m_Port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
            m_Port.ReadTimeout = M_TIMEOUT_MS;
            m_Port.WriteTimeout = M_TIMEOUT_MS;
        }

        public string Name()
        {
            return m_Port.PortName;
        }

        public bool Close()
        {
            if (m_Port.IsOpen)
            {
                m_Port.Close();
            }
            return true;
        }

        /// <summary>
        /// A port that is missing or already in use makes Open throw, and that becomes false here.
        /// </summary>
        public bool Open()
        {
            try
            {
                m_Port.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsOpen()
        {
            return m_Port.IsOpen;
        }

        public void Flush()
        {
            if (m_Port.IsOpen)
            {
                m_Port.DiscardInBuffer();
            }
        }

        public ECommunicationResult SendReceiveCmd(string cmd, out string sResponse)
        {
            sResponse = string.Empty;
            if (!m_Port.IsOpen)
            {
                return ECommunicationResult.NotConnected;
            }
            if ((cmd == null) || (cmd.Length != M_NUM_CHARS_COMMAND))
            {
                return ECommunicationResult.CorruptRequest;
            }
            lock (m_Lock)
            {
                try
                {
                    // Leftover input, such as a late answer to an earlier request, is discarded so
                    // it is not read as this request's answer.
                    Flush();
                    m_Port.Write(cmd);
                    char[] buffer = new char[M_NUM_CHARS_COMMAND];
                    int count = 0;
                    // Read may return fewer characters than asked, so it is repeated until all
                    // seven have arrived or the three-second read timeout throws.
                    while (count < M_NUM_CHARS_COMMAND)
                    {
                        count += m_Port.Read(buffer, count, M_NUM_CHARS_COMMAND - count);
                    }
                    sResponse = new string(buffer);
                }
                catch (TimeoutException)
                {
                    return ECommunicationResult.Timeout;
                }
                catch (Exception)
                {
                    return ECommunicationResult.UndefinedCommunicationError;
                }
            }
            // Only an answer starting with '#' counts as acknowledged.
            return (sResponse[0] == '#') ? ECommunicationResult.Acknowledged : ECommunicationResult.CorruptResponse;
        }
    }
}
