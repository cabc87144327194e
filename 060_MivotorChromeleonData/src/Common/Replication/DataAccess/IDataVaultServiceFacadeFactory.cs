namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    using System;

    /// <summary>
    /// Interface for providing shared implementation to the
    /// DataVaultServiceFacade(Factory) in order to inject
    /// a suitable DataVaultConnection depending on the 
    /// LocalMode on client or server side
    /// The only value of this interface is, that static classes
    /// can be avoided.
    /// The expression "instance method" is just used to avoid confusion
    /// with the static methods that will be replaced, if this interface
    /// is used
    /// </summary>
    public interface IDataVaultServiceFacadeFactory
    {
        /// <summary>
        /// Creates an instance of the IDataVaultServiceFacade that represents
        /// a DataVaultService object that creates a database infrastructure for
        /// calling methods to the server database
        /// </summary>
        IDataVaultServiceFacade CreateDataVaultServiceFacadeInstance(Uri dataVaultUri);

        /// <summary>
        /// Creates an instance of the IDataVaultServiceFacade that represents
        /// a DataVaultService object that creates a database infrastructure for
        /// calling methods to the server database
        /// </summary>
        IDataVaultServiceFacade CreateDataVaultServiceFacadeInstance(Uri dataVaultUri, IDataSource dataSource);
    }
}
