/*
 * Kinds of identity: a user or an access group, with zero meaning unknown.
 */
namespace Mivotor.Chromeleon.Data.Common
{
    public enum IdentityType
    {
        UnknownEnumValue = 0,
        User = 1,
        AccessGroup = 2,
    }
}
