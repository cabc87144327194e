/*
 * Maps ADO.NET provider invariant names to provider helpers, and wraps the DbProviderFactories
 * lookup and connection creation those helpers use.
 */
using System;
using System.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class ProviderFactory
	{
        public ProviderFactory()
        {
        }

        public static IAdoProviderHelper CreateHelper(string providerName)
        {
            if (string.IsNullOrEmpty(providerName))
                throw new StringArgumentNullOrEmptyException("providerName");

            // Names must match exactly, including case. Both Oracle names share one helper type,
            // and any unlisted name yields null rather than an exception.
            switch (providerName)
            {
                case "Oracle.ManagedDataAccess.Client":
                case "Oracle.DataAccess.Client":
                    return new OracleProviderHelper(providerName);
                case "System.Data.SqlClient":
                    return new MsSqlServerProviderHelper(providerName);
                case "Npgsql":
                    return new PostgreSqlProviderHelper(providerName);
                default:
                    return null;
            }
        }

		/// <summary>
		/// Any exception from DbProviderFactories.GetFactory is captured instead of thrown, so the
		/// result is true only when a factory came back.
		/// </summary>
		internal static bool TryGetDbProviderFactory(string adoProvider, out DbProviderFactory dbProviderFactory,
			out Exception innerException)
		{
			dbProviderFactory = null;
			innerException = null;
			try
			{
				dbProviderFactory = DbProviderFactories.GetFactory(adoProvider);
			}
			catch (Exception e)
			{
				innerException = e;
			}

			return (dbProviderFactory != null);
		}

		/// <summary>
		/// Sets the connection string but does not open the connection.
		/// </summary>
		internal static DbConnection GetNewConnection(DbProviderFactory dbProviderFactory, string connectionString)
		{
			DbConnection result = dbProviderFactory.CreateConnection();
			result.ConnectionString = connectionString;

			return result;
		}
	}
}
