using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.CommonControls.DataVaultControl
{
    /// <summary>
    /// Wraps a data source type. Some items do not belong to any data vault
    /// from which this type can be derived, e.g. sequence items. Therefore,
    /// this class is needed.
    /// </summary>
    public class ExtendedDataVaultType
    {
        /// <summary>
        /// Wrapping the type in a class lets callers pass null to mean "no type", which
        /// DataVaultUiWrapper records as an unknown type.
        /// </summary>
        private readonly DataSourceType m_DataSourceType;

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="dataSourceType">Type to wrap.</param>
        public ExtendedDataVaultType(DataSourceType dataSourceType)
        {
            m_DataSourceType = dataSourceType;
        }

        /// <summary>
        /// Gets datasource type
        /// </summary>
        public DataSourceType DataSourceType
        {
            get
            {
                return m_DataSourceType;
            }
        }
    }
}
