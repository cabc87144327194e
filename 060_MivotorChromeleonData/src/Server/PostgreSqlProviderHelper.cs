// Lets the data vault run on PostgreSQL in place of SQL Server or Oracle: the connections of the
// Npgsql ADO.NET provider, registered with DbProviderFactories under the invariant name "Npgsql".
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Reaches the Npgsql types it needs by reflection, as OracleProviderHelper does for Oracle, so
	/// the provider assembly is not referenced at build time and comes from the configuration.
	/// </summary>
	internal class PostgreSqlProviderHelper : IAdoProviderHelper
	{
		/// <summary>Invariant name of the Npgsql provider.</summary>
		public const string NpgsqlProviderName = "Npgsql";

		public PostgreSqlProviderHelper(string providerName)
		{
			if (String.IsNullOrEmpty(providerName))
				throw new StringArgumentNullOrEmptyException("providerName");

			m_ProviderName = providerName;

			DbProviderFactory factory = DbProviderFactories.GetFactory(providerName);
			Assembly assembly = Assembly.GetAssembly(factory.GetType());
			ConnectionType = assembly.GetType("Npgsql.NpgsqlConnection", true);
			ParameterType = assembly.GetType("Npgsql.NpgsqlParameter", true);
			ExceptionType = assembly.GetType("Npgsql.PostgresException", true);
			Type dbTypeType = assembly.GetType("NpgsqlTypes.NpgsqlDbType", true);
			// Text compared without regard to case, as in the vault's citext columns.
			DbTypeCitext = Enum.Parse(dbTypeType, "Citext");
			ParameterDbTypeProperty = ParameterType.GetProperty("NpgsqlDbType");
			SqlStateProperty = ExceptionType.GetProperty("SqlState");
			ClearPoolMethod = ConnectionType.GetMethod("ClearPool", new[] { ConnectionType });
		}

		public string ProviderName
		{
			get { return m_ProviderName; }
		}

		public DbConnection CreateNewConnection(string connectionString, bool useLocalConnection)
		{
			DbProviderFactory factory;
			Exception innerException;
			if (ProviderFactory.TryGetDbProviderFactory(ProviderName, out factory, out innerException))
				return ProviderFactory.GetNewConnection(factory, connectionString);
			throw innerException;
		}

		/// <summary>
		/// Empties the provider's pool of connections with the connection's connection string.
		/// </summary>
		public void ClearPool(DbConnection connection)
		{
			if (connection == null || connection.GetType() != ConnectionType)
				throw new ArgumentException("connection");

			ClearPoolMethod.Invoke(null, new object[] { connection });
		}

		/// <summary>
		/// Binds a string parameter as citext, so it is compared with citext columns without
		/// regard to case (a text parameter would make the comparison case-sensitive).
		/// </summary>
		public void SetCitextType(IDbDataParameter parameter)
		{
			if (parameter == null || parameter.GetType() != ParameterType)
				throw new ArgumentException("parameter");

			ParameterDbTypeProperty.SetValue(parameter, DbTypeCitext, null);
		}

		public bool IsPostgresException(Exception exception)
		{
			if (exception == null)
				throw new ArgumentNullException("exception");

			return exception.GetType() == ExceptionType;
		}

		/// <summary>
		/// The server's five-character SQLSTATE code, e.g. "23505" for a unique violation.
		/// </summary>
		public string GetSqlState(Exception exception)
		{
			if (!IsPostgresException(exception))
				throw new ArgumentException("exception");

			return (string)SqlStateProperty.GetValue(exception, null);
		}

		private Type ConnectionType { get; set; }
		private Type ParameterType { get; set; }
		private Type ExceptionType { get; set; }
		private object DbTypeCitext { get; set; }
		private PropertyInfo ParameterDbTypeProperty { get; set; }
		private PropertyInfo SqlStateProperty { get; set; }
		private MethodInfo ClearPoolMethod { get; set; }

		private readonly string m_ProviderName;
	}
}
