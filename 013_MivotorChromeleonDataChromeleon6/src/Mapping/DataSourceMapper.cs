using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	/// <summary>
	/// Maps a Chromeleon 6 datasource to a CM7 datasource
	/// </summary>
	internal class DataSourceMapper : BaseChromeleon6Mapper
	{
		private static readonly DataVaultConfigurationConverter s_ConfigurationConverter = new DataVaultConfigurationConverter();

		public DataSourceMapper(Chromeleon6ConnectionAdapter connectionAdapter)
			: base(connectionAdapter, typeof(IDataSource))
		{
		}

		public override void LoadData(IDataItem item)
		{
			var data = ((DataSource)item).Data;
			InitializeCreationAndUpdateTime(data);
			// The data source gets its own copy of the settings the adapter was configured with.
			data.Settings = (DataVaultSettings)(ConnectionAdapter.Settings ?? new DataVaultSettings()).Clone();
		}

		/// <summary>
		/// This mapper is read-only: any save of a data source throws NotSupportedException.
		/// </summary>
		public override void Save(IDataItem item)
		{
			throw new System.NotSupportedException();
		}
	}
}
