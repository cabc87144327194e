/*
 * Runs an XML worklist import without user interaction, using the file path and credentials from
 * the given arguments. The import first logs on, then requires a DataClient license, then imports
 * inside a new transaction. That transaction is committed only when TryImport reports success. Any
 * exception is logged and not rethrown.
 */
namespace Mivotor.Chromeleon.Shell
{
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.LicenseManagement;
    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Functionality.Exporting.WorklistImport;
    using log4net;
    using System;
    using System.Transactions;

    internal class UnattendedWorker
    {
        #region fields

        /// <summary>
        /// The logger is keyed to ShellApplication, so entries appear under that name.
        /// </summary>
        private static ILog s_Log = LogManager.GetLogger(typeof(ShellApplication));

        #endregion

        #region constructor
      
        public UnattendedWorker(UnattendedArguments appArgs)
        {
            this.FilePath = appArgs.filePath;
            this.User = appArgs.user;
            this.Password = appArgs.password;
        }

        #endregion

        #region properties

        private string FilePath { get; set; }

        private string User { get; set; }

        private string Password { get; set; }

        #endregion

        #region public methods

        public void DoWork()
        {
            // Files that are not recognized as XML worklists are ignored without any log entry.
            if(XmlWorklistImport.IsXmlWorklist(FilePath))
            {
                this.ImportXmlWorklist();
            }
        }

        #endregion

        #region private methods

        private void ImportXmlWorklist()
        {
            try
            {
                // Logon must come first because the license check reads LogonData.
                this.DoLogon();
                this.CheckDataClientLicense();

                ItemCache.Current = new ItemCache();
                // If TryImport returns false or throws, Complete is skipped and disposing the
                // scope rolls the transaction back.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    XmlWorklistImport import = new XmlWorklistImport();
                    Uri destinationPackageURI;
                    if (import.TryImport(this.FilePath, out destinationPackageURI))
                    {
                        scope.Complete();
                    }
                }
            }
            catch(Exception ex)
            {
                s_Log.Error("", ex);
            }
            // Reached both after success and after a logged failure, so the shared cache is reset
            // in either case.
            ItemCache.Current = null;
        }

        private void CheckDataClientLicense()
        {
            var license = ServiceLocator.GetService<ILicenseClient>().GetLicense(
                LogonData.LicenseUserIdentification, 
                new FeatureSet(LogonData.RequestedLicenses));

            // A granted count of zero or less throws, and ImportXmlWorklist catches it before the
            // cache or the transaction is created.
            if (license.GrantedLicense["DataClient"] <= 0)
            {
                throw new InvalidOperationException("Missing DataClient license.");
            }
        }

        /// <summary>
        /// Logs off any earlier session first. In user mode, a silent LDAP logon is tried before
        /// the supplied user and password. Otherwise the operating-system logon is used and the
        /// supplied credentials are ignored.
        /// </summary>
        private void DoLogon()
        {
            LogonData.DoLogoff();
            if (LogonData.IsUserModeEnabled)
            {
                if (!LogonData.TrySilentLDAPLogon())
                {
                    LogonData.DoLogon(User, Password, null, false);
                }
            }
            else
            {
                LogonData.DoOperatingSystemLogon();
            }
        }
        #endregion
    }
}
