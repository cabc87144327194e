/*
 * Sets the progress bar on a window's taskbar button through a COM taskbar object, created once on
 * first use and kept in a static field. If the system is not Windows NT-based or the object can't
 * be created, that is remembered, and SetValue does nothing from then on.
 */
using System;
using System.Runtime.InteropServices;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// Shows a window's progress on its taskbar button (Windows' taskbar list); where there is no
    /// such taskbar, nothing is shown.
    /// </summary>
    public static class TaskbarProgress
    {
        /// <summary>
        /// The methods must stay in this order. COM calls them by their slot in the interface, so
        /// the ones before SetProgressValue hold their places even though only HrInit and
        /// SetProgressValue are called.
        /// </summary>
        [ComImport, Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ITaskbarList3
        {
            void HrInit();
            void AddTab(IntPtr hwnd);
            void DeleteTab(IntPtr hwnd);
            void ActivateTab(IntPtr hwnd);
            void SetActiveAlt(IntPtr hwnd);
            void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fullscreen);
            void SetProgressValue(IntPtr hwnd, ulong completed, ulong total);
        }

        [ComImport, Guid("56fdf344-fd6d-11d0-958a-006097c9a090"), ClassInterface(ClassInterfaceType.None)]
        private class TaskbarInstance
        {
        }

        private static ITaskbarList3 s_Taskbar;
        private static bool s_Unavailable;

        public static void SetValue(IntPtr windowHandle, double progressValue, double progressMax)
        {
            ITaskbarList3 taskbar = Taskbar;
            if (taskbar != null)
            {
                // Fractions are cut off: 42.9 of 100 is sent as 42 of 100.
                taskbar.SetProgressValue(windowHandle, (ulong)progressValue, (ulong)progressMax);
            }
        }

        private static ITaskbarList3 Taskbar
        {
            get
            {
                if (s_Taskbar == null && !s_Unavailable)
                {
                    if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    {
                        s_Unavailable = true;
                        return null;
                    }
                    try
                    {
                        var taskbar = (ITaskbarList3)new TaskbarInstance();
                        taskbar.HrInit();
                        s_Taskbar = taskbar;
                    }
                    catch (COMException)
                    {
                        // A failed creation is not tried again.
                        s_Unavailable = true;
                    }
                }
                return s_Taskbar;
            }
        }
    }
}
