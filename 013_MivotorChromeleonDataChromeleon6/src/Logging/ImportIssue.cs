using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging
{
    public enum ImportIssue
    {
        Unknown = 0,
        /// <summary>
        /// Explicit 1 starts the sequence; later members follow implicitly, so inserting one shifts
        /// all later values.
        /// </summary>
        LogOnly = 1,
        CmbImportProgress,
        CmbImport,
        ItemTypeNotSupported,
        AdjustedIncompatibleWavelengthRange,
        InvalidResponseFactor,
        ComException,
        UnknownQntColumn,
        UnsupportedQntColumn,
        SignatureVerificationFailed,
        Invalid3DField,
        EmptyPeakIdentificationName,
        TruncatedPeakIdentificationName,
        InvalidAuditTrail,
        InvalidItemName
    }
}
