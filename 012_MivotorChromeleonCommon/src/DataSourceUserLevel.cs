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
        Guest,
        /// <summary>A data vault of the enterprise (a standard data vault wherever it is).</summary>
        Enterprise,
        /// <summary>Reserved for the data vaults of unit tests, which a program serves in its own
        /// process for the current user (the level their configuration is kept at, as Remote).</summary>
        Unittest = CurrentUserLocal,
        // A data source configured for all users: shared, and writable through its files.
        Shared = AllUsers,
        FileWriteAccess = AllUsers,
        // The version 6 data sources (013): system data sources are shared by all users, user data
        // sources are the current user's own.
        System = AllUsers,
        LocalShared = AllUsers,
        User = CurrentUserLocal,
        PrivateOnly = CurrentUserLocal,
        // The data vault server: the public vaults of its service are configured for all users,
        // the vaults a program serves in its own process for the current user.
        Public = AllUsers,
        Remote = CurrentUserLocal
    }
}
