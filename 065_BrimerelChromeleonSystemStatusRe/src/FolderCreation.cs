using System;
using System.IO;
using Brimerel.Chromeleon.SystemStatusReport.Properties;

namespace Brimerel.Chromeleon.SystemStatusReport
{
    /// <summary>
    /// Creates the reports folders and checks that this process may write into them.
    /// </summary>
    public static class FolderCreation
    {
        /// <summary>
        /// Creates the folder (and its parents) when it does not exist yet.
        /// </summary>
        public static void CreateFolder(string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception e)
            {
                throw new IOException(string.Format(Resources.ReportsFolder_CannotCreate, folder, e.Message), e);
            }
        }

        /// <summary>
        /// Throws when the folder of the given file does not exist or cannot be written to.
        /// </summary>
        public static void CheckFolderPermissions(string filePath)
        {
            string folder = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException(string.Format(Resources.Folder_NotExist, folder));
            }

            string probe = Path.Combine(folder, Path.GetRandomFileName());
            try
            {
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
            }
            catch (Exception e)
            {
                throw new UnauthorizedAccessException(string.Format(Resources.Folder_NoPermission, folder), e);
            }
        }
    }
}
