using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using System;
using System.Data.SqlClient;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Filter tests if the data source is local and the connection string contains machine name.
	/// If so the machine name is replaced by "." for better performance.
	/// </summary>
	internal class SqlServerLocalConnectionStringFilter : IConnectionStringFilter
	{
		#region IConnectionStringFilter Members

		/// <summary>
		/// Applies the filter on the specified connection string.
		/// </summary>
		/// <param name="adoProvider">ADO.NET provider</param>
		/// <param name="connectionString">Connection string</param>
		/// <param name="localConnection">True if connecting to a local data source</param>
		/// <returns>Modified connection string</returns>
		public string Apply(string adoProvider, string connectionString, bool localConnection)
		{
			if (string.IsNullOrEmpty(adoProvider))
			{
				throw new StringArgumentNullOrEmptyException("adoProvider");
			}

			if (string.IsNullOrEmpty(connectionString))
			{
				throw new StringArgumentNullOrEmptyException("connectionString");
			}

			// Check current provider
			if (adoProvider != "System.Data.SqlClient")
			{
				throw new NotSupportedException();
			}

			var csb = new SqlConnectionStringBuilder(connectionString);

			// Without localConnection the string is returned as given.
			if (localConnection)
			{
				// Check if the machine name is contained
				string dataSource = csb.DataSource;
				// A data source such as HOST\INSTANCE splits into the host and instance parts;
				// only the host part is tested and replaced, so HOST\INSTANCE becomes .\INSTANCE.
				string[] splitted = dataSource.Split('\\');
				// Split always returns at least one element, so the length check never fails.
				if (splitted.Length > 0 && MachineNameHelper.IsLocalComputerName(splitted[0]))
				{
					splitted[0] = ".";
					dataSource = String.Join("\\", splitted);
					csb.DataSource = dataSource;
					connectionString = csb.ConnectionString;
				}
			}

			return connectionString;
		}

		#endregion
	}
}
