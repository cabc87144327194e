using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.DataInterfaces;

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

		/// <summary>
		/// This mapper is read-only: any save of a data source throws NotSupportedException.
		/// </summary>
		public override void Save(IDataItem item)
		{
			throw new System.NotSupportedException();
		}
	}
}
