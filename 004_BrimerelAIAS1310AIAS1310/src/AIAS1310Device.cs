/*
 * Connects the host DDK's symbol model to a sampler device that is driven by request/response
 * command strings. Init builds every property, command, inject handler and event hook. Preflight
 * handlers check new values and program steps, and they report problems only through audit
 * messages. Set handlers turn each new value into a Set command. A manual change made while Ready
 * is 0 goes straight onto m_QueueRS232Commands, and every other change goes through
 * m_StateMachine. A background thread, and TaskSend on the calling thread, send each command
 * through m_Driver.Comm and run its callback, which parses the reply, updates properties and
 * returns an Event. Init must run before OnConnect, and ExecuteConnect starts the queue thread
 * before InitProperties reads the device values.
 */
using System.Threading;
using Brimerel.AIAS1310.AIAS1310.Properties;
using Brimerel.AIAS1310.AIAS1310.Utils;
using CM = Mivotor.Chromeleon.Symbols;
using CM_DDK = Mivotor.Chromeleon.DDK;
using CM_COMPILER = Mivotor.Chromeleon.DDK;

using Mivotor.Chromeleon.Symbols;
using InstrumentID = Brimerel.AIAS1310.AIAS1310.ModuleInstrumentID;
using System;
using System.Globalization;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Timers;

using CmHelpers;

namespace Brimerel.AIAS1310.AIAS1310
{
    public class AIAS1310Device
    {
        #region members

        /// <summary>
        /// Supplies Comm for every send and receive, m_DDK for creating types and reading the
        /// instrument map, and m_Config.DeviceName, which becomes part of the registry path.
        /// </summary>
        private readonly AIAS1310Driver m_Driver;
        /// <summary>
        /// Created in Init and used without null checks nearly everywhere else, so almost every
        /// member requires Init to have run first. PrintAuditMessage is the only member that guards
        /// against null.
        /// </summary>
        public IDevice              m_IDevice;
        /// <summary>
        /// Created in the constructor with a back reference to this object. All connect, inject,
        /// wash, stop and recalibrate events, and every non-direct parameter change, are passed to
        /// it.
        /// </summary>
        private readonly AIAS1310StateMachine    m_StateMachine;
        /// <summary>
        /// Timeout in seconds that the one-argument DelayTermination passes to the device's
        /// TerminationTimeout.
        /// </summary>
        private const int M_DELAYTERMINATION_IN_S = 2400;

        /// <summary>
        /// The constructor creates this thread but never starts it. ExecuteConnect replaces it with
        /// a new thread on each connect, because a Thread object can be started only once.
        /// </summary>
        private Thread m_ThreadProcessTasks;
        /// <summary>
        /// Bounded to M_MAX_COUNT_QUEUE_TASKS entries. Enqueue reports Full when the limit is
        /// reached, and callers then trace the failure and drop the command.
        /// </summary>
        public BlockingRS232CommandQueue m_QueueRS232Commands;
        private const int M_MAX_COUNT_QUEUE_TASKS = 500;
        /// <summary>
        /// Held by ThreadTaskQueue for the whole life of its loop, so a second queue thread cannot
        /// run its loop while the first one holds it.
        /// </summary>
        private readonly Mutex m_MutexQueueTimer = new Mutex();
        /// <summary>
        /// Taken around each timer-driven status enqueue, because System.Timers.Timer raises
        /// Elapsed on thread-pool threads that can overlap.
        /// </summary>
        private readonly Mutex m_MutexInjectResponsePoll = new Mutex();
        /// <summary>
        /// Created in Init with the 24-hour default interval and disabled at once. StartFwPoll
        /// turns it on with a real interval, and StopFwPoll parks it again.
        /// </summary>
        private System.Timers.Timer m_TimerPollFirmwareState;
        /// <summary>
        /// Holds "00.00" until the FirmwareVersion reply is parsed in CallbackGetCommands.
        /// SetModeOfDualInjectionSynchronization sends nothing while this is below 03.05.
        /// </summary>
        private System.Version m_VersionFirmwareDevice=new System.Version("00.00");
        /// <summary>
        /// Supplies MaxSamplePosition, SyringeVolume and MissingVialMode. It is assigned in Init,
        /// so it is null before Init runs.
        /// </summary>
        private AsConfigEx m_Configuration;
        /// <summary>
        /// While true, OnPfDisconnect skips its busy check entirely.
        /// </summary>
        private bool m_bPretendConnectedWhileRetryConnecting;
        /// <summary>
        /// Only a parked value. StopFwPoll restores it with the timer disabled, so no poll fires
        /// while it is set.
        /// </summary>
        private const double M_TIMER_INTERVAL_DEFAULT = 1000 * 60 * 60 * 24; // 24 hours

        private readonly TracerSingleton m_Tracer = TracerSingleton.Instance;
        /// <summary>
        /// The loop condition of ThreadTaskQueue. ExecuteConnect sets it before starting the
        /// thread, and ThreadProcessTasksStop and ProcessCommunicationError clear it so the loop
        /// ends.
        /// </summary>
        private bool FlagRunThreadProcessTasks { get; set; }

        /// <summary>
        /// Base registry path. GetRegistryEntryName appends the instrument name, "#" and the device
        /// name, so instrument "A" with device "S" gives this path followed by "A#S".
        /// </summary>
        const string m_sRegistryPathDriver = @"HKEY_LOCAL_MACHINE\SOFTWARE\Mivotor\Chromeleon\Drivers\BrimerelAIAS1310\";
        /// <summary>
        /// Used both as the property name and as the registry value name, so the persisted value
        /// and the property stay matched.
        /// </summary>
        const string m_sGcType = "GcType";

        /// <summary>
        /// Wrappers that pair each device property with a Factor, Update and CheckLimits. Handlers
        /// work through these wrappers and not through the raw properties.
        /// </summary>
        private readonly AIAS1310SymbolTable m_SymbolTable = new AIAS1310SymbolTable();
        private readonly AIAS1310CommandGenerator m_CommandGenerator = new AIAS1310CommandGenerator();
        /// <summary>
        /// Upper bound used by IsPositionInRange. It starts at 8, Init sets it from the
        /// configuration, and every accepted MaxPosition reply from the firmware replaces it.
        /// </summary>
        private ushort m_MaxPositionAttachedTray = 8;
        const string m_sPreInjDelayTime = "PreInjDelayTime";
        const string m_sPostInjDelayTime = "PostInjDelayTime";

        /// <summary>
        /// Backing field for PGMRunning. It changes only through the setter, so that every
        /// transition is traced.
        /// </summary>
        private bool m_PGMRunning = false;
        /// <summary>
        /// True between the SequenceStarting and SequenceEnded broadcasts. It is also cleared on
        /// AbortError, on BatchStopRequestImmediately and in ExecuteDisconnect. While true, manual
        /// calls can be blocked and a manual Stop aborts the running sample.
        /// </summary>
        public bool PGMRunning
        {
            get { return m_PGMRunning; }
            private set
            {
                // Traces the old and new values before storing, so the trace shows each transition
                // as old-->new.
                m_Tracer.DumpWithTime("AIAS1310: m_bPGMRunning = " + m_PGMRunning.ToString() + "-->" + value.ToString());
                m_PGMRunning = value;
            }
        }
        /// <summary>
        /// Backing field. ExecuteConnect writes it directly and so skips the audit that the
        /// property setter makes.
        /// </summary>
        bool m_PassedOnTransferPreflightToRun;

        /// <summary>
        /// Set true when OnTransferPreflightToRun sees a sample run. While it is false, OnSetVolume
        /// and OnSetPosition calls with no RunContext only update the property locally and send
        /// nothing to the device.
        /// </summary>
        private bool PassedOnTransferPreflightToRun
        {
            get { return m_PassedOnTransferPreflightToRun; }
            set
            {
                // The setter audits through m_IDevice, so it may only be used after Init has
                // created the device.
                m_IDevice.AuditMessage(AuditLevel.Debug, "m_PassedOnTransferPreflightToRun = " + m_PassedOnTransferPreflightToRun.ToString() + "-->" + value.ToString());
                m_Tracer.DumpWithTime("AIAS1310: m_PassedOnTransferPreflightToRun = " + m_PassedOnTransferPreflightToRun.ToString() + "-->" + value.ToString());
                m_PassedOnTransferPreflightToRun = value;
            }
        }

        /// <summary>
        /// Values match the GcType property's named values 0 and 1 and the number stored in the
        /// registry by WriteRegistryKeyGcType.
        /// </summary>
        public enum GcType
        {
            GcOther = 0,
            GcTRACE_1300_1310 = 1,
        }

        #endregion members
        #region API for Driver

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="driver"></param>
        public AIAS1310Device(AIAS1310Driver driver)
        {
            // Only wires objects together. The queue must exist here because Init calls
            // StopFwPoll, which clears status requests from it.
            m_Driver = driver;

            
            // Fresh queue, replaced again in ExecuteConnect. Before any connect it only receives
            // enqueues and is never drained.
            m_QueueRS232Commands = new BlockingRS232CommandQueue(M_MAX_COUNT_QUEUE_TASKS);
            m_ThreadProcessTasks = new Thread(ThreadTaskQueue);
            m_ThreadProcessTasks.Name = "TreadProcessTasks";
            m_ThreadProcessTasks.IsBackground = true;

            // Created last, because the state machine is given this object and may call back into
            // the fields set above.
            m_StateMachine = new AIAS1310StateMachine(this);
        }

        /// <summary>
        /// Sets both the timeout and the flag on the device. UpdateReadyProperty calls this with
        /// true whenever Ready becomes 0, and with false whenever Ready becomes 1.
        /// </summary>
        public void DelayTermination(int timeSeconds, bool bOn)
        {
            m_IDevice.TerminationTimeout = timeSeconds;
            m_IDevice.DelayTermination = bOn;
            m_IDevice.AuditMessage(CM.AuditLevel.Debug, "DelayTermination set to " + bOn.ToString());
        }

        /// <summary>
        /// Convenience overload that always uses M_DELAYTERMINATION_IN_S, 2400 seconds, as the
        /// timeout.
        /// </summary>
        public void DelayTermination(bool bOn)
        {
            DelayTermination(M_DELAYTERMINATION_IN_S, bOn);
        }

        /// <summary>
        /// Sets the flag that makes OnPfDisconnect skip its busy check.
        /// </summary>
        public void PretendConnectedSet(bool bPretend)
        {
            m_bPretendConnectedWhileRetryConnecting = bPretend;
        }

        public void DumpWithTime(string message)
        {
            m_Tracer.DumpWithTime(message);
        }

        /// <summary>
        /// Current number of commands waiting on the queue.
        /// </summary>
        public int GetSizeTaskQueue()
        {
            return m_QueueRS232Commands.Count;
        }

        public AIAS1310SymbolTable GetSymbolTable()
        {
            return m_SymbolTable;
        }

        /// <summary>
        /// Initialize the driver
        /// </summary>
        /// <param name="cmDDK"></param>
        /// <returns></returns>
        /// <param name="name"></param>
        /// <param name="strConfiguration"></param>
        public bool Init(CM_DDK.IDDK cmDDK, string name, AsConfigEx strConfiguration)
        {

            // Builds every symbol in a fixed order and always returns true. The tray limit is
            // taken from the configuration first, so position checks have a bound before any
            // firmware reply arrives.
            m_Configuration = strConfiguration;
            m_MaxPositionAttachedTray = m_Configuration.MaxSamplePosition;

            // The timer must exist before StopFwPoll, which sets its Enabled and Interval and
            // clears status requests from the queue.
            m_TimerPollFirmwareState = new System.Timers.Timer(M_TIMER_INTERVAL_DEFAULT);
            m_TimerPollFirmwareState.Elapsed += PollFirmwareStatus;
            StopFwPoll();

            // Create device interface
            m_IDevice = cmDDK.CreateDevice(name, Properties.Resources.HID_AIAS1310_IDENTIFIER);
            // The device and most writable properties are marked ImmediateNotReady, so a change to
            // them is treated as making the device not ready at once.
            m_IDevice.ImmediateNotReady = true;

            #region ready

            // Ready
            ITypeInt itypeReady = cmDDK.CreateInt(0, 1);
            // Ready has two values, 0 and 1, and starts at 0. UpdateReadyProperty maintains it
            // afterwards, and the queue-routing decision reads it.
            itypeReady.AddNamedValue("NotReady", 0);
            itypeReady.AddNamedValue("Ready", 1);
            m_SymbolTable.Ready = m_IDevice.CreateStandardProperty(StandardPropertyID.Ready, itypeReady);
            m_SymbolTable.Ready.Update(0);
            m_SymbolTable.Ready.AuditLevel = AuditLevel.ChangeToShow;

            #endregion ready

            #region SyringeVolume

            // Both AirVolume and Volume use this Factor. Values sent to the firmware are
            // multiplied by it, and values read back are divided by it, as in SetVolume and
            // UpdateProperty.
            SyringeValues aSyringeValues = new  SyringeValues(m_Configuration.SyringeVolume);

            m_SymbolTable.AirVolume.Factor = aSyringeValues.Factor;
            m_SymbolTable.Volume.Factor = aSyringeValues.Factor;

            // Only the three listed syringe sizes are accepted, because EnforceLegalValues is set.
            // The property is filled with the canonical name that SyringeValues gives for the
            // configured size.
            ITypeDouble iTypeSyringeVolume = cmDDK.CreateDouble(0.5, 10.0, 1);
            iTypeSyringeVolume.LegalValues = new double[] { 0.5, 5.0, 10.0 };
            iTypeSyringeVolume.EnforceLegalValues = true;
            iTypeSyringeVolume.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UL);

            m_SymbolTable.SyringeVolume.Property = m_IDevice.CreateProperty("SyringeVolume", Properties.Resources.HID_SYRINGE_VOLUME, iTypeSyringeVolume);
            m_SymbolTable.SyringeVolume.Property.Writeable = true;
            m_SymbolTable.SyringeVolume.Property.Update(aSyringeValues.VolumeSyringeName);
            m_SymbolTable.SyringeVolume.Property.AuditLevel=AuditLevel.AnyChange;

            m_SymbolTable.SyringeVolume.Property.OnSetProperty += OnSetSyringeVolume;
            m_SymbolTable.SyringeVolume.Property.OnPreflightSetProperty += OnPfSetSyringeVolume;

            m_SymbolTable.SyringeVolume.Property.ImmediateNotReady = true;
            #endregion SyringeVolume

            #region AirVolume

            // The type allows 0.0 to 3.0 with two decimals. The tighter per-syringe maximum is
            // checked separately in CheckLimitsAirVolume.
            ITypeDouble iTypeAirVolume = cmDDK.CreateDouble(0.0, 3.0, 2);
            iTypeAirVolume.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UL);

            m_SymbolTable.AirVolume.Property = m_IDevice.CreateProperty("AirVolume", Properties.Resources.HID_AIR_VOLUME, iTypeAirVolume);
            m_SymbolTable.AirVolume.Property.Writeable = true;
            m_SymbolTable.AirVolume.Property.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.AirVolume.Property.Update(0.0);

            m_SymbolTable.AirVolume.Property.OnSetProperty += OnSetAirVolume;
            m_SymbolTable.AirVolume.Property.OnPreflightSetProperty += OnPfSetAirVolume;

            // Assigns the same Factor as earlier, so the AirVolume wrapper keeps the configured
            // syringe's scale.
            m_SymbolTable.AirVolume.Factor = aSyringeValues.Factor;

            m_SymbolTable.AirVolume.Property.ImmediateNotReady = true;

            #endregion AirVolume

            #region InjectDelay

            // One type, 0 to 63 seconds with one decimal, is shared by the pre-inject and
            // post-inject delay properties.
            ITypeDouble iTypeDelayTime = cmDDK.CreateDouble(0, 63, 1);

