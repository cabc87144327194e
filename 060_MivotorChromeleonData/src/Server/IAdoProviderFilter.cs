namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// An abstraction of DB provider-name resolving strategy, 
    /// which will be implementd in a derived class of XmlDatabaseInfo dynamically,
    /// to replace xml node "Provider" based on platform information,
    /// and this will happen every time server restart.
    /// </summary>
    internal interface IAdoProviderFilter
    {
        /// <summary>
        /// Resolve provider name.
        /// </summary>
        /// <param name="provider">Provider name.</param>
        /// <returns>Resolved provider name.</returns>
        string GetProviderToBeUsed(string provider);
    }
}
