/*
 * Stores Guid values in binary parameters. Outgoing Guids become their 16-byte array from
 * ToByteArray with DbType.Binary, and byte arrays read back are turned into Guids again. Null and
 * DBNull are swapped on each side.
 */
using System;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Converter for <see cref="Guid"/> type that converts Guids to/from its binary representation in IDbCommand.
    /// </summary>
    internal class CommandTypeGuidToBinaryConverter : CommandTypeConverter
    {
        #region constructors

        public CommandTypeGuidToBinaryConverter()
        {
        }

        #endregion

        #region CommandTypeConverter overrides

        public override Type ApplicationType
        {
            get { return typeof(Guid); }
        }

        public override Type CommandType
        {
            get { return typeof(byte[]); }
        }

        public override DbType DbType
        {
            get { return DbType.Binary; }
        }

        public override object ConvertToDatabase(object value)
        {
            if (value == null)
                return DBNull.Value;

            return ((Guid)value).ToByteArray();
        }

        public override object ConvertFromDatabase(object value)
        {
            if (value is DBNull)
                return null;

            // Guid's byte-array constructor uses the same byte order as ToByteArray, so values
            // round-trip; an array that is not 16 bytes long throws ArgumentException.
            return new Guid((byte[])value);
        }
        #endregion
    }
}
