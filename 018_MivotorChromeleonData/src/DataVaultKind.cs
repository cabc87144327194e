/*
 * Lists the data vault kinds; Unknown is first, so it is the default value.
 */
namespace Mivotor.Chromeleon.Data
{
    public enum DataVaultKind
    {
        Unknown,

        Standard,

        SqlServer,

        Oracle
    }
}
