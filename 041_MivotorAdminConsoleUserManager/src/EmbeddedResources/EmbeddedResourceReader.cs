/*
 * Reads an embedded resource stream that starts with a short header and may be DES-encrypted,
 * deflate-compressed, or both, and returns the decoded bytes. DecodeWithFallback and DecodeLocked
 * call DecodeResourceStream under a shared lock, because decoding writes into two static
 * MemoryStream buffers that are reused across calls.
 */
using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace EmbeddedResources {
  internal class EmbeddedResourceReader {

    /// <summary>
    /// Parses the token text that follows "PublicKeyToken=" in the assembly's full name; 15 is the
    /// length of that prefix. A "null" token or any parse error returns null. The 16 hex digits are
    /// parsed as a number and its bytes reversed, which on a little-endian machine gives the bytes
    /// in their written order.
    /// </summary>
    private static byte[] GetPublicKeyToken(Assembly assembly) {
      try {
        string fullName = assembly.FullName;
        int index = fullName.IndexOf("PublicKeyToken=");
        if (index < 0) index = fullName.IndexOf("publickeytoken=");
        if (index < 0) return null;
        index += 15;
        if (fullName[index] == 'n' || fullName[index] == 'N') return null;
        string tokenText = fullName.Substring(index, 16);
        long token = Int64.Parse(tokenText, System.Globalization.NumberStyles.HexNumber);
        byte[] tokenBytes = BitConverter.GetBytes(token);
        Array.Reverse(tokenBytes);
        return tokenBytes;
      }
      catch {
      }
      return null;
    }

    private static readonly object s_syncRoot;
    /// <summary>
    /// Decoding is serialized on s_syncRoot because the static buffers are shared.
    /// </summary>
    internal static byte[] DecodeLocked(Stream stream) { byte[] result; lock (s_syncRoot) { result = DecodeResourceStream(97, stream); } return result; }

    /// <summary>
    /// If taking the lock throws HostProtectionException, decoding is retried without the lock.
    /// </summary>
    internal static byte[] DecodeWithFallback(long tag, Stream stream) {
      try {
        return DecodeLocked(stream);
      }
      catch (System.Security.HostProtectionException) {
        return DecodeResourceStream(97, stream);
      }
    }

    private static readonly int s_decryptCapacity;
    private static readonly int s_inflateCapacity;
    private static readonly MemoryStream s_decryptBuffer = null;
    private static readonly MemoryStream s_inflateBuffer = null;
    internal static byte[] DecodeResourceStream(long tag, Stream stream) {
      Stream input = stream;
      MemoryStream result = null;
      // Skips three header bytes; the fourth byte, complemented, is the flag byte. For example, a
      // stored 0xF5 complements to low bits 0x0A, which sets both bit 2 (decrypt) and bit 8
      // (inflate).
      for (int i = 1; i < 4; i++) stream.ReadByte();
      ushort flags = (ushort)stream.ReadByte();
      flags = (ushort)(~(int)flags);
      if ((flags & 2) != 0) {
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        byte[] iv = new byte[8];
        stream.Read(iv, 0, 8);
        des.IV = iv;
        byte[] key = new byte[8];
        stream.Read(key, 0, 8);
        // When all eight key bytes read from the stream are zero, the assembly's public key token
        // is used as the key instead.
        bool keyIsEmpty = true;
        foreach (byte keyByte in key) if (keyByte != 0) { keyIsEmpty = false; break; }
        if (keyIsEmpty) key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
        des.Key = key;
        if (s_decryptBuffer == null) {
          if (s_decryptCapacity == Int32.MaxValue) s_decryptBuffer.Capacity = (int)stream.Length;
          else s_decryptBuffer.Capacity = s_decryptCapacity;
        }
        s_decryptBuffer.Position = 0;
        ICryptoTransform transform = des.CreateDecryptor();
        int inputBlockSize = transform.InputBlockSize;
        int outputBlockSize = transform.OutputBlockSize;
        byte[] outputBlock = new byte[transform.OutputBlockSize];
        byte[] inputBlock = new byte[transform.InputBlockSize];
        int position = (int)stream.Position;
        int written;
        // Whole blocks are decrypted while more than one block remains, and the last 1 to 8 bytes
        // go to TransformFinalBlock. For example, with position 20 and length 44, the blocks at 20
        // and 28 are decrypted here and the final call gets the 8 bytes at 36.
        for (; position + inputBlockSize < stream.Length; position += inputBlockSize) {
          stream.Read(inputBlock, 0, inputBlockSize);
          written = transform.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
          s_decryptBuffer.Write(outputBlock, 0, written);
        }
        stream.Read(inputBlock, 0, (int)(stream.Length - position));
        byte[] finalBlock = transform.TransformFinalBlock(inputBlock, 0, (int)(stream.Length - position));
        s_decryptBuffer.Write(finalBlock, 0, finalBlock.Length);
        input = s_decryptBuffer;
        input.Position = 0;
        result = s_decryptBuffer;
      }
      if ((flags & 8) != 0) {
        if (s_inflateBuffer == null) {
          if (s_inflateCapacity == Int32.MinValue) s_inflateBuffer.Capacity = (int)input.Length * 2;
          else s_inflateBuffer.Capacity = s_inflateCapacity;
        }
        s_inflateBuffer.Position = 0;
        // Inflates the decrypted buffer when bit 2 was set; otherwise inflates the source stream
        // directly after the header.
        DeflateStream inflater = new DeflateStream(input, CompressionMode.Decompress);
        int read, bufferSize = 1000;
        byte[] buffer = new byte[bufferSize];
        do {
          read = inflater.Read(buffer, 0, bufferSize);
          if (read > 0) s_inflateBuffer.Write(buffer, 0, read);
        } while (read >= bufferSize);
        result = s_inflateBuffer;
      }
      // When neither flag is set, the bytes remaining after the header are returned unchanged.
      if (result != null) return result.ToArray();
      byte[] raw = new byte[stream.Length - stream.Position];
      stream.Read(raw, 0, raw.Length);
      return raw;
    }

    static EmbeddedResourceReader() { s_decryptCapacity = Int32.MaxValue; s_inflateCapacity = Int32.MinValue; s_decryptBuffer = new MemoryStream(0); s_inflateBuffer = new MemoryStream(0); s_syncRoot = new object(); }

    public EmbeddedResourceReader() { }
  }
}
