using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// The parameters of one hash computation: method, algorithm, purpose, the versions of the submit
    /// and whether a stored hash is verified. While a hash is written (not verified) the method rises to
    /// what the written data needs (<see cref="NeedAtLeast"/>); the method is then stored with the hash.
    /// </summary>
    public class HashOperationContext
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

        /// <summary>A new hash of an electronic signature by this product: SHA-256, from the first method on.</summary>
        public static HashOperationContext ForSubmit()
        {
            return new HashOperationContext(ItemHashMethod.Method_7_1_0_774, ItemHashAlgorithm.SHA256, ItemHashOptions.ForElectronicSignature,
                Brimerel.Chromeleon.ProductInfo.Version, null, false);
        }

        public ItemHashMethod Method { get; private set; }

        public ItemHashAlgorithm Algorithm { get; private set; }

        public ItemHashOptions Options { get; private set; }

        public Version SubmitVersion { get; private set; }

        public Version SubmitServerVersion { get; private set; }

        public bool IsVerifying { get; private set; }

        /// <summary>
        /// The written data needs at least the method: a new hash takes it (a method this code does not know
        /// fails); a verified hash stored with an older method cannot match and fails.
        /// </summary>
        public void NeedAtLeast(ItemHashMethod method)
        {
            if (method > ItemHashMethod.MaxKnown)
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "The hash method {0} is not known.", method));
            if (IsVerifying)
            {
                if (method > Method)
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The data needs the hash method {0}, but was stored with {1}.", method, Method));
                return;
            }
            if (method > Method)
                Method = method;
        }
    }

    /// <summary>The purposes (<see cref="ItemHashOptions"/>) a hash writer tells its data about.</summary>
    public static class HashWriterOptions
    {
        public const ItemHashOptions None = ItemHashOptions.None;

        /// <summary>The hash secures an electronic signature and is computed with a strong algorithm.</summary>
        public const ItemHashOptions StrongHashAlgorithm = ItemHashOptions.ForElectronicSignature;
    }

    /// <summary>The hash methods that brought a change of what items write to their hash.</summary>
    public sealed class ItemHashMethodDetails
    {
        /// <summary>Items no longer write their type version (the version of their data format).</summary>
        public static readonly ItemHashMethodDetails VersioningSupport = new ItemHashMethodDetails(ItemHashMethod.Method_7_2_0_2884);

        private ItemHashMethodDetails(ItemHashMethod method)
        {
            Method = method;
        }

        public ItemHashMethod Method { get; private set; }
    }

    /// <summary>
    /// Computes the hash of the written values: each value goes into the hash with a tag of its kind
    /// (so that e.g. a missing value differs from an empty one), collections in the order asked for.
    /// </summary>
    public class HashWriter : IHashWriter
    {
        private readonly HashOperationContext m_Context;
        private readonly HashAlgorithm m_Algorithm;
        private readonly BinaryWriter m_Writer;
        private readonly CryptoStream m_Stream;
        private byte[] m_Hash;

        public HashWriter(HashOperationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            m_Context = context;
            switch (context.Algorithm)
            {
                case ItemHashAlgorithm.SHA256:
                    m_Algorithm = SHA256.Create();
                    break;
                case ItemHashAlgorithm.MD5:
                    m_Algorithm = MD5.Create();
                    break;
                default:
                    throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "The hash algorithm {0} is not known.", context.Algorithm));
            }
            m_Stream = new CryptoStream(Stream.Null, m_Algorithm, CryptoStreamMode.Write);
            m_Writer = new BinaryWriter(m_Stream, Encoding.UTF8);
        }

        public Version SubmitVersion => m_Context.SubmitVersion;

        public Version SubmitServerVersion => m_Context.SubmitServerVersion;

        public ItemHashMethod Method => m_Context.Method;

        public ItemHashAlgorithm Algorithm => m_Context.Algorithm;

        public ItemHashOptions Options => m_Context.Options;

        public bool IsVerifying => m_Context.IsVerifying;

        public void NeedAtLeast(ItemHashMethod version)
        {
            m_Context.NeedAtLeast(version);
        }

        /// <summary>Ends the hash and returns it; nothing can be written afterwards.</summary>
        public byte[] Complete()
        {
            if (m_Hash == null)
            {
                m_Writer.Flush();
                m_Stream.FlushFinalBlock();
                m_Hash = m_Algorithm.Hash;
                m_Algorithm.Dispose();
            }
            return m_Hash;
        }

        private enum Tag : byte
        {
            Null, Bool, Int, Long, Double, String, Guid, Enum, Version, Uri, Bytes, DateTime, DateTimeOffset, Object, Elements
        }

        private bool WriteTag(Tag tag, bool hasValue)
        {
            if (m_Hash != null)
                throw new InvalidOperationException("The hash is complete.");
            m_Writer.Write((byte)(hasValue ? tag : Tag.Null));
            return hasValue;
        }

        public void WriteBool(bool data) { WriteBool((bool?)data); }

        public void WriteInt(int data) { WriteInt((int?)data); }

        public void WriteDouble(double data) { WriteDouble((double?)data); }

        public void WriteGuid(Guid data) { WriteGuid((Guid?)data); }

        public void WriteString(string data)
        {
            if (WriteTag(Tag.String, data != null))
                m_Writer.Write(data);
        }

        public void WriteEnum(Enum data)
        {
            if (WriteTag(Tag.Enum, data != null))
                m_Writer.Write(Convert.ToInt64(data, CultureInfo.InvariantCulture));
        }

        public void WriteVersion(Version data)
        {
            if (WriteTag(Tag.Version, data != null))
                m_Writer.Write(data.ToString());
        }

        public void WriteUri(Uri data)
        {
            if (WriteTag(Tag.Uri, data != null))
                m_Writer.Write(data.OriginalString);
        }

        public void WriteBytes(byte[] data)
        {
            if (data == null)
                WriteTag(Tag.Bytes, false);
            else
                WriteBytes(data, 0, data.Length);
        }

        public void WriteBytes(byte[] data, int index, int count)
        {
            if (WriteTag(Tag.Bytes, data != null))
            {
                m_Writer.Write(count);
                m_Writer.Write(data, index, count);
            }
        }

        public void WriteInt(int? data)
        {
            if (WriteTag(Tag.Int, data.HasValue))
                m_Writer.Write(data.Value);
        }

        public void WriteLong(long? data)
        {
            if (WriteTag(Tag.Long, data.HasValue))
                m_Writer.Write(data.Value);
        }

        public void WriteBool(bool? data)
        {
            if (WriteTag(Tag.Bool, data.HasValue))
                m_Writer.Write(data.Value);
        }

        public void WriteDouble(double? data)
        {
            if (WriteTag(Tag.Double, data.HasValue))
                m_Writer.Write(data.Value);
        }

        /// <summary>Written as UTC ticks, so the same instant gives the same hash whatever its kind.</summary>
        public void WriteDateTime(DateTime? data)
        {
            if (WriteTag(Tag.DateTime, data.HasValue))
                m_Writer.Write((data.Value.Kind == DateTimeKind.Local ? data.Value.ToUniversalTime() : data.Value).Ticks);
        }

        public void WriteDateTimeOffset(DateTimeOffset? data)
        {
            if (WriteTag(Tag.DateTimeOffset, data.HasValue))
            {
                m_Writer.Write(data.Value.UtcTicks);
                m_Writer.Write(data.Value.Offset.Ticks);
            }
        }

        public void WriteGuid(Guid? data)
        {
            if (WriteTag(Tag.Guid, data.HasValue))
                m_Writer.Write(data.Value.ToByteArray());
        }

        public void WriteObject(IHashable data)
        {
            if (WriteTag(Tag.Object, data != null))
                data.AddToHash(this);
        }

        /// <summary>A hashable object adds itself; a plain value is written by its kind.</summary>
        public void WriteObject(object data)
        {
            var hashable = data as IHashable;
            if (hashable != null || data == null)
            {
                WriteObject(hashable);
                return;
            }
            if (data is string) WriteString((string)data);
            else if (data is bool) WriteBool((bool)data);
            else if (data is int) WriteInt((int)data);
            else if (data is long) WriteLong((long)data);
            else if (data is double) WriteDouble((double)data);
            else if (data is Guid) WriteGuid((Guid)data);
            else if (data is Enum) WriteEnum((Enum)data);
            else if (data is Version) WriteVersion((Version)data);
            else if (data is Uri) WriteUri((Uri)data);
            else if (data is byte[]) WriteBytes((byte[])data);
            else if (data is DateTime) WriteDateTime((DateTime)data);
            else if (data is DateTimeOffset) WriteDateTimeOffset((DateTimeOffset)data);
            else throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "A {0} cannot be written to a hash.", data.GetType()));
        }

        /// <summary>The pairs ordered by their key (ordinal).</summary>
        public void WriteElements<T>(IEnumerable<KeyValuePair<string, T>> data)
        {
            if (!WriteTag(Tag.Elements, data != null))
                return;
            var pairs = data.OrderBy(pair => pair.Key, StringComparer.Ordinal).ToList();
            m_Writer.Write(pairs.Count);
            foreach (var pair in pairs)
            {
                WriteString(pair.Key);
                WriteObject(pair.Value);
            }
        }

        public void WriteElements<T>(IEnumerable<T> data, Comparison<T> comparison)
        {
            if (data == null)
            {
                WriteUnsorted<T>(null);
                return;
            }
            var items = data.ToList();
            items.Sort(comparison);
            WriteUnsorted(items);
        }

        public void WriteElements<T>(IEnumerable<T> data, Func<T, IComparable> getKey)
        {
            WriteUnsorted(data == null ? null : data.OrderBy(getKey).ToList());
        }

        public void WriteElements<T>(IEnumerable<T> data) where T : IComparable<T>
        {
            WriteElements(data, (left, right) => left == null ? (right == null ? 0 : -1) : left.CompareTo(right));
        }

        /// <summary>The elements in the order they come.</summary>
        public void WriteUnsorted<T>(IEnumerable<T> data)
        {
            if (!WriteTag(Tag.Elements, data != null))
                return;
            var items = data.ToList();
            m_Writer.Write(items.Count);
            foreach (var item in items)
                WriteObject(item);
        }
    }
}
