using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Feeds item data into an integrity hash. A stored item only verifies if the same values are
    /// written in the same order with the same method as when it was stored, so changing the write
    /// sequence changes every hash.
    /// </summary>
    public interface IHashWriter
    {
        /// <summary>
        /// Return the method version specifying the hash algorithm to be applied to item being
        /// stored.
        /// </summary>
        Version SubmitVersion { get; }
        /// <summary>
        /// Return the method version specifying the hash algorithm an item was stored with at server.
        /// </summary>
        Version SubmitServerVersion { get; }

        /// <summary>
        /// Return the method used to verify or store a given item.
        /// </summary>
        ItemHashMethod Method { get; }

        /// <summary>
        ///  If the written document has been stored with a newer method than it was expected, this call will produce an error in order
        ///  to allow the client to abort verification or storage of the item written.
        /// </summary>
        /// <param name="version"></param>
        void NeedAtLeast(ItemHashMethod version);

        /// <summary>
        /// Currently used hash algorithm.
        /// </summary>
        ItemHashAlgorithm Algorithm { get; }

        /// <summary>
        /// Flag set that states the purpose of the hash, for example an electronic signature or a
        /// raw file hash.
        /// </summary>
        ItemHashOptions Options { get; }

        /// <summary>
        /// <b>True</b> if verification is performed.
        /// </summary>
        bool IsVerifying { get; }

        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A boolean value.</param>
        void WriteBool(bool data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">An integer value.</param>
        void WriteInt(int data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A double value.</param>
        void WriteDouble(double data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">Text.</param>
        void WriteString(string data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A <see cref="Guid"/>.</param>
        void WriteGuid(Guid data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">An <see cref="Enum"/>.</param>
        void WriteEnum(Enum data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A <see cref="Version"/>.</param>
        void WriteVersion(Version data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">An <see cref="Uri"/>.</param>
        void WriteUri(Uri data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">An array of <see cref="Byte"/>s.</param>
        void WriteBytes(byte[] data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">An array of <see cref="Byte"/>s.</param>
        /// <param name="index">The start index into the <paramref name="data"/>.</param>
        /// <param name="count">The number of bytes to write into the hash.</param>
        void WriteBytes(byte[] data, int index, int count);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A nullable integer.</param>
        void WriteInt(int? data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A nullable long integer.</param>
        void WriteLong(long? data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A nullable boolean.</param>
        void WriteBool(bool? data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A nullable double.</param>
        void WriteDouble(double? data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A nullable <see cref="DateTime"/>.</param>
        void WriteDateTime(DateTime? data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A nullable <see cref="DateTimeOffset"/>.</param>
        void WriteDateTimeOffset(DateTimeOffset? data);
        /// <summary>
        /// Write a primitive data element to hash into the stream.
        /// </summary>
        /// <param name="data">A nullable <see cref="Guid"/>.</param>
        void WriteGuid(Guid? data);
        /// <summary>
        /// Write a data element to hash into the stream.
        /// </summary>
        /// <param name="data">A <see cref="IHashable"/> instance.</param>
        void WriteObject(IHashable data);
        /// <summary>
        /// Write a data element to hash into the stream.
        /// </summary>
        /// <param name="data">An arbitrary object.</param>
        void WriteObject(object data);
        /// <summary>
        /// Write an enumeration element to hash into the stream.
        /// </summary>
        /// <param name="data">A sequence of named values.</param>
        void WriteElements<T>(IEnumerable<KeyValuePair<string, T>> data);
        /// <summary>
        /// Write an enumeration element to hash into the stream.
        /// </summary>
        /// <param name="data">An <see cref="IEnumerable{T}"/> instance.</param>
        /// <param name="comparison">A method comparing two objects enumerated by the input sequence.</param>
        void WriteElements<T>(IEnumerable<T> data, Comparison<T> comparison);
        /// <summary>
        /// Write an enumeration element to hash into the stream.
        /// </summary>
        /// <param name="data">An <see cref="IEnumerable{T}"/> instance.</param>
        /// <param name="getKey">Method which returns a sortable key for a given element of data.</param>
        void WriteElements<T>(IEnumerable<T> data, Func<T, IComparable> getKey);
        /// <summary>
        /// Write an enumeration element to hash into the stream.
        /// </summary>
        /// <param name="data">An <see cref="IEnumerable{T}"/> instance.</param>
        void WriteElements<T>(IEnumerable<T> data) where T : IComparable<T>;

        /// <summary>
        /// Write an enumeration element to hash into the stream.
        /// </summary>
        /// <param name="data">An <see cref="IEnumerable{T}"/> instance.</param>
        void WriteUnsorted<T>(IEnumerable<T> data);
    }

    /// <summary>
    /// Implemented by items that write their own fields into a hash. Keep the order of AddToHash
    /// writes stable, because reordering them invalidates stored hashes.
    /// </summary>
    public interface IHashable
    {
        /// <summary>
        /// Produce a hash of this item by writing all the item bytes into the writer.
        /// </summary>
        /// <param name="writer">The object used to hash the item's data.</param>
        void AddToHash(IHashWriter writer);
    }
}
