/*
 * Adds discovery publishing, with action, database-access and sync options, and unpublishing to
 * the service info provider.
 */
namespace Mivotor.Chromeleon.Data.Server
{
    internal interface IDataServiceHostInfoProvider : IServiceInfoProvider
    {
        void Publish(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync synchronous);
        void Unpublish();
    }
}
