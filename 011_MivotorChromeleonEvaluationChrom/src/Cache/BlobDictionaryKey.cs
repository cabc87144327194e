/*
 * Turns a channel or one or two GUIDs into a cache key made of a numeric type id plus a byte
 * array, and writes and reads those keys in binary form. Two keys match only when the type ids
 * match and the byte arrays have the same length and the same bytes in the same order. WriteTo
 * writes the type id, then the length, then the bytes, and ReadFrom reads them back in that order
 * to rebuild the key.
 */
using System;
using System.IO;
using System.Text;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{
    /// <summary>
    /// Key into the blob dictionary.
    /// </summary>
    internal class BlobDictionaryKey
    {
        private readonly byte[] m_Bytes;
        private readonly uint m_TypeId;

        /// <summary>
        /// Used by ReadFrom to rebuild a key from stored bytes without knowing how those bytes were
        /// first made.
        /// </summary>
        private BlobDictionaryKey(uint typeId, byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            m_TypeId = typeId;
            m_Bytes = bytes;
        }

        public BlobDictionaryKey(uint typeId, Guid guid)
        {
            m_TypeId = typeId;
            m_Bytes = guid.ToByteArray();
        }

        public BlobDictionaryKey(uint typeId, Guid guid1, Guid guid2)
        {
            m_TypeId = typeId;
            // Two 16-byte GUIDs are placed one after the other, so swapping the two GUIDs gives a
            // different key.
            m_Bytes = new byte[32];
            guid1.ToByteArray().CopyTo(m_Bytes, 0);
            guid2.ToByteArray().CopyTo(m_Bytes, 16);
        }

        private BlobDictionaryKey(uint typeId, string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            m_TypeId = typeId;
            m_Bytes = Encoding.UTF8.GetBytes(text);
        }

        public static BlobDictionaryKey CreateForChannel(uint typeId, IChannel channel)
        {
            if (channel == null)
                throw new ArgumentNullException("channel");

            Guid? instanceKey = channel.ComponentCopiedId;
            Guid? traceKey = channel.TraceId;
            // The GUID pair is used only when both ids are set; if either is null, the key falls
            // back to the channel name.
            if (instanceKey != null && traceKey != null)
                return new BlobDictionaryKey(typeId, instanceKey.Value, traceKey.Value);

            RawData.IMSSignalExtractionParameters p = channel.MSSignalExtractionParameters;
            if (p != null && p.TraceType == RawData.MSTraceType.TotalIon)
                return new BlobDictionaryKey(typeId, "TIC:" + channel.ChannelName);

            return new BlobDictionaryKey(typeId, channel.ChannelName);
        }

        public uint TypeId { get { return m_TypeId; } }

        public override int GetHashCode()
        {
            // Each byte shifts the result left by 3 bits and then XORs the byte in. For example,
            // type id 1 with bytes {2} gives (1 << 3) ^ 2 = 10.
            int result = (int) TypeId;
            foreach (byte b in m_Bytes)
            {
                result <<= 3;
                result ^= b;
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            BlobDictionaryKey other = obj as BlobDictionaryKey;
            if (other == null)
                return false;

            if (other.TypeId != TypeId)
                return false;

            if (other.m_Bytes.Length != m_Bytes.Length)
                return false;

            for (int i = 0; i < m_Bytes.Length; i++)
            {
                if (other.m_Bytes[i] != m_Bytes[i])
                    return false;
            }
            return true;
        }

        public static bool operator ==(BlobDictionaryKey key1, BlobDictionaryKey key2)
        {
            // This calls the static object.Equals, so two nulls are equal and a single null is
            // not.
            return Equals(key1, key2);
        }

        public static bool operator !=(BlobDictionaryKey key1, BlobDictionaryKey key2)
        {
            return !Equals(key1, key2);
        }

        internal void WriteTo(BinaryWriter writer)
        {
            writer.Write(TypeId);
            // The length comes before the bytes so that ReadFrom knows how many bytes to read.
            BinaryChromatogramSerialization.Write7BitEncodedInt(writer, m_Bytes.Length);
            writer.Write(m_Bytes);
        }

        internal static BlobDictionaryKey ReadFrom(BinaryReader reader)
        {
            uint typeId = reader.ReadUInt32();
            int length = BinaryChromatogramSerialization.Read7BitEncodedInt(reader);
            byte[] bytes = reader.ReadBytes(length);
            return new BlobDictionaryKey(typeId, bytes);
        }
    }
}
