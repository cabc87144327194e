/*
 * Reads the samples hit by a Chromeleon 6 query file through the CM6 SDK COM interface.
 * GetSamplesInfosOfQueryFile initialises the shared SDK instance with the given credentials and
 * logs its version. It then resolves the URI to an object location through CurrentObjectLocation,
 * executes the query and wraps each hit as a Cm6SampleInfo. Failures are logged and rethrown as
 * InvalidOperationException, and the COM objects are released in a finally block.
 * IsUriOfLegacyDatasource uses ItemCache to decide whether the URI's data vault has a legacy data
 * source.
 */
using System.Collections.Generic;
using CM6SDKLib;
using System;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// CM6 Query file access
    /// </summary>
    internal class Cm6QueryFile
    {
        #region static methods

        /// <summary>
        /// Gets the samples of a query file specified by URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="cmCredentials">The cmCredentials.</param>
        /// <returns>List of samples</returns>
        internal static IEnumerable<Cm6SampleInfo> GetSamplesInfosOfQueryFile(Uri uri, CmCredentials cmCredentials)
        {
            var result = new List<Cm6SampleInfo>();

            ICmInt dbInterface = null;
            CmObjLocation currentLocation = null;
            ICmQueryFile queryFile = null;

            try
            {
                // Rejected credentials end here. The InvalidOperationException passes through the
                // first catch unchanged.
                if (!SharedCmInt.InitSDK(cmCredentials))
                {
                    throw new InvalidOperationException(Resources.ErrorChromeleon6InvalidLogonUserModeEnabled);
                }

                dbInterface = SharedCmInt.Instance;

                // logging @Version
                var retry = 0;
                string version;
                // Version is read up to three times, 500 ms apart. A successful read sets retry to
                // 4 to end the loop, and failures count 1, 2, 3. After three failures, version is
                // empty.
                do
                {
                    try
                    {
                        version = dbInterface.Version;
                        retry = 4;
                    }
                    catch (Exception)
                    {
                        version = string.Empty;
                        System.Threading.Thread.Sleep(500);
                        retry++;
                    }
                } while (retry < 3);

                // When version is empty, Version is read once more here, and an exception from
                // that read is handled by the generic catch.
                TaskInterpreterLogHelper.LogInfo(string.IsNullOrEmpty(version) ? dbInterface.Version : version);
                
                currentLocation = CurrentObjectLocation(uri);


                // Only locations of type cmSAM_TYPE are queried. Any other type returns an empty
                // list without an error.
                if ((currentLocation.Type == CmDirType.cmSAM_TYPE) && (currentLocation.Type == CmDirType.cmSAM_TYPE))
                {
                    queryFile = currentLocation.QueryFile();
                    // A null query file also yields an empty list.
                    if (queryFile != null)
                    {
                        queryFile.Execute();
                        foreach (ICmSample cm6Sample in queryFile.HitCollection())
                        {
                            var item = new Cm6SampleInfo(cm6Sample);
                            result.Add(item);
                        }
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                TaskInterpreterLogHelper.LogError(ex);
                throw;
            }
            catch (Exception ex)
            {
                TaskInterpreterLogHelper.LogError(ex);

                // A non-null dbInterface means the SDK was initialised, so the failure is reported
                // as a problem loading the query file. Otherwise it is reported as an SDK
                // initialisation failure that names the data vault URL.
                if (dbInterface != null)
                {
                    throw new InvalidOperationException(string.Format(Resources.ErrorLoadingQueryFile, uri));
                }
                throw new InvalidOperationException(string.Format(Resources.ErrorInitializingCm6SdkInstance,
                                                                  uri.GetDataVaultUrl()));
            }
            finally
            {
                MappingHelper.SafeReleaseComObject(currentLocation);
                MappingHelper.SafeReleaseComObject(queryFile);
                // Once the SDK was reached, garbage collection and the pending finalizers are
                // forced twice, followed by a 50 ms pause, before the method returns.
                if (dbInterface != null)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    dbInterface = null;

                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    System.Threading.Thread.Sleep(50);
                }
            }

            return result;
        }

        /// <summary>
        /// Current object location
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>CmObjLocation</returns>
        private static CmObjLocation CurrentObjectLocation(Uri uri)
        {
            var moniker = uri.ToQueryFileMoniker();
            
            // The URI and its moniker are logged together before CreateFromMoniker runs, so a
            // failing location can be matched to its input.
            TaskInterpreterLogHelper.LogInfo(string.Concat(uri, " -> ", moniker));
            
            var result = new CmObjLocation();
            result.CreateFromMoniker(moniker);

            return result;
        }

        /// <summary>
        /// Determines whether [is URI of legacy datasource] [the specified URL].
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns></returns>
        /// <exception cref="DataSourceTemporarilyUnavailableException"></exception>
        internal static bool IsUriOfLegacyDatasource(Uri url)
        {
            // Returns a value only when the vault is in ItemCache and has a data source. A missing
            // entry, a null item or a null data source throws
            // DataSourceTemporarilyUnavailableException rather than returning false.
            var dataVaultUrl = url.GetDataVaultUrl();

            IDataItem dataVault;
            if (ItemCache.TryGetItem(dataVaultUrl, out dataVault))
            {
                if (dataVault != null && dataVault.DataSource != null)
                {
                    return dataVault.DataSource.Type == DataSourceType.Legacy;
                }
            }

            throw new DataSourceTemporarilyUnavailableException(string.Format(Resources.ErrorChromeleon6DataSourceIsNotAvalailableAtPresent, url));
        }
        #endregion
    }
}
