/*
 * Runs a background thread that accepts one connection on a listening data socket, collects the
 * received UTF-8 text and cuts out each complete DataNotification element. Each element becomes an
 * HP7890DataPackage whose values are offset-corrected, scaled and time-stamped before being passed
 * to the channel with UpdateDataEx. Start must supply the socket before the thread can read
 * anything, and Stop clears the loop flag and waits for the thread, aborting it if needed. The
 * loop flag, the acquiring flag, the point counter and the first package are shared between the
 * caller's thread and the reader thread. A receive error, a timeout, a closed connection or a
 * parse failure ends the loop, calls NoMoreData, writes audit messages and closes the accepted
 * socket.
 */
using System;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using System.Xml;
using Mivotor.Chromeleon.Symbols;
using GC7890Driver.Properties;

namespace GC7890Driver
{
    /// <summary>
	/// This Class manages the extended reader thread
	/// </summary>
	class SignalReader
	{
		/// <summary>
		/// XML start tag
		/// </summary>
		const string m_DataNotificationStart = "<DataNotification";
		/// <summary>
		/// XML end tag
		/// </summary>
		const string m_DataNotificationEnd = "</DataNotification>";
		/// <summary>
		/// local object to lock stop
		/// </summary>
		private object m_StopLockObject = new object();
		/// <summary>
		/// captured first data package
		/// </summary>
		HP7890DataPackage m_firstDataPackage;
		/// <summary>
		/// extended reader thread
		/// </summary>
		private System.Threading.Thread m_dataReaderThread;
		/// <summary>
		/// flag to stop thread
		/// </summary>
		private bool m_keepgoingDataThread;
		/// <summary>
		/// device channel object
		/// </summary>
		private IChannel m_channel;
        /// <summary>
        /// data socket
        /// </summary>
        private Socket m_DataSocket;
		/// <summary>
		/// offset to add
		/// </summary>
		private double m_offset;
		/// <summary>
		/// timestamp of fist data point
		/// </summary>
		private double? m_FirstTimeStamp;
		/// <summary>
		/// amount of points
		/// </summary>
		private Int64 m_AmountOfDataPoints;
        /// <summary>
        /// valid or invalid data point
        /// </summary>
        private bool m_acquiringData;
        /// <summary>
        /// detector index
        /// </summary>
        private int m_detIdx;

        /// <summary>
        /// Constructor
        /// </summary>        
        internal SignalReader(IChannel channel, int detIdx, double offset)
        {
            m_channel = channel;
            m_detIdx = detIdx;
            m_offset = offset;
            // Until Start sets this flag, ParseDataPackage drops every decoded point.
            m_acquiringData = false;            
        }

		/// <summary>
		/// Starts the extended reader thread
		/// </summary>
		/// <param name="timeStampFirstDataPoint">timestamp of first data point to acquire</param>
		internal void Start(double? timeStampFirstDataPoint, Socket socket)
		{
            // Resetting the counter restarts the time axis, because each point's retention is the
            // first timestamp plus timestep times this count.
            m_AmountOfDataPoints = 0;
			m_FirstTimeStamp = timeStampFirstDataPoint;
			// The thread calls Accept on this socket, so it must be a bound, listening socket.
			m_DataSocket = socket;
            m_acquiringData = true;
			// The thread is started last so that the counter, timestamp and socket are already set
			// when it reads them.
			OpenReaderThread();
		}

		/// <summary>
		/// Stops the extended reader thread
		/// </summary>
		internal void Stop()
		{
			// The lock makes concurrent Stop calls run one after another, so only one caller joins
			// or aborts the thread at a time.
			lock (m_StopLockObject)
			{
				CloseReaderThread();
				m_acquiringData = false;
			}
		}

		/// <summary>
		/// Opens a new data reader thread
		/// </summary>
		private void OpenReaderThread()
		{
			try
			{
				// The flag is set before the thread starts; otherwise the loop could test it while
				// it is still false and exit at once.
				m_keepgoingDataThread = true;
				m_dataReaderThread = new Thread(new ThreadStart(DataReaderThreadBody));
				if (m_dataReaderThread != null)
				{
					// As a background thread it does not keep the process alive at shutdown.
					m_dataReaderThread.IsBackground = true;
                    // For example, detector index 2 gives the name GC_2_DataReaderThread.
                    m_dataReaderThread.Name = string.Format("GC_{0:d}_DataReaderThread", m_detIdx);
					m_dataReaderThread.Priority = ThreadPriority.Normal;
					m_dataReaderThread.Start();
				}
			}
			catch (Exception)
			{
			}
		}


