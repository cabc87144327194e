using System;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// A type converter between application types and DB provider-specific types.
    /// </summary>
    internal interface ICommandTypeConverter
    {
        /// <summary>
        /// In-memory type on application side.
        /// </summary>
        Type ApplicationType { get; }

        /// <summary>
        /// Data base type on DB server side.
        /// </summary>
        Type CommandType { get; }

        /// <summary>
        /// DB provider-specific type for a given OLEDB type. (Usually non-conversion for managed providers)
        /// </summary>
        DbType DbType { get; }

        /// <summary>
        /// Convert application value to a corresponding database type.
        /// </summary>
        /// <param name="value">Application value.</param>
        /// <returns>Converted value to be passed to DB command.</returns>
        Object ConvertToDatabase(Object value);

        /// <summary>
        /// Convert database value to a corresponding application type.
        /// </summary>
        /// <param name="value">Database value.</param>
        /// <returns>Converted value to be passed to application code.</returns>
        Object ConvertFromDatabase(Object value);

        /// <summary>
        /// Set OLEDB DB provider-specific type to be passed to ADO code.
        /// </summary>
        /// <param name="parameter">Database parameter.</param>
        void SetProviderType(IDbDataParameter parameter);
    }

    /// <summary>
    /// Provide methods to create DB provider type converters dynamically.
    /// </summary>
    internal interface ICommandTypeConverterFactory
    {
        /// <summary>
        /// Create a new converter for a given application type.
        /// </summary>
        /// <param name="applicationType">Application type.</param>
        /// <returns>New converter for a given application.</returns>
        ICommandTypeConverter CreateConverter(Type applicationType);
    }
}
