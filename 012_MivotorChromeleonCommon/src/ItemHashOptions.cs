using System;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Flags can be combined. For example, ForElectronicSignature | ForRawFileHash gives 0x03.
    /// </summary>
    [Flags]
    public enum ItemHashOptions
    {
        None                = 0x00,
        ForElectronicSignature = 0x01,
        ForRawFileHash = 0x02,
        /// <summary>
        /// 0x3E7 is 999, the same marker value the other hash enums use.
        /// </summary>
        UnknownEnumValue    = 0x3E7,    // A value that should never be serialized by Chromeleon.  Used to verify that proto-buf objects are being made with the correct concrete types.
    }
}
