/*
 * Drives one of four relay outputs of the instrument as a device with a State property, a Duration
 * property, and On and Off commands. Setting State, or running On or Off, sends the new level
 * through Driver.Main.TaskSend under an output name chosen by the relay id. A duration, given
 * through the Duration property or a command parameter, arms a one-shot timer that later sends the
 * opposite level and clears Duration. Arming a new timer discards any pending one. Create must run
 * first, since it sets the relay id and the symbols the handlers use.
 */
using System;
using System.Threading;
using CmHelpers;
using Mivotor.VWD3000.Properties;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

namespace Mivotor.VWD3000
{
    //=======================================================================
    //=======================================================================
    internal class VWD3000_Relay
    {
        //=======================================================================
        //=======================================================================
        public VWD3000_Relay(Driver driver)
        {
            // remember the components
            m_driver = driver;
        }
        //=======================================================================
        //=======================================================================
        public void Create(IDDK ddk, string deviceName, uint relay_id)
        {
            UnitConversion unitConversion = new UnitConversion();

            m_dev = ddk.CreateDevice(deviceName, Mivotor.VWD3000.Properties.Resources.hidRelay);
            m_dev.SetOwner(Driver.Main.Device);
            // Must be 1 to 4. Task_RelSwitch throws for any other id, but only when a switch is
            // first requested, not here.
            m_relay_id = relay_id;

            // create properties
            ITypeInt T = ddk.CreateInt(0, 1);
            T.AddNamedValue("Off", 0);
            T.AddNamedValue("On", 1);
            m_prop_State = Device.CreateProperty("State", Mivotor.VWD3000.Properties.Resources.hidStateR, T);
            // Writing State sends the level to the relay directly. In this class the property's
            // shown value changes only through the State setter.
            m_prop_State.OnSetProperty += new SetPropertyEventHandler(On_State);

            // This one type serves the Duration property and both command parameters: seconds from
            // 0 to 59999.901, with two decimals.
            ITypeDouble U = ddk.CreateDouble(0.0, 59999.901, 2);
            U.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.PhysUnitSeconds);
            m_prop_Duration = Device.CreateProperty("Duration", Mivotor.VWD3000.Properties.Resources.hidDuration, U);
            // Writing Duration does not switch now; it schedules a toggle after that many seconds
            // (see On_Duration).
            m_prop_Duration.OnSetProperty += new SetPropertyEventHandler(On_Duration);

            // create commands
            m_cmd_On = Device.CreateCommand("On", Mivotor.VWD3000.Properties.Resources.hidOn);
            m_cmd_On.OnCommand += new CommandEventHandler(On_On);
            // When no double parameter value comes back, On_On and On_Off skip the timed switch
            // back.
            m_cmd_On.AddParameter("Duration", Mivotor.VWD3000.Properties.Resources.hidDuration, U);

            m_cmd_Off = Device.CreateCommand("Off", Mivotor.VWD3000.Properties.Resources.hidOff);
            m_cmd_Off.OnCommand += new CommandEventHandler(On_Off);
            m_cmd_Off.AddParameter("Duration", Mivotor.VWD3000.Properties.Resources.hidDuration, U);
        }

        //=======================================================================
        //
        //=======================================================================
        private static int Int32FromIntEventArgs(SetPropertyEventArgs e)
        {
            // An undefined new value is rejected with ArgumentException, so no command reaches the
            // relay.
            SetIntPropertyEventArgs ie = e as SetIntPropertyEventArgs;

            // ensure that it's not undefined
            if (ie.NewValue == null)
            {
                throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
            }

            // dereference and return
            return ie.NewValue.Value; 
        }
        //=======================================================================
        //
        //=======================================================================
        private static double DoubleFromDoubleEventArgs(SetPropertyEventArgs e)
        {
            // Double counterpart of Int32FromIntEventArgs, used when Duration is written.
            SetDoublePropertyEventArgs ie = e as SetDoublePropertyEventArgs;

            // ensure that it's not undefined
            if (ie.NewValue == null)
            {
                throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
            }

            // dereference and return
            return ie.NewValue.Value;
        }

