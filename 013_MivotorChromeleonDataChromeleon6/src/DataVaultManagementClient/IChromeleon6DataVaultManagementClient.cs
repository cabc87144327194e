/*
 * Declares data vault operations: dismounting a vault, listing data source infos, mounting an
 * Access data source and calling the data source manager.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.DataVaultManagementClient
{
	using System.Collections.Generic;

	public interface IChromeleon6DataVaultManagementClient
	{
		void DismountDataVault(string userComment, IDataSource dataVault);

		IEnumerable<Cm6DataSourceInfo> GetAllDataSourceInfos();

		void MountAccessDatasource(string userComment);

		void CallDataSourceManager(string userComment);
	}
}
