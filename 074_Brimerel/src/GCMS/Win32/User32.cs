/*
 * Declares Win32 interop entry points: SetParent from user32, GDI text measuring and drawing from
 * gdi32, and the S_OK result code.
 */
using System;
using System.Runtime.InteropServices;

namespace Brimerel.GCMS.Win32
{
  /// <summary>
  /// user32.dll window functions and messages.
  /// </summary>
  public static class User32
  {
    /// <summary>
    /// WM_KEYFIRST and WM_KEYLAST bound the inclusive range of keyboard message ids, 0x0100 through
    /// 0x0109.
    /// </summary>
    public enum WindowMessage
    {
      WM_KEYFIRST = 0x0100,
      WM_KEYLAST = 0x0109,
    }

    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
  }

  /// <summary>
  /// gdi32.dll text output functions.
  /// </summary>
  public static class GDI32
  {
    [StructLayout(LayoutKind.Sequential)]
    public struct Size
    {
      public int cx;
      public int cy;
    }

    /// <summary>
    /// With CharSet.Unicode the wide-character entry point is used, so c counts UTF-16 characters;
    /// the width and height are written into lpSize.
    /// </summary>
    [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
    public static extern bool GetTextExtentPoint32(IntPtr hdc, string lpString, int c, ref Size lpSize);

    [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
    public static extern bool TextOut(IntPtr hdc, int nXStart, int nYStart, string lpString, int cbString);
  }

  /// <summary>
  /// Common Win32 result codes.
  /// </summary>
  public static class W32
  {
    public const uint S_OK = 0;
  }
}
