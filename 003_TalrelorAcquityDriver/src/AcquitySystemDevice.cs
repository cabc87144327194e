#region Using directives

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Talrelor.Acquity.Common;
using Talrelor.Acquity.Driver.Properties;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Timers;

#endregion

namespace Talrelor.Acquity.Driver
{
    /// <summary>
    /// This class has the role of an connector between driver and talrelor framework for one Acquity LC system.
    /// In other words it adapts all necessary interfaces as triggered by clicks on
    /// Chromeleon instrument controller toolbar to framework implementation and vice versa
    /// </summary>
    public class AcquitySystemDevice : IAcquityDevice, IDisposable
    {
        #region constant members

        /// <summary>
        /// time out to wait until bg thread is terminated
        /// </summary>
        private const int DelayTerminationTimeout = 120;

        /// <summary>
        /// max number of communication failures until communication is shut down.
        /// </summary>
        private const int MaxInterfaceFailure = 8;

        /// <summary>
        /// max number of communication failures until communication is reset.
        /// </summary>
        private const int MaxInterfaceFailureUntilReset = MaxInterfaceFailure - 2;

        /// <summary>
        /// max number of working interface calls to be detected in a row to make a reset session successfully
        /// </summary>
        private const int WorkingInterfaceCallsInARowForResetSuccess = 8;

        /// <summary>
        /// time to sleep at least 
        /// </summary>
        private const int MinSleepTime = 750;

        /// <summary>
        /// sleep time of one second 
        /// </summary>
        private const int OneSecSleepTime = 1000;
        #endregion

        #region private protected members

        /// <summary>
        /// critical section object to sync worker thread with system device entry points
        /// </summary>
        private CriticalSection m_WhSyncWithWorker;

        /// <summary>
        /// critical section object to protect sequence preflight reference
        /// </summary>
        private CriticalSection m_WhProtectSeq;

        /// <summary>
        /// critical section object to protect update of system device properties
        /// </summary>
        private CriticalSection m_WhUpdateProperties;

        /// <summary>
        /// refernce to acquity driver component
        /// </summary>
        private readonly AcquityDriver m_Driver;

        /// <summary>
        /// name of this acquity system device
        /// </summary>
        private string m_SystemName;

        /// <summary>
        /// reference to all created devices of the acquity system
        /// </summary>
        private List<AcquityBaseDevice> m_AcquityDevices;

        /// <summary>
        /// reference to chromeleon framework device symbol of this acquity system device
        /// </summary>
        private IDevice m_SystemDevice;

        /// <summary>
        /// reference to ddk of chromeleon framework
        /// </summary>
        private IDDK m_Ddk;

        /// <summary>
        /// reference to connected injector of this system device
        /// </summary>
        private AcquitySamplerDevice m_Injector;

        /// <summary>
        /// reference to current sequence preflight object. Used to access all sample preflights and the running sample
        /// </summary>
        private ISequencePreflight m_SeqPref;

        /// <summary>
        /// current state of acquity device
        /// </summary>
        private AcquitySystemState m_SystemDeviceState;

        /// <summary>
        /// flag if lock for updating properties states is taken 
        /// </summary>
        private bool m_LockTaken;

        //overlap members start--------------------------------

        /// <summary>
        /// last executed sample was an overlapped sample
        /// </summary>
        private bool m_PreviousSampleWasOverlapping;

        /// <summary>
        /// next sample in the sequence in overlap mode
        /// </summary>
        private ISamplePreflight m_NextSampleForOverlapping;

        /// <summary>
        /// next position for overlapped sample
        /// </summary>
        private int? m_NextPosition;

        /// <summary>
        /// next volume for overlapped sample
        /// </summary>
        private double? m_NextVolume;

        #endregion

        #region private members

        /// <summary>
        /// Flag to note that there is a sample running.
        /// If chromeleon is signaling broadcast with abort command then this flags helps to handle whose context was aborted
        /// </summary>
        private bool m_SampleIsRunning;

        /// <summary>
        /// save injection state if inject from start method was called by driver and not on broadcast.
        /// This state is sometimes necessary to prevent double inject calls.
        /// </summary>
        private bool m_InjectHasBeenDoneOnBroadCastInject;

        /// <summary>
        /// xml document which contains run information for injection when starting a method
        /// </summary>
        private string m_RunInjectInformation;

        /// <summary>
        /// xml document of the method to be executed
        /// </summary>
        private string m_CurrentlyExecutedMethod;

        /// <summary>
        /// contains already reported errors
        /// </summary>
        private Dictionary<string, DateTime> m_ReportedErrors;

        /// <summary>
        /// xml helper
        /// </summary>
        private XmlHelper m_XmlHelper;
        
        /// <summary>
        /// data class for static module functions from driver component
        /// </summary>
        private CommandsInProcessList m_CmdsInProcessList;

        /// <summary>
        /// status property
        /// </summary>
        private IStringProperty m_StatusProperty;

        /// <summary>
        /// ConnectInfo property
        /// </summary>
        private IStringProperty m_ConnectInfoProperty;

        /// <summary>
        /// ready property ( 1: ready, 0: not ready)
        /// </summary>
        private IIntProperty m_ReadyProperty;

        /// <summary>
        /// demo mode active property ( 1: active, 0: off) 
        /// </summary>
        private IIntProperty m_DemoModeActiveProperty;
        
        /// <summary>
        /// on off property for pump motors (1: on, 0: off)
        /// </summary>
        private IIntProperty m_PumpMotorsOnOff;
        
        /// <summary>
        /// on off property for detector lamps (1: on, 0:off)
        /// </summary>
        private IIntProperty m_DetectorLampsOnOff;
                        
        /// <summary>
        /// property for end sample time out
        /// </summary>
        private IIntProperty m_WaitForSampleEndProperty;
        
        /// <summary>
        /// stop run command
        /// </summary>
        private ICommand m_StopRun;

        /// <summary>
        /// reset command of chromeleon framework
        /// </summary>
        private ICommand m_Reset;

        /// <summary>
        /// background worker thread to update properties and fetch errors
        /// </summary>
        private BackgroundWorker m_WorkerThread;
        
        /// <summary>
        /// reference to instance of state machine for acquity commands
        /// </summary>
        private AcquityStateMachine m_StateMachine;

        /// <summary>
        /// flag if Dispose has been called
        /// </summary>
        private bool m_IsDisposed;

        /// <summary>
        /// timer which helps to avoid the problem that chromeleon is not issuing an error message
        /// the reset state of the Acquity System is detected
        /// </summary>
        private readonly System.Timers.Timer m_WaitForErrMsgTimer;

        //hooking of events

        /// <summary>
        /// reference to system preflight end event
        /// </summary>
        private PreflightEventHandler m_SystemOnPreflightEnd;

        /// <summary>
        /// reference to system transfer preflight to run event
        /// </summary>
        private PreflightEventHandler m_SystemOnTfPfToRun;

        /// <summary>
        /// reference to system batch preflight sample event for multi-Injector acquity system check.
        /// </summary>
        private SamplePreflightEventHandler m_SystemOnBatchPfSample;

        /// <summary>
        /// reference to system execute semantic check event
        /// </summary>
        private PreflightEventHandler m_SystemOnExecuteSemanticCheck;

        //security for concurrent callers
        private static readonly object LockAddRemoveEventHandler = new object();

        #endregion


        #region public members

        /// <summary>
        /// gets chromeleon framework ddk
        /// </summary>
        public IDDK Ddk
        {
            get { return m_Ddk; }
        }

        /// <summary>
        /// gets chromeleon device symbol of system device
        /// </summary>
        public IDevice SystemDevice
        {
            get { return m_SystemDevice; }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Create instance of acquity device class
        /// </summary>
        /// <param name="driver">driver reference</param>
        internal AcquitySystemDevice(AcquityDriver driver)
        {
            m_Driver = driver;
            try
            {
                //init sync mechanism
                m_WhSyncWithWorker = new CriticalSection(true, EventResetMode.AutoReset);
                m_WhProtectSeq = new CriticalSection(true, EventResetMode.AutoReset);
                m_WhUpdateProperties = new CriticalSection(true, EventResetMode.AutoReset);

                // Disabled until an Error state is seen during a running sample.
                m_WaitForErrMsgTimer = new System.Timers.Timer
                                           {
                                               Enabled = false,
                                               Interval = Defines.WaitTimeForErrorMsgAfterSystemErrStateWasDetectedInMs
                                           };
                m_WaitForErrMsgTimer.Elapsed += OnWaitForErrorTimeOut;
            }
            catch (Exception ex)
            {
                // Partly created wait handles are closed before the exception is passed on.
                ReleaseWaitHandles();
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Service,
                                                "Acquity SystemDevice log -> Exception during creation of method helper. Exp: " +
                                                ex.Message + Environment.NewLine + ex.StackTrace);
                }
                throw;
            }

        }

        /// <summary>
        /// creates an acquity LC system for Chromeleon
        /// </summary>
        /// <param name="ddk">Chromeleon framework ddk reference</param>
        /// <param name="configuration">System configuration</param>
        /// <returns>true of creation succeeded else false</returns>
        internal bool CreateLcSystem(IDDK ddk, Configuration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            m_Ddk = ddk;
            m_XmlHelper = new XmlHelper();

            //create acuqity device
            MainDevice mainDevice = configuration.Driver.MainDevice;
            if (mainDevice != null)
            {
                CreateSystemDevice(mainDevice.InstrumentName, configuration);
                return CreateSubDevices(configuration);
            }
            return false;
        }

