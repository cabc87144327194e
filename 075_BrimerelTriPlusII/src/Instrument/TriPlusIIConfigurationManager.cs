using System.Linq;

namespace Brimerel.TriPlusII.Instrument
{
    using Microsoft.Win32;
    using Brimerel.TriPlusII.DataObjects;
    using Brimerel.TriPlusII.Utilities;

    /// <summary>
    /// Store user configuration
    /// </summary>
    public class TriPlusIIConfigurationManager : ConfigurationManager<TriPlusIIConfigurationData>
    {
        /// <summary>
        /// IP address
        /// </summary>
        private const string IPAddress_Name = "IPAddress";

        /// <summary>
        ///  TCP port
        /// </summary>
        private const string TCPPort_Name = "TCPPort";

        /// <summary>
        /// connect timeout
        /// </summary>
        private const string ConnectionTimeout_Name = "ConnectionTimeout";

        /// <summary>
        /// mode
        /// </summary>
        private const string InstrumentMode_Name = "InstrumentMode";

        /// <summary>
        /// error handle mode
        /// </summary>
        private const string ErrorHandleMode_Name = "ErrorHandleMode";

        /// <summary>
        /// disable handheld control
        /// </summary>
        private const string IsDisableHandheldControl_Name = "IsDisableHandheldControl";

        /// <summary>
        /// extract injection volume from method
        /// </summary>
        private const string IsExtractInjectionVolumeFromMethod_Name = "IsExtractInjectionVolumeFromMethod";

        /// <summary>
        /// read bar code
        /// </summary>
        private const string IsReadBarcode_Name = "IsReadBarcode";

        /// <summary>
        /// type of TriPlus
        /// </summary>
        private const string TriPlusType_Name = "TriPlusType";

        /// <summary>
        /// save the settings
        /// </summary>
        public string SettingsKey_Name = @"Software\Daltelix\Xcalibur\Devices\TriPlusII\Settings";

        /// <summary>
        ///  indicate which instrument current is
        /// </summary>
        private int m_TriPlusType;

        /// <summary>
        /// Which type of TriPlus is using
        /// </summary>
        public int TriPlusType
        {
            // The property setter keeps m_TriPlusType and m_dataInfo.TriPlusType in step when data
            // is loaded. Load writes only m_dataInfo, so after Load the getter can differ from the
            // stored value.
            get { return m_TriPlusType; }
            set
            {
                m_TriPlusType = value;
                if (m_dataInfo != null)
                {
                    m_dataInfo.TriPlusType = (eTriPlusType)value;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the TriPlusIIConfigurationManager class.
        /// </summary>
        /// <param name="load">true to load data otherwise false</param>
        public TriPlusIIConfigurationManager(bool load)
            : base(load)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TriPlusIIConfigurationManager class.
        /// </summary>
        public TriPlusIIConfigurationManager()
            : base(false)
        {
        }

        /// <summary>
        /// Save config data to instrument
        /// </summary>
        /// <returns>true if successful or otherwise false</returns>
        public override bool SendConfigToInstrument()
        {
            // Settings live only in the registry, so there is nothing to send and the method
            // always reports success.
            return true;
        }

        /// <summary>
        /// Get config data from instrument
        /// </summary>
        /// <returns>true if successful or otherwise false</returns>
        public override bool GetConfigFromInstrument()
        {
            // Always reports success without reading anything from the instrument.
            return true;
        }

        /// <summary>
        /// read config from registory
        /// </summary>
        /// <param name="key"></param>
        protected override void Load(RegistryKey key)
        {
            // Each value falls back to its default when the name is missing. The casts assume the
            // stored types: the port, timeout and type are DWORDs, and the rest are strings. A
            // value of another type throws InvalidCastException, and an unparsable bool or enum
            // text throws too.
            m_dataInfo.IPAddressString = (string)key.GetValue(IPAddress_Name, TriPlusIIConfigurationData.IPAddress_Default().ToString());
            // Defaults are port 64000 and a timeout of 500.
            m_dataInfo.TCPPort = (int)key.GetValue(TCPPort_Name, 64000);
            m_dataInfo.ConnectionTimeout = (int)key.GetValue(ConnectionTimeout_Name, 500);
            m_dataInfo.InstrumentMode = GenericUtilities.EnumParse<eInstrumentMode>((string)key.GetValue(InstrumentMode_Name, eInstrumentMode.Main.ToString()));
            m_dataInfo.ErrorHandleMode = GenericUtilities.EnumParse<eErrorHandleMode>((string)key.GetValue(ErrorHandleMode_Name, eErrorHandleMode.Skip_All.ToString()));
            m_dataInfo.IsDisableHandheldControl = bool.Parse((string)key.GetValue(IsDisableHandheldControl_Name, false.ToString()));
            m_dataInfo.IsExtractInjectionVolumeFromMethod = bool.Parse((string)key.GetValue(IsExtractInjectionVolumeFromMethod_Name, true.ToString()));
            m_dataInfo.IsReadBarcode = bool.Parse((string)key.GetValue(IsReadBarcode_Name, true.ToString()));

            m_dataInfo.TriPlusType = (eTriPlusType)(int)key.GetValue(TriPlusType_Name, 0);
        }

        /// <summary>
        /// save data to registory
        /// </summary>
        /// <param name="key"></param>
        protected override void Save(RegistryKey key)
        {
            // SetValue stores ints as DWORD and everything else as a string through ToString, so
            // enums and bools round-trip as text, e.g. "Manual" or "True". Load relies on that by
            // parsing them back from strings.
            key.SetValue(IPAddress_Name, m_dataInfo.IPAddressString);
            key.SetValue(TCPPort_Name, m_dataInfo.TCPPort);
            key.SetValue(ConnectionTimeout_Name, m_dataInfo.ConnectionTimeout);
            key.SetValue(InstrumentMode_Name, m_dataInfo.InstrumentMode);
            key.SetValue(ErrorHandleMode_Name, m_dataInfo.ErrorHandleMode);
            key.SetValue(IsDisableHandheldControl_Name, m_dataInfo.IsDisableHandheldControl);
            key.SetValue(IsExtractInjectionVolumeFromMethod_Name, m_dataInfo.IsExtractInjectionVolumeFromMethod);
            key.SetValue(IsReadBarcode_Name, m_dataInfo.IsReadBarcode);
            // The value is taken from m_dataInfo, not from the TriPlusType property, so the two
            // must agree before saving.
            key.SetValue(TriPlusType_Name, m_dataInfo.TriPlusType);
        }

        /// <summary>
        /// registry key of the settings
        /// </summary>
        /// <returns></returns>
        protected override string SettingsKey()
        {
            // SettingsKey_Name is a public field, so callers can redirect where settings are read
            // and written.
            return SettingsKey_Name;
        }
    }
}
