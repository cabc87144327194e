/*
 * Imports an IUnknown COM interface that opens a configuration dialog under a parent window and
 * returns a button image handle, with results passed back unconverted.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Brimerel.GCMS.Xcalibur
{
    [ComImport, Guid("D634CBE0-57BD-11d1-B4E0-00AA003D3CB3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IComponentConfigInterface
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int LaunchConfigDialog(IntPtr hParent);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr GetButtonImage();
    }
}
