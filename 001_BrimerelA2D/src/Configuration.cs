/*
 * Keeps a device's driver settings in one XML document and exposes each setting as a typed
 * property that reads and writes the inner text of its element directly, so the document is the
 * only store and Xml always returns the current state. Assigning Xml reloads the document and
 * rebuilds every typed wrapper, and any parameter that is missing is appended with its default
 * value. The channel, relay and input views hold only the owning Configuration and an index, and
 * they forward to its flat properties or arrays, so they stay valid after a reload. The serial
 * number and the demo mode decide which channel-2 settings are reported and which hardware
 * features count as present.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Brimerel.A2D
{
    /// <summary>
    /// The constructor loads the default document before anything else, so every wrapper exists as
    /// soon as the object is built. Callers may replace the whole document through Xml at any later
    /// time.
    /// </summary>
    internal class Configuration
    {
        #region Constants

        internal const double DataScaleFactor = 0.0001;

        #endregion

        #region Fields

        /// <summary>
        /// A single instance serves the whole lifetime of the object. LoadXml replaces its content
        /// on each Xml assignment, and every wrapper's node belongs to it.
        /// </summary>
        private readonly XmlDocument m_XmlDoc = new XmlDocument();
        /// <summary>
        /// This is null when the loaded text has no top-level Configuration element. The Xml getter
        /// then returns an empty string.
        /// </summary>
        private XmlNode m_ConfigurationNode;
        /// <summary>
        /// Each wrapper below is replaced on every Xml assignment. Members with the 2 suffix hold
        /// the second channel's copy of the same setting.
        /// </summary>
        private StringConfigurationProperty m_DeviceName;
        private StringConfigurationProperty m_SerialNumber;
        private IntConfigurationProperty m_DemoMode;
        private IntConfigurationProperty m_VoltageRange;
        private IntConfigurationProperty m_VoltageRange2;
        private StringConfigurationProperty m_DemoFile;
        private StringConfigurationProperty m_DemoFile2;
        /// <summary>
        /// This value is persisted under the parameter name "AwaitStartSignal", not under a name
        /// that matches the field.
        /// </summary>
        private BoolConfigurationProperty m_InjectCommand;
        private BoolConfigurationProperty m_InjectCommand2;
        private BoolConfigurationProperty m_StartInput;
        private BoolConfigurationProperty m_StartInput2;
        private BoolConfigurationProperty m_ReadySignal;
        private BoolConfigurationProperty m_ReadySignal2;
        private IntConfigurationProperty m_AcquisitionMode;
        private IntConfigurationProperty m_AcquisitionMode2;
        private BoolConfigurationProperty m_IntegrateData;
        private BoolConfigurationProperty m_IntegrateData2;
        private LongConfigurationProperty m_InstrumentId;
        private LongConfigurationProperty m_InstrumentId2;
        private DoubleConfigurationProperty m_Offset;
        private DoubleConfigurationProperty m_Offset2;
        private DoubleConfigurationProperty m_ScaleFactor;
        private DoubleConfigurationProperty m_ScaleFactor2;
        private StringConfigurationProperty m_Unit;
        private StringConfigurationProperty m_Unit2;

        /// <summary>
        /// Each array has eight entries, and index 0 belongs to relay or input 1. The nested views
        /// index these arrays directly on every access.
        /// </summary>
        private LongConfigurationProperty[] m_RelayInstrumentIds;
        private LongConfigurationProperty[] m_InputInstrumentIds;
        private IntConfigurationProperty[] m_RelayModes;
        private IntConfigurationProperty[] m_InputModes;
        /// <summary>
        /// These views are built once in the constructor and are never rebuilt. They reach the
        /// current wrappers through the owning Configuration, so they keep working after a reload.
        /// </summary>
        private readonly RelayConfiguration[] m_RelayConfigurations;
        private readonly InputConfiguration[] m_InputConfigurations;
        private readonly ChannelConfiguration[] m_ChannelConfigurations;
        #endregion

        #region Constructors

        internal Configuration()
        {
            // Loading the default document first creates every wrapper and array. Without it, any
            // getter called right after construction would dereference a null wrapper.
            Xml = DefaultXmlConfiguration;
            // Channel numbers are 1-based. Only 1 selects the unsuffixed settings; any other
            // number selects the settings with the 2 suffix.
            m_ChannelConfigurations = new[] { new ChannelConfiguration(this, 1), new ChannelConfiguration(this, 2) };
            // setup relay meta data
            m_RelayConfigurations = new[]
            {
                new RelayConfiguration(this, 1),
                new RelayConfiguration(this, 2),
                new RelayConfiguration(this, 3),
                new RelayConfiguration(this, 4),
                new RelayConfiguration(this, 5),
                new RelayConfiguration(this, 6),
                new RelayConfiguration(this, 7),
                new RelayConfiguration(this, 8)
            };
            // setup input meta data
            m_InputConfigurations = new[]
            {
                new InputConfiguration(this, 1),
                new InputConfiguration(this, 2),
                new InputConfiguration(this, 3),
                new InputConfiguration(this, 4),
                new InputConfiguration(this, 5),
                new InputConfiguration(this, 6),
                new InputConfiguration(this, 7),
                new InputConfiguration(this, 8)
            };
        }
        #endregion

        #region Public properties

        /// <summary>
        /// The getter serialises the live document, so changes made through any typed property show
        /// up here immediately.
        /// </summary>
        internal string Xml
        {
            get
            {
                // cannot be null - but just in case.
                if (m_ConfigurationNode == null)
                {
                    return string.Empty;
                }
                // OuterXml of the Configuration element omits the XML declaration. It includes any
                // Parameter elements that the wrappers appended for missing settings.
                return m_ConfigurationNode.OuterXml;
            }
            set
            {
                // LoadXml discards the previous content. Malformed text throws XmlException, and
                // in that case none of the wrappers below is rebuilt.
                m_XmlDoc.LoadXml(value);

                // An absolute path, so only a root element named Configuration matches.
                m_ConfigurationNode = m_XmlDoc.SelectSingleNode("/Configuration");
                // Every wrapper must be rebuilt here, because the old ones point at nodes of the
                // replaced content. A default value is written only when the parameter is missing.
                // For example, "A2D_1" is used only if no DeviceName element is found, while the
                // embedded default document itself holds "A2D".
                m_DeviceName = new StringConfigurationProperty(m_XmlDoc, "DeviceName", "A2D_1");
                m_SerialNumber = new StringConfigurationProperty(m_XmlDoc, "SerialNumber", "000000");
                m_VoltageRange = new IntConfigurationProperty(m_XmlDoc, "VoltageRange", 1);
                m_VoltageRange2 = new IntConfigurationProperty(m_XmlDoc, "VoltageRange2", 1);
                m_DemoMode = new IntConfigurationProperty(m_XmlDoc, "DemoMode", 0);
                m_DemoFile = new StringConfigurationProperty(m_XmlDoc, "DemoFile", string.Empty);
                m_DemoFile2 = new StringConfigurationProperty(m_XmlDoc, "DemoFile2", string.Empty);
                // RequiresInjectCommand is stored under "AwaitStartSignal". AwaitStartInput has
                // its own, separate parameter.
                m_InjectCommand = new BoolConfigurationProperty(m_XmlDoc, "AwaitStartSignal", true);
                m_InjectCommand2 = new BoolConfigurationProperty(m_XmlDoc, "AwaitStartSignal2", true);
                m_StartInput = new BoolConfigurationProperty(m_XmlDoc, "AwaitStartInput", true);
                m_StartInput2 = new BoolConfigurationProperty(m_XmlDoc, "AwaitStartInput2", true);
                m_ReadySignal = new BoolConfigurationProperty(m_XmlDoc, "SendReadySignal", true);
                m_ReadySignal2 = new BoolConfigurationProperty(m_XmlDoc, "SendReadySignal2", true);
                m_AcquisitionMode = new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode", 0);
                m_AcquisitionMode2 = new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode2", 0);
                m_IntegrateData = new BoolConfigurationProperty(m_XmlDoc, "IntegrateData", true);
                m_IntegrateData2 = new BoolConfigurationProperty(m_XmlDoc, "IntegrateData2", true);
                m_InstrumentId = new LongConfigurationProperty(m_XmlDoc, "InstrumentId", 0);
                m_InstrumentId2 = new LongConfigurationProperty(m_XmlDoc, "InstrumentId2", 0);
                m_Offset = new DoubleConfigurationProperty(m_XmlDoc, "Offset", 0);
                m_Offset2 = new DoubleConfigurationProperty(m_XmlDoc, "Offset2", 0);
                m_ScaleFactor = new DoubleConfigurationProperty(m_XmlDoc, "ScaleFactor", 1);
                m_ScaleFactor2 = new DoubleConfigurationProperty(m_XmlDoc, "ScaleFactor2", 1);
                m_Unit = new StringConfigurationProperty(m_XmlDoc, "Unit", "mV");
                m_Unit2 = new StringConfigurationProperty(m_XmlDoc, "Unit2", "mV");

                // relay instrumentID properties
                m_RelayInstrumentIds = new[]
                {
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Relay1", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Relay2", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Relay3", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Relay4", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Relay5", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Relay6", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Relay7", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Relay8", 0)
                };

                // relay mode configuration properties
                m_RelayModes = new[]
                {
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Relay1", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Relay2", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Relay3", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Relay4", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Relay5", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Relay6", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Relay7", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Relay8", 0)
                };

                // inputs instrumentId properties
                m_InputInstrumentIds = new[]
                {
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Input1", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Input2", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Input3", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Input4", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Input5", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Input6", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Input7", 0),
                    new LongConfigurationProperty(m_XmlDoc, "InstrumentId_Input8", 0)
                };

                // input mode configuration properties
                m_InputModes = new[]
                {
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Input1", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Input2", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Input3", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Input4", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Input5", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Input6", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Input7", 0),
                    new IntConfigurationProperty(m_XmlDoc, "AcquisitionMode_Input8", 0)
                };
            }
        }

        /// <summary>
        /// Returns the same two-element array on every call; element 0 is channel 1.
        /// </summary>
        internal ChannelConfiguration[] Channels
        {
            get
            {
                return m_ChannelConfigurations;
            }
        }

        internal ChannelConfiguration Channel1
        {
            get
            {
                return m_ChannelConfigurations[0];
            }
        }

        internal ChannelConfiguration Channel2
        {
            get
            {
                return m_ChannelConfigurations[1];
            }
        }
        internal RelayConfiguration[] Relays
        {
            get
            {
                return m_RelayConfigurations;
            }
        }

        internal InputConfiguration[] Inputs
        {
            get
            {
                return m_InputConfigurations;
            }
        }

        internal string DeviceName
        {
            get
            {
                return m_DeviceName.Value;
            }
            set
            {
                m_DeviceName.Value = value;
            }
        }

        internal string SerialNumber
        {
            get
            {
                return m_SerialNumber.Value;
            }
            set
            {
                m_SerialNumber.Value = value;
            }
        }

        internal int VoltageRange
        {
            get
            {
                return m_VoltageRange.Value;
            }
            set
            {
                m_VoltageRange.Value = value;
            }
        }

        internal int VoltageRange2
        {
            get
            {
                return m_VoltageRange2.Value;
            }
            set
            {
                m_VoltageRange2.Value = value;
            }
        }

        /// <summary>
        /// Converts through the lookup tables below. For example, a VoltageRange of 5 reads as
        /// index 2, and setting index 3 stores 10. A stored range of 7 reads as index 0, and
        /// writing that index back stores 1.
        /// </summary>
        internal int VoltageRangeIndex
        {
            get
            {
                return VoltageRangeToIndex(VoltageRange);
            }
            set
            {
                VoltageRange = IndexToVoltageRange(value);
            }
        }

        internal int VoltageRangeIndex2
        {
            get
            {
                return VoltageRangeToIndex(VoltageRange2);
            }
            set
            {
                VoltageRange2 = IndexToVoltageRange(value);
            }
        }

        /// <summary>
        /// The stored integer is cast to the enum without any check. Text that cannot be parsed
        /// reads as 0.
        /// </summary>
        internal SimulationModes DemoMode
        {
            get
            {
                return (SimulationModes)m_DemoMode.Value;
            }
            set
            {
                m_DemoMode.Value = (int)value;
            }
        }

        /// <summary>
        /// Only the SineWave and Replay modes count as simulation. Every other stored value,
        /// including ones outside the enum, means real hardware.
        /// </summary>
        internal bool IsSimulationMode
        {
            get
            {
                return DemoMode == SimulationModes.SineWave || DemoMode == SimulationModes.Replay;
            }
        }

        internal string DemoFile
        {
            get
            {
                return m_DemoFile.Value;
            }
            set
            {
                m_DemoFile.Value = value;
            }
        }

        internal string DemoFile2
        {
            get
            {
                return m_DemoFile2.Value;
            }
            set
            {
                m_DemoFile2.Value = value;
            }
        }

        internal bool SendReadySignal
        {
            get
            {
                return m_ReadySignal.Value;
            }
            set
            {
                m_ReadySignal.Value = value;
            }
        }

        internal bool AwaitStartInput
        {
            get
            {
                return m_StartInput.Value;
            }
            set
            {
                m_StartInput.Value = value;
            }
        }

        /// <summary>
        /// Reads the "AwaitStartSignal" parameter. SynchronisationMode gives this flag priority
        /// over AwaitStartInput.
        /// </summary>
        internal bool RequiresInjectCommand
        {
            get
            {
                return m_InjectCommand.Value;
            }
            set
            {
                m_InjectCommand.Value = value;
            }
        }

        /// <summary>
        /// Each channel-2 signal getter ANDs the stored flag with Is2ChannelDevice, but the setter
        /// stores the raw value. On a single-channel device, writing true and then reading gives
        /// false, while True is still kept in the XML.
        /// </summary>
        internal bool SendReadySignal2
        {
            get
            {
                return Is2ChannelDevice && m_ReadySignal2.Value;
            }
            set
            {
                m_ReadySignal2.Value = value;
            }
        }

        internal bool AwaitStartInput2
        {
            get
            {
                return Is2ChannelDevice && m_StartInput2.Value;
            }
            set
            {
                m_StartInput2.Value = value;
            }
        }

        internal bool RequiresInjectCommand2
        {
            get
            {
                return Is2ChannelDevice && m_InjectCommand2.Value;
            }
            set
            {
                m_InjectCommand2.Value = value;
            }
        }

        /// <summary>
        /// Derived from the stored flags, with the inject command checked first; SendReadySignal is
        /// never consulted. For example, AwaitStartInput false with RequiresInjectCommand true
        /// reads as UncontrolledAs.
        /// </summary>
        internal SynchronisationModes SynchronisationMode
        {
            get
            {
                if (RequiresInjectCommand)
                {
                    return SynchronisationModes.UncontrolledAs;
                }
                
                if (AwaitStartInput)
                {
                    return SynchronisationModes.ControlledAs;
                }

                return SynchronisationModes.None;
            }
            set
            {
                // Each case writes all three flags so that the getter reads back the same mode.
                // For example, ControlledAs sets AwaitStartInput true and RequiresInjectCommand
                // false, which reads as ControlledAs. A value outside these three cases leaves
                // every flag unchanged.
                switch (value)
                {
                    case SynchronisationModes.None:
                        AwaitStartInput = false;
                        SendReadySignal = false;
                        RequiresInjectCommand = false;
                        break;
                    case SynchronisationModes.ControlledAs:
                        AwaitStartInput = true;
                        SendReadySignal = false;
                        RequiresInjectCommand = false;
                        break;
                    case SynchronisationModes.UncontrolledAs:
                        AwaitStartInput = true;
                        SendReadySignal = true;
                        RequiresInjectCommand = true;
                        break;
                }
            }
        }

        /// <summary>
        /// It reads through the gated channel-2 flags, so on a single-channel device it always
        /// returns None, whatever is stored.
        /// </summary>
        internal SynchronisationModes SynchronisationMode2
        {
            get
            {
                if (RequiresInjectCommand2)
                {
                    return SynchronisationModes.UncontrolledAs;
                }

                if (AwaitStartInput2)
                {
                    return SynchronisationModes.ControlledAs;
                }

                return SynchronisationModes.None;
            }
            set
            {
                switch (value)
                {
                    case SynchronisationModes.None:
                        AwaitStartInput2 = false;
                        // This goes through the ungated setter, so the stored values change even
                        // when the device has one channel.
                        SendReadySignal2 = false;
                        RequiresInjectCommand2 = false;
                        break;
                    case SynchronisationModes.ControlledAs:
                        AwaitStartInput2 = true;
                        SendReadySignal2 = false;
                        RequiresInjectCommand2 = false;
                        break;
                    case SynchronisationModes.UncontrolledAs:
                        AwaitStartInput2 = true;
                        SendReadySignal2 = true;
                        RequiresInjectCommand2 = true;
                        break;
                }
            }
        }

        /// <summary>
        /// The stored integer is cast to SharingModes without range checking. Unparseable text
        /// becomes 0.
        /// </summary>
        internal SharingModes AcquisitionMode
        {
            get
            {
                return (SharingModes)m_AcquisitionMode.Value;
            }
            set
            {
                m_AcquisitionMode.Value = (int)value;
            }
        }

        /// <summary>
        /// Reports Disabled for channel 2 unless the device counts as two-channel. The setter still
        /// stores the value it is given.
        /// </summary>
        internal SharingModes AcquisitionMode2
        {
            get
            {
                return Is2ChannelDevice ? (SharingModes)m_AcquisitionMode2.Value : SharingModes.Disabled;
            }
            set
            {
                m_AcquisitionMode2.Value = (int)value;
            }
        }

        internal bool IntegrateData
        {
            get
            {
                return m_IntegrateData.Value;
            }
            set
            {
                m_IntegrateData.Value = value;
            }
        }

        /// <summary>
        /// Unlike the channel-2 signal flags, this getter returns the stored value whether or not
        /// Is2ChannelDevice holds.
        /// </summary>
        internal bool IntegrateData2
        {
            get
            {
                return m_IntegrateData2.Value;
            }
            set
            {
                m_IntegrateData2.Value = value;
            }
        }

        internal long InstrumentId
        {
            get
            {
                return m_InstrumentId.Value;
            }
            set
            {
                m_InstrumentId.Value = value;
            }
        }

        internal long InstrumentId2
        {
            get
            {
                return m_InstrumentId2.Value;
            }
            set
            {
                m_InstrumentId2.Value = value;
            }
        }

        /// <summary>
        /// Parsed with the invariant culture. Text that fails to parse reads as 0.
        /// </summary>
        internal double Offset
        {
            get
            {
                return m_Offset.Value;
            }
            set
            {
                m_Offset.Value = value;
            }
        }

        internal double Offset2
        {
            get
            {
                return m_Offset2.Value;
            }
            set
            {
                m_Offset2.Value = value;
            }
        }

        /// <summary>
        /// Text that fails to parse reads as 0, not 1; the default of 1 is written only when the
        /// parameter is first created.
        /// </summary>
        internal double ScaleFactor
        {
            get
            {
                return m_ScaleFactor.Value;
            }
            set
            {
                m_ScaleFactor.Value = value;
            }
        }

        internal double ScaleFactor2
        {
            get { return m_ScaleFactor2.Value; }
            set { m_ScaleFactor2.Value = value; }
        }

        internal string Unit
        {
            get
            {
                return m_Unit.Value;
            }
            set
            {
                m_Unit.Value = value;
            }
        }

        internal string Unit2
        {
            get { return m_Unit2.Value; }
            set { m_Unit2.Value = value; }
        }

        /// <summary>
        /// A bitwise OR of the two channel ids, the eight relay ids and the eight input ids. For
        /// example, channel ids 1 and 2 with relay 3 at 4 give 7. Overlapping bits merge, so 3 | 1
        /// is 3.
        /// </summary>
        internal long CombinedInstrumentId
        {
            get
            {
                // consider 2 channels, 8 relays & 8 inputs 
                long combinedId = m_InstrumentId.Value | m_InstrumentId2.Value;
                // Reads through the views, so it always uses the wrappers of the current document.
                foreach(RelayConfiguration r in m_RelayConfigurations)
                {
                    combinedId |= r.InstrumentId;
                }
                foreach(InputConfiguration i in m_InputConfigurations)
                {
                    combinedId |= i.InstrumentId;
                }
                return combinedId;
            }
        }

        /// <summary>
        /// True in simulation mode, or when the serial number qualifies. The default serial
        /// "000000" parses as 0 and so counts as two-channel.
        /// </summary>
        public bool Is2ChannelDevice
        {
            get
            {
                return IsSimulationMode || Is2ChannelSerialNumber(SerialNumber);
            }
        }

        /// <summary>
        /// Uses the same rule as Is2ChannelDevice, but with its own threshold constant.
        /// </summary>
        public bool Has8Relays
        {
            get
            {
                return IsSimulationMode || Is8RelaySerialNumber(SerialNumber);
            }
        }

        /// <summary>
        /// Unlike the two checks above, simulation mode turns this feature off rather than on.
        /// </summary>
        public bool SupportsSynchronisedStart
        {
            get
            {
                return !IsSimulationMode && IsSynchronisedStartSerialNumber(SerialNumber);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Maps 2, 5 and 10 to indexes 1, 2 and 3. Every other range, including 1, maps to index 0.
        /// </summary>
        public static int VoltageRangeToIndex(int range)
        {
            switch (range)
            {
                case 2: return 1;
                case 5: return 2;
                case 10: return 3;
                default: return 0;
            }
        }

        /// <summary>
        /// The inverse table: indexes 1, 2 and 3 give 2, 5 and 10, and any other index, negative
        /// ones included, gives 1.
        /// </summary>
        public static int IndexToVoltageRange(int index)
        {
            switch (index)
            {
                case 1: return 2;
                case 2: return 5;
                case 3: return 10;
                default: return 1;
            }
        }

        /// <summary>
        /// Int32.TryParse uses the current culture and allows a leading sign and surrounding
        /// whitespace. For example, "015000" parses to 15000 and qualifies, "14999" does not, "0"
        /// qualifies, and "ABC", null or empty give false.
        /// </summary>
        public static bool Is2ChannelSerialNumber(string serialNumberString)
        {
            int serialNo;
            return !String.IsNullOrEmpty(serialNumberString) && Int32.TryParse(serialNumberString, out serialNo) && (serialNo >= Minimum2ChannelSerialNumber || serialNo == 0); // ignore the test device
        }

        /// <summary>
        /// Same parsing as Is2ChannelSerialNumber, compared against Minimum8RelaySerialNumber.
        /// </summary>
        public static bool Is8RelaySerialNumber(string serialNumberString)
        {
            int serialNo;
            return !String.IsNullOrEmpty(serialNumberString) && Int32.TryParse(serialNumberString, out serialNo) && (serialNo >= Minimum8RelaySerialNumber || serialNo == 0); // ignore the test device
        }

        /// <summary>
        /// Same parsing again, compared against MinimumSyncStartSerialNumber.
        /// </summary>
        public static bool IsSynchronisedStartSerialNumber(string serialNumberString)
        {
            int serialNo;
            return !String.IsNullOrEmpty(serialNumberString) && Int32.TryParse(serialNumberString, out serialNo) && (serialNo >= MinimumSyncStartSerialNumber || serialNo == 0); // ignore the test device
        }
        #endregion

        #region Nested classes

        /// <summary>
        /// Finds the element for one named setting under the device's Device element. It tries two
        /// layouts and creates a Parameter element when neither is found. The typed subclasses add
        /// parsing and default handling.
        /// </summary>
        internal class ConfigurationProperty
        {
            /// <summary>
            /// The element whose inner text holds the value; subclasses read and write only through
            /// it.
            /// </summary>
            protected XmlNode Node;
            /// <summary>
            /// True only when this constructor appended a new element, which tells the subclass to
            /// write its default value.
            /// </summary>
            protected bool Created;

            internal ConfigurationProperty(XmlDocument document, string propertyName)
            {
                // The relative path is evaluated from the document node, so it matches in the same
                // way as a path starting at the root. The first layout looked for is a Parameter
                // element whose name attribute equals the property name.
                var path = String.Format("{1}/Parameter[@name=\"{0}\"]", propertyName, "Configuration/Driver/Device[@name=\"Brimerel A2D\"]");
                Node = document.SelectSingleNode(path);
                if (Node == null)
                {
                    // try the <name name="name"> alternative form
                    path = String.Format("{1}/{0}[@name=\"{0}\"]", propertyName, "Configuration/Driver/Device[@name=\"Brimerel A2D\"]");
                    Node = document.SelectSingleNode(path);
                    if (Node == null)
                    {
                        // create new paramter node
                        var driver = document.SelectSingleNode("Configuration/Driver/Device[@name=\"Brimerel A2D\"]");
                        if (driver != null)
                        {
                            // An empty namespace URI gives an element with no namespace, matching
                            // the existing Parameter elements.
                            Node = document.CreateNode(XmlNodeType.Element, "Parameter", String.Empty);
                            if (Node != null)
                            {
                                var nameAttribute = document.CreateAttribute("name");
                                nameAttribute.InnerText = propertyName;
                                var attributes = Node.Attributes;
                                if (attributes != null)
                                {
                                    attributes.Append(nameAttribute);
                                }
                                // The new element goes at the end of the Device element, so it is
                                // saved with the rest of the document and appears in the Xml
                                // getter's output.
                                driver.AppendChild(Node);
                                Created = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// String setting: its value is the element's inner text, stored as is without any
        /// conversion.
        /// </summary>
        internal class StringConfigurationProperty : ConfigurationProperty
        {
            internal StringConfigurationProperty(XmlDocument document, string name, string defaultValue)
                : base(document, name)
            {
                if (Created)
                {
                    // The default is written only for a newly created element. An existing element
                    // keeps its text, even when that text is empty.
                    Value = defaultValue;
                }
            }

            internal string Value
            {
                get
                {
                    // An empty element reads as an empty string.
                    return Node.InnerText;
                }
                set
                {
                    Node.InnerText = value;
                }
            }
        }

        internal class IntConfigurationProperty : ConfigurationProperty
        {
            internal IntConfigurationProperty(XmlDocument document, string name, int defaultValue)
                : base(document, name)
            {
                if (Created)
                {
                    Value = defaultValue;
                }
            }

            internal int Value
            {
                get
                {
                    int value;
                    // NumberStyles.Integer with the invariant culture accepts a sign and
                    // surrounding whitespace. A failed parse leaves 0, so "1.5" or "" read as 0.
                    int.TryParse(Node.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
                    return value;
                }
                set
                {
                    // Writing with the invariant culture means the written text always parses back
                    // through the getter.
                    Node.InnerText = value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        internal class LongConfigurationProperty : ConfigurationProperty
        {
            internal LongConfigurationProperty(XmlDocument document, string name, long defaultValue)
                : base(document, name)
            {
                if (Created)
                {
                    Value = defaultValue;
                }
            }

            internal long Value
            {
                get
                {
                    long value;
                    // Same rules as the int getter, with 64-bit range; text outside that range
                    // reads as 0.
                    long.TryParse(Node.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
                    return value;
                }
                set
                {
                    Node.InnerText = value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        internal class DoubleConfigurationProperty : ConfigurationProperty
        {
            internal DoubleConfigurationProperty(XmlDocument document, string name, double defaultValue)
                : base(document, name)
            {
                if (Created)
                {
                    Value = defaultValue;
                }
            }

            internal double Value
            {
                get
                {
                    double value;
                    // NumberStyles.Float accepts a sign, a decimal point, an exponent and
                    // surrounding whitespace, but no thousands separator. For example, "0.5" reads
                    // as 0.5, while "1,5" fails and reads as 0.
                    double.TryParse(Node.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                    return value;
                }
                set
                {
                    Node.InnerText = value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        internal class BoolConfigurationProperty : ConfigurationProperty
        {
            internal BoolConfigurationProperty(XmlDocument document, string name, bool defaultValue)
                : base(document, name)
            {
                if (Created)
                {
                    Value = defaultValue;
                }
            }

            internal bool Value
            {
                get
                {
                    bool value;
                    // bool.TryParse accepts "True" or "False" in any letter case, with surrounding
                    // whitespace. "1", "yes" or empty text read as false.
                    bool.TryParse(Node.InnerText, out value);
                    return value;
                }
                set
                {
                    // Writes "True" or "False", which the getter parses back.
                    Node.InnerText = value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// A per-channel view that forwards each property to the flat field of its channel, so code
        /// can treat both channels the same way.
        /// </summary>
        internal class ChannelConfiguration
        {
            #region Fields

            readonly Configuration m_Config;
            /// <summary>
            /// 1 selects the unsuffixed settings; any other value selects the settings with the 2
            /// suffix.
            /// </summary>
            private readonly int m_ChannelNumber;

            #endregion

            #region Constructors

            internal ChannelConfiguration(Configuration config, int channel)
            {
                m_Config = config;
                m_ChannelNumber = channel;
            }

            #endregion

            #region Members

            internal int VoltageRange
            {
                get
                {
                    return m_ChannelNumber == 1 ? m_Config.VoltageRange : m_Config.VoltageRange2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.VoltageRange = value;
                    }
                    else
                    {
                        m_Config.VoltageRange2 = value;
                    }
                }
            }

            internal bool SendReadySignal
            {
                get
                {
                    // For channel 2 this reads through the gated property, so the result also
                    // depends on Is2ChannelDevice.
                    return m_ChannelNumber == 1 ? m_Config.SendReadySignal : m_Config.SendReadySignal2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.SendReadySignal = value;
                    }
                    else
                    {
                        m_Config.SendReadySignal2 = value;
                    }
                }
            }

            internal bool AwaitStartInput
            {
                get
                {
                    return m_ChannelNumber == 1 ? m_Config.AwaitStartInput : m_Config.AwaitStartInput2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.AwaitStartInput = value;
                    }
                    else
                    {
                        m_Config.AwaitStartInput2 = value;
                    }
                }
            }

            internal bool RequiresInjectCommand
            {
                get
                {
                    return m_ChannelNumber == 1 ? m_Config.RequiresInjectCommand : m_Config.RequiresInjectCommand2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.RequiresInjectCommand = value;
                    }
                    else
                    {
                        m_Config.RequiresInjectCommand2 = value;
                    }
                }
            }

            /// <summary>
            /// Delegates to the mode properties, so a set writes all three signal flags of the
            /// chosen channel.
            /// </summary>
            internal SynchronisationModes SynchronisationMode
            {
                get
                {
                    return m_ChannelNumber == 1 ? m_Config.SynchronisationMode : m_Config.SynchronisationMode2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.SynchronisationMode = value;
                    }
                    else
                    {
                        m_Config.SynchronisationMode2 = value;
                    }
                }
            }

            internal SharingModes AcquisitionMode
            {
                get
                {
                    return m_ChannelNumber == 1 ? m_Config.AcquisitionMode : m_Config.AcquisitionMode2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.AcquisitionMode = value;
                    }
                    else
                    {
                        m_Config.AcquisitionMode2 = value;
                    }
                }
            }

            internal bool IntegrateData
            {
                get
                {
                    return m_ChannelNumber == 1 ? m_Config.IntegrateData : m_Config.IntegrateData2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.IntegrateData = value;
                    }
                    else
                    {
                        m_Config.IntegrateData2 = value;
                    }
                }
            }

            internal long InstrumentId
            {
                get
                {
                    // Channel ids are also ORed into CombinedInstrumentId, so changing one changes
                    // that value too.
                    return m_ChannelNumber == 1 ? m_Config.InstrumentId : m_Config.InstrumentId2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.InstrumentId = value;
                    }
                    else
                    {
                        m_Config.InstrumentId2 = value;
                    }
                }
            }

            internal string DemoFile
            {
                get
                {
                    return m_ChannelNumber == 1 ? m_Config.DemoFile : m_Config.DemoFile2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.DemoFile = value;
                    }
                    else
                    {
                        m_Config.DemoFile2 = value;
                    }
                }
            }

            internal double Offset
            {
                get
                {
                    return m_ChannelNumber == 1 ? m_Config.Offset : m_Config.Offset2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.Offset = value;
                    }
                    else
                    {
                        m_Config.Offset2 = value;
                    }
                }
            }

            internal double ScaleFactor
            {
                get
                {
                    return m_ChannelNumber == 1 ? m_Config.ScaleFactor : m_Config.ScaleFactor2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.ScaleFactor = value;
                    }
                    else
                    {
                        m_Config.ScaleFactor2 = value;
                    }
                }
            }

            internal string Units
            {
                get
                {
                    // Maps onto Unit or Unit2, whose parameters default to "mV" when created.
                    return m_ChannelNumber == 1 ? m_Config.Unit : m_Config.Unit2;
                }
                set
                {
                    if (m_ChannelNumber == 1)
                    {
                        m_Config.Unit = value;
                    }
                    else
                    {
                        m_Config.Unit2 = value;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// A view of one relay's stored mode and instrument id, read from the owner's arrays on
        /// each access.
        /// </summary>
        internal class RelayConfiguration
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="relay">1 - based index</param>
            /// <param name="config"></param>
            internal RelayConfiguration(  Configuration config, int relay )
            {
                m_Config = config;
                // Converts the 1-based relay number to an array index, so relay 1 uses entry 0 and
                // relay 8 uses entry 7. Any number outside 1 to 8 makes every access throw
                // IndexOutOfRangeException.
                m_RelayIndex = relay - 1;
            }

            readonly Configuration m_Config;
            private readonly int m_RelayIndex;
            internal SharingModes RelayMode
            {
                get
                {
                    // The array is read through the owner on every call, so the view follows Xml
                    // reloads. A nested class can read the outer class's private fields.
                    return (SharingModes)m_Config.m_RelayModes[m_RelayIndex].Value;
                }
                set
                {
                    m_Config.m_RelayModes[m_RelayIndex].Value = (int)value;
                }
            }

            internal long InstrumentId
            {
                get
                {
                    // The value returned here is one of the terms ORed into CombinedInstrumentId.
                    return m_Config.m_RelayInstrumentIds[m_RelayIndex].Value;
                }
                set
                {
                    m_Config.m_RelayInstrumentIds[m_RelayIndex].Value = value;
                }
            }
        }

        /// <summary>
        /// A view of one digital input's stored mode and instrument id, built the same way as
        /// RelayConfiguration.
        /// </summary>
        internal class InputConfiguration
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="input">1 - based index</param>
            /// <param name="config"></param>
            internal InputConfiguration( Configuration config, int input)
            {
                m_Config = config;
                // Input 1 maps to entry 0. Numbers outside 1 to 8 make every access throw
                // IndexOutOfRangeException.
                m_InputIndex = input - 1;
            }

            readonly Configuration m_Config;
            private readonly int m_InputIndex;
            internal SharingModes InputMode
            {
                get
                {
                    // The stored integer is cast to SharingModes with no range check.
                    return (SharingModes)m_Config.m_InputModes[m_InputIndex].Value;
                }
                set
                {
                    m_Config.m_InputModes[m_InputIndex].Value = (int)value;
                }
            }

            internal long InstrumentId
            {
                get
                {
                    return m_Config.m_InputInstrumentIds[m_InputIndex].Value;
                }
                set
                {
                    m_Config.m_InputInstrumentIds[m_InputIndex].Value = value;
                }
            }
        }

        #endregion

        #region XML configuration data
        /// <summary>
        /// Serial numbers at or above this value, or exactly 0, count as qualifying. The three
        /// thresholds are separate constants, so each can change on its own.
        /// </summary>
        private const int Minimum2ChannelSerialNumber = 15000;
        private const int Minimum8RelaySerialNumber = 15000;
        private const int MinimumSyncStartSerialNumber = 15000;
        /// <summary>
        /// Loaded by the constructor. It uses the Parameter layout with invariant-culture numbers
        /// and "True" booleans, which the typed getters parse directly, and it lists every setting,
        /// so no element is created on first load.
        /// </summary>
        private const string DefaultXmlConfiguration =
                @"<?xml version=""1.0"" encoding=""UTF-8""?>
<Configuration>
    <Driver>
        <Device name=""Brimerel A2D"">
            <Parameter name=""DeviceName"">A2D</Parameter>
            <Parameter name=""SerialNumber"">000000</Parameter>
            <Parameter name=""VoltageRange"">1</Parameter>
            <Parameter name=""VoltageRange2"">1</Parameter>
            <Parameter name=""DemoMode"">0</Parameter>
            <Parameter name=""DemoFile""></Parameter>
            <Parameter name=""DemoFile2""></Parameter>
            <Parameter name=""AwaitStartSignal"">True</Parameter>
            <Parameter name=""AwaitStartSignal2"">True</Parameter>
            <Parameter name=""AwaitStartInput"">True</Parameter>
            <Parameter name=""AwaitStartInput2"">True</Parameter>
            <Parameter name=""SendReadySignal"">True</Parameter>
            <Parameter name=""SendReadySignal2"">True</Parameter>
            <Parameter name=""AcquisitionMode"">0</Parameter>
            <Parameter name=""AcquisitionMode2"">0</Parameter>
            <Parameter name=""IntegrateData"">True</Parameter>
            <Parameter name=""IntegrateData2"">True</Parameter>
            <Parameter name=""InstrumentId"">0</Parameter>
            <Parameter name=""InstrumentId2"">0</Parameter>
            <Parameter name=""Offset"">0.0</Parameter>
            <Parameter name=""Offset2"">0.0</Parameter>
            <Parameter name=""ScaleFactor"">1.0</Parameter>
            <Parameter name=""ScaleFactor2"">1.0</Parameter>
            <Parameter name=""Unit"">mV</Parameter>
            <Parameter name=""Unit2"">mV</Parameter>
            <Parameter name=""InstrumentId_Relay1"">0</Parameter>
            <Parameter name=""InstrumentId_Relay2"">0</Parameter>
            <Parameter name=""InstrumentId_Relay3"">0</Parameter>
            <Parameter name=""InstrumentId_Relay4"">0</Parameter>
            <Parameter name=""InstrumentId_Relay5"">0</Parameter>
            <Parameter name=""InstrumentId_Relay6"">0</Parameter>
            <Parameter name=""InstrumentId_Relay7"">0</Parameter>
            <Parameter name=""InstrumentId_Relay8"">0</Parameter>
            <Parameter name=""AcquisitionMode_Relay1"">0</Parameter>
            <Parameter name=""AcquisitionMode_Relay2"">0</Parameter>
            <Parameter name=""AcquisitionMode_Relay3"">0</Parameter>
            <Parameter name=""AcquisitionMode_Relay4"">0</Parameter>
            <Parameter name=""AcquisitionMode_Relay5"">0</Parameter>
            <Parameter name=""AcquisitionMode_Relay6"">0</Parameter>
            <Parameter name=""AcquisitionMode_Relay7"">0</Parameter>
            <Parameter name=""AcquisitionMode_Relay8"">0</Parameter>
            <Parameter name=""InstrumentId_Input1"">0</Parameter>
            <Parameter name=""InstrumentId_Input2"">0</Parameter>
            <Parameter name=""InstrumentId_Input3"">0</Parameter>
            <Parameter name=""InstrumentId_Input4"">0</Parameter>
            <Parameter name=""InstrumentId_Input5"">0</Parameter>
            <Parameter name=""InstrumentId_Input6"">0</Parameter>
            <Parameter name=""InstrumentId_Input7"">0</Parameter>
            <Parameter name=""InstrumentId_Input8"">0</Parameter>
            <Parameter name=""AcquisitionMode_Input1"">0</Parameter>
            <Parameter name=""AcquisitionMode_Input2"">0</Parameter>
            <Parameter name=""AcquisitionMode_Input3"">0</Parameter>
            <Parameter name=""AcquisitionMode_Input4"">0</Parameter>
            <Parameter name=""AcquisitionMode_Input5"">0</Parameter>
            <Parameter name=""AcquisitionMode_Input6"">0</Parameter>
            <Parameter name=""AcquisitionMode_Input7"">0</Parameter>
            <Parameter name=""AcquisitionMode_Input8"">0</Parameter>
        </Device>
    </Driver>
</Configuration>";
        #endregion Xml configuration data
    }
}
