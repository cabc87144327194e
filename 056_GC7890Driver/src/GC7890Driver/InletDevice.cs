using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;
using Agilent.Analytical.WS7890.Client;

using GC7890Client;
using GC7890Driver.Properties;
using GC7890ConfigHelper;
using System.Diagnostics;

namespace GC7890Driver
{
    internal class InletDevice : CmDevice, IPressureControlDevice, IFlowControlDevice, IControlDevice
    {

#region private fields
        /// <summary>
        /// the device type
        /// [cmp hardware_request_handler]
        /// Type = "Front EEO Split/Splitless"
        /// </summary>
        protected IStringProperty m_Type;

        /// <summary>
        /// the temperature struct
        ///				[cmp hardware_request_handler]
        ///		Temperature <Struct>
        /// </summary>
        protected IStruct m_TempStruct;
        /// <summary>
        /// the temperature
        ///				[cmp hardware_request_handler]
        ///		Temperature.Value = 223.2°C
        /// </summary>
        protected CmDoubleSymbol m_TempVal;
        /// <summary>
        /// the nominal temperature
        ///				[cmp hardware_request_handler]
        ///		Temperature.Nominal = 250.0°C
        /// </summary>
        protected CmDoubleSymbol m_TempNom;
        /// <summary>
        /// the temperature ctrl
        /// Variable Symnbol 
        ///				[cmp hardware_request_handler]
        ///		Temperature Ctrl = "On" [cmp]
        /// </summary>
        protected CmOnOffSymbol m_TempCtrl;

        /// <summary>
        /// the pressure struct
        /// [cmp hardware_request_handler]
        ///		Pressure <Struct>
        /// </summary>
        protected IStruct m_PressStruct;
        /// <summary>
        /// the inlet pressure
        /// [cmp hardware_request_handler]
        ///		Pressure.Value = 101.2psi
        /// </summary>
        protected CmDoubleSymbol m_PressVal;
        /// <summary>
        /// the nominal inlet pressure
        /// [cmp hardware_request_handler]
        ///		Pressure.Nominal = 20.1psi
        /// </summary>
        protected CmDoubleSymbol m_PressNom;
        /// <summary>
        /// the inlet pressure control
        ///	[cmp hardware_request_handler]
        ///		PressCtrl = "On" [cmp]
        /// </summary>
        protected CmOnOffSymbol m_PressCtrl;

        /// <summary>
        /// the flow struct
        /// [cmp hardware_request_handler]
        ///		Flow <struct>
        /// </summary>
        protected IStruct m_FlowStruct;
        /// <summary>
        /// the inlet flow
        /// [cmp hardware_request_handler]
        ///		Flow.Value = 11.2 ml/min
        /// </summary>
        protected CmDoubleSymbol m_FlowVal;
        /// <summary>
        /// the nominal inlet flow
        /// [cmp hardware_request_handler]
        ///		Flow.Nominal = 20.3 ml/min
        /// </summary>
        protected CmDoubleSymbol m_FlowNom;

        /// <summary>
        /// the flow ctrl
        /// [cmp hardware_request_handler]
        ///		FlowCtrl = "On" [cmp]
        /// </summary>
        protected CmOnOffSymbol m_FlowCtrl;

        /// <summary>
        /// the septum purge flow
        /// [cmp hardware_request_handler]
        ///		SeptumPurgeFlow [cmp]
        /// </summary>
        protected CmDoubleSymbol m_SeptumPurgeFlow;
        /// <summary>
        /// the septum purge control
        /// [cmp hardware_request_handler]
        ///		SeptumPurgeCtrl = "On" [cmp]
        /// </summary>
        protected CmOnOffSymbol m_SeptumPurgeCtrl;

        /// <summary>
        /// the current gas type 
        /// </summary>
        protected CmIntSymbol m_GasType;

        /// <summary>
        /// the current type id
        /// </summary>
        protected CmIntSymbol m_TypeID;

        /// <summary>
        ///    Installed electronic pressure control state
        /// </summary>
        protected CmBoolSymbol m_EPCInstalled;

        /// <summary>
        ///    The inlet position (front/back)
        /// </summary>
        protected GC7890Client.InletPositionID m_PositionID;
        /// <summary>
        ///    The inlet position as integer
        /// </summary>
        protected int m_IntPos;
        /// <summary>
        ///    The inlet position as string 0/1
        /// </summary>
        protected string m_StrPos;
        /// <summary>
        ///    Connected column number as string
        /// </summary>
        protected string m_StrColumnPos;

        /// <summary>
        /// Connected Column Device
        /// </summary>
        protected ColumnDevice m_connectedColumn;
#endregion private fields

#region public Properties access to the protected variables in order to enable external change via reflection
        /// <summary>
        /// the nominal inlet pressure
        /// [cmp hardware_request_handler]
        ///		Pressure.Nominal = 20.1psi
        /// </summary>
        public CmDoubleSymbol PressNom
        {
            get
            {
                return this.m_PressNom;
            }
        }
        /// <summary>
        /// the inlet pressure control
        ///	[cmp hardware_request_handler]
        ///		PressCtrl = "On" [cmp]
        /// </summary>
        public CmOnOffSymbol PressCtrl
        {
            get
            {
                return this.m_PressCtrl;
            }
        }

