namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Abstract data source interface for preferences panel
    /// </summary>
    internal interface IManageableDataSource
    {
        /// <summary>
        /// Upgrades the schema of the store using the connection manager.
        /// </summary>
        void UpdateSchema(Server.ConnectionManager connectionManager);

        /// <summary>
        /// Returns a connection string meant to be shown on the preferences panel.
        /// </summary>
        string GetSafeConnectionString();
    }
}
