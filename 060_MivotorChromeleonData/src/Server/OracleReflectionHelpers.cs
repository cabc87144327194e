using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// A class that encapsulates provider-specific reflection methods/properties.
    /// </summary>
    internal abstract class OracleReflectionHelper
    {
        /// <summary>
        /// Instantiate a reflection helper.
        /// </summary>
        /// <param name="providerName">System.Data provider name of the reflection target.</param>
        protected OracleReflectionHelper(
            String providerName)
        {
            // Every type is looked up by name in the assembly that holds the registered provider
            // factory. A missing member yields null here, which then fails at the first use.
            var factory = DbProviderFactories.GetFactory(providerName);
            var factoryAssembly = Assembly.GetAssembly(factory.GetType());
            ExceptionType = factoryAssembly.GetType(providerName + "." + ExceptionTypeName);
            ExceptionErrorCollecionProperty = ExceptionType.GetProperty(ExceptionErrorCollectionPropertyName);
            var errorType = factoryAssembly.GetType(providerName + "." + ErrorTypeName);
            ErrorNumberProperty = errorType.GetProperty(ErrorNumberPropertyName);
            ConnectionType = factoryAssembly.GetType(providerName + "." + ConnectionTypeName);
            ClearPoolMethod = ConnectionType.GetMethod(ClearPoolMethodName);
            DbParameterType = factoryAssembly.GetType(providerName + "." + ParameterTypeName);
            DbCommandType = factoryAssembly.GetType(providerName + "." + CommandTypeName);
            DbTypeType = factoryAssembly.GetType(providerName + "." + OracleDbTypeTypeName);
            // OracleDbType values are parsed by name, because the enum type is known only at run
            // time.
            DbTypeBinaryDouble = Enum.Parse(DbTypeType, OracleDbTypeBinaryDoubleValueName);
            DbTypeBlob = Enum.Parse(DbTypeType, OracleDbTypeBlobValueName);
            ParameterOracleDbTypeProperty = DbParameterType.GetProperty(ParameterOracleDbTypePropertyName);
            CommandInitialLongFetchSizeProperty = DbCommandType.GetProperty(CommandInitialLongFetchSizePropertyName);
        }

        #region IsOracleException

        /// <summary>
        /// Determine if a given exception is an Oracle exception.
        /// </summary>
        /// <param name="exception">An exception.</param>
        /// <returns>true if it is an Oracle exception.</returns>
        public bool IsOracleException(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            // This is an exact type match, so a subclass of the provider's exception is not
            // counted as an Oracle exception.
            return exception.GetType() == ExceptionType;
        }

        /// <summary>
        /// Get the error numbers of a given Oracle exception.
        /// </summary>
        /// <param name="exception">An exception.</param>
        /// <returns>error numbers.</returns>
        public IEnumerable<int> GetOracleErrorNumbers(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            if (!IsOracleException(exception))
            {
                throw new ArgumentException();
            }
            // Each error in the exception's Errors collection adds one number, in collection
            // order; the Number property is unboxed as an int.
            var errors = ExceptionErrorCollecionProperty.GetValue(exception, null) as System.Collections.IEnumerable;
            var numbers = new List<int>();
            foreach (var error in errors)
            {
                var number = ErrorNumberProperty.GetValue(error, null);
                var intValue = (int)number;
                numbers.Add(intValue);
            }
            return numbers;
        }

        private Type ExceptionType { get; set; }
        private PropertyInfo ExceptionErrorCollecionProperty { get; set; }
        private PropertyInfo ErrorNumberProperty { get; set; }

        private const string ExceptionTypeName = "OracleException";
        private const string ErrorTypeName = "OracleError";
        private const string ExceptionErrorCollectionPropertyName = "Errors";
        private const string ErrorNumberPropertyName = "Number";
        #endregion

        #region ClearPool
        /// <summary>
        /// Determine if a given connection is an OracleConnection.
        /// </summary>
        /// <param name="connection">A connection.</param>
        /// <returns>true if it is an OracleConnection.</returns>
        private bool IsOracleConnection(IDbConnection connection)
        {
            return connection.GetType() == ConnectionType;
        }

        /// <summary>
        /// Calls OracleConnection.ClearPool() for original database connection split pool messing fix
        /// The unmanged provider has no implementation of ClearPool and will throw an exception if called.
        /// The managed provider has ClearPool implemented.
        /// </summary>
        /// <param name="connection">An Oracle connection.</param>
        /// <exception cref="ArgumentException">If the connection type is not OracleConnection.</exception>
        public void ClearPool(IDbConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            // This is an exact type match against the provider's OracleConnection; any other
            // connection type throws ArgumentException.
            if (!IsOracleConnection(connection))
            {
                throw new ArgumentException();
            }
            var args = new object[] { connection };
            // This static method does not throw OracleException (instead OperationNotSupportedException), 
            // so we don't need reflection to catch it.
            ClearPoolMethod.Invoke(null, args);
        }

        private Type ConnectionType { get; set; }
        private MethodInfo ClearPoolMethod { get; set; }

        private const string ConnectionTypeName = "OracleConnection";
        private const string ClearPoolMethodName = "ClearPool";
        #endregion

        #region SetOracleType
        /// <summary>
        /// Set OracleBinaryDouble to OracleParameter.OracleDbType when necessary.
        /// </summary>
        /// <param name="parameter">Database parameter.</param>
        public void SetOracleBinaryDoubleType(IDbDataParameter parameter)
        {
            SetOracleType(parameter, DbTypeBinaryDouble);
        }

        /// <summary>
        /// Set OracleBlob to OracleParameter.OracleDbType when necessary.
        /// </summary>
        /// <param name="parameter">Database parameter.</param>
        public void SetOracleBlobType(IDbDataParameter parameter)
        {
            SetOracleType(parameter, DbTypeBlob);
        }

        /// <summary>
        /// Set OracleDbType.
        /// </summary>
        /// <param name="parameter">Database parameter.</param>
        /// <param name="type">OracleDbType.</param>
        protected void SetOracleType(IDbDataParameter parameter, object type)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            if (!IsOracleParameter(parameter))
            {
                throw new ArgumentException();
            }
            // The value must be a member of this provider's own OracleDbType enum, which is why
            // each helper parses its values from its own DbTypeType.
            ParameterOracleDbTypeProperty.SetValue(parameter, type, null);
        }

        /// <summary>
        /// The provider's OracleDbType enumeration type.
        /// </summary>
        protected Type DbTypeType { get; set; }
        /// <summary>
        /// The provider's OracleParameter type.
        /// </summary>
        private Type DbParameterType { get; set; }
        /// <summary>
        /// The provider's OracleCommand type.
        /// </summary>
        private Type DbCommandType { get; set; }
        /// <summary>
        /// The OracleParameter.OracleDbType property.
        /// </summary>
        private PropertyInfo ParameterOracleDbTypeProperty { get; set; }
        /// <summary>
        /// The OracleCommand.InitialLONGFetchSize property.
        /// </summary>
        private PropertyInfo CommandInitialLongFetchSizeProperty { get; set; }
        /// <summary>
        /// The OracleDbType.BinaryDouble value.
        /// </summary>
        private object DbTypeBinaryDouble { get; set; }
        /// <summary>
        /// The OracleDbType.Blob value.
        /// </summary>
        private object DbTypeBlob { get; set; }

        /// <summary>
        /// Determine if a given parameter is an OracleParameter.
        /// </summary>
        /// <param name="parameter">A parameter.</param>
        /// <returns>true if it is an OracleParameter.</returns>
        private bool IsOracleParameter(IDbDataParameter parameter)
        {
            return parameter.GetType() == DbParameterType;
        }

        /// <summary>
        /// Determine if a given command is an OracleCommand.
        /// </summary>
        /// <param name="command">A command</param>
        /// <returns>true if it is an OracleCommand.</returns>
        private bool IsOracleCommand(IDbCommand command)
        {
            return command.GetType() == DbCommandType;
        }

        private const string OracleDbTypeTypeName = "OracleDbType";
        private const string OracleDbTypeBinaryDoubleValueName = "BinaryDouble";
        private const string OracleDbTypeBlobValueName = "Blob";
        private const string ParameterTypeName = "OracleParameter";
        private const string CommandTypeName = "OracleCommand";
        private const string ParameterOracleDbTypePropertyName = "OracleDbType";
        private const string CommandInitialLongFetchSizePropertyName = "InitialLONGFetchSize";
        #endregion

        /// <summary>
        /// Set InitialLONGFetchSize of OracleCommand
        /// </summary>
        /// <param name="command">Oracle DB command</param>
        /// <param name="fetchSize">DB fetch size.</param>
        public void SetInitialLongFetchSize(IDbCommand command, int fetchSize)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if (!IsOracleCommand(command))
            {
                throw new ArgumentException();
            }
            // InitialLONGFetchSize is set through reflection, as only the provider-specific
            // command type has it.
            CommandInitialLongFetchSizeProperty.SetValue(command, fetchSize);
        }
    }

    /// <summary>
    /// Provider of managed OracleReflectionHelper instances.
    /// </summary>
    internal static class OracleReflectionHelpers
    {
        private static ManagedOracleReflectionHelper s_ManagedHelper;
        private static UnmanagedOracleReflectionHelper s_UnmanagedHelper;

        /// <summary>
        /// Get an instance of ManagedOracleReflectionHelper.
        /// </summary>
        /// <returns>A ManagedOracleReflectionHelper instance.</returns>
        public static ManagedOracleReflectionHelper GetManagedHelper()
        {
            // The helper is created lazily without a lock, so concurrent first calls may each
            // build an instance; any of them can be returned.
            return s_ManagedHelper ?? (s_ManagedHelper = new ManagedOracleReflectionHelper());
        }

        /// <summary>
        /// Get an instance of UnmanagedOracleReflectionHelper.
        /// </summary>
        /// <returns>An UnmanagedOracleReflectionHelper instance.</returns>
        public static UnmanagedOracleReflectionHelper GetUnmanagedHelper()
        {
            return s_UnmanagedHelper ?? (s_UnmanagedHelper = new UnmanagedOracleReflectionHelper());
        }

        /// <summary>
        /// Get a helper instance corresponding to a given provider name.
        /// </summary>
        /// <param name="provider">A provider name.</param>
        /// <returns>A helper instance.</returns>
        public static OracleReflectionHelper GetHelper(String provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            // The matching is exact and case-sensitive on the two Oracle provider names; any other
            // name, including SQL Server, throws.
            switch (provider)
            {
                case "Oracle.DataAccess.Client":
                    return GetUnmanagedHelper();
                case "Oracle.ManagedDataAccess.Client":
                    return GetManagedHelper();
                default:
                    throw new ArgumentException();
            }
        }
    }

    /// <summary>
    /// Reflection helper for Oracle.ManagedDataAccess.Client.
    /// </summary>
    internal class ManagedOracleReflectionHelper : OracleReflectionHelper
    {
        /// <summary>
        /// Initialize properties.
        /// </summary>
        public ManagedOracleReflectionHelper()
            : base(AdoProviderNames.OracleManagedProviderName)
        {
            // NClob and NVarchar2 are parsed only for the managed provider, the only one whose
            // converter uses them.
            DbTypeNClob = Enum.Parse(DbTypeType, OracleDbTypeNClobValueName);
            DbTypeNVarchar2 = Enum.Parse(DbTypeType, OracleDbTypeNVarchar2ValueName);
        }

        /// <summary>
        /// Set OracleNClob to OracleParameter.OracleDbType when necessary.
        /// </summary>
        /// <param name="parameter">Database parameter.</param>
        public void SetOracleNClobType(IDbDataParameter parameter)
        {
            SetOracleType(parameter, DbTypeNClob);
        }

        /// <summary>
        /// Set OracleNVarchar2 to OracleParameter.OracleDbType when necessary.
        /// </summary>
        /// <param name="parameter">Database parameter.</param>
        public void SetOracleNVarchar2Type(IDbDataParameter parameter)
        {
            SetOracleType(parameter, DbTypeNVarchar2);
        }

        private object DbTypeNClob { get; set; }
        private object DbTypeNVarchar2 { get; set; }

        private const string OracleDbTypeNClobValueName = "NClob";
        private const string OracleDbTypeNVarchar2ValueName = "NVarchar2";
    }

    /// <summary>
    /// Reflection helper for Oracle.DataAccess.Client.
    /// </summary>
    internal class UnmanagedOracleReflectionHelper : OracleReflectionHelper
    {
        /// <summary>
        /// Initialize properties.
        /// </summary>
        public UnmanagedOracleReflectionHelper()
            : base(AdoProviderNames.OracleProviderName)
        {
            // Only Clob is parsed for the unmanaged provider, whose converter sets no type for
            // short strings.
            DbTypeClob = Enum.Parse(DbTypeType, OracleDbTypeClobValueName);
        }

        /// <summary>
        /// Set OracleClob to OracleParameter.OracleDbType when necessary.
        /// </summary>
        /// <param name="parameter">Database parameter.</param>
        public void SetOracleClobType(IDbDataParameter parameter)
        {
            SetOracleType(parameter, DbTypeClob);
        }

        private object DbTypeClob { get; set; }

        private const string OracleDbTypeClobValueName = "Clob";
    }
}