        /// <summary>
        /// the nominal inlet flow
        /// [cmp hardware_request_handler]
        ///		Flow.Nominal = 20.3 ml/min
        /// </summary>
        public CmDoubleSymbol FlowNom
        {
            get
            {
                return this.m_FlowNom;
            }
        }
        /// <summary>
        /// the flow ctrl
        /// [cmp hardware_request_handler]
        ///		FlowCtrl = "On" [cmp]
        /// </summary>
        public CmOnOffSymbol FlowCtrl
        {
            get
            {
                return this.m_FlowCtrl;
            }
        }
#endregion public Properties access to the protected variables in order to enable external change via reflection

        #region IPressureControlDevice Members

#pragma warning disable 649
        public bool hasPressureControl
        {
            get { return true; }
        }
#pragma warning restore 649

        #endregion

        #region IFlowControlDevice Members

#pragma warning disable 649
        public bool hasFlowControl
        {
            get { return true; }
        }
#pragma warning restore 649

        #endregion

        #region CmDevice Members

        internal override TimebaseLocation InstalledOnTimebase
        {
            get { return this.Config.ExtendedConfiguration.InstalledOnInstrument; }
        }
        #endregion CmDevice Members

#region public IDevice creation methods
        /// <summary>
        /// creates a subclass of InletDevice for a give config item
        /// </summary>
        /// <param name="ddk">the DDK</param>
        /// <param name="InletCfg">the configuration item</param>
        /// <param name="DeviceMgr">the device manager</param>
        public static InletDevice CreateDevice(IDDK ddk, InletConfig InletCfg, DeviceManager DeviceMgr)
        {
            // check if the inlet is installed
            if (!InletCfg.ExtendedConfiguration.Installed)
            {
                // An inlet that is configured but not installed gets no device, so callers must
                // handle a null result.
                return null; // the Controller is configured but not installed
            }

            // Only "Front" and "Back" register a pneumatic connection; any other location creates
            // the device without adding one.
            switch (InletCfg.ExtendedConfiguration.Location)
            {
                case "Front":
                    Debug.Assert(DeviceMgr.AvailableInletConnections != null);
                    DeviceMgr.AvailableInletConnections.Add(PneumaticConnectionEnum.Front);
                    break;
                case "Back":
                    Debug.Assert(DeviceMgr.AvailableInletConnections != null);
                    DeviceMgr.AvailableInletConnections.Add(PneumaticConnectionEnum.Back);
                    break;
                default:
                    break;
            }
           

            // Create corresponding device
            DeviceTypeID idt = ((Standard2FixedConfig)(InletCfg.FixedConfiguration)).TypeID;
            // Type IDs without their own subclass fall back to the general inlet device.
            switch (idt)
            {
                case DeviceTypeID.InletCOC:
                    return new Inlet_COC_Device(ddk, InletCfg, DeviceMgr);

                case DeviceTypeID.InletSS_hp_p:
                case DeviceTypeID.InletSS_hp_i:
                case DeviceTypeID.InletSS_hp_p_FS:
                    return new Inlet_SS_Device(ddk, InletCfg, DeviceMgr);

                case DeviceTypeID.InletVI_agi_Smart1:
                    return new Inlet_VI_Device(ddk, InletCfg, DeviceMgr);

                case DeviceTypeID.InletPTV_g:
                    return new Inlet_PTV_Device(ddk, InletCfg, DeviceMgr);

                default:
                    return new Inlet_General_Device(ddk, InletCfg, DeviceMgr);
            }
        }
#endregion public IDevice creation methods

#region protected CmSymbol creation methods

        /// <summary>
        /// Constructor
        /// </summary>
        protected InletDevice(IDDK ddk, InletConfig InletCfg, DeviceManager DeviceMgr)
            : base(ddk, InletCfg, DeviceMgr)
        {
        }
        
        /// <summary>
        /// creates the symbols for a (virtual) device that can be sessentially different depending on its parent 
        /// instrument!
        /// </summary>
        /// <param name="ParentDevice">the instrument device that will be the parent for all net device defined in this method!</param>
        /// <returns></returns>
        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            // When the base call fails it has already reported the error, so this method returns
            // without creating any symbols.
            if(!base.CreateCmSymbols(ParentDevice))
            {
                // There has already been an open exception symbol, as base returns false 
                return false;
            }

