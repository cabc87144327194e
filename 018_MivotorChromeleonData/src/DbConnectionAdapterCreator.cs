/*
 * Builds a DbConnectionAdapter for a data item through the IAdapterCreator interface, accepting
 * only Chromeleon7 connection parameters and handing the other inputs on unchanged.
 */
using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data
{
    internal class DbConnectionAdapterCreator : IAdapterCreator
    {
        #region Constructors

        public DbConnectionAdapterCreator()
        {
        }
        
        #endregion

    #region IAdapterCreator Members
        public IConnectionAdapter CreateAdapter(IParentAdapter parentAdapter, DataItemInfo item, DataVaultConnectionParameters connectionParameters, DataSourceServiceClient dataSourceService)
        {
            // Any other parameter type, and also null, fails this test and raises an
            // ArgumentException with no message, so the cast below cannot yield null.
            if (!(connectionParameters is Chromeleon7DataVaultConnectionParameters))
            {
                throw new ArgumentException();
            }

            Chromeleon7DataVaultConnectionParameters chromeleon7connectionParameters = connectionParameters as Chromeleon7DataVaultConnectionParameters;
            return new DbConnectionAdapter(parentAdapter, item, chromeleon7connectionParameters, dataSourceService);
        }

        #endregion

    }
}
