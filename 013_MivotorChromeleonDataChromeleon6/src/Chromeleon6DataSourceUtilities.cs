using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using CM6SDKLib;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Static helpers around the shared SDK instance. Every SDK call below is made inside an
    /// SDKSideBySideActivationContextScope, and the scope is disposed before the result is
    /// returned.
    /// </summary>
    public static class Chromeleon6DataSourceUtilities
    {
        #region Not ChromDataProvider Methods

        /// <summary>
        /// Obtains the names of all data sources which are only supported by Chromeleon 6.8 and earlier.
        /// </summary>
        /// <returns>Strings with the names of the data sources.</returns>
        public static StringCollection GetNamesOfRegisteredDataSources()
        {
            // The collection is filled in SDK index order, and it stays empty when the SDK reports
            // no data sources.
            StringCollection names = new StringCollection();

            // Enter isolated context
            using (SDKSideBySideActivationContextScope context = new SDKSideBySideActivationContextScope())
            {
                ICmInt cmInt = SharedCmInt.Instance;

                // Get number of data sources
                int numberOfDataSources = cmInt.NDataSources;

                // Loop through all data sources and collect their names.
                for (int dataSourceIndex = 0; dataSourceIndex < numberOfDataSources; dataSourceIndex++)
                {
                    // Indices run from 0 to NDataSources - 1, and the count is read once before
                    // the loop starts.
                    CmDataSource dataSource = cmInt.DataSource(dataSourceIndex);

                    names.Add(dataSource.Name);
                }
            }

            return names;
        }

        /// <summary>
        /// Obtains the names of all data sources which are only supported by Chromeleon 6.8 and earlier filtered by user level type.
        /// </summary>
        /// <returns>Strings with the names of the data sources.</returns>
        public static StringCollection GetNamesOfRegisteredDataSources(DataSourceUserLevel userLevel)
        {
            StringCollection names = new StringCollection();

            // Enter isolated context
            using (SDKSideBySideActivationContextScope context = new SDKSideBySideActivationContextScope())
            {
                ICmInt cmInt = SharedCmInt.Instance;

                // Get number of data sources
                int numberOfDataSources = cmInt.NDataSources;

                // Loop through all data sources and collect the names matching the user level.
                for (int dataSourceIndex = 0; dataSourceIndex < numberOfDataSources; dataSourceIndex++)
                {
                    // SystemDsn is treated as a flag, so any non-zero value counts as a system
                    // data source and zero counts as a user data source.
                    CmDataSource dataSource = cmInt.DataSource(dataSourceIndex);
                    bool addDataSource = false;
                    // A user level that is neither System nor User matches nothing, so the result
                    // is then always empty.
                    if (dataSource.SystemDsn != 0 && userLevel == DataSourceUserLevel.System)
                    {
                        addDataSource = true;
                    }
                    else if (dataSource.SystemDsn == 0 && userLevel == DataSourceUserLevel.User)
                    {
                        addDataSource = true;
                    }

                    if (addDataSource)
                    {
                        names.Add(dataSource.Name);
                    }
                }
            }

            return names;
        }

        /// <summary>
        /// Mounts the access data source via the SDK.
        /// </summary>
        public static void MountAccessDataSource()
        {
            using (SDKSideBySideActivationContextScope context = new SDKSideBySideActivationContextScope())
            {
                ICmInt cmInt = SharedCmInt.Instance;
                // MountDataSource takes no arguments, so which source gets mounted is decided
                // inside the SDK.
                cmInt.MountDataSource(); 
            }
        }

        /// <summary>
        /// Dismounts the specified Chromeleon 6.8 DataSource.
        /// </summary>
        /// <param name="dataSourceName">Name to use for data source.</param>
        public static void DismountDataSource(string dataSourceName)
        {
            #region Parameter check

            // A null or empty name is rejected before the activation context is entered, so no SDK
            // call is made for it.
            if (String.IsNullOrEmpty(dataSourceName))
            {
                throw new StringArgumentNullOrEmptyException("dataSourceName");
            }

            #endregion

            // Enter isolated context
            using (SDKSideBySideActivationContextScope context = new SDKSideBySideActivationContextScope())
            {
                ICmInt cmInt = SharedCmInt.Instance;
                cmInt.DismountDataSource(dataSourceName);
            }
        }

        /// <summary>
        /// Calls the data source manager.
        /// </summary>
        /// <returns>true in case of success; otherwise false.</returns>
        public static bool CallDataSourceManager()
        {
            int result;
            using (SDKSideBySideActivationContextScope context = new SDKSideBySideActivationContextScope())
            {
                ICmInt cmInt = SharedCmInt.Instance;
                // The SDK's integer result is kept outside the scope so it can be converted after
                // the context has been left, where any non-zero value counts as success.
                result = cmInt.DataSourceManager();
            }
            return (result != 0);
        }

        /// <summary>
        /// Terminates the SDK.
        /// This method frees the unmanaged memory within the SDK, ensures the SDK object
        /// is released and the process can exit.
        /// </summary>
        public static void TerminateSDK()
        {
            // Unlike the other helpers, this call and both LogOn calls are not wrapped in an
            // activation context scope here.
            SharedCmInt.TerminateSDK();
        }

        /// <summary>
        /// Logs in. Some of our methods need this as a prerequisite.
        /// </summary>
        /// <param name="userId">The user id being used to log on.</param>
        public static void LogOn(string userId)
        {
            SharedCmInt.InitSDK(userId);
        }

        /// <summary>
        /// Logs in. Some of our methods need this as a prerequisite.
        /// </summary>
        /// <param name="cmCredentials">The credentials being used for log on, CmCredentials means that UAMS is enabled.</param>
        public static void LogOn(CmCredentials cmCredentials)
        {
            SharedCmInt.InitSDK(cmCredentials);
        }
        #endregion


        #region ChromDataProvider Specific Methods

        /// <summary>
        /// Is Chromeleon able to retrieve signature implicitly from the file information for this type of item.
        /// </summary>
        /// <param name="item">The data item in question.</param>
        /// <returns>True for all classes which are database independent and whose signature can never be falsified.</returns>
        public static bool IsImplicitlyVerified(IDataItem item)
        {
            // Chromatograms and library spectra are verified implicitly by KD + RawData. These files have a 
            // fixed format where signatures can't be added silently. Moreover there is no history in Cm for them.
            return (item is IChromatogram ||
                item is ILibrarySpectrum ||
                item is IReferenceSpectrum ||
                item is IElectronicInjectionReport);
        }

        /// <summary>
        /// Verifies that the item, which comes from a data source of Chromeleon 6.8 or earlier, and
        /// all its subitems carry valid signatures.
        /// </summary>
        /// <param name="item">Item whose signature should be verified.</param>
        /// <param name="callback">Optional callback notified about each verified item.</param>
        /// <returns>The verification errors; empty when every signature is valid.</returns>
        public static ICollection<Exception> VerifySignature(IDataItem item, ElectronicSignatureProgressCallback callback = null)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var dataItem = item as DataItem;
            var adapter = dataItem == null ? null : dataItem.ConnectionAdapter as Chromeleon6ConnectionAdapter;
            if (adapter == null)
            {
                throw new ArgumentException(string.Format(Resources.ERROR_CM6_DATA_ITEM_EXPECTED, "item", item.Name, typeof(Chromeleon6DataSourceUtilities).Name), "item");
            }

            var errors = new List<Exception>();
            using (new SDKSideBySideActivationContextScope())
            {
                VerifySignatureRecursive(adapter, item, callback, new Dictionary<string, bool>(), errors);
            }
            return errors;
        }

        /// <summary>
        /// Verified that this item and all its subitems carry valid signature.
        /// </summary>
        /// <param name="chromeleon6ConnectionAdapter">Adapter providing access to SDK for retrieving signature information.</param>
        /// <param name="item">Item whose signature should be retrieved.</param>
        /// <param name="callback">Callback to notify client about progress.</param>
        /// <param name="cache">Cache for accelerating signature determination by caching already verified signatures.</param>
        /// <param name="errors">Collects unspecific verification errors.</param>
        private static void VerifySignatureRecursive(Chromeleon6ConnectionAdapter chromeleon6ConnectionAdapter, IDataItem item, ElectronicSignatureProgressCallback callback, Dictionary<string, bool> cache, List<Exception> errors)
        {
            // Implicitly verified items are skipped along with their whole subtree, so children of
            // such items are never checked.
            if (IsImplicitlyVerified(item))
            {
                // Object is implicitly verified because it is signed by Cm in any time.
                return;
            }

            bool invokeCallback = true;
            bool success = false;

            // The location is looked up by item Id through the adapter's mapping, so the item must
            // already be known to that mapping.
            IObjLocation objLocation = chromeleon6ConnectionAdapter.ObjLocationGuidMapping.GetObjLocation(item.Id);
            ICmObjLocation cmObjLocation = null;
            try
            {
                // Creates an ICmObjLocation instance for the Cm6 Api functions.
                cmObjLocation = objLocation.CreateCmObjLocation();

                // Ignore report elements which are always signed implicitly by Chromeleon.
                if (item is IElectronicReport && cmObjLocation.Type == CmDirType.dtReport)
                {
                    // This early return still runs the finally block that releases the COM object,
                    // but the item's children are skipped.
                    return;
                }

                // Check cache for an already verified item
                string key = cmObjLocation.Moniker;

                // The cache is keyed by moniker, so items sharing a moniker call VerifyHash only
                // once, and the first result is reused for all of them.
                if (!cache.TryGetValue(key, out success))
                {
                    // Retrieve signature status and cache it for consistency within this application.
                    success = (cmObjLocation.VerifyHash() != 0);
                    // Add cannot collide with an existing key here because TryGetValue has just
                    // missed it.
                    cache.Add(key, success);
                }

                Exception exception = null;
                if (!success)
                {
                    // Verification for whole file not successful.
                    exception = new SignatureException(Resources.ERROR_CM6_SIGNATURE_VERIFICATION_FAILED_SHORT);
                    // Each failing item adds its own exception to the list, even when the verdict
                    // came from the cache, so duplicates are possible.
                    errors.Add(exception);
                }

                if (callback != null)
                {
                    // Notify client about status.
                    invokeCallback = callback(item, exception);
                }

            }
            finally
            {
                // Releases the ICmObjLocation instance
                MappingHelper.SafeReleaseComObject(cmObjLocation);
            }

            // This overwrites the callback's return value, so the children are always visited
            // whatever the callback answered.
            invokeCallback = true;

            // Continue recursively with all children.
            if (invokeCallback)
            {
                IParentItem containerItem = item as IParentItem;
                if (containerItem != null)
                {
                    // Recursion depth follows the depth of the item tree, and the same cache and
                    // error list are shared across the whole walk.
                    foreach (IDataItem child in containerItem.Children)
                    {
                        VerifySignatureRecursive(chromeleon6ConnectionAdapter, child, callback, cache, errors);
                    }
                }
            }
        }

        #endregion
    }
}
