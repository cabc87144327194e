/*
 * Declares a COM interface, reached through IUnknown by its IID, for autosampler vial and tray
 * queries: vial validation, next-vial lookup, tray names and sizes, a tray dialog, vial list
 * display and injection-volume limits. Every method is PreserveSig, so the raw uint status comes
 * back to the caller instead of being turned into an exception, and the caller has to test it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Brimerel.GCMS.Win32;

namespace Brimerel.GCMS.Xcalibur
{
    /// <summary>
    /// For an IUnknown-based interface the declaration order sets the vtable slots, so methods must
    /// not be reordered or inserted between existing ones.
    /// </summary>
    [ComImport, Guid("4E097402-BCF6-11d1-A3FF-0000C0B58EF5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAutoSamplerInfoInterface2
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint ValidateVial([MarshalAs(UnmanagedType.LPWStr)] String strVial,
                          [MarshalAs(UnmanagedType.LPWStr)] String strTrayName,
                          [MarshalAs(UnmanagedType.Bool)] Boolean bAcquisition);

        /// <summary>
        /// strNextVial carries no MarshalAs, so it uses the interop default string type rather than
        /// the LPWStr used for the two input strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetNextVial(ref String strNextVial,
                         [MarshalAs(UnmanagedType.LPWStr)] String strCurrentVial,
                         [MarshalAs(UnmanagedType.LPWStr)] String strTrayName);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetTrayInformation([MarshalAs(UnmanagedType.SafeArray)] out String[] strTrayNames,
                                [MarshalAs(UnmanagedType.SafeArray)] out Int16[] nTraySizes,
                                out Int16 nDefaultTray);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        UInt32 HasTrayDialog();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        UInt32 VisualizeList(IntPtr hWndParent,
                             UInt32 nOptions,
                             [MarshalAs(UnmanagedType.SafeArray)] out String[] strVials,
                             [MarshalAs(UnmanagedType.SafeArray)] out Int32[] nVialTypes,
                             ref String strTrayName);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint ProvideInjectionVolumeLimits(ref double dLowerLimit,
                                          ref double dHigherLimit,
                                          ref Int16 nPrecision,
                                          ref double dDefault);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetInjectionVolumeFromMethod([MarshalAs(UnmanagedType.Interface)] IStorage storage, out double dVolume);
    }
}
