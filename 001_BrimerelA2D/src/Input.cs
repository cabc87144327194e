/*
 * Mirrors one of eight A2D digital inputs into the data system. Create always adds a read-only
 * Low/High property named InputN on the owner. In Instrument mode it also adds a separate owned
 * device with its own read-only State property, while CreatePort adds an input port in Port mode.
 * Update receives all eight hardware states and pushes this input's state to whichever of these
 * targets exist.
 */
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.A2D.Properties;

namespace Brimerel.A2D
{
    class Input
    {
        /// <summary>
        /// The number is 1-based. Create and CreatePort index the configuration with it minus one,
        /// and Update accepts only 1 to 8.
        /// </summary>
        public Input(uint inputNumber)
        {
            m_InputNumber = inputNumber;
        }

        public void Create(IDDK ddk, IDevice owner, Configuration configuration)
        {
            ITypeInt symType = ddk.CreateInt(0, 1);
            symType.AddNamedValue("Low", 0);
            symType.AddNamedValue("High", 1);

            m_SymInput = owner.CreateProperty(
                string.Format("Input{0}", m_InputNumber),
                string.Format(Resources.DescFormat_InputState, m_InputNumber),
                symType);
            m_SymInput.Writeable = false;
            m_SymInput.AuditLevel = ~AuditLevel.Expression;

            Configuration.InputConfiguration input = configuration.Inputs[m_InputNumber - 1];

            if (input.InputMode == SharingModes.Instrument)
            {
                string instName = string.Format("{0}_Input{1}", owner.Name, m_InputNumber);
                // An instrument id of 0 creates the device without an instrument; otherwise it is
                // placed on that instrument. For example, input 3 of device A2D becomes
                // A2D_Input3.
                m_Device = input.InstrumentId == 0 ?
                    ddk.CreateDevice(instName, string.Format(Resources.DescFormat_InputDevice, m_InputNumber)) :
                    ddk.CreateDeviceOnInstrument(instName, string.Format(Resources.DescFormat_InputDevice, m_InputNumber), input.InstrumentId);
                m_Device.SetOwner(owner);

                m_PropertyState = m_Device.CreateProperty("State", Resources.Desc_InputDeviceState, symType);
                m_PropertyState.Writeable = false;

                Utils.CreateUniqueProperty(ddk, m_Device, "Input", m_InputNumber);
            }
        }

        public void CreatePort(IDDK ddk, IPortProvidingDriver provider, Configuration configuration)
        {
            if (configuration.Inputs[m_InputNumber - 1].InputMode == SharingModes.Port)
            {
                m_InputPort = ddk.CreateInputPort(provider, string.Format("{0}_Input{1}", configuration.DeviceName, m_InputNumber));
            }
        }

        public void Connect(IA2DDevice a2D)
        {
        }

        public void Disconnect()
        {
        }

        public void Update(
            bool input1, bool input2, bool input3, bool input4,
            bool input5, bool input6, bool input7, bool input8)
        {
            bool value;

            // Any number outside 1..8 throws, so an Input built with 0 or 9 fails on its first
            // hardware update.
            switch (m_InputNumber)
            {
                case 1: value = input1; break;
                case 2: value = input2; break;
                case 3: value = input3; break;
                case 4: value = input4; break;
                case 5: value = input5; break;
                case 6: value = input6; break;
                case 7: value = input7; break;
                case 8: value = input8; break;
                default: throw new System.ArgumentException(Resources.Error_InvalidDigitalInput);
            }

            // True maps to 1 (High) and false to 0 (Low). Targets not created for this input's
            // mode stay null and are skipped.
            if (m_SymInput != null)
                m_SymInput.Update(value ? 1 : 0);
            if (m_PropertyState != null)
                m_PropertyState.Update(value ? 1 : 0);
            if (m_InputPort != null)
                m_InputPort.Update(value);
        }

        private readonly uint m_InputNumber;
        private IDevice m_Device;
        private IIntProperty m_PropertyState;
        private IIntProperty m_SymInput;
        private IInputPort_Provider m_InputPort;
    }
}
