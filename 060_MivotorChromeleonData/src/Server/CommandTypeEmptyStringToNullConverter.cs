/*
 * Maps string values to DbType.String parameters, sending both null and empty strings as DBNull.
 * DBNull read back becomes an empty string, so a stored null comes back as "" rather than null.
 */
using System;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Converter for <see cref="string"/> type that converts empty ("") strings to null.
    /// </summary>
    internal class CommandTypeEmptyStringToNullConverter : CommandTypeConverter
    {
        #region constructors
        public CommandTypeEmptyStringToNullConverter()
        {
        }
        #endregion

        #region CommandTypeConverter overrides

        public override Type ApplicationType
        {
            get { return typeof(string); }
        }

        public override Type CommandType
        {
            get { return typeof(string); }
        }

        public override DbType DbType
        {
            get { return DbType.String; }
        }

        public override object ConvertToDatabase(object value)
        {
            // The cast accepts only strings or null; any other type throws InvalidCastException.
            string str = (string)value;
            if (string.IsNullOrEmpty(str))
                return DBNull.Value;

            // Whitespace-only strings are not empty and are sent as they are.
            return str;
        }

        public override object ConvertFromDatabase(object value)
        {
            if (value is DBNull)
                return string.Empty;

            return value;
        }
        #endregion
    }
}
