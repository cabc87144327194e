using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Configuration.AuditTrail;
using Mivotor.Chromeleon.Data.Exceptions;
using log4net;

namespace Mivotor.Chromeleon.Data.DataVaultManagementClient
{
	/// <summary>
	/// Client for the setup data vault management interface.
	/// </summary>
	public class SetupDataVaultManagementClient : ISetupDataVaultManagementClient
	{
		#region  Object Model

		private readonly IDataVaultAdminAuditTrailWriter m_AuditTrailWriter;

		/// <summary>
		/// Construct a data vault management client for use in setup applications.
		/// </summary>
		public SetupDataVaultManagementClient(IDataVaultAdminAuditTrailWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			m_AuditTrailWriter = writer;
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// This method checks all available data vaults on the local machine
		/// and upgrades the schema of each local Chromeleon 7 data vault that is outdated.
		/// </summary>
		/// <remarks>
		/// This method assumes that no Chromeleon server is running.
		/// The caller should have acquired the item cache lock and stopped all servers before
		/// calling this method.
		/// </remarks>
		public void UpgradeSchemas(ILog logger, Action<string, IDataSource> dataSourceInfoLogger)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}
            if(dataSourceInfoLogger == null)
            {
                throw new ArgumentNullException("dataSourceInfoLogger");
            }

            // Throws unless the item cache exists and is in setup mode, so nothing below runs
            // against a live cache.
            CheckItemCache();

			// get all data vaults
			var host = ItemCache.GetHost("localhost");
			if (host == null)
			{
				logger.WarnFormat("{0}: Could not retrieve local data sources on {1}", MethodBase.GetCurrentMethod().Name, "localhost");
				return;
			}

			var dataSourceInfo = string.Empty;
			// Null entries are skipped here only; the other methods in this class iterate without
			// this filter.
			foreach (var dataVault in host.DataSources.Where<IDataSource>(value => value != null))
			{
				// ignore data vaults which are not Chromeleon 7 databases, as we 
				// do not have schemas for those
				if (dataVault.Type != DataSourceType.Chromeleon7)
				{
					logger.InfoFormat("{0}: {1} of type {2} is not a Chromeleon 7 database. Nothing to do", MethodBase.GetCurrentMethod().Name, dataVault.Name, dataVault.Type);
					continue;
				}

                dataSourceInfoLogger(
                    string.Format(CultureInfo.InvariantCulture, "{0}: {1}", MethodBase.GetCurrentMethod().Name, "Checking local data vault schema versions"),
                    dataVault);

                if (dataVault.IsMultiUserVault)
                {
                    // ignore multi-user data vaults, for them schema upgrade is not done
                    // when mounting
                    logger.InfoFormat("{0}: Database is a multi-user data vault. Nothing to do", MethodBase.GetCurrentMethod().Name);
                    continue;
                }

                // check whether vault obsolete, if not we don't need to do anything
                if( dataVault.PresentSchemaVersion >= dataVault.RecentSchemaVersion )
                {
                    logger.InfoFormat("{0}: No update required. Nothing to do", MethodBase.GetCurrentMethod().Name);
                    continue;
                }

                // vaults mounted with a schema name -> nothing to do
                var connParams = dataVault.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
                // A vault mounted under an explicit schema name is only reported with a warning
                // and is never upgraded.
                if (connParams != null && !string.IsNullOrEmpty(connParams.SchemaName))
                {
                    logger.WarnFormat("{0}: Mounted with a non empty schema name. Nothing to do", MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    logger.InfoFormat("{0}: Updating local data vault schema", MethodBase.GetCurrentMethod().Name);
                    try
                    {
                        // update schema for local data vaults
                        UpgradeSchema(dataVault);
                        dataSourceInfoLogger(
                            string.Format(CultureInfo.InvariantCulture, "{0}: {1}", MethodBase.GetCurrentMethod().Name, "Updated local data vault schema"),
                            dataVault);
                    }
                    catch (AuditTrailException ex)
                    {
                        logger.Error(
                            MethodBase.GetCurrentMethod().Name + @": " + dataVault.Name, ex);
                    }
                    catch (DataException ex)
                    {
                        logger.Fatal(
                            MethodBase.GetCurrentMethod().Name + @": " + dataVault.Name, ex);

                        dataSourceInfo = BuildDataVaultException(ex, dataVault.Name, dataSourceInfo);
                    }
                }
			}

            // All collected failures are raised together as one exception, only after every vault
            // has been visited.
            if (!string.IsNullOrWhiteSpace(dataSourceInfo))
            {
                throw new ApplicationException(dataSourceInfo);
            }
        }

