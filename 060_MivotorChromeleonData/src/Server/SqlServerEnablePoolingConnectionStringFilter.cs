using Mivotor.Chromeleon.Data.Exceptions;
using System;
using System.Data.SqlClient;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Filter that enables connection pool for SQL Server connections
	/// </summary>
	internal class SqlServerEnablePoolingConnectionStringFilter : IConnectionStringFilter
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
			// Only SqlClient connection strings are understood; any other provider raises
			// NotSupportedException after the argument checks.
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

			// The string is rebuilt only when pooling is off, so an already pooled string is
			// returned unchanged, including its formatting.
			if (!csb.Pooling)
			{
				csb.Pooling = true;
				connectionString = csb.ConnectionString;
			}

			return connectionString;
		}

		#endregion
	}
}
