namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// This enumerator describes the type of event
    /// </summary>
    public enum EnumEvent
    {
        /// <summary>
        /// The wash command was requested by the user or a external device
        /// </summary>
        RunWash,
        /// <summary>
        /// The  inject  command was requested by the user or a external device
        /// </summary>       
        RunInject,

        /// <summary>
        /// The  stop  command was requested by the user or a external device
        /// </summary>
        RunStop,

        /// <summary>
        /// The  calibrate  command was requested by the user or a external device.
        /// </summary>
        RunRecalibrate,

        /// <summary>
        /// Triggered when driver receives a "Connect" event
        /// </summary>
        Connect,

        /// <summary>
        /// Triggered when a "Connect" command was executed.
        /// </summary>
        Connected,

        /// <summary>
        /// Triggered when driver receives a "Disconnect" event
        /// </summary>
        Disconnect,

        /// <summary>
        /// Triggered when a "Disconnect" command was executed.
        /// </summary>
        Disconnected,

        /// <summary>
        /// This event is used to signal a "ErrorCommunication" event
        /// </summary>
        ErrorCommunication,

        /// <summary>
        /// This event is used to signal a "ErrorEstablishCommunication - Driver does not connect to the instrument after reconnecting" event
        /// </summary>
        ErrorEstablishCommunication,

        /// <summary>
        /// This event is used signal that the driver has starting the inject process
        /// </summary>
        FirmwareSignalsInjected,

        /// <summary>
        /// This event is used signal that the sampler has error happened
        /// </summary>
        ErrorFirmware,

        /// <summary>
        /// This event is used to signal a "driver to wait for a the firmware state machine to enter Standby state"
        /// </summary>
        FirmwareStandby,

        // RunWaitForFirmwareState
        /// <summary>
        /// This event is used to signal a "driver to wait for a specific firmware state".
        /// </summary>
        RunWaitForFirmwareState,

        // RunProcessParameter
        /// <summary>
        /// This event is used to signal a "driver to process the parameter"
        /// </summary>
        RunProcessParameter,

        // RunProcessParameter Finished. 
        /// <summary>
        /// This event is used to signal a "driver has finished the parameter process.
        /// </summary>
        ParameterProcessed
    };
}