		/// <summary>
		/// This method checks all available data vaults on the local machine
		/// and creates the controller vault if not existing.
		/// </summary>
		/// <remarks>
		/// This method assumes that no Chromeleon server is running.
		/// The caller should have acquired the item cache lock and stopped all servers before
		/// calling this method.
		/// </remarks>
		public void CreateXVault(ILog logger, Action<string, IDataSource> dataSourceInfoLogger)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}
            if(dataSourceInfoLogger == null)
            {
                throw new ArgumentNullException("dataSourceInfoLogger");
            }

            CheckItemCache();

			logger.InfoFormat("{0}: Detecting controller vault={1}", MethodBase.GetCurrentMethod().Name, "XVault");

			var host = ItemCache.GetHost("localhost");
			if (host == null)
			{
				logger.WarnFormat("{0}: Could not retrieve item chache on {1}", MethodBase.GetCurrentMethod().Name, "localhost");
				return;
			}

			// XVault exists, nothing to do
			foreach (var dataVault in host.DataSources)
			{
				if (dataVault.IsControllerVault)
				{
					dataSourceInfoLogger(MethodBase.GetCurrentMethod().Name + ": Detected controller vault. Aborting",
						              dataVault);
					return;
				}
			}

			// XVault not exists, create it
			logger.InfoFormat("{0}: Controller vault {1} not detected. Creating new one", MethodBase.GetCurrentMethod().Name, "XVault");

			var xVault = DataSourceMaintenance.CreateXVault();
			// Unlike the default vault, an audit failure here is not caught and propagates after
			// the vault already exists.
			m_AuditTrailWriter.WriteCreateStandardDataVaultRecord(null, xVault.Name, xVault.CreateAuditTrailInfo());

