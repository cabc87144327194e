using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Transactions;

using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Instruments.Server.Properties;

using log4net;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// Offers access to instrument home folders.
    /// </summary>
    internal static class InstrumentHomeFolder
    {
        private static ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(InstrumentHomeFolder)));

        /// <summary>
        /// Gets the instrument home folder for a specific instrument.
        /// </summary>
        /// <param name="instrument">The name of the instrument.</param>
        /// <param name="allInstrumentsHome">The folder containing the home folders of all instruments.</param>
        /// <returns>The instrument's home folder.</returns>
        /// <exception cref="InstrumentServerException">The instrument home folder cannot be read or created.</exception>
        public static IFolder? GetFolder(string instrument, IFolder allInstrumentsHome)
        {
            if (string.IsNullOrEmpty(instrument))
            {
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);
            }

            if (allInstrumentsHome is null)
            {
                throw new ArgumentNullException(nameof(allInstrumentsHome));
            }

            ISubFolder home;

            try
            {
                // An instrument without a home folder gets a new subfolder; any failure to read or
                // create it is wrapped in InstrumentServerException.
                if (!allInstrumentsHome.Folders.TryGetValue(instrument, out home))
                {
                    home = new SubFolder(instrument, allInstrumentsHome);
                }
            }
            catch (Exception e)
            {
                string? mainMessage = Resources.ErrorInstrumentHomeFolderCannotBeAccessed;
                throw new InstrumentServerException(mainMessage, e);
            }

            return home;
        }

        /// <summary>
        /// Gets the folder that contains the instrument home directories of all Chromeleon instruments.
        /// </summary>
        /// <returns>A workspace folder containing instrument folders or a vault folder containing a workspace folder containing instrument folders.</returns>
        internal static IFolder AllInstrumentsHome()
        {
            IDataSource dataSource = HomeDataSource() ?? throw new InstrumentServerException(Resources.ErrorNoInstrumentHomeDataSource);

            //
            // The folder uses the InstrumentDataFolderDefault name independent from the localized value of InstrumentDataFolder.
            //
            string folderName = Resources.InstrumentDataFolderDefault;
            IFolder folder;
            // A missing folder is created under the data source on demand, so callers normally
            // wrap this in a cache transaction.
            if (dataSource.Folders.ContainsKey(folderName))
            {
                folder = dataSource.Folders[folderName];
            }
            else
            {
                folder = new SubFolder(folderName, dataSource);
            }

            return folder;
        }

        /// <summary>
        /// Gets the folder that contains the instrument home directories of all Chromeleon instruments.
        /// </summary>
        /// <returns>A workspace folder containing instrument folders or a vault folder containing a workspace folder containing instrument folders.</returns>
        internal static IFolder GetCreatedAllInstrumentsHome()
        {
            IFolder folder;
            // The pessimistic transaction with no time limit makes the lookup and any creation of
            // the folder one unit, completed only if no exception escapes.
            using (CacheTransactionScope cts = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate))
            {
                folder = AllInstrumentsHome();
                cts.Complete();
            }

            return folder;
        }

        /// <summary>
        /// Determines the data source that contains all instrument home folders.
        /// </summary>
        /// <returns><see langword="null"/> or a writable CM7 data source, especially a local data vault if possible.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "A data source that cannot be accessed should not be used as the home data source.")]
        private static IDataSource? HomeDataSource()
        {
            const string localDataVaultName = "ChromeleonLocal";
            IDataSource? dataSource = null;
            IDataSourceHost localhost = ItemCache.GetHost("localhost");
            IDataSourceList allVaults = localhost.DataSources;

            // The vault named ChromeleonLocal is preferred when it exists and passes the
            // writability check; an access failure is logged and the search falls through to other
            // vaults.
            if (allVaults.ContainsKey(localDataVaultName))
            {
                try
                {
                    dataSource = allVaults[localDataVaultName];
                    if (!IsWritableCM7DataSource(dataSource))
                    {
                        dataSource = null;
                    }
                }
                catch (Exception e)
                {
                    LogDataVaultAccessError(localDataVaultName, e);
                    dataSource = null;
                }
            }

            if (dataSource is null)
            {
                List<string> vaultNames = new List<string>(allVaults.Count);
                IDataSource? instServerXVault = null;

                // Other vaults are scanned skipping the local one by a case-insensitive name
                // match; a vault that throws is logged and ignored so one bad vault cannot block
                // the choice.
                foreach (IDataSource ds in allVaults)
                {
                    try
                    {
                        if (!ds.Name.Equals(localDataVaultName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (ds.IsControllerVault)
                            {
                                instServerXVault = ds;
                            }
                            else if (IsWritableCM7DataSource(ds))
                            {
                                vaultNames.Add(ds.Name);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogDataVaultAccessError(ds.Name, e);
                    }
                }

                if (vaultNames.Count > 0)
                {
                    // Sorting makes the choice deterministic: the writable vault with the
                    // alphabetically first name wins, e.g. "Alpha" over "Beta".
                    vaultNames.Sort();
                    dataSource = allVaults[vaultNames[0]];
                }
                else
                {
                    // The controller vault is only a fallback when no other writable vault exists;
                    // it is not checked for writability and may be null.
                    dataSource = instServerXVault;
                }
            }

            return dataSource;
        }

        /// <summary>
        /// Writes an error message about a data source that cannot be accessed to the log.
        /// </summary>
        /// <param name="dataVaultName">The unique name of the data vault.</param>
        /// <param name="exception">The exception.</param>
        private static void LogDataVaultAccessError(string dataVaultName, Exception exception)
        {
            string errMsg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorDataSourceAccessFailedFormat, dataVaultName ?? "<null>");
            sm_Log.Warn(errMsg, exception);
        }

        /// <summary>
        /// Gets whether the <paramref name="dataSource"/> is usable as base for the all instrument home folder. This method returns also
        /// <see langword="false"/> if an exception is thrown during the database access to determine whether the data source can be used.
        /// </summary>
        /// <param name="dataSource">The data source to check.</param>
        /// <returns>True if the <paramref name="dataSource"/> is usable..</returns>
        private static bool IsWritableCM7DataSource(IDataSource dataSource)
        {
            UnavailabilitySchedule? unavailabilitySchedule = null;

            // The unavailability schedule is read only from non-controller vaults whose host type
            // version supports it; otherwise it stays null and counts as available.
            if (!dataSource.IsControllerVault && dataSource.Host.CurrentTypeVersion >= DataSourceHost.TypeVersionWithUnavailability)
            {
                unavailabilitySchedule = dataSource.GetUnavailability();
            }

            if (dataSource.Type == DataSourceType.Chromeleon7Database
                && !dataSource.Locked
                && (unavailabilitySchedule is null || unavailabilitySchedule.IsEmpty)
                && (dataSource.UserLevel == Common.DataSourceUserLevel.AllUsers || InstrumentAcquisitionInfo.ExecutingUnitTests || InstrumentData.ExecutingUnitTests))
            {
                return true;
            }

            return false;
        }
    }
}
