using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail
{
    /// <summary>
    /// Specifies categories of audit trail events that can be written to the audit trail.
    /// </summary>
    [Flags]
    public enum EventTypes
    {
        /// <summary>
        /// Indicates that no event type was specifed.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates the event type for tracking signal parameters.
        /// </summary>
        SignalParameter = 1,

        /// <summary>
        /// Indicates the event type for tracking an event trigger.
        /// </summary>
        Trigger = 2,

        /// <summary>
        /// Indicates the event type for tracking manual control commands.
        /// </summary>
        ManualCommand = 4,

        /// <summary>
        /// Indicates the event type for tracking control and device errors.
        /// </summary>
        Error = 8,
    }
}
