/*
 * Builds and holds everything needed to work with one open connection: the database attributes, a
 * SQL syntax helper, the schema read from the database, type information derived from attributes
 * and schema, and the command type converters built on top of them. All of it is built in a fixed
 * order when the object is created. Later, only the schema can be refreshed, either on demand or
 * once it is at least five minutes old. A failed build clears the fields, closes the connection
 * and clears its pool before rethrowing.
 */
using System;
using System.Diagnostics;
using Mivotor.Chromeleon.Data.Common;
using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The class is used to retrieve attributes (like schema tables and type mappings)
    /// required to work with the specified connection and provider.
    /// </summary>
    internal class ConnectionMetadata
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(ConnectionMetadata)));
        private static readonly TimeSpan s_SchemaUpdateInterval = TimeSpan.FromMinutes(5);

        private DatabaseTypeInformation m_TypeInformation;
        private DatabaseAttributes m_DatabaseAttributes;
        private SqlSyntaxHelper m_SyntaxHelper;
        private Schema m_PresentDatabaseSchema;
        private CommandTypeConverters m_CommandTypeConverters;

        #region constructors

        public ConnectionMetadata(ConnectionManager connectionManager)
        {
            if (connectionManager == null)
                throw new ArgumentNullException("connectionManager");

            Initialize(connectionManager);
        }

        #endregion

        #region properties

        public DatabaseTypeInformation TypeInformation
        {
            get { return m_TypeInformation; }
        }

        public Schema PresentDatabaseSchema
        {
            get { return m_PresentDatabaseSchema; }
        }

        public CommandTypeConverters CommandTypeConverters
        {
            get { return m_CommandTypeConverters; }
        }

        public DatabaseAttributes DatabaseAttributes
        {
            get { return m_DatabaseAttributes; }
        }

        public SqlSyntaxHelper SyntaxHelper
        {
            get { return m_SyntaxHelper; }
        }

        #endregion

        #region public

        public void ReloadSchema(ConnectionManager connectionManager)
        {
            if (!connectionManager.IsConnected)
                throw new InvalidOperationException(ErrorMessages.CannotReadMetadataConnectionNotOpen);

            DatabaseSchemaReader reader = DatabaseSchemaReader.CreateSchemaReader(connectionManager,
                DatabaseAttributes.SupportedTypeMappings);
            // Only the schema and its timestamp are replaced; type information and converters keep
            // what Initialize built from the earlier schema.
            m_PresentDatabaseSchema = reader.ReadPresentSchema();
            LastSchemaUpdate = DateTime.UtcNow;
        }

        public bool ReloadOutdatedSchema(ConnectionManager connectionManager)
        {
            // Four minutes after the last read, this returns false without touching the database.
            // At five minutes or more, the schema is reread and true is returned.
            TimeSpan timeSinceLastSchemaUpdate = DateTime.UtcNow - LastSchemaUpdate;

            if (timeSinceLastSchemaUpdate >= s_SchemaUpdateInterval)
            {
                ReloadSchema(connectionManager);
                return true;
            }

            return false;
        }

        #endregion

        #region private

        private void Initialize(ConnectionManager connectionManager)
        {
            if (!connectionManager.IsConnected)
                throw new InvalidOperationException(ErrorMessages.CannotReadMetadataConnectionNotOpen);

            try
            {
                // Attributes come first because the syntax helper, the schema reader's type
                // mappings and the later objects all depend on them.
                m_DatabaseAttributes = DatabaseAttributes.CreateAttributes(connectionManager);
                m_SyntaxHelper = new SqlSyntaxHelper(connectionManager, m_DatabaseAttributes);

                DatabaseSchemaReader reader = DatabaseSchemaReader.CreateSchemaReader(connectionManager,
                    DatabaseAttributes.SupportedTypeMappings);
                m_PresentDatabaseSchema = reader.ReadPresentSchema();
                LastSchemaUpdate = DateTime.UtcNow;

                // This needs both the attributes and the freshly read schema, and the converters
                // in turn need this type information, so these two lines must stay after the
                // schema read.
                m_TypeInformation = new DatabaseTypeInformation(DatabaseAttributes, PresentDatabaseSchema);
                m_CommandTypeConverters = new CommandTypeConverters(connectionManager, TypeInformation, DatabaseAttributes);
            }
            catch (Exception)
            {
                m_DatabaseAttributes = null;
                m_PresentDatabaseSchema = null;
                m_TypeInformation = null;
                m_CommandTypeConverters = null;

                // local attribute initialization may raise errors because of changes in system parameters.
                // close connection to clear the problem
                try
                {
                    // Errors from closing or clearing the pool are only logged, so the original
                    // exception, not a cleanup failure, is what reaches the caller.
                    connectionManager.Close();
                    connectionManager.ClearPool();
                }
                catch (Exception e)
                {
                    Log.ErrorFormat("[{0}] ConnectionMetadata\r\n{1}",
                        connectionManager.ConnectionId, e.ExtendedMessage(Environment.StackTrace));
                }

                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }

        private DateTime LastSchemaUpdate { get; set; }
        #endregion

        private static ILog Log
        {
            get { return s_Log; }
        }
    }
}
