using System;
using System.Runtime.InteropServices;
using System.Drawing;
// ReSharper disable InconsistentNaming

namespace Brimerel.DataImporter.ImportUI
{
    internal static class NativeCode
    {
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, 
            ref SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool DestroyIcon(IntPtr hIcon);

        public static Icon GetSmallIcon(string pszPath)
        {
            // The shell's file type icons exist only on Windows; elsewhere there is none.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return null;
            var shinfo = new SHFILEINFO();
            // The shell requires the structure size so it knows how much of the buffer it may
            // fill.
            int cbFileInfo = Marshal.SizeOf(shinfo);
            // UseFileAttributes makes the shell look up the icon by the path's extension alone, so
            // the file need not exist; 0 is passed as its attributes.
            SHGetFileInfo(pszPath, 0, ref shinfo, (uint) cbFileInfo, SHGFI.Icon | SHGFI.SmallIcon | SHGFI.UseFileAttributes);
            using (var shellIcon = Icon.FromHandle(shinfo.hIcon))
            {
                var ownedIcon = (Icon) shellIcon.Clone();
                DestroyIcon(shinfo.hIcon);
                return ownedIcon;
            }
        }

        /// <summary>
        /// CharSet.Auto must match the DllImport so both pick the same Unicode or ANSI entry point
        /// and string widths.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct SHFILEINFO
        {
            public readonly IntPtr hIcon;
            public readonly int iIcon;
            public readonly uint dwAttributes;

            /// <summary>
            /// The fixed sizes must match the native layout, or hIcon and the fields after it are
            /// read from the wrong offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public readonly string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public readonly string szTypeName;
        }

        [Flags]
        internal enum SHGFI : uint
        {
            Icon = 0x000000100,     // get icon
            DisplayName = 0x000000200,     // get display name
            TypeName = 0x000000400,     // get type name
            Attributes = 0x000000800,     // get attributes
            IconLocation = 0x000001000,     // get icon location
            ExeType = 0x000002000,     // return exe type
            SysIconIndex = 0x000004000,     // get system icon index
            LinkOverlay = 0x000008000,     // put a link overlay on icon
            Selected = 0x000010000,     // show icon in selected state
            Attr_Specified = 0x000020000,     // get only specified attributes
            /// <summary>
            /// LargeIcon is zero, so it is what you get whenever SmallIcon is left out; it cannot
            /// be tested as a set flag.
            /// </summary>
            LargeIcon = 0x000000000,     // get large icon
            SmallIcon = 0x000000001,     // get small icon
            OpenIcon = 0x000000002,     // get open icon
            ShellIconSize = 0x000000004,     // get shell size icon
            PIDL = 0x000000008,     // pszPath is a pidl
            UseFileAttributes = 0x000000010,     // use passed dwFileAttribute
            AddOverlays = 0x000000020,     // apply the appropriate overlays
            OverlayIndex = 0x000000040,     // Get the index of the overlay
        }

    }
}
