namespace Mivotor.Chromeleon.Data
{
    using Mivotor.Chromeleon.Data.Configuration;
    using Mivotor.Common.Serialization;

    /// <summary>
    /// The data of a data vault: its configured settings, the database product it runs on, its
    /// global custom fields and its extensible data (mount information, custom formulas).
    /// </summary>
    [CmDataContract]
    public class DataSourceData : FolderData
    {
        private ICustomFieldCollection m_GlobalCustomFields;

        public DataSourceData(DataItem item)
            : base(item)
        {
            m_GlobalCustomFields = new CustomFieldCollection();
            ExtensibleData = new ExtensibleDataVaultData();
        }

        internal DataSourceData(DataSourceData data, DataItem item)
            : base(data, item)
        {
            // Deep copies, so edits on either data vault do not leak into the other.
            m_GlobalCustomFields = (ICustomFieldCollection)data.m_GlobalCustomFields.Clone();
            Settings = data.Settings == null ? null : (DataVaultSettings)data.Settings.Clone();
            DatabaseProductName = data.DatabaseProductName;
            DatabaseProductVersion = data.DatabaseProductVersion;
        }

        internal DataVaultSettings Settings { get; set; }

        internal string DatabaseProductName { get; set; }

        internal string DatabaseProductVersion { get; set; }

        internal ICustomFieldCollection GlobalCustomFields
        {
            get { return m_GlobalCustomFields; }
        }

        internal ExtensibleDataVaultData ExtensibleDataSourceData => ExtensibleData as ExtensibleDataVaultData;

        internal override ItemData Copy(DataItem newItem)
        {
            return new DataSourceData(this, newItem);
        }
    }
}
