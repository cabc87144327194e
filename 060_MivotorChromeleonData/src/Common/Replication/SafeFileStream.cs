using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
  /// <summary> A <see cref="SafeFileStream"/> wraps the standard .NET <see cref="FileStream"/>
  /// with a cross-app synchronization mechanism to ensure that only one application has access to the file
  /// at any point, even if an application had already opened the file with the same (or less restricted)
  /// share mode (ie, deny all, deny writes, etc). The only exception is that two instances of <see cref="SafeFileStream"/>
  /// can access the same file simulatenously, provided the underlying <see cref="FileShare"/> rules are satisfied. </summary>
  /// <remarks> Within this application there will never be processes competing for access to the same file across more than one thread,
  /// and the higher-level framework on which this code runs is already capable of handling more complex cases,
  /// hence the lack of sophistication here. Should a future scenario arise, this code could and should be extended.
  /// </remarks>
  public class SafeFileStream : IDisposable
  {
    /// <summary> Sets up a new instance of this class to write to the given file, with the specified mode, access, and sharing. </summary>
    /// <remarks> Synchronization mutexes are in the 'Global' namespace and so are shared to all processes running on the computer. </remarks>
    public SafeFileStream (String path, FileMode mode, FileAccess access, FileShare share)
      : this(path, mode, access, share, TimeSpan.FromSeconds(1))
    {
    }

    /// <summary> Sets up a new instance of this class to write to the given file, with the specified mode, access, and sharing. </summary>
    /// <remarks> Synchronization mutexes are in the 'Global' namespace and so are shared to all processes running on the computer. </remarks>
    public SafeFileStream (String path, FileMode mode, FileAccess access, FileShare share, TimeSpan timeout)
    {
      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path");
      }

      // Grants Everyone full control so processes running under other accounts can open and wait
      // on the same named mutex, not only its creator.
      var securityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
      var mutexSecurity = new MutexSecurity();
      var accessRule = new MutexAccessRule(securityIdentifier, MutexRights.FullControl, AccessControlType.Allow);
      mutexSecurity.AddAccessRule(accessRule);

      // The lock name is built from the exact path string, so a file is shared only between
      // callers that spell its path the same way. For example "C:\a\b.txp" becomes
      // "Global\C:/a/b.txp", because a backslash after the namespace prefix is not allowed in a
      // mutex name.
      m_Mutex = new Mutex(false, string.Format("Global\\{0}", path.Replace('\\', '/')), out var _, mutexSecurity);
      Timeout = timeout;
      Path = path;
      FileMode = mode;
      FileAccess = access;
      FileShare = share;
      // Blocks until the mutex is owned or the timeout passes, then opens the file. A constructed
      // instance is therefore always open.
      Open();
    }

    /// <summary> True if we've already disposed, false otherwise. </summary>
    private Boolean m_Disposed;

    /// <summary> Log4net logger for this class. </summary>
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(SafeFileStream));

    /// <summary> Inter- and Intra-application synchronization mutex. </summary>
    private readonly Mutex m_Mutex;

    /// <summary> The underlying stream object; this is null if we're closed. </summary>
    private FileStream m_Stream;

    #region Properties

    /// <summary> Maximum period of time to wait for file access. </summary>
    private TimeSpan Timeout { get; set; }

    /// <summary> Path to the object to read and write. </summary>
    private String Path { get; set; }

    /// <summary> Mode for accessing the underlying <see cref="FileStream"/>. </summary>
    private FileMode FileMode { get; set; }

    /// <summary> File access permissions for the underlying <see cref="FileStream"/>. </summary>
    private FileAccess FileAccess { get; set; }

    /// <summary> File sharing permission for the underlying <see cref="FileStream"/>. </summary>
    private FileShare FileShare { get; set; }

    /// <summary> Gets the underlying <see cref="FileStream"/> object; throws if we aren't open. </summary>
    public FileStream UnderlyingStream
    {
      get
      {
        if (!IsOpen)
        {
          throw new InvalidOperationException("The underlying stream does not exist - try opening this stream.");
        }

        return m_Stream;
      }
    }

    /// <summary> Returns true if we're open, false if we're not. </summary>
    public Boolean IsOpen => m_Stream != null;

    #endregion Properties

    /// <summary> Opens this stream. </summary>
    private void Open ()
    {
      try
      {
        // Waits at most Timeout, one second by default. On timeout the mutex is not owned, so
        // nothing has to be released.
        if (!m_Mutex.WaitOne (Timeout, false))
        {
          throw new TimeoutException (ErrorMessages.FileTimeoutException);
        }
      }
      catch (AbandonedMutexException ex)
      {
        // An abandoned mutex still counts as acquired: this thread now owns it, so the file is
        // opened as usual.
        s_Log.Warn (ex);
      }

      // Open the stream and save a local reference to it.
      try
      {
        m_Stream = File.Open (Path, FileMode, FileAccess, FileShare);
      }
      catch
      {
        m_Mutex.ReleaseMutex ();
        throw;
      }
    }

    /// <summary> Closes this stream. </summary>
    public void Close ()
    {
      // The mutex is released only when a stream was opened, so it is released at most once per
      // Open. ReleaseMutex must run on the thread that acquired it.
      if (m_Stream != null)
      {
        m_Stream.Close ();
        m_Stream = null;

        //Give up the lock
        m_Mutex.ReleaseMutex ();
      }
    }

    #region IDisposable implementation

    /// <summary> Performs cleanup. </summary>
    public void Dispose ()
    {
      Dispose (true);
      GC.SuppressFinalize (this);
    }

    /// <summary> Performs cleanup. </summary>
    /// <param name="disposing"> if set to <c>true</c> [disposing]. </param>
    protected virtual void Dispose (Boolean disposing)
    {
      // Dispose can be called repeatedly. Only the first call closes the stream and releases the
      // lock.
      if (!m_Disposed)
      {
        if (disposing)
        {
          Close ();
        }

        m_Disposed = true;
      }
    }

    #endregion IDisposable implementation
  }
}
