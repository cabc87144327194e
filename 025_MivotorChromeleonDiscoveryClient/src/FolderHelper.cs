using System;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Threading;
using Mivotor.Common.Utilities;
using log4net;

#pragma warning disable 618

namespace Mivotor.Chromeleon.Discovery.Client
{
    /// <summary>
    /// Helper for folder operations.
    /// </summary>
    public static class FolderHelper
    {
        /// <summary>
        /// Milliseconds to wait after an IOException before checking whether another caller created
        /// the same folder.
        /// </summary>
        private static readonly int s_RetryDelay = 200;

        /// <summary>
        /// Create a folder
        /// </summary>
        /// <returns>True/False whether the folder has been successfully created</returns>
        public static bool CreateFolder(string path, ILog log)
        {
            try
            {
                // An existing folder counts as success, so repeated calls for the same path all
                // return true.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return true;
            }
            catch (UnauthorizedAccessException e)
            {
                log.Error(string.Empty, e);
                return false;
            }
            catch (IOException e2)
            {
                // Wait and check again in case of a collision
                Thread.Sleep(s_RetryDelay);
                // Another process or thread may have created the folder at the same moment; if it
                // now exists the collision is treated as success.
                bool success = Directory.Exists(path);
                if (!success)
                {
                    log.Error(e2);
                }

                return success;
            }
            catch (Exception e)
            {
                log.Error(string.Empty, e);
                // Errors other than access and I/O failures are logged and then rethrown to the
                // caller.
                throw;
            }
        }
    }
}
