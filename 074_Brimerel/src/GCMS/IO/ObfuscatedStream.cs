using System;
using System.IO;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Text;

namespace Brimerel.GCMS.IO
{
  /// <summary>
  /// An obfuscated stream provides access to encrypted and/or compressed data.
  /// </summary>
  /// <remarks>
  /// The reason that an encrypted/compress stream is an ObfuscatedStream
  /// and NOT an EncryptedStream, or CompressionStream is becuase the encrypted/compressed
  /// stream require the key and method of decrypting/decompressing to be always enabled. If you
  /// remove the appropreate decrpyting/decompressing stream you can read the
  /// file with something like notepad.
  /// </remarks>
  public class ObfuscatedStream : Stream
  {
    /// <summary>
    /// The stream used for reading or writing the data
    /// </summary>
    private Stream m_stream;

    /// <summary>
    /// The cryptographic transform for the stream
    /// </summary>
    private ICryptoTransform m_transform;

    /// <summary>
    /// Creates a new instance of the ObfuscatedStream class. If the key is not null or empty
    /// then the stream will be created with encryption enabled using the key. If compress is
    /// true then the stream will be created with compression enabled. If the two are enabled,
    /// encryption is applied within the compression.
    /// </summary>
    /// <param name="stream">The stream to base this object</param>
    /// <param name="mode">The mode used for reading and writing the stream</param>
    /// <param name="key">The key or null for unencrypted data</param>
    /// <param name="compress">True to enable compression</param>
    public ObfuscatedStream(Stream stream, ObfuscatedStreamMode mode, string key, bool compress)
    {
      // If a key is specified, encrypt/decrypt the stream
      if (string.IsNullOrEmpty(key))
      {
        m_stream = stream;
        m_transform = null;
      }
      else
      {
        // Setup the decryptor or encryptor using the key
        RijndaelManaged rm = new RijndaelManaged();
        // The key and IV are both derived from the password alone, so the same password always
        // gives the same key and IV, and the same input always encrypts to the same output.
        PasswordDeriveBytes derive = new PasswordDeriveBytes(key, null);
        rm.Key = derive.GetBytes(rm.Key.Length);
        rm.IV = derive.GetBytes(rm.IV.Length);
        // The mode decides the direction. A Read stream can only decrypt and a Write stream can
        // only encrypt.
        if (mode == ObfuscatedStreamMode.Read)
        {
          m_transform = rm.CreateDecryptor();
          m_stream = new CryptoStream(stream, m_transform, CryptoStreamMode.Read);
        }
        else
        {
          m_transform = rm.CreateEncryptor();
          m_stream = new CryptoStream(stream, m_transform, CryptoStreamMode.Write);
        }
      }

      // If compress is enabled, compress/decompress the stream
      if (compress)
      {
        // GZip wraps the crypto stream. On write, data is compressed first and then encrypted; on
        // read, it is decrypted first and then decompressed.
        m_stream = new GZipStream(m_stream, mode == ObfuscatedStreamMode.Read ? CompressionMode.Decompress : CompressionMode.Compress);
      }
    }

    /// <summary>
    /// Gets whether the stream has been disposed
    /// </summary>
    public bool IsDisposed
    {
      // Dispose sets m_stream to null, so this doubles as the disposed flag.
      get { return m_stream == null; }
    }

    /// <summary>
    /// Gets whether the stream can be read
    /// </summary>
    public override bool CanRead
    {
      get
      {
        if (IsDisposed)
          throw new ObjectDisposedException("EncryptedFileStream");
        return m_stream.CanRead;
      }
    }

    /// <summary>
    /// Gets whether the stream can be written
    /// </summary>
    public override bool CanWrite
    {
      get
      {
        if (IsDisposed)
          throw new ObjectDisposedException("EncryptedFileStream");
        return m_stream.CanWrite;
      }
    }

    /// <summary>
    /// Gets whether the stream is seekable
    /// </summary>
    public override bool CanSeek
    {
      get
      {
        if (IsDisposed)
          throw new ObjectDisposedException("EncryptedFileStream");
        return m_stream.CanSeek;
      }
    }

    /// <summary>
    /// Gets the length of the stream
    /// </summary>
    public override long Length
    {
      get
      {
        if (IsDisposed)
          throw new ObjectDisposedException("EncryptedFileStream");
        // Length, Position and Seek go to the outer wrapper stream. With encryption or compression
        // on, that stream does not support seeking.
        return m_stream.Length;
      }
    }