            try
            {
                // create the inlet device (use itotal name for TopDevice because the name "Inlet" is already used for this virtual device to identify it in the hardware services!
                m_DdkDevicePointer = base.CreateDevice(
                    this.Config.ExtendedConfiguration.DeviceName,
                    InletResources.HID_INLET_DEVICE,
                    this.Config.ExtendedConfiguration.InstalledOnInstrument
                    );
                // The position strings are set after the device is created and before any symbol,
                // because every symbol path below embeds m_StrPos.
                SetOwner();

                m_PositionID = GC7890Converter.Get_InletPositionID_FromString(this.Config.ExtendedConfiguration.Location);
                m_StrPos = GC7890Converter.Get_InletPositionID(m_PositionID);
                m_IntPos = (int)m_PositionID;
                // Initalize the column as the front inlet will be the most common inlet
                m_StrColumnPos = "0";

                // Define the devices valid positions 
                IAttributeDefinition attributes = m_DdkDevicePointer as IAttributeDefinition;
                // The position enum is stored as a single char attribute, so its numeric value
                // must fit in a char.
                attributes.AddSmall(SymbolAttributes.DevicePositions, (char)m_PositionID);
                attributes.AddVoid(SymbolAttributes.InstrumentControl);                

                //////
                // creating symbols 
                CreateType();
                // create the temperature values 
                CreateTemp();
                // Each control symbol must exist before its nominal is attached to it, because the
                // attach call passes the control's callback.
                CreateTempCtrl();
                // add temperature callbacks
                m_TempNom.Attach(new DependendPropertyCallback(this.m_TempCtrl.OnPropertyCallback_OnOff), OnOffState.On);

                // creating Pressure symbols 
                CreatePress();
                CreatePressCtrl();
                // add pressure callbacks
                m_PressNom.Attach(new DependendPropertyCallback(this.m_PressCtrl.OnPropertyCallback_OnOff), OnOffState.On);

                // creating Flow symbols 
                CreateFlow();
                CreateFlowCtrl();
                // add flow callbacks
                m_FlowNom.Attach(new DependendPropertyCallback(this.m_FlowCtrl.OnPropertyCallback_OnOff), OnOffState.On);

                //creating symbols for Septum Purge
                CreateGasType();
                // The septum purge control is created before the purge flow because the flow's
                // callback attach below depends on it.
                CreateSeptumPurgeCtrl();
                CreateSeptumPurgeFlow();
                // add septum purge flow callbacks
                m_SeptumPurgeFlow.Attach(new DependendPropertyCallback(this.m_SeptumPurgeCtrl.OnPropertyCallback_OnOff), OnOffState.On);

                CreateTypeID();
                CreateEPCInstalled();
            }
            catch(Exception ex)
            {
                // Any failure during symbol creation is traced and reported as a false result
                // instead of being thrown to the caller.
                Trace.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// get the configuration object for this device
        /// </summary>
        internal GC7890ConfigHelper.InletConfig Config
        {
            get
            {
                return this.m_Config as GC7890ConfigHelper.InletConfig;
            }
        }

        /// <summary>
        /// Indicates wether this inlet supports temperature ramps
        /// </summary>
        /// <returns></returns>
        protected virtual bool SupportsTemperatureRamps()
        {
            // The base inlet reports no ramps, so temperature ramp syntax is enabled only in
            // subclasses that override NumberOfSupportedTemperatureRamps.
            return NumberOfSupportedTemperatureRamps() > 0;
        }

        /// <summary>
        /// Total number of supported ramps
        /// </summary>
        /// <returns></returns>
        protected virtual int NumberOfSupportedTemperatureRamps()
        {
            return 0;
        }
#endregion protected CmSymbol creation methods

#region status updates
        /// <summary>
        /// Gets configured min/max pressures and temperature limits from the control electronics
        /// </summary>
        internal override bool OnConnectionEstablished()
        {
            // The connection succeeds even when no column is found; RefreshFlowProperty reports
            // that case through an audit warning.
            RefreshFlowProperty();
            return true;
        }

        internal bool RefreshFlowProperty()
        {
            // The GC configuration is requested again before the column list is scanned, so each
            // refresh works on the current configuration.
            m_DeviceManager.StatusManager.GetGCConfig();

            string statusFlow = String.Empty;
            string dynamicText = String.Empty;
            string statusColumnFlow = String.Empty;
            int numCols = 0;

            foreach (ColumnDevice col in m_DeviceManager.ColumnDeviceList)
            {
                if (col.ConnectedInlet == this)
                {
                    m_connectedColumn = col;
                    m_StrColumnPos = col.m_ColumnIndex.ToString();

                    statusFlow = String.Format("GC_Method.GC.Column[{0}].Setpoints.Flow.InitialValue", m_StrColumnPos);
                    // Each matching column adds its own path plus a '#' separator, so with two
                    // columns the text holds two paths joined by '#'; the trailing '#' is trimmed
                    // after the loop.
                    dynamicText += String.Format("GC_Method.GC.Column[{0}].Setpoints.Flow.InitialValue#", m_StrColumnPos);

                    statusColumnFlow = String.Format("GC_Status.ColumnFlow[{0}]", m_StrColumnPos);

                    numCols++;
                }
            }


            // TrimEnd removes only trailing separators, so the '#' marks between several column
            // paths stay in place.
            dynamicText = dynamicText.TrimEnd(new Char[] { '#' });

            if (numCols > 0)
            {
                this.m_FlowNom.CustomizeSymbol(statusFlow, dynamicText);
                this.m_FlowNom.InvalidateOldValue();

                this.m_FlowVal.CustomizeSymbol(statusColumnFlow);
                this.m_FlowVal.InvalidateOldValue();

                if (numCols > 1)
                {
                    m_DdkDevicePointer.AuditMessage(
                        AuditLevel.Warning,
                        String.Format(InletResources.ERR_MULTIPLE_COLUMNS_CONNECTED, numCols));
                }
            }
            else
            {
                m_DdkDevicePointer.AuditMessage(
                    AuditLevel.Warning,
                    InletResources.ERR_COLUMN_NOT_FOUND);

                // With no connected column the flow symbols lose their bindings, their values are
                // set to null and m_connectedColumn is cleared, so the preflight checks treat flow
                // as not settable instead of using a stale column.
                m_FlowNom.ClearAllReflectionStrings();
                this.m_FlowNom.DoubleProperty.Update(null);
                this.m_FlowNom.InvalidateOldValue();

                m_FlowVal.ClearAllReflectionStrings();
                this.m_FlowVal.DoubleProperty.Update(null);
                this.m_FlowVal.InvalidateOldValue();

                m_connectedColumn = null;
            }

            // True only when at least one column is connected to this inlet.
            return  (numCols > 0);
        }
#endregion status updates

#region Compare Configurations
        /// <summary>
        /// compares the inlet configuration this device was created from with the actual
        /// inlet configuration in Config Helper created via GETGCCONFIG
        /// </summary>
        /// <param name="configManager">the GC config as returned by GETGCCONFIG</param>
        /// <returns>true if the device is still compatible with the model</returns>
        public override bool CompareConfig(ConfigManager configManager)
        {
            bool compatible = base.CompareConfig(configManager);
            // get the equivalent inlet config
            InletConfig inletConfig = configManager.GetInletConfig().Find(
                delegate(InletConfig config)
                {
                    // The matching installed inlet is found by location only; if several share a
                    // location, Find returns the first.
                    return (Config.ExtendedConfiguration.Location == config.ExtendedConfiguration.Location);
                });
            // A missing or uninstalled inlet at this location makes the device incompatible.
            if (inletConfig != null && inletConfig.ExtendedConfiguration.Installed)
            {
                // inlet is installed, compare parameters
                compatible &= GC7890Helper.ConfigCompareHelper.CheckModelName(
                    m_DdkDevicePointer,
                    this.Config.ExtendedConfiguration.TypeID,
                    inletConfig.ExtendedConfiguration.TypeID,
                    Resources.DEVICE);
                // A different maximum inject count makes the device incompatible, even when the
                // model name matches.
                if (this.Config.ExtendedConfiguration.MaxInjectCount != inletConfig.ExtendedConfiguration.MaxInjectCount)
                {
                    m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InletResources.ERR_INJECT_COUNT_DIFFER);
                    compatible = false;
                }
            }
            else
            {
                m_DdkDevicePointer.AuditMessage(AuditLevel.Error, Resources.ERR_DEVICE_NOT_INSTALLED);
                compatible = false;
            }
            return compatible;
        }

#endregion Compare Configurations

#region CmSymbol creation methods 
        /// <summary>
        /// creates the type symbol
        /// </summary>
        private void CreateType()
        {
            // the symbols Value has "Device.DeviceDescription" - as type and set it immediately
            String friendlyDeviceDescription = GC7890DeviceTypeIDHelper.GetFriendlyName((DeviceTypeID)Enum.Parse(typeof(DeviceTypeID), this.Config.ExtendedConfiguration.TypeID));

            // create the string property Type and set it immediately
            m_Type = RenmeVikProperties.CreateTypeProperty(m_DDK, m_DdkDevicePointer, InletResources.INLET);
            m_Type.Update(friendlyDeviceDescription);
        }
        /// <summary>
        /// creates the temperature symbols
        /// </summary>
        private void CreateTemp()
        {
            m_TempStruct = this.m_DdkDevicePointer.CreateStruct("Temperature", InletResources.HID_TEMP);

            ///////////////
            // the temperature value
            m_TempVal = new CmDoubleSymbol(
                m_DDK,
                m_TempStruct, StandardPropertyID.ValueProperty,
                "Value",
                InletResources.HID_TEMPVAL,
                Config.ExtendedConfiguration.MinTemperature,
                Config.ExtendedConfiguration.MaxTemperature,
                1,
                SymbolUnitTemperature,
                null,
                null,
                m_DeviceManager.GetInstrumentMap(this.Config.ExtendedConfiguration.InstalledOnInstrument)
                );
            // The "Inlet[n]" paths use m_StrPos, which comes from the configured location.
            this.m_TempVal.CustomizeSymbol("GC_Status.Inlet[" + m_StrPos + "].Thermal.Actual");

            ///////
            // the nominal temperature
            m_TempNom = new CmDoubleSymbol(
                m_DDK,
                m_TempStruct, StandardPropertyID.NominalProperty,
                "Nominal",
                InletResources.HID_TEMPNOM,
                Config.ExtendedConfiguration.MinTemperature,
                Config.ExtendedConfiguration.MaxTemperature,
                1,
                SymbolUnitTemperature,
                null,
                null,
                m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
                );
            this.m_TempNom.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Temperature.InitialValue",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Temperature.InitialValue");
            this.m_TempNom.CustomizeSymbol(true);

