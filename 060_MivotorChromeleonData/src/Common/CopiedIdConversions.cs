using System;

namespace Mivotor.Chromeleon.Data.Common
{
  /// <summary>
  /// Constant data and methods for converting relative ids to a "copied id" to avoid id conflicts during a copy within
  /// the same database.
  /// </summary>
  public static class CopiedIdConversions
  {
    /// <summary>
    /// Builds a copied id: the relative id forms the first 4 bytes of the GUID, the remaining bytes are fixed.
    /// The high 2 bits of the 8th byte are set to "10" to indicate a variant 2 GUID.
    /// </summary>
    public static Guid RelativeId2CopiedId(int relativeId)
    {
      // Only the first 4 bytes vary, so each relative id maps to exactly one copied id and the
      // reverse.
      return new Guid(relativeId, CopiedGuidWord1, CopiedGuidWord2, s_CopiedGuidBytes);
    }

    private const Int16 CopiedGuidWord1 = 0x0;
    /// <summary>
    /// 0x4000 sets the version nibble of the third group to 4.
    /// </summary>
    private const Int16 CopiedGuidWord2 = unchecked(0x4000);
    private static readonly Byte[] s_CopiedGuidBytes = new Byte[] { 0x80, 0x0, 0xae, 0xf8, 0x84, 0x9c, 0xcc, 0xdc };
  }
}
