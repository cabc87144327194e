using System;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using System.Diagnostics;
using GC7890Helper;
using Agilent.Analytical.WS7890.Client;
using GC7890ConfigHelper;
using GC7890Communication;

namespace GC7890Driver
{
    internal class Detector_General_Device : DetectorDevice
    {
        public Detector_General_Device(IDDK ddk, DetectorConfig DetectorCfg
            , ChannelInfoConfig[] ChannelInfoConfigList, DeviceManager DeviceMgr, string signalSinkIP)
            : base(ddk, DetectorCfg, ChannelInfoConfigList, DeviceMgr,signalSinkIP)
        {
        }

        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            // Base symbols must exist before the unknown detector warning is audited; a failure in
            // the base stops here.
            if (!base.CreateCmSymbols(ParentDevice))
            {
                return false;
            }

            try
            {
                // Each detector of this generic kind logs a warning at symbol creation, as the
                // detector model is not specifically supported.
                m_DdkDevicePointer.AuditMessage(AuditLevel.Message, Properties.DetectorResources.WARN_UNKNOWN_DETECTOR);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
            return true;
        }
    }

    internal class OvenDevice : CmDevice
    {
        private IStruct m_TempStruct;
        private CmDoubleSymbol m_TempVal;
        private CmDoubleSymbol m_TempNom;
        private CmDoubleSymbol m_UpperLimit;
        private CmOnOffSymbol m_TempCtrl;
        private CmDoubleSymbol m_EquilTime;

        private CmOnOffSymbol m_Cryo;
        private CmOnOffSymbol m_QuickCool;
        private CmDoubleSymbol m_CryoTimeout;
        private CmOnOffSymbol m_CryoTimeoutOn;
        private CmOnOffSymbol m_CryoFault;


        #region property


        /// <summary>
        /// Reads the instrument location from the extended configuration; the cast requires that
        /// configuration to be an ExtendedConfig.
        /// </summary>
        internal override GC7890Client.TimebaseLocation InstalledOnTimebase
        {
            get
            {
                return this.Config.ExtendedConfiguration.InstalledOnInstrument;
            }
        }

        /// <summary>
        /// oven nominal value
        /// </summary>
        internal CmDoubleSymbol TempNom
        {
            get
            {
                return this.m_TempNom;
            }
        }

        /// <summary>
        /// oven control state
        /// </summary>
        internal CmOnOffSymbol TempCtrl
        {
            get
            {
                return this.m_TempCtrl;
            }
        }

        #endregion property


        #region static function
        public static OvenDevice CreateDevice(IDDK ddk, OvenConfig OvenCfg, DeviceManager DeviceMgr)
        {            
            // Returns null for an oven that is not installed; callers have to handle a missing
            // oven device.
            if (!OvenCfg.ExtendedConfiguration.Installed)
            {
                return null;
            }
            return new OvenDevice(ddk, OvenCfg, DeviceMgr);
        }
        #endregion staitc function

        #region initialization
        protected OvenDevice(IDDK ddk, OvenConfig OvenCfg, DeviceManager DeviceMgr)
            : base(ddk, OvenCfg, DeviceMgr)
        {
        }


        /** @if DDKDoc    **/
        /// 
        /// Called by the base class in OnInitialize, if there is no error, the virtual device 
        /// has already been created as child of the driver. The device should now create all the
        /// symbols that are not created by the base class.
        /// 
        /// @param       ParentDevice  The device that was created in OnInitialize and that should be used as parent.
        /// 
        /// @noexport /** @endif **/
        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            try
            {
                // All Create methods below use this pointer as the parent, so it must be set
                // before any of them run.
                m_DdkDevicePointer = ParentDevice;
                
                // create symbole Devices.GC.Oven
                (m_DdkDevicePointer as Mivotor.Chromeleon.Symbols.Extensions.IAttributeDefinition).AddVoid(AttributeFlags.LabSolutionsOnly);

                // 1. Create struct symbol "Temperature"
                // 2. Create attribute for Temperature "Value"
                // 3. Create attribute for Temperature "Nominal"
                // 4. Create attribute for Temperature "UpperLimit"
                CreateTemp();

                // Create attribute for m_DdkDevicePointer
                // 1. Create attribute for parent "TempCtrl"
                CreateTempCtrl();


                // Define the dependend property and set the pointer for the extension method, so that the 
                // symbol can calc the visibility or not.
                this.m_TempNom.Attach(new DependendPropertyCallback(this.m_TempCtrl.OnPropertyCallback_OnOff),
                    (int)Agilent.Analytical.WS7890.Client.OnOffState.On);

                // Create Attribute for root device m_DdkDevicePointer
                // 1. Create attribute for parent "EquilTime"
                CreateEquilTime();

                // Cryo symbols exist only when the configured cryo type is not "NONE"; the
                // comparison is case sensitive, so any other spelling creates them.
                if (this.Config.ExtendedConfiguration.CryoType != "NONE")
                {
                    CreateCryo();
                    CreateQuickCool();
                    CreateCryoTimeout();
                    CreateCryoTimeoutOn();
                    CreateCryoFault();
                }

                // Must run after every Create call, because it reads the DoubleProperty and
                // IntProperty of each symbol created above.
                CollectSharableSymbols();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }

