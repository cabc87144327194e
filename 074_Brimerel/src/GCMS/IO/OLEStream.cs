using System;
using System.Runtime.InteropServices;
using Brimerel.GCMS.Win32;

namespace Brimerel.GCMS.IO
{
  using IO = System.IO;
  /// <summary>
  /// A stream within OLE Storage
  /// </summary>
  public class OLEStream : IO.Stream
  {
    /// <summary>
    /// The actual OLE IStream COM object
    /// </summary>
    private IStream m_stream;

    /// <summary>
    /// Creates a new instance of the OLE Stream object using the IStream COM object pointer.
    /// </summary>
    /// <param name="stream">The COM object pointer to use</param>
    public OLEStream(IntPtr stream)
      : this(Marshal.GetObjectForIUnknown(stream) as IStream)
    {
    }

    /// <summary>
    /// Creates a new instance of the OLE Stream object using the IStream COM object.
    /// </summary>
    /// <param name="stream">The COM object to use</param>
    public OLEStream(IStream stream)
    {
      m_stream = stream;
    }

    /// <summary>
    /// Creates a new instance of the OLE Stream object using the specified storage,
    /// stream name and mode.
    /// </summary>
    /// <param name="storage">The storage to use</param>
    /// <param name="streamName">The name of the stream</param>
    /// <param name="mode">The mode to use when accessing the file</param>
    public OLEStream(OLEStorage storage, string streamName, StgMode mode)
      : this(storage.Storage, streamName, mode)
    {
    }

    /// <summary>
    /// Creates a new instance of the OLE Stream object using the specified storage,
    /// stream name and mode. If the mode is StgMode.Create then the stream is created, otherwise
    /// it is opened.
    /// </summary>
    /// <param name="storage">The storage to use</param>
    /// <param name="streamName">The name of the stream</param>
    /// <param name="mode">The mode to use when accessing the file</param>
    public OLEStream(IStorage storage, string streamName, StgMode mode)
    {
      // Create is tested as a flag, so it may be combined with access bits.
      if ((mode & StgMode.Create) != 0)
        m_stream = storage.CreateStream(streamName, mode, 0, 0);
      else
        m_stream = storage.OpenStream(streamName, IntPtr.Zero, mode, 0);
    }

    /// <summary>
    /// Gets the base .Net IO Stream object
    /// </summary>
    public IStream BaseStream
    {
      get { return m_stream; }
    }

    /// <summary>
    /// Gets whether the stream is disposed
    /// </summary>
    public bool IsDisposed
    {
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
          throw new ObjectDisposedException("OLEStream");
        System.Runtime.InteropServices.ComTypes.STATSTG stat;
        m_stream.Stat(out stat, StatFlag.NoName);
        // Bits 0 to 1 of grfMode hold the access mode (read, write or read-write); the higher
        // sharing and create bits are masked off.
        StgMode mode = (StgMode)(stat.grfMode & 3);
        return (mode == StgMode.Read || mode == StgMode.ReadWrite);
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
          throw new ObjectDisposedException("OLEStream");
        System.Runtime.InteropServices.ComTypes.STATSTG stat;
        m_stream.Stat(out stat, StatFlag.NoName);
        StgMode mode = (StgMode)(stat.grfMode & 3);
        return (mode == StgMode.Write || mode == StgMode.ReadWrite);
      }
    }

    /// <summary>
    /// Gets whether the stream can be seeked.  This should always return true.
    /// </summary>
    public override bool CanSeek
    {
      // Always reported as true, even after disposal, unlike the other Can* properties.
      get { return true; }
    }

    /// <summary>
    /// Gets the length of the stream in bytes
    /// </summary>
    public override long Length
    {
      get
      {
        if (IsDisposed)
          throw new ObjectDisposedException("OLEStream");
        System.Runtime.InteropServices.ComTypes.STATSTG stat;
        m_stream.Stat(out stat, StatFlag.NoName);
        return stat.cbSize;
      }
    }

