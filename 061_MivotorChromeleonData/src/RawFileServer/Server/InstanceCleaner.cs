using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;

using log4net;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    /// <summary>
    /// Class to remove stale cache files
    /// </summary>
    internal class InstanceCleaner
    {
        #region Static fields

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<RawFileCache>());

        #endregion

        #region Fields

        private readonly string m_FileSystemLocation;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InstanceCleaner"/> Class
        /// that removes all cached files in the specified directory
        /// </summary>
        /// <param name="fileSystemLocation">The directory holding the cached files.</param>
        public InstanceCleaner(string fileSystemLocation)
        {
            m_FileSystemLocation = fileSystemLocation;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Cleans up by creating a thread
        /// </summary>
        public void CleanUp()
        {
            // Runs on a pool thread so CleanUp returns at once; callers cannot wait for it or see
            // its errors.
            ThreadPool.QueueUserWorkItem(DoCleanUp);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Empty's the directory of all files with a cache extension
        /// </summary>
        private void DoCleanUp(object state)
        {
            try
            {
                s_Log.Debug("Executing CleanUpOldInstances");

                //Delete persisted RawFilesCached file
                var fileName = Path.Combine(m_FileSystemLocation, ManagedKeyManager.RawFileCacheStoreFileName);
                // The persisted record goes first, so a later start does not reload entries for
                // files about to be deleted.
                File.Delete(fileName);

                // The list is taken up front, so files created during the loop are left alone.
                var dirInfo = new List<String>(Directory.GetFiles(m_FileSystemLocation, "*.cache", SearchOption.AllDirectories));

                foreach (var file in dirInfo)
                {
                    // A file that cannot be deleted, for example while open, is skipped so the
                    // rest still go.
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (IOException ioException)
            {
                // IOException covers a missing or unreachable directory; it is logged at debug
                // only, as such a share is expected now and then.
                s_Log.DebugFormat("Network path probably offline/unreachable: {0}", ioException.Message);
            }
            catch (Exception exception)
            {
                s_Log.Warn(String.Empty, exception);
            }
        }

        #endregion
    }
}
