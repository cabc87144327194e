/*
 * Chooses which Oracle ADO.NET provider to use, based on what is installed. The constructor
 * records whether the managed and unmanaged names appear in the given list. GetProviderToBeUsed
 * maps either Oracle name to the managed provider when it is present, otherwise to the unmanaged
 * one, otherwise it throws OracleProviderNotInstalledException.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server {
    internal class OracleAdoProviderFilter : IAdoProviderFilter {
        /// <summary>
        /// Names other than the two Oracle ones are skipped; a name listed twice just sets the same
        /// flag again.
        /// </summary>
        public OracleAdoProviderFilter(IEnumerable<string> installedProviders) {
            foreach (var installedProvider in installedProviders) {
                switch (installedProvider) {
                case Oracle.UnmanagedDataAccess:
                    this.UnmanagedInstalled = true;
                    break;
                case Oracle.ManagedDataAccess:
                    this.ManagedInstalled = true;
                    break;
                default:
                    continue;
                }
            }
        }
        /// <inheritdoc/>
        /// <exception cref="OracleProviderNotInstalledException">
        /// Neither managed nor unmanaged Oracle providers installed.
        /// </exception>
        /// <exception cref="ArgumentNullException"><paramref  name="provider"/> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentException">
        /// Unexpected provider.
        /// Managed Oracle provider: <see cref="Oracle.ManagedDataAccess"/>
        /// Unmanaged Oracle provider: <see cref="Oracle.UnmanagedDataAccess"/>
        /// </exception>
        public string GetProviderToBeUsed(string provider) {
            if (provider == null) {
                throw new ArgumentNullException("provider");
            }
            // The requested name only decides whether this filter handles the request; asking for
            // the unmanaged name with both providers installed still returns the managed one.
            switch (provider) {
            case Oracle.UnmanagedDataAccess:
            case Oracle.ManagedDataAccess:
                if (this.ManagedInstalled) {
                    return Oracle.ManagedDataAccess;
                }
                if (this.UnmanagedInstalled) {
                    return Oracle.UnmanagedDataAccess;
                }
                throw new OracleProviderNotInstalledException();
            default:
                // Any non-Oracle name, including an empty string, ends here with an
                // ArgumentException.
                throw new ArgumentException("The specified provider is not handled by this filter.");
            }
        }

        private bool ManagedInstalled { get; set; }
        private bool UnmanagedInstalled { get; set; }
    }
}