            if (SupportsTemperatureRamps())
            {
                m_TempNom.DoubleProperty.RampSyntax = true;
                ((IAttributeDefinition)m_TempNom.DoubleProperty).AddVoid(SymbolAttributes.InstrumentControl);
                // Ramp handling is limited by the configured maximum temperature rate.
                m_TempNom.InitializeRampHandling(m_TempNom.DoubleProperty, Config.ExtendedConfiguration.MaxTemperatureRate, 3, 1, 3);
                m_TempNom.CustomizeRamp(String.Format("GC_Method.GC.Inlet[{0}].Setpoints.Temperature", m_StrPos));
            }

            // create default properties and initial update
            m_TempStruct.DefaultGetProperty = this.m_TempVal.DoubleProperty;
            m_TempStruct.DefaultSetProperty = this.m_TempNom.DoubleProperty;

            // start with room temperature
            this.m_TempVal.InitialUpdate(20.0);
            // Both values start at 20.0 until the first status update arrives.
            this.m_TempNom.InitialUpdate(20.0);
        }

        /// <summary>
        /// creates the temperature ctrl symbols
        /// </summary>
        private void CreateTempCtrl()
        {
            m_TempCtrl = new CmOnOffSymbol(
                m_DDK,
                m_DdkDevicePointer,
                "TempCtrl",
                InletResources.HID_TEMPCTRL
                );
            this.m_TempCtrl.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Temperature.State",true);
            // The TempCtrl state is bound a second time with a null first argument, giving it a
            // separate binding for the same state path.
            this.m_TempCtrl.CustomizeSymbol(null, "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Temperature.State");
            this.m_TempCtrl.InitialUpdate(0);
        }

