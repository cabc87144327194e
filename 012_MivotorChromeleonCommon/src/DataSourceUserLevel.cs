namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Scope of a data source. AllUsers is the default value, 0.
    /// </summary>
    public enum DataSourceUserLevel
    {
        AllUsers,
        CurrentUserRoaming,
        CurrentUserLocal,
        InstallationLocal,
        Guest
    }
}
