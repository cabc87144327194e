namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Interface to retrieve information about which states the datasource published in the discovery service.
    /// </summary>
    internal interface IDataServiceHostPublisher
    {
        /// <summary>
        /// Method to publish the service host in discovery
        /// </summary>
        /// <param name="forcePublishFromDb">If set to <c>true</c> the instance will be published with all its items from the database.</param>
        void Register(bool forcePublishFromDb);

        /// <summary>
        /// Method to unpublish the datasource from discovery after explicitly having shut down and before closing the application.
        /// </summary>
        /// <param name="synchronous">If set to <c>true</c> this method will only return after discovery received the command.</param>
        void DeRegister(bool synchronous);
    }
}
