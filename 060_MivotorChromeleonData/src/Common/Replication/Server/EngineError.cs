namespace Mivotor.Chromeleon.Data.Common.Replication.Server
{
    /// <summary>
    /// Indicates what type of error occured.
    /// NOTE: This enum must be backward compatible.
    /// </summary>
    public enum EngineError
    {
        /// <summary>
        /// Values are implicit ordinals starting at 0. Append new members at the end and never
        /// reorder them.
        /// </summary>
        UploadPackageFailed,

        RetrieveRemoteTransactionInformationFailed,

        LoadTransactionPackageFailed,

        MissingTransactionPackage,

        DifferentTransactionOrder,

        UnknownError
    }
}
