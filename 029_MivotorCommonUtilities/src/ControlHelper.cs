using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Redraw suspension and thread-safe invocation for Windows Forms controls.
    /// </summary>
    public static class ControlHelper
    {
        const int WM_SETREDRAW = 0x000B;

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static void SuspendRedraw(Control control)
        {
            if (control.IsHandleCreated)
            {
                SendMessage(control.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            }
        }

        public static void ResumeRedraw(Control control)
        {
            if (control.IsHandleCreated)
            {
                SendMessage(control.Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
                control.Invalidate(true);
            }
        }

        /// <summary>Runs the action on the control's thread and waits for it.</summary>
        public static void SafeInvoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>Runs the action with its argument on the control's thread and waits for it.</summary>
        public static void SafeInvoke<T>(Control control, Action<T> action, T argument)
        {
            SafeInvoke(control, () => action(argument));
        }

        /// <summary>Posts the method to the control's thread without waiting.</summary>
        public static void SafeBeginInvoke(Control control, Delegate method)
        {
            control.BeginInvoke(method);
        }

        /// <summary>Posts the method with its argument to the control's thread without waiting.</summary>
        public static void SafeBeginInvoke<T>(this Control control, Action<T> method, T argument)
        {
            control.BeginInvoke(method, argument);
        }
    }
}
