// The strongly typed accessor of Resources.resx (the generated designer file was missing).
namespace Brimerel.AIAS1310.AIAS1310.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (s_ResourceManager == null)
                {
                    s_ResourceManager = new ResourceManager("Brimerel.AIAS1310.AIAS1310.Properties.Resources", typeof(Resources).Assembly);
                }
                return s_ResourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string HID_AIAS1310_IDENTIFIER { get { return ResourceManager.GetString("HID_AIAS1310_IDENTIFIER", Culture); } }
        internal static string HID_AIR_VOLUME { get { return ResourceManager.GetString("HID_AIR_VOLUME", Culture); } }
        internal static string HID_COMMAND_RECALIBRATE { get { return ResourceManager.GetString("HID_COMMAND_RECALIBRATE", Culture); } }
        internal static string HID_COMMAND_STOP { get { return ResourceManager.GetString("HID_COMMAND_STOP", Culture); } }
        internal static string HID_COMMAND_WASH { get { return ResourceManager.GetString("HID_COMMAND_WASH", Culture); } }
        internal static string HID_DRAW_SPEED { get { return ResourceManager.GetString("HID_DRAW_SPEED", Culture); } }
        internal static string HID_FILL_STROKES { get { return ResourceManager.GetString("HID_FILL_STROKES", Culture); } }
        internal static string HID_FIRMWAREVERSION { get { return ResourceManager.GetString("HID_FIRMWAREVERSION", Culture); } }
        internal static string HID_FIRMWARE_STATE { get { return ResourceManager.GetString("HID_FIRMWARE_STATE", Culture); } }
        internal static string HID_GCTYPE { get { return ResourceManager.GetString("HID_GCTYPE", Culture); } }
        internal static string HID_MODE_DUAL_INJECTION_SYNCHRONIZATION { get { return ResourceManager.GetString("HID_MODE_DUAL_INJECTION_SYNCHRONIZATION", Culture); } }
        internal static string HID_MOUNTED_SIDE { get { return ResourceManager.GetString("HID_MOUNTED_SIDE", Culture); } }
        internal static string HID_NEEDLE_DEPTH { get { return ResourceManager.GetString("HID_NEEDLE_DEPTH", Culture); } }
        internal static string HID_POST_INJECT_DELAY_TIME { get { return ResourceManager.GetString("HID_POST_INJECT_DELAY_TIME", Culture); } }
        internal static string HID_POST_INJECT_WASH_CYCLES { get { return ResourceManager.GetString("HID_POST_INJECT_WASH_CYCLES", Culture); } }
        internal static string HID_POST_INJECT_WASH_VIAL { get { return ResourceManager.GetString("HID_POST_INJECT_WASH_VIAL", Culture); } }
        internal static string HID_PRE_INJECT_DELAY_TIME { get { return ResourceManager.GetString("HID_PRE_INJECT_DELAY_TIME", Culture); } }
        internal static string HID_PRE_INJECT_WASH_CYCLES { get { return ResourceManager.GetString("HID_PRE_INJECT_WASH_CYCLES", Culture); } }
        internal static string HID_PRE_INJECT_WASH_VIAL { get { return ResourceManager.GetString("HID_PRE_INJECT_WASH_VIAL", Culture); } }
        internal static string HID_SAMPLE_POSITION { get { return ResourceManager.GetString("HID_SAMPLE_POSITION", Culture); } }
        internal static string HID_SAMPLE_VOLUME { get { return ResourceManager.GetString("HID_SAMPLE_VOLUME", Culture); } }
        internal static string HID_SAMPLE_WASH { get { return ResourceManager.GetString("HID_SAMPLE_WASH", Culture); } }
        internal static string HID_SUPPORTS_FAKE_INJECTION { get { return ResourceManager.GetString("HID_SUPPORTS_FAKE_INJECTION", Culture); } }
        internal static string HID_SYRINGE_VOLUME { get { return ResourceManager.GetString("HID_SYRINGE_VOLUME", Culture); } }
        internal static string HID_TRAYTYPE { get { return ResourceManager.GetString("HID_TRAYTYPE", Culture); } }
        internal static string MSG_COMMUNICATION_OPEN { get { return ResourceManager.GetString("MSG_COMMUNICATION_OPEN", Culture); } }
        internal static string MSG_COMMUNICATION_RETRY { get { return ResourceManager.GetString("MSG_COMMUNICATION_RETRY", Culture); } }
        internal static string MSG_CONNECTION_ESTABLISHED_SUCCESSFULLY_AFTER_RETRY { get { return ResourceManager.GetString("MSG_CONNECTION_ESTABLISHED_SUCCESSFULLY_AFTER_RETRY", Culture); } }
        internal static string MSG_READY_PROPERTY_CHANGE { get { return ResourceManager.GetString("MSG_READY_PROPERTY_CHANGE", Culture); } }
    }
}