            return true;
        }
        #endregion initialization

        /** @if DDKDoc    **/
        ///
        /// Called for each device which is part of a driver configuration that is about to be executed.
        /// If the run is not manual and the program holds no ramp for the oven temperature, the initial
        /// hold time of the oven temperature is set to the total program time.
        /// 
        /// @param    Data    the preflight data which provides access to the run context and the GC method.
        /// 
        /// @noexport /** @endif **/
        internal override void PrepareMethod(PreflightData Data)
        {
            // Manual runs keep the method's initial hold time untouched; only scripted runs are
            // adjusted here.
            if (!Data.PreflightEventArguments.RunContext.IsManual)
            {
                // 1. Check has temperature program step in method
                // yes, don't replace oven initialize hold time
                bool hasFoundTemperatureRamp = false;
                IRampStep oven1Stp;
                foreach (IProgramStep curItem in Data.PreflightEventArguments.RunContext.ProgramSteps)
                {
                    oven1Stp = curItem as IRampStep;
                    // A ramp counts only when its start value targets the oven's Nominal property;
                    // ramps on other properties do not stop the hold time replacement.
                    if (oven1Stp != null && oven1Stp.StartValue.Property == m_TempNom.DoubleProperty)
                    {
                        hasFoundTemperatureRamp = true;
                        break;
                    }
                }

                // 2. Replace temp initialize with total method time
                if (!hasFoundTemperatureRamp)
                {
                    Double val = Data.PreflightEventArguments.RunContext.ProgramTime.Minutes;
                    // A zero or negative program time is replaced by 0.0001 min so the initial
                    // hold is always positive; e.g. a 12.5 min program gives a 12.5 min hold, a 0
                    // min program gives 0.0001.
                    Data.GC_Method.GC.Oven.Setpoints.Temperature.InitialHoldTime = val > 0 ? val : 0.0001;
                }
            }
        }

        public override bool CompareConfig(ConfigManager configManager)
        {
            bool res = base.CompareConfig(configManager);

            OvenConfig ovenCfg = configManager.GetOvenConfig();
            // A missing oven configuration or one marked not installed fails the comparison with
            // an error audit, whatever the base result was.
            if (ovenCfg != null && ovenCfg.ExtendedConfiguration.Installed)
            {
                // The base result is combined with && after the call, so the cryo check always
                // runs and audits even when the base comparison already failed.
                res = ConfigCompareHelper.CheckModelName(m_DdkDevicePointer, this.Config.ExtendedConfiguration.CryoType
                    , ovenCfg.ExtendedConfiguration.CryoType, Properties.OvenResources.CRYO) && res;
            }
            else //not installed, discard
            {
                m_DdkDevicePointer.AuditMessage(AuditLevel.Error, Properties.Resources.ERR_DEVICE_NOT_INSTALLED);
                res = false;
            }

            return res;
        }

