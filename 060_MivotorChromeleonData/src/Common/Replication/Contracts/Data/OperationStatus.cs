using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    /// <summary>
    /// Represents the status of an operation (like downloading or uploading an item).
    /// </summary>
    public enum OperationStatus
    {
        /// <summary>
        /// The status could not be resolved. Please consult the logs.
        /// </summary>
        UnknownEnumValue,

        /// <summary>
        /// The operation is currently running and hasn't received an result yet.
        /// </summary>
        Pending,

        /// <summary>
        /// The operation has been done successfully.
        /// </summary>
        Done,

        /// <summary>
        /// The operation failed because of an error.
        /// </summary>
        Failed,

        /// <summary>
        /// The operation is unknown to the service.
        /// Could be caused if the service was reset in the meantime.
        /// </summary>
        UnknownOperation,
        // An operation preparing the cross-vault copy, and one aborted.
        PreparingXVault = 5,
        Aborted = 6
    }
}
