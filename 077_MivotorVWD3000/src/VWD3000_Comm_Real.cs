/*
 * Runs a line-based command exchange with the detector over a USB/TCP link, and also handles
 * firmware download. Connect opens the link and starts two background loops. The writer loop keeps
 * draining the main object's send queue. The reader loop pulls length-prefixed frames and hands
 * them to ProcessFrame. SendImpl writes a newline-terminated command, then waits up to 20 s on
 * m_pingPong until ProcessFrame sees a reply containing m_lastId. Most failures call
 * Cleanup(true), which stops both loops, closes the link and tells the driver to disconnect.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Reflection;

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDKWrapper;
using Mivotor.VWD3000.Properties;

namespace Mivotor.VWD3000
{
    internal class VWD3000_Comm_Real : IVWD3000_Comm
    {
        #region IVWD3000_Comm Members
        /// <summary>
        /// Attach creates the running-channel list, so it must come before StartChannel or
        /// StopChannel. Calling Attach again discards any channels already tracked.
        /// </summary>
        public void Attach(Driver drv)
        {
            this.m_driver     = drv;
            m_runningChannels = new ArrayList();
        }

        public void Detach()
		{}

        public void Connect()
        {
            try
            {
				m_lastId = "";
				// The event starts unsignaled. SendImpl resets it before each write, and
				// ProcessFrame sets it when a matching reply arrives.
				m_pingPong = new AutoResetEvent(false);
               
                MUsbTcpDeviceId devId = new MUsbTcpDeviceId();
                devId.SetProduct            ("VWD-3000");
                // The unit is picked by the configured USB address, and PerformDownload builds the
                // same id.
                devId.SetAddress2(this.Driver.Cfg.UsbAddress);
                
                m_comm = new MUsbTcpComm();
                m_reader = new VWDReader(this);
                // Both threads are only created here. They start after Open and SelectNormCfg
                // succeed, so the reader never polls a link that isn't open yet.
                m_readerThread = new Thread(new ThreadStart(m_reader.FrameReadThread));
                m_readerThread.Name = "VWD3000.Driver.VWD3000_Comm_Real.ReaderThread";

                m_writer = new VWDWriter(this);
                m_writerThread = new Thread(new ThreadStart(m_writer.FrameSendThread));
                m_writerThread.Name = "VWD3000.Driver.VWD3000_Comm_Real.WriterThread";

				m_comm.Open(devId);
				
				try
				{
					m_comm.SelectNormCfg();
					m_readerThread.Start();
					m_writerThread.Start();
				}
				catch (System.Runtime.InteropServices.SEHException ex)
				{
					// when connect fails we don't want to keep trying to connect
					m_driver.Main.Device.AuditMessage(AuditLevel.Error, Resources.cannot_talk_to_firmware);
					// An audit entry is written first, then Cleanup(true) stops the loops, closes
					// the link and signals the DDK before the exception is rethrown.
					Cleanup(true);
					throw;
				}
				catch (Exception ex)
				{
					// when connect fails we don't want to keep trying to connect
					m_driver.Main.Device.AuditMessage(AuditLevel.Error, Resources.cannot_talk_to_firmware);
					Cleanup(true);
					throw;
				}
			}
			catch (System.Runtime.InteropServices.SEHException ex)
			{
				Cleanup(true);
				throw;
			}
			catch (Exception ex)
			{
				Cleanup(true);
				throw;
			}
        }

		/// <summary>
		/// The writer is stopped first. Setting m_pingPong releases a send that may be blocked in
		/// its 20 s wait. Nulling it makes later SendImpl calls skip both the reset and the wait.
		/// </summary>
		public void Disconnect()
        {
			try
			{
				Trace.WriteLine("stopping writer thread");
				m_writer.Stop();
				m_pingPong.Set();
				m_pingPong = null;
				// Each thread gets 10 s to leave its loop on its own. Only after that is it
				// aborted and given another 10 s.
				if (!m_writerThread.Join(10000))
				{
					Trace.WriteLine("killing writer thread");
					m_writerThread.Abort();
					if (!m_writerThread.Join(10000))
						Trace.WriteLine("write thread didn't stop");
					else
						Trace.WriteLine("write thread stopped after killing");
				}
				else
					Trace.WriteLine("write thread stopped");

				Trace.WriteLine("stopping reader thread");
				m_reader.Stop();
				if (!m_readerThread.Join(10000))
				{
					Trace.WriteLine("killing reader thread");
					m_readerThread.Abort();
					if (!m_readerThread.Join(10000))
						Trace.WriteLine("reader thread didn't stop");
					else
						Trace.WriteLine("reader thread stopped after killing");
				}
				else
					Trace.WriteLine("reader thread stopped");
			}
			catch (System.Runtime.InteropServices.SEHException ex)
			{
				Cleanup(true);
				throw;
			}
			catch (Exception ex)
			{
				Cleanup(true);
				throw;
			}
			finally
			{
				// This runs on every path and closes the link without signalling the DDK. On the
				// error path Cleanup(true) has already run before it.
				Cleanup(false);
			}
		}

		/// <summary>
		/// Cleanup only clears the loop flags and does not join the threads, so each loop exits at
		/// its next check. With signalToDDK the driver is told no more data follows, and the DDK
		/// disconnects.
		/// </summary>
		internal void Cleanup(bool signalToDDK)
		{
			if (m_writer != null)
				m_writer.Stop();
			if (m_reader != null)
				m_reader.Stop();
			if (m_comm != null)
				m_comm.Close();
			m_pingPong = null;
			m_lastId = null;
			if (signalToDDK)
			{
				this.Driver.NoMoreData();
				this.Driver.DDK.Disconnect();
			}
		}

        /// <summary>
        /// Every Send overload records the id first, so that ProcessFrame can match the reply and
        /// release the wait in SendImpl.
        /// </summary>
        public void Send(string id)
		{
			m_lastId = id;
            SendImpl(id);
		}

        public void Send(string id, int value)
		{
			m_lastId = id;
            SendImpl(id + "=" + value);
		}

        /// <summary>
        /// A null or empty value sends the bare id. A value starting with '?' is appended directly,
        /// so "ABC" with "?1" becomes "ABC?1". Any other value gives "ABC=5".
        /// </summary>
        public void Send(string id, string value)
		{
			m_lastId = id;
			if (string.IsNullOrEmpty(value))
				SendImpl(id);
			else if (value.StartsWith("?"))
				SendImpl(id + value);
			else
				SendImpl(id + "=" + value);
		}

		/// <summary>
		/// Only the first channel of a run records the retention offset and sends Run then Sync.
		/// During autozero or a scan an error is audited instead, yet the channel is still added to
		/// the list.
		/// </summary>
		public void StartChannel(RetentionTime retentionTime, object channel)
		{
			if (m_runningChannels.Count == 0)
			{
				m_retentionTimeOffset = retentionTime;

				if (this.Driver.Main.AZInProgress)
					this.Driver.Main.Device.AuditMessage(AuditLevel.Error, Resources.Acq_while_Autozero);
				else if (this.Driver.Main.ScanInProgress)
					this.Driver.Main.Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
				else
				{
					this.Driver.Main.TaskSend("Run");
					this.Driver.Main.TaskSend("Sync");
				}
			}

			m_runningChannels.Add(channel);
		}

		/// <summary>
		/// Removing a channel that isn't in the list does nothing. If the count is then zero, for
		/// example because the list was already empty, Stop is sent again.
		/// </summary>
		public void StopChannel(object channel)
		{
			m_runningChannels.Remove(channel);
			if (m_runningChannels.Count == 0)
			{
				this.Driver.Main.Device.DelayTermination = true;
				this.Driver.Main.TaskSend("Stop");
			}
		}
        
		/// <summary>
		/// The file name is resolved against the folder of the executing assembly; the default is
		/// VWD3000.HEX. The method returns without any message when the file's Product tag differs.
		/// Errors are audited and cleaned up but never rethrown.
		/// </summary>
		public void PerformDownload(string filename)
        {
			if (string.IsNullOrEmpty(filename))
				filename = "VWD3000.HEX";

			string exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			filename = Path.Combine(exeFolder, filename);
			
			try
			{
                using (MScanSRecHexFile srec = new MScanSRecHexFile())
                {
					string product;
					string version;
                    OpenHexFile(filename, srec, out product, out version);

					if (product != "VWD-3000")
					    return;
					
                    MUsbTcpDeviceId devId = new MUsbTcpDeviceId();
                    devId.SetProduct("VWD-3000");
                    devId.SetAddress2(this.Driver.Cfg.UsbAddress);

                    // This first pass only switches the unit into its boot configuration and waits
                    // 3 s. Its failures are ignored because the unit may already be in the boot
                    // loader.
                    try
                    {
                        if (m_comm == null)
                            m_comm = new MUsbTcpComm();
                        if (m_comm.IsOpen())
                        {
                            // If a normal session holds the link, both loops are stopped and the
                            // DDK is signalled before the link is reused.
                            this.Disconnect();
                            this.Cleanup(true);
                        }
                        m_comm.Open(devId);
                        m_comm.SelectBootCfg();
						Thread.Sleep(3000);
						m_comm.Close();
                    }
					catch (System.Runtime.InteropServices.SEHException ex)
					{
						// most likely still in Boot bootloader.  Fall through to finish the job
					}
					catch (Exception ex)
                    {
                        // most likely still in Boot bootloader.  Fall through to finish the job
                    }
					
                    // calling SelectBootCfg after a timeout (above) is not guaranteed
					// to work because the VWD may still be retrying to talk to the
					// USB device.
                    m_comm.Open(devId);
                    m_comm.SelectBootCfg();
                    this.Driver.Main.Device.AuditMessage(AuditLevel.Information
                        , Resources.Starting_firmware_download);
                    // The second open must succeed. Any exception from here on jumps to the outer
                    // handlers.
                    m_comm.doDownload(srec);
                    m_comm.Close();
                    this.Driver.Main.Device.AuditMessage(AuditLevel.Information
                        , Resources.Firmware_download_complete);
					// This blocks the calling thread for 30 s before the final audit message.
					System.Threading.Thread.Sleep(30000);
					this.Driver.Main.Device.AuditMessage(AuditLevel.Information
						, Resources.Firmware_download_completed);
                }
            }
			catch (System.Runtime.InteropServices.SEHException ex)
			{
				this.Driver.Main.Device.AuditMessage(AuditLevel.Warning, ex.Message);
				this.Driver.Main.Device.AuditMessage(AuditLevel.Debug, ex.StackTrace);
				this.Cleanup(true);
			}
			catch (Exception ex)
			{
				this.Driver.Main.Device.AuditMessage(AuditLevel.Warning, ex.Message);
				this.Driver.Main.Device.AuditMessage(AuditLevel.Debug, ex.StackTrace);
				this.Cleanup(true);
			}
		}

        /// <summary>
        /// Only the Version tag is returned, or "" when it is missing. Unlike PerformDownload, the
        /// file name is used as given.
        /// </summary>
        public string FirmwareVersionHexFile(string filename )
        {
            using (MScanSRecHexFile srec = new MScanSRecHexFile())
            {
                string product;
                string version;
                OpenHexFile(filename, srec, out product, out version);
                return version;
            }
        }
        #endregion

        #region internal methods
        /// <summary>
        /// The event is reset before writing so that an earlier reply cannot satisfy this wait. A
        /// short write throws EndOfStreamException, which leads to Cleanup(true) and a rethrow.
        /// </summary>
        internal void SendImpl(string text)
        {
			try
			{
				if (m_pingPong != null)
					m_pingPong.Reset();

				Trace.WriteLine("(" + DateTime.Now.Ticks + ") Send: " + text);
				text = text + "\n";
				{
					char[] chars = text.ToCharArray();
					byte[] bytes = new byte[chars.GetLength(0)];
					uint count = 0;
					// Each char is cast to one byte, keeping only its low 8 bits. "AB=1" plus the
					// newline gives 5 bytes.
					foreach (char ch in chars)
						bytes[count++] = (byte)ch;

					uint bytesWritten = 0;
					m_comm.Write(bytes, (uint)bytes.GetLength(0), ref bytesWritten);
					if (bytesWritten != bytes.GetLength(0))
						throw new EndOfStreamException(Resources.eos_send_couldNotWriteAllBytes);

					// A timeout is only traced, and the caller continues as if the reply had
					// arrived.
					if (m_pingPong != null && !m_pingPong.WaitOne(20000, false))
						Trace.WriteLine("Send: pingPong timeout for " + text);
				}
			}
			catch (System.Runtime.InteropServices.SEHException ex)
			{
				Cleanup(true);
				throw;
			}
			catch (Exception ex)
			{
				Cleanup(true);
				throw;
			}
        }

        /// <summary>
        /// Frames whose first byte is 'R' go to binary handling with the run's start offset. All
        /// other frames are decoded one byte per char as text.
        /// </summary>
        internal void ProcessFrame(byte[] bytesR)
        {
            try
            {
                if (bytesR[0] == 'R')
                {
					RetentionTime rt = null;
					int offset = 0;
					if (this.m_retentionTimeOffset != null)
						rt = this.m_retentionTimeOffset;
					if (rt != null)
						offset = rt.HundredthSeconds;
                    // With no recorded start the offset is 0. A start of 150 hundredths is passed
                    // on as 1500.
                    this.Driver.OnBinaryModeResponse(bytesR, offset * 10);
				}
                else
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder(bytesR.GetLength(0));
                    foreach (byte by in bytesR)
                        builder.Append((char)by);

					string txt = builder.ToString();
					// Any reply containing the last sent id wakes the sender waiting in SendImpl.
					if (txt.Contains(m_lastId))
						m_pingPong.Set();

					Trace.WriteLine("(" + DateTime.Now.Ticks + ") Recv: " + txt.Trim());
					this.Driver.OnTextModeResponse(txt);

				}
			}
			catch (ConfigurationErrorException ex)
			{
				// Configuration and not-supported errors are rethrown to the reader loop, which
				// then stops and cleans up. Every other exception is only audited, so the loop
				// keeps reading.
				throw;
			}
			catch (NotSupportedException ex)
			{
				throw;
			}
            catch (System.Runtime.InteropServices.SEHException ex)
            {
				// NOTE: the VWD driver is featured as a detect option and unless
				// the VWD is connected will periodically get this exception when
				// something fails. Treat this exception as non-fatal and report it
				// in the audit trail
				Driver.Main.Device.AuditMessage(AuditLevel.Error, ex.Message);
                Driver.Main.Device.AuditMessage(AuditLevel.Debug,
                    Resources.SEHException_ProcessFrame + ex.StackTrace);
            }
            catch (Exception ex)
            {
				// NOTE: the VWD driver is featured as a detect option and unless
				// the VWD is connected will periodically get this exception when
				// something fails. Treat this exception as non-fatal and report it
				// in the audit trail
				Driver.Main.Device.AuditMessage(AuditLevel.Error, ex.Message);
                Driver.Main.Device.AuditMessage(AuditLevel.Debug,
					Resources.Exception_ProcessFrame + ex.StackTrace);
			}
        }

        /// <summary>
        /// The tags are scanned until ScanNextTag returns false, and a later Product or Version tag
        /// overwrites an earlier one. Both outputs stay "" if a tag is missing or ScanFirstTag
        /// fails.
        /// </summary>
        internal static void OpenHexFile(string filename, MScanSRecHexFile srec,
            out string product, out string version)
        {
            srec.rewind(filename);
            product = "";
            version = "";
            if (srec.ScanFirstTag())
            {
                string tag = "";
                string value = "";
                while (srec.ScanNextTag(ref tag, ref value))
                {
                    if (tag == "Product") product = value;
                    if (tag == "Version") version = value;
                }
            }
        }

        internal Driver     Driver
        {
            get {return this.m_driver;}
        }

        internal MUsbTcpComm Comm
        {
            get {return this.m_comm;}
        }
        #endregion

        #region data members
        private Driver              m_driver;
        private VWDReader		    m_reader;
        private Thread              m_readerThread;
        private VWDWriter       	m_writer;
        private Thread              m_writerThread;
        private MUsbTcpComm         m_comm;
        /// <summary>
        /// Holds the channels currently acquiring. Run is sent when the count goes from 0 to 1, and
        /// Stop when it returns to 0.
        /// </summary>
        private ArrayList           m_runningChannels;
        /// <summary>
        /// Set by the first StartChannel of a run and kept after the run stops, until the next
        /// first channel replaces it.
        /// </summary>
        private RetentionTime       m_retentionTimeOffset;
		/// <summary>
		/// The id the reply is matched against. It is overwritten by each Send.
		/// </summary>
		private string				m_lastId;
		/// <summary>
		/// Shared between SendImpl on the sending thread and ProcessFrame on the reader thread.
		/// </summary>
		private AutoResetEvent		m_pingPong;
        #endregion

        #region internal Classes
        /// <summary>
        /// About every 10 ms the loop asks the main object to process its send queue, until Stop
        /// clears the flag. Any exception is audited and ends the loop through Stop and
        /// Cleanup(true).
        /// </summary>
        internal class VWDWriter
        {
            private bool m_keepgoing;
            private VWD3000_Comm_Real m_comm;
            public VWDWriter(VWD3000_Comm_Real comm)
            {
                m_comm     = comm;
                m_keepgoing = true;
            }

            public void Stop()
            {
                m_keepgoing = false;
            }

            public void FrameSendThread()
            {
                while (m_keepgoing)
                {
                    try
                    {
                        m_comm.Driver.Main.ProcessSendQueue();
                        Thread.Sleep(10);
                    }
                    catch (System.Runtime.InteropServices.SEHException ex)
                    {
                        m_comm.Driver.Main.Device.AuditMessage(AuditLevel.Error, ex.Message);
                        m_comm.Driver.Main.Device.AuditMessage(AuditLevel.Debug,
                            Resources.SEHException_writer_thread + ex.StackTrace);
                        Stop();
                        m_comm.Cleanup(true);
                    }
                    catch (Exception ex)
                    {
                        m_comm.Driver.Main.Device.AuditMessage(AuditLevel.Error, ex.Message);
                        m_comm.Driver.Main.Device.AuditMessage(AuditLevel.Debug,
                            Resources.Exception_writer_thread + ex.StackTrace);
                        Stop();
                        m_comm.Cleanup(true);
                    }
                }
            }
        }

        /// <summary>
        /// Reads frames made of one length byte n, which allows 0 to 255, followed by n payload
        /// bytes.
        /// </summary>
        internal class VWDReader
        {
            private bool m_keepgoing;
            private VWD3000_Comm_Real m_comm;
            public VWDReader(VWD3000_Comm_Real comm)
			{
				m_comm		= comm;
				m_keepgoing = true;
			}

			public void Stop()
			{
				m_keepgoing = false;
			}

			public void FrameReadThread()
			{
                while (m_keepgoing)
				{
					try
					{
						bool retryRead = false;
						do
						{
							retryRead = false;
							uint bytesRead  = 0;
							byte[] oneByte= new byte[1];
							// If the length byte arrives, the payload is read. A complete frame is
							// processed and the loop reads again at once to drain queued frames.
							// An incomplete payload is dropped.
							m_comm.Comm.Read(oneByte, 1, ref bytesRead);
							if (bytesRead == 1)
							{
								byte   n     = oneByte[0];
								uint   countRead = 0;
								byte[] bytesR    = new byte[n];
								m_comm.Comm.Read(bytesR, n, ref countRead);
								if (countRead == n)
								{
									m_comm.ProcessFrame(bytesR);
									retryRead = true;
								}
							}
						} while (retryRead);
						// When WaitForIO(10) returns false, WarnNoResponse(90000) and
						// DisconnectNoResponse(300000) are called. An SEHException from the
						// warning is only audited and does not end the loop.
						if (!m_comm.Comm.WaitForIO(10))
						{
							try
							{
								m_comm.Comm.WarnNoResponse(90000);
							}
							catch (System.Runtime.InteropServices.SEHException ex)
							{
								m_comm.Driver.Main.Device.AuditMessage(AuditLevel.Message, ex.Message);
							}
							m_comm.Comm.DisconnectNoResponse(5 * 60 * 1000);
						}
					}
					catch (ConfigurationErrorException ex)
					{
						// Config and not-supported errors rethrown by ProcessFrame end the loop
						// and tear down the connection.
						Stop();
						m_comm.Cleanup(true);
					}
					catch (NotSupportedException ex)
					{
						Stop();
						m_comm.Cleanup(true);
					}
					catch (System.Runtime.InteropServices.SEHException ex)
					{
						System.Runtime.InteropServices.ExternalException eex = ex.InnerException as System.Runtime.InteropServices.ExternalException;
						if (eex != null && eex.ErrorCode == 234)
						{ // system detached device
							// In this case the loop keeps running without Cleanup, and the message
							// is audited at Message level instead of Error.
							m_comm.Driver.Main.Device.AuditMessage(AuditLevel.Message, ex.Message);
						}
						else
						{
							m_comm.Driver.Main.Device.AuditMessage(AuditLevel.Error, ex.Message);
							m_comm.Driver.Main.Device.AuditMessage(AuditLevel.Debug, Resources.SEHException_reader_thread + ex.StackTrace);
							Stop();
							m_comm.Cleanup(true);
						}
					}
					catch (Exception ex)
					{
						m_comm.Driver.Main.Device.AuditMessage(AuditLevel.Error, ex.Message);
						m_comm.Driver.Main.Device.AuditMessage(AuditLevel.Debug, Resources.Exception_reader_thread + ex.StackTrace);
						Stop();
						m_comm.Cleanup(true);
					}
				}
			}
        }
        #endregion
    }

}