            iTypeDelayTime.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.SecondInPrecise);

            m_SymbolTable.PreInjectDelayTime.Property = m_IDevice.CreateProperty(m_sPreInjDelayTime, Properties.Resources.HID_PRE_INJECT_DELAY_TIME, iTypeDelayTime);
            m_SymbolTable.PreInjectDelayTime.Property.Writeable = true;
            m_SymbolTable.PreInjectDelayTime.Property.AuditLevel = AuditLevel.ChangeToShow;
            // The pre-inject delay starts at 0.1 and the post-inject delay at 0, so at start-up
            // the pair is not both zero, which the GcType 1 checks would otherwise flag.
            m_SymbolTable.PreInjectDelayTime.Property.Update(0.1);

            m_SymbolTable.PreInjectDelayTime.Property.OnSetProperty += OnSetPreInjectDelayTime;
            m_SymbolTable.PreInjectDelayTime.Property.OnPreflightSetProperty += OnPfSetPreInjectDelayTime;

            m_SymbolTable.PreInjectDelayTime.Property.ImmediateNotReady = true;


            m_SymbolTable.PostInjectDelayTime.Property = m_IDevice.CreateProperty(m_sPostInjDelayTime, Properties.Resources.HID_POST_INJECT_DELAY_TIME, iTypeDelayTime);
            m_SymbolTable.PostInjectDelayTime.Property.Writeable = true;
            m_SymbolTable.PostInjectDelayTime.Property.AuditLevel = AuditLevel.ChangeToShow;
            m_SymbolTable.PostInjectDelayTime.Property.Update(0);

            m_SymbolTable.PostInjectDelayTime.Property.OnSetProperty += OnSetPostInjectDelayTime;
            m_SymbolTable.PostInjectDelayTime.Property.OnPreflightSetProperty += OnPfSetPostInjectDelayTime;

            m_SymbolTable.PostInjectDelayTime.Property.ImmediateNotReady = true;

            #endregion InjectDelay

            #region mounted side
            ITypeInt iTypeSide = cmDDK.CreateInt(0, 1);
            iTypeSide.AddNamedValue("Left", 0);
            iTypeSide.AddNamedValue("Right", 1);

            // Read-only. Its value comes only from the MountedSide Get made in InitProperties.
            m_SymbolTable.MountedSide.Property = m_IDevice.CreateProperty("MountedSide", Properties.Resources.HID_MOUNTED_SIDE, iTypeSide);
            m_SymbolTable.MountedSide.Property.Writeable = false;
            m_SymbolTable.MountedSide.Property.AuditLevel = AuditLevel.Debug;
            m_SymbolTable.MountedSide.Property.Update(0);

            #endregion

            #region drawspeed

            ITypeInt iTypeDrawSpeed = cmDDK.CreateInt(0, 1);
            iTypeDrawSpeed.AddNamedValue("Slow", 0);
            iTypeDrawSpeed.AddNamedValue("Fast", 1);

            m_SymbolTable.DrawSpeed.Property = m_IDevice.CreateProperty("DrawSpeed", Properties.Resources.HID_DRAW_SPEED, iTypeDrawSpeed);
            m_SymbolTable.DrawSpeed.Property.Writeable = true;
            m_SymbolTable.DrawSpeed.Property.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.DrawSpeed.Property.Update(0);

            m_SymbolTable.DrawSpeed.Property.OnSetProperty += OnSetDrawSpeed;
            m_SymbolTable.DrawSpeed.Property.OnPreflightSetProperty += OnPfSetDrawSpeed;
            m_SymbolTable.DrawSpeed.Property.ImmediateNotReady = true;

            #endregion drawspeed

            #region GCType
            // Defaults to 1. ReadRegistryKeyGcType may overwrite it during connect, and
            // OnSetGcType changes it only locally, without sending anything to the device.
            ITypeInt iTypeGcType = cmDDK.CreateInt(0, 1);
            iTypeGcType.AddNamedValue("other", 0);
            iTypeGcType.AddNamedValue("TRACE_1300_1310", 1);

            m_SymbolTable.GcType.Property = m_IDevice.CreateProperty(m_sGcType, Properties.Resources.HID_GCTYPE, iTypeGcType);
            m_SymbolTable.GcType.Property.Writeable = true;
            m_SymbolTable.GcType.Property.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.GcType.Property.Update(1); ;

            m_SymbolTable.GcType.Property.OnSetProperty += OnSetGcType;
            m_SymbolTable.GcType.Property.OnPreflightSetProperty += OnPfSetGcType;

            m_SymbolTable.GcType.Property.ImmediateNotReady = true;

            #endregion GCType

            #region StateFirmware

            // The range -1 to 9 covers the StatusFirmware values. Each named value is the enum
            // identifier formatted with the invariant culture, so the displayed names match the
            // enum.
            ITypeInt iTypeStateDevice = cmDDK.CreateInt(-1, 9);
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.Undefined), (int)StatusFirmware.Undefined);
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.SamplerStandby), (int)StatusFirmware.SamplerStandby);
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.SamplerDoorOpen), (int)StatusFirmware.SamplerDoorOpen);  //Error :Door open
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.Error_MissingSampleVial), (int)StatusFirmware.Error_MissingSampleVial); //Error :missing sample vial
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.Error_MissingSolventVial), (int)StatusFirmware.Error_MissingSolventVial); //Error :Missing solvent vial
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.Error_MissingWasteBottle), (int)StatusFirmware.Error_MissingWasteBottle); //Error: Missing waste bottle
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.Error_InitialSamplerPositionNotSet), (int)StatusFirmware.Error_InitialSamplerPositionNotSet); //Error: Sample position not set
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.SamplerCalibrating), (int)StatusFirmware.SamplerCalibrating);
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.SamplerWaitingGCReady), (int)StatusFirmware.SamplerWaitingGCReady);
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.SamplerPreparing), (int)StatusFirmware.SamplerPreparing);
            iTypeStateDevice.AddNamedValue(String.Format(CultureInfo.InvariantCulture, "{0}", StatusFirmware.SamplerInjected), (int)StatusFirmware.SamplerInjected);

            // Read-only. Only UpdateFirmwareState writes it, from poll replies or from a
            // disconnect.
            m_SymbolTable.StateFirmware = m_IDevice.CreateProperty("FirmwareState", Properties.Resources.HID_FIRMWARE_STATE, iTypeStateDevice);
            m_SymbolTable.StateFirmware.Writeable = false;
            m_SymbolTable.StateFirmware.AuditLevel = CM.AuditLevel.AnyChange;
            m_SymbolTable.StateFirmware.Update((int)StatusFirmware.Undefined);

            #endregion

            #region FillStrokes

            // Fill strokes range from 0 to 15. The device value replaces this 0 default during
            // InitProperties.
            ITypeInt iTypeFillStrokes = cmDDK.CreateInt(0, 15);

            m_SymbolTable.FillStrokes.Property = m_IDevice.CreateProperty("FillStrokes", Properties.Resources.HID_FILL_STROKES, iTypeFillStrokes);
            m_SymbolTable.FillStrokes.Property.Writeable = true;
            m_SymbolTable.FillStrokes.Property.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.FillStrokes.Property.Update(0);

            m_SymbolTable.FillStrokes.Property.OnSetProperty += OnSetFillStrokes;
            m_SymbolTable.FillStrokes.Property.OnPreflightSetProperty += OnPfSetFillStrokes;
            m_SymbolTable.FillStrokes.Property.ImmediateNotReady = true;

            #endregion FillStrokes

            #region NeedleDepth

            // Needle depth has two named values, 0 and 1, which are sent to the firmware as they
            // are.
            ITypeInt iTypeNeedleDepth = cmDDK.CreateInt(0, 1);
            iTypeNeedleDepth.AddNamedValue("Bottom", 0);
            iTypeNeedleDepth.AddNamedValue("Half", 1);

            m_SymbolTable.NeedleDepth.Property = m_IDevice.CreateProperty("SampleDepth", Properties.Resources.HID_NEEDLE_DEPTH, iTypeNeedleDepth);
            m_SymbolTable.NeedleDepth.Property.Writeable = true;
            m_SymbolTable.NeedleDepth.Property.AuditLevel = AuditLevel.ChangeToShow;
            m_SymbolTable.NeedleDepth.Property.Update(0);

            m_SymbolTable.NeedleDepth.Property.OnSetProperty += OnSetNeedleDepth;
            m_SymbolTable.NeedleDepth.Property.OnPreflightSetProperty += OnPfSetNeedleDepth;
            m_SymbolTable.NeedleDepth.Property.ImmediateNotReady = true;

            #endregion NeedleDepth

            #region WashCycles

            // One 0 to 15 type is shared by SampleWash, PreWash and PostWash.
            ITypeInt iTypeWashCycles = cmDDK.CreateInt(0, 15);

            m_SymbolTable.WashCycles.Property = m_IDevice.CreateProperty("SampleWash", Properties.Resources.HID_SAMPLE_WASH, iTypeWashCycles);
            m_SymbolTable.WashCycles.Property.Writeable = true;
            m_SymbolTable.WashCycles.Property.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.WashCycles.Property.Update(0);

            m_SymbolTable.WashCycles.Property.OnSetProperty += OnSetWashCycles;
            m_SymbolTable.WashCycles.Property.OnPreflightSetProperty += OnPfSetWashCycles;
            m_SymbolTable.WashCycles.Property.ImmediateNotReady = true;

            #endregion WashCycles

            #region PreInjectWash_Cycles
            // The PreWash and PostWash cycle counts, and the matching wash vial properties below,
            // are sent to the firmware as one vial-and-cycles pair per side.
            m_SymbolTable.PreInjectWashCycles.Property = m_IDevice.CreateProperty("PreWash", Properties.Resources.HID_PRE_INJECT_WASH_CYCLES, iTypeWashCycles);
            m_SymbolTable.PreInjectWashCycles.Property.Writeable = true;
            m_SymbolTable.PreInjectWashCycles.Property.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.PreInjectWashCycles.Property.Update(0);

            m_SymbolTable.PreInjectWashCycles.Property.OnSetProperty += OnSetPreInjectWashCycles;
            m_SymbolTable.PreInjectWashCycles.Property.OnPreflightSetProperty += OnPfSetPreInjectWashCycles;
            m_SymbolTable.PreInjectWashCycles.Property.ImmediateNotReady = true;
            #endregion PreInject_WashCycles

            #region PostInjectWash_Cycles
            m_SymbolTable.PostInjectWashCycles.Property = m_IDevice.CreateProperty("PostWash", Properties.Resources.HID_POST_INJECT_WASH_CYCLES, iTypeWashCycles);
            m_SymbolTable.PostInjectWashCycles.Property.Writeable = true;
            m_SymbolTable.PostInjectWashCycles.Property.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.PostInjectWashCycles.Property.Update(0);

            m_SymbolTable.PostInjectWashCycles.Property.OnSetProperty += OnSetPostInjectWashCycles;
            m_SymbolTable.PostInjectWashCycles.Property.OnPreflightSetProperty += OnPfSetPostInjectWashCycles;
            m_SymbolTable.PostInjectWashCycles.Property.ImmediateNotReady = true;
            #endregion

            #region FirmwareVersion

            // A string of at most 10 characters. It shows "00.00" until CallbackGetCommands
            // formats the firmware reply.
            ITypeString iTypeFirmwareVersion = cmDDK.CreateString(10);
            m_SymbolTable.FirmwareVersion = m_IDevice.CreateProperty("FirmwareVersion", Properties.Resources.HID_FIRMWAREVERSION, iTypeFirmwareVersion);
            m_SymbolTable.FirmwareVersion.Update("00.00");
            m_SymbolTable.FirmwareVersion.Writeable = false; 
            m_SymbolTable.FirmwareVersion.AuditLevel = AuditLevel.ChangeToShow;

            #endregion

            #region PreInject_WashVials
            // Vial codes 0 to 5: four single vials and two vial pairs. One type is shared by the
            // pre-wash and post-wash vial properties.
            ITypeInt iTypeWashVials = cmDDK.CreateInt(0, 5);
            iTypeWashVials.AddNamedValue("A", 0);
            iTypeWashVials.AddNamedValue("B", 1);
            iTypeWashVials.AddNamedValue("C", 2);
            iTypeWashVials.AddNamedValue("D", 3);
            iTypeWashVials.AddNamedValue("A_B", 4);
            iTypeWashVials.AddNamedValue("C_D", 5);

            m_SymbolTable.PreInjectWashVial.Property = m_IDevice.CreateProperty("PreWashVial", Properties.Resources.HID_PRE_INJECT_WASH_VIAL, iTypeWashVials);
            m_SymbolTable.PreInjectWashVial.Property.Writeable = true;
            m_SymbolTable.PreInjectWashVial.Property.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.PreInjectWashVial.Property.Update(0);

            m_SymbolTable.PreInjectWashVial.Property.OnSetProperty += OnSetPreInjectWashVial;
            m_SymbolTable.PreInjectWashVial.Property.OnPreflightSetProperty += OnPfSetPreInjectWashVial;
            #endregion PreInject_WashVials

            #region PostInject_WashVials
            m_SymbolTable.PostInjectWashVial.Property = m_IDevice.CreateProperty("PostWashVial", Properties.Resources.HID_POST_INJECT_WASH_VIAL, iTypeWashVials);
            m_SymbolTable.PostInjectWashVial.Property.Writeable = true;
            m_SymbolTable.PostInjectWashVial.Property.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.PostInjectWashVial.Property.Update(0);

            m_SymbolTable.PostInjectWashVial.Property.OnSetProperty += OnSetPostInjectWashVial;
            m_SymbolTable.PostInjectWashVial.Property.OnPreflightSetProperty += OnPfSetPostInjectWashVial;
            m_SymbolTable.PostInjectWashVial.Property.ImmediateNotReady = true;

            #endregion PostInject_WashVials

            #region SupportsFakeInjections
            // 0 is named Yes and 1 is named No. SetSupportFakeInjection maps true to 0 and false
            // to 1 so that it matches these names.
            ITypeInt iTypeSupportFakeInjection = cmDDK.CreateInt(0, 1);
            iTypeSupportFakeInjection.AddNamedValue("Yes", 0);
            iTypeSupportFakeInjection.AddNamedValue("No", 1);

            m_SymbolTable.SupportFakeInjection.Property = m_IDevice.CreateProperty("SupportFakeInjection", Properties.Resources.HID_SUPPORTS_FAKE_INJECTION, iTypeSupportFakeInjection);
            m_SymbolTable.SupportFakeInjection.Property.Writeable = true;
            m_SymbolTable.SupportFakeInjection.Property.AuditLevel = AuditLevel.Debug;
            m_SymbolTable.SupportFakeInjection.Property.Update(0);

            m_SymbolTable.SupportFakeInjection.Property.OnSetProperty += OnSetSupportFakeInjection;
            m_SymbolTable.SupportFakeInjection.Property.OnPreflightSetProperty += OnPfSetSupportFakeInjection;

            #endregion

            #region ModeDualInjectionSynchronization
            // Read-only and shown for diagnosis. The value is changed by
            // SetModeOfDualInjectionSynchronization, and only on firmware 03.05 or later.
            ITypeInt iTypeModeOfDualInjectionSynchronization = cmDDK.CreateInt(0, 1);
            iTypeModeOfDualInjectionSynchronization.AddNamedValue("Always", 0);
            iTypeModeOfDualInjectionSynchronization.AddNamedValue("IfNoAsIsInStandby", 1);

            m_SymbolTable.ModeDualInjectionSynchronization.Property = m_IDevice.CreateProperty("ModeDualInjectionSynchronization", Properties.Resources.HID_MODE_DUAL_INJECTION_SYNCHRONIZATION, iTypeModeOfDualInjectionSynchronization);
            m_SymbolTable.ModeDualInjectionSynchronization.Property.Writeable = false;
            m_SymbolTable.ModeDualInjectionSynchronization.Property.AuditLevel = AuditLevel.Debug;
            // Firmware will be default "Always".
            m_SymbolTable.ModeDualInjectionSynchronization.Property.Update(0);
            #endregion

            #region SamplerProperty

            // NamedValuesOnly limits the choice to 8, 105 and 155. IsValidTrayType checks the same
            // three values against firmware replies.
            ITypeInt trayType = cmDDK.CreateInt(0, 155);
            trayType.NamedValuesOnly = true;
            trayType.AddNamedValue("8_vials", 8);
            trayType.AddNamedValue("105_vials", 105);
            trayType.AddNamedValue("155_vials", 155);
            m_SymbolTable.TrayType.Property = m_IDevice.CreateProperty("TrayType", Properties.Resources.HID_TRAYTYPE, trayType);
            m_SymbolTable.TrayType.Property.Writeable = true;
            m_SymbolTable.TrayType.Property.AuditLevel = AuditLevel.AnyChange;
            // Shows the configured tray until the firmware's MaxPosition reply replaces it in
            // UpdateProperty.
            m_SymbolTable.TrayType.Property.Update(m_Configuration.MaxSamplePosition);

            m_SymbolTable.TrayType.Property.OnSetProperty += OnSetTrayType;
            m_SymbolTable.TrayType.Property.OnPreflightSetProperty += OnPfSetTrayType;


            #endregion

            #region Commands

            // Create a command that the user can execute to wash the syringe
            m_SymbolTable.Clean = m_IDevice.CreateCommand("Clean", Properties.Resources.HID_COMMAND_WASH);
            m_SymbolTable.Clean.AuditLevel = AuditLevel.Debug;
            m_SymbolTable.Clean.OnCommand += OnWash;
            m_SymbolTable.Clean.OnPreflightCommand += OnPfWash;
            m_SymbolTable.Clean.ImmediateNotReady = true;

            m_SymbolTable.Wash = m_IDevice.CreateCommand("Wash", Properties.Resources.HID_COMMAND_WASH);
            m_SymbolTable.Wash.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.Wash.OnCommand += OnWash;
            m_SymbolTable.Wash.OnPreflightCommand += OnPfWash;
            m_SymbolTable.Wash.ImmediateNotReady = true;

            m_SymbolTable.Recalibrate = m_IDevice.CreateCommand("Recalibrate", Properties.Resources.HID_COMMAND_RECALIBRATE);
            m_SymbolTable.Recalibrate.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.Recalibrate.OnCommand += OnRecalibrate;
            m_SymbolTable.Recalibrate.OnPreflightCommand += OnPfRecalibrate;
            m_SymbolTable.Recalibrate.ImmediateNotReady = true;

            // Exposed as StopInject. OnPfStop audits an error when it appears in a sample's ready
            // check.
            m_SymbolTable.Stop = m_IDevice.CreateCommand("StopInject", Properties.Resources.HID_COMMAND_STOP);
            m_SymbolTable.Stop.AuditLevel = AuditLevel.AnyChange;
            m_SymbolTable.Stop.OnCommand += OnStop;
            m_SymbolTable.Stop.OnPreflightCommand += OnPfStop;
            m_SymbolTable.Stop.ImmediateNotReady = true;

            #endregion

            #region inject handler

            // The volume type is sized from the configured syringe's maximum volume and decimal
            // digits. SetSyringeVolume rebuilds both the volume type and the position type when
            // the syringe changes.
            ITypeDouble itypeSampleVolueStandard = cmDDK.CreateDouble(0.0, aSyringeValues.MaxVolume, aSyringeValues.Digits);
            itypeSampleVolueStandard.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UL);

            // Positions 1 to 155 cover the largest tray. The actual limit is enforced in preflight
            // by IsPositionInRange.
            ITypeInt itypeSampleVolumeForAutoAssignMaximumPosition = cmDDK.CreateInt(1, 155);
            m_SymbolTable.InjectHandler = m_IDevice.CreateInjectHandler(itypeSampleVolueStandard, itypeSampleVolumeForAutoAssignMaximumPosition);
            m_SymbolTable.InjectHandler.VolumeProperty.Update(0.0);
            m_SymbolTable.InjectHandler.PositionProperty.Update(1);
            m_SymbolTable.InjectHandler.PositionProperty.ImmediateNotReady = true;

            m_SymbolTable.InjectHandler.PositionProperty.OnSetProperty += OnSetPosition;
            m_SymbolTable.InjectHandler.PositionProperty.OnPreflightSetProperty += OnPfSetPosition;
            m_SymbolTable.InjectHandler.PositionProperty.HelpText = Properties.Resources.HID_SAMPLE_POSITION;

            m_SymbolTable.InjectHandler.VolumeProperty.OnSetProperty += OnSetVolume;
            m_SymbolTable.InjectHandler.VolumeProperty.OnPreflightSetProperty += OnPfSetVolume;
            m_SymbolTable.InjectHandler.VolumeProperty.HelpText = Properties.Resources.HID_SAMPLE_VOLUME;
            m_SymbolTable.InjectHandler.VolumeProperty.ImmediateNotReady = true;

            m_SymbolTable.InjectHandler.InjectCommand.OnCommand += OnInject;
            m_SymbolTable.InjectHandler.InjectCommand.OnPreflightCommand += OnPfInject;

            
            // The Volume and Position wrappers point at the inject handler's own properties, so
            // wrapper Update and CheckLimits calls act on what the inject command shows.
            m_SymbolTable.Volume.Property=m_SymbolTable.InjectHandler.VolumeProperty;
            m_SymbolTable.Volume.Factor = aSyringeValues.Factor;

            m_SymbolTable.Position.Property = m_SymbolTable.InjectHandler.PositionProperty;

            #endregion injecthandler

            #region renderer and GUI

            // Rack layout text of up to 1000 characters, drawn for the configured tray. It is
            // redrawn when the firmware reports its tray.
            ITypeString trayDescr2 = cmDDK.CreateString(1000);
            m_SymbolTable._TrayDescription = m_IDevice.CreateStandardProperty(CM.StandardPropertyID.RackLayoutDescription, trayDescr2);
            m_SymbolTable._TrayDescription.Writeable = false;
            m_SymbolTable._TrayDescription.AuditLevel = AuditLevel.Debug;
            m_SymbolTable._TrayDescription.Update(GenerateTrayDescription(m_Configuration.MaxSamplePosition));

            #endregion renderer and GUI

            #region Event handlers for device and Driver
            // Called prior to a broadcast being sent out
            m_IDevice.OnBroadcast += OnBroadcast;

            // The disconnect preflight is hooked on the DDK itself and not on the device, unlike
            // the other preflight events below.
            cmDDK.OnPreflightDisconnect += OnPfDisconnect;

            m_IDevice.OnBatchPreflightSample += OnBatchPfSample;
            m_IDevice.OnPreflightLatch += OnPfLatch;
            m_IDevice.OnPreflightSync += OnPfSync;
            m_IDevice.OnPreflightBegin += OnPfBegin;
            m_IDevice.OnPreflightEnd += OnPfEnd;
            m_IDevice.OnBatchPreflightBegin += OnBatchPreflightBegin;
            m_IDevice.OnBatchPreflightEnd += OnBatchPreflightEnd;
            m_IDevice.OnTransferPreflightToRun += OnTransferPreflightToRun;
            m_IDevice.OnSequenceStart += OnSequenceStart;
            m_IDevice.OnSequenceChange += OnSequenceChange;
            m_IDevice.OnSequenceEnd += OnSequenceEnd;
            #endregion Event handlers for device and Driver

            return true;
        }


        #endregion API for Driver

        #region OnPf

        public void OnPfLatch(PreflightEventArgs args)
        {
        }

        public void OnPfSync(PreflightEventArgs args)
        {
        }

        private void OnBatchPfSample(BatchPreflightEventArgs args)
        {
            m_Tracer.DumpWithTime("AIAS1310: OnBatchPfSample");
        }

        public void OnPfBegin(PreflightEventArgs args)
        {
            m_Tracer.DumpWithTime("AIAS1310: OnPfBegin");
        }

        /// <summary>
        /// Returns true only for a manual run whose steps are Connected=0 assignments or Disconnect
        /// commands, optionally with latch or sync steps. Any other step returns false at once. For
        /// example, Connected=0 followed by Sync gives true, and Connected=0 followed by Wash gives
        /// false.
        /// </summary>
        bool IsOnlyManualDisconnect(IRunContext context)
        {
            if (!context.IsManual)
            {
                return false;
            }

            // An empty step list leaves this false, so a manual run with no steps is not treated
            // as a disconnect.
            bool probablyOnlyManualDisconnect = false;

            foreach (IProgramStep programStep in context.ProgramSteps)
            {
                IPropertyAssignmentStep propertyAssignmentStep = programStep as IPropertyAssignmentStep;
                ICommandStep commandStep = programStep as ICommandStep;

                if ((null != propertyAssignmentStep) 
                    && (String.Compare(propertyAssignmentStep.Property.Name, "Connected", StringComparison.InvariantCulture) == 0))
                {
                    IIntPropertyValue valueAsInt = (propertyAssignmentStep.Value as IIntPropertyValue);
                    // Only an integer value of 0 marks a disconnect. Connected=1 leaves the flag
                    // as it was.
                    if ((0 == valueAsInt.Value) && (null != valueAsInt.Value))
                    {
                        probablyOnlyManualDisconnect = true;
                    }
                }
                else if ((null != commandStep) && (String.Compare(commandStep.Command.Name, "Disconnect", StringComparison.InvariantCulture) == 0))
                {
                    probablyOnlyManualDisconnect = true;
                }
                else if ((!(programStep is ILatchStep)) && (!(programStep is ISyncStep)))
                {
                    probablyOnlyManualDisconnect = false;
                    break;
                }
            }
            return probablyOnlyManualDisconnect;
        }

        // Called at the start of a sequence (from PreflightSequence)
        public void OnSequenceStart(SequencePreflightEventArgs args)
        {
            // Trace only. Sequence start, change and end have no effect on device state here.
            m_Tracer.DumpWithTime("AIAS1310: OnSequenceStart");
        }

        // Called just prior to switching from one sequence to another (from PreflightSequence)
        public void OnSequenceChange(SequencePreflightEventArgs args, SequencePreflightEventArgs args2)
        {
            m_Tracer.DumpWithTime("AIAS1310: OnSequenceChange");
        }

        // Called at the end of a sequence (from PreflightSequence)
        public void OnSequenceEnd(SequencePreflightEventArgs args)
        {
            m_Tracer.DumpWithTime("AIAS1310: OnSequenceEnd");
        }

        public void OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            m_Tracer.DumpWithTime("AIAS1310: OnBatchPreflightBegin");
        }

        /// <summary>
        /// For sample runs, marks that the run has passed transfer and sends the current Position
        /// and Volume to the device. From now on, OnSetPosition and OnSetVolume calls with no
        /// RunContext also send to the device.
        /// </summary>
        public void OnTransferPreflightToRun(PreflightEventArgs args)
        {
        
            m_Tracer.DumpWithTime("AIAS1310: OnTransferPreflightToRun");
            if ((null == args) || (null == args.RunContext))
                return;

        // Manual and other non-sample contexts pass through here with no effect beyond the trace.
        if (args.RunContext.IsSample)
        {
            m_IDevice.AuditMessage(AuditLevel.Debug, "OnTransferPreflightToRun - args.RunContext.IsSample");
    
            m_Tracer.DumpWithTime("AIAS1310: OnTransferPreflightToRun() - args.RunContext.IsSample");
            PassedOnTransferPreflightToRun = true;

            if (m_SymbolTable.Position.Property.Value != null)
            {
                // isManual is false, so both sends are routed through the state machine and not
                // straight onto the queue.
                SetPosition(false, (ushort)m_SymbolTable.Position.Property.Value.Value);
            }
            if (m_SymbolTable.Volume.Property.Value != null)
            {
                // The property holds the unscaled volume. SetVolume multiplies it by Volume.Factor
                // before generating the command.
                SetVolume(false, m_SymbolTable.Volume.Property.Value.Value);
            }
        }

        }

        /// <summary>
        /// Simulates the program in step order, starting from the current delay and GcType values
        /// and replacing them at each matching assignment. At any Sync step with GcType 1 and both
        /// delays zero, it audits the error and returns false. Example: current pre 0.1 and post 0,
        /// the program assigns PreInjDelayTime=0, then Sync leads to the error.
        /// </summary>
        private bool CheckPrePostDelayTimeStepwise(IRunContext runContext)
        {
            double PreInjectDelayTime = (double)m_SymbolTable.PreInjectDelayTime.Property.Value;
            double PostInjectDelayTime = (double)m_SymbolTable.PostInjectDelayTime.Property.Value;
            // GcType 1 is the named value TRACE_1300_1310, the only type for which both delays
            // being zero is rejected.
            int gctype = (int)m_SymbolTable.GcType.Property.Value;

            IProgramSteps psteps = runContext.ProgramSteps;
            if (psteps != null)
            {
              
                foreach (IProgramStep ipstep in psteps)
                {
                    IPropertyAssignmentStep ipropertyAssignmentStep = ipstep as IPropertyAssignmentStep;
                    if (ipropertyAssignmentStep != null)
                    {
                        // GCType
                        if (ipropertyAssignmentStep.Property == m_SymbolTable.GcType.Property)
                        {
                            IIntPropertyValue iIntPropertyValue = ipropertyAssignmentStep.Value as IIntPropertyValue;
                            if (iIntPropertyValue != null)
                            {
                                if (iIntPropertyValue.Value != null)
                                {
                                    gctype = iIntPropertyValue.Value.Value;
                                }
                            }
                        }

                        // PostInjectDelayTime
                        if (ipropertyAssignmentStep.Property == m_SymbolTable.PostInjectDelayTime.Property)
                        {
                            IDoublePropertyValue iDoublePropertyValue =
                                ipropertyAssignmentStep.Value as IDoublePropertyValue;
                            if (iDoublePropertyValue != null)
                            {
                                if (iDoublePropertyValue.Value != null)
                                {
                                    PostInjectDelayTime = iDoublePropertyValue.Value.Value;
                                }
                            }
                        }

                        // PreInjectDelayTime
                        if (ipropertyAssignmentStep.Property == m_SymbolTable.PreInjectDelayTime.Property)
                        {
                            IDoublePropertyValue iDoublePropertyValue =
                                ipropertyAssignmentStep.Value as IDoublePropertyValue;
                            if (iDoublePropertyValue != null)
                            {
                                if (iDoublePropertyValue.Value != null)
                                {
                                    PreInjectDelayTime = iDoublePropertyValue.Value.Value;
                                }
                            }
                        }
                    }

                    ISyncStep iSyncStep = ipstep as ISyncStep;
                    // AboutEqual against 0.0 matches only an exact zero, so a delay such as 0.1
                    // passes.
                    if ((iSyncStep != null) && (gctype == 1) &&
                        (AboutEqual(PreInjectDelayTime, 0.0) && AboutEqual(PostInjectDelayTime, 0.0)))
                    {
                        m_IDevice.AuditMessage(AuditLevel.Audit,
                            ErrorMessages.ERR_USING_GC_TRACE1300_1310_PRE_INJECT_DELAY_TIME);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Counts the inject command steps in the program. A second inject, or any inject whose
        /// retention time is not exactly 0, is audited, and the first such bad inject returns
        /// false.
        /// </summary>
        private bool CheckInjectionSingleCall(IRunContext runContext)
        {
            IProgramSteps psteps = runContext.ProgramSteps;
            UInt32 countInject = 0;

            if (psteps != null)
            {
                foreach (IProgramStep ipstep in psteps)
                {
                    ICommandStep commandStep = ipstep as ICommandStep;
                    if (commandStep != null)
                    {
                        // Try Inject
                        if (commandStep.Command == m_SymbolTable.InjectHandler.InjectCommand)
                        {
                            bool checkOk = true;

                            // Check of correct count of inject
                            countInject++;
                            // Example: two Inject steps at time 0 make countInject 2 at the second
                            // one, which is rejected.
                            if (countInject > 1)
                            {
                                m_IDevice.AuditMessage(AuditLevel.Audit,
                                    ErrorMessages.ERR_INJECT_MULTIPLE);
                                checkOk = false;
                            }

                            // Check of correct ret_time
                            if (!AboutEqual(commandStep.Retention.Minutes, 0.0) ||
                                (commandStep.Retention.HundredthSeconds != 0))
                            {
                                m_IDevice.AuditMessage(AuditLevel.Audit,
                                    ErrorMessages.ERR_INJECT_RETENTION_TIME_0);
                                checkOk = false;
                            }

                            if (!checkOk)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

                return true;
        }
        /// <summary>
        /// Semantic variant that uses only values assigned in the program itself, with no current
        /// property values. An error needs GcType, the pre delay and the post delay all assigned,
        /// with GcType 1 and both delays zero. If GcType is 1 but a delay is unassigned at a Sync,
        /// one warning is raised after the scan.
        /// </summary>
        private bool CheckPrePostDelayTimeStepwiseSemantic(IRunContext runContext)
        {
            double? PreInjectDelayTime = null;
            double? PostInjectDelayTime = null;
            bool bWarning = false;

            int? gctype = null;

            IProgramSteps psteps = runContext.ProgramSteps;
            if (psteps != null)
            {
                foreach (IProgramStep ipstep in psteps)
                {
                    IPropertyAssignmentStep ipropertyAssignmentStep = ipstep as IPropertyAssignmentStep;
                    if (ipropertyAssignmentStep != null)
                    { 
                        // GCType
                        if (ipropertyAssignmentStep.Property == m_SymbolTable.GcType.Property)
                        {
                            IIntPropertyValue iIntPropertyValue = ipropertyAssignmentStep.Value as IIntPropertyValue;
                            if (iIntPropertyValue != null)
                            {
                                if (iIntPropertyValue.Value != null)
                                {
                                    gctype = iIntPropertyValue.Value.Value;
                                }
                            }
                        }
                        // PostInjectDelayTime
                        if (ipropertyAssignmentStep.Property == m_SymbolTable.PostInjectDelayTime.Property)
                        {
                            IDoublePropertyValue iDoublePropertyValue = ipropertyAssignmentStep.Value as IDoublePropertyValue;;
                            if (iDoublePropertyValue != null)
                            {
                                if (iDoublePropertyValue.Value != null)
                                {
                                       PostInjectDelayTime = iDoublePropertyValue.Value.Value;
                                }
                            }
                        }

                        // PreInjectDelayTime
                        if (ipropertyAssignmentStep.Property == m_SymbolTable.PreInjectDelayTime.Property)
                        {
                            IDoublePropertyValue iDoublePropertyValue = ipropertyAssignmentStep.Value as IDoublePropertyValue;
                            if (iDoublePropertyValue != null)
                            {
                                if (iDoublePropertyValue.Value != null)
                                {
                                       PreInjectDelayTime = iDoublePropertyValue.Value.Value;
                                }
                            }
                        }
                    }
                    ISyncStep iSyncStep = ipstep as ISyncStep;
                    // All three values must be assigned before this point. Otherwise the
                    // unassigned delay falls back to the warning branch below.
                    if ((iSyncStep != null) && (PreInjectDelayTime != null) && (PostInjectDelayTime != null) && (gctype != null) && (1 == gctype))
                    {
                        if (AboutEqual((double)PreInjectDelayTime, 0.0) && AboutEqual((double)PostInjectDelayTime, 0.0))
                        {
                            m_IDevice.AuditMessage(AuditLevel.Audit, ErrorMessages.ERR_USING_GC_TRACE1300_1310_PRE_INJECT_DELAY_TIME);
                            return false;
                        }
                    }

                    if (iSyncStep != null)
                    {
                        if ((PostInjectDelayTime == null) || (PreInjectDelayTime == null))
                        {
                            if ((gctype != null) && (1 == gctype))
                            {
                                bWarning = true;
                            }
                        }
                    }
                }
            }

            // The warning is emitted once after the loop, however many Sync steps triggered it,
            // and the method still returns true.
            if (bWarning)
            {
                m_IDevice.AuditMessage(AuditLevel.Warning, ErrorMessages.WARN_TRACE13001310_DELAY_TIMES_BOTH_0);
            }
            return true;
        }

        /// <summary>
        /// True if any step is a command or a property assignment. A null list or a list of only
        /// latch or sync steps gives false.
        /// </summary>
        private bool ContainsStepForAIAS1310(IProgramSteps args)
        {
            if (null == args)
                    {
                return false;
            }

            foreach (var programStep in args)
            {
                ICommandStep commandStep = programStep as ICommandStep;
                IPropertyAssignmentStep propertyAssignmentStep = programStep as IPropertyAssignmentStep;

                if ((null != commandStep) || (null != propertyAssignmentStep))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Runs several checks in order: a manual pre-execution disconnect while a sequence runs is
        /// refused; semantic delay checks run; runs with no command or assignment steps stop here;
        /// sample runs get the inject and delay checks and then a readiness check. The check
        /// results are reported only as audit messages.
        /// </summary>
        public void OnPfEnd(PreflightEventArgs args)
        {
            m_Tracer.DumpWithTime("AIAS1310: OnPfEnd");
            if ((null == args) || (null == args.RunContext))
                return;

        if (args.RunContext.IsManual)
        {           
            // Disconnect refusal applies only to pre-execution checks of runs that
            // IsOnlyManualDisconnect accepts, and only while PGMRunning is true.
            if(args.RunContext.IsPreExecCheck)
            {
                    if(IsOnlyManualDisconnect(args.RunContext))
                    {
                        if(PGMRunning)
                        {
                            m_IDevice.AuditMessage(AuditLevel.Audit, "Disconnect is not possible during an Injection.");
                            return;
                        }
                    }
            }
        }

        if (args.RunContext.IsSemanticCheck)
        {
            // The boolean result is not used. Only the audit messages it writes take effect.
            CheckPrePostDelayTimeStepwiseSemantic(args.RunContext);
        }

            // This check only related to the device if we have a Clean, Recalibrate or Position command in the program/ parameter setting in the program
            if (!ContainsStepForAIAS1310(args.RunContext.ProgramSteps))
        {
                return;
            }

            if (args.RunContext.IsSample)
            {
                // Both results are ignored here, so a failed check shows only as its audit
                // message.
                CheckInjectionSingleCall(args.RunContext);

                CheckPrePostDelayTimeStepwise(args.RunContext);

                // A disconnected device is not checked for readiness, because the connection state
                // decides instead.
                if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
                {
                    return;
                }
                // Warning by default. The message is raised to Audit level for pre-execution and
                // ready checks.
                AuditLevel auditLevel = AuditLevel.Warning;

                if ((args.RunContext.IsPreExecCheck) || (args.RunContext.IsReadyCheck))
                {
                    auditLevel = AuditLevel.Audit;
                }

                // The sample is reported not ready unless the state machine says ConnectedAndReady
                // and the firmware is not busy.
                if ((StateDevice.ConnectedAndReady != m_StateMachine.GetStateDevice()) || (m_StateMachine.IsFirmwareStateBusy()))
                {
                    m_IDevice.AuditMessage(auditLevel, ErrorMessages.ERR_NOT_READY_FOR_SAMPLE);
                    m_Tracer.DumpWithTime(" AIAS1310: " + ErrorMessages.ERR_NOT_READY_FOR_SAMPLE);
                }
            }
            else if ((args.RunContext.IsEmergency) || (args.RunContext.IsPowerFailure))
            {
                // Emergency and power-failure programs get the same readiness test but always at
                // Warning level.
                if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
                {
                    return;
                }
                if ((StateDevice.ConnectedAndReady != m_StateMachine.GetStateDevice()) || (m_StateMachine.IsFirmwareStateBusy()))
                {
                    m_IDevice.AuditMessage(AuditLevel.Warning, ErrorMessages.ERR_NOT_READY_FOR_SAMPLE);
                    m_Tracer.DumpWithTime(" AIAS1310: " + ErrorMessages.ERR_NOT_READY_FOR_SAMPLE);
                }
            }
        }

        public void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            m_Tracer.DumpWithTime("AIAS1310: OnBatchPreflightEnd");
        }

        #endregion OnPf

        #region Connection and disconnection

    /// <summary>
        /// Connection
        /// </summary>
        /// <returns></returns>
        /// <returns></returns>
        public void OnConnect()
        {
            // start state machine
            m_StateMachine.Start();
            // Starts the state machine before raising the Connect event, so the event has a
            // running machine to handle it.
            Event oEventConnect = new Event(EnumEvent.Connect);
            m_StateMachine.TriggerEvent(oEventConnect);
        }

        /// <summary>
        /// Does the actual connect work when the port is open. It builds a new queue and thread,
        /// starts the thread, reads all parameters, and waits for the firmware to reach standby, an
        /// error, or GC-connected. Any failure triggers an error event or fatal handling and
        /// returns false. Only full success triggers Connected and returns true.
        /// </summary>
        public bool ExecuteConnect()
        {
            if (m_Driver.Comm.IsOpen())
            {
                // A new queue replaces any queue that an earlier disconnect has quit, and a new
                // Thread is needed because a finished thread cannot be restarted.
                m_QueueRS232Commands = new BlockingRS232CommandQueue(M_MAX_COUNT_QUEUE_TASKS);
                m_ThreadProcessTasks = new Thread(ThreadTaskQueue);
                m_ThreadProcessTasks.Name = "TreadProcessTasks";
                m_ThreadProcessTasks.IsBackground = true;
                // Must be true before Start, or ThreadTaskQueue would see a false flag and leave
                // its loop immediately.
                FlagRunThreadProcessTasks = true;

                // Written to the field directly, so the reset is neither audited nor traced.
                m_PassedOnTransferPreflightToRun=false;

                // Started before InitProperties because SetModeOfDualInjectionSynchronization,
                // called at its end, enqueues onto this queue by default.
                m_ThreadProcessTasks.Start();

                // Drops any status requests left on the queue and disables the poll timer before
                // the parameter reads start.
                StopFwPoll();
                bool ret = InitProperties();

                if (!ret)
                {
                    m_StateMachine.TriggerEvent(new Event(EnumEvent.ErrorEstablishCommunication));
                    return false;
                }

                bool abortConnecting;

                Event oEvent = m_StateMachine.ExecuteWaitForFirmwareStandbyOrErrorOrGCConnected(out abortConnecting);
                if (m_StateMachine.IsFatalError(oEvent))
                {
                    m_StateMachine.HandleFatalError(oEvent);
                    return false;
                }

                // abortConnecting is set by the state machine's wait. Returning without an event
                // leaves the state machine to handle that outcome.
                if (abortConnecting)
                {
                    return false;
                }

                m_StateMachine.TriggerEvent(new Event(EnumEvent.Connected));

                return true;
            }
            m_StateMachine.TriggerEvent(new Event(EnumEvent.ErrorEstablishCommunication));
            return false;
        }


        // Initial reading of object properties
        private bool InitProperties()
        {
            // Reads registry values first, so a stored syringe size sets the Factor before the
            // Volume and AirVolume replies are divided by it. Then it reads each value with a
            // synchronous Get and stops at the first reply that is not ParameterProcessed. It
            // finishes with two Set commands whose results are not checked.
            ReadRegistryKeySyringeVolume();
            ReadRegistryKeyGcType();

            // MaxPosition is read first so the tray limit and layout match the device before
            // anything depends on them.
            Event oEvent = InitializeValue(CommandId.MaxPosition);
            // An event with no enumEvent, as TaskSend returns after an exception or when no
            // command was sent, counts as failure just like an error event.
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.Position);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.PostInjectDelayTime);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.PreInjectDelayTime);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.Volume);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.AirVolume);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.FillStrokes);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.NeedleDepth);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.WashCycles);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            } 

            oEvent = InitializeValue(CommandId.DrawSpeed);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.PreInjectWash);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.PostInjectWash);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            // FirmwareVersion must be read before the mode call below, because that call sends
            // nothing unless m_VersionFirmwareDevice is at least 03.05.
            oEvent = InitializeValue(CommandId.FirmwareVersion);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

            oEvent = InitializeValue(CommandId.MountedSide);
            if ((null == oEvent.enumEvent) || (oEvent.enumEvent != EnumEvent.ParameterProcessed))
            {
                return false;
            }

        // Sends 1 ("No") synchronously through TaskSend. The returned event is ignored.
        SetSupportFakeInjection(false);
            // Firmware will be default "Always".
            // Send explicitly if "IfNoAsIsInStandby" is wanted.
            SetModeOfDualInjectionSynchronization(ModeOfDualInjectionSynchronization.IfNoAsIsInStandby);
            return true;
        }

        // Initialize a value
        private Event InitializeValue(CommandId cmdId)
        {
            // Sends the Get on the calling thread and returns the event from CallbackGetCommands,
            // which has already updated the matching property.
            Event oEvent = TaskSend(CommandType.Get, cmdId, CallbackGetCommands);
            return oEvent;
        }

        private string GetRegistryEntryName()
        {
            // Empty instrument names are allowed, which gives the base path, then "#", then the
            // device name.
            string sInstrumentId = GetInstrumentName();
            string sRegistryEntryName = m_sRegistryPathDriver+sInstrumentId+"#"+m_Driver.m_Config.DeviceName;
            return sRegistryEntryName;
        }
        private void ReadRegistryKeySyringeVolume()
        {
            // Looks up the stored syringe size and applies it without an audit message. Every
            // exception is traced and swallowed, so a bad registry value never stops connecting.
            try
            {
                double dSyringeVolume = 10.0;
                string sKey = "SyringeVolume";
                string sRegistryName = GetRegistryEntryName();
                // Registry.GetValue returns null when the key is missing, and the "10" default
                // only when the key exists but the value does not. A non-string value also becomes
                // null through the as-cast.
                string stringSyfringeVolume =
                    Registry.GetValue(sRegistryName, sKey,
                    dSyringeVolume.ToString(CultureInfo.InvariantCulture)) as string;

                if (String.IsNullOrEmpty(stringSyfringeVolume))
                {
                    m_Tracer.DumpWithTime("AIAS1310: no SyringeVolume in registry key: " + sRegistryName);
                    return;
                }

                // Parsed with the invariant culture to match WriteRegistryKeySyringeVolume, so
                // "0.5" reads back as 0.5 under any locale.
                dSyringeVolume = Convert.ToDouble(stringSyfringeVolume, CultureInfo.InvariantCulture);
                // true suppresses the size-change warning. SetSyringeVolume also returns early
                // when the size is unchanged.
                SetSyringeVolume(dSyringeVolume, true);
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310 exception:"+ e.Message);
            }
        }

        private void ReadRegistryKeyGcType()
        {
            // Same lookup pattern as the syringe size, for GcType. Values other than 0 or 1 are
            // silently ignored, and parse errors are traced and swallowed.
            try
            {
                UInt16 uiGctype= 0;
                string sKey = m_sGcType;
                string sRegistryName = GetRegistryEntryName();
                string sGctype =
                    Registry.GetValue(sRegistryName, sKey,
                    uiGctype.ToString(CultureInfo.InvariantCulture)) as string;

                if (String.IsNullOrEmpty(sGctype))
                {
                    m_Tracer.DumpWithTime("AIAS1310: no GcType in registry key: " + sRegistryName);
                    return;
                }

                // Convert.ToUInt16 without a culture argument uses the current culture, which has
                // no effect on plain digit strings such as "1".
                uiGctype = Convert.ToUInt16(sGctype);

                if((0 == uiGctype) || (1 == uiGctype))
                {
                // Updates the property directly, so OnSetGcType does not run and nothing is sent
                // to the device.
                m_SymbolTable.GcType.Property.Update(uiGctype);
            }
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310 exception:" + e.Message);
            }
        }
        private void WriteRegistryKeySyringeVolume(double dSyringeVolume)
        {
            // Called from ExecuteDisconnect. Registry.SetValue creates missing keys along the
            // path, and the value is written as an invariant string.
            string sRegistryName = GetRegistryEntryName();
            string sKey = "SyringeVolume";

            Registry.SetValue(sRegistryName, sKey, dSyringeVolume.ToString(CultureInfo.InvariantCulture));
        }

        private void WriteRegistryKeyGcType(GcType gcType)
        {
            string sRegistryName = GetRegistryEntryName();
            string sKey = m_sGcType;
            UInt16 dGcType = (UInt16)gcType;
            Registry.SetValue(sRegistryName, sKey, dGcType.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Maps the DDK's instrument map to a host instrument name. The bits are tested from 0x01
        /// upwards and each later match overwrites the earlier one, so the highest of these sixteen
        /// bits wins. For example, map 0x2001 gives Sampler. A null DDK, null map or no matching
        /// bit gives an empty string.
        /// </summary>
        private string GetInstrumentName()
        {
            if (m_Driver.m_DDK == null)
                return String.Empty;

            if (m_Driver.m_DDK.InstrumentMap != null)
            {
                long instrumentMap = m_Driver.m_DDK.InstrumentMap.Value;

                InstrumentID? selectedInstrument = null;

                if ((instrumentMap & 0x01) == 0x01)
                {
                    selectedInstrument = InstrumentID.Master;
                }
                if ((instrumentMap & 0x02) == 0x02)
                {
                    selectedInstrument = InstrumentID.P4_Syringe;
                }
                if ((instrumentMap & 0x04) == 0x04)
                {
                    selectedInstrument = InstrumentID.P4_Loop;
                }
                if ((instrumentMap & 0x08) == 0x08)
                {
                    selectedInstrument = InstrumentID.Columnswitch;
                }
                if ((instrumentMap & 0x10) == 0x10)
                {
                    selectedInstrument = InstrumentID.Valveswitch;
                }
                if ((instrumentMap & 0x20) == 0x20)
                {
                    selectedInstrument = InstrumentID.PostColumnSwitch;
                }
                if ((instrumentMap & 0x40) == 0x40)
                {
                    selectedInstrument = InstrumentID.Selectionswitch;
                }
                if ((instrumentMap & 0x80) == 0x80)
                {
                    selectedInstrument = InstrumentID.Suppressorswitch;
                }
                if ((instrumentMap & 0x100) == 0x100)
                {
                    selectedInstrument = InstrumentID.Eluentgenerator;
                }
                if ((instrumentMap & 0x200) == 0x200)
                {
                    selectedInstrument = InstrumentID.Reservoirswitch;
                }
                if ((instrumentMap & 0x400) == 0x400)
                {
                    selectedInstrument = InstrumentID.Faultvalveswitch;
                }
                if ((instrumentMap & 0x800) == 0x800)
                {
                    selectedInstrument = InstrumentID.Pump;
                }
                if ((instrumentMap & 0x1000) == 0x1000)
                {
                    selectedInstrument = InstrumentID.GradientPump;
                }
                if ((instrumentMap & 0x2000) == 0x2000)
                {
                    selectedInstrument = InstrumentID.Sampler;
                }
                if ((instrumentMap & 0x4000) == 0x4000)
                {
                    selectedInstrument = InstrumentID.Detector;
                }
                if ((instrumentMap & 0x8000) == 0x8000)
                {
                    selectedInstrument = InstrumentID.Cascade;
                }

                if (selectedInstrument != null)
                {
                    return m_Driver.m_DDK.GetInstrumentName((CM_DDK.InstrumentID)selectedInstrument.Value);
                }
            }
            return String.Empty;
        }
        public static bool IsValidTrayType(ushort maxPosition)
        {

            // The same three sizes as the TrayType named values and the layouts built by
            // GenerateTrayDescription.
            if (8 != maxPosition && 105 != maxPosition && 155 != maxPosition)
            {
                return false;
            }
            return true;
        }

        public void DisconnectAfterConnectionError()
        {
            // Passes the request to the driver, which owns the connection.
            m_Driver.DisconnectAfterConnectionError();
        }

        // When GE asks for disconnecting
        public void OnDisconnect()
        {
            // Generate a fake ready=0 property at every disconnect
            // and interrupt the statemachine
            // to implement CSMD-2156 - Sequence hangs if Devices are disconnected while running a batch (many runs)
            m_StateMachine.InterruptStatemachineAndRunThisEventNext(new Event(EnumEvent.Disconnect));


            UpdateReadyProperty(0);       
        }

        public void ExecuteDisconnect()
        {
    // Tears down in order: sequence flag, polling, state machine, shown firmware state, task
    // thread, Ready. It then saves the syringe size and GcType to the registry for the next
    // connect.
    PGMRunning = false;

            // Polling is stopped before the task thread, so no new status requests are enqueued
            // while the thread is shutting down.
            StopFwPoll();

            m_StateMachine.Stop();
            UpdateFirmwareState(StatusFirmware.Undefined);

            ThreadProcessTasksStop();

            DelayTermination(false);
            UpdateReadyProperty(0); 

            // Both values are written only when both properties have values, which keeps the
            // registry pair consistent.
            if ((m_SymbolTable.SyringeVolume.Property.Value != null) && (m_SymbolTable.GcType.Property.Value != null))
            {
                WriteRegistryKeySyringeVolume(m_SymbolTable.SyringeVolume.Property.Value.Value);
                WriteRegistryKeyGcType((GcType)m_SymbolTable.GcType.Property.Value.Value);
            }
        }

        /// <summary>
        /// Clears the run flag, quits the queue, and waits with no timeout for the thread to finish
        /// before dropping the reference. Any exception during shutdown is swallowed.
        /// </summary>
        private void ThreadProcessTasksStop()
        {
            try
            {
                FlagRunThreadProcessTasks = false;
                if (null != m_ThreadProcessTasks)
                {
                    m_QueueRS232Commands.Quit();
                    if (m_ThreadProcessTasks.IsAlive)
                    {
                        m_ThreadProcessTasks.Join();
                    }
                    m_ThreadProcessTasks = null;
                }
            }
            catch
            {
                // ignored
            }
        }

        #endregion Connection and disconnection

        #region public

        public bool IsConnected()
        {
            return m_StateMachine.IsConnected();
        }
        /// <summary>
        /// Draws the 8-vial tray as one rectangle holding a single arc of 8 tubes numbered from 1
        /// in steps of 1. If the inject handler gives no builder, the result is an empty string.
        /// </summary>
        private string GenerateTrayDescription8()
        {
            IRackLayoutDescriptionBuilder builder = m_SymbolTable.InjectHandler.CreateRackLayoutDescriptionBuilder();

            if (builder == null)
            {
                return string.Empty;
            }

            ITray tray = builder.AddTray("Tray", 0, 0);
            tray.SetRectangularForm(6, 30, 32, 38);

            ITubesGroup tubesGroup = tray.AddTubesGroup();
            tubesGroup.SetEllipsoidForm(2.2, 2.2); 
            ITubeCollection tubeCollection = tubesGroup.AddArc(8, 17.75, 17.75, 17.50, 125, -10);
            // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
            tubeCollection.AddEnumeration(1, 1);

            return builder.Description;
        }

        /// <summary>
        /// Builds the rack layout for 8, 105 or 155 positions and returns an empty string for any
        /// other size. Round trays get three concentric arcs, each numbered on from the previous
        /// one.
        /// </summary>
        private string GenerateTrayDescription(int trayType)
        {
            if (8 == trayType)
            {
                return GenerateTrayDescription8();
            }

            double dHolderLength, dTubeDiameter, dTubeHeight, dTubeRingDiameter, dMinLimiter;
            int iNumberOfTubeMax, iNumberOfTubesOuterTubeRing, iNumberOfTubesInnerTubeRing;

            if (105 == trayType)
            {
                dHolderLength = 1.2;
                dTubeDiameter = dHolderLength;
                dTubeHeight = 22.0;
                dTubeRingDiameter = dTubeHeight;
                // For 105 positions the arcs hold 40, 40 and 25 tubes, adding up to 105.
                iNumberOfTubeMax = 40;
                iNumberOfTubesOuterTubeRing = iNumberOfTubeMax;
                iNumberOfTubesInnerTubeRing = 25;
                dMinLimiter = 0.15;
            }
            else if (155 == trayType)
            {
                dHolderLength = 1.2;
                dTubeDiameter = dHolderLength;
                dTubeHeight = 28.0;
                dTubeRingDiameter = dTubeHeight;
                // For 155 positions the arcs hold 60, 50 and 45 tubes, adding up to 155.
                iNumberOfTubeMax = 60;
                iNumberOfTubesOuterTubeRing = 50;
                iNumberOfTubesInnerTubeRing = 45;
                dMinLimiter = 0.15;
            }
            else
            {
                return "";
            }

            IRackLayoutDescriptionBuilder builder = m_SymbolTable.InjectHandler.CreateRackLayoutDescriptionBuilder();

            if (builder == null)
            {
                return string.Empty;
            }

            // With the 105 values (ring 22, tube 1.2, limiter 0.15), the ring sizes are
            // 11-0.6-0.15=10.25, 11-1.8-0.3=8.9 and 11-3.0-0.45=7.55. Each ring moves inward by
            // one tube width plus one limiter.
            double dOuterTubeRingDiameter = dTubeRingDiameter / 2.0 - dTubeDiameter / 2.0 - dMinLimiter;
            double dMiddleTubeRingDiameter = dTubeRingDiameter / 2.0 - dTubeDiameter * 1.5 - dMinLimiter * 2.0;
            double dInnerTubeRingDiameter = dTubeRingDiameter / 2.0 - dTubeDiameter * 2.5 - dMinLimiter * 3.0;
            double dTubeTopLeftX = dTubeHeight / 2.0 - dHolderLength / 2.0;
            double dheldertopleftY = dTubeRingDiameter / 2.0 - dTubeDiameter / 2.0;
            // The last AddArc argument for each arc is -360 divided by that arc's own tube count.
            // For 155 this gives -6, -7.2 and -8.
            double dStartAngleOuterTubeRing = -360.0 / iNumberOfTubeMax;
            double dStartAngleMiddleTubeRing = -360.0 / iNumberOfTubesInnerTubeRing;
            double dStartAngleInnerTubeRing = -360.0 / iNumberOfTubesOuterTubeRing;

            ITray tray = builder.AddTray("Tray", 0, 0);
            tray.SetEllipsoidForm(dTubeHeight, dTubeRingDiameter);

            ITubesGroup tubesGroupOuter = tray.AddTubesGroup();
            ITubesGroup tubesGroupMiddle = tray.AddTubesGroup();
            ITubesGroup tubesGroupInner = tray.AddTubesGroup();
            tubesGroupOuter.SetEllipsoidForm(dHolderLength, dTubeDiameter);
            tubesGroupMiddle.SetEllipsoidForm(dHolderLength, dTubeDiameter);
            tubesGroupInner.SetEllipsoidForm(dHolderLength, dTubeDiameter);

            // All three arcs are added to tubesGroupOuter, so all of them take that group's
            // ellipsoid form.
            ITubeCollection tubesOuter = tubesGroupOuter.AddArc(iNumberOfTubeMax, dTubeTopLeftX, dheldertopleftY, dOuterTubeRingDiameter, 0.0, dStartAngleOuterTubeRing);
            ITubeCollection tubesMiddle = tubesGroupOuter.AddArc(iNumberOfTubesOuterTubeRing, dTubeTopLeftX, dheldertopleftY, dMiddleTubeRingDiameter, 0.0, dStartAngleInnerTubeRing);
            ITubeCollection tubesInner = tubesGroupOuter.AddArc(iNumberOfTubesInnerTubeRing, dTubeTopLeftX, dheldertopleftY, dInnerTubeRingDiameter, 0.0, dStartAngleMiddleTubeRing);

            // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
            tubesOuter.AddEnumeration(1, 1);
            // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
            tubesMiddle.AddEnumeration(iNumberOfTubeMax + 1, 1);
            // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
            tubesInner.AddEnumeration((iNumberOfTubeMax + iNumberOfTubesOuterTubeRing) + 1, 1);
            return builder.Description;
        }

        #endregion public

        #region PreflightHandler

        private void OnPfDisconnect(CommandEventArgs args)
        {
            // Checks nothing while a retry connect pretends to be connected. Otherwise it audits
            // when the state machine says a disconnect is not safe now.
            if (m_bPretendConnectedWhileRetryConnecting)
            {
                return;
            }
            if (!m_StateMachine.IsSafeToDisconnect())
            {
                PrintDisconnectImpossible();
            }
        }

        // OnPreflight called by HandlerDevice
        private void OnPfWash(CommandEventArgs args)
        {
            // Checks only manual runs. A manual wash must pass IsManualCallAllowed, and in
            // pre-execution the state machine must allow washing. A busy firmware only adds a
            // message.
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }

            if (args.RunContext.IsManual)
            {
                if (!IsManualCallAllowed(args.RunContext))
                {
                    return;
                }
                if (args.RunContext.IsPreExecCheck)
                {
                    // check state-machine
                    if (!m_StateMachine.IsSafeToWash())
                    {
                        PrintWashImpossible();
                        return;
                    }
                    if (m_StateMachine.IsFirmwareStateBusy())
                    {
                        PrintFirmwareBusy();
                    }
                }
            }
        }

        private bool IsManualCallAllowed(IRunContext runContext)
        {
            // Blocks a manual call only while a sequence is running and Ready is 0. For example, a
            // manual Wash during a sequence while the device is busy is refused with an audit
            // message, and the same Wash with Ready 1 passes. A null run context is refused.
            if (null == runContext)
            {
                return false;
            }

            if (runContext.IsManual)
            {
                if (PGMRunning)
                {
                    if (0 == m_SymbolTable.Ready.Value)
                    {
                        m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_MANUAL_BLOCKED);
                        return false;
                    }
                }
            }

            return true;
        }

        private bool IsManualChangeOfPositionOrVolumeAllowed(IRunContext runContext)
        {
            if (null == runContext)
            {
                return true;
            }

            if (runContext.IsManual)
            {
                if (PGMRunning)
                {
                    m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_DONT_CHANGE_PROPERTY_VOLUME_AND_POSITION_DURING_SEQUENCE_RUN);
                    return false;
                }
            }

            return true;
        }

        private void OnPfStop(CommandEventArgs args)
        {

            // StopInject inside a sample's ready check is refused, because it is meant for manual
            // use. A manual stop the state machine calls unsafe is also reported.
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }
            if (args.RunContext.IsSample && args.RunContext.IsReadyCheck)
            {
                m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_DONT_USE_STOPINJECT_IN_A_METHOD);
                return;
            }

            if (args.RunContext.IsManual && !m_StateMachine.IsSafeToStop() )
            {
                PrintStopImpossible();

                return;
            }
        }

        private void OnPfInject(CommandEventArgs args)
        {
            // A manual pre-execution inject must pass IsManualCallAllowed and the state machine's
            // inject check. A busy firmware only adds a message.
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }
            if (args.RunContext.IsManual && args.RunContext.IsPreExecCheck)
            {
                if (!IsManualCallAllowed(args.RunContext))
                {
                    return;
                }
                if (!m_StateMachine.IsSafeToInject())
                {
                    PrintInjectImpossible();
                    return;
                }
                if (m_StateMachine.IsFirmwareStateBusy())
                {
                    PrintFirmwareBusy();
                }
            }
        }

        private void OnPfRecalibrate(CommandEventArgs args)
        {
            // Same pattern as OnPfWash, using the state machine's recalibrate check.
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }
            if (args.RunContext.IsManual)
            {
                if (!IsManualCallAllowed(args.RunContext))
                {
                    return;
                }

                if (args.RunContext.IsPreExecCheck)
                {
                    // check state-machine
                    if (!m_StateMachine.IsSafeToRecalibrate())
                    {
                        PrintRecalibrateImpossible();
                        return;
                    }
                    if (m_StateMachine.IsFirmwareStateBusy())
                    {
                        PrintFirmwareBusy();
                    }
                }
            }
        }

        private bool IsPositionInRange(ushort value)
        {
            // Checks only the upper bound. For a 105 tray, 105 passes and 106 fails.
            if (value <= m_MaxPositionAttachedTray)
            {
                return true;
            }
            return false;
        }

        // ReSharper disable UnusedParameter.Local
        private void OnPfSetGcType(SetPropertyEventArgs args)
        {
            // No preflight check is made. The property type already limits the value to 0 or 1.
            return;
        }
        // ReSharper enable UnusedParameter.Local

        // OnPreflight called by HandlerDevice (don't call SetPosition() before m_HandlerDevice.OnBatchPreflightBegin)
        private void OnPfSetPosition(SetPropertyEventArgs args)
        {
            m_Tracer.DumpWithTime("OnPfSetPosition");
            // The position check runs against m_MaxPositionAttachedTray, so it follows the tray
            // the firmware last reported.
            GenericPreflightIntProperty(args, CommandId.Position);
        }

        // OnPreflight called by HandlerDevice (don't call SetVolume() before m_HandlerDevice.OnBatchPreflightBegin)
        private void OnPfSetVolume(SetPropertyEventArgs args)
        {
            m_Tracer.DumpWithTime("OnPfSetVolume");
            GenericPreflightDoubleProperty(args, CommandId.Volume);
        }

        private void OnPfSetWashCycles(SetPropertyEventArgs args)
        {
            // The generic helper applies the shared guards and then the wrapper's limits for this
            // command id.
            GenericPreflightIntProperty(args, CommandId.WashCycles);
        }

        private void OnPfSetFillStrokes(SetPropertyEventArgs args)
        {
            GenericPreflightIntProperty(args, CommandId.FillStrokes);
        }

        private void OnPfSetDrawSpeed(SetPropertyEventArgs args)
        {
            GenericPreflightIntProperty(args, CommandId.DrawSpeed);
        }

        private void OnPfSetNeedleDepth(SetPropertyEventArgs args)
        {
            GenericPreflightIntProperty(args, CommandId.NeedleDepth);
        }

        private void OnPfSetSupportFakeInjection(SetPropertyEventArgs args)
        {
            GenericPreflightIntProperty(args, CommandId.SupportFakeInjection);
        }

        private void OnPfSetAirVolume(SetPropertyEventArgs args)
        {
            // In ready and pre-execution checks, audits an out-of-range value through CheckLimits.
            // A valid value that would be rounded up is reported at Audit level in sample runs and
            // at Warning level in manual runs.
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }

            if((args.RunContext.IsReadyCheck)||(args.RunContext.IsPreExecCheck))
            {
                SetDoublePropertyEventArgs castedArgs = args as SetDoublePropertyEventArgs;

                if(castedArgs.NewValue!=null)
                {
                    double newVal = castedArgs.NewValue.Value;
                    bool bValid=CheckLimits(CommandId.AirVolume, newVal);

                    if(bValid)
                    {
                        double roundedValue;

                        // roundedValue is the next valid step above the entered value, computed as
                        // in IsAirVolumeNecessaryToRound and shown with two decimals.
                        if(IsAirVolumeNecessaryToRound(newVal,out roundedValue))
                        {
                            if(args.RunContext.IsSample)
                            {
                                m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_AIRVOLUME_NEEDS_TO_BE_ROUNDED_TO_NEXT_UPPER_VALID + " " +  roundedValue.ToString(@"0.00", CultureInfo.InvariantCulture));
                                // as Analyst up to 4.4 does not stop a running sequence here, we let it running to the end and allow it to be halted there, 
                                // although then every further injection will fail, as the value 
                                // is not useable.
                            }
                            else if(args.RunContext.IsManual)
                            {
                                m_IDevice.AuditMessage(CM.AuditLevel.Warning, ErrorMessages.WARN_AIRVOLUME_WILL_BE_ROUNDED_TO_NEXT_UPPER_VALID + " " + roundedValue.ToString(@"0.00", CultureInfo.InvariantCulture));
                            }
                        }
                    }
                }
            }
            

        }

        /// <summary>
        /// Works out the step for the current syringe from AirVolume.Factor. The 0.5 syringe never
        /// needs rounding, the 5 syringe rounds up to steps of 0.05, and any other factor rounds up
        /// to steps of 0.1. Returns true when the rounded value differs.
        /// </summary>
        public bool IsAirVolumeNecessaryToRound(double value, out double roundedValue)
        {
            SyringeValues LowSyringeValues = new SyringeValues(0.5);
            SyringeValues MediumSyringeValues = new SyringeValues(5);
            SyringeValues HighSyringeValues = new SyringeValues(10);

            bool bModificationNeeded = false;
            roundedValue = 0.0;

            if (m_SymbolTable.AirVolume.Factor == LowSyringeValues.Factor)
            {
                // AirVolume has no effect on 0.5 uL syringe
                    bModificationNeeded = false;
            }
            else if (m_SymbolTable.AirVolume.Factor == MediumSyringeValues.Factor)
            {
                // Example for the 5 syringe: 0.12 times 20 gives 2.4, ceiling 3, divided by 20
                // gives 0.15, so rounding is needed.
                roundedValue = value;
                // round up to step 0.05
                roundedValue = roundedValue * 10 * 2;

                // round to next integer
                    roundedValue = Math.Ceiling(roundedValue);

                // undo scaling
                    roundedValue = roundedValue / 10 / 2;

                bModificationNeeded = !AboutEqual(roundedValue, value);
        }
        else
        {
                // Example for the 10 syringe: 0.12 times 10 gives 1.2, ceiling 2, divided by 10
                // gives 0.2. A value already on a step, such as 0.3, stays 0.3 within AboutEqual
                // tolerance.
                roundedValue = value * 10;

                roundedValue = Math.Ceiling(roundedValue);

                roundedValue = roundedValue / 10;

                bModificationNeeded = !AboutEqual(roundedValue, value);
            }

            return bModificationNeeded;
        }

        /// <summary>
        /// Relative comparison with a tolerance of 1e-15 times the larger magnitude. When one side
        /// is 0 the tolerance is 0, so only an exact 0 equals 0.0, and 1e-20 does not.
        /// </summary>
        public static bool AboutEqual(double x, double y)
        {
            double epsilon = Math.Max(Math.Abs(x), Math.Abs(y)) * 1E-15;
            return Math.Abs(x - y) <= epsilon;
        }

        private void OnPfSetSyringeVolume(SetPropertyEventArgs args)
        {
            // Audits a syringe-size assignment outside manual control, and any size change while a
            // sequence is running. It makes no range check, because the property enforces its
            // legal values.
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }
            if (!args.RunContext.IsManual)
            {
                m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_SYRINGE_TYPE_IN_METHOD);
            }
            if (PGMRunning)
            {
                m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_SYRINGE_TYPE_CHANGE_DURING_INJECTION);
            }
        }

        private void OnPfSetPreInjectDelayTime(SetPropertyEventArgs args)
        {
            // For manual ready and pre-execution checks, pairs the new pre-inject delay with the
            // current post-inject delay and audits when GcType is 1 and both are zero. The generic
            // range check then runs in every context.
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }

             // The nested if has no braces, so the whole block runs only for manual runs in a
             // ready or pre-execution check.
             if(args.RunContext.IsManual)
                if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsPreExecCheck))
                {
                    SetDoublePropertyEventArgs castedArgs = args as SetDoublePropertyEventArgs;
                    if (castedArgs.NewValue == null)
                    {
                        return;
                    }
                    // If no post-inject value is known, the pair cannot be checked and the range
                    // check is skipped as well.
                    if (m_SymbolTable.PostInjectDelayTime.Property.Value == null)
                    {
                        return;
                    }

                    double PreInjectDelayTime = castedArgs.NewValue.Value;
                    double PostInjectionDelayTime = Convert.ToDouble(m_SymbolTable.PostInjectDelayTime.Property.Value);

                    if (m_SymbolTable.GcType.Property.Value != null)
                {
                        if ((m_SymbolTable.GcType.Property.Value.Value == 1) && (AboutEqual(PreInjectDelayTime, 0.0)) && (AboutEqual(PostInjectionDelayTime, 0.0)))
                    {
                        m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_USING_GC_TRACE1300_1310_PRE_INJECT_DELAY_TIME);
                     }
                    }
                }
            GenericPreflightDoubleProperty(args, CommandId.PreInjectDelayTime);
        }

        private void OnPfSetPostInjectDelayTime(SetPropertyEventArgs args)
        {
            // Mirror of OnPfSetPreInjectDelayTime: the new post-inject delay is paired with the
            // current pre-inject delay. Example: with GcType 1 and the pre delay at 0, setting
            // post to 0 is reported.
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }


            if (args.RunContext.IsManual)
            if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsPreExecCheck))
            {
                SetDoublePropertyEventArgs castedArgs = args as SetDoublePropertyEventArgs;
                if (castedArgs.NewValue == null)
                {
                    return;
                }
                if (m_SymbolTable.PostInjectDelayTime.Property.Value == null)
                {
                    return;
                }

                double PostInjectionDelayTime = castedArgs.NewValue.Value;
                double PreInjectDelayTime = Convert.ToDouble(m_SymbolTable.PreInjectDelayTime.Property.Value);

                if (m_SymbolTable.GcType.Property.Value != null)
                {
                    if ((m_SymbolTable.GcType.Property.Value.Value == 1) && (AboutEqual(PreInjectDelayTime, 0.0)) && (AboutEqual(PostInjectionDelayTime, 0.0)))
                    {
                        m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_USING_GC_TRACE1300_1310_PRE_INJECT_DELAY_TIME);
                }
            }
        } 
            GenericPreflightDoubleProperty(args, CommandId.PostInjectDelayTime);
        }

        /// <summary>
        /// The firmware takes the vial and the cycles together, so the new cycle count is checked
        /// together with the current vial.
        /// </summary>
        private void OnPfSetPostInjectWashCycles(SetPropertyEventArgs args)
        {
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }
            if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsPreExecCheck))
            {
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if (castedArgs.NewValue == null)
                {
                    return;
                }

                byte postInjectWashVial = System.Convert.ToByte(m_SymbolTable.PostInjectWashVial.Property.Value);
                ushort postInjectWashCycles = (ushort)castedArgs.NewValue.Value;

                CheckLimits(CommandId.PostInjectWash, postInjectWashVial, postInjectWashCycles);
            }
        }

        /// <summary>
        /// The new vial is checked together with the current post-inject cycle count.
        /// </summary>
        private void OnPfSetPostInjectWashVial(SetPropertyEventArgs args)
        {
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }
            if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsPreExecCheck))
            {
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if (castedArgs.NewValue == null)
                {
                    return;
                }

                byte postInjectWashVial = System.Convert.ToByte(castedArgs.NewValue.Value);
                ushort postInjectWashCycles = System.Convert.ToUInt16(m_SymbolTable.PostInjectWashCycles.Property.Value);

                CheckLimits(CommandId.PostInjectWash, postInjectWashVial, postInjectWashCycles);
            }
        }

        /// <summary>
        /// The same pairing for pre-inject cycles. Any exception here is traced and not thrown.
        /// </summary>
        private void OnPfSetPreInjectWashCycles(SetPropertyEventArgs args)
        {
            try
            {
                if ((null == args) || (null == args.RunContext))
                    return;

                if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
                {
                    return;
                }
                if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsPreExecCheck))
                {
                    SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                    if (castedArgs.NewValue == null)
                    {
                        return;
                    }

                byte preInjectWashVial = System.Convert.ToByte(m_SymbolTable.PreInjectWashVial.Property.Value);
                    ushort preInjectWashCycles = System.Convert.ToUInt16(castedArgs.NewValue.Value);

                    CheckLimits(CommandId.PreInjectWash, preInjectWashVial, preInjectWashCycles);
                }
            }
            // ReSharper disable once CatchAllClause
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("Exception OnPfSetPreInjectWashCycles. Details: {0}", e.Message);
            }
        }

        /// <summary>
        /// The new pre-inject vial is checked together with the current pre-inject cycle count.
        /// </summary>
        private void OnPfSetPreInjectWashVial(SetPropertyEventArgs args)
        {
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }
            if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsPreExecCheck))
            {
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if (castedArgs.NewValue == null)
                {
                    return;
                }

                byte preInjectWashVial = System.Convert.ToByte(castedArgs.NewValue.Value);
                ushort preInjectWashCycles = System.Convert.ToUInt16(m_SymbolTable.PreInjectWashCycles.Property.Value);

                CheckLimits(CommandId.PreInjectWash, preInjectWashVial, preInjectWashCycles);
            }
        }

        private void OnPfSetTrayType(SetPropertyEventArgs args)
        {
                        // A tray type assigned in a method or sample is always refused, and so is
                        // a manual change during a sequence. An unknown value in a ready or
                        // pre-execution check is audited and the layout is redrawn for the
                        // configured tray.
                        if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }
            if ((args.RunContext.IsSemanticCheck) || (args.RunContext.IsSample))
            {
                m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_TRAYTYPE_IN_METHOD);
            }

            if (args.RunContext.IsManual && PGMRunning)
            {
                m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_TRAYTYPE_DURING_SEQUENCE_RUN);
            }

            if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsPreExecCheck))
            {
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if (castedArgs.NewValue == null)
                {
                    return;
                }

                // The property's named values already limit the choice, so this mostly guards
                // values that reach here by other paths.
                if (!IsValidTrayType((ushort)castedArgs.NewValue.Value))
                {
                    m_IDevice.AuditMessage(CM.AuditLevel.Audit,
                                           string.Format(CultureInfo.InvariantCulture, ErrorMessages.ERR_UNKNOWN_TRAYTYPE,
                                                         (castedArgs.NewValue.Value).ToString("D",
                                                             CultureInfo.InvariantCulture)));
                    m_SymbolTable._TrayDescription.Update(GenerateTrayDescription(m_Configuration.MaxSamplePosition));
                }
            }
        }

        /// <summary>
        /// Shared preflight for integer properties. It runs only in ready and pre-execution checks
        /// with a connected device, and casts the value to ushort before CheckLimits.
        /// </summary>
        private void GenericPreflightIntProperty(SetPropertyEventArgs args, CommandId cmdId)
        {
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }
            if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsPreExecCheck))
            {
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if (castedArgs.NewValue == null)
                {
                    return;
                }

                ushort value = (ushort)castedArgs.NewValue.Value;
                CheckLimits(cmdId,value);
            }
        }

        /// <summary>
        /// Shared preflight for double properties, with the same guards as the integer version.
        /// </summary>
        private void GenericPreflightDoubleProperty(SetPropertyEventArgs args, CommandId cmdId)
        {
            if ((null == args) || (null == args.RunContext))
                return;

            if (StateDevice.Disconnected == m_StateMachine.GetStateDevice())
            {
                return;
            }
            if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsPreExecCheck))
            {
                SetDoublePropertyEventArgs castedArgs = args as SetDoublePropertyEventArgs;

                if (castedArgs.NewValue == null)
                {
                    return;
                }

                double value = castedArgs.NewValue.Value;
                CheckLimits(cmdId, value);
                }
            }

        /// <summary>
        /// Checks an integer against the limit for its command id and audits that id's message on
        /// failure. Position uses the tray bound, and the other listed ids use their wrapper's
        /// CheckLimits.
        /// </summary>
        private bool CheckLimits(CommandId cmdId, ushort value)
        {
            bool bResult = false;
            string sMessage = "";

            switch (cmdId)
            {
                case CommandId.Position:
                    bResult = IsPositionInRange(value);
                    sMessage = ErrorMessages.ERR_OUTRANGE_POSITION;
                    break;
                case CommandId.DrawSpeed:
                    bResult = m_SymbolTable.DrawSpeed.CheckLimits(value);
                    sMessage = ErrorMessages.ERR_OUTRANGE_DRAWSPEED;
                    break;
                case CommandId.FillStrokes:
                    bResult = m_SymbolTable.FillStrokes.CheckLimits(value);
                    sMessage = ErrorMessages.ERR_OUTRANGE_FILLSTROKES;
                    break;
                case CommandId.NeedleDepth:
                    bResult = m_SymbolTable.NeedleDepth.CheckLimits(value);
                    sMessage = ErrorMessages.ERR_OUTRANGE_NEEDLEDEPTH;
                    break;
                case CommandId.WashCycles:
                    bResult = m_SymbolTable.WashCycles.CheckLimits(value);
                    sMessage = ErrorMessages.ERR_OUTRANGE_SAMPLEWASHCYCLES;
                    break;
                case CommandId.SupportFakeInjection:
                    bResult = m_SymbolTable.SupportFakeInjection.CheckLimits(value);
                    sMessage = ErrorMessages.ERR_OUTRANGE_SUPPORTFAKEINJECTION;
                    break;
                case CommandId.ModeDualInjectionSynchronization:
                    bResult = m_SymbolTable.ModeDualInjectionSynchronization.CheckLimits(value);
                    sMessage = ErrorMessages.ERR_OUTRANGE_MODEOFDUALINJECTIONSYNCHRONIZATION;
                    break;
            }



            if (!bResult)
            {
                m_IDevice.AuditMessage(CM.AuditLevel.Audit, sMessage);
            }

            return bResult;
        }

        /// <summary>
        /// Checks a wash vial and cycle count together. Each failing part is audited with its own
        /// message, and true is returned only when both pass. Other command ids are traced and
        /// return false without an audit.
        /// </summary>
        private bool CheckLimits(CommandId cmdId, byte byteValue, ushort value)
        {
            bool bResultVial = false;
            bool bResultCycles = false;
            string sMessageVial = "";
            string sMessageCycles = "";

            switch (cmdId)
            {
                case CommandId.PostInjectWash:
                    bResultVial = m_SymbolTable.PostInjectWashVial.CheckLimits(byteValue);
                    bResultCycles = m_SymbolTable.PostInjectWashCycles.CheckLimits(value);
                    if (!bResultVial)
                    {
                        sMessageVial = ErrorMessages.ERR_OUTRANGE_POSTWASHVIALS;
                    }
                    if (!bResultCycles)
                    {
                        sMessageCycles = ErrorMessages.ERR_OUTRANGE_POSTWASHCYCLES;
                    }
                    break;
                case CommandId.PreInjectWash:
                    bResultVial = m_SymbolTable.PreInjectWashVial.CheckLimits(byteValue);
                    bResultCycles = m_SymbolTable.PreInjectWashCycles.CheckLimits(value);
                    if (!bResultVial)
                    {
                        sMessageVial = ErrorMessages.ERR_OUTRANGE_PREWASHVIALS;
                    }
                    if (!bResultCycles)
                    {
                        sMessageCycles = ErrorMessages.ERR_OUTRANGE_PREWASHCYCLES;
                    }
                    break;
                default:
                    m_Tracer.DumpWithTime("AIAS1310: ERROR : unhandled commandID");
                    return false;
            }

            if (!bResultVial)
            {
                m_IDevice.AuditMessage(CM.AuditLevel.Audit, sMessageVial);
            }
            if (!bResultCycles)
            {
                m_IDevice.AuditMessage(CM.AuditLevel.Audit, sMessageCycles);
            }

            if (bResultVial)
            {
                if (bResultCycles)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks a double value. For AirVolume the message includes the allowed maximum with two
        /// decimals, for example the message text followed by a value such as "3.00". Ids not
        /// listed are traced and return false.
        /// </summary>
        private bool CheckLimits(CommandId cmdId, double value)
        {
            bool bResult;
            string sMessage;
            double dMaxValue;

            switch (cmdId)
            {
                case CommandId.Volume:
                    bResult = m_SymbolTable.Volume.CheckLimits(value);
                    sMessage = ErrorMessages.ERR_OUTRANGE_VOLUME;
                    break;
                case CommandId.AirVolume:
                    bResult = CheckLimitsAirVolume(value, out dMaxValue);
                    sMessage = ErrorMessages.ERR_OUTRANGE_AIRVOLUME_MAX_VALUE_WOULD_BE + dMaxValue.ToString(@"0.00", CultureInfo.InvariantCulture);
                    break;
                case CommandId.PreInjectDelayTime:
                    bResult = m_SymbolTable.PreInjectDelayTime.CheckLimits(value);
                    sMessage = ErrorMessages.ERR_OUTRANGE_PREINJECTIONTIME;
                    break;
                case CommandId.PostInjectDelayTime:
                    bResult = m_SymbolTable.PostInjectDelayTime.CheckLimits(value);
                    sMessage = ErrorMessages.ERR_OUTRANGE_POSTINJECTIONTIME;
                    break;
                default:
                    m_Tracer.DumpWithTime("AIAS1310: ERROR: unhandled commandID");
                    return false;
            }

            if (!bResult)
            {
                m_IDevice.AuditMessage(CM.AuditLevel.Audit, sMessage);
            }

            return bResult;
        }

        /// <summary>
        /// Picks the syringe whose Factor equals the current AirVolume factor and accepts 0 to that
        /// syringe's MaxAirVolume. A factor matching neither 0.5 nor 5 uses the 10 syringe's
        /// limits.
        /// </summary>
        private bool CheckLimitsAirVolume(double value, out double dMaxValue)
        {
            SyringeValues aSyringeValuesLow = new SyringeValues(0.5);
            SyringeValues aSyringeValuesMedium = new SyringeValues(5.0);
            SyringeValues aSyringeValuesHigh = new SyringeValues(10.0);
            bool bResult = false;

            if (m_SymbolTable.AirVolume.Factor == aSyringeValuesLow.Factor)
            {
                bResult = (((value >= 0) && (value <= aSyringeValuesLow.MaxAirVolume)));
                dMaxValue = aSyringeValuesLow.MaxAirVolume;
            }
            else if (m_SymbolTable.AirVolume.Factor == aSyringeValuesMedium.Factor)
            {
                bResult = (((value >= 0) && (value <= aSyringeValuesMedium.MaxAirVolume)));
                dMaxValue = aSyringeValuesMedium.MaxAirVolume;
            }
            else
            {
                bResult = (((value >= 0) && (value <= aSyringeValuesHigh.MaxAirVolume)));
                dMaxValue = aSyringeValuesHigh.MaxAirVolume;
            }
            return bResult;
        }

        #endregion PreflightHandler

        #region common task execution

        /// <summary>
        /// True when the driver talks through the generic GC port type, and not through a serial
        /// port of its own.
        /// </summary>
        public bool IsModeThroughGc()
        {

            AIAS1310ComGenericPort aIAS1310ComGenericPort = m_Driver.Comm as AIAS1310ComGenericPort;

            if (null == aIAS1310ComGenericPort)
            {
                return false;
            }

            return true;
        }

        public bool IsGcRunning()
        {
            if (IsModeThroughGc())
            {
                // GcIsRunning is read only when the port is the GC type. Otherwise the answer is
                // false.
                AIAS1310ComGenericPort aIAS1310ComGenericPort = m_Driver.Comm as AIAS1310ComGenericPort;
                bool running = aIAS1310ComGenericPort.GcIsRunning; ;
                return running;
            }
            return false;
        }

        /// <summary>
        /// Process an communication error, error result is set, event is triggered and statemachine is stopped, 
        /// processing tasks are stopped.
        /// </summary>
        /// <param name="eCommunicationResult"> communication result code  </param>
        private void ProcessCommunicationError(ECommunicationResult eCommunicationResult)
        {
            // Clearing the flag first makes ThreadTaskQueue leave its loop. The error event is
            // raised for every result passed in, even ones for which no message is audited.
            FlagRunThreadProcessTasks = false;
            // RemoveEventsAndTriggerEvent is used and not TriggerEvent, so the error event is not
            // delayed behind events already queued in the state machine.
            m_StateMachine.RemoveEventsAndTriggerEvent(new Event(EnumEvent.ErrorCommunication));

            string sErrorType = "";
            switch (eCommunicationResult)
            {
                case ECommunicationResult.CorruptResponse:
                    sErrorType = ErrorMessages.ERR_COMM_ERR_TYPE_CORRUPT_RESPONSE;
                    break;
                case ECommunicationResult.CorruptRequest:
                    sErrorType = ErrorMessages.ERR_COMM_ERR_TYPE_CORRUPT_REQUEST;
                    break;
                case ECommunicationResult.UndefinedCommunicationError:
                    sErrorType = ErrorMessages.ERR_COMM_ERR_TYPE_UNDEFINED;
                    break;
                case ECommunicationResult.Timeout:
                    sErrorType = ErrorMessages.ERR_COMM_ERR_TYPE_TIMEOUT;
                    break;
                case ECommunicationResult.NotConnected:
                    sErrorType = ErrorMessages.ERR_COMM_ERR_TYPE_NOT_CONNECTED;
                    break;
                // Kinds not listed, including Acknowledged, return here with no audit message.
                default:
                    return;
            }

            m_IDevice.AuditMessage(CM.AuditLevel.Error, ErrorMessages.ERR_COMMUNICATION + sErrorType);
        }

        /// <summary>
        /// Process command status error, event is triggered and statemachine is stopped, processing tasks are stopped.
        /// </summary>
        /// <param name="cmd"> Command</param>
        /// <param name="eCommandStatus"> command result code  </param>
        private void ProcessCommandStatusError(Command cmd, StatusCommand eCommandStatus)
        {
            // A refused command is reported with its command string. Other failures get a generic
            // message plus two trace lines. Success and unknown codes produce nothing.
            string sErrorType = "";


            switch (eCommandStatus)
            {
                case StatusCommand.Undefined:
                    sErrorType = ErrorMessages.ERR_COMMAND_ERR_TYPE_UNDEFINED;
                    break;
                case StatusCommand.ResponseParamOutOfBoundary:
                    sErrorType = ErrorMessages.ERR_COMMAND_ERR_TYPE_RESPONSE_OUTRANGE;
                    break;
                case StatusCommand.ErrorResponseIdNotMatching:
                    sErrorType = ErrorMessages.ERR_COMMAND_ERR_TYPE_RESPONSE_RESPONSE_NOT_MATCHING;
                    break;
                case StatusCommand.ErrorCommandRefused:
                    sErrorType = ErrorMessages.ERR_COMMAND_ERR_TYPE_REQUEST_REFUSED;
                    break;
                case StatusCommand.ErrorLength:
                    sErrorType = ErrorMessages.ERR_COMMAND_ERR_TYPE_INVALID_LENGTH;
                    break;
                case StatusCommand.Success:
                default:
                    return;
            }
            if (eCommandStatus == StatusCommand.ErrorCommandRefused)
            {
                m_IDevice.AuditMessage(CM.AuditLevel.Error, ErrorMessages.ERR_DEVICE_REFUSED_COMMAND + cmd.GetCommandString());
                return;
            }

            m_IDevice.AuditMessage(CM.AuditLevel.Error, ErrorMessages.ERR_COMMAND + sErrorType);
            m_Tracer.DumpWithTime("AIAS1310: " + ErrorMessages.ERR_COMMAND + sErrorType);
            m_Tracer.DumpWithTime("AIAS1310: " + "Error Command id: " + cmd.GetCommandId() + "Command status: " + eCommandStatus);
        }

        /// <summary>
        /// Update POST/PRE-wash properties, Value is always rounded. no check for out of bounds, values have to be in bounds
        /// </summary>
        /// <param name="eCommandId">POST/PRE-wash</param>
        /// <param name="byteValue">value for wash vial</param>
        /// <param name="ui16Value">value for wash cycles</param>
        private void UpdateProperty(CommandId eCommandId, byte byteValue, ushort ui16Value)
        {
            // Stores the vial and cycle count that the firmware returned, for the pre-inject or
            // post-inject side. Other ids are ignored.
            switch (eCommandId)
            {
                case CommandId.PostInjectWash:
                    m_SymbolTable.PostInjectWashVial.Update(byteValue);
                    m_SymbolTable.PostInjectWashCycles.Update(ui16Value);
                    break;
                case CommandId.PreInjectWash:
                    m_SymbolTable.PreInjectWashVial.Update(byteValue);
                    m_SymbolTable.PreInjectWashCycles.Update(ui16Value);
                    break;
            }
        }

        /// <summary>
        /// UpdateProperty 
        /// </summary>
        /// <param name="eCommandId"></param>
        /// <param name="dValue"></param>
        private void UpdateProperty(CommandId eCommandId, double dValue)
        {
            // Converts firmware values back to display units. Volumes are divided by their Factor,
            // and delays are stored as received. For example, with a Factor of 100, a reply of 250
            // shows as 2.5.
            switch (eCommandId)
            {
                case CommandId.AirVolume:
                    dValue = dValue / m_SymbolTable.AirVolume.Factor;
                    m_SymbolTable.AirVolume.Update(dValue);
                    break;
                case CommandId.Volume:
                    dValue = dValue / m_SymbolTable.Volume.Factor;
                    m_SymbolTable.Volume.Update(dValue);
                    break;
                case CommandId.PreInjectDelayTime:
                    m_SymbolTable.PreInjectDelayTime.Update(dValue);
                    break;
                case CommandId.PostInjectDelayTime:
                    m_SymbolTable.PostInjectDelayTime.Update(dValue);
                    break;
            }
        }

        /// <summary>
        /// update a property value, Value is always rounded. no check for out of bounds, values have to be in bounds
        /// </summary>
        /// <param name="eCommandId">command id for the device</param>
        /// <param name="ui16Value"></param>
        /// <param name="genCmd">generic command instance.</param>
        private void UpdateProperty(CommandId eCommandId, ushort ui16Value, Command genCmd)
        {
            // Stores an integer reply in the matching property. MaxPosition also checks the tray
            // size, compares it with the size the user asked for, and redraws the layout.
            switch (eCommandId)
            {
                case CommandId.MaxPosition:
                {
                    // An unknown size is reported at Error level, the layout is redrawn for the
                    // configured tray, and an ErrorCommunication event is raised. The previous
                    // tray limit stays in force.
                    if (!IsValidTrayType(ui16Value))
                    {
                        m_IDevice.AuditMessage(CM.AuditLevel.Error, string.Format(CultureInfo.InvariantCulture, ErrorMessages.ERR_UNKNOWN_TRAYTYPE, (ui16Value).ToString("D", CultureInfo.InvariantCulture)));
                        m_SymbolTable._TrayDescription.Update(GenerateTrayDescription(m_Configuration.MaxSamplePosition));
                        m_StateMachine.TriggerEvent(new Event(EnumEvent.ErrorCommunication));
                        return;
                    }

                    // OnSetTrayType attaches the requested size as custom data. Reads made during
                    // InitProperties carry none, so they skip the mismatch report.
                    Object customData = genCmd.GetCustomData();
                    if (customData != null)
                    {
                        int preferredTray = (int)genCmd.GetCustomData();

                        if (preferredTray != ui16Value)
                        {
                            m_IDevice.AuditMessage(CM.AuditLevel.Audit, string.Format(CultureInfo.InvariantCulture, ErrorMessages.ERR_TRAYTYPE_SELECTED_MISMATCH2, (ui16Value).ToString("D", CultureInfo.InvariantCulture), (preferredTray).ToString("D", CultureInfo.InvariantCulture)));


                            double version;
                            // A version that does not parse is treated like firmware older than
                            // 3.0 and gets the first hint message.
                            bool result = Double.TryParse(m_SymbolTable.FirmwareVersion.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out version);

                            if ((version < 3.0) || (result == false))
                            {
                                m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_TRAYTYPE_SELECTED_MISMATCH1_FW_2_17);
                            }
                            else
                            {
                                m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_TRAYTYPE_SELECTED_MISMATCH1_FW_3_01);
                            }
                        }
                    }

                    // The device's reported tray always wins. For example, a request for 155
                    // answered with 105 is audited, and then the limit, TrayType and layout all
                    // become 105.
                    m_MaxPositionAttachedTray = ui16Value;
                    m_SymbolTable.TrayType.Update(ui16Value);
                    m_SymbolTable._TrayDescription.Update(GenerateTrayDescription(ui16Value));
                }

                break;

                case CommandId.Position:
                    m_SymbolTable.Position.Update(ui16Value);
                    break;
                case CommandId.FillStrokes:
                    m_SymbolTable.FillStrokes.Update(ui16Value);
                    break;
                case CommandId.WashCycles:
                    m_SymbolTable.WashCycles.Update(ui16Value);
                    break;
                case CommandId.SupportFakeInjection:
                    m_SymbolTable.SupportFakeInjection.Update(ui16Value);
                    break;
                case CommandId.ModeDualInjectionSynchronization:
                    m_SymbolTable.ModeDualInjectionSynchronization.Update(ui16Value);
                    break;

                case CommandId.DrawSpeed:
                    m_SymbolTable.DrawSpeed.Update(ui16Value);
                    break;
                case CommandId.NeedleDepth:
                    m_SymbolTable.NeedleDepth.Update(ui16Value);
                    break;
                case CommandId.MountedSide:
                    m_SymbolTable.MountedSide.Update(ui16Value);
                    break;
                default:
                    m_Tracer.DumpWithTime("Not CommandID - valuetype");
                    break;
            }
        }

        /// <summary>
        /// SendTaskDirectly
        /// </summary>
        private void SendTaskDirectly(Event evt)
        {
            // Puts the event's command straight onto the RS232 queue and bypasses the state
            // machine. When the queue is full, the command is traced and dropped. Exceptions are
            // traced and rethrown.
            try
            {
                if (!evt.HasCommand())
                {
                    m_Tracer.DumpWithTime("AIAS1310: ERROR ----------RunOnProperty - Event has no command!!!!" + evt.enumEvent);
                    return;
                }

            // We only accept show (Propertychange non manual) and manual commands
            // that is verified in the caller of this function
                // "SendTaskSetPropertyDirectlyOrViaQueue"

            object oCmd = evt.GetCommand();
                ListQueue<object>.EnumQueueStatus ret = m_QueueRS232Commands.Enqueue(oCmd);
                if (ret == ListQueue<object>.EnumQueueStatus.Full)
                {
                    m_Tracer.DumpWithTime("AIAS1310: Event queue is full.");
                    return;
                }
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Send Task either via eventqueue or directly (non manual or ready = 1)
        /// </summary>
        /// <param name="args"> condition to chose either 
        ///  CM.SetPropertyEventArgs arguments
        /// </param>
        /// <param name="evt"> or Event</param>
        private void SendTaskSetPropertyDirectlyOrViaQueue(SetPropertyEventArgs args, Event evt)
        {
            // Without a run context nothing is sent, so handlers that use this overload drop
            // changes that arrive with no context.
            if ((null == args) || (null == args.RunContext))
            {
                return;
            }

                SendTaskSetPropertyDirectlyOrViaQueue(args.RunContext.IsManual, evt);
            }

        /// <summary>
        /// Only a manual change while Ready is 0 skips the state machine and goes straight to the
        /// queue. Everything else, including any change while Ready is 1, is handed to the state
        /// machine as an event.
        /// </summary>
        private void SendTaskSetPropertyDirectlyOrViaQueue(bool isManual, Event evt)
        {
            try
            {
                if (isManual)
                {
                    if (m_SymbolTable.Ready.Value == 0)
                    {
                        m_Tracer.DumpWithTime("AIAS1310: ******** run Directly *************** SendTaskSetPropertyDirectlyOrViaEventQueue()  Evt: " + evt.enumEvent);
                        SendTaskDirectly(evt);
                        return;
                    }
                }
                m_Tracer.DumpWithTime("AIAS1310: ******** run via Queue *************** SendTaskSetPropertyDirectlyOrViaEventQueue()  Evt: " + evt.enumEvent);
                m_StateMachine.TriggerEvent(evt);
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        public void UpdateReadyProperty(int ready)
        {
            // Always rewrites Ready, logs it only when the value changes, and keeps delayed
            // termination in step with it. For example, 1 to 0 logs the change and turns delayed
            // termination on, and 0 to 0 rewrites the value without logging it.
            int? iValueOldReadyProperty = m_SymbolTable.Ready.Value;

            // change ready property always, as otherwise the invalidation of the ready property does not trigger
            // reevaluation of the equation editor.
            m_SymbolTable.Ready.Update(ready);

            if (iValueOldReadyProperty != ready)
            {
                m_SymbolTable.Ready.LogValue();
            }

            if (ready == 0)
            {
                DelayTermination(true);
            }
            else
            {
                DelayTermination(false);
            }

            m_Tracer.DumpWithTime("AIAS1310: " + Resources.MSG_READY_PROPERTY_CHANGE + ready.ToString(CultureInfo.InvariantCulture));
        }

        #endregion  common task execution

        #region Set properties

        private void OnSetPostInjectDelayTime(SetPropertyEventArgs args)
        {
            // Sends the new post-inject delay as a Set command. The property is not updated here:
            // the reply, handled by CallbackSetCommands, writes back the value the device reports.
            try
            {
                if (null == args)
                {
                    return;
                }

                SetDoublePropertyEventArgs castedArgs = args as SetDoublePropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

                    double uiValue = System.Convert.ToDouble(castedArgs.NewValue.Value);
                    object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.PostInjectDelayTime, CallbackSetCommands, uiValue);

                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);

                    SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
                }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Same as the post-inject handler. A null args yields a null cast and ends in the early
        /// return.
        /// </summary>
        private void OnSetPreInjectDelayTime(SetPropertyEventArgs args)
        {
            try
            {

                SetDoublePropertyEventArgs castedArgs = args as SetDoublePropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

                    double uiValue = System.Convert.ToDouble(castedArgs.NewValue.Value);
                    object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.PreInjectDelayTime, CallbackSetCommands, uiValue);

                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                    
                    SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
                }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        private void OnSetVolume(SetPropertyEventArgs args)
        {
            // Without a run context and before transfer to run, the value is only stored locally
            // and never sent. In every other case SetVolume sends it, routed by the run context's
            // manual flag.
            try
            {
                m_Tracer.DumpWithTime("AIAS1310: OnSetVolume()");

                SetDoublePropertyEventArgs castedArgs = args as SetDoublePropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

                double uiValue = System.Convert.ToDouble(castedArgs.NewValue.Value);

                bool isManual = false;
                if(args.RunContext!=null)
                {
                    isManual=args.RunContext.IsManual;
                }

                // A context-free call before transfer to run is not sent here.
                // OnTransferPreflightToRun later sends whatever value is stored at that point.
                if ((null == args.RunContext) && (PassedOnTransferPreflightToRun==false))
                {
                    m_IDevice.AuditMessage(AuditLevel.Debug, " OnSetVolume()  PassedOnTransferPreflightToRun =" + PassedOnTransferPreflightToRun.ToString());
                    m_Tracer.DumpWithTime(" OnSetVolume()  PassedOnTransferPreflightToRun =" + PassedOnTransferPreflightToRun.ToString());
                    m_SymbolTable.Volume.Property.Update(uiValue);
                    return;
                }

                SetVolume(isManual, uiValue);
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Multiplies the displayed volume by Volume.Factor to get the firmware value. For example,
        /// with a Factor of 100, 2.5 is sent as 250.
        /// </summary>
        private void SetVolume(bool isManual, double volume)
        {
            try
            {
                // Scaling
                double dScaledValue = volume;
                dScaledValue = dScaledValue * m_SymbolTable.Volume.Factor;

                //RunProcessParameter
                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.Volume, CallbackSetCommands, dScaledValue);

                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);

                    SendTaskSetPropertyDirectlyOrViaQueue(isManual, evt);
                }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Rounds up to the syringe's step with a warning before sending, so the device always
        /// receives a valid step value multiplied by AirVolume.Factor.
        /// </summary>
        private void OnSetAirVolume(SetPropertyEventArgs args)
        {
            try
            {
                SetDoublePropertyEventArgs castedArgs = args as SetDoublePropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

                double value = (castedArgs.NewValue).Value;

                double roundedValue;
                if (IsAirVolumeNecessaryToRound(value, out roundedValue))
                {
                    m_IDevice.AuditMessage(CM.AuditLevel.Warning, ErrorMessages.WARN_AIRVOLUME_WILL_BE_ROUNDED_TO_NEXT_UPPER_VALID + " " + roundedValue.ToString(@"0.00", CultureInfo.InvariantCulture));
                    value = roundedValue;
                }

                double uiValue = System.Convert.ToDouble(value);

                //Scaling
                uiValue *= m_SymbolTable.AirVolume.Factor;
                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.AirVolume, CallbackSetCommands, uiValue);

                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);

                    SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
                }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Asks the device for its tray size instead of setting it, and attaches the requested size
        /// to the Get command. UpdateProperty compares the two when the reply arrives.
        /// </summary>
        private void OnSetTrayType(SetPropertyEventArgs args)
        {
            try
            {
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

                    int trayType = (castedArgs.NewValue).Value;
                    GetCommand oCmd = (GetCommand)m_CommandGenerator.GenerateCommand(CommandType.Get, CommandId.MaxPosition, CallbackGetCommands);
                    oCmd.SetCustomData(trayType);
                    Event evt = new Event(EnumEvent.RunProcessParameter, oCmd);
                    SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
                }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// A user change of syringe size, so the change is audited with the converted volumes.
        /// </summary>
        private void OnSetSyringeVolume(SetPropertyEventArgs args)
        {
            try
            {
                SetDoublePropertyEventArgs castedArgs = args as SetDoublePropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

                    double volume = (castedArgs.NewValue).Value;

                SetSyringeVolume(volume, false);
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }

        }

        // bSetDuringInit = true: called during OnInit, do not audit-trail the syringe itself, as we want to have this set as new default
        // bSetDuringInit = false: called during OnSetSyringeVolume, audit-trail the syringe size change. 
        private void SetSyringeVolume(double value, bool bSetDuringInit)
        {
            try
            {
                // Rescales AirVolume and Volume so the physical amount stays the same under the
                // new Factor. It rebuilds the inject handler's types for the new maximum volume
                // and the current tray, then shows the canonical syringe name. An unchanged size
                // returns at once.
                if (value == m_SymbolTable.SyringeVolume.Property.Value)
                {
                    return;
                }

                // Update syringe.
                SyringeValues syringeValues = new SyringeValues(value);

                // Update AirVolume -> Scaling.
                int iAirVolumeOldFactor = m_SymbolTable.AirVolume.Factor;
                double dAirVolumeConvertedValue = 0.0;
                if (m_SymbolTable.AirVolume.Property.Value != null)
                {
                    // The stored value is multiplied by the old Factor and divided by the new one.
                    // For example, with an old Factor of 10 and a new Factor of 100, 2.0 becomes
                    // 0.2.
                    dAirVolumeConvertedValue = (m_SymbolTable.AirVolume.Property.Value.Value * iAirVolumeOldFactor) / syringeValues.Factor;
                    m_SymbolTable.AirVolume.Update(dAirVolumeConvertedValue);
                    m_SymbolTable.AirVolume.Factor = syringeValues.Factor;
                }

                // Update Volume -> Scaling.
                double dConvertedValue = 0.0;
                if (m_SymbolTable.Volume.Property.Value != null)
                {
                    dConvertedValue = (m_SymbolTable.Volume.Property.Value.Value * iAirVolumeOldFactor) / syringeValues.Factor;

                    // Update PropertyElement.
                    ITypeDouble sampleVolPropertyDouble = m_Driver.m_DDK.CreateDouble(0.0, syringeValues.MaxVolume, syringeValues.Digits);
                    sampleVolPropertyDouble.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UL);
                    ITypeInt positionVolPropertyInt = m_Driver.m_DDK.CreateInt(1, m_MaxPositionAttachedTray);
                    // Replacing the data types changes the volume limits and digits and sets the
                    // position range to 1 through m_MaxPositionAttachedTray.
                    m_SymbolTable.InjectHandler.UpdateDataTypes(sampleVolPropertyDouble, positionVolPropertyInt);

                    // Update Property...
                    m_SymbolTable.InjectHandler.VolumeProperty.Update(dConvertedValue);

                    // Update SymbolStructExt.
                    m_SymbolTable.Volume.Property = m_SymbolTable.InjectHandler.VolumeProperty;
                    m_SymbolTable.Position.Property = m_SymbolTable.InjectHandler.PositionProperty;
                    m_SymbolTable.Volume.Factor = syringeValues.Factor;
                }

                m_SymbolTable.SyringeVolume.Property.Update(syringeValues.VolumeSyringeName);

                // Audit Message, in case OnSetSyringeVolume (later a user event) but not by Driver init...
                if (!bSetDuringInit)
                {
                    m_IDevice.AuditMessage(AuditLevel.Warning, string.Format(CultureInfo.InvariantCulture,
                                                           ErrorMessages.WARN_SYRINGE_SIZE_CHANGE,
                                                           dConvertedValue, dAirVolumeConvertedValue));
                }
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        private void OnSetPosition(SetPropertyEventArgs args)
        {
            try
            {
                m_Tracer.DumpWithTime("AIAS1310: - OnSetPosition");

                // Same two-way choice as OnSetVolume: before transfer to run with no context, the
                // position is only stored locally. Otherwise SetPosition sends it.
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                ushort uiValue = System.Convert.ToUInt16(castedArgs.NewValue.Value);

                bool isManual = false;
                if (args.RunContext != null)
                {
                     isManual = args.RunContext.IsManual;
                }

                if ((null == args.RunContext) && (PassedOnTransferPreflightToRun == false))
                {
                    m_Tracer.DumpWithTime("AIAS1310: - OnSetPosition - PassedOnTransferPreflightToRun ="  + PassedOnTransferPreflightToRun.ToString());
                    m_IDevice.AuditMessage(AuditLevel.Debug, " OnSetPosition()  PassedOnTransferPreflightToRun =" +  PassedOnTransferPreflightToRun.ToString());
                    m_SymbolTable.Position.Property.Update(uiValue);
                    return;
                 }

                SetPosition(isManual, uiValue);
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// SetPosition(...)
        /// </summary>
        /// <param name="isManual"></param>
        /// <param name="position"></param>
        private void SetPosition(bool isManual, ushort position)
        {
            // Sends the position as it is, with no scaling, because positions are whole numbers on
            // the device.
            try
            {
                ushort ui16Value = position;
                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.Position, CallbackSetCommands, ui16Value);
                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                    SendTaskSetPropertyDirectlyOrViaQueue(isManual, evt);
                }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// SetSupportFakeInjection(...)
        /// </summary>
        /// <param name="supportFakeInjection"></param>
        private void SetSupportFakeInjection(bool supportFakeInjection)
        {
            // Sends synchronously through TaskSend on the calling thread and ignores the returned
            // event. It is used during connect, before any state machine events.
            try
            {
                ushort ui16Value = supportFakeInjection ? (ushort)0 : (ushort)1;
                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.SupportFakeInjection, CallbackSetCommands, ui16Value);
                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                TaskSend(evt);
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: exeption: " + e.Message);
                throw;
            }
        }

        private void SetModeOfDualInjectionSynchronization(ModeOfDualInjectionSynchronization enumModeOfDualInjectionSynchronization, bool bSendDirectlyToRs232Queue = true)
        {
            // Sends nothing on firmware older than 03.05. For example, a reply of main 3 and sub
            // 10 gives Version 3.10, which passes, and 3.04 does not. By default the command goes
            // straight onto the RS232 queue, so no result is waited for.
            if (m_VersionFirmwareDevice >= new Version("03.05"))
            {
                try
                {
                    ushort ui16Value = System.Convert.ToUInt16(enumModeOfDualInjectionSynchronization);
                    var oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set,
                        CommandId.ModeDualInjectionSynchronization, CallbackSetCommands, ui16Value);
                    if (bSendDirectlyToRs232Queue)
                    {
                        m_QueueRS232Commands.Enqueue(oCmd);
                    }
                    else
                    {
                        Event evt = new Event(EnumEvent.RunProcessParameter, (Command) oCmd);
                        m_StateMachine.TriggerEvent(evt);
                    }
                }
                catch (Exception e)
                {
                    m_Tracer.DumpWithTime("AIAS1310: exeption in SetModeOfDualInjectionSynchronization: " + e.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// OnSetDrawSpeed(...)
        /// </summary>
        private void OnSetDrawSpeed(SetPropertyEventArgs args)
        {
                // Sends the new draw speed, and the reply writes back the device's value.
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;
            
            ushort ui16Value = System.Convert.ToUInt16(castedArgs.NewValue.Value);
                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.DrawSpeed, CallbackSetCommands, ui16Value);
                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
            }


        /// <summary>
        /// OnSetFillStrokes(...)
        /// </summary>
        private void OnSetFillStrokes(SetPropertyEventArgs args)
        {
                // Sends the new fill-stroke count through the shared routing.
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

            ushort ui16Value = System.Convert.ToUInt16(castedArgs.NewValue.Value);

                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.FillStrokes, CallbackSetCommands, ui16Value);
                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
            }


        /// <summary>
        /// OnSetNeedleDepth(...)
        /// </summary>
        private void OnSetNeedleDepth(SetPropertyEventArgs args)
        {
                // Sends the new needle depth through the shared routing.
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

            ushort ui16Value = System.Convert.ToUInt16(castedArgs.NewValue.Value);

                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.NeedleDepth, CallbackSetCommands, ui16Value);
                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
            }


        /// <summary>
        /// OnSetWashCycles(...)
        /// </summary>
        private void OnSetWashCycles(SetPropertyEventArgs args)
        {
                // Sends the new sample wash count through the shared routing.
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

            ushort ui16Value = System.Convert.ToUInt16(castedArgs.NewValue.Value);

                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.WashCycles, CallbackSetCommands, ui16Value);
                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
        }

    private void OnSetPreInjectWashVial(SetPropertyEventArgs args)
            {
                // The wash command always carries both the vial and the cycle count, so the
                // current cycle count is read from the other property. The
                // CommandParamsPrePostWash attached to the event records that the vial was the
                // part that changed.
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

            // we need the wash cycles too, if we want only to set the the vial
            ushort uiCycles = Convert.ToUInt16(m_SymbolTable.PreInjectWashCycles.Property.Value);
            byte wash_vial = System.Convert.ToByte(castedArgs.NewValue.Value);
                   object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.PreInjectWash, CallbackSetCommands, wash_vial, uiCycles);
                    Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
            CommandParamsPrePostWash commandParamsPrePostWash = new CommandParamsPrePostWash(CommandId.PreInjectWash, wash_vial);
            evt.SetCommandParamsPrePostWash(commandParamsPrePostWash);
            SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
    }

    private void OnSetPreInjectWashCycles(SetPropertyEventArgs args)
    {
                // Mirror of the vial handler: the new cycle count is paired with the current vial,
                // and the event records the cycles as the changed part.
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

            // we need the vial too, if we want only to set the the cycles
            ushort uiCycles = System.Convert.ToUInt16(castedArgs.NewValue.Value);
                byte wash_vial = System.Convert.ToByte(m_SymbolTable.PreInjectWashVial.Property.Value);
                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.PreInjectWash, CallbackSetCommands, wash_vial, uiCycles);
                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                CommandParamsPrePostWash commandParamsPrePostWash = new CommandParamsPrePostWash(CommandId.PreInjectWash, uiCycles);
                evt.SetCommandParamsPrePostWash(commandParamsPrePostWash);
                SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
        }

        private void OnSetGcType(SetPropertyEventArgs args)
        {
            // Changes only the local property. Nothing goes to the device, and the value reaches
            // the registry at disconnect.
            SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
            if ((null == castedArgs) || (null == castedArgs.NewValue))
                return;

            UInt16 gctype = Convert.ToUInt16(castedArgs.NewValue.Value);
            m_SymbolTable.GcType.Update(gctype);
        }

        private void OnSetPostInjectWashVial(SetPropertyEventArgs args)
        {
                // Post-inject version of the vial handler, pairing the new vial with the current
                // post-inject cycle count.
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

                // we need the wash cycles too, if we want only to set the the vial
                ushort uiCycles = Convert.ToUInt16(m_SymbolTable.PostInjectWashCycles.Property.Value);
                byte wash_vial = System.Convert.ToByte(castedArgs.NewValue.Value);
                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.PostInjectWash, CallbackSetCommands, wash_vial, uiCycles);
                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                CommandParamsPrePostWash commandParamsPrePostWash = new CommandParamsPrePostWash(CommandId.PostInjectWash, wash_vial);
                evt.SetCommandParamsPrePostWash(commandParamsPrePostWash);
                SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
        }

        private void OnSetPostInjectWashCycles(SetPropertyEventArgs args)
        {
                // Post-inject version of the cycles handler, pairing the new count with the
                // current post-inject vial.
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

                // we need the vial too, if we want only to set the the cycles
                ushort uiCycles = Convert.ToUInt16(castedArgs.NewValue.Value);
                byte wash_vial = System.Convert.ToByte(m_SymbolTable.PostInjectWashVial.Property.Value);
                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.PostInjectWash, CallbackSetCommands, wash_vial, uiCycles);
                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                CommandParamsPrePostWash commandParamsPrePostWash = new CommandParamsPrePostWash(CommandId.PostInjectWash, uiCycles);
                evt.SetCommandParamsPrePostWash(commandParamsPrePostWash);
                SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
        }

        /// <summary>
        /// OnSetSupportFakeInjection(...)
        /// </summary>
        private void OnSetSupportFakeInjection(SetPropertyEventArgs args)
        {
                // Sends 0 or 1 as chosen, where 0 means Yes and 1 means No.
                SetIntPropertyEventArgs castedArgs = args as SetIntPropertyEventArgs;
                if ((null == castedArgs) || (null == castedArgs.NewValue))
                    return;

                ushort ui16Value = System.Convert.ToUInt16(castedArgs.NewValue.Value);

                object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Set, CommandId.SupportFakeInjection, CallbackSetCommands, ui16Value);
                Event evt = new Event(EnumEvent.RunProcessParameter, (Command)oCmd);
                SendTaskSetPropertyDirectlyOrViaQueue(args, evt);
            }
        #endregion

        #region Action
        /// <summary>
        /// OnCommand Recalibrate
        /// </summary>
        /// <param name="args"></param>
        public void OnRecalibrate(CommandEventArgs args)
        {
            // Drops Ready to 0 before starting, then hands the recalibrate action to the state
            // machine. Its callback waits 5 seconds and asks for the firmware state to be awaited.
            m_Tracer.DumpWithTime("AIAS1310: OnRecalibrate  ");
            UpdateReadyProperty(0);
            object obj = m_CommandGenerator.GenerateCommand(CommandType.Action, CommandId.Recalibrate, CallbackActionCommands);
            var oEvent = new Event(EnumEvent.RunRecalibrate, (Command)obj);
            m_StateMachine.TriggerEvent(oEvent);
        }

        /// <summary>
        /// OnCommand Stop
        /// </summary>
        /// <param name="args"></param>
        public void OnStop(CommandEventArgs args)
        {
            // Always drops Ready to 0. An emergency stop is queued on the state machine in normal
            // order. A manual stop aborts the sample if a sequence is running, and otherwise
            // interrupts the state machine. Both paths then return the synchronization mode to
            // IfNoAsIsInStandby. Other contexts do nothing more.
            m_Tracer.DumpWithTime("AIAS1310: OnStop  ");
            UpdateReadyProperty(0);
            if (args.RunContext.IsEmergency)
            {
                object obj = m_CommandGenerator.GenerateCommand(CommandType.Action, CommandId.Stop, CallbackActionCommands);
                var oEvent = new Event(EnumEvent.RunStop, (Command)obj);
                m_StateMachine.TriggerEvent(oEvent);
                SetModeOfDualInjectionSynchronization(ModeOfDualInjectionSynchronization.IfNoAsIsInStandby, true);
                return;
            }

            if (args.RunContext.IsManual)
            {
                if (PGMRunning)
                {
                    AbortRunningSample();
                }
                else
                {
                    ExecuteStopImmediately();
                }

                SetModeOfDualInjectionSynchronization(ModeOfDualInjectionSynchronization.IfNoAsIsInStandby, true);
            }
        }

        /// <summary>
        /// Executes immediately...
        /// </summary>
        public void ExecuteStopImmediately()
        {
            m_Tracer.DumpWithTime("AIAS1310: ExecuteStopImmediately()");
            object obj = m_CommandGenerator.GenerateCommand(CommandType.Action, CommandId.Stop, CallbackActionCommands);
            var oEvent = new Event(EnumEvent.RunStop, (Command)obj);
            // The stop runs ahead of queued events, but those events stay queued behind it.
            m_StateMachine.InterruptStatemachineAndRunThisEventNext(oEvent);
        }

    /// <summary>
        /// Executes immediately...
        /// clears the queue of events in the statemachine and the tasks in the driver before stopping immediately
        /// </summary>
        public void ExecuteStopImmediatelyRemoveAllEventsBefore()
        {
            m_Tracer.DumpWithTime("AIAS1310: ExecuteStopImmediatelyRemoveAllEventsBefore()");
            object obj = m_CommandGenerator.GenerateCommand(CommandType.Action, CommandId.Stop, CallbackActionCommands);
            var oEvent = new Event(EnumEvent.RunStop, (Command)obj);
            // Unlike ExecuteStopImmediately, this empties the state machine's queues and the task
            // queue first, so nothing that was pending runs after the stop.
            m_StateMachine.InterruptStatemachineAndCleanAllQueuesAndRunThisEventNext(oEvent);
        }

        public void AbortRunningSample()
        {
            // Sends the stop before aborting, so the device is stopping by the time the host
            // learns that the sample failed.
            m_Tracer.DumpWithTime("AIAS1310:  AbortRunningSample()  ");

            // Enqueue/Send STOP command before aborting the sample
            ExecuteStopImmediatelyRemoveAllEventsBefore();

            m_SymbolTable.InjectHandler.InjectCommand.Device.AbortSample(ErrorMessages.ERR_INJECTION_ABORTED_BY_MANUAL_STOP);
        }

        /// <summary>
        /// OnCommand Wash
        /// </summary>
        /// <param name="args"></param>
        public void OnWash(CommandEventArgs args) 
        {
            // Drops Ready to 0 and hands the wash action to the state machine. Its callback waits
            // 5 seconds before the firmware state is awaited.
            UpdateReadyProperty(0);
            object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Action, CommandId.Wash, CallbackActionCommands);
            var oEvent = new Event(EnumEvent.RunWash, (Command)oCmd);

            // Triggers the event on the driver, to process the event internal...
            m_StateMachine.TriggerEvent(oEvent);
        }


        //PATTERN of OnCommand m_iADWrapperHandlerActionCommand_NotifyInjectResponse_i_commandEventArg = OnInjectedSync;
        //for command "InjectAsync"
        private void OnInject(CommandEventArgs args)
        {
            // Sends the command's own Position and Volume before the inject, so the injection does
            // not use the device tree values. In a manual run, Ready has just become 0, so those
            // two go straight onto the queue, while the inject itself goes through the state
            // machine.
            UpdateReadyProperty(0);

            // Reset UI: devicetree/inject/position and volume, otherwise the first injection is done with property values of device tree...
            IIntParameterValue sampleIntParameter = args.ParameterValue(args.Command.FindParameter("Position")) as IIntParameterValue;
            IDoubleParameterValue sampleDoubleParameter = args.ParameterValue(args.Command.FindParameter("Volume")) as IDoubleParameterValue;
            if (sampleIntParameter != null)
            {
                ushort uiValue = System.Convert.ToUInt16(sampleIntParameter.Value);
            
            // if the seq specifies "Position" (DirectlyOrViaQueue) , "is manual" or "ready = 1" is set
            SetPosition(args.RunContext.IsManual, uiValue); 
        }
            if (sampleDoubleParameter != null)
            {
                double uiValue = System.Convert.ToDouble(sampleDoubleParameter.Value);
                // SetVolume scales the parameter value by Volume.Factor.

                // if the seq specifies "Volume" (DirectlyOrViaQueue) , "is manual" or "ready = 1" is set
                SetVolume(args.RunContext.IsManual, uiValue);

        }

            // Send Inject() as usual...
            object oCmd = m_CommandGenerator.GenerateCommand(CommandType.Action, CommandId.Inject, CallbackActionCommands);
            var oEvent = new Event(EnumEvent.RunInject, (Command)oCmd);


            // Triggers the event on the driver, to process the event internal...
            m_StateMachine.TriggerEvent(oEvent);
        }

        /// <summary>
        ///             PATTERN of OnCommand
        ///             m_iADWrapperHandlerActionCommand_NotifyInjectResponse_i_commandEventArg = OnInjectedSync;
        ///             for command "InjectAsync" for actioncommand instead of propertychange
        /// </summary>
        public void ExecuteInjected()
        {
            // Tells the inject handler that the injection has happened, so the waiting inject can
            // complete.
            m_SymbolTable.InjectHandler.NotifyInjectResponse();
            m_Tracer.DumpWithTime("AIAS1310 : NotifyInjectResponse() Status INJECTED!!!");
        }

        #endregion Action

        #region UI Comment in CM
        /// <summary>
        /// The only output helper that tolerates a missing device. The others below assume Init has
        /// run.
        /// </summary>
        public void PrintAuditMessage(AuditLevel level, string message)
        {
            if (null != m_IDevice)
            {
                m_IDevice.AuditMessage(level, message);
            }
        }

        public void PrintWashImpossible()
        {
            m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_FAILED_COMMAND_WASH_WHILE_BUSY);
            m_IDevice.AuditMessage(CM.AuditLevel.Debug, "Device state:" + m_StateMachine.GetStateDevice());
        }

        public void PrintStopImpossible()
        {
            m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_FAILED_COMMAND_STOP_WHILE_BUSY);
            m_IDevice.AuditMessage(CM.AuditLevel.Debug, "Device state:" + m_StateMachine.GetStateDevice());
        }

        public void PrintFirmwareBusy()
        {
            m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_FAILED_COMMAND_WHILE_FIRMWARE_BUSY);
            m_IDevice.AuditMessage(CM.AuditLevel.Debug, "Device state:" + m_StateMachine.GetStateFirmware());
        }

        public void PrintInjectImpossible()
        {
            m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_FAILED_COMMAND_INJECT_WHILE_BUSY);
            m_IDevice.AuditMessage(CM.AuditLevel.Debug, "Device state:" + m_StateMachine.GetStateDevice());
        }

        public void PrintRecalibrateImpossible()
        {
            m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_FAILED_COMMAND_RECALIBRATE_WHILE_BUSY);
            m_IDevice.AuditMessage(CM.AuditLevel.Debug, "Device state:" + m_StateMachine.GetStateDevice());
        }

        public void PrintDisconnectImpossible()
        {
            m_IDevice.AuditMessage(CM.AuditLevel.Audit, ErrorMessages.ERR_FAILED_COMMAND_DISCONNECT_WHILE_BUSY);
            m_IDevice.AuditMessage(CM.AuditLevel.Debug, "Device state:" + m_StateMachine.GetStateDevice());
        }

        public void PrintError(string sErrorMessage)
        {
            m_IDevice.AuditMessage(CM.AuditLevel.Audit, sErrorMessage);
        }
        #endregion UI Comment in CM

        #region firmware error and error processing
        public void ProcessFirmwareError(StatusFirmware eStatusFirmware)
        {
            // ignore Ready
            // ignore none is an error (normal operation state) see ais 1000 autosampler interface description chapter firmware status
            string sErrorMessage = string.Empty;
            // Turns a firmware error state into host messages. A missing sample vial either aborts
            // with an Error audit or, in skip mode, notifies the inject handler so only that
            // injection is skipped. The solvent, waste and position errors are reported at Error
            // level, and the other states are ignored.
            switch (eStatusFirmware)
            {
                case StatusFirmware.Error_MissingSampleVial:
                    if (AsConfigEx.MissingVialTreatment.AbortSequence == m_Configuration.MissingVialMode)
                    {
                        m_IDevice.AuditMessage(CM.AuditLevel.Error, ErrorMessages.ERR_FW_MISSING_SAMPLE_VIAL_ABORT_SEQUENCE);
                    }
                    else
                    {
                        m_SymbolTable.InjectHandler.NotifyMissingVial(ErrorMessages.ERR_FW_MISSING_SAMPLE_VIAL_SKIP_INJECTION);
                    }
                    return;
                case StatusFirmware.Error_InitialSamplerPositionNotSet:
                    sErrorMessage = ErrorMessages.ERR_FW_SAMPLER_POSITION_NOT_SET;
                    break;
                case StatusFirmware.Error_MissingSolventVial:
                    sErrorMessage = ErrorMessages.ERR_FW_MISSING_SOLVENT_VIAL;
                    break;
                case StatusFirmware.Error_MissingWasteBottle:
                    sErrorMessage = ErrorMessages.ERR_FW_MISSING_WASTE_BOTTLE;
                    break;
                case StatusFirmware.Undefined:
                    m_Tracer.DumpWithTime("AIAS1310: StatusFirmware.Undefined - ERROR: StateMachine not running? - or corrupt state");
                    return;
                case StatusFirmware.SamplerStandby:
                case StatusFirmware.SamplerDoorOpen:
                    // ignore state info
                    return;
                default:
                    return;
            }
            m_IDevice.AuditMessage(CM.AuditLevel.Error, sErrorMessage);
        }
        #endregion firmware error and error processing

        #region BroadcastHandler

        /// <summary>
        /// OnBroaddcast - Called before a broadcast is sent out
        /// </summary>
        /// <param name="args"></param>
        private void OnBroadcast(BroadcastEventArgs args)
        {
            // Broadcasts are ignored unless connected. Sequence start and end switch PGMRunning
            // and the dual-injection synchronization mode. AbortError and
            // BatchStopRequestImmediately delay termination, stop the device after clearing all
            // queues, and reset the run flags.
            if (!m_StateMachine.IsConnected())
                return;

            if (null == args)
                return;

            m_Tracer.DumpWithTime("AS1310: OnBroadcast: " + args.Broadcast);
            switch (args.Broadcast)
            {
                case Broadcast.SequenceStarting:
                    {
                        PGMRunning = true;
                        // During a sequence the synchronization mode is Always. Outside one it
                        // returns to IfNoAsIsInStandby. Both calls need firmware 03.05 or later.
                        SetModeOfDualInjectionSynchronization(ModeOfDualInjectionSynchronization.Always, true);
                    }
                    break;
                case Broadcast.BatchEnded:
                    {
                        m_Tracer.DumpWithTime("AIAS1310: OnBroadcast: " + args.Broadcast);
                        SetModeOfDualInjectionSynchronization(ModeOfDualInjectionSynchronization.IfNoAsIsInStandby, true);
                }
                break;
                case Broadcast.SequenceEnded:
                    {
                        PGMRunning = false;
                        PassedOnTransferPreflightToRun = false;
                        SetModeOfDualInjectionSynchronization(ModeOfDualInjectionSynchronization.IfNoAsIsInStandby, true);
                    }
                    break;
                case Broadcast.CurrentSampleAborted:
                    break;
                case Broadcast.AbortError:
                case Broadcast.BatchStopRequestImmediately:
                    {
                        if (args.Broadcast == Broadcast.AbortError)
                        {
                            m_IDevice.AuditMessage(CM.AuditLevel.Debug, "Broadcast.AbortError");
                        }
                        if (args.Broadcast == Broadcast.BatchStopRequestImmediately)
                        {
                            m_IDevice.AuditMessage(CM.AuditLevel.Debug, "Broadcast.BatchStopRequestImmediately");
                        }
                        DelayTermination(true);
                        // The stop is sent before the flags are reset, so a running injection is
                        // stopped even though PGMRunning becomes false right after.
                        ExecuteStopImmediatelyRemoveAllEventsBefore();
                        if (PGMRunning)
                        {
                            m_IDevice.AuditMessage(CM.AuditLevel.Debug, "PGMRunning");
                            PGMRunning = false;
                            PassedOnTransferPreflightToRun = false;
                        }
                    }
                    break;
            }
        }

        #endregion BroadcastHandler

        #region statemachine start stop
        /// <summary>
        /// Trigger to update if the firmware state has been successfully fetched (after init processing event)
        /// update the property error, as well to prevent a problem with GE of not updating the property value...
        /// </summary>
        /// <param name="eStateFirmware">eFirmwareStateDevice</param>
        public void UpdateFirmwareState(StatusFirmware eStateFirmware)
        {
            // Audits a change only when there was an old value, but always writes the new value.
            if (m_SymbolTable.StateFirmware.Value != (int)eStateFirmware)
            {
                StatusFirmware? oldEvent = (StatusFirmware?)(m_SymbolTable.StateFirmware.Value);
                if (oldEvent != null)
                {
                    m_Tracer.DumpWithTime("AIAS1310: Firmware status changed: " + System.Enum.GetName(typeof(StatusFirmware), oldEvent) + " --> " + System.Enum.GetName(typeof(StatusFirmware), eStateFirmware));
                    m_IDevice.AuditMessage(CM.AuditLevel.AnyChangeAudit, "Firmware status changed: " + System.Enum.GetName(typeof(StatusFirmware), oldEvent) + " --> " + System.Enum.GetName(typeof(StatusFirmware), eStateFirmware));
                }
            }
            m_SymbolTable.StateFirmware.Update((int)eStateFirmware);
        }

        public void StartFwPoll(double dTimeInMs)
        {
            // Setting Interval on an enabled System.Timers.Timer restarts its count, so the first
            // poll comes a full interval after this call.
            m_TimerPollFirmwareState.Enabled = true;
            m_TimerPollFirmwareState.Interval = dTimeInMs;
            m_Tracer.DumpWithTime("AIAS1310: StartFwPoll " + m_TimerPollFirmwareState.Interval);
        }

        public void StopFwPoll()
        {
                // Disables polling, parks the default interval, and removes queued status requests
                // so stale polls are not sent later.
                m_Tracer.DumpWithTime("AIAS1310: StopFwPoll");
            m_TimerPollFirmwareState.Enabled = false;
            m_TimerPollFirmwareState.Interval = M_TIMER_INTERVAL_DEFAULT;
                m_QueueRS232Commands.RemoveAllStatusRequests();
            }
        #endregion statemachine start stop

        #region TimerQueue
        private void PollFirmwareStatus(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread at each timer tick and queues a firmware status Get
            // answered by CallbackFirmwareStatus. When the queue is full the request is traced and
            // lost.
            if (m_MutexInjectResponsePoll.WaitOne())
            {
                GetCommand oCmd = new GetCommand(CommandId.Status, CallbackFirmwareStatus);

                ListQueue<object>.EnumQueueStatus ret = m_QueueRS232Commands.Enqueue(oCmd);
            if (ret == ListQueue<object>.EnumQueueStatus.Full)
                {
                    m_Tracer.DumpWithTime("AIAS1310: BlockingTaskQueue is full.");
                }
                m_MutexInjectResponsePoll.ReleaseMutex();
                }
            else
            {
                m_Tracer.DumpWithTime("Skip OnPollFwStatusInjected, previous run not finished yet");
            }
        }
        #endregion TimerQueue

        #region threadqueue

        /// <summary>
        /// Body of the task thread. It holds m_MutexQueueTimer for its whole run, and while the
        /// flag is set it dequeues each command, sends it, stores the reply and runs its callback.
        /// Only fatal events from callbacks are acted on here.
        /// </summary>
        private void ThreadTaskQueue()
        {
            try
            {
                // If the mutex cannot be taken within 100 ms, the thread returns without
                // processing anything.
                if (!m_MutexQueueTimer.WaitOne(100, true))
                    {
                    m_Tracer.DumpWithTime("Could not enter queue timer event");
                    return;
                }

                    while (FlagRunThreadProcessTasks)
                    {
                    object oCmd;
                    // dequeued false or a null item just repeats the loop, so the flag is checked
                    // again.
                    bool dequeued = m_QueueRS232Commands.Dequeue(out oCmd);

                        if (dequeued && (oCmd != null))
                        {
                        Command command = oCmd as Command;
                        if (command != null)
                            {
                            string sCommand = command.GetCommandString();

                                m_Tracer.DumpWithTime("AIAS1310: ThreadTaskQueue() m_QueueTasks count:    " + m_QueueRS232Commands.Count);
                            m_Tracer.DumpWithTime("AIAS1310: ThreadTaskQueue() m_QueueTasks dequeued: " + command.GetCommandId());
                                m_Tracer.DumpWithTime("AIAS1310: ThreadTaskQueue() m_QueueTasks dequeued: " + sCommand);

                                string sResponse = string.Empty;
                                ECommunicationResult comRes = m_Driver.Comm.SendReceiveCmd(sCommand, out sResponse);

                                // Any result other than Acknowledged ends the thread after
                                // ProcessCommunicationError has cleared the run flag and raised
                                // the error event.
                                if (ECommunicationResult.Acknowledged != comRes)
                                {
                                     ProcessCommunicationError(comRes);
                                     return;
                                }

                            // The callback parses this stored reply, so the reply must be set
                            // before the callback runs.
                            command.SetResponseString(sResponse);
                            AIAS1310CommandCallback callback = command.GetCallback();
                            if (null == callback)
                            {
                                m_Tracer.DumpWithTime("AIAS1310: ERROR: internal error : null == callback");
                                return;
                            }

                            // Non-fatal events returned by callbacks, such as ParameterProcessed,
                            // are not passed on from here.
                            Event oEvent = callback(command);

                            if (m_StateMachine.IsFatalError(oEvent))
                            {
                                m_StateMachine.HandleFatalError(oEvent);
                                    }
                                }
                            }
                } // poll until quit
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("Exception: " + e.Message);
            }
            finally
            {
                m_MutexQueueTimer.ReleaseMutex();
            }
        }

        /// <summary>
        /// Task send function synchronous via device interface (AbortSample, Firmware init and abort)
        /// </summary>
        /// <param name="oEvent">event to send</param>
        /// <returns>ParameterProcessed if command was successfull or an error event</returns>
        public Event TaskSend(Event oEvent)
        {
            // Sends one command on the calling thread, not through the queue, and returns its
            // callback's event. An ErrorCommunication event comes back on a failed transfer. A
            // default event with no enumEvent comes back for a missing command, a non-Command
            // object, or an exception.
            Event oEventRet = new Event();

            if (!oEvent.HasCommand())
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR: TaskSend() - wrong use of - event must have command ");
                return oEventRet;
            }

            object oCmd = oEvent.GetCommand();

            // A stopped state machine produces an audit warning through the DDK, but the command
            // is still sent.
            if (!m_StateMachine.IsStarted())
            {
                m_Driver.m_DDK.AuditMessage(AuditLevel.Audit, ErrorMessages.ERR_CONNECTION_NOT_ESTABLISHED_DONT_ADD_TASK);
            }

            try
            {
                if (null != oCmd)
                {
                    Command command = oCmd as Command;
                    if (null != command)
                        {
                        string sCommand = command.GetCommandString();

                    m_Tracer.DumpWithTime("AIAS1310: TaskSend()  commandId : " + command.GetCommandId());
                    m_Tracer.DumpWithTime("AIAS1310: TaskSend()  command   : " + sCommand);

                        string sResponse = string.Empty;
                        ECommunicationResult comRes = m_Driver.Comm.SendReceiveCmd(sCommand, out sResponse);

                        if (ECommunicationResult.Acknowledged != comRes)
                        {
                            ProcessCommunicationError(comRes);
                            oEventRet.enumEvent = EnumEvent.ErrorCommunication;
                            return oEventRet;
                        }
                        command.SetResponseString(sResponse);

                        AIAS1310CommandCallback callback = command.GetCallback();
                        oEventRet = callback(command);

                        return oEventRet;
                    }
                }
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("AIAS1310: Exception: " + e.Message);
            }

            return oEventRet;
        }

        public Event TaskSend(CommandType cmdType, CommandId cmdId, AIAS1310CommandCallback callback)
        {
            // Same as TaskSend(Event), except the command is built here and the callback passed in
            // is used directly. InitializeValue uses it to read each parameter.
            Event oEventRet = new Event();

            object oCmd = m_CommandGenerator.GenerateCommand(cmdType, cmdId, callback);

            if (!m_StateMachine.IsStarted())
            {
                m_Driver.m_DDK.AuditMessage(AuditLevel.Audit, ErrorMessages.ERR_CONNECTION_NOT_ESTABLISHED_DONT_ADD_TASK);
            }

            try
            {
                if (null != oCmd)
                {
                    Command command = oCmd as Command;
                    if (null != command)
                    {
                        string sCommand = command.GetCommandString();

                        m_Tracer.DumpWithTime("AIAS1310: TaskSend()  commandId : " + command.GetCommandId());
                        m_Tracer.DumpWithTime("AIAS1310: TaskSend()  command   : " + sCommand);

                        string sResponse = string.Empty;
                        ECommunicationResult comRes = m_Driver.Comm.SendReceiveCmd(sCommand, out sResponse);

                        if (ECommunicationResult.Acknowledged != comRes)
                        {
                            ProcessCommunicationError(comRes);
                            oEventRet.enumEvent = EnumEvent.ErrorCommunication;
                            return oEventRet;
                        }
                        command.SetResponseString(sResponse);

                        oEventRet = callback(command);

                        return oEventRet;
                    }
                }
            }
            catch (Exception e)
            {
                m_Tracer.DumpWithTime("Exception: " + e.Message);
            }

            return oEventRet;
        }
        #endregion threadqueue

        #region Callback
        public Event CallbackActionCommands(object oCmd)
        {
            // Checks the reply of an action command in stages: the type, then the status for the
            // four action ids, then a fixed wait. On success it returns RunWaitForFirmwareState,
            // and it returns ErrorCommunication for a bad reply or an unknown id.
            Event oEvent = new Event();

            // 1 callback only if no communication error
            Command cmd = oCmd as Command;
            if (null == cmd)
            {
                m_Tracer.DumpWithTime("AIAS1310: Error: CallbackActionCommands()  no correct command");
                oEvent.enumEvent = EnumEvent.ErrorCommunication;
                return oEvent;
            }

            // 2 callback only if no command error
            CommandId cmdId = cmd.GetCommandId();
            switch (cmdId)
            {
                case CommandId.Stop:
                case CommandId.Inject:
                case CommandId.Wash:
                case CommandId.Recalibrate:
                    {
                        ActionCommand castedArgs = oCmd as ActionCommand;
                        if (null == castedArgs)
                        {
                            m_Tracer.DumpWithTime("AIAS1310: ERROR: CallbackActionCommands()  no correct command");
                            oEvent.enumEvent = EnumEvent.ErrorCommunication;
                            return oEvent;
                        }

                        // A failed status is reported through ProcessCommandStatusError and ends
                        // with ErrorCommunication, so the wait below is skipped.
                        StatusCommand rePartErrorDataCommand = castedArgs.ExtractResponse();
                        if (StatusCommand.Success != rePartErrorDataCommand)
                        {
                            ProcessCommandStatusError(cmd, rePartErrorDataCommand);
                            oEvent.enumEvent = EnumEvent.ErrorCommunication;
                            return oEvent;
                        }
                    }
                    break;
            }

            // 3 action command execution succeeded
            switch (cmd.GetCommandId())
            {
                case CommandId.Stop:
                case CommandId.Wash:
                case CommandId.Recalibrate:
                    // Blocks the calling thread, either the task thread or a TaskSend caller, for
                    // 5 seconds, or 3 seconds for Inject, before the firmware state is checked.
                    Thread.Sleep(5 * 1000);
                    oEvent.enumEvent = EnumEvent.RunWaitForFirmwareState;
                    break;
                case CommandId.Inject:
                    Thread.Sleep(3 * 1000);
                    oEvent.enumEvent = EnumEvent.RunWaitForFirmwareState;
                    break;
                default:
                m_Tracer.DumpWithTime("AIAS1310: ERROR: internal error: no correct command ID !!!");
                oEvent.enumEvent = EnumEvent.ErrorCommunication;
                    break;
            }
            return oEvent;
        }

        public Event CallbackSetCommands(object oCmd)
        {
            // Set replies are parsed and applied exactly like Get replies, so each property ends
            // up showing the value the device returns.
            return CallbackGetCommands(oCmd);
        }

        public Event CallbackGetCommands(object oCmd)
        {
            // Parses the reply in the shape its command id needs: a double, a ushort, a vial and
            // count pair, or two version bytes. It updates the matching property and returns
            // ParameterProcessed, or ErrorFirmware on a bad status or wrong type.
            Command cmd = oCmd as Command;
            if (cmd == null)
            {
                m_Tracer.DumpWithTime("AIAS1310: Error: internal error: no correct command type !!!");
                return new Event(EnumEvent.ErrorFirmware);
            }

            switch (cmd.GetCommandId())
            {
                case CommandId.AirVolume:
                case CommandId.Volume:
                case CommandId.PreInjectDelayTime:
                case CommandId.PostInjectDelayTime:
                {
                    double ui16Result;
                    StatusCommand status = cmd.ExtractResponse(out ui16Result);
                    if (StatusCommand.Success != status)
                    {
                        ProcessCommandStatusError(cmd, status);
                        return new Event(EnumEvent.ErrorFirmware);
                    }
                    // UpdateProperty divides volumes by their Factor here, so the Factor must
                    // match the syringe in use when the reply arrives.
                    UpdateProperty(cmd.GetCommandId(), ui16Result);
                    return new Event(EnumEvent.ParameterProcessed);
                }
                case CommandId.MaxPosition:
                case CommandId.Position:
                case CommandId.FillStrokes:
                case CommandId.WashCycles:
                case CommandId.SupportFakeInjection:
                case CommandId.ModeDualInjectionSynchronization:
                case CommandId.DrawSpeed:
                case CommandId.NeedleDepth:
                case CommandId.MountedSide:
                    {
                        ushort ui16Result;
                        StatusCommand status = cmd.ExtractResponse(out ui16Result);
                        if (StatusCommand.Success != status)
                        {
                            ProcessCommandStatusError(cmd, status);
                            return new Event(EnumEvent.ErrorFirmware);
                        }
                        UpdateProperty(cmd.GetCommandId(), ui16Result, cmd);
                        return new Event(EnumEvent.ParameterProcessed);
                    }

                case CommandId.PreInjectWash:
                case CommandId.PostInjectWash:
                    {
                        byte resultByteVal;
                        ushort resultUshortVal;
                        StatusCommand status = cmd.ExtractResponse(out resultByteVal, out resultUshortVal);
                        if (StatusCommand.Success != status)
                        {
                            ProcessCommandStatusError(cmd, status);
                            return new Event(EnumEvent.ErrorFirmware);
                        }
                        UpdateProperty(cmd.GetCommandId(), resultByteVal, resultUshortVal);
                        return new Event(EnumEvent.ParameterProcessed);
                    }

                case CommandId.FirmwareVersion:
                    {
                        byte resultByteValMainVersion, resultByteValSubVersion;

                        GetCommand oGetCmd = oCmd as GetCommand;
                        if (null == oGetCmd)
                        {
                            m_Tracer.DumpWithTime("AIAS1310: Error: internal error: no correct command type !!!");
                            return new Event(EnumEvent.ErrorFirmware);
                        }
                        StatusCommand status = oGetCmd.ExtractResponseFirmware(out resultByteValMainVersion,
                                                                               out resultByteValSubVersion);
                        if (StatusCommand.Success != status)
                        {
                            ProcessCommandStatusError(cmd, status);
                            return new Event(EnumEvent.ErrorFirmware);
                        }
                        // The sub-version counts as hundredths. For example, main 3 and sub 5 give
                        // 3.05, shown as "03.05" and parsed as Version 3.5.
                        var row = resultByteValMainVersion + (((double) resultByteValSubVersion) / 100);

                        // The displayed string uses the current UI culture, so its decimal
                        // separator may differ. The Version is built from the invariant form,
                        // which always uses a dot.
                        string retString = row.ToString("00.00",CultureInfo.CurrentUICulture);
                        m_VersionFirmwareDevice=new  Version(String.Format(row.ToString("00.00",CultureInfo.InvariantCulture)));

                m_SymbolTable.FirmwareVersion.Update(retString);
                    }
                    return new Event(EnumEvent.ParameterProcessed);
                default:
                    m_Tracer.DumpWithTime("AIAS1310: Error: internal error: no correct command ID !!!");
                    // An unexpected id is traced but still reported as processed, so
                    // InitProperties does not stop on it.
                    return new Event(EnumEvent.ParameterProcessed);
            }
        }

        /// <summary>
        /// Callback for status command
        /// </summary>
        /// <param name="oCmd">Status command</param>
        /// <returns>Event that depends on the status response </returns>
        // StateDevice.Initializing = EnumStateFirmware.Undefined
        // StateDevice.ConnectedNotReady <-> anything else 
        // StateDevice.ConnectedAndReady = EnumStateFirmware.SamplerStandby
        public Event CallbackFirmwareStatus(object oCmd)
        {
            // Parses a polled status and passes it to the state machine, whose event is returned.
            // The shown property is updated only when parsing succeeds. A parse failure sends
            // Undefined to the state machine and leaves the property as it was.
            Event oEvent;

            // 1 callback only if no communication error
            GetCommand getCommand = oCmd as GetCommand;
            if (getCommand == null)
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR: CallbackFirmwareStatus() ERROR: internal error: no correct command");
                return new Event(EnumEvent.ErrorFirmware);
            }
            // 2 Switch command result
            StatusFirmware eStatusFirmware;
            StatusCommand status = getCommand.ExtractResponse(out eStatusFirmware);
            if (StatusCommand.Success != status)
            {
                m_Tracer.DumpWithTime("AIAS1310: Error: Failed do parse firmware status." + status);
                oEvent = m_StateMachine.SetStateFirmware(StatusFirmware.Undefined);
                return oEvent;
            }

            // Return status can contain 0 and 1!!!
            m_Tracer.DumpWithTime("Firmware status: " + Enum.GetName(typeof(StatusFirmware), eStatusFirmware));
            oEvent = m_StateMachine.SetStateFirmware(eStatusFirmware);

            UpdateFirmwareState(eStatusFirmware);

            return oEvent;
        }

        public Event CallbackInterpretFirmwareStateDuringConnecting(object oCmd)
        {
            // Connect-time version of CallbackFirmwareStatus. It asks the state machine to
            // interpret the state while connecting and also updates the shown state, to Undefined,
            // when parsing fails.
            Event oEvent;

            // 1 callback only if no communication error
            GetCommand getCommand = oCmd as GetCommand;
            if (getCommand == null)
            {
                m_Tracer.DumpWithTime("AIAS1310: ERROR: internal error: no correct command - CallbackFirmwareStatus()");
                return new Event(EnumEvent.ErrorFirmware);
            }
            // 2 Switch command result
            StatusFirmware eStatusFirmware;
            StatusCommand status = getCommand.ExtractResponse(out eStatusFirmware);
            if (StatusCommand.Success != status)
            {
                m_Tracer.DumpWithTime("AIAS1310: Error: Failed do parse firmware status." + status);
                oEvent = m_StateMachine.InterpretFirmwareStateDuringConnecting(StatusFirmware.Undefined);
                UpdateFirmwareState(StatusFirmware.Undefined);
                return oEvent;
            }

            oEvent = m_StateMachine.InterpretFirmwareStateDuringConnecting(eStatusFirmware);
            UpdateFirmwareState(eStatusFirmware);

            return oEvent;
        }
        #endregion Callback
    }
}
