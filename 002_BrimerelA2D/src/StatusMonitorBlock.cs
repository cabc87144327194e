using System;

namespace Brimerel.A2D
{
    /// <summary>
    /// Represents the status monitor data block sent by the device.
    /// </summary>
    public struct StatusMonitorBlock
    {
        /// <summary>
        /// The three masks are kept as int, but only their low 8 bits are packed by ToUInt32.
        /// </summary>
        private int m_Relays;       // 8 bits
        private int m_Inputs;       // 8 bits
        private int m_Buttons;      // 8 bits
        private readonly string m_Screen;
        private readonly LedColours m_Led;
        private readonly LedStates m_Led1;
        private readonly LedStates m_Led2;
        private readonly bool m_RelaysUpdated;
        private readonly bool m_InputsUpdated;
        private readonly bool m_ButtonsUpdated;
        private readonly bool m_ScreenUpdated;
        private readonly bool m_LedUpdated;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="old">The previous state of the device.</param>
        /// <param name="relays">The state of the device relays 1-8.</param>
        /// <param name="inputs">The state of the device inputs 1-8.</param>
        /// <param name="buttons">The state of the device buttons.</param>
        /// <param name="screen">The current contents of the device screen.</param>
        /// <param name="led">The current state of the device LED.</param>
        /// <param name="led1">The current state of the channel 1 LED.</param>
        /// <param name="led2">The current state of the channel 2 LED.</param>
        public StatusMonitorBlock(StatusMonitorBlock old, int relays, int inputs, int buttons, 
            string screen, LedColours led, LedStates led1, Nullable<LedStates> led2)
        {
            // Each Updated flag compares against old. With default(StatusMonitorBlock) as old, any
            // non-zero mask, non-null screen or lit LED counts as changed.
            m_Relays = relays;
            m_Inputs = inputs;
            m_Buttons = buttons;
            m_Screen = screen;
            m_Led = led;
            m_Led1 = led1;
            // A missing channel 2 LED is stored as Off, so a device without one never flags a
            // change through LED2.
            m_Led2 = led2.HasValue ? (LedStates)led2 : LedStates.Off;

            m_RelaysUpdated = old.Relays != m_Relays;
            m_InputsUpdated = old.Inputs != m_Inputs;
            m_ButtonsUpdated = old.Buttons != m_Buttons;
            // String == compares contents, so an unchanged message is not flagged. Null and empty
            // still count as different.
            m_ScreenUpdated = old.Screen != m_Screen;
            // One flag covers the device LED and both channel LEDs.
            m_LedUpdated = old.LED1 != m_Led1 || old.LED2 != m_Led2 || old.LED != m_Led;
        }

        /// <summary>
        /// Used for button-only updates. Everything else is copied from old, so only ButtonsChanged
        /// can be true.
        /// </summary>
        public StatusMonitorBlock(StatusMonitorBlock old, int buttons)
        {
            m_Relays = old.Relays;
            m_Inputs = old.Inputs;
            m_Buttons = buttons;
            m_Screen = old.Screen;
            m_Led = old.LED;
            m_Led1 = old.LED1;
            m_Led2 = old.LED2;

            m_RelaysUpdated = m_InputsUpdated = m_ScreenUpdated = m_LedUpdated = false;
            m_ButtonsUpdated = old.Buttons != m_Buttons;
        }

        /// <summary>
        /// Was anything in this block updated.
        /// </summary>
        public bool SomethingChanged
        {
            get { return m_RelaysUpdated || m_InputsUpdated || m_ButtonsUpdated || m_ScreenUpdated || m_LedUpdated; }
        }

        /// <summary>
        /// Was the relay state updated.
        /// </summary>
        public bool RelaysChanged
        {
            get { return m_RelaysUpdated; }
        }
        /// <summary>
        /// Was the input state updated.
        /// </summary>
        public bool InputsChanged
        {
            get { return m_InputsUpdated; }
        }
        /// <summary>
        /// Was the button state updated.
        /// </summary>
        public bool ButtonsChanged
        {
            get { return m_ButtonsUpdated; }
        }
        /// <summary>
        /// Was the screen contents updated.
        /// </summary>
        public bool ScreenChanged
        {
            get { return m_ScreenUpdated; }
        }
        /// <summary>
        /// Was the LED state updated.
        /// </summary>
        public bool LedChanged
        {
            get { return m_LedUpdated; }
        }

