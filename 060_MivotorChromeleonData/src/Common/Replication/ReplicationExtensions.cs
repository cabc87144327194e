/*
 * Converts replication engine errors into display messages and maps raw data items to file
 * identification types, either by their transfer-data class or by their ItemTypeId; both routes
 * give the same result for the same kind of item. It also tells whether a transaction package was
 * saved from the instrument controller. It also folds a deferred transaction package into an
 * immediate one. Any item kind without a mapping raises NotImplementedException.
 */
using System;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    internal static class ReplicationExtensions
    {
        public static string ToLocalizedString(this EngineError error)
        {
            switch (error)
            {
                case EngineError.UploadPackageFailed:
                    return ErrorMessages.UploadPackageFailed;
                case EngineError.RetrieveRemoteTransactionInformationFailed:
                    return ErrorMessages.RetrieveRemoteTransactionInformationFailed;
                case EngineError.LoadTransactionPackageFailed:
                    return ErrorMessages.LoadTransactionPackageFailed;
                case EngineError.MissingTransactionPackage:
                    return ErrorMessages.MissingTransactionPackage;
                case EngineError.DifferentTransactionOrder:
                    return ErrorMessages.DifferentTransactionOrder;
                case EngineError.UnknownError:
                    return ErrorMessages.UnknownError;
                default:
                    // Errors without a dedicated message fall back to the enum member's name, so
                    // the caller still gets a non-empty text.
                    return error.ToString();
            }
        }

        /// <summary>
        /// Chooses the type by the runtime class of the transfer data. A null argument matches no
        /// `is` check, so it reaches the NotImplementedException just like an unknown subclass.
        /// </summary>
        internal static FileIdentification.FileTypeEx GetFileIdentificationTypeEx(this RawDataItemTransferData transferData)
        {
            if (transferData is AuditTrailTransferData)
                return FileIdentification.FileTypeEx.CompressedAuditTrail;
            // Custom and MS raw items share one extended type, so the caller cannot tell them
            // apart by this value alone.
            if (transferData is CustomRawItemTransferData || transferData is MSRawItemTransferData)
                return FileIdentification.FileTypeEx.XRaw;
            if (transferData is SignalTransferData)
                return FileIdentification.FileTypeEx.Signal;
            if (transferData is SpectralFieldTransferData)
                return FileIdentification.FileTypeEx.SpectraField;

            throw new NotImplementedException(ErrorMessages.RawDataItemTransferDataUnknown);
        }

        /// <summary>
        /// Gives the same mapping as the transfer-data overload above, keyed by the item type id
        /// instead of the object's class.
        /// </summary>
        internal static FileIdentification.FileTypeEx GetFileIdentificationTypeEx(this ItemTypeId typeId)
        {
            switch (typeId)
            {
                case ItemTypeId.AuditTrail:
                    return FileIdentification.FileTypeEx.CompressedAuditTrail;
                case ItemTypeId.Signal:
                    return FileIdentification.FileTypeEx.Signal;
                case ItemTypeId.MSRawItem:
                case ItemTypeId.CustomRawItem:
                    return FileIdentification.FileTypeEx.XRaw;
                case ItemTypeId.SpectralField:
                    return FileIdentification.FileTypeEx.SpectraField;
                default:
                    throw new NotImplementedException(ErrorMessages.RawDataItemTransferDataUnknown);
            }
        }

        /// <summary>
        /// Only spectral fields get their own file type. Signal, audit trail, MS raw and custom raw
        /// items all map to RawFile, even though their extended types differ.
        /// </summary>
        internal static FileIdentification.FileType GetFileIdentificationType(this ItemTypeId typeId)
        {
            switch (typeId)
            {
                case ItemTypeId.Signal:                
                case ItemTypeId.AuditTrail:                
                case ItemTypeId.MSRawItem:                
                case ItemTypeId.CustomRawItem:                
                    return FileIdentification.FileType.RawFile;
                case ItemTypeId.SpectralField:
                    return FileIdentification.FileType.SpectraField;
                default:
                    throw new NotImplementedException(ErrorMessages.RawDataItemTransferDataUnknown);
            }
        }

        /// <summary>
        /// Gives the same result as the ItemTypeId overload above, chosen by the object's runtime
        /// class; null also falls through to the throw.
        /// </summary>
        internal static FileIdentification.FileType GetFileIdentificationType(this RawDataItemTransferData transferData)
        {
            if (transferData is AuditTrailTransferData)
                return FileIdentification.FileType.RawFile;
            if (transferData is CustomRawItemTransferData || transferData is MSRawItemTransferData)
                return FileIdentification.FileType.RawFile;
            if (transferData is SignalTransferData)
                return FileIdentification.FileType.RawFile;
            if (transferData is SpectralFieldTransferData)
                return FileIdentification.FileType.SpectraField;

            throw new NotImplementedException(ErrorMessages.RawDataItemTransferDataUnknown);
        }

        internal static bool ExecutedFromInstrumentController(this TransactionPackage package)
        {
            if (package == null)
                throw new ArgumentNullException("package");
            // A package without a save command counts as not coming from the instrument
            // controller, rather than causing an exception.
            return package.SaveCommand != null && package.SaveCommand.ApplicationHint == ApplicationHint.InstrumentController;
        }

        /// <summary>
        /// Mutates immediateTxp in place. Copy-id entries from the deferred package are added only
        /// for item ids the immediate map does not already hold, so on a duplicate the immediate
        /// entry is kept. After that, the save commands are merged.
        /// </summary>
        public static void MergeDeferredTransactionPackage(this TransactionPackage immediateTxp, TransactionPackage deferredTxp)
        {
            foreach (var idCopyIdEntry in deferredTxp.ItemIdCopyIdPathMap.ItemIdCopiedIdList)
            {
                if (!immediateTxp.ItemIdCopyIdPathMap.Contains(idCopyIdEntry.ItemId))
                    immediateTxp.ItemIdCopyIdPathMap.Add(new ItemIdCopyIdPathMapEntry(idCopyIdEntry));
            }

            var mergeSucceeded = SaveCommandTransformations.MergeDeferredRawFileCommand(immediateTxp.SaveCommand, deferredTxp.SaveCommand);
            // A deferred transaction number of zero or less is left out. Otherwise the smaller of
            // the two numbers is kept: for example, immediate 12 and deferred 9 give 9. The number
            // is changed only when the raw file command merge reports success.
            if (mergeSucceeded && deferredTxp.SaveResult.CurrentTransactionNumber > 0)
            {
                //update the next transaction id
                immediateTxp.SaveResult.CurrentTransactionNumber = Math.Min(deferredTxp.SaveResult.CurrentTransactionNumber, immediateTxp.SaveResult.CurrentTransactionNumber);
            }
        }
    }
}
