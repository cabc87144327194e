using System;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Bit flags; both options together give 3, and None copies neither versions nor audit trail.
    /// </summary>
    [Flags]
    public enum TransferDataOptions
    {
        None = 0,
        IncludeVersions = 1 << 0,
        IncludeDataAuditTrail = 1 << 1,
        // Options of 020's transaction package creation: the sequence down to its configuration,
        // with its data store.
        Sequence = 1 << 2,
        IncludeDataStore = 1 << 3
    }
}
