/*
 * Acts as the top-level DDK device of the GC driver. CreateCmSymbols builds either a single device
 * or a front/back dual device, then creates its properties, command and status symbols and hooks
 * DDK and sequencer events. A program transferred to run becomes a PreflightData snapshot of GC
 * status, config and method. That snapshot is either prepared immediately for manual runs or
 * posted to the sequencer as a normal or emergency transaction. OnPreflightEnd fans semantic,
 * ready and pre-exec checks out to every device in the manager. Sequence start, change and end
 * events keep per-instrument sequence data that the dual-device comparison reads when deciding
 * whether front and back programs can share a run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using GC7890ConfigHelper;
using GC7890Driver.Properties;
using GC7890Communication;
using GC7890Client;
using System.Windows.Forms;
using Agilent.Analytical.WS7890.Client;
using System.Diagnostics;
using GC7890Helper;
using GC7890Sequencer;

namespace GC7890Driver
{
    /// <summary>
    /// Most members work through m_DdkDevicePointer, which is only assigned in CreateCmSymbols, so
    /// that method must succeed before any symbol, handler or preflight method here is used.
    /// </summary>
    internal class MainDevice : CmDevice
    {
        private CmIntSymbol m_Ready;
        private ICommand m_CmdPrivilegeLevel;
        private IIntParameter m_LevelParameter;
        protected IStringProperty m_FirmwareVersion;
        private IIntProperty m_UseSoftStart;
        private CmIntSymbol m_Readiness;
        private CmIntSymbol m_ALSRunState;
        private CmIntSymbol m_GCRunState;
        private IStringProperty m_SerialNumber;
        private IStringProperty m_ModelNumber;
        /// <summary>
        /// Keyed by the instrument ID cast to int. OnSequenceStart adds an entry, OnSequenceChange
        /// overwrites it and OnSequenceEnd removes it. ValidInjetorCombintion looks entries up by
        /// the configured front and back instrument numbers, so those must match the IDs stored
        /// here.
        /// </summary>
        private Dictionary<int, SequencePreflightEventArgs> m_SequenceInfo = new Dictionary<int, Mivotor.Chromeleon.Symbols.SequencePreflightEventArgs>();

        #region Properties

        /// <summary>
        /// Reports the timebase named in the extended configuration; the same value selects the
        /// instrument map in CreateCmSymbols.
        /// </summary>
        internal override TimebaseLocation InstalledOnTimebase
        {
            get { return Config.ExtendedConfiguration.InstalledOnInstrument; }
        }

        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// The handler is attached to the whole AppDomain, so every MainDevice constructed adds one
        /// more subscription and each one receives every unhandled exception in the process.
        /// </summary>
        public MainDevice(IDDK ddk, MainDeviceConfig MainDeviceCfg, DeviceManager DeviceMgr)
            : base(ddk, MainDeviceCfg, DeviceMgr)
        {
            // A catch-all for any exceptions that we did not safely catch by hand
            //   Try writing to the audit trail first, then the event log
            System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }
        #endregion

        #region Cm symbol handling
        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            try
            {
                // An uninstalled device creates no DDK device at all and reports failure to the
                // caller.
                if (!Config.ExtendedConfiguration.Installed)
                    return false;

                long map = m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument);
                long[] map2 = new long[] { m_DeviceManager.GetInstrumentMap(TimebaseLocation.FRONT), m_DeviceManager.GetInstrumentMap(TimebaseLocation.BACK) };
                string[] labels = new string[] { "Front", "Back" };
                // (map & (map - 1)) == 0 holds when map has at most one bit set: 0b0100 & 0b0011 =
                // 0 gives a single device, while 0b0110 & 0b0101 = 0b0100 does not. A single
                // device is also chosen whenever the front or back map is zero; only two non-zero
                // maps plus a multi-bit map give a dual device.
                if (map2[0] == 0 || map2[1] == 0 || (map & (map - 1)) == 0)
                {
                    m_DdkDevicePointer = m_DDK.CreateDevice(Config.ExtendedConfiguration.DeviceName, MainResources.HID_MAIN_DEVICE);
                }
                else
                    m_DdkDevicePointer = m_DDK.CreateGCDualDevice(Config.ExtendedConfiguration.DeviceName, MainResources.HID_MAIN_DEVICE, map2, labels, new CompareProgramsEventHandler(OnComparePrograms));
                m_DdkDevicePointer.ImmediateNotReady = true;
                // The symbol creators run in this order because CollectSharableSymbols reads
                // m_CmdPrivilegeLevel, m_LevelParameter and m_UseSoftStart. Moving it above their
                // creators would store null entries.
                CreateFirmwareVersion();
                Create_PrivilegeLevel_Command();
                CreateReady();
                CreateUseSoftStart();
                CreateReadiness();
                CreateGCRunState();
                CreateALSRunState();
                CreateSerialNo();
                CreateModelNo();
                CollectSharableSymbols();
                CreateDDKNotificationHandler();
                // These sequencer events only forward their values to the DelayTermination and
                // TerminationTimeout properties of the DDK device.
                m_DeviceManager.Sequencer.DelayTerminationEvent += new DelayTerminationEventHandler(DelayTermination);
                m_DeviceManager.Sequencer.TerminationTimeoutEvent += new TerminationTimeoutEventHandler(SetTerminationTimeout);
            }
            catch (Exception e)
            {
                // Any failure is traced and reported as false. Symbols created before the failing
                // step are not removed.
                Trace.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is a command to modify the current privilege level
        /// </summary>
        private void Create_PrivilegeLevel_Command()
        {
            // The allowed range 0..2 matches the three named values, so the cast to PrivilegeLevel
            // in CmdPrivilegeLevel_OnCommand only sees these numbers.
            ITypeInt pLevelType = m_DDK.CreateInt(0, 2);
            pLevelType.AddNamedValue("Unknown", 0);
            pLevelType.AddNamedValue("User", 1);
            pLevelType.AddNamedValue("Owner", 2);
            m_CmdPrivilegeLevel = m_DdkDevicePointer.CreateCommand("PrivilegeLevel", MainResources.HID_PRIVILEGE_LEVEL);
            m_CmdPrivilegeLevel.AuditLevel = AuditLevel.OwnershipChange;
            m_LevelParameter = m_CmdPrivilegeLevel.AddParameter("Level", MainResources.HID_LEVEL, pLevelType);
            m_LevelParameter.AuditLevel = AuditLevel.OwnershipChange;
            m_CmdPrivilegeLevel.OnCommand += new CommandEventHandler(CmdPrivilegeLevel_OnCommand);
        }
      
        private void CreateReady()
        {
            // Starts at 0. Both this symbol and m_Readiness are customized with the same
            // "GC_Status.Readiness" name.
            m_Ready = new CmReadySymbol(m_DDK, m_DdkDevicePointer);
            m_Ready.CustomizeSymbol("GC_Status.Readiness");
            m_Ready.InitialUpdate(0);
        }

        private void CreateFirmwareVersion()
        {
            m_FirmwareVersion = RenmeVikProperties.CreateStringProperty(m_DDK,
                m_DdkDevicePointer,
                RenmeVikProperties.StringPropertyID.FIRMWARE_VERSION);
            // The demo text stays until OnConnectionEstablished finds a GC configuration and
            // replaces it with the reported application firmware revision.
            m_FirmwareVersion.Update(Resources.MSG_DEMO_FIRMWARE);
        }

        private void CreateUseSoftStart()
        {
            ITypeInt type = m_DDK.CreateInt(0, 1);
            type.AddNamedValue("False", 0);
            type.AddNamedValue("True", 1);
            m_UseSoftStart = m_DdkDevicePointer.CreateProperty("UseSoftwareStart", MainResources.HID_SOFT_START, type);
            m_UseSoftStart.AuditLevel = AuditLevel.Informational;
            m_UseSoftStart.Writeable = true;
            // The default of 1 means UseSoftStart() returns true until a user writes 0.
            m_UseSoftStart.Update(1);
            // Writes reach m_UseSoftStart_OnSetProperty, which stores the accepted value.
            m_UseSoftStart.OnSetProperty += new SetPropertyEventHandler(m_UseSoftStart_OnSetProperty);
        }

        private void CreateReadiness()
        {
            // Enum.GetValues returns values sorted by their unsigned magnitude, so the first and
            // last elements are the minimum and maximum as long as all members of Readiness are
            // non-negative. The same pattern sets the ranges of the two run-state symbols below.
            Array enumVals = Enum.GetValues(typeof(Readiness));
            int min = Convert.ToInt32(enumVals.GetValue(0));
            int max = Convert.ToInt32(enumVals.GetValue(enumVals.Length - 1));
            m_Readiness = new CmIntSymbol(
                m_DDK,
                m_DdkDevicePointer,
                null,
                "Readiness",
                MainResources.HID_READINESS,
                min,
                max,
                String.Empty,
                Enum.GetNames(typeof(Readiness)),
                enumVals);

            m_Readiness.CustomizeSymbol("GC_Status.Readiness");
            m_Readiness.CustomizeSymbol(AuditLevel.Informational);
            // Starts as Readiness.On; the GC and ALS run states below start as Idle.
            m_Readiness.InitialUpdate((int)Readiness.On);
        }

        private void CreateGCRunState()
        {
            Array enumVals = Enum.GetValues(typeof(RunStateEnum));
            int min = Convert.ToInt32(enumVals.GetValue(0));
            int max = Convert.ToInt32(enumVals.GetValue(enumVals.Length - 1));
            m_GCRunState = new CmIntSymbol(
                m_DDK,
                m_DdkDevicePointer,
                null,
                "GCRunState",
                MainResources.HID_GC_RUN_STATE,
                min,
                max,
                String.Empty,
                Enum.GetNames(typeof(RunStateEnum)),
                enumVals);

            m_GCRunState.CustomizeSymbol("GC_Status.RunState");
            m_GCRunState.CustomizeSymbol(AuditLevel.Informational);
            m_GCRunState.InitialUpdate((int)RunStateEnum.Idle);
        }

        private void CreateALSRunState()
        {
            Array enumVals = Enum.GetValues(typeof(ALSStatusRunState));
            int min = Convert.ToInt32(enumVals.GetValue(0));
            int max = Convert.ToInt32(enumVals.GetValue(enumVals.Length - 1));
            m_ALSRunState = new CmIntSymbol(
                m_DDK,
                m_DdkDevicePointer,
                null,
                "ALSRunState",
                MainResources.HID_ALS_RUN_STATE,
                min,
                max,
                String.Empty,
                Enum.GetNames(typeof(ALSStatusRunState)),
                enumVals);

            m_ALSRunState.CustomizeSymbol("GC_Status.ALS.RunState");
            m_ALSRunState.CustomizeSymbol(AuditLevel.Informational);
            m_ALSRunState.InitialUpdate((int)ALSStatusRunState.Idle);
        }

        private void CreateSerialNo()
        {
            m_SerialNumber = m_DdkDevicePointer.CreateStandardProperty
                (StandardPropertyID.SerialNumber, m_DDK.CreateString(32));
            // The simulation serial number is replaced on connection only when the communication
            // layer returns an instrument ID.
            m_SerialNumber.Update("SimulationSerialNo.1");
        }

        private void CreateModelNo()
        {
            m_ModelNumber = m_DdkDevicePointer.CreateStandardProperty
                (StandardPropertyID.ModelNumber, m_DDK.CreateString(32));
            m_ModelNumber.Update("7890");
        }

        /// <summary>
        /// Set up any sharable symbols for dual device that might change
        /// during control mode.
        /// 
        /// When dual device get sharable symbols separately for front and back.
        /// It uses this collection to decide what to compare between tracks
        /// </summary>
        private void CollectSharableSymbols()
        {
            // Rebuilt from scratch on each call so repeated creation does not duplicate entries.
            // The command is registered with its Level parameter, while the property has no
            // parameters and gets null.
            SharableSymbols.Clear();

            SharableSymbols.Add(m_CmdPrivilegeLevel, new IParameter[] { m_LevelParameter });
            SharableSymbols.Add(m_UseSoftStart, null);
        }
        #endregion

        #region Cm event handling
        private void CreateDDKNotificationHandler()
        {
            // Attached last so no notification can arrive before the symbols it touches exist.
            m_DdkDevicePointer.OnTransferPreflightToRun += new PreflightEventHandler(OnTransferPreflightToRun);
            m_DdkDevicePointer.OnBatchPreflightBegin += new BatchPreflightEventHandler(OnBatchPreflightBegin);
            m_DdkDevicePointer.OnBroadcast += new BroadcastEventHandler(MainDevice_OnBroadcast);
            m_DdkDevicePointer.OnPreflightEnd += new PreflightEventHandler(OnPreflightEnd);
            m_DdkDevicePointer.OnSequenceStart += new SequencePreflightEventHandler(OnSequenceStart);
            m_DdkDevicePointer.OnSequenceChange += new SequenceChangeEventHandler(OnSequenceChange);
            m_DdkDevicePointer.OnSequenceEnd += new SequencePreflightEventHandler(OnSequenceEnd);
        }
        #endregion

        #region Device connection
        /// <summary>
        /// When the device is connected, all of the device's symbols are updated
        /// with the defaults from the configuration dialog
        /// </summary>
        /// <returns></returns>
        internal override bool OnConnectionEstablished()
        {
            // Check for non-idle
            Status gc_status = m_DeviceManager.StatusManager.GetGCStatus();
            // A GC that is not idle only produces a warning; the connection is still accepted.
            if (gc_status != null && gc_status.RunState != RunStateEnum.Idle)
                AuditMessage(AuditLevel.Warning, MainResources.MSG_GC_NOT_IDLE);

            GC_Configuration gc_config = m_DeviceManager.StatusManager.GetGCConfig();
            // With no configuration available, the firmware property keeps its previous text.
            if (gc_config != null)
                m_FirmwareVersion.Update(gc_config.Fixed.FWRevision.GCApplication);
            // Too-old firmware is also only a warning that names the desired version; connection
            // still proceeds.
            if (Communication.GetCommunication().FirmwareTooOld)
                AuditMessage(AuditLevel.Warning, String.Format(MainResources.MSG_FIRMWARE_TOO_OLD, GCDevice.GetDesiredFirmwareVersion()));

            Agilent.Analytical.WS7890.Client.InstrumentID id = Communication.GetCommunication().Instrument_ID;
            if (id != null)
                m_SerialNumber.Update(id.SN);
            
            // Always reports success; none of the checks above can reject the connection.
            return true;
        }
        #endregion

        #region Cm notification handling

        private void OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            // Null arguments or a missing batch preflight are ignored instead of failing the
            // notification.
            if (args != null && args.BatchPreflight != null)
                args.BatchPreflight.UpdatesWanted = true;
        }

        void MainDevice_OnBroadcast(BroadcastEventArgs args)
        {
            // RetentionZeroCrossed is only logged here. Every broadcast, this one included, is
            // then queued to the sequencer, which handles it in posting order.
            if (args.Broadcast == Broadcast.RetentionZeroCrossed)
            {
                AuditMessage(AuditLevel.OwnershipChange, "MainDevice_OnBroadcast: Received RetentionZeroCrossed broadcast");
            }
            // Post the broadcast transaction
            m_DeviceManager.Sequencer.PostTransaction(new SequenceBroadCastTransaction(args));
        }

        private void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            // Empty programs and programs that only connect or disconnect download nothing.
            if (Preflighting.IsEmptyPGM(args) || Preflighting.IsOnlyConnectDisconnect(args))
                return;

            // When Preflighting judges the device not ready for a method download, the transfer
            // ends silently here.
            if (!Preflighting.IsReadyForMethodDownload(this, args))
                return;

            Status gc_status;
            Method gc_method;
            GC_Configuration gc_config;
            // One combined call supplies status, configuration and method, so the PreflightData
            // snapshot comes from a single read.
            m_DeviceManager.StatusManager.GetGCCombinedStatus(out gc_status, out gc_config, out gc_method);
            PreflightData data = new PreflightData(args, gc_status, gc_config, gc_method);

            // Manual runs are prepared synchronously on this thread. Sequence runs are queued
            // instead. A non-null CustomData, which OnPreflightEnd sets for emergency or
            // power-failure contexts, selects the emergency transaction.
            if (args.RunContext.IsManual)
                PrepareMethod(data);
            else if (args.RunContext.CustomData == null)
                m_DeviceManager.Sequencer.PostTransaction(new SequencePreflightTransaction(data));
            else
                m_DeviceManager.Sequencer.PostTransaction(new SequenceEmergencyCalledTransaction(data));
        }

        internal override void PrepareMethod(PreflightData Data)
        {
            // For manual runs whose program is decided by a PrivilegeLevel, Connect, Disconnect,
            // StopInject or Connected step, nothing is downloaded.
            if (Data.PreflightEventArguments.RunContext.IsManual && CommandHandlesPreflightTransferToRun(Data.PreflightEventArguments))
                return;

            // Missing or unknown ownership is only audited as a warning; preparation continues.
            CheckOwnership(AuditLevel.Warning);

            if (Preflighting.DownloadNotAllowed(m_DeviceManager.StatusManager, Data.PreflightEventArguments))
            {
                AuditMessage(AuditLevel.Error, MainResources.MSG_SET_METHOD_NOT_ALLOWED);
                return;
            }

            // Symbols write their program values into Data before the download below, so the
            // download uses the updated method.
            Broadcast_OnTransferPreflightToRun_ToCmSymbols(Data);
        
            // Only manual runs download here, always including the configuration.
            if (Data.PreflightEventArguments.RunContext.IsManual)
                SetGetMethod(Data, true);
        }

        /// <summary>
        /// With setConfig true, the method and the variable part of the configuration go in one
        /// transaction; otherwise only the method is sent. A failed step audits an error and stops,
        /// and nothing is returned, so callers cannot tell success from failure.
        /// </summary>
        internal void SetGetMethod(PreflightData Data, bool setConfig)
        {
            // Download the method (download config only once)
            if (setConfig)
            {
                Transaction_SetMethodAndConfig setTransactionWithConfig = new Transaction_SetMethodAndConfig(Data.GC_Method, Data.GC_Config.Variable);
                setTransactionWithConfig.SendTransaction();
                if (setTransactionWithConfig.TransactionStatus != TransactionStatus.TRANS_STATUS_PASSED)
                {
                    AuditMessage(AuditLevel.Error, MainResources.MSG_METHOD_DOWNLOAD_ERROR);
                    return;
                }
            }
            else
            {
                Transaction_SetMethod setTransaction = new Transaction_SetMethod(Data.GC_Method);
                setTransaction.SendTransaction();
                if (setTransaction.TransactionStatus != TransactionStatus.TRANS_STATUS_PASSED)
                {
                    AuditMessage(AuditLevel.Error, MainResources.MSG_METHOD_DOWNLOAD_ERROR);
                    return;
                }
            }

            // Get the GC Status
            GC7890Communication.Transaction_HandleGCStatusRequest getTransaction = new GC7890Communication.Transaction_HandleGCStatusRequest(true);
            // Status is requested only after a successful download, and its failure reuses the
            // download error message.
            getTransaction.SendTransaction();
            if (getTransaction.TransactionStatus != TransactionStatus.TRANS_STATUS_PASSED)
            {
                AuditMessage(AuditLevel.Error, MainResources.MSG_METHOD_DOWNLOAD_ERROR);
                return;
            }
       }

        private void Broadcast_OnTransferPreflightToRun_ToCmSymbols(PreflightData Data)
        {
            // With no symbol list, the ramp tracker is not cleared either.
            if (BaseCmSymbol.CmSymbolList == null)
                return;

            // Cleared first so that the ramp steps registered in the loop below describe only the
            // current transfer.
            DeviceManager.ClearRampTracker();
            foreach (BaseCmSymbol cmSymbol in BaseCmSymbol.CmSymbolList)
            {
                // Each symbol first applies its property assignments, then its ramp step if it is
                // a CmDoubleSymbol, then its event assignment if its semantic type is EVENT.
                cmSymbol.OnTransferPreflightToRun_PropertyAssignment(Data);
                // Ramp Gradients need to tell us specifically which timebase
                // they are downloading to for Gradient Tracking purposes
                CmDoubleSymbol rampCmSymbol = cmSymbol as CmDoubleSymbol;
                if (rampCmSymbol != null)
                    rampCmSymbol.OnTransferPreflightToRun_RampStep(Data);
                if (cmSymbol.SemanticType == BaseCmSymbol.semanticType.EVENT)
                    cmSymbol.OnTransferPreflightToRun_EventAssignment(Data);
            }
        }

        private void CmdPrivilegeLevel_OnCommand(CommandEventArgs args)
        {
            // The parameter is found by the name "Level" given in Create_PrivilegeLevel_Command,
            // and a command without a value only raises a warning.
            IIntParameter levelParam = args.Command.FindParameter("Level") as IIntParameter;
            IIntParameterValue value = args.ParameterValue(levelParam) as IIntParameterValue;
            if (value == null)
            {
                AuditMessage(AuditLevel.Warning, MainResources.MSG_NO_PRIVILEGE_LEVEL_SPECIFIED);
                return;
            }
            PrivilegeLevel level = (PrivilegeLevel)value.Value.Value;
            Transaction_SetPrivilegeLevel pli = new Transaction_SetPrivilegeLevel(level, false);
            pli.SendTransaction();
            // A rejected level is audited at notification level and not retried.
            if (pli.TransactionStatus != TransactionStatus.TRANS_STATUS_PASSED)
            {
                AuditMessage(AuditLevel.Notification, String.Format(MainResources.MSG_PRIVILEGE_LEVEL_NOT_SET, level.ToString()));
            }
        }
        #endregion

        #region preflighting
        private void OnPreflightEnd(PreflightEventArgs pgmContext)
        {
            // The number here corresponds to the boolean sum of :
            // 4s bit = PowerFailure?   ==>  Rules applied: Skip all checks
            // 2s bit = ReadyCheck?     ==>  Rules applied: Check Readyness
            // 1s bit = SemanticCheck?  ==>  Rules applied: Check Semantic
            int mode = (Convert.ToInt32(pgmContext.RunContext.IsPreExecCheck) << 2) +
                       (Convert.ToInt32(pgmContext.RunContext.IsReadyCheck) << 1) +
                        Convert.ToInt32(pgmContext.RunContext.IsSemanticCheck);

            // Read once, so every device in the loops below sees the same connection state.
            bool connected = m_DeviceManager.IsConnected();

            switch (mode)
            {
                case 0b0000001: //EditMode
                    // Iterates every device held by the device manager, calling each device's own
                    // override.
                    foreach (ICmDevice dev in m_DeviceManager)
                        dev.PreflightEndSemanticCheck(pgmContext);
                    break;

                case 0b0000010: //Readiness check mode
                case 0b0000011: //Submit mode
                    foreach (ICmDevice dev in m_DeviceManager)
                    {
                        dev.PreflightEndSemanticCheck(pgmContext);
                        if (connected)
                            dev.PreflightEndReadyCheck(pgmContext);
                    }
                    // While disconnected, semantic checks still run but ready checks are skipped,
                    // and one ownership-change audit message records that.
                    if (!connected)
                        m_DdkDevicePointer.AuditMessage(AuditLevel.OwnershipChange, MainResources.MSG_PREFLIGHT_CHECK_SKIPPED);
                    break;

                case 0b0000100:
                case 0b0000101:
                case 0b0000110: //Start acquisition
                case 0b0000111: //Get ready for start acquisition
                    foreach (ICmDevice dev in m_DeviceManager)
                    {
                        dev.PreflightEndSemanticCheck(pgmContext);
                        if (connected)
                        {
                            dev.PreflightEndReadyCheck(pgmContext);
                            dev.PreflightEndPreExecCheck(pgmContext);
                        }
                    }
                    // Same rule for the pre-exec modes: without a connection both ready and
                    // pre-exec checks are skipped.
                    if (!connected)
                        m_DdkDevicePointer.AuditMessage(AuditLevel.OwnershipChange, MainResources.MSG_PREFLIGHT_CHECK_SKIPPED);
                    break;

                default:
                    break;

            }
            //Mark emergency
            if (pgmContext.RunContext.IsEmergency || pgmContext.RunContext.IsPowerFailure)
                pgmContext.RunContext.CustomData = new object(); //Not null!
        }

        /// <summary>
        /// When Use Software Start property changes, make sure the main device knows about it
        /// </summary>
        void m_UseSoftStart_OnSetProperty(SetPropertyEventArgs args)
        {
            // Precondition: args is a SetIntPropertyEventArgs, because the result of the as-cast
            // is dereferenced without a null check.
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            // A null new value leaves the stored setting unchanged.
            if (intArgs.NewValue != null)
                m_UseSoftStart.Update(intArgs.NewValue);
        }

        void OnSequenceEnd(SequencePreflightEventArgs args)
        {
            // Removing an ID that is not present does nothing.
            m_SequenceInfo.Remove((int)args.SequencePreflight.InstrumentID);
        }

        void OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
        {
            // The new sequence is stored under the old sequence's instrument ID, adding the entry
            // if it is absent.
            m_SequenceInfo[(int)oldSequenceArgs.SequencePreflight.InstrumentID] = newSequenceArgs;
        }

        void OnSequenceStart(SequencePreflightEventArgs args)
        {
            // Dictionary.Add throws if a sequence for the same instrument is already recorded
            // without an intervening end.
            m_SequenceInfo.Add((int)args.SequencePreflight.InstrumentID, args);
        }

        private bool CommandHandlesPreflightTransferToRun(PreflightEventArgs args)
        {
            // Only the first command step or property-assignment step decides the result; other
            // step types are passed over. For example, [Connect, X] gives true, but [X, Connect]
            // with X a command gives false.
            foreach (IProgramStep step in args.RunContext.ProgramSteps)
            {
                ICommandStep cstep;
                cstep = step as ICommandStep;
                if (cstep != null)
                    switch (cstep.Command.Name)
                    {
                        case "PrivilegeLevel":
                        case "Connect":
                        case "Disconnect":
                        case "StopInject":
                            return true;

                        default:
                            return false;
                    }
                else
                {
                    IPropertyAssignmentStep pstep = step as IPropertyAssignmentStep;
                    if (pstep != null)
                        switch (pstep.Property.Name)
                        {
                            case "Connected":
                                return true;

                            default:
                                return false;
                        }
                }
            }
            // A program with no command or property-assignment steps is not handled by a command.
            return false;
        }
        #endregion

        public void CheckOwnership(AuditLevel level)
        {
            // Failure of the query and a negative answer produce different messages at the
            // caller's level. No result is returned, so callers cannot block on it.
            GC7890Communication.Transaction_HasOwnership hasOwner = new GC7890Communication.Transaction_HasOwnership();
            hasOwner.SendTransaction();
            if (hasOwner.TransactionStatus != TransactionStatus.TRANS_STATUS_PASSED)
            {
                AuditMessage(level, MainResources.MSG_UNKNOWN_OWNERSHIP);
                return;
            }

            if (hasOwner.HasOwnership == false)
                AuditMessage(level, MainResources.MSG_MISSING_OWNERSHIP);
        }

        internal bool UseSoftStart()
        {
            // True only for the value 1; the property's type limits it to 0 or 1.
            return m_UseSoftStart.Value.Value == 1;
        }

        internal MainDeviceConfig Config
        {
            // Yields null if the base configuration is not a MainDeviceConfig.
            get { return m_Config as MainDeviceConfig; }
        }

        private void DelayTermination(Boolean term)
        {
            m_DdkDevicePointer.DelayTermination = term;
        }

        private void SetTerminationTimeout(Int32 timeout)
        {
            m_DdkDevicePointer.TerminationTimeout = timeout;
        }

        public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
        {
            // Base checks run first, then the driver constraints in this fixed order, each adding
            // its own findings to pgmContext.
            base.PreflightEndSemanticCheck(pgmContext);
            Preflighting.TimeConstraints(this, pgmContext);
            Preflighting.HoldContinueConstraints(this, pgmContext);
            Preflighting.FlowConstraints(this, pgmContext);
            Preflighting.RampConstraints(this, pgmContext);
            Preflighting.PropertyAssignmentConstraints(this, pgmContext);
            Preflighting.GCEventAssignmentConstraints(this, pgmContext);
        }

        public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndReadyCheck(pgmContext);
        }

        public override void PreflightEndPreExecCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndPreExecCheck(pgmContext);
            // Pre-execution additionally runs the disconnect check after the base checks.
            Preflighting.DisconnectCheck(this, pgmContext);
        }

        /// <summary>
        /// Compare programs.  To prepare symbols for sample tracking and/or running in parallel
        /// </summary>
        private void OnComparePrograms(object sender, CompareProgramEventHandlerArgs args)
        {
            bool result = false;

            // Check front/back run times
            result = args.RunContext(Timebase.Front).ProgramTime.Minutes == args.RunContext(Timebase.Back).ProgramTime.Minutes;
            // Check sharable parameters
            if (result)
                result = result && Preflighting.CompareSharable(((IGCDualDevice)m_DdkDevicePointer).SharableProperty, args);

            // Check injectors
            if (result)
                result = result && ValidInjetorCombintion(args);

            // Check with Device Manager for other criteria
            if (result)
                result = result && m_DeviceManager.IsSharingPossible(args);

            // IsEqual tells the dual device whether front and back can run as one shared program.
            args.IsEqual = result;
        }

        private bool ValidInjetorCombintion(CompareProgramEventHandlerArgs args)
        {
            bool result;
            // Either both or neither should have Control Valve/Loop Control symbols.
            result = !(Preflighting.IsUsed(args.RunContext(Timebase.Front), Broadcast.ControlValve) ^ Preflighting.IsUsed(args.RunContext(Timebase.Back), Broadcast.ControlValve));
            result = result && !(Preflighting.IsUsed(args.RunContext(Timebase.Front), Broadcast.ControlLoop) ^ Preflighting.IsUsed(args.RunContext(Timebase.Back), Broadcast.ControlLoop));

            // Check for a valid injector block
            List<IInjector> injectors = new List<IInjector>();

            // Only injectors that find an inject command in the compared programs are counted.
            foreach (IInjector i in GetAllInjectors())
            {
                if (i.InjectCommandFound(args))
                    injectors.Add(i);
            }

            // True only when both run contexts are pre-execution checks; the sample position and
            // blank checks below run only then.
            bool connected = (args.RunContext(Timebase.Front).IsPreExecCheck && args.RunContext(Timebase.Back).IsPreExecCheck);
            // Connected check?
            result = result && (injectors.Count != 1);

            // Type and position rules apply only to exactly two injectors; three or more skip
            // them.
            if (injectors.Count == 2)
            {
                // Same type
                result = result && injectors[0].Type == injectors[1].Type;
                if (result && m_SequenceInfo.Count == 2)
                {
                    if (connected)
                    {
                        ISamplePreflight fs = m_SequenceInfo[Config.ExtendedConfiguration.FrontInstrument].SequencePreflight.RunningSample,
                                         bs = m_SequenceInfo[Config.ExtendedConfiguration.BackInstrument].SequencePreflight.RunningSample;
                        
                        if (fs == null || bs == null)
                            return false;
                        switch (injectors[0].Type)
                        {
                            // ALS passes when positions differ, when the position contains ":", or
                            // when both samples are blanks. "5" and "5" for two non-blank samples
                            // fails.
                            case InjectorType.ALS:
                                // and aut positions can't match!
                                result = result && ((!(fs.Position == bs.Position) || fs.Position.Contains(":")) || (fs.SampleType == SampleType.BlankSample && bs.SampleType == SampleType.BlankSample));
                                break;

                            // Both need to be on the same position
                            case InjectorType.GAS:
                                // GAS passes only for identical positions, unless both samples are
                                // blanks.
                                result = result && (fs.Position == bs.Position || (fs.SampleType == SampleType.BlankSample && bs.SampleType == SampleType.BlankSample));
                                break;

                            default:
                                break;
                        }
                    }
                }
            }

            // Sample and Blank?
            if (m_SequenceInfo.Count == 2)
            {
                if (connected)
                {
                    ISamplePreflight fs = m_SequenceInfo[Config.ExtendedConfiguration.FrontInstrument].SequencePreflight.RunningSample,
                                     bs = m_SequenceInfo[Config.ExtendedConfiguration.BackInstrument].SequencePreflight.RunningSample;

                    // A missing running sample on either side ends the comparison with false at
                    // once.
                    if (fs == null || bs == null)
                        return false;
                    // Both are blanks or both are samples
                    result = result && (fs.SampleType == SampleType.BlankSample && bs.SampleType == SampleType.BlankSample ||
                                        fs.SampleType != SampleType.BlankSample && bs.SampleType != SampleType.BlankSample);
                }
            }

            return result;
        }

        private IEnumerable<IInjector> GetAllInjectors()
        {
            // Yields, lazily, each device in the manager's list that also implements IInjector.
            foreach (ICmDevice c in m_DeviceManager.DeviceList)
            {
                if (c as IInjector != null)
                    yield return (IInjector)c;
            }
        }

        #region Exception Handling

        /// <summary>
        /// A catch-all for any exceptions that we did not safely catch by hand
        /// Try writing to the audit trail first, then the event log
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Null arguments and thrown objects that are not Exception are ignored.
            if (e == null)
                return;

            Exception ex = e.ExceptionObject as Exception;
            if (ex == null)
                return;

            try
            {
                // Message, source and stack trace are audited, then the same three for the inner
                // exception, one level deep only.
                AuditMessage(AuditLevel.Error, ex.Message);
                AuditMessage(AuditLevel.Error, ex.Source);
                AuditMessage(AuditLevel.Error, ex.StackTrace);
                if (ex.InnerException != null)
                {
                    AuditMessage(AuditLevel.Error, ex.InnerException.Message);
                    AuditMessage(AuditLevel.Error, ex.InnerException.Source);
                    AuditMessage(AuditLevel.Error, ex.InnerException.StackTrace);
                }
            }
            catch
            {
                // It may not be safe to log to the audit trail.  For example, an exception occurred
                // because a command was sent to hardware, but received no response from hardware
                // Write to the event log
                if (!EventLog.SourceExists("CmDDKHost"))
                    EventLog.CreateEventSource("CmDDKHost", "Application");
                // The fallback writes the same fields in the same order to the Application log
                // under the "CmDDKHost" source, which is created first if it does not exist.
                EventLog.WriteEntry("CmDDKHost", ex.Message);
                EventLog.WriteEntry("CmDDKHost", ex.Source);
                EventLog.WriteEntry("CmDDKHost", ex.StackTrace);
                if (ex.InnerException != null)
                {
                    EventLog.WriteEntry("CmDDKHost", ex.InnerException.Message);
                    EventLog.WriteEntry("CmDDKHost", ex.InnerException.Source);
                    EventLog.WriteEntry("CmDDKHost", ex.InnerException.StackTrace);
                }
                return;
            }
        }

        #endregion
    }
}
