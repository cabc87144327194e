/*
 * A DataAdapterException whose message is always ErrorMessages.OracleDataProviderNotInstalled, so
 * handlers catching DataAdapterException also receive it.
 */
using System;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data.Common
{
    public class OracleProviderNotInstalledException : DataAdapterException
    {
        public OracleProviderNotInstalledException()
            : base(ErrorMessages.OracleDataProviderNotInstalled)
        {

        }

        /// <summary>
        /// Keeps the underlying failure as InnerException while reusing the same fixed message.
        /// </summary>
        public OracleProviderNotInstalledException(Exception innerException)
            : base(ErrorMessages.OracleDataProviderNotInstalled, innerException)
        {

        }
    }
}
