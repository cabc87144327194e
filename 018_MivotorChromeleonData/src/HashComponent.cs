using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Makes and verifies the hashes of data items. The versioned data hash of an item covers its
    /// versioned data and the data hashes of its children (the hashed tree of a signed sequence);
    /// the version hash adds what is written on commit; the item hash covers the unversioned data
    /// and the new audit trail entries.
    /// </summary>
    /// <remarks>
    /// Each item's data hash is made with a context of its own, since the method rises to what the
    /// item's data needs; the method is stored in front of the hash value (four bytes), so that
    /// the hash is verified with the method it was made with.
    /// </remarks>
    internal static class HashComponent
    {
        private const int MethodLength = sizeof(int);

        /// <summary>
        /// Computes and stores the data hash of the item and of every child below it. Each hashed
        /// item is reported to <paramref name="progressCallback"/>; a false answer stops.
        /// </summary>
        /// <returns>False when the callback stopped the hash.</returns>
        public static bool UpdateVersionedDataHashImplementation(DataItem item, HashOperationContext context,
            ElectronicSignatureProgressCallback progressCallback, CacheTransaction transaction)
        {
            bool completed = true;
            ComputeDataHash(item, hashedItem => CopyForItem(context), (hashedItem, dataHash) =>
            {
                hashedItem.BaseData.DataHash = dataHash;
                return progressCallback == null || progressCallback(hashedItem, null);
            }, ref completed);
            return completed;
        }

        /// <summary>
        /// Stores the version hash: the data hash with what the item writes for the committed
        /// transaction.
        /// </summary>
        public static void UpdateVersionedDataHashOnCommitImplementation(DataItem item, HashOperationContext context,
            ITransactionLogEntry currentLogicalTransaction)
        {
            HashWriter writer = new HashWriter(context);
            writer.WriteBytes(item.BaseData.DataHash);
            item.WriteVersionedDataToHashStreamOnCommit(writer, currentLogicalTransaction);
            item.BaseData.VersionHash = writer.Complete();
        }

        /// <summary>
        /// Combines the version hash of the item with the version hashes of its children.
        /// </summary>
        public static void UpdateCumulativeVersionHashImplementation(DataItem item, HashOperationContext context)
        {
            HashWriter writer = new HashWriter(context);
            writer.WriteBytes(item.BaseData.VersionHash);
            foreach (DataItem child in item.EnumerateChildrenForHash())
            {
                writer.WriteGuid(child.Id);
                writer.WriteBytes(child.BaseData.VersionHash);
            }
            item.BaseData.VersionHash = writer.Complete();
        }

        /// <summary>
        /// Stores the item hash: the unversioned data, the data hash and the audit trail entries
        /// the transaction adds to the item.
        /// </summary>
        public static void UpdateItemHashImplementation(DataItem item, HashOperationContext context,
            ITransactionLogEntry currentLogicalTransaction, IDictionary<IDataItem, List<ItemAuditTrailEntry>> newAuditTrailEntries)
        {
            HashWriter writer = new HashWriter(context);
            item.WriteUnversionedDataToHashStream(writer);
            writer.WriteBytes(item.BaseData.DataHash);
            List<ItemAuditTrailEntry> entries;
            if (newAuditTrailEntries != null && newAuditTrailEntries.TryGetValue(item, out entries))
            {
                writer.WriteUnsorted(entries);
            }
            item.BaseData.ItemHash = writer.Complete();
        }

        /// <summary>
        /// Computes the data hash of the item (and its children) again, each with the method its
        /// stored hash was made with, and compares it with the stored one. Every item is reported
        /// to the callback with its error, if any; the first error is thrown at the end.
        /// </summary>
        public static void VerifyHashImplementation(DataItem item, Version productVersion, Version serverVersion,
            ElectronicSignatureProgressCallback progressCallback)
        {
            Exception firstError = null;
            bool completed = true;
            ComputeDataHash(item, hashedItem => ForVerify(hashedItem, productVersion, serverVersion), (hashedItem, dataHash) =>
            {
                Exception error = CheckStoredHash(hashedItem, dataHash);
                if (error != null && firstError == null)
                {
                    firstError = error;
                }
                return progressCallback == null || progressCallback(hashedItem, error);
            }, ref completed);
            if (firstError != null)
            {
                throw firstError;
            }
        }

        private static HashOperationContext CopyForItem(HashOperationContext context)
        {
            return new HashOperationContext(context.Method, context.Algorithm, context.Options,
                context.SubmitVersion, context.SubmitServerVersion, context.IsVerifying);
        }

        /// <summary>
        /// The context to verify the stored hash of the item: the method it was made with (the
        /// newest known one when no hash is stored; the check then reports the missing hash).
        /// </summary>
        private static HashOperationContext ForVerify(DataItem item, Version productVersion, Version serverVersion)
        {
            byte[] stored = item.BaseData.DataHash;
            ItemHashMethod method = stored != null && stored.Length > MethodLength
                ? (ItemHashMethod)BitConverter.ToInt32(stored, 0)
                : ItemHashMethod.MaxKnown;
            return new HashOperationContext(method, ItemHashAlgorithm.SHA256, ItemHashOptions.ForElectronicSignature,
                productVersion, serverVersion, true);
        }

        private static Exception CheckStoredHash(DataItem item, byte[] dataHash)
        {
            byte[] stored = item.BaseData.DataHash;
            if (stored == null)
            {
                return new SignatureException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.ItemHashUnknown, item.Url, item.VersionNumber));
            }
            if (!stored.SequenceEqual(dataHash))
            {
                return new SignatureException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.ItemHashIncorrect, item.Url, item.VersionNumber));
            }
            return null;
        }

        /// <summary>
        /// The data hash of an item: the method, then the hash of its versioned data followed by
        /// the ids and data hashes of its children (computed first). <paramref name="hashed"/>
        /// receives every item with its hash, children before their parent; returning false
        /// stops.
        /// </summary>
        private static byte[] ComputeDataHash(DataItem item, Func<DataItem, HashOperationContext> contextOf,
            Func<DataItem, byte[], bool> hashed, ref bool completed)
        {
            HashOperationContext context = contextOf(item);
            HashWriter writer = new HashWriter(context);
            item.WriteDataToHashStream(writer);
            foreach (DataItem child in item.EnumerateChildrenForHash())
            {
                byte[] childHash = ComputeDataHash(child, contextOf, hashed, ref completed);
                if (!completed)
                {
                    return null;
                }
                writer.WriteGuid(child.CopiedId);
                writer.WriteBytes(childHash);
            }
            byte[] hash = BitConverter.GetBytes((int)context.Method).Concat(writer.Complete()).ToArray();
            if (!hashed(item, hash))
            {
                completed = false;
                return null;
            }
            return hash;
        }
    }
}
