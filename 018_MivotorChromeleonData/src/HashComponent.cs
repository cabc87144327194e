using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The settings a hash is made or verified with: method, algorithm, purpose, the product and
    /// server versions the item was submitted with, and whether a stored hash is verified.
    /// </summary>
    internal sealed class HashOperationContext
    {
        public HashOperationContext(ItemHashMethod method, ItemHashAlgorithm algorithm, ItemHashOptions options,
            Version submitVersion, Version submitServerVersion, bool isVerifying)
        {
            Method = method;
            Algorithm = algorithm;
            Options = options;
            SubmitVersion = submitVersion;
            SubmitServerVersion = submitServerVersion;
            IsVerifying = isVerifying;
        }

        public ItemHashMethod Method { get; private set; }

        public ItemHashAlgorithm Algorithm { get; private set; }

        public ItemHashOptions Options { get; private set; }

        public Version SubmitVersion { get; private set; }

        public Version SubmitServerVersion { get; private set; }

        public bool IsVerifying { get; private set; }

        /// <summary>
        /// The settings of a hash made now for an electronic signature: the newest method, SHA-256.
        /// </summary>
        public static HashOperationContext ForSubmit()
        {
            return new HashOperationContext(ItemHashMethod.MaxKnown, ItemHashAlgorithm.SHA256, ItemHashOptions.ForElectronicSignature,
                Brimerel.Chromeleon.ProductInfo.DataLayerVersion, null, false);
        }

        /// <summary>
        /// The settings to verify a hash made for an electronic signature by the given versions.
        /// </summary>
        public static HashOperationContext ForVerify(Version productVersion, Version serverVersion)
        {
            return new HashOperationContext(ItemHashMethod.MaxKnown, ItemHashAlgorithm.SHA256, ItemHashOptions.ForElectronicSignature,
                productVersion, serverVersion, true);
        }
    }

    /// <summary>
    /// Details of the hash methods.
    /// </summary>
    internal sealed class ItemHashMethodDetails
    {
        /// <summary>
        /// The method from which on the type version of an item is not written into its hash.
        /// </summary>
        public static readonly ItemHashMethodDetails VersioningSupport = new ItemHashMethodDetails(ItemHashMethod.MaxKnown);

        private ItemHashMethodDetails(ItemHashMethod method)
        {
            Method = method;
        }

        public ItemHashMethod Method { get; private set; }
    }

    /// <summary>
    /// Feeds written values into a hash. Every value is written with a tag of its kind, so that
    /// values of different kinds or split differently give different hashes; collections are
    /// written with their count, sorted where the caller gives an order.
    /// </summary>
    internal sealed class HashWriter : IHashWriter, IDisposable
    {
        private enum Tag : byte
        {
            Null, Bool, Int, Long, Double, String, Guid, Enum, Version, Uri, Bytes, DateTime, DateTimeOffset, Object, Elements, Key
        }

        private readonly HashOperationContext m_Context;
        private readonly HashAlgorithm m_Algorithm;
        private readonly MemoryStream m_Buffer = new MemoryStream();
        private readonly BinaryWriter m_Writer;
        private ItemHashMethod m_Method;
        private byte[] m_Result;

        public HashWriter(HashOperationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            m_Context = context;
            m_Method = context.Method;
            m_Algorithm = context.Algorithm == ItemHashAlgorithm.MD5 ? (HashAlgorithm)MD5.Create() : SHA256.Create();
            m_Writer = new BinaryWriter(m_Buffer);
        }

        public Version SubmitVersion
        {
            get { return m_Context.SubmitVersion; }
        }

        public Version SubmitServerVersion
        {
            get { return m_Context.SubmitServerVersion; }
        }

        public ItemHashMethod Method
        {
            get { return m_Method; }
        }

        public ItemHashAlgorithm Algorithm
        {
            get { return m_Context.Algorithm; }
        }

        public ItemHashOptions Options
        {
            get { return m_Context.Options; }
        }

        public bool IsVerifying
        {
            get { return m_Context.IsVerifying; }
        }

        /// <summary>
        /// A value needs a newer method than the writer's: a stored hash cannot be verified, a new
        /// one is made with the needed method if this code knows it.
        /// </summary>
        public void NeedAtLeast(ItemHashMethod version)
        {
            if (version <= m_Method)
            {
                return;
            }
            if (IsVerifying || version > ItemHashMethod.MaxKnown)
            {
                throw new SignatureException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnsupportedSignatureValueForVerify, version));
            }
            m_Method = version;
        }

        public void WriteBool(bool data)
        {
            Write(Tag.Bool);
            m_Writer.Write(data);
        }

        public void WriteInt(int data)
        {
            Write(Tag.Int);
            m_Writer.Write(data);
        }

        public void WriteDouble(double data)
        {
            Write(Tag.Double);
            m_Writer.Write(data);
        }

        public void WriteString(string data)
        {
            if (data == null)
            {
                Write(Tag.Null);
                return;
            }
            Write(Tag.String);
            m_Writer.Write(data);
        }

        public void WriteGuid(Guid data)
        {
            Write(Tag.Guid);
            m_Writer.Write(data.ToByteArray());
        }

        public void WriteEnum(Enum data)
        {
            if (data == null)
            {
                Write(Tag.Null);
                return;
            }
            Write(Tag.Enum);
            m_Writer.Write(data.GetType().Name);
            m_Writer.Write(Convert.ToInt64(data, CultureInfo.InvariantCulture));
        }

        public void WriteVersion(Version data)
        {
            if (data == null)
            {
                Write(Tag.Null);
                return;
            }
            Write(Tag.Version);
            m_Writer.Write(data.ToString());
        }

        public void WriteUri(Uri data)
        {
            if (data == null)
            {
                Write(Tag.Null);
                return;
            }
            Write(Tag.Uri);
            m_Writer.Write(data.OriginalString);
        }

        public void WriteBytes(byte[] data)
        {
            if (data == null)
            {
                Write(Tag.Null);
                return;
            }
            WriteBytes(data, 0, data.Length);
        }

        public void WriteBytes(byte[] data, int index, int count)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            Write(Tag.Bytes);
            m_Writer.Write(count);
            m_Writer.Write(data, index, count);
        }

        public void WriteInt(int? data)
        {
            if (data.HasValue) WriteInt(data.Value); else Write(Tag.Null);
        }

        public void WriteLong(long? data)
        {
            if (!data.HasValue)
            {
                Write(Tag.Null);
                return;
            }
            Write(Tag.Long);
            m_Writer.Write(data.Value);
        }

        public void WriteBool(bool? data)
        {
            if (data.HasValue) WriteBool(data.Value); else Write(Tag.Null);
        }

        public void WriteDouble(double? data)
        {
            if (data.HasValue) WriteDouble(data.Value); else Write(Tag.Null);
        }

        public void WriteDateTime(DateTime? data)
        {
            if (!data.HasValue)
            {
                Write(Tag.Null);
                return;
            }
            Write(Tag.DateTime);
            m_Writer.Write(data.Value.Ticks);
            m_Writer.Write((int)data.Value.Kind);
        }

        public void WriteDateTimeOffset(DateTimeOffset? data)
        {
            if (!data.HasValue)
            {
                Write(Tag.Null);
                return;
            }
            Write(Tag.DateTimeOffset);
            m_Writer.Write(data.Value.UtcTicks);
            m_Writer.Write(data.Value.Offset.Ticks);
        }

        public void WriteGuid(Guid? data)
        {
            if (data.HasValue) WriteGuid(data.Value); else Write(Tag.Null);
        }

        public void WriteObject(IHashable data)
        {
            if (data == null)
            {
                Write(Tag.Null);
                return;
            }
            Write(Tag.Object);
            data.AddToHash(this);
        }

        /// <summary>
        /// Writes a hashable object, a value of a primitive kind or a collection of such values;
        /// any other object cannot be hashed.
        /// </summary>
        public void WriteObject(object data)
        {
            if (data == null) { Write(Tag.Null); return; }
            IHashable hashable = data as IHashable;
            if (hashable != null) { WriteObject(hashable); return; }
            if (data is bool) { WriteBool((bool)data); return; }
            if (data is int) { WriteInt((int)data); return; }
            if (data is long) { WriteLong((long)data); return; }
            if (data is double) { WriteDouble((double)data); return; }
            if (data is float) { WriteDouble((float)data); return; }
            if (data is string) { WriteString((string)data); return; }
            if (data is Guid) { WriteGuid((Guid)data); return; }
            if (data is Enum) { WriteEnum((Enum)data); return; }
            if (data is Version) { WriteVersion((Version)data); return; }
            if (data is Uri) { WriteUri((Uri)data); return; }
            if (data is byte[]) { WriteBytes((byte[])data); return; }
            if (data is DateTime) { WriteDateTime((DateTime)data); return; }
            if (data is DateTimeOffset) { WriteDateTimeOffset((DateTimeOffset)data); return; }
            IEnumerable enumerable = data as IEnumerable;
            if (enumerable != null) { WriteUnsorted(enumerable.Cast<object>()); return; }
            throw new SignatureException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.SignatureUnknownObjectType, data.GetType()));
        }

        public void WriteElements<T>(IEnumerable<KeyValuePair<string, T>> data)
        {
            List<KeyValuePair<string, T>> elements = data.ToList();
            elements.Sort((x, y) => string.CompareOrdinal(x.Key, y.Key));
            WriteCount(elements.Count);
            foreach (KeyValuePair<string, T> element in elements)
            {
                Write(Tag.Key);
                m_Writer.Write(element.Key ?? string.Empty);
                WriteObject((object)element.Value);
            }
        }

        public void WriteElements<T>(IEnumerable<T> data, Comparison<T> comparison)
        {
            List<T> elements = data.ToList();
            elements.Sort(comparison);
            WriteSequence(elements);
        }

        public void WriteElements<T>(IEnumerable<T> data, Func<T, IComparable> getKey)
        {
            WriteSequence(data.OrderBy(getKey).ToList());
        }

        public void WriteElements<T>(IEnumerable<T> data) where T : IComparable<T>
        {
            List<T> elements = data.ToList();
            elements.Sort();
            WriteSequence(elements);
        }

        public void WriteUnsorted<T>(IEnumerable<T> data)
        {
            if (data == null)
            {
                Write(Tag.Null);
                return;
            }
            WriteSequence(data.ToList());
        }

        /// <summary>
        /// The hash of all values written.
        /// </summary>
        public byte[] Complete()
        {
            if (m_Result == null)
            {
                m_Writer.Flush();
                m_Result = m_Algorithm.ComputeHash(m_Buffer.ToArray());
            }
            return m_Result;
        }

        public void Dispose()
        {
            m_Writer.Dispose();
            m_Algorithm.Dispose();
        }

        private void WriteSequence<T>(IList<T> elements)
        {
            WriteCount(elements.Count);
            foreach (T element in elements)
            {
                WriteObject((object)element);
            }
        }

        private void WriteCount(int count)
        {
            Write(Tag.Elements);
            m_Writer.Write(count);
        }

        private void Write(Tag tag)
        {
            if (m_Result != null)
            {
                throw new InvalidOperationException("The hash is complete.");
            }
            m_Writer.Write((byte)tag);
        }
    }

    /// <summary>
    /// Makes and verifies the hashes of data items. The versioned data hash of an item covers its
    /// versioned data and the data hashes of its children (the hashed tree of a signed sequence);
    /// the version hash adds what is written on commit; the item hash covers the unversioned data
    /// and the new audit trail entries.
    /// </summary>
    internal static class HashComponent
    {
        /// <summary>
        /// Computes and stores the data hash of the item and of every child below it. Each hashed
        /// item is reported to <paramref name="progressCallback"/>; a false answer stops.
        /// </summary>
        /// <returns>False when the callback stopped the hash.</returns>
        public static bool UpdateVersionedDataHashImplementation(DataItem item, HashOperationContext context,
            ElectronicSignatureProgressCallback progressCallback, CacheTransaction transaction)
        {
            bool completed = true;
            ComputeDataHash(item, context, (hashedItem, dataHash) =>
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
            using (HashWriter writer = new HashWriter(context))
            {
                writer.WriteBytes(item.BaseData.DataHash);
                item.WriteVersionedDataToHashStreamOnCommit(writer, currentLogicalTransaction);
                item.BaseData.VersionHash = writer.Complete();
            }
        }

        /// <summary>
        /// Combines the version hash of the item with the version hashes of its children.
        /// </summary>
        public static void UpdateCumulativeVersionHashImplementation(DataItem item, HashOperationContext context)
        {
            using (HashWriter writer = new HashWriter(context))
            {
                writer.WriteBytes(item.BaseData.VersionHash);
                foreach (DataItem child in item.EnumerateChildrenForHash())
                {
                    writer.WriteGuid(child.Id);
                    writer.WriteBytes(child.BaseData.VersionHash);
                }
                item.BaseData.VersionHash = writer.Complete();
            }
        }

        /// <summary>
        /// Stores the item hash: the unversioned data, the data hash and the audit trail entries
        /// the transaction adds to the item.
        /// </summary>
        public static void UpdateItemHashImplementation(DataItem item, HashOperationContext context,
            ITransactionLogEntry currentLogicalTransaction, IDictionary<IDataItem, List<ItemAuditTrailEntry>> newAuditTrailEntries)
        {
            using (HashWriter writer = new HashWriter(context))
            {
                item.WriteUnversionedDataToHashStream(writer);
                writer.WriteBytes(item.BaseData.DataHash);
                List<ItemAuditTrailEntry> entries;
                if (newAuditTrailEntries != null && newAuditTrailEntries.TryGetValue(item, out entries))
                {
                    writer.WriteUnsorted(entries);
                }
                item.BaseData.ItemHash = writer.Complete();
            }
        }

        /// <summary>
        /// Computes the data hash of the item (and its children) again and compares it with the
        /// stored one. Every item is reported to the callback with its error, if any; the first
        /// error is thrown at the end.
        /// </summary>
        public static void VerifyHashImplementation(DataItem item, Version productVersion, Version serverVersion,
            ElectronicSignatureProgressCallback progressCallback)
        {
            Exception firstError = null;
            bool completed = true;
            HashOperationContext context = HashOperationContext.ForVerify(productVersion, serverVersion);
            ComputeDataHash(item, context, (hashedItem, dataHash) =>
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
        /// The data hash of an item: its versioned data followed by the ids and data hashes of its
        /// children (computed first). <paramref name="hashed"/> receives every item with its hash,
        /// children before their parent; returning false stops.
        /// </summary>
        private static byte[] ComputeDataHash(DataItem item, HashOperationContext context,
            Func<DataItem, byte[], bool> hashed, ref bool completed)
        {
            using (HashWriter writer = new HashWriter(context))
            {
                item.WriteDataToHashStream(writer);
                foreach (DataItem child in item.EnumerateChildrenForHash())
                {
                    byte[] childHash = ComputeDataHash(child, context, hashed, ref completed);
                    if (!completed)
                    {
                        return null;
                    }
                    writer.WriteGuid(child.CopiedId);
                    writer.WriteBytes(childHash);
                }
                byte[] hash = writer.Complete();
                if (!hashed(item, hash))
                {
                    completed = false;
                    return null;
                }
                return hash;
            }
        }
    }
}
