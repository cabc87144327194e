/*
 * Exposes a GC gas sampling valve as a Chromeleon injector device. Its On command, loop volume and
 * load and inject times are bound to GC method and configuration fields indexed by the valve's
 * configured Index. CreateCmSymbols builds every symbol and the inject handler, and must run
 * before the preflight and connection callbacks, which use those fields. The inject handler's
 * position, offset by GAS_OFFSET, selects a multi-position valve slot. Its inject command posts a
 * sample-source request, an optional multi-position switch and an inject transaction to the shared
 * sequencer, in that order, while preflight turns each On step into a switch-on event on the State
 * symbol.
 */
using System;
using System.Diagnostics;

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;
using Mivotor.Chromeleon.DDK;


using Agilent.Analytical.WS7890.Client;

using GC7890ConfigHelper;
using GC7890Driver.Properties;
using GC7890Sequencer;
using GC7890Client;
using GC7890Communication;
using GC7890Helper;
using CmHelpers;


namespace GC7890Driver
{
    internal partial class Valve_GasSamplingDevice : ValveDevice, IInjector
    {
        /// <summary>
        /// Inject positions are shifted by this amount so they form their own range; position 2003
        /// selects valve slot 3.
        /// </summary>
        private const int GAS_OFFSET = 2000;
        private const string GAS_PREFIX = "Gas";
        public static string GasPrefix { get { return GAS_PREFIX; } }
              
        /// <summary>
        /// Set once in CreateCmSymbols from whether any configured valve is multi-position;
        /// InjectCommand_OnCommand posts a valve switch only when this is true.
        /// </summary>
        bool m_UseMultipositionValve = false;
        /// <summary>
        /// Slot number taken from the last accepted inject position minus GAS_OFFSET; it stays 0
        /// until a position is set.
        /// </summary>
        int m_Position;

        protected CmIntSymbol           m_UIDisapeare = null;
        protected CmOnOffSymbol         m_State = null;
        protected ICommand              m_OnCmd = null;
        protected CmDoubleSymbol        m_LoopVolume = null;
        protected CmDoubleSymbol        m_LoadTime = null;
        protected CmDoubleSymbol        m_InjectTime = null;
        protected IInjectHandler        m_InjectHandler = null;
        protected IStringProperty       m_TrayDescription = null;

        internal Valve_GasSamplingDevice(IDDK ddk, ValveConfig valveConfig, DeviceManager DeviceMgr)
            : base(ddk, valveConfig, DeviceMgr)
        {
        }

        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            // The base symbols must exist first; if they fail, none of this device's symbols are
            // created and false is returned.
            if (!base.CreateCmSymbols(ParentDevice))
                return false;

            try
            {
                // Computed before the symbols are built, from the device manager's valve list as
                // it stands at creation time.
                m_UseMultipositionValve = UseMultipositionValve();

                // This is needed to make sure that this device not appears in the GUI
                CreatemUIDisapeare();

                // Any exception in this chain is traced and reported as failure, and the symbols
                // created before it stay in place.
                CreateState();
                CreateOnCommand();
                CreateLoopVolume();
                CreateLoadTime();
                CreateInjectTime();

                CreateInjectHandler();
                CreateType();

                // Attribute definitions
                IAttributeDefinition attributeDef = m_DdkDevicePointer as IAttributeDefinition;
                // Publishes the configured GC side as a device attribute under the fixed id passed
                // here.
                attributeDef.AddSmall(1055,
                                        Config.ExtendedConfiguration.GCSide);

            }
            catch (Exception ex)
            {
                // Only the message is traced; the false return value is the caller's only signal
                // of failure.
                System.Diagnostics.Trace.WriteLine(ex.Message);
                return false;
            }

            return true;
        }

        private void CreatemUIDisapeare()
        {
            // A hidden int symbol with a range of 0 to 1 and no unit, initialised to 0.
            m_UIDisapeare = new CmIntSymbol( m_DDK, 
                                                m_DdkDevicePointer, 
                                                null, 
                                                "UIDisapeare", 
                                                "Gas sampling valve should not apear in the relay/valve UI", 
                                                0, 
                                                1, 
                                                string.Empty, 
                                                null, 
                                                null);

            m_UIDisapeare.CustomizeSymbol(false);
            m_UIDisapeare.CustomizeSymbol(AuditLevel.Suspended);
            m_UIDisapeare.InitialUpdate(0);
        }