		/// <summary>
		/// Closes the extended reader thread
		/// </summary>
		private void CloseReaderThread()
		{
			try
			{
				if (m_dataReaderThread != null)
				{
					// The loop tests this flag only between receives. A blocked Receive returns or
					// times out within 5 seconds, so the 10-second join normally covers it, but
					// the flag is not tested while Accept is waiting.
					m_keepgoingDataThread = false;
					if (m_dataReaderThread.IsAlive && !m_dataReaderThread.Join(10000))
					{
						System.Diagnostics.Trace.WriteLine("killing data reader thread");
						// Abort is the fallback when the join times out; a second join of up to 10
						// seconds then decides which trace line is written.
						m_dataReaderThread.Abort();
						if (m_dataReaderThread.IsAlive && !m_dataReaderThread.Join(10000))
						{
							System.Diagnostics.Trace.WriteLine("data reader thread didn't stop");
						}
						else
						{
							System.Diagnostics.Trace.WriteLine("data reader thread stopped after killing");
						}
					}
					else
					{
						System.Diagnostics.Trace.WriteLine("data reader thread stopped");
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// extended reader thread implementation
		/// </summary>
		private void DataReaderThreadBody()
		{
            m_channel.AuditMessage(AuditLevel.ServiceAudit, "Create extended reader thread");
			// With no socket, the thread ends without calling NoMoreData.
			if (m_DataSocket == null)
			{
                m_channel.AuditMessage(AuditLevel.ServiceAudit, "No socket for incoming data provided");
				return;
			}
            Socket readerSocket = null;
			try
			{
                // Accept blocks until the instrument connects.
                readerSocket = m_DataSocket.Accept();
				if (readerSocket == null)
				{
                    m_channel.AuditMessage(AuditLevel.ServiceAudit, "Could not connect to data socket");
					return;
				}
				// A Receive that waits 5000 ms without data throws a SocketException. Receive sits
				// outside the inner try, so the outer handler catches it and ends acquisition.
				readerSocket.ReceiveTimeout = 5000;
				int size = readerSocket.ReceiveBufferSize+ 16;
				byte[] byteBuffer = new byte[size];
				int iRecv;
				string sData = string.Empty;
				// accuData carries text between receives, so an element split over several chunks
				// is completed by a later chunk.
				string accuData = string.Empty;

                m_channel.AuditMessage(AuditLevel.ServiceAudit, "Reader thread is ready");
				while (m_keepgoingDataThread)
				{
                    iRecv = readerSocket.Receive(byteBuffer);
					if (iRecv > 0)
					{
						try
						{
							sData = Encoding.UTF8.GetString(byteBuffer, 0, iRecv);
							accuData += sData;
							// Example: for "<DataNotification a>1</DataNotification><DataN", start
							// is 0 and end is 21. size1 = 21 - 0 + 19 = 40, which takes the whole
							// element, and "<DataN" is kept for the next receive.
							int indexStart = accuData.IndexOf(m_DataNotificationStart);
							int indexEnd = accuData.IndexOf(m_DataNotificationEnd);
							while ((indexStart != -1) && (indexEnd != -1))
							{
								int size1 = indexEnd - indexStart + m_DataNotificationEnd.Length;
								string dataPackage = accuData.Substring(indexStart, size1);

								// Everything up to the end tag is removed, including any text in
								// front of the start tag.
								accuData = accuData.Substring(indexEnd + m_DataNotificationEnd.Length);			

								HP7890DataPackage dataPack;
								// Later packages are built from the attributes and start-time node
								// of the stored first package, so they depend on a first package
								// having arrived earlier on this connection.
								if (HP7890DataPackage.IsFirstPackage(dataPackage))
								{
									dataPack = new HP7890DataPackage(dataPackage);
									m_firstDataPackage = dataPack;
								}
								else
									dataPack = new HP7890DataPackage(dataPackage, m_firstDataPackage.AttributesFirstPackage, m_firstDataPackage.StartTimeNode);

								ParseDataPackage(dataPack);

								indexStart = accuData.IndexOf(m_DataNotificationStart);
								indexEnd = accuData.IndexOf(m_DataNotificationEnd);
							}
						}
						catch (SocketException ex)
						{
							// Clearing the flag ends the loop after the 10 ms sleep, and the
							// finally block closes the socket.
							m_keepgoingDataThread = false;
							m_channel.NoMoreData();
							m_channel.AuditMessage(AuditLevel.Abort, DetectorResources.ERR_LostAcquisitionSocket);
                            m_channel.AuditMessage(AuditLevel.ServiceAudit, "reader thread failed(1).");
                            m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.ToString());
                            m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.Message);
							PrintServiceAuditMessage(ex.StackTrace);
						}
						catch (XmlException ex)
						{
							m_keepgoingDataThread = false;
							m_channel.NoMoreData();
							m_channel.AuditMessage(AuditLevel.Abort, DetectorResources.ERR_DecodingDataPackage);
                            m_channel.AuditMessage(AuditLevel.ServiceAudit, "reader thread failed(2).");
                            m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.ToString());
                            m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.Message);
							PrintServiceAuditMessage(ex.StackTrace);
							// The leftover buffer and the last received chunk are written in
							// 500-character pieces to help diagnose the decoding failure.
							PrintServiceAuditMessage(accuData);
							PrintServiceAuditMessage("Last data package received");
							PrintServiceAuditMessage(sData);
						}
						catch (Exception ex)
						{
							m_keepgoingDataThread = false;
							m_channel.NoMoreData();
							m_channel.AuditMessage(AuditLevel.Abort, DetectorResources.ERR_AcqusitionFailed);
                            m_channel.AuditMessage(AuditLevel.ServiceAudit, "reader thread failed(3).");
                            m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.ToString());
                            m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.Message);
							PrintServiceAuditMessage(ex.StackTrace);
						}
					}
					else
					{
						// A Receive result of 0 means the instrument closed the connection.
						m_keepgoingDataThread = false;
						m_channel.NoMoreData();
						m_channel.AuditMessage(AuditLevel.ServiceAudit, "data connection closed by instrument.");
					}
					// The short sleep paces the loop between receives.
					Thread.Sleep(10);
				}
			}
			catch (SocketException ex)
			{
                // This handler is reached when Accept or Receive fails, including a receive
                // timeout.
                m_channel.NoMoreData();
                m_channel.AuditMessage(AuditLevel.Abort, DetectorResources.ERR_LostAcquisitionSocket);
                m_channel.AuditMessage(AuditLevel.ServiceAudit, "reader thread failed(4).");
                m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.ToString());
                m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.Message);
				PrintServiceAuditMessage(ex.StackTrace);
			}
			catch (Exception ex)
			{
                m_channel.NoMoreData();
                m_channel.AuditMessage(AuditLevel.Abort, DetectorResources.ERR_AcqusitionFailed);
                m_channel.AuditMessage(AuditLevel.ServiceAudit, "reader thread failed(5).");
                m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.ToString());
                m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.Message);
				PrintServiceAuditMessage(ex.StackTrace);
			}
			finally
			{
				try
				{
					if (readerSocket != null)
					{
						// The socket is shut down, disconnected and closed in that order. Any
						// exception here is only audited.
						readerSocket.Shutdown(SocketShutdown.Both);
						readerSocket.Disconnect(true);
                        readerSocket.Close();
					}
				}
				catch (Exception ex)
				{
                    m_channel.AuditMessage(AuditLevel.ServiceAudit, "reader thread failed(6).");
                    m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.ToString());
                    m_channel.AuditMessage(AuditLevel.ServiceAudit, ex.Message);
					PrintServiceAuditMessage(ex.StackTrace);
				}
			}
		}

		/// <summary>
		/// Parses one xml data package received from the detector
		/// </summary>
		/// <param name="package">xml data package</param>
		private void ParseDataPackage(HP7890DataPackage package)
		{
			if ((package != null) && (package.DataPackage != null))
			{
				// With no start timestamp given, the time axis starts at 0.
				if (m_FirstTimeStamp == null)
					m_FirstTimeStamp = 0.0;

				double timestep = 0.0;
				double factor = 1;
                if (m_channel.SignalFactorProperty != null)
                {
                    if ((m_channel.SignalFactorProperty.Value != null) && (m_channel.SignalFactorProperty.Value != null))
                    {
                        factor = m_channel.SignalFactorProperty.Value.Value;
                    }
                }
				// The step between points is 1000 / Frequency, so a frequency of 20 gives 50.
				// Without a valid frequency the step stays 0, and every point gets the same
				// retention value.
				if ((package.Frequency != null) && (package.Frequency > 0))
					timestep = 1000.0 / package.Frequency.Value;
				else
                    m_channel.AuditMessage(AuditLevel.Error, DetectorResources.ERR_NoValidDCRValue);

                if (m_acquiringData)
                {
                    // Example: first timestamp 1.0, step 50 and count 3 give retention 151 for the
                    // next point; a raw value of 12 with offset 2 and factor 0.5 gives data 5.
                    DataPointEx[] points = new DataPointEx[package.DataPackage.Length];
                    for (int i = 0; i < package.DataPackage.Length; i++)
                    {
                        points[i] = new DataPointEx(
                            m_FirstTimeStamp.Value + timestep * m_AmountOfDataPoints,
                            (package.DataPackage[i] - m_offset)*factor);
                        // The counter keeps growing across packages, so the time axis stays
                        // continuous from one package to the next.
                        m_AmountOfDataPoints++;
                    }

                    m_channel.UpdateDataEx(points);

                    // Only the last point of each package is traced.
                    System.Diagnostics.Trace.WriteLine("timestamp: " + 
                        points[points.Length - 1].Retention +
                        " value: " + 
                        points[points.Length - 1].Data);
                }
            }
		}	

		/// <summary>
		/// Break large message into 500 byte chunks because the Cm Service can't handled the large text
		/// At least not in one sent
		/// </summary>
		/// <param name="msg">string</param>
		private void PrintServiceAuditMessage(string msg)
		{
			// Null or empty messages are not sent.
			if (!string.IsNullOrEmpty(msg))
			{
				// Example: a 1234-character message is sent as pieces of 500, 500 and 234
				// characters.
				while (msg.Length > 500)
				{
					string msg2 = msg.Substring(0, 500);
                    m_channel.AuditMessage(AuditLevel.ServiceAudit, msg2);
					msg = msg.Substring(500);
				}
                m_channel.AuditMessage(AuditLevel.ServiceAudit, msg);
			}
		}

	}
}
