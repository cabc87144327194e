/*
 * Imports a dispatch-based COM interface for controlling a virtual instrument: status queries,
 * initialization, preparing, starting and stopping a run, locking, method validation, mode changes
 * and barcode reads. It also declares the enums its parameters and results use. Its methods are
 * not PreserveSig, so failing HRESULTs surface as exceptions rather than return codes.
 */
using System;
using System.Runtime.InteropServices;
using Brimerel.GCMS.Win32;

namespace Brimerel.GCMS.Xcalibur
{
    /// <summary>
    /// Values 0 to 16 are explicit and contiguous, and the trailing comments give the matching
    /// native names, so renumbering would misread statuses returned by GetStatus.
    /// </summary>
    public enum VirInstStatus
    {
        Initializing = 0,           // vis_Initializing
        ReadyToDownload = 1,        // vis_ReadyToDownload
        Downloading = 2,            // vis_Downloading
        PreparingForRun = 3,        // vis_PreparingForRun
        ReadyForRun = 4,            // vis_ReadyForRun
        WaitingForContactClosure = 5,// vis_WaitingForContactClosure
        Running = 6,                // vis_Running
        PostRun = 7,                // vis_PostRun
        Error = 8,                  // vis_Error
        Busy = 9,                   // vis_Busy
        NotConnected = 10,          // vis_NotConnected
        Standby = 11,               // vis_Standby
        Off = 12,                   // vis_Off
        ServerFailed = 13,          // vis_ServerFailed
        LampWarmup = 14,            // vis_LampWarmup
        NotReady = 15,              // vis_NotReady
        DirectControl = 16          // vis_DirectControl
    } ;

    public enum StartMode
    {
        StartDevice = 0,            // ssm_StartDevice  start the device or wait for external start
        ContactClosure = 1,         // general contactClosure wait for external start
    }

    /// <summary>
    /// Numbering starts at 1, so default(OperatingMode), which is 0, matches no named member.
    /// </summary>
    public enum OperatingMode
    {
        On = 1,
        Off = 2,
        Standby = 3,
    }

    public enum InstrumentType
    {
        MS = 0,
        LC = 1,
        GC = 2,
        AS = 3,
        Detector = 4,
        Other = 5,
    }

    /// <summary>
    /// Members combine bitwise: None (0) means no flag is set, and MethodUnchanged sets bit 0.
    /// </summary>
    [Flags]
    public enum RunFlags
    {
        None = 0x0,
        MethodUnchanged = 0x1,
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("00020400-0000-0000-C000-000000000046")]
    public interface IVirInst
    {
        VirInstStatus GetStatus();
        bool Initialize();
        bool StartRun();
        bool StopRun();

        /// <summary>
        /// StartMode and RunFlags cross COM as their integer values, so their numbering must match
        /// the native side.
        /// </summary>
        bool PrepareForRun(String rawFilename, String methodFilename,
            String sequenceFileName, int sampleRow, StartMode startMode, String vial,
            double injectionVolume, RunFlags flags);

        bool Lock();
        bool Unlock();
        bool InstrumentHasStopped(InstrumentType instType);

        String ValidateMethod([MarshalAs(UnmanagedType.Interface)] IStorage storage);

        bool ChangeOperatingMode(OperatingMode newMode);

        int ReadBarcode(string strVial, ref string pstrBarcode);

        void NotificationEvent(Int16 nEventID);

        string ValidateMethod2(String methodFileName, String sequenceFileName, int sequenceRow);

    }
}
