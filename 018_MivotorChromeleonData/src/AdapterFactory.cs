using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Makes the connection adapter of a data vault from its connection parameters: the kind of
    /// parameters names the adapter (<see cref="DataVaultConnectionParameters.ConnectionAdapter"/>),
    /// and the creator of that adapter builds it.
    /// </summary>
    internal static class AdapterFactory
    {
        private static readonly Dictionary<string, IAdapterCreator> s_Creators = new Dictionary<string, IAdapterCreator>
        {
            { Chromeleon7DataVaultConnectionParameters.Name, new DbConnectionAdapterCreator() },
        };

        public static IConnectionAdapter CreateAdapter(DataVaultConnectionParameters connectionParameters, IParentAdapter parentAdapter,
            DataItemInfo item, DataSourceServiceClient dataSourceService)
        {
            if (connectionParameters == null)
            {
                throw new ArgumentNullException(nameof(connectionParameters));
            }

            IAdapterCreator creator;
            if (!s_Creators.TryGetValue(connectionParameters.ConnectionAdapter, out creator))
            {
                throw new DataAdapterException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidDataSourceAdapter, connectionParameters.ConnectionAdapter));
            }

            return creator.CreateAdapter(parentAdapter, item, connectionParameters, dataSourceService);
        }
    }
}
