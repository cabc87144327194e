namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The host a data service instance works in: the WCF host it was called through, or the
    /// in-process host that created it. It gives the service its item info, controller, discovery
    /// access, publisher and locking service.
    /// </summary>
    internal interface IDataServerServiceCompatibleServiceHost : IDataServiceHost, IInProcessInstance, ILockServiceProvider
    {
    }
}
