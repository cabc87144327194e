using System;
namespace Brimerel.AIAS1310.AIAS1310
{
    internal enum ModeOfDualInjectionSynchronization : ushort
    {
        /// <summary>
        /// Backed by ushort, so values range from 0 to 65535.
        /// </summary>
        Always = 0,
        IfNoAsIsInStandby = 1
    };

    /// <summary>
    /// Holds firmware state and also to be sent as part of response to one level above to indicate
    /// whether command could be performed immediately if no command in queue or background operations go on
    /// or whether instruction was refused. 
    /// </summary>
    public enum StatusFirmware
    {
        /// <summary>
        /// Sentinel outside the firmware codes, which start at 0, for a state that is not yet
        /// known.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// The front door is closed. The instrument is ready to accept commands.
        /// </summary>
        SamplerStandby = 0,

        /// <summary>
        /// The sampler tower door is open. 
        /// New operations can not be initialized.
        /// </summary>
        SamplerDoorOpen = 1,

        /// <summary>
        /// Indicates that the vial has not been placed in it's location and a sample cannot be collected or prepped.
        /// </summary>
        Error_MissingSampleVial = 2,

        /// <summary>
        /// Indicates that the solvent vial has not been placed in its location and runs cannot be processed.
        /// </summary>
        Error_MissingSolventVial = 3,

        /// <summary>
        /// Indicates that the waste bottle has not been placed in its location and runs cannot be processed.
        /// </summary>
        Error_MissingWasteBottle = 4,

        /// <summary>
        /// When the sampler is first powered on, the sampler is waiting for the power up calibration.
        /// The all of the other commands will  be ignored in this mode.
        /// </summary>
        Error_InitialSamplerPositionNotSet = 5,

        /// <summary>
        /// This mode is set when a new position calibration event is triggered. The other commands will be ignored.
        /// </summary>
        SamplerCalibrating = 6,

        /// <summary>
        /// Indicates the sampler is prepared to inject or recalibrate and is waiting on the GC system ready signal.
        /// </summary>
        SamplerWaitingGCReady = 7,

        /// <summary>
        /// Indicates that the sampler is accepting inputs but is not yet ready to inject sample.
        /// Motors are moving during this mode.
        /// </summary>
        SamplerPreparing = 8,

        /// <summary>
        /// Indicates that sampler has completed injection and is processing remaining steps of the injection.
        /// </summary>
        SamplerInjected = 9,
    };
}