        private void CreateTemp()
        {            
            // Create structure
            m_TempStruct = m_DdkDevicePointer.CreateStruct("Temperature", Properties.OvenResources.HID_TEMP);

            // create symbol Temperature/Value
            m_TempVal = new CmDoubleSymbol(this.m_DDK, this.m_TempStruct, StandardPropertyID.IsController, "Value", Properties.OvenResources.HID_TEMPVAL, this.Config.ExtendedConfiguration.MinTemperature, this.Config.ExtendedConfiguration.MaxTemperature, 1, this.SymbolUnitTemperature, null, null, this.m_DeviceManager.GetInstrumentMap(this.Config.ExtendedConfiguration.InstalledOnInstrument));
            this.m_TempVal.CustomizeSymbol("GC_Status.Oven.Actual");
			
            // create symbol Temperature/Nominal
            m_TempNom = new CmDoubleSymbol(this.m_DDK, this.m_TempStruct, StandardPropertyID.SetPoint, "Nominal", Properties.OvenResources.HID_TEMPNOM, this.Config.ExtendedConfiguration.MinTemperature, this.Config.ExtendedConfiguration.MaxTemperature, 1, this.SymbolUnitTemperature, null, null, this.m_DeviceManager.GetInstrumentMap(this.Config.ExtendedConfiguration.InstalledOnInstrument));
            this.m_TempNom.CustomizeSymbol("GC_Method.GC.Oven.Setpoints.Temperature.InitialValue"
                , "GC_Method.GC.Oven.Setpoints.Temperature.InitialValue");
            this.m_TempNom.CustomizeSymbol(true);

            // create symbol Temperature/UpperLimit
            m_UpperLimit = new CmDoubleSymbol(this.m_DDK, this.m_TempStruct, StandardPropertyID.GcHeatLimit, "UpperLimit", Properties.OvenResources.HID_TEMPUPPERLIMIT, this.Config.ExtendedConfiguration.MinTemperature, this.Config.ExtendedConfiguration.MaxTemperature, 1, this.SymbolUnitTemperature, null, null, this.m_DeviceManager.GetInstrumentMap(this.Config.ExtendedConfiguration.InstalledOnInstrument));
            this.m_UpperLimit.CustomizeSymbol("EffectiveConfiguration.Variable.Oven.MaximumTemperature"
                , "GC_Config.Variable.Oven.MaximumTemperature");
            this.m_UpperLimit.CustomizeSymbol(true);

            // Define the dependent property. The ramp attribute depends on that Nominal Property will be later be created and assigned to a struct.         
            m_TempNom.DoubleProperty.RampSyntax = true;

            (this.m_TempStruct as Mivotor.Chromeleon.Symbols.Extensions.IAttributeDefinition).AddVoid(AttributeFlags.LabSolutionsOnly);

            // Ramp handling needs RampSyntax set on the Nominal property first, and is set up
            // before the struct default properties are assigned.
            this.m_TempNom.InitializeRampHandling(m_TempNom.DoubleProperty, this.Config.ExtendedConfiguration.MaxTemperatureRate, 20, 1, 3);
            this.m_TempNom.CustomizeRamp("GC_Method.GC.Oven.Setpoints.Temperature");
            

            // Setup struct's default property, which is used for instcom and fast access
            this.m_TempStruct.DefaultGetProperty = this.m_TempVal.DoubleProperty;
            // Reads go to the actual Value and writes go to Nominal, so setting the struct
            // directly changes the setpoint, not the reading.
            this.m_TempStruct.DefaultSetProperty = this.m_TempNom.DoubleProperty;

            // Both start at 20.0 until the instrument reports real values; UpperLimit starts at
            // the configured maximum temperature.
            this.m_TempVal.InitialUpdate(20.0);
            this.m_TempNom.InitialUpdate(20.0);
            this.m_UpperLimit.InitialUpdate(this.Config.ExtendedConfiguration.MaxTemperature);
        }

        private void CreateTempCtrl()
        {
            // Create boolean symbol TempCtrl
            this.m_TempCtrl = new CmOnOffSymbol(this.m_DDK, this.m_DdkDevicePointer, "TempCtrl", Properties.OvenResources.HID_TEMPCTRL);
            // TempCtrl is read from the method State field; the second call sets only the write
            // path, keeping the read path above.
            this.m_TempCtrl.CustomizeSymbol("GC_Method.GC.Oven.Setpoints.Temperature.State", true);
            this.m_TempCtrl.CustomizeSymbol(null, "GC_Method.GC.Oven.Setpoints.Temperature.State");

            this.m_TempCtrl.InitialUpdate(0);
        }

