/*
 * Publishes the setpoints of one PTV inlet as Chromeleon symbols and checks, before a program
 * runs, which of them go with the selected injection mode. CreateCmSymbols first lets the base
 * InletDevice create the shared inlet symbols, then builds the PTV ones, each through a Create
 * method. Each Create method follows the same order: construct the symbol with limits from the
 * inlet's extended configuration, bind it to a GC_Method path keyed by m_StrPos, then give it a
 * start value. PreflightEndReadyCheck ties the mode-specific setpoints to the Mode values 0 to 4
 * set up in CreateMode.
 */
using System;
using Mivotor.Chromeleon.DDK;

namespace GC7890Driver
{
    //Describes the PTV Inlet
    internal class Inlet_PTV_Device : InletDevice
    {
        //Variables and Symbols
        //Operation
        protected CmIntSymbol m_Mode = null;
        /// <summary>
        /// Split ratio is unitless; its limits come from MinSplitRatio and MaxSplitRatio in the
        /// configuration.
        /// </summary>
        protected CmDoubleSymbol m_SplitRatio = null;
        /// <summary>
        /// Pulse pressure and pulse time are tied to the pulsed modes 2 and 3 in
        /// PreflightEndReadyCheck.
        /// </summary>
        protected CmDoubleSymbol m_PulsePressure = null;
        protected CmDoubleSymbol m_PulseTime = null;

        /// <summary>
        /// Gas saver on/off state; the gas saver flow and time symbols below are attached to its On
        /// state.
        /// </summary>
        protected CmOnOffSymbol m_GasSaver = null;
        protected CmDoubleSymbol m_GasSaverFlow = null;
        protected CmDoubleSymbol m_GasSaverTime = null;

        /// <summary>
        /// Purge settings are tied to modes 1, 3 and 4 in PreflightEndReadyCheck; vent settings are
        /// tied to mode 4 only.
        /// </summary>
        protected CmDoubleSymbol m_PurgeFlow = null;
        protected CmDoubleSymbol m_PurgeTime = null;
        protected CmDoubleSymbol m_VentEndTime = null;
        protected CmDoubleSymbol m_VentFlow = null;
        protected CmDoubleSymbol m_VentPressure = null;
        
        //methods
        public Inlet_PTV_Device(IDDK ddk, GC7890ConfigHelper.InletConfig InletCfg, DeviceManager DeviceMgr)
            : base(ddk, InletCfg, DeviceMgr)
        {
        }

