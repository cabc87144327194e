using System;
using System.Runtime.InteropServices;
using Mivotor.Chromeleon.DDK;

/// <summary>
/// The native half of the driver kit's configuration exchange (the module functions the managed
/// classes call): buffer handling and the calls into the configuration host.
/// </summary>
internal static unsafe class Module1
{
  /// <summary>Allocates a native buffer of the given byte size.</summary>
  internal static void* ph(uint size)
  {
    return Marshal.AllocHGlobal((int)size).ToPointer();
  }

  /// <summary>Frees a buffer from ph; null is ignored.</summary>
  internal static void pe(void* buffer)
  {
    if (buffer != null)
      Marshal.FreeHGlobal((IntPtr)buffer);
  }

  /// <summary>
  /// Copies count chars of source (count includes the terminator) into a buffer of destSize chars.
  /// Returns 0 on success; on an overlong source the destination is emptied and 34 (ERANGE) is returned.
  /// </summary>
  internal static int wcsncpy_s(char* dest, int destSize, char* source, uint count)
  {
    if (dest == null || source == null || destSize <= 0)
      return 22;
    for (int i = 0; i < count; i++)
    {
      if (i >= destSize)
      {
        dest[0] = '\0';
        return 34;
      }
      dest[i] = source[i];
      if (source[i] == '\0')
        return 0;
    }
    if (count >= destSize)
    {
      dest[0] = '\0';
      return 34;
    }
    dest[count] = '\0';
    return 0;
  }

  /// <summary>Hands the request in buffer to the host; the host writes its reply into the same buffer.</summary>
  internal static bool lp(CmDDKCfgHost* host, char* buffer)
  {
    if (host == null || host->SendReceive == IntPtr.Zero)
      return false;
    var call = (CmDDKCfgHost.SendReceiveFunc)Marshal.GetDelegateForFunctionPointer(host->SendReceive, typeof(CmDDKCfgHost.SendReceiveFunc));
    return call((IntPtr)buffer, 32000);
  }

  /// <summary>Reports an exception of a send/receive to the host.</summary>
  internal static void la(CmDDKCfgHost* host, Exception e)
  {
    Report(host, e);
  }

  /// <summary>Reports an assembly load failure to the host.</summary>
  internal static void kz(CmDDKCfgHost* host, Exception e)
  {
    Report(host, e);
  }

  private static void Report(CmDDKCfgHost* host, Exception e)
  {
    if (host == null || host->ReportException == IntPtr.Zero)
      return;
    var call = (CmDDKCfgHost.ReportExceptionFunc)Marshal.GetDelegateForFunctionPointer(host->ReportException, typeof(CmDDKCfgHost.ReportExceptionFunc));
    call(e.ToString());
  }

  internal static void og(std.NativeValueSlotA* _This, std.NativeValueSlotA* rv)
  {
    *_This = *rv;
  }

  internal static void pc(std.NativeValueSlotB* _This, std.NativeValueSlotB* rv)
  {
    *_This = *rv;
  }
}

namespace Mivotor.Chromeleon.DDK
{
  /// <summary>
  /// The configuration host as the native side sees it: the entry points a host fills in
  /// (function pointers, e.g. from Marshal.GetFunctionPointerForDelegate).
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct CmDDKCfgHost
  {
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    internal delegate bool SendReceiveFunc(IntPtr buffer, int bufferChars);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    internal delegate void ReportExceptionFunc(string message);

    internal IntPtr SendReceive;
    internal IntPtr ReportException;
  }

  /// <summary>A native window as a handle.</summary>
  internal struct HWND__
  {
    internal int unused;
  }

  /// <summary>A native memory block.</summary>
  internal struct __MIDL_IWinTypes_0009
  {
    internal int unused;
  }
}
