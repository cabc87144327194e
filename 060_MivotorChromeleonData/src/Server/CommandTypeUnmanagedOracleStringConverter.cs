using System;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// An OracleStringConverter, using Oracle.DataAccess.Client.
    /// </summary>
    internal class CommandTypeUnmanagedOracleStringConverter : CommandTypeEmptyStringToNullConverter
    {
        /// <summary>
        /// Create a new converter.
        /// </summary>
        /// <param name="helper">An OracleReflectionHelper.</param>
        public CommandTypeUnmanagedOracleStringConverter(
            UnmanagedOracleReflectionHelper helper)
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
            // Only strings longer than 2000 characters get a provider type here (Clob); all other
            // values keep the default chosen by the provider.
            if (value != null && value.Length > 2000)
            {
                ReflectionHelper.SetOracleClobType(parameter);
            }
        }

        /// <summary>
        /// The unmanaged reflection helper.
        /// </summary>
        private UnmanagedOracleReflectionHelper ReflectionHelper { get; set; }
    }
}