        private void CreateEquilTime()
        {
            // Equilibration time uses two decimals in minutes and is limited by the configured
            // minimum and maximum.
            this.m_EquilTime = new CmDoubleSymbol(this.m_DDK, this.m_DdkDevicePointer, null, "EquilibrationTime", Properties.OvenResources.HID_EQUILTIME, this.Config.ExtendedConfiguration.MinEquilibrationTime, this.Config.ExtendedConfiguration.MaxEquilibrationTime, 2, "min", null, null, this.m_DeviceManager.GetInstrumentMap(this.Config.ExtendedConfiguration.InstalledOnInstrument));
            this.m_EquilTime.CustomizeSymbol("GC_Method.GC.Oven.Setpoints.EquilibrationTime"
                , "GC_Method.GC.Oven.Setpoints.EquilibrationTime");
            this.m_EquilTime.CustomizeSymbol(true);
            this.m_EquilTime.InitialUpdate(0.0);
        }

        private void CreateCryo()
        {
            m_Cryo = new CmOnOffSymbol(m_DDK, m_DdkDevicePointer, "Cryo", Properties.OvenResources.HID_CRYO);
            m_Cryo.CustomizeSymbol("GC_Method.GC.Oven.Setpoints.UseCryo", "GC_Method.GC.Oven.Setpoints.UseCryo");
            m_Cryo.CustomizeSymbol(true);

            m_Cryo.InitialUpdate(0);
        }

        private void CreateQuickCool()
        {
            this.m_QuickCool = new CmOnOffSymbol(this.m_DDK, this.m_DdkDevicePointer, "QuickCool", Properties.OvenResources.HID_QUICKCOOL);
            this.m_QuickCool.CustomizeSymbol("GC_Method.GC.Oven.Setpoints.QuickCool", "GC_Method.GC.Oven.Setpoints.QuickCool");
            this.m_QuickCool.CustomizeSymbol(true);
            this.m_QuickCool.InitialUpdate(0);
        }

        private void CreateCryoTimeout()
        {
            // Cryo timeout uses the same minute unit and two decimal precision, limited by the
            // configured cryo timeout range.
            this.m_CryoTimeout = new CmDoubleSymbol(this.m_DDK, this.m_DdkDevicePointer, null, "CryoTimeout", Properties.OvenResources.HID_CRYOTIMEOUT, this.Config.ExtendedConfiguration.MinCryoTimeout, this.Config.ExtendedConfiguration.MaxCryoTimeout, 2, "min", null, null, this.m_DeviceManager.GetInstrumentMap(this.Config.ExtendedConfiguration.InstalledOnInstrument));
            this.m_CryoTimeout.CustomizeSymbol("GC_Method.GC.Oven.Setpoints.Timeout", "GC_Method.GC.Oven.Setpoints.Timeout");
            this.m_CryoTimeout.CustomizeSymbol(true);
            this.m_CryoTimeout.InitialUpdate(0.0);
        }

        private void CreateCryoTimeoutOn()
        {
            this.m_CryoTimeoutOn = new CmOnOffSymbol(this.m_DDK, this.m_DdkDevicePointer, "CryoTimeoutOn", Properties.OvenResources.HID_CRYOTIMEOUTON);
            this.m_CryoTimeoutOn.CustomizeSymbol("GC_Method.GC.Oven.Setpoints.TimeoutDetection", "GC_Method.GC.Oven.Setpoints.TimeoutDetection");
            this.m_CryoTimeoutOn.CustomizeSymbol(true);
            this.m_CryoTimeoutOn.InitialUpdate(0);
        }

        private void CreateCryoFault()
        {
            this.m_CryoFault = new CmOnOffSymbol(this.m_DDK, this.m_DdkDevicePointer, "CryoFault", Properties.OvenResources.HID_CRYOFAULT);
            this.m_CryoFault.CustomizeSymbol("GC_Method.GC.Oven.Setpoints.FaultDetection", "GC_Method.GC.Oven.Setpoints.FaultDetection");
            this.m_CryoFault.CustomizeSymbol(true);
            this.m_CryoFault.InitialUpdate(0);
        }

        #region protected method

