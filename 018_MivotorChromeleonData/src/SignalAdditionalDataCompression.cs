/*
 * Writes and reads the fixed 16-byte header that precedes compressed additional signal data.
 * WriteHeader lays out a magic value, the header length, the compression method and two sizes, in
 * BinaryWriter's little-endian order. ReadHeader reads them back and rejects any mismatch. It also
 * consumes any extra header bytes, so the stream is left at the payload.
 */
using System;
using System.IO;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
	internal static class SignalAdditionalDataCompression
	{
		public const int CompressionLevel = 5;
		/// <summary>
		/// 1 &lt;&lt; 20 is 1,048,576 bytes.
		/// </summary>
		public const int DictionarySize = 1 << 20;
		public const int MagicValue = 0x43416444;
		/// <summary>
		/// 4 (magic) + 2 (length) + 2 (method) + 4 (payload size) + 4 (uncompressed size) = 16
		/// bytes.
		/// </summary>
		private const Int16 HeaderLength = 16;

		public static void WriteHeader(Stream output, AdditionalDataCompressionMethod method, int payloadSize, int uncompressedSize)
		{
			var headerStream = new MemoryStream(HeaderLength);
			var binaryWriter = new BinaryWriter(headerStream);

			binaryWriter.Write(MagicValue);
			binaryWriter.Write(HeaderLength);
			binaryWriter.Write((Int16)method);
			binaryWriter.Write(payloadSize);
			binaryWriter.Write(uncompressedSize);

			// Closing the writer flushes it and closes the MemoryStream, whose ToArray still works
			// afterwards.
			binaryWriter.Close();

			var headerBytes = headerStream.ToArray();
			output.Write(headerBytes, 0, headerBytes.Length);
		}

		/// <summary>
		/// Reads the header from the start of an in-memory blob. headerLength tells where the
		/// payload begins, and the two sizes describe it.
		/// </summary>
		public static void ReadHeader(byte[] blob, out int payloadSize, out int uncompressedSize, out Int16 headerLength, out AdditionalDataCompressionMethod method)
		{
			var inputStream = new MemoryStream(blob, 0, blob.Length, writable: false);
			inputStream.Seek(0, SeekOrigin.Begin);

			ReadHeader(inputStream, out payloadSize, out uncompressedSize, out headerLength, out method);
		}

		private static void ReadHeader(Stream input, out int payloadSize, out int uncompressedSize, out Int16 headerLength, out AdditionalDataCompressionMethod method)
		{
			var binaryReader = new BinaryReader(input);

			var magicValue = binaryReader.ReadInt32();
			if (magicValue != MagicValue)
			{
				throw new InvalidDataException();
			}

			headerLength = binaryReader.ReadInt16();
			// A header shorter than 16 bytes is invalid; a longer one is accepted, and its extra
			// bytes are skipped below.
			if (headerLength < HeaderLength)
			{
				throw new InvalidDataException();
			}

			var methodValue = binaryReader.ReadInt16();
			// Only the Lzma method is accepted; any other value throws InvalidDataException.
			if (methodValue != (Int16)AdditionalDataCompressionMethod.Lzma)
			{
				throw new InvalidDataException();
			}
			method = (AdditionalDataCompressionMethod)methodValue;

			payloadSize = binaryReader.ReadInt32();
			uncompressedSize = binaryReader.ReadInt32();

			if (headerLength > HeaderLength)
			{
				// For example, a declared length of 20 reads and discards 4 more bytes.
				var remainingBytes = (Int16)(headerLength - HeaderLength);
				input.Read(new byte[remainingBytes], 0, remainingBytes);
			}
		}
	}
}
