// Lets the data vault run on PostgreSQL in place of SQL Server or Oracle: string parameters bound
// as citext.
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Converter for <see cref="string"/> type on PostgreSQL.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
        Justification = "Converters are not disposable.")]
    internal class CommandTypePostgreSqlStringConverter : CommandTypeEqualTypesConverter
    {
        #region constructors

        public CommandTypePostgreSqlStringConverter(PostgreSqlProviderHelper helper)
            : base(typeof(string))
        {
            if (helper == null)
                throw new ArgumentNullException("helper");

            ProviderHelper = helper;
        }

        #endregion

        #region CommandTypeConverter overrides

        /// <summary>
        /// Every string parameter is bound as citext, so comparisons with the vault's citext
        /// columns ignore case as SQL Server's do.
        /// </summary>
        public override void SetProviderType(IDbDataParameter parameter)
        {
            ProviderHelper.SetCitextType(parameter);
        }

        #endregion

        #region properties

        private PostgreSqlProviderHelper ProviderHelper { get; set; }

        #endregion
    }
}
