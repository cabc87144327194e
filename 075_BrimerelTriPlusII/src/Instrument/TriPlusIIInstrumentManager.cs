/*
 * Wraps an autosampler driver for a host application. It creates the driver and its remote,
 * scheduler and configuration services, connects through a router endpoint, and turns method
 * scripts, vial ranges and sequence rows into jobs queued with the scheduler. Polling calls such
 * as GetStatus, GetStatus2 and RunFinish copy driver status and job results into
 * m_PalPlusDriverData and m_TriPlusIIVirInstData, and they move a virtual-instrument state that
 * callers read. The expected order is Startup, Connect, Initialize, then repeated GetStatus polls.
 * A run starts through StartSequence, StartRunWithVials or StartOfflineRun and ends through
 * RunFinish or StopRun. Job updates arrive on driver threads and are stored under the static
 * m_Lock, which the public operations also take.
 */
#region Using directives

#endregion

namespace Brimerel.TriPlusII.Instrument
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using System.Threading;
    using Ctc.Palplus.Integration.Driver;
    using Ctc.Palplus.Integration.Driver.ClientServer;
    using Ctc.Palplus.Integration.Driver.Controls;
    using Ctc.Palplus.Integration.Driver.Modules;
    using Ctc.Palplus.Integration.Driver.Scheduled;
    using Ctc.Palplus.Integration.Driver.Brimerel;
    using Definitions;
    using DataObjects;
    using Brimerel.GCMS.Xcalibur;
    using Services;
    using Utilities;
    using Ctc.Palplus.Integration.Driver.DataExchange;
    using Module = DataObjects.Module;

    #endregion

    /// <summary>
    ///   Summary description for TriPlusInstrumentManager
    /// </summary>
    public class TriPlusIIInstrumentManager
    {
        #region Public Events
        /// <summary>
        ///   For the TriPlus, this event is triggered when the 'SignalInjected' notification is sent from the IBrimerelTriPlus.
        /// </summary>
        public event DataEventHandler SampleInjected;

        #endregion

        #region Fields

        /// <summary>
        /// Connect copies this onto the remote service just before it connects, so a change takes
        /// effect at the next Connect. When the robot type does not match, Connect turns auto
        /// reconnect off on the remote service, whatever this field holds.
        /// </summary>
        public bool AutoReconnect = true;

        /// <summary>
        /// The router port
        /// </summary>
        public int RouterPort = 63000;

        /// <summary>
        /// Role this manager claims on the router. Connect checks availability for it and connects
        /// with it. IsSameModelConnected compares it with a role string in which any text other
        /// than "GC1" is read as GC2.
        /// </summary>
        public ClientRole GCName = ClientRole.GC1;

        /// <summary>
        /// The error handling mode
        /// </summary>
        public ErrorReactionMode ErrorHandleMode = ErrorReactionMode.StopCurrentScriptExecution;

        /// <summary>
        /// The router service address list
        /// </summary>
        List<IPAddress> RouterServiceAddressList = new List<IPAddress>();

        /// <summary>
        /// The mask address list
        /// </summary>
        List<IPAddress> MaskAddressList = new List<IPAddress>();

        /// <summary>
        /// The application environment
        /// </summary>
        public AppEnvironment AppEnvironment = new AppEnvironment();

        /// <summary>
        /// Time stamp written at every state change together with m_TickCount. The elapsed-time
        /// checks in GetStatus read only m_TickCount.
        /// </summary>
        private DateTime m_waitTime;
        /// <summary>
        /// Environment.TickCount at the last state change. GetStatus compares it with
        /// InstEnvironment.Instance.WaitBeforeContinue, so each timed transition happens at least
        /// that many milliseconds after the previous one.
        /// </summary>
        private int m_TickCount = Environment.TickCount;

        /// <summary>
        /// Firmware and hardware version strings captured when Connect accepts the robot. IsAlive
        /// and GetPalPlusDriverData blank TriPlusIIVirInstData.Version whenever the link is down,
        /// so GetPalPlusDriverData copies these cached strings back in on every poll. Connect
        /// resets both to empty when the link fails or the robot type does not match.
        /// </summary>
        private string m_AutosamplerSoftwareVersion = "";
        private string m_AutosamplerProductVersion = "";

        /// <summary>
        /// Maps each client name to the monitor types it registered through AddClientMonitor. A
        /// name leaves this map when its list becomes empty or when CheckTimerClientMonitor finds
        /// the client silent.
        /// </summary>
        private Dictionary<string, List<eMonitorType>> m_ClientNameToMonitorTypes = new Dictionary<string, List<eMonitorType>>();
        /// <summary>
        /// Maps each client name to the Environment.TickCount of its last sign of life. Only
        /// IsSetupClientMonitor creates entries, so SetClientAlive for a name that has no entry
        /// changes nothing. CheckTimerClientMonitor treats a gap of 10000 ms as a lost client.
        /// </summary>
        private Dictionary<string, int> m_ClientNameLastAliveTime = new Dictionary<string, int>();

        // used to throw Disconnect warning
        private bool IsNotAliveStatus = true;
        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// The instance starts in Error until a connection and Initialize move it on.
        /// </summary>
        public TriPlusIIInstrumentManager()
        {
            try
            {
                this.m_waitTime = DateTime.Now;
                this.m_TickCount = Environment.TickCount;
                // GetStatus2 maps Error to NotConnected, so callers see NotConnected from a new
                // instance until Initialize sets NotReady.
                this.m_TriPlusIIVirInstData.eStatus = VirInstStatus.Error;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        ~TriPlusIIInstrumentManager()
        {
        }

        #endregion

        #region Public Methods
        private System.Threading.ReaderWriterLock rwl = new ReaderWriterLock();

        /// <summary>
        /// Builds the driver and its services while holding m_Lock. Connect calls this after an
        /// earlier Disconnect while it already holds m_Lock; because a C# lock is reentrant for the
        /// thread that owns it, that nested call does not block. Exceptions are only logged, which
        /// can leave the services null; IsAlive and IsConnected then report the instrument as not
        /// connected.
        /// </summary>
        public void Startup()
        {
            lock (m_Lock)
            {
                try
                {
                    // Reads the file version of the assembly whose code called Startup. When that
                    // assembly has no AssemblyFileVersionAttribute, the logged version is empty.
                    object[] obj = System.Reflection.Assembly.GetCallingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false);
                    string avrsion = (obj.Length == 0) ? "" : ((AssemblyFileVersionAttribute)obj[0]).Version;
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::Startup() - Path = " + Assembly.GetExecutingAssembly().Location
                        + " Version = " + avrsion);
                    InitTriPlusIIData();
                    // InitDriver assigns m_remoteService, m_ConfigurationService and
                    // m_driverService and attaches the job and notification handlers. Almost every
                    // other method depends on those fields being set here.
                    InitDriver();
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Takes down what InitDriver built. The handlers are removed before m_driver.Shutdown, so
        /// no late notification or job update reaches this instance. All service references are
        /// then cleared, so IsConnected and IsAlive report false afterwards. When m_driver is
        /// already null, nothing happens, so a second call returns without effect.
        /// </summary>
        public void Shutdown()
        {
            lock (m_Lock)
            {
                try
                {
                    if (m_driver != null)
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusInstrumentManager::Shutdown()");
                        if (m_driverService != null)
                        {
                            m_driverService.NotificationReceived -= new System.EventHandler<NotificationEventArgs>(this.m_driverService_NotificationReceived);
                            m_driverService.JobUpdated -= new System.EventHandler<JobEventArgs>(this.m_driverService_JobUpdated);
                            m_driverService = null;
                        }
                        m_driver.Shutdown();
                        m_driver = null;
                        m_ConfigurationService = null;
                        m_remoteService = null;
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Returns "address:RouterPort" for the local address that shares a subnet with one of the
        /// client addresses, or an empty string when the argument is null or no local address
        /// matches. Client addresses are tried in list order; for each one, local addresses are
        /// tried in the order GetAllNetworkIPAddresses returns them, and the first match wins. For
        /// example, with two local interfaces where only the second shares the first client's
        /// subnet, the result is the second interface's address followed by ":63000" at the default
        /// port.
        /// </summary>
        public string GetRouterServiceAddress(List<System.Net.IPAddress> ipAddressList)
        {
            string routerServiceAddress = "";
            if (ipAddressList != null)
            {
                LogUtility.LogMessage("*** InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::GetRouterServiceAddress()");

                // Both lists are rebuilt from the network adapters on every call. MaskAddressList
                // is filled through the ref argument and is read by index alongside
                // RouterServiceAddressList, so MaskAddressList[j] is the mask for
                // RouterServiceAddressList[j].
                this.RouterServiceAddressList = GenericUtilities.GetAllNetworkIPAddresses(ref this.MaskAddressList);

                if (RouterServiceAddressList != null && RouterServiceAddressList.Count > 0)
                {
                    string ipEndpoint = "";
                    // Only logs each candidate endpoint; ipEndpoint holds the last one and is not
                    // returned.
                    foreach (IPAddress routerServiceAddressItem in RouterServiceAddressList)
                    {
                        ipEndpoint = routerServiceAddressItem.ToString() + ":" + RouterPort;
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " Server Router Service: " + ipEndpoint);
                    }
                }
                else
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " Server Router Service: None!!!");
                }

                // The break below stops at the first client address that found a match, so a later
                // client address never replaces an earlier result.
                for (int i = 0; i < ipAddressList.Count; i++)
                {
                    LogUtility.LogMessage("Client IP Address: " + ipAddressList[i].ToString());
                    for (int j = 0; j < RouterServiceAddressList.Count; j++)
                    {
                        // The subnet test uses the local interface's own mask, taken from the
                        // parallel mask list, and not any mask of the client.
                        if (RouterServiceAddressList[j].IsInSameSubnet(ipAddressList[i], MaskAddressList[j]))
                        {
                            routerServiceAddress = RouterServiceAddressList[j].ToString() + ":" + RouterPort;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(routerServiceAddress))
                    {
                        break;
                    }
                }
            }
            return routerServiceAddress;
        }

        /// <summary>
        /// Exposes the state that GetStatus and the run methods update. The getter takes no lock.
        /// </summary>
        public TriPlusIIVirInstData TriPlusIIVirInstData
        {
            get
            {
                return m_TriPlusIIVirInstData;
            }
        }

        #region For BrimerelGCMSDriverClient

        /// <summary>
        /// Null before Startup, after Shutdown, and when InitDriver failed before fetching the
        /// scheduler service.
        /// </summary>
        public IPalPlusSchedulerService DriverService
        {
            get
            {
                return m_driverService;
            }
        }

        public IPalPlusConfigurationService ConfigurationService
        {
            get
            {
                return m_ConfigurationService;
            }
        }

        /// <summary>
        /// Reading this property writes state. It refreshes m_PalPlusDriverData.Status from the
        /// scheduler. When any service is missing or the link is down, it marks the driver
        /// Disconnected and blanks the status message and both version strings. It is true only
        /// when the resulting status is neither Disconnected nor None, so a connected link whose
        /// driver still reports None counts as not alive. The property takes no lock itself; most
        /// of its callers in this class already hold m_Lock.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                if ((m_remoteService == null) || (this.m_driverService == null) || (!IsConnected))
                {
                    this.m_PalPlusDriverData.Status = PalPlusDriverState.Disconnected;
                    m_TriPlusIIVirInstData.StatusMessage = ResourceUtility.GetString("General_Status_Disconnected");
                    m_TriPlusIIVirInstData.Version.FWVersion = "";
                    m_TriPlusIIVirInstData.Version.HWVersion = "";
                }
                else
                {
                    this.m_PalPlusDriverData.Status = m_driverService.DriverStatus;
                }
                bool retValue = ((m_PalPlusDriverData.Status != PalPlusDriverState.Disconnected) &&
                        (m_PalPlusDriverData.Status != PalPlusDriverState.None));
                return retValue;
            }
        }

        /// <summary>
        /// Reflects only the remote link, not the driver status. IsAlive adds the driver-status
        /// test on top of this.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool retValue = ((m_remoteService != null) && (m_remoteService.IsConnected));
                return retValue;
            }
        }

        /// <summary>
        /// Rebuilds the module inventory from the configuration service on each call and stores it
        /// in m_ModuleData before returning it. When the instrument is not alive, the result is an
        /// empty TriPlusIIInstrumentData without client configuration. Each module family is
        /// queried in its own try block, so an exception in one family is logged and the other
        /// families are still collected. The returned object can therefore be partly filled.
        /// </summary>
        public TriPlusIIInstrumentData GetModules()
        {
            lock (m_Lock)
            {
                m_ModuleData = new TriPlusIIInstrumentData();
                if (!IsAlive)
                {
                    return m_ModuleData;
                }
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::GetModules()");
                // Returns the byte array cached by the thread that Connect starts, or null while
                // that thread has not yet stored it.
                m_ModuleData.ClientConfiguration = this.GetClientConfiguration();

                IEnumerable<IModule> iModules = null;
                ParameterCollection paraColl = null;
                try
                {
                    // Every tool module becomes a SyringeModule. The IsType checks run in the
                    // order gas, liquid, fiber (either SPME tool type), fiber arrow, Itex, so a
                    // module that passes several checks takes the first match.
                    iModules = m_ConfigurationService.QueryModules("ITool");
                    if (iModules != null)
                    {
                        foreach (IModule imodule in iModules)
                        {
                            SyringeModule module = null;
                            module = new SyringeModule();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            paraColl = imodule.GetParameters();
                            // Volume is read in µL and Length in mm, so the stored numbers are in
                            // those units. A missing parameter leaves the property at its default.
                            if (paraColl.HasParameter("Volume"))
                            {
                                module.Volume = paraColl.GetValue("Volume", "µL");
                            }

                            if (paraColl.HasParameter("Length"))
                            {
                                module.Length = paraColl.GetValue("Length", "mm");
                            }

                            if (imodule.IsType<IToolGas>())
                            {
                                module.Type = eSyringeType.Gas;
                            }
                            else if (imodule.IsType<IToolLiquid>())
                            {
                                module.Type = eSyringeType.Liquid;
                            }
                            else if (imodule.IsType<ToolSPME>() || imodule.IsType<ToolSPME2>())
                            {
                                module.Type = eSyringeType.Fiber;
                            }
                            else if (imodule.IsType<ToolSPMEArrow>())
                            {
                                module.Type = eSyringeType.FiberArrow;
                            }
                            else if (imodule.IsType<IToolItex>())
                            {
                                module.Type = eSyringeType.Itex;
                            }
                            else
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::GetModules - Module = " + imodule.Name + " Unknown type = " + imodule.ModuleTypeName);
                            }

                            // Tools whose Type is still Unknown after the checks are left out of
                            // the list.
                            if (module.Type != eSyringeType.Unknown)
                            {
                                m_ModuleData.Syringes.Add(module);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    // Injectors are tested as ArrowInjector, then OcInjector, then Injector, and
                    // take the first type that matches. An injector whose Type stays None is not
                    // listed.
                    iModules = m_ConfigurationService.QueryModules("IInjector");
                    if (iModules != null)
                    {
                        InjectorModule module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new InjectorModule();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            paraColl = imodule.GetParameters();
                            if (imodule.IsType<ArrowInjector>())
                            {
                                module.Type = eInjectorType.Arrow;
                            }
                            else if (imodule.IsType<OcInjector>())
                            {
                                module.Type = eInjectorType.OC;
                            }
                            else if (imodule.IsType<Injector>())
                            {
                                module.Type = eInjectorType.Present;
                            }
                            else
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::GetModules - Module = " + imodule.Name + " Unknown type = " + imodule.ModuleTypeName);
                            }

                            if (module.Type != eInjectorType.None)
                            {
                                m_ModuleData.Injectors.Add(module);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    // Wash stations follow the same pattern, tested as Standard, Large_Volume,
                    // then Fast_Wash. A station whose Type stays None is not listed.
                    iModules = m_ConfigurationService.QueryModules("IWashStation");
                    if (iModules != null)
                    {
                        WashStationModule module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new WashStationModule();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            paraColl = imodule.GetParameters();
                            if (imodule.IsType<StandardWashStation>())
                            {
                                module.Type = eModuleWashStationType.Standard;
                            }
                            else if (imodule.IsType<LargeVolumeWashStation>())
                            {
                                module.Type = eModuleWashStationType.Large_Volume;
                            }
                            else if (imodule.IsType<FastWashStation>())
                            {
                                module.Type = eModuleWashStationType.Fast_Wash;
                            }
                            else
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::GetModules - Module = " + imodule.Name + " Unknown type = " + imodule.ModuleTypeName);
                            }

                            if (module.Type != eModuleWashStationType.None)
                            {
                                m_ModuleData.WashStations.Add(module);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    // Agitators, stacks (listed as cooled trays), fiber conditioning stations,
                    // arrow conditioning stations and heatex stirrers carry only a name and an
                    // address. No type test is applied, so every module the query returns is
                    // added.
                    iModules = m_ConfigurationService.QueryModules("IAgitator");
                    if (iModules != null)
                    {
                        AgitatorModule module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new AgitatorModule();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            m_ModuleData.Agitators.Add(module);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    iModules = m_ConfigurationService.QueryModules("IStack");
                    if (iModules != null)
                    {
                        CooledTrayModule module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new CooledTrayModule();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            m_ModuleData.CooledTrays.Add(module);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    iModules = m_ConfigurationService.QueryModules("FiberConditioningStationDescription");
                    if (iModules != null)
                    {
                        ConditioningStationModule module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new ConditioningStationModule();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            m_ModuleData.ConditioningStations.Add(module);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    iModules = m_ConfigurationService.QueryModules("SPMEArrowCondDescription");
                    if (iModules != null)
                    {
                        ArrowConditioningStationModule module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new ArrowConditioningStationModule();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            m_ModuleData.ArrowConditioningStations.Add(module);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    iModules = m_ConfigurationService.QueryModules("HeatexStirrerDescription");
                    if (iModules != null)
                    {
                        HeatexStirrerModule module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new HeatexStirrerModule();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            m_ModuleData.HeatexStirrers.Add(module);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    // A rack missing Description or Count is logged and still added, with that
                    // property left at its default. Count is unboxed with an (int) cast, so the
                    // stored value must be an int. Any exception ends this family's loop and keeps
                    // the racks added so far.
                    iModules = m_ConfigurationService.QueryModules("IRack");
                    if (iModules != null)
                    {
                        RackModule module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new RackModule();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            paraColl = imodule.GetParameters();
                            if (paraColl.HasParameter("Description"))
                            {
                                module.Description = paraColl.GetValue("Description").ToString();
                            }
                            else
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::GetModules - Module = " + imodule.Name + " Missing Description!");
                            }

                            if (paraColl.HasParameter("Count"))
                            {
                                module.Count = (int)paraColl.GetValue("Count");
                            }
                            else
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::GetModules - Module = " + imodule.Name + " Missing Count!");
                            }

                            if (paraColl.HasParameter("TrayType"))
                            {
                                module.TrayType = (string)paraColl.GetValue("TrayType");
                            }

                            m_ModuleData.Racks.Add(module);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    // Trays are read exactly like racks and also use RackModule, but they go into
                    // the Trays list.
                    iModules = m_ConfigurationService.QueryModules("ITray");
                    if (iModules != null)
                    {
                        RackModule module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new RackModule();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            paraColl = imodule.GetParameters();
                            if (paraColl.HasParameter("Description"))
                            {
                                module.Description = paraColl.GetValue("Description").ToString();
                            }
                            else
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::GetModules - Module = " + imodule.Name + " Missing Description!");
                            }

                            if (paraColl.HasParameter("Count"))
                            {
                                module.Count = (int)paraColl.GetValue("Count");
                            }
                            else
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::GetModules - Module = " + imodule.Name + " Missing Count!");
                            }

                            if (paraColl.HasParameter("TrayType"))
                            {
                                module.TrayType = (string)paraColl.GetValue("TrayType");
                            }

                            m_ModuleData.Trays.Add(module);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    // Barcode readers and MHE adapters are plain Module entries holding a name and
                    // an address.
                    iModules = m_ConfigurationService.QueryModules("BarcodeReaderDescription");
                    if (iModules != null)
                    {
                        Module module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new Module();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            m_ModuleData.BarcodeReaders.Add(module);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                try
                {
                    iModules = m_ConfigurationService.QueryModules("MheAdapterDescription");
                    if (iModules != null)
                    {
                        Module module = null;
                        foreach (IModule imodule in iModules)
                        {
                            module = new Module();
                            module.ID = imodule.Name;
                            module.Address = imodule.Address.AbsoluteUri;
                            m_ModuleData.Adapters.Add(module);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                // Water removal stations come from three sources in priority order. First come
                // children named "Waste" of each wash station, then WasteVialDescription modules,
                // then ItemPositionDescription modules. The later two skip any module whose
                // address is already listed, so a position found by several queries appears once,
                // with the ID and type from the first source that found it.
                try
                {
                    WaterRemovalModule module = null;
                    // An exception anywhere in this block, including from this first query, skips
                    // the remaining water removal sources but keeps the stations already added.
                    foreach (IModule imodule in this.ConfigurationService.QueryModules("IWashStation"))
                    {
                        var wasteItem = imodule.GetChildByName("Waste");
                        if (wasteItem != null)
                        {
                            module = new WaterRemovalModule();
                            // The ID combines both names: a wash station "Wash1" with child
                            // "Waste" gives "Wash1 - Waste". The address is the child's own
                            // address, and that address is what the duplicate checks below
                            // compare.
                            module.ID = string.Format("{0} - {1}", imodule.Name, wasteItem.Name);
                            module.Address = wasteItem.Address.AbsoluteUri;
                            module.Type = eModuleWaterRemovalStationType.WasteVial;
                            m_ModuleData.WaterRemovalStations.Add(module);

                        }
                    }

                    iModules = this.ConfigurationService.QueryModules("WasteVialDescription");
                    if (iModules != null)
                    {
                        foreach (IModule imodule in iModules)
                        {
                            if (!this.m_ModuleData.WaterRemovalStations.Any(m => m.Address == imodule.Address.AbsoluteUri))
                            {
                                module = new WaterRemovalModule();
                                module.ID = imodule.Name;
                                module.Address = imodule.Address.AbsoluteUri;
                                module.Type = eModuleWaterRemovalStationType.WasteVial;
                                m_ModuleData.WaterRemovalStations.Add(module);
                            }
                        }
                    }

                    iModules = this.ConfigurationService.QueryModules("ItemPositionDescription");
                    if (iModules != null)
                    {
                        foreach (IModule imodule in iModules)
                        {
                            if (!this.m_ModuleData.WaterRemovalStations.Any(m => m.Address == imodule.Address.AbsoluteUri))
                            {
                                module = new WaterRemovalModule();
                                module.ID = imodule.Name;
                                module.Address = imodule.Address.AbsoluteUri;
                                module.Type = eModuleWaterRemovalStationType.ItemPosition;
                                m_ModuleData.WaterRemovalStations.Add(module);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return m_ModuleData;
            }
        }

        /// <summary>
        /// True when the configuration lists at least one barcode reader. A failed query is logged
        /// and reported as false; this includes a null configuration service before Startup.
        /// </summary>
        public bool IsBarcodeModuleAvailable()
        {
            lock (m_Lock)
            {
                IEnumerable<IModule> iModules = null;
                try
                {
                    // if it exists barcode reader, return true
                    iModules = m_ConfigurationService.QueryModules("BarcodeReaderDescription");
                    if ((iModules != null) && (iModules.Count() > 0))
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// The user switch IsReadBarcode is tested first, so no driver query happens when barcode
        /// reading is switched off.
        /// </summary>
        public bool IsBarcodeAvailable()
        {
            lock (m_Lock)
            {
                // if Disable Read Barcode is checked, return false
                if (!IsReadBarcode)
                {
                    return false;
                }

                // if it exists barcode reader, return true
                return this.IsBarcodeModuleAvailable();
            }
        }

        /// <summary>
        /// Depends only on the IsReadBarcode switch. Unlike IsBarcodeAvailable, it ignores whether
        /// a reader is installed.
        /// </summary>
        public bool IsBarcodeDisable()
        {
            bool retValue = false;

            lock (m_Lock)
            {
                retValue = !IsReadBarcode;
            }
            return retValue;
        }

        /// <summary>
        /// StartSequence sets this flag when it starts the sequence run. StartSequence also tests
        /// it to decide whether a call should start the run or only register the next row.
        /// </summary>
        public bool IsRunningXcaliburSequence()
        {
            lock (m_Lock)
            {
                try
                {
                    return m_TriPlusIIVirInstData.SampleInfo.IsRunningXcaliburSequence;
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns at once when already connected. Otherwise the scheduler is configured, the
        /// router is asked whether the GCName role is free at the address, and a connection is made
        /// only when it is. When Disconnect ran before, the driver is first rebuilt with Shutdown
        /// and Startup. The port argument is used only for logging; the remote service is addressed
        /// by IP string and role.
        /// </summary>
        public void Connect(IPAddress address, int port)
        {
            lock (m_Lock)
            {
                if (IsConnected)
                {
                    return;
                }

                // Disconnect sets m_DisconnectWasCalled only after it has dropped a live link. A
                // Connect that follows a skipped or failed Disconnect therefore keeps the current
                // driver.
                if (m_DisconnectWasCalled)
                {
                    // Shutdown the current driver
                    Shutdown();
                    // Re-Startup the driver so there is a fresh start at connecting
                    Startup();
                    m_DisconnectWasCalled = false;
                }

                // Get the scheduler and do the configuration.
                var schedulerConfiguration = new SchedulerConfiguration
                {
                    ErrorReactionMode = this.ErrorHandleMode,
                    ResetRobotWhenGoingIdle = true,
                    AutomaticResetOnAbort = true,
                    AutomaticResetOnError = true,
                    DisableTerminalStopDuringRun = true
                };

                // The configuration is sent before every connection attempt, so a changed
                // ErrorHandleMode takes effect at the next Connect. No try surrounds this call, so
                // if Startup left m_driverService null, the exception leaves Connect.
                this.m_driverService.SetConfiguration(schedulerConfiguration);

                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " GCName: " + GCName);
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ErrorReactionMode: " + ErrorHandleMode);

                var routerEndpoint = new IPEndPoint(address, port);
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " EndPoint: " + routerEndpoint.ToString());
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " m_remoteService.CheckAvailability - Begin");
                // When the role is not free at that address, the method only logs and returns.
                // Fields from any earlier connection are left as they were.
                if (m_remoteService.CheckAvailability(address.ToString(), GCName))
                {
                    this.m_remoteService.AutoReconnect = AutoReconnect;
                    try
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " m_remoteService.Connect - Begin m_remoteService.AutoReconnect = " + m_remoteService.AutoReconnect);
                        // A failed connect is only logged; the IsConnected test below decides what
                        // follows.
                        m_remoteService.Connect(address.ToString(), GCName, GCName.ToString());
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " m_remoteService.Connect - End");
                    }
                    catch (Exception ex)
                    {
                        LogUtility.LogError(ex);
                    }

                    if (IsConnected)
                    {
                        var info = m_ConfigurationService.GetSystemInformation();
                        LogUtility.LogMessage("AutosamplerTypeInformation = " + info.AutosamplerTypeInformation + " - HWVersion = " + info.AutosamplerProductVersion.ToString()
                            + " - FWVersion = " + info.AutosamplerSoftwareVersion.ToString()
                            + " - DriverVersion = " + info.DriverVersion.ToString());
                        // The connected robot must match TriPlusType. On a mismatch, auto
                        // reconnect is turned off before disconnecting, so the remote service does
                        // not reconnect to that robot, and the address and version fields are
                        // cleared.
                        PALRobotType palRobotType = info.RobotType;

                        // TriPlusType: 0 - Triplus, 1 - PalPlus
                        if ((TriPlusType == 0 && palRobotType == PALRobotType.Triplus) ||
                            (TriPlusType == 1 && palRobotType == PALRobotType.PalPlus))
                        {
                            // Recorded only for an accepted robot; IsSameModelConnected compares
                            // against this string.
                            m_ipAddress = address.ToString();

                            m_AutosamplerSoftwareVersion = info.AutosamplerSoftwareVersion.ToString();
                            m_AutosamplerProductVersion = info.AutosamplerProductVersion.ToString();
                            m_TriPlusIIVirInstData.Version.FWVersion = info.AutosamplerSoftwareVersion.ToString();
                            m_TriPlusIIVirInstData.Version.HWVersion = info.AutosamplerProductVersion.ToString();

                            // The client configuration is read on a separate STA thread, so
                            // Connect returns without waiting for it. Until that thread stores
                            // ClientConfigurationByteArray, GetClientConfiguration returns null.
                            ThreadUtility.StartThread("LoadDriverInformation", true, ApartmentState.STA, new ThreadUtility.ThreadMethod(this.LoadDriverInfosThreadMethod));
                        }
                        else
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:Connect - Error - Mismatch TriPlusType = " + TriPlusType + " - PALRobotType = " + palRobotType.ToString());
                            m_remoteService.AutoReconnect = false;
                            m_remoteService.Disconnect();
                            m_ipAddress = "";
                            m_AutosamplerSoftwareVersion = "";
                            m_AutosamplerProductVersion = "";
                        }
                    }
                    else
                    {
                        // The connection failed after a positive availability check. The address
                        // and versions are cleared so no later call treats old values as current.
                        m_ipAddress = "";
                        m_AutosamplerSoftwareVersion = "";
                        m_AutosamplerProductVersion = "";
                    }
                }
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " m_remoteService.CheckAvailability - End");
            }
        }

        /// <summary>
        /// True only when the stored address string, the role and the live link all match. Any role
        /// string other than "GC1" is read as GC2, and the port is not compared. For example, after
        /// Connect to an address as GC1, asking about the same address with "GC2" returns false.
        /// </summary>
        public bool IsSameModelConnected(IPAddress address, int port, string GCName)
        {
            lock (m_Lock)
            {
                try
                {
                    ClientRole clientRole = (GCName == "GC1") ? ClientRole.GC1 : ClientRole.GC2;
                    if ((m_ipAddress == address.ToString())
                        && (this.GCName == clientRole) && IsConnected)
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusInstrumentManager:CheckAvailability - Connected to the same address and mode");
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// Asks the router whether the role is free at the address, without connecting. Returns
        /// false when m_remoteService is null, which is the case before Startup or after Shutdown.
        /// The port appears only in the log line.
        /// </summary>
        public bool CheckAvailability(IPAddress address, int port, string GCName)
        {
            lock (m_Lock)
            {
                var routerEndpoint = new IPEndPoint(address, port);
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " EndPoint: " + routerEndpoint.ToString() + " - GCName = " + GCName);
                if (m_remoteService != null)
                {
                    ClientRole clientRole = (GCName == "GC1") ? ClientRole.GC1 : ClientRole.GC2;
                    return m_remoteService.CheckAvailability(address.ToString(), clientRole);
                }
                else
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " m_remoteService == nullptr ");
                }
                return false;
            }
        }
        /// <summary>
        /// Stops any run first, so the operation lock is released and run data cleared while the
        /// link still exists, then drops the link. Whatever the link state, the address is cleared
        /// and the state goes to Error. IsNotAliveStatus is set to true, so the next alive poll in
        /// GetStatus runs its cleanup. A later Connect and Initialize are needed to leave Error.
        /// </summary>
        public void Disconnect()
        {
            lock (m_Lock)
            {
                try
                {
                    StopRun();
                    if (IsConnected)
                    {
                        try
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:Disconnect - Begin m_driverService.Disconnect()");
                            m_remoteService.Disconnect();
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:Disconnect - End m_driverService.Disconnect()");

                            // The next Connect reads this flag, rebuilds the driver and clears it.
                            this.m_DisconnectWasCalled = true;
                        }
                        catch (Exception ex)
                        {
                            LogUtility.LogError(ex);
                        }
                    }
                    m_ipAddress = "";
                    IsNotAliveStatus = true;
                    m_TriPlusIIVirInstData.eStatus = VirInstStatus.Error;
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager " + m_TriPlusIIVirInstData.eStatus.ToString());
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// This starts the NotReady to ReadyToDownload handshake that GetStatus completes once the driver
        /// is Connecting or Idle.
        /// </summary>
        public bool Initialize()
        {
            lock (m_Lock)
            {
                // Overwrites any current state, even Running, without aborting anything. A run in
                // progress continues in the driver while GetStatus waits for the driver to report
                // Connecting or Idle.
                m_TriPlusIIVirInstData.eStatus = VirInstStatus.NotReady;
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager " + m_TriPlusIIVirInstData.eStatus.ToString());
                m_waitTime = DateTime.Now;
                m_TickCount = Environment.TickCount;
                
                // Always returns true; readiness is reported later by GetStatus.
                return true;
            }
        }

        /// <summary>
        /// Returns the cached array without contacting the driver. It is null until
        /// LoadDriverInfosThreadMethod has stored it after an accepted Connect.
        /// </summary>
        public byte[] GetClientConfiguration()
        {
            try
            {
                lock (m_Lock)
                {
                    if (this.ClientConfigurationByteArray != null)
                    {
                        return this.ClientConfigurationByteArray;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// Meant to be polled. Each call first refreshes driver status and job results through
        /// GetPalPlusDriverData, then derives eStatus. The result is Error when services are
        /// missing or the link or driver is down; NotReady waits for Connecting or Idle. In a
        /// sequence run, a timed ladder moves Downloading to PreparingForRun to ReadyForRun, each
        /// step WaitBeforeContinue ms after the last change. Any exception sets ReadyToDownload.
        /// </summary>
        public VirInstStatus GetStatus()
        {
            lock (m_Lock)
            {
                try
                {
                    GetPalPlusDriverData();

                    if (m_remoteService == null)
                    {
                        m_TriPlusIIVirInstData.eStatus = VirInstStatus.Error;
                        return m_TriPlusIIVirInstData.eStatus;
                    }

                    // IsNotAliveStatus makes this cleanup run once per loss of contact. The first
                    // poll that finds the link down stops the run and clears both viewer flags;
                    // later polls only return Error.
                    if (!IsConnected)
                    {
                        if (!IsNotAliveStatus)
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:GetStatus - Instrument is not alive");
                            IsNotAliveStatus = true;
                            StopRun();
                            SetStatusMonitorConnected(false);
                            SetVirtualTerminalConnected(false);
                        }
                        m_TriPlusIIVirInstData.eStatus = VirInstStatus.Error;
                        return m_TriPlusIIVirInstData.eStatus;
                    }

                    // A connected link whose driver reports Disconnected or None is handled like a
                    // lost link.
                    if (this.m_PalPlusDriverData.Status == PalPlusDriverState.Disconnected || this.m_PalPlusDriverData.Status == PalPlusDriverState.None)
                    {
                        if (!IsNotAliveStatus)
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:GetStatus - Instrument is not alive");
                            IsNotAliveStatus = true;
                            StopRun();
                            SetStatusMonitorConnected(false);
                            SetVirtualTerminalConnected(false);
                        }
                        m_TriPlusIIVirInstData.eStatus = VirInstStatus.Error;
                        return m_TriPlusIIVirInstData.eStatus;
                    }
                    else
                    {
                        // Runs on the first alive poll after a not-alive period. Because
                        // IsNotAliveStatus starts true, it also runs on the very first alive poll.
                        // StopRun clears any leftover run and both viewer flags are reset, so
                        // nothing from before the outage stays tracked.
                        if (IsNotAliveStatus)
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:GetStatus - Instrument is alive");
                            StopRun();
                            SetStatusMonitorConnected(false);
                            SetVirtualTerminalConnected(false);
                            IsNotAliveStatus = false;
                        }

                        // NotReady is the state set by Initialize. It moves to ReadyToDownload, the idle
                        // or ready state, only once the driver reports Connecting or Idle. Until
                        // then every poll returns NotReady without touching the sequence logic
                        // below.
                        if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.NotReady)
                        {
                            // Example: Initialize at tick T sets NotReady. Every poll returns
                            // NotReady until the driver reports Connecting or Idle; that poll sets
                            // ReadyToDownload and restarts the timer at its own tick.
                            if ((this.m_PalPlusDriverData.Status == PalPlusDriverState.Connecting) || (this.m_PalPlusDriverData.Status == PalPlusDriverState.Idle))
                            {
                                m_TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToDownload;
                                m_waitTime = DateTime.Now;
                                m_TickCount = Environment.TickCount;
                            }
                            return m_TriPlusIIVirInstData.eStatus;
                        }

                        // Check if instrument is in sequence mode
                        if (!m_TriPlusIIVirInstData.SampleInfo.IsNotInSequenceRun)
                        {
                            // This ladder applies only while IsNotInSequenceRun is false.
                            // StartRunWithVials and StartOfflineRun set that flag, so their states
                            // stay as set until RunFinish or StopRun changes them.
                            if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.ReadyToDownload)
                            {
                                if (IsTimeElapse(m_TickCount, InstEnvironment.Instance.WaitBeforeContinue))
                                {
                                }
                            }
                            else if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.Downloading)
                            {
                                // Example with WaitBeforeContinue of 1000 ms: Downloading set at
                                // tick T becomes PreparingForRun on the first poll at or after
                                // T+1000, and ReadyForRun on the first poll 1000 ms after that
                                // change.
                                if (IsTimeElapse(m_TickCount, InstEnvironment.Instance.WaitBeforeContinue))
                                {
                                    m_TriPlusIIVirInstData.eStatus = VirInstStatus.PreparingForRun;
                                    m_waitTime = DateTime.Now;
                                    m_TickCount = Environment.TickCount;
                                }
                            }
                            else if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.PreparingForRun)
                            {
                                if (IsTimeElapse(m_TickCount, InstEnvironment.Instance.WaitBeforeContinue))
                                {
                                    m_TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyForRun;
                                    m_waitTime = DateTime.Now;
                                    m_TickCount = Environment.TickCount;
                                }
                            }
                            else if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.ReadyForRun)
                            {
                                if (IsTimeElapse(m_TickCount, InstEnvironment.Instance.WaitBeforeContinue))
                                {
                                }
                            }
                            else if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.Running)
                            {
                                // In a sequence only the head entry of SampleDef is being tracked.
                                // When it completes, it is dropped from both driver dictionaries
                                // and from SampleDef, and the state returns to ReadyToDownload so the
                                // next StartSequence can queue the following row.
                                if (IsTimeElapse(m_TickCount, InstEnvironment.Instance.WaitBeforeContinue))
                                {
                                    // Check if queued sample done
                                    SampleInfoValue retrieveResult = null;
                                    // CheckSamplesError scans every tracked sample, not only the
                                    // head row. Its result is used only when the head row
                                    // completes, and then it marks IsHasErrorInSequenceRun.
                                    bool retValue = CheckSamplesError(m_PalPlusDriverData.SampleInfos, this.m_PalPlusDriverData.SampleDefs);
                                    // The head row is looked up by its SampleID. StartSequence
                                    // registered it with a null status, so until GetSampleStatus
                                    // fills it from a job update the test below fails and the
                                    // state stays Running.
                                    retrieveResult = m_PalPlusDriverData.SampleInfos[m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SampleID];
                                    if ((retrieveResult != null) && (retrieveResult.HasCompleted))
                                    {
                                        this.m_PalPlusDriverData.SampleInfos.Remove(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SampleID);
                                        this.m_PalPlusDriverData.SampleDefs.Remove(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SampleID);

                                        // Removing the head entry moves the next sequence row to
                                        // index 0, where the next StartSequence call reads it for
                                        // its row check and registration.
                                        m_TriPlusIIVirInstData.SampleInfo.SampleDef.RemoveAt(0);
                                        if (m_TriPlusIIVirInstData.SampleInfo.SampleDef.Count == 0)
                                        {
                                            // When the last row is gone, the operation lock is
                                            // released and run data cleared, which ends the
                                            // sequence run.
                                            UnlockOperation();
                                            ResetData();
                                        }

                                        if (retValue)
                                        {
                                            m_TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun = true;
                                        }
                                        m_TriPlusIIVirInstData.SampleInfo.IsPreviousSampleDone = true;
                                        m_TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToDownload;
                                        m_waitTime = DateTime.Now;
                                        m_TickCount = Environment.TickCount;
                                    }
                                }
                            }
                            else
                            {
                                // Any remaining state seen in a sequence run, such as Busy or
                                // PostRun, returns to ReadyToDownload once WaitBeforeContinue has
                                // passed and the driver reports Connecting or Idle.
                                if (IsTimeElapse(m_TickCount, InstEnvironment.Instance.WaitBeforeContinue))
                                {
                                    if ((this.m_PalPlusDriverData.Status == PalPlusDriverState.Connecting) ||
                                        (this.m_PalPlusDriverData.Status == PalPlusDriverState.Idle))
                                    {
                                        m_TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToDownload;
                                        m_waitTime = DateTime.Now;
                                        m_TickCount = Environment.TickCount;
                                    }
                                }
                            }
                        }
                    }
                }

                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                    // After an exception the state falls back to ReadyToDownload, not Error, so a
                    // failing poll reports the instrument as ready.
                    m_TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToDownload;
                }
            }
            return m_TriPlusIIVirInstData.eStatus;
        }

        /// <summary>
        /// Reads the eStatus left by GetStatus without polling the driver and reduces it to a
        /// coarser status. Error maps to NotConnected, NotReady to Initializing, ReadyToDownload to
        /// ReadyToDownload, and Running to Running or ReadyToDownload. Every other state, including
        /// Busy and the sequence ladder states, maps to NotConnected.
        /// </summary>
        public TriPlusII.Services.VirInstStatus2 GetStatus2()
        {
            TriPlusII.Services.VirInstStatus2 retValue = TriPlusII.Services.VirInstStatus2.NotConnected;
            try
            {
                lock (m_Lock)
                {
                    if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.Error)
                    {
                        retValue = TriPlusII.Services.VirInstStatus2.NotConnected;
                    }
                    else if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.NotReady)
                    {
                        retValue = TriPlusII.Services.VirInstStatus2.Initializing;
                    }
                    else if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.ReadyToDownload)
                    {
                        // ReadyToDownload is the idle state in this class, so it is reported to callers
                        // as ready.
                        retValue = TriPlusII.Services.VirInstStatus2.ReadyToDownload;
                    }
                    else if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.Running)
                    {
                        // Check if queued sample done
                        SampleValue value = m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[m_TriPlusIIVirInstData.SampleInfo.CurrentSampleIndexInChromcardSequence];
                        // The entry at CurrentSampleIndexInChromcardSequence is the sample being
                        // waited for. When its job has completed, one call reports ReadyToDownload
                        // and moves the index on. Example: with three entries and index 0, the
                        // call that sees sample 0 complete returns ReadyToDownload and sets the
                        // index to 1; later calls return Running until sample 1 completes. An
                        // index past the last entry throws, and the catch returns the initial
                        // NotConnected.
                        SampleInfoValue retrieveResult = m_PalPlusDriverData.SampleInfos[value.SampleID];
                        if ((retrieveResult != null) && (retrieveResult.HasCompleted))
                        {
                            retValue = TriPlusII.Services.VirInstStatus2.ReadyToDownload;
                            m_TriPlusIIVirInstData.SampleInfo.CurrentSampleIndexInChromcardSequence++;
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:GetStatus2 - SampleID = " + value.SampleID.ToString() + " Status = " + retValue.ToString());
                        }
                        else
                        {
                            retValue = TriPlusII.Services.VirInstStatus2.Running;
                        }
                    }
                    else
                    {
                        retValue = TriPlusII.Services.VirInstStatus2.NotConnected;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return retValue;
        }

        /// <summary>
        /// Returns an empty list instead of null when the query fails, for example before Startup.
        /// </summary>
        public IEnumerable<ISamplePosition> GetVialRange()
        {
            IEnumerable<ISamplePosition> retValue = new List<ISamplePosition>();
            try
            {
                lock (m_Lock)
                {
                    retValue = m_ConfigurationService.GetVialRange();
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return retValue;
        }

        /// <summary>
        /// On return min is 1. max is 2304 when the instrument is not connected or not alive, or
        /// when it reports no vials; otherwise max is the number of positions GetVialRange returns.
        /// </summary>
        public void GetMinMaxVial(ref int min, ref int max)
        {
            try
            {
                min = 1;
                max = 2304;

                if ((!IsConnected) || (!IsAlive))
                {
                    return;
                }

                IEnumerable<ISamplePosition> strVials = this.GetVialRange();
                // A failed query also arrives here as an empty list from GetVialRange, so it too
                // ends with the fallback maximum.
                max = strVials.Count();
                if (max == 0)
                {
                    max = 2304;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Gets the names of the trays containers in the system.
        /// </summary>
        /// <returns>
        /// The list of all the tray container names in the robot.
        /// </returns>
        public IEnumerable<string> GetTrayContainerNames()
        {
            lock (m_Lock)
            {
                IEnumerable<string> retValue = null;
                try
                {
                    // ToList reads the driver's sequence while m_Lock is held. When the query
                    // throws, the result is null, not an empty list.
                    retValue = this.m_ConfigurationService.GetTrayContainerNames().ToList();
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return retValue;
            }
        }

        /// <summary>
        /// Gets the trays associated with the specified tray container name.
        /// </summary>
        /// <param name="trayContainerName">Name of the tray container.</param>
        /// <returns>
        /// The list of trays.
        /// </returns>
        public IEnumerable<IModule> GetTraysForContainerName(string trayContainerName)
        {
            lock (m_Lock)
            {
                IEnumerable<IModule> retValue = null;
                try
                {
                    // Like GetTrayContainerNames, returns null when the query throws.
                    retValue = this.m_ConfigurationService.GetTraysForContainerName(trayContainerName).ToList();
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return retValue;
            }
        }

        /// <summary>
        /// Returns the first agitator. First throws when none is configured; the catch returns
        /// null, so null means either no agitator or a failed query.
        /// </summary>
        public IModule GetAgitatorModule()
        {
            lock (m_Lock)
            {
                IModule retValue = null;
                try
                {
                    retValue = m_ConfigurationService.QueryModules(PalPlusModuleType.Agitators).First();
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return retValue;
            }
        }

        /// <summary>
        /// Makes sure scriptName is loaded in the scheduler and returns an empty string on success,
        /// or an error text. With a non-empty script, a loaded script of that name is removed and
        /// reloaded, so the newest text wins. With an empty script, a loaded script is kept as it
        /// is. Example: ("A", "") returns "" when "A" is loaded, and the "not supported" text when
        /// it is not.
        /// </summary>
        public string AddMethodScript(string scriptName, string methodScript)
        {
            lock (m_Lock)
            {
                string retValue = string.Empty;
                if (!string.IsNullOrEmpty(scriptName)
                    && !string.IsNullOrEmpty(methodScript))
                {
                    if (IsContainScript(scriptName))
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:RemoveMethod - ScriptName = " + scriptName);
                        m_driverService.RemoveMethod(scriptName);
                    }
                }
                if (!IsContainScript(scriptName))
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:AddMethodScript - ScriptName = " + scriptName);
                    if (string.IsNullOrEmpty(methodScript))
                    {
                        retValue = "The method is not supported yet: ScriptName = " + scriptName;
                        return retValue;
                    }
                    // The script is registered under scriptName. Later calls use that name to set
                    // parameters, validate and queue runs.
                    this.m_driverService.LoadMethodOrScript(methodScript.ToTextStream(), scriptName);
                }
                return retValue;
            }
        }

        /// <summary>
        /// Loads the script, removes the per-sample parameters and asks the scheduler to validate
        /// the rest. Only the first validation message is returned, with its topic looked up in the
        /// extension provider's resources under "_" plus the topic name; the raw topic is used when
        /// no text is found. An empty string means the script is loaded and produced no message.
        /// </summary>
        public string ValidateMethod(string scriptName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            string errMsg = string.Empty;
            lock (m_Lock)
            {
                errMsg = this.AddMethodScript(scriptName, methodScript);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    return errMsg;
                }

                if (IsContainScript(scriptName))
                {
                    // A null methodParameters throws inside ProcessSampleParameters. Nothing here
                    // catches it, so the exception leaves this method.
                    var methodParameters2 = ProcessSampleParameters(scriptName, methodParameters);
                    LogMethodParameters(scriptName, methodParameters2);
                    if (string.IsNullOrEmpty(errMsg))
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:ValidateMethod - Begin m_driverService.ValidateMethodParameters");
                        // Validation sees the same converted collection that SetMethodParameters
                        // would send, without the per-sample keys.
                        var list = m_driverService.ValidateMethodParameters(scriptName, this.GetParameterCollection(methodParameters2));
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:ValidateMethod - End m_driverService.ValidateMethodParameters");
                        if (list.Count() > 0)
                        {
                            var validationMessage = list.First();
                            if (validationMessage != null)
                            {
                                string topic = "";
                                if (m_ResourceSet != null)
                                {
                                    // GetString is called with ignoreCase true, so resource keys
                                    // differing only in case match.
                                    topic = m_ResourceSet.GetString("_" + validationMessage.Topic, true);
                                }
                                if (string.IsNullOrEmpty(topic))
                                {
                                    topic = validationMessage.Topic;
                                }
                                errMsg = validationMessage.GetMessage(topic);
                            }
                        }
                    }
                }
            }
            return errMsg;
        }

        /// <summary>
        /// Converts caller values into the driver's ParameterCollection. Reference-type values are
        /// module addresses and become Uri objects, with null or empty text sent as null. Doubles
        /// keep their unit, and other values pass through unchanged. A null dictionary gives an
        /// empty collection.
        /// </summary>
        public ParameterCollection GetParameterCollection(IDictionary<string, DataValue> methodParameters)
        {
            ParameterCollection retValue = new ParameterCollection();
            if (methodParameters != null)
            {
                foreach (string str in methodParameters.Keys)
                {
                    try
                    {
                        if (methodParameters[str].Value == null)
                        {
                            LogUtility.LogMessage("*** Check value " + str + " = null");
                        }

                        if (methodParameters[str].IsReferenceType)
                        {
                            if ((methodParameters[str].Value == null) || string.IsNullOrEmpty(methodParameters[str].Value.ToString()))
                            {
                                retValue.SetValue(str, null);
                            }
                            else
                            {
                                // new Uri throws for text that is not an absolute URI. The catch
                                // below logs the value and leaves that parameter out, while the
                                // other keys are still added.
                                retValue.SetValue(str, new Uri(methodParameters[str].Value.ToString()));
                            }
                        }
                        else
                        {
                            if (methodParameters[str].Value is Double)
                            {
                                retValue.SetValue(str, (Double)methodParameters[str].Value, methodParameters[str].Unit);
                            }
                            else
                            {
                                retValue.SetValue(str, methodParameters[str].Value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtility.LogMessage("*** Parameter " + str + " = " + ((methodParameters[str].Value == null) ? "null" : methodParameters[str].Value.ToString()));
                        LogUtility.LogError(ex);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Loads the script, sends its method parameters when given, and remembers the name and
        /// parameters as the last downloaded method, which StartRunWithVials needs. Returns false
        /// only when AddMethodScript reports an error; the remembered method then stays as it was.
        /// </summary>
        public bool DownloadMethod(string scriptName, IDictionary<string, DataValue> methodParameters, string methodScript)
        {
            lock (m_Lock)
            {
                string errMsg = this.AddMethodScript(scriptName, methodScript);

                if (!string.IsNullOrEmpty(errMsg))
                {
                    return false;
                }

                if (methodParameters != null)
                {
                    SetMethodParameters(scriptName, methodParameters);
                }

                m_LastDownloadMethod = scriptName;
                // The dictionary reference is stored, not its contents, so changes the caller
                // later makes to it are seen by the next StartRunWithVials.
                m_LastMethodParameters = methodParameters;
            }

            return true;
        }

        /// <summary>
        /// Queries the scheduler's loaded method names on each call and takes no lock. It throws
        /// when m_driverService is null.
        /// </summary>
        public bool IsContainScript(string scriptName)
        {
            if (m_driverService.GetMethodNames().Contains(scriptName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the state from outside and restarts the WaitBeforeContinue timer, so GetStatus
        /// waits a full interval before leaving the new state. For example, setting Downloading
        /// during a sequence run starts the ladder toward ReadyForRun.
        /// </summary>
        public void SetVirInstStatus(VirInstStatus status)
        {
            lock (m_Lock)
            {
                m_TriPlusIIVirInstData.eStatus = status;
                m_waitTime = DateTime.Now;
                m_TickCount = Environment.TickCount;
            }
        }

        /// <summary>
        /// Appends one sequence row, using the vial as both vial id and display name. StartSequence
        /// and GetStatus take rows from the front, so rows must be added in sequence order.
        /// </summary>
        public void AddSampleToSequence(int sampleRow, string vial, string scriptName, bool isHasSampleIndexParameter, IDictionary<string, DataValue> methodParameters)
        {
            lock (m_Lock)
            {
                m_TriPlusIIVirInstData.SampleInfo.SampleDef.Add(sampleRow, vial, scriptName, vial, methodParameters, true, isHasSampleIndexParameter, false);
            }
        }

        /// <summary>
        /// Builds the parameters for the "Cmd_Read_Barcode" script from a method's parameters. The
        /// first key found among syringe, spmeTool, spmeArrowTool and itexTool is copied as "tool".
        /// When none is present, methodParameters stays empty, and SetupBarcodeSamples then records
        /// empty barcodes instead of queueing read jobs. methodScript and sampleParameters are
        /// always returned empty.
        /// </summary>
        public void GetBarcodeInformation(IDictionary<string, DataValue> sourceMethodParameters, 
                                          ref string methodName, 
                                          ref IDictionary<string, DataValue> methodParameters, 
                                          ref IDictionary<string, DataValue> sampleParameters,
                                          ref string methodScript)
        {
            lock (m_Lock)
            {
                methodName = "Cmd_Read_Barcode";
                methodScript = "";
                methodParameters = new Dictionary<string, DataValue>();
                sampleParameters = new Dictionary<string, DataValue>();
                if (sourceMethodParameters.ContainsKey("syringe"))
                {
                    methodParameters.Add("tool", sourceMethodParameters["syringe"]);
                }
                else if (sourceMethodParameters.ContainsKey("spmeTool"))
                {
                    methodParameters.Add("tool", sourceMethodParameters["spmeTool"]);
                }
                else if (sourceMethodParameters.ContainsKey("spmeArrowTool"))
                {
                    methodParameters.Add("tool", sourceMethodParameters["spmeArrowTool"]);
                }
                else if (sourceMethodParameters.ContainsKey("itexTool"))
                {
                    methodParameters.Add("tool", sourceMethodParameters["itexTool"]);
                }
            }
        }

        /// <summary>
        /// Sends method parameters once per distinct script among the sequence rows, in row order.
        /// For each newly seen script it also rebuilds the barcode read parameters from that
        /// script's parameters, so the barcode fields end up built from the last distinct script.
        /// Example: rows using scripts A, B, A set parameters for A and then B, and the barcode
        /// tool comes from B.
        /// </summary>
        public void DownloadSequence()
        {
            lock (m_Lock)
            {
                List<string> downloadedMethods = new List<string>();
                if (m_TriPlusIIVirInstData.SampleInfo.SampleDef.Count > 0)
                {
                    for (int i = 0; i < m_TriPlusIIVirInstData.SampleInfo.SampleDef.Count; i++)
                    {
                        if (!downloadedMethods.Contains(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].ScriptName))
                        {
                            SetMethodParameters(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].ScriptName, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].MethodParameters);
                            downloadedMethods.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].ScriptName);

                            // Get Barcode Information
                            GetBarcodeInformation(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].MethodParameters, 
                                                      ref m_TriPlusIIVirInstData.SampleInfo.BarcodeScriptName, 
                                                      ref m_TriPlusIIVirInstData.SampleInfo.BarcodeMethodParameters,
                                                      ref m_TriPlusIIVirInstData.SampleInfo.BarcodeSampleParameters,
                                                      ref m_TriPlusIIVirInstData.SampleInfo.BarcodeMethodScript);
                            // SetMethodParameters skips scripts that are not loaded, so this sends
                            // nothing while Cmd_Read_Barcode is not in the scheduler.
                            SetMethodParameters(m_TriPlusIIVirInstData.SampleInfo.BarcodeScriptName, m_TriPlusIIVirInstData.SampleInfo.BarcodeMethodParameters);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called once per sequence row. When no sequence run is active yet, the call locks the
        /// instrument, inserts barcode reads when available, queues every row with StartRun and
        /// marks the sequence running. Every call, the first included, then registers the row at
        /// index 0 for tracking and sets Running so GetStatus waits for it. lockError tells the
        /// caller that a false result came from LockOperation.
        /// </summary>
        public bool StartSequence(int sampleRow, int barcodeIndex, bool isCheckRowNumber, ref bool lockError)
        {
            lockError = false;
            lock (m_Lock)
            {
                try
                {
                    if (isCheckRowNumber)
                    {
                        // With isCheckRowNumber, the caller's row must equal the head row, so rows
                        // are started in the order they were added. An empty SampleDef throws
                        // here, and the catch returns false.
                        if (sampleRow != m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SequenceRow)
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + string.Format(" Workflow Error: SampleRow = {0} and FirstSequenceRow = {1}", sampleRow, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SequenceRow));
                            return false;
                        }
                    }

                    if ((m_TriPlusIIVirInstData.SampleInfo.SampleDef.Count > 0) && (!m_TriPlusIIVirInstData.SampleInfo.IsRunningXcaliburSequence))
                    {
                        if (LockOperation(m_TriPlusIIVirInstData.SampleInfo.IsExclusive))
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartSequence - Queue samples: ");

                            if (IsBarcodeAvailable())
                            {
                                m_TriPlusIIVirInstData.SampleInfo.SampleResultData.Clear();
                                if (m_TriPlusIIVirInstData.SampleInfo.IsMHEMethod)
                                {
                                    // For an MHE method, barcode reads are set up from position 0;
                                    // otherwise from barcodeIndex, so rows before that index get
                                    // no barcode read.
                                    SetupBarcodeSamples(0);
                                }
                                else
                                {
                                    SetupBarcodeSamples(barcodeIndex);
                                }
                            }
                            StartRun();
                            m_TriPlusIIVirInstData.SampleInfo.IsRunningXcaliburSequence = true;
                            m_TriPlusIIVirInstData.SampleInfo.LastRunError = "";
                            m_TriPlusIIVirInstData.SampleInfo.IsRunOfflineForXcaliburSequence = false;
                            m_TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun = false;
                            // MonitorSampleResultData runs before MonitorCommandStatus, so result
                            // slots exist for every entry, including barcode commands, before the
                            // command entries are moved out of SampleDef.
                            MonitorSampleResultData();
                            MonitorCommandStatus();
                        }
                        else
                        {
                            lockError = true;
                            return false;
                        }
                    }
                    // The head row is registered with a null status. GetSampleStatus fills it from
                    // job updates, and GetStatus removes it once it completes.
                    m_PalPlusDriverData.SampleInfos.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SampleID, null);
                    m_PalPlusDriverData.SampleDefs.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SampleID, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0]);
                    m_TriPlusIIVirInstData.SampleInfo.IsPreviousSampleInjected = false;
                    m_TriPlusIIVirInstData.SampleInfo.IsPreviousSampleDone = false;
                    m_TriPlusIIVirInstData.SampleInfo.ErrorMessage = "";
                    m_TriPlusIIVirInstData.eStatus = VirInstStatus.Running;
                    m_waitTime = DateTime.Now;
                    m_TickCount = Environment.TickCount;
                    return true;
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs the last downloaded method over a 1-based vial range as a batch. It needs
        /// ReadyToDownload and an earlier DownloadMethod. It resolves the range to vial locations,
        /// locks the instrument, queues one entry per vial (plus barcode reads when available) and
        /// registers every entry for tracking. The state stays Running until RunFinish or StopRun.
        /// Any exception stops the run and returns false.
        /// </summary>
        public bool StartRunWithVials(int firstVial, int lastVial, int repetition)
        {
            lock (m_Lock)
            {
                try
                {
                    if (m_TriPlusIIVirInstData.eStatus != VirInstStatus.ReadyToDownload)
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartRunWithVials - In the process of running samples");
                        return false;
                    }

                    if (string.IsNullOrEmpty(m_LastDownloadMethod))
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartRunWithVials - No recent downloaded method!");
                        return false;
                    }

                    CacheVialStrings();
                    List<string> retVialsList = new List<string>();
                    // GetVialStrings leaves the list empty for an invalid range (first below 1,
                    // last beyond the vial count, or first after last), and the check below then
                    // returns false.
                    GetVialStrings(firstVial, lastVial, ref retVialsList, this.m_strVials);

                    if (retVialsList.Count <= 0)
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartRunWithVials - No vials!");
                        return false;
                    }

                    string[] vialsArray = retVialsList.ToArray();

                    // A method whose definition marks it overlappable is locked with exclusive
                    // access; any other method is locked shared.
                    m_TriPlusIIVirInstData.SampleInfo.IsExclusive = IsOverlappedMethod(this.m_LastDownloadMethod);
                    // With an empty script this is true only for a method that is already loaded,
                    // as a successful DownloadMethod leaves it.
                    bool isHasSampleIndex = IsHasSampleIndexParameter(this.m_LastDownloadMethod, "");

                    if (LockOperation(m_TriPlusIIVirInstData.SampleInfo.IsExclusive))
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartRunWithVials - Queue samples: ");
                        ParameterCollection sampleParameters = null;
                        m_TriPlusIIVirInstData.SampleInfo.IsMHEMethod = IsMHEMethod(m_LastDownloadMethod);
                        // Only the MHE method repeats each vial; for every other method Repetition
                        // is set to 1.
                        if (m_TriPlusIIVirInstData.SampleInfo.IsMHEMethod)
                        {
                            m_TriPlusIIVirInstData.SampleInfo.Repetition = repetition;
                        }
                        else
                        {
                            m_TriPlusIIVirInstData.SampleInfo.Repetition = 1;
                        }
                        LogUtility.LogMessage(string.Format("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartRunWithVials - IsMHEMethod = {0}, Repetition = {1}",
                            m_TriPlusIIVirInstData.SampleInfo.IsMHEMethod, m_TriPlusIIVirInstData.SampleInfo.Repetition));
                        int sampleRow = 0;
                        for (int i = 0; i < vialsArray.GetLength(0); i++)
                        {
                            sampleParameters = GetSampleParameterCollection(this.m_LastDownloadMethod, m_LastMethodParameters, i, vialsArray[i]);
                            m_TriPlusIIVirInstData.SampleInfo.SampleDef.Add(sampleRow, vialsArray[i], m_LastDownloadMethod, vialsArray[i], m_LastMethodParameters, sampleParameters, true, isHasSampleIndex, false);
                            // Rows step by the caller's repetition even when Repetition was set to
                            // 1. Example with repetition 3 and vials A and B: rows 0 and 3. For an
                            // MHE method, StartRun later expands them into rows 0, 1, 2 and 3, 4,
                            // 5.
                            sampleRow += repetition;
                        }

                        // Get Barcode Information
                        if (IsBarcodeAvailable())
                        {
                            GetBarcodeInformation(m_LastMethodParameters,
                                                      ref m_TriPlusIIVirInstData.SampleInfo.BarcodeScriptName, 
                                                      ref m_TriPlusIIVirInstData.SampleInfo.BarcodeMethodParameters,
                                                      ref m_TriPlusIIVirInstData.SampleInfo.BarcodeSampleParameters,
                                                      ref m_TriPlusIIVirInstData.SampleInfo.BarcodeMethodScript);
                            SetMethodParameters(m_TriPlusIIVirInstData.SampleInfo.BarcodeScriptName, m_TriPlusIIVirInstData.SampleInfo.BarcodeMethodParameters);
                            m_TriPlusIIVirInstData.SampleInfo.SampleResultData.Clear();
                            // Barcode reads are inserted before StartRun so they are queued in the
                            // same run. Position 0 gives every vial a read.
                            SetupBarcodeSamples(0);
                        }
                        StartRun();
                        m_TriPlusIIVirInstData.SampleInfo.IsNotInSequenceRun = true;
                        m_TriPlusIIVirInstData.SampleInfo.IsRunOfflineForXcaliburSequence = false;
                        m_TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun = false;
                        m_TriPlusIIVirInstData.SampleInfo.LastRunError = "";
                        m_TriPlusIIVirInstData.SampleInfo.IsRunningBatch = true;
                        m_TriPlusIIVirInstData.SampleInfo.CurrentSampleIndexInChromcardSequence = 0;
                        m_TriPlusIIVirInstData.eStatus = VirInstStatus.Running;
                        MonitorSampleResultData();
                        MonitorCommandStatus();
                        // Registration happens after StartRun. Every entry of the current
                        // SampleDef is registered under its SampleID, including rows that StartRun
                        // added when it rebuilt the list for repetition.
                        for (int sampleIndex = m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count - 1; sampleIndex >= 0; sampleIndex--)
                        {
                            this.m_PalPlusDriverData.SampleInfos.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[sampleIndex].SampleID, null);
                            this.m_PalPlusDriverData.SampleDefs.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[sampleIndex].SampleID, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[sampleIndex]);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                    StopRun();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs a method as an offline command outside any sequence; the state is Busy until
        /// RunFinish or StopRun. It needs ReadyToDownload and a non-empty methodParameters.
        /// IsExclusiveOverride forces exclusive access even for a method that is not overlappable.
        /// Each vial becomes one entry whose sample parameters merge the caller's values with
        /// per-vial computed ones; with no vials, one entry without a vial is queued. isGetResult
        /// marks entries whose results RunFinish collects.
        /// </summary>
        public bool StartOfflineRun(string methodName, IDictionary<string, DataValue> methodParameters, 
            IDictionary<string, DataValue> sampleParameters, string methodScript, string[] vials, 
            bool isGetResult, bool IsExclusiveOverride, int repetition)
        {
            lock (m_Lock)
            {
                try
                {
                    if (m_TriPlusIIVirInstData.eStatus != VirInstStatus.ReadyToDownload)
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartOfflineRun - In the process of running samples");
                        return false;
                    }
                    if ((methodParameters != null) && (methodParameters.Count > 0))
                    {
                        m_TriPlusIIVirInstData.SampleInfo.IsExclusive = IsExclusiveOverride || IsOverlappedMethod(methodName);
                        bool isHasSampleIndex = IsHasSampleIndexParameter(methodName, methodScript);
                        // Lock instrument for offline command
                        if (LockOperation(m_TriPlusIIVirInstData.SampleInfo.IsExclusive))
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartOfflineRun - Queue samples: ");
                            // The method is downloaded after the lock is taken, so its parameters
                            // reach the scheduler while this client holds the instrument.
                            DownloadMethod(methodName, methodParameters, methodScript);
                            ParameterCollection sampleCollection = null;
                            ParameterCollection methodCollection = null;

                            if (vials.GetLength(0) > 0)
                            {
                                m_TriPlusIIVirInstData.SampleInfo.IsMHEMethod = IsMHEMethod(methodName);
                                m_TriPlusIIVirInstData.SampleInfo.Repetition = repetition;
                                LogUtility.LogMessage(string.Format("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartOfflineRun - IsMHEMethod = {0}, Repetition = {1}",
                                    m_TriPlusIIVirInstData.SampleInfo.IsMHEMethod, m_TriPlusIIVirInstData.SampleInfo.Repetition));

                                // Offline rows start at 1 and step by repetition. The entries are
                                // added with the sample-type flag off, so StartRun queues each of
                                // them once whatever Repetition holds.
                                int sampleRow = 1;
                                for (int i = 0; i < vials.GetLength(0); i++)
                                {
                                    sampleCollection = GetParameterCollection(sampleParameters);
                                    methodCollection = GetSampleParameterCollection(methodName, methodParameters, i, vials[i]);

                                    // Combining two parameter collection sampleCollection with methodCollection
                                    MergeSampleParameterCollection(ref sampleCollection, methodCollection);

                                    // These entries count as commands. Their errors stop the run
                                    // only because IsOfflineCommand is set below; CheckSampleError
                                    // ignores command errors otherwise.
                                    m_TriPlusIIVirInstData.SampleInfo.SampleDef.Add(sampleRow, vials[i], methodName, vials[i], methodParameters, sampleCollection, false, isHasSampleIndex, isGetResult);
                                    sampleRow += repetition;
                                }
                            }
                            else
                            {
                                sampleCollection = GetParameterCollection(sampleParameters);
                                // With no vials, the method name doubles as display name. The
                                // empty vial id means StartRun adds no sampleIndex or sampleRack
                                // to this entry.
                                m_TriPlusIIVirInstData.SampleInfo.SampleDef.Add(1, "", methodName, methodName, methodParameters, sampleCollection, false, isHasSampleIndex, isGetResult);
                            }
                            StartRun();
                            m_TriPlusIIVirInstData.SampleInfo.IsNotInSequenceRun = true;
                            m_TriPlusIIVirInstData.SampleInfo.LastRunError = "";
                            m_TriPlusIIVirInstData.SampleInfo.IsRunOfflineForXcaliburSequence = false;
                            m_TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun = false;
                            m_TriPlusIIVirInstData.SampleInfo.IsOfflineCommand = true;
                            m_TriPlusIIVirInstData.SampleInfo.ErrorMessage = "";
                            // GetStatus does not change Busy for non-sequence runs, so it lasts
                            // until RunFinish or StopRun. GetStatus2 reports it as NotConnected.
                            m_TriPlusIIVirInstData.eStatus = VirInstStatus.Busy;
                            MonitorSampleResultData();
                            // MonitorCommandStatus is not called here, so all entries stay in
                            // SampleDef and are tracked through SampleInfos, which RunFinish
                            // checks first.
                            for (int i = 0; i < m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count(); i++)
                            {
                                this.m_PalPlusDriverData.SampleInfos.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleID, null);
                                this.m_PalPlusDriverData.SampleDefs.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleID, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i]);
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Without method parameters nothing is locked or queued. The state stays
                        // ReadyToDownload and the method still returns true.
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartOfflineRun - There is no methodParameters");
                        m_TriPlusIIVirInstData.SampleInfo.LastRunError = "";
                        m_TriPlusIIVirInstData.SampleInfo.IsRunOfflineForXcaliburSequence = false;
                        m_TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun = false;
                        if (vials != null && vials.Length > 0)
                        {
                            string vial = vials[0];
                            if (isGetResult && string.IsNullOrEmpty(vial))
                            {
                                m_TriPlusIIVirInstData.SampleInfo.SampleResultData.Clear();
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartOfflineRun - AddSampleResultData - Vial = " + vial);
                                AddSampleResultData(vial, "");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                    // StopRun is not called on this path, so the lock and run data are released
                    // here.
                    UnlockOperation();
                    ResetData();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Polled after a batch or offline run to learn whether it is over. It returns false while
        /// work is still pending. It returns true once every checked entry completed, once an error
        /// stopped the run, or after an exception, when errMsg holds the exception's message. A
        /// clean finish releases the lock and resets run data; an error aborts the run instead.
        /// Both true cases set ReadyToDownload, and retrieveResults holds the results gathered so
        /// far.
        /// </summary>
        public bool RunFinish(ref string errMsg, ref SampleResultInfo[] retrieveResults)
        {
            bool retValue = true;
            bool hasError = false;
            List<SampleResultInfo> retrieveResultList = new List<SampleResultInfo>();
            lock (m_Lock)
            {
                errMsg = string.Empty;

                try
                {
                    if (m_TriPlusIIVirInstData.SampleInfo.IsNotInSequenceRun)
                    {
                        // Sample entries are checked first. Command entries are examined only when
                        // some sample is still pending, and that second pass can only turn the
                        // result to true through a command error. When every sample entry has
                        // completed, command entries are not looked at.
                        ProcessSampleResult(m_PalPlusDriverData.SampleInfos, m_TriPlusIIVirInstData, ref retValue, ref hasError, ref errMsg, ref retrieveResultList, this.m_PalPlusDriverData.SampleDefs);

                        if (!retValue)
                        {
                            ProcessSampleResult(m_PalPlusDriverData.CommandInfos, m_TriPlusIIVirInstData, ref retValue, ref hasError, ref errMsg, ref retrieveResultList, this.m_PalPlusDriverData.CommandDefs);
                        }
                    }
                    else
                    {
                        // For a sequence run, the results are every entry in SampleResultDic, and
                        // retValue stays true, so the call finishes, unlocks and resets.
                        foreach (string key in m_TriPlusIIVirInstData.SampleInfo.SampleResultData.SampleResultDic.Keys)
                        {
                            retrieveResultList.Add(m_TriPlusIIVirInstData.SampleInfo.SampleResultData.SampleResultDic[key]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                    errMsg = ex.Message;
                    retValue = true;
                }
            }
            if (retValue)
            {
                if (!hasError)
                {
                    UnlockOperation();
                    ResetData();
                }
                else
                {
                    // StopRun aborts the remaining jobs and also releases the lock and resets run
                    // data, so both branches end unlocked.
                    StopRun();
                    if (m_TriPlusIIVirInstData.SampleInfo.IsRunOfflineForXcaliburSequence)
                    {
                        m_TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun = true;
                    }
                }
                m_TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToDownload;
            }
            retrieveResults = retrieveResultList.ToArray();
            return retValue;
        }

        /// <summary>
        /// Aborts through the scheduler when the driver can be reached. Whatever happens, it then
        /// releases the operation lock, clears run data and sets ReadyToDownload with a fresh
        /// timer. Always returns true. Disconnect, GetStatus's link-state handling, RunFinish on
        /// error and the client monitor timeout all end runs through this method.
        /// </summary>
        public bool StopRun()
        {
            lock (m_Lock)
            {
                try
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StopRun");
                    // The abort is skipped when the scheduler is gone, reports Disconnected, or
                    // the cached status is None. The cleanup below still runs.
                    if ((m_driverService != null) &&
                        (m_driverService.DriverStatus != PalPlusDriverState.Disconnected) &&
                        ((m_PalPlusDriverData.Status != PalPlusDriverState.None)))
                    {
                        try
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StopRun - Begin m_driverService.AbortRun()");
                            m_driverService.AbortRun();
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StopRun - End m_driverService.AbortRun()");
                        }
                        catch (Exception ex)
                        {
                            LogUtility.LogError(ex);
                        }
                    }
                    UnlockOperation();
                    ResetData();
                    m_TriPlusIIVirInstData.eStatus = VirInstStatus.ReadyToDownload;
                    m_waitTime = DateTime.Now;
                    m_TickCount = Environment.TickCount;
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return true;
            }
        }

        /// <summary>
        /// Takes the scheduler's asynchronous-command lock and then sets exclusive or shared
        /// access. Up to three Lock attempts are made, one second apart. After a success it waits
        /// 500 ms before setting the access mode; if that fails, the lock is given back through
        /// UnlockOperation. The result is OperationLock: false when not alive, when this instance
        /// already holds the lock, after three refusals, or when the access mode failed and the
        /// unlock succeeded.
        /// </summary>
        public bool LockOperation(bool isExclusive)
        {
            lock (m_Lock)
            {
                int retryCount = 0;
                try
                {
                    if (IsAlive)
                    {
                        if (!OperationLock)
                        {
                            while (retryCount < 3)
                            {
                                bool retValue = false;
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - Begin m_driverService.Lock()");
                                OperationLock = m_driverService.Lock(PalPlusLockType.AsynchronousCommand);
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - End m_driverService.Lock()");
                                if (OperationLock)
                                {
                                    // Setting retryCount to 3 ends the loop after this pass, so a
                                    // successful Lock is never retried.
                                    retryCount = 3;
                                    Thread.Sleep(500);
                                    if (isExclusive)
                                    {
                                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - SetAccessMode to exclusive");
                                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - Begin m_driverService.SetAccessMode()");
                                        retValue = m_driverService.SetAccessMode(PalPlusAccessMode.Exclusive);
                                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - End m_driverService.SetAccessMode()");
                                    }
                                    else
                                    {
                                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - SetAccessMode to shared");
                                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - Begin m_driverService.SetAccessMode()");
                                        retValue = m_driverService.SetAccessMode(PalPlusAccessMode.Shared);
                                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - End m_driverService.SetAccessMode()");
                                    }
                                    if (!retValue)
                                    {
                                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - SetAccessMode unsuccessful");
                                        UnlockOperation();
                                    }
                                }
                                else
                                {
                                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - Lock unsuccessful");
                                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - m_driverService.IsLocked() = " + m_driverService.IsLocked);
                                    // Each refusal costs one second. Three refusals leave
                                    // OperationLock false after about three seconds, all while the
                                    // static m_Lock is held, so calls on every instance wait that
                                    // long. Example: refusals on the first two attempts and
                                    // success on the third cost about 2.5 s, counting the 500 ms
                                    // pause.
                                    retryCount++;
                                    Thread.Sleep(1000);
                                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - Retry counter = " + retryCount.ToString());
                                }
                            }
                        }
                        else
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation - Already lock!!!");
                            return false;
                        }
                    }
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockOperation OperationLock = " + OperationLock);
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return this.OperationLock;
            }
        }

        /// <summary>
        /// Returns access to shared and then releases the scheduler lock. OperationLock is cleared
        /// only when Unlock succeeds, so after a failed unlock it stays true and the next
        /// LockOperation returns false as already locked. Nothing happens unless the instrument is
        /// alive and locked. The return value is the remaining lock state, so false means released
        /// or never held.
        /// </summary>
        public bool UnlockOperation()
        {
            lock (m_Lock)
            {
                try
                {
                    if (IsAlive && OperationLock)
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:UnlockOperation - Begin m_driverService.SetAccessMode()");
                        bool retValue = m_driverService.SetAccessMode(PalPlusAccessMode.Shared);
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:UnlockOperation - End m_driverService.SetAccessMode()");
                        if (!retValue)
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:UnlockOperation - SetAccessMode unsuccessful");
                        }

                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:UnlockOperation - Begin m_driverService.Unlock()");
                        retValue = m_driverService.Unlock();
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:UnlockOperation - End m_driverService.Unlock()");
                        if (retValue)
                        {
                            OperationLock = false;
                        }
                        else
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:UnlockOperation - Can't unlock!!!");
                        }
                    }
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:UnlockOperation - OperationLock = " + OperationLock);
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return this.OperationLock;
            }
        }

        /// <summary>
        /// Probes whether the instrument could be locked, without keeping the lock. It is true when
        /// this instance already holds the lock, or when one of up to three Lock attempts, 500 ms
        /// apart, succeeds; that lock is released at once. It is false when not alive or when all
        /// three attempts are refused.
        /// </summary>
        public bool CheckLockOperation()
        {
            lock (m_Lock)
            {
                bool retValue = false;
                try
                {
                    if (IsAlive)
                    {
                        if (OperationLock)
                        {
                            retValue = true;
                        }
                        else
                        {
                            int retryCount = 0;
                            while (retryCount < 3)
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:CheckLockOperation - Begin m_driverService.Lock()");
                                bool lockRetValue = m_driverService.Lock(PalPlusLockType.AsynchronousCommand);
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:CheckLockOperation - End m_driverService.Lock()");
                                if (lockRetValue)
                                {
                                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:CheckLockOperation - Begin m_driverService.Unlock()");
                                    m_driverService.Unlock();
                                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:CheckLockOperation - End m_driverService.Unlock()");
                                    retValue = true;
                                    break;
                                }
                                else
                                {
                                    retryCount++;
                                    Thread.Sleep(500);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return retValue;
            }
        }

        /// <summary>
        /// Takes the maintenance lock. It is refused while the state is PostRun, PreparingForRun,
        /// ReadyForRun or Running; Busy offline runs are not in that list. The result is
        /// MaintenanceLock, so a call while already locked returns true without asking the driver
        /// again.
        /// </summary>
        public bool LockMaintenance()
        {
            lock (m_Lock)
            {
                try
                {
                    if (IsAlive && (!MaintenanceLock))
                    {
                        if (m_TriPlusIIVirInstData.eStatus == VirInstStatus.PostRun ||
                            m_TriPlusIIVirInstData.eStatus == VirInstStatus.PreparingForRun ||
                            m_TriPlusIIVirInstData.eStatus == VirInstStatus.ReadyForRun ||
                            m_TriPlusIIVirInstData.eStatus == VirInstStatus.Running)
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockMaintenance - In the process of running samples");
                            return false;
                        }

                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockMaintenance - Begin m_driverService.Lock()");
                        MaintenanceLock = m_driverService.Lock(PalPlusLockType.Maintenance);
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockMaintenance - End m_driverService.Lock()");
                    }
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LockMaintenance MaintenanceLock = " + this.MaintenanceLock);
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return this.MaintenanceLock;
            }
        }

        /// <summary>
        /// Releases the maintenance lock. MaintenanceLock stays true when the driver refuses. The
        /// return value is that remaining state, so false means unlocked.
        /// </summary>
        public bool UnlockMaintenance()
        {
            lock (m_Lock)
            {
                try
                {
                    if (IsAlive && MaintenanceLock)
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:UnlockMaintenance - Begin m_driverService.Unlock()");
                        bool retValue = m_driverService.Unlock();
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:UnlockMaintenance - End m_driverService.Unlock()");
                        if (retValue)
                        {
                            MaintenanceLock = false;
                        }
                    }
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:UnlockMaintenance - MaintenanceLock = " + MaintenanceLock);
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return this.MaintenanceLock;
            }
        }

        /// <summary>
        /// Clears per-run state in both data objects; SampleInfo.Reset and PalPlusDriverData.Reset
        /// decide what is cleared. Every path that ends a run calls this method.
        /// </summary>
        public void ResetData()
        {
            lock (m_Lock)
            {
                try
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " *** TriPlusIIInstrumentManager::ResetData ***");
                    m_TriPlusIIVirInstData.SampleInfo.Reset();
                    m_PalPlusDriverData.Reset();
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Returns the barcode result for a vial. Outside a sequence run it always returns true,
        /// with an empty SampleResultInfo when no result exists yet. During a sequence run, a
        /// stored result is returned with true, and a vial other than the head row's gets an empty
        /// result with true. The head row's vial without a result returns false, so the caller can
        /// ask again. An empty sequence list throws and also returns false.
        /// </summary>
        public bool GetBarcode(string vial, ref SampleResultInfo barcode)
        {
            lock (m_Lock)
            {
                try
                {
                    if (m_TriPlusIIVirInstData.SampleInfo.IsRunningXcaliburSequence)
                    {
                        if (m_TriPlusIIVirInstData.SampleInfo.SampleResultData.IsHasResult(vial))
                        {
                            barcode = m_TriPlusIIVirInstData.SampleInfo.SampleResultData.GetByVial(vial);
                            return true;
                        }
                        else
                        {
                            if (String.Compare(vial, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].VialID) != 0)
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:GetBarcode - Not expected vial - Requested vial = " + vial + " Current sample vial = " + m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].VialID);
                                barcode = new SampleResultInfo();
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (m_TriPlusIIVirInstData.SampleInfo.SampleResultData.IsHasResult(vial))
                        {
                            barcode = m_TriPlusIIVirInstData.SampleInfo.SampleResultData.GetByVial(vial);
                        }
                        else
                        {
                            barcode = new SampleResultInfo();
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// Refreshes status, status message, versions and job states from the driver. The message
        /// comes from the scheduler; "Idle" fills an empty message only in the Idle state.
        /// GetSampleStatus then rebuilds the sample and command dictionaries from job updates and
        /// replaces the dictionary objects held in m_PalPlusDriverData.
        /// </summary>
        public void GetPalPlusDriverData()
        {
            lock (m_Lock)
            {
                try
                {
                    if ((this.m_remoteService == null) || (this.m_driverService == null) || (!IsConnected))
                    {
                        this.m_PalPlusDriverData.Status = PalPlusDriverState.Disconnected;
                        m_TriPlusIIVirInstData.StatusMessage = ResourceUtility.GetString("General_Status_Disconnected");
                        m_TriPlusIIVirInstData.Version.FWVersion = "";
                        m_TriPlusIIVirInstData.Version.HWVersion = "";
                        return;
                    }
                    else
                    {
                        this.m_PalPlusDriverData.Status = m_driverService.DriverStatus;
                        if ((m_PalPlusDriverData.Status != PalPlusDriverState.Disconnected) &&
                            (m_PalPlusDriverData.Status != PalPlusDriverState.None))
                        {
                            m_TriPlusIIVirInstData.StatusMessage = this.m_driverService.GetStatusMessage();

                            if (string.IsNullOrEmpty(m_TriPlusIIVirInstData.StatusMessage))
                            {
                                if (m_PalPlusDriverData.Status == PalPlusDriverState.Idle)
                                {
                                    m_TriPlusIIVirInstData.StatusMessage = "Idle";
                                }
                            }
                        }
                        else
                        {
                            m_TriPlusIIVirInstData.StatusMessage = ResourceUtility.GetString("General_Status_Disconnected");
                        }
                        m_TriPlusIIVirInstData.Version.FWVersion = m_AutosamplerSoftwareVersion;
                        m_TriPlusIIVirInstData.Version.HWVersion = m_AutosamplerProductVersion;

                        // Samples are processed before commands. Both share DoneSampleIDs, so each
                        // id is reported done only once, whichever dictionary holds it.
                        GetSampleStatus(ref m_PalPlusDriverData.SampleInfos, ref this.m_PalPlusDriverData.SampleDefs);
                        GetSampleStatus(ref m_PalPlusDriverData.CommandInfos, ref this.m_PalPlusDriverData.CommandDefs);
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Registers a monitor type for a client name and ignores duplicates. Registering does not
        /// start the alive clock; IsSetupClientMonitor has to run to create the name's alive entry.
        /// </summary>
        public void AddClientMonitor(string name, eMonitorType type)
        {
            lock (m_Lock)
            {
                try
                {
                    List<eMonitorType> types = null;
                    if (m_ClientNameToMonitorTypes.ContainsKey(name))
                    {
                        types = m_ClientNameToMonitorTypes[name];
                    }
                    else
                    {
                        types = new List<eMonitorType>();
                        m_ClientNameToMonitorTypes.Add(name, types);
                    }

                    if (!types.Contains(type))
                    {
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:AddClientMonitor name = " + name + ", type = " + type);
                        types.Add(type);
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Removes one type and drops the name once its list is empty; unknown names and types are
        /// ignored. The name's alive entry is kept, but CheckTimerClientMonitor skips it because it
        /// also needs the name in m_ClientNameToMonitorTypes.
        /// </summary>
        public void RemoveClientMonitor(string name, eMonitorType type)
        {
            lock (m_Lock)
            {
                try
                {
                    List<eMonitorType> types = null;
                    if (m_ClientNameToMonitorTypes.ContainsKey(name))
                    {
                        types = m_ClientNameToMonitorTypes[name];
                    }

                    if ((types != null) && (types.Contains(type)))
                    {
                        types.Remove(type);
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:RemoveClientMonitor name = " + name + ", type = " + type);
                    }

                    if ((types != null) && (types.Count == 0))
                    {
                        if (m_ClientNameToMonitorTypes.ContainsKey(name))
                        {
                            m_ClientNameToMonitorTypes.Remove(name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Meant to be called periodically. A client silent for 10000 ms or more that still has
        /// monitor types gets cleanup per type. For an offline command, a non-sequence run is
        /// stopped. For the status view, the status monitor flag is cleared. For the virtual
        /// terminal, its flag is cleared, which also releases the maintenance lock. The client's
        /// monitor types are then dropped; its alive entry stays, and later checks skip it.
        /// </summary>
        public void CheckTimerClientMonitor()
        {
            lock (m_Lock)
            {
                try
                {
                    foreach (string name in this.m_ClientNameLastAliveTime.Keys)
                    {
                        int lastAliveTime = this.m_ClientNameLastAliveTime[name];
                        // Example: last alive at tick 50000 and a check at tick 60000 give 10000
                        // elapsed, which is not below the limit, so the client counts as gone.
                        if (IsTimeElapse(lastAliveTime, 10000) && (m_ClientNameToMonitorTypes.ContainsKey(name)))
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager - Client not alive: " + name);
                            List<eMonitorType> types = m_ClientNameToMonitorTypes[name];
                            foreach (eMonitorType type in types)
                            {
                                if (type == eMonitorType.Offline_Command)
                                {
                                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager - Clean up Offline command ");
                                    if (m_TriPlusIIVirInstData.SampleInfo.IsNotInSequenceRun)
                                    {
                                        StopRun();
                                    }
                                }
                                else if (type == eMonitorType.Show_Status)
                                {
                                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager - Clean up status monitor ");
                                    SetStatusMonitorConnected(false);
                                }
                                else if (type == eMonitorType.Show_VT)
                                {
                                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager - Clean up virtual terminal ");
                                    SetVirtualTerminalConnected(false);
                                }
                            }
                            // Removing from m_ClientNameToMonitorTypes is allowed here because the
                            // loop enumerates the keys of m_ClientNameLastAliveTime, a different
                            // dictionary.
                            RemoveClientMonitor(name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Refreshes only names that IsSetupClientMonitor already entered; other names are ignored
        /// without error.
        /// </summary>
        public void SetClientAlive(string name)
        {
            lock (m_Lock)
            {
                try
                {
                    if (this.m_ClientNameLastAliveTime.ContainsKey(name))
                    {
                        this.m_ClientNameLastAliveTime[name] = Environment.TickCount;
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Returns true when at least one client has monitor types. As a side effect, it restarts
        /// the alive clock of every such client at the current tick, so each call gives all
        /// monitored clients a fresh 10000 ms window before CheckTimerClientMonitor can drop them.
        /// </summary>
        public bool IsSetupClientMonitor()
        {
            lock (m_Lock)
            {
                bool retValue = false;
                try
                {
                    foreach (string name in this.m_ClientNameToMonitorTypes.Keys)
                    {
                        List<eMonitorType> types = this.m_ClientNameToMonitorTypes[name];
                        if (types.Count > 0)
                        {
                            int tickCount = Environment.TickCount;
                            if (this.m_ClientNameLastAliveTime.ContainsKey(name))
                            {
                                this.m_ClientNameLastAliveTime[name] = tickCount;
                            }
                            else
                            {
                                this.m_ClientNameLastAliveTime.Add(name, tickCount);
                            }
                            retValue = true;
                        }
                        else if (m_ClientNameToMonitorTypes.ContainsKey(name))
                        {
                            // A name whose type list is empty loses its alive entry.
                            this.m_ClientNameLastAliveTime.Remove(name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return retValue;
            }
        }

        public bool IsStatusMonitorConnected()
        {
            lock (m_Lock)
            {
                bool retValue = m_IsStatusMonitorConnected;
                return retValue;
            }
        }

        public bool IsVirtualTerminalConnected()
        {
            lock (m_Lock)
            {
                bool retValue = m_IsVirtualTerminalConnected;
                return retValue;
            }
        }

        /// <summary>
        /// Only sets the flag; unlike SetVirtualTerminalConnected, it touches no driver lock.
        /// </summary>
        public void SetStatusMonitorConnected(bool value)
        {
            lock (m_Lock)
            {
                m_IsStatusMonitorConnected = value;
            }
        }

        /// <summary>
        /// Opening the virtual terminal takes the maintenance lock and closing it releases the
        /// lock. The return value is MaintenanceLock after the call. The flag is stored before the
        /// lock attempt, so a refused lock still leaves the terminal marked connected.
        /// </summary>
        public bool SetVirtualTerminalConnected(bool value)
        {
            lock (m_Lock)
            {
                try
                {
                    m_IsVirtualTerminalConnected = value;
                    if (value)
                    {
                        return LockMaintenance();
                    }
                    else
                    {
                        return UnlockMaintenance();
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// Fills vialList with the location strings of positions beginVial to endVial, counted from
        /// 1, in the vial range. It uses strVials when given and otherwise queries the
        /// configuration service. The list is cleared first and stays empty for an invalid range.
        /// Example: begin 2 and end 4 move the enumerator to the second position, add its location,
        /// then add the third and the fourth.
        /// </summary>
        public void GetVialStrings(int beginVial, int endVial, ref List<string> vialList, IEnumerable<ISamplePosition> strVials)
        {
            if (vialList == null)
            {
                vialList = new List<string>();
            }
            vialList.Clear();

            lock (m_Lock)
            {
                try
                {
                    // Check the valid of arguments
                    int count = 0;
                    IEnumerable<ISamplePosition> strVials2 = strVials;
                    if (strVials2 == null)
                    {
                        strVials2 = this.m_ConfigurationService.GetVialRange();
                    }
                    count = strVials2.Count();
                    // Example with 96 positions: (0, 5), (3, 97) and (5, 3) all return with the
                    // list empty.
                    if ((beginVial <= 0)
                        || (endVial > count)
                        || (beginVial > endVial))
                    {
                        return;
                    }

                    // Get the vial strings from vial range
                    var strVialsIt = strVials2.GetEnumerator();
                    int j = 0;
                    string location = null;
                    // After this loop j equals beginVial, which the range check has made at least
                    // 1, so the branch below runs.
                    while (j < beginVial)
                    {
                        strVialsIt.MoveNext();
                        location = strVialsIt.Current.Location;
                        j++;
                    }

                    if (j == beginVial)
                    {
                        vialList.Add(location);
                        while (j < endVial)
                        {
                            strVialsIt.MoveNext();
                            location = strVialsIt.Current.Location;
                            vialList.Add(location);
                            j++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// A numeric string is read as a position counted from 1 and turned into that position's
        /// location, or "" when it is out of range. Any other string is returned unchanged, as an
        /// already formed location. Example: "3" gives the third position's location, and "A1"
        /// comes back as it is.
        /// </summary>
        public string GetVialString(string vial, IEnumerable<ISamplePosition> strVials)
        {
            string retValue = "";
            lock (m_Lock)
            {
                try
                {
                    int vialInt = -1;
                    List<string> vialStringList = new List<string>();
                    if (Int32.TryParse(vial, out vialInt))
                    {
                        GetVialStrings(vialInt, vialInt, ref vialStringList, strVials);
                        if (vialStringList.Count > 0)
                        {
                            retValue = vialStringList[0];
                        }
                    }
                    else
                    {
                        retValue = vial;
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Stores the current vial range in m_strVials, so StartRunWithVials resolves its positions
        /// against one snapshot taken at the start. After a failure, m_strVials keeps its previous
        /// value.
        /// </summary>
        public void CacheVialStrings()
        {
            lock (m_Lock)
            {
                try
                {
                    this.m_strVials = this.m_ConfigurationService.GetVialRange();
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Computes the per-sample parameters that depend on the entry's index i or on its vial.
        /// For the progressive headspace script, incubationTime is the base value plus
        /// progressiveTime times i; the two progressive SPME scripts do the same for
        /// sampleExtractTime. Example: base 10 and progressiveTime 5 give 10, 15 and 20 for i = 0,
        /// 1 and 2, in the base value's unit. For scripts with a second position, that position
        /// lies sampleDelta places after the vial. After a failure, such as a missing key, the
        /// collection built so far is returned.
        /// </summary>
        public ParameterCollection GetSampleParameterCollection(string scriptName, IDictionary<string, DataValue> methodParameters, int i, string vial)
        {
            lock (m_Lock)
            {
                ParameterCollection retValue = new ParameterCollection();
                try
                {
                    DataValue progressiveValue = null;
                    DataValue incubationValue = null;
                    double incubationTime = 0.0;
                    if (String.Compare(scriptName, "Headspace_Enrichment_Progressive", true) == 0)
                    {
                        progressiveValue = methodParameters["progressiveTime"];
                        incubationValue = methodParameters["incubationTime"];
                        // The values are unboxed with (double), so they must be stored as doubles;
                        // an int value throws and leaves this parameter out.
                        incubationTime = incubationTime + (double)incubationValue.Value + ((double)progressiveValue.Value) * i;
                        retValue.SetValue("incubationTime", incubationTime, incubationValue.Unit);
                    }
                    else if (String.Compare(scriptName, "SPME_Progressive", true) == 0 ||
                        String.Compare(scriptName, "SPME_Arrow_Progressive", true) == 0)
                    {
                        progressiveValue = methodParameters["progressiveTime"];
                        incubationValue = methodParameters["sampleExtractTime"];
                        incubationTime = incubationTime + (double)incubationValue.Value + ((double)progressiveValue.Value) * i;
                        retValue.SetValue("sampleExtractTime", incubationTime, incubationValue.Unit);
                    }
                    if (IsDoublePro(scriptName))
                    {
                        // sampleDelta is unboxed with (int), so it must be stored as an int.
                        int sampleDelta = (int)methodParameters["sampleDelta"].Value;
                        var tempVial = GetSamplePositionForSampleDelta(vial, sampleDelta);
                        if (tempVial != null)
                        {
                            retValue.SetValue("sample2Index", tempVial.Index);
                            retValue.SetValue("sample2Rack", tempVial.TrayAddress);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return retValue;
            }
        }

        /// <summary>
        /// True when the method's metadata flag "Overlappable" is set. A missing definition or any
        /// failure gives false, and the run is then locked with shared access.
        /// </summary>
        public bool IsOverlappedMethod(string methodName)
        {
            try
            {
                IMethodDefinition methodDef = this.m_driverService.GetMethodDefinition(methodName);
                if ((methodDef != null) && methodDef.Metadata.GetValue<Boolean>("Overlappable"))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// True when the method defines a sample parameter named sampleIndex; StartRun then fills
        /// sampleIndex and sampleRack from each entry's vial. It first passes methodScript to
        /// AddMethodScript, so a non-empty script reloads the method, and an empty one gives false
        /// unless the method is already loaded.
        /// </summary>
        public bool IsHasSampleIndexParameter(string methodName, string methodScript)
        {
            try
            {
                string errMsg = this.AddMethodScript(methodName, methodScript);
                if (!string.IsNullOrEmpty(errMsg))
                {
                    return false;
                }
                var methodDef = this.m_driverService.GetMethodDefinition(methodName);
                if ((methodDef != null) && (methodDef.GetSampleParameter("sampleIndex") != null))
                {
                    return true;
                }
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:IsHasSampleIndexParameter - No Method_Parameter_SampleIndex");
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Loads a cycle definition under methodName and reads its cycle name and a description of
        /// the form "Version: " plus the script version, a new line and the description text. It
        /// then loads the same source under the cycle name and returns that cycle's method editor
        /// packet as bytes. An empty source returns an empty array and leaves cycleName as passed
        /// in. When not connected, the scripts are still loaded but the array stays empty.
        /// </summary>
        public byte[] ReadMethodEditorData(string methodName, string cycleDefinitionSource, ref string cycleName,
                                           ref string methodDescription)
        {
            byte[] methodEditorData = new byte[0];
            methodDescription = "";
            try
            {
                if (String.IsNullOrEmpty(cycleDefinitionSource))
                {
                    return methodEditorData;
                }

                AddMethodScript(methodName, cycleDefinitionSource);
                var methodDef = this.DriverService.GetMethodDefinition(methodName);
                if (methodDef != null)
                {
                    cycleName = methodDef.CycleName;
                    methodDescription = "Version: " + methodDef.ScriptVersion;
                    methodDescription = methodDescription + Environment.NewLine + methodDef.Description;
                }
                // When no definition was found, cycleName keeps the caller's value and the source
                // is loaded under that name.
                AddMethodScript(cycleName, cycleDefinitionSource);

                if (IsConnected)
                {
                    var dataPackage = this.ConfigurationService.UserControls.GetMethodEditorConfigurationPacket(cycleName);
                    if (dataPackage != null)
                    {
                        methodEditorData = dataPackage.ToByteArray();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return methodEditorData;
        }

        /// <summary>
        /// Turns a method definition into parameter definitions keyed by parameter name. The
        /// definition comes from fileName when given, otherwise from the loaded scripts.
        /// Module-typed parameters are marked as references and, when alive, list the matching
        /// configured modules. Parameters with a unit symbol read default, maximum and minimum in
        /// that unit, and option values are stored in lower case. Returns an empty dictionary when
        /// no definition exists; a failure keeps the parameters added so far.
        /// </summary>
        public IDictionary<string, TriPlusIIParameterDefinition> ReadMethodScript(string methodName, string fileName,
                                                                                  ref string cycleName,
                                                                                  ref string methodDescription)
        {
            IDictionary<string, TriPlusIIParameterDefinition> methodParameters =
                new Dictionary<string, TriPlusIIParameterDefinition>();
            methodDescription = "";
            try
            {
                string strFilename = fileName;
                IMethodDefinition methodDef = null;
                if (string.IsNullOrEmpty(strFilename))
                {
                    methodDef = DriverService.GetMethodDefinition(methodName);
                }
                else
                {
                    methodDef = DriverService.GetMethodDefinition(methodName, strFilename);
                }

                if (methodDef != null)
                {
                    cycleName = methodDef.CycleName;
                    methodDescription = "Version: " + methodDef.ScriptVersion;
                    methodDescription = methodDescription + Environment.NewLine + methodDef.Description;
                    foreach (var methodParameter in methodDef.MethodParameters)
                    {
                        var paraDef = new TriPlusIIParameterDefinition();
                        paraDef.UnitSymbol = methodParameter.UnitSymbol;
                        paraDef.ValueType = methodParameter.ValueType.ToString();
                        paraDef.DisplayName = methodParameter.DisplayName;
                        paraDef.Description = methodParameter.Description;
                        paraDef.Name = methodParameter.Name;
                        if (methodParameter.ValueType == typeof(IModule))
                        {
                            paraDef.IsReferenceType = true;
                            if (IsAlive)
                            {
                                var modules = ConfigurationService.QueryModules(methodParameter);
                                if (modules != null)
                                {
                                    Module module = null;
                                    foreach (var imodule in modules)
                                    {
                                        module = new Module();
                                        module.Address = imodule.Address.AbsoluteUri;
                                        module.ID = imodule.Name;
                                        paraDef.Modules.Add(module);
                                    }
                                }
                            }
                        }
                        else
                        {
                            paraDef.IsReferenceType = false;
                        }

                        if (!string.IsNullOrEmpty(methodParameter.UnitSymbol))
                        {
                            // Value and DefaultValue both start from the default, so an editor
                            // shows the default until the user changes it.
                            paraDef.Value = methodParameter.GetValue(ParameterAttribute.Default, methodParameter.UnitSymbol);
                            paraDef.DefaultValue = methodParameter.GetValue(ParameterAttribute.Default, methodParameter.UnitSymbol);
                            paraDef.MaxValue = methodParameter.GetValue(ParameterAttribute.MaximumValue, methodParameter.UnitSymbol);
                            paraDef.MinValue = methodParameter.GetValue(ParameterAttribute.MinimumValue, methodParameter.UnitSymbol);
                        }
                        else
                        {
                            paraDef.Value = methodParameter.DefaultValue;
                            paraDef.DefaultValue = methodParameter.DefaultValue;
                            paraDef.MaxValue = methodParameter.MaxValue;
                            paraDef.MinValue = methodParameter.MinValue;
                        }
                        // OptionValues gets only the non-null option values, so Options and
                        // OptionValues can differ in length and cannot be paired by index when
                        // some value is null.
                        if ((methodParameter.ParameterOptions != null && methodParameter.ParameterOptions.Count() > 0) &&
                            (methodParameter.ParameterOptions != null))
                        {
                            foreach (var option in methodParameter.ParameterOptions)
                            {
                                paraDef.Options.Add(option.Name);
                                if (option.Value != null)
                                {
                                    paraDef.OptionValues.Add(option.Value.ToString().ToLower());
                                }
                            }
                        }
                        methodParameters.Add(methodParameter.Name, paraDef);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return methodParameters;
        }

        #endregion

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Creates the driver with the system name from InstEnvironment and the script extension
        /// provider, whose resources are kept for ValidateMethod's topic lookup, and starts its
        /// router on all local addresses at RouterPort. The three services are then taken from the
        /// driver and the job and notification handlers attached. A failure at any step is logged
        /// and leaves the later fields null, which the rest of the class reads as not connected.
        /// </summary>
        private void InitDriver()
        {
            try
            {
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusInstrumentManager::InitDriver()");
                var provider = new BrimerelScriptExtensionProvider();
                m_ResourceSet = provider.GetResources();

                m_driver = ScriptingFactory.CreateDriver(InstEnvironment.Instance.CDSSystemName, new[] { provider });
                // The router listens on this port from Startup on, so RouterPort must be set
                // before Startup; a later change only affects the text built by
                // GetRouterServiceAddress.
                var routerEndpoint1 = new IPEndPoint(IPAddress.Any, this.RouterPort);
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " Router EndPoint: " + routerEndpoint1.ToString());
                m_driver.Startup(routerEndpoint1);

                m_remoteService = m_driver.Services.GetService<IRemoteService>();
                m_ConfigurationService = m_driver.Services.GetService<IPalPlusConfigurationService>();
                m_driverService = m_driver.Services.GetService<IPalPlusSchedulerService>();

                m_driverService.NotificationReceived += new EventHandler<NotificationEventArgs>(m_driverService_NotificationReceived);
                m_driverService.JobUpdated += new EventHandler<JobEventArgs>(m_driverService_JobUpdated);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Runs on the STA thread that Connect starts. It reads the client configuration packet
        /// through the configuration service and caches it as bytes, which GetModules and
        /// GetClientConfiguration hand out. Failures are logged and leave the cached values as they
        /// were.
        /// </summary>
        private void LoadDriverInfosThreadMethod()
        {
            try
            {
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LoadDriverInfosThreadMethod - ConfigurationService.GetClientConfiguration() Begin");
                if (this.ConfigurationService != null)
                {
                    this.ClientConfigurationDataPacket = PalPlusServiceExtension.GetClientConfiguration(this.ConfigurationService);

                    if (this.ClientConfigurationDataPacket != null)
                    {
                        this.ClientConfigurationByteArray = this.ClientConfigurationDataPacket.ToByteArray();
                    }
                }
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:LoadDriverInfosThreadMethod - ConfigurationService.GetClientConfiguration() End");
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        private void InitTriPlusIIData()
        {

        }

        /// <summary>
        /// Copies every parameter of paraCol2 into paraCol, overwriting same-named ones. A value
        /// with a unit is read in that unit and stored with it. Nothing happens when either
        /// collection is null. In StartOfflineRun this lets the computed per-vial values replace
        /// caller sample parameters of the same name.
        /// </summary>
        private void MergeSampleParameterCollection(ref ParameterCollection paraCol, ParameterCollection paraCol2)
        {
            if (paraCol2 != null && paraCol != null)
            {
                foreach (string paraName in paraCol2.ParameterNames)
                {
                    if (!string.IsNullOrEmpty(paraCol2.GetUnit(paraName)))
                    {
                        paraCol.SetValue(paraName, paraCol2.GetValue(paraName, paraCol2.GetUnit(paraName)), paraCol2.GetUnit(paraName));
                    }
                    else
                    {
                        paraCol.SetValue(paraName, paraCol2.GetValue(paraName));
                    }
                }
            }
        }

        /// <summary>
        /// True when the method declares a sample parameter named sample2Index or sample2Rack,
        /// compared without regard to case. The scheduler is queried on every call, and a missing
        /// definition makes the loop throw.
        /// </summary>
        private bool IsDoublePro(string scriptName)
        {
            IMethodDefinition methodDefinition = m_driverService.GetMethodDefinition(scriptName);
            bool isSample2Index = false;
            foreach (IParameterDefinition parameterDefinition in methodDefinition.SampleParameters)
            {
                if (String.Compare(parameterDefinition.Name, "sample2Index", true) == 0 ||
                    String.Compare(parameterDefinition.Name, "sample2Rack", true) == 0)
                {
                    isSample2Index = true;
                    break;
                }
            }
            return isSample2Index;
        }

        /// <summary>
        /// Only the script name "Headspace_Multiple_Extraction", compared without regard to case,
        /// counts. The result decides whether a batch keeps the caller's repetition and whether
        /// barcode reads in a sequence start at position 0.
        /// </summary>
        private bool IsMHEMethod(string scriptName)
        {
            lock (m_Lock)
            {
                bool retValue = false;
                try
                {
                    if (String.Compare(scriptName, "Headspace_Multiple_Extraction", true) == 0)
                    {
                        retValue = true;
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
                return retValue;
            }
        }

        /// <summary>
        /// True once at least p milliseconds have passed since tickCount. In the default unchecked
        /// context the int subtraction still gives the right gap when Environment.TickCount wraps
        /// to negative values, as long as the gap is under about 24.8 days. Example: tickCount
        /// 1000, now 3500 and p 2000 give 2500, which is not below 2000, so the result is true.
        /// </summary>
        private bool IsTimeElapse(int tickCount, int p)
        {
            if ((Environment.TickCount - tickCount) < p)
            {
                return false;
            }
            return true;
        }

        private bool IsTimeElapse2(DateTime m_waitTime, int p)
        {
            if (((DateTime.Now - m_waitTime).Milliseconds) < p)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends method parameters to the scheduler after removing the per-sample keys. A script
        /// that is not loaded is skipped without error, so it has to be loaded first through
        /// AddMethodScript.
        /// </summary>
        private void SetMethodParameters(string scriptName, IDictionary<string, DataValue> methodParameters)
        {
            if (IsContainScript(scriptName))
            {
                var methodParameters2 = ProcessSampleParameters(scriptName, methodParameters);
                LogMethodParameters(scriptName, methodParameters2);
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:SetMethodParameters - Begin m_driverService.SetMethodParameters");
                m_driverService.SetMethodParameters(scriptName, this.GetParameterCollection(methodParameters2));
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:SetMethodParameters - End m_driverService.SetMethodParameters");
            }
        }

        /// <summary>
        /// Removes parameters that are computed per sample, so they are sent with each queued entry
        /// instead of once as method parameters. The progressive headspace script loses
        /// progressiveTime and incubationTime, the progressive SPME scripts lose progressiveTime
        /// and sampleExtractTime, and scripts with a second position lose sampleDelta. Keys are
        /// compared without regard to case. Example: for SPME_Progressive with keys fiber,
        /// progressiveTime and sampleExtractTime, only fiber remains.
        /// </summary>
        private IDictionary<string, DataValue> ProcessSampleParameters(string scriptName, IDictionary<string, DataValue> methodParameters)
        {
            IDictionary<string, DataValue> retValue = new Dictionary<string, DataValue>();
            foreach (string key in methodParameters.Keys)
            {
                if (String.Compare(scriptName, "Headspace_Enrichment_Progressive", true) == 0)
                {
                    if ((String.Compare(key, "progressiveTime", true) != 0) &&
                       (String.Compare(key, "incubationTime", true) != 0))
                    {
                        retValue.Add(key, methodParameters[key]);
                    }
                }
                else if (String.Compare(scriptName, "SPME_Progressive", true) == 0 ||
                        String.Compare(scriptName, "SPME_Arrow_Progressive", true) == 0)
                {
                    if ((String.Compare(key, "progressiveTime", true) != 0) &&
                       (String.Compare(key, "sampleExtractTime", true) != 0))
                    {
                        retValue.Add(key, methodParameters[key]);
                    }
                }
                else if (IsDoublePro(scriptName))
                {
                    if (String.Compare(key, "sampleDelta", true) != 0)
                    {
                        retValue.Add(key, methodParameters[key]);
                    }
                }
                else
                {
                    retValue.Add(key, methodParameters[key]);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Logs each parameter, followed by its unit in parentheses when it has one. This runs
        /// before conversion, so a value that later fails in GetParameterCollection still appears
        /// in the log.
        /// </summary>
        private void LogMethodParameters(string scriptName, IDictionary<string, DataValue> methodParameters)
        {
            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " *** Method Parameters ***");
            LogUtility.LogMessage("Method Name: " + scriptName);
            foreach (string key in methodParameters.Keys)
            {
                if (string.IsNullOrEmpty(methodParameters[key].Unit))
                {
                    LogUtility.LogMessage(key + " = " + methodParameters[key].Value);
                }
                else
                {
                    LogUtility.LogMessage(key + " = " + methodParameters[key].Value + "(" + methodParameters[key].Unit + ")");
                }
            }
        }

        /// <summary>
        /// Rebuilds a status dictionary from job updates. For each tracked id whose status is null
        /// or not complete, the latest entry that m_driverService_JobUpdated stored in
        /// SampleInfoValueDic is copied in. The first time an id is seen complete, it joins
        /// DoneSampleIDs; a sample-type error sets LastRunError and ErrorMessage, and the job
        /// result goes into the id's result slot. The new dictionary replaces the caller's through
        /// the ref parameter.
        /// </summary>
        private void GetSampleStatus(ref IDictionary<string, SampleInfoValue> sampleInfos, ref IDictionary<string, SampleValue> sampleDefs)
        {
            if ((sampleInfos != null) && (sampleInfos.Count() > 0))
            {
                IDictionary<string, SampleInfoValue> localDictionary = new Dictionary<string, SampleInfoValue>();
                SampleInfoValue srcSampleInfo = null;
                SampleInfoValue destSampleInfo = null;
                foreach (string sampleId in sampleInfos.Keys)
                {
                    srcSampleInfo = sampleInfos[sampleId];
                    if ((srcSampleInfo == null) || (!srcSampleInfo.HasCompleted))
                    {
                        if (this.m_TriPlusIIVirInstData.SampleInfo.SampleInfoValueDic.Keys.Contains(sampleId))
                        {
                            destSampleInfo = this.m_TriPlusIIVirInstData.SampleInfo.SampleInfoValueDic[sampleId];
                            // The fields are copied into a new object, so the tracked entry is a
                            // separate object from the one the event thread stored.
                            srcSampleInfo = new SampleInfoValue();
                            srcSampleInfo.HasCompleted = destSampleInfo.HasCompleted;
                            srcSampleInfo.HasError = destSampleInfo.HasError;
                            srcSampleInfo.SampleState = destSampleInfo.SampleState;
                            srcSampleInfo.ErrorMessage = destSampleInfo.ErrorMessage;
                            srcSampleInfo.Result = destSampleInfo.Result;
                            srcSampleInfo.ExecutionLog = destSampleInfo.ExecutionLog;
                            srcSampleInfo.ResultState = destSampleInfo.ResultState;
                        }
                    }
                    localDictionary.Add(sampleId, srcSampleInfo);
                    if ((srcSampleInfo != null) && (srcSampleInfo.HasCompleted) &&
                            !m_TriPlusIIVirInstData.SampleInfo.DoneSampleIDs.Contains(sampleId))
                    {
                        m_TriPlusIIVirInstData.SampleInfo.DoneSampleIDs.Add(sampleId);

                        // sampleDefs must hold every id in sampleInfos; a missing id throws here,
                        // and the caller's catch ends this refresh.
                        if (srcSampleInfo.HasError && sampleDefs[sampleId].IsSampleType)
                        {
                            string strError = srcSampleInfo.ErrorMessage;
                            if (!string.IsNullOrEmpty(sampleDefs[sampleId].VialID))
                            {
                                // Example: error text E for vial V is stored as "E (V)"; an entry
                                // without a vial keeps E alone.
                                strError = strError + " (" + sampleDefs[sampleId].VialID + ")";
                            }
                            m_TriPlusIIVirInstData.SampleInfo.LastRunError = strError;
                            m_TriPlusIIVirInstData.SampleInfo.ErrorMessage = strError;
                        }

                        if (this.m_TriPlusIIVirInstData.SampleInfo.SampleResultData.IsExist(sampleId))
                        {
                            object value = srcSampleInfo.Result;
                            if (value == null)
                            {
                                // A null job result is stored as an empty string, so the slot
                                // never holds null after completion.
                                value = "";
                            }
                            this.m_TriPlusIIVirInstData.SampleInfo.SampleResultData.Update(sampleId, value);
                            var temp = this.m_TriPlusIIVirInstData.SampleInfo.SampleResultData.Get(sampleId);
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager - Vial = " + temp.VialID + " RetrieveResult = " + temp.Data.ToString());
                        }

                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + string.Format(" SampleID: {0}, SampleState: {1}, ResultState: {2}", sampleId, srcSampleInfo.SampleState, srcSampleInfo.ResultState));

                        if (srcSampleInfo.HasError)
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " - Error " + srcSampleInfo.ErrorMessage);
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " - ExecutionLog " + srcSampleInfo.ExecutionLog);
                        }
                        string strSampleIDs = "";
                        foreach (string strSampleID in m_TriPlusIIVirInstData.SampleInfo.DoneSampleIDs)
                        {
                            strSampleIDs = strSampleIDs + " " + strSampleID;
                        }
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:GetPalPlusDriverData - Done SampleIDs : " + strSampleIDs);
                    }
                }
                sampleInfos = localDictionary;
            }
        }

        /// <summary>
        /// True when any tracked entry meets CheckSampleError's rule. isOfflineCommand is passed as
        /// false, so command entries never count here, and null statuses never count.
        /// </summary>
        private bool CheckSamplesError(IDictionary<string, SampleInfoValue> iDictionary, IDictionary<string, SampleValue> sampleDefs)
        {
            bool retValue = false;
            string errMsg = "";
            foreach (string key in iDictionary.Keys)
            {
                if (CheckSampleError(iDictionary[key], ref errMsg, sampleDefs[key].IsSampleType, false))
                {
                    retValue = true;
                    break;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Decides whether a finished job's error should stop the run; only completed jobs with an
        /// error qualify. For sample-type entries under StopInMethodsWithTerminateOnError or
        /// StopCurrentScriptExecution, only a Failed result counts. Under Ignore every error
        /// counts, and any other mode counts none. Command entries count only for offline commands.
        /// errMsg gets the job's message for sample-type errors and counted command errors, and is
        /// "" otherwise.
        /// </summary>
        private bool CheckSampleError(SampleInfoValue sampleInfo, ref string errMsg, bool isSampleType, bool isOfflineCommand)
        {
            bool retValue = false;
            errMsg = "";
            if (sampleInfo != null)
            {
                if (sampleInfo.HasCompleted && sampleInfo.HasError)
                {
                    if (isSampleType)
                    {
                        errMsg = sampleInfo.ErrorMessage;
                        if ((this.ErrorHandleMode == ErrorReactionMode.StopInMethodsWithTerminateOnError) ||
                            (this.ErrorHandleMode == ErrorReactionMode.StopCurrentScriptExecution))
                        {
                            if (sampleInfo.ResultState == PalPlusSampleResult.Failed)
                            {
                                retValue = true;
                            }
                        }
                        else if (this.ErrorHandleMode == ErrorReactionMode.Ignore)
                        {
                            retValue = true;
                        }
                    }
                    else
                    {
                        if (isOfflineCommand)
                        {
                            errMsg = sampleInfo.ErrorMessage;
                            retValue = true;
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Creates an empty result slot, keyed by sample id and vial, for every entry flagged for
        /// result monitoring. GetSampleStatus fills the slots as jobs complete, and RunFinish and
        /// GetBarcode read them. It runs after StartRun, which has already passed the scheduler's
        /// ids to SampleDef.
        /// </summary>
        private void MonitorSampleResultData()
        {
            for (int i = m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count - 1; i >= 0; i--)
            {
                if (m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsMonitorResult)
                {
                    m_TriPlusIIVirInstData.SampleInfo.SampleResultData.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleID, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].VialID, null);
                }
            }
        }

        /// <summary>
        /// Adds a result directly, with the vial used as the key in place of a sample id, and sets
        /// its value at once. An empty vial adds nothing. SetupBarcodeSamples uses this to give
        /// each vial an empty barcode when there are no reader parameters.
        /// </summary>
        private void AddSampleResultData(string vial, string value)
        {
            if (!string.IsNullOrEmpty(vial))
            {
                this.m_TriPlusIIVirInstData.SampleInfo.SampleResultData.Add(vial, vial, value);
                this.m_TriPlusIIVirInstData.SampleInfo.SampleResultData.Update(vial, value);
            }
        }

        /// <summary>
        /// Moves every non-sample entry, such as a barcode read, out of SampleDef into CommandInfos
        /// and CommandDefs with a null status, so SampleDef keeps only sample rows for the sequence
        /// logic. Walking from the end keeps RemoveAt from shifting entries not yet visited.
        /// Example: entries [bA, A, bB, B] leave SampleDef as [A, B] with two tracked commands.
        /// </summary>
        private void MonitorCommandStatus()
        {
            for (int i = m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count - 1; i >= 0; i--)
            {
                if (!m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsSampleType)
                {
                    this.m_PalPlusDriverData.CommandInfos.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleID, null);
                    this.m_PalPlusDriverData.CommandDefs.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleID, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i]);
                    m_TriPlusIIVirInstData.SampleInfo.SampleDef.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Queues every SampleDef entry with the scheduler and starts the run. Sample entries are
        /// queued Repetition times and commands once. An entry with a vial whose method uses
        /// sampleIndex first gets sampleIndex and sampleRack from the vial's position. With
        /// Repetition above 1, SampleDef is rebuilt so its entry count matches the queued jobs, and
        /// the ids the scheduler returns are passed to SampleDef.AddSampleRange. With an empty
        /// SampleDef, nothing is queued or started.
        /// </summary>
        private void StartRun()
        {
            if (m_TriPlusIIVirInstData.SampleInfo.SampleDef.Count > 0)
            {
                for (int i = 0; i < m_TriPlusIIVirInstData.SampleInfo.SampleDef.Count; i++)
                {
                    if (!string.IsNullOrEmpty(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].VialID))
                    {
                        if (m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsHasSampleIndexParameter)
                        {
                            // The collection is passed by ref, so a missing one is created and
                            // stored back into the entry before it is queued.
                            AddSampleParameterForVial(ref m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].VialID);
                        }
                    }

                    if (m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsSampleType)
                    {
                        for (int j = 0; j < m_TriPlusIIVirInstData.SampleInfo.Repetition; j++)
                        {
                            m_driverService.QueueForRun(
                                m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].ScriptName,
                                m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].DisplayName,
                                m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection);
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " Method name: " + m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].ScriptName + " VialID: " + m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].VialID);
                        }
                    }
                    else
                    {
                        m_driverService.QueueForRun(
                            m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].ScriptName,
                            m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].DisplayName,
                            m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection);
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " Method name: " + m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].ScriptName + " VialID: " + m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].VialID);
                    }

                    if (m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection != null)
                    {
                        foreach (string parameterName in m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection.ParameterNames)
                        {
                            if (string.IsNullOrEmpty(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection.GetUnit(parameterName)))
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + string.Format(" {0}: {1}", parameterName, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection.GetValue(parameterName)));
                            }
                            else
                            {
                                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + string.Format(" {0}: {1} ({2})", parameterName, m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection.GetValue(parameterName), m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection.GetUnit(parameterName)));
                            }
                        }
                    }
                }

                // Generate new sample list if repetition is available
                if (m_TriPlusIIVirInstData.SampleInfo.Repetition > 1)
                {
                    try
                    {
                        SampleDef sampleDef = new SampleDef();
                        for (int i = 0; i < m_TriPlusIIVirInstData.SampleInfo.SampleDef.Count; i++)
                        {
                            if (m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsSampleType)
                            {
                                for (int j = 1; j <= m_TriPlusIIVirInstData.SampleInfo.Repetition; j++)
                                {
                                    // Example: a sample at row 3 with Repetition 3 becomes rows 3,
                                    // 4 and 5; a command at row 3 stays once at row 3.
                                    sampleDef.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SequenceRow + (j - 1),
                                                  m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].VialID,
                                                  m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].ScriptName,
                                                  m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].DisplayName,
                                                  m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].MethodParameters,
                                                  m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection,
                                                  m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsSampleType,
                                                  m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsHasSampleIndexParameter,
                                                  m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsMonitorResult);
                                }
                            }
                            else
                            {
                                sampleDef.Add(m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SequenceRow,
                                              m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].VialID,
                                              m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].ScriptName,
                                              m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].DisplayName,
                                              m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].MethodParameters,
                                              m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].SampleParameterCollection,
                                              m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsSampleType,
                                              m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsHasSampleIndexParameter,
                                              m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[i].IsMonitorResult);
                            }
                        }
                        // SampleDef is replaced only after the whole rebuild succeeded. After an
                        // exception the original list remains, with one entry per sample.
                        this.m_TriPlusIIVirInstData.SampleInfo.SampleDef = sampleDef;
                        LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " StartRun - Regenerate SampleDefList with repetitive vials - Number of samples: " + sampleDef.Count);
                    }
                    catch (Exception ex)
                    {
                        LogUtility.LogError(ex);
                    }
                }
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartRun - Begin m_driverService.StartRun()");
                // The scheduler returns the ids of the queued jobs here; SampleDef receives them
                // so later tracking can key entries by id.
                var sampleIDs = m_driverService.StartRun();
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartRun - End m_driverService.StartRun()");
                m_TriPlusIIVirInstData.SampleInfo.SampleDef.AddSampleRange(sampleIDs);

                string strSampleIDs = "";
                foreach (string strSampleID in sampleIDs)
                {
                    strSampleIDs = strSampleIDs + " " + strSampleID;
                }
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:StartRun - SampleIDs : " + strSampleIDs);
            }
        }

        /// <summary>
        /// Looks up the vial's position and sets sampleIndex and sampleRack, creating the
        /// collection when it is null. An unknown vial leaves the collection unchanged, or newly
        /// empty.
        /// </summary>
        private void AddSampleParameterForVial(ref ParameterCollection parameterCollection, string vial)
        {
            try
            {
                if (parameterCollection == null)
                {
                    parameterCollection = new ParameterCollection();
                }

                var samplePosition = this.m_ConfigurationService.GetVial(vial);
                if (samplePosition != null)
                {
                   parameterCollection.SetValue("sampleIndex", samplePosition.Index);
                   parameterCollection.SetValue("sampleRack", samplePosition.TrayAddress);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Inserts a barcode read entry for the samples from startPos to the end. Without barcode
        /// method parameters, it records an empty barcode for each of those vials instead. The walk
        /// runs backwards over vial and row lists captured before any insert, so insert positions
        /// stay valid. In shared mode each sample gets its own read just before it; in exclusive
        /// mode one read per distinct vial goes to the front. Example: vials A and B from position
        /// 0 give bA, A, bB, B shared and bA, bB, A, B exclusive.
        /// </summary>
        private void SetupBarcodeSamples(int startPos)
        {
            try
            {
                if ((m_TriPlusIIVirInstData.SampleInfo.BarcodeMethodParameters != null) && (m_TriPlusIIVirInstData.SampleInfo.BarcodeMethodParameters.Count > 0))
                {
                    ParameterCollection sampleParameters = GetParameterCollection(m_TriPlusIIVirInstData.SampleInfo.BarcodeSampleParameters);
                    int iCount = m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count;
                    if (iCount > startPos)
                    {
                        List<String> vialList = m_TriPlusIIVirInstData.SampleInfo.SampleDef.GetVialIDList();
                        List<int> rowList = m_TriPlusIIVirInstData.SampleInfo.SampleDef.GetVialSequenceRowList();
                        int iIndex = 0;
                        List<string> processedVial = new List<string>();
                        // Barcode entries get the sampleIndex flag only when the barcode script
                        // defines that parameter. With an empty script, this requires
                        // Cmd_Read_Barcode to be loaded already.
                        bool bHasSampleIndex = IsHasSampleIndexParameter(m_TriPlusIIVirInstData.SampleInfo.BarcodeScriptName, "");
                        for (int i = vialList.Count - 1; i >= startPos; i--)
                        {
                            if (!m_TriPlusIIVirInstData.SampleInfo.IsExclusive)
                            {
                                iIndex = i;
                                m_TriPlusIIVirInstData.SampleInfo.SampleDef.Insert(iIndex, rowList[i], vialList[i], m_TriPlusIIVirInstData.SampleInfo.BarcodeScriptName,
                                                                                    vialList[i], m_TriPlusIIVirInstData.SampleInfo.BarcodeMethodParameters, sampleParameters,
                                                                                    false, bHasSampleIndex, true);
                            }
                            else
                            {
                                // processedVial gives a vial used by several samples a single
                                // read. Because the walk runs backwards, vials A, B, A end up as
                                // bB, bA, A, B, A.
                                if (!processedVial.Contains(vialList[i]))
                                {
                                    m_TriPlusIIVirInstData.SampleInfo.SampleDef.Insert(iIndex, rowList[i], vialList[i], m_TriPlusIIVirInstData.SampleInfo.BarcodeScriptName,
                                                                                    vialList[i], m_TriPlusIIVirInstData.SampleInfo.BarcodeMethodParameters, sampleParameters,
                                                                                    false, bHasSampleIndex, true);
                                    processedVial.Add(vialList[i]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:SetupBarcodeSamples - There is no methodParameters");
                    int iCount = m_TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count;
                    if (iCount > startPos)
                    {
                        List<String> vialList = m_TriPlusIIVirInstData.SampleInfo.SampleDef.GetVialIDList();
                        for (int i = vialList.Count - 1; i >= startPos; i--)
                        {
                            LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager:SetupBarcodeSamples - AddSampleResultData - Vial = " + vialList[i]);
                            AddSampleResultData(vialList[i], "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Drops every monitor type of the client at once; CheckTimerClientMonitor calls it after
        /// the per-type cleanup.
        /// </summary>
        private void RemoveClientMonitor(string name)
        {
            if (m_ClientNameToMonitorTypes.ContainsKey(name))
            {
                m_ClientNameToMonitorTypes.Remove(name);
            }
        }

        /// <summary>
        /// Walks the tracked entries for RunFinish and reports through the ref flags. A counted
        /// error sets retValue and hasError and ends the walk. A null status or an entry that has
        /// not completed sets retValue false and ends the walk. A completed entry with a result
        /// slot adds its result, or sets retValue false when the slot has no data yet. Completed
        /// entries without a slot add nothing, and retValue keeps its incoming value when every
        /// entry is done.
        /// </summary>
        private void ProcessSampleResult(IDictionary<string, SampleInfoValue> iDictionary, TriPlusIIVirInstData triPlusIIVirInstData,
                                            ref bool retValue, ref bool hasError, ref string errMsg, ref List<SampleResultInfo> retrieveResultList, IDictionary<string, SampleValue> sampleDefs)
        {
            foreach (string key in iDictionary.Keys)
            {
                var sampleInfo = iDictionary[key];
                // sampleDefs must contain every key; otherwise this lookup throws, and RunFinish's
                // catch reports the run finished with the exception's message.
                if (CheckSampleError(sampleInfo, ref errMsg, sampleDefs[key].IsSampleType, triPlusIIVirInstData.SampleInfo.IsOfflineCommand))
                {
                    retValue = true;
                    hasError = true;
                    break;
                }
                else
                {
                    if (sampleInfo != null)
                    {
                        if (!iDictionary[key].HasCompleted)
                        {
                            retValue = false;
                            break;
                        }
                        else
                        {
                            // Collect Result
                            if (triPlusIIVirInstData.SampleInfo.SampleResultData.IsExist(key))
                            {
                                var tmpResult = triPlusIIVirInstData.SampleInfo.SampleResultData.Get(key);
                                if (tmpResult.IsHasResult)
                                {
                                    retrieveResultList.Add(tmpResult);
                                }
                                else
                                {
                                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::ProcessSampleResult() - Check data synchronization!!!");
                                    retValue = false;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        retValue = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the vial in the vial range with object.Equals, then steps sampleDelta positions
        /// further and returns that position. The search and the stepping stop when Current is
        /// null, and then null is returned. Example: a vial at position 5 with sampleDelta 2 gives
        /// position 7, and sampleDelta 0 gives the vial's own position.
        /// </summary>
        private ISamplePosition GetSamplePositionForSampleDelta(string vial, int sampleDelta)
        {
            ISamplePosition retPos = null;
            try
            {
                var range = m_ConfigurationService.GetVialRange();
                int count = range.Count();
                var samplePosition = this.m_ConfigurationService.GetVial(vial);
                var vialsIt = range.GetEnumerator();

                // Look for position of sample in rang
                ISamplePosition foundPos = null;
                // The search ends either at the matching position or when the enumerator yields a
                // null Current.
                while (foundPos == null)
                {
                    vialsIt.MoveNext();
                    if (vialsIt.Current == null)
                    {
                        break;
                    }
                    if (object.Equals(vialsIt.Current, samplePosition))
                    {
                        foundPos = vialsIt.Current;
                    }
                }

                // Get the 2nd sample position
                if (foundPos != null)
                {
                    for (int i = 0; i < sampleDelta; i++)
                    {
                        vialsIt.MoveNext();
                        if (vialsIt.Current == null)
                        {
                            break;
                        }
                    }
                    if (vialsIt.Current != null)
                    {
                        retPos = vialsIt.Current;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return retPos;
        }

        /// <summary>
        /// Runs on the thread that delivers scheduler notifications, and acts only on
        /// SignalInjected. It marks the previous sample as injected and raises SampleInjected with
        /// an empty string and the notification's time stamp.
        /// </summary>
        private void m_driverService_NotificationReceived(object sender, NotificationEventArgs e)
        {
            try
            {
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::m_driverService_NotificationReceived() " + e.Event.ToString());
                if (e.Event == PalPlusNotificationEvent.SignalInjected)
                {
                    LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::m_driverService_NotificationReceived() - PalPlusNotificationEvent.SignalInjected - TimeStamp = " + e.Timestamp.ToString());
                    this.m_TriPlusIIVirInstData.SampleInfo.IsPreviousSampleInjected = true;

                    // Notify the visualizer
                    if (this.SampleInjected != null)
                    {
                        DataEventArgs sampleInjectedArgs = new DataEventArgs("", e.Timestamp);
                        this.SampleInjected(this, sampleInjectedArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Turns a job update into a SampleInfoValue keyed by job id and stores it in
        /// SampleInfoValueDic, replacing any earlier update for that job. The calls on jobInfo run
        /// before m_Lock is taken, so the lock is held only for the dictionary write.
        /// GetSampleStatus later copies these entries into the tracked dictionaries on the polling
        /// thread.
        /// </summary>
        private void m_driverService_JobUpdated(object sender, JobEventArgs e)
        {
            try
            {
                var jobInfo = e.JobInfo;
                LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " TriPlusIIInstrumentManager::m_driverService_JobUpdated() - JobID = " + jobInfo.JobId +
                               " JobState = " + jobInfo.JobState +
                               " JobResult = " + jobInfo.JobResult +
                               " HasCompleted = " + jobInfo.HasCompleted +
                               " HasError = " + jobInfo.HasError);
                SampleInfoValue sampleInfoValue = new SampleInfoValue();
                sampleInfoValue.HasCompleted = jobInfo.HasCompleted;
                sampleInfoValue.HasError = jobInfo.HasError;
                sampleInfoValue.SampleState = jobInfo.JobState;
                sampleInfoValue.ErrorMessage = jobInfo.ErrorMessage;
                sampleInfoValue.Result = jobInfo.RetrieveResult();
                sampleInfoValue.ExecutionLog = jobInfo.GetExecutionLog();
                sampleInfoValue.ResultState = jobInfo.JobResult;

                lock (m_Lock)
                {
                    if (m_TriPlusIIVirInstData.SampleInfo.SampleInfoValueDic.Keys.Contains(jobInfo.JobId))
                    {
                        m_TriPlusIIVirInstData.SampleInfo.SampleInfoValueDic[jobInfo.JobId] = sampleInfoValue;
                    }
                    else
                    {
                        m_TriPlusIIVirInstData.SampleInfo.SampleInfoValueDic.Add(jobInfo.JobId, sampleInfoValue);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        #endregion Private Methods

        #region Private Fields
        /// <summary>
        /// Static, so every instance shares this one lock, and a long operation in one instance,
        /// such as LockOperation's retries, blocks calls on all others. The public operations take
        /// it, and nested calls within the class re-enter it, because a C# lock is reentrant for
        /// the thread that owns it.
        /// </summary>
        private static object m_Lock = new object();
        /// <summary>
        /// Caller-facing state: eStatus, version, status message, and SampleInfo with the sequence
        /// list SampleDef, the result data and the run flags.
        /// </summary>
        private TriPlusIIVirInstData m_TriPlusIIVirInstData = new TriPlusIIVirInstData();
        /// <summary>
        /// Driver-side tracking: the cached driver status and, keyed by sample id, job statuses and
        /// definitions for samples (SampleInfos, SampleDefs) and for commands (CommandInfos,
        /// CommandDefs).
        /// </summary>
        private PalPlusDriverData m_PalPlusDriverData = new PalPlusDriverData();
        #endregion

        /// <summary>
        /// Gets or sets the m_driver.
        /// </summary>
        /// <value>
        /// The m_driver.
        /// </value>
        private IPalPlusDriver m_driver;

        /// <summary>
        /// Gets or sets the m_remote service.
        /// </summary>
        /// <value>
        /// The m_remote service.
        /// </value>
        public IRemoteService m_remoteService;

        /// <summary>
        /// Gets or sets the m_driver service.
        /// </summary>
        /// <value>
        /// The m_driver service.
        /// </value>
        private IPalPlusSchedulerService m_driverService = null;

        /// <summary>
        /// Gets or sets the m_ configuration service.
        /// </summary>
        /// <value>
        /// The m_ configuration service.
        /// </value>
        private IPalPlusConfigurationService m_ConfigurationService = null;
        /// <summary>
        /// Set through SetStatusMonitorConnected; cleared on link loss or client timeout. No driver
        /// lock is tied to it.
        /// </summary>
        public bool m_IsStatusMonitorConnected = false;
        /// <summary>
        /// Written by SetVirtualTerminalConnected, which also takes or releases the maintenance
        /// lock.
        /// </summary>
        public bool m_IsVirtualTerminalConnected = false;

        /// <summary>
        /// Gets or sets the client configuration data packet.
        /// </summary>
        /// <value>
        /// The client configuration data packet.
        /// </value>
        public ExchangeDataPackage ClientConfigurationDataPacket = null;
        /// <summary>
        /// The client configuration byte array
        /// </summary>
        public byte[] ClientConfigurationByteArray = null;

        /// <summary>
        /// Last inventory built by GetModules; replaced on every call.
        /// </summary>
        private TriPlusIIInstrumentData m_ModuleData = null;
        /// <summary>
        /// Marks that the link was dropped through Disconnect; Connect rebuilds the driver once and
        /// clears it.
        /// </summary>
        private bool m_DisconnectWasCalled = false;

        /// <summary>
        /// Set by DownloadMethod and used as the method and parameters for StartRunWithVials.
        /// </summary>
        private IDictionary<string, DataValue> m_LastMethodParameters = null;
        private string m_LastDownloadMethod = "";
        /// <summary>
        /// Address of the accepted connection; cleared by Disconnect and by a failed or rejected
        /// Connect.
        /// </summary>
        private string m_ipAddress = "";

        /// <summary>
        /// User switch for barcode reading. It is false by default, so no barcode reads are set up
        /// until a caller sets it.
        /// </summary>
        public bool IsReadBarcode = false;
        /// <summary>
        /// Set by LockOperation when the scheduler lock is taken; within this class only a
        /// successful UnlockOperation clears it.
        /// </summary>
        public bool OperationLock = false;
        /// <summary>
        /// Set by LockMaintenance when the maintenance lock is taken; within this class only a
        /// successful UnlockMaintenance clears it.
        /// </summary>
        public bool MaintenanceLock = false;
        /// <summary>
        /// Vial range snapshot taken by CacheVialStrings.
        /// </summary>
        public IEnumerable<ISamplePosition> m_strVials;
        /// <summary>
        /// Resources from the script extension provider, set in InitDriver; ValidateMethod uses
        /// them to translate validation topics.
        /// </summary>
        private ResourceSet m_ResourceSet = null;
        /// <summary>
        /// Connect compares this with the robot type the instrument reports and disconnects on a
        /// mismatch.
        /// </summary>
        public int TriPlusType = 0;
    }
}