        /// <summary>
        /// update connect info property. If connectionString is null or empty then connectinfo property is not
        /// updated. This function is called by driver component once after connection. 
        /// </summary>
        /// <param name="connectionString">new connect string</param>
        internal void UpdateConnectInfoProperty(string connectionString)
        {
            // A null or empty connection string leaves the previous value in place.
            if (string.IsNullOrEmpty(connectionString))
            {
                return;
            }
            try
            {
                //don't log value in audit trail as user name is part of it.
                m_ConnectInfoProperty.Update(connectionString);
            }
            catch (Exception ex)
            {
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Service,
                                                string.Format(
                                                    "Acquity MainDevice log -> UpdateConnectInfoProperty Exp: {0}{1}{2}",
                                                    ex.Message, Environment.NewLine, ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// get current state of the acquity system
        /// </summary>
        /// <returns>system state</returns>
        internal AcquitySystemState GetSystemState()
        {
            // Unknown is returned when the lock is not obtained within 500 ms. Callers comparing
            // against Error or Acquiring then proceed as if the system were usable.
            AcquitySystemState state = AcquitySystemState.Unknown;
            if (m_WhUpdateProperties.EnterCriticalSection(Defines.S500MsTimeOut))
            {
                state = m_SystemDeviceState;
                m_WhUpdateProperties.ExitCriticalSection();
            }
            return state;
        }

        /// <summary>
        /// check if connect or disconnect is allowed. Issues an error on running sample.
        /// </summary>
        /// <returns>true if allowed else false</returns>
        internal bool IsConnectDisconnectAllowed()
        {
            return !IssueErrorOnRunningSample(null);
        }

        #endregion



        #region event handling

        /// <summary>
        /// event handler for preflight end event.
        /// Note: This event could be raised by framework more than once with the same preflight event args.
        /// The driver is only allowed to trigger start and end method of acquity system once with the same preflight event argument.
        /// </summary>
        /// <param name="args">preflight event argument</param>
        private void OnPreflightEnd(PreflightEventArgs args)
        {
            if (m_Driver == null || !m_Driver.IsConnected)
            {
                return;
            }
            if (args != null && args.RunContext != null)
            {
                if (args.RunContext.IsStandAlone)
                {
                    if (m_SystemDevice != null)
                    {
                        m_SystemDevice.AuditMessage(AuditLevel.Error, Properties.Resources.ERR_StandaloneNotSupported);
                    }
                    return;
                }
                if (args.RunContext.IsReadyCheck || args.RunContext.IsPreExecCheck)
                {
                    // Ready and pre-exec checks of samples are refused while the system reports
                    // Error. Emergency and power-failure contexts are exempt so they can still
                    // run.
                    if (args.RunContext.IsEmergency == false && args.RunContext.IsPowerFailure == false
                        && args.RunContext.IsSample)
                    {
                        //refuse checks if the system is in error state
                        AcquitySystemState systemState = GetSystemState();
                        if (systemState == AcquitySystemState.Error)
                        {
                            if (m_SystemDevice != null)
                            {
                                m_SystemDevice.AuditMessage(AuditLevel.Error, Resources.Err_SystemNotIdle);
                                return;
                            }
                        }
                    }
                }

                //do inject position checks
                AcquityRunContextInfo contextInfo = new AcquityRunContextInfo(args.RunContext);
                string err;
                XmlNode method = contextInfo.GetMethodFromBlobData(Defines.SStr3RdPartyDataKey, out err);
                if (args.RunContext.IsSample)
                {
                    //check if method was really downloaded by a save method action (without it, tray synchronization wouldn't be possible) 
                    if (method == null)
                    {
                        if (m_SystemDevice != null && m_Driver != null && m_Driver.IsDemoModeActive() == false)
                        {
                            m_SystemDevice.AuditMessage(AuditLevel.Error, err);
                        }
                        return;
                    }

                    //check if overlapped mode is activate at pg startum
                    if (m_Injector != null)
                    {
                        // A null result means the injection mode could not be read. The overlap
                        // flag then keeps its default and an error is reported outside demo mode.
                        bool? isOverlapping = m_Injector.CheckSampleOverlapped(method);
                        if (isOverlapping.HasValue)
                        {
                            contextInfo.IsOverlappedActivatedInMethod = isOverlapping.Value;
                        }
                        else
                        {
                            if (m_SystemDevice != null && m_Driver.IsDemoModeActive() == false)
                            {
                                m_SystemDevice.AuditMessage(AuditLevel.Error, Resources.Err_GetInjectionMode);
                            }
                        }
                    }
                    if (contextInfo.IsPreExecCheck || contextInfo.IsReadyCheck)
                    {
                        CheckSystemPumpsOn();
                    }
                }
                // The context info is stored before forwarding, so later handlers and
                // OnTransferPreflightToRun can read the method and overlap flag from CustomData.
                args.RunContext.CustomData = contextInfo;
                if (args.RunContext.IsSemanticCheck && (m_SystemOnExecuteSemanticCheck != null))
                {
                    m_SystemOnExecuteSemanticCheck(args);
                }
                else
                {
                    if (m_SystemOnPreflightEnd != null && contextInfo != null)
                    {
                        //only pre exec and ready check should be forwarded to SampleManager. in semantic check context info is invalid. 
                        if (contextInfo.IsPreExecCheck == true || contextInfo.IsReadyCheck == true)
                        {
                            m_SystemOnPreflightEnd(args);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// event handler for batch preflight end event.
        /// checks if overlapped mode really can be active
        /// </summary>
        /// <param name="args">batch pf args</param>
        private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            if (args == null || args.BatchPreflight == null || args.BatchPreflight.Entries == null)
            {
                return;
            }
            IBatchEntryPreflightList batchEntries = args.BatchPreflight.Entries;
            if (batchEntries.Count == 0 || m_Injector == null)
            {
                return;
            }

            //check that samples in sample lists activate the overlapped mode
            for (int i = 0; i < batchEntries.Count; i++)
            {
                IBatchEntryPreflight curEntry = batchEntries[i];
                if (curEntry != null && curEntry.RunContext != null)
                {
                    // The last entry has no successor to overlap with, so the scan ends there.
                    if (i + 1 >= batchEntries.Count)
                    {
                        return;
                    }
                    AcquityRunContextInfo rcInfoCurrSample = curEntry.RunContext.CustomData as AcquityRunContextInfo;
                    // Entries whose method does not activate overlap are skipped. Entries without
                    // run context info are still checked.
                    if (rcInfoCurrSample != null && rcInfoCurrSample.IsOverlappedActivatedInMethod == false)
                    {
                        continue;
                    }
                    IBatchEntryPreflight nextEntry = batchEntries[i + 1];
                    // Only two different sample contexts are compared. Block members share a
                    // context and always run with the same method.
                    if (curEntry.RunContext.IsSample && nextEntry != null && nextEntry.RunContext != null
                        && nextEntry.RunContext.IsSample
                        && curEntry.RunContext != nextEntry.RunContext)
                    {
                        ISamplePreflight currSample = curEntry as ISamplePreflight;
                        ISamplePreflight nextSample = nextEntry as ISamplePreflight;
                        if (currSample != null && nextSample != null)
                        {
                            string sequenceCurrentSample = SequenceFrom(currSample.LocalUrl);
                            string sequenceNextSample = SequenceFrom(nextSample.LocalUrl);
                            // Neighbours from different sequences are not compared here, because
                            // the next sequence is prepared separately.
                            if (string.CompareOrdinal(sequenceCurrentSample, sequenceNextSample) == 0)
                            {
                                AcquityRunContextInfo infoNextSample = nextEntry.RunContext.CustomData as AcquityRunContextInfo;
                                if (rcInfoCurrSample != null && infoNextSample != null)
                                {
                                    if (AreMethodsEqual(rcInfoCurrSample, infoNextSample) == false)
                                    {
                                        string sequenceName = ExtractSequenceNameFromSampleMoniker(currSample.LocalUrl);
                                        m_SystemDevice.AuditMessage(AuditLevel.Warning,
                                                                    String.Format(
                                                                        CultureInfo.CurrentCulture,
                                                                        Properties.Resources.
                                                                            Warning_OverlapForSamplesNotPossible,
                                                                        sequenceName, currSample.Number.
                                                                                          ToString(CultureInfo.
                                                                                                       CurrentCulture),
                                                                        nextSample.Number.ToString(
                                                                            CultureInfo.CurrentCulture)));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// event handler for batch preflight begin event.
        /// This implementation is necessary that chromeleon shows correct number of steps in preflight bar 
        /// </summary>
        /// <param name="args">batch pf arguments</param>
        private void OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            if (args != null && args.BatchPreflight != null)
            {
                // Asking for updates makes the framework count the driver's steps in the preflight
                // progress.
                args.BatchPreflight.UpdatesWanted = true;
            }
        }

        /// <summary>
        /// event handler for sequence ended
        /// </summary>
        /// <param name="args">event parameters</param>
        private void OnSequenceEnd(SequencePreflightEventArgs args)
        {
            // The worker lock is released at sequence end before any other check, including when
            // the driver is disconnected or the arguments are null.
            m_WhSyncWithWorker.ExitCriticalSection();
            if (m_Driver.IsConnected == false)
            {
                return;
            }
            if (args == null)
            {
                return;
            }
            //reset sequence ref and command stack
            if (m_WhProtectSeq.EnterCriticalSection(Defines.SOneSecTimeOut))
            {
                m_SeqPref = null;
                m_WhProtectSeq.ExitCriticalSection();
            }
            else
            {
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Service, "Acquity System Device log -> OnSequenceEnd failed to get lock for sequence handling");
                }
            }
            // End of sample list is sent even if the sequence reference could not be cleared.
            CmdResponse resp = m_Driver.DirectExecutionOfCommand(Cmd.EndSampleList);
            if (resp != null && resp.Failed)
            {
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Error, Resources.ERR_EndSampleList);
                }
            }
        }

        /// <summary>
        /// event handler for sequence change
        /// </summary>
        /// <param name="oldSequenceArgs">old sequence event args</param>
        /// <param name="newSequenceArgs">new sequence event args</param>
        private void OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
        {
            if (m_Driver.IsConnected == false)
            {
                return;
            }
            if (newSequenceArgs == null)
            {
                return;
            }
            //update sequence ref
            if (m_Injector != null)
            {
                //global sequence ref is only used for injector for the preService check at the moment
                if (m_WhProtectSeq.EnterCriticalSection(Defines.SInfiniteTimeOut))
                {
                    m_SeqPref = newSequenceArgs.SequencePreflight;
                    m_WhProtectSeq.ExitCriticalSection();
                    return;
                }
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Service, "Acquity System Device log -> OnSequenceChange failed to get lock for sequence handling");
                }
            }
        }

        /// <summary>
        /// event handler for sequence start
        /// </summary>
        /// <param name="args">event args</param>
        private void OnSequenceStart(SequencePreflightEventArgs args)
        {
            if (m_Driver.IsConnected == false)
            {
                return;
            }
            if (args == null)
            {
                return;
            }
            string currentChUser = string.Empty;
            if (args.SequencePreflight != null)
            {
                args.SequencePreflight.UpdatesWanted = true;
                if (args.SequencePreflight.RunningSample != null && args.SequencePreflight.RunningSample.RunContext != null
                    && args.SequencePreflight.RunningSample.RunContext.UserInfo != null)
                {
                    currentChUser = args.SequencePreflight.RunningSample.RunContext.UserInfo.Name;
                }
            }

            if (m_CmdsInProcessList != null)
            {
                string seqName = string.Empty;
                try
                {
                    // A sample moniker that is not a valid path leaves the sequence name empty,
                    // and the request is still sent.
                    if (args.SequencePreflight != null && args.SequencePreflight.RunningSample != null)
                    {
                        seqName = Path.GetFileNameWithoutExtension(SequenceFrom(args.SequencePreflight.RunningSample.LocalUrl));
                    }
                }
                catch (ArgumentException)
                {
                }

                m_CmdsInProcessList.AddItemsToProcessList(new AcquityRequest(Cmd.StartSampleList, new[] { seqName, currentChUser, SystemInformation.ComputerName }, new AcquityCallBack(OnStartSampleListCallback), true));
            }

            //store reference to seq preflight object for access to samples
            if (m_WhProtectSeq.EnterCriticalSection(Defines.SInfiniteTimeOut))
            {
                // Overlap history never carries over into a new sequence.
                m_PreviousSampleWasOverlapping = false;
                m_SeqPref = args.SequencePreflight;
                m_WhProtectSeq.ExitCriticalSection();
            }
            else
            {
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Service, "Acquity System Device log -> OnSequenceStart failed to get lock for sequence handling");
                }
            }
        }

        /// <summary>
        /// event handler for preflight broadcast
        /// </summary>
        /// <param name="args">broadcast event parameter</param>
        private void OnPreflightBroadcast(BroadcastEventArgs args)
        {
            if (m_Driver.IsConnected == false)
            {
                return;
            }

            if (args == null)
            {
                return;
            }

            //checking ProgramTime.HundredthSeconds reduces the number of raised dialogs in chromeleon to one
            // -> one dialog for connected systems
            bool runTimeIsEmpty = false;
            bool containsInject = ContainsInject(args.RunContext.ProgramSteps);
            if (args.RunContext.IsSemanticCheck || args.RunContext.IsSample)
            {
                // A program with no run time and no inject step counts as empty. Only such a
                // program may use SetUpRun, which keeps the framework to one dialog per connected
                // system.
                if (args.RunContext.ProgramTime.HundredthSeconds <= 0 && containsInject == false)
                {
                    runTimeIsEmpty = true;
                }
            }
            switch (args.Broadcast)
            {
                case Broadcast.SetUpRun:
                    //detector mode main: allowed
                    //system: 1. inject, 2. no pump step specified
                    if (runTimeIsEmpty && (m_SystemDevice == null || args.RunContext == null
                                           || !args.RunContext.IsManual))
                    {
                        break;
                    }
                    m_SystemDevice.AuditMessage(AuditLevel.Error, Properties.Resources.ERR_BroadcastNotAllowed);
                    break;
                case Broadcast.PrepareRun:
                    //make this null operation, because there is currently no Prepare
                    break;
                // UploadTimeProgram is always refused.
                case Broadcast.UploadTimeProgram:
                    m_SystemDevice.AuditMessage(AuditLevel.Error, Properties.Resources.ERR_BroadcastNotAllowed);
                    break;
            }
        }


        /// <summary>
        /// event handler for broadcast
        /// </summary>
        /// <param name="args">broadcast event parameter</param>
        private void OnBroadcast(BroadcastEventArgs args)
        {
            if (m_Driver.IsConnected == false)
            {
                return;
            }

            if (args == null)
            {
                return;
            }
            switch (args.Broadcast)
            {
                case Broadcast.PreUploadStart:
                    LogPropertiesToAuditTrail();
                    if (m_Driver != null && m_WhSyncWithWorker.EnterCriticalSection(OneSecSleepTime))
                    {
                        //do final setup based on broadcast if necessary
                        if (m_InjectHasBeenDoneOnBroadCastInject == false 
                            || (m_Driver.IsDemoModeActive() && m_Injector == null))
                        {
                            m_Driver.ExecuteBlockingCall(new AcquityRequest(Cmd.Run, new[] { m_CurrentlyExecutedMethod, m_RunInjectInformation }, new AcquityCallBack(OnStartRunCallback), true));
                        }
                        m_WhSyncWithWorker.ExitCriticalSection();
                    }
                    break;
                case Broadcast.Abort:
                case Broadcast.AbortRun:
                case Broadcast.Pause:
                    if (m_Driver != null)
                    {
                        m_Driver.DumpWithTime("OnBroadcast Abort has released lock for setting up");
                        m_Driver.StopDemoMode();
                    }
                    // On abort and pause the method, timer and running flag are cleared. Queued
                    // commands are dropped and a stop is sent, so no leftover request keeps the
                    // sample open.
                    if (m_WhSyncWithWorker.EnterCriticalSection(Defines.S500MsTimeOut))
                    {
                        m_CurrentlyExecutedMethod = null;
                        if (m_WaitForErrMsgTimer.Enabled)
                        {
                            m_WaitForErrMsgTimer.Enabled = false;
                        }
                        m_WhSyncWithWorker.ExitCriticalSection();
                    }
                    if (m_SystemDevice != null)
                    {
                        // Termination is no longer delayed, so the framework can end the aborted
                        // sample at once.
                        m_SystemDevice.DelayTermination = false;
                    }
                    SetSampleRunningState(false);
                    m_StateMachine.ResetStartRunFlags();
                    if (m_CmdsInProcessList != null)
                    {
                        m_CmdsInProcessList.Clear();
                    }
                    OnStop(null);
                    break;
                case Broadcast.DownloadTimeProgram:
                case Broadcast.Inject:
                    if (m_Driver != null)
                    {
                        m_Driver.DumpWithTime("OnBroadcast Inject has released lock for setting up");
                        if (m_WhSyncWithWorker.EnterCriticalSection(OneSecSleepTime))
                        {
                            // With a sampler, or outside demo mode, the method is started on
                            // inject and the flag stops PreUploadStart from starting it again. In
                            // demo mode without a sampler the start is left to PreUploadStart.
                            if (m_Injector != null || m_Driver.IsDemoModeActive() == false)
                            {
                                m_Driver.ExecuteBlockingCall(new AcquityRequest(Cmd.Run,
                                                                                new[]
                                                                                    {
                                                                                        m_CurrentlyExecutedMethod,
                                                                                        m_RunInjectInformation
                                                                                    },
                                                                                new AcquityCallBack(
                                                                                    OnStartRunCallback), true));
                                m_InjectHasBeenDoneOnBroadCastInject = true;
                                m_WhSyncWithWorker.ExitCriticalSection();
                                break;
                            }
                            m_WhSyncWithWorker.ExitCriticalSection();
                        }
                        // Reaching here with a sampler outside demo mode means either the worker
                        // lock was not obtained within one second or the start was not sent, so
                        // the sample is aborted.
                        if (m_Driver.IsDemoModeActive() == false && m_Injector != null)
                        {
                            m_SystemDevice.AuditMessage(AuditLevel.Abort, Properties.Resources.ERR_MethodDownload);
                        }
                    }

                    break;
                case Broadcast.EndOfRun:
                    //end of run could be sent as stop operation before timeProgram or stop operation instead time program
                    //but before resume 
                    if (m_Driver != null)
                    {
                        m_Driver.StopDemoMode();
                    }
                    // End of run may arrive before or instead of the time program. The running
                    // flag and start-run flags are cleared so the next run starts clean.
                    SetSampleRunningState(false);
                    m_StateMachine.ResetStartRunFlags();
                    break;
                case Broadcast.Preflight:
                    if (m_SystemDevice != null)
                    {
                        // Delay termination is armed with the WaitForSampleEnd timeout before the
                        // sample starts.
                        SetDelayTermination();
                    }
                    //sample is running -> broadcast is last step to be performed before run
                    SetSampleRunningState(true);
                    break;
            }
        }

        /// <summary>
        /// set member to inform worker thread that sample is running so that error dialog could be raised
        /// </summary>
        /// <param name="isRunning">state to be set</param>
        private void SetSampleRunningState(bool isRunning)
        {
            if (m_WhUpdateProperties.EnterCriticalSection(Defines.STenSecTimeOut))
            {
                m_SampleIsRunning = isRunning;
                m_WhUpdateProperties.ExitCriticalSection();
            }
        }

        /// <summary>
        /// event handler for TransferPreflightToRun 
        /// </summary>
        /// <param name="args">preflight event args</param>
        private void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            // Ready is dropped for the whole transfer and set again at the end. The manual path
            // sets it immediately. The early return on a disconnected driver leaves it at 0.
            SetReadyProperty(false);
            if (m_Driver == null || m_Driver.IsConnected == false)
            {
                return;
            }
            if (args == null || args.RunContext == null)
            {
                m_SystemDevice.AuditMessage(AuditLevel.Error, "Empty preflight event arguments");
                return;
            }
            if (args.RunContext.IsManual)
            {
                SetReadyProperty(true);
                return;
            }
            // m_LockTaken lets a nested call skip acquiring the worker lock it already holds.
            // Otherwise the worker lock is held for the whole run setup, so broadcasts and
            // callbacks that use it wait until the setup is done. If the lock is not obtained
            // within ten seconds, the run is aborted.
            if (!m_LockTaken && !m_WhSyncWithWorker.EnterCriticalSection(Defines.STenSecTimeOut))
            {
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Abort, Properties.Resources.ERR_SetRunInformation);
                }
                return;
            }

            // Start-run flags and one-shot inject state are cleared before setup, so a previous
            // run's detection cannot trigger an inject response for this one.
            m_StateMachine.ResetStartRunFlags();
            m_NextSampleForOverlapping = null;
            m_LockTaken = true;
            m_InjectHasBeenDoneOnBroadCastInject = false;
            try
            {
                if (args.RunContext.IsPowerFailure || args.RunContext.IsEmergency)
                {
                    HandleEmergencyPowerFailure();
                }
                else if (args.RunContext.IsSample)
                {
                    //check if system is in a state that lets start method succeed (status changes with start run)
                    AcquitySystemState state = GetSystemState();
                    // Start is refused while the system is in Error or already acquiring, because
                    // the start method would not succeed there.
                    if (state == AcquitySystemState.Error || state == AcquitySystemState.Acquiring)
                    {
                        if (m_SystemDevice != null)
                        {
                            m_SystemDevice.AuditMessage(AuditLevel.Abort, Properties.Resources.Err_SystemNotIdle);
                        }
                    }
                    else
                    {
                        if (m_Injector == null)
                        {
                            //if no injector is connected then detector mode is assumed (there is no sample manager, so Talrelor can't run sample runs)
                            HandleDetectorModeOnly(args);
                        }
                        else
                        {
                            // An empty inject information string means the sampler could not build
                            // it. The sample is aborted and no method is set up.
                            m_RunInjectInformation = m_Injector.CreateInjectInformation(args.RunContext);
                            if (string.IsNullOrEmpty(m_RunInjectInformation) == false)
                            {
                                AcquityRunContextInfo rcInfoCurrSample;
                                if (args.RunContext.CustomData != null)
                                {
                                    AcquityRunContextInfo rc = args.RunContext.CustomData as AcquityRunContextInfo;
                                    if (rc != null)
                                    {
                                        m_CurrentlyExecutedMethod = rc.ConvertedMethodXml;
                                        rcInfoCurrSample = rc;
                                        bool? overlap = null;
                                        if (m_Injector != null)
                                        {
                                            overlap = m_Injector.CheckSampleOverlapped(rc.TalrelorMethodDoc);
                                        }
                                        if (m_Driver != null)
                                        {
                                            if (overlap.HasValue == false)
                                            {
                                                m_Driver.DumpWithTime("Overlapping: CheckSampleOverlapped returned null");
                                            }
                                            else
                                            {
                                                m_Driver.DumpWithTime("Overlapping: overlapped flag set to {0}",
                                                                      overlap);
                                            }
                                        }
                                        if ((overlap.HasValue == true && overlap.Value == true))
                                        {
                                            HandleOverlappedMode(ref rcInfoCurrSample);
                                        }
                                        else
                                        {
                                            m_NextSampleForOverlapping = null;
                                            m_PreviousSampleWasOverlapping = false;
                                            SetupAndPrintMethod();
                                        }
                                    }
                                    else
                                    {
                                        if (m_SystemDevice != null)
                                        {
                                            m_SystemDevice.AuditMessage(AuditLevel.Abort, Resources.ERR_GetMethodFromPgm);
                                        }
                                    }
                                }
                                else
                                {
                                    //in demo mode run context info might be null
                                    if (m_SystemDevice != null && m_Driver.IsDemoModeActive())
                                    {
                                        args.RunContext.CustomData = new AcquityRunContextInfo(args.RunContext);
                                        SetupAndPrintMethod();
                                    }
                                    else
                                    {
                                        if (m_SystemDevice != null)
                                        {
                                            m_SystemDevice.AuditMessage(AuditLevel.Abort, Resources.ERR_GetMethodFromPgm);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //no exception case. error has already been reported at this place
                                if (m_SystemDevice != null)
                                {
                                    m_SystemDevice.AbortSample(Properties.Resources.ERR_StartRun);
                                }
                            }
                        }
                        // Pump check, active channels and forwarding run for every sample that
                        // passed the state check. This includes samples whose method setup failed
                        // above.
                        CheckSystemPumpsOn();
                        StoreActiveChannelsInPreflightArgs(ref args);
                        if (m_SystemOnTfPfToRun != null)
                        {
                            m_SystemOnTfPfToRun(args);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (m_Driver != null)
                {
                    m_Driver.DumpWithTime("AcquitySystem Exp in OnTransferPfToRun: {0} \n {1}", ex.Message, ex.StackTrace);
                }
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Abort,
                                                Properties.Resources.ERR_StartRun + "  " + ex.Message);
                }
            }
            // Lock release and ready are reached on every path after the lock is taken, because
            // exceptions in the setup are caught above and reported as an abort.
            m_LockTaken = false;
            m_WhSyncWithWorker.ExitCriticalSection();
            SetReadyProperty(true);
        }

        /// <summary>
        /// store active channels as returned from driver in preflight event args. This functionality is used by Chromatography Data System component to copy data
        /// from workstation storage to central storage.
        /// </summary>
        /// <param name="args">preflight event args.</param>
        private void StoreActiveChannelsInPreflightArgs(ref PreflightEventArgs args)
        {
            if (args != null && args.RunContext != null && args.RunContext.CustomData != null)
            {
                AcquityRunContextInfo rcInfo = args.RunContext.CustomData as AcquityRunContextInfo;
                // Active channels are only queried outside demo mode. A failed query is logged but
                // does not stop the run.
                if (rcInfo != null && m_Driver != null && m_Driver.IsDemoModeActive() == false)
                {
                    CmdResponse resp = m_Driver.DirectExecutionOfCommand(Cmd.GetChannels, rcInfo.ConvertedMethodXml);
                    if (resp != null && resp.Success)
                    {
                        rcInfo.ActiveChannelsXml = resp.GetValueOfTypeFromObjectArr<string>();
                        args.RunContext.CustomData = rcInfo;
                        m_Driver.DumpWithTime("ActiveChannel result: {0}" + rcInfo.ActiveChannelsXml);
                    }
                    else
                    {
                        m_Driver.DumpWithTime("Active channel result is invalid (isEmpty: {0}): for method {1}:", false,
                                                rcInfo.ConvertedMethodXml);
                        if (m_SystemDevice != null)
                        {
                            m_SystemDevice.AuditMessage(AuditLevel.Service, Resources.ERR_GetActiveChannels);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// check state of configured pump motors. this check is done for pre exec and ready checks
        /// </summary>
        private void CheckSystemPumpsOn()
        {
            if (m_PumpMotorsOnOff != null)
            {
                if (m_SystemDevice != null)
                {
                    if (m_PumpMotorsOnOff.Value != null && m_PumpMotorsOnOff.Value.HasValue)
                    {
                        // Only a pump switch explicitly set to 0 aborts. A missing value passes.
                        if (m_PumpMotorsOnOff.Value.Value == 0)
                        {
                            m_SystemDevice.AuditMessage(AuditLevel.Abort, Resources.ERR_MotorIsOff);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// do handling needed to start system in non sample run mode.
        /// </summary>
        /// <param name="args">event arguments from preflight</param>
        private void HandleDetectorModeOnly(PreflightEventArgs args)
        {
            // Without a sampler there is nothing to inject, so run information is built from the
            // program's run time only.
            CreateRuntimeInfoForDetectorModeOnly(args.RunContext.ProgramTime.Minutes);
            if (args.RunContext.CustomData != null)
            {
                AcquityRunContextInfo rcInfo = args.RunContext.CustomData as AcquityRunContextInfo;
                if (rcInfo != null)
                {
                    m_CurrentlyExecutedMethod = rcInfo.ConvertedMethodXml;
                    m_PreviousSampleWasOverlapping = false;
                    SetupAndPrintMethod();
                }
            }
            else
            {
                if (m_Driver != null)
                {
                    if (m_SystemDevice != null && m_Driver.IsDemoModeActive() == false)
                    {
                        m_SystemDevice.AuditMessage(AuditLevel.Abort, Resources.ERR_GetMethodFromPgm);
                    }
                    else
                    {
                        if (m_Driver.IsDemoModeActive())
                        {
                            args.RunContext.CustomData = new AcquityRunContextInfo(args.RunContext);
                            SetupAndPrintMethod();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// handle setup of overlapped mode run
        /// </summary>
        /// <param name="rcInfoCurrSample">current sample info</param>
        private void HandleOverlappedMode(ref AcquityRunContextInfo rcInfoCurrSample)
        {
            //get preflight reference in thread safe way
            ISequencePreflight seqPref = null;
            if (m_WhProtectSeq.EnterCriticalSection(Defines.SInfiniteTimeOut))
            {
                seqPref = m_SeqPref;
                m_WhProtectSeq.ExitCriticalSection();
            }
            if (seqPref != null)
            {
                // Overlap needs a following entry in the sequence. With RunningIndex 3 and 5
                // entries, entry 4 is the candidate; with RunningIndex 4 it falls to the
                // last-sample branch below.
                if (seqPref.Entries.Count > seqPref.RunningIndex + 1)
                {
                    IBatchEntryPreflight nextRcInfo = seqPref.Entries[seqPref.RunningIndex + 1];
                    if (nextRcInfo != null)
                    {
                        AcquityRunContextInfo rcInfoNextSample = new AcquityRunContextInfo(nextRcInfo.RunContext);
                        bool isBlock = false;

                        //could be done more effisivly in customData but this element is readonly...
                        if (nextRcInfo.RunContext != null && nextRcInfo.RunContext == seqPref.Entries[seqPref.RunningIndex].RunContext)
                        {
                            //second item of block is found
                            isBlock = true;
                        }
                        if (isBlock == false)
                        {
                            //method validation check. Overlapped requires blocks. Check is only done with overlap since block overlaps should be rare
                            string err;
                            // Outside a block, the next sample's method must be readable and equal
                            // to the current one; otherwise it cannot be prepared. A read error
                            // only warns, and the sample runs without overlap.
                            rcInfoNextSample.GetMethodFromBlobData(Defines.SStr3RdPartyDataKey, out err);
                            if (string.IsNullOrEmpty(err) == false)
                            {
                                m_SystemDevice.AuditMessage(AuditLevel.Warning,
                                                            Resources.Warning_GetMethodForNextSample);
                            }
                            else
                            {
                                isBlock = AreMethodsEqual(rcInfoCurrSample, rcInfoNextSample);
                            }
                        }
                        if (isBlock)
                        {
                            if (m_Driver != null)
                            {
                                m_Driver.DumpWithTime("Overlapping: executing samples in overlap mode. Last sample was overlapped? {0}",
                                                      m_PreviousSampleWasOverlapping);
                            }
                            //all samples of the run could be executed without reconfiguration. Since chromeleon does download method always a printmethod could be enough.
                            if (m_PreviousSampleWasOverlapping == false)
                            {
                                SetupAndPrintMethod();
                            }
                            else
                            {
                                if (m_Driver != null)
                                {
                                    PrintMethodToAuditTrail(m_Driver.DirectExecutionOfCommand(Cmd.PrintMethod,
                                                                                              m_CurrentlyExecutedMethod));
                                }
                            }
                            // Next-sample data is taken from m_SeqPref directly, while the null
                            // check above was on the copy made under the lock.
                            m_NextSampleForOverlapping = m_SeqPref.Samples[m_SeqPref.RunningIndex + 1];
                            UpdateNextSampleRunInfos();
                            if (m_SystemDevice != null)
                            {
                                m_SystemDevice.AuditMessage(AuditLevel.Normal, string.Format(
                                            CultureInfo.CurrentCulture,
                                            Resources.INF_PreparingNextSample,
                                            m_NextSampleForOverlapping.Number,
                                            m_NextSampleForOverlapping.Name, m_NextSampleForOverlapping.Position));
                            }
                            CreateInjectInfoForOverlappedMode();
                            // Tells the framework that the entry after the running one is already
                            // being prepared.
                            m_SeqPref.LastPreparingIndex = m_SeqPref.RunningIndex + 1;
                            m_PreviousSampleWasOverlapping = true;
                        }
                        else
                        {
                            m_NextSampleForOverlapping = null;
                            m_PreviousSampleWasOverlapping = false;
                            SetupAndPrintMethod();
                            if (m_SystemDevice != null)
                            {
                                string nextSampleName = m_SeqPref.Samples.Count > (m_SeqPref.RunningIndex + 1) ?
                                                                                        m_SeqPref.Samples[m_SeqPref.RunningIndex + 1].Name
                                                                                      : Resources.HID_UnknownText;  
                                m_SystemDevice.AuditMessage(AuditLevel.Normal, string.Format(
                                                    CultureInfo.CurrentCulture,
                                                    Resources.INF_SampleIsNotPrepared, nextSampleName));
                            }
                        }
                    }
                }
                else
                {
                    // Last entry of the sequence: a single sample, or one not preceded by an
                    // overlapped sample, gets a full setup. After an overlapped predecessor, the
                    // method is already in place and only printed.
                    if (seqPref.RunningIndex == 0 || m_PreviousSampleWasOverlapping == false)
                    {
                        //handle single sample or last sample in batch
                        m_NextSampleForOverlapping = null;
                        m_PreviousSampleWasOverlapping = false;
                        SetupAndPrintMethod();
                    }
                    else
                    {
                        if (m_Driver != null)
                        {
                            PrintMethodToAuditTrail(m_Driver.DirectExecutionOfCommand(Cmd.PrintMethod,
                                                                                      m_CurrentlyExecutedMethod));
                        }
                    }
                }
            }
            else
            {
                if (m_Driver != null)
                {
                    m_Driver.DumpWithTime("Overlapping: Failed to get lock for sequence preflight update.");
                }
                // Without a sequence reference no next sample is known, so the run falls back to a
                // normal, non-overlapped setup.
                m_NextSampleForOverlapping = null;
                m_PreviousSampleWasOverlapping = false;
                SetupAndPrintMethod();
            }
        }

        /// <summary>
        /// handle case for emergency/power fail state
        /// </summary>
        private void HandleEmergencyPowerFailure()
        {
            m_PreviousSampleWasOverlapping = false;
            // A minimal method document is used for emergency and power-failure runs instead of a
            // method from the sample.
            m_CurrentlyExecutedMethod = "<Method/>";
            m_NextSampleForOverlapping = null;
        }

        /// <summary>
        /// sample event handler for multi Inector check functionality for GLP system assesment
        /// </summary>
        /// <param name="args">sample event args</param>
        private void OnBatchPreflightSample(SamplePreflightEventArgs args)
        {
            if (m_SystemOnBatchPfSample != null)
            {
                m_SystemOnBatchPfSample(args);
            }
        }

        /// <summary>
        /// check if program steps contain an injection
        /// </summary>
        /// <param name="steps">program steps</param>
        /// <returns>true if program contains an inject broadcast</returns>
        private bool ContainsInject(IProgramSteps steps)
        {
            foreach (IProgramStep programStep in steps)
            {
                IBroadcastStep broadcastStep = programStep as IBroadcastStep;
                if (broadcastStep != null && broadcastStep.Broadcast == Broadcast.Inject)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region private helper methods

        /// <summary>
        /// release wait handles
        /// </summary>
        private void ReleaseWaitHandles()
        {
            if (m_WhSyncWithWorker != null)
            {
                m_WhSyncWithWorker.Close();
                m_WhSyncWithWorker = null;
            }
            if (m_WhProtectSeq != null)
            {
                m_WhProtectSeq.Close();
                m_WhProtectSeq = null;
            }
            if (m_WhUpdateProperties != null)
            {
                m_WhUpdateProperties.Close();
                m_WhUpdateProperties = null;
            }
        }

        /// <summary>
        /// run default setup and method print
        /// </summary>
        private void SetupAndPrintMethod()
        {
            if (m_Driver == null)
            {
                return;
            }
            CmdResponse resp = m_Driver.DirectExecutionOfCommand(Cmd.SetupMethod, m_CurrentlyExecutedMethod);
            if (resp != null && resp.Success)
            {
                m_Driver.DumpWithTime("SetupMethod was successful");
                PrintMethodToAuditTrail(m_Driver.DirectExecutionOfCommand(Cmd.PrintMethod, m_CurrentlyExecutedMethod));
            }
            else
            {
                // Only an explicit failure is reported, as an abort outside demo mode and as a
                // plain message in demo mode. A null response is silently ignored.
                if (resp != null && resp.Failed)
                {
                    //error dialog is only raised in setup method seperat because under normal conditions
                    //setup run could fail because a method has already been configured.
                    if (m_Driver.IsDemoModeActive())
                    {
                        m_SystemDevice.AuditMessage(AuditLevel.Normal, resp.ErrMessage);
                    }
                    else
                    {
                        m_SystemDevice.AuditMessage(AuditLevel.Abort, resp.ErrMessage);
                    }
                }
            }
        }

        /// <summary>
        /// print method in the audit trail
        /// </summary>
        /// <param name="resp">method string</param>
        private void PrintMethodToAuditTrail(CmdResponse resp)
        {
            if (resp != null && resp.Success)
            {
                string methodText = resp.GetValueOfTypeFromObjectArr<string>();
                if (string.IsNullOrEmpty(methodText) == false && m_SystemDevice != null)
                {
                    // The printout is split on the method's line delimiter and trailing line feeds
                    // and carriage returns are trimmed, so each audit line holds one method line.
                    string[] lines = methodText.Split(Defines.SAcquityFormattedMethodNewLineDelm);
                    m_SystemDevice.AuditMessage(AuditLevel.Normal, Resources.INF_AcquityMethodPrintOut);
                    string curLine;
                    foreach (string line in lines)
                    {
                        curLine = line.TrimEnd(Defines.SLineFeedCarriageReturn);
                        m_SystemDevice.AuditMessage(AuditLevel.Message, curLine);
                    }
                }
            }
        }

        /// <summary>
        /// create inject information for overlapped mode
        /// </summary>
        private void CreateInjectInfoForOverlappedMode()
        {
            string nextPosition = null;
            if (m_NextPosition.HasValue)
            {
                // An integer position unknown to the sampler mapping falls back to the sample's
                // own position text.
                nextPosition = m_Injector.GetPositionForIntValue(m_NextPosition.Value);
                //if driver does not know for this vial position (sample manager defined position), then its sample position could be tried
                if (string.IsNullOrEmpty(nextPosition))
                {
                    nextPosition = m_NextSampleForOverlapping.Position;
                }                
            }
            double volume = m_NextSampleForOverlapping.InjectVolume;
            if (m_NextVolume.HasValue)
            {
                volume = m_NextVolume.Value;
            }
            m_RunInjectInformation = m_Injector.AttachNextInjectionInformation(m_RunInjectInformation,
                                                                                        nextPosition,
                                                                                        volume, m_NextSampleForOverlapping.RunContext.ProgramTime.Minutes);
            // The next-sample values are cleared after being attached, so they apply to exactly
            // one injection and cannot leak into a later non-overlapped run.
            m_NextSampleForOverlapping = null;
            m_NextVolume = null;
            m_NextPosition = null;
        }

        /// <summary>
        /// compare two methods
        /// </summary>
        /// <param name="currRcInfo">method of first sample</param>
        /// <param name="nextRcInfo">method of second sample</param>
        /// <returns>true if methods are equal else false</returns>
        private bool AreMethodsEqual(AcquityRunContextInfo currRcInfo, AcquityRunContextInfo nextRcInfo)
        {
            if (currRcInfo == null || nextRcInfo == null)
            {
                return false;
            }

            // Empty methods never compare equal, so samples without a converted method are never
            // joined for overlap. The comparison ignores case.
            string methodNext = currRcInfo.ConvertedMethodXml;
            string methodNow = nextRcInfo.ConvertedMethodXml;
            if (string.IsNullOrEmpty(methodNext) || string.IsNullOrEmpty(methodNow))
            {
                return false;
            }

            return string.Compare(methodNext, methodNow, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// check program of next sample for inject parameters. This is necessary if both neighbour samples 
        /// are from different sample lists.
        /// This function is called only if neighbour samples have the same method. A case not detect-able in preflight event
        /// </summary>
        private void UpdateNextSampleRunInfos()
        {
            if (m_Injector != null && m_NextSampleForOverlapping != null)
            {
                // Position and volume from the next sample's program take precedence over the
                // sample list values. The sample list values are used only when the program has
                // none.
                m_NextPosition = m_Injector.GetInjectPositionFromPgm(m_NextSampleForOverlapping.RunContext) ??
                                 m_Injector.GetPositionFromString(m_NextSampleForOverlapping.Position);
                m_NextVolume = m_Injector.GetInjectVolumeFromPgm(m_NextSampleForOverlapping.RunContext) ??
                               m_NextSampleForOverlapping.InjectVolume;
            }
        }



        /// <summary>
        /// send configuration information to all devices
        /// </summary>
        private void InitDevices()
        {
            if (m_Driver != null)
            {
                if (m_AcquityDevices != null)
                {
                    CmdResponse resp = m_Driver.DirectExecutionOfCommand(Cmd.GetConfiguration);
                    if (resp.Success)
                    {
                        XmlNode rootConfigXml =
                            m_XmlHelper.CreateDocument(resp.GetValueOfTypeFromObjectArr<string>());
                        if (rootConfigXml != null)
                        {
                            foreach (AcquityBaseDevice device in m_AcquityDevices)
                            {
                                device.InitStandardProperties(rootConfigXml);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Issues an error message box in chromeleon if an manual commands is executed on a running sample
        /// </summary>
        /// <param name="info">command specfic informational object</param>
        /// <returns>true if command was refused (issued an error)</returns>
        private bool IssueErrorOnRunningSample(AcquityRunContextInfo info)
        {
            if (IsSampleRunning())
            {
                if ((info == null || !info.IsErrorSzenario))
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Error,
                                                Resources.Err_ManualExecutionNotAllowedDuringRun);
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// check if a connected sampler is connected
        /// </summary>
        /// <returns>reference to connected injector</returns>
        private AcquitySamplerDevice GetInjector()
        {
            if (m_AcquityDevices == null || m_AcquityDevices.Count == 0)
            {
                return null;
            }
            List<AcquityBaseDevice> injector;
            try
            {
                injector =
                    m_AcquityDevices.FindAll(delegate(AcquityBaseDevice elem) { return (elem is AcquitySamplerDevice); });
            }
            catch (Exception)
            {
                injector = null;
            }
            if (injector == null)
            {
                return null;
            }
            // With several samplers the first one is used. CreateSamplers refuses that case, so
            // normally there is at most one.
            if (injector.Count == 1)
            {
                return injector[0] as AcquitySamplerDevice;
            }
            if (injector.Count == 0)
            {
                return null;
            }
            if (injector.Count > 1)
            {
                return injector[0] as AcquitySamplerDevice;
            }
            return null;
        }

        /// <summary>
        /// log all properties to audit trail
        /// </summary>
        private void LogPropertiesToAuditTrail()
        {
            if (m_AcquityDevices != null)
            {
                foreach (AcquityBaseDevice device in m_AcquityDevices)
                {
                    device.LogPropertiesToAuditTrail();
                }
            }
        }
       
        /// <summary>
        /// create run time information xml for detector mode only
        /// </summary>
        /// <param name="runTime">run time as double in minutes</param>
        private void CreateRuntimeInfoForDetectorModeOnly(double runTime)
        {
            // Builds the run information for a run without injection. It uses a volume of -1.0,
            // location 0 and the program time in minutes, formatted with the invariant culture so
            // the decimal separator is always a point (12.5, not 12,5). On failure the field stays
            // null and the run is aborted.
            m_RunInjectInformation = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement(Defines.SRunInformation);
                doc.AppendChild(root);
                XmlElement injection = doc.CreateElement(Defines.SInjection);
                root.AppendChild(injection);
                //all value are set to negative values to fulfill .Net requirement
                XmlElement volumeXml = doc.CreateElement(Defines.SVolume);
                volumeXml.InnerXml = "-1.0";
                injection.AppendChild(volumeXml);
                XmlElement locationXml = doc.CreateElement(Defines.SLocation);
                locationXml.InnerXml = "0";
                injection.AppendChild(locationXml);

                XmlElement runTimeXml = doc.CreateElement(Defines.SRunTime);
                runTimeXml.InnerXml = runTime.ToString(Defines.SDoubleFormat, CultureInfo.InvariantCulture);
                injection.AppendChild(runTimeXml);

                root.AppendChild(injection);

                doc.AppendChild(root);
                m_RunInjectInformation = doc.OuterXml;
            }
            catch (Exception ex)
            {
                m_SystemDevice.AuditMessage(AuditLevel.Abort,
                                            string.Format(CultureInfo.CurrentCulture,
                                                          Resources.Err_FailedToCreateRunInfo,
                                                          ex.Message + Environment.NewLine + ex.StackTrace));
            }
        }

        /// <summary>
        /// create the chromeleon system device with its properties, commands and event handlers
        /// </summary>
        /// <param name="name">name of the system device</param>
        /// <param name="cfg">current configuration</param>
        private void CreateSystemDevice(string name, Configuration cfg)
        {
            m_SystemName = name;
            m_SystemDevice = Ddk.CreateDevice(m_SystemName, Resources.HID_AcqDevice);
            m_SystemDevice.OnSequenceStart += OnSequenceStart;
            m_SystemDevice.OnSequenceChange += OnSequenceChange;
            m_SystemDevice.OnSequenceEnd += OnSequenceEnd;
            m_SystemDevice.OnPreflightBroadcast += OnPreflightBroadcast;
            m_SystemDevice.OnBroadcast += OnBroadcast;
            m_SystemDevice.OnTransferPreflightToRun += OnTransferPreflightToRun;
            m_SystemDevice.OnBatchPreflightBegin += OnBatchPreflightBegin;
            m_SystemDevice.OnBatchPreflightEnd += OnBatchPreflightEnd;
            m_SystemDevice.OnPreflightEnd += OnPreflightEnd;
            m_SystemDevice.OnBatchPreflightSample += OnBatchPreflightSample;
            // Ready is 0 from creation until OnConnect sets it.
            m_SystemDevice.ImmediateNotReady = true;
            CreateReadyProperty();
            CreateSimulationModeActiveProperty();
            CreateSystemStateProperty();
            CreateConnectInfoProperty();
            CreateTimeoutProperty();
            CreateCommands();
            CreateSystemDevicesProperties(cfg);
            Request3DLicense(cfg);
        }

        /// <summary>
        /// create all acquity coomands
        /// </summary>
        private void CreateCommands()
        {
            if (m_SystemDevice == null)
            {
                return;
            }

            m_StopRun = m_SystemDevice.CreateCommand("Stop", Resources.HID_Stop);
            m_StopRun.AuditLevel = AuditLevel.Message;
            m_StopRun.OnCommand += OnStop;

            m_Reset = m_SystemDevice.CreateStandardCommand(StandardCommandID.Reset);
            m_Reset.OnCommand += OnReset;
            m_Reset.OnPreflightCommand += OnResetPreflightCommand;
        }
                
        /// <summary>
        /// create ready property
        /// </summary>
        private void CreateReadyProperty()
        {
            ITypeInt readyType = m_Ddk.CreateInt(0, 1);
            readyType.AddNamedValue(Defines.SStrNotReady, 0);
            readyType.AddNamedValue(Defines.SStrReady, 1);
            m_ReadyProperty = m_SystemDevice.CreateStandardProperty(StandardPropertyID.Ready, readyType);
            m_ReadyProperty.Update(0);
            m_ReadyProperty.AuditLevel = AuditLevel.Advanced;
            m_ReadyProperty.HelpText = Resources.HID_Ready;
        }

        /// <summary>
        /// create simulation mode property
        /// </summary>
        private void CreateSimulationModeActiveProperty()
        {
            ITypeInt demoModeIsActiveType = m_Ddk.CreateInt(0, 1);
            demoModeIsActiveType.AddNamedValue(Defines.SStrOff, 0);
            demoModeIsActiveType.AddNamedValue(Defines.SStrOn, 1);
            m_DemoModeActiveProperty = m_SystemDevice.CreateProperty("SimulationMode", Resources.HID_DemoMode,
                                                                       demoModeIsActiveType);
            m_DemoModeActiveProperty.Update(0);
            m_DemoModeActiveProperty.Writeable = false;
            m_DemoModeActiveProperty.AuditLevel = AuditLevel.Expert;
        }

        /// <summary>
        /// create witautime outforsample property
        /// </summary>
        private void CreateTimeoutProperty()
        {
            // Range 1..1000000 in hundredths of a second, so the longest wait is 10000 s (about 2
            // h 47 min). The default is that maximum.
            ITypeInt timeoutForSampleEnd = m_Ddk.CreateInt(1, 1000000);
            timeoutForSampleEnd.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.Hundredth_Second);
            m_WaitForSampleEndProperty = m_SystemDevice.CreateProperty("WaitForSampleEnd", Resources.HID_WaitForSampleEnd, timeoutForSampleEnd);
            m_WaitForSampleEndProperty.AuditLevel = AuditLevel.Service;
            m_WaitForSampleEndProperty.Writeable = true;
            m_WaitForSampleEndProperty.Update(1000000);
            m_WaitForSampleEndProperty.OnSetProperty += OnWaitForSampleTimeout;
        }

        /// <summary>
        /// request 3d license in case of configVersion is at least v3.2 and channel is detector with 3dData
        /// </summary>
        /// <param name="cfg">configuration object.</param>
        private void Request3DLicense(Configuration cfg)
        {
            if (cfg != null && cfg.Driver != null
                && cfg.Driver.ConfigVersion >= 3.2
                && m_SystemDevice != null)
            {
                if (cfg.Driver.Request3DLicense)
                {
                    m_SystemDevice.RegisterLicenseFeature(LicenseFeature.Chrom3D);
                }
            }
        }

        /// <summary>
        /// create system state property
        /// </summary>
        private void CreateSystemStateProperty()
        {
            ITypeString systemStateType = m_Ddk.CreateString(35);
            m_StatusProperty = m_SystemDevice.CreateProperty("SystemState", Resources.HID_State, systemStateType);
            m_StatusProperty.AuditLevel = AuditLevel.Message;
        }

        /// <summary>
        /// create systemdevice properties related with subDevices.
        /// </summary>
        /// <param name="cfg">current configuration.</param>
        private void CreateSystemDevicesProperties(Configuration cfg)
        {
            if (m_Ddk != null && m_SystemDevice != null)
            {
                ITypeInt onOffState = m_Ddk.CreateInt(0, 1);
                onOffState.AddNamedValue(Defines.SStrOff, 0);
                onOffState.AddNamedValue(Defines.SStrOn, 1);
                //create motor system state property only if pump exists
                if (cfg != null && cfg.Driver != null && cfg.Driver.DeviceConfigs != null &&
                    cfg.Driver.DeviceConfigs.Count > 0)
                {
                    List<DeviceConfig> pumpConfigs = GetConfigsOfType<DeviceConfig>(AcquityDeviceType.Pump,
                                                                                    cfg.Driver.DeviceConfigs);
                    if (pumpConfigs != null && pumpConfigs.Count > 0)
                    {
                        m_PumpMotorsOnOff = m_SystemDevice.CreateProperty("SwitchPumpMotors",
                                                                          Resources.HID_EnableFlow, onOffState);
                        m_PumpMotorsOnOff.Writeable = true;
                        m_PumpMotorsOnOff.AuditLevel = AuditLevel.Message;
                        m_PumpMotorsOnOff.Update(1);
                        m_PumpMotorsOnOff.OnSetProperty += OnSwitchMotor;
                    }

                    //create detector lamp system state property only if detector exists
                    List<DeviceConfig> detectorConfigs = GetConfigsOfType<DeviceConfig>(
                        AcquityDeviceType.Detector,
                        cfg.Driver.DeviceConfigs);
                    if (detectorConfigs != null && detectorConfigs.Count > 0)
                    {
                        m_DetectorLampsOnOff = m_SystemDevice.CreateProperty("SwitchDetectorLamps",
                                                                             Resources.HID_LampSwitch, onOffState);
                        m_DetectorLampsOnOff.Writeable = true;
                        m_DetectorLampsOnOff.AuditLevel = AuditLevel.Message;
                        m_DetectorLampsOnOff.Update(1);
                        m_DetectorLampsOnOff.OnSetProperty += OnSwitchLamp;
                        m_DetectorLampsOnOff.OnPreflightSetProperty += OnPreflightSetProperty;
                    }
                }
            }
        }

        /// <summary>
        /// add connect info property for acquity hardware connection
        /// </summary>
        private void CreateConnectInfoProperty()
        {
            ITypeString connectInfoType = m_Ddk.CreateString(2000);
            m_ConnectInfoProperty = m_SystemDevice.CreateProperty("ConnectInfo", Resources.HID_ConnectInfo, connectInfoType);
            m_ConnectInfoProperty.AuditLevel = AuditLevel.Service;
        }

        /// <summary>
        /// get all configurations of the given device type
        /// </summary>
        /// <typeparam name="T">configuration type</typeparam>
        /// <param name="type">device type</param>
        /// <param name="source">all device configurations</param>
        /// <returns>list of configurations or null</returns>
        private List<T> GetConfigsOfType<T>(AcquityDeviceType type, List<DeviceConfig> source) where T : DeviceConfig
        {
            if (source == null || source.Count == 0)
            {
                return null;
            }
            try
            {
                // The cast with "as" yields null entries for configurations that are not of type
                // T. A failure in the search returns null, which callers treat like no
                // configuration.
                List<DeviceConfig> configs = source.FindAll(elem => elem.DeviceType == type);
                return configs.ConvertAll(elem => elem as T);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// reset properties of all devices
        /// </summary>
        private void ResetDevices()
        {
            if (m_AcquityDevices != null && m_AcquityDevices.Count > 0)
            {
                foreach (AcquityBaseDevice device in m_AcquityDevices)
                {
                    device.ResetProperties();
                }
            }
        }

        /// <summary>
        /// set ready property
        /// </summary>
        /// <param name="ready">true for ready else false</param>
        private void SetReadyProperty(bool ready)
        {
            // Ready is left unchanged if the property lock is not obtained within ten seconds.
            if (m_ReadyProperty != null && m_WhUpdateProperties.EnterCriticalSection(Defines.STenSecTimeOut))
            {
                m_ReadyProperty.Update(ready ? 1 : 0);
                m_WhUpdateProperties.ExitCriticalSection();
            }
        }

        /// <summary>
        /// store system state and update status property
        /// </summary>
        /// <param name="state">new system state</param>
        private void SetSystemState(AcquitySystemState state)
        {
            if (m_WhUpdateProperties.EnterCriticalSection(Defines.S500MsTimeOut))
            {
                m_SystemDeviceState = state;
                if (m_StatusProperty != null)
                {
                    // The state is written as its invariant name, which OnUpdateSystemStatus later
                    // compares against the same text.
                    m_StatusProperty.Update(string.Format(CultureInfo.InvariantCulture, "{0}", state));
                    m_StatusProperty.LogValue();
                }
                m_WhUpdateProperties.ExitCriticalSection();
            }
        }

        /// <summary>
        /// get value of status property
        /// </summary>
        /// <returns>status text</returns>
        private string GetStatusProperty()
        {
            if (m_StatusProperty == null)
            {
                return string.Empty;
            }
            string status = string.Empty;
            if (m_WhUpdateProperties.EnterCriticalSection(Defines.S500MsTimeOut))
            {
                status = m_StatusProperty.Value;
                m_WhUpdateProperties.ExitCriticalSection();
            }
            return status;
        }

        /// <summary>
        /// reset all internal members
        /// </summary>
        private void ResetInternalState()
        {
            if (m_WhSyncWithWorker.EnterCriticalSection(Defines.SOneSecTimeOut))
            {
                if (m_WaitForErrMsgTimer.Enabled)
                {
                    m_WaitForErrMsgTimer.Enabled = false;
                }
                m_SystemDeviceState = AcquitySystemState.Idle;
                // Run inputs are cleared to empty strings here, and the reported-error table is
                // replaced, so all current errors are reported again after a reset or reconnect.
                m_RunInjectInformation = string.Empty;
                m_SeqPref = null;
                m_PreviousSampleWasOverlapping = false;
                m_NextSampleForOverlapping = null;
                m_CurrentlyExecutedMethod = string.Empty;
                m_ReportedErrors = new Dictionary<string, DateTime>();
                m_StateMachine.ResetHistorie();
                m_SampleIsRunning = false;
                if (m_CmdsInProcessList != null)
                {
                    m_CmdsInProcessList.Clear();
                }
                m_WhSyncWithWorker.ExitCriticalSection();
                return;
            }
            if (m_SystemDevice != null)
            {
                m_SystemDevice.AuditMessage(AuditLevel.Service, "ResetInternalState failed to get lock for resetting members");
            }
        }

        /// <summary>
        /// extract sequence name from sample moniker
        /// </summary>
        /// <param name="moniker">sample moniker</param>
        /// <returns>sequence name</returns>
        private string ExtractSequenceNameFromSampleMoniker(string moniker)
        {
            try
            {
                string[] parts = moniker.Split(Defines.SSampleMonikerPathDelm);
                // The sequence is the second-to-last part of the moniker, or the only part if
                // there is no delimiter. The extension is stripped only when the part contains the
                // sequence extension.
                string sequence = parts.Length > 1 ? parts[parts.Length - 2] : parts[0];
                if (!string.IsNullOrEmpty(sequence) && sequence.Contains(Defines.SSequenceExtension))
                {
                    return Path.GetFileNameWithoutExtension(sequence);
                }
                return sequence;
            }
            catch (ArgumentException)
            {
                // Path.GetFileNameWithoutExtension throws ArgumentException on invalid path
                // characters. The name then becomes empty instead of failing the warning.
                return string.Empty;
            }
        }

        /// <summary>
        /// get sequence part of a sample moniker
        /// </summary>
        /// <param name="sampleMoniker">sample moniker</param>
        /// <returns>sequence part or empty string</returns>
        private string SequenceFrom(string sampleMoniker)
        {
            // Returns everything before the last '/', for example "a/b.seq/7" gives "a/b.seq". A
            // moniker without '/', null or empty, is logged and yields an empty string. Two such
            // samples then compare as equal in OnBatchPreflightEnd.
            if (string.IsNullOrEmpty(sampleMoniker) || !sampleMoniker.Contains("/"))
            {
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Service, "Failed to get sequence name from sample moniker: " + sampleMoniker);
                }
                return string.Empty;
            }
            return sampleMoniker.Substring(0, sampleMoniker.LastIndexOf('/'));
        }

        /// <summary>
        /// activate delay termination with the timeout of the wait for sample end property
        /// </summary>
        private void SetDelayTermination()
        {
            if (m_SystemDevice != null && m_WaitForSampleEndProperty != null)
            {
                if (m_WaitForSampleEndProperty.Value.HasValue)
                {
                    m_SystemDevice.DelayTermination = true;
                    // The property value is used directly as the termination timeout. A value of
                    // 1000000 allows 10000 s after the run for the sample to end.
                    m_SystemDevice.TerminationTimeout = m_WaitForSampleEndProperty.Value.Value;
                }
            }
        }

        
        /// <summary>
        /// called when stop run command was clicked 
        /// </summary>
        /// <param name="args">event args</param>
        private void OnStop(CommandEventArgs args)
        {
            if (m_Driver != null)
            {
                // Stop is sent without waiting for completion. A failure is only written to the
                // driver log.
                CmdResponse resp = m_Driver.DirectExecutionOfCommandWithFireAndForget(new AcquityRequest(Cmd.Stop, true));
                m_Driver.DumpWithTime("OnStop was called");
                if (resp.Success)
                {
                    m_Driver.DumpWithTime("OnStop was successful");
                }
                else
                {
                    m_Driver.DumpWithTime("OnStopRun failed. Reason: ", resp.ErrMessage);
                }
            }
        }

        /// <summary>
        /// called when reset command is clicked
        /// </summary>
        /// <param name="args">event args</param>
        private void OnReset(CommandEventArgs args)
        {
            // Reset is refused during a run. Otherwise it stops, resets the hardware without
            // waiting for an answer, and clears all internal run state.
            if (IssueErrorOnRunningSample(null))
            {
                return;
            }
            if (m_Driver != null)
            {
                m_Driver.DumpWithTime("OnReset is executed.");
            }
            OnStop(args);
            if (m_Driver != null)
            {
                m_Driver.DirectExecutionOfCommandWithFireAndForget(new AcquityRequest(Cmd.Reset, false));
            }
            ResetInternalState();
        }

        /// <summary>
        /// connect to acquity system
        /// </summary>
        /// <returns>true or false if connection was established</returns>
        internal bool OnConnect()
        {
            if (m_Driver == null)
            {
                return false;
            }
            if (IssueErrorOnRunningSample(null))
            {
                return false;
            }
            // Internal state is reset before the worker starts, so the first status poll does not
            // see data from an earlier connection.
            ResetInternalState();
            m_WorkerThread = new BackgroundWorker {WorkerSupportsCancellation = true};
            // The command list is created once and reused across reconnects, since it wraps the
            // driver's shared queues.
            if (m_CmdsInProcessList == null)
            {
                m_CmdsInProcessList = new CommandsInProcessList(m_Driver);
            }
            InitDevices();
            // The simulation property reflects the demo state at connect time only.
            m_DemoModeActiveProperty.Update(m_Driver.IsDemoModeActive() ? 1 : 0);
            m_WorkerThread.DoWork += DoWork;
            m_WorkerThread.RunWorkerAsync();
            Trace.WriteLine("Start background worker thread with culture: " + CultureInfo.CurrentCulture);
            SetReadyProperty(true);
            return true;
        }

        /// <summary>
        /// disconnect from acquity system
        /// </summary>
        internal void OnDisconnect()
        {
            if (m_Driver != null && m_Driver.IsConnected == false)
            {
                return;
            }
            if (IssueErrorOnRunningSample(null))
            {
                return;
            }
            if (m_WorkerThread != null)
            {
                m_WorkerThread.CancelAsync();
                // Waits three seconds so the worker loop, which sleeps 750 ms per pass, can see
                // the cancellation before the state and devices are reset below.
                Thread.Sleep(3000);
            }
            if (m_StateMachine != null)
            {
                m_StateMachine.ResetHistorie();
            }
            SetReadyProperty(false);
            if (m_StatusProperty != null)
            {
                m_StatusProperty.Update(string.Empty);
            }
            ResetInternalState();
            ResetDevices();
        }

        /// <summary>
        /// is called when error dialog does not appear after _waitForErrMsgTimer time is over.
        /// </summary>
        /// <param name="state">state obj not used</param>
        /// <param name="e">event args not used.</param>
        private void OnWaitForErrorTimeOut(object state, ElapsedEventArgs e)
        {
            //timer callbacks are thread centric. thats why sync is necessary

            if (m_WhSyncWithWorker != null && m_WhSyncWithWorker.EnterCriticalSection(Defines.SOneSecTimeOut))
            {
                m_WaitForErrMsgTimer.Enabled = false;
                m_WhSyncWithWorker.ExitCriticalSection();
            }
            if (m_SystemDevice != null)
            {
                m_SystemDevice.AuditMessage(AuditLevel.Abort,
                                            Resources.Err_SystemInErrStateWithoutErrMsg);
            }
        }

        /// <summary>
        /// event handler when waitforsample property variable changes.
        /// disables timeout for sample run end
        /// </summary>
        /// <param name="args">set property event arguments</param>
        private void OnWaitForSampleTimeout(SetPropertyEventArgs args)
        {
            if (args == null)
            {
                return;
            }
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;

            if (intArgs != null)
            {
                // A new timeout takes effect immediately. If the framework is already delaying
                // termination, the new timeout replaces the old one.
                int? newValue = intArgs.NewValue;
                if (newValue != null)
                {
                    m_WaitForSampleEndProperty.Update((int)newValue);
                    SetDelayTermination();
                }
            }
        }

        /// <summary>
        /// event handler for switching the pump motors on or off
        /// </summary>
        /// <param name="args">set property event arguments</param>
        private void OnSwitchMotor(SetPropertyEventArgs args)
        {
            if (args == null)
            {
                return;
            }
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if (intArgs == null || intArgs.NewValue.HasValue == false)
            {
                return;
            }
            if (m_Driver != null)
            {
                // The device is switched first and the property updated after, whatever the
                // command result.
                m_Driver.DirectExecutionOfCommand(Cmd.SwitchMotor, intArgs.NewValue.Value != 0);
                m_PumpMotorsOnOff.Update(intArgs.NewValue.Value);
            }
        }

        /// <summary>
        /// event handler for switching the detector lamps on or off
        /// </summary>
        /// <param name="args">set property event arguments</param>
        private void OnSwitchLamp(SetPropertyEventArgs args)
        {
            if (args == null)
            {
                return;
            }
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            if (intArgs == null || intArgs.NewValue.HasValue == false)
            {
                return;
            }
            if (m_Driver != null)
            {
                m_Driver.DirectExecutionOfCommand(Cmd.SwitchLamp, intArgs.NewValue.Value != 0);
                m_DetectorLampsOnOff.Update(intArgs.NewValue.Value);
            }
        }

        /// <summary>
        /// thread procedure for updating the status of the systemdevice
        /// </summary>
        /// <param name="sender">caller</param>
        /// <param name="e">do work event args</param>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The struct is passed by ref to every step, so counters and flags persist across
                // passes. A copy would lose all updates. The argument 2 means detail status and
                // errors are requested every second pass.
                AcquitySystemDevice.WorkerThreadDataStorage dataStorage = new AcquitySystemDevice.WorkerThreadDataStorage(2);

                while (!m_WorkerThread.CancellationPending)
                {
                    FillRequestQueue(ref dataStorage);
                    HandleTerminationLogic(ref dataStorage);
                    // One pass of the status loop takes at least MinSleepTime (750 ms) plus the
                    // time to fill and drain the queues.
                    Thread.Sleep(MinSleepTime);
                    //this function must be called after the sleepTime, because the framework should be able to delay termination
                    ProcessResponseQueue(ref dataStorage);
                    dataStorage.UpdateDetailedStatusCnt++;
                }
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                m_SystemDevice.AuditMessage(AuditLevel.Service, "Acquity MainDev WorkerThread: " + ex.Message + Environment.NewLine + ex.StackTrace);
                m_WhSyncWithWorker.ExitCriticalSection();
            }
        }

        /// <summary>
        /// worker thread data storage for all information that needs persistence through hole run
        /// </summary>
        protected internal struct WorkerThreadDataStorage
        {
            /// <summary>
            /// counter variable to update detail status not every iteration
            /// </summary>
            private int m_UpdateDetailedStatusCnt;

            /// <summary>
            /// counter variable to count unsuccessfull interface calls
            /// </summary>
            private int m_InterfaceFailedCnt;

            /// <summary>
            /// counter variable to count successfull interface calls in a row
            /// </summary>
            private int m_InterfaceGoodInRowCnt;

            /// <summary>
            /// number of iterations until details of status is updated
            /// </summary>
            private readonly int m_UpdateDetailedStatusEachxIter;

            /// <summary>
            /// flag if sending of requests is on hold -> interface could not respond in time
            /// </summary>
            private bool m_StopSendingRequests;

            /// <summary>
            /// flag if system is acquiring
            /// </summary>
            private bool m_IsSystemAcquiring;

            /// <summary>
            /// flag if interface have been reset and we should check if it established again.
            /// </summary>
            private bool m_CheckStateAfterReset;

            /// <summary>
            /// flag if system device should wait for command queue end
            /// </summary>
            private bool m_WaitForCmdQueueToFinish;


            /// <summary>
            /// initialize structure
            /// </summary>
            internal WorkerThreadDataStorage(int updateDetailedStatusEachxIter)
            {
                m_UpdateDetailedStatusCnt = 0;
                m_InterfaceFailedCnt = 0;
                m_InterfaceGoodInRowCnt = 0;
                m_StopSendingRequests = false;
                m_IsSystemAcquiring = false;
                m_CheckStateAfterReset = false;
                m_WaitForCmdQueueToFinish = false;
                m_UpdateDetailedStatusEachxIter = updateDetailedStatusEachxIter;
            }

            /// <summary>
            /// get/sets UpdateDetailedStatusCnt 
            /// </summary>
            internal int UpdateDetailedStatusCnt
            {
                get { return m_UpdateDetailedStatusCnt; }
                set { m_UpdateDetailedStatusCnt = value; }
            }

            /// <summary>
            /// get/set InterfaceFailedCnt
            /// </summary>
            internal int InterfaceFailedCnt
            {
                get { return m_InterfaceFailedCnt; }
                set { m_InterfaceFailedCnt = value; }
            }

            /// <summary>
            /// get/ set InterfaceGoodInRowCnt
            /// </summary>
            internal int InterfaceGoodInRowCnt
            {
                get { return m_InterfaceGoodInRowCnt; }
                set { m_InterfaceGoodInRowCnt = value; }
            }

            /// <summary>
            /// get UpdateDetailedStatusEachxIter
            /// </summary>
            internal int UpdateDetailedStatusEachxIter
            {
                get { return m_UpdateDetailedStatusEachxIter; }
            }
            
            /// <summary>
            /// get/ set if requests on hold
            /// </summary>
            internal bool StopSendingRequests
            {
                get { return m_StopSendingRequests; }
                set { m_StopSendingRequests = value; }
            }

            /// <summary>
            /// get/set isSystemAcquiring
            /// </summary>
            internal bool IsSystemAcquiring
            {
                get { return m_IsSystemAcquiring; }
                set { m_IsSystemAcquiring = value; }
            }

            /// <summary>
            /// get/set waitforCmdQueue to run
            /// </summary>
            internal bool WaitForCmdQueueToFinish
            {
                get { return m_WaitForCmdQueueToFinish; }
                set { m_WaitForCmdQueueToFinish = value; }
            }

            /// <summary>
            /// get/set checkstateafterreset
            /// </summary>
            internal bool CheckStateAfterReset
            {
                get { return m_CheckStateAfterReset; }
                set { m_CheckStateAfterReset = value; }
            }
        }

        /// <summary>
        /// termination logic in state loop
        /// </summary>
        /// <param name="dataStorage">worker thread data storage</param>
        private void HandleTerminationLogic(ref WorkerThreadDataStorage dataStorage)
        {
            AcquitySystemState state = GetSystemState();
            dataStorage.WaitForCmdQueueToFinish = m_CmdsInProcessList.HasToWaitForCommand();
            dataStorage.IsSystemAcquiring = (m_AcquityDevices != null && (state == AcquitySystemState.Acquiring));
            if (m_Driver != null)
            {
                m_Driver.DumpWithTime(
                    string.Format("HandleTerminationLogic: IsSystemAcquiring:{0}    WaitForCmdQueueToFinish:{1} ",
                                  dataStorage.IsSystemAcquiring, dataStorage.WaitForCmdQueueToFinish));
            }
            //print information about sample end after EndMethod was signaled. this logic doesn't work if delay termination mode is not set.
            if (!dataStorage.IsSystemAcquiring && !dataStorage.WaitForCmdQueueToFinish && m_StateMachine.WasStartRunDetected())
            {
                if (m_SystemDevice != null && m_SystemDevice.DelayTermination)
                {
                    m_SystemDevice.DelayTermination = false;
                    if (m_Driver != null)
                    {
                        m_Driver.DumpWithTime("HandleTerminationLogic: stopped delay termination");
                    }
                }

                if (m_Driver != null && m_Driver.IsDemoModeActive() == false && m_AcquityDevices != null)
                {
                    //set end of sample run on each channel of each device
                    foreach (AcquityBaseDevice device in m_AcquityDevices)
                    {
                        device.SendNoMoreDataToAllChannels();
                    }
                }
                else if (m_Driver != null && m_Driver.IsDemoModeActive() && m_AcquityDevices != null)
                {
                    //in demo mode end of run isn't signaled correctly, so set termination manually.
                    foreach (AcquityBaseDevice device in m_AcquityDevices)
                    {
                        AcquityDetectorDevice detector = device as AcquityDetectorDevice;
                        if (detector != null)
                        {
                            detector.SpectrumWriterFinish();
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// create status and channel data requests
        /// </summary>
        /// <param name="dataStorage">worker thread data storage</param>
        private void FillRequestQueue(ref WorkerThreadDataStorage dataStorage)
        {
            if (m_CmdsInProcessList != null)
            {
                // GetState is queued on every pass, even while further requests are on hold,
                // because the system state drives ready, error and termination handling.
                // CommandsInProcessList drops it if an earlier GetState is still pending.
                AcquityRequest request = new AcquityRequest(Cmd.GetState, new AcquityCallBack(OnUpdateSystemStatus), false);
                m_CmdsInProcessList.AddItemsToProcessList(request);
                if (dataStorage.StopSendingRequests == false)
                {
                    //create detail status
                    if (dataStorage.UpdateDetailedStatusEachxIter > 0
                        &&
                        (dataStorage.UpdateDetailedStatusCnt%dataStorage.UpdateDetailedStatusEachxIter == 0))
                    {
                        m_CmdsInProcessList.AddItemsToProcessList(new AcquityRequest(Cmd.StatusDetail,
                                                                                     new AcquityCallBack(
                                                                                         OnUpdateAllDevicesCallBack),
                                                                                     false));
                        m_CmdsInProcessList.AddItemsToProcessList(new AcquityRequest(Cmd.GetErrors,
                                                                                     new AcquityCallBack(
                                                                                         OnGetErrorsCallback), false));
                        //don't count it in update counter to avoid simultaneously start of status detail and error requests in demo mode
                        dataStorage.UpdateDetailedStatusCnt = 0;
                    }
                    //get channel data if system is acquiring
                    try
                    {
                        // Channel data is requested only while the system reports Acquiring. In
                        // demo mode it is also requested when any device says one of its channels
                        // is acquiring, since demo runs may not report Acquiring.
                        if (dataStorage.IsSystemAcquiring
                            || (m_Driver.IsDemoModeActive()) && (m_AcquityDevices.Exists(dev => dev.IsChannelAcquiringInDemoMode())))
                        {
                            foreach (AcquityBaseDevice device in m_AcquityDevices)
                            {
                                ICollection<AcquityRequest> requests = device.CreateChannelDataRequests();
                                m_CmdsInProcessList.AddItemsToProcessList(requests);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (m_SystemDevice != null)
                        {
                            m_SystemDevice.AuditMessage(AuditLevel.Service,
                                                        "Exception in worker thread of SystemDevice during creation of new request. Exp" +
                                                        ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// get responses from response queue for handling
        /// </summary>
        /// <param name="dataStorage">worker thread data storage</param>
        private void ProcessResponseQueue(ref WorkerThreadDataStorage dataStorage)
        {
            bool mustWareToResetInterface = false;
            if (m_CmdsInProcessList != null)
            {
                try
                {
                    AcquityResponse response = m_CmdsInProcessList.GetNextResponse();
                    while (response != null)
                    {
                        //null is returned from response list if all responses are read.
                        if (response.Callback != null)
                        {
                            //call response handler
                            CmdResponse cmdResponse = response.Callback(response);
                            if (cmdResponse != null)
                            {
                                if (cmdResponse.Failed && dataStorage.StopSendingRequests == false)
                                {
                                    if (cmdResponse.Result ==
                                        Result.FailedErrorHandled && m_SystemDevice != null)
                                    {
                                        //could be signaled by devices if in detector mode a lower level exception appears. 
                                        //e.g. no connection (error disconnect now signaled correctly platform 2.2 and LabView 1.1 and above)
                                        m_SystemDevice.AuditMessage(AuditLevel.Abort,
                                                                    String.Format(
                                                                        CultureInfo.CurrentCulture,
                                                                        Properties.Resources.ERR_LowLevelExp, cmdResponse.ErrMessage));
                                        if (m_Driver != null)
                                        {
                                            SetSampleRunningState(false);
                                            Thread.Sleep(500);
                                            m_Driver.ErrorDisconnect();
                                        }
                                    }
                                    else if (cmdResponse.Result == Result.Failed && m_SystemDevice != null)
                                    {
                                        //each callback could return fail if response was not success && not handled
                                        if (string.IsNullOrEmpty(cmdResponse.ErrMessage) == false && m_SystemDevice != null)
                                        {
                                            m_SystemDevice.AuditMessage(AuditLevel.Warning, cmdResponse.ErrMessage);
                                        }
                                        dataStorage.InterfaceFailedCnt++;
                                        // InterfaceFailedCnt is cumulative. It is not cleared by
                                        // successful calls, only by the post-reset branch below.
                                        // Without a prior reset, the ninth failure (>
                                        // MaxInterfaceFailure, 8) logs that the interface is not
                                        // responsive, error-disconnects the driver and pauses
                                        // detail requests for the next pass.
                                        if (dataStorage.InterfaceFailedCnt > MaxInterfaceFailure
                                            && dataStorage.CheckStateAfterReset == false)
                                        {
                                            if (m_SystemDevice != null)
                                            {
                                                m_SystemDevice.AuditMessage(AuditLevel.Error,
                                                                            Resources.ERR_InterfaceNotResponsive);
                                            }
                                            mustWareToResetInterface = true;
                                            if (m_Driver != null)
                                            {
                                                m_Driver.ErrorDisconnect();
                                            }
                                        }
                                        // Once a reset is being checked, the threshold drops to
                                        // MaxInterfaceFailureUntilReset (6), so the seventh
                                        // counted failure error-disconnects again. All three
                                        // counters are then cleared, so the next cycle starts from
                                        // the no-reset threshold of 8.
                                        if (dataStorage.InterfaceFailedCnt > MaxInterfaceFailureUntilReset
                                            && dataStorage.CheckStateAfterReset == true)
                                        {
                                            if (m_SystemDevice != null)
                                            {
                                                m_SystemDevice.AuditMessage(AuditLevel.Error,
                                                                            Resources.ERR_DriverDisconnectFrameworkErr);
                                            }
                                            if (m_Driver != null)
                                            {
                                                m_Driver.ErrorDisconnect();
                                            }
                                            dataStorage.InterfaceFailedCnt = 0;
                                            dataStorage.InterfaceGoodInRowCnt = 0;
                                            dataStorage.CheckStateAfterReset = false;
                                        }
                                    }
                                }
                                else if (cmdResponse.Success)
                                {
                                    //reset if request gets through
                                    if (dataStorage.CheckStateAfterReset)
                                    {
                                        dataStorage.InterfaceGoodInRowCnt++;
                                    }
                                    if (dataStorage.StopSendingRequests)
                                    {
                                        dataStorage.StopSendingRequests = false;
                                    }
                                }
                                // Recovery after a reset is declared once the count of good calls
                                // reaches a multiple of WorkingInterfaceCallsInARowForResetSuccess
                                // (8). For example, eight successful responses after the reset
                                // clear CheckStateAfterReset, set the counter back to 0 and log
                                // that the reset worked. The check runs after every response that
                                // has a callback, not only after successes.
                                if (dataStorage.InterfaceGoodInRowCnt % WorkingInterfaceCallsInARowForResetSuccess == 0 &&
                                    dataStorage.CheckStateAfterReset)
                                {
                                    //recovered
                                    dataStorage.CheckStateAfterReset = false;
                                    dataStorage.InterfaceGoodInRowCnt = 0;
                                    if (m_SystemDevice != null)
                                    {
                                        m_SystemDevice.AuditMessage(AuditLevel.Normal,
                                                                    Resources.INF_ResetWorked);
                                    }
                                }
                            }
                            response = m_CmdsInProcessList.GetNextResponse();
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (m_SystemDevice != null)
                    {
                        m_SystemDevice.AuditMessage(AuditLevel.Service,
                                                    "Exception in worker thread of SystemDevice during recieving a new response. Exp" +
                                                    ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
                // The hold flag is rewritten on every pass from this pass's outcome. A pause set
                // here therefore only suppresses the detail, error and channel requests of the
                // next FillRequestQueue pass. It is lifted again on the following pass unless the
                // threshold is hit again. GetState is still sent while on hold.
                dataStorage.StopSendingRequests = mustWareToResetInterface;
                if (mustWareToResetInterface)
                {
                    // Marks that an error-disconnect happened, so later failures are judged
                    // against the lower post-reset threshold and later successes count toward
                    // recovery.
                    dataStorage.CheckStateAfterReset = true;
                }
            }
        }

        /// <summary>
        /// call back for update system status
        /// </summary>
        /// <param name="response">association state request and response</param>
        /// <returns>final processed response</returns>
        private CmdResponse OnUpdateSystemStatus(AcquityResponse response)
        {
            if (response == null)
            {
                return null;
            }
            if (response.NeedToProcess == false)
            {
                return response.Response;
            }
            // A valid state response has exactly two values, the first being an
            // AcquitySystemState. Anything else is logged and returned unchanged, without touching
            // the state.
            if (response.Response.Values == null || response.Response.Values.Length != 2
                || response.Response.Values[0] == null
                || response.Response.Values[1] == null
                || (response.Response.Values[0] is AcquitySystemState) == false)
            {
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Service, "Acquity SystemDevice log -> response.Result was success but results does not contain a valid systemState");
                }
                return response.Response;
            }
            AcquitySystemState responseState = (AcquitySystemState)response.Response.Values[0];
            // The raw state is passed through the state machine, which may combine it with
            // sub-module states. Everything below uses the adjusted value.
            responseState = m_StateMachine.UpdateSystemState(responseState);

            if (m_Driver != null)
            {
                m_Driver.DumpWithTime("New system state: {0}", responseState);
            }

            string oldStatus = GetStatusProperty();
            // The status property is rewritten when the state machine reports a change, or when
            // the property is empty or differs from the state text. This repairs a status cleared
            // elsewhere, for example by OnDisconnect.
            if (responseState != m_StateMachine.LastState()
                || string.IsNullOrEmpty(oldStatus) || string.CompareOrdinal(oldStatus, string.Format(CultureInfo.InvariantCulture, "{0}", responseState)) != 0)
            {
                SetSystemState(responseState);
                //Make device ready when system is in Idle or improved state      
                if (responseState != AcquitySystemState.Error && responseState != AcquitySystemState.Acquiring)
                {
                    SetReadyProperty(true);
                }

                //Make device not ready when system is in an error state and print error messages to audit trail
                if (responseState == AcquitySystemState.Error)
                {
                    SetReadyProperty(false);
                    // Only during a running sample does an Error state start the wait timer. If no
                    // error message from the error poll disables the timer within its interval,
                    // OnWaitForErrorTimeOut aborts with its own message.
                    if (m_SystemDevice != null && IsSampleRunning())
                    {
                        if (m_WhSyncWithWorker != null && m_WhSyncWithWorker.EnterCriticalSection(Defines.SOneSecTimeOut))
                        {
                            if (m_WaitForErrMsgTimer.Enabled == false)
                            {
                                m_WaitForErrMsgTimer.Enabled = true;
                            }
                            m_WhSyncWithWorker.ExitCriticalSection();
                        }
                        m_SystemDevice.AuditMessage(AuditLevel.Error,
                                    Resources.Err_SystemStateChangedToErrDuringRun);
                    }
                }
                else if (responseState != AcquitySystemState.Error && m_WaitForErrMsgTimer.Enabled)
                {
                    if (m_WhSyncWithWorker != null && m_WhSyncWithWorker.EnterCriticalSection(Defines.SOneSecTimeOut))
                    {
                        m_WaitForErrMsgTimer.Enabled = false;
                        m_WhSyncWithWorker.ExitCriticalSection();
                    }
                }
            }

            bool wasStartRunDetected = m_StateMachine.WasStartRunDetected();
            bool? wasStartRunExecuted = m_StateMachine.WasStartRunExecuted();
            // The inject response is sent only when the state machine has seen the run start and
            // the start command was executed by this driver. The executed flag is then reset so
            // the response is sent once per run.
            if (wasStartRunDetected && wasStartRunExecuted.HasValue && wasStartRunExecuted.Value)
            {
                if (m_Injector != null)
                {
                    //response to inject request only if inject is really requested
                    m_Injector.SendInjectResponse();                    
                    if (m_Driver != null)
                    {
                        m_Driver.DumpWithTime("Talrelor Acquity system has sent inject response");
                    }
                }
                m_StateMachine.ResetStartRunExecutedFlag();
                //disable ready property until acquity signals error state, calibrating or idle state is reached.
                SetReadyProperty(false);
            }
            return response.Response;
        }

        /// <summary>
        /// check if sample is running -> main reason for user to disconnect a connected system
        /// </summary>
        /// <returns>isrunning</returns>
        private bool IsSampleRunning()
        {
            // If the lock cannot be taken within 500 ms, a sample is assumed to be running.
            // Connect, disconnect, reset and lamp changes are then refused rather than allowed on
            // an unknown state.
            bool isRunning = true;
            //disable error dialog for disconnect/reconenct although a sample is running
            if (m_WhUpdateProperties.EnterCriticalSection(Defines.S500MsTimeOut))
            {
                isRunning = m_SampleIsRunning;
                m_WhUpdateProperties.ExitCriticalSection();
            }
            return isRunning;
        }

        /// <summary>
        /// call back for update detailed status
        /// </summary>
        /// <param name="response">association state request and response</param>
        /// <returns>final processed response</returns>
        private CmdResponse OnUpdateAllDevicesCallBack(AcquityResponse response)
        {
            if (response == null)
            {
                return null;
            }
            if (response.NeedToProcess == false)
            {
                return response.Response;
            }
            XmlNode statusDetailXml = m_XmlHelper.CreateDocument(response.Response.GetValueOfTypeFromObjectArr<string>());
            if (statusDetailXml != null)
            {
                if (m_AcquityDevices != null)
                {
                    foreach (AcquityBaseDevice device in m_AcquityDevices)
                    {
                        device.UpdateDetailedStatus(statusDetailXml);
                    }
                }
                m_StateMachine.UpdateSubModulesStates();
                if (m_Driver != null)
                {
                    StringBuilder builder = new StringBuilder();
                    List<AcquitySystemState> subModuleStates = m_StateMachine.GetSubModuleStates();
                    foreach (AcquitySystemState state in subModuleStates)
                    {
                        builder.AppendFormat("  {0}", state);
                    }
                    m_Driver.DumpWithTime("New sub module states: {0}", builder.ToString());
                }
            }
            return response.Response;
        }

        /// <summary>
        /// call back for get errors
        /// </summary>
        /// <param name="response">association state request and response</param>
        /// <returns>final processed response</returns>
        private CmdResponse OnGetErrorsCallback(AcquityResponse response)
        {
            if (response == null)
            {
                return null;
            }
            // An empty error document is returned unchanged, without touching the reported-error
            // table.
            if (response.NeedToProcess == false || string.IsNullOrEmpty(response.Response.GetValueOfTypeFromObjectArr<string>()))
            {
                return response.Response;
            }

            Dictionary<string, DateTime> newReportErrors;

            // The table is read and written back under the worker lock, but parsed outside it, so
            // the lock is not held while audit messages are written.
            if (m_WhSyncWithWorker.EnterCriticalSection(Defines.SOneSecTimeOut))
            {
                newReportErrors = m_ReportedErrors;
                m_WhSyncWithWorker.ExitCriticalSection();
            }
            else
            {
                // If the lock is not obtained, parsing starts from an empty table. Every error in
                // this response is then reported again and becomes the new table.
                newReportErrors = new Dictionary<string, DateTime>();
            }


            newReportErrors = ParseErrors(response.Response.GetValueOfTypeFromObjectArr<string>(), newReportErrors);

            if (m_WhSyncWithWorker.EnterCriticalSection(Defines.SOneSecTimeOut))
            {
                m_ReportedErrors = newReportErrors;
                m_WhSyncWithWorker.ExitCriticalSection();
            }
            return response.Response;
        }

        /// <summary>
        /// callback handler for start run of system
        /// </summary>
        /// <param name="response">association state request and response</param>
        /// <returns>final processed response</returns>
        private CmdResponse OnStartRunCallback(AcquityResponse response)
        {
            if (response != null && response.Response != null && response.Response.Success == false)
            {
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Error, Resources.ERR_StartRun);
                    m_SystemDevice.AuditMessage(AuditLevel.Service,
                                                "Calling run method from Acquity framework failed. Reason: " +
                                                response.Response.ErrMessage);
                }
                if (m_Driver != null)
                {
                    m_Driver.DumpWithTime("Calling run method from Acquity framework failed. Reason: ",
                                          response.Response.ErrMessage);
                }
            }
            if (response != null && response.Response != null && response.Response.Success == true)
            {
                // A successful start clears the run inputs, so a repeated broadcast cannot start
                // the same method twice. The executed flag is set even when the lock is not
                // obtained, so the inject response is still sent.
                if (m_WhSyncWithWorker.EnterCriticalSection(Defines.SOneSecTimeOut))
                {
                    //start run was executed and system was in idle state -> chromeleon should wait until inject was send to system
                    m_RunInjectInformation = string.Empty;
                    m_CurrentlyExecutedMethod = string.Empty;
                    if (m_Driver != null)
                    {
                        m_Driver.DumpWithTime("Worker thread has released lock for running method");
                    }
                    m_StateMachine.SetStartRunExecuted();
                    m_WhSyncWithWorker.ExitCriticalSection();
                }
                else
                {
                    m_StateMachine.SetStartRunExecuted();
                    if (m_SystemDevice != null)
                    {
                        m_SystemDevice.AuditMessage(AuditLevel.Service, "AcquitySystemDevice WorkerThread log -> Failed to get lock for start run.");
                    }
                    if (m_Driver != null)
                    {
                        m_Driver.DumpWithTime("AcquitySystemDevice WorkerThread log -> Failed to get lock for start run.");
                    }
                }
            }
            else
            {
                // This warning is also written after a successful start, because only the success
                // check above and not the failure check precedes this else.
                if (m_SystemDevice != null)
                {
                    m_SystemDevice.AuditMessage(AuditLevel.Warning,
                                                string.Format(CultureInfo.CurrentCulture,
                                                              Resources.Warning_UnknownResponseForCmd,
                                                              Resources.FctName_Run));
                }
            }
            return null;
        }

        /// <summary>
        /// check if there are errors and print them in audit trail
        /// </summary>
        /// <param name="response">error response to process</param>
        /// <returns>final processed response</returns>
        private CmdResponse OnStartSampleListCallback(AcquityResponse response)
        {
            if (response != null && response.Response.Result == Result.Failed)
            {
                m_SystemDevice.AuditMessage(AuditLevel.Error, Resources.ERR_StartSampleList);
            }
            return null;
        }

        /// <summary>
        /// time stamp comparism & recognition of new errors
        /// </summary>
        /// <param name="errXml">xml containing the errors</param>
        /// <param name="reportedErrors">already reported errors</param>
        /// <returns>new list of reported errors</returns>
        private Dictionary<string, DateTime> ParseErrors(string errXml,
                                                         Dictionary<string, DateTime> reportedErrors)
        {
            // Parses the error document and reports only errors newer than the last time stored
            // for the same instrument. Returns the updated table of last-reported times per
            // instrument. The table passed in is modified in place.
            AcquityErrors sErrors = null;
            try
            {
                sErrors = m_XmlHelper.Deserialize<AcquityErrors>(errXml);
            }
            catch (Exception ex)
            {
                m_SystemDevice.AuditMessage(AuditLevel.Service, "Acquity MainDev log -> exception during deserializing Errors. Msg: " + ex.Message + Environment.NewLine + ex.StackTrace);
            }

            if (sErrors == null || sErrors.Errors == null || sErrors.Errors.Count == 0)
            {
                return reportedErrors;
            }
            DateTime dateTime = new DateTime();
            bool hasFired = false;
            foreach (Error error in sErrors.Errors)
            {
                try
                {
                    // Convert.ToDateTime parses with the current culture, so the error time must
                    // be in a format that culture accepts. Otherwise the FormatException branch
                    // below is taken.
                    dateTime = Convert.ToDateTime(error.Time);
                    if (reportedErrors.ContainsKey(error.Instrument))
                    {
                        DateTime storedDateTime = reportedErrors[error.Instrument];
                        // An error whose time is not later than the stored time for its instrument
                        // was already reported and is skipped. Only one time per instrument is
                        // kept, so two errors of one instrument with the same time report only the
                        // first.
                        if (dateTime <= storedDateTime)
                        {
                            continue;
                        }
                        reportedErrors[error.Instrument] = dateTime;
                    }
                    else
                    {
                        reportedErrors.Add(error.Instrument, dateTime);
                    }
                }
                catch (FormatException ex)
                {
                    if (m_Driver != null)
                    {
                        m_Driver.DumpWithTime("Failed to convert date time with culture {0}. Time: {1} .Exp: {2}{3}{4}", CultureInfo.CurrentCulture, error.Time, ex.Message, Environment.NewLine, ex.StackTrace);
                    }
                    // When the time cannot be parsed, the current UTC time is stored and printed.
                    // The error is always reported, and older entries of that instrument are
                    // suppressed afterwards.
                    if (reportedErrors.ContainsKey(error.Instrument))
                    {
                        reportedErrors[error.Instrument] = DateTime.UtcNow;
                    }
                    else
                    {
                        reportedErrors.Add(error.Instrument, DateTime.UtcNow);
                    }
                    dateTime = DateTime.UtcNow;
                }
                StringBuilder eventString = new StringBuilder();
                eventString.AppendFormat(CultureInfo.CurrentCulture, "{0}", error.Instrument);
                eventString.AppendFormat(CultureInfo.CurrentCulture, ": ");
                try
                {
                    eventString.Append(dateTime.ToString(CultureInfo.CurrentCulture));
                }
                catch (Exception)
                {
                    try
                    {
                        eventString.Append(dateTime.ToString(CultureInfo.InvariantCulture));
                    }
                    catch (Exception ex)
                    {
                        if (m_Driver != null)
                        {
                            m_Driver.DumpWithTime("Exp in conversion of dateTime to string. Exp message: {0}", ex.Message);
                        }
                    }
                }
                eventString.AppendFormat(CultureInfo.CurrentCulture, "  ");
                eventString.AppendFormat(CultureInfo.CurrentCulture, "{0}", error.Text);

                switch (error.Severity)
                {
                    case Severity.Information:
                        m_SystemDevice.AuditMessage(AuditLevel.Normal, eventString.ToString());
                        break;
                    case Severity.Warning:
                        m_SystemDevice.AuditMessage(AuditLevel.Warning, eventString.ToString());
                        break;
                    case Severity.Error:
                        // Only the first Error-severity entry of one poll is raised at Abort
                        // level. Further errors in the same poll go in as plain errors. The first
                        // one also cancels the wait-for-error-message timer, since a message has
                        // now arrived.
                        if (hasFired == false)
                        {
                            m_SystemDevice.AuditMessage(AuditLevel.Abort, eventString.ToString());
                            hasFired = true;
                            //disable error dialog for disconnect/reconenct according to msg for system in wrong state.
                            if (m_WaitForErrMsgTimer.Enabled)
                            {
                                m_WaitForErrMsgTimer.Enabled = false;
                            }
                        }
                        else
                        {
                            m_SystemDevice.AuditMessage(AuditLevel.Error, eventString.ToString());
                        }
                        // Every error adds the reset hint and drops ready, so the device stays not
                        // ready until a later state poll reports a non-error state.
                        m_SystemDevice.AuditMessage(AuditLevel.Normal, Resources.INF_HelpReset);
                        SetReadyProperty(false);
                        break;
                    default:
                        m_SystemDevice.AuditMessage(AuditLevel.Warning, eventString.ToString());
                        break;
                }
            }
            return reportedErrors;
        }

        /// <summary>
        /// create sub devices
        /// </summary>
        /// <param name="config">configuration to create</param>
        /// <returns>true if creation was successfull else false</returns>
        private bool CreateSubDevices(Configuration config)
        {
            if (config == null)
            {
                return false;
            }
            Talrelor.Acquity.Common.Driver driver = config.Driver;
            if (driver == null || driver.MainDevice == null)
            {
                return false;
            }
            bool isSuccess = true;
            int numDevice = driver.MainDevice.NumberOfDevices;
            // Device creation order is column managers, detectors, samplers, pumps, then generic
            // devices. The injector is looked up right after the samplers, and the state machine
            // is built last so it sees every created device.
            m_AcquityDevices = new List<AcquityBaseDevice>(numDevice);

            List<DeviceConfig> colManConfigs = GetConfigsOfType<DeviceConfig>(AcquityDeviceType.ColManager,
                                                                              driver.DeviceConfigs);
            if (colManConfigs != null && colManConfigs.Count > 0)
            {
                CreateColumnManagers(colManConfigs);
            }
            List<DetectorConfig> detectorConfigs = GetConfigsOfType<DetectorConfig>(AcquityDeviceType.Detector,
                                                                                    driver.DeviceConfigs);
            if (detectorConfigs != null && detectorConfigs.Count > 0)
            {
                CreateDetectors(detectorConfigs);
            }
            List<SamplerConfig> sampleConfigs = GetConfigsOfType<SamplerConfig>(AcquityDeviceType.Sampler,
                                                                                driver.DeviceConfigs);
            if (sampleConfigs != null && sampleConfigs.Count > 0)
            {
                // Only the sampler step can make creation fail. The other device types are still
                // created, and the result is returned at the end.
                isSuccess = CreateSamplers(sampleConfigs);
                m_Injector = GetInjector();
            }
            colManConfigs = GetConfigsOfType<DeviceConfig>(AcquityDeviceType.Pump, driver.DeviceConfigs);
            if (colManConfigs != null && colManConfigs.Count > 0)
            {
                CreatePumpDevices(colManConfigs);
            }
            colManConfigs = GetConfigsOfType<DeviceConfig>(AcquityDeviceType.Generic, driver.DeviceConfigs);
            if (colManConfigs != null && colManConfigs.Count > 0)
            {
                CreateGenericDevices(colManConfigs);
            }
            m_StateMachine = new AcquityStateMachine(m_AcquityDevices);
            return isSuccess;
        }

        /// <summary>
        /// create generic devices
        /// </summary>
        /// <param name="acquityBaseConfig">list of device configuration</param>
        private void CreateGenericDevices(IEnumerable<DeviceConfig> acquityBaseConfig)
        {
            foreach (DeviceConfig devConfig in acquityBaseConfig)
            {
                // Configurations that belong to another system name produce a warning only. A
                // failing device constructor reports an error and the remaining devices are still
                // created.
                if (String.Compare(devConfig.SystemName, m_SystemName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    try
                    {
                        AcquityGenericDevice device = new AcquityGenericDevice(m_Driver, this, devConfig);
                        m_AcquityDevices.Add(device);
                        continue;
                    }
                    catch (Exception)
                    {
                        if (devConfig != null && !string.IsNullOrEmpty(devConfig.InstrumentName))
                        {
                            ReportToAduitTrail(AuditLevel.Error,
                                               string.Format(CultureInfo.CurrentCulture, Resources.Err_FailToCreateDev,
                                                             AcquityDeviceType.Generic, devConfig.InstrumentName));
                        }
                        else
                        {
                            ReportToAduitTrail(AuditLevel.Error,
                                               string.Format(CultureInfo.CurrentCulture, Resources.Err_FailToCreateDev,
                                                             AcquityDeviceType.Generic,
                                                             Resources.HID_UnknownText));
                        }
                        continue;
                    }
                }
                ReportToAduitTrail(AuditLevel.Warning,
                                   string.Format(CultureInfo.CurrentCulture,
                                                 Resources.Warning_DeviceForForeignSystemDetected,
                                                 devConfig.SystemName, devConfig.InstrumentName));
            }
        }

        /// <summary>
        /// create pump device
        /// </summary>
        /// <param name="acquityBsmConfig"></param>
        private void CreatePumpDevices(IEnumerable<DeviceConfig> acquityBsmConfig)
        {
            foreach (DeviceConfig devConfig in acquityBsmConfig)
            {
                if (String.Compare(devConfig.SystemName, m_SystemName, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    try
                    {
                        AcquityPumpDevice device = new AcquityPumpDevice(m_Driver, this, devConfig);
                        m_AcquityDevices.Add(device);
                        continue;
                    }
                    catch (Exception)
                    {
                        if (devConfig != null && !string.IsNullOrEmpty(devConfig.InstrumentName))
                        {
                            ReportToAduitTrail(AuditLevel.Error,
                                               string.Format(CultureInfo.CurrentCulture, Resources.Err_FailToCreateDev,
                                                             AcquityDeviceType.Pump, devConfig.InstrumentName));
                        }
                        else
                        {
                            ReportToAduitTrail(AuditLevel.Error,
                                               string.Format(CultureInfo.CurrentCulture, Resources.Err_FailToCreateDev,
                                                             AcquityDeviceType.Pump,
                                                             Resources.HID_UnknownText));
                        }
                        continue;
                    }
                }
                ReportToAduitTrail(AuditLevel.Warning,
                                   string.Format(CultureInfo.CurrentCulture, Resources.Warning_DeviceForForeignSystemDetected, devConfig.SystemName, devConfig.InstrumentName));
            }
        }

        /// <summary>
        /// create samplers
        /// </summary>
        /// <param name="acquitySmConfig">configuration of sampler</param>
        /// <returns>true or false if creation of sampler failed</returns>
        private bool CreateSamplers(ICollection<SamplerConfig> acquitySmConfig)
        {
            if (acquitySmConfig == null)
            {
                return true;
            }
            // More than one sampler configuration is refused as a whole, so no sampler is created
            // and no injector is set.
            if (acquitySmConfig.Count > 1)
            {
                m_SystemDevice.AuditMessage(AuditLevel.Error, Resources.Err_MoreThanOneInjector);
                return false;
            }
            foreach (SamplerConfig devConfig in acquitySmConfig)
            {
                if (String.Compare(devConfig.SystemName, m_SystemName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    try
                    {
                        AcquitySamplerDevice device = new AcquitySamplerDevice(m_Driver, this, devConfig);
                        m_AcquityDevices.Add(device);
                        continue;
                    }
                    catch (Exception)
                    {
                        if (devConfig != null && !string.IsNullOrEmpty(devConfig.InstrumentName))
                        {
                            ReportToAduitTrail(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture, Resources.Err_FailToCreateDev, AcquityDeviceType.Sampler, devConfig.InstrumentName)
                                              );
                        }
                        else
                        {
                            ReportToAduitTrail(AuditLevel.Error, 
                                               string.Format(CultureInfo.CurrentCulture, Resources.Err_FailToCreateDev, AcquityDeviceType.Sampler, Resources.HID_UnknownText)
                                              );   
                        }
                        continue;
                    }
                }
                ReportToAduitTrail(AuditLevel.Warning, string.Format(CultureInfo.CurrentCulture, Resources.Warning_DeviceForForeignSystemDetected, devConfig.SystemName, devConfig.InstrumentName)
                                    );
            }
            return true;
        }

        /// <summary>
        /// create detectors
        /// </summary>
        /// <param name="acquityDetectorConfig">configuration of detector</param>
        private void CreateDetectors(IEnumerable<DetectorConfig> acquityDetectorConfig)
        {
            foreach (DetectorConfig devConfig in acquityDetectorConfig)
            {
                if (String.Compare(devConfig.SystemName, m_SystemName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    try
                    {
                        AcquityDetectorDevice device = new AcquityDetectorDevice(m_Driver, this, devConfig);
                        m_AcquityDevices.Add(device);
                        continue;
                    }
                    catch (Exception)
                    {
                        if (devConfig != null && !string.IsNullOrEmpty(devConfig.InstrumentName))
                        {
                            ReportToAduitTrail(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture, Resources.Err_FailToCreateDev, AcquityDeviceType.Detector, devConfig.InstrumentName)
                                              );
                        }
                        else
                        {
                            ReportToAduitTrail(AuditLevel.Error, 
                                                string.Format(CultureInfo.CurrentCulture, Resources.Err_FailToCreateDev, AcquityDeviceType.Detector, Resources.HID_UnknownText)
                                              );   
                        }
                        continue;
                    }
                }
                ReportToAduitTrail(AuditLevel.Warning, 
                                   string.Format(CultureInfo.CurrentCulture, Resources.Warning_DeviceForForeignSystemDetected, devConfig.SystemName, devConfig.InstrumentName)
                                  );
            }
        }

        /// <summary>
        /// create column managers
        /// </summary>
        /// <param name="acquityCmConfig">configuration of column manager</param>
        private void CreateColumnManagers(IEnumerable<DeviceConfig> acquityCmConfig)
        {
            foreach (DeviceConfig devConfig in acquityCmConfig)
            {
                if (String.Compare(devConfig.SystemName, m_SystemName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    try
                    {
                        AcquityColumnManagerDevice device = new AcquityColumnManagerDevice(m_Driver, this, devConfig);
                        m_AcquityDevices.Add(device);
                        continue;
                    }
                    catch (Exception)
                    {
                        if (devConfig != null && !string.IsNullOrEmpty(devConfig.InstrumentName))
                        {
                            ReportToAduitTrail(AuditLevel.Error, string.Format(CultureInfo.CurrentCulture, Resources.Err_FailToCreateDev, AcquityDeviceType.ColManager, devConfig.InstrumentName)
                                              );
                        }
                        else
                        {
                            ReportToAduitTrail(AuditLevel.Error,
                                                string.Format(CultureInfo.CurrentCulture, Resources.Err_FailToCreateDev, AcquityDeviceType.ColManager, Resources.HID_UnknownText)
                                              );   
                        }
                        continue;
                    }
                }
                ReportToAduitTrail(AuditLevel.Warning, 
                                    string.Format(CultureInfo.CurrentCulture, Resources.Warning_DeviceForForeignSystemDetected, devConfig.SystemName, devConfig.InstrumentName)
                                  );
            }
        }
        
        /// <summary>
        /// overloaded call with additional parameter for better class diagnosis
        /// </summary>
        /// <param name="level">audit level</param>
        /// <param name="message">message to print</param>
        private void ReportToAduitTrail(AuditLevel level, string message)
        {
            if (m_SystemDevice != null)
            {
                m_SystemDevice.AuditMessage(level, message);
            }
        }

        /// <summary>
        /// check injector for plate setup change
        /// </summary>
        /// <param name="plateSetupXml">plate setup xml</param>
        internal void UpdateCurrentPlateSetup(string plateSetupXml)
        {
            if (m_AcquityDevices != null)
            {
                List < AcquityBaseDevice > injector =
                    m_AcquityDevices.FindAll(delegate(AcquityBaseDevice elem) { return (elem is AcquitySamplerDevice); });
                if (injector != null && injector.Count > 0)
                {
                    foreach (AcquityBaseDevice device in injector)
                    {
                        (device as AcquitySamplerDevice).UpdateCurrentPlateSetup(plateSetupXml);
                    }
                }
            }
        }

        /// <summary>
        /// preflightHandler for reset cmd. Issues error on running sample
        /// </summary>
        /// <param name="args">preflight arguments</param>
        private void OnResetPreflightCommand(CommandEventArgs args)
        {
            // The preflight only raises the running-sample error. It does not itself stop the
            // command.
            IssueErrorOnRunningSample(null);
        }

        /// <summary>
        /// preflight property handler connected with lamps on off property
        /// </summary>
        /// <param name="args">set property arguments</param>
        private void OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            if (args != null && args.RunContext != null)
            {
                AcquityRunContextInfo intRcInfo = new AcquityRunContextInfo(args.RunContext);
                if (m_SystemDevice != null && args.Property != null)
                {
                    // Lamp changes during a run are refused unless the run context is an error
                    // scenario.
                    IssueErrorOnRunningSample(intRcInfo);
                }
            }
        }
        #endregion



        #region IAcquityDevice Members

        /// <summary>
        /// gets Instrument Controller Device Symbol
        /// </summary>
        IDevice IAcquityDevice.CmDevice
        {
            get { return m_SystemDevice; }
        }

        /// <summary>
        /// gets Instrument Controller DDK
        /// </summary>
        IDDK IAcquityDevice.CmDdk
        {
            get { return m_Ddk; }
        }

        /// <summary>
        /// event handler for preflight end event.
        /// </summary>
        event PreflightEventHandler IAcquityDevice.AcquityOnPreflightEnd
        {
            add
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_SystemOnPreflightEnd += value;
                }
            }
            remove
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_SystemOnPreflightEnd -= value;
                }
            }
        }

        /// <summary>
        /// Event handler for transfer preflight to run event
        /// </summary>
        event PreflightEventHandler IAcquityDevice.AcquityOnTansferPfToRun
        {
            add
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_SystemOnTfPfToRun += value;
                }
            }
            remove
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_SystemOnTfPfToRun -= value;
                }
            }
        }

        /// <summary>
        /// event handler for batch preflight sample event for multi injector recongnition
        /// </summary>
        event SamplePreflightEventHandler IAcquityDevice.AcquityOnBatchPreflightSample
        {
            add
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_SystemOnBatchPfSample += value;
                }
            }
            remove
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_SystemOnBatchPfSample -= value;
                }
            }
        }

        /// <summary>
        /// Event handler for execute semantic check
        /// </summary>
        event PreflightEventHandler IAcquityDevice.AcquityOnExecuteSemanticCheck
        {
            add
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_SystemOnExecuteSemanticCheck += value;
                }
            }
            remove
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_SystemOnExecuteSemanticCheck -= value;
                }
            }
        }

        #endregion

        #region disposable pattern

        /// <summary>
        /// Disposes all opened ressources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// free all handles and references to other chromeleon symbols and components.
        /// </summary>
        /// <param name="disposing">overwrite flag for vb interfaces</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_IsDisposed)
            {
                if (disposing)
                {
                    // The wait handles are closed before the framework handlers are detached.
                    ReleaseWaitHandles();
                    if (m_SystemDevice != null)
                    {
                        m_SystemDevice.OnSequenceStart -= OnSequenceStart;
                        m_SystemDevice.OnSequenceChange -= OnSequenceChange;
                        m_SystemDevice.OnSequenceEnd -= OnSequenceEnd;
                        m_SystemDevice.OnPreflightBroadcast -= OnPreflightBroadcast;
                        m_SystemDevice.OnBroadcast -= OnBroadcast;
                        m_SystemDevice.OnTransferPreflightToRun -= OnTransferPreflightToRun;
                        m_SystemDevice.OnBatchPreflightBegin -= OnBatchPreflightBegin;
                        m_SystemDevice.OnBatchPreflightEnd -= OnBatchPreflightEnd;
                        m_SystemDevice.OnPreflightEnd -= OnPreflightEnd;
                        m_SystemDevice.OnBatchPreflightSample -= OnBatchPreflightSample;
                    }
                    if (m_CmdsInProcessList != null)
                    {
                        m_CmdsInProcessList.Dispose();
                    }
                    // Sub-devices are disposed after the command list, which disposes the queues
                    // shared with the driver.
                    if (m_AcquityDevices != null)
                    {
                        foreach (AcquityBaseDevice device in m_AcquityDevices)
                        {
                            device.Dispose();
                        }
                    }
                }
                m_IsDisposed = true;
            }
        }
        #endregion

        /// <summary>
        /// data class for static module functions from driver component
        /// </summary>
        protected internal class CommandsInProcessList
        {
            private List<AcquityRequest> m_RequestsInProcess;
            private AcquityDriver m_Driver;
            private AcquityQueue<AcquityRequest> m_SharedRequestQueueWithDriver;
            private AcquityQueue<AcquityResponse> m_SharedResponseQueueWithDriver;


            internal CommandsInProcessList(AcquityDriver driver)
            {
                m_Driver = driver;
                if (m_Driver == null)
                {
                    throw new ArgumentNullException("driver");
                }
                m_SharedRequestQueueWithDriver = m_Driver.RequestQueue;
                if (m_SharedRequestQueueWithDriver == null)
                {
                    throw new ArgumentNullException("requestQueue");
                }
                m_SharedResponseQueueWithDriver = m_Driver.ResponseQueue;
                if (m_SharedResponseQueueWithDriver == null)
                {
                    throw new ArgumentNullException("requestQueue");
                }

            }

            /// <summary>
            /// add request if it does not exist in actual request queue.
            /// </summary>
            /// <param name="req">request to addd</param>
            private void AddRequestIfNotInProcess(AcquityRequest req)
            {
                if (req == null)
                {
                    return;
                }
                if (m_RequestsInProcess == null)
                {
                    m_RequestsInProcess = new List<AcquityRequest>(40);
                }
                // Duplicate filter: only one pending request per command is allowed. GetData is
                // the exception; it is deduplicated per first parameter, so several GetData
                // requests with different first parameters can be pending together. A GetData
                // request with no parameters is never treated as a duplicate.
                if (m_RequestsInProcess.Exists(
                    elem =>
                    (elem.RequestedCommand == req.RequestedCommand && req.RequestedCommand != Cmd.GetData)
                    ||
                    (req.RequestedCommand == Cmd.GetData && req.RequestedCommand == elem.RequestedCommand && req.Parameters != null && elem.Parameters != null && req.Parameters.Length > 0
                     && elem.Parameters.Length > 0 && string.CompareOrdinal(
                     req.Parameters[0], elem.Parameters[0]) == 0)) == false)
                {
                    // The request goes to the driver queue and into the pending list together. The
                    // pending list is what later blocks duplicates and what HasToWaitForCommand
                    // inspects.
                    m_SharedRequestQueueWithDriver.Add(req);
                    m_RequestsInProcess.Add(req);
                }
            }

            /// <summary>
            /// add request if it does not exist in actual request queue.
            /// </summary>
            /// <param name="request">request to addd</param>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal void AddItemsToProcessList(AcquityRequest request)
            {
                AddRequestIfNotInProcess(request);
            }

            /// <summary>
            /// add requests if it does not exist in actual request queue.
            /// </summary>
            /// <param name="requests">collection of requests</param>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal void AddItemsToProcessList(ICollection<AcquityRequest> requests)
            {
                if (requests == null || requests.Count == 0)
                {
                    return;
                }
                foreach (AcquityRequest request in requests)
                {
                    AddRequestIfNotInProcess(request);
                }
            }

            /// <summary>
            /// remove request from pending request
            /// </summary>
            /// <param name="req">request to remove</param>
            private void RemoveRequest(AcquityRequest req)
            {
                if (req == null)
                {
                    return;
                }
                if (m_RequestsInProcess.Count > 0)
                {
                    m_RequestsInProcess.Remove(req);
                }
            }

            /// <summary>
            /// returns the next available response from the request/response list
            /// </summary>
            /// <returns>next response</returns>        
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal AcquityResponse GetNextResponse()
            {
                AcquityResponse response = m_SharedResponseQueueWithDriver.RemoveFirstItem();
                if (response != null)
                {
                    // Removing the answered request lets the same command be queued again on a
                    // later pass. Until its response is read here, every new request for that
                    // command is dropped.
                    m_RequestsInProcess.Remove(response.Request);
                }
                return response;
            }

            /// <summary>
            /// return true if there are pending commands else false
            /// </summary>
            /// <returns>true or false</returns>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal bool HasToWaitForCommand()
            {

                if (m_RequestsInProcess == null || m_RequestsInProcess.Count == 0)
                {
                    return false;
                }
                // Only pending requests flagged MustBeExecutedBySampleEnd keep the sample open.
                // Ordinary status polls never delay termination.
                return (m_RequestsInProcess.Exists(
                    delegate(AcquityRequest elem) { return elem.MustBeExecutedBySampleEnd; }));
            }

            /// <summary>
            /// clear list
            /// </summary>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal void Clear()
            {
                if (m_RequestsInProcess != null)
                {
                    m_RequestsInProcess.Clear();
                }
                // Clear empties both shared queues as well as the pending list. Responses still in
                // flight are therefore lost, and their callbacks never run.
                if (m_SharedRequestQueueWithDriver != null)
                {
                    m_SharedRequestQueueWithDriver.Reset();
                }
                if (m_SharedResponseQueueWithDriver != null)
                {
                    m_SharedResponseQueueWithDriver.Reset();
                }
            }

            /// <summary>
            /// release all resources
            /// </summary>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal void Dispose()
            {
                if (m_RequestsInProcess != null)
                {
                    m_RequestsInProcess.Clear();
                }
                if (m_SharedRequestQueueWithDriver != null)
                {
                    m_SharedRequestQueueWithDriver.Dispose();
                }
                if (m_SharedResponseQueueWithDriver != null)
                {
                    m_SharedResponseQueueWithDriver.Dispose();
                }
            }
        }
    }
}
