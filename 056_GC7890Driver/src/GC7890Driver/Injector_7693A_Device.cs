/*
 * Makes an injector that is reported through the autosampler available in Chromeleon, on top of
 * the base injector device. It adds an injection-mode symbol, layer volume and air-gap symbols,
 * and a set of sample-preparation commands. CreateCmSymbols builds all symbols, shared parameter
 * types and commands once. Each command handler turns the entered parameters into a positional
 * string array and posts it as a sample-prep transaction to the shared Communication instance;
 * nonzero error codes are reported through the audit trail. Init sets the Ready property to 0, and
 * a completed Done sets it back to 1. Preflight hooks check air gaps and layer volumes against the
 * syringe, check that prep commands sit inside an Init/Done bracket, and sum layered volumes per
 * sample to warn when the total exceeds the syringe size.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Agilent.Analytical.WS7890.Client;
using CmHelpers;
using Mivotor.Chromeleon.Symbols;
using GC7890Client;
using GC7890Communication;
using GC7890ConfigHelper;
using GC7890Driver.Properties;
using GC7890Helper;

namespace GC7890Driver
{
    /// <summary>
    /// This class is a derived class from the InjectorDevice class. It's used if an
    /// installed injector has been reported through a 7693A Autosampler.
    /// </summary>
    internal class Injector_7693A_Device : InjectorDevice
    {
        #region class members
        /// <summary>
        /// Fallback syringe size for the preflight checks. It is used whenever the syringe property
        /// has no value, so the air-gap limit, volume snapping and the accumulated-volume check
        /// still get a number to work with.
        /// </summary>
        private const double DUMMY_SYRINGE_SIZE = 42;
        /// <summary>
        /// Air-gap ceiling as a fraction of syringe size, so a 10 µl syringe allows at most 1.0 µl.
        /// CreateAirGap applies it to the largest preset for the symbol maximum, and
        /// CheckValidAirgapValues applies it to the current syringe in preflight.
        /// </summary>
        private const double MAX_AIR_GAP_FACTOR = 0.1;             // allow 10% of syringe size

        // parameter names of prep commands
        protected const string FROM_PARAMETER = "From";
        /// <summary>
        /// Each name is used both when the Create methods add a parameter and when the OnCommand
        /// handlers look it up with FindParameter, so one constant keeps definition and lookup in
        /// step. Volume, Offset, Delay, AirGap, To and From are shared by several commands.
        /// </summary>
        protected const string VOLUME_PARAMETER = "Volume";
        protected const string OFFSET_PARAMETER = "Offset";
        protected const string DRAW_SPEED_PARAMETER = "DrawSpeed";
        protected const string DISPENSE_SPEED_PARAMETER = "DispenseSpeed";
        protected const string DELAY_PARAMETER = "Delay";
        protected const string AIRGAP_PARAMETER = "AirGap";
        protected const string TO_PARAMETER = "To";
        protected const string SYRINGE_POS_PARAMETER = "SyringePosition";
        protected const string MODE_PARAMETER = "Mode";
        protected const string PUMPS_PARAMETER = "Pumps";
        protected const string DURATION_PARAMETER = "Duration";
        protected const string WASHES_PARAMETER = "Washes";

        /// <summary>
        /// The value of this injection-mode symbol decides which layer symbols
        /// PreflightEndReadyCheck ties to the mode and which volumes CheckAccumulateSyringeVolume
        /// adds up.
        /// </summary>
        protected CmIntSymbol m_Mode;
        /// <summary>
        /// Air gap of the first layer, reflected to Sample[0]; the L2 and L3 pairs below are
        /// reflected to Sample[1] and Sample[2] of the same sampler.
        /// </summary>
        protected CmAirGapSymbol m_AirGap;
        protected CmAirGapSymbol m_L2AirGap;
        protected CmInjectVolumeSymbol m_L2Volume;
        protected CmAirGapSymbol m_L3AirGap;
        protected CmInjectVolumeSymbol m_L3Volume;

        /// <summary>
        /// Parameter types shared by several prep commands. CreateCommonTypes builds them, so it
        /// must run before any CreatePrepCmd method that uses them.
        /// </summary>
        protected ITypeInt m_typeTurretPosition;
        protected ITypeDouble m_typeOffset;
        protected ITypeInt m_typeAirGap;
        protected ITypeInt m_typeDelay;
        protected ITypeInt m_typeVolume;

        /// <summary>
        /// Prep commands other than Init and Done; GetSamplePrepCommandsWithoutINIT_DONE returns
        /// exactly these five for the sharing and bracket checks.
        /// </summary>
        protected ICommand m_PrepCmdDispense;
        protected ICommand m_PrepCmdLoad;
        protected ICommand m_PrepCmdPump;
        protected ICommand m_PrepCmdSleep;
        protected ICommand m_PrepCmdWash;

        /// <summary>
        /// One audit level applied to every prep command, including Init and Done.
        /// </summary>
        private readonly AuditLevel m_AuditLevelPrep = AuditLevelConst.SequenceCheckExcludingAllocateAndOffline;
        /// <summary>
        /// Front or Back, chosen from the configured location in CreateCmSymbols and passed with
        /// every sample-prep transaction this class posts.
        /// </summary>
        protected PreparationLocation m_Tower;
        /// <summary>
        /// Upper bound of the turret-position and wash From types: 18 when TurretMaxSamples is 3,
        /// otherwise 19. It must be set before CreateCommonTypes and CreatePrepCmdWash run.
        /// </summary>
        protected int m_MaxTurretForSamplerPrep;
        /// <summary>
        /// Standard Ready property: 1 after creation, 0 once Init is issued, and 1 again when a
        /// Done transaction calls back.
        /// </summary>
        protected IIntProperty m_Ready;

        #endregion
        #region 7693A_Device properties
        /// <summary>
        /// Init and Done are exposed internally and kept apart from the other prep commands,
        /// because the bracket check treats them as the opening and closing marks.
        /// </summary>
        internal ICommand PrepCmdDone { get; private set; }
        internal ICommand PrepCmdInit { get; private set; }
        #endregion

        # region constructor
        /// <summary>
        /// The constructor passes all parameters to the base class.
        /// </summary>
        /// <param name="ddk">
        /// A handle to the DDK itself.
        /// </param>
        /// <param name="InjectorCfg">
        /// Configuration Data of the hardware object.
        /// </param>
        /// <param name="DeviceMgr">
        /// This repository of all devices used in this instrument.
        /// </param>
        public
        Injector_7693A_Device(Mivotor.Chromeleon.DDK.IDDK ddk, InjectorConfig InjectorCfg, DeviceManager DeviceMgr)
            : base(ddk, InjectorCfg, DeviceMgr)
        {
        }
        #endregion

        #region abstract methods from base class
        /// <summary>
        /// CreateCmSymbols adds additional members to the ccbase dll of Chromeleon, to
        /// support access methods in the device window.
        /// </summary>
        /// <param name="ParentDevice">
        /// A handle to the parent device (i.e. the flow module of the device hierarchy).
        /// 
        /// It's NECESSARY to pass this data to the ICreationContext.CreateDevice method.  
        /// </param>
        /// <returns>
        /// false if an exception was thrown, true otherwise
        /// </returns>
        public override bool CreateCmSymbols(Mivotor.Chromeleon.Symbols.IDevice ParentDevice)
        {
            // The base symbols are created first; if that fails, nothing from this class is
            // created and false is returned.
            if (!base.CreateCmSymbols(ParentDevice))
                return false;

            // Order matters below: the volume and air-gap symbols use the syringe and inject
            // handler from the base, and the shared types must exist before the prep commands are
            // created.
            try
            {
                m_DdkDevicePointer.HelpText = InjectorResources.HID_INJECTOR7693A;
                // Only an exact "Front" selects the front tower; any other location string,
                // including an empty one, maps to Back.
                if (Config.ExtendedConfiguration.Location == "Front")
                    m_Tower = PreparationLocation.Front;
                else
                    m_Tower = PreparationLocation.Back;

                // 7693A commands
                CreateMode();
                // Reflection indices 0, 1 and 2 address Sample[0], Sample[1] and Sample[2]. The
                // first-layer air gap, layer 2 and layer 3 each map to their own slot, while layer
                // 1 volume stays the normal inject volume.
                CreateAirGap(out m_AirGap, AIRGAP_PARAMETER, 0);
                CreateLxVolume(out m_L2Volume, "L2Volume", 1);
                CreateAirGap(out  m_L2AirGap, "L2AirGap", 1);
                CreateLxVolume(out m_L3Volume, "L3Volume", 2);
                CreateAirGap(out m_L3AirGap, "L3AirGap", 2);
                CreateReady();

                // For example, TurretMaxSamples 3 gives 18 and any other value gives 19. This
                // value bounds the To/From position parameters of the prep commands.
                m_MaxTurretForSamplerPrep = Config.ExtendedConfiguration.TurretMaxSamples == 3 ? 18 : 19;
                CreateCommonTypes();
                CreatePrepCmdDispense();
                CreatePrepCmdDone();
                CreatePrepCmdInit();
                CreatePrepCmdLoad();
                CreatePrepCmdPump();
                CreatePrepCmdWait();
                CreatePrepCmdWash();

                // A per-sample batch preflight handler adds up the layered volumes and compares
                // the total with the syringe size.
                m_DdkDevicePointer.OnBatchPreflightSample += new SamplePreflightEventHandler(OnBatchPreflightSample);
            }
            catch (Exception e)
            {
                // A failure after base creation is only traced and reported as false. Symbols
                // created before the exception are left as they are, and the later Create calls
                // are not made.
                Trace.WriteLine(e.Message);
                return false;
            }

            return true;
        }

        #region CreateCmSymbols helper
        private void CreateMode()
        {
            // The symbol range runs from the first to the last entry of this array, so the array
            // order sets the allowed limits. Names and values pair up by position.
            int[] valuesForMode = { Convert.ToInt32(ALSInjModeEnum.Normal), Convert.ToInt32(ALSInjModeEnum.Layer_2),
                                    Convert.ToInt32(ALSInjModeEnum.Layer_3), Convert.ToInt32(ALSInjModeEnum.LVI)};
            string[] namedValuesForMode = { "Normal", "Layer_2", "Layer_3", "LVI" };
            m_Mode = new CmIntSymbol(m_DDK, m_DdkDevicePointer, null, MODE_PARAMETER,
                                     InjectorResources.HID_MODE, valuesForMode[0], valuesForMode[valuesForMode.Length - 1],
                                     string.Empty, namedValuesForMode, valuesForMode);
            // Both reflection paths point at the sampler injection mode under the reflector
            // location of this injector.
            m_Mode.CustomizeSymbol("GC_Method.Sampler." + m_ReflectorLocation + "injmode",
                                    "GC_Method.Sampler." + m_ReflectorLocation + "injmode");
            m_Mode.CustomizeSymbol(true);
            // A new device starts in Normal mode.
            m_Mode.InitialUpdate(Convert.ToInt32(ALSInjModeEnum.Normal));
        }

        /// <summary>
        /// The maximum is the last syringe preset for the configured model times
        /// MAX_AIR_GAP_FACTOR; for example, a last preset of 100 gives a maximum of 10. The symbol
        /// is bound to the current syringe and starts at 0.
        /// </summary>
        private void CreateAirGap(out CmAirGapSymbol symbol, string symbolName, int reflectionIndex)
        {
            // calculate max using the max pre-defined syringe size
            double[] syringeArray = GC7890LimitsAndValues.GetPresets("Syringe", Config.ExtendedConfiguration.Model);
            // The last array entry is taken as the largest preset. The per-run check in
            // CheckValidAirgapValues uses the actual syringe instead, so it can be tighter than
            // this symbol maximum.
            double max = syringeArray[syringeArray.Length -1] * MAX_AIR_GAP_FACTOR;
            symbol = new CmAirGapSymbol(m_DDK, m_DdkDevicePointer, symbolName, InjectorResources.HID_AIRGAP, 0, max, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
            symbol.Syringe = m_Syringe;
            symbol.CustomizeSymbol(true);
            string autoSamplerName = Config.ExtendedConfiguration.Location + "Injector";
            // For example, Location "Front" and index 1 give
            // GC_Method.Sampler.FrontInjector.Sample[1].Airgap.
            string deviceString = string.Format("GC_Method.Sampler.{0}.Sample[{1}].Airgap", autoSamplerName, reflectionIndex);
            symbol.CustomizeSymbol(deviceString, deviceString);
            symbol.InitialUpdate(0);
        }

        /// <summary>
        /// Builds a layer volume symbol bound to the inject volume property, the syringe and the
        /// configured number of sample stops. Its initial value is copied from the current inject
        /// volume.
        /// </summary>
        private void CreateLxVolume(out CmInjectVolumeSymbol symbol, string symbolName, int reflectionIndex)
        {
            // The help text gets the layer number reflectionIndex + 1, so index 1 reads as layer
            // 2.
            string helpText = String.Format( InjectorResources.HID_LxVOLUME, (reflectionIndex+1));
            symbol = new CmInjectVolumeSymbol(m_DDK, m_DdkDevicePointer, symbolName, helpText, m_InjectHandler.VolumeProperty, m_Syringe.DoubleProperty,
                                              m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument),
                                              Config.FixedConfiguration.NumberOfSampleStops, true, this);
            symbol.Syringe = m_Syringe;
            symbol.CustomizeSymbol(true);
            string autoSamplerName = Config.ExtendedConfiguration.Location + "Injector";
            string deviceString = string.Format("GC_Method.Sampler.{0}.Sample[{1}].Volume", autoSamplerName, reflectionIndex);
            symbol.CustomizeSymbol(deviceString, deviceString);
            // Value.Value needs the inject volume property to already hold a value at this point.
            symbol.InitialUpdate(m_InjectHandler.VolumeProperty.Value.Value);
        }

        private void CreateReady()
        {
            // Ready is a 0/1 integer with the names NotReady and Ready.
            ITypeInt typeReady = m_DDK.CreateInt(0, 1);
            typeReady.AddNamedValue("NotReady", 0);
            typeReady.AddNamedValue("Ready", 1);
            // The property starts at 1, and only the Init and Done paths below change it.
            m_Ready = m_DdkDevicePointer.CreateStandardProperty(StandardPropertyID.Ready, typeReady);
            m_Ready.Update(1);
        }

        private void CreateCommonTypes()
        {
            // Turret positions run from -19 up to m_MaxTurretForSamplerPrep. Named entries come
            // from CmdTurretPositions, and the handlers map entered values back through
            // CmdTurretPositions.GetGCParameter.
            m_typeTurretPosition = m_DDK.CreateInt(-19, m_MaxTurretForSamplerPrep);
            foreach (PositionSt position in CmdTurretPositions.CmdTurretPositionEntries)
                m_typeTurretPosition.AddNamedValue(position.CmNamedString, position.CmNamedValue);

            // Offset runs from -2.0 to 30.0 mm with one decimal digit; GetOffsetFromCmdAgrument
            // sends ten times the entered value.
            m_typeOffset = m_DDK.CreateDouble(-2.0f, 30.0f, 1);
            UnitConversion UnitConv = new UnitConversion();
            m_typeOffset.Unit = UnitConv.PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNIT_MM);

            // -2 is named NoAirGap. The value goes to the device as its integer string, with no
            // mapping.
            m_typeAirGap = m_DDK.CreateInt(-2, 10);
            m_typeAirGap.AddNamedValue("NoAirGap", -2);
            m_typeAirGap.Unit = UnitConv.PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNIT_ul);

            // Delay is a whole number of seconds from 0 to 7.
            m_typeDelay = m_DDK.CreateInt(0, 7);
            m_typeDelay.Unit = UnitConv.PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNIT_Second);

            // Volume from 2 to 80 µl, shared by the Pump and Wash commands.
            m_typeVolume = m_DDK.CreateInt(2, 80);
            m_typeVolume.Unit = UnitConv.PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNIT_ul);
        }


        private void CreatePrepCmdInit()
        {
            // Init takes one To turret position and, like every prep command, gets the prep audit
            // level and its OnCommand handler.
            PrepCmdInit = m_DdkDevicePointer.CreateCommand("Init", InjectorResources.HID_CMD_INIT);
            PrepCmdInit.AddParameter(TO_PARAMETER, InjectorResources.HID_CMD_INIT_PARAM_TO, m_typeTurretPosition);
            PrepCmdInit.AuditLevel = m_AuditLevelPrep;
            PrepCmdInit.OnCommand += new CommandEventHandler(PrepCmdInit_OnCommand);
        }

        private void CreatePrepCmdDone()
        {
            // Done has no parameters; its handler only posts the closing transaction.
            PrepCmdDone = m_DdkDevicePointer.CreateCommand("Done", InjectorResources.HID_CMD_DONE);
            PrepCmdDone.AuditLevel = m_AuditLevelPrep;
            PrepCmdDone.OnCommand += new CommandEventHandler(PrepCmdDone_OnCommand);
        }

        private void CreatePrepCmdDispense()
        {
            m_PrepCmdDispense = m_DdkDevicePointer.CreateCommand("Dispense", InjectorResources.HID_CMD_DISPENSE);
            m_PrepCmdDispense.AddParameter(FROM_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_FROM, m_typeTurretPosition);
            m_PrepCmdDispense.AddParameter(TO_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_TO, m_typeTurretPosition);
            // The Dispense volume runs from 0 to the base TURRET_OFFSET constant, unlike the
            // shared 2 to 80 µl type used by Pump and Wash.
            ITypeInt typeDispVolume = m_DDK.CreateInt(0, TURRET_OFFSET);
            typeDispVolume.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNIT_ul);
            m_PrepCmdDispense.AddParameter(VOLUME_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_VOLUME, typeDispVolume);
            m_PrepCmdDispense.AddParameter(OFFSET_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_OFFSET, m_typeOffset);
            m_PrepCmdDispense.AddParameter(DELAY_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_DELAY, m_typeDelay);
            m_PrepCmdDispense.AddParameter(AIRGAP_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_AIRGAP, m_typeAirGap);
            m_PrepCmdDispense.AuditLevel = m_AuditLevelPrep;
            m_PrepCmdDispense.OnCommand += new CommandEventHandler(PrepCmdDispense_OnCommand);
        }

        private void CreatePrepCmdLoad()
        {
            m_PrepCmdLoad = m_DdkDevicePointer.CreateCommand("Load", InjectorResources.HID_CMD_LOAD);
            m_PrepCmdLoad.AddParameter(FROM_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_FROM, m_typeTurretPosition);

            // The syringe position runs from -10 to 1700, with named entries from
            // CmdSyringePositions. Unlike turret positions, it is sent as its plain integer
            // string.
            ITypeInt typeSyringeMovePos = m_DDK.CreateInt(-10, 1700);
            foreach (PositionSt position in CmdSyringePositions.CmdTurretPositionEntries)
                typeSyringeMovePos.AddNamedValue(position.CmNamedString, position.CmNamedValue);

            m_PrepCmdLoad.AddParameter(SYRINGE_POS_PARAMETER, InjectorResources.HID_CMD_LOAD_SYRINGE_POS, typeSyringeMovePos);
            m_PrepCmdLoad.AddParameter(OFFSET_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_OFFSET, m_typeOffset);

            // Load volume has two special codes below zero, -1 Dispense and -2 DoNotMove; 0 to 75
            // are plain volumes.
            ITypeInt typeLoadVolume = m_DDK.CreateInt(-2, 75);
            typeLoadVolume.AddNamedValue("Dispense", -1);
            typeLoadVolume.AddNamedValue("DoNotMove", -2);
            typeLoadVolume.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNIT_ul);
            m_PrepCmdLoad.AddParameter(VOLUME_PARAMETER, InjectorResources.HID_CMD_LOAD_PARAM_VOLUME, typeLoadVolume);

            // Mode 0 is Relative and 1 is Absolute; it is passed through as the integer.
            ITypeInt typeLoadMode = m_DDK.CreateInt(0, 1);
            typeLoadMode.AddNamedValue("Relative", 0);
            typeLoadMode.AddNamedValue("Absolute", 1);
            m_PrepCmdLoad.AddParameter(MODE_PARAMETER, InjectorResources.HID_CMD_LOAD_PARAM_MODE, typeLoadMode);
            m_PrepCmdLoad.AddParameter(AIRGAP_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_AIRGAP, m_typeAirGap);
            m_PrepCmdLoad.AuditLevel = m_AuditLevelPrep;
            m_PrepCmdLoad.OnCommand += new CommandEventHandler(PrepCmdLoad_OnCommand);
        }

        private void CreatePrepCmdPump()
        {
            m_PrepCmdPump = m_DdkDevicePointer.CreateCommand("Pump", InjectorResources.HID_CMD_PUMP);
            m_PrepCmdPump.AddParameter(FROM_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_FROM, m_typeTurretPosition);
            // Pumps is an unnamed inline integer type from 0 to 15.
            m_PrepCmdPump.AddParameter(PUMPS_PARAMETER, InjectorResources.HID_CMD_PUMP_PARAM_PUMPS, m_DDK.CreateInt(0, 15));
            m_PrepCmdPump.AddParameter(VOLUME_PARAMETER, InjectorResources.HID_CMD_PUMP_PARAM_VOLUME, m_typeVolume);
            m_PrepCmdPump.AddParameter(OFFSET_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_OFFSET, m_typeOffset);
            m_PrepCmdPump.AddParameter(DELAY_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_DELAY, m_typeDelay);
            m_PrepCmdPump.AuditLevel = m_AuditLevelPrep;
            m_PrepCmdPump.OnCommand += new CommandEventHandler(PrepCmdPump_OnCommand);
        }

        private void CreatePrepCmdWait()
        {
            m_PrepCmdSleep = m_DdkDevicePointer.CreateCommand("Sleep", InjectorResources.HID_CMD_SLEEP);
            // Sleep duration is in seconds, from 0 to 6000.
            ITypeInt typeDuration = m_DDK.CreateInt(0, 6000);
            typeDuration.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.PHYSUNIT_Second);
            m_PrepCmdSleep.AddParameter(DURATION_PARAMETER, InjectorResources.HID_CMD_SLEEP_PARAM_DURATION, typeDuration);
            m_PrepCmdSleep.AuditLevel = m_AuditLevelPrep;
            m_PrepCmdSleep.OnCommand += new CommandEventHandler(PrepCmdWait_OnCommand);
        }

        private void CreatePrepCmdWash()
        {
            m_PrepCmdWash = m_DdkDevicePointer.CreateCommand("Wash", InjectorResources.HID_CMD_WASH);
            // Wash From has its own type: the same range as turret positions, but with named
            // entries from CmdWashPositions. The handler maps it through CmdWashPositions instead
            // of CmdTurretPositions.
            ITypeInt typeWashFrom = m_DDK.CreateInt(-19, m_MaxTurretForSamplerPrep);
            foreach (PositionSt position in CmdWashPositions.CmdTurretPositionEntries)
                typeWashFrom.AddNamedValue(position.CmNamedString, position.CmNamedValue);

            m_PrepCmdWash.AddParameter(FROM_PARAMETER, InjectorResources.HID_CMD_WASH_PARAM_FROM, typeWashFrom);
            // The number of washes runs from 1 to 15.
            m_PrepCmdWash.AddParameter(WASHES_PARAMETER, InjectorResources.HID_CMD_WASH_PARAM_WASHES, m_DDK.CreateInt(1, 15));
            m_PrepCmdWash.AddParameter(TO_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_TO, m_typeTurretPosition);
            m_PrepCmdWash.AddParameter(VOLUME_PARAMETER, InjectorResources.HID_CMD_WASH_PARAM_VOLUME, m_typeVolume);
            m_PrepCmdWash.AddParameter(OFFSET_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_OFFSET, m_typeOffset);
            m_PrepCmdWash.AddParameter(DELAY_PARAMETER, InjectorResources.HID_CMD_DISPENSE_PARAM_DELAY, m_typeDelay);
            m_PrepCmdWash.AuditLevel = m_AuditLevelPrep;
            m_PrepCmdWash.OnCommand += new CommandEventHandler(PrepCmdWash_OnCommand);
        }
        #endregion

        /// <summary>
        /// Compares the device configuration with the configuration data of all hardware groups.
        /// </summary>
        /// <param name="configManager">
        /// Configuration data of all hardware groups.
        /// </param>
        /// <returns>
        /// false if the configuration does not fit, otherwise true
        /// </returns>
        public override bool CompareConfig(ConfigManager configManager)
        {
            // The base result is kept; the firmware check below can only turn it to false.
            bool success = base.CompareConfig(configManager);
            // The matching configuration is the first one with the same Location. If there is
            // none, or it is not installed, the version check is skipped.
            InjectorConfig injectorConfig = configManager.GetInjectorConfig().Find(
                config => Config.ExtendedConfiguration.Location == config.ExtendedConfiguration.Location);

            // The reported interface version string is compared with a fixed reference string,
            // case-insensitively under the invariant culture. When the reference sorts after it,
            // an error is audited and the configuration check fails.
            if (injectorConfig != null && injectorConfig.ExtendedConfiguration.Installed)
            {
                // check firmware version
                if (string.Compare("2008-12-12", Communication.GetCommunication().GcWsdlVersion, true,
                                    CultureInfo.InvariantCulture) > 0)
                {
                    AuditMessage(AuditLevel.Error, InjectorResources.MSG_FW_VERSION_TOO_OLD);
                    success = false;
                }
            }
            return success;
        }
        /// <summary>
        /// Get how many times of injection this injector will do.  
        /// </summary>
        /// <returns>int</returns>
        internal override int GetInjectCount(IRunContext context)
        {
            // Uses the program value or the actual value of the mode. Only LVI takes the inject
            // count from m_InjectCount; every other mode injects exactly once.
            int mode = Preflighting.GetPgmOrActualValue(context, m_Mode.IntProperty);
            if (mode == (int)ALSInjModeEnum.LVI)
                return Preflighting.GetPgmOrActualValue(context, m_InjectCount.IntProperty);
            else
                return 1;
        }

        /// <summary>
        /// Get how many times of injection this injector will do.  
        /// </summary>
        internal override int GetInjectCountUsed()
        {
            // Reads current live values instead of a run context. A missing mode falls back to 0
            // and a missing count to 1.
            int mode = m_Mode.IntProperty.Value ?? 0;
            if (mode == (int)ALSInjModeEnum.LVI)
                return m_InjectCount.IntProperty.Value ?? 1;
            else
                return 1;
        }

        internal override bool IsSharingPossible(CompareProgramEventHandlerArgs args)
        {
            // Sharing needs the base to approve and no compared program that uses any of the seven
            // prep commands, Init and Done included. The helper returns a fresh list, so adding to
            // it stays local.
            List<ICommand> allSamplePrepCommands = GetSamplePrepCommandsWithoutINIT_DONE();
            allSamplePrepCommands.Add(PrepCmdDone);
            allSamplePrepCommands.Add(PrepCmdInit);
            return base.IsSharingPossible(args) && !Preflighting.IsUsedAtLeastInOnePGM(args, allSamplePrepCommands);
        }

        /// <summary>
        /// Preflights all properties and tab properties of this instance, which are assigned at the end of all preflight calls.
        /// </summary>
        public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndSemanticCheck(pgmContext);
            // Every air gap and layer volume is checked, even when the current mode does not use
            // it; the bracket check runs last.
            CheckValidAirgapValues(pgmContext, m_AirGap);
            CheckValidLxVolume(pgmContext, m_L2Volume);
            CheckValidAirgapValues(pgmContext, m_L2AirGap);
            CheckValidLxVolume(pgmContext, m_L3Volume);
            CheckValidAirgapValues(pgmContext, m_L3AirGap);
            CheckInjectorSamplePrepInitDoneBracket(pgmContext);
        }

        private void CheckInjectorSamplePrepInitDoneBracket(PreflightEventArgs pgmContext)
        {
            // Manual runs skip the bracket check.
            if (pgmContext.RunContext.IsManual)
                return;

            // isOpen tracks an Init with no Done yet, isClosed marks a prep command outside any
            // bracket, and isMissing marks an Init issued while one is still open.
            bool isOpen = false;                // control opened init done bracket
            bool isClosed = false;              // control closed init done bracket
            bool isMissing = false;             // control missing init done bracket
            List<ICommand> allSamplePrepCommands = GetSamplePrepCommandsWithoutINIT_DONE();

            // Trace: steps Init, Load, Done pass. Load before any Init sets isClosed and ends the
            // scan. Init, Load with no Done leaves isOpen true. Init, Init sets isMissing.
            foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
            {
                // dummy is true when this step uses Init; an Init while a bracket is already open
                // means the earlier Done is missing.
                bool dummy = Preflighting.IsUsed(step, PrepCmdInit);
                isMissing = isMissing || isOpen && dummy;
                isOpen = isOpen || dummy;
                // A Done in the same step as Init closes the bracket again. Because the Done
                // update comes before the prep-command test below, a prep command in the Done step
                // counts as outside.
                isOpen = isOpen && !Preflighting.IsUsed(step, PrepCmdDone);

                // The first prep command outside an open bracket ends the scan, so the remaining
                // steps are not examined.
                if (allSamplePrepCommands.Exists(command => Preflighting.IsUsed(step, command)) && !isOpen)
                {
                    isClosed = true;
                    break;
                }
            }

            // Both warnings can be issued in one preflight.
            if (isClosed)
                AuditMessage(AuditLevel.Warning, InjectorResources.ERR_SAMPLE_PREP_CMD_USED_OUTSIDE);

            if (isMissing || isOpen)
                AuditMessage(AuditLevel.Warning, InjectorResources.ERR_SAMPLE_PREP_MISSNG_DONE_CMD);
        }

        private void CheckValidAirgapValues(PreflightEventArgs pgmContext, CmAirGapSymbol airGapSymbol)
        {
            // A null value leaves this air gap unchecked.
            double? airgap = Preflighting.GetValue(pgmContext.RunContext, airGapSymbol.DoubleProperty);
            if (airgap != null)
            {
                // For example, a 10 µl syringe gives a maximum of 1.0 µl; without a syringe value,
                // DUMMY_SYRINGE_SIZE is used.
                double airMaxColValue = (m_Syringe.DoubleProperty.Value ?? DUMMY_SYRINGE_SIZE) * MAX_AIR_GAP_FACTOR;
                if (airgap < 0 || airgap > airMaxColValue)
                {
                    // An out-of-range value reports the computed maximum and returns before the
                    // rounding check.
                    AuditMessage(AuditLevel.Error, string.Format(Resources.ERR_SINGLE_PROP_OUT_OF_RANGE, airGapSymbol.DoubleProperty.Name,
                                                                    airGapSymbol.DoubleProperty.DataType.Minimum, airMaxColValue,
                                                                    airGapSymbol.DoubleProperty.DataType.Unit));
                    return;
                }
                // check if value is used
                double gcGap = CmAirGapSymbol.ConvertCMtoGC((double)airgap, m_Syringe.DoubleProperty);
                double difference = Math.Abs(gcGap - (int)(gcGap + 0.5));
                // The tolerance is half a unit of the last displayed digit; 2 digits give 0.005. A
                // converted gap that far or farther from its rounded integer means the device
                // would use a different gap.
                double tolerance = Math.Pow(10, -airGapSymbol.DoubleProperty.DataType.Digits) / 2;
                if (difference >= tolerance)
                { 
                    // The reported value is the rounded device integer converted back and rounded
                    // to the displayed digits, so the user sees the value that will actually run.
                    double usedAirgap = Math.Round(CmAirGapSymbol.ConvertGCtoCM((int)(gcGap + 0.5), m_Syringe.DoubleProperty), 
                                            airGapSymbol.DoubleProperty.DataType.Digits);
                    AuditMessage(AuditLevel.Error, string.Format(Resources.ERR_USED_OTHER_VALUE, airGapSymbol.DoubleProperty.Name,
                                                                            airgap, usedAirgap, airGapSymbol.DoubleProperty.DataType.Unit));
                }
            }
        }


        private void CheckValidLxVolume(PreflightEventArgs pgmContext, CmInjectVolumeSymbol volumeSymbol)
        {
            double? loadVolume = Preflighting.GetValue(pgmContext.RunContext, volumeSymbol.DoubleProperty);
            if (loadVolume != null)
            {
                // The layer volume is snapped with the base NearestPossibleVolume, using the
                // syringe size (or the fallback) and the configured number of sample stops. The
                // same half-digit tolerance decides whether the user is told a different value
                // will be used.
                double newSyringeVol = InjectorDevice.NearestPossibleVolume((double)loadVolume, 1, m_Syringe.DoubleProperty.Value ?? DUMMY_SYRINGE_SIZE,
                                                                             Config.FixedConfiguration.NumberOfSampleStops);
                double tolerance = Math.Pow(10, -volumeSymbol.DoubleProperty.DataType.Digits) / 2;
                double difference = Math.Abs((double)loadVolume - newSyringeVol);
                if (difference >= tolerance)
                {
                    AuditMessage(AuditLevel.Error, string.Format(Resources.ERR_USED_OTHER_VALUE, volumeSymbol.DoubleProperty.Name,
                                                                    loadVolume, newSyringeVol, volumeSymbol.DoubleProperty.DataType.Unit));
                }
            }
        }

        public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndReadyCheck(pgmContext);
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_InjectCount.IntProperty,
                                               m_Mode.IntProperty, new int[] { (int)ALSInjModeEnum.LVI });
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_InjectDelay.IntProperty,
                                               m_Mode.IntProperty, new int[] { (int)ALSInjModeEnum.LVI });
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_L2AirGap.DoubleProperty,
                                               m_Mode.IntProperty, new int[] { (int)ALSInjModeEnum.Layer_2, (int)ALSInjModeEnum.Layer_3 });
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_L2Volume.DoubleProperty,
                                               m_Mode.IntProperty, new int[] { (int)ALSInjModeEnum.Layer_2, (int)ALSInjModeEnum.Layer_3 });
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_L3AirGap.DoubleProperty,
                                               m_Mode.IntProperty, new int[] { (int)ALSInjModeEnum.Layer_3 });
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_L3Volume.DoubleProperty,
                                               m_Mode.IntProperty, new int[] { (int)ALSInjModeEnum.Layer_3 });
        }

        private void OnBatchPreflightSample(SamplePreflightEventArgs args)
        {
            // Only samples whose program uses the inject command and that are not blank runs get
            // the volume check.
            if (Preflighting.IsUsed(args.SamplePreflight.RunContext, m_InjectHandler.InjectCommand) && !IsBlankRun(args))
                CheckAccumulateSyringeVolume(args);
        }

        private bool IsBlankRun(SamplePreflightEventArgs args)
        {
            // A blank sample counts as a blank run only when its inject command has no assigned
            // sample name.
            bool sampleNameAssigned = Preflighting.IsCommandParameterValueAssigned(args.SamplePreflight.RunContext, m_InjectHandler.InjectCommand,
                                                            StandardPropertyID.SampleName.ToString(), (int)CommandParameterValueType.Assigned);
            return args.SamplePreflight.SampleType == SampleType.Blank && !sampleNameAssigned;
        }

        private void CheckAccumulateSyringeVolume(SamplePreflightEventArgs args)
        {
            IRunContext runContext = args.SamplePreflight.RunContext;
            int mode = Preflighting.GetPgmOrActualValue(runContext, m_Mode.IntProperty);
            // The total starts with the sample's inject volume, and an inject volume set in the
            // program overrides it.
            double injectVol = args.SamplePreflight.InjectVolume;
            double? volume = Preflighting.GetValue(runContext, m_InjectHandler.VolumeProperty);
            if (volume != null)
                injectVol = (double)volume;

            // Only the layered modes are summed; in every other mode this check does nothing.
            if (mode == (int)ALSInjModeEnum.Layer_2 || mode == (int)ALSInjModeEnum.Layer_3)
            {
                switch (mode)
                {
                    case (int)ALSInjModeEnum.Layer_2:
                        // For example, inject 2.0 + air gap 0.2 + L2 volume 2.0 + L2 air gap 0.2
                        // gives 4.4.
                        injectVol += Preflighting.GetPgmOrActualValue(runContext, m_AirGap.DoubleProperty) +
                                     Preflighting.GetPgmOrActualValue(runContext, m_L2Volume.DoubleProperty) +
                                     Preflighting.GetPgmOrActualValue(runContext, m_L2AirGap.DoubleProperty);
                        break;
                    case (int)ALSInjModeEnum.Layer_3:
                        // Layer 3 adds the L3 volume and L3 air gap on top of the Layer 2 sum.
                        injectVol += Preflighting.GetPgmOrActualValue(runContext, m_AirGap.DoubleProperty) +
                                     Preflighting.GetPgmOrActualValue(runContext, m_L2Volume.DoubleProperty) +
                                     Preflighting.GetPgmOrActualValue(runContext, m_L2AirGap.DoubleProperty) +
                                     Preflighting.GetPgmOrActualValue(runContext, m_L3Volume.DoubleProperty) +
                                     Preflighting.GetPgmOrActualValue(runContext, m_L3AirGap.DoubleProperty);
                        break;
                }
                int digits = m_Syringe.DoubleProperty.DataType.Digits;
                // Both sides are rounded to the syringe digits, so tiny floating-point remainders
                // do not trigger the warning. For example, 4.4 against a 5 µl syringe passes,
                // while 5.4 warns with the sample number.
                if (Math.Round(injectVol, digits) > Math.Round(m_Syringe.DoubleProperty.Value ?? DUMMY_SYRINGE_SIZE, digits))
                {
                    AuditMessage(AuditLevel.Warning, string.Format(InjectorResources.ERR_SYRINGE_SIZE_EXCEEDED, args.SamplePreflight.Number));
                }
            }
        }

        private void PrepCmdInit_OnCommand(CommandEventArgs args)
        {
            string gcPosition = GetTurretPositionFromCmdAgrument(args, PrepCmdInit, TO_PARAMETER);
            // Ready drops to 0 before posting and returns to 1 only through
            // PrepCmdDone_OnExecuted.
            m_Ready.Update(0);
            // The Init transaction carries the error callback, the tower and a Done transaction
            // whose callback is PrepCmdDone_OnExecuted.
            Communication.GetCommunication().PostSamplePrepTransaction(new InitSamplePrepTransaction(ReportSamplePrepError,
                                                                             m_Tower, new DoneSamplePrepTransaction(PrepCmdDone_OnExecuted, m_Tower)));
        }

        // help method
        private string GetTurretPositionFromCmdAgrument(CommandEventArgs args, ICommand command, string parameterName)
        {
            string gcParameter = string.Empty;
            // A missing or unset parameter gives an empty string, which goes into its transaction
            // slot as it is.
            IIntParameterValue parameterValue = args.ParameterValue(command.FindParameter(parameterName)) as IIntParameterValue;
            if (parameterValue != null && parameterValue.Value != null)
            {
                gcParameter = CmdTurretPositions.GetGCParameter((int)parameterValue.Value);
            }
            return gcParameter;
        }

        // help method
        private string GetWashFromPositionFromCmdAgrument(CommandEventArgs args, ICommand command, string parameterName)
        {
            string gcParameter = string.Empty;
            // Same as the turret helper, but it maps through CmdWashPositions, matching the named
            // values of the Wash From type.
            IIntParameterValue parameterValue = args.ParameterValue(command.FindParameter(parameterName)) as IIntParameterValue;
            if (parameterValue != null && parameterValue.Value != null)
            {
                gcParameter = CmdWashPositions.GetGCParameter((int)parameterValue.Value);
            }
            return gcParameter;
        }

        private void PrepCmdDone_OnCommand(CommandEventArgs args)
        {
            // The completion callback of this Done transaction reports any error and restores
            // Ready.
            Communication.GetCommunication().PostSamplePrepTransaction(new DoneSamplePrepTransaction(PrepCmdDone_OnExecuted, m_Tower));
        }

        /// <summary>
        /// This event is called when done command has been executed by device. Updates display.
        /// </summary>
        private void PrepCmdDone_OnExecuted(int errorCode)
        {
            // Ready is restored even when the error code is nonzero.
            ReportSamplePrepError(errorCode);
            m_Ready.Update(1);
        }

        private void PrepCmdDispense_OnCommand(CommandEventArgs args)
        {
            string gcFrom = GetTurretPositionFromCmdAgrument(args, m_PrepCmdDispense, FROM_PARAMETER);
            string gcTo = GetTurretPositionFromCmdAgrument(args, m_PrepCmdDispense, TO_PARAMETER);
            // The values come back by index in the order of intParaNames: 0 Volume, 1 Delay, 2
            // AirGap.
            string[] intParaNames = { VOLUME_PARAMETER, DELAY_PARAMETER, AIRGAP_PARAMETER };
            string[] intParaValues = CommandParameterHelper.GetIntParameterAsStrings(args, m_PrepCmdDispense, intParaNames);
            string gcOffset = GetOffsetFromCmdAgrument(args, m_PrepCmdDispense, OFFSET_PARAMETER);

            // Eight positional slots: From, To, Volume, Offset, two empty slots, Delay, AirGap.
            // Slot positions matter, so any new value must keep this order.
            Communication.GetCommunication().PostSamplePrepTransaction(new BaseSamplePrepTransaction(ReportSamplePrepError,
                                            m_Tower, "DISP", new string[] { gcFrom, gcTo, intParaValues[0], gcOffset, string.Empty, string.Empty, intParaValues[1], intParaValues[2] }));
        }

        private string GetOffsetFromCmdAgrument(CommandEventArgs args, ICommand command, string parameter)
        {
            string gcParameter = string.Empty;
            IDoubleParameterValue parameterValue = args.ParameterValue(command.FindParameter(parameter)) as IDoubleParameterValue;
            if (parameterValue != null && parameterValue.Value != null)
            {
                // For example, 2.5 becomes "25" and -1.5 becomes "-15"; the invariant culture
                // keeps '.' as the decimal separator for fractional results.
                gcParameter = (parameterValue.Value.Value * 10).ToString(CultureInfo.InvariantCulture);
            }
            return gcParameter;
        }

        private void PrepCmdLoad_OnCommand(CommandEventArgs args)
        {
            string gcFrom = GetTurretPositionFromCmdAgrument(args, m_PrepCmdLoad, FROM_PARAMETER);
            string gcOffset = GetOffsetFromCmdAgrument(args, m_PrepCmdLoad, OFFSET_PARAMETER);
            // Indices: 0 SyringePosition, 1 Volume, 2 Mode, 3 AirGap.
            string[] intParaNames = { SYRINGE_POS_PARAMETER, VOLUME_PARAMETER, MODE_PARAMETER, AIRGAP_PARAMETER };
            string[] intParaValues = CommandParameterHelper.GetIntParameterAsStrings(args, m_PrepCmdLoad, intParaNames);

            // Slots: From, SyringePosition, Offset, Volume, Mode, two empty slots, AirGap.
            Communication.GetCommunication().PostSamplePrepTransaction(new BaseSamplePrepTransaction(ReportSamplePrepError,
                                            m_Tower, "LOAD", new string[] { gcFrom, intParaValues[0], gcOffset, intParaValues[1],
                                            intParaValues[2], string.Empty, string.Empty, intParaValues[3]}));
        }

        private void PrepCmdPump_OnCommand(CommandEventArgs args)
        {
            string gcFrom = GetTurretPositionFromCmdAgrument(args, m_PrepCmdPump, FROM_PARAMETER);
            string gcOffset = GetOffsetFromCmdAgrument(args, m_PrepCmdPump, OFFSET_PARAMETER);
            string[] intParaNames = { PUMPS_PARAMETER, VOLUME_PARAMETER, DELAY_PARAMETER };
            string[] intParaValues = CommandParameterHelper.GetIntParameterAsStrings(args, m_PrepCmdPump, intParaNames);

            // Pump sends seven slots: From, Pumps, Volume, Offset, two empty slots, Delay.
            Communication.GetCommunication().PostSamplePrepTransaction(new BaseSamplePrepTransaction(ReportSamplePrepError,
                                            m_Tower, "PUMP", new string[] { gcFrom, intParaValues[0], intParaValues[1], gcOffset, string.Empty, string.Empty, intParaValues[2] }));
        }

        private void PrepCmdWait_OnCommand(CommandEventArgs args)
        {
            string[] intParaNames = { DURATION_PARAMETER };
            string[] intParaValues = CommandParameterHelper.GetIntParameterAsStrings(args, m_PrepCmdSleep, intParaNames);
            // Sleep uses its own transaction type, which carries only the duration string.
            Communication.GetCommunication().PostSamplePrepTransaction(new WaitSamplePrepTransaction(ReportSamplePrepError,
                                            m_Tower, intParaValues[0]));
        }

        private void PrepCmdWash_OnCommand(CommandEventArgs args)
        {
            // From maps through the wash positions, while To maps through the turret positions.
            string gcFrom = GetWashFromPositionFromCmdAgrument(args, m_PrepCmdWash, FROM_PARAMETER);
            string gcTo = GetTurretPositionFromCmdAgrument(args, m_PrepCmdWash, TO_PARAMETER);
            string gcOffset = GetOffsetFromCmdAgrument(args, m_PrepCmdWash, OFFSET_PARAMETER);
            string[] intParaNames = { WASHES_PARAMETER, VOLUME_PARAMETER, DELAY_PARAMETER };
            string[] intParaValues = CommandParameterHelper.GetIntParameterAsStrings(args, m_PrepCmdWash, intParaNames);

            // Wash slots: From, Washes, To, Volume, Offset, two empty slots, Delay.
            Communication.GetCommunication().PostSamplePrepTransaction(new BaseSamplePrepTransaction(ReportSamplePrepError,
                                            m_Tower, "WASH", new string[] { gcFrom, intParaValues[0], gcTo, intParaValues[1], gcOffset, string.Empty, string.Empty, intParaValues[2] }));
        }

        private void ReportSamplePrepError(int errorCode)
        {
            // Code 0 means success and is silent. A nonzero code gives an error with the decoded
            // text plus a trace-only line holding the raw code.
            if (errorCode != 0)
            {
                AuditMessage(AuditLevel.Error, string.Format(Resources.ERR_SAMPLE_PREP_STOPPED, SamplerErrorCode.GetErrorString(errorCode)));
                AuditMessage(AuditLevel.TraceOnly, string.Format(Resources.ERR_SAMPLER_ERROR_CODE, errorCode));
            }
        }

        private List<ICommand> GetSamplePrepCommandsWithoutINIT_DONE()
        {
            // Returns a new list of the five prep commands other than Init and Done on each call,
            // so callers may add to it freely.
            return new List<ICommand>() { m_PrepCmdDispense, m_PrepCmdLoad, m_PrepCmdPump, m_PrepCmdSleep, m_PrepCmdWash };
        }

        #endregion
    }
}
