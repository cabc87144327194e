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
        IncludeDataAuditTrail = 1 << 1
    }
}
