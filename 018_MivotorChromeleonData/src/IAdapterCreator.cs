using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interface that allows a data adapter to create child connection
    /// adapters without having to know what specific adapter type to create.
    /// </summary>
    internal interface IAdapterCreator
    {
        /// <summary>
        /// The parent adapter and data source service are handed to the new adapter so callers need
        /// not know the concrete adapter type.
        /// </summary>
        IConnectionAdapter CreateAdapter(IParentAdapter parentAdapter, DataItemInfo item, DataVaultConnectionParameters connectionParameters,
            DataSourceServiceClient dataSourceService);
    }
}