        /// <summary>
        /// creates the HME pressure symbols
        /// </summary>
        private void CreatePress()
        {
            m_PressStruct = this.m_DdkDevicePointer.CreateStruct("Pressure", InletResources.HID_PRESS);

            ///////////////
            // the inlet pressure value
            m_PressVal = new CmDoubleSymbol(
                m_DDK,
                m_PressStruct, StandardPropertyID.ValueProperty,
                "Value",
                InletResources.HID_PRESSVAL,
                Config.ExtendedConfiguration.MinPressure,
                Config.ExtendedConfiguration.MaxPressure,
                4,
                SymbolUnitPressure,
                null,
                null,
                m_DeviceManager.GetInstrumentMap(this.Config.ExtendedConfiguration.InstalledOnInstrument)
                );
            this.m_PressVal.CustomizeSymbol("GC_Status.Inlet[" + m_StrPos + "].EPC.PressureActual");

            ///////
            // the inlet nominal pressure
            m_PressNom = new CmDoubleSymbol(
                m_DDK,
                m_PressStruct, StandardPropertyID.NominalProperty,
                "Nominal",
                InletResources.HID_PRESSNOM,
                Config.ExtendedConfiguration.MinPressure,
                Config.ExtendedConfiguration.MaxPressure,
                4,
                SymbolUnitPressure,
                null,null,
                m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
                );
            this.m_PressNom.CustomizeSymbol(
                String.Format("GC_Method.GC.Inlet[{0}].Setpoints.Pressure.InitialValue", m_StrPos),     
                String.Format("GC_Method.GC.Inlet[{0}].Setpoints.Pressure.InitialValue", m_StrPos));
            this.m_PressNom.CustomizeSymbol(true);

            // Pressure setpoints given at a retention time after zero in a sample run get a
            // warning, not an error, so the method can still run.
            this.m_PressNom.DoubleProperty.OnPreflightSetProperty+=new SetPropertyEventHandler(OnPreflightSetPropPress);

            // create default properties and initial update
            m_PressStruct.DefaultGetProperty = this.m_PressVal.DoubleProperty;
            m_PressStruct.DefaultSetProperty = this.m_PressNom.DoubleProperty;

            // start at atmospheric pressure
            this.m_PressVal.InitialUpdate(0.0);
            // start at zero inlet pressure
            this.m_PressNom.InitialUpdate(0.0);
        }
       /// <summary>
       /// Checks for pressure ramping actions
       /// As we have a single channel pressure control, it does not make sense to use pressure ramps.
       /// </summary>
       /// <param name="args"></param>
        void OnPreflightSetPropPress(SetPropertyEventArgs args)
        {
            // Only sample runs are checked, and only the Minutes component of the retention time
            // is tested.
            if (args.RunContext.IsSample &&  args.RetentionTime.Minutes > 0)
            {
                m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, InletResources.ERR_NO_INLET_PRESSURE_RAMP);
            }
        }

        /// <summary>
        /// creates the inlet pressure ctrl symbols
        /// </summary>
        private void CreatePressCtrl()
        {
            m_PressCtrl = new CmOnOffSymbol(
                m_DDK,
                m_DdkDevicePointer,
                "PressCtrl",
                InletResources.HID_PRESSCTRL
                );

            // Pressure and flow control share the same TotalFlowState path, so switching one also
            // switches the other on the instrument.
            this.m_PressCtrl.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.TotalFlowState",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.TotalFlowState");
            this.m_PressCtrl.CustomizeSymbol(true);
            this.m_PressCtrl.InitialUpdate(0);
        }

        /// <summary>
        /// creates the HME flow symbols
        /// </summary>
        private void CreateFlow()
        {
            m_FlowStruct = this.m_DdkDevicePointer.CreateStruct("Flow", InletResources.HID_FLOW);

            ///////////////
            // the value
            m_FlowVal = new CmDoubleSymbol(
                m_DDK,
                m_FlowStruct, StandardPropertyID.ValueProperty,
                "Value",
                InletResources.HID_FLOWVAL,
                Config.ExtendedConfiguration.MinFlow,
                Config.ExtendedConfiguration.MaxFlow,
                3,
                SymbolUnitFlow,
                null,
                null,
                m_DeviceManager.GetInstrumentMap(this.Config.ExtendedConfiguration.InstalledOnInstrument)
                );

            ///////
            // the nominal flow
            m_FlowNom = new CmDoubleSymbol(
                m_DDK,
                m_FlowStruct, StandardPropertyID.NominalProperty,
                "Nominal",
                InletResources.HID_FLOWNOM,
                Config.ExtendedConfiguration.MinFlow,
                Config.ExtendedConfiguration.MaxFlow,
                3,
                SymbolUnitFlow,
                null, null,
                m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
                );
            // The flow nominal and value get their instrument paths later in RefreshFlowProperty,
            // because those paths depend on the connected column index.
            m_FlowNom.CustomizeSymbol(true);

            this.m_FlowNom.DoubleProperty.OnPreflightSetProperty+= new SetPropertyEventHandler(OnPreflightSetPropFlow);

            // create default properties and initial update
            m_FlowStruct.DefaultGetProperty = m_FlowVal.DoubleProperty;
            m_FlowStruct.DefaultSetProperty = m_FlowNom.DoubleProperty;

            // start with zero
            m_FlowVal.InitialUpdate(0.0);
            // start at zero
            m_FlowNom.InitialUpdate(0.0);
        }

        /// <summary>
        /// Checks for flow ramping actions
        /// As we have a single channel flow control, it does not make sense to use flow ramps.
        /// </summary>
        /// <param name="args"></param>
        void OnPreflightSetPropFlow(SetPropertyEventArgs args)
        {
            // This check works like the pressure one: only sample runs and the Minutes component
            // of the retention time.
            if (args.RunContext.IsSample && args.RetentionTime.Minutes > 0)
            {
                m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, InletResources.ERR_NO_INLET_FLOW_RAMP);
            }
        }

        /// <summary>
        /// Creates the inlet flow ctrl symbols
        /// </summary>
        private void CreateFlowCtrl()
        {
            m_FlowCtrl = new CmOnOffSymbol(
                m_DDK,
                m_DdkDevicePointer,
                "FlowCtrl",
                InletResources.HID_FLOWCTRL
                );
            
            this.m_FlowCtrl.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.TotalFlowState",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.TotalFlowState");
            this.m_FlowCtrl.CustomizeSymbol(true);
            this.m_FlowCtrl.InitialUpdate(0);
        }

        /// <summary>
        /// Creates the septum purge flow symbols
        /// </summary>
        private void CreateSeptumPurgeFlow()
        {
            m_SeptumPurgeFlow = new CmDoubleSymbol(
                m_DDK,
                m_DdkDevicePointer,
                null,
                "SeptumPurgeFlow",
                InletResources.HID_SEPTUMPURGEFLOW,
                Config.ExtendedConfiguration.MinSeptumPurgeFlow,
                Config.ExtendedConfiguration.MaxSeptumPurgeFlow,
                2,
                SymbolUnitFlow,
                null,
                null,
                m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
                );
            m_SeptumPurgeFlow.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.SeptumPurgeFlow",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.SeptumPurgeFlow");
            m_SeptumPurgeFlow.CustomizeSymbol(true);


            // The purge flow is marked as an event symbol keyed to the inlet position, so
            // int.Parse needs m_StrPos to hold a numeric string.
            m_SeptumPurgeFlow.SemanticType = BaseCmSymbol.semanticType.EVENT;
            m_SeptumPurgeFlow.SetEventInformation(EventType.SeptumPurgeFlow, int.Parse(m_StrPos));

            m_SeptumPurgeFlow.InitialUpdate(0);
        }

        /// <summary>
        /// Creates the septum purge flow control symbols
        /// </summary>
        private void CreateSeptumPurgeCtrl()
        {
            m_SeptumPurgeCtrl = new CmOnOffSymbol(
                m_DDK,
                m_DdkDevicePointer,
                "SeptumPurgeCtrl",
                InletResources.HID_SEPTUMPURGECTRL
                );
            m_SeptumPurgeCtrl.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.SeptumPurgeState",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.SeptumPurgeState");
            m_SeptumPurgeCtrl.CustomizeSymbol(true);
            m_SeptumPurgeCtrl.InitialUpdate(0);
        }

        /// <summary>
        /// creates the gas type symbol
        /// </summary>
        private void CreateGasType()
        {
            
            List<GasID> gasTypeList =  GetGasTypeList((DeviceTypeID)Enum.Parse(typeof(DeviceTypeID), this.Config.ExtendedConfiguration.TypeID));

            m_GasType = new CmGasTypeSymbol(m_DDK,
                m_DdkDevicePointer,
                null,
                "GasType",
                InletResources.HID_GASTYPE,
                gasTypeList
                );

            // The gas type is read from the effective configuration and written to the
            // configuration variable, not to the method.
            m_GasType.CustomizeSymbol("EffectiveConfiguration.Variable.Inlet[" + m_StrPos + "].Gas","GC_Config.Variable.Inlet[" + m_StrPos + "].Gas");
            m_GasType.CustomizeSymbol(true);
            // Argon is the starting value, and it is included in the allowed list for every device
            // type handled below.
            m_GasType.InitialUpdate((int) GasID.Argon);
        }
        /// <summary>
        /// returns a list of gas types that are valid for a specified inlet device type
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>

        private List<GasID> GetGasTypeList(DeviceTypeID device)
        {
            List<GasID> gastypelist = new List<GasID>();
            switch (device)
            {
                // Split/splitless, cool on-column and PTV inlets share one gas list.
                case DeviceTypeID.InletSS_hp_p: // fall through
                case DeviceTypeID.InletSS_hp_i: // fall through
                case DeviceTypeID.InletSS_hp_p_FS: // fall through
                case DeviceTypeID.InletCOC: // fall through
                case DeviceTypeID.InletPTV_g:
                    gastypelist.Add(GasID.Nitrogen);
                    gastypelist.Add(GasID.Air);
                    gastypelist.Add(GasID.Argon);
                    gastypelist.Add(GasID.CarbonDioxide);
                    break;
                // This inlet type allows only nitrogen and air.
                case DeviceTypeID.InletVI_agi_Smart1:
                    gastypelist.Add(GasID.Nitrogen);
                    gastypelist.Add(GasID.Air);
                    break;
                // Other types accept every gas, including NotApplicable.
                default:
                    gastypelist.Add(GasID.Helium);
                    gastypelist.Add(GasID.Hydrogen);
                    gastypelist.Add(GasID.CarbonDioxide);
                    gastypelist.Add(GasID.Air);
                    gastypelist.Add(GasID.Nitrogen);
                    gastypelist.Add(GasID.Argon);
                    gastypelist.Add(GasID.NotApplicable);
                    break;
            }    
            return gastypelist;
        }
        /// <summary>
        /// creates the typeID Symbol
        /// </summary>
        private void CreateTypeID()
        {
            Array typeArray = Enum.GetValues(typeof(InletType));
            // The range uses the first and last enum values in the order GetValues returns them,
            // so these bounds are correct only when InletType values are sorted and contiguous.
            int start = Convert.ToInt32(typeArray.GetValue(0));
            int stop = Convert.ToInt32(typeArray.GetValue(typeArray.Length - 1));

            string[] names_type_enum = typeof(InletType).GetEnumNames();

            // create the typeid
            m_TypeID = new CmIntSymbol(m_DDK,
                m_DdkDevicePointer,
                null,
                "TypeId",
                InletResources.HID_TYPEID,
                start, stop,
                string.Empty,
                names_type_enum,
                typeArray);
            // Changes to TypeId and EPCInstalled are not written to the audit trail.
            m_TypeID.CustomizeSymbol(AuditLevel.Ignore);
        }

        /// <summary>
        /// creates the EPC installed symbol
        /// </summary>
        private void CreateEPCInstalled()
        {
            // create the EPCInstalled
            // the value returned is in fact a boolean
            m_EPCInstalled = new CmBoolSymbol(m_DDK,
                m_DdkDevicePointer,
                null,
                "EPCInstalled",
                InletResources.HID_EPCINSTALLED,
                typeof(Bool));
            m_EPCInstalled.CustomizeSymbol(AuditLevel.Ignore);
            // The bool is passed as its integer form, so true becomes 1.
            m_EPCInstalled.InitialUpdate(Convert.ToInt32(true));
        }
