/*
 * Represents one GC detector as a Chromeleon channel. A factory picks the detector subclass from
 * the configured type. CreateCmSymbols then builds the channel with its gas-flow, temperature,
 * output and data-collection-rate symbols, each bound to GC method, status or config paths, and
 * the preflight handlers check acquisition, autozero and rate steps in the program. Acquisition
 * start is handled along three paths. OnTransferPreflightToRun works out the duration and autozero
 * points from the program. OnAcquisitionOnCommand subscribes to data at once if the run start time
 * is known, or else sets a pending flag that OnGCStatusUpdate clears once RUNNING status supplies
 * the start time. CallSubscribeToData names the local listening socket, which OpenDataSocket opens
 * at construction and again after failures, and it starts the SignalReader on that socket; socket
 * errors are kept as audit entries and reported later.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;

using Agilent.Analytical.WS7890.Client;

using GC7890Communication;
using GC7890ConfigHelper;
using GC7890Helper;
using GC7890Client;

using CmHelpers;
using Mivotor.Chromeleon.DDK;
using System.Threading;


namespace GC7890Driver
{
    /// <summary>
    /// Base of the detector devices returned by CreateDevice. It owns the channel, the listening
    /// data socket, the SignalReader and the per-run acquisition state, and Dispose stops the
    /// reader and closes the socket.
    /// </summary>
    class DetectorDevice : CmDevice, IDisposable
    {
        /// <summary>
        /// Holds an audit level and its message text, so socket errors can be collected when
        /// OpenDataSocket fails and written to the audit trail later by
        /// ReportSocketErrorsToAuditTrail.
        /// </summary>
        internal struct AuditEntry
        {
            public AuditLevel Level;
            public string Messge;
            
            public AuditEntry(AuditLevel level, string message)
            {
                Level = level;
                Messge = message;
            }
        }

        /// <summary>
        /// Describes one gas line. FlowType is inserted into the GC method, status and config
        /// paths, SymbolName names the struct and its Ctrl and Status symbols, and HelpText is the
        /// struct's help.
        /// </summary>
        internal class GasSymbolInfo
        {
            private string m_flowType;
            private string m_SymbolName;
            private string m_HelpText;

            internal GasSymbolInfo(string flowType, string symbolName, string help)
            {
                m_flowType = flowType;
                m_SymbolName = symbolName;
                m_HelpText = help;
            }

            internal string FlowType
            {
                get { return m_flowType; }
            }
            internal string SymbolName
            {
                get { return m_SymbolName; }
            }

            internal string HelpText
            {
                get { return m_HelpText; }
            }

            /// <summary>
            /// False when either the name or the help is null or empty. FuelGasSymbol and
            /// UtilityGasSymbol return such an info for types without that gas, and
            /// CreateGasControlSymbols then creates nothing and leaves all its outputs null.
            /// </summary>
            internal bool HasSymbol
            {
                get
                {
                    return
                        !(String.IsNullOrEmpty(m_SymbolName) ||
                        String.IsNullOrEmpty(m_HelpText));
                }
            }
        }

        /// <summary>
        /// Maps the physical index to a pneumatic connection. A null index reads as 0 through
        /// GetValueOrDefault and so gives Detector_FRONT. Index 3 and any other value give INVALID,
        /// even though the help text and signal source handle index 3.
        /// </summary>
        public PneumaticConnectionEnum PneumaticDetectorIndex
        {
            get
            {
                switch (m_DetectorIndex.GetValueOrDefault())
                {
                    case 0:
                        return PneumaticConnectionEnum.Detector_FRONT;
                    case 1:
                        return PneumaticConnectionEnum.Detector_BACK;
                    case 2:
                        return PneumaticConnectionEnum.Detector_AUX1;
                    default:
                        return PneumaticConnectionEnum.INVALID;
                }
            }
        }

        internal override TimebaseLocation InstalledOnTimebase
        {
            get { return Config.ExtendedConfiguration.InstalledOnInstrument; }
        }

        /// <summary>
        /// Utility gas symbols: a struct with nominal (setpoint) and actual value, an on/off
        /// control, the gas type and the pneumatic status. They stay null unless EPC is installed
        /// and UtilityGasSymbol returns a symbol, which happens for the FID types and TCD only.
        /// </summary>
        protected IStruct m_UtilFlowStruct;

        protected CmDoubleSymbol m_UtilFlowVal;
        protected CmDoubleSymbol m_UtilFlowNom;
        protected CmOnOffSymbol  m_UtilFlowCtrl;

        protected CmGasTypeSymbol m_UtilGasType;
        protected CmPneumaticStatusEnum m_UtilGasStatus;


        /// <summary>
        /// Fuel gas symbols, laid out like the utility ones. They are created only with EPC
        /// installed and only for FID, FID_TEST010 and FID_TEST011, the types for which
        /// FuelGasSymbol returns a symbol.
        /// </summary>
        protected IStruct m_FuelFlowStruct;

        protected CmDoubleSymbol m_FuelFlowVal;
        protected CmDoubleSymbol m_FuelFlowNom;
        protected CmOnOffSymbol  m_FuelFlowCtrl;

        protected CmGasTypeSymbol m_FuelGasType;
        protected CmPneumaticStatusEnum m_FuelGasStatus;

        /// <summary>
        /// Makeup gas symbols. These are created for every detector type whenever EPC is installed,
        /// and they are the only gas symbols whose gas type is writeable.
        /// </summary>
        protected IStruct m_MakeupFlowStruct;

        protected CmDoubleSymbol m_MakeupFlowVal;
        protected CmDoubleSymbol m_MakeupFlowNom;
        protected CmOnOffSymbol m_MakeupFlowCtrl;

        protected CmGasTypeSymbol m_MakeupGasType;
        protected CmPneumaticStatusEnum m_MakeupGasStatus;

        /// <summary>
        /// Makeup mode switch and combined-flow struct. They exist only when the utility gas
        /// exists. m_ColumnFlow is created for every type and feeds the combined value computed in
        /// OnNewStatus.
        /// </summary>
        protected CmBoolSymbol m_CombinedFlowMode;
        protected IStruct m_CombinedFlowStruct;
        protected CmDoubleSymbol m_CombinedFlowVal;
        protected CmDoubleSymbol m_ColumnFlow;
        protected CmDoubleSymbol m_CombinedFlowNom;

        /// <summary>
        /// Temperature struct, control and status. These are always created, and
        /// PreflightEndSemanticCheck reads m_TemperatureCtrl without a null check.
        /// </summary>
        protected IStruct m_TemperatureStruct;
        
        protected CmDoubleSymbol m_TemperatureVal;
        protected CmDoubleSymbol m_TemperatureNom;
        protected CmOnOffSymbol m_TemperatureCtrl;
        protected CmTemperatureStatusEnum m_tempStatus;

        /// <summary>
        /// m_DetectorType is checked for null before use because the property helper may not create
        /// it.
        /// </summary>
        protected IStringProperty m_DetectorType;
        protected IIntProperty m_dataCollectionRate;

        protected ICommand m_autozeroCmd;

        /// <summary>
        /// Physical slot taken from the configured location. It indexes every Detector[n] path, the
        /// help text and the signal source. If it is null, ToString yields an empty string, so the
        /// paths read Detector[].
        /// </summary>
        protected int?      m_DetectorIndex;
        protected CmDoubleSymbol  m_Output;

        // Needed for implementing service interface
        SignalSourceInfo m_sigSourceInfo;
        /// <summary>
        /// Only element 0 is read (unit, factor, offset, port), so the array must hold at least one
        /// entry. If it is empty, CreateCmSymbols fails through its catch.
        /// </summary>
        ChannelInfoConfig[] m_ChannelInfoConfigList;
        /// <summary>
        /// Set true when a data subscription is issued and false when the channel reports the data
        /// finished. While true, data-collection-rate writes are refused.
        /// </summary>
        protected bool m_acquiringData = false;

        /// <summary>
        /// Listening TCP socket bound to the sink IP and the channel's port. It stays null when the
        /// IP did not parse or when opening failed.
        /// </summary>
        Socket m_DataSocket;
        IPAddress m_localIPAddress;
        /// <summary>
        /// Errors from the last failed OpenDataSocket. A successful open sets the list to null, and
        /// HasSocketCreationErrors treats null and empty alike as no error.
        /// </summary>
        protected List<AuditEntry> m_SocketErrors = new List<AuditEntry>();

        protected IChannel m_Channel;
        SignalReader m_reader;

        /// <summary>
        /// Per-run acquisition state. The start time is captured from RUNNING status and cleared in
        /// any other state. Duration (hundredths of a second), first-point time stamp and zero info
        /// come from OnTransferPreflightToRun. m_startAcqOnNewStatus is 1 while an AcqOn waits for
        /// the start time and is changed only through Interlocked.
        /// </summary>
        RunningTime m_startTimeThisRun;
        int? m_acqDurationThisRun;
        double? m_TimeStampOfFirstDataPoint;
        int m_idxOfThisAcquisition = 0;
        SubscribeToDataRequestZeroInfo m_zeroInfoThisRun;
        bool m_isManualAcq;
        int m_startAcqOnNewStatus;

        /// <summary>
        /// Returns null for a detector that is not installed. Otherwise it registers the outlet by
        /// location, where only the exact strings Front, Back and Aux1 register anything. It then
        /// picks the subclass: FID and FID_AIRSAVER, TCD and TCD_AIRSAVER, ECD and ECD_AIRSAVER
        /// each map to their own class, and every other type gets the general device.
        /// </summary>
        public static DetectorDevice CreateDevice(IDDK ddk, DetectorConfig DetectorCfg,
                                            ChannelInfoConfig[] ChannelInfoConfigList,
                                            DeviceManager DeviceMgr,
                                            string signalSinkIP)
        {
            if(!DetectorCfg.ExtendedConfiguration.Installed) return null;

            switch (DetectorCfg.ExtendedConfiguration.Location)
            {
                case "Front":
                    DeviceMgr.AvailableOutletConnections.Add(PneumaticConnectionEnum.Detector_FRONT);
                    break;
                case "Back":
                    DeviceMgr.AvailableOutletConnections.Add(PneumaticConnectionEnum.Detector_BACK);
                    break;
                case "Aux1":
                    DeviceMgr.AvailableOutletConnections.Add(PneumaticConnectionEnum.Detector_AUX1);
                    break;
            }

            switch (DetectorCfg.ExtendedConfiguration.TypeID)
            {
                    
                case DeviceTypeID.FID:
                case DeviceTypeID.FID_AIRSAVER:
                    // FID
                    return new Detector_FxD_Device(ddk, DetectorCfg,ChannelInfoConfigList, DeviceMgr, signalSinkIP);

                case DeviceTypeID.TCD:
                case DeviceTypeID.TCD_AIRSAVER:
                    // TCD
                    return new Detector_TCD_Device(ddk, DetectorCfg,ChannelInfoConfigList, DeviceMgr, signalSinkIP);

                case DeviceTypeID.ECD:
                case DeviceTypeID.ECD_AIRSAVER:
                    // ECD
                    return new Detector_ECD_Device(ddk, DetectorCfg,ChannelInfoConfigList, DeviceMgr, signalSinkIP);


                default:
                    return new Detector_General_Device(ddk, DetectorCfg, ChannelInfoConfigList, DeviceMgr, signalSinkIP);
            }
        }

        /// <summary>
        /// The order of steps matters. The channel list and the parsed IP must be stored before
        /// OpenDataSocket, which reads both. If the sink IP does not parse, TryParse leaves
        /// m_localIPAddress null, so no socket opens and later subscriptions return early. The
        /// module id 10 plus index set here is replaced per subscription in CallSubscribeToData.
        /// </summary>
        protected DetectorDevice(IDDK ddk, DetectorConfig DetectorCfg,
                                    ChannelInfoConfig[] ChannelInfoConfigList,
                                    DeviceManager DeviceMgr,
                                    string signalSinkIP
            ): base(ddk, DetectorCfg, DeviceMgr)
        {
            m_DetectorIndex = GC789DetectorInfo.IndexFromLocationStr(DetectorCfg.ExtendedConfiguration.Location);

            m_ChannelInfoConfigList = ChannelInfoConfigList;

            m_sigSourceInfo = new SignalSourceInfo();
            m_sigSourceInfo.P0 = (SignalSourceModuleID)(10 + m_DetectorIndex);
            m_sigSourceInfo.P1 = SignalSourceSubSystemID.Detector_SSS;
            m_sigSourceInfo.P2 = SignalSourceSignalID.MainSignal;
            
            IPAddress.TryParse(signalSinkIP, out m_localIPAddress);
            OpenDataSocket();

            DeviceManager.StatusManager.OnNewSymbolStatus += OnGCStatusUpdate;
        }

        /// <summary>
        /// Builds the channel and every symbol under it. Any exception is traced and returns false,
        /// leaving the later fields unset. m_DdkDevicePointer must point at the channel before the
        /// Create helpers run, because they create their structs and symbols under it. m_reader is
        /// created last, from the finished channel.
        /// </summary>
        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            DeviceTypeID typeID = Config.ExtendedConfiguration.TypeID;

            // Create the Chromeloen device for the detector
            if (!base.CreateCmSymbols(ParentDevice)) return false;

            try
            {

                // Channel data type: 0 to 100000 with 2 digits, using the first channel config's
                // unit. CreateOutput reuses this same type for the Output symbol's limits.
                ITypeDouble type = m_DDK.CreateDouble(0, 100000, 2);
                type.Unit = m_ChannelInfoConfigList[0].ExtendedConfiguration.ChannelUnit;
                m_Channel = CreateChannel(Config.ExtendedConfiguration.DeviceName,
                DetectorHelpString, type, Config.ExtendedConfiguration.InstalledOnInstrument);

                m_DdkDevicePointer = m_Channel;

                IAttributeDefinition symbolAttributes = m_DdkDevicePointer as IAttributeDefinition;
                // Tags the channel with its physical index and marks it as a detector device.
                symbolAttributes.AddSmall((short)AttributeID.DetectorPhysicalIndex, (char)m_DetectorIndex);
                symbolAttributes.AddVoid((short)AttributeID.DetectorDevice);

                // AcqOn starts or defers the data subscription, AcqOff only logs, data-finished
                // stops the reader, and the preflight events check the program and compute the run
                // parameters before the run.
                m_Channel.AcquisitionOnCommand.OnCommand += OnAcquisitionOnCommand;
                m_Channel.AcquisitionOffCommand.OnCommand += OnAcquisitionOffCommand;

                m_Channel.OnDataFinished += OnCeizeAcquisition;

                m_Channel.OnPreflightEnd += OnPreflightEnd;
                m_Channel.OnTransferPreflightToRun += OnTransferPreflightToRun;

                // Add command - Autozero
                m_autozeroCmd = m_Channel.CreateCommand("Autozero",
                                            Properties.DetectorResources.HID_Autozero);
                // Autozero is issued only as a program step. OnPreflightEnd and
                // OnTransferPreflightToRun look for it by reference to this command.
                m_autozeroCmd.AuditLevel = AuditLevel.CM_Invisible;

                m_Channel.SignalFactorProperty.AuditLevel = AuditLevel.CM_DebugAll;
                ITypeDouble signalFactorType = m_Channel.SignalFactorProperty.ValueType
                                    as ITypeDouble;
                if (signalFactorType != null)
                {
                    signalFactorType.Minimum = 0.00001;
                    signalFactorType.Maximum = 100000;
                    signalFactorType.Digits = 5;
                }

                // The constant equals 1/7680, so the factor is ChannelFactor/7680; a ChannelFactor
                // of 7680 gives 1.0. The reader offset below uses the inverse scaling, multiplying
                // by 7680 and dividing by ChannelFactor.
                m_Channel.SignalFactorProperty.Update(
                    0.00013020833333333333 *
                        m_ChannelInfoConfigList[0].ExtendedConfiguration.ChannelFactor);

                // Only the six listed rates are legal. Writes go through the preflight and set
                // handlers, which reject other values with an audit error, and the rate starts at
                // 50.
                ITypeInt dcrType = m_DDK.CreateInt(5, 200);
                dcrType.LegalValues = new int[] { 5, 10, 20, 50, 100, 200 };
                dcrType.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.s_div_100);
                m_dataCollectionRate =
                    m_Channel.CreateProperty("Data_Collection_Rate",
                            Properties.DetectorResources.HID_Data_Collection_Rate, dcrType) as IIntProperty;
                m_dataCollectionRate.Writeable = true;
                m_dataCollectionRate.OnPreflightSetProperty += OnPreflightSetDataCollectionRateProperty;
                m_dataCollectionRate.OnSetProperty += OnSetDataCollectionRateProperty;
                m_dataCollectionRate.Update(50);

                // Without EPC every gas field stays null. The null checks in OnNewStatus and in
                // the preflight overrides then skip them.
                if (Config.EPCConfig.ExtendedConfiguration.Installed)
                {
                    GasSymbolInfo fuelGasSym = FuelGasSymbol(typeID);

                    if (fuelGasSym.HasSymbol)
                    {
                        CreateGasControlSymbols(fuelGasSym,
                                out m_FuelFlowStruct, out m_FuelFlowNom, out m_FuelFlowVal, out m_FuelFlowCtrl,
                                out m_FuelGasType, out m_FuelGasStatus,
                                Config.ExtendedConfiguration.MinFuel, Config.ExtendedConfiguration.MaxFuel, true,
                                GetFuelGasList(typeID), false);

                        // The fuel nominal becomes an event tagged as detector auxiliary for this
                        // index.
                        m_FuelFlowNom.SemanticType = BaseCmSymbol.semanticType.EVENT;
                        m_FuelFlowNom.SetEventInformation(EventType.DETECTOR_AUXILIARY, (int)m_DetectorIndex);

                        // Replaces the gas type 0 that CreateGasControlSymbols set with 1.
                        m_FuelGasType.InitialUpdate(1);
                    }

                    GasSymbolInfo utilityGasSym = UtilityGasSymbol(typeID);

                    if (utilityGasSym.HasSymbol)
                    {
                        CreateGasControlSymbols(utilityGasSym,
                                out m_UtilFlowStruct, out m_UtilFlowNom, out m_UtilFlowVal, out m_UtilFlowCtrl,
                                out m_UtilGasType, out m_UtilGasStatus,
                                Config.ExtendedConfiguration.MinUtil, Config.ExtendedConfiguration.MaxUtil, true,
                                GetUtilityGasList(typeID), false);

                        m_UtilFlowNom.SemanticType = BaseCmSymbol.semanticType.EVENT;
                        m_UtilFlowNom.SetEventInformation(EventType.DETECTOR_UTILITY, (int)m_DetectorIndex);

                    }

                    CreateGasControlSymbols(
                            new GasSymbolInfo("Makeup", "MakeupFlow",
                                    Properties.DetectorResources.HID_MakeupFlow),

                            out m_MakeupFlowStruct, out m_MakeupFlowNom, out m_MakeupFlowVal, out m_MakeupFlowCtrl,
                            out m_MakeupGasType, out m_MakeupGasStatus,
                            Config.ExtendedConfiguration.MinMakeup, Config.ExtendedConfiguration.MaxMakeup, true,
                            GetMakeupGasList(typeID), true);

                    m_MakeupFlowNom.SemanticType = BaseCmSymbol.semanticType.EVENT;
                    m_MakeupFlowNom.SetEventInformation(EventType.DETECTOR_MAKEUP, (int)m_DetectorIndex);
                    // Without a utility gas there is no mode switch, and m_CombinedFlowVal stays
                    // null, so OnNewStatus skips the combined sum.
                    if (utilityGasSym.HasSymbol)
                    {
                        CreateCombinedFlowSymbols();
                        // dependency to check m_CombinedFlowMode
                        m_MakeupFlowNom.Attach(m_CombinedFlowMode.OnPropertyCallback, (int)MakeupMode.Independent);
                        m_CombinedFlowNom.Attach(m_CombinedFlowMode.OnPropertyCallback, (int)MakeupMode.Combined);
                    }
                
                }

                // Column flow, temperature and output are created for every detector type, whether
                // or not EPC is installed.
                CreateColumnFlow();
                CreateTemperatureSymbols(out m_TemperatureStruct,
                                        out m_TemperatureNom, out m_TemperatureVal,
                                        out m_TemperatureCtrl,
                                        Config.ExtendedConfiguration.MinTemp,
                                        Config.ExtendedConfiguration.MaxTemp);

                CreateOutput(type);
                
                m_DetectorType = RenmeVikProperties.CreateTypeProperty(m_DDK, m_DdkDevicePointer,
                    "detector");
                
                if(m_DetectorType!=null)
                {
                    m_DetectorType.Update(DetectorTypeString);
                }

                SetOwner();
                // Offset handed to the reader: ChannelOffset × 7680 / ChannelFactor. For example,
                // offset 2 with factor 7680 gives 2, and with factor 3840 gives 4.
                double offset = this.m_ChannelInfoConfigList[0].ExtendedConfiguration.ChannelOffset * 7680
                                    / m_ChannelInfoConfigList[0].ExtendedConfiguration.ChannelFactor;
                // Needs the channel for output and the index to identify the detector. It is
                // started per subscription and stopped on data-finished and Dispose.
                m_reader = new SignalReader(m_Channel, (int)m_DetectorIndex, offset);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Puts the location name and friendly type name into the help format. A null index counts
        /// as front. An index above 3, or a missing configuration, gives an empty string.
        /// </summary>
        protected string DetectorHelpString
        {
            get
            {
                if(Config != null && Config.ExtendedConfiguration != null)
                {
                    string locationHelp;
                    switch(m_DetectorIndex.GetValueOrDefault())
                    {
                        case 0:
                            locationHelp = Properties.DetectorResources.HID_Front;
                            break;
                        case 1:
                            locationHelp = Properties.DetectorResources.HID_Back;
                            break;
                        case 2:
                            locationHelp = Properties.DetectorResources.HID_Aux1;
                            break;
                        case 3:
                            locationHelp = Properties.DetectorResources.HID_Aux2;
                            break;
                        default:
                            return "";
                    }
                    
                    return String.Format(Properties.DetectorResources.HID_Detector_F,
                        locationHelp, DetectorTypeString);
                }
                
                return "";
            }
        }

        /// <summary>
        /// Friendly name of the configured type, or empty when there is no configuration. It feeds
        /// both the help text and the detector type property.
        /// </summary>
        protected string DetectorTypeString
        {
            get
            {
                if(Config != null && Config.ExtendedConfiguration != null)
                {
                    return GC7890DeviceTypeIDHelper.GetFriendlyName(Config.ExtendedConfiguration.TypeID);
                }
                
                return "";
            }
        }

        /// <summary>
        /// Only FID and its two test variants have a fuel (H2Flow) symbol. Every other type,
        /// FID_AIRSAVER included, gets an empty info whose HasSymbol is false, so no fuel symbols
        /// are created.
        /// </summary>
        protected GasSymbolInfo FuelGasSymbol(DeviceTypeID typeID)
        {
            switch (typeID)
            {

                case DeviceTypeID.FID:
                case DeviceTypeID.FID_TEST010:
                case DeviceTypeID.FID_TEST011:
                    return new GasSymbolInfo("Fuel", "H2Flow", Properties.DetectorResources.HID_H2Flow);
                case DeviceTypeID.TCD:
                case DeviceTypeID.ECD:
                default:
                    return new GasSymbolInfo(string.Empty, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// The FID types get AirFlow and TCD gets a reference flow. ECD, the AIRSAVER variants and
        /// all other types get an empty info, so no utility or combined-flow symbols are made.
        /// </summary>
        protected GasSymbolInfo UtilityGasSymbol(DeviceTypeID typeID)
        {
            switch (typeID)
            {
                    
                case DeviceTypeID.FID:
                case DeviceTypeID.FID_TEST010:
                case DeviceTypeID.FID_TEST011:
                    return new GasSymbolInfo("Utility", "AirFlow", Properties.DetectorResources.HID_AirFlow);

                case DeviceTypeID.TCD:
                    return new GasSymbolInfo("Utility", "RefFlow", Properties.DetectorResources.HID_TCD_RefFlow);
                case DeviceTypeID.ECD:
                default:
                    return new GasSymbolInfo(string.Empty, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Fuel gases offered: H2 for FID, none for TCD and ECD, and the full seven-gas list for
        /// any other type. Since fuel symbols exist only for the FID types, the test variants
        /// receive the full list.
        /// </summary>
        protected List<GasID> GetFuelGasList(DeviceTypeID typeID)
        {
            List<GasID> fuelGasTypeList = new List<GasID>();

            switch (typeID)
            {

                case DeviceTypeID.FID:
                    fuelGasTypeList.Add(GasID.H2);
                    break;
                case DeviceTypeID.TCD:
                    break;
                case DeviceTypeID.ECD:
                    break;
                default:
                    fuelGasTypeList.Add(GasID.Air);
                    fuelGasTypeList.Add(GasID.N2O);
                    fuelGasTypeList.Add(GasID.SynthGas);
                    fuelGasTypeList.Add(GasID.H2);
                    fuelGasTypeList.Add(GasID.He);
                    fuelGasTypeList.Add(GasID.N2);
                    fuelGasTypeList.Add(GasID.SynthAir);
                    break;
            }
            return fuelGasTypeList;
        }
        /// <summary>
        /// Utility gases offered: air for FID, H2/He/N2 for TCD, N2/SynthGas for ECD, and the full
        /// seven-gas list for any other type.
        /// </summary>
        protected List<GasID> GetUtilityGasList(DeviceTypeID typeID)
        {
            List<GasID> utilGasTypeList = new List<GasID>();

            switch (typeID)
            {

                case DeviceTypeID.FID:
                    utilGasTypeList.Add(GasID.Air);
                    break;
                case DeviceTypeID.TCD:
                    utilGasTypeList.Add(GasID.H2);
                    utilGasTypeList.Add(GasID.He);
                    utilGasTypeList.Add(GasID.N2);
                    break;
                case DeviceTypeID.ECD:
                    utilGasTypeList.Add(GasID.N2);
                    utilGasTypeList.Add(GasID.SynthGas);
                    break;
                default:
                    utilGasTypeList.Add(GasID.Air);
                    utilGasTypeList.Add(GasID.N2O);
                    utilGasTypeList.Add(GasID.SynthGas);
                    utilGasTypeList.Add(GasID.H2);
                    utilGasTypeList.Add(GasID.He);
                    utilGasTypeList.Add(GasID.N2);
                    utilGasTypeList.Add(GasID.SynthAir);
                    break;
            }
            return utilGasTypeList;
        }

        /// <summary>
        /// Makeup gases offered: He/N2 for FID, H2/He/N2 for TCD, N2/SynthGas for ECD, and the full
        /// list otherwise. This list is used for every type with EPC installed.
        /// </summary>
        protected List<GasID> GetMakeupGasList(DeviceTypeID typeID)
        {
            List<GasID> gasList = new List<GasID>();

            switch (typeID)
            {

                case DeviceTypeID.FID:
                    gasList.Add(GasID.He);
                    gasList.Add(GasID.N2);
                    break;
                case DeviceTypeID.TCD:
                    gasList.Add(GasID.H2);
                    gasList.Add(GasID.He);
                    gasList.Add(GasID.N2);
                    break;
                case DeviceTypeID.ECD:
                    gasList.Add(GasID.N2);
                    gasList.Add(GasID.SynthGas);
                    break;
                default:
                    gasList.Add(GasID.Air);
                    gasList.Add(GasID.N2O);
                    gasList.Add(GasID.SynthGas);
                    gasList.Add(GasID.H2);
                    gasList.Add(GasID.He);
                    gasList.Add(GasID.N2);
                    gasList.Add(GasID.SynthAir);
                    break;
            }
            return gasList;
        }

        /// <summary>
        /// Creates one gas line's symbols: the struct with Nominal and Value, an optional on/off
        /// control, the gas type and the pneumatic status, each bound to paths built from the index
        /// and FlowType. All outputs are set to null first, so when HasSymbol is false or the
        /// struct cannot be created the caller gets nulls. writeable applies only to the gas type
        /// symbol.
        /// </summary>
        void CreateGasControlSymbols(GasSymbolInfo gasSym,
                        out IStruct strSym, out CmDoubleSymbol nomSym,
                        out CmDoubleSymbol valSym, out CmOnOffSymbol ctrlSym,
                        out CmGasTypeSymbol gasTypeSym, out CmPneumaticStatusEnum gasStateSym,
                        double min, double max, bool withCtrl, List<GasID> gasList, bool writeable)
        {
            strSym = null;
            nomSym = null;
            valSym = null;
            ctrlSym = null;

            gasTypeSym = null;
            gasStateSym = null;

            if (gasSym == null || !gasSym.HasSymbol) return;

            strSym = m_DdkDevicePointer.CreateStruct(gasSym.SymbolName, gasSym.HelpText);

            if (strSym == null) return;

            UnitConversion unit = new UnitConversion();

            nomSym = new CmDoubleSymbol(m_DDK, strSym, StandardPropertyID.DefaultSetValue,
                        "Nominal", Properties.DetectorResources.HID_Nominal,
                        min, max, 1, unit.PhysUnitName(UnitConversion.PhysUnitEnum.mlpm),null,null,
                        m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            // With index 0 and FlowType "Fuel", both paths read
            // GC_Method.GC.Detector[0].Setpoints.FuelFlow. The actual value below reads
            // GC_Status.Detector[0].EPC.Fuel_Actual.
            nomSym.CustomizeSymbol(
                "GC_Method.GC.Detector[" + m_DetectorIndex.ToString()+ "].Setpoints." + gasSym.FlowType+ "Flow",
                "GC_Method.GC.Detector[" + m_DetectorIndex.ToString()+ "].Setpoints." + gasSym.FlowType+ "Flow");
            nomSym.CustomizeSymbol(true);

            valSym = new CmDoubleSymbol(m_DDK, strSym, StandardPropertyID.DefaultGetValue,
                        "Value", Properties.DetectorResources.HID_Value,
                        min, max, 1, unit.PhysUnitName(UnitConversion.PhysUnitEnum.mlpm),null,null,
                        m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));


            valSym.CustomizeSymbol(
                "GC_Status.Detector[" + m_DetectorIndex.ToString() + "].EPC." + gasSym.FlowType+ "_Actual");

            // Reading the struct itself returns Value, and writing it sets Nominal.
            strSym.DefaultGetProperty = valSym.DoubleProperty;
            strSym.DefaultSetProperty = nomSym.DoubleProperty;

            if (withCtrl)
            {
                // Named after the struct, for example H2FlowCtrl. It binds to Setpoints.<FlowType>
                // without the Flow suffix, so it is kept apart from the nominal path. The nominal
                // is attached to it at StateON, and it starts at 0.
                ctrlSym = new CmOnOffSymbol(m_DDK, m_DdkDevicePointer,
                    gasSym.SymbolName + "Ctrl", Properties.DetectorResources.HID_Ctrl);

                ctrlSym.CustomizeSymbol(true);
                ctrlSym.CustomizeSymbol(AuditLevel.CM_Invisible);

                ctrlSym.CustomizeSymbol(
                    "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints." + gasSym.FlowType,
                    "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints." + gasSym.FlowType);

                nomSym.Attach(ctrlSym.OnPropertyCallback_OnOff, OnOffState.StateON);
                ctrlSym.InitialUpdate(0);
            }

            gasTypeSym = new CmGasTypeSymbol(m_DDK, m_DdkDevicePointer, null,
                                    gasSym.FlowType + "GasType",
                                    Properties.DetectorResources.HID_GasType,
                                    gasList);
            // For index 0 and makeup this is Variable.Detector[0].MakeupGas, read under
            // EffectiveConfiguration and GC_Config.
            string gasVariableString = "Variable.Detector[" + m_DetectorIndex.ToString() + "]."
                                        + gasSym.FlowType + "Gas";
            gasTypeSym.CustomizeSymbol(
                "EffectiveConfiguration." + gasVariableString,
                "GC_Config." + gasVariableString
                );
            gasTypeSym.CustomizeSymbol(AuditLevel.CM_InvisibleReadOnly);
            gasTypeSym.CustomizeSymbol(writeable);

            // Pneumatic status, for example H2FlowStatus, bound to
            // GC_Status.Detector[n].EPC.<FlowType>.
            gasStateSym = new CmPneumaticStatusEnum(m_DDK,
                m_DdkDevicePointer, gasSym.SymbolName + "Status",
                Properties.DetectorResources.HID_GasStatus);

            gasStateSym.CustomizeSymbol(false);
            gasStateSym.CustomizeSymbol(AuditLevel.CM_InvisibleReadOnly);
            gasStateSym.CustomizeSymbol("GC_Status.Detector[" +
                            m_DetectorIndex.ToString() + "].EPC." + gasSym.FlowType);

            // All four symbols start at zero until the first GC status or method update.
            nomSym.InitialUpdate(0.0);
            valSym.InitialUpdate(0.0);
            gasTypeSym.InitialUpdate(0);
            gasStateSym.InitialUpdate(0);
        }

        /// <summary>
        /// Same layout as a gas line. The Temperature struct has Nominal and Value in °C within the
        /// configured limits, TempCtrl binds to Setpoints.Heater, and m_tempStatus reads
        /// Thermal.State. Unlike the gas lines it is always created, its control is audited as
        /// monitored, and both values start at 20.0.
        /// </summary>
        void CreateTemperatureSymbols(out IStruct strSym,
            out CmDoubleSymbol nomSym, out CmDoubleSymbol valSym,
            out CmOnOffSymbol ctrlSym,
            double min, double max)
        {
            strSym = null;
            nomSym = null;
            valSym = null;
            ctrlSym = null;

            UnitConversion unit = new UnitConversion();

            strSym = m_DdkDevicePointer.CreateStruct("Temperature",
                Properties.DetectorResources.HID_Temperature);

            nomSym = new CmDoubleSymbol(m_DDK, strSym, StandardPropertyID.DefaultSetValue,
                        "Nominal", Properties.DetectorResources.HID_Nominal,
                        min, max, 1, unit.PhysUnitName(UnitConversion.PhysUnitEnum.C), null, null,
                        m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            nomSym.CustomizeSymbol(
                "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Temperature",
                "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Temperature");

            nomSym.CustomizeSymbol(true);

            valSym = new CmDoubleSymbol(m_DDK, strSym, StandardPropertyID.DefaultGetValue,
                        "Value", Properties.DetectorResources.HID_Value,
                        min, max, 1, unit.PhysUnitName(UnitConversion.PhysUnitEnum.C), null, null,
                        m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            valSym.CustomizeSymbol(
                "GC_Status.Detector[" + m_DetectorIndex.ToString() + "].Thermal.Actual");

            strSym.DefaultGetProperty = valSym.DoubleProperty;
            strSym.DefaultSetProperty = nomSym.DoubleProperty;

            ctrlSym = new CmOnOffSymbol(m_DDK, m_DdkDevicePointer,
                   "TempCtrl", Properties.DetectorResources.HID_TempCtrl);

            ctrlSym.CustomizeSymbol(true);
            ctrlSym.CustomizeSymbol(AuditLevel.CM_Monitored);

            ctrlSym.CustomizeSymbol(
                "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Heater",
                "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.Heater");

            nomSym.Attach(ctrlSym.OnPropertyCallback_OnOff, OnOffState.StateON);

            m_tempStatus = new CmTemperatureStatusEnum(m_DDK,
               m_DdkDevicePointer, "TempStatus",
               Properties.DetectorResources.HID_TempStatus);

            m_tempStatus.CustomizeSymbol(AuditLevel.CM_InvisibleReadOnly);
            m_tempStatus.CustomizeSymbol(false);
            m_tempStatus.CustomizeSymbol(
                "GC_Status.Detector[" + m_DetectorIndex.ToString() + "].Thermal.State");

            nomSym.InitialUpdate(20.0);
            valSym.InitialUpdate(20.0);
            ctrlSym.InitialUpdate(0);
            m_tempStatus.InitialUpdate(0);
        }

        /// <summary>
        /// The mode symbol, typed by MakeupMode, binds to Setpoints.ConstantTotalFlow and starts
        /// Independent. The combined nominal writes the same Setpoints.MakeupFlow path as the
        /// makeup nominal, with range 0 to MaxMakeup. The combined value has no GC path of its own,
        /// because OnNewStatus computes it.
        /// </summary>
        void CreateCombinedFlowSymbols()
        {
            UnitConversion unit = new UnitConversion();

            m_CombinedFlowMode = new CmBoolSymbol(m_DDK, m_DdkDevicePointer, null,
                    "MakeupMode",
                    Properties.DetectorResources.HID_MakeupMode, typeof(MakeupMode));

            m_CombinedFlowMode.CustomizeSymbol(
                    "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.ConstantTotalFlow",
                    "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.ConstantTotalFlow");

            m_CombinedFlowMode.CustomizeSymbol(true);

            m_CombinedFlowStruct = m_DdkDevicePointer.CreateStruct(
                            "CombinedFlow",
                            Properties.DetectorResources.HID_CombinedFlow);

            m_CombinedFlowNom = new CmDoubleSymbol(m_DDK, m_CombinedFlowStruct,
                    StandardPropertyID.DefaultSetValue,
                    "Nominal",
                    Properties.DetectorResources.HID_Nominal,
                    0.0, Config.ExtendedConfiguration.MaxMakeup,
                    1, unit.PhysUnitName(UnitConversion.PhysUnitEnum.mlpm), null, null,
                    m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
            m_CombinedFlowNom.CustomizeSymbol(
                        "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.MakeupFlow",
                        "GC_Method.GC.Detector[" + m_DetectorIndex.ToString() + "].Setpoints.MakeupFlow");
            m_CombinedFlowNom.CustomizeSymbol(true);

            m_CombinedFlowVal = new CmDoubleSymbol(m_DDK, m_CombinedFlowStruct,
                    StandardPropertyID.DefaultGetValue,
                    "Value",
                    Properties.DetectorResources.HID_Value,
                    0.0, Config.ExtendedConfiguration.MaxMakeup,
                    1, unit.PhysUnitName(UnitConversion.PhysUnitEnum.mlpm), null, null,
                    m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
            m_CombinedFlowVal.CustomizeSymbol(false);

            m_CombinedFlowStruct.DefaultGetProperty = m_CombinedFlowVal.DoubleProperty;
            m_CombinedFlowStruct.DefaultSetProperty = m_CombinedFlowNom.DoubleProperty;

            m_CombinedFlowMode.InitialUpdate((int)MakeupMode.Independent);
            m_CombinedFlowNom.InitialUpdate(0.0);
            m_CombinedFlowVal.InitialUpdate(0.0);
        }

        /// <summary>
        /// Has no status path until UpdateColumnConnectionInformation binds it to a column. It uses
        /// 2 digits within the configured flow limits, and its value is added to the makeup actual
        /// in OnNewStatus.
        /// </summary>
        protected void CreateColumnFlow()
        {
            UnitConversion unit = new UnitConversion();

            m_ColumnFlow = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null,
                    "_ColumnFlow",
                    Properties.DetectorResources.HID_ColumnFlow,
                    Config.ExtendedConfiguration.MinFlow, Config.ExtendedConfiguration.MaxFlow,
                    2, unit.PhysUnitName(UnitConversion.PhysUnitEnum.mlpm), null, null,
                    m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            m_ColumnFlow.CustomizeSymbol(AuditLevel.CM_DebugAll);

            m_ColumnFlow.InitialUpdate(0.0);
        }

        /// <summary>
        /// Takes its range, digits and unit from the channel type and reads the detector output
        /// from GC_Status.Detector[n].Output.
        /// </summary>
        void CreateOutput(ITypeDouble channelType)
        {
            m_Output = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null,
                    "Output",
                    Properties.DetectorResources.HID_Output,
                    channelType.Minimum.Value, channelType.Maximum.Value,
                    channelType.Digits, channelType.Unit, null, null,
                    m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            m_Output.CustomizeSymbol("GC_Status.Detector[" + m_DetectorIndex.ToString() + "].Output", false);
        }

        /// <summary>
        /// Binds column flow to the status of the column now connected; for example, 1 gives
        /// GC_Status.ColumnFlow[1]. Until this is called the column flow stays at 0.
        /// </summary>
        public void UpdateColumnConnectionInformation(int newColumnIndex)
        {
            m_ColumnFlow.CustomizeSymbol(
                        "GC_Status.ColumnFlow[" + newColumnIndex + "]");
        }

        /// <summary>
        /// While acquiring, the write is refused with a warning and the stored rate stays as it
        /// was. Otherwise a null value is ignored, and a value outside the legal list gets an audit
        /// error and is not applied; 50 is stored, 30 is not.
        /// </summary>
        void OnSetDataCollectionRateProperty(SetPropertyEventArgs args)
        {
            if (!m_acquiringData)
            {
                SetIntPropertyEventArgs spcArgs = args as SetIntPropertyEventArgs;

                if (spcArgs.NewValue != null)
                {
                    if (CheckDataCollectionValidValue(spcArgs.NewValue.Value))
                    {
                        m_dataCollectionRate.Update(spcArgs.NewValue.Value);
                    }
                }
            }
            else
            {
                m_Channel.AuditMessage(AuditLevel.CM_Warning,
                     Properties.DetectorResources.ERR_SetDCRDuringAcquisition);
            }
        }

        /// <summary>
        /// Warns only for a manual ready check during a running acquisition. It then checks the
        /// value against the legal list, which audits illegal values; nothing is stored during
        /// preflight.
        /// </summary>
        void OnPreflightSetDataCollectionRateProperty(SetPropertyEventArgs args)
        {
            if (args.RunContext.IsReadyCheck && args.RunContext.IsManual &&
                    m_acquiringData)
            {
                m_Channel.AuditMessage(AuditLevel.CM_Warning,
                    Properties.DetectorResources.ERR_SetDCRDuringAcquisition);
            }
            
            SetIntPropertyEventArgs spcArgs = args as SetIntPropertyEventArgs;

            if (spcArgs.NewValue != null)
            {
                CheckDataCollectionValidValue(spcArgs.NewValue.Value);
            }
        }

        /// <summary>
        /// Linear scan of the legal values. If none matches it audits the value followed by the
        /// resource text and returns false, so callers decide whether to store the value.
        /// </summary>
        bool CheckDataCollectionValidValue(int newVal)
        {
            bool valid = false;

            foreach(int legalVal in m_dataCollectionRate.DataType.LegalValues)
            {
                if (newVal == legalVal)
                {
                    valid = true;
                    break;
                }
            }

            if (!valid)
            {
                m_Channel.AuditMessage(AuditLevel.CM_Error, 
                    newVal.ToString() + Properties.DetectorResources.ERR_NoValidDCRValue);
            }

            return valid;
        }

        /// <summary>
        /// Walks the program steps in order while tracking whether acquisition is on at each step,
        /// so a step's checks depend on its position relative to AcqOn and AcqOff.
        /// </summary>
        void OnPreflightEnd(PreflightEventArgs args)
        {
            if (args == null || args.RunContext == null)
            {
                return;
            }

            bool acquiring = false;
            bool acqOnFound = false;
            int autozeroCounter = 0;

            foreach (IProgramStep rStep in args.RunContext.ProgramSteps)
            {
                if ((rStep as ICommandStep) != null &&
                        (rStep as ICommandStep).Command == m_Channel.AcquisitionOnCommand)
                {
                    RetentionTime curRetention = rStep.Retention;
                    acquiring = true;
                    // Only the second and later AcqOn steps warn, because the first one sets
                    // acqOnFound.
                    if (acqOnFound)
                    {
                        m_Channel.AuditMessage(AuditLevel.CM_Warning,
                            Properties.DetectorResources.ERR_OnlyOneAcqOnPerRun);
                    }
                    acqOnFound = true;
                }
                else if ((rStep as ICommandStep) != null &&
                    (rStep as ICommandStep).Command == m_Channel.AcquisitionOffCommand)
                {
                    // An AcqOff with acquisition not on warns only in a non-manual ready check.
                    if ((acquiring == false) &&
                        (args.RunContext.IsReadyCheck && (args.RunContext.IsManual == false)))
                    {
                        m_Channel.AuditMessage(AuditLevel.CM_Warning,
                            Properties.DetectorResources.ERR_AcqOffBeforeAcqOn);
                    }

                    RetentionTime curRetention = rStep.Retention;
                    acquiring = false;
                }
                else if ((rStep as ICommandStep) != null &&
                    (rStep as ICommandStep).Command == m_autozeroCmd)
                {
                    autozeroCounter++;

                    // The third and later autozero steps warn, so two autozeros per run are
                    // allowed.
                    if (autozeroCounter > 2)
                    {
                        m_Channel.AuditMessage(AuditLevel.CM_Warning,
                            Properties.DetectorResources.ERR_TwoMuchAutozeros);
                    }

                    // Autozero is an error in a manual ready check regardless of how many there
                    // are.
                    if (args.RunContext.IsReadyCheck && args.RunContext.IsManual)
                    {
                        m_Channel.AuditMessage(AuditLevel.CM_Error,
                            Properties.DetectorResources.ERR_NoManualAutozero);
                    }
                }

                if ((rStep as IPropertyAssignmentStep) != null
                    && ((rStep as IPropertyAssignmentStep) as IPropertyAssignmentStep).Property ==
                        m_dataCollectionRate)
                {
                    // In an automated ready check a rate assignment warns if an earlier AcqOn is
                    // still open. In a manual ready check it warns if data is already being
                    // acquired.
                    if((args.RunContext.IsReadyCheck && args.RunContext.IsManual == false &&
                            (acquiring != false)) ||

                            (args.RunContext.IsReadyCheck && args.RunContext.IsManual &&
                             m_acquiringData))
                    {
                        m_Channel.AuditMessage(AuditLevel.CM_Warning,
                            Properties.DetectorResources.ERR_CannotSetDCRDuringAcq);
                    }
                }
            }
        }


        /// <summary>
        /// Handles every status object and ignores anything that is not a GC status transaction.
        /// The start time is taken once from the first RUNNING status that carries one and kept
        /// while RUNNING. Any other state clears it, so the next run captures a new start time. It
        /// always returns true.
        /// </summary>
        bool OnGCStatusUpdate(object NewStatusObject)
        {
            Transaction_HandleGCStatusRequest statusTrans
                        = NewStatusObject as Transaction_HandleGCStatusRequest;

            if (statusTrans != null && statusTrans.GC_Status != null)
            {
                // Store start time when status changed to RUNNING
                if (statusTrans.GC_Status.RunState == RunStateEnum.RUNNING &&
                     m_startTimeThisRun == null && statusTrans.GC_Status.StartTime != null)
                {
                    m_startTimeThisRun = statusTrans.GC_Status.StartTime;
                }
                // delete start time when state is another state than RUNNING
                else if(statusTrans.GC_Status.RunState != RunStateEnum.RUNNING)
                {
                    m_startTimeThisRun = null;
                }

                // subscribe to data if start time of local stored current run is equal to
                // run start time and a subscription to data is waiting for call on new gc status.
                if(statusTrans.GC_Status.RunState == RunStateEnum.RUNNING &&
                    m_startTimeThisRun != null &&
                    Interlocked.CompareExchange(ref m_startAcqOnNewStatus, 0, 1) == 1)
                {
                    // Reached only when the pending flag was 1. CompareExchange resets it to 0 in
                    // the same atomic step, so a deferred AcqOn is started by exactly one status
                    // update even if updates arrive concurrently.
                    m_Channel.AuditMessage(AuditLevel.CM_DebugAll, "Call subcribe to data in status update");
                    // The duration in hundredths is divided by 100 with integer division; 6300
                    // gives 63 and 6350 also gives 63. A missing duration sends 0.
                    CallSubscribeToData((uint)m_dataCollectionRate.Value.Value, m_startTimeThisRun,
                                            m_acqDurationThisRun.HasValue ?
                                            (uint)m_acqDurationThisRun.Value/100 : 0,
                                        m_zeroInfoThisRun);

                    m_acquiringData = true;
                }
            }

            return true;
        }

        /// <summary>
        /// In an automated run it subscribes at once if status has already given the start time;
        /// otherwise it sets the pending flag for OnGCStatusUpdate. A manual acquisition subscribes
        /// at once with a default RunningTime as start. Failures are written only to the debug
        /// audit, and m_acquiringData is not set then.
        /// </summary>
        void OnAcquisitionOnCommand(CommandEventArgs args)
        {
            try
            {
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, "Got AcqOn");

                if (!m_isManualAcq)
                {
                    // if start time has already been received by GC status subscribe to data
                    if(m_startTimeThisRun != null)
                    {
                        // call subscribe to data here ...
                        CallSubscribeToData((uint)m_dataCollectionRate.Value.Value,
                                            m_startTimeThisRun,
                                            m_acqDurationThisRun.HasValue ?
                                             (uint)m_acqDurationThisRun.Value/100 : 0,
                                            m_zeroInfoThisRun);

                        m_acquiringData = true;
                    }
                    else // ... or store subscribe to data here and call it in OnGCStatusUpdate
                    {
                        m_Channel.AuditMessage(AuditLevel.CM_DebugAll, "Subscribe to data delayed.");
                        Interlocked.Exchange(ref m_startAcqOnNewStatus, 1);
                    }
                }
                else // manual replot acq
                {
                    m_Channel.AuditMessage(AuditLevel.CM_DebugAll, "Manual acq.");

                    CallSubscribeToData((uint)m_dataCollectionRate.Value.Value,
                                        new RunningTime(),
                                         m_acqDurationThisRun.HasValue ?
                                         (uint)m_acqDurationThisRun.Value/100 : 0,
                                        m_zeroInfoThisRun);

                    m_acquiringData = true;
                }
            }
            catch(Exception exc)
            {
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, "AcqOn failed");
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, exc.ToString());
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, exc.Message);
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, exc.StackTrace);
            }
        }

        void OnAcquisitionOffCommand(CommandEventArgs args)
        {
            m_Channel.AuditMessage(AuditLevel.CM_DebugAll, "Got AcqOff");
        }

        /// <summary>
        /// Called when the channel's data is finished. It stops the reader if one exists and clears
        /// the acquisition flag, which lets the data collection rate be written again.
        /// </summary>
        void OnCeizeAcquisition(DataFinishedEventArgs args)
        {
            Trace.WriteLine("Got OnCeizeAcq");

            if(m_reader != null)
            {
                m_reader.Stop();
            }
            
            m_acquiringData = false;
        }

        /// <summary>
        /// Clears any pending AcqOn first, so a request left from an earlier run cannot start this
        /// run's acquisition. For automated runs it scans the steps in program order to find AcqOn,
        /// AcqOff and autozero points. Manual runs get no duration and no zero info.
        /// </summary>
        void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            Interlocked.Exchange(ref m_startAcqOnNewStatus, 0);

            if (!args.RunContext.IsManual)
            {
                m_isManualAcq = false;
                RetentionTime startTime = null;
                RetentionTime endTime = null;
                int? currentDataCollectionRate = m_dataCollectionRate.Value;
                List<int> zeroAt = new List<int>();

                foreach (IProgramStep rStep in args.RunContext.ProgramSteps)
                {
                    if ((rStep as ICommandStep) != null &&
                        (rStep as ICommandStep).Command == m_Channel.AcquisitionOnCommand)
                    {
                        startTime = rStep.Retention;
                    }
                    else if ((rStep as ICommandStep) != null &&
                        (rStep as ICommandStep).Command == m_Channel.AcquisitionOffCommand)
                    {
                        endTime = rStep.Retention;
                    }
                    else if ((rStep as ICommandStep) != null &&
                        (rStep as ICommandStep).Command == m_autozeroCmd)
                    {
                        // An autozero between AcqOn and AcqOff becomes a data-point index: elapsed
                        // hundredths × rate / 100. With AcqOn at 100, autozero at 350 and rate 50,
                        // the index is 250 × 50 / 100 = 125.
                        if (startTime != null &&
                            endTime == null &&
                            currentDataCollectionRate != null)
                        {
                            ICommandStep autozero = rStep as ICommandStep;
                            
                            int hundredSecondsFromStart = autozero.Retention.HundredthSeconds - startTime.HundredthSeconds;
                            zeroAt.Add((hundredSecondsFromStart * currentDataCollectionRate.Value) / 100);
                        }
                        else if (zeroAt.Count == 0)
                        {
                            // An autozero outside the window, or with no rate, adds a single 0
                            // only while nothing has been recorded. Later ones outside the window
                            // are dropped.
                            zeroAt.Add(0);
                        }
                    }

                    // A rate assignment changes the rate used for the autozeros after it. If the
                    // rate is set to 100 after AcqOn, an autozero 200 hundredths later gives index
                    // 200.
                    if ((rStep as IPropertyAssignmentStep) != null &&
                        ((rStep as IPropertyAssignmentStep) as IPropertyAssignmentStep).Property ==
                             m_dataCollectionRate)
                    {
                        IPropertyAssignmentStep propertySetStep = rStep as IPropertyAssignmentStep;

                        IIntPropertyValue newDCRVal= propertySetStep.Value as IIntPropertyValue;

                        if (newDCRVal != null)
                        {
                            if (newDCRVal.Value != null)
                            {
                                currentDataCollectionRate = newDCRVal.Value;
                            }
                        }
                    }
                }

                // With AcqOn at 100 and AcqOff at 6100 hundredths, the duration is 6000 + 300 =
                // 6300 and the first time stamp is 100 × 10 = 1000.
                if (startTime != null && endTime != null)
                {
                    // calculate length of acquisition in hundredth seconds and add 300 hundredth seconds = 3 seconds
                    m_acqDurationThisRun = endTime.HundredthSeconds - startTime.HundredthSeconds + 300;

                    // calc time stamp of first data value
                    m_TimeStampOfFirstDataPoint = startTime.HundredthSeconds * 10;
                }
                else
                {
                    // Without both AcqOn and AcqOff the length is unknown and is sent as 0.
                    m_acqDurationThisRun = null;
                }
               
                

                // Zero points are sent only when both ends of the acquisition are known and at
                // least one autozero was recorded. Otherwise zeroing is switched off.
                m_zeroInfoThisRun = new SubscribeToDataRequestZeroInfo();
                
                // if a autozero was in the run we got, it was time only based
                if (startTime != null && endTime != null && zeroAt.Count > 0)
                {
                    m_zeroInfoThisRun.Zero = true;
                    m_zeroInfoThisRun.ZeroAt = zeroAt.ToArray();
                }
                else
                {
                    m_zeroInfoThisRun.Zero = false;
                    m_zeroInfoThisRun.ZeroAt = null;
                }
            }
            else
            {
                m_isManualAcq = true;
                // A manual acquisition has no known length and no timed autozeros; the values of
                // a previous automated run must not be sent with it.
                m_acqDurationThisRun = null;
                m_zeroInfoThisRun = null;
            }
        }

        
        /// <summary>
        /// Builds and posts the data subscription that tells the GC to stream this detector's
        /// signal to the local socket. It returns early when there is no local IP. If the socket
        /// failed before, it retries once and reports the errors if it still fails. Any exception
        /// goes only to the debug audit.
        /// </summary>
        void CallSubscribeToData(uint freq, RunningTime startTime, uint duration,
                                SubscribeToDataRequestZeroInfo zeroInfo)
        {
            try
            {
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, "Subscribe to data called.");
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, String.Format(
                    "freq = {0}, startTime = {1} [s] {2} [ms], duration = {3}",
                    freq, startTime.Seconds, startTime.MicroSeconds,duration));

                if (m_localIPAddress == null)
                {
                    m_Channel.AuditMessage(AuditLevel.CM_DebugAll,
                        "Could not determine IP address of local host.");
                    return;
                }

                if (HasSocketCreationErrors())
                {
                    OpenDataSocket();

                    if (HasSocketCreationErrors())
                    {
                        ReportSocketErrorsToAuditTrail(m_SocketErrors);
                        return;
                    }
                }

                // Setup connection request
                SubscribeToDataRequest ConnectRequest = new SubscribeToDataRequest();
                if (ConnectRequest != null)
                {
                    // Points the GC at the same IP and port that OpenDataSocket listens on, so the
                    // streamed data reaches m_DataSocket.
                    ConnectRequest.TargetEndPoint = string.Format("http://{0:s}:{1:d}",
                                                                    m_localIPAddress.ToString(),
                                                                    m_ChannelInfoConfigList[0].
                                                                    ExtendedConfiguration.Port);

                    ConnectRequest.RunStartTime = startTime;
                    ConnectRequest.SignalName = "";

                    // Signal source info
                    ConnectRequest.SignalSource = m_sigSourceInfo;

                    // Maps the index to the source module, replacing the module id set in the
                    // constructor. A null index or one above 3 falls back to FRONT_OVEN.
                    switch (m_DetectorIndex)
                    {
                        case 0:
                            ConnectRequest.SignalSource.P0  = SignalSourceModuleID.FRONT_OVEN;
                            break;
                        case 1:
                            ConnectRequest.SignalSource.P0 = SignalSourceModuleID.BACK_OVEN;
                            break;
                        case 2:
                            ConnectRequest.SignalSource.P0 = SignalSourceModuleID.AUX_1;
                            break;
                        case 3:
                            ConnectRequest.SignalSource.P0 = SignalSourceModuleID.AUX_2;
                            break;
                        default:
                            ConnectRequest.SignalSource.P0= SignalSourceModuleID.FRONT_OVEN;
                            break;
                    }

                    // The signal subsystem and main signal identify what to stream, and P3 carries
                    // the data collection rate.
                    ConnectRequest.SignalSource.P1 = SignalSourceSubSystemID.SignalSubSystem;
                    ConnectRequest.SignalSource.P2 = SignalSourceSignalID.MainSignal;
                    ConnectRequest.SignalSource.P3 = freq;


                    // Transmitting data parameters
                    ConnectRequest.StartTime = startTime;
                    // The acquisition length (0 when it is not known); TotalTimeSpecified must be
                    // true for the value to be serialized.
                    ConnectRequest.TotalTime = duration;
                    ConnectRequest.TotalTimeSpecified = true;
                    ConnectRequest.Tag1 = "";
                    m_idxOfThisAcquisition++;
                    ConnectRequest.Tag2 = "";

                    // Manual runs pass null zero info, and a null zero info is replaced by one
                    // with Zero false.
                    if (zeroInfo != null)
                    {
                        ConnectRequest.ZeroInfo = zeroInfo;
                    }
                    else
                    {
                        ConnectRequest.ZeroInfo = new SubscribeToDataRequestZeroInfo();
                        ConnectRequest.ZeroInfo.Zero = false;
                    }
                    
                    // The transaction receives m_reader.Stop as a callback and
                    // PrintServiceAuditMessage for service messages.
                    Transaction_SubscribeToData SubscribeTrans =
                                    new Transaction_SubscribeToData(
                                        ConnectRequest,
                                        m_reader.Stop,
                                        PrintServiceAuditMessage);

                    if (SubscribeTrans != null)
                    {
                        // start signal reader
                        if(m_reader != null)
                        {
                            // The reader starts on the socket with the first-point time stamp
                            // before the request is posted.
                            m_reader.Start(m_TimeStampOfFirstDataPoint, m_DataSocket);
                        }

                        SubscribeTrans.PostTransaction();
                    }
                }
            }
            catch (Exception exc)
            {
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, "Subscribe to data failed.");
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, exc.ToString());
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, exc.Message);
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, exc.StackTrace);
            }
        }

        /// <summary>
        /// Creates, binds and listens with a backlog of 1 only when an IP is known and no socket
        /// exists yet, so later calls do nothing once it is open. Success sets the error list to
        /// null. Failure stores audit entries and closes any half-opened socket, resetting it to
        /// null so a later call can try again.
        /// </summary>
        private void OpenDataSocket()
        {
            try
            {
                if (m_localIPAddress != null && m_DataSocket == null)
                {
                    m_DataSocket = new Socket(AddressFamily.InterNetwork,
                         SocketType.Stream, ProtocolType.IP);

                    if (m_DataSocket != null && m_localIPAddress != null)
                    {
                        IPEndPoint ipEnd = new IPEndPoint(m_localIPAddress,
                                                          m_ChannelInfoConfigList[0].ExtendedConfiguration.Port);

                        m_DataSocket.Bind(ipEnd);
                        m_DataSocket.Listen(1);
                        m_SocketErrors = null;
                    }
                }
            }
            catch (Exception e)
            {
                m_SocketErrors = GetExceptionMessages(e, m_localIPAddress, m_ChannelInfoConfigList[0].ExtendedConfiguration.Port);

                try
                {
                    // clean up data socket if it was opened but an exception has been thrown after opening.
                    if (m_DataSocket != null)
                    {
                        m_DataSocket.Close();
                        m_DataSocket = null;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Null when the stored configuration is not a DetectorConfig.
        /// </summary>
        protected DetectorConfig Config
        {
            get { return (m_Config as DetectorConfig); }
        }

        /// <summary>
        /// Writes each collected entry at its own level through the device's audit. A null list
        /// writes nothing.
        /// </summary>
        void ReportSocketErrorsToAuditTrail(List<AuditEntry> socketErrors)
        {
            if (socketErrors != null)
            {
                foreach (AuditEntry entry in socketErrors)
                {
                    AuditMessage(entry.Level, entry.Messge);
                }
            }
        }

        /// <summary>
        /// True only for a non-null, non-empty list. Both the initial empty list and the null left
        /// by a successful open count as no error.
        /// </summary>
        internal bool HasSocketCreationErrors()
        {
            return m_SocketErrors != null &&
                   !(m_SocketErrors.Count < 1);
        }

        /// <summary>
        /// Starts with one user-facing error. 10049 and 10048 are the Winsock codes for an
        /// unavailable address and an address in use, and they select the wrong-server-IP and
        /// port-in-use messages. Other socket codes get a generic socket message, and non-socket
        /// exceptions a generic exception message. Debug entries follow: code, message, source,
        /// stack trace and ip:port.
        /// </summary>
        List<AuditEntry> GetExceptionMessages(Exception ex, IPAddress ip, int port)
        {
            List<AuditEntry> returnMessages = new List<AuditEntry>();

            var socketExcetpion = ex as System.Net.Sockets.SocketException;

            if (socketExcetpion != null)
            {
                switch (socketExcetpion.ErrorCode)
                {
                    case 10049:
                        returnMessages.Add(new AuditEntry(AuditLevel.CM_Error,
                            GC7890Driver.Properties.DetectorResources.ERR_WRONG_CM_SERVER_IP));
                        break;
                    case 10048:
                        returnMessages.Add(new AuditEntry(AuditLevel.CM_Error,
                            String.Format(GC7890Driver.Properties.DetectorResources.ERR_PORT_ALREADY_IN_USE, port)));
                        break;
                    default:
                        returnMessages.Add(new AuditEntry(AuditLevel.CM_Error,
                            GC7890Driver.Properties.DetectorResources.ERR_OPENING_DETECTOR_SOCKET));
                        break;
                }

                returnMessages.Add(new AuditEntry(AuditLevel.CM_DebugAll, "ErrorCode = " + socketExcetpion.ErrorCode));
            }
            else
            {
                returnMessages.Add(new AuditEntry(AuditLevel.CM_Error,
                        GC7890Driver.Properties.Resources.ERR_EXCEPTION_CATCHED));
            }

            returnMessages.Add(new AuditEntry(AuditLevel.CM_DebugAll, ex.Message));
            returnMessages.Add(new AuditEntry(AuditLevel.CM_DebugAll, ex.Source));
            returnMessages.Add(new AuditEntry(AuditLevel.CM_DebugAll, ex.StackTrace));
            returnMessages.Add(new AuditEntry(AuditLevel.CM_DebugAll, ip + ":" + port));

            return returnMessages;
        }

        /// <summary>
        /// The debug audit receives the message in pieces of at most 500 characters. A
        /// 1234-character message is written as 500, 500 and 234; an empty one is written once as
        /// empty.
        /// </summary>
        internal void PrintServiceAuditMessage(string msg)
        {
            while (msg.Length > 500)
            {
                string subMsg = msg.Substring(0, 500);
                m_Channel.AuditMessage(AuditLevel.CM_DebugAll, subMsg);
                msg = msg.Substring(500);
            }

            m_Channel.AuditMessage(AuditLevel.CM_DebugAll, msg);
        }

        /// <summary>
        /// Stops the reader and closes the data socket; the status subscription goes with the
        /// status manager, which DeviceManager.Dispose disposes next.
        /// </summary>
        public void Dispose()
        {
            if(m_Channel != null)
                Trace.WriteLine("Dispose Detector " + m_Channel.Name);
            
            if(m_reader != null)
            {
                m_reader.Stop();
            }

            if (m_DataSocket != null)
            {
                m_DataSocket.Close();
                m_DataSocket = null;
            }
        }

        /// <summary>
        /// Combined value = makeup actual + column flow, each read as 0 when unset; for example,
        /// 25.0 + 1.5 gives 26.5. This runs only when the makeup, column and combined value symbols
        /// all exist, which needs EPC and a utility gas.
        /// </summary>
        internal override void OnNewStatus(Transaction_HandleGCStatusRequest StatusTransaction)
        {
            if ((m_MakeupFlowVal != null) && (m_ColumnFlow != null) && (m_CombinedFlowVal != null))
            {
                double makeupFlowVal = m_MakeupFlowVal.DoubleProperty.Value == null ? 0.0 :
                    m_MakeupFlowVal.DoubleProperty.Value.Value;

                double columnFlowVal = m_ColumnFlow.DoubleProperty.Value == null ? 0.0 :
                    m_ColumnFlow.DoubleProperty.Value.Value;

                m_CombinedFlowVal.DoubleProperty.Update(makeupFlowVal + columnFlowVal);
            }
        }

        internal override bool OnConnectionEstablished()
        {
            if (HasSocketCreationErrors())
            {
                // if there is no active subscriber at the sinkIP, it is possible that the
                // subscription will stop the data socket of this device. So we try to reopen
                // it if it recieves data from client again.
                OpenDataSocket();
            }
            // Reports whatever the list holds after the retry. After a successful reopen it is
            // null, so nothing is written.
            ReportSocketErrorsToAuditTrail(m_SocketErrors);

            return true;
        }

        /// <summary>
        /// Looks up the other configuration's detector at the same location. If it is missing or
        /// not installed, an error is audited and false returned. Otherwise the model-name check is
        /// ANDed with the base result.
        /// </summary>
        public override bool CompareConfig(ConfigManager configManager)
        {                     
            bool result = base.CompareConfig(configManager);
            
            DetectorConfig cfgOther = configManager.GetDetectorConfig().Find(
                delegate(DetectorConfig config)
                {
                    return Config.ExtendedConfiguration.Location == config.ExtendedConfiguration.Location;
                }
            );

            if(cfgOther != null && cfgOther.ExtendedConfiguration.Installed)
            {
                result &= GC7890Helper.ConfigCompareHelper.CheckModelName(m_DdkDevicePointer,
                    Config.ExtendedConfiguration.TypeID.ToString(), cfgOther.ExtendedConfiguration.TypeID.ToString(),
                    GC7890Driver.Properties.Resources.DEVICE);
            }
            else
            {
                m_DdkDevicePointer.AuditMessage(AuditLevel.CM_Error, GC7890Driver.Properties.Resources.ERR_DEVICE_NOT_INSTALLED);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Checks control against setpoint for temperature always, and for makeup and utility only
        /// when their controls exist.
        /// </summary>
        public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndSemanticCheck(pgmContext);

            Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext,
                            m_TemperatureCtrl.IntProperty, m_TemperatureNom.DoubleProperty);
            
            if (m_MakeupFlowCtrl != null)
            {
                Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext,
                            m_MakeupFlowCtrl.IntProperty, m_MakeupFlowNom.DoubleProperty);
            }
            
            if (m_UtilFlowCtrl != null)
            {
                Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext,
                            m_UtilFlowCtrl.IntProperty, m_UtilFlowNom.DoubleProperty);
            }
        }

        /// <summary>
        /// Gas types may be set only in manual mode. Each check runs only for the gas type symbols
        /// this detector has.
        /// </summary>
        public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndReadyCheck(pgmContext);
            
            if (m_FuelGasType != null)
            {
                Preflighting.OnlySettableInManualMode(m_DdkDevicePointer, pgmContext,
                            m_FuelGasType.IntProperty);
            }
            
            if (m_MakeupGasType != null)
            {
                Preflighting.OnlySettableInManualMode(m_DdkDevicePointer, pgmContext,
                            m_MakeupGasType.IntProperty);
            }
            
            if(m_UtilGasType != null)
            {
                Preflighting.OnlySettableInManualMode(m_DdkDevicePointer, pgmContext,
                            m_UtilGasType.IntProperty);
            }
        }
    }
}
