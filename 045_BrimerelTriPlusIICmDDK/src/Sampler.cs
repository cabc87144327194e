/*
 * Connects a Chromeleon DDK sampler device to the virtual instrument service proxy held by a
 * VirtualInstrumentManager. Create builds the inject handler (volume and position), the tray
 * description, barcode and ready properties, and subscribes to the DDK preflight, batch and
 * sequence events; the VirtualInstrumentManager setter subscribes to the service's injected and
 * syringe events. Sequence start or change stores every sample into a SequenceInfo, and each
 * transfer from preflight to run hands it to PrepareForRun3 together with the running sample.
 * OnInject sets two wait flags that SampleInjected, UpdateStatus, stop broadcasts and sequence end
 * clear, and DelayTermination is held and released along the same path. The two configuration
 * setters must run before Create, which reads them, and the manager must be set before any handler
 * fires, since most handlers dereference it without a check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.CmDDK.Common;
using TriPlusII.CmDDK.Common;

namespace Brimerel.TriPlusII.CmDDK
{
    /// <summary>
    /// The representation of sampler in Chromeleon.
    /// </summary>
    internal class Sampler
    {
        /// <summary>
        /// Holds the vial range and vial names that Create reads; replacing it after Create no
        /// longer changes the position type.
        /// </summary>
        private ConfigurationSettingsValue m_ConfigurationSettingsValue = new ConfigurationSettingsValue();

        /// <summary>
        /// Create reads IsReadBarcode from this; IsExtractInjectionVolumeFromMethod is read during
        /// preflight and run transfer to decide whether volume warnings are issued.
        /// </summary>
        private TriPlusIIConfigurationData m_TriPlusIIConfigurationData = new TriPlusIIConfigurationData();
        
        /// <summary>
        /// The DDK factory, stored by Create and used there to build the value types for the
        /// properties.
        /// </summary>
        private IDDK m_DDK;

        /// <summary>
        /// The Chromeleon device this sampler is attached to; it is null until Create runs, and
        /// DumpAuditMessage checks it for that reason.
        /// </summary>
        private IDevice m_Device;

        /// <summary>
        /// The running sequence, stored by SaveSequence and set back to null by OnSequenceEnd. A
        /// null value makes OnTransferPreflightToRun skip preparation and lets OnBatchPreflightEnd
        /// run its lock check.
        /// </summary>
        private ISequencePreflight m_CurrentSequence;

        /// <summary>
        /// Created in Create; its VolumeProperty, PositionProperty and InjectCommand instances are
        /// compared by reference with program steps to recognise the steps that belong to this
        /// sampler.
        /// </summary>
        private IInjectHandler m_InjectHandler;

        /// <summary>
        /// Parallel per-sample lists built by SaveSequence and passed by ref to PrepareForRun3;
        /// OnSequenceEnd sets it to null until the next sequence start or change rebuilds it.
        /// </summary>
        private SequenceInfo m_SequenceInfo = new SequenceInfo();

        /// <summary>
        /// Stays null unless the configuration asks for barcode reading; UpdateStatus checks for
        /// null before writing into it.
        /// </summary>
        private IStringProperty m_BarCodeProperty;

        /// <summary>
        /// Standard Ready property with 0 for NotReady and 1 for Ready. It goes to 1 only after a
        /// successful PrepareForRun3, and back to 0 on inject, stop broadcasts and sequence end.
        /// </summary>
        private IIntProperty m_ReadyProperty;

        /// <summary>
        /// Last volume accepted by OnSetVolume.
        /// </summary>
        private double m_Volume;

        /// <summary>
        /// Last position received by OnSetPosition, stored even when the vial is rejected;
        /// UpdateStatus uses it to read the barcode for that vial.
        /// </summary>
        private int m_Position;

        /// <summary>
        /// Supplies the service proxy that every instrument call goes through; assign it through
        /// the property so that event subscriptions follow the instance.
        /// </summary>
        private VirtualInstrumentManager m_VirtualInstrumentManager;

        /// <summary>
        /// True from OnSequenceStart until OnSequenceEnd or a stop broadcast; a stop broadcast
        /// calls StopRun only while this is true.
        /// </summary>
        private bool m_RunningSequence;

        /// <summary>
        /// Set by a successful OnInject and cleared once SampleInjected acknowledges the injection.
        /// If it is still set when UpdateStatus sees the sample done, no injection signal arrived,
        /// and an error is audited.
        /// </summary>
        private bool m_IsWaitForInjectResponse = false;

        /// <summary>
        /// Set together with m_IsWaitForInjectResponse; UpdateStatus handles a done status only
        /// while this is true, so status updates outside an injection are ignored.
        /// </summary>
        private bool m_IsWaitForDone = false;

        /// <summary>
        /// Sample number of the first sample, recorded by SaveSequence.
        /// </summary>
        private int m_FirstPreparingIndex;

        /// <summary>
        /// Sample number of the last sample, recorded by SaveSequence.
        /// </summary>
        private int m_LastPreparingIndex;

        /// <summary>
        /// Set by OnSequenceChange and passed to PrepareForRun3; it is cleared only after a
        /// successful preparation, so a failed one reports the change again on the next sample.
        /// </summary>
        private bool m_SequenceChanged;

        /// <summary>
        /// Standard tray description property created in Create and refreshed by
        /// UpdateTrayDescription.
        /// </summary>
        private IStringProperty m_TrayDesciptionProperty;

        /// <summary>
        /// Text most recently written to the tray description property.
        /// </summary>
        private string m_TrayDescription = String.Empty;

        /// <summary>
        /// Returns null until Create has stored the device.
        /// </summary>
        internal IDevice Device
        {
            get
            {
                return m_Device;
            }
        }

        /// <summary>
        /// Write-only. The old instance's handlers are removed before the new ones are added, so
        /// assigning the same manager twice leaves one subscription, and assigning null only
        /// detaches.
        /// </summary>
        internal VirtualInstrumentManager VirtualInstrumentManager
        {
            set
            {
                // If there is an old virtual instrument manager object, remove the event from the event subscriber.
                if (m_VirtualInstrumentManager != null)
                {
                    m_VirtualInstrumentManager.VirInstService.SampleInjected -= VirInstService_SampleInjected;
                    m_VirtualInstrumentManager.VirInstService.SyringeExchanged -= VirInstService_SyringeExchanged;
                }
                m_VirtualInstrumentManager = value;
                // If there is a new virtual instrument manger object, register the event for the event subscriber.
                if (m_VirtualInstrumentManager != null)
                {
                    m_VirtualInstrumentManager.VirInstService.SampleInjected += VirInstService_SampleInjected;
                    m_VirtualInstrumentManager.VirInstService.SyringeExchanged += VirInstService_SyringeExchanged;
                }
            }
        }

        /// <summary>
        /// Write-only; must be set before Create for the barcode setting to take effect.
        /// </summary>
        internal TriPlusIIConfigurationData TriPlusIIConfigurationData
        {
            set
            {
                m_TriPlusIIConfigurationData = value;
            }
        }

        /// <summary>
        /// Write-only; must be set before Create, which reads MinVial, MaxVial and VialList from
        /// it.
        /// </summary>
        internal ConfigurationSettingsValue ConfigurationSettingsValue
        {
            set
            {
                m_ConfigurationSettingsValue = value;
            }
        }

        /// <summary>
        /// Creates a real object from the proxy object.
        /// </summary>
        /// <param name="ddk">The DDK interface.</param>
        /// <param name="device">The device interface defined in Chromeleon.</param>
        internal void Create(IDDK ddk, IDevice device)
        {
            // Both are stored first because the Device property used further down returns
            // m_Device.
            m_DDK = ddk;
            m_Device = device;


            // Create the injection volume and position
            ITypeDouble typeDouble = m_DDK.CreateDouble(0.1, 10000.0, 2);
            // The volume type allows 0.1 to 10000 with two decimals; OnPreflightSetVolume narrows
            // this range per method and working mode, but only with warnings.
            typeDouble.Unit = "µL";

            // Positions are limited to the configured MinVial..MaxVial range before any names are
            // attached.
            ITypeInt typeInt = m_DDK.CreateInt(m_ConfigurationSettingsValue.MinVial, m_ConfigurationSettingsValue.MaxVial);
            // Name the vials
            if (m_ConfigurationSettingsValue.VialList != null && 0 < m_ConfigurationSettingsValue.VialList.Count)
            {
                // The list is offset by MinVial: with MinVial 1 and five names, i runs from 1 to
                // 4, so VialList[0..3] name positions 1..4.
                for (int i = m_ConfigurationSettingsValue.MinVial; i < m_ConfigurationSettingsValue.VialList.Count; i++)
                {
                    typeInt.AddNamedValue(m_ConfigurationSettingsValue.VialList[i - m_ConfigurationSettingsValue.MinVial], i);
                }
            }

            // Create the tray desciption property
            ITypeString typeString = m_DDK.CreateString(10000);
            // Uses a 10000-character string type; UpdateTrayDescription writes the generated
            // layout text into it.
            m_TrayDesciptionProperty = Device.CreateStandardProperty(
                StandardPropertyID.TrayDescription, typeString);
            m_TrayDesciptionProperty.AuditLevel = (AuditLevel)StandardPropertyUserLevel.UserWrite;

            // The handler's Volume and Position properties take the two types built above, so
            // their ranges and named values apply to them.
            m_InjectHandler = m_Device.CreateInjectHandler(typeDouble, typeInt);

            // Initialize the injection volume and position
            m_InjectHandler.VolumeProperty.Update(1.0);
            // Starts at vial 1 and 1.0 µL; OnConnect restores these same values.
            m_InjectHandler.PositionProperty.Update(1);

            // OnSet handlers apply a value at run time, while OnPreflightSet handlers only check
            // it and add warnings to the audit trail.
            m_InjectHandler.PositionProperty.OnSetProperty += OnSetPosition;
            m_InjectHandler.PositionProperty.OnPreflightSetProperty += OnPreflightSetPosition;

            m_InjectHandler.VolumeProperty.OnSetProperty += OnSetVolume;
            m_InjectHandler.VolumeProperty.OnPreflightSetProperty += OnPreflightSetVolume;

            // Register the inject function for this device.
            m_InjectHandler.InjectCommand.OnCommand += OnInject;

            // Register the stop function for this device
            m_Device.OnBroadcast += OnBroadcast;

            // Register the preflight events
            m_Device.OnPreflightBegin += m_Device_OnPreflightBegin;
            // OnPreflightEnd runs the semantic and method checks, and OnTransferPreflightToRun
            // prepares the instrument for each sample as it starts.
            m_Device.OnPreflightEnd += m_Device_OnPreflightEnd;
            m_Device.OnTransferPreflightToRun += m_Device_OnTransferPreflightToRun;

            // Batch preflight: Begin requests entry updates, Sample checks volume precision, End
            // checks the lock state; the three program-type handlers are empty.
            m_Device.OnBatchPreflightBegin += m_Device_OnBatchPreflightBegin;
            m_Device.OnBatchPreflightSample += m_Device_OnBatchPreflightSample;
            m_Device.OnBatchPreflightStandAloneProgram += m_Device_OnBatchPreflightStandAloneProgram;
            m_Device.OnBatchPreflightEmergencyProgram += m_Device_OnBatchPreflightEmergencyProgram;
            m_Device.OnBatchPreflightPowerFailureProgram += m_Device_OnBatchPreflightPowerFailureProgram;
            m_Device.OnBatchPreflightEnd += new BatchPreflightEventHandler(m_Device_OnBatchPreflightEnd);

            // Register sequence event
            m_Device.OnSequenceStart += m_Device_OnSequenceStart;
            m_Device.OnSequenceEnd += m_Device_OnSequenceEnd;
            m_Device.OnSequenceChange += m_Device_OnSequenceChange;

            // define my own barcode property
            m_BarCodeProperty = null;
            // The barcode property exists only when barcode reading is configured; users cannot
            // write it, and UpdateStatus fills it.
            if (m_TriPlusIIConfigurationData != null && m_TriPlusIIConfigurationData.IsReadBarcode)
            {
                m_BarCodeProperty = m_Device.CreateProperty("BarCode", "Sample barcode",
                    m_DDK.CreateString(1024));
                m_BarCodeProperty.Writeable = false;
            }

            // create the ready property
            ITypeInt notReadyReady = m_DDK.CreateInt(0, 1);
            notReadyReady.AddNamedValue("NotReady", 0);
            notReadyReady.AddNamedValue("Ready", 1);

            m_ReadyProperty = m_Device.CreateStandardProperty(
                StandardPropertyID.Ready,
                notReadyReady);
            // Starts NotReady; only a successful PrepareForRun3 sets Ready.
            m_ReadyProperty.Update(0);

            // Maximum timeout; DelayTermination is set in OnTransferPreflightToRun and released by
            // UpdateStatus, a failed OnInject, stop broadcasts or a sample with no inject wait.
            m_Device.TerminationTimeout = Int32.MaxValue;
        }

        // The event handler function which is registered in Create function.
        private void OnBroadcast(BroadcastEventArgs args)
        {
            // Only Abort, RunStop and Stop are handled; every other broadcast is ignored.
            if (args != null)
            {
                // To check broadcast event is validated or not
                Broadcast broadcast = args.Broadcast;

                if (broadcast == Broadcast.Abort ||
                    broadcast == Broadcast.RunStop ||
                    broadcast == Broadcast.Stop)
                {
                    LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Samper - OnBroadcast args.Broadcast = " + Broadcast.Stop.ToString());
                    // If runs sequence means, it issues stop sequence command using stop button in Chromeleon
                    // and so, it should call function StopRun to stop the scheduler also.
                    if (m_RunningSequence)
                    {
                        // StopRun is called only during a sequence, and the flag is cleared so
                        // that a second stop broadcast does not call it again.
                        m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.StopRun();
                        m_RunningSequence = false;
                    }

                    // Clearing both wait flags makes later SampleInjected and status events
                    // no-ops; the termination delay is released and the device reports NotReady.
                    m_IsWaitForInjectResponse = false;
                    m_IsWaitForDone = false;
                    m_Device.DelayTermination = false;
                    m_ReadyProperty.Update(0);
                }
            }
        }

        /// <summary>
        /// The event handler for OnSet function is defined in PropertyCore DDK, here is for position property.
        /// </summary>
        /// <param name="args">The event parameters.</param>
        private void OnSetPosition(SetPropertyEventArgs args)
        {
            LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Samper - OnSetPosition handler");
            // The cast result is used without a null check, so this handler relies on receiving
            // integer property arguments.
            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            if (setIntPropertyEventArgs.NewValue.HasValue)
            {
                // m_Position is stored before validation, so a rejected vial still stays in it for
                // the later barcode read.
                m_Position = setIntPropertyEventArgs.NewValue.Value;

                // A ValidateVial result of 1 is treated as rejection: GetNextVial supplies the
                // error text for the warning, and PositionProperty keeps its previous value.
                uint nValidate = m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.ValidateVial(m_Position.ToString(), "", true);
                if (nValidate == 1)
                {
                    string errorMessage = "";
                    m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.GetNextVial(ref errorMessage, "", "");
                    LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Sampler::OnSetPosition - m_Position = "
                    + m_Position + " - Error " + errorMessage);

                    m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.Msg_Sampler + errorMessage);
                }
                else
                {
                    // Only an accepted vial is written back to the property.
                    m_InjectHandler.PositionProperty.Update(m_Position);
                }
            }
            else
            {
                // A set without a value leaves both m_Position and the property unchanged.
                m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.Err_InvalidPosition);
            }
        }

        private void OnPreflightSetVolume(SetPropertyEventArgs args)
        {
            // Each guard returns silently; the range check below needs a typed double argument
            // with a value.
            if (args == null)
            {
                return;
            }

            SetDoublePropertyEventArgs setDoublePropertyEventArgs = args as SetDoublePropertyEventArgs;
            if (setDoublePropertyEventArgs == null)
            {
                return;
            }

            if (!setDoublePropertyEventArgs.NewValue.HasValue)
            {
                return;
            }

            // The volume range depends on the method, so without the method blob in the run
            // context nothing is checked.
            if (args.RunContext != null && args.RunContext.BlobData != null)
            {
                byte[] dataBlob = GetDataBlob(args.RunContext);
                if (dataBlob != null)
                {
                    TriPlusIIMethodData methodData = MethodUtility.Deserialize<TriPlusIIMethodData>(dataBlob);
                    // These defaults match the type built in Create and apply to working modes
                    // other than LC and GC_HeadSpace.
                    double minSyringeVolume = 0.1;  // LC mode limit must larger than 0.1
                    double maxSyringeVolume = 10000;
                    if (methodData.WorkingMode == eWorkingMode.LC)
                    {
                        minSyringeVolume = 0.1;  // LC mode limit must larger than 0.1
                        // LC mode caps the volume at the first injector's syringe volume; e.g. a
                        // 100 µL syringe allows 0.1 to 100 µL, so 150 triggers the warning.
                        maxSyringeVolume = methodData.FirstInjectorData.SyringeVolume;
                    }
                    else if (methodData.WorkingMode == eWorkingMode.GC_HeadSpace)
                    {
                        minSyringeVolume = 100;
                        // HSSyringeVolume is multiplied by 1000 here, e.g. 2.5 becomes 2500 µL,
                        // and GC_HeadSpace needs at least 100 µL.
                        maxSyringeVolume = methodData.FirstInjectorData.HSSyringeVolume * 1000;
                    }

                    // NewValue is known to have a value here, so the lifted comparisons act on a
                    // real number.
                    if (setDoublePropertyEventArgs.NewValue < minSyringeVolume || setDoublePropertyEventArgs.NewValue > maxSyringeVolume)
                    {
                        // The warning is issued only when the injection volume is not taken from
                        // the method.
                        if(!m_TriPlusIIConfigurationData.IsExtractInjectionVolumeFromMethod)
                        {
                            m_Device.AuditMessage(AuditLevel.Warning, string.Format(CultureInfo.CurrentCulture, Properties.Resources.Err_InjectVolumeOutOfRange, 
                                CmDDKUtilities.FormatValue(minSyringeVolume.ToString(), "µL"), CmDDKUtilities.FormatValue(maxSyringeVolume.ToString(), "µL")));
                        }
                    }
                }
            }
        }

        private void OnPreflightSetPosition(SetPropertyEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            SetIntPropertyEventArgs setIntPropertyEventArgs = args as SetIntPropertyEventArgs;
            if (setIntPropertyEventArgs == null)
            {
                return;
            }

            //Ignore the new value for clean rinse or complete flush
            if (!setIntPropertyEventArgs.NewValue.HasValue)
            {
                return;
            }

            // The vial number is validated as a string; a result of 1 goes to the rejection
            // branch, and any other result goes to the vial type check.
            uint nValidate = m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.ValidateVial(setIntPropertyEventArgs.NewValue.Value.ToString(), "", true);
            if (nValidate == 1)
            {
                int nMin = 0;
                int nMax = 0;
                // For a rejected vial, the range from GetMinMaxVial is checked first; an
                // out-of-range value gets the range warning and returns before the generic
                // message.
                m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.GetMinMaxVial(ref nMin, ref nMax);
                if (setIntPropertyEventArgs.NewValue.Value > nMax || setIntPropertyEventArgs.NewValue.Value < nMin)
                {
                    m_Device.AuditMessage(AuditLevel.Warning, string.Format(CultureInfo.CurrentCulture, Properties.Resources.Err_InjectPositionOutOfRange,
                        nMin.ToString(), nMax.ToString()));
                    return;
                }

                // In range but rejected: GetNextVial supplies the error text that is shown after
                // the sampler prefix.
                string errorMessage = "";
                m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.GetNextVial(ref errorMessage, "", "");
                LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Sampler::OnSetPosition - m_Position = "
                + m_Position + " - Error " + errorMessage);
                m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.Msg_Sampler + errorMessage);
            }
            else
            {
                // An accepted vial is checked against the agitator only for headspace, SPME, SPME
                // Arrow and ITEX methods, and only while the instrument is alive.
                if (args.RunContext != null && args.RunContext.BlobData != null)
                {
                    byte[] dataBlob = GetDataBlob(args.RunContext);
                    if (dataBlob != null)
                    {
                        TriPlusIIMethodData methodData = MethodUtility.Deserialize<TriPlusIIMethodData>(dataBlob);
                        if (methodData.WorkingMode == eWorkingMode.GC_HeadSpace ||
                            methodData.WorkingMode == eWorkingMode.SPME ||
                            methodData.WorkingMode == eWorkingMode.SPMEArrow || 
                            methodData.WorkingMode == eWorkingMode.ITEX)
                        {
                            // Headspace / SPME / SPME Arrow / ITEX
                            if (m_VirtualInstrumentManager.IsInstrumentAlive())
                            {
                                string currentVialType = "";
                                string agitatorVialType = "";
                                // GetVialType leaves currentVialType empty when no tray's
                                // cumulative vial count reaches the position.
                                GetVialType(setIntPropertyEventArgs.NewValue.Value, ref currentVialType);
                                // IsVialTypeCompatible fills agitatorVialType only on a mismatch,
                                // and that value goes into the warning text.
                                if (!IsVialTypeCompatible(currentVialType, ref agitatorVialType))
                                {
                                    m_Device.AuditMessage(AuditLevel.Warning,
                                        string.Format(CultureInfo.CurrentCulture, Properties.Resources.Err_InvalidVialType,
                                        setIntPropertyEventArgs.NewValue.Value, currentVialType, agitatorVialType));
                                }
                            }
                        }
                    }
                }
            }
        }

        private void OnSetVolume(SetPropertyEventArgs args)
        {
            LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Samper - OnSetVolume handler");
            // Original data type is double.
            SetDoublePropertyEventArgs setDoublePropertyEventArgs = args as SetDoublePropertyEventArgs;
            // A valid volume is stored and echoed back to the property; a missing value only
            // produces a warning.
            if (setDoublePropertyEventArgs.NewValue.HasValue)
            {
                m_Volume = setDoublePropertyEventArgs.NewValue.Value;

                // Update the injection volume
                m_InjectHandler.VolumeProperty.Update(m_Volume);
            }
            else
            {
                m_Device.AuditMessage(AuditLevel.Warning, Properties.Resources.Err_InvalidVolume);
            }
        }

        private void OnInject(CommandEventArgs args)
        {
            LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Samper - OnInject handler");
            // Flags are cleared first, so a failed injection leaves nothing waiting for inject or
            // done events.
            m_IsWaitForInjectResponse = false;
            m_IsWaitForDone = false;

            m_Device.AuditMessage(AuditLevel.Message, string.Format(CultureInfo.CurrentCulture,
                Properties.Resources.Msg_SamplerInjecting, CmDDKUtilities.FormatValue(m_InjectHandler.VolumeProperty.Value.ToString(), "µL"),
                m_InjectHandler.PositionProperty.Value.ToString()));

            // Inject sets isLocked to tell a lock refusal apart from other failures; a lock adds
            // the lock message to the error.
            bool isLocked = false;
            if (m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.Inject(ref isLocked))
            {
                // On success the device goes NotReady and both flags arm, so SampleInjected
                // acknowledges the inject and UpdateStatus later handles the done status.
                m_ReadyProperty.Update(0);
                m_IsWaitForInjectResponse = true;
                m_IsWaitForDone = true;
            }
            else
            {
                string lockMsg = isLocked ? " " + Properties.Resources.ERR_LockOperation : "";
                m_Device.AuditMessage(AuditLevel.Error, Properties.Resources.Err_InjectionFailed + lockMsg);
                // Failure releases the termination delay set in OnTransferPreflightToRun, because
                // no done status will arrive to release it.
                m_Device.DelayTermination = false;
            }
        }

        internal void OnConnect()
        {
            // Restores the initial vial 1 and 1.0 µL set in Create.
            m_InjectHandler.PositionProperty.Update(1);
            m_InjectHandler.VolumeProperty.Update(1.0);
        }

        internal void OnDisconnect()
        {
        }

        // new events to handle Preflight
        private void m_Device_OnPreflightBegin(PreflightEventArgs args)
        {
        }

        private void m_Device_OnPreflightEnd(PreflightEventArgs args)
        {
            // Preflight without a run context has nothing to check.
            if (args == null || args.RunContext == null)
            {
                return;
            }

            // Checks run only when the program contains a command step of any device.
            if (HasProgramCommandStep(args.RunContext.ProgramSteps))
            {
                // Semantic checks run for both ready and semantic checks.
                if (args.RunContext.IsReadyCheck || args.RunContext.IsSemanticCheck)
                {
                    ExecuteSemanticChecks(ref args);
                }

                // Method validation asks the instrument service, so it runs only on a ready check.
                if (args.RunContext.IsReadyCheck)
                {
                    //send semantic check and check method parameters here
                    ValidateMethod(args.RunContext);
                }
            }
        }

        private void m_Device_OnTransferPreflightToRun(PreflightEventArgs args)
        {
            // Released first; it is set again below only when this sample waits for an injection.
            m_Device.DelayTermination = false;
            // Preparation happens only inside a sequence whose program has a command step;
            // args.RunContext is dereferenced without a null check.
            if (m_CurrentSequence != null && HasProgramCommandStep(args.RunContext.ProgramSteps))
            {
                // The running sample's number is passed to PrepareForRun3 as the current index.
                int currentIndex = m_CurrentSequence.RunningSample.Number;

                LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Sampler::m_Device_OnTransferPreflightToRun - Position = "
                    + m_CurrentSequence.RunningSample.Position + " Volume = " + m_CurrentSequence.RunningSample.InjectVolume.ToString()
                    + " Sample Index = " + currentIndex);

                //Does it have inject command 
	            ICommandStep injectCommandStep = FindInjectCommandStep(args.RunContext);

                // No wait when there is no inject step, or when the sample is a Blank and the
                // step's Blank parameter is not 1; a Blank sample with Blank = 1 still injects and
                // waits.
                bool hasWaitInject = true;
                if ((injectCommandStep == null) || (CheckBlankInjectParameterInPgm(injectCommandStep) == false &&
                    m_CurrentSequence.RunningSample.SampleType == SampleType.Blank))
                {
                    hasWaitInject = false;
                }
                else
                {
                    // Termination is held until UpdateStatus sees the sample done or a stop
                    // broadcast arrives.
                    m_Device.DelayTermination = true;
                }

                if(!m_TriPlusIIConfigurationData.IsExtractInjectionVolumeFromMethod)
                {
                    // The sequence volume is checked against the syringe resolution only when it
                    // is not taken from the method.
                    CheckSequenceInjVolPrecision(args.RunContext, m_CurrentSequence.RunningSample.InjectVolume);
                }

                // In and out argument: PrepareForRun3 returns how many samples it prepares at
                // once, starting from 1.
                int overlappedSamples = 1;
                byte[] dataBlob = GetDataBlob(args.RunContext);
                // dataBlob may be null when no method blob exists; m_SequenceInfo goes by ref, and
                // m_SequenceChanged tells the service whether the sample list was replaced.
                string errorMessage = m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.PrepareForRun3(dataBlob, ref m_SequenceInfo, currentIndex,
                    m_CurrentSequence.RunningSample.Position, m_CurrentSequence.RunningSample.InjectVolume,
                    m_SequenceChanged, ref overlappedSamples, hasWaitInject);
                // On error the device stays NotReady, m_SequenceChanged stays set, and
                // DelayTermination keeps the value chosen above.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    m_Device.AuditMessage(AuditLevel.Error, errorMessage);
                }
                else
                {
                    m_SequenceChanged = false;

                    // Ready is reported only after a successful preparation.
                    m_ReadyProperty.Update(1);

                    LogAuditMessageForMethod(dataBlob);

                    if (m_TriPlusIIConfigurationData != null && !m_TriPlusIIConfigurationData.IsExtractInjectionVolumeFromMethod)
                    {
                        m_Device.AuditMessage(AuditLevel.Message, Properties.Resources.Msg_IgnoreSampleVolumeFromMethod);
                    }

                    // A result of -1 is treated as no volume; otherwise the property takes the
                    // instrument's volume, which can differ from the sequence column.
                    double? volume = m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.GetInjectionVolume();  // call API directly
                    if (volume != -1)
                    {
                        m_InjectHandler.VolumeProperty.Update(volume.Value);
                        LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Sampler::m_Device_OnTransferPreflightToRun - Position = "
                            + m_CurrentSequence.RunningSample.Position + " Injection Volume = " + volume + " Sample Index = " + currentIndex);
                    }
                    
                    // Marks the last sample being prepared; e.g. RunningIndex 3 with two
                    // overlapped samples gives 4, and one sample gives 3.
                    m_CurrentSequence.LastPreparingIndex = m_CurrentSequence.RunningIndex + overlappedSamples - 1;
                    LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Sampler::m_Device_OnTransferPreflightToRun - overlappedSamples = " + overlappedSamples
                        + " m_CurrentSequence.LastPreparingIndex = " + m_CurrentSequence.LastPreparingIndex);

                    // With no inject wait, both flags are cleared, so UpdateStatus ignores the
                    // done status for this sample.
                    if (!hasWaitInject)
                    {
                        m_IsWaitForInjectResponse = false;
                        m_IsWaitForDone = false;
                    }
                }
            }
        }

        private void CheckSequenceInjVolPrecision(IRunContext runContext, double injectVolume)
        {
            // Without the method blob, the working mode and syringe are unknown and nothing is
            // checked.
            byte[] dataBlob = GetDataBlob(runContext);
            if (dataBlob != null)
            {
                TriPlusIIMethodData methodData = MethodUtility.Deserialize<TriPlusIIMethodData>(dataBlob);

                if(methodData.WorkingMode == eWorkingMode.LC || methodData.WorkingMode == eWorkingMode.GC_HeadSpace)
                {
                    // Used when injector data is missing, which makes the step 10 µL.
                    double syringeVolume = 10000.0;
                    if (methodData.WorkingMode == eWorkingMode.LC)
                    {
                        if (methodData.FirstInjectorData != null)
                        {
                            syringeVolume = methodData.FirstInjectorData.SyringeVolume;
                        }
                    }
                    else if (methodData.WorkingMode == eWorkingMode.GC_HeadSpace)
                    {
                        if(methodData.FirstInjectorData != null)
                        {
                            syringeVolume = methodData.FirstInjectorData.HSSyringeVolume * 1000;
                        }
                    }
                    // The syringe resolves volume in steps of one thousandth of its size, e.g. a
                    // 100 µL syringe gives 0.1 µL steps; in GC_HeadSpace mode
                    // HSSyringeVolume is multiplied by 1000 before this.
                    double minLiquidUnit = 0.001 * syringeVolume;
                    // Check if the volume is an integer multiple of the minimum liquid unit
                    if (minLiquidUnit > 0)
                    {
                        // Remainder of the volume modulo the step; e.g. 5.23 µL on a 100 µL
                        // syringe (step 0.1) leaves about 0.03, so a warning suggests 5.2.
                        double? modeVol = injectVolume % minLiquidUnit;
                        // Both margins allow for floating-point error: a remainder near 0 or near
                        // the full step counts as an exact multiple.
                        if (modeVol > 0.0001 && minLiquidUnit - modeVol > 0.0001)
                        {
                            // Math.Round rounds halves to even, so the suggested volume is the
                            // nearest multiple, with ties going to the even count of steps.
                            double validInj = (Math.Round(injectVolume / minLiquidUnit, 0)) * minLiquidUnit;
                            m_Device.AuditMessage(AuditLevel.Normal, string.Format(CultureInfo.CurrentCulture, 
                                Properties.Resources.WARN_NonValidInjectionVolume, 
                                CmDDKUtilities.FormatValue(injectVolume.ToString(), "µL"),
                                CmDDKUtilities.FormatValue(validInj.ToString(), "µL"), 
                                CmDDKUtilities.FormatValue(minLiquidUnit.ToString(), "µL")));
                        }
                    }

                }
                else if(methodData.WorkingMode == eWorkingMode.ITEX)
                {
                    // ITEX uses whole microlitres: 2.3 µL leaves 0.3 and suggests 2 µL; this
                    // message has no step argument.
                    double minLiquidUnit = 1;
                    double? modeVol = injectVolume % minLiquidUnit;
                    if (modeVol > 0.0001 && minLiquidUnit - modeVol > 0.0001)
                    {
                        double validInj = (Math.Round(injectVolume / minLiquidUnit, 0)) * minLiquidUnit;
                        m_Device.AuditMessage(AuditLevel.Normal, string.Format(CultureInfo.CurrentCulture, 
                            Properties.Resources.WARN_NonValidInjectionVolume_ITEX, 
                            CmDDKUtilities.FormatValue(injectVolume.ToString(), "µL"),
                            CmDDKUtilities.FormatValue(validInj.ToString(), "µL")));
                    }
                }
            }
        }

        private void m_Device_OnSequenceStart(SequencePreflightEventArgs args)
        {
            LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Samper - OnSequenceStart handler");
            // The sequence is stored before the flags change, so the sample list is in place
            // before any run transfer.
            SaveSequence(args);      
            m_RunningSequence = true;
            // This scheduler means this sequence is a new sequence and so set this flag to false.
            m_SequenceChanged = false;
        }

        private void m_Device_OnSequenceEnd(SequencePreflightEventArgs args)
        {
            LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Samper - OnSequenceEnd handler");
            // Clears all per-sequence state; m_SequenceInfo stays null until a new start or change
            // calls SaveSequence.
            m_CurrentSequence = null;
            m_RunningSequence = false;
            m_SequenceInfo = null;
            m_IsWaitForInjectResponse = false;
            m_IsWaitForDone = false;
            m_SequenceChanged = false;
            m_ReadyProperty.Update(0);
        }

        private void m_Device_OnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
        {
            LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Samper - OnSequenceChange handler");
            // The sample list is rebuilt from the new sequence; the flag is consumed by the next
            // successful PrepareForRun3.
            SaveSequence(newSequenceArgs);
            m_SequenceChanged = true;
        }

        private void m_Device_OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            // to ask the update for entries in sequence
            args.BatchPreflight.UpdatesWanted = true;
        }

        private void m_Device_OnBatchPreflightSample(SamplePreflightEventArgs args)
        {
            // When ChromeleonServer.exe starts, there are some activities with no sample in sequence start.
            // we just bypass the argument check
            if (args.SamplePreflight != null && args.SamplePreflight.RunContext != null)
            {
                // Emergency and power-failure programs skip the volume precision check.
                if (args.SamplePreflight.RunContext.IsEmergency || args.SamplePreflight.RunContext.IsPowerFailure)
                {
                    // do not check the vial type for emergency and power failure
                    return;
                }
                else if (HasProgramCommandStep(args.SamplePreflight.RunContext.ProgramSteps))
                {
                    // It has assigned a program
                    ICommandStep injectCommandStep = FindInjectCommandStep(args.SamplePreflight.RunContext);
                    if (injectCommandStep != null)
                    {
                        // The same Blank rule as in run transfer decides whether the sample
                        // injects and needs the precision check.
                        if (CheckBlankInjectParameterInPgm(injectCommandStep) || args.SamplePreflight.SampleType != SampleType.Blank)
                        {
                            // Add the warning message if injection volume is not an integer multiple of min Liquid Unit
                            if(!m_TriPlusIIConfigurationData.IsExtractInjectionVolumeFromMethod)
                            {
                                CheckSequenceInjVolPrecision(args.SamplePreflight.RunContext, args.SamplePreflight.InjectVolume);
                            }
                        }
                    }
                }
            }
        }

        private void m_Device_OnBatchPreflightStandAloneProgram(BatchEntryPreflightEventArgs args)
        {
        }

        private void m_Device_OnBatchPreflightEmergencyProgram(BatchEntryPreflightEventArgs args)
        {
        }

        private void m_Device_OnBatchPreflightPowerFailureProgram(BatchEntryPreflightEventArgs args)
        {
        }

        private void m_Device_OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            // Scans every entry; only pre-execution checks whose program has an inject step of
            // this sampler count as injecting.
            bool hasWaitInject = false;
            foreach (IBatchEntryPreflight item in args.BatchPreflight.Entries)
            {
                if (item != null && item.RunContext != null)
                {
                    if (item.RunContext.IsPreExecCheck && HasProgramCommandStep(item.RunContext.ProgramSteps))
                    {
                        // It has assigned a program
                        ICommandStep injectCommandStep = FindInjectCommandStep(item.RunContext);
                        // Entries that are not samples have no sample type, so they count as
                        // injecting whenever they have an inject step.
                        ISamplePreflight sampleItem = item as ISamplePreflight;
                        if (injectCommandStep != null)
                        {
                            if ((CheckBlankInjectParameterInPgm(injectCommandStep) || sampleItem == null || sampleItem.SampleType != SampleType.Blank))
                            {
                                hasWaitInject = true;
                            }
                        }
                    }
                }
            }
            // There is a sample with inject command and it is the time to check lock operation
            if (hasWaitInject && m_CurrentSequence == null)
            {
                // The lock is checked only when no sequence is running, once per batch, and only
                // if some entry injects.
                CheckLockOperation();
            }
        }

          
        private void SaveSequence(SequencePreflightEventArgs args)
        {
            // Replaces any stored sequence and asks for updates to its entries.
            m_CurrentSequence = args.SequencePreflight;
            m_CurrentSequence.UpdatesWanted = true;

            // A fresh SequenceInfo whose five lists are parallel, one entry per sample in sequence
            // order; an empty sample list leaves them empty and both indexes unchanged.
            m_SequenceInfo = new SequenceInfo();
            ISamplePreflight sample = null;
            for (int i = 0 ; i < m_CurrentSequence.Samples.Count ; i++)
            {
                sample = m_CurrentSequence.Samples[i];
                if (i == 0)
                {
                    // The first sample's number is recorded before its values are read.
                    m_FirstPreparingIndex = sample.Number;
                    LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Sampler::SaveSequence - m_FirstPreparingIndex = " + m_FirstPreparingIndex);
                }

                IRunContext rc = sample.RunContext;
                double injVol = sample.InjectVolume;
                string position = sample.Position;
                // Values from the program override the sequence columns; e.g. a sample with
                // position "5" whose program sets Position to 7 is stored as vial "7".
                double? vol = GetInjectVolumeFromPgm(rc);
                int? pos = GetInjectPositionFromPgm(rc);

                if (vol.HasValue)
                {
                    injVol = vol.Value;
                }
                if (pos.HasValue)
                {
                    position = pos.ToString();
                }

                int sampleNumber = sample.Number;
                // create row number list.
                m_SequenceInfo.RowNumbers.Add(sampleNumber);

                // create vial list.
                m_SequenceInfo.Vials.Add(position);

                // the information of instrument method file is not necessary 
                m_SequenceInfo.InstrumentMethodFiles.Add("Brimerel.TriPlus100LS.MethodData");

                // create mehhod list.
                m_SequenceInfo.InstrumentMethodData.Add(GetDataBlob(sample.RunContext));

                // Create injection voluem list
                m_SequenceInfo.InjectionVolumes.Add(injVol);

                if (i == m_CurrentSequence.Samples.Count - 1)
                {
                    // Recorded on the last loop pass, so it equals the first index when there is
                    // one sample.
                    m_LastPreparingIndex = sample.Number;
                    LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Sampler::SaveSequence - m_LastPreparingIndex = " + m_LastPreparingIndex);
                }
            }
        }

        private double? GetInjectVolumeFromPgm(IRunContext rc)
        {
            // Without a run context or before Create there is no program to read.
            if(rc == null || m_InjectHandler == null)
            {
                return null;
            }

            double? volume;
            int? position;
            // The inject step's Volume parameter takes priority; GetInjectParameters returns -1
            // for it when the command has no Volume parameter, and that value is returned too.
            if (GetInjectParameters(m_InjectHandler.InjectCommand, rc, out position, out volume))
            {
                if (volume.HasValue)
                {
                    return volume;
                }
            }
            
            double? [] results;
            // Falls back to assignments of VolumeProperty; the last one in program order wins,
            // e.g. Volume = 2 then Volume = 5 gives 5.
            if (GetNumericParametersFromPgm(m_InjectHandler.VolumeProperty, rc, out results))
            {
                return results[results.Length -1];
            }

            return null;
        }

        private int? GetInjectPositionFromPgm(IRunContext rc)
        {
            if (rc == null || m_InjectHandler == null)
            {
                return null;
            }

            double? volume;
            int? position;
            // Same priority as for volume: the inject step's Position parameter first, then the
            // last assignment of PositionProperty.
            if (GetInjectParameters(m_InjectHandler.InjectCommand, rc, out position, out volume))
            {
                if (position.HasValue)
                {
                    return position;
                }
            }

            double? [] results;
            if (GetNumericParametersFromPgm(m_InjectHandler.PositionProperty, rc, out results))
            {
                double? value = results[results.Length - 1];
                // The cast from double? truncates toward zero, so 7.9 becomes 7; a null stays
                // null.
                int? pos = (int?)value;
                return pos;
            }

            return null;
        }

        private bool GetInjectParameters(ICommand injectCmd, IRunContext rc, out int? position, out double? volume)
        {
            // Both outputs start at -1 and stay -1 when the command has no such parameter; they
            // become null when the parameter exists but its value has another type.
            position = -1;
            volume = -1;
            if (injectCmd == null || rc == null || rc.ProgramSteps == null)
            {
                return false;
            }
            foreach (object obj in rc.ProgramSteps)
            {
                ICommandStep step = obj as ICommandStep;
                // The command is matched by reference, and only the first matching step is read.
                if ((step != null) && (step.Command == injectCmd))
                {
                    IParameter parameter = step.Command.FindParameter("Position");
                    if (parameter != null)
                    {
                        IIntParameterValue intParamValue = step.ParameterValue(parameter) as IIntParameterValue;
                        if (intParamValue != null)
                        {
                            position = intParamValue.Value;
                        }
                        else
                        {
                            position = null;
                        }
                    }

                    parameter = step.Command.FindParameter("Volume");
                    if (parameter != null)
                    {
                        IDoubleParameterValue doubleParamValue = step.ParameterValue(parameter) as IDoubleParameterValue;
                        if (doubleParamValue != null)
                        {
                            volume = doubleParamValue.Value;
                        }
                        else
                        {
                            volume = null;
                        }
                    }
                    // Returns true for the first match even when neither parameter could be read.
                    return true;
                }
            } // end of foreach
            return false;
        }

        private bool GetNumericParametersFromPgm<T>(T prop, IRunContext rc, out double?[] results) where T: class, IProperty
        {
            // results stays null when the program has no steps, and is an empty array when no step
            // assigns prop.
            results = null;
            if (rc == null || prop == null)
            {
                return false;
            }

            List<double?> valueList = new List<double?>();
            if (rc.ProgramSteps != null && rc.ProgramSteps.Count > 0)
            {
                foreach (IProgramStep item in rc.ProgramSteps)
                {
                    IPropertyAssignmentStep assignmentPropertyStep = item as IPropertyAssignmentStep;
                    if ((assignmentPropertyStep != null) && (assignmentPropertyStep.Property != null) && (assignmentPropertyStep.Value != null))
                    {
                        T temp = assignmentPropertyStep.Property as T;
                        // The property instance is compared by reference, so only assignments to
                        // this sampler's own property count.
                        if (temp == prop)
                        {
                            if (assignmentPropertyStep.Value is IDoublePropertyValue)
                            {
                                IDoublePropertyValue value = assignmentPropertyStep.Value as IDoublePropertyValue;
                                if (value != null)
                                {
                                    valueList.Add(value.Value);
                                }
                            }
                            else if (assignmentPropertyStep.Value is IIntPropertyValue)
                            {
                                IIntPropertyValue value = assignmentPropertyStep.Value as IIntPropertyValue;
                                if (value != null)
                                {
                                    // Integer values are widened to double? so that one list can
                                    // hold both kinds.
                                    valueList.Add(value.Value);
                                }
                            }
                        }
                    }
                } // end of foreach

                results = valueList.ToArray();
            }

            // True only when at least one assignment was found, which lets callers index the last
            // element safely.
            return valueList.Count > 0;
        }

        private void LogAuditMessageForMethod(byte[] dataBlob)
        {
            // The audit gets a header, then each object's display name, then each property as a
            // tab-indented "name = value" line.
            if (dataBlob != null)
            {
                DumpAuditMessage(AuditLevel.Message, Properties.Resources.Msg_MethodParameters);
                TriPlusIIMethodData methodData = MethodUtility.Deserialize<TriPlusIIMethodData>(dataBlob);
                CmFormattedDataValue cmFormattedDataValue = CmDDKUtilities.ConvertToCmFormattedDataValue(methodData.GetAuditDataInfos());
                foreach (ObjectValue objValue in cmFormattedDataValue.ObjectList)
                {
                    DumpAuditMessage(AuditLevel.Message, objValue.DisplayName.Value);
                    foreach (PropertyValue propValue in objValue.PropertyList)
                    {
                        DumpAuditMessage(AuditLevel.Message, "\t" + propValue.DisplayName.Value + " = " + propValue.Value.Value);
                    }
                }
            }
        }
        
        private void ValidateMethod(IRunContext runContext)
        {
            byte[] dataBlob = GetDataBlob(runContext);
            if (dataBlob != null)
            {
                // The script name, parameters and script go to the service; a non-empty result is
                // audited as an error.
                TriPlusIIMethodData methodData = MethodUtility.Deserialize<TriPlusIIMethodData>(dataBlob);
                string errorMessage = m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.ValidateMethodForRun(
                    methodData.GetScripName(), methodData.GetMethodParameters(), methodData.MethodScript);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    m_Device.AuditMessage(AuditLevel.Error, errorMessage);
                }
            }
        }

        private void CheckLockOperation()
        {
            // A false result from the service is reported as a lock error.
            bool isLocked = m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.CheckLockOperation();
            if (!isLocked)
            {
                m_Device.AuditMessage(AuditLevel.Error, Properties.Resources.ERR_LockOperation);
            }
        }

        private byte[] GetDataBlob(IRunContext runContext)
        {
            byte[] blobData = null;
            if (runContext != null && runContext.BlobData != null)
            {
                // Every entry is scanned without a break, so when several match the key, the last
                // one wins; no match returns null.
                foreach (Mivotor.Chromeleon.DDK.Implementation.BlobFE blobFE in runContext.BlobData)
                {
                    if (blobFE.Key() == "Brimerel.TriPlus100LS.MethodData")
                    {
                        blobData = blobFE.Data();
                    }
                }
            }
            return blobData;
        }

        private void ExecuteSemanticChecks(ref PreflightEventArgs args)
        {
            if (args == null || args.RunContext == null)
            {
                return;
            }

            // Steps are checked in program order; this flag marks that the first inject step of
            // this sampler has been seen.
            bool injectCommandPassed = false;
            if (args.RunContext.ProgramSteps != null)
            {
                foreach (IProgramStep item in args.RunContext.ProgramSteps)
                {
                    ICommandStep commandStep = item as ICommandStep;
                    if (commandStep != null)
                    {
                        if (BelongsInjectCmdtoInjector(commandStep))
                        {
                            // This injection cannot be "manual", because we are communicating
                            // with the Chromeleon scheduler, and there is no way to view
                            // this happening unless we show an instrument control panel.
                            if (injectCommandPassed == false)
                            {
                                injectCommandPassed = true;

                                // Manual runs are rejected at the first inject step, and the
                                // return also skips the incubation check below.
                                if (args.RunContext.IsManual)
                                {
                                    DumpAuditMessage(AuditLevel.Warning, string.Format(Properties.Resources.ERR_ManualModeNotAllowed,
                                        commandStep.Command.Owner.Name, commandStep.Command.Name));
                                    return;
                                }

                                // This sampler will not delay any injection commands until the instrument is ready.
                                // The instrument does not go to the ready state, since there are not input scripts
                                // controlling it.  Therefore, the first time inject is called, the instrument will
                                // be in the ready state.  Every time after that, the instrument will be in the busy
                                // state.
                                if (commandStep.Retention.Minutes != 0)
                                {
                                    DumpAuditMessage(AuditLevel.Warning, Properties.Resources.ERR_InjectRetentionTime);
                                }
                            }
                            else
                            {
                                // Each further inject step of this sampler gets a warning of its
                                // own.
                                DumpAuditMessage(AuditLevel.Warning, string.Format(Properties.Resources.ERR_MultipleAssignedCommandInPreflight,
                                    commandStep.Command.Owner.Name, commandStep.Command.Name));
                            }

                            if (args.RunContext.IsManual)
                            {
                                DumpAuditMessage(AuditLevel.Warning, string.Format(Properties.Resources.ERR_ManualModeNotAllowed,
                                    commandStep.Command.Owner.Name, commandStep.Command.Name));
                                return;
                            }
                        }

                        // Command steps go no further, so they are never checked as assignments or
                        // broadcasts.
                        continue;
                    }

                    // semantic check for property assignment step.
                    IPropertyAssignmentStep propertyAssignmentStep = item as IPropertyAssignmentStep;
                    if (propertyAssignmentStep != null && propertyAssignmentStep.Property != null)
                    {
                        // Position or volume assignments after the inject step get a warning; the
                        // same assignments before it pass.
                        if ((propertyAssignmentStep.Property is IIntProperty) &&
                            ((propertyAssignmentStep.Property as IIntProperty) == m_InjectHandler.PositionProperty))
                        {
                            if (injectCommandPassed)
                            {
                                DumpAuditMessage(AuditLevel.Warning, Properties.Resources.ERR_PosAfterInject);
                            }
                            continue;
                        }
                        else if ((propertyAssignmentStep.Property is IDoubleProperty) &&
                            ((propertyAssignmentStep.Property as IDoubleProperty) == m_InjectHandler.VolumeProperty))
                        {
                            if (injectCommandPassed)
                            {
                                DumpAuditMessage(AuditLevel.Warning, Properties.Resources.ERR_VolumeAfterInject);
                            }
                            continue;
                        }
                    }

                    // semantic check for braodcast step
                    IBroadcastStep broadcast = item as IBroadcastStep;
                    if (broadcast != null)
                    {
                        // Broadcasts are checked against the inject position in the program, as
                        // CheckBroadcasts shows.
                        CheckBroadcasts(injectCommandPassed, broadcast);
                    }
                }
            }

            // Check the incubation time
            byte[] dataBlob = GetDataBlob(args.RunContext);
            // The incubation check runs after the step loop and only in the four
            // sample-preparation modes.
            if (dataBlob != null)
            {
                TriPlusIIMethodData methodData = MethodUtility.Deserialize<TriPlusIIMethodData>(dataBlob);
                if (methodData != null)
                {
                    if (methodData.WorkingMode == eWorkingMode.GC_HeadSpace ||
                        methodData.WorkingMode == eWorkingMode.SPME ||
                        methodData.WorkingMode == eWorkingMode.SPMEArrow || methodData.WorkingMode == eWorkingMode.ITEX)
                    {
                        // An incubation time below 0.5 gets a Normal-level warning.
                        if (methodData.IncubationTime < 0.5)
                        {
                            m_Device.AuditMessage(AuditLevel.Normal, Properties.Resources.WARN_LowIncubationTime);
                        }
                    }
                }
            }
        }

        private void CheckBroadcasts(bool injectCommandPassed, IBroadcastStep broadcast)
        {
            // issue error for broadcast commands.
            if (broadcast.Broadcast == Broadcast.Stop && injectCommandPassed)
            {
                DumpAuditMessage(AuditLevel.Warning, string.Format(Properties.Resources.ERR_BroadcastAfterInjectNotAllowed, broadcast.Broadcast));
            }
            if (broadcast.Broadcast == Broadcast.StopAfterSample && injectCommandPassed)
            {
                DumpAuditMessage(AuditLevel.Warning, string.Format(Properties.Resources.ERR_BroadcastAfterInjectNotAllowed, broadcast.Broadcast));
            }
            if (broadcast.Broadcast == Broadcast.StopAfterTime && injectCommandPassed)
            {
                DumpAuditMessage(AuditLevel.Warning, string.Format(Properties.Resources.ERR_BroadcastAfterInjectNotAllowed, broadcast.Broadcast));
            }
        }

        private ICommandStep FindInjectCommandStep(IRunContext runContext)
        {
            if (runContext == null)
            {
                return null;
            }
            // Returns the first inject step of this sampler, or null when there is none.
            ICommandStep ret = null;
            if (runContext.ProgramSteps != null)
            {
                foreach (IProgramStep item in runContext.ProgramSteps)
                {
                    ICommandStep command = item as ICommandStep;
                    if (command != null && BelongsInjectCmdtoInjector(command))
                    {
                        ret = command;
                        break;
                    }
                }
            }
            return ret;
        }

        internal bool BelongsInjectCmdtoInjector(ICommandStep cmd)
        {
            if (cmd == null || m_InjectHandler == null)
            {
                return false;
            }

            // Matches by reference against this handler's InjectCommand, so inject commands of
            // other devices return false.
            return m_InjectHandler.InjectCommand == cmd.Command;
        }


        private bool CheckBlankInjectParameterInPgm(ICommandStep command)
        {
            if (command != null)
            {
                // Returns true only when the Blank parameter holds exactly 1; a missing value, any
                // other value or another command returns false.
                if (command.Command == m_InjectHandler.InjectCommand)
                {
                    IParameter parameter = command.Command.FindParameter("Blank");
                    IIntParameterValue paramValue = command.ParameterValue(parameter) as IIntParameterValue;
                    if (paramValue != null)
                    {
                        int? value = paramValue.Value;
                        if (value.HasValue)
                        {
                            if(paramValue.Value.Value == 1)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }


        private bool HasProgramCommandStep(IProgramSteps pSteps)
        {
            if (pSteps == null)
            {
                return false;
            }

            // True as soon as any command step exists, whichever device owns it.
            foreach (object obj in pSteps)
            {
                ICommandStep step = obj as ICommandStep;
                if (step != null)
                {
                    return true;
                }
            }
            return false;
        }

        internal void DumpAuditMessage(AuditLevel level, string msg)
        {
            // Messages sent before Create, while the device is still null, are dropped.
            if (m_Device != null)
            {
                m_Device.AuditMessage(level, msg);
            }
        }

        private void GetVialType(int position, ref string usedVialType)
        {
            // Vial counts add up across containers and trays in enumeration order; the first tray
            // whose running total reaches the position gives the vial type.
            int numVial = 0;
            foreach (string moduleName in m_VirtualInstrumentManager.VirInstService.GetTrayContainerNames())
            {
                IEnumerable<Ctc.Palplus.Integration.Driver.IModule> trays = m_VirtualInstrumentManager.VirInstService.GetTraysForContainerName(moduleName);
                foreach (Ctc.Palplus.Integration.Driver.IModule m in trays)
                {
                    object paramValue = m.Parameters["TrayType"];
                    // e.g. a VT54 tray followed by an R60 tray: position 70 exceeds 54 but is
                    // within 114, so the R60 tray's vial type is used.
                    if (paramValue.Equals("VT54"))
                    {
                        numVial += 54;
                    }
                    else if (paramValue.Equals("R60"))
                    {
                        numVial += 60;
                    }
                    else if (paramValue.Equals("R32 LiqCooled"))
                    {
                        numVial += 32;
                    }
                    else if (paramValue.Equals("MTP96ITSP") || paramValue.Equals("DWP96") || paramValue.Equals("DWP96ITSP") || paramValue.Equals("ITSP96") || paramValue.Equals("MTP96"))
                    {
                        numVial += 96;
                    }
                    else if (paramValue.Equals("VT15"))
                    {
                        numVial += 15;
                    }
                    else if (paramValue.Equals("VT12"))
                    {
                        numVial += 12;
                    }
                    else if (paramValue.Equals("VT70"))
                    {
                        numVial += 70;
                    }
                    else if (paramValue.Equals("MTP384"))
                    {
                        numVial += 384;
                    }
                    // Tray types not listed above add nothing but are still tested here; if no
                    // tray reaches the position, usedVialType is left unchanged.
                    if (numVial >= position)
                    {
                        usedVialType = (string)m.Parameters["TrayVialTypeName"];
                        return;
                    }
                }
            }
        }
        private void UpdateTrayDescription()
        {
            // Invariant culture keeps the decimal point in the coordinates as '.' whatever the
            // server locale is.
            CultureInfo ci = CultureInfo.InvariantCulture;
            StringBuilder strBuilder = new StringBuilder();
            int trayCount = 0;
            int vialBase = 0;
            double trayWidth = 13;  // mm
            double trayHeight = 8;  // mm
            double trayDist = 0.5;     // mm
            // The container height fits three slot trays and two gaps: 3 * 8 + 2 * 0.5 = 25 mm.
            double apipTrayHeight = 3 * trayHeight + 2*trayDist;
            
            try
            {
                foreach (string moduleName in m_VirtualInstrumentManager.VirInstService.GetTrayContainerNames())
                {
                    trayCount++;
                    // Each container is an outer rectangle offset 15 mm per container; e.g. the
                    // second spans x from 15 to 29 with a height of 26. Doubled braces produce
                    // literal braces.
                    strBuilder.AppendFormat(ci, "tray{{\"{0}\";fillcol{{1.0;1.0;1.0}};form{{rect;{1};{2};{3};{4}}}}};", moduleName, (trayCount -1) * (trayWidth + 4 * trayDist) , 0, trayWidth + 2 * trayDist + (trayCount - 1) * (trayWidth + 4 * trayDist), apipTrayHeight + 2 * trayDist);
                    IEnumerable<Ctc.Palplus.Integration.Driver.IModule> trays = m_VirtualInstrumentManager.VirInstService.GetTraysForContainerName(moduleName);
                    foreach (Ctc.Palplus.Integration.Driver.IModule m in trays)
                    {
                        // Each tray's tube count is added to vialBase below, so the next tray's
                        // numbering continues from it.
                        int numTubes = (int)m.Parameters["Count"];
                        object slotIndex = m.Parameters["SlotIndex"];
                        object slotName = m.Parameters["SlotName"];
                        object trayType = m.Parameters["TrayType"];
                        object name = m.Parameters["Name"];
                        object trayVialTypeName =  m.Parameters["TrayVialTypeName"];
                        if (trayType.Equals("VT54"))
                        {
                            // Slot trays stack vertically by slotIndex, each 8.5 mm below the
                            // previous; slotIndex is unboxed as int.
                            strBuilder.AppendFormat(ci, "tray{{\"{0} {1} Tray {2}\";form{{rect;{3};{4};{5};{6}}};tubes{{form{{elli;1.0;1.0}};rect{{9;6;{7};{8};1.375;1.2;enum{{SawH;{9}}}}};}}}};",
                                trayType, moduleName, slotIndex, trayDist + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                trayDist + trayWidth + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + trayHeight + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                1 + (trayCount - 1) * (trayWidth + 4 * trayDist), 1 + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                vialBase + 1);
                        }
                        else if (trayType.Equals("R60"))
                        {
                            // R60 and R32 trays fill the container height instead of taking a slot
                            // row.
                            strBuilder.AppendFormat(ci, "tray{{\"{0} {1}\";form{{rect;{2};{3};{4};{5}}};tubes{{form{{elli;2.0;2.0}};rect{{dtov;6;10;{6};1.0;2.0;2.3;enum{{SawV;{7}}}}}}}}};",
                                trayType, moduleName, trayDist + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist, trayDist + trayWidth + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + apipTrayHeight,
                                1 + (trayCount - 1) * (trayWidth + 4 * trayDist),
                                vialBase + 1
                            );
                        }
                        else if (trayType.Equals("R32 LiqCooled"))
                        {
                            strBuilder.AppendFormat(ci, "tray{{\"{0} {1}\";form{{rect;{2};{3};{4};{5}}};tubes{{form{{elli;2.0;2.0}};rect{{4;8;{6};1.0;2.3;2.25;enum{{SawV;{7}}}}}}}}};",
                                trayType, moduleName, 4 * trayDist + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist, -2 * trayDist + trayWidth + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + 3.0 /4*apipTrayHeight,
                                2.5 + (trayCount - 1) * (trayWidth + 4 * trayDist),
                                vialBase + 1
                            );
                        }
                        else if (trayType.Equals("MTP96ITSP") || trayType.Equals("DWP96") || trayType.Equals("DWP96ITSP") || trayType.Equals("ITSP96") || trayType.Equals("MTP96"))
                        {
                            strBuilder.AppendFormat(ci, "tray{{\"{0} {1} Tray {2}\";form{{rect;{3};{4};{5};{6}}};tubes{{form{{elli;0.75;0.75}};rect{{12;8;{7};{8};1.025;0.9;enum{{SawH;{9}}}}};}}}};",
                                trayType, moduleName, slotIndex, trayDist + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                trayDist + trayWidth + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + trayHeight + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                1 + (trayCount - 1) * (trayWidth + 4 * trayDist), 1 + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                vialBase + 1);
                        }
                        else if (trayType.Equals("VT15"))
                        {
                            strBuilder.AppendFormat(ci, "tray{{\"{0} {1} Tray {2}\";form{{rect;{3};{4};{5};{6}}};tubes{{form{{elli;2.0;2.0}};rect{{5;3;{7};{8};2.5;2.5;enum{{SawH;{9}}}}};}}}};",
                                trayType, moduleName, slotIndex, trayDist + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                trayDist + trayWidth + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + trayHeight + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                1 + (trayCount - 1) * (trayWidth + 4 * trayDist), 1 + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                vialBase + 1);
                        }
                        else if (trayType.Equals("VT12"))
                        {
                            strBuilder.AppendFormat(ci, "tray{{\"{0} {1} Tray {2}\";form{{rect;{3};{4};{5};{6}}};tubes{{form{{elli;2.2;2.2}};rect{{4;3;{7};{8};3.2;2.4;enum{{SawH;{9}}}}};}}}};",
                                trayType, moduleName, slotIndex, trayDist + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                trayDist + trayWidth + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + trayHeight + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                1 + (trayCount - 1) * (trayWidth + 4 * trayDist), 1 + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                vialBase + 1);
                        }
                        else if (trayType.Equals("VT70"))
                        {
                            strBuilder.AppendFormat(ci, "tray{{\"{0} {1} Tray {2}\";form{{rect;{3};{4};{5};{6}}};tubes{{form{{elli;0.8;0.8}};rect{{10;7;{7};{8};1.25;1.025;enum{{SawH;{9}}}}};}}}};",
                                trayType, moduleName, slotIndex, trayDist + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                trayDist + trayWidth + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + trayHeight + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                1 + (trayCount - 1) * (trayWidth + 4 * trayDist), 1 + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                vialBase + 1);
                        }
                        else if (trayType.Equals("MTP384"))
                        {
                            strBuilder.AppendFormat(ci, "tray{{\"{0} {1} Tray {2}\";form{{rect;{3};{4};{5};{6}}};tubes{{form{{elli;0.4;0.4}};rect{{24;16;{7};{8};0.5;0.4375;enum{{SawH;{9}}}}};}}}};",
                                trayType, moduleName, slotIndex, trayDist + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                trayDist + trayWidth + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + trayHeight + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                1 + (trayCount - 1) * (trayWidth + 4 * trayDist), 1 + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                vialBase + 1);
                        }
                        else
                        {
                            // Unknown tray types get a single row of numTubes with zero-size
                            // tubes, which keeps the numbering continuous.
                            strBuilder.AppendFormat(ci, "tray{{\"{0} {1} Tray {2}\";form{{rect;{3};{4};{5};{6}}};tubes{{form{{elli;0;0}};rect{{{7};1;{8};{9};0;0;enum{{SawH;{10}}}}}}}};",
                                trayType, moduleName, slotIndex, trayDist + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                trayDist + trayWidth + (trayCount - 1) * (trayWidth + 4 * trayDist), trayDist + trayHeight + ((int)slotIndex - 1) * (trayHeight + trayDist), numTubes,
                                1 + (trayCount - 1) * (trayWidth + 4 * trayDist), 1 + ((int)slotIndex - 1) * (trayHeight + trayDist),
                                vialBase + 1);
                        }
                        // e.g. a first tray with Count 54 makes the next tray's enumeration start
                        // at 55.
                        vialBase += numTubes;

                    }
                }
                // The property changes only after the whole description is built; an exception
                // leaves it as it was and is only logged.
                m_TrayDescription = strBuilder.ToString();
                m_TrayDesciptionProperty.Update(m_TrayDescription);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
          
        private bool IsVialTypeCompatible(string vialType, ref string agitatorVialType)
        {
            // Defaults to compatible, so a missing agitator or a failed lookup does not cause a
            // warning.
            bool isVialCompatible = true;
            try
            {
                Ctc.Palplus.Integration.Driver.IModule agitatorModule = m_VirtualInstrumentManager.VirInstService.GetAgitatorModule();
                if (agitatorModule != null)
                {
                    // Get the vial type defnintion on agitator (HS, LC agitator currently have 1 vial position),
                    // and compare with the user selection via injection positiond
                    object agiPos1Config = agitatorModule.Parameters["Pos1Config"];
                    // string.Equals(object) is true only for a string with the same text, so a
                    // missing or non-string setting counts as a mismatch.
                    if (vialType.Equals(agiPos1Config) == false)
                    {
                        isVialCompatible = false;
                        agitatorVialType = (string)agiPos1Config;
                    }
                } 
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return isVialCompatible;
        }
        
        internal void UpdateStatus(TriPlusIIStatusData status)
        {
            try
            {
                // Locks the same object as the service event handlers, so status handling and the
                // inject acknowledgement do not interleave.
                lock (this)
                {
                    // Update this property when the sampler sends a response
                    if (m_IsWaitForDone && status.IsPreviousSampleDone)
                    {
                        m_Device.AuditMessage(AuditLevel.Message, Properties.Resources.Msg_SampleDone);

                        string lastInformation = "";
                        // A fixed error prefix adds a hint about the vial type to the message.
                        if (status.ErrorMessage.StartsWith("Cannot transport the vial. Vial and destination is incompatible."))
                        {
                            lastInformation = " Maybe the wrong vial type was used for the selected injection mode.";
                        }
                        // Without a sequence error, the message is only informational; otherwise
                        // it is audited as an error.
                        if (status.IsHasErrorInSequenceRun == false)
                        {
                            if (!string.IsNullOrEmpty(status.ErrorMessage))
                            {
                                m_Device.AuditMessage(AuditLevel.Message, Properties.Resources.Msg_Sampler + status.ErrorMessage + lastInformation);
                            }

                            // Read back the barcode for sample samples
                            if (m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.IsBarcodeAvailable())
                            {
                                SampleResultInfo barcodeData = null;
                                m_VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.GetBarcode2(m_Position, ref barcodeData);
                                if (m_BarCodeProperty != null)
                                {
                                    if (barcodeData != null)
                                    {
                                        m_BarCodeProperty.Update(barcodeData.Data.ToString());
                                    }
                                    else
                                    {
                                        m_BarCodeProperty.Update("");
                                    }
                                    m_BarCodeProperty.LogValue();
                                }
                            }

                            // The inject acknowledgement never came; the message depends on
                            // whether the running sample's method is a sample-preparation mode.
                            if (m_IsWaitForInjectResponse)
                            {
                                // do not show this error message for HS/SPME cases.
                                TriPlusIIMethodData methodData = null;
                                // The method is read from the running sample's own run context.
                                methodData = MethodUtility.Deserialize<TriPlusIIMethodData>(GetDataBlob(m_CurrentSequence.RunningSample.RunContext));
                                if (methodData != null &&
                                    (methodData.WorkingMode == eWorkingMode.GC_HeadSpace ||
                                    methodData.WorkingMode == eWorkingMode.SPME ||
                                    methodData.WorkingMode == eWorkingMode.SPMEArrow || 
                                    methodData.WorkingMode == eWorkingMode.ITEX))
                                {
                                    m_Device.AuditMessage(AuditLevel.Error, Properties.Resources.Err_NoInjectionSignalOverlappedSamplePrep);
                                    LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Sampler::UpdateStatus - *** Verify this "
                                        + Properties.Resources.Err_NoInjectionSignalOverlappedSamplePrep);
                                }
                                else
                                {
                                    // Software injection status
                                    m_Device.AuditMessage(AuditLevel.Error, Properties.Resources.Err_NoInjectionSignal);
                                    LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID+ " Sampler::UpdateStatus - *** Verify this "
                                        + Properties.Resources.Err_NoInjectionSignal);
                                }
                            }
                        }
                        else
                        {
                            m_Device.AuditMessage(AuditLevel.Error, Properties.Resources.Msg_Sampler + status.ErrorMessage + lastInformation);
                        }

                        // Both flags clear and termination is released, so one done status ends
                        // the injection cycle.
                        m_IsWaitForInjectResponse = false;
                        m_IsWaitForDone = false;
                        m_Device.DelayTermination = false;
                    }

                    // The tray description is rebuilt on every status update, whether or not a
                    // sample finished.
                    UpdateTrayDescription();
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        private void VirInstService_SampleInjected(object sender, Brimerel.TriPlusII.Definitions.DataEventArgs args)
        {
            try
            {
                lock (this)
                {
                    // Update this property when the sampler sends a response
                    if (m_IsWaitForInjectResponse)
                    {
                        m_InjectHandler.NotifyInjectResponse();
                        m_Device.AuditMessage(AuditLevel.Message, Properties.Resources.Msg_InjectionDone);
                        m_IsWaitForInjectResponse = false;
                        LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Sampler::VirInstService_SampleInjected");
                    }

                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        private void VirInstService_SyringeExchanged(object sender, Brimerel.TriPlusII.Definitions.DataEventArgs args)
        {
            try
            {
                lock (this)
                {
                    // The data must be a string array with at least two elements; any other shape
                    // throws, and the error is only logged.
                    string[] syringeInfo = (String[])args.Data;
                    // A non-empty first element selects the template that takes both elements; an
                    // empty one uses the template with the second element only.
                    if (syringeInfo[0].CompareTo("") != 0)
                    {
                        m_Device.AuditMessage(AuditLevel.Message, String.Format(Properties.Resources.Msg_SyringeExchangedWithUser,
                            syringeInfo[0], syringeInfo[1]));
                    }
                    else
                    {
                        m_Device.AuditMessage(AuditLevel.Message, String.Format(Properties.Resources.Msg_SyringeExchanged, syringeInfo[1]));
                    }

                    LogUtility.LogMessage("InstID:" + m_VirtualInstrumentManager.AppEnvironment.InstID + " Sampler::VirInstService_SyringeExchanged");
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

    }
}
