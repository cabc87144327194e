/*
 * Exposes an ICF-controlled instrument to the host as a DDK system device. Create registers its
 * state properties, commands and its preflight, batch and sequence handlers, and OnConnect builds
 * the sample and sequence engines that run the samples. Batch preflight resolves each sample's
 * method and pretreatment into the run context's custom data, checks broadcasts, blank runs,
 * overlap consistency and instrument state, and adds up eluent consumption. At run time the
 * sequence handlers either download the whole sequence (full sequence mode) or schedule single
 * runs or an overlapped sequence. One lock guards the current sequence preflight and the sample
 * lists, and aborts and direct control lock the driver's Control object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.InstrumentControl.Interface;
using Agilent.InstrumentControl.Framework;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

namespace Agilent.ICF.Driver
{
    /// <summary>
    /// Also implements IAuditTrailProcessor by forwarding each of its members to m_MyDevice, so a
    /// caller holding that interface writes to this device's audit trail.
    /// </summary>
    class ICFSystemDevice : IAuditTrailProcessor
    {
#region Fields
        /// <summary>
        /// Host-side device handle created in Create. Every audit message, property and command in
        /// this class goes through it, so no other member may run before Create.
        /// </summary>
        private IDevice m_MyDevice;
        /// <summary>
        /// Owning driver. It supplies the configuration XML, the Control interface to the
        /// instrument, the RequireOnline flag and lookups for the injector and other devices.
        /// </summary>
        internal ICFDriver m_ICFDriver;

        /// <summary>
        /// Read once from the ICF configuration in Create. Any value other than NotSupported makes
        /// the sequence handlers download the whole sequence and pair StartFullSequenceMode with
        /// EndFullSequenceMode.
        /// </summary>
        FullSequenceExecutionMode m_fullSequenceExecutionMode;
        /// <summary>
        /// Preflight of the sequence now running. It is set on sequence start or change and cleared
        /// on sequence end, and is read and written only under m_currentSequencePreflightLock.
        /// </summary>
        ISequencePreflight m_currentSequencePreflight = null;
        /// <summary>
        /// Overlapped sequence handed to the sequence engine by ConvertMethodAndScheduleSequence.
        /// It is disposed before it is replaced and at sequence end, and its Complete state lifts
        /// the termination delay.
        /// </summary>
        ISequence m_currentlyRunningSequence;
        /// <summary>
        /// Once-per-batch latches. OnBatchPreflightBegin sets both to true, and
        /// OnBatchPreflightSample clears each one after its first blank-run message. A batch with
        /// ten blank-run samples therefore logs at most one warning and one error.
        /// </summary>
        bool m_WarnExternalBlankRun;
        bool m_ErrorStandardBlankRun;
        string m_xmlChangedConfiguration;      // last xml configuration sent to MP
        /// <summary>
        /// Index-aligned lists used in full sequence mode: the local URL and unresolved method of
        /// each sample still to be transferred from the downloaded sequence.
        /// OnTransferPreflightToRun compares the head of the method list with the incoming run,
        /// then removes the head of both lists.
        /// </summary>
        IList<string> m_runningSequenceLocalUrlList = new List<string>();
        IList<string> m_runningSequenceMethodList = new List<string>();
        /// <summary>
        /// The same pair of lists for the sequence as it stands after a change. OnSequenceChange
        /// fills them, BuildSampleListEditable uses them to choose which samples to include, and
        /// they replace the running lists once those are empty.
        /// </summary>
        IList<string> m_modifiedSequenceLocalUrlList = new List<string>();
        IList<string> m_modifiedSequenceMethodList = new List<string>();
        /// <summary>
        /// Guards m_currentSequencePreflight and the four sample lists. Monitor locks are
        /// re-entrant, so a handler holding this lock may call ScheduleSamples and other helpers
        /// that take it again.
        /// </summary>
        readonly object m_currentSequencePreflightLock = new Object();

        // properties
        IIntProperty m_supportsSoftConfiguration;
        IIntProperty m_supportsPretreatment;
        IIntProperty m_supportsFractionCollection;
        IIntProperty m_connectionState;
        IIntProperty m_errorState;
        IIntProperty m_readyState;
        IIntProperty m_runState;
        IIntProperty m_runMode;
        internal IIntProperty RunModeProperty { get { return m_runMode; } }
        IIntProperty m_injectionMode;
        internal IIntProperty InjectionModeProperty { get { return m_injectionMode; } }
        IIntProperty m_volumeSpecification;
        internal IIntProperty VolumeSpecificationProperty { get { return m_volumeSpecification; } }
        IIntProperty m_overlappingProperty;
        internal IIntProperty OverlappingProperty {get {return m_overlappingProperty;} }
        IIntProperty m_isInitializedForRun;
        IIntProperty m_isReadyForInjection;
        IIntProperty m_ready;
        IStringProperty m_icfVersion;

        // commands
        ICommand m_turnOn;
        ICommand m_turnOff;

        /// <summary>
        /// Created in OnConnect and disposed in OnDisconnect, so it is null while disconnected.
        /// This is why the abort and cleanup paths test it before use.
        /// </summary>
        SampleEngine m_sampleEngine;
        SequenceEngine m_sequenceEngine;
        /// <summary>
        /// Interactive run started by ScheduleSingleRun. The previous run is disposed when a new
        /// one is scheduled, and the last one is disposed at sequence end.
        /// </summary>
        ISelfInitiatedSample m_lastInteractiveSample;
        /// <summary>
        /// Resume marker: the ID of the last sample added to an overlapped sequence. When
        /// ConvertMethodAndScheduleSequence reschedules, it skips samples up to and including this
        /// one. OnSequenceStart resets it to empty.
        /// </summary>
        string m_lastSampleID = String.Empty;

        // state
        bool m_canRunSample;
        /// <summary>
        /// Set by an Equilibrate broadcast and cleared by an Inject or DirectControlResponse
        /// broadcast; read through WaitForCm.
        /// </summary>
        bool m_waitForCm;       // true: only wait for CM res: 0 (e.g. for direct control)

        /// <summary>
        /// Named values of the standard Ready property: 0 is NotReady and 1 is Ready.
        /// </summary>
        private const string StrNotReady = "NotReady";
        private const string StrReady = "Ready";
#endregion

#region Accessors
        /// <summary>
        /// Becomes true on an Equilibrate broadcast. Becomes false when a sample starts preparing,
        /// runs, acquires data or completes, and when the run is cancelled.
        /// </summary>
        internal bool CanRunSample { get { return m_canRunSample; } }
        /// <summary>
        /// Both accessors are only meaningful after Create, because m_MyDevice is null until then.
        /// </summary>
        internal IDevice AsIDevice()
        {
            return m_MyDevice;
        }
        internal IAuditTrailProcessor AsIAuditTrailProcessor()
        {
            return this;
        } 
#endregion

        /// <summary>
        /// Only stores the driver. Create must run before any other member, because every handler
        /// uses m_MyDevice.
        /// </summary>
        public ICFSystemDevice(ICFDriver driver)
        {
            m_ICFDriver = driver;
        }

        /// <summary>
        /// Builds the host device once. It registers the device under the driver's device name,
        /// attaches the configuration, subscribes the handlers, and creates each property and
        /// command with its value range, named values and default. The capability flags and the
        /// full sequence mode are read from the ICF configuration here and are not refreshed later.
        /// </summary>
        internal IDevice Create(IDDK cmDDK)
        {
            m_MyDevice = cmDDK.CreateDevice(m_ICFDriver.m_DeviceName, 
                                            global::Agilent.ICF.Driver.Properties.Resources.HID_SystemDevice);
            // force NotReady when connection state is changed to Offline 
            m_MyDevice.ImmediateNotReady = true;

            // The 3D views license feature is registered only when the driver requests it.
            if (m_ICFDriver.m_Request3dLicense)
            {
                m_MyDevice.RegisterLicenseFeature(LicenseFeature.Chromeleon_3D_Views);
            }

            // Flattens the configuration XML to one line, turning each CR and each LF into a
            // space, before storing it as additional information. The ChangedConfiguration setter
            // later replaces it.
            string s = m_ICFDriver.ICFConfiguration.Replace('\r', ' ').Replace('\n', ' ');
            m_MyDevice.StoreAdditionalInformation(s);

            // Preflight handlers. Blob-added resolves a run context's method and pretreatment,
            // broadcast checks the program's broadcasts, and transfer-to-run schedules the actual
            // run.
            m_MyDevice.OnPreflightBlobAdded += new PreflightEventHandler(OnPreflightBlobAdded);
            m_MyDevice.OnPreflightBroadcast += new BroadcastEventHandler(m_MyDevice_OnPreflightBroadcast);
            m_MyDevice.OnTransferPreflightToRun += new PreflightEventHandler(OnTransferPreflightToRun);
            m_MyDevice.OnSequenceStart += new SequencePreflightEventHandler(m_MyDevice_OnSequenceStart);
            m_MyDevice.OnSequenceChange += new SequenceChangeEventHandler(m_MyDevice_OnSequenceChange);
            m_MyDevice.OnSequenceEnd += new SequencePreflightEventHandler(m_MyDevice_OnSequenceEnd);
            // This handler is subscribed on the driver's Control object, so Control must already
            // exist when Create runs.
            m_ICFDriver.Control.SequenceLineLocked += new SequenceLineLockEventHandler(Control_SequenceLineLocked);

            // Batch handlers run in this order: Begin, once per sample, then End. Begin creates
            // the shared BatchPreflightCustomData that the other two read, and End clears it.
            m_MyDevice.OnBatchPreflightBegin += new BatchPreflightEventHandler(m_MyDevice_OnBatchPreflightBegin);
            m_MyDevice.OnBatchPreflightSample += new SamplePreflightEventHandler(m_MyDevice_OnBatchPreflightSample);
            m_MyDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(m_MyDevice_OnBatchPreflightEnd);

            // AbortRun is a local command whose handler aborts both the sequence engine and the
            // sample engine.
            ICommand abortRun = m_MyDevice.CreateCommand("AbortRun", global::Agilent.ICF.Driver.Properties.Resources.HID_AbortRun);
            abortRun.OnCommand += abortRun_OnCommand;

            m_supportsSoftConfiguration = m_MyDevice.CreateBooleanProperty("SupportsSoftConfiguration", global::Agilent.ICF.Driver.Properties.Resources.HID_SupportsSoftConfiguration, "No", "Yes");
            // set parameter properties audit level to debug
            m_supportsSoftConfiguration.AuditLevel = AuditLevel.Debug;

            m_supportsPretreatment = m_MyDevice.CreateBooleanProperty("SupportsPretreatment", global::Agilent.ICF.Driver.Properties.Resources.HID_SupportsPretreatment, "No", "Yes");
            // set parameter properties audit level to debug
            m_supportsPretreatment.AuditLevel = AuditLevel.Debug;

            m_supportsFractionCollection = m_MyDevice.CreateBooleanProperty("SupportsFractionCollection", global::Agilent.ICF.Driver.Properties.Resources.HID_SupportsFractionCollection, "No", "Yes");
            // set parameter properties audit level to debug
            m_supportsFractionCollection.AuditLevel = AuditLevel.Debug;

            // A temporary Config parses the driver's configuration XML. The three capability
            // properties are written as 0 or 1, and the full sequence mode is copied out before
            // the using block disposes the Config.
            using (IICConfig activeConfig = new Config())
            {
                activeConfig.Configuration = m_ICFDriver.ICFConfiguration;

                // boolean properties between false/true
                m_supportsSoftConfiguration.Update(activeConfig.SupportsSoftConfiguration ? 1 : 0);
                m_supportsPretreatment.Update(activeConfig.SupportsPretreatment ? 1 : 0);
                m_supportsFractionCollection.Update(activeConfig.SupportsFractionCollection ? 1 : 0);

                m_fullSequenceExecutionMode = activeConfig.FullSequenceExecutionMode;
            }

            // parameter properties
            ITypeInt typeConnectionState = cmDDK.CreateInt(
                (int)ConnectionStates.Offline,
                (int)ConnectionStates.Online
            );

            // named values are optional, but usefull in the activity log
            // (without named values, *ID* would be displayed)
            typeConnectionState.AddNamedValue(ConnectionStates.Offline.ToString(), (int)ConnectionStates.Offline);
            typeConnectionState.AddNamedValue(ConnectionStates.Online.ToString(), (int)ConnectionStates.Online);

            // create and register the new property with CM; as read-only property from the SQL point of view
            m_connectionState = m_MyDevice.CreateProperty("ConnectionState", global::Agilent.ICF.Driver.Properties.Resources.HID_ConnectionState, typeConnectionState);

            // ------------------------------------
            ITypeInt typeErrorState = cmDDK.CreateInt(
                (int)ErrorStates.Ok,
                (int)ErrorStates.Error
            );
            // Like ConnectionState, the error, ready and run state properties have no set handler.
            // Only the On*State callbacks update them, and each update is followed by
            // CalculateReady.
            typeErrorState.AddNamedValue(ErrorStates.Ok.ToString(), (int)ErrorStates.Ok);
            typeErrorState.AddNamedValue(ErrorStates.Error.ToString(), (int)ErrorStates.Error);
            m_errorState = m_MyDevice.CreateProperty("ErrorState", global::Agilent.ICF.Driver.Properties.Resources.HID_ErrorState, typeErrorState);

            // ------------------------------------
            ITypeInt typeReadyState = cmDDK.CreateInt(
                (int)ReadyStates.Ready,
                (int)ReadyStates.NotReady
            );
            typeReadyState.AddNamedValue(ReadyStates.Ready.ToString(), (int)ReadyStates.Ready);
            typeReadyState.AddNamedValue(ReadyStates.NotReady.ToString(), (int)ReadyStates.NotReady);
            m_readyState = m_MyDevice.CreateProperty("ReadyState", global::Agilent.ICF.Driver.Properties.Resources.HID_ReadyState, typeReadyState);

            // ------------------------------------
            ITypeInt typeRunState = cmDDK.CreateInt(
                (int)RunStates.Idle,
                (int)RunStates.InterActiveRun
            );
            // The run state range spans Idle to InterActiveRun, and each member listed here gets a
            // name. RunStateOK treats only Idle and RampingUpToStandby as ready.
            typeRunState.AddNamedValue(RunStates.Idle.ToString(), (int)RunStates.Idle);
            typeRunState.AddNamedValue(RunStates.Standby.ToString(), (int)RunStates.Standby);
            typeRunState.AddNamedValue(RunStates.RampingUpToStandby.ToString(), (int)RunStates.RampingUpToStandby);
            typeRunState.AddNamedValue(RunStates.Running.ToString(), (int)RunStates.Running);
            typeRunState.AddNamedValue(RunStates.ErrorAbort.ToString(), (int)RunStates.ErrorAbort);
            typeRunState.AddNamedValue(RunStates.InterActiveRun.ToString(), (int)RunStates.InterActiveRun);
            m_runState = m_MyDevice.CreateProperty("RunState", global::Agilent.ICF.Driver.Properties.Resources.HID_RunState, typeRunState);

            // ------------------------------------
            ITypeInt typeRunMode = cmDDK.CreateInt(
                (int)RunMode.Analytical,
                (int)RunMode.Micro
            );
            typeRunMode.AddNamedValue(RunMode.Analytical.ToString(),   (int)RunMode.Analytical);
            typeRunMode.AddNamedValue(RunMode.Preparative.ToString(), (int)RunMode.Preparative);
            typeRunMode.AddNamedValue(RunMode.Micro.ToString(), (int)RunMode.Micro);
            m_runMode = m_MyDevice.CreateProperty("Mode", global::Agilent.ICF.Driver.Properties.Resources.HID_Mode, typeRunMode);
            // Mode, InjectionMode and VolumeSpecification take user writes through set handlers
            // that store any non-null value. The int type's range limits what can be written. Mode
            // starts as Analytical.
            m_runMode.OnSetProperty += new SetPropertyEventHandler(m_runMode_OnSetProperty);
            m_runMode.Update((int)RunMode.Analytical);

            // ------------------------------------
            if (m_ICFDriver.InjectorPresent)
            {
                //enum members without ICF equivalent
                ITypeInt typeInjection = cmDDK.CreateInt(
                    (int)InjectionMode.External,
                    (int)InjectionMode.Standard
                );
                // With an injector present the range runs from External to Standard, and Standard
                // is the default.
                typeInjection.AddNamedValue(InjectionMode.External.ToString(), (int)InjectionMode.External);
                typeInjection.AddNamedValue(InjectionMode.Standard.ToString(), (int)InjectionMode.Standard);
                m_injectionMode = m_MyDevice.CreateProperty("InjectionMode", global::Agilent.ICF.Driver.Properties.Resources.HID_InjectionMode, typeInjection);
                m_injectionMode.OnSetProperty += new SetPropertyEventHandler(m_injectionMode_OnSetProperty);
                m_injectionMode.Update((int)InjectionMode.Standard);
            }
            else
            {
                //enum member OldInterface is ignored (we don't want to confuse the user)
                ITypeInt typeInjection = cmDDK.CreateInt(
                    (int)InjectionMode.External,
                    (int)InjectionMode.External
                );
                // Without an injector the range holds only External, so the injection mode cannot
                // be set to anything else.
                typeInjection.AddNamedValue(InjectionMode.External.ToString(), (int)InjectionMode.External);
                m_injectionMode = m_MyDevice.CreateProperty("InjectionMode", global::Agilent.ICF.Driver.Properties.Resources.HID_InjectionMode, typeInjection);
                m_injectionMode.OnSetProperty += new SetPropertyEventHandler(m_injectionMode_OnSetProperty);
                m_injectionMode.Update((int)InjectionMode.External);
            }

            // ------------------------------------
            ITypeInt typeVolume = cmDDK.CreateInt(0, 1); //no flow -> integer required
            typeVolume.AddNamedValue("VolumeAsMethod", 0);
            typeVolume.AddNamedValue("VolumeFromInjectionList", 1);
            m_volumeSpecification = m_MyDevice.CreateProperty("VolumeSpecification", global::Agilent.ICF.Driver.Properties.Resources.HID_VolumeSpecification, typeVolume);
            m_volumeSpecification.OnSetProperty += new SetPropertyEventHandler(m_volumeSpecification_OnSetProperty);
            // By default the injection volume is taken from the injection list (value 1) rather
            // than from the method (value 0).
            m_volumeSpecification.Update((int)VolumeSpecification.VolumeFromInjectionList);

            // ------------------------------------
            ITypeInt typeOverlapping = cmDDK.CreateInt(0, 1); //no flow -> integer required
            typeOverlapping.AddNamedValue("Disabled", 0);
            typeOverlapping.AddNamedValue("Enabled", 1);
            m_overlappingProperty = m_MyDevice.CreateProperty("Overlapping", global::Agilent.ICF.Driver.Properties.Resources.HID_Overlapping, typeOverlapping);
            // Starts as Disabled (0). FullSequenceStartAndDownload, OnSequenceStart and
            // OnSequenceEnd run the pre- and post-sequence phases only while this stays Disabled.
            m_overlappingProperty.Update((int)Overlapping.Disabled);
            m_overlappingProperty.OnSetProperty += new SetPropertyEventHandler(m_OverlappingProperty_OnSetProperty);

            // ------------------------------------
            // InitializedForRun (ICF v1.3)
            ITypeInt typeInitializedForRun = cmDDK.CreateInt(0, 1); //no flow -> integer required
            typeInitializedForRun.AddNamedValue("No", 0);
            typeInitializedForRun.AddNamedValue("Yes", 1);
            m_isInitializedForRun = m_MyDevice.CreateProperty("IsInitializedForRun", global::Agilent.ICF.Driver.Properties.Resources.HID_IsInitializedForRun, typeInitializedForRun);
            // IsInitializedForRun and IsReadyForInjection start at No. Every abort and every
            // CancelRun resets them to No, and both must be Yes before CalculateReady reports
            // Ready.
            m_isInitializedForRun.Update((int)ToggleState.No);

            // ------------------------------------
            // IsReadyForInjection (ICF v1.3)
            ITypeInt typeIsReadyForInjection = cmDDK.CreateInt(0, 1); //no flow -> integer required
            typeIsReadyForInjection.AddNamedValue("No", 0);
            typeIsReadyForInjection.AddNamedValue("Yes", 1);
            m_isReadyForInjection = m_MyDevice.CreateProperty("IsReadyForInjection", global::Agilent.ICF.Driver.Properties.Resources.HID_IsReadyForInjection, typeIsReadyForInjection);
            m_isReadyForInjection.Update((int)ToggleState.No);
            
            // ------------------------------------
            // Ready
            ITypeInt typeReady = cmDDK.CreateInt(0, 1);
            typeReady.AddNamedValue(StrNotReady, 0);
            typeReady.AddNamedValue(StrReady, 1);
            // Ready is the host's standard property, not a custom one. Within this class only
            // CalculateReady writes it after creation. It starts at 0, so the device reports not
            // ready until the state callbacks have arrived.
            m_ready = m_MyDevice.CreateStandardProperty(StandardPropertyID.Ready, typeReady);
            m_ready.Update(0); // default to not ready
            m_ready.AuditLevel = AuditLevel.Advanced; // we always want to audit Ready property (self-defined from ICF)
            m_ready.HelpText = global::Agilent.ICF.Driver.Properties.Resources.HID_Ready; // override std prop help text with ICFDriver help text

            // ------------------------------------
            // ICFVersion
            ITypeString typeICFVersion = cmDDK.CreateString(21);
            m_icfVersion = m_MyDevice.CreateProperty("ICFVersion", global::Agilent.ICF.Driver.Properties.Resources.HID_ICFVersion, typeICFVersion);
            // The version is read once at creation and never refreshed.
            m_icfVersion.Update(ICFVersion());

            // ------------------------------------
            m_turnOn = m_MyDevice.CreateCommand("TurnOn", global::Agilent.ICF.Driver.Properties.Resources.HID_TurnOn);
            // Both commands forward to Control and turn any failure into an error audit message
            // instead of an exception.
            m_turnOn.AuditLevel = AuditLevel.Expert;
            m_turnOn.OnCommand += new CommandEventHandler(m_turnOn_OnCommand);

            // ------------------------------------
            m_turnOff = m_MyDevice.CreateCommand("TurnOff", global::Agilent.ICF.Driver.Properties.Resources.HID_TurnOff);
            m_turnOff.AuditLevel = AuditLevel.Expert;
            m_turnOff.OnCommand += new CommandEventHandler(m_turnOff_OnCommand);

            // ------------------------------------
            // broadcasts
            m_MyDevice.OnBroadcast += new BroadcastEventHandler(m_MyDevice_OnBroadcast);
            
            return m_MyDevice;
        }

        /// <summary>
        /// Logs at Debug level the line number that the control reports as locked.
        /// </summary>
        void Control_SequenceLineLocked(object sender, SequenceLineLockEventArgs args)
        {
            m_MyDevice.AuditMessage(AuditLevel.Debug,
                                  String.Format("Sequence line locked: {0}", m_ICFDriver.Control.RequestLockedSequenceLineNumber()));
        }

        void m_turnOn_OnCommand(CommandEventArgs args)
        {
            try
            {
                m_ICFDriver.Control.TurnOn();
            }
            catch (Exception)
            {
                // The exception details are dropped; only the generic driver-call-failed text
                // reaches the audit trail.
                string msg = String.Format(Properties.Resources.ERR_IcfDriverCallFailed);
                m_MyDevice.AuditMessage(AuditLevel.Error, msg);
            }
        }

        void m_turnOff_OnCommand(CommandEventArgs args)
        {
            try
            {
                m_ICFDriver.Control.TurnOff();
            }
            catch (Exception)
            {
                string msg = String.Format(Properties.Resources.ERR_IcfDriverCallFailed);
                m_MyDevice.AuditMessage(AuditLevel.Error, msg);
            }
        }

        /// <summary>
        /// Builds the version string from the VERSIONMAJOR, VERSIONMINOR and VERSIONBUILD registry
        /// values under the instrument key. Registry.GetValue returns the default 0 when a value
        /// name is missing. The private part is fixed at 0 and passed third, before build: major 2,
        /// minor 1 and build 55 reach the resource format as 2, 1, 0, 55.
        /// </summary>
        string ICFVersion()
        {
            string keyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Agilent Technologies\InstrumentControlFramework\Inst1";
            string chosenKeyValueName;
            int majorBuildVersion;
            int minorBuildVersion;
            int build;
            int private_part;

            chosenKeyValueName = "VERSIONMAJOR";
            majorBuildVersion = (int)Microsoft.Win32.Registry.GetValue(keyName, chosenKeyValueName, 0);

            chosenKeyValueName = "VERSIONMINOR";
            minorBuildVersion = (int)Microsoft.Win32.Registry.GetValue(keyName, chosenKeyValueName, 0);

            chosenKeyValueName = "VERSIONBUILD";
            build = (int)Microsoft.Win32.Registry.GetValue(keyName, chosenKeyValueName, 0);

            private_part = 0;

            string versionString = string.Format(global::Agilent.ICF.Driver.Properties.Resources.FMT_ICFVersion, majorBuildVersion, minorBuildVersion,
                                                private_part, build);
            return versionString;
        }

        /// <summary>
        /// Returns true when any step of the program is an Inject broadcast step. Other step types
        /// are skipped, and an empty program gives false.
        /// </summary>
        bool ContainsInject(IProgramSteps steps)
        {
            foreach (IProgramStep step in steps)
            {
                IBroadcastStep broadcastStep = step as IBroadcastStep;
                if (broadcastStep != null)
                {
                    if (broadcastStep.Broadcast == Broadcast.Inject)
                    {
                        return true;
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Checks each broadcast found during preflight. tmpRequest is set for a broadcast at or
        /// before time zero, in a sample or semantic check whose program has no Inject step. Only
        /// the Hold case uses tmpRequest, and a Hold in that position is accepted without a
        /// message.
        /// </summary>
        private void m_MyDevice_OnPreflightBroadcast(BroadcastEventArgs args)
        {
            // Request for Resolution
            bool tmpRequest = false;

            // broadcast is inside MS: check if there is something before the broadcast
            bool containsInject = ContainsInject(args.RunContext.ProgramSteps);
            //for preparative fraction collection in run main mode
            //in the presence of broadcast, the default sample program step is removed...
            if ((args.RunContext.IsSemanticCheck || args.RunContext.IsSample))
            {
                // Example: a Hold at 0.00 min (0 hundredths) in a sample with no Inject step sets
                // tmpRequest and passes. The same Hold at 1.00 min (6000 hundredths) reaches the
                // error below.
                if (args.RunContext.ProgramTime.HundredthSeconds <= 0 && !containsInject)
                {
                    tmpRequest = true;
                }
            }
                       
            switch (args.Broadcast)
            {
                case Broadcast.Hold:
                    if (tmpRequest)
                        break;
                    m_MyDevice.AuditMessage(AuditLevel.Error, global::Agilent.ICF.Driver.Properties.Resources.ERR_HoldNotSupported);
                    break;
                // StopPump is rejected at any time and in any context.
                case Broadcast.StopPump:
                    m_MyDevice.AuditMessage(AuditLevel.Error, global::Agilent.ICF.Driver.Properties.Resources.ERR_StopflowNotSupported);
                    break;
                // Inject is allowed only at exactly time zero; any other time, such as 50
                // hundredths, logs an error. Broadcasts not listed in this switch are accepted.
                case Broadcast.Inject:
                    if (args.RunContext.ProgramTime.HundredthSeconds != 0)
                    {
                        m_MyDevice.AuditMessage(AuditLevel.Error, global::Agilent.ICF.Driver.Properties.Resources.ERR_InjectNotAtNull);
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes the last path segment, so "a/seq/s1" gives "a/seq". The URL must contain a '/',
        /// because otherwise LastIndexOf returns -1 and Substring rejects a negative length.
        /// </summary>
        string SequenceFrom(string localUrl)
        {
            return localUrl.Substring(0, localUrl.LastIndexOf('/'));
        }

        /// <summary>
        /// Returns the last segment of the sequence path, so "a/seq/s1" gives "seq". It names the
        /// sequence in error messages.
        /// </summary>
        string SequenceShortNameFrom(string localUrl)
        {
            string sequence = SequenceFrom(localUrl);
            return sequence.Substring(sequence.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Prepares the shared batch custom data. When the injector is a 7697A, it also checks how
        /// the injector's use is spread over the batch. HS7697ConfiguredButNotUsed can be set only
        /// by unused samples of the first sequence in the batch, because comingFromBeginning is
        /// cleared at the first sequence change and never set again. When the flag is set,
        /// OnBatchPreflightEnd skips its checks.
        /// </summary>
        private void m_MyDevice_OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            if (args != null && args.BatchPreflight != null)
            {
                // Asks the host to keep sending sample preflight updates for this batch.
                args.BatchPreflight.UpdatesWanted = true;

                // Custom data already on the batch is reused, and the flag below is reset either
                // way.
                if (args.BatchPreflight.CustomData == null)
                {
                    args.BatchPreflight.CustomData = new BatchPreflightCustomData();
                }
                BatchPreflightCustomData batchCustomData = args.BatchPreflight.CustomData as BatchPreflightCustomData;
                batchCustomData.HS7697ConfiguredButNotUsed = false;

                // H7697A: check whether entry is configured but not used
                if(m_ICFDriver.FindInjector() != null && m_ICFDriver.FindInjector().Is7697A())
                {
                    string lastSequence = "";
                    bool sequenceWithUsedHS = false;
                    bool sequenceWithUnusedHS = false;
                    bool sawUnusedHSMessage = false;	// no need for multiple messages per sequence
                    bool comingFromBeginning = true;
                    foreach (IBatchEntryPreflight iPreflight in args.BatchPreflight.Entries)
                    {
                        if (iPreflight != null && iPreflight.RunContext != null && iPreflight.RunContext.IsSample)
                        {
                            ISamplePreflight samplePreflight = iPreflight as ISamplePreflight;
                            if (samplePreflight != null)
                            {
                                // The per-sequence flags are reset when the sequence path changes.
                                // The first sample only records its path, because lastSequence is
                                // still empty.
                                if (!lastSequence.Equals(SequenceFrom(samplePreflight.LocalUrl)) && !lastSequence.Equals(""))
                                {
                                    sequenceWithUsedHS = false;
                                    sequenceWithUnusedHS = false;
                                    sawUnusedHSMessage = false;
                                    comingFromBeginning = false;
                                }
                                lastSequence = SequenceFrom(samplePreflight.LocalUrl);

                                ICFDriverCustomData cfdrivCustomData = iPreflight.RunContext.CustomData as ICFDriverCustomData;
                                if (cfdrivCustomData != null)
                                {
                                    // InjectorNotInUse in the run's custom data marks a sample
                                    // that does not use the configured injector.
                                    if (cfdrivCustomData.InjectorNotInUse)
                                    {
                                        // no H7697A used in this sample.
                                        if (comingFromBeginning)
                                        {
                                            batchCustomData.HS7697ConfiguredButNotUsed = true;
                                        }
                                        sequenceWithUnusedHS = true;
                                    }
                                    else
                                    {
                                        sequenceWithUsedHS = true;
                                    }
                                    
                                    // A sequence that mixes samples using the injector with
                                    // samples not using it gets one error. For used, unused,
                                    // unused, the error is logged at the second sample, and
                                    // sawUnusedHSMessage suppresses it for the third.
                                    if (sequenceWithUsedHS && sequenceWithUnusedHS && !sawUnusedHSMessage)
                                    {
                                        string strMessage = String.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_SamplerNotUsedExclusivelyInSequence,
                                                                          SequenceShortNameFrom(samplePreflight.LocalUrl));
                                        m_MyDevice.AuditMessage(AuditLevel.Error, strMessage);
                                        sawUnusedHSMessage = true;
                                    }
                                }
                            }
                        }
                    }
                }//Check whether entry is configured but not used
            }
            //enable warnings
            m_WarnExternalBlankRun = true;
            // These latches are re-armed outside the null check, so they are reset even for a
            // batch without preflight data.
            m_ErrorStandardBlankRun = true;
        }

        /// <summary>
        /// Per-sample preflight. Samples that don't use the injector are skipped entirely,
        /// including eluent accounting. For all other samples it checks that the program really
        /// injects and adds the sample's consumption to the batch totals.
        /// </summary>
        private void m_MyDevice_OnBatchPreflightSample(SamplePreflightEventArgs args)
        {
            ICFDriverCustomData cfdrivCustomData = args.SamplePreflight.RunContext.CustomData as ICFDriverCustomData;
            if (cfdrivCustomData != null && cfdrivCustomData.InjectorNotInUse)
            {
                // no H7697A, quit
                return;
            }

            //ExtractMethod
            PreflightInfoExtractor extractor = new PreflightInfoExtractor(this, args.SamplePreflight, null);
            //blank run checks
            if (extractor.InjectionMode == InjectionMode.External)
            {
                // A program counts as a blank run unless it has an Inject step, and an AutoBlank
                // step in an analysis sample marks it as a blank run again. Steps are read in
                // order and each matching step overwrites the result. So Inject followed by
                // AutoBlank ends true, while AutoBlank followed by Inject ends false.
                bool error = true;
                foreach (IProgramStep step in args.SamplePreflight.RunContext.ProgramSteps)
                {
                    IBroadcastStep bstep = step as IBroadcastStep;
                    if (bstep != null)
                    {
                        if (bstep.Broadcast == Broadcast.Inject)
                            error = false;
                        if (bstep.Broadcast == Broadcast.AutoBlank && args.SamplePreflight.SampleType == SampleType.AnalysisSample)
                            error = true;
                    }
                }
                // With external injection a blank run only produces a warning, and only for the
                // first such sample in the batch. The Standard branch below runs the same check
                // and reports at error level.
                if (error)
                {
                    if (m_WarnExternalBlankRun)
                    {
                        m_MyDevice.AuditMessage(AuditLevel.Warning, global::Agilent.ICF.Driver.Properties.Resources.WARN_ExternalBlankRun);
                    }
                    m_WarnExternalBlankRun = false;
                }
            }
            if (extractor.InjectionMode == InjectionMode.Standard)
            {
                bool error = true;
                foreach (IProgramStep step in args.SamplePreflight.RunContext.ProgramSteps)
                {
                    IBroadcastStep bstep = step as IBroadcastStep;
                    if (bstep != null)
                    {
                        if (bstep.Broadcast == Broadcast.Inject)
                            error = false;
                        if (bstep.Broadcast == Broadcast.AutoBlank && args.SamplePreflight.SampleType == SampleType.AnalysisSample)
                            error = true;
                    }
                }
                if (error)
                {
                    if (m_ErrorStandardBlankRun)
                    {
                        m_MyDevice.AuditMessage(AuditLevel.Error, global::Agilent.ICF.Driver.Properties.Resources.ERR_StandardBlankRun);
                    }
                    m_ErrorStandardBlankRun = false;
                }
            }

            //Elluent Consumption
            BatchPreflightCustomData custom = args.BatchPreflight.CustomData as BatchPreflightCustomData;
            // Totals are keyed by the percentage label alone ("%A" to "%D"). The same label from
            // two devices therefore shares one entry, which keeps the first device's ID and units.
            System.Collections.Generic.Dictionary<string, EluentConsumptionData> data = custom.EluentConsumptionDataMap;

            foreach (EluentConsumptionData newData in extractor.EluentConsumptionData)
            {
                // DuringRun adds up across samples, while AfterRun keeps the latest sample's
                // value. Example: %A with 10 and 12 during the run and 3 and 5 after it ends at 22
                // and 5. Nullable addition makes the total null as soon as one sample's value is
                // null.
                if (data.ContainsKey(newData.Percentage))
                {
                    EluentConsumptionData oldData = data[newData.Percentage];
                    oldData.DuringRun = oldData.DuringRun + newData.DuringRun;
                    data[newData.Percentage].AfterRun = newData.AfterRun;
                } 
                else
                {
                    // A new label gets a fresh entry filled with the sample's values, so later
                    // additions change only the batch's own object.
                    data[newData.Percentage] = new EluentConsumptionData(newData.DeviceID, newData.Percentage);
                    data[newData.Percentage].FlowUnitDuringRun = newData.FlowUnitDuringRun;
                    data[newData.Percentage].FlowUnitAfterRun = newData.FlowUnitAfterRun;
                    data[newData.Percentage].DuringRun = newData.DuringRun;
                    data[newData.Percentage].AfterRun = newData.AfterRun;
                }
            }
        }

        /// <summary>
        /// Finishes the batch. It runs the online and overlap checks and reports eluent totals on
        /// each pump device. Then it drops the batch data and disposes each resolved method and
        /// pretreatment. The checks and totals are skipped when Begin flagged the 7697A as
        /// configured but unused, but the cleanup always runs.
        /// </summary>
        void m_MyDevice_OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            BatchPreflightCustomData custom = args.BatchPreflight.CustomData as BatchPreflightCustomData;
            if (custom != null && !custom.HS7697ConfiguredButNotUsed)
            {
                try
                {
                    // A MissingMethodException means a method needed by the checks is missing from
                    // the loaded ICF assembly. It becomes an unsupported-version error instead of
                    // breaking the preflight.
                    m_MyDevice_OnBatchPreflightEnd_Impl(args);
                }
                catch (MissingMethodException)
                {
                    string strMessage = String.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_UnsupportedICFVersion);
                    m_MyDevice.AuditMessage(AuditLevel.Error, strMessage);
                }

                // Totals are formatted with the invariant culture, and a null value is shown as
                // the localized unknown text. An entry is reported only when at least one of its
                // values is known, on the audit trail of the device whose ID it carries.
                foreach (KeyValuePair<String, EluentConsumptionData> pair in custom.EluentConsumptionDataMap)
                {
                    string flow = pair.Value.DuringRun.HasValue
                        ? pair.Value.DuringRun.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                        : global::Agilent.ICF.Driver.Properties.Resources.unknown;
                    string flowUnit = pair.Value.FlowUnitDuringRun;
                    string percentage = pair.Value.Percentage;
                    string endflow = pair.Value.AfterRun.HasValue
                        ? pair.Value.AfterRun.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)
                        : global::Agilent.ICF.Driver.Properties.Resources.unknown;
                    string endflowUnit = pair.Value.FlowUnitAfterRun;

                    if (pair.Value.DuringRun != null || pair.Value.AfterRun != null)
                    {
                        string strMessage = String.Format(global::Agilent.ICF.Driver.Properties.Resources.MSG_EluentConsumption, flow, flowUnit, percentage, endflow, endflowUnit);
                        m_ICFDriver.FindDevice(pair.Value.DeviceID).AuditMessage(AuditLevel.Normal, strMessage);
                    }
                }
            }

            // Cleared so that the next batch's Begin creates fresh totals and flags.
            args.BatchPreflight.CustomData = null;

            // Removal of temporary methods //
            // avoid remaining data in Chromeleon object store             //
            foreach (IBatchEntryPreflight entryPreflight in args.BatchPreflight.Entries)
            {
                // Each entry's resolved method and pretreatment is disposed and set to null, so
                // nothing created during preflight remains. ResolveUnresolvedMethodAndPretreatment
                // rebuilds them when they are needed again.
                ICFDriverCustomData dataEntryPreflight = entryPreflight.RunContext.CustomData as ICFDriverCustomData;
                if (dataEntryPreflight != null && dataEntryPreflight.SystemDeviceCustomData != null && dataEntryPreflight.SystemDeviceCustomData.ResolvedMethod != null)
                {
                    dataEntryPreflight.SystemDeviceCustomData.ResolvedMethod.Dispose();
                    dataEntryPreflight.SystemDeviceCustomData.ResolvedMethod = null;
                }

                if (dataEntryPreflight != null && dataEntryPreflight.SystemDeviceCustomData != null && dataEntryPreflight.SystemDeviceCustomData.ResolvedPretreatment != null)
                {
                    dataEntryPreflight.SystemDeviceCustomData.ResolvedPretreatment.Dispose();
                    dataEntryPreflight.SystemDeviceCustomData.ResolvedPretreatment = null;
                }
            }
        }

        /// <summary>
        /// The online check runs only when the driver requires an online instrument and the first
        /// entry is not a pre-execution check. Only the first failing condition is reported, in
        /// this order: offline, error, standby, not ready (a warning), not idle. A null property
        /// value skips its condition.
        /// </summary>
        void m_MyDevice_OnBatchPreflightEnd_Impl(BatchPreflightEventArgs args)
        {
            //Online Check
            if (m_ICFDriver.RequireOnline && args != null && args.BatchPreflight != null && args.BatchPreflight.Entries.Count > 0
                && args.BatchPreflight.Entries[0] != null && args.BatchPreflight.Entries[0].RunContext != null
                && !args.BatchPreflight.Entries[0].RunContext.IsPreExecCheck)
            {
                if (m_connectionState.Value != null && m_connectionState.Value != (int)ConnectionStates.Online)
                    m_MyDevice.AuditMessage(AuditLevel.Error, global::Agilent.ICF.Driver.Properties.Resources.ERR_InstrumentOffline);
                else if (m_errorState.Value != null && m_errorState.Value == (int)ErrorStates.Error)
                    m_MyDevice.AuditMessage(AuditLevel.Error, global::Agilent.ICF.Driver.Properties.Resources.ERR_InstrumentError);
                else if (m_runState.Value != null && m_runState.Value == (int)RunStates.Standby)
                    m_MyDevice.AuditMessage(AuditLevel.Error, global::Agilent.ICF.Driver.Properties.Resources.ERR_InstrumentStandby);
                else if (m_readyState.Value != null && m_readyState.Value != (int)ReadyStates.Ready)
                    m_MyDevice.AuditMessage(AuditLevel.Warning, global::Agilent.ICF.Driver.Properties.Resources.WARN_InstrumentNotReady);
                else if (m_runState.Value != null && m_runState.Value != (int)RunStates.Idle)
                    m_MyDevice.AuditMessage(AuditLevel.Error, global::Agilent.ICF.Driver.Properties.Resources.ERR_InstrumentNotIdle);
            }

            //find the first sample preflight; can be null
            ISamplePreflight firstSample = null;
            // The first entry whose run context is a sample decides which overlap branch runs.
            // With no sample, overlapping is treated as off.
            foreach (IBatchEntryPreflight entryPreflight in args.BatchPreflight.Entries)
            {
                if (entryPreflight.RunContext.IsSample)
                {
                    firstSample = entryPreflight as ISamplePreflight;
                    break;
                }
            }

            // default: do not try overlapping 
            bool overlaps = false;
            // change value, if there is a first sample
            if (firstSample != null)
            {
                PreflightInfoExtractor firstSampleinfo = new PreflightInfoExtractor(this, firstSample, null);
                overlaps = firstSampleinfo.OverlappingEnabled;
            }

            if (overlaps)
            {
                ////////////////////////
                // overlapping enabled
                ////////////////////////
                string localURL = null;
                string unresolvedMethod = null;
                string unresolvedPretreatment = null;
                bool? overlappingEnabled = null;

                // With overlapping on, all samples of one sequence must agree on overlap mode,
                // unresolved method and unresolved pretreatment. The first sample sets each
                // baseline, and the first mismatch logs one error and stops the scan.
                foreach (IBatchEntryPreflight entryPreflight in args.BatchPreflight.Entries)
                {
                    if (entryPreflight.RunContext.IsSample)
                    {
                        ISamplePreflight samplePreflight = entryPreflight as ISamplePreflight;
                        if (samplePreflight != null)
                        {
                            //do not allow mixed sequences
                            if (localURL == null)
                            {
                                localURL = SequenceFrom(samplePreflight.LocalUrl);
                            }
                            else if (localURL != SequenceFrom(samplePreflight.LocalUrl))
                            {
                                // When the sequence path changes, the baselines are reset, so each
                                // sequence in the batch is compared only with itself.
                                unresolvedMethod = null;
                                unresolvedPretreatment = null;
                                overlappingEnabled = null;
                            }
                        }

                        PreflightInfoExtractor extractor = new PreflightInfoExtractor(this, samplePreflight, null);

                        //for the first sample, use the method from this sample => initalize overlappingEnabled
                        //for other samples, check that this sample's method has
                        //the same overlap mode (otherwise fail)
                        if (overlappingEnabled == null)
                        {
                            overlappingEnabled = extractor.OverlappingEnabled;
                        }
                        else
                        {
                            if (overlappingEnabled != extractor.OverlappingEnabled)
                            {
                                string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_OverlappingMixedEnabled);
                                m_MyDevice.AuditMessage(AuditLevel.Error, msg);
                                break;
                            }
                        }

                        // Example: methods M1, M1, M2 in one sequence log an error at the third
                        // sample, and no further samples are checked.
                        if (unresolvedMethod == null)
                        {
                            unresolvedMethod = Helpers.ExtractUnresolvedMethod(entryPreflight.RunContext);
                        }
                        else if (unresolvedMethod != Helpers.ExtractUnresolvedMethod(entryPreflight.RunContext))
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_OverlappingMixedMethods);
                            m_MyDevice.AuditMessage(AuditLevel.Error, msg);
                            break;
                        }
                        if (unresolvedPretreatment == null)
                        {
                            unresolvedPretreatment = Helpers.ExtractUnresolvedPretreatment(entryPreflight.RunContext);
                        }
                        else if (unresolvedPretreatment != Helpers.ExtractUnresolvedPretreatment(entryPreflight.RunContext))
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_OverlappingMixedPretreatments);
                            m_MyDevice.AuditMessage(AuditLevel.Error, msg);
                            break;
                        }                                
                    }
                }
            }
            else
            {
                /////////////////////////////////////
                // overlapping (likely) not enabled
                /////////////////////////////////////

                //we only complain if the method says overlapping is enabled
                foreach (IBatchEntryPreflight entryPreflight in args.BatchPreflight.Entries)
                {
                    // With overlapping off it only warns, and only once, when some entry's
                    // resolved method has an overlap-capable first injector.
                    ICFDriverCustomData data = entryPreflight.RunContext.CustomData as ICFDriverCustomData;
                    ICFSystemDeviceCustomData sdd = data.SystemDeviceCustomData;
                    IICMethod method = sdd.ResolvedMethod;

                    if (method != null && method.Injectors.GetLength(0) > 0 && method.Injectors[0] != null && method.Injectors[0].IsOverlapMethod())
                    {
                        string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.WARN_OverlappableMethodFound);
                        m_MyDevice.AuditMessage(AuditLevel.Warning, msg);
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns true when the injector is a 7697A and at least one entry of the sequence does
        /// not use it. The sequence start, change and end handlers then leave that sequence alone.
        /// </summary>
        bool Is7697ConfiguredButNotUsed(SequencePreflightEventArgs args)
        {
            bool sequenceNot7697 = false;
            if (m_ICFDriver.FindInjector() != null && m_ICFDriver.FindInjector().Is7697A())
            {
                // we need this for full sequence mode
                foreach (IBatchEntryPreflight iPreflight in args.SequencePreflight.Entries)
                {
                    if (iPreflight != null && iPreflight.RunContext != null)
                    {
                        ICFDriverCustomData cfdrivCustomData = iPreflight.RunContext.CustomData as ICFDriverCustomData;
                        if (cfdrivCustomData != null && cfdrivCustomData.InjectorNotInUse)
                        {
                            // no H7697A used in this sample. Might contain non-7697 devices!
                            sequenceNot7697 = true;
                        }
                    }
                }
            }
            return sequenceNot7697;
        }

        // forwards broadcast to device, when using the interactive mode of the device, a sequence is not running
        private void m_MyDevice_OnBroadcast(BroadcastEventArgs args)
        {
            // Reacts to host broadcasts outside preflight. Equilibrate sets the termination
            // timeout to 120, starts waiting for the host and allows a sample to run.
            switch (args.Broadcast)
            {
                case Broadcast.Equilibrate:
                    m_MyDevice.TerminationTimeout = 120;
                    m_waitForCm = true;
                    m_canRunSample = true;
                    break;
                // Inject and DirectControlResponse end the wait that Equilibrate started.
                case Broadcast.Inject:
                    m_waitForCm = false;
                    break;
                case Broadcast.DirectControlResponse:
                    m_waitForCm = false;
                    break;
                // CancelRun first lets ScheduleMoreChromeleonSamples restart scheduling if the
                // overlapped sequence had completed. It then blocks further runs and resets the
                // two run-readiness flags.
                case Broadcast.CancelRun:
                    ScheduleMoreChromeleonSamples();
                    m_canRunSample = false;
                    m_isReadyForInjection.Update((int)ToggleState.No);
                    m_isInitializedForRun.Update((int)ToggleState.No);
                    break;
                case Broadcast.AbortRun:
                // These CM generated messages implie an error progress in CM. 
                // If a sequence is currently transfered a wrong sequence is started!
                // So abort current sequence to circumvent the error in CM.
                case Broadcast.NonRelevantProgramError:
                case Broadcast.IntegratorCritical:
                case Broadcast.ShutdownRequested:
                case Broadcast.HardwareError:
                    // The sequence is aborted before the current run. QuitControl below aborts
                    // only the sequence and leaves a running sample alone.
                    AbortSequence();
                    AbortRun();
                    break;
                case Broadcast.QuitControl:
                    //Notification aborts sequence
                    AbortSequence();
                    break;
                case Broadcast.Start:
                case Broadcast.Stop:
                case Broadcast.ReadyToEquilibrate:
                case Broadcast.NonFatalInstrumentError:
                default:
                    break;
            }
        }

        /// <summary>
        /// Restarts full sequence mode after a sequence change. It marks all samples as preparing,
        /// downloads the rebuilt sample list (which also starts full sequence mode), and runs the
        /// pre-sequence phase unless overlapping is enabled. OnTransferPreflightToRun calls it
        /// right after FullSequenceEnd, so the Start and End calls stay paired.
        /// </summary>
        void FullSequenceStartAndDownload()
        {
            // reset all samples status to unknown 
            CurrentSequence currentSequence = new CurrentSequence(m_currentSequencePreflight);
            currentSequence.SetAllSamplesPreparing();

            DownloadFullSequence();

            // overlapping (do not execute Pre & Post twice for GUI control)
            if (m_overlappingProperty.Value == (int)Overlapping.Disabled)
            {
                PerformPreSequence();// perform Pre
            }
        }

        /// <summary>
        /// Closes the current full sequence: the post phase runs first, then EndFullSequenceMode
        /// with CompletedSuccessfully. A failing end call is only logged.
        /// </summary>
        void FullSequenceEnd()
        {
            PerformPostSequence();

            try
            {
                // Start and end calls must be paired for ICFControl
                m_ICFDriver.Control.EndFullSequenceMode(SequenceModeEndReason.CompletedSuccessfully);
            }
            catch (Exception)
            {                
                string msg = String.Format(Properties.Resources.ERR_IcfDriverCallFailed);
                m_MyDevice.AuditMessage(AuditLevel.Error, msg);
            }            
        }

        /// <summary>
        /// Cleans up when the host ends the sequence, all under the preflight lock so that
        /// scheduling cannot start in between. It drops the preflight and disposes the overlapped
        /// sequence and the last interactive run. It then runs the post phase and ends full
        /// sequence mode, unless the sequence was flagged as not using the 7697A.
        /// </summary>
        void m_MyDevice_OnSequenceEnd(SequencePreflightEventArgs args)
        {
            lock (m_currentSequencePreflightLock)
            {
                this.m_currentSequencePreflight = null;

                if (null != m_currentlyRunningSequence)
                {
                    m_currentlyRunningSequence.Dispose();
                    m_currentlyRunningSequence = null;
                }

                //Wait for Aborted run <N> to complete....
                int cleanuptimeout = 600;
                // Waits for an aborted run to leave the sample engine: 600 tries of 100 ms is 60
                // seconds, after which it throws. The lock stays held while it sleeps, so other
                // handlers that need the lock wait too.
                while (null != m_sampleEngine && null != m_sampleEngine.CurrentSample())
                {
                    cleanuptimeout--;
                    if (0 >= cleanuptimeout)
                    {
                        throw new Exception("Error cleaning up (aborting run took longer than 1 minute)");
                    }
                    System.Threading.Thread.Sleep(100);
                }
                //Destroy interactive sample
                if (null != m_lastInteractiveSample)
                {
                    m_lastInteractiveSample.Dispose();
                    m_lastInteractiveSample = null;
                }

                // OnSequenceStart makes the same check, so a sequence it skipped gets no post
                // phase and no end call here.
                if (!Is7697ConfiguredButNotUsed(args))
                {
                    if (m_overlappingProperty.Value == (int)Overlapping.Disabled)
                    {
                        PerformPostSequence();// perform Post
                    }

                    // This EndFullSequenceMode pairs with the StartFullSequenceMode made in
                    // DownloadFullSequence. Failures are logged, not thrown.
                    if (m_fullSequenceExecutionMode != FullSequenceExecutionMode.NotSupported)
                    {
                        try
                        {
                            // Start and end calls must be paired for ICFControl
                            m_ICFDriver.Control.EndFullSequenceMode(SequenceModeEndReason.CompletedSuccessfully);
                        }
                        catch (Exception)
                        {
                            string msg = String.Format(Properties.Resources.ERR_IcfDriverCallFailed);
                            m_MyDevice.AuditMessage(AuditLevel.Error, msg);
                        }
                    }
                }
            }//lock
        }

        /// <summary>
        /// Makes the new preflight the current one. In full sequence mode it records the new sample
        /// list in the modified lists, which OnTransferPreflightToRun adopts once the running lists
        /// are empty. It then restarts overlapped scheduling if the previous overlapped sequence
        /// has already completed.
        /// </summary>
        void m_MyDevice_OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
        {
            // a sequence change is also run right in the beginning of the run(!?) 
            // but we take this one, as it is on param transfer to run and we have a new reference now[!]
            if (!Is7697ConfiguredButNotUsed(newSequenceArgs))
            {
                lock (m_currentSequencePreflightLock)
                {
                    m_currentSequencePreflight = newSequenceArgs.SequencePreflight;
                    if (m_fullSequenceExecutionMode != FullSequenceExecutionMode.NotSupported)
                    {
                        m_modifiedSequenceLocalUrlList.Clear();
                        m_modifiedSequenceMethodList.Clear();
                        foreach (ISamplePreflight sample in m_currentSequencePreflight.Samples)
                        {
                            m_modifiedSequenceLocalUrlList.Add(sample.LocalUrl);
                            m_modifiedSequenceMethodList.Add(Helpers.ExtractUnresolvedMethod(sample.RunContext));
                        }
                    }
                    ScheduleMoreChromeleonSamples();
                }//lock
            }
        }

        /// <summary>
        /// Starts a sequence. It stores the preflight and clears the resume marker. In full
        /// sequence mode it copies the samples into the running lists, clears the modified lists
        /// and downloads the whole sequence. The pre-sequence phase follows unless overlapping is
        /// enabled, and ScheduleSamples starts an overlapped sequence if the running sample asks
        /// for one.
        /// </summary>
        void m_MyDevice_OnSequenceStart(SequencePreflightEventArgs args)
        {
            if (!Is7697ConfiguredButNotUsed(args))
            {
                lock (m_currentSequencePreflightLock)
                {
                    m_currentSequencePreflight = args.SequencePreflight;
                    m_lastSampleID = String.Empty;

                    switch (m_fullSequenceExecutionMode)
                    {
                        case FullSequenceExecutionMode.NotSupported:
                            m_MyDevice.AuditMessage(AuditLevel.Debug, "FullSequenceNotSupported");
                            break;
                        case FullSequenceExecutionMode.Supported:
                            m_MyDevice.AuditMessage(AuditLevel.Debug, "FullSequenceSupported");
                            break;
                        case FullSequenceExecutionMode.Required:
                            m_MyDevice.AuditMessage(AuditLevel.Debug, "FullSequenceRequired");
                            break;
                    }
                    if (m_fullSequenceExecutionMode != FullSequenceExecutionMode.NotSupported)
                    {
                        m_runningSequenceLocalUrlList.Clear();
                        m_modifiedSequenceLocalUrlList.Clear();
                        m_runningSequenceMethodList.Clear();
                        m_modifiedSequenceMethodList.Clear();
                        foreach (ISamplePreflight sample in m_currentSequencePreflight.Samples)
                        {
                            m_runningSequenceLocalUrlList.Add(sample.LocalUrl);
                            m_runningSequenceMethodList.Add(Helpers.ExtractUnresolvedMethod(sample.RunContext));
                        }
                        // Downloading here also calls StartFullSequenceMode, which the matching
                        // end call in OnSequenceEnd or AbortSequence closes.
                        DownloadFullSequence();
                    }

                    // overlapping (do not execute Pre & Post twice for GUI control)
                    if (m_overlappingProperty.Value == (int)Overlapping.Disabled)
                    {
                        PerformPreSequence();// perform Pre
                    }

                    ScheduleSamples();
                }//lock
            }
        }

        /// <summary>
        /// Builds the sample list to download. It has one entry per sample, or after a sequence
        /// change only the samples named in the modified list. Each entry gets injection info, the
        /// preflight line number, and references by ID to a method set and a pretreatment set. A
        /// current preflight is required.
        /// </summary>
        SampleListEditable BuildSampleListEditable()
        {
            SampleListEditable sampleList;
            lock (m_currentSequencePreflightLock)
            {
                //we use the hashcode of the SequencePreflight to identify the sample list uniquely
                // if the same sample list is download, it automatically will not override the existing one
                // if another sequence is downloaded, the resulting hashcode which used as a name is used and a new
                // downloadsred pipe is opened.
                // Additionally: Make sure no negative numbers are introduced as the Sample List string translates into
                // a file name, so no '-' should be in
                int hashCode = m_currentSequencePreflight.GetHashCode();
                
                // The list name is the preflight's hash code in the invariant culture, so
                // downloading the same preflight object again reuses the same name.
                sampleList = new SampleListEditable(hashCode.ToString(System.Globalization.CultureInfo.InvariantCulture));

                // create empty sample list to edit it
                foreach (ISamplePreflight samplePreflight in m_currentSequencePreflight.Samples)
                {
                    //m_modifiedSequenceLocalUrlList is empty, if complete sequence is scheduled
                    //it is filled, when there is a sequence change, e.g. in resumption after pause or during re/filled, etc.
                    //so we skip the not changed samples in that case
                    if (m_modifiedSequenceLocalUrlList.Count == 0 || m_modifiedSequenceLocalUrlList.Contains(samplePreflight.LocalUrl))
                    {
                        // existing sample entries are overriden by AddNewSample method
                        IICSampleEntryEditable lastSample = sampleList.AddNewSampleEntry(samplePreflight.ID);

                        //fill each sample entry with the datasource path of the sample 
                        //as InjectionInfo to use in AIA.
                        // without AIA sequence traffic light is senseless 'cause the sample can not be assigned to the sequence line when finished
                        PreflightInfoExtractor extractor = new PreflightInfoExtractor(this, samplePreflight, null);
                        lastSample.InjectionInfo = extractor.InjectionInfo;
                        // overwrite line number for sample preperation mode
                        lastSample.LineNumber = samplePreflight.Number;

                        // fill each sample entry with resolved method id.                                                
                        ResolveUnresolvedMethodAndPretreatment(samplePreflight.RunContext);

                        // Resolution runs before the custom data is read. A method or pretreatment
                        // that cannot be resolved stays null, and its set reference is left out of
                        // this entry.
                        ICFDriverCustomData data = samplePreflight.RunContext.CustomData as ICFDriverCustomData;

                        // add the method list and reference in the samples 
                        // create and add method set entries with a unique ID for the full sequence
                        // additionally use the hashCode to identify this sequence
                        // you also gain uniqueness if the same instance of chromeleon is using two different datasources
                        string ID = samplePreflight.RunContext.GetHashCode().ToString(System.Globalization.CultureInfo.InvariantCulture);
                        if (data.SystemDeviceCustomData.ResolvedMethod != null)
                        {
                            // Set IDs come from the run context's hash code. The Any check stops a
                            // second sample with the same run context from adding a duplicate set;
                            // both entries then point to the same ID.
                            if (!sampleList.MethodSets.Any(m => m.ID == ID))
                            {
                                IICSampleListMethodSetEditable methods = sampleList.AddNewMethodSet(ID);
                                methods.Method = data.SystemDeviceCustomData.ResolvedMethod.Method;
                            }

                            lastSample.MethodID = ID;
                        }
                        // add the pretreatment list and reference in the samples 
                        // create and add pretreatment set entries with a unique ID for the full sequence
                        // additionally use the hashCode to identify this sequence
                        // you also gain uniqueness if the same instance of chromeleon is using two different datasources
                        if (data.SystemDeviceCustomData.ResolvedPretreatment != null)
                        {
                            if (!sampleList.PretreatmentSets.Any(p => p.ID == ID))
                            {
                                IICSampleListPretreatmentSetEditable pretreatments = sampleList.AddNewPretreatmentSet(ID);
                                pretreatments.Pretreatment = data.SystemDeviceCustomData.ResolvedPretreatment.Pretreatment;
                            }

                            lastSample.PretreatmentID = ID;
                        }

                        // Run parameters are sent as an empty array.
                        lastSample.RunParameters = new IICRunParameter[0];
                    }
                }
            }//lock
            return sampleList;
        }


        //Only used for Non-Full-Sequence-Mode operations
        void ScheduleSamples()
        {
            // Starts overlapped scheduling. Nothing happens without a current preflight or current
            // sample, or when the running sample's method does not enable overlapping. Otherwise
            // all samples are marked preparing, and ConvertMethodAndScheduleSequence builds one
            // engine sequence from the current sample onward.
            CurrentSequence currentSequence;
            lock (m_currentSequencePreflightLock)
            {
                if (null == m_currentSequencePreflight)
                {
                    return;
                }

                currentSequence = new CurrentSequence(m_currentSequencePreflight);
                if (currentSequence.CurrentSample != null)
                {
                    PreflightInfoExtractor currentSampleExtractor = new PreflightInfoExtractor(this, m_currentSequencePreflight.RunningSample, null);
                    if (currentSampleExtractor.OverlappingEnabled)
                    {
                        currentSequence.SetAllSamplesPreparing();
                        ConvertMethodAndScheduleSequence(currentSequence.CurrentSample);
                    }
                }
            }//lock
        }

        /// <summary>
        /// Runs the pre-sequence phase on the instrument and waits for it to finish. The start call
        /// and the wait happen only when the driver requires online; offline, only the three
        /// progress messages are logged. The wait polls every 100 ms and throws after 600 polls (60
        /// s).
        /// </summary>
        void PerformPreSequence()
        {
            if (null != m_ICFDriver.Control)
            {
                m_MyDevice.AuditMessage(AuditLevel.Message, global::Agilent.ICF.Driver.Properties.Resources.MSG_StartingPreSequencePhase);
                if (m_ICFDriver.RequireOnline)
                {
                    try
                    {
                        m_ICFDriver.Control.PerformPreSequencePhase();
                    }
                    catch (Exception)
                    {
                        string msg = String.Format(Properties.Resources.ERR_IcfDriverCallFailed);
                        m_MyDevice.AuditMessage(AuditLevel.Error, msg);
                    }
                }

                m_MyDevice.AuditMessage(AuditLevel.Message, global::Agilent.ICF.Driver.Properties.Resources.MSG_WaitPerformedPreSequencePhase);
                if (m_ICFDriver.RequireOnline)
                {
                    int cleanuptimeout = 600;
                    while (!(m_ICFDriver.Control.IsPerformedPreSequencePhase()))
                    {
                        cleanuptimeout--;
                        if (0 >= cleanuptimeout)
                        {
                            throw new Exception("Error performing PreSequence phase (IsPerformedPreSequencePhase() returned false for more than 1 minute)");
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                }

                m_MyDevice.AuditMessage(AuditLevel.Message, global::Agilent.ICF.Driver.Properties.Resources.MSG_PerformedPreSequencePhase);
            }
        }

        /// <summary>
        /// Unlike the pre phase, the post-sequence phase is started and waited for whatever
        /// RequireOnline says. A failing start is only logged, but the 60-second poll still throws
        /// if the phase never reports that it is done.
        /// </summary>
        void PerformPostSequence()
        {
            if (null != m_ICFDriver.Control)
            {
                m_MyDevice.AuditMessage(AuditLevel.Message, global::Agilent.ICF.Driver.Properties.Resources.MSG_StartingPostSequencePhase);
                try
                {
                    m_ICFDriver.Control.PerformPostSequencePhase();
                }
                catch (Exception)
                {
                    string msg = String.Format(Properties.Resources.ERR_IcfDriverCallFailed);
                    m_MyDevice.AuditMessage(AuditLevel.Error, msg);
                }

                m_MyDevice.AuditMessage(AuditLevel.Message, global::Agilent.ICF.Driver.Properties.Resources.MSG_WaitPerformedPostSequencePhase);
                int cleanuptimeout = 600;
                while (!(m_ICFDriver.Control.IsPerformedPostSequencePhase()))
                {
                    cleanuptimeout--;
                    if (0 >= cleanuptimeout)
                    {
                        throw new Exception("Error performing PostSequence phase (IsPerformedPostSequencePhase() returned false for more than 1 minute)");
                    }
                    System.Threading.Thread.Sleep(100);
                }
                m_MyDevice.AuditMessage(AuditLevel.Message, global::Agilent.ICF.Driver.Properties.Resources.MSG_PerformedPostSequencePhase);
            }
        }

        /// <summary>
        /// Downloads the list built by BuildSampleListEditable. It validates first and logs
        /// warnings or errors, but goes on to the download whatever the result.
        /// StartFullSequenceMode opens the mode that AbortSequence, OnSequenceEnd or
        /// FullSequenceEnd close. If Start throws, DownloadSequence is not attempted and only a
        /// generic error is logged.
        /// </summary>
        void DownloadFullSequence()
        {
            using (Agilent.InstrumentControl.Framework.Sequence sequence = new Agilent.InstrumentControl.Framework.Sequence())
            {
                IICSequence ichangedSequence = sequence;
                SampleListEditable changedSequence = BuildSampleListEditable();
                ichangedSequence.SetSequence(changedSequence);
                IICSequenceValidationErrors errors;
                SequenceValidationResult validationResult = ichangedSequence.ValidateSequence(out errors);
                switch (validationResult)
                {
                    case SequenceValidationResult.Success:
                        m_MyDevice.AuditMessage(AuditLevel.Debug, "SequenceValidationResult.Success");
                        break;
                    case SequenceValidationResult.Warning:
                        foreach (IICSequenceValidationError error in errors.Errors)
                        {
                            m_MyDevice.AuditMessage(AuditLevel.Warning, error.ErrorDescription);
                        }
                        break;
                    case SequenceValidationResult.Error:
                        foreach (IICSequenceValidationError error in errors.Errors)
                        {
                            m_MyDevice.AuditMessage(AuditLevel.Error, error.ErrorDescription);
                        }
                        break;
                }

                // reset all samples status to unknown 
                CurrentSequence currentSequence = new CurrentSequence(m_currentSequencePreflight);
                // Every sample is marked preparing after validation and before the download.
                currentSequence.SetAllSamplesPreparing();

                try
                {
                    // Start and end calls must be paired for ICFControl
                    m_ICFDriver.Control.StartFullSequenceMode();

                    m_ICFDriver.Control.DownloadSequence(changedSequence);
                }
                catch (Exception)
                {
                    string msg = String.Format(Properties.Resources.ERR_IcfDriverCallFailed);
                    m_MyDevice.AuditMessage(AuditLevel.Error, msg);                    
                }
            }//using
        }

        /// <summary>
        /// These set handlers take the written value as it is; the property's int type already
        /// limits the range. A null value leaves the property unchanged.
        /// </summary>
        void m_volumeSpecification_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;

            int? value = intArgs.NewValue;
            if (value != null)
                m_volumeSpecification.Update(value.Value);
        }

        void m_runMode_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;

            int? value = intArgs.NewValue;
            if (value != null)
                m_runMode.Update(value.Value);
        }

        void m_injectionMode_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;

            int? value = intArgs.NewValue;
            if (value != null)
                m_injectionMode.Update(value.Value);
        }


        /// <summary>
        /// Operator command: logs the abort, then aborts the sequence before the run, as the error
        /// broadcasts do.
        /// </summary>
        void abortRun_OnCommand(CommandEventArgs args)
        {
            m_MyDevice.AuditMessage(AuditLevel.Abort, global::Agilent.ICF.Driver.Properties.Resources.ERR_AbortByOperator);
            AbortSequence();
	        AbortRun();
        }


        /// <summary>
        /// Stops the overlapped sequence and resets the readiness flags. In full sequence mode it
        /// also ends the mode with reason Stopped. Locking the Control object orders this against
        /// AbortRun and DoDirectControl, and nothing happens when Control is null.
        /// </summary>
        void AbortSequence()
        {
            if (null != m_ICFDriver.Control)
            {
                lock (m_ICFDriver.Control)
                {
                    if (null != m_sequenceEngine)
                    {
                        m_sequenceEngine.AbortCurrentSequence();
                    }

                    m_isReadyForInjection.Update((int)ToggleState.No);
                    m_isInitializedForRun.Update((int)ToggleState.No);
                    
                    if (m_fullSequenceExecutionMode != FullSequenceExecutionMode.NotSupported)
                    {
                        try
                        {
                            // Start and end calls must be paired for ICFControl
                            m_ICFDriver.Control.EndFullSequenceMode(SequenceModeEndReason.Stopped);
                        }
                        catch (Exception)
                        {
                            string msg = String.Format(Properties.Resources.ERR_IcfDriverCallFailed);
                            m_MyDevice.AuditMessage(AuditLevel.Error, msg);
                        }
                    }
                }//lock
            }
        }

        /// <summary>
        /// Aborts the sample engine's current run and resets the readiness flags, under the same
        /// Control lock as AbortSequence.
        /// </summary>
        void AbortRun()
        {
            if (null != m_ICFDriver.Control)
            {
                lock (m_ICFDriver.Control)
                {
                    if (null != m_sampleEngine)
                    {
                        m_sampleEngine.AbortRun();
                    }

                    m_isReadyForInjection.Update((int)ToggleState.No);
                    m_isInitializedForRun.Update((int)ToggleState.No);
                }//lock
            }
        }

        /// <summary>
        /// Builds the engines on connect. The sequence engine is built on the sample engine and
        /// Control, so the sample engine must exist first. Both subscriptions send engine reports
        /// to this device's audit trail. Always returns true.
        /// </summary>
        internal bool OnConnect()
        {
            m_sampleEngine = new SampleEngine(m_ICFDriver);
            m_sampleEngine.SampleAdded += new EventHandler<SampleEngineEventArgs>(m_sampleEngine_SampleAdded);
            m_sequenceEngine = new SequenceEngine(m_sampleEngine, m_ICFDriver.Control);
            m_sequenceEngine.SequenceAdded += new EventHandler<SequenceEventArgs>(m_sequenceEngine_SequenceAdded);
            return true;
        }

        /// <summary>
        /// Report lines of sequences that implement IProcessReport go to the audit trail at Message
        /// level; other sequences are ignored.
        /// </summary>
        void m_sequenceEngine_SequenceAdded(object sender, SequenceEventArgs e)
        {
            IProcessReport scheduledSequence = e.Sequence as IProcessReport;
            if (scheduledSequence != null)
            {
                scheduledSequence.ReportLineAdded += new EventHandler<ReportEventArgs>(Sequence_ReportLineAdded);
            }
        }

        void Sequence_ReportLineAdded(object sender, ReportEventArgs e)
        {
            m_MyDevice.AuditMessage(AuditLevel.Message, e.ReportLine);
        }

        /// <summary>
        /// Each new sample gets report, stack trace and state handlers. For interactive runs, the
        /// method and pretreatment XML are also converted into audit entries using the driver's
        /// configuration.
        /// </summary>
        void m_sampleEngine_SampleAdded(object sender, SampleEngineEventArgs e)
        {
            e.Sample.ReportLineAdded += new EventHandler<ReportEventArgs>(Sample_ReportLineAdded);
            e.Sample.StacktraceLineAdded += new EventHandler<ReportEventArgs>(Sample_StacktraceLineAdded);
            e.Sample.StateChanged += new EventHandler<StateChangedEventArgs>(Sample_StateChanged);

            ISelfInitiatedSample selfInitiatedSample = e.Sample as ISelfInitiatedSample;
            if (selfInitiatedSample != null)
            {
                MethodToAuditConverter tmpcfg = new MethodToAuditConverter(m_ICFDriver);
                tmpcfg.Convert(m_ICFDriver.ICFConfiguration, selfInitiatedSample.DownloadMethodXml, selfInitiatedSample.DownloadPretreatmentXml);
            }
        }

        /// <summary>
        /// Stops the host from ending the device session while a sample is active, and blocks new
        /// runs. On Complete the delay is lifted when there is no overlapped sequence, or when that
        /// sequence still has a run scheduled. Otherwise the delay stays until
        /// m_currentlyRunningSequence_StateChanged sees the sequence complete.
        /// </summary>
        void Sample_StateChanged(object sender, StateChangedEventArgs e)
        {
            switch (e.NewState)
            {
                case ESampleState.Preparing:
                    m_MyDevice.DelayTermination = true;
                    m_canRunSample = false;
                    break;
                case ESampleState.Running:
                    m_MyDevice.DelayTermination = true;
                    m_canRunSample = false;
                    break;
                case ESampleState.AcquiringData:
                    m_MyDevice.DelayTermination = true;
                    m_canRunSample = false;
                    break;
                case ESampleState.Complete:
                    if (m_currentlyRunningSequence == null)
                    {
                        m_MyDevice.DelayTermination = false;
                    }
                    else
                    {
                        bool anotherRunWaiting = m_currentlyRunningSequence.Runs.Any(r => r.State == SequenceRunState.Scheduled);
                        if (anotherRunWaiting)
                        {
                            m_MyDevice.DelayTermination = false;
                        }
                    }
                    m_canRunSample = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Lines from an aborted sample are logged at Abort level and all others at Message level.
        /// The sender must be an ISample.
        /// </summary>
        void Sample_ReportLineAdded(object sender, ReportEventArgs e)
        {
            ISample aSample = sender as ISample;
            if (aSample.Aborted)
            {
                m_MyDevice.AuditMessage(AuditLevel.Abort, e.ReportLine);    
            }
            else
            {
                m_MyDevice.AuditMessage(AuditLevel.Message, e.ReportLine);
            }
        }

        /// <summary>
        /// Stack trace lines go only to the Debug level.
        /// </summary>
        void Sample_StacktraceLineAdded(object sender, ReportEventArgs e)
        {
            m_MyDevice.AuditMessage(AuditLevel.Debug, e.ReportLine);
        }

        /// <summary>
        /// Tears down in the reverse order of OnConnect: first the sequence engine, then the sample
        /// engine it is built on. Unsubscribing with a new delegate works because delegates for the
        /// same method and target compare equal.
        /// </summary>
        internal void OnDisconnect()
        {
            if (null != m_sequenceEngine)
            {
                m_sequenceEngine.SequenceAdded -= new EventHandler<SequenceEventArgs>(m_sequenceEngine_SequenceAdded);
                m_sequenceEngine.Dispose();
                m_sequenceEngine = null;
            }

            if (null != m_sampleEngine)
            {
                m_sampleEngine.SampleAdded -= new EventHandler<SampleEngineEventArgs>(m_sampleEngine_SampleAdded);
                m_sampleEngine.Dispose();
                m_sampleEngine = null;
            }
        }

        #region properties
        internal string Status { get; set; }

        /// <summary>
        /// Setting it also pushes the XML to the device's additional information, replacing what
        /// Create stored.
        /// </summary>
        internal string ChangedConfiguration
        {
            get { return m_xmlChangedConfiguration; }
            set 
            { 
                m_xmlChangedConfiguration = value;
                m_MyDevice.UpdateAdditionalInformation(value);
            }
        }
        internal string OfflineStatus { get; set; }

        #endregion

#region State calulation helpers
        /// <summary>
        /// Ready is 1 only when the instrument is online and error-free, is idle or ramping up to
        /// standby, reports ready, and has both run flags set to Yes. Example: everything OK but
        /// run state Standby gives 0. A null value anywhere counts as not OK.
        /// </summary>
        internal void CalculateReady()
        {
            m_ready.Update((ConnectionStateOK && ErrorStateOK && RunStateOK && ReadyStateOK && InitializedForRun && ReadyForInjection) ? 1 : 0);
        }

        /// <summary>
        /// Setting either run flag updates its property and recalculates Ready at once. Reading a
        /// null property value gives false.
        /// </summary>
        internal bool InitializedForRun
        {
            get{
                if(m_isInitializedForRun.Value != null)
                    return (m_isInitializedForRun.Value.Value > 0);

                return false;
            }
            set{
                m_isInitializedForRun.Update((value == true) ? (int)ToggleState.Yes : (int)ToggleState.No);
                CalculateReady();
            }
        }

        internal bool ReadyForInjection
        {
            get
            {
                if (m_isReadyForInjection.Value != null)
                    return (m_isReadyForInjection.Value.Value > 0);

                return false;
            }
            set
            {
                m_isReadyForInjection.Update((value == true) ? (int)ToggleState.Yes : (int)ToggleState.No);
                CalculateReady();
            }
        }

        internal bool ConnectionStateOK
        {
            get
            {
                if(m_connectionState.Value != null)
                    return m_connectionState.Value.Value == (int)ConnectionStates.Online;

                return false;
            }
        }

        internal bool ErrorStateOK
        {
            get
            {
                if(m_errorState.Value != null)
                    return m_errorState.Value.Value == (int)ErrorStates.Ok;

                return false;
            }
        }

        internal bool RunStateOK // ready on Idle and RampingUpToStandby, otherwise not ready
        {
            get
            {
                if (m_runState.Value != null)
                {
                    if (m_runState.Value.Value == (int)RunStates.Idle)
                    {
                        return true;
                    }
                    else
                    {
                        return m_runState.Value.Value == (int)RunStates.RampingUpToStandby;
                    }
                }

                return false;
            }
        }

        internal bool ReadyStateOK
        {
            get
            {
                if (m_readyState.Value != null)
                    return m_readyState.Value.Value == (int)ReadyStates.Ready;

                return false;
            }
        }

        internal bool WaitForCm { get { return m_waitForCm; } }

#endregion

#region OnState methods
        /// <summary>
        /// Each state callback logs at Debug level, stores the value and recalculates Ready. Going
        /// offline also logs a message at Abort level.
        /// </summary>
        internal void OnConnectionState(ConnectionStates newState)
        {
            m_MyDevice.AuditMessage(AuditLevel.Debug, "OnConnectionState ---> " + newState.ToString());
            m_connectionState.Update((int)newState);
            CalculateReady();

            if (newState == ConnectionStates.Offline)
            {
                m_MyDevice.AuditMessage(AuditLevel.Abort, global::Agilent.ICF.Driver.Properties.Resources.ABORT_ConnectionStateOffline);
            }
        }

        internal void OnErrorState(ErrorStates newState)
        {
            m_MyDevice.AuditMessage(AuditLevel.Debug, "OnErrorState ---> " + newState.ToString());
            m_errorState.Update((int)newState);
            CalculateReady();

            //Instrument errors are not finally resolved now, because
            //we can not judge if there is a fatal error (e.g. system not ready)
            //or a cosmetic error. This is different to the ICF specified behavior,
            //but better for Chromeleon usability.
        }

        /// <summary>
        /// Notifications are only logged at Debug level; no state changes.
        /// </summary>
        internal void OnInstrumentNotification(InstrumentNotification notification)
        {
            m_MyDevice.AuditMessage(AuditLevel.Debug, "OnInstrumentNotification ---> " + notification.ToString());
        }

        internal void OnReadyState(ReadyStates newState)
        {
            m_MyDevice.AuditMessage(AuditLevel.Debug, "OnReadyState ---> " + newState.ToString());
            m_readyState.Update((int)newState);
            CalculateReady();
        }

        internal void OnRunState(RunStates newState)
        {
            m_MyDevice.AuditMessage(AuditLevel.Debug, "OnRunState ---> " + newState.ToString());
            m_runState.Update((int)newState);
            CalculateReady();
        }
        
        /// <summary>
        /// Logs the control-side abort at Abort level when a run ID is given, and at Debug level
        /// otherwise. In both cases the driver is told that no more data will arrive.
        /// </summary>
        internal void OnControlAbort(IICRunID runID)
        {
            string msg;
            if (null != runID)
            {
                msg = String.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_ControlAbortRun, runID.ID);
                m_MyDevice.AuditMessage(AuditLevel.Abort, msg);
            }
            else
            {
                msg = String.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_ControlAbort);
                m_MyDevice.AuditMessage(AuditLevel.Debug, msg);
            }
            m_ICFDriver.NoMoreData();
        }

        /// <summary>
        /// Requires a non-null run ID, because its ID goes into the message.
        /// </summary>
        internal void OnAdHocRunStart(IICRunID runID)
        {
            string msg = String.Format(global::Agilent.ICF.Driver.Properties.Resources.MSG_AdHocRunStart, runID.ID);
            m_MyDevice.AuditMessage(AuditLevel.Message, msg);
        }

        //For direct Control
        internal void DoDirectControl(string directCommand, out string response)
        {
            // Holds the Control lock for the whole call, so direct control cannot overlap an
            // abort. The command XML is logged only at Debug level. On failure, response is set to
            // an empty string.
            lock (m_ICFDriver.Control)
            {
                // Output the xml-configuration only in debug mode of activity log
                string msg = String.Format(global::Agilent.ICF.Driver.Properties.Resources.MSG_DoDirectControl);
                m_MyDevice.AuditMessage(AuditLevel.Expert, msg);
                msg = String.Format(global::Agilent.ICF.Driver.Properties.Resources.MSG_DoDirectControlXml, directCommand);
                m_MyDevice.AuditMessage(AuditLevel.Debug, msg);
                try
                {
                    m_ICFDriver.Control.DoDirectControl(directCommand, out response);
                }
                catch (Exception)
                {
                    msg = String.Format(Properties.Resources.ERR_IcfDriverCallFailed);
                    m_MyDevice.AuditMessage(AuditLevel.Error, msg);
                    // always return a value for response to client
                    response = "";
                }
            }//lock
        }
#endregion

        /// <summary>
        /// Stores the requested overlap setting, which the sequence handlers read when deciding
        /// whether to run the pre- and post-sequence phases.
        /// </summary>
        void m_OverlappingProperty_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;

            m_overlappingProperty.Update(intArgs.NewValue);
        }

        /// <summary>
        /// Creates custom data on a run context that has none, then returns its resolved method.
        /// The result is null until resolution has run.
        /// </summary>
        internal IICMethod GetMethod(IRunContext rc)
        {
            if (rc.CustomData == null)
            {
                rc.CustomData = new ICFDriverCustomData();
            }
            ICFDriverCustomData customData = rc.CustomData as ICFDriverCustomData;

            return customData.SystemDeviceCustomData.ResolvedMethod;
        }

        /// <summary>
        /// Runs for each preflight blob: attaches driver custom data if it is missing, then
        /// resolves method and pretreatment, reporting resolution problems on the audit trail.
        /// </summary>
        void OnPreflightBlobAdded(PreflightEventArgs args)
        {
            if(args.RunContext.CustomData == null)
            {
                args.RunContext.CustomData = new ICFDriverCustomData();
            }
            
            ResolveUnresolvedMethodAndPretreatment(args.RunContext);
        }

        /// <summary>
        /// Resolves only what is still missing, so repeated calls for one run context do no extra
        /// work. Each resolved text is wrapped in a new Method or Pretreatment owned by the custom
        /// data, which is disposed at batch end or after transfer to run. Empty or unresolvable
        /// text leaves the field null.
        /// </summary>
        private void ResolveUnresolvedMethodAndPretreatment(IRunContext rc)
        {
            ICFDriverCustomData customData = rc.CustomData as ICFDriverCustomData;
            ICFSystemDeviceCustomData dataData = customData.SystemDeviceCustomData;

            if (customData.SystemDeviceCustomData.ResolvedMethod == null)
            {
                string unresolvedMethod = Helpers.ExtractUnresolvedMethod(rc);

                if (!String.IsNullOrEmpty(unresolvedMethod))
                {
                    string resolvedMethod = ResolveMethodHelper(unresolvedMethod, true);
                    if (!String.IsNullOrEmpty(resolvedMethod))
                    {
                        IICMethod method = new Method();
                        method.Configuration = m_ICFDriver.ICFConfiguration;
                        method.Method = resolvedMethod;
                        // Eluent data is computed again only when the method is newly resolved.
                        dataData.ResolvedMethod = method;

                        // also extract precolumn equi volume
                        customData.EluentConsumptionData = ExtractEluentConsumptionData(method);
                    }
                }
            }

            if (customData.SystemDeviceCustomData.ResolvedPretreatment == null)
            {
                string unresolvedPretreatment = Helpers.ExtractUnresolvedPretreatment(rc);

                if (!String.IsNullOrEmpty(unresolvedPretreatment))
                {
                    string resolvedPretreatment = ResolvePretreatmentHelper(unresolvedPretreatment, true);
                    if (!String.IsNullOrEmpty(resolvedPretreatment))
                    {
                        IICPretreatment pretreatment = new Pretreatment();
                        pretreatment.Configuration = m_ICFDriver.ICFConfiguration;
                        pretreatment.Pretreatment = resolvedPretreatment;

                        dataData.ResolvedPretreatment = pretreatment;
                    }
                }
            }
        }    

        /// <summary>
        /// Collects solvent consumption per pump channel for each configured device whose method
        /// part offers a SolventConsumption resource. For each such resource, four entries labelled
        /// %A to %D are added. Channel 1 to 4 properties fill entries 0 to 3 of the list, with
        /// during-run and after-run values and their units kept separately. Any exception gives an
        /// empty list, so preflight continues without consumption data.
        /// </summary>
        private IEnumerable<EluentConsumptionData> ExtractEluentConsumptionData(IICMethod method)
        {
            try
            {
                List<EluentConsumptionData> consumptionDatas = new List<EluentConsumptionData>();
                using (IICConfig activeConfig = new Config())
                {
                    activeConfig.Configuration = m_ICFDriver.ICFConfiguration;
                    foreach (IICDeviceDescription device in activeConfig.GetDeviceDescriptions())
                    {
                        IICResourcesProvider provider = method.GetResourcesProvider(device.DeviceID);
                        if (provider != null)
                        {
                            IICResources[] resources = provider.GetResources();

                            foreach (IICResources resource in resources)
                            {
                                if (resource.ID == ResourceIDs.SolventConsumption)
                                {
                                    consumptionDatas.Add(new EluentConsumptionData(device.DeviceID, "%A"));
                                    consumptionDatas.Add(new EluentConsumptionData(device.DeviceID, "%B"));
                                    consumptionDatas.Add(new EluentConsumptionData(device.DeviceID, "%C"));
                                    consumptionDatas.Add(new EluentConsumptionData(device.DeviceID, "%D"));

                                    IICResourcePropertyDescription[] propertyDescList = resource.Descriptions.GetPropertyDescriptions();
                                    foreach (IICResourcePropertyDescription item in propertyDescList)
                                    {
                                        if (item.ID == ResourceIDs.PumpChannel_Consumption)
                                        {
                                            var value = this.ParseSolventConsumptionValueAsDouble(method, device.DeviceID, item.ID);
                                            consumptionDatas[0].DuringRun = value;
                                            string unit = ResourceParser.GetUnit(item);
                                            consumptionDatas[0].FlowUnitDuringRun = unit;
                                        }
                                        if (item.ID == ResourceIDs.PumpChannel2_Consumption)
                                        {
                                            var value = this.ParseSolventConsumptionValueAsDouble(method, device.DeviceID, item.ID);
                                            consumptionDatas[1].DuringRun = value;
                                            string unit = ResourceParser.GetUnit(item);
                                            consumptionDatas[1].FlowUnitDuringRun = unit;
                                        }
                                        if (item.ID == ResourceIDs.PumpChannel3_Consumption)
                                        {
                                            var value = this.ParseSolventConsumptionValueAsDouble(method, device.DeviceID, item.ID);
                                            consumptionDatas[2].DuringRun = value;
                                            string unit = ResourceParser.GetUnit(item);
                                            consumptionDatas[2].FlowUnitDuringRun = unit;
                                        }
                                        if (item.ID == ResourceIDs.PumpChannel4_Consumption)
                                        {
                                            var value = this.ParseSolventConsumptionValueAsDouble(method, device.DeviceID, item.ID);
                                            consumptionDatas[3].DuringRun = value;
                                            string unit = ResourceParser.GetUnit(item);
                                            consumptionDatas[3].FlowUnitDuringRun = unit;
                                        }
                                        if (item.ID == ResourceIDs.PumpChannel_ConsumptionAfterRun)
                                        {
                                            var value = this.ParseSolventConsumptionValueAsDouble(method, device.DeviceID, item.ID);
                                            consumptionDatas[0].AfterRun = value;
                                            string unit = ResourceParser.GetUnit(item);
                                            consumptionDatas[0].FlowUnitAfterRun = unit;
                                        }
                                        if (item.ID == ResourceIDs.PumpChannel2_ConsumptionAfterRun)
                                        {
                                            var value = this.ParseSolventConsumptionValueAsDouble(method, device.DeviceID, item.ID);
                                            consumptionDatas[1].AfterRun = value;
                                            string unit = ResourceParser.GetUnit(item);
                                            consumptionDatas[1].FlowUnitAfterRun = unit;
                                        }
                                        if (item.ID == ResourceIDs.PumpChannel3_ConsumptionAfterRun)
                                        {
                                            var value = this.ParseSolventConsumptionValueAsDouble(method, device.DeviceID, item.ID);
                                            consumptionDatas[2].AfterRun = value;
                                            string unit = ResourceParser.GetUnit(item);
                                            consumptionDatas[2].FlowUnitAfterRun = unit;
                                        }
                                        if (item.ID == ResourceIDs.PumpChannel4_ConsumptionAfterRun)
                                        {
                                            var value = this.ParseSolventConsumptionValueAsDouble(method, device.DeviceID, item.ID);
                                            consumptionDatas[3].AfterRun = value;
                                            string unit = ResourceParser.GetUnit(item);
                                            consumptionDatas[3].FlowUnitAfterRun = unit;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return consumptionDatas;
            }
            catch (Exception)
            {
                return new List<EluentConsumptionData>();
            }
        }

        /// <summary>
        /// Returns one solvent consumption value for a device. It returns null when the device has
        /// no resources, the read does not return Ok, or the value is not a double. The first
        /// matching double is returned and also written to the trace output.
        /// </summary>
        internal double? ParseSolventConsumptionValueAsDouble(IICMethod method, string deviceID, string resourceID)
        {
            IICResourcesProvider resourcesProvider = method.GetResourcesProvider(deviceID);
            if (resourcesProvider != null)
            {
                IICResources[] reses = resourcesProvider.GetResources();
                foreach (IICResources res in reses)
                {
                    if (res.ID != ResourceIDs.SolventConsumption) continue;

                    IICResourcePropertyValueEditable editable;
                    IICResourceResult result;
                    res.GetResourceProperty(resourceID, out editable, out result);

                    if (result.Result == ResourceResult.Ok)
                    {
                        IICResourcePropertyValueDouble editableDouble = editable as IICResourcePropertyValueDouble;
                        if (editableDouble != null)
                        {
                            System.Diagnostics.Trace.WriteLine(deviceID + ":" + resourceID + "=" + editableDouble.Value);
                            return editableDouble.Value;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Starts an interactive run on the sample engine, which exists only while connected. The
        /// previous interactive run is disposed only after the new one is scheduled. The new run is
        /// kept until the next call or until the sequence ends.
        /// </summary>
        public void ScheduleSingleRun(RunMode runMode, IICInjectionInfo2 injectionInfo, InjectionMode injectionMode, IICFractionCollectionInfo[] fractionCollectionInfos,
            string downloadMethodXml, string downloadPretreatXml, string downloadMethodDesc, string downloadPretreatDesc)
        {
            
            ISelfInitiatedSample scheduledRun = m_sampleEngine.Run(runMode, injectionInfo, injectionMode, fractionCollectionInfos, downloadMethodXml,downloadPretreatXml,
                downloadMethodDesc, downloadPretreatDesc);

            if (m_lastInteractiveSample != null)
            {
                m_lastInteractiveSample.Dispose();
            }
            m_lastInteractiveSample = scheduledRun;
        }

        /// <summary>
        /// Checks a method against the current configuration and returns text that can be
        /// downloaded, or null. Consistent text is returned unchanged. AutomaticResolutionRequired
        /// and ManualResolutionRecommended both resolve automatically, but only the first catches a
        /// failure (logging it and returning null). ManualResolutionRequired and unknown results
        /// return null. Passing false for reportInconsistencies keeps the PreflightInfoExtractor
        /// paths silent, so problems are not reported twice.
        /// </summary>
        private string ResolveMethodHelper(string methodToCheck, bool reportInconsistencies)
        {
            if (String.IsNullOrEmpty(methodToCheck))
            {
                return null;
            }

            string preferedMethod;
            using (IICMethod method = new Method())
            {
                method.Configuration = m_ICFDriver.ICFConfiguration;
                DataConsistency result = method.IsConsistent(methodToCheck, out preferedMethod);
                switch (result)
                {
                    case DataConsistency.AutomaticResolutionRequired:
                        try
                        {
                            // The success warning is logged before resolving, so it appears even
                            // when AutomaticallyResolve then throws and the error follows.
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.WARN_AutomaticMethodResolveSuccess, preferedMethod);
                            if (reportInconsistencies)
                                m_MyDevice.AuditMessage(AuditLevel.Warning, msg);
                            return method.AutomaticallyResolve(methodToCheck);
                        }
                        catch (Exception exc)
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_AutomaticMethodResolveFailed, preferedMethod, exc.Message);
                            if (reportInconsistencies)
                                m_MyDevice.AuditMessage(AuditLevel.Error, msg);

                            return null;
                        }
                    case DataConsistency.Consistent:
                        return methodToCheck;
                    case DataConsistency.ManualResolutionRecommended:
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.WARN_ManualMethodResolutionRecommended, preferedMethod);
                            if (reportInconsistencies)
                                m_MyDevice.AuditMessage(AuditLevel.Warning, msg);

                            return method.AutomaticallyResolve(methodToCheck);
                        }
                    case DataConsistency.ManualResolutionRequired:
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_ManualMethodResolutionRequired, preferedMethod);
                            if (reportInconsistencies)
                                m_MyDevice.AuditMessage(AuditLevel.Error, msg);

                            return null;
                        }
                    default:
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_UnknownIsConsistentResult, result.ToString());
                            if (reportInconsistencies)
                                m_MyDevice.AuditMessage(AuditLevel.Error, msg);

                            return null;
                        }
                }
            }
        }

        /// <summary>
        /// Applies the same rules as ResolveMethodHelper to pretreatment text.
        /// </summary>
        private string ResolvePretreatmentHelper(string pretreatmentToCheck, bool reportInconsistencies)
        {
            if (String.IsNullOrEmpty(pretreatmentToCheck))
            {
                return null;
            }

            string preferedMethod;
            using (IICPretreatment pretreatment = new Pretreatment())
            {
                pretreatment.Configuration = this.m_ICFDriver.ICFConfiguration;
                DataConsistency result = pretreatment.IsConsistent(pretreatmentToCheck, out preferedMethod);
                switch (result)
                {
                    case DataConsistency.AutomaticResolutionRequired:
                        try
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.WARN_AutomaticPretreatmentResolveSuccess, preferedMethod);
                            if (reportInconsistencies)
                                m_MyDevice.AuditMessage(AuditLevel.Warning, msg);

                            return pretreatment.AutomaticallyResolve(pretreatmentToCheck);
                        }
                        catch (Exception exc)
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_AutomaticPretreatmentResolveFailed, preferedMethod, exc.Message);
                            if (reportInconsistencies)
                                m_MyDevice.AuditMessage(AuditLevel.Error, msg);

                            return null;
                        }
                    case DataConsistency.Consistent:
                        return pretreatmentToCheck;
                    case DataConsistency.ManualResolutionRecommended:
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.WARN_ManualPretreatmentResolutionRecommended, preferedMethod);
                            if (reportInconsistencies)
                                m_MyDevice.AuditMessage(AuditLevel.Warning, msg);

                            return pretreatment.AutomaticallyResolve(pretreatmentToCheck);
                        }
                    case DataConsistency.ManualResolutionRequired:
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_ManualPretreatmentResolutionRequired, preferedMethod);
                            if (reportInconsistencies)
                                m_MyDevice.AuditMessage(AuditLevel.Error, msg);

                            return null;
                        }
                    default:
                        {
                            string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.ERR_UnknownIsConsistentResult, result.ToString());
                            if (reportInconsistencies)
                                m_MyDevice.AuditMessage(AuditLevel.Error, msg);

                            return null;
                        }
                }
            }
        }

        /// <summary>
        /// Builds one engine sequence from the current sample onward and starts it, replacing any
        /// previous one. Method and pretreatment are resolved once from firstSample, and every
        /// sample entry uses that same method text. Overlap is enabled on the sequence. If the
        /// method cannot be resolved, nothing is scheduled and an Abort message is logged.
        /// </summary>
        private void ConvertMethodAndScheduleSequence(ISamplePreflight firstSample)
        {
            lock (m_currentSequencePreflightLock)
            {
                IRunContext runContext = firstSample.RunContext;
                string unresolvedMethod = Helpers.ExtractUnresolvedMethod(runContext);
                string unresolvedPretreatment = Helpers.ExtractUnresolvedPretreatment(runContext);
                unresolvedMethod = ResolveMethodHelper(unresolvedMethod, true);
                unresolvedPretreatment = ResolvePretreatmentHelper(unresolvedPretreatment, true);

                if (!String.IsNullOrEmpty(unresolvedMethod))
                {
                    PreflightInfoExtractor fsFirstSampleInfo = new PreflightInfoExtractor(this, firstSample, null);
                    string fsMethodDesc = fsFirstSampleInfo.MethodDesc;
                    string fsPretreatmentDesc = fsFirstSampleInfo.PretreatmentDesc;

                    IICMethod method = new Method();
                    try
                    {
                        method.Configuration = m_ICFDriver.ICFConfiguration;
                        method.Method = unresolvedMethod;

                        SequenceEntry sequence = new SequenceEntry();
                        sequence.Init();

                        // sequence overlapping should be set according to the status property of the DataSource device
                        // "Overlapping" is disabled in full sequence mode, because the whole sequence is downloaded
                        // and Run() performs the start of the sample in idle phase of the device.
                        // Currently, the analysis would be started upon eject.
                        // additionally: It is secured only with passthrough method so far, as it is avoidable.
                        // Sequences which are started from here may cause starving condition.
                        sequence.DisableOverlap = false;

                        // Samples before the preflight's RunningIndex are never considered.
                        IBatchEntryPreflightList samples = m_currentSequencePreflight.Entries;
                        List<ISamplePreflight> remainingSamples = new List<ISamplePreflight>();

                        // Check for the samples just completed.  In
                        // the samples.Count loop below if a sample is for an already completed sequence
                        // line, the offset index RunningIndex can cause the loop to skip considering
                        // 'runabled' list lines.
                        bool restoreMSSamplesFound = false;
                        // The first pass checks whether the resume marker is among the samples
                        // still ahead. If it is, the second pass skips up to and including it. If
                        // it is not there, or the marker is empty, every sample from RunningIndex
                        // on is taken. Example: remaining S3, S4, S5 with marker S3 gives S4, S5;
                        // with marker S9 it gives S3, S4, S5.
                        for (int i = m_currentSequencePreflight.RunningIndex; i < samples.Count; i += 1)
                        {
                            IBatchEntryPreflight xx = ((IList<IBatchEntryPreflight>)samples)[i];
                            if (xx.RunContext.IsSample)
                            {
                                var currSample = xx as ISamplePreflight;
                                if (currSample.ID == m_lastSampleID)
                                    restoreMSSamplesFound = true;
                            }
                        }
                        bool lastUrlCheck = false;
                        for (int i = m_currentSequencePreflight.RunningIndex; i < samples.Count; i += 1)
                        {
                            IBatchEntryPreflight correspondingEntry = ((IList<IBatchEntryPreflight>)samples)[i];
                            if (correspondingEntry.RunContext.IsSample)
                            {
                                var convertedSample = correspondingEntry as ISamplePreflight;
                                if (String.IsNullOrEmpty(m_lastSampleID))
                                {
                                    remainingSamples.Add(convertedSample);
                                }
                                else if (restoreMSSamplesFound == false)
                                {
                                    remainingSamples.Add(convertedSample);
                                }
                                else // Found url, and RestoreMS
                                {
                                    if (lastUrlCheck)
                                    {
                                        remainingSamples.Add(convertedSample);
                                    }
                                    if (convertedSample.ID == m_lastSampleID)
                                    {
                                        lastUrlCheck = true;
                                    }
                                }
                            }
                        }

                        //iterate and schedule sequence
                        for (int index = 0; index < remainingSamples.Count; ++index)
                        {
                            ISamplePreflight samplePreflight = remainingSamples[index];

                            ISamplePreflight nextsamplePreflight = null;
                            if (index + 1 < remainingSamples.Count)
                            {
                                nextsamplePreflight = remainingSamples[index + 1];
                            }

                            // The next sample is passed so the extractor can see what follows; the
                            // last sample gets null.
                            PreflightInfoExtractor extractor = new PreflightInfoExtractor(this, samplePreflight, nextsamplePreflight);

                            RunMode runMode = extractor.RunMode;
                            IICInjectionInfo2 injectionInfo2 = extractor.InjectionInfo;

                            ////////////////////////////////////////////////
                            SampleEntry sampleEntry = new SampleEntry();
                            sampleEntry.Init(method);

                            InjectionMode injectionMode = extractor.InjectionMode;
                            // OldInterface and Standard need an injector from the driver. None
                            // disables injection, and External leaves it to an outside injector.
                            switch (injectionMode)
                            {
                                case InjectionMode.None:
                                    {
                                        sampleEntry.DisableInjection();
                                        break;
                                    }
                                case InjectionMode.External:
                                    {
                                        sampleEntry.EnableExternalInjection();
                                        break;
                                    }
                                case InjectionMode.OldInterface:
                                    {
                                        //old sequence hack
                                        sampleEntry.EnableOldInterfaceInjection(m_ICFDriver.FindInjector().Injector);
                                        break;
                                    }
                                case InjectionMode.Standard:
                                    {
                                        sampleEntry.EnableStandardInjection(m_ICFDriver.FindInjector().Injector);
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                            // When injection info exists, the location is always set. A specified
                            // volume overrides the method's volume and also updates the injector's
                            // Volume property; otherwise the entry falls back to the method
                            // volume.
                            if (injectionInfo2 != null)
                            {
                                string injectionLocation = injectionInfo2.Injection.InjectionLocation;
                                sampleEntry.SetLocation(injectionLocation);
                                //set Volume or UseMethodVolume
                                if (injectionInfo2.Injection.VolumeSpecified)
                                {
                                    sampleEntry.SetVolume(injectionInfo2.Injection.Volume);

                                    // update Volume property
                                    m_ICFDriver.FindInjector().Volume = injectionInfo2.Injection.Volume;
                                }
                                else
                                {
                                    // also reset (s.a.) predecesor settings
                                    sampleEntry.UseMethodVolume();
                                }
                            }
                            //method is already resolved!
                            sampleEntry.MethodXml = unresolvedMethod;
                            sampleEntry.MethodDesc = fsMethodDesc;

                            // Pretreatment is sent only when it has instruction steps for the
                            // injection device; otherwise the XML and description are empty
                            // strings.
                            bool ds = false;
                            if (injectionInfo2 != null)
                            {
                                ds = ContainsPretreatmentSteps(unresolvedPretreatment, injectionInfo2.DeviceID);
                            }
                            //if there is no BC (BC without PT steps) this will pass an empty string
                            //otherwise it checks if the xml is valid
                            sampleEntry.PretreatmentXml = ds ? unresolvedPretreatment : string.Empty;
                            sampleEntry.PretreatmentDesc = ds ? fsPretreatmentDesc : string.Empty;
                            sampleEntry.RunMode = runMode;

                            // Fraction collector start locations are cleared, then added again per
                            // sample from that sample's run context.
                            sampleEntry.ClearFractionCollectorInfo();
                            foreach (IICFractionCollectionInfo entry in PreflightInfoExtractor.FractionCollectionInfos(this.FractionCollectors(), samplePreflight.RunContext))
                            {
                                sampleEntry.SetFractionCollectorInfo(
                                    entry.DeviceID,
                                    entry.StartLocation,
                                    entry.StartLocationSpecified);
                            }

                            ////////////////////////////////////////////////
                            sequence.Add(sampleEntry);
                            
                            //save last to be able to resume
                            m_lastSampleID = samplePreflight.ID;

                            //update 3D-field-related properties
                            m_ICFDriver.Update3DFieldProperties(unresolvedMethod);
                            m_ICFDriver.UpdateVolumeProperty(injectionInfo2, unresolvedMethod);
                        }

                        // An empty sample list leaves the previous sequence running and untouched.
                        if (sequence.SampleEntries.Any())
                        {
                            if (m_currentlyRunningSequence != null)
                            {
                                m_currentlyRunningSequence.Dispose();
                            }

                            // The StateChanged subscription lets the sequence's completion lift
                            // the termination delay.
                            m_currentlyRunningSequence = m_sequenceEngine.RunSequence(sequence);
                            m_currentlyRunningSequence.StateChanged += this.m_currentlyRunningSequence_StateChanged;
                        }
                    }
                    finally
                    {
                        // The method object is disposed in finally, even when scheduling throws.
                        if (method != null)
                        {
                            method.Dispose();
                        }
                    }
                }
                else
                {
                    m_MyDevice.AuditMessage(AuditLevel.Abort, global::Agilent.ICF.Driver.Properties.Resources.ERR_NoSampleMethod);
                }
            }//lock
        }

        /// <summary>
        /// Lifts the termination delay and unsubscribes once the overlapped sequence completes, so
        /// it acts only once per sequence.
        /// </summary>
        void m_currentlyRunningSequence_StateChanged(object sender, EventArgs e)
        {
            if (m_currentlyRunningSequence.State == SequenceState.Complete)
            {
                m_MyDevice.DelayTermination = false;
                m_currentlyRunningSequence.StateChanged -= this.m_currentlyRunningSequence_StateChanged;
            }
        }

        /// <summary>
        /// Restarts overlapped scheduling only when a sequence exists and has completed. A sequence
        /// still running is left alone, and without a sequence nothing happens.
        /// </summary>
        void ScheduleMoreChromeleonSamples()
        {
            lock (m_currentSequencePreflightLock)
            {
                if (null == m_currentlyRunningSequence)
                {
                    return;
                }

                if (m_currentlyRunningSequence.State == SequenceState.Complete)
                {
                    //this is a multi-owner run and we're the last owner yet - restart scheduling
                    ScheduleSamples();
                }
                //else everything runs as usual...
            }
        }

        /// <summary>
        /// Schedules one non-overlapped run for the run context being transferred. Method and
        /// pretreatment come from runContext, while run mode, injection and descriptions come from
        /// the preflight's running sample, so a current preflight is required. Pretreatment is
        /// dropped when it has no steps for the injection device.
        /// </summary>
        void ConvertMethodAndScheduleSingleRun(IRunContext runContext)
        {
            lock (m_currentSequencePreflightLock)
            {
                string unresolvedMethod = Helpers.ExtractUnresolvedMethod(runContext);
                string unresolvedPretreatment = Helpers.ExtractUnresolvedPretreatment(runContext);
                unresolvedMethod = ResolveMethodHelper(unresolvedMethod, true);
                unresolvedPretreatment = ResolvePretreatmentHelper(unresolvedPretreatment, true);

                if (!String.IsNullOrEmpty(unresolvedMethod))
                {
                    PreflightInfoExtractor extractor = new PreflightInfoExtractor(this, m_currentSequencePreflight.RunningSample, null);

                    RunMode runMode = extractor.RunMode;
                    IICInjectionInfo2 injectionInfo2 = extractor.InjectionInfo;
                    InjectionMode injectionMode = extractor.InjectionMode;
                    IICFractionCollectionInfo[] info = PreflightInfoExtractor.FractionCollectionInfos(this.FractionCollectors(), runContext);

                    string methodDesc = extractor.MethodDesc;
                    string pretreatmentDesc = extractor.PretreatmentDesc;
                    bool containsPTSteps = false;
                    if (injectionInfo2 != null)
                    {
                        containsPTSteps = ContainsPretreatmentSteps(unresolvedPretreatment, injectionInfo2.DeviceID);
                    }
                    //if there is no BC (BC without PT steps) this will pass an empty string
                    //otherwise it checks if the xml is valid
                    unresolvedPretreatment = containsPTSteps ? unresolvedPretreatment : string.Empty;
                    pretreatmentDesc = containsPTSteps ? pretreatmentDesc : string.Empty;

                    ScheduleSingleRun(runMode, injectionInfo2, injectionMode, info, unresolvedMethod, unresolvedPretreatment, methodDesc, pretreatmentDesc);

                    //update 3D-field-related properties
                    m_ICFDriver.Update3DFieldProperties(unresolvedMethod);
                    m_ICFDriver.UpdateVolumeProperty(injectionInfo2, unresolvedMethod);
                }
                else
                {
                    m_MyDevice.AuditMessage(AuditLevel.Abort, global::Agilent.ICF.Driver.Properties.Resources.ERR_NoSampleMethod);
                }
            }//lock
        }

        /// <summary>
        /// Returns true only when the device's "pretreatment" resource has a readable
        /// InstructionTable collection with at least one entry. Empty text, NotApplicable or an
        /// unreadable table gives false. Other read failures log a warning before returning false,
        /// and exceptions are logged at Abort level before returning false.
        /// </summary>
        private bool ContainsPretreatmentSteps(string pretreatmentXml, string deviceID)
        {
            if (string.IsNullOrEmpty(pretreatmentXml))
            {
                return false;
            }

            try
            {
                using (IICPretreatment pretreatment = new Pretreatment())
                {
                    pretreatment.Configuration = m_ICFDriver.ICFConfiguration;
                    pretreatment.Pretreatment = pretreatmentXml;

                    IICResourcesProvider provider = pretreatment.GetResourcesProvider(deviceID);
                    if (provider != null)
                    {
                        IICResources[] resources = provider.GetResources();

                        foreach (IICResources resource in resources)
                        {
                            if (resource.ID != "pretreatment") continue;
                            IICResourcePropertyDescription[] propertyDescList = resource.Descriptions.GetPropertyDescriptions();
                            foreach (IICResourcePropertyDescription item in propertyDescList)
                            {
                                if (item.ID != "InstructionTable") continue;

                                if (!item.AccessMode.CanRead) return false;

                                IICResourcePropertyValueEditable editable;
                                IICResourceResult result;
                                resource.GetResourceProperty(item.ID, out editable, out result);
                                if (result.Result == ResourceResult.NotApplicable)
                                {
                                    return false;
                                }

                                if (result.Result != ResourceResult.Ok)
                                {
                                    string msg = string.Format(global::Agilent.ICF.Driver.Properties.Resources.WARN_FailedRetrieveResourceValue, item.ID, result.Description);
                                    m_MyDevice.AuditMessage(AuditLevel.Warning, msg);
                                    return false;
                                }

                                if (item is IICResourcePropertyDescriptionCollection)
                                {
                                    IICResourcePropertyValueCollectionEditable collection =
                                        editable as IICResourcePropertyValueCollectionEditable;
                                    if (collection.Entries.Length > 0) return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                m_MyDevice.AuditMessage(AuditLevel.Abort, exc.Message);
                m_MyDevice.AuditMessage(AuditLevel.Debug, exc.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Runs when a preflighted run becomes the actual run, and handles only sample runs that
        /// use the injector. In full sequence mode it tracks progress through the downloaded
        /// sequence. It then schedules a single run unless the running sample uses overlapping, and
        /// finally disposes the resolved method and pretreatment. Exceptions are logged at Abort
        /// level and not rethrown.
        /// </summary>
        void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            lock (m_currentSequencePreflightLock)
            {
                ICFDriverCustomData customData = args.RunContext.CustomData as ICFDriverCustomData;
                if (args.RunContext.IsSample && customData != null && !customData.InjectorNotInUse)
                {
                    try
                    {
                        if (m_fullSequenceExecutionMode != FullSequenceExecutionMode.NotSupported)
                        {
                            // The head of the running method list should match this run's
                            // unresolved method. If it does not, the method changed after the
                            // download, so an Abort message is logged and processing continues.
                            if (m_runningSequenceMethodList.Count > 0 &&
                                m_runningSequenceMethodList[0] != Helpers.ExtractUnresolvedMethod(args.RunContext))
                            {
                                m_MyDevice.AuditMessage(AuditLevel.Abort, global::Agilent.ICF.Driver.Properties.Resources.ERR_CurrentMethodModified);
                            }
                            // When the running lists are used up but a sequence change left
                            // modified lists, the old full sequence is ended and the modified one
                            // is downloaded and adopted. Example: running empty and modified [S3,
                            // S4] becomes running [S3, S4], and the head removal below then leaves
                            // [S4].
                            if (m_runningSequenceLocalUrlList.Count == 0 && m_modifiedSequenceLocalUrlList.Count > 0)
                            {
                                FullSequenceEnd();
                                FullSequenceStartAndDownload();
                                m_runningSequenceLocalUrlList = m_modifiedSequenceLocalUrlList.ToList();
                                m_runningSequenceMethodList = m_modifiedSequenceMethodList.ToList();
                                m_modifiedSequenceLocalUrlList.Clear();
                                m_modifiedSequenceMethodList.Clear();
                            }
                            // Each transfer consumes one head entry from each non-empty pair of
                            // lists.
                            if (m_runningSequenceLocalUrlList.Count > 0 && m_runningSequenceMethodList.Count > 0)
                            {
                                m_runningSequenceLocalUrlList.RemoveAt(0);
                                m_runningSequenceMethodList.RemoveAt(0);
                            }
                            if (m_modifiedSequenceLocalUrlList.Count > 0 && m_modifiedSequenceMethodList.Count > 0)
                            {
                                m_modifiedSequenceLocalUrlList.RemoveAt(0);
                                m_modifiedSequenceMethodList.RemoveAt(0);
                            }
                        }

                        // Overlapped runs were already scheduled as a whole sequence, so only
                        // non-overlapped runs are scheduled here.
                        PreflightInfoExtractor extractor = new PreflightInfoExtractor(this, m_currentSequencePreflight.RunningSample, null);
                        // this really is excluded for not scheduling sequence. 
                        if(!extractor.OverlappingEnabled)
                        {
                            ConvertMethodAndScheduleSingleRun(args.RunContext);
                        }

                        //dispose the method instance in order not to waste memory
                        if (customData.SystemDeviceCustomData.ResolvedMethod != null)
                        {
                            customData.SystemDeviceCustomData.ResolvedMethod.Dispose();
                            customData.SystemDeviceCustomData.ResolvedMethod = null;
                        }
                        if (customData.SystemDeviceCustomData.ResolvedPretreatment != null)
                        {
                            customData.SystemDeviceCustomData.ResolvedPretreatment.Dispose();
                            customData.SystemDeviceCustomData.ResolvedPretreatment = null;
                        }
                    }
                    catch (Exception excForCM)
                    {
                        m_MyDevice.AuditMessage(AuditLevel.Abort, excForCM.Message);
                        m_MyDevice.AuditMessage(AuditLevel.Debug, excForCM.StackTrace);
                    }
                }
            }//lock
        }

        /// <summary>
        /// Pass-throughs to the driver's device lookups.
        /// </summary>
        internal ICFInjectorDevice FindInjector()
        {
            return m_ICFDriver.FindInjector();
        }

        internal ICFFractionCollectorDevice[] FractionCollectors()
        {
            return m_ICFDriver.FractionCollectors();
        }

        internal ICFFractionCollectorDevice FindFractionCollector(string deviceID)
        {
            return m_ICFDriver.FindFractionCollector(deviceID);
        }

        /// <summary>
        /// Writes the localized text at the given level and the en-US text at Debug level, so the
        /// English form is also in the debug log.
        /// </summary>
        internal void AuditMessage(AuditLevel auditLevel, string message, string messageEnUs)
        {
            m_MyDevice.AuditMessage(auditLevel, message);
            m_MyDevice.AuditMessage(AuditLevel.Debug, messageEnUs);
        }

        #region methods used by PreflightInfoExtractor
        /// <summary>
        /// Resolves silently for PreflightInfoExtractor. Each call resolves again and does not
        /// touch the cached custom data.
        /// </summary>
        internal string ExtractResolvedMethod(IRunContext runContext)
        {
            string unresolved = Helpers.ExtractUnresolvedMethod(runContext);
            return ResolveMethodHelper(unresolved, false);
        }

        internal string ExtractResolvedPretreatment(IRunContext runContext)
        {
            string unresolved = Helpers.ExtractUnresolvedPretreatment(runContext);
            return ResolvePretreatmentHelper(unresolved, false);
        }
        #endregion methods used by PreflightInfoExtractor

        #region IAuditTrailProcessor methods proxying to m_MyDevice
        /// <summary>
        /// These members forward to the host device unchanged, which lets the system device be
        /// passed around as an IAuditTrailProcessor.
        /// </summary>
        public void AuditGradientStart(RetentionTime time, AuditLevel auditLevel, string propertyName, RetentionTime duration, double start, double end, string unit, int digits, GradientCurve curve)
        {
            m_MyDevice.AuditGradientStart(time, auditLevel, propertyName, duration, start, end, unit, digits, curve);
        }

        public void AuditMessage(AuditLevel auditLevel, string messageText)
        {
            m_MyDevice.AuditMessage(auditLevel, messageText);
        }

        public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, int value)
        {
            m_MyDevice.AuditSetProperty(time, auditLevel, propertyName, value);
        }

        public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, string value)
        {
            m_MyDevice.AuditSetProperty(time, auditLevel, propertyName, value);
        }

        public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, double value, string unit, int digits)
        {
            m_MyDevice.AuditSetProperty(time, auditLevel, propertyName, value, unit, digits);
        }

        public void WriteTubeInformation(int? fractionID, string fractionPosition, double? fractionVolume, double? maximumVolume, double? fractionStartTime, double? fractionEndTime, FractionTriggerReason fractionStartReason, FractionTriggerReason fractionEndReason, PeakDetectorFractionInfo[] peakDetectorInfos)
        {
            m_MyDevice.WriteTubeInformation(fractionID, fractionPosition, fractionVolume, maximumVolume, fractionStartTime, fractionEndTime, fractionStartReason, fractionEndReason, peakDetectorInfos);
        }

        #endregion IAuditTrailProcessor methods proxying to m_MyDevice
    }
}
