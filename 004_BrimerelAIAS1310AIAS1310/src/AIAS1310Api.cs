using System;

namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// Callback to the AIAS1310 driver to indicate the completion of an action like: injection -
    /// Wash, Recalibrate, Wash.
    /// </summary>
    /// <param name="cmd">Command which initiates the callback. This command could initiated by 
    /// AIAS1310 autosampler or software.</param>
    /// <returns>An event describing the result of the callback execution.</returns>
    public delegate Event AIAS1310CommandCallback(object cmd);

    /// <summary>
    /// Operation state of the device.
    /// </summary>
    public enum StateDevice
    {
        /// <summary>
        /// Not yet known.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Connecting to the harware. 
        /// </summary>
        Connecting = 0,
        /// <summary>
        /// Hardware is connected and ready to accept injections. 
        /// </summary>
        ConnectedAndReady = 1,
        /// <summary>
        /// Disconnecting from the hardware.
        /// </summary>
        Disconnecting = 2,
        /// <summary>
        /// The hardware is disconnected.
        /// </summary>
        Disconnected = 3,
        /// <summary>
        /// Autosampler is injecting the sample.
        /// </summary>
        InjectRunning = 4,
        /// <summary>
        /// Injection is completed.
        /// </summary>
        Injected = 5,
        /// <summary>
        /// Autosampler is recalibrating its needle.
        /// </summary>
        RecalibrateRunning = 6,
        /// <summary>
        /// Autosampler is washing its needle.
        /// </summary>
        WashRunning = 7,
        /// <summary>
        /// Autosampler is stopping its pending operation.
        /// </summary>
        StopRunning = 8,
        /// <summary>
        /// Wait until the firmware state machine enter the standby state.
        /// </summary>
        WaitForFirmwareStandby = 9,
        /// <summary>
        /// Processing command to 1300 series.
        /// </summary>
        ProcessingParameter = 10,
        /// <summary>
        /// Two consecutive communication failures has ocurred.
        /// </summary>
        ErrorCommunication = 11,
    };

    /// <summary>
    /// Describes the reason the command was refused by the instrument.
    /// </summary>
    public enum StatusCommand
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// The Command is successful.
        /// </summary>
        Success = 1,
        /// <summary>
        /// Parameter out of boundary.
        /// </summary>
        ResponseParamOutOfBoundary = 2,
        /// <summary>
        /// ID numbers in request and response are not matching.
        /// </summary>
        ErrorResponseIdNotMatching = 3,
        /// <summary>
        /// Command Id is not supported.
        /// </summary>
        ErrorCommandRefused = 4,
        /// <summary>
        /// Length in response is not equal to the length in the request.
        /// </summary>
        ErrorLength = 5
    }

    /// <summary>
    /// Enumeration of operations. Wash,  inject, Stop and Recalibrate - are recognized by the 
    /// AIAS1310 autosampler and will cause the firmware to move to a corresponding state.
    /// </summary>
    public enum CommandId
    {
        /// <summary>
        /// Undefined command.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Request AIAS1310 autosampler to return current firmware state.
        /// </summary>
        GetMemeory = 0,
        /// <summary>
        /// Memory queries the simulated device answers (id left-aligned, zeros after it).
        /// </summary>
        GetModuleVersion = 1,
        GetMoveTemperature = 2,
        GetInjectionTemperature = 3,
        GetWashingTemperature = 5,
        GetVaporizingTemperature = 6,
        GetSerialNumber = 7,
        GetCurrentCoordinates = 11,
        GetRecalibratingCounter = 12,
        GetInjectionCounter = 13,
        GetLastInjectionTime = 14,
        GetControlBoardVersion = 15,
        /// <summary>
        /// Command id not currently supported by the AIAS1310 autosampler.
        /// </summary>
        ModeDualInjectionSynchronization = 4,
        /// <summary>
        /// Command id not currently supported by the AIAS1310 autosampler.
        /// </summary>
        SupportFakeInjection = 8,
        /// <summary>
        /// Command id used to retrieve maximum vial ID supported by the AIAS1310 autosampler.
        /// </summary>
        MaxPosition = 9,
        /// <summary>
        /// Command id used to get or set current vial ID supported by the AIAS1310 autosampler.
        /// </summary>
        Position = 10,
        /// <summary>
        /// Command id used to get or set syringe volume in mircolitres of the AIAS1310 autosampler.
        /// </summary>
        Volume = 20,
        /// <summary>
        /// Command id used to get or set air syringe volume in mircolitres of the AIAS1310 autosampler.
        /// </summary>
        AirVolume = 21,
        /// <summary>
        /// Command id used to get or set delay interval in millisecond before injection of the AIAS1310 autosampler.
        /// </summary>
        PreInjectDelayTime = 27,
        /// <summary>
        /// Command id used to get or set delay interval in millisecond after injection of the AIAS1310 autosampler.
        /// </summary>
        PostInjectDelayTime = 28,
        /// <summary>
        /// Command id used to get or set aspiration draw speed in microliters per Minute of the AIAS1310 autosampler.
        /// </summary>
        DrawSpeed = 35,
        /// <summary>
        /// Command id used to get or set the number of 
        /// wash cycles during "on-line" wash of the AIAS1310 autosampler.
        /// </summary>
        WashCycles = 23,
        /// <summary>
        /// Command id used to get or set the number "fill" strokes performed after wash of the AIAS1310 autosampler.
        /// </summary>
        FillStrokes = 24,
        /// <summary>
        /// Command id used to get or set delay interval before injection of the AIAS1310 autosampler.
        /// </summary>
        PreInjectWash = 37,
        /// <summary>
        /// Command id used to get or set delay interval after injection of the AIAS1310 autosampler.
        /// </summary>
        PostInjectWash = 22,
        /// <summary>
        /// Command id used to get or set the needle depth of the AIAS1310 autosampler.
        /// </summary>
        NeedleDepth = 61,
        /// <summary>
        /// Stop command id. Causes the AIAS1310 
        /// firmware to move to a stopped state.
        /// </summary>
        Stop = 90,
        /// <summary>
        /// Inject command id. Causes the AIAS1310 
        /// firmware to move to an insert state.
        /// </summary>
        Inject = 91,
        /// <summary>
        /// Wash command id. Causes the AIAS1310 
        /// firmware to move to a wash state.
        /// </summary>
        Wash = 92,
        /// <summary>
        /// Recalibrate command Id. Causes the AIAS1310 
        /// firmware to move to a recalibrate state.
        /// </summary>
        Recalibrate = 93,
        /// <summary>
        /// Command id used to retrieve firmware version of the AIAS1310 autosampler.
        /// </summary>
        FirmwareVersion = 95,
        /// <summary>
        /// Command id used to retrieve the mounted side of the AIAS1310 autosampler.
        /// </summary>
        MountedSide = 96,
        /// <summary>
        /// Command id used to retrieve the status of the AIAS1310 autosampler.
        /// </summary>
        Status = 98
    };


    /// <summary>
    /// This describes the command type.
    /// </summary>
    public enum CommandType
    {
        /// <summary>
        /// Get the specified request from the AIAS1310 autosampler.
        /// </summary>
        Get = 0,
        /// <summary>
        /// Set the specified parameters to the AIAS1310 autosampler.
        /// </summary>
        Set = 1,
        /// <summary>
        /// Perform an Action such as injection, wash, recalibrate or stop - on the AIAS1310 autosampler.
        /// </summary>
        Action = 2
    };

    /// <summary>
    /// Communication errors
    /// </summary>
    public enum ECommunicationResult
    {
        /// <summary>
        /// Communication was successful. The instrument has indicated that the request
        /// is processed successfully.
        /// </summary>
        Acknowledged,

        /// <summary>
        /// The response to the request is corrupt.
        /// </summary>
        CorruptResponse,

        /// <summary>
        /// The request being sent to the instrument is corrupt.
        /// </summary>
        CorruptRequest,

        /// <summary>
        /// Any undefined communication error
        /// </summary>
        UndefinedCommunicationError,

        /// <summary>
        /// No response was seen from the instrument
        /// </summary>
        Timeout,

        /// <summary>
        /// The communication object was not connected.
        /// </summary>
        NotConnected
    };


    /// <summary>
    /// Abstract interface definition to communicate with the instrument. 
    /// </summary>
    public interface IAIAS1310Communication
    {
        /// <summary>
        /// Gets a user friendly communication name for the specific communication subclass.
        /// </summary>
        /// <returns></returns>
        string Name();

        /// <summary>
        /// Closes the interface to the instrument.
        /// </summary>
        bool Close();

        /// <summary>
        /// Opens the interface to the instrument.
        /// </summary>
        bool Open();

        /// <summary>
        /// Determines whether this connection instance is open.
        /// </summary>
        bool IsOpen();

        /// <summary>
        /// Removes all data that is in the receive buffer
        /// </summary>
        void Flush();

        /// <summary>
        /// This method is used to send and receive commands while communicating with the device.
        /// </summary>
        /// <param name="cmd">Command to be sent to the device.</param>
        /// <param name="sResponse">Response from the device.</param>
        /// <returns>The result of the communication.</returns>
        ECommunicationResult SendReceiveCmd(string cmd, out string sResponse);
    }
}
