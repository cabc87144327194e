/*
 * Builds the GC driver's device objects from configuration, registers their CM symbols under the
 * main device, and afterwards routes instrument status and method-preparation events to every
 * registered device. The constructor stores the configuration and DDK, creates the status manager
 * and sequencer, subscribes to their events, fixes the unit strings and publishes itself as the
 * process-wide instance. CreateCmDevicesFromConfig then runs three steps in order: it builds
 * device objects and connection lists, creates symbols and fills DeviceList in a fixed order, and
 * finally checks that the required devices survived. After that, status packets reach OnNewStatus,
 * which queues them on the sequencer and then hands them to each device in DeviceList order.
 * Dispose tears down detectors, the sequencer thread and the status manager, and clears the shared
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using GC7890Helper;
using GC7890Client;
using GC7890Communication;
using GC7890ConfigHelper;
using GC7890Sequencer;
using GC7890Toolbox;
using Agilent.Analytical.WS7890.Client;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

namespace GC7890Driver
{
    /// <summary>
    /// Central owner of all driver devices; enumerating it walks DeviceList, which holds only the
    /// devices whose CM symbols were created, in registration order.
    /// </summary>
    class DeviceManager : IEnumerable<ICmDevice>, IDisposable, IDeviceManager
    {
        #region Attributes
        /// <summary>
        /// Read by the constructor and by device creation, then set to null once
        /// CreateDevicesFromConfig succeeds, so no configuration lookups are possible after that
        /// point.
        /// </summary>
        private ConfigManager m_ConfigManager;
        private IDDK m_DDK;
        private MainDevice m_MainDevice;
        private OvenDevice m_OvenDevice;
        private SamplerDevice m_SamplerDevice;
        /// <summary>
        /// Filled only by CreateCmSymbols, in the order main, oven, sampler, injectors, columns,
        /// inlets, detectors, aux EPC, valves; status and method calls visit devices in this order.
        /// </summary>
        private List<ICmDevice> m_DeviceList = new List<ICmDevice>();
        private List<InjectorDevice> m_InjectorDevice = new List<InjectorDevice>();
        private List<InletDevice> m_InletDevice = new List<InletDevice>();
        private List<ColumnDevice> m_ColumnDevice = new List<ColumnDevice>();
        private List<DetectorDevice> m_DetectorDevice = new List<DetectorDevice>();
        private List<AuxEPCDevice> m_AuxEPCDevice = new List<AuxEPCDevice>();
        private List<ValveDevice> m_ValveDevice = new List<ValveDevice>();
        private StatusManager m_StatusManager;
        private Sequencer m_Sequencer;
        /// <summary>
        /// Created with the manager, so it exists before any device; PrepareMethod gives it the GC
        /// method and ClearGCEvents empties it.
        /// </summary>
        private GCEventManager m_GCEventManager = new GCEventManager();

        /// <summary>
        /// Set in Dispose's finally block, so a second call, including the one from the finalizer,
        /// returns at once.
        /// </summary>
        private bool m_bDisposed = false;

        // Units
        private String m_sSymbolUnitPressure = null;
        /// <summary>
        /// Symbol-side units are set in the constructor; pressure defaults to bar unless the main
        /// configuration supplies its own unit, and distance is millimeter while the driver side
        /// uses meter.
        /// </summary>
        private String m_sSymbolUnitTemperature = null;
        private String m_sSymbolUnitFlow = null;
        private String m_sSymbolUnitVolume = null;
        private String m_sSymbolUnitDistance = null;
        private String m_sSymbolUnitTime = null;
        /// <summary>
        /// Driver-side units are fixed in the constructor to PSIG, Celsius, mL/min, microliter,
        /// meter and min and never change afterwards.
        /// </summary>
        private String m_sDriverUnitPressure = null;
        private String m_sDriverUnitTemperature = null;
        private String m_sDriverUnitFlow = null;
        private String m_sDriverUnitVolume = null;
        private String m_sDriverUnitDistance = null;
        private String m_sDriverUnitTime = null;

        // valve/pressure switch
        private List<PneumaticConnectionEnum> m_AvailableInletConnections = new List<PneumaticConnectionEnum>();
        /// <summary>
        /// Filled in CreateDevicesFromConfig: none first, then valve6, valve5, the six pressure
        /// switches and the four switched outputs.
        /// </summary>
        private List<PneumaticConnectionEnum> m_AvailableOutletConnections = new List<PneumaticConnectionEnum>();

        /// <summary>
        /// Singelton design pattern to access as process wide available device manager
        /// </summary>
        private static DeviceManager m_gDeviceManager = null;
        #endregion Attributes

        #region Properties
        /// <summary>
        /// Returns the live list rather than a copy, so anything a caller adds or removes changes
        /// what status, method and sharing calls reach.
        /// </summary>
        public List<ICmDevice> DeviceList
        {
            get { return m_DeviceList; }
        }
        internal MainDevice MainDevice
        {
            get { return m_MainDevice; }
        }
        internal OvenDevice OvenDevice
        {
            get { return m_OvenDevice; }
        }
        internal List<InjectorDevice> InjectorDeviceList
        {
            get { return m_InjectorDevice; }
        }
        internal SamplerDevice SamplerDevice
        {
            get { return m_SamplerDevice; }
        }
        internal List<InletDevice> InletDeviceList
        {
            get { return m_InletDevice; }
        }
        internal List<ColumnDevice> ColumnDeviceList
        {
            get { return m_ColumnDevice; }
        }
        internal List<DetectorDevice> DetectorDeviceList
        {
            get { return m_DetectorDevice; }
        }
        internal List<AuxEPCDevice> AuxEPCDeviceList
        {
            get { return m_AuxEPCDevice; }
        }
        internal List<ValveDevice> ValveDeviceList
        {
            get { return m_ValveDevice; }
        }
        internal StatusManager StatusManager
        {
            get { return m_StatusManager; }
        }
        internal Sequencer Sequencer
        {
            get { return m_Sequencer; }
        }
        internal GCEventManager GCEventManager
        {
            get { return m_GCEventManager; }
        }
        #region Properties IDeviceManager
        public String SymbolUnitPressure
        {
            get { return m_sSymbolUnitPressure; }
        }
        public String SymbolUnitTemperature
        {
            get { return m_sSymbolUnitTemperature; }
        }
        public String SymbolUnitFlow
        {
            get { return m_sSymbolUnitFlow; }
        }
        public String SymbolUnitVolume
        {
            get { return m_sSymbolUnitVolume; }
        }
        public String SymbolUnitDistance
        {
            get { return m_sSymbolUnitDistance; }
        }
        public String SymbolUnitTime
        {
            get { return m_sSymbolUnitTime; }
        }

        public String DriverUnitPressure
        {
            get { return m_sDriverUnitPressure; }
        }
        public String DriverUnitTemperature
        {
            get { return m_sDriverUnitTemperature; }
        }
        public String DriverUnitFlow
        {
            get { return m_sDriverUnitFlow; }
        }
        public String DriverUnitVolume
        {
            get { return m_sDriverUnitVolume; }
        }
        public String DriverUnitDistance
        {
            get { return m_sDriverUnitDistance; }
        }
        public String DriverUnitTime
        {
            get { return m_sDriverUnitTime; }
        }
        #endregion Properties IDeviceManager
        /// <summary>
        /// Holds the most recently constructed manager; null before any construction and after
        /// Dispose.
        /// </summary>
        internal static DeviceManager GetDeviceManager
        {
            get { return m_gDeviceManager; }
        }
        internal List<PneumaticConnectionEnum> AvailableInletConnections
        {
            get { return m_AvailableInletConnections; }
        }
        internal List<PneumaticConnectionEnum> AvailableOutletConnections
        {
            get { return m_AvailableOutletConnections; }
        }
        #endregion Properties

        #region public methods
        /// <summary>
        /// Subscribes to status and preparation events before any device exists, so an event
        /// arriving before CreateCmSymbols finds an empty DeviceList and reaches no device.
        /// </summary>
        public DeviceManager(ConfigManager ConfigMgr, IDDK ddk)
        {
            m_ConfigManager = ConfigMgr;
            m_DDK = ddk;
            m_StatusManager = new StatusManager();
            m_Sequencer = new Sequencer(this);

            // Status packets from the status manager enter through OnNewStatus; the sequencer's
            // preparation request enters through PrepareMethod.
            m_StatusManager.OnNewSymbolStatus += new StatusManagerStatusHandler(OnNewStatus);
            m_Sequencer.PrepareMethod += new EventPrepareMethod(PrepareMethod);
 

            // Initialize available units
            m_sDriverUnitPressure = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Pressure_PSIG);
            m_sDriverUnitTemperature = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Temperature_Celsius);
            m_sDriverUnitFlow = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Flow_mlmin);
            m_sDriverUnitVolume = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Volume_microliter);
            m_sDriverUnitDistance = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Distance_meter);
            m_sDriverUnitTime = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Time_min);
            m_sSymbolUnitPressure = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Pressure_Bar);
            // Only the symbol pressure unit depends on configuration; when there is no main
            // configuration the bar default set just above stays in place.
            if (m_ConfigManager.GetMainDeviceConfig() != null)
            {
                m_sSymbolUnitPressure = m_ConfigManager.GetMainDeviceConfig().ExtendedConfiguration.PressureUnit;
            }
            m_sSymbolUnitTemperature = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Temperature_Celsius);
            m_sSymbolUnitFlow = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Flow_mlmin);
            m_sSymbolUnitVolume = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Volume_microliter);
            m_sSymbolUnitDistance = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Distance_Millimeter);
            m_sSymbolUnitTime = UnitConverter.GetUnitSubTypeAsString(UnitConverter.Unit_SubType.UnitSubType_Time_min);

            // Set this object to singleton instance
            m_gDeviceManager = this;
        }

        /// <summary>
        /// The finalizer calls the same Dispose; once Dispose has run it has already suppressed
        /// finalization, so this only runs for managers that were never disposed.
        /// </summary>
        ~DeviceManager()
        {
            Dispose();
        }

        /// <summary>
        /// Returns false without creating symbols when no main configuration exists; otherwise the
        /// result depends only on VerifyDeviceList, because CreateCmSymbols reports failures by
        /// dropping devices rather than by returning a value.
        /// </summary>
        public bool CreateCmDevicesFromConfig()
        {
            if ( CreateDevicesFromConfig() == false )
            {
                return false;
            }

            CreateCmSymbols();
            // For example, if the main device's symbols fail, CreateCmSymbols returns early with
            // m_MainDevice null and this returns false.
            return VerifyDeviceList();
        }

        /// <summary>
        /// The two none entries are added before the configuration check, so they remain in the
        /// lists even when this method returns false.
        /// </summary>
        public bool CreateDevicesFromConfig()
        {
            // first fill available connections
            // add none valve connection to inlet
            AvailableInletConnections.Add(PneumaticConnectionEnum.none);
            // none connection replaced by first available connection
            AvailableOutletConnections.Add(PneumaticConnectionEnum.none);

            // Without a main configuration no device is created and the configuration reference is
            // kept.
            if (m_ConfigManager.GetMainDeviceConfig() == null)
            {
                return false;
            }

            m_MainDevice = new MainDevice(m_DDK, m_ConfigManager.GetMainDeviceConfig(), this);

            // The oven is always built from its configuration, while the sampler is built only
            // when a sampler configuration exists.
            m_OvenDevice = GC7890Driver.OvenDevice.CreateDevice(m_DDK, m_ConfigManager.GetOvenConfig(), this);
            m_SamplerDevice = null;
            if (m_ConfigManager.GetSamplerConfig() != null)
            {
                m_SamplerDevice = GC7890Driver.SamplerDevice.CreateDevice(m_DDK, m_ConfigManager.GetSamplerConfig(), this);

            }
            InjectorDevice tmpInj;
            // Injector configurations are ignored entirely when no sampler device was created, so
            // m_InjectorDevice stays empty in that case.
            if (m_SamplerDevice != null)
            {
                foreach (InjectorConfig injConfig in m_ConfigManager.GetInjectorConfig())
                {
                    tmpInj = GC7890Driver.InjectorDevice.CreateDevice(m_DDK, injConfig, this);
                    if (tmpInj != null)
                    {
                        this.m_InjectorDevice.Add(tmpInj);
                    }
                    else
                        tmpInj = null;
                }
            }
            // Each device type below follows the same pattern: a factory call per configuration
            // entry, keeping only non-null results.
            InletDevice tmpInlet;
            foreach (InletConfig inletConfig in m_ConfigManager.GetInletConfig())
            {
                tmpInlet = GC7890Driver.InletDevice.CreateDevice(m_DDK, inletConfig, this);
                if (tmpInlet != null)
                {
                    m_InletDevice.Add(tmpInlet);
                }
                else
                    tmpInlet = null;
            }
            ColumnDevice tmpColumn;
            foreach (ColumnConfig columnConfig in m_ConfigManager.GetColumnConfig())
            {

                tmpColumn = GC7890Driver.ColumnDevice.CreateDevice(m_DDK, columnConfig, this);
                if (tmpColumn != null)
                {
                    m_ColumnDevice.Add(tmpColumn);

                }
                else
                    tmpColumn = null;
            }
            DetectorDevice tmpDetector;
            foreach (DetectorConfig detConfig in m_ConfigManager.GetDetectorConfig())
            {
                // Each detector receives its two channel configurations, looked up while
                // m_ConfigManager is still set, and the signal sink IP from the main
                // configuration.
                tmpDetector = GC7890Driver.DetectorDevice.CreateDevice(m_DDK, detConfig, GetChannelConfigsForDetector(detConfig), this, m_ConfigManager.GetMainDeviceConfig().ExtendedConfiguration.SignalSinkIP);
                if (tmpDetector != null)
                {
                    m_DetectorDevice.Add(tmpDetector);
                }
                else
                    tmpDetector = null;
            }
            AuxEPCDevice tmpAuxEPC;
            foreach (AuxEPCConfig epcConfig in m_ConfigManager.GetAuxEPCConfig())
            {
                tmpAuxEPC = GC7890Driver.AuxEPCDevice.CreateDevice(m_DDK, epcConfig, this);
                if (tmpAuxEPC != null)
                {
                    m_AuxEPCDevice.Add(tmpAuxEPC);
                }
                else
                    tmpAuxEPC = null;
            }
            ValveDevice tmpValve;
            foreach (ValveConfig valveConfig in m_ConfigManager.GetValveConfig())
            {
                tmpValve = GC7890Driver.ValveDevice.CreateDevice(m_DDK, valveConfig, this);
                if (tmpValve != null)
                {
                    m_ValveDevice.Add(tmpValve);
                }
                else
                    tmpValve = null;
            }

            // add left over connections to avaiable outlet connection
            AvailableOutletConnections.Add(PneumaticConnectionEnum.valve6);
            // These are appended only after every device was created, so while devices are being
            // constructed each list holds none plus whatever the devices themselves added through
            // this manager.
            AvailableOutletConnections.Add(PneumaticConnectionEnum.valve5);
            AvailableOutletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch1);
            AvailableOutletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch2);
            AvailableOutletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch3);
            AvailableOutletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch4);
            AvailableOutletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch5);
            AvailableOutletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch6);
            AvailableOutletConnections.Add(PneumaticConnectionEnum.switchedOut1);
            AvailableOutletConnections.Add(PneumaticConnectionEnum.switchedOut2);
            AvailableOutletConnections.Add(PneumaticConnectionEnum.switchedOut3);
            AvailableOutletConnections.Add(PneumaticConnectionEnum.switchedOut4);

            // valid pS1-6 and additional outputs are available for inlet connections
            AvailableInletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch1);
            AvailableInletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch2);
            AvailableInletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch3);
            AvailableInletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch4);
            AvailableInletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch5);
            AvailableInletConnections.Add(PneumaticConnectionEnum.valve_pressureSwitch6);
            AvailableInletConnections.Add(PneumaticConnectionEnum.switchedOut1);
            AvailableInletConnections.Add(PneumaticConnectionEnum.switchedOut2);
            AvailableInletConnections.Add(PneumaticConnectionEnum.switchedOut3);
            AvailableInletConnections.Add(PneumaticConnectionEnum.switchedOut4);


            // Dropping the configuration means a second call to this method, or to
            // GetChannelConfigsForDetector, would dereference null.
            m_ConfigManager = null;
            return true;
        }
        /// <summary>
        /// Fills slot 0 with the channel whose ID equals ChannelRef_0 and slot 1 with the one
        /// matching ChannelRef_1; a slot without a match stays null, a later duplicate ID
        /// overwrites an earlier one, and if both refs are equal only slot 0 is filled because of
        /// the else-if.
        /// </summary>
        private ChannelInfoConfig[] GetChannelConfigsForDetector(DetectorConfig detConfig)
        {
            ChannelInfoConfig[] chanCfgPair = new ChannelInfoConfig[2];
            foreach (ChannelInfoConfig config in m_ConfigManager.GetChannelInfoConfig())
            {
                if (config.ExtendedConfiguration.ChannelInfoID == detConfig.ExtendedConfiguration.ChannelRef_0)
                    chanCfgPair[0] = config;
                else if (config.ExtendedConfiguration.ChannelInfoID == detConfig.ExtendedConfiguration.ChannelRef_1)
                    chanCfgPair[1] = config;
            }
            return chanCfgPair;
        }
        /// <summary>
        /// Creates all CM symbols. All devices are written into list m_DeviceList.
        /// If a device could not be created, it is removed from the corresponding
        /// device list but keep the order of the m_DeviceList.
        /// This guarantees a certain systematic working on m_DeviceList
        /// </summary>
        public void CreateCmSymbols()
        {
            // The main device registers with no parent; if it fails, m_MainDevice becomes null and
            // the method returns with DeviceList empty, because every other device needs its DDK
            // pointer.
            if (m_MainDevice.CreateCmSymbols(null) == true)
            {
                DeviceList.Add(m_MainDevice);
            }
            else
            {
                m_MainDevice = null;
                return;
            }

            // A failed oven is set to null but not fatal; the remaining devices still register
            // under the main device.
            if (m_OvenDevice.CreateCmSymbols(m_MainDevice.DdkDevicePointer) == true)
            {
                DeviceList.Add(m_OvenDevice);
            }
            else
            {
                m_OvenDevice = null;
            }

            // A missing sampler and one whose symbols failed are treated alike: m_SamplerDevice
            // ends up null and the injector block below is skipped.
            if ((m_SamplerDevice != null) && (m_SamplerDevice.CreateCmSymbols(m_MainDevice.DdkDevicePointer) == true))
            {
                DeviceList.Add(m_SamplerDevice);
            }
            else
            {
                m_SamplerDevice = null;
            }
            // Injectors register under the sampler's DDK pointer rather than the main one; if the
            // sampler failed they stay in m_InjectorDevice without symbols, which makes
            // VerifyDeviceList fail.
            if (m_SamplerDevice != null)
            {
                for (int i = 0; i < this.m_InjectorDevice.Count; i++)
                {
                    if (this.m_InjectorDevice[i].CreateCmSymbols(m_SamplerDevice.DdkDevicePointer) == true)
                    {
                        DeviceList.Add(this.m_InjectorDevice[i]);
                    }
                    else
                    {
                        // Post-decrement indexes the failed element, then steps back one; with
                        // [A,B,C] and B failing at i=1, B is removed, i becomes 0, the loop moves
                        // i to 1 and C is checked next.
                        this.m_InjectorDevice.Remove(this.m_InjectorDevice[i--]);
                    }
                }
            }
            // Columns are registered before inlets even though inlets were created first, which
            // sets their order in DeviceList.
            for (int i = 0; i < this.m_ColumnDevice.Count; i++)
            {
                if (this.m_ColumnDevice[i].CreateCmSymbols(m_MainDevice.DdkDevicePointer) == true)
                {
                    DeviceList.Add(this.m_ColumnDevice[i]);
                }
                else
                {
                    this.m_ColumnDevice.Remove(this.m_ColumnDevice[i--]);
                }
            }
            for (int i = 0; i < this.m_InletDevice.Count; i++)
            {
                if (this.m_InletDevice[i].CreateCmSymbols(m_MainDevice.DdkDevicePointer) == true)
                {
                    DeviceList.Add(this.m_InletDevice[i]);
                }
                else
                {
                    this.m_InletDevice.Remove(this.m_InletDevice[i--]);
                }
            }
            for (int i = 0; i < m_DetectorDevice.Count; i++)
            {
                if (this.m_DetectorDevice[i].CreateCmSymbols(m_MainDevice.DdkDevicePointer) == true)
                {
                    DeviceList.Add(this.m_DetectorDevice[i]);
                }
                else
                {
                    this.m_DetectorDevice.Remove(this.m_DetectorDevice[i--]);
                }
            }
            for (int i = 0; i < this.m_AuxEPCDevice.Count; i++)
            {
                if (this.m_AuxEPCDevice[i].CreateCmSymbols(m_MainDevice.DdkDevicePointer) == true)
                {
                    DeviceList.Add(this.m_AuxEPCDevice[i]);
                }
                else
                {
                    this.m_AuxEPCDevice.Remove(this.m_AuxEPCDevice[i--]);
                }
            }
            for (int i = 0; i < this.m_ValveDevice.Count; i++)
            {
                if (this.m_ValveDevice[i].CreateCmSymbols(m_MainDevice.DdkDevicePointer) == true)
                {
                    DeviceList.Add(this.m_ValveDevice[i]);
                }
                else
                {
                    this.m_ValveDevice.Remove(this.m_ValveDevice[i--]);
                }
            }
        }

        /// <summary>
        /// Verifies that necessary devices are available. Currently, a
        /// device list is accepted if it contains the main device and,
        /// if there is at least one injector device, a sampler device
        /// </summary>
        /// <returns></returns>
        private bool VerifyDeviceList()
        {
            // Passes when the main device exists and, if any injector remains, a sampler exists
            // too; e.g. one injector with a null sampler gives false, while zero injectors with no
            // sampler gives true.
            bool bRetVal = ( m_MainDevice != null )
                        && ( ( m_InjectorDevice.Count >= 1 ) ? ( m_SamplerDevice != null ) : true );

            return bRetVal;
        }

        /// <summary>
        /// Test method to verify Gc Event usage
        /// symbols inside
        /// </summary>
        [Conditional("DEBUG")]
        private void VerifyGCEventUsage()
        {
            foreach (BaseCmSymbol symbol in BaseCmSymbol.CmSymbolList)
            {
            }
        }
        /// <summary>
        /// Method called after all devices are created. Forwards the post creation step
        /// to the status manager.
        /// </summary>
        public void PostDeviceCreationStep()
        {
            // Must follow CreateCmDevicesFromConfig, because it runs after all devices are
            // created.
            m_StatusManager.PostDeviceCreationStep();
        }

        /// <summary>
        /// Enables the status background polling
        /// When poll this function, the driver subscribes to the Communication object and will throw events when a
        /// status package has been received.
        /// </summary>
        public void EnableStatusHandler()
        {
            m_StatusManager.SubscribeToCommunication();
        }
        #region Method IEnumerable Interface
        /// <summary>
        /// Enumerates the live list, so adding or removing devices during a foreach over the
        /// manager makes List&lt;T&gt; throw InvalidOperationException.
        /// </summary>
        public IEnumerator<ICmDevice> GetEnumerator()
        {
            return m_DeviceList.GetEnumerator();
        }
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return m_DeviceList.GetEnumerator();
        }
        #endregion Method IEnumerable Interface

        #endregion public methods


        #region IDisposable Method
        /// <summary>
        /// Only detectors are disposed here; the other devices are not touched.
        /// </summary>
        public void Dispose()
        {
            if (m_bDisposed)
            {
                return;
            }
            // The finally block marks the object disposed and suppresses finalization even if a
            // step throws, so a partly failed teardown is never retried.
            try
            {
                // order of deleting
                // do not change the order
                foreach (DetectorDevice devDet in DetectorDeviceList)
                {
                    devDet.Dispose();
                }
                // Removing with a new delegate works because delegates compare equal when target
                // and method match.
                m_StatusManager.OnNewSymbolStatus -= new StatusManagerStatusHandler(OnNewStatus);
                // The sequencer thread is stopped before the status manager is disposed, following
                // the fixed order noted above.
                m_Sequencer.stopSequencerThread();
                m_Sequencer = null;
                m_StatusManager.Dispose();
                m_StatusManager = null;
                // Clears the shared instance unconditionally, even if another manager was
                // constructed after this one.
                m_gDeviceManager = null;
            }
            finally
            {
                m_bDisposed = true;
                GC.SuppressFinalize(this);
            }
        }

        #endregion IDisposable Method

        #region Status Update handler
        /// <summary>
        /// Status objects of any other type become null through the as-cast and are still
        /// forwarded; the handler always returns true.
        /// </summary>
        private bool OnNewStatus(object NewStatusObject)
        {
            Transaction_HandleGCStatusRequest InterpreteVersion = NewStatusObject as Transaction_HandleGCStatusRequest;
            // send new status to Sequencer first as this object listens on Communication for async transactions
            if (m_Sequencer != null)
            {
                // we post the transaction into the sequencer queue 
                m_Sequencer.PostTransaction(new SequenceStatusTransaction(InterpreteVersion));
            }

            // The foreach casts each ICmDevice to CmDevice, so an entry of another type would
            // throw InvalidCastException here.
            foreach (CmDevice dev in DeviceList)
            {
                dev.OnNewStatus(InterpreteVersion);
            }
            return true;
        }

        /// <summary>
        /// Prepares the method on all devices before starting an analysis.
        /// GC events are updated to the method for non-manual runs.
        /// </summary>
        private void PrepareMethod(PreflightData Data)
        {

            // The GC method is set before the devices prepare, and GC events are written back to
            // it only after all devices ran, and only for non-manual runs.
            this.GCEventManager.SetGCMethod(Data.GC_Method.GC);
            foreach (CmDevice dev in DeviceList)
            {
                dev.PrepareMethod(Data);
            }
            if (!Data.PreflightEventArguments.RunContext.IsManual)
                GCEventManager.UpdateGCEventsToMethod();

            // The main device handles the method last, after every device and the event update
            // have finished.
            m_MainDevice.SetGetMethod(Data, Data.PreflightEventArguments.RunContext.IsManual);
        }
        #endregion Status Update handler

        /// <summary>
        /// Returns a bit mask from the main configuration; Both combines the masks with OR, e.g.
        /// front 1 and back 2 give 3, and any unlisted location falls back to the front mask.
        /// </summary>
        public long GetInstrumentMap(TimebaseLocation installedOnInstrument)
        {
            long returnInstMap;
            switch (installedOnInstrument)
            {
                case TimebaseLocation.Front:
                    returnInstMap = m_MainDevice.Config.ExtendedConfiguration.FrontInstrument;
                    break;

                case TimebaseLocation.Back:
                    returnInstMap = m_MainDevice.Config.ExtendedConfiguration.BackInstrument;
                    break;

                case TimebaseLocation.Both:
                    returnInstMap = m_MainDevice.Config.ExtendedConfiguration.FrontInstrument
                        | m_MainDevice.Config.ExtendedConfiguration.BackInstrument;
                    break;

                default:
                    returnInstMap = m_MainDevice.Config.ExtendedConfiguration.FrontInstrument;
                    break;
            }
            return returnInstMap;
        }

        /// <summary>
        /// Every device is notified even after one fails; the result is false if any failed and
        /// true for an empty list.
        /// </summary>
        public bool HandleConnectionEstablished()
        {
            bool bRetVal = true;
            foreach (CmDevice cmDevice in m_DeviceList)
            {
                if (!cmDevice.OnConnectionEstablished())
                {
                    bRetVal = false;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Does nothing when not connected; otherwise Stop is sent before Abort, each as its own
        /// transaction.
        /// </summary>
        public void StopGC()
        {
            if (IsConnected())
            {
                // first stop gc
                Transaction_GC_Command command = new Transaction_GC_Command(Transaction_GC_Command.Type.Stop);
                command.SendTransaction();
                // after that send abort
                command = new Transaction_GC_Command(Transaction_GC_Command.Type.Abort);
                command.SendTransaction();
            }
        }
        public bool IsConnected()
        {
            return Communication.GetCommunication().IsConnected();    
        }
        /// <summary>
        /// Needs the main device with created symbols, since the message goes out through its DDK
        /// pointer.
        /// </summary>
        public void AuditMessage(AuditLevel Level, String sMsg)
        {
            m_MainDevice.DdkDevicePointer.AuditMessage(Level, sMsg);
        }

        /// <summary>
        /// Check if soft start option is inserted in method file
        /// </summary>
        /// <returns></returns>
        public Boolean UseSoftStart()
        {
            return m_MainDevice.UseSoftStart();
        }

        public void ClearGCEvents()
        {
            this.GCEventManager.ClearGCEvents();
        }
        /// <summary>
        /// Empties the set of ramp strings so that ramps may be recorded again.
        /// </summary>
        internal void ClearRampTracker()
        {
            this.m_usedRamps.Clear();
        }
        internal Boolean IsRampAlreadyUsed(String reflectString)
        {
            return this.m_usedRamps.ContainsKey(reflectString);
            
        }
        /// <summary>
        /// Records a ramp string once; recording the same string a second time throws instead of
        /// being ignored.
        /// </summary>
        internal void AddRampToTracker(String reflectString)
        {
            if (!this.m_usedRamps.ContainsKey(reflectString))
                this.m_usedRamps.Add(reflectString, null);
            else
                throw new Exception("Ramp has been already be used");

        }

        /// <summary>
        /// Starts from true and asks each device in DeviceList order, stopping at the first device
        /// that refuses; an empty list returns true.
        /// </summary>
        internal Boolean IsSharingPossible(CompareProgramEventHandlerArgs args)
        {
            bool bRetVal = true;
            if (bRetVal)
            {
                foreach (CmDevice dev in DeviceList)
                {
                    bRetVal = bRetVal && dev.IsSharingPossible(args);
                    if (!bRetVal)
                        break;

                }
            }
            return bRetVal;
        }
        /// <summary>
        /// Used as a set of ramp strings: only the keys matter and every value stored is null.
        /// </summary>
        Dictionary<String, object> m_usedRamps = new Dictionary<String,object>();
    }
}
