using System;
using System.IO;
using System.Threading;
using Mivotor.Chromeleon.Data.Common.Caching.Storage;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Caching
{
    /// <summary>
    /// Cleans up the remaining data of previous application instances if these application crashed.
    /// </summary>
    internal class InstanceCleaner : IInstanceCleaner
    {
        #region Methods

        /// <summary>
        /// Runs cleanup synchronously. Useful for testing.
        /// </summary>
        internal void DoCleanUp()
        {
            s_Log.Debug("executing CleanUpOldInstances");

            // Every instance keeps its cache in its own subfolder under %TEMP%\ChromeleonTemp;
            // each subfolder is checked on its own.
            var tempFolder = Path.GetTempPath();

            var chromeleonRoot = Path.Combine(tempFolder, "ChromeleonTemp");

            // Throws DirectoryNotFoundException when the root is missing; CleanUp catches and logs
            // this through SafeCall.
            var userDirectories = Directory.GetDirectories(chromeleonRoot);

            foreach (var directory1 in userDirectories)
            {
                var directory = directory1;
                // Per-folder SafeCall stops one locked or failing folder from halting cleanup of
                // the rest.
                SafeCall(
                    () => { CleanUpOneInstance(Path.Combine(chromeleonRoot, directory)); });
            }
        }

        /// <summary>
        /// Cleans up the folders of crashed instances. 
        /// Other folders than the ones used by current instance for caching and logging are checked if they are still in use.
        /// </summary>
        private static void CleanUpOneInstance(string directoryPath)
        {
            // A running instance keeps cache.lock open, so deleting it fails; success means its
            // owner is gone.
            var lockFile = Path.Combine(directoryPath, "cache.lock");

            bool dataCanBeDeleted = false;

            if (File.Exists(lockFile))
            {
                try
                {
                    // Deleting the lock also claims the folder, so two cleaners cannot both treat
                    // it as orphaned.
                    File.Delete(lockFile);
                    s_Log.DebugFormat("deleted cache.lock file in {0} ", directoryPath);
                    dataCanBeDeleted = true;
                }
                catch (Exception)
                {
                    s_Log.DebugFormat("encountered running instance in {0}", directoryPath);
                }
            }
            else
            {
                s_Log.DebugFormat("found orphaned cache {0} ", directoryPath);
                dataCanBeDeleted = true;
            }

            if (dataCanBeDeleted)
            {
                // Recursive delete; if some file is still open this throws and SafeCall logs a
                // warning.
                Directory.Delete(directoryPath, true);
                s_Log.DebugFormat("deleted cache {0}", directoryPath);
            }
        }

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<InstanceCleaner>());

        /// <summary>
        /// Runs on the thread pool so startup does not wait on disk I/O; errors are logged, never
        /// thrown.
        /// </summary>
        public void CleanUp()
        {
            ThreadPool.QueueUserWorkItem(
                state =>
                {
                    SafeCall(DoCleanUp);
                });
        }

        private static void SafeCall(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                s_Log.Warn(string.Empty, e);
            }
        }

        #endregion Methods
    }
}
