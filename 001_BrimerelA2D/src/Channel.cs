/*
 * Presents one A2D input channel to the data system in one of two forms: an instrument channel
 * device with voltage range and data collection rate properties, or an ADC port handed to a
 * port-providing driver. Create builds the instrument form and CreatePort builds the port form,
 * and each does so only when the configured sharing mode matches. Connect binds the hardware
 * channel and pushes settings to it. OnDataAvailable then moves acquired buffers through optional
 * recording and calibration into the channel and/or port. Property, command and broadcast handlers
 * gather per-channel timings in ChannelPreflightCheckData during preflight, and drive the
 * hardware, LED and screens during execution.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using CmHelpers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.A2D.Properties;

namespace Brimerel.A2D
{
    /// <summary>
    /// This class encapsulates all the details of a DDK device representation of an A2D channel.
    /// </summary>
    internal class Channel:IDisposable
    {        
        /// <summary>
        /// This is a collection of legal data rate values in Hz (i.e. W H Z, data points per second). It is used 
        /// in a number of different places to determine legal values for driver standard properties, setting up the 
        /// UI and generally determining what is a legal value for this channel. All hardware regardless of the 
        /// specific features exposed by this driver / hardware adheres to these values as the lowest common denominator.
        /// </summary>
        private readonly double[] m_PortDataRates = new [] {1.0, 2.5, 5.0, 10.0, 25.0, 50.0, 100.0, 125.0, 250.0, 500.0, 1000.0};

        /// <summary>
        /// This property determines how often (in seconds) the data shown in the acquisition screens is updated.
        /// </summary>
        private readonly TimeSpan m_AcqScreenUpdatePeriod = new TimeSpan(0, 0, 0, 1, 0);
        /// <summary>
        /// Initial rate in Hz for the rate properties. UpdateChannelFromDataRate also uses it as
        /// the multiplier that turns a rate into the integer time step divisor.
        /// </summary>
        private const double Default_DataCollectionRate = 10.0;

        // Values of the channel's acquisition state property.
        private const int AcquisitionStateIdle = 0;
        /// <summary>
        /// ChannelIsAcquiring treats any state other than idle as acquiring. ForceNoMoreChannelData
        /// acts only when the state equals this exact value.
        /// </summary>
        private const int AcquisitionStateAcquisition = 2;

        /// <summary>
        /// Zero-based index, one less than the channel number given to the constructor. It selects
        /// this channel's configuration, preflight data and hardware channel.
        /// </summary>
        private readonly int m_ChannelIndex;
        private IDDK m_Ddk;
        private IDevice m_Owner;        
        private Configuration m_Configuration;
        /// <summary>
        /// Null while disconnected. A2DChannel, and so most hardware work in this class, returns
        /// early or does nothing until Connect sets it.
        /// </summary>
        private IA2DDevice m_A2D;
        private Screens m_Screens;

        /// <summary>
        /// Created only in Instrument sharing mode. A null value means this channel is either a
        /// port or disabled.
        /// </summary>
        private IChannel m_IChannel;
        /// <summary>
        /// Created only in Port sharing mode. OnDataAvailable feeds data here as well as, or
        /// instead of, the instrument channel.
        /// </summary>
        private IAdcPort_Provider m_AdcPort;
        /// <summary>
        /// Created stopped. The start and stop paths switch it between a one-second period and
        /// Timeout.Infinite.
        /// </summary>
        private readonly Timer m_AcqTimer;
        /// <summary>
        /// Whole seconds counted by the timer callback since the last acquisition start. Dividing
        /// by 60 gives the minutes shown as retention time.
        /// </summary>
        private double m_SecondsSinceAcqOn;
        /// <summary>
        /// Shared by record and replay modes. At most one file is open at a time, because every
        /// open first closes the previous one through CloseSimulationFile.
        /// </summary>
        private FileStream m_RecordReplayStream;
        private BinaryWriter m_Recorder;
        /// <summary>
        /// True between the port's acquisition-on and acquisition-off callbacks. It blocks rate
        /// changes and selects the port screens.
        /// </summary>
        private bool m_PortAcqRunning;
        /// <summary>
        /// Set by the Sample broadcast and cleared by StopCurrent. It decides whether an
        /// acquisition counts as manual, and which screen follows the end of an acquisition.
        /// </summary>
        private bool m_InSampleRun;

        /// <summary>
        /// The plain symbols live on the channel device. The legacy twins live on the owner device
        /// and exist for channel 1 only. Every hardware change updates both.
        /// </summary>
        private IIntProperty m_SymVoltageRange;
        private IIntProperty m_SymVoltageRangeLegacy;
        private IDoubleProperty m_SymDataRate;
        private IDoubleProperty m_SymDataRateLegacy;
        /// <summary>
        /// Re-entrancy guard for Step_OnSetProperty, so converting a step into a data rate cannot
        /// loop back into another step change.
        /// </summary>
        private bool m_SettingStepProperty;
        /// <summary>
        /// Preflight results for the sample currently running, stored by TransferPreflightToRun.
        /// Acquisition time, post-inject delay and the acquired point count are read from here.
        /// </summary>
        private ChannelPreflightCheckData m_TransferredPreflightData;        
        /// <summary>
        /// Set between sequence start and end, so that OnSampleStart can show the running sequence
        /// name and sample number.
        /// </summary>
        private ISequencePreflight m_SequencePreFlight;
        /// <summary>
        /// Screen refreshes from incoming data are throttled. An update happens only once the
        /// current time passes this value, and then the value moves one period ahead.
        /// </summary>
        private DateTime m_NextUpdateAcqScreenTime;
        /// <summary>
        /// Points still to be discarded before data is passed on. It is counted down across buffers
        /// and across calls to PreProcessAcquiredData.
        /// </summary>
        private int m_PostInjectDelayPoints;

        /// <summary>
        /// Collects one channel's preflight findings for one run. The property setters receive step
        /// times in minutes and audit ordering errors as soon as they arrive. ValidateMethod runs
        /// the remaining checks once the whole program has been seen.
        /// </summary>
        internal class ChannelPreflightCheckData
        {
            private readonly IDevice m_IDevice;
            /// <summary>
            /// Retention times in minutes of the data collection rate, acquisition-on and
            /// acquisition-off steps. Null means that step has not been seen.
            /// </summary>
            private double? m_TimeDataRate;
            private double? m_TimeAcqOn;
            private double? m_TimeAcqOff;
            /// <summary>
            /// Starts true and is cleared by any condition that shows the rate change and the
            /// acquisition start cannot collide. If it is still true at validation, a warning is
            /// audited.
            /// </summary>
            private bool m_DcrAcqOnRaceCondition;

            /// <summary>
            /// Incremented by PreProcessAcquiredData for each point passed on. OnAcquisitionOff
            /// aborts a non-manual run if this is still zero.
            /// </summary>
            internal int NumberAcquiredPoints { get; set; }

            /// <summary>
            /// Auditing an error here when acquisition-on or acquisition-off has already been
            /// recorded rejects a rate change that arrives after either step.
            /// </summary>
            internal double DataRateTime
            {
                set
                {
                    m_TimeDataRate = value;

                    if (m_TimeAcqOn.HasValue)
                    {
                        m_IDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_DCRAfterAcqOn);
                    }
                    else if (m_TimeAcqOff.HasValue)
                    {
                        m_IDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_DCRAfterAcqOff);
                    }
                }
            }

            /// <summary>
            /// A missing rate change is only a warning here, because ValidateMethod still checks
            /// it. An earlier acquisition-off is an error.
            /// </summary>
            internal double AcqOnTime
            {
                set
                {
                    m_TimeAcqOn = value;

                    if (!m_TimeDataRate.HasValue)
                    {
                        m_IDevice.AuditMessage(AuditLevel.Warning, Resources.Preflight_AcqOnBeforeDCR);
                    }

                    if (m_TimeAcqOff.HasValue)
                    {
                        m_IDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_AcqOnAfterAcqOff);
                    }
                }
            }

            /// <summary>
            /// Acquisition-off with no acquisition-on recorded is an error. Its time still feeds
            /// AcquisitionTime.
            /// </summary>
            internal double AcqOffTime
            {
                set
                {
                    m_TimeAcqOff = value;

                    if (!m_TimeAcqOn.HasValue)
                    {
                        m_IDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_AcqOffWithoutAcqOn);
                    }
                }
            }
            
            /// <summary>
            /// The voltage range may only be set at time zero or earlier and before acquisition-on.
            /// For example, a setting at 0.5 min gives the first error. The value itself is not
            /// stored.
            /// </summary>
            internal double VoltageRangeTime
            {
                set
                {
                    if (value > 0)
                    {
                        m_IDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_VRangeAfterInitial);
                    }

                    if (m_TimeAcqOn.HasValue)
                    {
                        m_IDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_VRangeAfterAcqOn);
                    }
                }
            }
            
            /// <summary>
            /// An inject-type broadcast that arrives after the rate change but before
            /// acquisition-on separates the two, so the race warning is cleared. Any other
            /// broadcast is ignored.
            /// </summary>
            internal Broadcast Broadcast
            {
                set
                {
                    switch (value)
                    {
                        case Broadcast.Inject:
                        case Broadcast.StartRun:
                        case Broadcast.ForceInject:
                            if (m_TimeDataRate.HasValue && !m_TimeAcqOn.HasValue)
                            {
                                m_DcrAcqOnRaceCondition = false;
                            }
                            break;
                    }
                }
            }
            
            /// <summary>
            /// The acquisition-on time is taken as the delay after injection before data is wanted,
            /// and it is 0 when there is no acquisition-on step.
            /// </summary>
            internal double PostInjectDelay
            {
                get { return m_TimeAcqOn ?? 0; }
            }

            /// <summary>
            /// Acquisition-off minus acquisition-on, with a missing time counted as 0. For example,
            /// on at 0.5 and off at 10 gives 9.5 min. On at 0.5 with no off step gives -0.5, which
            /// ValidateMethod reports.
            /// </summary>
            internal double AcquisitionTime
            {
                get
                {
                    double time = 0.0;
                    if (m_TimeAcqOff.HasValue)
                    {
                        time = m_TimeAcqOff.Value;
                    }

                    if (m_TimeAcqOn.HasValue)
                    {
                        time -= m_TimeAcqOn.Value;
                    }

                    return time;
                }
            }
            
            /// <summary>
            /// The channel counts as used by the run only if the program switches its acquisition
            /// on.
            /// </summary>
            internal bool IsInUse
            {
                get { return m_TimeAcqOn.HasValue; }
            }
            
            /// <summary>
            /// The race flag starts set, so the warning holds unless a condition in Broadcast or
            /// ValidateMethod clears it.
            /// </summary>
            internal ChannelPreflightCheckData(IDevice iDevice)
            {
                m_IDevice = iDevice;
                m_DcrAcqOnRaceCondition = true;
            }
            
            /// <summary>
            /// Runs once at the end of a non-manual ready check. It checks the signs of the
            /// collected times and then settles the rate-change race.
            /// </summary>
            internal void ValidateMethod()
            {
                if (m_TimeAcqOn.HasValue && m_TimeAcqOn.Value < 0)
                {
                    m_IDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_AcqOnBeforeInjection);
                }

                if (m_TimeAcqOff.HasValue && m_TimeAcqOff.Value < 0)
                {
                    m_IDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_AcqOffBeforeInjection);
                }

                if (PostInjectDelay < 0)
                {
                    m_IDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_NegativePostInj);
                }

                if (AcquisitionTime < 0)
                {
                    m_IDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_NegativeAcqTime);
                }

                // The race is cleared when no rate change exists, or when acquisition-on follows
                // it by at least 0.01 min. For example, a rate change at 0.00 and acquisition-on
                // at 0.00 with no inject in between still warns. Acquisition-on at 0.01 does not
                // warn.
                if (!m_TimeDataRate.HasValue)
                {
                    m_DcrAcqOnRaceCondition = false;
                }
                else if (m_TimeAcqOn.HasValue && (m_TimeAcqOn.Value - m_TimeDataRate.Value) >= 0.01)
                {
                    m_DcrAcqOnRaceCondition = false;
                }

                if (m_DcrAcqOnRaceCondition)
                {
                    m_IDevice.AuditMessage(AuditLevel.Warning, Resources.Preflight_DcrAcqOnRaceCondition);
                }
            }
        }

        /// <summary>
        /// Takes the one-based channel number. The timer's due time of Timeout.Infinite keeps it
        /// from firing until an acquisition starts.
        /// </summary>
        internal Channel(int channelNumber)
        {
            m_ChannelIndex = channelNumber - 1;
            m_AcqTimer = new Timer(OnAcqTimerCallback, null, Timeout.Infinite, 1000);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The recorder is closed before CloseSimulationFile. The timer is disposed, so no callback
        /// can change the seconds counter afterwards.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                if (m_Recorder != null)
                {
                    m_Recorder.Close();
                    m_Recorder = null;
                }

                if (m_AcqTimer != null)
                {
                    m_AcqTimer.Dispose();
                }

                CloseSimulationFile();
            }
        }

        /// <summary>
        /// Null unless the channel was created in Instrument mode.
        /// </summary>
        internal IDevice Device
        {
            get { return m_IChannel; }
        }
        
        internal long InstrumentId
        {
            get { return ChannelConfiguration.InstrumentId; }
        }

        internal int ChannelNumber
        {
            get { return m_ChannelIndex + 1; }
        }

        /// <summary>
        /// Indexed by the zero-based channel index, so channel 1 reads entry 0.
        /// </summary>
        private Configuration.ChannelConfiguration ChannelConfiguration
        {
            get { return m_Configuration.Channels[m_ChannelIndex]; }
        }

        private IA2DChannel A2DChannel
        {
            //Returns the appropriate A2D Channel reference from the A2DDevice. If the A2DDevice is null
            // no A2D Channel will be returned and null is passed back instead.
            get 
            {
                if (m_A2D != null)
                {
                    // Index 0 maps to the hardware's first channel. Every other index maps to the
                    // second channel.
                    return (m_ChannelIndex == 0) ? m_A2D.Channel1 : m_A2D.Channel2;
                }
                return null;
            }
        }

        /// <summary>
        /// Audit messages go to the channel device once it exists, and to the owner device
        /// otherwise.
        /// </summary>
        private IDevice AuditDevice
        {
            get
            {
                return (m_IChannel == null) ? m_Owner : m_IChannel;
            }
        }

        //Builds the simulation (record-replay) filename construct from the local-machine-path, user supplied name 
        // and the ".a2d" extension. The resulting constructed name can then be used as required.
        private string SimulationFilename
        {
            get
            {
                String chromeleonPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                String simulationName = ChannelConfiguration.DemoFile;
                simulationName += ".a2d";   //Extension appled to make it more obvious that these files are A2D related.                        
                
                // Without an assembly directory, the bare file name is used, which resolves
                // against the process's current directory.
                return (chromeleonPath != null) ? System.IO.Path.Combine(chromeleonPath, simulationName) : simulationName;
            }
        }

        /// <summary>
        /// True only with a connected A2D channel and transferred preflight data whose program
        /// switches acquisition on.
        /// </summary>
        public bool IsInUse
        {
            get { return A2DChannel != null && m_TransferredPreflightData != null && m_TransferredPreflightData.IsInUse; }
        }

        public FileStream ReplayStream
        {
            //Simulation-Replay functionality
            get
            {
                // Opened lazily, only in replay mode for a channel that is not disabled. If
                // opening fails, a warning is audited and null is returned, and the next call
                // tries again because the field is still null.
                if ((m_RecordReplayStream == null) && (m_Configuration.DemoMode == SimulationModes.Replay) && (ChannelConfiguration.AcquisitionMode != SharingModes.Disabled))
                {
                    //Older / existing files (if any) need to be closed out now.
                    CloseSimulationFile();

                    try
                    {
                        m_RecordReplayStream = new FileStream(SimulationFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
                    }
                    catch (Exception ex)
                    {
                        AuditDevice.AuditMessage(AuditLevel.Warning, String.Format(Resources.ErrorFormat_ExceptionOpenReplay, SimulationFilename, ex.Message));
                    }
                }
                return m_RecordReplayStream;
            }
        }

        /// <summary>
        /// Reads the signal value the channel device currently holds. Both a missing channel and an
        /// unset value give 0.0.
        /// </summary>
        private double CurrentSignalLevel
        {
            get
            {
                if (m_IChannel != null)
                {
                    var value = m_IChannel.SignalProperty as IDoubleProperty;

                    if (value != null)
                    {
                        if (value.Value != null)
                        {
                            return value.Value.Value;
                        }
                    }
                }

                return 0.0;
            }
        }

        /// <summary>
        /// Any acquisition state value other than idle counts as acquiring. A null state or a
        /// missing channel counts as not acquiring.
        /// </summary>
        internal bool ChannelIsAcquiring
        {
            get
            {
                if (m_IChannel != null)
                {
                    int? acquiring = m_IChannel.AcquisitionStateProperty.Value;
                    if (acquiring != null)
                    {
                        return (m_IChannel.AcquisitionStateProperty.Value.Value != AcquisitionStateIdle);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Both the configuration's support flag and a synchronisation mode other than None are
        /// needed. In that case OnDataAvailable holds back data until the channel reports
        /// acquiring.
        /// </summary>
        internal bool SynchronisedStartInProgress
        {
            get
            {
                return m_Configuration.SupportsSynchronisedStart
                    && ChannelConfiguration.SynchronisationMode != SynchronisationModes.None;
            }
        }

        /// <summary>
        /// Builds the instrument form of the channel. Instrument mode creates the channel device
        /// with its own properties. Channel 1 also gets legacy properties on the owner. In any
        /// other mode, only channel 1's legacy voltage range symbol is created.
        /// </summary>
        public void Create(IDDK ddk, IDevice owner, Configuration configuration, Screens screens)
        {
            m_Ddk = ddk;
            m_Owner = owner;
            m_Configuration = configuration;
            m_Screens = screens;

            var unitConversion = new UnitConversion();

            //Creates the type for the Data Collection Rate property.
            ITypeDouble stepType = ddk.CreateDouble(1.0, 1000, 1);
            stepType.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.CM_UNIT_T); 
            stepType.LegalValues = new [] {1.0, 2.5, 5.0, Default_DataCollectionRate, 25.0, 50.0, 100.0, 125.0, 250.0, 500.0, 1000.0};

            //Creates the type for the Voltage range property. Unit is independent, this type remains unchanged regardless.
            ITypeInt vRangeType = ddk.CreateInt(1, 10);
            vRangeType.LegalValues = new[] {1, 2, 5, 10};
            vRangeType.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.CM_UNIT_U); 

            //Creates the signal type in the units given by the configuration.
            double maxSignal = (1000 * ChannelConfiguration.VoltageRange) * ChannelConfiguration.ScaleFactor + ChannelConfiguration.Offset;
            // The signal limits follow the configured range in the user's units. For example, a 10
            // V range with scale 1 and offset 0 gives ±10000.
            double minSignal = (-1000 * ChannelConfiguration.VoltageRange) * ChannelConfiguration.ScaleFactor + ChannelConfiguration.Offset;

            // Values are later sent as integers in steps of 0.0001. A limit above 2^31 of those
            // steps would overflow, so the run aborts. For example, 10000 / 0.0001 = 1e8 passes,
            // while a scale factor of 300 gives 3e10 and aborts.
            ITypeDouble signalType = ddk.CreateDouble(minSignal, maxSignal, 2);
            signalType.Unit = ChannelConfiguration.Units;

            //check to ensure signal type max / min value can be applied to the minimum resolution (currently 0.1 μV).
            if (maxSignal / 0.0001 > Math.Pow(2, 31) || minSignal / 0.0001 < -Math.Pow(2, 31))
            {
                AuditDevice.AuditMessage(AuditLevel.Abort, String.Format(Resources.ErrorFormat_ChannelOverrange, m_ChannelIndex + 1, Math.Pow(2, 31)));
            }

            //IDevice for the A2D Module...all properties/commands will be over-arched by this device
            if (m_ChannelIndex == 0)
            {
                // The legacy voltage range symbol is created for channel 1 in every sharing mode,
                // including port and disabled. Its audit level of None keeps updates to it out of
                // the audit trail.
                m_SymVoltageRangeLegacy = CreateVoltageRangeProperty(owner, vRangeType, ChannelConfiguration.VoltageRange);
                m_SymVoltageRangeLegacy.AuditLevel = AuditLevel.None;
            }

            if (ChannelConfiguration.AcquisitionMode == SharingModes.Instrument)
            {
                if (m_ChannelIndex == 0)
                {
                    m_SymDataRateLegacy = CreateDataCollectionRateProperty(owner, stepType, Default_DataCollectionRate);
                    m_SymDataRateLegacy.AuditLevel = AuditLevel.None;
                }

                m_IChannel = CreateChannelDevice(owner, signalType);

                //attach properties to the Instrument
                m_SymVoltageRange = CreateVoltageRangeProperty(m_IChannel, vRangeType, ChannelConfiguration.VoltageRange);
                m_SymDataRate = CreateDataCollectionRateProperty(m_IChannel, stepType, Default_DataCollectionRate);

                // Step, time step and signal factor are set from the default rate right away. They
                // are set again from the real hardware rate in UpdateSymbols after Connect.
                UpdateChannelFromDataRate(Default_DataCollectionRate);

                // Update the DCR in the CI to ensure it is the correct initial value.
                m_Screens.UpdateAcquisitionRate(ChannelNumber, Default_DataCollectionRate);

                // Adds a property named Channel holding the one-based number, through
                // Utils.CreateUniqueProperty.
                Utils.CreateUniqueProperty(ddk, m_IChannel, "Channel", (uint)(m_ChannelIndex + 1));
            }
        }

        /// <summary>
        /// Builds the port form of the channel, only in Port sharing mode. This path does not set
        /// the owner device, so AuditDevice has no owner to fall back to here.
        /// </summary>
        public void CreatePort(IDDK ddk, IPortProvidingDriver provider, Configuration configuration, Screens screens)
        {
            m_Ddk = ddk;
            m_Configuration = configuration;
            m_Screens = screens;

            if (ChannelConfiguration.AcquisitionMode == SharingModes.Port)
            {
                //Generates the channel name
                string name = string.Format("{0}_ADC{1}", configuration.DeviceName,
                                                (m_ChannelIndex == 0)
                                                    ? string.Empty
                                                    : ChannelNumber.ToString(CultureInfo.InvariantCulture));

                // For example, the device name plus _ADC for channel 1, and plus _ADC2 for channel
                // 2.
                m_AdcPort = CreateAdcPort(name, provider);
            }
        }

        /// <summary>
        /// Binds the hardware and resets the sample and port flags. The configured voltage range is
        /// written to the channel before the symbols are refreshed, so the symbols show what the
        /// device accepted.
        /// </summary>
        public void Connect(IA2DDevice a2D)
        {
            m_A2D = a2D;
            m_InSampleRun = false;
            m_PortAcqRunning = false;

            if (A2DChannel != null)
            {
                A2DChannel.VoltageRangeV = ChannelConfiguration.VoltageRange;
                m_Screens.UpdateVoltageRange();

                if (m_AdcPort != null)
                {
                    // Initialise the port to a safe data rate until we get the DCR request.
                    A2DChannel.AcquisitionRateHz = 100.0;
                }
            }

            // Runs even when no hardware channel exists, and in that case it does nothing.
            UpdateSymbols();
        }

        /// <summary>
        /// The hardware reference is cleared last, because both checks before it read the A2D
        /// channel.
        /// </summary>
        public void Disconnect()
        {
            ForceNoMoreChannelData();
            QueryDisconnectAcquiring();
            m_A2D = null;
        }

        /// <summary>
        /// Updates existing local A2D channel-version symbols with current settings/values from A2D.
        /// </summary>
        public void UpdateSymbols()
        {
            //Ensures that the existing local channel symbols are updated with the real A2D settings
            if (A2DChannel != null)
            {
                //Read the values from the A2D...which may or may not have been modified from the presets previously.
                int vRange = A2DChannel.VoltageRangeV;
                // The rate is read back from the device rather than taken from configuration, so
                // the symbols and step values match what the hardware normalised it to.
                double dcr = A2DChannel.AcquisitionRateHz;

                //Update the legacy symbol...this updates the legacy value ONLY.
                if (m_SymVoltageRangeLegacy != null)
                {
                    m_SymVoltageRangeLegacy.Update(vRange);
                }
                if (m_SymDataRateLegacy != null)
                {
                    m_SymDataRateLegacy.Update(dcr);
                }

                //Update the standard symbol.
                if (m_SymVoltageRange != null)
                {
                    m_SymVoltageRange.Update(vRange);
                }

                if (m_SymDataRate != null)
                {
                    m_SymDataRate.Update(dcr);
                }

                // Keeps the channel's step and time step in line with the rate just read.
                UpdateChannelFromDataRate(dcr);
            }
        }

        /// <summary>
        /// Does nothing while the screen state is Idle. Otherwise the per-channel stop button
        /// always aborts. The general stop button aborts when the context is this channel or is
        /// negative.
        /// </summary>
        public void CheckForAbortResponse(int channelNumberContext, bool stopButtonPressed, bool stopChannelButtonPressed)
        {
            State channelState = (m_ChannelIndex == 0) ? m_Screens.AcquisitionState1 : m_Screens.AcquisitionState2;
            if (channelState != State.Idle)
            {
                // A negative channel number context applies to all channels.
                bool forThisChannel = (channelNumberContext < 0) || (channelNumberContext == ChannelNumber);

                // Has "Stop Data Acquisition" or "Stop Acquisition on Channelnumber" been pressed?
                if (stopChannelButtonPressed || (forThisChannel && stopButtonPressed))
                {
                    AuditDevice.AuditMessage(AuditLevel.Abort, Resources.Error_StopButtonPressed);
                }
            }
        }

        /// <summary>
        /// Only an instrument channel reacts. The wait screen and rapid LED blink need a connected
        /// channel used by the run. The demo start flag is set when an inject command is required
        /// in simulation.
        /// </summary>
        public void OnWaitInject()
        {
            if (m_IChannel != null)
            {
                if (A2DChannel != null)
                {
                    if (IsInUse)
                    {
                        //Change Screen message to "Wait for Injection" and change mode to indicate "wait for injection" 
                        m_Screens.UpdateAcquisitionState(ChannelNumber, State.WaitInject);
                        m_Screens.SetScreen((ChannelNumber == 1) ? Screen.State1 : Screen.State2);
                        A2DChannel.LedState = LedStates.RapidBlink;
                    }
                }

                // In simulation, the demo device's start state stands in for the external start
                // signal. OnInjectResponse and OnSampleStart clear it again.
                if (ChannelConfiguration.RequiresInjectCommand && m_Configuration.IsSimulationMode)
                {
                    var an2DemoDevice = m_A2D as IA2DDemoDevice;
                    if (an2DemoDevice != null)
                    {
                        an2DemoDevice.SetStartChannelState(m_ChannelIndex, true);
                    }
                }
            }
        }

        public void OnInjectResponse()
        {
            if (ChannelConfiguration.RequiresInjectCommand && m_Configuration.IsSimulationMode)
            {
                var an2DemoDevice = m_A2D as IA2DDemoDevice;
                if (an2DemoDevice != null)
                {
                    an2DemoDevice.SetStartChannelState(m_ChannelIndex, false);
                }
            }
        }

        /// <summary>
        /// A positive post-inject delay means data is not yet wanted, so the LED blinks slowly and
        /// the state shows waiting. The state screen is selected in either case.
        /// </summary>
        public void OnRetentionZeroCrossed()
        {
            if (A2DChannel != null)
            {
                if (IsInUse)
                {
                    if (m_TransferredPreflightData.PostInjectDelay > 0)
                    {
                        A2DChannel.LedState = LedStates.SlowBlink;
                        m_Screens.UpdateAcquisitionState(ChannelNumber, State.WaitSolvent);
                    }
                    m_Screens.SetScreen((ChannelNumber == 1) ? Screen.State1 : Screen.State2);
                }
            }
        }

        /// <summary>
        /// Stops the hardware and LED. It also tells the instrument channel that no more data will
        /// come, so it stops waiting for the rest of the run.
        /// </summary>
        public void OnAbortInjection()
        {
            if (A2DChannel != null)
            {
                A2DChannel.IsAcquiring = false;
                A2DChannel.LedState = LedStates.Off;
            }

            if (m_IChannel != null)
            {
                m_IChannel.NoMoreData();
            }
        }

        /// <summary>
        /// Pulls all buffers the hardware holds for this channel. Raw values are recorded, then
        /// calibrated, scaled and trimmed for the post-inject delay, and finally pushed to the
        /// channel device and/or port.
        /// </summary>
        public void OnDataAvailable()
        {
            //Protection if invalid A2D
            if (A2DChannel == null)
            {
                return;
            }

            // In synchronised start mode, no data is pushed through until the channel is acquiring.
            if (SynchronisedStartInProgress)
            {
                bool isRunning = ChannelIsAcquiring;

                // Early return if the channel is not acquiring yet.
                if (!isRunning)
                {
                    return;
                }
            }

            // The acquisition had started, so we can push the data to CI channel and/or port.
            IList<int[]> bufferList = A2DChannel.AcquiredPoints;

            // Recording must happen before PreProcessAcquiredData. That method can write
            // calibrated values straight into an incoming buffer, which would change the raw data
            // being recorded.
            if (m_Recorder != null)
            {
                //Add the newly acquired data to the recorder, if there was no data at all this loop does nothing.
                foreach (var localArray in bufferList)
                {
                    UpdateRecordedData(m_Recorder, localArray);
                }
            }

            // Pre process the buffers to account for calibration and Post Inject Delay.
            bufferList = PreProcessAcquiredData(bufferList);

            //Put whatever we received to the channel, if there was nothing, this loop has no cycle
            if (m_IChannel != null && bufferList.Count > 0)
            {
                foreach (int[] buffer in bufferList)
                {
                    m_IChannel.UpdateData(0, buffer);
                }

                // We still need to update the screens for the CI channel acquisition.
                UpdateScreensFromChannelData();
            }

            //Put what we received to the port, if there was nothing acquired, this loop has no cycle
            if (m_AdcPort != null && bufferList.Count > 0)
            {
                // Only the last point of the last non-empty buffer is kept for the screen. If
                // every buffer is empty, it stays 0.
                int lastDataValue = 0;
                foreach (int[] buffer in bufferList)
                {
                    m_AdcPort.PushData(buffer);

                    if (buffer.Length > 0)
                    {
                        lastDataValue = buffer[buffer.Length - 1];
                    }
                }

                UpdateScreensFromPortData(lastDataValue);
            }
        }

        /// <summary>
        /// At the end of a ready check, non-manual runs get their method timings validated. Then,
        /// for a channel or port, a program that disconnects is an error in a sample run, and also
        /// in a manual run while the port is acquiring.
        /// </summary>
        public void OnPreflightEnd(PreflightEventArgs args)
        {
            if (args.RunContext.IsReadyCheck)
            {
                if (!args.RunContext.IsManual)
                {
                    ChannelPreflightCheckData pfData = ChannelPfData(args.RunContext.CustomData);

                    if (pfData != null)
                    {
                        pfData.ValidateMethod();
                    }
                }

                // Only check for a disconnect if there is a channel or a port.
                if (m_IChannel != null || m_AdcPort != null)
                {
                    // See ContainsDisconnect for what counts: a Disconnect command, or Connected
                    // set to 0.
                    if (ContainsDisconnect(args.RunContext))
                    {
                        if (args.RunContext.IsSample)
                        {
                            AuditDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_Disconnect_Sample);
                        }

                        if (args.RunContext.IsManual && m_PortAcqRunning)
                        {
                            AuditDevice.AuditMessage(AuditLevel.Error, Resources.Preflight_Disconnect_AcqOn);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Only sample runs hand over their preflight data. A missing entry leaves the field null,
        /// so IsInUse is then false.
        /// </summary>
        public void TransferPreflightToRun(PreflightEventArgs args)
        {
            if (args.RunContext.IsSample)
            {
                m_TransferredPreflightData = ChannelPfData(args.RunContext.CustomData);

                if (IsInUse)
                {
                    // Update the value in the CI immediately instead of waiting for the first Timer event.
                    m_Screens.UpdateAcquisitionTime(ChannelNumber, m_TransferredPreflightData.AcquisitionTime);
                }
            }
        }

        /// <summary>
        /// Shows sequence and sample details when a sequence is active, resets the state to Idle
        /// and marks a sample as running. The demo start flag is cleared so that a new injection
        /// has to set it again.
        /// </summary>
        public void OnSampleStart()
        {
            if (m_SequencePreFlight != null && m_SequencePreFlight != null && m_SequencePreFlight.RunningSample !=  null)
            {
                m_Screens.UpdateInjectionInfo(
                    ChannelNumber,
                    SequenceNameFromUrl(m_SequencePreFlight.RunningSample.LocalUrl),
                    m_SequencePreFlight.RunningSample.Number);
            }

            m_Screens.UpdateAcquisitionState(ChannelNumber, State.Idle);

            m_InSampleRun = true;

            if (ChannelConfiguration.RequiresInjectCommand && m_Configuration.IsSimulationMode)
            {
                var an2DemoDevice = m_A2D as IA2DDemoDevice;
                if (an2DemoDevice != null)
                {
                    an2DemoDevice.SetStartChannelState(m_ChannelIndex, false);
                }
            }
        }

        public void OnSampleEnd()
        {
            m_InSampleRun = false;
        }

        /// <summary>
        /// Any clock stop returns the displayed state to Idle. Acquisition and timer are left
        /// unchanged.
        /// </summary>
        public void OnClockStop()
        {
            m_Screens.UpdateAcquisitionState(ChannelNumber, State.Idle);
        }

        //------------------------------------- PORT relevant callbacks -------------------------------------
        private void Port_OnPreflightAcquisitionOn(IPort port, IRunContext rc, RetentionTime time)
        {
            // Aborts a port acquisition-on step during preflight if no A2D is connected.
            if (m_A2D == null)
            {
                m_Ddk.AuditMessage(AuditLevel.Abort, string.Format(Resources.Preflight_PortAcqOn_NotConnected, m_AdcPort.DriverName, m_AdcPort.PortName));
            }
        }

        /// <summary>
        /// Rate changes are refused while the port is acquiring. Otherwise the rate is applied to
        /// the hardware, read back, and turned into a port time step.
        /// </summary>
        private void Port_OnSetDataCollectionRate(IPort port, double newDataRate)
        {
            if (m_PortAcqRunning)
            {
                m_Ddk.AuditMessage(AuditLevel.Error, string.Format(Resources.Error_SetDCRWhilePortAcq, m_AdcPort.DriverName, m_AdcPort.PortName));               
                return;
            }
            // Change the port baseline resolution every time we get a DCR request.
            if (A2DChannel!= null)
            {
                // The A2D may normalise the requested rate, so the value read back is the one used
                // from here on.
                A2DChannel.AcquisitionRateHz = newDataRate;
                newDataRate = A2DChannel.AcquisitionRateHz;

                // Each case passes a numerator and divisor whose ratio is 100/rate. For example,
                // 10 Hz gives 10/1, 250 Hz gives 2/5 = 0.4, and 1000 Hz gives 1/10. A rate that
                // matches no case leaves the port time step unchanged, but the screens still get
                // the new rate.
                switch (A2DChannel.AcquisitionRate)
                {
                    case AcquisitionRates.OneHz:
                    case AcquisitionRates.TenHz:
                    case AcquisitionRates.TwoPointFiveHz:
                    case AcquisitionRates.TwentyFiveHz:
                    case AcquisitionRates.FiveHz:
                    case AcquisitionRates.FiftyHz:
                        m_AdcPort.SetTimeStep((int) Math.Round(100.0/newDataRate), 1);
                        break;
                    case AcquisitionRates.OneHundredHz:
                        m_AdcPort.SetTimeStep(1, 1);
                        break;
                    case AcquisitionRates.TwoHundredAndFiftyHz:
                        m_AdcPort.SetTimeStep(2, 5);
                        break;
                    case AcquisitionRates.FiveHundredHz:
                        m_AdcPort.SetTimeStep(1, 5);
                        break;
                    case AcquisitionRates.OneThousandHz:
                        m_AdcPort.SetTimeStep(1, 10);
                        break;
                }

                m_Screens.UpdateAcquisitionRate(ChannelNumber, newDataRate);
            }
        }

        /// <summary>
        /// Ready and semantic checks for a port rate. A missing A2D is reported as an error, and
        /// the requested rate must be within 0.001 of an entry in m_PortDataRates.
        /// </summary>
        private void Port_OnPreflightSetDataCollectionRate(IPort port, IRunContext rc, RetentionTime time, double newDataRate)
        {
            if (m_A2D == null)
            {
                m_Ddk.AuditMessage(AuditLevel.Error, string.Format(Resources.Preflight_PortDCR_NotConnected, m_AdcPort.DriverName, m_AdcPort.PortName));
            }

            if (rc != null)
            {
                if (rc.IsReadyCheck || rc.IsSemanticCheck)
                {
                    bool legalDataRate = false;

                    // A tolerance is used instead of equality, so that 2.5 arriving as 2.4999…
                    // still matches.
                    foreach (double dataRate in m_PortDataRates)
                    {
                        var a = (double) dataRate;

                        if (Math.Abs(newDataRate - a) < 0.001)
                        {
                            legalDataRate = true;
                            break;
                        }
                    }

                    if (!legalDataRate)
                    {
                        AuditDevice.AuditMessage(AuditLevel.Error, string.Format(Brimerel.A2D.Properties.Resources.Preflight_InvalidDCRValue, newDataRate));
                    }
                }
            }
        }
        
        /// <summary>
        /// Translates a step change into a rate change. For example, a step of 0.4 becomes 2.5 Hz,
        /// which DataRate_OnSetProperty then applies and checks.
        /// </summary>
        private void Step_OnSetProperty(SetPropertyEventArgs args)
        {
            //Prevents the setting of the data-rate below from cascading into an infinite set loop.
            if (!m_SettingStepProperty)
            {
                // UpdateChannelFromDataRate updates the step again. Setting the guard first means
                // that update cannot start another translation.
                m_SettingStepProperty = true;

                var p1 = args as SetDoublePropertyEventArgs;

                // As the Step and Data Rate properties are in reciprocal units, this property is linked to the Data Rate.
                // When we get a request to change the Step, we need to derive the equivalent Data Rate.
                // Sanity and boundary checks are performed by the Data Rate property SetProperty callbacks.
                if (p1 != null)
                {
                    if (p1.NewValue != null)
                    {
                        // Convert the Step Requested to Data Rate and apply.
                        DataRate_OnSetProperty(new SetDoublePropertyEventArgs(m_SymDataRate, 1.0/p1.NewValue.Value, args.RunContext, args.RetentionTime));
                    }
                }
                // Cleared after the nested call returns. An exception inside it would leave the
                // guard set and block later step changes.
                m_SettingStepProperty = false;
            }
        }

        /// <summary>
        /// Handles both execution and preflight. Execution writes the rate to hardware and
        /// refreshes every symbol and screen. A non-manual ready check records the step's time.
        /// Ready and semantic checks also verify the value against the type's legal rates.
        /// </summary>
        private void DataRate_OnSetProperty(SetPropertyEventArgs args)
        {
            var p1 = args as SetDoublePropertyEventArgs;
            if (p1 != null)
            {
                if (p1.NewValue != null)
                {
                    // The A2D normalises the request, so the value read back drives the step,
                    // symbols and screen, and not the requested one.
                    if (args.RunContext.IsExecution && A2DChannel !=null)
                    {
                        //Sets to incoming (requested) Data Rate setting.
                        A2DChannel.AcquisitionRateHz = p1.NewValue.Value;
                        double dataRate = A2DChannel.AcquisitionRateHz;

                        UpdateChannelFromDataRate(dataRate);

                        //causes an update to the Ixxxxxx_LD950_Analog1.Data_Collection_Rate and Ixxxxxx_LD950_Analog1.Legacy.Data_Collection_Rate 
                        if (m_SymDataRateLegacy != null)
                        {
                            m_SymDataRateLegacy.Update(dataRate);
                        }

                        m_SymDataRate.Update(dataRate);
                        m_Screens.UpdateAcquisitionRate(ChannelNumber, dataRate);
                    }
                    else if ((args.RunContext.IsReadyCheck) && (!args.RunContext.IsManual))
                    {
                        // Recording the time lets ChannelPreflightCheckData flag a rate change
                        // placed after acquisition on or off.
                        ChannelPreflightCheckData pfData = ChannelPfData(args.RunContext.CustomData);
                        if (pfData != null)
                        {
                            pfData.DataRateTime = args.RetentionTime.Minutes;
                        }
                    }

                    // This check is separate from the branches above, so it runs for every ready
                    // or semantic check, including manual ones.
                    if (args.RunContext.IsReadyCheck || args.RunContext.IsSemanticCheck)
                    {
                        bool legalDataRate = false;

                        foreach (double dataRate in m_SymDataRate.DataType.LegalValues)
                        {
                            //The respective type has been set with given data-rates and the A2D normalises for what the device
                            // is capable of.
                            var a = (double) dataRate;

                            // Can never set the DCR to the exact value given. The CM framework adjusts the precision of the float value
                            // transparently. The code selected here has been shown to find correctly the matching element.
                            if (Math.Abs(p1.NewValue.Value - a) < 0.001)
                            {
                                legalDataRate = true;
                                break;
                            }
                        }

                        if (!legalDataRate)
                        {
                            string ErrorMsg = string.Format(Resources.Preflight_InvalidDCRValue, p1.NewValue.Value);
                            AuditDevice.AuditMessage(AuditLevel.Error, ErrorMsg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as DataRate_OnSetProperty. Legal values are matched exactly
        /// because they are integers.
        /// </summary>
        private void VoltageRange_OnSetProperty(SetPropertyEventArgs args)
        {
            var p1 = args as SetIntPropertyEventArgs;
            if (p1 != null)
            {
                if (p1.NewValue != null)
                {
                    if (args.RunContext.IsExecution && A2DChannel != null)
                    {
                        A2DChannel.VoltageRangeV = p1.NewValue.Value;
                        int volRange = A2DChannel.VoltageRangeV;

                        //causes an update to the Ixxxxxx_LD950_Analog1.Legacy.VoltageRange and Ixxxxxx_LD950_Analog1.VoltageRange 
                        if (m_SymVoltageRangeLegacy != null)
                        {
                            m_SymVoltageRangeLegacy.Update(volRange);
                        }
                        m_SymVoltageRange.Update(volRange);

                        // Update what's on the CI screens.
                        m_Screens.UpdateVoltageRange();
                    }
                    else if ((args.RunContext.IsReadyCheck) && (!args.RunContext.IsManual))
                    {
                        ChannelPreflightCheckData pfData = ChannelPfData(args.RunContext.CustomData);
                        if (pfData != null)
                        {
                            pfData.VoltageRangeTime = args.RetentionTime.Minutes;
                        }
                    }

                    // The accepted values are those of the type passed to
                    // CreateVoltageRangeProperty: 1, 2, 5 and 10.
                    if ((args.RunContext.IsReadyCheck) || (args.RunContext.IsSemanticCheck))
                    {
                        bool legalResolution = false;

                        foreach (int resolution in m_SymVoltageRange.DataType.LegalValues)
                        {
                            // Any unsupported resolution results in an error.
                            if (p1.NewValue.Value == resolution)
                            {
                                legalResolution = true;
                                break;
                            }
                        }

                        if (!legalResolution)
                        {
                            string errorMsg = string.Format(Resources.Preflight_InvalidVRangeValue, p1.NewValue.Value);
                            AuditDevice.AuditMessage(AuditLevel.Error, errorMsg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Execution with a connected channel starts acquisition. A non-manual ready check only
        /// records the time of the step for ordering checks.
        /// </summary>
        private void OnAcquisitionOn(CommandEventArgs args)
        {
            if (args.RunContext.IsExecution && A2DChannel != null)
            {
                A2DStartAcquisition(args.RunContext.IsManual);
            }
            else if ((args.RunContext.IsReadyCheck) && (!args.RunContext.IsManual))
            {
                ChannelPreflightCheckData pfData = ChannelPfData(args.RunContext.CustomData);
                if (pfData != null)
                {
                    pfData.AcqOnTime = args.RetentionTime.Minutes;
                }
            }
        }

        //------------------------------------- PORT relevant callbacks -------------------------------------
        private void Port_OnAcquisitionOn(IPort port)
        {
            // The port flag is set before the start so that A2DStartAcquisition shows the
            // port-acquiring state. With no A2D connected, the run aborts.
            if (A2DChannel != null)
            {
                // Acquisition is treated as manual when no sample is running.
                m_PortAcqRunning = true;
                A2DStartAcquisition(!m_InSampleRun);
            }
            else
            {
                m_Ddk.AuditMessage(AuditLevel.Abort, String.Format(Brimerel.A2D.Properties.Resources.Preflight_PortAcqOn_NotConnected, m_AdcPort.DriverName, m_AdcPort.PortName));
            }
        }

        /// <summary>
        /// Arms the hardware to start on its external start input. It relies on
        /// TransferPreflightToRun having stored this run's preflight data, and it does nothing when
        /// the acquisition time is not positive.
        /// </summary>
        private void SynchronisedStartAcquisition()
        {
            // When a synchronised start is awaited, the A2D is armed to start acquiring on its external start input.
            if (ChannelConfiguration.AwaitStartInput && m_Configuration.SupportsSynchronisedStart)
            {
                // If acq time is not set, don't bother...
                if (m_TransferredPreflightData.AcquisitionTime > 0)
                {
                    // The post-inject delay in points is minutes × 60 × rate, truncated. For
                    // example, 0.5 min at 10 Hz skips 300 points.
                    EnsureRecordingStreamIsOpen();

                    // Store the number of points to skip for the post inject delay.
                    m_PostInjectDelayPoints = (int)(m_TransferredPreflightData.PostInjectDelay * 60 * A2DChannel.AcquisitionRateHz);

                    // The mode must be set before IsAcquiring, so the hardware waits for the start
                    // input rather than starting at once.
                    A2DChannel.AcquisitionMode = AcquisitionModes.StartOnStartInput;
                    A2DChannel.IsAcquiring = true;
                }
            }
        }

        /// <summary>
        /// Starts acquisition at once, restarts the seconds counter and timer, and shows the
        /// monitoring or acquisition screens. A manual start shows the Monitor screen. A run shows
        /// the State screen.
        /// </summary>
        private void A2DStartAcquisition(bool isManual)
        {
            if (A2DChannel != null)
            {
                EnsureRecordingStreamIsOpen();
                A2DChannel.AcquisitionMode = AcquisitionModes.StartImmediately;
                A2DChannel.IsAcquiring = true;
                A2DChannel.LedState = LedStates.On;

                // The counter is reset before the timer restarts, so the first tick after one
                // second gives 1.
                m_SecondsSinceAcqOn = 0d;
                m_AcqTimer.Change(1000, 1000);

                if (isManual)
                {
                    m_Screens.UpdateRetentionTime(ChannelNumber, m_SecondsSinceAcqOn/60.0);
                    m_Screens.UpdateAcquisitionState(ChannelNumber, (m_PortAcqRunning) ? State.PortAcquiring : State.Monitoring);
                    m_Screens.SetScreen((ChannelNumber == 1) ? Screen.Monitor1 : Screen.Monitor2);
                }
                else
                {
                    m_Screens.UpdateRetentionTime(ChannelNumber, m_SecondsSinceAcqOn/60.0);
                    m_Screens.UpdateAcquisitionState(ChannelNumber, State.Acquiring);
                    //Change Screen message to "Acquisition"
                    m_Screens.SetScreen((ChannelNumber == 1) ? Screen.State1 : Screen.State2);
                }

                // The first screen refresh from incoming data comes one period after the start.
                m_NextUpdateAcqScreenTime = DateTime.Now.Add(m_AcqScreenUpdatePeriod);
            }
        }

        /// <summary>
        /// Preflight records the step time. Execution aborts a non-manual run whose channel is used
        /// but received no points. This handler does not stop the hardware, which
        /// A2DFinishAcquisition does from the data-finished event or from the port.
        /// </summary>
        private void OnAcquisitionOff(CommandEventArgs args)
        {
            if (args.RunContext != null)
            {
                if (args.RunContext.IsReadyCheck && !args.RunContext.IsManual)
                {
                    ChannelPreflightCheckData pfData = ChannelPfData(args.RunContext.CustomData);
                    if (pfData != null)
                    {
                        pfData.AcqOffTime = args.RetentionTime.Minutes;
                    }
                }
                else if (args.RunContext.IsExecution && m_TransferredPreflightData != null)
                {
                    if (m_TransferredPreflightData.IsInUse && m_TransferredPreflightData.NumberAcquiredPoints == 0 && !args.RunContext.IsManual)
                    {
                        AuditDevice.AuditMessage(AuditLevel.Abort, Brimerel.A2D.Properties.Resources.Error_ZeroPointsAcquired);
                    }

                    m_Screens.SetScreen((ChannelNumber == 1) ? Screen.State1 : Screen.State2);
                }
            }
        }

        //------------------------------------- PORT relevant callbacks -------------------------------------
        private void Port_OnAcquisitionOff(IPort port)
        {
            // The port flag is cleared only after finishing, so A2DFinishAcquisition still sees a
            // port acquisition and shows Idle instead of the home screen.
            A2DFinishAcquisition();
            m_PortAcqRunning = false;
        }

        /// <summary>
        /// Runs on a thread-pool thread once per second while the timer is active. The count
        /// therefore lags real time by up to one second.
        /// </summary>
        private void OnAcqTimerCallback(object unused)
        {
            m_SecondsSinceAcqOn++;
        }

        private void ChannelOnDataFinished(DataFinishedEventArgs args)
        {
            A2DFinishAcquisition();
        }

        /// <summary>
        /// Stops hardware and timer, resets the counter and closes any recording. The screen then
        /// depends on context: a sample run shows waiting for the next run, a port acquisition
        /// shows Idle, and anything else goes to the home screen.
        /// </summary>
        private void A2DFinishAcquisition()
        {            
            if (A2DChannel != null)
            {
                A2DChannel.IsAcquiring = false;
                A2DChannel.LedState = LedStates.Off;
            }

            // The due time of Timeout.Infinite stops the timer without disposing it, so a later
            // start can reuse it.
            m_AcqTimer.Change(Timeout.Infinite, 1000);
            m_SecondsSinceAcqOn = 0.0;
            CloseRecordingStream();

            if (m_InSampleRun)
            {
                m_Screens.UpdateAcquisitionState(ChannelNumber, State.WaitNext);
            }
            else if (m_PortAcqRunning)
            {
                // If we are just running the a2d via the port driver, we do not want to show Home screens.
                m_Screens.UpdateAcquisitionState(ChannelNumber, State.Idle);
            }
            else
            {
                m_Screens.SetScreen(Screen.Home1);
            }
        }

        /// <summary>
        /// Preflight broadcasts only feed the race-condition tracking in this channel's preflight
        /// data.
        /// </summary>
        private void ChannelOnPreflightBroadcast(BroadcastEventArgs args)
        {
            ChannelPreflightCheckData pfData = ChannelPfData(args.RunContext.CustomData);
            if (pfData != null)
            {
                pfData.Broadcast = args.Broadcast;
            }
        }

        /// <summary>
        /// Broadcasts are ignored while disconnected. The first group of cases is accepted with no
        /// action, and any broadcast not listed also falls through with no action.
        /// </summary>
        private void ChannelOnBroadcast(BroadcastEventArgs args)
        {
            if (m_A2D != null)
            {
                switch (args.Broadcast)
                {
                    case Broadcast.ReceiverMode:
                    case Broadcast.Inject:
                    case Broadcast.StartRun:
                    case Broadcast.ForceInject:
                    case Broadcast.OpenValve:
                    case Broadcast.LoadValveClosed:
                    case Broadcast.LoadValveOpen:
                    case Broadcast.InjValveClosed:
                    case Broadcast.InjValveOpened:
                        break;
                    case Broadcast.Sample:
                        OnSampleStart();
                        return;
                    case Broadcast.WaitInjectA2D:
                        // Wait-inject prepares the screens and demo start flag first, then arms
                        // the synchronised start if the configuration asks for it.
                        OnWaitInject();
                        SynchronisedStartAcquisition();
                        return;
                    case Broadcast.InjectionResponse:
                        OnInjectResponse();
                        return;
                    case Broadcast.RetentionZero:
                        OnRetentionZeroCrossed();
                        return;
                    case Broadcast.AbortRun:
                    case Broadcast.AbortInject:
                        OnAbortInjection();
                        return;
                    case Broadcast.ClockStop:
                        OnClockStop();
                        return;
                    case Broadcast.StopCurrent:
                        OnSampleEnd();
                        return;
                    case Broadcast.StopRun:
                    case Broadcast.Idle:
                        // Stopping the timer here does not reset the counter. Only the start and
                        // finish paths reset it.
                        m_AcqTimer.Change(Timeout.Infinite, 1000);
                        return;
                    case Broadcast.HomeReceiver:
                        // Restarts the timer from its current count, without resetting the
                        // seconds.
                        m_AcqTimer.Change(1000, 1000);
                        break;
                }
            }
        }

        /// <summary>
        /// Callback function that is connected to the event Device.OnBatchPreflightBegin.
        /// This batch starts when the user chooses Single Run from the Analysis menu.
        /// </summary>
        /// <param name="args"></param>
        private void ChannelOnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            // Request the "Preflight updates". This is required to obtain the dynamically updated current 
            // value of the sample and injection volume in the single run dialog.
            args.BatchPreflight.UpdatesWanted = true;
        }

        /// <summary>
        /// Also used for sequence changes, so the newest sequence always replaces the previous one.
        /// </summary>
        private void ChannelOnSequenceStart(SequencePreflightEventArgs args)
        {
            m_SequencePreFlight = args.SequencePreflight;
        }

        private void ChannelOnSequenceChange(SequencePreflightEventArgs oldSequenceArgs, SequencePreflightEventArgs newSequenceArgs)
        {
            ChannelOnSequenceStart(newSequenceArgs);
        }

        private void ChannelOnSequenceEnd(SequencePreflightEventArgs args)
        {
            m_SequencePreFlight = null;
        }

        /// <summary>
        /// Creates the instrument channel device and sets its fixed signal factor, step, maximum
        /// auto-step and averaging. It also wires the command, data-finished, broadcast and
        /// sequence events to this class.
        /// </summary>
        private IChannel CreateChannelDevice(IDevice owner, ITypeDouble channelType)
        {
            string name = string.Format("{0}_Analog{1}", owner.Name, (m_ChannelIndex == 0) ? string.Empty : ChannelNumber.ToString(CultureInfo.InvariantCulture));

            // An instrument id of 0 creates the channel without attaching it to an instrument. Any
            // other id attaches it to that instrument.
            IChannel channel = (ChannelConfiguration.InstrumentId == 0)
                                   ? m_Ddk.CreateChannel(name, Resources.Desc_AnalogChannel, channelType)
                                   : m_Ddk.CreateChannelOnInstrument(name, Resources.Desc_AnalogChannel, channelType, ChannelConfiguration.InstrumentId);
            channel.SetOwner(owner);
            channel.NeedsIntegration = ChannelConfiguration.IntegrateData;
            channel.SignalFactorProperty.AuditLevel = AuditLevel.None;
            // Set to 1.0 here and replaced by 0.0001 from UpdateChannelFromDataRate once the
            // hardware is connected.
            channel.SignalFactorProperty.Update(1.0);

            // We are going to update stepping dynamically upon DCR commands.
            channel.StepProperty.AuditLevel = AuditLevel.None;

            // Step is set to something the A2D can never set manually.
            const double notClickableStep = 0.1;

            // This ensures that we will not mess the DCR for whatever consumer uses the Step property.
            channel.StepProperty.Update(notClickableStep);
            // The same handler serves both execution and preflight. DataRate_OnSetProperty tells
            // them apart through the run context.
            channel.StepProperty.OnSetProperty += Step_OnSetProperty;
            channel.StepProperty.OnPreflightSetProperty += Step_OnSetProperty;

            // Maximum auto-step and averaging are fixed here and hidden from the audit trail.
            var maxAutoStep = 5.1;
            channel.MaxAutoStepProperty.AuditLevel = AuditLevel.None;
            channel.MaxAutoStepProperty.Update(maxAutoStep);

            // No baseline averaging.
            var averageing = 1;
            channel.AverageProperty.AuditLevel = AuditLevel.None;
            channel.AverageProperty.Update(averageing);


            // Command handlers are shared between execution and preflight in the same way as the
            // property handlers.
            channel.AcquisitionOnCommand.OnCommand += OnAcquisitionOn;
            channel.AcquisitionOnCommand.OnPreflightCommand += OnAcquisitionOn;
            channel.AcquisitionOffCommand.OnCommand += OnAcquisitionOff;
            channel.AcquisitionOffCommand.OnPreflightCommand += OnAcquisitionOff;

            channel.OnDataFinished += ChannelOnDataFinished;

            channel.OnBroadcast += ChannelOnBroadcast;
            channel.OnSequenceStart += ChannelOnSequenceStart;
            channel.OnSequenceEnd += ChannelOnSequenceEnd;
            channel.OnSequenceChange += ChannelOnSequenceChange;
            channel.OnPreflightBroadcast += ChannelOnPreflightBroadcast;

            // This has been added in order to make BatchPreflight.UpdatesWanted available.
            channel.OnBatchPreflightBegin += ChannelOnBatchPreflightBegin;

            return channel;
        }

        private IAdcPort_Provider CreateAdcPort(string name, IPortProvidingDriver provider)
        {
            // The port gets the same fixed rate list that its preflight check uses, with 1000
            // passed alongside it.
            IAdcPort_Provider port = m_Ddk.CreateAdcPort(provider, name, 1000, m_PortDataRates);

            port.OnAcquisitionOn += Port_OnAcquisitionOn;
            port.OnAcquisitionOff += Port_OnAcquisitionOff;

            port.OnPreflightAcquisitionOn += Port_OnPreflightAcquisitionOn;
            port.OnSetDataCollectionRate += Port_OnSetDataCollectionRate;
            port.OnPreflightSetDataCollectionRate += Port_OnPreflightSetDataCollectionRate;

            return port;
        }

        /// <summary>
        /// One handler serves both execution and preflight. The initial value is written with
        /// Update.
        /// </summary>
        private IIntProperty CreateVoltageRangeProperty(IDevice device, ITypeInt type, int value)
        {
            IIntProperty symbol = device.CreateProperty("VoltageRange", Resources.Desc_VoltageRange, type);

            symbol.OnSetProperty += VoltageRange_OnSetProperty;
            symbol.OnPreflightSetProperty += VoltageRange_OnSetProperty;
            // Update sets the value without raising OnSetProperty, so creating the symbol does not
            // touch the hardware.
            symbol.Update(value);

            return symbol;
        }

        /// <summary>
        /// Same construction as the voltage range symbol, for the data collection rate.
        /// </summary>
        private IDoubleProperty CreateDataCollectionRateProperty(IDevice device, ITypeDouble type, double value)
        {
            IDoubleProperty symbol = device.CreateProperty("Data_Collection_Rate", Resources.Desc_DataCollectionRate, type);

            symbol.OnSetProperty += DataRate_OnSetProperty;
            symbol.OnPreflightSetProperty += DataRate_OnSetProperty;
            symbol.Update(value);

            return symbol;
        }

        /// <summary>
        /// When the hardware goes away during acquisition, the channel is told no more data will
        /// come, so it does not wait for buffered points.
        /// </summary>
        private void ForceNoMoreChannelData()
        {
            if (m_IChannel != null)
            {
                int? acquiring = m_IChannel.AcquisitionStateProperty.Value;

                if (acquiring != null)
                {
                    if (m_IChannel.AcquisitionStateProperty.Value.Value == AcquisitionStateAcquisition)
                    {
                        // Terminate still buffered data - the amplifier won't come back anywhere soon.
                        m_IChannel.NoMoreData();
                    }
                }
            }
        }

        /// <summary>
        /// Audits errors for a disconnect that would cut off acquisition: a running port
        /// acquisition, this channel acquiring, or the other channel acquiring for a different
        /// instrument.
        /// </summary>
        private void QueryDisconnectAcquiring()
        {
            if (A2DChannel != null)
            {
                if (m_AdcPort != null)
                {
                    if (m_PortAcqRunning)
                    {
                        string warning = string.Format(Brimerel.A2D.Properties.Resources.Error_DisconnectWhilePortAcq, m_AdcPort.DriverName, m_AdcPort.PortName);
                        m_Ddk.AuditMessage(AuditLevel.Error, warning); 
                    }
                }

                if (m_IChannel != null)
                {
                    // Check if this channel is acquiring.
                    if (A2DChannel.IsAcquiring)
                    {
                        string warning = string.Format(Resources.Error_DisconnectWhileAcq);
                        AuditDevice.AuditMessage(AuditLevel.Error, warning);
                    }
                    else
                    {
                        // Check if the *other* channel is acquiring ?
                        IA2DChannel otherA2DChannel = (m_ChannelIndex == 0) ? m_A2D.Channel2 : m_A2D.Channel1;
                        bool otherChannelAcquiring = (otherA2DChannel == null) ? false : otherA2DChannel.IsAcquiring;

                        if (otherChannelAcquiring)
                        {
                            // A shared instrument id means the same instrument owns both channels,
                            // and no separate warning is raised.
                            Configuration.ChannelConfiguration otherChannelConfig = (m_ChannelIndex == 0) ? m_Configuration.Channel2 : m_Configuration.Channel1;
                            if (otherChannelConfig != null)
                            {
                                // Warn if the other channel belongs to a different instrument.
                                if (ChannelConfiguration.InstrumentId != otherChannelConfig.InstrumentId)
                                {
                                    String instrumentName = m_Ddk.GetInstrumentName((InstrumentID)otherChannelConfig.InstrumentId);
                                    string warning = String.Format(Resources.Error_DisconnectWhileOtherAcq, instrumentName);
                                    AuditDevice.AuditMessage(AuditLevel.Error, warning);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Derives the channel's step and time step from the rate, and sets the signal factor that
        /// turns the integer data back into signal units.
        /// </summary>
        private void UpdateChannelFromDataRate(double acqRate)
        {
            if (A2DChannel != null)
            {
                if (m_IChannel != null)
                {
                    // Updates the channel step and time step according to the data rate.
                    m_IChannel.StepProperty.Update(1.0 / acqRate);
                    // For example, 2.5 Hz gives a step of 0.4 and a divisor of 25, with a factor
                    // of 1000. Every rate in the legal list gives a whole number, so the int cast
                    // loses nothing for those values.
                    m_IChannel.TimeStepDivisorProperty.Update((int)(acqRate * Default_DataCollectionRate));
                    m_IChannel.TimeStepFactorProperty.Update(1000);

                    // 0.0001 matches the division by 0.0001 in PreProcessAcquiredData. A stored
                    // 15000 reads back as 1.5.
                    m_IChannel.SignalFactorProperty.Update(0.0001);
                }

                if (m_AdcPort != null)
                {
                    m_AdcPort.SetStandardSignalFactor(0.0001);
                }
            }
        }

        /// <summary>
        /// Refreshes at most once per period from the channel's current signal. Retention time is
        /// shown only during a sample run and only while it is within the planned acquisition time.
        /// </summary>
        private void UpdateScreensFromChannelData()
        {
            //Checks the time for the next acquisition screen update.
            if (DateTime.Now > m_NextUpdateAcqScreenTime)
            {
                //Reads the current signal level from the channel and updates the Screens class accordingly.
                m_Screens.UpdateAcquisitionSignal(ChannelNumber, CurrentSignalLevel);
                if (m_InSampleRun && m_TransferredPreflightData != null && (m_SecondsSinceAcqOn / 60.0) <= m_TransferredPreflightData.AcquisitionTime)
                {
                    m_Screens.UpdateRetentionTime(ChannelNumber, m_SecondsSinceAcqOn / 60.0);
                }

                //Resets time for next acquisition screen update.
                m_NextUpdateAcqScreenTime = DateTime.Now.Add(m_AcqScreenUpdatePeriod);
            }
        }

        private void UpdateScreensFromPortData(int lastDataValue)
        {
            if (A2DChannel != null)
            {
                //Checks the time for the next acquisition screen update.
                if (DateTime.Now > m_NextUpdateAcqScreenTime)
                {
                    // Scale the last data value by the standard signal factor.
                    double displayedSignalLevel = lastDataValue * 0.0001;
                    // Port data has no signal property to read, so the last raw integer is scaled
                    // by the same 0.0001 factor. For example, 15000 becomes 1.5.
                    m_Screens.UpdateAcquisitionSignal(ChannelNumber, displayedSignalLevel);
                    if (m_InSampleRun)
                    {
                        m_Screens.UpdateRetentionTime(ChannelNumber, m_SecondsSinceAcqOn / 60.0);
                    }

                    //Resets time for next acquisition screen update.
                    m_NextUpdateAcqScreenTime = DateTime.Now.Add(m_AcqScreenUpdatePeriod);
                }
            }
        }

        /// <summary>
        /// Appends each raw integer to the recording. A failing write audits a warning for that
        /// value, and the loop carries on with the rest.
        /// </summary>
        private void UpdateRecordedData(BinaryWriter writer, int[] buffer)
        {
            if (writer != null)
            {                
                //Writes data acquired into simulation file for playback analysis later
                for (int i = 0; i < buffer.Length; i++)
                {
                    try
                    {
                        writer.Write(buffer[i]);
                    }
                    catch (IOException ex)
                    {
                        AuditDevice.AuditMessage(AuditLevel.Warning, String.Format(Resources.ErrorFormat_ExceptionRecording, ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Only record mode with a connected channel opens a file. FileMode.Create replaces an
        /// existing file of the same name. A failure leaves the recorder null and audits a warning.
        /// </summary>
        private void OpenRecordingStream()
        {
            if (m_Configuration.DemoMode == SimulationModes.Record && A2DChannel != null)
            {
                CloseSimulationFile();

                try
                {
                    m_RecordReplayStream = new FileStream(SimulationFilename, FileMode.Create);
                    // A2DDemoDevice.CreateRecorder builds the writer used for the recording from
                    // the new stream and the channel.
                    m_Recorder = A2DDemoDevice.CreateRecorder(m_RecordReplayStream, A2DChannel);
                }
                catch (Exception ex)
                {
                    AuditDevice.AuditMessage(AuditLevel.Warning, String.Format(Resources.ErrorFormat_ExceptionOpenRecord, SimulationFilename, ex.Message));
                }
            }
        }

        /// <summary>
        /// Closes the writer before the stream it writes to. Outside record mode it does nothing.
        /// </summary>
        private void CloseRecordingStream()
        {
            if (m_Configuration.DemoMode == SimulationModes.Record && m_Recorder != null)
            {
                m_Recorder.Close();
                m_Recorder = null;
                CloseSimulationFile();
            }
        }

        /// <summary>
        /// Called by both start paths. An open recording carries on rather than being replaced.
        /// </summary>
        private void EnsureRecordingStreamIsOpen()
        {
            if (m_Recorder == null)
            {
                OpenRecordingStream();
            }
        }

        /// <summary>
        /// Scans the run's program steps for a disconnect. The scan stops at the first Disconnect
        /// command, or at the first assignment of 0 to a property named Connected.
        /// </summary>
        private bool ContainsDisconnect(IRunContext runContext)
        {
            var containesDisconnect = false;

            // Check if the program steps contain a disconnect command.
            foreach (IStep step in runContext.ProgramSteps)
            {
                if (step is ICommandStep)
                {
                    ICommandStep commandStep = step as ICommandStep;
                    if (commandStep.Command.Name == "Disconnect")
                    {
                        containesDisconnect = true;
                        break;
                    }
                }
                else if (step is IPropertyAssignmentStep)
                {
                    IPropertyAssignmentStep propertyAssignmentStep = step as IPropertyAssignmentStep;
                    if (propertyAssignmentStep.Property.Name == "Connected")
                    {
                        var value = propertyAssignmentStep.Value as IIntPropertyValue;

                        if (value != null)
                        {
                            if (value.Value != null)
                            {
                                if (value.Value.Value == 0)
                                {
                                    containesDisconnect = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return containesDisconnect;
        }

        /// <summary>
        /// Shared by the record and replay paths.
        /// </summary>
        private void CloseSimulationFile()
        {
            if (m_RecordReplayStream != null)
            {
                m_RecordReplayStream.Close();
                m_RecordReplayStream.Dispose();
                m_RecordReplayStream = null;
            }
        }

        /// <summary>
        /// Access to per channel Custom data. The Device class offers a combined object,
        /// incl. data for both channels.
        /// </summary>
        /// <param name="customData">>Custom data reference from DDK run context (can be null)</param>
        /// <returns></returns>
        private ChannelPreflightCheckData ChannelPfData(object customData)
        {
            // Custom data is not preflight data for every event, so anything else gives null and
            // callers skip their checks.
            var combinedPfData = customData as Device.PreflightCheckData;

            // Could happen if some random broadcast other than preflight has happend.
            if (combinedPfData != null)
            {
                // The combined data holds one entry per channel, indexed by the zero-based channel
                // index.
                return combinedPfData.ChannelData[m_ChannelIndex];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the file name and removes the path and extension if present
        /// </summary>
        /// <param name="url">Full path</param>
        /// <returns>Just the sequence name</returns>
        private static string SequenceNameFromUrl(string url)
        {
            // For example, ".../Folder/Run1.seq/12" gives "Run1". The match on .seq ignores case,
            // and the name starts after the last slash before it.
            int seqStartIndex = url.LastIndexOf(".seq", StringComparison.InvariantCultureIgnoreCase);
            int nameStartIndex =
                url.LastIndexOf("/", seqStartIndex, StringComparison.InvariantCultureIgnoreCase) + 1;

            return url.Substring(nameStartIndex, seqStartIndex - nameStartIndex);
        }

        /// <summary>
        /// Turns raw buffers into integers in 0.0001 steps, after calibration, scale and offset.
        /// Points still inside the post-inject delay are dropped. Each buffer with any remaining
        /// points gives one array, and those points are added to the run's acquired count.
        /// </summary>
        private List<int[]> PreProcessAcquiredData(IList<int[]> bufferList)
        {
            // Channel / port accept micro volts.
            var preprocessedList = new List<int[]>(bufferList.Count);

            // Data array of consecutive points from the same buffer.
            int[] dataArray = null;

            // Offset of the first point after the post inject delay within the buffer.
            int arrayOffset = 0;
            try
            {
                // The delay countdown carries over between buffers and calls. A buffer consumed
                // entirely by the delay produces no array.
                for (int chunkCount = 0; chunkCount < bufferList.Count; chunkCount++)
                {
                    int[] localArray = bufferList[chunkCount];
                    // Skip missing buffers
                    if (localArray != null)
                    {
                        for (int sampleIndex = 0; sampleIndex < localArray.Length; sampleIndex++)
                        {
                            // Skip the points that fall into the post inject delay.
                            if (m_PostInjectDelayPoints > 0)
                            {
                                // For example, with 3 delay points left and a 10-point buffer,
                                // indexes 0 to 2 are dropped here.
                                m_PostInjectDelayPoints--;
                            }
                            else
                            {
                                // Start the data array at the first point after the delay.
                                if (dataArray == null)
                                {
                                    // A buffer used from its first point is reused as the output,
                                    // so its raw values are overwritten with processed ones.
                                    if (sampleIndex == 0)
                                    {
                                        arrayOffset = 0;
                                        dataArray = localArray;
                                    }
                                    else
                                    {
                                        // Continuing the example, the offset is 3 and a new
                                        // 7-point array holds indexes 3 to 9.
                                        arrayOffset = sampleIndex;
                                        dataArray = new int[localArray.Length - arrayOffset];
                                    }
                                }

                                // Apply calibration, scale factor and offset.
                                double microVolts = A2DChannel.CalibrateAcquiredPoint(localArray[sampleIndex]) * ChannelConfiguration.ScaleFactor + ChannelConfiguration.Offset;

                                // Calibrated value × scale + offset, expressed in units of 0.0001
                                // and truncated toward zero.
                                dataArray[sampleIndex - arrayOffset] = (int)(microVolts / 0.0001);
                            }
                        }
                    }

                    // The data array for this buffer is complete.
                    if (dataArray != null)
                    {
                        // Only points actually passed on are counted, so a run that never gets
                        // past the delay still reports zero points.
                        if (m_TransferredPreflightData != null)
                        {
                            m_TransferredPreflightData.NumberAcquiredPoints += dataArray.Length;
                        }

                        preprocessedList.Add(dataArray);
                        dataArray = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends processing with a warning. Buffers finished before it are
                // still returned.
                AuditDevice.AuditMessage(AuditLevel.Warning, string.Format("PreProcessAcquiredData() Exception: {0}", ex.Message));
            }

            return preprocessedList;
        }
    }
}