        /// <summary>
        /// 8-bit relay state; for setting purposes only.
        /// </summary>
        public int Relays
        {
            get { return m_Relays; }
            // Setting a mask does not recompute the Updated flags; they reflect only the
            // constructor's comparison.
            set { m_Relays = value; }
        }

        /// <summary>
        /// Relay 1 state.
        /// </summary>
        public bool Relay1
        {
            // Relays 1-4 sit on bits 3-6, relays 5-7 on bits 0-2 and relay 8 on bit 7. For
            // example, only relay 1 on gives Relays 0x08, and only relay 5 on gives 0x01.
            get { return (m_Relays & (1 << 3)) != 0; }
            set
            {
                // This is a struct, so a setter changes only this copy. A block read from a
                // property must be assigned back for the change to stick.
                if (value)
                    m_Relays |= (1 << 3);
                else
                    m_Relays &= ~(1 << 3);
            }
        }
        /// <summary>
        /// Relay 2 state.
        /// </summary>
        public bool Relay2
        {
            get { return (m_Relays & (1 << 4)) != 0; }
            set
            {
                if (value)
                    m_Relays |= (1 << 4);
                else
                    m_Relays &= ~(1 << 4);
            }
        }
        /// <summary>
        /// Relay 3 state.
        /// </summary>
        public bool Relay3
        {
            get { return (m_Relays & (1 << 5)) != 0; }
            set
            {
                if (value)
                    m_Relays |= (1 << 5);
                else
                    m_Relays &= ~(1 << 5);
            }
        }
        /// <summary>
        /// Relay 4 state.
        /// </summary>
        public bool Relay4
        {
            get { return (m_Relays & (1 << 6)) != 0; }
            set
            {
                if (value)
                    m_Relays |= (1 << 6);
                else
                    m_Relays &= ~(1 << 6);
            }
        }
        /// <summary>
        /// Relay 5 state.
        /// </summary>
        public bool Relay5
        {
            // Relay 5 uses the lowest bit, not bit 4.
            get { return (m_Relays & (1 << 0)) != 0; }
            set
            {
                if (value)
                    m_Relays |= (1 << 0);
                else
                    m_Relays &= ~(1 << 0);
            }
        }
        /// <summary>
        /// Relay 6 state.
        /// </summary>
        public bool Relay6
        {
            get { return (m_Relays & (1 << 1)) != 0; }
            set
            {
                if (value)
                    m_Relays |= (1 << 1);
                else
                    m_Relays &= ~(1 << 1);
            }
        }
        /// <summary>
        /// Relay 7 state.
        /// </summary>
        public bool Relay7
        {
            get { return (m_Relays & (1 << 2)) != 0; }
            set
            {
                if (value)
                    m_Relays |= (1 << 2);
                else
                    m_Relays &= ~(1 << 2);
            }
        }
        /// <summary>
        /// Relay 8 state.
        /// </summary>
        public bool Relay8
        {
            get { return (m_Relays & (1 << 7)) != 0; }
            set
            {
                if (value)
                    m_Relays |= (1 << 7);
                else
                    m_Relays &= ~(1 << 7);
            }
        }

        /// <summary>
        /// 8-bit input state; for setting purposes only.
        /// </summary>
        public int Inputs
        {
            get { return m_Inputs; }
            set { m_Inputs = value; }
        }

        /// <summary>
        /// Input 1 state.
        /// </summary>
        public bool Input1
        {
            // Inputs map in order: input n is bit n-1. For example, 0x81 means inputs 1 and 8.
            get { return (m_Inputs & (1 << 0)) != 0; }
        }

        /// <summary>
        /// Input 2 state.
        /// </summary>
        public bool Input2
        {
            get { return (m_Inputs & (1 << 1)) != 0; }
        }

        /// <summary>
        /// Input 3 state.
        /// </summary>
        public bool Input3
        {
            get { return (m_Inputs & (1 << 2)) != 0; }
        }
        
