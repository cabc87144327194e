using System;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// An OracleStringConverter, using Oracle.ManagedDataAccess.Client.
    /// </summary>
    internal class CommandTypeManagedOracleStringConverter : CommandTypeEmptyStringToNullConverter
    {
        /// <summary>
        /// Create a new converter.
        /// </summary>
        /// <param name="helper">An OracleReflectionHelper.</param>
        public CommandTypeManagedOracleStringConverter(
            ManagedOracleReflectionHelper helper)
        {
            if (helper == null)
            {
                throw new ArgumentNullException("helper");
            }
            ReflectionHelper = helper;
        }

        /// <summary>
        /// Set provider-specific type only when necessary.
        /// </summary>
        /// <param name="parameter">A data parameter</param>
        public override void SetProviderType(IDbDataParameter parameter)
        {
            var value = parameter.Value as string;
            if (value != null)
            {
                if (value.Length > 2000)
                {
                    // Strings longer than 2000 characters are bound as NClob. Shorter ones,
                    // including empty strings, are bound as NVarchar2; a null or non-string value
                    // keeps its type.
                    ReflectionHelper.SetOracleNClobType(parameter);
                }
                else
                {
                    ReflectionHelper.SetOracleNVarchar2Type(parameter);
                }
            }
        }

        /// <summary>
        /// The managed reflection helper to get/set OracleException/OracleParameter.
        /// </summary>
        private ManagedOracleReflectionHelper ReflectionHelper { get; set; }
    }
}
