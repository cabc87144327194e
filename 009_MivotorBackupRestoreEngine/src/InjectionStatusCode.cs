// Added: the acquisition status codes a restore looks for in an injection's status (RestoreV1).
// Their values are not in the first commit and nothing here stores them; they follow the values of
// InjectionStatus (019), so no stored status is taken for one of them.
namespace Mivotor.BackupRestore.Engine
{
    internal enum INJECTION_STATUS_CODE
    {
        /// <summary>Saved in part; the rest is read from the device again.</summary>
        INJ_SAVED_SP = 7,
        /// <summary>The trace is still to be read back from the device.</summary>
        INJ_READ_TRACE = 8,
        /// <summary>The data is still to be read back from the device and cleaned up.</summary>
        INJ_READ_CLEAN = 9,
    }
}
