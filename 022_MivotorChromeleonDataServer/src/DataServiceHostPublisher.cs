namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Publishes a host in discovery: online with or without reading its data from the database,
    /// and offline when it goes away.
    /// </summary>
    internal sealed class DataServiceHostPublisher : IDataServiceHostPublisher
    {
        private readonly IDataServiceHostDiscoveryPublisher m_Host;

        public DataServiceHostPublisher(IDataServiceHostDiscoveryPublisher host)
        {
            m_Host = host;
        }

        public void Register(bool forcePublishFromDb)
        {
            m_Host.Publish(DataServiceHost.PublishAction.Online,
                           forcePublishFromDb ? DataServiceHost.AccessDb.Allowed : DataServiceHost.AccessDb.False);
        }

        public void DeRegister(bool synchronous)
        {
            m_Host.Publish(DataServiceHost.PublishAction.Offline, DataServiceHost.AccessDb.False,
                           synchronous ? DataServiceHost.PublishSync.Synchronous : DataServiceHost.PublishSync.Asynchronous);
        }
    }
}