        /// <summary>
        /// Creates Symbols and Commands
        /// </summary>
        /// <param name="ParentDevice">Parent Symbol</param>
        /// <returns>True, if Symbols were successfully created</returns>
        override public bool CreateCmSymbols(Mivotor.Chromeleon.Symbols.IDevice ParentDevice)
        {
            // Base symbols are created first; if that fails, none of the PTV symbols are built.
            if (false == base.CreateCmSymbols(ParentDevice)) return false;

            // Any exception from a Create call is caught below, so a partly built symbol set is
            // reported as a failure instead of being thrown.
            try
            {
                // Create Operation symbols
                CreateMode();
                // Mode comes first because later code reads m_Mode.IntProperty when pairing
                // setpoints with modes.
                CreateSplitRatio();
                CreatePulsePressure(); 
                CreatePulseTime();

                // CreateGasSaver must run before the two Attach calls, because they build a
                // delegate on m_GasSaver; if it were still null the delegate creation would throw
                // and the method would return false.
                CreateGasSaver();
                CreateGasSaverFlow();
                // Makes GasSaverFlow depend on the gas saver symbol's OnOff callback, with On as
                // the state passed to it.
                m_GasSaverFlow.Attach(new DependendPropertyCallback(this.m_GasSaver.OnPropertyCallback_OnOff),
                                                Agilent.Analytical.WS7890.Client.OnOffState.On);
                CreateGasSaverTime();
                m_GasSaverTime.Attach(new DependendPropertyCallback(this.m_GasSaver.OnPropertyCallback_OnOff),
                                                Agilent.Analytical.WS7890.Client.OnOffState.On);

                // The purge and vent symbols have no dependencies, so their creation order only
                // affects the order in which they are registered.
                CreatePurgeFlow();
                CreatePurgeTime();
                CreateVentEndTime();
                CreateVentFlow();
                CreateVentPressure();

                //General
                m_TypeID.InitialUpdate(4);
            }
            catch (Exception e)
            {
                // Only the exception message is traced; the caller learns of the failure from the
                // false return value.
                System.Diagnostics.Trace.WriteLine(e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The Mode symbol is an int symbol limited to the listed values, each shown under the
        /// label at the same index.
        /// </summary>
        private void CreateMode()
        {
            //Create Mode
            string[] strEnumLabels = new string[] { "Split", "Splitless", "PulsedSplit", "PulsedSplitless", "SolventVent" };
            // Labels and values are matched by index, so any new mode must be added to both arrays
            // at the same position.
            int[] enumValues = new int[] { 0, 1, 2, 3, 4 };

            // The limits are taken from the ends of the value array: min enumValues[0] = 0, max
            // enumValues[4] = 4.
            m_Mode = new CmIntSymbol(m_DDK, m_DdkDevicePointer, null, "Mode", Properties.InletResources.HID_VI_MODE, enumValues[0], enumValues[enumValues.Length - 1], "", strEnumLabels, enumValues);
            //Customize symbol.

            m_Mode.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.Mode",
                                   "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.Mode");

            m_Mode.CustomizeSymbol(true);
            // The start value is enumValues[1] = 1, which is the "Splitless" label.
            m_Mode.InitialUpdate(enumValues[1]);
        }

        /// <summary>
        /// The symbol is built with an empty unit string and the extended-configuration split ratio
        /// range, scoped with the instrument map for the timebase the inlet is installed on.
        /// </summary>
        void CreateSplitRatio()
        {
            //Create split ratio
            m_SplitRatio = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null, "SplitRatio", Properties.InletResources.HID_SPLITRATIO,
                                              Config.ExtendedConfiguration.MinSplitRatio, Config.ExtendedConfiguration.MaxSplitRatio, 1, "",
                                              null, null, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            //customize split ratio symbol
            m_SplitRatio.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.SplitRatio",
                                         "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.SplitRatio");

            m_SplitRatio.CustomizeSymbol(true);
            // The start value of 1 must fall within MinSplitRatio..MaxSplitRatio from the
            // configuration.
            m_SplitRatio.InitialUpdate(1);
        }
        /// <summary>
        /// Purge flow uses the driver's SymbolUnitFlow unit and the configured purge flow range.
        /// </summary>
        void CreatePurgeFlow()
        {
            //Create Purge Flow
            m_PurgeFlow = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null, "PurgeFlow", Properties.InletResources.HID_PURGEFLOW,
                                             Config.ExtendedConfiguration.MinPurgeFlow, Config.ExtendedConfiguration.MaxPurgeFlow, 1, SymbolUnitFlow,
                                             null, null, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            //customize Purge Flow symbol
            m_PurgeFlow.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeFlow",
                                        "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeFlow");

            m_PurgeFlow.CustomizeSymbol(true);
            m_PurgeFlow.InitialUpdate(0);
        }

        /// <summary>
        /// Purge time is given in minutes ("min"), within the configured purge time range.
        /// </summary>
        void CreatePurgeTime()
        {
            //Create Purge Time        
            m_PurgeTime = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null, "PurgeTime", Properties.InletResources.HID_PURGETIME,
                                             Config.ExtendedConfiguration.MinPurgeTime, Config.ExtendedConfiguration.MaxPurgeTime, 2, "min",
                                             null, null, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            //customize Purge Time symbol
            m_PurgeTime.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeTime",
                                        "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeTime");

            m_PurgeTime.CustomizeSymbol(true);
            m_PurgeTime.InitialUpdate(0);
        }

