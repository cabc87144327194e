/*
 * Declares the Win32 SendMessage import, used here to send scroll messages to tree view windows.
 */
using System;
using System.Runtime.InteropServices;

namespace Mivotor.BackupRestore.UI.Utils
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
    }
}
