/*
 * Builds and checks the method symbols for a split/splitless inlet, on top of the symbols that
 * InletDevice already makes. CreateCmSymbols runs the base setup first, then the private Create
 * methods in a fixed order, and finally sets the type ID. Each Create method builds one symbol,
 * binds it to a "GC_Method.GC.Inlet[m_StrPos].Setpoints" path and gives it a starting value. Range
 * limits come from Config.ExtendedConfiguration, and the instrument map comes from the device
 * manager. At preflight, PreflightEndReadyCheck uses the integer values of m_Mode to allow each
 * mode-specific setting only in the modes where it applies.
 */
using System;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Agilent.Analytical.WS7890.Client;
using GC7890Driver.Properties;
using System.Security.Cryptography;
using GC7890ConfigHelper;


namespace GC7890Driver
{
    internal class Inlet_SS_Device : InletDevice
    {       
        /// <summary>
        /// Gives the names for the two states of m_SeptumPurgeMode; the symbol is built with
        /// typeof(SeptumPurgeModes), and its initial value 0 maps to Standard.
        /// </summary>
        private enum SeptumPurgeModes
        {
            Standard = 0,
            Switched = 1
        }

        /// <summary>
        /// Boolean symbol whose two states are named by SeptumPurgeModes and stored at the
        /// SeptumPurgeSwitching method path.
        /// </summary>
        protected CmBoolSymbol m_SeptumPurgeMode;
        /// <summary>
        /// Inlet mode as an integer from 0 to 3; the preflight checks compare against these same
        /// integers, so they must stay in step with CreateMode.
        /// </summary>
        protected CmIntSymbol m_Mode;
        protected CmDoubleSymbol m_SplitRatio;
        protected CmDoubleSymbol m_PulsePressure;
        protected CmDoubleSymbol m_PulseTime;
        /// <summary>
        /// On/off switch that m_GasSaverFlow and m_GasSaverTime are attached to in CreateCmSymbols.
        /// </summary>
        protected CmOnOffSymbol m_GasSaver;
        protected CmDoubleSymbol m_GasSaverFlow;
        protected CmDoubleSymbol m_GasSaverTime;
        protected CmDoubleSymbol m_PurgeFlow;
        protected CmDoubleSymbol m_PurgeTime;          
        
        public Inlet_SS_Device(IDDK ddk, InletConfig InletCfg, DeviceManager DeviceMgr)
            : base (ddk, InletCfg, DeviceMgr)
        {
        }

        /// <summary>
        /// Returns false if the base setup fails or if any step here throws, and true only when
        /// every symbol was created and the type ID was set.
        /// </summary>
        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            // Stops before any inlet-specific symbol is created if the shared inlet symbols could
            // not be made.
            if (!base.CreateCmSymbols(ParentDevice))
                return false;

            try
            {                                                                                               
                CreateSeptumPurgeMode();
                CreateMode();
                CreateSplitRatio();
                CreatePulsePressure();
                CreatePulseTime();                          
                // m_GasSaver must exist before the two Attach calls below use its
                // OnPropertyCallback_OnOff; reordering would throw, and the catch would turn that
                // into a false return.
                CreateGasSaver();       
                CreateGasSaverFlow();
                // Makes the gas saver flow depend on the GasSaver symbol being in the On state.
                this.m_GasSaverFlow.Attach(
                    new DependendPropertyCallback(this.m_GasSaver.OnPropertyCallback_OnOff),
                    OnOffState.On); 
                CreateGasSaverTime();
                this.m_GasSaverTime.Attach(
                    new DependendPropertyCallback(this.m_GasSaver.OnPropertyCallback_OnOff),
                    OnOffState.On);  
                CreatePurgeFlow();
                CreatePurgeTime();     

                // Runs last, so it is reached only when every Create call and Attach call above
                // has succeeded.
                this.m_TypeID.InitialUpdate(new int?(3));

            }
            catch (Exception e)
            {
                // Only the message is traced, and the method returns false; fields assigned before
                // the throw keep their new symbols.
                System.Diagnostics.Trace.WriteLine(e.Message);
                return false;
            }

            return true;
        }