        /// <summary>
        /// Pulse pressure uses SymbolUnitPressure and the same MinPressure..MaxPressure range used
        /// for inlet pressure.
        /// </summary>
        void CreatePulsePressure()
        {
            //Create Pulse pressure
            m_PulsePressure = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null, "PulsePressure", Properties.InletResources.HID_PULSEPRESSURE,
                                                 Config.ExtendedConfiguration.MinPressure, Config.ExtendedConfiguration.MaxPressure, 2, SymbolUnitPressure,
                                                 null, null, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            //customize Pulse pressure symbol
            m_PulsePressure.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PulsePressure",
                                            "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PulsePressure");

            m_PulsePressure.CustomizeSymbol(true);
            m_PulsePressure.InitialUpdate(0);
        }

        /// <summary>
        /// Pulse time is in minutes, within MinPulseTime..MaxPulseTime.
        /// </summary>
        void CreatePulseTime()
        {
            //Create Pulse Time
            m_PulseTime = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null, "PulseTime", Properties.InletResources.HID_PULSETIME,
                                             Config.ExtendedConfiguration.MinPulseTime, Config.ExtendedConfiguration.MaxPulseTime, 2, "min",
                                             null, null, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            //customize Pulse Time symbol
            m_PulseTime.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PulseTime",
                                        "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PulseTime");

            m_PulseTime.CustomizeSymbol(true);
            m_PulseTime.InitialUpdate(0);
        }

        /// <summary>
        /// Unlike the double symbols, the on/off symbol is built with no limits or instrument map.
        /// </summary>
        private void CreateGasSaver()
        {
            m_GasSaver = new CmOnOffSymbol(m_DDK, m_DdkDevicePointer, "GasSaver", Properties.InletResources.HID_GASSAVER);

            m_GasSaver.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.State",
                                       "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.State");

            m_GasSaver.CustomizeSymbol(true);
            // The start value 0 leaves the gas saver in its first state.
            m_GasSaver.InitialUpdate(0);
        }

        /// <summary>
        /// Gas saver flow is created before its Attach call in CreateCmSymbols, which needs
        /// m_GasSaverFlow to be non-null.
        /// </summary>
        void CreateGasSaverFlow()
        {
            //Create Gas Saver Flow
            m_GasSaverFlow = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null, "GasSaverFlow", Properties.InletResources.HID_GASSAVERFLOW,
                                                Config.ExtendedConfiguration.MinGasSaverFlow, Config.ExtendedConfiguration.MaxGasSaverFlow, 2, SymbolUnitFlow,
                                                null, null, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            //customize Gas Saver Flow symbol
            m_GasSaverFlow.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Flow",
                                           "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Flow");

            m_GasSaverFlow.CustomizeSymbol(true);
            m_GasSaverFlow.InitialUpdate(0);
        }

        /// <summary>
        /// Gas saver time is in minutes, within MinGasSaverTime..MaxGasSaverTime.
        /// </summary>
        void CreateGasSaverTime()
        {
            //Create Gas Saver Time
            m_GasSaverTime = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null, "GasSaverTime", Properties.InletResources.HID_GASSAVERTIME,
                                                Config.ExtendedConfiguration.MinGasSaverTime, Config.ExtendedConfiguration.MaxGasSaverTime, 2, "min",
                                                null, null, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));


            //customize Gas Saver Time symbol
            m_GasSaverTime.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Time",
                                           "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Time");

            m_GasSaverTime.CustomizeSymbol(true);
            m_GasSaverTime.InitialUpdate(0);
        }

        /// <summary>
        /// The symbol is named VentEndTime but is bound to the method path ending in
        /// Operation.VentTime.
        /// </summary>
        void CreateVentEndTime()
        {
            //Create VentEnd Time
            m_VentEndTime = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null, "VentEndTime", Properties.InletResources.HID_VENTENDTIME,
                                               Config.ExtendedConfiguration.MinVentEndTime, Config.ExtendedConfiguration.MaxVentEndTime, 2, "min",
                                               null, null, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            //customize VentEnd Time symbol
            m_VentEndTime.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.VentTime",
                                          "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.VentTime");

            m_VentEndTime.CustomizeSymbol(true);
            m_VentEndTime.InitialUpdate(0);
        }

        /// <summary>
        /// Vent flow uses SymbolUnitFlow and the configured vent flow range.
        /// </summary>
        void CreateVentFlow()
        {
            //Create Vent Flow
            m_VentFlow = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null, "VentFlow", Properties.InletResources.HID_VENTENDFLOW,
                                            Config.ExtendedConfiguration.MinVentFlow, Config.ExtendedConfiguration.MaxVentFlow, 2, SymbolUnitFlow,
                                            null, null, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            //customize Vent Flow symbol
            m_VentFlow.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.VentFlow",
                                       "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.VentFlow");

            m_VentFlow.CustomizeSymbol(true);
            m_VentFlow.InitialUpdate(0);
        }

        /// <summary>
        /// Vent pressure uses SymbolUnitPressure and its own MinVentPressure..MaxVentPressure
        /// range, separate from the inlet pressure range.
        /// </summary>
        void CreateVentPressure()
        {
            //Create Vent Pressure
            m_VentPressure = new CmDoubleSymbol(m_DDK, m_DdkDevicePointer, null, "VentPressure", Properties.InletResources.HID_VENTENDPRESSURE,
                                                Config.ExtendedConfiguration.MinVentPressure, Config.ExtendedConfiguration.MaxVentPressure, 2, SymbolUnitPressure,
                                                null, null, m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            //customize Vent Pressure symbol
            m_VentPressure.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.VentPressure",
                                           "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.VentPressure");

            m_VentPressure.CustomizeSymbol(true);
            m_VentPressure.InitialUpdate(0);
        }


        //Injector has 3 additional supported ramps
        protected override int NumberOfSupportedTemperatureRamps()
        {
            // A fixed count; it does not depend on the configuration.
            return 3;
        }

        /// <summary>
        /// Validates setpoints for writing program.
        /// </summary>
        override public void PreflightEndSemanticCheck(Mivotor.Chromeleon.Symbols.PreflightEventArgs pgmContext)
        {
            //Checks setpoints for validity of all device properties
            base.PreflightEndSemanticCheck(pgmContext);

            //additional checks
            Preflighting.RampConstraints(m_DdkDevicePointer, pgmContext, m_TempNom);
        }

        /// <summary>
        /// Checks for missing setpoints.
        /// </summary> 
        override public void PreflightEndReadyCheck(Mivotor.Chromeleon.Symbols.PreflightEventArgs pgmContext)
        {
            // The base inlet checks run first; the calls below add the PTV mode rules.
            base.PreflightEndReadyCheck(pgmContext);
            // Each call passes a setpoint, the Mode property and the Mode values that the setpoint
            // belongs to; vent end time goes with mode 4 (SolventVent) only.
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_VentEndTime.DoubleProperty, m_Mode.IntProperty, new int[] { 4 });
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_VentFlow.DoubleProperty, m_Mode.IntProperty, new int[] { 4 });
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_VentPressure.DoubleProperty, m_Mode.IntProperty, new int[] { 4 });
            // Purge flow and purge time go with Splitless (1), PulsedSplitless (3) and SolventVent
            // (4).
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_PurgeFlow.DoubleProperty, m_Mode.IntProperty, new int[] { 1, 3, 4 });
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_PurgeTime.DoubleProperty, m_Mode.IntProperty, new int[] { 1, 3, 4 });
            // Pulse pressure and pulse time go with the pulsed modes: PulsedSplit (2) and
            // PulsedSplitless (3).
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_PulsePressure.DoubleProperty, m_Mode.IntProperty, new int[] { 2, 3 });
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_PulseTime.DoubleProperty, m_Mode.IntProperty, new int[] { 2, 3 });
            // Split ratio goes only with Split (0) and PulsedSplit (2), so a Splitless (1) program
            // is checked against it with no listed mode.
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext, m_SplitRatio.DoubleProperty, m_Mode.IntProperty, new int[] { 0, 2 });
        }
    }
}
