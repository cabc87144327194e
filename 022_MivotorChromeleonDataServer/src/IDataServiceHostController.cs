namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// If a instance of a service host exists in the server application in which it is hosted (e.g. the Chromeleon
    /// Console or the DataVault Server shell).
    /// This is provided by the DataServiceHostController/internal service host.
    /// </summary>
    internal interface IDataServiceHostController
    {
        /// <summary>
        /// Gets the controller object to enable centralized state management of the vault services.
        /// The controller is provided by the DataVault.Server.exe process and DataServiceHostController
        /// provides it.
        /// </summary>
        IDataVaultServerController Controller { get; }
    }
}
