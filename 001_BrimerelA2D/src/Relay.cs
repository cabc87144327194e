/*
 * Drives one of eight A2D relays and reports its state back. Create adds a writable Open/Closed
 * property named RelayN on the owner. In Instrument mode it also adds a separate device with State
 * and Duration properties and Open/Close commands, while CreatePort adds a relay port in Port
 * mode. Every switching request ends in SwitchNow, which writes the A2D relay only while
 * connected, and Update reports the hardware states back to all targets. Timed switching uses one
 * one-shot timer that switches after the given seconds and is disposed when it fires, when it is
 * replaced, or on Dispose.
 */
using System;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;
using Brimerel.A2D.Properties;

namespace Brimerel.A2D
{
    class Relay : IDisposable
    {
        public Relay(uint relayNumber)
        {
            m_RelayNumber = relayNumber;
            // The callback delegate is built once and reused by every timer that SwitchAfter
            // creates.
            m_SwitchAfterHandler = HandleSwitchAfter;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the duration timer needs releasing; Dispose(false) does nothing.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                if (m_DurationTimer != null)
                {
                    m_DurationTimer.Dispose();
                    m_DurationTimer = null;
                }
            }
        }

        public void Create(IDDK ddk, IDevice owner, Configuration configuration)
        {
            ITypeInt symType = ddk.CreateInt(0, 1);
            symType.AddNamedValue("Open", 0);
            symType.AddNamedValue("Closed", 1);

            m_SymRelay = owner.CreateProperty(
                string.Format("Relay{0}", m_RelayNumber),
                string.Format(Resources.DescFormat_RelayState, m_RelayNumber),
                symType);
            m_SymRelay.OnSetProperty += new SetPropertyEventHandler(Relay_OnSetProperty);
            // Preflight sets reach the same handler, but only execution switches the relay, so a
            // preflight just accepts the value.
            m_SymRelay.OnPreflightSetProperty += new SetPropertyEventHandler(Relay_OnSetProperty);
            m_SymRelay.AuditLevel = ~AuditLevel.Expression;

            UnitConversion uc = new UnitConversion();

            Configuration.RelayConfiguration relay = configuration.Relays[m_RelayNumber - 1];

            if (relay.RelayMode == SharingModes.Instrument)
            {
                string instName = string.Format("{0}_Relay{1}", owner.Name, m_RelayNumber);
                m_Device = (relay.InstrumentId == 0) ?
                    ddk.CreateDevice(instName, String.Format(Resources.DescFormat_RelayDevice, m_RelayNumber)) :
                    ddk.CreateDeviceOnInstrument(instName, string.Format(Resources.DescFormat_RelayDevice, m_RelayNumber), relay.InstrumentId);
                m_Device.SetOwner(owner);

                m_PropertyState = m_Device.CreateProperty("State", Resources.Desc_RelayDeviceState, symType);
                m_PropertyState.OnSetProperty += new SetPropertyEventHandler(OnSetState);

                // Durations range from 0 to 59999.901 s. At the top of the range that is 59999901
                // ms, which still fits the int passed to the timer.
                ITypeDouble durType = ddk.CreateDouble(0, 59999.901, 2);
                durType.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.physUnitSeconds);

                m_PropertyDuration = m_Device.CreateProperty("Duration", Resources.Desc_Duration, durType);
                m_PropertyDuration.OnSetProperty += new SetPropertyEventHandler(OnSetDuration);

                m_CommandClose = m_Device.CreateCommand("Close", Resources.Desc_CloseCommand);
                m_CommandClose.OnCommand += new CommandEventHandler(OnCommandClose);
                m_CommandClose.AddParameter("Duration", Resources.Desc_Duration, durType);

                m_CommandOpen = m_Device.CreateCommand("Open", Resources.Desc_OpenCommand);
                m_CommandOpen.OnCommand += new CommandEventHandler(OnCommandOpen);
                m_CommandOpen.AddParameter("Duration", Resources.Desc_Duration, durType);

                Utils.CreateUniqueProperty(ddk, m_Device, "Relay", m_RelayNumber);
            }
        }

        public void CreatePort(IDDK ddk, IPortProvidingDriver provider, Configuration configuration)
        {
            if (configuration.Relays[m_RelayNumber - 1].RelayMode == SharingModes.Port)
            {
                m_RelayPort = ddk.CreateRelayPort(provider, string.Format("{0}_Relay{1}", configuration.DeviceName, m_RelayNumber));
                m_RelayPort.OnSetStatus += new IRelayPort_Provider_Handler_VB(Device_OnSetStatus);
            }
        }

        public void Connect(IA2DDevice a2D)
        {
            m_A2D = a2D;
        }

        public void Disconnect()
        {
            m_A2D = null;
        }

        /// <summary>
        /// Picks this relay's state out of the eight hardware states and reports it as 1 (Closed)
        /// or 0 (Open) to each existing target. Numbers outside 1..8 throw.
        /// </summary>
        public void Update(
            bool relay1, bool relay2, bool relay3, bool relay4,
            bool relay5, bool relay6, bool relay7, bool relay8)
        {
            bool value;

            switch (m_RelayNumber)
            {
                case 1: value = relay1; break;
                case 2: value = relay2; break;
                case 3: value = relay3; break;
                case 4: value = relay4; break;
                case 5: value = relay5; break;
                case 6: value = relay6; break;
                case 7: value = relay7; break;
                case 8: value = relay8; break;
                default: throw new ArgumentException(Resources.Error_InvalidRelay);
            }

            if (m_SymRelay != null)
                m_SymRelay.Update(value ? 1 : 0);
            if (m_PropertyState != null)
                m_PropertyState.Update(value ? 1 : 0);
            if (m_RelayPort != null)
                m_RelayPort.Update(value);
        }

        /// <summary>
        /// Non-int events and null values are ignored here, whereas OnSetState throws on them.
        /// </summary>
        private void Relay_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs evintArgs = args as SetIntPropertyEventArgs;

            if (evintArgs != null)
            {
                if (evintArgs.NewValue.HasValue)
                {
                    if (args.RunContext.IsExecution)
                    {
                        SwitchNow(evintArgs.NewValue.Value);
                    }
                }
            }
        }

        private void Device_OnSetStatus(bool newStatus)
        {
            SwitchNow(newStatus ? 1 : 0);
        }


        /// <summary>
        /// The direct cast throws InvalidCastException for a non-int event, and a null value throws
        /// ArgumentException.
        /// </summary>
        private static int IntEventArgValue(SetPropertyEventArgs e)
        {
            SetIntPropertyEventArgs evargs = (SetIntPropertyEventArgs)e;
            if (evargs.NewValue == null)
            {
                throw new ArgumentException(Resources.Error_UndefinedExpressionValue);
            }
            return evargs.NewValue.Value;
        }

        private static double DoubleEventArgValue(SetPropertyEventArgs e)
        {
            SetDoublePropertyEventArgs evargs = (SetDoublePropertyEventArgs)e;
            if (evargs.NewValue == null)
            {
                throw new ArgumentException(Resources.Error_UndefinedExpressionValue);
            }
            return evargs.NewValue.Value;
        }

        /// <summary>
        /// Returns null when the command carries no double value for the parameter, so Open and
        /// Close then switch without a timer. A value that is given but undefined throws.
        /// </summary>
        private double? DoubleParameterValue(CommandEventArgs e, string paramName)
        {
            double? value = null;
            IDoubleParameterValue doublePValue =
                e.ParameterValue(e.Command.FindParameter(paramName)) as IDoubleParameterValue;

            if (doublePValue != null)
            {
                if (doublePValue.Value == null)
                {
                    throw new ArgumentException(Resources.Error_UndefinedExpressionValue);
                }
                value = doublePValue.Value.Value;
            }
            return value;
        }

        private void OnSetState(SetPropertyEventArgs e)
        {
            SwitchNow(IntEventArgValue(e));
        }

        /// <summary>
        /// Only arms a timer and does not switch now. The target is the opposite of the current
        /// state: with State Open (0) and Duration 10 the relay closes after 10 s, and with Closed
        /// or no value yet it opens.
        /// </summary>
        private void OnSetDuration(SetPropertyEventArgs e)
        {
            double newDuration = DoubleEventArgValue(e);
            int newState = (m_PropertyState.Value != null && m_PropertyState.Value.Value == 0) ? 1 : 0;
            SwitchAfter(newDuration, newState);
        }

        /// <summary>
        /// The timer is armed before the immediate switch. Close with Duration 2.5 closes now (1)
        /// and opens again (0) after 2500 ms; without a Duration it only switches.
        /// </summary>
        private void OnCommandOpenClose(CommandEventArgs e, int newState)
        {
            double? newDur = DoubleParameterValue(e, "Duration");
            if (newDur != null)
            {
                double newDuration = newDur.Value;
                int newState1 = (newState == 0) ? 1 : 0;
                SwitchAfter(newDuration, newState1);
            }

            SwitchNow(newState);
        }

        private void OnCommandClose(CommandEventArgs e)
        {
            OnCommandOpenClose(e, 1);
        }

        private void OnCommandOpen(CommandEventArgs e)
        {
            OnCommandOpenClose(e, 0);
        }

        /// <summary>
        /// Shows the pending duration and cancels any running timer so that only the latest request
        /// acts. It then starts a one-shot timer (period -1) with the target state as its argument;
        /// fractional milliseconds are truncated by the int cast.
        /// </summary>
        private void SwitchAfter(double duration, int newState)
        {
            m_PropertyDuration.Update(duration);
            DisposeTimer();
            m_DurationTimer = new Timer(m_SwitchAfterHandler, newState, (int)(duration * 1000), -1);
        }

        /// <summary>
        /// Runs on a thread-pool thread. After switching it clears Duration to show nothing is
        /// pending, then releases the timer.
        /// </summary>
        private void HandleSwitchAfter(Object stateInfo)
        {
            SwitchNow((int)stateInfo);
            m_PropertyDuration.Update(null);
            DisposeTimer();
        }

        /// <summary>
        /// Does nothing while disconnected, so a request or timer that fires before Connect or
        /// after Disconnect has no effect on the hardware. Any nonzero state closes the relay.
        /// </summary>
        private void SwitchNow(int newState)
        {
            if (m_A2D != null)
            {
                switch (m_RelayNumber)
                {
                    case 1: m_A2D.Relay1 = newState != 0; break;
                    case 2: m_A2D.Relay2 = newState != 0; break;
                    case 3: m_A2D.Relay3 = newState != 0; break;
                    case 4: m_A2D.Relay4 = newState != 0; break;
                    case 5: m_A2D.Relay5 = newState != 0; break;
                    case 6: m_A2D.Relay6 = newState != 0; break;
                    case 7: m_A2D.Relay7 = newState != 0; break;
                    case 8: m_A2D.Relay8 = newState != 0; break;
                    default: throw new ArgumentException(Resources.Error_InvalidRelay);
                }
            }
        }

        private void DisposeTimer()
        {
            if (m_DurationTimer != null)
            {
                m_DurationTimer.Dispose();
                m_DurationTimer = null;
            }
        }

        private readonly uint m_RelayNumber;
        private readonly TimerCallback m_SwitchAfterHandler;
        private IA2DDevice m_A2D;
        private IDevice m_Device;
        private IIntProperty m_PropertyState;
        private IDoubleProperty m_PropertyDuration;
        private ICommand m_CommandClose;
        private ICommand m_CommandOpen;
        private Timer m_DurationTimer;
        private IIntProperty m_SymRelay;
        private IRelayPort_Provider m_RelayPort;
    }
}
