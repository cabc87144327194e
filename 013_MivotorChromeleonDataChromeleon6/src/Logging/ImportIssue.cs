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
        InvalidItemName,

        // Issues of importing processing methods (read by the processing method objects' version 6 mapper).
        ChromeleonType = 16,
        CorruptCm6QntFile = 17,
        EmptyName = 18,
        MapClassConversionIssue = 19,
        ProcessingMethodBlankRunSubtraction = 20,
        ProcessingMethodContents = 21,
        ProcessingMethodUnidentifiedPeakGroups = 22,
        TooLongName = 23,
        UnsupportedCm6Feature = 24,
        ValueNotSupported = 25
    }
}
