using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The electronic signature of a sequence or an electronic report. Each signing step (submit,
    /// review, approve) is pending until the item is saved; the save gives the step its
    /// transaction log entry and adds the step's binary signature to the packed signature. A
    /// step's binary signature binds the item's versioned data hash to the signing transaction
    /// and signer, so that Verify detects changes of the data after signing.
    /// </summary>
    public partial class ElectronicSignature : IElectronicSignature
    {
        private const byte PackedFormatVersion = 1;

        /// <summary>
        /// The states that are signed one after another and get their own log entry.
        /// </summary>
        internal static readonly IEnumerable<SignatureStates> KnownStates =
            new[] { SignatureStates.Submitted, SignatureStates.Reviewed, SignatureStates.Approved };

        private readonly DataItem m_Item;
        private readonly Dictionary<SignatureStates, ITransactionLogEntry> m_LogEntries = new Dictionary<SignatureStates, ITransactionLogEntry>();
        private SignatureStatus m_Status = SignatureStatus.None;
        private byte[] m_PackedSignature;
        private SignatureStates? m_PendingState;
        private SignatureStates m_PendingResignStates = SignatureStates.None;
        private IIdentity m_PendingUser;
        private string m_PendingComment;

        public event PropertyChangedEventHandler PropertyChanged;

        internal ElectronicSignature(DataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            m_Item = item;
        }

        /// <summary>
        /// Copies the stored signature of <paramref name="other"/> for <paramref name="item"/>; a
        /// pending step is not copied.
        /// </summary>
        internal ElectronicSignature(DataItem item, ElectronicSignature other)
            : this(item)
        {
            if (other != null)
            {
                m_Status = other.m_Status;
                m_PackedSignature = other.m_PackedSignature == null ? null : (byte[])other.m_PackedSignature.Clone();
                foreach (KeyValuePair<SignatureStates, ITransactionLogEntry> pair in other.m_LogEntries)
                {
                    m_LogEntries.Add(pair.Key, pair.Value);
                }
            }
        }

        #region IElectronicSignature
        public SignatureStatus Status
        {
            get { return m_Status; }
            internal set
            {
                if (m_Status != value)
                {
                    m_Status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        public ITransactionLogEntry SubmitLogEntry
        {
            get { return GetLogEntry(SignatureStates.Submitted); }
            internal set { SetLogEntry(SignatureStates.Submitted, value); }
        }

        public ITransactionLogEntry ReviewLogEntry
        {
            get { return GetLogEntry(SignatureStates.Reviewed); }
            internal set { SetLogEntry(SignatureStates.Reviewed, value); }
        }

        public ITransactionLogEntry ApproveLogEntry
        {
            get { return GetLogEntry(SignatureStates.Approved); }
            internal set { SetLogEntry(SignatureStates.Approved, value); }
        }

        public void Submit(SignatureUserToken userToken, string comment)
        {
            Submit(userToken, comment, null);
        }

        /// <summary>
        /// Submits an unsigned item: its versioned data hash is computed now (children included),
        /// and the step is stored with the next save.
        /// </summary>
        public void Submit(SignatureUserToken userToken, string comment, ElectronicSignatureProgressCallback progressCallback)
        {
            CheckUserToken(userToken);
            CheckNoPendingOperation();
            if (m_Status != SignatureStatus.None)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                    "{0} cannot be submitted, because it is signed already ({1}).", m_Item.Url, m_Status));
            }

            if (!m_Item.UpdateVersionedDataHash(progressCallback))
            {
                // The progress callback cancelled the hash; nothing is signed.
                return;
            }
            SetPending(SignatureStates.Submitted, userToken.User, comment);
        }

        /// <summary>
        /// Reviews a submitted item that is neither reviewed nor approved.
        /// </summary>
        public void Review(SignatureUserToken userToken, string comment)
        {
            CheckUserToken(userToken);
            CheckNoPendingOperation();
            if (!IsSigned(SignatureStates.Submitted) || IsSigned(SignatureStates.Reviewed) || IsSigned(SignatureStates.Approved))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                    "{0} cannot be reviewed in signature status {1}.", m_Item.Url, m_Status));
            }
            SetPending(SignatureStates.Reviewed, userToken.User, comment);
        }

        /// <summary>
        /// Approves a submitted item that is not approved yet.
        /// </summary>
        public void Approve(SignatureUserToken userToken, string comment)
        {
            CheckUserToken(userToken);
            CheckNoPendingOperation();
            if (!IsSigned(SignatureStates.Submitted) || IsSigned(SignatureStates.Approved))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                    "{0} cannot be approved in signature status {1}.", m_Item.Url, m_Status));
            }
            SetPending(SignatureStates.Approved, userToken.User, comment);
        }

        /// <summary>
        /// Removes every signing step with the next save. The user token may be null (a removal
        /// made by the program). With <paramref name="implicitUpdate"/> the removed steps are kept
        /// as pending re-sign states: the item then keeps its last update, only its status changes.
        /// </summary>
        public void Remove(SignatureUserToken userToken, string comment, bool implicitUpdate = false)
        {
            CheckNoPendingOperation();
            SignatureStates removedStates = SignedStates;
            m_PendingResignStates = implicitUpdate ? removedStates : SignatureStates.None;
            SetPending(SignatureStates.None, userToken == null ? null : userToken.User, comment);
        }

        public ICollection<Exception> Verify()
        {
            return Verify(null);
        }

        /// <summary>
        /// Recomputes the item's versioned data hash and compares it, then checks the binary
        /// signature of every signed step against the hash, its transaction and its signer.
        /// </summary>
        public ICollection<Exception> Verify(ElectronicSignatureProgressCallback progressCallback)
        {
            List<Exception> errors = new List<Exception>();
            if (m_Status == SignatureStatus.None)
            {
                return errors;
            }

            Dictionary<SignatureStates, PackedEntry> entries;
            try
            {
                entries = Unpack(m_PackedSignature);
            }
            catch (DataException ex)
            {
                errors.Add(ex);
                return errors;
            }

            PackedEntry submitEntry;
            Version productVersion = entries.TryGetValue(SignatureStates.Submitted, out submitEntry) ? submitEntry.ProductVersion : null;
            try
            {
                errors.AddRange(m_Item.VerifyHash(productVersion, null, progressCallback));
            }
            catch (Exception ex)
            {
                errors.Add(ex);
                if (progressCallback != null)
                {
                    progressCallback(m_Item, ex);
                }
            }

            byte[] dataHash = m_Item.BaseData.DataHash;
            foreach (SignatureStates state in KnownStates.Where(IsSigned))
            {
                PackedEntry entry;
                if (!entries.TryGetValue(state, out entry))
                {
                    errors.Add(new DataException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.MissingBinarySignature, state)));
                    continue;
                }
                ITransactionLogEntry logEntry = GetLogEntry(state);
                if (logEntry == null)
                {
                    errors.Add(new DataException(ErrorMessages.MissingSignatureTransaction));
                    continue;
                }
                byte[] expected = ComputeSignatureValue(dataHash, state, logEntry.Id, logEntry.User == null ? Guid.Empty : logEntry.User.Id);
                if (!expected.SequenceEqual(entry.Value))
                {
                    errors.Add(new DataException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.IncorrectSignatureValue, m_Item.Url)));
                }
            }
            return errors;
        }
        #endregion

        #region Members for the data layer
        /// <summary>
        /// The binary signatures of all signed steps, as stored with the item version.
        /// </summary>
        internal byte[] PackedSignature
        {
            get { return m_PackedSignature; }
            set { m_PackedSignature = value; }
        }

        /// <summary>
        /// The step stored with the next save: a signed state, or <see cref="SignatureStates.None"/>
        /// for the removal of the signature; null when nothing is pending.
        /// </summary>
        internal SignatureStates? PendingState
        {
            get { return m_PendingState; }
        }

        /// <summary>
        /// The steps removed by an implicit removal that is pending.
        /// </summary>
        internal SignatureStates PendingResignStates
        {
            get { return m_PendingResignStates; }
        }

        /// <summary>
        /// The signer of the pending step.
        /// </summary>
        internal IIdentity PendingUser
        {
            get { return m_PendingUser; }
        }

        internal bool IsSignatureOperationPending
        {
            get { return m_PendingState.HasValue; }
        }

        internal ITransactionLogEntry GetLogEntry(SignatureStates state)
        {
            ITransactionLogEntry entry;
            return m_LogEntries.TryGetValue(state, out entry) ? entry : null;
        }

        internal void SetLogEntry(SignatureStates state, ITransactionLogEntry entry)
        {
            if (entry == null)
            {
                m_LogEntries.Remove(state);
            }
            else
            {
                m_LogEntries[state] = entry;
            }
            OnPropertyChanged(state + "LogEntry");
        }

        /// <summary>
        /// The transactions of all signed steps.
        /// </summary>
        internal IEnumerable<ITransactionLogEntry> GetReferencedTransactions()
        {
            return KnownStates.Select(GetLogEntry).Where(entry => entry != null).ToList();
        }

        /// <summary>
        /// The audit trail operation of the pending step, or <paramref name="defaultOperation"/>
        /// when nothing is pending.
        /// </summary>
        internal ItemOperation GetPendingAuditTrailOperation(ItemOperation defaultOperation)
        {
            if (!m_PendingState.HasValue)
            {
                return defaultOperation;
            }
            switch (m_PendingState.Value)
            {
                case SignatureStates.Submitted:
                    return ItemOperation.Submitted;
                case SignatureStates.Reviewed:
                    return ItemOperation.Reviewed;
                case SignatureStates.Approved:
                    return ItemOperation.Approved;
                default:
                    return ItemOperation.SignatureRemoved;
            }
        }

        /// <summary>
        /// Called while the item is saved: the pending step gets the transaction being committed
        /// (signed by the pending user) and its binary signature; a pending removal drops all
        /// steps.
        /// </summary>
        internal void UpdatePendingSignature(ITransactionLogEntry currentTransaction)
        {
            if (!m_PendingState.HasValue)
            {
                return;
            }
            SignatureStates state = m_PendingState.Value;
            if (state == SignatureStates.None)
            {
                foreach (SignatureStates known in KnownStates)
                {
                    SetLogEntry(known, null);
                }
                m_PackedSignature = null;
                Status = SignatureStatus.None;
                return;
            }

            if (currentTransaction == null)
            {
                throw new DataException(ErrorMessages.ItemSignatureTransactionNotSet);
            }
            Dictionary<SignatureStates, PackedEntry> entries = Unpack(m_PackedSignature);

            TransactionLogEntry logEntry = (TransactionLogEntry)currentTransaction.Clone();
            if (m_PendingUser != null)
            {
                logEntry.User = m_PendingUser;
            }
            if (!string.IsNullOrEmpty(m_PendingComment))
            {
                logEntry.Comment = m_PendingComment;
            }
            SetLogEntry(state, logEntry);

            byte[] dataHash = m_Item.BaseData.DataHash;
            entries[state] = new PackedEntry(Brimerel.Chromeleon.ProductInfo.DataLayerVersion,
                ComputeSignatureValue(dataHash, state, logEntry.Id, logEntry.User == null ? Guid.Empty : logEntry.User.Id));
            m_PackedSignature = Pack(entries);
        }

        /// <summary>
        /// Forgets the pending step (after the save or its rollback).
        /// </summary>
        internal void ClearPendingState()
        {
            m_PendingState = null;
            m_PendingResignStates = SignatureStates.None;
            m_PendingUser = null;
            m_PendingComment = null;
        }

        /// <summary>
        /// Drops the whole signature, for a copy that must not be signed.
        /// </summary>
        internal void Reset()
        {
            ClearPendingState();
            foreach (SignatureStates state in KnownStates)
            {
                SetLogEntry(state, null);
            }
            m_PackedSignature = null;
            Status = SignatureStatus.None;
        }
        #endregion

        #region Helpers
        private SignatureStates SignedStates
        {
            get { return (SignatureStates)((int)m_Status & (int)(SignatureStates.Submitted | SignatureStates.Reviewed | SignatureStates.Approved)); }
        }

        private bool IsSigned(SignatureStates state)
        {
            return (SignedStates & state) == state;
        }

        private void SetPending(SignatureStates state, IIdentity user, string comment)
        {
            m_PendingState = state;
            m_PendingUser = user;
            m_PendingComment = comment;
            Status = state == SignatureStates.None
                ? SignatureStatus.None
                : (SignatureStatus)((int)SignedStates | (int)state);
            m_Item.SetChanged(ItemPropertyCategories.SignStatus);
        }

        private static void CheckUserToken(SignatureUserToken userToken)
        {
            if (userToken == null)
            {
                throw new ArgumentNullException("userToken");
            }
        }

        private void CheckNoPendingOperation()
        {
            if (m_PendingState.HasValue)
            {
                throw new InvalidOperationException(ErrorMessages.SignatureOperationStillPending);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// SHA-256 over the data hash, the step, the transaction and the signer.
        /// </summary>
        private static byte[] ComputeSignatureValue(byte[] dataHash, SignatureStates state, Guid transactionId, Guid userId)
        {
            using (SHA256 sha = SHA256.Create())
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(dataHash == null ? 0 : dataHash.Length);
                if (dataHash != null)
                {
                    writer.Write(dataHash);
                }
                writer.Write((int)state);
                writer.Write(transactionId.ToByteArray());
                writer.Write(userId.ToByteArray());
                writer.Flush();
                return sha.ComputeHash(stream.ToArray());
            }
        }

        private sealed class PackedEntry
        {
            public PackedEntry(Version productVersion, byte[] value)
            {
                ProductVersion = productVersion;
                Value = value;
            }

            public Version ProductVersion { get; private set; }

            public byte[] Value { get; private set; }
        }

        // Layout: format version, entry count, then per entry the state, the product version and
        // the length-prefixed signature value.
        private static byte[] Pack(Dictionary<SignatureStates, PackedEntry> entries)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(PackedFormatVersion);
                writer.Write(entries.Count);
                foreach (KeyValuePair<SignatureStates, PackedEntry> pair in entries.OrderBy(p => p.Key))
                {
                    writer.Write((int)pair.Key);
                    writer.Write(pair.Value.ProductVersion == null ? string.Empty : pair.Value.ProductVersion.ToString());
                    writer.Write(pair.Value.Value.Length);
                    writer.Write(pair.Value.Value);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        private static Dictionary<SignatureStates, PackedEntry> Unpack(byte[] packed)
        {
            Dictionary<SignatureStates, PackedEntry> entries = new Dictionary<SignatureStates, PackedEntry>();
            if (packed == null || packed.Length == 0)
            {
                return entries;
            }
            using (BinaryReader reader = new BinaryReader(new MemoryStream(packed)))
            {
                byte version = reader.ReadByte();
                if (version != PackedFormatVersion)
                {
                    throw new DataException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnsupportedSignatureValueForVerify, version));
                }
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    SignatureStates state = (SignatureStates)reader.ReadInt32();
                    string productVersion = reader.ReadString();
                    int length = reader.ReadInt32();
                    byte[] value = reader.ReadBytes(length);
                    if (value.Length != length)
                    {
                        throw new DataException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidBinarySignatureLength, state, length));
                    }
                    entries[state] = new PackedEntry(string.IsNullOrEmpty(productVersion) ? null : new Version(productVersion), value);
                }
            }
            return entries;
        }
        #endregion
    }
}
