using System;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// What a backup takes along besides the selected items, and what it does with them afterwards.
    /// </summary>
    [Flags]
    public enum BackupOptions
    {
        /// <summary>3D fields, mass spectra and the other raw data items of the injections.</summary>
        BackupAssociatedObjects = 0x01,
        BackupAssociatedFolders = 0x02,
        BackupInjectionVersions = 0x04,
        /// <summary>The backed up items are deleted once all of them are in the archive.</summary>
        DeleteOriginal = 0x08,
        KeepLocksFlag = 0x10,
        Vault = 0x20,
        Settings = 0x40,
        IncludeAllData = BackupAssociatedObjects | BackupAssociatedFolders | BackupInjectionVersions,
    }
}
