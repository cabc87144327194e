using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging
{
    public enum ImportIssue
    {
        // Issues of the import of version 6 chromatogram results (011): the data could not be read,
        // data is lost without any way around it, a value of the method's evaluation is lost.
        DataAccessFailed = 40,
        DataLossImpossible = 41,
        ValueFromMethodEvaluationLost = 42,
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
        ValueNotSupported = 25,

        // An item is overwritten (read by the backup engine's import log, 009).
        OverwriteItem = 26
    }
}
