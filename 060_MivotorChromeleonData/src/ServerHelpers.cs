// Helpers of the data vault access layer that no file declared: provider names, chunking,
// column binding for optional ids, the shared signal cache and XML blob compression.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Caching;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>Splits a sequence into chunks of at most a given size (for statements with a parameter limit).</summary>
    public static class ChunkEnumerator
    {
        public static IEnumerable<IEnumerable<T>> GetChunks<T>(this IEnumerable<T> items, int chunkSize)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (chunkSize <= 0) throw new ArgumentOutOfRangeException("chunkSize");

            var chunk = new List<T>(chunkSize);
            foreach (T item in items)
            {
                chunk.Add(item);
                if (chunk.Count == chunkSize)
                {
                    yield return chunk;
                    chunk = new List<T>(chunkSize);
                }
            }
            if (chunk.Count > 0)
                yield return chunk;
        }
    }

    /// <summary>ADO.NET invariant names of the Oracle providers.</summary>
    internal static class Oracle
    {
        public const string ManagedDataAccess = "Oracle.ManagedDataAccess.Client";
        public const string UnmanagedDataAccess = "Oracle.DataAccess.Client";
    }

    /// <summary>A command the provider refused as an invalid operation (see CommandExecution).</summary>
    [Serializable]
    public class DbCommandInvalidOperationException : Exception
    {
        public DbCommandInvalidOperationException() { }
        public DbCommandInvalidOperationException(string message) : base(message) { }
        public DbCommandInvalidOperationException(string message, Exception innerException) : base(message, innerException) { }
        protected DbCommandInvalidOperationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

namespace Mivotor.Chromeleon.Data.Utilities
{
    /// <summary>XML stored as GZip-compressed UTF-8 blobs.</summary>
    public static class XmlCompressor
    {
        public static byte[] Compress(string xml)
        {
            if (xml == null) throw new ArgumentNullException("xml");

            using (var buffer = new MemoryStream())
            {
                using (var zip = new GZipStream(buffer, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(xml);
                    zip.Write(bytes, 0, bytes.Length);
                }
                return buffer.ToArray();
            }
        }

        public static byte[] Compress(this XmlDocument document)
        {
            if (document == null) throw new ArgumentNullException("document");
            return Compress(document.OuterXml);
        }

        public static string Uncompress(byte[] blob)
        {
            if (blob == null) throw new ArgumentNullException("blob");

            using (var zip = new GZipStream(new MemoryStream(blob), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>The XML document a blob holds (an empty document for a blob of an empty document).</summary>
        public static XmlDocument UncompresstoXml(this byte[] blob)
        {
            var document = new XmlDocument();
            string xml = Uncompress(blob);
            if (xml.Length > 0)
                document.LoadXml(xml);
            return document;
        }

        /// <summary>True for a missing blob and for a blob that holds no text.</summary>
        public static bool IsStringEmpty(this byte[] blob)
        {
            return blob == null || blob.Length == 0 || Uncompress(blob).Length == 0;
        }
    }
}

namespace Mivotor.Chromeleon.Data.Server
{
    internal static class DictionaryExtensions
    {
        /// <summary>A foreign key from one child column to a (one-column) parent key, delete rule Cascade like the other overloads.</summary>
        public static ForeignKeyConstraint AddForeignKey(this DataTable table, string keyName, DataColumn[] parentColumns, DataColumn childColumn)
        {
            return table.AddForeignKey(keyName, parentColumns, new[] { childColumn });
        }

        /// <summary>Adds each key with the default value; a key listed twice is added once.</summary>
        public static void AddManyKeys<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TKey> keys)
        {
            foreach (TKey key in keys)
                if (!dictionary.ContainsKey(key))
                    dictionary.Add(key, default(TValue));
        }
    }

    /// <summary>Provider names the connection manager accepts for SQL Server.</summary>
    internal static class ProviderNames
    {
        public const string MsSqlClient = "System.Data.SqlClient";
        public const string MsSqlClientLegacy = "SqlClient";
        public const string LocalMsSqlClient = "System.Data.SqlClient.Local";
    }

    /// <summary>
    /// A Guid column; when nullable, Guid.Empty is stored as NULL and NULL reads back as
    /// Guid.Empty.
    /// </summary>
    internal class GuidColumnBinding : SimpleColumnBinding
    {
        private readonly bool m_Nullable;

        public GuidColumnBinding(DataColumn column, string propertyNameChain, bool nullable)
            : base(column, propertyNameChain)
        {
            m_Nullable = nullable;
        }

        protected override object GetValueFromObject(object item)
        {
            object value = base.GetValueFromObject(item);
            return m_Nullable && value is Guid && (Guid)value == Guid.Empty ? null : value;
        }

        protected override void SetValueToObject(object item, object value)
        {
            base.SetValueToObject(item, m_Nullable && (value == null || value is DBNull) ? Guid.Empty : value);
        }
    }
}

namespace Mivotor.Chromeleon.Data.Common.Caching.Storage
{
    /// <summary>The process-wide cache the signal cache shares, keyed by string.</summary>
    internal static class SharedCacheUtil
    {
        private static readonly MemoryCache s_Cache = new MemoryCache("Mivotor.Chromeleon.Data.SharedCache");

        public static void CacheAdd<T>(string key, T value)
        {
            s_Cache.Set(key, value, new CacheItemPolicy { SlidingExpiration = TimeSpan.FromSeconds(Caching.CacheEntry.EXPIRATION_TIME_SEC) });
        }

        public static T CacheGet<T>(string key)
        {
            object value = s_Cache.Get(key);
            return value is T ? (T)value : default(T);
        }

        public static bool CacheContainsKey(string key)
        {
            return s_Cache.Contains(key);
        }

        public static void CacheRemove(string key)
        {
            s_Cache.Remove(key);
        }

        public static IEnumerable<string> CacheGetAllKeys()
        {
            return s_Cache.Select(pair => pair.Key).ToList();
        }

        /// <summary>The byte[] values of the given keys; keys holding no byte[] are left out.</summary>
        public static IDictionary<string, byte[]> CacheMultiGet(IEnumerable<string> keys)
        {
            var result = new Dictionary<string, byte[]>();
            foreach (string key in keys)
            {
                var bytes = s_Cache.Get(key) as byte[];
                if (bytes != null)
                    result[key] = bytes;
            }
            return result;
        }
    }
}
