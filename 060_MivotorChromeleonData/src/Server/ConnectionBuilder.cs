/*
 * Collects the settings for one database connection and turns them into an IConnectionManager. The
 * constructor supplies defaults for any collaborator not given: an Oracle provider filter based on
 * the installed providers, a decrypting connection-string encryption obtained through the
 * factory's challenge, and a SQL Server filter chain. Create resolves the provider name through
 * the provider filter, decrypts the connection string if it is flagged as encrypted, and applies
 * the filters for the resolved provider. It then picks the manager type by that resolved name.
 * Callers set AdoProvider, ConnectionString and the two flags before calling Create.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Server {
    internal class ConnectionBuilder {
        /// <summary>
        /// Creates an instance of the object with the specified <see cref="IAdoProviderFilter"/>
        /// and <see cref="IConnectionStringEncryption"/> objects.
        /// </summary>
        public ConnectionBuilder(IAdoProviderFilter providerFilter = null,
            IConnectionStringEncryption encryption = null,
            IConnectionStringFilter connectionStringFilter = null) {
            // One OracleAdoProviderFilter serves both Oracle names, so either name resolves to
            // whichever Oracle provider is installed, with the managed one preferred.
            if (providerFilter == null) {
                // Reading InstalledProviders here makes the first builder created trigger the
                // one-time build of the cached provider set.
                var oracleAdoProviderFilter = new OracleAdoProviderFilter(InstalledAdoProviders.InstalledProviders);

                providerFilter = new CommonAdoProviderFilter(new[] {
                    new KeyValuePair<string, IAdoProviderFilter>(Oracle.ManagedDataAccess, oracleAdoProviderFilter),
                    new KeyValuePair<string, IAdoProviderFilter>(Oracle.UnmanagedDataAccess, oracleAdoProviderFilter)
                });
            }
            this.ProviderFilter = providerFilter;
            // The lambda answers with SHA-256 of the challenge plus its own assembly's token,
            // which equals the factory's expected value when this class and the factory share an
            // assembly; the caller-token check compares the same two tokens.
            if (encryption == null) {
                //
                // By creating an instance with an authorization function, we allow users of this class to decrypt
                // the keys and the sensitive information that is in the keys, which in turn may be used to extract
                // the connecting strings just using this API (not desirable as a practice!). The process by which
                // one can extract the connection strings is published [Refer to the RSA encryption scheme]. Still,
                // a user does not fetch the symmetric keys as we go through a Request-Response process. For these
                // reasons, the authorization function should be given to the key extractor and not to us.
                // 
                //  
                encryption = ConnectionStringEncryptionFactory.CreateInstance(challenge => {
                    //
                    // Acquire final key by hashing the challenge and the public token of an especial key of an
                    // especial assembly
                    // 
                    //  
                    return SHA256.Create().ComputeHash(challenge.Concat(Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken()).ToArray());
                });
            }
            this.Encryption = encryption;

            // Both filters are registered under SqlServer.Full in this order, so pooling is set
            // before the local filter runs.
            if (connectionStringFilter == null) {
                //
                // Pooling is not on by default but in Torrerix we want pooling to be on.
                //
                //  
                var sqlServerEnablePooling = new SqlServerEnablePoolingConnectionStringFilter();

                //
                // This filter is only applied when:
                //     a. This is a local connection
                //     b. Is an SQL Server ADO Provider
                // 
                // Using the filter we set the hostname to the SQL Server connection as localhost
                //
                var sqlServerLocal = new SqlServerLocalConnectionStringFilter();

                // Two entries share one key; CommonConnectionStringFilter appends the second to
                // the same list instead of replacing the first.
                var subFilters = new List<KeyValuePair<string, IConnectionStringFilter>> {
                    new KeyValuePair<string, IConnectionStringFilter>(SqlServer.Full, sqlServerEnablePooling),
                    new KeyValuePair<string, IConnectionStringFilter>(SqlServer.Full, sqlServerLocal)
                };
                connectionStringFilter = new CommonConnectionStringFilter(subFilters);
            }
            this.ConnectionStringFilter = connectionStringFilter;

            //
            // Set the properties to known states
            //
            this.AdoProvider = "";
            // Empty strings pass the setters' null checks, but calling Create while
            // ConnectionString is still empty fails in Decrypt with
            // StringArgumentNullOrEmptyException.
            this.ConnectionString = "";
            this.Tag = "";
        }

        #region Properties

        /// <summary>
        /// Gets or sets the ADO.NET provider invariant name.
        /// </summary>
        /// <exception cref="ArgumentNullException">The specified value is <see langword="null" />.</exception>
        public string AdoProvider {
            get { return this.m_AdoProvider; }
            // Only null is rejected here; an empty value is accepted and is checked later, when
            // Create runs.
            set {
                if (value == null) {
                    throw new ArgumentNullException("AdoProvider");
                }
                this.m_AdoProvider = value;
            }
        }

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        /// <exception cref="ArgumentNullException">The specified value is <see langword="null" />.</exception>
        public string ConnectionString {
            get { return this.m_ConnectionString; }
            set {
                if (value == null) {
                    throw new ArgumentNullException("ConnectionString");
                }
                this.m_ConnectionString = value;
            }
        }

        /// <summary>
        /// Indicates whether the <see cref="ConnectionString">connection string</see>
        /// is encrypted.
        /// </summary>
        public bool ConnectionStringIsEncrypted { get; set; }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <exception cref="ArgumentNullException">The specified value is <see langword="null" />.</exception>
        public string Tag {
            get { return this.m_Tag; }
            set {
                if (value == null) {
                    throw new ArgumentNullException("Tag");
                }
                this.m_Tag = value;
            }
        }

        /// <summary>
        /// <see langword="true"/> if are we trying to connect to a local SQL Server database.
        /// </summary>
        public bool LocalMsSqlServerConnection { get; set; }

        #endregion


        #region Methods

        /// <summary>
        /// Creates an <see cref="IConnectionManager"/> with preset properties set through this object.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// The specified ADO.NET provider <see cref="AdoProvider">name</see> is not supported.
        /// </exception>
        public IConnectionManager Create() {
            // The name is resolved first so that filtering and the switch use the resolved name;
            // for example, a requested unmanaged Oracle name becomes the managed one when that is
            // installed.
            var adoProvider = this.ProviderFilter.GetProviderToBeUsed(this.AdoProvider);

            // Decryption comes before filtering, so the filters always receive the plain
            // connection string and never the Base64 blob.
            var connectionString = this.Encryption.Decrypt(this.ConnectionStringIsEncrypted, this.ConnectionString);
            // LocalMsSqlServerConnection is passed to every filter for the provider as
            // localConnection.
            connectionString = this.ConnectionStringFilter.Apply(adoProvider, connectionString, this.LocalMsSqlServerConnection);

            // Any resolved name other than these three throws NotSupportedException, with the name
            // placed in the message.
            switch (adoProvider) {
            case SqlServer.Full:
                return new SqlServerConnectionManager(connectionString, this.Tag);
            case Oracle.ManagedDataAccess:
            case Oracle.UnmanagedDataAccess:
                return new OracleConnectionManager(adoProvider, connectionString, this.Tag);
            default:
                throw new NotSupportedException(string.Format(ErrorMessages.ConnectionManager_AdoProvider_not_supported, adoProvider));
            }
        }

        #endregion


        #region Internal Properties

        /// <summary>
        /// Gets the <see cref="IAdoProviderFilter"/> object to be used.
        /// </summary>
        private IAdoProviderFilter ProviderFilter { get; set; }

        /// <summary>
        /// Gets the <see cref="IConnectionStringEncryption"/> object to be used.
        /// </summary>
        private IConnectionStringEncryption Encryption { get; set; }

        /// <summary>
        ///  Gets the <see cref="IConnectionStringFilter"/> object to be used.
        /// </summary>
        private IConnectionStringFilter ConnectionStringFilter { get; set; }
        #endregion

        /// <summary>
        /// None of these fields is ever null: the constructor sets them to empty strings and the
        /// setters reject null.
        /// </summary>
        private string m_AdoProvider;
        private string m_ConnectionString;
        private string m_Tag;
    }
}
