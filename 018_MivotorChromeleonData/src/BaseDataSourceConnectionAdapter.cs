namespace Mivotor.Chromeleon.Data
{
    using System;

    using Mivotor.Chromeleon.Data.Common;

    /// <summary>
    /// Base of the adapters of one data vault: a connection adapter that also holds the client of
    /// the vault's data source service.
    /// </summary>
    internal abstract class BaseDataSourceConnectionAdapter : BaseConnectionAdapter
    {
        private readonly DataSourceServiceClient m_DataSourceService;

        protected BaseDataSourceConnectionAdapter(ItemCache cache, DataSourceServiceClient dataSourceService)
            : base(cache)
        {
            if (dataSourceService == null)
            {
                throw new ArgumentNullException("dataSourceService");
            }
            m_DataSourceService = dataSourceService;
        }

        public DataSourceServiceClient DataSourceService
        {
            get { return m_DataSourceService; }
        }
    }
}