    /// <summary>
    /// Gets or sets the stream position
    /// </summary>
    public override long Position
    {
      get
      {
        if (IsDisposed)
          throw new ObjectDisposedException("OLEStream");
        // Seeking by 0 from the current position returns the current offset without moving it.
        return m_stream.Seek(0, StreamSeek.Current);
      }
      set
      {
        if (IsDisposed)
          throw new ObjectDisposedException("OLEStream");
        m_stream.Seek(value, StreamSeek.Set);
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
      if (buffer == null)
        throw new ArgumentNullException("buffer");
      // This check runs before the negative checks; a negative offset with a large count can pass
      // it and be rejected only by the checks below.
      if (offset + count > buffer.Length)
        throw new ArgumentException();
      if (offset < 0)
        throw new ArgumentOutOfRangeException("offset");
      if (count < 0)
        throw new ArgumentOutOfRangeException("count");
      if (IsDisposed)
        throw new ObjectDisposedException("OLEStream");
      try
      {
        // ArrayWithOffset lets the COM Read fill the managed buffer starting at offset without
        // copying. A return of 0 means end of stream.
        int read = m_stream.Read(new ArrayWithOffset(buffer, offset), count);
        return read;
      }
      catch (Exception ex)
      {
        throw new IO.IOException("Error reading from OLE stream.", ex);
      }
    }

    /// <summary>
    /// Writes data from a buffer to the stream
    /// </summary>
    /// <param name="buffer">the buffer containing the data to write</param>
    /// <param name="offset">the number of bytes to skip in the stream</param>
    /// <param name="count">the number of bytes to write</param>
    public override void Write(byte[] buffer, int offset, int count)
    {
      if (buffer == null)
        throw new ArgumentNullException("buffer");
      if (offset + count > buffer.Length)
        throw new ArgumentException();
      if (offset < 0)
        throw new ArgumentOutOfRangeException("offset");
      if (count < 0)
        throw new ArgumentOutOfRangeException("count");
      if (IsDisposed)
        throw new ObjectDisposedException("OLEStream");
      if (count > 0)
      {
        int written = 0;
        try
        {
          written = m_stream.Write(new ArrayWithOffset(buffer, offset), count);
        }
        catch (Exception ex)
        {
          throw new IO.IOException("Error writing to OLE stream.", ex);
        }
        // A short write is treated as an error, because Stream.Write must write all bytes.
        if (written != count)
          throw new IO.IOException("Error writing to OLE stream.");
      }
    }

    /// <summary>
    /// Sets the length of the stream
    /// </summary>
    /// <param name="value">The length to set the stream to</param>
    public override void SetLength(long value)
    {
      if (IsDisposed)
        throw new ObjectDisposedException("OLEStream");
      try
      {
        m_stream.SetSize(value);
      }
      catch (Exception ex)
      {
        throw new IO.IOException("Error setting OLE stream size.", ex);
      }
    }

    /// <summary>
    /// Seeks to a new position in the stream
    /// </summary>
    /// <param name="offset">The offset to seek to</param>
    /// <param name="origin">The location within the offset negative moves the seek position toward the beginning of the stream</param>
    /// <returns></returns>
    public override long Seek(long offset, IO.SeekOrigin origin)
    {
      if (IsDisposed)
        throw new ObjectDisposedException("OLEStream");
      StreamSeek so;
      switch (origin)
      {
        case IO.SeekOrigin.Begin:
          so = StreamSeek.Set;
          break;
        case IO.SeekOrigin.Current:
          so = StreamSeek.Current;
          break;
        case IO.SeekOrigin.End:
          so = StreamSeek.End;
          break;
        // Values outside the enum are treated as an offset from the start.
        default:
          so = StreamSeek.Set;
          break;
      }
      long pos;
      try
      {
        pos = m_stream.Seek(offset, so);
      }
      catch (Exception ex)
      {
        throw new IO.IOException("Error seeking in OLE stream.", ex);
      }
      return pos;
    }

    /// <summary>
    /// Flushes the stream
    /// </summary>
    public override void Flush()
    {
      if (IsDisposed)
        throw new ObjectDisposedException("OLEStream");
      // Commit is attempted only on writable streams, so disposing a read-only stream does not
      // fail.
      if (CanWrite)
      {
        try
        {
          m_stream.Commit(StgCommit.Default);
        }
        catch (Exception ex)
        {
          throw new IO.IOException("Error flushing OLE stream.", ex);
        }
      }
    }

    /// <summary>
    /// Called to clean-up any resources associated with this class
    /// </summary>
    /// <param name="disposing">True if called by user.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (!IsDisposed)
        {
          // Pending writes are committed before the COM reference is released. If the commit
          // throws, the object is not released and the stream is not marked disposed.
          Flush();
          Marshal.ReleaseComObject(m_stream);
          m_stream = null;
        }
      }
      base.Dispose(disposing);
    }
  }
}