    /// <summary>
    /// Gets or sets the position withing the stream
    /// </summary>
    public override long Position
    {
      get
      {
        if (IsDisposed)
          throw new ObjectDisposedException("EncryptedFileStream");
        return m_stream.Position;
      }
      set
      {
        if (IsDisposed)
          throw new ObjectDisposedException("EncryptedFileStream");
        m_stream.Position = value;
      }
    }

    /// <summary>
    /// Reads the stream into a new buffer
    /// </summary>
    /// <param name="buffer">The buffer to read into</param>
    /// <param name="offset">The offset within the buffer</param>
    /// <param name="count">The number of values to read</param>
    /// <returns>The number of bytes read</returns>
    public override int Read(byte[] buffer, int offset, int count)
    {
      if (IsDisposed)
        throw new ObjectDisposedException("EncryptedFileStream");
      return m_stream.Read(buffer, offset, count);
    }

    /// <summary>
    /// Reads the next byte in the stream
    /// </summary>
    /// <returns></returns>
    public override int ReadByte()
    {
      if (IsDisposed)
        throw new ObjectDisposedException("EncryptedFileStream");
      return m_stream.ReadByte();
    }

    /// <summary>
    /// Writes data from a buffer to the stream
    /// </summary>
    /// <param name="buffer">the buffer containing the data to write</param>
    /// <param name="offset">the number of bytes to skip in the stream</param>
    /// <param name="count">the number of bytes to write</param>
    public override void Write(byte[] buffer, int offset, int count)
    {
      if (IsDisposed)
        throw new ObjectDisposedException("EncryptedFileStream");
      m_stream.Write(buffer, offset, count);
    }

    /// <summary>
    /// Writes a byte to the file
    /// </summary>
    /// <param name="value"></param>
    /// <remarks>
    /// The use of an ObfuscatedStream is designed to write XML data to the stream so that
    /// it can be Extracted by an XmlReader class
    /// </remarks>
    public override void WriteByte(byte value)
    {
      if (IsDisposed)
        throw new ObjectDisposedException("EncryptedFileStream");
      m_stream.WriteByte(value);
    }

    /// <summary>
    /// Flushes the stream
    /// </summary>
    public override void Flush()
    {
      if (IsDisposed)
        throw new ObjectDisposedException("EncryptedFileStream");
      m_stream.Flush();
    }

    /// <summary>
    /// Sets the length of the stream
    /// </summary>
    /// <param name="value">The length to set the stream to</param>
    public override void SetLength(long value)
    {
      if (IsDisposed)
        throw new ObjectDisposedException("EncryptedFileStream");
      m_stream.SetLength(value);
    }

    /// <summary>
    /// Seeks to a new position in the stream
    /// </summary>
    /// <param name="offset">The offset to seek to</param>
    /// <param name="origin">The location within the offset negative moves the seek position toward the beginning of the stream</param>
    /// <returns></returns>
    public override long Seek(long offset, SeekOrigin origin)
    {
      if (IsDisposed)
        throw new ObjectDisposedException("EncryptedFileStream");
      return m_stream.Seek(offset, origin);
    }

    /// <summary>
    /// Closes the stream object
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (!IsDisposed)
        {
          // Disposing the outer wrapper flushes the final gzip block and crypto padding before the
          // base stream is closed. The stream passed to the constructor is closed along with it.
          m_stream.Dispose();
          m_stream = null;
          if (m_transform != null)
          {
            m_transform.Dispose();
            m_transform = null;
          }
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Determines if a stream is an Obfuscated XML Stream which can only be read by an XmlReader.
    /// </summary>
    /// <param name="stream">the stream to test</param>
    /// <returns>Returns true if the stream is an obfuscated xml stream</returns>
    public static bool IsObfuscatedXMLStream(Stream stream)
    {
      // Read the first 5 Characters
      byte[] buffer = new byte[5];
      // Throws if the stream holds fewer than 5 bytes. A short read from a stream that returns
      // data in pieces is also treated as empty.
      if (stream.Read(buffer, 0, buffer.Length) != buffer.Length)
        throw new System.Xml.XmlException("No contents in document.");
      // Rewinding means the stream must be seekable. The caller can then read it again from the
      // start.
      stream.Seek(0, SeekOrigin.Begin);
      StringBuilder sb = new StringBuilder(buffer.Length);
      foreach (byte b in buffer)
        sb.Append((char)b);
      return sb.ToString() != "<?xml";
    }
  }
}
