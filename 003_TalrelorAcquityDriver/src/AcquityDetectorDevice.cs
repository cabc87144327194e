/*
 * Extends the Acquity base device with detector-specific handling of 3D channels and a spectrum
 * writer, both built from the DetectorConfig when the overridden Create runs inside the
 * constructor. During preflight the Talrelor method is parsed to mark 2D and 3D channels active on
 * the AcquityRunContextInfo carried in RunContext.CustomData, and broadcast steps are scanned for
 * inject commands. On transfer to run, the 3D channels are updated either from demo header data or
 * from the interpreted method. Per-sample preflight then warns about missing inject broadcasts for
 * Alliance detectors. Data requests, detailed status and end-of-data signals go to the base device
 * first and then to the 3D channels, and except for status also to the spectrum writer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Talrelor.Acquity.Common;
using Talrelor.Acquity.Driver.Properties;

namespace Talrelor.Acquity.Driver
{
    internal sealed class AcquityDetectorDevice : AcquityBaseDevice
    {
        private readonly DetectorConfig m_Config;
        /// <summary>
        /// Maps each created 3D channel to its config. It stays null when there is no config or no
        /// 3D channel config, and it never holds more than one entry because Create3DChannels adds
        /// only the first.
        /// </summary>
        private Dictionary<IAcquityChannel, ChannelConfig> m_3DChannels;
        private IDDK m_CmDdk;
        /// <summary>
        /// Null when the config has no channel of type Spectrum, so every use below checks it
        /// first.
        /// </summary>
        private AcquitySpectrumWriter m_SpectrumWriter;
        /// <summary>
        /// Null when the main device is not an AcquitySystemDevice.
        /// </summary>
        private AcquitySystemDevice m_SystemDevice;

        public AcquityDetectorDevice(AcquityDriver driver, IAcquityDevice mainDev, DetectorConfig config)
            : base(driver, config, mainDev)
        {
            // Must be assigned before Create, because the Create override reads m_Config to build
            // the 3D channels and the spectrum writer.
            m_Config = config;
            Create(mainDev.CmDdk, mainDev.CmDevice, Resources.HID_AcqDetectorDevice);
            m_SystemDevice = mainDev as AcquitySystemDevice;
        }

        /// <summary>
        /// Returns -1 as a sentinel when there is no detector config.
        /// </summary>
        public int NumberOfDiodes()
        {
            return m_Config != null ? m_Config.NumberOfDiodes : -1;
        }
        /// <summary>
        /// The DDK is stored before the helpers run because Create3DChannels passes m_CmDdk to each
        /// channel's Create.
        /// </summary>
        protected override void Create(IDDK cmDdk, IDevice mainDevice, string helpText)
        {
            base.Create(cmDdk, mainDevice, helpText);
            m_CmDdk = cmDdk;
            Create3DChannels();
            CreateSpectrumWriter();
        }

        /// <summary>
        /// Builds at most one 3D channel from the first entry of Channels3D and does nothing when
        /// the config or the list is missing or empty.
        /// </summary>
        private void Create3DChannels()
        {
            if (m_Config == null)
            {
                return;
            }

            if (m_Config.Channels3D == null || m_Config.Channels3D.Count < 1)
            {
                return;
            }

            // Extra 3D configs are ignored, and this informational audit message is the only sign
            // of that.
            if (m_Config.Channels3D.Count > 1)
            {
                DumpAuditMessage(AuditLevel.Information, Resources.War_Number3DFields);
            }

            // An exception is only logged, so the device still comes up, possibly with an empty
            // m_3DChannels. Every consumer checks Count before use.
            try
            {
                // The dictionary is created before any channel is built. A failure in the channel
                // constructor or its Create therefore leaves it empty rather than null.
                m_3DChannels = new Dictionary<IAcquityChannel, ChannelConfig>(1);
                // using only the first one as we only support one 3D channel
                foreach (ChannelConfig config3D in m_Config.Channels3D)
                {
                    Acquity3DChannel channel = new Acquity3DChannel(GetDriver, config3D, this);
                    channel.Create(m_CmDdk, GetIDevice, config3D.DisplayName, m_Config.MethodNodeIdentifier);
                    if (m_3DChannels.ContainsKey(channel))
                    {
                        break;
                    }
                    m_3DChannels.Add(channel, config3D);
                    break;
                }
            }
            catch (Exception e)
            {
                DumpAuditMessage(AuditLevel.Message, ("Acquity DetectorDevice log -> Exception: " + e.Message + Environment.NewLine + e.StackTrace));
            }
        }

        /// <summary>
        /// Only the first Spectrum-type channel in the config drives the writer. For example, with
        /// two spectrum channels only spectrumChannels[0] is used.
        /// </summary>
        private void CreateSpectrumWriter()
        {
            if (m_Config != null && (m_Config.Channels != null))
            {
                List<ChannelConfig> spectrumChannels =
                    m_Config.Channels.FindAll(elem => elem.Type == AcquityChannelType.Spectrum);
                if (spectrumChannels != null && spectrumChannels.Count > 0)
                {
                    m_SpectrumWriter = new AcquitySpectrumWriter(this, m_Config, spectrumChannels[0], GetDriver);
                }
            }
        }

        /// <summary>
        /// The base requests are copied into a new list, and a null base result becomes an empty
        /// list. Requests are ordered base first, then 3D channels, then the spectrum writer.
        /// Channels or the writer that return a null request are skipped.
        /// </summary>
        internal override ICollection<AcquityRequest> CreateChannelDataRequests()
        {
            ICollection<AcquityRequest> requests = base.CreateChannelDataRequests();
            List<AcquityRequest> allRequests = requests != null ? new List<AcquityRequest>(requests) : new List<AcquityRequest>();
            List<IAcquityChannel> channel3Ds = Get3DChannels;
            if (channel3Ds != null && channel3Ds.Count > 0)
            {
                foreach (IAcquityChannel channel3D in channel3Ds)
                {
                    if (channel3D != null)
                    {
                        AcquityRequest req = channel3D.CreateGetChannelDataRequest();
                        if (req != null)
                        {
                            allRequests.Add(req);
                        }
                    }
                }
            }
            {
                if (m_SpectrumWriter != null)
                {
                    AcquityRequest spectrumReq = m_SpectrumWriter.CreateGetChannelDataRequest();
                    if (spectrumReq != null)
                    {
                        allRequests.Add(spectrumReq);
                    }
                }

                return allRequests;
            }
        }

        /// <summary>
        /// Each 3D channel writes into the same detailedStatus node after the base device has
        /// updated it.
        /// </summary>
        internal override void UpdateDetailedStatus(XmlNode detailedStatus)
        {
            base.UpdateDetailedStatus(detailedStatus);
            List<IAcquityChannel> channel3Ds = Get3DChannels;
            if (channel3Ds != null && channel3Ds.Count > 0)
            {
                foreach (IAcquityChannel channel3D in channel3Ds)
                {
                    if (channel3D != null)
                    {
                        channel3D.UpdateChannelDetailedStatus(detailedStatus);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any 3D channel reports demo acquisition and consults the base
        /// only otherwise.
        /// </summary>
        internal override bool IsChannelAcquiringInDemoMode()
        {
            List<IAcquityChannel> channel3Ds = Get3DChannels;
            if (channel3Ds != null)
            {
                foreach (IAcquityChannel channel3D in channel3Ds)
                {
                    if (channel3D.IsChannelAcquiringDemoMode)
                    {
                        return true;
                    }
                }
            }
            return base.IsChannelAcquiringInDemoMode();
        }

        /// <summary>
        /// The spectrum writer is notified first, even when args or the run context is missing.
        /// </summary>
        protected override void OnPreflightEnd(PreflightEventArgs args)
        {
            if (m_SpectrumWriter != null)
            {
                m_SpectrumWriter.AcquityOnPreflightEnd(args);
            }
            if (args != null && args.RunContext != null && args.RunContext.CustomData != null && m_Config != null)
            {
                AcquityRunContextInfo runContext = (args.RunContext.CustomData as AcquityRunContextInfo);
                if (runContext != null)
                {
                    try
                    {
                        // Active 3D channels are parsed only outside demo mode. In demo mode they
                        // are set later from demo header data in OnTransferPreflightToRun.
                        if (GetDriver != null && !GetDriver.IsDemoModeActive())
                        {
                            ParseTalrelorMethodForActive3DChannels(ref runContext);
                        }
                    }
                    catch (Exception e)
                    {
                        DumpAuditMessage(AuditLevel.Error, Resources.ERR_GetMethodFromPgm);
                        DumpAuditMessage(AuditLevel.Message,
                            ("Acquity Detecor log -> Exception: " + e.Message + Environment.NewLine + e.StackTrace));
                    }
                    // Runs even if parsing threw, so the inject flags used by
                    // OnBatchPreflightSample are set on every valid run context.
                    CheckBroadCastSteps(ref runContext);
                }

                args.RunContext.CustomData = runContext;

                // The lamp is only checked for sample runs here. OnTransferPreflightToRun checks
                // it again for pre-exec checks.
                if (args.RunContext.IsSample)
                {
                    CheckLampStatus();
                }
                // base.OnPreflightEnd is called only inside this guard, so it is skipped when
                // args, the run context, its CustomData or m_Config is null.
                base.OnPreflightEnd(args);
            }
        }

        /// <summary>
        /// Updates the 3D channels before the run starts. The spectrum writer and the base are
        /// notified afterwards regardless of whether the guarded block ran or threw.
        /// </summary>
        protected override void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            if (args != null && args.RunContext != null && args.RunContext.CustomData != null && m_Config != null)
            {
                try
                {
                    AcquityRunContextInfo runContext = (args.RunContext.CustomData as AcquityRunContextInfo);
                    // Channel updates happen only for contexts flagged as a pre-exec check.
                    if (runContext != null && runContext.IsPreExecCheck)
                    {
                        // In demo mode, channel properties come from the driver's demo header
                        // data, matched by instrument-type prefix and display name.
                        if (GetDriver != null && GetDriver.IsDemoModeActive())
                        {
                            List<DemoModeChannelHeader> headerList = GetDriver.ReadDemoHeaderData();
                            UpdateChannelProperties(headerList);
                        }
                        else
                        {
                            // Interpretation must come first: it activates matching channels and
                            // stores ChannelInfos on the context, and only then are properties
                            // read from the method document.
                            InterpretActive3DChannelsResultFromTalrelorMethod(ref runContext);
                            UpdateChannelProperties(runContext != null
                                ? runContext.TalrelorMethodDoc
                                : null);
                        }

                        CheckLampStatus();

                        args.RunContext.CustomData = runContext;
                    }
                }
                catch (Exception e)
                {
                    DumpAuditMessage(AuditLevel.Error, Resources.ERR_GetMethodFromPgm);
                    DumpAuditMessage(AuditLevel.Message,
                    ("Acquity Detecor log -> Exception: " + e.Message + Environment.NewLine + e.StackTrace));
                }
            }
            if (m_SpectrumWriter != null)
            {
                m_SpectrumWriter.AcquityOnTansferPfToRun(args);
            }
            base.OnTransferPreflightToRun(args);
        }

        /// <summary>
        /// The base runs first. Emergency and power-failure runs and non-Alliance detectors get no
        /// inject checks.
        /// </summary>
        protected override void OnBatchPreflightSample(SamplePreflightEventArgs args)
        {
            base.OnBatchPreflightSample(args);
            if (args.SamplePreflight != null && args.SamplePreflight.RunContext != null)
            {
                if (args.SamplePreflight.RunContext.IsEmergency || args.SamplePreflight.RunContext.IsPowerFailure)
                {
                    return;
                }

                // IsAllianceDetector also returns true when there is no config or the instrument
                // type is empty.
                if (!IsAllianceDetector())
                {
                    return;
                }
                SampleType type = args.SamplePreflight.SampleType;

                if (args.SamplePreflight.RunContext.CustomData != null)
                {
                    AcquityRunContextInfo customData = args.SamplePreflight.RunContext.CustomData as AcquityRunContextInfo;
                    if (customData != null)
                    {
                        // A blank sample with an inject-blank broadcast gets this warning and
                        // returns early, so the missing-inject warning below is not also raised
                        // for it.
                        if (customData.HasInjectBlankBroadcast && type == SampleType.Blank)
                        {
                            DumpAuditMessage(AuditLevel.Warning,
                                             String.Format(CultureInfo.CurrentCulture,
                                                           Resources.ERR_BlankRunsNotSupportedWithoutInjectCmdUsingHwSync,
                                                           args.SamplePreflight.Name));
                            return;
                        }

                        // HasRealInjectBroadcast and HasInjectBlankBroadcast are set only by
                        // CheckBroadCastSteps, which OnPreflightEnd calls.
                        if (!customData.HasRealInjectBroadcast)
                        {
                            DumpAuditMessage(AuditLevel.Warning,
                                             String.Format(CultureInfo.CurrentCulture, Resources.ERR_MissingInjectCommand,
                                                           args.SamplePreflight.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overrides 2D activation for W2489 or TUV detectors. Any other detector, or a null
        /// runContext, falls through to the base implementation.
        /// </summary>
        protected override void ParseTalrelorMethodForActive2DChannels(ref AcquityRunContextInfo runContext)
        {
            if(IsW2489OrTuvDetector() && runContext != null)
            {
                List<IAcquityChannel> channel2Ds = Get2DChannels;
                if (channel2Ds != null)
                {
                    bool? isDualMode = GetMethodHelper.IsDualModeActivated(runContext.TalrelorMethodDoc,
                        m_Config);
                    // Dual mode activates the first two list entries. With fewer than two 2D
                    // channels nothing is activated and no warning is logged.
                    if (isDualMode != null && (bool) isDualMode)
                    {
                        //Dual Mode, TUV/2489 is treated as two diode channels
                        if (channel2Ds.Count >= 2)
                        {
                            int nChannelFound = 0;
                            foreach (IAcquityChannel channel in channel2Ds)
                            {
                                if (channel != null)
                                {
                                    runContext.AddActiveChannel(channel);
                                    if (GetDriver != null)
                                    {
                                        GetDriver.DumpWithTime("Set channel with name {0} to active.", channel.Name);
                                    }
                                }
                                // The counter also advances for null entries. For example, with
                                // [A, null, B] only A is activated and the loop stops before B.
                                ++nChannelFound;
                                if (nChannelFound == 2)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else if (channel2Ds.Count >= 1 && isDualMode != null && !(bool) isDualMode)
                    {
                        //Single Mode with a valid dualMode value.

                        foreach (IAcquityChannel channel in channel2Ds)
                        {
                            // Single mode activates only the first channel. If the first entry is
                            // null, nothing is activated.
                            if (channel == null)
                            {
                                break;
                            }
                            runContext.AddActiveChannel(channel);
                            if (GetDriver == null)
                            {
                                break;
                            }
                            GetDriver.DumpWithTime("Set channel with name {0} to active.", channel.Name);
                            break;
                        }
                    }
                    else if (channel2Ds.Count >= 1 && isDualMode == null && GetDriver != null && GetDriver.IsDemoModeActive())
                    { 
                        //Single Mode without a valid dualMode value and Demo Mode
                        foreach (IAcquityChannel channel in channel2Ds)
                        {
                            // When the mode could not be read in demo mode, every non-null 2D
                            // channel is activated.
                            if (channel != null)
                            {
                                runContext.AddActiveChannel(channel);
                                if (GetDriver != null)
                                {
                                    GetDriver.DumpWithTime("Set channel with name {0} to active.", channel.Name);
                                }
                            }
                        }
                    }
                    else
                    {
                        // This warning covers an undetermined mode outside demo mode, a missing
                        // driver, or an empty channel list in single or unknown mode.
                        DumpAuditMessage(AuditLevel.Warning,
                                    Resources.Err_FaildeToExtractWlMode);
                        return;
                    }
                }
            }

            else
            {
                base.ParseTalrelorMethodForActive2DChannels(ref runContext);
            }
        }

        /// <summary>
        /// Scans the program's broadcast steps and only ever sets the two flags to true. A flag
        /// that is already set is never cleared here.
        /// </summary>
        private void CheckBroadCastSteps(ref AcquityRunContextInfo runContext)
        {
            if (runContext != null)
            {
                IEnumerable<IBroadcastStep> broadcastSteps = runContext.GetProgramStepsOfType<IBroadcastStep>();
                if (broadcastSteps == null)
                {
                    return;
                }
                foreach (IBroadcastStep broadcastStep in broadcastSteps)
                {
                    if (broadcastStep != null)
                    {
                        if (broadcastStep.Broadcast == Broadcast.Inject)
                        {
                            runContext.HasRealInjectBroadcast = true;
                        }
                        else if (broadcastStep.Broadcast == Broadcast.InjectBlank)
                        {
                            runContext.HasInjectBlankBroadcast = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Warns when the LampState property exists with a value other than Defines.SStrOn. A
        /// missing property or a null value produces no warning.
        /// </summary>
        private void CheckLampStatus()
        {
            IStringProperty lampState = GetStringPropertyByName("LampState");
            if (lampState != null && lampState.Value != null && lampState.Value != Defines.SStrOn)
            {
                DumpAuditMessage(AuditLevel.Warning, Resources.ERR_LampIsOff);
            }
        }

        /// <summary>
        /// Matches by substring, so any instrument type containing W2489 or W2998 counts. No config
        /// or an empty type also counts as Alliance.
        /// </summary>
        private bool IsAllianceDetector()
        {
            return m_Config == null || string.IsNullOrEmpty(m_Config.TalrelorInstrumentType) || (m_Config.TalrelorInstrumentType.Contains("W2489")||m_Config.TalrelorInstrumentType.Contains("W2998"));
        }

        /// <summary>
        /// W2489 matches both this check and IsAllianceDetector. As there, no config or an empty
        /// type returns true.
        /// </summary>
        private bool IsW2489OrTuvDetector()
        {
            return m_Config == null || string.IsNullOrEmpty(m_Config.TalrelorInstrumentType) || (m_Config.TalrelorInstrumentType.Contains("W2489")||m_Config.TalrelorInstrumentType.Contains("ACQ-TUV"));
        }

        /// <summary>
        /// Pairs 3D channels with the extracted properties by index. For example, one channel and
        /// three property entries means only entry 0 is applied, and a channel without a matching
        /// entry keeps its current properties.
        /// </summary>
        private void UpdateChannelProperties(XmlNode talrelorMethod)
        {
            List<IAcquityChannel> channel3Ds = Get3DChannels;
            if (channel3Ds != null && channel3Ds.Count > 0 && GetMethodHelper != null && talrelorMethod != null)
            {
                IList<ChannelProperties> channelProperties = GetMethodHelper.Extract3DChannelInfos(talrelorMethod, m_Config);
                if (channelProperties != null)
                {
                    for (int i = 0; i < channel3Ds.Count; i++)
                    {
                        if (i < channelProperties.Count)
                        {
                            channel3Ds[i].UpdateChannelProperties(channelProperties[i]);
                        }
                    }
                }
                else
                {
                    if (GetDriver != null)
                    {
                        GetDriver.DumpWithTime(
                            "Acquity detector device failed to update channels from method due to empty Xml document");
                    }
                }
            }
        }

        /// <summary>
        /// Applies demo header data only to headers whose ChannelId starts with the configured
        /// instrument type (ordinal, case-sensitive). Headers with an empty id, an empty display
        /// name, or an empty instrument type are skipped.
        /// </summary>
        private void UpdateChannelProperties(IList<DemoModeChannelHeader> headerList)
        {
            if (m_3DChannels != null && m_3DChannels.Count > 0)
            {
                if (headerList != null)
                {
                    foreach (DemoModeChannelHeader header in headerList)
                    {
                        if (!string.IsNullOrEmpty(header.ChannelId) && !string.IsNullOrEmpty(header.DisplayName) && !string.IsNullOrEmpty(m_Config.TalrelorInstrumentType) 
                            && header.ChannelId.StartsWith(m_Config.TalrelorInstrumentType, StringComparison.Ordinal))
                        {
                            foreach (KeyValuePair<IAcquityChannel, ChannelConfig> channelPair in m_3DChannels)
                            {
                                // Display names are compared case-insensitively, so every 3D
                                // channel whose AcquityDisplayName matches the header is updated.
                                if (channelPair.Value != null && string.Compare(channelPair.Value.AcquityDisplayName,
                                    header.DisplayName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    channelPair.Key.UpdateChannelPropertiesByDemoHeaderData(header);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the method helper, channel by channel, whether each 3D channel is enabled in the
        /// method, and adds the enabled ones to the run context's active channels.
        /// </summary>
        private void ParseTalrelorMethodForActive3DChannels(ref AcquityRunContextInfo runContext)
        {
            if (m_3DChannels != null && m_3DChannels.Count > 0 && GetMethodHelper != null && runContext != null)
            {
                foreach (KeyValuePair<IAcquityChannel, ChannelConfig> keyValue in m_3DChannels)
                {
                    if (keyValue.Key != null && keyValue.Value != null)
                    {
                        bool isActive = GetMethodHelper.IsChannelActive(runContext.TalrelorMethodDoc, m_Config, keyValue.Value);
                        if(isActive)
                        {
                            runContext.AddActiveChannel(keyValue.Key);
                        }
                        // Inactive results are logged too, identified by the channel's
                        // ChannelEnabledMethodElement rather than its name.
                        if (GetDriver != null)
                        {
                            GetDriver.DumpWithTime("Set 3D channel with name {0} to {1}.",
                                       keyValue.Value.ChannelEnabledMethodElement,
                                       isActive);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Converts the ActiveChannelsDoc into ChannelInfo entries and activates each 3D channel
        /// whose display name matches an entry with this detector's instrument-type prefix.
        /// </summary>
        private void InterpretActive3DChannelsResultFromTalrelorMethod(ref AcquityRunContextInfo runContext)
        {
            if (m_3DChannels == null || m_3DChannels.Count == 0)
            {
                return;
            }

            // Nothing happens without a driver, a run context or an ActiveChannelsDoc.
            if (GetDriver != null && runContext != null && runContext.ActiveChannelsDoc != null)
            {
                IList<ChannelInfo> channelInfos =
                    GetMethodHelper.InterpretActiveChannelsFromMethod(runContext.ActiveChannelsDoc);
                // Stored before the null check, so a failed interpretation leaves ChannelInfos
                // null on the context.
                runContext.ChannelInfos = channelInfos;
                if (channelInfos == null)
                {
                    if (GetDriver != null)
                    {
                        GetDriver.DumpWithTime(
                            "Acquity detector device failed to get channels from method. Method content: {0} ",
                            runContext.ConvertedMethodXml);
                    }
                    return;
                }

                foreach (ChannelInfo info in channelInfos)
                {
                    // This needs TalrelorInstrumentType to be non-null, because StartsWith throws on
                    // a null argument.
                    if (info != null && !string.IsNullOrEmpty(info.ChannelId) && !string.IsNullOrEmpty(info.AcquityDisplayName) && info.ChannelId.StartsWith(m_Config.TalrelorInstrumentType,StringComparison.Ordinal))
                    {
                        //Find matched channel
                        foreach (KeyValuePair<IAcquityChannel, ChannelConfig> channelPair in m_3DChannels)
                        {
                            if (channelPair.Value != null && string.Compare(channelPair.Value.AcquityDisplayName,
                                info.AcquityDisplayName, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // Marking the info as handled records that this detector consumed
                                // the entry.
                                channelPair.Key.ActivateAndUpdateChannelId(info);
                                info.IsHandled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new list of the dictionary keys on each call, so callers iterate a snapshot.
        /// It returns null if the 3D channels were never set up.
        /// </summary>
        private List<IAcquityChannel> Get3DChannels
        {
            get
            {
                if (m_3DChannels == null)
                {
                    return null;
                }
                List<IAcquityChannel> keys = new List<IAcquityChannel>(m_3DChannels.Keys);
                return keys;
            }
        }

        /// <summary>
        /// Order is base channels, then 3D channels, then the spectrum writer.
        /// </summary>
        internal override void SendNoMoreDataToAllChannels()
        {
            base.SendNoMoreDataToAllChannels();

            List<IAcquityChannel> channel3Ds = Get3DChannels;
            if (channel3Ds != null)
            {
                foreach (IAcquityChannel channel3D in channel3Ds)
                {
                    if (channel3D != null)
                    {
                        channel3D.SendNoMoreData();
                    }
                }
            }
            if (m_SpectrumWriter != null)
            {
                m_SpectrumWriter.SendNoMoreData();
            }
        }

        /// <summary>
        /// Ends only the spectrum writer's data stream and leaves the base and 3D channels
        /// untouched.
        /// </summary>
        internal void SpectrumWriterFinish()
        {
            if (m_SpectrumWriter != null)
            {
                m_SpectrumWriter.SendNoMoreData();
            }
        }
    }
}
