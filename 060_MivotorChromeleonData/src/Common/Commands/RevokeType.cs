/*
 * Revoke request kinds: None is 0, Revoke 1, RevokeRecursive 2 and UnknownEnumValue 3. Normal and
 * Item alias 1; Recursive and ItemAndChildren alias 2.
 */
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    public enum RevokeType
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Revoke,
        [EnumMember]
        RevokeRecursive,
        UnknownEnumValue,
        Normal = Revoke,
        Recursive = RevokeRecursive,
        // Names the data vault server's locking service uses.
        Item = Revoke,
        ItemAndChildren = RevokeRecursive,
    }
}
