/*
 * Byte-array converter for Oracle that passes values through like the equal-types base. When the
 * parameter already holds more than 2000 bytes, it has the provider helper mark the parameter as a
 * BLOB.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Converter for <see cref="byte"/>[] type that sets the BLOB type when the byte array
    /// exceeds RAW capacity.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
        Justification = "Converters are not disposable.")]
    internal class CommandTypeOracleBlobConverter : CommandTypeEqualTypesConverter
    {
        private const int MaxRawSize = 2000;

        public CommandTypeOracleBlobConverter(OracleProviderHelper helper)
            : base(typeof(byte[]))
        {
            if (helper == null)
                throw new ArgumentNullException("helper");

            ProviderHelper = helper;
        }

        public override void SetProviderType(IDbDataParameter parameter)
        {
            var value = parameter.Value as byte[];
            // Null, DBNull and arrays of at most 2000 bytes leave the provider type untouched; for
            // example, 2000 bytes keep it and 2001 bytes switch to BLOB.
            if (value != null && value.Length > MaxRawSize)
                ProviderHelper.SetOracleBlobType(parameter);
        }

        private OracleProviderHelper ProviderHelper { get; set; }
    }
}
