/*
 * Turns connection strings into database connections, decrypting them first when asked, and
 * encrypts plain connection strings with a fixed key chosen by encryption kind. All decryption
 * goes through one static decryptor that the static constructor builds before any method can run.
 * The standard-connection check decrypts if needed, then parses the text as a SQL Server
 * connection string. It accepts the string only when it names an instance on one of the given host
 * names, does not use integrated security, names a database and logs in with one of two fixed user
 * ids.
 */
using System.Data.Common;
using System.Linq;
using System.Security;
using System.Data.SqlClient;
using Mivotor.Chromeleon.Data.Server;

using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data.Common
{
    public class ConnectionStringManager
    {
        /// <summary>
        /// Built once by the static constructor and shared by every call that decrypts, both in
        /// CreateConnection and in the standard-connection check.
        /// </summary>
        private static ConnectionStringDecryptor s_Decryptor;
        private const string ConnectionStringFormat = "[{0}] ConnectionManager AdoProvider=\"{1}\" ConnectionString=\"{2}\"";
        private const long ConnectStringHeaderKey = 7244019458077122842;
        private static readonly byte[] s_ConnectStringEncryptionInitVector = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// Copies the key and IV text into SecureStrings one character at a time and hands both to
        /// the decryptor.
        /// </summary>
        static ConnectionStringManager()
        {
            #region Clear text connectionstring encryption
            SecureString keyBuffer = new SecureString();
            foreach( char c in "q3r25suzrF@!w" )
                keyBuffer.AppendChar( c );

            SecureString initVectorBuffer = new SecureString();
            foreach( char c in "+hdf'85466/*DD5+" )
                initVectorBuffer.AppendChar( c );

            // After MakeReadOnly any further change to either buffer throws, so the decryptor
            // receives contents that can no longer change.
            keyBuffer.MakeReadOnly();
            initVectorBuffer.MakeReadOnly();
            s_Decryptor = new ConnectionStringDecryptor( keyBuffer, initVectorBuffer );
            #endregion
        }

        /// <summary>
        /// Checks both arguments, decrypts only when encrypted is true, then passes the plain
        /// string and the useLocalConnection flag to the provider helper, which builds the
        /// connection.
        /// </summary>
        public static DbConnection CreateConnection( IAdoProviderHelper providerHelper, string connectionString, bool encrypted, bool useLocalConnection )
        {
            if( providerHelper == null )
                throw new System.ArgumentNullException( FunctionalStrings.Provider );

            if( string.IsNullOrEmpty( connectionString ) )
                throw new StringArgumentNullOrEmptyException( "connectionString" );

            // if necessary, decrypt the connection string:
            connectionString = encrypted ? s_Decryptor.GetConnectionString( connectionString ) : connectionString;

            // get a connection from the connection string
            return providerHelper.CreateNewConnection( connectionString, useLocalConnection );
        }

        public static bool IsStandardDataVaultConnectionString( string connectionString, bool encrypted )
        {
            // The host names come from the local machine, so this overload needs the local SQL
            // Server host lookup to work.
            string[] machineNames = MachineNameHelper.GetLocalSqlServerHostNames();
            return IsStandardDataVaultConnectionStringImpl( connectionString, encrypted, machineNames );
        }

        /// <remarks>
        /// Intended for use by the installer (no access to localhost).  Requires the machine name to be passed in.
        /// </remarks>
        public static bool IsStandardDataVaultConnectionString( string connectionString, bool encrypted, string machineName )
        {
            // A null machineName becomes a one-element array holding null; string.Equals never
            // matches it against a non-empty server, so the result is then false.
            return IsStandardDataVaultConnectionStringImpl( connectionString, encrypted, new string[] { machineName } );
        }
        
        /// <summary>
        /// None returns the input unchanged, even an empty string; each other known kind picks its
        /// own fixed key; any other value throws an ArgumentException without a message.
        /// </summary>
        public static string EncryptConnectionString( string connectionString, Data.ConnectionStringEncryption encryption )
        {
            if( connectionString == null )
                throw new System.ArgumentNullException( FunctionalStrings.ConnectionString );

            // if explicitly not encrypted, return as is:
            if( encryption == Data.ConnectionStringEncryption.None )
                return connectionString;

            // set up key and IV and create a new StringEncryptor:
            byte[] key;
            switch( encryption )
            {
                case Data.ConnectionStringEncryption.DataVault:
                    key = System.Convert.FromBase64String( "GmgZY/qUPNn27KHbBsW4+CPDuKxlBLI5ZBSPbdYwUBc=" );
                    break;
                case Data.ConnectionStringEncryption.BromideBase:
                    key = System.Convert.FromBase64String( "8rj+uJd5J0qEd795aZeIlEObfvFa21Bu2UOAFmvZoms=" );
                    break;
                default:
                    throw new System.ArgumentException();
            }

            // The encryption kind, its key, the shared static IV and 256 are all passed to the
            // encryptor, so a given kind always pairs with the same key.
            StringEncryptor stringEncryptor = new StringEncryptor( encryption, key, s_ConnectStringEncryptionInitVector, 256 );

            // encrypt and return string:
            return stringEncryptor.EncryptString( connectionString );
        }

        private static bool IsStandardDataVaultConnectionStringImpl(
            string connectionString, bool encrypted, string[] machineNames )
        {
            if( connectionString == null )
                throw new System.ArgumentNullException( FunctionalStrings.ConnectionString );

            if( machineNames == null )
                throw new System.ArgumentNullException( "machineNames" );

            // Decryption happens before parsing because the builder below only understands plain
            // connection-string syntax.
            if( encrypted )
                connectionString = s_Decryptor.GetConnectionString( connectionString );

            // Malformed text makes the builder constructor throw an ArgumentException rather than
            // this method returning false.
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder( connectionString );

            string dataSource = connectionStringBuilder.DataSource;
            // Example: a data source of HOST\SQLEXPRESS splits into ["HOST", "SQLEXPRESS"], so
            // server is "HOST"; a bare "HOST" gives one element and the method returns false.
            string[] buffer = dataSource.Split( new char[] { '\\' } );

            if( buffer.Length > 1 )
            {
                string server = buffer[0];

                // the server connected to should be a locally hosted SQLServer
                if( !string.IsNullOrEmpty( server ) &&
                    machineNames.Any( name => string.Equals( name, server, System.StringComparison.OrdinalIgnoreCase ) ) &&
                    !connectionStringBuilder.IntegratedSecurity )
                {
                    // The database must have a name (empty database not allowed)
                    string database = connectionStringBuilder.InitialCatalog;
                    // The user id must match the default user id for accessing the database:
                    string userId = connectionStringBuilder.UserID;

                    if( !string.IsNullOrEmpty( database ) )
                    {
                        // The read-write id is the fixed prefix followed by the database name, so
                        // database "Vault1" expects the prefix plus "Vault1". The read-only id is
                        // the same for every database. Both comparisons ignore case.
                        string defaultClientReadWriteUserId = @"NT SERVICE\UserManager" + database;
                        string defaultClientReadOnlyUserId = @"NT SERVICE\UserManagerRO";

                        if( string.Equals( userId, defaultClientReadWriteUserId, System.StringComparison.OrdinalIgnoreCase ) ||
                            string.Equals( userId, defaultClientReadOnlyUserId, System.StringComparison.OrdinalIgnoreCase ) )
                        {
                            return true;
                        }
                    }
                }
            }

            // Reached whenever any single condition above fails.
            return false;
        }

    }
}
