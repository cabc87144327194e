/*
 * A ConnectionManager for the two Oracle provider names. The constructor validates the name before
 * the base constructor runs and keeps it for AdoProvider. Clearing the pool goes through the
 * Oracle reflection helper chosen by that name and is applied to the manager's Connection.
 */
using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server {
    internal class OracleConnectionManager : ConnectionManager {
        public OracleConnectionManager(string adoProvider, string connectionString, string tag) 
            : base(CheckProvider(adoProvider), connectionString, tag) {
            this.m_AdoProvider = adoProvider;
        }

        public override string AdoProvider { get { return this.m_AdoProvider; } }

        protected override void ClearPoolImplementation() {
            // Get an Oracle reflection helper
            var helper = OracleReflectionHelpers.GetHelper(this.AdoProvider);

            // Dynamically execute the ClearPool method
            helper.ClearPool(this.Connection);
        }

        /// <summary>
        /// This is static so that it can run inside the base-constructor argument list; an invalid
        /// name throws before the base constructor runs, and a valid one is returned unchanged for
        /// that list.
        /// </summary>
        private static string CheckProvider(string adoProvider) {
            if (string.IsNullOrEmpty(adoProvider)) {
                throw new Exceptions.StringArgumentNullOrEmptyException("adoProvider");
            }
            if (adoProvider != Oracle.UnmanagedDataAccess && adoProvider != Oracle.ManagedDataAccess) {
                throw new NotSupportedException(string.Format(ErrorMessages.ConnectionManager_AdoProvider_not_supported, adoProvider));
            }
            return adoProvider;
        }

        private readonly string m_AdoProvider;
    }
}
