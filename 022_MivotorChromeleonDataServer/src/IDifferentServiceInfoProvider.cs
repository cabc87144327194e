namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Within the Dataserver each individual endpoint has a different name on <see cref="DiscoveryWcfEndpoint" />. This
    /// interface
    /// is implemented by <see cref="DataServiceHostInfo" /> to provide access to the publish methods with an overloaded
    /// parameter.
    /// </summary>
    internal interface IDifferentServiceInfoProvider
    {
        /// <remarks>Because WCF services of single data vaults aren't fully indepentend they still need to be published
        /// in the same service host as basic data vault services. However, we don't want to use an overlapping range
        /// of URL (basically introduced for future new services and endpoints) so that each DataVault service host
        /// needs to be published and then be hosted at their individual URL parth. <seealso cref="URL_DataVaultService_Path" />
        /// </remarks>
        void Publish(DataServiceHost.PublishAction registered,
            DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync synchronous,
            IServiceInfoProvider serviceInfoCreator);
    }
}
