/*
 * Simulates a two-channel A2D device in software. Each channel emits one block of averaged points
 * per second, taken either from a shared sine table or from a replay file whose header supplies
 * its calibration. Subscribing to OnDataAvailable or OnStatusChange lazily starts four threads
 * that share wait handles: two channel threads queue blocks and set the data event, a status
 * thread rebuilds the status block and steps LED blinking, and an event thread turns those signals
 * into handler calls. Relay, button and screen values live in a working record that is copied into
 * each new block. Dispose signals termination, joins the threads and closes the handles.
 */
namespace Brimerel.A2D
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    using Brimerel.A2D.Properties;

    /// <summary>
    /// Implements the device interfaces with fixed identity values: the simulation resource string
    /// for path and firmware, and version 0. Calibration writes and all journal access throw
    /// NotImplementedException. Its two channels are A2DDemoChannel instances that share this
    /// device's data and terminate events.
    /// </summary>
    public class A2DDemoDevice : IA2DDevice, IA2DDeviceBase, IA2DDemoDevice, IDisposable
    {
        #region Private Constants

        private const int DS_COMM_A2D_BLOCK_SIZE = 1024;
        /// <summary>
        /// Used as the bunch size for the 50 Hz rate: 1000 samples per packet divided by 20 gives
        /// 50 points per block.
        /// </summary>
        private const int DS_COMM_A2D_MAX_BLOCK_COUNT = 20;

        #endregion

        private readonly List<string> m_ListErrorLogs = new List<string>();

        #region Private Fields

        private string m_SerialNumber;
        private string m_LastScreen;
        /// <summary>
        /// Working record that the relay and button setters write directly; UpdateStatusBlock reads
        /// it through the private Relays, Inputs and Buttons properties on each status pass.
        /// </summary>
        private StatusMonitorBlock m_LastStatus;
        /// <summary>
        /// Taken by both the Status getter and UpdateStatusBlock, so a reader gets either the
        /// previous block or the new one.
        /// </summary>
        private readonly object m_StatusBlockSync = new object();

        /// <summary>
        /// Most recent snapshot handed to status handlers; UpdateStatusBlock replaces it with a new
        /// block rather than editing it.
        /// </summary>
        private StatusMonitorBlock m_StatusBlock;
        /// <summary>
        /// Shared by both channels and this device: either channel sets it after queuing a block.
        /// Because it auto-resets, several sets before the event thread wakes collapse into one
        /// handler call.
        /// </summary>
        private readonly AutoResetEvent m_DataAvailableEvent = new AutoResetEvent(false);
        private readonly AutoResetEvent m_StatusChangedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set by SetStartChannelState to wake the status thread at once instead of after its
        /// one-second timeout.
        /// </summary>
        private readonly AutoResetEvent m_ForcedStatusChangeEvent = new AutoResetEvent(false);
        /// <summary>
        /// Manual-reset, so once Dispose sets it, it stays signalled for all four threads,
        /// including the channel threads that received it in their constructors.
        /// </summary>
        private readonly ManualResetEvent m_TerminateEvent = new ManualResetEvent(false);
        private Thread m_EventThread;
        private Thread m_AnalogueThread1;
        private Thread m_AnalogueThread2;
        private Thread m_StatusThread;

        private readonly object m_EventhandlerSync = new object();
        private event StatusEventHandler m_StatusChangedEventHandler;
        private event DataEventHandler m_DataAvailableEventHandler;
        private IA2DChannel m_Channel1;
        private IA2DChannel m_Channel2;

        /// <summary>
        /// Source of all calibration values. The field initialiser creates it before the
        /// constructor body builds the channels, whose calibration calculation reads it.
        /// </summary>
        internal DemoCalibrationData CalibrationData = new DemoCalibrationData();

        #endregion

        #region Constructor

        /// <summary>
        /// A replay file makes that channel play back recorded points instead of the sine table;
        /// null for either file keeps generated data for that channel.
        /// </summary>
        public A2DDemoDevice(string serialNumber, FileStream replayFile1 = null, FileStream replayFile2 = null)
        {
            this.m_SerialNumber = serialNumber;
            // The index chooses which calibration pages the channel reads (0 reads pages 1–3, 1
            // reads pages 4–6) and which page a replay header overwrites.
            this.m_Channel1 = new A2DDemoChannel(this, 0, this.m_DataAvailableEvent, this.m_TerminateEvent, replayFile1);
            this.m_Channel2 = new A2DDemoChannel(this, 1, this.m_DataAvailableEvent, this.m_TerminateEvent, replayFile2);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        #endregion

        #region Private Properties

        #region Interface Properties

        public string DevicePath
        {
            get
            {
                return Resources.Simulation;
            }
        }

        public string SerialNumber
        {
            get
            {
                return this.m_SerialNumber;
            }
        }

        /// <summary>
        /// Combines the two channel LED flags into one colour: channel 1 alone gives green, channel
        /// 2 alone red, both amber, and neither off. The flags follow each channel's blink timing,
        /// so the colour changes whenever CheckLED toggles them.
        /// </summary>
        public LedColours LED
        {
            get
            {
                if (this.Channel1.LED && !this.Channel2.LED)
                {
                    return LedColours.Green;
                }
                else if (!this.Channel1.LED && this.Channel2.LED)
                {
                    return LedColours.Red;
                }
                else if (this.Channel1.LED && this.Channel2.LED)
                {
                    return LedColours.Amber;
                }
                else
                {
                    return LedColours.Off;
                }
            }
        }

        /// <summary>
        /// Relay setters only change the working record. The new value reaches m_StatusBlock and
        /// status handlers on the next status-thread pass, up to about a second later.
        /// </summary>
        public bool Relay1
        {
            get
            {
                return this.m_LastStatus.Relay1;
            }

            set
            {
                this.m_LastStatus.Relay1 = value;
            }
        }

        public bool Relay2
        {
            get
            {
                return this.m_LastStatus.Relay2;
            }

            set
            {
                this.m_LastStatus.Relay2 = value;
            }
        }

        public bool Relay3
        {
            get
            {
                return this.m_LastStatus.Relay3;
            }

            set
            {
                this.m_LastStatus.Relay3 = value;
            }
        }

        public bool Relay4
        {
            get
            {
                return this.m_LastStatus.Relay4;
            }

            set
            {
                this.m_LastStatus.Relay4 = value;
            }
        }

        public bool Relay5
        {
            get
            {
                return this.m_LastStatus.Relay5;
            }

            set
            {
                this.m_LastStatus.Relay5 = value;
            }
        }

        public bool Relay6
        {
            get
            {
                return this.m_LastStatus.Relay6;
            }

            set
            {
                this.m_LastStatus.Relay6 = value;
            }
        }

        public bool Relay7
        {
            get
            {
                return this.m_LastStatus.Relay7;
            }

            set
            {
                this.m_LastStatus.Relay7 = value;
            }
        }

        public bool Relay8
        {
            get
            {
                return this.m_LastStatus.Relay8;
            }

            set
            {
                this.m_LastStatus.Relay8 = value;
            }
        }

        /// <summary>
        /// Packed form of the relay flags, read by UpdateStatusBlock when it builds each status
        /// block.
        /// </summary>
        private int Relays
        {
            get
            {
                return this.m_LastStatus.Relays;
            }

            set
            {
                this.m_LastStatus.Relays = value;
            }
        }

        public bool Input1
        {
            get
            {
                return this.m_LastStatus.Input1;
            }
        }

        public bool Input2
        {
            get
            {
                return this.m_LastStatus.Input2;
            }
        }

        public bool Input3
        {
            get
            {
                return this.m_LastStatus.Input3;
            }
        }

        public bool Input4
        {
            get
            {
                return this.m_LastStatus.Input4;
            }
        }

        public bool Input5
        {
            get
            {
                return this.m_LastStatus.Input5;
            }
        }

        public bool Input6
        {
            get
            {
                return this.m_LastStatus.Input6;
            }
        }

        public bool Input7
        {
            get
            {
                return this.m_LastStatus.Input7;
            }
        }

        public bool Input8
        {
            get
            {
                return this.m_LastStatus.Input8;
            }
        }

        private int Inputs
        {
            get
            {
                return this.m_LastStatus.Inputs;
            }
        }

        public bool StartButtonPressed
        {
            get
            {
                return this.m_LastStatus.StartButtonPressed;
            }
        }

        public bool StopButtonPressed
        {
            get
            {
                return this.m_LastStatus.StopButtonPressed;
            }
        }

        public bool LeftButtonPressed
        {
            get
            {
                return this.m_LastStatus.LeftButtonPressed;
            }
        }

        public bool RightButtonPressed
        {
            get
            {
                return this.m_LastStatus.RightButtonPressed;
            }
        }

        public bool StartChannel1ButtonPressed
        {
            get
            {
                return this.m_LastStatus.StartChannel1ButtonPressed;
            }
        }

        public bool StopChannel1ButtonPressed
        {
            get
            {
                return this.m_LastStatus.StopChannel1ButtonPressed;
            }
        }

        public bool StartChannel2ButtonPressed
        {
            get
            {
                return this.m_LastStatus.StartChannel2ButtonPressed;
            }
        }

        public bool StopChannel2ButtonPressed
        {
            get
            {
                return this.m_LastStatus.StopChannel2ButtonPressed;
            }
        }

        private int Buttons
        {
            get
            {
                return this.m_LastStatus.Buttons;
            }
        }

        public int A2DVersion
        {
            get
            {
                return 0;
            }
        }

        public bool HasFirmware
        {
            get
            {
                return true;
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return Resources.Simulation;
            }
        }

        /// <summary>
        /// A null screen, which is the state until a value is set, reads back as the simulation
        /// resource string.
        /// </summary>
        public string Screen
        {
            get
            {
                return this.m_LastScreen ?? Resources.Simulation;
            }

            set
            {
                this.m_LastScreen = value;
            }
        }

        /// <summary>
        /// Reads the demo calibration data. The page getters read through this property, so a
        /// replay header written into that data shows up here as well.
        /// </summary>
        public CalibrationData Calibration
        {
            get
            {
                return this.CalibrationData.CalibrationData;
            }

            set
            {
                throw new NotImplementedException(Resources.OnlyADemo);
            }
        }

        public DSCommCalibDetails CalibrationPage1
        {
            get
            {
                return this.Calibration.Page1;
            }

            set
            {
                throw new NotImplementedException(Resources.OnlyADemo);
            }
        }

        public DSCommCalibDetails CalibrationPage2
        {
            get
            {
                return this.Calibration.Page2;
            }

            set
            {
                throw new NotImplementedException(Resources.OnlyADemo);
            }
        }

        public DSCommCalibDetails CalibrationPage3
        {
            get
            {
                return this.Calibration.Page3;
            }

            set
            {
                throw new NotImplementedException(Resources.OnlyADemo);
            }
        }

        public DSCommCalibDetails CalibrationPage4
        {
            get
            {
                return this.Calibration.Page4;
            }

            set
            {
                throw new NotImplementedException(Resources.OnlyADemo);
            }
        }

        public DSCommCalibDetails CalibrationPage5
        {
            get
            {
                return this.Calibration.Page5;
            }

            set
            {
                throw new NotImplementedException(Resources.OnlyADemo);
            }
        }

        public DSCommCalibDetails CalibrationPage6
        {
            get
            {
                return this.Calibration.Page6;
            }

            set
            {
                throw new NotImplementedException(Resources.OnlyADemo);
            }
        }

        public string Journal
        {
            get
            {
                throw new NotImplementedException(Resources.OnlyADemo);
            }

            set
            {
                throw new NotImplementedException(Resources.OnlyADemo);
            }
        }

        #endregion

        #endregion

        #region Internal Properties

        #region Interface Properties

        private AutoResetEvent StatusChanged
        {
            get
            {
                return this.m_StatusChangedEvent;
            }
        }

        private AutoResetEvent DataAvailable
        {
            get
            {
                return this.m_DataAvailableEvent;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers see and can change the same
        /// instance.
        /// </summary>
        public List<string> ErrorLog
        {
            get
            {
                return m_ListErrorLogs;
            }
        }

        #endregion

        #endregion

        #region Public Properties

        #region Interface Properties

        /// <summary>
        /// Returns the latest block under the lock that UpdateStatusBlock uses. Later passes
        /// replace the field instead of editing the block, so a returned block keeps the values it
        /// had when it was read.
        /// </summary>
        public StatusMonitorBlock Status
        {
            get
            {
                // ReSharper disable InconsistentlySynchronizedField
                lock (this.m_StatusBlockSync)
                {
                    return this.m_StatusBlock;
                }

                // ReSharper restore InconsistentlySynchronizedField
            }
        }

        public IA2DChannel Channel1
        {
            get
            {
                return this.m_Channel1;
            }
        }

        public IA2DChannel Channel2
        {
            get
            {
                return this.m_Channel2;
            }
        }

        #endregion

        #endregion

        #region Public Events

        #region Interface Events

        /// <summary>
        /// Subscribing starts the monitor threads if they are not yet running. The lock serialises
        /// this with other subscriptions, so each thread is created at most once. Unsubscribing
        /// leaves the threads running until Dispose.
        /// </summary>
        public event DataEventHandler OnDataAvailable
        {
            add
            {
                lock (this.m_EventhandlerSync)
                {
                    // Threads start before the handler is attached, so an event raised in between
                    // finds no handler and is skipped.
                    this.StartMonitorThreads();
                    this.m_DataAvailableEventHandler += value;
                }
            }

            remove
            {
                lock (this.m_EventhandlerSync)
                {
                    this.m_DataAvailableEventHandler -= value;
                }
            }
        }

        /// <summary>
        /// Uses the same lazy start as OnDataAvailable. Both events share one set of threads, so
        /// subscribing to either also begins data generation.
        /// </summary>
        public event StatusEventHandler OnStatusChange
        {
            add
            {
                lock (this.m_EventhandlerSync)
                {
                    this.StartMonitorThreads();
                    this.m_StatusChangedEventHandler += value;
                }
            }

            remove
            {
                lock (this.m_EventhandlerSync)
                {
                    this.m_StatusChangedEventHandler -= value;
                }
            }
        }

        /// <summary>
        /// Handlers are discarded, so no disconnection is ever reported.
        /// </summary>
        public event DisconnectionHandler OnDisconnection
        {
            add
            {
            }

            remove
            {
            }
        }

        #endregion

        #endregion

        #region Private Methods

        #region IDisposable Members

        /// <summary>
        /// Runs the same steps whether or not disposing is true. Setting the shared terminate event
        /// first lets every running thread leave its wait; the joins then block until each thread
        /// has exited. Only after that are the wait handles closed, since a thread still waiting on
        /// a closed handle would fail. Threads that never started are null and are skipped. The
        /// handles are closed at the end, so the method expects to run once per device.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            this.m_TerminateEvent.Set();

            if (this.m_EventThread != null)
            {
                // The event thread may be inside a subscriber's handler; Join waits for that call
                // to return.
                this.m_EventThread.Join();
            }

            if (this.m_AnalogueThread1 != null)
            {
                this.m_AnalogueThread1.Join();
            }

            if (this.m_AnalogueThread2 != null)
            {
                this.m_AnalogueThread2.Join();
            }

            if (this.m_StatusThread != null)
            {
                this.m_StatusThread.Join();
            }

            if (this.m_ForcedStatusChangeEvent != null)
            {
                this.m_ForcedStatusChangeEvent.Close();
            }

            if (this.m_StatusChangedEvent != null)
            {
                this.m_StatusChangedEvent.Close();
            }

            if (this.m_TerminateEvent != null)
            {
                this.m_TerminateEvent.Close();
            }

            if (this.m_DataAvailableEvent != null)
            {
                this.m_DataAvailableEvent.Close();
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Starts a recording in the layout that RewindRecordedData reads back: the channel's
        /// current PosMax, PosMin, NegMax and NegMin, in that order, followed by whatever 32-bit
        /// points the caller writes. Returns null when either argument is null. Otherwise the
        /// caller owns the writer, and disposing it also closes the stream.
        /// </summary>
        public static BinaryWriter CreateRecorder(FileStream stream, IA2DChannel channel)
        {
            BinaryWriter writer = null;
            if (stream != null && channel != null)
            {
                writer = new BinaryWriter(stream);
                // The order of these four writes must match the four ReadInt32 calls in
                // RewindRecordedData, which expects 32-bit integers.
                writer.Write(channel.CurrentCalibrationRange.PosMax);
                writer.Write(channel.CurrentCalibrationRange.PosMin);
                writer.Write(channel.CurrentCalibrationRange.NegMax);
                writer.Write(channel.CurrentCalibrationRange.NegMin);
            }

            return writer;
        }

        #endregion

        #region Interface Methods

        public void Initialise()
        {
        }

        /// <summary>
        /// Ignores the bytes; SerialNumber keeps the value given to the constructor.
        /// </summary>
        public void WriteSerialNumber(byte[] serialNumber)
        {
        }

        public void DownloadFirmware()
        {
            throw new NotImplementedException(Resources.OnlyADemo);
        }

        /// <summary>
        /// Sets or clears the simulated start-button bit for a channel in the working button mask,
        /// then wakes the status thread so the change is published without waiting for the
        /// one-second tick. Channel index 0 uses bit 4; any other index uses bit 6.
        /// </summary>
        public void SetStartChannelState(int channelIndex, bool state)
        {
            int newButtons = this.m_LastStatus.Buttons;
            int value = 0;
            if (state)
            {
                // For example, with Buttons at 0, channel 0 ORs in 1 << 4 = 16, giving 16; channel
                // 1 ORs in 64. Other bits are kept.
                value = channelIndex == 0 ? 1 << 4 : 1 << 6;
                newButtons |= value;
            }
            else
            {
                // Clearing ANDs with the complement: 80 (bits 4 and 6 set) ANDed with ~16 for
                // channel 0 leaves 64.
                value = channelIndex == 0 ? ~(1 << 4) : ~(1 << 6);
                newButtons &= value;
            }

            this.m_LastStatus.Buttons = newButtons;
            // Wakes MonitorStatus through its second wait handle, and its loop then rebuilds the
            // status block at once.
            this.m_ForcedStatusChangeEvent.Set();
        }

        #endregion

        #region Threaded Methods

        /// <summary>
        /// Creates each thread only when its field is null, so repeated subscriptions add no
        /// threads. The fields are never reset to null, so a subscription after Dispose does not
        /// start them again. Callers hold m_EventhandlerSync.
        /// </summary>
        private void StartMonitorThreads()
        {
            if (this.m_EventThread == null)
            {
                this.m_EventThread = new Thread(this.MonitorEvents) { Name = "MonitorEvents" };
                this.m_EventThread.Start();
            }

            if (this.m_AnalogueThread1 == null)
            {
                // Each channel's MonitorAnalogue runs on its own thread and produces that
                // channel's blocks.
                this.m_AnalogueThread1 = new Thread(this.m_Channel1.MonitorAnalogue) { Name = "AnalogueThread1" };
                this.m_AnalogueThread1.Start();
            }

            if (this.m_AnalogueThread2 == null)
            {
                this.m_AnalogueThread2 = new Thread(this.m_Channel2.MonitorAnalogue) { Name = "AnalogueThread2" };
                this.m_AnalogueThread2.Start();
            }

            if (this.m_StatusThread == null)
            {
                this.m_StatusThread = new Thread(this.MonitorStatus) { Name = "MonitorStatus" };
                this.m_StatusThread.Start();
            }
        }

        // ReSharper disable RedundantCaseLabel

        private void MonitorEvents()
        {
            // Handle order matters. WaitAny returns the lowest index among signalled handles, so
            // terminate at index 0 wins over pending status or data signals, and an index of 0
            // ends the loop. Handlers run one at a time on this thread, so a slow handler delays
            // the next status or data callback.
            WaitHandle[] events = new WaitHandle[] { this.m_TerminateEvent, this.m_StatusChangedEvent, this.m_DataAvailableEvent };

            int eventNumber;
            while ((eventNumber = WaitHandle.WaitAny(events)) > 0)
            {
                switch (eventNumber)
                {
                    case 0:
                    default:
                        break;
                    case 1:
                        // Signal that the status has changed

                        // Status changed event occurs once a second.

                        if (this.m_StatusChangedEventHandler != null)
                        {
                            // Passes the snapshot read through Status under the status lock. This
                            // branch runs only after MonitorStatus set the status event following
                            // a rebuild that reported a change.
                            this.m_StatusChangedEventHandler(this, this.Status);
                        }

                        break;
                    case 2:
                        // Signal that a data block is available

                        if (this.m_DataAvailableEventHandler != null)
                        {
                            // The handler receives only the device. It has to read AcquiredPoints
                            // from each channel, since one signal may stand for blocks from both.
                            this.m_DataAvailableEventHandler(this);
                        }

                        break;
                }
            }
        }

        // ReSharper restore RedundantCaseLabel

        private void MonitorStatus()
        {
            // Rebuilds the status block and steps both channels' LED blinking, first straight away
            // and then after each wake. WaitAny returns 0 for terminate, 1 for a forced change, or
            // WaitHandle.WaitTimeout after 1000 ms. Only 0 ends the loop, so a forced change just
            // runs an extra pass early.
            WaitHandle[] events = new WaitHandle[] { this.m_TerminateEvent, this.m_ForcedStatusChangeEvent };
            do
            {
                // The event thread is signalled only when the rebuilt block reports a change, so
                // an unchanged device produces no status callbacks.
                if (this.UpdateStatusBlock())
                {
                    this.m_StatusChangedEvent.Set();
                }

                // Blinking advances only here, so its resolution is this loop's period of about
                // one second.
                this.Channel1.CheckLED();
                this.Channel2.CheckLED();
            }
            while (WaitHandle.WaitAny(events, 1000) != 0);
        }

        /// <summary>
        /// Builds a new StatusMonitorBlock from the previous block and the current relay, input,
        /// button, screen and LED values. It stores the block under the status lock and returns its
        /// SomethingChanged flag.
        /// </summary>
        private bool UpdateStatusBlock()
        {
            lock (this.m_StatusBlockSync)
            {
                // MonitorStatus calls this before CheckLED, so the LED colour and states recorded
                // here are the ones set on the previous pass.
                this.m_StatusBlock = new StatusMonitorBlock(
                    this.m_StatusBlock,
                    this.Relays,
                    this.Inputs,
                    this.Buttons,
                    this.Screen,
                    this.LED,
                    this.m_Channel1.LedState,
                    this.m_Channel2.LedState);

                return this.m_StatusBlock.SomethingChanged;
            }
        }

        #endregion

        #endregion

        #region Demo Channel Class

        /// <summary>
        /// One simulated input channel. MonitorAnalogue, on its own thread, produces one block per
        /// second from either the sine table or a replay reader; blocks queue in m_AcquiredPoints
        /// until a reader takes them through AcquiredPoints. The acquisition rate sets how many raw
        /// samples are averaged per point. The voltage range and calibration pages set the
        /// calibration that CalibrateAcquiredPoint applies.
        /// </summary>
        public class A2DDemoChannel : IA2DChannel, IDisposable
        {
            #region Member Variables

            /// <summary>
            /// Owning device, used to reach its calibration data.
            /// </summary>
            private readonly A2DDemoDevice m_A2D;

            private readonly TimeSpan m_TwoSeconds = new TimeSpan(0, 0, 0, 2, 0);
            private readonly TimeSpan m_OneSecond = new TimeSpan(0, 0, 0, 1, 0);
            /// <summary>
            /// How long the LED stays lit after each blink starts; CheckLED clears it once this
            /// time has passed.
            /// </summary>
            private readonly TimeSpan m_LedOnPeriod = new TimeSpan(0, 0, 0, 0, 300);
            private readonly TimeSpan m_ZeroSeconds = new TimeSpan(0, 0, 0, 0, 0);

            private AcquisitionRates m_LastAcqRate;
            private VoltageRanges m_LastVoltageRange;
            private bool m_LastIsAcquiring;
            private AcquisitionModes m_AcquisitionMode;
            /// <summary>
            /// Raw samples averaged into each output point. Every listed rate sets it to 1000
            /// divided by the rate in hertz, so a 1000-sample packet yields one second's worth of
            /// points. The constructor replaces this starting value with 100.
            /// </summary>
            private int m_BunchSize = 1;
            private bool m_LastLed;
            private LedStates m_LedState;
            private DateTime m_NextLedOnTime;
            private DateTime m_NextLedOffTime;
            private TimeSpan m_LedFlashPeriod;
            /// <summary>
            /// Selects which quarter of the sine wave ReadAnalogueData plays. Only the low two bits
            /// are used, so the value simply counts up.
            /// </summary>
            private int m_DemoDataPhase;
            /// <summary>
            /// Position in s_DemoData; it runs from 0 up to 10000 and back as the phases alternate
            /// direction.
            /// </summary>
            private int m_DemoDataIndex;
            private static readonly object s_DemoDataSync = new object();
            /// <summary>
            /// Sine table shared by every channel instance and built once under s_DemoDataSync.
            /// Each channel keeps its own phase and index into it.
            /// </summary>
            private static int[] s_DemoData;

            /// <summary>
            /// Set only for replay channels. Its presence selects recorded data in MonitorAnalogue
            /// and a rewind in ResetAcquisition.
            /// </summary>
            private BinaryReader m_Reader;

            /// <summary>
            /// Recomputed whenever the voltage range changes and after a replay header is loaded;
            /// CalibrateAcquiredPoint uses it.
            /// </summary>
            private CalculatedCalibration m_CalculatedCalibration;

            /// <summary>
            /// Running sum and count for the point being averaged. They carry across packets, so
            /// one bunch can span two packets.
            /// </summary>
            private int m_AvgCount;
            private int m_AvgAccumulator;

            /// <summary>
            /// Queue of blocks not yet collected. It is swapped for a new list on each read and
            /// also serves as the lock object.
            /// </summary>
            private List<int[]> m_AcquiredPoints = new List<int[]>();
            /// <summary>
            /// The device's shared data event, set whenever this channel queues a block.
            /// </summary>
            private readonly AutoResetEvent m_DataAvailableEvent;
            private readonly ManualResetEvent m_TerminateEvent;
            private readonly int m_ChannelIndex;

            #endregion

            #region Constructors

            internal A2DDemoChannel(A2DDemoDevice a2D, int channelIndex, AutoResetEvent dataAvailableEvent, ManualResetEvent terminateEvent, FileStream replayFile)
            {
                this.m_A2D = a2D;
                this.m_ChannelIndex = channelIndex;
                this.m_DataAvailableEvent = dataAvailableEvent;
                this.m_TerminateEvent = terminateEvent;
                this.m_LedFlashPeriod = this.m_ZeroSeconds;
                // Setting false resets nothing; only a change from false to true resets the
                // channel.
                this.IsAcquiring = false;
                // Assigning VoltageRange runs CalculateCalibration, which reads calibration pages
                // through m_A2D and m_ChannelIndex, so those fields must already be set.
                this.VoltageRange = VoltageRanges.OneV;
                // TenHz sets a bunch size of 100, giving ten points per block until the rate is
                // changed.
                this.AcquisitionRate = AcquisitionRates.TenHz;
                // With a replay file, the header is read and written into this channel's
                // calibration page before calibration is recomputed. The order matters because
                // CalculateCalibration reads the page that RewindRecordedData has just written.
                if (replayFile != null)
                {
                    this.m_Reader = new BinaryReader(replayFile);
                    this.RewindRecordedData();
                    this.CalculateCalibration();
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
            }

            /// <summary>
            /// Closing the reader also closes the replay FileStream it wraps. Clearing the field
            /// makes a second call do nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposing && this.m_Reader != null)
                {
                    this.m_Reader.Close();
                    this.m_Reader = null;
                }
            }

            #endregion

            #region Private Properties

            #region Interface Properties

            #region Implementation of IA2DChannel

            /// <summary>
            /// The state selects a steady or blinking LED. On lights it, and any other non-blink
            /// state turns it off. The two blink states set a flash period for CheckLED without
            /// changing the current LED flag.
            /// </summary>
            public LedStates LedState
            {
                get
                {
                    return this.m_LedState;
                }

                set
                {
                    this.m_LedState = value;
                    switch (value)
                    {
                        default:
                            this.LED = false;
                            this.m_LedFlashPeriod = this.m_ZeroSeconds;
                            break;
                        case LedStates.On:
                            this.LED = true;
                            this.m_LedFlashPeriod = this.m_ZeroSeconds;
                            break;
                        case LedStates.RapidBlink:
                            this.m_LedFlashPeriod = this.m_OneSecond;
                            // The first flash is aligned to the next whole second: with
                            // Millisecond at 250, adding 1000 − 250 = 750 ms lands exactly on the
                            // following second.
                            this.m_NextLedOnTime = DateTime.Now;
                            this.m_NextLedOnTime = this.m_NextLedOnTime.AddMilliseconds(
                                1000 - this.m_NextLedOnTime.Millisecond);
                            break;
                        case LedStates.SlowBlink:
                            this.m_LedFlashPeriod = this.m_TwoSeconds;
                            this.m_NextLedOnTime = DateTime.Now;
                            this.m_NextLedOnTime = this.m_NextLedOnTime.AddMilliseconds(
                                1000 - this.m_NextLedOnTime.Millisecond);
                            break;
                    }
                }
            }

            /// <summary>
            /// Current LED flag, changed only by LedState and CheckLED; the device reads it to form
            /// its combined colour.
            /// </summary>
            public bool LED
            {
                get
                {
                    return this.m_LastLed;
                }

                private set
                {
                    this.m_LastLed = value;
                }
            }

            /// <summary>
            /// Starting resets the channel only on a change from false to true, so setting true
            /// while already acquiring keeps the sine position and the queued blocks. Stopping only
            /// clears the flag, which MonitorAnalogue sees on its next pass.
            /// </summary>
            public bool IsAcquiring
            {
                get
                {
                    return this.m_LastIsAcquiring;
                }

                set
                {
                    if (value && !this.IsAcquiring)
                    {
                        this.ResetAcquisition();
                        this.m_LastIsAcquiring = true;
                    }
                    else if (!value)
                    {
                        this.m_LastIsAcquiring = false;
                    }
                }
            }

            public AcquisitionModes AcquisitionMode
            {
                get
                {
                    return this.m_AcquisitionMode;
                }

                set
                {
                    this.m_AcquisitionMode = value;
                }
            }

            /// <summary>
            /// Write-only hand-off used by MonitorAnalogue: appends a block and signals the shared
            /// data event inside the same lock.
            /// </summary>
            private int[] AcquiredPointsBlock
            {
                set
                {
                    lock (this.m_AcquiredPoints)
                    {
                        this.m_AcquiredPoints.Add(value);
                        // Because the event is set only after Add, a reader woken by it finds this
                        // block already queued.
                        this.m_DataAvailableEvent.Set();
                    }
                }
            }

            /// <summary>
            /// Takes every queued block at once. The current list is handed to the caller and
            /// replaced by an empty one, so the caller owns the returned list and the next read
            /// starts fresh. With nothing queued the result is an empty list, not null.
            /// </summary>
            public List<int[]> AcquiredPoints
            {
                get
                {
                    List<int[]> oldAcquiredPoints;
                    List<int[]> acquiredPoints;
                    lock (this.m_AcquiredPoints)
                    {
                        oldAcquiredPoints = this.m_AcquiredPoints;
                        this.m_AcquiredPoints = new List<int[]>();
                        acquiredPoints = oldAcquiredPoints;
                    }

                    return acquiredPoints;
                }
            }

            /// <summary>
            /// Stores the rate and sets the bunch size. A value not listed below is still stored
            /// but keeps the previous bunch size.
            /// </summary>
            public AcquisitionRates AcquisitionRate
            {
                get
                {
                    return this.m_LastAcqRate;
                }

                set
                {
                    this.m_LastAcqRate = value;
                    switch (value)
                    {
                        default:
                            return;
                        case AcquisitionRates.OneHz:
                            this.m_BunchSize = 1000;
                            return;
                        case AcquisitionRates.TwoPointFiveHz:
                            this.m_BunchSize = 400;
                            return;
                        case AcquisitionRates.FiveHz:
                            this.m_BunchSize = 200;
                            return;
                        case AcquisitionRates.TenHz:
                            this.m_BunchSize = 100;
                            return;
                        case AcquisitionRates.TwentyFiveHz:
                            this.m_BunchSize = 40;
                            return;
                        case AcquisitionRates.FiftyHz:
                            // 1000 samples divided by 20 gives 50 points per block, matching 50
                            // Hz.
                            this.m_BunchSize = DS_COMM_A2D_MAX_BLOCK_COUNT;
                            return;
                        case AcquisitionRates.OneHundredHz:
                            this.m_BunchSize = 10;
                            return;
                        case AcquisitionRates.OneHundredAndTwentyFiveHz:
                            this.m_BunchSize = 8;
                            return;
                        case AcquisitionRates.TwoHundredAndFiftyHz:
                            this.m_BunchSize = 4;
                            return;
                        case AcquisitionRates.FiveHundredHz:
                            this.m_BunchSize = 2;
                            return;
                        case AcquisitionRates.OneThousandHz:
                            this.m_BunchSize = 1;
                            return;
                    }
                }
            }

            /// <summary>
            /// Maps the stored rate to hertz. OneHz and any unlisted value fall through to the
            /// default of 1.0.
            /// </summary>
            public double AcquisitionRateHz
            {
                get
                {
                    switch (this.AcquisitionRate)
                    {
                        default:
                            return 1.0;
                        case AcquisitionRates.TwoPointFiveHz:
                            return 2.5;
                        case AcquisitionRates.FiveHz:
                            return 5.0;
                        case AcquisitionRates.TenHz:
                            return 10.0;
                        case AcquisitionRates.TwentyFiveHz:
                            return 25.0;
                        case AcquisitionRates.FiftyHz:
                            return 50.0;
                        case AcquisitionRates.OneHundredHz:
                            return 100.0;
                        case AcquisitionRates.OneHundredAndTwentyFiveHz:
                            return 125.0;
                        case AcquisitionRates.TwoHundredAndFiftyHz:
                            return 250.0;
                        case AcquisitionRates.FiveHundredHz:
                            return 500.0;
                        case AcquisitionRates.OneThousandHz:
                            return 1000.0;
                    }
                }

                set
                {
                    // Accepts values within 0.001 of a listed rate, so 10.0004 selects TenHz. Any
                    // other value, such as 12, leaves the rate unchanged without an error.
                    const double Precision = 0.001;
                    if (Math.Abs(value - 1.0d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.OneHz;
                    }
                    else if (Math.Abs(value - 2.5d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.TwoPointFiveHz;
                    }
                    else if (Math.Abs(value - 5.0d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.FiveHz;
                    }
                    else if (Math.Abs(value - 10.0d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.TenHz;
                    }
                    else if (Math.Abs(value - 25.0d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.TwentyFiveHz;
                    }
                    else if (Math.Abs(value - 50.0d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.FiftyHz;
                    }
                    else if (Math.Abs(value - 100.0d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.OneHundredHz;
                    }
                    else if (Math.Abs(value - 125.0d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.OneHundredAndTwentyFiveHz;
                    }
                    else if (Math.Abs(value - 250.0d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.TwoHundredAndFiftyHz;
                    }
                    else if (Math.Abs(value - 500.0d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.FiveHundredHz;
                    }
                    else if (Math.Abs(value - 1000.0d) < Precision)
                    {
                        this.AcquisitionRate = AcquisitionRates.OneThousandHz;
                    }
                }
            }

            /// <summary>
            /// Each change recalculates the calibration, so CalibrateAcquiredPoint uses the
            /// matching range from then on.
            /// </summary>
            public VoltageRanges VoltageRange
            {
                get
                {
                    return this.m_LastVoltageRange;
                }

                set
                {
                    this.m_LastVoltageRange = value;
                    this.CalculateCalibration();
                }
            }

            /// <summary>
            /// OneV and any unlisted range read as 1.
            /// </summary>
            public int VoltageRangeV
            {
                get
                {
                    switch (this.VoltageRange)
                    {
                        default:
                            return 1;
                        case VoltageRanges.TwoV:
                            return 2;
                        case VoltageRanges.FiveV:
                            return 5;
                        case VoltageRanges.TenV:
                            return 10;
                    }
                }

                // Only 2, 5 and 10 map to their own ranges; any other number, such as 3 or 0,
                // selects the 1 V range.
                set
                {
                    switch (value)
                    {
                        default:
                            this.VoltageRange = VoltageRanges.OneV;
                            return;
                        case 2:
                            this.VoltageRange = VoltageRanges.TwoV;
                            return;
                        case 5:
                            this.VoltageRange = VoltageRanges.FiveV;
                            return;
                        case 10:
                            this.VoltageRange = VoltageRanges.TenV;
                            return;
                    }
                }
            }

            /// <summary>
            /// Channel 0 reads device pages 1–3 and channel 1 reads pages 4–6. Writes throw
            /// NotImplementedException.
            /// </summary>
            public DSCommCalibDetails CalibrationPage1
            {
                get
                {
                    return this.m_ChannelIndex == 0 ? this.m_A2D.Calibration.Page1 : this.m_A2D.Calibration.Page4;
                }

                set
                {
                    throw new NotImplementedException(Resources.OnlyADemo);
                }
            }

            public DSCommCalibDetails CalibrationPage2
            {
                get
                {
                    return this.m_ChannelIndex == 0 ? this.m_A2D.Calibration.Page2 : this.m_A2D.Calibration.Page5;
                }

                set
                {
                    throw new NotImplementedException(Resources.OnlyADemo);
                }
            }

            public DSCommCalibDetails CalibrationPage3
            {
                get
                {
                    return this.m_ChannelIndex == 0 ? this.m_A2D.Calibration.Page3 : this.m_A2D.Calibration.Page6;
                }

                set
                {
                    throw new NotImplementedException(Resources.OnlyADemo);
                }
            }

            public DSCommCalibDetails CalibrationPage4
            {
                get
                {
                    return this.m_A2D.Calibration.Page4;
                }

                set
                {
                    throw new NotImplementedException(Resources.OnlyADemo);
                }
            }

            /// <summary>
            /// Picks the range that matches the voltage setting from this channel's first
            /// calibration page, so channel 1 reads from page 4. CalculateCalibration and
            /// CreateRecorder both use it.
            /// </summary>
            public DSCommCalibRange CurrentCalibrationRange
            {
                get
                {
                    switch (this.VoltageRange)
                    {
                        default:
                            return this.CalibrationPage1.Range1V;
                        case VoltageRanges.TwoV:
                            return this.CalibrationPage1.Range2V;
                        case VoltageRanges.FiveV:
                            return this.CalibrationPage1.Range5V;
                        case VoltageRanges.TenV:
                            return this.CalibrationPage1.Range10V;
                    }
                }
            }

            /// <summary>
            /// Always false. The simulated start state lives in the device's button bits, which
            /// SetStartChannelState sets.
            /// </summary>
            public bool StartChannelPressed
            {
                get
                {
                    return false;
                }
            }

            public bool StopChannelPressed
            {
                get
                {
                    return false;
                }
            }

            #endregion

            #endregion

            #endregion

            #region Internal Methods

            #region Private Threaded Methods

            /// <summary>
            /// Full scale is the range times 1000, for example 5000 for FiveV. It is combined with
            /// the current range's PosMax, PosMin, NegMax and NegMin.
            /// </summary>
            private void CalculateCalibration()
            {
                DSCommCalibRange Range = this.CurrentCalibrationRange;
                this.m_CalculatedCalibration = new CalculatedCalibration(
                    this.VoltageRangeV * 1000,
                    Range.PosMax,
                    Range.PosMin,
                    Range.NegMax,
                    Range.NegMin);
            }

            /// <summary>
            /// Advances blinking only for a channel with a non-zero flash period; steady states are
            /// left alone. Once the scheduled on time passes, the LED is lit, the next on time is
            /// set a full period ahead and the off time 300 ms ahead. Any later call after the off
            /// time clears the LED. Calls come from the status thread about a second apart, so the
            /// visible pattern depends on where each call lands relative to these times.
            /// </summary>
            public void CheckLED()
            {
                if (this.m_LedFlashPeriod.Ticks > 0)
                {
                    if (DateTime.Now > this.m_NextLedOnTime)
                    {
                        this.m_LastLed = true;
                        this.m_NextLedOnTime = DateTime.Now.Add(this.m_LedFlashPeriod);
                        this.m_NextLedOffTime = DateTime.Now.Add(this.m_LedOnPeriod);
                    }

                    if (DateTime.Now > this.m_NextLedOffTime)
                    {
                        this.m_LastLed = false;
                    }
                }
            }

            #endregion

            #endregion

            #region Private Methods

            #region Non threaded methods

            /// <summary>
            /// Prepares a new acquisition. It makes sure the sine table exists, restarts playback
            /// at phase 0 and index 0, drops any partial average and queued blocks, and clears the
            /// shared data event. A replay channel is rewound to the first point after its header.
            /// </summary>
            public void ResetAcquisition()
            {
                GenerateDemoData();
                this.m_DemoDataPhase = 0;
                this.m_DemoDataIndex = 0;
                this.m_AvgCount = 0;
                this.m_AvgAccumulator = 0;
                this.m_AcquiredPoints = new List<int[]>();
                this.m_DataAvailableEvent.Reset();
                if (this.m_Reader != null)
                {
                    this.RewindRecordedData();
                }
            }

            /// <summary>
            /// Producer loop run on the channel's own thread. On each pass, if acquisition was on
            /// at the end of the previous pass, it builds one block and queues it, then waits up to
            /// a second for termination. A 1000-sample packet per pass, averaged by the bunch size,
            /// gives roughly the chosen rate in points per second.
            /// </summary>
            public void MonitorAnalogue()
            {
                int[] packetBuffer = new int[1000];
                bool wasAcquiring = false;

                do
                {
                    // The flag is sampled at the end of each pass and acted on in the next. The
                    // first block therefore arrives one to two seconds after acquisition starts,
                    // and one more block can follow after it stops.
                    if (wasAcquiring)
                    {
                        int[] pointBuffer;
                        if (this.m_Reader != null)
                        {
                            // Recorded points are used as stored, without averaging;
                            // ReadRecordedData reads 1000 divided by the bunch size of them.
                            this.ReadRecordedData(out pointBuffer);
                        }
                        else
                        {
                            // Fills the 1000-sample packet from the sine table, then averages it
                            // into points. Samples left over stay in the running average for the
                            // next packet.
                            this.ReadAnalogueData(packetBuffer);
                            this.ProcessDataPacket(packetBuffer, this.m_BunchSize, out pointBuffer);
                        }

                        this.AcquiredPointsBlock = pointBuffer;
                    }

                    wasAcquiring = this.m_LastIsAcquiring;
                }
                while (!this.m_TerminateEvent.WaitOne(1000, false));
            }

            /// <summary>
            /// Converts a raw point using the calibration last computed for this channel's range
            /// and pages.
            /// </summary>
            public double CalibrateAcquiredPoint(int uncalibratedData)
            {
                return this.m_CalculatedCalibration.CalibrateDataPointOffsetAndScale(uncalibratedData);
            }

            #endregion

            #region Non-Threaded Static Methods

            /// <summary>
            /// Builds the shared table once: 10000 samples of sin(i·π/20000) scaled by 10000. This
            /// covers the first quarter wave, rising from 0 to just under 10000. Later calls return
            /// at once, and the lock stops two channels that start together from both building the
            /// table.
            /// </summary>
            private static void GenerateDemoData()
            {
                lock (s_DemoDataSync)
                {
                    if (s_DemoData == null)
                    {
                        s_DemoData = new int[10000];
                        for (int i = 0; i < s_DemoData.Length; i++)
                        {
                            // Calculate Sine data in mV.
                            double phase = i * Math.PI / 20000;
                            // For example, i = 5000 gives phase π/4 and sin ≈ 0.7071, stored as
                            // 7071.
                            s_DemoData[i] = (int)(Math.Sin(phase) * 1000 * 10);
                        }
                    }
                }
            }

            /// <summary>
            /// Reads one block of 1000 divided by the bunch size recorded integers, for example 10
            /// at TenHz. At end of stream it rewinds to the first point after the header and
            /// retries once. The retry is not caught, so a file with no points after its header
            /// lets EndOfStreamException propagate.
            /// </summary>
            private void ReadRecordedData(out int[] pointBuffer)
            {
                pointBuffer = new int[1000 / this.m_BunchSize];
                for (int i = 0; i < pointBuffer.Length; i++)
                {
                    try
                    {
                        pointBuffer[i] = this.m_Reader.ReadInt32();
                    }
                    catch (EndOfStreamException)
                    {
                        this.RewindRecordedData();
                        pointBuffer[i] = this.m_Reader.ReadInt32();
                    }
                }
            }

            /// <summary>
            /// Seeks to the start and reads the four-value header written by CreateRecorder. It
            /// stores those values as every voltage range of this channel's first page, so replayed
            /// data calibrates the same way whatever range is selected. The reader is left on the
            /// first recorded point. m_CalculatedCalibration is not recomputed here; the
            /// constructor does that afterwards.
            /// </summary>
            private void RewindRecordedData()
            {
                if (this.m_Reader != null)
                {
                    this.m_Reader.BaseStream.Seek(0, SeekOrigin.Begin);
                    int posMax = this.m_Reader.ReadInt32();
                    int posMin = this.m_Reader.ReadInt32();
                    int negMax = this.m_Reader.ReadInt32();
                    int negMin = this.m_Reader.ReadInt32();

                    DSCommCalibRange calibration = new DSCommCalibRange(posMax, posMin, negMax, negMin, 0);
                    // Channel 0 owns page 1 and channel 1 owns page 4, matching the channel's
                    // CalibrationPage1 getter.
                    if (this.m_ChannelIndex == 0)
                    {
                        this.m_A2D.CalibrationData.CalibrationData.Page1.Range10V =
                        this.m_A2D.CalibrationData.CalibrationData.Page1.Range5V =
                        this.m_A2D.CalibrationData.CalibrationData.Page1.Range2V =
                        this.m_A2D.CalibrationData.CalibrationData.Page1.Range1V = calibration;
                    }
                    else
                    {
                        this.m_A2D.CalibrationData.CalibrationData.Page4.Range10V =
                        this.m_A2D.CalibrationData.CalibrationData.Page4.Range5V =
                        this.m_A2D.CalibrationData.CalibrationData.Page4.Range2V =
                        this.m_A2D.CalibrationData.CalibrationData.Page4.Range1V = calibration;
                    }
                }
            }

            /// <summary>
            /// Plays the quarter-wave table in four phases to form a full sine wave: phase 0
            /// forward, 1 backward, 2 forward negated, 3 backward negated. Each phase spans 10
            /// packets of 1000 samples, so one cycle takes 40 packets, about 40 seconds at one
            /// packet per second. The index stays in bounds only because the table length is a
            /// whole multiple of the packet length.
            /// </summary>
            private void ReadAnalogueData(int[] packetBuffer)
            {
                switch (this.m_DemoDataPhase & 3)
                {
                    case 0:
                        for (int dataIndex = 0; dataIndex < packetBuffer.Length; dataIndex++)
                        {
                            packetBuffer[dataIndex] = s_DemoData[this.m_DemoDataIndex++];
                        }

                        // Forward phases end with the index at 10000, which is exactly where the
                        // backward phases start pre-decrementing.
                        if (this.m_DemoDataIndex >= s_DemoData.Length)
                        {
                            this.m_DemoDataPhase++;
                        }

                        break;
                    case 1:
                        for (int dataIndex = 0; dataIndex < packetBuffer.Length; dataIndex++)
                        {
                            // Pre-decrementing reads indexes 9999 down to 0 and leaves the index
                            // at 0 for the next forward phase.
                            packetBuffer[dataIndex] = s_DemoData[--this.m_DemoDataIndex];
                        }

                        if (this.m_DemoDataIndex <= 0)
                        {
                            this.m_DemoDataPhase++;
                        }

                        break;
                    case 2:
                        for (int dataIndex = 0; dataIndex < packetBuffer.Length; dataIndex++)
                        {
                            packetBuffer[dataIndex] = -s_DemoData[this.m_DemoDataIndex++];
                        }

                        if (this.m_DemoDataIndex >= s_DemoData.Length)
                        {
                            this.m_DemoDataPhase++;
                        }

                        break;
                    case 3:
                        for (int dataIndex = 0; dataIndex < packetBuffer.Length; dataIndex++)
                        {
                            packetBuffer[dataIndex] = -s_DemoData[--this.m_DemoDataIndex];
                        }

                        if (this.m_DemoDataIndex <= 0)
                        {
                            this.m_DemoDataPhase++;
                        }

                        break;
                }
            }

            /// <summary>
            /// Averages a packet into points using the running average. The buffer size counts
            /// samples left over from earlier packets. With bunch 400 and nothing left over, a
            /// packet gives 1000 / 400 = 2 points and keeps 200 samples; the next packet then gives
            /// (1000 + 200) / 400 = 3.
            /// </summary>
            private void ProcessDataPacket(int[] packetBuffer, int bunchSize, out int[] pointBuffer)
            {
                int bufferSize = 0;
                pointBuffer = new int[(packetBuffer.Length + this.m_AvgCount) / bunchSize];
                for (int i = 0; i < packetBuffer.Length; i++)
                {
                    int averagedValue;
                    // Only completed averages are stored, and the buffer size above equals the
                    // number of bunches this packet completes.
                    if (this.DataPointAveraged(packetBuffer[i], bunchSize, out averagedValue))
                    {
                        pointBuffer[bufferSize++] = averagedValue;
                    }
                }
            }

            /// <summary>
            /// Adds one sample to the running sum. When the count reaches the bunch size, it
            /// returns the truncated integer mean and clears the sum. For example, bunch 4 with 10,
            /// 20, 30 and 41 yields 101 / 4 = 25. With table values up to 10000 and bunches up to
            /// 1000, the sum stays within 10,000,000, well inside int range.
            /// </summary>
            private bool DataPointAveraged(int pointValue, int bunchSize, out int averagedValue)
            {
                bool result = false;
                averagedValue = 0;
                this.m_AvgAccumulator += pointValue;
                this.m_AvgCount++;
                if (this.m_AvgCount >= bunchSize)
                {
                    // Divides by the count, not the bunch size. The two are equal unless the bunch
                    // size was lowered mid-bunch, in which case the count can exceed it. Integer
                    // division truncates toward zero, so −7 / 2 gives −3.
                    averagedValue = this.m_AvgAccumulator / this.m_AvgCount;
                    this.m_AvgAccumulator = 0;
                    this.m_AvgCount = 0;
                    result = true;
                }

                return result;
            }

            #endregion

            #endregion
        }

        #endregion
    }
}
