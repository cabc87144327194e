/*
 * Reads and changes how the local Data Vault server service runs: its service account and whether
 * load balancing is on. The client binds to the "localhost" host from ItemCache when constructed.
 * Reads combine the service account from ServiceControllerUtil with the host's load-balancing
 * flag. UpdateServiceSettings compares the requested settings with a fresh read, applies only what
 * changed, and then writes an audit trail record holding the old and new settings.
 */
using System;
using System.Security;
using Mivotor.Chromeleon.Common.Services;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Configuration.AuditTrail;
using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data.DataVaultManagementClient
{
    public class LocalDataVaultServiceManagementClient : IDataVaultServiceManagementClient
    {
        private readonly IDataSourceHost m_LocalHost;
        private readonly IDataVaultAdminAuditTrailWriter m_AuditTrailWriter;
        #region Constructors and Destructor
        public LocalDataVaultServiceManagementClient(IDataVaultAdminAuditTrailWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");

            m_AuditTrailWriter = writer;
            // The host is looked up once here and reused by every later call.
            m_LocalHost = ItemCache.GetHost("localhost");
        }
        #endregion

        #region IDataVaultServiceManagementClient Members
        public bool SupportsServiceSettings()
        {
            return m_LocalHost.SupportsServiceSettings;
        }

        public DataVaultServerSettings GetServiceSettings()
        {
            IServiceAccountSetting settings = ServiceControllerUtil.GetLocalServiceAccount("ChromeleonDataVaultServer");
            // Load balancing reads as off when the host does not support service settings, and the
            // host's Settings are then not consulted.
            bool loadBalancing = SupportsServiceSettings() && m_LocalHost.Settings.LoadBalancingEnabled;
            return GetServerSettings(settings, loadBalancing);
        }

        /// <summary>
        /// Sets the Service Settings of the Data Vault Server
        /// </summary>
        /// <param name="userComment">user comment for the audit trail</param>
        /// <param name="serverSettings">serviceSettings</param>
        /// <param name="password">Password for the account</param>
        /// <param name="serviceAccountChanged">if true the password is required</param>
        public void UpdateServiceSettings(string userComment,
                                          DataVaultServerSettings serverSettings, SecureString password, bool serviceAccountChanged)
        {
            if (serverSettings == null) throw new ArgumentNullException("serverSettings");

            // The password is required only when the account type is Specified and the account
            // changed; a LocalSystem account needs none.
            if(serverSettings.AccountType == ServiceAccountType.Specified)
            if (serviceAccountChanged && password == null)
                throw new ArgumentNullException("password");

            // The current settings are read before anything is changed, so both the load-balancing
            // comparison and the audit record reflect the state before this call.
            DataVaultServerSettings oldSettings = GetServiceSettings();

            bool loadBalancingChanged = (serverSettings.LoadBalancingEnabled != oldSettings.LoadBalancingEnabled);

            // With neither change requested, the method returns without touching the service or
            // writing an audit record.
            if (!serviceAccountChanged && !loadBalancingChanged)
                return;//no changes

            if (serviceAccountChanged)
            {
                IServiceAccountSetting acc = CreateServiceAccount(serverSettings, password);
                // Validation runs before the account is written to the service.
                ServiceControllerUtil.ValidateServiceAccountSettings(acc);                
                //modify the local service account
                ServiceControllerUtil.SetLocalServiceAccount("ChromeleonDataVaultServer", acc);
            }
            else 
            {
                bool loadBalancingEnabled = serverSettings.LoadBalancingEnabled;
                // When only load balancing changed, the caller's account fields are replaced by a
                // clone of the current ones. For example, an old LocalSystem account with load
                // balancing off, and a request carrying Specified fields with load balancing on,
                // gives audited new settings of LocalSystem with load balancing on.
                serverSettings = oldSettings.Clone() as DataVaultServerSettings;
                serverSettings.LoadBalancingEnabled = loadBalancingEnabled;
            }

            if (loadBalancingChanged)
            {
                // The host's settings are updated only when load balancing changed, so an
                // account-only change leaves them untouched.
                DataVaultServiceSettings settings = new DataVaultServiceSettings(serverSettings.LoadBalancingEnabled);
                m_LocalHost.UpdateSettings(settings);
            }
            // The audit record is written last, so it is not written if applying a change throws.
            m_AuditTrailWriter.WriteServiceConfigurationRecord(userComment, oldSettings, serverSettings);            
        }

        #endregion

        #region Helper
        /// <summary>
        /// Copies the account type, domain and user name from the service account; the
        /// load-balancing flag comes from the caller.
        /// </summary>
        private DataVaultServerSettings GetServerSettings(IServiceAccountSetting settings, bool loadBalanacingEnabled)
        {
            return new DataVaultServerSettings {
                AccountType = settings.AccountType,
                DomainName = settings.Domain,
                UserName = settings.Name,
                LoadBalancingEnabled = loadBalanacingEnabled
            };
        }

        /// <summary>
        /// A Specified account carries domain, user name and password, while LocalSystem carries
        /// only its type. Any other type throws NotSupportedException.
        /// </summary>
        private static IServiceAccountSetting CreateServiceAccount(DataVaultServerSettings settings, SecureString password)
        {
            switch (settings.AccountType)
            {
                case ServiceAccountType.Specified:
                    return new ServiceAccountSetting {
                        AccountType = settings.AccountType,
                        Domain = settings.DomainName,
                        Name = settings.UserName,
                        Password = password
                    };
                case ServiceAccountType.LocalSystem:
                    return new ServiceAccountSetting
                    {
                        AccountType = settings.AccountType
                    };

                default:
                    throw new NotSupportedException(DatavaultManagementResources.UnsupportedServiceAccountType);
            }

        }
        #endregion
    }
}
