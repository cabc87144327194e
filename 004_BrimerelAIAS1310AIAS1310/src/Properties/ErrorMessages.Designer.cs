// The strongly typed accessor of ErrorMessages.resx (the generated designer file was missing).
namespace Brimerel.AIAS1310.AIAS1310.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class ErrorMessages
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (s_ResourceManager == null)
                {
                    s_ResourceManager = new ResourceManager("Brimerel.AIAS1310.AIAS1310.Properties.ErrorMessages", typeof(ErrorMessages).Assembly);
                }
                return s_ResourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ERR_AIRVOLUME_NEEDS_TO_BE_ROUNDED_TO_NEXT_UPPER_VALID { get { return ResourceManager.GetString("ERR_AIRVOLUME_NEEDS_TO_BE_ROUNDED_TO_NEXT_UPPER_VALID", Culture); } }
        internal static string ERR_COMMAND { get { return ResourceManager.GetString("ERR_COMMAND", Culture); } }
        internal static string ERR_COMMAND_ERR_TYPE_INVALID_LENGTH { get { return ResourceManager.GetString("ERR_COMMAND_ERR_TYPE_INVALID_LENGTH", Culture); } }
        internal static string ERR_COMMAND_ERR_TYPE_REQUEST_REFUSED { get { return ResourceManager.GetString("ERR_COMMAND_ERR_TYPE_REQUEST_REFUSED", Culture); } }
        internal static string ERR_COMMAND_ERR_TYPE_RESPONSE_OUTRANGE { get { return ResourceManager.GetString("ERR_COMMAND_ERR_TYPE_RESPONSE_OUTRANGE", Culture); } }
        internal static string ERR_COMMAND_ERR_TYPE_RESPONSE_RESPONSE_NOT_MATCHING { get { return ResourceManager.GetString("ERR_COMMAND_ERR_TYPE_RESPONSE_RESPONSE_NOT_MATCHING", Culture); } }
        internal static string ERR_COMMAND_ERR_TYPE_UNDEFINED { get { return ResourceManager.GetString("ERR_COMMAND_ERR_TYPE_UNDEFINED", Culture); } }
        internal static string ERR_COMMUNICATION { get { return ResourceManager.GetString("ERR_COMMUNICATION", Culture); } }
        internal static string ERR_COMM_ERR_TYPE_CORRUPT_REQUEST { get { return ResourceManager.GetString("ERR_COMM_ERR_TYPE_CORRUPT_REQUEST", Culture); } }
        internal static string ERR_COMM_ERR_TYPE_CORRUPT_RESPONSE { get { return ResourceManager.GetString("ERR_COMM_ERR_TYPE_CORRUPT_RESPONSE", Culture); } }
        internal static string ERR_COMM_ERR_TYPE_NOT_CONNECTED { get { return ResourceManager.GetString("ERR_COMM_ERR_TYPE_NOT_CONNECTED", Culture); } }
        internal static string ERR_COMM_ERR_TYPE_TIMEOUT { get { return ResourceManager.GetString("ERR_COMM_ERR_TYPE_TIMEOUT", Culture); } }
        internal static string ERR_COMM_ERR_TYPE_UNDEFINED { get { return ResourceManager.GetString("ERR_COMM_ERR_TYPE_UNDEFINED", Culture); } }
        internal static string ERR_COM_PORT_NONE_OR_EMPTY { get { return ResourceManager.GetString("ERR_COM_PORT_NONE_OR_EMPTY", Culture); } }
        internal static string ERR_CONNECTION_GENERICPORT_NOT_ESTABLISHED_AFTER_RETRIES { get { return ResourceManager.GetString("ERR_CONNECTION_GENERICPORT_NOT_ESTABLISHED_AFTER_RETRIES", Culture); } }
        internal static string ERR_CONNECTION_NOT_ESTABLISHED_DONT_ADD_TASK { get { return ResourceManager.GetString("ERR_CONNECTION_NOT_ESTABLISHED_DONT_ADD_TASK", Culture); } }
        internal static string ERR_CONNECT_FAILED { get { return ResourceManager.GetString("ERR_CONNECT_FAILED", Culture); } }
        internal static string ERR_COULD_NOT_ESTABLISH_A_CONNECTION { get { return ResourceManager.GetString("ERR_COULD_NOT_ESTABLISH_A_CONNECTION", Culture); } }
        internal static string ERR_DEVICE_REFUSED_COMMAND { get { return ResourceManager.GetString("ERR_DEVICE_REFUSED_COMMAND", Culture); } }
        internal static string ERR_DONT_CHANGE_PROPERTY_VOLUME_AND_POSITION_DURING_SEQUENCE_RUN { get { return ResourceManager.GetString("ERR_DONT_CHANGE_PROPERTY_VOLUME_AND_POSITION_DURING_SEQUENCE_RUN", Culture); } }
        internal static string ERR_DONT_USE_STOPINJECT_IN_A_METHOD { get { return ResourceManager.GetString("ERR_DONT_USE_STOPINJECT_IN_A_METHOD", Culture); } }
        internal static string ERR_DRIVER_DEVICE_NOT_CREATED { get { return ResourceManager.GetString("ERR_DRIVER_DEVICE_NOT_CREATED", Culture); } }
        internal static string ERR_DRIVER_DEVICE_NOT_INITIALIZED { get { return ResourceManager.GetString("ERR_DRIVER_DEVICE_NOT_INITIALIZED", Culture); } }
        internal static string ERR_FAILED_COMMAND_DISCONNECT_WHILE_BUSY { get { return ResourceManager.GetString("ERR_FAILED_COMMAND_DISCONNECT_WHILE_BUSY", Culture); } }
        internal static string ERR_FAILED_COMMAND_INJECT { get { return ResourceManager.GetString("ERR_FAILED_COMMAND_INJECT", Culture); } }
        internal static string ERR_FAILED_COMMAND_INJECT_WHILE_BUSY { get { return ResourceManager.GetString("ERR_FAILED_COMMAND_INJECT_WHILE_BUSY", Culture); } }
        internal static string ERR_FAILED_COMMAND_RECALIBRATE { get { return ResourceManager.GetString("ERR_FAILED_COMMAND_RECALIBRATE", Culture); } }
        internal static string ERR_FAILED_COMMAND_RECALIBRATE_WHILE_BUSY { get { return ResourceManager.GetString("ERR_FAILED_COMMAND_RECALIBRATE_WHILE_BUSY", Culture); } }
        internal static string ERR_FAILED_COMMAND_STOP { get { return ResourceManager.GetString("ERR_FAILED_COMMAND_STOP", Culture); } }
        internal static string ERR_FAILED_COMMAND_STOP_WHILE_BUSY { get { return ResourceManager.GetString("ERR_FAILED_COMMAND_STOP_WHILE_BUSY", Culture); } }
        internal static string ERR_FAILED_COMMAND_WASH { get { return ResourceManager.GetString("ERR_FAILED_COMMAND_WASH", Culture); } }
        internal static string ERR_FAILED_COMMAND_WASH_WHILE_BUSY { get { return ResourceManager.GetString("ERR_FAILED_COMMAND_WASH_WHILE_BUSY", Culture); } }
        internal static string ERR_FAILED_COMMAND_WHILE_FIRMWARE_BUSY { get { return ResourceManager.GetString("ERR_FAILED_COMMAND_WHILE_FIRMWARE_BUSY", Culture); } }
        internal static string ERR_FIRMWARE_UNEXPECTED_FIRMWARE_STATE_STANDBY_DURING_INJECTING { get { return ResourceManager.GetString("ERR_FIRMWARE_UNEXPECTED_FIRMWARE_STATE_STANDBY_DURING_INJECTING", Culture); } }
        internal static string ERR_FW_MISSING_SAMPLE_VIAL_ABORT_SEQUENCE { get { return ResourceManager.GetString("ERR_FW_MISSING_SAMPLE_VIAL_ABORT_SEQUENCE", Culture); } }
        internal static string ERR_FW_MISSING_SAMPLE_VIAL_SKIP_INJECTION { get { return ResourceManager.GetString("ERR_FW_MISSING_SAMPLE_VIAL_SKIP_INJECTION", Culture); } }
        internal static string ERR_FW_MISSING_SOLVENT_VIAL { get { return ResourceManager.GetString("ERR_FW_MISSING_SOLVENT_VIAL", Culture); } }
        internal static string ERR_FW_MISSING_WASTE_BOTTLE { get { return ResourceManager.GetString("ERR_FW_MISSING_WASTE_BOTTLE", Culture); } }
        internal static string ERR_FW_SAMPLER_POSITION_NOT_SET { get { return ResourceManager.GetString("ERR_FW_SAMPLER_POSITION_NOT_SET", Culture); } }
        internal static string ERR_INJECTION_ABORTED_BY_MANUAL_STOP { get { return ResourceManager.GetString("ERR_INJECTION_ABORTED_BY_MANUAL_STOP", Culture); } }
        internal static string ERR_INJECT_MULTIPLE { get { return ResourceManager.GetString("ERR_INJECT_MULTIPLE", Culture); } }
        internal static string ERR_INJECT_RETENTION_TIME_0 { get { return ResourceManager.GetString("ERR_INJECT_RETENTION_TIME_0", Culture); } }
        internal static string ERR_MANUAL_BLOCKED { get { return ResourceManager.GetString("ERR_MANUAL_BLOCKED", Culture); } }
        internal static string ERR_NOT_READY_FOR_SAMPLE { get { return ResourceManager.GetString("ERR_NOT_READY_FOR_SAMPLE", Culture); } }
        internal static string ERR_ONSENDRECEIVE { get { return ResourceManager.GetString("ERR_ONSENDRECEIVE", Culture); } }
        internal static string ERR_OPEN_CONNECTION { get { return ResourceManager.GetString("ERR_OPEN_CONNECTION", Culture); } }
        internal static string ERR_OUTRANGE_AIRVOLUME_MAX_VALUE_WOULD_BE { get { return ResourceManager.GetString("ERR_OUTRANGE_AIRVOLUME_MAX_VALUE_WOULD_BE", Culture); } }
        internal static string ERR_OUTRANGE_DRAWSPEED { get { return ResourceManager.GetString("ERR_OUTRANGE_DRAWSPEED", Culture); } }
        internal static string ERR_OUTRANGE_FILLSTROKES { get { return ResourceManager.GetString("ERR_OUTRANGE_FILLSTROKES", Culture); } }
        internal static string ERR_OUTRANGE_MODEOFDUALINJECTIONSYNCHRONIZATION { get { return ResourceManager.GetString("ERR_OUTRANGE_MODEOFDUALINJECTIONSYNCHRONIZATION", Culture); } }
        internal static string ERR_OUTRANGE_NEEDLEDEPTH { get { return ResourceManager.GetString("ERR_OUTRANGE_NEEDLEDEPTH", Culture); } }
        internal static string ERR_OUTRANGE_POSITION { get { return ResourceManager.GetString("ERR_OUTRANGE_POSITION", Culture); } }
        internal static string ERR_OUTRANGE_POSTINJECTIONTIME { get { return ResourceManager.GetString("ERR_OUTRANGE_POSTINJECTIONTIME", Culture); } }
        internal static string ERR_OUTRANGE_POSTWASHCYCLES { get { return ResourceManager.GetString("ERR_OUTRANGE_POSTWASHCYCLES", Culture); } }
        internal static string ERR_OUTRANGE_POSTWASHVIALS { get { return ResourceManager.GetString("ERR_OUTRANGE_POSTWASHVIALS", Culture); } }
        internal static string ERR_OUTRANGE_PREINJECTIONTIME { get { return ResourceManager.GetString("ERR_OUTRANGE_PREINJECTIONTIME", Culture); } }
        internal static string ERR_OUTRANGE_PREWASHCYCLES { get { return ResourceManager.GetString("ERR_OUTRANGE_PREWASHCYCLES", Culture); } }
        internal static string ERR_OUTRANGE_PREWASHVIALS { get { return ResourceManager.GetString("ERR_OUTRANGE_PREWASHVIALS", Culture); } }
        internal static string ERR_OUTRANGE_SAMPLEWASHCYCLES { get { return ResourceManager.GetString("ERR_OUTRANGE_SAMPLEWASHCYCLES", Culture); } }
        internal static string ERR_OUTRANGE_SUPPORTFAKEINJECTION { get { return ResourceManager.GetString("ERR_OUTRANGE_SUPPORTFAKEINJECTION", Culture); } }
        internal static string ERR_OUTRANGE_VOLUME { get { return ResourceManager.GetString("ERR_OUTRANGE_VOLUME", Culture); } }
        internal static string ERR_PORT_TYPE { get { return ResourceManager.GetString("ERR_PORT_TYPE", Culture); } }
        internal static string ERR_READ_CONFIGURATION { get { return ResourceManager.GetString("ERR_READ_CONFIGURATION", Culture); } }
        internal static string ERR_SYRINGE_TYPE_CHANGE_DURING_INJECTION { get { return ResourceManager.GetString("ERR_SYRINGE_TYPE_CHANGE_DURING_INJECTION", Culture); } }
        internal static string ERR_SYRINGE_TYPE_IN_METHOD { get { return ResourceManager.GetString("ERR_SYRINGE_TYPE_IN_METHOD", Culture); } }
        internal static string ERR_TRAYTYPE_DURING_SEQUENCE_RUN { get { return ResourceManager.GetString("ERR_TRAYTYPE_DURING_SEQUENCE_RUN", Culture); } }
        internal static string ERR_TRAYTYPE_IN_METHOD { get { return ResourceManager.GetString("ERR_TRAYTYPE_IN_METHOD", Culture); } }
        internal static string ERR_TRAYTYPE_SELECTED_MISMATCH1_FW_2_17 { get { return ResourceManager.GetString("ERR_TRAYTYPE_SELECTED_MISMATCH1_FW_2_17", Culture); } }
        internal static string ERR_TRAYTYPE_SELECTED_MISMATCH1_FW_3_01 { get { return ResourceManager.GetString("ERR_TRAYTYPE_SELECTED_MISMATCH1_FW_3_01", Culture); } }
        internal static string ERR_TRAYTYPE_SELECTED_MISMATCH2 { get { return ResourceManager.GetString("ERR_TRAYTYPE_SELECTED_MISMATCH2", Culture); } }
        internal static string ERR_UNKNOWN_TRAYTYPE { get { return ResourceManager.GetString("ERR_UNKNOWN_TRAYTYPE", Culture); } }
        internal static string ERR_USING_GC_TRACE1300_1310_PRE_INJECT_DELAY_TIME { get { return ResourceManager.GetString("ERR_USING_GC_TRACE1300_1310_PRE_INJECT_DELAY_TIME", Culture); } }
        internal static string WARN_AIRVOLUME_WILL_BE_ROUNDED_TO_NEXT_UPPER_VALID { get { return ResourceManager.GetString("WARN_AIRVOLUME_WILL_BE_ROUNDED_TO_NEXT_UPPER_VALID", Culture); } }
        internal static string WARN_FIRMWARE_UNEXPECTED_FIRMWARE_STATE_STANDBY_DURING_INJECTING { get { return ResourceManager.GetString("WARN_FIRMWARE_UNEXPECTED_FIRMWARE_STATE_STANDBY_DURING_INJECTING", Culture); } }
        internal static string WARN_SYRINGE_SIZE_CHANGE { get { return ResourceManager.GetString("WARN_SYRINGE_SIZE_CHANGE", Culture); } }
        internal static string WARN_TRACE13001310_DELAY_TIMES_BOTH_0 { get { return ResourceManager.GetString("WARN_TRACE13001310_DELAY_TIMES_BOTH_0", Culture); } }
    }
}
