/*
 * Connects Chromeleon to an AIAS1310 instrument over a simulated, serial or generic port chosen
 * from the configuration XML, and answers two SendReceive queries. The constructor loads a default
 * configuration. Init then parses the current configuration string and creates and initialises the
 * device. Connect builds m_Comm, opens it and, for real ports, sends a start command before
 * telling the device it is connected. When a generic port fails to open or to acknowledge, a
 * background retry thread takes over while the device is marked as pretend-connected; Disconnect,
 * OnRevoked and that thread share m_Comm, m_IsRetryingToConnect and the run flag, and the
 * disconnect paths close the port through DisconnectCom.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Globalization;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Brimerel.AIAS1310.AIAS1310.Utils;

namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// AIAS1310 driverspecifier, for Chromeleon Program File .
    /// </summary>
    [DriverID("Brimerel.Brimerel.AIAS1310")]
    public class AIAS1310Driver : IDriver, IDriverSendReceive, IPortUsingDriver
    {
        /// <summary>
        /// Separator char
        /// </summary>
        private const char Separator = '#';

        #region Fields

        /// <summary>
        /// CM DDK object
        /// </summary>
        public IDDK m_DDK = null;

        /// <summary>
        /// the AIAS1310 Device 
        /// </summary>
        private AIAS1310Device m_AIAS1310Device;

        /// <summary>
        /// the Driver Config object
        /// </summary>
        public AsConfigEx m_Config;

        /// <summary>
        /// driver configuration string
        /// </summary>
        string m_sConfiguration;

        /// <summary>
        /// communication object 
        /// </summary>
        private IAIAS1310Communication m_Comm;

        /// <summary>
        /// thread to retry connect
        /// </summary>
        private Thread m_ThreadRetryConnect;

        /// <summary>
        /// status if the driver is trying to retry connect
        /// </summary>
        private bool m_IsRetryingToConnect;

        /// <summary>
        /// flag if the ThreadRetry should be terminated
        /// </summary>
        private bool m_FlagRunThreadThreadProcessRetryConnect;

        /// <summary>
        /// The Tracer instance.
        /// </summary>
        private readonly TracerSingleton m_Tracer;

        #endregion Fields

        #region create/takedown

        /// <summary>
        /// AIAS1310Driver Driver constructor
        /// </summary>
        public AIAS1310Driver()
        {
            Stream stream = null;
            try
            {
                m_Tracer = TracerSingleton.Instance;

                // If the name matches no embedded resource, the call returns null and the
                // StreamReader constructor throws; that error is traced and rethrown, so the
                // driver cannot be constructed.
                stream = this.GetType().Assembly.GetManifestResourceStream("Brimerel.AIAS1310.AIAS1310.DefaultConfiguration.xml");
                using (StreamReader reader = new StreamReader(stream))
                {
                    m_sConfiguration = reader.ReadToEnd();
                }
                // This parsed default is replaced in Init, which parses m_sConfiguration again
                // after Chromeleon may have set it through the Configuration property.
                m_Config = new AsConfigEx(m_sConfiguration);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                throw;
            }
            finally
            {
                // Closes the stream in every outcome, including when the StreamReader was never
                // created.
                if (stream != null)
                {
                    stream.Close();
                }
            }
        } // constructor AIAS1310Driver

        #endregion create/takedown

        #region IDriver Members

        /// <summary>
        /// Create driver preset string.
        /// </summary>
        string IDriver.Configuration
        {
            get { return m_sConfiguration; }
            set
            {
                // The setter only stores the string; it is parsed into m_Config in Init, so a
                // value set after Init does not change the running configuration.
                m_sConfiguration = value;
            }
        } // property Driver.Configuration 

        /// <summary>
        /// Connect driver to instrument/device
        /// </summary>
        void IDriver.Connect()
        {
            // These flags record which kind of real port was created; both stay false in
            // simulation mode, which sends no start command and goes straight to the connected
            // path once the port opens.
            bool bSerialPort = false;
            bool bGenericPort = false;

            try
            {
                // dump file
                if (m_Config.DebugMode)
                {
                    // The dump file opened here is closed again in Disconnect or
                    // DisconnectAfterConnectionError, which also check debug mode.
                    m_Tracer.CreateDumpFile(); 
                }

                // port creation
                if (m_Config.SimulationMode)
                {
                    // The simulated port is named "simulated", the name
                    // OnSendReceiveGetDeviceParameters matches when deciding to reuse this
                    // connection.
                    m_Comm = new AIAS1310ComSimulation("simulated", m_Config.MaxSamplePosition);
                }
                else
                {
                    // Port type is compared case-sensitively, so only "generic" and "serial" are
                    // accepted and anything else throws; the configured port name is lowercased
                    // before comparing, so "<None>" in any casing counts as no port.
                    if (string.Equals(m_Config.PortType, "generic", StringComparison.InvariantCulture))
                    {
                        // generic port
                        if (string.Equals(m_Config.ExternalGenericPort.ToLower(), "<none>", StringComparison.InvariantCulture) ||
                            string.IsNullOrEmpty(m_Config.ExternalGenericPort))
                        {
                            throw new Exception(Properties.ErrorMessages.ERR_COM_PORT_NONE_OR_EMPTY);
                        }
                        else
                        {
                            m_Comm = new AIAS1310ComGenericPort(m_Config.ExternalGenericPort, m_DDK, this);
                            bGenericPort = true;
                        }
                    }
                    else if (string.Equals(m_Config.PortType, "serial", StringComparison.InvariantCulture))
                    {
                        // serial port
                        if (string.Equals(m_Config.COMPortName.ToLower(), "<none>", StringComparison.InvariantCulture) ||
                            string.IsNullOrEmpty(m_Config.COMPortName))
                        {
                            throw new Exception(Properties.ErrorMessages.ERR_COM_PORT_NONE_OR_EMPTY);
                        }
                        else
                        {
                            m_Comm = new AIAS1310ComSerial(m_Config.COMPortName, this);
                            bSerialPort = true;
                        }
                    }
                    else
                    {
                        throw new Exception(Properties.ErrorMessages.ERR_PORT_TYPE);
                    }
                }
                // open port
                bool bOpen = m_Comm.Open();
                // A true result is checked again through IsOpen, and a mismatch is treated as an
                // open failure.
                if (bOpen) // port can be opened
                {
                    if (!(m_Comm.IsOpen()))
                    {
                        throw new Exception(Properties.ErrorMessages.ERR_OPEN_CONNECTION + m_Comm.Name());
                    }

                    if (bGenericPort)
                    {
                        // For a generic port the device's GcType symbol property is updated to 1
                        // before the start command is sent.
                        m_AIAS1310Device.GetSymbolTable().GcType.Property.Update(1);
                        
                        // start connection
                        string sResponse;
                        bool bTimedOut;
                        AIAS1310ComGenericPort genPort = m_Comm as AIAS1310ComGenericPort;
                        // The generic overload also reports whether the command timed out, which
                        // sets how many attempts the retry thread makes: one if it timed out, ten
                        // otherwise.
                        ECommunicationResult lResult = genPort.SendReceiveCmd("#980000", out sResponse, out bTimedOut);
                        if (lResult != ECommunicationResult.Acknowledged)
                        {
                            m_AIAS1310Device.m_IDevice.AuditMessage(AuditLevel.Warning, Brimerel.AIAS1310.AIAS1310.Properties.Resources.MSG_COMMUNICATION_RETRY);
                            // Returning here bypasses the catch block, so m_Comm stays assigned
                            // and RetryConnect reopens this same port; Connect completes without
                            // error while the thread keeps trying.
                            this.ThreadProcessRetryConnectStart(bTimedOut); // try again  to connect
                            return; // don't treat it as error
                        }
                    }
                    else if (bSerialPort)
                    {
                        // start connection
                        string sResponse;
                        // A serial port that does not acknowledge the start command fails Connect
                        // at once; only generic ports are retried.
                        ECommunicationResult lResult = m_Comm.SendReceiveCmd("#980000", out sResponse);
                        if (lResult != ECommunicationResult.Acknowledged)
                        {
                            throw new Exception(Properties.ErrorMessages.ERR_CONNECT_FAILED);
                        }
                    }
                    
                    // connected
                    m_AIAS1310Device.m_IDevice.AuditMessage(AuditLevel.Informational, Brimerel.AIAS1310.AIAS1310.Properties.Resources.MSG_COMMUNICATION_OPEN + m_Comm.Name());
                    // Reached for every port kind once the port is open and, for real ports, the
                    // start command was acknowledged.
                    m_AIAS1310Device.OnConnect();
                }
                else if (bGenericPort)
                {
                    // A generic port that cannot be opened gets ten retry attempts instead of
                    // failing Connect.
                    ThreadProcessRetryConnectStart(false);
                }
                else
                {
                    // port cannot be opened
                    if (bSerialPort)
                    {
                        throw new Exception(Properties.ErrorMessages.ERR_OPEN_CONNECTION + m_Comm.Name());
                    }
                    else 
                    {
                        // in simulation mode open port never should fail. 
                        if (m_Config.SimulationMode)
                        {
                            // If Open returned false in simulation mode, the error names
                            // "simulation mode" instead of a port.
                            throw new Exception(Properties.ErrorMessages.ERR_OPEN_CONNECTION + "simulation mode");
                        }
                    }
                }    
            }
            catch (Exception)
            {
                // Any failure closes and drops the partly set up port before rethrowing, so a
                // later Connect starts from a fresh m_Comm.
                if (m_Comm != null)
                {
                    m_Comm.Close();
                    m_Comm = null;
                }
                throw;
            }
        } // func Driver.Connect

        /// <summary>
        /// try once to connect
        /// </summary>
        /// <returns>true, if a connection was established, false otherwise </returns>
        private bool RetryConnect()
        {
            // Called from the retry thread once per attempt; failures are reported as false rather
            // than thrown.
            bool bGenericPort = false;
            try
            {
                if (string.Equals(m_Config.PortType, "generic", StringComparison.InvariantCulture))
                {
                    bGenericPort = true;
                }

                // m_Comm is null after an earlier attempt threw (the catch below clears it) or
                // after a disconnect, so each remaining attempt then returns false without trying.
                if (m_Comm == null)
                {
                    return false;
                }
                else
                {
                    // The port is closed first so Open is not called on a port left open by an
                    // earlier attempt.
                    if (m_Comm.IsOpen())
                    {
                        m_Comm.Close();
                    }
                   
                    bool bOpen = m_Comm.Open();
                    if (!bOpen || !m_Comm.IsOpen()) // port can not be opened
                    {
                        m_AIAS1310Device.m_IDevice.AuditMessage(AuditLevel.Informational, Brimerel.AIAS1310.AIAS1310.Properties.ErrorMessages.ERR_OPEN_CONNECTION + m_Comm.Name());
                        return false;
                    }

                    // Only a generic port is sent the start command here; for other port types a
                    // successful reopen alone counts as connected.
                    if (bGenericPort)
                    {
                        // start connection
                        string sResponse ;
                        ECommunicationResult lResult =  m_Comm.SendReceiveCmd("#980000", out sResponse);
                        if (lResult != ECommunicationResult.Acknowledged)
                        {
                            return false;
                        }
                    }
                }
                // Success is announced and passed to the device the same way as in Connect; the
                // thread then clears the retrying flag.
                m_AIAS1310Device.m_IDevice.AuditMessage(AuditLevel.Informational, Brimerel.AIAS1310.AIAS1310.Properties.Resources.MSG_COMMUNICATION_OPEN + m_Comm.Name());
                m_AIAS1310Device.OnConnect();
                return true;
            }
            catch (Exception)
            {
                if (m_Comm != null)
                {
                    m_Comm.Close();
                    m_Comm = null;
                }
                return false;
            }
        } 

        /// <summary>
        /// Driver Exit
        /// </summary>
        void IDriver.Exit()
        {
        } // func Driver.Exit

        /// <summary>
        /// Driver Init
        /// </summary>
        /// <param name="ddk">the cmDDK</param>
        void IDriver.Init(IDDK ddk)
        {
            // The DDK is stored first; HandleSendReceiveException tests it to decide whether audit
            // messages can be written.
            this.m_DDK = ddk;

            try
            {
                // Parses whatever configuration string is current, replacing the default parsed in
                // the constructor.
                m_Config = new AsConfigEx(m_sConfiguration);
                m_AIAS1310Device = new AIAS1310Device(this);

                // device creation
                if (m_AIAS1310Device == null)
                {
                    throw new Exception(Properties.ErrorMessages.ERR_DRIVER_DEVICE_NOT_CREATED);
                }
                // device initialization
                if (!m_AIAS1310Device.Init(ddk, m_Config.DeviceName, m_Config))
                {
                    // The device receives the DDK, the configured device name and the parsed
                    // configuration; a false result aborts Init.
                    throw new Exception(Properties.ErrorMessages.ERR_DRIVER_DEVICE_NOT_INITIALIZED);
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }

        } // func Driver.Init()

        /// <summary>
        /// Driver Disconnect
        /// </summary>
        void IDriver.Disconnect()
        {
            try
            {
                // device disconnect
                if (m_IsRetryingToConnect)
                {
                    // Stopping joins the retry thread, which can wait for its current four-second
                    // sleep and connect attempt to finish before the cleared flag is seen.
                    ThreadProcessRetryConnect_Stop();
                    // The pretend-connected state set when retrying began is cleared only after
                    // the thread has stopped.
                    m_AIAS1310Device.PretendConnectedSet(false);
                }
                if ((m_AIAS1310Device != null) && (m_AIAS1310Device.IsConnected()))
                {
                    // OnDisconnect is sent only when the device reports being connected.
                    m_AIAS1310Device.OnDisconnect();
                }
                // close port
                DisconnectCom();

                // Closes the dump file opened in Connect under debug mode.
                if (m_Config.DebugMode)
                {
                    m_Tracer.DumpWithTime("AIAS1310: IDriver.Disconnect");
                    m_Tracer.CloseDumpFile();
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                // Errors during disconnect are swallowed and m_Comm is cleared in any case, so
                // Disconnect does not throw and leaves no port reference.
                m_Comm = null;                
            }
        } // func Driver.Disconnect

        #endregion

        #region IDriverSendReceive
        /// <summary>
        /// Directs SendReceive commands to DCA_AIAS1310 Device
        /// If the DAC Device object has not been created yet, this
        /// must be the first call. This might be a worse place to
        /// initialize the DAC Device object than in Driver Init.
        /// </summary>
        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            // Output defaults to empty, which is also what unknown commands and failures return.
            outputString = string.Empty;

            try
            {
                // The input has the form command#arguments; only the part before the first
                // separator selects the handler.
                string[] Commands = inputString.Split(Separator);


                switch (Commands[0])
                {
                    case "ListComPorts":
                        outputString = OnSendReceiveListComPorts();
                        break;

                    case "GetDeviceParameters":
                        int Index = inputString.IndexOf(Separator) + 1;
                        // Everything after the first separator is passed on, so the configuration
                        // may itself contain '#'. For "GetDeviceParameters#<cfg>", Index is 20 and
                        // param is "<cfg>".
                        string param = inputString.Substring(Index, inputString.Length - Index);
                        outputString = OnSendReceiveGetDeviceParameters(param, cmDDK);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception exp)
            {
                // Exceptions go to the audit trail instead of back to Chromeleon, and outputString
                // stays empty.
                HandleSendReceiveException(exp);
            }
        } // OnSendReceive

        /// <summary>
        /// Handle OnSendReceive Exceptions
        /// </summary>
        /// <param name="exp"></param>
        private void HandleSendReceiveException(Exception exp)
        {
            // Audit messages are written only after Init has stored a DDK.
            if (m_DDK != null)
            {
                m_AIAS1310Device.m_IDevice.AuditMessage(AuditLevel.Error, string.Format(Brimerel.AIAS1310.AIAS1310.Properties.ErrorMessages.ERR_ONSENDRECEIVE, exp.Message));
                m_AIAS1310Device.m_IDevice.AuditMessage(AuditLevel.StackTrace, exp.StackTrace);
            }
        } // HandleSendReceiveException
        #endregion IDriverSendReceive

        #region public methods

        /// <summary>
        /// Communication object
        /// </summary>
        public IAIAS1310Communication Comm
        {
            get { return m_Comm; }
        }

        /// <summary>
        /// close communication object
        /// </summary>
        public void DisconnectCom()
        {
            // Works when no port exists; the field is cleared either way.
            if (m_Comm != null)
            {
                m_Comm.Close();
            }
            m_Comm = null;
        }

        #endregion public methods

        #region retry to connect

        /// <summary>
        /// starts a thread to try to connect generic port
        /// </summary>
        /// <param name="bTimedOut"></param>
        private void ThreadProcessRetryConnectStart(bool bTimedOut)
        {
            try
            {
                // The device is marked as pretend-connected for the life of the retry thread;
                // Disconnect and the thread's give-up path clear it again.
                m_IsRetryingToConnect = true;
                m_AIAS1310Device.PretendConnectedSet(m_IsRetryingToConnect);

                m_FlagRunThreadThreadProcessRetryConnect = true;
                m_ThreadRetryConnect = new Thread(new ParameterizedThreadStart(ThreadProcessRetryConnect));
                // A background thread does not keep the process alive on shutdown.
                m_ThreadRetryConnect.IsBackground = true;
                m_ThreadRetryConnect.Name = "ThreadProcessRetryConnect";
                // bTimedOut is boxed as the thread argument and unpacked as bool? in
                // ThreadProcessRetryConnect.
                m_ThreadRetryConnect.Start(bTimedOut);
            }
#pragma warning disable 168
            catch (Exception e)
            {
            }
#pragma warning restore 168
        }

        /// <summary>
        /// stop thread to retry connect
        /// </summary>
        private void ThreadProcessRetryConnect_Stop()
        {
            try
            {
                m_IsRetryingToConnect = false;
                // Clearing the run flag makes the thread return at its next check after a sleep,
                // and Join waits for that.
                m_FlagRunThreadThreadProcessRetryConnect = false;
                if (m_ThreadRetryConnect != null)
                {
                    if (m_ThreadRetryConnect.IsAlive)
                    {
                        m_ThreadRetryConnect.Join();
                    }
                    m_ThreadRetryConnect = null;
                    // Callers invoke this only while still retrying, so reaching here means no
                    // connection was established, and the critical message is logged.
                    m_AIAS1310Device.m_IDevice.AuditMessage(AuditLevel.ErrorCriticalLevel, Properties.ErrorMessages.ERR_COULD_NOT_ESTABLISH_A_CONNECTION);
                }
            }
#pragma warning disable 168
            catch (Exception e)
            {
            }
#pragma warning restore 168
        }

        /// <summary>
        /// thread to try to connect generic port
        /// </summary>
        /// <param name="timedOut"></param>
        private void ThreadProcessRetryConnect(object timedOut)
        {
            int itry = 0;
            int itryMax;
            // A timed-out start command gets one more attempt; any other case, including a null or
            // non-bool argument, gets ten.
            bool? bTimedoutParam = timedOut as bool?;
            if (bTimedoutParam.HasValue && bTimedoutParam.Value)
            {
                itryMax = 1;
            }
            else
            {
                itryMax = 10;
            }
            for (itry = 0; itry < itryMax; itry++)
            {
                // Each attempt waits 4000 ms first, so ten failed attempts take at least 40
                // seconds; the flag is checked after the sleep, so a stop request is noticed
                // within about four seconds.
                Thread.Sleep(4000); // milliseconds
                if (!m_FlagRunThreadThreadProcessRetryConnect)
                {
                    return;
                }
                // A false result moves on to the next attempt.
                bool bOK =  RetryConnect();
                if (bOK)
                {
                    m_AIAS1310Device.m_IDevice.AuditMessage(AuditLevel.Informational, Brimerel.AIAS1310.AIAS1310.Properties.Resources.MSG_CONNECTION_ESTABLISHED_SUCCESSFULLY_AFTER_RETRY);
                    // Clearing the flag lets Disconnect skip the stop-and-join step for a thread
                    // that has already finished.
                    m_IsRetryingToConnect = false;
                    return;
                }
            }
            // m_Comm is null here if an attempt threw, in which case the message carries an empty
            // port name.
            string sPortName = (m_Comm != null) ? m_Comm.Name() : string.Empty;
            m_AIAS1310Device.m_IDevice.AuditMessage(AuditLevel.ErrorCriticalLevel, String.Format(Properties.ErrorMessages.ERR_CONNECTION_GENERICPORT_NOT_ESTABLISHED_AFTER_RETRIES, sPortName));
            // The retrying flag is cleared before DisconnectAfterConnectionError so that method
            // does not call the stop method and join this very thread.
            m_IsRetryingToConnect = false;
            m_AIAS1310Device.PretendConnectedSet(m_IsRetryingToConnect);
            this.DisconnectAfterConnectionError();
        }

        #endregion retry to connect

        #region send receive functions

        /// <summary>
        /// returns the list of available serial ports on the PC as string#string#...
        /// </summary>
        /// <returns></returns>
        private string OnSendReceiveListComPorts()
        {
            string[] ComPorts = null;
            ComPorts = SerialPort.GetPortNames();

            if (ComPorts.Length == 0)
            {
                return String.Empty;
            }
            string s = String.Empty; // total port names
            // For ports COM1 and COM3 the loop builds "COM1#COM3#", and TrimEnd removes the
            // trailing separator to give "COM1#COM3".
            foreach (string port in ComPorts)
            {
                s = s + port + Separator;
            }
            string t = s.TrimEnd(Separator);
            s = t;
            return s;
        }

        /// <summary>
        /// returns the edited configuration of interesting parameters as xml string
        /// </summary>
        /// <param name="sConfiguration"></param>
        /// <param name="cmDDK"></param>
        /// <returns></returns>
        private string OnSendReceiveGetDeviceParameters(string sConfiguration, IDDK cmDDK)
        {
            // Queries the device for the configuration passed in, reusing the driver's open port
            // when it is the one that configuration names; errors are written into the returned
            // XML instead of being thrown.
            string configString = sConfiguration;
            IAIAS1310Communication lComm = null;
            AsFirmwareParameterGetConfig lConfig = new AsFirmwareParameterGetConfig(sConfiguration);
            bool bUseCurrentComPort = false;
            try
            {
                // determine port
                bool bSerialPort = false;
                bool bGenericPort = false;
                // An open m_Comm is reused only if it matches the requested configuration: the
                // simulated port in simulation mode, or the same generic or serial port name
                // compared case-sensitively.
                if ((m_Comm != null) && (m_Comm.IsOpen()))
                {
                    string sCurrentPort = m_Comm.Name();
                    if (lConfig.SimulationMode && string.Equals(sCurrentPort, "simulated", StringComparison.InvariantCulture))
                    {
                            // Reusing the simulated port sets neither port flag, so no start
                            // command is sent below.
                            bUseCurrentComPort = true;
                    }
                    if ((string.Equals(lConfig.PortType, "generic", StringComparison.InvariantCulture)) && (string.Equals(sCurrentPort, lConfig.ExternalGenericPort, StringComparison.InvariantCulture)))
                    {
                        bUseCurrentComPort = true;
                        bGenericPort = true;
                    }
                    if ((string.Equals(lConfig.PortType, "serial", StringComparison.InvariantCulture)) && (string.Equals(sCurrentPort, lConfig.COMPortName, StringComparison.InvariantCulture)))
                    {
                        bUseCurrentComPort = true;
                        bSerialPort = true;
                    }
                }
                // Otherwise a temporary port is built and opened by the same rules as in Connect,
                // but failures here end up in the result instead of propagating.
                if (!bUseCurrentComPort )
                {
                    // port creation
                    if (lConfig.SimulationMode)
                    {
                        lComm = new AIAS1310ComSimulation("simulated", lConfig.MaxSamplePosition);
                    }
                    else
                    {
                        if (string.Equals(lConfig.PortType, "generic", StringComparison.InvariantCulture))
                        {
                            // generic port
                            if (string.Equals(lConfig.ExternalGenericPort.ToLower(), "<none>", StringComparison.InvariantCulture) ||
                               string.IsNullOrEmpty(lConfig.ExternalGenericPort))
                            {
                                throw new Exception(Properties.ErrorMessages.ERR_COM_PORT_NONE_OR_EMPTY);
                            }
                            else
                            {
                                lComm = new AIAS1310ComGenericPort(lConfig.ExternalGenericPort, cmDDK, this);
                                bGenericPort = true;
                            }
                        }
                        else if (string.Equals(lConfig.PortType, "serial", StringComparison.InvariantCulture))
                        {
                            // serial port
                            if (string.Equals(lConfig.COMPortName.ToLower(), "<none>", StringComparison.InvariantCulture) ||
                                string.IsNullOrEmpty(lConfig.COMPortName))
                            {
                                throw new Exception(Properties.ErrorMessages.ERR_COM_PORT_NONE_OR_EMPTY);
                            }
                            else
                            {   
                                lComm = new AIAS1310ComSerial(lConfig.COMPortName, this);
                                bSerialPort = true;
                            }
                        }
                        else
                        {
                            throw new Exception(Properties.ErrorMessages.ERR_PORT_TYPE);
                        }
                    }
                    // open port
                    bool bOpen = lComm.Open();
                    if (bOpen)
                    {
                        if (!(lComm.IsOpen()))
                        {
                            throw new Exception(Properties.ErrorMessages.ERR_OPEN_CONNECTION + lComm.Name());
                        }
                    }
                    else
                    {
                        if (bSerialPort || bGenericPort) // port could not be opened
                        {
                            throw new Exception(Properties.ErrorMessages.ERR_OPEN_CONNECTION + lComm.Name());
                        }
                        else
                        {
                            // in simulation mode open port never should fail. 
                            if (lConfig.SimulationMode)
                            {
                                throw new Exception(Properties.ErrorMessages.ERR_OPEN_CONNECTION + "simulation mode");
                            }
                        }
                    }
                }
                else
                {
                    // The driver's live connection is borrowed and is not closed at the end.
                    lComm = m_Comm;
                }
                string sResponse;
                ECommunicationResult lResult = ECommunicationResult.Acknowledged;
                // Real ports get the start command whether reused or not; a missing
                // acknowledgement ends the query with the connect-failed message.
                if (bGenericPort)
                {
                    lResult = lComm.SendReceiveCmd("#980000", out sResponse);
                    if (lResult != ECommunicationResult.Acknowledged)
                    {
                        throw new Exception(Properties.ErrorMessages.ERR_CONNECT_FAILED);
                    }
                }
                else if (bSerialPort)
                {
                    lResult = lComm.SendReceiveCmd("#980000", out sResponse);
                    if (lResult != ECommunicationResult.Acknowledged)
                    {
                        throw new Exception(Properties.ErrorMessages.ERR_CONNECT_FAILED);
                    }
                }

                // read number of positions
                GetCommand getCMD = new GetCommand(CommandId.MaxPosition, null);

                string outputCmd = getCMD.GetCommandString();

                sResponse = string.Empty;
                ECommunicationResult lRes = lComm.SendReceiveCmd(outputCmd, out sResponse);
                if (lRes != ECommunicationResult.Acknowledged)
                {
                    throw new Exception(Properties.ErrorMessages.ERR_READ_CONFIGURATION);
                }
                getCMD.SetResponseString(sResponse);
                ushort Max = 0;
                getCMD.ExtractResponse(out Max);
                // The tray size is read first; a value IsValidTrayType rejects is reported and
                // stops the query before the firmware is read.
                if (!AIAS1310Device.IsValidTrayType(Max))
                {
                    throw new Exception(String.Format(CultureInfo.InvariantCulture, Properties.ErrorMessages.ERR_UNKNOWN_TRAYTYPE, Max.ToString("D", CultureInfo.InvariantCulture)));
                }

                // The validated maximum replaces the sample position count in the configuration
                // that is returned.
                lConfig.MaxSamplePosition = Max;

                getCMD = new GetCommand(CommandId.FirmwareVersion, null);

                outputCmd = getCMD.GetCommandString();

                sResponse = string.Empty;
                lRes = lComm.SendReceiveCmd(outputCmd, out sResponse);
                if (lRes != ECommunicationResult.Acknowledged)
                {
                    throw new Exception(Properties.ErrorMessages.ERR_READ_CONFIGURATION);
                }
                getCMD.SetResponseString(sResponse);

                byte low;
                byte high;
                StatusCommand state = getCMD.ExtractResponseFirmware(out low, out high);

                if (StatusCommand.Success != state)
                {
                    throw new Exception(Properties.ErrorMessages.ERR_READ_CONFIGURATION);
                }

                // low is the integer part and high the hundredths: low 2 and high 15 give 2.15,
                // formatted as "02.15". The current UI culture sets the decimal sign, so it may
                // read "02,15".
                double dHex = low + high / 100.0;
                string dDez = dHex.ToString("00.00", CultureInfo.CurrentUICulture);
                lConfig.FirmwareVersion = dDez;
            }
            catch (Exception exp)
            {
                // Any failure marks the result unsuccessful with the exception text; values set
                // before the failure stay in the XML.
                lConfig.Success = false;
                lConfig.ErrorMessage = exp.Message;
            }
            // Only a temporary port is closed; a reused m_Comm stays open for the running
            // connection.
            if (!bUseCurrentComPort && lComm != null)
            {
                // close port
                lComm.Close();
            }
            configString = lConfig.GetConfigAsXmlString();
            return configString;
        }
        #endregion send receive functions

        /// <summary>
        /// Helper method to disconnect comport after connection error 
        /// </summary>
        internal void DisconnectAfterConnectionError()
        {
            // Used when the link is lost, from OnRevoked or when the retry thread gives up. It
            // stops any retry thread, has the device execute its disconnect, closes the port and
            // finally asks the DDK to disconnect.
            try
            {
                // device disconnect
                if (m_IsRetryingToConnect)
                {
                    // Only runs while retrying; the retry thread clears the flag before calling
                    // here, so it never joins itself.
                    ThreadProcessRetryConnect_Stop();
                }
                if (m_AIAS1310Device != null)
                {
                    // tell Chromeleon to disconnect 
                    m_AIAS1310Device.ExecuteDisconnect();
                }
                // close port
                DisconnectCom();

                if (m_Config.DebugMode)
                {
                    m_Tracer.DumpWithTime("AIAS1310: DisconnectAfterConnectionError()");
                    m_Tracer.CloseDumpFile();
                }
                // The DDK disconnect request comes last, after the port is already closed and the
                // dump file is finished.
                m_DDK.Disconnect();
            }
            catch (Exception)
            {
            }
            finally
            {
                // As in Disconnect, errors are swallowed and m_Comm is cleared regardless.
                m_Comm = null;                
            }

        }
        #region IPortUsingDriver Members

        /// <summary>
        /// the port was broken or removed
        /// </summary>
        /// <param name="port"></param>
        public void OnRevoked(IPort_User port)
        {
            // A revoked port is handled like a lost connection.
            DisconnectAfterConnectionError();
        }

        #endregion
    }
}
