/*
 * Declares Win32 calls through P/Invoke and wraps one of them. GetIconFromExtension asks the shell
 * for the icon of a file type from its extension alone, then returns a managed copy and destroys
 * the native handle it got.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Mivotor.Common
{
    /// <summary>
    /// P/Invoke declarations of the user32, kernel32 and shell calls used by this assembly.
    /// </summary>
    public static partial class NativeMethods
    {
        /// <summary>
        /// Flags combined in GetIconFromExtension; SHGFI_LARGEICON is zero, so the large icon is
        /// what the shell gives when the small flag is absent.
        /// </summary>
        const uint SHGFI_ICON = 0x100, SHGFI_LARGEICON = 0x0, SHGFI_SMALLICON = 0x1, SHGFI_LINKOVERLAY = 0x8000, SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        /// <summary>
        /// Callback type for SetWindowsHookEx; native code keeps only a function pointer, so the
        /// delegate passed must stay referenced while the hook is installed.
        /// </summary>
        public delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Managed layout of the shell's file info structure, Unicode to match the wide call chosen
        /// by CharSet.Unicode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
        }

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern int CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        public static extern int GetCurrentThreadId();

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>Returns the shell's icon for files with the given extension (a copy the caller owns).</summary>
        public static Icon GetIconFromExtension(string extension, bool linkOverlay, bool largeIcon)
        {
            var info = new SHFILEINFO();
            // SHGFI_USEFILEATTRIBUTES makes the shell go by the extension and
            // FILE_ATTRIBUTE_NORMAL instead of a real file, so a bare extension such as ".txt"
            // works.
            uint flags = SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (largeIcon ? SHGFI_LARGEICON : SHGFI_SMALLICON) | (linkOverlay ? SHGFI_LINKOVERLAY : 0);
            SHGetFileInfo(extension, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), flags);
            // A zero handle means the shell gave no icon, and null is returned.
            if (info.hIcon == IntPtr.Zero)
            {
                return null;
            }
            // Icon.FromHandle does not own the handle, so a clone is taken before the native icon
            // is destroyed; the caller owns and disposes the clone.
            var icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