        /** @if DDKDoc    **/
        /* this function is used to collect sharable symbols. The symbols are put */
        /* into this.SharableSymbols, which is cleared initially */
        /** @endif **/
        private void CollectSharableSymbols()
        {
            // The list is cleared first so a repeated call does not add duplicate properties.
            this.SharableSymbols.Clear();
            this.SharableSymbols.Add(this.m_UpperLimit.DoubleProperty);
            this.SharableSymbols.Add(this.m_TempNom.DoubleProperty);
            this.SharableSymbols.Add(this.m_TempCtrl.IntProperty);
            this.SharableSymbols.Add(this.m_EquilTime.DoubleProperty);
            // This condition must match the one in CreateCmSymbols, otherwise the cryo fields are
            // still null here and Add throws on the null dereference.
            if (this.Config.ExtendedConfiguration.CryoType != "NONE")
            {
                this.SharableSymbols.Add(this.m_Cryo.IntProperty);
                this.SharableSymbols.Add(this.m_QuickCool.IntProperty);
                this.SharableSymbols.Add(this.m_CryoTimeout.DoubleProperty);
                this.SharableSymbols.Add(this.m_CryoTimeoutOn.IntProperty);
                this.SharableSymbols.Add(this.m_CryoFault.IntProperty);
            }
        }

        #region public method
        public OvenConfig Config
        {
            get
            {
                return this.m_Config as OvenConfig;
            }
        }
        #endregion public method
        #endregion protected method       
       
        /** @if DDKDoc    **/
        /// 
        ///  Devices are supposed to check the semantic of the settings and to create audits
        ///  accordingly. 
        /// 
        ///  This method is the place where devices can check the common preconditions of all associated
        ///  hardware (resources, connections etc.). All PreflightEndSemanticCheck methods of all DDK
        ///  symbols are already called and were successful.
        /// 
        ///  @param pgmContext The current run context (manual or not).
        /// 
        ///  @noexport /** @endif **/
        public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndSemanticCheck(pgmContext);

            // check whether peak ramp rate setting in ranges.
            Preflighting.RampConstraints(m_DdkDevicePointer, pgmContext, m_TempNom);
            // Checks the Nominal setpoint against the TempCtrl state, after the ramp rates have
            // been checked.
            Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext, m_TempCtrl.IntProperty, m_TempNom.DoubleProperty);
        }

        /** @if DDKDoc    **/
        /// 
        ///  Device is supposed to check if the associated hardware properties are set consistently to create audits
        ///  accordingly.
        /// 
        ///  This method is the place where devices can check the common preconditions of all associated
        ///  hardware (resources, connections etc.). All PreflightEndSemanticCheck methods of all DDK
        ///  symbols are already called and were successful.
        ///  
        ///  @param pgmContext The current run context (manual or not).
        /// 
        ///  @noexport /** @endif **/
        public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndReadyCheck(pgmContext);

            // check if upperlimit set
            Preflighting.OnlySettableInManualMode(m_DdkDevicePointer, pgmContext, m_UpperLimit.DoubleProperty);

            // check upperlimit
            CheckUpperLimit(pgmContext);

            // Both the control state and the setpoint are checked against the limits of every
            // column in the device list.
            Preflighting.ProtectColumnContrainsOven(m_DdkDevicePointer, pgmContext, m_TempCtrl.IntProperty, m_DeviceManager.ColumnDeviceList);
            Preflighting.ProtectColumnContrainsOven(m_DdkDevicePointer, pgmContext, m_TempNom.DoubleProperty, m_DeviceManager.ColumnDeviceList);
        }


        /// <summary>
        /// Only audits a warning; it does not change either value.
        /// </summary>
        private void CheckUpperLimit(PreflightEventArgs pgmContext)
        {
            // Nominal must be equal to or lower than UpperLimit; otherwise a warning asks the user
            // to set the limit in manual mode.
            if (!Preflighting.CheckEqualOrLower(m_DdkDevicePointer, pgmContext, m_TempNom.DoubleProperty
                , m_UpperLimit.DoubleProperty))
            {
                m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, String.Format(Properties.OvenResources.MSG_SET_UPPERLIMIT_MANUAL
                    , m_UpperLimit.DoubleProperty.Name));
            }
        }
    }
}
