/*
 * Keeps the text on the A2D device's front-panel screen, and the LED, State and Screen properties,
 * in step with the acquisition data of up to two channels. Create must run before Connect, because
 * Connect and the update methods write to the properties that Create builds. The host-thread
 * Update methods store each channel's latest value and redraw a screen only if it is the one on
 * display. Button presses in status blocks move a wrapping screen index forward or back, skipping
 * screens that do not fit the channel count, instrument names or channel states. Each screen is
 * formatted into two halves of at least 16 characters and written to the device only when it
 * differs from the device's current text.
 */
using System;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.A2D
{
    /// <summary>
    /// Stepping the index by one walks the screens in this order. A numbered variant (1 or 2) is
    /// for setups with two channels, and its unnumbered partner is for a single channel.
    /// NumberOfScreens is the count (21), not a screen; it sizes the cache and the wrap of the
    /// index.
    /// </summary>
    internal enum Screen
    {
        Home1,
        Home2,
        Home,

        Firmware,

        VRange1,
        VRange2,
        VRange,

        Relay,

        Input,

        State1,
        State2,
        State,

        Monitor1,
        Monitor2,
        Monitor,

        Params1,
        Params2,
        Params,

        Injection1,
        Injection2,
        Injection,

        NumberOfScreens
    }

    internal class Screens
    {
        /// <summary>
        /// Cache of built screen text indexed by Screen. Home1, Home2, Home and Firmware build
        /// their text only while their slot is null and reuse it after that; every other screen is
        /// rebuilt on each redraw.
        /// </summary>
        private readonly string[] m_Screens = new string[(int) Screen.NumberOfScreens];
        /// <summary>
        /// Null until Connect and again after Disconnect. While it is null, no text is written to
        /// the device and the voltage ranges are not re-read.
        /// </summary>
        private IA2DDevice m_A2D;
        private string m_InstrumentName1;
        private string m_InstrumentName2;
        /// <summary>
        /// Latest status block from UpdateStatus; the Relay and Input screens read their bits from
        /// it.
        /// </summary>
        private StatusMonitorBlock m_Status;
        private IStringProperty m_SymScreen;
        /// <summary>
        /// The per-channel State properties stay null when that channel's sharing mode is Disabled
        /// or it has no device, and UpdateAcquisitionState then skips them.
        /// </summary>
        private IIntProperty m_SymLed, m_SymState, m_SymState1, m_SymState2;
        /// <summary>
        /// Earliest time a button press is acted on again; UpdateStatus pushes it 200 ms ahead
        /// after each accepted press.
        /// </summary>
        private DateTime m_TimeNextButtonPressOk = DateTime.Now;

        // Note that these variables are used by the host thread only.
        private double m_Mv1, m_Mv2;
        private double m_Rt1, m_Rt2;
        private double m_Time1, m_Time2;
        private double m_Rate1, m_Rate2;
        private State m_State1, m_State2;
        /// <summary>
        /// An injection number of 0 on channel 1 makes the combined Injection screen show channel
        /// 2's number instead.
        /// </summary>
        private int m_InjNo1, m_InjNo2;
        /// <summary>
        /// Whole volts read from the device. Channel 2 is set to 1 when there is no second channel.
        /// </summary>
        private int m_VRange1, m_VRange2;
        /// <summary>
        /// Null until the first UpdateInjectionInfo for that channel; the Injection screens
        /// substitute an empty string.
        /// </summary>
        private string m_SeqName1, m_SeqName2;

        // This variable is used by both the host and driver thread.
        private int m_ScreenIndex;

        /// <summary>
        /// Selects the Relay screen layout: four On/Off fields, or eight 1/0 digits.
        /// </summary>
        private bool m_Has8Relays;

        internal State AcquisitionState
        {
            get
            {
                // If one channel says WaitInject, the device as a whole says WaitInject.
                if (State.WaitInject == m_State1 || State.WaitInject == m_State2)
                return State.WaitInject;

                // Otherwise the state with the larger enum value wins, so Idle on one channel and
                // Acquiring on the other gives Acquiring.
                return DerivedDeviceState;
            }
        }

        internal State AcquisitionState1
        {
            get { return m_State1; }
        }

        internal State AcquisitionState2
        {
            get { return m_State2; }
        }

        private State DerivedDeviceState
        {
            // Relies on the State declaration order from Idle (0) to PortAcquiring (6). A channel
            // left Idle therefore never hides the other channel's state. This value also feeds the
            // owner's State property.
            get { return (State) Math.Max((int) m_State1, (int) m_State2); }
        }

        #region Screens Implementation
        // Helper properties.
        private IA2DChannel A2DChannel1
        {
            get
            {
                // Before Connect or after Disconnect, no channel is counted as present, so the
                // relevance rules treat the setup as having neither one nor two channels.
                if (null == m_A2D) 
                    return null;

                return m_A2D.Channel1;
            }
        }

        private IA2DChannel A2DChannel2
        {
            get
            {
                if (null == m_A2D) 
                    return null;

                return m_A2D.Channel2;
            }
        }

        // This is used by the driver (software) thread.
        private int CurrentScreenIndex
        {
            // The index grows and shrinks without bound as the user steps through screens, so it
            // is reduced modulo the screen count here. A negative index wraps around: with 19
            // screens, index -1 gives 18.
            get { return ((m_ScreenIndex%(int) Screen.NumberOfScreens) + (int) Screen.NumberOfScreens)%(int) Screen.NumberOfScreens; }
        }

        // This is used by the driver (software) thread.
        private bool IsCurrentScreenRelevant
        {
            get
            {
                // is1 means exactly one channel is present and is2 means both are. With neither,
                // all per-channel and single-channel screens are hidden, except Home when the two
                // names are equal.
                bool is1 = ((null != A2DChannel1) && (null == A2DChannel2)) || ((null == A2DChannel1) && (null != A2DChannel2));
                bool is2 = ((null != A2DChannel1) && (null != A2DChannel2));
                // Acquiring means a live signal is present: Monitoring, PortAcquiring or
                // Acquiring.
                bool acquiring1 = (m_State1 == State.Monitoring || m_State1 == State.PortAcquiring ||
                                   m_State1 == State.Acquiring);
                bool acquiring2 = (m_State2 == State.Monitoring || m_State2 == State.PortAcquiring ||
                                   m_State2 == State.Acquiring);
                bool acquiring = acquiring1 || acquiring2;
                // Injecting covers WaitInject, WaitSolvent, WaitNext and Acquiring, so Acquiring
                // counts as both acquiring and injecting.
                bool injecting1 = (m_State1 != State.Monitoring && m_State1 != State.PortAcquiring &&
                                   m_State1 != State.Idle);
                bool injecting2 = (m_State2 != State.Monitoring && m_State2 != State.PortAcquiring &&
                                   m_State2 != State.Idle);
                bool injecting = injecting1 || injecting2;

                switch ((Screen) CurrentScreenIndex)
                {
                    case Screen.Home1:
                    case Screen.Home2:
                        // Separate home screens appear only with two channels on differently named
                        // instruments. Otherwise the single Home screen stands for both.
                        return is2 ? m_InstrumentName1 != m_InstrumentName2 : false;

                    case Screen.Home:
                        return is1 ? true : m_InstrumentName1 == m_InstrumentName2;

                    case Screen.VRange1:
                    case Screen.VRange2:
                    case Screen.State1:
                    case Screen.State2:
                        return is2;

                    case Screen.VRange:
                    case Screen.State:
                        return is1;

                    case Screen.Monitor1:
                        // Example with two channels: channel 1 Monitoring and channel 2 Idle shows
                        // Monitor1 and skips Monitor2.
                        return is2 ? acquiring1 : false;

                    case Screen.Monitor2:
                        return is2 ? acquiring2 : false;

                    case Screen.Monitor:
                        return is1 ? acquiring : false;

                    case Screen.Params1:
                        return is2 ? injecting1 : false;

                    case Screen.Params2:
                        return is2 ? injecting2 : false;

                    case Screen.Params:
                        return is1 ? injecting : false;

                    case Screen.Injection1:
                        // Example with two channels on differently named instruments and channel 1
                        // in WaitInject: Injection1 is shown and the combined Injection screen is
                        // hidden.
                        return injecting1 ? is2 && m_InstrumentName1 != m_InstrumentName2 : false;

                    case Screen.Injection2:
                        return injecting2 ? is2 && m_InstrumentName1 != m_InstrumentName2 : false;

                    case Screen.Injection:
                        // One channel, or two channels sharing an instrument name, use the
                        // combined screen, which merges both channels' injection info.
                        return injecting && (is1 || m_InstrumentName1 == m_InstrumentName2);
                }

                // Firmware, Relay and Input fall through to here and are always relevant. This
                // guarantees that the search loops in NextScreen and PreviousScreen stop within
                // one full turn of the 21 screens.
                return true;
            }
        }

        internal int CurrentChannelContext
        {
            get
            {
                // Returns 1 or 2 for a numbered per-channel screen, and -1 for shared or
                // single-channel screens.
                switch ((Screen) CurrentScreenIndex)
                {
                    case Screen.Home1:
                    case Screen.VRange1:
                    case Screen.State1:
                    case Screen.Monitor1:
                    case Screen.Params1:
                    case Screen.Injection1:
                        return 1;

                    case Screen.Home2:
                    case Screen.VRange2:
                    case Screen.State2:
                    case Screen.Monitor2:
                    case Screen.Params2:
                    case Screen.Injection2:
                        return 2;
                }

                return -1;
            }
        }

        public void Create(IDDK ddk, IDevice owner, Channel channel1, Channel channel2, Configuration configuration)
        {
            #region LED
            // Integer property limited to 0 through 3, with named values Off, Green, Red and
            // Amber.
            m_SymLed = owner.CreateProperty("LED",
                                            Properties.Resources.Desc_LED,
                                            ddk.CreateInt(0, 3));

            m_SymLed.DataType.AddNamedValue(Properties.Resources.LED_Off, 0);
            m_SymLed.DataType.AddNamedValue(Properties.Resources.LED_Green, 1);
            m_SymLed.DataType.AddNamedValue(Properties.Resources.LED_Red, 2);
            m_SymLed.DataType.AddNamedValue(Properties.Resources.LED_Amber, 3);

            m_SymLed.Writeable = false;
            #endregion

            #region State
            // The range covers the State values up to and including PortAcquiring.
            ITypeInt typeState = ddk.CreateInt(0, (int) State.PortAcquiring);
            // The display names map WaitSolvent to pre-run and WaitNext to post-run, matching
            // StateToString.
            typeState.AddNamedValue(Properties.Resources.A2D_Idle, (int) State.Idle);
            typeState.AddNamedValue(Properties.Resources.A2D_Monitoring, (int) State.Monitoring);
            typeState.AddNamedValue(Properties.Resources.A2D_WaitInject, (int) State.WaitInject);
            typeState.AddNamedValue(Properties.Resources.A2D_PreRun, (int) State.WaitSolvent);
            typeState.AddNamedValue(Properties.Resources.A2D_Acquiring, (int) State.Acquiring);
            typeState.AddNamedValue(Properties.Resources.A2D_PostRun, (int) State.WaitNext);
            typeState.AddNamedValue(Properties.Resources.A2D_PortAcquiring, (int) State.PortAcquiring);

            m_SymState = owner.CreateProperty("State",
                                              Properties.Resources.Desc_A2DState,
                                              typeState);

            m_SymState.Writeable = false;

            // Make the base device state automatically audited.
            m_SymState.AuditLevel = AuditLevel.ApplicationReadOnly | AuditLevel.ApplicationUserModifiable;

            // The same integer type is reused for each channel's State property, so all three
            // carry the same range and names.
            if (SharingModes.Disabled != configuration.AcquisitionMode && null != channel1.Device)
            {
                m_SymState1 = channel1.Device.CreateProperty("State",
                                                             Properties.Resources.Desc_A2DState,
                                                             typeState);

                m_SymState1.Writeable = false;
            }

            if (SharingModes.Disabled != configuration.AcquisitionMode2 && null != channel2.Device)
            {
                m_SymState2 = channel2.Device.CreateProperty("State",
                                                             Properties.Resources.Desc_A2DState,
                                                             typeState);

                m_SymState2.Writeable = false;
            }
            #endregion

            #region Screen
            // Read-only mirror of the device's screen text. UpdateStatus and Connect set it from
            // what the device reports, not from the cache.
            m_SymScreen = owner.CreateProperty("Screen",
                                               Properties.Resources.Desc_Screen,
                                               ddk.CreateString(34));

            m_SymScreen.Writeable = false;
            #endregion

            // Save off so that we don't have to keep calling back out to the configuration.
            m_Has8Relays = configuration.Has8Relays;
        }

        public void Connect(IA2DDevice a2D, string instrumentName1, string instrumentName2)
        {
            // The device and names must be set before SetScreen, because the relevance rules and
            // the Home text read them.
            m_A2D = a2D;
            m_InstrumentName1 = instrumentName1;
            m_InstrumentName2 = instrumentName2;

            // Starts at Home1, and SetScreen moves forward to the first screen that fits this
            // setup.
            SetScreen(Screen.Home1);

            m_SymLed.Update((int) m_A2D.LED);
            m_SymScreen.Update(m_A2D.Screen);
            UpdateVoltageRange();
            // Resets both channels to Idle, which also resets the owner's State property to Idle.
            UpdateAcquisitionState(1, State.Idle);
            UpdateAcquisitionState(2, State.Idle);
        }

        public void Disconnect()
        {
            // Cached screen text and the last channel values are kept. Later updates still change
            // the stored values but write nothing to a device.
            m_A2D = null;
        }

        // Host thread only.
        internal void UpdateStatus(StatusMonitorBlock s)
        {
            // Stored before any redraw, because the Relay and Input screens format their text from
            // this block.
            m_Status = s;

            if (s.RelaysChanged)
                UpdateScreen(Screen.Relay);

            if (s.InputsChanged)
                UpdateScreen(Screen.Input);

            // A press inside the cool-down window is ignored. If both buttons are set, right
            // (next) is acted on.
            if (s.ButtonsChanged && m_TimeNextButtonPressOk <= DateTime.Now)
            {
                if (s.RightButtonPressed)
                    NextScreen();
                else if (s.LeftButtonPressed)
                    PreviousScreen();

                // Add a "cool down" time before the user can press a button again.
                m_TimeNextButtonPressOk = DateTime.Now.AddMilliseconds(200);
            }

            // The property follows the text the device reports, so a write made by UpdateScreen
            // appears here only once a status block reports the change.
            if (s.ScreenChanged)
                m_SymScreen.Update(s.Screen);

            if (s.LedChanged)
                m_SymLed.Update((int)s.LED);
        }

        // Host thread only.
        internal void UpdateAcquisitionSignal(int channelNumber, double mV)
        {
            // Channel 1 also feeds the single-channel Monitor screen. Any other channel number is
            // ignored. Calling UpdateScreen for several screens is cheap, because only the one on
            // display is redrawn.
            if (1 == channelNumber)
            {
                m_Mv1 = mV;

                UpdateScreen(Screen.Monitor1);
                UpdateScreen(Screen.Monitor);
            }
            else if (2 == channelNumber)
            {
                m_Mv2 = mV;

                UpdateScreen(Screen.Monitor2);
            }
        }

        // Host thread only.
        internal void UpdateRetentionTime(int channelNumber, double rt)
        {
            if (1 == channelNumber)
            {
                m_Rt1 = rt;

                UpdateScreen(Screen.State1);
                UpdateScreen(Screen.State);
            }
            else if (2 == channelNumber)
            {
                m_Rt2 = rt;

                UpdateScreen(Screen.State2);
            }
        }

        // Host thread only.
        internal void UpdateAcquisitionState(int channelNumber, State state)
        {
            // A state change redraws the state screens but does not re-check relevance, so the
            // screen on display stays until the user navigates away from it.
            if (1 == channelNumber)
            {
                m_State1 = state;
                if (null != m_SymState1)
                    m_SymState1.Update((int) m_State1);
                
                UpdateScreen(Screen.State1);
                UpdateScreen(Screen.State);
            }
            else if (2 == channelNumber)
            {
                m_State2 = state;
                if (null != m_SymState2)
                    m_SymState2.Update((int) m_State2);
                
                UpdateScreen(Screen.State2);
            }

            // Runs for any channel number, so the owner's State property is always re-sent from
            // the two stored states.
            m_SymState.Update((int) DerivedDeviceState);
        }

        // Host thread only.
        internal void UpdateAcquisitionRate(int channelNumber, double rate)
        {
            if (1 == channelNumber)
            {
                // Rate and time both feed the Params screens, which show the stored time together
                // with the stored rate.
                m_Rate1 = rate;

                UpdateScreen(Screen.Params1);
                UpdateScreen(Screen.Params);
            }
            else if (2 == channelNumber)
            {
                m_Rate2 = rate;

                UpdateScreen(Screen.Params2);
            }
        }

        // Host thread only.
        internal void UpdateAcquisitionTime(int channelNumber, double time)
        {
            if (1 == channelNumber)
            {
                m_Time1 = time;

                UpdateScreen(Screen.Params1);
                UpdateScreen(Screen.Params);
            }
            else if (2 == channelNumber)
            {
                m_Time2 = time;

                UpdateScreen(Screen.Params2);
            }
        }

        // Host thread only.
        internal void UpdateInjectionInfo(int channelNumber, string sequence, int injection)
        {
            // Either channel redraws the combined Injection screen, because that screen falls back
            // to channel 2's values when channel 1 has none.
            if (1 == channelNumber)
            {
                m_SeqName1 = sequence;
                m_InjNo1 = injection;

                UpdateScreen(Screen.Injection);
                UpdateScreen(Screen.Injection1);
            }
            else if (2 == channelNumber)
            {
                m_SeqName2 = sequence;
                m_InjNo2 = injection;

                UpdateScreen(Screen.Injection);
                UpdateScreen(Screen.Injection2);
            }
        }

        // Driver or host thread.
        internal void UpdateVoltageRange()
        {
            if (null != m_A2D)
            {
                // Channel 1 is read without a check. When no second channel exists, its range
                // becomes 1. Without a device, the values stored earlier are redrawn.
                m_VRange1 = m_A2D.Channel1.VoltageRangeV;
                m_VRange2 = (null != m_A2D.Channel2 ? m_A2D.Channel2.VoltageRangeV : 1);
            }

            UpdateScreen(Screen.VRange1);
            UpdateScreen(Screen.VRange2);
            UpdateScreen(Screen.VRange);
        }

        // Host thread only.
        internal void SetScreen(Screen screen)
        {
            // If the requested screen does not fit the current setup, NextScreen searches forward
            // and draws the first one that fits.
            m_ScreenIndex = (int) screen;

            if (!IsCurrentScreenRelevant)
            {
                NextScreen();
                return;
            }

            UpdateScreen((Screen)CurrentScreenIndex);
        }

        // Host thread only.
        private void NextScreen()
        {
            // The index always moves at least once and is never wrapped here; CurrentScreenIndex
            // reduces it on each read. For example, index 21 reads as Home1.
            do
            {
                m_ScreenIndex++;
            } while (!IsCurrentScreenRelevant);

            UpdateScreen((Screen) CurrentScreenIndex);
        }

        // Host thread only.
        private void PreviousScreen()
        {
            do
            {
                // From Home1 (index 0), one step back gives -1, which reads as 20 (Injection) if
                // that screen is relevant.
                m_ScreenIndex--;
            } while (!IsCurrentScreenRelevant);

            UpdateScreen((Screen) CurrentScreenIndex);
        }

        private void UpdateScreen(Screen screen) 
        {
            // Does nothing unless screen is the one on display, so callers can notify every screen
            // a value feeds without checking which one is shown.
            if (CurrentScreenIndex == (int)screen)
            {
                // Default layout: left text left-aligned in 16 columns, argument 2 right-aligned
                // in 16. The right variable is not placed in this layout.
                string format = "{0,-16}{2,16}";
                string left = string.Empty;
                string right = string.Empty;
                string suffix = string.Empty;
                // When false, the cached string for a Home or Firmware screen is reused and only
                // the device write below runs.
                bool stale = true;

                switch (screen)
                {
                    case Screen.Home1:
                        stale = (null == m_Screens[(int) screen]);
                        if (stale)
                        {
                            // Produces "Ch1 ", the instrument name right-aligned in 12 columns,
                            // then the machine name right-aligned in 16.
                            format = "Ch{0} {1,12}{2,16}";

                            left = "1";
                            // Alignment pads but never truncates, so names are cut to the field
                            // width first to keep the line length fixed.
                            right = LeftSubString(m_InstrumentName1, 12);
                            suffix = LeftSubString(Environment.MachineName, 16);
                        }
                        break;

                    case Screen.Home2:
                        stale = (null == m_Screens[(int) screen]);
                        if (stale)
                        {
                            format = "Ch{0} {1,12}{2,16}";

                            left = "2";
                            right = LeftSubString(m_InstrumentName2, 12);
                            suffix = LeftSubString(Environment.MachineName, 16);
                        }
                        break;
                    
                    case Screen.Home:
                        stale = (null == m_Screens[(int) screen]);
                        if (stale)
                        {
                            // Instrument name left-aligned in 13 columns, a space, a two-column
                            // suffix, then the machine name in 16 columns.
                            format = "{0,-13} {1,2}{2,16}";

                            left = LeftSubString(m_InstrumentName1, 13);
                            right = Properties.Resources.Screen_Suffix_On;
                            suffix = LeftSubString(Environment.MachineName, 16);
                        }
                        break;

                    case Screen.VRange1:
                        left = string.Format(Properties.Resources.Screen_ChanRangeFormat, 1);
                        suffix = string.Format(Properties.Resources.Screen_VoltageFormat, m_VRange1);
                        break;

                    case Screen.VRange2:
                        left = string.Format(Properties.Resources.Screen_ChanRangeFormat, 2);
                        suffix = string.Format(Properties.Resources.Screen_VoltageFormat, m_VRange2);
                        break;

                    case Screen.VRange:
                        left = Properties.Resources.Screen_Range;
                        suffix = string.Format(Properties.Resources.Screen_VoltageFormat, m_VRange1);
                        break;

                    case Screen.Relay:
                        left = Properties.Resources.Screen_Relays;
                        if (false == m_Has8Relays)
                        {
                            // Four right-aligned fields of four columns each fill exactly one
                            // 16-column half.
                            suffix = string.Format("{0,4}{1,4}{2,4}{3,4}",
                                                   OnOff(m_Status.Relay1),
                                                   OnOff(m_Status.Relay2),
                                                   OnOff(m_Status.Relay3),
                                                   OnOff(m_Status.Relay4));
                        }
                        else
                        {
                            // Eight digits with seven spaces make 15 characters, for example "1 0
                            // 1 1 0 0 0 0", which the default layout pads with one leading space.
                            suffix = string.Format("{0} {1} {2} {3} {4} {5} {6} {7}",
                                                   OneZero(m_Status.Relay1),
                                                   OneZero(m_Status.Relay2),
                                                   OneZero(m_Status.Relay3),
                                                   OneZero(m_Status.Relay4),
                                                   OneZero(m_Status.Relay5),
                                                   OneZero(m_Status.Relay6),
                                                   OneZero(m_Status.Relay7),
                                                   OneZero(m_Status.Relay8));
                        }
                        break;

                    case Screen.Input:
                        left = Properties.Resources.Screen_Inputs;
                        suffix = string.Format("{0} {1} {2} {3} {4} {5} {6} {7}",
                                               OneZero(m_Status.Input1),
                                               OneZero(m_Status.Input2),
                                               OneZero(m_Status.Input3),
                                               OneZero(m_Status.Input4),
                                               OneZero(m_Status.Input5),
                                               OneZero(m_Status.Input6),
                                               OneZero(m_Status.Input7),
                                               OneZero(m_Status.Input8));
                        break;

                    case Screen.State1:
                        left = string.Format(Properties.Resources.Screen_ChanStateFormat, 1);
                        suffix = StateScreenDetail(m_State1, m_Time1, m_Rt1);
                        break;

                    case Screen.State2:
                        left = string.Format(Properties.Resources.Screen_ChanStateFormat, 2);
                        suffix = StateScreenDetail(m_State2, m_Time2, m_Rt2);
                        break;

                    case Screen.State:
                        left = Properties.Resources.Screen_State;
                        suffix = StateScreenDetail(m_State1, m_Time1, m_Rt1);
                        break;

                    case Screen.Monitor1:
                        left = string.Format(Properties.Resources.Screen_ChanSignalFormat, 1);
                        // Because relevance is checked only on navigation, this screen can still
                        // be on display after the channel leaves a live state, and it then shows
                        // the not-applicable text.
                        if (m_State1 == State.Monitoring || m_State1 == State.PortAcquiring ||
                            m_State1 == State.Acquiring)
                        {
                            suffix = string.Format(Properties.Resources.Screen_SignalFormat, m_Mv1);
                        }
                        else
                        {
                            suffix = Properties.Resources.Screen_NotApplicable;
                        }
                        break;

                    case Screen.Monitor2:
                        left = string.Format(Properties.Resources.Screen_ChanSignalFormat, 2);
                        if (m_State2 == State.Monitoring || m_State2 == State.PortAcquiring ||
                            m_State2 == State.Acquiring)
                        {
                            suffix = string.Format(Properties.Resources.Screen_SignalFormat, m_Mv2);
                        }
                        else
                        {
                            suffix = Properties.Resources.Screen_NotApplicable;
                        }
                        break;

                    case Screen.Monitor:
                        left = Properties.Resources.Screen_Signal;
                        if (m_State1 == State.Monitoring || m_State1 == State.PortAcquiring ||
                            m_State1 == State.Acquiring)
                        {
                            suffix = string.Format(Properties.Resources.Screen_SignalFormat, m_Mv1);
                        }
                        else
                        {
                            suffix = Properties.Resources.Screen_NotApplicable;
                        }
                        break;

                    case Screen.Firmware:
                        stale = (null == m_Screens[(int) screen]);
                        // The firmware text is read from the device the first time this screen is
                        // drawn and reused after that.
                        if (stale && null != m_A2D)
                        {
                            left = Properties.Resources.Screen_Firmware;
                            suffix = m_A2D.FirmwareVersion;
                        }
                        break;

                    case Screen.Params1:
                        left = string.Format(Properties.Resources.Screen_ChanParametersFormat, 1);
                        suffix = string.Format(Properties.Resources.Screen_ParamsFormat, m_Time1, m_Rate1);
                        break;

                    case Screen.Params2:
                        left = string.Format(Properties.Resources.Screen_ChanParametersFormat, 2);
                        suffix = string.Format(Properties.Resources.Screen_ParamsFormat, m_Time2, m_Rate2);
                        break;

                    case Screen.Params:
                        left = Properties.Resources.Screen_Parameters;
                        suffix = string.Format(Properties.Resources.Screen_ParamsFormat, m_Time1, m_Rate1);
                        break;

                    case Screen.Injection1:
                        // Same layout as Home1, with the injection text in place of the instrument
                        // name and the sequence name on the right.
                        format = "Ch{0} {1,12}{2,16}";

                        left = "1";
                        right = string.Format(Properties.Resources.Screen_InjectionFormat, m_InjNo1);
                        suffix = LeftSubString(m_SeqName1 ?? string.Empty, 16);
                        break;

                    case Screen.Injection2:
                        format = "Ch{0} {1,12}{2,16}";

                        left = "2";
                        right = string.Format(Properties.Resources.Screen_InjectionFormat, m_InjNo2);
                        suffix = LeftSubString(m_SeqName2 ?? string.Empty, 16);
                        break;

                    case Screen.Injection:
                        format = "{0,-13} {1,2}{2,16}";

                        left = string.Format(Properties.Resources.Screen_InjectionFormat,
                                             m_InjNo1 != 0 ? m_InjNo1 : m_InjNo2);
                        right = Properties.Resources.Screen_Suffix_of;
                        suffix = LeftSubString(m_SeqName1 ?? m_SeqName2 ?? string.Empty, 16);
                        break;
                }

                if (stale)
                    m_Screens[(int) screen] = string.Format(format,
                                                            left,
                                                            right,
                                                            suffix);

                if (null != m_A2D)
                {
                    // Compares with the device's current text and writes only when it differs, so
                    // repeated updates of an unchanged screen cause no writes.
                    if (m_Screens[(int) screen] != m_A2D.Screen)
                    {
                        m_A2D.Screen = m_Screens[(int) screen];
                    }
                }
            }
        }

        private static string StateToString(State state)
        {
            switch (state)
            {
                // Covers Idle and any value outside the declared states.
                default:
                    return Properties.Resources.Screen_State_Idle;

                case State.Monitoring:
                    return Properties.Resources.Screen_State_Monitoring;

                case State.WaitInject:
                    return Properties.Resources.Screen_State_WaitInject;

                case State.WaitSolvent:
                    return Properties.Resources.Screen_State_Prerun;

                case State.Acquiring:
                    return Properties.Resources.Screen_State_Acquiring;

                case State.WaitNext:
                    return Properties.Resources.Screen_State_Postrun;

                case State.PortAcquiring:
                    return Properties.Resources.Screen_State_PortAcquiring;
            }
        }

        private static string OnOff(bool on)
        {
            return on ? Properties.Resources.Screen_Relay_On : Properties.Resources.Screen_Relay_Off;
        }

        private static string OneZero(bool one)
        {
            return one ? "1" : "0";
        }

        private static string LeftSubString(string str, int len)
        {
            // Cuts str to at most len characters, for example ("InstrumentOne1", 12) gives
            // "InstrumentOn". Length is read directly, so callers coalesce possibly null sequence
            // names to an empty string.
            return str.Length > len ? str.Substring(0, len) : str;
        }

        private static string StateScreenDetail(State state, double time, double rt)
        {
            // For Acquiring, a positive run time selects the channel format with retention time
            // and run time. Zero or a negative value selects the port format with retention time
            // only. Every other state shows its name.
            if (state == State.Acquiring)
            {
                return time > 0.0 ? string.Format(Properties.Resources.Screen_AcquiringChannelFormat, rt, time) :
                                    string.Format(Properties.Resources.Screen_AcquiringPortFormat, rt);
            }
            
            return StateToString(state);
        }
        #endregion
    }
}