        //=======================================================================
        //
        //=======================================================================
        private void On_State(SetPropertyEventArgs e)
        {
            Task_RelSwitch(Int32FromIntEventArgs(e));
        }
        //=======================================================================
        //
        //=======================================================================
        private void On_Duration(SetPropertyEventArgs e)
        {
            double dur = DoubleFromDoubleEventArgs(e);
            // The target is the opposite of the shown State: 1 gives 0, and any other value gives
            // 1. Example: with State On, writing Duration 5 switches the relay Off 5 seconds
            // later.
            int current = (m_prop_State.Value.Value == 1) ? 0 : 1;
            SwitchAfter(dur, current);
        }
        //=======================================================================
        //
        //=======================================================================
        void On_On(CommandEventArgs e)
        {
            // set Duration to provided value
            IDoubleParameterValue dur = e.ParameterValue(m_cmd_On.FindParameter("Duration")) as IDoubleParameterValue;
            // A parameter that is present but undefined aborts the command before the relay is
            // touched.
            if (dur != null)
            {
                // ensure that it's not undefined
                if (dur.Value == null)
                {
                    throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
                }
            }

            // change state to On
            Task_RelSwitch(1);

            // On with a duration schedules a return to Off; the timer is armed after the
            // relay is switched on.
            if (dur != null)
            {
                SwitchAfter(dur.Value.Value, 0);
            }
        }
        //=======================================================================
        //
        //=======================================================================
        void On_Off(CommandEventArgs e)
        {
            // set Duration to provided value
            IDoubleParameterValue dur = e.ParameterValue(m_cmd_Off.FindParameter("Duration")) as IDoubleParameterValue;
            if (dur != null)
            {
                // ensure that it's not undefined
                if (dur.Value == null)
                {
                    throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
                }
            }

            // change state to Off
            Task_RelSwitch(0);

            // Off with a duration schedules a return to On after the given seconds; the timer is
            // armed after the relay is switched off.
            if (dur != null)
            {
                SwitchAfter(dur.Value.Value, 1);
            }
        }

        //=======================================================================
        //
        //=======================================================================
        private void SwitchAfter(double duration, int newState)
        {
            // Duration shows the pending delay until the timer fires and clears it.
            m_prop_Duration.Update(duration);
            // The callback receives newState as its state object. The timer fires once (period
            // Timeout.Infinite) after duration*1000 ms, truncated to int, so 2.5 s gives 2500 ms.
            TimerCallback timercallback = Task_RelSwitchDuration;

            // Any pending switch is cancelled first, so only the latest request takes effect.
            // Example: Off for 10 s, then On for 3 s, ends with one switch to Off after 3 s.
            if (m_durationTimer != null)
            {
                m_durationTimer.Dispose();
                m_durationTimer = null;
            }
            // create new timer (in msec)
            m_durationTimer = new Timer(timercallback, newState, (int)(duration * 1000), Timeout.Infinite);
        }

        //=======================================================================
        //
        //=======================================================================
        private void Task_RelSwitchDuration(Object stateInfo)
        {
            // Runs on a thread-pool thread, not on the thread that armed the timer. The state
            // object is the boxed int passed in SwitchAfter.
            int newstate = (int)stateInfo;
            Task_RelSwitch(newstate);
            // Clearing Duration shows that no timed switch is pending any more.
            m_prop_Duration.Update(null);
            // The timer has fired its only time, so it is disposed and the field cleared.
            if (m_durationTimer != null)
            {
                m_durationTimer.Dispose();
                m_durationTimer = null;
            }
        }

        //=======================================================================
        //
        //=======================================================================
        private void Task_RelSwitch(int newState)
        {
            // Relay ids 1 to 4 map to the output names Out1 to Out4. The level 0 or 1 is sent
            // unchanged.
            switch (m_relay_id)
            {
                case 1:
                    Driver.Main.TaskSend("Out1", newState);
                    break;
                case 2:
                    Driver.Main.TaskSend("Out2", newState);
                    break;
                case 3:
                    Driver.Main.TaskSend("Out3", newState);
                    break;
                case 4:
                    Driver.Main.TaskSend("Out4", newState);
                    break;
                // Any other id raises ArgumentException and sends nothing. This includes id 0,
                // left when Create never ran.
                default:
                    throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_taskRelSwitch_improperRelayId);
            }
        }


        // ===============================================================================
        // public properties
        // ===============================================================================

        internal IDevice Device { get { return m_dev; } }
        internal Driver Driver { get { return m_driver; } }

        /// <summary>
        /// Write-only mirror of the relay level. It is ignored before Create, since the property
        /// does not exist yet.
        /// </summary>
        internal int? State { set { if (m_prop_State != null) m_prop_State.Update(value); } }


        // ===============================================================================
        // data members
        // ===============================================================================
        private Driver m_driver = null;
        private IDevice m_dev = null;
        private uint m_relay_id;

        private IIntProperty m_prop_State;
        private IDoubleProperty m_prop_Duration;
        private ICommand m_cmd_On;
        private ICommand m_cmd_Off;
        /// <summary>
        /// Holds the single pending timed switch, or null when none is armed.
        /// </summary>
        private Timer m_durationTimer;
    }
}
