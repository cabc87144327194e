/*
 * Names three access conditions, numbered 0 to 2 in declaration order.
 */
namespace Mivotor.Chromeleon.Data.Cache
{
    internal enum AccessValueType
    {
        AccessedAndAvailable,
        ShouldBeAvailable,
        IsSqlExpressBased
    }
}
