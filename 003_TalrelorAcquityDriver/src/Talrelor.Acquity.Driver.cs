/*
 * Implements a DDK instrument driver that loads an XML configuration, connects to the configured
 * instrument modules and answers ";"-separated text commands sent through OnSendReceive. Setting
 * Configuration deserializes the XML, and configurations older than version 3.0 are converted
 * using data read through a temporary communication instance. Init takes a named mutex per
 * timebase name, builds the system device and records the instance's modules in a machine-wide
 * registry key. Connect checks the configured serial numbers against the instruments the
 * communication layer reports, opens a demo or LAN connection, verifies the plate setup and starts
 * a BackgroundWorker that moves requests from the request queue to the response queue. Direct
 * calls and the worker share the communication instance through one critical section, while a
 * second critical section keeps Connect and Disconnect from overlapping.
 */
namespace Talrelor.Acquity.Driver
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Principal;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;

    using Microsoft.Win32;

    using Talrelor.Acquity.Common;

    using Mivotor.Chromeleon.DDK;
    using Mivotor.Chromeleon.Symbols;
    using System.Security.AccessControl;

    #endregion

    /// <summary>
    /// Driver class registered with the DDK under this ID. The host creates it, sets Configuration,
    /// calls Init and then Connect/Disconnect, and finally Exit. It can also send text commands
    /// through OnSendReceive, which work on their own temporary communication instance and may run
    /// while no connection exists.
    /// </summary>
    [DriverID("Mivotor.Talrelor.Acquity.System")]
    public sealed class AcquityDriver : IDriver, IDriverSendReceive, IDisposable
    {
        #region Private data members

        #region constants

        /// <summary>
        /// The enable runtime string used by the driver to declare that it supports the "Enable runtime" option.
        /// </summary>
        private const string RunTimeEnable = "false";

        /// <summary>
        /// The enable data tabs string used by the driver to declare that it supports the "Enable data tabs" option.
        /// </summary>
        private const string DataTabsEnable = "false";

        /// <summary>
        /// Version this driver writes into configurations. Connect compares it to the loaded
        /// ConfigVersion with exact equality, so a configuration at 3.2 gives only an audit warning
        /// and the connect goes on.
        /// </summary>
        private const double DriverVersion = 3.3d;

        /// <summary>
        /// separator used between a mutexName and IPCMutexName
        /// </summary>
        private const string StrSepAcquity = "#";

        /// <summary>
        /// SendRecieve separator
        /// </summary>
        private const string StrSepSendRecieve = ";";

        /// <summary>
        /// mutex name format
        /// </summary>
        private const string MutexNamePrefix = "Talrelor.Acquity.Driver - {0}";

        /// <summary>
        /// mutex name format
        /// </summary>
        private const string MutexIpcNamePrefix = "Talrelor.Acquity.Driver.IPC - {0}#{1}";

        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE. Each value in this key belongs to one driver instance,
        /// is named by PrivateRegistryKey ("&lt;timebase&gt;.&lt;main instrument name&gt;") and
        /// holds that instance's ";"-terminated module identifiers.
        /// </summary>
        private const string AcquityUsedModulesRegistryKey = @"Software\Mivotor\Chromeleon\Drivers\Acquity\UsedModules";

        #endregion

        #region fields

        /// <summary>
        /// The Chromeleon Device Development Kit (DDK) from Mivotor.
        /// </summary>
        private IDDK m_Ddk;

        /// <summary>
        /// The ACQUITY system device.
        /// </summary>
        private AcquitySystemDevice m_AcqDevice;

        /// <summary>
        /// The cm configuration.
        /// </summary>
        private string m_Configuration;

        /// <summary>
        /// default config.
        /// </summary>
        private readonly string m_DefaultConfiguration;

        /// <summary>
        /// Used to access all outside world functionalities, like: API, Lan, http etc. Has threaded and not-threaded methods
        /// </summary>
        private IAcquityComm m_CommunicationInstance;

        /// <summary>
        /// This instance is used in SendRecieve to get devices List - in order to fill configuration or 
        /// product proper Config information to use by a driver instance
        /// </summary>
        private IAcquityComm m_TempComInstForConfiguration;


        // Used to helper driver class, like for config adjustement functions, special parsing stuff etc
        private readonly ConfigHelper m_ConfigHelper;

        /// <summary>
        /// The XML helper.
        /// </summary>
        private readonly XmlHelper m_XmlHelper;

        /// <summary>
        /// The m_attributes.
        /// </summary>
        private XmlAttributeCollection m_Attributes;


        /// <summary>
        /// Starts as real-system mode and is overwritten from the configuration in
        /// RetrieveInfosFromConfig. Demo reads require OperateOnDemoData and demo writes require
        /// RecordRealSystemData.
        /// </summary>
        private OperationMode m_OperationMode = OperationMode.OperateOnRealSystem;

        /// <summary>
        /// Config version from cfg.
        /// </summary>
        private double m_ConfigVersion;


        /// <summary>
        /// Connect to devices using Chromeleon names and serial numbers.
        /// </summary>
        private Dictionary<string, string> m_ConnectedDevices;

        /// <summary>
        /// Serial numbers of every configured device; holds a single empty string when the
        /// configuration lists no devices.
        /// </summary>
        private List<string> m_DevicesToConnectFromConfig;

        /// <summary>
        /// Deserialized configuration; null until UpdateConfiguration or Init has parsed one.
        /// </summary>
        private Configuration m_AcqConfig;

        /// <summary>
        /// Options XML passed to InitComm on Connect; it is kept so that ResetCommunicationInstance
        /// can reconnect with the same content.
        /// </summary>
        private string m_ConnectInfo;

        /// <summary>
        /// Created lazily for demo playback and for recording real data, and shared with every
        /// AcquityCommDemo built on it.
        /// </summary>
        private AcquityDemoModeHelper m_DemoModeHelper;

        /// <summary>
        /// True only after Connect has completed every step; Cleanup sets it back to false.
        /// </summary>
        private bool m_IsConnected = false;
        /// <summary>
        /// Set when CreateLcSystem fails in Init; Connect then refuses to run.
        /// </summary>
        private bool m_InitError = false;

        /// <summary>
        /// Worker that runs DoWork; a new one is created on each connect or reset, and the old one
        /// is only asked to cancel.
        /// </summary>
        private BackgroundWorker m_CommThread;
        private AcquityQueue<AcquityRequest> m_RequestQueue;
        private AcquityQueue<AcquityResponse> m_ResponseQueue;
        /// <summary>
        /// Owned from Init until Exit; its existence stops a second driver instance with the same
        /// timebase name from initializing.
        /// </summary>
        private Mutex m_Mutex;

        private bool m_IsDisposed = false;

        /// <summary>
        /// Serializes the communication calls made through ExecutedCommad from the worker and from
        /// direct callers.
        /// </summary>
        private CriticalSection m_WhSyncWorkerAndDirectCalls;
        /// <summary>
        /// Held for the whole of Connect or Disconnect so the two cannot run at the same time.
        /// </summary>
        private readonly CriticalSection m_WhConnectDisconnectOngoing;

        /// <summary>
        /// The m_supported time units.
        /// </summary>
        private SupportedTimeUnits m_SupportedTimeUnits;

        /// <summary>
        /// Timebase name seen at Init or last rename; the registry rename needs the old name to
        /// find the existing value.
        /// </summary>
        private string m_InstrumentName;

        #endregion

        #region debug helper

        /// <summary>
        /// Open only when the configuration enables debug mode; DumpWithTime writes nothing while
        /// it is null.
        /// </summary>
        private StreamWriter m_DebugFile;

        #endregion

        #endregion

        #region Internal properties

        /// <summary>
        /// Gets the outermost device, which is always the device not configured by a parent device (= the system device).
        /// </summary>
        internal AcquitySystemDevice MainDevice
        {
            // Null before Init creates the system device.
            get
            {
                return m_AcqDevice;
            }
        }

        /// <summary>
        /// Gets or sets OperationMode
        /// </summary>
        internal OperationMode OperationMode
        {
            // Only RetrieveInfosFromConfig changes the value behind this property.
            get
            {
                return m_OperationMode;
            }
        }

        internal bool IsConnected
        {
            // Read by Connect, Disconnect and UpdateConfiguration to decide whether to start or
            // tear down.
            get { return m_IsConnected; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquityDriver"/> class. Constructor.
        /// </summary>
        public AcquityDriver()
        {
            #region call helpers

            // Both helpers are readonly and exist before any other call, because the Configuration
            // setter uses them immediately.
            this.m_ConfigHelper = new ConfigHelper();
            this.m_XmlHelper = new XmlHelper();

            // Loads the default configuration from an embedded resource so Configuration and Init
            // have valid XML even if the host never sets one.
            this.m_Configuration = this.m_ConfigHelper.GetXmlDataFromResource(Assembly.GetExecutingAssembly(),
                @"Talrelor.Acquity.Driver.DefaultConfiguration_3_0.xml");
            this.m_DefaultConfiguration = this.m_Configuration;

            #endregion

            // Both critical sections are created in the constructor, so they exist before
            // Configuration, Init or Connect is called.
            m_WhSyncWorkerAndDirectCalls = new CriticalSection(true,EventResetMode.AutoReset);
            m_WhConnectDisconnectOngoing = new CriticalSection(true, EventResetMode.AutoReset);
        }

        #region IDriver Members

        /// <summary>
        /// The driver configuration. The driver uses the property to obtain its configuration parametres. The parameter
        /// tags can be found in "Acquity.Driver.DefaultConfiguration.xml". The non-default content
        /// of the file is used to initialize the attribute "Configuration" of the XML element "Parameter with the attribute name
        /// being "Driver" and the attribute type being "Driver".
        /// </summary>
        string IDriver.Configuration
        {
            get { return m_Configuration; }
            set
            {
                this.m_Configuration = value;
                // Removes every "\r\n", lone "\r" and lone "\n", so "<a>\r\n<b/>" becomes
                // "<a><b/>" before parsing.
                this.m_Configuration = Regex.Replace(this.m_Configuration, @"\r\n?|\n", string.Empty);
                // Parses the text at once, so m_AcqConfig and any conversion are ready before Init
                // runs.
                UpdateConfiguration();
            }
        }

        /// <summary>
        /// The init.
        /// </summary>
        /// <param name="ddk">
        /// The ddk.
        /// </param>
        void IDriver.Init(IDDK ddk)
        {
            this.m_Ddk = ddk;

            // Debug output can only start here if the host set Configuration before Init;
            // otherwise RetrieveInfosFromConfig opens the file later.
            if (m_AcqConfig != null && m_AcqConfig.Driver != null && m_AcqConfig.Driver.DebugModeActive)
            {
                CreateDumpFile();                
            }

            // Must follow the assignment of m_Ddk above, because GetTimebaseName returns an empty
            // string without the DDK.
            string mutexName = String.Format(CultureInfo.InvariantCulture, MutexNamePrefix, GetTimebaseName());
            DumpWithTime("Init of driver: checking for mutex with name: {0}",mutexName);
            try
            {
                // If opening succeeds, another driver already owns this name. The exception thrown
                // next is not a WaitHandleCannotBeOpenedException, so it leaves Init.
                Mutex.OpenExisting(mutexName, MutexRights.ReadPermissions);
                throw new Exception(Properties.Resources.ERR_OnlyOneInstance);
            }
            catch (WaitHandleCannotBeOpenedException)// Mutex doesn't exist
            {
                // Created as owned, so the mutex stays taken until Exit releases it.
                m_Mutex = new Mutex(true, mutexName);
                DumpWithTime("Init of driver: creating mutex with name: {0}", mutexName);
            }


            try
            {
                // If the host never set Configuration, the embedded default is parsed here.
                if (m_AcqConfig == null)
                {
                    UpdateConfiguration();
                }
                DumpWithTime("Init driver with configuration: {0}",this.m_Configuration);
                // The system device is built before the configuration is read because
                // PrintToAuditTrail and other helpers go through MainDevice.
                m_AcqDevice = new AcquitySystemDevice(this);
                if (m_AcqConfig != null)
                {
                    // Reads the operation mode, version and serial numbers first, because
                    // CreateLcSystem and later Connect depend on them.
                    RetrieveInfosFromConfig();
                    // A failed system build does not throw here; the flag makes the next Connect
                    // fail with an error.
                    m_InitError = !m_AcqDevice.CreateLcSystem(m_Ddk, m_AcqConfig);
                    m_InstrumentName = GetTimebaseName();
                    // Lets a later rename of the instrument move this instance's registry value
                    // (see OnInstrumentNameChanged).
                    m_Ddk.OnInstrumentNameChanged += OnInstrumentNameChanged;
                    // Registers this instance's "type#serial" entries. Write failures are only
                    // dumped, so Init still succeeds without a registry entry.
                    WriteUsedModulesToRegistry(GetModuleIdentifier(),true);
                }

                // The mapping is optional; without it, m_SupportedTimeUnits stays null.
                string talrelorMapping = m_ConfigHelper.LoadCmTalrelorMapping();
                if (!string.IsNullOrEmpty(talrelorMapping))
                {
                    TalrelorDeviceIdentificationList wdil = m_XmlHelper.Deserialize<TalrelorDeviceIdentificationList>(talrelorMapping);
                    if (wdil != null && wdil.SupportedTimeUnits!=null)
                    {
                        m_SupportedTimeUnits = wdil.SupportedTimeUnits;
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Logs to Trace because the audit trail may not be usable yet, then rethrows so
                // the host sees the failure.
                Trace.WriteLine(ex.Message);
                throw;
            }

        }

        /// <summary>
        /// The connect.
        /// </summary>
        void IDriver.Connect()
        {
            // Waits up to the ten-second timeout for a running Connect or Disconnect. If the wait
            // fails, only an audit message is written and the call returns without error.
            if (!m_WhConnectDisconnectOngoing.EnterCriticalSection(Defines.STenSecTimeOut))
            {
                PrintToAuditTrail(AuditLevel.Message,Properties.Resources.INF_SystemIsBusyConnecting);
                return;
            }

            // Connecting twice is a no-op, and the system device can veto the call; the section is
            // released on every early return.
            if (((m_AcqDevice != null) && (!m_AcqDevice.IsConnectDisconnectAllowed())) || (IsConnected))
            {
                m_WhConnectDisconnectOngoing.ExitCriticalSection();
                return;
            }

            // check if for used modules if there is needed to throw exception for non supported multiple instances            
            var usedModules = GetUsedModulesFromRegistry();
            if (usedModules != null)
            {                
                foreach (var module in usedModules)
                {
                    var keyWord = module;
                    // Exact, case-sensitive comparison, checked for every entry.
                    var items = usedModules.FindAll(elem => (string.Compare(elem, keyWord, StringComparison.InvariantCulture) == 0));
                    if (items.Count > 1)
                    {
                        // shared device found - gather information about config found and throw exception
                        m_WhConnectDisconnectOngoing.ExitCriticalSection();
                        throw new Exception(String.Format(CultureInfo.CurrentCulture, Properties.Resources.Err_SharedDeviceFound, keyWord));
                    }
                }                
            }

            try
            {
                // Cleanup closes the debug file on every disconnect, so it is reopened here for
                // each connect.
                if (m_AcqConfig != null && m_AcqConfig.Driver!=null && m_AcqConfig.Driver.DebugModeActive)
                {
                    CreateDumpFile();
                }

                // Reports the Init failure that was stored in m_InitError.
                if (m_InitError)
                {
                    //Exception create by Init
                    throw new Exception(Properties.Resources.Err_MoreThanOneInjector);
                }

                // Exact double comparison; any difference, such as 3.2 against 3.3, only produces
                // a warning.
                if (m_ConfigVersion != DriverVersion)
                {
                    PrintToAuditTrail(AuditLevel.Warning, string.Format(CultureInfo.CurrentCulture, 
                        Properties.Resources.ERR_DriverVersion, DriverVersion.ToString(CultureInfo.CurrentCulture), 
                        m_ConfigVersion.ToString(CultureInfo.CurrentCulture)));
                }


                // A still-working instance is reused. Otherwise only OperateOnDemoData selects the
                // demo instance, and both real and recording modes open the LAN instance.
                if (m_CommunicationInstance == null || !m_CommunicationInstance.IsCommGood())
                {
                    if (IsDemoModeActive())
                    {
                        if (m_DemoModeHelper == null)
                        {
                            m_DemoModeHelper = new AcquityDemoModeHelper(this);
                        }
                        m_CommunicationInstance = new AcquityCommDemo(m_DemoModeHelper);
                    }
                    else
                    {
                        m_CommunicationInstance = new AcquityCommLan(this);
                    }
                }

                // Fills m_ConnectedDevices from the reported instruments, so it must run before
                // BuildConnectInfo. It throws if any configured serial number is missing.
                DriverCheckConfigAgainstRealSystem();

                m_ConnectInfo = BuildConnectInfo();
                // Shows the connect string on the system device; the same string is used by
                // InitComm below.
                if (MainDevice != null)
                {
                    MainDevice.UpdateConnectInfoProperty(m_ConnectInfo);
                }

                try
                {
                    // On failure the partial connection is torn down and the DDK is told to
                    // disconnect before the exception is rethrown; the outer catch then releases
                    // the critical section.
                    m_CommunicationInstance.InitComm(m_ConnectInfo);
                }
                catch (Exception e)
                {
                    PrintToAuditTrail(AuditLevel.Information, "Acquity Driver log -> exception caught: " + e.Message + Environment.NewLine + e.StackTrace);
                    ErrorDisconnect();
                    throw;
                }

                if (!m_CommunicationInstance.IsCommGood())
                {
                    ErrorDisconnect();
                    throw new Exception("Failed to connect");
                }


                try
                {
                    // Runs before the worker starts, so its direct call does not compete with
                    // queued requests.
                    if (!CheckPlateSetup())
                    {
                        ErrorDisconnect();
                        throw new Exception(Properties.Resources.ERR_PlateSetupChanged);
                    }

                    // The queues survive reconnects; Reset discards anything left over from the
                    // previous session.
                    if (m_RequestQueue == null)
                    {
                        m_RequestQueue = new AcquityQueue<AcquityRequest>();
                    }
                    m_RequestQueue.Reset();

                    if (m_ResponseQueue == null)
                    {
                        m_ResponseQueue = new AcquityQueue<AcquityResponse>();
                    }
                    m_ResponseQueue.Reset();

                    // If the system device rejects the connect, its own disconnect is run before
                    // the failure is reported.
                    if ((m_AcqDevice != null) && (!m_AcqDevice.OnConnect()))
                    {
                        // fail to connect
                        m_AcqDevice.OnDisconnect();
                        throw new Exception(Properties.Resources.ERR_Connect);
                    }

                    // A fresh worker for each connect; Cleanup only cancels the previous one and
                    // drops the reference.
                    m_CommThread = new BackgroundWorker
                    {
                        WorkerSupportsCancellation = true
                    };
                    m_CommThread.DoWork += DoWork;
                    m_CommThread.RunWorkerAsync();

                    DumpWithTime("Communication thread in driver started!");

                    // Set last, so any exception above leaves the driver marked as disconnected.
                    m_IsConnected = true;
                }
                catch (Exception ex)
                {
                    PrintToAuditTrail(AuditLevel.Information, "Acquity Driver log -> exception caught: " + ex.Message + Environment.NewLine + ex.StackTrace);
                    throw;
                }
            }
            catch(Exception)
            {
                // Every failure inside Connect passes through here, so the critical section is
                // never left held.
                m_WhConnectDisconnectOngoing.ExitCriticalSection();
                throw;
            }
            m_WhConnectDisconnectOngoing.ExitCriticalSection();


        }

        /// <summary>
        /// The disconnect.
        /// </summary>
        void IDriver.Disconnect()
        {
            // Uses a shorter five-second wait than Connect; if the wait fails, only an audit
            // message is written and the call returns.
            if (!m_WhConnectDisconnectOngoing.EnterCriticalSection(Defines.SFiveSecTimeOut))
            {
                PrintToAuditTrail(AuditLevel.Message,Properties.Resources.INF_SystemIsBusyDisconnecting);
                return;
            }

            // Disconnecting when not connected is a no-op, and the system device can veto it.
            if (((m_AcqDevice != null) && (!m_AcqDevice.IsConnectDisconnectAllowed())) || (!IsConnected))
            {
                m_WhConnectDisconnectOngoing.ExitCriticalSection();
                return;
            }

            Cleanup();
            m_WhConnectDisconnectOngoing.ExitCriticalSection();
        }

        /// <summary>
        /// The exit.
        /// </summary>
        void IDriver.Exit()
        {
            try
            {
                DumpWithTime("Acquity_Driver::Exit()");
                // With addModules false, only this instance's registry value is deleted; the list
                // argument is not used on that path.
                WriteUsedModulesToRegistry(ConnectedDevicesAsArray(),false);

                if (m_DebugFile != null)
                {
                    // Written without flushing first, then closed; a failure anywhere in this
                    // method skips all later release steps.
                    m_DebugFile.WriteLine("Driver stopped at " + DateTime.Now + " " + DateTime.Now.Millisecond);
                    m_DebugFile.WriteLine("======================================================================");
                    m_DebugFile.Close();
                }
                if (m_Mutex!=null)
                {
                    try
                    {
                        // Releases the ownership taken at creation in Init. ReleaseMutex throws if
                        // the calling thread does not own the mutex, and the finally block still
                        // closes the handle.
                        m_Mutex.ReleaseMutex();
                    }
                    finally
                    {
                        m_Mutex.Close();
                    }
                }
                if (m_WhConnectDisconnectOngoing != null)
                {
                    m_WhConnectDisconnectOngoing.Close();
                }
                if (m_WhSyncWorkerAndDirectCalls != null)
                {
                    m_WhSyncWorkerAndDirectCalls.Close();
                }
                if (m_AcqDevice != null)
                {
                    // The device, queues and critical sections are released only here (and partly
                    // in Dispose), not on Disconnect.
                    m_AcqDevice.Dispose();
                }
                if (m_RequestQueue!=null)
                {
                    m_RequestQueue.Dispose();
                }
                if (m_ResponseQueue!=null)
                {
                    m_ResponseQueue.Dispose();
                }
            }
            catch (Exception e)
            {
                // Exceptions from Exit are swallowed and only audited when the DDK is known.
                if (m_Ddk != null)
                {
                    m_Ddk.AuditMessage(AuditLevel.Information, "Acquity driver exit() exception " + e);
                }
            }
        }

        #region Privat helper

        /// <summary>
        /// Used when a connection breaks or fails halfway. Cleanup resets this driver's state, and
        /// the DDK call resets the host's own connected state.
        /// </summary>
        internal void ErrorDisconnect()
        {
            Cleanup();
            if (m_Ddk != null)
            {
                m_Ddk.Disconnect();
            }
        }

        #endregion
        #endregion

        #region IDriverSendReceive Members

        public void OnSendReceive(IDDK cmDdk, string cmd, out string outputString)
        {
            // Empty string is the reply for the temporary-instance commands when no temporary
            // instance exists.
            outputString = string.Empty;            

            if (string.IsNullOrEmpty(cmd))
            {
                outputString = new CmdResponse(Result.Failed, "Illegal command. Empty string is not supported").ToStringForSendRecieve();
                return;
            }

            string[] words = null;
            // Text after the first ";" is kept as parameters. For "AvailableDevices;true;T#1", cmd
            // becomes "AvailableDevices", words[1] is "true" and words[2] is "T#1".
            if (cmd.Contains(StrSepSendRecieve))
            {
                words = cmd.Split(new[] { StrSepSendRecieve }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                {
                    cmd = words[0];
                }
            }

            // IsDefined matches names case-sensitively, so a command that differs only in case is
            // rejected here, even though the Parse below ignores case.
            if (!Enum.IsDefined(typeof(SendRecieveCommands), cmd))
            {
                outputString = new CmdResponse(Result.Failed, "Error in OnSendRecieve. Command was unknown").ToStringForSendRecieve();
                return;
            }

            SendRecieveCommands cmdToExec = (SendRecieveCommands) Enum.Parse(typeof(SendRecieveCommands), cmd, true);                        
            switch (cmdToExec)
            {
                case SendRecieveCommands.GetDemoFilenames:
                    // Returns the ";"-joined base names of demo files next to the driver.
                    outputString = new CmdResponse(Result.Success, new object[] { ListDemoFileNames() }).ToStringForSendRecieve();
                    break;
                case SendRecieveCommands.SupportedPlates:                    
                    // Replies with the same ";"-terminated instrument list that
                    // GetConnectedInstrumentsForSendRecieve builds.
                    outputString = new CmdResponse(Result.Success, new object[] { GetConnectedInstrumentsForSendRecieve(words) }).ToStringForSendRecieve();
                    break;

                case SendRecieveCommands.AvailableDevices:                    
                    string devices = GetConnectedInstrumentsForSendRecieve(words);
                    // Convert.ToBoolean accepts "true" or "false" in any case and throws
                    // FormatException for other text; a true value gives the connect string a
                    // random temporary system name.
                    bool configToBuild = words != null && words.Length > 1 && Convert.ToBoolean(words[1], CultureInfo.InvariantCulture);
                    // With devices the reply lists them as Instrument elements; otherwise it falls
                    // back to the connected devices of this instance.
                    if (!string.IsNullOrEmpty(devices))
                    {                        
                        var splitted = devices.Split(new[] { StrSepSendRecieve }, StringSplitOptions.RemoveEmptyEntries);
                        outputString = BuildConnectInfo(splitted, configToBuild);                        
                    }
                    else
                    {
                        outputString = BuildConnectInfo();
                    }
                    outputString = new CmdResponse(Result.Success, new object[] { outputString }).ToStringForSendRecieve();
                    break;

                case SendRecieveCommands.BuildConfiguration:                    
                    // These commands are passed on to the temporary instance without checking
                    // whether it is connected.
                    if (m_TempComInstForConfiguration != null)
                    {
                        outputString = m_TempComInstForConfiguration.ExceuteCmd(Cmd.GetConfiguration).ToStringForSendRecieve();                        
                    }
                    break;

                case SendRecieveCommands.GetPlateSetup:                    
                    if (m_TempComInstForConfiguration != null)
                    {
                        outputString = m_TempComInstForConfiguration.ExceuteCmd(Cmd.GetPlateSetup).ToStringForSendRecieve();                                                
                    }
                    break;

                case SendRecieveCommands.SupportedPlatesND:
                    if (m_TempComInstForConfiguration != null)
                    {
                        outputString = m_TempComInstForConfiguration.ExceuteCmd(Cmd.SupportedPlates).ToStringForSendRecieve();
                    }
                    break;                

                case SendRecieveCommands.GetMachineName:
                    // Machine name as Windows Forms reports it; the same value is used as
                    // MachineName in connect strings.
                    outputString = new CmdResponse(Result.Success, new object[] { SystemInformation.ComputerName }).ToStringForSendRecieve();
                    break;
                case SendRecieveCommands.StatusDetail:
                    if (m_TempComInstForConfiguration != null)
                    {
                        outputString = m_TempComInstForConfiguration.ExceuteCmd(Cmd.StatusDetail).ToStringForSendRecieve();
                    }
                    break;

                case SendRecieveCommands.VerifyAcquityFrameworkInstalation:
                    string errMessage;
                    // Probes by constructing a LAN instance; the constructor's exception message
                    // becomes the reply text.
                    if (CheckAcquityFrameworkInstallation(out errMessage))
                    {
                        outputString = new CmdResponse(Result.Success, errMessage).ToStringForSendRecieve();
                    }
                    else
                    {
                        outputString = new CmdResponse(Result.Failed, errMessage).ToStringForSendRecieve();
                    }
                    
                    break;
                case SendRecieveCommands.CreateRealCommunicationInstanceFromConfig:                    
                    // The parameters after the command name are the requested devices; the reply
                    // carries only Success or Failed.
                    outputString = new CmdResponse(HandleCreateRealCommInstanceFromConfigPlugIn(words)).ToStringForSendRecieve();

                    break;
                case SendRecieveCommands.CheckConnectToInstruments:                    
                    outputString = new CmdResponse(Result.Failed).ToStringForSendRecieve();
                    // Only a separate temporary instance is tested; when it is the live
                    // connection, the reply stays Failed.
                    if (m_TempComInstForConfiguration != null && m_TempComInstForConfiguration!=m_CommunicationInstance)
                    {
                        var requested = ExtractDevicesFromSendRecieveRequest(words);
                        // Requested entries become Instrument elements under a random temporary
                        // system name, so the test does not reuse this instance's system name.
                        m_TempComInstForConfiguration.InitComm(BuildConnectInfo(requested,true));
                        if (m_TempComInstForConfiguration.IsCommGood())
                        {
                            outputString = new CmdResponse(Result.Success).ToStringForSendRecieve();
                        }
                    }                    
                    break;
                case SendRecieveCommands.CreateDemoComandInstance:                    
                    outputString = new CmdResponse(Result.Failed).ToStringForSendRecieve();
                    // Any earlier temporary instance is closed and replaced by a new demo
                    // instance, whatever the operation mode; a reused live connection is replaced
                    // but not closed.
                    if (m_TempComInstForConfiguration != null && m_TempComInstForConfiguration != m_CommunicationInstance)
                    {
                        m_TempComInstForConfiguration.CloseComm();
                    }

                    if (m_DemoModeHelper == null)
                    {
                        m_DemoModeHelper = new AcquityDemoModeHelper(this);
                    }

                    m_TempComInstForConfiguration = new AcquityCommDemo(m_DemoModeHelper);

                    // The demo instance is opened without connect information.
                    m_TempComInstForConfiguration.InitComm(null);
                    if (m_TempComInstForConfiguration.IsCommGood())
                    {
                        outputString = new CmdResponse(Result.Success).ToStringForSendRecieve();
                    }
                    break;
                default:
                    outputString = new CmdResponse(Result.Failed).ToStringForSendRecieve();
                    break;
            }
        }

        /// <summary>
        /// Returns a ";"-terminated list, the error text of a failed GetInstruments call, or an
        /// empty string when no temporary instance exists.
        /// </summary>
        private string GetConnectedInstrumentsForSendRecieve(string[] parameters)
        {
            string values = string.Empty;

            if (m_TempComInstForConfiguration != null)
            {
                CmdResponse response = m_TempComInstForConfiguration.ExceuteCmd(Cmd.GetInstruments, SystemInformation.ComputerName);
                if (response.Failed)
                {
                    return response.ErrMessage;
                }

                var value = response.GetValueOfTypeFromObjectArr<string[]>();
                if (value != null)
                {
                    var devices = new List<string>(value);

                    // parameters[1] = true asks for free devices only. For example, reported
                    // ["A","B","C"] with parameters ["x","true","B","Z"] gives "B;", because Z is
                    // not reported.
                    bool onlyFreeDevices = (parameters != null) && (parameters.Length > 1) && (Convert.ToBoolean(parameters[1], CultureInfo.InvariantCulture));
                    if (onlyFreeDevices)
                    {
                        if (parameters != null && parameters.Length > 2)
                        {
                            var filteredDevices = new List<string>();                            
                            for (int i = 2; i < parameters.Length; i++)
                            {
                                var instrumentIdent = parameters[i];
                                var items = devices.FindAll(elem => (string.Compare(elem, instrumentIdent, StringComparison.InvariantCulture) == 0));
                                if (items.Count > 0)
                                {
                                    filteredDevices.Add(instrumentIdent);
                                }
                            }
                            devices = filteredDevices;
                        }
                        else
                        {
                            // Without an explicit list, every module registered by any driver
                            // instance, this one included, is removed from the reported list.
                            var usedModules = GetUsedModulesFromRegistry();
                            if (usedModules != null && usedModules.Count > 0)
                            {
                                devices.RemoveAll(usedModules.Contains);
                            }
                        }

                    }
                    else
                    {
                        // When free devices are not requested, the reported list is replaced by
                        // the modules this instance has registered.
                        devices = GetUsedModulesFromRegistryForDriverInstance();
                    }

                    if (devices != null)
                    {
                        foreach (var item in devices)
                        {
                            values = string.Concat(values, item, StrSepSendRecieve);
                        }
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Lists files in the driver assembly's folder; for run1.Acquity and run2.Acquity the reply
        /// is "run1;run2", with no trailing separator.
        /// </summary>
        private string ListDemoFileNames()
        {
            // find .ACQUITY files and return a ; separated list of names without extension
            string driverPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var files = Directory.GetFiles(driverPath, "*.Acquity");
            if (files == null || files.Length == 0)
            {
                return string.Empty;
            }

            string retValue = string.Empty;
            foreach (var file in files)
            {
                retValue = retValue + Path.GetFileNameWithoutExtension(file) + StrSepSendRecieve;
            }
            return retValue.TrimEnd(StrSepSendRecieve.ToCharArray());
        }

        /// <summary>
        /// Decides whether the live connection can serve as the temporary instance. It can only
        /// when the requested devices match the connected ones in count and key; otherwise a new
        /// LAN instance is built.
        /// </summary>
        private Result HandleCreateRealCommInstanceFromConfigPlugIn(string[] connectInfos)
        {
            ICollection<string> extractedDevices = ExtractDevicesFromSendRecieveRequest(connectInfos);

            bool createNewInstance = false;

            if (m_ConnectedDevices != null)
            {
                if (extractedDevices != null)
                {
                    // An empty request always forces a new instance, even when the counts match,
                    // such as 0 requested and 0 connected.
                    createNewInstance = extractedDevices.Count != m_ConnectedDevices.Count || extractedDevices.Count == 0;
                    if (!createNewInstance)
                    {
                        // Keys parsed from the requested entries must each be present among the
                        // connected serial numbers.
                        var deviceDictionary = m_ConfigHelper.GetConnectedDevicesDictionaryFromString(extractedDevices);
                        // check if values from here fits to decisions made during drivers instance creation                        
                        foreach (var item in deviceDictionary)
                        {
                            if (!m_ConnectedDevices.ContainsKey(item.Key))
                            {
                                createNewInstance = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    createNewInstance = true;
                }
            }
            else
            {
                createNewInstance = true;
            }

            //check if instance is already good
            if (!createNewInstance)
            {
                // Shares the live connection; later commands check for this sharing before closing
                // the temporary instance.
                m_TempComInstForConfiguration = m_CommunicationInstance;
                return Result.Success;
            }

            // create instance                         
            try
            {
                // Any exception from the LAN constructor, for example a missing communication
                // layer, is turned into Failed.
                m_TempComInstForConfiguration = new AcquityCommLan(this);
            }
            catch (Exception)
            {
                return Result.Failed;
            }
            return Result.Success;
            
        }

        #endregion

        #region Private helper
        /// <summary>
        /// The cleanup.
        /// </summary>
        private void Cleanup()
        {
            // Teardown order: the system device disconnects first, then the worker is cancelled
            // and the queues are cleared, and the connection is closed last.
            if (m_AcqDevice != null)
            {
                m_AcqDevice.OnDisconnect();
                DumpWithTime("Main device was disconnected!");
            }

            if (m_CommThread != null)
            {
                // Only asks the worker to stop; the worker checks the flag between requests.
                m_CommThread.CancelAsync();
                DumpWithTime("Communication thread in driver stopped!");
            }

            if (m_RequestQueue != null)
            {
                m_RequestQueue.Reset();
                // Queues a StopCommThread request after the reset, so the worker has an item to
                // take and then sees the cancellation.
                m_RequestQueue.Add(new AcquityRequest(Cmd.StopCommThread, false));
            }

            // A fixed half-second pause instead of a join; the worker may still be running when
            // the connection is closed below.
            Thread.Sleep(500);
            m_CommThread = null;


            m_IsConnected = false;

            if (m_CommunicationInstance != null)
            {
                m_CommunicationInstance.CloseComm();
                DumpWithTime("Communication instance was closed!");
            }
            if (m_DemoModeHelper != null)
            {
                // Closes the demo stream too, so playback or recording restarts on the next
                // connect.
                m_DemoModeHelper.CloseDemoStream();
            }

            // Debug output stops here; Connect reopens the file when debug mode is active.
            CloseDumpFile();
        }

        internal AcquityQueue<AcquityRequest> RequestQueue
        {
            get { return m_RequestQueue; }
        }

        internal AcquityQueue<AcquityResponse> ResponseQueue
        {
            get { return m_ResponseQueue; }
        }

        #region Config Handling

        /// <summary>
        /// Does nothing without a driver section, which leaves the mode at its default and the
        /// serial list null.
        /// </summary>
        private void RetrieveInfosFromConfig()
        {
            if (m_AcqConfig == null || m_AcqConfig.Driver == null)
            {
                return;
            }
             
            this.m_ConfigVersion = m_AcqConfig.Driver.ConfigVersion;
            m_OperationMode = m_AcqConfig.Driver.OperationMode;            
            // The helper is needed both for demo playback and for recording real data.
            if (m_OperationMode != OperationMode.OperateOnRealSystem && m_DemoModeHelper == null)
            {                                
                m_DemoModeHelper = new AcquityDemoModeHelper(this);                
            }

            if (m_AcqConfig.Driver.DebugModeActive)
            {
                CreateDumpFile();
            }                       

            // Rebuilt on every call, so a new configuration replaces the previous serial list.
            m_DevicesToConnectFromConfig = new List<string>();
            if (m_AcqConfig.Driver.DeviceConfigs != null)
            {
                m_DevicesToConnectFromConfig.AddRange(GetSerialNumbers(m_AcqConfig.Driver.DeviceConfigs));
            }
        }

        /// <summary>
        /// Gets the module identifier
        /// </summary>        
        /// <returns>module identifier</returns>
        private List<string> GetModuleIdentifier()
        {
            // get serial numbers of modules
            if (m_AcqConfig != null)
            {
                // Entries read "<TalrelorInstrumentType>#<serial>". A config without SerialNo gives
                // "<type>#" with nothing after the separator. These strings are what the registry
                // stores and what Connect compares. Returns null while no configuration is loaded.
                var devices = new List<string>();
                // Null entries in the device list are skipped.
                foreach (DeviceConfig cfg in m_AcqConfig.Driver.DeviceConfigs)
                {
                    if (cfg!=null)
                    {
                        devices.Add(string.Format(CultureInfo.InvariantCulture, "{0}#{1}", cfg.TalrelorInstrumentType, GetSerialNumber(cfg)));
                    }
                }
                return devices;
            }
            return null;
        }

        /// <summary>
        /// Returns the value of the first StringProperty named "SerialNo", or an empty string if
        /// none is found.
        /// </summary>
        private string GetSerialNumber(DeviceConfig cfg)
        {
            StringProperty sp;
            try
            {
                sp = cfg.StringProperties.Find(elem => elem.CmPropertyName == "SerialNo");
            }
                // catch exception in case of null reference - some not fully valid configuration version
            catch (ArgumentNullException)
            {
                sp = null;
            }
            catch (NullReferenceException)
            {
                sp = null;
            }
            if (sp!=null)
            {
                return sp.Value;
            }            
            return string.Empty;
        }

        /// <summary>
        /// Deferred iterator; a null or empty collection yields a single empty string, which later
        /// fails the check in DriverCheckConfigAgainstRealSystem.
        /// </summary>
        private IEnumerable<string> GetSerialNumbers<T>(ICollection<T> cfg)
            where T : DeviceConfig
        {
            if (cfg == null || cfg.Count == 0)
            {
                yield return string.Empty;
                yield break;
            }

            foreach (var deviceCfg in cfg)
            {
                yield return GetSerialNumber(deviceCfg);
            }
        }

        internal bool IsDemoModeActive()
        {
            // Recording mode counts as real here, so it connects over LAN.
            return m_OperationMode == OperationMode.OperateOnDemoData;
        }

        #endregion Config Handling

        internal void PrintToAuditTrail(AuditLevel level, string s)
        {
            // Messages are dropped before Init has created the system device, and empty messages
            // are dropped too.
            if (MainDevice != null && MainDevice.SystemDevice != null && !string.IsNullOrEmpty(s))
            {
                MainDevice.SystemDevice.AuditMessage(level, s);
            }
        }

        /// <summary>
        /// Gets GetDemoFileName
        /// </summary>
        /// <returns>
        /// demo file.
        /// </returns>
        internal string GetDemoFileName
        {
            get
            {
                if (m_AcqConfig != null && m_AcqConfig.Driver!=null)
                {
                    // Empty string when no configuration with a driver section is loaded.
                    return m_AcqConfig.Driver.DemoFile;
                }
                return string.Empty;
            }
        }

        #region Config-Real HW diff helper handling

        private void DriverCheckConfigAgainstRealSystem()
        {
            // The local host name is retrieved via SystemInformation.ComputerName.            
            Dictionary<string, string> dicGetInstruments = GetInstruments(SystemInformation.ComputerName);
            // Null means the GetInstruments command failed or returned nothing usable; the connect
            // is aborted.
            if (dicGetInstruments==null)
            {
                PrintToAuditTrail(AuditLevel.Error, Properties.Resources.Err_EmptyDeviceList);
                throw new Exception(Properties.Resources.Err_EmptyDeviceList);
            }

            // When no serial list has been read, m_ConnectedDevices keeps its previous content.
            if (m_DevicesToConnectFromConfig!=null)
            {
                StringBuilder sb = new StringBuilder(255);
                foreach (var instucment in dicGetInstruments)
                {
                    sb.AppendFormat(" {0} {1} ", instucment.Key,instucment.Value);
                }
                PrintToAuditTrail(AuditLevel.Information, "Acquity Driver log -> found instruments: " + sb);

                // Rebuilt on every connect; the 5 is only the starting capacity.
                m_ConnectedDevices = new Dictionary<string, string>(5);
                sb.Remove(0, sb.Length);
                foreach (var deviceName in m_DevicesToConnectFromConfig)
                {
                    sb.AppendFormat(" {0} ", deviceName);
                }

                PrintToAuditTrail(AuditLevel.Information, "Acquity Driver log -> instruments to connect from config: " + sb);
                foreach (var device in m_DevicesToConnectFromConfig)
                {
                    // Every configured serial number must appear in the reported list. A duplicate
                    // serial in the configuration makes Dictionary.Add throw an ArgumentException.
                    if (string.IsNullOrEmpty(device) || !dicGetInstruments.ContainsKey(device))
                    {
                        // device found in config which is not present in system retrieved                        
                        throw new Exception(Properties.Resources.Err_DeviceListInconsistent);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(device))
                        {
                            m_ConnectedDevices.Add(device, dicGetInstruments[device]);
                        }
                    }
                }
            }
        }

        #endregion

        #region Config version change handling

        /// <summary>
        /// The update configuration.
        /// </summary>
        private void UpdateConfiguration()
        {
            try
            {
                //update new config to m_AcqConfig
                m_AcqConfig = m_XmlHelper.Deserialize<Configuration>(m_Configuration);

                // throw exception here to force driver to convert configuration.
                if (m_AcqConfig == null || m_AcqConfig.Driver == null || m_AcqConfig.Driver.ConfigVersion < 3.0d)
                {
                    throw new Exception("Convert config, old config detected");
                }

                // Adjusts the pressure units in the deserialized configuration to the system
                // pressure unit setting.
                m_ConfigHelper.UpdatePresssureUnits(m_AcqConfig, m_AcqConfig.Driver.SystemPressureUnit); 
            }
            catch (Exception ex)
            {
                // Before Init there is no DDK audit trail, so the failure goes to Trace instead.
                if (m_Ddk != null)
                {
                    m_Ddk.AuditMessage(AuditLevel.Information, "Acquity MainDev log -> failed to deserialize config: " + ex.Message +
                                                               Environment.NewLine + ex.StackTrace);
                }
                else
                {
                    Trace.WriteLine("Acquity MainDev log -> failed to deserialize config: " + ex.Message +
                                                               Environment.NewLine + ex.StackTrace);
                }

                if (m_Ddk != null)
                {
                    m_Ddk.AuditMessage(AuditLevel.Normal, Properties.Resources.INF_ConvertingConfig);
                }

                // handle possible exception inside
                ParamtersForBuildingConfig parameters;

                bool demoMode = true;
                // An old configuration stores demo mode as a Driver parameter. A missing or
                // non-numeric node means demo, "1" means demo and any other integer means real.
                var demoModeNode = m_XmlHelper.SelectSingleNode(m_Configuration, "//Driver/Parameter[@name='Demo Mode']");
                int iValue;
                if (demoModeNode != null && int.TryParse(demoModeNode.InnerXml, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue))
                {
                    demoMode = iValue == 1;
                }

                // Opens a temporary connection to read the live configuration, status and plate
                // setup; when it fails, only an error is audited and the configuration stays
                // unconverted.
                if (CreateTemporaryCommInstanceAndGetCfgAndStatus(out parameters, demoMode))
                {
                    parameters.CmDefaultConfig = m_DefaultConfiguration;
                    parameters.CmCurrentConfig = m_Configuration;
                    // Attributes are taken from the original XML before it is replaced, so they
                    // can be applied to the new serialization.
                    this.m_Attributes = m_XmlHelper.GetAttributeValues(m_Configuration);

                    Configuration newConfig = m_ConfigHelper.ConvertConfigOldToNew(parameters);

                    if (newConfig != null)
                    {   
                        // Keeps the existing object when deserialization gave one and replaces
                        // only its Driver section.
                        if (m_AcqConfig == null)
                        {
                            m_AcqConfig = newConfig;
                        }
                        m_AcqConfig.Driver = newConfig.Driver;
                        
                        if (m_AcqConfig.Driver != null)
                        {
                            m_ConfigHelper.UpdatePresssureUnits(m_AcqConfig, m_AcqConfig.Driver.SystemPressureUnit);
                            // The converted configuration becomes the XML that the Configuration
                            // getter returns.
                            m_Configuration = m_XmlHelper.Serialize(m_AcqConfig);
                            m_Configuration = m_XmlHelper.SetAttributeValues(m_Configuration, this.m_Attributes);
                        }
                        else
                        {
                            if (m_Ddk != null)
                            {
                                m_Ddk.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture,
                                        Properties.Resources.ERR_GetXmlConfiguration, "MainDevice"));
                            }
                        }
                    }
                    else
                    {
                        if (m_Ddk != null)
                        {
                            m_Ddk.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture,
                                        Properties.Resources.ERR_GetXmlConfiguration, "MainDevice"));
                        }
                    }
                }
                else
                {
                    if (m_Ddk != null)
                    {
                        m_Ddk.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_ConvertConfiguration));
                    }
                }
                // The conversion path ends here, whether or not the conversion worked.
                return;
            }

            if (m_AcqConfig == null)
            {
                if (m_Ddk != null)
                {
                    m_Ddk.AuditMessage(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ERR_GetXmlConfiguration, "MainDevice"));
                }
                // this case can happen (UpdateConfiguration() is also used when reading the "Configuration" property), so call Cleanup().
                // Cleanup() is not self-containing, so call ErrorDisconnect(), which is the combination of Cleanup() and
                // disconnect data members in CM's specific memory.
                if (IsConnected)
                {
                    ErrorDisconnect();
                }
            } 
        }
        
        private bool CheckAcquityFrameworkInstallation(out string errMsg)
        {
            errMsg = string.Empty;
            try
            {
                // The instance is only constructed, never opened or kept; success just means
                // construction did not throw.
                new AcquityCommLan(this);
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
            return true;
        }

        #endregion
        #endregion
       
        #region connection info builder

        /// <summary>
        /// Builds the Options XML, for example
        /// &lt;Options&gt;&lt;RunTimeInMethod&gt;false&lt;/RunTimeInMethod&gt;&lt;HideAdditionalDataTabs&gt;false&lt;/HideAdditionalDataTabs&gt;&lt;MachineName&gt;HOST&lt;/MachineName&gt;&lt;SystemName&gt;X&lt;/SystemName&gt;&lt;Instruments&gt;&lt;Instrument&gt;T#1&lt;/Instrument&gt;&lt;/Instruments&gt;&lt;/Options&gt;.
        /// Any failure gives an empty string.
        /// </summary>
        private string BuildConnectInfo(IEnumerable<string> devices, bool createUniqueName)
        {
            string retValue;
            try
            {
                var doc = new XmlDocument();
                var options = doc.CreateElement("Options");
                doc.AppendChild(options);

                // runtime in method
                var option = doc.CreateElement("RunTimeInMethod");
                // InnerXml parses the value as markup, so text that is not valid XML content
                // throws and produces the empty result.
                option.InnerXml = RunTimeEnable;
                options.AppendChild(option);

                // additional data tabs
                option = doc.CreateElement("HideAdditionalDataTabs");
                option.InnerXml = DataTabsEnable;
                options.AppendChild(option);

                #region Generic remote parameters - must be used by every driver
                // MachineName - for communication between wdf plugin and driver

                option = doc.CreateElement("MachineName");
                option.InnerXml = SystemInformation.ComputerName;
                options.AppendChild(option);

                // systemName in xml
                option = doc.CreateElement("SystemName");
                if (createUniqueName)
                {
                    // Random name such as "TempInstance12345", used for temporary probe
                    // connections so they stay apart from this instance's own system name.
                    option.InnerXml = "TempInstance" + new Random().Next(Int32.MaxValue);
                }
                else
                {
                    if (m_AcqConfig != null && m_AcqConfig.Driver != null && m_AcqConfig.Driver.MainDevice != null)
                    {
                        // Regular name "<timebase>_<main instrument name>"; without a main device
                        // the suffix is "_LCSystem".
                        option.InnerXml = GetTimebaseName() + "_" + m_AcqConfig.Driver.MainDevice.InstrumentName;
                    }
                    else
                    {
                        option.InnerXml = GetTimebaseName() + "_LCSystem";
                    }
                }
                options.AppendChild(option);

                #endregion

                // Null devices leave out the Instruments element entirely, while an empty list
                // gives an empty element.
                if (devices!=null)
                {
                    // Devices
                    option = doc.CreateElement("Instruments");
                    foreach (var device in devices)
                    {
                        var instrument = doc.CreateElement("Instrument");
                        instrument.InnerXml = device;
                        option.AppendChild(instrument);
                    }
                    options.AppendChild(option);
                }                                

                // convert to string 
                retValue = options.OuterXml;
            }
            catch (Exception ex)
            {
                var msg = ex.Message + Environment.NewLine + ex.StackTrace;
                PrintToAuditTrail(AuditLevel.Information, "Acquity Driver log -> " + msg);
                retValue = string.Empty;
            }
            return retValue;
        }

        /// <summary>
        /// Uses this instance's connected devices when Connect has filled them, otherwise a connect
        /// string without instruments.
        /// </summary>
        private string BuildConnectInfo()
        {
            string retValue;
            try
            {
                if (m_ConnectedDevices != null)
                {
                    return BuildConnectInfo(ConnectedDevicesAsArray(), false);
                }
                else
                {
                    return BuildConnectInfo(null, false);
                }                
            }
            catch (Exception ex)
            {
                var msg = ex.Message + Environment.NewLine + ex.StackTrace;
                PrintToAuditTrail(AuditLevel.Information, "Acquity Driver log -> " + msg);
                retValue = string.Empty;
            }
            return retValue;
        }

        /// <summary>
        /// Builds "value#key" for every connected device; with {"S1":"V"} the list is ["V#S1"].
        /// Null before the first connect.
        /// </summary>
        private List<string> ConnectedDevicesAsArray()
        {
            if (m_ConnectedDevices != null)
            {
                var retValue = new List<string>(m_ConnectedDevices.Count);
                foreach (var item in m_ConnectedDevices.Keys)
                {
                    retValue.Add(m_ConnectedDevices[item] + StrSepAcquity + item);
                }

                return retValue;
            }
            return null;
        }

        #endregion

        #region Plate Setup check after connecting
        /// <summary>
        /// Returns false only when the instrument's plate setup cannot be read or, without
        /// autodetection, differs from the configuration. A missing sampler or plate configuration
        /// lets the connect continue.
        /// </summary>
        internal bool CheckPlateSetup()
        {
            if (m_AcqConfig == null || m_AcqConfig.Driver == null || m_AcqConfig.Driver.DeviceConfigs == null)
            {
                return true;
            }

            PlateConfig plateConfig = null;
            bool autodetectionSetting = false;
            try
            {

                var samplerCfg = m_AcqConfig.Driver.DeviceConfigs.Find(elem => elem.DeviceType == AcquityDeviceType.Sampler);
                if (samplerCfg != null)
                {
                    // found sampler cfg device in config
                    var samplerConfig = samplerCfg as SamplerConfig;
                    if (samplerConfig != null)
                    {
                        plateConfig = samplerConfig.PlateConfig;
                        // Autodetection is honoured only for configuration versions above 3.2, so
                        // a 3.2 configuration always gets the strict comparison.
                        if (m_AcqConfig.Driver.ConfigVersion > 3.2)
                        {
                            autodetectionSetting = samplerConfig.AllowUsersToChangeTrayType;
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            catch(Exception ex)
            {
                // Any lookup failure is treated like missing plate data: a warning and success.
                DumpWithTime("CheckPlateSetup exp while finding sampler. Exp details: ", ex.Message, ex.StackTrace);
                plateConfig = null;
            }

            if (plateConfig == null || plateConfig.PlateDefinitions == null || plateConfig.PlateDefinitions.Count==0)
            {
                PrintToAuditTrail(AuditLevel.Warning, Properties.Resources.Warning_ReadSamplerParametersFromConfig);
                DumpWithTime("Data from configuration seems to be missing. PlateConfig or plateDefinitions was null.");
                return true;
            }

            // Keyed by plate position; when two plates share a position, only the first one is
            // kept.
            var configurationPlates = new Dictionary<int, string>();
            foreach (Plate item in plateConfig.PlateDefinitions)
            {
                if (item != null && !configurationPlates.ContainsKey(item.Position))
                {
                    configurationPlates.Add(item.Position, item.PlateName);
                }
            }

            // plate info is not cached, always read it from the system
            var response = DirectExecutionOfCommand(Cmd.GetPlateSetup);
            // check if response is success and not empty
            if (response.Success)
            {
                var xml = response.GetValueOfTypeFromObjectArr<string>();
                if (string.IsNullOrEmpty(xml))
                {
                    DumpWithTime("Plate setup was empty");
                    PrintToAuditTrail(AuditLevel.Error, Properties.Resources.ERR_NoPlateConfigured);
                    return false;
                }
                
                // read current number of plates and compare agains configuration
                var nodesFound = m_XmlHelper.SelectNodes(xml, "//PlateDef/Name");
                if (nodesFound == null)
                {
                    DumpWithTime("Failed to get node //PlateDef/Name");
                    PrintToAuditTrail(AuditLevel.Error, Properties.Resources.ERR_NoPlateConfigured);
                    return false;
                }

                if (!autodetectionSetting)
                {
                    // Demo mode skips the comparison once a plate setup could be read.
                    if (IsDemoModeActive())
                    {
                        return true;
                    }

                    // Counts must match first. For configuration {1:"A", 2:"B"} and instrument
                    // names ["A","C"] the counts agree, but "C" is missing, so the check fails.
                    if (nodesFound.Count != configurationPlates.Count)
                    {
                        DumpWithTime("Number of plates is different. Plates in cfg {0}, plates in Talrelor xml {1}.", configurationPlates.Count, nodesFound.Count);
                        DumpWithTime("Plate setup from cfg: {0}", m_Configuration);
                        DumpWithTime("Plate setup from Acquity: {0}", xml);
                        PrintToAuditTrail(AuditLevel.Error, Properties.Resources.ERR_PlateSetupChanged);
                        return false;
                    }
                    else
                    {
                        
                        foreach (XmlNode node in nodesFound)
                        {
                            // Compared by InnerXml, so names match as they appear in the XML,
                            // including escaped characters.
                            string name = node.InnerXml;
                            if (!configurationPlates.ContainsValue(name))
                            {
                                DumpWithTime("Plate name has changed");
                                PrintToAuditTrail(AuditLevel.Error, Properties.Resources.ERR_PlateSetupChanged);
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    // update config
                    if (!IsDemoModeActive())
                    {
                        // With autodetection the instrument's setup is taken over by the main
                        // device instead of being compared.
                        MainDevice.UpdateCurrentPlateSetup(xml);
                    }
                }

            }
            else
            {
                DumpWithTime("Failed to get plate setup:{0}", response.ErrMessage);
                PrintToAuditTrail(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture, Properties.Resources.Err_ExecutingFrameworkCmd,
                    Properties.Resources.FctName_GetPlateSetup));
                return false;
            }

            return true;
        }
        #endregion

        #region Reset communication instance for lan reconnect and demo mode switch
        /// <summary>
        /// Rebuilds the live connection with the stored connect string and starts a new worker. The
        /// queues are kept, and m_IsConnected is not changed.
        /// </summary>
        internal CmdResponse ResetCommunicationInstance()
        {
            if (m_CommThread != null)
            {
                m_CommThread.CancelAsync();
                DumpWithTime("ResetCommunicationInstance stopped comm thread");
            }
            if (m_RequestQueue != null)
            {
                m_RequestQueue.Add(new AcquityRequest(Cmd.StopCommThread, false));
                m_RequestQueue.Reset();
            }
            
            m_CommThread = null;

            if (m_CommunicationInstance != null)
            {
                m_CommunicationInstance.CloseComm();
            }

            m_CommunicationInstance = null;
            // Forces a full garbage collection after the old instance has been closed and
            // released.
            GC.Collect();

            if (IsDemoModeActive())
            {                
                // Relies on m_DemoModeHelper, which RetrieveInfosFromConfig creates whenever the
                // mode is not real.
                m_CommunicationInstance = new AcquityCommDemo(m_DemoModeHelper);
            }
            else
            {
                try
                {
                    m_CommunicationInstance = new AcquityCommLan(this);
                }
                catch (Exception)
                {
                    DumpWithTime("ResetCommunicationInstance failed to create new AcquityCommLan instance after reset");
                    // On failure the connection stays null and no worker is started.
                    return new CmdResponse(Result.Failed, Properties.Resources.HID_NotInstalledWrongVersion);
                }
            }

            // Reuses the connect string built by the last Connect.
            m_CommunicationInstance.InitComm(m_ConnectInfo);
            DumpWithTime("ResetCommunicationInstance new comm instance was created");

            m_CommThread = new BackgroundWorker
            {
                WorkerSupportsCancellation = true
            };
            m_CommThread.DoWork += DoWork;
            m_CommThread.RunWorkerAsync();
            
            DumpWithTime("ResetCommunicationInstance new comm thread is running");

            return new CmdResponse(Result.Success);            
        }
        #endregion

        #region Instrument name update

        private string GetTimebaseName()
        {
            // Empty when the DDK is not set or no instrument bit is set.
            if (m_Ddk == null)
            {
                return string.Empty;
            }
            var timebaseId = GetTimebaseId();
            if (timebaseId != null)
            {
                return m_Ddk.GetInstrumentName((InstrumentID)timebaseId);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Checks bits 0 to 15 of the instrument map in ascending order, and each match overwrites
        /// the last, so the highest set bit wins. A map of 5 (bits 0 and 2) gives Ins3, and 0 gives
        /// null.
        /// </summary>
        private InstrumentID? GetTimebaseId()
        {
            InstrumentID? timeBaseId = null;

            if (m_Ddk == null)
            {
                return timeBaseId;
            }
         
            var value = m_Ddk.InstrumentMap;
            if (value != null)
            {
                long ins1 = 1;
                if ((value.Value & ins1) == ins1)
                    timeBaseId = InstrumentID.Ins1;

                long ins2 = 2;
                if ((value.Value & ins2) == ins2)
                    timeBaseId = InstrumentID.Ins2;

                long ins3 = 4;
                if ((value.Value & ins3) == ins3)
                    timeBaseId = InstrumentID.Ins3;

                long ins4 = 8;
                if ((value.Value & ins4) == ins4)
                    timeBaseId = InstrumentID.Ins4;

                long ins5 = 16;
                if ((value.Value & ins5) == ins5)
                    timeBaseId = InstrumentID.Ins5;

                long ins6 = 32;
                if ((value.Value & ins6) == ins6)
                    timeBaseId = InstrumentID.Ins6;

                long ins7 = 64;
                if ((value.Value & ins7) == ins7)
                    timeBaseId = InstrumentID.Ins7;

                long ins8 = 128;
                if ((value.Value & ins8) == ins8)
                    timeBaseId = InstrumentID.Ins8;

                long ins9 = 256;
                if ((value.Value & ins9) == ins9)
                    timeBaseId = InstrumentID.Ins9;

                long ins10 = 512;
                if ((value.Value & ins10) == ins10)
                    timeBaseId = InstrumentID.Ins10;

                long ins11 = 1024;
                if ((value.Value & ins11) == ins11)
                    timeBaseId = InstrumentID.Ins11;

                long ins12 = 2048;
                if ((value.Value & ins12) == ins12)
                    timeBaseId = InstrumentID.Ins12;

                long ins13 = 4096;
                if ((value.Value & ins13) == ins13)
                    timeBaseId = InstrumentID.Ins13;

                long ins14 = 8192;
                if ((value.Value & ins14) == ins14)
                    timeBaseId = InstrumentID.Ins14;

                long ins15 = 16384;
                if ((value.Value & ins15) == ins15)
                    timeBaseId = InstrumentID.Ins15;

                long ins16 = 32768;
                if ((value.Value & ins16) == ins16)
                    timeBaseId = InstrumentID.Ins16;
            
            }
            return timeBaseId;
        }
        #endregion
        #region Config and Real System Info retrieving and combining

        /// <summary>
        /// Opens a throwaway connection on the shared m_CommunicationInstance field to read
        /// configuration, status and plate setup. It closes and clears the field in every path
        /// after construction.
        /// </summary>
        private bool CreateTemporaryCommInstanceAndGetCfgAndStatus(out ParamtersForBuildingConfig configParams, bool isDemoMode)
        {
            bool retValue = false;
            configParams = new ParamtersForBuildingConfig();
            if (isDemoMode)
            {
                // Uses its own new demo helper, not the shared m_DemoModeHelper.
                m_CommunicationInstance = new AcquityCommDemo(new AcquityDemoModeHelper(this));
            }
            else
            {
                try
                {
                    m_CommunicationInstance = new AcquityCommLan(this);
                }
                catch (Exception)
                {
                    // If the LAN constructor fails, the field keeps its previous value and
                    // conversion cannot proceed.
                    return false;
                }
            }

            // Asks for the instrument list before InitComm and falls back to a connect string
            // without instruments when the call fails.
            CmdResponse response = m_CommunicationInstance.ExceuteCmd(Cmd.GetInstruments, SystemInformation.ComputerName);
            string devices;
            if (response.Success)
            {
                devices = BuildConnectInfo(response.GetValueOfTypeFromObjectArr<string[]>(), true);
            }
            else
            {
                devices = BuildConnectInfo(null, true);
            }

            
            if (!string.IsNullOrEmpty(devices))
            {
                m_CommunicationInstance.InitComm(devices);
                if (m_CommunicationInstance.IsCommGood())
                {
                    //SystemSettings
                    response = m_CommunicationInstance.ExceuteCmd(Cmd.GetConfiguration);
                    if (response.Success)
                    {
                        configParams.TalrelorConfig = response.GetValueOfTypeFromObjectArr<string>();
                    }
                    response = m_CommunicationInstance.ExceuteCmd(Cmd.StatusDetail);
                    if (response.Success)
                    {
                        configParams.TalrelorStatus = response.GetValueOfTypeFromObjectArr<string>();
                    }
                    response = m_CommunicationInstance.ExceuteCmd(Cmd.GetPlateSetup);
                    if (response.Success)
                    {
                        configParams.TalrelorPlateSetup = response.GetValueOfTypeFromObjectArr<string>();
                    }

                    retValue = true;
                }
            }
            // Afterwards the field is null, so Connect creates a new instance.
            m_CommunicationInstance.CloseComm();
            m_CommunicationInstance = null;
            return retValue;
        }

        /// <summary>
        /// Drops the command word; ["Cmd","T#1","T#2"] gives ["T#1","T#2"], a single word gives an
        /// empty list, and null or empty input gives null.
        /// </summary>
        private ICollection<string> ExtractDevicesFromSendRecieveRequest(string[] req)
        {
            if (req == null || req.Length == 0)
            {
                return null;
            }

            var currentDevices = new List<string>(req);
            if (currentDevices.Count>0)
            {
                currentDevices.RemoveAt(0);
            }

            return currentDevices;
        }
        #endregion
        #region Demo Mode
        #endregion

        internal double? ConfigVersion
        {
            get
            {
                // Null when no configuration with a driver section is loaded.
                if (m_AcqConfig!=null && m_AcqConfig.Driver!=null)
                {
                    return m_AcqConfig.Driver.ConfigVersion;
                }
                return null;
            }
        }

        internal SupportedTimeUnits SupportedTimeUnits
        {
            get { return m_SupportedTimeUnits; }
        }

        #region Registry Helper

        /// <summary>
        /// Combines the entries of every instance value into one list and keeps duplicates, which
        /// Connect uses to detect shared modules. Returns null when the key is missing or cannot be
        /// read, and an empty list when it has no values.
        /// </summary>
        private List<string> GetUsedModulesFromRegistry()
        {
            try
            {
                RegistryKey machineKey = Registry.LocalMachine;
                RegistryKey key = machineKey.OpenSubKey(AcquityUsedModulesRegistryKey, false);

                if (key == null)
                {
                    return null;
                }

                List<string> retValue = new List<string>();

                var valueNames = key.GetValueNames();
                if (valueNames != null)
                {
                    foreach (var valueName in valueNames)
                    {
                        // The unnamed default value is skipped.
                        if (!string.IsNullOrEmpty(valueName))
                        {
                            var registryValue = key.GetValue(valueName);
                            if (registryValue != null)
                            {
                                var value = Convert.ToString(registryValue, CultureInfo.InvariantCulture);
                                if (!string.IsNullOrEmpty(value))
                                {
                                    retValue.AddRange(value.Split(new string[] { StrSepSendRecieve }, StringSplitOptions.RemoveEmptyEntries));
                                }
                            }
                        }
                    }
                }
                return retValue;
            }
            catch(Exception e)
            {
                DumpWithTime("Failed to read data from registry. Exp msg: {0}, stack trace: {1}", e.Message, e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Reads only this instance's value; an empty list when the value is missing, null when the
        /// key is missing or reading fails.
        /// </summary>
        private List<string> GetUsedModulesFromRegistryForDriverInstance()
        {
            try
            {
                RegistryKey machineKey = Registry.LocalMachine;
                RegistryKey key = machineKey.OpenSubKey(AcquityUsedModulesRegistryKey, false);

                if (key == null)
                {
                    return null;
                }

                List<string> retValue = new List<string>();
                // get value for own driver instance                
                var value = Convert.ToString(key.GetValue(PrivateRegistryKey, string.Empty), CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(value))
                {
                    retValue.AddRange(value.Split(new string[] { StrSepSendRecieve }, StringSplitOptions.RemoveEmptyEntries));
                    return retValue;
                }
                return retValue;
            }
            catch (Exception e)
            {
                DumpWithTime("Failed to read data from registry. Exp msg: {0}, stack trace: {1}", e.Message, e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Adds or removes this instance's value under HKEY_LOCAL_MACHINE. Writing there needs
        /// suitable rights, and every failure, including the checks below, is only dumped.
        /// </summary>
        private void WriteUsedModulesToRegistry(List<string> usedModules, bool addModules)
        {
            try
            {
                RegistryKey machineKey = Registry.LocalMachine;
                RegistryKey key = machineKey.OpenSubKey(AcquityUsedModulesRegistryKey, true);

                if (key == null)
                {
                    if (addModules)
                    {
                        // The key is created only when adding; removing with no key does nothing.
                        key = machineKey.CreateSubKey(String.Format(CultureInfo.InvariantCulture, @"{0}\", AcquityUsedModulesRegistryKey));
                    }
                }
                if (addModules)
                {
                    // check if key exists 
                    RegistryKey driverInstanceKey = key.OpenSubKey(PrivateRegistryKey);
                    if (driverInstanceKey != null)
                    {
                        // throw here something other than InvalidOperationException, since it could come true
                        throw new InvalidOperationException("System with same name on same instrument exists already. Please change system name.");
                    }

                    var registeredModules = GetUsedModulesFromRegistry();
                    // Any module already listed by any instance, including an earlier value of
                    // this same instance, stops the add.
                    if (registeredModules != null && registeredModules.Exists(usedModules.Contains))
                    {
                        // very strange, but it is only this case, since we had checked this already
                        throw new InvalidOperationException("Module with name {0} is already used by other driver instance.");
                    }

                    var value = new StringBuilder();
                    foreach (var module in usedModules)
                    {
                        // Each entry is followed by ";", so ["T#1","T#2"] is stored as "T#1;T#2;".
                        value.AppendFormat(CultureInfo.InvariantCulture, @"{0}{1}", module, StrSepSendRecieve);
                    }

                    key.SetValue(PrivateRegistryKey, value.ToString());
                }
                else if (key!=null)
                {
                    // Passing false tolerates a missing value.
                    key.DeleteValue(PrivateRegistryKey, false);
                }
            }
            catch (Exception e)
            {
                DumpWithTime("Failed to read write to registry. Exp msg: {0}, stack trace: {1}", e.Message, e.StackTrace);
            }
        }

        private string PrivateRegistryKey
        {
            get
            {
                // Name "<timebase>.<main instrument name>". It needs a loaded configuration with a
                // main device, and every caller catches the exception thrown otherwise.
                return String.Format(CultureInfo.InvariantCulture, @"{0}.{1}", GetTimebaseName(), m_AcqConfig.Driver.MainDevice.InstrumentName);
            }
        }

        /// <summary>
        /// change old registry entry after creating new connection
        /// </summary>
        /// <param name="newInstrumentName"></param>
        private void UpdateUsedModulesInRegistry(string newInstrumentName)
        {
            // Moves this instance's value from the old timebase name to the new one. Failures,
            // such as a missing value, are only dumped.
            try
            {
                RegistryKey machineKey = Registry.LocalMachine;
                RegistryKey key = machineKey.OpenSubKey(AcquityUsedModulesRegistryKey, true);
                if (key != null)
                {
                    var formerValueName = String.Format(CultureInfo.InvariantCulture, @"{0}.{1}", m_InstrumentName, m_AcqConfig.Driver.MainDevice.InstrumentName);
                    var newValueName = String.Format(CultureInfo.InvariantCulture, @"{0}.{1}", newInstrumentName, m_AcqConfig.Driver.MainDevice.InstrumentName);

                    RenameKeyValue(key, formerValueName, newValueName);
                    m_Ddk.AuditMessage(AuditLevel.Information, String.Format(@"Acquity driver renamed used modules registry key {0} to {1}.", formerValueName, newValueName));
                
                }
            }
            catch (Exception e)
            {
                DumpWithTime("Failed to update used modules in registry. Exp msg: {0}, stack trace: {1}", e.Message, e.StackTrace);
            }
        }

        // https://msdn.microsoft.com/en-us/library/microsoft.win32.registrykey.valuecount(v=vs.110).aspx example 2
        public void RenameKeyValue(RegistryKey parentKey, string keyValueName, string newKeyValueName)
        {
            // Rename is a copy followed by a delete. If the old value is missing, GetValueKind
            // throws an IOException first, so nothing changes.
            CopyKeyValue(parentKey, keyValueName, newKeyValueName);
            parentKey.DeleteValue(keyValueName);
        }

        // https://msdn.microsoft.com/en-us/library/microsoft.win32.registrykey.valuecount(v=vs.110).aspx example 2
        public void CopyKeyValue(RegistryKey parentKey, string keyNameValueToCopy, string newKeyValueName)
        {
            object objValue = parentKey.GetValue(keyNameValueToCopy);
            // The value kind is copied too, so the string type of the stored list is preserved.
            RegistryValueKind valKind = parentKey.GetValueKind(keyNameValueToCopy);
            parentKey.SetValue(newKeyValueName, objValue, valKind);
        }

        private void OnInstrumentNameChanged(InstrumentNameChangedArgs args)
        {
            // Rename events for other instruments are ignored.
            if (IsMyInstrumentId(args.ID))
            {
                if (!string.IsNullOrEmpty(args.NewName))
                {
                    // Must run before m_InstrumentName is updated, because the rename builds the
                    // old value name from it.
                    UpdateUsedModulesInRegistry(args.NewName);
                    m_InstrumentName = args.NewName;
                }
                else
                {
                    m_Ddk.AuditMessage(AuditLevel.Error, String.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_CouldNotUpdateStoredUsedModules));
                }
            }
        }

        private bool IsMyInstrumentId(InstrumentID instrumentId)
        {
            // Compares with the nullable ID, so it is false while the instrument map has no bit
            // set.
            return instrumentId == GetTimebaseId();
        }

        #endregion

        internal CmdResponse DirectExecutionOfCommand(Cmd cmd, params object[] parameters)
        {
            // Waits at most 2000 ms for the critical section; a timeout comes back as a Failed
            // response.
            return ExecutedCommad(cmd, 2000, parameters);
        }

        /// <summary>
        /// Runs the request on a new thread and waits up to 5 s. It returns the thread's Response
        /// object, which is Success from the constructor unless the thread saw a bad connection.
        /// After a timeout it returns Success while the thread keeps running.
        /// </summary>
        internal CmdResponse DirectExecutionOfCommandWithFireAndForget(AcquityRequest req)
        {
            const int WAIT_TIME_IN_MS = 5000;

            var threadParams = new ThreadParameters(req, true);
            var thread = new Thread(ExecuteCmdInSeparateThread) { Name = @"ExecuteCmdInSeparateThread" };
            thread.Start(threadParams);

            try
            {
                if (thread.Join(WAIT_TIME_IN_MS))
                {
                    return threadParams.Response;
                }
            }
            catch (Exception ex)
            {
                PrintToAuditTrail(AuditLevel.Information,
                    String.Format("Exp in join for fire and forget: {0}{1}{2}", ex.Message, System.Environment.NewLine,
                                  ex.StackTrace));
            }
            return new CmdResponse(Result.Success);
        }

        /// <summary>
        /// Starts the request on its own thread and returns at once; the result arrives in the
        /// response queue with the original request attached. A null request is ignored.
        /// </summary>
        internal void ExecuteBlockingCall(AcquityRequest request)
        {
            if (request != null)
            {
                var threadParams = new ThreadParameters(request, false);
                var thread = new Thread(ExecuteCmdInSeparateThread) { Name = @"ExecuteCmdInSeparateThread" };
                thread.Start(threadParams);
            }
        }

        private void ExecuteCmdInSeparateThread(object parameters)
        {
            var threadParams = parameters as ThreadParameters;
            if (threadParams == null)
            {
                return;
            }
            // A bad connection only marks the response Failed; the command is still attempted
            // below.
            if (!m_CommunicationInstance.IsCommGood())
            {
                threadParams.Response = new CmdResponse(Result.Failed);
            }

            CmdResponse response;
            try
            {
                // These threads call the connection directly without taking
                // m_WhSyncWorkerAndDirectCalls.
                response = m_CommunicationInstance.ExceuteCmd(threadParams.Cmd, threadParams.Params);
            
                if (!threadParams.IsFireAndForgetRequest && response!=null)
                {
                    m_ResponseQueue.Add(new AcquityResponse(response, threadParams.Request));
                }

            }
            catch (Exception ex)
            {
                if (!threadParams.IsFireAndForgetRequest)
                {
                    // A blocking caller gets the exception as a Failed response instead of no
                    // response.
                    m_ResponseQueue.Add(new AcquityResponse(new CmdResponse(Result.Failed, ex.Message + Environment.NewLine + ex.StackTrace), threadParams.Request));
                }
            }
        }

        /// <summary>
        /// Serializes one command on the shared connection. A bad connection, a lock timeout or an
        /// exception all come back as a Failed response; nothing is thrown to the caller.
        /// </summary>
        private CmdResponse ExecutedCommad(Cmd cmd, int waitTimeInMs, object[] parameters)
        {
            bool lockTaken = false;
            if (!m_CommunicationInstance.IsCommGood())
            {
                return new CmdResponse(Result.Failed);
            }
            
            try
            {
                // StopCommThread never reaches the instrument; it cancels the worker, waits one
                // second and reports success.
                if (cmd== Cmd.StopCommThread && m_CommThread!=null)
                {
                    m_CommThread.CancelAsync();
                    Thread.Sleep(1000);
                    return new CmdResponse(Result.Success);
                }

                CmdResponse response;
                if (m_WhSyncWorkerAndDirectCalls.EnterCriticalSection(waitTimeInMs))
                {
                    lockTaken = true;
                    response = m_CommunicationInstance.ExceuteCmd(cmd, parameters);

                    // The flag is cleared before the explicit exit so the finally block does not
                    // release twice; if ExceuteCmd throws, the finally block releases the section.
                    lockTaken = false;
                    m_WhSyncWorkerAndDirectCalls.ExitCriticalSection();
                    return response;
                }
                else
                {
                    // A lock timeout becomes an exception that the catch below turns into a Failed
                    // response carrying this message.
                    throw new Exception(string.Format("Failed to get lock for cmd:{0} with timeout in ms: {1}", cmd, waitTimeInMs));
                }
            }
            catch (Exception ex)
            {
                return new CmdResponse(Result.Failed, ex.Message + Environment.NewLine + ex.StackTrace);
            }
            finally
            {
                if (lockTaken)
                {
                    m_WhSyncWorkerAndDirectCalls.ExitCriticalSection();
                }
            }
        }

        internal Dictionary<string, string> GetInstruments(string machineName)
        {
            // Call method "GetInstruments" of framework dll.  
            CmdResponse response = DirectExecutionOfCommand(Cmd.GetInstruments, machineName);

            // Null when the command failed, so callers treat null as no instruments found.
            if (response.Success && m_ConfigHelper!=null)
            {
                var arrInstruments = response.GetValueOfTypeFromObjectArr<string[]>();
                return m_ConfigHelper.GetConnectedDevicesDictionaryFromString(arrInstruments);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Is executed in a thread separate from the GUI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            DumpWithTime("Acquity Driver log -> Comm thread has started work.");
            var worker = sender as BackgroundWorker;
            
            try
            {
                // The outer loop keeps the worker alive while the request queue is unusable; the
                // inner loop handles requests one at a time while the queue is usable.
                while (!e.Cancel && !IsCancellationPending(worker))
                {
                    while (m_RequestQueue.IsGood() && !e.Cancel && !IsCancellationPending(worker))
                    {
                        // A null item means the queue was empty, so the worker waits for data and
                        // then checks cancellation again.
                        var request = m_RequestQueue.RemoveFirstItem();
                        if (request == null)
                        {
                            // no request in queue, lets wait for new request
                            m_RequestQueue.WaitForData();
                            continue;                                   
                        }

                        // The worker passes -1 as the lock wait time, unlike the 2000 ms used for
                        // direct calls.
                        var response = ExecuteRequest(request);
                        // Responses are dropped when the response queue is not usable.
                        if (response != null && m_ResponseQueue.IsGood())
                        {   
                            m_ResponseQueue.Add(response);
                        }
                    }

                    // Polls every 250 ms until cancelled while the request queue is not usable.
                    if (!m_RequestQueue.IsGood() && !e.Cancel && !IsCancellationPending(worker))
                    {
                        // wait until somebody forced cm exit
                        Thread.Sleep(250);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the worker; only a new Connect or ResetCommunicationInstance
                // starts another.
                PrintToAuditTrail(AuditLevel.Information, string.Format(@"Acquity Driver CommThread. Exp: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
            }

            DumpWithTime("Acquity Driver log -> Comm thread has finished.");

        }

        private static bool IsCancellationPending(BackgroundWorker worker)
        {
            // A null sender counts as not cancelled.
            return worker != null && worker.CancellationPending;
        }

        /// <summary>
        /// Executes the request on the communication instance.
        /// </summary>
        /// <param name="request">The storage area for the data.</param>
        /// <returns>Acquity response</returns>
        private AcquityResponse ExecuteRequest(AcquityRequest request)
        {
            if (request == null)
            {
                return null;
            }

            try
            {
                // ExecutedCommad reports failures as responses. The response wraps the original
                // request so consumers can match the two.
                var response = ExecutedCommad(request.RequestedCommand, -1, request.Parameters);
                return new AcquityResponse(response, request);                
            }
            catch(Exception ex)
            {
                PrintToAuditTrail(AuditLevel.Information, string.Format("Acquity Driver log -> CommThread Exp: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
                return null;
            }                        
            
        }

        #region Demo Mode stuff

        internal void WriteDemoModeData(string channelId, int numBytes, ref byte[] dataBuffer)
        {
            // Recording happens only in RecordRealSystemData mode.
            if (OperationMode == OperationMode.RecordRealSystemData && m_DemoModeHelper != null)
            {
                m_DemoModeHelper.WriteData(channelId, numBytes, ref dataBuffer);
            }
        }

        internal void WriteDemoHeaderData(DemoModeChannelHeader header)
        {
            if (OperationMode == OperationMode.RecordRealSystemData && m_DemoModeHelper != null)
            {
                m_DemoModeHelper.WriteDemoHeaderData(header);
            }
        }

        internal List<DemoModeChannelHeader> ReadDemoHeaderData()
        {
            // Demo data is read only in OperateOnDemoData mode; null otherwise.
            if (OperationMode == OperationMode.OperateOnDemoData && m_DemoModeHelper != null)
            {
                return m_DemoModeHelper.ReadHeaderDataFromDemoFile();
            }
            return null;
        }

        internal void RegisterChannelForDemoRead(DemoModeChannelHeader header)
        {
            if (OperationMode == OperationMode.OperateOnDemoData && m_DemoModeHelper != null)
            {
                m_DemoModeHelper.RegisterChannel(header);
            }
        }

        internal void UnregisterChannelForDemoRead(string channelName)
        {
            if (OperationMode == OperationMode.OperateOnDemoData && m_DemoModeHelper != null)
            {
                m_DemoModeHelper.UnregisterChannelForDemoRead(channelName);
            }
        }

        internal void StopDemoMode()
        {
            if (m_OperationMode == OperationMode.OperateOnDemoData && m_DemoModeHelper != null)
            {
                m_DemoModeHelper.CloseDemoStream();
                m_DemoModeHelper.IdleState();
            }
        }

        internal int GetRetentionTimeOffsetInMs(string channelId)
        {
            if (m_OperationMode == OperationMode.OperateOnDemoData && m_DemoModeHelper != null)
            {
                return m_DemoModeHelper.GetRetentionTimeOffsetInMs(channelId);
            }
            // Outside demo mode there is no offset.
            return 0;
        }

        internal void SetRetentionTimeOffsetInMs(string channelId, int timeInMs)
        {
            if (m_OperationMode == OperationMode.OperateOnDemoData && m_DemoModeHelper != null)
            {
                m_DemoModeHelper.SetRetentionTimeOffsetInMs(channelId, timeInMs);
            }
        }

        internal void StartClock(string channelId)
        {
            if (m_OperationMode == OperationMode.OperateOnDemoData && m_DemoModeHelper != null)
            {
                m_DemoModeHelper.StartClock(channelId);
            }
        }

        internal void ChangeToSystemState(AcquitySystemState newState)
        {
            // no matter that this is only called in simulation mode.
            if (m_DemoModeHelper != null)
            {
                m_DemoModeHelper.SetCurrentState(newState);
            }
        }

        #endregion

        /// <summary>
        /// Carries one command to a separate thread and holds the response shown to the
        /// fire-and-forget caller. The response starts as Success.
        /// </summary>
        internal class ThreadParameters
        {
            private readonly Cmd m_Cmd;
            private readonly bool m_FireAndForget;
            private readonly object[] m_Params;
            private readonly AcquityRequest m_Request;
            private CmdResponse m_Response;

            /// <summary>
            /// Built without a request, so Request and Callback are null.
            /// </summary>
            internal ThreadParameters(Cmd cmd, bool fireAndForget, params object[] parameters)
            {
                m_Cmd = cmd;
                m_Params = parameters;
                m_FireAndForget = fireAndForget;
                m_Response = new CmdResponse(Result.Success);
            }

            internal ThreadParameters(AcquityRequest request, bool fireAndForget)
            {
                if (request != null)
                {
                    m_Cmd = request.RequestedCommand;
                    m_Params = request.Parameters;
                    m_FireAndForget = fireAndForget;
                    m_Request = request;
                    m_Response = new CmdResponse(Result.Success);
                }
                else
                {
                    // Requests are required here, because the response queue entry must refer back
                    // to them.
                    throw new ArgumentNullException("request");
                }   
            }

            internal Cmd Cmd
            {
                get { return m_Cmd; }
            }

            internal bool IsFireAndForgetRequest
            {
                get { return m_FireAndForget; }
            }

            internal AcquityRequest Request
            {
                get { return m_Request; }
            }

            internal AcquityCallBack Callback
            {
                get
                {
                    if (m_Request == null)
                    {
                        return null;
                    }
                    return m_Request.CallBack;
                }
            }

            internal object[] Params
            {
                get { return m_Params; }
            }

            internal CmdResponse Response
            {
                get { return m_Response; }
                set { m_Response = value; }
            }
        }

        #region Debug
        /// <summary>
        /// Creates the dump file.
        /// </summary>
        private void CreateDumpFile()
        {
            // Only one file is open at a time; later calls keep writing to it.
            if (m_DebugFile != null)
            {
                return;
            }

            string strExecutablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Named from the current short date and time with ':', '.' and '/' replaced by '_';
            // for example, the time part "10:15" becomes "10_15".
            string createdDumpFileName = @"AcquityDriver_" + DateTime.Now.ToShortDateString() + @"_" + DateTime.Now.ToShortTimeString();
            createdDumpFileName = createdDumpFileName.Replace(@":", @"_");
            createdDumpFileName = createdDumpFileName.Replace(@".", @"_");
            createdDumpFileName = createdDumpFileName.Replace(@"/", @"_");

            createdDumpFileName = createdDumpFileName + @".dmp";

            string acquityDumpFile = Path.Combine(strExecutablePath, createdDumpFileName);
            
            // FileMode.Create truncates a file of the same name, so dumps started within the same
            // named time share one file.
            FileStream fs = File.Open(acquityDumpFile, FileMode.Create);
            
            m_DebugFile = new StreamWriter(fs);
            m_DebugFile.WriteLine("======================================================================");
            m_DebugFile.WriteLine("Driver created at " + DateTime.Now + " " + DateTime.Now.Millisecond);
            m_DebugFile.WriteLine(@"");
        }

        /// <summary>
        /// Closes the dump file.
        /// </summary>
        private void CloseDumpFile()
        {
            if (m_DebugFile != null)
            {
                m_DebugFile.Flush();
                m_DebugFile.Close();
                // Cleared so that the next connect in debug mode can open a new file.
                m_DebugFile = null;
            }
        }

        /// <summary>
        /// Synchronized locks on this instance, so lines from the worker and other threads are
        /// written one at a time.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)] 
        internal void DumpWithTime(string line, params object[] args)
        {
            try
            {
                StringBuilder result = new StringBuilder();
                DateTime current_time = DateTime.Now;
                result.Append(current_time.ToString());
                result.Append(" ");
                result.Append(current_time.Millisecond.ToString());
                result.Append("\t");
                // Without args the line is written as it is, so braces in it are kept; with args
                // it is formatted.
                if (args.Length > 0)
                {
                    result.AppendFormat(line, args);
                }
                else
                {
                    result.Append(line);
                }
                // The line is always built but is written only while a debug file is open.
                if (m_DebugFile != null)
                {
                    m_DebugFile.WriteLine(result.ToString());
                }
            }
            catch { }
        }
        #endregion
        /// <summary>
        /// Dispose closes only the worker/direct-call critical section; the other resources are
        /// released in Exit.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);            
        }

        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!m_IsDisposed)
            {
                
                if (disposing)
                {
                    if (m_WhSyncWorkerAndDirectCalls!=null)
                    {
                        m_WhSyncWorkerAndDirectCalls.Close();
                        m_WhSyncWorkerAndDirectCalls = null;
                    }
                }
                
                //cleanup managed resources
                m_IsDisposed = true;
            }
        }
    }
}