#endregion CmSymbol creation methods

#region Preflights
        /// <summary>
        /// Surveys usage of Nominal symbols across the run context. All attempts to ramp them
        /// in a method, or to set them inappropriately, will be reported.
        /// </summary>
        /// <param name="pgmContext">Program context.</param>
        public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndSemanticCheck(pgmContext);
            // Each setpoint is checked against its own on/off control.
            Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext, m_TempCtrl.IntProperty, m_TempNom.DoubleProperty);
            Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext, m_PressCtrl.IntProperty, m_PressNom.DoubleProperty);
            Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext, m_FlowCtrl.IntProperty, m_FlowNom.DoubleProperty);
            Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext, m_SeptumPurgeCtrl.IntProperty, m_SeptumPurgeFlow.DoubleProperty);
        }

        /// <summary>
        /// Reports points in method in which control of a property is turned off. The instrument will take
        /// whatever action it is instructed to, when reaching such a point in a method.
        /// </summary>
        /// <param name="pgmContext">Program context.</param>
        public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndReadyCheck(pgmContext);
            // The gas type can be changed only in manual mode, never from within a method.
            Preflighting.OnlySettableInManualMode(m_DdkDevicePointer, pgmContext, m_GasType.IntProperty);
            CheckFlow(pgmContext);
            CheckExclusiveFlowAndPressureUse(pgmContext);
            CheckExclusiveFlowCtrlAndPressureCtrlUse(pgmContext);
            // These checks run only when a column is connected, and they relate the inlet
            // pneumatics to the oven temperature settings.
            if(m_connectedColumn != null)
            {
                Preflighting.ProtectColumnContrains(m_DdkDevicePointer, pgmContext, m_PressCtrl.IntProperty, m_DeviceManager.OvenDevice.TempCtrl.IntProperty, m_DeviceManager.OvenDevice.TempNom.DoubleProperty);
                Preflighting.ProtectColumnContrains(m_DdkDevicePointer, pgmContext, m_PressNom.DoubleProperty, m_DeviceManager.OvenDevice.TempCtrl.IntProperty, m_DeviceManager.OvenDevice.TempNom.DoubleProperty);
                Preflighting.ProtectColumnContrains(m_DdkDevicePointer, pgmContext, m_FlowCtrl.IntProperty, m_DeviceManager.OvenDevice.TempCtrl.IntProperty, m_DeviceManager.OvenDevice.TempNom.DoubleProperty);
                Preflighting.ProtectColumnContrains(m_DdkDevicePointer, pgmContext, m_FlowNom.DoubleProperty, m_DeviceManager.OvenDevice.TempCtrl.IntProperty, m_DeviceManager.OvenDevice.TempNom.DoubleProperty);
            }   
        }
        /// <summary>
        /// Checks correct inlet flow setting
        /// </summary>
        /// <param name="pgmContext">Program context.</param>
        protected void CheckFlow(PreflightEventArgs pgmContext)
        {
            // A flow setpoint needs a connected column with a defined geometry; otherwise the
            // method gets an error.
            if (Preflighting.IsUsed((pgmContext.RunContext), m_FlowNom.DoubleProperty))
            {
                if (m_connectedColumn != null)
                {
                    // Test if column is defined
                    if (!m_connectedColumn.IsColumnDefinded())
                    {
                        this.AuditMessage(AuditLevel.Error, String.Format(Resources.ERR_UNDEFINED_COLUMN, 
                                                                        Preflighting.BuildQualifiedSymbolName(m_FlowNom.DoubleProperty,this.DdkDevicePointer),
                                                                        m_connectedColumn.DdkDevicePointer.Name));
                    }
                }
                else
                {
                    this.AuditMessage(AuditLevel.Error, String.Format(InletResources.ERR_FLOW_NOT_SETTABLE, 
                                                                        Preflighting.BuildQualifiedSymbolName(m_FlowNom.DoubleProperty,m_DdkDevicePointer)));
                }
            }
        }
        /// <summary>
        /// Checks correct useage of the flow and pressure properties
        /// </summary>
        /// <param name="pgmContext">Program context.</param>
        private void CheckExclusiveFlowAndPressureUse(PreflightEventArgs pgmContext)
        {
            // The control pressure or flow via hardware, and do not allow
            // attempts to do this at two different points at the same time in the method.
            if (m_connectedColumn == null) // If the column exists, the pressure and flow can be used
            {
                // Without a column, flow and pressure nominals may not both be set at the same
                // point in a method.
                List<IProperty> exclusiveControlledSetpoints = new List<IProperty>();
                exclusiveControlledSetpoints.Add(m_FlowNom.DoubleProperty);
                exclusiveControlledSetpoints.Add(m_PressNom.DoubleProperty);
                Preflighting.ExclusiveSetpointConstraint(this.DdkDevicePointer, pgmContext, exclusiveControlledSetpoints);                
            }
        }

        /// <summary>
        /// Checks correct useage of the flow and pressure control properties
        /// </summary>
        /// <param name="pgmContext">Program context.</param>
        private void CheckExclusiveFlowCtrlAndPressureCtrlUse(PreflightEventArgs pgmContext)
        {
            // The control pressure or flow via hardware, and do not allow
            // attempts to do this at two different points at the same time in the method.
            if (m_connectedColumn == null) // If the column exists, the pressure and flow can be used
            {
                // The same rule applies to the flow and pressure controls when no column is
                // connected.
                List<IProperty> exclusiveControlledSetpoints = new List<IProperty>();
                exclusiveControlledSetpoints.Add(m_FlowCtrl.IntProperty);
                exclusiveControlledSetpoints.Add(m_PressCtrl.IntProperty);
                Preflighting.ExclusiveSetpointConstraint(this.DdkDevicePointer, pgmContext, exclusiveControlledSetpoints);
            }
        }

        /// <summary>
        /// Required for oven temperature compensation.
        /// </summary>
        public bool FlowOrPressureAreSet(PreflightEventArgs pgmContext)
        {
            // True if any pressure or flow property, control or nominal, is used anywhere in the
            // run.
            return Preflighting.IsUsed(pgmContext.RunContext, m_PressCtrl.IntProperty) ||
                   Preflighting.IsUsed(pgmContext.RunContext, m_PressNom.DoubleProperty) ||
                   Preflighting.IsUsed(pgmContext.RunContext, m_FlowCtrl.IntProperty) ||
                   Preflighting.IsUsed(pgmContext.RunContext, m_FlowNom.DoubleProperty);
        }
#endregion Preflights
    } // class InletDevice
}//namespace GC7890Driver
