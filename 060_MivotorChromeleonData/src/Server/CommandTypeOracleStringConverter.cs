/*
 * String converter for Oracle that keeps the base's mapping of empty strings to DBNull. It picks
 * the provider type from the length of the string already on the parameter: CLOB above 2000
 * characters, VARCHAR2 otherwise.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.Server
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", 
        Justification = "Converters are not disposable.")]
    internal class CommandTypeOracleStringConverter : CommandTypeEmptyStringToNullConverter
    {
        private const int MaxVarChar2Size = 2000;

        #region constructors

        public CommandTypeOracleStringConverter(OracleProviderHelper helper)
        {
            if (helper == null)
                throw new ArgumentNullException("helper");

            ProviderHelper = helper;
        }

        #endregion

        #region CommandTypeEmptyStringToNullConverter overrides

        public override void SetProviderType(IDbDataParameter parameter)
        {
            var value = parameter.Value as String;
            // DBNull, which the base produces for null and empty strings, is not a String, so such
            // parameters get no provider type set here.
            if (value != null)
            {
                // Length counts UTF-16 characters: 2000 stays VARCHAR2, and 2001 becomes CLOB.
                if (value.Length > MaxVarChar2Size)
                    ProviderHelper.SetOracleClobType(parameter);
                else
                    ProviderHelper.SetOracleVarchar2Type(parameter);
            }
        }

        #endregion

        #region properties

        private OracleProviderHelper ProviderHelper { get; set; }

        #endregion
    }
}
