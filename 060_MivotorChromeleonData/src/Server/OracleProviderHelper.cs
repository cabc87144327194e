using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Reaches every Oracle type, enum value and member by reflection, so neither Oracle provider
	/// assembly is referenced at build time and either one can be loaded.
	/// </summary>
	internal class OracleProviderHelper : IAdoProviderHelper
	{
		#region -- Construction --

		public OracleProviderHelper(string providerName)
		{
			if (String.IsNullOrEmpty(providerName))
			{
				throw new StringArgumentNullOrEmptyException("providerName");
			}

			// Either Oracle invariant name is replaced by the managed provider when it is
			// installed and by the unmanaged one otherwise; any other name is kept as given.
			if (providerName == OracleManagedDataAccessProviderName ||
				providerName == OracleDataClientProviderName)
			{
				providerName = DataProviderInfo.IsProviderInstalled(OracleManagedDataAccessProviderName)
					? OracleManagedDataAccessProviderName
					: OracleDataClientProviderName;
			}

			m_ProviderName = providerName;

			// Is the managed provider versus the COM interop provider
			IsManagedProvider = providerName == OracleManagedDataAccessProviderName;

			// Get the various types from the provider assembly
			DbProviderFactory factory = DbProviderFactories.GetFactory(providerName);
			// All type lookups use the assembly of the resolved factory, so every type comes from
			// the provider that was actually chosen.
			Assembly oracleProviderAssembly = Assembly.GetAssembly(factory.GetType());
			// Type names are the provider namespace plus a simple name, e.g.
			// "Oracle.ManagedDataAccess.Client" + "." + "OracleParameter".
			DbParameterType = oracleProviderAssembly.GetType(providerName +"." + OracleParameterTypeName);
			ExceptionType = oracleProviderAssembly.GetType(providerName + "." + OracleExceptionTypeName);
			ConnectionType = oracleProviderAssembly.GetType(providerName + "." + OracleConnectionTypeName);
			Type errorType = oracleProviderAssembly.GetType(providerName +"." + OracleErrorTypeName);
			Type dbTypeType = oracleProviderAssembly.GetType(providerName + "." + OracleDbTypeTypeName);
			// Enum.Parse throws here if the provider has no enum value with this name, so a
			// provider without it fails at construction rather than later.
			DbTypeBinaryDouble = Enum.Parse(dbTypeType, OracleDbTypeBinaryDoubleValueName);
			DbTypeNVarchar2 = Enum.Parse(dbTypeType, OracleDbTypeNVarchar2ValueName);
			DbTypeClob = Enum.Parse(dbTypeType, OracleDbTypeClobValueName);
			DbTypeNClob = Enum.Parse(dbTypeType, OracleDbTypeNClobValueName);
			DbTypeBlob = Enum.Parse(dbTypeType, OracleDbTypeBlobValueName);
			ParameterOracleDbTypeProperty = DbParameterType.GetProperty(ParameterOracleDbTypePropertyName);
			ExceptionErrorCollecionProperty = ExceptionType.GetProperty(ExceptionErrorCollectionPropertyName);
			ErrorNumberProperty = errorType.GetProperty(ErrorNumberPropertyName);
			ClearPoolMethod = ConnectionType.GetMethod(ClearPoolMethodName);
		}

		#endregion -- Construction --

		#region -- Public Methods --

		public bool IsOracleException(Exception exception)
		{
			if(exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			// Exact type comparison: a subclass of the provider exception type does not count.
			return exception.GetType() == ExceptionType;
		}

		public IEnumerable<int> GetOracleErrorNumbers(Exception exception)
		{
			if(exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			if(!IsOracleException(exception))
			{
				throw new ArgumentException();
			}

			// Each error's Number is cast straight to int, so the provider property must hold a
			// boxed int or the cast throws.
			IEnumerable errors = ExceptionErrorCollecionProperty.GetValue(exception, null) as IEnumerable;
			List<int> errorNumbers = new List<int>();
			foreach(object error in errors)
			{
				object errorNumber = ErrorNumberProperty.GetValue(error, null);
				int errorId = (int)errorNumber;
				errorNumbers.Add(errorId);
			}
			return errorNumbers;
		}

		public void ClearOracleConnectionPool(DbConnection connection)
		{
			if(connection == null)
			{
				throw new ArgumentNullException("connection");
			}

			if(!IsOracleConnection(connection))
			{
				throw new ArgumentException();
			}
			// Null target because ClearPool is invoked as a static method taking the connection.
			ClearPoolMethod.Invoke(null, new object[] {connection});
		}

		/// <summary>
		/// Sets the parameter type to the Oracle Binary Double type in order to ensure that Nan and infinity
		/// can be inserted into a binary double database column.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public void SetOracleBinaryDoubleType(IDbDataParameter parameter)
		{
			// All setters go through SetOracleType, which rejects parameters that are not of the
			// loaded provider's parameter type.
			SetOracleType(parameter, DbTypeBinaryDouble);
		}

		/// <summary>
		/// Sets the parameter type to the Oracle Clob type, which avoid character set conversions as
		/// opposed to the LongVarchar type.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public void SetOracleClobType(IDbDataParameter parameter)
		{
            // If a managed client then the NClob type is used, otherwise convert chars to ANSI chars
			SetOracleType(parameter, IsManagedProvider ? DbTypeNClob : DbTypeClob);
		}

        /// <summary>
        /// Set the Oracle varchar2 in case of managed provide only, other provider cannot insert national chars
        /// </summary>
        public void SetOracleVarchar2Type(IDbDataParameter parameter)
        {
            // With the unmanaged provider the parameter type is left as it is.
            if (IsManagedProvider)
                SetOracleType(parameter, DbTypeNVarchar2);
        }

		/// <summary>
		/// Sets the parameter type to the Oracle Blob type, which avoid using the LongRaw type.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		public void SetOracleBlobType(IDbDataParameter parameter)
		{
			SetOracleType(parameter, DbTypeBlob);
		}

		#endregion -- Public Methods --

		#region -- Private Methods --

		private Type DbParameterType { get; set; }
		private Type ExceptionType { get; set; }
		private Type ConnectionType { get; set; }

		private object DbTypeBinaryDouble { get; set; }
		private object DbTypeNVarchar2 { get; set; }
		private object DbTypeClob { get; set; }
		private object DbTypeNClob { get; set; }
		private object DbTypeBlob { get; set; }

		private PropertyInfo ParameterOracleDbTypeProperty { get; set; }
		private PropertyInfo ExceptionErrorCollecionProperty { get; set; }
		private PropertyInfo ErrorNumberProperty { get; set; }
		private MethodInfo ClearPoolMethod { get; set; }

		private bool IsOracleConnection(DbConnection connection)
		{
			if(connection == null)
			{
				throw new ArgumentNullException("connection");
			}

			return connection.GetType() == ConnectionType;
		}

		private void SetOracleType(IDbDataParameter parameter, object type)
		{
			if(parameter == null)
			{
				throw new ArgumentNullException("parameter");
			}

			if(!IsOracleParameter(parameter))
			{
				throw new ArgumentException();
			}

			ParameterOracleDbTypeProperty.SetValue(parameter, type, null);
		}

		private bool IsOracleParameter(IDbDataParameter parameter)
		{
			if(parameter == null)
			{
				throw new ArgumentNullException("parameter");
			}

			// Exact type comparison, as with exceptions and connections.
			return parameter.GetType() == DbParameterType;
		}

		private bool IsManagedProvider { get; set; }

		#endregion -- Private Methods --

		#region -- Constants --

		// Provider invariant names.
		private const string OracleManagedDataAccessProviderName = "Oracle.ManagedDataAccess.Client";
		private const string OracleDataClientProviderName = "Oracle.DataAccess.Client";

		private const string OracleParameterTypeName = "OracleParameter";
		private const string OracleExceptionTypeName = "OracleException";
		private const string OracleErrorTypeName = "OracleError";
		private const string OracleDbTypeTypeName = "OracleDbType";
		private const string OracleConnectionTypeName = "OracleConnection";

		// Enum value names in OracleDbType
		private const string OracleDbTypeBinaryDoubleValueName = "BinaryDouble";
		private const string OracleDbTypeClobValueName = "Clob";
		private const string OracleDbTypeNClobValueName = "NClob";
        private const string OracleDbTypeNVarchar2ValueName = "NVarchar2";
		private const string OracleDbTypeBlobValueName = "Blob";

		// Property names on OracleParameter.
		private const string ParameterOracleDbTypePropertyName = "OracleDbType";

		// Property names on Oracle Exception.
		private const string ExceptionErrorCollectionPropertyName = "Errors";

		// Property names on Oracle Error.
		private const string ErrorNumberPropertyName = "Number";

		// Method names on Oracle Connection.
		private const string ClearPoolMethodName = "ClearPool";

		#endregion -- Constants --

		#region -- Private Fields --

		private readonly string m_ProviderName;

		#endregion -- Private Fields --

		#region IAdoProviderHelper Implementation

		public string ProviderName
		{
			get { return m_ProviderName; }
		}

		/// <summary>
		/// Returns a new connection for the provider using the specified connection string.
		/// </summary>
		/// <param name="connectionString">The connection string that the new connection will use.</param>
		/// <returns>A new connection with the specified connection string.</returns>
		public DbConnection CreateNewConnection(string connectionString, bool useLocalConnection)
		{
			//Note: Oracle doesn't have an OleDb provider.
			DbProviderFactory factory;
			Exception ex;
			// The failure from the lookup is wrapped so callers see that the provider is not
			// installed.
			if (ProviderFactory.TryGetDbProviderFactory(ProviderName, out factory, out ex))
				return ProviderFactory.GetNewConnection(factory, connectionString);
			throw new OracleProviderNotInstalledException(ex);
		}
		/// <summary>
		/// Clears the connection pool so that the connections will be removed.
		/// </summary>
		/// <param name="connection">The connection whose pool should be cleared.</param>
		public void ClearPool(DbConnection connection)
		{
			// In Oracle this can have a huge performance impact if you are in a pool where
			// the connections can contain 1000's of connections.
			ClearOracleConnectionPool(connection);
		}


		#endregion
	}
}