        private void CreateState()
        {
            // Built from the read-only state help text; unlike the on/off valve, it is given no
            // method initial-state binding.
            m_State = new CmOnOffSymbol(m_DDK,
                                            m_DdkDevicePointer,
                                            "State",
                                            ValveResources.HID_STATE_READ_ONLY);

            // Binds the state to this valve's GC status entry; for example, Index 2 gives
            // "GC_Status.Valve[2]".
            string gc_status_customize = string.Format("GC_Status.Valve[{0}]", Config.ExtendedConfiguration.Index);
            m_State.CustomizeSymbol(gc_status_customize);
            m_State.CustomizeSymbol(false);

            // Event features
            m_State.SemanticType = BaseCmSymbol.semanticType.EVENT;
            // The event number is one-based, so Index 0 reports as valve 1.
            m_State.SetEventInformation(EventType.V_SWON, Config.ExtendedConfiguration.Index + 1);

            // Initial updateen
            m_State.InitialUpdate(0);
        }

        private void CreateOnCommand()
        {
            // The On command has no parameters; PrepareMethod turns each of its program steps into
            // a switch-on event, and PreflightEndReadyCheck restricts it to automatic mode.
            m_OnCmd = m_DdkDevicePointer.CreateCommand( "On", 
                                                        ValveResources.HID_GAS_ON_COMMAND);
        }

