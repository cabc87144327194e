/*
 * Double converter for Oracle. It keeps the base double converter's rejection of NaN and infinity,
 * and for every parameter it asks the provider helper to set the Oracle binary-double type.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Converter for <see cref="double"/> type.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
        Justification = "Converters are not disposable.")]
    internal class CommandTypeOracleDoubleConverter : CommandTypeDoubleConverter
    {
        #region constructors

        public CommandTypeOracleDoubleConverter(OracleProviderHelper helper)
        {
            // Without a helper no provider type could be set, so null is refused at construction.
            if (helper == null)
                throw new ArgumentNullException("helper");

            ProviderHelper = helper;
        }
        #endregion

        #region CommandTypeConverter overrides

        public override void SetProviderType(IDbDataParameter parameter)
        {
            // Applied whatever the parameter's value is, including null or DBNull.
            ProviderHelper.SetOracleBinaryDoubleType(parameter);
        }

        #endregion

        #region properties

        private OracleProviderHelper ProviderHelper { get; set; }

        #endregion
    }
}
