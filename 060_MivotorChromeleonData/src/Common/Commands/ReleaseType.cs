using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// Only a plain release exists; there is no recursive variant.
    /// </summary>
    public enum ReleaseType
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Release,
        /// <summary>A parent sent for the tree only: its access mode is released, not a lock.</summary>
        [EnumMember]
        AccessModeOnly,
        UnknownEnumValue,
        Explicit = Release,
        Requested = Release,
    }
}
