// Written from the callers in 005 (ShellForm, MouseWheelRedirectFilter, CommandLineRedirector): the window calls the
// desktop program makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Mivotor.Common
{
    public static partial class NativeMethods
    {
        public const int WM_MOUSEWHEEL = 0x020A;

        public const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Sequential layout keeps X before Y, as the native point struct expects; WindowFromPoint
        /// takes it by value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// Field order and widths must match the native copy-data struct: cbData is the byte count
        /// of the block at lpData, which must stay valid until SendMessage returns.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(POINT point);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error explain a false result.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The struct goes by reference so a WM_COPYDATA payload can be sent; the call returns only
        /// after the receiving window has handled it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowEnabled(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindow(IntPtr hWnd);

        /// <summary>The low word of a message parameter.</summary>
        public static int LoWord(IntPtr value)
        {
            // Going through long keeps the cast valid for 64-bit values; for example 0x00780008
            // gives 0x0008.
            return (int)((long)value & 0xFFFF);
        }

        /// <summary>The forms open in this process (a copy: closing one while going through them is safe).</summary>
        public static IEnumerable<Form> OpenForms
        {
            // Cast is needed because Application.OpenForms is a non-generic collection.
            get { return Application.OpenForms.Cast<Form>().ToList(); }
        }
    }
}
