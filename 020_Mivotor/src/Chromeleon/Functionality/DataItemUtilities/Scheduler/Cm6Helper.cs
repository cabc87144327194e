/*
 * Static helpers around the Chromeleon 6 SDK for the scheduler. CheckDataSourceMountPoint logs on
 * to the shared SDK instance with the request's credentials and turns the request's query file URI
 * into an SDK object location. It returns true only when that location is a data directory whose
 * data source can be read. Errors are logged and rethrown, except a failure reading the data
 * source name, which only leaves the result false. After an SDK session, finalizers are forced to
 * run before returning.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    using System;
    using System.Threading;
    using CM6SDKLib;
    using Mivotor.Chromeleon.Common.Scheduler;
    using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
    using log4net;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

    /// <summary>
    /// These utility methods can only be used in the Scheduler. They use Cm6 objects!
    /// </summary>
    public static class Cm6Helper
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Cm6Helper));

        public static bool CheckDataSourceMountPoint(CheckCm6DataSourcesRequest request)
        {
            var result = false;

            ICmInt cmInt = null;
            try
            {
                // When logon fails, the exception message separates missing credentials (null
                // credentials, or an empty user ID or password) from credentials that were given
                // but rejected.
                if (SharedCmInt.InitSDK(request.CmCredentials))
                {
                    cmInt = SharedCmInt.Instance;
                }
                else
                {
                    if (request.CmCredentials == null || request.CmCredentials.UserId == string.Empty || request.CmCredentials.Password == string.Empty)
                    {
                        throw new InvalidOperationException(Properties.Resources.Cm6Helper_CheckDataSourceMountPoint_Access_denied_for_Chromeleon_6);
                    }
                    else
                    {
                        throw new InvalidOperationException(Properties.Resources.Cm6Helper_CheckDataSourceMountPoint_Invalid_logon_data_for_Chromeleon_6);
                    }
                }

                var objectLocation = CurrentObjectLocation(request.QueryFileUri);

                // Only data directory locations are checked; any other type returns false without
                // error.
                if (objectLocation.Type == CmDirType.cmDirTypeData && objectLocation.Type == CmDirType.cmDirTypeData)
                {
                    // trying to mount the datasource - this throws an execption when not successful.
                    try
                    {
                        string name = objectLocation.DataSource.Name;
                        s_Logger.Debug($"{name} is mounted on server side.");
                        result = true;
                    }
                    catch (Exception ex)
                    {
                        // Swallowed so that a data source that cannot be read returns false
                        // instead of throwing.
                        s_Logger.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Also catches the logon exceptions thrown above, logs them, and rethrows them
                // unchanged.
                s_Logger.Error(ex);
                throw;
            }
            finally
            {
                // Runs on success and failure; does nothing when logon failed and cmInt stayed
                // null.
                CleanupCmInt(cmInt);
            }

            return result;
        }

        /// <summary>
        /// Logs the URI and its moniker at Info level so a wrong mapping can be traced in the log.
        /// </summary>
        private static CmObjLocation CurrentObjectLocation(Uri uri)
        {
            string moniker = uri.ToQueryFileMoniker();
            s_Logger.Info(uri + " -> " + moniker);
            var objectLocation = new CmObjLocationClass();
            objectLocation.CreateFromMoniker(moniker);
            return objectLocation;
        }

        /// <summary>
        /// Returns the inverse of whether SDK user mode is enabled; any error is logged and
        /// rethrown.
        /// </summary>
        public static bool IsCm6UserModeDisabled()
        {
            try
            {
                return !SharedCmInt.IsUserModeEnabled();
            }
            catch (Exception ex)
            {
                s_Logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Waits for finalizers and collects twice, then sleeps 50 ms, so that objects from the
        /// finished SDK session are finalized before the caller continues.
        /// </summary>
        private static void CleanupCmInt(ICmInt cmInt)
        {
            if (cmInt != null)
            {
                GC.WaitForPendingFinalizers();
                GC.Collect();

                cmInt = null;

                GC.WaitForPendingFinalizers();
                GC.Collect();

                Thread.Sleep(50); // give finalizer threads chance to do their job
            }
        }
    }
}