			dataSourceInfoLogger(MethodBase.GetCurrentMethod().Name + ": Created controller vault",
						      xVault);
		}

		/// <summary>
		/// This method checks whether the default local data vault 'ChromeleonLocal' exists,
		/// and creates it if not existing.
		/// </summary>
		/// <remarks>
		/// This method assumes that no Chromeleon server is running.
		/// The caller should have acquired the item cache lock and stopped all servers before
		/// calling this method.
		/// </remarks>
		public void CreateDefaultDataVault(ILog logger, Action<string, IDataSource> dataSourceInfoLogger)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}
            if (dataSourceInfoLogger == null)
            {
                throw new ArgumentNullException("dataSourceInfoLogger");
            }

            CheckItemCache();

			logger.InfoFormat(
				"{0}: Detecting ChromeleonLocal data vault={1}", MethodBase.GetCurrentMethod().Name, "ChromeleonLocal");

			// get all data vaults
			var host = ItemCache.GetHost("localhost");
			if (host == null)
			{
				logger.WarnFormat("{0}: Could not retrieve item chache on {1}", MethodBase.GetCurrentMethod().Name, "localhost");
				return;
			}

			// the standard data vault exists, nothing to do
			IDataSource standardDataVault;
			if (host.DataSources.TryGetValue("ChromeleonLocal", out standardDataVault))
			{
                dataSourceInfoLogger(MethodBase.GetCurrentMethod().Name + ": ChromeleonLocal data vault detected. Aborting",
                    standardDataVault);

				// set shared
				DataSourceMaintenance.EnableNetworkAccessToLocalStandardSqlServer();
				return;
			}

			// standard data does not exist, create it
			logger.InfoFormat(
				"{0}: ChromeleonLocal data vault not detected. Creating new one", MethodBase.GetCurrentMethod().Name);

			var parameters = DataVaultCreationParameters.DefaultForChromeleon7StandardDataVault();
			try
			{
				standardDataVault = DataSourceMaintenance.CreateAndShareStandardDataSource(parameters);
				m_AuditTrailWriter.WriteCreateStandardDataVaultRecord(null, parameters.DataVaultName, standardDataVault.CreateAuditTrailInfo());
			}
			catch (AuditTrailException ex)
			{
				logger.Error(MethodBase.GetCurrentMethod().Name, ex);
				// don't fail here - data vault creation was successful
			}

            // The vault is read back from the host by name, so this throws if creation did not
            // register it there.
            dataSourceInfoLogger(MethodBase.GetCurrentMethod().Name + ": ChromeleonLocal data vault created",
                host.DataSources["ChromeleonLocal"]);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Throws if the update fails; the audit record is written only after a successful update
		/// that changed the version.
		/// </summary>
		private void UpgradeSchema(IDataSource dataVault)
		{
			var schemaVersionBeforeUpdate = dataVault.PresentSchemaVersion;

			// update the schema - this will throw if it fails
			DataSourceMaintenance.UpdateSchema(dataVault);

			var schemaVersionAfterUpdate = dataVault.PresentSchemaVersion;

            // log only if the schema version has changed
		    if (schemaVersionAfterUpdate != schemaVersionBeforeUpdate)
		    {
                m_AuditTrailWriter.WriteUpdateSchemaRecord(null, dataVault.Name,
                                                       schemaVersionBeforeUpdate.ToString(), schemaVersionAfterUpdate.ToString(),
                                                       dataVault.OrgUnit);
		    }
		}

		/// <summary>
		/// Ensure that the current item cache exists and is ready for setup.
		/// </summary>
		private void CheckItemCache()
		{
			ItemCache.AssureCurrentExists();
			if (!ItemCache.Current.IsSetupInternal)
			{
				throw new InvalidOperationException("Item cache must be in setup mode.");
			}
		}

	    /// <summary>
	    /// Constructs a message containg all the messages in the exception hierarchy and the data source name.
	    /// If this message is not already included in the supplied string the message will be appended.
	    /// </summary>
	    private static string BuildDataVaultException(Exception exception, string dataSourceName, string archivedMessage)
        {
            // Appends to the messages already collected, one line per distinct failure.
            var messageToReturn = new StringBuilder(archivedMessage);

            var ioExceptionBuilder = string.Format(CultureInfo.CurrentUICulture,
                                                    Properties.DatavaultManagementResources.LocalDataVaultsUpdateTask_Error_Exception,
                                                    dataSourceName,
                                                    exception.GetAllMessages());

            // An identical message for the same vault and error text is added only once.
            if (!messageToReturn.ToString().Contains(ioExceptionBuilder))
            {
                messageToReturn.AppendLine(ioExceptionBuilder);
            }

            return messageToReturn.ToString();
        }

		#endregion

	    public void RunLocalSqlServerSecurityUpdate( ILog logger)
	    {
	        // The audit record and log line are written only when the update reports that it made
	        // a change.
	        if (DataSourceMaintenance.RunLocalSqlServerSecurityUpdate(logger))
	        {
	            // log the local security update in the audit trail
	            m_AuditTrailWriter.WriteLocalDataVaultSecurityUpdateRecord();
	            logger.Info(MethodBase.GetCurrentMethod().Name + ": Updated local SQL server security");
	        }

	    }
	}
}
