using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// If an instance of a service host is in-process the IInProcessInstance interface provides access to the
    /// internal service instance (deriving from DataService) as well as the lifetime management.
    /// </summary>
    internal interface IInProcessInstance : IDataServiceHostController
    {
        /// <summary>
        /// Interface providing access to the full services offered by the data source.
        /// Not available if used through WCF.
        /// </summary>
        IDataService InternalServiceInstance { get; }

        /// <summary>
        /// Open or close the internal service for WCF connections. This corresponds to Open/Close from IDataServiceHost when get's called
        /// withput the WCF compatibility (in which case the DataServiceHostController adds the external service functionality.
        /// </summary>
        void OpenInternal();

        /// <summary>
        /// Shut down the internal service but not the embedded host.
        /// </summary>
        void CloseInternal();
    }
}
