using System;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Each member is a distinct bit, so options combine with bitwise OR; for example IncludeVersions
  /// | Upload is 1 + 4 = 5, and None means no bit is set.
  /// </summary>
  [Flags]
  public enum CopyOptions
  {
    None = 0,
    IncludeVersions = 1 << 0,
    Download = 1 << 1,
    Upload = 1 << 2,
    DontCopyAuditTrail = 1 << 3,
    SaveAs = 1 << 4,
    Creation = 1 << 5,
    SaveAsFromInjectionQueryResults = 1 << 6,
    // Options of 020's scheduler copies: copy with the children, overwrite an item of the same
    // name, copy into a controller vault, move where possible, ignore the copied folder's name.
    Recursive = 1 << 20,
    Overwrite = 1 << 21,
    ForceVault = 1 << 22,
    AllowMove = 1 << 23,
    IgnoreCopyFolderName = 1 << 24,
    AsDataOnly = 1 << 7,
    AsPlaceholder = 1 << 8,
    Release = 1 << 9,
    Share = 1 << 10,
    Normalize = 1 << 11,
    JobHistory = 1 << 12,
    CreatedByMove = 1 << 13,
    SUPSTemplatesOnly = 1 << 14,
    KeepRawDataFiles = 1 << 15,
    /// <summary>The copy takes over the print macro (the report printing) of its source.</summary>
    UsePrintMacro = 1 << 16,
    AddSignatureForInjections = 1 << 17,
    DoNotCopyAuditTrail = DontCopyAuditTrail
  }
}
