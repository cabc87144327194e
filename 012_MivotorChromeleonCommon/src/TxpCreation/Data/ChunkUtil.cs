/*
 * Splits a serialized object into Chunk pieces of at most MaxChunkSize bytes and joins received
 * chunks back into one array. CreateDataChunks serializes through ToByteArray, as protobuf or
 * DataContract XML via SerializeToStream, and then splits the bytes with GetChunkList.
 * CombineChunksToByteArray reverses the split by copying each chunk to its Position, so the order
 * of chunks in the collection does not matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Common.TxpCreation.Data
{
    public class ChunkUtil
    {
        /// <summary>
        /// 0x100000 equals 1,048,576 bytes.
        /// </summary>
        public static readonly int MaxChunkSize = 0x100000; // or 1 MB or 1,048,576 bytes 

        public static IList<Chunk> CreateDataChunks<T>(T dataToChunk, string errorMessage, bool useBinary) where T : class
        {
            var serializedData = ToByteArray(dataToChunk, useBinary);

            // Empty serializer output throws an exception carrying the caller's message, so this
            // method never returns an empty list.
            if (serializedData.Length <= 0)
            {
                throw new InvalidOperationException(errorMessage);
            }
            var dataChunkList = GetChunkList(serializedData);
            return dataChunkList;
        }


        public static IList<Chunk> GetChunkList(byte[] bytesToTransmit)
        {
            IList<Chunk> chunkList = new List<Chunk>();
            int totalBytes = bytesToTransmit.Length;
            int copiedSoFar = 0;
            // For example, 2,500,000 bytes give chunks at positions 0 and 1,048,576 holding
            // 1,048,576 bytes each. A last chunk at position 2,097,152 then holds 402,848 bytes.
            // An empty array gives an empty list.
            while (copiedSoFar < totalBytes)
            {
                var bytesLeft = totalBytes - copiedSoFar;
                var nextArray = bytesLeft < MaxChunkSize ? new byte[bytesLeft] : new byte[MaxChunkSize];

                Buffer.BlockCopy(
                    src: bytesToTransmit,
                    srcOffset: copiedSoFar,
                    dst: nextArray,
                    dstOffset: 0,
                    count: bytesLeft < MaxChunkSize ? bytesLeft : MaxChunkSize);
                // A chunk is last when the bytes left fit into one chunk. A payload of exactly
                // 1,048,576 bytes therefore becomes a single chunk marked last.
                var item = new Chunk(nextArray, copiedSoFar, (bytesLeft <= MaxChunkSize));
                chunkList.Add(item);
                // The loop advances by the full chunk size even after a short last chunk, which
                // moves copiedSoFar past the total and ends the loop.
                copiedSoFar += MaxChunkSize;
            }
            return chunkList;
        }

        public static byte[] ToByteArray<T>(T data, bool useBinary) where T : class
        {
            byte[] serializedData;
            using (var memoryStream = new System.IO.MemoryStream())
            {
                // SerializeToStream chooses protobuf or XML from useBinary. The reader must later
                // use the same flag.
                data.SerializeToStream(memoryStream, useBinary: useBinary);
                serializedData = memoryStream.ToArray();
            }
            return serializedData;
        }

        public static byte[] CombineChunksToByteArray(ICollection<Chunk> receivedChunks)
        {
            long capacity = 0;
            // The first pass rejects null chunks or null byte arrays. It also adds up the sizes in
            // a long, so a total above int.MaxValue is caught rather than wrapped.
            foreach (Chunk receivedChunk in receivedChunks)
            {
                if (receivedChunk == null || receivedChunk.Bytes == null)
                {
                    throw new ArgumentException("A chunk contains no data.", "receivedChunks");
                }
                capacity += receivedChunk.Bytes.Length;
            }
            if (capacity > int.MaxValue)
            {
                throw new ArgumentException("The combined chunk size is too large.", "receivedChunks");
            }
            byte[] buffer = new byte[(int)capacity];
            foreach (Chunk receivedChunk in receivedChunks)
            {
                // Each chunk must lie fully inside the buffer. The buffer size is the sum of all
                // chunk lengths, so the chunks are expected to cover it exactly once.
                if (receivedChunk.Position < 0 || receivedChunk.Position > capacity - receivedChunk.Bytes.Length)
                {
                    throw new ArgumentException("A chunk position is out of range.", "receivedChunks");
                }
                Buffer.BlockCopy(receivedChunk.Bytes, 0, buffer, (int)receivedChunk.Position, receivedChunk.Bytes.Length);
            }
            return buffer;
        }
    }
}