        /// <summary>
        /// Input 4 state.
        /// </summary>
        public bool Input4
        {
            get { return (m_Inputs & (1 << 3)) != 0; }
        }

        /// <summary>
        /// Input 5 state.
        /// </summary>
        public bool Input5
        {
            get { return (m_Inputs & (1 << 4)) != 0; }
        }

        /// <summary>
        /// Input 6 state.
        /// </summary>
        public bool Input6
        {
            get { return (m_Inputs & (1 << 5)) != 0; }
        }

        /// <summary>
        /// Input 7 state.
        /// </summary>
        public bool Input7
        {
            get { return (m_Inputs & (1 << 6)) != 0; }
        }

        /// <summary>
        /// Input 8 state.
        /// </summary>
        public bool Input8
        {
            get { return (m_Inputs & (1 << 7)) != 0; }
        }

        /// <summary>
        /// 8-bit button state; for setting purposes only.
        /// </summary>
        public int Buttons
        {
            get { return m_Buttons; }
            set { m_Buttons = value; }
        }

        /// <summary>
        /// Gets the Start button state.
        /// </summary>
        public bool StartButtonPressed
        {
            // Buttons use bits 0-3 for Start, Stop, Left and Right, then bits 4-7 for channel 1
            // Start/Stop and channel 2 Start/Stop.
            get { return (m_Buttons & (1 << 0)) != 0; }
        }

        /// <summary>
        /// Gets the Stop button state.
        /// </summary>
        public bool StopButtonPressed
        {
            get { return (m_Buttons & (1 << 1)) != 0; }
        }

        /// <summary>
        /// Gets the Left (or No) button state.
        /// </summary>
        public bool LeftButtonPressed
        {
            get { return (m_Buttons & (1 << 2)) != 0; }
        }

        /// <summary>
        /// Gets the Right (or Yes) button state.
        /// </summary>
        public bool RightButtonPressed
        {
            get { return (m_Buttons & (1 << 3)) != 0; }
        }
        
        /// <summary>
        /// Gets the Start button state for channel 1.
        /// </summary>
        public bool StartChannel1ButtonPressed
        {
            get { return (m_Buttons & (1 << 4)) != 0; }
        }

        /// <summary>
        /// Gets the Stop button state for channel 1.
        /// </summary>
        public bool StopChannel1ButtonPressed
        {
            get { return (m_Buttons & (1 << 5)) != 0; }
        }

        /// <summary>
        /// Gets the Start button state for channel 2.
        /// </summary>
        public bool StartChannel2ButtonPressed
        {
            get { return (m_Buttons & (1 << 6)) != 0; }
        }

        /// <summary>
        /// Gets the Stop button state for channel 2.
        /// </summary>
        public bool StopChannel2ButtonPressed
        {
            get { return (m_Buttons & (1 << 7)) != 0; }
        }

        /// <summary>
        /// Gets the current screen message.
        /// </summary>
        public string Screen
        {
            get { return m_Screen; }
        }

        /// <summary>
        /// Gets the current device LED state.
        /// </summary>
        public LedColours LED
        {
            get { return m_Led; }
        }

        /// <summary>
        /// Gets the current channel 1 LED state.
        /// </summary>
        public LedStates LED1
        {
            get { return m_Led1; }
        }

        /// <summary>
        /// Gets the current channel 2 LED state.
        /// </summary>
        public LedStates LED2
        {
            get { return m_Led2; }
        }

        /// <summary>
        /// Converts the data to bytes to be written to the device.
        /// </summary>
        public UInt32 ToUInt32()
        {
            // Packs relays into bits 0-7, inputs into 8-15 and buttons into 16-23. The screen and
            // LEDs are not included, and the top byte is always zero. For example, relays 0x08,
            // inputs 0x01 and buttons 0x02 give 0x00020108.
            UInt32 result = 0;
            result |= (UInt32)(this.m_Relays & 0xff);
            result |= (UInt32)((this.m_Inputs & 0xff) << 8);
            // Masking to 0xff stops stray high bits in one field spilling into the next field's
            // byte.
            result |= (UInt32)((this.m_Buttons & 0xff) << 16);

            return result;
        }
    }
}