        private void CreateSeptumPurgeMode()
        {
            this.m_SeptumPurgeMode = new CmBoolSymbol(
                this.m_DDK,
                this.m_DdkDevicePointer,
                null,
                "SeptumPurgeMode",
                InletResources.HID_SEPTUMPURGEMODE,
                typeof(SeptumPurgeModes));           
            m_SeptumPurgeMode.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.SeptumPurgeSwitching",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.SeptumPurgeSwitching"
                );
            m_SeptumPurgeMode.CustomizeSymbol(true);
            this.m_SeptumPurgeMode.InitialUpdate(new int?(0));
        }

        private void CreateMode()
        {
            // Names and values form parallel arrays: Split=0, Splitless=1, PulsedSplit=2,
            // PulsedSplitless=3, and the preflight checks depend on these values.
            string[] strArray = new string[] { "Split", "Splitless", "PulsedSplit", "PulsedSplitless" };
            int[] nums = new int[] { 0, 1, 2, 3 };
            // The range is taken from the ends of nums, so here it runs from 0 to 3; adding a mode
            // at the end of both arrays widens the range without changing this call.
            this.m_Mode = new CmIntSymbol(
                this.m_DDK,
                this.m_DdkDevicePointer,
                null,
                "Mode",
                InletResources.HID_SS_MODE,
                nums[0],
                nums[nums.Length - 1],
                "",
                strArray,
                nums);
            m_Mode.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.Mode",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.Mode"
                );
            m_Mode.CustomizeSymbol(true);
            // Starts in mode 1, which is Splitless by the arrays above.
            this.m_Mode.InitialUpdate(new int?(1));

        }

        private void CreateSplitRatio()
        {
            // Split ratio limits come from the extended configuration and start at 1. At preflight
            // this value is allowed only in modes 0 and 2.
            this.m_SplitRatio = new CmDoubleSymbol(
                this.m_DDK, 
                this.m_DdkDevicePointer, 
                null, 
                "SplitRatio", 
                InletResources.HID_SPLITRATIO,
                Config.ExtendedConfiguration.MinSplitRatio,
                Config.ExtendedConfiguration.MaxSplitRatio,
                1,
                "", 
                null, 
                null,
                this.m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
            m_SplitRatio.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.SplitRatio",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.SplitRatio"
                );
            m_SplitRatio.CustomizeSymbol(true);
            this.m_SplitRatio.InitialUpdate(new double?(1));

        }

        /// <summary>
        /// Purge flow uses the device's flow unit, and its limits come from the extended
        /// configuration. It starts at 0 and is allowed only in modes 1 and 3.
        /// </summary>
        private void CreatePurgeFlow()               
        {
            this.m_PurgeFlow = new CmDoubleSymbol(
                this.m_DDK, 
                this.m_DdkDevicePointer, 
                null, 
                "PurgeFlow", 
                InletResources.HID_PURGEFLOW,
                Config.ExtendedConfiguration.MinPurgeFlow,
                Config.ExtendedConfiguration.MaxPurgeFlow, 
                1, 
                this.SymbolUnitFlow,
                null, 
                null, 
                this.m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
            m_PurgeFlow.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeFlow",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeFlow"
                );
            m_PurgeFlow.CustomizeSymbol(true);
            this.m_PurgeFlow.InitialUpdate(new double?(0));
        }

        private void CreatePurgeTime()
        {
            // Purge time is in minutes and has its own configured limits. It starts at 0 and is
            // allowed only in the splitless modes, 1 and 3.
            this.m_PurgeTime = new CmDoubleSymbol(
                this.m_DDK, 
                this.m_DdkDevicePointer, 
                null, 
                "PurgeTime", 
                InletResources.HID_PURGETIME,
                Config.ExtendedConfiguration.MinPurgeTime,
                Config.ExtendedConfiguration.MaxPurgeTime, 
                2, 
                "min",
                null, 
                null, 
                this.m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
            m_PurgeTime.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeTime",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeTime"
                );
            m_PurgeTime.CustomizeSymbol(true);
            this.m_PurgeTime.InitialUpdate(new double?(0));
        }

        private void CreatePulsePressure()
        {
            // Pulse pressure reuses the general pressure limits from the configuration, not
            // dedicated pulse limits, and uses the device's pressure unit.
            this.m_PulsePressure = new CmDoubleSymbol(
                this.m_DDK, 
                this.m_DdkDevicePointer, 
                null, 
                "PulsePressure", 
                InletResources.HID_PULSEPRESSURE,
                Config.ExtendedConfiguration.MinPressure,
                Config.ExtendedConfiguration.MaxPressure, 
                2, 
                this.SymbolUnitPressure,
                null, 
                null, 
                this.m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
            m_PulsePressure.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PulsePressure",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PulsePressure"
                );
            m_PulsePressure.CustomizeSymbol(true);
            this.m_PulsePressure.InitialUpdate(new double?(0));
        }

        private void CreatePulseTime()
        {
            // Pulse time is in minutes and is checked at preflight only for the pulsed modes, 2
            // and 3.
            this.m_PulseTime = new CmDoubleSymbol(
                this.m_DDK, 
                this.m_DdkDevicePointer, 
                null, 
                "PulseTime", 
                InletResources.HID_PULSETIME,
                Config.ExtendedConfiguration.MinPulseTime,
                Config.ExtendedConfiguration.MaxPulseTime, 
                2, 
                "min",
                null, 
                null, 
                this.m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
            m_PulseTime.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PulseTime",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PulseTime"
                );
            m_PulseTime.CustomizeSymbol(true);
            this.m_PulseTime.InitialUpdate(new double?(0));
        }

        private void CreateGasSaver()
        {
            // Unlike the numeric symbols, this one takes no range, unit or instrument map; it only
            // has a name and a help text.
            this.m_GasSaver = new CmOnOffSymbol(
                this.m_DDK, 
                this.m_DdkDevicePointer, 
                "GasSaver",
                InletResources.HID_GASSAVER);
            m_GasSaver.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.State",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.State"
                 );
            m_GasSaver.CustomizeSymbol(true);
            // Starts at 0. The dependent flow and time symbols are tied to the On state, not to
            // this starting value.
            this.m_GasSaver.InitialUpdate(new int?(0));
        }
       
        private void CreateGasSaverFlow()
        {
            // Gas saver flow uses the flow unit, and its limits come from the extended
            // configuration. Attaching it to m_GasSaver happens in CreateCmSymbols, not here.
            this.m_GasSaverFlow = new CmDoubleSymbol(
                this.m_DDK, 
                this.m_DdkDevicePointer, 
                null, 
                "GasSaverFlow", 
                InletResources.HID_GASSAVERFLOW,
                Config.ExtendedConfiguration.MinGasSaverFlow,
                Config.ExtendedConfiguration.MaxGasSaverFlow, 
                2, 
                this.SymbolUnitFlow,
                null, 
                null, 
                this.m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
            m_GasSaverFlow.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Flow",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Flow"
                );
            m_GasSaverFlow.CustomizeSymbol(true);
            this.m_GasSaverFlow.InitialUpdate(new double?(0));
        }

        private void CreateGasSaverTime()
        {
            // Gas saver time is in minutes with configured limits, and it is attached to
            // m_GasSaver in CreateCmSymbols after creation.
            this.m_GasSaverTime = new CmDoubleSymbol(
                this.m_DDK, 
                this.m_DdkDevicePointer, 
                null, 
                "GasSaverTime", 
                InletResources.HID_GASSAVERTIME,
                Config.ExtendedConfiguration.MinGasSaverTime,
                Config.ExtendedConfiguration.MaxGasSaverTime, 
                2, 
                "min",
                null, 
                null, 
                this.m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
            m_GasSaverTime.CustomizeSymbol(
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Time",
                "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Time"
                );
            m_GasSaverTime.CustomizeSymbol(true);
            this.m_GasSaverTime.InitialUpdate(new double?(0));
        }

        /// <summary>
        /// Runs the base inlet checks first, then gives each mode-specific setting the list of
        /// m_Mode values in which it may be set. The mode numbers follow the arrays in CreateMode.
        /// </summary>
        public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndReadyCheck(pgmContext);
            
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext,
                  this.m_PurgeFlow.DoubleProperty, this.m_Mode.IntProperty, new int[] { 1, 3 }
                ); // Only Splitless, Pulsed Splitless
            // Purge time follows the same splitless-only rule as purge flow, modes 1 and 3.
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext,
                 this.m_PurgeTime.DoubleProperty, this.m_Mode.IntProperty, new int[] { 1, 3 }
               );                                     
            // Septum purge mode is also limited to modes 1 and 3. Because it is a boolean symbol,
            // its IntProperty is passed here rather than a double property.
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext,
                      this.m_SeptumPurgeMode.IntProperty, this.m_Mode.IntProperty, new int[] { 1, 3 }
                    );
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext,
                   this.m_SplitRatio.DoubleProperty, this.m_Mode.IntProperty, new int[] { 0, 2 }
                 ); // Only Split, Pulsed Split
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext,
                   this.m_PulsePressure.DoubleProperty, this.m_Mode.IntProperty, new int[] { 2, 3 }
                 ); // Only PulsedSplit, PulsedSplitless
            Preflighting.SetOnlyInCertainModes(m_DdkDevicePointer, pgmContext,
                   this.m_PulseTime.DoubleProperty, this.m_Mode.IntProperty, new int[] { 2, 3 }
                 ); // Only PulsedSplit, PulsedSplitless
        }        
    }
}
