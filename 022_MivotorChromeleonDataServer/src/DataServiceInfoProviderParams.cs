using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// What a host's discovery info provider publishes it with: the item, its address (base and
    /// relative), the discovery access, the service type and the published name.
    /// </summary>
    internal sealed class DataServiceInfoProviderParams
    {
        public DataServiceInfoProviderParams(IDataItemInfo dataItemInfo, string baseAddress, string relativeAddress,
                                             IDiscoveryAccess discoveryAccess, ServiceType discoveryServiceType, string publishedName)
        {
            DataItemInfo = dataItemInfo;
            BaseAddress = baseAddress;
            RelativeAddress = relativeAddress;
            DiscoveryAccess = discoveryAccess;
            DiscoveryServiceType = discoveryServiceType;
            PublishedName = publishedName;
        }

        public IDataItemInfo DataItemInfo { get; private set; }

        public string BaseAddress { get; private set; }

        public string RelativeAddress { get; private set; }

        public IDiscoveryAccess DiscoveryAccess { get; private set; }

        public ServiceType DiscoveryServiceType { get; private set; }

        public string PublishedName { get; private set; }
    }
}