        private void CreateLoopVolume()
        {
            // Loop volume is a double in mL with three decimals, limited to the configured loop
            // volume range; the inject handler's volume type uses the same range and precision.
            m_LoopVolume = new CmDoubleSymbol(m_DDK,
                                                   m_DdkDevicePointer,
                                                   null,
                                                   "LoopVolume",
                                                   ValveResources.HID_LOOP_VOLUME,
                                                   Config.ExtendedConfiguration.MinLoopVolume,
                                                   Config.ExtendedConfiguration.MaxLoopVolume,
                                                   3,
                                                   "mL",
                                                   null,
                                                   null,
                                                   m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            m_LoopVolume.CustomizeSymbol(true);
            string customizeStr = string.Format("Variable.Valve[{0}].LoopVolume", Config.ExtendedConfiguration.Index);
            // Binds to both the EffectiveConfiguration and the GC_Config copies of
            // Variable.Valve[Index].LoopVolume.
            m_LoopVolume.CustomizeSymbol("EffectiveConfiguration." + customizeStr,
                                         "GC_Config." + customizeStr);

        // Initial updaten
            m_LoopVolume.InitialUpdate(Config.ExtendedConfiguration.MinLoopVolume);
        }

        private void CreateLoadTime()
        {
            // Load time in minutes with three decimals, limited to the configured range and bound
            // to the same method path in both arguments of CustomizeSymbol.
            m_LoadTime = new CmDoubleSymbol(m_DDK,
                                            m_DdkDevicePointer,
                                            null,
                                            "LoadTime",
                                            ValveResources.HID_LOAD_TIME,
                                            Config.ExtendedConfiguration.MinLoadTime,
                                            Config.ExtendedConfiguration.MaxLoadTime,
                                            3,
                                            "min",
                                            null,
                                            null,
                                            m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            m_LoadTime.CustomizeSymbol(true);
            String customizeStr = String.Format("GC_Method.GC.Valve[{0}].GasSamplingValve.LoadTime", Config.ExtendedConfiguration.Index);
            m_LoadTime.CustomizeSymbol(customizeStr, customizeStr);

        // Initial updaten
            m_LoadTime.InitialUpdate(Config.ExtendedConfiguration.MinLoadTime);
        }

        private void CreateInjectTime()
        {
            // Follows the load time pattern, bound to the method's inject time for this valve.
            m_InjectTime = new CmDoubleSymbol(m_DDK,
                                            m_DdkDevicePointer,
                                            null,
                                            "InjectTime",
                                            ValveResources.HID_INJECT_TIME,
                                            Config.ExtendedConfiguration.MinInjectTime,
                                            Config.ExtendedConfiguration.MaxInjectTime,
                                            3,
                                            "min",
                                            null,
                                            null,
                                            m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

            m_InjectTime.CustomizeSymbol(true);

            String customizeStr = String.Format("GC_Method.GC.Valve[{0}].GasSamplingValve.InjectTime", Config.ExtendedConfiguration.Index);
            m_InjectTime.CustomizeSymbol(customizeStr, customizeStr);

        // Initial updaten
            m_InjectTime.InitialUpdate(Config.ExtendedConfiguration.MinInjectTime);
        }

        internal override void PrepareMethod(PreflightData Data)
        {
            base.PrepareMethod(Data);

            // Scans every program step; only command steps that invoke m_OnCmd add an event, and
            // other steps are ignored.
            foreach (IProgramStep eStep in Data.PreflightEventArguments.RunContext.ProgramSteps)
            {
                ICommandStep commandStep = eStep as ICommandStep;
                if (commandStep != null)
                {
                    // AddCommandToGCEvent turns true into 1.0, so an On at 2.5 min adds the event
                    // (2.5, 1.0); no matching off event is added.
                    AddCommandToGCEvent(commandStep, m_OnCmd, true);
                }
            }
        }

        internal override bool OnConnectionEstablished()
        {
            bool bOk = base.OnConnectionEstablished();
            // Seeds the injector volume from the loop volume currently configured on the GC for
            // this valve index; the base result is returned unchanged.
            m_InjectHandler.VolumeProperty.Update(m_DeviceManager.StatusManager.GetGCConfig().Variable.Valve[Config.ExtendedConfiguration.Index].LoopVolume);

            return bOk;
        }

        public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndSemanticCheck(pgmContext);

            // Both injector properties go through the not-present check, the position first and
            // then the volume.
            Preflighting.NotPresentConstraints(m_DdkDevicePointer, 
                                               pgmContext,
                                               m_InjectHandler.PositionProperty);

            Preflighting.NotPresentConstraints(m_DdkDevicePointer,
                                               pgmContext,
                                               m_InjectHandler.VolumeProperty);
        }

        public override void PreflightEndReadyCheck(PreflightEventArgs args)
        {
            base.PreflightEndReadyCheck(args);

            // The On command is limited to automatic mode, while the loop volume may be set only
            // in manual mode.
            Preflighting.OnlySettableInAutomaticMode(m_DdkDevicePointer,
                                                     args,
                                                     m_OnCmd);

            Preflighting.OnlySettableInManualMode(   m_DdkDevicePointer,
                                                     args,
                                                     m_LoopVolume.DoubleProperty);
        }

        #region Error Outputs
        #endregion

        #region Event Handler
        /// <summary>
        /// Creates the inject handler of the valve: its positions are the valve positions plus
        /// GAS_OFFSET, its volume the loop volume, and Inject switches the valve.
        /// </summary>
        private void CreateInjectHandler()
        {
            ITypeDouble volumeType = m_DDK.CreateDouble(Config.ExtendedConfiguration.MinLoopVolume, Config.ExtendedConfiguration.MaxLoopVolume, 3);
            // The position range runs from GAS_OFFSET to GAS_OFFSET plus the slot count, with at
            // least one slot: MaxMultiPosition 6 gives 2000 to 2006, and 0 or less gives 2000 to
            // 2001.
            ITypeInt positionType = m_DDK.CreateInt(GAS_OFFSET, GAS_OFFSET + Math.Max(1, Config.ExtendedConfiguration.MaxMultiPosition));
            m_InjectHandler = m_DdkDevicePointer.CreateInjectHandler(volumeType, positionType);
            // The handler members used by the preflight and connection methods exist only after
            // this method runs, so those methods depend on CreateCmSymbols having succeeded.
            m_InjectHandler.PositionProperty.OnSetProperty += PositionProperty_OnSetProperty;
            m_InjectHandler.VolumeProperty.OnSetProperty += VolumeProperty_OnSetProperty;
            m_InjectHandler.InjectCommand.OnCommand += InjectCommand_OnCommand;
            m_InjectHandler.InjectCommand.OnPreflightCommand += InjectCommand_OnPreflightCommand;
        }

        private void PositionProperty_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs eventArgs = args as SetIntPropertyEventArgs;
            if (eventArgs != null && eventArgs.NewValue != null)
            {
                // Extract the position for this valve
                m_Position = eventArgs.NewValue.Value - GAS_OFFSET;

                // The raw offset value is echoed back to the property while m_Position keeps the
                // slot; for example, 2004 stores slot 4 and reports 2004.
                m_InjectHandler.PositionProperty.Update(eventArgs.NewValue.Value);
            }
            else
            {
                // A missing new value or a non-int argument is reported as an invalid position and
                // leaves both m_Position and the property unchanged.
                m_DdkDevicePointer.AuditMessage(AuditLevel.Error, InjectorResources.MSG_INVALID_POSITION);
            }
        }

        private void VolumeProperty_OnSetProperty(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs eventArgs = args as SetDoublePropertyEventArgs;
            if (eventArgs != null && eventArgs.NewValue != null)
            {
                // The volume is echoed back unchanged; a null value is ignored without a message,
                // unlike a null position.
                m_InjectHandler.VolumeProperty.Update(eventArgs.NewValue.Value);
            }
        }

        private void InjectCommand_OnCommand(CommandEventArgs args)
        {
            /* request sample data soucre
             */
            StartRequestSampleSource startRequestSampleSource = new StartRequestSampleSource();
            // The sample source is addressed by one-based valve orientation, so Index 0 requests
            // valve 1.
            startRequestSampleSource.ItemElementName = ItemChoiceType1.ValveOrientation;
            startRequestSampleSource.Item = Config.ExtendedConfiguration.Index + 1;

            SequenceSampleDataTransaction sampleDataCommand = 
                new SequenceSampleDataTransaction(startRequestSampleSource, 
                                                  (int)GC7890Communication.GC7890Communication.WaitAnswerTimeout.DEFAULT_WAIT);

            // Transactions are posted in this order: the sample source first, then the optional
            // multi-position switch to m_Position, then the inject.
            m_DeviceManager.Sequencer.PostTransaction(sampleDataCommand);

            /* if multiposition-valves available, than do the change
             */
            if (m_UseMultipositionValve)
            {
                // m_Position is cast to uint; it holds the slot from the last accepted position,
                // or 0 if none was set.
                SequenceMultiPositionValveTransaction gasMultipositionCommand = 
                    new SequenceMultiPositionValveTransaction((uint)m_Position);

                m_DeviceManager.Sequencer.PostTransaction(gasMultipositionCommand);
            }

            /* Fire the inject event
             */
            SequenceInjectTransaction injectCommand = new SequenceInjectTransaction();
            m_DeviceManager.Sequencer.PostTransaction(injectCommand);
        }

        private void InjectCommand_OnPreflightCommand(CommandEventArgs args)
        {
            // A manual run only gets a warning; the command is not blocked here.
            if (args.RunContext.IsManual)
            {
                m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, InjectorResources.ERR_NOT_MANUAL_INJECT);
            }
        }
        #endregion


