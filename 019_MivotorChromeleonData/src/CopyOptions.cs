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
    SaveAsFromInjectionQueryResults = 1 << 6
  }
}
