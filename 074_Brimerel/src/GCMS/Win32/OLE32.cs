using System;
using System.Runtime.InteropServices;

namespace Brimerel.GCMS.Win32
{
  /// <summary>
  /// STGM flags used to open or create structured storages and streams.
  /// </summary>
  [Flags]
  public enum StgMode
  {
    Read = 0x0,
    Write = 0x1,
    ReadWrite = 0x2,
    ShareExclusive = 0x10,
    Create = 0x1000,
  }

  /// <summary>
  /// STREAM_SEEK origins.
  /// </summary>
  public enum StreamSeek
  {
    Set = 0,
    Current = 1,
    End = 2,
  }

  /// <summary>
  /// STATFLAG values for IStream.Stat.
  /// </summary>
  public enum StatFlag
  {
    NoName = 1,
  }

  /// <summary>
  /// STGC values for IStream.Commit.
  /// </summary>
  public enum StgCommit
  {
    Default = 0,
  }

  /// <summary>
  /// The OLE structured storage interface (vtable order of IStorage, up to OpenStorage).
  /// </summary>
  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000000b-0000-0000-C000-000000000046")]
  public interface IStorage
  {
    IStream CreateStream([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, StgMode grfMode, int reserved1, int reserved2);
    IStream OpenStream([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IntPtr reserved1, StgMode grfMode, int reserved2);
    IStorage CreateStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, StgMode grfMode, int reserved1, int reserved2);
    IStorage OpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IStorage pstgPriority, StgMode grfMode, IntPtr snbExclude, int reserved);
  }

  /// <summary>
  /// The OLE stream interface (vtable order of IStream, up to Stat).
  /// </summary>
  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000000c-0000-0000-C000-000000000046")]
  public interface IStream
  {
    int Read([In] ArrayWithOffset pv, int cb);
    int Write([In] ArrayWithOffset pv, int cb);
    long Seek(long dlibMove, StreamSeek dwOrigin);
    void SetSize(long libNewSize);
    void CopyTo(IStream pstm, long cb, out long pcbRead, out long pcbWritten);
    void Commit(StgCommit grfCommitFlags);
    void Revert();
    void LockRegion(long libOffset, long cb, int dwLockType);
    void UnlockRegion(long libOffset, long cb, int dwLockType);
    void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, StatFlag grfStatFlag);
  }

  /// <summary>
  /// ole32.dll structured storage functions.
  /// </summary>
  public static class OLE32
  {
    [DllImport("ole32.dll", PreserveSig = false)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public static extern IStorage StgOpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IntPtr pstgPriority, StgMode grfMode, IntPtr snbExclude, int reserved);
  }
}
