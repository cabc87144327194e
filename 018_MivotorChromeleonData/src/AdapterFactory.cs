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
            // The data access of the older data system sits above the data layer: its creator is
            // loaded by name when a legacy vault is first opened.
            { new LegacyDataVaultConnectionParameters().ConnectionAdapter, new NamedAdapterCreator(
                "Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Chromeleon6ConnectionAdapterCreator, Mivotor.Chromeleon.Data.Chromeleon6DataAccess") },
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

        /// <summary>A creator of an assembly above the data layer, made from its type name on first use.</summary>
        private sealed class NamedAdapterCreator : IAdapterCreator
        {
            private readonly string m_TypeName;
            private IAdapterCreator m_Creator;

            public NamedAdapterCreator(string typeName)
            {
                m_TypeName = typeName;
            }

            public IConnectionAdapter CreateAdapter(IParentAdapter parentAdapter, DataItemInfo item, DataVaultConnectionParameters connectionParameters,
                DataSourceServiceClient dataSourceService)
            {
                if (m_Creator == null)
                {
                    m_Creator = (IAdapterCreator)Activator.CreateInstance(Type.GetType(m_TypeName, true), true);
                }
                return m_Creator.CreateAdapter(parentAdapter, item, connectionParameters, dataSourceService);
            }
        }
    }
}
