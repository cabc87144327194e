using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Builds the adapter of a legacy data vault (a data source of Chromeleon 6.8 or earlier). The
    /// data layer's adapter factory creates it by name for the connection adapter "Chromeleon6Legacy".
    /// </summary>
    internal class Chromeleon6ConnectionAdapterCreator : IAdapterCreator
    {
        /// <summary>
        /// Only legacy vault parameters are supported; any other parameter type, or null, fails
        /// with an ArgumentException before an adapter is built.
        /// </summary>
        public IConnectionAdapter CreateAdapter(IParentAdapter parentAdapter, DataItemInfo item, DataVaultConnectionParameters connectionParameters, DataSourceServiceClient dataSourceService)
        {
            var legacyConnectionParameters = connectionParameters as LegacyDataVaultConnectionParameters;
            if (legacyConnectionParameters == null)
            {
                throw new ArgumentException();
            }

            return new Chromeleon6ConnectionAdapter(parentAdapter, item, legacyConnectionParameters, dataSourceService);
        }
    }
}