        #region utilities
        private void AddCommandToGCEvent(ICommandStep commandStep, ICommand command, bool state)
        {
            // The comparison is by reference, so a step matches only when it invokes exactly this
            // command object; its retention time is then made positive to become the event time.
            if (commandStep.Command == command)
            {
                double time = Preflighting.GetPositiveRetentionTime(commandStep.Retention);
                m_State.AddGCEvent(time, Convert.ToDouble(state));
            }
        }

        /// <summary>
        /// Check is there any multipoistion valve in the system
        /// </summary>
        private bool UseMultipositionValve()
        {
            // True as soon as any valve in the manager's list, including valves other than this
            // one, has the MULTI_POSITION type; an empty list gives false.
            return m_DeviceManager.ValveDeviceList.Exists(
                delegate(ValveDevice valve)
                {
                    return (valve.Config.ExtendedConfiguration.Type == ValveType.MULTI_POSITION);
                }
            );
        }

        #endregion

        #region IInjector interface
            /// <summary>
            /// Always reports GAS as the injector type.
            /// </summary>
            public InjectorType Type { get { return InjectorType.GAS; } }

        public bool InjectCommandFound(CompareProgramEventHandlerArgs args)
        {
            // True when the inject command is used in either of the two run contexts being
            // compared; the second is checked only if the first has no use.
            return Preflighting.IsUsed(args.RunContext(1), m_InjectHandler.InjectCommand)
                    || Preflighting.IsUsed(args.RunContext(2), m_InjectHandler.InjectCommand);

        }
        #endregion

    }
}
