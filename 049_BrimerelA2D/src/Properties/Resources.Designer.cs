namespace Brimerel.A2D.Properties
{
    using System.Globalization;
    using System.Resources;


    /// -----------------------------------------------------------------------------
    /// <summary>
    /// This class is a strongly typed resource that supports globalization.
    /// </summary>
    /// -----------------------------------------------------------------------------
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources() { }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("Brimerel.A2D.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Looks up a localized string similar to 1 channel.
        /// </summary>
        internal static string AcquisitionMode_Channel => ResourceManager.GetString("AcquisitionMode_Channel", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Not used.
        /// </summary>
        internal static string AcquisitionMode_NotUsed => ResourceManager.GetString("AcquisitionMode_NotUsed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to 2 ports.
        /// </summary>
        internal static string AcquisitionMode_Port => ResourceManager.GetString("AcquisitionMode_Port", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to A signal is over range. Its absolute value must not exceed:
        ///Full Scale: {0} {1}.
        /// </summary>
        internal static string ChannelSignalOverRange => ResourceManager.GetString("ChannelSignalOverRange", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Device name contains invalid character(s).
        /// </summary>
        internal static string DeviceNameInvalid => ResourceManager.GetString("DeviceNameInvalid", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Length of the device name must be between {0} and {1} characters.
        /// </summary>
        internal static string DeviceNameLength => ResourceManager.GetString("DeviceNameLength", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to No file name is entered. Do you want to continue?.
        /// </summary>
        internal static string FilenameMissing => ResourceManager.GetString("FilenameMissing", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to 1.
        /// </summary>
        internal static string Info_Channel1 => ResourceManager.GetString("Info_Channel1", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to 1 and 2.
        /// </summary>
        internal static string Info_Channels1and2 => ResourceManager.GetString("Info_Channels1and2", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to 2.
        /// </summary>
        internal static string Info_Channnel2 => ResourceManager.GetString("Info_Channnel2", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Acquisition mode:.
        /// </summary>
        internal static string ReportFormat_AcquisitionMode => ResourceManager.GetString("ReportFormat_AcquisitionMode", resourceCulture);
        
        /// <summary>
        /// Looks up a localized string similar to Await start signal (GPIO):.
        /// </summary>
        internal static string ReportFormat_AwaitStartSignal => ResourceManager.GetString("ReportFormat_AwaitStartSignal", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Channel number:.
        /// </summary>
        internal static string ReportFormat_ChannelNumber => ResourceManager.GetString("ReportFormat_ChannelNumber", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Device name:.
        /// </summary>
        internal static string ReportFormat_DeviceName => ResourceManager.GetString("ReportFormat_DeviceName", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Input mode:.
        /// </summary>
        internal static string ReportFormat_InputMode => ResourceManager.GetString("ReportFormat_InputMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Input number:.
        /// </summary>
        internal static string ReportFormat_InputNumber => ResourceManager.GetString("ReportFormat_InputNumber", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Integrate data:.
        /// </summary>
        internal static string ReportFormat_IntegrateData => ResourceManager.GetString("ReportFormat_IntegrateData", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Offset: {0}.
        /// </summary>
        internal static string ReportFormat_Offset => ResourceManager.GetString("ReportFormat_Offset", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Device on instrument:.
        /// </summary>
        internal static string ReportFormat_OnInstrument => ResourceManager.GetString("ReportFormat_OnInstrument", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Recording file: {0}.
        /// </summary>
        internal static string ReportFormat_RecordingFile => ResourceManager.GetString("ReportFormat_RecordingFile", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Relay mode:.
        /// </summary>
        internal static string ReportFormat_RelayMode => ResourceManager.GetString("ReportFormat_RelayMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Relay number:.
        /// </summary>
        internal static string ReportFormat_RelayNumber => ResourceManager.GetString("ReportFormat_RelayNumber", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Replaying file: {0}.
        /// </summary>
        internal static string ReportFormat_ReplayingFile => ResourceManager.GetString("ReportFormat_ReplayingFile", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Scale factor: {0}.
        /// </summary>
        internal static string ReportFormat_ScaleFactor => ResourceManager.GetString("ReportFormat_ScaleFactor", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Send ready signal (GPIO):.
        /// </summary>
        internal static string ReportFormat_SendReadySignal => ResourceManager.GetString("ReportFormat_SendReadySignal", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Serial number:.
        /// </summary>
        internal static string ReportFormat_SerialNumber => ResourceManager.GetString("ReportFormat_SerialNumber", resourceCulture);
        
        /// <summary>
        /// Looks up a localized string similar to Simulation mode:.
        /// </summary>
        internal static string ReportFormat_SimulationMode => ResourceManager.GetString("ReportFormat_SimulationMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Synchronisation mode:.
        /// </summary>
        internal static string ReportFormat_SynchronisationMode => ResourceManager.GetString("ReportFormat_SynchronisationMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Unit: {0}.
        /// </summary>
        internal static string ReportFormat_Unit => ResourceManager.GetString("ReportFormat_Unit", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Voltage range:.
        /// </summary>
        internal static string ReportFormat_VoltageRange => ResourceManager.GetString("ReportFormat_VoltageRange", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Serial number must be between {0} and {1}.
        /// </summary>
        internal static string SerialNumberRange => ResourceManager.GetString("SerialNumberRange", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Off.
        /// </summary>
        internal static string SimulationMode_Off => ResourceManager.GetString("SimulationMode_Off", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Record.
        /// </summary>
        internal static string SimulationMode_Record => ResourceManager.GetString("SimulationMode_Record", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Replay.
        /// </summary>
        internal static string SimulationMode_Replay => ResourceManager.GetString("SimulationMode_Replay", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to Sinusoidal.
        /// </summary>
        internal static string SimulationMode_Sinusoidal => ResourceManager.GetString("SimulationMode_Sinusoidal", resourceCulture);
    }
}
