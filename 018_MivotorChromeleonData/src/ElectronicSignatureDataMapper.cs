/*
 * Moves electronic signatures between domain objects and transfer records. Writing a record is
 * delegated to ElectronicSignatureTransferMapper. Reading a record restores the status and packed
 * signature, then resolves the transaction log entry behind each signature state. It first
 * collects the transaction ids of all states and loads them in one call through
 * TransactionLogMapper. It then attaches each entry to its state, substituting a copied user when
 * the name or details stored with the signature differ from those in the log.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.DataTransfer;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Common.Serialization;
    using System.Xml;

    internal class ElectronicSignatureDataMapper
    {
        /// <summary>
        /// The log mapper is supplied by the caller, while each instance creates its own transfer
        /// mapper.
        /// </summary>
        public ElectronicSignatureDataMapper(TransactionLogMapper transactionLogMapper)
        {
            this.TransactionLogMapper = transactionLogMapper;
            this.TransferMapper = new ElectronicSignatureTransferMapper();
        }

        private TransactionLogMapper TransactionLogMapper
        {
            get;
            set;
        }

        private ElectronicSignatureTransferMapper TransferMapper
        {
            get;
            set;
        }

        public ElectronicSignatureTransferData ObjectToTransfer(ElectronicSignature signature)
        {
            var transData = this.TransferMapper.ObjectToTransfer(signature);
            return transData;
        }

        public ElectronicSignatureTransferData ObjectToTransfer(ElectronicSignature signature, Guid currentTxnId)
        {
            var transData = this.TransferMapper.ObjectToTransfer(signature, currentTxnId);
            return transData;
        }

        public void TransferToObject(ElectronicSignatureTransferData data, ElectronicSignature signature)
        {
            signature.Status = data.SignatureStatus;
            signature.PackedSignature = data.SignedHash;

            var additionalData = new AdditionalUsersData();
            // The extra user data is optional XML. When it is absent, an empty AdditionalUsersData
            // is used so that the per-state lookups below still have an object to query.
            if (!string.IsNullOrEmpty(data.AdditionalUserData))
            {
                var document = new XmlDocument();
                document.LoadXml(data.AdditionalUserData);
                var reader = new CmDataReader(document, Type.EmptyTypes);
                additionalData = reader.Source.ReadKnownObject<AdditionalUsersData>("AdditionalUserData", true);
            }

            // The set removes duplicates, so a transaction shared by several states is requested
            // only once.
            var txnIds = new HashSet<Guid>();
            foreach (var state in ElectronicSignature.KnownStates)
            {
                var txnId = GetSignatureStateTransaction(data, state);
                if (txnId != Guid.Empty)
                {
                    txnIds.Add(txnId);
                }
            }

            // All entries are loaded in one batch; the indexer below then expects every collected
            // id to be present in the result.
            var logEntriesById = this.TransactionLogMapper.Load(txnIds);
            foreach (var state in ElectronicSignature.KnownStates)
            {
                var txnId = GetSignatureStateTransaction(data, state);
                // A state without a transaction gets no log entry on the signature.
                if (txnId == Guid.Empty) continue;

                var additionalUserData = additionalData.GetUserData(state);

                var userName = GetSignatureStateUserName(data, state);
                var originalLogEntry = logEntriesById[txnId];
                var originalUser = originalLogEntry.User as UserData;
                if (!string.IsNullOrEmpty(userName) && null != additionalUserData && null != originalUser)
                {
                    // Null full name and job title are turned into empty strings before the
                    // ordinal comparison. For example, a null full name is compared as empty
                    // against an empty name in the log and counts as equal.
                    if (additionalUserData.FullName == null)
                    {
                        additionalUserData.FullName = string.Empty;
                    }
                    if (additionalUserData.JobTitle == null)
                    {
                        additionalUserData.JobTitle = string.Empty;
                    }

                    // If any of the four fields differs, the user and the log entry are copied
                    // with the signature's values. The loaded entry itself is never modified.
                    if (!string.Equals(userName, originalUser.Name, StringComparison.Ordinal)
                        ||!string.Equals(additionalUserData.FullName, originalUser.FullName, StringComparison.Ordinal)
                        ||!string.Equals(additionalUserData.JobTitle, originalUser.JobTitle, StringComparison.Ordinal)
                        ||!string.Equals(additionalUserData.EmailAddress, originalUser.EmailAddress, StringComparison.Ordinal))
                    {
                        var updatedUser = new UserData(originalUser)
                        {
                            Name = userName,
                            FullName = additionalUserData.FullName,
                            JobTitle = additionalUserData.JobTitle,
                            EmailAddress = additionalUserData.EmailAddress
                        };
                        originalLogEntry = new TransactionLogEntry(originalLogEntry) { User = updatedUser };
                    }
                }
                // The state receives either the entry as loaded or the copy carrying the updated
                // user.
                signature.SetLogEntry(state, originalLogEntry);
            }
        }

        /// <summary>
        /// Any state other than these three yields Guid.Empty, so both loops in TransferToObject
        /// skip it.
        /// </summary>
        private static Guid GetSignatureStateTransaction(ElectronicSignatureTransferData data, SignatureStates state)
        {
            var txnId = Guid.Empty;
            switch (state)
            {
                case SignatureStates.Submitted:
                    txnId = data.SubmitTransaction;
                    break;
                case SignatureStates.Reviewed:
                    txnId = data.ReviewTransaction;
                    break;
                case SignatureStates.Approved:
                    txnId = data.ApproveTransaction;
                    break;
            }
            return txnId;
        }

        /// <summary>
        /// Any other state yields an empty name, which prevents the user from being replaced for
        /// that state.
        /// </summary>
        private static string GetSignatureStateUserName(ElectronicSignatureTransferData data, SignatureStates state)
        {
            var userName = string.Empty;
            switch (state)
            {
                case SignatureStates.Submitted:
                    userName = data.SubmitUserName;
                    break;
                case SignatureStates.Reviewed:
                    userName = data.ReviewUserName;
                    break;
                case SignatureStates.Approved:
                    userName = data.ApproveUserName;
                    break;
            }
            return userName;
        }
    }
}
