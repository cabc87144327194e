/*
 * Holds binary blobs keyed by BlobDictionaryKey and converts the whole set to and from one byte
 * array. The layout is a fixed 64-bit id, an Int32 entry count, and then, for each entry, its key,
 * an Int32 payload length and the payload. Parsing keeps each payload as a slice of the input
 * array instead of copying it, while AddOrReplace stores whole caller arrays. The private Entry
 * class hides this difference, and ToArray serializes both kinds in the same way. Callers can use
 * IsBlobDictionary to test the id before constructing from bytes.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using JetBrains.Annotations;

    using log4net;

    internal class BlobDictionary
    {
        /// <summary>
        /// Format id that ToArray writes first and that the byte constructor and IsBlobDictionary
        /// check.
        /// </summary>
        private const ulong BlobDictionaryId = 3342631090869201986;

        /// <summary>
        /// Each value carries its own key, so ToArray can write key and payload together while
        /// iterating only the values.
        /// </summary>
        private readonly Dictionary<BlobDictionaryKey, Entry> m_Entries = new Dictionary<BlobDictionaryKey, Entry>();

        public BlobDictionary()
        {
        }

        /// <summary>
        /// Parses data written by ToArray. Every failure surfaces as
        /// ChromatogramSerializationException, including truncated input (EndOfStreamException) and
        /// a repeated key (ArgumentException from Add). A negative count yields an empty dictionary
        /// because the loop never runs.
        /// </summary>
        public BlobDictionary([NotNull] byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                try
                {
                    var magic = reader.ReadUInt64();
                    if (magic != BlobDictionaryId)
                    {
// ReSharper disable LocalizableElement
                        s_Log.ErrorFormat("invalid blob dictionary data format id {0:X16}", magic);
// ReSharper restore LocalizableElement
                        throw ChromatogramSerializationException.InvalidData();
                    }

                    var count = reader.ReadInt32();
                    var stream = reader.BaseStream;
                    for (var i = 0; i < count; i++)
                    {
                        var key = BlobDictionaryKey.ReadFrom(reader);
                        var length = reader.ReadInt32();
                        // Rejects a payload that would run past the end. For example, with 100
                        // bytes and the position at 20, a length of 81 exceeds the 80 remaining
                        // bytes.
                        if (length < 0 || length > stream.Length - stream.Position)
                        {
                            throw ChromatogramSerializationException.InvalidData();
                        }

                        // The entry references the input array at the current offset, so that one
                        // array backs every parsed entry.
                        m_Entries.Add(key, new Entry(key, bytes, (int)stream.Position, length));
                        // Skips the payload without copying it. The length was checked above, so
                        // the seek stays within the array.
                        stream.Seek(length, SeekOrigin.Current);
                    }
                }
                catch (ChromatogramSerializationException)
                {
                    // This is already the expected type, so it is rethrown unchanged and not
                    // wrapped a second time.
                    throw;
                }
                catch (Exception ex)
                {
                    throw new ChromatogramSerializationException(ex);
                }
            }
        }

        public int Count
        {
            get { return m_Entries.Count; }
        }

        public IEnumerable<BlobDictionaryKey> Keys
        {
            get { return m_Entries.Keys; }
        }

        public byte[] ToArray()
        {
            byte[] result;
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    writer.Write(BlobDictionaryId);
                    writer.Write(m_Entries.Count);
                    foreach (var entry in m_Entries.Values)
                    {
                        entry.Key.WriteTo(writer);
                        writer.Write(entry.Length);
                        writer.Write(entry.Bytes, entry.Start, entry.Length);
                    }
                }

                result = stream.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Returns null for an unknown key. A parsed entry yields a fresh copy of its slice, while
        /// an entry from AddOrReplace yields the stored array itself.
        /// </summary>
        public byte[] TryGetData(BlobDictionaryKey key)
        {
            Entry entry;
            return m_Entries.TryGetValue(key, out entry) ? entry.ToArray() : null;
        }

        public void AddOrReplace(BlobDictionaryKey key, [NotNull] byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            // Stores the caller's array by reference, so a later change to that array changes what
            // ToArray writes.
            m_Entries[key] = new Entry(key, bytes);
        }

        public bool Remove(BlobDictionaryKey key)
        {
            return m_Entries.Remove(key);
        }

        public void RemoveMany([NotNull] IEnumerable<BlobDictionaryKey> keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException("keys");
            }

            foreach (var key in keys)
            {
                Remove(key);
            }
        }

        /// <summary>
        /// Returns the keys of the given type that are absent from validKeys. Keys of any other
        /// type are never returned.
        /// </summary>
        public BlobDictionaryKey[] GetOutdatedKeys(uint typeId, [NotNull] HashSet<BlobDictionaryKey> validKeys)
        {
            if (validKeys == null)
            {
                throw new ArgumentNullException("validKeys");
            }

            return Keys.Where(key => key.TypeId == typeId && !validKeys.Contains(key)).ToArray();
        }

        internal static bool IsBlobDictionary(byte[] bytes)
        {
            // The array needs more than the 8 id bytes, so input holding only the id returns
            // false.
            if (bytes == null || bytes.Length <= 8)
            {
                return false;
            }

            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                var magic = reader.ReadUInt64();
                return magic == BlobDictionaryId;
            }
        }

        private class Entry
        {
            private readonly BlobDictionaryKey m_Key;
            private readonly byte[] m_Bytes;
            private readonly int m_Start;
            private readonly int m_Length;

            public Entry(BlobDictionaryKey key, byte[] bytes, int start, int length)
            {
                m_Key = key;
                m_Bytes = bytes;
                m_Start = start;
                m_Length = length;
            }

            public Entry(BlobDictionaryKey key, byte[] bytes)
            {
                m_Key = key;
                m_Bytes = bytes;
                m_Length = bytes.Length;
            }

            public BlobDictionaryKey Key
            {
                get { return m_Key; }
            }

            public byte[] Bytes
            {
                get { return m_Bytes; }
            }

            public int Start
            {
                get { return m_Start; }
            }

            public int Length
            {
                get { return m_Length; }
            }

            private bool IsSlice
            {
                // This is false for entries from AddOrReplace, whose start is 0 and whose length
                // equals the array length. Parsed entries are always slices, because the input
                // also holds at least the 12 header bytes.
                get { return m_Start != 0 || m_Length != m_Bytes.Length; }
            }

            public byte[] ToArray()
            {
                if (IsSlice)
                {
                    var result = new byte[Length];
                    Array.Copy(Bytes, Start, result, 0, Length);
                    return result;
                }

                return m_Bytes;
            }
        }

        /// <summary>
        /// Sums the lengths of distinct backing arrays, compared by reference. All parsed entries
        /// together therefore count the full input length once, header included.
        /// </summary>
        public int ComputeTotalSize()
        {
            var set = new HashSet<byte[]>();
            var size = 0;
            foreach (var entry in m_Entries.Values)
            {
                if (set.Add(entry.Bytes))
                {
                    size += entry.Bytes.Length;
                }
            }

            return size;
        }

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(BlobDictionary));

    }
}
