/*
 * Turns ElectronicSignature objects into transfer records and back, and reads and writes those
 * records through a storage object keyed by item id or item version id. The constructor builds a
 * data mapper on top of a transaction log mapper, plus a storage object, both over the same
 * command manager. Every storage call passes the schema version that the version provider reports
 * at that moment. Unsigned signatures are never stored and yield no transfer data.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Maps the ElectronicSignature data to the database.
    /// </summary>
    internal class ElectronicSignatureMapper
    {
        /// <summary>
        /// The electronic signature mapper consists of two parts, a transaction log mapper and an ElectronicSignatureStorage.
        /// </summary>
        public ElectronicSignatureMapper(CommandManager commandManager,
                                        IDatabaseSchemaVersionProvider versionProvider)
        {
            if (commandManager == null)
                throw new ArgumentNullException("commandManager");
            if (versionProvider == null)
                throw new ArgumentNullException("versionProvider");
            VersionProvider = versionProvider;

            // The transaction log mapper shares the command manager and version provider, and it
            // is handed only to the data mapper.
            var transactionLogMapper = new TransactionLogMapper(commandManager, versionProvider);
            DataMapper = new ElectronicSignatureDataMapper(transactionLogMapper);
            Storage = new ElectronicSignatureStorage(commandManager);
        }


        public void Load(System.Guid itemId, long versionTransactionNumber, ElectronicSignature signature)
        {
            if (signature == null)
            {
                throw new ArgumentNullException("signature");
            }

            // Reads the stored record for this item at the given version transaction number, then
            // copies it into the caller's signature object.
            var transferData = Storage.Load(itemId, versionTransactionNumber, SchemaVersion);

            DataMapper.TransferToObject(transferData, signature);
        }

        public void Load(
            IDictionary<Guid, ElectronicSignature> signatures,
            long versionTransactionNumber)
        {
            if(signatures == null)
            {
                throw new ArgumentNullException("signatures");
            }


            // A single storage call fetches the records for all item ids in the dictionary at
            // once.
            var transferDatas = Storage.Load(signatures.Keys, versionTransactionNumber, SchemaVersion);

            foreach(var pair in signatures)
            {
                ElectronicSignatureTransferData transferData;
                // An id with no stored record gets a default transfer record, so every signature
                // in the dictionary still goes through TransferToObject.
                if (!transferDatas.TryGetValue(pair.Key,  out transferData))
                {
                    transferData = new ElectronicSignatureTransferData();
                }

                DataMapper.TransferToObject(transferData, pair.Value);
            }
        }

        public void Insert(Guid itemVersionId, ElectronicSignature signature)
        {
            // A NotSigned signature is skipped, so no row is written for it.
            if(signature.Status != SignatureStatus.NotSigned)
            {
                var transferData = DataMapper.ObjectToTransfer(signature);

                Storage.Insert(itemVersionId, transferData, SchemaVersion);
            }
        }

        public void Insert(Guid itemVersionId, ElectronicSignature signature, Guid currentTxnId)
        {
            if (signature.Status != SignatureStatus.NotSigned)
            {
                // Works like the two-argument Insert, except that the current transaction id is
                // also given to the data mapper when it builds the record.
                var transferData = DataMapper.ObjectToTransfer(signature, currentTxnId);

                Storage.Insert(itemVersionId, transferData, SchemaVersion);
            }
        }

        public ElectronicSignatureTransferData CreateTransferData(ElectronicSignature signature)
        {
            if (signature.Status == SignatureStatus.NotSigned)
            {
                // An unsigned signature gets null instead of a record, in line with the Insert
                // guards.
                return null;
            }

            return DataMapper.ObjectToTransfer(signature);
        }

        private ElectronicSignatureDataMapper DataMapper { get; set; }
        private ElectronicSignatureStorage Storage { get; set; }
        private IDatabaseSchemaVersionProvider VersionProvider { get; set; }
        /// <summary>
        /// Read from the provider on each access rather than cached, so a schema version change
        /// applies to the next call.
        /// </summary>
        private Version SchemaVersion { get { return VersionProvider.PresentSchemaVersion; } }

    }
}
