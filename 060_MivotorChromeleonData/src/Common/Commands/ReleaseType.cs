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
        UnknownEnumValue,
    }
}
