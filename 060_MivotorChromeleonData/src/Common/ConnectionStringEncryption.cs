/*
 * Turns a connection string into a Base64 blob and back again. Encrypt looks up the
 * IStringEncryption registered for the chosen algorithm and gets a key buffer and ciphertext from
 * it. It writes them after three Int32 fields: a random number, the algorithm id and the key
 * length, with the last two XOR-masked by values derived from the random number. Decrypt reads the
 * same layout in the same order, unmasks the algorithm and length, and passes the key buffer and
 * the remaining bytes to the matching encryption. The dictionary filled by the constructor is the
 * only state the two directions share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data.Common {
    internal class ConnectionStringEncryption : IConnectionStringEncryption {

        /// <summary>
        /// The indexer assigns rather than adds, so a later pair with the same algorithm replaces
        /// an earlier one instead of throwing.
        /// </summary>
        public ConnectionStringEncryption(IEnumerable<KeyValuePair<StringEncryptionAlgorithm, IStringEncryption>> encryptions) {
            if (encryptions == null) {
                throw new ArgumentNullException("encryptions");
            }
            this.Encryptions = new Dictionary<StringEncryptionAlgorithm, IStringEncryption>();
            foreach (var encryption in encryptions) {
                this.Encryptions[encryption.Key] = encryption.Value;
            }
        }

        public string Encrypt(StringEncryptionAlgorithm algorithm, string str) {
            if (str == null) {
                throw new ArgumentNullException("str");
            }
            // None returns the input unchanged, so the result is not Base64, and Decrypt must be
            // called with encrypted set to false to get it back.
            if (algorithm == StringEncryptionAlgorithm.None) {
                return str;
            }
            IStringEncryption encryption;
            if (!this.Encryptions.TryGetValue(algorithm, out encryption)) {
                throw new ArgumentException(ErrorMessages.UnknownConnectionStringEncryption);
            }

            // Item1 is written after a length field and is what Decrypt later passes first; Item2
            // fills the rest of the buffer.
            var data = encryption.Encrypt(str);
            var rng = new RNGCryptoServiceProvider();
            var bytes = new byte[12];
            // Only the first four of the twelve random bytes feed randomNumber.
            rng.GetBytes(bytes);
            // The four bytes are combined big-endian; a first byte of 0x80 or more gives a
            // negative int, and the XOR masks work the same way for it.
            var randomNumber = (bytes[0] << 24) + (bytes[1] << 16) + (bytes[2] << 8) + bytes[3];
            // Addition binds tighter than XOR, so x1 is randomNumber ^ 676 (4+32+128+512) and x2
            // is randomNumber ^ 76 (2+8+64+2); Decrypt must compute both identically.
            var x1 = randomNumber ^ (1 << 2) + (1 << 5) + (1 << 7) + (1 << 9);
            var x2 = randomNumber ^ (1 << 1) + (1 << 3) + (1 << 6) + (1 << 1);
            //
            // Pack:
            //      Header
            //      Algortithm Used
            //      Byte Array Length
            //      Byte Array: JEK
            //      Byte Array: Encrypted String
            // 
            //
            var stream = new MemoryStream();
            var binaryWriter = new BinaryWriter(stream);

            // The random number is stored unmasked so that Decrypt can rebuild x1 and x2 from it.
            binaryWriter.Write(randomNumber);
            binaryWriter.Write(((int) algorithm) ^ x1);
            // Storing v ^ x2 and XORing with x2 again on read restores v, because XOR with the
            // same value undoes itself; the algorithm id above works the same way with x1.
            binaryWriter.Write(data.Item1.Length ^ x2);
            // The byte-array overload writes raw bytes with no length prefix, which is why the key
            // length is stored and why Decrypt has to infer the length of Item2.
            binaryWriter.Write(data.Item1);
            binaryWriter.Write(data.Item2);

            binaryWriter.Close();
            stream.Close();

            // MemoryStream.ToArray still returns the contents after the stream is closed.
            var bufferToBeEncrypted = stream.ToArray();

            return Convert.ToBase64String(bufferToBeEncrypted);
        }

        /// <summary>
        /// When encrypted is true, str must be Base64 in the layout Encrypt writes; text that is
        /// not Base64 fails in Convert.FromBase64String before any field is read.
        /// </summary>
        public string Decrypt(bool encrypted, string str) {
            if (string.IsNullOrEmpty(str)) {
                throw new StringArgumentNullOrEmptyException("str");
            }
            if (!encrypted) {
                return str;
            }
            var bufferToBeDecrypted = Convert.FromBase64String(str);

            var stream = new MemoryStream(bufferToBeDecrypted);
            var binaryReader = new BinaryReader(stream);

            var randomNumber = binaryReader.ReadInt32();
            var x1 = randomNumber ^ (1 << 2) + (1 << 5) + (1 << 7) + (1 << 9);
            var x2 = randomNumber ^ (1 << 1) + (1 << 3) + (1 << 6) + (1 << 1);

            var algorithm = binaryReader.ReadInt32() ^ x1;

            // An id outside the enum, such as one read from a corrupted blob, is rejected before
            // the cast.
            if (!Enum.IsDefined(typeof (StringEncryptionAlgorithm), algorithm)) {
                throw new ArgumentException(ErrorMessages.UnknownConnectionStringEncryption);
            }
            var encryptionAlgorithm = (StringEncryptionAlgorithm) algorithm;

            IStringEncryption encryption;
            if (!this.Encryptions.TryGetValue(encryptionAlgorithm, out encryption)) {
                throw new ArgumentException(ErrorMessages.UnknownConnectionStringEncryption);
            }

            var length = binaryReader.ReadInt32() ^ x2;
            var keyBuffer = binaryReader.ReadBytes(length);
            // The ciphertext is what remains after the three 4-byte headers and the key; for
            // example, a 300-byte buffer with length 128 leaves 300 - 128 - 12 = 160 bytes.
            var length2 = bufferToBeDecrypted.Length - length - (sizeof (int)*3);
            var buffer = binaryReader.ReadBytes(length2);

            var str2 = encryption.Decrypt(keyBuffer, buffer);

            return str2;
        }

        /// <summary>
        /// Filled only by the constructor and keyed by algorithm; Encrypt and Decrypt both look up
        /// the same entries.
        /// </summary>
        private IDictionary<StringEncryptionAlgorithm, IStringEncryption> Encryptions { get; set; }

        #region Header

        private const long HeaderKey = 7244019458077122842;

        #endregion
    }
}
