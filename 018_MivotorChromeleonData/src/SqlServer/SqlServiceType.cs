/*
 * Names kinds of SQL Server service, with Unknown as the default value 0.
 */
namespace Mivotor.Chromeleon.Data.SqlServer
{
    public enum SqlServiceType
    {
        Unknown,
        SqlServer,
        SqlBrowser
    }
}
